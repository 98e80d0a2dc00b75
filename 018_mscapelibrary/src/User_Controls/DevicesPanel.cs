#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

#endregion

namespace mscapelibrary.User_Controls
{
    /// <summary>
    ///   User control that shows the list of available libraries and devices(disks).
    ///   This control is a simple flowlayoutpanel. All items have the same size and are only added
    ///   or removed when variatios occur(ie. Remove disk)
    /// </summary>
    public class DevicesPanel : UserControl
    {
        #region private members

        /// <summary>
        /// Owns the tooltip, which Dispose releases through this container.
        /// </summary>
        private IContainer components;

        // Flow layout panel that contains all items (library, disks, ...)
        private FlowLayoutPanel _uiLayout;

        // My Computer button.
        private Button _uiMyComputer;

        // Library radio button
        private RadioButton _uiLibrary;

        // Device (disks) button
        private Button _uiDevice;

        // Not connected button
        private Button _uiNotConnected;

        // This button will get the focuse when we want to make another control unselected
        private System.Windows.Forms.Button _uiFocusButton;

        // Tooltip for buttons
        private ToolTip _toolTip;

        /// <summary>
        /// The notice panels start hidden in the designer and are shown only through the visibility
        /// properties.
        /// </summary>
        private GartaFen.EditorLib.ColorToolbar.GradientPanelXP _uiPanelPlayerNotInstalled;
        private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiInstallPlayer;
        private Label _uiLabelPlayerNotInstalled;
        private GartaFen.EditorLib.ColorToolbar.GradientPanelXP _uiPanelSyncSoftware;
        private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiMoreInfo;
        private Label _uiLabelSyncSoftwareNotFound;
        private GartaFen.EditorLib.ColorToolbar.GradientPanelXP _uiPanelPlayerOutOfDate;
        private Label _uiPlayerOutOfDateText;
        private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiPlayerUpdateButton;
        private GartaFen.EditorLib.ColorToolbar.GradientPanelXP _uiPanelImportOldScapes;
        private Label _uiImportOldScapesText;
        private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiImportOldScapesButton;
        private Font _smallFont;

        #endregion

        #region fields

        /// <summary>
        ///   Delegate for LibrarySelected event.
        /// </summary>
        /// <param name = "name">Libvrary path</param>
        /// <param name="type">Library type</param>
        public delegate void LibrarySelectedEventHandler(string name, LibraryTypes type);

        #endregion

        #region events

        /// <summary>
        ///   Triggered when library selection is changed by user
        /// </summary>
        public event LibrarySelectedEventHandler LibrarySelected;

        /// <summary>
        /// triggered when the install player link is clicked
        /// </summary>
        public event EventHandler InstallPlayer;

        public event EventHandler InstallActiveSync;

        public event EventHandler ImportOldScapes;

        #endregion

        #region ctors

        /// <summary>
        ///   ctor
        /// </summary>
        public DevicesPanel()
        {
            InitializeComponent();

            // The last argument is the GDI character set; 0 is passed here.
            _smallFont = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular, GraphicsUnit.Point, ((0)));

            _uiLibrary.CheckedChanged += new EventHandler(Button_CheckedChanged);
            // Any library refresh from the form reselects Library, which raises LibrarySelected
            // with the library path if it was not already checked.
            MscapeLibraryForm.RefreshLibrary += new MscapeLibraryForm.RefreshLibraryEventHandler(HighlightLibrary);


            // Replaces the designer fonts with the one shared instance also given to created
            // buttons.
            _uiLibrary.Font = _uiNotConnected.Font = _smallFont;

            _uiInstallPlayer.Click += new EventHandler(delegate(Object o, EventArgs a) 
                {
                    if (InstallPlayer != null) 
                    {
                        InstallPlayer(this, EventArgs.Empty);
                    }
                });
            // The update link raises the same InstallPlayer event as the install link, so the
            // handler cannot tell them apart by sender.
            _uiPlayerUpdateButton.Click += new EventHandler(delegate(Object o, EventArgs a)
                {
                    if (InstallPlayer != null)
                    {
                        InstallPlayer(this, EventArgs.Empty);
                    }
                });
            _uiImportOldScapesButton.Click += new EventHandler(delegate(Object o, EventArgs a)
                {
                    if (ImportOldScapes != null)
                    {
                        ImportOldScapes(this, EventArgs.Empty);
                    }
                });
            // The more-info link of the sync software notice raises InstallActiveSync.
            _uiMoreInfo.Click += new EventHandler(delegate(Object o, EventArgs a)
                {
                    if (InstallActiveSync != null)
                    {
                        InstallActiveSync(this, EventArgs.Empty);
                    }
                });

            _uiMyComputer.Text = Properties.Strings.MyComputer;
            _uiLibrary.Text = Properties.Strings.Library;
            _uiDevice.Text = Properties.Strings.Device;
            _uiNotConnected.Text = Properties.Strings.NotConnected;
            _uiLabelPlayerNotInstalled.Text = Properties.Strings.PlayerNotInstalled;
            _uiLabelSyncSoftwareNotFound.Text = Properties.Strings.ActiveSyncNotFound;
            _uiMoreInfo.Text = Properties.Strings.MoreInfo;
            _uiInstallPlayer.Text = Properties.Strings.InstallPlayer;
            _uiPlayerOutOfDateText.Text = Properties.Strings.PlayerOutOfDatePanelText;
            _uiPlayerUpdateButton.Text = Properties.Strings.PlayerOutOfDatePanelUpdateText;
            _uiImportOldScapesText.Text = Properties.Strings.ImportOldScapesText;
            _uiImportOldScapesButton.Text = Properties.Strings.ImportOldScapesButton;
           
            _toolTip.SetToolTip(_uiLibrary, Properties.Strings.LibraryTooltip);
            _toolTip.SetToolTip(_uiNotConnected, Properties.Strings.NotConnectedTooltip);
        }

        #endregion

        /// <summary>
        /// clean up resources
        /// </summary>
        /// <param name="disposing"></param>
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
            this._uiLayout = new System.Windows.Forms.FlowLayoutPanel();
            this._uiMyComputer = new System.Windows.Forms.Button();
            this._uiLibrary = new System.Windows.Forms.RadioButton();
            this._uiPanelImportOldScapes = new GartaFen.EditorLib.ColorToolbar.GradientPanelXP();
            this._uiImportOldScapesText = new System.Windows.Forms.Label();
            this._uiImportOldScapesButton = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
            this._uiDevice = new System.Windows.Forms.Button();
            this._uiNotConnected = new System.Windows.Forms.Button();
            this._uiFocusButton = new System.Windows.Forms.Button();
            this._uiPanelPlayerNotInstalled = new GartaFen.EditorLib.ColorToolbar.GradientPanelXP();
            this._uiLabelPlayerNotInstalled = new System.Windows.Forms.Label();
            this._uiInstallPlayer = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
            this._uiPanelSyncSoftware = new GartaFen.EditorLib.ColorToolbar.GradientPanelXP();
            this._uiLabelSyncSoftwareNotFound = new System.Windows.Forms.Label();
            this._uiMoreInfo = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
            this._uiPanelPlayerOutOfDate = new GartaFen.EditorLib.ColorToolbar.GradientPanelXP();
            this._uiPlayerOutOfDateText = new System.Windows.Forms.Label();
            this._uiPlayerUpdateButton = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            System.Windows.Forms.PictureBox pictureBox1 = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.PictureBox pictureBox2 = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.PictureBox pictureBox3 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox3)).BeginInit();
            this._uiLayout.SuspendLayout();
            this._uiPanelImportOldScapes.SuspendLayout();
            this._uiPanelPlayerNotInstalled.SuspendLayout();
            this._uiPanelSyncSoftware.SuspendLayout();
            this._uiPanelPlayerOutOfDate.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            pictureBox1.BackgroundImage = global::mscapelibrary.Properties.Resources.warning;
            pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            pictureBox1.Location = new System.Drawing.Point(0, 0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(114, 32);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            pictureBox2.BackgroundImage = global::mscapelibrary.Properties.Resources.warning;
            pictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            pictureBox2.Dock = System.Windows.Forms.DockStyle.Top;
            pictureBox2.Location = new System.Drawing.Point(0, 0);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new System.Drawing.Size(114, 32);
            pictureBox2.TabIndex = 0;
            pictureBox2.TabStop = false;
            // 
            // pictureBox3
            // 
            pictureBox3.BackgroundImage = global::mscapelibrary.Properties.Resources.warning;
            pictureBox3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            pictureBox3.Dock = System.Windows.Forms.DockStyle.Top;
            pictureBox3.Location = new System.Drawing.Point(0, 0);
            pictureBox3.Name = "pictureBox3";
            pictureBox3.Size = new System.Drawing.Size(114, 32);
            pictureBox3.TabIndex = 0;
            pictureBox3.TabStop = false;
            // 
            // _uiLayout
            // 
            this._uiLayout.Controls.Add(this._uiMyComputer);
            this._uiLayout.Controls.Add(this._uiLibrary);
            this._uiLayout.Controls.Add(this._uiPanelImportOldScapes);
            this._uiLayout.Controls.Add(this._uiDevice);
            this._uiLayout.Controls.Add(this._uiNotConnected);
            this._uiLayout.Controls.Add(this._uiFocusButton);
            this._uiLayout.Controls.Add(this._uiPanelPlayerNotInstalled);
            this._uiLayout.Controls.Add(this._uiPanelSyncSoftware);
            this._uiLayout.Controls.Add(this._uiPanelPlayerOutOfDate);
            this._uiLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiLayout.Location = new System.Drawing.Point(0, 0);
            this._uiLayout.Margin = new System.Windows.Forms.Padding(0);
            this._uiLayout.Name = "_uiLayout";
            this._uiLayout.Size = new System.Drawing.Size(122, 489);
            this._uiLayout.TabIndex = 0;
            // 
            // _uiMyComputer
            // 
            this._uiMyComputer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._uiMyComputer.BackgroundImage = global::mscapelibrary.Properties.Resources.MyComputerHeaderBackground;
            this._uiMyComputer.Enabled = false;
            this._uiMyComputer.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this._uiMyComputer.FlatAppearance.BorderSize = 0;
            this._uiMyComputer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._uiMyComputer.Location = new System.Drawing.Point(0, 0);
            this._uiMyComputer.Margin = new System.Windows.Forms.Padding(0);
            this._uiMyComputer.Name = "_uiMyComputer";
            this._uiMyComputer.Size = new System.Drawing.Size(122, 22);
            this._uiMyComputer.TabIndex = 38;
            this._uiMyComputer.TabStop = false;
            this._uiMyComputer.Text = "*My Computer";
            this._uiMyComputer.UseVisualStyleBackColor = true;
            // 
            // _uiLibrary
            // 
            this._uiLibrary.Appearance = System.Windows.Forms.Appearance.Button;
            this._uiLibrary.BackColor = System.Drawing.Color.Transparent;
            this._uiLibrary.Cursor = System.Windows.Forms.Cursors.Arrow;
            this._uiLibrary.FlatAppearance.BorderSize = 0;
            this._uiLibrary.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this._uiLibrary.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this._uiLibrary.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this._uiLibrary.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._uiLibrary.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiLibrary.Image = global::mscapelibrary.Properties.Resources.library16;
            this._uiLibrary.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this._uiLibrary.Location = new System.Drawing.Point(0, 22);
            this._uiLibrary.Margin = new System.Windows.Forms.Padding(0);
            this._uiLibrary.Name = "_uiLibrary";
            this._uiLibrary.Size = new System.Drawing.Size(122, 23);
            this._uiLibrary.TabIndex = 39;
            this._uiLibrary.Text = "*Library";
            this._uiLibrary.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._uiLibrary.UseVisualStyleBackColor = false;
            // 
            // _uiPanelImportOldScapes
            // 
            this._uiPanelImportOldScapes.BackColor = System.Drawing.SystemColors.Info;
            this._uiPanelImportOldScapes.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(236)))), ((int)(((byte)(254)))));
            this._uiPanelImportOldScapes.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(129)))), ((int)(((byte)(169)))), ((int)(((byte)(226)))));
            this._uiPanelImportOldScapes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._uiPanelImportOldScapes.Controls.Add(this._uiImportOldScapesText);
            this._uiPanelImportOldScapes.Controls.Add(this._uiImportOldScapesButton);
            this._uiPanelImportOldScapes.ForeColor = System.Drawing.SystemColors.WindowText;
            this._uiPanelImportOldScapes.Gradient = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this._uiPanelImportOldScapes.Location = new System.Drawing.Point(3, 48);
            this._uiPanelImportOldScapes.Name = "_uiPanelImportOldScapes";
            this._uiPanelImportOldScapes.Size = new System.Drawing.Size(116, 49);
            this._uiPanelImportOldScapes.TabIndex = 48;
            this._uiPanelImportOldScapes.Visible = false;
            // 
            // _uiImportOldScapesText
            // 
            this._uiImportOldScapesText.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiImportOldScapesText.Location = new System.Drawing.Point(0, 0);
            this._uiImportOldScapesText.Name = "_uiImportOldScapesText";
            this._uiImportOldScapesText.Size = new System.Drawing.Size(114, 31);
            this._uiImportOldScapesText.TabIndex = 1;
            this._uiImportOldScapesText.Text = "*mscape library 2.0 mediascapes found";
            this._uiImportOldScapesText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _uiImportOldScapesButton
            // 
            this._uiImportOldScapesButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._uiImportOldScapesButton.Location = new System.Drawing.Point(0, 31);
            this._uiImportOldScapesButton.Name = "_uiImportOldScapesButton";
            this._uiImportOldScapesButton.Size = new System.Drawing.Size(114, 16);
            this._uiImportOldScapesButton.TabIndex = 2;
            this._uiImportOldScapesButton.TabStop = true;
            this._uiImportOldScapesButton.Text = "*Import";
            this._uiImportOldScapesButton.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _uiDevice
            // 
            this._uiDevice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._uiDevice.BackgroundImage = global::mscapelibrary.Properties.Resources.MyComputerHeaderBackground;
            this._uiDevice.Enabled = false;
            this._uiDevice.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this._uiDevice.FlatAppearance.BorderSize = 0;
            this._uiDevice.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._uiDevice.Location = new System.Drawing.Point(0, 110);
            this._uiDevice.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this._uiDevice.Name = "_uiDevice";
            this._uiDevice.Size = new System.Drawing.Size(122, 22);
            this._uiDevice.TabIndex = 41;
            this._uiDevice.TabStop = false;
            this._uiDevice.Text = "*Device";
            this._uiDevice.UseVisualStyleBackColor = true;
            // 
            // _uiNotConnected
            // 
            this._uiNotConnected.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._uiNotConnected.Enabled = false;
            this._uiNotConnected.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this._uiNotConnected.FlatAppearance.BorderSize = 0;
            this._uiNotConnected.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this._uiNotConnected.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this._uiNotConnected.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._uiNotConnected.Image = global::mscapelibrary.Properties.Resources.device;
            this._uiNotConnected.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._uiNotConnected.Location = new System.Drawing.Point(0, 132);
            this._uiNotConnected.Margin = new System.Windows.Forms.Padding(0);
            this._uiNotConnected.Name = "_uiNotConnected";
            this._uiNotConnected.Size = new System.Drawing.Size(122, 26);
            this._uiNotConnected.TabIndex = 42;
            this._uiNotConnected.Text = "*Not Connected";
            this._uiNotConnected.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._uiNotConnected.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._uiNotConnected.UseVisualStyleBackColor = true;
            // 
            // _uiFocusButton
            // 
            this._uiFocusButton.Location = new System.Drawing.Point(3, 161);
            this._uiFocusButton.Name = "_uiFocusButton";
            this._uiFocusButton.Size = new System.Drawing.Size(0, 0);
            this._uiFocusButton.TabIndex = 1;
            this._uiFocusButton.Text = "button1";
            this._uiFocusButton.UseVisualStyleBackColor = true;
            // 
            // _uiPanelPlayerNotInstalled
            // 
            this._uiPanelPlayerNotInstalled.BackColor = System.Drawing.SystemColors.Info;
            this._uiPanelPlayerNotInstalled.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(236)))), ((int)(((byte)(254)))));
            this._uiPanelPlayerNotInstalled.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(129)))), ((int)(((byte)(169)))), ((int)(((byte)(226)))));
            this._uiPanelPlayerNotInstalled.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._uiPanelPlayerNotInstalled.Controls.Add(this._uiLabelPlayerNotInstalled);
            this._uiPanelPlayerNotInstalled.Controls.Add(this._uiInstallPlayer);
            this._uiPanelPlayerNotInstalled.Controls.Add(pictureBox1);
            this._uiPanelPlayerNotInstalled.ForeColor = System.Drawing.SystemColors.WindowText;
            this._uiPanelPlayerNotInstalled.Gradient = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this._uiPanelPlayerNotInstalled.Location = new System.Drawing.Point(3, 167);
            this._uiPanelPlayerNotInstalled.Name = "_uiPanelPlayerNotInstalled";
            this._uiPanelPlayerNotInstalled.Size = new System.Drawing.Size(116, 81);
            this._uiPanelPlayerNotInstalled.TabIndex = 45;
            this._uiPanelPlayerNotInstalled.Visible = false;
            // 
            // _uiLabelPlayerNotInstalled
            // 
            this._uiLabelPlayerNotInstalled.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiLabelPlayerNotInstalled.Location = new System.Drawing.Point(0, 32);
            this._uiLabelPlayerNotInstalled.Name = "_uiLabelPlayerNotInstalled";
            this._uiLabelPlayerNotInstalled.Size = new System.Drawing.Size(114, 31);
            this._uiLabelPlayerNotInstalled.TabIndex = 1;
            this._uiLabelPlayerNotInstalled.Text = "*mscape player not installed";
            this._uiLabelPlayerNotInstalled.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _uiInstallPlayer
            // 
            this._uiInstallPlayer.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._uiInstallPlayer.Location = new System.Drawing.Point(0, 63);
            this._uiInstallPlayer.Name = "_uiInstallPlayer";
            this._uiInstallPlayer.Size = new System.Drawing.Size(114, 16);
            this._uiInstallPlayer.TabIndex = 2;
            this._uiInstallPlayer.TabStop = true;
            this._uiInstallPlayer.Text = "*Install...";
            this._uiInstallPlayer.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _uiPanelSyncSoftware
            // 
            this._uiPanelSyncSoftware.BackColor = System.Drawing.SystemColors.Info;
            this._uiPanelSyncSoftware.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(236)))), ((int)(((byte)(254)))));
            this._uiPanelSyncSoftware.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(129)))), ((int)(((byte)(169)))), ((int)(((byte)(226)))));
            this._uiPanelSyncSoftware.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._uiPanelSyncSoftware.Controls.Add(this._uiLabelSyncSoftwareNotFound);
            this._uiPanelSyncSoftware.Controls.Add(this._uiMoreInfo);
            this._uiPanelSyncSoftware.Controls.Add(pictureBox2);
            this._uiPanelSyncSoftware.ForeColor = System.Drawing.SystemColors.WindowText;
            this._uiPanelSyncSoftware.Gradient = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this._uiPanelSyncSoftware.Location = new System.Drawing.Point(3, 254);
            this._uiPanelSyncSoftware.Name = "_uiPanelSyncSoftware";
            this._uiPanelSyncSoftware.Size = new System.Drawing.Size(116, 96);
            this._uiPanelSyncSoftware.TabIndex = 46;
            this._uiPanelSyncSoftware.Visible = false;
            // 
            // _uiLabelSyncSoftwareNotFound
            // 
            this._uiLabelSyncSoftwareNotFound.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiLabelSyncSoftwareNotFound.Location = new System.Drawing.Point(0, 32);
            this._uiLabelSyncSoftwareNotFound.Name = "_uiLabelSyncSoftwareNotFound";
            this._uiLabelSyncSoftwareNotFound.Size = new System.Drawing.Size(114, 46);
            this._uiLabelSyncSoftwareNotFound.TabIndex = 1;
            this._uiLabelSyncSoftwareNotFound.Text = "*Device synchronization software not found";
            this._uiLabelSyncSoftwareNotFound.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _uiMoreInfo
            // 
            this._uiMoreInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._uiMoreInfo.Location = new System.Drawing.Point(0, 78);
            this._uiMoreInfo.Name = "_uiMoreInfo";
            this._uiMoreInfo.Size = new System.Drawing.Size(114, 16);
            this._uiMoreInfo.TabIndex = 2;
            this._uiMoreInfo.TabStop = true;
            this._uiMoreInfo.Text = "*More Info..";
            this._uiMoreInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _uiPanelPlayerOutOfDate
            // 
            this._uiPanelPlayerOutOfDate.BackColor = System.Drawing.SystemColors.Info;
            this._uiPanelPlayerOutOfDate.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(236)))), ((int)(((byte)(254)))));
            this._uiPanelPlayerOutOfDate.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(129)))), ((int)(((byte)(169)))), ((int)(((byte)(226)))));
            this._uiPanelPlayerOutOfDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._uiPanelPlayerOutOfDate.Controls.Add(this._uiPlayerOutOfDateText);
            this._uiPanelPlayerOutOfDate.Controls.Add(this._uiPlayerUpdateButton);
            this._uiPanelPlayerOutOfDate.Controls.Add(pictureBox3);
            this._uiPanelPlayerOutOfDate.ForeColor = System.Drawing.SystemColors.WindowText;
            this._uiPanelPlayerOutOfDate.Gradient = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this._uiPanelPlayerOutOfDate.Location = new System.Drawing.Point(3, 356);
            this._uiPanelPlayerOutOfDate.Name = "_uiPanelPlayerOutOfDate";
            this._uiPanelPlayerOutOfDate.Size = new System.Drawing.Size(116, 81);
            this._uiPanelPlayerOutOfDate.TabIndex = 47;
            this._uiPanelPlayerOutOfDate.Visible = false;
            // 
            // _uiPlayerOutOfDateText
            // 
            this._uiPlayerOutOfDateText.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiPlayerOutOfDateText.Location = new System.Drawing.Point(0, 32);
            this._uiPlayerOutOfDateText.Name = "_uiPlayerOutOfDateText";
            this._uiPlayerOutOfDateText.Size = new System.Drawing.Size(114, 31);
            this._uiPlayerOutOfDateText.TabIndex = 1;
            this._uiPlayerOutOfDateText.Text = "*mscape player out-of-date";
            this._uiPlayerOutOfDateText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _uiPlayerUpdateButton
            // 
            this._uiPlayerUpdateButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._uiPlayerUpdateButton.Location = new System.Drawing.Point(0, 63);
            this._uiPlayerUpdateButton.Name = "_uiPlayerUpdateButton";
            this._uiPlayerUpdateButton.Size = new System.Drawing.Size(114, 16);
            this._uiPlayerUpdateButton.TabIndex = 2;
            this._uiPlayerUpdateButton.TabStop = true;
            this._uiPlayerUpdateButton.Text = "*Update";
            this._uiPlayerUpdateButton.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // DevicesPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this._uiLayout);
            this.Name = "DevicesPanel";
            this.Size = new System.Drawing.Size(122, 489);
            this.Load += new System.EventHandler(this.DevicesPanel_Load);
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox3)).EndInit();
            this._uiLayout.ResumeLayout(false);
            this._uiPanelImportOldScapes.ResumeLayout(false);
            this._uiPanelPlayerNotInstalled.ResumeLayout(false);
            this._uiPanelSyncSoftware.ResumeLayout(false);
            this._uiPanelPlayerOutOfDate.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        void DevicesPanel_Load(object sender, EventArgs e)
        {
            // Checking is deferred until queued messages run, after Load returns. Checking
            // _uiLibrary raises LibrarySelected with its Tag, so SetLibraryFolder must have been
            // called by then; the cast would give null and info.Path would fail.
            BeginInvoke((MethodInvoker)delegate { _uiLibrary.Checked = true; });
        }

        #region public properties

        /// <summary>
        /// Gets/Sets the visibility for active sync panel
        /// </summary>
        public bool InstallActiveSyncButtonVisible {
            get
            {
                // Control.Visible reads false while any parent is hidden, so this can read false
                // even after being set to true.
                return _uiPanelSyncSoftware.Visible;
            }
            set
            {
                _uiPanelSyncSoftware.Visible = value;
            }
        }

        /// <summary>
        /// Gets/Sets the visibility for import v2 scapes panel
        /// </summary>
        public bool ImportOldScapesButtonVisible
        {
            get
            {
                return _uiPanelImportOldScapes.Visible;
            }
            set
            {
                _uiPanelImportOldScapes.Visible = value;
            }
        }

        public bool PlayerNotInstalledPanelVisible
        {
            get
            {
                return _uiPanelPlayerNotInstalled.Visible;
            }
            set
            {
                _uiPanelPlayerNotInstalled.Visible = value;
            }
        }

        public bool PlayerOutOfDatePanelVisible
        {
            get
            {
                return _uiPanelPlayerOutOfDate.Visible;
            }
            set
            {
                _uiPanelPlayerOutOfDate.Visible = value;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        ///   Creates a button (radio button) for a disk or device that was connected.
        /// </summary>
        /// <param name="name">Name of button</param>
        /// <param name = "device">Is this device info?</param>
        /// <returns>button</returns>
        RadioButton CreateButton(string name, bool device)
        {
            RadioButton btn = new RadioButton();
            // Every property is copied from _uiLibrary so that disk and device buttons look like
            // the library entry. Location is overridden by the flow layout.
            btn.Appearance = _uiLibrary.Appearance;
            btn.BackColor = _uiLibrary.BackColor;
            btn.Dock = _uiLibrary.Dock;
            btn.FlatStyle = _uiLibrary.FlatStyle;
            btn.FlatAppearance.BorderColor = _uiLibrary.FlatAppearance.BorderColor;
            btn.FlatAppearance.BorderSize = _uiLibrary.FlatAppearance.BorderSize;
            btn.FlatAppearance.CheckedBackColor = _uiLibrary.FlatAppearance.CheckedBackColor;
            btn.FlatAppearance.MouseDownBackColor = _uiLibrary.FlatAppearance.MouseDownBackColor;
            btn.FlatAppearance.MouseOverBackColor = _uiLibrary.FlatAppearance.MouseOverBackColor;

            // The shared small font is used so created buttons match _uiLibrary and
            // _uiNotConnected.
            btn.Font = _smallFont;       
            if (device)
            {
                btn.Image = Properties.Resources.device;
            }
            else
            {
                btn.Image = Properties.Resources.drive;
            }
            btn.ImageAlign = _uiLibrary.ImageAlign;
            btn.Location = _uiLibrary.Location;
            btn.Margin = _uiLibrary.Margin;
            btn.Size = _uiLibrary.Size;
            // Backslashes are stripped for display, e.g. "E:\" shows as "E:". The Tag keeps the
            // unmodified path.
            btn.Text = name.Replace("\\", string.Empty);
            btn.TextAlign = _uiLibrary.TextAlign;
            btn.TextImageRelation = _uiLibrary.TextImageRelation;
            btn.UseVisualStyleBackColor = _uiLibrary.UseVisualStyleBackColor;

            return btn;
        }

        /// <summary>
        ///   Searches buttons and removes button that has given tag value.
        ///   This is used when disk/device is dissconnected and we want to remove it from UI.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="type"></param>
        void RemoveButton(string folder, LibraryTypes type)
        {        
            // Find button
            RadioButton removed = null;
            foreach (Control t in _uiLayout.Controls)
            {
                if (t is RadioButton && t.Tag is MediascapeLibraryInfo)
                {
                    MediascapeLibraryInfo info = (MediascapeLibraryInfo) t.Tag;
                    // Paths match case-insensitively, and the type must match too. The same path
                    // with another type is a different button.
                    if (info.Path.ToLower() == folder.ToLower() && info.LibraryType == type)
                    {
                        removed = (RadioButton)t;
                        break;
                    }
                }
            }

            if (removed != null)
            {
             
                // A new delegate with the same target and method compares equal, so this detaches
                // the handler added at creation.
                removed.CheckedChanged -= new EventHandler(Button_CheckedChanged);
                _uiLayout.Controls.Remove(removed);
            }
        }

        /// <summary>
        ///   Gets button with given tag value.
        /// </summary>
        /// <param name="folder">Folder path</param>
        /// <param name="type">Library type</param>
        /// <returns>button or null if not found</returns>
        RadioButton FindButton(string folder, LibraryTypes type)
        {
            foreach (Control t in _uiLayout.Controls)
            {
                if (t is RadioButton && t.Tag is MediascapeLibraryInfo)
                {
                    MediascapeLibraryInfo info = (MediascapeLibraryInfo)t.Tag;
                    if (info.Path.ToLower() == folder.ToLower() && info.LibraryType == type)
                    {
                        return (RadioButton)t;
                    }
                }
            }            
            return null;
        }

        #endregion

        #region public methods

        #region event handlers

        /// <summary>
        ///   Handles button selection change.
        ///   Triggers LibrarySelected event.
        /// </summary>
        /// <param name="sender">button</param>
        /// <param name="e">event args</param>
        void Button_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton btn = (RadioButton)sender;
            // CheckedChanged fires on both the button losing the check and the one gaining it.
            // Only the checked one raises LibrarySelected, so one event is raised per change.
            if (btn.Checked)
            {
                MediascapeLibraryInfo info = (MediascapeLibraryInfo)btn.Tag;
                if (LibrarySelected != null)
                {
                    LibrarySelected(info.Path, info.LibraryType);
                }
            }
        }

        /// <summary>
        /// Highlights library button
        /// </summary>
        void HighlightLibrary()
        {
            _uiLibrary.Checked = true;
        }

        #endregion

        /// <summary>
        ///   Disk is connected to systme.
        ///   Create a button for it.
        /// </summary>
        /// <param name="drive">Disk drive info</param>
        public void DriveAdded(string drive)
        {         
            // Repeated notifications for an already listed drive are ignored.
            if (FindButton(drive, LibraryTypes.Disk) == null)
            {
                RadioButton btn = CreateButton(drive, false);
                btn.Tag = new MediascapeLibraryInfo(drive, LibraryTypes.Disk);
                _toolTip.SetToolTip(btn, String.Format(Properties.Strings.RemovableDiskTooltip, btn.Text));
                _uiLayout.SuspendLayout();
                _uiLayout.Controls.Add(btn);
                // FlowLayoutPanel places children by index and BringToFront moves a control to
                // index 0. These three calls, in this order, leave My Computer first, Library
                // second and the new disk third. Later disks are inserted above earlier ones, so
                // the newest disk is listed first.
                btn.BringToFront();
                _uiLibrary.BringToFront();
                _uiMyComputer.BringToFront();
                btn.CheckedChanged += new EventHandler(Button_CheckedChanged);             
                _uiLayout.ResumeLayout();
            }
        }

        /// <summary>
        ///   Disk is dissconnected.
        ///   Remove button.
        /// </summary>
        /// <param name="drive"></param>
        public void DriveRemoved(string drive)
        {
            string selected;
            LibraryTypes type;
            // GetSelectedLibrary throws when nothing is checked, so this needs a selection to
            // exist, e.g. after the deferred check from Load has run.
            GetSelectedLibrary(out selected, out type);

            // Selection moves to Library before the button goes away, so LibrarySelected reports a
            // button that still exists.
            if (selected == drive && type == LibraryTypes.Disk)
            {
                _uiLibrary.Checked = true;
            }

            RemoveButton(drive, LibraryTypes.Disk);
        }

        /// <summary>
        ///   Device folder was connected.
        ///   Create a button for it.
        /// </summary>
        /// <param name="folder"></param>
        public void DeviceFolderAdded(string folder)
        {
            // Repeated notifications for an already listed folder are ignored.
            if (FindButton(folder, LibraryTypes.RemoteFolder) == null)
            {
                RadioButton btn = CreateButton(folder, true);
                btn.Tag = new MediascapeLibraryInfo(folder, LibraryTypes.RemoteFolder);
                _toolTip.SetToolTip(btn, String.Format(Properties.Strings.DeviceDriveTooltip, btn.Text));
                _uiLayout.SuspendLayout();
                // Device folders are appended at the end of the flow, after the notice panels,
                // with no reordering.
                _uiLayout.Controls.Add(btn);                
                btn.CheckedChanged += new EventHandler(Button_CheckedChanged);
                _uiLayout.ResumeLayout();
            }        
        }

        /// <summary>
        ///   Device folder was dissconnected.
        ///   Remove button.
        /// </summary>
        /// <param name="folder"></param>
        public void DeviceFolderRemoved(string folder)
        {           
            // A missing folder is ignored, since RemoveButton does nothing when no button matches.
            RemoveButton(folder, LibraryTypes.RemoteFolder);
        }

        /// <summary>
        /// Sets library path
        /// </summary>
        /// <param name="folder">path</param>
        public void SetLibraryFolder(string folder)
        {
            // The library button is tagged as LibraryTypes.Disk, so a disk lookup with the library
            // path finds it. FindButton scans in child order and Library comes before every disk,
            // so Library is the button returned. A drive equal to that path is never added as a
            // separate button.
            _uiLibrary.Tag = new MediascapeLibraryInfo(folder, LibraryTypes.Disk);
        }

        /// <summary>
        /// Sets selected library
        /// </summary>
        /// <param name="folder">path</param>
        /// <param name="type">library type</param>
        public void SetSelectedLibrary(string folder, LibraryTypes type)
        {
            RadioButton btn = FindButton(folder, type);
            if (btn != null)
            {
                btn.Checked = true;
            }
        }

        /// <summary>
        ///   Gets selected library.
        /// </summary>
        /// <param name="folder">Lbiray path</param>
        /// <param name="type">Library type</param>
        public void GetSelectedLibrary(out string folder, out LibraryTypes type)
        {        
            foreach (Control t in _uiLayout.Controls)
            {
                // RadioButtons in one container are mutually exclusive, so the first checked one
                // is the only one.
                if (t is RadioButton && ((RadioButton)t).Checked)
                {
                    if (t.Tag is MediascapeLibraryInfo)
                    {
                        MediascapeLibraryInfo info = (MediascapeLibraryInfo) t.Tag;
                        folder = info.Path;
                        type = info.LibraryType;
                        return;
                    }
                }
            }                    
            // Reached when no tagged RadioButton is checked, for instance before Load's deferred
            // check, or when the library Tag is unset.
            throw new Exception("No library is selected");    
        }

        /// <summary>
        ///   Device was connected, show it on UI
        /// </summary>
        public void DeviceConnected()
        {
            // Only the placeholder is hidden; folders on the device are added through
            // DeviceFolderAdded.
            _uiNotConnected.Visible = false;
        }

        /// <summary>
        ///   Device  was disconnected, remove it from UI
        /// </summary> 
        public void DeviceDisconnected()
        {
            // Library must be selected
            string folder;
            LibraryTypes type;
            GetSelectedLibrary(out folder, out type);
            if (type == LibraryTypes.RemoteFolder)
            {
                _uiLibrary.Checked = true;
            }

            // Remove buttons
            List<RadioButton> remove = new List<RadioButton>();
            foreach (Control t in _uiLayout.Controls)
            {
                if (t is RadioButton && t.Tag is MediascapeLibraryInfo)
                {
                    MediascapeLibraryInfo info = (MediascapeLibraryInfo)t.Tag;
                    if (info.LibraryType == LibraryTypes.RemoteFolder)
                    {
                        remove.Add((RadioButton)t);
                    }
                }
            }

            // Check change
            foreach (RadioButton t in remove)
            {
                if (t.Checked)
                {
                    _uiLibrary.Checked = true;
                    break;
                }
            }

            _uiLayout.SuspendLayout();


            // Show not connected button
            _uiNotConnected.Visible = true;
            foreach (Control t in remove)
            {
                _uiLayout.Controls.Remove(t);
            }

            // Player notices are cleared on disconnect; only the caller sets them again.
            PlayerNotInstalledPanelVisible = false;
            PlayerOutOfDatePanelVisible = false;
            _uiLayout.ResumeLayout();
        }

        /// <summary>
        /// Gets available destinations for coping selected library.
        /// </summary>
        /// <returns>destinations</returns>
        public MediascapeLibraryInfo[] GetCopyDestinations()
        {
            string selectedPath;
            LibraryTypes selectedType;
            GetSelectedLibrary(out selectedPath, out selectedType);
            // The selected button is excluded from the destinations. The Library button is
            // included when it is not selected, since it has a MediascapeLibraryInfo Tag.
            RadioButton selected = FindButton(selectedPath, selectedType);

            List<MediascapeLibraryInfo> library = new List<MediascapeLibraryInfo>();
            foreach (Control t in _uiLayout.Controls)
            {
                if (t is RadioButton && t != selected && t.Tag is MediascapeLibraryInfo)
                {
                    MediascapeLibraryInfo ctrl = (MediascapeLibraryInfo) t.Tag;
                    library.Add(ctrl);
                }
            }
            return library.ToArray();
        }

        #endregion
    }
}
