/*
 * Holds one license record's fields as public values, with the constructor calling Clear so each
 * new instance starts out empty and not valid.
 */
using System;
using System.Windows.Forms;

using System.Security.Cryptography;

namespace dorlato
{
	public class dorlatoLicense
	{
		public string   Prefix;
		public int      Count;
		public int      Month;
		public int      Year;
		public string   Version;
		public string   PLZ;
		public bool     Valid;
		public bool     Trial;
		public bool     Canceled;
		public string   RegCode;


		public dorlatoLicense()
		{
			Clear();
		}

		/// <summary>
		/// Resets the strings to empty and the numbers to zero.
		/// </summary>
		public void Clear()
		{
			Prefix  = "";
			Count   = 0;
			Month   = 0;
			Year    = 0;
			Version = "";
			PLZ     = "";
			Trial   = false;
			Valid   = false;
			RegCode = "";
		}
	}
}
