/*
 * Exercises the main window's file list through its private members. Config is static, so every
 * test first applies DefaultListSettings, and the list tests restore those settings in a finally
 * block. MainWindow sets a login form before Show, applies the list settings and opens the folder.
 * Rows rebuilds the list with FillList after each Config change and returns the row texts in
 * display order. Folder history, favourites and the idle shutdown are read back from Config after
 * the window acts.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace visCrypt.Tests
{
	public class ListTests
	{
		/// <summary>
		/// A known baseline: no filters, both encrypted and plain files shown, system files hidden,
		/// folders shown and a row limit of 500.
		/// </summary>
		private static void DefaultListSettings()
		{
			Config.FilterListViewIncludeEnabled = false;
			Config.FilterListViewExcludeEnabled = false;
			Config.ShowEncryptedFiles = true;
			Config.ShowDecryptedFiles = true;
			Config.ShowSystemFiles = false;
			Config.ShowFolderStructure = true;
			Config.MaxListItemCount = 500;
			Config.DateColumnVisible = true;
			Config.SizeColumnVisible = true;
		}

		private static frmMain MainWindow(string sDir)
		{
			frmMain frm = new frmMain();
			// The main window needs its frmLogin field before Show. DefinePin supplies one with a
			// defined PIN.
			TestUtil.SetField(frm, "frmLogin", TestUtil.DefinePin("9999"));
			frm.Show();
			TestUtil.Call(frm, "ApplyListSettings");
			TestUtil.Call(frm, "OpenFolder", sDir);
			return frm;
		}

		private static string[] Rows(frmMain frm)
		{
			// Changing Config does not refresh the list, so FillList is called before each read.
			TestUtil.Call(frm, "FillList");
			return TestUtil.Field<ListView>(frm, "lvFiles").Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
		}

		[Fact]
		public void ListingFollowsFiltersShowValuesAndRowLimit()
		{
			DefaultListSettings();
			string sDir = TestUtil.NewFolder();
			Directory.CreateDirectory(Path.Combine(sDir, "sub"));
			foreach (string sName in new string[] { "a.txt", "b.txt.VCY", "c.exe", ".hidden" })
				File.WriteAllText(Path.Combine(sDir, sName), sName);
			frmMain frm = MainWindow(sDir);
			try
			{
				// ".." comes first, then folders, then files by name. ".hidden" is left out while
				// ShowSystemFiles is false.
				Assert.Equal(new string[] { "..", "sub", "a.txt", "b.txt.VCY", "c.exe" }, Rows(frm));

				Config.FilterListViewIncludeEnabled = true;
				// Extensions are listed upper case, each ending in a semicolon. "b.txt.VCY" passes
				// by its last extension, and ".." and "sub" are never filtered out.
				Config.FilterListViewIncludeText = "TXT;VCY;";
				Assert.Equal(new string[] { "..", "sub", "a.txt", "b.txt.VCY" }, Rows(frm));
				Config.FilterListViewIncludeEnabled = false;
				Config.FilterListViewExcludeEnabled = true;
				Config.FilterListViewExcludeText = "EXE;";
				Assert.Equal(new string[] { "..", "sub", "a.txt", "b.txt.VCY" }, Rows(frm));
				Config.FilterListViewExcludeEnabled = false;

				Config.ShowEncryptedFiles = false;
				Assert.Equal(new string[] { "..", "sub", "a.txt", "c.exe" }, Rows(frm));
				Config.ShowEncryptedFiles = true;
				Config.ShowDecryptedFiles = false;
				// Hiding plain files removes every name without ".VCY", c.exe included.
				Assert.Equal(new string[] { "..", "sub", "b.txt.VCY" }, Rows(frm));
				Config.ShowDecryptedFiles = true;
				Config.ShowSystemFiles = true;
				Assert.Contains(".hidden", Rows(frm));
				Config.ShowSystemFiles = false;
				Config.ShowFolderStructure = false;
				// Without folder structure "sub" goes, but ".." stays.
				Assert.Equal(new string[] { "..", "a.txt", "b.txt.VCY", "c.exe" }, Rows(frm));
				Config.ShowFolderStructure = true;
				Config.MaxListItemCount = 3;
				// The limit counts the ".." row, so 3 means ".." plus two entries.
				Assert.Equal(3, Rows(frm).Length);
			}
			finally
			{
				DefaultListSettings();
				frm.Close();
			}
		}

		[Fact]
		public void HeaderTapsSortAndReverse()
		{
			DefaultListSettings();
			string sDir = TestUtil.NewFolder();
			File.WriteAllText(Path.Combine(sDir, "a.txt"), "12345");
			File.WriteAllText(Path.Combine(sDir, "b.txt"), "1");
			File.WriteAllText(Path.Combine(sDir, "c.txt"), "123");
			File.SetLastWriteTime(Path.Combine(sDir, "a.txt"), new DateTime(2020, 1, 1));
			File.SetLastWriteTime(Path.Combine(sDir, "b.txt"), new DateTime(2022, 1, 1));
			File.SetLastWriteTime(Path.Combine(sDir, "c.txt"), new DateTime(2021, 1, 1));
			frmMain frm = MainWindow(sDir);
			ListView lv = TestUtil.Field<ListView>(frm, "lvFiles");
			// Skips the ".." row, which stays on top whatever the order.
			Func<string[]> Order = () => lv.Items.Cast<ListViewItem>().Skip(1).Select(item => item.Text).ToArray();
			try
			{
				// The sizes are 5, 1 and 3 bytes and the dates fall in 2020, 2022 and 2021. This
				// makes each column's order differ from the name order and from the others.
				Assert.Equal(new string[] { "a.txt", "b.txt", "c.txt" }, Order());
				TestUtil.Call(frm, "lvFiles_ColumnClick", lv, new ColumnClickEventArgs(0));
				// Tapping the column already sorted by, the name, reverses it.
				Assert.Equal(new string[] { "c.txt", "b.txt", "a.txt" }, Order());
				TestUtil.Call(frm, "lvFiles_ColumnClick", lv, new ColumnClickEventArgs(1));
				// Column 1 orders a, c, b and column 2 orders b, c, a. A second tap on column 2
				// reverses that to a, c, b.
				Assert.Equal(new string[] { "a.txt", "c.txt", "b.txt" }, Order());
				TestUtil.Call(frm, "lvFiles_ColumnClick", lv, new ColumnClickEventArgs(2));
				Assert.Equal(new string[] { "b.txt", "c.txt", "a.txt" }, Order());
				TestUtil.Call(frm, "lvFiles_ColumnClick", lv, new ColumnClickEventArgs(2));
				Assert.Equal(new string[] { "a.txt", "c.txt", "b.txt" }, Order());
				Assert.Equal("..", lv.Items[0].Text);
			}
			finally
			{
				frm.Close();
			}
		}

		[Fact]
		public void FavoritesAndLastFoldersAreStoredAndReadBack()
		{
			DefaultListSettings();
			string sFirst = TestUtil.NewFolder();
			string sSecond = TestUtil.NewFolder();
			frmMain frm = MainWindow(sFirst);
			TestUtil.Call(frm, "OpenFolder", sSecond);
			TestUtil.Call(frm, "miAddFavorite_Click", frm, EventArgs.Empty);
			TestUtil.Call(frm, "OpenFolder", sFirst);
			// The window stores its history and favourites by the time it closes, so Config can be
			// read afterwards.
			frm.Close();

			// The most recent folder comes first in the history, the one before it second.
			Assert.Equal(sFirst, Config.LastViewedDir.get(0));
			Assert.Equal(sSecond, Config.LastViewedDir.get(1));
			Assert.Equal(sSecond, Config.Favorites.get(0));

			Config.ShowFavorites = true;
			frmMain frmNext = MainWindow(sFirst);
			MenuItem miFavorites = TestUtil.Field<MenuItem>(frmNext, "miFavorites");
			// The favourite is the third menu entry. After its removal two entries remain, so the
			// first two are fixed items.
			Assert.Equal(sSecond, miFavorites.MenuItems[2].Text);
			miFavorites.MenuItems[2].PerformClick();
			Assert.Equal(sSecond, TestUtil.Field<string>(frmNext, "gsCurrentDir"));
			TestUtil.Call(frmNext, "miRemoveFavorite_Click", frmNext, EventArgs.Empty);
			// Removing the current favourite clears its slot to "" and drops its menu entry.
			Assert.Equal("", Config.Favorites.get(0));
			Assert.Equal(2, miFavorites.MenuItems.Count);
			Config.ShowFavorites = false;
			frmNext.Close();
		}

		[Fact]
		public void QuitsAfterTheIdleTime()
		{
			DefaultListSettings();
			string sDir = TestUtil.NewFolder();
			frmMain frm = MainWindow(sDir);
			try
			{
				// A limit of 0 never quits, even after 90 minutes without activation.
				Config.ShutdownAfterTime = 0;
				Config.LastProgramActivation = DateTime.Now.AddMinutes(-90);
				TestUtil.Call(frm, "tmrShutdown_Tick", frm, EventArgs.Empty);
				Assert.True(frm.Visible);

				Config.ShutdownAfterTime = 1;
				Config.LastProgramActivation = DateTime.Now;
				TestUtil.Call(frm, "tmrShutdown_Tick", frm, EventArgs.Empty);
				Assert.True(frm.Visible);

				// With a limit of 1, an activation two minutes back is past it. The window hides
				// and stores the open folder as LastWorkingFolder.
				Config.LastProgramActivation = DateTime.Now.AddMinutes(-2);
				TestUtil.Call(frm, "tmrShutdown_Tick", frm, EventArgs.Empty);
				Assert.False(frm.Visible);
				Assert.Equal(sDir, Config.LastWorkingFolder);
			}
			finally
			{
				// ShutdownAfterTime is set to 2 whatever happens, so later tests do not inherit 0
				// or 1.
				Config.ShutdownAfterTime = 2;
			}
		}
	}
}
