namespace GartaFen.Media
{
	using System.Collections;
	using System.ComponentModel;
	using GartaFen.Core;

	/// <summary>
	/// Lists "(none)" first, then the name of every Audio. Exclusive, so the property grid accepts
	/// only these values.
	/// </summary>
	public class AudioConverter2:StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ArrayList arr = new ArrayList();
			arr.Add("(none)");
			Mediascape m=MediascapeManager.Mediascape;
			if(null!=m)
			{
				GartaFen.Core.Interfaces.IScriptObject[] objs=m.GetScriptObjectsOfType("GartaFen.Media.Audio"); //This is a hack to avoid referencing the audio class - which will cause problems with SharpDev
				foreach(GartaFen.Core.Interfaces.IScriptObject o in objs)
				{
					arr.Add(o.Name);
				}
			}

			return new StandardValuesCollection(arr);
		}
	}
}
