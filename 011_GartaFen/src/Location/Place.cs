using System;
using System.Xml.Serialization;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Design;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

using GartaFen.Core;
using GartaFen.Core.Utils;
using GartaFen.Editor;
using GartaFen.Transactions;
using GartaFen.Attributes.Type;
using GartaFen.EditorLib;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Collections;
using GartaFen.Location.Controls;
using OrderedPropertyGrid = GartaFen.EditorLib.OrderedPropertyGrid;


using GpsViewNET;
using GpsToolsNET;
using GpsShapeNET;

namespace GartaFen.Location
{
	/// <summary>
	/// Summary description for Place.
	/// </summary>
	[ImportFile
	(
		"Map",
		"Creates a place from a maplib file.",
		new String[] {"maplib"},
		"place.gif"
	)]

	[EditorStatus(false, true)]
	[Description("Defines a place in located space using a map. A place can contain located objects such as regions and speakers.")]
	[ProjectIcon("place.gif", "place32.gif")]
	public class Place : GartaFen.Core.RenamableScriptCollection, ILocationConsumer, IGroupCollection, IViewable, INeedsDisposing, INeedsAdditionalTypes, IEditorCommands, IReplaceEvents, IFileBased
	{
		private const string _iconFileName = "PlaceIcons.maplib";

		private bool _disposed = false;
		// Dispose is idempotent: the flag is set first, so a second call does nothing even if
		// closing the map throws.
		public void Dispose()
		{
			if(!_disposed)
			{
				_disposed = true;
			
				if(_map != null)
				{
					// Close and Dispose errors are swallowed so the shared desktop control below
					// is still disposed; if Close throws, _map keeps its reference.
					try
					{
						Tracer.Debug("Disposing Map '{0}'", _map.Text);
						_map.Close();
						_map.Dispose();
						_map = null;
					}
					catch(Exception)
					{
					}
				}

				// _viewControlDesktop is static, so disposing any one Place tears down the editor
				// control shared by every Place; the next Emulator or Editor access rebuilds it.
				if(_viewControlDesktop != null)
				{
					_viewControlDesktop.Dispose();
					_viewControlDesktop = null;
				}
			}
		}

		// Constructors
		public Place() : base()
		{
			// ensure licensing is running -- need this to properly trigger unmanaged resource release
			GpsToolsLicence.LicenceSoftware();

			// The handler's name and parameter list (x, y as doubles in map grid coordinates) must
			// match what Invoke passes in UpdateLocation.
			_onLocationChange = new Handler("OnLocationChange");
			_onLocationChange.Description = "Triggered when we receive a new location. The location is in the grid coordinates of the" +
				" map attached to this place";
			_onLocationChange.Parameters = new Handler.Parameter[]
			{
				new Handler.Parameter("x", typeof(double), "The X-coordinate of the new location in map coordinates"),
				new Handler.Parameter("y", typeof(double), "The Y-coordinate of the new location in map coordinates")
			};
		}

		/// <summary>
		/// This is the placeholder file path the map is located at
		/// </summary>
		private RequiredFile _mapFilePath = "";

		// if we receive a new position, we store it here before raising our own OnLocationChange
		// event
		private Coordinate _location = new Coordinate(0, 0);

		private Handler _onLocationChange;

		public delegate void PositionEventHandler(Place place, double mapX, double mapY);
		public event PositionEventHandler PositionChanged;

		private MapZoomer _mapZoomer = new MapZoomer();

		// this is the map object displaying the map
		private Map _map = null;

		[Browsable(false)]
		public override string ToString()
		{
			return this.Name;
		}

		// Shared across all places. Whichever of EmulatorControl or EditorControl is read first
		// decides the constructor flag, and the later getter returns that same instance.
		static private Controls.PlaceViewControlDesktop _viewControlDesktop = null;
		[Browsable(false)]
		[XmlIgnore]
		public System.Windows.Forms.Control EmulatorControl
		{
			get
			{
				if(_viewControlDesktop == null)
				{
					_viewControlDesktop = new Controls.PlaceViewControlDesktop(false);
				}

				return _viewControlDesktop;
			}
		}
		[Browsable(false)]
		[XmlIgnore]
		public Control EditorControl
		{
			get
			{
				if(_viewControlDesktop == null)
				{
					_viewControlDesktop = new Controls.PlaceViewControlDesktop(true);
				}

				return _viewControlDesktop;
			}
		}
		[Browsable(false)]
		[XmlIgnore]
		public System.Windows.Forms.Control ClientControl
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Reset() resets the count stored in every child region's Region.EnteredCount property to zero
		/// </summary>
		// This is useful if you wish to keep count of the number of times someone has entered a region
		[Description("Resets the EnteredCount property on all regions in this place")]
		public void Reset()
		{
			ArrayList placeObjects = GetAllPlaceObjects();
			foreach (PlaceObject placeObject in placeObjects)
			{
				if (placeObject is BaseRegion)
				{
					(placeObject as BaseRegion).SetEnteredCount(0);
				}
			}
		}

		/// <summary>
		/// We have to define our own version of the Enabled property since we need to send the Enabled Property right to the bottom of the
		/// script order
		/// </summary>
		private bool _enabled = true;

		[Description("Is this place active? If Enabled is false, no events will be triggered for the place or any placeobjects contained within.")]
		[OrderedPropertyGrid.PropertyOrder(1)]
		[XmlAttribute]
		[Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
		[Category("Settings")]
		public bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				_enabled = value;
				GartaFen.Core.EaselEvents.RefreshScriptObject(this);
			}
		}

		[XmlElement("PlaceObjects")]
		[Browsable(false)]
		public override Core.Collections.NotifyArrayList Items 
		{
			get
			{
				return base.Items;
			}
			set
			{
				base.Items = value;
			}
		}
		[Browsable(false)]
		public override Type ItemType 
		{
			get
			{
				return typeof(PlaceObject);
			}
		}

		[Browsable(false)]
		public Type GroupType
		{
			get
			{
				return typeof(MapGroup);
			}
		}

		[Category("Location")]
		[Description("The number of meters east from 0. You can think of this as 'X'")]
		public double Easting
		{
			get 
			{
				return _x;
			}
		}
		[Category("Location")]
		[Description("The number of meters north from 0. You can think of this as 'Y'")]
		public double Northing
		{
			get
			{
				return _y;
			}
		}
		private double _x = 0, _y = 0;

		[Category("Settings")]
		[XmlAttribute]
		[Description("The map grid for this place, this is defined by the map file")]
		[XmlSerializeOnly]
		public Grid MapGrid
		{
			get
			{
				if (_map != null)
				{
					// The grid and zone are read from the position of pixel (0,0), so they are
					// whatever datum the loaded map reports there.
					Position pos = _map.Point2Position(new Point(0, 0));
					return pos.Grid;
				}
				else
					return default(Grid);
			}
		}

		[Description("The map grid zone for this place, this is defined by the map file")]
		[XmlAttribute]
		[Category("Settings")]
		[XmlSerializeOnly]
		public string MapZone
		{
			get
			{
				if (_map != null)
				{
					Position pos = _map.Point2Position(new Point(0, 0));
					return pos.Zone;
				}
				else
					return "0N";
			}
		}

		[OrderedPropertyGrid.PropertyOrder(2)]
		[Category("Basic")]
		[Description("The MapLib file used as the map for this place")]
		public RequiredFile Datafile
		{
			set
			{
				Tracer.VerboseDebug("Place: set MapFilename to '{0}'", value);

				// if we change the filename, remove the old map
				if (_map != null && _mapFilePath != value)
				{
					Tracer.Debug("place: Deleting old map");
					_map.Dispose();
					MapLib = null;
				}

				_mapFilePath = value;

				// An empty path leaves no map attached, and UpdateLocation will then log an error
				// and ignore positions.
				if ((string) _mapFilePath != "")
				{
					string filename = _mapFilePath.GetAbsolutePath(this);

					if (!File.Exists(filename))
					{
						Tracer.Error("Map File '" + filename + "' doesn't exist");
					}
					else
					{
						// try and load the map	
						Map map = null;
						try
						{
							map = new Map();
							map.Open(filename);
						}

						catch (Exception e)
						{
							Tracer.Error("Error opening Map: " + e.Message);
							// If Open throws, map becomes null and the Merge below throws too, so
							// a map failure also logs the icon error before MapLib is set to null.
							map = null;
						}

						// load icon library
						try
						{
							// Merging the icon library into the map is what lets drawers create
							// named icons such as "Speaker.gif" via NewIcon.
							map.Merge(FileUtils.ProgramDirectory + Path.DirectorySeparatorChar + _iconFileName);
						}
						catch(Exception)
						{
							Tracer.Error("Error opening Icon file. Ensure 'PlaceIcons.maplib' is present in application directory.");
						}

						// if we got one, attach to it, else display blank space
						MapLib = map;
					}
				}
				Tracer.Debug("Place: Mapfile set");
			}

			get
			{
				return _mapFilePath;
			}
		}

		[Browsable(false)]
		public Handler OnLocationChange
		{
			get
			{
				return _onLocationChange;
			}
			set
			{
				// Only the script code is copied, so the handler's name, description and
				// parameters stay as built in the constructor.
				_onLocationChange.Code = value.Code;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public Map MapLib {
			get { return _map; }
			set {
				Tracer.VerboseDebug("place:set_MapLib");
				_map = value;
				// Keep the zoomer pointing at the same map as this place, including null when the
				// map is removed.
				_mapZoomer.Map = value;
			}
		}

		[Browsable(false)]
		public MapZoomer MapZoomer
		{
			get
			{
				return _mapZoomer;
			}
		}

		
		// update our location; call when our GPS receiver goes off
		[Browsable(false)]
		public virtual void UpdateLocation(double x, double y)
		{
			// copy new location into our variable and call UpdateLocation for our children who also 
			// need to know the new location

			// update listeners

			if (MapLib == null)
			{
				Tracer.Error("{0}: Error - no map object loaded", this.Name);
				return;
			}

			try
			{
				// convert x and y into the right grid for this map
				Position pos = MapLib.Point2Position(new GpsViewNET.Point(0, 0));
				pos.Longitude = y;
				pos.Latitude = x;
				_location = LocationUtils.PositionToCoordinate(pos);
			}
			catch(Exception e)
			{
				Tracer.Error("Place: Invalid coordinates given, ignoring. Message: {0}", e.Message);
				return;
			}

			// Easting/Northing are updated even when disabled, so the property grid still shows
			// the latest fix.
			_x = _location.X;
			_y = _location.Y;

			// When disabled, neither the script handler nor any child is notified, but
			// PositionChanged listeners below still are.
			if (Enabled)
			{
				// trigger our own OnLocationChange
				_onLocationChange.Invoke(this, _location.X, _location.Y);
				// pass it to our children
				UpdateLocation_Recursive(Items, _location);
			}

			if (PositionChanged != null)
			{
				PositionChanged(this, _location.X, _location.Y);
			}

			EaselEvents.RefreshScriptObject(this);

		}

		private void UpdateLocation_Recursive(ArrayList list, Coordinate location)
		{
			foreach (object o in list)
			{
				if (o is MapGroup)
				{
					MapGroup mg = (MapGroup) o;
					// A disabled MapGroup silences its whole subtree, nested groups included.
					if (mg.Enabled)
						UpdateLocation_Recursive((o as MapGroup).Items, location);
				}
				else if (o is PlaceObject)
				{
					(o as PlaceObject).UpdateLocation(location);
				}
			}
		}

		/// <summary>
		/// When given the top level arraylist of regions, this returns an arraylist of PlaceObjects that contains all
		/// Child regions "flattened" i.e. this includes regions nested within MapGroups
		/// </summary>
		private void GetAllPlaceObjects_Recursive(ArrayList returnList, ArrayList list)
		{
			if (returnList != null && list != null)
			{
				foreach (object o in list)
				{
					if (o is MapGroup)
					{
						// Groups themselves are not added, only the PlaceObjects found inside them
						// at any depth.
						GetAllPlaceObjects_Recursive(returnList, (o as MapGroup).Items);
					}
					else if (o is PlaceObject)
					{
						returnList.Add(o);
					}
				}
			}
		}

		/// <summary>
		/// Gets all place objects down the hierarchy
		/// </summary>
		[Browsable(false)]
		public ArrayList GetAllPlaceObjects()
		{
			ArrayList l = new ArrayList();
			GetAllPlaceObjects_Recursive(l, Items);
			return l;
		}

		[Description("Takes a point in grid coordinates and returns a Coordinate object in latitiude and longitude (use .X and .Y to" +
			" access longitude and latitude respectively)")]
		public Coordinate ConvertGridToLatLong(double x, double y)
		{
			if(_map != null)
			{
				try
				{
					// Works on a copy of the map's current position so the datum and zone match
					// the map without moving it. Setting Easting/Northing is assumed to recompute
					// latitude and longitude.
					Position pos = _map.Position.Copy();
					pos.Easting = x;
					pos.Northing = y;
					return new Coordinate(pos.Longitude, pos.Latitude);
				}
				catch(Exception)
				{
				}
			}
			// Returns null when no map is loaded or the conversion throws; callers must check.
			return null;
		}

		[Description("Converts a given latitude and longitude to a 'Coordinate' object (use .X and .Y to access coords")]
		public Coordinate ConvertLatLongToGrid(double latitude, double longitude)
		{
			if(_map != null)
			{
				try
				{
					Position pos = _map.Position.Copy();
					pos.Latitude = latitude;
					pos.Longitude = longitude;
					return new Coordinate(pos.Easting, pos.Northing);
				}
				catch(Exception)
				{
				}
			}
			return null;
		}

		[Description("Returns the center of the map as a Coordinate object. Use .X and .Y to access the values")]
		public Coordinate GetCenterLatLong()
		{
			try
			{
				return new Coordinate(_mapZoomer.Center.Longitude, _mapZoomer.Center.Latitude);
			}
			catch(Exception)
			{
				// A zoomer without a valid center yields (0,0) instead of an exception.
				return new Coordinate(0, 0);
			}
		}

		// an entry of the trace overlay

		internal class OverlayItem
		{
			private DateTime _timestamp = new DateTime(0);
			private double _x, _y;

			public OverlayItem(double x, double y, DateTime timestamp)
			{
				_x = x;
				_y = y;
				_timestamp = timestamp;
			}

			public double X { get { return _x; } set { _x = value; } }
			public double Y {get { return _y; } set { _y = value; } }
			public DateTime Timestamp { get { return _timestamp; } set { _timestamp = value; } }
		}

		// stuff only for the editor goes here (like menu item)

		private ArrayList _overlay = new ArrayList();
		private int _overlayID = -1;

		[Browsable(false)]
		public CommandEntry[] Commands
		{
			get
			{
				CommandEntry cmdShow = new CommandEntry("Edit Place", new EventHandler(Command_ShowEditor), "Shows this place in the place editor", "place.gif", this);
				CommandEntry cmdOverlay = new CommandEntry("Overlay Trace", new EventHandler(Command_OverlayTrace), "Overlays a trace recorded in mscape player", "place.gif", this);
				CommandEntry cmdClear = new CommandEntry("Clear Trace", new EventHandler(Command_ClearTrace), "Clears a previously overlayed trace", "place.gif", this);
				CommandEntry cmdRecenter = new CommandEntry("Recenter/Move Regions", new EventHandler(Command_RecenterRegions),
					"Moves all regions, pins, etc to a new position", "move.gif", this);

				// The menu always has three entries: Overlay Trace is swapped for Clear Trace
				// while a trace is shown.
				if (_overlay.Count == 0)
				{
					_commands = new CommandEntry[3] {cmdRecenter, cmdShow, cmdOverlay};
				}
				else
				{
					_commands = new CommandEntry[3] {cmdRecenter, cmdShow, cmdClear};
				}

				return _commands;
			}
		}
		private CommandEntry[] _commands;

		[Browsable(false)]
		public void Command_RecenterRegions(object sender, EventArgs e)
		{
			PlaceUtils.RecenterRegions(this);
		}

		[Browsable(false)]
		public void DoubleClick()
		{
			Command_ShowEditor(this, EventArgs.Empty);
		}

		private void Command_ShowEditor(object sender, EventArgs e)
		{
			if(_viewControlDesktop != null)
				_viewControlDesktop.Place_SetActive(this);
		}

		private void Command_OverlayTrace(object sender, System.EventArgs e)
		{
			// prompt for file
			OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Log Files (*.txt)|*.txt";
			dlg.Multiselect = false;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// reset overlay
				_overlay = new ArrayList();
				// parse file lines for OnLocationChange to this place
				if (File.Exists(dlg.FileName))
				{
					try 
					{
						_overlay = new ArrayList();

						StreamReader r = new StreamReader(dlg.FileName);
						while (r.Peek() != -1)
						{
							string line = r.ReadLine();
							string[] tokens = line.Split(',');
							// Only seven-field log lines for a Place's OnLocationChange are used.
							// Field 0 is a time, fields 5 and 6 are the map x and y.
							if ( tokens.Length == 7 && tokens[1] == "Place" && tokens[4] == "OnLocationChange")
							{
								double x = 0, y = 0;
								try 
								{
									// A bad number keeps 0 for that axis, so the point is still
									// added and is drawn at the grid origin.
									x = float.Parse(tokens[5]);
									y = float.Parse(tokens[6]);
								}
								catch (Exception ex)
								{
									Tracer.Warning("Invalid position string " + ex.Message);
								}

								DateTime date = new DateTime();
								try
								{
									// With the 12-hour "hh" pattern, hours above 12 fail to parse
									// and leave DateTime's default value.
									date = DateTime.ParseExact(tokens[0], "hh:mm:ss", null);
								}
								catch (Exception ex)
								{
									Tracer.Warning("Invalid date string " + ex.Message);
								}

								_overlay.Add(new OverlayItem(x, y, date));
							}
						}
					}
					catch (Exception)
					{
					}

					UpdateOverlay();
				}
			}
		}

		private void UpdateOverlay()
		{
			if (_map == null)
				return;

			// Removes the previous trace shape first, so at most one overlay is on the map.
			// _overlayID starts at -1, meaning no trace yet.
			MapShape ms = _map.GetByID(_overlayID) as MapShape;
			if (ms != null)
			{
				_map.Delete(ms);
			}

			if (_overlay.Count > 0)
			{
				// create new maptrace
				MapShape trace = _map.NewMapShape(new Shape());
				_overlayID = trace.ID;
				
				Brush b = new Brush();
				b.Transparent = true;
				Ellipse e = _map.NewEllipse();
				e.Width = 4;
				e.Height = 4;
				Pen p = new Pen();
				p.Red = 100;
				p.Green = 0;
				p.Blue = 0;
				Brush br = new Brush(100, 0, 0);
				e.Brush = br;

				trace.NodeTemplate = e;
				trace.Background = b;

				Pen p2 = new Pen();
				p2.Width = 2;
				p2.Red = 255;
				p2.Green = 100;
				p2.Blue = 100;

				trace.Border = p2;

				// for each entry in _overlay we need to add a new node at the appropriate x,y
				Position pos = _map.Point2Position(new Point(0, 0));
				trace.Shape.ClearShape();
				trace.Shape.DatumGridTemplate = pos;
				foreach (OverlayItem oi in _overlay)
				{
					// Each NewNode(-1) makes a node current, and the X/Y that follow set that
					// node, so node order is the log order.
					trace.Shape.NewNode(-1);
					trace.Shape.X = oi.X;
					trace.Shape.Y = oi.Y;
				}
			}
			_map.Update();
		}

		private void Command_ClearTrace(object sender, System.EventArgs e)
		{
			_overlay = new ArrayList();
			UpdateOverlay();
		}

		#region IReplaceEvents implementation
		[Browsable(false)]
		public void OnReplacingFile()
		{
			// save old map center

			Position pos = MapZoomer.Center;
			// A default grid means the zoomer had no valid map, so there is no old center and
			// OnReplacedFile skips the relocation prompt.
			if (pos.Grid != default(Grid))
				_oldMapCenter = new Coordinate(pos.Easting, pos.Northing);
			else
				_oldMapCenter = null;

			// tell our place editor to forget our map and not redraw, then we wait till it comes back...
			if (_map != null)
				(EditorControl as Controls.PlaceViewControlDesktop).Place_Removed(this);
			// if map file is of a new size or content or whatever then the place
			// side will need to find out about it...
		}

		private Coordinate _oldMapCenter = new Coordinate();

		[Browsable(false)]
		public void OnReplacedFile()
		{
			// need to call this so the editor can clean up after removing previous sections
			Application.DoEvents();
			if (_oldMapCenter != null)
			{
				
				// ask user if they want to keep all regions coordinates but move them to new place, or
				// where they are and resize the map accordingly?
				string s = "If you have replaced the old map with another that covers the same area, click 'Leave Coordinates alone'\r\n" +
					"If you have replaced the map with one of a totally different location, click 'Change Coordinates' to move all " +
					"located objects onto the new map";

				MessageBoxQuestion.ButtonPressed res;

				res = MessageBoxQuestion.Show(s, "Leave coordinates alone", "Change coordinates", GuiUtils.MainForm);

				// "Change coordinates" moves the objects: take off the old center, then add the new
				// one. For example, old (1000,2000) and new (5000,7000) move an object at
				// (1010,2005) to (5010,7005).
				if (res == MessageBoxQuestion.ButtonPressed.Button2)
				{
					_mapZoomer.Map = _map;
					_mapZoomer.Init(false);

					ArrayList poList = GetAllPlaceObjects();
					Position pos = _mapZoomer.Center;
					Coordinate newCenter = new Coordinate((double) pos.Easting, (double) pos.Northing);


					foreach (object o in poList)
					{
						if (o is PlaceObject)
						{
							_viewControlDesktop.PlaceObject_Shift(o as PlaceObject, new Coordinate(-_oldMapCenter.X, -_oldMapCenter.Y));
							_viewControlDesktop.PlaceObject_Shift(o as PlaceObject, new Coordinate(newCenter.X, newCenter.Y));
						}
					}
				}
				
				// in either case refresh the editor and zoom to the place

				(EditorControl as Controls.PlaceViewControlDesktop).Place_FindAll();
				(EditorControl as Controls.PlaceViewControlDesktop).ActivePlace = this;
				_mapZoomer.ZoomToFit(this);
			}
		}
		#endregion

		#region INeedsAdditionalTypes Members


		[Browsable(false)]
		public Type[] GetAdditionalTypes()
		{
			// These types are listed for XML serialization of the place's contents and colour
			// properties.
			return new Type[5] {typeof(Pin), typeof(PolygonRegion), typeof(CircleRegion), typeof(Speaker), typeof(System.Drawing.Color)};
		}



		#endregion
	}
}
