/*
 * Draws a list of lightweight GfxControl children on one WinForms control instead of using real
 * child windows. OnPaint fills the background and then asks each child to paint in list order,
 * either straight to the screen or into an off-screen bitmap that is copied over at the end. A
 * mouse press is offered to the children in the same order, and the first one that accepts it gets
 * the later move and up events. A static list of modal panels, shared by every instance, decides
 * which panel may react to the mouse at all.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Collections;

namespace dorlato
{
	public class GfxPanel : Control
	{
		protected static int gnHiResFactor = dorlatoUtil.HiResFactor;
		
		ArrayList lstControl = new ArrayList();
		GfxControl ctlCurrent;
		
		bool gyDoubleBuffering;
		Image imgDoubleBuffer;

		Brush gxDefaultBrush;

		protected bool gyIsForm;
		protected bool gyIsDisposed;

		/// <summary>
		/// Used as a stack shared by all panels: the last panel added is the current modal one, and
		/// frmModal reads it from the end.
		/// </summary>
		protected static ArrayList lstModalForm = new ArrayList();
		
		public GfxPanel(bool yDoubleBuffering)
		{
			gxDefaultBrush = new SolidBrush(Color.Black);

			gyDoubleBuffering = yDoubleBuffering;
		}
		
		protected override void Dispose(bool disposing)
		{
			gyIsDisposed = true;
			gxDefaultBrush.Dispose();
			if (imgDoubleBuffer != null)
			{
				imgDoubleBuffer.Dispose();
			}
			base.Dispose(disposing);
		}
		
		public bool IsDisposed
		{
			get
			{
				return gyIsDisposed;
			}
		}
		
		protected static GfxPanel frmModal
		{
			get
			{
				if (GfxPanel.lstModalForm.Count > 0)
				{
					return (GfxPanel)GfxPanel.lstModalForm[GfxPanel.lstModalForm.Count - 1];
				}
				else
				{
					return null;
				}
			}
		}
		
		protected static void ModalFormAdd(GfxPanel frm)
		{
			GfxPanel.lstModalForm.Add(frm);
		}
		
		protected static bool ModalFormExists(GfxPanel frm)
		{
			return GfxPanel.lstModalForm.Contains(frm);
		}
		
		protected static void ModalFormRemove(GfxPanel frm)
		{
			GfxPanel.lstModalForm.Remove(frm);
		}


		/// <summary>
		/// Sets ParentPanel so the child can reach this panel. List order is both paint order and
		/// mouse priority, so a child added later is painted on top but is asked about a press
		/// after the earlier ones.
		/// </summary>
		public void AddGfxControl(GfxControl ctl)
		{
			lstControl.Add(ctl);
			ctl.ParentPanel = this;
		}
		
		public void RemoveGfxControl(GfxControl ctl)
		{
			ctl.ParentPanel = null;
			lstControl.Remove(ctl);
		}
		
		public void RemoveGfxControlAt(int i)
		{
			GfxControl(i).ParentPanel = null;
			lstControl.RemoveAt(i);
		}
		
		public GfxControl GfxControl(int i)
		{
			return (GfxControl)lstControl[i];
		}
		
		public int GfxControlCount
		{
			get
			{
				return lstControl.Count;
			}
		}
		
		public Brush DefaultBrush
		{
			get
			{
				return gxDefaultBrush;
			}
		}


		public bool IsForm
		{
			get
			{
				return gyIsForm;
			}
		}

		
		public bool IsTheCurrentModalForm
		{
			get
			{
				return gyIsForm && Visible && frmModal == this;
			}
		}

		
		public bool HandleMouseEvents
		{
			get
			{
				// True when no modal panel is registered or when this panel is the topmost one, so
				// every panel beneath an open modal ignores the mouse.
				return frmModal == null || (frmModal != null && frmModal == this);
			}
		}
		

		/// <summary>
		/// Keeps the margins stored in rectOldMargin, reading Left and Top as offsets and Width and
		/// Height as the right and bottom margins. Example: a parent client area of 800x600 with a
		/// margin of (10,20,30,40) gives bounds (10,20,760,540). Parent must be set before this is
		/// called.
		/// </summary>
		public void HandleFormResize()
		{
			Bounds = new Rectangle(rectOldMargin.Left, rectOldMargin.Top,
														 Parent.ClientSize.Width - rectOldMargin.Width - rectOldMargin.Left,
														 Parent.ClientSize.Height - rectOldMargin.Height - rectOldMargin.Top);
		}
		
		
		/// <summary>
		/// The buffer is recreated at the new size on every resize, so the off-screen bitmap always
		/// covers the whole control.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (gyDoubleBuffering)
			{
				if (imgDoubleBuffer != null)
				{
					imgDoubleBuffer.Dispose();
				}
				
				imgDoubleBuffer = new Bitmap(Width, Height);
			}
		}


		/// <summary>
		/// Left empty so the system does not erase the control before OnPaint runs. PaintBackground
		/// fills it inside OnPaint instead, into the same target as the children, which avoids
		/// flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		
		protected virtual void PaintBackground(Graphics gfx)
		{
			Brush xBGBrush = new SolidBrush(BackColor);
			gfx.FillRectangle(xBGBrush, ClientRectangle);
			xBGBrush.Dispose();
		}


		protected System.Drawing.Rectangle rectOldMargin = new System.Drawing.Rectangle();

		/// <summary>
		/// With double buffering, everything is drawn into imgDoubleBuffer and copied to the screen
		/// in one DrawImage call. The temporary Graphics created for that bitmap is disposed here,
		/// but e.Graphics is left alone.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics gfx;
			if (gyDoubleBuffering)
			{
				gfx = Graphics.FromImage(imgDoubleBuffer);
			}
			else
			{
				gfx = e.Graphics;
			}
			
			PaintBackground(gfx);

			for (int i = 0; i < lstControl.Count; ++i)
			{
				((GfxControl)lstControl[i]).Paint(gfx);
			}
			
			if (gyDoubleBuffering)
			{
				e.Graphics.DrawImage(imgDoubleBuffer, 0, 0);
				gfx.Dispose();
			}
		}



		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Cleared first so that a press which is blocked, or which no child accepts, leaves no
			// old target for the following move and up events.
			ctlCurrent = null;

			if(!HandleMouseEvents) return;
			
			for (int i = 0; i < lstControl.Count; ++i)
			{
				GfxControl ctl = GfxControl(i);
				if (ctl.HandleMouseDown(e.X, e.Y))
				{
					ctlCurrent = ctl;
					break;
				}
			}
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(!HandleMouseEvents) return;

			if (ctlCurrent != null)
			{
				ctlCurrent.HandleMouseMove(e.X, e.Y);
			}
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(!HandleMouseEvents) return;

			if (ctlCurrent != null)
			{
				ctlCurrent.HandleMouseUp(e.X, e.Y);
			}
		}
	}
}
