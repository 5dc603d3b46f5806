/*
 * Shows a progress panel docked at the bottom of a form while it encrypts or decrypts single files
 * in place, through native Encrypt and Decrypt routines loaded from a companion DLL. encrypt
 * writes a 16-byte header followed by the data, processed in 32768-byte buffers, into the same
 * name with ".VCY" appended. decrypt checks the header, writes to the name without its last
 * extension, and uses the stored size to cut off the padding. Both copy timestamps and attributes
 * from the source to the output and can delete the source afterwards. Between buffers they run
 * Application.DoEvents, so a click on cancel can set the flag that stops the loop.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Threading;

using dorlato;

namespace visCrypt
{
	public class FileCryptor : Panel
	{
		private const string dllfile = ".\\visCrypt.dll";

		// carries the original file times over to the newly written file
		private class FILETIME
		{
			/// <summary>
			/// Holds the 64-bit file time as eight bytes in BitConverter order. The implicit
			/// conversion hands out this array itself, which lets an instance be passed wherever a
			/// byte array is expected.
			/// </summary>
			private byte[] m_data;

			public FILETIME(long FileTime)
			{
				m_data = BitConverter.GetBytes(FileTime);
			}

			public FILETIME()
			{
				m_data = new byte[8];
			}

			public UInt32 dwLowDateTime
			{
				get { return BitConverter.ToUInt32(m_data, 0); }
				set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, m_data, 0, 4); }
			}

			public UInt32 dwHighDateTime
			{
				get { return BitConverter.ToUInt32(m_data, 4); }
				set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, m_data, 4, 4); }
			}

			public static implicit operator byte[](FILETIME f) { return f.m_data; }
		}
		// ===================================================================================



		[DllImport(dllfile)]
		public static extern int Encrypt(byte[] abData, int iBlockCount, byte[] abKey);

		[DllImport(dllfile)]
		public static extern int Decrypt(byte[] abData, int iBlockCount, byte[] abKey);

		/// <summary>
		/// SetLastError lets SetAllTimeValues read this call's error code through
		/// Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport(dllfile, SetLastError = true)]
		public static extern IntPtr GetFileHandle(String sFile);

		[DllImport(dllfile)]
		public static extern void FreeFileHandle(IntPtr hFile);



		public String CryptExtension
		{
			get { return gsExtension; }
		}

		String gsExtension = "VCY";

		ProgressBar pbProgress;
		ProgressBar pbProgressAll;
		Label lblFilename;
		String sPassword = "";
		String gsExclude;
		Byte[] abPassword;
		int iHeight = 30 * dorlato.dorlatoUtil.HiResFactor;
		int iHeaderLength = 16;
		int iPasswordLength = 32;
		/// <summary>
		/// Encrypt and Decrypt are always passed iBlockSize / iPasswordLength = 1024 as the block
		/// count. That is the whole buffer in 32-byte units, however many bytes were actually read.
		/// </summary>
		int iBlockSize = 32768;
		int iButtonWidth;
		int nCryptIdentifier;
		bool glCancelEncryption;

		bool glIsFolderEncryption;


		public FileCryptor(string Password, Form frmParent, string sExclude, int nIdentifier)
		{
			this.Height = iHeight;
			this.Parent = frmParent;

			// Pads a short password with spaces to 32 characters. The cast below keeps only the
			// low byte of each character.
			sPassword = Password.PadRight(iPasswordLength, ' ');
			abPassword = new Byte[iPasswordLength];

			// the key is the password's first iPasswordLength characters
			for (int i = 0; i < iPasswordLength; i++)
			{
				abPassword[i] = (Byte)sPassword[i];
			}

			nCryptIdentifier = nIdentifier;

			gsExclude = sExclude;

			pbProgress = new ProgressBar();
			pbProgress.Parent = this;

			lblFilename = new Label();
			lblFilename.ForeColor = System.Drawing.Color.Black;
			lblFilename.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			lblFilename.Font = new System.Drawing.Font("Tahoma", 8, System.Drawing.FontStyle.Regular);
			lblFilename.Parent = this;

			this.Resize += new EventHandler(FileCryptor_Resize);
		}


		public FileCryptor(string Password, Form frmParent, string sExclude, int nIdentifier, int nBytePos, int nByteMax)
			: this(Password, frmParent, sExclude, nIdentifier)
		{
			// The overall bar exists only when nBytePos is nonzero and below nByteMax. Otherwise
			// pbProgressAll stays null, and IncProgressAllValue checks for that.
			if (nBytePos != 0 && nByteMax != 0 && nBytePos < nByteMax)
			{
				this.glIsFolderEncryption = true;

				pbProgressAll = new ProgressBar();
				pbProgressAll.Parent = this;
                pbProgressAll.Minimum = 0;
				pbProgressAll.Maximum = nByteMax;
				pbProgressAll.Value = nBytePos;
			}
		}


		public void DockBottom()
		{
			this.Location = new System.Drawing.Point(0, this.Parent.ClientSize.Height - this.Height);
			this.Width = this.Parent.ClientSize.Width;

			// In folder mode, two quarter-height bars are stacked above the label. Otherwise one
			// half-height bar sits above it, and the label always takes the lower half.
			if (glIsFolderEncryption)
			{
				pbProgressAll.Bounds = new System.Drawing.Rectangle(0, 0, this.Width - iButtonWidth, this.Height / 4);
				pbProgress.Bounds = new System.Drawing.Rectangle(0, this.Height / 4 + 1, this.Width - iButtonWidth, this.Height / 4);
				lblFilename.Bounds = new System.Drawing.Rectangle(0, this.Height / 2, this.Width - iButtonWidth, this.Height - this.Height / 2);
			}
			else
			{
				pbProgress.Bounds = new System.Drawing.Rectangle(0, 0, this.Width - iButtonWidth, this.Height / 2);
				lblFilename.Bounds = new System.Drawing.Rectangle(0, this.Height / 2, this.Width - iButtonWidth, this.Height - this.Height / 2);
			}
		}


		private void FileCryptor_Resize(object sender, EventArgs e)
		{
			DockBottom();
			this.Refresh();
		}


		public void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult dr = dorlatoUtil.MsgBox(dorlatoLocalization.Get("FileCryptor", "CancelAction"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			// This flag is read between buffers in encrypt and decrypt. Nothing in this class sets
			// it back to false, so a Yes also stops later calls on the same instance.
			glCancelEncryption = (dr == DialogResult.Yes);

			if (this.Parent is visCrypt.frmMain)
			{
				((visCrypt.frmMain)Parent).glCancelEncryption = (dr == DialogResult.Yes);
			}
			else if (this.Parent is visCrypt.frmLogin)
			{
				((visCrypt.frmLogin)Parent).glCancelEncryption = (dr == DialogResult.Yes);
			}
		}


		private void ShowBar(int iSize)
		{
			pbProgress.Minimum = 0;
			// The per-file bar runs from 0 to the file's size in bytes.
			pbProgress.Maximum = iSize;
			pbProgress.Visible = true;

			if (glIsFolderEncryption)
			{
				pbProgressAll.Visible = true;
			}

			lblFilename.Visible = true;
			Visible = true;
			BringToFront();
			SetProgressValue(0);
			lblFilename.Refresh();
		}


		private void SetProgressValue(int value)
		{
			pbProgress.Value = value;
		}


		private void IncProgressAllValue(int value)
		{
			if (pbProgressAll != null)
			{
				pbProgressAll.Value += value;
			}
		}


		private int GetFileSize(string sPath, string sFile)
		{
			FileInfo fInfo;

			// A root path of "\\" is not given a second separator. A file that does not exist
			// gives 0, and encrypt refuses a size of 0.
			if (sPath == "\\")
			{
				fInfo = new FileInfo(sPath + sFile);
			}
			else
			{
				fInfo = new FileInfo(sPath + "\\" + sFile);
			}

			if (fInfo.Exists)
			{
				return (int)fInfo.Length;
			}
			else
			{
				return 0;
			}
		}


		public static bool IsCryptable(string sNames, string sExclude)
		{
			// Cuts a trailing backslash from the Windows folder path, so that the substring test
			// below matches paths inside that folder.
			String sWindows = dorlatoUtil.GetSpecialFolderPath(dorlatoUtil.CSIDL.CSIDL_WINDOWS).ToUpper();

			//Remove a "\" at the end of the Windows/System path if it exists.
			int nLastSeparator = sWindows.LastIndexOf("\\");
			if (nLastSeparator == (sWindows.Length - 1))
			{
				sWindows = sWindows.Substring(0, (sWindows.Length - 1));
			}

			// A name equal to sExclude is refused. A name that contains the Windows folder path
			// (case-insensitive) or is shorter than two characters is refused unless sExclude
			// appears in it after position 0. Only sNames is upper-cased, so sExclude matches only
			// when it is upper case itself. Example: "C:\WINDOWS\TEMP\A.TXT" with sExclude "TEMP"
			// is allowed. Every other name is allowed.
			if (sNames == sExclude) return false;
			else if (sNames.ToUpper().IndexOf(sWindows) >= 0 || sNames.Length < 2)
			{
				if (!(sExclude == null))
				{
					if (sNames.ToUpper().IndexOf(sExclude) > 0)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else return true;
		}


		private bool yEnoughFreeSpace(string sDir, long lFileSize)
		{
			ulong nFreeBytesAvailableToCaller = 0;
			ulong nTotalNumberOfBytes = 0;
			ulong nTotalNumberOfFreeBytes = 0;

			int nClusterSize = 2048;
			// Rounds the size up to the next 2048-byte boundary and adds a whole extra cluster
			// when the size is already a multiple. Examples: 5000 needs 6144, and 4096 also needs
			// 6144. The result must be strictly less than the free bytes available to the caller.
			long lNeededSize = (lFileSize + (nClusterSize - (lFileSize % nClusterSize)));

			dorlatoUtil.GetDiskFreeSpaceEx(sDir, out nFreeBytesAvailableToCaller, out nTotalNumberOfBytes, out nTotalNumberOfFreeBytes);

			if (lNeededSize < (long)nFreeBytesAvailableToCaller)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		private void DeleteInputFile(FileInfo xInputFileInfo, string sFullname, string sFile)
		{
			int nTry = 0;
			// This is the wait between failed attempts, passed to Thread.Sleep and so read in
			// milliseconds.
			int nRetryWait = Config.ReencryptTimeOut;
			bool yErr = true;
			long nInputFileSize = xInputFileInfo.Length;


			// remove R/D/A attributes in order to be able to overwrite the file
			try
			{
				xInputFileInfo.Attributes = FileAttributes.Normal;
				xInputFileInfo.Refresh();
			}
			catch { }


			// Makes up to six attempts. After the last failure, an error box names the file.
			while (nTry < 6 && yErr != false)
			{
				try
				{
					++nTry;

					if (!Config.SafeDeleteOrgFile)
					{
						File.Delete(sFullname);
						yErr = false;
					}
					else  // overwrite file before deleting it
					{
						lblFilename.Text = "Deleting ...";
						lblFilename.Refresh();
						Application.DoEvents();

						// the stream is closed on a failed write too, so that the next try can open the file
						using (FileStream xInputFile = File.OpenWrite(sFullname))
						{
							int nCounter = 0;
							int nBufferSize = 512;
							byte[] abBuffer = new byte[nBufferSize];

							// Overwrites with zeros in 512-byte writes, rounded up to the next
							// multiple of 512. Example: a 1000-byte file receives two writes, 1024
							// bytes in all.
							while (nCounter < nInputFileSize)
							{
								xInputFile.Write(abBuffer, 0, nBufferSize);
								nCounter += nBufferSize;
							}
						}

						File.Delete(sFullname);
						yErr = false;
					}
				}
				catch
				{
					yErr = true;
					Thread.Sleep(nRetryWait);
				}
			}

			if (yErr)
			{
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "NoInputFileDelete"), sFile));
			}
		}


		public string decrypt(string sPath, string sFile)
		{
			string sFullname = sPath + "\\" + sFile;
			string sBuffer = "   ";
			byte[] abData = new byte[iBlockSize];
			byte[] abHeader = new byte[iHeaderLength];
			FileStream OutputFile = null;
			FileStream InputFile = null;
			int nFilesize = 0;
			// This local hides the field. The header value read into it is compared with the field
			// below.
			int nCryptIdentifier = 0;
			int iFilesize = GetFileSize(sPath, sFile);

			if (sPath == "\\")
			{
				sFullname = sPath + sFile;
			}


			try
			{
				InputFile = new FileStream(sFullname, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			}
			catch
			{
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "NoFileOpenDecryptPossible"), sFile));
				return "";
			}

			InputFile.Read(abHeader, 0, iHeaderLength);
			sBuffer = Encoding.ASCII.GetString(abHeader, 0, 3);

			if (sBuffer != gsExtension)
			{
				InputFile.Close();
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "FileCorrupt"), sFile));
				return "";
			}

			// Rebuilds the little-endian 32-bit values written by encrypt: bytes 4 to 7 hold the
			// plain size, and bytes 8 to 11 hold the crypt identifier.
			nFilesize = (abHeader[4] + (abHeader[5] << 8) + (abHeader[6] << 16) + (abHeader[7] << 24));
			nCryptIdentifier = (abHeader[8] + (abHeader[9] << 8) + (abHeader[10] << 16) + (abHeader[11] << 24));

			if (nCryptIdentifier != this.nCryptIdentifier)
			{
				InputFile.Close();
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "WrongConfig"), sFile));
				return "";
			}

			// Checks free space against the stored plain size, not the size of the encrypted file.
			if (!yEnoughFreeSpace(sPath, nFilesize))
			{
				InputFile.Close();
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "NotEnoughSpaceDecrypt"), sFile));
				return "";
			}

			lblFilename.Text = sFile;

			// Drops everything from the last dot, so "a.txt.VCY" becomes "a.txt". A name without a
			// dot makes Substring throw.
			string sOutputFile = sPath + "\\" + sFile.Substring(0, sFile.LastIndexOf("."));

			if (sPath == "\\")
			{
				sOutputFile = sPath + sFile.Substring(0, sFile.LastIndexOf("."));
			}

			try
			{
				OutputFile = new FileStream(sOutputFile, System.IO.FileMode.Create);
			}
			catch
			{
				InputFile.Close();
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "NoFileCreatePermission"), sFile.Substring(0, sFile.LastIndexOf("."))));
				return "";
			}

			ShowBar(iFilesize);

			int nBytesRead = 0;
			int nReadAll;

			nBytesRead = InputFile.Read(abData, 0, abData.Length);
			nReadAll = nBytesRead;

			while (nBytesRead > 0)
			{
				if (glCancelEncryption)
				{
					InputFile.Close();
					OutputFile.Close();
					File.Delete(sOutputFile);
					this.Visible = false;
					return "";
				}

				Decrypt(abData, (iBlockSize / iPasswordLength), abPassword);

				// Cuts the padding from the final buffer. Example: with a stored size of 40010,
				// the file holds 40032 data bytes. The first read of 32768 is written whole. The
				// second read brings the total to 40032, which is above 40010, so only 40010 %
				// 32768 = 7242 bytes are written.
				if (nReadAll <= nFilesize)
				{
					OutputFile.Write(abData, 0, nBytesRead);
				}
				else
				{
					OutputFile.Write(abData, 0, (nFilesize % iBlockSize));
				}

				nBytesRead = InputFile.Read(abData, 0, iBlockSize);
				nReadAll += nBytesRead;
				SetProgressValue(nReadAll);
				IncProgressAllValue(nBytesRead);

				Application.DoEvents();
			}

			SetProgressValue(iFilesize);

			InputFile.Close();
			OutputFile.Close();


			FileInfo xInputFileInfo = new FileInfo(sFullname);
			// Runs after both streams are closed, so SetAllTimeValues can open its own handle on
			// the output file.
			SetAllTimeValues(sOutputFile, xInputFileInfo.CreationTime, xInputFileInfo.LastAccessTime, xInputFileInfo.LastWriteTime);

			// now that output file is ready: try to transfer file attributes from original to new file
			FileInfo xOutputFileInfo = new FileInfo(sOutputFile);

			try
			{
				xOutputFileInfo.Attributes = xInputFileInfo.Attributes;
				xOutputFileInfo.Refresh();
			}
			catch
			{
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "SetAttrFailed"), sFile));
			}


			// Delete original file after decryption, leaving empty directories
			if (Config.DeleteOrgFileAfterCrypt)
			{
				// Runs only after the output is complete and closed. A cancelled run returns
				// earlier and never gets here.
				DeleteInputFile(xInputFileInfo, sFullname, sFile);
			}

			this.Visible = false;

			return sOutputFile;
		}


		public static void SetAllTimeValues(string path, DateTime creationTime, DateTime lastAccessTime, DateTime lastWriteTime)
		{
			FILETIME refCreationTime;
			FILETIME refLastAccessTime;
			FILETIME refLastWriteTime;

			IntPtr hFile = IntPtr.Zero;

			// The path is checked before any native call: null, longer than 260 characters, or
			// blank is rejected.
			if (path == null)
				throw new ArgumentNullException();
			if (path.Length > 260)
				throw new PathTooLongException();
			if (path.Trim().Length == 0)
				throw new ArgumentException();

			hFile = GetFileHandle(path);

			// A result of -1 means no handle was returned. Win32 errors 2 and 3, file not found
			// and path not found, become FileNotFoundException; any other error becomes a general
			// exception.
			if (hFile == (IntPtr)(-1))
			{
				int errInt = Marshal.GetLastWin32Error();

				if (errInt == 2 || errInt == 3)
				{
					throw new System.IO.FileNotFoundException();
				}
				else
				{
					throw new Exception("Unmanaged Error: " + errInt);
				}
			}

			// ToFileTime gives the UTC count of 100-nanosecond ticks, which FILETIME stores as
			// eight bytes.
			refCreationTime = new FILETIME(creationTime.ToFileTime());
			refLastAccessTime = new FILETIME(lastAccessTime.ToFileTime());
			refLastWriteTime = new FILETIME(lastWriteTime.ToFileTime());

			bool ok = dorlatoUtil.SetFileTime(hFile, refCreationTime, refLastAccessTime, refLastWriteTime);

			if (!ok)
			{
				dorlatoUtil.MsgBoxErr(dorlatoLocalization.Get("FileCryptor", "SetFileTimeFailed"));
			}

			// The handle is freed whether or not SetFileTime succeeded. A failure only shows a
			// message.
			FreeFileHandle(hFile);

		}



		public string encrypt(string sPath, string sFile)
		{
			string sFullname = sPath + "\\" + sFile;
			byte[] abHeader = new byte[iHeaderLength];
			byte[] abData = new byte[iBlockSize];
			int iFilesize = GetFileSize(sPath, sFile);
			FileStream InputFile = null;
			FileStream OutputFile = null;
            
			if (sPath == "\\")
			{
				sFullname = sPath + sFile;
			}


			// A file refused by IsCryptable is reported with the same message as an empty file.
			if (!IsCryptable(sFullname,gsExclude))
			{
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "NoEmptyFileEncrypt"), sFile));
				return "";
			}

			// the header holds the plain size in 32 bits: a larger file is refused, not cut
			FileInfo xFileInfo = new FileInfo(sFullname);
			// The existing comment applies: a file larger than int.MaxValue is refused here
			// because the header stores the plain size in 32 bits.
			if (xFileInfo.Exists && xFileInfo.Length > int.MaxValue)
			{
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "FileTooLarge"), sFile));
				return "";
			}

			if (iFilesize == 0)
			{
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "NoEmptyFileEncrypt"), sFile));
				return "";
			}

			if (!yEnoughFreeSpace(sPath, iFilesize + iHeaderLength))
			{
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "NotEnoughSpaceEncrypt"), sFile));
				return "";
			}

			int nTry = 0;
			int nMaxTries = 10;
			// Tries to open the file up to ten times, two seconds apart. Setting nTry to -1 marks
			// success and ends the loop, so the check below is true only after every attempt
			// failed.
			while (nTry < nMaxTries && nTry >= 0)
			{
				try
				{
					InputFile = new FileStream(sFullname, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					nTry = -1;
				}
				catch
				{
					nTry++;
					Thread.Sleep(2000);
				}
			}

			if (nTry >= nMaxTries)
			{
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "NoFileOpenEncryptPossible"), sFile));
				return "";
			}

			string sOutputFile = sFullname + "." + gsExtension;

			try
			{
				OutputFile = new FileStream(sOutputFile, System.IO.FileMode.Create);
			}
			catch
			{
				InputFile.Close();
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "NoTargetFileOpenPossible"), (sFile + "." + gsExtension)));
				return "";
			}

			lblFilename.Text = sFile;
			ShowBar(iFilesize);

			// Header layout: bytes 0 to 2 hold the extension in ASCII, byte 3 stays zero from
			// allocation, bytes 4 to 7 hold the plain size and bytes 8 to 11 the identifier, both
			// little-endian, and bytes 12 to 15 are zero.
			Encoding.ASCII.GetBytes(gsExtension, 0, 3, abHeader, 0);
			abHeader[4] = (byte)(iFilesize);
			abHeader[5] = (byte)(iFilesize >> 8);
			abHeader[6] = (byte)(iFilesize >> 16);
			abHeader[7] = (byte)(iFilesize >> 24);
			abHeader[8] = (byte)(nCryptIdentifier);
			abHeader[9] = (byte)(nCryptIdentifier >> 8);
			abHeader[10] = (byte)(nCryptIdentifier >> 16);
			abHeader[11] = (byte)(nCryptIdentifier >> 24);
			abHeader[12] = 0;
			abHeader[13] = 0;
			abHeader[14] = 0;
			abHeader[15] = 0;
			OutputFile.Write(abHeader, 0, abHeader.Length);

			int nBytesRead = 0;
			int nReadAll;
			int nMod;

			nBytesRead = InputFile.Read(abData, 0, abData.Length);
			nReadAll = nBytesRead;

			// Bumping nReadAll to iFilesize + 1 marks the last buffer and ends the loop after it
			// is written. Example with a 40010-byte file: the first 32768 bytes are written whole.
			// The next read of 7242 bytes brings the total to 40010, so that buffer is the last
			// one and is written rounded up to 7264, the next multiple of 32. The extra bytes are
			// whatever follows in the buffer, and decrypt removes them using the stored size.
			while (nReadAll <= iFilesize)
			{
				if (glCancelEncryption)
				{
					InputFile.Close();
					OutputFile.Close();
					File.Delete(sOutputFile);
					this.Visible = false;
					return "";
				}
				if (nReadAll == iFilesize)
				{
					nReadAll++;
				}

				Encrypt(abData, (iBlockSize / iPasswordLength), abPassword);

				if (nReadAll == iFilesize + 1)
				{
					if (nBytesRead % iPasswordLength == 0)
					{
						OutputFile.Write(abData, 0, nBytesRead);
					}
					else
					{
						OutputFile.Write(abData, 0, nBytesRead + iPasswordLength - (nBytesRead % iPasswordLength));
					}
				}
				else
				{
					OutputFile.Write(abData, 0, iBlockSize);
					nBytesRead = InputFile.Read(abData, 0, iBlockSize);

					nReadAll += nBytesRead;
					// The bar is moved only when the total is a multiple of 32768, that is after
					// full reads. The final value is set once the loop ends.
					nMod = nReadAll % iBlockSize;
					if (nMod == 0)
					{
						SetProgressValue(nReadAll);
					}

					IncProgressAllValue(nBytesRead);
				}

				Application.DoEvents();
			}

			SetProgressValue(iFilesize);

			InputFile.Close();
			OutputFile.Close();

			FileInfo xInputFileInfo = new FileInfo(sFullname);
			// Copies the source's creation, access and write times onto the encrypted file before
			// the source may be deleted.
			SetAllTimeValues(sOutputFile, xInputFileInfo.CreationTime, xInputFileInfo.LastAccessTime, xInputFileInfo.LastWriteTime);

			// now that output file is ready: transfer file attributes from original to new file
			FileInfo xOutputFileInfo = new FileInfo(sOutputFile);

			try
			{
				xOutputFileInfo.Attributes = xInputFileInfo.Attributes;
				xOutputFileInfo.Refresh();
			}
			catch
			{
				dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get("FileCryptor", "SetAttrFailed"), sFile));
			}


			// Delete original file after encryption, leaving empty directories
			if (visCrypt.Config.DeleteOrgFileAfterCrypt)
			{
				DeleteInputFile(xInputFileInfo, sFullname, sFile);
			}

			this.Visible = false;

			return sOutputFile;
		}
	}
}
