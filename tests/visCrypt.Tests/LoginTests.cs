/*
 * Walks the login form through defining, verifying and entering PINs, passwords and picture taps,
 * each against its own settings file. A new frmLogin with RefreshVkData stands in for a restart
 * that reads the stored settings back. The crypt password and identifier come from those stored
 * settings, so they must stay the same across restarts, login changes and reading from the backup.
 */
using System;
using System.Drawing;
using System.IO;
using dorlato;
using Xunit;

namespace visCrypt.Tests
{
	public class LoginTests
	{
		[Fact]
		public void PinIsDefinedVerifiedAndLogsIn()
		{
			frmLogin frm = TestUtil.DefinePin("1234");
			Assert.True(File.Exists(Config.ConfFile));
			Assert.Equal(vkBase.tVKMode.vkmLogin, frm.vkMode);
			Assert.True(frm.myVkPanel.PasswordOK("1234"));
			// 32 characters, the length FileCryptor takes as its key.
			Assert.Equal(32, frm.GetCryptPassword().Length);

			// after a restart the wrong PIN is refused, the right one logs in
			frmLogin frmNext = new frmLogin(null);
			frmNext.RefreshVkData();
			frmNext.myVkPanel.InitPanel();
			// "1243" swaps two digits of the defined PIN.
			TestUtil.EnterPin(frmNext.myVkPanel, "1243");
			TestUtil.PressOK(frmNext);
			Assert.Equal("", frmNext.GetLoginPassword());
			// After the refusal giWait is set to 2000 and the login password stays empty.
			Assert.Equal(2000, frmNext.giWait);
			TestUtil.EnterPin(frmNext.myVkPanel, "1234");
			TestUtil.PressOK(frmNext);
			Assert.True(frmNext.myVkPanel.PasswordOK(frmNext.GetLoginPassword()));
			Assert.Equal(frm.GetCryptPassword(), frmNext.GetCryptPassword());
		}

		[Fact]
		public void ADifferentRepeatStartsTheDefinitionAgain()
		{
			// A fresh folder holds no settings file, so the form starts in define mode.
			Config.ConfFile = Path.Combine(TestUtil.NewFolder(), "visCrypt.conf");
			frmLogin frm = new frmLogin(null);
			frm.myVkPanel.PWDMode = vkBase.tPWDMode.pmPIN;
			frm.myVkPanel.InitPanel();
			TestUtil.EnterPin(frm.myVkPanel, "11");
			TestUtil.PressOK(frm);
			// The first entry moves to verify. The differing repeat "12" returns to define and
			// writes no settings file.
			Assert.Equal(vkBase.tVKMode.vkmVerify, frm.vkMode);
			TestUtil.EnterPin(frm.myVkPanel, "12");
			TestUtil.PressOK(frm);
			Assert.Equal(vkBase.tVKMode.vkmDefine, frm.vkMode);
			Assert.False(File.Exists(Config.ConfFile));
		}

		[Fact]
		public void PictureTapsWithinTheCellPass()
		{
			Config.ConfFile = Path.Combine(TestUtil.NewFolder(), "visCrypt.conf");
			frmLogin frm = new frmLogin(null);
			vkPanel pnl = frm.myVkPanel;
			TestUtil.SetField(pnl, "imgVisDoor", new Bitmap(240, 240));
			vkBase.tVisKeyInfo xInfo = pnl.GetVisKeyInfo();
			xInfo.nCellSize = 40;
			// A 240 by 240 picture with 40-pixel cells. Image and rectangle sizes are both set to
			// 240.
			xInfo.nImageWidth = xInfo.nImageHeight = xInfo.nRectangleWidth = xInfo.nRectangleHeight = 240;
			pnl.SetVisKeyInfo(xInfo);
			pnl.InitPanel();
			Point[] axTaps = { new Point(45, 45), new Point(130, 70), new Point(200, 190) };
			for (int n = 0; n < 2; n++)
			{
				// The same three taps are entered twice, once to define and once to verify, which
				// ends in login mode.
				foreach (Point pt in axTaps) TestUtil.Tap(pnl, pt.X, pt.Y);
				TestUtil.PressOK(frm);
			}
			Assert.Equal(vkBase.tVKMode.vkmLogin, frm.vkMode);

			frmLogin frmNext = new frmLogin(null);
			frmNext.RefreshVkData();
			// Each tap is moved by 15 pixels, less than the 40-pixel cell, and still matches.
			foreach (Point pt in axTaps) TestUtil.Tap(frmNext.myVkPanel, pt.X + 15, pt.Y - 15);
			frmNext.myVkPanel.Process();
			Assert.True(frmNext.myVkPanel.PasswordOK(frmNext.GetLoginPassword()));

			frmNext.myVkPanel.ResetVkBase();
			// A shift of a whole cell, 40 pixels to the right, no longer matches.
			foreach (Point pt in axTaps) TestUtil.Tap(frmNext.myVkPanel, pt.X + 40, pt.Y);
			frmNext.myVkPanel.Process();
			Assert.False(frmNext.myVkPanel.PasswordOK(frmNext.GetLoginPassword()));
		}

		[Fact]
		public void CenterTakesTheMiddleOfAWidePictureInTheScreenProportions()
		{
			Config.ConfFile = Path.Combine(TestUtil.NewFolder(), "visCrypt.conf");
			frmLogin frmLogin = new frmLogin(null);
			TestUtil.SetField(frmLogin.myVkPanel, "imgVisDoor", new Bitmap(1000, 100));
			frmWizard frm = new frmWizard(frmLogin);
			System.Windows.Forms.CheckBox chkCenter = TestUtil.Field<System.Windows.Forms.CheckBox>(frm, "chkPictureCenter");
			chkCenter.Checked = true;
			TestUtil.Call(frm, "Picture_ScaleChanged", chkCenter, EventArgs.Empty);
			vkBase.tVisKeyInfo xInfo = TestUtil.Field<vkBase.tVisKeyInfo>(frm, "xVkInfo");
			Assert.Equal(100, xInfo.nImageHeight);
			// Centring keeps the full picture height of 100 and takes a width in the screen
			// rectangle's proportions. For a 240 by 320 rectangle that is 240 * 100 / 320 = 75.
			Assert.Equal(xInfo.nRectangleWidth * 100 / xInfo.nRectangleHeight, xInfo.nImageWidth);
			// The crop is centred: for a width of 75, x is 462 and 2 * 462 + 75 = 999. The range
			// allows for that rounding.
			Assert.InRange(2 * xInfo.nImageX + xInfo.nImageWidth, 999, 1001);
		}

		[Fact]
		public void SettingsFileIsReadBackAndFromTheBackup()
		{
			frmLogin frm = TestUtil.DefinePin("2468");
			string sBackup = Path.Combine(Path.GetDirectoryName(Config.ConfFile), Config.BackupFoldername, "visCrypt.conf");
			Assert.True(File.Exists(sBackup));

			// Three bytes spoil the settings file. The next login still gets the PIN mode, PIN and
			// identifier from the backup copy that DefinePin left.
			File.WriteAllBytes(Config.ConfFile, new byte[] { 1, 2, 3 });
			frmLogin frmNext = new frmLogin(null);
			frmNext.RefreshVkData();
			Assert.Equal(vkBase.tPWDMode.pmPIN, frmNext.myVkPanel.PWDMode);
			Assert.True(frmNext.myVkPanel.PasswordOK("2468"));
			Assert.Equal(frm.GetCryptIdentifier(), frmNext.GetCryptIdentifier());
		}

		[Fact]
		public void ChangeOfLoginKeepsCryptPasswordAndIdentifier()
		{
			frmLogin frm = TestUtil.DefinePin("1111");
			string sCrypt = frm.GetCryptPassword();
			int nIdentifier = frm.GetCryptIdentifier();

			// The login switches from the PIN to a text password, entered twice to define and
			// verify. The old PIN then fails, while the crypt password and identifier stay the
			// same.
			frm.vkMode = vkBase.tVKMode.vkmDefine;
			frm.myVkPanel.PWDMode = vkBase.tPWDMode.pmAlpha;
			frm.myVkPanel.InitPanel();
			System.Windows.Forms.TextBox txt = TestUtil.Field<System.Windows.Forms.TextBox>(frm.myVkPanel, "txtPassword");
			txt.Text = "new words";
			TestUtil.PressOK(frm);
			txt.Text = "new words";
			TestUtil.PressOK(frm);

			Assert.False(frm.myVkPanel.PasswordOK("1111"));
			Assert.True(frm.myVkPanel.PasswordOK("new words"));
			Assert.Equal(sCrypt, frm.GetCryptPassword());
			Assert.Equal(nIdentifier, frm.GetCryptIdentifier());
		}
	}
}
