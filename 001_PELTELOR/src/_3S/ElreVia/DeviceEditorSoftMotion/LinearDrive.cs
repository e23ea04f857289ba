/*
 * Draws a horizontal slider with a gray track inset 2 pixels, and a dark blue square placed by
 * where Position falls between StartPosition and EndPosition. Setting either bound repaints it.
 * When the end is not above the start, only a red outline is drawn.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	public class LinearDrive : DriveVisu
	{
		private double _StartPosition = 0d;
		private double _EndPosition = 0d;

		public double StartPosition {
			get { return _StartPosition; }
			set { _StartPosition = value; Invalidate(); }
		}
		
		public double EndPosition {
			get { return _EndPosition; }
			set { _EndPosition = value; Invalidate(); }
		}

    	#region Component Designer Code

    	private void InitializeComponent()
    	{
      		((ISupportInitialize)(this)).BeginInit();
      		SuspendLayout();
      		// 
      		// LinearDrive
      		//
      		((ISupportInitialize)(this)).EndInit();
      		ResumeLayout(false);

    	}
    	#endregion
    	
		protected override void OnPaint(PaintEventArgs pe)
		{
			Rectangle r = ClientRectangle;
			r.Inflate(-2, -2);
			// This also keeps the division below from using a zero span.
			if (EndPosition > StartPosition)
			{
				// background
				pe.Graphics.FillRectangle(Brushes.LightGray, r);
				pe.Graphics.DrawRectangle(Pens.Gray, r);
			
				// slider
				float f = r.Left + (r.Width - r.Height) * (float)((Position - StartPosition) / (EndPosition - StartPosition));		
				// The square is r.Height wide, so it travels r.Width - r.Height. With Width 100,
				// Height 20 and Position halfway, f is Left + 40.
				pe.Graphics.FillRectangle(Brushes.DarkBlue, f, r.Top + 1, r.Height, r.Height - 1); 
			}
			else
			{
				// background
				pe.Graphics.DrawRectangle(Pens.Red, r);
			}
		}
	}
}
