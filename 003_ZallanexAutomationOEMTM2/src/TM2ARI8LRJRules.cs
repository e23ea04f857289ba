/*
 * Applies editor rules to the TypeEnum, ScopeEnum, MinValue and MaxValue sub-elements of each
 * channel parameter in one connector. Once Initialize binds the frame and connector id, the editor
 * calls CheckRules to validate typed bounds, IsEnabled to lock fields, and SaveValue to store
 * edits. It also calls the filter methods to trim the scope choices and to add the allowed range
 * to min/max labels. Type and scope together decide the bounds. A PT100 or PT1000 type with a
 * normal, Celsius or Fahrenheit scope reads its pair from the constants table; every other
 * combination falls back to the constant limits. Each type or scope change recomputes both bounds
 * and raises parameterModified so the editor refreshes the dependent cells.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.TM2
{
    [TypeGuid("{8B3B051A-7FA4-4749-A210-3DF5A128DA7D}")]

    internal class TM2ARI8LRJRules : IExpansionParameterRules, IDeviceParameterFiltering, IDeviceParameterFilterStrings
    {
        #region IBaseDeviceParameterRules implementation
        private IConnectorEditorFrame _connectorEditorFrame;
        /// <summary>
        /// Stays -1 until Initialize stores the real id. The lookups in this class need Initialize
        /// to have run first.
        /// </summary>
        private int _connectorId = -1;
        public event ParameterModified parameterModified;
        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }
        /// <summary>
        /// Only MinValue and MaxValue are checked; every other field is accepted.
        /// </summary>
        public bool CheckRules(Int64 id, string fieldName, object value)
        {
            //checks the minimum/maximum values in customized scope
            switch (fieldName)
            {
                case "MinValue":
                    {
                        Range32CellTreeTableViewCellData treeViewCellData = value as Range32CellTreeTableViewCellData;
                        if (treeViewCellData == null)
                            return false;

                        // A new minimum must lie between the computed floor for the current type
                        // and scope and the maximum already stored. For example, if ComputeMinimum
                        // gives "-100" and MaxValue holds "200", then "-150" and "250" are
                        // rejected and "0" passes.
                        long maximum = GetMaximumParameter(id);

                        if (!long.TryParse(treeViewCellData.Value, out long convertedValue))
                            return false;

                        if ((convertedValue < long.Parse(ComputeMinimum(id))) || (convertedValue > maximum))
                            return false;

                    }
                    break;
                case "MaxValue":
                    {
                        Range32CellTreeTableViewCellData treeViewCellData = value as Range32CellTreeTableViewCellData;
                        if (treeViewCellData == null)
                            return false;

                        // Mirror check: the stored minimum is the floor and ComputeMaximum gives
                        // the ceiling.
                        long minimum = GetMinimumParameter(id);

                        if (!long.TryParse(treeViewCellData.Value, out long convertedValue))
                            return false;

                        if ((convertedValue > long.Parse(ComputeMaximum(id))) || (convertedValue < minimum))
                            return false;

                    }
                    break;
            }
            return true;
        }

        //Called by the editor to ask if the current Element shouldn't be modified
        public bool IsEnabled(Int64 parameterId, string fieldName)
        {
            // A not-used type locks the scope and both bounds. The bounds also need a customized
            // scope, so under any other scope they stay read-only and show their computed values.
            bool isNotUsed = IsTypeNotUsed(parameterId);
            switch (fieldName)
            {
                case "ScopeEnum":
                    return !isNotUsed;
                case "MinValue":
                case "MaxValue":
                    {
                        bool isCustomized = IsScopeCustomized(parameterId);
                        return (!isNotUsed && isCustomized);
                    }
            }
            return true;
        }

        public void SaveValue(Int64 parameterId, string fieldName, object value)
        {
            IConnector currentConnector = _connectorEditorFrame.GetConnector(_connectorId, true);
            IParameter parameter = currentConnector.HostParameterSet.GetParameter(parameterId);

            switch (fieldName)
            {
                case "TypeEnum":
                    {
                        IFixedChoiceData choiceData = value as IFixedChoiceData;
                        if (choiceData != null)
                        {
                            // The new type is stored before the bounds are computed, because
                            // ComputeMinimum and ComputeMaximum re-read type and scope from the
                            // parameter.
                            parameter.SubElements[fieldName].Value = choiceData.Value;
                            if (fieldName.Contains("TypeEnum"))
                            {
                                // The scope is reset before the bounds are computed: a not-used
                                // type forces the not-used scope, and any other type falls back to
                                // the normal scope, so the bounds come from the new scope.
                                if (choiceData.Value.Equals(TM2ARI8LRJConstants.TypeNotUsedValue))
                                    ChangeValue(parameter, "ScopeEnum", TM2ARI8LRJConstants.ScopeNotUsedValue);
                                else
                                    ChangeValue(parameter, "ScopeEnum", TM2ARI8LRJConstants.ScopeNormalValue);
                            }
                            ChangeValue(parameter, "MinValue", ComputeMinimum(parameterId)); //sets the minimum value
                            ChangeValue(parameter, "MaxValue", ComputeMaximum(parameterId)); //sets the maximum value
                        }
                    }
                    break;
                case "ScopeEnum":
                    {
                        IFixedChoiceData choiceData = value as IFixedChoiceData;
                        if (choiceData != null)
                        {
                            parameter.SubElements[fieldName].Value = choiceData.Value;
                            // Under a customized scope the recomputed bounds are the constant
                            // limits. Under any other scope they are the table pair when one
                            // exists.
                            ChangeValue(parameter, "MinValue", ComputeMinimum(parameterId));
                            ChangeValue(parameter, "MaxValue", ComputeMaximum(parameterId));
                            //send notifications only for Max and Min values because the editor engine doesn't support parameter dependencies.
                            parameterModified(parameter, "MaxValue");
                            parameterModified(parameter, "MinValue");
                        }
                    }
                    break;
                case "MinValue":
                    {
                        parameter.SubElements[fieldName].Value = value.ToString();
                        // Editing one bound notifies the other field, because CheckRules and
                        // FilterTypeString for that field read this stored value.
                        parameterModified(parameter, "MaxValue");
                    }
                    break;
                case "MaxValue":
                    {
                        parameter.SubElements[fieldName].Value = value.ToString();
                        parameterModified(parameter, "MinValue");
                    }
                    break;
                default:
                    parameter.SubElements[fieldName].Value = value.ToString();
                    break;
            }
        }


        /// <summary>
        /// For any field other than ScopeEnum, an unchanged value is neither written nor notified.
        /// </summary>
        private void ChangeValue(IParameter param, string fieldName, string value)
        {
            // always notify modification when the scope change to throw again the SaveValue behaviour with the new minimum/maximum rules
            if ((!param.SubElements[fieldName].Value.Equals(value)) || (fieldName == "ScopeEnum"))
            {
                param.SubElements[fieldName].Value = value;
                parameterModified(param, fieldName);

            }
        }
        #endregion
        #region Calculation methods

        //Computes the maximum value when value change to be consistent with new scope
        private string ComputeMaximum(Int64 id)
        {
            // The bound starts at the constant limit. It keeps that value when the type is not
            // used, the scope is customized, or the type/scope pair has no table entry.
            long maximumValue = long.Parse(TM2ARI8LRJConstants.Max_32767);
            if (!IsTypeNotUsed(id) && !IsScopeCustomized(id)) // if a type is used and scope is no customized, the value is not modifiable. Then we have to retrieve default value
            {
                //Main index contains the type
                int typeIndex = -1;

                string typeValue = GetTypeParameter(id);

                // Only two types have table rows: PT100 maps to row 0 and PT1000 to row 1. Any
                // other type leaves the index at -1.
                switch (typeValue)
                {
                    case TM2ARI8LRJConstants.TypePT100Value:
                        typeIndex = 0;
                        break;
                    case TM2ARI8LRJConstants.TypePT1000Value:
                        typeIndex = 1;
                        break;
                    default:
                        typeIndex = -1;
                        break;
                }

                //Subindex contains the current scope
                int scopeIndex = -1;

                string scopeValue = GetScopeParameter(id);

                // Scope columns are normal 0, Celsius 1 and Fahrenheit 2. Any other scope leaves
                // the index at -1.
                switch (scopeValue)
                {
                    case TM2ARI8LRJConstants.ScopeNormalValue:
                        scopeIndex = 0;
                        break;
                    case TM2ARI8LRJConstants.ScopeCelsiusValue:
                        scopeIndex = 1;
                        break;
                    case TM2ARI8LRJConstants.ScopeFahrenheitValue:
                        scopeIndex = 2;
                        break;
                    default:
                        scopeIndex = -1;
                        break;
                }


                // Both indexes must have been found. The third index selects the Maximum slot of
                // the min/max pair; for example, PT1000 in Celsius reads _defaultParameters[1, 1,
                // Maximum].
                if (scopeIndex != -1 & typeIndex != -1)
                    maximumValue = TM2ARI8LRJConstants._defaultParameters[typeIndex, scopeIndex, (int)TM2ARI8LRJConstants.TableMiniMaxiEnum.Maximum];
            }

            // Returned as text because sub-element values are stored as strings.
            return maximumValue.ToString();
        }

        /// <summary>
        /// Same type and scope lookup as ComputeMaximum, but it reads the Minimum slot and falls
        /// back to the constant lower limit.
        /// </summary>
        private string ComputeMinimum(Int64 id)
        {
            long minimumValue = long.Parse(TM2ARI8LRJConstants.Min_minus32768);
            if (!IsTypeNotUsed(id) && !IsScopeCustomized(id)) // if a type is used and scope is no customized, the value is not modifiable. Then we have to retrieve default value
            {
                //Main index contains the type
                int typeIndex = -1;

                string typeValue = GetTypeParameter(id);

                switch (typeValue)
                {
                    case TM2ARI8LRJConstants.TypePT100Value:
                        typeIndex = 0;
                        break;
                    case TM2ARI8LRJConstants.TypePT1000Value:
                        typeIndex = 1;
                        break;
                    default:
                        typeIndex = -1;
                        break;
                }

                //Subindex contains the current scope
                int scopeIndex = -1;

                string scopeValue = GetScopeParameter(id);

                switch (scopeValue)
                {
                    case TM2ARI8LRJConstants.ScopeNormalValue:
                        scopeIndex = 0;
                        break;
                    case TM2ARI8LRJConstants.ScopeCelsiusValue:
                        scopeIndex = 1;
                        break;
                    case TM2ARI8LRJConstants.ScopeFahrenheitValue:
                        scopeIndex = 2;
                        break;
                    default:
                        scopeIndex = -1;
                        break;
                }

                if (scopeIndex != -1 & typeIndex != -1)
                    minimumValue = TM2ARI8LRJConstants._defaultParameters[typeIndex, scopeIndex, (int)TM2ARI8LRJConstants.TableMiniMaxiEnum.Minimum];
            }

            return minimumValue.ToString();
        }
        #endregion
        #region private methods
        private long GetMaximumParameter(long id)
        {
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return (long.Parse(parameter.SubElements["MaxValue"].Value));
        }

        private long GetMinimumParameter(long id)
        {
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return (long.Parse(parameter.SubElements["MinValue"].Value));
        }

        /// <summary>
        /// Compares the stored text exactly, so the stored choice must match the constant's string.
        /// </summary>
        private bool IsTypeNotUsed(long id)
        {
            string type = GetTypeParameter(id);
            return type.Equals(TM2ARI8LRJConstants.TypeNotUsedValue);
        }

        private bool IsScopeCustomized(long id)
        {
            string scope = GetScopeParameter(id);
            return scope.Equals(TM2ARI8LRJConstants.ScopeCustomizedValue);
        }

        private bool IsScopeNormal(long id)
        {
            string scope = GetScopeParameter(id);
            return scope.Equals(TM2ARI8LRJConstants.ScopeNormalValue);
        }

        /// <summary>
        /// Each getter fetches the parameter again, so it sees the latest stored text, including
        /// writes made earlier in the same SaveValue call.
        /// </summary>
        private string GetTypeParameter(long id)
        {
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return (parameter.SubElements["TypeEnum"].Value);
        }

        private string GetScopeParameter(long id)
        {
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return (parameter.SubElements["ScopeEnum"].Value);
        }
        #endregion

        #region IDeviceParameterFiltering member

        /// <summary>
        /// For scope fields, the first entry of the editor's list is taken as the not-used choice.
        /// A not-used type sees only that entry; any other type sees the list without it.
        /// </summary>
        public IList<IFixedChoiceData> FilterChoiceData(Int64 parameterId, string fieldName, IList<IFixedChoiceData> initialList)
        {
            IList<IFixedChoiceData> filteredList = initialList;
            //if the name match to scope enum, remove or add the first line depending of the current value of the parameter
            if (fieldName.Contains("ScopeEnum"))
            {
                if (IsTypeNotUsed(parameterId)) //if it's a not used case, limit the possibilities to the first line (not used value)
                {
                    filteredList = new List<IFixedChoiceData>(); //there is at least one element in the list (not used value)
                    filteredList.Add(initialList[0]);
                }
                else
                {
                    // Copies the list first so the caller's list is left unchanged.
                    filteredList = new List<IFixedChoiceData>(initialList); //remove the not used value
                    filteredList.RemoveAt(0);
                }
            }
            return filteredList;
        }

        #endregion

        #region IDeviceParameterFilterString member

        /// <summary>
        /// Maps an index in the full scope list to the trimmed list from FilterChoiceData. A
        /// not-used type maps to 0; otherwise the removed first entry shifts the index down by one,
        /// so 3 becomes 2.
        /// </summary>
        public int FilterChoiceIndex(long parameterId, string fieldName, int index)
        {
            int filteredIndex = index;
            if (fieldName.Equals("ScopeEnum"))
            {
                if (IsTypeNotUsed(parameterId))
                {
                    filteredIndex = 0;
                }
                else
                {
                    filteredIndex = index - 1;
                }
            }

            return filteredIndex;
        }

        /// <summary>
        /// Appends the allowed range to the label of a min/max field. For example, type "INT" with
        /// ComputeMinimum "-100" and stored MaxValue "200" gives "INT (-100...200)". MinValue shows
        /// its computed floor and the stored maximum, and MaxValue shows the stored minimum and its
        /// computed ceiling, matching the limits CheckRules enforces.
        /// </summary>
        public string FilterTypeString(Int64 parameterId, string fieldName, string type)
        {
            switch (fieldName)
            {
                case "MinValue":
                    {
                        IConnector currentConnector = _connectorEditorFrame.GetConnector(_connectorId, false);
                        IParameter parameter = currentConnector.HostParameterSet.GetParameter(parameterId);
                        return string.Format("{0} ({1}...{2})", type, ComputeMinimum(parameterId), parameter.SubElements["MaxValue"].Value);
                    }
                case "MaxValue":
                    {
                        IConnector currentConnector = _connectorEditorFrame.GetConnector(_connectorId, false);
                        IParameter parameter = currentConnector.HostParameterSet.GetParameter(parameterId);
                        return string.Format("{0} ({1}...{2})", type, parameter.SubElements["MinValue"].Value, ComputeMaximum(parameterId));
                    }
            }
            return type;
        }
        #endregion
    }
}
