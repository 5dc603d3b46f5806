/*
 * Draws a panel as a window, with a one-pixel border, a filled background, a bitmap caption strip
 * with bold title text and a close button in the top-right corner. Modality uses state shared by
 * all instances through frmModal and lstModalForm. ShowModal registers the form and raises
 * DialogShow, then shows the form and pumps messages until OnClose unregisters it, and finally
 * raises DialogClose. A static termination flag lets any code end that wait and exit the
 * application. Subclasses hook into showing through OnBeforeShow and OnAfterShow.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;


namespace dorlato
{
	public class GfxForm : GfxPanel
	{
		private Color colBorder = Color.Black;
		private Color colCaption = Color.Black;
		private Color colCaptionShadow = Color.Black;

		// Form-life-control
		private static bool gyTerminate = false;				// App wurde beendet
		/// <summary>
		/// Only the close button sets this, and each ShowModal resets it, so after ShowModal
		/// returns it tells a close-button exit apart from one through OnClose or CloseModalWindow.
		/// </summary>
		private bool gyCloseButtonClicked = false;
		
		// Members
		private Bitmap bmpCaptionBackground;
		private ImageAttributes attrImage;
		private GfxButton btnClose;

		// Event-Handling
		public static event EventHandler DialogShow = null;
		public static event EventHandler DialogClose = null;

		/// <summary>
		/// The close button is created at 0,0 and only gets its real position in OnResize;
		/// attrImage is kept for drawing the caption bitmap.
		/// </summary>
		public GfxForm(Bitmap bmpCaptionBackground, Bitmap bmpCloseNormal, Bitmap bmpClosePressed, Color colTransparent, ImageAttributes attrImage, bool yShowCloseButton) : base(false)
		{
			this.gyIsForm = true;
			this.bmpCaptionBackground = bmpCaptionBackground;
			this.attrImage = attrImage;
		
			// Close-Button
			btnClose = new GfxButton(bmpCloseNormal,bmpClosePressed, 0,0, colTransparent);
			btnClose.Visible = yShowCloseButton;
			btnClose.OnClick += new EventHandler(btnClose_Click);
			this.AddGfxControl(btnClose);
		}

		public Color BorderColor
		{
			get { return this.colBorder;}
			set { colBorder = value;}
		}

		public Color CaptionColor
		{
			get { return  this.colCaption;}
			set { this.colCaption = value;}
		}

		public Color CaptionShadowColor
		{
			get { return  this.colCaptionShadow;}
			set { this.colCaptionShadow = value;}
		}

		/// <summary>
		/// The caption bitmap is drawn starting at y=1, so a 20-pixel-high bitmap gives 21, the
		/// first row below it.
		/// </summary>
		public int CaptionBottom 
		{
			get {return this.bmpCaptionBackground.Height + 1;}
		}

		public static bool ModalWindowVisible
		{
			get
			{
				return ((GfxForm.frmModal != null) && (GfxForm.frmModal.Visible));
			}
		}

		public static GfxForm ModalWindow
		{
			get
			{
				return (GfxForm) GfxForm.frmModal;
			}
		}

		public static void ResizeModalWindows()
		{
			// Every registered modal panel is told to resize, not only the topmost one.
			foreach (GfxPanel o in GfxForm.lstModalForm)
			{
				o.HandleFormResize();
			}
		}
		
		public static bool IsTerminated
		{
			get {return GfxForm.gyTerminate;}
		}

		// Terminiert die gesamte App
		public static void Terminate()
		{
			// Only sets the flag; each waiting ShowModal sees it after at most one 25 ms sleep,
			// calls Application.Exit and returns without raising DialogClose.
			GfxForm.gyTerminate = true;
		}

		// Schliesst  das aktive Modale-Formular
		public static void CloseModalWindow()
		{
			// Acts only on the current modal form and does nothing when there is none.
			if (GfxForm.frmModal != null)
				((GfxForm)GfxForm.frmModal).OnClose();
		}
		
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			
			btnClose.Top  = 5 * GfxPanel.gnHiResFactor;
			// Keeps the button 5 pixels, scaled by the hi-res factor, from the top and right
			// edges; at factor 2 with a 240-wide client and a 16-wide button, Left = 240 - 16 - 10
			// = 214.
			btnClose.Left = this.ClientSize.Width - btnClose.Width - 5 * GfxPanel.gnHiResFactor;
		}
		
		protected override void PaintBackground(Graphics gfx)
		{  
			// Border
			Pen p = new Pen(this.BorderColor);
			// The border takes the outermost pixel ring, so the fill and the caption below start
			// one pixel in and leave it visible.
			gfx.DrawRectangle(p,new Rectangle(0,0,this.ClientSize.Width-1,this.ClientSize.Height-1));
			p.Dispose();
						
			// Fill whole form
			Brush b = new SolidBrush(this.BackColor);
			gfx.FillRectangle(b,new Rectangle(1,1,this.ClientSize.Width-2,this.ClientSize.Height-2));
			b.Dispose();	
		
			// Draw Caption-Background
			dorlatoUtil.DrawImage(gfx,bmpCaptionBackground,new Rectangle(1,1,this.ClientSize.Width-2,bmpCaptionBackground.Height), this.attrImage);
		
			// Draw Text
			Font fontCaption = new Font(this.Font.Name, this.Font.Size, FontStyle.Bold);
			int nPosX = 5 * GfxPanel.gnHiResFactor;
			int nPosY = 1 * GfxPanel.gnHiResFactor;

			//  Simulate boldFont by shadow effect when hires
			if (GfxPanel.gnHiResFactor == 2)
			{
				// At factor 2 the title is drawn twice, first in the shadow colour one pixel lower
				// and then in the caption colour.
				b = new SolidBrush(this.CaptionShadowColor);
				gfx.DrawString(base.Text,fontCaption,b, nPosX, nPosY+1);
				b.Dispose();
			}
			
			b = new SolidBrush(this.CaptionColor);
			gfx.DrawString(base.Text,fontCaption,b, nPosX, nPosY);
			b.Dispose();

			// Delete resources
			fontCaption.Dispose();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
		}

		public bool CloseButtonVisible
		{
			get {return btnClose.Visible;}
			set {btnClose.Visible = value;}
		}

		public bool CloseButtonClicked
		{
			get {return gyCloseButtonClicked;}
		}

		/// <summary>
		/// Blocks the caller but keeps the UI live with DoEvents, so a form shown from inside
		/// another modal wait runs its own nested loop.
		/// </summary>
		public virtual void ShowModal()
		{
			gyCloseButtonClicked = false;

			// Diesen Form als modal kennzeichnen
			// Achtung: Dies muss vor  Visible gesetzt werden!!!
			GfxForm.ModalFormAdd(this);
			
			// Notify: GfxForm is going to show
			if (GfxForm.DialogShow != null)
				GfxForm.DialogShow(this, System.EventArgs.Empty);

			// Form show
			this.OnBeforeShow();
			this.Visible = true;
			this.BringToFront();
			Application.DoEvents();     // For updating display
			this.OnAfterShow();

			// Remember current margins for resizing Form when HiRes-Mode is switched
			// Currently margin adjustment is implemented for outer modal forms only, which can resized
			// by the application because they are laid over with child forms
			this.rectOldMargin = new Rectangle(this.Left, this.Top, this.Parent.ClientSize.Width - this.Bounds.Right, this.Parent.ClientSize.Height - this.Bounds.Bottom);

			// Wait till modal form is closed
			while (GfxForm.ModalFormExists(this))
			{
                // Polls every 25 ms; the loop ends once OnClose has removed this form from the
                // modal list.
                Thread.Sleep(25);

				// App terminated?
				if (GfxForm.gyTerminate)
				{
					Application.Exit();
					return;
				}
				Application.DoEvents();
			}

			// Notify: GfxForm is going to close
			if (GfxForm.DialogClose != null)
				GfxForm.DialogClose(this, System.EventArgs.Empty);
		}

		public virtual void OnClose()
		{
			// A form that is not the current modal form is only hidden here and is not removed
			// from the list.
			if (GfxForm.frmModal == this) 
				GfxForm.ModalFormRemove(this);

			this.Visible = false;
		}

		public virtual void OnBeforeShow()
		{}
		
		public virtual void OnAfterShow()
		{}
		
		protected void btnClose_Click(object sender, EventArgs e)
		{
			// The flag is set before OnClose, so it is already true when the waiting ShowModal
			// returns.
			gyCloseButtonClicked = true;			
			this.OnClose();
		}
	}
}
