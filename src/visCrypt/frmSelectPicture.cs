/*
 * Lets the user choose a picture file. SelectPicture either shows an OpenFileDialog or builds this
 * form over My Documents, and then reads gsSelectedFile after ShowDialog. The constructor scans
 * the whole folder tree before the form appears, decodes each match and adds a thumbnail to a
 * scrolling three-column grid. A tap records the full path and closes the form; Cancel closes it
 * with the path left at "".
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using dorlato;

namespace visCrypt
{
	/// <summary>
	/// Picture chooser of the login panel: the pictures of a folder and its subfolders as
	/// thumbnails; tapping one takes it. With Config.UseOldPictureDialog an OpenFileDialog is used
	/// instead.
	/// </summary>
	public class frmSelectPicture : System.Windows.Forms.Form
	{
		/// <summary>
		/// The same patterns serve as search masks in CollectPictures and, joined with ";", as the
		/// dialog filter.
		/// </summary>
		private static readonly string[] asPictureTypes = { "*.jpg", "*.jpeg", "*.png", "*.bmp", "*.gif" };

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem miCancel;
		private System.Windows.Forms.Panel pnlTop;
		private System.Windows.Forms.Panel pnlTitle;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Panel pnlPictures;
		/// <summary>
		/// Stays "" unless a thumbnail is tapped, which is what SelectPicture returns on cancel.
		/// </summary>
		private string gsSelectedFile = "";

		public frmSelectPicture(string sFolder)
		{
			InitializeComponent();
			dorlatoUtil.ResizeFormToHiRes(this);
			dorlatoLocalization.LocalizeObject(this);
			// Scanning and decoding happen here, before the form is shown, so the wait cursor
			// covers the whole load.
			Cursor.Current = Cursors.WaitCursor;
			FillPictures(sFolder);
			Cursor.Current = Cursors.Default;
		}

		#region Vom Windows Form-Designer generierter Code
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miCancel = new System.Windows.Forms.MenuItem();
			this.pnlTop = new System.Windows.Forms.Panel();
			this.lblTitle = new System.Windows.Forms.Label();
			this.pnlTitle = new System.Windows.Forms.Panel();
			this.pnlPictures = new System.Windows.Forms.Panel();
			this.pnlTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.miCancel);
			// 
			// miCancel
			// 
			this.miCancel.Text = "Abbrechen";
			this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
			// 
			// pnlTop
			// 
			this.pnlTop.BackColor = System.Drawing.Color.White;
			this.pnlTop.Controls.Add(this.lblTitle);
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(240, 24);
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblTitle.ForeColor = System.Drawing.Color.Navy;
			this.lblTitle.Location = new System.Drawing.Point(8, 4);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(224, 20);
			this.lblTitle.Text = "Bild auswählen";
			// 
			// pnlTitle
			// 
			this.pnlTitle.BackColor = System.Drawing.Color.Black;
			this.pnlTitle.Location = new System.Drawing.Point(0, 24);
			this.pnlTitle.Name = "pnlTitle";
			this.pnlTitle.Size = new System.Drawing.Size(240, 1);
			// 
			// pnlPictures
			// 
			this.pnlPictures.AutoScroll = true;
			this.pnlPictures.Location = new System.Drawing.Point(0, 25);
			this.pnlPictures.Name = "pnlPictures";
			this.pnlPictures.Size = new System.Drawing.Size(240, 243);
			// 
			// frmSelectPicture
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.pnlPictures);
			this.Controls.Add(this.pnlTitle);
			this.Controls.Add(this.pnlTop);
			this.Menu = this.mainMenu1;
			this.Name = "frmSelectPicture";
			this.Text = "visCrypt - Bild";
			this.pnlTop.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The picture the user takes from My Documents, or "" when none was taken.
		/// </summary>
		public static string SelectPicture()
		{
			if (Config.UseOldPictureDialog)
			{
				OpenFileDialog dlg = new OpenFileDialog();
				// The filter takes the form "description|patterns", for example
				// "Pictures|*.jpg;*.jpeg;*.png;*.bmp;*.gif".
				dlg.Filter = dorlatoLocalization.Get("frmSelectPicture", "Filter") + "|" + string.Join(";", asPictureTypes);
				dlg.InitialDirectory = dorlatoUtil.MyDocumentsDirectory;
				return (dlg.ShowDialog() == DialogResult.OK) ? dlg.FileName : "";
			}
			frmSelectPicture frm = new frmSelectPicture(dorlatoUtil.MyDocumentsDirectory);
			frm.ShowDialog();
			return frm.gsSelectedFile;
		}

		/// <summary>
		/// One thumbnail for each picture of the folder tree, its picture kept in proportion.
		/// </summary>
		private void FillPictures(string sFolder)
		{
			ArrayList lstFiles = new ArrayList();
			// The list holds the top folder's files pattern by pattern, then those of each
			// subfolder in turn, depth first.
			CollectPictures(new DirectoryInfo(sFolder), lstFiles);

			// With factor 1 each cell is 70 wide with an 8 gap, so i = 4 lands in column 1 and row
			// 1 at x = y = 8 + 78 = 86.
			int nSize = 70 * dorlatoUtil.HiResFactor;
			int nGap = 8 * dorlatoUtil.HiResFactor;
			Rectangle xFrame = new Rectangle(0, 0, nSize, nSize);
			for (int i = 0; i < lstFiles.Count; i++)
			{
				FileInfo f = (FileInfo)lstFiles[i];
				PictureSelectBox pic = new PictureSelectBox();
				// Positions use the file's index, so a file that cannot be read leaves its cell
				// empty.
				pic.Bounds = new Rectangle(nGap + (i % 3) * (nSize + nGap), nGap + (i / 3) * (nSize + nGap), nSize, nSize);
				pic.sFullname = f.FullName;
				pic.sFilename = f.Name;
				pic.iNumber = i;
				try
				{
					// The file is closed once the thumbnail is drawn; the thumbnail is a separate
					// bitmap and outlives img.
					using (FileStream xStream = new FileStream(f.FullName, FileMode.Open, FileAccess.Read))
					using (Bitmap img = new Bitmap(xStream))
					{
						pic.iOrgWidth = img.Width;
						pic.iOrgHeight = img.Height;
						Bitmap imgThumb = new Bitmap(nSize, nSize);
						Graphics gfx = Graphics.FromImage(imgThumb);
						// The unused margins of a proportioned picture take the form's background
						// colour.
						gfx.Clear(BackColor);
						// The whole source picture is drawn into the target rectangle that
						// visCryptUtil.GetDestRect returns for the square frame and the picture's
						// size.
						gfx.DrawImage(img, visCryptUtil.GetDestRect(xFrame, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
						gfx.Dispose();
						pic.Image = imgThumb;
					}
				}
				catch
				{
					// not a picture that can be read
					continue;
				}
				// Reached only for pictures that were read, so a file that fails is never parented
				// and stays hidden.
				pic.Click += new EventHandler(Picture_Click);
				pic.Parent = pnlPictures;
			}
		}

		/// <summary>
		/// Recursive; an exception in one folder drops that folder's remaining patterns and
		/// subfolders but keeps the files already added.
		/// </summary>
		private static void CollectPictures(DirectoryInfo di, ArrayList lstFiles)
		{
			try
			{
				foreach (string sType in asPictureTypes)
				{
					lstFiles.AddRange(di.GetFiles(sType));
				}
				foreach (DirectoryInfo d in di.GetDirectories())
				{
					CollectPictures(d, lstFiles);
				}
			}
			catch
			{
				// folder that cannot be read
			}
		}

		private void Picture_Click(object sender, EventArgs e)
		{
			// Close ends ShowDialog, and SelectPicture then returns this full path.
			gsSelectedFile = ((PictureSelectBox)sender).sFullname;
			Close();
		}

		private void miCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
