/*
 * Holds the TM2AVO2HT sub-element names, the scope and type codes, and the default bounds, all as
 * strings matched against or written into sub-element values.
 */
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
    public static class TM2AVO2HTConstants
    {
        #region Constants

        public const string MinValue = "minValue";
        public const string MaxValue = "maxValue";
        public const string ScopeEnum = "scope_enum";
        public const string TypeEnum = "type_enum";
        public const string Delay_ParameterName = "Delay";

        // ScopeEnum Values 
        public const string ScopeCustomizedValue = "16";
        /// <summary>
        /// A not-used scope is 240, a normal scope is 0, and a customized scope is 16.
        /// </summary>
        public const string ScopeNotUsedValue = "240";
        public const string ScopeNormalValue = "0";

        // Type Enum Not Used
        public const string TypeNotUsedValue = "15";

        // Min & Max Values
        public const string Min_minus32768 = "-32768";
        /// <summary>
        /// Stored as text so they can be written directly into minValue and maxValue and parsed
        /// back as needed.
        /// </summary>
        public const string Max_32767 = "32767";

        #endregion
    }
}
