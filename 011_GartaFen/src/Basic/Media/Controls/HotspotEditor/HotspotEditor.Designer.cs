namespace GartaFen.Basic.Media.Controls.HotspotEditor
{
    partial class HotspotEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStripButton _uiDelete;
        private System.Windows.Forms.Panel panel1;
        private GartaFen.ShapeTools.Controls.ShapeEditorControl _uiShapeControl;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStrip _uiToolbar;
        private System.Windows.Forms.ToolStripButton _uiSelect;
        private System.Windows.Forms.ToolStripButton _uiDraw;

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


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._uiDelete = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this._uiShapeControl = new GartaFen.ShapeTools.Controls.ShapeEditorControl();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._uiToolbar = new System.Windows.Forms.ToolStrip();
            this._uiSelect = new System.Windows.Forms.ToolStripButton();
            this._uiDraw = new System.Windows.Forms.ToolStripButton();
            this.panel1.SuspendLayout();
            this._uiToolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // _uiDelete
            // 
            this._uiDelete.Image = global::GartaFen.Basic.Properties.Resources.delete;
            this._uiDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiDelete.Name = "_uiDelete";
            this._uiDelete.Size = new System.Drawing.Size(58, 22);
            this._uiDelete.Text = "Delete";
            this._uiDelete.Click += new System.EventHandler(this.Button_Delete);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this._uiShapeControl);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(394, 271);
            this.panel1.TabIndex = 4;
            // 
            // _uiShapeControl
            // 
            this._uiShapeControl.AllowDrop = true;
            this._uiShapeControl.BackColor = System.Drawing.Color.Transparent;
            this._uiShapeControl.CreationFillColor = System.Drawing.Color.Black;
            this._uiShapeControl.CreationFilled = true;
            this._uiShapeControl.CreationPenColor = System.Drawing.Color.Black;
            this._uiShapeControl.CreationPenWidth = 1F;
            this._uiShapeControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiShapeControl.Location = new System.Drawing.Point(0, 0);
            this._uiShapeControl.Name = "_uiShapeControl";
            this._uiShapeControl.Option = GartaFen.ShapeTools.Controls.ShapeEditorControlNET.ShapeOptions.Select;
            this._uiShapeControl.Size = new System.Drawing.Size(394, 269);
            this._uiShapeControl.TabIndex = 1;
            this._uiShapeControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ShapeControl_KeyUp);
            this._uiShapeControl.BackgroundImageChanged += new System.EventHandler(this.ShapeControl_BackgroundImageChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // _uiToolbar
            // 
            this._uiToolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._uiToolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._uiSelect,
            this._uiDraw,
            this.toolStripSeparator1,
            this._uiDelete});
            this._uiToolbar.Location = new System.Drawing.Point(0, 0);
            this._uiToolbar.Name = "_uiToolbar";
            this._uiToolbar.Size = new System.Drawing.Size(394, 25);
            this._uiToolbar.TabIndex = 3;
            this._uiToolbar.Text = "toolStrip1";
            // 
            // _uiSelect
            // 
            this._uiSelect.Checked = true;
            this._uiSelect.CheckState = System.Windows.Forms.CheckState.Checked;
            this._uiSelect.Image = global::GartaFen.Basic.Properties.Resources.edit;
            this._uiSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiSelect.Name = "_uiSelect";
            this._uiSelect.Size = new System.Drawing.Size(56, 22);
            this._uiSelect.Text = "Select";
            this._uiSelect.ToolTipText = "Select a hotspot";
            this._uiSelect.Click += new System.EventHandler(this.Button_Select);
            // 
            // _uiDraw
            // 
            this._uiDraw.Image = global::GartaFen.Basic.Properties.Resources.hotspot;
            this._uiDraw.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiDraw.Name = "_uiDraw";
            this._uiDraw.Size = new System.Drawing.Size(65, 22);
            this._uiDraw.Text = "Hotspot";
            this._uiDraw.ToolTipText = "Create a hotspot by dragging out a rectangle";
            this._uiDraw.Click += new System.EventHandler(this.Button_CreateHotspot);
            // 
            // HotspotEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._uiToolbar);
            this.Name = "HotspotEditor";
            this.Size = new System.Drawing.Size(394, 296);
            this.panel1.ResumeLayout(false);
            this._uiToolbar.ResumeLayout(false);
            this._uiToolbar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
