using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using GartaFen.Core;

namespace GartaFen.Location
{
	/// <summary>
	/// An area of a Place. Each new location sets Status; going from outside to inside runs
	/// OnEnter and counts the entry, going from inside to outside runs OnLeave.
	/// </summary>
	public abstract class BaseRegion : PlaceObject
	{
		public enum States { Unknown, InsideRegion, OutsideRegion }

		/// <summary>
		/// The rectangle around the region, for a cheap first test.
		/// </summary>
		public class BoundingBox
		{
			public Coordinate BottomLeft = new Coordinate();
			public Coordinate TopRight = new Coordinate();

			public bool IsPointInside(Coordinate point)
			{
				return point.X >= BottomLeft.X && point.X <= TopRight.X
					&& point.Y >= BottomLeft.Y && point.Y <= TopRight.Y;
			}
		}

		protected Coordinate _center = new Coordinate(0, 0);
		protected Coordinate _lastPosition = new Coordinate(double.NaN, double.NaN);
		private BoundingBox _boundingBox = new BoundingBox();
		private States _status = States.Unknown;
		private int _enteredCount;
		private Color _color = Color.Blue;
		private Handler _onEnter = new Handler("OnEnter");
		private Handler _onLeave = new Handler("OnLeave");

		public BaseRegion()
		{
			_onEnter.Description = "Triggered when the user enters the region";
			_onLeave.Description = "Triggered when the user leaves the region";
		}

		[Browsable(false)]
		public Handler OnEnter
		{
			get { return _onEnter; }
			set { _onEnter.Code = value.Code; }
		}

		[Browsable(false)]
		public Handler OnLeave
		{
			get { return _onLeave; }
			set { _onLeave.Code = value.Code; }
		}

		[Browsable(false)]
		public abstract Coordinate Center { get; }

		[Browsable(false)]
		public BoundingBox BoundingBoxObject
		{
			get { return _boundingBox; }
		}

		[Browsable(false), XmlIgnore]
		public States Status
		{
			get { return _status; }
			set
			{
				States old = _status;
				_status = value;
				if (value == States.InsideRegion && old != States.InsideRegion)
				{
					_enteredCount++;
					_onEnter.Invoke(this);
				}
				else if (value == States.OutsideRegion && old == States.InsideRegion)
					_onLeave.Invoke(this);
			}
		}

		[Browsable(false)]
		public bool IsInside
		{
			get { return _status == States.InsideRegion; }
		}

		[Browsable(false)]
		public int EnteredCount
		{
			get { return _enteredCount; }
		}

		public void SetEnteredCount(int count)
		{
			_enteredCount = count;
		}

		[Category("Shape"), Description("The colour the region is drawn in"), XmlIgnore]
		public Color Color
		{
			get { return _color; }
			set { _color = value; Refresh(); }
		}

		[Browsable(false), XmlAttribute("Color")]
		public string ColorHtml
		{
			get { return ColorTranslator.ToHtml(_color); }
			set { _color = ColorTranslator.FromHtml(value); }
		}

		/// <summary>
		/// Records the location, so a change of the shape can test it again.
		/// </summary>
		public override void UpdateLocation(Coordinate point)
		{
			_lastPosition = point;
		}
	}
}
