using System;
using System.ComponentModel;
using System.Xml.Serialization;

using GartaFen.EditorLib;
using GartaFen.Attributes.Type;
using GartaFen.Core;

namespace GartaFen.Location
{
	[Description("A simple object you can use to mark a point on a map")]
	[ProjectIcon("pin.gif", "pin32.gif")]
	public class Pin : PlaceObject
	{
		#region Class Members
		double _x;
		double _y;
		bool _showOnMapDisplayer;
		#endregion

		#region Events
		public event EventHandler ShowOnMapDisplayerChanged;
		#endregion

		#region Constructors

		/// <summary>
		/// A parameterless constructor is needed for XML serialization; coordinates start at zero
		/// and the pin is hidden.
		/// </summary>
		public Pin()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// The name of this pin. </summary>
		[XmlAttribute]
		[Description("The name of this pin")]
		public override string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				// Every change to the name, X or Y calls Refresh, so setting several in a row
				// redraws once per assignment.
				this.Refresh();
			}
		}

		/// <summary>
		/// If true, the user-visible map will show a pin. </summary>
		[Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[XmlAttribute]
		[Description("Determines if this pin will be shown on the user-visible map.  This will only have an effect if your project has a MapDisplayer")]
		[TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
		public bool ShowOnMapDisplayer
		{
			get
			{
				return _showOnMapDisplayer;
			}
			set
			{
				// The event fires on every assignment, even when the value is unchanged.
				_showOnMapDisplayer = value;
				// Without subscribers the handler is null and invoking it would throw, so it is
				// checked first.
				if (ShowOnMapDisplayerChanged!= null)
				{
					ShowOnMapDisplayerChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The x-coordinate of the center of the pin. </summary>
		[Category("Shape")]
		[XmlAttribute]
		[Description("The X-position of the center of the pin")]
		public double X
		{
			get
			{
				return _x;
			}
			set
			{
				_x = value;
				this.Refresh();
			}
		}

		/// <summary>
		/// The y-coordinate of the center of the pin. </summary>
		[XmlAttribute]
		[Category("Shape")]
		[Description("The Y-position of the center of the pin")]
		public double Y
		{
			get
			{
				return _y;
			}
			set
			{
				_y = value;
				this.Refresh();
			}
		}


		#endregion

	}
}
