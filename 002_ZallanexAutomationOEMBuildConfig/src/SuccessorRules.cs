/*
 * Checks the order of modules on the TM5 bus against rules read from the TM5 manager.
 * SuccessorHelper finds the manager under the device and returns its modules sorted by Index.
 * SuccessorRules.Analyse then tests each adjacent pair of order numbers against a rule set.
 * RulesStorage fills that rule set lazily from an XML custom item on the manager's connector at
 * index 2. It keys the rules by the predecessor's order number. The manager GUID reaches the
 * storage only through the static tm5Guid, so GetModules must run before the storage is filled.
 * Analyse clears the storage on each run, so the rules are reloaded for the current manager.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Reflection;
using _3S.ElreVia;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Engine;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.BuildConfiguration.Resources;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;



namespace Zallanex.Automation.OEM.BuildConfiguration
{
    class SuccessorHelper
    {
        /// <summary>
        /// Static and shared across all callers. It is written by GetGuidTM5Manager and read by
        /// RulesStorage.FillStorage. It stays Guid.Empty until a manager is found, and a failed
        /// search leaves it unchanged.
        /// </summary>
        internal static Guid tm5Guid = new Guid();
        internal static Guid GetTM5ManagerGuid
        {
            get { return tm5Guid; }
        }
        /// <summary>
        /// Uses the primary project's handle rather than the analyser's. It returns the first child
        /// of the first explicit connector with the TM5 interface, and stores that GUID in tm5Guid
        /// as a side effect. On no match, the out value is Guid.Empty and the result is false.
        /// </summary>
        internal static bool GetGuidTM5Manager(IMetaObject deviceMetaObject, out Guid tm5ManagerGuid) 
        {
            tm5ManagerGuid = new Guid();

            foreach (Guid subObjectGuid in deviceMetaObject.SubObjectGuids)
            {
                IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, subObjectGuid);
                if (metaObject != null)
                {
                    IExplicitConnector connector = metaObject.Object as IExplicitConnector;
                    if (connector != null && connector.Interface == "Zallanex.M258.TM5")
                    {
                        tm5ManagerGuid = metaObject.SubObjectGuids[0];
                        tm5Guid = tm5ManagerGuid;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Follows the manager, then its connector at index 2, then the device behind that
        /// connector, then that device's sub-objects. Any empty GUID or unreadable module aborts
        /// the whole call with false, leaving metaObjects null, so a partial list is never
        /// returned.
        /// </summary>
        internal static bool GetModules(IMetaObject deviceMetaObject, out IMetaObject[] metaObjects)
        {
            metaObjects = null;
            List<IMetaObject> myMetaObjects = new List<IMetaObject>();

            Guid tm5ManagerGuid;
            bool ret = GetGuidTM5Manager(deviceMetaObject, out tm5ManagerGuid);
            if (ret == false)
                return false;

            IMetaObject tm5ManagerMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, tm5ManagerGuid);
            if (tm5ManagerMetaObject == null)
                return false;

            IDeviceObject tm5ManagerObject = tm5ManagerMetaObject.Object as IDeviceObject;
            if (tm5ManagerObject == null)
                return false;

            // At least three connectors are needed because the one at index 2 is used, the same
            // index that FillStorage reads the rules from.
            if (tm5ManagerObject.Connectors == null || tm5ManagerObject.Connectors.Count < 3)
                return false;

            IConnector tm5Connector = tm5ManagerObject.Connectors[2];
            if (tm5Connector == null)
                return false;

            IDeviceObject tm5Device = tm5Connector.GetDeviceObject();
            if (tm5Device == null)
                return false;
            
            IMetaObject tm5Module = tm5Device.MetaObject;
            if (tm5Module == null)
                return false;

            foreach (Guid moduleGuid in tm5Module.SubObjectGuids)
            {
                if (moduleGuid == Guid.Empty)
                    return false;

                IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, moduleGuid);
                if (metaObject == null)
                    return false;

                myMetaObjects.Add(metaObject);
            }

            // Sort for index
            myMetaObjects.Sort(
                delegate(IMetaObject metaObject1, IMetaObject metaObject2)
                {
                    return metaObject1.Index.CompareTo(metaObject2.Index);
                });
            metaObjects = myMetaObjects.ToArray();

            return true;
        }

        /// <summary>
        /// Returns an empty string for objects that are not devices. Such a module is then looked
        /// up under an empty key.
        /// </summary>
        internal static string GetOrderNumber(IMetaObject metaObject)
        {
            IDeviceObject moduleDevice = metaObject.Object as IDeviceObject;
            if (moduleDevice != null)
            {
                return moduleDevice.DeviceInfo.OrderNumber;
            }
            return string.Empty;
        }
    }
    [DebuggerDisplay("{ToString()}")]
    class SuccessorDescription
    {
        public string PatternModuleName
        {
            get;
            private set;
        }

        public string Message
        {
            get;
            private set;
        }

        public CompilerMessage MessageType
        {
            get;
            private set;
        }

        public RuleType RuleType
        {
            get;
            private set;
        }

        /// <summary>
        /// All four arguments are required, and a null or empty one throws ArgumentNullException.
        /// messageType becomes Warning1 only when it equals that name, ignoring case, and anything
        /// else becomes Error1. For example, "warning1" gives a warning and "Warn" gives an error.
        /// In the same way, ruleType becomes Authorized only on a case-insensitive match and falls
        /// back to Forbidden.
        /// </summary>
        public SuccessorDescription(string patternModuleName, string message, string messageType, string ruleType)
        {
            if (string.IsNullOrEmpty(patternModuleName))
                throw new ArgumentNullException("patternModuleName");
            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException("message");
            if (string.IsNullOrEmpty(messageType))
                throw new ArgumentNullException("messageType");
            if (string.IsNullOrEmpty(ruleType))
                throw new ArgumentNullException("ruleType");

            PatternModuleName = patternModuleName;
            Message = message;
            MessageType = CompilerMessage.Error1;
            if (string.Compare(messageType, CompilerMessage.Warning1.ToString(), true) == 0)
                MessageType = CompilerMessage.Warning1;

            RuleType = RuleType.Forbidden;
            if (string.Compare(ruleType, RuleType.Authorized.ToString(), true) == 0)
                RuleType = RuleType.Authorized;
        }

        /// <summary>
        /// Equality and hashing use only the pattern, so two descriptions with the same pattern but
        /// different messages count as duplicates.
        /// </summary>
        public override int GetHashCode()
        {
            return PatternModuleName.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            SuccessorDescription src = obj as SuccessorDescription;
            if (src == null)
                return false;
            return PatternModuleName == src.PatternModuleName;
        }

        public override string ToString()
        {
            return string.Format("Pattern={0}, Message={1}, MessageType={2}, RuleType={3}",
                            PatternModuleName, Message, MessageType.ToString(), RuleType.ToString());
        }
    }

    [DebuggerDisplay("{ToString()}")]
    class SuccessorDescriptions : List<SuccessorDescription>
    {
        /// <summary>
        /// A duplicate pattern is rejected with false, and the first description is kept.
        /// Exceptions from the constructor propagate to the caller.
        /// </summary>
        public bool Add(string modulePattern, string message, string messageType, string ruleType)
        {
            SuccessorDescription successorDescription = new SuccessorDescription(modulePattern, message, messageType, ruleType);
            if (Contains(successorDescription))
                return false;
            base.Add(successorDescription);
            return true;
        }
        /// <summary>
        /// The first rule that fires wins. A Forbidden rule fires when the pattern matches, and an
        /// Authorized rule fires when no Authorized pattern matches. The patterns are
        /// case-insensitive regexes.
        /// </summary>
        public bool IsAnError(string moduleName, out string message, out CompilerMessage messageType)
        {
            message = null;
            messageType = CompilerMessage.Error1;

            // Rules are tried in insertion order, which follows the XML order, so the earliest
            // rule that fires supplies the message.
            foreach (SuccessorDescription successorDescription in this)
            {
                // The pattern is an unanchored regex, so it matches anywhere in the name. For
                // example, "TM5" matches "XTM5ABC".
                bool matchPattern = Regex.IsMatch(moduleName, successorDescription.PatternModuleName, RegexOptions.IgnoreCase);
                if (matchPattern == true && successorDescription.RuleType == RuleType.Forbidden)
                {
                    message = successorDescription.Message;
                    messageType = successorDescription.MessageType;
                    return true;
                }
                // Exists checks every Authorized rule in the list, not only the current one.
                // Example: with Authorized patterns "^A" then "^B", a successor "B1" fails "^A",
                // but "^B" matches, so nothing fires. A successor "C1" matches no Authorized
                // pattern, so the first Authorized rule fires with its message.
                if (matchPattern == false && successorDescription.RuleType == RuleType.Authorized
                    && !Exists(authorized => authorized.RuleType == RuleType.Authorized && Regex.IsMatch(moduleName, authorized.PatternModuleName, RegexOptions.IgnoreCase)))
                {
                    message = successorDescription.Message;
                    messageType = successorDescription.MessageType;
                    return true;
                }
            }
            return false;
        }

        public override string ToString()
        {
            List<String> descs = new List<String>();

            foreach (SuccessorDescription src in this)
            {
                descs.Add(src.ToString());
            }
            return string.Join("; ", descs.ToArray());
        }
    }
    [DebuggerDisplay("{ToString()}")]
    class SuccessorRulesStorage : Dictionary<string, SuccessorDescriptions>
    {
        /// <summary>
        /// A missing key first gets an empty list, so the following existence and null checks pass
        /// for it. False is returned only when the pattern is a duplicate under that key. Keys are
        /// compared with the dictionary's default, case-sensitive comparer.
        /// </summary>
        public bool Add(string moduleName, string modulePattern, string message, string messageType, string ruleType)
        {
            SuccessorDescriptions successors = null;
            if (ContainsKey(moduleName) == false)
            {
                successors = new SuccessorDescriptions();
                Add(moduleName, successors);
            }

            if (ContainsKey(moduleName) == false)
                return false;

            successors = this[moduleName];
            if (successors == null)
                return false;
            bool ret = successors.Add(modulePattern, message, messageType, ruleType);
            if (ret == false)
                return false;

            return true;
        }

        /// <summary>
        /// A predecessor with no rules returns false, leaving message null and the type Error1. The
        /// key must match the order number exactly.
        /// </summary>
        public bool IsAnError(string moduleName, string successorModuleName, out string message, out CompilerMessage messageType)
        {
            message = null;
            messageType = CompilerMessage.Error1;

            if (ContainsKey(moduleName) == false)
                return false;

            SuccessorDescriptions successors = this[moduleName];
            return successors.IsAnError(successorModuleName, out message, out messageType);
        }

        public override string ToString()
        {
            List<String> descs = new List<String>();

            foreach (KeyValuePair<string, SuccessorDescriptions> src in this)
            {
                descs.Add(string.Format("Key={0}, Value=[{1}]", src.Key, src.Value.ToString()));
            }
            return string.Join("| ", descs.ToArray());
        }
    }
    /// <summary>
    /// Static, so one rule set is shared by all analyser instances. The lock covers only the check,
    /// the fill and the return, not later reads or Clear.
    /// </summary>
    static class RulesStorage
    {
        private static SuccessorRulesStorage rulesStorage = new SuccessorRulesStorage();
        private static object lockThis = new object();

        public static SuccessorRulesStorage Singleton
        {
            get
            {
                lock (lockThis)
                {
                    // The fill runs whenever the storage is empty, so a fill that added no rules
                    // is retried on the next access. If a fill aborts after adding some rules,
                    // those rules stay, and the non-zero count stops any retry.
                    if (rulesStorage.Count == 0)
                    {
                        FillStorage();
                    }

                    return rulesStorage;
                }
            }
        }

        /// <summary>
        /// The expected XML is a se:RulesSuccessor element whose children carry an Id, the
        /// predecessor's order number. Each grandchild's element name is the rule type, with a Type
        /// attribute for the message type and a Message attribute naming a resource. Each
        /// great-grandchild's Id is a successor pattern. XML comments are skipped. Any missing
        /// attribute returns false, keeping the rules added so far.
        /// </summary>
        private static bool FillStorage()
        {

            IMetaObject metaObjectTM5Manager = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle,
                            SuccessorHelper.GetTM5ManagerGuid);

            if (metaObjectTM5Manager == null)
                return false;

            IDeviceObject deviceObject = metaObjectTM5Manager.Object as IDeviceObject;
            if (deviceObject == null)
                return false;

            if (deviceObject.Connectors == null || deviceObject.Connectors.Count < 3)
                return false;

            /*Real connectors begin from 2*/
            IConnector cnr = deviceObject.Connectors[2];
            if (cnr == null)
                return false;

            /* Is the user rule file in the Connector 3 (Index 2) CustomItems of the TM5 Controller ?
             */
            foreach (ICustomItem customItem in cnr.CustomItems)
            {
                if (customItem.Name == "se:RulesSuccessor")
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    // With no resolver, the document does not fetch external resources it
                    // references while loading.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.LoadXml(customItem.Data);
                    // Matches the qualified name including its prefix, and only the first matching
                    // element's children are read.
                    XmlNodeList xmlModuleNodeList = xmlDocument.GetElementsByTagName("se:RulesSuccessor");
                    if (xmlModuleNodeList.Count <= 0)
                        return false;

                    foreach (XmlNode nodeParent in xmlModuleNodeList[0].ChildNodes)
                    {
                        if (nodeParent == null)
                            return false;
                        if (nodeParent.NodeType == XmlNodeType.Comment)
                            continue;

                        XmlAttribute xmlAttIdParent = nodeParent.Attributes["Id"];
                        if (xmlAttIdParent == null)
                            return false;
                        string moduleNameParent = xmlAttIdParent.Value;

                        foreach (XmlNode nodeChild in nodeParent.ChildNodes)
                        {
                            if (nodeChild == null)
                                return false;
                            if (nodeChild.NodeType == XmlNodeType.Comment)
                                continue;
                            XmlAttribute xmlTypeAttribute = nodeChild.Attributes["Type"];
                            if (xmlTypeAttribute == null)
                                return false;
                            XmlAttribute xmlMessageAttribute = nodeChild.Attributes["Message"];
                            if (xmlMessageAttribute == null)
                                return false;
                            string strType = xmlTypeAttribute.Value;
                            string strMessage = xmlMessageAttribute.Value;
                            // LocalName drops the prefix, so an element named with a prefix still
                            // yields a plain rule-type word for SuccessorDescription to compare.
                            string ruleType = nodeChild.LocalName;

                            foreach (XmlNode nodeOccur in nodeChild.ChildNodes)
                            {
                                if (nodeOccur == null)
                                    return false;
                                if (nodeOccur.NodeType == XmlNodeType.Comment)
                                    continue;
                                XmlAttribute xmlAttIdOccur = nodeOccur.Attributes["Id"];
                                if (xmlAttIdOccur == null)
                                    return false;
                                string modulePattern = xmlAttIdOccur.Value;
                                rulesStorage.Add(moduleNameParent, modulePattern, strMessage, strType, ruleType);
                            }
                        }
                    }
                }
            }

            return true;
        }

        public static void Clear()
        {
            rulesStorage.Clear();
        }
    }

    [TypeGuid("{40D912E5-7F18-44c3-A7E7-B71E12750060}")]
    class SuccessorRules : IBuildAnalyserRule
    {
        #region IBuildAnalyserRule Membres

        /// <summary>
        /// Tests the pairs (i, i+1) up to the second-to-last module, so lists of zero or one module
        /// produce no messages. Example: modules A, B, C give the checks (A, B) and (B, C). Each
        /// message is attached to the successor module.
        /// </summary>
        public void Analyse(IBuildMessageLogger analyser)
        {
            IMetaObject deviceMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (deviceMetaObject == null || Tools.IsExcludeFromBuild(deviceMetaObject))
                return;

            IMetaObject[] modules;
            bool ret = SuccessorHelper.GetModules(deviceMetaObject, out modules);
            if (ret == false)
                return;

            // Clearing here means the first Singleton access in the loop reloads the rules from
            // the manager that GetModules just stored. Later iterations reuse them, because the
            // count is no longer zero.
            RulesStorage.Clear();
            for (int i = 0; i < modules.Length - 1; i++)
            {
                IMetaObject metaObject = modules[i];
                if (metaObject == null)
                    return;
                string orderNumber = SuccessorHelper.GetOrderNumber(metaObject);

                IMetaObject metaObjectSuccessor = modules[i + 1];
                if (metaObjectSuccessor == null)
                    return;
                string successorOrderNumber = SuccessorHelper.GetOrderNumber(metaObjectSuccessor);

                string message;
                CompilerMessage messageType;
                if (RulesStorage.Singleton.IsAnError(orderNumber, successorOrderNumber, out message, out messageType))
                {
                    // The rule's message is a resource name, resolved to a format string. In it,
                    // {0} is the predecessor's order number and {1} is the successor's.
                    analyser.AddMessage(metaObjectSuccessor.ObjectGuid, 0,
                        string.Format(GetRessourceByName(message), orderNumber, successorOrderNumber),
                                messageType, CompilerMessageWhen.ObjectCreation);
                }
            }
        }
        #endregion

        /// <summary>
        /// A new ResourceManager is created on every call. When the name is not found, or a listed
        /// exception is thrown, the name itself is returned, and an empty string is returned for a
        /// null name. Example: an unknown name "X" comes back as "X" and is used directly as the
        /// format string.
        /// </summary>
        private string GetRessourceByName(string name)
        {
            ResourceManager manager = new ResourceManager("Zallanex.Automation.OEM.BuildConfiguration.Resources.M258BuildConfiguration",
                                Assembly.GetExecutingAssembly());
            if (manager == null)
                return name;

            String textValue = null;
            try
            {
                textValue = manager.GetString(name);
            }
            catch (ArgumentNullException)
            {
            }
            catch (MissingManifestResourceException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            return textValue ?? name ?? string.Empty;
        }
    }
}
