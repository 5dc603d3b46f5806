/*
 * A PictureBox that draws its image stretched over the client area with one key colour left out,
 * and sets its background to that same colour.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace dorlato
{
	public class PictureboxEX : System.Windows.Forms.PictureBox
	{
		private Color clrTransparence	= Color.Red;

		public Color Transparence
		{
			get{ return clrTransparence;}
			set{ clrTransparence = value; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			ImageAttributes attrib = new ImageAttributes();
			// Low and high bounds are equal, so only pixels exactly matching the key colour are
			// skipped.
			attrib.SetColorKey(clrTransparence, clrTransparence);

			this.BackColor = clrTransparence;

			//plase transparently
			if(this.Image != null)
			{
				e.Graphics.DrawImage(this.Image, this.ClientRectangle, 0, 0, this.Image.Width, this.Image.Height, GraphicsUnit.Pixel, attrib);
			}
		}
	}
}
