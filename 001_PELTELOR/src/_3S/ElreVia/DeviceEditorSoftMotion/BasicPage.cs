/*
 * Shows and edits the basic settings of a SoftMotion drive, which are stored as text values in the
 * host parameter set of the connector the editor points at. ReadParams copies each parameter into
 * a control while _bUpdatingData is set. It then validates the inputs, hides or disables the
 * controls that do not apply, and passes the limits and axis type to the embedded OnlineControl.
 * Every input control raises _ehDataChanged, which writes all control values back to the
 * parameters and then runs the same validation and visibility steps. AllNeededParamsPresent adds
 * any missing core parameters so the reads and writes find them. While the OnlineControl is
 * monitoring, the settings groups are locked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;

using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.DeviceEditor;


namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// This usercontrol is a page in the global devicesettings. It is viewed when
	/// at the ElreVia devicetree the Node "Device (SoftMotion) Settings" under the SoftMotion-Node is selected.
	/// </summary>
    public class BasicPage : System.Windows.Forms.UserControl, IEditorPage, IEditorPageAppearance
		{
			private GroupBox gbIdentification;
			private TextBox 
                tbName,
                tbID;
			private Label 
                label3,
                label1;
			private GroupBox 
                gbAxisType;
			private RadioButton 
                rbLinear,
                rbRotary;
			private GroupBox gbLinearSettings;
			private TextBox 
                tbSWLimitNeg,
                tbSWLimitPos;
			private Label 
                label2,
                label4;
			private System.ComponentModel.IContainer components;
			private CheckBox cbSWLimitsActive;
			/// <summary>
			/// Supplies the ConnectorEditorFrame and ConnectorId that every read, write and
			/// parameter check uses to look up the connector again.
			/// </summary>
			private SoftMotionEditor _editor;
			/// <summary>
			/// Each provider shows errors for one text box only: the negative limit, positive
			/// limit, period and ID boxes, in that order.
			/// </summary>
			private ErrorProvider 
                epSWLimitNeg,
                epSWLimitPos,
                epPositionPeriod,
                epID;
			private GroupBox gbRotarySettings;
			private Label label6;
			private TextBox tbPositionPeriod;
			private GroupBox gbVelocityRamp;
			private TextBox tbJerk;
			private Label label5;
			private ErrorProvider epJerk;
			private RadioButton 
                rbVelTrapez,
                rbVelSin2;
			private RadioButton rbVelParabolic;
			private ErrorProvider epName;
			private CheckBox cbVirtual;
			private GroupBox groupBox1;
			private Label label12;
			private TextBox tbSWMaxVelocity;
			private Label label14;
			private TextBox tbSWMaxDeceleration;
			private Label label13;
			private TextBox tbSWMaxAcceleration;
			/// <summary>
			/// Error markers for the three maximum value boxes, set by CheckIfInputsCorrect.
			/// </summary>
			private ErrorProvider 
                epCAVelocity,
                epCAAcceleration,
                epCADeceleration;
			/// <summary>
			/// Shared guard between ReadParams and _ehDataChanged. While it is true, control events
			/// do not write to the parameters and do not start a nested load.
			/// </summary>
			private bool _bUpdatingData = false;
			private ToolTip toolTip1;
			private GroupBox gbPositionLag;
			private ComboBox cbPositionLagModes;
			private TextBox tbMaxPosLag;
			private Label label7;
			private ErrorProvider epMaxPosLag;
			/// <summary>
			/// Embedded online and monitoring view. It is created in InitializeComponent and gets
			/// the axis type and limit texts from ReadParams, HidePassiveElements and the
			/// StartMonitoring handler.
			/// </summary>
			OnlineControl oc;

			public BasicPage(SoftMotionEditor editor)
			{
				InitializeComponent();

				// The item order sets the index that is read from and written to
				// ECHECKPOSITIONLAG, so None must stay at 0, Disable at 1, Halt at 2 and Enable at
				// 3.
				this.cbPositionLagModes.Items.AddRange(new object[]{
					Strings.GetString("LagMode_None"),
					Strings.GetString("LagMode_Disable"),
					Strings.GetString("LagMode_Halt"),
					Strings.GetString("LagMode_Enable")});

				// oc already exists here because InitializeComponent creates it. Each time
				// monitoring starts, the handler copies the current limits, period and axis type
				// into the monitor, then locks the editing groups until monitoring stops.
				oc.StartMonitoring+= delegate(object o, EventArgs ea)
				                     {
										 oc.RotaryPeriod    = tbPositionPeriod.Text;
										 oc.LinearStartPos  = tbSWLimitNeg.Text;
										 oc.LinearEndPos    = tbSWLimitPos.Text;
										 oc.ShowLinearDrive = rbLinear.Checked;
										 oc.ShowRotaryDrive = rbRotary.Checked;
										 EnableElements(false);
				                     };
				oc.StopMonitoring += delegate(object o, EventArgs ea) { EnableElements(true); };
				// oc gets the editor only after both monitoring handlers are subscribed.
				oc.Editor = editor;

				rbVelParabolic.Enabled = false; //Parabolic Ramp is currently not implemented!
				
				_editor = editor;

				// Editing starts locked if the device is already online when the page is built.
				EnableElements(!oc.IsOnline());
			}

			
			// Provide/Add non existing but needed Parameter(s)
			public bool AllNeededParamsPresent()
			{
				// The two arrays below are parallel, so index i of the type array is the IEC type
				// for parameter i. Example: index 2 pairs MOVEMENTTYPE with std:INT. A new
				// parameter must go into both arrays at the same position.
				IConnector connector         = this._editor.ConnectorEditorFrame.GetConnector(this._editor.ConnectorId, false);
				uint[] arrgu32Needed         = new uint[]{DeviceParameter.DRIVEID,
							                              DeviceParameter.VIRTUAL,
							                              DeviceParameter.MOVEMENTTYPE,
			                                              DeviceParameter.POSITIONPERIOD,
			                                              DeviceParameter.SWLIMITENABLE,
			                                              DeviceParameter.SWLIMITPOSITIVE,
			                                              DeviceParameter.SWLIMITNEGATIVE,
							                              DeviceParameter.RAMPTYPE,
														  DeviceParameter.RAMPJERK,
														  DeviceParameter.SWMAXVELOCITY,
													      DeviceParameter.SWMAXACCELERATION,
														  DeviceParameter.SWMAXDECELERATION};
		 	 	 	 	 	 	 	 	  
				string[] arrstrType = new string[] { "std:WORD",
													 "std:BOOL",
													 "std:INT",
													 "std:LREAL",
													 "std:BOOL",
													 "std:LREAL",
													 "std:LREAL",
													 "std:INT",
													 "std:LREAL",
													 "std:LREAL",
													 "std:LREAL",
													 "std:LREAL"};
		
				// Parameters that already exist are left as they are. A missing one is added with
				// its numeric ID as its name, the two access rights shown and its type from the
				// parallel array.
				for (int i = 0; i < arrgu32Needed.Length; i++)
				{
					if (connector.HostParameterSet.GetParameter(arrgu32Needed[i]) == null)
					{
						// The first failed add returns false at once. Parameters added earlier in
						// the loop stay in the set.
						if (connector.HostParameterSet.AddParameter(arrgu32Needed[i], arrgu32Needed[i].ToString(),
							AccessRight.ReadOnly,
							AccessRight.Unrestricted,
							ChannelType.Unspecified,
							arrstrType[i]) == null)
							return false;
					}
				}

				// Reached when every listed parameter was already present or was added.
				return true;
			}
		

			/// <summary>
			/// Clean up any resources being used.
			/// </summary>
			protected override void Dispose( bool disposing )
			{
				// Only managed children in components are released here, and only on an explicit
				// dispose.
				if( disposing )
				{
					if( components != null )
						components.Dispose();
				}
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
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicPage));
				this.gbIdentification = new System.Windows.Forms.GroupBox();
				this.tbName = new System.Windows.Forms.TextBox();
				this.label3 = new System.Windows.Forms.Label();
				this.label1 = new System.Windows.Forms.Label();
				this.tbID = new System.Windows.Forms.TextBox();
				this.gbAxisType = new System.Windows.Forms.GroupBox();
				this.gbPositionLag = new System.Windows.Forms.GroupBox();
				this.label7 = new System.Windows.Forms.Label();
				this.cbPositionLagModes = new System.Windows.Forms.ComboBox();
				this.tbMaxPosLag = new System.Windows.Forms.TextBox();
				this.groupBox1 = new System.Windows.Forms.GroupBox();
				this.tbSWMaxVelocity = new System.Windows.Forms.TextBox();
				this.label14 = new System.Windows.Forms.Label();
				this.tbSWMaxDeceleration = new System.Windows.Forms.TextBox();
				this.label13 = new System.Windows.Forms.Label();
				this.tbSWMaxAcceleration = new System.Windows.Forms.TextBox();
				this.label12 = new System.Windows.Forms.Label();
				this.cbVirtual = new System.Windows.Forms.CheckBox();
				this.gbLinearSettings = new System.Windows.Forms.GroupBox();
				this.cbSWLimitsActive = new System.Windows.Forms.CheckBox();
				this.label4 = new System.Windows.Forms.Label();
				this.label2 = new System.Windows.Forms.Label();
				this.tbSWLimitPos = new System.Windows.Forms.TextBox();
				this.tbSWLimitNeg = new System.Windows.Forms.TextBox();
				this.rbLinear = new System.Windows.Forms.RadioButton();
				this.rbRotary = new System.Windows.Forms.RadioButton();
				this.gbRotarySettings = new System.Windows.Forms.GroupBox();
				this.label6 = new System.Windows.Forms.Label();
				this.tbPositionPeriod = new System.Windows.Forms.TextBox();
				this.epSWLimitNeg = new System.Windows.Forms.ErrorProvider(this.components);
				this.epSWLimitPos = new System.Windows.Forms.ErrorProvider(this.components);
				this.epPositionPeriod = new System.Windows.Forms.ErrorProvider(this.components);
				this.epID = new System.Windows.Forms.ErrorProvider(this.components);
				this.gbVelocityRamp = new System.Windows.Forms.GroupBox();
				this.rbVelParabolic = new System.Windows.Forms.RadioButton();
				this.label5 = new System.Windows.Forms.Label();
				this.tbJerk = new System.Windows.Forms.TextBox();
				this.rbVelSin2 = new System.Windows.Forms.RadioButton();
				this.rbVelTrapez = new System.Windows.Forms.RadioButton();
				this.epJerk = new System.Windows.Forms.ErrorProvider(this.components);
				this.epName = new System.Windows.Forms.ErrorProvider(this.components);
				this.epCAVelocity = new System.Windows.Forms.ErrorProvider(this.components);
				this.epCAAcceleration = new System.Windows.Forms.ErrorProvider(this.components);
				this.epCADeceleration = new System.Windows.Forms.ErrorProvider(this.components);
				this.oc = new _3S.ElreVia.DeviceEditorSoftMotion.OnlineControl();
				this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
				this.epMaxPosLag = new System.Windows.Forms.ErrorProvider(this.components);
				this.gbIdentification.SuspendLayout();
				this.gbAxisType.SuspendLayout();
				this.gbPositionLag.SuspendLayout();
				this.groupBox1.SuspendLayout();
				this.gbLinearSettings.SuspendLayout();
				this.gbRotarySettings.SuspendLayout();
				((System.ComponentModel.ISupportInitialize)(this.epSWLimitNeg)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.epSWLimitPos)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.epPositionPeriod)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.epID)).BeginInit();
				this.gbVelocityRamp.SuspendLayout();
				((System.ComponentModel.ISupportInitialize)(this.epJerk)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.epName)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.epCAVelocity)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.epCAAcceleration)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.epCADeceleration)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.epMaxPosLag)).BeginInit();
				this.SuspendLayout();
				// 
				// gbIdentification
				// 
				this.gbIdentification.Controls.Add(this.tbName);
				this.gbIdentification.Controls.Add(this.label3);
				this.gbIdentification.Controls.Add(this.label1);
				this.gbIdentification.Controls.Add(this.tbID);
				resources.ApplyResources(this.gbIdentification, "gbIdentification");
				this.gbIdentification.Name = "gbIdentification";
				this.gbIdentification.TabStop = false;
				// 
				// tbName
				// 
				resources.ApplyResources(this.tbName, "tbName");
				this.tbName.Name = "tbName";
				this.tbName.TextChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// label3
				// 
				resources.ApplyResources(this.label3, "label3");
				this.label3.Name = "label3";
				// 
				// label1
				// 
				resources.ApplyResources(this.label1, "label1");
				this.label1.Name = "label1";
				// 
				// tbID
				// 
				resources.ApplyResources(this.tbID, "tbID");
				this.tbID.Name = "tbID";
				this.tbID.TextChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// gbAxisType
				// 
				this.gbAxisType.Controls.Add(this.gbPositionLag);
				this.gbAxisType.Controls.Add(this.groupBox1);
				this.gbAxisType.Controls.Add(this.cbVirtual);
				this.gbAxisType.Controls.Add(this.gbLinearSettings);
				this.gbAxisType.Controls.Add(this.rbLinear);
				this.gbAxisType.Controls.Add(this.rbRotary);
				this.gbAxisType.Controls.Add(this.gbRotarySettings);
				resources.ApplyResources(this.gbAxisType, "gbAxisType");
				this.gbAxisType.Name = "gbAxisType";
				this.gbAxisType.TabStop = false;
				// 
				// gbPositionLag
				// 
				this.gbPositionLag.Controls.Add(this.label7);
				this.gbPositionLag.Controls.Add(this.cbPositionLagModes);
				this.gbPositionLag.Controls.Add(this.tbMaxPosLag);
				resources.ApplyResources(this.gbPositionLag, "gbPositionLag");
				this.gbPositionLag.Name = "gbPositionLag";
				this.gbPositionLag.TabStop = false;
				// 
				// label7
				// 
				resources.ApplyResources(this.label7, "label7");
				this.label7.Name = "label7";
				// 
				// cbPositionLagModes
				// 
				this.cbPositionLagModes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				resources.ApplyResources(this.cbPositionLagModes, "cbPositionLagModes");
				this.cbPositionLagModes.Name = "cbPositionLagModes";
				this.cbPositionLagModes.SelectedIndexChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// tbMaxPosLag
				// 
				resources.ApplyResources(this.tbMaxPosLag, "tbMaxPosLag");
				this.tbMaxPosLag.Name = "tbMaxPosLag";
				this.tbMaxPosLag.TextChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// groupBox1
				// 
				this.groupBox1.Controls.Add(this.tbSWMaxVelocity);
				this.groupBox1.Controls.Add(this.label14);
				this.groupBox1.Controls.Add(this.tbSWMaxDeceleration);
				this.groupBox1.Controls.Add(this.label13);
				this.groupBox1.Controls.Add(this.tbSWMaxAcceleration);
				this.groupBox1.Controls.Add(this.label12);
				resources.ApplyResources(this.groupBox1, "groupBox1");
				this.groupBox1.Name = "groupBox1";
				this.groupBox1.TabStop = false;
				// 
				// tbSWMaxVelocity
				// 
				resources.ApplyResources(this.tbSWMaxVelocity, "tbSWMaxVelocity");
				this.tbSWMaxVelocity.Name = "tbSWMaxVelocity";
				this.tbSWMaxVelocity.TextChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// label14
				// 
				resources.ApplyResources(this.label14, "label14");
				this.label14.Name = "label14";
				// 
				// tbSWMaxDeceleration
				// 
				resources.ApplyResources(this.tbSWMaxDeceleration, "tbSWMaxDeceleration");
				this.tbSWMaxDeceleration.Name = "tbSWMaxDeceleration";
				this.tbSWMaxDeceleration.TextChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// label13
				// 
				resources.ApplyResources(this.label13, "label13");
				this.label13.Name = "label13";
				// 
				// tbSWMaxAcceleration
				// 
				resources.ApplyResources(this.tbSWMaxAcceleration, "tbSWMaxAcceleration");
				this.tbSWMaxAcceleration.Name = "tbSWMaxAcceleration";
				this.tbSWMaxAcceleration.TextChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// label12
				// 
				resources.ApplyResources(this.label12, "label12");
				this.label12.Name = "label12";
				// 
				// cbVirtual
				// 
				resources.ApplyResources(this.cbVirtual, "cbVirtual");
				this.cbVirtual.Name = "cbVirtual";
				this.cbVirtual.UseVisualStyleBackColor = true;
				this.cbVirtual.CheckedChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// gbLinearSettings
				// 
				this.gbLinearSettings.Controls.Add(this.cbSWLimitsActive);
				this.gbLinearSettings.Controls.Add(this.label4);
				this.gbLinearSettings.Controls.Add(this.label2);
				this.gbLinearSettings.Controls.Add(this.tbSWLimitPos);
				this.gbLinearSettings.Controls.Add(this.tbSWLimitNeg);
				resources.ApplyResources(this.gbLinearSettings, "gbLinearSettings");
				this.gbLinearSettings.Name = "gbLinearSettings";
				this.gbLinearSettings.TabStop = false;
				// 
				// cbSWLimitsActive
				// 
				resources.ApplyResources(this.cbSWLimitsActive, "cbSWLimitsActive");
				this.cbSWLimitsActive.Name = "cbSWLimitsActive";
				this.cbSWLimitsActive.CheckedChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// label4
				// 
				resources.ApplyResources(this.label4, "label4");
				this.label4.Name = "label4";
				// 
				// label2
				// 
				resources.ApplyResources(this.label2, "label2");
				this.label2.Name = "label2";
				// 
				// tbSWLimitPos
				// 
				resources.ApplyResources(this.tbSWLimitPos, "tbSWLimitPos");
				this.tbSWLimitPos.Name = "tbSWLimitPos";
				this.tbSWLimitPos.TextChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// tbSWLimitNeg
				// 
				resources.ApplyResources(this.tbSWLimitNeg, "tbSWLimitNeg");
				this.tbSWLimitNeg.Name = "tbSWLimitNeg";
				this.tbSWLimitNeg.TextChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// rbLinear
				// 
				resources.ApplyResources(this.rbLinear, "rbLinear");
				this.rbLinear.Name = "rbLinear";
				this.rbLinear.CheckedChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// rbRotary
				// 
				resources.ApplyResources(this.rbRotary, "rbRotary");
				this.rbRotary.Name = "rbRotary";
				this.rbRotary.CheckedChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// gbRotarySettings
				// 
				this.gbRotarySettings.Controls.Add(this.label6);
				this.gbRotarySettings.Controls.Add(this.tbPositionPeriod);
				resources.ApplyResources(this.gbRotarySettings, "gbRotarySettings");
				this.gbRotarySettings.Name = "gbRotarySettings";
				this.gbRotarySettings.TabStop = false;
				// 
				// label6
				// 
				resources.ApplyResources(this.label6, "label6");
				this.label6.Name = "label6";
				// 
				// tbPositionPeriod
				// 
				resources.ApplyResources(this.tbPositionPeriod, "tbPositionPeriod");
				this.tbPositionPeriod.Name = "tbPositionPeriod";
				this.tbPositionPeriod.TextChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// epSWLimitNeg
				// 
				this.epSWLimitNeg.ContainerControl = this;
				// 
				// epSWLimitPos
				// 
				this.epSWLimitPos.ContainerControl = this;
				// 
				// epPositionPeriod
				// 
				this.epPositionPeriod.ContainerControl = this;
				// 
				// epID
				// 
				this.epID.ContainerControl = this;
				// 
				// gbVelocityRamp
				// 
				this.gbVelocityRamp.Controls.Add(this.rbVelParabolic);
				this.gbVelocityRamp.Controls.Add(this.label5);
				this.gbVelocityRamp.Controls.Add(this.tbJerk);
				this.gbVelocityRamp.Controls.Add(this.rbVelSin2);
				this.gbVelocityRamp.Controls.Add(this.rbVelTrapez);
				resources.ApplyResources(this.gbVelocityRamp, "gbVelocityRamp");
				this.gbVelocityRamp.Name = "gbVelocityRamp";
				this.gbVelocityRamp.TabStop = false;
				// 
				// rbVelParabolic
				// 
				resources.ApplyResources(this.rbVelParabolic, "rbVelParabolic");
				this.rbVelParabolic.Name = "rbVelParabolic";
				this.rbVelParabolic.CheckedChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// label5
				// 
				resources.ApplyResources(this.label5, "label5");
				this.label5.Name = "label5";
				// 
				// tbJerk
				// 
				this.tbJerk.Cursor = System.Windows.Forms.Cursors.SizeNESW;
				resources.ApplyResources(this.tbJerk, "tbJerk");
				this.tbJerk.Name = "tbJerk";
				this.toolTip1.SetToolTip(this.tbJerk, resources.GetString("tbJerk.ToolTip"));
				this.tbJerk.TextChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// rbVelSin2
				// 
				resources.ApplyResources(this.rbVelSin2, "rbVelSin2");
				this.rbVelSin2.Name = "rbVelSin2";
				this.rbVelSin2.CheckedChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// rbVelTrapez
				// 
				resources.ApplyResources(this.rbVelTrapez, "rbVelTrapez");
				this.rbVelTrapez.Name = "rbVelTrapez";
				this.rbVelTrapez.CheckedChanged += new System.EventHandler(this._ehDataChanged);
				// 
				// epJerk
				// 
				this.epJerk.ContainerControl = this;
				// 
				// epName
				// 
				this.epName.ContainerControl = this;
				// 
				// epCAVelocity
				// 
				this.epCAVelocity.ContainerControl = this;
				// 
				// epCAAcceleration
				// 
				this.epCAAcceleration.ContainerControl = this;
				// 
				// epCADeceleration
				// 
				this.epCADeceleration.ContainerControl = this;
				// 
				// oc
				// 
				resources.ApplyResources(this.oc, "oc");
				this.oc.Name = "oc";
				this.oc.ShowLinearDrive = false;
				this.oc.ShowRotaryDrive = false;
				// 
				// epMaxPosLag
				// 
				this.epMaxPosLag.ContainerControl = this;
				// 
				// BasicPage
				// 
				this.Controls.Add(this.oc);
				this.Controls.Add(this.gbVelocityRamp);
				this.Controls.Add(this.gbAxisType);
				this.Controls.Add(this.gbIdentification);
				this.Name = "BasicPage";
				resources.ApplyResources(this, "$this");
				this.gbIdentification.ResumeLayout(false);
				this.gbIdentification.PerformLayout();
				this.gbAxisType.ResumeLayout(false);
				this.gbAxisType.PerformLayout();
				this.gbPositionLag.ResumeLayout(false);
				this.gbPositionLag.PerformLayout();
				this.groupBox1.ResumeLayout(false);
				this.groupBox1.PerformLayout();
				this.gbLinearSettings.ResumeLayout(false);
				this.gbLinearSettings.PerformLayout();
				this.gbRotarySettings.ResumeLayout(false);
				this.gbRotarySettings.PerformLayout();
				((System.ComponentModel.ISupportInitialize)(this.epSWLimitNeg)).EndInit();
				((System.ComponentModel.ISupportInitialize)(this.epSWLimitPos)).EndInit();
				((System.ComponentModel.ISupportInitialize)(this.epPositionPeriod)).EndInit();
				((System.ComponentModel.ISupportInitialize)(this.epID)).EndInit();
				this.gbVelocityRamp.ResumeLayout(false);
				this.gbVelocityRamp.PerformLayout();
				((System.ComponentModel.ISupportInitialize)(this.epJerk)).EndInit();
				((System.ComponentModel.ISupportInitialize)(this.epName)).EndInit();
				((System.ComponentModel.ISupportInitialize)(this.epCAVelocity)).EndInit();
				((System.ComponentModel.ISupportInitialize)(this.epCAAcceleration)).EndInit();
				((System.ComponentModel.ISupportInitialize)(this.epCADeceleration)).EndInit();
				((System.ComponentModel.ISupportInitialize)(this.epMaxPosLag)).EndInit();
				this.ResumeLayout(false);

			}
			#endregion

			/// <summary>
			/// Only the three settings groups are switched. oc stays usable, so monitoring can
			/// still be stopped.
			/// </summary>
			private void EnableElements(bool b)
			{
				gbAxisType.Enabled = b;
				gbIdentification.Enabled = b;
				gbVelocityRamp.Enabled = b;
			}

			#region IEditorPage implementierung

			/// <summary>
			/// The three login hooks do nothing on this page. Locking depends on oc's monitoring
			/// events and the online check in the constructor.
			/// </summary>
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
			/// Load device data.
			/// </summary>
			public void ReadParams()
			{
				// These receive the boxed value and type class from each conv.GetInteger call and
				// are reused for every integer parameter.
				object      oValue = null; 
				TypeClass   tClass = default(TypeClass);

				// load device data
				if (!_bUpdatingData && this._editor.ConnectorEditorFrame != null)
				{			 
					// Setting the fields below fires _ehDataChanged. While this flag is set, that
					// handler returns at once, so loading does not write values back.
					_bUpdatingData                 = true;

					IConnector connector         = this._editor.ConnectorEditorFrame.GetConnector(this._editor.ConnectorId, false);
					// Turns stored IEC text into values. Only its GetInteger is used here.
					IConverterFromIEC conv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

					// If any parameter here is missing or cannot be parsed, the fields after it
					// keep their old content. The position lag block has its own try so it is
					// still read.
					try
					{
						///////////////////////////////////////////
						// show the correct axis type
						tbID.Text                  = connector.HostParameterSet.GetParameter(DeviceParameter.DRIVEID).Value;
				
						conv.GetInteger(connector.HostParameterSet.GetParameter(DeviceParameter.MOVEMENTTYPE).Value, out oValue, out tClass);
						// The boxed integer is turned back into a string and parsed, so any
						// integer type the converter returns ends up as a long.
						long lValue                = Int64.Parse(oValue.ToString());
					
						// 0 means rotary and 1 means linear. Any other value leaves both
						// unchecked, and HidePassiveElements then shows the rotary group.
						rbRotary.Checked           = (lValue == 0);
						rbLinear.Checked           = (lValue == 1);

						///////////////////////////////////////////
						// fill LinearSettings
						cbSWLimitsActive.Checked   = (connector.HostParameterSet.GetParameter(DeviceParameter.SWLIMITENABLE).Value.ToUpper().Equals("TRUE"));
						tbSWLimitNeg.Text          = connector.HostParameterSet.GetParameter(DeviceParameter.SWLIMITNEGATIVE).Value;
						tbSWLimitPos.Text          = connector.HostParameterSet.GetParameter(DeviceParameter.SWLIMITPOSITIVE).Value;
					
						tbPositionPeriod.Text      = connector.HostParameterSet.GetParameter(DeviceParameter.POSITIONPERIOD).Value;

						tbJerk.Text                = connector.HostParameterSet.GetParameter(DeviceParameter.RAMPJERK).Value;
					
						conv.GetInteger(connector.HostParameterSet.GetParameter(DeviceParameter.RAMPTYPE).Value, out oValue, out tClass);
						lValue                     = Int64.Parse(oValue.ToString());
					
						// 0 is trapezoid, 1 is sin², 2 is parabolic. Value 2 checks rbVelParabolic
						// even though it is disabled.
						rbVelTrapez.Checked        = (lValue == 0);
						rbVelSin2.Checked          = (lValue == 1);
						rbVelParabolic.Checked     = (lValue == 2);

						cbVirtual.Checked          = (connector.HostParameterSet.GetParameter(DeviceParameter.VIRTUAL).Value.ToUpper().Equals("TRUE"));
						
						// The virtual flag can only be changed when its access right is
						// Unrestricted.
						cbVirtual.Enabled          = (connector.HostParameterSet.GetParameter(DeviceParameter.VIRTUAL).GetAccessRight(false) == AccessRight.Unrestricted);

						tbSWMaxVelocity.Text       = connector.HostParameterSet.GetParameter(DeviceParameter.SWMAXVELOCITY).Value;
						tbSWMaxAcceleration.Text   = connector.HostParameterSet.GetParameter(DeviceParameter.SWMAXACCELERATION).Value;
						tbSWMaxDeceleration.Text   = connector.HostParameterSet.GetParameter(DeviceParameter.SWMAXDECELERATION).Value;
					}
					catch {}

					try
					{
                        // position lag:
                        conv.GetInteger(connector.HostParameterSet.GetParameter(DeviceParameter.ECHECKPOSITIONLAG).Value, out oValue, out tClass);
                        // A stored value outside 0..3 throws here. tbMaxPosLag is then not filled.
                        cbPositionLagModes.SelectedIndex = Int32.Parse(oValue.ToString());


                        tbMaxPosLag.Text = connector.HostParameterSet.GetParameter(DeviceParameter.MAXPOSITIONLAG).Value;
					}
					catch
					{}

                    // These two parameters are not in AllNeededParamsPresent, so the group is
                    // hidden when either one, or the connector, is absent.
                    if ((connector?.HostParameterSet.GetParameter(DeviceParameter.MAXPOSITIONLAG) == null) ||
                        (connector?.HostParameterSet.GetParameter(DeviceParameter.ECHECKPOSITIONLAG) == null))
                        gbPositionLag.Visible = false;
                    else
                        gbPositionLag.Visible = true;

				

					//////////////////////////////////
					_bUpdatingData = false;
					// The guard is cleared before validation. Error markers therefore reflect the
					// loaded values, and later user edits are written back again.
					CheckIfInputsCorrect();
					HidePassiveElements();
					
					//	Send data to mini online screen as well:
					oc.RotaryPeriod             = tbPositionPeriod.Text;
					oc.LinearStartPos           = tbSWLimitNeg.Text;
					oc.LinearEndPos             = tbSWLimitPos.Text;
					oc.ShowLinearDrive          = rbLinear.Checked;
					oc.ShowRotaryDrive          = rbRotary.Checked;
				}
			}
			
			#region CheckIfInputsAreCorrect
			/// <summary>
			/// Check, if something is wrong with the inputs in the textboxes
			/// </summary>
			/// <returns></returns>
			private bool CheckIfInputsCorrect()
			{
				// Every check below that fails sets bOk to false through ref. No check resets it,
				// so one failure makes the whole result false.
				bool bOk = true;
				double dNeg = 0;
				double dPos = 0;
				CultureInfo culture = new CultureInfo("en-US");
				TypeClass tclass = default(TypeClass);
				object o = default(object);

				// Used only to test whether the ID text is a valid IEC integer.
				IConverterFromIEC conv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
				
				// The parsed values of the two limits are kept for the order comparison below.
				dNeg = General.CheckREALSetEP(epSWLimitNeg, tbSWLimitNeg, tbSWLimitNeg.Text, true, true, true, ref bOk);

				dPos          = General.CheckREALSetEP(epSWLimitPos, tbSWLimitPos, tbSWLimitPos.Text, true, true, true, ref bOk);

				// The order is compared only when both fields passed their own check, so a parse
				// error message is not overwritten. Example: -10 and 5 pass; 20 and 5 mark both
				// fields.
				if (dNeg > dPos && (epSWLimitNeg.GetError(tbSWLimitNeg) == "") && (epSWLimitPos.GetError(tbSWLimitPos) == ""))
				{
					bOk = false;
					epSWLimitNeg.SetError(tbSWLimitNeg, Strings.GetString("NegativeValueLessPositive"));
					epSWLimitPos.SetError(tbSWLimitPos, Strings.GetString("NegativeValueLessPositive"));
				}

				// Only the error marker matters here. The parsed period value is discarded.
				General.CheckREALSetEP(epPositionPeriod, tbPositionPeriod, tbPositionPeriod.Text, true, false, false, ref bOk);

				try
				{
					// The ID is valid when the IEC converter reads it as an integer. Any exception
					// marks it as wrong.
					conv.GetInteger(tbID.Text, out o, out tclass);
					epID.SetError(tbID, null);
				}
				catch
				{
					bOk = false;
					epID.SetError(tbID, Strings.GetString("NoCorrectIDValue"));
				}
				
				// Jerk matters only for non-trapezoid ramps. For a trapezoid ramp its error is
				// cleared, and HidePassiveElements disables the box.
				if (rbVelTrapez.Checked == false)
				    General.CheckREALSetEP(epJerk, tbJerk, tbJerk.Text, true, false, false, ref bOk);
				else
					epJerk.SetError(tbJerk, null);
				
				// Fewer than 16 characters, so at most 15 are allowed.
				if (tbName.Text.Length < 16) // DEVICE_NAME_LEN
					epName.SetError(tbName, null);
				else
				{
					bOk = false;
					epName.SetError(tbName, Strings.GetString("MaxChars15"));
				}

				// The three maximum values are each checked the same way, with their own error
				// providers.
				General.CheckREALSetEP(epCAVelocity, tbSWMaxVelocity, tbSWMaxVelocity.Text, true, false, false, ref bOk);
				General.CheckREALSetEP(epCAAcceleration, tbSWMaxAcceleration, tbSWMaxAcceleration.Text, true, false, false, ref bOk);
				General.CheckREALSetEP(epCADeceleration, tbSWMaxDeceleration, tbSWMaxDeceleration.Text, true, false, false, ref bOk);

				// The maximum lag is checked whatever lag mode is selected and whether or not its
				// group is visible.
				General.CheckREALSetEP(epMaxPosLag, tbMaxPosLag, tbMaxPosLag.Text, true, false, false, ref bOk);

				return bOk;
			}
			#endregion
			
			/// <summary>
			/// Called after every load and every edit. It keeps visibility and enabled states in
			/// line with the radio buttons and the lag mode.
			/// </summary>
			private void HidePassiveElements()
			{
				///////////////////////////////////////////
				// display the correct AxisType Setting groupbox
				if (rbLinear.Checked)
				{
					// Only one axis settings group is visible at a time. Rotary is the fallback
					// whenever linear is not checked.
					gbLinearSettings.Visible = true;
					gbRotarySettings.Visible = false;
				}
				else
				{
					gbLinearSettings.Visible = false;
					gbRotarySettings.Visible = true;
				}

				// oc gets both flags separately. If neither button is checked, neither drive view
				// is shown, even though the rotary group is visible.
				oc.ShowLinearDrive           = rbLinear.Checked;
				oc.ShowRotaryDrive           = rbRotary.Checked;

				// The jerk box is editable only for sine² or parabolic ramps, which matches when
				// CheckIfInputsCorrect validates it.
				tbJerk.Enabled               = !rbVelTrapez.Checked;

				// Index 0 is None, so no lag limit applies. With nothing selected (-1) the box
				// stays enabled.
				if (cbPositionLagModes.SelectedIndex == 0)
					tbMaxPosLag.Enabled = false;
				else
					tbMaxPosLag.Enabled = true;
			}
		
			#endregion

		
		
			#region change controls
			/// <summary>
			/// All input controls share this handler. Every change rewrites the whole parameter set
			/// from the current control values, even values that fail validation.
			/// CheckIfInputsCorrect only marks the errors afterwards.
			/// </summary>
			private void _ehDataChanged(System.Object sender, EventArgs e)
			{
				// Changes made while a load or write is in progress are ignored here. This covers
				// the many events that ReadParams raises.
				if (!_bUpdatingData)
				{
					// Blocks re-entry while parameters are written or reloaded.
					_bUpdatingData = true;
					
					// Used only to format the two checkbox states as IEC boolean text.
					IConverterToIEC converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Collapsed_DisplayedValue);
					// Unlike the lookups in ReadParams and AllNeededParamsPresent, this one passes
					// true.
					IConnector connector = this._editor.ConnectorEditorFrame.GetConnector(this._editor.ConnectorId, true);
					if (connector != null)
					{
						///////////////////////////////////////////
						// save device data
						try
						{
							// If any parameter in this block is missing, the write stops there.
							// The values after it are not saved, and the exception is swallowed.
							connector.HostParameterSet.GetParameter(DeviceParameter.DRIVEID).Value            = tbID.Text;
							connector.HostParameterSet.GetParameter(DeviceParameter.VIRTUAL).Value            = converter.GetBoolean(cbVirtual.Checked);
							// Rotary writes 0, and anything else writes 1. If neither button is
							// checked, the axis is saved as linear.
							connector.HostParameterSet.GetParameter(DeviceParameter.MOVEMENTTYPE).Value       = ((rbRotary.Checked) ? "0" : "1"); 
						
							connector.HostParameterSet.GetParameter(DeviceParameter.SWLIMITENABLE).Value       = converter.GetBoolean(cbSWLimitsActive.Checked);
							connector.HostParameterSet.GetParameter(DeviceParameter.SWLIMITNEGATIVE).Value     = tbSWLimitNeg.Text;
							connector.HostParameterSet.GetParameter(DeviceParameter.SWLIMITPOSITIVE).Value     = tbSWLimitPos.Text;
					
							connector.HostParameterSet.GetParameter(DeviceParameter.POSITIONPERIOD).Value       = tbPositionPeriod.Text;

							connector.HostParameterSet.GetParameter(DeviceParameter.RAMPJERK).Value             = tbJerk.Text; 
							// Trapezoid wins first, then parabolic. Example: neither checked gives
							// "1", so the axis is saved as sine².
							connector.HostParameterSet.GetParameter(DeviceParameter.RAMPTYPE).Value             = ((rbVelTrapez.Checked) ? "0" : (rbVelParabolic.Checked) ? "2" : "1");

							connector.HostParameterSet.GetParameter(DeviceParameter.SWMAXVELOCITY).Value       = tbSWMaxVelocity.Text;
							connector.HostParameterSet.GetParameter(DeviceParameter.SWMAXACCELERATION).Value   = tbSWMaxAcceleration.Text;
							connector.HostParameterSet.GetParameter(DeviceParameter.SWMAXDECELERATION).Value   = tbSWMaxDeceleration.Text;
						}
						catch {}
						
						// Kept in its own try so that missing position lag parameters do not stop
						// the values above from being saved.
						try
						{
							// The combo index is written as is, so with nothing selected the text
							// "-1" is stored.
							connector.HostParameterSet.GetParameter(DeviceParameter.ECHECKPOSITIONLAG).Value = cbPositionLagModes.SelectedIndex.ToString();
							connector.HostParameterSet.GetParameter(DeviceParameter.MAXPOSITIONLAG).Value    = tbMaxPosLag.Text;
						}
						catch {}

					}
					else
					{
						// Without a connector nothing is saved. The guard is cleared first so
						// ReadParams does not skip and can reload the controls from whatever the
						// frame now provides.
						_bUpdatingData = false;
						ReadParams();
					}
					
					///////////////////////////////////////
					_bUpdatingData = false;
					CheckIfInputsCorrect();
					HidePassiveElements();
				}
			}

			#endregion

			#region IEditorPageAppearance Members

			/// <summary>
			/// The page hosts itself, so the frame embeds this control directly.
			/// </summary>
			public System.Windows.Forms.Control Control
			{
				get { return this; }
			}

			public System.Drawing.Icon Icon
			{
				// The page provides no icon of its own.
				get { return null; }
			}

			public string PageName
			{
				get
				{
					// The displayed name is looked up in the localized strings every time it is
					// read.
					return Strings.GetString("BasicPageName");
				}
			}

			public string PageIdentifier
			{
				// A fixed key for this page, independent of the language of the display name.
				get { return "SM_Basic"; }
			}

			#endregion
        }
}
