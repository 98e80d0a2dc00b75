namespace EaselEmulator.UserControls
{
    partial class DebugWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._uiScriptCollapsablePanel = new GartaFen.EditorLib.CollapsablePanel();
            this._uiScriptView = new GartaFen.EditorLib.ScriptTreeView();
            this.button2 = new System.Windows.Forms.Button();
            this.splitter1 = new GartaFen.EditorLib.Controls.ShadedSplitter();
            this._uiPropertiesCollapsablePanel = new GartaFen.EditorLib.CollapsablePanel();
            this._uiPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.button1 = new System.Windows.Forms.Button();
            this._menuExtender = new ControlVault.MenuSuite.MenuEx(this.components);
            this._menuPainter = new ControlVault.MenuSuite.Office2003MenuPainter(this.components);
            this._uiScriptCollapsablePanel.SuspendLayout();
            this._uiPropertiesCollapsablePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _uiScriptCollapsablePanel
            // 
            this._uiScriptCollapsablePanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this._uiScriptCollapsablePanel.Controls.Add(this._uiScriptView);
            this._uiScriptCollapsablePanel.Controls.Add(this.button2);
            this._uiScriptCollapsablePanel.Dock = System.Windows.Forms.DockStyle.Left;
            this._uiScriptCollapsablePanel.Expandable = false;
            this._uiScriptCollapsablePanel.Expanded = true;
            this._uiScriptCollapsablePanel.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiScriptCollapsablePanel.HeaderHeight = 20;
            this._uiScriptCollapsablePanel.HeaderIconNormal = null;
            this._uiScriptCollapsablePanel.HeaderIconOver = null;
            this._uiScriptCollapsablePanel.HeaderText = "Script";
            this._uiScriptCollapsablePanel.HomeLocation = new System.Drawing.Point(0, 0);
            this._uiScriptCollapsablePanel.HotTrackStyle = GartaFen.EditorLib.CollapsablePanel.HotTrackStyles.None;
            this._uiScriptCollapsablePanel.Location = new System.Drawing.Point(0, 0);
            this._uiScriptCollapsablePanel.ManageControls = false;
            this._uiScriptCollapsablePanel.Name = "_uiScriptCollapsablePanel";
            this._uiScriptCollapsablePanel.RoundedCorners = true;
            this._uiScriptCollapsablePanel.Size = new System.Drawing.Size(248, 472);
            this._uiScriptCollapsablePanel.TabIndex = 14;
            // 
            // _uiScriptView
            // 
            this._uiScriptView.AllowDrop = true;
            this._uiScriptView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiScriptView.FullRowSelect = true;
            this._uiScriptView.HideSelection = false;
            this._uiScriptView.LabelEdit = true;
            this._uiScriptView.Location = new System.Drawing.Point(0, 21);
            this._uiScriptView.Name = "_uiScriptView";
            this._uiScriptView.Size = new System.Drawing.Size(248, 451);
            this._uiScriptView.TabIndex = 2;
            this._uiScriptView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.Project_AfterSelect);
            // 
            // button2
            // 
            this.button2.Dock = System.Windows.Forms.DockStyle.Top;
            this.button2.Location = new System.Drawing.Point(0, 0);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(248, 21);
            this.button2.TabIndex = 4;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitter1.Icon = null;
            this.splitter1.IconPadding = 3;
            this.splitter1.Location = new System.Drawing.Point(248, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 472);
            this.splitter1.TabIndex = 15;
            this.splitter1.TabStop = false;
            this.splitter1.TitleText = "";
            // 
            // _uiPropertiesCollapsablePanel
            // 
            this._uiPropertiesCollapsablePanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this._uiPropertiesCollapsablePanel.Controls.Add(this._uiPropertyGrid);
            this._uiPropertiesCollapsablePanel.Controls.Add(this.button1);
            this._uiPropertiesCollapsablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiPropertiesCollapsablePanel.Expandable = false;
            this._uiPropertiesCollapsablePanel.Expanded = true;
            this._uiPropertiesCollapsablePanel.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiPropertiesCollapsablePanel.HeaderHeight = 20;
            this._uiPropertiesCollapsablePanel.HeaderIconNormal = null;
            this._uiPropertiesCollapsablePanel.HeaderIconOver = null;
            this._uiPropertiesCollapsablePanel.HeaderText = "Properties";
            this._uiPropertiesCollapsablePanel.HomeLocation = new System.Drawing.Point(252, 0);
            this._uiPropertiesCollapsablePanel.HotTrackStyle = GartaFen.EditorLib.CollapsablePanel.HotTrackStyles.None;
            this._uiPropertiesCollapsablePanel.Location = new System.Drawing.Point(252, 0);
            this._uiPropertiesCollapsablePanel.ManageControls = false;
            this._uiPropertiesCollapsablePanel.Name = "_uiPropertiesCollapsablePanel";
            this._uiPropertiesCollapsablePanel.RoundedCorners = true;
            this._uiPropertiesCollapsablePanel.Size = new System.Drawing.Size(332, 472);
            this._uiPropertiesCollapsablePanel.TabIndex = 16;
            // 
            // _uiPropertyGrid
            // 
            this._uiPropertyGrid.CommandsBackColor = System.Drawing.SystemColors.ControlDark;
            this._uiPropertyGrid.Cursor = System.Windows.Forms.Cursors.HSplit;
            this._uiPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiPropertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            this._uiPropertyGrid.Location = new System.Drawing.Point(0, 20);
            this._uiPropertyGrid.Name = "_uiPropertyGrid";
            this._uiPropertyGrid.Size = new System.Drawing.Size(332, 452);
            this._uiPropertyGrid.TabIndex = 4;
            this._uiPropertyGrid.ToolbarVisible = false;
            // 
            // button1
            // 
            this.button1.Dock = System.Windows.Forms.DockStyle.Top;
            this.button1.Location = new System.Drawing.Point(0, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(332, 20);
            this.button1.TabIndex = 1;
            // 
            // _menuExtender
            // 
            this._menuExtender.MenuPainter = this._menuPainter;
            // 
            // DebugWindow
            // 
            this.Controls.Add(this._uiPropertiesCollapsablePanel);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this._uiScriptCollapsablePanel);
            this.Name = "DebugWindow";
            this.Size = new System.Drawing.Size(584, 472);
            this._uiScriptCollapsablePanel.ResumeLayout(false);
            this._uiPropertiesCollapsablePanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private GartaFen.EditorLib.CollapsablePanel _uiScriptCollapsablePanel;
        private GartaFen.EditorLib.ScriptTreeView _uiScriptView;
        private System.Windows.Forms.Button button2;

        private GartaFen.EditorLib.Controls.ShadedSplitter splitter1;

        private GartaFen.EditorLib.CollapsablePanel _uiPropertiesCollapsablePanel;
        private System.Windows.Forms.PropertyGrid _uiPropertyGrid;
        private System.Windows.Forms.Button button1;
        private ControlVault.MenuSuite.MenuEx _menuExtender;
        private ControlVault.MenuSuite.Office2003MenuPainter _menuPainter;
    }
}
