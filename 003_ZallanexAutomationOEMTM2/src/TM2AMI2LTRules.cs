/*
 * Holds the editing rules for one connector's expansion parameters, each with the sub-elements
 * type_enum, scope_enum, minValue and maxValue. Initialize must run first, because every method
 * reads parameters through the stored frame and connector id. SaveValue stores an edit and then
 * cascades it. Changing the type resets the scope to not-used or normal. Changing the type or the
 * scope recomputes both bounds with ComputeMinimum and ComputeMaximum and raises
 * parameterModified. CheckRules, IsEnabled and the filter methods read the same stored values to
 * validate input, lock fields, trim the scope choices and label the bounds with their allowed
 * range.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Controls;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;
using Zallanex.Automation.OEM.TM2;

namespace Zallanex.Automation.OEM.TM2
{
    [TypeGuid("{494860F3-FCC3-45b3-9F8F-837842C1AE28}")]
    internal class TM2AMI2LTRules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterFiltering, IDeviceParameterFilterStrings
    {
        #region Variables

        /// <summary>
        /// Set by Initialize; every other method dereferences it, so calling them before Initialize
        /// fails.
        /// </summary>
        private IConnectorEditorFrame _connectorEditorFrame;
        /// <summary>
        /// Stays -1 until Initialize supplies the connector whose HostParameterSet holds the
        /// parameters.
        /// </summary>
        private int _connectorId = -1;

        /// <summary>
        /// Raised with the parameter and a sub-element name after a stored value changes, or when a
        /// field that depends on it should be refreshed.
        /// </summary>
        public event ParameterModified parameterModified;

        #endregion

        #region IExpansionParametersRules implementation

        /// <summary>
        /// Only stores the frame and id; the connector itself is fetched again on every call, so
        /// later reads see current values.
        /// </summary>
        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }

        /// <summary>
        /// Accepts any field other than minValue and maxValue unchanged; for those two, the new
        /// value must parse as a long and fall between the computed outer bound and the other
        /// stored bound.
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {
            switch (fieldName)
            {
                case ("minValue"):
                    // A value that is not a Range32CellTreeTableViewCellData makes processed null,
                    // and a non-numeric Value is rejected.
                    Range32CellTreeTableViewCellData processed = value as Range32CellTreeTableViewCellData;
                    // Reads the stored maxValue before the new text is parsed, so the minimum is
                    // checked against the current maximum rather than a pending one.
                    long parMaxi = GetMaximumParameter(id);

                    if (!Int64.TryParse(processed.Value, out long localMin)) return false;

                    // Example: if ComputeMinimum gives "-200" and the stored maxValue is 500, then
                    // "600" and "-300" are rejected and "100" is accepted.
                    if ((localMin < Int64.Parse(ComputeMinimum(id))) || (localMin > parMaxi)) return false;
                    break;

                case ("maxValue"):
                    Range32CellTreeTableViewCellData processedmax = value as Range32CellTreeTableViewCellData;
                    // The mirror check: the new maximum may not drop below the stored minimum or
                    // exceed ComputeMaximum.
                    long parMin = GetMinimumParameter(id);
                    if (!Int64.TryParse(processedmax.Value, out long localMax)) return false;

                    if ((localMax > Int64.Parse(ComputeMaximum(id))) || (localMax < parMin)) return false;
                    break;
            }

            // Fields without a case here are never rejected.
            return true;
        }

        /// <summary>
        /// Both flags are read from the stored sub-elements, so the result changes as soon as
        /// SaveValue writes a new type or scope.
        /// </summary>
        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool isTypeNotUsed = IsTypeNotUsed(parameterId);
            bool isScopeCustomized = IsScopeCustomized(parameterId);

            switch (fieldName)
            {
                case "scope_enum":
                    return !isTypeNotUsed;
                case "minValue":
                case "maxValue":
                    // Hand-entered bounds are editable only when the type is in use and the scope
                    // is the customized one; otherwise the bounds come from ComputeMinimum and
                    // ComputeMaximum.
                    return !isTypeNotUsed && isScopeCustomized;
            }
            return true;
        }

        /// <summary>
        /// Writes the value into the named sub-element; edits to type_enum and scope_enum also
        /// rewrite both bounds, and every branch except default raises parameterModified for the
        /// dependent fields.
        /// </summary>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // This is the only call that passes true to GetConnector; every read-only helper
            // passes false.
            IConnector swConnector = _connectorEditorFrame.GetConnector(_connectorId, true);
            IParameter swParameter = swConnector.HostParameterSet.GetParameter(parameterId);

            switch (fieldName)
            {
                case "type_enum":
                    IFixedChoiceData typefixedChoice = value as IFixedChoiceData;

                    // Any value that is not an IFixedChoiceData is ignored and nothing is stored.
                    if (typefixedChoice == null) break;

                    (swParameter.SubElements[fieldName]).Value = typefixedChoice.Value;
                    // The type value is written before the scope and the bounds are recomputed, so
                    // ComputeMinimum and ComputeMaximum see the new type.
                    if (typefixedChoice.Value.Equals(TM2AMI2LTConstants.TypeNotUsedValue))// TYPE NOT USED
                    {
                        ChangeValue(swParameter, "scope_enum", TM2AMI2LTConstants.ScopeNotUsed);
                    }
                    else
                    {
                        ChangeValue(swParameter, "scope_enum", TM2AMI2LTConstants.ScopeNormalValue);
                    }

                    // The bounds are recomputed after scope_enum is set because both Compute
                    // methods read the stored scope.
                    ChangeValue(swParameter, "minValue", ComputeMinimum(parameterId));
                    ChangeValue(swParameter, "maxValue", ComputeMaximum(parameterId));

                    // Both bounds are signalled again even when ChangeValue left them unchanged
                    // and raised nothing for them.
                    parameterModified(swParameter, "maxValue");
                    parameterModified(swParameter, "minValue");
                    break;
                case "scope_enum":
                    IFixedChoiceData scopeFixedChoice = value as IFixedChoiceData;
                    if (scopeFixedChoice == null) break;

                    (swParameter.SubElements[fieldName]).Value = scopeFixedChoice.Value;

                    // A customized scope yields the wide bounds, which the user can then narrow,
                    // because IsEnabled now unlocks minValue and maxValue.
                    ChangeValue(swParameter, "minValue", ComputeMinimum(parameterId));
                    ChangeValue(swParameter, "maxValue", ComputeMaximum(parameterId));

                    parameterModified(swParameter, "maxValue");
                    parameterModified(swParameter, "minValue");
                    break;
                // The other bound is signalled because its range label in FilterTypeString and its
                // limit in CheckRules are built from this stored value.
                case "minValue":
                    (swParameter.SubElements[fieldName]).Value = value.ToString();
                    parameterModified(swParameter, "maxValue");
                    break;
                case "maxValue":
                    (swParameter.SubElements[fieldName]).Value = value.ToString();
                    parameterModified(swParameter, "minValue");
                    break;
                // Other fields are stored as text with no cascade or event.
                default:
                    (swParameter.SubElements[fieldName]).Value = value.ToString();
                    break;
            }
        }

        /// <summary>
        /// Writes and signals only when the stored text differs, except scope_enum, which is always
        /// rewritten and signalled even if it is equal.
        /// </summary>
        private void ChangeValue(IParameter param, string fieldName, string value)
        {
            if (!(param.SubElements[fieldName]).Value.Equals(value) || (fieldName == "scope_enum"))
            {
                (param.SubElements[fieldName]).Value = value;
                parameterModified(param, fieldName);
            }
        }

        /// <summary>
        /// Returns the upper bound as text. It keeps the wide default when the type is in use and
        /// the scope is customized. Otherwise it looks the bound up in _defaultParameters by type
        /// row and scope column.
        /// </summary>
        private string ComputeMaximum(long id)
        {
            long result;
            result = Int64.Parse(TM2AMI2LTConstants.Max_32767);
            if ((!IsTypeNotUsed(id)) && (IsScopeCustomized(id)))
            {
                result = Int64.Parse(TM2AMI2LTConstants.Max_32767);
            }
            else
            {
                // Maps the thermocouple type K, J or T to rows 0, 1 or 2; any other type,
                // including not-used, gives -1.
                int type = -1;
                string typeValue = GetTypeParameter(id);
                switch (typeValue)
                {
                    case TM2AMI2LTConstants.TypeThermocoupeKValue:
                        type = 0;
                        break;
                    case TM2AMI2LTConstants.TypeThermocoupeJValue:
                        type = 1;
                        break;
                    case TM2AMI2LTConstants.TypeThermocoupeTValue:
                        type = 2;
                        break;
                    default:
                        type = -1;
                        break;
                }

                // Maps the normal, Celsius or Fahrenheit scope to columns 0, 1 or 2; customized,
                // not-used and any other value give -1.
                int dataScope = -1;
                string scopeValue = GetScopeParameter(id);
                switch (scopeValue)
                {
                    case TM2AMI2LTConstants.ScopeNormalValue:
                        dataScope = 0;
                        break;
                    case TM2AMI2LTConstants.ScopeCelsiusValue:
                        dataScope = 1;
                        break;
                    case TM2AMI2LTConstants.ScopeFahrenheitValue:
                        dataScope = 2;
                        break;
                    default:
                        dataScope = -1;
                        break;
                }
                // Example: type J with the Fahrenheit scope reads _defaultParameters[1, 2,
                // Maximum]; if either index is -1, the wide default is returned.
                if ((dataScope != -1) && (type != -1)) result = TM2AMI2LTConstants._defaultParameters[type, dataScope, (int)TM2AMI2LTConstants.TableMiniMaxiEnum.Maximum];
            }
            return result.ToString();
        }

        /// <summary>
        /// Mirrors ComputeMaximum with the lower wide default and the Minimum column of the same
        /// table.
        /// </summary>
        private string ComputeMinimum(long id)
        {
            long result;
            result = Int64.Parse(TM2AMI2LTConstants.Min_minus32768);
            if ((!IsTypeNotUsed(id)) && (IsScopeCustomized(id)))
            {
                result = Int64.Parse(TM2AMI2LTConstants.Min_minus32768);
            }
            else
            {
                int type = -1;
                string typeValue = GetTypeParameter(id);
                switch (typeValue)
                {
                    case TM2AMI2LTConstants.TypeThermocoupeKValue:
                        type = 0;
                        break;
                    case TM2AMI2LTConstants.TypeThermocoupeJValue:
                        type = 1;
                        break;
                    case TM2AMI2LTConstants.TypeThermocoupeTValue:
                        type = 2;
                        break;
                    default:
                        type = -1;
                        break;
                }

                int dataScope = -1;
                string scopeValue = GetScopeParameter(id);
                switch (scopeValue)
                {
                    case TM2AMI2LTConstants.ScopeNormalValue:
                        dataScope = 0;
                        break;
                    case TM2AMI2LTConstants.ScopeCelsiusValue:
                        dataScope = 1;
                        break;
                    case TM2AMI2LTConstants.ScopeFahrenheitValue:
                        dataScope = 2;
                        break;
                    default:
                        dataScope = -1;
                        break;
                }
                if ((dataScope != -1) && (type != -1)) result = TM2AMI2LTConstants._defaultParameters[type, dataScope, (int)TM2AMI2LTConstants.TableMiniMaxiEnum.Minimum];

            }
            return result.ToString();
        }

        /// <summary>
        /// Throws if the stored maxValue is not a whole number that fits a long.
        /// </summary>
        private long GetMaximumParameter(long id)
        {
            IParameter swParam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return Int64.Parse((swParam.SubElements["maxValue"]).Value);
        }

        private long GetMinimumParameter(long id)
        {
            IParameter swParam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return Int64.Parse((swParam.SubElements["minValue"]).Value);
        }

        /// <summary>
        /// Compares the stored type text with the not-used code as an exact string match.
        /// </summary>
        private bool IsTypeNotUsed(long id)
        {
            IParameter swParam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return ((swParam.SubElements["type_enum"]).Value.Equals(TM2AMI2LTConstants.TypeNotUsedValue));
        }

        private bool IsScopeCustomized(long id)
        {
            IParameter swParam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return ((swParam.SubElements["scope_enum"]).Value.Equals(TM2AMI2LTConstants.ScopeCustomizedValue));
        }

        private string GetTypeParameter(long id)
        {
            IParameter swParam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return (swParam.SubElements["type_enum"]).Value;
        }

        private string GetScopeParameter(long id)
        {
            IParameter swParam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return (swParam.SubElements["scope_enum"]).Value;
        }

        #endregion

        #region IDeviceParameterFiltering Members

        /// <summary>
        /// Leaves every field's choices untouched except scope_enum. The code treats the last scope
        /// choice as the not-used entry, so it is the only choice while the type is not used and is
        /// hidden otherwise.
        /// </summary>
        public IList<IFixedChoiceData> FilterChoiceData(long parameterId, string fieldName, IList<IFixedChoiceData> initialList)
        {
            IList<IFixedChoiceData> filteredList = initialList;

            // Matches any field name containing scope_enum, not only an exact match.
            if (fieldName.Contains("scope_enum"))
            {
                if (IsTypeNotUsed(parameterId))
                {
                    // A new list is built so that initialList itself is never modified.
                    filteredList = new List<IFixedChoiceData>();
                    filteredList.Add(initialList[initialList.Count - 1]);
                }
                else
                {
                    // Copies the list before removing from it, for the same reason.
                    filteredList = new List<IFixedChoiceData>(initialList);
                    filteredList.RemoveAt(initialList.Count - 1);
                }
            }

            return filteredList;
        }

        /// <summary>
        /// While the type is not used, the scope list holds a single entry, so the selection is
        /// forced to index 0.
        /// </summary>
        public int FilterChoiceIndex(long parameterId, string fieldName, int index)
        {
            int filteredIndex = index;

            if (fieldName.Equals("scope_enum") && IsTypeNotUsed(parameterId))
            {
                filteredIndex = 0;
            }

            return filteredIndex;
        }

        /// <summary>
        /// Appends the allowed range to the type text of minValue and maxValue; each range runs
        /// from the computed outer bound to the other field's stored value.
        /// </summary>
        public string FilterTypeString(long parameterId, string fieldName, string type)
        {
            switch (fieldName)
            {
                case "minValue":
                    IConnector swConnectorMin = _connectorEditorFrame.GetConnector(_connectorId, false);
                    IParameter swParameterMin = swConnectorMin.HostParameterSet.GetParameter(parameterId);

                    // Example: with a computed minimum of -200 and a stored maxValue of 500, the
                    // type "INT" becomes "INT (-200...500)".
                    return string.Format("{0} ({1}...{2})", type, ComputeMinimum(parameterId), swParameterMin.SubElements["maxValue"].Value);

                case "maxValue":
                    IConnector swConnectorMax = _connectorEditorFrame.GetConnector(_connectorId, false);
                    IParameter swParameterMax = swConnectorMax.HostParameterSet.GetParameter(parameterId);

                    return string.Format("{0} ({1}...{2})", type, swParameterMax.SubElements["minValue"].Value, ComputeMaximum(parameterId));
            }

            // Every other field keeps its type text unchanged.
            return type;
        }

        #endregion
    }
}
