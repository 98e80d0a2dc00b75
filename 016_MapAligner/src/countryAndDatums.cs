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
		/// Entries follow the same country order as countryAndGrids, which has no Denmark (no
		/// Danish zone grid has a GpsToolsNET counterpart), so one index fits both lists only up
		/// to Belgium.
		/// </summary>
		public static countryAndDatums[] BuildCountryList()
		{
			countrys = new ArrayList();

			countrys.Add(new countryAndDatums("International", Datum.WGS_84, Datum.OSGB_36));
			countrys.Add(new countryAndDatums("Australia", Datum.GDA_94));
			countrys.Add(new countryAndDatums("Austria", Datum.MGI));
			countrys.Add(new countryAndDatums("Belgium", Datum.ED_50));
			// ED_50 also appears under Belgium, France, Germany and Norway. A lookup stops at the
			// first entry listing it, so it always resolves to Belgium.
			countrys.Add(new countryAndDatums("Denmark", Datum.ED_50_DENMARK, Datum.ED_50));
			countrys.Add(new countryAndDatums("Finland", Datum.FINLAND_HAYFORD));
			countrys.Add(new countryAndDatums("France", Datum.ED_50, Datum.ETRS_89));
			countrys.Add(new countryAndDatums("Germany", Datum.DHDN_RAUENBERG, Datum.ED_50));
			countrys.Add(new countryAndDatums("Great Britain"));
			countrys.Add(new countryAndDatums("Ireland", Datum.IRELAND_65));
			countrys.Add(new countryAndDatums("Italy", Datum.ROME_40));
			countrys.Add(new countryAndDatums("Luxembourg", Datum.LUREF));
			countrys.Add(new countryAndDatums("New Zealand", Datum.NZGD_49, Datum.NZGD_2000));
			countrys.Add(new countryAndDatums("The Netherlands", Datum.AMERSFOORT));
			countrys.Add(new countryAndDatums("Norway", Datum.ED_50));
			countrys.Add(new countryAndDatums("Sweden", Datum.RT_90));
			countrys.Add(new countryAndDatums("Switzerland", Datum.CH_1903_PLUS));
			countrys.Add(new countryAndDatums("United States", Datum.NAD_27_US_CONUS, Datum.NAD_83, Datum.WGS_72));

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
