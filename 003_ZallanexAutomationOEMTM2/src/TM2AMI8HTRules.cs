/*
 * Applies editor rules to one connector's channel parameters. It validates typed minValue/maxValue
 * bounds, decides which sub-fields are editable, and writes edits back into the connector's host
 * parameter set. Initialize must run first to bind the frame and connector id. After that,
 * SaveValue and the private getters look up the parameter again by id on every call. The
 * "scope_enum" sub-element controls the rest: only a customized scope unlocks the bounds, and
 * changing scope or the "Type_0_10V" field resets them. Resets go through ChangeValue, which
 * raises parameterModified so the editor can refresh the affected cells.
 */
using System;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;
namespace Zallanex.Automation.OEM.TM2
{
    [TypeGuid("{C604A274-B47C-4dff-9F26-7D593C883498}")]

    internal class TM2AMI8HTRules : IExpansionParameterRules
    {
        #region IBaseDeviceParameterRules implementation
        private IConnectorEditorFrame _connectorEditorFrame;
        /// <summary>
        /// Stays -1 until Initialize stores the real id. Every parameter lookup in this class
        /// depends on Initialize having been called.
        /// </summary>
        private int _connectorId = -1;
        public event ParameterModified parameterModified;
        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }
        /// <summary>
        /// Returns false to reject an edit. Only minValue and maxValue are checked; any other field
        /// name is accepted unconditionally.
        /// </summary>
        public bool CheckRules(Int64 id, string fieldName, object value)
        {
            //checks the minimum/maximum values in customized scope
            if (fieldName == "minValue")
            {
                Range32CellTreeTableViewCellData treeViewCellData = value as Range32CellTreeTableViewCellData;
                if (treeViewCellData == null)
                    return false;

                // The ceiling for a new minimum is the maximum already stored, so a minimum can
                // never be saved above the maximum. For example, with maxValue "100", a typed
                // "150" is rejected and "100" passes.
                long maximum = GetMaximumParameter(id);

                // Empty or non-numeric text is rejected like any other value out of range.
                if (!long.TryParse(treeViewCellData.Value, out long convertedValue))
                    return false;

                if ((convertedValue < long.Parse(TM2AMI8HTConstants.Min_minus32768)) || (convertedValue > maximum))
                    return false;
            }
            else if (fieldName == "maxValue")
            {
                Range32CellTreeTableViewCellData treeViewCellData = value as Range32CellTreeTableViewCellData;
                if (treeViewCellData == null)
                    return false;

                // Mirror of the minValue branch: the stored minimum is the floor and the constant
                // Max_32767 is the ceiling.
                long minimum = GetMinimumParameter(id);

                if (!long.TryParse(treeViewCellData.Value, out long convertedValue))
                    return false;

                if ((convertedValue > long.Parse(TM2AMI8HTConstants.Max_32767)) || (convertedValue < minimum))
                    return false;
            }

            return true;
        }

        //Called by the editor to ask if the current Element shouldn't be modified
        public bool IsEnabled(Int64 parameterId, string fieldName)
        {
            // An empty field name or a parameter id of -1 skips the checks and leaves the field
            // enabled.
            if (fieldName.Length > 0 && parameterId != -1)
            {
                switch (fieldName)
                {
                    case "minValue":
                    case "maxValue":
                        // Both bounds are editable only while the stored scope equals the
                        // customized scope value.
                        return IsScopeCustomized(parameterId);
                }
            }
            return true;
        }
        public void SaveValue(Int64 parameterId, string fieldName, object value)
        {

            IConnector currentConnector = _connectorEditorFrame.GetConnector(_connectorId, true);
            IParameter parameter = currentConnector.HostParameterSet.GetParameter(parameterId);

            // The type parameter keeps its choice in the parameter's own Value rather than in a
            // sub-element.
            if (parameterId == TM2AMI8HTConstants.TypeId)
            {
                IFixedChoiceData choiceData = value as IFixedChoiceData;
                if (choiceData != null)
                {
                    parameter.Value = choiceData.Value;
                }
            }
            else
            {

                switch (fieldName)
                {
                    case "Type_0_10V":
                        {
                            IFixedChoiceData choiceData = value as IFixedChoiceData;
                            if (choiceData != null)
                            {
                                parameter.Value = choiceData.Value;

                                //Get the parameter set to modify some parameter in this set depending of the new value
                                IParameterSet parameterSet = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet;

                                //Get the parameter for the current channel
                                foreach (IParameter2 childParameter in parameterSet)
                                {
                                    // A parameter with neither a channel type nor a diag type
                                    // counts as a voltage channel. Each such parameter that has
                                    // sub-elements gets its scope, minimum and maximum restored to
                                    // their declared defaults.
                                    bool isVoltage = ((childParameter.ChannelType == ChannelType.None) && (childParameter.DiagType == DiagType.None));
                                    if (isVoltage)
                                    {
                                        if (childParameter.HasSubElements) // the minimum of the voltage parameter need to be reinitialize to default
                                        {
                                            ChangeValue(childParameter, "scope_enum", childParameter.SubElements["scope_enum"].DefaultValue);
                                            ChangeValue(childParameter, "minValue", childParameter.SubElements["minValue"].DefaultValue);
                                            ChangeValue(childParameter, "maxValue", childParameter.SubElements["maxValue"].DefaultValue);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case "scope_enum":
                        {
                            IFixedChoiceData choiceData = value as IFixedChoiceData;
                            if (choiceData != null)
                            {
                                parameter.SubElements[fieldName].Value = choiceData.Value;
                                // The new scope is stored first because IsScopeCustomized re-reads
                                // it from the parameter. A customized scope opens the bounds to
                                // the full constant range; any other scope restores the declared
                                // defaults.
                                if (IsScopeCustomized(parameterId)) //the min and max value need to be reinitialize in case of layout scope enum
                                {
                                    ChangeValue(parameter, "minValue", TM2AMI8HTConstants.Min_minus32768);
                                    ChangeValue(parameter, "maxValue", TM2AMI8HTConstants.Max_32767);
                                }
                                else //the min and max value need to be reinitialize to default values
                                {
                                    ChangeValue(parameter, "minValue", parameter.SubElements["minValue"].DefaultValue);
                                    ChangeValue(parameter, "maxValue", parameter.SubElements["maxValue"].DefaultValue);
                                }
                            }
                        }
                        break;
                    default:
                        // Any other field is stored as the value's ToString() text, without
                        // raising parameterModified.
                        parameter.SubElements[fieldName].Value = value.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the field and raises parameterModified only when the stored text differs, so a
        /// reset to the current value sends no event.
        /// </summary>
        private void ChangeValue(IParameter param, string fieldName, string value)
        {
            if (!param.SubElements[fieldName].Value.Equals(value))
            {
                param.SubElements[fieldName].Value = value;
                parameterModified(param, fieldName);

            }
        }

        #endregion
        #region Private methods
        /// <summary>
        /// Parses the stored bound with long.Parse, which throws if the text is not an integer.
        /// </summary>
        private long GetMaximumParameter(long id)
        {
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return (long.Parse(parameter.SubElements["maxValue"].Value));
        }

        private long GetMinimumParameter(long id)
        {
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return (long.Parse(parameter.SubElements["minValue"].Value));
        }

        private bool IsScopeCustomized(long id)
        {
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            return (parameter.SubElements["scope_enum"].Value.Equals(TM2AMI8HTConstants.ScopeCustomizedValue));
        }
        #endregion
    }
}
