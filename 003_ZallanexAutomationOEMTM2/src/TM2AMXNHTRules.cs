using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;
using System;
using System.Collections.Generic;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.TM2
{
	[TypeGuid("{16E24B25-30F9-44ff-AFDB-167679C7246D}")]
    class TM2AMXNHTRules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterFiltering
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
					long max = GetMaximumParameter(id);
					if (!long.TryParse(val.Value, out long minValue))
					{
						return false;
					}
					if (minValue < long.Parse(TM2AMXNHTConstants.Min_minus32768))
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
					return maxValue <= long.Parse(TM2AMXNHTConstants.Max_32767) && maxValue >= min;
				default:
					return true;
			}
		}

		public bool IsEnabled(long parameterId, string fieldName)
		{
			// Both states are read before the switch, so every call does two parameter lookups
			// whatever the field.
			bool notUsedParameter = IsTypeNotUsed(parameterId);
			bool scopeCustomized = IsScopeCustomized(parameterId);
			switch (fieldName)
			{
				case "scope_enum":
					return !notUsedParameter;
				case "minValue":
				case "maxValue":
					return scopeCustomized && !notUsedParameter;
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
					// Unlike scope changes, the same type is written again without any check, so
					// re-selecting it still resets scope and range below.
					param.SubElements[fieldName].Value = val.Value;
					if (IsTypeNotUsed(parameterId))
					{
						ChangeValue(param, "scope_enum", TM2AMXNHTConstants.ScopeNotUsedValue);
					}
					else
					{
						// A used type goes back to the normal scope, so min/max are disabled until
						// the scope is customized.
						ChangeValue(param, "scope_enum", TM2AMXNHTConstants.ScopeNormalValue);
					}
					// Min/max return to their defaults for every type change, used or not.
					ChangeValue(param, "minValue", param.SubElements["minValue"].DefaultValue);
					ChangeValue(param, "maxValue", param.SubElements["maxValue"].DefaultValue);
					return;
				case "scope_enum":
					IFixedChoiceData scopeVal = value as IFixedChoiceData;
					if (scopeVal == null)
					{
						return;
					}
					param.SubElements[fieldName].Value = scopeVal.Value;
					if (IsScopeCustomized(parameterId))
					{
						// A customized scope starts from the widest allowed range, -32768..32767.
						ChangeValue(param, "minValue", TM2AMXNHTConstants.Min_minus32768);
						ChangeValue(param, "maxValue", TM2AMXNHTConstants.Max_32767);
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


		private void ChangeValue(IParameter param, string fieldName, string value)
		{
			// Change value, If the value is different or fieldname is "scope_enum"
			// This is to ensure that the display of the min/max values are correct after
			//    changes in other parameters
			if (!param.SubElements[fieldName].Value.Equals(value) || fieldName == "scope_enum")
			{
				param.SubElements[fieldName].Value = value;
				parameterModified.Invoke(param,fieldName);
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

		private bool IsScopeCustomized(long id)
		{
			IConnector conn = _connectorEditorFrame.GetConnector(_connectorId, false);
			IParameter param = conn.HostParameterSet.GetParameter(id);

			// A missing parameter or one without sub-elements counts as not customized instead of
			// throwing.
			return param != null && param.HasSubElements && param.SubElements["scope_enum"].Value.Equals(TM2AMXNHTConstants.ScopeCustomizedValue);
		}

		private bool IsTypeNotUsed(long id)
		{
			IConnector conn = _connectorEditorFrame.GetConnector(_connectorId, false);
			IParameter param = conn.HostParameterSet.GetParameter(id);
			// A missing parameter counts as used, so its scope choices lose the last entry.
			return param != null && param.HasSubElements && param.SubElements["type_enum"].Value.Equals(TM2AMXNHTConstants.TypeNotUsedValue);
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
			// The last choice is taken to be "not used"; an empty list would throw.
			if (fieldName.Equals("scope_enum"))
			{
				if (IsTypeNotUsed(parameterId))
				{
						result = new List<IFixedChoiceData>();
						// As we can't remove it, then the last element is the "not used"
						result.Add(initialList[initialList.Count - 1]);
				}
				else
				{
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
			// With only one choice left the selection index must be 0.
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
