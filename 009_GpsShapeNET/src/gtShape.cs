/*
 * Represents a shape made of parts, each part a list of nodes with X, Y, Z and M values, and
 * answers geometric queries on it: point-in-shape tests, a check that the parts form a valid
 * polygon with holes, distances, and segment intersection. Nodes are reached through a cursor made
 * of a current part index and a current node index. Selecting a node loads its coordinates into
 * the m_dNode fields, which the getters and geometric routines read, so most algorithms save the
 * cursor, walk the parts and then put the cursor back. Storage is either a fixed raw buffer or,
 * for expandable shapes, a linked list of per-part gtDBManager tables that m_init_db creates the
 * first time they are needed. Most public members take the object lock and clear any pending error
 * first, and changes such as a new shape ID, pixel flag or template increase m_modified_count,
 * which makes the cached polygon check stale.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace GpsShapeNET
{
    internal partial class gtShape : gtObject
    {
        #region Class MemberVariables

        /// <summary>
        /// Identifier set through SetShapeID; only a change to a different value counts as a
        /// modification.
        /// </summary>
        private int m_iShapeID;
        /// <summary>
        /// True when nodes live in the raw buffer m_pFixedDB and the part count is fixed; false for
        /// the expandable gtDBManager storage that m_init_db builds on demand.
        /// </summary>
        private bool m_bFixedShape;
        private unsafe byte* m_pFixedDB;
        /// <summary>
        /// Points at the info record of the selected part in the fixed buffer. GetNodeCount reads
        /// the record's first int as the part's node count, and only does so while m_bIsPartOK is
        /// set.
        /// </summary>
        private unsafe gtPartInfo* m_pCurrentPart;
        private int m_iFixedPartCount;
        private int m_iFixedNodeCount;

        // variable depending if shape is fixed or expandable
        private bool m_bDBInitiated;
        /// <summary>
        /// In expandable mode, the record table of the current part; GetNodeCount returns its
        /// record count.
        /// </summary>
        private gtDBManager m_pPartDBManager;

        // these variables regard the current node
        private double m_dNodeCoordX;
        private double m_dNodeCoordY;
        private double m_dNodeCoordZ;
        private double m_dNodeCoordM;
        private int m_iCurrentNodeIndex;
        private int m_iCurrentPartIndex;

        // bounding rectangle values
        private double m_dMinX;
        private double m_dMaxX;
        private double m_dMinY;
        private double m_dMaxY;
        private double m_dMinZ;
        private double m_dMaxZ;
        private double m_dMinM;
        private double m_dMaxM;

        // shape modification awareness
        private bool m_bNodeDirty;
        /// <summary>
        /// Expandable mode keeps one gtDBManager per part in this list; m_init_db inserts the first
        /// one, so a shape starts with one empty part.
        /// </summary>
        private gtLinkedList m_pPartList;
        /// <summary>
        /// Datum or grid template for the stored coordinates, held by reference count. A nonzero
        /// grid makes point queries use easting and northing; otherwise they use longitude and
        /// latitude in decimal degrees.
        /// </summary>
        private gtPosition m_pTemplatePosition;
        private gtPosition m_pNodePosition;
        private int m_iNodeID;
        private int m_iNodeIDCounter;
        /// <summary>
        /// m_need_recalc_bounding treats a value of 1 here as the single-node case.
        /// </summary>
        private int m_iTotalNodeCount;
        private bool m_bShapeIsEmpty;
        private bool m_bShapeIsPixel;
        private bool m_bNewNode;
        private bool m_bIsPartOK;
        private int m_iNodeCount;

        private int m_part_size;
        private int m_shape_size;
        /// <summary>
        /// m_make_dirty increases this on each change. It starts at 1 so that caches whose counters
        /// start at 0 are stale until they are first computed.
        /// </summary>
        private int m_modified_count;

        /// <summary>
        /// Cached result of IsCleanPolygon, valid only while m_is_polygon_modified_count equals
        /// m_modified_count.
        /// </summary>
        private bool m_is_polygon;
        private int m_is_polygon_modified_count;

        private double m_area;
        private int m_area_modified_count;

        private double m_distance;
        private int m_distance_modified_count;

        private double m_x;

        #endregion

        #region Public Methods
        /// <summary>
        /// Takes the object lock so a caller can keep the cursor and node values consistent across
        /// several calls; each call must be paired with UnlockObject.
        /// </summary>
        public void LockObject()
        {
            this.EnterLock();
        }

        public void UnlockObject()
        {
            this.ExitLock();
        }

        /// <summary>
        /// Reports the storage mode without taking the lock or creating storage.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFixedSize()
        {
            return this.m_bFixedShape;
        }

        /// <summary>
        /// Tests whether the parts form a valid polygon: each part closed with at least four nodes,
        /// no part crossing itself or another part, and each ring's direction matching how deeply
        /// it is nested. The result is cached against m_modified_count, and the cursor is restored
        /// before returning.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCleanPolygon()
        {

            this.EnterLock();
            if (this.m_err_num != 0)
            {
                m_clear_err0();
            }

            // Expandable storage is created the first time it is needed, so that part and node
            // counts exist.
            if ((this.m_bFixedShape == false) && (this.m_bDBInitiated == false))
            {
                m_init_db();
            }

            bool result;
            // Cache hit: nothing has changed since the last evaluation, so the stored answer is
            // returned at once.
            if (this.m_is_polygon_modified_count == this.m_modified_count)
            {
                result = this.m_is_polygon;
                this.ExitLock();

                return result;
            }

            this.m_is_polygon = true;
            // Save the cursor; the checks below move it across all parts and nodes.
            int nodeIndex = this.GetNodeIndex();
            int partIndex = this.GetPartIndex();
            int partCount = this.GetPartCount();
            int i = 0;
            while (this.m_is_polygon && i < partCount)
            {
                this.SetPartIndex(i);
                // Four nodes is the fewest a closed ring can have, because the first node is
                // repeated as the last one: a triangle is three distinct corners plus the closing
                // copy.
                if (!this.m_is_part_closed() || this.GetNodeCount() < 4)
                {
                    this.m_is_polygon = false;
                    break;
                }

                int j = 0;
                // Every ordered pair of parts is tested, including a part against itself (i equal
                // to j), which catches a ring that crosses itself.
                while (this.m_is_polygon && j < partCount)
                {
                    this.m_is_polygon = this.m_are_parts_intersecting(this, this, i, j) == false;
                    ++j;
                }

                ++i;
            }

            if (this.m_is_polygon)
            {
                int k = 0;
                if (this.m_is_polygon)
                {
                    while (k < partCount)
                    {
                        // Counts how many other parts contain this part's first node. The parity
                        // of that count gives the nesting depth: an odd count means the part is a
                        // hole.
                        int insideCount = 0;
                        int other = 0;
                        if (this.m_is_polygon)
                        {
                            while (other < partCount)
                            {
                                if (k != other)
                                {
                                    this.SetPartIndex(k);
                                    this.SetNodeIndex(0);
                                    double firstX = this.GetX();
                                    double firstY = this.GetY();
                                    this.SetPartIndex(other);
                                    // m_is_inside_part tests against the currently selected part,
                                    // which is why the candidate container is selected before the
                                    // call.
                                    if (this.m_is_inside_part(firstX, firstY))
                                        ++insideCount;
                                }

                                ++other;
                                if (!this.m_is_polygon)
                                    break;
                            }
                        }

                        this.SetPartIndex(k);
                        // Sign rule: with an odd count (a hole), the signed area from m_part_area
                        // must be negative; with an even count (an outer ring), it must be zero or
                        // positive. Example: if part 1 lies inside part 0, part 1 has count 1 and
                        // needs a negative area, while part 0 has count 0 and needs a non-negative
                        // area.
                        bool positiveArea = this.m_part_area() >= 0.0;
                        if (insideCount % 2 == 1)
                        {
                            if (positiveArea)
                                this.m_is_polygon = false;
                        }
                        else if (!positiveArea)
                        {
                            this.m_is_polygon = false;
                        }

                        ++k;
                        if (!this.m_is_polygon)
                            break;
                    }
                }
            }

            // Restore the cursor and store the counter, so the next call can return the cached
            // answer.
            this.SetPartIndex(partIndex);
            this.SetNodeIndex(nodeIndex);
            this.m_is_polygon_modified_count = this.m_modified_count;
            result = this.m_is_polygon;
            this.ExitLock();

            return result;
        }

        /// <summary>
        /// Point-in-shape test for a position: the position is converted to the shape's datum or
        /// grid, then passed to the coordinate overload.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsInside(gtPosition pos)
        {

            this.EnterLock();
            if (this.m_err_num != 0)
                this.m_clear_err0();

            // The converted position carries its own reference, which is released on every path
            // below. On a conversion error the method returns false.
            gtPosition position = this.m_make_same_datum_or_grid(pos);
            if (this.m_err_num != 0)
            {
                if ((position != null) && (position.ReleaseObject() == 0))
                {
                    position.__dtor();
                }

                this.ExitLock();
                return false;
            }

            bool inside;
            // Grid templates use easting and northing, others use longitude and latitude in
            // decimal degrees, so the matching pair is passed.
            if (this.m_pTemplatePosition.GetGrid() != 0)
                inside = this.IsInside(position.GetEasting(), position.GetNorthing());
            else
                inside = this.IsInside(position.GetLongitudeDecDeg(), position.GetLatitudeDecDeg());

            // When ReleaseObject reports no remaining references, the object is destroyed with
            // __dtor.
            if ((position != null) && (position.ReleaseObject() == 0))
                position.__dtor();

            this.ExitLock();
            return inside;            
        }

        /// <summary>
        /// Even-odd point-in-polygon test over all parts: each part that contains the point flips
        /// the result. Example: with an outer square and a hole ring inside it, a point in the hole
        /// is found in both parts, the result flips twice, and the method returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsInside(double x, double y)
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }

            // Quick rejection against the bounding box. The comparisons are strict, so a point
            // exactly on a box edge is reported outside: with X limits 0 and 10, x equal to 0 or
            // 10 returns false.
            if ((x >= this.m_dMaxX) || (x <= this.m_dMinX) || (y >= this.m_dMaxY) || (y <= this.m_dMinY))
            {
                this.ExitLock();
                return false;
            }

            int i;
            bool inside = false, closingNodeAdded;
            double firstY, firstX;
            int nodeCount, partCount, nodeIndex;

            int partIndex = this.GetPartIndex();
            nodeIndex = this.GetNodeIndex();
            partCount = this.GetPartCount();

            closingNodeAdded = false;
            i = 0;
            if (0 < partCount)
            {
                do
                {
                    this.SetPartIndex(i);
                    nodeCount = this.GetNodeCount();
                    if (nodeCount > 0)
                    {
                        // The first node's X and Y are read to see whether the part already ends
                        // where it starts.
                        this.SetNodeIndex(0);
                        firstX = this.GetX();
                        firstY = this.GetY();
                        // A part with three or more nodes whose last node differs from the first
                        // gets a temporary closing node that copies the first X and Y (with Z and
                        // M set to zero), so the containment test sees a closed ring.
                        if (nodeCount >= 3)
                        {
                            this.SetNodeIndex(-1);
                            if ((firstX != this.GetX()) || (firstY != this.GetY()))
                            {
                                this.NewNode(-1);
                                this.SetNode(firstX, firstY, 0.0, 0.0);
                                closingNodeAdded = true;
                            }
                        }
                    }

                    // Tested against the currently selected part, i.
                    if (m_is_inside_part(x, y))
                    {
                        inside = !inside;
                    }

                    // The temporary closing node is removed again, so the node data is back to how
                    // it was before the test.
                    if (closingNodeAdded)
                    {
                        this.SetNodeIndex(-1);
                        this.DeleteNode();
                        closingNodeAdded = false;
                    }

                    ++i;
                }
                while (i < partCount);
            }

            // Restore the cursor that the part loop moved.
            this.SetPartIndex(partIndex);
            this.SetNodeIndex(nodeIndex);
            this.ExitLock();

            return inside;
        }

        /// <summary>
        /// Returns the X of the node under the cursor as last loaded; it does not read the storage.
        /// </summary>
        public double GetX()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }

            double result = this.m_dNodeCoordX;
            this.ExitLock();

            return result;
        }

        public double GetY()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }

            double result = this.m_dNodeCoordY;
            this.ExitLock();

            return result;
        }

        public double GetZ()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }

            double result = this.m_dNodeCoordZ;
            this.ExitLock();

            return result;
        }

        public double GetM()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }

            double result = this.m_dNodeCoordM;
            this.ExitLock();

            return result;
        }

        public int GetShapeID()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }

            if ((this.m_bFixedShape == false) && (this.m_bDBInitiated == false))
            {
                this.m_init_db();
            }

            int result = this.m_iShapeID;
            this.ExitLock();

            return result;
        }


        /// <summary>
        /// Changes the shape ID. Only an actual change counts as a modification, so setting the
        /// same value keeps cached results valid.
        /// </summary>
        public void SetShapeID(int __unnamed000)
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }

            if ((this.m_bFixedShape == false) && (this.m_bDBInitiated == false))
            {
                m_init_db();
            }

            if (this.m_iShapeID == __unnamed000)
            {
                 this.ExitLock();
            }
            else
            {
                this.m_iShapeID = __unnamed000;
                this.m_make_dirty();
                this.ExitLock();
            }
        }

        public int GetNodeIndex()
        {      
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            int result = this.m_iCurrentNodeIndex;
            this.ExitLock();
            
            return result;
        }

        /// <summary>
        /// Moves the node cursor and loads that node's values; unlike most public members, it does
        /// not take the lock itself.
        /// </summary>
        public void SetNodeIndex(int __unnamed000)
        {
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            this.m_set_node_index(__unnamed000);
        }

        public int GetPartIndex()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }

            int result = this.m_iCurrentPartIndex;
            this.ExitLock();
            
            return result;
        }

        /// <summary>
        /// Selects the current part; like SetNodeIndex, it delegates without taking the lock.
        /// </summary>
        public void SetPartIndex(int __unnamed000)
        {
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            this.m_set_part_index(__unnamed000);
        }

        public void SetNode(gtPosition pos)
        {
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            this.SetPosition(pos);
        }

        /// <summary>
        /// Returns all four values of the current node under a single lock, so they belong to the
        /// same node.
        /// </summary>
        public void GetNode(ref double x, ref double y, ref double z, ref double m)
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            x = this.m_dNodeCoordX;
            y = this.m_dNodeCoordY;
            z = this.m_dNodeCoordZ;
            m = this.m_dNodeCoordM;
            this.ExitLock();
        }

        /// <summary>
        /// Converts the position to the shape's datum or grid as IsInside does, then returns the
        /// coordinate overload's result; a conversion error returns 0.0.
        /// </summary>
        public double FindClosestNode(gtPosition pos)
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            gtPosition position = this.m_make_same_datum_or_grid(pos);
            if (this.m_err_num != 0)
            {
                if ((position != null) && (position.ReleaseObject() == 0))
                {
                    position.__dtor();
                }

                this.ExitLock();
                return 0.0;
            }

            double distance;
            if (this.m_pTemplatePosition.GetGrid() != 0)
                distance = this.FindClosestNode(position.GetEasting(), position.GetNorthing());
            else
                distance = this.FindClosestNode(position.GetLongitudeDecDeg(), position.GetLatitudeDecDeg());

            if ((position != null) && (position.ReleaseObject() == 0))
                position.__dtor();

            this.ExitLock();
            return distance;
        }

        /// <summary>
        /// Uses the same conversion and error handling as FindClosestNode, then delegates to the
        /// coordinate overload of FindClosestVector.
        /// </summary>
        public double FindClosestVector(gtPosition pos)
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }

            gtPosition position = this.m_make_same_datum_or_grid(pos);
            if (this.m_err_num != 0)
            {
                if ((position != null) && (position.ReleaseObject() == 0))
                {
                    position.__dtor();
                }

                this.ExitLock();
                return 0.0;
            }

            double distance;
            if (this.m_pTemplatePosition.GetGrid() != 0)
                distance = this.FindClosestVector(position.GetEasting(), position.GetNorthing());
            else
                distance = this.FindClosestVector(position.GetLongitudeDecDeg(), position.GetLatitudeDecDeg());

            if ((position != null) && (position.ReleaseObject() == 0))
                position.__dtor();

            this.ExitLock();
            return distance;
        }

        /// <summary>
        /// Exposes the modification counter, so callers can tell whether the shape changed between
        /// two reads.
        /// </summary>
        public int GetModifiedCount()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            int result = this.m_modified_count;
            this.ExitLock();
            
            return result;
        }

        public int GetTotalNodeCount()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            int result = this.m_iTotalNodeCount;
            this.ExitLock();
            
            return result;
        }

        /// <summary>
        /// Node count of the current part. Fixed shapes read the leading int of the current part
        /// record and return 0 if no valid part is selected; expandable shapes return the record
        /// count of the current part table.
        /// </summary>
        public unsafe int GetNodeCount()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            int result = 0;
            if (this.m_bFixedShape == true)
            {
                if (this.m_bIsPartOK == true)
                {
                    result = *(int*)this.m_pCurrentPart;
                }
            }
            else
            {
                if (this.m_bDBInitiated == false)
                {
                    this.m_init_db();
                }

                result = this.m_pPartDBManager.GetRecordCount();
            }

            this.ExitLock();
            return result;
        }

        /// <summary>
        /// Fixed shapes keep the part count in a field; expandable shapes count the part tables in
        /// the list.
        /// </summary>
        public int GetPartCount()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            int result;
            if (this.m_bFixedShape == true)
            {
                result = this.m_iFixedPartCount;
            }
            else
            {
                if (this.m_bDBInitiated == false)
                {
                    this.m_init_db();
                }

                result = this.m_pPartList.Count();
            }

            this.ExitLock();
            return result;
        }

        /// <summary>
        /// Returns the template with an extra reference taken, so the caller owns one reference and
        /// must release it, as m_is_same_shape_type does.
        /// </summary>
        public gtPosition GetDatumGridTemplate()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            if ((this.m_bFixedShape == false) && (this.m_bDBInitiated == false))
            {
                this.m_init_db();
            }
            
            if (this.m_pTemplatePosition != null)
            {
                this.m_pTemplatePosition.AddReference();
            }
            
            gtPosition result = this.m_pTemplatePosition;
            this.ExitLock();
            return result;
        }

        /// <summary>
        /// Replaces the template and marks the shape modified, even when the same object is passed
        /// in.
        /// </summary>
        public void SetDatumGridTemplate(gtPosition pos)
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            if ((this.m_bFixedShape == false) && (this.m_bDBInitiated == false))
            {
                this.m_init_db();
            }
            
            // The new template gains a reference before the old one is released. If pos is already
            // the current template, this order keeps its count above zero, so it is not destroyed
            // before being stored again.
            if (pos != null)
            {
                pos.AddReference();
            }
            
            if (this.m_pTemplatePosition != null)
            {
                if (this.m_pTemplatePosition.ReleaseObject() == 0)
                {
                    this.m_pTemplatePosition.__dtor();
                }
                
                this.m_pTemplatePosition = null;
            }
            
            this.m_pTemplatePosition = pos;
            this.m_make_dirty();
            this.ExitLock();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetPixelShape()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            if ((this.m_bFixedShape == false) && (this.m_bDBInitiated == false))
            {
                this.m_init_db();
            }
            
            bool result = this.m_bShapeIsPixel;
            this.ExitLock();
            return result;
        }

        /// <summary>
        /// Sets the pixel flag; the shape is marked modified only when the value changes.
        /// </summary>
        public void SetPixelShape([MarshalAs(UnmanagedType.U1)] bool __unnamed000)
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            if ((this.m_bFixedShape == false) && (this.m_bDBInitiated == false))
            {
                this.m_init_db();
            }
            
            if (this.m_bShapeIsPixel != __unnamed000)
            {
                this.m_bShapeIsPixel = __unnamed000;
                this.m_make_dirty();
            }

            this.ExitLock();
        }

        public int GetNodeID()
        {
            this.EnterLock();
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            
            if ((this.m_bFixedShape == false) && (this.m_bDBInitiated == false))
            {
                this.m_init_db();
            }
            
            int result = this.m_iNodeID;
            this.ExitLock();
            return result;
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Sets every field to its empty default without allocating storage; expandable storage is
        /// created later by m_init_db.
        /// </summary>
        private unsafe void m_init()
        {
            this.m_bDBInitiated = false;
            this.m_bIsPartOK = false;
            this.m_iShapeID = 0;
            this.m_modified_count = 1;
            
            this.m_pPartDBManager = null;
            this.m_pPartList = null;
            this.m_bShapeIsPixel = false;
            this.m_bNewNode = false;
            this.m_iTotalNodeCount = 0;

            // node vector setting
            this.m_dNodeCoordX = 0.0;
            this.m_dNodeCoordY = 0.0;
            this.m_dNodeCoordZ = 0.0;
            this.m_dNodeCoordM = 0.0;
            this.m_iCurrentNodeIndex = 0;
            this.m_iCurrentPartIndex = 0;

            // bounding edges
            this.m_dMinX = 0.0;
            this.m_dMaxX = 0.0;
            this.m_dMinY = 0.0;
            this.m_dMaxY = 0.0;
            this.m_dMinZ = 0.0;
            this.m_dMaxZ = 0.0;
            this.m_dMinM = 0.0;
            this.m_dMaxM = 0.0;

            this.m_iNodeID = 0;
            this.m_iNodeIDCounter = 1;
            
            this.m_pNodePosition = null;
            this.m_pTemplatePosition = null;

            this.m_is_polygon = false;
            this.m_is_polygon_modified_count = 0;
            this.m_area = 0.0;
            this.m_area_modified_count = 0;
            this.m_distance = 0.0;
            this.m_distance_modified_count = 0;

            this.m_bNodeDirty = false;
            this.m_bShapeIsEmpty = true;
            
            this.m_iNodeCount = 0;

            this.m_bFixedShape = false;
            this.m_pFixedDB = null;
            this.m_pCurrentPart = null;
            this.m_iFixedPartCount = 0;
            this.m_iFixedNodeCount = 0;
            // m_shape_size is the first argument passed to gtDBManager in m_init_db; m_part_size
            // is kept alongside it.
            this.m_part_size = 0xC;
            this.m_shape_size = 0x28;
        }

        /// <summary>
        /// Creates the expandable storage once: a part list holding one empty part table, selected
        /// as part 0. The flag guard makes repeated calls do nothing, and creating the part counts
        /// as a modification.
        /// </summary>
        private void m_init_db()
        {
            if (this.m_bDBInitiated == false)
            {
                m_pPartList = new gtLinkedList();
                m_pPartDBManager = new gtDBManager(m_shape_size, 20, 50, 100);
                m_pPartList.Insert(m_pPartDBManager, -1);
                m_iCurrentPartIndex = 0;
                m_bIsPartOK = true;
                this.m_bDBInitiated = true;
                m_make_dirty();
            }
        }

        /// <summary>
        /// Resets the cursor, counts, bounding box and node IDs and drops the node and template
        /// positions. It leaves the part storage, the storage mode and m_modified_count untouched.
        /// </summary>
        private void m_close()
        {
            this.m_iShapeID = 0;
            this.m_bNewNode = false;
            this.m_iTotalNodeCount = 0;
            this.m_iNodeCount = 0;

            // node vector
            this.m_dNodeCoordX = 0.0;
            this.m_dNodeCoordY = 0.0;
            this.m_dNodeCoordZ = 0.0;
            this.m_dNodeCoordM = 0.0;
            this.m_iCurrentNodeIndex = 0;
            this.m_iCurrentPartIndex = 0;

             // boundaries
            this.m_dMinX = 0.0;
            this.m_dMaxX = 0.0;
            this.m_dMinY = 0.0;
            this.m_dMaxY = 0.0;
            this.m_dMinZ = 0.0;
            this.m_dMaxZ = 0.0;
            this.m_dMinM = 0.0;
            this.m_dMaxM = 0.0;

            this.m_iNodeID = 0;
            this.m_iNodeIDCounter = 1;
            
            // Each held position gives back its reference and is destroyed when none remain; the
            // field is then cleared so the position is not released twice.
            if (this.m_pNodePosition != null)
            {
                if (this.m_pNodePosition.ReleaseObject() == 0)
                {
                    this.m_pNodePosition.__dtor();
                }
                this.m_pNodePosition = null;
            }
            
            if (this.m_pTemplatePosition != null)
            {
                if (this.m_pTemplatePosition.ReleaseObject() == 0)
                {
                    this.m_pTemplatePosition.__dtor();
                }
                this.m_pTemplatePosition = null;
            }

            this.m_is_polygon = false;
            this.m_is_polygon_modified_count = 0;
            this.m_bNodeDirty = false;
            this.m_bShapeIsEmpty = true;
        }

        /// <summary>
        /// Rebuilds the bounding box from scratch by visiting every node of every part. The limits
        /// start at the values loaded after selecting part 0 and widen node by node; with no parts,
        /// they stay at those starting values.
        /// </summary>
        private unsafe void m_recalculate_bounding_box(bool xleftmargin, bool xrightmargin, bool yleftmargin, bool yrightmargin)
        {
            int savedPartIndex;
            int savedNodeIndex;
            savedPartIndex = GetPartIndex();
            savedNodeIndex = GetNodeIndex();

            this.SetPartIndex(0);
            
            this.m_dMinX = this.m_dNodeCoordX;
            this.m_dMaxX = this.m_dNodeCoordX;
            this.m_dMinY = this.m_dNodeCoordY;
            this.m_dMaxY = this.m_dNodeCoordY;
            this.m_dMinZ = this.m_dNodeCoordZ;
            this.m_dMaxZ = this.m_dNodeCoordZ;
            this.m_dMinM = this.m_dNodeCoordM;
            this.m_dMaxM = this.m_dNodeCoordM;
            
            int partCount = this.GetPartCount();
            for (int i = 0; i < partCount; i++)
            {
                this.SetPartIndex(i);
                int nodeCount = this.GetNodeCount();
                for (int j = 0; j < nodeCount; j++)
                {
                    this.SetNodeIndex(j);
                    if (this.m_dNodeCoordX < this.m_dMinX)
                        this.m_dMinX = this.m_dNodeCoordX;

                    if (this.m_dNodeCoordX > this.m_dMaxX)
                        this.m_dMaxX = this.m_dNodeCoordX;

                    if (this.m_dNodeCoordY < this.m_dMinY)
                        this.m_dMinY = this.m_dNodeCoordY;

                    if (this.m_dNodeCoordY > this.m_dMaxY)
                        this.m_dMaxY = this.m_dNodeCoordY;

                    if (this.m_dNodeCoordZ < this.m_dMinZ)
                        this.m_dMinZ = this.m_dNodeCoordZ;

                    if (this.m_dNodeCoordZ > this.m_dMaxZ)
                        this.m_dMaxZ = this.m_dNodeCoordZ;

                    if (this.m_dNodeCoordM < this.m_dMinM)
                        this.m_dMinM = this.m_dNodeCoordM;

                    if (this.m_dNodeCoordM > this.m_dMaxM)
                        this.m_dMaxM = this.m_dNodeCoordM;
                }
            }

            // The saved cursor is restored through m_select_part and m_select_node rather than the
            // public setters.
            this.m_select_part(savedPartIndex);
            this.m_select_node(savedNodeIndex);
        }

        /// <summary>
        /// Scans the nodes of the current part and sets the flag of each axis on which some node
        /// lies exactly on a bounding box limit; the return value is true if any axis matched. The
        /// flags are only ever set to true, never cleared, so callers must clear them beforehand.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool m_check_bounding(bool* x, bool* y, bool* z, bool* m)
        {
            
            bool bFixPart = false;
            int iIndex = this.GetNodeIndex();

            int nodeCount = this.GetNodeCount();
            for (int i = 0; i < nodeCount; i++)
            {
                this.SetNodeIndex(i);
                if ((this.m_dNodeCoordX == this.m_dMinX) || (this.m_dNodeCoordX == this.m_dMaxX))
                {
                    bFixPart = true;
                    *x = true;
                }

                if ((this.m_dNodeCoordY == this.m_dMinY) || (this.m_dNodeCoordY == this.m_dMaxY))
                {
                    bFixPart = true;
                    *y = true;
                }

                if ((this.m_dNodeCoordZ == this.m_dMinZ) || (this.m_dNodeCoordZ == this.m_dMaxZ))
                {
                    bFixPart = true;
                    *z = true;
                }

                if ((this.m_dNodeCoordM == this.m_dMinM) || (this.m_dNodeCoordM == this.m_dMaxM))
                {
                    bFixPart = true;
                    *m = true;
                }
            }

            // Only the node index is restored; this scan stays within the current part.
            this.m_select_node(iIndex);
            return bFixPart;
        }

        private void m_set_bounding_box(double Xmin, double Xmax, double Ymin, double Ymax, double Zmin, double Zmax, double Mmin, double Mmax)
        {
            this.m_dMinX = Xmin; 
            this.m_dMaxX = Xmax;
            this.m_dMinY = Ymin;
            this.m_dMaxY = Ymax;
            this.m_dMinZ = Zmin;
            this.m_dMaxZ = Zmax;
            this.m_dMinM = Mmin;
            this.m_dMaxM = Mmax;
        }

        /// <summary>
        /// Computes the bounding box over parts startindex through stopindex inclusive and writes
        /// it to the output pointers, leaving the stored box unchanged. Example: start 1 and stop 2
        /// visit every node of parts 1 and 2. If startindex exceeds stopindex, the outputs keep the
        /// starting values loaded after selecting startindex.
        /// </summary>
        private unsafe void m_get_bounding_box(int startindex, int stopindex, double* xmin, double* xmax, double* ymin, double* ymax, double* zmin, double* zmax, double* mmin, double* mmax)
        {
            int node;
            node = this.m_iCurrentNodeIndex;

            this.SetPartIndex(startindex);
            *xmin = this.m_dNodeCoordX;
            *xmax = this.m_dNodeCoordX;
            *ymin = this.m_dNodeCoordY;
            *ymax = this.m_dNodeCoordY;
            *zmin = this.m_dNodeCoordZ;
            *zmax = this.m_dNodeCoordZ;
            *mmin = this.m_dNodeCoordM;
            *mmax = this.m_dNodeCoordM;
            for (; startindex <= stopindex; startindex++)
            {
                this.SetPartIndex(startindex);
                int nodeCount = this.GetNodeCount();
                for (int i = 0; i < nodeCount; i++)
                {
                    this.SetNodeIndex(i);
                    if (this.m_dNodeCoordX < *xmin)
                        *xmin = this.m_dNodeCoordX;

                    if (this.m_dNodeCoordX > *xmax)
                        *xmax = this.m_dNodeCoordX;

                    if (this.m_dNodeCoordY < *ymin)
                        *ymin = this.m_dNodeCoordY;

                    if (this.m_dNodeCoordY > *ymax)
                        *ymax = this.m_dNodeCoordY;

                    if (this.m_dNodeCoordZ < *zmin)
                        *zmin = this.m_dNodeCoordZ;

                    if (this.m_dNodeCoordZ > *zmax)
                        *zmax = this.m_dNodeCoordZ;

                    if (this.m_dNodeCoordM < *mmin)
                        *mmin = this.m_dNodeCoordM;

                    if (this.m_dNodeCoordM > *mmax)
                        *mmax = this.m_dNodeCoordM;
                }
            }

            // Only the node index is put back, so the current part stays at the last part visited.
            this.m_iCurrentNodeIndex = node;
            this.m_select_node(this.m_iCurrentNodeIndex);
        }

        /// <summary>
        /// Updates one coordinate of the current node together with one axis of the box, and
        /// reports whether the box must be rebuilt. A node that held the minimum and grows, or held
        /// the maximum and shrinks, may have been the only node at that limit, which only a full
        /// scan can tell. Example: with limits 2 and 8, changing a node value of 2 to 5 returns
        /// true; changing it to 1 moves the minimum to 1 and returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool m_need_recalc_bounding(ref double nodeValue, ref double currentMinValue, ref double currentMaxValue, double newValue)
        {
            // With a single node, the box collapses onto the new value and no rescan is needed.
            if (this.m_iTotalNodeCount == 1)
            {
                currentMaxValue = newValue;
                currentMinValue = newValue;
                nodeValue = newValue;
                return false;
            }

            bool bNeedsRecalculation = false;
            if ((nodeValue == currentMinValue) && (newValue > nodeValue))
            {
                bNeedsRecalculation = true;
            } else if ((nodeValue == currentMaxValue) && (newValue < nodeValue))
            {
                bNeedsRecalculation = true;
            }

            // A value beyond a limit widens that limit at once. One else-if is enough because the
            // minimum never exceeds the maximum.
            if (newValue < currentMinValue)
            {
                currentMinValue = newValue;
            }
            else if (newValue > currentMaxValue)
            {
                currentMaxValue = newValue;
            }
            
            nodeValue = newValue;
            return bNeedsRecalculation;
        }

        /// <summary>
        /// Copies the pixel flag, current node values and total node count from another shape and
        /// marks storage as created, so m_init_db will not create part tables for this shape
        /// afterwards.
        /// </summary>
        private void m_copy_state_info(gtShape pSrcShape)
        {        
            // state info
            this.m_bShapeIsPixel = pSrcShape.GetPixelShape();
            this.m_dNodeCoordX = pSrcShape.GetX();
            this.m_dNodeCoordY = pSrcShape.GetY();
            this.m_dNodeCoordZ = pSrcShape.GetZ();
            this.m_dNodeCoordM = pSrcShape.GetM();
            this.m_iTotalNodeCount = pSrcShape.GetTotalNodeCount();
            this.m_bDBInitiated = true;
        }

        /// <summary>
        /// Every cache that stores a counter, such as the polygon check, becomes stale once this
        /// counter moves past its stored value.
        /// </summary>
        private void m_make_dirty()
        {
            ++this.m_modified_count;
        }

        /// <summary>
        /// Two positions match only when both are grid based and share the grid, or both are datum
        /// based and share the datum; a mixed pair or a null gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool m_is_same_datum_or_grid(gtPosition pos1, gtPosition pos2)
        {
            bool isSame = false;
            if ((pos1 != null) && (pos2 != null))
            {
                if ((pos1.GetGrid() != 0) && (pos2.GetGrid() != 0))
                {
                    isSame = pos1.IsSameGrid(pos2);
                }
                else if ((pos1.GetGrid() == 0) && (pos2.GetGrid() == 0))
                {
                    isSame = pos1.IsSameDatum(pos2);
                }
            }

            return isSame;
        }

        /// <summary>
        /// Compares this shape's template with another shape's. Two missing templates match and one
        /// missing template does not; otherwise the same grid-or-datum rule as
        /// m_is_same_datum_or_grid applies.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool m_is_same_shape_type(gtShape shape)
        {
            if (shape == null)
            {
                return false;
            }
            
            gtPosition pTemplatePosition;
            bool bIsSameGrid = false;

            pTemplatePosition = shape.GetDatumGridTemplate();

            if (pTemplatePosition == null)
            {
                if (this.m_pTemplatePosition == null)
                {
                    bIsSameGrid = true;
                }
            }
            else
            {
                if (this.m_pTemplatePosition != null)
                {
                    short nThisGridValue = this.m_pTemplatePosition.GetGrid();
                    short nOtherGridValue = pTemplatePosition.GetGrid();
                    if (nThisGridValue != 0)
                    {
                        if (nOtherGridValue != 0)
                        {
                            bIsSameGrid = this.m_pTemplatePosition.IsSameGrid(pTemplatePosition);
                        }                        
                    }
                    else if (nOtherGridValue == 0)
                    {
                        bIsSameGrid = this.m_pTemplatePosition.IsSameDatum(pTemplatePosition);
                    }
                }

                // Releases the reference taken by GetDatumGridTemplate.
                if (pTemplatePosition.ReleaseObject() == 0)
                    pTemplatePosition.__dtor();
            }

            return bIsSameGrid;
        }

        /// <summary>
        /// Tests two segments for a crossing: p1 from (x1p1,y1p1) to (x2p1,y2p1), and p2 likewise.
        /// It keeps a side state per segment across calls through v1_state and v2_state: 0 means
        /// unknown, and 1 or 2 give the side found from the sign of a cross product. These states
        /// let a walk along consecutive segments tell a ring that crosses through a shared vertex
        /// from one that only touches it there.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool m_is_intersecting(double x1p1, double y1p1, double x2p1, double y2p1, double x1p2, double y1p2, double x2p2, double y2p2, int* v1_state, int* v2_state)
        {
            int oldState1 = *v1_state;
            int oldState2 = *v2_state;

            // first vector
            double dx1 = x2p1 - x1p1;
            double dy1 = y2p1 - y1p1;
            // A zero-length segment returns false at once, without writing the states.
            if ((dx1 == 0.0) && (dy1 == 0.0))
                return false;

            bool steep1 = false;
            double slope1, offset1;
            // Each segment becomes a line equation along its longer axis: y = slope*x + offset
            // when |dx| exceeds |dy|, otherwise x = slope*y + offset. This keeps the slope within
            // -1 to 1 and avoids division by zero. Example: from (0,0) to (2,2), dx equals dy, so
            // the segment is steep with slope 1 and offset 0.
            if (Math.Abs(dx1) > Math.Abs(dy1))
            {
                slope1 = dy1 / dx1;
                offset1 = y1p1 - slope1 * x1p1;
            }
            else
            {
                steep1 = true;
                slope1 = dx1 / dy1;
                offset1 = x1p1 - slope1 * y1p1;
            }

            // second vector
            double dx2 = x2p2 - x1p2;
            double dy2 = y2p2 - y1p2;
            if ((dx2 == 0.0) && (dy2 == 0.0))
                return false;

            bool steep2 = false;
            double slope2, offset2;
            if (Math.Abs(dx2) > Math.Abs(dy2))
            {
                slope2 = dy2 / dx2;
                offset2 = y1p2 - slope2 * x1p2;
            }
            else
            {
                steep2 = true;
                slope2 = dx2 / dy2;
                offset2 = x1p2 - slope2 * y1p2;
            }

            int newState1 = 0;
            int newState2 = 0;
            bool intersecting = false;
            // The same orientation and slope mean the lines are parallel; they can only overlap if
            // the offsets also match.
            if ((steep1 == steep2) && (slope1 == slope2))
            {
                if (offset1 == offset2)
                {
                    // When an end point lies strictly inside the other segment's X range, the
                    // previous states are kept. The test uses X only, so it never matches for
                    // vertical collinear segments.
                    double max2 = (x1p2 > x2p2) ? x1p2 : x2p2;
                    double min2 = (x1p2 < x2p2) ? x1p2 : x2p2;
                    if ((x2p1 < max2) && (x2p1 > min2))
                    {
                        newState1 = oldState1;
                        newState2 = oldState2;
                    }

                    double max1 = (x1p1 > x2p1) ? x1p1 : x2p1;
                    double min1 = (x1p1 < x2p1) ? x1p1 : x2p1;
                    if ((x2p2 < max1) && (x2p2 > min1))
                    {
                        newState1 = oldState1;
                        newState2 = oldState2;
                    }

                    // When both segments end at the same point on one line, the side not yet known is
                    // set opposite to the side already recorded.
                    if ((x2p1 == x2p2) && (y2p1 == y2p2))
                    {
                        if (oldState1 == 0)
                        {
                            if (oldState2 != 0)
                            {
                                newState1 = (oldState2 == 1) ? 2 : 1;
                                newState2 = oldState2;
                            }
                        }
                        else
                        {
                            newState2 = (oldState1 == 2) ? 1 : 2;
                            newState1 = oldState1;
                        }
                    }
                }
            }
            else
            {
                // Lines that are not parallel: solve the two equations for the crossing point.
                // Example: p1 (0,0)-(2,2) is steep with slope 1 and offset 0, and p2 (0,2)-(2,0)
                // is steep with slope -1 and offset 2. Then crossY = (0-2)/(-1-1) = 1 and crossX =
                // 1, which lies strictly inside both segments, so the result is true.
                double crossX, crossY;
                if (!steep1 && !steep2)
                {
                    crossX = (offset1 - offset2) / (slope2 - slope1);
                    crossY = crossX * slope1 + offset1;
                }
                else if (!steep1)
                {
                    // Here p1 is y = s1*x + o1 and p2 is x = s2*y + o2; substituting gives y*(1 -
                    // s1*s2) = s1*o2 + o1.
                    crossY = (offset2 * slope1 + offset1) / (1.0 - slope2 * slope1);
                    crossX = crossY * slope2 + offset2;
                }
                else if (steep2)
                {
                    crossY = (offset1 - offset2) / (slope2 - slope1);
                    crossX = crossY * slope1 + offset1;
                }
                else
                {
                    // Here p1 is steep and p2 is flat: y = s2*(s1*y + o1) + o2 gives this
                    // denominator.
                    crossY = (slope2 * offset1 + offset2) / (1.0 - slope2 * slope1);
                    crossX = crossY * slope1 + offset1;
                }

                // End point matches use exact equality, with no tolerance.
                bool atEnd1 = (crossX == x2p1) && (crossY == y2p1);
                bool atEnd2 = (crossX == x2p2) && (crossY == y2p2);
                bool atStart1 = (crossX == x1p1) && (crossY == y1p1);
                bool atStart2 = (crossX == x1p2) && (crossY == y1p2);

                // The crossing lies on a segment when it falls within that segment's X and Y
                // extent, limits included.
                bool onVector1 =
                    (crossX <= ((x1p1 > x2p1) ? x1p1 : x2p1)) &&
                    (crossX >= ((x1p1 < x2p1) ? x1p1 : x2p1)) &&
                    (crossY <= ((y1p1 > y2p1) ? y1p1 : y2p1)) &&
                    (crossY >= ((y1p1 < y2p1) ? y1p1 : y2p1));

                bool onVector2 =
                    (crossX <= ((x1p2 > x2p2) ? x1p2 : x2p2)) &&
                    (crossX >= ((x1p2 < x2p2) ? x1p2 : x2p2)) &&
                    (crossY <= ((y1p2 > y2p2) ? y1p2 : y2p2)) &&
                    (crossY >= ((y1p2 < y2p2) ? y1p2 : y2p2));

                // At a shared start, the new states record on which side of each segment the other
                // lies. If both sides were already known and both flip, the chains pass through
                // each other at that vertex and count as intersecting.
                if (atStart1)
                {
                    if (atStart2)
                    {
                        double side = (y2p2 - y1p1) * dx1 - (x2p2 - x1p1) * dy1;
                        newState2 = (side > 0.0) ? 1 : 2;
                        newState1 = (side > 0.0) ? 2 : 1;

                        if ((oldState1 != 0) && (oldState2 != 0) && (newState1 != oldState1) && (newState2 != oldState2))
                            intersecting = true;
                    }
                    else if (onVector2)
                    {
                        if ((y2p1 - y1p2) * dx2 - (x2p1 - x1p2) * dy2 > 0.0)
                            newState1 = 1;
                        else
                            newState1 = 2;

                        if (oldState1 != 0)
                            intersecting = newState1 != oldState1;
                    }
                }
                else if (atStart2 && onVector1)
                {
                    if ((y2p2 - y1p1) * dx1 - (x2p2 - x1p1) * dy1 > 0.0)
                        newState2 = 1;
                    else
                        newState2 = 2;

                    if (oldState2 != 0)
                        intersecting = newState2 != oldState2;
                }

                // States found at a start point affect only the flag above. They are reset here
                // and replaced by whatever the end point cases record for the next call.
                newState1 = 0;
                newState2 = 0;
                // At an end point, the side on which the other segment's start lies is stored, to
                // be compared when the next segments begin at that point.
                if (atEnd1)
                {
                    if (atEnd2)
                    {
                        double side = (y1p2 - y1p1) * dx1 - (x1p2 - x1p1) * dy1;
                        newState2 = (side > 0.0) ? 1 : 2;
                        newState1 = (side > 0.0) ? 2 : 1;
                    }
                    else if (onVector2)
                    {
                        if ((y1p1 - y1p2) * dx2 - (x1p1 - x1p2) * dy2 > 0.0)
                            newState1 = 1;
                        else
                            newState1 = 2;
                    }
                }
                else if (atEnd2 && onVector1)
                {
                    if ((y1p2 - y1p1) * dx1 - (x1p2 - x1p1) * dy1 > 0.0)
                        newState2 = 1;
                    else
                        newState2 = 2;
                }

                // A proper crossing strictly inside both segments, away from every end point,
                // counts as an intersection.
                if (onVector1 && onVector2 && !atEnd1 && !atEnd2 && !atStart1 && !atStart2)
                    intersecting = true;
            }

            *v1_state = newState1;
            *v2_state = newState2;
            return intersecting;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool m_intersection(double x1p1, double y1p1, double x2p1, double y2p1, double x1p2, double y1p2, double x2p2, double y2p2, double* x, double* y)
        {
            return false;
        }

        /// <summary>
        /// Returns true as soon as any part of shape1 intersects any part of shape2 according to
        /// m_are_parts_intersecting; a null shape gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool m_are_shapes_intersecting(gtShape shape1, gtShape shape2)
        {
            if ((shape1 != null) && (shape2 != null))
            {
                bool intersecting;
                int i;
                int partCount1 = shape1.GetPartCount();
                int partCount2 = shape2.GetPartCount();
                intersecting = false;
                int j = 0;
                while (j < partCount1)
                {
                    i = 0;
                    if (!intersecting)
                    {
                        while (i < partCount2)
                        {
                            intersecting = this.m_are_parts_intersecting(shape1, shape2, j, i) == true;
                            ++i;
                            if (intersecting)
                                break;
                        }
                    }

                    ++j;
                    if (intersecting)
                        break;
                }

                return intersecting;
            }

            return false;
        }

        /// <summary>
        /// Distance from node (xn,yn) to the segment from (x1v,y1v) to (x2v,y2v); a zero-length
        /// segment gives the distance to its start.
        /// </summary>
        private double m_distance_node_to_vector(double xn, double yn, double x1v, double y1v, double x2v, double y2v)
        {
            double dx = x2v - x1v;
            double dy = y2v - y1v;
            double startDx = x1v - xn;
            double startDy = y1v - yn;
            double startDistance = Math.Sqrt(startDy * startDy + startDx * startDx);
            double endDx = x2v - xn;
            double endDy = y2v - yn;
            double endDistance = Math.Sqrt(endDy * endDy + endDx * endDx);
            if ((dx == 0.0) && (dy == 0.0))
                return startDistance;

            // Uses the same orientation choice as m_is_intersecting. The offset then holds the
            // line equation evaluated at the node, so dividing its absolute value by
            // sqrt(slope^2+1) gives the perpendicular distance.
            double slope, offset;
            if (Math.Abs(dx) > Math.Abs(dy))
            {
                slope = dy / dx;
                offset = y1v - slope * x1v + (slope * xn - yn);
            }
            else
            {
                slope = dx / dy;
                offset = x1v - slope * y1v + (slope * yn - xn);
            }

            double lineDistance = Math.Abs(offset) / Math.Sqrt(slope * slope + 1.0);
            // If the squared end point distances differ by more than the squared length, the foot
            // of the perpendicular lies outside the segment and the nearer end point is used.
            // Example, for segment (0,0)-(10,0): node (5,3) gives a difference of 0, within 100,
            // so the result is 3; node (13,4) gives 185-25=160, above 100, so the result is 5.
            double difference = Math.Abs(startDistance * startDistance - endDistance * endDistance);

            double result;
            if (difference > dy * dy + dx * dx)
            {
                if (startDistance < endDistance)
                    result = startDistance;
                else
                    result = endDistance;
            }
            else
            {
                result = lineDistance;
            }

            return result;
        }

        /// <summary>
        /// Signed area of the current part, computed as half the sum of y_i*(x_{i+1} - x_{i-1}).
        /// The first x_{i-1} is taken from the node before the last one, which is the first node's
        /// predecessor when the ring is closed. Example: nodes (0,0),(0,1),(1,1),(1,0),(0,0) sum to
        /// 2 and give 1.0; the reverse order gives -1.0. The cursor is moved and not restored.
        /// </summary>
        private double m_part_area()
        {
            int nodeCount = this.GetNodeCount();
            this.SetNodeIndex(-1);
            this.SetNodeIndex(this.GetNodeIndex() - 1);
            int i;
            double nextX, sum;
            double currentY, currentX;
            double previousX = this.GetX();
            this.SetNodeIndex(0);
            currentX = this.GetX();
            currentY = this.GetY();
            sum = 0.0;
            i = 0;
            int lastIndex = nodeCount - 1;
            if (0 < lastIndex)
            {
                int next;
                do
                {
                    next = i + 1;
                    this.SetNodeIndex(next);
                    nextX = this.GetX();
                    sum = (nextX - previousX) * currentY + sum;
                    currentY = this.GetY();
                    previousX = currentX;
                    currentX = nextX;
                    i = next;
                }
                while (i < lastIndex);
            }

            return sum * 0.5;
        }

        /// <summary>
        /// Compares the first node with the node reached by index -1, using exact equality. The
        /// cursor is moved and not restored, so callers save it themselves.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool m_is_part_closed()
        {
            this.SetNodeIndex(0);
            double firstY;
            double firstX = this.GetX();
            firstY = this.GetY();
            this.SetNodeIndex(-1);
            if (this.GetX() == firstX && this.GetY() == firstY)
                return true;

            return false;
        }
        #endregion
    }
}
