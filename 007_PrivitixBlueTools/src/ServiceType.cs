namespace Privitix.BlueTools
{
	using System;
	using Privitix.BlueTools.SDP;

	/// <summary>
	/// A service class UUID. Natively it is an SDP data element of type UUID, which is how the
	/// service class ID lists hold it.
	/// </summary>
	public class ServiceType
	{
		private DataElement dataElement;

		/// <summary>
		/// The public browse group (UUID 0x1002): every public service belongs to it.
		/// </summary>
		public static readonly ServiceType PublicBrowseGroup = new ServiceType(new Guid(0x1002, 0x0000, 0x1000, 0x80, 0x00, 0x00, 0x80, 0x5F, 0x9B, 0x34, 0xFB));

		public ServiceType(Guid guid)
		{
			dataElement = new DataElement(DataType.UniversallyUniqueIdentifier, 16);
			dataElement.GuidValue = guid;
		}

		internal ServiceType(IntPtr nativeDataElement)
		{
			dataElement = new DataElement(nativeDataElement);
		}

		internal IntPtr Handle
		{
			get
			{
				return dataElement.Handle;
			}
		}

		public Guid GUID
		{
			get
			{
				return dataElement.GuidValue;
			}
		}

		/// <summary>
		/// Two service types are equal when their UUIDs are.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is ServiceType && ((ServiceType) obj).GUID == this.GUID;
		}

		public override int GetHashCode()
		{
			return GUID.GetHashCode();
		}
	}
}
