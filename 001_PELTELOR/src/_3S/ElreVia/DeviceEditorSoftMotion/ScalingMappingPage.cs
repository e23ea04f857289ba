using System;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceEditor.Util;
using _3S.ElreVia.DeviceObject;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// Page of the drive's scaling and I/O mapping. The scaling fields give the ratio of technical
	/// units to increments, stored as RATIOTECHUNITSNUM/DENOM; the mapping tables show the drive's
	/// input and output mapping slots. Editing is locked while the application is monitored.
	/// </summary>
	public class ScalingMappingPage : UserControl, IEditorPage, IEditorPageAppearance
	{
		private SoftMotionEditor _editor;
		private bool _bUpdatingData = false;
		private int _iNumberInputs;
		private int _iNumberOutputs;
		private WatchpointMonitor watchpointMonitor = new WatchpointMonitor();

		private System.ComponentModel.IContainer components = new System.ComponentModel.Container();
		private GroupBox gbScaling = new GroupBox();
		private Label label1 = new Label(), label2 = new Label(), label3 = new Label();
		private TextBox tbInc = new TextBox(), tbMotorTurns1 = new TextBox(), tbMotorTurns2 = new TextBox(),
			tbGearOutput1 = new TextBox(), tbGearOutput2 = new TextBox(), tbUnits = new TextBox();
		private CheckBox cbInvertDir = new CheckBox();
		private GroupBox gbMapping = new GroupBox();
		private Label lInputs = new Label(), lOutputs = new Label();
		private DataGridView dgvInputs = new DataGridView(), dgvOutputs = new DataGridView();
		private CheckBox cbAutoMap = new CheckBox();
		private ErrorProvider epScaling, epRatio;

		/// <summary>
		/// The scaling fields and their parameters, in the same order.
		/// </summary>
		private TextBox[] _scalingBoxes;
		private static readonly uint[] _scalingParams = { DeviceParameter.SCALINGINCS, DeviceParameter.SCALINGMOTORTURNS1,
			DeviceParameter.SCALINGMOTORTURNS2, DeviceParameter.SCALINGGEAROUTPUT1, DeviceParameter.SCALINGGEAROUTPUT2, DeviceParameter.SCALINGUNITS };

		public ScalingMappingPage(SoftMotionEditor editor)
		{
			_editor = editor;
			InitializeComponent();

			IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false);
			StaticSoftMotionEditor sEditor = StaticEditor;
			_iNumberInputs = sEditor.SetMappingTable(conn, "Inputs", DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, dgvInputs);
			_iNumberOutputs = sEditor.SetMappingTable(conn, "Outputs", DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, dgvOutputs);

			watchpointMonitor.StartMonitoring += delegate(object o, EventArgs a) { EnableElements(false); };
			watchpointMonitor.StopMonitoring += delegate(object o, EventArgs a) { EnableElements(true); };
			watchpointMonitor.Start();
			EnableElements(!watchpointMonitor.IsOnline());
		}

		private static StaticSoftMotionEditor StaticEditor
		{
			get { return (StaticSoftMotionEditor)ComponentManager.Singleton.InstanceFactory.GetSystemInstance("PELTELOR.ElreVia.DeviceEditorSoftMotion.IStaticSoftMotionEditor2"); }
		}

		private void EnableElements(bool b)
		{
			gbScaling.Enabled = b;
			gbMapping.Enabled = b;
		}

		private static long GetInteger(string value)
		{
			object val;
			TypeClass tc;
			SystemInstances.LanguageModelMgr.GetConverterFromIEC().GetInteger(value, out val, out tc);
			return long.Parse(val.ToString());
		}

		/// <summary>
		/// The ratio of technical units to increments: (units × motor turns 1 × gear output 1) /
		/// (increments × motor turns 2 × gear output 2), the numerator negated for an inverted
		/// direction, reduced by MakeProperFraction. The values are in the order of _scalingParams.
		/// </summary>
		private static void Ratio(long[] v, bool bInvert, out long lNum, out long lDen)
		{
			long iScalingNum = v[5] * v[1] * v[3];
			long iScalingDen = v[0] * v[2] * v[4];
			if (bInvert)
				iScalingNum *= -1;
			DeviceParameter.MakeProperFraction(iScalingNum, iScalingDen, out lNum, out lDen);
		}

		public void ReadParams()
		{
			if (_bUpdatingData)
				return;
			_bUpdatingData = true;

			IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false);
			IParameterSet ps = conn.HostParameterSet;
			try
			{
				// A missing scaling parameter counts as 1, so it leaves the ratio unchanged.
				long[] v = new long[_scalingParams.Length];
				for (int i = 0; i < v.Length; i++)
					v[i] = ps.Contains(_scalingParams[i]) ? GetInteger(ps.GetParameter(_scalingParams[i]).Value) : 1;
				bool bInvert = ps.Contains(DeviceParameter.INVERTDIRECTION) && ps.GetParameter(DeviceParameter.INVERTDIRECTION).Value.ToUpper().Equals(bool.TrueString.ToUpper());
				long lNum, lDen;
				Ratio(v, bInvert, out lNum, out lDen);

				if (ps.Contains(DeviceParameter.RATIOTECHUNITSNUM) && ps.Contains(DeviceParameter.RATIOTECHUNITSDENOM)
					&& (GetInteger(ps.GetParameter(DeviceParameter.RATIOTECHUNITSNUM).Value) != lNum || GetInteger(ps.GetParameter(DeviceParameter.RATIOTECHUNITSDENOM).Value) != lDen))
				{
					// The stored ratio wins over fields that do not give it: increments = denominator,
					// units = |numerator|, every turn and gear field 1, inverted when the numerator
					// is negative.
					long lRatioNum = GetInteger(ps.GetParameter(DeviceParameter.RATIOTECHUNITSNUM).Value);
					foreach (TextBox tb in _scalingBoxes)
						tb.Text = "1";
					tbInc.Text = GetInteger(ps.GetParameter(DeviceParameter.RATIOTECHUNITSDENOM).Value).ToString();
					tbUnits.Text = Math.Abs(lRatioNum).ToString();
					cbInvertDir.Checked = lRatioNum < 0;
				}
				else
				{
					PageControls.Read(ps, _scalingBoxes, _scalingParams);
					cbInvertDir.Checked = bInvert;
				}
			}
			catch
			{
			}

			// The mapping group is shown when the connector has mapping slots and the automatic
			// mapping flag.
			bool bMapping = (_iNumberInputs + _iNumberOutputs > 0) && ps.Contains(DeviceParameter.AUTOMATICMAPPING);
			gbMapping.Visible = bMapping;
			if (bMapping)
			{
				cbAutoMap.Checked = ps.GetParameter(DeviceParameter.AUTOMATICMAPPING).Value.ToUpper().Equals(bool.TrueString.ToUpper());
				StaticEditor.UpdateMappingTable(conn, dgvInputs, dgvOutputs, ref _iNumberInputs, ref _iNumberOutputs);
			}

			_bUpdatingData = false;
			CheckIfInputsCorrect();
		}

		/// <summary>
		/// Every scaling edit writes all fields and the invert flag; the ratio is written only when
		/// all fields are integers.
		/// </summary>
		private void _ehDataChanged(object sender, EventArgs e)
		{
			if (_bUpdatingData)
				return;
			_bUpdatingData = true;

			IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, true);
			if (conn != null)
			{
				IParameterSet ps = conn.HostParameterSet;
				try
				{
					PageControls.Write(ps, _scalingBoxes, _scalingParams);
					if (ps.Contains(DeviceParameter.INVERTDIRECTION))
						ps.GetParameter(DeviceParameter.INVERTDIRECTION).Value = cbInvertDir.Checked ? bool.TrueString.ToUpper() : bool.FalseString.ToUpper();

					if (ps.Contains(DeviceParameter.RATIOTECHUNITSNUM) && ps.Contains(DeviceParameter.RATIOTECHUNITSDENOM))
					{
						long lNum, lDen;
						Ratio(Array.ConvertAll(_scalingBoxes, tb => GetInteger(tb.Text)), cbInvertDir.Checked, out lNum, out lDen);
						ps.GetParameter(DeviceParameter.RATIOTECHUNITSNUM).Value = lNum.ToString();
						ps.GetParameter(DeviceParameter.RATIOTECHUNITSDENOM).Value = lDen.ToString();
					}
				}
				catch
				{
				}
			}
			else
			{
				_bUpdatingData = false;
				ReadParams();
			}

			_bUpdatingData = false;
			CheckIfInputsCorrect();
		}

		/// <summary>
		/// Marks what StaticSoftMotionEditor rejects for this page: a scaling field that is not an
		/// integer greater than zero, and a ratio whose numerator is not below 32768 in magnitude or
		/// whose denominator is above 2147483648 (marked at the increments).
		/// </summary>
		private bool CheckIfInputsCorrect()
		{
			bool bOk = true;
			IParameterSet ps = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false).HostParameterSet;

			for (int i = 0; i < _scalingBoxes.Length; i++)
			{
				string sError = null;
				try
				{
					if (GetInteger(ps.GetParameter(_scalingParams[i]).Value) <= 0)
						sError = Strings.GetString("ValueMustBePositive");
				}
				catch
				{
					sError = Strings.GetString("NoINT");
				}
				epScaling.SetError(_scalingBoxes[i], sError);
				bOk &= sError == null;
			}

			string sRatioError = null;
			try
			{
				if (Math.Abs(GetInteger(ps.GetParameter(DeviceParameter.RATIOTECHUNITSNUM).Value)) >= 32768 || GetInteger(ps.GetParameter(DeviceParameter.RATIOTECHUNITSDENOM).Value) > 2147483648)
					sRatioError = Strings.GetString("InvalidRatio");
			}
			catch
			{
				sRatioError = Strings.GetString("NoINT");
			}
			epRatio.SetError(tbInc, sRatioError);
			return bOk && sRatioError == null;
		}

		private void _ehMappingTableDataChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (_bUpdatingData)
				return;
			IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, true);
			if (conn != null)
			{
				StaticEditor.ReadParamsFromMappingTable(conn, _iNumberInputs, DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, dgvInputs);
				StaticEditor.ReadParamsFromMappingTable(conn, _iNumberOutputs, DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, dgvOutputs);
			}
		}

		/// <summary>
		/// Stores the automatic mapping flag; when set, the addresses and types are taken from the
		/// fieldbus device. The tables are refreshed either way.
		/// </summary>
		private void _ehAutomapChanged(object sender, EventArgs e)
		{
			if (_bUpdatingData)
				return;
			_bUpdatingData = true;
			IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, true);
			if (conn != null)
			{
				conn.HostParameterSet.GetParameter(DeviceParameter.AUTOMATICMAPPING).Value = cbAutoMap.Checked ? bool.TrueString.ToUpper() : bool.FalseString.ToUpper();
				if (cbAutoMap.Checked)
					StaticEditor.DoAutoMapping(_editor.ConnectorEditorFrame, conn, _editor.ConnectorEditorFrame.GetAssociatedDeviceObject(false));
				StaticEditor.UpdateMappingTable(conn, dgvInputs, dgvOutputs, ref _iNumberInputs, ref _iNumberOutputs);
			}
			_bUpdatingData = false;
		}

		protected override void Dispose(bool disposing)
		{
			watchpointMonitor.Stop();
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays the page out from its resources: the scaling group with the three pairs of fields
		/// (increments and motor turns, motor turns and gear output, gear output and units) and the
		/// invert box, and below it the mapping group with the input and output tables.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScalingMappingPage));
			this.SuspendLayout();
			PageControls.Place(resources, this, gbScaling, "gbScaling");
			PageControls.Place(resources, gbScaling, label1, "label1");
			PageControls.Place(resources, gbScaling, label2, "label2");
			PageControls.Place(resources, gbScaling, label3, "label3");
			string[] names = { "tbInc", "tbMotorTurns1", "tbMotorTurns2", "tbGearOutput1", "tbGearOutput2", "tbUnits" };
			_scalingBoxes = new TextBox[] { tbInc, tbMotorTurns1, tbMotorTurns2, tbGearOutput1, tbGearOutput2, tbUnits };
			for (int i = 0; i < names.Length; i++)
			{
				PageControls.Place(resources, gbScaling, _scalingBoxes[i], names[i]);
				_scalingBoxes[i].TextChanged += new EventHandler(this._ehDataChanged);
			}
			PageControls.Place(resources, gbScaling, cbInvertDir, "cbInvertDir");
			cbInvertDir.CheckedChanged += new EventHandler(this._ehDataChanged);

			PageControls.Place(resources, this, gbMapping, "gbMapping");
			PageControls.Place(resources, gbMapping, lInputs, "lInputs");
			PageControls.Place(resources, gbMapping, lOutputs, "lOutputs");
			foreach (DataGridView dgv in new DataGridView[] { dgvInputs, dgvOutputs })
			{
				PageControls.Place(resources, gbMapping, dgv, dgv == dgvInputs ? "dgvInputs" : "dgvOutputs");
				dgv.AllowUserToAddRows = false;
				dgv.AllowUserToDeleteRows = false;
				dgv.AllowUserToResizeRows = false;
				dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
				dgv.BackgroundColor = System.Drawing.SystemColors.Window;
				dgv.RowHeadersVisible = false;
				dgv.MultiSelect = false;
				dgv.CellEndEdit += new DataGridViewCellEventHandler(this._ehMappingTableDataChanged);
			}
			PageControls.Place(resources, gbMapping, cbAutoMap, "cbAutoMap");
			cbAutoMap.CheckedChanged += new EventHandler(this._ehAutomapChanged);

			epScaling = new ErrorProvider(this.components) { ContainerControl = this };
			epRatio = new ErrorProvider(this.components) { ContainerControl = this };
			// The ratio's mark sits at the left of the increments, beside the field's own mark.
			epRatio.SetIconAlignment(tbInc, ErrorIconAlignment.MiddleLeft);
			this.Name = "ScalingMappingPage";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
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

		public Control Control
		{
			get { return this; }
		}

		public string PageName
		{
			get { return Strings.GetString("ScalingMappingPageName"); }
		}

		public string PageIdentifier
		{
			get { return "SM_ScalingMappingPage"; }
		}

		#endregion
	}
}
