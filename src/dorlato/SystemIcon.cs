/*
 * Fetches a file's shell icon through SHGetFileInfo in coredll.dll and returns a managed copy,
 * while tracking a system icon index through two ref parameters. GetIcon asks for the small or
 * large icon plus its index, clones the icon, then destroys the native handle. A call with
 * yIsDefaultIcon true records the index; a call with it false reports whether the file's index
 * matches the recorded one.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace dorlato
{
	public class SystemIcon
	{
		public static Icon GetIcon(String sFilename, Boolean ySmall, ref Boolean yIsDefaultIcon, ref int iDefaultIconIndex) 
		{

			SHFILEINFO FileInfo = new SHFILEINFO();
			Icon myIcon = null;
			try 
			{
				if(ySmall)
				{
					Win32.SHGetFileInfo(sFilename, 
						0, 
						ref FileInfo, 
						(uint) Marshal.SizeOf(FileInfo), 
						Win32.SHGFI_ICON 
						|Win32.SHGFI_SMALLICON 
						| Win32.SHGFI_SYSICONINDEX);
				}
				else
				{
					Win32.SHGetFileInfo(sFilename, 
						0, 
						ref FileInfo, 
						(uint) Marshal.SizeOf(FileInfo), 
						Win32.SHGFI_ICON 
						|Win32.SHGFI_LARGEICON 
						| Win32.SHGFI_SYSICONINDEX);
				}
				// The clone stays usable after DestroyIcon frees hIcon below.
				myIcon = (Icon)Icon.FromHandle(FileInfo.hIcon).Clone();
			} 
			catch 
			{
				// On failure null is returned, but the index handling below still runs on
				// FileInfo.
				myIcon = null;
			}
			if(yIsDefaultIcon)
			{
				iDefaultIconIndex = FileInfo.iIcon.ToInt32();
			}
			else
			{
				// E.g. recorded index 3 and this file's index 3 give true; index 5 gives false.
				yIsDefaultIcon = (FileInfo.iIcon.ToInt32()	== iDefaultIconIndex);
			}

			Win32.DestroyIcon(FileInfo.hIcon);

			return myIcon;
		}
	}

	class Win32
	{
		// Flags for SHGetFileInfo
		public const uint SHGFI_LARGEICON = 0x000000000;      // get large icon
		public const uint SHGFI_SMALLICON = 0x000000001;      // get small icon
		public const uint SHGFI_OPENICON = 0x000000002;      // get open icon
		public const uint SHGFI_OVERLAYINDEX = 0x000000040;      // get overlay
		public const uint SHGFI_ICON = 0x000000100;      // get icon
		public const uint SHGFI_DISPLAYNAME = 0x000000200;      // get display name
		public const uint SHGFI_TYPENAME = 0x000000400;      // get type name
		public const uint SHGFI_ICONLOCATION = 0x000001000;	 // get icon location
		public const uint SHGFI_SYSICONINDEX = 0x000004000;	 // get icon index

		[DllImport("coredll.dll")]
		public extern static IntPtr SHGetFileInfo(string pszPath, 
			uint dwFileAttributes, 
			ref SHFILEINFO psfi,
			uint cbSizeFileInfo, 
			uint uFlags);  

		[DllImport("coredll.dll")]
		public extern static int DestroyIcon (IntPtr hIcon);  
	}
}
