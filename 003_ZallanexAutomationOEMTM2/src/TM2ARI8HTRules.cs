/*
 * Applies the editing rules for one temperature-input parameter of a connector in a device editor.
 * It checks typed values, decides which fields are editable, stores edits, and recomputes the
 * dependent minValue and maxValue limits. Initialize must run first, because every lookup goes
 * through the stored editor frame and connector id. SaveValue writes a field, then for type, scope
 * and R/T/B edits calls ComputeMinimum and ComputeMaximum. The results go through ChangeValue,
 * which raises parameterModified. The two filtering methods must agree: both hide the first scope
 * choice unless the type is "not used", and map indexes to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;
using Zallanex.Automation.OEM.ServicesInterface;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.Controls.Controls;

namespace Zallanex.Automation.OEM.TM2
{
    /// <summary>
    /// Implements the expansion rules, base parameter rules and choice filtering for one parameter
    /// set. All state comes from the connector chosen in Initialize.
    /// </summary>
    [TypeGuid("{F78F466A-F883-48dc-98CF-3E5E8A97D0BF}")]
    class TM2ARI8HTRules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterFiltering
    {
        #region Private fields
        /// <summary>
        /// Stays null until Initialize runs, so every helper that reads the parameter depends on
        /// Initialize having been called.
        /// </summary>
        private IConnectorEditorFrame _connectorEditorFrame = null;
        /// <summary>
        /// Connector index passed to GetConnector on every read and write. It stays at -1 until
        /// Initialize sets it.
        /// </summary>
        private int _connectorId = -1;
        #endregion

        #region Public events
        /// <summary>
        /// Raised by ChangeValue with the parameter and field name each time it writes a field.
        /// Plain writes in SaveValue's default branch do not raise it.
        /// </summary>
        public event ParameterModified parameterModified;
        #endregion

        #region Public methods
        /// <summary>
        /// see interface documentation.
        /// 
        /// Initializes the object.
        /// </summary>
        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            // Both values are stored as given, without checks. Every later call reuses them to
            // reach the parameter set.
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }

        /// <summary>
        /// see interface documentation.
        /// 
        /// Checks if a field value is valid in regard of expansion rules
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {
            // Any value that is not this cell type becomes null. Each checked field below then
            // rejects it.
            Range32CellTreeTableViewCellData cellValue = value as Range32CellTreeTableViewCellData;

            switch (fieldName)
            {
                case "minValue":
                    {
                        if (cellValue == null)
                        {
                            return false;
                        }

                        // minValue must lie between the computed lower bound for the current type
                        // and scope and the stored maxValue. Example: with a computed bound of
                        // -400 and a stored maxValue of 1250, -500 and 1300 fail, while 0 passes.
                        // Bounds are inclusive.
                        long maximum = GetMaximumParameter(id);
                        // Text that is not an integer, or none, is rejected.
                        if (!long.TryParse(cellValue.Value, out long valeurSaisie))
                        {
                            return false;
                        }

                        // ComputeMinimum returns text, so it is parsed back here. ComputeMinimum
                        // reparses the stored B, R and T for NTC types, and a non-integer stored
                        // value throws.
                        if (valeurSaisie < long.Parse(ComputeMinimum(id)) || valeurSaisie > maximum)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                case "maxValue":
                    {
                        if (cellValue == null)
                        {
                            return false;
                        }

                        // Mirror of minValue: maxValue must lie between the stored minValue and
                        // the computed upper bound, both inclusive.
                        long minimum = GetMinimumParameter(id);
                        if (!long.TryParse(cellValue.Value, out long valeurSaisie))
                        {
                            return false;
                        }

                        if (valeurSaisie > long.Parse(ComputeMaximum(id)) || valeurSaisie < minimum)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                case "RValue":
                    {
                        if (cellValue == null)
                        {
                            return false;
                        }

                        if (!long.TryParse(cellValue.Value, out long valeurSaisie))
                        {
                            return false;
                        }

                        // Both RMin and RMax are accepted values.
                        if ((valeurSaisie < TM2ARI8HTConstants.RMin) || (valeurSaisie > TM2ARI8HTConstants.RMax))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                case "TValue":
                    {
                        if (cellValue == null)
                        {
                            return false;
                        }

                        if (!long.TryParse(cellValue.Value, out long valeurSaisie))
                        {
                            return false;
                        }

                        // TValue is accepted from 1 to 65000, in hundredths of a kelvin: the limit
                        // formulas divide it by 100.
                        if ((valeurSaisie < TM2ARI8HTConstants.TMin) || (valeurSaisie > TM2ARI8HTConstants.TMax))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                // Same inclusive range check as RValue, using the B limits.
                case "BValue":
                    {
                        if (cellValue == null)
                        {
                            return false;
                        }

                        if (!long.TryParse(cellValue.Value, out long valeurSaisie))
                        {
                            return false;
                        }

                        if ((valeurSaisie < TM2ARI8HTConstants.BMin) || (valeurSaisie > TM2ARI8HTConstants.BMax))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                case "Activation":
                    {
                        if (cellValue == null)
                        {
                            return false;
                        }

                        if (!long.TryParse(cellValue.Value, out long valeurSaisie))
                        {
                            return false;
                        }

                        // Activation and Reactivation are checked only against their constants,
                        // not against each other.
                        if ((valeurSaisie < TM2ARI8HTConstants.ActivationMin) || (valeurSaisie > TM2ARI8HTConstants.ActivationMax))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                case "Reactivation":
                    {
                        if (cellValue == null)
                        {
                            return false;
                        }

                        if (!long.TryParse(cellValue.Value, out long valeurSaisie))
                        {
                            return false;
                        }

                        if ((valeurSaisie < TM2ARI8HTConstants.ReactivationMin) || (valeurSaisie > TM2ARI8HTConstants.ReactivationMax))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
            }

            // Field names not listed above, including null values for them, are accepted without
            // checks.
            return true;
        }

        /// <summary>
        /// see interface documentation.
        /// 
        /// Checks if a field is enabled in regard of expansion rules
        /// </summary>
        public bool IsEnabled(long parameterId, string fieldName)
        {
            // Editability follows the stored type and scope. Scope is editable only for NTC.
            // minValue and maxValue are editable only for NTC with the customized scope. R, T and
            // B are editable for NTC unless the scope is resistance. Example: for PTC, only
            // Activation, Reactivation and unlisted fields are enabled.
            switch (fieldName)
            {
                case "scope_enum":
                    return IsTypeNTC(parameterId);
                case "minValue":
                case "maxValue":
                    if (IsTypeNTC(parameterId))
                    {
                        return IsScopeCustomized(parameterId);
                    }
                    return false;
                case "RValue":
                case "TValue":
                case "BValue":
                    if (IsTypeNTC(parameterId))
                    {
                        return !IsScopeResistance(parameterId);
                    }
                    return false;
                case "Activation":
                case "Reactivation":
                    return IsTypePTC(parameterId);
            }
            // Unlisted fields are enabled whatever the type.
            return true;
        }

        /// <summary>
        /// see interface documentation.
        /// 
        /// Saves the option to parameters
        /// </summary>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // Writes go through the connector fetched with true, while the read helpers pass
            // false.
            IConnector connector = _connectorEditorFrame.GetConnector(_connectorId, true);

            IParameter param = connector.HostParameterSet.GetParameter(parameterId);
            switch (fieldName)
            {
                case "type_enum":
                    // A value that is not a fixed choice is ignored, and nothing is stored.
                    IFixedChoiceData val = (value as IFixedChoiceData);
                    if (val == null)
                    {
                        return;
                    }
                    // The type is stored before the checks below, because IsTypeNotUsed, IsTypePTC
                    // and the Compute methods read it back from the parameter.
                    param.SubElements[fieldName].Value = val.Value;
                    if (IsTypeNotUsed(parameterId))
                    {
                        // For an unused input, scope is forced to its "not used" choice and both
                        // limits go back to their declared defaults.
                        ChangeValue(param, "scope_enum", TM2ARI8HTConstants.ScopeNotUsedValue);
                        ChangeValue(param, "minValue", param.SubElements["minValue"].DefaultValue);
                        ChangeValue(param, "maxValue", param.SubElements["maxValue"].DefaultValue);
                        return;
                    }
                    if (IsTypePTC(parameterId))
                    {
                        // For PTC, the scope is forced to resistance. Both Compute methods then
                        // give the clamped resistance limits.
                        ChangeValue(param, "scope_enum", TM2ARI8HTConstants.ScopeResistanceValue);
                        ChangeValue(param, "minValue", ComputeMinimum(parameterId));
                        ChangeValue(param, "maxValue", ComputeMaximum(parameterId));
                        return;
                    }
                    // Every other type falls here. The scope is set before computing because the
                    // Compute methods read it: for NTC, the normal scope gives MinNormal and
                    // MaxNormal.
                    ChangeValue(param, "scope_enum", TM2ARI8HTConstants.ScopeNormalValue);
                    ChangeValue(param, "minValue", ComputeMinimum(parameterId));
                    ChangeValue(param, "maxValue", ComputeMaximum(parameterId));
                    return;
                case "scope_enum":
                    IFixedChoiceData scopeVal = (value as IFixedChoiceData);

                    if (scopeVal == null)
                    {
                        return;
                    }

                    // The scope is stored before recomputing, so the new limits match the chosen
                    // scope.
                    param.SubElements[fieldName].Value = scopeVal.Value;
                    ChangeValue(param, "minValue", ComputeMinimum(parameterId));
                    ChangeValue(param, "maxValue", ComputeMaximum(parameterId));
                    return;
                case "RValue":
                case "TValue":
                case "BValue":
                    // R, T and B are stored as text from value.ToString(), so a null value throws
                    // here. Both limits are computed from R, B, T and scope, not from each other,
                    // so their order does not matter.
                    param.SubElements[fieldName].Value = value.ToString();

                    ChangeValue(param, "minValue", ComputeMinimum(parameterId));
                    ChangeValue(param, "maxValue", ComputeMaximum(parameterId));
                    return;
                default:
                    // Any other field, including minValue and maxValue, is written directly
                    // without raising parameterModified.
                    param.SubElements[fieldName].Value = value.ToString();
                    break;
            }
        }

        private void ChangeValue(IParameter param, string fieldName, string value)
        {
            // A field is rewritten and the event raised only when the text differs. scope_enum is
            // the exception: it is rewritten and reported even when unchanged.
            if ((!param.SubElements[fieldName].Value.Equals(value))||(fieldName == "scope_enum"))
            {
                param.SubElements[fieldName].Value = value;
                parameterModified(param, fieldName);
            }
        }

        private string ComputeMaximum(long id)
        {
            // Stays 0 for any type other than NTC or PTC, such as "not used". That yields "0"
            // after clamping.
            double TemperatureMax = 0;

            switch (GetTypeParameter(id))
            {
                case TM2ARI8HTConstants.TypeNTCValue:
                    // B, R and T are parsed for every NTC scope, even the fixed-value ones. Stored
                    // text that is not an integer throws FormatException.
                    double VALUE_B = long.Parse(GetBParameter(id));
                    double VALUE_R = long.Parse(GetRParameter(id));
                    // TValue is in hundredths of a kelvin. Example: 29815 gives 298.15.
                    double VALUE_T = long.Parse(GetTParameter(id)) / 100.0;
                    switch (GetScopeParameter(id))
                    {
                        case TM2ARI8HTConstants.ScopeNormalValue:// -25 to 125 °C
                            TemperatureMax = TM2ARI8HTConstants.MaxNormal;
                            break;
                        case TM2ARI8HTConstants.ScopeCustomizedValue:// Customized
                            TemperatureMax = TM2ARI8HTConstants.MaxInt;
                            break;
                        case TM2ARI8HTConstants.ScopeResistanceValue:// Resistance
                            TemperatureMax = TM2ARI8HTConstants.MaxResistance;
                            break;
                        case TM2ARI8HTConstants.ScopeCelsiusValue:// -40 to 200 °C
                            // Beta equation, 1/T = (1/B)·ln(R/R0) + 1/T0, solved at a fixed
                            // resistance of 100, then converted from kelvin to Celsius and scaled
                            // by 10. Example: B=3435, R=10000, T=29815 gives T0=298.15,
                            // ln(0.01)=-4.605, 1/T≈0.002013, T≈496.7 K, about 2235.
                            TemperatureMax = ((1 / (((1 / VALUE_B) * Math.Log(TM2ARI8HTConstants.RthMax / VALUE_R)) + (1 / VALUE_T)) - 273.15) * 10);
                            break;
                        case TM2ARI8HTConstants.ScopeFahrenheitValue:// -40 to 392 °F
                            // Same temperature as the Celsius branch, converted with ×9/5+32 and
                            // then scaled by 10. With the example above, 223.54 °C becomes 434.37
                            // °F, about 4343 before clamping.
                            TemperatureMax = ((((1 / (((1 / VALUE_B) * Math.Log(TM2ARI8HTConstants.RthMax / VALUE_R)) + (1 / VALUE_T)) - 273.15) * 9) / 5) + 32) * 10;
                            break;
                    }
                    break;
                case TM2ARI8HTConstants.TypePTCValue:
                    TemperatureMax = TM2ARI8HTConstants.MaxResistance;
                    break;
            }

            // Every result is clamped to MinInt through MaxInt. This is also why the customized
            // scope yields the widest allowed range.
            if (TemperatureMax > TM2ARI8HTConstants.MaxInt)
            {
                TemperatureMax = TM2ARI8HTConstants.MaxInt;
            }

            if (TemperatureMax < TM2ARI8HTConstants.MinInt)
            {
                TemperatureMax = TM2ARI8HTConstants.MinInt;
            }

            // Truncation rounds toward zero, so 4343.7 becomes 4343 and -401.7 becomes -401.
            int TemperatureMaxInt = (int)(Math.Truncate(TemperatureMax));

            return TemperatureMaxInt.ToString();
        }

        /// <summary>
        /// Mirrors ComputeMaximum, using the lower constants and RthMin in the formulas.
        /// </summary>
        private string ComputeMinimum(long id)
        {
            double TemperatureMin = 0;

            switch (GetTypeParameter(id))
            {
                case TM2ARI8HTConstants.TypeNTCValue:
                    double VALUE_B = long.Parse(GetBParameter(id));
                    double VALUE_R = long.Parse(GetRParameter(id));
                    double VALUE_T = long.Parse(GetTParameter(id)) / 100.0;
                    switch (GetScopeParameter(id))
                    {
                        case TM2ARI8HTConstants.ScopeNormalValue:// -25 to 125 °C
                            TemperatureMin = TM2ARI8HTConstants.MinNormal;
                            break;
                        case TM2ARI8HTConstants.ScopeCustomizedValue:// Customized
                            TemperatureMin = TM2ARI8HTConstants.MinInt;
                            break;
                        case TM2ARI8HTConstants.ScopeResistanceValue:// Resistance
                            TemperatureMin = TM2ARI8HTConstants.MinResistance;
                            break;
                        case TM2ARI8HTConstants.ScopeCelsiusValue:// -40 to 200 °C
                            // Same beta-equation evaluation as in ComputeMaximum, with RthMin in
                            // place of RthMax.
                            TemperatureMin = ((1 / (((1 / VALUE_B) * Math.Log(TM2ARI8HTConstants.RthMin / VALUE_R)) + (1 / VALUE_T)) - 273.15) * 10);
                            break;
                        case TM2ARI8HTConstants.ScopeFahrenheitValue:// -40 to 392 °F
                            TemperatureMin = ((((1 / (((1 / VALUE_B) * Math.Log(TM2ARI8HTConstants.RthMin / VALUE_R)) + (1 / VALUE_T)) - 273.15) * 9) / 5) + 32) * 10;
                            break;
                    }
                    break;
                case TM2ARI8HTConstants.TypePTCValue:
                    TemperatureMin = TM2ARI8HTConstants.MinResistance;
                    break;
            }

            // The clamping runs in the opposite order to ComputeMaximum. The result is the same
            // while MinInt does not exceed MaxInt.
            if (TemperatureMin < TM2ARI8HTConstants.MinInt)
            {
                TemperatureMin = TM2ARI8HTConstants.MinInt;
            }

            if (TemperatureMin > TM2ARI8HTConstants.MaxInt)
            {
                TemperatureMin = TM2ARI8HTConstants.MaxInt;
            }

            // Truncation toward zero means a negative bound such as -399.6 becomes -399.
            int TemperatureMinInt = (int)(Math.Truncate(TemperatureMin));

            return TemperatureMinInt.ToString();
        }

        /// <summary>
        /// Reads the stored maxValue text. long.Parse throws if it is not an integer.
        /// </summary>
        private long GetMaximumParameter(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return long.Parse(param.SubElements["maxValue"].Value);
        }

        private long GetMinimumParameter(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return long.Parse(param.SubElements["minValue"].Value);
        }

        /// <summary>
        /// Like the other Is helpers, this re-fetches the parameter on each call, so it sees values
        /// written earlier in the same SaveValue. The comparison is an exact string match.
        /// </summary>
        private bool IsScopeCustomized(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return param.SubElements["scope_enum"].Value.Equals(TM2ARI8HTConstants.ScopeCustomizedValue);
        }

        private bool IsScopeResistance(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return param.SubElements["scope_enum"].Value.Equals(TM2ARI8HTConstants.ScopeResistanceValue);
        }

        private bool IsTypeNotUsed(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            // Used by SaveValue and both filtering methods to pick the unused-input branch.
            return param.SubElements["type_enum"].Value.Equals(TM2ARI8HTConstants.TypeNotUsedValue);
        }

        private bool IsTypeNTC(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return param.SubElements["type_enum"].Value.Equals(TM2ARI8HTConstants.TypeNTCValue);
        }

        private bool IsTypePTC(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return param.SubElements["type_enum"].Value.Equals(TM2ARI8HTConstants.TypePTCValue);
        }

        /// <summary>
        /// Returns raw stored text. The Compute methods switch on it against the type constants.
        /// </summary>
        private string GetTypeParameter(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return param.SubElements["type_enum"].Value;
        }

        /// <summary>
        /// Returns the raw scope text that the Compute methods switch on.
        /// </summary>
        private string GetScopeParameter(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return param.SubElements["scope_enum"].Value;
        }

        /// <summary>
        /// Text returned here is parsed with long.Parse by the Compute methods.
        /// </summary>
        private string GetBParameter(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return param.SubElements["BValue"].Value;
        }

        private string GetRParameter(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return param.SubElements["RValue"].Value;
        }

        private string GetTParameter(long id)
        {
            // Get parameter
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return param.SubElements["TValue"].Value;
        }

        #endregion

        #region IDeviceParameterFiltering Members
        public IList<IFixedChoiceData> FilterChoiceData(long parameterId, string fieldName, IList<IFixedChoiceData> initialList)
        {
            IList<IFixedChoiceData> result = initialList;
            // Contains matches any field name that includes "scope_enum", whereas
            // FilterChoiceIndex requires an exact match.
            if (fieldName.Contains("scope_enum"))
            {
                // For an unused input, only the first entry of the initial list is offered. An
                // empty initial list throws here.
                if (IsTypeNotUsed(parameterId))
                {
                    result = new List<IFixedChoiceData>();
                    result.Add(initialList[0]);
                }
                else
                {
                    // Copies the list so the caller's initialList is left unchanged, then drops
                    // its first entry.
                    result = new List<IFixedChoiceData>(initialList);
                    result.RemoveAt(0);
                }
            }
            return result;
        }

        /// <summary>
        /// Maps an index in the full scope list to its position in the list from FilterChoiceData.
        /// Example: with a used type, index 3 becomes 2 and index 0 becomes -1. With an unused
        /// type, any index becomes 0.
        /// </summary>
        public int FilterChoiceIndex(long parameterId, string fieldName, int index)
        {
            int result = index;
            if (fieldName.Equals("scope_enum"))
            {
                if (IsTypeNotUsed(parameterId))
                {
                    result = 0;
                }
                else
                {
                    // The one-place shift matches the first entry removed in FilterChoiceData.
                    result = result - 1;
                }
            }
            return result;
        }
        #endregion
    }
}
