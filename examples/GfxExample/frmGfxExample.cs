/*
 * Builds a small host window and, once in the constructor, a drawn dialog whose label, image
 * button and progress bar are registered with AddGfxControl. btnOpen_Click blocks in ShowModal,
 * and btnStep_Click changes the shared pbProgress while that call runs. After the dialog closes,
 * the host prints the bar's value. The dialog is never rebuilt, so the bar keeps its value from
 * one opening to the next.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using dorlato;

namespace GfxExample
{
	/// <summary>
	/// Example of the library's drawn controls: a plain form opens a GfxForm modally, with a
	/// GfxLabel, a GfxButtonImageCaption that advances a GfxProgressBar, and the close button that
	/// ends ShowModal.
	/// </summary>
	public class frmGfxExample : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.Label lblResult;
		private GfxForm frmDialog;
		private GfxLabel lblInfo;
		private GfxButtonImageCaption btnStep;
		private GfxProgressBar pbProgress;

		public frmGfxExample()
		{
			InitializeComponent();
			// Loads the English text resources before LocalizeObject and the Get calls below look
			// texts up.
			dorlatoLocalization.LoadTextResources(new visCrypt.Config(), "en");
			dorlatoLocalization.LocalizeObject(this);

			// With SetColorKey(Magenta, Magenta), pixels of exactly that colour are drawn
			// transparent wherever attrImage is used.
			ImageAttributes attrImage = new ImageAttributes();
			attrImage.SetColorKey(Color.Magenta, Color.Magenta);
			// CreateImage supplies solid-colour bitmaps, so the dialog needs no image files.
			frmDialog = new GfxForm(CreateImage(200, 20, Color.SteelBlue), CreateImage(14, 14, Color.IndianRed), CreateImage(14, 14, Color.DarkRed),
				Color.Magenta, attrImage, true);
			frmDialog.Text = dorlatoLocalization.Get(this, "DialogCaption");
			frmDialog.CaptionColor = Color.White;
			frmDialog.BackColor = Color.WhiteSmoke;
			frmDialog.Bounds = new Rectangle(20, 40, 200, 160);
			// Hidden until ShowModal; as a child of this form it sits at (20, 40), just below
			// btnOpen, which ends at y 32.
			frmDialog.Visible = false;
			frmDialog.Parent = this;

			lblInfo = new GfxLabel(dorlatoLocalization.Get(this, "lblInfo"), Font, Color.Black, Color.WhiteSmoke, true, 10, 30, 180, 20);
			frmDialog.AddGfxControl(lblInfo);

			pbProgress = new GfxProgressBar(Color.SeaGreen, Color.White, Color.Black, 10, 110, 180, 16);
			// A maximum of 100 with steps of 10 means ten clicks fill the bar.
			pbProgress.Maximum = 100;
			frmDialog.AddGfxControl(pbProgress);

			btnStep = new GfxButtonImageCaption(CreateImage(80, 30, Color.Gainsboro), CreateImage(80, 30, Color.Gray), CreateImage(16, 16, Color.SeaGreen),
				60, 60, Color.Magenta);
			btnStep.OnClick += new EventHandler(btnStep_Click);
			frmDialog.AddGfxControl(btnStep);

		}

		#region Vom Windows Form-Designer generierter Code
		private void InitializeComponent()
		{
			this.btnOpen = new System.Windows.Forms.Button();
			this.lblResult = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnOpen
			// 
			this.btnOpen.Location = new System.Drawing.Point(20, 8);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(200, 24);
			this.btnOpen.Text = "Dialog";
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// lblResult
			// 
			this.lblResult.Location = new System.Drawing.Point(20, 220);
			this.lblResult.Name = "lblResult";
			this.lblResult.Size = new System.Drawing.Size(200, 40);
			// 
			// frmGfxExample
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.btnOpen);
			this.Controls.Add(this.lblResult);
			this.Name = "frmGfxExample";
			this.Text = "Gfx";
			this.ResumeLayout(false);
		}
		#endregion

		[STAThread]
		static void Main()
		{
			Application.Run(new frmGfxExample());
		}

		private static Bitmap CreateImage(int nWidth, int nHeight, Color xColor)
		{
			// The caller owns the returned bitmap; the Graphics is needed only for Clear and is
			// disposed at once.
			Bitmap img = new Bitmap(nWidth, nHeight);
			Graphics gfx = Graphics.FromImage(img);
			gfx.Clear(xColor);
			gfx.Dispose();
			return img;
		}

		/// <summary>
		/// ShowModal returns when the dialog's close button ends it.
		/// </summary>
		private void btnOpen_Click(object sender, EventArgs e)
		{
			// Cleared first, so an old result is not shown while the dialog is open.
			lblResult.Text = "";
			frmDialog.ShowModal();
			// The bar's value is passed as format argument 0 of the DialogClosed text.
			lblResult.Text = String.Format(dorlatoLocalization.Get(this, "DialogClosed"), pbProgress.Value);
		}

		private void btnStep_Click(object sender, EventArgs e)
		{
			// Math.Min caps the value at Maximum: at 100 a further click stays at 100 instead of
			// going to 110.
			pbProgress.Value = Math.Min(pbProgress.Value + 10, pbProgress.Maximum);
		}
	}
}
