/*
 * Tests two dialogs: a settings form whose chosen values must reach the shared static Config, and
 * a colour picker whose GetColor result depends on whether OK or Cancel closes it. Each test
 * registers its form actions through TestUtil.OnShown before creating the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace visCrypt.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void ThePagesSaveTheirValues()
		{
			// Config is static, so known starting values are set here and restored in the finally
			// block.
			Config.EnableLogging = false;
			Config.ShutdownAfterTime = 2;
			bool yChanged = false;
			TestUtil.OnShown<frmSettings2>(frm =>
			{
				TestUtil.Field<CheckBox>(frm, "chkEnableLogging").Checked = true;
				TestUtil.Field<ComboBox>(frm, "cboLanguage").SelectedIndex = 2;
				TestUtil.Field<ComboBox>(frm, "cboShutdown").SelectedIndex = 3;
				TestUtil.Call(frm, "miOK_Click", frm, EventArgs.Empty);
				TestUtil.Call(frm, "miOK_Click", frm, EventArgs.Empty);
				TestUtil.Call(frm, "miOK_Click", frm, EventArgs.Empty);
			});
			// Exactly one message box is expected while the dialog runs.
			Assert.Equal(1, TestUtil.WithMessageBoxes(() => yChanged = new frmSettings2().ChangeSettings()));
			try
			{
				Assert.True(yChanged);
				Assert.True(Config.EnableLogging);
				Assert.Equal("de", Config.Language);
				Assert.Equal(15, Config.ShutdownAfterTimeMinutes);
			}
			finally
			{
				Config.EnableLogging = false;
				Config.Language = "en";
				Config.ShutdownAfterTime = 2;
			}
		}

		[Fact]
		public void TheColourPickerHandsBackTheTappedSwatchOrNothing()
		{
			TestUtil.OnShown<frmSelectColor>(frm =>
			{
				TestUtil.Call(frm, "Swatch_Click", TestUtil.Field<Panel[]>(frm, "apnlSwatch")[5], EventArgs.Empty);
				TestUtil.Call(frm, "miOK_Click", frm, EventArgs.Empty);
			});
			// Comparing ToArgb values matches red even when the returned Color is not the named
			// Color.Red.
			Assert.Equal(Color.Red.ToArgb(), new frmSelectColor().GetColor(Color.Black).ToArgb());

			TestUtil.OnShown<frmSelectColor>(frm =>
			{
				TestUtil.Call(frm, "Swatch_Click", TestUtil.Field<Panel[]>(frm, "apnlSwatch")[5], EventArgs.Empty);
				TestUtil.Call(frm, "miCancel_Click", frm, EventArgs.Empty);
			});
			// Cancel must give Color.Empty, not the Black passed in.
			Assert.True(new frmSelectColor().GetColor(Color.Black).IsEmpty);
		}
	}
}
