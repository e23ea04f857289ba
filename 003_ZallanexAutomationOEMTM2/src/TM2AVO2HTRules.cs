using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;
using System;
using System.Collections.Generic;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.TM2
{
    [TypeGuid("{D9CB8B2C-BB99-4d72-924C-728D75148CB6}")]
    class TM2AVO2HTRules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterFiltering
    {
        public event ParameterModified parameterModified;

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }

        public bool CheckRules(long id, string fieldName, Object value)
        {
            Range32CellTreeTableViewCellData val = value as Range32CellTreeTableViewCellData;

            switch (fieldName)
            {
                case "minValue":
                    if (val == null)
                    {
                        return false;
                    }
                    // The stored maximum is read from the unmodified connector, so the new minimum
                    // is checked against the saved max.
                    long max = GetMaximumParameter(id);
                    // Text that is not an integer is rejected.
                    if (!long.TryParse(val.Value, out long minValue))
                    {
                        return false;
                    }
                    if (minValue < long.Parse(TM2AVO2HTConstants.Min_minus32768))
                    {
						// Value below -32768 is not supported
                        return false;
                    }
                    else
                    {
						// Minimum must be smaller than max value
                        return minValue <= max;
                    }
                case "maxValue":
                    if (val == null)
                    {
                        return false;
                    }
                    long min = GetMinimumParameter(id);
                    if (!long.TryParse(val.Value, out long maxValue))
                    {
                        return false;
                    }
					// Check if value is bigger than 32767 or smaller than the minimum.
                    return maxValue <= long.Parse(TM2AVO2HTConstants.Max_32767) && maxValue >= min;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Scope is locked while the type is "not used"; min/max are editable only for a customized
        /// scope on a used channel.
        /// </summary>
        public bool IsEnabled(long parameterId, string fieldName)
        {
            switch (fieldName)
            {                
                case "scope_enum":
                    return !IsTypeNotUsed(parameterId);
                case "minValue":
                case "maxValue":
                    return IsScopeCustomized(parameterId) && !IsTypeNotUsed(parameterId);                
                default:
                    return true;
            }
        }

        public void SaveValue(long parameterId, string fieldName, Object value)
        {
            IConnector conn = _connectorEditorFrame.GetConnector(_connectorId, true);
            IParameter param = conn.HostParameterSet.GetParameter(parameterId);

            switch (fieldName)
            {
                case "type_enum":
					IFixedChoiceData val = value as IFixedChoiceData;
					if (val == null)
					{
						return;
					}
					// Re-selecting the same type returns early so the scope and the min/max range
					// are not reset for no change.
					if (param.SubElements[fieldName].Value == val.Value)
					{
						return;
					}
                    param.SubElements[fieldName].Value = val.Value;
                    // IsTypeNotUsed reads the type just stored above, so that write must come
                    // first.
                    if (IsTypeNotUsed(parameterId))
                    {
                        // A channel that is not used is forced to the "not used" scope and its
                        // range goes back to the defaults.
                        ChangeValue(param, "scope_enum", TM2AVO2HTConstants.ScopeNotUsedValue);
						ChangeValue(param, "minValue", param.SubElements["minValue"].DefaultValue);
						ChangeValue(param, "maxValue", param.SubElements["maxValue"].DefaultValue);
                    }
                    else
                    {
                        // Any other type resets the scope to normal and its range to the defaults.
                        ChangeValue(param, "scope_enum", TM2AVO2HTConstants.ScopeNormalValue);                    
						ChangeValue(param, "minValue", param.SubElements["minValue"].DefaultValue);
						ChangeValue(param, "maxValue", param.SubElements["maxValue"].DefaultValue);
                    }
                    return;
                case "scope_enum":
					IFixedChoiceData scopeVal = value as IFixedChoiceData;
					if (scopeVal == null)
					{
						return;
					}
					param.SubElements[fieldName].Value = scopeVal.Value;
                    // Checks the scope just written; customized opens the full -32768..32767
                    // range, any other scope restores the defaults.
                    if (IsScopeCustomized(parameterId))
                    {
                        ChangeValue(param, "minValue", TM2AVO2HTConstants.Min_minus32768);
                        ChangeValue(param, "maxValue", TM2AVO2HTConstants.Max_32767);
                    }
                    else
                    {
						ChangeValue(param, "minValue", param.SubElements["minValue"].DefaultValue);
						ChangeValue(param, "maxValue", param.SubElements["maxValue"].DefaultValue);
                    }
                    return;
                default:
                    // For values and enable parameter
                    param.SubElements[fieldName].Value = value.ToString();
                    return;
            }
        }


        /// <summary>
        /// Only a changed value raises parameterModified, except scope, which always raises it so
        /// the editor refreshes min/max display. Throws if no handler is attached.
        /// </summary>
        private void ChangeValue(IParameter param, string fieldName, string value)
        {
            // Change value, If the value is different or fieldname is "scope_enum"
			// This is to ensure that the display of the min/max values are correct after
			//    changes in other parameters
            if (!param.SubElements[fieldName].Value.Equals(value) || fieldName == "scope_enum")
            {
				param.SubElements[fieldName].Value = value;
                parameterModified.Invoke(param,fieldName);
                //Update editor
            }
        }

        private long GetMaximumParameter(long id)
        {
            IConnector conn = _connectorEditorFrame.GetConnector(_connectorId, false);
            IParameter param = conn.HostParameterSet.GetParameter(id);
            return long.Parse(param.SubElements["maxValue"].Value);
        }

        private long GetMinimumParameter(long id)
        {
            IConnector conn = _connectorEditorFrame.GetConnector(_connectorId, false);
            IParameter param = conn.HostParameterSet.GetParameter(id);
            return long.Parse(param.SubElements["minValue"].Value);
        }

        /// <summary>
        /// Expects the parameter to exist with a "scope_enum" sub-element; a missing one throws
        /// here.
        /// </summary>
        private bool IsScopeCustomized(long id)
        {
            IConnector conn = _connectorEditorFrame.GetConnector(_connectorId, false);
            IParameter param = conn.HostParameterSet.GetParameter(id);
			return param.SubElements["scope_enum"].Value.Equals(TM2AVO2HTConstants.ScopeCustomizedValue);
        }

        private bool IsTypeNotUsed(long id)
        {
            IConnector conn = _connectorEditorFrame.GetConnector(_connectorId, false);
            IParameter param = conn.HostParameterSet.GetParameter(id);
			return param.SubElements["type_enum"].Value.Equals(TM2AVO2HTConstants.TypeNotUsedValue);
        }

        #region IDeviceParameterFiltering Members

        /// <summary>
        /// Filters the choice data.
        /// </summary>
        /// <param name="parameterId">The parameter id.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="initialList">The initial list.</param>
        /// <returns>Only the "not used" choice if the type is set to Not used, else the initial list without it</returns>
        public IList<IFixedChoiceData> FilterChoiceData(long parameterId, string fieldName, IList<IFixedChoiceData> initialList)
        {
            IList<IFixedChoiceData> result = initialList;
            // Assumes the "not used" scope is the last entry of the list; an empty list would
            // throw.
            if (fieldName.Equals("scope_enum"))
            {
                if (IsTypeNotUsed(parameterId))
                {
                    // A channel that is not used offers only the "not used" scope.
                    result = new List<IFixedChoiceData>();
                    // As we can't remove it, then the last element is the "not used"
                    result.Add(initialList[initialList.Count - 1]);
                }
                else
                {
                    // The list is copied before removal so the caller's initialList stays
                    // unchanged.
                    result = new List<IFixedChoiceData>(initialList);
                    result.RemoveAt(initialList.Count - 1);
                }
            }
            return result;
        }

        /// <summary>
        /// Filters the index of the choice.
        /// </summary>
        /// <param name="parameterId">The parameter id.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="index">The index.</param>
        /// <returns>0 if the parameter is temperature and it is type "not used" 
        /// else returns the same index</returns>
        public int FilterChoiceIndex(long parameterId, string fieldName, int index)
        {
            int result = index;
            // With the list cut to a single entry, index 0 is the only valid choice.
            if (fieldName.Equals("scope_enum") && IsTypeNotUsed(parameterId))
            {
                result = 0;
            }
            return result;
        }

        #endregion

        private IConnectorEditorFrame _connectorEditorFrame;
        private int _connectorId = -1;
    }
}
