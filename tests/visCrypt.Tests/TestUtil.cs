using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using dorlato;
using visCrypt;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace visCrypt.Tests
{
	/// <summary>
	/// Reaches the handlers of the forms as a user's taps do, and closes the message boxes they
	/// show.
	/// </summary>
	public static class TestUtil
	{
		private const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		static TestUtil()
		{
			dorlatoLocalization.LoadTextResources(new Config(), "en");
			EnterByTrial();
		}

		/// <summary>
		/// The tests begin behind the program's licence check, passed as a user passes it: with the
		/// registration form's trial button.
		/// </summary>
		private static void EnterByTrial()
		{
			OnShown<dorlatoRegForm>(frm => Call(frm, "miOK_Click", frm, EventArgs.Empty));
			bool yIn = (bool)Call(new frmMain(), "CheckLicense");
			if (!yIn) throw new InvalidOperationException("the trial did not let the tests in");
		}

		/// <summary>
		/// Runs the action on the dialog of type T as soon as it shows.
		/// </summary>
		public static void OnShown<T>(Action<T> action) where T : Form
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
		}

		public static object Call(object obj, string sMethod, params object[] args)
		{
			return obj.GetType().GetMethod(sMethod, ANY).Invoke(obj, args);
		}

		public static T Field<T>(object obj, string sField)
		{
			return (T)obj.GetType().GetField(sField, ANY).GetValue(obj);
		}

		public static void SetField(object obj, string sField, object value)
		{
			obj.GetType().GetField(sField, ANY).SetValue(obj, value);
		}

		public static string NewFolder()
		{
			string sDir = Path.Combine(Path.GetTempPath(), "vc" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(sDir);
			return sDir;
		}

		/// <summary>
		/// The text of the last message box that WithMessageBoxes closed.
		/// </summary>
		public static string LastMessageText;

		/// <summary>
		/// Runs the action and closes every message box it shows, with the button of that text when
		/// one is named; returns how many there were.
		/// </summary>
		public static int WithMessageBoxes(Action action, string sButton = null)
		{
			int nClosed = 0;
			Timer xTimer = new Timer();
			xTimer.Interval = 100;
			xTimer.Tick += delegate
			{
				foreach (Form frm in Application.OpenForms)
				{
					if (frm.GetType().FullName.Contains("MessageBox"))
					{
						nClosed++;
						LastMessageText = Field<string>(frm, "msgbox_text");
						Button btn = frm.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == sButton);
						if (btn != null) btn.PerformClick(); else frm.Close();
						return;
					}
				}
			};
			xTimer.Start();
			try
			{
				action();
			}
			finally
			{
				xTimer.Stop();
			}
			return nClosed;
		}

		public static void Tap(Control ctl, int x, int y)
		{
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
			Call(ctl, "OnMouseDown", e);
			Call(ctl, "OnMouseUp", e);
		}

		public static void EnterPin(vkPanel pnl, string sPin)
		{
			GfxButtonTextCaption[] abtn = Field<GfxButtonTextCaption[]>(pnl, "abtnPinPad");
			foreach (char c in sPin)
			{
				GfxButtonTextCaption btn = abtn[c == '0' ? 10 : c - '1'];
				Tap(pnl, btn.Left + btn.Width / 2, btn.Top + btn.Height / 2);
			}
		}

		public static void PressOK(frmLogin frm)
		{
			WithMessageBoxes(() => Call(frm, "miOK_Click", frm, EventArgs.Empty));
		}

		/// <summary>
		/// A login form whose PIN was defined (entered twice) in a settings file of its own.
		/// </summary>
		public static frmLogin DefinePin(string sPin)
		{
			Config.ConfFile = Path.Combine(NewFolder(), "visCrypt.conf");
			frmLogin frm = new frmLogin(null);
			frm.myVkPanel.PWDMode = vkBase.tPWDMode.pmPIN;
			frm.myVkPanel.InitPanel();
			EnterPin(frm.myVkPanel, sPin);
			PressOK(frm);
			EnterPin(frm.myVkPanel, sPin);
			PressOK(frm);
			return frm;
		}
	}
}
