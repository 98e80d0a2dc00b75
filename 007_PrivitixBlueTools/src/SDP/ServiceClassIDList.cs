using System;
using System.Collections;

namespace Privitix.BlueTools.SDP
{
    /// <summary>
    /// Represents the list of services class ID which a service belongs to.
    /// </summary>
    public class ServiceClassIDList : System.Collections.CollectionBase
    {
        /// <summary>
        /// Items live in this native list of handles, not in the CollectionBase store, so the size
        /// comes from Length rather than Count.
        /// </summary>
        List serviceTypes;

        internal ServiceClassIDList(List serviceTypes)
        {
            this.serviceTypes = serviceTypes;
        }

        /// <summary>
        /// The length of the list 
        /// </summary>
        public int Length
        {
            get { return this.serviceTypes.Length; }
        }

        /// <summary>
        /// Removes a ServiceType from the list
        /// </summary>
        /// <param name="serviceType">the serviceType to remove.</param>
        public void Remove(ServiceType serviceType)
        {
            // Only the first matching entry is removed. Length is read again from native code on
            // every pass of the loop.
            lock(this)
            {
                for(int i = 0; i < Length; i++)
                {
                    if(this[i].Equals(serviceType))
                    {
                        // With an int argument, List.Remove picks the overload that removes by
                        // position, not by pointer.
                        this.serviceTypes.Remove(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a ServiceType to the list
        /// </summary>
        /// <param name="serviceType">the serviceType to add.</param>
        public void Add(ServiceType serviceType)
        {
            lock(this)
            {
                bool duplicate = false;
            
                // Duplicates are found by GUID, so adding a second ServiceType with an equal GUID
                // leaves the list unchanged.
                for(int i = 0; i < serviceTypes.Length && !duplicate; i++)
                {
                    ServiceType st = new ServiceType(serviceTypes[i]);
                    duplicate = serviceType.GUID.Equals(st.GUID);
                }

                if(!duplicate)
                {
                    // The list keeps the handle of the ServiceType that was passed in.
                    this.serviceTypes.Add(serviceType.Handle);
                }
            }
        }
        
        /// <summary>
        /// Adds a guid represetning the ServiceType to the list
        /// </summary>
        /// <param name="guid">the guid to add.</param>
        public void Add(Guid guid)
        {
            this.Add(new ServiceType(guid));
        }

        /// <summary>
        /// Adds a uuid represetning the ServiceType to the list
        /// </summary>
        /// <param name="uuid16">the uuid to add.</param>
        public void Add(ushort uuid16)
        {
            // Widens a 16-bit UUID into the Bluetooth base UUID; for example, 0x1101 becomes
            // 00001101-0000-1000-8000-00805F9B34FB.
            this.Add(new Guid((int)uuid16, (short) 0x0000, (short) 0x1000, 0x80, 0x00, 0x00, 0x80, 0x5F, 0x9B, 0x34, 0xFB));
        }

        /// <summary>
        /// Adds a uuid represetning the ServiceType to the list
        /// </summary>
        /// <param name="uuid32">the uuid to add.</param>
        public void Add(uint uuid32)
        {
            this.Add(new Guid((int)uuid32, (short) 0x0000, (short) 0x1000, 0x80, 0x00, 0x00, 0x80, 0x5F, 0x9B, 0x34, 0xFB));
        }

        /// <summary>
        /// Gets the ServiceType at a given position in the list
        /// </summary>
        public new ServiceType this[int index]
        {
            get { 
                    // Builds a new ServiceType on every read, so two reads of the same index give
                    // different objects.
                    return new ServiceType(new DataElement(this.serviceTypes[index]).GuidValue);
                }
        }

        /// <summary>
        /// An enumerator that can be used to iterate through the collection
        /// </summary>
        public new IEnumerator GetEnumerator()
        {
            return new ServiceClassIDListEnumerator(this);
        }

        /// <summary>
        /// Length is read on every MoveNext, so adding or removing items during enumeration shifts
        /// what is returned.
        /// </summary>
        private class ServiceClassIDListEnumerator: System.Collections.IEnumerator
        {
            private ServiceClassIDList serviceClassIDList;
            private int index;

            public ServiceClassIDListEnumerator(ServiceClassIDList list)
            {
                this.serviceClassIDList = list;
                this.index = -1;
            }

            public void Reset()
            {
                this.index = -1;
            }

            public object Current
            {
                get
                {
                    // Before the first MoveNext and after the end, Current returns null rather
                    // than throwing.
                    if(this.index >= 0 && this.index < this.serviceClassIDList.Length)
                    {
                        return this.serviceClassIDList[index];
                    }

                    return null;
                }
            }

            public bool MoveNext()
            {
                if(this.index < serviceClassIDList.Length - 1)
                {
                    this.index++;
                    return true;
                }

                return false;
            }
        }
    }
}
