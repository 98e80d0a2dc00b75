namespace mscapelibrary
{
    partial class MscapeLibraryForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.SplitContainer _uiSplitContainer;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MscapeLibraryForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this._uiGetMediascapes = new System.Windows.Forms.Label();
            this._uiMscapersDotCom = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
            this._uiDescriptionToolbar = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._uiExport = new System.Windows.Forms.ToolStripButton();
            this._uiEdit = new System.Windows.Forms.ToolStripButton();
            this._uiTest = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._uiDescriptionPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._uiDescriptionTitle = new System.Windows.Forms.Label();
            this._uiDescriptionTags = new System.Windows.Forms.Label();
            this._uiDescriptionCreators = new System.Windows.Forms.Label();
            this._uiDescriptionCreators2 = new System.Windows.Forms.Label();
            this._uiDescriptionText = new System.Windows.Forms.Label();
            this._uiMscapeLogo = new System.Windows.Forms.PictureBox();
            this._rapiTimer = new System.Windows.Forms.Timer(this.components);
            this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._uiMenuStrip = new System.Windows.Forms.MenuStrip();
            this._uiMenuFile = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuImport = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuCreateNewMediascape = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuInstallPlayer = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuTools = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuInstallLangPack = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuDownloadLangPack = new System.Windows.Forms.ToolStripMenuItem();
            this._menuRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuGettingStarted = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuHelpContent = new System.Windows.Forms.ToolStripMenuItem();
            this._uiMenuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this._saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._uiLibraryTable = new LibraryTable();
            this._uiDevicesPanel = new mscapelibrary.User_Controls.DevicesPanel();
            _uiSplitContainer = new System.Windows.Forms.SplitContainer();
            System.Windows.Forms.ToolStripSeparator toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            _uiSplitContainer.Panel1.SuspendLayout();
            _uiSplitContainer.Panel2.SuspendLayout();
            _uiSplitContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this._uiDescriptionToolbar.SuspendLayout();
            this._uiDescriptionPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._uiMscapeLogo)).BeginInit();
            this._uiMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _uiSplitContainer
            // 
            _uiSplitContainer.BackColor = System.Drawing.Color.Transparent;
            _uiSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            _uiSplitContainer.Location = new System.Drawing.Point(122, 24);
            _uiSplitContainer.Name = "_uiSplitContainer";
            // 
            // _uiSplitContainer.Panel1
            // 
            _uiSplitContainer.Panel1.Controls.Add(this._uiLibraryTable);
            // 
            // _uiSplitContainer.Panel2
            // 
            _uiSplitContainer.Panel2.AutoScroll = true;
            _uiSplitContainer.Panel2.Controls.Add(this.panel1);
            _uiSplitContainer.Panel2.Controls.Add(this._uiDescriptionToolbar);
            _uiSplitContainer.Panel2.Controls.Add(this._uiDescriptionPanel);
            _uiSplitContainer.Panel2.Controls.Add(this._uiMscapeLogo);
            _uiSplitContainer.Size = new System.Drawing.Size(566, 420);
            _uiSplitContainer.SplitterDistance = 310;
            _uiSplitContainer.TabIndex = 18;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._uiGetMediascapes);
            this.panel1.Controls.Add(this._uiMscapersDotCom);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 377);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(252, 43);
            this.panel1.TabIndex = 33;
            // 
            // _uiGetMediascapes
            // 
            this._uiGetMediascapes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._uiGetMediascapes.Location = new System.Drawing.Point(3, 0);
            this._uiGetMediascapes.Name = "_uiGetMediascapes";
            this._uiGetMediascapes.Size = new System.Drawing.Size(249, 25);
            this._uiGetMediascapes.TabIndex = 32;
            this._uiGetMediascapes.Text = "*get more mediascapes from";
            this._uiGetMediascapes.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // _uiMscapersDotCom
            // 
            this._uiMscapersDotCom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._uiMscapersDotCom.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiMscapersDotCom.Location = new System.Drawing.Point(3, 25);
            this._uiMscapersDotCom.Name = "_uiMscapersDotCom";
            this._uiMscapersDotCom.Size = new System.Drawing.Size(251, 18);
            this._uiMscapersDotCom.TabIndex = 31;
            this._uiMscapersDotCom.TabStop = true;
            this._uiMscapersDotCom.Text = "www.scapes-community.example";
            this._uiMscapersDotCom.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this._uiMscapersDotCom.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Button_MscapersDotCom);
            // 
            // _uiDescriptionToolbar
            // 
            this._uiDescriptionToolbar.BackColor = System.Drawing.SystemColors.Control;
            this._uiDescriptionToolbar.BackgroundImage = global::mscapelibrary.Properties.Resources.MenuBackground;
            this._uiDescriptionToolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._uiDescriptionToolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator2,
            this._uiExport,
            this._uiEdit,
            this._uiTest,
            this.toolStripSeparator1});
            this._uiDescriptionToolbar.Location = new System.Drawing.Point(0, 188);
            this._uiDescriptionToolbar.Name = "_uiDescriptionToolbar";
            this._uiDescriptionToolbar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._uiDescriptionToolbar.Size = new System.Drawing.Size(252, 25);
            this._uiDescriptionToolbar.TabIndex = 29;
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // _uiExport
            // 
            this._uiExport.Image = ((System.Drawing.Image)(resources.GetObject("_uiExport.Image")));
            this._uiExport.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._uiExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiExport.Name = "_uiExport";
            this._uiExport.Size = new System.Drawing.Size(65, 22);
            this._uiExport.Text = "*Export";
            this._uiExport.Click += new System.EventHandler(this.Button_Export);
            // 
            // _uiEdit
            // 
            this._uiEdit.Image = global::mscapelibrary.Properties.Resources.Editor_16x;
            this._uiEdit.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._uiEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiEdit.Name = "_uiEdit";
            this._uiEdit.Size = new System.Drawing.Size(52, 22);
            this._uiEdit.Text = "*Edit";
            this._uiEdit.Click += new System.EventHandler(this.Button_Edit);
            // 
            // _uiTest
            // 
            this._uiTest.Image = global::mscapelibrary.Properties.Resources.Emulator_16x;
            this._uiTest.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._uiTest.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiTest.Name = "_uiTest";
            this._uiTest.Size = new System.Drawing.Size(54, 22);
            this._uiTest.Text = "*Test";
            this._uiTest.Click += new System.EventHandler(this.Button_Test);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // _uiDescriptionPanel
            // 
            this._uiDescriptionPanel.AutoSize = true;
            this._uiDescriptionPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._uiDescriptionPanel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this._uiDescriptionPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._uiDescriptionPanel.Controls.Add(this._uiDescriptionTitle);
            this._uiDescriptionPanel.Controls.Add(this._uiDescriptionTags);
            this._uiDescriptionPanel.Controls.Add(this._uiDescriptionCreators);
            this._uiDescriptionPanel.Controls.Add(this._uiDescriptionCreators2);
            this._uiDescriptionPanel.Controls.Add(this._uiDescriptionText);
            this._uiDescriptionPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._uiDescriptionPanel.Location = new System.Drawing.Point(0, 0);
            this._uiDescriptionPanel.Margin = new System.Windows.Forms.Padding(8);
            this._uiDescriptionPanel.Name = "_uiDescriptionPanel";
            this._uiDescriptionPanel.Padding = new System.Windows.Forms.Padding(5);
            this._uiDescriptionPanel.Size = new System.Drawing.Size(252, 188);
            this._uiDescriptionPanel.TabIndex = 28;
            // 
            // _uiDescriptionTitle
            // 
            this._uiDescriptionTitle.AutoSize = true;
            this._uiDescriptionTitle.BackColor = System.Drawing.Color.Transparent;
            this._uiDescriptionTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiDescriptionTitle.Location = new System.Drawing.Point(8, 5);
            this._uiDescriptionTitle.Margin = new System.Windows.Forms.Padding(3, 0, 3, 10);
            this._uiDescriptionTitle.Name = "_uiDescriptionTitle";
            this._uiDescriptionTitle.Size = new System.Drawing.Size(234, 60);
            this._uiDescriptionTitle.TabIndex = 30;
            this._uiDescriptionTitle.Text = "*Title sdkof sdpk sdkof sdpk sdkof sdpk sdkof sdpk sdkof sdpk";
            this._uiDescriptionTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _uiDescriptionTags
            // 
            this._uiDescriptionTags.AutoSize = true;
            this._uiDescriptionTags.BackColor = System.Drawing.Color.Transparent;
            this._uiDescriptionPanel.SetFlowBreak(this._uiDescriptionTags, true);
            this._uiDescriptionTags.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiDescriptionTags.ForeColor = System.Drawing.SystemColors.Desktop;
            this._uiDescriptionTags.Location = new System.Drawing.Point(8, 75);
            this._uiDescriptionTags.Margin = new System.Windows.Forms.Padding(3, 0, 3, 8);
            this._uiDescriptionTags.Name = "_uiDescriptionTags";
            this._uiDescriptionTags.Size = new System.Drawing.Size(35, 13);
            this._uiDescriptionTags.TabIndex = 24;
            this._uiDescriptionTags.Text = "*Tags";
            this._uiDescriptionTags.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _uiDescriptionCreators
            // 
            this._uiDescriptionCreators.AutoSize = true;
            this._uiDescriptionCreators.BackColor = System.Drawing.Color.Transparent;
            this._uiDescriptionPanel.SetFlowBreak(this._uiDescriptionCreators, true);
            this._uiDescriptionCreators.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiDescriptionCreators.Location = new System.Drawing.Point(8, 96);
            this._uiDescriptionCreators.Name = "_uiDescriptionCreators";
            this._uiDescriptionCreators.Size = new System.Drawing.Size(73, 13);
            this._uiDescriptionCreators.TabIndex = 25;
            this._uiDescriptionCreators.Text = "*Created by";
            // 
            // _uiDescriptionCreators2
            // 
            this._uiDescriptionCreators2.AutoSize = true;
            this._uiDescriptionCreators2.BackColor = System.Drawing.Color.Transparent;
            this._uiDescriptionPanel.SetFlowBreak(this._uiDescriptionCreators2, true);
            this._uiDescriptionCreators2.Location = new System.Drawing.Point(8, 121);
            this._uiDescriptionCreators2.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this._uiDescriptionCreators2.Name = "_uiDescriptionCreators2";
            this._uiDescriptionCreators2.Size = new System.Drawing.Size(50, 13);
            this._uiDescriptionCreators2.TabIndex = 26;
            this._uiDescriptionCreators2.Text = "*Creators";
            // 
            // _uiDescriptionText
            // 
            this._uiDescriptionText.AutoSize = true;
            this._uiDescriptionText.BackColor = System.Drawing.Color.Transparent;
            this._uiDescriptionText.Location = new System.Drawing.Point(8, 158);
            this._uiDescriptionText.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this._uiDescriptionText.Name = "_uiDescriptionText";
            this._uiDescriptionText.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this._uiDescriptionText.Size = new System.Drawing.Size(62, 23);
            this._uiDescriptionText.TabIndex = 27;
            this._uiDescriptionText.Text = "*description";
            // 
            // _uiMscapeLogo
            // 
            this._uiMscapeLogo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._uiMscapeLogo.Image = global::mscapelibrary.Properties.Resources.Player_180_silver;
            this._uiMscapeLogo.Location = new System.Drawing.Point(0, 214);
            this._uiMscapeLogo.Name = "_uiMscapeLogo";
            this._uiMscapeLogo.Size = new System.Drawing.Size(254, 177);
            this._uiMscapeLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this._uiMscapeLogo.TabIndex = 18;
            this._uiMscapeLogo.TabStop = false;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(203, 6);
            // 
            // _rapiTimer
            // 
            this._rapiTimer.Interval = 1000;
            // 
            // _openFileDialog
            // 
            this._openFileDialog.Filter = "Compressed Mediascape Files (msz)|*.msz";
            // 
            // _uiMenuStrip
            // 
            this._uiMenuStrip.BackgroundImage = global::mscapelibrary.Properties.Resources.BlueBar_up_slice;
            this._uiMenuStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this._uiMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._uiMenuFile,
            this._uiMenuTools,
            this._uiMenuHelp});
            this._uiMenuStrip.Location = new System.Drawing.Point(0, 0);
            this._uiMenuStrip.Name = "_uiMenuStrip";
            this._uiMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this._uiMenuStrip.Size = new System.Drawing.Size(688, 24);
            this._uiMenuStrip.TabIndex = 0;
            this._uiMenuStrip.Text = "menuStrip1";
            // 
            // _uiMenuFile
            // 
            this._uiMenuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._uiMenuImport,
            this._uiMenuCreateNewMediascape,
            this._uiMenuInstallPlayer,
            toolStripSeparator3,
            this._uiMenuExit});
            this._uiMenuFile.Name = "_uiMenuFile";
            this._uiMenuFile.Size = new System.Drawing.Size(42, 20);
            this._uiMenuFile.Text = "*File";
            // 
            // _uiMenuImport
            // 
            this._uiMenuImport.Image = global::mscapelibrary.Properties.Resources.Import;
            this._uiMenuImport.Name = "_uiMenuImport";
            this._uiMenuImport.Size = new System.Drawing.Size(206, 22);
            this._uiMenuImport.Text = "*Import Mediascape";
            this._uiMenuImport.Click += new System.EventHandler(this.Menu_Import);
            // 
            // _uiMenuCreateNewMediascape
            // 
            this._uiMenuCreateNewMediascape.Image = global::mscapelibrary.Properties.Resources.Editor_16x;
            this._uiMenuCreateNewMediascape.Name = "_uiMenuCreateNewMediascape";
            this._uiMenuCreateNewMediascape.Size = new System.Drawing.Size(206, 22);
            this._uiMenuCreateNewMediascape.Text = "*Create New Mediascape";
            this._uiMenuCreateNewMediascape.Click += new System.EventHandler(this.Menu_CreateNewMediascape);
            // 
            // _uiMenuInstallPlayer
            // 
            this._uiMenuInstallPlayer.Image = global::mscapelibrary.Properties.Resources.device;
            this._uiMenuInstallPlayer.Name = "_uiMenuInstallPlayer";
            this._uiMenuInstallPlayer.Size = new System.Drawing.Size(206, 22);
            this._uiMenuInstallPlayer.Text = "*Install mscape player";
            this._uiMenuInstallPlayer.Click += new System.EventHandler(this.Menu_InstallPlayer);
            // 
            // _uiMenuExit
            // 
            this._uiMenuExit.Name = "_uiMenuExit";
            this._uiMenuExit.Size = new System.Drawing.Size(206, 22);
            this._uiMenuExit.Text = "*Exit";
            this._uiMenuExit.Click += new System.EventHandler(this.Menu_Exit);
            // 
            // _uiMenuTools
            // 
            this._uiMenuTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._uiMenuInstallLangPack,
            this._uiMenuDownloadLangPack,
            this._menuRefresh});
            this._uiMenuTools.Name = "_uiMenuTools";
            this._uiMenuTools.Size = new System.Drawing.Size(66, 20);
            this._uiMenuTools.Text = "*Options";
            this._uiMenuTools.Click += new System.EventHandler(this.Menu_Tools);
            // 
            // _uiMenuInstallLangPack
            // 
            this._uiMenuInstallLangPack.Enabled = false;
            this._uiMenuInstallLangPack.Name = "_uiMenuInstallLangPack";
            this._uiMenuInstallLangPack.Size = new System.Drawing.Size(210, 22);
            this._uiMenuInstallLangPack.Text = "*InstallLanguagePack";
            this._uiMenuInstallLangPack.Click += new System.EventHandler(this.Menu_InstallLangPack);
            // 
            // _uiMenuDownloadLangPack
            // 
            this._uiMenuDownloadLangPack.Enabled = false;
            this._uiMenuDownloadLangPack.Name = "_uiMenuDownloadLangPack";
            this._uiMenuDownloadLangPack.Size = new System.Drawing.Size(210, 22);
            this._uiMenuDownloadLangPack.Text = "*DownloadLanguagePack";
            this._uiMenuDownloadLangPack.Click += new System.EventHandler(this.Menu_DownloadLangPack);
            // 
            // _menuRefresh
            // 
            this._menuRefresh.Image = global::mscapelibrary.Properties.Resources.arrow_refresh_small;
            this._menuRefresh.Name = "_menuRefresh";
            this._menuRefresh.Size = new System.Drawing.Size(210, 22);
            this._menuRefresh.Text = "*Refresh Library";
            this._menuRefresh.Click += new System.EventHandler(this.Menu_Refresh);
            // 
            // _uiMenuHelp
            // 
            this._uiMenuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._uiMenuGettingStarted,
            this._uiMenuHelpContent,
            this._uiMenuAbout});
            this._uiMenuHelp.Name = "_uiMenuHelp";
            this._uiMenuHelp.Size = new System.Drawing.Size(49, 20);
            this._uiMenuHelp.Text = "*Help";
            // 
            // _uiMenuGettingStarted
            // 
            this._uiMenuGettingStarted.Image = global::mscapelibrary.Properties.Resources.book_addressHS;
            this._uiMenuGettingStarted.Name = "_uiMenuGettingStarted";
            this._uiMenuGettingStarted.Size = new System.Drawing.Size(158, 22);
            this._uiMenuGettingStarted.Text = "*Getting Started";
            this._uiMenuGettingStarted.Click += new System.EventHandler(this.Menu_GettingStarted);
            // 
            // _uiMenuHelpContent
            // 
            this._uiMenuHelpContent.Image = global::mscapelibrary.Properties.Resources.Help16;
            this._uiMenuHelpContent.Name = "_uiMenuHelpContent";
            this._uiMenuHelpContent.Size = new System.Drawing.Size(158, 22);
            this._uiMenuHelpContent.Text = "*Help Contents";
            this._uiMenuHelpContent.Click += new System.EventHandler(this.Menu_HelpContent);
            // 
            // _uiMenuAbout
            // 
            this._uiMenuAbout.Image = global::mscapelibrary.Properties.Resources.Player_16x;
            this._uiMenuAbout.Name = "_uiMenuAbout";
            this._uiMenuAbout.Size = new System.Drawing.Size(158, 22);
            this._uiMenuAbout.Text = "*About";
            this._uiMenuAbout.Click += new System.EventHandler(this.Menu_About);
            // 
            // _saveFileDialog
            // 
            this._saveFileDialog.Filter = "MSZ Files|*.msz";
            // 
            // _uiLibraryTable
            // 
            this._uiLibraryTable.BackColor = System.Drawing.Color.Transparent;
            this._uiLibraryTable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._uiLibraryTable.CalculateLocalSizes = true;
            this._uiLibraryTable.Cursor = System.Windows.Forms.Cursors.Hand;
            this._uiLibraryTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiLibraryTable.Location = new System.Drawing.Point(0, 0);
            this._uiLibraryTable.MBFreeSpace = 0;
            this._uiLibraryTable.Name = "_uiLibraryTable";
            this._uiLibraryTable.Size = new System.Drawing.Size(310, 420);
            this._uiLibraryTable.TabIndex = 16;
            this._uiLibraryTable.Theme = LibraryTable.Themes.Blue;
            // 
            // _uiDevicesPanel
            // 
            this._uiDevicesPanel.BackColor = System.Drawing.Color.Transparent;
            this._uiDevicesPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this._uiDevicesPanel.ImportOldScapesButtonVisible = false;
            this._uiDevicesPanel.InstallActiveSyncButtonVisible = false;
            this._uiDevicesPanel.Location = new System.Drawing.Point(0, 24);
            this._uiDevicesPanel.Name = "_uiDevicesPanel";
            this._uiDevicesPanel.PlayerNotInstalledPanelVisible = false;
            this._uiDevicesPanel.PlayerOutOfDatePanelVisible = false;
            this._uiDevicesPanel.Size = new System.Drawing.Size(122, 420);
            this._uiDevicesPanel.TabIndex = 17;
            // 
            // MscapeLibraryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(688, 444);
            this.Color1 = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(236)))), ((int)(((byte)(254)))));
            this.Color2 = System.Drawing.Color.FromArgb(((int)(((byte)(129)))), ((int)(((byte)(169)))), ((int)(((byte)(226)))));
            this.Controls.Add(_uiSplitContainer);
            this.Controls.Add(this._uiDevicesPanel);
            this.Controls.Add(this._uiMenuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MscapeLibraryForm";
            this.Text = "mscape library";
            this.Load += new System.EventHandler(this.MscapeLibraryForm2_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MscapeLibraryForm2_FormClosed);
            _uiSplitContainer.Panel1.ResumeLayout(false);
            _uiSplitContainer.Panel2.ResumeLayout(false);
            _uiSplitContainer.Panel2.PerformLayout();
            _uiSplitContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this._uiDescriptionToolbar.ResumeLayout(false);
            this._uiDescriptionToolbar.PerformLayout();
            this._uiDescriptionPanel.ResumeLayout(false);
            this._uiDescriptionPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._uiMscapeLogo)).EndInit();
            this._uiMenuStrip.ResumeLayout(false);
            this._uiMenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip _uiMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuFile;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuTools;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuHelp;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuImport;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuExit;
        private System.Windows.Forms.Timer _rapiTimer;
        private System.Windows.Forms.OpenFileDialog _openFileDialog;
        private mscapelibrary.User_Controls.DevicesPanel _uiDevicesPanel;
        private LibraryTable _uiLibraryTable;
        private System.Windows.Forms.FlowLayoutPanel _uiDescriptionPanel;
        private System.Windows.Forms.Label _uiDescriptionTitle;
        private System.Windows.Forms.Label _uiDescriptionTags;
        private System.Windows.Forms.Label _uiDescriptionCreators;
        private System.Windows.Forms.Label _uiDescriptionCreators2;
        private System.Windows.Forms.Label _uiDescriptionText;
        private System.Windows.Forms.PictureBox _uiMscapeLogo;
        private System.Windows.Forms.ToolStrip _uiDescriptionToolbar;
        private System.Windows.Forms.ToolStripButton _uiTest;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _uiExport;
        private System.Windows.Forms.ToolStripButton _uiEdit;
        private System.Windows.Forms.SaveFileDialog _saveFileDialog;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuInstallPlayer;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label _uiGetMediascapes;
        private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiMscapersDotCom;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuGettingStarted;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuHelpContent;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuAbout;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuCreateNewMediascape;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuInstallLangPack;
        private System.Windows.Forms.ToolStripMenuItem _uiMenuDownloadLangPack;
        private System.Windows.Forms.ToolStripMenuItem _menuRefresh;
    }
}
