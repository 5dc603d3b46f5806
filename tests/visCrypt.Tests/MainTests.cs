/*
 * Drives the main window as a logged-in user: it crypts selected files and whole folder trees,
 * reopens the list after dialogs and changes the login twice. It also checks the static helpers
 * for size text, shortened folder headers and logging. Dialogs opened modally are handled through
 * TestUtil.OnShown callbacks, which act inside the dialog before it returns. Config switches are
 * static, so each test sets the ones it depends on.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace visCrypt.Tests
{
	public class MainTests
	{
		private static frmMain LoggedInMain(string sDir)
		{
			frmLogin frmLogin = TestUtil.DefinePin("4321");
			frmMain frm = new frmMain();
			// The login form that defined the PIN is put into the window, so the crypt commands
			// use its password.
			TestUtil.SetField(frm, "frmLogin", frmLogin);
			frm.Show();
			TestUtil.Call(frm, "OpenFolder", sDir);
			return frm;
		}

		private static void Select(frmMain frm, string sName)
		{
			foreach (ListViewItem item in TestUtil.Field<ListView>(frm, "lvFiles").Items)
			{
				// Assigns every row, so exactly the named row ends up selected.
				item.Selected = (item.Text == sName);
			}
		}

		[Fact]
		public void EncryptsAndDecryptsTheSelectedFile()
		{
			Config.DeleteOrgFileAfterCrypt = true;
			// The decrypted file is not opened afterwards, which keeps the test free of other
			// programs.
			Config.ExecuteOnDecrypt = false;
			string sDir = TestUtil.NewFolder();
			File.WriteAllText(Path.Combine(sDir, "note.txt"), "my secret note");
			frmMain frm = LoggedInMain(sDir);

			Select(frm, "note.txt");
			TestUtil.Call(frm, "miCrypt_Click", frm, EventArgs.Empty);
			Assert.False(File.Exists(Path.Combine(sDir, "note.txt")));
			Assert.True(File.Exists(Path.Combine(sDir, "note.txt.VCY")));

			Select(frm, "note.txt.VCY");
			// With an encrypted file selected, the crypt command reads "Decrypt".
			Assert.Equal("Decrypt", TestUtil.Field<MenuItem>(frm, "miCrypt").Text);
			TestUtil.Call(frm, "miCrypt_Click", frm, EventArgs.Empty);
			Assert.Equal("my secret note", File.ReadAllText(Path.Combine(sDir, "note.txt")));
		}

		[Fact]
		public void TheListTakesTapsAndKeysAgainAfterADialog()
		{
			string sDir = TestUtil.NewFolder();
			File.WriteAllText(Path.Combine(sDir, "a.txt"), "a");
			frmMain frm = LoggedInMain(sDir);
			frmLogin frmLogin = TestUtil.Field<frmLogin>(frm, "frmLogin");
			frmLogin.Show(); // as at the start: the login form is seen, then hides after the login
			frmLogin.Hide();
			Select(frm, "a.txt");
			// When the info dialog shows, it is cancelled at once, so the modal call below
			// returns.
			TestUtil.OnShown<frmFileinfo2>(dlg => TestUtil.Call(dlg, "miCancel_Click", dlg, EventArgs.Empty));
			TestUtil.Call(frm, "miFileinfo_Click", frm, EventArgs.Empty);
			Assert.True(frm.Enabled);
			// After the dialog the main window is enabled again and the list has the focus back.
			Assert.True(TestUtil.Field<ListView>(frm, "lvFiles").Focused);

			// Change login, twice: each time the login form that the wizard opens takes the entry
			foreach (string sWords in new[] { "first words", "second words" })
			{
				bool yEnabled = false;
				// Inside the wizard the text option is chosen and Next pressed. Any message box is
				// swallowed, and the login form it opens gets the words twice, to define and then
				// verify.
				TestUtil.OnShown<frmWizard>(dlg =>
				{
					TestUtil.Field<CheckBox>(dlg, "chkText").Checked = true;
					TestUtil.WithMessageBoxes(() => TestUtil.Call(dlg, "miNext_Click", dlg, EventArgs.Empty));
					TestUtil.OnShown<frmLogin>(dlgLogin =>
					{
						// Recorded because a disabled login form could not take the entry.
						yEnabled = dlgLogin.Enabled;
						TextBox txt = TestUtil.Field<TextBox>(dlgLogin.myVkPanel, "txtPassword");
						txt.Text = sWords;
						TestUtil.PressOK(dlgLogin);
						txt.Text = sWords;
						TestUtil.PressOK(dlgLogin);
					});
				});
				TestUtil.Call(frm, "miChangeLogin_Click", frm, EventArgs.Empty);
				Assert.True(yEnabled);
				// The wizard's login form is the main window's own, so the new words hold there.
				// The second round proves a repeat works.
				Assert.True(frmLogin.myVkPanel.PasswordOK(sWords));
			}
			frm.Close();
		}

		[Fact]
		public void DirectoryCryptFollowsTheFolderFilter()
		{
			Config.DeleteOrgFileAfterCrypt = true;
			string sDir = TestUtil.NewFolder();
			Directory.CreateDirectory(Path.Combine(sDir, "sub"));
			File.WriteAllText(Path.Combine(sDir, "a.txt"), "a");
			File.WriteAllText(Path.Combine(sDir, "sub", "b.txt"), "b");
			File.WriteAllText(Path.Combine(sDir, "sub", "c.exe"), "c");
			frmMain frm = LoggedInMain(sDir);
			frmLogin frmLogin = TestUtil.Field<frmLogin>(frm, "frmLogin");

			Config.FilterFolderIncludeEnabled = false;
			Config.FilterFolderExcludeEnabled = true;
			// The folder exclusion uses the same upper-case, semicolon-ended list as the view
			// filter. sub\c.exe is skipped while sub\b.txt is crypted.
			Config.FilterFolderExcludeText = "EXE;DLL;";
			try
			{
				// The first flag true encrypts. The call goes down into "sub" as well.
				frm.DirectoryCrypt(sDir, frmLogin.GetCryptPassword(), frm, true, true, true);
			}
			finally
			{
				Config.FilterFolderExcludeEnabled = false;
			}
			Assert.True(File.Exists(Path.Combine(sDir, "a.txt.VCY")));
			Assert.True(File.Exists(Path.Combine(sDir, "sub", "b.txt.VCY")));
			Assert.True(File.Exists(Path.Combine(sDir, "sub", "c.exe")));

			// Decrypting with no exclusion leaves c.exe, which is not encrypted, as it is.
			frm.DirectoryCrypt(sDir, frmLogin.GetCryptPassword(), frm, false, true, true);
			Assert.Equal("b", File.ReadAllText(Path.Combine(sDir, "sub", "b.txt")));
			// a.txt, sub\b.txt and sub\c.exe: no ".VCY" file is left, and the originals were
			// deleted on each crypt.
			Assert.Equal(3, Directory.GetFiles(sDir, "*", SearchOption.AllDirectories).Length);
		}

		[Fact]
		public void SizeTextAndDirHeaderRules()
		{
			Assert.Equal("0B", frmMain.MakeFileSizeString(0));
			Assert.Equal("512B", frmMain.MakeFileSizeString(512));
			// 1536 / 1024 gives exactly 1.5.
			Assert.Equal("1.5KB", frmMain.MakeFileSizeString(1536));
			// 3355443 / 1048576 = 3.19999…, shown as 3.2, so the value is rounded to one decimal,
			// not cut.
			Assert.Equal("3.2MB", frmMain.MakeFileSizeString(3355443));

			Form frm = new Form();
			Font fnt = new Font("Tahoma", 9);
			string sDir = "\\Storage Card\\Documents\\Sub\\Dir";
			Assert.Equal(sDir, frmMain.GetDirHeader(frm, sDir, 1000, fnt));
			string sShort = frmMain.GetDirHeader(frm, sDir, 100, fnt);
			// Too wide for 100 pixels, the leading folders become "...\" and the last folder
			// "\Dir" is kept. The result is measured with the same font.
			Assert.StartsWith("...\\", sShort);
			Assert.EndsWith("\\Dir", sShort);
			Assert.True(frm.CreateGraphics().MeasureString(sShort, fnt).Width <= 100);
		}

		[Fact]
		public void LogsOnlyWhileLoggingIsOn()
		{
			Config.LogFile = Path.Combine(TestUtil.NewFolder(), "visCrypt.log");
			Config.EnableLogging = false;
			// Nothing is written while logging is off, not even an empty file.
			frmMain.AddLogging("not written");
			Assert.False(File.Exists(Config.LogFile));
			Config.EnableLogging = true;
			frmMain.AddLogging("written");
			Config.EnableLogging = false;
			// Logging is switched off again before the check. The line ends in the text after a
			// space.
			Assert.EndsWith(" written", File.ReadAllText(Config.LogFile).TrimEnd());
		}

		[Fact]
		public void PictureChooserListsTheTreeAndHandsBackTheOneTaken()
		{
			string sDir = TestUtil.NewFolder();
			Directory.CreateDirectory(Path.Combine(sDir, "holiday"));
			new Bitmap(40, 20).Save(Path.Combine(sDir, "a.png"), System.Drawing.Imaging.ImageFormat.Png);
			new Bitmap(20, 40).Save(Path.Combine(sDir, "holiday", "b.png"), System.Drawing.Imaging.ImageFormat.Png);
			File.WriteAllText(Path.Combine(sDir, "c.txt"), "no picture");

			frmSelectPicture frm = new frmSelectPicture(sDir);
			Panel pnl = TestUtil.Field<Panel>(frm, "pnlPictures");
			// c.txt is skipped, and the subfolder's picture is listed along with the top one,
			// giving two boxes.
			Assert.Equal(2, pnl.Controls.Count);
			dorlato.PictureSelectBox pic = (dorlato.PictureSelectBox)pnl.Controls[1];
			Assert.Equal("b.png", pic.sFilename);
			// iOrgWidth holds the pixel width of b.png, which is 20 by 40.
			Assert.Equal(20, pic.iOrgWidth);
			TestUtil.Call(frm, "Picture_Click", pic, EventArgs.Empty);
			// Clicking a picture stores its full path as the selection.
			Assert.Equal(pic.sFullname, TestUtil.Field<string>(frm, "gsSelectedFile"));
		}
	}
}
