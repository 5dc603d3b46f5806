/*
 * Collects a 32-character registration code typed into eight 4-character boxes, checks it against
 * a required PLZ value and hands back a dorlatoLicense. GetLicense sets the per-call state, fills
 * in the texts, shows the dialog modally and returns whatever gxLicense holds once the dialog
 * closes. Typing moves focus forward by itself, and Backspace in an empty box moves it back. OK
 * either accepts the trial or validates the code, and the Closing handler keeps the dialog open
 * while the code is invalid, except after a cancel or a trial choice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace dorlato
{
	/// <summary>
	/// Zusammenfassung für RegForm.
	/// </summary>
	public class dorlatoRegForm: System.Windows.Forms.Form
	{
		Panel panel1;
		TextBox txtRegCode1;
		TextBox txtRegCode2;
		TextBox txtRegCode3;
		TextBox txtRegCode4;
		Label lblRegCodeDivider1;
		Label lblRegCodeDivider2;
		Label lblRegCodeDivider3;
		TextBox txtRegCode8;
		TextBox txtRegCode7;
		TextBox txtRegCode6;
		TextBox txtRegCode5;
		Label lblRegCodeDivider6;
		Label lblRegCodeDivider5;
		Label lblTitle;
		Label lblBottomText;
		MainMenu MainMenu;
		MenuItem miOK;
		MenuItem miCancel;
		Label lblRegCodeDivider4;

		/// <summary>
		/// The boxes are kept in reading order; the auto-skip handlers and MergeRegCode rely on
		/// this index order.
		/// </summary>
		TextBox[] txtRegCode = new TextBox[8];

		private dorlatoLicense gxLicense;

        /// <summary>
        /// Cleared by the first keystroke or text change, which also relabels OK, so the trial can
        /// no longer be chosen once the user starts typing.
        /// </summary>
        private bool gyTrial;           // trial still valid
		private bool gyCanceled;		// user cancels RegForm
        private bool gyTerminateAppOnCancel;  // Kill app when RegForm is cancelled	
        private string gsPLZ = "";

		public dorlatoRegForm()
		{
			InitializeComponent();
			
			// Lokalisieren
			dorlatoLocalization.LocalizeObject(this);

			// Hires
			dorlatoUtil.ResizeFormToHiRes(this);

			// The array is filled only after InitializeComponent, because the boxes exist only
			// from then on.
			txtRegCode[0] = txtRegCode1;
			txtRegCode[1] = txtRegCode2;
			txtRegCode[2] = txtRegCode3;
			txtRegCode[3] = txtRegCode4;
			txtRegCode[4] = txtRegCode5;
			txtRegCode[5] = txtRegCode6;
			txtRegCode[6] = txtRegCode7;
			txtRegCode[7] = txtRegCode8;

			if (!dorlatoUtil.ScreenSmartphoneSmall)
			{
				Font fontSmall = new Font("Tahoma",8,FontStyle.Regular);
				lblBottomText.Font = fontSmall;
				lblTitle.Font      = fontSmall;
			}

		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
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
		    this.panel1 = new System.Windows.Forms.Panel();
		    this.lblRegCodeDivider6 = new System.Windows.Forms.Label();
		    this.lblRegCodeDivider5 = new System.Windows.Forms.Label();
		    this.lblRegCodeDivider4 = new System.Windows.Forms.Label();
		    this.txtRegCode1 = new System.Windows.Forms.TextBox();
		    this.txtRegCode2 = new System.Windows.Forms.TextBox();
		    this.txtRegCode3 = new System.Windows.Forms.TextBox();
		    this.txtRegCode4 = new System.Windows.Forms.TextBox();
		    this.txtRegCode5 = new System.Windows.Forms.TextBox();
		    this.txtRegCode6 = new System.Windows.Forms.TextBox();
		    this.txtRegCode7 = new System.Windows.Forms.TextBox();
		    this.txtRegCode8 = new System.Windows.Forms.TextBox();
		    this.lblRegCodeDivider3 = new System.Windows.Forms.Label();
		    this.lblRegCodeDivider2 = new System.Windows.Forms.Label();
		    this.lblRegCodeDivider1 = new System.Windows.Forms.Label();
		    this.lblTitle = new System.Windows.Forms.Label();
		    this.lblBottomText = new System.Windows.Forms.Label();
		    this.MainMenu = new System.Windows.Forms.MainMenu();
		    this.miOK = new System.Windows.Forms.MenuItem();
		    this.miCancel = new System.Windows.Forms.MenuItem();
		    this.panel1.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // panel1
		    // 
		    this.panel1.Controls.Add(this.lblRegCodeDivider6);
		    this.panel1.Controls.Add(this.lblRegCodeDivider5);
		    this.panel1.Controls.Add(this.lblRegCodeDivider4);
		    this.panel1.Controls.Add(this.txtRegCode1);
		    this.panel1.Controls.Add(this.txtRegCode2);
		    this.panel1.Controls.Add(this.txtRegCode3);
		    this.panel1.Controls.Add(this.txtRegCode4);
		    this.panel1.Controls.Add(this.txtRegCode5);
		    this.panel1.Controls.Add(this.txtRegCode6);
		    this.panel1.Controls.Add(this.txtRegCode7);
		    this.panel1.Controls.Add(this.txtRegCode8);
		    this.panel1.Controls.Add(this.lblRegCodeDivider3);
		    this.panel1.Controls.Add(this.lblRegCodeDivider2);
		    this.panel1.Controls.Add(this.lblRegCodeDivider1);
		    this.panel1.Location = new System.Drawing.Point(16, 51);
		    this.panel1.Name = "panel1";
		    this.panel1.Size = new System.Drawing.Size(184, 57);
		    // 
		    // lblRegCodeDivider6
		    // 
		    this.lblRegCodeDivider6.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
		    this.lblRegCodeDivider6.Location = new System.Drawing.Point(134, 34);
		    this.lblRegCodeDivider6.Name = "lblRegCodeDivider6";
		    this.lblRegCodeDivider6.Size = new System.Drawing.Size(8, 16);
		    this.lblRegCodeDivider6.Text = "-";
		    // 
		    // lblRegCodeDivider5
		    // 
		    this.lblRegCodeDivider5.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
		    this.lblRegCodeDivider5.Location = new System.Drawing.Point(86, 34);
		    this.lblRegCodeDivider5.Name = "lblRegCodeDivider5";
		    this.lblRegCodeDivider5.Size = new System.Drawing.Size(8, 16);
		    this.lblRegCodeDivider5.Text = "-";
		    // 
		    // lblRegCodeDivider4
		    // 
		    this.lblRegCodeDivider4.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
		    this.lblRegCodeDivider4.Location = new System.Drawing.Point(38, 34);
		    this.lblRegCodeDivider4.Name = "lblRegCodeDivider4";
		    this.lblRegCodeDivider4.Size = new System.Drawing.Size(8, 16);
		    this.lblRegCodeDivider4.Text = "-";
		    // 
		    // txtRegCode1
		    // 
		    this.txtRegCode1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
		    this.txtRegCode1.Location = new System.Drawing.Point(0, 0);
		    this.txtRegCode1.MaxLength = 4;
		    this.txtRegCode1.Name = "txtRegCode1";
		    this.txtRegCode1.Size = new System.Drawing.Size(36, 20);
		    this.txtRegCode1.TabIndex = 3;
		    this.txtRegCode1.TextChanged += new System.EventHandler(this.txtRegCode_TextChanged);
		    this.txtRegCode1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtRegCode_KeyDown);
		    // 
		    // txtRegCode2
		    // 
		    this.txtRegCode2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
		    this.txtRegCode2.Location = new System.Drawing.Point(48, 0);
		    this.txtRegCode2.MaxLength = 4;
		    this.txtRegCode2.Name = "txtRegCode2";
		    this.txtRegCode2.Size = new System.Drawing.Size(36, 20);
		    this.txtRegCode2.TabIndex = 4;
		    this.txtRegCode2.TextChanged += new System.EventHandler(this.txtRegCode_TextChanged);
		    this.txtRegCode2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtRegCode_KeyDown);
		    // 
		    // txtRegCode3
		    // 
		    this.txtRegCode3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
		    this.txtRegCode3.Location = new System.Drawing.Point(96, 0);
		    this.txtRegCode3.MaxLength = 4;
		    this.txtRegCode3.Name = "txtRegCode3";
		    this.txtRegCode3.Size = new System.Drawing.Size(36, 20);
		    this.txtRegCode3.TabIndex = 5;
		    this.txtRegCode3.TextChanged += new System.EventHandler(this.txtRegCode_TextChanged);
		    this.txtRegCode3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtRegCode_KeyDown);
		    // 
		    // txtRegCode4
		    // 
		    this.txtRegCode4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
		    this.txtRegCode4.Location = new System.Drawing.Point(144, 0);
		    this.txtRegCode4.MaxLength = 4;
		    this.txtRegCode4.Name = "txtRegCode4";
		    this.txtRegCode4.Size = new System.Drawing.Size(36, 20);
		    this.txtRegCode4.TabIndex = 6;
		    this.txtRegCode4.TextChanged += new System.EventHandler(this.txtRegCode_TextChanged);
		    this.txtRegCode4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtRegCode_KeyDown);
		    // 
		    // txtRegCode5
		    // 
		    this.txtRegCode5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
		    this.txtRegCode5.Location = new System.Drawing.Point(0, 32);
		    this.txtRegCode5.MaxLength = 4;
		    this.txtRegCode5.Name = "txtRegCode5";
		    this.txtRegCode5.Size = new System.Drawing.Size(36, 20);
		    this.txtRegCode5.TabIndex = 7;
		    this.txtRegCode5.TextChanged += new System.EventHandler(this.txtRegCode_TextChanged);
		    this.txtRegCode5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtRegCode_KeyDown);
		    // 
		    // txtRegCode6
		    // 
		    this.txtRegCode6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
		    this.txtRegCode6.Location = new System.Drawing.Point(48, 32);
		    this.txtRegCode6.MaxLength = 4;
		    this.txtRegCode6.Name = "txtRegCode6";
		    this.txtRegCode6.Size = new System.Drawing.Size(36, 20);
		    this.txtRegCode6.TabIndex = 8;
		    this.txtRegCode6.TextChanged += new System.EventHandler(this.txtRegCode_TextChanged);
		    this.txtRegCode6.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtRegCode_KeyDown);
		    // 
		    // txtRegCode7
		    // 
		    this.txtRegCode7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
		    this.txtRegCode7.Location = new System.Drawing.Point(96, 32);
		    this.txtRegCode7.MaxLength = 4;
		    this.txtRegCode7.Name = "txtRegCode7";
		    this.txtRegCode7.Size = new System.Drawing.Size(36, 20);
		    this.txtRegCode7.TabIndex = 9;
		    this.txtRegCode7.TextChanged += new System.EventHandler(this.txtRegCode_TextChanged);
		    this.txtRegCode7.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtRegCode_KeyDown);
		    // 
		    // txtRegCode8
		    // 
		    this.txtRegCode8.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
		    this.txtRegCode8.Location = new System.Drawing.Point(144, 32);
		    this.txtRegCode8.MaxLength = 4;
		    this.txtRegCode8.Name = "txtRegCode8";
		    this.txtRegCode8.Size = new System.Drawing.Size(36, 20);
		    this.txtRegCode8.TabIndex = 10;
		    this.txtRegCode8.TextChanged += new System.EventHandler(this.txtRegCode_TextChanged);
		    this.txtRegCode8.GotFocus += new System.EventHandler(this.txtRegCode8_GotFocus);
		    this.txtRegCode8.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtRegCode_KeyDown);
		    // 
		    // lblRegCodeDivider3
		    // 
		    this.lblRegCodeDivider3.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
		    this.lblRegCodeDivider3.Location = new System.Drawing.Point(134, 2);
		    this.lblRegCodeDivider3.Name = "lblRegCodeDivider3";
		    this.lblRegCodeDivider3.Size = new System.Drawing.Size(8, 16);
		    this.lblRegCodeDivider3.Text = "-";
		    // 
		    // lblRegCodeDivider2
		    // 
		    this.lblRegCodeDivider2.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
		    this.lblRegCodeDivider2.Location = new System.Drawing.Point(86, 2);
		    this.lblRegCodeDivider2.Name = "lblRegCodeDivider2";
		    this.lblRegCodeDivider2.Size = new System.Drawing.Size(8, 16);
		    this.lblRegCodeDivider2.Text = "-";
		    // 
		    // lblRegCodeDivider1
		    // 
		    this.lblRegCodeDivider1.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
		    this.lblRegCodeDivider1.Location = new System.Drawing.Point(38, 2);
		    this.lblRegCodeDivider1.Name = "lblRegCodeDivider1";
		    this.lblRegCodeDivider1.Size = new System.Drawing.Size(8, 16);
		    this.lblRegCodeDivider1.Text = "-";
		    // 
		    // lblTitle
		    // 
		    this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
		    this.lblTitle.Location = new System.Drawing.Point(16, 8);
		    this.lblTitle.Name = "lblTitle";
		    this.lblTitle.Size = new System.Drawing.Size(216, 40);
		    this.lblTitle.Text = "Text Text Text";
		    // 
		    // lblBottomText
		    // 
		    this.lblBottomText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
		    this.lblBottomText.Location = new System.Drawing.Point(16, 120);
		    this.lblBottomText.Name = "lblBottomText";
		    this.lblBottomText.Size = new System.Drawing.Size(216, 40);
		    this.lblBottomText.Text = "Text Text Text";
		    // 
		    // MainMenu
		    // 
		    this.MainMenu.MenuItems.Add(this.miOK);
		    this.MainMenu.MenuItems.Add(this.miCancel);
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
		    // dorlatoRegForm
		    // 
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
		    this.ClientSize = new System.Drawing.Size(240, 268);
		    this.Controls.Add(this.lblBottomText);
		    this.Controls.Add(this.lblTitle);
		    this.Controls.Add(this.panel1);
		    this.Menu = this.MainMenu;
		    this.Name = "dorlatoRegForm";
		    this.Text = "dorlatoRegForm";
		    this.GotFocus += new System.EventHandler(this.dorlatoRegForm_GotFocus);
		    this.Closing += new System.ComponentModel.CancelEventHandler(this.dorlatoRegForm_Closing);
		    this.Resize += new System.EventHandler(this.dorlatoRegForm_Resize);
		    this.panel1.ResumeLayout(false);
		    this.ResumeLayout(false);

		}
		#endregion
		
		private void txtRegCode_TextChanged(object sender, System.EventArgs e)
		{
			// At trial: Show 'OK' instead of 'buy ...'
			if (gyTrial)
			{
                gyTrial = false;
				miOK.Text = dorlatoLocalization.Get("dorlatoRegForm","miOK");
			}
			
			// AutoSkip to next TextBox
			if (sender is TextBox)
			{
				TextBox txt = (TextBox) sender;
				// Four characters is the box's MaxLength; the loop stops before the last index, so
				// a full eighth box never moves focus.
				if (txt.Text.Length == 4)
				{
					for (int i=0; i<txtRegCode.Length-1; i++)
					{
						if (txtRegCode[i] == txt)
						{
							txtRegCode[i+1].Focus();
							break;
						}
					}
				}
			}
		}

		private void txtRegCode_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// At trial: Show 'OK' instead of 'buy ...'
			if (gyTrial)
			{
				gyTrial = false;
				miOK.Text = dorlatoLocalization.Get("dorlatoRegForm","miOK");
			}

			// AutoSkip to previous TextBox
			if (e.KeyCode == Keys.Back && sender is TextBox)
			{
				TextBox txt = (TextBox) sender;
				// Backspace in an empty box moves to the previous one; the loop starts at index 1,
				// so the first box keeps focus.
				if (txt.Text.Length == 0)
				{
					for (int i=1; i<txtRegCode.Length; i++)
					{
						if (txtRegCode[i] == txt)
						{
							txtRegCode[i-1].Focus();
							break;
						}
					}
				}
			}
		}

		private string MergeRegCode()
		{
			// Joins the boxes in order with no separators, so eight full boxes give exactly 32
			// characters.
			System.Text.StringBuilder sRegCode = new System.Text.StringBuilder(32);

			for (int i=0; i<txtRegCode.Length; i++)
			{
				sRegCode.Append(txtRegCode[i].Text);
			}	

			return sRegCode.ToString();
		}

		private bool CheckRegCode()
		{
			string sCode = MergeRegCode();
			// Only a code of exactly 32 characters is decrypted; any other length gives a default
			// license, and the PLZ comparison below then decides.
			if (sCode.Length == 32)
			{
                Twofish twf = new Twofish(true);  
                gxLicense = twf.DecryptLicense(sCode);  
			}
            else
            {
                gxLicense = new dorlatoLicense();   // Create invalid License objekt
            }

            // Valid is always overwritten by the PLZ comparison, whatever the decryption returned;
            // on failure an error box is shown and false is returned.
            gxLicense.Valid = (gxLicense.PLZ == gsPLZ);
            if (gxLicense.Valid)
                return true;
            
            dorlatoUtil.MsgBoxErr(GetRegText("RegCodeInvalid"));
            return false;
		}

        private string GetShopText(string sLangCode)
        {
            string sShopText = "";
            // Reads a file named after the application with the extension ".shp", takes the text
            // between the <lang> and </lang> tags and falls back to the <en> section; the result
            // is empty when the file is missing or cannot be read.
            string sShopTextFile = dorlatoUtil.ApplicationDirectory + dorlatoUtil.ApplicationName + ".shp";

            if (System.IO.File.Exists(sShopTextFile))
            {
                string s="";
                if (dorlatoUtil.ReadTextFile(sShopTextFile, ref s))
                {
                    sShopText = dorlatoUtil.ExtractPattern(s,"<" + sLangCode + ">","</" + sLangCode + ">",false);
                    if (sShopText.Length == 0)
                        sShopText = dorlatoUtil.ExtractPattern(s,"<en>","</en>",false);
                }
            }

            return sShopText; 
        }

		public dorlatoLicense GetLicense(string sRequiredPLZ, string sTitleText, string sBottomText, string sLangCode, bool yShowTrialButton, bool yTrialStillValid, bool yTerminateAppOnCancel)
		{
			// A fresh license on every call keeps a result from an earlier call from being
			// returned.
			gxLicense = new dorlatoLicense();
            gsPLZ = sRequiredPLZ;
			gyCanceled = false;
			gyTrial = yTrialStillValid;
            gyTerminateAppOnCancel = yTerminateAppOnCancel; 
		
			lblTitle.Text = sTitleText;

            string sShopText = GetShopText(sLangCode);

            if (sShopText.Length > 0)
                lblBottomText.Text = sShopText;
            else
			    lblBottomText.Text = sBottomText;

			// Puts the bottom text 2 pixels below the code panel.
			lblBottomText.Top = panel1.Bottom + 2;

			if (gyTrial)			
				miOK.Text = dorlatoLocalization.Get("dorlatoRegForm", "TrialVersion");
			
			this.ShowDialog();

			return gxLicense;
		}

		private void dorlatoRegForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{	
			// Cancel and trial both set gyCanceled so that closing skips validation; otherwise an
			// invalid license is rechecked, and a failing code cancels the close so the dialog
			// stays open.
			if (gyCanceled)
				return;

			if (gxLicense == null || (gxLicense != null && !gxLicense.Valid))
			{
				e.Cancel = !CheckRegCode();
			}
		}

		private void dorlatoRegForm_GotFocus(object sender, System.EventArgs e)
		{	
			txtRegCode[0].Focus();
		}

		public static string GetRegText(string key)
		{
			return dorlatoLocalization.Get("dorlatoRegForm",key);
		}

		private void miOK_Click(object sender, System.EventArgs e)
		{
			// On the trial path the returned license has Trial set and keeps its default validity;
			// gyCanceled is reused here only to skip the check in Closing.
			if (gyTrial)
			{
				//  Trial ok-> return trial magic
				gyCanceled = true;
                gxLicense = new dorlatoLicense();    //  Create invalid License
                gxLicense.Trial = true;
                this.Close(); 
                return;
			}
			
			if (this.CheckRegCode())
			{
				this.Close();
			}
		}

		private void miCancel_Click(object sender, System.EventArgs e)
		{
			// Empties the boxes and marks the returned license as cancelled before closing.
			for (int i=0; i<txtRegCode.Length; i++)
			{
				txtRegCode[i].Text = "";
			}

			gxLicense.Canceled = true;
			gyCanceled = true;
            this.Close();
		}

		private void dorlatoRegForm_Resize(object sender, System.EventArgs e)
		{
			// Stretches both labels across the form, with a right margin equal to their left
			// margin.
			lblTitle.Width      = ClientRectangle.Width  - 2*lblTitle.Left;
			lblBottomText.Width = ClientRectangle.Width  - 2*lblBottomText.Left;
		}

		private void txtRegCode8_GotFocus(object sender, System.EventArgs e)
		{
			
		}
	}
}
