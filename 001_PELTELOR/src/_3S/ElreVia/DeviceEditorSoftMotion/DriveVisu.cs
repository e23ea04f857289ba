using System.Windows.Forms;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// Base of the drive pictures (LinearDrive, RotaryDrive): a picture box that shows the axis
	/// position and repaints whenever the position is set.
	/// </summary>
	public class DriveVisu : PictureBox
	{
		private double _Position;

		public double Position
		{
			get { return _Position; }
			set { _Position = value; Invalidate(); }
		}
	}
}
