/*
 * Paints the inherited button image, then draws a caption centered on it, with an optional icon.
 * The caption's size is measured during Paint and cached until Caption or Font changes. Property
 * setters call Refresh so that each change repaints. While the mouse is held down over the button,
 * the icon and text shift by the mouse-down offset, and the pressed color is used if one is set.
 */
#region using
using System;
using System.Drawing;
using System.Drawing.Imaging;
#endregion

namespace dorlato {
	public class GfxButtonTextCaption: GfxButton {
		private static int ICON_MARGIN_LEFT = 16 * GfxControl.gnHiResFactor;
		private static int ICON_MARGIN_RIGHT = 4 * GfxControl.gnHiResFactor;

		private Font gxFont;
		private string gsCaption;
		private int gnMouseDownOffset;

		private Color gxColor;
		/// <summary>
		/// Color.Empty means no pressed color, so the normal text color stays in use while pressed.
		/// </summary>
		private Color gxColorPressed = Color.Empty;

		private SizeF gxTextSize;
		/// <summary>
		/// Set when the caption or font changes. Paint measures the text and then clears it, since
		/// measuring needs a Graphics.
		/// </summary>
		private Boolean gyMeasureString;

		private GfxButtonIconPos gxIconPos;
		private Image imgIcon;


		/// <summary>
		/// Only this constructor sets the mouse-down offset. The other leaves it 0, so pressing
		/// does not shift the content.
		/// </summary>
		public GfxButtonTextCaption(Image normal, Image pressed, string caption, Font font, Color color, Color colorPressed, int posX, int posY, int nMouseDownOffset, Color colTransparent)
			:this(normal, pressed, null, GfxButtonIconPos.Left, caption, font, color, posX, posY, colTransparent)
		{
			gxColorPressed = colorPressed;
			gnMouseDownOffset = nMouseDownOffset;
		}

		public GfxButtonTextCaption(Image normal, Image pressed, Image icon, GfxButtonIconPos iconPosition, string caption, Font font, Color color, int posX, int posY, Color colTransparent)
			:base(normal, pressed, posX, posY, colTransparent)
		{
			gsCaption = caption;
			gxFont = font;
			gxColor = color;
			gyMeasureString = true;

			imgIcon = icon;
			gxIconPos = iconPosition;
		}

		public string Caption {
			get { return gsCaption; }
			set { gsCaption = value; gyMeasureString = true; Refresh(); }
		}

		public Image Icon {
			get { return imgIcon; }
			set { imgIcon = value; Refresh(); }
		}

		public GfxButtonIconPos IconPosition {
			get { return gxIconPos; }
			set { gxIconPos = value; Refresh(); }
		}

		public Font Font {
			get { return gxFont; }
			set { gxFont = value; gyMeasureString = true; Refresh(); }
		}

		public Color TextColor {
			get { return gxColor; }
			set { gxColor = value; Refresh(); }
		}

		public Color TextColorPressed {
			get { return gxColorPressed; }
			set { gxColorPressed = value; Refresh(); }
		}

		public override void Paint(Graphics gfx) {
			if (!gyVisible) return;

			base.Paint(gfx);

			Brush brush;
			int offset = 0;

			if (IsMouseDown && IsMouseOverControl) {
				offset = gnMouseDownOffset;
				if (gxColorPressed != Color.Empty)
					brush = new SolidBrush(gxColorPressed);
				else
					brush = new SolidBrush(gxColor);
			}
			else
				brush = new SolidBrush(gxColor);


			if (gyMeasureString) {
				gxTextSize = gfx.MeasureString(gsCaption, gxFont);
				gyMeasureString = false;
			}

			float yText = Top + (Height - gxTextSize.Height)/2 + offset;
			float xText;

			if (imgIcon != null) {//draw image and text

				int yImg = Top + (Height - imgIcon.Height) / 2  + offset;

				int xImg;
				if (gxIconPos == GfxButtonIconPos.Left) {
					xImg = Left  + offset + ICON_MARGIN_LEFT;
					// With the icon on the left, the text is centered across the full width, and
					// the icon is not counted.
					xText = Left + (Width - gxTextSize.Width)/2 + offset;
				}
				else {
					// Icon, gap and text are centered as one group. With a width of 100, a 16-wide
					// icon, a gap of 4 and text 40 wide, the group is 60, the icon starts at
					// Left+20 and the text at Left+40.
					int width = imgIcon.Width + ICON_MARGIN_RIGHT + (int)gxTextSize.Width;
					xImg = Left + (Width - width) / 2 + offset;
					xText = xImg + imgIcon.Width + ICON_MARGIN_RIGHT;
				}

				gfx.DrawImage(imgIcon, new Rectangle(xImg, yImg, imgIcon.Width, imgIcon.Height), 0, 0, imgIcon.Width, imgIcon.Height, GraphicsUnit.Pixel, attrImage);
			}
			else //just draw text
				xText = Left + (Width - gxTextSize.Width)/2 + offset;

		
			gfx.DrawString(gsCaption, gxFont, brush, xText, yText);
			
			brush.Dispose();
		}
	}
}
