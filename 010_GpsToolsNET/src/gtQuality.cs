/*
 * Holds the position, horizontal and vertical dilutions of precision. The constructor reads them
 * from a GSA sentence and GetSentence writes them back into one, using fields 15, 16 and 17 for
 * PDOP, HDOP and VDOP in both directions.
 */
namespace GpsToolsNET
{
	unsafe class gtQuality : gtObject
	{
		/// <summary>
		/// The dilutions of precision of a GSA sentence; other sentences give zeros.
		/// </summary>
		public gtQuality(gtNmeaSentence sentence)
		{
			if (sentence != null && sentence.GetCmd() == 5/*E_NMEA_CMD_GSA*/)
			{
				// Each missing field reads as 0.
				gtString pdop = sentence.GetField(15), hdop = sentence.GetField(16), vdop = sentence.GetField(17);
				m_PDOP = pdop != null ? pdop.ToDouble() : 0;
				m_HDOP = hdop != null ? hdop.ToDouble() : 0;
				m_VDOP = vdop != null ? vdop.ToDouble() : 0;
			}
		}

		private double m_HDOP;
		private double m_VDOP;
		private double m_PDOP;

		/// <summary>
		/// Reading resets any pending error number before returning the stored value.
		/// </summary>
		public double GetHDOP()
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			return m_HDOP;
		}

		public double GetVDOP()
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			return m_VDOP;
		}

		public double GetPDOP()
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			return m_PDOP;
		}

		public void SetHDOP(double v)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			this.m_HDOP = v;
		}

		public void SetVDOP(double v)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			this.m_VDOP = v;
		}

		public void SetPDOP(double v)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			this.m_PDOP = v;
		}

		/// <summary>
		/// Writes the three values only into a GSA sentence; any other sentence, or null, is left
		/// as it is. Each value is formatted by gtString(value, 1), and the temporary string is
		/// released after SetField.
		/// </summary>
		public void GetSentence(gtNmeaSentence to_build)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			if (to_build!=null&&to_build.GetCmd()==5/*E_NMEA_CMD_GSA*/)
			{
				gtString hdop_str = new gtString(this.m_HDOP, 1);
				to_build.SetField(16/*FIELD_LEVEL_OF_ACCURACY_HOR*/, hdop_str);
				if (hdop_str!=null&&hdop_str.ReleaseObject()==0) { hdop_str.__dtor(); }
				gtString vdop_str = new gtString(this.m_VDOP, 1);
				to_build.SetField(17/*FIELD_LEVEL_OF_ACCURACY_VERT*/, vdop_str);
				if (vdop_str!=null&&vdop_str.ReleaseObject()==0) { vdop_str.__dtor(); }
				gtString pdop_str = new gtString(this.m_PDOP, 1);
				to_build.SetField(15/*FIELD_LEVEL_OF_ACCURACY_POS*/, pdop_str);
				if (pdop_str!=null&&pdop_str.ReleaseObject()==0) { pdop_str.__dtor(); }
			}
		}
	} // gtQuality
} // GpsToolsNET
