namespace EaselEditor.Code {
	using System;
	using System.Reflection;
	using GartaFen.Core;
	using GartaFen.Core.Interfaces;
	using static GartaFen.Core.Mediascape;

	public class GeoCodeUtils {
		//===============================================================
		// Get the lat/long geocodes from maps and markers that were
		// placed on simulated maps.
		//===============================================================
		public static GeoCode GetGeoCodeFromScriptObject(string objectName) {
			GeoCode answer;
			IScriptObject candidate;
			Type candidateType;
			PropertyInfo xInfo, yInfo;
			Double gridX, gridY;
			IScriptObject possibleMap;
			Type ownerMapType;
			MethodInfo convGridToLatLongMI;
			Coordinate originLatLongCoord;
			MethodInfo placeCenterLatLongMI;
			Coordinate latLongCoord;

			// User simply did not specify a script object to
			// use.
			if (objectName == String.Empty) {
				// An empty name gets the same default GeoCode as a failed lookup, so callers
				// cannot tell the two apart.
				return new GeoCode();
			}

			candidate = MediascapeManager.Mediascape.GetScriptObject(objectName);

			// User may have specified a valid script object name
			if (candidate != null) {

				candidateType = candidate.GetType();


                //===============================================================
				// Maps will expose grid X and Y reference points
				// that we can use to calculate latitude/longitude
				// geocodes.
				//===============================================================
                if (candidateType.Name == "Pin")
				{
					// user specified a map pin object.
					// Get the x/y value of the pin on the map
					xInfo = candidateType.GetProperty("X");
					// X and Y must exist as public Double properties; a missing property or
					// another boxed type throws here.
					gridX = (Double)xInfo.GetValue(candidate, null);
					yInfo = candidateType.GetProperty("Y");
					gridY = (Double)yInfo.GetValue(candidate, null);

					// next, find the map that SHOULD be the container of this pin
					possibleMap = FindOwnerMap(candidate);

					if (possibleMap != null)
					{
						// Located the map. Let's verify it is something that has
						// a grid (of course, at this point it should)
						ownerMapType = possibleMap.GetType();
						// Looked up by name only; more than one public overload with this name
						// would throw AmbiguousMatchException.
						convGridToLatLongMI = ownerMapType.GetMethod("ConvertGridToLatLong");

                        if (convGridToLatLongMI != null)
						{
							// Call helper on map
							originLatLongCoord = convGridToLatLongMI.Invoke(
								possibleMap,
								new Object[] { gridX, gridY }
							) as Coordinate;

							if (originLatLongCoord != null)
							{
								// return LAT/LNG value.
								return new GeoCode()
								{
									Label = objectName,
									Lat = originLatLongCoord.Y,
									Lng = originLatLongCoord.X
								};
							}
						}
					}
				}

				//===============================================================
				// Markers (regions) currently do not publish their grid coordinates
				// to the outside world. They do, however, provide a helper function
				// that will return a coordinate with the Lat/Long of their center.
				//===============================================================
                if (candidateType.Name == "Place")
				{
					placeCenterLatLongMI = candidateType.GetMethod("GetCenterLatLong");

					if (placeCenterLatLongMI != null)
					{
						// The empty argument array means only a parameterless GetCenterLatLong can
						// be invoked.
						latLongCoord = placeCenterLatLongMI.Invoke(candidate, new Object[] { }) as Coordinate;

						if (latLongCoord != null)
						{
							return new GeoCode()
							{
								Label = objectName,
								Lat = latLongCoord.Y,
								Lng = latLongCoord.X
							};
						}
					}
				}
			}

            // Something went wrong.
			return new GeoCode();
		}
		//===============================================================
		// Starting with a given script item, step upwards in the script
		// tree until we find a map that we can use for our calculations.
		//===============================================================
		private static IScriptObject FindOwnerMap(IScriptObject ob)
		{
			IScriptObject par;

			// The object itself is never tested; the search starts at its parent and returns null
			// once the root is passed.
			while (ob.Parent != null)
			{
				par = ob.Parent;
				// The owning map is the nearest ancestor whose type is named Place.
				if (par.GetType().Name == "Place")
				{
					return par;
				}
				else
				{
					ob = par;
				}
			}

			return null;
		}

    }
}
