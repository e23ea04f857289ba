using System;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// Page of a logic axis (SM_DRIVE_LOGIC): drive id, position period, software limits, time
	/// shift and the filter depths of position and velocity, with the online group below. Each edit
	/// is written back; editing is locked while the application is monitored.
	/// </summary>
	public class LogicPage : UserControl, IEditorPage, IEditorPageAppearance
	{
		private SoftMotionEditor _editor;
		private bool _bUpdatingData = false;

		private System.ComponentModel.IContainer components = new System.ComponentModel.Container();
		private GroupBox gbAxis = new GroupBox(), gbLimits = new GroupBox(), gbFilter = new GroupBox();
		private Label label1 = new Label(), label2 = new Label(), label3 = new Label(), label4 = new Label(),
			label5 = new Label(), label6 = new Label(), label7 = new Label();
		private TextBox tbID = new TextBox(), tbPositionPeriod = new TextBox(), tbSWLimitNeg = new TextBox(), tbSWLimitPos = new TextBox(),
			tbTimeShift = new TextBox(), tbFilterDepthPos = new TextBox(), tbFilterDepthVel = new TextBox();
		private ErrorProvider epLogic;
		private OnlineControl oc = new OnlineControl();

		/// <summary>
		/// The fields and their parameters, in the same order.
		/// </summary>
		private TextBox[] _boxes;
		private static readonly uint[] _params = { DeviceParameter.DRIVEID, DeviceParameter.POSITIONPERIOD, DeviceParameter.SWLIMITNEGATIVE,
			DeviceParameter.SWLIMITPOSITIVE, DeviceParameter.TIMESHIFT, DeviceParameter.FILTERDEPTHPOS, DeviceParameter.FILTERDEPTHVEL };

		public LogicPage(SoftMotionEditor editor)
		{
			_editor = editor;
			InitializeComponent();

			oc.StartMonitoring += delegate(object o, EventArgs ea) { EnableElements(false); };
			oc.StopMonitoring += delegate(object o, EventArgs ea) { EnableElements(true); };
			oc.Editor = editor;
			EnableElements(!oc.IsOnline());
		}

		private void EnableElements(bool b)
		{
			gbAxis.Enabled = b;
			gbLimits.Enabled = b;
			gbFilter.Enabled = b;
		}

		public void ReadParams()
		{
			if (_bUpdatingData)
				return;
			_bUpdatingData = true;
			PageControls.Read(_editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, false).HostParameterSet, _boxes, _params);
			_bUpdatingData = false;
			CheckIfInputsCorrect();
		}

		private void _ehDataChanged(object sender, EventArgs e)
		{
			if (_bUpdatingData)
				return;
			IConnector conn = _editor.ConnectorEditorFrame.GetConnector(_editor.ConnectorId, true);
			if (conn != null)
				PageControls.Write(conn.HostParameterSet, _boxes, _params);
			else
				ReadParams();
			CheckIfInputsCorrect();
		}

		/// <summary>
		/// Marks what StaticSoftMotionEditor rejects for a logic axis: limits that are no REAL or
		/// whose negative one is above the positive one, a position period that is not above zero,
		/// a time shift that is no REAL, a drive id that is no integer and filter depths outside 0..15.
		/// </summary>
		private bool CheckIfInputsCorrect()
		{
			bool bOk = true;
			double dNeg = General.CheckREALSetEP(epLogic, tbSWLimitNeg, tbSWLimitNeg.Text, true, true, true, ref bOk);
			double dPos = General.CheckREALSetEP(epLogic, tbSWLimitPos, tbSWLimitPos.Text, true, true, true, ref bOk);
			if (dNeg > dPos && epLogic.GetError(tbSWLimitNeg) == "" && epLogic.GetError(tbSWLimitPos) == "")
			{
				bOk = false;
				epLogic.SetError(tbSWLimitNeg, Strings.GetString("NegativeValueLessPositive"));
				epLogic.SetError(tbSWLimitPos, Strings.GetString("NegativeValueLessPositive"));
			}
			General.CheckREALSetEP(epLogic, tbPositionPeriod, tbPositionPeriod.Text, true, false, false, ref bOk);
			General.CheckREALSetEP(epLogic, tbTimeShift, tbTimeShift.Text, true, true, true, ref bOk);

			IConverterFromIEC conv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
			object o;
			TypeClass tc;
			try
			{
				conv.GetInteger(tbID.Text, out o, out tc);
				epLogic.SetError(tbID, null);
			}
			catch
			{
				bOk = false;
				epLogic.SetError(tbID, Strings.GetString("NoCorrectIDValue"));
			}

			foreach (TextBox tb in new TextBox[] { tbFilterDepthPos, tbFilterDepthVel })
			{
				// The depth must come as an int from 0 to 15; a larger integer comes boxed as a long
				// and fails the cast as well.
				bool bDepthOk;
				try
				{
					conv.GetInteger(tb.Text, out o, out tc);
					bDepthOk = (int)o >= 0 && (int)o <= 15;
				}
				catch
				{
					bDepthOk = false;
				}
				epLogic.SetError(tb, bDepthOk ? null : Strings.GetString("FilterDepthRange"));
				bOk &= bDepthOk;
			}
			return bOk;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays the page out from its resources: the axis, limits and filter groups side by side,
		/// each field with its label, and the online group below them.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogicPage));
			this.SuspendLayout();
			PageControls.Place(resources, this, gbAxis, "gbAxis");
			PageControls.Place(resources, this, gbLimits, "gbLimits");
			PageControls.Place(resources, this, gbFilter, "gbFilter");
			_boxes = new TextBox[] { tbID, tbPositionPeriod, tbSWLimitNeg, tbSWLimitPos, tbTimeShift, tbFilterDepthPos, tbFilterDepthVel };
			string[] names = { "tbID", "tbPositionPeriod", "tbSWLimitNeg", "tbSWLimitPos", "tbTimeShift", "tbFilterDepthPos", "tbFilterDepthVel" };
			Label[] labels = { label1, label2, label3, label4, label5, label6, label7 };
			GroupBox[] groups = { gbAxis, gbAxis, gbLimits, gbLimits, gbFilter, gbFilter, gbFilter };
			for (int i = 0; i < _boxes.Length; i++)
			{
				PageControls.Place(resources, groups[i], labels[i], "label" + (i + 1));
				PageControls.Place(resources, groups[i], _boxes[i], names[i]);
				_boxes[i].TextChanged += new EventHandler(this._ehDataChanged);
			}
			PageControls.Place(resources, this, oc, "oc");
			// A logic axis has no axis type, so the online group shows no drive picture.
			oc.ShowLinearDrive = false;
			oc.ShowRotaryDrive = false;
			epLogic = new ErrorProvider(this.components) { ContainerControl = this };
			this.Name = "LogicPage";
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
			get { return Strings.GetString("LogicPageName"); }
		}

		public string PageIdentifier
		{
			get { return "SM_LogicPage"; }
		}

		#endregion
	}
}
