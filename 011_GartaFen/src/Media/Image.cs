using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using GartaFen;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.Attributes.Type;
using GartaFen.Basic;
using GartaFen.Editor;
using GartaFen.Media.Controls;

namespace GartaFen.Media
{
    /// <summary>
    /// An object that represents an image that can be shown on the screen
    /// </summary>
    [ImportFile("Image", "Imports Image Files into your project", new string[] { "jpg", "jpeg", "gif", "bmp" }, "image.gif")]
    [ProjectIcon("image.gif", "image32.gif")]
    [Description("An object that represents an image that can be shown on the screen")]
    public class Image : RenamableScriptCollection, IFileBased, IShowable, IPlaylistItem, IEditorCommands
    {
        // Static, so one player is shared by every image, and setting Player affects all of them.
        private static Images _parent;
        private RequiredFile _filename = "";
        private bool _visible;
        private int _currentHotspotIndex =-1;
        private Hotspot _currentHotspot;
        private bool _dontShow;

        public event EventHandler Loaded;

        private CommandEntry[] _commands;
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// 
        [Browsable(false)]
        public Image()
        {
            // -1 means no hotspot is current.
            _currentHotspotIndex = -1;

            // The order matters: DoubleClick runs entry 0, Preview.
            _commands = new CommandEntry[2];
            _commands[0] = new CommandEntry("Preview", delegate(object sender, EventArgs e)
            {
                try
                {
                    ImagePreviewForm f = new ImagePreviewForm();
                    f.Image = this;
                    f.Owner = GuiUtils.MainForm;
                    f.Show();
                }
                catch (Exception ex)
                {
                    // Failures are logged rather than thrown, so a failed preview never reaches
                    // the caller.
                    Tracer.Error("Image Preview Failed: " + ex.Message);
                }
            }, "Preview Image", "image.gif", this);

            _commands[1] = new CommandEntry("Edit Hotspots", delegate(object sender, EventArgs e)
            {
                try
                {
                    HotspotEditorForm form = new HotspotEditorForm(this);
                    form.Owner = GuiUtils.MainForm;
                    form.Show();
                }
                catch (Exception ex)
                {
                    Tracer.Error("Edit Hotspots Failed: " + ex.Message);
                }
            }, "Enable areas of the image to act as buttons", "hotspot.gif", this);
        }

        /// <summary>
        /// Shows this image
        /// </summary>
        /// 
        [Description("Shows this image")]
        public void Show()
        {
            try
            {
                // Cleared before the player is asked, so an image earlier marked not to show can
                // be shown again by an explicit call.
                DontShow = false;
                Tracer.Debug("About to show image: " + this._name);
                if (_parent != null)
                {
                    _parent.ShowNewImage(this);
                }
                else
                {
                    Tracer.Error("Can't show image as parent is null");
                }
            }
            catch (Exception e)
            {
                Tracer.Error("Image show error: " + e.ToString());
            }
        }

        /// <summary>
        /// Hides this image
        /// </summary>
        /// 
        [Description("Hides this image")]
        public void Hide()
        {
            if (_parent != null)
            {
                _parent.HideThisImage(this);
            }
        }

        /// <summary>
        /// A mouse tap or click has occured on the image
        /// </summary>
        /// 
        [Browsable(false)]
        public void Tapped(int X, int Y)
        {
            // Every hotspot that contains the point fires, not only the first, so overlapping
            // hotspots all run their handlers.
            foreach (Hotspot hotspot in Items)
            {
                try
                {
                    if (new System.Drawing.Rectangle((int)hotspot.X, (int)hotspot.Y, (int)hotspot.Width, (int)hotspot.Height).Contains(X, Y))
                    {
                        // A failure in one hotspot is caught and logged, and the remaining
                        // hotspots are still checked.
                        hotspot.OnTapped.Invoke(hotspot, new object[0]);
                    }
                }
                catch (Exception e)
                {
                    Tracer.Warning("Hotspot '{0}' is an invalid shape. " + e.Message, hotspot.Name);
                }
            }
        }

        /// <summary>
        /// A handler meant to be used by the parent container.
        /// </summary>
        /// 
        [Browsable(false)]
        public void VisibilityStatusChanged(bool visible)
        {
            // Visible only reflects what the player reports through this call.
            this._visible = visible;
        }

        internal void ImageLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, EventArgs.Empty);
            }
        }

        public int CurrentHotspotIndex
        {
            get
            {
                return _currentHotspotIndex;
            }
            set
            {
                _currentHotspotIndex = value;
            }
        }

        [Description("The image file to display")]
        [Category("Basic")]
        public RequiredFile Datafile
        {
            get
            {
                return this._filename;
            }
            set
            {
                this._filename = value;
            }
        }

        // Not saved with the project. It is set at run time.
        [XmlIgnore]
        [Browsable(false)]
        public static Images Player
        {
            set
            {
                _parent = value;
            }
        }

        /// <summary>
        /// Is this image currently in view?
        /// </summary>
        /// 
        [XmlIgnore]
        [Description("Is this image currently in view?")]
        [TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
        [System.ComponentModel.Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor), typeof(UITypeEditor))]
        public bool Visible
        {
            get
            {
                return _visible;
            }
        }

        internal bool DontShow
        {
            get
            {
                return _dontShow;
            }
            set
            {
                _dontShow = value;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public CommandEntry[] Commands
        {
            get { return _commands; }
        }

        /// <summary>
        /// Called when this image is double clicked
        /// </summary>
        /// 
        [Browsable(false)]
        public void DoubleClick()
        {
            _commands[0].Action(this, EventArgs.Empty);
        }

        [Browsable(false)]
        public override Type ItemType
        {
            get
            {
                return typeof(Hotspot);
            }
        }

        [Browsable(false)]
        [XmlElement("HotspotObjects")]
        public override NotifyArrayList Items
        {
            get { return base.Items; }
            set { base.Items = value; }
        }



    }
}
