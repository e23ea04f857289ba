// The SoftMotion part of the example's project: a controller whose SoftMotion connector holds axes,
// each a device with a child connector of the axis' module type and the parameters its editor
// pages read, at sensible default values.
using System;
using System.Linq;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceEditorSoftMotion;
using _3S.ElreVia.DeviceObject;

namespace ExampleHost
{
    public class SoftMotionProject
    {
        public const string AxisInterface = "SoftMotion.Axis";

        public int Handle { get; }
        public MetaObject Controller { get; }

        /// <summary>Builds the controller in a new primary project of the stand-in.</summary>
        public SoftMotionProject()
        {
            Handle = Program.NewProject();
            Controller = Program.Objects.AddObject(Handle, Guid.Empty, "Controller",
                new DeviceObject(new DeviceIdentification(4096, "101a 0000"), "Controller", new Connector(0, ConnectorRole.Parent, AxisInterface)));
        }

        /// <summary>Adds an axis of the module type with the given parameters (by default those of its pages).</summary>
        public MetaObject AddAxis(string name, int moduleType, params Parameter[] parameters)
        {
            Connector connector = new Connector(1, ConnectorRole.Child, AxisInterface, moduleType);
            foreach (Parameter parameter in parameters.Length > 0 ? parameters : AxisParameters(moduleType))
                connector.Parameters.Add(parameter);
            return Program.Objects.AddObject(Handle, Controller.ObjectGuid, name,
                new DeviceObject(new DeviceIdentification(moduleType, "SM " + moduleType), name, connector));
        }

        /// <summary>The parameters the pages of the module type read: drives get the Basic and, with position
        /// control, the Position control page's; encoders the Encoder page's with one input mapping slot.</summary>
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
                    P(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS + 10, "Position actual value", "", "STRING"),
                    P(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS + 11, "Index_8510", "16#6064:0", "STRING"),
                    P(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS + 12, "AddressOffset_8510", "0", "UDINT"),
                    P(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS + 13, "BitOffset_8510", "0", "USINT"),
                    P(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS + 14, "BitLength_8510", "32", "USINT"),
                    P(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS + 15, "Address_8510", "'%ID2'", "STRING"),
                    P(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS + 16, "Type_8510", "'DINT'", "STRING"),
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

        private static Parameter P(long id, string name, string value, string type, AccessRight offlineAccess = AccessRight.ReadWrite)
        {
            return new Parameter(id, name, value) { Type = "std:" + type, OfflineAccess = offlineAccess };
        }
    }
}
