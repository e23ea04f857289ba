/*
 * Gathers the TM2ARI8HT constants. Field names and the type and scope codes are strings, compared
 * against sub-element values. The per-value and per-scope limits are numbers, so they can be used
 * in range checks without parsing.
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
    public static class TM2ARI8HTConstants
    {
        #region Constants

        /// <summary>
        /// Minimum is 0 and Maximum is 1; cast to int, a member can index the min or max slot of a
        /// bounds table.
        /// </summary>
        public enum TableMiniMaxiEnum : int
        {
            Minimum, Maximum
        }
        

        public const string MinValue = "minValue";
        public const string MaxValue = "maxValue";
        public const string RValue = "RValue";
        public const string TValue = "TValue";
        public const string BValue = "BValue";
        public const string ActivationValue = "Activation";
        public const string ReactivationValue = "Reactivation";
        public const string ScopeEnum = "scope_enum";
        public const string TypeEnum = "type_enum";
        public const string Delay_ParameterName = "Delay";

        // Value of Type when type not used
        public const string TypeNotUsedValue = "15";
        /// <summary>
        /// The type codes are compared as text, so "7" matches but "07" does not.
        /// </summary>
        public const string TypeNTCValue = "7";
        public const string TypePTCValue = "8";
        // Value of ScopeEnum
        public const string ScopeNormalValue = "0";
        /// <summary>
        /// Scope codes step by 16, from 0 for normal up to 64 for Fahrenheit, with 240 set apart
        /// for not used.
        /// </summary>
        public const string ScopeCustomizedValue = "16";
        public const string ScopeResistanceValue = "32";
        public const string ScopeCelsiusValue = "48";
        public const string ScopeFahrenheitValue = "64";
        public const string ScopeNotUsedValue = "240";

        // Min & Max Values
        public const long RMin = 1;
        /// <summary>
        /// Inclusive limits for the R, T and B inputs and the activation delays, each stated as a
        /// lowest and highest accepted value.
        /// </summary>
        public const long RMax = 65535;
        public const long TMin = 1;
        public const long TMax = 65000;
        public const long BMin = 1;
        public const long BMax = 32767;
        public const long ActivationMin = 100;
        public const long ActivationMax = 10000;
        public const long ReactivationMin = 100;
        public const long ReactivationMax = 10000;
        public const double RthMin = 200000;
        public const double RthMax = 100;
        /// <summary>
        /// Range per scope: the full 16-bit span for customized, 0 to 1023 for normal, 100 to 10000
        /// for resistance, then the Celsius and Fahrenheit spans.
        /// </summary>
        public const long MinInt = -32768;
        public const long MaxInt = 32767;
        public const long MinNormal = 0;
        public const long MaxNormal = 1023;
        public const long MinResistance = 100;
        public const long MaxResistance = 10000;
        public const long MinCelsius = -789;
        public const long MaxCelsius = 580;
        public const long MinFahrenheit = -1101;
        public const long MaxFahrenheit = 1364;
        // Index in type array for choices
        public const int NotUsedIndex = 0;
        /// <summary>
        /// These are positions in the type choice list, not the type codes above: not-used is first
        /// and resistance is third.
        /// </summary>
        public const int ResistanceIndex = 2;

        #endregion

    }
}
