using System;
using System.Drawing;

namespace dorlato {
	/// <summary>
	/// Progress bar that paints its border, background and fill in full each time, since the
	/// panel clears its area before it paints its controls.
	/// </summary>
	public class GfxProgressBar : GfxControl {
		protected Color colProgressBar;
		protected Color colProgressBack;
		protected Color colBorder;

		private int gnMinValue = 0;
		private int gnMaxValue = 100;//default Maximum
		private int gnValue = 0;

		public GfxProgressBar(Color colProgressBar, Color colProgressBack, Color colBorder, int posX, int posY, int width, int height) 
		{
			this.colProgressBar = colProgressBar;
			this.colProgressBack = colProgressBack;
			this.colBorder = colBorder;

			rectBounds = new Rectangle(posX, posY, width, height);
		}

		public int Minimum {
			get { return gnMinValue; }
			set { gnMinValue = value; }
		}

		public int Maximum {
			get { return gnMaxValue; }
			set { gnMaxValue = value; }
		}

		public int Value {
			get { return gnValue; }
			set { gnValue = value; Refresh(); }
		}

		public override void Paint(Graphics gfx) {
			if (!gyVisible) return;

			Brush brush;
			Pen pencil;

			// The border and background are redrawn on every paint, and the fill over them.
			//border
			pencil = new Pen(colBorder);
			gfx.DrawRectangle(pencil, rectBounds);
			pencil.Dispose();

			//background
			brush = new SolidBrush(colProgressBack);
			gfx.FillRectangle(brush, rectBounds.Left + 1, rectBounds.Top + 1, rectBounds.Width - 2, rectBounds.Height - 2);
			brush.Dispose();

			// Maps the value range onto the pixel width. For example, Min 0, Max 200, Value 50 on
			// a 120-wide bar gives 30.
			int nNewWidth = (int)Math.Round(((Value - Minimum) * Width)/((double)(Maximum - Minimum)), 0);

			// At Minimum there is no fill.
			if (nNewWidth > 0) {
				brush = new SolidBrush(colProgressBar);
				gfx.FillRectangle(brush, new Rectangle(Left + 1, Top + 1, nNewWidth, Height - 1));
				brush.Dispose();
			}
		}
	}
}
