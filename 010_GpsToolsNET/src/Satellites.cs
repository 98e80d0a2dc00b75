/*
 * Read-only view of a gtSatellites collection. Item makes a new Satellite wrapper on every call.
 */
using System;

namespace GpsToolsNET
{
	public partial class Satellites
	{
		internal Satellites(gtSatellites v)
		{
			this.m_pSatellites = v;
		}
		
		public Satellite Item(short Index)
		{
			gtSatellite p = m_pSatellites.Item(Index);
			m_check_err();
			return new Satellite(p);
		}
		
		public short Count
		{
			get
			{
				short ret = m_pSatellites.GetCount();m_check_err();
				return ret;
			}
		}

		gtSatellites m_pSatellites;
	}
}
