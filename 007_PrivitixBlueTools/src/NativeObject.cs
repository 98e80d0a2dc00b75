namespace Privitix.BlueTools
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// An internal class. All classes that should bubble C++ exceptions and maintain state should derive from this class.
	/// </summary>
	class NativeObject
	{
		[DllImport("BlueTools.dll")]
		public static extern int Object_Destroy(IntPtr objectPtr);


		IntPtr m_handle = IntPtr.Zero;
		internal NativeObject(IntPtr handle)
		{
			m_handle = handle;
		}

		// Destructor
		~NativeObject()
		{
			// Free resources
			Object_Destroy(m_handle);
		}

		/// <summary>
		/// The handle of the underlying native object.
		/// </summary>
		internal IntPtr Handle
		{
			get
			{
				return m_handle;
			}
		}
	}
}
