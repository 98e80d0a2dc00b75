/*
 * Shows a GpsViewNET map for the current Place inside a WinForms user control, with zoom and home
 * controls and one caller-labelled event button layered over it. Setting Place loads the place's
 * map file, resolved against the project directory, merges an icon library into it, and draws each
 * Pin found under the place whose ShowOnMapDisplayer flag is set. Changes to a pin's flag, and
 * refresh events for pins of the shown place, redraw single pins. UserPositionChanged moves a
 * user-position icon on the map, then either recentres the map when the icon nears an edge
 * (Follow) or deletes the icon once it leaves the control. Zoom is only stored until a map is
 * loaded; after that it goes through a MapZoomer bound to the map control.
 */
using System;

using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;

using GpsViewNET;
using GpsToolsNET;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;

using GartaFen.Attributes;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using GartaFen.Location;
using GartaFen.Sections.Location;
using GartaFen.ScriptUtils;

using GartaFen.Location.Controls;

namespace GartaFen.Sections.Location.Controls
{
    public class UserMapViewControl : UserControl, IUsesMenuButton
    {
        /// <summary>
        /// Icon name passed to NewIcon when the user-position icon has to be created; if creating
        /// it throws, the failure is logged and the icon is skipped for that update.
        /// </summary>
        const string _positionIconName = "user.gif";

        // Controls
        PictureBox _uiZoomIn;
        PictureBox _uiZoomOut;
        Button _uiHome;
        Button _uiEventButton;
        Label _uiEventButtonLabel;
        /// <summary>
        /// Normal and pressed images for the two zoom picture boxes, swapped on mouse down and up;
        /// they stay null if the embedded resources fail to load.
        /// </summary>
        System.Drawing.Image _uiZoomInUp, _uiZoomInDown, _uiZoomOutUp, _uiZoomOutDown;

        GpsViewNET.Map _mapControl = null;
        private System.ComponentModel.Container components = null;

        public event EventHandler EventButton_Clicked;

        MapZoomer _mapZoomer = new MapZoomer();

        /// <summary>
        /// Map ID of the user-position icon; it is -1 until UserPositionChanged first creates the
        /// icon.
        /// </summary>
        int _userPositionID = -1;
        /// <summary>
        /// Resolved path of the map last passed to LoadMap; LoadMap only reloads when the resolved
        /// path differs from this.
        /// </summary>
        string _mapFilename = "(none)";
        /// <summary>
        /// Icon library merged into every successfully opened map, looked up in the program
        /// directory.
        /// </summary>
        string _iconFileName = "PlaceIcons.maplib";

        bool _disposed = false;


        // Properties
        bool _showZoomControls = false;
        /// <summary>
        /// Showing the zoom controls moves the event button to the right of the zoom-out box (x =
        /// 40 with two 20-pixel boxes); hiding them moves it to the corner. Map_OnMouseDown also
        /// reads this flag to decide whether a click pans the map.
        /// </summary>
        public bool ShowZoomControls {
            get { return _showZoomControls; }
            set {
                _showZoomControls = value;
                if (_uiHome != null)
                    _uiHome.Visible = value;
                if (_uiZoomIn != null)
                    _uiZoomIn.Visible = value;
                if (_uiZoomOut != null)
                    _uiZoomOut.Visible = value;
                if (value)
                    _uiEventButton.Location = new Point(_uiZoomOut.Right, 0);
                else
                    _uiEventButton.Location = new Point(0, 0);
            }
        }


        /// <summary>
        /// Uses the event button when it exists, otherwise the fallback label that the constructor
        /// builds if setting up the buttons threw.
        /// </summary>
        public string EventButtonText {
            get {
                if (_uiEventButton != null)
                    return _uiEventButton.Text;
                else
                    return _uiEventButtonLabel.Text;
            }
            set {
                if (_uiEventButton != null) {
                    _uiEventButton.Text = value;
                    if (value == "" || value == null)
                        _uiEventButton.Visible = false;
                    else {
                        // The button is sized to the measured text width plus 15 pixels; text
                        // measuring 60.4 pixels gives a width of 75. Empty or null text hides the
                        // button instead.
                        Graphics g = this.CreateGraphics();
                        SizeF s = g.MeasureString(value, _uiEventButton.Font);
                        _uiEventButton.Width = ((int)s.Width) + 15;
                        _uiEventButton.Visible = true;

                    }
                } else {
                    _uiEventButtonLabel.Text = value;
                    if (value == "" || value == null)
                        _uiEventButtonLabel.Visible = false;
                    else
                        _uiEventButtonLabel.Visible = true;
                }
            }
        }

        Place _place = null;
        /// <summary>
        /// A non-null place loads the map from its data file path; null passes an empty string,
        /// which LoadMap combines into the project directory itself, and since that is not a file
        /// the map is hidden.
        /// </summary>
        public Place Place {
            get { return _place; }
            set {
                _place = value;
                if (_place != null) {
                    LoadMap(_place.Datafile.GetAbsolutePath(_place));
                } else {
                    LoadMap("");
                }

            }
        }


        bool _follow = true;
        /// <summary>
        /// When true, UserPositionChanged recentres on the user near the edges; when false, clicks
        /// on the map pan it if the zoom controls are shown.
        /// </summary>
        public bool Follow {
            get {
                return _follow;
            }
            set {
                _follow = value;
            }
        }

        /// <summary>
        /// Margin in pixels from each edge of the map; a followed user position inside this margin
        /// recentres the map.
        /// </summary>
        int _followBoundary = 30;


        bool _mapLoaded = false;
        float _zoom = 1.0f;
        /// <summary>
        /// Before a map is loaded the value is only stored, and LoadMap later applies it to the
        /// zoomer. Once loaded, reads come from the zoomer, and a value the zoomer rejects is
        /// logged but still stored in _zoom, so the next map load tries it again.
        /// </summary>
        public float Zoom {
            get {
                if (_mapLoaded)
                    return _mapZoomer.Zoom;
                else
                    return _zoom;
            }
            set {
                if (_mapLoaded) {
                    try {
                        _mapZoomer.Zoom = value;
                    } catch (Exception) {
                        Tracer.Error("UserMapViewControl: Attempt to set zoom to an invalid value ({0})",
                            value);
                    }
                    _mapControl.Update();
                }
                _zoom = value;
            }

        }

        #region Public Methods
        public void UpdateMap() {
            if (_mapControl != null)
                _mapControl.Update();
        }

        /// <summary>
        /// Resets the zoomer to its home view; the Home button handler instead fits the view to the
        /// shown pins.
        /// </summary>
        public void Home() {
            _mapZoomer.Home(true);
            _mapControl.Update();
        }


        /// <summary>
        /// Takes map grid coordinates, converts them to a map Position and finds the user icon by
        /// its stored ID, creating the icon if the lookup finds nothing.
        /// </summary>
        public void UserPositionChanged(float mapX, float mapY) {
            if (_mapControl != null) {

                Position p = LocationUtils.CoordinateToPosition(new Coordinate(mapX, mapY), _mapControl);

                GpsViewNET.Icon i = _mapControl.GetByID(_userPositionID) as GpsViewNET.Icon;

                // If the script failed to add it, or it doesn't exist for another reason
                if (i == null) {
                    try {
                        i = _mapControl.NewIcon(_positionIconName);
                        _userPositionID = i.ID;
                    } catch (Exception) {
                        Tracer.VerboseDebug("Can't find user position icon: '{0}'", _positionIconName);
                    }
                }

                if (i != null) {
                    GpsViewNET.Point pnt = LocationUtils.PositionToPointOnControl(p, _mapControl);

                    i.Position = p;

                    // With Follow on and a 248x216 map, a point at x = 220 lies past 248 - 30 =
                    // 218, so the map recentres on the user. With Follow off the margin is 0, so
                    // only a point outside the control counts, and then the icon is deleted rather
                    // than the view moved; the next call looks it up again by ID and creates a new
                    // one if none is found.
                    int b = _followBoundary;
                    if (!Follow)
                        b = 0;
                    if (pnt.X < b || pnt.X > _mapControl.Width - b || pnt.Y < b || pnt.Y > _mapControl.Height - b) {
                        if (Follow) {
                            _mapControl.Position = p;
                        } else
                            _mapControl.Delete(i);
                    }
                }

                _mapControl.Update();
            }
        }



        #endregion Public Methods

        #region Place Display
        /// <summary>
        /// Builds the overlay controls inside a try; if any step throws, a label anchored
        /// bottom-right is created instead and EventButtonText writes to it. The overlays are added
        /// before the map, which puts them in front of it in the WinForms z-order.
        /// </summary>
        public UserMapViewControl() {
            try {
                _uiZoomIn = new PictureBox();
                _uiZoomIn.Size = new System.Drawing.Size(20, 20);
                _uiZoomIn.Location = new Point(0, 0);
                _uiZoomIn.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                _uiZoomIn.Click += Button_ZoomIn;
                _uiZoomIn.MouseDown += (a, c) => { _uiZoomIn.Image = _uiZoomInDown; };
                _uiZoomIn.MouseUp += (a, c) => { _uiZoomIn.Image = _uiZoomInUp; };

                _uiZoomOut = new PictureBox();
                _uiZoomOut.Size = new System.Drawing.Size(20, 20);
                _uiZoomOut.Location = new Point(20, 0);
                _uiZoomOut.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                _uiZoomOut.Click += Button_ZoomOut;
                _uiZoomOut.MouseDown += (a, c) => { _uiZoomOut.Image = _uiZoomOutDown; };
                _uiZoomOut.MouseUp += (a, c) => { _uiZoomOut.Image = _uiZoomOutUp; };

                _uiHome = new Button();
                _uiHome.Text = "Home";
                _uiHome.Size = new System.Drawing.Size(48, 22);
                _uiHome.Location = new Point(0, 20);
                _uiHome.ForeColor = Color.Black;
                _uiHome.BackColor = Color.FromArgb(165, 167, 165);
                _uiHome.Click += Button_Home;

                _uiEventButton = new Button();
                _uiEventButton.Font = new Font("Verdana", 8f, FontStyle.Bold);
                _uiEventButton.ForeColor = Color.Black;
                _uiEventButton.BackColor = Color.FromArgb(165, 167, 165);
                _uiEventButton.Click += Button_Event;
                _uiEventButton.Visible = false;
                // Placed just right of the zoom-out box, at x = 40.
                _uiEventButton.Location = new Point(_uiZoomOut.Right, 0);
                _uiEventButton.Height = 22;

                Assembly _assembly = Assembly.GetExecutingAssembly();
                // Image loading has its own catch so a missing resource only leaves the zoom boxes
                // blank and the controls are still added.
                try {
                    _uiZoomInUp = new Bitmap(_assembly.GetManifestResourceStream("GartaFen.Sections.Images.mapDisplayerZoomIn.png"));
                    _uiZoomInDown = new Bitmap(_assembly.GetManifestResourceStream("GartaFen.Sections.Images.mapDisplayerZoomInPressed.png"));
                    _uiZoomOutUp = new Bitmap(_assembly.GetManifestResourceStream("GartaFen.Sections.Images.mapDisplayerZoomOut.png"));
                    _uiZoomOutDown = new Bitmap(_assembly.GetManifestResourceStream("GartaFen.Sections.Images.mapDisplayerZoomOutPressed.png"));
                    _uiZoomIn.Image = _uiZoomInUp;
                    _uiZoomOut.Image = _uiZoomOutUp;
                } catch (Exception) {
                    Tracer.Warning("Can't load rotate video feed button");
                }



                Controls.Add(_uiZoomIn);
                Controls.Add(_uiZoomOut);
                Controls.Add(_uiHome);
                Controls.Add(_uiEventButton);
            } catch (Exception) {
                _uiEventButtonLabel = new Label();
                _uiEventButtonLabel.BackColor = Color.Black;
                _uiEventButtonLabel.ForeColor = Color.White;
                // On each text change the label is resized to its measured text plus 2 pixels each
                // way and moved to the control's bottom-right corner.
                _uiEventButtonLabel.TextChanged += (a, c) => {
                    using (Graphics g = this.CreateGraphics()) {
                        SizeF s = g.MeasureString(_uiEventButtonLabel.Text, _uiEventButtonLabel.Font);
                        _uiEventButtonLabel.Size = new Size((int)s.Width + 2, (int)(s.Height + 2));
                        _uiEventButtonLabel.Location = new Point(this.Width - _uiEventButtonLabel.Width, this.Height - _uiEventButtonLabel.Height);
                    }
                };
                _uiEventButtonLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                _uiEventButtonLabel.Visible = false;

                Controls.Add(_uiEventButtonLabel);
            }

            // The map is created outside the try so it exists on both paths; the 248x216 size is
            // only a start, as OnResize makes it fill the client area.
            _mapControl = new GpsViewNET.Map();
            _mapControl.Location = new Point(0, 0);
            _mapControl.Size = new System.Drawing.Size(248, 216);
            _mapControl.Zoom = 1.0;
            Controls.Add(_mapControl);

            Size = new System.Drawing.Size(248, 216);

            // Binds the zoomer to the map now; LoadMap rebinds and re-initialises it after every
            // load.
            _mapZoomer.Map = _mapControl;
            _mapControl.OnMouseDown += Map_OnMouseDown;

            // Subscribes to EaselEvents.OnRefreshObject; Dispose removes this handler along with
            // the pin and map handlers.
            EaselEvents.OnRefreshObject += EaselEvents_OnRefreshObject;
        }

        /// <summary>
        /// Unhooks the pin, map and EaselEvents handlers and drops every EventButton_Clicked
        /// subscriber; _disposed keeps this from running twice.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && !_disposed) {
                _disposed = true;
                _placeObjectEditor.Dispose();
                _mapControl.OnMouseDown -= Map_OnMouseDown;
                foreach (Pin p in _pins) {
                    p.ShowOnMapDisplayerChanged -= Pin_StatusChanged;
                }
                _pins.Clear();
                EventButton_Clicked = null;
                EaselEvents.OnRefreshObject -= EaselEvents_OnRefreshObject;
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Keeps the map filling the client area and redraws it at the new size.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            if (_mapControl != null) {
                _mapControl.Size = ClientSize;
                _mapControl.Update();
            }
            base.OnResize(e);
        }


        /// <summary>
        /// Lays out text-labelled zoom-in, zoom-out and Home controls side by side along the top in
        /// 24- and 48-pixel cells, above a map of the default size, with layout suspended until all
        /// are added.
        /// </summary>
        private void InitializeComponent_New() {
            _uiZoomIn = new PictureBox();
            _uiZoomOut = new PictureBox();
            _uiHome = new Button();

            this._mapControl = new GpsViewNET.Map();

            this.SuspendLayout();

            this._uiZoomIn.ForeColor = System.Drawing.SystemColors.Window;
            this._uiZoomIn.Location = new System.Drawing.Point(0, 0);
            this._uiZoomIn.Size = new System.Drawing.Size(24, 18);
            this._uiZoomIn.Text = "+";
            this._uiZoomIn.Click += new System.EventHandler(this.Button_ZoomIn);

            this._uiZoomOut.ForeColor = System.Drawing.SystemColors.Window;
            this._uiZoomOut.Location = new System.Drawing.Point(24, 0);
            this._uiZoomOut.Size = new System.Drawing.Size(24, 18);
            this._uiZoomOut.Text = "-";
            this._uiZoomOut.Click += new System.EventHandler(this.Button_ZoomOut);

            this._uiHome.ForeColor = System.Drawing.SystemColors.Window;
            this._uiHome.Location = new System.Drawing.Point(48, 0);
            this._uiHome.Size = new System.Drawing.Size(48, 18);
            this._uiHome.Text = "Home";
            this._uiHome.Click += new System.EventHandler(this.Button_Home);

            // 
            // _mapControl
            // 

            this._mapControl.Background = null;
            this._mapControl.ImageFormat = System.Drawing.Imaging.ImageFormat.Png;
            this._mapControl.Location = new System.Drawing.Point(0, 0);
            this._mapControl.OffsetX = 0;
            this._mapControl.OffsetY = 0;
            this._mapControl.Position = null;
            this._mapControl.Rotation = 0;
            this._mapControl.Size = new System.Drawing.Size(248, 216);
            this._mapControl.Text = "map1";
            this._mapControl.Zoom = 1D;

            this.Controls.Add(this._uiZoomIn);
            this.Controls.Add(this._uiZoomOut);
            this.Controls.Add(this._uiHome);
            this.Controls.Add(this._mapControl);


            this.Size = new System.Drawing.Size(248, 216);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Each click multiplies the zoom by 1.5, so 1.0 becomes 1.5 and then 2.25; zooming out
        /// divides by the same factor, so one click each way returns to the start apart from float
        /// rounding.
        /// </summary>
        private void Button_ZoomIn(object sender, System.EventArgs e) {
            _mapZoomer.Zoom *= 1.5f;
            _mapControl.Update();
        }

        private void Button_ZoomOut(object sender, System.EventArgs e) {
            _mapZoomer.Zoom /= 1.5f;
            _mapControl.Update();
        }

        /// <summary>
        /// Fits the view to the bounding box of the pins whose ShowOnMapDisplayer flag is set,
        /// centring on the box midpoint. It falls back to the zoomer's home view when there are no
        /// pins or the midpoint is (0, 0). Any exception ends the handler without logging.
        /// </summary>
        private void Button_Home(object sender, System.EventArgs e) {
            try {
                Position p = new Position();
                double currentZoom = _mapZoomer.Map.Zoom;

                if (_mapZoomer != null) {
                    // Turn places into a collection of coordinates there
                    if (_pins.Count > 0) {
                        double minx, miny, maxx, maxy;
                        minx = maxx = miny = maxy = 0;
                        foreach (Pin pin in _pins) {
                            if (pin.ShowOnMapDisplayer) {
                                if (minx == 0) {
                                    minx = maxx = pin.X;
                                    miny = maxy = pin.Y;
                                }
                                if (pin.X > maxx) maxx = pin.X;
                                if (pin.Y > maxy) maxy = pin.Y;
                                if (pin.X < minx) minx = pin.X;
                                if (pin.Y < miny) miny = pin.Y;
                            }
                        }
                        double cx = ((maxx - minx) / 2) + minx;
                        double cy = ((maxy - miny) / 2) + miny;
                        if (cx != 0 || cy != 0) {
                            p = LocationUtils.CoordinateToPosition(new Coordinate(cx, cy), _mapZoomer.Map);
                            // Zoom is set to 1 so MapGridDistanceToPixels measures the box at base
                            // scale; ZoomTo then applies the zoom actually chosen.
                            _mapZoomer.Map.Zoom = 1.0;
                            double pxw = LocationUtils.MapGridDistanceToPixels(maxx - minx, _mapZoomer.Map);
                            double xscale = _mapZoomer.Map.Width / pxw;

                            double pxh = LocationUtils.MapGridDistanceToPixels(maxy - miny, _mapZoomer.Map);
                            double yscale = _mapZoomer.Map.Height / pxh;
                            // The smaller ratio lets the whole box fit both ways. For a 248x216
                            // map and a box of 124x54 pixels at zoom 1, xscale is 2 and yscale 4,
                            // so scale is 2 and the zoom becomes 2 / 1.3, about 1.54; a result of
                            // 10 or more keeps the zoom from before the click.
                            double scale = (xscale < yscale) ? xscale : yscale;


                            // IF the map is too unwieldy @ home, use the current zoom
                            if ((scale / 1.3) < 10)
                                _mapZoomer.ZoomTo(p, scale / 1.3);
                            else
                                _mapZoomer.ZoomTo(p, currentZoom);

                        } else {
                            _mapZoomer.Home(true);
                        }
                    } else {
                        _mapZoomer.Home(true);
                    }
                } else {
                    _mapZoomer.Home(true);

                }

                _mapControl.Update();
            } catch (Exception) {
            }
        }

        private void Button_Event(object sender, System.EventArgs e) {
            if (EventButton_Clicked != null)
                EventButton_Clicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// With Follow off and the zoom controls shown, a click centres the map on the clicked
        /// position.
        /// </summary>
        private void Map_OnMouseDown(MouseButtons Button, short Shift, Position objPosition, GpsViewNET.Point objPoint) {
            if (!Follow && ShowZoomControls) {
                _mapControl.Position = objPosition;
                _mapControl.Update();
            }
        }

        /// <summary>
        /// A flag change draws or removes that single pin's object on the map, then redraws.
        /// </summary>
        private void Pin_StatusChanged(object sender, EventArgs e) {
            // When an object has it's showOnMapDisplayer flag changed
            Pin p = sender as Pin;

            if (p != null && _mapControl != null) {
                if (p.ShowOnMapDisplayer) {
                    _placeObjectEditor.DrawPlaceObject(p, _mapControl);
                } else {
                    _placeObjectEditor.RemovePlaceObject(_mapControl, p);
                }

                _mapControl.Update();
            }
        }

        #endregion Place Display

        /// <summary>
        /// Pins currently subscribed to, kept so their handlers can be removed on the next load and
        /// in Dispose.
        /// </summary>
        ArrayList _pins = new ArrayList();
        PlaceObjectEditor _placeObjectEditor = new PlaceObjectEditor();



        /// <summary>
        /// Get all the pins into the _pin arraylist
        /// </summary>
        private void InitPlaceObjects() {
            // Unhooks and clears the old pins first so a pin present in both loads is not
            // subscribed twice. It then collects every Pin among all descendants of the place,
            // subscribes to each, and draws only those whose flag is set.
            if (_place != null && _mapControl != null) {
                // Stop listening to all the old pins
                foreach (Pin p in _pins) {
                    p.ShowOnMapDisplayerChanged -= Pin_StatusChanged;
                }
                _pins.Clear();

                IScriptObject[] objs = ScriptObjectUtils.GetChildObjectsRecursive(_place);
                foreach (IScriptObject o in objs) {
                    if (o is Pin) {
                        Pin p = (Pin)o;
                        // Listen to all the new pins for changes to the showOnMapDisplayer flag
                        p.ShowOnMapDisplayerChanged += Pin_StatusChanged;
                        _pins.Add(o);
                        if (p.ShowOnMapDisplayer) {
                            _placeObjectEditor.DrawPlaceObject(p, _mapControl);
                        }
                    }
                }
            }
        }



        private void LoadMap(string filename) {
            // Attempt to make the filename absolute
            string abs = filename;
            // A relative path is combined with the project directory.
            if (!System.IO.Path.IsPathRooted(abs))
                abs = System.IO.Path.Combine(MediascapeManager.ProjectDirectory, abs);

            // The same resolved path does nothing, so assigning the same place again neither
            // reloads nor redraws the pins.
            if (abs != this._mapFilename) {
                this._mapFilename = abs;
                Tracer.Debug("MapViewer: Closing map");
                // The current map is closed before anything else; a missing file then leaves the
                // map closed, hidden and marked as not loaded.
                _mapControl.Close();
                if (System.IO.File.Exists(_mapFilename)) {
                    Tracer.Debug("MapViewer: Opening map {0}", _mapFilename);
                    _mapControl.Open(_mapFilename);
                    _mapLoaded = true;
                    // Open the default map
                    try {
                        // A failed icon library merge is only logged; the map is still shown.
                        _mapControl.Merge(Core.Utils.FileUtils.ProgramDirectory + System.IO.Path.DirectorySeparatorChar + _iconFileName);
                    } catch (Exception) {
                        Tracer.Error("Error opening Icon file. Ensure '" + _iconFileName + "' is present in application directory.");
                    }


                    _mapControl.Visible = true;
                } else {
                    _mapLoaded = false;
                    _mapControl.Visible = false;
                    Tracer.Debug("Map {0} doesn't exist - hiding the map control", _mapFilename);
                }
                // Pins are reloaded even when the map file is missing. The zoomer is then rebound
                // and initialised, and the stored _zoom is applied after Init.
                InitPlaceObjects();

                _mapZoomer.Map = _mapControl;
                _mapZoomer.Init(false);
                _mapZoomer.Zoom = _zoom;
                _mapControl.Update();
            }
        }

        /// <summary>
        /// Redraws a refreshed pin only when it belongs to the place being shown.
        /// </summary>
        private void EaselEvents_OnRefreshObject(IScriptObject o) {
            if (o != null
                && o is Pin
                && _place != null
                && _mapControl != null) {
                PlaceObject p = (PlaceObject)o;
                if (p.Place == _place) {
                    _placeObjectEditor.DrawPlaceObject(p, _mapControl);
                    _mapControl.Update();
                }
            }
        }

        #region IUsesMenuButton Members

        /// <summary>
        /// The menu button raises the same EventButton_Clicked event as the on-screen event button.
        /// </summary>
        public void MenuButtonClicked() {
            if (EventButton_Clicked != null)
                EventButton_Clicked(this, EventArgs.Empty);
        }

        #endregion
    }
}
