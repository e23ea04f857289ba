using System;
using _3S.ElreVia.Controls;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;
using Zallanex.Automation.OEM.TM2;

namespace Zallanex.Automation.OEM.TM2
{
    /// <summary>
    /// Field names and enum values for the TM2AMXNHT editor.
    /// </summary>
    public static class TM2AMXNHTConstants
    {
        #region Constants

        public const string MinValue = "minValue";
        public const string MaxValue = "maxValue";
        public const string ScopeEnum = "scope_enum";
        public const string TypeEnum = "type_enum";
        public const string Delay_ParameterName = "Delay";


        // Value of ScopeEnum when ScopeEnum should be customized
        public const string ScopeCustomizedValue = "16";
        // Value of ScopeEnum in other cases
        public const string ScopeNotUsedValue = "240";
        /// <summary>
        /// Scope "240" goes with type "15"; every other type uses "0".
        /// </summary>
        public const string ScopeNormalValue = "0";

        // Value of Type when type not used
        public const string TypeNotUsedValue = "15";
        // Min & Max Values

        public const string Min_minus32768 = "-32768";
        /// <summary>
        /// Full signed 16-bit range, used when the scope is customized.
        /// </summary>
        public const string Max_32767 = "32767";

        #endregion
    }
}
