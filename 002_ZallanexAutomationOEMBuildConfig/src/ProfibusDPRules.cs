/*
 * Warns when a Profibus device in a PCI slot of the controller is given more than MaxSizeData
 * bytes of input or output. Analyse walks the device's children, skipping any excluded from the
 * build through SkipBuildAnalysis. It hands each connector with the PCI interface string to
 * AnalyzePCISlots. AnalyzePCISlots adds up the byte sizes of the modules below each matching slot
 * device, using the two module tables, and reports once a total passes the limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceObject;

using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.MxxxCustomParameterValidation;

namespace Zallanex.Automation.OEM.BuildConfiguration
{

    [TypeGuid("{4400981E-0A30-414c-9FDB-79D54DCF7F52}")]
    class ProfibusDPRules : IBuildAnalyserRule
    {
        /// <summary>
        /// Device identification id compared in AnalyzePCISlots; only slot devices with exactly
        /// this id have their modules summed.
        /// </summary>
        const string ProfibusID = "101a 0034";
        /// <summary>
        /// Limit applied separately to the input total and to the output total of one slot device.
        /// </summary>
        const int MaxSizeData = 244;
        /// <summary>
        /// Maps a module id to the number of input bytes it adds; an id found here is never looked
        /// up in ModulesId_Output.
        /// </summary>
        private Dictionary<int, int> ModulesId_Input = new Dictionary<int,int>() { { 10, 2 }, 
                                                                                        { 14, 4 }, 
                                                                                        { 30, 8 }, 
                                                                                        { 34, 8 }, 
                                                                                        { 38, 16 }, 
                                                                                        { 46, 24 }, 
                                                                                        { 50, 16 }, 
                                                                                        { 62, 40 }, 
                                                                                        { 70, 64 } };
        /// <summary>
        /// Maps a module id to the number of output bytes it adds; consulted only when the id is
        /// not an input module, and an id in neither table adds nothing.
        /// </summary>
        private Dictionary<int, int> ModulesId_Output = new Dictionary<int, int>() { { 12, 2 }, 
                                                                                        { 16, 4 }, 
                                                                                        { 32, 8 }, 
                                                                                        { 36, 8 }, 
                                                                                        { 40, 16 }, 
                                                                                        { 48, 24 }, 
                                                                                        { 52, 16 }, 
                                                                                        { 64, 40 }, 
                                                                                        { 72, 64 } };

        public void Analyse(IBuildMessageLogger analyser)
        {
            // Nothing is reported when the device object cannot be read or is itself excluded from
            // the build.
            IMetaObject deviceMeta = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (deviceMeta == null)
            {
                return;
            }

            if (this.SkipBuildAnalysis(deviceMeta))
            {
                return;
            }

            foreach (Guid childGuid in deviceMeta.SubObjectGuids)
            {
                // Children that cannot be read or are not explicit connectors are passed over.
                IMetaObject mxxxSelectionMeta = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, childGuid);
                if (mxxxSelectionMeta == null)
                {
                    continue;
                }
                IExplicitConnector selectedController = mxxxSelectionMeta.Object as IExplicitConnector;
                if (selectedController == null)
                {
                    continue;
                }

                if (this.SkipBuildAnalysis(mxxxSelectionMeta))
                {
                    // An excluded controller slot is skipped; the later slots are still checked.
                    continue;
                }

                // Only the connector with the PCI interface is analysed; other connectors under
                // the device are ignored.
                if (selectedController.Interface == "Zallanex.Mxxx.PCI")
                {
                    this.AnalyzePCISlots(selectedController, analyser);
                }
            }
        }

        private void AnalyzePCISlots(IExplicitConnector pciExplicitConnector, IBuildMessageLogger analyser)
        {            
            foreach (Guid guidSlot in pciExplicitConnector.MetaObject.SubObjectGuids)
            {
                var metaSlot = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guidSlot);
                // A slot child is kept only when it is a device whose identification id equals
                // ProfibusID. The totals start at zero for each such device, so the limit holds
                // per device.
                if (metaSlot != null && 
                    metaSlot.Object is IDeviceObject && 
                    (metaSlot.Object as IDeviceObject).DeviceIdentification.Id == ProfibusID) 
                {
                    // If IModuleIdentification is null then we are on a profibus DeviceIdentification
                    // there is nothing to check
                    int InputBytes = 0;
                    int OutputBytes = 0;
                    foreach (Guid devGuid in metaSlot.Object.MetaObject.SubObjectGuids)
                    {
                        var metadevListInSlot = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, devGuid);
                        // Children that are not devices with a module identification add no bytes,
                        // but the limit check below still runs after them.
                        if (metadevListInSlot != null && 
                            metadevListInSlot.Object is IDeviceObject && 
                            (metadevListInSlot.Object as IDeviceObject).DeviceIdentification is IModuleIdentification)
                        {
                            int nb_byte = 0;
                            // ModuleId must hold a numeric value, otherwise Convert.ToInt32
                            // throws; for example, id 70 adds 64 input bytes and id 72 adds 64
                            // output bytes.
                            if (ModulesId_Input.TryGetValue(Convert.ToInt32(((metadevListInSlot.Object as IDeviceObject).DeviceIdentification as IModuleIdentification).ModuleId), out nb_byte))
                            {
                                InputBytes += nb_byte;
                            }
                            else if (ModulesId_Output.TryGetValue(Convert.ToInt32(((metadevListInSlot.Object as IDeviceObject).DeviceIdentification as IModuleIdentification).ModuleId), out nb_byte))
                            {
                                OutputBytes += nb_byte;
                            }
                        }
                        // The check runs after every child, so the warning lands on the child that
                        // pushes a total over MaxSizeData. Four modules of id 70 give 64, 128,
                        // 192, 256, and the fourth, at 256 > 244, is reported with 256.
                        if (InputBytes > MaxSizeData || OutputBytes > MaxSizeData)
                        {
                            analyser.AddMessage(devGuid, 0, string.Format(Resources.M258BuildConfiguration.PCIProfibusLimit, Math.Max(InputBytes, OutputBytes), MaxSizeData), CompilerMessage.Warning, CompilerMessageWhen.Always);
                            // Counting for this device stops after its first warning, so each
                            // Profibus device reports at most once; the next slot device is still
                            // checked.
                            break;
                        }
                    }
                }
            }
        }

        #region utils

        /// <summary>
        /// Return true if the object should not be built 
        /// If there is no meta information, return false, as this function is used to exclude object from the warning report.
        /// </summary>
        /// <param name="metaObj"></param>
        /// <returns></returns>
        bool SkipBuildAnalysis(IMetaObject metaObj)
        {
            // The first IBuildProperty found in Properties decides the answer, and any later build
            // properties are never read.
            for (int i = 0; i < metaObj.Properties.Length; i++)
            {
                IBuildProperty buildProp = metaObj.Properties.GetValue(i) as IBuildProperty;
                if (buildProp != null)
                {
                    return buildProp.ExcludeFromBuild;
                }
            }

            return false;
        }
        #endregion
    }
}
