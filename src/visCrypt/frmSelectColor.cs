/*
 * A modal colour picker with sixteen swatch panels that the constructor lays out in a four-by-four
 * grid over the designer-built form. GetColor marks the starting colour, shows the form and
 * returns the colour left in gxColor only when OK closed it, otherwise Color.Empty. A click on a
 * swatch moves the orange mark and records the new colour, and OK sets gyOK before it closes the
 * form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using dorlato;

namespace visCrypt
{
	/// <summary>
	/// Colour picker of the settings dialog: a grid of colour swatches with the chosen one marked.
	/// </summary>
	public class frmSelectColor : System.Windows.Forms.Form
	{
		/// <summary>
		/// Array order is grid order, four per row, and its length sizes apnlSwatch.
		/// </summary>
		private static readonly Color[] axColors = {
			Color.Black, Color.Gray, Color.Silver, Color.White,
			Color.Maroon, Color.Red, Color.Olive, Color.Yellow,
			Color.Green, Color.Lime, Color.Teal, Color.Aqua,
			Color.Navy, Color.Blue, Color.Purple, Color.Fuchsia };

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem miOK;
		private System.Windows.Forms.MenuItem miCancel;
		private System.Windows.Forms.Panel pnlTop;
		private System.Windows.Forms.Panel pnlTitle;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Panel pnlMark;
		/// <summary>
		/// Index i holds the swatch of axColors[i], so MarkColor can take a colour's bounds by its
		/// index.
		/// </summary>
		private Panel[] apnlSwatch = new Panel[axColors.Length];
		/// <summary>
		/// Colour currently marked; GetColor returns it only after OK.
		/// </summary>
		private Color gxColor;
		private bool gyOK = false;

		public frmSelectColor()
		{
			InitializeComponent();

			int nSize = 40;
			for (int i = 0; i < axColors.Length; i++)
			{
				apnlSwatch[i] = new Panel();
				apnlSwatch[i].BackColor = axColors[i];
				// Swatches sit 54 apart (40 plus a 14 gap); for i = 5, column 1 and row 1 give x =
				// 24 + 54 = 78 and y = 40 + 54 = 94.
				apnlSwatch[i].Bounds = new Rectangle(24 + (i % 4) * (nSize + 14), 40 + (i / 4) * (nSize + 14), nSize, nSize);
				apnlSwatch[i].Click += new EventHandler(Swatch_Click);
				apnlSwatch[i].Parent = this;
			}

			// Runs after the swatches are parented, so they are among the form's controls when it
			// is called.
			dorlatoUtil.ResizeFormToHiRes(this);
			dorlatoLocalization.LocalizeObject(this);
		}

		#region Vom Windows Form-Designer generierter Code
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miOK = new System.Windows.Forms.MenuItem();
			this.miCancel = new System.Windows.Forms.MenuItem();
			this.pnlTop = new System.Windows.Forms.Panel();
			this.lblTitle = new System.Windows.Forms.Label();
			this.pnlTitle = new System.Windows.Forms.Panel();
			this.pnlMark = new System.Windows.Forms.Panel();
			this.pnlTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.miOK);
			this.mainMenu1.MenuItems.Add(this.miCancel);
			// 
			// miOK
			// 
			this.miOK.Text = "OK";
			this.miOK.Click += new System.EventHandler(this.miOK_Click);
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
			this.lblTitle.Text = "Schriftfarbe";
			// 
			// pnlTitle
			// 
			this.pnlTitle.BackColor = System.Drawing.Color.Black;
			this.pnlTitle.Location = new System.Drawing.Point(0, 24);
			this.pnlTitle.Name = "pnlTitle";
			this.pnlTitle.Size = new System.Drawing.Size(240, 1);
			// 
			// pnlMark
			// 
			this.pnlMark.BackColor = System.Drawing.Color.DarkOrange;
			this.pnlMark.Name = "pnlMark";
			this.pnlMark.Visible = false;
			// 
			// frmSelectColor
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.pnlMark);
			this.Controls.Add(this.pnlTitle);
			this.Controls.Add(this.pnlTop);
			this.Menu = this.mainMenu1;
			this.Name = "frmSelectColor";
			this.Text = "visCrypt - Farbe";
			this.pnlTop.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the grid with xColor marked; the chosen colour, or Color.Empty when cancelled.
		/// </summary>
		public Color GetColor(Color xColor)
		{
			// Cleared on every call so that a form closed by Cancel or any other way returns
			// Color.Empty.
			gyOK = false;
			MarkColor(xColor);
			ShowDialog();
			return gyOK ? gxColor : Color.Empty;
		}

		/// <summary>
		/// Frames the swatch of xColor; a colour that has no swatch is kept but not marked.
		/// </summary>
		private void MarkColor(Color xColor)
		{
			gxColor = xColor;
			pnlMark.Visible = false;
			for (int i = 0; i < axColors.Length; i++)
			{
				// ARGB values are compared, so a colour built from numbers matches the named
				// swatch of the same value.
				if (axColors[i].ToArgb() == xColor.ToArgb())
				{
					// The mark is larger than the swatch by nFrame on each side; with a factor of
					// 2, nFrame is 6 and a 40-wide swatch gets a 52-wide mark.
					int nFrame = 3 * dorlatoUtil.HiResFactor;
					Rectangle r = apnlSwatch[i].Bounds;
					pnlMark.Bounds = new Rectangle(r.Left - nFrame, r.Top - nFrame, r.Width + 2 * nFrame, r.Height + 2 * nFrame);
					pnlMark.Visible = true;
					// Behind the swatch only the mark's border ring stays visible.
					pnlMark.SendToBack();
				}
			}
		}

		private void Swatch_Click(object sender, EventArgs e)
		{
			MarkColor(((Panel)sender).BackColor);
		}

		private void miOK_Click(object sender, EventArgs e)
		{
			// Set before Close so GetColor sees it when ShowDialog returns.
			gyOK = true;
			Close();
		}

		private void miCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
