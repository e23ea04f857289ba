/*
 * Gives the TM2AMI8HT parameters their sub-element names, the customized scope code and the bounds
 * as strings, plus an internal numeric type id.
 */
using _3S.ElreVia.Controls;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;
using Zallanex.Automation.OEM.TM2;

namespace Zallanex.Automation.OEM.TM2
{
    public static class TM2AMI8HTConstants
    {
        #region Constants

        public const string MinValue = "minValue";
        public const string MaxValue = "maxValue";
        public const string ScopeEnum = "scope_enum";
        /// <summary>
        /// Unlike the other constant classes in this folder, the type field here is named
        /// Type_0_10V rather than type_enum.
        /// </summary>
        public const string TypeEnum = "Type_0_10V";
        public const string Delay_ParameterName = "Delay";


        // ScopeEnum Values 
        public const string ScopeCustomizedValue = "16";

        // Min & Max Values
        public const string Min_minus32768 = "-32768";
        /// <summary>
        /// The bounds are strings so they can be written straight into sub-element values and
        /// parsed back with Int64.Parse.
        /// </summary>
        public const string Max_32767 = "32767";

        /// <summary>
        /// Internal, so it is visible only inside this assembly, unlike the public names above.
        /// </summary>
        internal const long TypeId = 38208L;

        #endregion
    }
}
