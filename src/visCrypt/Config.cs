/*
 * Exposes application settings as static properties over one shared dorlatoConfig object, created
 * with the application name. Each getter calls GetValue with a key and a default, and each setter
 * calls SetValue with the same key, so the key string must match between the two. Some defaults
 * are constants; others are computed on every call. A few members differ. SoundFilename and
 * BackupFoldername bypass the store. ShutdownAfterTimeMinutes and Language translate stored
 * values. The nested classes build numbered keys.
 */
using System.Drawing;
using System.Windows.Forms;

namespace visCrypt
{
	public class Config
	{
		/// <summary>
		/// Stored as Language to mean "follow the system language"; Language resolves it,
		/// LanguageRaw does not.
		/// </summary>
		public const string LANGUAGE_SYSTEM = "xx";
		public const int VERSION = 300;

		/// <summary>
		/// Defaults passed to GetValue by the matching properties.
		/// </summary>
		private const int LISTFONTSIZE_STANDARD = 9;
		private const int ICONCACHESIZE_STANDARD = 100;
		private const int REENCRYPTTIMER_STANDARD = 100;
		private const int REENCRYPTTIMEOUT_STANDARD = 1000;
		private const int MAXLISTITEMCOUNT_STANDARD = 500;

		/// <summary>
		/// Declared static rather than const because Color.Black.ToArgb() is a method call, not a
		/// compile-time constant. Its value is the ARGB integer of opaque black, -16777216.
		/// </summary>
		private static int LIST_FONT_COLOR = Color.Black.ToArgb();

		/// <summary>
		/// A code, not a number of minutes; ShutdownAfterTimeMinutes turns this code 2 into 5
		/// minutes.
		/// </summary>
		private const int SHUTDOWN_STANDARD = 2;

		// Relative ...
		private const string SOUND_FILENAME = "visCrypt.wav";
		private const string BACKUP_FOLDERNAME = "visCrypt_Backup";
		/// <summary>
		/// Extension lists are upper case, and every entry ends with ';'.
		/// </summary>
		private const string FILTERFOLDER_INCLUDE_STANDARD = "VCY;DOCX;XLSX;PSW;PWI;TXT;";
		private const string FILTERFOLDER_EXCLUDE_STANDARD = "EXE;DLL;CAB;";
		private const string FILTERLISTVIEW_INCLUDE_STANDARD = "VCY;DOCX;XLSX;PSW;PWI;TXT;";
		private const string FILTERLISTVIEW_EXCLUDE_STANDARD = "EXE;DLL;CAB;";

		/// <summary>
		/// Shared by every property and by both nested classes.
		/// </summary>
		private static dorlato.dorlatoConfig gxConfObj = new dorlato.dorlatoConfig(dorlato.dorlatoUtil.ApplicationName);

		public static int IconCacheSize
		{
			get { return gxConfObj.GetValue("IconCacheSize", ICONCACHESIZE_STANDARD); }
			set { gxConfObj.SetValue("IconCacheSize", value); }
		}

		public static int ListColNameWidth
		{
			// The default is two thirds of the primary screen width, with the integer division
			// done first: 1366 / 3 = 455, times 2 = 910. It is evaluated on each call, so it
			// follows the current screen.
			get { return gxConfObj.GetValue("ListColNameWidth", Screen.PrimaryScreen.Bounds.Width / 3 * 2); }
			set { gxConfObj.SetValue("ListColNameWidth", value); }
		}

		public static int ListColDateWidth
		{
			get { return gxConfObj.GetValue("ListColDateWidth", Screen.PrimaryScreen.Bounds.Width / 3); }
			set { gxConfObj.SetValue("ListColDateWidth", value); }
		}

		public static int ListColSizeWidth
		{
			get { return gxConfObj.GetValue("ListColSizeWidth", Screen.PrimaryScreen.Bounds.Width / 3); }
			set { gxConfObj.SetValue("ListColSizeWidth", value); }
		}

		public static bool ListColAutoSize
		{
			get { return gxConfObj.GetValue("ListColAutoSize", true); }
			set { gxConfObj.SetValue("ListColAutoSize", value); }
		}

		public static bool ListFontBold
		{
			get { return gxConfObj.GetValue("ListFontBold", false); }
			set { gxConfObj.SetValue("ListFontBold", value); }
		}

		public static int ListFontColor
		{
			// Stored as an ARGB int; Color.FromArgb rebuilds the color from it.
			get { return gxConfObj.GetValue("ListFontColor", LIST_FONT_COLOR); }
			set { gxConfObj.SetValue("ListFontColor", value); }
		}

		public static int MaxListItemCount
		{
			get { return gxConfObj.GetValue("MaxListItemCount", MAXLISTITEMCOUNT_STANDARD); }
			set { gxConfObj.SetValue("MaxListItemCount", value); }
		}

		public static bool ReadPicturesFailed
		{
			get { return gxConfObj.GetValue("ReadPicturesFailed", false); }
			set { gxConfObj.SetValue("ReadPicturesFailed", value); }
		}

		public static bool UseOldPictureDialog
		{
			get
			{
				return gxConfObj.GetValue("UseOldPictureDialog", false);
			}
			set { gxConfObj.SetValue("UseOldPictureDialog", value); }
		}

		// Special handling!!!
		public static string SoundFilename
		{
			// Not stored. The file name is appended to ApplicationDirectory without adding a
			// separator.
			get { return dorlato.dorlatoUtil.ApplicationDirectory + SOUND_FILENAME; }
		}

		public static string BackupFoldername
		{
			// A fixed name with no setter and no stored value.
			get { return BACKUP_FOLDERNAME; }
		}

		public static string LogFile
		{
			// The default appends "visCrypt.log" to MyDocumentsDirectory without adding a
			// separator.
			get { return gxConfObj.GetValue("LogFile", dorlato.dorlatoUtil.MyDocumentsDirectory + "visCrypt.log"); }
			set { gxConfObj.SetValue("LogFile", value); }
		}

		public static string ConfFileName
		{
			get { return gxConfObj.GetValue("ConfFileName", "visCrypt.conf"); }
			set { gxConfObj.SetValue("ConfFileName", value); }
		}

		public static string ConfFile
		{
			// The default path is built from ConfFileName, so changing that name changes the
			// default passed here.
			get { return gxConfObj.GetValue("ConfFile", dorlato.dorlatoUtil.MyDocumentsDirectory + ConfFileName); }
			set { gxConfObj.SetValue("ConfFile", value); }
		}

		public static bool ExecuteOnDecrypt
		{
			get { return gxConfObj.GetValue("ExecuteOnDecrypt", true); }
			set { gxConfObj.SetValue("ExecuteOnDecrypt", value); }
		}

		public static bool InstantReencrypt
		{
			get { return gxConfObj.GetValue("InstantReencrypt", true); }
			set { gxConfObj.SetValue("InstantReencrypt", value); }
		}

		public static bool EnableLogging
		{
			get { return gxConfObj.GetValue("EnableLogging", false); }
			set { gxConfObj.SetValue("EnableLogging", value); }
		}

		public static bool DeleteOrgFileAfterCrypt
		{
			get { return gxConfObj.GetValue("DeleteOrgFileAfterCrypt", true); }
			set { gxConfObj.SetValue("DeleteOrgFileAfterCrypt", value); }
		}

		public static bool SafeDeleteOrgFile
		{
			get { return gxConfObj.GetValue("SafeDeleteOrgFile", false); }
			set { gxConfObj.SetValue("SafeDeleteOrgFile", value); }
		}

		public static bool ShowSystemFiles
		{
			get { return gxConfObj.GetValue("ShowSystemFiles", false); }
			set { gxConfObj.SetValue("ShowSystemFiles", value); }
		}

		public static bool ShowFolderStructure
		{
			get { return gxConfObj.GetValue("ShowFolderStructure", true); }
			set { gxConfObj.SetValue("ShowFolderStructure", value); }
		}

		public static bool ShowFavorites
		{
			get { return gxConfObj.GetValue("ShowFavorites", false); }
			set { gxConfObj.SetValue("ShowFavorites", value); }
		}

		public static bool ShowEncryptedFiles
		{
			get { return gxConfObj.GetValue("ShowEncryptedFiles", true); }
			set { gxConfObj.SetValue("ShowEncryptedFiles", value); }
		}

		public static bool DateColumnVisible
		{
			get
			{
				return gxConfObj.GetValue("DateColumnVisible", false);
			}
			set { gxConfObj.SetValue("DateColumnVisible", value); }
		}

		public static bool SizeColumnVisible
		{
			get { return gxConfObj.GetValue("SizeColumnVisible", true); }
			set { gxConfObj.SetValue("SizeColumnVisible", value); }
		}

		public static bool ShowDecryptedFiles
		{
			get
			{
				return gxConfObj.GetValue("ShowDecryptedFiles", true);
			}
			set { gxConfObj.SetValue("ShowDecryptedFiles", value); }
		}

		public static int ReencryptTimeOut
		{
			get { return gxConfObj.GetValue("ReencryptTimeOut", REENCRYPTTIMEOUT_STANDARD); }
			set { gxConfObj.SetValue("ReencryptTimeOut", value); }
		}

		public static int ReencryptTimer
		{
			get { return gxConfObj.GetValue("ReencryptTimer", REENCRYPTTIMER_STANDARD); }
			set { gxConfObj.SetValue("ReencryptTimer", value); }
		}

		public static int ListFontSize
		{
			get { return gxConfObj.GetValue("ListFontSize", LISTFONTSIZE_STANDARD); }
			set { gxConfObj.SetValue("ListFontSize", value); }
		}

		public static int ShutdownAfterTimeMinutes
		{
			get
			{
				// Reads the same key as ShutdownAfterTime and maps codes to minutes: 2 gives 5, 3
				// gives 15 and 4 gives 60. Any other value is returned unchanged, so 30 gives 30.
				// This property is read-only; write the code through ShutdownAfterTime.
				int iTime = gxConfObj.GetValue("ShutdownAfterTime", SHUTDOWN_STANDARD);
				switch (iTime)
				{
					case 2: return 5;
					case 3: return 15;
					case 4: return 60;
					default: return iTime;
				}
			}
		}

		public static int ShutdownAfterTime
		{
			// Holds the raw code that ShutdownAfterTimeMinutes translates.
			get { return gxConfObj.GetValue("ShutdownAfterTime", SHUTDOWN_STANDARD); }
			set { gxConfObj.SetValue("ShutdownAfterTime", value); }
		}

		public static string LastWorkingFolder
		{
			// The default is a single backslash.
			get { return gxConfObj.GetValue("LastWorkingFolder", "\\"); }
			set { gxConfObj.SetValue("LastWorkingFolder", value); }
		}

		public static string LastWorkingFile
		{
			// The default is the literal text "empty", not an empty string.
			get { return gxConfObj.GetValue("LastWorkingFile", "empty"); }
			set { gxConfObj.SetValue("LastWorkingFile", value); }
		}

		public static string RegCode
		{
			get { return gxConfObj.GetValue("RegCode", ""); }
			set { gxConfObj.SetValue("RegCode", value); }
		}

		public static string Language
		{
			get
			{
				// The system language is both the default and the meaning of the "xx" marker, so
				// callers get the system language in both cases.
				string sLang = gxConfObj.GetValue("Language", dorlato.dorlatoUtil.Language);
				if (sLang == LANGUAGE_SYSTEM) return dorlato.dorlatoUtil.Language;
				return sLang;
			}
			set { gxConfObj.SetValue("Language", value); }
		}

		public static string LanguageRaw
		{
			get
			{
				return gxConfObj.GetValue("Language", dorlato.dorlatoUtil.Language);
			}
		}

		public static System.DateTime LastProgramActivation
		{
			get
			{
				// The default is two days before now: 1,728,000,000,000 ticks of 100 ns each are
				// 172,800 seconds. The value is stored under the short key "LPA".
				long dtTicks = System.DateTime.Now.Ticks - 1728000000000;
				return gxConfObj.GetValue("LPA", new System.DateTime(dtTicks));
			}
			set { gxConfObj.SetValue("LPA", value); }
		}

		/// <summary>
		/// All four filter switches default to off, separately from their extension texts.
		/// </summary>
		public static bool FilterListViewExcludeEnabled
		{
			get
			{
				return gxConfObj.GetValue("FilterListViewExcludeEnabled", false);
			}
			set { gxConfObj.SetValue("FilterListViewExcludeEnabled", value); }
		}

		public static bool FilterListViewIncludeEnabled
		{
			get
			{
				return gxConfObj.GetValue("FilterListViewIncludeEnabled", false);
			}
			set { gxConfObj.SetValue("FilterListViewIncludeEnabled", value); }
		}

		public static bool FilterFolderExcludeEnabled
		{
			get
			{
				return gxConfObj.GetValue("FilterFolderExcludeEnabled", false);
			}
			set { gxConfObj.SetValue("FilterFolderExcludeEnabled", value); }
		}

		public static bool FilterFolderIncludeEnabled
		{
			get
			{
				return gxConfObj.GetValue("FilterFolderIncludeEnabled", false);
			}
			set { gxConfObj.SetValue("FilterFolderIncludeEnabled", value); }
		}

		public static string FilterListViewExcludeText
		{
			get
			{
				return gxConfObj.GetValue("FilterListViewExcludeText", FILTERLISTVIEW_EXCLUDE_STANDARD);
			}
			set { gxConfObj.SetValue("FilterListViewExcludeText", value); }
		}

		public static string FilterListViewIncludeText
		{
			get
			{
				return gxConfObj.GetValue("FilterListViewIncludeText", FILTERLISTVIEW_INCLUDE_STANDARD);
			}
			set { gxConfObj.SetValue("FilterListViewIncludeText", value); }
		}

		public static string FilterFolderExcludeText
		{
			get
			{
				return gxConfObj.GetValue("FilterFolderExcludeText", FILTERFOLDER_EXCLUDE_STANDARD);
			}
			set { gxConfObj.SetValue("FilterFolderExcludeText", value); }
		}

		public static string FilterFolderIncludeText
		{
			get
			{
				return gxConfObj.GetValue("FilterFolderIncludeText", FILTERFOLDER_INCLUDE_STANDARD);
			}
			set { gxConfObj.SetValue("FilterFolderIncludeText", value); }
		}

		#region Classes
		/// <summary>
		/// Static methods keyed by position, because C# cannot declare a static indexed property.
		/// The key is "LastViewedDir" plus the unpadded number, so 3 gives "LastViewedDir3", and
		/// the default is "".
		/// </summary>
		public class LastViewedDir
		{
			public static string get(int iPos)
			{
				return gxConfObj.GetValue("LastViewedDir" + iPos, "");
			}

			public static void set(string value, int iPos)
			{
				gxConfObj.SetValue("LastViewedDir" + iPos, value);
			}
		}

		public class Favorites
		{
			public static string get(int iPos)
			{
				// The position is padded to at least two digits: 3 gives "Favorites03", 12 gives
				// "Favorites12" and 123 gives "Favorites123". The same format is used here and in
				// set, so reads and writes meet.
				return gxConfObj.GetValue("Favorites" + iPos.ToString("00"), "");
			}

			public static void set(string value, int iPos)
			{
				gxConfObj.SetValue("Favorites" + iPos.ToString("00"), value);
			}
		}
		#endregion
	}
}
