using System;
using System.Collections;
using GpsToolsNET;

namespace MapAligner
{
	/// <summary>
	/// This class is used to provide a limited list of datums.  In many cases, it would
	/// be silly (and likely useless) to be able to select any one of 30 different datums --
	/// usually the user is in a specific locale.  To facilitate the limiting of this list
	/// a call to GetCountryIndex() can be made in conjection with a selected Datum, and the
	/// result is an index into an arraylist of Country,Datums pairs.
	/// </summary>
	public class countryAndDatums
	{
		private string _country;
		private Datum[] datums;
		/// <summary>
		/// Shared list searched by GetCountryIndex. It holds whatever BuildCountryList built last,
		/// in the same order as its returned array.
		/// </summary>
		private static ArrayList countrys;

		public string Country
		{
			get
			{
				return _country;
			}
		}

		public Datum[] Datums
		{
			get
			{
				return datums;
			}
		}

		public override string ToString()
		{
			return _country;
		}

		public countryAndDatums(string _country, params Datum[] datums)
		{
			this._country = _country;
			this.datums = datums;
		}

		/// <summary>
		/// Keep "International" first, since index 0 is the not-found answer from GetCountryIndex.
		/// Entries follow the same country order as countryAndGrids, so one index can fit both
		/// lists.
		/// </summary>
		public static countryAndDatums[] BuildCountryList()
		{
			countrys = new ArrayList();

			countrys.Add(new countryAndDatums("International", Datum.WGS84, Datum.OsGB36, Datum.TempleLLNAD27));
			countrys.Add(new countryAndDatums("Australia", Datum.GDA94, Datum.AGD66));
			countrys.Add(new countryAndDatums("Austria", Datum.BessselAustria));
			countrys.Add(new countryAndDatums("Belgium", Datum.BelgiumEuropean1950));
			// Europe1950 also appears under France and Germany. A lookup stops at the first entry
			// listing it, so it always resolves to Denmark.
			countrys.Add(new countryAndDatums("Denmark", Datum.ED50, Datum.Europe1950));
			countrys.Add(new countryAndDatums("Finland", Datum.KKJ));
			countrys.Add(new countryAndDatums("France", Datum.Europe1950, Datum.RGF93));
			countrys.Add(new countryAndDatums("Germany", Datum.DHDN, Datum.Europe1950));
			countrys.Add(new countryAndDatums("Great Britain", Datum.ED87));
			countrys.Add(new countryAndDatums("Ireland", Datum.AM1975));
			countrys.Add(new countryAndDatums("Italy", Datum.Roma1940));
			countrys.Add(new countryAndDatums("Luxembourg", Datum.Luxembourg1930));
			countrys.Add(new countryAndDatums("New Zealand", Datum.NZGD, Datum.NZGD2000));
			countrys.Add(new countryAndDatums("The Netherlands", Datum.AmersfoortRD));
			countrys.Add(new countryAndDatums("Norway", Datum.EuropeanDatum32));
			countrys.Add(new countryAndDatums("Sweden", Datum.RT90));
			countrys.Add(new countryAndDatums("Switzerland", Datum.Swiss1903LV03));
			countrys.Add(new countryAndDatums("United States", Datum.NAD27, Datum.NAD83, Datum.HPGN, Datum.WGS00,
				Datum.WGS72));

			return (countryAndDatums[])countrys.ToArray(typeof(countryAndDatums));
		}

		/// <summary>
		/// Returns the position of the first country whose list contains the datum. WGS84 and
		/// OsGB36 therefore resolve to 0, not to a later country.
		/// </summary>
		public static int GetCountryIndex(Datum datum)
		{
			foreach (countryAndDatums cad in countrys)
			{
				for (int i = 0; i < cad.datums.Length; i++)
				{
					if (cad.datums[i] == datum)
					{
						return countrys.IndexOf(cad);
					}
				}
			}
			// A datum listed under no country falls back to index 0, "International".
			return 0;
		}
	}
}
