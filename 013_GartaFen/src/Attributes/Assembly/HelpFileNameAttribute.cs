using System;

namespace GartaFen.Attributes.Assembly
{
	/// <summary>
	/// The help file of the assembly it decorates, named relative to the assembly's folder.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class HelpFileNameAttribute : Attribute
	{
		private string _filename;

		public HelpFileNameAttribute(string filename)
		{
			_filename = filename;
		}

		public string Filename
		{
			get { return _filename; }
		}
	}
}
