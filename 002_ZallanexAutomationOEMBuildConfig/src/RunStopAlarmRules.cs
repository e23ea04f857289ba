/*
 * Reports build errors for DM72F modules that are disabled or excluded from the build while one of
 * two ExpertIO host parameters still selects an enumeration value tied to that module's block.
 * Analyse reads both parameters once from the controller's ExpertIO connector, tests every DM72F
 * module against each, collects the messages and then logs them all on the connector.
 */
using System.Collections.Generic;

using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.DeviceObject;

using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{95712AE9-B6C4-45b1-B505-C5092B7D710F}")]
    class RunStopAlarmRules : IBuildAnalyserRule
    {
        /// <summary>
        /// Returns true with a formatted message only for a disabled or excluded module whose
        /// parameter value identifier names its block, B0 for DM72F0 and B1 for DM72F1; otherwise
        /// errorMessage stays empty.
        /// </summary>
        private bool IsUnauthorizedIOConfiguration(IDeviceObject dm72FxModule, IParameter parameter, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Exclude module from build
            if (dm72FxModule.Disable || Tools.IsExcludeFromBuild(dm72FxModule.MetaObject))
            {
                IModuleIdentification moduleIdentification = dm72FxModule.DeviceIdentification as IModuleIdentification;

                // Example: a disabled DM72F0 checked against a value identifier containing B0 is
                // flagged, while the same value on a DM72F1 is not.
                if ((moduleIdentification.ModuleId == "DM72F0" && parameter.EnumerationValue.Identifier.Contains("B0")) ||
                    (moduleIdentification.ModuleId == "DM72F1" && parameter.EnumerationValue.Identifier.Contains("B1")))
                {
                    errorMessage = string.Format(
                        Resources.M258BuildConfiguration.UnauthorizedIOConfiguration, 
                        parameter.VisibleName, 
                        parameter.EnumerationValue.VisibleName, 
                        moduleIdentification.ModuleId);

                    return true;
                }
            }
            return false;
        }

        public void Analyse(IBuildMessageLogger analyser)
        {
            IMetaObject m258Device = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);

            if (Tools.IsExcludeFromBuild(m258Device))
            {
                return;
            }

            IExplicitConnector expertioConnector = Tools.GetExpertIOConnector(m258Device.Object as IDeviceObject);

            IParameter parameter1 = expertioConnector.HostParameterSet.GetParameter(12345L);
            IParameter parameter2 = expertioConnector.HostParameterSet.GetParameter(12346L);

            IDeviceObject[] dm72ModuleCollection = Tools.GetDM72FModules(m258Device.Object as IDeviceObject);

            List<string> messages = new List<string>();
            string errorMessage;
            // Each module is tested against both parameters, so one module can add two messages.
            foreach (IDeviceObject dm72FxModule in dm72ModuleCollection)
            {
                if (IsUnauthorizedIOConfiguration(dm72FxModule, parameter1, out errorMessage))
                {
                    messages.Add(errorMessage);
                }
                if (IsUnauthorizedIOConfiguration(dm72FxModule, parameter2, out errorMessage))
                {
                    messages.Add(errorMessage);
                }
            }
            
            foreach(string message in messages)
            {
                // Every message is attached to the ExpertIO connector, not to the module it names.
                analyser.AddMessage(expertioConnector.MetaObject.ObjectGuid, 0, message, CompilerMessage.ErrorMessage, CompilerMessageWhen.OnBuild);
            }
        }
    }
}
