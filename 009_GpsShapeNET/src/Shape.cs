using System;
using System.Runtime.InteropServices;

namespace GpsShapeNET {
	/// <summary>
	/// Wraps the native error slot of one shape. After each native call the wrapper reads this
	/// slot, and a nonzero error number is turned into an exception.
	/// </summary>
	class Error {
		[DllImport("GpsLibCE")]
		static extern Int16 Error_ErrNum(int handle);
		[DllImport("GpsLibCE")]
		static extern Int16 Error_ErrDesc(int handle, ref System.IntPtr msg);

		[DllImport("oleaut32.dll")]
		static extern int SysFreeString(System.IntPtr bstr);

		/// <summary>
		/// Error handle taken from Shape_GetErrHandle for the owning shape. It stays fixed for the
		/// life of this object.
		/// </summary>
		int m_error_handle = 0;

		internal Error(int handle) {
			m_error_handle = handle;
		}

		/// <summary>
		/// Error number 0 means the last native call succeeded, and nothing else is read. Otherwise
		/// the description is fetched and joined to the number, so error 12 with text "x" becomes
		/// the message "[12] x".
		/// </summary>
		internal void m_check_err() {
			short nErrNum = Error_ErrNum(m_error_handle);
			if (nErrNum != 0) {
				// pMsg starts as a null pointer and Error_ErrDesc fills it by ref with a BSTR. The
				// return value of Error_ErrDesc is ignored, so the error number read above is the
				// one that gets reported.
				System.IntPtr pMsg = new System.IntPtr(0);
				Error_ErrDesc(m_error_handle, ref pMsg);
				string msg = Tools.BstrToString(pMsg);
				// This is thrown as a plain System.Exception, so callers cannot catch native
				// errors by a narrower type. The error number survives only inside the message
				// text.
				throw new System.Exception("[" + nErrNum.ToString() + "] " + msg);
			}
		}
	}

	/// <summary>
	/// This object specifies a shape area of a certain shape. The object contains one or
	/// more parts. A part has one or more nodes. A node can either be stored as a 64-floatingpoint
	/// number, e.g. -109.543211, or as a 32-integer, e.g. +12345678 where the middle point
	/// seperates (assumes 262.1 format). A node can have up to four dimensions, X, Y, 
	/// Z and M
	/// </summary>
	public class Shape {
		#region DLL FUNCTIONS

		[DllImport("GpsLibCE")]
		internal static extern int Shape_New();

		[DllImport("GpsLibCE")]
		internal static extern void Shape_Delete(int handle);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetErrHandle(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_InvertPart(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_UnlockObject(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_LockObject(int handle);

		[DllImport("GpsLibCE")]
		static extern bool Shape_IsIntersecting(int handle, int shape);

		[DllImport("GpsLibCE")]
		static extern bool Shape_IsInside(int handle, ref double x, ref double y);

		[DllImport("GpsLibCE")]
		static extern bool Shape_IsInside2(int handle, int pos);

		[DllImport("GpsLibCE")]
		static extern void Shape_FindClosestNode(int handle, ref double x, ref double y, ref double ret);

		[DllImport("GpsLibCE")]
		static extern void Shape_FindClosestNode2(int handle, int pos, ref double ret);

		[DllImport("GpsLibCE")]
		static extern void Shape_FindClosestVector(int handle, ref double x, ref double y, ref double ret);

		[DllImport("GpsLibCE")]
		static extern void Shape_FindClosestVector2(int handle, int pos, ref double ret);

		[DllImport("GpsLibCE")]
		static extern void Shape_DeletePart(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_NewPart(int handle, int index);

		[DllImport("GpsLibCE")]
		static extern void Shape_DeleteNode(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetNode(int handle, ref double x, ref double y, ref double z, ref double m);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetNode2(int handle, int pos);

		[DllImport("GpsLibCE")]
		static extern void Shape_NewNode(int handle, int index);

		[DllImport("GpsLibCE")]
		static extern void Shape_PartArea(int handle, ref double ret);

		[DllImport("GpsLibCE")]
		static extern void Shape_Area(int handle, ref double ret);

		[DllImport("GpsLibCE")]
		static extern void Shape_Distance(int handle, int start_node, int stop_node, ref double ret);

		[DllImport("GpsLibCE")]
		static extern void Shape_ConvertDatumGrid(int handle, int pos);

		[DllImport("GpsLibCE")]
		static extern void Shape_ClearPart(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_ClearShape(int handle);

		[DllImport("GpsLibCE")]
		static extern int Shape_Copy(int handle);

		[DllImport("GpsLibCE")]
		static extern int Shape_Copy2(int handle, int start_node, int stop_node);

		[DllImport("GpsLibCE")]
		static extern void Shape_GetBoundingBox(int handle, out double Xmin, out double Xmax, out double Ymin, out double Ymax, out double Zmin, out double Zmax, out double Mmin, out double Mmax);

		[DllImport("GpsLibCE")]
		static extern bool Shape_GetPixelShape(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetPixelShape(int handle, bool v);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetDatumGridTemplate(int handle, int pos);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetDatumGridTemplate(int handle);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetPartCount(int handle);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetNodeCount(int handle);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetTotalNodeCount(int handle);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetModifiedCount(int handle);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetPartIndex(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetPartIndex(int handle, int v);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetNodeIndex(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetNodeIndex(int handle, int v);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetShapeID(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetShapeID(int handle, int v);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetNodeID(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_GetX(int handle, ref double v);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetX(int handle, ref double v);

		[DllImport("GpsLibCE")]
		static extern void Shape_GetY(int handle, ref double v);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetY(int handle, ref double v);

		[DllImport("GpsLibCE")]
		static extern void Shape_GetZ(int handle, ref double v);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetZ(int handle, ref double v);

		[DllImport("GpsLibCE")]
		static extern void Shape_GetM(int handle, ref double v);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetM(int handle, ref double v);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetPosition(int handle, int pos);

		[DllImport("GpsLibCE")]
		static extern int Shape_GetPosition(int handle);

		[DllImport("GpsLibCE")]
		static extern bool Shape_IsCleanPolygon(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_GetNode(int handle, out double X, out double Y, out double Z, out double M);

		#region Lists

		[DllImport("GpsLibCE")]
		static extern bool Shape_GetFixedSize(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetFixedSize(int handle, bool v);

		[DllImport("GpsLibCE")]
		static extern void Shape_FixedPartCount(int handle, int PartCount);

		[DllImport("GpsLibCE")]
		static extern void Shape_FixedNodeCount(int handle, int PartIndex, int NodeCount);

		[DllImport("GpsLibCE")]
		static extern bool Shape_GetCompactSize(int handle);

		[DllImport("GpsLibCE")]
		static extern void Shape_SetCompactSize(int handle, bool v);
		#endregion

		#endregion

		/// <summary>
		/// Native shape owned by this object. It is set to 0 once disposed. It is internal so other
		/// wrappers in the assembly can pass it to native calls.
		/// </summary>
		internal int m_handle;
		private bool m_disposed = false;
		/// <summary>
		/// This is never null before Dispose(true) and is null after it.
		/// </summary>
		Error m_error;

		public Shape() {
			// Any failure of the first native call, such as the library failing to load, is
			// replaced by an exception with a fixed message. The type and detail of the first
			// exception are lost.
			try {
				m_handle = Shape_New();
				Positions.Register();
			} catch (System.Exception) {
                throw new System.Exception("GpsLibCE.dll is missing! Visit privitix.com/gpstools for instructions on how to install it.");
			}
            // The error handle can only be requested once the shape handle exists, so this call
            // must follow Shape_New.
            m_error = new Error(Shape_GetErrHandle(m_handle));
		}

		/// <summary>
		/// Wraps an existing native handle and takes ownership of it: Dispose and the finalizer
		/// both delete it. Wrapping the same handle in two Shape objects would delete the native
		/// shape twice. A handle of 0 is not rejected here.
		/// </summary>
		public Shape(int handle) {
			m_handle = handle;
            m_error = new Error(Shape_GetErrHandle(m_handle));
		}

		/// <summary>
		/// Frees the native shape when Dispose was never called.
		/// </summary>
		~Shape() {
			Dispose(false);
		}

		/// <summary>
		/// Invert the order of shape nodes. This is useful if you for example have a
		/// polygon with nodes marked counter clockwise and want to change the order to
		/// clockwise
		/// </summary>
		public void InvertPart() {
			// Every member follows this order: check for disposal before any native call, because
			// the handle is 0 after Dispose; then check the native error after the call, so a
			// failure throws instead of returning a result.
			m_check_disposed();
			Shape_InvertPart(m_handle);
			m_check_err();
		}

		/// <summary>
		/// Given a shape, the shape marked as this will not be modified if a third shape
		/// is modified. For example a shape can be marked as a template datum grid and
		/// will therefore never be modified
		/// </summary>
		public void LockObject() {
			m_check_disposed();
			Shape_LockObject(m_handle);
			m_check_err();
		}

		/// <summary>
		/// Given a shape, the shape marked as this can be modified. For example a shape can
		/// be marked as a template datum grid and will therefore never be modified
		/// </summary>
		public void UnlockObject() {
			m_check_disposed();
			Shape_UnlockObject(m_handle);
			m_check_err();
		}

		/// <summary>
		/// Determines whether the shape object(this) is intersecting any other shape
		/// </summary>
		/// <param name="objShape">The object shape</param>
		public bool IsIntersecting(Shape objShape) {
			m_check_disposed();
			bool retb = Shape_IsIntersecting(m_handle,
				(object)objShape == null ? 0 : objShape.m_handle);
			m_check_err();
			return retb;
		}

		/// <summary>
		/// Determines whether the shape object is inside the given datum grid position
		/// </summary>
		/// <param name="X">The long angle, e.g. 10.103 dec. degre</param>
		/// <param name="Y">The lat angle, e.g. 40.682 dec. degree</param>
		public bool IsInside(double X, double Y) {
			m_check_disposed();
			// X and Y are this method's own copies. Passing them by ref gives the native side
			// their addresses, so anything it writes never reaches the caller.
			bool retb = Shape_IsInside(m_handle, ref X, ref Y);
			m_check_err();
			return retb;
		}

		/// <summary>
		/// Determines whether the shape object is inside the given datum grid position
		/// </summary>
		/// <param name="objPosition">The datum grid position</param>
		public bool IsInside(GpsToolsNET.Position objPosition) {
			m_check_disposed();
			// A null position is passed as handle 0. The same convention applies to every Position
			// argument below.
			bool retb = Shape_IsInside2(m_handle, (object)objPosition == null ? 0 : objPosition.Handle);
			m_check_err();
			return retb;
		}

		/// <summary>
		/// Finds the shape node closest to the given datum grid position
		/// </summary>
		/// <param name="X">The long angle</param>
		/// <param name="Y">The lat angle</param>
		/// <returns>The distance</returns>
		public double FindClosestNode(double X, double Y) {
			m_check_disposed();
			// ret starts at 0 and is returned unchanged if the native call does not write to it.
			double ret = 0;
			Shape_FindClosestNode(m_handle, ref X, ref Y, ref ret);
			m_check_err();
			return ret;
		}

		/// <summary>
		/// Finds the shape node closest to the given datum grid position
		/// </summary>
		/// <param name="objPosition">The datum grid position</param>
		/// <returns>The distance</returns>
		public double FindClosestNode(GpsToolsNET.Position objPosition) {
			m_check_disposed();
			double ret = 0;
			Shape_FindClosestNode2(m_handle, (object)objPosition == null ? 0 : objPosition.Handle, ref ret);
			m_check_err();
			return ret;
		}

		/// <summary>
		/// Finds the shape vector closest to the given datum grid position
		/// </summary>
		/// <param name="X">The long angle</param>
		/// <param name="Y">The lat angle</param>
		/// <returns></returns>
		public double FindClosestVector(double X, double Y) {
			m_check_disposed();
			double ret = 0;
			Shape_FindClosestVector(m_handle, ref X, ref Y, ref ret);
			m_check_err();
			return ret;
		}

		/// <summary>
		/// Finds the shape vector closest to the given datum grid position
		/// </summary>
		/// <param name="objPosition">The datum grid position</param>
		/// <returns></returns>
		public double FindClosestVector(GpsToolsNET.Position objPosition) {
			m_check_disposed();
			double ret = 0;
			Shape_FindClosestVector2(m_handle, (object)objPosition == null ? 0 : objPosition.Handle, ref ret);
			m_check_err();
			return ret;
		}

		/// <summary>
		/// Deletes the current part. Example: given a shape with 3 parts (0, 1, 2). If we
		/// point to part 1 and call DeletePart then the resulting shape will contain part
		/// 0 and 2.
		/// </summary>
		public void DeletePart() {
			m_check_disposed();
			// Acts on the part selected through PartIndex, so set that first.
			Shape_DeletePart(m_handle);
			m_check_err();
		}

		/// <summary>
		/// Inserts one part before the part Index
		/// </summary>
		/// <param name="Index">The part index</param>
		public void NewPart(int Index) {
			m_check_disposed();
			Shape_NewPart(m_handle, Index);
			m_check_err();
		}

		/// <summary>
		/// Deletes the current node. A part should at least have two* nodes. Should you try
		/// to delete the second last node, then it will delete itself instead
		/// </summary>
		public void DeleteNode() {
			m_check_disposed();
			// Acts on the node selected through PartIndex and NodeIndex.
			Shape_DeleteNode(m_handle);
			m_check_err();
		}

		/// <summary>
		/// Insert new node position under the selected node. This is useful for both inserting
		/// completely new nodes but also for instance, if a shape has 3 nodes and you want to
		/// insert a node as a mid point. Then you find the closest node, where you want to
		/// include the new node and then use SetNode to position it on the shape. The node
		/// will be inserted after the node which was found closest
		/// </summary>
		/// <param name="X">The long angle</param>
		/// <param name="Y">The lat angle</param>
		/// <param name="Z">The elevation over sea level</param>
		/// <param name="M">The magnetic north</param>
		public void SetNode(double X, double Y, double Z, double M) {
			m_check_disposed();
			// Writes at the current part and node, so select them before calling.
			Shape_SetNode(m_handle, ref X, ref Y, ref Z, ref M);
			m_check_err();
		}

		/// <summary>
		/// Insert new node position under the selected node. This is useful for both inserting
		/// completely new nodes but also for instance, if a shape has 3 nodes and you want to
		/// insert a node as a mid point. Then you find the closest node, where you want to
		/// include the new node and then use SetNode to position it on the shape. The node
		/// will be inserted after the node which was found closest
		/// </summary>
		/// <param name="objPosition">Datum grid position</param>
		public void SetNode(GpsToolsNET.Position objPosition) {
			m_check_disposed();
			Shape_SetNode2(m_handle, (object)objPosition == null ? 0 : objPosition.Handle);
			m_check_err();
		}

		/// <summary>
		/// Inserts a new node before the node Index
		/// </summary>
		/// <param name="Index">The node index</param>
		public void NewNode(int Index) {
			m_check_disposed();
			Shape_NewNode(m_handle, Index);
			m_check_err();
		}

		/// <summary>
		/// Calculates the area of the current part. The value is seen from the earth, so
		/// it is NOT the plain area. To convert to the plain area, times with F
		/// </summary>
		/// <returns>The area</returns>
		public double PartArea() {
			m_check_disposed();
			double ret = 0.0;
			// Covers only the part selected through PartIndex. Area below covers every part.
			Shape_PartArea(m_handle, ref ret);
			m_check_err();
			return ret;
		}

		/// <summary>
		/// Calculates the area of the whole shape. The value is seen from the earth, so
		/// it is NOT the plain area. To convert to the plain area, times with F
		/// </summary>
		/// <returns>The area</returns>
		public double Area() {
			m_check_disposed();
			double ret = 0.0;
			Shape_Area(m_handle, ref ret);
			m_check_err();
			return ret;
		}

		/// <summary>
		/// Calculates the distance between the nodes inside the given part
		/// </summary>
		/// <param name="StartNodeIndex">The start node index (INITIAL FROM ZERO)</param>
		/// <param name="StopNodeIndex">The stop node index (INITIAL FROM ZERO)</param>
		/// <returns>The distance</returns>
		public double Distance(int StartNodeIndex, int StopNodeIndex) {
			m_check_disposed();
			double ret = 0;
			// Both indices refer to nodes of the current part.
			Shape_Distance(m_handle, StartNodeIndex, StopNodeIndex, ref ret);
			m_check_err();
			return ret;
		}

		/// <summary>
		/// Converts the shape to a datum grid shape. This means that the shape is converted
		/// to have datum grid dimensions instead of latlon dimensions
		/// </summary>
		/// <param name="objPosition"></param>
		public void ConvertDatumGrid(GpsToolsNET.Position objPosition) {
			m_check_disposed();
			Shape_ConvertDatumGrid(m_handle,
				(object)objPosition == null ? 0 : objPosition.Handle);
			m_check_err();
		}

		/// <summary>
		/// Deletes all node modifications in the current part
		/// </summary>
		public void ClearPart() {
			m_check_disposed();
			Shape_ClearPart(m_handle);
			m_check_err();
		}

		/// <summary>
		/// Deletes all modifications to the node in this part
		/// </summary>
		public void ClearShape() {
			m_check_disposed();
			Shape_ClearShape(m_handle);
			m_check_err();
		}

		/// <summary>
		/// Copies this shape into a new shape that is returned. NOTE: The node index will
		/// still point at the same position! Therefore initial node index unless the
		/// actual node index was something else.
		/// </summary>
		/// <returns>The newly created shape</returns>
		public Shape Copy() {
			m_check_disposed();
			int handle = Shape_Copy(m_handle);
			m_check_err();
			// A zero handle means no copy was made. Null is returned only when no native error was
			// raised, because errors throw first. A returned copy owns its own handle and must be
			// disposed separately from this shape.
			if (handle == 0)
				return null;
			return new Shape(handle);
		}

		/// <summary>
		/// Copies this shape into a new shape that is returned. NOTE: The node index will
		/// still point at the same position! Therefore initial node index unless the
		/// actual node index was something else.
		/// </summary>
		/// <param name="StartNodeIndex">Start node index (INITIAL FROM ZERO)</param>
		/// <param name="StopNodeIndex">Stop node index (INITIAL FROM ZERO)</param>
		/// <returns>The newly created shape</returns>
		public Shape Copy(int StartNodeIndex, int StopNodeIndex) {
			m_check_disposed();
			// Same rules as Copy(): errors throw before the null check, and the result owns its
			// own handle.
			int handle = Shape_Copy2(m_handle, StartNodeIndex, StopNodeIndex);
			m_check_err();
			if (handle == 0)
				return null;
			return new Shape(handle);
		}

		/// <summary>
		/// Finds the bounding box for the current shape. This returns the first and last
		/// values of all four dimensions
		/// </summary>
		/// <param name="Xmin">X from</param>
		/// <param name="Xmax">X to</param>
		/// <param name="Ymin">Y from</param>
		/// <param name="Ymax">Y to</param>
		/// <param name="Zmin">Z from</param>
		/// <param name="Zmax">Z to</param>
		/// <param name="Mmin">M from</param>
		/// <param name="Mmax">M to</param>
		public void GetBoundingBox(out double Xmin, out double Xmax, out double Ymin,
			out double Ymax, out double Zmin, out double Zmax, out double Mmin,
			out double Mmax) {
			m_check_disposed();
			// All eight values come from one native call. Each one is written through an out
			// parameter.
			Shape_GetBoundingBox(m_handle, out Xmin, out Xmax, out Ymin, out Ymax,
				out Zmin, out Zmax, out Mmin, out Mmax);
			m_check_err();
		}

		/// <summary>
		/// Returns all four dimensions of the current node position at once
		/// </summary>
		/// <param name="X">The X (long) angle</param>
		/// <param name="Y">The Y (lat) angle</param>
		/// <param name="Z">The Z (elevation) value</param>
		/// <param name="M">The M (magnetic) value</param>
		public void GetNode(out double X, out double Y, out double Z, out double M) {
			m_check_disposed();
			// Reads all four values in a single native call. Reading X, Y, Z and M separately
			// makes four calls, each with its own error check.
			Shape_GetNode(m_handle, out X, out Y, out Z, out M);
			m_check_err();
		}

		#region Lists
		/// <summary>
		/// FixedPartCount sets the estimated number of parts that will be created in this shape.
		/// It will then create this number of parts (by calling NewPart for this ammount) and the
		/// results will be listed in the shape list later on with GetShapeList. Setting this
		/// property will provide better performance for the shape list handler because
		/// it will not have to re-allocate arrays multiple times when the shape list is
		/// created.
		/// </summary>
		/// <param name="PartCount">The part count</param>
		public void FixedPartCount(int PartCount) {
			m_check_disposed();
			// Applies to the whole shape. FixedNodeCount below is set per part index.
			Shape_FixedPartCount(m_handle, PartCount);
			m_check_err();
		}

		/// <summary>
		/// FixedNodeCount sets the estimated number of nodes that will be created in this part.
		/// Should the number of nodes exceed the FixedNodeCount then it will start creating
		/// nodes beyond, however these will not be included in the shape list. If this
		/// happens, then it is recommended to unfix the amount with -1. Setting this property
		/// will provide better performance for the shape list handler because it will not
		/// have to re-allocate arrays multiple times when the shape list is created.
		/// </summary>
		/// <param name="PartIndex">The part index</param>
		/// <param name="NodeCount">The node count</param>
		public void FixedNodeCount(int PartIndex, int NodeCount) {
			m_check_disposed();
			Shape_FixedNodeCount(m_handle, PartIndex, NodeCount);
			m_check_err();
		}

		/// <summary>
		/// CompactSize tells whether the node arrays and part arrays be deleted to free
		/// memory after returning the shape list. This can be useful when handling shapes
		/// with large number of nodes or parts which are only used temporarily. The
		/// FixedNodeCount and FixedPartCount will be unfixed upon setting this property.
		/// </summary>
		public bool CompactSize {
			get {
				m_check_disposed();
				bool retb = Shape_GetCompactSize(m_handle);
				m_check_err();
				return retb;
			}
			set {
				m_check_disposed();
				// Per the summary, setting this also unfixes FixedNodeCount and FixedPartCount
				// inside the native library.
				Shape_SetCompactSize(m_handle, value);
				m_check_err();
			}
		}

		/// <summary>
		/// FixedSize sets the estimated number of parts and nodes that will be created in this
		/// shape. Therefore it will create the estimated number calling NewPart and NewNode
		/// and then the shape list be better performed. However after the return the shape
		/// will have the size equal to its current size, the size set is only used during
		/// the return action only. Setting this property will provide better performance
		/// for the shape list handler because it will not have to re-allocate arrays
		/// multiple times when the shape list is created.
		/// </summary>
		public bool FixedSize {
			get {
				m_check_disposed();
				bool retb = Shape_GetFixedSize(m_handle);
				m_check_err();
				return retb;
			}
			set {
				m_check_disposed();
				Shape_SetFixedSize(m_handle, value);
				m_check_err();
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Checks or specifies whether this object is to be treated a pixel shape,
		/// or latlon shape. Pixel shapes are latlon shapes expanded to have
		/// equal unit length. They can be expanded with the Position's Expand parameter
		/// </summary>
		public bool PixelShape {
			get {
				m_check_disposed();
				bool retb = Shape_GetPixelShape(m_handle);
				m_check_err();
				return retb;
			}
			set {
				m_check_disposed();
				Shape_SetPixelShape(m_handle, value);
				m_check_err();
			}
		}

		/// <summary>
		/// Allows adding the datum grid projection transformation to the shape. This stored
		/// looks like a datum grid shape, however it is not believed to be accurate. So
		/// DON'T store shapes as datum grid
		/// </summary>
		public GpsToolsNET.Position DatumGridTemplate {
			get {
				m_check_disposed();
				// Zero means no template is set, and null is returned.
				int handle = Shape_GetDatumGridTemplate(m_handle);
				m_check_err();
				if (handle == 0)
					return null;
				// Each read builds a new Position wrapper around the returned handle. Two reads
				// give two distinct objects, so compare them by Handle, not by reference.
				return new GpsToolsNET.Position(handle);
			}
			set {
				m_check_disposed();
				// Assigning null passes 0 to the native side.
				Shape_SetDatumGridTemplate(m_handle, (object)value == null ? 0 : value.Handle);
				m_check_err();
			}
		}

		/// <summary>
		/// Gets the number of parts in this shape
		/// </summary>
		public int PartCount {
			get {
				m_check_disposed();
				int ret = Shape_GetPartCount(m_handle);
				m_check_err();
				return ret;
			}
		}

		/// <summary>
		/// Gets the number of nodes in the current part
		/// </summary>
		public int NodeCount {
			get {
				m_check_disposed();
				int ret = Shape_GetNodeCount(m_handle);
				m_check_err();
				return ret;
			}
		}

		/// <summary>
		/// Gets the total number of nodes for all parts
		/// </summary>
		public int TotalNodeCount {
			get {
				m_check_disposed();
				int ret = Shape_GetTotalNodeCount(m_handle);
				m_check_err();
				return ret;
			}
		}

		/// <summary>
		/// Finds the total number of modifications for all nodes
		/// </summary>
		public int ModifiedCount {
			get {
				m_check_disposed();
				int ret = Shape_GetModifiedCount(m_handle);
				m_check_err();
				return ret;
			}
		}

		/// <summary>
		/// Specifies and checks the current part index
		/// </summary>
		public int PartIndex {
			get {
				m_check_disposed();
				int ret = Shape_GetPartIndex(m_handle);
				m_check_err();
				return ret;
			}
			set {
				m_check_disposed();
				// Changing this selects the part that NodeCount, NodeIndex, the node properties
				// and the part-level methods act on.
				Shape_SetPartIndex(m_handle, value);
				m_check_err();
			}
		}

		/// <summary>
		/// Specifies and checks the current node index
		/// </summary>
		public int NodeIndex {
			get {
				m_check_disposed();
				int ret = Shape_GetNodeIndex(m_handle);
				m_check_err();
				return ret;
			}
			set {
				m_check_disposed();
				// The index applies within the current part. Reselect it after changing PartIndex.
				Shape_SetNodeIndex(m_handle, value);
				m_check_err();
			}
		}

		/// <summary>
		/// Checks or specifies a specific shape identifier. This is useful if the user wants
		/// to name shapes using digits instead of a name in a string variable
		/// </summary>
		public int ShapeID {
			get {
				m_check_disposed();
				int ret = Shape_GetShapeID(m_handle);
				m_check_err();
				return ret;
			}
			set {
				m_check_disposed();
				Shape_SetShapeID(m_handle, value);
				m_check_err();
			}
		}

		/// <summary>
		/// Checks the node identifier. This is useful if nodes in the shape should be named
		/// for easier lookup at a later instance
		/// </summary>
		public int NodeID {
			get {
				m_check_disposed();
				int ret = Shape_GetNodeID(m_handle);
				m_check_err();
				return ret;
			}
		}

		/// <summary>
		/// Checks or modified the current node's long angle
		/// </summary>
		public double X {
			get {
				m_check_disposed();
				double v = 0;
				Shape_GetX(m_handle, ref v);
				m_check_err();
				return v;
			}
			set {
				m_check_disposed();
				// value is the setter's own copy. The native side receives its address, so the
				// caller's variable is never altered.
				Shape_SetX(m_handle, ref value);
				m_check_err();
			}
		}

		/// <summary>
		/// Checks or modified the current node's lat angle
		/// </summary>
		public double Y {
			get {
				m_check_disposed();
				double v = 0;
				Shape_GetY(m_handle, ref v);
				m_check_err();
				return v;
			}
			set {
				m_check_disposed();
				Shape_SetY(m_handle, ref value);
				m_check_err();
			}
		}

		/// <summary>
		/// Checks or modifies the current node's elevation
		/// </summary>
		public double Z {
			get {
				m_check_disposed();
				double v = 0;
				Shape_GetZ(m_handle, ref v);
				m_check_err();
				return v;
			}
			set {
				m_check_disposed();
				Shape_SetZ(m_handle, ref value);
				m_check_err();
			}
		}

		/// <summary>
		/// Checks or modified the current node's magnetic value
		/// </summary>
		public double M {
			get {
				m_check_disposed();
				double v = 0;
				Shape_GetM(m_handle, ref v);
				m_check_err();
				return v;
			}
			set {
				m_check_disposed();
				Shape_SetM(m_handle, ref value);
				m_check_err();
			}
		}

		/// <summary>
		/// Checks or specifies the position of the shape that can be read by NMEA or GRD
		/// </summary>
		public GpsToolsNET.Position Position {
			get {
				m_check_disposed();
				int handle = Shape_GetPosition(m_handle);
				m_check_err();
				// Zero means no position is set. Otherwise every read returns a new wrapper, as
				// with DatumGridTemplate.
				if (handle == 0)
					return null;
				return new GpsToolsNET.Position(handle);
			}
			set {
				m_check_disposed();
				// Assigning null passes 0 to the native side.
				Shape_SetPosition(m_handle, (object)value == null ? 0 : value.Handle);
				m_check_err();
			}
		}

		/// <summary>
		/// This checks whether the current shape is a clean polygon. This means that the
		/// shape has polygon attributes, such as more than two nodes and closeness between
		/// the start and end node. The same applies if the shape is a pixel shape. Also
		/// this checks the direction of the nodes to set for instance graphic fills
		/// </summary>
		public bool IsCleanPolygon {
			get {
				m_check_disposed();
				bool retb = Shape_IsCleanPolygon(m_handle);
				m_check_err();
				return retb;
			}
		}

		/// <summary>
		/// Returns the handle which is used by the interface
		/// </summary>
		public int Handle {
			// No error check is needed because no native call is made. After Dispose this throws
			// instead of returning 0.
			get {
				m_check_disposed();
				return m_handle;
			}
		}
		#endregion

		/// <summary>
		/// Delegates to this shape's Error object. That object is null after Dispose(true), but
		/// m_check_disposed runs first in every caller.
		/// </summary>
		void m_check_err() {
			m_error.m_check_err();
		}

		public void Dispose() {
			// Frees the native shape now rather than waiting for the finalizer.
			Dispose(true);
			// The native shape is already gone, so finalization is suppressed.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// disposing is true when called from Dispose and false when called from the finalizer. On
		/// the finalizer path only the native delete runs, and the managed m_error field is left
		/// alone. The m_disposed guard makes Shape_Delete run at most once.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (!m_disposed) {
				if (disposing) {
                    m_error = null;
                }
                Shape_Delete(m_handle);
                // The handle is zeroed so the stale value is not passed to the native library
                // again.
                m_handle = 0;
            }
			// Once this is set, every later member throws ObjectDisposedException.
			m_disposed = true;
		}

		/// <summary>
		/// Called first in every member that touches m_handle.
		/// </summary>
		private void m_check_disposed() {
			if (m_disposed)
				throw new System.ObjectDisposedException("Shape");
		}
	}
}
