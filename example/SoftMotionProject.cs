// The SoftMotion part of the example's project: a controller with its application, whose SoftMotion
// connector holds axes and whose CAN bus may hold a CANopen remote device with axes. Each axis is a
// device with a child and a parent connector of the axis' module type and the parameters its editor
// pages read, at sensible default values.
using System;
using System.Linq;
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Engine;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceEditorSoftMotion;
using _3S.ElreVia.DeviceObject;

namespace ExampleHost
{
    public class SoftMotionProject
    {
        public const string AxisInterface = "SoftMotion.Axis";
        public const string CanInterface = "CANbus";

        public int Handle { get; }
        public MetaObject Controller { get; }
        /// <summary>The controller's application, the active application of the project.</summary>
        public Guid ApplicationGuid { get; }

        /// <summary>Builds the controller with its application in a new primary project of the stand-in.</summary>
        public SoftMotionProject()
        {
            Handle = Program.NewProject();
            Controller = Program.Objects.AddObject(Handle, Guid.Empty, "Controller",
                new DeviceObject(new DeviceIdentification(4096, "101a 0000"), "Controller",
                    new Connector(0, ConnectorRole.Parent, AxisInterface), new Connector(1, ConnectorRole.Parent, CanInterface)));
            ApplicationGuid = Program.Objects.AddObject(Handle, Controller.ObjectGuid, "Application", new Application(Controller.ObjectGuid)).ObjectGuid;
            ((HostEngine)SystemInstances.Engine).SetActiveApplication(ApplicationGuid);
        }

        /// <summary>Adds an axis under the controller.</summary>
        public MetaObject AddAxis(string name, int moduleType, params Parameter[] parameters)
        {
            return AddAxis(Controller, name, moduleType, parameters);
        }

        /// <summary>Adds an axis of the module type with the given parameters (by default those of its pages) under
        /// the device: its child connector plugs into the device, and the parent connector of the same module is
        /// hosted at it.</summary>
        public MetaObject AddAxis(MetaObject parent, string name, int moduleType, params Parameter[] parameters)
        {
            Connector connector = new Connector(1, ConnectorRole.Child, AxisInterface, moduleType);
            foreach (Parameter parameter in parameters.Length > 0 ? parameters : AxisParameters(moduleType))
                connector.Parameters.Add(parameter);
            return Program.Objects.AddObject(Handle, parent.ObjectGuid, name,
                new DeviceObject(new DeviceIdentification(moduleType, "SM " + moduleType), name, connector,
                    new Connector(connector, 2, ConnectorRole.Parent, "SoftMotion.Module")));
        }

        /// <summary>A CANopen remote device under the controller. Axes plug into its parent connector, whose
        /// receive and transmit PDO entries are given as (index, subindex, IEC address, type).</summary>
        public MetaObject AddCanRemoteDevice(string name, (string, string, string, string)[] receive, (string, string, string, string)[] transmit)
        {
            Connector axes = new Connector(1, ConnectorRole.Parent, AxisInterface, (int)DeviceSoftMotionConstants.CAN_REMOTE_DEVICE, 0);
            AddPdoEntries(axes, DeviceSoftMotionConstants.CAN_PDORECEIVE_MAPPING_START_ADDRESS, receive);
            AddPdoEntries(axes, DeviceSoftMotionConstants.CAN_PDOTRANSMIT_MAPPING_START_ADDRESS, transmit);
            return Program.Objects.AddObject(Handle, Controller.ObjectGuid, name, new DeviceObject(
                new DeviceIdentification((int)DeviceSoftMotionConstants.CAN_REMOTE_DEVICE, "CANopen remote device"), name,
                new Connector(0, ConnectorRole.Child, CanInterface), axes));
        }

        /// <summary>The entries of the first PDO: each entry (index and subindex) with the mapped parameter after it.</summary>
        private static void AddPdoEntries(Connector connector, uint start, (string index, string subIndex, string address, string type)[] entries)
        {
            for (int k = 0; k < entries.Length; k++)
            {
                long id = start + k * DeviceSoftMotionConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM;
                Parameter entry = new Parameter(id, "Entry" + k);
                entry.Add(new DataElement(DeviceSoftMotionConstants.CAN_PARAMETER_ENTRY_INDEX, entries[k].index));
                entry.Add(new DataElement(DeviceSoftMotionConstants.CAN_PARAMETER_ENTRY_SUBINDEX, entries[k].subIndex));
                Parameter mapped = P(id + 1, "Mapped" + k, "0", entries[k].type);
                ((IoMapping)mapped.IoMapping).IecAddress = entries[k].address;
                connector.Parameters.Add(entry);
                connector.Parameters.Add(mapped);
            }
        }

        /// <summary>The parameters the pages of the module type read: drives get the Basic page's, all but the
        /// general drive the Scaling/Mapping page's with two output and two input mapping slots, and with position
        /// control the Position control page's; encoders the Encoder page's with one input mapping slot; logic
        /// axes the Logic page's.</summary>
        public static Parameter[] AxisParameters(int moduleType)
        {
            if (moduleType == DeviceSoftMotionConstants.SM_ENCODER)
                return new[]
                {
                    P(DeviceParameter.MOVEMENTTYPE, "MovementType", "0", "INT"),
                    P(DeviceParameter.POSITIONPERIOD, "PositionPeriod", "360", "LREAL"),
                    P(DeviceParameter.ENCODERBITWIDTH, "EncoderBitWidth", "32", "INT"),
                    P(DeviceParameter.SCALINGINCS, "ScalingIncrements", "4096", "DINT"),
                    P(DeviceParameter.SCALINGENCODERTURNS1, "ScalingEncoderTurns1", "1", "DINT"),
                    P(DeviceParameter.SCALINGENCODERTURNS2, "ScalingEncoderTurns2", "1", "DINT"),
                    P(DeviceParameter.SCALINGUNITS, "ScalingUnits", "360", "DINT"),
                    P(DeviceParameter.INVERTDIRECTION, "InvertDirection", "FALSE", "BOOL"),
                    P(DeviceParameter.RATIOTECHUNITSNUM, "RatioTechUnitsNum", "45", "DINT"),
                    P(DeviceParameter.RATIOTECHUNITSDENOM, "RatioTechUnitsDenom", "512", "DINT"),
                    P(DeviceParameter.AUTOMATICMAPPING, "AutomaticMapping", "FALSE", "BOOL"),
                    P(DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, "NumberOfOutputMappings", "0", "INT"),
                    P(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, "NumberOfInputMappings", "1", "INT"),
                }.Concat(Slot(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, 1, "Position actual value", "16#6064:0", "%ID2", "DINT")).ToArray();
            if (moduleType == DeviceSoftMotionConstants.SM_DRIVE_LOGIC)
                return new[]
                {
                    P(DeviceParameter.DRIVEID, "DriveId", "2", "WORD"),
                    P(DeviceParameter.POSITIONPERIOD, "PositionPeriod", "360", "LREAL"),
                    P(DeviceParameter.SWLIMITNEGATIVE, "SWLimitNegative", "-1000", "LREAL"),
                    P(DeviceParameter.SWLIMITPOSITIVE, "SWLimitPositive", "1000", "LREAL"),
                    P(DeviceParameter.TIMESHIFT, "TimeShift", "0.0", "LREAL"),
                    P(DeviceParameter.FILTERDEPTHPOS, "FilterDepthPosition", "5", "INT"),
                    P(DeviceParameter.FILTERDEPTHVEL, "FilterDepthVelocity", "5", "INT"),
                };
            Parameter[] basic =
            {
                P(DeviceParameter.DRIVEID, "DriveId", "1", "WORD"),
                P(DeviceParameter.VIRTUAL, "Virtual", "FALSE", "BOOL", AccessRight.Unrestricted),
                P(DeviceParameter.MOVEMENTTYPE, "MovementType", "0", "INT"),
                P(DeviceParameter.POSITIONPERIOD, "PositionPeriod", "360", "LREAL"),
                P(DeviceParameter.SWLIMITENABLE, "SWLimitEnable", "FALSE", "BOOL"),
                P(DeviceParameter.SWLIMITPOSITIVE, "SWLimitPositive", "1000", "LREAL"),
                P(DeviceParameter.SWLIMITNEGATIVE, "SWLimitNegative", "-1000", "LREAL"),
                P(DeviceParameter.RAMPTYPE, "RampType", "0", "INT"),
                P(DeviceParameter.RAMPJERK, "RampJerk", "10000", "LREAL"),
                P(DeviceParameter.SWMAXVELOCITY, "SWMaxVelocity", "1000", "LREAL"),
                P(DeviceParameter.SWMAXACCELERATION, "SWMaxAcceleration", "10000", "LREAL"),
                P(DeviceParameter.SWMAXDECELERATION, "SWMaxDeceleration", "10000", "LREAL"),
                P(DeviceParameter.ECHECKPOSITIONLAG, "CheckPositionLag", "0", "INT"),
                P(DeviceParameter.MAXPOSITIONLAG, "MaxPositionLag", "10", "LREAL"),
            };
            if (moduleType == DeviceSoftMotionConstants.SM_DRIVE_GENERAL)
                return basic;
            basic = basic.Concat(new[]
            {
                P(DeviceParameter.SCALINGINCS, "ScalingIncrements", "4096", "DINT"),
                P(DeviceParameter.SCALINGMOTORTURNS1, "ScalingMotorTurns1", "1", "DINT"),
                P(DeviceParameter.SCALINGMOTORTURNS2, "ScalingMotorTurns2", "1", "DINT"),
                P(DeviceParameter.SCALINGGEAROUTPUT1, "ScalingGearOutput1", "1", "DINT"),
                P(DeviceParameter.SCALINGGEAROUTPUT2, "ScalingGearOutput2", "1", "DINT"),
                P(DeviceParameter.SCALINGUNITS, "ScalingUnits", "360", "DINT"),
                P(DeviceParameter.INVERTDIRECTION, "InvertDirection", "FALSE", "BOOL"),
                P(DeviceParameter.RATIOTECHUNITSNUM, "RatioTechUnitsNum", "45", "DINT"),
                P(DeviceParameter.RATIOTECHUNITSDENOM, "RatioTechUnitsDenom", "512", "DINT"),
                P(DeviceParameter.AUTOMATICMAPPING, "AutomaticMapping", "FALSE", "BOOL"),
                P(DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, "NumberOfOutputMappings", "2", "INT"),
                P(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, "NumberOfInputMappings", "2", "INT"),
            }).Concat(Slot(DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, 1, "Control word", "16#6040:0", "%QW0", "WORD"))
                .Concat(Slot(DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, 2, "Target position", "16#607A:0", "%QD1", "DINT"))
                .Concat(Slot(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, 1, "Status word", "16#6041:0", "%IW0", "WORD"))
                .Concat(Slot(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, 2, "Position actual value", "16#6064:0", "%ID1", "DINT")).ToArray();
            if (moduleType != DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL)
                return basic;
            return basic.Concat(new[]
            {
                P(DeviceParameter.ENCODERBITWIDTH, "EncoderBitWidth", "32", "INT"),
                P(DeviceParameter.MAXIMUMOUTPUTVELOCITYINT, "MaxOutputVelocityInt", "32767", "DINT"),
                P(DeviceParameter.MAXIMUMOUTPUTVELOCITYTU, "MaxOutputVelocityTU", "1000", "LREAL"),
                P(DeviceParameter.MINIMUMOUTPUTVELOCITYINT, "MinOutputVelocityInt", "-32768", "DINT"),
                P(DeviceParameter.MINIMUMOUTPUTVELOCITYTU, "MinOutputVelocityTU", "-1000", "LREAL"),
                P(DeviceParameter.ZEROVELOCITYINT, "ZeroVelocityInt", "0", "DINT"),
                P(DeviceParameter.DIRECTIONINVERTED, "DirectionInverted", "FALSE", "BOOL"),
                P(DeviceParameter.KP, "Kp", "10", "LREAL"),
                P(DeviceParameter.PARTVELOCITYCONTROL, "PartVelocityControl", "1.0", "LREAL"),
                P(DeviceParameter.MAXFOLLOWINGERROR, "MaxFollowingError", "10", "LREAL"),
                P(DeviceParameter.ENABLEFOLLOWINGERRORCHECK, "EnableFollowingErrorCheck", "TRUE", "BOOL"),
                P(DeviceParameter.PARTVELOCITYPILOTCONTROL, "PartVelocityPilotControl", "1.0", "LREAL"),
                P(DeviceParameter.DEADTIME, "DeadTime", "0.002", "LREAL"),
            }).ToArray();
        }

        /// <summary>Mapping slot j of the table at the base: its name, the object's index string, the address
        /// offset, bit offset and bit length worked out from the IEC address and type.</summary>
        public static Parameter[] Slot(uint table, int j, string name, string index, string address, string type)
        {
            long id = table + 10 * j;
            return new[]
            {
                P(id, name, "", "STRING"),
                P(id + 1, "Index_" + id, index, "STRING"),
                P(id + 2, "AddressOffset_" + id, "0", "UDINT"),
                P(id + 3, "BitOffset_" + id, "0", "USINT"),
                P(id + 4, "BitLength_" + id, "0", "USINT"),
                P(id + 5, "Address_" + id, "'" + address + "'", "STRING"),
                P(id + 6, "Type_" + id, "'" + type + "'", "STRING"),
            };
        }

        private static Parameter P(long id, string name, string value, string type, AccessRight offlineAccess = AccessRight.ReadWrite)
        {
            return new Parameter(id, name, value) { Type = "std:" + type, OfflineAccess = offlineAccess };
        }
    }
}
