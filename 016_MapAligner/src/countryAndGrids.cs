using System;
using System.Collections;
using GpsToolsNET;

namespace MapAligner
{
	/// <summary>
	/// This class enables us to offer a limited list of meaningful
	/// grids and UTM zones to the user, should he not know the one he's looking
	/// for.
	/// This class provides a way to get this list though a string name of the
	/// country is provided as well as a list of zones to be used in the UTM
	/// coordinates system.
	/// </summary>
	public class countryAndGrids
	{
		private string _country;
		private Grid[] grids;
		/// <summary>
		/// Shared by every instance. It is replaced on each BuildCountryList call, and
		/// GetCountryIndex searches whichever list was built last.
		/// </summary>
		private static ArrayList countrys;

		/// <summary>
		/// This constructor allows us to limit the list of zones based
		/// on the country selected on the AlignStation page (or similar pages)
		/// </summary>
		/// <param name="_country">The name of the country</param>
		/// <param name="grids">A list of UTM zones relevant to the selected country</param>
		public countryAndGrids(string _country, params Grid[] grids)
		{
			this._country = _country;
			this.grids = grids;
		}

		/// <summary>
		/// Returns the country perimeter by which the list of grids is being limited
		/// </summary>
		public string Country
		{
			get
			{
				return _country;
			}
		}

		/// <summary>
		/// Returns a list of UTM zones, limited to a single country
		/// </summary>
		public Grid[] Grids
		{
			get
			{
				return grids;
			}
		}

		/// <summary>
		/// Returns the name of the country associated to this specific list of UTM zones
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return _country;
		}

		/// <summary>
		/// This function builds a list of countries and associated lists
		/// of UTM zones.  This list will then be used to limit the default list of UTM
		/// zones on the AlignStation page (and similar pages) to just a few zones based
		/// upon local knowledge.
		/// </summary>
		/// <returns>A list of countrys and grids</returns>
		public static countryAndGrids[] BuildCountryList()
		{
			// Rebuilt from scratch on every call, so repeated calls do not pile up duplicate
			// entries.
			countrys = new ArrayList();

			// Order matters: positions here are the indexes GetCountryIndex returns, and the
			// returned array keeps this order. "International" must stay first because index 0 is
			// also the not-found answer.
			countrys.Add(new countryAndGrids("International", Grid.UTM_NORTH));
			countrys.Add(new countryAndGrids("Australia", Grid.UTM_MGA_94));
			countrys.Add(new countryAndGrids("Austria", Grid.AUSTRIAN_GRID_M28, Grid.AUSTRIAN_GRID_M31, Grid.AUSTRIAN_GRID_M34,
				Grid.UTM_NORTH));
			countrys.Add(new countryAndGrids("Belgium", Grid.BELGIUM_GRID));
			countrys.Add(new countryAndGrids("Finland", Grid.FINNISH_GRID_ZONE_1, Grid.FINNISH_GRID_ZONE_2, Grid.FINNISH_GRID_ZONE_3,
				Grid.FINNISH_GRID_ZONE_4));
			countrys.Add(new countryAndGrids("France", Grid.FRENCH_GRID_RGF_93));
			countrys.Add(new countryAndGrids("Germany", Grid.DHDN, Grid.UTM_NORTH));
			countrys.Add(new countryAndGrids("Great Britain", Grid.BRITISH_GRID, Grid.UTM_NORTH));
			countrys.Add(new countryAndGrids("Ireland", Grid.IRISH_GRID));
			countrys.Add(new countryAndGrids("Italy", Grid.ITALIAN_GRID_ZONE_1, Grid.ITALIAN_GRID_ZONE_2, Grid.UTM_NORTH));
			countrys.Add(new countryAndGrids("Luxembourg", Grid.LUXEMBOURG_GRID));
			countrys.Add(new countryAndGrids("New Zealand", Grid.NZMG, Grid.NZTM));
			countrys.Add(new countryAndGrids("The Netherlands", Grid.DUTCH_GRID, Grid.UTM_NORTH));
			countrys.Add(new countryAndGrids("Norway", Grid.NORWEGIAN_GRID_ZONE_1, Grid.NORWEGIAN_GRID_ZONE_2, Grid.NORWEGIAN_GRID_ZONE_3,
				Grid.NORWEGIAN_GRID_ZONE_4, Grid.NORWEGIAN_GRID_ZONE_5, Grid.NORWEGIAN_GRID_ZONE_6, Grid.NORWEGIAN_GRID_ZONE_7, Grid.NORWEGIAN_GRID_ZONE_8,
				Grid.UTM_NORTH));
			countrys.Add(new countryAndGrids("Sweden", Grid.SWEDISH_GRID));
			countrys.Add(new countryAndGrids("Switzerland", Grid.SWISS_GRID, Grid.SWISS_GRID_LV95));
			countrys.Add(new countryAndGrids("United States", Grid.UTM_NAD_27, Grid.UTM_NAD_83, Grid.UTM_NORTH));

			// The array has the same order as the static list, so an index from GetCountryIndex
			// can select the matching entry in it.
			return (countryAndGrids[])countrys.ToArray(typeof(countryAndGrids));
		}

		/// <summary>
		/// Given a grid, this function returns which country is associated with that list
		/// of UTM zones so that we can set the country combo-box selection correctly.
		/// </summary>
		/// <param name="grid">A grid</param>
		/// <returns>The country which is associated with that grid</returns>
		public static int GetCountryIndex(Grid grid)
		{
			foreach (countryAndGrids cag in countrys)
			{
				for (int i = 0; i < cag.grids.Length; i++)
				{
					if (cag.grids[i] == grid)
					{
						// IndexOf finds cag by reference, and each entry is a distinct object, so
						// this is its position in the list.
						return countrys.IndexOf(cag);
					}
				}
			}
			// A grid listed under no country falls back to index 0, the "International" entry.
			return 0;
		}
	}
}
