using System;
using System.ComponentModel;
using System.Windows.Forms;
using OpenNETCF.Desktop.Communication;

namespace PlayerInstaller
{
	/// <summary>
	/// Main form for mscape player installer.
	/// </summary>
	public class PlayerInstallerForm : System.Windows.Forms.Form
	{
        PlayerInstallation _installer;
        System.Threading.Thread _thread;
        RAPI _rapi;

        private System.ComponentModel.IContainer components;
        private Gui.Wizard.Wizard _uiWizard;
        private Gui.Wizard.WizardPage _uiStartPage;
        private System.Windows.Forms.Label _uiStartPageLabel;
        private System.Windows.Forms.ImageList _imageList;
        private Gui.Wizard.WizardPage _uiInstallPage;
        private System.Windows.Forms.Button _uiFlashInstall;
        private System.Windows.Forms.Label _uiPleaseConnect;
        private Gui.Wizard.Header _uiInstallPageHeader;
        private System.Windows.Forms.ProgressBar _uiProgressBar;
        private System.Windows.Forms.TreeView treeView1;
        private Gui.Wizard.InfoContainer _uiStartPageContainer;


		#region Constructors
        public PlayerInstallerForm(RAPI rapi)
        {
            InitializeComponent();

            _installer = new PlayerInstallation(rapi);
            _installer.Message += new PlayerInstallation.MessageEventHandler(Thread_Message);
            _installer.Completed += new EventHandler(Thread_Completed);
            
            _rapi = rapi;
        }

		#endregion Constructors

		private void PlayerInstallerForm_Load(object sender, EventArgs e)
		{
			this._uiInstallPageHeader.Title = PlayerInstallerLib.Properties.Strings.InstallPageHeader;
			this._uiInstallPageHeader.Description = PlayerInstallerLib.Properties.Strings.InstallPageDescription;
			this._uiFlashInstall.Text = PlayerInstallerLib.Properties.Strings.FlashNotFoundButton;
			this._uiStartPageContainer.PageTitle = PlayerInstallerLib.Properties.Strings.PageTitle;
			this._uiStartPageLabel.Text = PlayerInstallerLib.Properties.Strings.WelcomeText;

			this._uiFlashInstall.Visible = !_installer.FlashExists;
			this.Text = PlayerInstallerLib.Properties.Strings.AppTitle;
			
			// These subscriptions are removed in PlayerInstallerForm_FormClosing, so RAPI does not
			// call back into a closed form.
			this._rapi.RAPIConnected += Rapi_RAPIConnected;
			this._rapi.RAPIDisconnected += Rapi_RAPIDisConnected;
			this._rapi.OnRAPIFileCopyProgress += Rapi_OnRAPIFileCopyProgress;

			// This runs after subscribing, so the initial state is set and later changes arrive
			// through the handlers.
			this.CheckConnection();
		}

		private void CloseWizard(object sender, CancelEventArgs e)
		{
			// Yes stops the install thread and lets the wizard close. No cancels the close.
			if(MessageBox.Show(PlayerInstallerLib.Properties.Strings.Installation, string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				this.KillInstallThread();
			}
			else
			{
				e.Cancel = true;
			}
		}

		private void CheckConnection()
		{
			if(!_rapi.Connected)
			{
				this._uiPleaseConnect.Text = PlayerInstallerLib.Properties.Strings.NotConnectedMessage;
				this._uiWizard.NextEnabled = false;
			}
			else
			{
				this._uiPleaseConnect.Text = PlayerInstallerLib.Properties.Strings.ClickNextToContinue;
			}
		}

		#region EventHandlers

		private void Rapi_RAPIConnected()
		{
			// RAPI raises this event outside the UI message loop, so the control updates are
			// posted to the form's thread.
			this.BeginInvoke(new System.Windows.Forms.MethodInvoker(
				() => {
					  this._uiWizard.NextEnabled = true;
					  this._uiPleaseConnect.Text = PlayerInstallerLib.Properties.Strings.ClickNextToContinue;
					  }
				));
		}

		private void Rapi_RAPIDisConnected()
		{
			this.BeginInvoke(new System.Windows.Forms.MethodInvoker(
				() => {  
					  this._uiWizard.NextEnabled = false;
					  this._uiPleaseConnect.Text = PlayerInstallerLib.Properties.Strings.NotConnectedMessage;
					  }
				));
		}

        private void Button_FlashInstall(object sender, EventArgs e)
        {
	        FlashInstallerForm form = new FlashInstallerForm();
	        // DoEvents lets the hide take effect before the modal dialog blocks this thread.
	        this.Hide();
	        Application.DoEvents();
	        form.ShowDialog();
	        // The Flash installer may have been fetched by the dialog, so the button's visibility
	        // is checked again.
	        this._uiFlashInstall.Visible = !_installer.FlashExists;
	        this.Show();
        }

        private void InstallPage_ShowFromNext(object sender, EventArgs e)
        {
	        // Stops any earlier install thread first, so re-entering this page never runs two
	        // installs at once.
	        KillInstallThread();
	        // Back and Next stay disabled during the install. Only Thread_Completed enables Next
	        // again.
	        this._uiWizard.BackEnabled = false;
	        this._uiWizard.NextEnabled = false;
	        this._thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(Thread_StartInstalling));
	        this._thread.Start();
        }
        
        private void KillInstallThread()
        {
	        if(_thread != null)
	        {
	        if (_thread.IsAlive)
	        {
		        try
		        {
			        _thread.Abort();
		        }
		        catch (Exception)
		        {
		        }

		        _thread.Join(10000); // 10 second timeout;
	        }
	        // The field is cleared even if Join timed out.
	        _thread = null;
        }

        }
        
        private void Thread_StartInstalling(object state)
        {
	        // make MscapeRapi accessible on the device
	        try 
	        {
		        MscapeHelperApp.AllowMscapeRapi(Application.StartupPath, _rapi);
	        } 
	        catch (System.IO.IOException e)
	        {
		        MessageBox.Show(PlayerInstallerLib.Properties.Strings.MscapeRapiMadeAccessibleFailed);
		        MessageBox.Show(e.Message);
	        }

	        // The install runs only if this returns true. A failure of AllowMscapeRapi above only
	        // shows messages and does not stop this step.
	        if (GartaFen.EditorLib.ActiveSync.MscapeRapi.InstallMscapeRapiFile(_rapi))
	        {
		        try
		        {
		        _installer.Start(_installer.GetCabs());
		        }
		        catch(Exception e) when (!(e is System.Threading.ThreadAbortException))
		        {
			        MessageBox.Show(e.Message, PlayerInstallerLib.Properties.Strings.ErrorInstallFailed);
		        }
	        }
        }
        
        private void Thread_Message(string message)
        {
	        // msgbox can cause reentrancy from this thread, so make sure we request a UI operation
	        try
	        {
		        // BeginInvoke throws once the form's handle is gone, so messages arriving after
		        // close are dropped.
		        this.BeginInvoke(new PlayerInstallation.MessageEventHandler(this.ReceivedMessage), message);
	        }
	        catch (Exception)
	        {
	        }
        }
        
        private void Thread_Completed(Object sender, EventArgs e)
        {
	        this.BeginInvoke(new EventHandler(
		        (Object s, EventArgs ae) =>
                {
	                this._uiWizard.NextEnabled = true;
	                this._uiWizard.CancelEnabled = false;
	                // The install may have left the bar in marquee style, so it is reset to blocks
	                // before being shown full.
	                this._uiProgressBar.Style = ProgressBarStyle.Blocks;
	                this._uiProgressBar.Value = 100;
                }
	                ));
	        
        }

        private void Rapi_OnRAPIFileCopyProgress(object sender, RAPI.RAPIFileCopyProgressEventArgs e)
        {
	        MethodInvoker del = null;
	        try
	        {
		        if (del == null)
		        {
			        del = new MethodInvoker(
				        () =>
                            {
	                            if (e.TotalSize > 0)
	                            {
		                            // Multiplying by 100 before dividing keeps integer precision.
		                            // For example, 3,000,000 of 12,000,000 copied gives 25, while
		                            // dividing first would give 0. The TotalSize check prevents
		                            // division by zero.
		                            this._uiProgressBar.Value = (int)(e.Copied * 100L / e.TotalSize);
	                            }
                            });
		        }
		        this.BeginInvoke(del);
	        }
	        catch (Exception)
	        {
	        }
        }

        private void ReceivedMessage(string message)
        {
	        // This must match the InstallingCABs resource text exactly for the bar to switch to
	        // marquee style.
	        if(message == PlayerInstallerLib.Properties.Strings.InstallingCABs)
	        {
		        this._uiProgressBar.Style = ProgressBarStyle.Marquee;
	        }

	        TreeNode tn = new TreeNode(message, 0, 0);
	        this.treeView1.Nodes.Add(tn);
	        tn.EnsureVisible();
        }
        
		private void PlayerInstallerForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			this._rapi.RAPIConnected -= Rapi_RAPIConnected;
			this._rapi.RAPIDisconnected -= Rapi_RAPIDisConnected;
			this._rapi.OnRAPIFileCopyProgress -= Rapi_OnRAPIFileCopyProgress;
		}

		#endregion EventHandlers

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlayerInstallerForm));
			this._imageList = new System.Windows.Forms.ImageList(this.components);
			this._uiWizard = new Gui.Wizard.Wizard();
			this._uiInstallPage = new Gui.Wizard.WizardPage();
			this._uiInstallPageHeader = new Gui.Wizard.Header();
			this._uiProgressBar = new System.Windows.Forms.ProgressBar();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this._uiStartPage = new Gui.Wizard.WizardPage();
			this._uiStartPageContainer = new Gui.Wizard.InfoContainer();
			this._uiStartPageLabel = new System.Windows.Forms.Label();
			this._uiFlashInstall = new System.Windows.Forms.Button();
			this._uiPleaseConnect = new System.Windows.Forms.Label();
			this._uiWizard.SuspendLayout();
			this._uiInstallPage.SuspendLayout();
			this._uiStartPage.SuspendLayout();
			this._uiStartPageContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// _imageList
			// 
			this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
			this._imageList.TransparentColor = System.Drawing.Color.Transparent;
			this._imageList.Images.SetKeyName(0, "RightArrow2HS.png");
			// 
			// _uiWizard
			// 
			this._uiWizard.Controls.Add(this._uiStartPage);
			this._uiWizard.Controls.Add(this._uiInstallPage);
			this._uiWizard.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiWizard.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._uiWizard.Location = new System.Drawing.Point(0, 0);
			this._uiWizard.Name = "_uiWizard";
			this._uiWizard.Pages.AddRange(new Gui.Wizard.WizardPage[] {
            this._uiStartPage,
            this._uiInstallPage});
			this._uiWizard.Size = new System.Drawing.Size(521, 362);
			this._uiWizard.TabIndex = 2;
			this._uiWizard.UsePageStack = true;
			this._uiWizard.CloseFromCancel += new System.ComponentModel.CancelEventHandler(this.CloseWizard);
			// 
			// _uiInstallPage
			// 
			this._uiInstallPage.Controls.Add(this._uiInstallPageHeader);
			this._uiInstallPage.Controls.Add(this._uiProgressBar);
			this._uiInstallPage.Controls.Add(this.treeView1);
			this._uiInstallPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiInstallPage.IsFinishPage = false;
			this._uiInstallPage.Location = new System.Drawing.Point(0, 0);
			this._uiInstallPage.Name = "_uiInstallPage";
			this._uiInstallPage.Size = new System.Drawing.Size(521, 314);
			this._uiInstallPage.TabIndex = 3;
			this._uiInstallPage.ShowFromNext += new System.EventHandler(this.InstallPage_ShowFromNext);
			// 
			// _uiInstallPageHeader
			// 
			this._uiInstallPageHeader.BackColor = System.Drawing.SystemColors.Control;
			this._uiInstallPageHeader.CausesValidation = false;
			this._uiInstallPageHeader.Description = "*Description";
			this._uiInstallPageHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this._uiInstallPageHeader.Image = PlayerInstallerLib.Properties.Resources.hp;
			this._uiInstallPageHeader.Location = new System.Drawing.Point(0, 0);
			this._uiInstallPageHeader.Name = "_uiInstallPageHeader";
			this._uiInstallPageHeader.Size = new System.Drawing.Size(521, 62);
			this._uiInstallPageHeader.TabIndex = 12;
			this._uiInstallPageHeader.Title = "*Title";
			// 
			// _uiProgressBar
			// 
			this._uiProgressBar.Location = new System.Drawing.Point(12, 68);
			this._uiProgressBar.Name = "_uiProgressBar";
			this._uiProgressBar.Size = new System.Drawing.Size(497, 18);
			this._uiProgressBar.TabIndex = 11;
			// 
			// treeView1
			// 
			this.treeView1.ImageIndex = 0;
			this.treeView1.ImageList = this._imageList;
			this.treeView1.Location = new System.Drawing.Point(12, 92);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = 0;
			this.treeView1.ShowLines = false;
			this.treeView1.ShowPlusMinus = false;
			this.treeView1.ShowRootLines = false;
			this.treeView1.Size = new System.Drawing.Size(497, 219);
			this.treeView1.TabIndex = 10;
			// 
			// _uiStartPage
			// 
			this._uiStartPage.Controls.Add(this._uiStartPageContainer);
			this._uiStartPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiStartPage.IsFinishPage = false;
			this._uiStartPage.Location = new System.Drawing.Point(0, 0);
			this._uiStartPage.Name = "_uiStartPage";
			this._uiStartPage.Size = new System.Drawing.Size(521, 314);
			this._uiStartPage.TabIndex = 2;
			// 
			// _uiStartPageContainer
			// 
			this._uiStartPageContainer.BackColor = System.Drawing.Color.White;
			this._uiStartPageContainer.Controls.Add(this._uiStartPageLabel);
			this._uiStartPageContainer.Controls.Add(this._uiFlashInstall);
			this._uiStartPageContainer.Controls.Add(this._uiPleaseConnect);
			this._uiStartPageContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiStartPageContainer.Image = PlayerInstallerLib.Properties.Resources.WelcomeBitmap;
			this._uiStartPageContainer.Location = new System.Drawing.Point(0, 0);
			this._uiStartPageContainer.Name = "_uiStartPageContainer";
			this._uiStartPageContainer.PageTitle = "*Welcome to the mscape player installer";
			this._uiStartPageContainer.Size = new System.Drawing.Size(521, 314);
			this._uiStartPageContainer.TabIndex = 1;
			// 
			// _uiStartPageLabel
			// 
			this._uiStartPageLabel.Location = new System.Drawing.Point(173, 70);
			this._uiStartPageLabel.Name = "_uiStartPageLabel";
			this._uiStartPageLabel.Size = new System.Drawing.Size(336, 31);
			this._uiStartPageLabel.TabIndex = 8;
			this._uiStartPageLabel.Text = "*This installer will install mscape player onto your mobile device.  ";
			// 
			// _uiFlashInstall
			// 
			this._uiFlashInstall.BackColor = System.Drawing.SystemColors.Info;
			this._uiFlashInstall.FlatAppearance.BorderColor = System.Drawing.Color.Olive;
			this._uiFlashInstall.FlatAppearance.BorderSize = 2;
			this._uiFlashInstall.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._uiFlashInstall.Image = PlayerInstallerLib.Properties.Resources.WarningHS;
			this._uiFlashInstall.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._uiFlashInstall.Location = new System.Drawing.Point(176, 252);
			this._uiFlashInstall.Name = "_uiFlashInstall";
			this._uiFlashInstall.Size = new System.Drawing.Size(333, 55);
			this._uiFlashInstall.TabIndex = 13;
			this._uiFlashInstall.Text = "*Adobe Flash Installer not found.  Some mediascapes require Flash. Click here to download it";
			this._uiFlashInstall.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._uiFlashInstall.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this._uiFlashInstall.UseVisualStyleBackColor = false;
			this._uiFlashInstall.Click += new System.EventHandler(this.Button_FlashInstall);
			// 
			// _uiPleaseConnect
			// 
			this._uiPleaseConnect.BackColor = System.Drawing.SystemColors.ControlLight;
			this._uiPleaseConnect.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._uiPleaseConnect.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._uiPleaseConnect.Location = new System.Drawing.Point(173, 144);
			this._uiPleaseConnect.Name = "_uiPleaseConnect";
			this._uiPleaseConnect.Size = new System.Drawing.Size(336, 51);
			this._uiPleaseConnect.TabIndex = 8;
			this._uiPleaseConnect.Text = "*Please connect your mobile device to this computer";
			this._uiPleaseConnect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// PlayerInstallerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(521, 362);
			this.Controls.Add(this._uiWizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PlayerInstallerForm";
			this.Text = "*Installing mscape player";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlayerInstallerForm_FormClosing);
			this.Load += new System.EventHandler(this.PlayerInstallerForm_Load);
			this._uiWizard.ResumeLayout(false);
			this._uiInstallPage.ResumeLayout(false);
			this._uiStartPage.ResumeLayout(false);
			this._uiStartPageContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
