/*
 * Draws lightweight controls (text labels, pictures, image buttons, and buttons with a caption
 * image) straight onto a parent GfxPanel, so they need no window of their own. Each control keeps
 * a bounds rectangle in the panel's coordinates. Each one paints itself either through Refresh,
 * which draws at once with a Graphics object from the panel, or through the panel's own Invalidate
 * and repaint. A caller passes mouse input in the order HandleMouseDown, HandleMouseMove,
 * HandleMouseUp. The down call starts a press only inside the bounds, moves track whether the
 * pointer is still inside, and the up call raises OnClick only when the press is released inside.
 */
namespace dorlato{
   using System;
   using System.Drawing;
   using System.Drawing.Imaging;

   public abstract class GfxControl{

      /// <summary>
      /// The picture box and button constructors set a color key on this, so pixels of the chosen
      /// transparent color are skipped when an image is drawn.
      /// </summary>
      protected ImageAttributes attrImage=new ImageAttributes();
      /// <summary>
      /// The Top, Left, Width and Height setters each replace the whole rectangle. Only the setters
      /// that change size, plus Bounds, call OnResize.
      /// </summary>
      protected Rectangle rectBounds=new Rectangle();
      protected bool gyVisible=true;
      protected bool gyEnabled=true;
      /// <summary>
      /// This is true from a press that lands inside the bounds until the next HandleMouseUp.
      /// Together with gyIsMouseOverControl it decides whether the pressed look is drawn.
      /// </summary>
      protected bool gyIsMouseDown=false;
      /// <summary>
      /// This is only updated while a press is held, so a button can show its pressed state only
      /// while the pointer stays over it.
      /// </summary>
      protected bool gyIsMouseOverControl=false;

      protected GfxPanel pnlParent;

      /// <summary>
      /// The scale factor is read once for all controls. GfxButtonImageCaption uses it as the pixel
      /// offset of a pressed caption.
      /// </summary>
      protected static int gnHiResFactor=dorlatoUtil.HiResFactor;

      public event EventHandler OnClick;

      public GfxControl(){
      }

      public GfxPanel ParentPanel{
         get{return pnlParent;}
         set{pnlParent=value;}
      }

      public bool IsMouseDown{
         get{return gyIsMouseDown;}
         set{gyIsMouseDown=value;}
      }

      public virtual bool Visible{
         get{return gyVisible;}
         set{gyVisible=value;}
      }

      public bool Enabled{
         get{return gyEnabled;}
         set{gyEnabled=value;}
      }

      public bool IsMouseOverControl{
         get{return gyIsMouseOverControl;}
      }

      public int Top{
         get{return rectBounds.Top;}
         // Moving the control does not call OnResize, so a label's autosize is not recomputed when
         // it only changes position.
         set{rectBounds=new Rectangle(rectBounds.Left,value,rectBounds.Width,rectBounds.Height);}
      }

      public int Bottom{
         get{return Top+Height;}
      }

      public int Left{
         get{return rectBounds.Left;}
         set{rectBounds=new Rectangle(value,rectBounds.Top,rectBounds.Width,rectBounds.Height);}
      }

      public int Right{
         get{return Left+Width;}
      }

      public int Width{
         get{return rectBounds.Width;}
         set{
            rectBounds=new Rectangle(rectBounds.Left,rectBounds.Top,value,rectBounds.Height);
            OnResize();
         }
      }

      public int Height{
         get{return rectBounds.Height;}
         set{
            rectBounds=new Rectangle(rectBounds.Left,rectBounds.Top,rectBounds.Width,value);
            OnResize();
         }
      }

      public Rectangle Bounds{
         get{ return new Rectangle(rectBounds.X,rectBounds.Y,rectBounds.Width,rectBounds.Height);}
         set{
            rectBounds=value;
            // Assigning Bounds calls OnResize even when only the position changed.
            OnResize();
         }
      }

      protected virtual void OnResize(){
      }

      /// <summary>
      /// Draws at once onto the parent's surface instead of invalidating it. Nothing happens
      /// without a parent or after the parent has been disposed.
      /// </summary>
      public void Refresh(){
         if(pnlParent!=null && !pnlParent.IsDisposed){
            Graphics gfx=pnlParent.CreateGraphics();
            if(gfx!=null){
               Paint(gfx);
               gfx.Dispose();
            }
         }
      }

      public abstract void Paint(Graphics gfx);

      /// <summary>
      /// Rectangle.Contains includes the left and top edges but not the right and bottom ones. For
      /// example, with X=10 and Width=20 only x from 10 to 29 counts as inside.
      /// </summary>
      public virtual bool IsPointInBounds(int x,int y){
         return rectBounds.Contains(x,y);
      }

      public bool IsPointInBounds(Point pt){
         return IsPointInBounds(pt.X,pt.Y);
      }

      protected void FireOnClick()
      {
         // The event arguments are passed as null, so handlers must not read e.
         if(OnClick!=null){
            OnClick(this,null);
         }
      }

      /// <summary>
      /// Returns true only when the press starts on this control, so a caller can stop at the first
      /// control that claims it. A hidden or disabled control returns false and keeps its state
      /// unchanged.
      /// </summary>
      public virtual bool HandleMouseDown(int x,int y)
      {
         if(gyVisible && gyEnabled){
            gyIsMouseDown=IsPointInBounds(x,y);
            gyIsMouseOverControl=gyIsMouseDown;
            if(gyIsMouseDown){
               Refresh();
            }
            return gyIsMouseDown;
         }
         return false;
      }

      public virtual bool HandleMouseMove(int x,int y)
      {
         if(gyVisible && gyEnabled){
            // Movement without a held press is ignored, so hovering does not change the look.
            if(gyIsMouseDown){
               bool lCurrent=IsPointInBounds(x,y);
               // A repaint happens only when the pointer crosses the edge. For example, dragging
               // out of a pressed button repaints it once in its normal image, and only that move
               // returns true.
               bool lNeedCompleteRedraw=(lCurrent!=gyIsMouseOverControl);
               gyIsMouseOverControl=lCurrent;

               if(lNeedCompleteRedraw){
                  Refresh();
               }
               return lNeedCompleteRedraw;
            }
         }
         return false;
      }

      public virtual bool HandleMouseUp(int x,int y)
      {
         if(gyVisible && gyEnabled){
            // This is cleared before the checks, so the next paint shows the normal state whatever
            // happens below.
            gyIsMouseOverControl=false;
            if(gyIsMouseDown){
               if(IsPointInBounds(x,y)){ // Click on button event
                  // gyIsMouseDown is reset only after the handlers have run, so inside an OnClick
                  // handler the control still reports IsMouseDown as true.
                  FireOnClick();
                  gyIsMouseDown=false;

                  // The repaint is skipped once GfxForm.IsTerminated is set, so a click that ends
                  // the form does not draw onto it.
                  if(!GfxForm.IsTerminated){
                     Refresh();
                  }
                  return true;
               }else{
                  // A release outside the bounds gives no click and no repaint and returns false.
                  gyIsMouseDown=false;
               }
            }
         }
         return false;
      }
   }

   /// <summary>
   /// Draws text with DrawString. A width or height of -1 marks a dimension that CalcAutoSize still
   /// has to measure.
   /// </summary>
   public class GfxLabel : GfxControl
   {

      private Color gxForeColor=Color.Black;
      private Color gxBackColor=Color.White;

      protected string gsText;
      protected bool gyAutoSize=true;
      protected bool gyWordWrap=true;
      protected bool gyTransparent=true;
      private Font gxFont;

      /// <summary>
      /// Starts with empty text and a size of -1 by -1, so both dimensions are measured once a
      /// parent panel can supply a Graphics object.
      /// </summary>
      public GfxLabel(Font fnt,Color foreColor,Color backColor,bool yTransparent,int posX,int posY):this("",fnt,foreColor,backColor,yTransparent,posX,posY,-1,-1){}
      public GfxLabel(string sText,Font fnt,Color foreColor,Color backColor,bool yTransparent,int posX,int posY,int width,int height):base()
      {
         rectBounds.X=posX;rectBounds.Y=posY;rectBounds.Width=width;rectBounds.Height=height;
         gyTransparent=yTransparent;
         gxForeColor=foreColor;
         gxBackColor=backColor;
         gsText=sText;
         // The label keeps its own copy of the font, so the Font setter can dispose it without
         // touching the caller's font.
         gxFont=new Font(fnt.Name,fnt.Size,fnt.Style);
      }

      public string Text{
         get{return gsText;}
         set{
            gsText=value;
            if(gyAutoSize){
               CalcAutoSize();
            }
            // Invalidate lets the panel repaint the whole area, so the old, longer text does not
            // stay visible under the new one.
            if(Visible && pnlParent!=null){pnlParent.Invalidate();}
         }
      }

      public bool AutoSize{
         get{return gyAutoSize;}
         set{
            if(value){
               gyAutoSize=true;
               CalcAutoSize();
            }else{
               gyAutoSize=false;
            }
         }
      }

      public bool Transparent{
         get{return gyTransparent;}
         set{gyTransparent=value;}
      }

      public Font Font{
         get{return gxFont;}
         set{
            // The old font is disposed, and the assigned font then belongs to the label and is
            // disposed on the next assignment.
            gxFont.Dispose();
            gxFont=value;
            if(AutoSize){
               CalcAutoSize();
            }
            if(Visible && pnlParent!=null){pnlParent.Invalidate();}
         }
      }

      public bool WordWrap{
         get{return gyWordWrap;}
         set{
            gyWordWrap=value;
            if(AutoSize){
               CalcAutoSize();
            }
            if(Visible && pnlParent!=null){
               pnlParent.Invalidate();
            }
         }
      }

      public Color BackColor{
         get{return gxBackColor;}
         set{
            gxBackColor=value;
            if(Visible && pnlParent!=null){pnlParent.Invalidate();}
         }
      }

      public Color ForeColor{
         get{return gxForeColor;}
         set{
            gxForeColor=value;
            if(Visible && pnlParent!=null){pnlParent.Invalidate();}
         }
      }

      /// <summary>
      /// Does nothing without a parent panel, so sizes stay at their constructor values, possibly
      /// -1, until a later setter runs. With word wrap, a set width is kept and the height comes
      /// from GetTextHeight at that width. Without word wrap, the height is measured only if it is
      /// unset, and the width is always the measured width truncated plus 1. For example, a
      /// measured width of 57.8 gives 58.
      /// </summary>
      private void CalcAutoSize()
      {
         if(pnlParent!=null){
            Graphics gfx=pnlParent.CreateGraphics();
            if(gfx!=null){
               if(gyWordWrap){
                  if(rectBounds.Width<0){
                     // The rectBounds fields are written directly rather than through the Width
                     // and Height setters, so OnResize is not called again and recursion back here
                     // is avoided.
                     rectBounds.Width=(int)(gfx.MeasureString(gsText,Font).Width);
                  }
                  rectBounds.Height=dorlatoUtil.GetTextHeight(gfx,Font,Text,Width);
               }else{
                  if(rectBounds.Height<0){
                     rectBounds.Height=(int)(gfx.MeasureString(gsText,Font).Height);
                  }
                  rectBounds.Width=(int)(gfx.MeasureString(gsText,Font).Width)+1;
               }
               gfx.Dispose();
            }
         }
      }

      /// <summary>
      /// With AutoSize on, an assigned height is always replaced. In no-wrap mode an assigned width
      /// is replaced by the measured one as well.
      /// </summary>
      protected override void OnResize(){
         if(AutoSize){
            CalcAutoSize();
         }
      }

      public override void Paint(Graphics gfx)
      {
         if(!gyVisible){return;}

         // A transparent label draws only its text over whatever the panel painted beneath it.
         if(!gyTransparent){
            Brush BackColorBrush=new SolidBrush(BackColor);
            gfx.FillRectangle(BackColorBrush,Bounds);
            BackColorBrush.Dispose();
         }

         Brush ForeColorBrush=new SolidBrush(ForeColor);
         gfx.DrawString(Text,Font,ForeColorBrush,rectBounds);
         ForeColorBrush.Dispose();
      }

   }

   public class GfxPictureBox : GfxControl
   {
      protected Bitmap img;
      protected Color colBorder=Color.Empty;
      protected int gnBorderWidth=1;

      /// <summary>
      /// The bounds take the image's size. A null image gives 0 by 0 bounds, and Paint then draws
      /// nothing.
      /// </summary>
      public GfxPictureBox(Bitmap img,int posX,int posY,Color colTransparent):base()
      {
         this.img=img;
         if(img!=null){
            rectBounds=new Rectangle(posX,posY,img.Width,img.Height );
         }else{
            rectBounds=new Rectangle(posX,posY,0,0);
         }
         // The same color is used as the low and the high key, so only that exact color becomes
         // transparent.
         attrImage.SetColorKey(colTransparent,colTransparent);
      }

      /// <summary>
      /// A border grows the box by the border width on each side. For example, a 40x30 image with
      /// width 1 gives 42x32. Because the Width and Height setters are used, OnResize runs twice.
      /// </summary>
      private void RecalcSize()
      {
         if(img!=null){
            if(colBorder==Color.Empty){
               this.Width=img.Width;
               this.Height=img.Height;
            }else{
               this.Width=img.Width+2*gnBorderWidth;
               this.Height=img.Height+2*gnBorderWidth;
            }
         }
      }

      public Color BorderColor{
         get{return colBorder;}
         // Setting the color back to Color.Empty shrinks the box to the image size again.
         set{colBorder=value;RecalcSize();}
      }

      public int BorderWidth{
         get{return gnBorderWidth;}
      }

      public Bitmap Image{
         get{return img;}
         set{img=value;RecalcSize();}
      }

      public override void Paint(Graphics gfx)
      {
         if(!gyVisible || img==null){return;}

         if(colBorder==Color.Empty){
            // The source rectangle uses the bounds size, so the image is drawn one to one from its
            // top-left corner.
            gfx.DrawImage(img,rectBounds,0,0,rectBounds.Width,rectBounds.Height,GraphicsUnit.Pixel,attrImage);
         }else{
            Pen p=new Pen(colBorder);
            gfx.DrawRectangle(p,rectBounds);
            // The image is moved in by the border width and drawn at its natural size inside the
            // outline.
            gfx.DrawImage(img,new Rectangle(rectBounds.X+gnBorderWidth,rectBounds.Y+gnBorderWidth,img.Width,img.Height),0,0,img.Width,img.Height,GraphicsUnit.Pixel,attrImage);
            p.Dispose();
         }
      }
   }

   public class GfxButton : GfxControl
   {
      public Image imgNormal;
      protected Image imgPressed;

      public GfxButton(Image normal,Image pressed,int posX,int posY,Color colTransparent):base()
      {
         imgNormal=normal;
         imgPressed=pressed;
         // The bounds come from the normal image, and the pressed image is drawn into the same
         // rectangle starting from its top-left corner.
         rectBounds=new Rectangle(posX,posY,imgNormal.Width,imgNormal.Height);
         attrImage.SetColorKey(colTransparent,colTransparent);
      }

      public override void Paint(Graphics gfx)
      {
         if(!gyVisible){return;}

         Image img;
         // The pressed image is shown only while the press is held and the pointer is inside, so
         // dragging off the button shows the normal image again.
         if(gyIsMouseDown && gyIsMouseOverControl){
            img=imgPressed;
         }else{
            img=imgNormal;
         }
         // A new Bitmap is made for every paint, and let go after it.
         using(Bitmap bmp=new Bitmap(img)){
            gfx.DrawImage(bmp,rectBounds,0,0,rectBounds.Width,rectBounds.Height,GraphicsUnit.Pixel,attrImage);
         }
      }
   }

   public class GfxButtonImageCaption : GfxButton
   {
      private Image imgCaption;

      public GfxButtonImageCaption(Image normal,Image pressed,Image caption,int posX,int posY,Color colTransparent):base(normal,pressed,posX,posY,colTransparent)
      {
         imgCaption=caption;
      }

      public Image CaptionImage
      {
         get{return imgCaption;}
         // The new caption is shown at once through Refresh, but only when a parent is set.
         set{imgCaption=value;Refresh();}
      }

      public override void Paint(Graphics gfx)
      {
         if(!gyVisible){return;}

         base.Paint(gfx);

         // A pressed caption moves right and down by gnHiResFactor pixels. Example: a 48x48 button
         // at Left 10, Top 20 with a 16x16 caption draws it at 26,36, and when pressed with a
         // factor of 2 at 28,38.
         int nDelta=0;
         if(IsMouseDown && IsMouseOverControl){
            nDelta=GfxControl.gnHiResFactor;
         }
         // Integer division centers the caption, so an odd leftover width or height rounds toward
         // the left or top.
         Rectangle rect=new Rectangle(Left+(Width-imgCaption.Width)/2+nDelta,Top+(Height-imgCaption.Height)/2+nDelta,imgCaption.Width,imgCaption.Height);
         gfx.DrawImage(imgCaption,rect,0,0,rect.Width,rect.Height,GraphicsUnit.Pixel,attrImage);
      }
   }
}
