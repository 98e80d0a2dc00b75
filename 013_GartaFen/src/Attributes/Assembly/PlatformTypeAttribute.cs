using System;

namespace GartaFen.Attributes.Assembly
{
	/// <summary>
	/// The release status of the assembly it decorates.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class PlatformTypeAttribute : Attribute
	{
		private PlatformTypes _platformType;

		public PlatformTypeAttribute(PlatformTypes platformType)
		{
			_platformType = platformType;
		}

		public PlatformTypes PlatformType
		{
			get { return _platformType; }
		}
	}
}
