using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;

// Strings cross to the device functions as UTF-16, the way the device passes them.
[module: DefaultCharSet(CharSet.Unicode)]

namespace dorlato {
	public class dorlatoUtil {

		/* available constants */
		private const int GW_CHILD = 5;
		private const int EM_SETINPUTMODE = 222;
		private const int GMEM_FIXED = 0;
		private const int LMEM_MOVEABLE = 0x0002;
		private const int LMEM_ZEROINIT = 0x0040;
		private const int LPTR = 0x0040;
		private const int TB_SETTOOLTIPS = 1105; // 0x0451;
		private const int TB_SETSTYLE = (1024 + 56);	//		WM_USER + TB_SETSTYLE);
		private const int TB_GETSTYLE = (1024 + 57);	//		WM_USER + TB_GETSTYLE);
		private const int TBSTYLE_TOOLTIPS = 0x0100;
		private const int TVM_GETIMAGELIST = 0x1108;	// TV_FIRST + 8, wp: iImage, lp: 0, returns HIMAGELIST
		private const int WM_USER = 0x0400;
		private const int WM_CTLCOLORSTATIC = 0x0138;   
		private const int WM_CTLCOLOREDIT = 307; // Return value in lRet.
		private const int WM_SETREDRAW = 11;
		private const int RDW_ERASE = 0x0004;
		private const int RDW_FRAME = 0x0400;
		private const int RDW_INVALIDATE = 0x0001;
		private const int RDW_ALLCHILDREN = 0x0080;
		private const int EM_GETLINECOUNT = 0x00BA;
		private const int DT_CALCRECT = 0x00000400;
		private const int DT_WORDBREAK = 0x00000010;
		/// <summary>
		/// What ExecuteDoc returns: Opened when the document was opened.
		/// </summary>
		public enum FileStatus {
			NotOpened = 0,
			Opened = 1
		}

		public enum Platform {
			PocketPC,
			WindowsCE,
			SmartPhone,
			Win32NT,
			Win32S,
			Win32Windows,
			Unknown
		}

		// windows CE notification constants
		private const uint GN_CONTEXTMENU				= 1000;
		private const uint SHRG_RETURNCMD               = 0x00000001;
		private const uint SHRG_NOTIFYPARENT            = 0x00000002;
		private const uint SHRG_LONGDELAY               = 0x00000008;
		private const uint SHRG_NOANIMATION             = 0x00000010;
		private const int SND_SYNC			   = 0;
		private const int SND_ASYNC			   = 1;
		private const int SND_NODEFAULT		   = 2;
		private const int SND_MEMORY		   = 4;
		private const int SND_LOOP			   = 8;
		private const int SND_NOSTOP		   = 16;
		private const int SND_NOWAIT		= 0x00002000; /* don't wait if the driver is busy */
		private const int SND_ALIAS		= 0x00010000; /* name is a registry alias */
		private const int SND_ALIAS_ID = 0x00110000; /* alias is a predefined id */
		private const int SND_FILENAME = 0x00020000; /* name is file name */
		private const int SND_RESOURCE = 0x00040004; /* name is resource name or atom */

		// ShellExecute.  
		[StructLayout(LayoutKind.Sequential)]
		internal struct SHELLEXECUTEEX
		{
			public uint cbSize;
			public uint fMask;
			public IntPtr hwnd;
			public IntPtr lpVerb;
			public IntPtr lpFile;
			public IntPtr lpParameters;
			public IntPtr lpDirectory;
			public int nShow;
			public IntPtr hInstApp;
			public IntPtr lpIDList;
			public IntPtr lpClass;
			public IntPtr hkeyClass;
			public uint dwHotKey;
			public IntPtr hIcon;
			public IntPtr hProcess;
		};
      [DllImport("coredll", EntryPoint="ShellExecuteEx")]
      static extern int ShellExecuteEx(ref SHELLEXECUTEEX ex);


      [DllImport("coredll", EntryPoint="GetDiskFreeSpaceEx")]
	   public static extern 
	      int GetDiskFreeSpaceEx(string DirectoryName,
	      out ulong FreeBytesAvailable, out ulong TotalBytesAvailable, out ulong TotalFreeBytes);



		[DllImport("coredll", EntryPoint="SetFileTime", SetLastError=true)]
		internal static extern
			bool SetFileTime(IntPtr hFile, byte[] lpCreationTime, byte[] lpLastAccessTime, byte[] lpLastWriteTime);

		[DllImport("coredll.dll")]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("coredll.dll")]
		public static extern bool ShowWindow(Int32 hwnd, Int32 nCmdShow);

		private static InputPanel gxSIP = new InputPanel();
		[DllImport("aygshell.dll")]
		public static extern bool SHFullScreen(IntPtr hwndRequester, UInt32 dwState);

		[DllImport("coredll.dll")]
		public static extern bool SetWindowPos (IntPtr hWnd,IntPtr hWndInsertAfter,int X,int Y,int cx,int cy,UInt32 uFlags);

		public dorlatoUtil() {
		}

		~dorlatoUtil() {
		}

		private static Rectangle rectMainFormBounds=new Rectangle();

		public static Rectangle MainFormBounds {
			get {
				return rectMainFormBounds;
			}
			set {
				rectMainFormBounds=value;
			}
		}

		public static bool IsSmartphone() {
			return (CheckPlatform()==Platform.SmartPhone);
		}

		/// <summary>
		/// Not cached: every IsSmartphone call queries the OS again.
		/// </summary>
		private static Platform CheckPlatform() {

			Platform plt=Platform.Unknown;
			switch (Environment.OSVersion.Platform) {
				case PlatformID.Win32NT:
					plt=Platform.Win32NT;
					break;
				case PlatformID.Win32S:
					plt=Platform.Win32S;
					break;
				case PlatformID.Win32Windows:
					plt=Platform.Win32Windows;
					break;
				case PlatformID.WinCE:
					plt=CheckWinCEPlatform();
					break;
			}
			return plt;
		}

		/// <summary>
		/// Only "PocketPC" and "SmartPhone" are told apart. Any other CE platform string reports
		/// WindowsCE.
		/// </summary>
		private static Platform CheckWinCEPlatform() {

			Platform plt=Platform.WindowsCE;

			byte[] type=new byte[100];
			dorlatoSystemInfo.SystemParametersInfo(dorlatoSystemInfo.SystemParametersInfoAction.GetPlatformType , type.Length, type , 0);
			UnicodeEncoding enc = new UnicodeEncoding();

			// locate the end of the string. (marked by a 0x0000)
			int endidx=0;
			for (int i=0 ; i < type.Length ; i ++) {
				if (type[i]==0 && type[i+1]==0) {
					endidx=i+1;
					break;
				}
			}

			string platform = enc.GetString(type, 0, endidx );
			switch(platform){
				case "PocketPC":
					plt=Platform.PocketPC;
					break;
				case "SmartPhone":
					plt=Platform.SmartPhone;
					break;
			}

			return plt;
		}

		/// <summary>
		/// Returns a zero-terminated UTF-16 copy of s, or IntPtr.Zero for null. Release it with
		/// FreeHGlobal.
		/// </summary>
		public static IntPtr StringToHGlobalUni(String s) {
			if (s == null) return IntPtr.Zero;
			int nb = ( s.Length + 1 ) * 2;
			IntPtr pNativeData = LocalAlloc( LMEM_ZEROINIT, nb);
			byte[] data = System.Text.Encoding.Unicode.GetBytes(s);
			Marshal.Copy(data, 0, pNativeData, data.Length);
			return pNativeData;
		}

		/// <summary>
		/// The memory is zero-filled. Throws instead of returning IntPtr.Zero when allocation
		/// fails.
		/// </summary>
		public static IntPtr AllocHGlobal(int cb) {
			IntPtr hglobal = LocalAlloc(LPTR, cb);
			if (hglobal == IntPtr.Zero) {
				throw new OutOfMemoryException();
			}
			return hglobal;
		}

		public static void FreeHGlobal(IntPtr hGlobal) {
			if (hGlobal != IntPtr.Zero) {
				LocalFree(hGlobal);
			}
		}

		/// <summary>
		/// Computed once and cached. Later rotation or resolution changes do not update it. Width
		/// 480 gives 2; width 240 or 320 gives 1.
		/// </summary>
		public static int HiResFactor {
			get {
				if (gnHiResFactor==0) {
					if (Screen.PrimaryScreen.Bounds.Width > 320) {
						gnHiResFactor=2;
					} else {
						gnHiResFactor=1;
					}
				}
				return gnHiResFactor;
			} 
		}

		private static int gnHiResFactor=0;

		private static float gfDPIFactor=1.0f;


		public static float DPIFactor {
			get {
				return gfDPIFactor;
			}
		}	
		public static bool IsServicePack2 {
			get {
				// Service Pack 2 helpfully maps  DateTime format strings to XML XSD formats <g>
				// SP1 = 1.0.3316
				// SP2 = 1.0.5002
				if (Environment.Version.Major==1 && Environment.Version.Minor==0 && Environment.Version.Build<5002) {
					// For SP2 and 3.0 compatibility
					return false;
				}
				return true;
			}
		}



		public static void DrawImage(Graphics gfx, Image img, int left, int top, ImageAttributes attr) {
			gfx.DrawImage(img, new Rectangle(left,top,img.Width,img.Height),0,0,img.Width,img.Height,GraphicsUnit.Pixel,attr);
		}

		public static void DrawImage(Graphics gfx, Image img, Rectangle rectDest, ImageAttributes attr) {
			gfx.DrawImage(img, rectDest,0,0,img.Width,img.Height,GraphicsUnit.Pixel,attr);
		}


		public static void DrawImage(Graphics gfx, Image img, int left, int top) {
			gfx.DrawImage(img, left, top);
		}

		/// <summary>
		/// Looks up "&lt;assembly&gt;.img.norm.&lt;name&gt;" or
		/// "&lt;assembly&gt;.img.hires.&lt;name&gt;", depending on HiResFactor. A missing resource
		/// or any exception returns null.
		/// </summary>
		public static Bitmap LoadImageRes(string sResName) {
			Bitmap img=null;
			try {
				Assembly asm = Assembly.GetExecutingAssembly();
				string sResPath;
				string sAsmName=asm.GetName().Name;
				sResPath=sAsmName +".img.";
				if (HiResFactor == 1) {
					sResPath += "norm.";
				} else {
					sResPath += "hires.";
				}
			

				Stream s=asm.GetManifestResourceStream(sResPath + sResName);
				if (s != null) {
					img=new Bitmap(s);
				} 
			} catch (Exception) {
			}
			return img;
		}


		/// <summary>
		/// Same as LoadImageRes but without the norm/hires folder.
		/// </summary>
		public static Bitmap LoadImageResRaw(string sResName) {
			Bitmap img=null;
			try {
				Assembly asm = Assembly.GetExecutingAssembly();
				string sResPath;
				string sAsmName=asm.GetName().Name;
				sResPath=sAsmName +".img.";

				Stream s=asm.GetManifestResourceStream(sResPath + sResName);
				if (s != null) {
					img=new Bitmap(s);
				} 
			} catch (Exception) {
			}
			return img;
		}

		public static Stream LoadEmbeddedResource(object objNamespace , string sResName) {
			try {
				Assembly asm = Assembly.GetExecutingAssembly();
				string sResPath;
				// The prefix is the namespace of objNamespace's type, not the assembly name.
				// Returns null on any error.
				sResPath=objNamespace.GetType().Namespace +".";

				return asm.GetManifestResourceStream(sResPath + sResName);
			} catch (Exception) {
			}
			return null;

		}

		/// <summary>
		/// Loads &lt;prefix&gt;.0.ico, 1.ico and so on, stopping at the first missing number.
		/// Numbering must be contiguous from 0. Icons added before an error remain in the list.
		/// </summary>
		public static void FillImageList(string sNamespace, string sResPathPrefix ,  ImageList imglst) {
			try {
				Assembly asm = Assembly.GetExecutingAssembly();
				
				string sResPath=sNamespace + "." + sResPathPrefix + ".";
				string sExt=".ico";
				int i=0;
				while (true) {
					Stream s = asm.GetManifestResourceStream(sResPath + i.ToString() + sExt);
					if (s==null) break;

					imglst.Images.Add(new Icon(s));
					i++;
				}
			} catch (Exception x) {
				dorlatoUtil.MsgBox("FillImageList: Error loading icons: "+x.Message);
			}

		}

		public static ImageList CreateToolBarImageList(object objNamespace , string sFolder) {
			return CreateToolBarImageList(objNamespace.GetType().Namespace , sFolder);
		}

		/// <summary>
		/// Factor 2 loads 32x32 icons from "&lt;folder&gt;.hires". Otherwise it loads 16x16 icons
		/// from "&lt;folder&gt;.norm".
		/// </summary>
		public static ImageList CreateToolBarImageList(string sNamespace,string sFolder) {
			ImageList imglstToolbar=new ImageList();
			if (dorlatoUtil.HiResFactor==2) {
				imglstToolbar.ImageSize=new Size(32,32);
				dorlatoUtil.FillImageList(sNamespace,sFolder+".hires" , imglstToolbar);
			} else {
				imglstToolbar.ImageSize=new Size(16,16);
				dorlatoUtil.FillImageList(sNamespace,sFolder+".norm" , imglstToolbar);
			}
			return imglstToolbar;
		}


		/// <summary>
		/// Pops up mnuContext just above the toolbar, lined up with btnToolBar. If the button is
		/// not on the bar, X falls after the last button.
		/// </summary>
		public static void ShowToolButtonMenu(ToolBar barTool, ToolBarButton btnToolBar, ContextMenu mnuContext) {
			
            Point pntMenu;
			pntMenu=new Point(0,0);

			// calculate x from which button was pressed
			int nBtnPos=0;
			int i;

			for (i=0;i<barTool.Buttons.Count;i++) {
				if (barTool.Buttons[i] == btnToolBar) {
					break;
				}
				nBtnPos++;
			}
			// Each button is taken as 20 pixels wide at normal resolution. Example: the third
			// button (index 2) at factor 2 gives X = 80.
			pntMenu.X = nBtnPos * 20 * dorlatoUtil.HiResFactor;
			
			// calculate y from the height of all the menu items
			int nItemHeight=18;
			if (dorlatoUtil.HiResFactor==2) {
				nItemHeight=34;
			} 
			if (Language == "zh") {
				nItemHeight += HiResFactor ;
			}

			// The height starts at HiResFactor and adds one item height per entry. Entries whose
			// text starts with '-' count as separators at 10*factor. Example: factor 2 with two
			// items and one separator gives 2 + 34 + 34 + 20 = 90.
			int nPopupMenuHeight=HiResFactor;
			for (int j=0;j<mnuContext.MenuItems.Count;j++) {
				MenuItem item=mnuContext.MenuItems[j];
				if (item.Text.Length>0 && item.Text[0]=='-') {
					// draw separator - make smaller than normal item
					nPopupMenuHeight+=10*dorlatoUtil.HiResFactor;
				} else {
					nPopupMenuHeight+=nItemHeight;
				}
			}
			pntMenu.Y = barTool.Top - nPopupMenuHeight;	// 1 pixel is height of the top of the window?

			mnuContext.Show(barTool.Parent, pntMenu);
		}



		/// <summary>
		/// Gets a native icon handle for an ImageList entry. The hidden TreeView is given the list,
		/// so its native image list can be queried. Returns IntPtr.Zero if no window or list is
		/// found.
		/// </summary>
		public static IntPtr GetIconHandle(ImageList imglst,int index) {
			IntPtr hIcon=IntPtr.Zero;

			treDummy.ImageList=imglst;
			treDummy.Capture=true;				
			IntPtr hwndTreeView = GetCapture();
			treDummy.Capture=false;

			if (hwndTreeView != IntPtr.Zero) {
				IntPtr hImageList =(IntPtr)SendMessage(hwndTreeView,TVM_GETIMAGELIST,0,0);
				if (hImageList != IntPtr.Zero) {
					hIcon = ImageList_GetIcon(hImageList, index, 0);
				}
			}
			return hIcon;
		}



		// ShellExecute is not part of the Mobile framework. 
		// This is my adaptation of .NET's ShellExecute, 
		// which has slightly different parameters.  
		public static int ExecuteDoc(string sDoc, string sParam)
		{

			// allocate file name in unmanaged memory
			string sName = sDoc;
			// Both buffers are zero-initialized, and only the string bytes are copied, so the last
			// 2 bytes stay zero as the terminator. Example: "a.txt" gets 12 bytes, of which 10 are
			// copied. sDoc and sParam must not be null; pass "" for no parameters.
			int fileNameSize = sName.Length*2+2;
			IntPtr fileNamePtr = LocalAlloc(LPTR, fileNameSize);
			Marshal.Copy(System.Text.Encoding.Unicode.GetBytes(sName), 0, fileNamePtr, fileNameSize-2);

			// allocate parameters in unmanaged memory
			sName = sParam;
			int paramSize = sName.Length*2+2;
			IntPtr paramPtr = LocalAlloc(LMEM_ZEROINIT | 0x0020, paramSize);
			Marshal.Copy(System.Text.Encoding.Unicode.GetBytes(sName), 0, paramPtr, paramSize-2);

			SHELLEXECUTEEX ex=new SHELLEXECUTEEX();
			// 60 bytes = 15 fields of 4 bytes each in SHELLEXECUTEEX on a 32-bit device.
			ex.cbSize=60;
			ex.dwHotKey=0;
			ex.fMask=0;
			ex.hIcon=IntPtr.Zero;
			ex.hInstApp=IntPtr.Zero;
			ex.hProcess=IntPtr.Zero;
			ex.lpClass=IntPtr.Zero;
			ex.lpDirectory=IntPtr.Zero;
			ex.lpIDList=IntPtr.Zero;
			ex.lpParameters=paramPtr;
			ex.lpVerb=IntPtr.Zero;
			ex.nShow=0;
			ex.lpFile=fileNamePtr;
			// Both native buffers are freed right after the call, whatever it returns.
			int nRes=ShellExecuteEx(ref ex);
			LocalFree(fileNamePtr);
			LocalFree(paramPtr);

			return nRes;
		}

		public static int GetLineCount (TextBox text) {
            IntPtr hWnd = GetHWnd(text);
            if (hWnd != IntPtr.Zero) {
                return SendMessage(hWnd, dorlatoUtil.EM_GETLINECOUNT, 0, 0);
            }
            return 0;
        }


		/// <summary>
		/// Show comes first so the form is visible before its handle is taken through capture. The
		/// previous Capture state is restored before the window is brought forward.
		/// </summary>
		public static void ForceBringToFront (Form frm) {
            frm.Show();
			bool yCapture=frm.Capture;
            frm.Capture = true;
            IntPtr handle = GetCapture();
			frm.Capture=yCapture;
            SetForegroundWindow(handle);
            frm.Refresh();
        }


		/// <summary>
		/// On any failure sText keeps its previous value.
		/// </summary>
		public static bool ReadTextFile (string sFileName , ref string sText) {
	        try {
            	using (StreamReader reader = new StreamReader(sFileName)) {
    	            sText = reader.ReadToEnd();
	                return true;
            	}
			} catch (Exception ) {
				return false;
			}
		}


		/// <summary>
		/// Replaces any existing file with text.
		/// </summary>
		public static bool WriteTextFile (string sFileName , string text) {
			try {
				using (StreamWriter writer = new StreamWriter(sFileName)) {
					writer.Write(text);
				}
				return true;
			} catch (Exception ) {
				return false;
			}
		}
        public static string ApplicationName {
            get {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            }
        }

        /// <summary>
        /// Cuts CodeBase back to its last backslash and keeps that backslash. Without any backslash
        /// the result is "".
        /// </summary>
        public static string ApplicationDirectory {
            get {
                System.Text.StringBuilder str = new System.Text.StringBuilder(
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase
                    );
                if (str.Length > 0) {
                    while (str.Length > 0 && str[str.Length-1] !='\\') {
                        str.Remove(str.Length - 1, 1);
                    }
                }
                return str.ToString();
            }
        }

		public enum CSIDL {
			CSIDL_DESKTOP = 0,
			CSIDL_PROGRAMS = 2,
			CSIDL_PERSONAL = 5,
			CSIDL_FAVORITES_GRYPHON = 6,
			CSIDL_STARTUP = 7,
			CSIDL_STARTMENU = 11,
			CSIDL_FONTS = 20,
			CSIDL_FAVORITES = 22,
			CSIDL_WINDOWS = 36
		}

		/// <summary>
		/// Returns the folder with a trailing backslash, or "" if the call fails or yields an empty
		/// path. The buffer is 260 zero characters that the native call writes into.
		/// </summary>
		public static string GetSpecialFolderPath (CSIDL folderID) {
			try {
				string specialPath = "".PadRight(260, '\0');
				SHGetSpecialFolderPath(0, specialPath, folderID, false);
				int nullTerminatorIndex = specialPath.IndexOf('\0');
				if (nullTerminatorIndex > 0) {
					specialPath = specialPath.Substring(0, nullTerminatorIndex);
					return (specialPath[specialPath.Length-1]=='\\') ? specialPath : specialPath+'\\';
				}
			} catch {
			}
			return "";				
		}

        public static string MyDocumentsDirectory {
            get {
                string sDir=GetSpecialFolderPath(CSIDL.CSIDL_PERSONAL);

                return (sDir.Length>0)? sDir : "\\My Documents\\";
            }
        }

        public static string WindowsDirectory {
            get {
                string sDir = GetSpecialFolderPath(CSIDL.CSIDL_WINDOWS);

                return (sDir.Length>0)? sDir : "\\Windows\\";
            }
        }

        public static void MsgBox(string msg) {
            MessageBox.Show(msg, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,  MessageBoxDefaultButton.Button1);
        }

        public static DialogResult MsgBox (string msg , MessageBoxButtons msgboxButtons , MessageBoxIcon msgboxIcon) {
            return MessageBox.Show(msg, ApplicationName, msgboxButtons, msgboxIcon, MessageBoxDefaultButton.Button1);
        }

        public static void MsgBoxErr(string msg) {
            MessageBox.Show(msg, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
        }

		public static string DecimalSeparator {
			get {
				return System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			}
		}

		public static string ThousandSeparator {
			get {
				return System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
			}
		}

		public static string Language {
			get {
				return System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
			}
		}

		[DllImport("coredll.dll")]
		public static extern int SetWindowText(IntPtr hWnd, string lpString);


		/// <summary>
		/// Returns the extension including its dot, in lower case. Example: "Notes.TXT" gives
		/// ".txt". Names shorter than 3 characters, or names without a dot, give "".
		/// </summary>
		static public string ExtractFileExt(string sFileName) {
			if (sFileName.Length<3) return "";

			int i=sFileName.Length-1;
			while (i > 0 && sFileName[i] != '.') { 
				i--; 
			}
			if (sFileName[i]=='.') {
				return sFileName.Substring(i,sFileName.Length-i).ToLower();
			}
			return "";
		}

		/// <summary>
		/// Removes only the last extension. Example: "a.b.c" gives "a.b".
		/// </summary>
		static public string CutFileExt(string sFileName) {
			if (sFileName.Length<3) return sFileName;

			int i=sFileName.Length-1;
			while (i > 0 && sFileName[i] != '.') { 
				i--; 
			}
			if (sFileName[i]=='.') {
				return sFileName.Substring(0,i);
			}
			return sFileName;
		}

		/// <summary>
		/// Splits at the last '\' or '/'. A path ending in a separator gives "".
		/// </summary>
		static public string ExtractFilename(string sFileName) {
			char [] c=sFileName.ToCharArray();
			if (c != null) {
				for (int i=c.Length-1; i>=0; i--) {
					if (c[i] == '\\' || c[i]=='/') {
						return sFileName.Substring(i+1);
					}
				}
			}
			return sFileName;
		}

		public static string ClipboardText
		{
			get
			{
				return "";
			}
			set
			{
			}
		}


		/// <summary>
		/// Uses the first match of each pattern, and the end pattern is searched from the start of
		/// sText. Example: "x&lt;a&gt;y&lt;/a&gt;" with "&lt;a&gt;" and "&lt;/a&gt;" gives "y", or
		/// "&lt;a&gt;y&lt;/a&gt;" when yReturnPatterns is set. No match gives "".
		/// </summary>
		public static string ExtractPattern(string sText,string sStartPattern, string sEndPattern, bool yReturnPatterns) {
			int nStart=sText.IndexOf(sStartPattern);
			int nEnd=sText.IndexOf(sEndPattern);

			if (nStart >= 0 && nEnd > nStart) {
				int nSubStart=0;
				int nSubLength=0;
				if (yReturnPatterns) {
					nSubStart=nStart;
					nSubLength=nEnd+sEndPattern.Length-nSubStart;
				} else {
					nSubStart=nStart+sStartPattern.Length;
					nSubLength=nEnd-nSubStart;
				}
				return sText.Substring(nSubStart,nSubLength);
			}
			return "";
		}

		/// <summary>
		/// Scales every control by HiResFactor / DPIFactor. Example: factor 2 at 192 DPI gives
		/// DPIFactor 1.0, so sizes double. Factor 2 at 96 DPI gives DPIFactor 2.0, so sizes stay as
		/// they are.
		/// </summary>
		static public void ResizeControlsToHiRes(Control.ControlCollection lstControl) {
		    int nHiResFactor = HiResFactor;
			float fltDpiFactor = DPIFactor;
			// resize all child controls
			for(int i = 0; i < lstControl.Count; i++ ) {
				Control ctrl = lstControl[i];
				// Child positions are relative to their parent, so scaling each level on its own
				// keeps the layout consistent. The casts truncate fractions.
				ctrl.Bounds = new Rectangle(
					(int)(ctrl.Left * nHiResFactor / fltDpiFactor),
					(int)(ctrl.Top * nHiResFactor / fltDpiFactor),
					(int)(ctrl.Width * nHiResFactor / fltDpiFactor),
					(int)(ctrl.Height * nHiResFactor / fltDpiFactor));

				// resize children recursively
				if (ctrl.Controls!= null && ctrl.Controls.Count > 0)
					ResizeControlsToHiRes(ctrl.Controls);
			}
		}

		static public void ResizeFormToHiRes(Form frm) {
			Graphics gfx = frm.CreateGraphics();
			gfDPIFactor = (96*HiResFactor) / gfx.DpiX; //multiplies 96 DPI by HiResFactor (1 or 2) and divides by the device DPI to get the scaling factor for screen elements
			// The Graphics served only for the DPI.
			try {
				gfx.Dispose();
			} catch {}
			// DPIFactor is set as a side effect here and stays 1.0 until a form has been passed
			// in. At factor 1 on a 96-DPI screen nothing needs scaling.
			if (HiResFactor==1 && DPIFactor==1.0f) {
				return;
			}
				
			ResizeControlsToHiRes(frm.Controls);
		}

		/// <summary>
		/// Any character that is not a hex digit counts as 0, so it leaves the base digit unchanged
		/// in HexCharAdd.
		/// </summary>
		private static int HexCharToInt(char c) {
			switch(c) {
				case '0':
					return 0;
				case '1':
					return 1;
				case '2':
					return 2;
				case '3':
					return 3;
				case '4':
					return 4;
				case '5':
					return 5;
				case '6':
					return 6;
				case '7':
					return 7;
				case '8':
					return 8;
				case '9':
					return 9;
				case 'A':
				case 'a':
					return 10;
				case 'B':
				case 'b':
					return 11;
				case 'C':
				case 'c':
					return 12;
				case 'D':
				case 'd':
					return 13;
				case 'E':
				case 'e':
					return 14;
				case 'F':
				case 'f':
					return 15;
			}
			return 0;
		}

		/// <summary>
		/// Returns the hex digit for (a + b) mod 16, always in upper case. Example: 'F' + 'F' = 30
		/// mod 16 = 14, giving 'E'; '9' + '3' = 12, giving 'C'.
		/// </summary>
		private static char HexCharAdd(char cFirst, char cSecond) {
			int nFirstOffset=HexCharToInt(cFirst);
			int nSecondOffset=HexCharToInt(cSecond);
			int nNewOffset=(nFirstOffset+nSecondOffset)%16;
			if (nNewOffset>9) {
				// hex chars
				return (char)(0x37 + nNewOffset);
				// A=65, a=97, so we need to set it to 55 (decimal) which is the hex char code 0x37
			} 
			// numbers
			return (char)(0x30 + nNewOffset);
			// 0=48 (decimal) so we need to set it to the hex char code for a 0 - 0x30
		}
		/// <summary>
		/// Returns true while the 30-day trial is running. The registry key name is derived from
		/// the base GUID below, so the same program ID on the same device always maps to the same
		/// key. The first call creates the key and returns true. Later calls compare the stored
		/// expiry with the clock.
		/// </summary>
		public static bool ValidTrialVersion(string sProgramHexID) {
			bool result=false;
			string sBaseGUID="81234AF2-6500-4294-8C70-08AF14CDF6D4";
			string sDeviceID=dorlatoSystemInfo.GetDeviceID();
			
			System.Text.StringBuilder sb=new System.Text.StringBuilder(40);

			// build casper keyname
			sb.Append("{");
			int i;
			for(i=0;i<sBaseGUID.Length;i++) {
				char cTemp=sBaseGUID[i];
				switch(cTemp){
					case '-':
						sb.Append(cTemp);
						break;
					default:
						// Each hex digit of the base is added, mod 16, to the program ID character
						// at the same index. Past the end of the program ID, the device ID
						// character at that index is used instead. Past both, the base digit is
						// kept. Dashes are always copied, so ID characters at dash positions are
						// skipped.
						if (i<sProgramHexID.Length) {
							sb.Append(HexCharAdd(cTemp,sProgramHexID[i]));							
						} else if (i<sDeviceID.Length) {
							sb.Append(HexCharAdd(cTemp,sDeviceID[i]));							
						} else {
							sb.Append(cTemp);
						}
						break;
				}
			}
			sb.Append("}");
			string sSubKey="CLSID\\"+sb.ToString();
			RegistryKey rKey=Registry.ClassesRoot.OpenSubKey(sSubKey);

			if (rKey!=null) {
				// exists, check its value
				string sValue=(string)rKey.GetValue("");              
				if (sValue!=null) {
					long lValue=System.Convert.ToInt64(sValue);
					// 30 days in 100-ns ticks: 30*24*60*60*1000*10000 = 25,920,000,000,000. The
					// trial is valid only while now is after expiry minus 30 days and before
					// expiry, so moving the clock back before the start also fails. A non-numeric
					// stored value makes Convert.ToInt64 throw out of this method.
					long lMinValue=lValue - (30L * 24 * 60 * 60 * 1000 * 10000);
					long lDate=DateTime.Now.Ticks;
					result=lValue>lDate && lDate>lMinValue;
				}
				rKey.Close();
			} else	{
				// First run: the default value holds now + 30 days as a tick count in decimal
				// text. If the key cannot be created, the result stays false.
				rKey=Registry.ClassesRoot.CreateSubKey(sSubKey);
				if (rKey!=null) {
					long lDate=DateTime.Now.AddDays(30).Ticks;
					rKey.SetValue("", lDate.ToString());
					rKey.Close();
					// add classid key
					rKey=Registry.ClassesRoot.CreateSubKey(sSubKey+"\\InProcServer32");
					if (rKey != null) rKey.Close();
					result=true;
				}
			}
			return result;		
		}

		/// <summary>
		/// Both edges are inclusive. Rectangle.Contains excludes Right and Bottom, so results
		/// differ on those lines.
		/// </summary>
		public static bool IsPointInRectangle(Point pt, Rectangle rect) {
			return (pt.X >= rect.Left && pt.X <= rect.Right && pt.Y >= rect.Top && pt.Y <= rect.Bottom);
		}

		public static bool IsPointInRectangle(int x , int y, Rectangle rect) {
			return (x >= rect.Left && x <= rect.Right && y >= rect.Top && y <= rect.Bottom);
		}

		public static bool ScreenModePortrait {
			get {
				return (Screen.PrimaryScreen.Bounds.Height >Screen.PrimaryScreen.Bounds.Width);
			}
		}

		/// <summary>
		/// True only for 320x320 or 640x640 screens. FontFactor shrinks fonts to 0.75 on these.
		/// </summary>
		public static bool ScreenModeWideSquare {
			get {
				return (Screen.PrimaryScreen.Bounds.Width==Screen.PrimaryScreen.Bounds.Height && 
						(Screen.PrimaryScreen.Bounds.Width==320 || Screen.PrimaryScreen.Bounds.Width==640));
			}
		}

		public static float FontFactor {
			get {
				if (ScreenModeWideSquare) {
					return 0.75f;
				}
				return 1;
			}
		}

		public static bool ScreenModeLandscape {
			get {
				return (Screen.PrimaryScreen.Bounds.Width>Screen.PrimaryScreen.Bounds.Height);
			}
		}

		public static bool ScreenModeSquare {
			get {
				return (Screen.PrimaryScreen.Bounds.Width==Screen.PrimaryScreen.Bounds.Height);
			}
		}

		public static bool ScreenSmartphoneSmall {
			get {
				return (Screen.PrimaryScreen.Bounds.Width<240);
			}
		}



		/// <summary>
		/// Turns on tooltips for the menu bar toolbar of frm and hands it the captions. The
		/// returned block must stay allocated while the toolbar may show tips, then be released
		/// with DestroyToolBarToolTips. A null caption array returns IntPtr.Zero and changes
		/// nothing.
		/// </summary>
		public static IntPtr CreateToolBarToolTips(Form frm , string [] asToolTip) {

			IntPtr hTip;

			if (asToolTip == null) 
				return IntPtr.Zero;

			// HACK - Get menu handle of current form (assume target is this form's menu), 
			// as we have no default mechanism in .NET CF for setting this
			bool yCapture=frm.Capture;
			frm.Capture=true;				
			IntPtr hWndForm = GetCapture();
			frm.Capture=yCapture;
			// The toolbar is the menu bar found for the form's window handle. The style is read
			// and ORed with TBSTYLE_TOOLTIPS, so the existing style bits are kept.
			IntPtr hWndParent=SHFindMenuBar(hWndForm);
			// enable tool tips on the toolbar button of this form
			SendMessage(hWndParent, TB_SETSTYLE, 0, SendMessage(hWndParent, TB_GETSTYLE, 0, 0) | TBSTYLE_TOOLTIPS);


			int toolTipStyle = SendMessage(hWndParent, TB_GETSTYLE, 0, 0);      

			// enter the captions for the tips
			hTip = AllocateUnmanagedStringArray(asToolTip);
			if (hTip != IntPtr.Zero) {
				SendMessage(hWndParent, TB_SETTOOLTIPS, asToolTip.Length, hTip);
				return hTip;
			}
			return IntPtr.Zero;
		}


		/// <summary>
		/// Zeroes the caller's pointer after freeing, so a second call is harmless.
		/// </summary>
		public static void DestroyToolBarToolTips(ref IntPtr ptrToolTips) {
			if (ptrToolTips != IntPtr.Zero) {
				LocalFree(ptrToolTips);
				ptrToolTips = IntPtr.Zero;
			}
		}


		/// <summary>
		/// Builds one LocalAlloc block: a table of 4-byte string pointers followed by the
		/// zero-terminated UTF-16 strings. One LocalFree releases everything. Example: {"Ab","C"}
		/// takes 8 bytes of pointers plus (3+2)*2 = 10 bytes of text, 18 in all.
		/// </summary>
		private static IntPtr AllocateUnmanagedStringArray( string[] array ) {
			// Microsoft's P/Invoke tutorial claims CLR strings are always
			// Unicode, so exact calculations aren't required here.
			// The unmanaged strings are actually allocated right after the array of pointers.

			// required size is equal to the size of the pointers, plus the sum of the lengths of
			// the strings plus the null terminating characters.
			int sizeOfStrings = 0;
			for( int i = 0; i < array.Length; i++ )
				sizeOfStrings += ( array[i].Length + 1 ) * Marshal.SystemDefaultCharSize;

			// Pointers are written as 4-byte Int32 values, so this layout holds only for 32-bit
			// addresses.
			int sizeOfPointers = 4 * array.Length;
			IntPtr hStrings = dorlatoUtil.LocalAlloc( LMEM_ZEROINIT, sizeOfPointers + sizeOfStrings );

			IntPtr ptrNextString = hStrings;
			IntPtr ptrNextStringData = new IntPtr( hStrings.ToInt32()+ sizeOfPointers ); 

			for( int i = 0; i < array.Length; i++ ) {
				// write the pointer to the next string
				Marshal.WriteInt32( ptrNextString, ptrNextStringData.ToInt32() );

				// Copy the string to unmanaged memory
				byte[] data = System.Text.Encoding.Unicode.GetBytes(array[i]);
				Marshal.Copy(data, 0, ptrNextStringData, data.Length);

				// set ptrToNextString to point to the next IntPtr in the array
				ptrNextString = new IntPtr( ptrNextString.ToInt32() + 4 );

				// Skipping one extra character leaves a zero terminator in place, since only the
				// string bytes are copied and the block is zero-filled.
				ptrNextStringData = new IntPtr( ptrNextStringData.ToInt32()+ data.Length + Marshal.SystemDefaultCharSize);
			}
			return hStrings;
		}



		public static void PlaySoundFile(string sFilename) {
			dorlatoUtil.PlaySound(sFilename , IntPtr.Zero , SND_FILENAME| SND_ASYNC);
		}

		/// <summary>
		/// Plays asynchronously and does nothing when the file does not exist.
		/// </summary>
		public static void PlaySoundDefault() {
			string sName = "\\Windows\\Default.wav";
			if (System.IO.File.Exists(sName)) {
				dorlatoUtil.PlaySoundFile(sName);
			}
		}


		/// <summary>
		/// Format and overflow errors give nDefault. A null string gives 0, because Convert.ToInt32
		/// treats null as zero.
		/// </summary>
		public static int StrToIntDef(string sValue, int nDefault) {
			try {
				return Convert.ToInt32(sValue);
			} catch  {
				return nDefault;
			}
		}

		/// <summary>
		/// Checks shape only: digits and dots, each dot right after a digit, and exactly three
		/// dots. Digit runs are not limited in length or value. An empty host gives false.
		/// </summary>
		public static bool IsIPAddress(string host) {
			bool yDigitRead=false;
			int nDotCount=0;
			for (int i=0;i<host.Length;i++) {
				char ch=host[i];
				if (ch>='0' && ch <='9') {
					yDigitRead=true;// 1 number
				} else if (ch=='.' && yDigitRead !=false) {
					nDotCount++;
					yDigitRead=false;
				} else {
					// invalid character for ip address
					return false;
				}
			}
			return (nDotCount==3);
		}

		/// <summary>
		/// Nothing is sent over the network. An IP-shaped host is accepted as it is, and a name
		/// counts if DNS returns at least one address. Any exception gives false.
		/// </summary>
		public static bool Ping(string host) {
			try {
				// pingable if ip address or resolves
				if (IsIPAddress(host)) {
					return true;
				}
				IPHostEntry ipHostEntry = System.Net.Dns.Resolve(host);
				if (ipHostEntry != null && ipHostEntry.AddressList!=null && ipHostEntry.AddressList.Length>0) {
					return true;
				}
			} catch {
			}
			return false;
		}

		// You can use the GetCapture function to access the Windows handle property for controls that do not have a handle 
		// when you need to use a control's window handle with the Win32 API.
		public static IntPtr GetHWnd(Control ctrl) {
			// The window that currently has capture is saved here and restored with SetCapture
			// below. Taking a control's handle this way would otherwise take capture from whoever
			// held it.
			IntPtr capHWnd = GetCapture();

			ctrl.Capture = true;
			IntPtr hwnd = dorlatoUtil.GetCapture();
			ctrl.Capture = false;

			dorlatoUtil.SetCapture(capHWnd);

			return hwnd;
		}



		/// <summary>
		/// Stops all painting of ctl until UnlockControl is called for it.
		/// </summary>
		public static void LockControl(Control ctl) {
			IntPtr hWnd=GetHWnd(ctl);
		    if (hWnd != IntPtr.Zero) {
				SendMessage(hWnd,WM_SETREDRAW,0,0);
			}
		}

		private static int gnFirstLogTickCount=0;

		public static void Log (string msg) {
		}

		public static bool CreateProcess(string sEXE, string sParam) {
			return CreateProcess(sEXE, sParam, IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, new ProcessInfo());
		}

		/// <summary>
		/// Pairs with LockControl. Turning redraw back on does not repaint by itself, so the whole
		/// window, its frame and all its children are invalidated and erased.
		/// </summary>
		public static void UnlockControl(Control ctl) {
			IntPtr hWnd=GetHWnd(ctl);
			if (hWnd != IntPtr.Zero) {
				SendMessage(hWnd,WM_SETREDRAW,1,0);
				RedrawWindow(hWnd, 0, 0, RDW_INVALIDATE | RDW_ERASE | RDW_FRAME | RDW_ALLCHILDREN);
			}
		}


		/// <summary>
		/// Returns the index of the second byte of the first zero byte pair at or after start, or
		/// the last index if there is none. The scan is not aligned to even offsets.
		/// </summary>
		static int TerminationIndex(byte[] buf, int start) {
			for (int i=start; i<buf.Length; i++) {
				if (buf[i]==0x00 && buf[i+1]==0x00) 
					return i+1;
			}
			return buf.Length-1;
		}


		/// <summary>
		/// cbSize is filled from Marshal.SizeOf before each call.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]  
		private class SHRGINFO {                      
			public uint     cbSize;                 
			public IntPtr   hwndClient              = IntPtr.Zero; 
			public int      x;                
			public int      y;             
			public uint     dwFlags;              
		}  

		public static void SIPSetDummyMenu(Form frm, MainMenu mnu) {
			frmMain=frm;
			mnuMain=mnu;
		}

		private static Form frmMain=null;
		private static MainMenu mnuMain=null;

		/// <summary>
		/// With a menu registered through SIPSetDummyMenu, enabling attaches that menu before the
		/// panel is enabled. Disabling turns the panel off before the menu is removed. Exceptions
		/// are swallowed, so a failed change leaves the state as it was.
		/// </summary>
		public static bool SIPEnabled {
			get {
				return gxSIP.Enabled;
			} 
			set {
				try {
					if (frmMain!=null && mnuMain!=null) {
                		if (value) {
							frmMain.Menu = mnuMain;
							gxSIP.Enabled=true;
						} else {
							// remove main menu
							gxSIP.Enabled=false;
							frmMain.Menu = null;
							frmMain.Invalidate();
						}
					} else {
						gxSIP.Enabled=value;
					}
				} catch {
				}
			}
		}

		public static int SIPTopPos {
			get {
				return gxSIP.Bounds.Top;
			}
		}


		[DllImport("coredll", EntryPoint="SystemIdleTimerReset")]
        static extern void SystemIdleTimerReset();

		static string gsPowerMsgWindowName="";

		[DllImport("coredll", EntryPoint="RegisterWindowMessage")]
		private static extern UInt32 RegisterWindowMessage(string sWindowName);

		static PowerOnAlarmWindow wndPowerOnAlarm=null;

		/// <summary>
		/// Hidden message window that runs evtPowerOn on the form's thread when the registered
		/// message arrives. Invoke blocks until the handler finishes.
		/// </summary>
		private class PowerOnAlarmWindow : MessageWindow {
			private uint gnMessageID;
			private Form frmMain;
			private EventHandler evtPowerOn;

			public PowerOnAlarmWindow(Form frmMain, EventHandler evtPowerOn, string sWindowName) {
				this.frmMain=frmMain;
				this.evtPowerOn=evtPowerOn;
				// RegisterWindowMessage returns the same ID for the same name across processes, so
				// a sender using that name reaches this window.
				gnMessageID=RegisterWindowMessage(sWindowName);
			}

			protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message msg) {
				if (msg.Msg == gnMessageID) {
					frmMain.Invoke(evtPowerOn);
				}
				base.WndProc(ref msg);
			}
		}

		public static void ResetIdleTimer() {
			SystemIdleTimerReset();
		}	

		[DllImport("coredll", EntryPoint="GetCapture")]
		private static extern IntPtr GetCapture();

		[DllImport("coredll", EntryPoint="GetDC")]
		static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("coredll", EntryPoint="ReleaseDC")]
		static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("coredll", EntryPoint="SelectObject")]
		static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

		[DllImport("coredll", EntryPoint="DeleteObject")]
		static extern bool DeleteObject(IntPtr hObject);


		[DllImport("coredll", EntryPoint="GetTextExtentExPoint")] // ANSI
		private static extern int GetTextExtentExPoint (IntPtr hdc, string lpString, int cchString, int nMaxExtent, out int lpnFit, int[] alpDx, ref Size size);

		[DllImport("coredll", EntryPoint="DrawText")]
		private static extern int DrawText(IntPtr hdc, string lpString, int cchString, ref Rectangle rectBounds, int nDT_Options);






		/// <summary>
		/// A hidden TreeView shared as a source of a native window for GetIconHandle and
		/// GetTextHeight. The two methods change its ImageList and Font.
		/// </summary>
		static TreeView treDummy=new TreeView();

		// This returns the power status in percent, or 100 on AC power
		public static int GetBatteryInPercent() {
			SYSTEM_POWER_STATUS_EX BS = new SYSTEM_POWER_STATUS_EX();

			// Returns 0 when the status call fails and 100 on AC power, whatever the battery level
			// is.
			if(dorlatoUtil.GetSystemPowerStatusEx(BS, false) != 1) {
				return 0;
			}
			else {
				if(BS.ACLineStatus == 1) {
					return 100;
				} else {
					return BS.BatteryLifePercent;
				}
			}
		}

		[DllImport("coredll", EntryPoint="SetCapture")]
			private static extern IntPtr SetCapture(IntPtr hwnd);

		[DllImport("coredll", EntryPoint="GetLastError")]
		private static extern int GetLastError();

		[DllImport("coredll", EntryPoint="CeRunAppAtEvent")]
		static extern int CeRunAppAtEvent(string sAppName, int nWhichEvent);


		/// <summary>
		/// Passed as a class, so it is marshalled by reference. The field order must follow the
		/// native power status structure.
		/// </summary>
		private class SYSTEM_POWER_STATUS_EX
		{
			public byte ACLineStatus;
			public byte BatteryFlag;
			public byte BatteryLifePercent;
			public byte Reserved1;
			public uint BatteryLifeTime;
			public uint BatteryFullLifeTime;
			public byte Reserved2;
			public byte BackupBatteryFlag;
			public byte BackupBatteryLifePercent;
			public byte Reserved3;
			public uint BackupBatteryLifeTime;
			public uint BackupBatteryFullLifeTime; 
		};



		/// <summary>
		/// Returns the pixel height needed to word-wrap text into width, measured with fnt. Returns
		/// 0 if no window or device context is available.
		/// </summary>
		public static int GetTextHeight (Graphics gfx, Font fnt, string text , int width) {
			// DT_CALCRECT (0x00000400) Determines the width and height of the rectangle. 
			// If there are multiple lines of text, DrawText will modify the 
			// right side of the rectangle to contain the longest line. 
			// DrawText will update the bottom of the rectangle to hold the text.
			treDummy.Font=fnt;
			IntPtr hWnd = dorlatoUtil.GetHWnd( treDummy    );
			if (hWnd == IntPtr.Zero) return 0;

			IntPtr hDC = GetDC(hWnd );
			if (hDC == IntPtr.Zero) return 0;

			// A window's DC holds the system font: fnt is selected into it for the measure.
			IntPtr hFont = fnt.ToHfont();
			IntPtr hOldFont = SelectObject(hDC, hFont);
			// The 100 is only a starting height. DT_CALCRECT makes DrawText measure instead of
			// draw and move the bottom edge to fit the text.
			Rectangle rectCalc = new Rectangle(0,0,width,100);
			DrawText( hDC , text , text.Length , ref rectCalc , DT_CALCRECT | DT_WORDBREAK); 
			SelectObject(hDC, hOldFont);
			DeleteObject(hFont);
			dorlatoUtil.ReleaseDC(hWnd, hDC);
			return rectCalc.Height;
		}



     
		[DllImport("aygshell", EntryPoint="SHRecognizeGesture")]        
		private static extern uint SHRecognizeGesture(SHRGINFO shrg );

		public static bool RecognizeTapAndHold(Control ctl, int x , int y) {
			bool bResult=false;     
			SHRGINFO gi=new SHRGINFO();
			gi.cbSize=(uint)Marshal.SizeOf(gi);

			gi.hwndClient = dorlatoUtil.GetHWnd( ctl    );
			gi.x=x;
			gi.y=y;
			// With SHRG_RETURNCMD, the gesture result comes back as the return value. Only a
			// context-menu result counts as tap and hold.
			gi.dwFlags=SHRG_RETURNCMD;
			if (gi.hwndClient!=IntPtr.Zero) {
				bResult=(dorlatoUtil.SHRecognizeGesture(gi)==GN_CONTEXTMENU);
			}                 
			return bResult;
		}              

		[DllImport("aygshell", EntryPoint="SHFindMenuBar")]
		private static extern IntPtr SHFindMenuBar(IntPtr hwnd);

		[DllImport("coredll", EntryPoint="ImageList_GetIcon")]
		private static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, uint flags);

		[DllImport("coredll", EntryPoint="SetForegroundWindow")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);


		[DllImport("coredll", EntryPoint="RedrawWindow")]
		static extern bool RedrawWindow(IntPtr hWnd, int rect, int region, int flags);



		[DllImport("coredll", EntryPoint="GetWindow")]
		static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

		public enum InputMode {
            Spell,
            T9,
            Numbers,
            Text
        }

		/// <summary>
		/// The input-mode message goes to the control's first child window, not to the control
		/// itself. The mode is sent as the enum ordinal: Spell 0, T9 1, Numbers 2, Text 3.
		/// </summary>
		public static void SetInputMode(System.Windows.Forms.Control ctrl , dorlatoUtil.InputMode mode ) {
			      
   			ctrl.Capture = true; 
            IntPtr parenthandle = GetCapture();
            ctrl.Capture = false;
            IntPtr childhandle = GetWindow(parenthandle, GW_CHILD);
            SendMessage(childhandle, EM_SETINPUTMODE, 0, (IntPtr)(int)mode);
        }

		[DllImport("coredll", EntryPoint="PlaySound")]
		public static extern bool PlaySound(string szSound, IntPtr hMod, int flags);

		[DllImport("coredll", EntryPoint="GetSystemPowerStatusEx")]        
			private static extern uint GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX lpSystemPowerStatus, bool fUpdate);              


		public enum WindowShowStyle : uint
		{
			/// <summary>Hides the window and activates another window.</summary>
			/// <remarks>See SW_HIDE</remarks>
			Hide = 0,
			/// <summary>Activates and displays a window. If the window is minimized 
			/// or maximized, the system restores it to its original size and 
			/// position. An application should specify this flag when displaying 
			/// the window for the first time.</summary>
			/// <remarks>See SW_SHOWNORMAL</remarks>
			ShowNormal = 1,
			/// <summary>Activates the window and displays it as a minimized window.</summary>
			/// <remarks>See SW_SHOWMINIMIZED</remarks>
			ShowMinimized = 2,
			/// <summary>Activates the window and displays it as a maximized window.</summary>
			/// <remarks>See SW_SHOWMAXIMIZED</remarks>
			ShowMaximized = 3,
			/// <summary>Maximizes the specified window.</summary>
			/// <remarks>See SW_MAXIMIZE</remarks>
			Maximize = 3,
			/// <summary>Displays a window in its most recent size and position. 
			/// This value is similar to "ShowNormal", except the window is not 
			/// actived.</summary>
			/// <remarks>See SW_SHOWNOACTIVATE</remarks>
			ShowNormalNoActivate = 4,
			/// <summary>Activates the window and displays it in its current size 
			/// and position.</summary>
			/// <remarks>See SW_SHOW</remarks>
			Show = 5,
			/// <summary>Minimizes the specified window and activates the next 
			/// top-level window in the Z order.</summary>
			/// <remarks>See SW_MINIMIZE</remarks>
			Minimize = 6,
			/// <summary>Displays the window as a minimized window. This value is 
			/// similar to "ShowMinimized", except the window is not activated.</summary>
			/// <remarks>See SW_SHOWMINNOACTIVE</remarks>
			ShowMinNoActivate = 7,
			/// <summary>Displays the window in its current size and position. This 
			/// value is similar to "Show", except the window is not activated.</summary>
			/// <remarks>See SW_SHOWNA</remarks>
			ShowNoActivate = 8,
			/// <summary>Activates and displays the window. If the window is 
			/// minimized or maximized, the system restores it to its original size 
			/// and position. An application should specify this flag when restoring 
			/// a minimized window.</summary>
			/// <remarks>See SW_RESTORE</remarks>
			Restore = 9,
			/// <summary>Sets the show state based on the SW_* value specified in the 
			/// STARTUPINFO structure passed to the CreateProcess function by the 
			/// program that started the application.</summary>
			/// <remarks>See SW_SHOWDEFAULT</remarks>
			ShowDefault = 10,
			/// <summary>Windows CE 5.0 and later: Minimizes a window, even if the 
			/// thread that owns the window is not responding. This flag should only 
			/// be used when minimizing windows from a different thread.</summary>
			/// <remarks>See SW_FORCEMINIMIZE</remarks>
			ForceMinimized = 11
		}
						



		[DllImport("coredll", EntryPoint="CreateProcess", SetLastError=true)]
		private static extern bool CreateProcess(string pszImageName, string pszCmdLine, 
			IntPtr psaProcess, IntPtr psaThread, Int32 fInheritHandles, 
			Int32 fdwCreate, IntPtr pvEnvironment, IntPtr pszCurDir,
			IntPtr psiStartInfo,ProcessInfo pi);


		[DllImport("coredll", EntryPoint="SendMessage")]
		static extern int SendMessage(IntPtr hWnd, Int32 msg, IntPtr wParam, IntPtr lParam);
		[DllImport("coredll", EntryPoint="SendMessage")]
		static extern int SendMessage(IntPtr hWnd, Int32 msg, IntPtr wParam, Int32 lParam);
		[DllImport("coredll", EntryPoint="SendMessage")]
		static extern int SendMessage(IntPtr hWnd, Int32 msg, Int32 wParam, IntPtr lParam);
		[DllImport("coredll", EntryPoint="SendMessage")]
		static extern int SendMessage(IntPtr hWnd, Int32 msg, Int32 wParam, Int32 lParam);

		[DllImport("coredll.dll", EntryPoint="CeGetUserNotification", SetLastError=true)]
		static extern bool CeGetUserNotification(IntPtr hNotification, int cBufferSize, out int pcBytesNeeded, [ Out] byte[] Buffer );

		[DllImport("coredll.dll", EntryPoint="CeGetUserNotificationHandles", SetLastError=true)]
		static extern bool CeGetUserNotificationHandles(IntPtr[] rghNotifications, int cHandles, out int pcHandlesNeeded );

		[DllImport("coredll.dll", EntryPoint="CeClearUserNotification", SetLastError=true)]
		static extern bool CeClearUserNotification(IntPtr hNotification);




		/// <summary>
		/// Clears every user notification whose application name contains appNamePart. An empty
		/// appNamePart matches every notification, because IndexOf("") is 0.
		/// </summary>
		public static void DeleteNotificationsMatching(string appNamePart) {
			int needed;
			// The first call passes no buffer and only reports how many handles exist. The second
			// call fills an array of that size. If there are none, the loop does nothing.
			CeGetUserNotificationHandles(null, 0, out needed);
			IntPtr[] handles = new IntPtr[needed];
			CeGetUserNotificationHandles(handles, needed, out needed);
			foreach(IntPtr h  in handles) {
				// Same two-step pattern: query the byte size, then fetch into a buffer of that
				// size.
				CeGetUserNotification(h, 0, out needed, null);
				byte[] buffer = new byte[needed];
				if (CeGetUserNotification(h, needed, out needed, buffer)) {
					// The application name is read as UTF-16 from byte offset 68 up to the first
					// pair of zero bytes.
					int appNameIndex=TerminationIndex(buffer, 68);
					string appName = System.Text.Encoding.Unicode.GetString(buffer, 68, appNameIndex-68);
					if (appName.IndexOf(appNamePart)>=0) {
						CeClearUserNotification(h);
					}
				}
			}			
		}

		[DllImport("coredll", EntryPoint = "SHGetSpecialFolderPath")]
		private static extern int SHGetSpecialFolderPath(int hWndOwner, string pcPath, CSIDL folder, bool create);

		/* Memory allocation function */
		[DllImport("coredll.dll")]
		private static extern IntPtr LocalAlloc(int uFlags, int uBytes);

		[DllImport("coredll.dll")]
		private static extern IntPtr LocalFree(IntPtr p);
	}

	/// <summary>
	/// Handles and ids of a process that CreateProcess started, filled in by the call.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class ProcessInfo {
		public IntPtr hProcess;
		public IntPtr hThread;
		public int dwProcessID;
		public int dwThreadID;
	}
}
