using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Privitix.BlueTools
{
    /// <summary>
    /// Represents a list of Services
    /// </summary>
    internal class ServiceList
    {
        /// <summary>
        /// Takes ownership of nativeServiceList, which the finalizer destroys.
        /// </summary>
        internal ServiceList(IntPtr nativeServiceList)
        {
			this.nativeServiceList = nativeServiceList;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ServiceList()
        {
            ServiceList_Destroy(this.nativeServiceList);
        }

        /// <summary>
        /// Length of list.
        /// </summary>
        public int Length
        {
            get 
            {
                // Every read of Length is a native call.
                int length = ServiceList_GetServiceCount(this.nativeServiceList);
                Toolkit.PullExceptions(nativeServiceList);
                return length;
            }
        }

        /// <summary>
        /// Service at given position in list.
        /// </summary>
        public Service this[int index]
        {
            get 
            {
                IntPtr service = ServiceList_GetService(this.nativeServiceList, index);
                Toolkit.PullExceptions(nativeServiceList);
                
				// A zero service handle gives null, so Services may contain null entries.
				if(service == System.IntPtr.Zero)
				{
					return null;
				}

				return Service.Create(service);
            }
        }

        /// <summary>
        /// Array of Services
        /// </summary>
        public Service[] Services
        {
            get
            {
                // The array is sized from one read of Length, and the loop reads Length again on
                // every pass, costing one native call per item.
                Service[] services = new Service[this.Length];

                for(int i = 0; i < this.Length; i++)
                {
                    services[i] = this[i];
                }

                return services;
            }
        }	

        private IntPtr nativeServiceList;

		#region External functions

		[DllImport("BlueTools.dll")]
		static extern void ServiceList_Destroy(IntPtr nativeServiceList);
		
		[DllImport("BlueTools.dll")]
		static extern int ServiceList_GetServiceCount(IntPtr nativeServiceList);

		[DllImport("BlueTools.dll")]
		static extern IntPtr ServiceList_GetService(IntPtr nativeServiceList, int index);
		#endregion
    }
}
