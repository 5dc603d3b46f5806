using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace visCrypt.Tests
{
	public class SettingsTests
	{
		/// <summary>
		/// Runs the action on the dialog of type T as soon as it shows.
		/// </summary>
		private static Timer OnShown<T>(Action<T> action) where T : Form
		{
			Timer xTimer = new Timer();
			xTimer.Interval = 100;
			xTimer.Tick += delegate
			{
				foreach (Form frm in Application.OpenForms)
				{
					if (frm is T && frm.Visible)
					{
						xTimer.Stop();
						action((T)frm);
						return;
					}
				}
			};
			xTimer.Start();
			return xTimer;
		}

		[Fact]
		public void ThePagesSaveTheirValues()
		{
			Config.EnableLogging = false;
			Config.ShutdownAfterTime = 2;
			bool yChanged = false;
			OnShown<frmSettings2>(frm =>
			{
				TestUtil.Field<CheckBox>(frm, "chkEnableLogging").Checked = true;
				TestUtil.Field<ComboBox>(frm, "cboLanguage").SelectedIndex = 2;
				TestUtil.Field<ComboBox>(frm, "cboShutdown").SelectedIndex = 3;
				TestUtil.Call(frm, "miOK_Click", frm, EventArgs.Empty);
				TestUtil.Call(frm, "miOK_Click", frm, EventArgs.Empty);
				TestUtil.Call(frm, "miOK_Click", frm, EventArgs.Empty);
			});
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
			OnShown<frmSelectColor>(frm =>
			{
				TestUtil.Call(frm, "Swatch_Click", TestUtil.Field<Panel[]>(frm, "apnlSwatch")[5], EventArgs.Empty);
				TestUtil.Call(frm, "miOK_Click", frm, EventArgs.Empty);
			});
			Assert.Equal(Color.Red.ToArgb(), new frmSelectColor().GetColor(Color.Black).ToArgb());

			OnShown<frmSelectColor>(frm =>
			{
				TestUtil.Call(frm, "Swatch_Click", TestUtil.Field<Panel[]>(frm, "apnlSwatch")[5], EventArgs.Empty);
				TestUtil.Call(frm, "miCancel_Click", frm, EventArgs.Empty);
			});
			Assert.True(new frmSelectColor().GetColor(Color.Black).IsEmpty);
		}
	}
}
