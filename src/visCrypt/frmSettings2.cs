/*
 * A three-step settings wizard: Init places the designer's controls on three stacked panels
 * (general, list view, filter) and loads every value from Config. SetMode shows one panel at a
 * time. The OK menu item moves forward a step; Cancel moves back a step, or closes from step 1.
 * Only OK on step 3 writes the controls back to Config. ChangeSettings resets the step and the
 * glChanged flag, shows the form modally and returns glChanged, which is set by saving or by
 * picking a colour and cleared by Cancel from step 1.
 */
namespace visCrypt
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using dorlato;

	/// <summary>
	/// Summary description for frmSettings.
	/// </summary>
  public class frmSettings2 : System.Windows.Forms.Form
  {
    /// <summary>
    /// Modus des aktuellen Dialoges (General, ListView oder Filter)
    /// </summary>
    private int giMode = 1;

    private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.Panel pnlTitle;
    private System.Windows.Forms.Label lblTitle;
    private System.Windows.Forms.MenuItem miCancel;
    private System.Windows.Forms.Panel pnlTop;
    /// <summary>
    /// The three panels are created in Init, not in InitializeComponent, so they are null until
    /// Init runs; the Resize handler checks them for null for that reason.
    /// </summary>
    private System.Windows.Forms.Panel pnlGeneral;
    private System.Windows.Forms.Panel pnlListView;
    private System.Windows.Forms.Panel pnlFilter;
    private System.Windows.Forms.Label lblLanguage;
    private System.Windows.Forms.ComboBox cboLanguage ;
    private System.Windows.Forms.ComboBox cboFontSize;
    private System.Windows.Forms.Label lblShutdown;
    private System.Windows.Forms.ComboBox cboShutdown;
    private System.Windows.Forms.MenuItem miOK;
    private System.Windows.Forms.Label lblFontsize;
    private System.Windows.Forms.CheckBox chkInstantReencrypt;
    private System.Windows.Forms.CheckBox chkEnableLogging;
    private System.Windows.Forms.CheckBox chkDelete;
    private System.Windows.Forms.CheckBox chkSafeDelete;
    private System.Windows.Forms.CheckBox chkExecute;
    private System.Windows.Forms.CheckBox chkFontBold;
    private System.Windows.Forms.CheckBox chkDateColVisible;
    private System.Windows.Forms.Label lblFontColor ;
    private System.Windows.Forms.TextBox txtColor ;
    private System.Windows.Forms.CheckBox chkSizeColVisible;
    private System.Windows.Forms.CheckBox chkColsizeMode;
    private System.Windows.Forms.Label lblFilterListView;
    private System.Windows.Forms.Label lblFilterFolder;
    private System.Windows.Forms.CheckBox chkListViewInclude;
    private System.Windows.Forms.CheckBox chkListViewExclude;
    private System.Windows.Forms.CheckBox chkFolderInclude;
    private System.Windows.Forms.CheckBox chkFolderExclude;
    private System.Windows.Forms.TextBox txtListViewInclude;
    private System.Windows.Forms.TextBox txtListViewExclude;
    private System.Windows.Forms.TextBox txtFolderInclude;
    private System.Windows.Forms.TextBox txtFolderExclude;

    /// <summary>
    /// Zeitschalter für das erneute Verschlüsseln in MSek.
    /// </summary>
    private int iReencryptTimer;

    /// <summary>
    /// Zeit ohne Aktion. Danach wieder Verschlüsseln in MSek.
    /// </summary>
    private int iReencryptTimeOut;

    /// <summary>
    /// Die Daten haben sich geändert.
    /// </summary>
    private bool glChanged = false;

		/// <summary>
		/// Init must follow InitializeComponent because it moves the controls created there onto
		/// the panels. Scaling and localization run after Init, so the panels already hold their
		/// controls at that point.
		/// </summary>
		public frmSettings2()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Init();

      dorlato.dorlatoUtil.ResizeFormToHiRes(this);
      dorlato.dorlatoLocalization.LocalizeObject(this);
		}

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
	  this.pnlTitle = new System.Windows.Forms.Panel();
	  this.mainMenu1 = new System.Windows.Forms.MainMenu();
	  this.miOK = new System.Windows.Forms.MenuItem();
	  this.miCancel = new System.Windows.Forms.MenuItem();
	  this.lblTitle = new System.Windows.Forms.Label();
	  this.pnlTop = new System.Windows.Forms.Panel();
	  this.lblLanguage = new System.Windows.Forms.Label();
	  this.cboLanguage = new System.Windows.Forms.ComboBox();
	  this.cboFontSize = new System.Windows.Forms.ComboBox();
	  this.lblShutdown = new System.Windows.Forms.Label();
	  this.cboShutdown = new System.Windows.Forms.ComboBox();
	  this.chkInstantReencrypt = new System.Windows.Forms.CheckBox();
	  this.chkEnableLogging = new System.Windows.Forms.CheckBox();
	  this.chkDelete = new System.Windows.Forms.CheckBox();
	  this.chkSafeDelete = new System.Windows.Forms.CheckBox();
	  this.chkExecute = new System.Windows.Forms.CheckBox();
	  this.chkColsizeMode = new System.Windows.Forms.CheckBox();
	  this.txtColor = new System.Windows.Forms.TextBox();
	  this.lblFontColor = new System.Windows.Forms.Label();
	  this.chkSizeColVisible = new System.Windows.Forms.CheckBox();
	  this.chkDateColVisible = new System.Windows.Forms.CheckBox();
	  this.chkFontBold = new System.Windows.Forms.CheckBox();
	  this.lblFontsize = new System.Windows.Forms.Label();
	  this.lblFilterListView = new System.Windows.Forms.Label();
	  this.lblFilterFolder = new System.Windows.Forms.Label();
	  this.chkListViewInclude = new System.Windows.Forms.CheckBox();
	  this.chkListViewExclude = new System.Windows.Forms.CheckBox();
	  this.chkFolderInclude = new System.Windows.Forms.CheckBox();
	  this.chkFolderExclude = new System.Windows.Forms.CheckBox();
	  this.txtListViewInclude = new System.Windows.Forms.TextBox();
	  this.txtListViewExclude = new System.Windows.Forms.TextBox();
	  this.txtFolderInclude = new System.Windows.Forms.TextBox();
	  this.txtFolderExclude = new System.Windows.Forms.TextBox();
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
	  this.mainMenu1.MenuItems.Add(this.miOK);
	  this.mainMenu1.MenuItems.Add(this.miCancel);
	  // 
	  // miOK
	  // 
	  this.miOK.Text = "Speichern";
	  this.miOK.Click += new System.EventHandler(this.miOK_Click);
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
	  this.lblTitle.Location = new System.Drawing.Point(8, 4);
	  this.lblTitle.Name = "lblTitle";
	  this.lblTitle.Size = new System.Drawing.Size(224, 20);
	  this.lblTitle.Text = "Einstellungen";
	  // 
	  // pnlTop
	  // 
	  this.pnlTop.BackColor = System.Drawing.Color.White;
	  this.pnlTop.Controls.Add(this.lblTitle);
	  this.pnlTop.Location = new System.Drawing.Point(0, 0);
	  this.pnlTop.Name = "pnlTop";
	  this.pnlTop.Size = new System.Drawing.Size(240, 24);
	  // 
	  // lblLanguage
	  // 
	  this.lblLanguage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.lblLanguage.Location = new System.Drawing.Point(6, 31);
	  this.lblLanguage.Name = "lblLanguage";
	  this.lblLanguage.Size = new System.Drawing.Size(96, 18);
	  this.lblLanguage.Text = "Sprache:";
	  // 
	  // cboLanguage
	  // 
	  this.cboLanguage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.cboLanguage.Location = new System.Drawing.Point(110, 28);
	  this.cboLanguage.Name = "cboLanguage";
	  this.cboLanguage.Size = new System.Drawing.Size(120, 21);
	  this.cboLanguage.TabIndex = 0;
	  // 
	  // cboFontSize
	  // 
	  this.cboFontSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.cboFontSize.Location = new System.Drawing.Point(110, 52);
	  this.cboFontSize.Name = "cboFontSize";
	  this.cboFontSize.Size = new System.Drawing.Size(120, 21);
	  this.cboFontSize.TabIndex = 0;
	  // 
	  // lblShutdown
	  // 
	  this.lblShutdown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.lblShutdown.Location = new System.Drawing.Point(6, 55);
	  this.lblShutdown.Name = "lblShutdown";
	  this.lblShutdown.Size = new System.Drawing.Size(104, 18);
	  this.lblShutdown.Text = "Ausschalten nach:";
	  // 
	  // cboShutdown
	  // 
	  this.cboShutdown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.cboShutdown.Location = new System.Drawing.Point(110, 52);
	  this.cboShutdown.Name = "cboShutdown";
	  this.cboShutdown.Size = new System.Drawing.Size(120, 21);
	  this.cboShutdown.TabIndex = 0;
	  // 
	  // chkInstantReencrypt
	  // 
	  this.chkInstantReencrypt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkInstantReencrypt.Location = new System.Drawing.Point(6, 98);
	  this.chkInstantReencrypt.Name = "chkInstantReencrypt";
	  this.chkInstantReencrypt.Size = new System.Drawing.Size(216, 18);
	  this.chkInstantReencrypt.TabIndex = 0;
	  this.chkInstantReencrypt.Text = "Datei direkt wieder verschlüsseln";
	  // 
	  // chkEnableLogging
	  // 
	  this.chkEnableLogging.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkEnableLogging.Location = new System.Drawing.Point(6, 154);
	  this.chkEnableLogging.Name = "chkEnableLogging";
	  this.chkEnableLogging.Size = new System.Drawing.Size(216, 18);
	  this.chkEnableLogging.TabIndex = 0;
	  this.chkEnableLogging.Text = "Logging einschalten";
	  // 
	  // chkDelete
	  // 
	  this.chkDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkDelete.Location = new System.Drawing.Point(6, 122);
	  this.chkDelete.Name = "chkDelete";
	  this.chkDelete.Size = new System.Drawing.Size(222, 16);
	  this.chkDelete.TabIndex = 0;
	  this.chkDelete.Text = "Originaldatei nach Verarbeitung löschen";
	  // 
	  // chkSafeDelete
	  // 
	  this.chkSafeDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkSafeDelete.Location = new System.Drawing.Point(6, 138);
	  this.chkSafeDelete.Name = "chkSafeDelete";
	  this.chkSafeDelete.Size = new System.Drawing.Size(222, 16);
	  this.chkSafeDelete.TabIndex = 0;
	  this.chkSafeDelete.Text = "Originaldatei sicher löschen";
	  // 
	  // chkExecute
	  // 
	  this.chkExecute.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkExecute.Location = new System.Drawing.Point(6, 82);
	  this.chkExecute.Name = "chkExecute";
	  this.chkExecute.Size = new System.Drawing.Size(216, 16);
	  this.chkExecute.TabIndex = 0;
	  this.chkExecute.Text = "Datei nach Entschlüsselung starten";
	  // 
	  // chkColsizeMode
	  // 
	  this.chkColsizeMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkColsizeMode.Location = new System.Drawing.Point(6, 140);
	  this.chkColsizeMode.Name = "chkColsizeMode";
	  this.chkColsizeMode.Size = new System.Drawing.Size(225, 16);
	  this.chkColsizeMode.TabIndex = 0;
	  this.chkColsizeMode.Text = "Spaltenbreite automatisch anpassen";
	  // 
	  // txtColor
	  // 
	  this.txtColor.BackColor = System.Drawing.Color.Black;
	  this.txtColor.Location = new System.Drawing.Point(112, 50);
	  this.txtColor.Name = "txtColor";
	  this.txtColor.Size = new System.Drawing.Size(115, 21);
	  this.txtColor.TabIndex = 0;
	  this.txtColor.GotFocus += new System.EventHandler(this.txtColor_GotFocus);
	  // 
	  // lblFontColor
	  // 
	  this.lblFontColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.lblFontColor.Location = new System.Drawing.Point(6, 54);
	  this.lblFontColor.Name = "lblFontColor";
	  this.lblFontColor.Size = new System.Drawing.Size(104, 18);
	  this.lblFontColor.Text = "Schriftfarbe:";
	  // 
	  // chkSizeColVisible
	  // 
	  this.chkSizeColVisible.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkSizeColVisible.Location = new System.Drawing.Point(6, 104);
	  this.chkSizeColVisible.Name = "chkSizeColVisible";
	  this.chkSizeColVisible.Size = new System.Drawing.Size(154, 16);
	  this.chkSizeColVisible.TabIndex = 0;
	  this.chkSizeColVisible.Text = "Größespalte sichtbar";
	  // 
	  // chkDateColVisible
	  // 
	  this.chkDateColVisible.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkDateColVisible.Location = new System.Drawing.Point(6, 122);
	  this.chkDateColVisible.Name = "chkDateColVisible";
	  this.chkDateColVisible.Size = new System.Drawing.Size(154, 16);
	  this.chkDateColVisible.TabIndex = 0;
	  this.chkDateColVisible.Text = "Datumsspalte sichtbar";
	  // 
	  // chkFontBold
	  // 
	  this.chkFontBold.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkFontBold.Location = new System.Drawing.Point(6, 77);
	  this.chkFontBold.Name = "chkFontBold";
	  this.chkFontBold.Size = new System.Drawing.Size(117, 16);
	  this.chkFontBold.TabIndex = 0;
	  this.chkFontBold.Text = "Fettschrift";
	  // 
	  // lblFontsize
	  // 
	  this.lblFontsize.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.lblFontsize.Location = new System.Drawing.Point(6, 31);
	  this.lblFontsize.Name = "lblFontsize";
	  this.lblFontsize.Size = new System.Drawing.Size(104, 18);
	  this.lblFontsize.Text = "Schriftgröße:";
	  // 
	  // lblFilterListView
	  // 
	  this.lblFilterListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
	  this.lblFilterListView.Location = new System.Drawing.Point(6, 28);
	  this.lblFilterListView.Name = "lblFilterListView";
	  this.lblFilterListView.Size = new System.Drawing.Size(220, 18);
	  this.lblFilterListView.Text = "Listenansicht";
	  // 
	  // lblFilterFolder
	  // 
	  this.lblFilterFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
	  this.lblFilterFolder.Location = new System.Drawing.Point(6, 115);
	  this.lblFilterFolder.Name = "lblFilterFolder";
	  this.lblFilterFolder.Size = new System.Drawing.Size(220, 18);
	  this.lblFilterFolder.Text = "Ordnerverschlüsselung";
	  // 
	  // chkListViewInclude
	  // 
	  this.chkListViewInclude.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkListViewInclude.Location = new System.Drawing.Point(6, 77);
	  this.chkListViewInclude.Name = "chkListViewInclude";
	  this.chkListViewInclude.Size = new System.Drawing.Size(90, 18);
	  this.chkListViewInclude.TabIndex = 0;
	  this.chkListViewInclude.Text = "Dateitypen festlegen";
	  this.chkListViewInclude.Click += new System.EventHandler(this.chkFilter_Click);
	  // 
	  // chkListViewExclude
	  // 
	  this.chkListViewExclude.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkListViewExclude.Location = new System.Drawing.Point(6, 54);
	  this.chkListViewExclude.Name = "chkListViewExclude";
	  this.chkListViewExclude.Size = new System.Drawing.Size(90, 18);
	  this.chkListViewExclude.TabIndex = 0;
	  this.chkListViewExclude.Text = "Dateitypen ausschließen";
	  this.chkListViewExclude.Click += new System.EventHandler(this.chkFilter_Click);
	  // 
	  // chkFolderInclude
	  // 
	  this.chkFolderInclude.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkFolderInclude.Location = new System.Drawing.Point(6, 161);
	  this.chkFolderInclude.Name = "chkFolderInclude";
	  this.chkFolderInclude.Size = new System.Drawing.Size(90, 16);
	  this.chkFolderInclude.TabIndex = 0;
	  this.chkFolderInclude.Text = "Dateitypen festlegen";
	  this.chkFolderInclude.Click += new System.EventHandler(this.chkFilter_Click);
	  // 
	  // chkFolderExclude
	  // 
	  this.chkFolderExclude.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.chkFolderExclude.Location = new System.Drawing.Point(6, 138);
	  this.chkFolderExclude.Name = "chkFolderExclude";
	  this.chkFolderExclude.Size = new System.Drawing.Size(90, 16);
	  this.chkFolderExclude.TabIndex = 0;
	  this.chkFolderExclude.Text = "Dateitypen ausschließen";
	  this.chkFolderExclude.Click += new System.EventHandler(this.chkFilter_Click);
	  // 
	  // txtListViewInclude
	  // 
	  this.txtListViewInclude.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.txtListViewInclude.Location = new System.Drawing.Point(100, 75);
	  this.txtListViewInclude.Name = "txtListViewInclude";
	  this.txtListViewInclude.Size = new System.Drawing.Size(130, 20);
	  this.txtListViewInclude.TabIndex = 0;
	  // 
	  // txtListViewExclude
	  // 
	  this.txtListViewExclude.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.txtListViewExclude.Location = new System.Drawing.Point(100, 52);
	  this.txtListViewExclude.Name = "txtListViewExclude";
	  this.txtListViewExclude.Size = new System.Drawing.Size(130, 20);
	  this.txtListViewExclude.TabIndex = 0;
	  // 
	  // txtFolderInclude
	  // 
	  this.txtFolderInclude.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.txtFolderInclude.Location = new System.Drawing.Point(100, 159);
	  this.txtFolderInclude.Name = "txtFolderInclude";
	  this.txtFolderInclude.Size = new System.Drawing.Size(130, 20);
	  this.txtFolderInclude.TabIndex = 0;
	  // 
	  // txtFolderExclude
	  // 
	  this.txtFolderExclude.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	  this.txtFolderExclude.Location = new System.Drawing.Point(100, 136);
	  this.txtFolderExclude.Name = "txtFolderExclude";
	  this.txtFolderExclude.Size = new System.Drawing.Size(130, 20);
	  this.txtFolderExclude.TabIndex = 0;
	  // 
	  // frmSettings2
	  // 
	  this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
	  this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
	  this.BackColor = System.Drawing.Color.WhiteSmoke;
	  this.ClientSize = new System.Drawing.Size(240, 268);
	  this.Menu = this.mainMenu1;
	  this.Name = "frmSettings2";
	  this.Text = "visCrypt - Einstellungen";
	  this.Resize += new System.EventHandler(this.frmSettings2_Resize);
	  this.pnlTop.ResumeLayout(false);
	  this.ResumeLayout(false);
    }

    /// <summary>
    /// Initialisieren
    /// </summary>
    private void Init()
    {
      // Panels erzeugen
      this.pnlGeneral = new System.Windows.Forms.Panel();
      this.pnlListView = new System.Windows.Forms.Panel();
      this.pnlFilter = new System.Windows.Forms.Panel();

      // Die grundlegenden Komponenten dem Panel zufügen
      this.pnlGeneral.Controls.Add(this.cboLanguage);
      this.pnlGeneral.Controls.Add(this.cboShutdown);
      this.pnlGeneral.Controls.Add(this.chkExecute);
      this.pnlGeneral.Controls.Add(this.chkInstantReencrypt);
      this.pnlGeneral.Controls.Add(this.chkDelete);
      this.pnlGeneral.Controls.Add(this.chkSafeDelete);
      this.pnlGeneral.Controls.Add(this.chkEnableLogging);
      this.pnlGeneral.Controls.Add(this.lblLanguage);
      this.pnlGeneral.Controls.Add(this.lblShutdown);
      // All three panels share one position and size and lie on top of each other; SetMode keeps
      // exactly one of them visible.
      this.pnlGeneral.Location = new Point(2,2);
      this.pnlGeneral.Size = this.ClientSize;

      // Die ListView Komponenten dem Panel zufügen
      this.pnlListView.Controls.Add(this.cboFontSize);
      this.pnlListView.Controls.Add(this.lblFontsize);
      this.pnlListView.Controls.Add(this.chkFontBold);
      this.pnlListView.Controls.Add(this.chkColsizeMode);
      this.pnlListView.Controls.Add(this.txtColor);
      this.pnlListView.Controls.Add(this.lblFontColor);
      this.pnlListView.Controls.Add(this.chkSizeColVisible);
      this.pnlListView.Controls.Add(this.chkDateColVisible);
      this.pnlListView.Location = new Point(2,2);
      this.pnlListView.Size = this.ClientSize;

      // Die Filter Komponenten dem Panel zufügen
      this.pnlFilter.Controls.Add(this.lblFilterListView);
      this.pnlFilter.Controls.Add(this.lblFilterFolder);
      this.pnlFilter.Controls.Add(this.chkListViewExclude);
      this.pnlFilter.Controls.Add(this.txtListViewExclude);
      this.pnlFilter.Controls.Add(this.chkListViewInclude);
      this.pnlFilter.Controls.Add(this.txtListViewInclude);
      this.pnlFilter.Controls.Add(this.chkFolderExclude);
      this.pnlFilter.Controls.Add(this.txtFolderExclude);
      this.pnlFilter.Controls.Add(this.chkFolderInclude);
      this.pnlFilter.Controls.Add(this.txtFolderInclude);
      this.pnlFilter.Location = new Point(2,2);
      this.pnlFilter.Size = this.ClientSize;

      // Das aktuelle Formular
      this.Controls.Add(this.pnlGeneral);
      this.Controls.Add(this.pnlListView);
      this.Controls.Add(this.pnlFilter);
      this.Controls.Add(this.pnlTitle);
      this.Controls.Add(this.pnlTop);

      // Die Titelbar und der Titeltext
      this.pnlTitle.Parent = this;
      this.pnlTop.Parent = this;
      this.lblTitle.Parent = this;

      // Einige Werte verändern, die sonst vom Designer überspielt würden
      this.cboFontSize.Location = new Point(112,28);
      // The designer puts cboFontSize at the same point as cboShutdown; it lives on the list view
      // panel, so it is moved to x 112 with width 115 to line up with txtColor below it.
      this.cboFontSize.Size = new Size(115,20);

      this.pnlGeneral.BackColor = this.BackColor;
      // This replaces the ClientSize set above with the full form size, the same value the Resize
      // handler keeps the panels at.
      this.pnlGeneral.Size = this.Size;
      this.pnlListView.BackColor = this.BackColor;
      this.pnlListView.Size = this.Size;
      this.pnlFilter.BackColor = this.BackColor;
      this.pnlFilter.Size = this.Size;

      this.lblTitle.BackColor = this.pnlTop.BackColor;
      // The content panels cover the form from y 2, so the title line, the white bar and then the
      // label are brought forward in that order, leaving the label on top.
      this.pnlTitle.BringToFront();
      this.pnlTop.BringToFront();
      this.lblTitle.BringToFront();
      
      // Spracheinstellungen anzeigen

      this.cboLanguage.Items.Add(dorlatoLocalization.Get(this,"SystemSetting"));
      // Index order is 0 = system setting, 1 = English, 2 = German; the switch in miOK_Click
      // relies on the same order.
      this.cboLanguage.Items.Add("English");
      this.cboLanguage.Items.Add("Deutsch");
      if (Config.LanguageRaw == Config.LANGUAGE_SYSTEM)
      {
        this.cboLanguage.SelectedIndex = 0;
      }
      else 
      {
        // A language other than "en" or "de" matches no case, so SelectedIndex stays -1; on save
        // the switch has no case for -1 and Config.Language is left as it was.
        switch (Config.Language)
        {
          case "en": this.cboLanguage.SelectedIndex = 1;
            break;
          case "de": this.cboLanguage.SelectedIndex = 2;
            break;
        }
      }
      
      // Schriftart und andere Kommandi anzeigen

      this.cboFontSize.Items.Add("6");
      this.cboFontSize.Items.Add("7");
      this.cboFontSize.Items.Add("8");
      this.cboFontSize.Items.Add("9");
      this.cboFontSize.Items.Add("10");
      this.cboFontSize.Items.Add("11");
      this.cboFontSize.Items.Add("12");
      // The list holds sizes 6 to 12, so the index is the size minus 6 (size 9 gives index 3). A
      // stored size outside 6..12 gives an index the ComboBox rejects with an exception.
      // miOK_Click adds 6 back.
      this.cboFontSize.SelectedIndex = Config.ListFontSize - 6;

      // Abschaltzeit anzeigen

      this.cboShutdown.Items.Add(dorlatoLocalization.Get(this,"Never"));
      this.cboShutdown.Items.Add(dorlatoLocalization.Get(this,"1Minute"));
      this.cboShutdown.Items.Add(dorlatoLocalization.Get(this,"5Minutes"));
      this.cboShutdown.Items.Add(dorlatoLocalization.Get(this,"15Minutes"));
      this.cboShutdown.Items.Add(dorlatoLocalization.Get(this,"60Minutes"));
      // The shutdown setting is stored as the list index itself (0 to 4), and it is saved back the
      // same way.
      this.cboShutdown.SelectedIndex = Config.ShutdownAfterTime;

      // Boolean Werte anzeigen

      this.chkExecute.Checked = Config.ExecuteOnDecrypt;
      this.chkInstantReencrypt.Checked = Config.InstantReencrypt;
      this.chkDelete.Checked = Config.DeleteOrgFileAfterCrypt;
      this.chkSafeDelete.Checked = Config.SafeDeleteOrgFile;
      this.chkEnableLogging.Checked = Config.EnableLogging;

      // ListView Optionsdialog

      this.txtColor.BackColor = Color.FromArgb(Config.ListFontColor);
      this.chkFontBold.Checked = Config.ListFontBold;
      this.chkDateColVisible.Checked = Config.DateColumnVisible;
      this.chkSizeColVisible.Checked = Config.SizeColumnVisible;
      this.chkColsizeMode.Checked = Config.ListColAutoSize;
      
      // Filteroptionsdialog

      this.chkListViewExclude.Checked = Config.FilterListViewExcludeEnabled;
      // Only the checkbox states and texts are loaded here; the text boxes get their enabled state
      // from HandleFilterPanel(null) when step 3 is shown.
      this.chkListViewInclude.Checked = Config.FilterListViewIncludeEnabled;
      this.txtListViewExclude.Text = Config.FilterListViewExcludeText;
      this.txtListViewInclude.Text = Config.FilterListViewIncludeText;
      this.chkFolderExclude.Checked = Config.FilterFolderExcludeEnabled;
      this.chkFolderInclude.Checked = Config.FilterFolderIncludeEnabled;
      this.txtFolderExclude.Text = Config.FilterFolderExcludeText;
      this.txtFolderInclude.Text = Config.FilterFolderIncludeText;

      //Reencrypten Werte
      this.iReencryptTimer = Config.ReencryptTimer;
      // The reencrypt values have no control on this form; they are held here and written back
      // unchanged on save.
      this.iReencryptTimeOut = Config.ReencryptTimeOut;

    }

    /// <summary>
    /// Den Anzeigedialog umschalten
    /// </summary>
    /// <param name="iNewMode"></param>
    private void SetMode(int iNewMode)
    {
      // Every panel is hidden first, then the requested one is shown. A mode other than 1 to 3
      // leaves all panels hidden and the menu and title texts unchanged.
      this.giMode = iNewMode;
      this.pnlGeneral.Visible = false;
      this.pnlListView.Visible = false;
      this.pnlFilter.Visible = false;
      switch (iNewMode)
      {
        // Step 1 uses the Cancel text key miCancel because Cancel closes the form from here; steps
        // 2 and 3 use miCancel2 because Cancel goes back. Only step 3 uses the OK key miOK,
        // matching the save that miOK_Click performs only there.
        case 1: this.pnlGeneral.Visible = true;
          this.miCancel.Text = dorlatoLocalization.Get(this,"miCancel");
          this.miOK.Text = dorlatoLocalization.Get(this,"miOK2");
          this.lblTitle.Text = dorlatoLocalization.Get(this,"lblTitle");
          this.cboLanguage.Focus();
          break;
        case 2: this.pnlListView.Visible = true;
          this.miCancel.Text = dorlatoLocalization.Get(this,"miCancel2");
          this.miOK.Text = dorlatoLocalization.Get(this,"miOK2");
          this.lblTitle.Text = dorlatoLocalization.Get(this,"lblTitle2");
          this.cboFontSize.Focus();
          break;
        // Called with null, it changes no checkbox and only matches each text box's enabled state
        // to its checkbox before the panel shows.
        case 3: this.HandleFilterPanel(null);
          this.pnlFilter.Visible = true;
          this.miCancel.Text = dorlatoLocalization.Get(this,"miCancel2");
          this.miOK.Text = dorlatoLocalization.Get(this,"miOK");
          this.lblTitle.Text = dorlatoLocalization.Get(this,"lblTitle3");
          this.chkListViewExclude.Focus();
          break;
      }
    }

    /// <summary>
    /// Dialog "Filteroptionen" vorbereiten
    /// </summary>
    private void HandleFilterPanel(object sender)
    {
      if (sender != null)
      {
        if (sender.Equals(this.chkListViewInclude) && this.chkListViewInclude.Checked)
        {
          this.chkListViewExclude.Checked = !this.chkListViewInclude.Checked;
        }
        if (sender.Equals(this.chkListViewExclude) && this.chkListViewExclude.Checked)
        {
          this.chkListViewInclude.Checked = !this.chkListViewExclude.Checked;
        }
        if (sender.Equals(this.chkFolderInclude) && this.chkFolderInclude.Checked)
        {
          this.chkFolderExclude.Checked = !this.chkFolderInclude.Checked;
        }
        if (sender.Equals(this.chkFolderExclude) && this.chkFolderExclude.Checked)
        {
          this.chkFolderInclude.Checked = !this.chkFolderExclude.Checked;
        }
      }
      // A text box is enabled only while its checkbox is ticked; its text is kept and is still
      // saved when disabled.
      this.txtListViewInclude.Enabled = this.chkListViewInclude.Checked;
      this.txtListViewExclude.Enabled = this.chkListViewExclude.Checked;
      this.txtFolderInclude.Enabled = this.chkFolderInclude.Checked;
      this.txtFolderExclude.Enabled = this.chkFolderExclude.Checked;
    }

    /// <summary>
    /// Click auf einen der Dateiauswahl-Filter
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void chkFilter_Click(object sender, System.EventArgs e)
    {
      // This is the shared Click handler of all four filter checkboxes, so sender tells
      // HandleFilterPanel which one changed.
      this.HandleFilterPanel(sender);
    }

    /// <summary>
    /// Der Cancel-Knopf wurde angeklickt
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void miCancel_Click(object sender, System.EventArgs e)
    {
      // From step 1, Cancel closes the form and asks first only if glChanged is set, which before
      // saving happens only through a colour pick. From steps 2 and 3 it goes back one step.
      if (this.giMode == 1)
      {
        if (this.glChanged)
        {
          DialogResult dr = dorlatoUtil.MsgBox(dorlatoLocalization.Get(this,"CancelAction"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
          if (dr == DialogResult.No)
          {
            return;
          }
        }
        // Clearing the flag makes ChangeSettings return false after a cancel, even if a colour was
        // picked.
        this.glChanged = false;
        this.Close();
      }
      else
      {
        // Going back only hides the panel, so edits made on the later steps remain in the controls
        // if the user returns.
        this.SetMode(this.giMode-1);
      }
    }

    /// <summary>
    /// Der OK-Knopf wurde angeklickt
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void miOK_Click(object sender, System.EventArgs e)
    {
      // Auf dem letzten Anzeigemodus wird das OK bereich des Dialoges ausgeführt
      if (this.giMode == 3)
      {
        // Einstellungen speichern

        switch (this.cboLanguage.SelectedIndex)
        {
          // This is the reverse of the index mapping in Init; index -1 matches no case and keeps
          // the current language.
          case 0:
            Config.Language = Config.LANGUAGE_SYSTEM;
            break;
          case 1:
            Config.Language = "en";
            break;
          case 2:
            Config.Language = "de";
            break;
        }
        Config.ShutdownAfterTime = this.cboShutdown.SelectedIndex;
        Config.ExecuteOnDecrypt = this.chkExecute.Checked;
        Config.InstantReencrypt = this.chkInstantReencrypt.Checked;
        Config.DeleteOrgFileAfterCrypt = this.chkDelete.Checked;
        Config.SafeDeleteOrgFile = this.chkSafeDelete.Checked;
        Config.EnableLogging = this.chkEnableLogging.Checked;

        // The chosen colour exists only as txtColor's background. It is stored as a packed ARGB
        // int, the same form Init passes to Color.FromArgb.
        Config.ListFontColor = this.txtColor.BackColor.ToArgb();
        // Index 3 gives font size 9, the reverse of Init's minus 6.
        Config.ListFontSize = this.cboFontSize.SelectedIndex + 6;
        Config.ListFontBold = this.chkFontBold.Checked;
        Config.DateColumnVisible = this.chkDateColVisible.Checked;
        Config.SizeColumnVisible = this.chkSizeColVisible.Checked;
        Config.ListColAutoSize = this.chkColsizeMode.Checked;

        // Filter abändern

        if (this.txtFolderInclude.Text.Length > 0 && !this.txtFolderInclude.Text.EndsWith(";"))
        {
          // Each non-empty list gets a trailing ';' so every entry ends with one: "txt;doc"
          // becomes "txt;doc;" and "txt;" stays as it is. An empty box stays empty.
          this.txtFolderInclude.Text += ";";
        }
        if (this.txtFolderExclude.Text.Length > 0 && !this.txtFolderExclude.Text.EndsWith(";"))
        {
          this.txtFolderExclude.Text += ";";
        }
        if (this.txtListViewInclude.Text.Length > 0 && !this.txtListViewInclude.Text.EndsWith(";"))
        {
          this.txtListViewInclude.Text += ";";
        }
        if (this.txtListViewExclude.Text.Length > 0 && !this.txtListViewExclude.Text.EndsWith(";"))
        {
          this.txtListViewExclude.Text += ";";
        }

        Config.FilterListViewExcludeEnabled = this.chkListViewExclude.Checked;
        Config.FilterListViewIncludeEnabled = this.chkListViewInclude.Checked;
        Config.FilterFolderExcludeEnabled = this.chkFolderExclude.Checked;
        Config.FilterFolderIncludeEnabled = this.chkFolderInclude.Checked;
        // The lists are stored in upper case ("txt;doc;" becomes "TXT;DOC;"), and each one is
        // saved whether or not its checkbox is ticked.
        Config.FilterListViewExcludeText = this.txtListViewExclude.Text.ToUpper();
        Config.FilterListViewIncludeText = this.txtListViewInclude.Text.ToUpper();
        Config.FilterFolderExcludeText = this.txtFolderExclude.Text.ToUpper();
        Config.FilterFolderIncludeText = this.txtFolderInclude.Text.ToUpper();

        // These are the values loaded in Init, passed through untouched.
        Config.ReencryptTimer = this.iReencryptTimer;
        Config.ReencryptTimeOut = this.iReencryptTimeOut;

        // The flag is set so that ChangeSettings reports a change once Close ends ShowDialog.
        dorlatoUtil.MsgBox(dorlatoLocalization.Get(this,"SettingsSaved"));
        this.glChanged = true;
        this.Close();
      }
      else
      {
        // Ansonsten auf den nächsten Dialog umschalten
        this.SetMode(this.giMode+1);
      }
    }

    /// <summary>
    /// Bildschirmgröße wurde geändert - alle Komponenten neu anpassen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void frmSettings2_Resize(object sender, System.EventArgs e)
    {
      // The title bar and line follow the form width, and each panel is kept at the full form
      // size.
      this.pnlTop.Width = this.Width;
      this.pnlTitle.Width = this.Width;
      // The seven inputs below sit on different panels, but all get a parent in Init, so the
      // pnlGeneral check covers them all. Before Init their Parent is null.
      if (this.pnlGeneral != null)
      {
        this.pnlGeneral.Height = this.Height;
        this.pnlGeneral.Width = this.Width;
        // Each input stretches from its left edge to the right edge of its panel, less a margin of
        // 4 times HiResFactor. For example, panel width 240, Left 110 and factor 1 give width 126.
        this.cboLanguage.Width = this.cboLanguage.Parent.Width - this.cboLanguage.Left - 4 * dorlato.dorlatoUtil.HiResFactor;
        this.cboShutdown.Width = this.cboShutdown.Parent.Width - this.cboShutdown.Left - 4 * dorlato.dorlatoUtil.HiResFactor;
        this.cboFontSize.Width = this.cboFontSize.Parent.Width - this.cboFontSize.Left - 4 * dorlato.dorlatoUtil.HiResFactor;
        this.txtFolderExclude.Width = this.txtFolderExclude.Parent.Width - this.txtFolderExclude.Left - 4 * dorlato.dorlatoUtil.HiResFactor;
        this.txtFolderInclude.Width = this.txtFolderInclude.Parent.Width - this.txtFolderInclude.Left - 4 * dorlato.dorlatoUtil.HiResFactor;
        this.txtListViewExclude.Width = this.txtListViewExclude.Parent.Width - this.txtListViewExclude.Left - 4 * dorlato.dorlatoUtil.HiResFactor;
        this.txtListViewInclude.Width = this.txtListViewInclude.Parent.Width - this.txtListViewInclude.Left - 4 * dorlato.dorlatoUtil.HiResFactor;
      }
      if (this.pnlListView != null)
      {
        this.pnlListView.Height = this.Height;
        this.pnlListView.Width = this.Width;
      }
      if (this.pnlFilter != null)
      {
        this.pnlFilter.Height = this.Height;
        this.pnlFilter.Width = this.Width;
      }
    }

    /// <summary>
    /// Den Farb-Auswahl-Dialog ausführen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void txtColor_GotFocus(object sender, System.EventArgs e)
    {
      // The box is disabled while the colour dialog is open and enabled again at the end.
      this.txtColor.Enabled = false;
      frmSelectColor dlg = new frmSelectColor();
      Color c = dlg.GetColor(this.txtColor.BackColor);
      // An empty Color from GetColor leaves the current colour and glChanged as they are.
      if (!c.IsEmpty)
      {
        // A picked colour counts as a change before saving, so Cancel from step 1 will ask for
        // confirmation.
        this.glChanged = true;
        this.txtColor.BackColor = c;
      }
      // The focus returns to the active control when the dialog closes: make that the next box;
      // and once the tap that opened the dialog is handled, the colour box lets go of the pointer.
      // Else the colour box would open the dialog again.
      this.ActiveControl = this.chkFontBold;
      this.BeginInvoke(new MethodInvoker(delegate { this.txtColor.Capture = false; }));
      this.txtColor.Enabled = true;
    }

    /// <summary>
    /// Dialog initialisieren und ausführen
    /// </summary>
    /// <returns></returns>
    public bool ChangeSettings()
    {
      // Dialog-Status re-initialisieren
      this.glChanged = false;
      // Resetting here lets a reused form start again at step 1 and report only the changes from
      // this run.
      this.giMode = 1;

      // Anzeigemodus umschalten und Dialog anzeigen
      this.SetMode(this.giMode);
      // ShowDialog blocks until Close is called from either menu handler, so glChanged is final
      // when it is returned.
      this.ShowDialog();
      return this.glChanged; // Hat sich was geändert ?
    }
  }
}
