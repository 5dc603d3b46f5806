/*
 * Runs a setup wizard form in which the user picks a login type (picture, text or PIN) and, for
 * the picture type, an input cell size, click options and how the picture is fitted to the screen.
 * Step 1 shows three mutually exclusive checkboxes. miNext_Click either moves to step 2 through
 * PrepareStep2, or goes straight to step 3, where frmLogin is shown and this form hides. xVkInfo
 * is read from frmLogin.myVkPanel in Init, edited by the step-2 controls and Picture_ScaleChanged,
 * and handed back via SetVisKeyInfo when leaving step 2. Picture_ScaleChanged must set xSource and
 * xPreview before DrawPreview renders them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Drawing.Imaging;

using Microsoft.Win32;
using dorlato;
using static dorlato.vkBase;
using Microsoft.WindowsCE.Forms;

namespace visCrypt
{
	/// <summary>
	/// Einrichtungsassistent für visCrypt.
	/// </summary>
	public class frmWizard : System.Windows.Forms.Form {
		/// <summary>
		/// smStep3 has no layout branch in SetMode; reaching it only makes miNext_Click hide the
		/// form.
		/// </summary>
		public enum tSettingMode{
			smStep1 = 0,
			smStep2 = 1,
			smStep3 = 2,
		}
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.CheckBox chkVisKey;
		private System.Windows.Forms.CheckBox chkText;
		private System.Windows.Forms.CheckBox chkPIN;
		private System.Windows.Forms.Panel pnlTitle;
		private System.Windows.Forms.Label lblTitle;
		private PictureboxEX picPreview;
		private System.Windows.Forms.Label lblCellSize;
		private System.Windows.Forms.CheckBox chkClickHint;
		private System.Windows.Forms.CheckBox chkFastLogin;
		private frmLogin frmLogin;
		private System.Windows.Forms.CheckBox chkClickSound;
		private System.Windows.Forms.CheckBox chkPictureCenter;
		private System.Windows.Forms.CheckBox chkPictureStretch;
		private System.Windows.Forms.MenuItem miNext;
		private System.Windows.Forms.MenuItem miCancel;
		/// <summary>
		/// Current wizard step; miNext_Click, RefreshForm and frmWizard_Resize branch on it.
		/// </summary>
		private tSettingMode gxSettingMode;
		private System.Windows.Forms.Panel pnlTop;
		private dorlato.PictureboxEX picCellsizeBig;
		private dorlato.PictureboxEX picCellsizeMedium;
		private dorlato.PictureboxEX picCellsizeSmall;
		/// <summary>
		/// Gray frame drawn behind the selected cell-size picture; it is created and parented in
		/// code rather than in InitializeComponent.
		/// </summary>
		private System.Windows.Forms.Panel pnlMark;
		/// <summary>
		/// Owned by this form and shown in picPreview; DrawPreview disposes and replaces it on
		/// every call.
		/// </summary>
		private Image xPreviewImage;
		/// <summary>
		/// Temporary copy of the picture, used for one draw and disposed in DrawPreview's finally
		/// block.
		/// </summary>
		private Image xRawImage;
		/// <summary>
		/// For example, a factor of 2 turns a 40x40 cell picture into a 44x44 gray frame.
		/// </summary>
		private int iFrame = dorlatoUtil.HiResFactor; // Rahmenbreite für Eingabegenauigkeit
		private Rectangle xPreview = new Rectangle();  // Ziel im Vorschaubild
		/// <summary>
		/// After centering is chosen, this holds the cropped section of the picture rather than its
		/// full size.
		/// </summary>
		private Rectangle xSource = new Rectangle();  // Originalgrösse des Bildes
		/// <summary>
		/// Settings edited by the wizard; they take effect only when step 2 passes them to
		/// SetVisKeyInfo.
		/// </summary>
		private tVisKeyInfo xVkInfo;
		public frmWizard(frmLogin frmPWDParam) {
			pnlMark = new System.Windows.Forms.Panel();
			InitializeComponent();
			this.frmLogin = frmPWDParam;
			// Stored settings are reloaded into the panel only when a settings file exists, so
			// Init below reads current values.
			if (this.frmLogin.SettingsFileFound()){
				this.frmLogin.RefreshVkData();
			}
			dorlatoUtil.ResizeFormToHiRes(this);
			dorlatoLocalization.LocalizeObject(this);
			// Each cell-size picture takes its image's pixel size instead of the designer size;
			// the frame bounds and the stored cell size are later derived from these sizes.
			picCellsizeBig.Image = dorlatoUtil.LoadImageRes("clickpoint_big.png");picCellsizeBig.Size = picCellsizeBig.Image.Size;
			picCellsizeMedium.Image = dorlatoUtil.LoadImageRes("clickpoint.png");picCellsizeMedium.Size = picCellsizeMedium.Image.Size;
			picCellsizeSmall.Image = dorlatoUtil.LoadImageRes("clickpoint_small.png");picCellsizeSmall.Size = picCellsizeSmall.Image.Size;
			picCellsizeBig.Click += new EventHandler(picCellsize_Click);
			picCellsizeMedium.Click += new EventHandler(picCellsize_Click);
			picCellsizeSmall.Click += new EventHandler(picCellsize_Click);
			pnlMark.BackColor = Color.Gray;
			pnlMark.Parent = this;
			pnlMark.Bounds = new Rectangle(picCellsizeBig.Left - iFrame,picCellsizeBig.Top - iFrame,picCellsizeBig.Width + 2*iFrame,picCellsizeBig.Height + 2*iFrame);
			pnlMark.Visible = false;
			// Init must run last because it reads the panel data refreshed above and lays out step
			// 1.
			Init();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing ) { base.Dispose( disposing ); }

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlTitle = new System.Windows.Forms.Panel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miCancel = new System.Windows.Forms.MenuItem();
			this.miNext = new System.Windows.Forms.MenuItem();
			this.chkVisKey = new System.Windows.Forms.CheckBox();
			this.chkText = new System.Windows.Forms.CheckBox();
			this.chkPIN = new System.Windows.Forms.CheckBox();
			this.lblTitle = new System.Windows.Forms.Label();
			this.picPreview = new dorlato.PictureboxEX();
			this.lblCellSize = new System.Windows.Forms.Label();
			this.chkClickHint = new System.Windows.Forms.CheckBox();
			this.chkClickSound = new System.Windows.Forms.CheckBox();
			this.chkFastLogin = new System.Windows.Forms.CheckBox();
			this.chkPictureCenter = new System.Windows.Forms.CheckBox();
			this.chkPictureStretch = new System.Windows.Forms.CheckBox();
			this.pnlTop = new System.Windows.Forms.Panel();
			this.picCellsizeSmall = new dorlato.PictureboxEX();
			this.picCellsizeMedium = new dorlato.PictureboxEX();
			this.picCellsizeBig = new dorlato.PictureboxEX();
			this.pnlTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlTitle
			// 
			this.pnlTitle.BackColor = System.Drawing.Color.Black;
			this.pnlTitle.Location = new System.Drawing.Point(0, 24);
			this.pnlTitle.Name = "pnlTitle";
			this.pnlTitle.Size = new System.Drawing.Size(240, 1);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.miCancel);
			this.mainMenu1.MenuItems.Add(this.miNext);
			// 
			// miCancel
			// 
			this.miCancel.Text = "Abbrechen";
			this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
			// 
			// miNext
			// 
			this.miNext.Text = "Weiter";
			this.miNext.Click += new System.EventHandler(this.miNext_Click);
			// 
			// chkVisKey
			// 
			this.chkVisKey.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.chkVisKey.Location = new System.Drawing.Point(16, 32);
			this.chkVisKey.Name = "chkVisKey";
			this.chkVisKey.Size = new System.Drawing.Size(216, 24);
			this.chkVisKey.TabIndex = 7;
			this.chkVisKey.Text = "visKey Bildpasswort";
			this.chkVisKey.Click += new System.EventHandler(this.LoginType_CheckStateChanged);
			// 
			// chkText
			// 
			this.chkText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.chkText.Location = new System.Drawing.Point(16, 56);
			this.chkText.Name = "chkText";
			this.chkText.Size = new System.Drawing.Size(140, 24);
			this.chkText.TabIndex = 5;
			this.chkText.Text = "Textpasswort";
			this.chkText.Click += new System.EventHandler(this.LoginType_CheckStateChanged);
			// 
			// chkPIN
			// 
			this.chkPIN.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.chkPIN.Location = new System.Drawing.Point(16, 80);
			this.chkPIN.Name = "chkPIN";
			this.chkPIN.Size = new System.Drawing.Size(140, 24);
			this.chkPIN.TabIndex = 6;
			this.chkPIN.Text = "PIN-Passwort";
			this.chkPIN.Click += new System.EventHandler(this.LoginType_CheckStateChanged);
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblTitle.ForeColor = System.Drawing.Color.Navy;
			this.lblTitle.Location = new System.Drawing.Point(8, 4);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(232, 18);
			this.lblTitle.Text = "Bitte wählen Sie den Login-Typ";
			// 
			// picPreview
			// 
			this.picPreview.Location = new System.Drawing.Point(144, 98);
			this.picPreview.Name = "picPreview";
			this.picPreview.Size = new System.Drawing.Size(94, 94);
			this.picPreview.Click += new System.EventHandler(this.picPreview_Click);
			// 
			// lblCellSize
			// 
			this.lblCellSize.Location = new System.Drawing.Point(8, 160);
			this.lblCellSize.Name = "lblCellSize";
			this.lblCellSize.Size = new System.Drawing.Size(120, 16);
			this.lblCellSize.Text = "Eingabegenauigkeit";
			this.lblCellSize.Visible = false;
			// 
			// chkClickHint
			// 
			this.chkClickHint.Location = new System.Drawing.Point(8, 200);
			this.chkClickHint.Name = "chkClickHint";
			this.chkClickHint.Size = new System.Drawing.Size(138, 20);
			this.chkClickHint.TabIndex = 2;
			this.chkClickHint.Text = "Klickposition anzeigen";
			// 
			// chkClickSound
			// 
			this.chkClickSound.Location = new System.Drawing.Point(8, 224);
			this.chkClickSound.Name = "chkClickSound";
			this.chkClickSound.Size = new System.Drawing.Size(130, 20);
			this.chkClickSound.TabIndex = 1;
			this.chkClickSound.Text = "Klickton abspielen";
			// 
			// chkFastLogin
			// 
			this.chkFastLogin.Location = new System.Drawing.Point(8, 248);
			this.chkFastLogin.Name = "chkFastLogin";
			this.chkFastLogin.Size = new System.Drawing.Size(130, 20);
			this.chkFastLogin.TabIndex = 0;
			this.chkFastLogin.Text = "Schnelle Anmeldung";
			// 
			// chkPictureCenter
			// 
			this.chkPictureCenter.Location = new System.Drawing.Point(135, 248);
			this.chkPictureCenter.Name = "chkPictureCenter";
			this.chkPictureCenter.Size = new System.Drawing.Size(100, 20);
			this.chkPictureCenter.TabIndex = 0;
			this.chkPictureCenter.Text = "Zentrieren";
			this.chkPictureCenter.Click += new System.EventHandler(this.Picture_ScaleChanged);
			// 
			// chkPictureStretch
			// 
			this.chkPictureStretch.Location = new System.Drawing.Point(135, 278);
			this.chkPictureStretch.Name = "chkPictureStretch";
			this.chkPictureStretch.Size = new System.Drawing.Size(100, 20);
			this.chkPictureStretch.TabIndex = 0;
			this.chkPictureStretch.Text = "Strecken";
			this.chkPictureStretch.Click += new System.EventHandler(this.Picture_ScaleChanged);
			// 
			// pnlTop
			// 
			this.pnlTop.BackColor = System.Drawing.Color.White;
			this.pnlTop.Controls.Add(this.lblTitle);
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(240, 24);
			// 
			// picCellsizeSmall
			// 
			this.picCellsizeSmall.Location = new System.Drawing.Point(90, 117);
			this.picCellsizeSmall.Name = "picCellsizeSmall";
			this.picCellsizeSmall.Size = new System.Drawing.Size(20, 20);
			// 
			// picCellsizeMedium
			// 
			this.picCellsizeMedium.Location = new System.Drawing.Point(54, 117);
			this.picCellsizeMedium.Name = "picCellsizeMedium";
			this.picCellsizeMedium.Size = new System.Drawing.Size(30, 30);
			// 
			// picCellsizeBig
			// 
			this.picCellsizeBig.Location = new System.Drawing.Point(8, 117);
			this.picCellsizeBig.Name = "picCellsizeBig";
			this.picCellsizeBig.Size = new System.Drawing.Size(40, 40);
			// 
			// frmWizard
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.picCellsizeSmall);
			this.Controls.Add(this.picCellsizeMedium);
			this.Controls.Add(this.picCellsizeBig);
			this.Controls.Add(this.chkFastLogin);
			this.Controls.Add(this.chkClickSound);
			this.Controls.Add(this.chkClickHint);
			this.Controls.Add(this.chkPictureStretch);
			this.Controls.Add(this.chkPictureCenter);
			this.Controls.Add(this.lblCellSize);
			this.Controls.Add(this.picPreview);
			this.Controls.Add(this.chkText);
			this.Controls.Add(this.chkPIN);
			this.Controls.Add(this.chkVisKey);
			this.Controls.Add(this.pnlTitle);
			this.Controls.Add(this.pnlTop);
			this.Menu = this.mainMenu1;
			this.Name = "frmWizard";
			this.Text = "visCrypt - Assistent";
			this.Resize += new System.EventHandler(this.frmWizard_Resize);
			this.pnlTop.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Called by the constructor and again on cancel; re-reading from the panel drops any
		/// unsaved step-2 edits. A stored byte of 1 checks a box; any other value leaves it
		/// unchecked.
		/// </summary>
		private void Init(){
			xVkInfo = this.frmLogin.myVkPanel.GetVisKeyInfo();
			this.frmLogin.vkMode = tVKMode.vkmDefine;
			gxSettingMode = tSettingMode.smStep1;
			chkClickHint.Checked = xVkInfo.yClickHint == 1;
			chkFastLogin.Checked = xVkInfo.yFastLogin == 1;
			chkClickSound.Checked = xVkInfo.yClickSound == 1;
			picPreview.Image = null;
			SetMode(tSettingMode.smStep1);
		}

		/// <summary>
		/// Setzt den jeweils aktuellen Modus im Wizard.
		/// Kümmert sich auch um die Positionierung der jeweiligen Felder an der richtigen Stelle, 
		/// um die Beschriftung an die Bedürfnisse der jeweiligen Sprache auf dem PPC anzupassen.
		/// </summary>
		/// <param name="xMode">neuer Modus (aktueller Setup-Schritt)</param>
		private void SetMode(tSettingMode xMode){
			// Step-2 positions are scaled up by HiResFactor and divided by DPIFactor; for example,
			// a factor of 2 and a DPI factor of 1 place the click-hint box at 252. smStep3 changes
			// only the mode and the SIP state.
			int iHiResFactor = dorlatoUtil.HiResFactor;
			float fDPIFactor = dorlatoUtil.DPIFactor;
			int iLeft = 8*iHiResFactor;
			gxSettingMode = xMode;
			dorlatoUtil.SIPEnabled = false;
			if (xMode == tSettingMode.smStep1){
				lblTitle.Text = dorlatoLocalization.Get(this, "step1");
				pnlTitle.Width = this.ClientSize.Width;
				chkPIN.Left = iLeft;chkPIN.Top = 104 * iHiResFactor;chkPIN.Visible = true;
				chkText.Left = iLeft;chkText.Top = 72*iHiResFactor;chkText.Visible = true;
				chkVisKey.Left = iLeft;chkVisKey.Top = 40*iHiResFactor;chkVisKey.Visible = true;
				lblCellSize.Visible = false;
				chkClickHint.Visible = false;
				chkClickSound.Visible = false;
				chkFastLogin.Visible = false;
				chkPictureCenter.Visible = false;
				chkPictureStretch.Visible = false;
				picPreview.Visible = false;
				picCellsizeBig.Visible = false;
				picCellsizeMedium.Visible = false;
				picCellsizeSmall.Visible = false;
				pnlMark.Visible = false;
				chkVisKey.Focus();
			}
			else if (xMode == tSettingMode.smStep2){
				lblTitle.Text = dorlatoLocalization.Get(this, "step2");
				chkPIN.Visible = false;
				chkText.Visible = false;
				chkVisKey.Visible = false;
				// Repaints and pumps messages so the hidden step-1 controls disappear before the
				// step-2 layout is built.
				this.Refresh();
				Application.DoEvents();
				lblCellSize.Left = iLeft;
				lblCellSize.Top = (int) (30*iHiResFactor / fDPIFactor);
				lblCellSize.Visible = true;
				picCellsizeBig.Location = new Point(iLeft,(int) (54*iHiResFactor /fDPIFactor));
				// The medium and small pictures sit 2*factor pixels apart and are centered
				// vertically on the big one; for example, a 40-high big picture at top 54 puts a
				// 30-high medium one at 54+20-15=59.
				picCellsizeMedium.Location = new Point(picCellsizeBig.Right + 2 * iHiResFactor, picCellsizeBig.Top + picCellsizeBig.Height/2 - picCellsizeMedium.Height/2);
				picCellsizeSmall.Location = new Point(picCellsizeMedium.Right + 2 * iHiResFactor, picCellsizeBig.Top + picCellsizeBig.Height/2 - picCellsizeSmall.Height/2);
				chkClickHint.Left = iLeft;chkClickHint.Top = (int) (126*iHiResFactor/fDPIFactor);chkClickHint.Visible = true;chkClickHint.Enabled = true;
				chkClickSound.Left = iLeft;chkClickSound.Top = (int) (146*iHiResFactor/fDPIFactor);chkClickSound.Visible = true;chkClickSound.Enabled = true;
				chkFastLogin.Left = iLeft;chkFastLogin.Top = (int) (166*iHiResFactor/fDPIFactor);chkFastLogin.Visible = true;chkFastLogin.Enabled = true;
				// Right-aligned to the form width minus a 2*factor margin, like picPreview below.
				chkPictureCenter.Enabled = true;chkPictureCenter.Visible = true;chkPictureCenter.Top = (int) (146*iHiResFactor/fDPIFactor);chkPictureCenter.Left = this.Width - 2 * iHiResFactor - chkPictureCenter.Width;
				chkPictureStretch.Enabled = true;chkPictureStretch.Visible = true;chkPictureStretch.Top = (int) (166*iHiResFactor/fDPIFactor);chkPictureStretch.Left = this.Width - 2 * iHiResFactor - chkPictureStretch.Width;
				picPreview.Left = this.Width - 2 * iHiResFactor - picPreview.Width; picPreview.Top = (int) (30 * iHiResFactor/fDPIFactor); picPreview.Visible = true;
				picCellsizeBig.Visible = true;
				picCellsizeMedium.Visible = true;
				picCellsizeSmall.Visible = true;
				// pnlMark is a gray frame iFrame pixels wider on each side than the selected
				// cell-size picture; it and the cell size are reset to the big one whenever step 2
				// is entered.
				pnlMark.Bounds = new Rectangle(picCellsizeBig.Left - iFrame,picCellsizeBig.Top - iFrame,picCellsizeBig.Width + 2*iFrame,picCellsizeBig.Height + 2*iFrame);
				xVkInfo.nCellSize = (short) picCellsizeBig.Width;
				pnlMark.Visible = true;
			}
		}
		/// <summary>
		/// The stored cell size is the clicked picture's width, so it equals that image's pixel
		/// width. BringToFront keeps the picture above the gray frame that now surrounds it.
		/// </summary>
		private void picCellsize_Click(object sender, System.EventArgs e) {
			xVkInfo.nCellSize = (short) ((PictureboxEX) sender).Size.Width;
			if (sender.Equals(picCellsizeBig)) {
				pnlMark.Bounds = new Rectangle(picCellsizeBig.Left - iFrame,picCellsizeBig.Top - iFrame,picCellsizeBig.Width + 2 * iFrame,picCellsizeBig.Height + 2 * iFrame);
				picCellsizeBig.BringToFront();
			}
			else if (sender.Equals(picCellsizeMedium)) {
				pnlMark.Bounds = new Rectangle(picCellsizeMedium.Left - iFrame,picCellsizeMedium.Top - iFrame,picCellsizeMedium.Width + 2 * iFrame,picCellsizeMedium.Height + 2 * iFrame);
				picCellsizeMedium.BringToFront();
			}
			else {
				pnlMark.Bounds = new Rectangle(picCellsizeSmall.Left - iFrame,picCellsizeSmall.Top - iFrame,picCellsizeSmall.Width + 2 * iFrame,picCellsizeSmall.Height + 2 * iFrame);
				picCellsizeSmall.BringToFront();
			}
		}
		/// <summary>
		/// Only in step 2: hides the pictures and the frame around a forced repaint, then shows
		/// them again so they redraw over the freshly painted form. It runs after a declined cancel
		/// and after a resize.
		/// </summary>
		private void RefreshForm(object sender, EventArgs e){
			if (gxSettingMode == tSettingMode.smStep2) {
				pnlMark.Visible = false;
				picCellsizeBig.Visible = false;
				picCellsizeMedium.Visible = false;
				picCellsizeSmall.Visible = false;
				picPreview.Visible = false;
				this.Invalidate();
				this.Refresh();
				Application.DoEvents();
				picCellsizeBig.Visible = true;
				picCellsizeMedium.Visible = true;
				picCellsizeSmall.Visible = true;
				picPreview.Visible = true;
				pnlMark.Visible = true;
			}
		}
		/// <summary>
		/// On Yes, the form resets to step 1 and is hidden rather than closed, so it can be shown
		/// again later.
		/// </summary>
		private void miCancel_Click(object sender, System.EventArgs e) {
			DialogResult xResult = dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "CancelAction"),MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (xResult == DialogResult.Yes){
				Init();
				dorlatoUtil.SIPEnabled = false;
				this.Hide();
			}
			else RefreshForm(null,null);
		}
		/// <summary>
		/// Berechnet einmalig das Vorschaubild, das dann im weiteren Konfigurationsverlauf immer wieder verwendet wird
		/// </summary>
		private void DrawPreview(){
			// The bitmap is filled black first. If copying or drawing the picture throws, the
			// exception is swallowed and the preview stays black. Otherwise the area outside
			// xPreview is WhiteSmoke, and the xSource section is scaled into xPreview.
			ImageAttributes xImageAttributes = new  ImageAttributes();
			SolidBrush xBlack = new SolidBrush(Color.Black);
			SolidBrush xWhite = new SolidBrush(Color.WhiteSmoke);
			Rectangle xTarget = new Rectangle(0,0,picPreview.Width,picPreview.Height);
			// xPreviewImage is a new bitmap each time and stays assigned to picPreview.Image; the
			// one it replaces is let go.
			if (xPreviewImage != null) xPreviewImage.Dispose();
			xPreviewImage = new Bitmap(picPreview.Width,picPreview.Height);
			Graphics xGraph = Graphics.FromImage(xPreviewImage);
			xGraph.FillRectangle(xBlack,xTarget);
			try {
				xRawImage = new Bitmap(this.frmLogin.myVkPanel.GetVisDoor());
				xGraph.FillRectangle(xWhite,xTarget);
				xGraph.DrawImage(xRawImage,xPreview,xSource.Left,xSource.Top,xSource.Width,xSource.Height,GraphicsUnit.Pixel,xImageAttributes);
			}
			catch{
			}
			finally{
				xGraph.Dispose();
				if (xRawImage != null) xRawImage.Dispose();
				xRawImage = null;
				xBlack.Dispose();
				xWhite.Dispose();
				xImageAttributes.Dispose();
			}
			// Assigned even when drawing failed, so picPreview always shows the latest bitmap.
			picPreview.Image = xPreviewImage;
		}

		/// <summary>
		/// Generische Funktion zum Wechseln zum Schritt 2.
		/// </summary>
		private void PrepareStep2(){
			// The preview is rendered before the step-2 layout, so picPreview already has an image
			// when it becomes visible.
			DrawPreview();
			Application.DoEvents();
			SetMode(tSettingMode.smStep2);
		}

		/// <summary>
		/// Erfolgt 'nur' das Wechseln des Bildes, ohne weiteren Konfigurationsschritt
		/// </summary>
		private void SelectNewPicture(){
			// Config.ReadPicturesFailed is set only around the LoadPictureFromFile call and
			// cleared afterwards, whether or not a picture was loaded. If no picture is loaded,
			// the wizard stays on its current step.
			dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "SelectPicture"));
			Config.ReadPicturesFailed = true;
			if (this.frmLogin.myVkPanel.LoadPictureFromFile()){
				Cursor.Current = Cursors.Default;
				chkPictureStretch.Checked = true;
				Picture_ScaleChanged(chkPictureStretch,null);
				PrepareStep2();
			}
			Config.ReadPicturesFailed = false;
		}

		/// <summary>
		/// yPictureKept tracks whether the current picture is kept; otherwise the user is asked for
		/// a new one.
		/// </summary>
		private void miNext_Click(object sender, System.EventArgs e) {
			bool yPictureKept = false;
			if (gxSettingMode == tSettingMode.smStep1){
				if (chkVisKey.Checked){
					this.frmLogin.myVkPanel.PWDMode = tPWDMode.pmViskey;
					this.frmLogin.myVkPanel.InitPanel();
					// An existing picture is offered for reuse; with Yes the fit resets to stretch
					// and step 2 opens without loading a file.
					if (this.frmLogin.myVkPanel.GetVisDoor() != null){
						DialogResult xResult = dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "KeepCurrentPicture"),MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						if (xResult == DialogResult.Yes){
							yPictureKept = true;
							chkPictureStretch.Checked = true;
							Picture_ScaleChanged(chkPictureStretch,null);
							PrepareStep2();
						}
					}
					if (!yPictureKept)SelectNewPicture();
					Config.ReadPicturesFailed = false;
				}
				else if (chkText.Checked){
					this.frmLogin.myVkPanel.PWDMode = tPWDMode.pmAlpha;
					this.frmLogin.myVkPanel.InitPanel();
					// Text and PIN skip step 2. InitPanel runs both before and after the message
					// box, and then the login form is shown to define the password.
					SetMode(tSettingMode.smStep3);
					dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "DefinePassword"));
					this.frmLogin.myVkPanel.InitPanel();
					this.frmLogin.Show();

				}
				else if (chkPIN.Checked){
					this.frmLogin.myVkPanel.PWDMode = tPWDMode.pmPIN;
					this.frmLogin.myVkPanel.InitPanel();
					SetMode(tSettingMode.smStep3);
					dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "DefinePassword"));

					this.frmLogin.myVkPanel.InitPanel();
					this.frmLogin.Show();
				}
				else {
					// No type is checked, so the wizard stays on step 1.
					dorlatoUtil.MsgBox((dorlatoLocalization.Get(this, "NoLoginTypeSelected")));
					return;
				}
				
			}
			else if (gxSettingMode == tSettingMode.smStep2){
				// The checkboxes are stored as bytes: 1 when checked, 0 when not.
				xVkInfo.yClickHint =  chkClickHint.Checked ? (byte) 1 : (byte) 0;
				xVkInfo.yClickSound =  chkClickSound.Checked ? (byte) 1 : (byte) 0;
				xVkInfo.yFastLogin =  chkFastLogin.Checked ? (byte) 1 : (byte) 0;
				this.frmLogin.myVkPanel.SetVisKeyInfo(xVkInfo);
				SetMode(tSettingMode.smStep3);
				dorlatoUtil.MsgBox(dorlatoLocalization.Get(this, "DefinePassword"));
				this.frmLogin.myVkPanel.InitPanel();
				this.frmLogin.Show();
			}
			// Hides only when step 3 was reached; after the picture path the mode is smStep2, so
			// the form stays visible.
			if (gxSettingMode == tSettingMode.smStep3) this.Hide();
		}
		private void frmWizard_Resize(object sender, System.EventArgs e) {
			pnlTop.Width = this.Width;
			pnlTitle.Width = this.Width;
			// The layout is redone for the current step; in step 2 the fit is reset to stretch and
			// the preview is redrawn for the new client size before RefreshForm repaints the
			// controls.
			SetMode(gxSettingMode);
			if (gxSettingMode == tSettingMode.smStep2){
				chkPictureStretch.Checked = true;
				Picture_ScaleChanged(chkPictureStretch,null);
				DrawPreview();
				this.Invoke(new EventHandler(RefreshForm));
			}
		}

		/// <summary>
		/// Keeps at most one login type checked. Clicking a checked box unchecks it, which can
		/// leave none checked; miNext_Click rejects that case.
		/// </summary>
		private void LoginType_CheckStateChanged(object sender, System.EventArgs e) {
			if (sender == chkVisKey){
				chkPIN.Checked =  false;
				chkText.Checked = false;
			}
			else if (sender == chkText){
				chkVisKey.Checked =  false;
				chkPIN.Checked = false;
			}
			else if (sender == chkPIN){
				chkVisKey.Checked =  false;
				chkText.Checked = false;
			}
		}

		/// <summary>
		/// Lets the user swap the picture at any time in step 2 without leaving the step.
		/// </summary>
		private void picPreview_Click(object sender, System.EventArgs e) {
			SelectNewPicture();
		}

		/// <summary>
		/// Ändert die Darstellung des Bildes gemäss den Vorgaben
		/// </summary>
		private void Picture_ScaleChanged(object sender, System.EventArgs e) {
			int iTop = 0,iLeft = 0, iTargetWidth = 0,iTargetHeight = 0;
			Size xImageSize = this.frmLogin.myVkPanel.GetVisDoor().Size;
			xSource = new Rectangle(0,0,xImageSize.Width,xImageSize.Height);
			// A picture exactly the size of the client area needs no fitting, so both options are
			// unchecked and disabled until SetMode re-enables them.
			if ((xImageSize.Width == this.ClientRectangle.Width) && (xImageSize.Height == this.ClientRectangle.Height)){
				chkPictureStretch.Enabled = false;chkPictureCenter.Enabled = false;
				chkPictureStretch.Checked = false;chkPictureCenter.Checked = false;
			}
			else if (sender == chkPictureCenter){
				chkPictureStretch.Checked = !chkPictureCenter.Checked;
			}
			else {
				chkPictureCenter.Checked = !chkPictureStretch.Checked;
			}
			if (chkPictureCenter.Checked) {
				// Abschnitt für das Ziel berechnen
				if ((xImageSize.Width > this.ClientRectangle.Width) && (xImageSize.Height > this.ClientRectangle.Height)){
					iTop = xImageSize.Height/2 - this.ClientRectangle.Height/2;
					iLeft = xImageSize.Width/2 - this.ClientRectangle.Width/2;
					iTargetWidth = this.ClientRectangle.Width;
					iTargetHeight = this.ClientRectangle.Height;
				}
				else if ((xImageSize.Width > this.ClientRectangle.Width) && (xImageSize.Height <= this.ClientRectangle.Height)){
					iTargetHeight = xImageSize.Height;
					iTargetWidth = this.ClientRectangle.Width*xImageSize.Height/this.ClientRectangle.Height;
					iLeft = xImageSize.Width/2 - iTargetWidth/2;
					iTop = 0;
				}
				else if ((xImageSize.Width <= this.ClientRectangle.Width) && (xImageSize.Height > this.ClientRectangle.Height)){
					iTargetHeight = this.ClientRectangle.Height*xImageSize.Width/this.ClientRectangle.Width;
					iTargetWidth = xImageSize.Width;
					iLeft = 0;
					iTop = xImageSize.Height/2 - iTargetHeight/2;
				}
				else if (this.ClientRectangle.Width - xImageSize.Width > this.ClientRectangle.Height - xImageSize.Height){
					iTargetWidth = xImageSize.Width;
					iLeft = 0;
					iTargetHeight = this.ClientRectangle.Height*xImageSize.Width/this.ClientRectangle.Width;
					if (iTargetHeight > xImageSize.Height) iTargetHeight = xImageSize.Height;
					iTop = xImageSize.Height/2 - iTargetHeight/2;
				}
				else {
					iTargetHeight = xImageSize.Height;
					iTop = 0;
					iTargetWidth = this.ClientRectangle.Width*xImageSize.Height/this.ClientRectangle.Height;
					if (iTargetWidth > xImageSize.Width) iTargetWidth = xImageSize.Width;
					iLeft = xImageSize.Width/2 - iTargetWidth/2;
				}
				xSource = new Rectangle(iLeft,iTop,iTargetWidth,iTargetHeight);
			}
			// The screen rectangle always covers the whole client area; only the picture section
			// changes with the fit option.
			xVkInfo.nRectangleX = 0;
			xVkInfo.nRectangleY = 0;
			xVkInfo.nRectangleWidth = this.ClientRectangle.Width;
			xVkInfo.nRectangleHeight = this.ClientRectangle.Height;
			xVkInfo.nImageX = xSource.Left;
			xVkInfo.nImageY = xSource.Top;
			xVkInfo.nImageWidth = xSource.Width;
			xVkInfo.nImageHeight = xSource.Height;
			// Vorschaubild verändern
			{
				// The preview shows the client area's shape inside the square picPreview. For
				// example, a 240x268 client in a 94x94 box gives width 94*240/268=84 at left
				// 47-42=5.
				if (this.ClientRectangle.Width > this.ClientRectangle.Height){
					iTargetHeight = picPreview.Height*this.ClientRectangle.Height/this.ClientRectangle.Width;
					iTop = picPreview.Height/2 - iTargetHeight/2;
					xPreview = new Rectangle(0,iTop,picPreview.Width,iTargetHeight);
				}
				else {
					iTargetWidth = picPreview.Width*this.ClientRectangle.Width/this.ClientRectangle.Height;
					iLeft = picPreview.Width/2 - iTargetWidth/2;
					xPreview = new Rectangle(iLeft,0,iTargetWidth,picPreview.Height);
				}
				DrawPreview();
			}
		}
	}
}
