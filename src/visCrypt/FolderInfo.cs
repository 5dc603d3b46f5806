/*
 * Holds the statistics for one folder: its base directory and name, total, encrypted and decrypted
 * file counts, subfolder count, bytes used, a card flag and a position in a file list. The
 * constructor sets every counter to zero.
 */
using System;
using System.ComponentModel;

namespace visCrypt
{
	public class FolderInfo : System.ComponentModel.Container, ICloneable
	{
		public string sBaseDir;
		public string sFolderName;
		public int iFileCountTotal;
		public int iFileCountEncrypted;
		public int iFileCountDecrypted;
		public int iFolderCount;
		public int iFilesListPos;
		public long lSpaceUsed;
		public bool IsCard;

		public FolderInfo(string sBaseDir, string sFolderName, bool IsCard, int iListPos)
		{
			this.sBaseDir = sBaseDir;
			this.sFolderName = sFolderName;

			this.IsCard = IsCard;

			lSpaceUsed = 0;
			iFileCountDecrypted = 0;
			iFileCountEncrypted = 0;
			iFileCountTotal = 0;
			iFolderCount = 0;

			iFilesListPos = iListPos;
		}

		public object Clone()
		{
			// MemberwiseClone makes a shallow copy, so the two string fields refer to the same
			// string instances as the original.
			return MemberwiseClone();
		}
	}
}
