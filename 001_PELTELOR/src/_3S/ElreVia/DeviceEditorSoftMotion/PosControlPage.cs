/*
 * Shows the position-control and velocity-scaling parameters of one axis connector for editing and
 * writes each change straight back into the connector's host parameter set. ReadParams copies the
 * stored values into the controls. Every editable control's change event goes to _ehDataChanged,
 * which writes all fields back at once. Both paths end in CheckIfInputsCorrect, which marks
 * invalid text with error icons, and both share the _bUpdatingData flag so that loading does not
 * trigger writing. The monitoring events and the connection state switch editing on and off
 * through EnableElements, and AllNeededParamsPresent reports beforehand whether twelve of the
 * parameters exist.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceEditor.Util;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.DeviceEditor;
using System.Globalization;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
    /// <summary>
    /// The members in the IEditorPage region below are what the editor host calls to show, name and
    /// lock this page.
    /// </summary>
    public class PosControlPage : System.Windows.Forms.UserControl, IEditorPage, IEditorPageAppearance
    {
        /// <summary>
        /// Tracks the online state; the page is locked while monitoring runs so parameters cannot
        /// be edited on a live device.
        /// </summary>
        WatchpointMonitor watchpointMonitor = new WatchpointMonitor();
        /// <summary>
        /// One of the two groups that EnableElements switches as a unit.
        /// </summary>
        private System.Windows.Forms.GroupBox gbPositionControlLoop;
        /// <summary>
        /// Owns the error providers and the tool tip created in InitializeComponent; Dispose
        /// releases them through it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Supplies the frame and connector id. The connector is looked up again on every read and
        /// write, never cached in a field.
        /// </summary>
        private SoftMotionEditor _editor;

        public PosControlPage(SoftMotionEditor editor)
        {
            _editor = editor;
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            //Init the combobox for encoder bit widht
            cbBitWidth.Items.AddRange(new object[] { "16", "24", "32" });

            // Monitoring events only toggle whether the groups are enabled; the values shown are
            // not reloaded here.
            watchpointMonitor.StartMonitoring += new WatchpointMonitor.MonitoringEventHandler(delegate(object o, EventArgs a)
            {
                EnableElements(false);
            });

            watchpointMonitor.StopMonitoring += new WatchpointMonitor.MonitoringEventHandler(delegate(object o, EventArgs a)
            {
                EnableElements(true);
            });
            // Start is called only after both handlers are attached, so a state change raised by
            // starting already reaches them.
            watchpointMonitor.Start();

            // The initial state is set explicitly because starting the monitor may not raise
            // StartMonitoring for a device that is already online.
            EnableElements(!watchpointMonitor.IsOnline());
        }

        /// <summary>
        /// Returns false as soon as any listed parameter is absent from the host set. DEADTIME is
        /// not in the list, even though ReadParams and _ehDataChanged both access it.
        /// </summary>
        public bool AllNeededParamsPresent()
        {
            // Looked up with false, the same as ReadParams, while the write path passes true.
            IConnector axis = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false);
            // PARTVELOCITYCONTROL is checked here but is neither read nor written anywhere on this
            // page.
            uint[] needed = new uint[] {DeviceParameter.ENCODERBITWIDTH                  , 
                                            DeviceParameter.MAXIMUMOUTPUTVELOCITYINT     , 
                                            DeviceParameter.MAXIMUMOUTPUTVELOCITYTU      , 
                                            DeviceParameter.MINIMUMOUTPUTVELOCITYINT     , 
                                            DeviceParameter.MINIMUMOUTPUTVELOCITYTU      , 
                                            DeviceParameter.ZEROVELOCITYINT              , 
                                            DeviceParameter.DIRECTIONINVERTED            , 
                                            DeviceParameter.KP                                         , 
                                            DeviceParameter.PARTVELOCITYCONTROL                        , 
                                            DeviceParameter.MAXFOLLOWINGERROR            , 
                                            DeviceParameter.ENABLEFOLLOWINGERRORCHECK    ,
                                            DeviceParameter.PARTVELOCITYPILOTCONTROL                   
                                        };
            // Stops at the first missing id. Only when all twelve lookups return a parameter does
            // the loop finish and yield true.
            foreach (uint n in needed)
            {
                if (axis.HostParameterSet.GetParameter(n) == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The monitor is stopped on every dispose path, including finalization, so its events
            // no longer reach controls that have been disposed.
            watchpointMonitor.Stop();

            // Only an explicit Dispose passes true; the component container is released only on
            // that path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public void ReadParams()
        {
            // Guards against re-entry: assigning control values below fires
            // TextChanged/CheckedChanged/ValueChanged, which would otherwise call _ehDataChanged
            // and write half-loaded values back into the parameter set.
            if (!this._bUpdatingData)
            {
                this._bUpdatingData = true;

                // The same lookup with false as in AllNeededParamsPresent; loading does not ask
                // for the connector for editing.
                IConnector axis = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false);

                // Parameter values are read with a fixed en-US culture so a decimal point parses
                // the same on every machine, whatever the user's regional settings.
                CultureInfo culture = new CultureInfo("en-US");
                SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Display);
                
                // Any missing parameter or null Value throws here and is swallowed, so the
                // remaining controls keep their previous contents; AllNeededParamsPresent reports
                // beforehand whether the parameters are there.
                try
                {
                    this.tbKp.Text = axis.HostParameterSet.GetParameter(DeviceParameter.KP).Value;
                    this.tbMaxFollowingError.Text = axis.HostParameterSet.GetParameter(DeviceParameter.MAXFOLLOWINGERROR).Value;
                    double value;
                    double.TryParse(axis.HostParameterSet.GetParameter(DeviceParameter.PARTVELOCITYPILOTCONTROL).Value, NumberStyles.Float, culture, out value);
                    // The stored share is a fraction and the scroll bar holds whole percent, so
                    // 0.35 shows as 35 and 0.29 as 29 (rounded, not cut); the write path divides
                    // by 100 again. If parsing fails, value stays 0 and the bar shows 0.
                    this.sbPartVelocityPilotControl.Value = (int)Math.Round(value * 100);
                    // The comparison ignores case, so "true", "True" or "TRUE" tick the box, and
                    // any other text clears it.
                    this.cbEnableFollowErrorCheck.Checked = axis.HostParameterSet.GetParameter(DeviceParameter.ENABLEFOLLOWINGERRORCHECK).Value.ToUpper().Equals("TRUE");
                    this.tbMaxFollowingError.Enabled = cbEnableFollowErrorCheck.Checked;
                    // FindString returns -1 when the stored width is not one of the listed
                    // entries, which leaves the combo box with no selection.
                    this.cbBitWidth.SelectedIndex = this.cbBitWidth.FindString(axis.HostParameterSet.GetParameter(DeviceParameter.ENCODERBITWIDTH).Value);
                    this.tbMaxOutVelInt.Text = axis.HostParameterSet.GetParameter(DeviceParameter.MAXIMUMOUTPUTVELOCITYINT).Value;
                    this.tbMaxOutVelTU.Text = axis.HostParameterSet.GetParameter(DeviceParameter.MAXIMUMOUTPUTVELOCITYTU).Value;
                    this.tbMinOutVelInt.Text = axis.HostParameterSet.GetParameter(DeviceParameter.MINIMUMOUTPUTVELOCITYINT).Value;
                    this.tbMinOutVelTU.Text = axis.HostParameterSet.GetParameter(DeviceParameter.MINIMUMOUTPUTVELOCITYTU).Value;
                    this.tbZeroOutVelInt.Text = axis.HostParameterSet.GetParameter(DeviceParameter.ZEROVELOCITYINT).Value;
                    this.cbInvertDirection.Checked = axis.HostParameterSet.GetParameter(DeviceParameter.DIRECTIONINVERTED).Value.ToUpper().Equals("TRUE");
                    // DEADTIME is read last, so if it is missing, every other control has already
                    // received its new value before the exception is swallowed.
                    this.tbDeadTime.Text = axis.HostParameterSet.GetParameter(DeviceParameter.DEADTIME).Value;
                }
                catch
                {}

                // The flag is cleared before validation so that CheckIfInputsCorrect runs on the
                // freshly loaded values and marks any bad ones right away.
                this._bUpdatingData = false;
                // The result is ignored here; only the error icons on the freshly loaded fields
                // change.
                CheckIfInputsCorrect();
            }
        }

        private void _ehDataChanged(object sender, EventArgs e)
        {
            // Same guard as in ReadParams; the ReadParams fallback below clears it first and sets
            // it again itself, so reloading does not re-enter this handler.
            if (!this._bUpdatingData)
            {
                // Set before any write so that follow-on change events from this handler return at
                // once.
                this._bUpdatingData = true;

                // Passing true here requests the connector for editing; when null comes back, the
                // page reloads the stored values so the controls show the unchanged parameters
                // again.
                IConnector axis = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, true);
                // With a null connector nothing is written, and the branch below restores the
                // displayed values instead.
                if (axis != null)
                {
                    IConverterToIEC converterToIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Display);
                    try
                    {
                        // Writes go in this order. An exception at one field keeps the earlier
                        // writes and skips the later ones, including the Enabled update of the
                        // limit box.
                        axis.HostParameterSet.GetParameter(DeviceParameter.KP).Value = this.tbKp.Text;
                        axis.HostParameterSet.GetParameter(DeviceParameter.MAXFOLLOWINGERROR).Value = this.tbMaxFollowingError.Text;
                        // Inverse of the read path: a bar position of 35 is written back as the
                        // REAL 0.35, formatted by the IEC converter rather than by the current
                        // culture.
                        double value = sbPartVelocityPilotControl.Value / 100.0;
                        // Example: a bar value of 7 gives 7 / 100.0 = 0.07. The division by 100.0,
                        // not 100, keeps the fraction from being cut to 0.
                        axis.HostParameterSet.GetParameter(DeviceParameter.PARTVELOCITYPILOTCONTROL).Value = converterToIEC.GetReal(value, TypeClass.Real);
                        axis.HostParameterSet.GetParameter(DeviceParameter.ENCODERBITWIDTH).Value = this.cbBitWidth.Text;
                        axis.HostParameterSet.GetParameter(DeviceParameter.ENABLEFOLLOWINGERRORCHECK).Value = converterToIEC.GetBoolean(this.cbEnableFollowErrorCheck.Checked);
                        // The limit box is editable only while the check is on; the same rule is
                        // applied on load and in validation.
                        this.tbMaxFollowingError.Enabled = cbEnableFollowErrorCheck.Checked;
                        axis.HostParameterSet.GetParameter(DeviceParameter.MAXIMUMOUTPUTVELOCITYINT).Value = this.tbMaxOutVelInt.Text;
                        axis.HostParameterSet.GetParameter(DeviceParameter.MAXIMUMOUTPUTVELOCITYTU).Value = this.tbMaxOutVelTU.Text;
                        axis.HostParameterSet.GetParameter(DeviceParameter.MINIMUMOUTPUTVELOCITYINT).Value = this.tbMinOutVelInt.Text;
                        axis.HostParameterSet.GetParameter(DeviceParameter.MINIMUMOUTPUTVELOCITYTU).Value = this.tbMinOutVelTU.Text;
                        axis.HostParameterSet.GetParameter(DeviceParameter.ZEROVELOCITYINT).Value = this.tbZeroOutVelInt.Text;
                        axis.HostParameterSet.GetParameter(DeviceParameter.DIRECTIONINVERTED).Value = converterToIEC.GetBoolean(this.cbInvertDirection.Checked);
                        axis.HostParameterSet.GetParameter(DeviceParameter.DEADTIME).Value = this.tbDeadTime.Text;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // ReadParams returns at once while the flag is set. Without clearing it here,
                    // the reload would be skipped and the user's edit would stay on screen.
                    this._bUpdatingData = false;
                    ReadParams();
                }

                // Cleared on both branches. On the null branch ReadParams has already cleared it
                // and validated, so validation runs twice there.
                this._bUpdatingData = false;
                // Validation runs after every edit, yet invalid text has already been written to
                // the parameters; the error icons only mark it.
                CheckIfInputsCorrect();
            }
        }

        /// <summary>
        /// Sets or clears the error icon of each checked input and returns false if any of them is
        /// invalid. The following-error limit is validated only while its check is enabled,
        /// otherwise its icon is cleared.
        /// </summary>
        private bool CheckIfInputsCorrect()
        {
            // Starts true, and every failed check below sets it to false. Nothing sets it back, so
            // a single invalid field makes the whole result false.
            bool bRet = true;

            TypeClass typeClass;
            object objValue;
            // Used only for the three integer fields; the REAL fields are checked through General.
            IConverterFromIEC converterFromIEC = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

            // Example: with the check off, a limit of "abc" clears its icon and leaves bRet
            // unchanged; with the check on, the same text is reported.
            if (this.cbEnableFollowErrorCheck.Checked)
                General.CheckREALSetEP(this.epMaxFollowingError, this.tbMaxFollowingError, this.tbMaxFollowingError.Text, true, false, false, ref bRet);
            else
                this.epMaxFollowingError.SetError(this.tbMaxFollowingError, null);
            General.CheckREALSetEP(this.epKp, this.tbKp, this.tbKp.Text, true, false, false, ref bRet);
            General.CheckREALSetEP(this.epDeadTime, this.tbDeadTime, this.tbDeadTime.Text, true, false, false, ref bRet);
            // The two TU fields pass different flag values to CheckREALSetEP than KP and dead time
            // do.
            General.CheckREALSetEP(this.epMinOutVelTU, this.tbMinOutVelTU, this.tbMinOutVelTU.Text, true, true, true, ref bRet);
            General.CheckREALSetEP(this.epMaxOutVelTU, this.tbMaxOutVelTU, this.tbMaxOutVelTU.Text, true, true, true, ref bRet);

            // Each integer field is validated on its own, so one bad entry does not hide errors on
            // the others; GetInteger signals invalid text by throwing.
            try
            {
                // The parsed value and its type are discarded; only whether GetInteger throws
                // decides the result.
                converterFromIEC.GetInteger(this.tbMinOutVelInt.Text, out objValue, out typeClass);
                this.epMinOutVelInt.SetError(this.tbMinOutVelInt, null);
            }
            catch
            {
                bRet = false;
                // All three integer fields show the same resource message when their text does not
                // parse.
                this.epMinOutVelInt.SetError(this.tbMinOutVelInt, Strings.GetString("NoCoorectINT"));
            }

            try
            {
                converterFromIEC.GetInteger(this.tbZeroOutVelInt.Text, out objValue, out typeClass);
                this.epZeroOutVelInt.SetError(this.tbZeroOutVelInt, null);
            }
            catch
            {
                bRet = false;
                this.epZeroOutVelInt.SetError(this.tbZeroOutVelInt, Strings.GetString("NoCoorectINT"));
            }

            try
            {
                converterFromIEC.GetInteger(this.tbMaxOutVelInt.Text, out objValue, out typeClass);
                this.epMaxOutVelInt.SetError(this.tbMaxOutVelInt, null);
            }
            catch
            {
                bRet = false;
                this.epMaxOutVelInt.SetError(this.tbMaxOutVelInt, Strings.GetString("NoCoorectINT"));
            }

            // True only when every checked field passed.
            return bRet;
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PosControlPage));
            this.gbPositionControlLoop = new System.Windows.Forms.GroupBox();
            this.label19 = new System.Windows.Forms.Label();
            this.tbDeadTime = new System.Windows.Forms.TextBox();
            this.tbKp = new System.Windows.Forms.TextBox();
            this.cbEnableFollowErrorCheck = new System.Windows.Forms.CheckBox();
            this.sbPartVelocityPilotControl = new System.Windows.Forms.VScrollBar();
            this.cbBitWidth = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.tbMaxFollowingError = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.gbVelocityScaling = new System.Windows.Forms.GroupBox();
            this.cbInvertDirection = new System.Windows.Forms.CheckBox();
            this.label17 = new System.Windows.Forms.Label();
            this.tbMaxOutVelInt = new System.Windows.Forms.TextBox();
            this.tbZeroOutVelInt = new System.Windows.Forms.TextBox();
            this.tbMinOutVelInt = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tbMaxOutVelTU = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.tbMinOutVelTU = new System.Windows.Forms.TextBox();
            this.epMaxFollowingError = new System.Windows.Forms.ErrorProvider(this.components);
            this.epKp = new System.Windows.Forms.ErrorProvider(this.components);
            this.epMinOutVelTU = new System.Windows.Forms.ErrorProvider(this.components);
            this.epMaxOutVelTU = new System.Windows.Forms.ErrorProvider(this.components);
            this.epMinOutVelInt = new System.Windows.Forms.ErrorProvider(this.components);
            this.epZeroOutVelInt = new System.Windows.Forms.ErrorProvider(this.components);
            this.epMaxOutVelInt = new System.Windows.Forms.ErrorProvider(this.components);
            this.epDeadTime = new System.Windows.Forms.ErrorProvider(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.gbPositionControlLoop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.gbVelocityScaling.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epMaxFollowingError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epKp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epMinOutVelTU)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epMaxOutVelTU)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epMinOutVelInt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epZeroOutVelInt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epMaxOutVelInt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epDeadTime)).BeginInit();
            this.SuspendLayout();
            // 
            // gbPositionControlLoop
            // 
            this.gbPositionControlLoop.Controls.Add(this.label19);
            this.gbPositionControlLoop.Controls.Add(this.tbDeadTime);
            this.gbPositionControlLoop.Controls.Add(this.tbKp);
            this.gbPositionControlLoop.Controls.Add(this.cbEnableFollowErrorCheck);
            this.gbPositionControlLoop.Controls.Add(this.sbPartVelocityPilotControl);
            this.gbPositionControlLoop.Controls.Add(this.cbBitWidth);
            this.gbPositionControlLoop.Controls.Add(this.label18);
            this.gbPositionControlLoop.Controls.Add(this.label7);
            this.gbPositionControlLoop.Controls.Add(this.label6);
            this.gbPositionControlLoop.Controls.Add(this.label5);
            this.gbPositionControlLoop.Controls.Add(this.tbMaxFollowingError);
            this.gbPositionControlLoop.Controls.Add(this.label4);
            this.gbPositionControlLoop.Controls.Add(this.label3);
            this.gbPositionControlLoop.Controls.Add(this.label2);
            this.gbPositionControlLoop.Controls.Add(this.label1);
            this.gbPositionControlLoop.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this.gbPositionControlLoop, "gbPositionControlLoop");
            this.gbPositionControlLoop.Name = "gbPositionControlLoop";
            this.gbPositionControlLoop.TabStop = false;
            // 
            // label19
            // 
            this.label19.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // tbDeadTime
            // 
            resources.ApplyResources(this.tbDeadTime, "tbDeadTime");
            this.tbDeadTime.Name = "tbDeadTime";
            this.toolTip1.SetToolTip(this.tbDeadTime, resources.GetString("tbDeadTime.ToolTip"));
            this.tbDeadTime.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // tbKp
            // 
            resources.ApplyResources(this.tbKp, "tbKp");
            this.tbKp.Name = "tbKp";
            this.toolTip1.SetToolTip(this.tbKp, resources.GetString("tbKp.ToolTip"));
            this.tbKp.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // cbEnableFollowErrorCheck
            // 
            this.cbEnableFollowErrorCheck.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.cbEnableFollowErrorCheck, "cbEnableFollowErrorCheck");
            this.cbEnableFollowErrorCheck.Name = "cbEnableFollowErrorCheck";
            this.toolTip1.SetToolTip(this.cbEnableFollowErrorCheck, resources.GetString("cbEnableFollowErrorCheck.ToolTip"));
            this.cbEnableFollowErrorCheck.UseVisualStyleBackColor = true;
            this.cbEnableFollowErrorCheck.CheckedChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // sbPartVelocityPilotControl
            // 
            this.sbPartVelocityPilotControl.LargeChange = 1;
            resources.ApplyResources(this.sbPartVelocityPilotControl, "sbPartVelocityPilotControl");
            this.sbPartVelocityPilotControl.Name = "sbPartVelocityPilotControl";
            this.sbPartVelocityPilotControl.ValueChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // cbBitWidth
            // 
            this.cbBitWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbBitWidth, "cbBitWidth");
            this.cbBitWidth.Name = "cbBitWidth";
            this.toolTip1.SetToolTip(this.cbBitWidth, resources.GetString("cbBitWidth.ToolTip"));
            this.cbBitWidth.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // tbMaxFollowingError
            // 
            resources.ApplyResources(this.tbMaxFollowingError, "tbMaxFollowingError");
            this.tbMaxFollowingError.Name = "tbMaxFollowingError";
            this.toolTip1.SetToolTip(this.tbMaxFollowingError, resources.GetString("tbMaxFollowingError.ToolTip"));
            this.tbMaxFollowingError.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // gbVelocityScaling
            // 
            this.gbVelocityScaling.Controls.Add(this.cbInvertDirection);
            this.gbVelocityScaling.Controls.Add(this.label17);
            this.gbVelocityScaling.Controls.Add(this.tbMaxOutVelInt);
            this.gbVelocityScaling.Controls.Add(this.tbZeroOutVelInt);
            this.gbVelocityScaling.Controls.Add(this.tbMinOutVelInt);
            this.gbVelocityScaling.Controls.Add(this.label16);
            this.gbVelocityScaling.Controls.Add(this.label15);
            this.gbVelocityScaling.Controls.Add(this.label14);
            this.gbVelocityScaling.Controls.Add(this.label13);
            this.gbVelocityScaling.Controls.Add(this.label12);
            this.gbVelocityScaling.Controls.Add(this.label11);
            this.gbVelocityScaling.Controls.Add(this.label10);
            this.gbVelocityScaling.Controls.Add(this.label9);
            this.gbVelocityScaling.Controls.Add(this.label8);
            this.gbVelocityScaling.Controls.Add(this.tbMaxOutVelTU);
            this.gbVelocityScaling.Controls.Add(this.textBox2);
            this.gbVelocityScaling.Controls.Add(this.tbMinOutVelTU);
            resources.ApplyResources(this.gbVelocityScaling, "gbVelocityScaling");
            this.gbVelocityScaling.Name = "gbVelocityScaling";
            this.gbVelocityScaling.TabStop = false;
            // 
            // cbInvertDirection
            // 
            resources.ApplyResources(this.cbInvertDirection, "cbInvertDirection");
            this.cbInvertDirection.Name = "cbInvertDirection";
            this.cbInvertDirection.CheckedChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // tbMaxOutVelInt
            // 
            resources.ApplyResources(this.tbMaxOutVelInt, "tbMaxOutVelInt");
            this.tbMaxOutVelInt.Name = "tbMaxOutVelInt";
            this.tbMaxOutVelInt.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // tbZeroOutVelInt
            // 
            resources.ApplyResources(this.tbZeroOutVelInt, "tbZeroOutVelInt");
            this.tbZeroOutVelInt.Name = "tbZeroOutVelInt";
            this.tbZeroOutVelInt.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // tbMinOutVelInt
            // 
            resources.ApplyResources(this.tbMinOutVelInt, "tbMinOutVelInt");
            this.tbMinOutVelInt.Name = "tbMinOutVelInt";
            this.tbMinOutVelInt.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // tbMaxOutVelTU
            // 
            resources.ApplyResources(this.tbMaxOutVelTU, "tbMaxOutVelTU");
            this.tbMaxOutVelTU.Name = "tbMaxOutVelTU";
            this.tbMaxOutVelTU.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // textBox2
            // 
            resources.ApplyResources(this.textBox2, "textBox2");
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            // 
            // tbMinOutVelTU
            // 
            resources.ApplyResources(this.tbMinOutVelTU, "tbMinOutVelTU");
            this.tbMinOutVelTU.Name = "tbMinOutVelTU";
            this.tbMinOutVelTU.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // epMaxFollowingError
            // 
            this.epMaxFollowingError.ContainerControl = this;
            // 
            // epKp
            // 
            this.epKp.ContainerControl = this;
            // 
            // epMinOutVelTU
            // 
            this.epMinOutVelTU.ContainerControl = this;
            // 
            // epMaxOutVelTU
            // 
            this.epMaxOutVelTU.ContainerControl = this;
            // 
            // epMinOutVelInt
            // 
            this.epMinOutVelInt.ContainerControl = this;
            // 
            // epZeroOutVelInt
            // 
            this.epZeroOutVelInt.ContainerControl = this;
            // 
            // epMaxOutVelInt
            // 
            this.epMaxOutVelInt.ContainerControl = this;
            // 
            // epDeadTime
            // 
            this.epDeadTime.ContainerControl = this;
            // 
            // PosControlPage
            // 
            this.Controls.Add(this.gbVelocityScaling);
            this.Controls.Add(this.gbPositionControlLoop);
            this.Name = "PosControlPage";
            resources.ApplyResources(this, "$this");
            this.gbPositionControlLoop.ResumeLayout(false);
            this.gbPositionControlLoop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.gbVelocityScaling.ResumeLayout(false);
            this.gbVelocityScaling.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epMaxFollowingError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epKp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epMinOutVelTU)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epMaxOutVelTU)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epMinOutVelInt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epZeroOutVelInt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epMaxOutVelInt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epDeadTime)).EndInit();
            this.ResumeLayout(false);

		}

        		#region IEditorPage メンバ
		
        /// <summary>
        /// Enables or disables both groups as a whole; every editable control sits inside one of
        /// them.
        /// </summary>
        void EnableElements(bool b)
        {
            // The monitor events and ConnectionStateChanged both call this, so whichever runs last
            // decides whether the page can be edited.
            gbPositionControlLoop.Enabled = b;
            gbVelocityScaling.Enabled = b;            
        }

        /// <summary>
        /// Nothing happens before login; locking comes from ConnectionStateChanged and the
        /// watchpoint monitor instead.
        /// </summary>
        public void BeforeLogin()
        {
            
        }

        /// <summary>
        /// Left empty, the same as the other login hooks.
        /// </summary>
        public void AfterLogin()
        {

        }

        /// <summary>
        /// Left empty; the groups are re-enabled when the connection state changes or monitoring
        /// stops.
        /// </summary>
        public void BeforeLogout()
        {
           
        }

		/// <summary>
		/// Any state other than CONNECTED unlocks editing.
		/// </summary>
		public void ConnectionStateChanged(DeviceConnectionState dcs)
		{
			// Only CONNECTED disables the groups; for example, a state that is still connecting
			// leaves the page editable.
			if(dcs == DeviceConnectionState.CONNECTED)
			{
                EnableElements(false);
			}
			else
			{
                EnableElements(true);
			}
		}

		public Control Control
		{
			get
			{
				// The page hosts itself; no wrapper control is created.
				return this;
			}
		}

		public Icon Icon
		{
			get
			{
				// null gives the host no icon for this page.
				return null;
            }
        }

        public string PageName
        {
            get
            {
                // The visible name comes from the string resources, unlike the fixed identifier
                // below.
                return Strings.GetString("PosControlPageName");
            }
        }

        /// <summary>
        /// The value is returned as a fixed string, so a rename would change the key the page is
        /// looked up by.
        /// </summary>
        public string PageIdentifier
		{
			get
			{
				return "SM_PosControlPage";
			}
        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tbMaxFollowingError;
        private System.Windows.Forms.GroupBox gbVelocityScaling;
        /// <summary>
        /// Read-only and given no change handler; none of the code here reads or writes it.
        /// </summary>
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox tbMinOutVelTU;
        private System.Windows.Forms.TextBox tbMaxOutVelTU;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox tbMinOutVelInt;
        private System.Windows.Forms.TextBox tbZeroOutVelInt;
        private System.Windows.Forms.TextBox tbMaxOutVelInt;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.CheckBox cbInvertDirection;
        private System.Windows.Forms.ErrorProvider epMaxFollowingError;
        private System.Windows.Forms.ErrorProvider epKp;
        private System.Windows.Forms.ErrorProvider epMinOutVelTU;
        private System.Windows.Forms.ErrorProvider epMaxOutVelTU;
        private System.Windows.Forms.ErrorProvider epMinOutVelInt;
        private System.Windows.Forms.ErrorProvider epZeroOutVelInt;
        private System.Windows.Forms.ErrorProvider epMaxOutVelInt;
        private System.Windows.Forms.Label label18;
        /// <summary>
        /// Filled in the constructor, not by the designer; its TextChanged event feeds
        /// _ehDataChanged.
        /// </summary>
        private System.Windows.Forms.ComboBox cbBitWidth;
        /// <summary>
        /// Holds whole percent, which ReadParams and _ehDataChanged convert to and from the stored
        /// fraction by a factor of 100. InitializeComponent sets LargeChange to 1, so a click on
        /// the track moves it by one percent.
        /// </summary>
        private System.Windows.Forms.VScrollBar sbPartVelocityPilotControl;
        private System.Windows.Forms.CheckBox cbEnableFollowErrorCheck;
        private System.Windows.Forms.TextBox tbKp;
        /// <summary>
        /// True while ReadParams or _ehDataChanged is running. Change events raised during that
        /// time are ignored, which stops loading from writing back and writing from re-entering
        /// itself.
        /// </summary>
        private bool _bUpdatingData;
        /// <summary>
        /// Read and written by this page and validated as a REAL, although AllNeededParamsPresent
        /// does not check its parameter.
        /// </summary>
        private System.Windows.Forms.TextBox tbDeadTime;
        private System.Windows.Forms.ErrorProvider epDeadTime;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label19;
    }
}
