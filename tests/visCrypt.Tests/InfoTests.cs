/*
 * Runs the file and folder info dialogs against a real temporary folder. The file dialog renames a
 * file and sets its attributes through the main window's list. The folder dialog fills its counts
 * in the background, so the test pumps messages until the text arrives. Private controls and
 * handlers are reached through TestUtil.Field and TestUtil.Call.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace visCrypt.Tests
{
	public class InfoTests
	{
		[Fact]
		public void FileInfoRenamesAndSetsTheAttributes()
		{
			string sDir = TestUtil.NewFolder();
			string sFile = Path.Combine(sDir, "old.txt");
			File.WriteAllText(sFile, "12345");
			frmMain frmMain = new frmMain();
			frmMain.Show();
			TestUtil.Call(frmMain, "OpenFolder", sDir);
			frmFileinfo2 frm = new frmFileinfo2(frmMain, sDir + "\\old.txt", false);
			// The 5-byte file shows its short size and its exact byte count.
			Assert.Equal("5B (5 Byte)", TestUtil.Field<Label>(frm, "lblSizeValue").Text);

			TestUtil.Field<TextBox>(frm, "txtFilename").Text = "new.txt";
			TestUtil.Field<CheckBox>(frm, "chkReadonly").Checked = true;
			// Setting Checked from code does not raise Click, so the click handler is called by
			// hand to register the change.
			TestUtil.Call(frm, "chkBox_Click", frm, EventArgs.Empty);
			// The save asks one question, which is answered "Yes".
			Assert.Equal(1, TestUtil.WithMessageBoxes(() => TestUtil.Call(frm, "miSave_Click", frm, EventArgs.Empty), "Yes"));
			string sNew = Path.Combine(sDir, "new.txt");
			Assert.False(File.Exists(sFile));
			Assert.True((File.GetAttributes(sNew) & FileAttributes.ReadOnly) != 0);
			// Items[0] is the ".." row, so the renamed file is the first real entry.
			Assert.Equal("new.txt", TestUtil.Field<ListView>(frmMain, "lvFiles").Items[1].Text);

			// the dialog, shown again, saves under the new name
			Assert.Equal(1, TestUtil.WithMessageBoxes(() => TestUtil.Call(frm, "miSave_Click", frm, EventArgs.Empty), "Yes"));
			// a name the folder holds already is refused with a message, and both files stay
			File.WriteAllText(Path.Combine(sDir, "other.txt"), "x");
			TestUtil.Field<TextBox>(frm, "txtFilename").Text = "other.txt";
			// Two boxes: the save question and the refusal of the taken name.
			Assert.Equal(2, TestUtil.WithMessageBoxes(() => TestUtil.Call(frm, "miSave_Click", frm, EventArgs.Empty), "Yes"));
			Assert.True(File.Exists(sNew));
			Assert.Equal("x", File.ReadAllText(Path.Combine(sDir, "other.txt")));
			// File.Delete throws on a read-only file, so the attribute is taken off again.
			File.SetAttributes(sNew, FileAttributes.Normal);
			frmMain.Close();
		}

		[Fact]
		public void FolderInfoCountsSizeFilesFoldersAndState()
		{
			string sDir = TestUtil.NewFolder();
			Directory.CreateDirectory(Path.Combine(sDir, "sub"));
			File.WriteAllText(Path.Combine(sDir, "a.txt"), "1234");
			File.WriteAllText(Path.Combine(sDir, "sub", "b.txt.VCY"), "123456");
			frmFolderinfo frm = new frmFolderinfo(new frmMain(), sDir, false);
			Label lblContent = TestUtil.Field<Label>(frm, "lblContentValue");
			DateTime dtEnd = DateTime.Now.AddSeconds(10);
			// Waits for up to 10 seconds, calling DoEvents so the dialog's background count can
			// post its text.
			while (!lblContent.Text.StartsWith("2 ") && DateTime.Now < dtEnd)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.StartsWith("2 files, 1 folders", lblContent.Text);
			// 4 + 6 bytes from both levels give 10. The subfolder's file is counted too, giving 2
			// files.
			Assert.Equal("10B (10 Byte)", TestUtil.Field<Label>(frm, "lblSizeValue").Text);
			Assert.Equal(1, TestUtil.Field<ListView>(frm, "lvTemp").Items[0].ImageIndex);
		}
	}
}
