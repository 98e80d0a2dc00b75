/*
 * Tracks one mouse interaction: its drag and edit modes, the objects being dragged, and the start,
 * previous and current positions, each kept both as a screen point and as a coordinate. Setting a
 * start value resets all three positions of that kind to it. Each later set of a current value
 * moves the old current into last. So callers set the start once when the interaction begins, then
 * set the current on every move. The derived properties use start and current for totals, and last
 * and current for per-move steps.
 */
using System;
using GartaFen.Core;
using GpsViewNET;
using GpsToolsNET;

namespace GartaFen.Location.Controls {
    class MouseInfo {
        public enum DragStates { Dormant, Scroll, WaitForDrag, Moving, Transforming, MovingPolygonPoint };
        public enum EditStates { Normal, EditingPoints };

        private DragStates _dragState = DragStates.Dormant;
        private EditStates _editState = EditStates.Normal;
        /// <summary>
        /// Starts as an empty array rather than null, so callers can loop over it before any drag
        /// begins.
        /// </summary>
        private PlaceObject[] _dragList = new PlaceObject[0];
        
        private GpsViewNET.Point _startPoint = new GpsViewNET.Point();
        private GpsViewNET.Point _lastPoint;
        private GpsViewNET.Point _currentPoint=new GpsViewNET.Point();
        private GartaFen.Core.Coordinate _startCoord=new GartaFen.Core.Coordinate();
        private GartaFen.Core.Coordinate _lastCoord=new GartaFen.Core.Coordinate();
        private GartaFen.Core.Coordinate _currentCoord=new GartaFen.Core.Coordinate();
        
        private int _timeOfLastClick;

        public MouseInfo() { }

        public DragStates DragState {
            get { return _dragState; }
            set { _dragState = value; }
        }

        public EditStates EditState {
            get { return _editState; }
            set { _editState = value; }
        }

        public PlaceObject[] DragList {
            get { return _dragList; }
            set { _dragList = value; }
        }

        public GpsViewNET.Point StartPoint {
            get { return _startPoint; }
            // Also resetting last and current makes DeltaPoint and DistancePixels zero right after
            // the start; for example, a start of (10,20) gives a delta of (0,0).
            set { 
                _startPoint = value;
                _lastPoint = value;
                _currentPoint = value;
            }
        }

        public GpsViewNET.Point CurrentPoint {
            get { return _currentPoint; }
            set { 
                // Keeps the previous position so that DeltaPoint gives only this move's step; for
                // example, current (10,20) then set to (13,18) gives (3,-2).
                _lastPoint = _currentPoint;
                _currentPoint = value; 
            }
        }
        
        public GpsViewNET.Point LastPoint {
            get { return _lastPoint; }
        }

        public GartaFen.Core.Coordinate StartCoordinate {
            get { return _startCoord; }
            set { 
                _startCoord = value;
                _lastCoord = value;
                _currentCoord = value;
            }
        }

        public GartaFen.Core.Coordinate CurrentCoordinate {
            get { return _currentCoord; }
            set {
                _lastCoord = _currentCoord;
                _currentCoord = value; 
            }
        }

        public float DistanceOnMap {
            get {
                double dx1 = _startCoord.X;
                double dx2 = _currentCoord.X;
                double dy1 = _startCoord.Y;
                double dy2 = _currentCoord.Y;            
                // Straight-line distance in coordinate units; for example, start (0,0) and current
                // (3,4) give 5.
                return (float)Math.Sqrt((dx1-dx2)*(dx1-dx2) + (dy1-dy2)*(dy1-dy2));
            }
        }

        public int DistancePixels {
            get {
                int dx1 = _startPoint.X;
                int dx2 = _currentPoint.X;
                int dy1 = _startPoint.Y;
                int dy2 = _currentPoint.Y;
                // The int cast truncates the root; for example, offsets of (1,1) give 1, not 1.41.
                return (int)Math.Sqrt((dx1 - dx2) * (dx1 - dx2) + (dy1 - dy2) * (dy1 - dy2));
            }
        }

        public GpsViewNET.Point DeltaPoint {
            get {
                return new GpsViewNET.Point(_currentPoint.X-_lastPoint.X, _currentPoint.Y-_lastPoint.Y);
            }
        }

        /// <summary>
        /// Total offset since the start, whereas DeltaCoordinate gives only the step since the
        /// previous set.
        /// </summary>
        public GartaFen.Core.Coordinate CoordinateDifference {
            get {
                return new GartaFen.Core.Coordinate(_currentCoord.X-_startCoord.X, _currentCoord.Y-_startCoord.Y);
            }
        }

        public GartaFen.Core.Coordinate DeltaCoordinate {
            get {
                return new GartaFen.Core.Coordinate(_currentCoord.X-_lastCoord.X,_currentCoord.Y-_lastCoord.Y);
            }
        }

        public int TimeOfLastClick {
            get { return _timeOfLastClick; }
            set { _timeOfLastClick = value; }
        }
    }  
}
