// The TM2 part of the example's project: a controller whose rack holds one module of each TM2
// kind and a TWDNOI10M3 with ASi masters, with the channel parameters the modules' rules edit.
using System;
using System.Linq;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceObject;

namespace ExampleHost
{
    /// <summary>
    /// A catalog entry pairing a module name with the guid text of its rules component and a
    /// factory for its connector parameters.
    /// </summary>
    public class Tm2Module
    {
        public string Name;
        public string RulesGuid;
        /// <summary>
        /// A factory rather than an array, so each AddModule call builds new Parameter objects. The
        /// same module added twice gets no shared instances.
        /// </summary>
        public Func<Parameter[]> Parameters;
    }

    public class Tm2Project
    {
        /// <summary>
        /// The controller's parent connector and every module's child connector use this same type
        /// name.
        /// </summary>
        public const string Rack = "Zallanex.Mxxx.Rack";
        public const string AsiMaster = "Common.ASiMaster";
        /// <summary>
        /// Id of the controller's rack parameter; RackTaskNames looks it up by this value.
        /// </summary>
        public const long RackParameterId = 32768;
        /// <summary>
        /// Id of the ModuleNr parameter that every ASi master starts with at "0" and that
        /// PrintProject reads.
        /// </summary>
        public const long ModuleNrId = 257;

        /// <summary>
        /// A module's position in this array goes into its identification by AddModule: TM2AMI4LT
        /// at index 2 gets "101a 0102". Reordering or inserting entries therefore changes the
        /// identification of every later module. Field names differ between modules, for example
        /// "TypeEnum" on TM2ARI8LRJ against "type_enum" elsewhere, and Edit relies on that spelling
        /// to pick choice cells.
        /// </summary>
        public static readonly Tm2Module[] Modules =
        {
            new Tm2Module { Name = "TM2ALM3LT", RulesGuid = "{1E2CC771-A3AD-431c-A803-925B1E6A4491}", Parameters = () => new[]
                { Channel(1000, "IN0", "type_enum", "2", "scope_enum", "0", "minValue", "0", "maxValue", "4095",
                    "Output_type_enum", "2", "Output_scope_enum", "0", "Output_minValue", "0", "Output_maxValue", "4095") } },
            new Tm2Module { Name = "TM2AMI2LT", RulesGuid = "{494860F3-FCC3-45b3-9F8F-837842C1AE28}", Parameters = () => new[]
                { Channel(1000, "IN0", "type_enum", "2", "scope_enum", "0", "minValue", "0", "maxValue", "4095"),
                  Channel(1001, "IN1", "type_enum", "15", "scope_enum", "240", "minValue", "0", "maxValue", "4095") } },
            new Tm2Module { Name = "TM2AMI4LT", RulesGuid = "{9B14A790-1189-40bc-9B2B-E270239E5B84}", Parameters = () => new[]
                { new Parameter(0x9440, "Mode", "0"),
                  Channel(1000, "IN0", "type_enum", "1", "scope_enum", "0", "minValue", "0", "maxValue", "4095", "LowerLimitValue", "0", "UpperLimitValue", "4095"),
                  Channel(1001, "IN1", "type_enum", "1", "scope_enum", "0", "minValue", "0", "maxValue", "4095", "LowerLimitValue", "0", "UpperLimitValue", "4095") } },
            new Tm2Module { Name = "TM2AMI8HT", RulesGuid = "{C604A274-B47C-4dff-9F26-7D593C883498}", Parameters = () => new[]
                { new Parameter(0x9540, "Type_0_10V", "0"),
                  Channel(1000, "IN0", "scope_enum", "0", "minValue", "0", "maxValue", "4095"),
                  new Parameter(2000, "InputValue0", "0", ChannelType.Input) } },
            new Tm2Module { Name = "TM2AMXNHT", RulesGuid = "{16E24B25-30F9-44ff-AFDB-167679C7246D}", Parameters = () => new[]
                { Channel(1000, "IN0", "type_enum", "0", "scope_enum", "0", "minValue", "0", "maxValue", "4095"),
                  Channel(1001, "OUT0", "type_enum", "0", "scope_enum", "0", "minValue", "0", "maxValue", "4095") } },
            new Tm2Module { Name = "TM2ARI8HT", RulesGuid = "{F78F466A-F883-48dc-98CF-3E5E8A97D0BF}", Parameters = () => new[]
                { Channel(1000, "IN0", "type_enum", "7", "scope_enum", "0", "minValue", "0", "maxValue", "1023",
                    "RValue", "10000", "TValue", "29815", "BValue", "3435", "Activation", "3000", "Reactivation", "1000") } },
            new Tm2Module { Name = "TM2ARI8LRJ", RulesGuid = "{8B3B051A-7FA4-4749-A210-3DF5A128DA7D}", Parameters = () => new[]
                { Channel(1000, "IN0", "TypeEnum", "3", "ScopeEnum", "0", "MinValue", "0", "MaxValue", "4095") } },
            new Tm2Module { Name = "TM2AVO2HT", RulesGuid = "{D9CB8B2C-BB99-4d72-924C-728D75148CB6}", Parameters = () => new[]
                { Channel(1000, "OUT0", "type_enum", "0", "scope_enum", "0", "minValue", "0", "maxValue", "4095") } },
        };

        /// <summary>A structured channel parameter: pairs of field name and value.</summary>
        public static Parameter Channel(long id, string name, params string[] fields)
        {
            // Fields are consumed as name/value pairs in order, so Channel(1000, "IN0",
            // "type_enum", "2") gets one element type_enum with "2". An odd count makes fields[i +
            // 1] throw IndexOutOfRangeException.
            Parameter parameter = new Parameter(id, name);
            for (int i = 0; i < fields.Length; i += 2)
                parameter.Add(new DataElement(fields[i], fields[i + 1]));
            return parameter;
        }

        /// <summary>
        /// Every object of this project is added and looked up with this handle.
        /// </summary>
        public int Handle { get; }
        /// <summary>
        /// The top object and the parent of every module and coupler that this class adds.
        /// </summary>
        public MetaObject Controller { get; }

        /// <summary>Builds the project in a new primary project of the stand-in.</summary>
        public Tm2Project()
        {
            Handle = Program.NewProject();
            // Connector 0 in the parent role, with the shared rack type name.
            Connector rack = new Connector(0, ConnectorRole.Parent, Rack);
            Parameter taskNames = new Parameter(RackParameterId, "Rack");
            // Expansion1TaskName to Expansion7TaskName are added without values.
            for (int i = 1; i <= 7; i++)
                taskNames.Add(new DataElement("Expansion" + i + "TaskName"));
            rack.Parameters.Add(taskNames);
            // A Guid.Empty parent makes the controller a top object of the project.
            Controller = Program.Objects.AddObject(Handle, Guid.Empty, "Controller",
                new DeviceObject(new DeviceIdentification(4096, "101a 0000"), "Controller", rack));
        }

        /// <summary>Plugs a TM2 module into the next rack slot.</summary>
        public MetaObject AddModule(string name)
        {
            // An unknown name gives -1, and Modules[-1] then throws IndexOutOfRangeException
            // before anything is added.
            int index = Array.FindIndex(Modules, m => m.Name == name);
            Connector connector = new Connector(1, ConnectorRole.Child, Rack);
            foreach (Parameter parameter in Modules[index].Parameters())
                connector.Parameters.Add(parameter);
            // The module is added under the controller, after the children already there.
            // index.ToString("00") pads to two digits, so index 7 gives "101a 0107". The coupler
            // uses "101a 0300".
            return Program.Objects.AddObject(Handle, Controller.ObjectGuid, name,
                new DeviceObject(new ModuleIdentification(4096, "101a 01" + index.ToString("00"), name), name, connector));
        }

        /// <summary>Plugs a TWDNOI10M3 into the rack and gives it the number of ASi masters asked for.</summary>
        public MetaObject AddAsiCoupler(int masters)
        {
            // The coupler's child connector carries no parameters; it only takes a place on the
            // rack.
            MetaObject coupler = Program.Objects.AddObject(Handle, Controller.ObjectGuid, "TWDNOI10M3",
                new DeviceObject(new ModuleIdentification(4096, "101a 0300", "TWDNOI10M3"), "TWDNOI10M3", new Connector(1, ConnectorRole.Child, Rack)));
            // A count of zero or less adds no masters.
            for (int i = 0; i < masters; i++)
                AddAsiMaster(coupler);
            return coupler;
        }

        /// <summary>
        /// Each master is added as the last sub object of the given coupler. Its parent connector
        /// has the AsiMaster type name and a ModuleNr of "0".
        /// </summary>
        public MetaObject AddAsiMaster(MetaObject coupler)
        {
            Connector connector = new Connector(1, ConnectorRole.Parent, AsiMaster);
            connector.Parameters.Add(new Parameter(ModuleNrId, "ModuleNr", "0"));
            return Program.Objects.AddObject(Handle, coupler.ObjectGuid, "ASi master",
                new DeviceObject(new DeviceIdentification(4097, "ASi"), "ASi master", connector));
        }

        /// <summary>
        /// The rack parameter is read through the controller's first connector rather than the
        /// Connector object built in the constructor, so it reflects what the host parameter set
        /// holds.
        /// </summary>
        public IParameter RackTaskNames => ((IDeviceObject)Controller.Object).Connectors[0].HostParameterSet.GetParameter(RackParameterId);
    }
}
