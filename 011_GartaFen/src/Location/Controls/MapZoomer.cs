/*
 * Keeps a map's zoom level and view position under control. It rejects zoom requests outside a
 * fixed range, recenters the map on its active map data, and frames a place's objects.
 * Initialization happens lazily on the first Zoom set, Home or ZoomTo call, which caches the grid
 * position of the active map data's middle pixel as Center. Assigning a new Map clears that state,
 * so the next call recomputes it. ZoomToFit picks a position and zoom, hands them to ZoomTo or
 * Home, and then refreshes the map with Update.
 */
using System;
using GpsToolsNET;
using GpsViewNET;
using System.Diagnostics;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using System.Collections;
using System.Drawing;
using Point = GpsViewNET.Point;

namespace GartaFen.Location.Controls
{
    public class MapZoomer
    {
        /// <summary>
        /// Inclusive limits enforced only by the Zoom setter. Home and ZoomTo do not check them and
        /// rely on the map refusing a bad value.
        /// </summary>
        private const float _minZoom = 0.1f;
        private const float _maxZoom = 10f;
        /// <summary>
        /// Grid position of the active map data's middle pixel, set by Init. Until then it is a
        /// default Position.
        /// </summary>
        private Position _center = new Position();
        private Map _map;
        /// <summary>
        /// True once Init has run for the current map. The Map setter resets it.
        /// </summary>
        bool _init;
        
        public MapZoomer()
        {
        }

        public Position Center
        {
            get
            {
                return _center;
            }
        }

        public static float MinZoom
        {
            get
            {
                return _minZoom;
            }
        }

        public static float MaxZoom
        {
            get
            {
                return _maxZoom;
            }
        }

        public Position CurrentPosition
        {
            get
            {
                return _map.Position;
            }
            set
            {
                if (_map == null)
                    return;
                _map.Position = value;
                _map.Update();
            }
        }

        public Map Map
        {
            get
            {
                return _map;
            }
            set
            {
                Tracer.VerboseDebug("MapZoomer:set_Map");
                _map = value;
                // A new map needs its own center, so the next Zoom, Home or ZoomTo call runs Init
                // again.
                _init = false;
            }
        }

        public Point MapSizePixels
        {
            get
            {
                // The size comes from the active map data, not from the window. With no active
                // data, (0, 0) is returned.
                MapData activeMapData = _map.ActiveMapData("_active");
                    
                if (activeMapData != null)
                {
                    return activeMapData.Size;
                }

                return new Point(0, 0);
            }
        }

        public float Zoom
        {
            get
            {
                // With no map attached, this reports unit zoom instead of failing.
                if( _map == null )
                    return 1;
                
                return (float)_map.Zoom;
            }
            set
            {
                Tracer.VerboseDebug("MapZoomer:set_Zoom {0}", value);
                // Initialize the map zoomer
                if( !_init )
                    Init( true );

                // Reject values out of range
                if (value > _maxZoom)
                {
                    // Out-of-range requests are logged and dropped, leaving the current zoom
                    // unchanged. For example, 12 or 0.05 does nothing, while exactly 10 or 0.1
                    // passes.
                    Tracer.Debug("MapZoomer: Can't zoom futher than {0}x", _maxZoom);
                    return;
                }
                else if (value < _minZoom)
                {
                    Tracer.Debug("MapZoomer: Can't zoom further than {0}x", _minZoom);

                    return;
                }

                //affect the onscreen display right away, it will be updated later, but this makes the UI look faster
                LocationUtils.PositionToCoordinate(_center);

                // A zoom the map refuses throws, but the error is only logged, so callers get no
                // signal.
                try
                {
                    _map.Zoom = value;
                    Tracer.Debug("MapZoomer:Zoomed to {0} X", _map.Zoom);
                }
                catch (Exception e)
                {
                    Tracer.Debug("Couldn't set map zoom level " + e.Message);
                }
            }
        }

        public System.Drawing.RectangleF Bounds
        {
            get
            {
                Point size = MapSizePixels;
                // Pixel Y grows downward, so the lower-left corner is pixel (0, height) and the
                // upper-right is (width, 0). The rectangle starts at the lower-left
                // easting/northing and spans the grid difference. A map data size with a zero side
                // gives an empty rectangle.
                if (size.X != 0 && size.Y != 0)
                {
                    //grab lower left
                    Position LL = _map.Point2Position(new Point(0, size.Y));
                    //grab upper right
                    Position UR = _map.Point2Position(new Point(size.X, 0));

                    //return the actual grid, not gps
                    return new RectangleF((float)LL.Easting, (float)LL.Northing,
                        (float)(UR.Easting - LL.Easting), (float)(UR.Northing - LL.Northing));
                }
                return new RectangleF();
            }
        }

        public void Init( bool zoomToHome )
        {
            if (_init)
                return;
            if (_map == null)
                return;
            // The flag is set before the map data check, so a map with no data or no active data
            // is not retried until Map is reassigned. Setting it before Home also keeps Home's own
            // check from calling back into Init.
            _init = true;
            if (_map.MapLib.MapDataCount == 0)
                return;
            
            MapData activeMapData = _map.ActiveMapData("_active");
            if (activeMapData != null)
            {
                Point size = activeMapData.Size;
                // For example, a 2000x1500 map data size gives the middle pixel (1000, 750), whose
                // grid position becomes Center.
                _center = _map.Point2Position(new Point(size.X / 2, size.Y / 2));
                Home( zoomToHome );
            }
            else
            {
                Tracer.Warning("No active map data in maplib");
            }
        }

        public void Home( bool zoom )
        {
            Tracer.VerboseDebug("MapZoomer: Home");
            
            if( !_init )
                Init( true );

            // Zoom is reset to 1 before the size is read and the middle pixel converted, so both
            // are taken at unit zoom.
            if (_map != null)
            {
                //don't want inconsistent readings.
                _map.Zoom = 1;
                
                //get the size of the map @ 1 zoom
                MapData activeMapData = _map.ActiveMapData("_active");
                if (activeMapData == null)
                    return;
                Point size = activeMapData.Size;
                //center the map on the middle of the map
                _map.Position = _map.Point2Position(new Point(size.X / 2, size.Y / 2));
                
                //find the bigger dimension
                float dim = size.X > size.Y ? size.X : size.Y;
                //find the window size
                float windim = _map.Width;
                //if we want to zoom calculate the proper zoom
                if (zoom)
                {
                    //this is the max zoom that will fit the entire map in the window
                    float val = windim / dim;

                    // The fitting zoom divides the window width by the larger map side: a
                    // 240-pixel window and a 2000x1500 map give 0.12. Window height is ignored,
                    // and a result below 0.1 is not checked here. If the map refuses the value, it
                    // is logged and the zoom stays at 1.
                    try
                    {
                        _map.Zoom = val;
                    }
                    catch (Exception)
                    {
                        Tracer.Error("MapZoomer: Attempt to set zoom to an invalid value ({0})", val);
                    }
                }
            }
        }

        public void ZoomTo(Position pos, double ZoomValue)
        {
            Tracer.VerboseDebug("MapZoomer: ZoomTo");
            if (!_init)
                Init(true);
            // The position is set before the zoom, so it stays moved even if the zoom is refused.
            if (_map != null)
            {
                //move the map to the new position
                _map.Position = pos;

                //may throw, so make sure we take care of that
                double zoom = ZoomValue;
                try
                {
                    _map.Zoom = zoom;
                }
                catch (Exception)
                {
                    Tracer.Error("MapZoomer: Attempt to set zoom to an invalid value ({0})", zoom);
                }
            }
        }

        public void ZoomToFit( Place place )
        {
            // Every object of the place contributes one point, and the midpoint of their bounding
            // box becomes the new position. Any exception, such as a polygon center that fails the
            // Coordinate cast, ends the method silently without calling Update.
            ArrayList po = place.GetAllPlaceObjects();
            try
            {
                Position newpos = new Position();
                // This is the zoom before anything changes, kept for the case where the fitted
                // zoom would be too large.
                double staticZoom = this.Map.Zoom;
                if (po.Count > 0)
                {
                    double minX, maxX, maxY, minY;
                    minX = maxX = 0;
                    minY = maxY = 0;
                    double x, y;
                    foreach (PlaceObject obj in po)
                    {
                        if (obj is Pin)
                        {
                            Pin pin = (Pin)obj;
                            x = pin.X;
                            y = pin.Y;
                        }
                        else if (obj is CircleRegion)
                        {
                            //grab the center of the circle
                            CircleRegion circle = (CircleRegion)obj;
                            x = circle.X;
                            y = circle.Y;
                        }
                        else if (obj is PolygonRegion)
                        {
                            object center = ((PolygonRegion)obj).Center;
                            Coordinate c = (Coordinate)center;
                            x = c.X;
                            y = c.Y;
                        }
                        else if (obj is Speaker)
                        {
                            Speaker speaker = (Speaker)obj;
                            x = speaker.X;
                            y = speaker.Y;
                        }
                        else
                        {
                            // Other object types contribute the place zoomer's cached Center,
                            // which stays a default Position until that zoomer has run Init.
                            Position position = place.MapZoomer.Center;
                            x = position.Easting;
                            y = position.Northing;
                        }

                        // The first object starts the bounds.
                        if (obj == po[0])
                        {
                            // The first item seeds all four bounds, so the min/max comparisons
                            // start from a real point rather than zero. The check compares by
                            // reference against po[0].
                            minX = maxX = x;
                            minY = maxY = y;
                        }

                        if (x > maxX)
                        {
                            maxX = x;
                        }
                        if (y > maxY)
                        {
                            maxY = y;
                        }
                        if (x < minX)
                        {
                            minX = x;
                        }
                        if (y < minY)
                        {
                            minY = y;
                        }
                    }

                    // The midpoint lies halfway between the bounds: X from 100 to 300 gives 200.
                    double Xresult = ((maxX - minX) / 2) + minX;
                    double Yresult = ((maxY - minY) / 2) + minY;

                    // A midpoint of exactly (0, 0) is treated as nothing to frame and falls back
                    // to Home.
                    if ((Xresult != 0) || Yresult != 0)
                    {
                        newpos = LocationUtils.CoordinateToPosition(new Coordinate(Xresult, Yresult), this.Map);

                        // Zoom is reset to 1 before the grid spans are converted to pixels.
                        this.Map.Zoom = 1;

                        double xDistance = LocationUtils.MapGridDistanceToPixels(maxX - minX, this.Map);
                        double xzoom = this.Map.Width / xDistance;

                        double yDistance = LocationUtils.MapGridDistanceToPixels(maxY - minY, this.Map);
                        double yzoom = this.Map.Height/ yDistance;

                        // The smaller ratio is the one that fits both spans. A 240-pixel width
                        // over a 480-pixel span gives 0.5, and a 320 height over 200 gives 1.6, so
                        // 0.5 is used.
                        double dZoomTo = xzoom < yzoom ? xzoom : yzoom;

                        // Dividing by 1.3 leaves a margin, so 0.5 becomes about 0.385. A result
                        // not below 10, such as the infinite ratio a zero-pixel span would give,
                        // keeps the earlier zoom instead.
                        if ((dZoomTo / 1.30) < _maxZoom)
                        {
                            this.ZoomTo(newpos, (dZoomTo / 1.3));
                        }
                        else
                        {
                            this.ZoomTo(newpos, staticZoom);
                        }
                    }
                    else
                    {
                        this.Home(true);
                    }
                }
                else
                {
                    this.Home(true);
                }
                this.Map.Update();
            }
            catch (Exception)
            {
            }
        }
    }
}
