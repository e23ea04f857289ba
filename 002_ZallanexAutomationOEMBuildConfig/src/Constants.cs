using System.Collections.Generic;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    /// <summary>
    /// Shared identifiers and names used by the build rules. Identifiers must match the device
    /// descriptions and libraries exactly, because lookups compare them as they stand.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Maximum reccurence of function.
        /// </summary>
        internal const int NumberMaxIteration = 50;

        #region rule H119

        /// <summary>
        /// Parameter VISIBLE_NAME of IO module.
        /// </summary>
        public const int IOParameterID = 1000;

        /// <summary>
        /// type of communication protocol for IO module.
        /// </summary>
        public const int FASTIO = 4;

        /// <summary>
        /// Name of Canopen task type.
        /// </summary>
        public const string BLOCK0 = "BLOCK0_";

        /// <summary>
        /// Name of Canopen task type.
        /// </summary>
        public const string BLOCK1 = "BLOCK1_";

        #endregion rule H119

        #region rule H120

        /// <summary>
        /// HSC module parameter identifier.
        /// </summary>
        public const int HSCParameterID = 3000;

        /// <summary>
        /// HSC module enable event parameter (E0n008).
        /// </summary>
        public const string Th0En = "Th0En";

        /// <summary>
        /// HSC module enable event parameter (E0n009).
        /// </summary>
        public const string Th1En = "Th1En";

        /// <summary>
        /// HSC module enable event parameter (E0n00A).
        /// </summary>
        public const string Th2En = "Th2En";

        /// <summary>
        /// HSC module enable event parameter (E0n00B).
        /// </summary>
        public const string Th3En = "Th3En";

        /// <summary>
        /// HSC Constant of HSC_Main's COuntMode ComponentID.
        /// </summary>
        public const string HSCMainCountModeComponentId = "CountMode";

        /// <summary>
        /// HSC Constant of HSC_Main's COuntMode Enumid.
        /// </summary>
        public const string HSCMainOneShotEnumId = "OneShot";

        /// <summary>
        /// HSC Extended events from POU's name are different than the associated Task's name. 
        /// /// In Task deployment, events are recorded : EvtTh0, EvtTh1, EvtTh2, EvtTh3
        /// </summary>
        public const string EvtTh0 = "EvtTh0";

        /// <summary>
        /// Task-deployment event name for HSC threshold 1; EvtTh0 to EvtTh3 are indexed by
        /// threshold number.
        /// </summary>
        public const string EvtTh1 = "EvtTh1";

        /// <summary>
        /// Task-deployment event name for HSC threshold 2.
        /// </summary>
        public const string EvtTh2 = "EvtTh2";

        /// <summary>
        /// Task-deployment event name for HSC threshold 3.
        /// </summary>
        public const string EvtTh3 = "EvtTh3";

        /// <summary>
        /// Task-deployment event name for the HSC stop function.
        /// </summary>
        public const string EvtStop = "EvtStop";

        /// <summary>
        /// Constant corresponding to name of HSC (Block0) Events for HSC Threshold.
        /// Do not translate.
        /// </summary>
        public const string BLOCK0_TH0 = "BLOCK0_TH0";

        /// <summary>
        /// Block0 HSC event for threshold 1; keep in step with the Block1 and encoder sets.
        /// </summary>
        public const string BLOCK0_TH1 = "BLOCK0_TH1";

        /// <summary>
        /// Block0 HSC event for threshold 2.
        /// </summary>
        public const string BLOCK0_TH2 = "BLOCK0_TH2";

        /// <summary>
        /// Block0 HSC event for threshold 3.
        /// </summary>
        public const string BLOCK0_TH3 = "BLOCK0_TH3";

        /// <summary>
        /// Constant corresponding to name of HSC (Block1) Events for HSC Threshold.
        /// Do not translate.
        /// </summary>
        public const string BLOCK1_TH0 = "BLOCK1_TH0";

        /// <summary>
        /// Block1 HSC event for threshold 1.
        /// </summary>
        public const string BLOCK1_TH1 = "BLOCK1_TH1";

        /// <summary>
        /// Block1 HSC event for threshold 2.
        /// </summary>
        public const string BLOCK1_TH2 = "BLOCK1_TH2";

        /// <summary>
        /// Block1 HSC event for threshold 3.
        /// </summary>
        public const string BLOCK1_TH3 = "BLOCK1_TH3";

        /// <summary>
        /// HSC Stop functions Enable Events.
        /// </summary>
        public const string BLOCK0_HSCSTOP = "BLOCK0_HSCSTOP";

        /// <summary>
        /// Block1 counterpart of the HSC stop enable event.
        /// </summary>
        public const string BLOCK1_HSCSTOP = "BLOCK1_HSCSTOP";

        /// <summary>
        /// Encoder Threshold functions Enable Events.
        /// </summary>
        public const string ENCODER_TH0 = "ENCODER_TH0";
        
        /// <summary>
        /// Encoder event for threshold 1; the encoder set has four threshold events and no stop
        /// event.
        /// </summary>
        public const string ENCODER_TH1 = "ENCODER_TH1";

        /// <summary>
        /// Encoder event for threshold 2.
        /// </summary>
        public const string ENCODER_TH2 = "ENCODER_TH2";

        /// <summary>
        /// Encoder event for threshold 3.
        /// </summary>
        public const string ENCODER_TH3 = "ENCODER_TH3";

        #endregion rule H120

        #region H121

        /// <summary>
        /// Name of TM5 expansion connector.
        /// </summary>
        public const string TM5expansionConnector = "Zallanex.M258.TM5";

        /// <summary>
        /// Name of TM5 manager.
        /// </summary>
        public const string TM5manager = "TM5 Manager";

        /// <summary>
        /// Xbus connector name.
        /// </summary>
        public const string ToXbusConnector = "Zallanex.Mxxx.Xbus";

        /// <summary>
        /// XbusEmbedded connector name.
        /// </summary>
        public const string ToXbusEmbeddedConnector = "Zallanex.Mxxx.XbusEmbedded";

        /// <summary>
        /// Constant of BusCycleTime ID of the parameter in the controller.
        /// </summary>
        public const long BusCycleTimeParameterId = 16777218;

        /// <summary>
        /// Constant of BusLength ID of the parameter in the controller.
        /// </summary>
        public const long BusLengthParameterId = 33488905;

        #endregion H121

        /// <summary>
        /// Name of ExpertIO connector.
        /// </summary>
        public const string ExpertIOConnector = "Zallanex.M258.ExpertIO";

        #region H122

        /// <summary>
        /// Name of CANbusconnector.
        /// </summary>
        public const string CANbusConnector = "Common.CANbus.Zallanex";

        /// <summary>
        /// Name of CAN construct.
        /// </summary>
        public const string CAN = "CAN";

        /// <summary>
        /// Name of CAN0 construct.
        /// </summary>
        public const string CAN0 = "CAN0";

        /// <summary>
        /// Name of CAN1 construct.
        /// </summary>
        public const string CAN1 = "CAN1";

        /// <summary>
        /// Name of CANbusconnectorM20.
        /// </summary>
        public const string CANbusM20Connector = "Zallanex.CANbus.M20";

        /// <summary>
        /// Name of CANbusMotion.
        /// </summary>
        public const string CANbusMotionConnector = "Zallanex.CANbus.Motion";

        /// <summary>
        /// Constant of CAN sync ID of the parameter in the controller.
        /// </summary>
        public const long SyncParameter = 257;

        /// <summary>
        /// Constant of CANOpen device module CAN sync usage CAN0.
        /// </summary>
        public const string CAN0_SYNC = "CAN0_SYNC";

        /// <summary>
        /// Constant of CANOpen device module CAN sync usage CAN1.
        /// </summary>
        public const string CAN1_SYNC = "CAN1_SYNC";

        /// <summary>
        /// Name of CANmotion service.
        /// </summary>
        public const string CanMotion = "CANmotion";

        /// <summary>
        /// Constant of the CANmotion SyncCycleTime parameter.
        /// </summary>
        public const long CanMotionSyncCycleTimeId = 256;

        /// <summary>
        /// Maximum CAnmotion SyncCycletime.
        /// </summary>
        public const int CanMotionSyncCycleTimeMax = 20;

        #endregion H122

        #region H124

        /// <summary>
        /// Encoder HW Configuration parameter Identifier.
        /// </summary>
        public const long EncoderHWParameterId = 1001;

        /// <summary>
        /// Encoder counting configuration parameter Identifier.
        /// </summary>
        public const long EncoderCountingParameterId = 1002;

        /// <summary>
        /// Encoder scaling configuration parameter Identifier.
        /// </summary>
        public const long EncoderScalingParameterId = 1003;

        /// <summary>
        /// HSC module parameter identifier.
        /// </summary>
        public const long LocalBlockHSCParameterId = 3000;

        /// <summary>
        /// PTO module parameter identifier.
        /// </summary>
        public const long LocalBlockPTOParameterId = 3000;

        /// <summary>
        /// Analog channel construct name.
        /// </summary>
        internal const string HSCSimpleName = "HSCSimple";

        /// <summary>
        /// ETD BlockLib_M258 library construct name.
        /// </summary>
        internal const string HSCMainName = "HSCMain";

        /// <summary>
        /// ETD BlockLib_M258 library construct name.
        /// </summary>
        internal const string PWMName = "PWM";

        /// <summary>
        /// ETD BlockLib_M258 library construct name.
        /// </summary>
        internal const string FGName = "FreqGen";

        /// <summary>
        /// ETD BlockLib_M258 library construct name.
        /// </summary>
        internal const string EncoderName = "Encoder";


        /// <summary>
        /// Encoder name.
        /// </summary>
        internal const string StandardEncoderName = "Standard Encoder";

        /// <summary>
        /// Motion Encoder name.
        /// </summary>
        internal const string MotionEncoderName = "Motion Encoder";


        /// <summary>
        /// Encoder module Type ID from Encoder module.
        /// </summary>
        public const string EncoderModuleId = "EncoderInterface";

        /// <summary>
        /// Encoder construct ID.
        /// </summary>
        public const string ENC = "ENC";

        /// <summary>
        /// Standard Encoder parameterID.
        /// </summary>
        public const int StandardEncoderParameterId = 1002;

        /// <summary>
        /// Enable parameter of construct.
        /// </summary>
        public const string Enabled = "1";

        /// <summary>
        /// Disable parameter of construct.
        /// </summary>
        public const string No = "0";

        /// <summary>
        /// Number of events in HSC component catalog.
        /// </summary>
        public const int ThresholdEventNumber = 5;

        #endregion H124

        /// <summary>
        /// XML tag name for block parameter XML code.
        /// </summary>
        public const string BlockParameterUsedTag = "se:BlockParameterUsed";

        #region Serial Line

        /// <summary>
        /// PCI Serial Line Type ID from Enum.
        /// </summary>
        public const int ModuleTypePCISerialLine = 41000;

        /// <summary>
        /// HSC main module Type ID from HSCMain module on DM72F0.
        /// </summary>
        public const int ModuleTypeHSCMainOnDM72F0 = 50222;

        /// <summary>
        /// HSC main module Type ID from HSCMain module on DM72F1.
        /// </summary>
        public const int ModuleTypeHSCMainOnDM72F1 = 50322;

        /// <summary>
        /// Standard Encoder module Type ID from Encoder module on ENC.
        /// </summary>
        public const int ModuleTypeStandardEncoderOnEnc = 50111;

        /// <summary>
        /// Standard Encoder module Type ID from Encoder module on DM72F0.
        /// </summary>
        public const int ModuleTypeStandardEncoderOnDM72F0 = 50211;

        /// <summary>
        /// Standard Encoder module Type ID from Encoder module on DM72F1.
        /// </summary>
        public const int ModuleTypeStandardEncoderOnDM72F1 = 50311;

        #endregion

        /// <summary>
        /// Immediate outputs mapping variables.
        /// </summary>
        internal const long ImmediateOutputsMappingID = 12351;

        /// <summary>
        /// Xml tag name for Rules in PLCOpen XML code.
        /// </summary>
        public const string RulesSuccessorTag = "se:RulesSuccessor";

        /// <summary>
        /// Name of attribute Id in PLCOpen XML code messages.
        /// </summary>
        public const string IdAttribute = "Id";

        /// <summary>
        /// Name of attribute Type in PLCOpen XML code messages.
        /// </summary>
        public const string TypeAttribute = "Type";

        /// <summary>
        /// Name of attribute Message in PLCOpen XML code messages.
        /// </summary>
        public const string MessageAttribute = "Message";

        /// <summary>
        /// The name of the tm5 manager device.
        /// </summary>
        public const string TM5ManagerName = "TM5_Manager";

        /// <summary>
        /// Read Only prefixes variables.
        /// </summary>
        public static List<string> ReadOnlyVariables = new List<string>{
            "ETH_R",
            "PLC_R",
            "PROFIBUS_R",
            "SERIAL_R",
            "TM5_MODULE_R"};

        /// <summary>
        /// Type guid of the POU analyser manager, which walks the POUs of an application.
        /// </summary>
        internal const string PousAnalyserManagerTypeGuid = "{A30E36D2-03B0-4BB3-AFAE-DD2FF5FB9647}";

        /// <summary>
        /// The POU analyser manager, as the component manager creates it.
        /// </summary>
        public static readonly System.Guid PousAnalyserManagerGuid = new System.Guid(PousAnalyserManagerTypeGuid);
    }
}
