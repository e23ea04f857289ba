using System.Windows.Forms;
using _3S.ElreVia.DeviceEditor;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// Page of the drive's scaling and I/O mapping. So far only the page itself: its groups and
	/// parameters are not built yet, so it shows nothing and reads nothing.
	/// </summary>
	public class ScalingMappingPage : UserControl, IEditorPage, IEditorPageAppearance
	{
		private SoftMotionEditor _editor;

		public ScalingMappingPage(SoftMotionEditor editor)
		{
			_editor = editor;
		}

		public void ReadParams()
		{
		}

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
	}
}
