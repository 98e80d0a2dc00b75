/*
 * Section that holds sensor objects: it names itself "Sensors" on construction and reports ISensor
 * as the type its items are expected to have.
 */
using System.Xml.Serialization;
using System.ComponentModel;

using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Collections;

namespace GartaFen.Sensors
{
	[Description("Holds devices that sense the context of the user")]
	[GartaFen.Attributes.Type.ProjectIconAttribute("sensors.gif", "sensors32.gif")]
	public class Sensors : Section
	{
		public Sensors() 
		{
			_name = "Sensors";
		}

		#region Reflection
		[Browsable(false)]
		public override System.Type ItemType
		{
			get {return typeof(ISensor);}
		}
		#endregion

		#region Items
        /// <summary>
        /// Overridden only to rename the serialized element to SensorObjects and hide it from the
        /// property grid; the list itself stays in the base.
        /// </summary>
        [XmlElement("SensorObjects")]
        [Browsable(false)]
		public override NotifyArrayList Items
		{
			get {return base.Items;}
			set {base.Items = value;}
		}
		#endregion
	}
}
