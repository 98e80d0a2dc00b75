using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Media;
using GartaFen.Media.Controls;
using GartaFen.Metadata;
using GartaFen.ScriptUtils;
using GartaFen.ShapeTools.Controls;
using GartaFen.Transactions;
namespace GartaFen.Basic.Media.Controls.HotspotEditor
{
    public partial class HotspotEditor : UserControl
    {
        GartaFen.Media.Image _image;
        // Controls
        Timer _redrawTimer = new Timer();
        public HotspotEditor(GartaFen.Media.Image image)
        {
            InitializeComponent();
            // Shape control event handlers
            _uiShapeControl.OptionChanged += ShapeControl_OptionChanged;
            _uiShapeControl.BackgroundImageChanged += ShapeControl_BackgroundImageChanged;
            _uiShapeControl.CreateHotspot += CreateHotspot;
            _uiShapeControl.ElementsMovedResized += ShapeControl_ObjectMovedResized;

            // Shape Control config
            _uiShapeControl.CreationFilled = true;
            // A semi-transparent fill (alpha 160) keeps the picture visible while a new hotspot is
            // being dragged out.
            _uiShapeControl.CreationFillColor = Color.FromArgb(160, Color.Red);
            _uiShapeControl.CreationPenWidth = 1f;

            // Transactions
            AddRemoveEdit.RemovedItem += AddRemoveEdit_RemovedItem;
            AddRemoveEdit.AddedItem += AddRemoveEdit_AddedItem;
            PropertyEdit.PropertyChanged += PropertyEdit_PropertyChanged;
            RenameEdit.RenamedItem += RenameEdit_RenamedItem;

            // Redraw timer
            _redrawTimer.Interval = 100;
            // One-shot redraw: Start() on a running timer does not restart it, so several changes
            // within 100 ms end in a single redraw. The catch covers the timer firing after the
            // form has closed.
            _redrawTimer.Tick += (sender, args) =>
                {
                    try
                    {
                        _uiShapeControl.redraw(true);
                        _redrawTimer.Enabled = false;
                    }
                    catch (Exception e)
                    {
                        Tracer.Warning("HotspotEditorForm: Update Timer fired after closing form. {0}", e.Message);
                    }
                    return;
                };

            // Load the background image
            try
            {
                _image = image;

                FileStream stream = new FileStream(_image.Datafile.GetAbsolutePath(_image), FileMode.Open, FileAccess.Read);
                MemoryStream imageStream = new MemoryStream();
                stream.CopyTo(imageStream);
                stream.Close();
                imageStream.Position = 0;
                System.Drawing.Image img = System.Drawing.Image.FromStream(imageStream);

                // Set the background image
                _uiShapeControl.BackgroundImage = img;

                // Resize editor form
                ClientSize = new System.Drawing.Size((img.Width <= 640 ? img.Width : 640),
                                                     (img.Height <= 480 ? img.Height + _uiToolbar.Height : 480 + _uiToolbar.Height));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.Message);
            }

            // Add hotspots to the background image
            foreach (IScriptObject obj in _image.Items)
            {
                if (obj is Hotspot)
                {
                    Hotspot _hotspot = (Hotspot)obj;
                    // Coordinates are truncated to whole pixels for drawing; the hotspot keeps its
                    // own values.
                    _uiShapeControl.AddHotspot((int)_hotspot.X, (int)_hotspot.Y, (int)_hotspot.Width,
                                               (int)_hotspot.Height, _hotspot.Name, _hotspot);
                }
            }

        }
        // Listen for renaming
        void RenameEdit_RenamedItem(IScriptObject item, string oldName, string newName)
        {
            // Only hotspots whose parent is this image are handled. The rectangle is rebuilt so
            // that it shows the new name as its label.
            if ((item != null) && (item is Hotspot) && (item.Parent == _image))
            {
                Hotspot hotspot = (Hotspot)item;
                _uiShapeControl.DeleteHotspot(hotspot);

                _uiShapeControl.AddHotspot((int)hotspot.X, (int)hotspot.Y, (int)hotspot.Width, (int)hotspot.Height, hotspot.Name, hotspot);
                _redrawTimer.Start();
            }
        }

        // Listen for width and height changes
        void PropertyEdit_PropertyChanged(IScriptObject item, string propertyName, object oldValue, object newValue)
        {
            // Any property change rebuilds the rectangle from the hotspot's current X, Y, Width
            // and Height, not only from the changed value.
            if ((item != null) && (item is Hotspot) && (item.Parent == _image))
            {
                Hotspot hotspot = (Hotspot)item;
                _uiShapeControl.DeleteHotspot(hotspot);

                _uiShapeControl.AddHotspot((int)hotspot.X, (int)hotspot.Y, (int)hotspot.Width, (int)hotspot.Height, hotspot.Name, hotspot);
                _redrawTimer.Start();
            }
        }

        // Listen for deleted hotspots
        void AddRemoveEdit_RemovedItem(IScriptObject item, IScriptCollection parent, int index)
        {
            if ((item is Hotspot) && (parent == _image))
            {
                _uiShapeControl.DeleteHotspot(item as Hotspot);
            }

            // The redraw is queued for every removal, including items that are not hotspots of
            // this image.
            _redrawTimer.Start();
        }
        // Listen for added hotspots
        void AddRemoveEdit_AddedItem(IScriptObject item, IScriptCollection parent, int index)
        {
            if ((item is Hotspot) && (parent == _image))
            {
                Hotspot hotspot = (Hotspot)item;
                int width = (int)hotspot.Width;
                int height = (int)hotspot.Height;

                // Only the size is clamped, not the position. For example, a width of 1000 on an
                // 800-pixel-wide control is drawn as 800.
                if (width > _uiShapeControl.Width)
                {
                    width = _uiShapeControl.Width;
                }
                if (height > _uiShapeControl.Height)
                {
                    height = _uiShapeControl.Height;
                }

                _uiShapeControl.AddHotspot((int)hotspot.X, (int)hotspot.Y, width, height, hotspot.Name, hotspot);
            }
        }

        void Button_Select(object sender, EventArgs e)
        {
            SetSelectMode();
        }

        void Button_CreateHotspot(object sender, EventArgs e)
        {
            SetDrawMode();
        }

        void Button_Delete(object sender, EventArgs e)
        {
            DeleteSelected();
        }

        void ShapeControl_BackgroundImageChanged(object sender, EventArgs e)
        {
            if (_uiShapeControl.BackgroundImage != null)
            {
                // Sizing the control to the image lets the auto-scrolling panel scroll over the
                // whole picture. With no image, a 100x100 placeholder is used.
                _uiShapeControl.Size = _uiShapeControl.BackgroundImage.Size;
            }
            else
            {
                _uiShapeControl.Size = new System.Drawing.Size(100, 100);
            }
        }


        // Listen for element moving and resizing
        void ShapeControl_ObjectMovedResized(Element[] elements)
        {
            // Loop through the elements
            foreach (Element el in elements)
            {
                // Only deal with ShapeNET.Rect's
                if (el is Rect)
                {
                    Rect temp = (Rect)el;
                    // Get the hotspot from the rect
                    Hotspot hotspot = temp.Tag as Hotspot;

                    // Valid hotspot?
                    if (hotspot != null)
                    {
                        // Each moved or resized rectangle gets its own transaction, so moving
                        // several hotspots at once gives one undo step per hotspot.
                        Transaction transaction = new Transaction("Edit Hotspot");

                        transaction.AddEdit(new PropertyEdit(hotspot, "X", temp.getX()));
                        transaction.AddEdit(new PropertyEdit(hotspot, "Y", temp.getY()));
                        // The size comes from the rectangle's corners. For example, X=10 and X1=60
                        // give a width of 50.
                        transaction.AddEdit(new PropertyEdit(hotspot, "Width", temp.getX1() - temp.getX()));
                        transaction.AddEdit(new PropertyEdit(hotspot, "Height", temp.getY1() - temp.getY()));
                        transaction.Send();
                        // Refresh the script object in other panels
                        EaselEvents.RefreshScriptObject(hotspot);
                    }
                }
            }
        }

        void ShapeControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Both Delete and Backspace delete the selection.
            if ((e.KeyCode == Keys.Delete) || (e.KeyCode == Keys.Back))
            {
                DeleteSelected();
            }
        }



        void ShapeControl_OptionChanged(object sender, OptionEventArgs e)
        {
            // Other options leave the toolbar check states unchanged.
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
        /// Create hotspot
        /// </summary>
        /// <param name="x">Left</param>
        /// <param name="y">Top</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        void CreateHotspot(int x, int y, int width, int height)
        {
            Hotspot h = new Hotspot();
            // The name is unique across the whole mediascape, not just this image.
            h.Name = NameUtils.GetUniqueName("Hotspot", MediascapeManager.Mediascape);
            h.X = x;
            h.Y = y;
            h.Width = width;
            h.Height = height;

            Transaction transaction = new Transaction("Add Hotspot");

            // This method draws no rectangle itself. The new hotspot appears only through
            // AddRemoveEdit_AddedItem, once the add edit reports it for _image.
            transaction.AddEdit(new AddRemoveEdit(h, _image, true));
            transaction.Send();
        }

        /// <summary>
        /// Set draw mode
        /// </summary>
        void SetDrawMode()
        {
            // Exactly one of the two toolbar buttons stays checked to match the current mode.
            _uiShapeControl.Option = ShapeOptions.DrawRectangle;
            _uiDraw.Checked = true;
            _uiSelect.Checked = false;
        }
        /// <summary>
        /// Set select mode
        /// </summary>
        void SetSelectMode()
        {
            _uiShapeControl.Option = ShapeOptions.Select;
            _uiDraw.Checked = false;
            _uiSelect.Checked = true;
        }
        /// <summary>
        /// Delete selected hotspots
        /// </summary>
        void DeleteSelected()
        {
            // All selected hotspots go into one transaction, so a single undo restores them all.
            // Each one is removed from its own parent, not necessarily _image.
            Transaction transaction = new Transaction("Delete Hotspot(s)");

            // Get the selected elements
            foreach (Element el in _uiShapeControl.SelectedItems)
            {
                // Only interested in shapes
                if (el is Rect)
                {
                    Rect temp = (Rect)el;
                    // and then we need to get the hotspot from it
                    IScriptObject script = temp.Tag as IScriptObject;

                    // Remove it from its parent collection
                    if ((script != null) && (script.Parent != null))
                    {
                        transaction.AddEdit(new AddRemoveEdit(script, script.Parent, false));
                    }
                }
            }

            transaction.Send();
        }
    }
}
