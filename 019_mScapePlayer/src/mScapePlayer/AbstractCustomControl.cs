using System.Drawing;

namespace mScapePlayer
{
	/// <summary>
	/// Contains state and behaviour for all user wigets accessed by the player
	/// </summary>
	public abstract class AbstractCustomControl
	{
		//Valid coordinates relative to parent control
		private Point _location;

		/// <summary>
		/// This is separate from the Focused flag that subclasses declare for themselves.
		/// </summary>
		private bool _focused;
		private bool _visible = true;
		//Size of control within the parent
		private int _Width;
		private int _Height;

		private int _tabIndex;
		private bool _tabStop = true;

		public int Height { get{return this._Height;} set{this._Height = value;} }
		public int Width { get{return this._Width;}set{this._Width=value;} }
		public Point Location { get{return this._location;} set{this._location = value;} }
		public bool Visible
		{
			get{return this._visible;}
			set{this._visible = value;}
		}

		public int TabIndex{
			get{ return _tabIndex;}
			set{ _tabIndex = value;}
		}
		
		public bool TabStop{
			get{ return _tabStop;}
			set{ _tabStop = value;}
		}

		// Some computed getters that are often useful
		// These are derived rather than stored to prevent them getting out of sync

		public int Right
		{
			// The right edge is one past the last column. For example, X=10 and Width=40 give
			// Right=50.
			get { return (this._location.X + this._Width); }
			}
		public int Left
		{
			get { return (this._location.X); }
			}
		public int Top
		{
			get { return (this._location.Y); }
			}
		public int Bottom
		{
			// The bottom edge is one past the last row, computed the same way as Right.
			get { return (this._location.Y + this.Height); }
			}
	}
}
