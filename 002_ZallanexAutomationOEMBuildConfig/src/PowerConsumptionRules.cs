/*
 * Checks the power consumption of the device being built and turns the results into build
 * messages. Analyse reads the device's meta object. GetDeviceFromMeta then picks the first module
 * two levels below it whose order number is "TM5". That module is parsed with
 * M258PowerConsumptionClass, and the resulting supply consumptions go to Analyses, whose message
 * list is logged.
 */
using System;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.LanguageModel;

using Zallanex.Automation.OEM.M258PowerConsumption;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{57C67D3E-DA4C-4bac-ACF7-3762A767D5D4}")]
    class PowerConsumptionRules : IBuildAnalyserRule
    {
        public void Analyse(IBuildMessageLogger analyser)
        {
            M258PowerConsumptionClass powerConsumption = new M258PowerConsumptionClass();

            IMetaObject metaProject = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            IDeviceObject device = null;
            this.GetDeviceFromMeta(metaProject, out device);
            SupplyConsumptions supplyConsumptions = powerConsumption.ParseDeviceObject(device);

            Analyses analyses = new Analyses();
            Messages messages = analyses.GetMessages(supplyConsumptions);

            // Entries of type Message are logged as warnings on their own object. Entries of type
            // Warning, in the next loop, are logged as errors against the application, so each
            // kind is raised one level in severity.
            foreach (Message message in messages.GetMessages(MessageType.Message))
            {
                analyser.AddMessage(message.ObjectGuid, 0, message.GetMessage(), CompilerMessage.Warning, CompilerMessageWhen.OnBuild);
            }
            foreach (Message message in messages.GetMessages(MessageType.Warning))
            {
                analyser.AddMessage(analyser.Application, 0, message.GetMessage(), CompilerMessage.Error, CompilerMessageWhen.OnBuild);
            }
        }

        /// <summary>
        /// Set deviceObject as IDeviceObject of M258 by checking the children of metaMyPLC.
        /// </summary>
        private bool GetDeviceFromMeta(IMetaObject metaMyPLC, out IDeviceObject deviceObject)
        {
            deviceObject = null;
            // The search is only two levels deep: each direct child of metaMyPLC is read as a
            // group, and each child of a group as a module; deeper objects are never visited.
            foreach (Guid group in metaMyPLC.SubObjectGuids)
            {
                IMetaObject metaGroup = SystemInstances.ObjectMgr.GetObjectToRead(metaMyPLC.ProjectHandle, group);
                foreach (Guid module in metaGroup.SubObjectGuids)
                {
                    IMetaObject metaModule = SystemInstances.ObjectMgr.GetObjectToRead(metaGroup.ProjectHandle, module);
                    IDeviceObject devModule = metaModule.Object as IDeviceObject;
                    // The first device whose order number equals "TM5" ends both loops, so later
                    // matching modules are ignored, and children that are not IDeviceObject are
                    // passed over.
                    if (devModule != null && devModule.DeviceInfo.OrderNumber == "TM5")
                    {
                        deviceObject = devModule;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
