/*
 * Fits an image of the raw size into a target rectangle without distortion, returning a rectangle
 * centred inside it with the image's aspect ratio.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace dorlato
{
	public class visCryptUtil
	{
		public static Rectangle GetDestRect(Rectangle xPicSize, int iRawWidth, int iRawHeight)
		{
			int iMax			= (int)(100 * dorlatoUtil.HiResFactor / dorlatoUtil.DPIFactor);
			int iDestWidthOrg	= xPicSize.Width * iMax / xPicSize.Height;
			int iDestWidthNow	= iRawWidth * iMax / iRawHeight;
			
			int h	= 0;
			int w	= 0;

			if(iDestWidthOrg == iDestWidthNow)
			{
				return xPicSize;
			}

			// E.g. box 200x100, image 100x100, iMax 100: 200 > 100, w = 100, x = 50, giving
			// (50,0,100,100).
			if(iDestWidthOrg > iDestWidthNow)
			{
				if(iDestWidthNow > iMax)
				{
					w = (xPicSize.Height * iDestWidthNow) / iMax;
				}
				else
				{
					w = (xPicSize.Height * iDestWidthNow) / iMax;
				}

				int x = (xPicSize.Width - w) / 2;

				return (new Rectangle(x, 0, w, xPicSize.Height));
			}
 
			// Here the box is narrower than the image ratio, so full width is kept and the height
			// shrinks, centred vertically.
			if(iDestWidthNow > iMax)
			{
				h = (xPicSize.Width * iMax) / iDestWidthNow;
			}
			else
			{
				h = (xPicSize.Width * iMax) / iDestWidthNow;
			}

			int y = (xPicSize.Height - h) / 2;
			
			return (new Rectangle(0, y, xPicSize.Width, h));
		}
	}
}
