/*
 * Drives the Gfx widgets without real mouse input. A GfxButton is fed press and release points, a
 * GfxProgressBar paints into an off-screen bitmap, and a GfxForm runs modally over a framed
 * window. A timer started before ShowModal ends that modal run, because the test cannot continue
 * until it does.
 */
using System;
using System.Drawing;
using dorlato;
using Xunit;

namespace visCrypt.Tests
{
	public class GfxTests
	{
		[Fact]
		public void ClickNeedsPressAndReleaseInsideAndTheBarFillsItsShare()
		{
			GfxButton btn = new GfxButton(new Bitmap(40, 20), new Bitmap(40, 20), 10, 10, Color.Magenta);
			int nClicks = 0;
			btn.OnClick += delegate { nClicks++; };
			// The button sits at 10,10 with 40 by 20 pictures, so both (20,15) and (45,25) fall
			// inside it. This press and release counts as one click.
			btn.HandleMouseDown(20, 15);
			btn.HandleMouseUp(45, 25);
			Assert.Equal(1, nClicks);
			btn.HandleMouseDown(20, 15);
			// Released at x 60, right of the button, so there is no click. The next pair also
			// gives none, because the press at (5,5) lies above and left of it.
			btn.HandleMouseUp(60, 15);
			Assert.Equal(1, nClicks);
			btn.HandleMouseDown(5, 5);
			btn.HandleMouseUp(20, 15);
			Assert.Equal(1, nClicks);

			GfxProgressBar pb = new GfxProgressBar(Color.Red, Color.White, Color.Black, 0, 0, 100, 10);
			Bitmap img = new Bitmap(110, 12);
			using (Graphics gfx = Graphics.FromImage(img))
			{
				pb.Paint(gfx);
				// With 40 as the value, pixel 40 is painted in the fill colour (red) and pixel 42
				// in the background colour (white).
				pb.Value = 40;
				pb.Paint(gfx);
				// the panel clears its area before it paints the bar again
				gfx.Clear(Color.Gray);
				pb.Paint(gfx);
				// the lent Graphics is still usable after the bar painted
				gfx.FillRectangle(Brushes.Blue, 105, 0, 2, 2);
			}
			Assert.Equal(Color.Red.ToArgb(), img.GetPixel(40, 5).ToArgb());
			Assert.Equal(Color.White.ToArgb(), img.GetPixel(42, 5).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), img.GetPixel(105, 0).ToArgb());
		}

		[Fact]
		public void AModalFormKeepsItsMarginsInsideAFramedWindow()
		{
			System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
			frm.ClientSize = new Size(240, 268);
			frm.Show();
			GfxForm frmModal = new GfxForm(new Bitmap(200, 20), new Bitmap(14, 14), new Bitmap(14, 14), Color.Magenta, new System.Drawing.Imaging.ImageAttributes(), true);
			frmModal.Bounds = new Rectangle(20, 40, 200, 160);
			frmModal.Parent = frm;
			System.Windows.Forms.Timer xTimer = new System.Windows.Forms.Timer();
			xTimer.Interval = 100;
			// The timer is stopped first, so this body runs only once. The handler resizes the
			// modal windows and then closes the modal one, which lets ShowModal return.
			xTimer.Tick += delegate
			{
				xTimer.Stop();
				GfxForm.ResizeModalWindows();
				GfxForm.CloseModalWindow();
			};
			xTimer.Start();
			frmModal.ShowModal();
			// The bounds survive the resize unchanged inside the 240 by 268 client area.
			Assert.Equal(new Rectangle(20, 40, 200, 160), frmModal.Bounds);
			frm.Close();
		}
	}
}
