using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.BuildConfiguration;

namespace Zallanex.Automation.OEM.M258Common
{
    /// <summary>
    /// Lookups in the controller's device tree that several build rules share: the build
    /// property, the controller's explicit connectors (ExpertIO, TM5 bus) and the modules below
    /// them.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Module id prefix of the two embedded fast I/O modules, DM72F0 and DM72F1.
        /// </summary>
        private const string DM72F = "DM72F";

        /// <summary>
        /// True when the object's build property excludes it from the build. Only the first build
        /// property found decides; an object with none is built.
        /// </summary>
        public static bool IsExcludeFromBuild(IMetaObject metaObject)
        {
            IBuildProperty buildProperty = metaObject.Properties.OfType<IBuildProperty>().FirstOrDefault();
            return buildProperty != null && buildProperty.ExcludeFromBuild;
        }

        /// <summary>
        /// The controller's ExpertIO connector, null when it has none.
        /// </summary>
        public static IExplicitConnector GetExpertIOConnector(IDeviceObject device)
        {
            return GetExplicitConnector(device.MetaObject, Constants.ExpertIOConnector);
        }

        /// <summary>
        /// The DM72F0 and DM72F1 modules anywhere below the controller. Only devices with a module
        /// identification are returned.
        /// </summary>
        public static IDeviceObject[] GetDM72FModules(IDeviceObject device)
        {
            return Descendants(device.MetaObject)
                .Select(meta => meta.Object as IDeviceObject)
                .Where(module => module != null && module.DeviceIdentification is IModuleIdentification
                    && ((IModuleIdentification)module.DeviceIdentification).ModuleId.StartsWith(DM72F))
                .ToArray();
        }

        /// <summary>
        /// Counts the expansion modules on the TM5 bus, that is every device below the TM5
        /// managers of the TM5 connector, against the bus length the controller's parameter
        /// BusLengthParameterId sets. The message goes to the controller, tagged with that
        /// parameter. Without the parameter or the TM5 connector nothing is counted.
        /// </summary>
        public static bool IsExceededCountModuleMax(IMetaObject deviceMeta, out int count, out int maxCount, out Guid objectGuid, out long messageTag)
        {
            count = 0;
            maxCount = 0;
            objectGuid = deviceMeta.ObjectGuid;
            messageTag = Constants.BusLengthParameterId;

            IDeviceObject device = deviceMeta.Object as IDeviceObject;
            IParameter busLength = device?.Connectors
                .Select(connector => connector.HostParameterSet.GetParameter(Constants.BusLengthParameterId))
                .FirstOrDefault(parameter => parameter != null);
            IExplicitConnector tm5 = GetExplicitConnector(deviceMeta, Constants.TM5expansionConnector);
            if (busLength == null || tm5 == null || !int.TryParse(busLength.Value, out maxCount))
                return false;

            count = SubObjects(tm5.MetaObject).Sum(manager => Descendants(manager).Count(meta => meta.Object is IDeviceObject));
            return count > maxCount;
        }

        /// <summary>
        /// The variables mapped on the channels of the controller's ExpertIO connector, each with
        /// the IEC address of its channel (for example "Application.GVL.Start" to "%IX0.3").
        /// </summary>
        public static Dictionary<string, string> GetVariableAndAddressesExpertIO(IMetaObject deviceMeta)
        {
            Dictionary<string, string> mapping = new Dictionary<string, string>();
            IExplicitConnector expertIO = GetExplicitConnector(deviceMeta, Constants.ExpertIOConnector);
            if (expertIO == null)
                return mapping;

            foreach (IParameter parameter in expertIO.HostParameterSet)
            {
                foreach (IDataElement channel in new IDataElement[] { parameter }.Concat(parameter.SubElements.Cast<IDataElement>()))
                {
                    if (channel.IoMapping == null)
                        continue;
                    foreach (IVariableMapping variable in channel.IoMapping.VariableMappings)
                        mapping[variable.Variable] = channel.IoMapping.IecAddress;
                }
            }
            return mapping;
        }

        private static IExplicitConnector GetExplicitConnector(IMetaObject deviceMeta, string interfaceName)
        {
            return SubObjects(deviceMeta).Select(meta => meta.Object).OfType<IExplicitConnector>()
                .FirstOrDefault(connector => connector.Interface == interfaceName);
        }

        private static IEnumerable<IMetaObject> SubObjects(IMetaObject metaObject)
        {
            return metaObject.SubObjectGuids
                .Select(guid => SystemInstances.ObjectMgr.GetObjectToRead(metaObject.ProjectHandle, guid))
                .Where(meta => meta != null);
        }

        private static IEnumerable<IMetaObject> Descendants(IMetaObject metaObject)
        {
            return SubObjects(metaObject).SelectMany(meta => new[] { meta }.Concat(Descendants(meta)));
        }
    }
}
