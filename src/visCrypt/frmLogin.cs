/*
 * A login window whose full-size password panel is used both to define a new password and to log
 * in. The caller sets Encrypt and either CryptFile or CryptDir before login. After a correct
 * password the window encrypts or decrypts that single file or processes that folder. The program
 * then logs and exits, or the window just hides if neither is set. A wrong password blocks the UI
 * for a delay that doubles with each failure.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using dorlato;
using System.IO;



namespace visCrypt
{
	public class frmLogin : System.Windows.Forms.Form
	{
		/// <summary>
		/// Created by InitMyVkPanel in the constructor, and every other member reads it.
		/// </summary>
		public vkPanel myVkPanel;
		private System.Windows.Forms.MenuItem miOK;
		private System.Windows.Forms.MenuItem miClear;
		private System.Windows.Forms.MenuItem miCancel;
		private System.Windows.Forms.MenuItem miFunctions;
		public bool Encrypt;
		public bool glCancelEncryption;
		private frmMain MainForm;
		private System.Windows.Forms.MenuItem miCancelAction;
		private System.Windows.Forms.MainMenu mnuMenu;
		/// <summary>
		/// Becomes the form menu while a file is processed, so the only command left is cancelling
		/// the running FileCryptor.
		/// </summary>
		private MainMenu mnuCancelAction;
		private FileCryptor xCrypt;

		public string CryptFile = "";
		public string CryptDir  = "";
		/// <summary>
		/// Milliseconds to wait after a failed login. It doubles after each wait.
		/// </summary>
		public int giWait = 1000;

		public frmLogin(frmMain MainForm)
		{
			this.MainForm = MainForm;
			InitializeComponent();
			dorlatoLocalization.LocalizeObject(this);
			dorlato.dorlatoUtil.ResizeFormToHiRes(this); // for 240x320 screen
			// InitializeComponent sets ClientSize, which the panel's bounds are taken from, so the
			// panel is created last.
			InitMyVkPanel();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Vom Designer generierter Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mnuMenu = new System.Windows.Forms.MainMenu();
			this.miOK = new System.Windows.Forms.MenuItem();
			this.miFunctions = new System.Windows.Forms.MenuItem();
			this.miClear = new System.Windows.Forms.MenuItem();
			this.miCancel = new System.Windows.Forms.MenuItem();
			this.mnuCancelAction = new MainMenu();
			this.miCancelAction = new System.Windows.Forms.MenuItem();
			// 
			// mnuMenu
			// 
			this.mnuMenu.MenuItems.Add(this.miOK);
			this.mnuMenu.MenuItems.Add(this.miFunctions);
			// 
			// miOK
			// 
			this.miOK.Text = "OK";
			this.miOK.Click += new System.EventHandler(this.miOK_Click);
			// 
			// miFunctions
			// 
			this.miFunctions.MenuItems.Add(this.miClear);
			this.miFunctions.MenuItems.Add(this.miCancel);
			this.miFunctions.Text = "Menü";
			// 
			// miClear
			// 
			this.miClear.Text = "Eingabe löschen";
			this.miClear.Click += new System.EventHandler(this.miClear_Click);
			// 
			// miCancel
			// 
			this.miCancel.Text = "Abbrechen";
			this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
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
			// frmLogin
			// 
			this.ClientSize = new System.Drawing.Size(234, 242);
			this.Menu = this.mnuMenu;
			this.MinimizeBox = false;
			this.Text = "visCrypt";
			this.Resize += new System.EventHandler(this.frmLogin_Resize);

		}

		#endregion

		#region ++ init ++
		private void InitMyVkPanel()
		{
			// create instance of myVkPanel, and initialize properties
			myVkPanel = new vkPanel(Config.ConfFile, Config.SoundFilename,Config.BackupFoldername);
			
			myVkPanel.OnPwdChanged += new vkPanel.PwdStringEventHandler(this.vkPwdChanged); // Event Handler to get password
			myVkPanel.OnFastLogin += new vkPanel.FastLoginEventHandler(this.vkLogin); // Event Handler for fast login
			myVkPanel.OnPinPadEnter += new vkPanel.PinPadEnterEventHandler(this.vkPinPadEnter);

			myVkPanel.Bounds = new System.Drawing.Rectangle(0,0,this.ClientSize.Width,this.ClientSize.Height);
			myVkPanel.Visible = false;
			myVkPanel.Parent = this;
			myVkPanel.PWDMode = vkBase.tPWDMode.pmViskey;
			// The panel starts in definition mode. Callers switch it to login through the vkMode
			// property.
			myVkPanel.vkMode = vkBase.tVKMode.vkmDefine;
		}
		#endregion

		#region ++ events ++ 

		private void vkPwdChanged(Object sender, string strPwd) 
		{
			// User entered some text to vkPanel. no action taken here
		}

		private void vkPinPadEnter(Object sender)
		{
			// Pressing Enter on the PIN pad does the same as the OK menu item.
			miOK_Click(this, null);
		}

		private void vkLogin(Object sender)
		{
			// The length is read before the file is processed and later passed to
			// WaitUntilReleased.
			long fileSize = 0;

			if(CryptFile != "") 
			{
				FileInfo finfo = new FileInfo(CryptFile);
				fileSize = finfo.Length;
				Menu = mnuCancelAction;
				// The cryptor is built from the password and identifier derived from the login
				// just accepted.
				this.xCrypt = new FileCryptor(GetCryptPassword(), this, Config.ConfFile, GetCryptIdentifier());
				xCrypt.DockBottom();
				string returnValue = "";
				if(Encrypt) 
				{
					returnValue = xCrypt.encrypt(finfo.DirectoryName, finfo.Name);
					// An empty return value means failure. Any other value is a path, used below
					// to open the decrypted file.
					if(returnValue != "") 
						frmMain.AddLogging(dorlatoLocalization.Get("LogEncrypted") + " " + finfo.FullName);
				} 
				else 
				{
					returnValue = xCrypt.decrypt(finfo.DirectoryName, finfo.Name);
					if(returnValue != "") 
						frmMain.AddLogging(dorlatoLocalization.Get("LogDecrypted") + " " + finfo.FullName);
				}

				Cursor.Current = Cursors.WaitCursor;
				// The result is opened only after a successful decryption with ExecuteOnDecrypt
				// set. With InstantReencrypt also set and the status Opened, the code waits for
				// the file to be released and then encrypts it again in the same directory.
				if(returnValue != "" && Config.ExecuteOnDecrypt && !Encrypt) 
				{
					// decrypt & execute file

					int status = dorlatoUtil.ExecuteDoc(returnValue, "");
					if(Config.InstantReencrypt && status == (int)dorlatoUtil.FileStatus.Opened) 
					{
						// waits until the opening application has locked the file and let it go again
						frmMain.WaitUntilReleased(returnValue, fileSize);

						if(!Encrypt)
						{ 
							this.BringToFront(); // reActivate Form to prevent other Apps top from interupting
							this.Invalidate();
							Application.DoEvents();

							// The re-encryption uses a new FileCryptor rather than the one that
							// decrypted the file.
							this.xCrypt = new FileCryptor(GetCryptPassword(), this, Config.ConfFile, GetCryptIdentifier());
							returnValue = xCrypt.encrypt(finfo.DirectoryName, dorlatoUtil.ExtractFilename(returnValue));
							if(returnValue != "") 
								frmMain.AddLogging(dorlatoLocalization.Get("LogEncrypted") + " " + finfo.FullName);						
						}

					}
				}

				// A file run ends the program whether or not the operation succeeded.
				frmMain.AddLogging(dorlatoLocalization.Get("ProgramQuit"));
				MainForm.PrepareExit();
				Application.Exit();
				return;
			}
			else if(CryptDir != "") 
			{
				// A folder run also ends the program once DirectoryCrypt returns.
				MainForm.DirectoryCrypt(CryptDir,GetCryptPassword(), this, Encrypt, true, false);
				frmMain.AddLogging(dorlatoLocalization.Get("ProgramQuit"));
				MainForm.PrepareExit();
				Application.Exit();
				return;
			} 
			else 
			{
				// no cryptfile set
				this.Hide();
			}

		}

		private void miOK_Click(object sender, System.EventArgs e)
		{
			// Process runs first so that the mode and the bDefinitionOK flag reflect the latest
			// input before they are checked.
			myVkPanel.Process();
			if (myVkPanel.vkMode==vkBase.tVKMode.vkmVerify) 
			{
				// wir sind im Definition verify screen
				if (myVkPanel.bDefinitionOK) 
				{
					dorlatoUtil.SIPEnabled = false;
					myVkPanel.SaveVkDataToFile( myVkPanel.VkDataFilenamePath); // save True info to file
					frmMain.AddLogging(dorlatoLocalization.Get("ChangedPassword"));
					this.Hide();
				}
			}

			if (myVkPanel.vkMode==vkBase.tVKMode.vkmLogin) 
			{
				// in login mode
				String strLoginPassword = GetLoginPassword();
				if (myVkPanel.PasswordOK(strLoginPassword)) 
				{
					dorlatoUtil.SIPEnabled = false;
					frmMain.AddLogging(dorlatoLocalization.Get("LogSuccessfulLogin"));
					vkLogin(this);

				} 
				else 
				{
					System.Threading.Thread.Sleep(250);
					dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "WrongPassword"));
					frmMain.AddLogging(dorlatoLocalization.Get("LogUnsuccessfulLogin"));

					myVkPanel.ResetVkBase(); // reset for second try
					myVkPanel.ResetLoginPassword();
					// After the message and the panel reset, the UI thread sleeps giWait ms.
					// Successive failures wait 1000, 2000, 4000 ms and so on.
					System.Threading.Thread.Sleep(giWait);
					giWait = giWait*2;
					this.Invalidate();
				}
			}
		}

		private void miClear_Click(object sender, System.EventArgs e)
		{
			myVkPanel.ResetVkBase();
			// The stored login password is cleared only in login mode. Other modes just reset the
			// panel.
			if (myVkPanel.vkMode==vkBase.tVKMode.vkmLogin) 
			{
				myVkPanel.ResetLoginPassword();			
			}
			this.Invalidate();
		}

		private void CancelAction()
		{
			dorlatoUtil.SIPEnabled = false;
			// While a file run is pending, cancelling quits at once without asking.
			if(CryptFile != "") 
			{
				MainForm.PrepareExit();
				Application.Exit();
				return;
			}

			// Confirmation is asked only when the panel's data file exists. Without that file the
			// program quits directly.
			if(SettingsFileFound()) 
			{
				// Really cancel?
				DialogResult result = dorlato.dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "CancelAction"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if(result == DialogResult.Yes) 
				{
					//
					// user exited the login screen, lock program
					//
					if (myVkPanel.vkMode == vkBase.tVKMode.vkmLogin)
					{
						myVkPanel.ResetLoginPassword();
						MainForm.PrepareExit();
						Application.Exit();
					}

					this.Hide();
				}
			}
			else 
			{
				MainForm.PrepareExit();
				Application.Exit();
			}
 

		}

		private void miCancel_Click(object sender, System.EventArgs e)
		{
			CancelAction();
		}
		#endregion

		#region ++ public methods ++

		public string GetCryptPassword() 
		{
			// The encryption password is derived by the panel from the entered login password, not
			// used as typed.
			return myVkPanel.GetCryptPassword(myVkPanel.LoginPassword);
		}

		public int GetCryptIdentifier() 
		{
			return myVkPanel.GetCryptIdentifier();			
		}

		
		public bool IsValidPasswordFile() 
		{
			// Smartphones do not support visual keyboard entry and thus do not create a valid settings file. Exit program.
			if(dorlatoUtil.IsSmartphone()) 
			{
				// False only on a smartphone with the panel in pmViskey mode. Every other case
				// returns true.
				if(myVkPanel.PWDMode == vkBase.tPWDMode.pmViskey) 
				{
					return false;
				}
			}
			return true;
		}

		public bool SettingsFileFound() 
		{
			// Only checks that the panel's data file exists, not what it contains.
			return(File.Exists(myVkPanel.VkDataFilenamePath));
		}

		public string GetLoginPassword() 
		{
			return myVkPanel.LoginPassword;
		}

		public vkBase.tVKMode vkMode
		{
			get { return myVkPanel.vkMode; }
			set { myVkPanel.vkMode = value; }
		}

		public void RefreshVkData()
		{
			// Reloads the panel's stored data from its data file.
			myVkPanel.LoadVKDataFile();
		}
		#endregion

		private void frmLogin_Resize(object sender, System.EventArgs e)
		{
			myVkPanel.Height = this.ClientSize.Height;
			myVkPanel.Width = this.ClientSize.Width;
			// Keeps the panel filling the client area and lets it lay out again for the new size.
			myVkPanel.InitPanel();
		}

		private void miCancelAction_Click(object sender, System.EventArgs e)
		{
			// xCrypt exists only once a file run has started. Before that, the click does nothing.
			if(this.xCrypt != null)
				xCrypt.btnCancel_Click(this, e);
		}
	}
}
