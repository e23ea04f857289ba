using System;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.TM2
{
    /// <summary>
    /// Field names, enumeration values and default limits shared by the analog module rules.
    /// </summary>
    public static class TM2AMI4LTConstants
    {
        #region Enumeration
        /// <summary>
        /// Names the last index of _defaultParameters: Minimum is 0, Maximum is 1.
        /// </summary>
        public enum TableMiniMaxiEnum { Minimum, Maximum };
        #endregion 
        #region Public constantes
        // Strings
        public const string MinValue = "minValue";
        public const string MaxValue = "maxValue";
        public const string ScopeEnum = "scope_enum";
        public const string TypeEnum = "type_enum";
        public const string ModeVoltageEnum = "Mode_Voltage";
        public const string ModeCurrentEnum = "Mode_Current";
        public const string ModeTemperatureEnum = "Mode_Temperature";
        public const string LowerLimitValue = "LowerLimitValue";
        public const string UpperLimitValue = "UpperLimitValue";

        public const string ModeVoltage = "0";
        public const string ModeCurrent = "1";
        public const string ModeTemperature = "2";
        /// <summary>
        /// Identifier of the mode parameter, compared against editor parameter ids.
        /// </summary>
        public const Int64 Mode_ParameterId = 0x9440;
        public const string Delay_ParameterName = "Delay";

        //minimum values
        public const string Min_minus32768 = "-32768";

        //maximum values
        public const string Max_32767 = "32767";

        //Types
        public const string TypeNotUsedValue = "15";
        public const string Type0_10VValue = "0"; // Voltage 0-10V
        public const string Type0_20mAValue = "1"; // Current 0-20mA
        public const string TypePT100Value = "3";
        public const string TypePT1000Value = "5";
        public const string TypeNI100Value = "4";
        public const string TypeNI1000Value = "6";

        //Scopes
        public const string ScopeNormalValue = "0";
        /// <summary>
        /// Only this scope value makes the min and max limits user-editable.
        /// </summary>
        public const string ScopeCustomizedValue = "16";
        public const string ScopeResistanceValue = "32"; //here just for completness of enumeration but shouldn't be configurable by the user.
        public const string ScopeCelsiusValue = "48";
        public const string ScopeFahrenheitValue = "64";
        /// <summary>
        /// Set only by the rule when the type is "not used", never chosen from the list.
        /// </summary>
        public const string ScopeNotUsedValue = "240"; //here even just for completness of enumeration, is just not included in the list because this modification is done by a rule (TM2AMI4LT.rules.plugin)
        #endregion
        #region public static
        //keeps a table of the default min/max valeur for each PT1000 and PT100 plushed with the delta added for temperature unit in alpha-plus.
        //This table is completed with the 2 lines for voltage and current
        public static Int64[, , ] _defaultParameters = { 
                { { 18,  314}, // Voltage 0...10V  Normal
                       { -2000, 6000},  // Voltage 0...10V  Celsius
                       { -3280, 11120}}, // Voltage 0...10V  Fahrenheit
                { { 184, 3138}, // 4...20mA Normal
                       { -2000, 6000},  // 4...20mA Celcius
                       { -3280, 11120} }, // 4...20mA Fahrenheit
                { {  74,  199}, // PT100 Normal
                       { -500, 1500},  // PT100 Celcius
                       { -580, 3020} }, // PT100 Fahrenheit
                { { 742,  1987}, // PT1000 Normal
                       { -500, 1500},  // PT1000 Celcius
                       { -580, 3020}  } }; // PT1000 Fahrenheit
        #endregion
    }
}
