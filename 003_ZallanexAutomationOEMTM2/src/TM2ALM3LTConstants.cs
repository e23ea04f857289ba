/*
 * Holds the identifiers and default values shared by the TM2 rack service and the analog module
 * rules. `Constants` maps the seven rack expansion positions to the names of their task-name
 * sub-elements, in both directions. `TM2ALM3LTConstants` holds the sub-element field names, the
 * type and scope codes stored as strings, and a table of default min/max limits indexed by type,
 * scope and bound.
 */
using System;
using _3S.ElreVia.Core.Objects;

namespace Zallanex.Automation.OEM.TM2
{
    public static class Constants
    {
        /// <summary>
        /// Compared with connector `Interface` strings to recognise a module that sits on the rack,
        /// and to find the rack connector on the parent device.
        /// </summary>
        public const string MxxxRack = "Zallanex.Mxxx.Rack";

        /// <summary>
        /// Id of the rack connector's parameter whose sub-elements are keyed by the names in
        /// `ExpansionTaskName`.
        /// </summary>
        public const long MxxxRackParameterId = 32768;

        /// <summary>
        /// Array position is the rack slot index: position 0 is the first module on the rack,
        /// through position 6.
        /// </summary>
        private static string[] ExpansionTaskName = new string[]
        {
            "Expansion1TaskName",
            "Expansion2TaskName",
            "Expansion3TaskName",
            "Expansion4TaskName",
            "Expansion5TaskName",
            "Expansion6TaskName",
            "Expansion7TaskName"
        };

        /// <summary>
        /// Equals the length of `ExpansionTaskName`. Slot loops stop here, so changing one without
        /// the other breaks the index lookups.
        /// </summary>
        public const int MxxxRackMaxModules = 7;

        /// <summary>
        /// Returns the position of the matching name. When nothing matches, including a null name,
        /// the loop runs out and returns 7, for example "Expansion3TaskName" gives 2 and "foo"
        /// gives 7; `GetTaskNameFromIndex` rejects that 7.
        /// </summary>
        public static int GetIndexFromTaskName(string name)
        {
            int i = 0;
            foreach(string expTaskName in ExpansionTaskName)
            {
                if(expTaskName.Equals(name))
                {
                    break;
                }
                i++;
            }
            return i;
        }

        public static string GetTaskNameFromIndex(int index)
        {
            // Only the upper bound is checked here; a negative index reaches the array access,
            // which throws `IndexOutOfRangeException` instead.
            if (index > ExpansionTaskName.Length - 1)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return ExpansionTaskName[index];
        }

        /// <summary>
        /// TM2 id to find them
        /// </summary>
        public const string M238Id = "101a 01";

        /// <summary>
        /// the task name
        /// </summary>
        public const string TaskName = "'MAST'";

        /// <summary>
        /// TWDNOI10M3 module name
        /// </summary>
        public const string TWDNOI10M3 = "TWDNOI10M3";

        /// <summary>
        /// ID of the ASi master connector interface
        /// </summary>
        public const string InterfaceAsiMaster = "Common.ASiMaster";

        /// <summary>
        /// ID of the Slave Module Nr PArameter
        /// </summary>
        public const long ModuleNrId = 257;
    }

    /// <summary>
    /// Field names of the sub-elements on one channel parameter. The output variants are the input
    /// names prefixed with `Output`, so `Output + MinValue` equals `OutputMinValue`, and the rules
    /// class relies on both spellings.
    /// </summary>
    public static class TM2ALM3LTConstants
    {
        public const string MinValue = "minValue";
        public const string MaxValue = "maxValue";
        public const string ScopeEnum = "scope_enum";
        public const string TypeEnum = "type_enum";

        public const string OutputMinValue = "Output_minValue";
        public const string OutputMaxValue = "Output_maxValue";
        public const string OutputScopeEnum = "Output_scope_enum";
        public const string OutputTypeEnum = "Output_type_enum";

        public const string Delay_ParameterName = "Delay";

        /// <summary>
        /// Limits kept as text and turned into numbers with `long.Parse` when the rules compute a
        /// fallback range.
        /// </summary>
        public const string Min_minus32768 = "-32768";
        public const string Min_0 = "0";
        public const string Max_32767 = "32767";
        public const string Max_4095 = "4095";

        /// <summary>
        /// Type and scope codes are compared as strings against sub-element values, so "02" would
        /// not match `TypeThermocoupeKValue`.
        /// </summary>
        public const string TypeNotUsedValue = "15";
        public const string TypeThermocoupeKValue = "2";
        public const string TypeThermocoupeJValue = "3";
        public const string TypeThermocoupeTValue = "4";
        public const string TypePT100Value = "5";

        public const string ScopeNormalValue = "0";
        public const string ScopeCustomizedValue = "16";
        public const string ScopeCelsiusValue = "32";
        public const string ScopeFahrenheit = "48";
        public const string ScopeNotUsed = "240";

        public const string Output = "Output_";

        /// <summary>
        /// Supplies the third index into `_defaultParameters` (Minimum 0, Maximum 1). The table is
        /// indexed [type K/J/T/PT100, scope normal/Celsius/Fahrenheit, bound]; for example type J
        /// (1), Fahrenheit (2), Maximum gives 21920.
        /// </summary>
        public enum TableMiniMaxiEnum
        {
            Minimum,
            Maximum
        }

        /// <summary>
        /// Array of the default parameters for Min and Max given by the Mode (thermocouple K, ...) and the scope (°C, °F, ...)
        /// </summary>
        public static long[,,] _defaultParameters = new long[,,]
            {
                { 
                    {   0,  4095}, 
	                {   0, 13000},
                    { 320, 23720}
                },
                {
                    {   0,  4095},
	                {   0, 12000}, 
	                { 320, 21920}
                },
                {
                    {   0,  4095},
	                {   0,  4000}, 
	                { 320,  7520}
                },
                {
                    {   0,  4095},
	                {-1000, 5000}, 
	                {-1480, 9320},
                }
            };
    }
}
