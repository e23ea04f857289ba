/*
 * Draws a rotary drive as a dial whose arrow turns one full circle per Period of Position; a
 * Period of zero or below draws only a red ring.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	public partial class RotaryDrive : DriveVisu
	{

		private double _Period;

		public double Period
		{
			get { return _Period; }
			// Invalidate makes the dial repaint as soon as Period changes.
			set { _Period = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Rectangle mR = this.ClientRectangle;
			mR.Inflate(-2, -2);
			// Position is divided by Period below, so zero or negative periods skip that division.
			if (this._Period > 0.0)
			{
				pe.Graphics.FillEllipse(Brushes.Gray, mR);
				mR.Inflate(-4, -4);
				pe.Graphics.FillEllipse(Brushes.LightGray, mR);
				// Angle in radians: Position 25 with Period 100 gives 0.5π, a quarter turn.
				double mAlpha = this.Position / this._Period * 2.0 * Math.PI;
				int mCenterX = (mR.Left + mR.Right) / 2;
				int mCenterY = (mR.Bottom + mR.Top) / 2;
				// Sine for x and minus cosine for y put angle zero at twelve o'clock and turn
				// clockwise; the 7-pixel margin keeps the tip inside the ring.
				Point mOutside = new Point(mCenterX + (int)(Math.Sin(mAlpha) * (mR.Width / 2 - 7)), mCenterY - (int)(Math.Cos(mAlpha) * (mR.Height / 2 - 7)));
				// Head points sit 135° either side of the tip at an eighth of the width.
				Point[] mArrow = {mOutside,
					new Point(mCenterX + (int)(Math.Sin(mAlpha + (3 * Math.PI / 4)) * mR.Width / 8), mCenterY - (int)(Math.Cos(mAlpha + (3 * Math.PI / 4)) * mR.Height / 8)),
					new Point(mCenterX, mCenterY),
					new Point(mCenterX + (int)(Math.Sin(mAlpha + (5 * Math.PI / 4)) * mR.Width / 8), mCenterY - (int)(Math.Cos(mAlpha + (5 * Math.PI / 4)) * mR.Height / 8))};
				Point[] mLine = { mOutside, new Point(mCenterX, mCenterY) };
				pe.Graphics.FillPolygon(Brushes.DarkBlue, mArrow);
				pe.Graphics.DrawPolygon(Pens.Blue, mArrow);
				pe.Graphics.DrawPolygon(Pens.Blue, mLine);
			}
			else
			{
				pe.Graphics.DrawEllipse(Pens.Red, mR);
			}
		}

	}
}
