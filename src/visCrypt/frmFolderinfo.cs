/*
 * Shows details of one folder: name, parent path, total size, file and folder counts, creation and
 * change times, and an icon that reflects how many files carry the encrypted extension. Init fills
 * the labels from DirectoryInfo with zero placeholders, queues a FolderInfo in qInData and starts
 * a worker thread. The worker walks the tree recursively, adding into that one FolderInfo. After
 * each subfolder, and once at the end, it puts a snapshot in qOutData and invokes UpdateInfo on
 * the UI thread, which dequeues it and refreshes the labels. Because Invoke waits for UpdateInfo,
 * each enqueued snapshot is consumed before the worker goes on.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace visCrypt
{
    public class frmFolderinfo : Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Panel pnlTitle;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.MenuItem miCancel;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Label lblFilename;
        private System.Windows.Forms.Label lblFilenameValue;
        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.Label lblPathValue;
        private System.Windows.Forms.Label lblSizeValue;
        private System.Windows.Forms.Label lblSize;
        private System.Windows.Forms.Label lblCreateValue;
        private System.Windows.Forms.Label lblCreate;
        private System.Windows.Forms.Label lblChangeValue;
        private System.Windows.Forms.Label lblChange;
        private System.Windows.Forms.Label lblContentValue;
        private System.Windows.Forms.Label lblContent;
        /// <summary>
        /// When true, the cancel menu closes the form; when false it only hides it.
        /// </summary>
        private bool glDestroy;
        /// <summary>
        /// Holds the start FolderInfo handed from Init to the worker thread.
        /// </summary>
        private Queue qInData;
        /// <summary>
        /// Carries FolderInfo snapshots from the worker to UpdateInfo on the UI thread.
        /// </summary>
        private Queue qOutData;

        /// <summary>
        /// Header-less list view with one item, used only to show the folder icon; ImageIndex 0, 1
        /// or 2 selects plain, partly encrypted or fully encrypted.
        /// </summary>
        private System.Windows.Forms.ListView lvTemp;

        private String gsFilename = "";
        private String gsFolders = "";
        private String gsFiles = "";
        /// <summary>
        /// Parent path of the shown folder, ending in a separator; kept so the path label can be
        /// refitted on resize.
        /// </summary>
        private String gsDirectory = "";

        /// <summary>
        /// sFile is the folder path to inspect; lDestroy decides whether cancel closes or hides the
        /// form.
        /// </summary>
        public frmFolderinfo(frmMain frmMainRef, String sFile, bool lDestroy)
        {
            InitializeComponent();

            dorlato.dorlatoUtil.ResizeFormToHiRes(this);
            dorlato.dorlatoLocalization.LocalizeObject(this);

            lvTemp = new ListView();
            lvTemp.HeaderStyle = ColumnHeaderStyle.None;
            // The single empty item exists only to carry the icon.
            lvTemp.Items.Add(new ListViewItem(""));
            lvTemp.Location = new Point(2 * dorlato.dorlatoUtil.HiResFactor, 2 * dorlato.dorlatoUtil.HiResFactor);
            lvTemp.Parent = pnlTop;
            lvTemp.Parent = this;
            lvTemp.View = View.Details;
            lvTemp.Columns.Add("", 64, HorizontalAlignment.Left);
            lvTemp.CheckBoxes = false;
            lvTemp.BringToFront();
            lvTemp.Visible = true;

            ImageList imgList = new ImageList();
            float fScaleFactor = dorlato.dorlatoUtil.DPIFactor;
            // Shrinks the image size by the DPI factor, for example a 16x16 default becomes 8x8 at
            // factor 2.
            if (fScaleFactor != 1.0f)
                imgList.ImageSize = new Size((int)(imgList.ImageSize.Width / fScaleFactor), (int)(imgList.ImageSize.Height / fScaleFactor));
            // The order of these three adds fixes the indices 0, 1 and 2 that UpdateInfo relies
            // on.
            imgList.Images.Add(dorlato.dorlatoUtil.LoadImageRes("folder.png"));
            imgList.Images.Add(dorlato.dorlatoUtil.LoadImageRes("partcryptedfolder.png"));
            imgList.Images.Add(dorlato.dorlatoUtil.LoadImageRes("cryptedfolder.png"));
            
            lvTemp.SmallImageList = imgList;
            lvTemp.Size = new Size(imgList.ImageSize.Width + 5 * dorlato.dorlatoUtil.HiResFactor, imgList.ImageSize.Height + 5 * dorlato.dorlatoUtil.HiResFactor);
            lvTemp.Items[0].ImageIndex = 0;
            
            gsFilename = sFile;
            gsFiles = dorlato.dorlatoLocalization.Get(this, "Files");
            gsFolders = dorlato.dorlatoLocalization.Get(this, "Folders");
            glDestroy = lDestroy;
            qInData = new Queue();
            qOutData = new Queue();
            
            // Runs last because Init reads gsFiles and gsFolders and enqueues into qInData, which
            // must already exist.
            this.Init(gsFilename);
        }

        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {            
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblFilename = new System.Windows.Forms.Label();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.lblFilenameValue = new System.Windows.Forms.Label();
            this.lblPath = new System.Windows.Forms.Label();
            this.lblPathValue = new System.Windows.Forms.Label();
            this.lblSizeValue = new System.Windows.Forms.Label();
            this.lblSize = new System.Windows.Forms.Label();
            this.lblCreateValue = new System.Windows.Forms.Label();
            this.lblCreate = new System.Windows.Forms.Label();
            this.lblChangeValue = new System.Windows.Forms.Label();
            this.lblChange = new System.Windows.Forms.Label();
            this.lblContentValue = new System.Windows.Forms.Label();
            this.lblContent = new System.Windows.Forms.Label();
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
            // 
            // miCancel
            // 
            this.miCancel.Text = "Abbrechen";
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9.0F, System.Drawing.FontStyle.Bold);
            this.lblTitle.ForeColor = System.Drawing.Color.Navy;
            this.lblTitle.Location = new System.Drawing.Point(26,6);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(210, 16);
            this.lblTitle.Text = "Ordnerinformation";
            // 
            // lblFilename
            // 
            this.lblFilename.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblFilename.Location = new System.Drawing.Point(8, 30);
            this.lblFilename.Name = "lblFilename";
            this.lblFilename.Size = new System.Drawing.Size(48, 18);
            this.lblFilename.Text = "Name:";
            // 
            // pnlTop
            // 
            this.pnlTop.BackColor = System.Drawing.Color.White;
            this.pnlTop.Controls.Add(lblTitle);
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(240, 24);
            // 
            // lblFilenameValue
            // 
            this.lblFilenameValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblFilenameValue.Location = new System.Drawing.Point(64, 30);
            this.lblFilenameValue.Name = "lblFilenameValue";
            this.lblFilenameValue.Size = new System.Drawing.Size(168, 18);
            this.lblFilenameValue.Text = "Name";
            // 
            // lblPath
            // 
            this.lblPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblPath.Location = new System.Drawing.Point(8, 49);
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(40, 18);
            this.lblPath.Text = "Pfad:";
            // 
            // lblPathValue
            // 
            this.lblPathValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblPathValue.Location = new System.Drawing.Point(64, 49);
            this.lblPathValue.Name = "lblPathValue";
            this.lblPathValue.Size = new System.Drawing.Size(168, 18);
            this.lblPathValue.Text = "Pfad";
            // 
            // lblSizeValue
            // 
            this.lblSizeValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblSizeValue.Location = new System.Drawing.Point(64, 68);
            this.lblSizeValue.Name = "lblSizeValue";
            this.lblSizeValue.Size = new System.Drawing.Size(168, 18);
            this.lblSizeValue.Text = "Größe";
            // 
            // lblSize
            // 
            this.lblSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblSize.Location = new System.Drawing.Point(8, 68);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(40, 18);
            this.lblSize.Text = "Größe:";
            // 
            // lblCreateValue
            // 
            this.lblCreateValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblCreateValue.Location = new System.Drawing.Point(64, 106);
            this.lblCreateValue.Name = "lblCreateValue";
            this.lblCreateValue.Size = new System.Drawing.Size(168, 18);
            this.lblCreateValue.Text = "Erstellt";
            // 
            // lblCreate
            // 
            this.lblCreate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblCreate.Location = new System.Drawing.Point(8, 106);
            this.lblCreate.Name = "lblCreate";
            this.lblCreate.Size = new System.Drawing.Size(56, 18);
            this.lblCreate.Text = "Erstellt:";
            // 
            // lblChangeValue
            // 
            this.lblChangeValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblChangeValue.Location = new System.Drawing.Point(64, 125);
            this.lblChangeValue.Name = "lblChangeValue";
            this.lblChangeValue.Size = new System.Drawing.Size(168, 18);
            this.lblChangeValue.Text = "Geändert";
            // 
            // lblChange
            // 
            this.lblChange.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblChange.Location = new System.Drawing.Point(8, 125);
            this.lblChange.Name = "lblChange";
            this.lblChange.Size = new System.Drawing.Size(56, 18);
            this.lblChange.Text = "Geändert:";
            // 
            // lblContentValue
            // 
            this.lblContentValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblContentValue.Location = new System.Drawing.Point(64, 87);
            this.lblContentValue.Name = "lblContentValue";
            this.lblContentValue.Size = new System.Drawing.Size(168, 18);
            this.lblContentValue.Text = "Inhalt";
            // 
            // lblContent
            // 
            this.lblContent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblContent.Location = new System.Drawing.Point(8, 87);
            this.lblContent.Name = "lblContent";
            this.lblContent.Size = new System.Drawing.Size(56, 18);
            this.lblContent.Text = "Inhalt:";
            // 
            // frmFolderinfo
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.lblContent);
            this.Controls.Add(this.lblContentValue);
            this.Controls.Add(this.lblChangeValue);
            this.Controls.Add(this.lblChange);
            this.Controls.Add(this.lblCreateValue);
            this.Controls.Add(this.lblCreate);
            this.Controls.Add(this.lblSizeValue);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.lblPathValue);
            this.Controls.Add(this.lblPath);
            this.Controls.Add(this.lblFilenameValue);
            this.Controls.Add(this.lblFilename);
            this.Controls.Add(this.pnlTitle);
            this.Controls.Add(this.pnlTop);
            this.Menu = this.mainMenu1;
            this.Name = "frmFolderinfo";
            this.Text = "visCrypt - Ordnerinfo";
            this.Resize += new System.EventHandler(this.frmFolderinfo_Resize);
            this.pnlTop.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void Init(String sFolder)
        {
            DirectoryInfo di = new System.IO.DirectoryInfo(sFolder);

            // Keeps everything up to and including the last slash or backslash, for example
            // "\Docs\Photos" gives "\Docs\".
            gsDirectory = di.FullName.Substring(0, di.FullName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            lblFilenameValue.Text = "\\" + di.Name;
            lblPathValue.Text = frmMain.GetDirHeader(this, gsDirectory, lblPathValue.Width, lblPath.Font);
            // Placeholders until the worker reports the real totals.
            lblSizeValue.Text = "0B (" + 0 + " Byte)";
            lblContentValue.Text = "0 " + gsFiles + ", 0 " + gsFolders;
            lblCreateValue.Text = di.CreationTime.ToShortDateString() + " " + di.CreationTime.ToLongTimeString();
            lblChangeValue.Text = di.LastWriteTime.ToShortDateString() + " " + di.LastWriteTime.ToLongTimeString();

            if (dorlato.dorlatoUtil.ScreenSmartphoneSmall == true)
            {
                Font f = new Font("Tahoma", 9.0F, FontStyle.Regular);

                lblContent.Font = f;
                lblContentValue.Font = f;
                lblFilename.Font = f;
                lblFilenameValue.Font = f;
                lblChange.Font = f;
                lblChangeValue.Font = f;
                lblCreate.Font = f;
                lblCreateValue.Font = f;                
                lblPath.Font = f;
                lblPathValue.Font = f;                
                lblSize.Font = f;
                lblSizeValue.Font = f;                                   
            }

            // Only this one object is queued, so the worker's single Dequeue finds it.
            FolderInfo fi = new FolderInfo(gsDirectory, di.Name, false, -1);
            qInData.Enqueue(fi);

            // Started after the enqueue, so the worker never dequeues from an empty queue.
            System.Threading.Thread t = new Thread(new ThreadStart(FetchFolderInfo));
            t.Start();
        }

        private void FetchFolderInfo()
        {
            FolderInfo fi = (FolderInfo)qInData.Dequeue();         
            if (fi != null)
            {
                // The base directory already ends in a separator (see Init), so none is added.
                GetFolderInfo(fi.sBaseDir + fi.sFolderName, fi);
            }
            // The final totals are queued even after the last subfolder snapshot, so files at the
            // top level are shown too.
            qOutData.Enqueue(fi);

            // Invoke runs UpdateInfo on the UI thread and blocks until it returns. A form closed
            // during the scan has nothing left to show, and the worker just ends.
            try
            {
                this.Invoke(new EventHandler(UpdateInfo));
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread and shows one snapshot per call. The icon changes only when at
        /// least one file is encrypted: 3 of 3 encrypted gives index 2, 1 of 3 gives index 1, and 0
        /// leaves the plain icon.
        /// </summary>
        public void UpdateInfo(object sender, EventArgs e)
        {
            if (qOutData.Count > 0)
            {
                FolderInfo fi = (FolderInfo)qOutData.Dequeue();
                lblSizeValue.Text = frmMain.MakeFileSizeString(fi.lSpaceUsed) + " (" + fi.lSpaceUsed.ToString() + " Byte)";
                lblContentValue.Text = fi.iFileCountTotal.ToString() + " " + gsFiles + ", " + fi.iFolderCount.ToString() + " " + gsFolders;

                if (fi.iFileCountEncrypted > 0)
                {
                    if (fi.iFileCountEncrypted == fi.iFileCountTotal)
                    {
                        lvTemp.Items[0].ImageIndex = 2;
                    }
                    else
                    {
                        lvTemp.Items[0].ImageIndex = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk that adds every count into the same xFolder, so totals are cumulative
        /// over the whole tree. An exception stops the listing of the current directory and is
        /// logged; counts already added remain.
        /// </summary>
        private void GetFolderInfo(String sDir, FolderInfo xFolder)
        {            
            try
            {
                DirectoryInfo di = new DirectoryInfo(sDir);
                foreach (System.IO.FileSystemInfo pi in di.GetFileSystemInfos())
                {
                    // Any entry carrying the Directory attribute is treated as a folder.
                    if ((pi.Attributes & (System.IO.FileAttributes.Directory | System.IO.FileAttributes.Temporary)) ==
                        (System.IO.FileAttributes.Directory | System.IO.FileAttributes.Temporary) ||
                        (pi.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                    {
                        if (pi.Name != "..")
                        {
                            xFolder.iFolderCount++;
                            // Recurses before the snapshot, so each snapshot includes the whole
                            // subtree just finished.
                            this.GetFolderInfo(sDir + "\\" + pi.Name, xFolder);

                            // A clone is sent so the UI reads a fixed copy while the worker keeps
                            // adding to xFolder.
                            FolderInfo fi = (FolderInfo)xFolder.Clone();
                            qOutData.Enqueue(fi);

                            this.Invoke(new EventHandler(UpdateInfo));                            
                        }
                    }
                    else
                    {
                        System.IO.FileInfo fi = new FileInfo(pi.FullName);
                        // Hidden files add neither to the size nor to any count.
                        if (fi != null && (fi.Attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden)
                        {
                            xFolder.lSpaceUsed += fi.Length;
                            xFolder.iFileCountTotal++;

                            // The extension, including its dot, is upper-cased before comparing; a
                            // match counts the file as encrypted.
                            if (fi.Extension.ToUpper() != frmMain.gsVCExtensionExt)
                            {
                                xFolder.iFileCountDecrypted++;
                            }
                            else
                            {
                                xFolder.iFileCountEncrypted++;
                            }
                        }
                    }
                }
            }
            catch
            {
                frmMain.AddLogging("Error reading data from: " + sDir);
            }
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            if (glDestroy)
            {
                Close();
            }
            else
            {
                Hide();
            }            
        }

        private void miOK_Click(object sender, EventArgs e)
        {
            if (glDestroy)
            {
                Close();
            }
            else
            {
                Hide();
            }            
        }



        /// <summary>
        /// Stretches the header panels and value labels to the form width, leaving a right margin
        /// of 5 high-resolution units.
        /// </summary>
        private void frmFolderinfo_Resize(object sender, System.EventArgs e)
        {            
            this.pnlTop.Width = this.Width;
            this.pnlTitle.Width = this.Width;
            this.lblFilenameValue.Width = this.Width - lblFilenameValue.Left - 5 * dorlato.dorlatoUtil.HiResFactor;            
            this.lblPathValue.Width = this.Width - lblPathValue.Left - 5 * dorlato.dorlatoUtil.HiResFactor;
            // The path text is fitted to the label width, so it is rebuilt after the width
            // changes.
            lblPathValue.Text = frmMain.GetDirHeader(this, gsDirectory, lblPathValue.Width, lblPath.Font);
        }        
    }
}
