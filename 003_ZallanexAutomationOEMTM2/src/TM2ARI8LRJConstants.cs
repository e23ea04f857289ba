namespace Zallanex.Automation.OEM.TM2
{
    /// <summary>
    /// Contains the constant string and table for TM2ARI8L/TM2ARI8LRJ
    /// </summary>
    public static class TM2ARI8LRJConstants
    {

        #region Fields
		public const string TypeEnum = "TypeEnum";
		public const string ScopeEnum = "ScopeEnum";
		public const string MinValue = "MinValue";
		public const string MaxValue = "MaxValue";

		// Parameter name
		public const string Delay_ParameterName = "Delay";

		// Scope values
		public const string ScopeNotUsedValue = "240";
		public const string ScopeNormalValue = "0";
		public const string ScopeCustomizedValue = "16";
		public const string ScopeCelsiusValue = "48";
		public const string ScopeFahrenheitValue = "64";

		// Type values
		public const string TypeNotUsedValue = "15";
		public const string TypePT100Value = "3";
		public const string TypePT1000Value = "5";

		// Normal value range
		public const string Min_minus32768 = "-32768";
		public const string Max_32767 = "32767";

		// TableMiniMaxiEnum and _defaultParameters is used together to find the default value for the min/max values
		public enum TableMiniMaxiEnum
        {
            Minimum,
            Maximum
        }

		// Table of the device fixed parameters.
		public static long[,,] _defaultParameters = { 
			{{0, 4095},  {-2000, 6000},  {-3280, 11120} },
			{{0, 4095},  {-500, 2000},   {-580, 3920}}
		};
        #endregion
    }
}
