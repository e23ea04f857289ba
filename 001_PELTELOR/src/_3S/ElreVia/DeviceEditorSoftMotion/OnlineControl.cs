/*
 * Shows live axis values from a running controller and keeps them current. When the Editor
 * property is set, the control builds the value table, starts its watchpoint monitor and, if
 * already online, creates one online watch per name in _varname, each prefixed with the associated
 * device object's name. Each watch reports changes to a single handler, which finds the watch's
 * index and sends the value to a table cell, a text box, the error icon or the two drive pictures.
 * Start and stop events from the monitor create or drop the watches, show or hide the online
 * group, and are then passed on through this control's own events. Write-only string properties
 * pass configured limits to the drive pictures.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.DeviceEditor.Util;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// All live displays sit inside gbOnline, so hiding that one group box hides the whole online
	/// view while the control itself stays in place.
	/// </summary>
	public class OnlineControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Signature shared by the two outward events below, which carry this control as sender and
        /// empty event data.
        /// </summary>
        public delegate void MonitoringEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised after MonitoringStarted has created the watches and shown the online group.
        /// </summary>
        public event MonitoringEventHandler StartMonitoring;
        /// <summary>
        /// Raised after MonitoringStopped has hidden the online group and dropped the watch array.
        /// </summary>
        public event MonitoringEventHandler StopMonitoring;
        
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox gbOnline;
		private LinearDrive pbLinearDrive;
		private RotaryDrive pbRotaryDrive;
		private System.Windows.Forms.TextBox tbCommunicationState;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.GroupBox gbErrors;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox tbFBError;
		private System.Windows.Forms.TextBox tbAxisError;
		private System.Windows.Forms.TextBox tbAxisState;
		private System.Windows.Forms.Label label7;
        private System.Windows.Forms.DataGridView dgvMonitor;
        private System.Windows.Forms.ErrorProvider epAxisError;
		
		/// <summary>
		/// Created together with the control; the Editor setter starts it and Dispose stops it, and
		/// its start and stop events drive the whole online life cycle.
		/// </summary>
		private WatchpointMonitor watchpointMonitor = new WatchpointMonitor();

		private SoftMotionEditor _editor;
		/// <summary>
		/// Mirrors the linear drive picture's visibility so the getter reports what was last set.
		/// </summary>
		private bool _bLinear = false;
		private bool _bRotary = false;
		
		#region Online
		
		/// <summary>
		/// Index 0 is an empty placeholder, so every loop over these names starts at 1. Indices
		/// 1..8 must stay in set/actual pairs (position, velocity, acceleration, torque) because
		/// the table cell is computed from the index.
		/// </summary>
		string[] _varname = new string[] {"", 
                                  			   "fSetPosition",
                                  			   "fActPosition",
                                  			   "fSetVelocity",
                                  			   "fActVelocity",
                                  			   "fSetAcceleration",
                                  			   "fActAcceleration",
                                  			   "fSetTorque",
                                  			   "fActTorque",
                                  			   "nAxisState",
                                  			   "wCommunicationState",
                                  			   "bError",
                                  			   "dwErrorID",
                                  			   "fbeFBError[0].wID"};
        /// <summary>
        /// Holds one watch per _varname index, with slot 0 never filled. A null array means
        /// monitoring is not active, and the change handler checks for that.
        /// </summary>
        IOnlineVarRef[] _ovr;
        /// <summary>
        /// Stays 0 until PrepareWatchParameter sets it to the length of _varname (14), so the
        /// handler's loop does nothing before the first preparation.
        /// </summary>
        int _numMonitoringVars = 0;

        #endregion
      
        
		/// <summary>
		/// The designer layout must be built first, because the monitor handlers below refer to
		/// controls it creates.
		/// </summary>
		public OnlineControl()
		{
			InitializeComponent();
			// Both outward events are raised with no null check, so a handler must be attached
			// before the monitor reports a start or stop.
			watchpointMonitor.StartMonitoring += delegate(object sender, EventArgs e) { MonitoringStarted(); StartMonitoring(this, EventArgs.Empty); };
			watchpointMonitor.StopMonitoring += delegate(object sender, EventArgs e) { MonitoringStopped(); StopMonitoring(this, EventArgs.Empty); };
		}
		
        /// <summary>
        /// Write-only. Each assignment builds a new table and rebinds the grid, which drops any
        /// values shown before.
        /// </summary>
        public SoftMotionEditor Editor
        {
		    set
		    {
    		    _editor = value;
				// The table has to exist before the watches are created, because
				// PrepareWatchParameter pushes initial values straight into its rows.
				InitializeMonitoringTable();
				watchpointMonitor.Start();
				// The online group is only visible while the watchpoint monitor reports a
				// connection to the controller.
				gbOnline.Visible = watchpointMonitor.IsOnline();
				
				if (watchpointMonitor.IsOnline())
				{
					// When the monitor is not yet online, the watches are created later by
					// MonitoringStarted, once the monitor reports a start.
					PrepareWatchParameter();
				}				
		    }
		}

		public bool ShowLinearDrive
		{
		    get { return _bLinear; }
		    set 
		    {
		        _bLinear = value;
		        // Only visibility changes; the picture keeps receiving position updates while
		        // hidden.
		        pbLinearDrive.Visible = _bLinear;    
		    }
		}		

		public bool ShowRotaryDrive
		{
		    get { return _bRotary; }
		    set 
		    {
		        _bRotary = value;
		        // Same as the linear case: hiding the picture does not stop its position from
		        // being updated.
		        pbRotaryDrive.Visible = _bRotary;
		    }
		}		

		/// <summary>
		/// Returns the monitor's state directly; the change handler calls this on every
		/// notification.
		/// </summary>
		public bool IsOnline()
		{
			return watchpointMonitor.IsOnline();
		}
		
		public void MonitoringStarted()
		{
			// Watches are created before the group is shown, so the first values are already in
			// place when it appears.
			PrepareWatchParameter();
			gbOnline.Visible = true;
		}
		
		public void MonitoringStopped()
		{
			gbOnline.Visible = false;
			// Setting the array to null is the signal the change handler checks, so later
			// notifications are ignored until the next preparation.
			_ovr = null;
		}
		
		public void PrepareWatchParameter()
        {
            // Stays empty if no device object is associated, and no variable is resolved in that
            // case.
            string prefix = String.Empty;
            
            _numMonitoringVars = _varname.Length;
            // Watches are created fresh on each call, and MonitoringStopped clears the array, so
            // after a stop the handler ignores any late change notification.
            _ovr = new IOnlineVarRef[_numMonitoringVars];

            // With no associated device object the array is still allocated, but every slot stays
            // null, so no value reaches the display.
            IDeviceObject obj = _editor.ConnectorEditorFrame.GetAssociatedDeviceObject(false);
            if (obj != null)
            {
                // Variables are addressed through the device object's instance name; an object
                // named Axis1 gives paths such as Axis1.fActPosition.
                prefix = ((IObject)obj).MetaObject.Name + ".";
                for (int i = 1; i < _numMonitoringVars; i++)
                {
                    Guid active = Guid.Empty;
                    // The primary project is looked up again for every variable; with no primary
                    // project that variable gets no watch.
                    IProject primary = SystemInstances.Engine.Projects.PrimaryProject;
                    if (primary != null)
                    {
                        // Names are resolved in the project's active application, so the watches
                        // follow whichever application is active at the time of this call.
                        active = primary.ActiveApplication;
                    
                        IVarRef varref = null;
                        try
                        {
                            // Resolves the full dotted path; a name that does not exist in the
                            // application raises an exception and leaves the slot null.
                            varref = SystemInstances.LanguageModelMgr.GetVarReference(active, prefix + _varname[i]);
                        
                            // Each watch is kept in the slot with the same index as its name,
                            // which the handler relies on to choose the display target.
                            _ovr[i] = SystemInstances.OnlineMgr.CreateWatch(varref);
                            // Subscribe first, then push the current value once so the panel is
                            // filled without waiting for the first change.
                            _ovr[i].Changed += _ehNewMonitoringValues;
                        
                            // A failure to resolve or watch one variable is swallowed, so that
                            // slot stays null and the other variables are still monitored.
                            _ehNewMonitoringValues(_ovr[i]);
                        }
                        catch
                        {}
                    }
                }
            }
        }
        
        // Called as soon as new online value for the variable reference is detected
        private void _ehNewMonitoringValues(IOnlineVarRef varRef)
        {
            // Callbacks that come in after monitoring has stopped, or while offline, are dropped.
            if (_ovr != null && IsOnline())
            {
                // The handler gets only the watch, not its index, so it searches the array by
                // reference and starts at 1 to skip the empty slot.
                for (int i = 1; i < _numMonitoringVars; i++)
                {
                    // The first slot holding this same watch object decides the index, and every
                    // display choice below depends on it.
                    if (varRef == _ovr[i])
                    {
                        // Values that are not accessible leave the previous display unchanged.
                        if (varRef.State != VarRefState.Accessible)
                            break;                      
                        
                        // real
                        if (i <= 8 && varRef.Value.GetType() == typeof(double))
                        {
                            // Only double values reach this point; indices 1 to 8 with another
                            // type are passed on to the name checks below.
                            double val = (double)(varRef.Value);
                            // The grid's data source is the table created by
                            // InitializeMonitoringTable, so that method must have run first.
                            DataTable dt = (DataTable)(dgvMonitor.DataSource);
                            // Row (i-1)/2 picks the quantity and (i+1)%2 + 1 picks the column: odd
                            // i goes to column 1 (set), even i to column 2 (actual). For i = 5,
                            // fSetAcceleration, this gives row 2, column 1.
                            dt.Rows[(i-1)/2][(i+1)%2 + 1] = val.ToString("F");
                    
                            // feed drives
                            if (i == 2)
                            {
                                // Only the actual position (index 2) moves the pictures; the set
                                // position appears in the table only.
                                pbRotaryDrive.Position = val;
                                pbLinearDrive.Position = val;
                            }
                        }
                        // AxisState
                        else if (_varname[i].Equals("nAxisState"))
                        {
                            // The state may come as a short code, which is mapped to a name, or as
                            // ready-made text, which is shown as it is.
                            if (varRef.Value.GetType() == typeof(short))
                            {
                            // Codes 0 to 7 map to fixed texts; these texts are not localized.
                            switch ((short)varRef.Value)
                            {
                                case 0:
                                    tbAxisState.Text = "power off";
                                    break;
                                case 1:
                                    tbAxisState.Text = "errorstop";
                                    break;
                                case 2:
                                    tbAxisState.Text = "stopping";
                                    break;
                                case 3:
                                    tbAxisState.Text = "standstill";
                                    break;
                                case 4:
                                    tbAxisState.Text = "discrete motion";
                                    break;
                                case 5:
                                    tbAxisState.Text = "continuous motion";
                                    break;
                                case 6:
                                    tbAxisState.Text = "synchronized motion";
                                    break;
                                case 7:
                                    tbAxisState.Text = "homing";
                                    break;
                                default:
                                    // Any other short value, including negative codes, shows a
                                    // placeholder instead of the number.
                                    tbAxisState.Text = "<invalid>";
                                    break;
                            }                           
                        }                            
                            else if (varRef.Value.GetType() == typeof(string))
                            {
                                // Text values are shown as received, with no mapping.
                                tbAxisState.Text = (string)varRef.Value;
                            }
                        }
                        // CommunicationState
                        else if (_varname[i].Equals("wCommunicationState") && varRef.Value.GetType() == typeof(UInt16))
                        {
                            // For example, 15 falls in the 10..19 range, so the box shows that
                            // range's localized text followed by " (15)".
                            UInt16 val = (UInt16)varRef.Value;
                            // 65535 and the ranges below each map to one localized text, and the
                            // raw number is always appended in parentheses. Values that match no
                            // branch (for example 30..89) show the number alone.
                            if (val == 65535)
                                tbCommunicationState.Text = Strings.GetString("CommunicationState_FFFF");
                            else if (val >=0 && val < 10)
                                tbCommunicationState.Text = Strings.GetString("CommunicationState_0_9");
                            else if (val >=10 && val < 20)
                                tbCommunicationState.Text = Strings.GetString("CommunicationState_10_19");
                            else if (val >=20 && val < 30)
                                tbCommunicationState.Text = Strings.GetString("CommunicationState_20_29");
                            else if (val == 90)
                                tbCommunicationState.Text = Strings.GetString("CommunicationState_90");
                            else if (val == 100)
                                tbCommunicationState.Text = Strings.GetString("CommunicationState_100");
                            else if (val >= 1000)
                                tbCommunicationState.Text = Strings.GetString("CommunicationState_1000");
                            else
                                tbCommunicationState.Text = "";
                            
                            // The number is appended after the text was set above, so both parts
                            // always appear together.
                            tbCommunicationState.AppendText(" (");
                            tbCommunicationState.AppendText(val.ToString());
                            tbCommunicationState.AppendText(")");
                        }
                        // Error
                        else if (_varname[i].Equals("bError"))
                        {
                            // The error icon is shown with an empty message while bError is true,
                            // and removed when the message is null.
                            epAxisError.SetError(tbAxisError, (bool)varRef.Value == true ? "" : null);
                        }
                        // ErrorID
                        else if (_varname[i].Equals("dwErrorID") && varRef.Value.GetType() == typeof(UInt32))
                        {
                            // The error ID is shown as a plain decimal number.
                            tbAxisError.Text = ((UInt32)varRef.Value).ToString();
                        }
                        // FBError
                        else if (_varname[i].Equals("fbeFBError[0].wID") && varRef.Value.GetType() == typeof(UInt16))
                        {
                            // Only the ID of the first function block error entry is watched and
                            // shown, as a decimal number.
                            tbFBError.Text = ((UInt16)varRef.Value).ToString();
                        }
                        // One watch fills one slot, so the search ends after the first match,
                        // whether or not a display was updated.
                        break;
                    }
                }
            }            
        }
        
        /// <summary>
        /// Builds a four-row, three-column table of strings: a localized quantity name and two
        /// empty value cells per row, which the handler fills later.
        /// </summary>
        private void InitializeMonitoringTable()
        {
			DataTable dt = new DataTable("monitor");
			DataColumn dc;
			// The header texts are localized, so the handler addresses columns by position (1 and
			// 2) and never by name.
			dc = new DataColumn(Strings.GetString("Variable"), Type.GetType("System.String"));
			dt.Columns.Add(dc);
			dc = new DataColumn(Strings.GetString("SetValue"), Type.GetType("System.String"));
			dt.Columns.Add(dc);
			dc = new DataColumn(Strings.GetString("ActValue"), Type.GetType("System.String"));
			dt.Columns.Add(dc);
			
			// Row order Position, Velocity, Acceleration, Torque must match the pair order in
			// _varname, since rows are addressed by index.
			DataRow dr = dt.NewRow();
			dr[0] = Strings.GetString("Position");
			dt.Rows.Add(dr);
			dr = dt.NewRow();
			dr[0] = Strings.GetString("Velocity");
			dt.Rows.Add(dr);
			dr = dt.NewRow();
			dr[0] = Strings.GetString("Acceleration");
			dt.Rows.Add(dr);
			dr = dt.NewRow();
			dr[0] = Strings.GetString("Torque");
			dt.Rows.Add(dr);

			// Binding replaces any earlier table; the grid creates its columns from the table
			// here, so the alignment lines below must come after this.
			dgvMonitor.DataSource = dt;
			// The set and actual value columns are right-aligned; column 0 keeps the default
			// alignment.
			dgvMonitor.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			dgvMonitor.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
        }
        
        /// <summary>
        /// Write-only; takes the period as text and leaves the conversion to the shared helper.
        /// </summary>
        public string RotaryPeriod
        {
            set 
            {
                bool dummy = false;
                // Converts the text to a period for the rotary drive; the status flag returned by
                // reference is not used.
                pbRotaryDrive.Period = General.CheckREALSetEP(null, null, value, true, false, false, ref dummy);    
            }
        }

        /// <summary>
        /// Write-only; the text is parsed as an IEC REAL and passed to the linear drive picture.
        /// </summary>
        public string LinearStartPos
        {
            set
            {
                // A converter is requested on every assignment; it produces the REAL value and its
                // type class through out parameters.
                IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
                TypeClass tc;
                
    			try
    			{
    				object real;
                    // Text that cannot be read as an IEC REAL is ignored and leaves the previous
                    // start position.
                    converter.GetReal(value, out real, out tc);
                    pbLinearDrive.StartPosition = (double)real;
            	}
            	catch
            	{
            	}
            }
        }
        
        /// <summary>
        /// Works like LinearStartPos, but sets the other end of the linear travel range.
        /// </summary>
        public string LinearEndPos
        {
            set
            {
                IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
                TypeClass tc;
                
    			try
    			{
    				object real;
                    converter.GetReal(value, out real, out tc);
                    // Text that cannot be read as an IEC REAL is ignored and leaves the previous
                    // end position.
                    pbLinearDrive.EndPosition = (double)real;
            	}
            	catch
            	{
            	}
            }
        }
        
        /// <summary>
        /// Watches can still report changes while the control is disposed, so the monitor is
        /// stopped before anything else is released.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
			// Stops the watchpoint monitor on every dispose path, including finalization, not only
			// when disposing is true.
			watchpointMonitor.Stop();
            if( disposing )
            {
                if(components != null)
                {
                    // The component container owns the error provider created in
                    // InitializeComponent, so disposing it releases that provider as well.
                    components.Dispose();
                }
            }
            // The base class disposes the child controls, including the drive pictures and the
            // grid.
            base.Dispose( disposing );
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OnlineControl));
            this.gbOnline = new System.Windows.Forms.GroupBox();
            this.pbLinearDrive = new _3S.ElreVia.DeviceEditorSoftMotion.LinearDrive();
            this.pbRotaryDrive = new _3S.ElreVia.DeviceEditorSoftMotion.RotaryDrive();
            this.tbCommunicationState = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.gbErrors = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tbFBError = new System.Windows.Forms.TextBox();
            this.tbAxisError = new System.Windows.Forms.TextBox();
            this.tbAxisState = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.dgvMonitor = new System.Windows.Forms.DataGridView();
            this.epAxisError = new System.Windows.Forms.ErrorProvider(this.components);
            this.gbOnline.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLinearDrive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRotaryDrive)).BeginInit();
            this.gbErrors.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMonitor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epAxisError)).BeginInit();
            this.SuspendLayout();
            // 
            // gbOnline
            // 
            this.gbOnline.Controls.Add(this.pbLinearDrive);
            this.gbOnline.Controls.Add(this.pbRotaryDrive);
            this.gbOnline.Controls.Add(this.tbCommunicationState);
            this.gbOnline.Controls.Add(this.label10);
            this.gbOnline.Controls.Add(this.gbErrors);
            this.gbOnline.Controls.Add(this.tbAxisState);
            this.gbOnline.Controls.Add(this.label7);
            this.gbOnline.Controls.Add(this.dgvMonitor);
            resources.ApplyResources(this.gbOnline, "gbOnline");
            this.gbOnline.Name = "gbOnline";
            this.gbOnline.TabStop = false;
            // 
            // pbLinearDrive
            // 
            this.pbLinearDrive.EndPosition = 0;
            resources.ApplyResources(this.pbLinearDrive, "pbLinearDrive");
            this.pbLinearDrive.Name = "pbLinearDrive";
            this.pbLinearDrive.Position = 0;
            this.pbLinearDrive.StartPosition = 0;
            this.pbLinearDrive.TabStop = false;
            // 
            // pbRotaryDrive
            // 
            resources.ApplyResources(this.pbRotaryDrive, "pbRotaryDrive");
            this.pbRotaryDrive.Name = "pbRotaryDrive";
            this.pbRotaryDrive.Period = 0;
            this.pbRotaryDrive.Position = 0;
            this.pbRotaryDrive.TabStop = false;
            // 
            // tbCommunicationState
            // 
            resources.ApplyResources(this.tbCommunicationState, "tbCommunicationState");
            this.tbCommunicationState.Name = "tbCommunicationState";
            this.tbCommunicationState.ReadOnly = true;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // gbErrors
            // 
            this.gbErrors.Controls.Add(this.label9);
            this.gbErrors.Controls.Add(this.label8);
            this.gbErrors.Controls.Add(this.tbFBError);
            this.gbErrors.Controls.Add(this.tbAxisError);
            resources.ApplyResources(this.gbErrors, "gbErrors");
            this.gbErrors.Name = "gbErrors";
            this.gbErrors.TabStop = false;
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
            // tbFBError
            // 
            resources.ApplyResources(this.tbFBError, "tbFBError");
            this.tbFBError.Name = "tbFBError";
            this.tbFBError.ReadOnly = true;
            // 
            // tbAxisError
            // 
            resources.ApplyResources(this.tbAxisError, "tbAxisError");
            this.tbAxisError.Name = "tbAxisError";
            this.tbAxisError.ReadOnly = true;
            // 
            // tbAxisState
            // 
            resources.ApplyResources(this.tbAxisState, "tbAxisState");
            this.tbAxisState.Name = "tbAxisState";
            this.tbAxisState.ReadOnly = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // dgvMonitor
            // 
            this.dgvMonitor.AllowUserToAddRows = false;
            this.dgvMonitor.AllowUserToDeleteRows = false;
            this.dgvMonitor.AllowUserToResizeColumns = false;
            this.dgvMonitor.AllowUserToResizeRows = false;
            this.dgvMonitor.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvMonitor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgvMonitor.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvMonitor.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMonitor.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            resources.ApplyResources(this.dgvMonitor, "dgvMonitor");
            this.dgvMonitor.GridColor = System.Drawing.SystemColors.Control;
            this.dgvMonitor.MultiSelect = false;
            this.dgvMonitor.Name = "dgvMonitor";
            this.dgvMonitor.ReadOnly = true;
            this.dgvMonitor.RowHeadersVisible = false;
            this.dgvMonitor.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.White;
            this.dgvMonitor.RowTemplate.Height = 18;
            this.dgvMonitor.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvMonitor.TabStop = false;
            // 
            // epAxisError
            // 
            this.epAxisError.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.epAxisError.ContainerControl = this;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbOnline);
            this.Name = "OnlineControl";
            this.gbOnline.ResumeLayout(false);
            this.gbOnline.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLinearDrive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRotaryDrive)).EndInit();
            this.gbErrors.ResumeLayout(false);
            this.gbErrors.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMonitor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epAxisError)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
}
}
