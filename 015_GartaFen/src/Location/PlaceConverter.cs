/*
 * Supplies the fixed drop-down for a place-name property: "(none)" first, then the name of every
 * Place script object in the mediascape currently loaded.
 */
using System.ComponentModel;
using System.Collections;
using GartaFen.ScriptUtils;
using GartaFen.Core.Interfaces;
using GartaFen.Location;
using GartaFen.Core;

namespace GartaFen.Location
{
	/// <summary>
	/// Offers the names of the places in the current mediascape as standard values.
	/// </summary>
	internal class PlaceConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		/// <summary>
		/// Returning true makes the list exclusive, so the property editor offers only these names
		/// and not free text.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ArrayList list = new ArrayList();
			list.Add("(none)");
			Mediascape scape = MediascapeManager.Mediascape;
			// With no mediascape loaded, the list holds only "(none)".
			if(scape != null)
			{
				IScriptObject[] objs = scape.GetScriptObjectsOfType(typeof(GartaFen.Location.Place).FullName);
				foreach(IScriptObject o in objs)
				{
					list.Add(o.Name);
				}
			}
			return new StandardValuesCollection(list);
		}
	}
}
