/*
 * Runs the main window of a file-encryption program. Main builds the form, Start checks the
 * licence and does the login, and only then does the list show a folder filtered by the view
 * settings. Menu commands encrypt or decrypt the selected file or a whole folder through
 * FileCryptor instances, each kept in xCrypt while it runs so the cancel menu can reach it. Config
 * holds every setting: it is read on each refresh and written on folder changes, column resizes,
 * favourite edits and exit. A message filter records the last user input, and a timer closes the
 * program after the configured idle time.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using dorlato;

namespace visCrypt
{
	/// <summary>
	/// Main window and program entry: checks the licence, leads through the login and lists the
	/// current folder, whose files and folders it encrypts and decrypts.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form, IMessageFilter
	{
		/// <summary>
		/// Compared against upper-cased names, so it must stay upper case for IsEncryptedFile and
		/// Start's Encrypt choice to match.
		/// </summary>
		public static string gsVCExtensionExt = ".VCY";

		private const string PRODUCT_CODE = "VCRYPT";
		private const string PROGRAM_ID = "56435259";
		private const int IMG_FOLDER = 0;
		private const int IMG_DOCUMENT = 1;
		private const int IMG_DOCUMENT_CRYPT = 2;
		/// <summary>
		/// Number of Config.Favorites slots that GetFavorites reads and SetFavorites always writes,
		/// with empty strings in the unused ones.
		/// </summary>
		private const int MAX_FAVORITES = 10;
		/// <summary>
		/// Length of the last-folders list kept by AddLastViewedDir.
		/// </summary>
		private const int MAX_LASTVIEWEDDIRS = 5;
		/// <summary>
		/// Windows message numbers for a key press and a left-button press, checked in
		/// PreFilterMessage.
		/// </summary>
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_LBUTTONDOWN = 0x0201;

		/// <summary>
		/// Setting this stops DirectoryCrypt before the next file; it is checked together with
		/// frmLogin's own flag.
		/// </summary>
		public bool glCancelEncryption;

		private System.Windows.Forms.MainMenu mnuMain;
		private System.Windows.Forms.MenuItem miCrypt;
		private System.Windows.Forms.MenuItem miMenu;
		private System.Windows.Forms.MenuItem miEncrypt;
		private System.Windows.Forms.MenuItem miDecrypt;
		private System.Windows.Forms.MenuItem miFileinfo;
		private System.Windows.Forms.MenuItem miFolderinfo;
		private System.Windows.Forms.MenuItem miSettings;
		private System.Windows.Forms.MenuItem miChangeLogin;
		private System.Windows.Forms.MenuItem miSeparator;
		private System.Windows.Forms.MenuItem miView;
		private System.Windows.Forms.MenuItem miShowEncrypted;
		private System.Windows.Forms.MenuItem miShowDecrypted;
		private System.Windows.Forms.MenuItem miShowSystem;
		private System.Windows.Forms.MenuItem miShowFolders;
		private System.Windows.Forms.MenuItem miShowFavorites;
		private System.Windows.Forms.MenuItem miDateColumn;
		private System.Windows.Forms.MenuItem miSizeColumn;
		private System.Windows.Forms.MenuItem miFavorites;
		private System.Windows.Forms.MenuItem miAddFavorite;
		private System.Windows.Forms.MenuItem miRemoveFavorite;
		private System.Windows.Forms.MenuItem miLastFolders;
		private System.Windows.Forms.MenuItem miSeparator2;
		private System.Windows.Forms.MenuItem miSeparator3;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.MainMenu mnuCancelAction;
		private System.Windows.Forms.MenuItem miCancelAction;
		private System.Windows.Forms.Panel pnlTop;
		private System.Windows.Forms.Label lblDir;
		private System.Windows.Forms.ListView lvFiles;
		private System.Windows.Forms.ColumnHeader chName;
		private System.Windows.Forms.ColumnHeader chDate;
		private System.Windows.Forms.ColumnHeader chSize;
		private System.Windows.Forms.ImageList ilIcons;
		/// <summary>
		/// Ticks every 10 seconds once Start enables it.
		/// </summary>
		private System.Windows.Forms.Timer tmrShutdown;

		private frmLogin frmLogin;
		/// <summary>
		/// The FileCryptor that is running, or null; miCancelAction_Click forwards to it.
		/// </summary>
		private FileCryptor xCrypt;
		/// <summary>
		/// Full path of the listed folder; it stays null until OpenFolder first runs, which
		/// PrepareExit checks.
		/// </summary>
		private string gsCurrentDir;
		private ListSorter xSorter = new ListSorter();
		/// <summary>
		/// Maps an upper-cased extension to its index in ilIcons.
		/// </summary>
		private System.Collections.Hashtable htIconCache = new System.Collections.Hashtable();

		public frmMain()
		{
			InitializeComponent();
			dorlatoLocalization.LoadTextResources(this, Config.Language);
			dorlatoLocalization.LocalizeObject(this);
			dorlatoUtil.ResizeFormToHiRes(this);

			// The order of these Add calls fixes IMG_FOLDER, IMG_DOCUMENT and IMG_DOCUMENT_CRYPT;
			// device icons fetched later are appended after them.
			ilIcons.Images.Add(dorlatoUtil.LoadImageRes("folder.png"));
			ilIcons.Images.Add(dorlatoUtil.LoadImageRes("document.png"));
			ilIcons.Images.Add(dorlatoUtil.LoadImageRes("document_crypt.png"));
			// Set once; the Sort calls in FillList and lvFiles_ColumnClick use it.
			lvFiles.ListViewItemSorter = xSorter;
		}

		#region Vom Windows Form-Designer generierter Code
		private void InitializeComponent()
		{
			this.mnuMain = new System.Windows.Forms.MainMenu();
			this.miCrypt = new System.Windows.Forms.MenuItem();
			this.miMenu = new System.Windows.Forms.MenuItem();
			this.miEncrypt = new System.Windows.Forms.MenuItem();
			this.miDecrypt = new System.Windows.Forms.MenuItem();
			this.miFileinfo = new System.Windows.Forms.MenuItem();
			this.miFolderinfo = new System.Windows.Forms.MenuItem();
			this.miSettings = new System.Windows.Forms.MenuItem();
			this.miChangeLogin = new System.Windows.Forms.MenuItem();
			this.miSeparator = new System.Windows.Forms.MenuItem();
			this.miView = new System.Windows.Forms.MenuItem();
			this.miShowEncrypted = new System.Windows.Forms.MenuItem();
			this.miShowDecrypted = new System.Windows.Forms.MenuItem();
			this.miShowSystem = new System.Windows.Forms.MenuItem();
			this.miShowFolders = new System.Windows.Forms.MenuItem();
			this.miShowFavorites = new System.Windows.Forms.MenuItem();
			this.miDateColumn = new System.Windows.Forms.MenuItem();
			this.miSizeColumn = new System.Windows.Forms.MenuItem();
			this.miFavorites = new System.Windows.Forms.MenuItem();
			this.miAddFavorite = new System.Windows.Forms.MenuItem();
			this.miRemoveFavorite = new System.Windows.Forms.MenuItem();
			this.miLastFolders = new System.Windows.Forms.MenuItem();
			this.miSeparator2 = new System.Windows.Forms.MenuItem();
			this.miSeparator3 = new System.Windows.Forms.MenuItem();
			this.miExit = new System.Windows.Forms.MenuItem();
			this.mnuCancelAction = new System.Windows.Forms.MainMenu();
			this.miCancelAction = new System.Windows.Forms.MenuItem();
			this.pnlTop = new System.Windows.Forms.Panel();
			this.lblDir = new System.Windows.Forms.Label();
			this.lvFiles = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chDate = new System.Windows.Forms.ColumnHeader();
			this.chSize = new System.Windows.Forms.ColumnHeader();
			this.ilIcons = new System.Windows.Forms.ImageList();
			this.tmrShutdown = new System.Windows.Forms.Timer();
			this.pnlTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// mnuMain
			// 
			this.mnuMain.MenuItems.Add(this.miCrypt);
			this.mnuMain.MenuItems.Add(this.miMenu);
			// 
			// miCrypt
			// 
			this.miCrypt.Text = "Verschlüsseln";
			this.miCrypt.Click += new System.EventHandler(this.miCrypt_Click);
			// 
			// miMenu
			// 
			this.miMenu.MenuItems.Add(this.miEncrypt);
			this.miMenu.MenuItems.Add(this.miDecrypt);
			this.miMenu.MenuItems.Add(this.miFileinfo);
			this.miMenu.MenuItems.Add(this.miFolderinfo);
			this.miMenu.MenuItems.Add(this.miSeparator);
			this.miMenu.MenuItems.Add(this.miView);
			this.miMenu.MenuItems.Add(this.miFavorites);
			this.miMenu.MenuItems.Add(this.miLastFolders);
			this.miMenu.MenuItems.Add(this.miSeparator2);
			this.miMenu.MenuItems.Add(this.miSettings);
			this.miMenu.MenuItems.Add(this.miChangeLogin);
			this.miMenu.MenuItems.Add(this.miSeparator3);
			this.miMenu.MenuItems.Add(this.miExit);
			this.miMenu.Text = "Menü";
			// 
			// miEncrypt
			// 
			this.miEncrypt.Text = "Verschlüsseln";
			this.miEncrypt.Click += new System.EventHandler(this.miEncrypt_Click);
			// 
			// miDecrypt
			// 
			this.miDecrypt.Text = "Entschlüsseln";
			this.miDecrypt.Click += new System.EventHandler(this.miDecrypt_Click);
			// 
			// miFileinfo
			// 
			this.miFileinfo.Text = "Dateiinfo";
			this.miFileinfo.Click += new System.EventHandler(this.miFileinfo_Click);
			// 
			// miFolderinfo
			// 
			this.miFolderinfo.Text = "Ordnerinfo";
			this.miFolderinfo.Click += new System.EventHandler(this.miFolderinfo_Click);
			// 
			// miSettings
			// 
			this.miSettings.Text = "Einstellungen";
			this.miSettings.Click += new System.EventHandler(this.miSettings_Click);
			// 
			// miChangeLogin
			// 
			this.miChangeLogin.Text = "Login ändern";
			this.miChangeLogin.Click += new System.EventHandler(this.miChangeLogin_Click);
			// 
			// miSeparator
			// 
			this.miSeparator.Text = "-";
			// 
			// miView
			// 
			this.miView.MenuItems.Add(this.miShowEncrypted);
			this.miView.MenuItems.Add(this.miShowDecrypted);
			this.miView.MenuItems.Add(this.miShowSystem);
			this.miView.MenuItems.Add(this.miShowFolders);
			this.miView.MenuItems.Add(this.miShowFavorites);
			this.miView.MenuItems.Add(this.miDateColumn);
			this.miView.MenuItems.Add(this.miSizeColumn);
			this.miView.Text = "Ansicht";
			// 
			// miShowEncrypted
			// 
			this.miShowEncrypted.Text = "Verschlüsselte Dateien";
			this.miShowEncrypted.Click += new System.EventHandler(this.miViewOption_Click);
			// 
			// miShowDecrypted
			// 
			this.miShowDecrypted.Text = "Entschlüsselte Dateien";
			this.miShowDecrypted.Click += new System.EventHandler(this.miViewOption_Click);
			// 
			// miShowSystem
			// 
			this.miShowSystem.Text = "Systemdateien";
			this.miShowSystem.Click += new System.EventHandler(this.miViewOption_Click);
			// 
			// miShowFolders
			// 
			this.miShowFolders.Text = "Ordner";
			this.miShowFolders.Click += new System.EventHandler(this.miViewOption_Click);
			// 
			// miShowFavorites
			// 
			this.miShowFavorites.Text = "Favoriten";
			this.miShowFavorites.Click += new System.EventHandler(this.miViewOption_Click);
			// 
			// miDateColumn
			// 
			this.miDateColumn.Text = "Datumsspalte";
			this.miDateColumn.Click += new System.EventHandler(this.miViewOption_Click);
			// 
			// miSizeColumn
			// 
			this.miSizeColumn.Text = "Größespalte";
			this.miSizeColumn.Click += new System.EventHandler(this.miViewOption_Click);
			// 
			// miFavorites
			// 
			this.miFavorites.MenuItems.Add(this.miAddFavorite);
			this.miFavorites.MenuItems.Add(this.miRemoveFavorite);
			this.miFavorites.Text = "Favoriten";
			// 
			// miAddFavorite
			// 
			this.miAddFavorite.Text = "Ordner hinzufügen";
			this.miAddFavorite.Click += new System.EventHandler(this.miAddFavorite_Click);
			// 
			// miRemoveFavorite
			// 
			this.miRemoveFavorite.Text = "Ordner entfernen";
			this.miRemoveFavorite.Click += new System.EventHandler(this.miRemoveFavorite_Click);
			// 
			// miLastFolders
			// 
			this.miLastFolders.Text = "Letzte Ordner";
			// 
			// miSeparator2
			// 
			this.miSeparator2.Text = "-";
			// 
			// miSeparator3
			// 
			this.miSeparator3.Text = "-";
			// 
			// miExit
			// 
			this.miExit.Text = "Beenden";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// mnuCancelAction
			// 
			this.mnuCancelAction.MenuItems.Add(this.miCancelAction);
			// 
			// miCancelAction
			// 
			this.miCancelAction.Text = "Abbrechen";
			this.miCancelAction.Click += new System.EventHandler(this.miCancelAction_Click);
			// 
			// pnlTop
			// 
			this.pnlTop.BackColor = System.Drawing.Color.White;
			this.pnlTop.Controls.Add(this.lblDir);
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(240, 20);
			// 
			// lblDir
			// 
			this.lblDir.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblDir.ForeColor = System.Drawing.Color.Navy;
			this.lblDir.Location = new System.Drawing.Point(4, 2);
			this.lblDir.Name = "lblDir";
			this.lblDir.Size = new System.Drawing.Size(232, 16);
			this.lblDir.Text = "\\";
			// 
			// lvFiles
			// 
			this.lvFiles.Columns.Add(this.chName);
			this.lvFiles.Columns.Add(this.chDate);
			this.lvFiles.Columns.Add(this.chSize);
			this.lvFiles.FullRowSelect = true;
			this.lvFiles.Location = new System.Drawing.Point(0, 20);
			this.lvFiles.MultiSelect = false;
			this.lvFiles.Name = "lvFiles";
			this.lvFiles.Size = new System.Drawing.Size(240, 248);
			this.lvFiles.SmallImageList = this.ilIcons;
			this.lvFiles.View = System.Windows.Forms.View.Details;
			this.lvFiles.ItemActivate += new System.EventHandler(this.lvFiles_ItemActivate);
			this.lvFiles.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvFiles_ColumnClick);
			this.lvFiles.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lvFiles_ColumnWidthChanged);
			this.lvFiles.SelectedIndexChanged += new System.EventHandler(this.lvFiles_SelectedIndexChanged);
			// 
			// chName
			// 
			this.chName.Text = "Name";
			this.chName.Width = 130;
			// 
			// chDate
			// 
			this.chDate.Text = "Datum";
			this.chDate.Width = 60;
			// 
			// chSize
			// 
			this.chSize.Text = "Größe";
			this.chSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.chSize.Width = 50;
			// 
			// ilIcons
			// 
			this.ilIcons.ImageSize = new System.Drawing.Size(16, 16);
			// 
			// tmrShutdown
			// 
			this.tmrShutdown.Interval = 10000;
			this.tmrShutdown.Tick += new System.EventHandler(this.tmrShutdown_Tick);
			// 
			// frmMain
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.lvFiles);
			this.Controls.Add(this.pnlTop);
			this.Menu = this.mnuMain;
			this.Name = "frmMain";
			this.Text = "visCrypt";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.Resize += new System.EventHandler(this.frmMain_Resize);
			this.pnlTop.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region ++ start ++
		[STAThread]
		static void Main(string[] args)
		{
			frmMain frm = new frmMain();
			// Start returns false when the licence or the login fails, or when a command-line
			// argument was handled; no message loop runs then.
			if (frm.Start(args))
			{
				Application.Run(frm);
			}
		}

		/// <summary>
		/// Licence, then login (the wizard on first run). With a file or folder argument the login
		/// form does that job and the program ends; otherwise true opens the main window.
		/// </summary>
		public bool Start(string[] args)
		{
			if (!CheckLicense()) return false;

			// a run that died while reading pictures takes the plain file dialog from now on
			if (Config.ReadPicturesFailed)
			{
				Config.UseOldPictureDialog = true;
				Config.ReadPicturesFailed = false;
			}

			frmLogin = new frmLogin(this);
			if (args.Length > 0)
			{
				// A folder argument is stored as its full path; anything else goes on as a file
				// name, even if that file does not exist.
				if (Directory.Exists(args[0]))
					frmLogin.CryptDir = new DirectoryInfo(args[0]).FullName;
				else
					frmLogin.CryptFile = args[0];
				// Names ending in .VCY, in any case, are decrypted and all others encrypted;
				// "Report.vcy" gives Encrypt = false.
				frmLogin.Encrypt = !args[0].ToUpper().EndsWith(gsVCExtensionExt);
			}

			// SettingsFileFound chooses between a login with existing settings and defining a
			// first login through the wizard.
			bool yLoggedIn = frmLogin.SettingsFileFound() ? ShowLogin() : DefineLogin();
			if (!yLoggedIn || frmLogin.CryptFile != "" || frmLogin.CryptDir != "") return false;

			// The column layout is applied before OpenFolder, so FillList builds rows for the
			// right columns.
			ApplyListSettings();
			OpenFolder(Config.LastWorkingFolder);
			foreach (ListViewItem item in lvFiles.Items)
			{
				// Reselects the file remembered by PrepareExit by matching its name.
				if (item.Text == Config.LastWorkingFile) item.Selected = true;
			}
			// Program start counts as user activity, so the idle timer measures from here.
			Config.LastProgramActivation = DateTime.Now;
			Application.AddMessageFilter(this);
			tmrShutdown.Enabled = true;
			return true;
		}

		/// <summary>
		/// A stored registration code of this product, else the registration form with the trial
		/// button while the trial runs.
		/// </summary>
		private bool CheckLicense()
		{
			// A stored code whose decrypted PLZ equals the product code passes without any dialog.
			if (new Twofish(true).DecryptLicense(Config.RegCode).PLZ == PRODUCT_CODE) return true;

			// yTrial goes to GetLicense twice, and a trial answer below counts only while the
			// trial is still valid.
			bool yTrial = dorlatoUtil.ValidTrialVersion(PROGRAM_ID);
			dorlatoLicense xLicense = new dorlatoRegForm().GetLicense(PRODUCT_CODE, dorlatoLocalization.Get("RegTitle"),
				dorlatoLocalization.Get("RegBottom"), Config.Language, yTrial, yTrial, true);
			if (xLicense.Valid)
			{
				Config.RegCode = xLicense.RegCode;
				return true;
			}
			// Without a valid code or a running trial this returns false, and Start ends.
			return xLicense.Trial && yTrial;
		}

		private bool LoggedIn()
		{
			// Logged in only when the form ended in login mode and its panel accepts the password
			// that was entered.
			return frmLogin.vkMode == vkBase.tVKMode.vkmLogin && frmLogin.myVkPanel.PasswordOK(frmLogin.GetLoginPassword());
		}

		private bool ShowLogin()
		{
			// The login panel is reset before every showing.
			frmLogin.RefreshVkData();
			frmLogin.myVkPanel.InitPanel();
			frmLogin.ShowDialog();
			return LoggedIn();
		}

		/// <summary>
		/// The wizard leads into defining the login; the login form that it opens is waited for
		/// until it hides. Under Mono the wizard's ShowDialog disables the login form once that has
		/// been shown, and the wizard ends with Hide(), which does not enable it again.
		/// </summary>
		private bool DefineLogin()
		{
			new frmWizard(frmLogin).ShowDialog();
			frmLogin.Enabled = true;
			// DoEvents keeps the login form working while this loop checks its visibility every 25
			// ms.
			while (frmLogin.Visible)
			{
				System.Threading.Thread.Sleep(25);
				Application.DoEvents();
			}
			FocusList();
			return LoggedIn();
		}

		/// <summary>
		/// After a dialog: under Mono one that ends with Hide() leaves this window disabled, and none
		/// hands the focus back to the list, which then shows no selection and takes no keys.
		/// </summary>
		private void FocusList()
		{
			Enabled = true;
			lvFiles.Focus();
		}
		#endregion

		#region ++ public methods ++
		public static void AddLogging(string sText)
		{
			// Does nothing unless EnableLogging is on; write errors are swallowed, so logging
			// never stops the caller.
			if (!Config.EnableLogging) return;
			try
			{
				using (StreamWriter w = File.AppendText(Config.LogFile))
				{
					// Each call opens the log, appends one time-stamped line and closes it again.
					w.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sText);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// True while another program holds the file open.
		/// </summary>
		public static bool IsFileLocked(string sFile)
		{
			// A missing file counts as not locked.
			if (!File.Exists(sFile)) return false;
			try
			{
				// FileShare.None fails with an IOException while any other handle is open; other
				// exceptions, such as access denied, are not caught here.
				using (new FileStream(sFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
				{
				}
				return false;
			}
			catch (IOException)
			{
				return true;
			}
		}

		/// <summary>
		/// Waits, for at most about 11 seconds, until the program that opened the file locks it,
		/// then until it lets it go, and then the re-encrypt time-out for nFileSize bytes.
		/// </summary>
		public static void WaitUntilReleased(string sFile, long nFileSize)
		{
			System.Threading.Thread.Sleep(300);
			// i runs from 0 to 10, giving at most 11 one-second waits for the lock to appear; a
			// file that is never locked falls through.
			for (int i = 0; i <= 10 && !IsFileLocked(sFile); i++)
			{
				System.Threading.Thread.Sleep(1000);
			}
			System.Threading.Thread.Sleep(300);
			// This loop has no upper bound and runs as long as the file stays locked.
			while (IsFileLocked(sFile))
			{
				System.Threading.Thread.Sleep(1000);
			}
			// Sleep takes milliseconds: with ReencryptTimeOut 500 and ReencryptTimer 1000, a
			// 2,000,000-byte file adds 500 + 2000 = 2500 ms.
			System.Threading.Thread.Sleep(Config.ReencryptTimeOut + (int)(nFileSize / Config.ReencryptTimer));
		}

		public void PrepareExit()
		{
			// Nothing is stored when no folder was ever opened, e.g. when Start returned before
			// OpenFolder.
			if (gsCurrentDir == null) return;
			Config.LastWorkingFolder = gsCurrentDir;
			// Only the name is stored; Start reselects the file by matching item.Text.
			Config.LastWorkingFile = (lvFiles.SelectedIndices.Count > 0) ? lvFiles.Items[lvFiles.SelectedIndices[0]].Text : "";
		}

		/// <summary>
		/// Encrypts (or decrypts) each file of the folder that the folder filters let through and
		/// that is not yet in the target state, one FileCryptor per file on frmParent with the
		/// overall bar; subfolders too with yRecursive; reloads the list after with yRefreshList.
		/// </summary>
		public void DirectoryCrypt(string sDir, string sPassword, Form frmParent, bool yEncrypt, bool yRecursive, bool yRefreshList)
		{
			ArrayList lstFiles = new ArrayList();
			CollectCryptFiles(new DirectoryInfo(sDir), yEncrypt, yRecursive, lstFiles);
			// The folder filters are read once for the whole run, not once per file.
			bool yInclude = Config.FilterFolderIncludeEnabled;
			bool yExclude = Config.FilterFolderExcludeEnabled;
			string sInclude = Config.FilterFolderIncludeText;
			string sExclude = Config.FilterFolderExcludeText;
			long nByteMax = 0;
			// Runs backwards so that RemoveAt does not shift entries not yet visited; the files
			// that stay add up to nByteMax.
			for (int i = lstFiles.Count - 1; i >= 0; i--)
			{
				FileInfo f = (FileInfo)lstFiles[i];
				if (PassesFilter(f.Name, yInclude, sInclude, yExclude, sExclude))
					nByteMax += f.Length;
				else
					lstFiles.RemoveAt(i);
			}

			long nBytePos = 0;
			// Both cancel flags are reset first; either one, once set, stops the run before the
			// next file starts.
			glCancelEncryption = false;
			frmLogin.glCancelEncryption = false;
			foreach (FileInfo f in lstFiles)
			{
				if (glCancelEncryption || frmLogin.glCancelEncryption) break;
				// one byte ahead, so that the overall bar shows from the first file on
				xCrypt = new FileCryptor(sPassword, frmParent, Config.ConfFile, frmLogin.GetCryptIdentifier(), (int)nBytePos + 1, (int)nByteMax + 1);
				xCrypt.DockBottom();
				string sResult = yEncrypt ? xCrypt.encrypt(f.DirectoryName, f.Name) : xCrypt.decrypt(f.DirectoryName, f.Name);
				// Only a non-empty result is logged.
				if (sResult != "")
					AddLogging(dorlatoLocalization.Get(yEncrypt ? "LogEncrypted" : "LogDecrypted") + " " + f.FullName);
				// nBytePos counts the bytes already done: after a 300-byte and a 200-byte file,
				// the third starts at 501 of nByteMax + 1.
				nBytePos += f.Length;
				xCrypt.Dispose();
			}
			// Cleared so that miCancelAction_Click has nothing to forward to after the run.
			xCrypt = null;
			if (yRefreshList) RefreshListView(this, null);
		}

		/// <summary>
		/// Shortens the folder from the left ("...\Sub\Dir") until it fits nWidth pixels in fnt.
		/// </summary>
		public static string GetDirHeader(Form frm, string sDir, int nWidth, Font fnt)
		{
			Graphics gfx = frm.CreateGraphics();
			string sHeader = sDir;
			int nPos = 0;
			while (gfx.MeasureString(sHeader, fnt).Width > nWidth)
			{
				// Each pass drops one more leading folder: "\A\B\C" becomes "...\B\C", then
				// "...\C"; with no separator left, the last try is returned even if still too
				// wide.
				nPos = sDir.IndexOfAny(new char[] { '\\', '/' }, nPos + 1);
				if (nPos < 0) break;
				sHeader = "..." + sDir.Substring(nPos);
			}
			gfx.Dispose();
			return sHeader;
		}

		public static string MakeFileSizeString(long nSize)
		{
			// Binary steps with "0.#" formatting, so at most one decimal and no trailing zero:
			// 1536 gives "1.5KB" and 2048 gives "2KB"; the decimal sign follows the current
			// culture.
			if (nSize < 1024) return nSize.ToString() + "B";
			if (nSize < 1024 * 1024) return (nSize / 1024.0).ToString("0.#") + "KB";
			if (nSize < 1024 * 1024 * 1024) return (nSize / (1024.0 * 1024)).ToString("0.#") + "MB";
			return (nSize / (1024.0 * 1024 * 1024)).ToString("0.#") + "GB";
		}

		/// <summary>
		/// The event-handler signature lets it serve as an EventHandler; both arguments are
		/// ignored.
		/// </summary>
		public void RefreshListView(object sender, EventArgs e)
		{
			FillList();
		}
		#endregion

		#region ++ list ++
		private void OpenFolder(string sDir)
		{
			DirectoryInfo di = new DirectoryInfo(sDir);
			// A folder that no longer exists falls back to MyDocumentsDirectory.
			if (!di.Exists) di = new DirectoryInfo(dorlatoUtil.MyDocumentsDirectory);
			gsCurrentDir = di.FullName;
			// Recording the folder also rebuilds the last-folders menu.
			AddLastViewedDir(gsCurrentDir);
			FillList();
		}

		/// <summary>
		/// Takes the list settings: columns and their widths, font, and the view menu's marks.
		/// </summary>
		private void ApplyListSettings()
		{
			lvFiles.BeginUpdate();
			// Columns are re-added in order so hidden ones leave no gap; the header objects are
			// kept, so the widths from Config apply even to columns not shown.
			lvFiles.Columns.Clear();
			lvFiles.Columns.Add(chName);
			if (Config.DateColumnVisible) lvFiles.Columns.Add(chDate);
			if (Config.SizeColumnVisible) lvFiles.Columns.Add(chSize);
			chName.Width = Config.ListColNameWidth;
			chDate.Width = Config.ListColDateWidth;
			chSize.Width = Config.ListColSizeWidth;
			lvFiles.Font = new Font("Tahoma", Config.ListFontSize, Config.ListFontBold ? FontStyle.Bold : FontStyle.Regular);
			// ListFontColor is stored as an ARGB integer.
			lvFiles.ForeColor = Color.FromArgb(Config.ListFontColor);
			lvFiles.EndUpdate();

			miShowEncrypted.Checked = Config.ShowEncryptedFiles;
			miShowDecrypted.Checked = Config.ShowDecryptedFiles;
			miShowSystem.Checked = Config.ShowSystemFiles;
			miShowFolders.Checked = Config.ShowFolderStructure;
			miShowFavorites.Checked = Config.ShowFavorites;
			miDateColumn.Checked = Config.DateColumnVisible;
			miSizeColumn.Checked = Config.SizeColumnVisible;
			miFavorites.Visible = Config.ShowFavorites;
			// 2 keeps the add and remove items in front of the favourite folders.
			FillFolderMenu(miFavorites, 2, GetFavorites());
		}

		/// <summary>
		/// A row that goes up, then the folders and the files of the current folder that the view
		/// settings and the list filters let through, at most MaxListItemCount rows, sorted.
		/// </summary>
		private void FillList()
		{
			bool yDateColumn = Config.DateColumnVisible;
			bool ySizeColumn = Config.SizeColumnVisible;
			bool yShowSystem = Config.ShowSystemFiles;
			bool yShowEncrypted = Config.ShowEncryptedFiles;
			bool yShowDecrypted = Config.ShowDecryptedFiles;
			bool yInclude = Config.FilterListViewIncludeEnabled;
			bool yExclude = Config.FilterListViewExcludeEnabled;
			string sInclude = Config.FilterListViewIncludeText;
			string sExclude = Config.FilterListViewExcludeText;
			int nMaxCount = Config.MaxListItemCount;
			// A file or folder with either the Hidden or the System attribute counts as a system
			// entry.
			FileAttributes xSystem = FileAttributes.Hidden | FileAttributes.System;

			DirectoryInfo di = new DirectoryInfo(gsCurrentDir);
			lblDir.Text = GetDirHeader(this, gsCurrentDir, lblDir.Width, lblDir.Font);
			lvFiles.BeginUpdate();
			// Rows are gathered in lstRows and added with one AddRange, all inside BeginUpdate and
			// EndUpdate.
			lvFiles.Items.Clear();
			ArrayList lstRows = new ArrayList();
			try
			{
				// A root folder, whose Parent is null, gets no row that goes up.
				if (di.Parent != null)
				{
					// Built with the texts-only constructor, unlike the other rows, which pass
					// gsCurrentDir as their path.
					MyListViewItem itemUp = new MyListViewItem(RowTexts("..", "", "", yDateColumn, ySizeColumn));
					itemUp.Tag = di.Parent;
					itemUp.ImageIndex = IMG_FOLDER;
					lstRows.Add(itemUp);
				}
				if (Config.ShowFolderStructure)
				{
					foreach (DirectoryInfo d in di.GetDirectories())
					{
						// The row that goes up counts toward nMaxCount: with 50 and a parent
						// folder, at most 49 entries follow, and folders fill the limit before any
						// file.
						if (lstRows.Count >= nMaxCount) break;
						if (!yShowSystem && (d.Attributes & xSystem) != 0) continue;
						// Folders get size 0 and never count as encrypted.
						MyListViewItem item = new MyListViewItem(RowTexts(d.Name, d.LastWriteTime.ToShortDateString(), "", yDateColumn, ySizeColumn), 0, gsCurrentDir, CompareDate(d.LastWriteTime), false);
						item.Tag = d;
						item.ImageIndex = IMG_FOLDER;
						lstRows.Add(item);
					}
				}
				foreach (FileInfo f in di.GetFiles())
				{
					if (lstRows.Count >= nMaxCount) break;
					bool yEncrypted = IsEncryptedFile(f.Name);
					// Skipped when it is a system file while those are hidden, when its kind
					// (encrypted or not) is switched off, or when the list filters reject its
					// extension.
					if ((!yShowSystem && (f.Attributes & xSystem) != 0) || !(yEncrypted ? yShowEncrypted : yShowDecrypted) ||
						!PassesFilter(f.Name, yInclude, sInclude, yExclude, sExclude)) continue;
					MyListViewItem item = new MyListViewItem(RowTexts(f.Name, f.LastWriteTime.ToShortDateString(), MakeFileSizeString(f.Length), yDateColumn, ySizeColumn), f.Length, gsCurrentDir, CompareDate(f.LastWriteTime), yEncrypted);
					item.Tag = f;
					item.ImageIndex = GetIconIndex(f, yEncrypted);
					lstRows.Add(item);
				}
			}
			catch (Exception x)
			{
				AddLogging("Error reading data from: " + gsCurrentDir + " " + x.Message);
			}
			lvFiles.Items.AddRange((ListViewItem[])lstRows.ToArray(typeof(ListViewItem)));
			lvFiles.Sort();
			if (Config.ListColAutoSize) lvFiles.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
			lvFiles.EndUpdate();
			// Called directly, so the soft key text matches the empty selection after the refill.
			lvFiles_SelectedIndexChanged(this, null);
		}

		/// <summary>
		/// The texts of the visible columns.
		/// </summary>
		private static string[] RowTexts(string sName, string sDate, string sSize, bool yDateColumn, bool ySizeColumn)
		{
			// Texts only for the visible columns, in the order ApplyListSettings adds them; with
			// the date column hidden the result is {name, size}.
			ArrayList lstTexts = new ArrayList();
			lstTexts.Add(sName);
			if (yDateColumn) lstTexts.Add(sDate);
			if (ySizeColumn) lstTexts.Add(sSize);
			return (string[])lstTexts.ToArray(typeof(string));
		}

		/// <summary>
		/// The device's icon of the file type, kept for at most IconCacheSize types; the bundled
		/// document pictures where the device gives none.
		/// </summary>
		private int GetIconIndex(FileInfo f, bool yEncrypted)
		{
			// Keyed by the upper-cased extension, so "a.TXT" and "b.txt" share one entry.
			string sType = f.Extension.ToUpper();
			if (htIconCache.ContainsKey(sType)) return (int)htIconCache[sType];

			int nIndex = yEncrypted ? IMG_DOCUMENT_CRYPT : IMG_DOCUMENT;
			// Once the cache is full, types not yet cached get the bundled picture and are not
			// cached.
			if (htIconCache.Count < Config.IconCacheSize)
			{
				bool yIsDefaultIcon = false;
				int nDefaultIconIndex = -1;
				Icon xIcon = SystemIcon.GetIcon(f.FullName, true, ref yIsDefaultIcon, ref nDefaultIconIndex);
				if (xIcon != null)
				{
					ilIcons.Images.Add(xIcon);
					nIndex = ilIcons.Images.Count - 1;
				}
				// Cached even when the device gives no icon, so the lookup for this type is not
				// repeated.
				htIconCache[sType] = nIndex;
			}
			return nIndex;
		}

		private static int CompareDate(DateTime dt)
		{
			// Seconds from the fixed reference date in the code, used only for ordering; a day
			// later gives 86400 more.
			return (int)((dt - new DateTime(2000, 1, 1)).TotalSeconds);
		}

		private static bool IsEncryptedFile(string sName)
		{
			return sName.ToUpper().EndsWith(gsVCExtensionExt);
		}

		/// <summary>
		/// True when the extension (without its dot) is in the semicolon list, e.g. "TXT;DOCX;".
		/// </summary>
		private static bool ExtensionInList(string sName, string sList)
		{
			string sExt = dorlatoUtil.ExtractFileExt(sName).TrimStart('.').ToUpper();
			// Wrapping both in semicolons matches whole entries only: "DOC" is not found in
			// "DOCX;", and a trailing ';' in the list does no harm. Names without an extension
			// never match.
			return sExt.Length > 0 && (";" + sList.ToUpper() + ";").IndexOf(";" + sExt + ";") >= 0;
		}

		private static bool PassesFilter(string sName, bool yInclude, string sInclude, bool yExclude, string sExclude)
		{
			// The include list is tested first: with both filters on, a file must be in the
			// include list and not in the exclude list.
			if (yInclude && !ExtensionInList(sName, sInclude)) return false;
			return !(yExclude && ExtensionInList(sName, sExclude));
		}

		private static void CollectCryptFiles(DirectoryInfo di, bool yEncrypt, bool yRecursive, ArrayList lstFiles)
		{
			foreach (FileInfo f in di.GetFiles())
			{
				// Collects only files not yet in the target state: those without .VCY for
				// encryption, those with it for decryption.
				if (IsEncryptedFile(f.Name) != yEncrypt) lstFiles.Add(f);
			}
			if (!yRecursive) return;
			// Depth-first: a folder's files come before those of its subfolders.
			foreach (DirectoryInfo d in di.GetDirectories())
			{
				CollectCryptFiles(d, yEncrypt, yRecursive, lstFiles);
			}
		}

		private MyListViewItem SelectedItem()
		{
			// MultiSelect is off, so index 0 is the only selection.
			if (lvFiles.SelectedIndices.Count == 0) return null;
			return (MyListViewItem)lvFiles.Items[lvFiles.SelectedIndices[0]];
		}

		private void lvFiles_ItemActivate(object sender, EventArgs e)
		{
			MyListViewItem item = SelectedItem();
			// Activating a file does nothing; the row that goes up opens the parent, since its Tag
			// is a DirectoryInfo.
			if (item != null && item.Tag is DirectoryInfo)
			{
				OpenFolder(((DirectoryInfo)item.Tag).FullName);
			}
		}

		/// <summary>
		/// Sorts by the tapped column; tapping it again reverses the order.
		/// </summary>
		private void lvFiles_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ColumnHeader ch = lvFiles.Columns[e.Column];
			// Header objects are compared instead of indexes, because hidden columns shift the
			// indexes.
			int nSortBy = (ch == chDate) ? ListSorter.SORT_DATE : (ch == chSize) ? ListSorter.SORT_SIZE : ListSorter.SORT_NAME;
			// Computed before nSortBy changes: clicking Name, Name, Date gives ascending,
			// descending, ascending.
			xSorter.yDescending = (nSortBy == xSorter.nSortBy) && !xSorter.yDescending;
			xSorter.nSortBy = nSortBy;
			lvFiles.Sort();
		}

		/// <summary>
		/// Widths that the user sets are kept, unless they are fitted to the content.
		/// </summary>
		private void lvFiles_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			if (Config.ListColAutoSize) return;
			ColumnHeader ch = lvFiles.Columns[e.ColumnIndex];
			// The last branch takes every other column, which can only be chSize.
			if (ch == chName) Config.ListColNameWidth = ch.Width;
			else if (ch == chDate) Config.ListColDateWidth = ch.Width;
			else Config.ListColSizeWidth = ch.Width;
		}

		/// <summary>
		/// Folders first, each kind in the chosen order; the row that goes up stays on top.
		/// </summary>
		private class ListSorter : IComparer
		{
			public const int SORT_NAME = 0;
			public const int SORT_DATE = 1;
			public const int SORT_SIZE = 2;

			public int nSortBy = SORT_NAME;
			public bool yDescending = false;

			/// <summary>
			/// Rank 0 for the row that goes up, 1 for folders, 2 for files; the rank difference
			/// decides before any column, so yDescending never moves a folder below a file.
			/// </summary>
			private static int Rank(MyListViewItem item)
			{
				if (item.sPath == "") return 0;
				return (item.Tag is DirectoryInfo) ? 1 : 2;
			}

			public int Compare(object a, object b)
			{
				MyListViewItem x = (MyListViewItem)a;
				MyListViewItem y = (MyListViewItem)b;
				int n = Rank(x) - Rank(y);
				if (n != 0) return n;
				if (nSortBy == SORT_DATE) n = x.iCompareDate.CompareTo(y.iCompareDate);
				else if (nSortBy == SORT_SIZE) n = x.iSize.CompareTo(y.iSize);
				else n = string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase);
				return yDescending ? -n : n;
			}
		}

		/// <summary>
		/// The soft key decrypts an encrypted file and encrypts anything else.
		/// </summary>
		private void lvFiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			MyListViewItem item = SelectedItem();
			// Folders and the row that goes up always get the encrypt text.
			bool yDecrypt = item != null && item.Tag is FileInfo && item.yIsEncrypted;
			miCrypt.Text = dorlatoLocalization.Get(this, yDecrypt ? "miDecrypt" : "miEncrypt");
		}
		#endregion

		#region ++ crypt ++
		private void CryptSelected(bool yEncrypt)
		{
			MyListViewItem item = SelectedItem();
			// Nothing happens without a selection or on the row that goes up.
			if (item == null || item.Text == "..") return;

			// The cancel menu replaces the main menu during the run, and every path puts mnuMain
			// back.
			Menu = mnuCancelAction;
			if (item.Tag is DirectoryInfo)
			{
				// Folders are always handled recursively, and the list is refreshed afterwards.
				DirectoryCrypt(((DirectoryInfo)item.Tag).FullName, frmLogin.GetCryptPassword(), this, yEncrypt, true, true);
				Menu = mnuMain;
				FocusList();
				return;
			}

			glCancelEncryption = false;
			xCrypt = new FileCryptor(frmLogin.GetCryptPassword(), this, Config.ConfFile, frmLogin.GetCryptIdentifier());
			xCrypt.DockBottom();
			string sFile = item.Text;
			string sResult = yEncrypt ? xCrypt.encrypt(item.sPath, sFile) : xCrypt.decrypt(item.sPath, sFile);
			xCrypt.Dispose();
			xCrypt = null;
			Menu = mnuMain;
			if (sResult != "")
			{
				AddLogging(dorlatoLocalization.Get(yEncrypt ? "LogEncrypted" : "LogDecrypted") + " " + item.GetFullFilename());
				// Only after a successful decrypt with ExecuteOnDecrypt on; sResult is passed as
				// the file to open.
				if (!yEncrypt && Config.ExecuteOnDecrypt) OpenAndReencrypt(sResult, item.sPath);
			}
			FillList();
			FocusList();
		}

		/// <summary>
		/// Opens the decrypted file; with InstantReencrypt it waits until the program that opened
		/// it lets it go, then encrypts it again, as frmLogin.vkLogin does.
		/// </summary>
		private void OpenAndReencrypt(string sFile, string sPath)
		{
			// Returns unless the file was opened and InstantReencrypt is on.
			if (dorlatoUtil.ExecuteDoc(sFile, "") != (int)dorlatoUtil.FileStatus.Opened || !Config.InstantReencrypt) return;

			WaitUntilReleased(sFile, new FileInfo(sFile).Length);

			xCrypt = new FileCryptor(frmLogin.GetCryptPassword(), this, Config.ConfFile, frmLogin.GetCryptIdentifier());
			// Encrypts in the original folder sPath, under the decrypted file's name.
			if (xCrypt.encrypt(sPath, dorlatoUtil.ExtractFilename(sFile)) != "")
				AddLogging(dorlatoLocalization.Get("LogEncrypted") + " " + sFile);
			xCrypt.Dispose();
			xCrypt = null;
		}

		private void miCrypt_Click(object sender, EventArgs e)
		{
			MyListViewItem item = SelectedItem();
			// No selection counts as encrypt, but CryptSelected then returns at once.
			CryptSelected(item == null || !item.yIsEncrypted);
		}

		private void miEncrypt_Click(object sender, EventArgs e)
		{
			CryptSelected(true);
		}

		private void miDecrypt_Click(object sender, EventArgs e)
		{
			CryptSelected(false);
		}

		private void miCancelAction_Click(object sender, EventArgs e)
		{
			// Does nothing while no FileCryptor is running.
			if (xCrypt != null) xCrypt.btnCancel_Click(this, e);
		}
		#endregion

		#region ++ menu ++
		private void miFileinfo_Click(object sender, EventArgs e)
		{
			MyListViewItem item = SelectedItem();
			if (item == null || !(item.Tag is FileInfo)) return;
			new frmFileinfo2(this, item.GetFullFilename(), false).ShowDialog();
			FocusList();
		}

		/// <summary>
		/// The selected folder, or the current one.
		/// </summary>
		private void miFolderinfo_Click(object sender, EventArgs e)
		{
			MyListViewItem item = SelectedItem();
			string sDir = (item != null && item.Tag is DirectoryInfo) ? ((DirectoryInfo)item.Tag).FullName : gsCurrentDir;
			new frmFolderinfo(this, sDir, false).ShowDialog();
			FocusList();
		}

		private void miSettings_Click(object sender, EventArgs e)
		{
			// The list is rebuilt only when ChangeSettings returns true.
			if (new frmSettings2().ChangeSettings())
			{
				ApplyListSettings();
				FillList();
			}
			FocusList();
		}

		/// <summary>
		/// The wizard, then the login form in define mode; when that is cancelled the old login
		/// stays.
		/// </summary>
		private void miChangeLogin_Click(object sender, EventArgs e)
		{
			if (!DefineLogin())
			{
				frmLogin.RefreshVkData();
			}
		}

		/// <summary>
		/// Each view menu item switches its setting.
		/// </summary>
		private void miViewOption_Click(object sender, EventArgs e)
		{
			// The new value is the opposite of the item's current mark; ApplyListSettings then
			// sets every mark from Config.
			bool yValue = !((MenuItem)sender).Checked;
			if (sender == miShowEncrypted) Config.ShowEncryptedFiles = yValue;
			else if (sender == miShowDecrypted) Config.ShowDecryptedFiles = yValue;
			else if (sender == miShowSystem) Config.ShowSystemFiles = yValue;
			else if (sender == miShowFolders) Config.ShowFolderStructure = yValue;
			else if (sender == miShowFavorites) Config.ShowFavorites = yValue;
			else if (sender == miDateColumn) Config.DateColumnVisible = yValue;
			else if (sender == miSizeColumn) Config.SizeColumnVisible = yValue;
			ApplyListSettings();
			FillList();
		}

		private static ArrayList GetFavorites()
		{
			ArrayList lstDirs = new ArrayList();
			for (int i = 0; i < MAX_FAVORITES; i++)
			{
				// Empty slots are skipped, so gaps close up when SetFavorites writes the list
				// back.
				string sDir = Config.Favorites.get(i);
				if (sDir.Length > 0) lstDirs.Add(sDir);
			}
			return lstDirs;
		}

		private static void SetFavorites(ArrayList lstDirs)
		{
			for (int i = 0; i < MAX_FAVORITES; i++)
			{
				Config.Favorites.set((i < lstDirs.Count) ? (string)lstDirs[i] : "", i);
			}
		}

		private void miAddFavorite_Click(object sender, EventArgs e)
		{
			ArrayList lstDirs = GetFavorites();
			// A duplicate or an eleventh folder is ignored, but the list is still written and the
			// menu rebuilt.
			if (!lstDirs.Contains(gsCurrentDir) && lstDirs.Count < MAX_FAVORITES) lstDirs.Add(gsCurrentDir);
			SetFavorites(lstDirs);
			FillFolderMenu(miFavorites, 2, lstDirs);
		}

		private void miRemoveFavorite_Click(object sender, EventArgs e)
		{
			ArrayList lstDirs = GetFavorites();
			// Remove does nothing when the current folder is not a favourite.
			lstDirs.Remove(gsCurrentDir);
			SetFavorites(lstDirs);
			FillFolderMenu(miFavorites, 2, lstDirs);
		}

		/// <summary>
		/// The folder becomes the newest of the last viewed folders.
		/// </summary>
		private void AddLastViewedDir(string sDir)
		{
			ArrayList lstDirs = new ArrayList();
			lstDirs.Add(sDir);
			// Stops at five entries, skipping any older copy of sDir, so a revisited folder moves
			// to the front: stored C, A, B, D, E plus a new A gives A, C, B, D, E.
			for (int i = 0; i < MAX_LASTVIEWEDDIRS && lstDirs.Count < MAX_LASTVIEWEDDIRS; i++)
			{
				string s = Config.LastViewedDir.get(i);
				if (s.Length > 0 && s != sDir) lstDirs.Add(s);
			}
			for (int i = 0; i < lstDirs.Count; i++)
			{
				Config.LastViewedDir.set((string)lstDirs[i], i);
			}
			FillFolderMenu(miLastFolders, 0, lstDirs);
		}

		/// <summary>
		/// Behind the first nFixed items of the menu, one item for each folder, that opens it.
		/// </summary>
		private void FillFolderMenu(MenuItem miParent, int nFixed, ArrayList lstDirs)
		{
			while (miParent.MenuItems.Count > nFixed) miParent.MenuItems.RemoveAt(nFixed);
			// The items after nFixed were removed first, so repeated calls do not pile up entries.
			foreach (string sDir in lstDirs)
			{
				miParent.MenuItems.Add(new MenuItem(sDir, new EventHandler(miFolder_Click)));
			}
		}

		private void miFolder_Click(object sender, EventArgs e)
		{
			// The item's text is the full path that FillFolderMenu set.
			OpenFolder(((MenuItem)sender).Text);
		}

		/// <summary>
		/// Every tap and key press counts as the user's last action.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
			if (m.Msg == WM_KEYDOWN || m.Msg == WM_LBUTTONDOWN) Config.LastProgramActivation = DateTime.Now;
			// Returning false lets every message go on to its control.
			return false;
		}

		/// <summary>
		/// After ShutdownAfterTimeMinutes without a user action (0: never) the program quits.
		/// </summary>
		private void tmrShutdown_Tick(object sender, EventArgs e)
		{
			int nMinutes = Config.ShutdownAfterTimeMinutes;
			// Checked on each 10-second tick, so with a limit of 5 minutes the first tick more
			// than 300 s after the last input closes the program.
			if (nMinutes > 0 && DateTime.Now - Config.LastProgramActivation > TimeSpan.FromMinutes(nMinutes))
			{
				// Stopped first, so no later tick calls Close again while the window is closing.
				tmrShutdown.Enabled = false;
				Close();
			}
		}

		private void miExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			AddLogging(dorlatoLocalization.Get("ProgramQuit"));
			// Every way of closing, whether the menu, the timer or the window, saves the folder
			// and the selection through PrepareExit.
			PrepareExit();
		}

		private void frmMain_Resize(object sender, EventArgs e)
		{
			pnlTop.Width = ClientSize.Width;
			// Keeps lblDir's left margin on both sides.
			lblDir.Width = ClientSize.Width - 2 * lblDir.Left;
			// The list fills the rest of the client area below the top panel.
			lvFiles.Bounds = new Rectangle(0, pnlTop.Bottom, ClientSize.Width, ClientSize.Height - pnlTop.Bottom);
		}
		#endregion
	}
}
