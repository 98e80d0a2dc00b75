// Stand-in for GpsViewNET's Map control: draws the active map image of its library at a centre
// position and zoom, with the drawing objects placed on it, converts between map pixels and
// positions, and reads its map library files. File format (plain text, one entry a line, '#'
// starts a comment):
//   map  <name> <image> <grid: GpsToolsNET.Grid name> <x of left edge> <y of top edge> <units a pixel>
//   icon <name> <image>
// <image> is the image file's bytes kept inside the library, "base64:" and their Base64, or an
// image file's path relative to the library (the icons of PlaceIcons.maplib).
// x and y are easting and northing, or longitude and latitude for NO_GRID. The first map is the
// active one ("_active").
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GpsToolsNET;

namespace GpsViewNET
{
	public class MapLib
	{
		internal ArrayList MapDatas = new ArrayList();
		internal Hashtable Icons = new Hashtable();
		public int MapDataCount { get { return MapDatas.Count; } }
	}

	public partial class Map : UserControl
	{
		private MapLib _lib = new MapLib();
		private ArrayList _objects = new ArrayList();
		private int _nextID = 1;
		private Position _position;
		private double _zoom = 1;

		public event OnMouseDown OnMouseDown;
		public event OnMouseUp OnMouseUp;
		public event OnMouseMove OnMouseMove;
		public event OnObjectDown OnObjectDown;

		public Map()
		{
			DoubleBuffered = true;
			MouseDown += Map_MouseDown;
			MouseUp += Map_MouseUp;
			MouseMove += Map_MouseMove;
		}

		public System.Drawing.Image Background;
		public System.Drawing.Imaging.ImageFormat ImageFormat;
		public int OffsetX, OffsetY;
		public double Rotation;

		public MapLib MapLib { get { return _lib; } }

		/// <summary>The position shown at the centre of the control.</summary>
		public Position Position
		{
			get { return _position; }
			set { _position = value; }
		}

		public double Zoom
		{
			get { return _zoom; }
			set { _zoom = value; Invalidate(); }
		}

		public MapData ActiveMapData(string name)
		{
			return _lib.MapDatas.Count > 0 ? (MapData)_lib.MapDatas[0] : null;
		}

		public void Open(string filename)
		{
			Close();
			Merge(filename);
			MapData active = ActiveMapData("_active");
			if (active != null)
				_position = Point2Position(new Point(active.Image.Width / 2, active.Image.Height / 2));
		}

		/// <summary>Adds the maps and icons of another library file.</summary>
		public void Merge(string filename)
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(filename));
			foreach (string line in File.ReadAllLines(filename))
			{
				string[] f = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length == 0 || f[0].StartsWith("#"))
					continue;
				System.Drawing.Image image = f[2].StartsWith("base64:")
					? System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(f[2].Substring(7))))
					: System.Drawing.Image.FromFile(Path.Combine(folder, f[2]));
				if (f[0] == "icon")
					_lib.Icons[f[1]] = image;
				else if (f[0] == "map")
				{
					MapData d = new MapData();
					d.Name = f[1];
					d.Image = image;
					d.Grid = (Grid)Enum.Parse(typeof(Grid), f[3]);
					d.X0 = double.Parse(f[4], CultureInfo.InvariantCulture);
					d.Y0 = double.Parse(f[5], CultureInfo.InvariantCulture);
					d.UnitsPerPixel = double.Parse(f[6], CultureInfo.InvariantCulture);
					_lib.MapDatas.Add(d);
				}
				else
					throw new FormatException("Unknown map library entry: " + line);
			}
			Invalidate();
		}

		public void Close()
		{
			_lib = new MapLib();
			_objects.Clear();
			_position = null;
			Invalidate();
		}

		public new void Update()
		{
			Invalidate();
			base.Update();
		}

		#region Coordinates
		/// <summary>The position of a pixel of the whole map at the current zoom.</summary>
		public Position Point2Position(Point point)
		{
			MapData d = ActiveMapData("_active");
			Position p = new Position();
			if (d == null)
				return p;
			double x = d.X0 + point.X / _zoom * d.UnitsPerPixel;
			double y = d.Y0 - point.Y / _zoom * d.UnitsPerPixel;
			if (d.Grid == Grid.NO_GRID)
			{
				p.Longitude = x;
				p.Latitude = y;
			}
			else
			{
				p.Grid = d.Grid;
				p.Easting = x;
				p.Northing = y;
			}
			return p;
		}

		public Point Position2Point(Position position)
		{
			MapData d = ActiveMapData("_active");
			if (d == null || position == null)
				return new Point(0, 0);
			double x, y;
			if (d.Grid == Grid.NO_GRID)
			{
				x = position.Longitude;
				y = position.Latitude;
			}
			else
			{
				if (position.Grid != d.Grid)
				{
					position = position.Copy();
					position.Grid = d.Grid;
				}
				x = position.Easting;
				y = position.Northing;
			}
			return new Point((int)Math.Round((x - d.X0) / d.UnitsPerPixel * _zoom), (int)Math.Round((d.Y0 - y) / d.UnitsPerPixel * _zoom));
		}

		/// <summary>Control pixel to map pixel: the centre position sits in the middle.</summary>
		private Point ToMap(int x, int y)
		{
			Point c = Position2Point(_position);
			return new Point(x + c.X - Width / 2, y + c.Y - Height / 2);
		}
		#endregion

		#region Objects
		private T Add<T>(T ob) where T : DrawObject
		{
			ob._map = this;
			ob._id = _nextID++;
			_objects.Add(ob);
			return ob;
		}

		public Ellipse NewEllipse() { return Add(new Ellipse()); }
		public Rectangle NewRectangle() { return Add(new Rectangle()); }
		public Label NewLabel() { return Add(new Label()); }

		/// <summary>An icon showing the library's image of that name.</summary>
		public Icon NewIcon(string name)
		{
			System.Drawing.Image image = _lib.Icons[name] as System.Drawing.Image;
			if (image == null)
				throw new ArgumentException("No icon named " + name);
			Icon icon = new Icon();
			icon.Image = image;
			return Add(icon);
		}

		public IDrawObject GetByID(int id)
		{
			foreach (DrawObject ob in _objects)
				if (ob._id == id)
					return ob;
			return null;
		}

		/// <summary>The topmost object at position, or the next one below after.</summary>
		public IDrawObject GetByPosition(Position position, IDrawObject after)
		{
			Point p = Position2Point(position);
			int start = after == null ? _objects.Count - 1 : _objects.IndexOf(after) - 1;
			for (int i = start; i >= 0; i--)
				if (((DrawObject)_objects[i]).Contains(p))
					return (IDrawObject)_objects[i];
			return null;
		}

		public void Delete(IDrawObject ob)
		{
			_objects.Remove(ob);
		}

		/// <summary>Drawing order from 1 (bottom) up; -1 is the top.</summary>
		public int GetIndex(IDrawObject ob)
		{
			return _objects.IndexOf(ob) + 1;
		}

		public void SetIndex(IDrawObject ob, int index)
		{
			_objects.Remove(ob);
			_objects.Insert(index == -1 || index > _objects.Count ? _objects.Count : Math.Max(0, index - 1), ob);
		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			MapData d = ActiveMapData("_active");
			if (d == null)
				return;
			Point origin = ToMap(0, 0);
			e.Graphics.TranslateTransform(-origin.X, -origin.Y);
			e.Graphics.DrawImage(d.Image, 0, 0, (float)(d.Image.Width * _zoom), (float)(d.Image.Height * _zoom));
			foreach (DrawObject ob in _objects.ToArray())
				ob.Draw(e.Graphics);
		}

		private short Shift()
		{
			return (short)(((ModifierKeys & Keys.Shift) != 0 ? 1 : 0) | ((ModifierKeys & Keys.Control) != 0 ? 2 : 0) | ((ModifierKeys & Keys.Alt) != 0 ? 4 : 0));
		}

		private void Map_MouseDown(object sender, MouseEventArgs e)
		{
			Point p = ToMap(e.X, e.Y);
			Position pos = Point2Position(p);
			IDrawObject ob = GetByPosition(pos, null);
			if (ob != null && OnObjectDown != null)
				OnObjectDown(e.Button, Shift(), pos, p, ob);
			else if (OnMouseDown != null)
				OnMouseDown(e.Button, Shift(), pos, p);
		}

		private void Map_MouseUp(object sender, MouseEventArgs e)
		{
			Point p = ToMap(e.X, e.Y);
			if (OnMouseUp != null)
				OnMouseUp(e.Button, Shift(), Point2Position(p), p);
		}

		private void Map_MouseMove(object sender, MouseEventArgs e)
		{
			Point p = ToMap(e.X, e.Y);
			if (OnMouseMove != null)
				OnMouseMove(e.Button, Shift(), Point2Position(p), p);
		}
	}
}
