using System;
using System.Runtime.InteropServices;

namespace Privitix.BlueTools.SDP
{
	/// <summary>
	/// Managed wrapper over one native SDP data element handle. There is no Dispose, so the native
	/// element lives until the finalizer destroys it.
	/// </summary>
	public class DataElement
	{
		[DllImport("BlueTools.dll")]
		static extern IntPtr DataElement_Create(int dataType, int length);
		[DllImport("BlueTools.dll")]
		static extern IntPtr DataElement_CreateEmpty();

		[DllImport("BlueTools.dll")]
		static extern void DataElement_Destroy(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern int DataElement_GetSize(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern int DataElement_GetType(IntPtr nativeDataElement);

		[DllImport("BlueTools.dll")]
		static extern bool DataElement_GetBooleanValue(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern bool DataElement_SetBooleanValue(IntPtr nativeDataElement, bool b);
		[DllImport("BlueTools.dll")]
		static extern int DataElement_GetInt8(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern void DataElement_SetInt8(IntPtr nativeDataElement, int val);
		[DllImport("BlueTools.dll")]
		static extern int DataElement_GetInt16(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern void DataElement_SetInt16(IntPtr nativeDataElement, int val);
		[DllImport("BlueTools.dll")]
		static extern int DataElement_GetInt32(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern void DataElement_SetInt32(IntPtr nativeDataElement, int val);
		[DllImport("BlueTools.dll")]
		static extern long DataElement_GetInt64(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern void DataElement_SetInt64(IntPtr nativeDataElement, long val);
		[DllImport("BlueTools.dll")]
		static extern byte DataElement_GetUInt8(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern void DataElement_SetUInt8(IntPtr nativeDataElement, byte val);
		[DllImport("BlueTools.dll")]
		static extern UInt32 DataElement_GetUInt16(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern void DataElement_SetUInt16(IntPtr nativeDataElement, UInt32 val);
		[DllImport("BlueTools.dll")]
		static extern UInt32 DataElement_GetUInt32(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern void DataElement_SetUInt32(IntPtr nativeDataElement, UInt32 val);
		[DllImport("BlueTools.dll")]
		static extern UInt64 DataElement_GetUInt64(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern void DataElement_SetUInt64(IntPtr nativeDataElement, UInt64 val);
        [DllImport("BlueTools.dll")]
        static extern void DataElement_GetGUID(IntPtr nativeDataElement, byte[] data);
        [DllImport("BlueTools.dll")]
		static extern void DataElement_SetGUID(IntPtr nativeDataElement, byte[] data);
		[DllImport("BlueTools.dll")]
		static extern IntPtr DataElement_GetStringValue(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll", CharSet=CharSet.Unicode)]
		static extern void DataElement_SetStringValue(IntPtr nativeDataElement, string val);
		[DllImport("BlueTools.dll")]
		static extern IntPtr DataElement_GetSequenceValue(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern void DataElement_SetSequenceValue(IntPtr nativeDataElement, IntPtr val);
		[DllImport("BlueTools.dll")]
		static extern IntPtr DataElement_GetAlternativeValue(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll")]
		static extern void DataElement_SetAlternativeValue(IntPtr nativeDataElement, IntPtr val);
		[DllImport("BlueTools.dll")]
		static extern IntPtr DataElement_GetURLValue(IntPtr nativeDataElement);
		[DllImport("BlueTools.dll", CharSet=CharSet.Unicode)]
		static extern void DataElement_SetURLValue(IntPtr nativeDataElement, string val);
		
		private IntPtr nativeDataElement;

		/// <summary>
		/// Takes over the given handle, because the finalizer destroys it whether this wrapper
		/// created it or not.
		/// </summary>
		internal DataElement(IntPtr nativeDataElement)
		{
			this.nativeDataElement = nativeDataElement;
		}

		internal IntPtr Handle
		{
			get
			{
				return nativeDataElement;
			}
		}

		internal DataElement(DataType dataType, int length)
		{
			nativeDataElement = DataElement_Create((int)dataType, length);
		}

		internal DataElement()
		{
			nativeDataElement = DataElement_CreateEmpty();
		}

		~DataElement()
		{
			DataElement_Destroy(nativeDataElement);
		}

		public DataType DataType
		{
			get
			{
				int type = DataElement_GetType(nativeDataElement);
				return (DataType) type;
			}
		}

		/// <summary>
		/// Dispatches on DataType. Integer width comes from Size in bytes: a SignedInteger with
		/// Size 2 is read through Int16Value. Sizes other than 1, 2, 4 or 8 throw
		/// ApplicationException, and so does any unlisted type.
		/// </summary>
		public object Value
		{
			get
			{
				switch (DataType)
				{
					case DataType.Boolean:
						return BooleanValue;

					case DataType.DataElementAlternative:
						return AlternativeValue;

					case DataType.DataElementSequence:
						return SequenceValue;

					case DataType.Null:
						return null;

					case DataType.SignedInteger:
						int size = Size;
						switch (size)
						{
							case 1: return Int8Value;
							case 2: return Int16Value;
							case 4: return Int32Value;
							case 8: return Int64Value;
							default: throw new ApplicationException();
						}

					case DataType.String:
						return StringValue;

					case DataType.UniversallyUniqueIdentifier:
						return GuidValue;

					case DataType.UnsignedInteger:
						switch(Size)
						{
							case 1: return UInt8Value;
							case 2: return UInt16Value;
							case 4: return UInt32Value;
							case 8: return UInt64Value;
							default: throw new ApplicationException();
						}

					case DataType.UniversalResourceLocator:
						return URLValue;
				}
				throw new ApplicationException("Unknown type");
			}
			set
			{
                // A null value writes nothing, but pending native errors are still pulled.
                if (value != null)
                {
                    // Only the listed .NET types are accepted; others such as sbyte, char or float
                    // throw SdpException. A byte becomes UInt8 and a short becomes Int16.
                    if (value is bool)
                    {
                        BooleanValue = (bool)value;
                    }
                    else if (value is Array)
                    {
                        // Any Array reaches this branch, but only arrays the cast to object[]
                        // accepts get through. A value-type array such as int[] throws
                        // InvalidCastException.
                        SequenceValue = (object[])value;
                    }
                    else if (value is Int16)
                    {
                        Int16Value = (short)value;
                    }
                    else if (value is Int32)
                    {
                        Int32Value = (int)value;
                    }
                    else if (value is Int64)
                    {
                        Int64Value = (long)value;
                    }
                    else if (value is byte)
                    {
                        UInt8Value = (byte)value;
                    }
                    else if (value is UInt16)
                    {
                        UInt16Value = (ushort)value;
                    }
                    else if (value is UInt32)
                    {
                        UInt32Value = (uint)value;
                    }
                    else if (value is UInt64)
                    {
                        UInt64Value = (ulong)value;
                    }
                    else if (value is String)
                    {
                        StringValue = (string)value;
                    }
                    else if (value is Guid)
                    {
                        GuidValue = (Guid)value;
                    }
                    else
                    {
                        throw new SdpException(ErrorCode.InvalidSdpType, "Can't convert .NET type '" + value.GetType().Name + "' to SDP type");
                    }
                }

				// Called after the native calls so that pending errors on this element are pulled
				// on the same call.
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

		public int Size
		{
			get
			{
				return DataElement_GetSize(nativeDataElement);
			}
		}

		public bool BooleanValue
		{
			get
			{
				bool b = (bool) DataElement_GetBooleanValue(nativeDataElement);
				Toolkit.PullExceptions(nativeDataElement);
				return b;
			}
			set
			{
				DataElement_SetBooleanValue(nativeDataElement, value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

		public int Int8Value
		{
			get
			{
				int val = DataElement_GetInt8(nativeDataElement);
				Toolkit.PullExceptions(nativeDataElement);
				return val;
			}
			set
			{
				DataElement_SetInt8(nativeDataElement, value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

		public int Int16Value
		{
			get
			{
				int val = DataElement_GetInt16(nativeDataElement);
				Toolkit.PullExceptions(nativeDataElement);
				return val;
			}
			set
			{
				DataElement_SetInt16(nativeDataElement, value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

		public int Int32Value
		{
			get
			{
				int val = DataElement_GetInt32(nativeDataElement);
				Toolkit.PullExceptions(nativeDataElement);
				return val;
			}
			set
			{
				DataElement_SetInt32(nativeDataElement, value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

		public long Int64Value
		{
			get
			{
				long val = DataElement_GetInt64(nativeDataElement);
				Toolkit.PullExceptions(nativeDataElement);
				return val;
			}
			set
			{
				DataElement_SetInt64(nativeDataElement, value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

		/// <summary>
		/// Exposed as UInt32, but the setter casts to byte, so 300 is written as 44 (300 mod 256).
		/// </summary>
		public UInt32 UInt8Value
		{
			get
			{
				UInt32 val = DataElement_GetUInt8(nativeDataElement);
				Toolkit.PullExceptions(nativeDataElement);
				return val;
			}
			set
			{
				DataElement_SetUInt8(nativeDataElement, (byte)value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

		public UInt32 UInt16Value
		{
			get
			{
				UInt32 val = DataElement_GetUInt16(nativeDataElement);
				Toolkit.PullExceptions(nativeDataElement);
				return val;
			}
			set
			{
				DataElement_SetUInt16(nativeDataElement, value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

		public UInt32 UInt32Value
		{
			get
			{
				UInt32 val = DataElement_GetUInt32(nativeDataElement);
				Toolkit.PullExceptions(nativeDataElement);
				return val;
			}
			set
			{
				DataElement_SetUInt32(nativeDataElement, value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

		public UInt64 UInt64Value
		{
			get
			{
				UInt64 val = DataElement_GetUInt64(nativeDataElement);
				Toolkit.PullExceptions(nativeDataElement);
				return val;
			}
			set
			{
				DataElement_SetUInt64(nativeDataElement, value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

        public Guid GuidValue
        {
            get
            {
                // Guid(byte[]) needs exactly 16 bytes. The buffer stays pinned for the native
                // write and is freed before the Guid is built.
                byte[] val = new byte[16];
                GCHandle pinnedArray = GCHandle.Alloc(val, GCHandleType.Pinned);
                DataElement_GetGUID(nativeDataElement, val);
                pinnedArray.Free();

                return new Guid(val);
            }
            set
            {
                // ToByteArray uses the same byte layout that Guid(byte[]) reads in the getter, so
                // a value written here reads back unchanged.
                DataElement_SetGUID(nativeDataElement, value.ToByteArray());
            }
        }

        public string StringValue
		{
			get
			{
				IntPtr nativeString = DataElement_GetStringValue(nativeDataElement);
				string val = Toolkit.BstrToString(nativeString);
				Toolkit.PullExceptions(nativeDataElement);
				return val;
			}
			set
			{
				DataElement_SetStringValue(nativeDataElement, value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}

		/// <summary>
		/// Each child is wrapped and converted through Value, so nested sequences come back as
		/// nested object[] arrays.
		/// </summary>
		public object[] SequenceValue
		{
			get
			{
				IntPtr nativeList = DataElement_GetSequenceValue(nativeDataElement);
				// Errors are pulled before the returned list is wrapped and walked.
				Toolkit.PullExceptions(nativeDataElement);
				List list = new List(nativeList);
				
				object[] val = new object[list.Length];
				
				for (int i = 0; i < list.Length; i++)
				{
					val[i] = (new DataElement(list[i])).Value;
				}
				return val;
			}
			set
			{
				// Each entry goes into a fresh empty element whose SDP type follows from its .NET
				// type through Value. An empty array gives an empty sequence.
				List list = new List();
				for (int i = 0; i < value.Length; i++)
				{
					DataElement de = new DataElement();
					de.Value = value[i];
					list.Add(de.Handle);
				}
				DataElement_SetSequenceValue(nativeDataElement, list.Handle);
			}
		}
		
		/// <summary>
		/// The getter mirrors SequenceValue but reads the alternative list.
		/// </summary>
		public object[] AlternativeValue
		{
			get
			{
				IntPtr nativeList = DataElement_GetAlternativeValue(nativeDataElement);
				Toolkit.PullExceptions(nativeDataElement);
				List list = new List(nativeList);
				
				object[] val = new object[list.Length];
				
				for (int i = 0; i < list.Length; i++)
				{
					val[i] = (new DataElement(list[i])).Value;
				}
				return val;
			}
			set
			{
				List list = new List();
				for (int i = 0; i < value.Length; i++)
				{
					DataElement de = new DataElement();
					de.Value = value[i];
					list.Add(de.Handle);
				}
				DataElement_SetAlternativeValue(nativeDataElement, list.Handle);
			}
		}

		public string URLValue
		{
			get
			{
				IntPtr nativeString = DataElement_GetURLValue(nativeDataElement);
				string val = Toolkit.BstrToString(nativeString);
				Toolkit.PullExceptions(nativeDataElement);
				return val;
			}
			set
			{
				DataElement_SetURLValue(nativeDataElement, value);
				Toolkit.PullExceptions(nativeDataElement);
			}
		}
	}
}
