/*
 * Applies the editor rules for an analog module's channel parameters, each holding a type, a scope
 * and min/max sub-elements, plus the same fields prefixed `Output_`. A field name containing
 * `Output_` selects the output group. Every method reads the live parameter through the connector
 * editor frame, so `Initialize` must run first. `IsEnabled` and the filter methods decide what the
 * editor shows. `SaveValue` writes edits and, when the type or scope changes, resets scope and
 * limits to values from `ComputeMinimum`/`ComputeMaximum` and raises `parameterModified`.
 * `CheckRules` enforces those same computed limits against the stored opposite bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.DeviceEditor;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.SystemEvents;
using static _3S.ElreVia.Core.SystemInstances;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Controls.Controls;

namespace Zallanex.Automation.OEM.TM2
{
    /// <summary>
    /// Registered by type GUID; the host calls `Initialize` with the connector being edited, then
    /// queries these rules per parameter id and field name.
    /// </summary>
    [TypeGuid("{1E2CC771-A3AD-431c-A803-925B1E6A4491}")]
    class TM2ALM3LTRules : IExpansionParameterRules, IDeviceParameterFiltering, IDeviceParameterFilterStrings
    {
        /// <summary>
        /// Stays -1 until `Initialize`. It is passed to every `GetConnector` call, so all reads and
        /// writes target this connector.
        /// </summary>
        private int _connectorId = -1;
        private IConnectorEditorFrame _connectorEditorFrame;

        /// <summary>
        /// Raised with the parameter and a field name whenever a dependent field changes. It is
        /// invoked directly, so a handler must be attached before `SaveValue` runs.
        /// </summary>
        public event ParameterModified parameterModified;

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }

        /// <summary>
        /// Accepts a new min only if it lies between the computed floor and the stored max, and a
        /// new max only if it lies between the stored min and the computed ceiling, so min can
        /// never pass max. Other fields always pass. A value that is not a Range32 cell throws; one
        /// that is not an integer is rejected.
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {
            // Substring test: "Output_minValue" and "Output_maxValue" both contain `Output_`,
            // which switches the stored bound and the type/scope lookups to the output group.
            bool isOutput = fieldName.Contains(TM2ALM3LTConstants.Output);

            if (fieldName.Equals(TM2ALM3LTConstants.MinValue) ||
                fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MinValue))
            {
                Range32CellTreeTableViewCellData targetData = value as Range32CellTreeTableViewCellData;

                // The stored max is the upper limit for a new min, which keeps min at or below
                // max.
                long max = GetMaximumParameter(id, isOutput);
                if (!long.TryParse(targetData.Value, out long target))
                {
                    return false;
                }

                // Example: type K ("2") with scope Celsius ("32") gives a floor of 0. With a
                // stored max of 1200, a new min of 1300 fails and 100 passes.
                return (target >= long.Parse(this.ComputeMinimum(id, isOutput))
                        && target <= max);
            }
            else if (fieldName.Equals(TM2ALM3LTConstants.MaxValue) ||
                     fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MaxValue))
            {
                Range32CellTreeTableViewCellData targetData = value as Range32CellTreeTableViewCellData;

                // The stored min is the lower limit for a new max, the mirror of the min branch.
                long min = GetMinimumParameter(id, isOutput);
                if (!long.TryParse(targetData.Value, out long target))
                {
                    return false;
                }

                // The ceiling is recomputed from the current type and scope. With scope customized
                // ("16") it is 32767, so any max from the stored min up to 32767 passes.
                return (target <= long.Parse(this.ComputeMaximum(id, isOutput))
                        && target >= min);
            }

            return true;
        }

        /// <summary>
        /// Scope is editable only while the type is in use. Min and max are editable only when the
        /// type is in use and the scope is customized ("16"). Every other field, such as `Delay`,
        /// stays enabled.
        /// </summary>
        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool isOutput = fieldName.Contains(TM2ALM3LTConstants.Output);

            if (fieldName.Equals(TM2ALM3LTConstants.ScopeEnum) ||
                    fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.ScopeEnum))
            {
                return !IsTypeNotUsed(parameterId, isOutput);
            }
            else if (fieldName.Equals(TM2ALM3LTConstants.MinValue) ||
                     fieldName.Equals(TM2ALM3LTConstants.MaxValue) ||
                     fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MinValue) ||
                     fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MaxValue))
            {
                // Example: type PT100 with scope Celsius keeps min/max disabled, because their
                // values come from the default table, not from the user.
                return !IsTypeNotUsed(parameterId, isOutput) && IsScopeCustomized(parameterId, isOutput);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Writes an edited field and keeps its dependent fields consistent. Type and scope changes
        /// rewrite the limits; a min or max change notifies the opposite bound, whose displayed
        /// range depends on it.
        /// </summary>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // Fetches the connector with `true` as the second argument, unlike the read helpers,
            // which pass `false`.
            IConnector connector = _connectorEditorFrame.GetConnector(this._connectorId, true);
            IParameter param = connector.HostParameterSet.GetParameter(parameterId);

            if (fieldName.Equals(TM2ALM3LTConstants.TypeEnum) ||
                fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.TypeEnum))
            {
                IFixedChoiceData target = value as IFixedChoiceData;

                if (target != null)
                {
                    bool isOutput = fieldName.Contains(TM2ALM3LTConstants.Output);
                    // The new type is stored before the scope and limits are rewritten. The
                    // `Compute*` helpers read type and scope back through `GetParameter`, so this
                    // order decides which limits are produced.
                    param.SubElements[fieldName].Value = target.Value;

                    if (isOutput)
                    {
                        // A type of "15" forces scope "240"; any other type resets scope to normal
                        // ("0"). Choosing PT100 ("5") therefore yields the normal range 0..4095
                        // from the table.
                        if (target.Value.Equals(TM2ALM3LTConstants.TypeNotUsedValue))
                        {
                            this.ChangeValue(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.ScopeEnum,
                                             TM2ALM3LTConstants.ScopeNotUsed);
                        }
                        else
                        {
                            this.ChangeValue(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.ScopeEnum,
                                             TM2ALM3LTConstants.ScopeNormalValue);
                        }
                        // Overwrites any customized range with the computed defaults, so user
                        // limits are lost on a type change.
                        this.ChangeValue(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MinValue,
                                         this.ComputeMinimum(parameterId, isOutput));
                        this.ChangeValue(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MaxValue,
                                         this.ComputeMaximum(parameterId, isOutput));

                        // `ChangeValue` has already raised events only for values that changed.
                        // These two calls raise max then min unconditionally, so the editor
                        // refreshes them even when reselecting the same type.
                        this.parameterModified(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MaxValue);
                        this.parameterModified(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MinValue);
                    }
                    else
                    {
                        if (target.Value.Equals(TM2ALM3LTConstants.TypeNotUsedValue))
                        {
                            this.ChangeValue(param, TM2ALM3LTConstants.ScopeEnum, TM2ALM3LTConstants.ScopeNotUsed);
                        }
                        else
                        {
                            this.ChangeValue(param, TM2ALM3LTConstants.ScopeEnum, TM2ALM3LTConstants.ScopeNormalValue);
                        }
                        this.ChangeValue(param, TM2ALM3LTConstants.MinValue, this.ComputeMinimum(parameterId, isOutput));
                        this.ChangeValue(param, TM2ALM3LTConstants.MaxValue, this.ComputeMaximum(parameterId, isOutput));

                        this.parameterModified(param, TM2ALM3LTConstants.MaxValue);
                        this.parameterModified(param, TM2ALM3LTConstants.MinValue);
                    }
                }
            }
            else if (fieldName.Equals(TM2ALM3LTConstants.ScopeEnum) || 
                     fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.ScopeEnum))
            {
                // A scope change keeps the type and only recomputes the limits. For example,
                // switching to customized widens them to -32768..32767, and type T with Fahrenheit
                // gives 320..7520.
                IFixedChoiceData target = value as IFixedChoiceData;

                if (target != null)
                {
                    bool isOutput = fieldName.Contains(TM2ALM3LTConstants.Output);
                    // Stored before the limits are computed, because
                    // `ComputeMinimum`/`ComputeMaximum` read the scope back.
                    param.SubElements[fieldName].Value = target.Value;

                    if (isOutput)
                    {
                        this.ChangeValue(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MinValue,
                                         this.ComputeMinimum(parameterId, isOutput));
                        this.ChangeValue(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MaxValue,
                                         this.ComputeMaximum(parameterId, isOutput));

                        this.parameterModified(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MaxValue);
                        this.parameterModified(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MinValue);
                    }
                    else
                    {
                        this.ChangeValue(param, TM2ALM3LTConstants.MinValue, this.ComputeMinimum(parameterId, isOutput));
                        this.ChangeValue(param, TM2ALM3LTConstants.MaxValue, this.ComputeMaximum(parameterId, isOutput));

                        this.parameterModified(param, TM2ALM3LTConstants.MaxValue);
                        this.parameterModified(param, TM2ALM3LTConstants.MinValue);
                    }
                }
            }
            else if (fieldName.Equals(TM2ALM3LTConstants.MinValue))
            {
                // Min is stored as text. The max field is reported modified because its range
                // label in `FilterTypeString` shows the stored min.
                param.SubElements[fieldName].Value = value.ToString();
                this.parameterModified(param, TM2ALM3LTConstants.MaxValue);
            }
            else if (fieldName.Equals(TM2ALM3LTConstants.MaxValue))
            {
                // Likewise, the min field's label shows the stored max, so it is refreshed.
                param.SubElements[fieldName].Value = value.ToString();
                this.parameterModified(param, TM2ALM3LTConstants.MinValue);
            }
            else if (fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MinValue))
            {
                param.SubElements[fieldName].Value = value.ToString();
                this.parameterModified(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MaxValue);
            }
            else if (fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MaxValue))
            {
                param.SubElements[fieldName].Value = value.ToString();
                this.parameterModified(param, TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MinValue);
            }
            else
            {
                // Any other field, such as `Delay`, is stored as text with no event.
                param.SubElements[fieldName].Value = value.ToString();
            }
        }

        /// <summary>
        /// Writes and raises the event only when the stored text differs. The input `scope_enum`
        /// field is the exception and is always rewritten and reported; `Output_scope_enum` is not.
        /// </summary>
        private void ChangeValue(IParameter param, string fieldName, string value)
        {
            if (!param.SubElements[fieldName].Value.Equals(value) ||
                fieldName == TM2ALM3LTConstants.ScopeEnum)
            {
                param.SubElements[fieldName].Value = value;

                this.parameterModified(param, fieldName);
            }
        }

        /// <summary>
        /// Chooses the upper limit in three steps. It returns 4095 if the type is "15" or the
        /// type/scope pair has no table entry, and 32767 if the scope is customized. Otherwise it
        /// reads the table. Example: type T ("4") with Fahrenheit ("48") reads [2,2,Maximum] =
        /// 7520.
        /// </summary>
        private string ComputeMaximum(long id, bool output)
        {
            long max = long.Parse(TM2ALM3LTConstants.Max_4095);

            if (!IsTypeNotUsed(id, output))
            {
                if (IsScopeCustomized(id, output))
                {
                    max = long.Parse(TM2ALM3LTConstants.Max_32767);
                }
                else
                {
                    // Maps the type code to the table's first index: K 0, J 1, T 2, PT100 3. Any
                    // other code leaves -1.
                    int indexType = -1;
                    string typeValue = GetTypeParameter(id, output);
                    switch (typeValue)
                    {
                        case TM2ALM3LTConstants.TypeThermocoupeKValue:
                            indexType = 0;
                            break;
                        case TM2ALM3LTConstants.TypeThermocoupeJValue:
                            indexType = 1;
                            break;
                        case TM2ALM3LTConstants.TypeThermocoupeTValue:
                            indexType = 2;
                            break;
                        case TM2ALM3LTConstants.TypePT100Value:
                            indexType = 3;
                            break;
                        default:
                            indexType = -1;
                            break;
                    }

                    // Maps the scope to the second index: normal 0, Celsius 1, Fahrenheit 2.
                    // Customized is handled above, and "240" falls to -1.
                    int indexScope = -1;
                    string scopeValue = GetScopeParameter(id, output);
                    switch (scopeValue)
                    {
                        case TM2ALM3LTConstants.ScopeNormalValue:
                            indexScope = 0;
                            break;
                        case TM2ALM3LTConstants.ScopeCelsiusValue:
                            indexScope = 1;
                            break;
                        case TM2ALM3LTConstants.ScopeFahrenheit:
                            indexScope = 2;
                            break;
                        default:
                            indexScope = -1;
                            break;
                    }

                    // Both indexes must map; otherwise the 4095 fallback is kept.
                    if (indexScope != -1 && indexType != -1)
                    {
                        max = TM2ALM3LTConstants._defaultParameters[indexType, indexScope, (int)TM2ALM3LTConstants.TableMiniMaxiEnum.Maximum];
                    }
                }
            }

            return max.ToString();
        }

        /// <summary>
        /// Mirror of `ComputeMaximum` for the lower limit. The fallback is 0 and a customized scope
        /// gives -32768. Example: PT100 ("5") with Fahrenheit reads [3,2,Minimum] = -1480.
        /// </summary>
        private string ComputeMinimum(long id, bool output)
        {
            long min = long.Parse(TM2ALM3LTConstants.Min_0);

            if (!IsTypeNotUsed(id, output))
            {
                if (IsScopeCustomized(id, output))
                {
                    min = long.Parse(TM2ALM3LTConstants.Min_minus32768);
                }
                else
                {
                    int indexType = -1;
                    string typeValue = GetTypeParameter(id, output);
                    switch (typeValue)
                    {
                        case TM2ALM3LTConstants.TypeThermocoupeKValue:
                            indexType = 0;
                            break;
                        case TM2ALM3LTConstants.TypeThermocoupeJValue:
                            indexType = 1;
                            break;
                        case TM2ALM3LTConstants.TypeThermocoupeTValue:
                            indexType = 2;
                            break;
                        case TM2ALM3LTConstants.TypePT100Value:
                            indexType = 3;
                            break;
                        default:
                            indexType = -1;
                            break;
                    }

                    int indexScope = -1;
                    string scopeValue = GetScopeParameter(id, output);
                    switch (scopeValue)
                    {
                        case TM2ALM3LTConstants.ScopeNormalValue:
                            indexScope = 0;
                            break;
                        case TM2ALM3LTConstants.ScopeCelsiusValue:
                            indexScope = 1;
                            break;
                        case TM2ALM3LTConstants.ScopeFahrenheit:
                            indexScope = 2;
                            break;
                        default:
                            indexScope = -1;
                            break;
                    }

                    if (indexScope != -1 && indexType != -1)
                    {
                        min = TM2ALM3LTConstants._defaultParameters[indexType, indexScope, (int)TM2ALM3LTConstants.TableMiniMaxiEnum.Minimum];
                    }
                }
            }

            return min.ToString();
        }

        /// <summary>
        /// Reads the stored max. `long.Parse` throws on text that is not an integer, and that
        /// exception reaches `CheckRules`.
        /// </summary>
        private long GetMaximumParameter(long id, bool isOutput)
        {
            IParameter param = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(id);
            if (isOutput)
            {
                return long.Parse(param.SubElements[TM2ALM3LTConstants.OutputMaxValue].Value);
            }
            else
            {
                return long.Parse(param.SubElements[TM2ALM3LTConstants.MaxValue].Value);
            }
        }

        /// <summary>
        /// Reads the stored min, with the same parse behaviour as `GetMaximumParameter`.
        /// </summary>
        private long GetMinimumParameter(long id, bool isOutput)
        {
            IParameter param = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(id);
            if (isOutput)
            {
                return long.Parse(param.SubElements[TM2ALM3LTConstants.OutputMinValue].Value);
            }
            else
            {
                return long.Parse(param.SubElements[TM2ALM3LTConstants.MinValue].Value);
            }
        }

        /// <summary>
        /// True when the stored type text equals "15"; every enable and filter decision starts from
        /// this check.
        /// </summary>
        private bool IsTypeNotUsed(long id, bool output)
        {
            IParameter param = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(id);
            if (output)
            {
                return param.SubElements[TM2ALM3LTConstants.OutputTypeEnum].Value
                    .Equals(TM2ALM3LTConstants.TypeNotUsedValue);
            }
            else
            {
                return param.SubElements[TM2ALM3LTConstants.TypeEnum].Value
                .Equals(TM2ALM3LTConstants.TypeNotUsedValue);
            }
        }

        /// <summary>
        /// True when the stored scope text equals "16"; only then are min and max user-editable and
        /// widened to the full 16-bit range.
        /// </summary>
        private bool IsScopeCustomized(long id, bool output)
        {
            IParameter param = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(id);
            if (output)
            {
                return param.SubElements[TM2ALM3LTConstants.OutputScopeEnum].Value
                    .Equals(TM2ALM3LTConstants.ScopeCustomizedValue);
            }
            else
            {
                return param.SubElements[TM2ALM3LTConstants.ScopeEnum].Value
                .Equals(TM2ALM3LTConstants.ScopeCustomizedValue);
            }
        }

        /// <summary>
        /// Returns the raw type text fed to the code-to-index switches.
        /// </summary>
        private string GetTypeParameter(long id, bool output)
        {
            IParameter param = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(id);
            if (output)
            {
                return param.SubElements[TM2ALM3LTConstants.OutputTypeEnum].Value;
            }
            else
            {
                return param.SubElements[TM2ALM3LTConstants.TypeEnum].Value;
            }
        }

        /// <summary>
        /// Returns the raw scope text fed to the code-to-index switches.
        /// </summary>
        private string GetScopeParameter(long id, bool output)
        {
            IParameter param = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(id);
            if (output)
            {
                return param.SubElements[TM2ALM3LTConstants.OutputScopeEnum].Value;
            }
            else
            {
                return param.SubElements[TM2ALM3LTConstants.ScopeEnum].Value;
            }
        }

        /// <summary>
        /// `Contains` matches both "scope_enum" and "Output_scope_enum". While the type is "15",
        /// the list is reduced to its last entry alone; otherwise that last entry is removed. An
        /// empty `initialList` fails at the index lookup.
        /// </summary>
        public IList<IFixedChoiceData> FilterChoiceData(long parameterId, string fieldName, IList<IFixedChoiceData> initialList)
        {
            IList<IFixedChoiceData> reducedList = initialList;
            if (fieldName.Contains(TM2ALM3LTConstants.ScopeEnum))
            {
                if (IsTypeNotUsed(parameterId, fieldName.Contains(TM2ALM3LTConstants.Output)))
                {
                    reducedList = new List<IFixedChoiceData>();
                    reducedList.Add(initialList[initialList.Count - 1]);
                }
                else
                {
                    // Copies before removing, so the caller's list is left unchanged.
                    reducedList = new List<IFixedChoiceData>(initialList);
                    reducedList.RemoveAt(initialList.Count - 1);
                }
            }

            return reducedList;
        }

        /// <summary>
        /// Forces index 0 when the type is "15". The filtered scope list then has a single entry,
        /// so 0 is its only valid position.
        /// </summary>
        public int FilterChoiceIndex(long parameterId, string fieldName, int index)
        {
            int selectedIndex = index;
            if (fieldName.Equals(TM2ALM3LTConstants.ScopeEnum))
            {
                if (IsTypeNotUsed(parameterId, false))
                {
                    selectedIndex = 0;
                }
            }
            else if (fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.ScopeEnum))
            {
                if (IsTypeNotUsed(parameterId, true))
                {
                    selectedIndex = 0;
                }
            }

            return selectedIndex;
        }

        /// <summary>
        /// Appends to the type label the range that `CheckRules` enforces. For the min field that
        /// is the computed floor up to the stored max, for example "type (0...1200)" with type K in
        /// Celsius and a stored max of 1200. For the max field it is the stored min up to the
        /// computed ceiling.
        /// </summary>
        public string FilterTypeString(long parameterId, string fieldName, string type)
        {
            bool isOutput = fieldName.Contains(TM2ALM3LTConstants.Output);
            if (fieldName.Equals(TM2ALM3LTConstants.MinValue) ||
                    fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MinValue))
            {
                IConnector connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
                IParameter param = connector.HostParameterSet.GetParameter(parameterId);

                return string.Format("{0} ({1}...{2})", type, ComputeMinimum(parameterId, isOutput),
                                         isOutput ? param.SubElements[TM2ALM3LTConstants.OutputMaxValue].Value : param.SubElements["maxValue"].Value);
            }
            else if (fieldName.Equals(TM2ALM3LTConstants.MaxValue) ||
                     fieldName.Equals(TM2ALM3LTConstants.Output + TM2ALM3LTConstants.MaxValue))
            {
                IConnector connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
                IParameter param = connector.HostParameterSet.GetParameter(parameterId);
                return string.Format("{0} ({1}...{2})", type,
                                         isOutput ? param.SubElements[TM2ALM3LTConstants.OutputMinValue].Value : param.SubElements["minValue"].Value, 
                                         ComputeMaximum(parameterId, isOutput));
            }
            else
            {
                return type;
            }
        }
    }
}
