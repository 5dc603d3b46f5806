/*
 * Login panel that gathers one entry from three sources: the text box, the PIN pad buttons, or
 * taps on the picture passed on to vkBase. CurrentEntry picks the source by PWDMode, and
 * EntryChanged reports every change and may log in at once. Process moves from define to verify
 * and, once both entries match, sets bDefinitionOK; SaveVkDataToFile then stores the definition
 * and switches to login. The stored record keeps a PBKDF2 key derived from the password, salted
 * with the two identifiers: the first 32 bytes check a password, and the next 32 are XORed with
 * the file-encryption password. LoadVKDataFile reads the file or its backup copy and puts the
 * panel in login mode.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using dorlato;

namespace visCrypt
{
	/// <summary>
	/// The login panel of frmLogin: a picture key (taps on a picture), a text password or a PIN pad,
	/// each in the modes define, verify and login. It keeps the login record and the picture in the
	/// settings file, with a copy in the backup folder beside it.
	/// </summary>
	public class vkPanel : GfxPanel
	{
		public delegate void PwdStringEventHandler(object sender, string sPwd);
		public delegate void FastLoginEventHandler(object sender);
		public delegate void PinPadEnterEventHandler(object sender);

		/// <summary>
		/// Raised on every change with the current entry, including "" after a clear.
		/// </summary>
		public event PwdStringEventHandler OnPwdChanged;
		public event FastLoginEventHandler OnFastLogin;
		public event PinPadEnterEventHandler OnPinPadEnter;

		/// <summary>
		/// Written first in the file; ReadVkDataFile rejects any other value.
		/// </summary>
		private const int VKDATA_VERSION = 1;
		/// <summary>
		/// Length of the stored check bytes and of a generated crypt password; DeriveKey returns
		/// twice this many bytes.
		/// </summary>
		private const int CRYPTPWD_LENGTH = 32;
		/// <summary>
		/// Check bytes in existing files were derived with this count, so another value makes every
		/// stored password fail.
		/// </summary>
		private const int KEY_ITERATIONS = 1000;
		/// <summary>
		/// Indexes into abtnPinPad that match the caption order: digits 1–9 at 0–8, Clear at 9, "0"
		/// at 10, Enter at 11.
		/// </summary>
		private const int PIN_CLEAR = 9;
		private const int PIN_ENTER = 11;

		/// <summary>
		/// Set by Process in verify mode and cleared whenever define mode is entered.
		/// </summary>
		public bool bDefinitionOK = false;

		private vkBase gxVkBase = new vkBase();
		private vkBase.tVisKeyInfo xVkInfo;
		/// <summary>
		/// Drawn in picture mode by PaintBackground and saved as PNG inside the settings file.
		/// </summary>
		private Bitmap imgVisDoor;
		private string gsVkDataFile;
		private string gsSoundFile;
		private string gsBackupFolder;
		/// <summary>
		/// SaveVkDataToFile uses it to recover the existing crypt password before it replaces the
		/// definition.
		/// </summary>
		private string gsLoginPassword = "";
		/// <summary>
		/// First entry of define mode, compared against in verify mode and used as the new key.
		/// </summary>
		private string gsDefinePassword = "";
		/// <summary>
		/// Digits typed on the pad, capped at MaxAlphaPwdLen like the text box.
		/// </summary>
		private string gsPin = "";

		private TextBox txtPassword;
		private GfxPictureBox picClickHint;
		private GfxButtonTextCaption[] abtnPinPad = new GfxButtonTextCaption[12];
		private Font fntPinPad = new Font("Tahoma", 10, FontStyle.Bold);

		public vkPanel(string sVkDataFile, string sSoundFile, string sBackupFolder) : base(true)
		{
			gsVkDataFile = sVkDataFile;
			gsSoundFile = sSoundFile;
			gsBackupFolder = sBackupFolder;
			xVkInfo = NewVisKeyInfo();
			BackColor = Color.White;

			txtPassword = new TextBox();
			txtPassword.PasswordChar = '*';
			txtPassword.MaxLength = gxVkBase.MaxAlphaPwdLen;
			txtPassword.Visible = false;
			txtPassword.Parent = this;
			txtPassword.TextChanged += new EventHandler(txtPassword_TextChanged);

			// OnMouseDown centres this hint on each tap when the record asks for it.
			picClickHint = new GfxPictureBox(dorlatoUtil.LoadImageRes("clickpoint.png"), 0, 0, Color.Magenta);
			picClickHint.Visible = false;
			AddGfxControl(picClickHint);
		}

		#region ++ properties ++
		public vkBase.tPWDMode PWDMode
		{
			get { return gxVkBase.PWDMode; }
			// Also written to the record so that nLoginMode and vkBase agree.
			set { gxVkBase.PWDMode = value; xVkInfo.nLoginMode = (short)value; }
		}

		/// <summary>
		/// Changing the mode clears the entry; define mode also drops an earlier definition.
		/// </summary>
		public vkBase.tVKMode vkMode
		{
			get { return gxVkBase.Mode; }
			set
			{
				gxVkBase.Mode = value;
				if (value == vkBase.tVKMode.vkmDefine) bDefinitionOK = false;
				ClearEntry();
			}
		}

		/// <summary>
		/// The login password last entered (or just defined); "" after ResetLoginPassword.
		/// </summary>
		public string LoginPassword
		{
			get { return gsLoginPassword; }
		}

		public string VkDataFilenamePath
		{
			get { return gsVkDataFile; }
		}
		#endregion

		#region ++ public methods ++
		/// <summary>
		/// Lays the panel out for the login type and shows it.
		/// </summary>
		public void InitPanel()
		{
			bool yText = (PWDMode == vkBase.tPWDMode.pmAlpha);
			// The text box spans the width less an 8-unit margin on each side.
			txtPassword.Bounds = new Rectangle(8 * gnHiResFactor, 40 * gnHiResFactor, Width - 16 * gnHiResFactor, txtPassword.Height);
			txtPassword.Visible = yText;
			// dorlatoUtil.SIPEnabled follows whether the text box is shown.
			dorlatoUtil.SIPEnabled = yText;
			// The pad is rebuilt on every call, sized to the panel's current Width and Height.
			CreatePinPad(PWDMode == vkBase.tPWDMode.pmPIN);
			picClickHint.Visible = false;
			Visible = true;
			if (yText) txtPassword.Focus();
			Invalidate();
		}

		/// <summary>
		/// Takes the entry: define mode asks for it again (verify mode), verify mode sets
		/// bDefinitionOK when both match or starts the definition again, login mode keeps it as the
		/// login password.
		/// </summary>
		public void Process()
		{
			// Example: in define mode "1234" is kept and the mode becomes verify; then "1234" sets
			// bDefinitionOK, while "1243" shows NoMatch and returns to define mode.
			string sEntry = CurrentEntry();
			if (vkMode == vkBase.tVKMode.vkmDefine)
			{
				if (sEntry.Length == 0)
				{
					dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "NoEntry"));
					return;
				}
				gsDefinePassword = sEntry;
				// The vkMode setter clears the entry, so the repeat starts empty.
				vkMode = vkBase.tVKMode.vkmVerify;
				dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "RepeatEntry"));
			}
			else if (vkMode == vkBase.tVKMode.vkmVerify)
			{
				// For a picture key the match is decided by vkBase rather than by comparing
				// strings.
				if (PWDMode == vkBase.tPWDMode.pmViskey)
					bDefinitionOK = gxVkBase.VerifyOK;
				else
					bDefinitionOK = (sEntry == gsDefinePassword);
				if (!bDefinitionOK)
				{
					dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "NoMatch"));
					vkMode = vkBase.tVKMode.vkmDefine;
				}
			}
			else
			{
				// Login mode only keeps the entry; PasswordOK does the checking.
				gsLoginPassword = sEntry;
			}
		}

		public void ResetVkBase()
		{
			gxVkBase.Reset();
			ClearEntry();
		}

		public void ResetLoginPassword()
		{
			gsLoginPassword = "";
		}

		/// <summary>
		/// True only for the defined login password.
		/// </summary>
		public bool PasswordOK(string sPassword)
		{
			// False when there is no definition: abPassword is empty in a new record and has
			// another length in a file that was never saved with a key.
			if (sPassword == null || sPassword.Length == 0 || xVkInfo.abPassword.Length != CRYPTPWD_LENGTH) return false;
			// The key is derived with the identifiers now in the record, so they must be the ones
			// the check bytes were made with.
			byte[] abKey = DeriveKey(sPassword);
			for (int i = 0; i < CRYPTPWD_LENGTH; i++)
			{
				if (abKey[i] != xVkInfo.abPassword[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// The file-encryption password, recovered with the login password.
		/// </summary>
		public string GetCryptPassword(string sLoginPassword)
		{
			// Reverses the masking in SaveVkDataToFile: stored byte i XOR key byte 32 + i gives
			// back character i. A wrong password yields a different string rather than an error.
			byte[] abKey = DeriveKey(sLoginPassword);
			StringBuilder sb = new StringBuilder(CRYPTPWD_LENGTH);
			for (int i = 0; i < xVkInfo.abCryptPassword.Length; i++)
			{
				sb.Append((char)(xVkInfo.abCryptPassword[i] ^ abKey[CRYPTPWD_LENGTH + i]));
			}
			return sb.ToString();
		}

		public int GetCryptIdentifier()
		{
			return xVkInfo.nIdentifier;
		}

		public vkBase.tVisKeyInfo GetVisKeyInfo()
		{
			return xVkInfo;
		}

		public void SetVisKeyInfo(vkBase.tVisKeyInfo xInfo)
		{
			xVkInfo = xInfo;
			// vkBase receives the new record in the panel's current mode.
			gxVkBase.AssignVisKeyInfo(xVkInfo, vkMode);
		}

		public Image GetVisDoor()
		{
			return imgVisDoor;
		}

		/// <summary>
		/// Lets the user choose a new picture; true when one was taken.
		/// </summary>
		public bool LoadPictureFromFile()
		{
			string sFile = frmSelectPicture.SelectPicture();
			if (sFile.Length == 0) return false;
			try
			{
				using (FileStream xStream = new FileStream(sFile, FileMode.Open, FileAccess.Read))
				using (Bitmap xBitmap = new Bitmap(xStream))
				{
					// The copy no longer depends on the stream, so the file can be closed.
					imgVisDoor = new Bitmap(xBitmap);
				}
				return true;
			}
			catch
			{
				// On any read or decode failure the previous picture is kept.
				dorlatoUtil.MsgBoxErr(dorlatoLocalization.Get("FileNotFound"));
				return false;
			}
		}

		/// <summary>
		/// Stores the definition just verified and switches to login mode with it. The identifier
		/// and the crypt password are made once; a later definition keeps them, so that files
		/// encrypted before stay decryptable.
		/// </summary>
		public bool SaveVkDataToFile(string sFile)
		{
			string sCryptPassword;
			// The identifiers, and the crypt password recovered with them, are kept only when a
			// definition exists and the current login password passes the check.
			if (xVkInfo.nIdentifier != 0 && PasswordOK(gsLoginPassword))
			{
				sCryptPassword = GetCryptPassword(gsLoginPassword);
			}
			else
			{
				// RandomInt never returns 0, so a non-zero nIdentifier marks a saved definition.
				xVkInfo.nIdentifier = RandomInt();
				xVkInfo.nUniqueDBIdentifier = RandomInt();
				sCryptPassword = RandomText(CRYPTPWD_LENGTH);
			}

			xVkInfo.nVersion = VKDATA_VERSION;
			xVkInfo.nLoginMode = (short)PWDMode;
			// Fresh arrays sized MaxOffsetLen are handed to GetOffsets for the current definition.
			xVkInfo.xOffset = new vkBase.TvkPoint[gxVkBase.MaxOffsetLen];
			xVkInfo.xAlphaOffset = new vkBase.TvkPoint[gxVkBase.MaxOffsetLen];
			gxVkBase.GetOffsets(xVkInfo);

			// The key comes from the new password and the current salt; for example, crypt
			// character 'A' (65) masked with key byte 15 is stored as 78.
			byte[] abKey = DeriveKey(gsDefinePassword);
			xVkInfo.abPassword = new byte[CRYPTPWD_LENGTH];
			Array.Copy(abKey, xVkInfo.abPassword, CRYPTPWD_LENGTH);
			xVkInfo.abCryptPassword = new byte[sCryptPassword.Length];
			for (int i = 0; i < sCryptPassword.Length; i++)
			{
				// Each character fits in a byte because it comes either from RandomText's alphabet
				// or from GetCryptPassword's byte values.
				xVkInfo.abCryptPassword[i] = (byte)(sCryptPassword[i] ^ abKey[CRYPTPWD_LENGTH + i]);
			}

			bool yOK = WriteVkDataFile(sFile);
			if (yOK)
			{
				string sBackupFile = BackupFilename(sFile);
				// Example: for "\Data\vk.dat" with backup folder "bak", the backup is
				// "\Data\bak\vk.dat" and the folder "\Data\bak\" is created first. The backup's
				// result is ignored.
				Directory.CreateDirectory(sBackupFile.Substring(0, sBackupFile.Length - dorlatoUtil.ExtractFilename(sFile).Length));
				WriteVkDataFile(sBackupFile);
			}
			// The panel switches to login even when writing failed. The new password becomes the
			// login password, so a later save keeps the identifiers.
			vkMode = vkBase.tVKMode.vkmLogin;
			gsLoginPassword = gsDefinePassword;
			return yOK;
		}

		/// <summary>
		/// Reads the settings file, or its backup copy when it is unreadable, and switches to login
		/// mode with it.
		/// </summary>
		public bool LoadVKDataFile()
		{
			// The backup is read only when the main file fails; a failed read leaves xVkInfo
			// unchanged.
			if (!ReadVkDataFile(gsVkDataFile) && !ReadVkDataFile(BackupFilename(gsVkDataFile))) return false;
			PWDMode = (vkBase.tPWDMode)xVkInfo.nLoginMode;
			gxVkBase.AssignVisKeyInfo(xVkInfo, vkBase.tVKMode.vkmLogin);
			ClearEntry();
			return true;
		}
		#endregion

		#region ++ entry ++
		private string CurrentEntry()
		{
			switch (PWDMode)
			{
				case vkBase.tPWDMode.pmAlpha: return txtPassword.Text;
				case vkBase.tPWDMode.pmPIN: return gsPin;
				// In picture mode the entry comes from the taps collected by vkBase.
				default: return gxVkBase.Password;
			}
		}

		private void ClearEntry()
		{
			gsPin = "";
			txtPassword.Text = "";
			picClickHint.Visible = false;
			Invalidate();
		}

		/// <summary>
		/// Tells the listeners of each entry; with fast login a right picture key logs in at once.
		/// </summary>
		private void EntryChanged()
		{
			string sEntry = CurrentEntry();
			if (OnPwdChanged != null) OnPwdChanged(this, sEntry);
			// With a picture key and fast login on, every tap runs DeriveKey, and a correct key
			// logs in without Process.
			if (vkMode == vkBase.tVKMode.vkmLogin && PWDMode == vkBase.tPWDMode.pmViskey && xVkInfo.yFastLogin == 1 && PasswordOK(sEntry))
			{
				gsLoginPassword = sEntry;
				if (OnFastLogin != null) OnFastLogin(this);
			}
		}

		private void txtPassword_TextChanged(object sender, EventArgs e)
		{
			EntryChanged();
		}

		/// <summary>
		/// A tap on the picture goes to vkBase in picture coordinates.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Taps count only in picture mode and only once a picture is loaded.
			if (PWDMode != vkBase.tPWDMode.pmViskey || imgVisDoor == null) return;

			// Taps are made relative to the drawn area; a tap at (50, 80) with the rectangle at
			// (10, 30) passes (40, 50).
			gxVkBase.Click(e.X - xVkInfo.nRectangleX, e.Y - xVkInfo.nRectangleY);
			if (xVkInfo.yClickHint == 1)
			{
				picClickHint.Left = e.X - picClickHint.Width / 2;
				picClickHint.Top = e.Y - picClickHint.Height / 2;
				picClickHint.Visible = true;
				Invalidate();
			}
			if (xVkInfo.yClickSound == 1) dorlatoUtil.PlaySoundFile(gsSoundFile);
			EntryChanged();
		}

		private void CreatePinPad(bool yVisible)
		{
			for (int i = 0; i < abtnPinPad.Length; i++)
			{
				// Old buttons are removed from the control list first, so repeated InitPanel calls
				// do not stack pads.
				if (abtnPinPad[i] != null) RemoveGfxControl(abtnPinPad[i]);
				abtnPinPad[i] = null;
			}
			int nGap = 4 * gnHiResFactor;
			int nTop = 56 * gnHiResFactor;
			// Three columns with four gaps: for a width of 240 at factor 1, (240 - 16) / 3 = 74.
			int nWidth = (Width - 4 * nGap) / 3;
			// Four rows with five gaps, capped at 36 per factor; for a height of 268, (268 - 56 -
			// 20) / 4 = 48 is capped to 36.
			int nHeight = Math.Min(36 * gnHiResFactor, (Height - nTop - 5 * nGap) / 4);
			// Because the pad is cleared first, leaving PIN mode removes it, and so does a panel
			// too small for it.
			if (!yVisible || nWidth <= 0 || nHeight <= 0) return;

			// All twelve buttons share these two bitmaps.
			Bitmap imgNormal = CreateButtonImage(nWidth, nHeight, Color.Gainsboro);
			Bitmap imgPressed = CreateButtonImage(nWidth, nHeight, Color.SteelBlue);
			string[] asCaption = { "1", "2", "3", "4", "5", "6", "7", "8", "9", dorlatoLocalization.Get(this, "Clear"), "0", dorlatoLocalization.Get(this, "Enter") };
			for (int i = 0; i < abtnPinPad.Length; i++)
			{
				abtnPinPad[i] = new GfxButtonTextCaption(imgNormal, imgPressed, asCaption[i], fntPinPad, Color.Black, Color.White,
					nGap + (i % 3) * (nWidth + nGap), nTop + (i / 3) * (nHeight + nGap), gnHiResFactor, Color.Magenta);
				abtnPinPad[i].OnClick += new EventHandler(PinPad_Click);
				AddGfxControl(abtnPinPad[i]);
			}
		}

		private static Bitmap CreateButtonImage(int nWidth, int nHeight, Color xColor)
		{
			Bitmap img = new Bitmap(nWidth, nHeight);
			Graphics gfx = Graphics.FromImage(img);
			Brush xBrush = new SolidBrush(xColor);
			gfx.FillRectangle(xBrush, 0, 0, nWidth, nHeight);
			gfx.DrawRectangle(Pens.Gray, 0, 0, nWidth - 1, nHeight - 1);
			xBrush.Dispose();
			gfx.Dispose();
			return img;
		}

		private void PinPad_Click(object sender, EventArgs e)
		{
			// The sender's index in the array identifies the key, matching the caption order.
			int nKey = Array.IndexOf(abtnPinPad, sender);
			if (nKey == PIN_ENTER)
			{
				// Enter only raises the event and leaves the PIN as it is.
				if (OnPinPadEnter != null) OnPinPadEnter(this);
				return;
			}
			if (nKey == PIN_CLEAR)
				gsPin = "";
			else if (gsPin.Length < gxVkBase.MaxAlphaPwdLen)
				gsPin += ((GfxButtonTextCaption)sender).Caption;
			Invalidate();
			EntryChanged();
		}

		/// <summary>
		/// The picture section in picture mode; otherwise the prompt of the mode, and the PIN as
		/// stars.
		/// </summary>
		protected override void PaintBackground(Graphics gfx)
		{
			base.PaintBackground(gfx);
			if (PWDMode == vkBase.tPWDMode.pmViskey)
			{
				if (imgVisDoor != null && xVkInfo.nImageWidth > 0)
				{
					// Draws the image section given by the nImage fields into the panel rectangle
					// given by the nRectangle fields; nothing is drawn until nImageWidth is set.
					gfx.DrawImage(imgVisDoor, new Rectangle(xVkInfo.nRectangleX, xVkInfo.nRectangleY, xVkInfo.nRectangleWidth, xVkInfo.nRectangleHeight),
						xVkInfo.nImageX, xVkInfo.nImageY, xVkInfo.nImageWidth, xVkInfo.nImageHeight, GraphicsUnit.Pixel);
				}
				return;
			}
			// The prompt is looked up under the name of the current mode.
			gfx.DrawString(dorlatoLocalization.Get(this, vkMode.ToString()), Font, DefaultBrush, 8 * gnHiResFactor, 12 * gnHiResFactor);
			if (PWDMode == vkBase.tPWDMode.pmPIN)
			{
				// One star per digit entered.
				gfx.DrawString(new string('*', gsPin.Length), fntPinPad, DefaultBrush, 8 * gnHiResFactor, 32 * gnHiResFactor);
			}
		}
		#endregion

		#region ++ settings file ++
		private vkBase.tVisKeyInfo NewVisKeyInfo()
		{
			vkBase.tVisKeyInfo x = new vkBase.tVisKeyInfo();
			x.nVersion = VKDATA_VERSION;
			x.nCellSize = vkBase.vkDEF_CELLSIZE;
			// Empty arrays rather than null, so the Length checks in PasswordOK and
			// WriteVkDataFile work on a new record.
			x.axFutureUInt32 = new Int32[0];
			x.axFutureUInt16 = new Int16[0];
			x.axFutureUInt8 = new Byte[0];
			x.xOffset = new vkBase.TvkPoint[gxVkBase.MaxOffsetLen];
			x.xAlphaOffset = new vkBase.TvkPoint[gxVkBase.MaxOffsetLen];
			x.abPassword = new Byte[0];
			x.abCryptPassword = new Byte[0];
			return x;
		}

		/// <summary>
		/// 32 bytes that check the login password, then 32 that bind the crypt password to it.
		/// </summary>
		private byte[] DeriveKey(string sPassword)
		{
			// The 8-byte salt is nIdentifier's bytes followed by nUniqueDBIdentifier's, so new
			// identifiers change every derived key.
			byte[] abSalt = new byte[8];
			Array.Copy(BitConverter.GetBytes(xVkInfo.nIdentifier), 0, abSalt, 0, 4);
			Array.Copy(BitConverter.GetBytes(xVkInfo.nUniqueDBIdentifier), 0, abSalt, 4, 4);
			return new Rfc2898DeriveBytes(sPassword, abSalt, KEY_ITERATIONS).GetBytes(2 * CRYPTPWD_LENGTH);
		}

		private static int RandomInt()
		{
			byte[] ab = new byte[4];
			int n = 0;
			RandomNumberGenerator rng = new RNGCryptoServiceProvider();
			// Draws again until the value is non-zero, because 0 means no definition in
			// SaveVkDataToFile.
			while (n == 0)
			{
				rng.GetBytes(ab);
				n = BitConverter.ToInt32(ab, 0);
			}
			return n;
		}

		private static string RandomText(int nLength)
		{
			const string sAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			byte[] ab = new byte[nLength];
			new RNGCryptoServiceProvider().GetBytes(ab);
			StringBuilder sb = new StringBuilder(nLength);
			for (int i = 0; i < nLength; i++)
			{
				// Each random byte picks a character by remainder modulo 62; for example, byte 70
				// gives index 8, which is 'I'.
				sb.Append(sAlphabet[ab[i] % sAlphabet.Length]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// The copy in the backup folder beside the settings file.
		/// </summary>
		private string BackupFilename(string sFile)
		{
			string sName = dorlatoUtil.ExtractFilename(sFile);
			// Inserts the backup folder between the directory part and the file name.
			return sFile.Substring(0, sFile.Length - sName.Length) + gsBackupFolder + "\\" + sName;
		}

		private bool WriteVkDataFile(string sFile)
		{
			try
			{
				// Layout: 24 Int32 header values, the offset count, four Int32 values per offset,
				// then length-prefixed check bytes, crypt bytes and PNG picture. ReadVkDataFile
				// must read the same order.
				using (BinaryWriter w = new BinaryWriter(new FileStream(sFile, FileMode.Create, FileAccess.Write)))
				{
					vkBase.tVisKeyInfo x = xVkInfo;
					// Short and byte fields are widened so that every header value takes four
					// bytes.
					int[] anValues = { x.nVersion, x.nIdentifier, x.clCol1, x.clCol2, x.clCol3, x.nUniqueDBIdentifier, x.nImageX, x.nImageY, x.nImageWidth, x.nImageHeight,
						x.nRectangleX, x.nRectangleY, x.nRectangleWidth, x.nRectangleHeight, x.nCellSize, x.nSelectedItem, x.nNextUniqueID, x.nLoginMode,
						x.yFullScreen, x.yFastLogin, x.yClickHint, x.yClickSound, x.yAdminDB, x.yDoubleScale };
					foreach (int n in anValues) w.Write(n);
					// xAlphaOffset is indexed by xOffset's count; both arrays are created with
					// MaxOffsetLen.
					w.Write(x.xOffset.Length);
					for (int i = 0; i < x.xOffset.Length; i++)
					{
						w.Write(x.xOffset[i].X); w.Write(x.xOffset[i].Y);
						w.Write(x.xAlphaOffset[i].X); w.Write(x.xAlphaOffset[i].Y);
					}
					w.Write(x.abPassword.Length); w.Write(x.abPassword);
					w.Write(x.abCryptPassword.Length); w.Write(x.abCryptPassword);

					byte[] abPicture = new byte[0];
					if (imgVisDoor != null)
					{
						MemoryStream xPicture = new MemoryStream();
						imgVisDoor.Save(xPicture, System.Drawing.Imaging.ImageFormat.Png);
						abPicture = xPicture.ToArray();
					}
					// Without a picture only a zero length is written.
					w.Write(abPicture.Length); w.Write(abPicture);
				}
				return true;
			}
			catch (Exception x)
			{
				dorlatoUtil.MsgBoxErr(x.Message);
				return false;
			}
		}

		private bool ReadVkDataFile(string sFile)
		{
			try
			{
				using (BinaryReader r = new BinaryReader(new FileStream(sFile, FileMode.Open, FileAccess.Read)))
				{
					// Everything is read into a local record, so xVkInfo changes only after the
					// whole file has been read.
					vkBase.tVisKeyInfo x = NewVisKeyInfo();
					x.nVersion = r.ReadInt32(); x.nIdentifier = r.ReadInt32();
					x.clCol1 = r.ReadInt32(); x.clCol2 = r.ReadInt32(); x.clCol3 = r.ReadInt32();
					x.nUniqueDBIdentifier = r.ReadInt32();
					x.nImageX = r.ReadInt32(); x.nImageY = r.ReadInt32(); x.nImageWidth = r.ReadInt32(); x.nImageHeight = r.ReadInt32();
					x.nRectangleX = r.ReadInt32(); x.nRectangleY = r.ReadInt32(); x.nRectangleWidth = r.ReadInt32(); x.nRectangleHeight = r.ReadInt32();
					// Narrowed back to the field types that were widened on writing.
					x.nCellSize = (short)r.ReadInt32(); x.nSelectedItem = (short)r.ReadInt32(); x.nNextUniqueID = (short)r.ReadInt32(); x.nLoginMode = (short)r.ReadInt32();
					x.yFullScreen = (byte)r.ReadInt32(); x.yFastLogin = (byte)r.ReadInt32(); x.yClickHint = (byte)r.ReadInt32();
					x.yClickSound = (byte)r.ReadInt32(); x.yAdminDB = (byte)r.ReadInt32(); x.yDoubleScale = (byte)r.ReadInt32();
					// The whole header is read before the version check; an offset count other
					// than MaxOffsetLen is also rejected.
					if (x.nVersion != VKDATA_VERSION || r.ReadInt32() != x.xOffset.Length) return false;
					for (int i = 0; i < x.xOffset.Length; i++)
					{
						x.xOffset[i].X = r.ReadInt32(); x.xOffset[i].Y = r.ReadInt32();
						x.xAlphaOffset[i].X = r.ReadInt32(); x.xAlphaOffset[i].Y = r.ReadInt32();
					}
					// The lengths come from the file; ReadBytes returns fewer bytes when the file
					// ends early.
					x.abPassword = r.ReadBytes(r.ReadInt32());
					x.abCryptPassword = r.ReadBytes(r.ReadInt32());
					byte[] abPicture = r.ReadBytes(r.ReadInt32());

					Bitmap img = null;
					if (abPicture.Length > 0)
					{
						using (Bitmap xBitmap = new Bitmap(new MemoryStream(abPicture)))
						{
							// The copy does not depend on the MemoryStream.
							img = new Bitmap(xBitmap);
						}
					}
					// The record and the picture are replaced together.
					xVkInfo = x;
					imgVisDoor = img;
				}
				return true;
			}
			catch
			{
				// Any failure returns false, so LoadVKDataFile can try the backup.
				return false;
			}
		}
		#endregion
	}
}
