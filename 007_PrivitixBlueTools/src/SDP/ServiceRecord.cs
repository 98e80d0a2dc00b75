using System;
using System.Runtime.InteropServices;

namespace Privitix.BlueTools.SDP
{
    /// <summary>
    /// Represents a service record in a service discovery database (SDDB).
    /// </summary>
    public class ServiceRecord
    {
        /// <summary>
        /// Native service record owned by this object. The finalizer destroys it, so a pointer
        /// taken from Handle is valid only while this object is alive.
        /// </summary>
        private IntPtr nativeServiceRecord;	// IntPtr used to wrap native service record pointer.

        internal ServiceRecord(IntPtr nativeServiceRecord)
        {
            this.nativeServiceRecord = nativeServiceRecord;
        }

        #region Destructor

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ServiceRecord"/>.
        /// </summary>
        ~ServiceRecord()
        {
            // Runs on the finalizer thread. After this call, every pointer obtained from Handle
            // points at a destroyed record.
            ServiceRecord_Destroy(nativeServiceRecord);
        }

        #endregion

        internal System.IntPtr Handle
        {
            get { return this.nativeServiceRecord; }
        }

        /// <summary>
        /// Gets a 32-bit unsigned integer that identifies a service record
        /// </summary>
        public uint ServiceRecordHandle
        {
            get
            {
                // Attribute ID 0 is read for the record handle.
                object o = this[0];

                // A missing attribute 0 is reported as 0xffffffff rather than 0. The unbox on the
                // next line needs the stored value to be a boxed uint; any other boxed type throws
                // InvalidCastException.
                if (o == null) return 0xffffffff;

                return (uint) o;
            }
        }

        /// <summary>
        /// Gets the ServiceClassIDList.
        /// </summary>
        public ServiceType[] ServiceClassIDList
        {
            get
            {
                Attribute attribute = this.GetAttribute(1);

                // An absent attribute 1 gives an empty array, never null.
                if (attribute == null) return new ServiceType[0];

                object[] classids = attribute.DataElement.SequenceValue;

                ServiceType[] list = new ServiceType[classids.Length];

                for (int i = 0; i < classids.Length; i++)
                {
                    // Every element of the sequence must be a boxed Guid, or this cast throws.
                    list[i] = new ServiceType((Guid)classids[i]);
                }

                return list;
            }
        }

        /// <summary>
        /// Gets the ServiceRecordState
        /// </summary>
        public uint ServiceRecordState
        {
            get
            {
                Attribute attribute = this.GetAttribute(2);

                // An absent attribute reads as 0, so a state of 0 cannot be told apart from a
                // missing attribute.
                if (attribute == null) return 0;

                return (uint) attribute.DataElement.UInt32Value;
            }
        }

        /// <summary>
        /// Gets the ServiceID
        /// </summary>
        public System.Guid ServiceID
        {
            get
            {
                Attribute attribute = this.GetAttribute(3);

                // Guid.Empty stands for a missing attribute 3.
                if (attribute == null) return Guid.Empty;

                return (Guid) attribute.DataElement.GuidValue;
            }
        }

        /// <summary>
        /// Gets SDP database state that indicates if the record can be modified
        /// </summary>
        public bool Locked
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a list of all service attributes
        /// </summary>
        public AttributeList Attributes
        {
            // A new AttributeList is built on every read of this property.
            get { return new AttributeList(this); }
        }

        internal Attribute GetAttribute(int attributeID)
        {
			// The lookup is by attribute ID. A zero pointer means the record has no such
			// attribute, and the caller gets null.
			IntPtr attribute = ServiceRecord_GetAttribute(this.nativeServiceRecord, attributeID);

			if (attribute == IntPtr.Zero)
				return null;
			else
				return new Attribute(attribute);
        }

        /// <summary>
        /// Gets a service attribute value
        /// </summary>
        public object this[int attributeID]
        {
            get
            {
                Attribute attribute = this.GetAttribute(attributeID);

                if (attribute == null)
                    return null;
                else
                    return attribute.Value;
            }
        }

        internal void AddAttribute(Attribute attribute)
        {
            // Every native call on the record is followed by Toolkit.PullExceptions on the same
            // record handle; keep the two together when adding calls.
            ServiceRecord_AddAttribute(this.nativeServiceRecord, attribute.Handle);
			Toolkit.PullExceptions(nativeServiceRecord);
        }

        internal void RemoveAttribute(Attribute attribute)
        {
			ServiceRecord_RemoveAttribute(this.nativeServiceRecord, attribute.Handle);
			Toolkit.PullExceptions(nativeServiceRecord);
        }
		
		#region External references

		// Functions implemented in native code.

		[DllImport("BlueTools.dll")]
		private static extern int ServiceRecord_GetData(IntPtr nativeServiceRecord, IntPtr data, int length);

		[DllImport("BlueTools.dll")]
		private static extern void ServiceRecord_Destroy(IntPtr nativeServiceRecord);
		
		[DllImport("BlueTools.dll")]
		private static extern IntPtr ServiceRecord_GetAttributes(IntPtr nativeServiceRecord);
		
		[DllImport("BlueTools.dll")]
		private static extern IntPtr ServiceRecord_GetAttribute(IntPtr nativeServiceRecord, int index);

		[DllImport("BlueTools.dll")]
		private static extern void ServiceRecord_AddAttribute(IntPtr nativeServiceRecord, IntPtr attribute);

		[DllImport("BlueTools.dll")]
		private static extern void ServiceRecord_RemoveAttribute(IntPtr nativeServiceRecord, IntPtr attribute);
		#endregion
	}
}
