namespace Privitix.BlueTools
{
	using System;
	using System.Runtime.InteropServices;


	/// <summary>
	/// Represents a combined SAP, NAP and SCN.
	/// </summary>
	public class Address
	{
		[DllImport("BlueTools.dll")]
		static extern IntPtr Address_Create0(IntPtr host, int scn);

		[DllImport("BlueTools.dll", CharSet=CharSet.Unicode)]
		static extern IntPtr Address_Create1(string address);

		[DllImport("BlueTools.dll")]
		static extern IntPtr Address_Create2(int nap, int sap, int scn);

		[DllImport("BlueTools.dll")]
		static extern void Address_Destroy(IntPtr nativeEntity);

		[DllImport("BlueTools.dll")]
		static extern IntPtr Address_GetHostAddress(IntPtr nativeEntity);

		[DllImport("BlueTools.dll")]
		static extern int Address_GetServiceChannelNumber(IntPtr nativeEntity);

		[DllImport("BlueTools.dll")]
		static extern IntPtr Address_ToString(IntPtr nativeEntity);
		
		[DllImport("BlueTools.dll")]
		static extern int Address_GetSAP(IntPtr nativeEntity);
		
		[DllImport("BlueTools.dll")]
		static extern int Address_GetNAP(IntPtr nativeEntity);
		

		private IntPtr nativeAddress;


		/// <summary>
		/// host must not be null; its handle is read directly.
		/// </summary>
		public Address(Address host, int scn)
		{
			this.nativeAddress = Address_Create0(host.Handle, scn);
			Toolkit.PullExceptions(this.nativeAddress);
		}

		public Address(string address)
		{
			this.nativeAddress = Address_Create1(address);
			Toolkit.PullExceptions(this.nativeAddress);
		}

		/// <summary>
		/// An SCN of -1 is passed for an address with no channel.
		/// </summary>
		public Address(int nap, int sap) : this(nap, sap, -1)
		{
		}

		
		/// <summary>
		/// No error check runs here, unlike the other constructors.
		/// </summary>
		public Address(int nap, int sap, int scn)
		{
			this.nativeAddress = Address_Create2(nap, sap, scn);
		}


		internal Address(IntPtr nativeAddress)
		{
			// Errors are checked before the handle is stored, so a failing handle is not kept; the
			// finalizer still runs with a zero handle.
			Toolkit.PullExceptions(nativeAddress);
			this.nativeAddress = nativeAddress;
		}
		

		~Address()
		{
			Address_Destroy(nativeAddress);
		}


		internal IntPtr Handle
		{
			get
			{
				return nativeAddress;
			}
		}


		/// <summary>
		/// Returns the SAP of this address.
		/// </summary>
		public int SAP
		{
			get
			{
				int result = Address_GetSAP(nativeAddress);
				Toolkit.PullExceptions(nativeAddress);
				return result;
			}
		}


		/// <summary>
		/// Returns the NAP of this address.
		/// 	
		/// </summary>
		public int NAP
		{
			get
			{
				int result = Address_GetNAP(nativeAddress);
				Toolkit.PullExceptions(nativeAddress);
				return result;
			}
		}


		/// <summary>
		/// Returns the service code of this address.
		/// </summary>
		public int ServiceChannelNumber
		{
			get
			{
				int result = Address_GetServiceChannelNumber(nativeAddress);
				Toolkit.PullExceptions(nativeAddress);
				return result;	
			}
		}
			

		/// <summary>
		/// Returns the address of the host retrieved when this Address object was created.   
		/// </summary>
		public Address HostAddress
		{
			get
			{
				// The new Address checks its own handle; this check covers the error left on the
				// parent handle and throws ApplicationException instead.
				Address addr = new Address(Address_GetHostAddress(nativeAddress));
				if (Toolkit.GetErrorNumber(nativeAddress) != (int) ErrorCode.Success)
				{
					throw new ApplicationException("Failed to retrieve the host address. Reason: " + Toolkit.BstrToString(Toolkit.GetErrorMessage(nativeAddress)));
				}
				return addr;
			}
		}
		
		
		/// <summary>
		/// Returns a string representation of the port.
		/// </summary>
		/// <returns>A fully formatted string representation of the port</returns>
		public override string ToString() 
		{
			IntPtr bstr = Address_ToString(nativeAddress);
			// The BSTR is converted and freed before errors are pulled, so it is not leaked when
			// the call throws.
			string text = Toolkit.BstrToString(bstr);
			Toolkit.PullExceptions(nativeAddress);

			return text;
		}


		public override bool Equals(object obj)
		{
			// Two addresses are equal when their native strings match, even for distinct handles.
			return obj is Address && obj.ToString() == this.ToString();
		}

		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}




	}
}
