using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.BuildConfiguration;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.Common
{
    /// <summary>
    /// Which channel of the ExpertIO each enabled function module uses. The keys are the channels
    /// of the connector's I/O mapping (its variable mapping parameters), written as the IEC address
    /// without % and size: %IX0.2 gives I0.2. A channel that no module uses has an empty list.
    /// </summary>
    public class ExpertIOChecker
    {
        public Dictionary<string, ListOfEntryUsage> Dictionary { get; private set; }

        /// <summary>
        /// Reads the channels of the connector and walks its module tree: the blocks (DM72F0,
        /// DM72F1) and the function modules below them. A disabled or excluded module, with
        /// everything below it, uses no channel. A module's connector names the channels it uses
        /// in its se:BlockParameterUsed item, one element with an Id attribute a channel, for
        /// example &lt;se:Channel Id="I0.2"/&gt;.
        /// </summary>
        public ExpertIOChecker(IConnector5 expertIO)
        {
            Dictionary = new Dictionary<string, ListOfEntryUsage>();
            foreach (IParameter parameter in expertIO.HostParameterSet)
            {
                if (parameter.ChannelType != ChannelType.variableMapping)
                    continue;
                foreach (IDataElement channel in parameter.SubElements)
                    Usage(Regex.Replace(channel.IoMapping.IecAddress, @"^%([IQM])[XBWDL]?", "$1"));
            }
            Variables.Read(expertIO);

            using (IIoModuleIterator iterator = expertIO.CreateModuleIterator())
                Walk(iterator);
        }

        private ListOfEntryUsage Usage(string key)
        {
            ListOfEntryUsage usage;
            if (!Dictionary.TryGetValue(key, out usage))
                Dictionary[key] = usage = new ListOfEntryUsage();
            return usage;
        }

        private void Walk(IIoModuleIterator iterator)
        {
            if (!iterator.MoveToFirstChild())
                return;
            do
            {
                IConnector connector;
                using (IIoModuleEditorHelper helper = iterator.Current.CreateEditorHelper())
                    connector = helper.GetConnector(false);
                IDeviceObject module = connector.GetDeviceObject();
                if (module.Disable || Tools.IsExcludeFromBuild(module.MetaObject))
                    continue;
                foreach (ICustomItem item in connector.CustomItems)
                {
                    if (item.Name == Constants.BlockParameterUsedTag)
                        AddUses(item.Data, module.MetaObject.Name);
                }
                Walk(iterator);
            }
            while (iterator.MoveToNextSibling());
            iterator.MoveToParent();
        }

        private void AddUses(string xml, string moduleName)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(xml);
            foreach (XmlNode root in xmlDocument.GetElementsByTagName(Constants.BlockParameterUsedTag))
            {
                foreach (XmlNode channel in root.ChildNodes)
                {
                    XmlAttribute id = channel.Attributes == null ? null : channel.Attributes[Constants.IdAttribute];
                    if (id != null)
                        Usage(id.Value).Add(moduleName);
                }
            }
        }
    }
}
