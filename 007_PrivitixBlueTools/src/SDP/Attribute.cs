using System;
using System.Runtime.InteropServices;

namespace Privitix.BlueTools.SDP
{
	/// <summary>
	/// Wraps a native SDP attribute handle; the finalizer destroys it, so a handle from Handle must
	/// not outlive this object.
	/// </summary>
	public class Attribute
	{
		[DllImport("BlueTools.dll")]
		static extern IntPtr Attribute_Create(int attributeID, IntPtr dataElement);

		[DllImport("BlueTools.dll")]
		static extern void Attribute_Destroy(IntPtr nativeAttribute);

		[DllImport("BlueTools.dll")]
		static extern uint Attribute_GetKey(IntPtr nativeAttribute);

		[DllImport("BlueTools.dll")]
		static extern IntPtr Attribute_GetValue(IntPtr nativeAttribute);

		IntPtr nativeAttribute;

		// should only be called from the DLL
		internal Attribute(IntPtr nativeAttribute)
		{
			this.nativeAttribute = nativeAttribute;
			// Native errors are recorded on the returned object, so they are checked on the handle
			// after it is stored.
			Toolkit.PullExceptions(nativeAttribute);
		}

		internal Attribute(int attributeID, DataElement dataElement)
		{
			nativeAttribute = Attribute_Create(attributeID, dataElement.Handle);
			Toolkit.PullExceptions(nativeAttribute);
		}

		~Attribute()
		{
			Attribute_Destroy(nativeAttribute);
		}

		internal IntPtr Handle
		{
			get
			{
				return nativeAttribute;
			}
		}

		/// <summary>
		/// Returns the attribute id
		/// </summary>
		public uint Key
		{
			get
			{
				return Attribute_GetKey(nativeAttribute);
			}
		}

		/// <summary>
		/// Returns the attribute value. This returns an object, so it helps to know what type to expect depending on the attribute id. Where necessary, even more type information can be fetched from the DataElement property.
		/// </summary>
		public object Value
		{
			get
			{
				// Each read wraps the native value in a fresh DataElement rather than caching one.
				DataElement d = new DataElement(Attribute_GetValue(nativeAttribute));
				return d.Value;
			}
		}

		public DataElement DataElement
		{
			get
			{
				return new DataElement(Attribute_GetValue(nativeAttribute));
			}
		}
	}
}
