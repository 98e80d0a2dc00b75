using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Privitix.BlueTools
{
    /// <summary>
    /// Wrapper over a native list of pointers. It owns the native list whichever constructor built
    /// it, because the finalizer destroys it in both cases.
    /// </summary>
    internal class List
    {
		IntPtr nativeList;

		/// <summary>
		/// Takes ownership of nativeList, which the finalizer will destroy.
		/// </summary>
		internal List(IntPtr nativeList)
		{
			this.nativeList = nativeList;
		}

		internal List() 
		{
			this.nativeList = List_Create();
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~List()
		{
			List_Destroy(this.nativeList);
		}

		internal IntPtr Handle
		{
			get { return this.nativeList; }
		}

        /// <summary>
        /// Get the length of the list
        /// </summary>
        public int Length
        {
            get { return List_GetLength(this.nativeList); }		
        }

        /// <summary>
        /// Get element at given position
        /// </summary>
        public IntPtr this[int index]
        {
            get 
		    { 
                IntPtr item = List_Get(this.nativeList, index);
                Toolkit.PullExceptions(nativeList);
			    return item;
		    }		
        }

        /// <summary>
        /// Add an element to the list
        /// </summary>
        public void Add(IntPtr objectPtr)
        {
            List_Add(this.nativeList, objectPtr);
            Toolkit.PullExceptions(nativeList);
        }

        /// <summary>
        /// Remove an element from the list
        /// </summary>
        public void Remove(IntPtr objectPtr)
        {
			// Remove(IntPtr) removes by pointer value and Remove(int) by position; an int argument
			// always picks the positional overload.
			List_Remove(this.nativeList, objectPtr);
            Toolkit.PullExceptions(nativeList);
        }

        /// <summary>
        /// Remove at given index
        /// </summary>
        public void Remove(int index)
        {
			List_RemoveAt(this.nativeList, index);
			Toolkit.PullExceptions(nativeList);
        }


		#region Externals

		[DllImport("BlueTools.dll")]
		static extern IntPtr List_Create();

		[DllImport("BlueTools.dll")]
		static extern int List_Destroy(IntPtr nativeList);

		[DllImport("BlueTools.dll")]
		static extern int List_GetLength(IntPtr nativeList);
		
		[DllImport("BlueTools.dll")]
		static extern IntPtr List_Get(IntPtr nativeList, int index);

		[DllImport("BlueTools.dll")]
		static extern void List_Remove(IntPtr nativeList, IntPtr objectPtr);

		[DllImport("BlueTools.dll")]
		static extern void List_RemoveAt(IntPtr nativeList, int index);

		[DllImport("BlueTools.dll")]
		static extern void List_Add(IntPtr nativeList, IntPtr objectPtr);
		#endregion
    }
}
