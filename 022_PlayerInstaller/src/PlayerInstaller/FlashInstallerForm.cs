using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using PlayerInstallerLib.Properties;
using GartaFen.EditorLib.Win32;


namespace PlayerInstaller
{
	public class FlashInstallerForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_uiIntroText;
		private System.Windows.Forms.LinkLabel m_uiDownloadLink;
		private System.Windows.Forms.Label m_uiInstructions2;
		private Gui.Wizard.WizardPage m_uiPageDownload;
		private Gui.Wizard.WizardPage m_uiPageStart;
		private Gui.Wizard.WizardPage m_uiLocatePage;
		private System.Windows.Forms.Button m_uiBrowse;
		private System.Windows.Forms.Label m_uiClickBrowse;
		private Gui.Wizard.WizardPage m_uiInstallingPage;
		private System.Windows.Forms.Label m_uiComplete;
		private Gui.Wizard.Wizard m_uiWizard;
		private System.Windows.Forms.OpenFileDialog m_openFileDialog;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label m_uiInstructions1;
		private System.Windows.Forms.Timer m_timer;
		private System.Windows.Forms.Label m_uiIntroText2;
		private System.Windows.Forms.Label m_uiClickNext;
		private string m_flashCabPath = "";
		private string m_flashCabName = Strings.FlashCABFilename;



		public FlashInstallerForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// localize wizard control
			m_uiWizard.NextText = Strings.WizardNext;
			m_uiWizard.BackText = Strings.WizardBack;
			m_uiWizard.CancelText = Strings.WizardCancel;
			m_uiWizard.FinishText = Strings.WizardContinue;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

	
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlashInstallerForm));
			this.m_uiWizard = new Gui.Wizard.Wizard();
			this.m_uiPageStart = new Gui.Wizard.WizardPage();
			this.m_uiClickNext = new System.Windows.Forms.Label();
			this.m_uiIntroText = new System.Windows.Forms.Label();
			this.m_uiIntroText2 = new System.Windows.Forms.Label();
			this.m_uiPageDownload = new Gui.Wizard.WizardPage();
			this.m_uiInstructions1 = new System.Windows.Forms.Label();
			this.m_uiInstructions2 = new System.Windows.Forms.Label();
			this.m_uiDownloadLink = new System.Windows.Forms.LinkLabel();
			this.m_uiInstallingPage = new Gui.Wizard.WizardPage();
			this.m_uiComplete = new System.Windows.Forms.Label();
			this.m_uiLocatePage = new Gui.Wizard.WizardPage();
			this.m_uiClickBrowse = new System.Windows.Forms.Label();
			this.m_uiBrowse = new System.Windows.Forms.Button();
			this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.m_timer = new System.Windows.Forms.Timer(this.components);
			this.m_uiWizard.SuspendLayout();
			this.m_uiPageStart.SuspendLayout();
			this.m_uiPageDownload.SuspendLayout();
			this.m_uiInstallingPage.SuspendLayout();
			this.m_uiLocatePage.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_uiWizard
			// 
			this.m_uiWizard.BackColor = System.Drawing.SystemColors.Control;
			this.m_uiWizard.Controls.Add(this.m_uiPageStart);
			this.m_uiWizard.Controls.Add(this.m_uiInstallingPage);
			this.m_uiWizard.Controls.Add(this.m_uiLocatePage);
			this.m_uiWizard.Controls.Add(this.m_uiPageDownload);
			this.m_uiWizard.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_uiWizard.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_uiWizard.Location = new System.Drawing.Point(0, 0);
			this.m_uiWizard.Name = "_uiWizard";
			this.m_uiWizard.Pages.AddRange(new Gui.Wizard.WizardPage[] {
																		   this.m_uiPageStart,
																		   this.m_uiPageDownload,
																		   this.m_uiLocatePage,
																		   this.m_uiInstallingPage});
			this.m_uiWizard.Size = new System.Drawing.Size(440, 229);
			this.m_uiWizard.TabIndex = 0;
			this.m_uiWizard.UsePageStack = true;
			// 
			// m_uiPageStart
			// 
			this.m_uiPageStart.BackColor = System.Drawing.SystemColors.Window;
			this.m_uiPageStart.Controls.Add(this.m_uiClickNext);
			this.m_uiPageStart.Controls.Add(this.m_uiIntroText);
			this.m_uiPageStart.Controls.Add(this.m_uiIntroText2);
			this.m_uiPageStart.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_uiPageStart.IsFinishPage = false;
			this.m_uiPageStart.Location = new System.Drawing.Point(0, 0);
			this.m_uiPageStart.Name = "_uiPageStart";
			this.m_uiPageStart.Size = new System.Drawing.Size(440, 181);
			this.m_uiPageStart.TabIndex = 1;
			// 
			// m_uiClickNext
			// 
			this.m_uiClickNext.BackColor = System.Drawing.SystemColors.Window;
			this.m_uiClickNext.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_uiClickNext.Location = new System.Drawing.Point(24, 128);
			this.m_uiClickNext.Name = "_uiClickNext";
			this.m_uiClickNext.Size = new System.Drawing.Size(400, 23);
			this.m_uiClickNext.TabIndex = 2;
			this.m_uiClickNext.Text = "*Click Next to start";
			// 
			// m_uiIntroText
			// 
			this.m_uiIntroText.Location = new System.Drawing.Point(24, 54);
			this.m_uiIntroText.Name = "_uiIntroText";
			this.m_uiIntroText.Size = new System.Drawing.Size(392, 50);
			this.m_uiIntroText.TabIndex = 0;
			this.m_uiIntroText.Text = "*This wizard walks you through the process of downloading Adobe Flash Player for " +
				"Windows Mobile, so that it can be installed to your mobile device";
			// 
			// m_uiIntroText2
			// 
			this.m_uiIntroText2.BackColor = System.Drawing.SystemColors.Window;
			this.m_uiIntroText2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_uiIntroText2.Location = new System.Drawing.Point(24, 8);
			this.m_uiIntroText2.Name = "_uiIntroText2";
			this.m_uiIntroText2.Size = new System.Drawing.Size(400, 23);
			this.m_uiIntroText2.TabIndex = 2;
			this.m_uiIntroText2.Text = "*Some mediascapes require the use of Adobe Flash Player";
			// 
			// m_uiPageDownload
			// 
			this.m_uiPageDownload.BackColor = System.Drawing.SystemColors.Window;
			this.m_uiPageDownload.Controls.Add(this.m_uiInstructions1);
			this.m_uiPageDownload.Controls.Add(this.m_uiInstructions2);
			this.m_uiPageDownload.Controls.Add(this.m_uiDownloadLink);
			this.m_uiPageDownload.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_uiPageDownload.IsFinishPage = false;
			this.m_uiPageDownload.Location = new System.Drawing.Point(0, 0);
			this.m_uiPageDownload.Name = "_uiPageDownload";
			this.m_uiPageDownload.Size = new System.Drawing.Size(440, 181);
			this.m_uiPageDownload.TabIndex = 2;
			// 
			// m_uiInstructions1
			// 
			this.m_uiInstructions1.Location = new System.Drawing.Point(16, 16);
			this.m_uiInstructions1.Name = "_uiInstructions1";
			this.m_uiInstructions1.Size = new System.Drawing.Size(408, 16);
			this.m_uiInstructions1.TabIndex = 2;
			this.m_uiInstructions1.Text = "*1) Click the link below to open the download page in your default browser";
			// 
			// m_uiInstructions2
			// 
			this.m_uiInstructions2.Location = new System.Drawing.Point(16, 64);
			this.m_uiInstructions2.Name = "_uiInstructions2";
			this.m_uiInstructions2.Size = new System.Drawing.Size(416, 104);
			this.m_uiInstructions2.TabIndex = 1;
			this.m_uiInstructions2.Text = resources.GetString("_uiInstructions2.Text");
			// 
			// m_uiDownloadLink
			// 
			this.m_uiDownloadLink.Location = new System.Drawing.Point(29, 35);
			this.m_uiDownloadLink.Name = "_uiDownloadLink";
			this.m_uiDownloadLink.Size = new System.Drawing.Size(416, 23);
			this.m_uiDownloadLink.TabIndex = 0;
			this.m_uiDownloadLink.TabStop = true;
			this.m_uiDownloadLink.Text = "*Adobe Flash Player 7 for Pocket PC download page";
			this.m_uiDownloadLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Button_FlashLink);
			// 
			// m_uiInstallingPage
			// 
			this.m_uiInstallingPage.BackColor = System.Drawing.SystemColors.Window;
			this.m_uiInstallingPage.Controls.Add(this.m_uiComplete);
			this.m_uiInstallingPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_uiInstallingPage.IsFinishPage = true;
			this.m_uiInstallingPage.Location = new System.Drawing.Point(0, 0);
			this.m_uiInstallingPage.Name = "_uiInstallingPage";
			this.m_uiInstallingPage.Size = new System.Drawing.Size(440, 181);
			this.m_uiInstallingPage.TabIndex = 4;
			this.m_uiInstallingPage.CloseFromNext += new Gui.Wizard.PageEventHandler(this.m_uiInstallingPage_CloseFromNext);
			// 
			// m_uiComplete
			// 
			this.m_uiComplete.Location = new System.Drawing.Point(8, 8);
			this.m_uiComplete.Name = "_uiComplete";
			this.m_uiComplete.Size = new System.Drawing.Size(424, 145);
			this.m_uiComplete.TabIndex = 0;
			this.m_uiComplete.Text = "*Completed.  Click \'Finish\' to close this wizard";
			// 
			// m_uiLocatePage
			// 
			this.m_uiLocatePage.BackColor = System.Drawing.SystemColors.Window;
			this.m_uiLocatePage.Controls.Add(this.m_uiClickBrowse);
			this.m_uiLocatePage.Controls.Add(this.m_uiBrowse);
			this.m_uiLocatePage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_uiLocatePage.IsFinishPage = false;
			this.m_uiLocatePage.Location = new System.Drawing.Point(0, 0);
			this.m_uiLocatePage.Name = "_uiLocatePage";
			this.m_uiLocatePage.Size = new System.Drawing.Size(440, 181);
			this.m_uiLocatePage.TabIndex = 3;
			this.m_uiLocatePage.CloseFromBack += new Gui.Wizard.PageEventHandler(this.m_uiLocatePage_CloseFromBack);
			this.m_uiLocatePage.ShowFromNext += new System.EventHandler(this.m_uiLocatePage_ShowFromNext);
			// 
			// m_uiClickBrowse
			// 
			this.m_uiClickBrowse.Location = new System.Drawing.Point(16, 24);
			this.m_uiClickBrowse.Name = "_uiClickBrowse";
			this.m_uiClickBrowse.Size = new System.Drawing.Size(408, 88);
			this.m_uiClickBrowse.TabIndex = 2;
			this.m_uiClickBrowse.Text = "*Click \'Browse\' below, navigate to the downloaded file (fp7_ppc_en.cab), and select it";
			// 
			// m_uiBrowse
			// 
			this.m_uiBrowse.BackColor = System.Drawing.SystemColors.Control;
			this.m_uiBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_uiBrowse.Location = new System.Drawing.Point(160, 120);
			this.m_uiBrowse.Name = "_uiBrowse";
			this.m_uiBrowse.Size = new System.Drawing.Size(128, 23);
			this.m_uiBrowse.TabIndex = 1;
			this.m_uiBrowse.Text = "*Browse";
			this.m_uiBrowse.UseVisualStyleBackColor = false;
			this.m_uiBrowse.Click += new System.EventHandler(this.Button_Browse);
			// 
			// m_openFileDialog
			// 
			this.m_openFileDialog.FileName = "fp7_ppc_en.cab";
			this.m_openFileDialog.Filter = "Flash CAB File|fp7_ppc_en.cab";
			this.m_openFileDialog.Title = "Locate file fp7_ppc_en.cab";
			// 
			// m_timer
			// 
			this.m_timer.Interval = 3000;
			this.m_timer.Tick += new System.EventHandler(this._timer_Tick);
			// 
			// FlashInstallerForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(440, 229);
			this.Controls.Add(this.m_uiWizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FlashInstallerForm";
			this.Text = "*Adobe Flash Player Download";
			this.Load += new System.EventHandler(this.FlashInstallerForm_Load);
			this.m_uiWizard.ResumeLayout(false);
			this.m_uiPageStart.ResumeLayout(false);
			this.m_uiPageDownload.ResumeLayout(false);
			this.m_uiInstallingPage.ResumeLayout(false);
			this.m_uiLocatePage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void Button_FlashLink(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Any failure to launch the default browser is shown as a message rather than
				// escaping the click handler.
				System.Diagnostics.Process.Start(FlashInstallStrings.FlashPlayerDownloadLocation);
			}
			catch (Exception)
			{
				MessageBox.Show(FlashInstallStrings.CannotOpenWebsite);
			}
		}


		private void Button_Browse(object sender, System.EventArgs e)
		{
			// A cancelled dialog or a missing file leaves Next disabled, so the user stays on the
			// locate page.
			if (DialogResult.OK == m_openFileDialog.ShowDialog() && File.Exists(m_openFileDialog.FileName))
			{
				Application.DoEvents();	// draw the form before doing the copy 

				// With the default directory the target is C:\Program
				// Files\mscape\cabs\Flash7.CAB, the name the installer looks for; the copy always
				// lands under this fixed name, whatever name the user picked.
				try
				{
					// set it to the default install directory (set above)
					m_flashCabPath = Path.Combine(Path.Combine(m_mscapeDirectory,"cabs"), m_flashCabName);

					// overwrite any existing cab
					File.Copy(m_openFileDialog.FileName, m_flashCabPath, true);
				}
				catch (Exception ex)
				{
					MessageBox.Show(String.Format(FlashInstallStrings.FileCopyFailed, ex.Message));
				}

				// activate the Next Button
				m_uiWizard.NextEnabled = true;
				// NextEnabled must be set before Next(), because arriving on the locate page
				// turned Next off.
				m_uiWizard.Next();
			}
		}

		private void m_uiLocatePage_ShowFromNext(object sender, System.EventArgs e)
		{
			// Next stays off here until Browse has run, so this page can only be left by Back or
			// by picking a file.
			m_uiWizard.NextEnabled = false;
		}

		private void m_uiLocatePage_CloseFromBack(object sender, Gui.Wizard.PageEventArgs e)
		{
			// The wizard shares one Next button across pages, so it is turned back on when leaving
			// this page by Back.
			m_uiWizard.NextEnabled = true;
		}

		private void m_uiInstallingPage_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
		{
			m_uiWizard.BackEnabled = false;
		}

		private void _timer_Tick(object sender, System.EventArgs e)
		{
			// Disabled first so each start of the timer gives one tick only.
			m_timer.Enabled = false;
			//force activate
			this.BringToFront();
			try
			{
				Show();
			}
			catch (Exception){}		// window already shown
		}

		/// <summary>
		/// Replaces the designer's placeholder texts with localized strings before any page is
		/// shown.
		/// </summary>
		private void FlashInstallerForm_Load(object sender, System.EventArgs e)
		{
			m_uiIntroText.Text = FlashInstallStrings.IntroText;
			m_uiIntroText2.Text = FlashInstallStrings.IntroText2;
			m_uiInstructions1.Text = FlashInstallStrings.Instructions1;
			m_uiInstructions2.Text = FlashInstallStrings.Instructions2;
			m_uiDownloadLink.Text = FlashInstallStrings.DownloadLink;
			m_uiClickNext.Text = FlashInstallStrings.NextToStart;
			m_uiBrowse.Text = FlashInstallStrings.Browse;
			m_uiComplete.Text = FlashInstallStrings.Completed;
			m_uiClickBrowse.Text = FlashInstallStrings.ClickBrowse;
			this.Text = FlashInstallStrings.AppName;
			m_mscapeDirectory = MscapeRegistry.InstallDirectory;	
		}

		/// <summary>
		/// Used until Load replaces it with the registry install directory.
		/// </summary>
		private static string m_mscapeDirectory = "C:\\Program Files\\mscape";
	}
}
