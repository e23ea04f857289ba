/*
 * Provides the encoder settings page of the soft motion device editor: it shows the connector's
 * host parameters for bit width, movement type, position period, scaling and direction, and writes
 * edits back to those parameters. ReadParams fills the controls from the parameters,
 * _ehDataChanged writes every field back on any edit and derives the tech-units ratio, and
 * SetVisibility and CheckIfInputsCorrect then hide fields that are missing or not writable and
 * mark invalid values. The _bUpdatingData flag is shared by all of these, so control events raised
 * while the page fills its own controls do not write half-loaded values back. Mapping tables and
 * the auto-map option are handled through a StaticSoftMotionEditor instance fetched by name from
 * the instance factory. Editing is disabled while the device is connected or the online control is
 * monitoring.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using _3S.ElreVia.Core.Components;
using static _3S.ElreVia.Core.SystemInstances;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.DeviceEditor;
using Microsoft.Win32;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
    public partial class EncoderPage : UserControl, IEditorPage, IEditorPageAppearance
    {
        /// <summary>
        /// Source of the connector frame and connector id used to look up the connector on every
        /// read and write.
        /// </summary>
        private SoftMotionEditor _editor;
        /// <summary>
        /// Re-entrancy guard: set while the page writes its own controls or parameters, so that the
        /// change handlers return early instead of writing back or recursing.
        /// </summary>
        private bool _bUpdatingData = false;
        /// <summary>
        /// Counts returned by SetMappingTable and later updated by reference in UpdateMappingTable;
        /// SetVisibility shows the mapping group only when their sum is above zero.
        /// </summary>
        private int _iNumberInputs;
        private int _iNumberOutputs;

        public EncoderPage(SoftMotionEditor editor)
        {
            _editor = editor;

            InitializeComponent();

            // Fixed choices; ReadParams selects one by matching the parameter text with
            // FindString, and _ehDataChanged writes the selected text back.
            cbBitWidth.Items.AddRange(new object[] { "12", "16", "24", "32" });

            StaticSoftMotionEditor sEditor = (StaticSoftMotionEditor)ComponentManager.Singleton.InstanceFactory.GetSystemInstance("PELTELOR.ElreVia.DeviceEditorSoftMotion.IStaticSoftMotionEditor2");
            IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false);

            // The counts must be known before ReadMappingParamsFromConfig, which takes them as the
            // number of rows to fill.
            _iNumberInputs = sEditor.SetMappingTable(conn, "Inputs", DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, dgvInputs);
            _iNumberOutputs = sEditor.SetMappingTable(conn, "Outputs", DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, dgvOutputs);
            sEditor.ReadMappingParamsFromConfig(conn, _iNumberInputs, DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, dgvInputs);
            sEditor.ReadMappingParamsFromConfig(conn, _iNumberOutputs, DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, dgvOutputs);

            // While monitoring, the online control gets the current period text and rotary choice,
            // and the settings groups are locked so that values cannot change under a running
            // drive.
            oc.StartMonitoring += delegate(object sender, EventArgs args)
            {
                oc.RotaryPeriod = tbPositionPeriod.Text;
                oc.ShowLinearDrive = false;
                oc.ShowRotaryDrive = this.rbRotary.Checked;
                this.EnableElements(false);
            };

            oc.StopMonitoring += delegate(object sender, EventArgs args)
            {
                this.EnableElements(true);
            };

            oc.Editor = editor;
            // Starts locked if the device is already online when the page is built.
            EnableElements(!oc.IsOnline());
        }

        /// <summary>
        /// Returns false at the first of the nine listed parameters that the connector lacks.
        /// INVERTDIRECTION and the mapping parameters are not required, because the rest of the
        /// page treats them as optional.
        /// </summary>
        public bool AllNeededParamsPresent()
        {
            IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false);

            uint[] paramList = new uint[] { DeviceParameter.MOVEMENTTYPE, DeviceParameter.POSITIONPERIOD,
                DeviceParameter.SCALINGINCS, DeviceParameter.SCALINGENCODERTURNS1, DeviceParameter.SCALINGENCODERTURNS2, DeviceParameter.SCALINGUNITS,
                DeviceParameter.ENCODERBITWIDTH, DeviceParameter.RATIOTECHUNITSNUM, DeviceParameter.RATIOTECHUNITSDENOM };

            foreach (uint param in paramList)
            {
                if (conn.HostParameterSet.GetParameter(param) == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Each field is shown only when its parameter exists and is ReadWrite, so a read-only or
        /// missing parameter hides its control rather than showing a value that cannot be written.
        /// </summary>
        public void SetVisibility()
        {
            // Raised so that visibility changes do not start _ehDataChanged; it is cleared
            // unconditionally at the end, so callers must not rely on the flag staying set across
            // this call.
            _bUpdatingData = true;

            IConnector localConn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false);
            IConverterFromIEC converter = LanguageModelMgr.GetConverterFromIEC();

            try
            {
                IParameter parm = localConn.HostParameterSet.GetParameter(DeviceParameter.ENCODERBITWIDTH);

                if (parm != null)
                {
                    cbBitWidth.Visible = parm.GetAccessRight(false) == AccessRight.ReadWrite;
                    lBitWidth.Visible = cbBitWidth.Visible;
                }
                else
                {
                    // Chained assignment: both the combo box and its label are hidden.
                    lBitWidth.Visible = cbBitWidth.Visible = false;
                }

                parm = localConn.HostParameterSet.GetParameter(DeviceParameter.MOVEMENTTYPE);

                if (parm != null)
                {
                    rbRotary.Visible = parm.GetAccessRight(false) == AccessRight.ReadWrite;
                    rbLinear.Visible = parm.GetAccessRight(false) == AccessRight.ReadWrite;
                    // The period group follows the rotary choice, since a position period only
                    // applies to rotary movement.
                    gbRotarySettings.Visible = rbRotary.Checked;
                }
                else
                {
                    // Without a MOVEMENTTYPE parameter both choices stay visible but the period
                    // group is hidden.
                    rbRotary.Visible = true;
                    rbLinear.Visible = true;
                    gbRotarySettings.Visible = false;
                }

                parm = localConn.HostParameterSet.GetParameter(DeviceParameter.POSITIONPERIOD);

                if (parm != null)
                {
                    tbPositionPeriod.Visible = parm.GetAccessRight(false) == AccessRight.ReadWrite;
                }
                else
                {
                    tbPositionPeriod.Visible = false;
                }

                parm = localConn.HostParameterSet.GetParameter(DeviceParameter.SCALINGINCS);
                if (parm != null)
                {
                    tbInc.Visible = parm.GetAccessRight(false) == AccessRight.ReadWrite;
                }
                else
                {
                    tbInc.Visible = false;
                }

                parm = localConn.HostParameterSet.GetParameter(DeviceParameter.SCALINGENCODERTURNS1);
                if (parm != null)
                {
                    tbEncoderTurns1.Visible = parm.GetAccessRight(false) == AccessRight.ReadWrite;
                }
                else
                {
                    tbEncoderTurns1.Visible = false;
                }

                parm = localConn.HostParameterSet.GetParameter(DeviceParameter.SCALINGENCODERTURNS2);
                if (parm != null)
                {
                    tbEncoderTurns2.Visible = parm.GetAccessRight(false) == AccessRight.ReadWrite;
                }
                else
                {
                    tbEncoderTurns2.Visible = false;
                }

                parm = localConn.HostParameterSet.GetParameter(DeviceParameter.SCALINGUNITS);
                if (parm != null)
                {
                    tbUnits.Visible = parm.GetAccessRight(false) == AccessRight.ReadWrite;
                }
                else
                {
                    tbUnits.Visible = false;
                }

                // This decision replaces the one ReadParams makes, because ReadParams calls this
                // method afterwards; any exception here, such as a missing connector, hides the
                // group in the catch below.
                gbMapping.Visible = (_iNumberInputs + _iNumberOutputs > 0) && localConn.HostParameterSet.Contains(DeviceParameter.AUTOMATICMAPPING);
            }
            catch
            {
                gbMapping.Visible = false;
            }

            _bUpdatingData = false;

            // The result is not used here; the call only refreshes the error icons.
            CheckIfInputsCorrect();
        }

        /// <summary>
        /// Wired to every settings control; any single edit rewrites all present parameters from
        /// the current control contents, not only the one that changed.
        /// </summary>
        private void _ehDataChanged(object sender, EventArgs e)
        {
            // reads data whenever encoder data fields are changed
            if (!_bUpdatingData)
            {
                _bUpdatingData = true;

                // Unlike the read paths, this lookup passes true; when it yields no connector, the
                // controls are reloaded from the stored parameters so the edit is discarded.
                IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, true);

                if (conn != null)
                {
                    IConverterFromIEC converter = LanguageModelMgr.GetConverterFromIEC();
                    Object val = null;
                    TypeClass tc = new TypeClass();

                    try
                    {
                        if (conn.HostParameterSet.Contains(DeviceParameter.ENCODERBITWIDTH))
                        {
                            conn.HostParameterSet.GetParameter(DeviceParameter.ENCODERBITWIDTH).Value = cbBitWidth.Text;
                        }

                        if (conn.HostParameterSet.Contains(DeviceParameter.MOVEMENTTYPE))
                        {
                            // Movement type is stored as the integer value of the enum, as a
                            // string.
                            conn.HostParameterSet.GetParameter(DeviceParameter.MOVEMENTTYPE).Value = rbRotary.Checked ? ((int)MovementType.ROTARY).ToString() : ((int)MovementType.LINEAR).ToString();
                        }

                        if (conn.HostParameterSet.Contains(DeviceParameter.POSITIONPERIOD))
                        {
                            conn.HostParameterSet.GetParameter(DeviceParameter.POSITIONPERIOD).Value = tbPositionPeriod.Text;
                        }

                        if (conn.HostParameterSet.Contains(DeviceParameter.INVERTDIRECTION))
                        {
                            // Booleans are stored as "TRUE" or "FALSE" in upper case, matching the
                            // case-insensitive comparison in ReadParams.
                            conn.HostParameterSet.GetParameter(DeviceParameter.INVERTDIRECTION).Value = cbInvertDir.Checked ? bool.TrueString.ToUpper() : bool.FalseString.ToUpper();
                        }

                        // The scaling fields and the ratio are written only when all six
                        // parameters exist, so the ratio never comes from a partial set.
                        if (conn.HostParameterSet.Contains(DeviceParameter.SCALINGINCS) &&
                            conn.HostParameterSet.Contains(DeviceParameter.SCALINGENCODERTURNS1) &&
                            conn.HostParameterSet.Contains(DeviceParameter.SCALINGENCODERTURNS2) &&
                            conn.HostParameterSet.Contains(DeviceParameter.SCALINGUNITS) &&
                            conn.HostParameterSet.Contains(DeviceParameter.RATIOTECHUNITSNUM) &&
                            conn.HostParameterSet.Contains(DeviceParameter.RATIOTECHUNITSDENOM))
                        {
                            conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGINCS).Value = tbInc.Text;
                            conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGENCODERTURNS1).Value = tbEncoderTurns1.Text;
                            conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGENCODERTURNS2).Value = tbEncoderTurns2.Text;
                            conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGUNITS).Value = tbUnits.Text;

                            // If any field does not parse as an integer, the exception skips the
                            // rest of the block; parameters assigned above stay written and the
                            // ratio keeps its old value.
                            converter.GetInteger(tbUnits.Text, out val, out tc);
                            long iUnits = long.Parse(val.ToString());
                            
                            converter.GetInteger(tbEncoderTurns1.Text, out val, out tc);
                            long iEncoderTurns1 = long.Parse(val.ToString());

                            converter.GetInteger(tbInc.Text, out val, out tc);
                            long iInc = long.Parse(val.ToString());

                            converter.GetInteger(tbEncoderTurns2.Text, out val, out tc);
                            long iEncoderTurns2 = long.Parse(val.ToString());

                            // Example: units 360 and turns1 1 give a numerator of 360; increments
                            // 4096 and turns2 1 give a denominator of 4096. With the direction
                            // inverted, the numerator becomes -360 before MakeProperFraction.
                            long iScalingNum = iUnits * iEncoderTurns1;
                            long iScalingDen = iInc * iEncoderTurns2;

                            if (cbInvertDir.Checked)
                            {
                                iScalingNum *= -1;
                            }

                            long iScalingNumNew, iScalingDenNew;
                            DeviceParameter.MakeProperFraction(iScalingNum, iScalingDen, out iScalingNumNew, out iScalingDenNew);

                            // These are the values that ReadParams later recomputes and compares
                            // against to decide which field layout to show.
                            conn.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSNUM).Value = iScalingNumNew.ToString();
                            conn.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSDENOM).Value = iScalingDenNew.ToString();
                        }

                        gbRotarySettings.Visible = this.rbRotary.Checked;
                    }
                    catch
                    {
                    }

                }
                else
                {
                    // Cleared first because ReadParams returns at once while the flag is set.
                    _bUpdatingData = false;
                    ReadParams();
                }

                _bUpdatingData = false;

                CheckIfInputsCorrect();
                // SetVisibility runs CheckIfInputsCorrect itself as well, so the checks run twice
                // on this path.
                SetVisibility();
            }
        }

        /// <summary>
        /// Called after a cell edit ends in either grid; both grids are read back into the
        /// connector parameters, and any exception is swallowed so the grids keep what the user
        /// typed.
        /// </summary>
        private void _ehMappingTableDataChanged(object sender, DataGridViewCellEventArgs e)
        {
            // reads data whenever mapping table data are changed
            if (!_bUpdatingData)
            {
                _bUpdatingData = true;

                IConverterFromIEC converter = LanguageModelMgr.GetConverterFromIEC();
                Object val = null;
                IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, true);
                TypeClass tc = new TypeClass();

                if (conn != null)
                {
                    try
                    {
                        StaticSoftMotionEditor sEditor = (StaticSoftMotionEditor)ComponentManager.Singleton.InstanceFactory.GetSystemInstance("PELTELOR.ElreVia.DeviceEditorSoftMotion.IStaticSoftMotionEditor2");
                        sEditor.ReadParamsFromMappingTable(conn, _iNumberInputs, DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, dgvInputs);
                        sEditor.ReadParamsFromMappingTable(conn, _iNumberOutputs, DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, dgvOutputs);
                    }
                    catch { }
                }

                _bUpdatingData = false;
            }     
        }

        /// <summary>
        /// The checkbox sits in gbMapping, which is shown only when AUTOMATICMAPPING exists, so the
        /// parameter is read here without a null check.
        /// </summary>
        private void _ehAutomapChanged(object sender, EventArgs e)
        {
            // updates mapping table, regardless of whether set to auto and maps or not
            if (!_bUpdatingData)
            {
                _bUpdatingData = true;

                IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, true);
                StaticSoftMotionEditor sEditor = (StaticSoftMotionEditor)ComponentManager.Singleton.InstanceFactory.GetSystemInstance("PELTELOR.ElreVia.DeviceEditorSoftMotion.IStaticSoftMotionEditor2");
                
                if (conn != null)
                {
                   conn.HostParameterSet.GetParameter(DeviceParameter.AUTOMATICMAPPING).Value = cbAutoMap.Checked ? bool.TrueString.ToUpper() : bool.FalseString.ToUpper();

                    if (cbAutoMap.Checked)
                    {
                        // Auto mapping runs only when the option is switched on; switching it off
                        // only stores FALSE.
                        sEditor.DoAutoMapping(_editor.ConnectorEditorFrame, conn, _editor.ConnectorEditorFrame.GetAssociatedDeviceObject(false));
                    }

                    // May change both counts, so the next table read or write uses the new row
                    // counts.
                    sEditor.UpdateMappingTable(conn, dgvInputs, dgvOutputs, ref _iNumberInputs, ref _iNumberOutputs);

                    conn = null;
                }

                _bUpdatingData = false;
            }
        }

        /// <summary>
        /// Sets error icons for each numeric field from the stored parameter values, not from the
        /// text boxes. The return value reflects only the position-period check; the integer checks
        /// below only set icons.
        /// </summary>
        private bool CheckIfInputsCorrect()
        {
            bool bValid = true;

            IConverterFromIEC converter = LanguageModelMgr.GetConverterFromIEC();
            TypeClass tc = new TypeClass();
            Object val = null;

            IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false);

            // Checks the period text as a REAL and sets its error provider.
            General.CheckREALSetEP(this.epPositionPeriod, this.tbPositionPeriod, this.tbPositionPeriod.Text, true, false, false, ref bValid);

            try
            {
                converter.GetInteger(conn.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSNUM).Value, out val, out tc);
                long iRatioTechUnitsNum = long.Parse(val.ToString());

                converter.GetInteger(conn.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSDENOM).Value, out val, out tc);
                long iRatioTechUnitsDenom = long.Parse(val.ToString());

                // The numerator must fit in a signed 16-bit range and the denominator below 2^31.
                // Example: a numerator of -40000 has magnitude 40000, which is not below 32768, so
                // the increments box gets the InvalidRatio error.
                if (Math.Abs(iRatioTechUnitsNum) < 32768 && iRatioTechUnitsDenom < 2147483648)
                {
                    epInvalidValues.SetError(tbInc, null);
                }
                else
                {
                    // Both epInvalidValues and epInc attach to tbInc, so one box can show two
                    // separate error icons.
                    epInvalidValues.SetError(tbInc, Strings.GetString("InvalidRatio"));
                }
            }
            catch
            {
                // Any exception lands here: a missing parameter, a missing connector, or a value
                // that does not convert to an integer.
                epInvalidValues.SetError(tbInc, Strings.GetString("NoINT"));
            }

            try
            {
                converter.GetInteger(conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGINCS).Value, out val, out tc);
                long iInc = long.Parse(val.ToString());

                // Zero counts as invalid, as does any negative value.
                if (iInc > 0)
                {
                    epInc.SetError(tbInc, null);
                }
                else
                {
                    epInc.SetError(tbInc, Strings.GetString("ValueMustBePositive"));
                }
            }
            catch
            {
                epInc.SetError(tbInc, Strings.GetString("NoINT"));
            }

            try
            {
                converter.GetInteger(conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGENCODERTURNS1).Value, out val, out tc);
                long iEncoderTurns1 = long.Parse(val.ToString());

                if (iEncoderTurns1 > 0)
                {
                    epEncoderTurns1.SetError(tbEncoderTurns1, null);
                }
                else
                {
                    epEncoderTurns1.SetError(tbEncoderTurns1, Strings.GetString("ValueMustBePositive"));
                }
            }
            catch
            {
                epEncoderTurns1.SetError(tbEncoderTurns1, Strings.GetString("NoINT"));
            }

            try
            {
                converter.GetInteger(conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGENCODERTURNS2).Value, out val, out tc);
                long iEncoderTurns2 = long.Parse(val.ToString());

                if (iEncoderTurns2 > 0)
                {
                    epEncoderTurns2.SetError(tbEncoderTurns2, null);
                }
                else
                {
                    epEncoderTurns2.SetError(tbEncoderTurns2, Strings.GetString("ValueMustBePositive"));
                }
            }
            catch
            {
                epEncoderTurns2.SetError(tbEncoderTurns2, Strings.GetString("NoINT"));
            }

            try
            {
                converter.GetInteger(conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGUNITS).Value, out val, out tc);
                long iUnits = long.Parse(val.ToString());

                if (iUnits > 0)
                {
                    epUnits.SetError(tbUnits, null);
                }
                else
                {
                    epUnits.SetError(tbUnits, Strings.GetString("ValueMustBePositive"));
                }
            }
            catch
            {
                epUnits.SetError(tbUnits, Strings.GetString("NoINT"));
            }

            return bValid;
        }


        /// <summary>
        /// Only the general and scaling groups are toggled; the mapping group stays usable in both
        /// states.
        /// </summary>
        private void EnableElements(bool b)
        {
            gbGeneralSettings.Enabled = b;
            gbScaling.Enabled = b;
        }
        #region IEditorPage Members

        public void BeforeLogin()
        {
        }

        public void AfterLogin()
        {
        }

        public void BeforeLogout()
        {
        }

        /// <summary>
        /// Connection state has changed
        /// </summary>
        public void ConnectionStateChanged(DeviceConnectionState dcs)
        {
            // Any state other than CONNECTED re-enables editing.
            if (dcs == DeviceConnectionState.CONNECTED)
            {
                EnableElements(false);
            }
            else
            {
                EnableElements(true);
            }
        }

        #endregion

        #region IEditorPageAppearance Members

        public Control Control
        {
            get { return this; }
        }

        public Icon Icon
        {
            // No icon is supplied for this page.
            get { return null; }
        }

        public string PageName
        {
            get { return Strings.GetString("EncoderPageName"); }
        }
        #endregion

        #region IEditorPage Members


        public string PageIdentifier
        {
            // Fixed key for this page, separate from the localized PageName.
            get { return "SM_EncoderPage"; }
        }

        /// <summary>
        /// Does nothing while the guard is set, so calls from change handlers during an update are
        /// ignored. Assigning control values here raises their change events, which then return
        /// early because the guard is set.
        /// </summary>
        public void ReadParams()
        {
            if (!_bUpdatingData)
            {
                _bUpdatingData = true;

                IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false);
                IConverterFromIEC converter = LanguageModelMgr.GetConverterFromIEC();
                Object val = null;
                TypeClass tc = new TypeClass();

                try
                {
                    IParameter parm = conn.HostParameterSet.GetParameter(DeviceParameter.ENCODERBITWIDTH);

                    if (parm != null)
                    {
                        // A stored value not among the four choices gives -1, which clears the
                        // selection.
                        cbBitWidth.SelectedIndex = cbBitWidth.FindString(parm.Value);
                    }

                    parm = conn.HostParameterSet.GetParameter(DeviceParameter.MOVEMENTTYPE);

                    if (parm != null)
                    {
                        converter.GetInteger(parm.Value, out val, out tc);
                        long iMovementType = long.Parse(val.ToString());
                        // A value that matches neither enum member leaves both radio buttons
                        // unchecked.
                        rbRotary.Checked = iMovementType == (int)MovementType.ROTARY;
                        rbLinear.Checked = iMovementType == (int)MovementType.LINEAR;
                    }

                    parm = conn.HostParameterSet.GetParameter(DeviceParameter.POSITIONPERIOD);

                    if (parm != null)
                    {
                        tbPositionPeriod.Text = parm.Value;
                    }

                    // Missing scaling parameters count as 1, so the recomputed ratio still has a
                    // non-zero denominator.
                    long iScalingIncs = 1;
                    long iScalingEncoderTurns1 = 1;
                    long iScalingEncoderTurns2 = 1;
                    long iScalingUnits = 1;

                    parm = conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGINCS);

                    if (parm != null)
                    {
                        converter.GetInteger(parm.Value, out val, out tc);
                        iScalingIncs = long.Parse(val.ToString());
                    }

                    parm = conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGENCODERTURNS1);

                    if (parm != null)
                    {
                        converter.GetInteger(parm.Value, out val, out tc);
                        iScalingEncoderTurns1 = long.Parse(val.ToString());
                    }

                    parm = conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGENCODERTURNS2);

                    if (parm != null)
                    {
                        converter.GetInteger(parm.Value, out val, out tc);
                        iScalingEncoderTurns2 = long.Parse(val.ToString());
                    }

                    parm = conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGUNITS);

                    if (parm != null)
                    {
                        converter.GetInteger(parm.Value, out val, out tc);
                        iScalingUnits = long.Parse(val.ToString());
                    }

                    // Recomputes the ratio the same way _ehDataChanged does, to test whether the
                    // stored ratio still matches the stored scaling fields.
                    long iScalingNum = iScalingEncoderTurns1 * iScalingUnits;
                    long iScalingDen = iScalingIncs * iScalingEncoderTurns2;

                    if  ((conn.HostParameterSet.GetParameter(DeviceParameter.INVERTDIRECTION) != null) 
                        && conn.HostParameterSet.GetParameter(DeviceParameter.INVERTDIRECTION).Value.ToUpper().Equals(bool.TrueString.ToUpper()))
                    {
                        iScalingNum *= -1;
                    }

                    long iScalingNumTest, iScalingDenTest;
                    DeviceParameter.MakeProperFraction(iScalingNum, iScalingDen, out iScalingNumTest, out iScalingDenTest);

                    if ((conn.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSNUM) != null) && (conn.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSDENOM) != null))
                    {
                        converter.GetInteger(conn.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSNUM).Value, out val, out tc);
                        long iRatioTechUnitsNum = long.Parse(val.ToString());

                        converter.GetInteger(conn.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSDENOM).Value, out val, out tc);
                        long iRatioTechUnitsDen = long.Parse(val.ToString());

                        // On a mismatch the ratio is shown directly: increments take the
                        // denominator, both turn counts become 1, units take the numerator's
                        // magnitude and its sign sets the invert box. Example: a stored ratio of
                        // 1000/3 shows 3 increments, 1 and 1 turns, and 1000 units.
                        if (iRatioTechUnitsNum != iScalingNumTest || iRatioTechUnitsDen != iScalingDenTest)
                        {
                            tbInc.Text = conn.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSDENOM).Value;
                            tbEncoderTurns1.Text = "1";
                            tbEncoderTurns2.Text = "1";
                            // The numerator as parsed above; a value outside the ±32767 bound
                            // is shown, and CheckIfInputsCorrect marks it.
                            tbUnits.Text = Math.Abs(iRatioTechUnitsNum).ToString();
                            cbInvertDir.Checked = (iRatioTechUnitsNum < 0);
                        }
                        else
                        {
                            tbInc.Text = conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGINCS).Value;
                            tbEncoderTurns1.Text = conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGENCODERTURNS1).Value;
                            tbEncoderTurns2.Text = conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGENCODERTURNS2).Value;
                            tbUnits.Text = conn.HostParameterSet.GetParameter(DeviceParameter.SCALINGUNITS).Value;
                            // A missing INVERTDIRECTION parameter counts as not inverted, as above.
                            cbInvertDir.Checked = conn.HostParameterSet.GetParameter(DeviceParameter.INVERTDIRECTION)?.Value.ToUpper().Equals(bool.TrueString.ToUpper()) == true;
                        }
                    }

                    // Provisional visibility; SetVisibility below decides again using the row
                    // counts.
                    gbMapping.Visible = conn.HostParameterSet.Contains(DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS)
                        && conn.HostParameterSet.Contains(DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS)
                        && conn.HostParameterSet.Contains(DeviceParameter.AUTOMATICMAPPING);

                    if (this.gbMapping.Visible)
                    {
                        cbAutoMap.Enabled = true;
                        // Setting Checked raises CheckedChanged, but _ehAutomapChanged returns
                        // because the guard is set, so no mapping runs here.
                        cbAutoMap.Checked = conn.HostParameterSet.GetParameter(DeviceParameter.AUTOMATICMAPPING).Value.ToUpper().Equals(bool.TrueString.ToUpper());

                        StaticSoftMotionEditor sEditor = (StaticSoftMotionEditor)ComponentManager.Singleton.InstanceFactory.GetSystemInstance("PELTELOR.ElreVia.DeviceEditorSoftMotion.IStaticSoftMotionEditor2");
                        sEditor.ReadMappingParamsFromConfig(conn, _iNumberInputs, DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, dgvInputs);
                        sEditor.ReadMappingParamsFromConfig(conn, _iNumberOutputs, DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, dgvOutputs);

                        // Mapping rows are loaded with the current counts before
                        // UpdateMappingTable may change them.
                        sEditor.UpdateMappingTable(conn, dgvInputs, dgvOutputs, ref _iNumberInputs, ref _iNumberOutputs);
                    }
                }
                catch
                {
                    // Any exception during loading hides the mapping group; controls filled before
                    // the failure keep their new values.
                    gbMapping.Visible = false;
                }

                _bUpdatingData = false;

                CheckIfInputsCorrect();
                SetVisibility();

                //update control path
                oc.RotaryPeriod = tbPositionPeriod.Text;
                // The drive display is refreshed after the visibility pass, using the period text
                // and rotary choice as they were finally loaded.
                oc.ShowLinearDrive = false;
                oc.ShowRotaryDrive = this.rbRotary.Checked;
            }
        }

        #endregion
    }
}
