/*
 * Collects satellite data from NMEA sentences into a list keyed by PRN. gtSatellite holds one
 * satellite's elevation, azimuth, SNR and used-for-fix flag. gtSatellites.Build fills the list
 * from GSV sentences, which must arrive numbered 1..N in order, and flags satellites named in GSA
 * sentences as used. m_next_message carries the expected GSV message index from one call to the
 * next, and Close or an out-of-order message clears both the list and that counter.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
	unsafe class gtSatellite : gtObject
	{
		private Int16 m_Elevation;
		private Int16 m_Azimuth;
		private Int16 m_SNR;
		private bool m_used_for_fix;

		public Int16 GetElevation() { return m_Elevation; }

		public void SetElevation(Int16 v) { m_Elevation = v; }

		public Int16 GetAzimuth() { return m_Azimuth; }

		public void SetAzimuth(Int16 v) { m_Azimuth = v; }

		public Int16 GetSNR() { return m_SNR; }

		public void SetSNR(Int16 v) { m_SNR = v; }

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetUsedForFix() { return m_used_for_fix; }

		public void SetUsedForFix([MarshalAs(UnmanagedType.U1)] bool v) { m_used_for_fix = v; }
	} // gtSatellite

	unsafe class gtSatellites : gtObject
	{
		public gtSatellites()
		{
			this.m_list = new gtLinkedList();
			this.m_next_message = 1;
		}

		private gtLinkedList m_list;
		/// <summary>
		/// Index of the GSV message Build expects next; starts at 1.
		/// </summary>
		private int m_next_message;

		public override void Close()
		{
			this.m_cleanup();
		}

		/// <summary>
		/// Returns null and records error 10004 when the list has nothing at inx; any earlier error
		/// number is cleared first.
		/// </summary>
		public gtSatellite Item(Int16 inx)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			gtSatellite gtsatellite = ((gtSatellite)this.m_list.GetByIndex(inx));
			if (gtsatellite==null) { this.m_set_err(10004/*E_INDEX_OUT_OF_BOUNDS*/, Module.ERRMSG_OUT_OF_BOUNDS); }
			return gtsatellite;
		}

		public Int16 GetCount()
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			// The list count is narrowed to Int16.
			return (Int16)this.m_list.Count();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Build(gtNmeaSentence p_sentence)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			if (p_sentence==null) { return false; }
			if (p_sentence.GetCmd()==4/*E_NMEA_CMD_GSV*/)
			{
				gtString str = p_sentence.GetField(2/*FIELD_GSV_MESG_INDEX*/);
				Int16 index;
				if (str!=null) { index = str.ToShort(); } else { index = (Int16)0; }

				if (str!=null&&str.ReleaseObject()==0) { str.__dtor(); }
				// A missing or out-of-order index restarts collection: for example, expecting 2
				// but getting 3 (or an empty field, read as 0) empties the list and resets the
				// expectation to 1.
				if (index!=this.m_next_message) { this.m_cleanup(); return false; }
				int count = p_sentence.GetCount();
				// Satellite data starts at field 4, in groups of four fields: PRN, elevation,
				// azimuth, SNR.
				int fld = 4/*FIELD_GSV_PRN_NO1*/;
				if (fld<count)
				{
					do
					{
						gtString field_gsv_prn = p_sentence.GetField(fld);
						Int16 prn;
						if (field_gsv_prn!=null) { prn = field_gsv_prn.ToShort(); } else { prn = (Int16)0; }

						if (field_gsv_prn!=null&&field_gsv_prn.ReleaseObject()==0) { field_gsv_prn.__dtor(); }
						if (prn!=(Int16)0)
						{
							gtSatellite gtsatellite = ((gtSatellite)this.m_list.GetByHandle(prn));
							// A PRN already in the list is updated in place rather than added
							// twice.
							if (gtsatellite==null) { gtsatellite = new gtSatellite(); gtsatellite.SetHandle(prn); this.m_list.Insert(gtsatellite); }
							fld = fld+1;
							gtString field_gsv_elevation = p_sentence.GetField(fld);
							Int16 elevation;
							if (field_gsv_elevation!=null) { elevation = field_gsv_elevation.ToShort(); } else { elevation = (Int16)0; }

							if (field_gsv_elevation!=null&&field_gsv_elevation.ReleaseObject()==0) { field_gsv_elevation.__dtor(); }
							gtsatellite.SetElevation(elevation);
							fld = fld+1;
							gtString field_gsv_azimuth = p_sentence.GetField(fld);
							Int16 azimuth;
							if (field_gsv_azimuth!=null) { azimuth = field_gsv_azimuth.ToShort(); } else { azimuth = (Int16)0; }

							if (field_gsv_azimuth!=null&&field_gsv_azimuth.ReleaseObject()==0) { field_gsv_azimuth.__dtor(); }
							gtsatellite.SetAzimuth(azimuth);
							fld = fld+1;
							gtString field_gsv_snr = p_sentence.GetField(fld);
							Int16 SNR;
							if (field_gsv_snr!=null) { SNR = field_gsv_snr.ToShort(); } else { SNR = (Int16)0; }

							if (field_gsv_snr!=null&&field_gsv_snr.ReleaseObject()==0) { field_gsv_snr.__dtor(); }
							gtsatellite.SetSNR(SNR);
							fld = fld+1;
							if (gtsatellite!=null&&gtsatellite.ReleaseObject()==0) { gtsatellite.__dtor(); }
						}
						else
						{
							// An empty or zero PRN skips its whole group of four fields.
							fld = fld+4;
						}
					}
					while (fld<count);
				}
				gtString str3 = p_sentence.GetField(1/*FIELD_GSV_MESG_NUM*/);
				Int16 totalMessages;
				if (str3!=null) { totalMessages = str3.ToShort(); } else { totalMessages = (Int16)0; }

				if (str3!=null&&str3.ReleaseObject()==0) { str3.__dtor(); }
				// Example: in a 3-message series, messages 1 and 2 advance the counter to 2 and
				// then 3, and message 3 of 3 returns true without advancing it.
				if (totalMessages==this.m_next_message)
				{
					return true;
				}
				this.m_next_message = this.m_next_message+1;
			}
			else if (p_sentence.GetCmd()==5/*E_NMEA_CMD_GSA*/)
			{
				// GSA lists used satellites in fields 3 to 14; PRNs not yet in the list are added, and
				// every listed one is flagged as used.
				int inx = 3/*FIELD_SATELLITE_USED_FIRST*/;
				do
				{
					gtString field_gsa_prn = p_sentence.GetField(inx);
					Int16 prn;
					if (field_gsa_prn!=null) { prn = field_gsa_prn.ToShort(); } else { prn = (Int16)0; }

					if (field_gsa_prn!=null&&field_gsa_prn.ReleaseObject()==0) { field_gsa_prn.__dtor(); }
					if (prn!=(Int16)0)
					{
						gtSatellite gtsatellite2 = ((gtSatellite)this.m_list.GetByHandle(prn));
						if (gtsatellite2==null)
						{
							gtsatellite2 = new gtSatellite(); gtsatellite2.SetHandle(prn); this.m_list.Insert(gtsatellite2);
						}
						gtsatellite2.SetUsedForFix(true);
						if (gtsatellite2!=null&&gtsatellite2.ReleaseObject()==0) { gtsatellite2.__dtor(); }
					}
					inx = inx+1;
				}
				while (inx<15/*FIELD_SATELLITE_USED_LAST*/);
			}
			return false;
		}

		/// <summary>
		/// Empties the satellite list and expects message 1 again.
		/// </summary>
		private void m_cleanup()
		{
			this.m_list.Close();
			this.m_next_message = 1;
		}
	} // gtSatellites
} // GpsToolsNET
