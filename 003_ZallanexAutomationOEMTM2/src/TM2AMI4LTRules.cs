/*
 * Enforces the editing rules for one module's channel parameters in a device editor. It validates
 * minimum, maximum and lower and upper limit entries, decides which fields can be edited, passes
 * dependent changes on when a field is saved, and narrows choice lists and their indices according
 * to a common mode parameter. Initialize must run first, because every other method reaches the
 * connector through the stored frame and connector id. The class keeps no channel state of its
 * own: each helper fetches the parameter again and reads a sub-element's Value or DefaultValue as
 * text. SaveValue writes through ChangeValue and raises parameterModified, which is invoked
 * without a null check, so a handler must be attached before saving.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;
using _3S.ElreVia.Controls.Controls;

namespace Zallanex.Automation.OEM.TM2
{
  /// <summary>
  /// The class implements the rule, filtering and filter-string interfaces that the editor calls.
  /// All of them read and write the same connector's host parameter set.
  /// </summary>
  [TypeGuid("{9B14A790-1189-40bc-9B2B-E270239E5B84}")]
  class TM2AMI4LTRules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterFiltering, IDeviceParameterFilterStrings
  {
    /// <summary> the connectorEditorFrame where the device editor is</summary>
    private IConnectorEditorFrame _connectorEditorFrame;

    /// <summary> the id of the connector</summary>
    private Int32 _connectorId = -1;


    /// <summary>(non-Javadoc)
    /// @see IBaseDeviceParameterRules#Initialize(device).</summary>
    /// <param name="connectorEditorFrame">connectorEditorFrame.</param>
    public void Initialize(IConnectorEditorFrame connectorEditorFrame, Int32 connectorId)
    {
      // Only the frame and id are kept. Until this runs, the frame is null and the id is -1, so
      // every other member depends on this call.
      this._connectorEditorFrame = connectorEditorFrame;
      this._connectorId = connectorId;
    }

    /// <summary>(non-Javadoc)
    /// @see IBaseDeviceParameterRules#CheckRules(id, fieldName, value).</summary>
    /// <param name="id">the parameterset id.</param>
    /// <param name="fieldName">the fileldName.</param>
    /// <param name="value">the value.</param>
    /// <returns>true if ok, false otherwise.</returns>
    public Boolean CheckRules(Int64 id, String fieldName, Object value)
    {
      // Fields not listed here always pass. Each listed field is compared against the partner
      // value currently stored in the parameter set, not against other pending edits. Min and max
      // accept equality with each other, but the two limits must stay strictly ordered.
      switch (fieldName)
      {
        // Min must lie in -32768..current max, and equality with max is accepted. Example: with
        // max 500, 500 passes and 501 fails. The value must be a Range32CellTreeTableViewCellData
        // holding integer text; other text is rejected.
        case TM2AMI4LTConstants.MinValue:

          Range32CellTreeTableViewCellData valueMin = value as Range32CellTreeTableViewCellData;
          Int64 maxValue = GetMaximumParameter(id);
          if (!Int64.TryParse(valueMin.Value, out Int64 parsedMin)) return false;

          if (parsedMin < Int64.Parse(TM2AMI4LTConstants.Min_minus32768)) return false;

          if (parsedMin > maxValue) return false;

          break;

        // This mirrors the min check: the value must be at most 32767 and at least the stored min.
        // For example, with a min of -10, -10 passes and -11 fails.
        case TM2AMI4LTConstants.MaxValue:

          Range32CellTreeTableViewCellData valueMax = value as Range32CellTreeTableViewCellData;
          Int64 minValue = GetMinimumParameter(id);
          if (!Int64.TryParse(valueMax.Value, out Int64 parsedMax)) return false;

          if (parsedMax > Int64.Parse(TM2AMI4LTConstants.Max_32767)) return false;

          if (parsedMax < minValue) return false;

          break;

        // The lower limit must be at least -32768 and strictly below the stored upper limit. For
        // example, with an upper limit of 1000, 999 passes and 1000 fails.
        case TM2AMI4LTConstants.LowerLimitValue:
          Range32CellTreeTableViewCellData valueLower = value as Range32CellTreeTableViewCellData;
          Int64 upperLimiteValue = GetUpperLimitParameter(id);
          if (!Int64.TryParse(valueLower.Value, out Int64 parsedLower)) return false;

          if (parsedLower < Int64.Parse(TM2AMI4LTConstants.Min_minus32768)) return false;

          if (parsedLower >= upperLimiteValue) return false;

          break;

        // The upper limit must be at most 32767 and strictly above the stored lower limit. For
        // example, with a lower limit of 20, 21 passes and 20 fails.
        case TM2AMI4LTConstants.UpperLimitValue:
          Range32CellTreeTableViewCellData valueUpper = value as Range32CellTreeTableViewCellData;
          Int64 lowerLimiteValue = GetLowerLimitParameter(id);
          if (!Int64.TryParse(valueUpper.Value, out Int64 parsedUpper)) return false;

          if (parsedUpper > Int64.Parse(TM2AMI4LTConstants.Max_32767)) return false;

          if (parsedUpper <= lowerLimiteValue) return false;

          break;
      }

      return true;

    }

 
   
    #region IExpansionParameterRules Members

    /// <summary>Occured when the value of parameter is modified.</summary>
    public event ParameterModified parameterModified;

    /// <summary>(non-Javadoc)
    /// @see IBaseDeviceParameterRules#IsEnabled(parameterId, fieldName).</summary>
    /// <param name="parameterId">the id of parameter (-1 for base device editor).</param>
    /// <param name="fieldName">the fileldName of parameter(base device editor only).</param>
    /// <returns>Return true if the parameter/field is enabled, false otherwise.</returns>
    public Boolean IsEnabled(Int64 parameterId, string fieldName)
    {
      // A parameterId of -1 or an empty field name skips all checks and returns true. Field names
      // not listed below are also enabled.
      if (fieldName.Length > 0 && parameterId != -1)
      {
        switch (fieldName)
        {
          // Scope can be edited only while the channel's type is not the not-used value.
          case TM2AMI4LTConstants.ScopeEnum:
            return !IsTypeNotUsed(parameterId);
          case TM2AMI4LTConstants.MinValue:
          case TM2AMI4LTConstants.MaxValue:
            // Min and max need both conditions: a type in use and a scope equal to the customized
            // value.
            if (!IsTypeNotUsed(parameterId))
              return IsScopeCustomized(parameterId);
            else
              return false;
          case TM2AMI4LTConstants.LowerLimitValue:
          case TM2AMI4LTConstants.UpperLimitValue:
            // Limits depend on the common mode being temperature, and then on the channel scope
            // being resistance, Celsius or Fahrenheit.
            if (IsModeTemperature())
            {
              return IsLimitEnabled(parameterId);
            }
            else
            {
              return false;
            }
        }
      }

      return true;
    }

    /// <summary>(non-Javadoc)
    /// @see IBaseDeviceParameterRules#SaveValue(parameterId, fieldName, value).</summary>
    /// <param name="parameterId">the id of parameter (-1 for base device editor).</param>
    /// <param name="fieldName">the fileldName of parameter (base device editor only).</param>
    /// <param name="value">the value.</param>
    public void SaveValue(Int64 parameterId, string fieldName, Object value)
    {
      // The parameter being saved is resolved once here and reused by every branch below.
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, true);
      IParameter param = _connector.HostParameterSet.GetParameter(parameterId); 
      

      #region All channels modifications
      ///invoke on the mode Common to all channels has been changed
      ///Change value of each inputs
      if (parameterId == TM2AMI4LTConstants.Mode_ParameterId)
      {
        // A change to the common mode parameter writes the new choice and then resets every input
        // channel. This block runs before the field switch below and does not return, so the
        // switch still sees the same call.
        IFixedChoiceData parameterValue = value as IFixedChoiceData;
        if (parameterValue != null)
        {
          param.Value = parameterValue.Value;

          //change also values in others inputs
          IParameterSet paramSet = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet;
          // Only parameters with no channel type, no diag type and with sub-elements are treated
          // as inputs to reset.
          foreach (IParameter2 it in paramSet)
          {
            if (it.ChannelType == ChannelType.None && it.DiagType == DiagType.None && it.HasSubElements)
            {
              // Type, scope, min and max are reset to their defaults in this order. Because
              // ChangeValue always writes type and scope, those two raise the event even when they
              // are unchanged.
              ChangeValue(it, TM2AMI4LTConstants.TypeEnum, it.SubElements[TM2AMI4LTConstants.TypeEnum].DefaultValue);
              ChangeValue(it, TM2AMI4LTConstants.ScopeEnum, it.SubElements[TM2AMI4LTConstants.ScopeEnum].DefaultValue);
              ChangeValue(it, TM2AMI4LTConstants.MinValue, it.SubElements[TM2AMI4LTConstants.MinValue].DefaultValue);
              ChangeValue(it, TM2AMI4LTConstants.MaxValue, it.SubElements[TM2AMI4LTConstants.MaxValue].DefaultValue);

              // In temperature mode the limits come from the type and scope table. Those lookups
              // read the type and scope just reset above, so they use the default type and scope.
              if (parameterValue.Value == TM2AMI4LTConstants.ModeTemperature)
              {
                ChangeValue(it, TM2AMI4LTConstants.LowerLimitValue, ComputeLowerLimit(it.Id));
                ChangeValue(it, TM2AMI4LTConstants.UpperLimitValue, ComputeUpperLimit(it.Id));
              }
              else
              {
                ChangeValue(it, TM2AMI4LTConstants.LowerLimitValue, it.SubElements[TM2AMI4LTConstants.LowerLimitValue].DefaultValue);
                ChangeValue(it, TM2AMI4LTConstants.UpperLimitValue, it.SubElements[TM2AMI4LTConstants.UpperLimitValue].DefaultValue);
              }
              // Both limit events are raised explicitly, so listeners see the limit fields again
              // even when ChangeValue found them equal and raised nothing.
              parameterModified.Invoke(it, TM2AMI4LTConstants.LowerLimitValue);
              parameterModified.Invoke(it, TM2AMI4LTConstants.UpperLimitValue);
            }
          }
        }
      }
      #endregion


      // Every listed case returns. Any other non-empty field name falls through to the plain text
      // store at the end.
      switch (fieldName)
      {
        case TM2AMI4LTConstants.TypeEnum:

          // A value that is not IFixedChoiceData is ignored and nothing is stored.
          IFixedChoiceData typeEnumValue = value as IFixedChoiceData;
          if (typeEnumValue != null)
          {
            param.SubElements[fieldName].Value = typeEnumValue.Value;

            // A type of not-used forces scope to the not-used scope value and puts min and max
            // back to their defaults. Events for both bounds are raised after the writes.
            if (IsTypeNotUsed(parameterId))
            {
              ChangeValue(param, TM2AMI4LTConstants.ScopeEnum, TM2AMI4LTConstants.ScopeNotUsedValue);
              ChangeValue(param, TM2AMI4LTConstants.MinValue, param.SubElements[TM2AMI4LTConstants.MinValue].DefaultValue);
              ChangeValue(param, TM2AMI4LTConstants.MaxValue, param.SubElements[TM2AMI4LTConstants.MaxValue].DefaultValue);

              parameterModified.Invoke(param, TM2AMI4LTConstants.MaxValue);
              parameterModified.Invoke(param, TM2AMI4LTConstants.MinValue);
              return;
            }

            // Any type in use resets scope to the normal value. Min, max and the limits are left
            // as they are on this path.
            ChangeValue(param, TM2AMI4LTConstants.ScopeEnum, TM2AMI4LTConstants.ScopeNormalValue);
            return;
          }

          return;
        case TM2AMI4LTConstants.ScopeEnum:
          IFixedChoiceData scopeEnumValue = value as IFixedChoiceData;
          if (scopeEnumValue != null)
          {
            // After the scope is stored, min and max are recomputed. A customized scope with a
            // type in use gives -32768 and 32767; any other combination gives the sub-element
            // defaults.
            param.SubElements[fieldName].Value = scopeEnumValue.Value;

            ChangeValue(param, TM2AMI4LTConstants.MinValue, ComputeMinimum(parameterId));
            ChangeValue(param, TM2AMI4LTConstants.MaxValue, ComputeMaximum(parameterId));
            
            parameterModified.Invoke(param, TM2AMI4LTConstants.MaxValue);
            parameterModified.Invoke(param, TM2AMI4LTConstants.MinValue);
            
            // The limits are recomputed from the table only in temperature mode; otherwise they
            // return to their defaults. In both cases events for both limits follow.
            if (IsModeTemperature())
            {
              ChangeValue(param, TM2AMI4LTConstants.LowerLimitValue, ComputeLowerLimit(parameterId));
              ChangeValue(param, TM2AMI4LTConstants.UpperLimitValue, ComputeUpperLimit(parameterId));
            }
            else
            {
              ChangeValue(param, TM2AMI4LTConstants.LowerLimitValue, param.SubElements[TM2AMI4LTConstants.LowerLimitValue].DefaultValue);
              ChangeValue(param, TM2AMI4LTConstants.UpperLimitValue, param.SubElements[TM2AMI4LTConstants.UpperLimitValue].DefaultValue);
            }
            parameterModified.Invoke(param, TM2AMI4LTConstants.LowerLimitValue);
            parameterModified.Invoke(param, TM2AMI4LTConstants.UpperLimitValue);

            return;
          }
          return;
        // Storing one bound raises the event for its partner, because the range that
        // FilterTypeString shows for the partner and the check in CheckRules both read this value.
        case TM2AMI4LTConstants.MinValue:
          param.SubElements[fieldName].Value = value.ToString();
          parameterModified.Invoke(param, TM2AMI4LTConstants.MaxValue);
          return;
        case TM2AMI4LTConstants.MaxValue:
          param.SubElements[fieldName].Value = value.ToString();
          parameterModified.Invoke(param, TM2AMI4LTConstants.MinValue);
          return;
        case TM2AMI4LTConstants.LowerLimitValue:
          param.SubElements[fieldName].Value = value.ToString();
          parameterModified.Invoke(param, TM2AMI4LTConstants.UpperLimitValue);
          return;
        case TM2AMI4LTConstants.UpperLimitValue:
          param.SubElements[fieldName].Value = value.ToString();
          parameterModified.Invoke(param, TM2AMI4LTConstants.LowerLimitValue);
          return;
      }

      // Fields outside the switch are stored as text. An empty field name stores nothing here.
      if (fieldName.Length > 0)
      {
        param.SubElements[fieldName].Value = value.ToString();
      }
    }

    #region Helper
    ///<summary>
    /// Change value if it is different from the existing one.
    ///</summary>
    ///<param name="param">the parameter</param>
    ///<param name="fieldName">the TM2 parameter name</param>
    private void ChangeValue(IParameter param, String fieldName, String value)
    {
      // The value is written and the event raised only when the new text differs by ordinal
      // Equals, so "05" and "5" count as different. Scope and type are always written and
      // notified. For example, setting min to "0" when it is already "0" does nothing, while
      // setting scope to an equal value still raises the event.
      if (!param.SubElements[fieldName].Value.Equals(value) || fieldName == TM2AMI4LTConstants.ScopeEnum || fieldName == TM2AMI4LTConstants.TypeEnum)
      {
        param.SubElements[fieldName].Value = value;
        parameterModified.Invoke(param, fieldName);
      }
    }


    /// <summary>
    /// A customized scope with a type in use yields 32767; otherwise the field's default is
    /// returned. The result serves both for resetting on a scope change and as the upper end of the
    /// range text.
    /// </summary>
    private String ComputeMaximum(Int64 id)
    {
      if (!IsTypeNotUsed(id) && IsScopeCustomized(id))
      {
        return TM2AMI4LTConstants.Max_32767;
      }

      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return param.SubElements[TM2AMI4LTConstants.MaxValue].DefaultValue;
    }
    /// <summary>
    /// This mirrors ComputeMaximum: it yields -32768 for a customized scope with a type in use, and
    /// the min default otherwise.
    /// </summary>
    private String ComputeMinimum(Int64 id)
    {
      if (!IsTypeNotUsed(id) && IsScopeCustomized(id))
      {
        return TM2AMI4LTConstants.Min_minus32768;
      }

      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return param.SubElements[TM2AMI4LTConstants.MinValue].DefaultValue;
    }
    /// <summary>
    /// The method starts from the upper-limit default, which must be integer text for Int64.Parse.
    /// It maps the type to a row (0–3) and the scope to a column (0–2). For example, PT1000 with
    /// Fahrenheit selects row 1, column 2.
    /// </summary>
    private String ComputeUpperLimit(Int64 id)
    {
      Int64 result = Int64.Parse(GetUpperParameterDefault(id));

      int indexType = -1;
      String type = GetTypeParameter(id);

      switch (type)
      {
        case TM2AMI4LTConstants.TypePT100Value:
          indexType = 0;
          break;
        case TM2AMI4LTConstants.TypePT1000Value:
          indexType = 1;
          break;
        case TM2AMI4LTConstants.TypeNI100Value:
          indexType = 2;
          break;
        case TM2AMI4LTConstants.TypeNI1000Value:
          indexType = 3;
          break;
      }

      int indexScope = -1;
      String scope = GetScopeParameter(id);

      switch (scope)
      {
        case TM2AMI4LTConstants.ScopeResistanceValue:
          indexScope = 0;
          break;
        case TM2AMI4LTConstants.ScopeCelsiusValue:
          indexScope = 1;
          break;
        case TM2AMI4LTConstants.ScopeFahrenheitValue:
          indexScope = 2;
          break;
      }
      // The table replaces the default only when both the type and the scope matched. Any other
      // type or scope, such as customized, keeps the default.
      if (indexScope != -1 && indexType != -1)
      {
        result = TM2AMI4LTConstants._defaultParameters[indexType, indexScope, (int)TM2AMI4LTConstants.TableMiniMaxiEnum.Maximum];
      }

      return result.ToString();
    }
    /// <summary>
    /// This is the same mapping as ComputeUpperLimit, but it reads the Minimum slot. The row and
    /// column orders of the two methods must stay in step with the table.
    /// </summary>
    private String ComputeLowerLimit(Int64 id)
    {

      Int64 result = Int64.Parse(GetLowerParameterDefault(id));

      int indexType = -1;
      String type = GetTypeParameter(id);

      switch (type)
      {
        case TM2AMI4LTConstants.TypePT100Value:
          indexType = 0;
          break;
        case TM2AMI4LTConstants.TypePT1000Value:
          indexType = 1;
          break;
        case TM2AMI4LTConstants.TypeNI100Value:
          indexType = 2;
          break;
        case TM2AMI4LTConstants.TypeNI1000Value:
          indexType = 3;
          break;
      }

      int indexScope = -1;
      String scope = GetScopeParameter(id);

      switch (scope)
      {
        case TM2AMI4LTConstants.ScopeResistanceValue:
          indexScope = 0;
          break;
        case TM2AMI4LTConstants.ScopeCelsiusValue:
          indexScope = 1;
          break;
        case TM2AMI4LTConstants.ScopeFahrenheitValue:
          indexScope = 2;
          break;
      }
      if (indexScope != -1 && indexType != -1)
      {
        result = TM2AMI4LTConstants._defaultParameters[indexType, indexScope, (int)TM2AMI4LTConstants.TableMiniMaxiEnum.Minimum];
      }

      return result.ToString();
    }

    #region Getters
    /// <summary>
    /// Each getter resolves the connector and parameter again and reads the current stored text.
    /// Int64.Parse throws if that text is not an integer.
    /// </summary>
    private Int64 GetMaximumParameter(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return Int64.Parse(param.SubElements[TM2AMI4LTConstants.MaxValue].Value);
    }
    /// <summary>
    /// This returns the sub-element's DefaultValue, not its current Value. It is used as the
    /// fallback in ComputeUpperLimit.
    /// </summary>
    private String GetUpperParameterDefault(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return param.SubElements[TM2AMI4LTConstants.UpperLimitValue].DefaultValue;
    }
    private Int64 GetMinimumParameter(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return Int64.Parse(param.SubElements[TM2AMI4LTConstants.MinValue].Value);
    }
    private Int64 GetUpperLimitParameter(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return Int64.Parse(param.SubElements[TM2AMI4LTConstants.UpperLimitValue].Value);
    }
    private Int64 GetLowerLimitParameter(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return Int64.Parse(param.SubElements[TM2AMI4LTConstants.LowerLimitValue].Value);
    }
    private String GetLowerParameterDefault(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return param.SubElements[TM2AMI4LTConstants.LowerLimitValue].DefaultValue;
    }

    /// <summary>
    /// The comparison is an exact string comparison with the customized scope value.
    /// </summary>
    private Boolean IsScopeCustomized(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return param.SubElements[TM2AMI4LTConstants.ScopeEnum].Value.Equals(TM2AMI4LTConstants.ScopeCustomizedValue);
    }
    /// <summary>
    /// This is true only when the stored type text equals the not-used value exactly.
    /// </summary>
    private Boolean IsTypeNotUsed(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return param.SubElements[TM2AMI4LTConstants.TypeEnum].Value.Equals(TM2AMI4LTConstants.TypeNotUsedValue);
    }

    private String GetTypeParameter(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return param.SubElements[TM2AMI4LTConstants.TypeEnum].Value;
    }
    private String GetScopeParameter(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      return param.SubElements[TM2AMI4LTConstants.ScopeEnum].Value;
    }
    #endregion


    /// <summary>
    /// The mode checks read the Value of the common mode parameter itself, not a sub-element of a
    /// channel.
    /// </summary>
    private Boolean IsModeVoltage()
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter common = _connector.HostParameterSet.GetParameter(TM2AMI4LTConstants.Mode_ParameterId);
      return common.Value.Equals(TM2AMI4LTConstants.ModeVoltage);
    }

    private Boolean IsModeCurrent()
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter common = _connector.HostParameterSet.GetParameter(TM2AMI4LTConstants.Mode_ParameterId);
      return common.Value.Equals(TM2AMI4LTConstants.ModeCurrent);
    }

    private Boolean IsModeTemperature()
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter common = _connector.HostParameterSet.GetParameter(TM2AMI4LTConstants.Mode_ParameterId);
      return common.Value.Equals(TM2AMI4LTConstants.ModeTemperature);
    }

    /// <summary>
    /// The three scopes accepted here are exactly the ones that have a table column in
    /// ComputeLowerLimit and ComputeUpperLimit.
    /// </summary>
    private Boolean IsLimitEnabled(Int64 id)
    {
      IConnector _connector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
      IParameter param = _connector.HostParameterSet.GetParameter(id);
      String scopeValue = param.SubElements[TM2AMI4LTConstants.ScopeEnum].Value;
      return scopeValue.Equals(TM2AMI4LTConstants.ScopeResistanceValue)
               || scopeValue.Equals(TM2AMI4LTConstants.ScopeCelsiusValue)
                || scopeValue.Equals(TM2AMI4LTConstants.ScopeFahrenheitValue);

    }

     #endregion
    #endregion

    #region IDeviceParameterFiltering Members

    /// <summary>(non-Javadoc)
    /// @see IDeviceParameterFiltering#FilterChoiceData(parameterId, fieldName, initialList).</summary>
    /// <param name="parameterId">the id of parameter.</param>
    /// <param name="fieldName">the field name for a structure parameter.</param>
    /// <param name="initialList">the standard list of IfixedChoiceData for parameter.</param>
    /// <returns>the list which will be used for the selected parameter.</returns>
    public IList<IFixedChoiceData> FilterChoiceData(Int64 parameterId, String fieldName, IList<IFixedChoiceData> initialList)
    {
      // By default the caller's list is returned unchanged. For the type field the entries are
      // picked by fixed position: voltage keeps 0 and 1, current keeps 0 and 2, and any other mode
      // keeps 0 and 3 to 6, so that branch needs at least seven entries. FilterChoiceIndex relies
      // on these same positions.
      IList<IFixedChoiceData> result = initialList;

      if (fieldName.Equals(TM2AMI4LTConstants.TypeEnum))
      {
        if (IsModeVoltage())
        {
          result = new List<IFixedChoiceData>();
          result.Add(initialList[0]);
          result.Add(initialList[1]);
        }
        else if (IsModeCurrent())
        {
          result = new List<IFixedChoiceData>();
          result.Add(initialList[0]);
          result.Add(initialList[2]);
        }
        else
        {
          result = new List<IFixedChoiceData>();
          result.Add(initialList[0]);
          result.Add(initialList[3]);
          result.Add(initialList[4]);
          result.Add(initialList[5]);
          result.Add(initialList[6]);
        }
      }
      else
        if (fieldName.Equals(TM2AMI4LTConstants.ScopeEnum))
        {
          // Outside temperature mode only the first three scope entries are kept. Entry 0 is then
          // dropped whenever the type is in use, which is why FilterChoiceIndex decrements the
          // scope index.
          if (!IsModeTemperature())
          {
            result = new List<IFixedChoiceData>();
            result.Add(initialList[0]);
            result.Add(initialList[1]);
            result.Add(initialList[2]);
          }

          if (!IsTypeNotUsed(parameterId))
            result.RemoveAt(0);

        }

      return result;
    }

    /// <summary>(non-Javadoc)
    /// @see IDeviceParameterFiltering#FilterChoiceIndex(parameterId, fieldName, index).</summary>
    /// <param name="parameterId">the id of parameter.</param>
    /// <param name="fieldName">the field name for a structure parameter.</param>
    /// <param name="index">the index for the selected parameter (from server).</param>
    /// <returns>the index which will be used for the selected parameter.</returns>
    public Int32 FilterChoiceIndex(Int64 parameterId, String fieldName, Int32 index)
    {
      // Converts an index in the full list into a position in the list built by FilterChoiceData.
      // For type, current mode maps 2 to 1, and temperature maps n greater than 0 to n-2, so 3
      // becomes 1 and 6 becomes 4. Voltage needs no change, since it keeps entries 0 and 1. Index
      // 0 is left as it is in every mode.
      int result = index;

      if (fieldName.Equals(TM2AMI4LTConstants.TypeEnum))
      {
        if (IsModeCurrent())
        {
          if (index == 2)
          {
            result = 1;
          }
        }
        else if (IsModeTemperature())
        {
          if (index > 0)
            result = index - 2;
        }
      }

      // With a not-used type the index is forced to 0. Otherwise it drops by one to account for
      // the removed first entry, so index 2 becomes 1.
      if (fieldName.Equals(TM2AMI4LTConstants.ScopeEnum))
      {
        if (IsTypeNotUsed(parameterId))
          result = 0;
        else
          result--;
      }

      return result;
    }
    #endregion

    #region IDeviceParameterFilterStrings Members

    /// <summary>(non-Javadoc)
    /// @see IDeviceParameterFilterStrings#FilterTypeString(parameterId, fieldName, type).</summary>
    /// <param name="parameterId">the id of parameter.</param>
    /// <param name="fieldName">the field name for a structure parameter.</param>
    /// <param name="type">the type for the selected parameter (or subelement).</param>
    /// <returns>the type which will be used for the selected parameter.</returns>
    public String FilterTypeString(Int64 parameterId, String fieldName, String type)
    {

      // Appends the allowed range to the type text as "type (low...high)". Each range pairs a
      // computed bound with the partner's stored value. For example, for min with a type in use, a
      // customized scope and a stored max of "500", the text is "type (-32768...500)".
      switch (fieldName)
      {
        case TM2AMI4LTConstants.MinValue:

          IConnector currentConnector = this._connectorEditorFrame.GetConnector(this._connectorId, false);
          IParameter param = currentConnector.HostParameterSet.GetParameter(parameterId);

          return String.Format("{0} ({1}...{2})",
                                  type,
                                  ComputeMinimum(parameterId),
                                  param.SubElements[TM2AMI4LTConstants.MaxValue].Value);

        // For max, the range runs from the stored min to the computed maximum.
        case TM2AMI4LTConstants.MaxValue:
          IConnector connectorMax = this._connectorEditorFrame.GetConnector(this._connectorId, false);
          IParameter paramMax = connectorMax.HostParameterSet.GetParameter(parameterId);

          return String.Format("{0} ({1}...{2})",
                                  type,
                                  paramMax.SubElements[TM2AMI4LTConstants.MinValue].Value,
                                  ComputeMaximum(parameterId));

        // For the lower limit, the range runs from the table or default minimum to the stored
        // upper limit.
        case TM2AMI4LTConstants.LowerLimitValue:
          IConnector connectorLower = this._connectorEditorFrame.GetConnector(this._connectorId, false);
          IParameter paramLower = connectorLower.HostParameterSet.GetParameter(parameterId);

          return String.Format("{0} ({1}...{2})",
                                  type,
                                  ComputeLowerLimit(parameterId),
                                  paramLower.SubElements[TM2AMI4LTConstants.UpperLimitValue].Value);

        // For the upper limit, the range runs from the stored lower limit to the table or default
        // maximum.
        case TM2AMI4LTConstants.UpperLimitValue:
          IConnector connectorUpper = this._connectorEditorFrame.GetConnector(this._connectorId, false);
          IParameter paramUpper = connectorUpper.HostParameterSet.GetParameter(parameterId);

          return String.Format("{0} ({1}...{2})",
                                  type,
                                  paramUpper.SubElements[TM2AMI4LTConstants.LowerLimitValue].Value,
                                  ComputeUpperLimit(parameterId));
      }

      // Any other field gets its type text back unchanged.
      return type;
    }
    #endregion
  }

  /// <summary>
  /// Holds field names and choice values as strings, because the rules compare sub-element values
  /// as text, along with a default range table.
  /// </summary>
  public static class TM2AMI2LTConstants
  {
    public const String MinValue = "minValue";
    public const String MaxValue = "maxValue";
    public const String ScopeEnum = "scope_enum";
    public const String TypeEnum = "type_enum";
    public const String Delay_ParameterName = "Delay";
    public const String ScopeNormalValue = "0";
    public const String ScopeCustomizedValue = "16";
    public const String ScopeCelsiusValue = "32";
    public const String ScopeFahrenheitValue = "48";
    public const String ScopeNotUsed = "240";
    public const String TypeNotUsedValue = "15";
    public const String TypeThermocoupeKValue = "2";
    public const String TypeThermocoupeJValue = "3";
    public const String TypeThermocoupeTValue = "4";
    public const String Min_minus32768 = "-32768";
    public const String Max_32767 = "32767";

    /// <summary>
    /// The table is indexed as [row, column, TableMiniMaxiEnum]. Each row holds three {min, max}
    /// pairs, one per column in the order given by its comment. For example, [1, 1, Maximum] is
    /// 7600.
    /// </summary>
    public static Int64[, ,] _defaultParameters =
              {
                { { 0, 4095 }, { -2700, 13700}, { -4540, 24980 } },// Thermocouple K: { Normal, Celcius, Farenheit }
                { { 0, 4095 }, { -2000, 7600}, { -3280, 14000 } }, // Thermocouple J: { Normal, Celcius, Farenheit }
                { { 0, 4095 }, { -2700, 4000}, { -4540,  7520 } }  // Thermocouple T: { Normal, Celcius, Farenheit }
              };

    /// <summary>
    /// Minimum is 0 and Maximum is 1. They are cast to int to select the third index of a range
    /// table.
    /// </summary>
    public enum TableMiniMaxiEnum { Minimum, Maximum };
  }
}
