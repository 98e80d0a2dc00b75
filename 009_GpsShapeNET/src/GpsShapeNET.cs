using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace GpsShapeNET {
	internal class Tools {
		[DllImport("oleaut32.dll")]
		static extern int SysFreeString(IntPtr bstr);
		//-----------------------------------------------------------------------------
		internal Tools() { }
		//-----------------------------------------------------------------------------
		internal static String BstrToString(IntPtr bz) {
			// The string is copied before the BSTR is freed, because the pointer is invalid once
			// SysFreeString runs. A zero pointer gives null and frees nothing. The caller hands
			// over ownership of the BSTR, so it must not be freed again elsewhere.
			String rv = bz != IntPtr.Zero ? Marshal.PtrToStringUni(bz) : null;
			if (bz != IntPtr.Zero)
				SysFreeString(bz);
			return rv;
		} // BstrToString
	} // Tools

	/// <summary>
	/// Wraps one native shapefile object, created in the constructor and released in Dispose or the
	/// finalizer. Every call checks disposal first and the native error state after.
	/// </summary>
	public class ShapeFile {
		/// <summary>
		/// Native handle, 0 after disposal.
		/// </summary>
		internal Int32 m_handle;
		Error m_error;
		//-----------------------------------------------------------------------------
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_New")]
		internal static extern Int32 ShapeFile_New();
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_Delete")]
		internal static extern void ShapeFile_Delete(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_GetErrHandle")]
		static extern Int32 ShapeFile_GetErrHandle(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_Seek")]
		static extern void ShapeFile_Seek(Int32 handle, Int32 offset);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_Write")]
		static extern void ShapeFile_Write(Int32 handle, Int32 shape);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_Read")]
		static extern Int32 ShapeFile_Read(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_Close")]
		static extern void ShapeFile_Close(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_Open", CharSet = CharSet.Unicode)]
		static extern void ShapeFile_Open(Int32 handle, String file_name, Int32 file_mode);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_GetBoundingBox")]
		static extern void ShapeFile_GetBoundingBox(Int32 handle,
			out double Xmin, out double Xmax, out double Ymin, out double Ymax,
			out double Zmin, out double Zmax, out double Mmin, out double Mmax);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_SelectByBoundingBox2")]
		static extern void ShapeFile_SelectByBoundingBox(Int32 handle,
			Int32 pos1, Int32 pos2);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_SelectByBoundingBox")]
		static extern void ShapeFile_SelectByBoundingBox(Int32 handle,
			double Xmin, double Xmax, double Ymin, double Ymax);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_GetShapeFileType")]
		static extern Int32 ShapeFile_GetShapeFileType(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_SetShapeFileType")]
		static extern void ShapeFile_SetShapeFileType(
			Int32 handle, Int32 file_type);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_GetReadOnly")]
		static extern Boolean ShapeFile_GetReadOnly(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_SetReadOnly")]
		static extern void ShapeFile_SetReadOnly(Int32 handle, Boolean v);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_GetSize")]
		static extern Int32 ShapeFile_GetSize(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_GetShapeCount")]
		static extern Int32 ShapeFile_GetShapeCount(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_SetDatumGridTemplate")]
		static extern void ShapeFile_SetDatumGridTemplate(Int32 handle, Int32 pos);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_GetDatumGridTemplate")]
		static extern Int32 ShapeFile_GetDatumGridTemplate(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_SetResolution")]
		static extern void ShapeFile_SetResolution(Int32 handle, double v);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_GetResolution")]
		static extern double ShapeFile_GetResolution(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_GetCompact")]
		static extern Boolean ShapeFile_GetCompact(Int32 handle);
		[DllImport("GpsLibCE", EntryPoint = "ShapeFile_SetCompact")]
		static extern void ShapeFile_SetCompact(Int32 handle, Boolean v);
		Boolean m_disposed;

		/// <summary>
		/// The ShapeFile class represents a Shape File from the ESRI Shape File Format
		/// specification.
		/// </summary>
		/// <remarks>
		/// The ESRI Shape File format is a commonly used in the GIS toolset domain. For
		/// additional information about the ESRI Shapefile format, see the ESRI shapefile
		/// technical specification.
		/// 
		/// The ShapeFile and Shape classes offers read/write access to ESRI shapefiles.
		/// </remarks>
		public ShapeFile() {
			// Any exception from the first native call, not only a missing library, is reported as
			// a missing DLL, and the original exception is dropped.
			try {
				m_handle = ShapeFile_New();
				Positions.Register();
			} catch(System.Exception) {
				throw new System.Exception("GpsLibCE.dll is missing! " +
					"Visit vendor.example/gpslib for instructions on how to install it.");
			}
			// The error object is bound once to this file's native error handle; every later
			// m_check_err call reads through it.
			m_error = new Error(ShapeFile_GetErrHandle(m_handle));
		} // ShapeFile
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Destructor
		/// </summary>
		~ShapeFile(){
			// Finalizer path: only unmanaged cleanup is done here.
			Dispose(false);
		}

		/// <summary>
		/// Places the cursor at the specified location in an open shape file.
		/// </summary>
		/// <param name="Offset">Number of shapes from the beginning of the Shape File. Zero (0) indicates read position from
		/// first shape.</param>
		public void Seek(System.Int32 Offset) {
			m_check_disposed();
			ShapeFile_Seek(m_handle, Offset);
			m_check_err();
		} // Seek
		//-----------------------------------------------------------------------------
		/// <summary>
		/// The Shape method writes a shape to the ShapeFile.
		/// </summary>
		/// <param name="objShape">Shape to write to the ShapeFile.</param>
		/// <remarks>If the first argument is Null, NULLSHAPE is written to the file. If the first argument is a empty Shape it will be an
		/// alias for  NULLSHAPE.</remarks>
		public void Write(Shape objShape) {
			m_check_disposed();
			ShapeFile_Write(m_handle,
				objShape != null ? objShape.Handle : 0);
			m_check_err();
		} // Write
		//-----------------------------------------------------------------------------
		/// <summary>
		/// The ShapeFileRead function retrieves next shape from the ShapeFile.
		/// </summary>
		/// <returns>Next shape in the ShapeFile.</returns>
		/// <remarks>If no more data, Nothing is returned.</remarks>
		public Shape Read() {
			m_check_disposed();
			Int32 rv = ShapeFile_Read(m_handle);
			// The error is checked before the handle is wrapped, so a failed read throws instead
			// of returning a Shape or null.
			m_check_err();
			// A zero handle means there are no more shapes, and it is returned as null.
			return rv != 0 ? new Shape(rv) : null;
		} // Read
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Closes a shape file.
		/// </summary>
		/// <remarks>You should call the Close method after you have finished reading from and writing to your files.
		/// </remarks>
		public void Close() {
			m_check_disposed();
			ShapeFile_Close(m_handle);
			m_check_err();
		} // Close
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Opens or creates a shape file for input or output.
		/// </summary>
		/// <param name="FileName">
		/// A String expression containing, optionally, the full path to the file, the name of the file to create or
		/// open.
		/// </param>
		/// <param name="FileMode">One of the FileMode constants specifying whether the file is to be read or written.</param>
		/// <remarks>Before you can perform I/O operations on a shape file, you must open the file stream by using the Open
		/// method.
		/// </remarks>
		public void Open(System.String FileName,FileMode FileMode) {
			m_check_disposed();
			// The enum is passed as its integer value, so FileMode numbers must match the native
			// constants.
			ShapeFile_Open(m_handle, FileName, (Int32)FileMode);
			m_check_err();
		} // Open
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Gets the bounding box for the ShapeFile.
		/// </summary>
		/// <param name="Xmin">Minimum X in bounding box. Same units as the positions.</param>
		/// <param name="Xmax">Maximum X in bounding box. Same units as the positions.</param>
		/// <param name="Ymin">Minimum Y in bounding box. Same units as the positions.</param>
		/// <param name="Ymax">Maximum Y in bounding box. Same units as the positions.</param>
		/// <param name="Zmin">Minimum Z in bounding box. Same units as the positions.</param>
		/// <param name="Zmax">Maximum Z in bounding box. Same units as the positions.</param>
		/// <param name="Mmin">Minimum M in bounding box.</param>
		/// <param name="Mmax">Maximum M in bounding box.</param>
		public void GetBoundingBox(
			out System.Double Xmin, out System.Double Xmax,
			out System.Double Ymin, out System.Double Ymax,
			out System.Double Zmin, out System.Double Zmax,
			out System.Double Mmin, out System.Double Mmax
		) {
			m_check_disposed();
			ShapeFile_GetBoundingBox(m_handle,
				out Xmin, out Xmax, out Ymin, out Ymax,
				out Zmin, out Zmax, out Mmin, out Mmax);
			m_check_err();
		} // GetBoundingBox
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Select shapes by position.
		/// </summary>
		/// <param name="Position1">Lowest position in the 2 Line Rectangle.</param>
		/// <param name="Position2">Highest position in the 2 Line Rectangle.</param>
		public void SelectByBoundingBox(
			GpsToolsNET.Position Position1,
			GpsToolsNET.Position Position2
		) {
			m_check_disposed();
			ShapeFile_SelectByBoundingBox(m_handle,
				Position1 != null ? Position1.Handle : 0,
				Position2 != null ? Position2.Handle : 0
			);
			m_check_err();
		} // SelectByBoundingBox
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Select shapes by position.
		/// </summary>
		/// <param name="Xmin">Minimum X in bounding box. Same units as the positions.</param>
		/// <param name="Xmax">Maximum X in bounding box. Same units as the positions.</param>
		/// <param name="Ymin">Minimum Y in bounding box. Same units as the positions.</param>
		/// <param name="Ymax">Maximum Y in bounding box. Same units as the positions.</param>
		public void SelectByBoundingBox(
			System.Double Xmin, System.Double Xmax,
			System.Double Ymin, System.Double Ymax
		) {
			m_check_disposed();
			ShapeFile_SelectByBoundingBox(m_handle, Xmin, Xmax, Ymin, Ymax);
			m_check_err();
		} // SelectByBoundingBox
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Handle to shapefile.
		/// </summary>
		public System.Int32 Handle {
			get {
				// Throws after disposal instead of returning the zeroed handle.
				m_check_disposed();
				return m_handle;
			} // Get
		} // Handle
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Shape type for the shapefile.
		/// </summary>
		public ShapeFileType ShapeFileType {
			get {
				m_check_disposed();
				Int32 rv = ShapeFile_GetShapeFileType(m_handle);
				m_check_err();
				// The cast does not validate; an unlisted native code becomes an unnamed enum
				// value.
				return (ShapeFileType)rv;
			} // Get
			set {
				m_check_disposed();
				ShapeFile_SetShapeFileType(m_handle, (Int32)value);
				m_check_err();
			} // Set
		} // ShapeFileType
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Read-only state of the shapefile.
		/// </summary>
		public System.Boolean ReadOnly {
			get {
				m_check_disposed();
				System.Boolean rv = ShapeFile_GetReadOnly(m_handle);
				m_check_err();
				return rv;
			} // Get
			set {
				m_check_disposed();
				ShapeFile_SetReadOnly(m_handle, value);
				m_check_err();
			} // Set
		} // ReadOnly
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Gets size of the ShapeFile in bytes.
		/// </summary>
		public System.Int32 Size {
			get {
				m_check_disposed();
				Int32 rv = ShapeFile_GetSize(m_handle);
				m_check_err();
				return rv;
			} // Get
		} // Size
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Gets available shape count in the ShapeFile.
		/// </summary>
		public System.Int32 ShapeCount {
			get {
				m_check_disposed();
				Int32 rv = ShapeFile_GetShapeCount(m_handle);
				m_check_err();
				return rv;
			} // Get
		} // ShapeCount
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Default Position for vertices in new ShapeFile objects.
		/// </summary>
		public GpsToolsNET.Position DatumGridTemplate {
			get {
				m_check_disposed();
				Int32 rv = ShapeFile_GetDatumGridTemplate(m_handle);
				m_check_err();
				// Each get wraps the current native handle in a new Position, and a zero handle
				// gives null.
				return rv != 0 ? new GpsToolsNET.Position(rv) : null;
			} // Get
			set {
				m_check_disposed();
				ShapeFile_SetDatumGridTemplate(m_handle,
					value != null ? value.Handle : 0);
				m_check_err();
			} // Set
		} // DatumGridTemplate
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Grid Resolution in Meter for positions created in new ShapeFile objects.
		/// </summary>
		public System.Double Resolution {
			get {
				m_check_disposed();
				System.Double rv = ShapeFile_GetResolution(m_handle);
				m_check_err();
				return rv;
			} // Get
			set {
				m_check_disposed();
				ShapeFile_SetResolution(m_handle, value);
				m_check_err();
			} // Set
		} // Resolution
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Compact/Fixed format of shapefile. True means compact format.
		/// </summary>
		public System.Boolean Compact {
			get {
				m_check_disposed();
				System.Boolean rv = ShapeFile_GetCompact(m_handle);
				m_check_err();
				return rv;
			} // Get
			set {
				m_check_disposed();
				ShapeFile_SetCompact(m_handle, value);
				m_check_err();
			} // Set
		} // Compact
		//-----------------------------------------------------------------------------
		void m_check_err() {
			m_error.m_check_err();
		} // m_check_err
		//-----------------------------------------------------------------------------
		public void Dispose() {
			Dispose(true);
			// Suppressing finalization avoids a finalizer run on an object that is already
			// released.
			GC.SuppressFinalize(this);
		} // Dispose
		//-----------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
		[SuppressMessage("Microsoft.Usage", "CA2213")]
		protected virtual void Dispose(Boolean disposing) {
			// Dispose is idempotent: a second call, or the finalizer after a missed Dispose, skips
			// the native delete, so the handle is never freed twice.
			if (!m_disposed) {
				// Other managed objects are only touched on the explicit Dispose path, because the
				// finalizer may run after they have already been collected.
				if (disposing) {
					m_error = null; // Managed code
				}
				// The native object is deleted on both the Dispose and finalizer paths, so it is
				// released even when Dispose is never called.
				ShapeFile_Delete(m_handle); // Unmanaged code
				// The handle is zeroed after the delete, so no later code can pass a freed handle
				// to the native library.
				m_handle = 0;
			}
			m_disposed = true;
		} // Dispose
		//-----------------------------------------------------------------------------
		void m_check_disposed() {
			// Every public member calls this first, so a disposed object throws before any native
			// call sees handle 0.
			if (m_disposed)
				throw new ObjectDisposedException("ShapeFile");
		} // m_check_disposed
	} // ShapeFile

	/// <summary>
	/// Values are the numeric shape type codes sent to and read from the native library, so they
	/// must not be renumbered.
	/// </summary>
	public enum ShapeFileType {
		SHAPE_NULL_SHAPE = 0,
		SHAPE_TYPE_POINT = 1,
		SHAPE_TYPE_POLYLINE = 3,
		SHAPE_TYPE_POLYGONE = 5,
		/// <summary>
		/// POLYGONE and POLYGON share the value 5, so casting 5 back gives one value, and ToString
		/// may show either name.
		/// </summary>
		SHAPE_TYPE_POLYGON = 5,
		SHAPE_TYPE_MULTIPOINT = 8,
		SHAPE_TYPE_POINT_Z = 11,
		SHAPE_TYPE_POLYLINE_Z = 13,
		SHAPE_TYPE_POLYGONE_Z = 15,
		SHAPE_TYPE_MULTIPOINT_Z = 18,
		SHAPE_TYPE_POINT_M = 21,
		SHAPE_TYPE_POLYLINE_M = 23,
		SHAPE_TYPE_POLYGONE_M = 25,
		SHAPE_TYPE_MULTIPOINT_M = 28,
		SHAPE_TYPE_MULTI_MATCH = 31
	} // ShapeFileType

	/// <summary>
	/// Specifies constants defining file access read/write options.
	/// </summary>
	public enum FileMode {
		/// <summary>
		/// Sent to the native Open as plain integers.
		/// </summary>
		FILE_READ = 1,
		FILE_WRITE = 2,
		FILE_APPEND = 3
	} // FileMode
} // GpsShapeNET
