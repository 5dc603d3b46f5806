/*
 * A PictureBox with public fields iOrgWidth, iOrgHeight, sFullname, sFilename and iNumber, none
 * used by its own code.
 */
using System.Windows.Forms;

namespace dorlato
{
	public class PictureSelectBox : PictureBox
	{
		public int		iOrgWidth	= 0;
		public int		iOrgHeight	= 0;
		public string	sFullname	= "";
		public string	sFilename	= "";
		public int		iNumber		= 0;

		public PictureSelectBox()
		{
		}
	}
}
