// The build configuration part of the example's project: a controller with its PLC logic,
// application and task configuration, its explicit connectors (embedded serial line, PCI slots,
// two CAN buses, ExpertIO, TM5 bus with its manager) and the builders that plug devices into
// them, and the application's GVLs and POUs as the language model holds them after precompiling.
// Build() runs every build rule of the build configuration assembly through the host's build.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.PlcLogicObject;
using _3S.ElreVia.Pou;
using _3S.ElreVia.TaskConfig;
using Zallanex.Automation.OEM.BuildConfiguration;
using Zallanex.Automation.OEM.Common;
using Zallanex.Automation.OEM.M258PowerConsumption;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace ExampleHost
{
    public class M258Project
    {
        public const string Serial1 = "Zallanex.Mxxx.Serial1";
        public const string Pci = "Zallanex.Mxxx.PCI";
        public const string PciSerial = "Zallanex.PCI.SerialLine";
        public const string CanBus = "Common.CANbus.Zallanex";
        public const string Xbus = "Zallanex.Mxxx.Xbus";
        public const string ProfibusId = "101a 0034";
        /// <summary>The parameter of a serial line that holds its settings (Bauds, DataFormat).</summary>
        public const long SerialLineParameterId = 10000;
        public const long RunStopOutputId = 12345, AlarmOutputId = 12346;
        public const int Ascii = 41100, Modbus = 41101, IoScanner = 90, PciSerialLine = 41000;
        /// <summary>The ExpertIO's outputs set immediately; its I/O mapping, one parameter a block.</summary>
        public const long ImmediateOutputsId = 12351, ChannelsParameterId = 20000;
        public const string Block = "Zallanex.M258.DM72F";

        public int Handle { get; }
        public MetaObject Controller { get; }
        public MetaObject PlcLogic { get; }
        public MetaObject Application { get; private set; }
        public MetaObject TaskConfiguration { get; }
        public MetaObject Mast { get; }
        public MetaObject Serial { get; }
        public MetaObject PciSlots { get; }
        public MetaObject Can0 { get; }
        public MetaObject Can1 { get; }
        public MetaObject ExpertIO { get; }
        public MetaObject Tm5 { get; }
        public MetaObject Tm5Manager { get; }
        public PreCompileContext Context { get; }
        public PreCompileContext Library { get; }

        /// <summary>
        /// A controller that meets every rule: one application with a cyclic MAST task, a serial
        /// line at 19200 bauds and 8 data bits, the ExpertIO's channels of DM72F0 (byte 0) and
        /// DM72F1 (byte 1), a TM5 bus of at most 7 modules with its manager, which supplies 10 W,
        /// and nothing else plugged in; the application is precompiled and still empty.
        /// </summary>
        public M258Project()
        {
            Handle = Program.NewProject();
            ExplicitConnector serial = new ExplicitConnector(1, Serial1, "Serial_Line_1");
            serial.Parameters.Add(Structure(SerialLineParameterId, "SerialLine", "Bauds", "19200", "DataFormat", "8"));
            ExplicitConnector expertIO = new ExplicitConnector(5, Constants.ExpertIOConnector, "ExpertIO");
            expertIO.Parameters.Add(Output(RunStopOutputId, "Run/Stop output"));
            expertIO.Parameters.Add(Output(AlarmOutputId, "Alarm output"));
            expertIO.Parameters.Add(new Parameter(ImmediateOutputsId, "ImmediateOutputs", "0"));
            expertIO.Parameters.Add(new Parameter(Variables.AuthorizedAddressParameterId, "AuthorizedAddress"));
            expertIO.Parameters.Add(Channels(0));
            expertIO.Parameters.Add(Channels(1));
            ExplicitConnector tm5 = new ExplicitConnector(6, Constants.TM5expansionConnector, "TM5");
            tm5.Parameters.Add(new Parameter(Constants.BusLengthParameterId, "BusLength", "7"));
            ExplicitConnector[] connectors =
            {
                serial, new ExplicitConnector(2, Pci, "PCI_Slots"), new ExplicitConnector(3, CanBus, "CAN0"),
                new ExplicitConnector(4, CanBus, "CAN1"), expertIO, tm5
            };
            Controller = Program.Objects.AddObject(Handle, Guid.Empty, "MyController",
                new DeviceObject(new DeviceIdentification(4096, "101a 0200"), "M258 controller", connectors));
            MetaObject[] metas = connectors.Select(c => Program.Objects.AddObject(Handle, Controller.ObjectGuid, c.VisibleInterfaceName, c)).ToArray();
            Serial = metas[0];
            PciSlots = metas[1];
            Can0 = metas[2];
            Can1 = metas[3];
            ExpertIO = metas[4];
            Tm5 = metas[5];
            DeviceObject manager = new DeviceObject(new DeviceIdentification(4097, "101a 0300"), "TM5 Manager",
                Power(new Connector(0, ConnectorRole.Child, Constants.TM5expansionConnector), M258PowerConsumptionClass.PowerSupplyParameterId, 10000),
                new Connector(1, ConnectorRole.Parent, "Zallanex.Mxxx.XbusEmbedded"),
                new Connector(2, ConnectorRole.Parent, Xbus));
            ((DeviceInfo)manager.DeviceInfo).OrderNumber = "TM5";
            Tm5Manager = Add(Tm5, "TM5_Manager", manager);

            PlcLogic = Add(Controller, "Plc Logic", new PlcLogicObject());
            Application = AddApplication("Application");
            TaskConfiguration = Add(Application, "Task Configuration", new TaskConfigObject());
            Mast = AddTask("MAST", KindOfTask.cyclic);
            Context = LanguageModel.AddPreCompileContext(Handle, Application.ObjectGuid);
            Library = (PreCompileContext)LanguageModel.GetPrecompileContext(Guid.Empty);
        }

        private static LanguageModelManager LanguageModel => (LanguageModelManager)SystemInstances.LanguageModelMgr;

        public MetaObject AddApplication(string name) { return Add(PlcLogic, name, new Application(Controller.ObjectGuid)); }

        public MetaObject AddTask(string name, KindOfTask kind, string externalEvent = "")
        {
            return Add(TaskConfiguration, name, new TaskObject(name, kind, externalEvent));
        }

        /// <summary>A CANmotion manager on a CAN bus, with its sync setting (parameter 257).</summary>
        public MetaObject AddCanDevice(MetaObject bus, bool sync)
        {
            Connector motion = new Connector(1, ConnectorRole.Parent, "Zallanex.CANbus.Motion");
            motion.Parameters.Add(new Parameter(Constants.SyncParameter, "Sync", sync ? "TRUE" : "FALSE"));
            return Add(bus, "CANmotion", new DeviceObject(new DeviceIdentification(4098, "101a 0400"), "CANmotion",
                new Connector(0, ConnectorRole.Child, CanBus), motion));
        }

        /// <summary>An ASCII manager on the embedded serial line: pairs of element name and value.</summary>
        public MetaObject AddAsciiManager(params string[] settings)
        {
            Connector connector = new Connector(0, ConnectorRole.Child, Serial1);
            connector.Parameters.Add(Structure(10010, "ASCII", new[] { "CharFrameStart", "0", "CharFrameEnd1", "13", "CharFrameEnd2", "0",
                "FrameLengthReceived", "0", "FrameReceivedTimeout", "0" }.Concat(settings).ToArray()));
            return Add(Serial, "ASCII_Manager", new DeviceObject(new DeviceIdentification(Ascii, "ASCII"), "ASCII_Manager", connector));
        }

        /// <summary>A Modbus manager on the embedded serial line (Mode 0 is RTU, 1 ASCII).</summary>
        public MetaObject AddModbusManager(string mode, string interframeDelay)
        {
            Connector connector = new Connector(0, ConnectorRole.Child, Serial1);
            connector.Parameters.Add(Structure(10020, "Modbus", "Mode", mode, "InterframeDelay", interframeDelay, "Address", "1"));
            return Add(Serial, "Modbus_Manager", new DeviceObject(new DeviceIdentification(Modbus, "Modbus"), "Modbus_Manager", connector));
        }

        /// <summary>A PCI serial line card in the next PCI slot with its line settings.</summary>
        public MetaObject AddPciSerialLine(string bauds, string dataBits)
        {
            Connector line = new Connector(1, ConnectorRole.Parent, PciSerial);
            line.Parameters.Add(Structure(SerialLineParameterId, "SerialLine", "Bauds", bauds, "DataFormat", dataBits));
            return Add(PciSlots, "Serial_Line_Card", new DeviceObject(new DeviceIdentification(PciSerialLine, "101a 0500"), "Serial line card",
                new Connector(0, ConnectorRole.Child, Pci), line));
        }

        /// <summary>A Modbus IO scanner on a serial line (mode 'RTU' or 'ASCII', time between frames in ms).</summary>
        public MetaObject AddIoScanner(MetaObject line, string mode, string timeBetweenFrames)
        {
            Connector scanner = new Connector(1, ConnectorRole.Parent, "Zallanex.ModbusSerial");
            scanner.Parameters.Add(new Parameter(9000, "Mode", mode));
            scanner.Parameters.Add(new Parameter(9002, "TimeBetweenFrames", timeBetweenFrames));
            string lineInterface = line.Object is IExplicitConnector ? Serial1 : PciSerial;
            return Add(line, "Modbus_IOScanner", new DeviceObject(new DeviceIdentification(IoScanner, "IOScanner"), "Modbus IOScanner",
                new Connector(0, ConnectorRole.Child, lineInterface), scanner));
        }

        /// <summary>A Profibus DP master card in the next PCI slot with modules given by module id.</summary>
        public MetaObject AddProfibus(params string[] moduleIds)
        {
            MetaObject master = Add(PciSlots, "Profibus_DP_Master", new DeviceObject(new DeviceIdentification(4099, ProfibusId), "Profibus DP master",
                new Connector(0, ConnectorRole.Child, Pci), new Connector(1, ConnectorRole.Parent, "Zallanex.Profibus")));
            foreach (string moduleId in moduleIds)
                Add(master, "DP_Module_" + (master.SubObjectGuids.Length + 1), new DeviceObject(new ModuleIdentification(4100, "101a 0035", moduleId), "Profibus module",
                    new Connector(0, ConnectorRole.Child, "Zallanex.Profibus")));
            return master;
        }

        /// <summary>An expansion module at the end of the TM5 bus; it draws and supplies power in mW.</summary>
        public MetaObject AddModule(string orderNumber, int draws = 0, int supplies = 0)
        {
            Connector connector = Power(Power(new Connector(0, ConnectorRole.Child, Xbus), M258PowerConsumptionClass.PowerConsumptionParameterId, draws),
                M258PowerConsumptionClass.PowerSupplyParameterId, supplies);
            DeviceObject module = new DeviceObject(new ModuleIdentification(4101, "101a 0600", orderNumber), orderNumber, connector);
            ((DeviceInfo)module.DeviceInfo).OrderNumber = orderNumber;
            return Add(Tm5Manager, orderNumber, module);
        }

        /// <summary>An ExpertIO block, DM72F0 or DM72F1, with the slot of its function modules.</summary>
        public MetaObject AddBlock(string moduleId)
        {
            return Add(ExpertIO, moduleId, new DeviceObject(new ModuleIdentification(4102, "101a 0700", moduleId), moduleId,
                new Connector(0, ConnectorRole.Child, Constants.ExpertIOConnector), new Connector(1, ConnectorRole.Parent, Block)));
        }

        /// <summary>A function module (HSC, PWM ...) of a block that uses the channels named ("I1.0").</summary>
        public MetaObject AddFunctionModule(MetaObject block, string name, params string[] channels)
        {
            Connector connector = new Connector(0, ConnectorRole.Child, Block);
            connector.CustomItems.Add(new CustomItem(Constants.BlockParameterUsedTag, "<se:BlockParameterUsed xmlns:se=\"urn:example:expertio\">" +
                string.Concat(channels.Select(c => "<se:Channel Id=\"" + c + "\"/>")) + "</se:BlockParameterUsed>"));
            return Add(block, name, new DeviceObject(new DeviceIdentification(4103, "101a 0800"), name, connector));
        }

        /// <summary>Maps a variable ("Application.GVL.x") on the ExpertIO channel at that address.</summary>
        public void MapChannel(string address, string variable)
        {
            foreach (Parameter block in ((ExplicitConnector)ExpertIO.Object).Parameters.Cast<Parameter>().Where(p => p.ChannelType == ChannelType.variableMapping))
                foreach (DataElement channel in block)
                    if (channel.IoMapping.IecAddress == address)
                        channel.IoMapping.VariableMappings.AddMapping(variable, false);
        }

        /// <summary>A GVL of the application with its variables.</summary>
        public Signature AddGvl(string name, params Variable[] variables)
        {
            Signature gvl = new Signature(name, Operator.none, Add(Application, name, new GVLObject()).ObjectGuid, variables);
            Context.Gvls.Add(gvl);
            return gvl;
        }

        /// <summary>A POU of the application (program, function block, function) with its body and variables.</summary>
        public Signature AddPou(string name, Operator kind, Statement body, params Variable[] variables)
        {
            Signature pou = new Signature(name, kind, Add(Application, name, new POUObject()).ObjectGuid, variables) { Body = body };
            Context.Pous.Add(pou);
            return pou;
        }

        /// <summary>A function of a library: it is in the project's own context and not in the application's tree.</summary>
        public Signature AddLibraryFunction(string name, Statement body, params Variable[] variables)
        {
            Signature function = new Signature(name, Operator.function, Guid.Empty, variables) { Body = body };
            Library.Pous.Add(function);
            return function;
        }

        /// <summary>Makes a task call the programs.</summary>
        public static void Runs(MetaObject task, params string[] programs)
        {
            foreach (string program in programs)
                ((TaskObject)task.Object).Pous.Add(program);
        }

        /// <summary>The successor rules of the TM5 bus: the se:RulesSuccessor item of its bus connector.</summary>
        public void SetSuccessorRules(string xml)
        {
            ((IDeviceObject)Tm5Manager.Object).Connectors[2].CustomItems.Add(new CustomItem(Constants.RulesSuccessorTag, xml));
        }

        public static void Exclude(MetaObject meta) { meta.Properties = new object[] { new BuildProperty { ExcludeFromBuild = true } }; }

        public static void Disable(MetaObject device) { ((DeviceObject)device.Object).Disable = true; }

        /// <summary>The settings of the embedded serial line: Bauds and DataFormat (data bits).</summary>
        public IParameter SerialLineSettings => ((IConnector)Serial.Object).HostParameterSet.GetParameter(SerialLineParameterId);

        public IParameter ExpertIOParameter(long id) { return ((IExplicitConnector)ExpertIO.Object).HostParameterSet.GetParameter(id); }

        /// <summary>Runs every build rule for the controller and the application, as the host's build does.</summary>
        public List<BuildMessage> Build()
        {
            return BuildHost.Build(typeof(Constants).Assembly, Handle, Controller.ObjectGuid, Application.ObjectGuid);
        }

        public string NameOf(Guid objectGuid)
        {
            IMetaObject meta = Program.Objects.GetObjectToRead(Handle, objectGuid);
            return meta?.Name ?? Library.AllSignatures.FirstOrDefault(s => s.ObjectGuid == objectGuid)?.Name ?? "(project)";
        }

        private MetaObject Add(MetaObject parent, string name, IObject obj) { return Program.Objects.AddObject(Handle, parent.ObjectGuid, name, obj); }

        /// <summary>A structured parameter: pairs of element name and value, later pairs override earlier ones.</summary>
        private static Parameter Structure(long id, string name, params string[] elements)
        {
            Parameter parameter = new Parameter(id, name);
            Dictionary<string, string> values = new Dictionary<string, string>();
            for (int i = 0; i < elements.Length; i += 2)
                values[elements[i]] = elements[i + 1];
            foreach (KeyValuePair<string, string> element in values)
                parameter.Add(new DataElement(element.Key, element.Value));
            return parameter;
        }

        /// <summary>The I/O mapping of an ExpertIO block: inputs I0 to I3 and outputs Q0 and Q1 in byte block.</summary>
        private static Parameter Channels(int block)
        {
            Parameter parameter = new Parameter(ChannelsParameterId + block, "DM72F" + block, "", ChannelType.variableMapping);
            foreach (string channel in new[] { "I0", "I1", "I2", "I3", "Q0", "Q1" })
            {
                DataElement element = new DataElement(channel);
                element.IoMapping.IecAddress = "%" + channel[0] + "X" + block + "." + channel[1];
                parameter.Add(element);
            }
            return parameter;
        }

        /// <summary>A power figure of a TM5 device, in mW, when it has one.</summary>
        private static Connector Power(Connector connector, long id, int milliwatts)
        {
            if (milliwatts > 0)
                connector.Parameters.Add(new Parameter(id, "Power" + id, milliwatts.ToString()));
            return connector;
        }

        /// <summary>An ExpertIO output choice: none, or an output of block 0 (DM72F0) or block 1 (DM72F1).</summary>
        private static Parameter Output(long id, string visibleName)
        {
            Parameter parameter = new Parameter(id, "Output" + id, "0") { VisibleName = visibleName };
            parameter.Enumeration.Add(new EnumerationValue("0", "None", "None"));
            parameter.Enumeration.Add(new EnumerationValue("1", "B0_Q0", "DM72F0 Q0"));
            parameter.Enumeration.Add(new EnumerationValue("2", "B1_Q0", "DM72F1 Q0"));
            return parameter;
        }
    }
}
