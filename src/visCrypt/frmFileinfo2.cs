/*
 * Shows a file's name, folder, size, creation and change times, and its archive, read-only and
 * hidden flags, and lets the user rename the file and change those three flags. The constructor
 * builds the controls, adds a one-row ListView that shows the file's icon, and calls Init to fill
 * everything from FileInfo. Saving asks for confirmation, writes the attributes first, then
 * renames, then asks the main form to refresh its list. Every way out either closes the form when
 * it was created with lDestroy set, or hides it so it can be shown again.
 */
namespace visCrypt{
   using System;
   using System.Drawing;
   using System.Windows.Forms;
   using System.IO;
   using dorlato;

   public class frmFileinfo2 : System.Windows.Forms.Form
   {
      /// <summary>
      /// This marks the root directory. A file there needs no extra separator between the directory
      /// and its new name.
      /// </summary>
      private string gsBaseDir="\\";
      private MainMenu mainMenu1;
      /// <summary>
      /// gsFullname is the path the dialog works on. Init splits it into gsFilename and
      /// gsDirectory, and saving compares the edited name against gsFilename.
      /// </summary>
      private string gsFullname="", gsFilename="", gsDirectory="";
      private Panel pnlTitle;
      private Label lblTitle;
      private MenuItem miCancel;
      private Panel pnlTop;
      private CheckBox chkArchive;
      private CheckBox chkReadonly;
      private Label lblFilename;
      private Label lblPath;
      private Label lblPathValue;
      private Label lblSizeValue;
      private Label lblSize;
      private Label lblCreateValue;
      private Label lblCreate;
      private Label lblChangeValue;
      private Label lblChange;
      private ImageList ilTemp=new ImageList();
      private CheckBox chkHidden;
      /// <summary>
      /// The attributes are read in Init. Saving changes only the three checkbox bits and writes
      /// every other flag back unchanged.
      /// </summary>
      private FileAttributes gxAttributes;
      private TextBox txtFilename;
      private MenuItem miSave;
      /// <summary>
      /// When true, leaving the dialog closes the form. When false, the dialog is only hidden.
      /// </summary>
      private bool glDestroy=false;
      /// <summary>
      /// Any checkbox click sets this, even one that toggles a box back. Name edits are detected
      /// separately by comparing texts.
      /// </summary>
      private bool glChanged=false;
      private frmMain frmMainRef;
      private ListView lvTemp;

      public frmFileinfo2(frmMain frmMainRef,string sFile,bool lDestroy)
      {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();

         dorlatoUtil.ResizeFormToHiRes(this);
         dorlatoLocalization.LocalizeObject(this);

         gsFullname=sFile;
         glDestroy=lDestroy;
         this.frmMainRef=frmMainRef;

         // A headerless, one-item ListView is used only to show the file's icon near the top left,
         // placed in units scaled by HiResFactor.
         lvTemp=new ListView();
         lvTemp.HeaderStyle=ColumnHeaderStyle.None;
         lvTemp.Items.Add(new ListViewItem(""));
         lvTemp.Location=new Point(2*dorlatoUtil.HiResFactor,2*dorlatoUtil.HiResFactor);
         lvTemp.Parent=this.pnlTop;
         lvTemp.Parent=this;
         lvTemp.View=View.Details;
         lvTemp.Columns.Add("",64,HorizontalAlignment.Left);
         lvTemp.CheckBoxes=false;
         lvTemp.BringToFront();
         lvTemp.Visible=true;

         // Init runs before the existence check. For a missing file, Init hides the form, the
         // message is shown, and the cancel path then closes or hides it.
         Init(gsFullname);

         FileInfo x=new FileInfo(gsFullname);
         if(!x.Exists){
            dorlatoUtil.MsgBox(dorlatoLocalization.Get("FileNotFound"));
            miCancel_Click(this,null);
         }

      }

      protected override void Dispose( bool disposing )
      {
         base.Dispose( disposing );
      }

      #region Vom Windows Form Designer generierter Code
      /// <summary>
      /// Erforderliche Methode für die Designerunterstützung.
      /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
      /// </summary>
      private void InitializeComponent()
      {
         this.pnlTitle = new System.Windows.Forms.Panel();
         this.mainMenu1 = new System.Windows.Forms.MainMenu();
         this.miSave = new System.Windows.Forms.MenuItem();
         this.miCancel = new System.Windows.Forms.MenuItem();
         this.lblTitle = new System.Windows.Forms.Label();
         this.lblFilename = new System.Windows.Forms.Label();
         this.chkArchive = new System.Windows.Forms.CheckBox();
         this.chkReadonly = new System.Windows.Forms.CheckBox();
         this.pnlTop = new System.Windows.Forms.Panel();
         this.lblPath = new System.Windows.Forms.Label();
         this.lblPathValue = new System.Windows.Forms.Label();
         this.lblSizeValue = new System.Windows.Forms.Label();
         this.lblSize = new System.Windows.Forms.Label();
         this.lblCreateValue = new System.Windows.Forms.Label();
         this.lblCreate = new System.Windows.Forms.Label();
         this.lblChangeValue = new System.Windows.Forms.Label();
         this.lblChange = new System.Windows.Forms.Label();
         this.chkHidden = new System.Windows.Forms.CheckBox();
         this.txtFilename = new System.Windows.Forms.TextBox();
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
         this.mainMenu1.MenuItems.Add(this.miSave);
         this.mainMenu1.MenuItems.Add(this.miCancel);
         // 
         // miSave
         // 
         this.miSave.Text = "Speichern";
         this.miSave.Click += new System.EventHandler(this.miSave_Click);
         // 
         // miCancel
         // 
         this.miCancel.Text = "Abbrechen";
         this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
         // 
         // lblTitle
         // 
         this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
         this.lblTitle.ForeColor = System.Drawing.Color.Navy;
         this.lblTitle.Location = new System.Drawing.Point(26, 6);
         this.lblTitle.Name = "lblTitle";
         this.lblTitle.Size = new System.Drawing.Size(206, 16);
         this.lblTitle.Text = "Dateiinformation";
         // 
         // lblFilename
         // 
         this.lblFilename.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.lblFilename.Location = new System.Drawing.Point(8, 40);
         this.lblFilename.Name = "lblFilename";
         this.lblFilename.Size = new System.Drawing.Size(64, 18);
         this.lblFilename.Text = "Dateiname:";
         // 
         // chkArchive
         // 
         this.chkArchive.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.chkArchive.Location = new System.Drawing.Point(8, 160);
         this.chkArchive.Name = "chkArchive";
         this.chkArchive.Size = new System.Drawing.Size(64, 16);
         this.chkArchive.TabIndex = 1;
         this.chkArchive.Text = "Archiv";
         this.chkArchive.Click += new System.EventHandler(this.chkBox_Click);
         // 
         // chkReadonly
         // 
         this.chkReadonly.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.chkReadonly.Location = new System.Drawing.Point(72, 160);
         this.chkReadonly.Name = "chkReadonly";
         this.chkReadonly.Size = new System.Drawing.Size(80, 16);
         this.chkReadonly.TabIndex = 2;
         this.chkReadonly.Text = "Nur lesen";
         this.chkReadonly.Click += new System.EventHandler(this.chkBox_Click);
         // 
         // pnlTop
         // 
         this.pnlTop.BackColor = System.Drawing.Color.White;
         this.pnlTop.Controls.Add(this.lblTitle);
         this.pnlTop.Location = new System.Drawing.Point(0, 0);
         this.pnlTop.Name = "pnlTop";
         this.pnlTop.Size = new System.Drawing.Size(240, 24);
         // 
         // lblPath
         // 
         this.lblPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.lblPath.Location = new System.Drawing.Point(8, 64);
         this.lblPath.Name = "lblPath";
         this.lblPath.Size = new System.Drawing.Size(64, 18);
         this.lblPath.Text = "Pfad:";
         // 
         // lblPathValue
         // 
         this.lblPathValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.lblPathValue.Location = new System.Drawing.Point(72, 64);
         this.lblPathValue.Name = "lblPathValue";
         this.lblPathValue.Size = new System.Drawing.Size(167, 18);
         this.lblPathValue.Text = "Pfad";
         // 
         // lblSizeValue
         // 
         this.lblSizeValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.lblSizeValue.Location = new System.Drawing.Point(72, 88);
         this.lblSizeValue.Name = "lblSizeValue";
         this.lblSizeValue.Size = new System.Drawing.Size(167, 18);
         this.lblSizeValue.Text = "Größe";
         // 
         // lblSize
         // 
         this.lblSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.lblSize.Location = new System.Drawing.Point(8, 88);
         this.lblSize.Name = "lblSize";
         this.lblSize.Size = new System.Drawing.Size(64, 18);
         this.lblSize.Text = "Größe:";
         // 
         // lblCreateValue
         // 
         this.lblCreateValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.lblCreateValue.Location = new System.Drawing.Point(72, 112);
         this.lblCreateValue.Name = "lblCreateValue";
         this.lblCreateValue.Size = new System.Drawing.Size(160, 18);
         this.lblCreateValue.Text = "Erstellt";
         // 
         // lblCreate
         // 
         this.lblCreate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.lblCreate.Location = new System.Drawing.Point(8, 112);
         this.lblCreate.Name = "lblCreate";
         this.lblCreate.Size = new System.Drawing.Size(64, 18);
         this.lblCreate.Text = "Erstellt:";
         // 
         // lblChangeValue
         // 
         this.lblChangeValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.lblChangeValue.Location = new System.Drawing.Point(72, 136);
         this.lblChangeValue.Name = "lblChangeValue";
         this.lblChangeValue.Size = new System.Drawing.Size(160, 18);
         this.lblChangeValue.Text = "Geändert";
         // 
         // lblChange
         // 
         this.lblChange.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.lblChange.Location = new System.Drawing.Point(8, 136);
         this.lblChange.Name = "lblChange";
         this.lblChange.Size = new System.Drawing.Size(64, 18);
         this.lblChange.Text = "Geändert:";
         // 
         // chkHidden
         // 
         this.chkHidden.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.chkHidden.Location = new System.Drawing.Point(152, 160);
         this.chkHidden.Name = "chkHidden";
         this.chkHidden.Size = new System.Drawing.Size(72, 16);
         this.chkHidden.TabIndex = 3;
         this.chkHidden.Text = "Versteckt";
         this.chkHidden.Click += new System.EventHandler(this.chkBox_Click);
         // 
         // txtFilename
         // 
         this.txtFilename.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
         this.txtFilename.Location = new System.Drawing.Point(72, 37);
         this.txtFilename.Name = "txtFilename";
         this.txtFilename.Size = new System.Drawing.Size(160, 19);
         this.txtFilename.TabIndex = 0;
         this.txtFilename.Text = "txtFilename";
         // 
         // frmFileinfo2
         // 
         this.AutoScaleMode =System.Windows.Forms.AutoScaleMode.Inherit;
         this.BackColor = System.Drawing.Color.WhiteSmoke;
         this.ClientSize = new System.Drawing.Size(240, 268);
         this.Controls.Add(this.txtFilename);
         this.Controls.Add(this.chkArchive);
         this.Controls.Add(this.chkReadonly);
         this.Controls.Add(this.chkHidden);
         this.Controls.Add(this.lblChangeValue);
         this.Controls.Add(this.lblChange);
         this.Controls.Add(this.lblCreateValue);
         this.Controls.Add(this.lblCreate);
         this.Controls.Add(this.lblSizeValue);
         this.Controls.Add(this.lblSize);
         this.Controls.Add(this.lblPathValue);
         this.Controls.Add(this.lblPath);
         this.Controls.Add(this.lblFilename);
         this.Controls.Add(this.pnlTitle);
         this.Controls.Add(this.pnlTop);
         this.Menu = this.mainMenu1;
         this.Name = "frmFileinfo2";
         this.Text = "visCrypt - Dateiinfo";
         this.Resize += new System.EventHandler(this.frmFileinfo2_Resize);
         this.pnlTop.ResumeLayout(false);
         this.ResumeLayout(false);

      }
      #endregion

      private void Init(string sFile)
      {

         FileInfo f=new FileInfo(sFile);
         bool lIcon=false;
         int nIndex=0;
         if(f.Exists){
            gsFilename=f.Name;
            gsDirectory=f.DirectoryName;

            txtFilename.Text=gsFilename;
            // When no system icon is found, a bundled image is used instead. The crypt image is
            // chosen when the upper-cased name ends with frmMain.gsVCExtensionExt.
            Icon i=SystemIcon.GetIcon(sFile,true,ref lIcon,ref nIndex);
            Image img;
            if(i==null){
               img=null;
               if(gsFilename.ToUpper().EndsWith(frmMain.gsVCExtensionExt)){
                  img=dorlatoUtil.LoadImageRes("document_crypt.png");
               }else{
                  img=dorlatoUtil.LoadImageRes("document.png");
               }
               // The ImageList size is taken from the image, so the icon is not scaled.
               ilTemp.ImageSize=img.Size;
               ilTemp.Images.Add(img);
            }else{
               ilTemp.ImageSize=new Size(i.Width,i.Height);
               ilTemp.Images.Add(i);
            }
            lvTemp.SmallImageList=ilTemp;
            // The list is made 5*HiResFactor larger than the icon in each direction so the whole
            // icon stays visible.
            lvTemp.Size=new Size(ilTemp.ImageSize.Width+5*dorlatoUtil.HiResFactor,ilTemp.ImageSize.Height+5*dorlatoUtil.HiResFactor);
            lvTemp.Items[0].ImageIndex=0;

            // The folder text is shortened to fit the label width, and the resize handler shortens
            // it again when that width changes.
            lblPathValue.Text=frmMain.GetDirHeader(this,gsDirectory,lblPathValue.Width,lblPath.Font);

            // The formatted size is followed by the exact byte count in parentheses.
            lblSizeValue.Text=frmMain.MakeFileSizeString(f.Length)+" ("+f.Length.ToString()+" Byte)";

            lblCreateValue.Text=f.CreationTime.ToShortDateString()+" "+f.CreationTime.ToLongTimeString();
            lblChangeValue.Text=f.LastWriteTime.ToShortDateString()+" "+f.LastWriteTime.ToLongTimeString();

            this.gxAttributes=f.Attributes;
            // Each checkbox reflects its own flag. For example, a file with only ReadOnly set
            // checks just chkReadonly.
            chkArchive.Checked=(gxAttributes&FileAttributes.Archive)==FileAttributes.Archive;
            chkReadonly.Checked=(gxAttributes&FileAttributes.ReadOnly)==FileAttributes.ReadOnly;
            chkHidden.Checked=(gxAttributes&FileAttributes.Hidden)==FileAttributes.Hidden;

            // On small smartphone screens the text uses Tahoma 9. The read-only and hidden boxes
            // are moved left, and two boxes are narrowed to 80 percent (for example 80 becomes
            // 64), so all three fit on one row.
            if(dorlatoUtil.ScreenSmartphoneSmall){
               Font fntDefault=new Font("Tahoma",9,FontStyle.Regular);

               txtFilename.Font=fntDefault;

               lblChange.Font=fntDefault;
               lblChangeValue.Font=fntDefault;
               lblCreate.Font=fntDefault;
               lblCreateValue.Font=fntDefault;

               lblFilename.Font=fntDefault;
               lblPath.Font=fntDefault;
               lblPathValue.Font=fntDefault;
               lblSize.Font=fntDefault;
               lblSizeValue.Font=fntDefault;

               chkReadonly.Left-=14*dorlatoUtil.HiResFactor;
               chkHidden.Left-=32*dorlatoUtil.HiResFactor;

               chkArchive.Width=(int)(chkArchive.Width*0.8);
               chkReadonly.Width=(int)(chkReadonly.Width*0.8);
            }

         }else{
            this.Hide();
         }

      }

      private void miCancel_Click(object sender, System.EventArgs e)
      {
         if(glDestroy){
            Close();
         }else{
            this.Hide();
         }
      }

      private void miOK_Click(object sender, System.EventArgs e)
      {
         if(glDestroy){
            Close();
         }else{
            this.Hide();
         }
      }

      private void frmFileinfo2_Resize(object sender, System.EventArgs e)
      {
         pnlTop.Width=this.Width;
         pnlTitle.Width=this.Width;
         // The edit box and the folder label stretch with the form but keep a right margin of
         // 5*HiResFactor. The folder text is then shortened again for the new width.
         txtFilename.Width=this.Width-txtFilename.Left-5*dorlatoUtil.HiResFactor;
         lblPathValue.Width=this.Width-lblPathValue.Left-5*dorlatoUtil.HiResFactor;
         lblPathValue.Text=frmMain.GetDirHeader(this,gsDirectory,lblPathValue.Width,lblPath.Font);
      }

      private void miSave_Click(object sender, System.EventArgs e)
      {

         // When nothing changed, no question is asked and the dialog is simply left. Answering No
         // returns at once and keeps the dialog open with its edits.
         if(glChanged || txtFilename.Text!=gsFilename){

            DialogResult r=dorlatoUtil.MsgBox(dorlatoLocalization.Get(this,"SaveAction"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
            if(r==DialogResult.Yes){

               // The checkbox states are merged into the stored attributes, one flag at a time, by
               // setting or clearing that bit.
               if(chkArchive.Checked){
                  gxAttributes|=FileAttributes.Archive;
               }else{
                  gxAttributes&=~FileAttributes.Archive;
               }
               if(chkReadonly.Checked){
                  gxAttributes|=FileAttributes.ReadOnly;
               }else{
                  gxAttributes&=~FileAttributes.ReadOnly;
               }
               if(chkHidden.Checked){
                  gxAttributes|=FileAttributes.Hidden;
               }else{
                  gxAttributes&=~FileAttributes.Hidden;
               }

               FileInfo f=new FileInfo(gsFullname);

               // The attributes are written before the rename, so they are already applied even if
               // the rename is refused below.
               f.Attributes=gxAttributes;
               f.Refresh();
               if(txtFilename.Text!=gsFilename){
                  // A name that is taken or not allowed is refused, and the dialog stays open.
                  try{
                     // When the directory is the root, the name is appended directly. Otherwise a
                     // separator is put in between.
                     if(gsDirectory==gsBaseDir){
                        f.MoveTo(gsDirectory+txtFilename.Text);
                     }else{
                        f.MoveTo(gsDirectory+"\\"+txtFilename.Text);
                     }
                  }catch{
                     dorlatoUtil.MsgBoxErr(String.Format(dorlatoLocalization.Get(this,"RenameFailed"),txtFilename.Text));
                     return;
                  }
                  // The dialog, shown again, works on the file under its new name.
                  gsFullname=f.FullName;
                  gsFilename=f.Name;
               }

               dorlatoUtil.SIPEnabled=false;
               // The main form's list is refreshed through Invoke on that form's thread, and only
               // when the dialog is kept for reuse and a main form was given.
               if(frmMainRef!=null && !glDestroy){
                  frmMainRef.Invoke(new EventHandler(frmMainRef.RefreshListView));
               }
            }else{
               return;
            }
         }

         if(glDestroy){
            Close();
         }else{
            this.Hide();
         }

      }

      /// <summary>
      /// Every checkbox shares this handler. It only records that something changed, and
      /// miSave_Click reads the actual states.
      /// </summary>
      private void chkBox_Click(object sender, System.EventArgs e)
      {
         glChanged=true;
      }

   }
}
