/*
 * Edits the rectangular hotspots of one media image. The image file is loaded as the background of
 * a shape editor control, and each Hotspot child of the image is shown as a rectangle tagged with
 * that hotspot. Drawing, moving, resizing and deleting in the control are not written to hotspots
 * directly; they are sent as transactions of AddRemoveEdit and PropertyEdit. The form listens to
 * the static add, remove, property and rename events of those edit classes. It updates the
 * matching rectangles only for hotspots whose parent is this image, and schedules a batched redraw
 * through a 100 ms timer. Dispose detaches the static handlers and disposes the timer.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using GartaFen.Core;
using GartaFen.Media;
using GartaFen.ScriptUtils;
using GartaFen.Transactions;
using GartaFen.Core.Interfaces;

namespace GartaFen.Basic 
{ 
    public class HotspotEditorForm : System.Windows.Forms.Form 
    { 
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip _uiToolbar; 
        private System.Windows.Forms.ToolStripButton _uiSelect; 
        private System.Windows.Forms.ToolStripButton _uiDraw; 
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1; 
        private System.Windows.Forms.ToolStripButton _uiDelete; 
        private System.Windows.Forms.Panel panel1; 
        private ShapeEditorControl _uiShapeControl;
        /// <summary>
        /// The image being edited. The event handlers compare parents to it by reference, so only
        /// its own hotspots reach the control.
        /// </summary>
        private GartaFen.Media.Image _image;

        // When the hotspots are modified through the namebar or the properties window, the changes are reflected through these
        // events and a redraw of the shape editor is scheduled, which does not consume too much CPU usage.
        private System.Windows.Forms.Timer _redrawTimer = new System.Windows.Forms.Timer();  


        public HotspotEditorForm(GartaFen.Media.Image image) 
        { 
            InitializeComponent();

            _uiShapeControl.OptionChanged += new OptionChanged(ShapeControl_OptionChanged);
            _uiShapeControl.BackgroundImageChanged += new EventHandler(ShapeControl_BackgroundImageChanged);
            _uiShapeControl.CreateHotspot += new ShapeEditorControl.CreateHotspotEventHandler(CreateHotspot);
            _uiShapeControl.ElementsMovedResized += new ShapeEditorControl.ElementsMovedResizedEventHandler(ShapeControl_ObjectMovedResized);
            // These creation settings replace the designer's black fill with a red at alpha 160 of
            // 255, so the background shows through a rectangle while it is being drawn.
            _uiShapeControl.CreationFilled = true;
            _uiShapeControl.CreationFillColor = Color.FromArgb(160, 255, 0, 0);
            _uiShapeControl.CreationPenWidth = 1.0f;

            // Read in the image
            try
            {
                // Assigned before anything that can throw, so Form1_Load still has the image when
                // reading the file fails and the form opens without a background.
                _image = image;

                // A copy of the bytes, as GDI+ reads the stream for as long as the image lives.
                System.Drawing.Image imageBackground = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(_image.Datafile.GetAbsolutePath(_image))));
                _uiShapeControl.BackgroundImage = imageBackground; 
                // The image area is capped at 640x480 with the toolbar height added. For example,
                // a 1024x300 image and a 25-pixel toolbar give a client size of 640x325. The panel
                // scrolls the rest, because the control is sized to the whole image.
                this.ClientSize = new System.Drawing.Size(((imageBackground.Width <= 640) ? imageBackground.Width : 640),
                    ((imageBackground.Height <= 480) ? (imageBackground.Height + this._uiToolbar.Height) : (480 + this._uiToolbar.Height))); 
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.Message);
            }

            // These are static events, so they hold a reference to this form until Dispose removes
            // them with equal delegates built from the same methods.
            AddRemoveEdit.RemovedItem += new AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_RemovedItem);
            AddRemoveEdit.AddedItem += new AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_AddedItem);
            PropertyEdit.PropertyChanged += new PropertyEdit.PropertyChangingEventHandler(PropertyEdit_PropertyChanged);
            RenameEdit.RenamedItem += new RenameEdit.RenamingItemEventHandler(RenameEdit_RenamedItem);

            // Setup the re-draw timer to schedule a redraw
            _redrawTimer.Interval = 100;
            // Start only enables the timer, so several updates inside one 100 ms interval collapse
            // into a single forced redraw, and disabling it after the redraw makes each Start fire
            // once. A failure here is logged as a warning instead of being thrown from the timer.
            _redrawTimer.Tick += new EventHandler(delegate(object sender, EventArgs e) {
                    try
                    {
                        _uiShapeControl.redraw(true);      // force a redraw
                        _redrawTimer.Enabled = false;
                    }
                    catch(Exception ex)
                    {
                        String errorMsg = "HotspotEditorForm: Update Timer fired after closing form. {0}";
                        Tracer.Warning(errorMsg, ex.Message);
                    }
                });
        } 

        /// <summary>
        /// Only Hotspot items get rectangles; other items of the image are skipped. The int casts
        /// truncate any fractional position or size, so X = 10.7 is drawn at 10.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
            foreach (IScriptObject obj in _image.Items)
            {
                if (obj is GartaFen.Media.Hotspot)
                {
                    GartaFen.Media.Hotspot hotspot = (GartaFen.Media.Hotspot)obj;
                    _uiShapeControl.AddHotspot((int)hotspot.X, (int)hotspot.Y, (int)hotspot.Width, 
                        (int)hotspot.Height, hotspot.Name, hotspot);
                }
            }
        }

        /// <summary>
        /// The rectangle is deleted and added again, keyed by the hotspot object, so its label and
        /// bounds take the hotspot's current name and geometry.
        /// </summary>
        private void RenameEdit_RenamedItem(IScriptObject item, String oldName, String newName)
        {
            if ((item != null) && (item is GartaFen.Media.Hotspot) && (item.Parent == _image))
            {
                GartaFen.Media.Hotspot hotspot = (GartaFen.Media.Hotspot)item;
                _uiShapeControl.DeleteHotspot(hotspot);
                _uiShapeControl.AddHotspot((int)hotspot.X, (int)hotspot.Y, (int)hotspot.Width, (int)hotspot.Height, hotspot.Name, hotspot);

                _redrawTimer.Start();
            }    
        }

        /// <summary>
        /// Same rebuild as a rename, because a changed X, Y, Width, Height or Name all need the
        /// rectangle recreated from the hotspot's current values.
        /// </summary>
        private void PropertyEdit_PropertyChanged(IScriptObject item, String propertyName, Object oldValue, Object newValue)
        {
            if ((item != null) && (item is GartaFen.Media.Hotspot) && (item.Parent == _image))
            {
                GartaFen.Media.Hotspot hotspot = (GartaFen.Media.Hotspot)item;
                _uiShapeControl.DeleteHotspot(hotspot);
                _uiShapeControl.AddHotspot((int)hotspot.X, (int)hotspot.Y, (int)hotspot.Width, (int)hotspot.Height, hotspot.Name, hotspot);

                _redrawTimer.Start();
            }
        }

        private void AddRemoveEdit_RemovedItem(IScriptObject item, IScriptCollection parent, int index)
        {
            if ((item is GartaFen.Media.Hotspot) && (parent == _image))
            {
                _uiShapeControl.DeleteHotspot((item as GartaFen.Media.Hotspot));
            }

            _redrawTimer.Start();
        }

        /// <summary>
        /// Only the displayed rectangle is clamped to the control's size; the hotspot keeps its
        /// stored size. For example, a 500-wide hotspot in a 320-wide control is drawn 320 wide.
        /// </summary>
        private void AddRemoveEdit_AddedItem(IScriptObject item, IScriptCollection parent, int index)
        {
            if ((item is GartaFen.Media.Hotspot) && (parent == _image))
            {
                GartaFen.Media.Hotspot hotspot = (GartaFen.Media.Hotspot)item;

                int width = (int)hotspot.Width;
                int height = (int)hotspot.Height;
                if (width > _uiShapeControl.Width) width = _uiShapeControl.Width;
                if (height > _uiShapeControl.Height) height = _uiShapeControl.Height;

                _uiShapeControl.AddHotspot((int)hotspot.X, (int)hotspot.Y, width, height, hotspot.Name, hotspot);                
            }
        }

        private void Button_Select(object sender, System.EventArgs e) 
        {
            SetSelectMode();
        } 

        private void Button_CreateHotspot(object sender, System.EventArgs e) 
        {
           SetDrawMode();
        } 

        private void Button_Delete(object sender, System.EventArgs e) 
        {
            DeleteSelected();
        } 

        /// <summary>
        /// Sizing the control to the image lets panel1's AutoScroll reveal the whole picture. With
        /// no image, a 100x100 control is used.
        /// </summary>
        private void ShapeControl_BackgroundImageChanged(object sender, EventArgs e)
        {
            if (_uiShapeControl.BackgroundImage != null)
            { 
                _uiShapeControl.Size = _uiShapeControl.BackgroundImage.Size;
            } 
            else
            {
                _uiShapeControl.Size = new Size(100, 100);
            }
        }

        /// <summary>
        /// Each moved or resized rectangle becomes its own transaction of four PropertyEdits. Size
        /// comes from corner differences: x 20 and x1 120 give Width 100. Rectangles whose Tag is
        /// not a Hotspot are ignored.
        /// </summary>
        private void ShapeControl_ObjectMovedResized(Element[] elements)
        {
            foreach (Element element in elements)
            {
                if (element is Rect)
                {
                    Rect rect = (Rect)element;
                    GartaFen.Media.Hotspot hotspot = rect.Tag as GartaFen.Media.Hotspot;
                    if (hotspot != null)
                    {
                        Transaction transaction = new Transaction("Edit Hotspot");
                        transaction.AddEdit(new PropertyEdit(hotspot, "X", rect.getX()));
                        transaction.AddEdit(new PropertyEdit(hotspot, "Y", rect.getY()));
                        transaction.AddEdit(new PropertyEdit(hotspot, "Width", (rect.getX1() - rect.getX())));
                        transaction.AddEdit(new PropertyEdit(hotspot, "Height", (rect.getY1() - rect.getY())));
                        transaction.Send();

                        EaselEvents.RefreshScriptObject(hotspot);
                    }
                }
            }
        }

        /// <summary>
        /// Both Delete and Backspace remove the selection.
        /// </summary>
        private void ShapeControl_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Delete) || (e.KeyCode == Keys.Back))
                DeleteSelected();
        }

        /// <summary>
        /// Keeps the toolbar checks in step when the control changes its own mode. Other options
        /// leave the buttons as they are.
        /// </summary>
        private void ShapeControl_OptionChanged(object sender, OptionEventArgs e)
        {
            switch (_uiShapeControl.Option)
            { 
                case ShapeOptions.Select: 
                    SetSelectMode();
                    break; 
                case ShapeOptions.DrawRectangle: 
                    SetDrawMode();
                    break; 
            }
        }

        /// <summary>
        /// Called by the control with the bounds of a newly drawn rectangle. The name is made
        /// unique against the whole Mediascape, not only this image. The hotspot enters the image
        /// only through the "Add Hotspot" transaction.
        /// </summary>
        private void CreateHotspot(int x, int y, int width, int height)
        {
            Hotspot hotspot = new Hotspot();
            hotspot.Name = NameUtils.GetUniqueName("Hotspot", (IScriptCollection)MediascapeManager.Mediascape);

            hotspot.X = x;
            hotspot.Y = y;
            hotspot.Width = width;
            hotspot.Height = height;

            Transaction transaction = new Transaction("Add Hotspot");
            transaction.AddEdit(new AddRemoveEdit(hotspot, _image, true));
            transaction.Send();
        }


        /// <summary>
        /// The Select and Hotspot buttons act as a pair: exactly one is checked, matching the
        /// control's Option.
        /// </summary>
        private void SetDrawMode()
        {
            _uiShapeControl.Option = ShapeOptions.DrawRectangle;
            _uiDraw.Checked = true;
            _uiSelect.Checked = false;
        }

        private void SetSelectMode()
        {
            _uiShapeControl.Option = ShapeOptions.Select;
            _uiDraw.Checked = false;
            _uiSelect.Checked = true;
        }

        /// <summary>
        /// All selected hotspots are gathered into one transaction. Each is removed from its own
        /// Parent, and elements that are not rectangles or have no parented script object are
        /// skipped.
        /// </summary>
        private void DeleteSelected()
        {
            Transaction transaction = new Transaction("Delete Hotspot(s)");

            foreach (Element element in _uiShapeControl.SelectedItems)
            {
                if (element is Rect)
                {
                    Rect rect = (Rect)element;
                    IScriptObject hotspot = rect.Tag as IScriptObject;
                    if (hotspot != null && hotspot.Parent != null)
                    {
                        transaction.AddEdit(new AddRemoveEdit(hotspot, hotspot.Parent, false));
                    }
                }
            }

            transaction.Send();
        }

        /// <summary>
        /// The static handlers are removed here so that later edits no longer reach this form or
        /// its disposed control. The timer is created outside components, so it is stopped and
        /// disposed on its own.
        /// </summary>
        protected override void Dispose(bool disposing) 
        { 
            if (disposing) 
            { 
                if (this.components != null)
                    this.components.Dispose(); 
                AddRemoveEdit.RemovedItem -= new AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_RemovedItem);
                AddRemoveEdit.AddedItem -= new AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_AddedItem);
                PropertyEdit.PropertyChanged -=new PropertyEdit.PropertyChangingEventHandler(PropertyEdit_PropertyChanged);
                RenameEdit.RenamedItem -= new RenameEdit.RenamingItemEventHandler(RenameEdit_RenamedItem);
                _redrawTimer.Stop();
                _redrawTimer.Dispose();
            } 
            base.Dispose(disposing); 
        } 

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._uiToolbar = new System.Windows.Forms.ToolStrip();
            this._uiSelect = new System.Windows.Forms.ToolStripButton();
            this._uiDraw = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._uiDelete = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this._uiShapeControl = new GartaFen.Basic.ShapeEditorControl();
            this._uiToolbar.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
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
            this._uiToolbar.Size = new System.Drawing.Size(240, 25);
            this._uiToolbar.TabIndex = 1;
            this._uiToolbar.Text = "toolStrip1";
            // 
            // _uiSelect
            // 
            this._uiSelect.Checked = true;
            this._uiSelect.CheckState = System.Windows.Forms.CheckState.Checked;
            this._uiSelect.Image = ((System.Drawing.Image)(GartaFen.Basic.Properties.Resources.edit));
            this._uiSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiSelect.Name = "_uiSelect";
            this._uiSelect.Size = new System.Drawing.Size(56, 22);
            this._uiSelect.Text = "Select";
            this._uiSelect.ToolTipText = "Select a hotspot";
            this._uiSelect.Click += new System.EventHandler(this.Button_Select);
            // 
            // _uiDraw
            // 
            this._uiDraw.Image = ((System.Drawing.Image)(GartaFen.Basic.Properties.Resources.hotspot));
            this._uiDraw.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiDraw.Name = "_uiDraw";
            this._uiDraw.Size = new System.Drawing.Size(65, 22);
            this._uiDraw.Text = "Hotspot";
            this._uiDraw.ToolTipText = "Create a hotspot by dragging out a rectangle";
            this._uiDraw.Click += new System.EventHandler(this.Button_CreateHotspot);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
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
            this.panel1.Size = new System.Drawing.Size(240, 325);
            this.panel1.TabIndex = 2;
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
            this._uiShapeControl.Option = GartaFen.Basic.ShapeOptions.Select;
            this._uiShapeControl.Size = new System.Drawing.Size(240, 325);
            this._uiShapeControl.TabIndex = 1;
            this._uiShapeControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ShapeControl_KeyUp);
            // 
            // HotspotEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(240, 350);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._uiToolbar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "HotspotEditorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Hotspot Editor";
            this.Load += new System.EventHandler(this.Form1_Load);
            this._uiToolbar.ResumeLayout(false);
            this._uiToolbar.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion 
    } 
} 
