/*
 * A list view row that also keeps the file's size, a date value for comparing, its directory path
 * and an encryption flag. The first column holds the file name.
 */
using System.Windows.Forms;

namespace visCrypt
{
	public class MyListViewItem: ListViewItem 
	{
		public long iSize;
		public int iCompareDate;
		public string sPath;
		public bool yIsEncrypted;

		public MyListViewItem(string[] aString, long iFileSize, string sPath, int iCompareDate, bool yIsEncrypted) : base(aString) 
		{
			this.iSize = iFileSize;
			this.iCompareDate = iCompareDate;
			this.sPath = sPath;
			this.yIsEncrypted = yIsEncrypted;
		}

		public MyListViewItem(string[] aString) : base(aString)
		{
			this.iCompareDate = 0;
			this.iSize = 0;
			this.sPath = "";
			this.yIsEncrypted = false;
		}

		public string GetFullFilename()
		{
			// For the root path \ the name is added with no extra separator, giving \a.txt; for a
			// path \Docs the result is \Docs\a.txt.
			if(sPath=="\\")
			{
				return sPath + SubItems[0].Text;
			}
			else
			{
				return sPath + "\\" + SubItems[0].Text;
			}
		}
	}
}
