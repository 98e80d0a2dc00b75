using System;
using System.Collections.Generic;

namespace GpsToolsNET
{
	// The other halves of the public wrappers: each turns an error left on its inner object into an
	// exception carrying the library's error text, as NmeaGGA and NmeaGLL do.

	public partial class NmeaParser
	{
		private unsafe void m_check_err() { if (m_pEngine.GetErrNum() != 0) throw new Exception(new string(m_pEngine.GetErrDesc())); }

		private void m_check_disposed() { if (m_disposed) throw new ObjectDisposedException("NmeaParser"); }
	}

	public partial class Position
	{
		private unsafe void m_check_error() { if (m_gtPosition.GetErrNum() != 0) throw new Exception(new string(m_gtPosition.GetErrDesc())); }

		private static readonly Dictionary<int, WeakReference> m_by_handle = new Dictionary<int, WeakReference>();

		/// <summary>
		/// The handle by which GpsShapeNET passes this position around; new Position(Handle)
		/// wraps the same position again.
		/// </summary>
		public int Handle
		{
			get
			{
				int handle = m_gtPosition.GetHandle();
				lock (m_by_handle)
					m_by_handle[handle] = new WeakReference(m_gtPosition);
				return handle;
			}
		}

		public Position(int Handle)
		{
			WeakReference w;
			lock (m_by_handle)
				m_by_handle.TryGetValue(Handle, out w);
			m_gtPosition = w?.Target as gtPosition;
			if (m_gtPosition == null)
				throw new ArgumentException("Unknown position handle", nameof(Handle));
		}
	}

	public partial class GpsFix
	{
		private unsafe void m_check_error() { if (m_pGpsFix.GetErrNum() != 0) throw new Exception(new string(m_pGpsFix.GetErrDesc())); }
	}

	public partial class CustomGrid
	{
		private unsafe void m_check_error() { if (m_pCustomGrid.GetErrNum() != 0) throw new Exception(new string(m_pCustomGrid.GetErrDesc())); }
	}

	public partial class CustomDatum
	{
		private unsafe void m_check_error() { if (m_pCustomDatum.GetErrNum() != 0) throw new Exception(new string(m_pCustomDatum.GetErrDesc())); }
	}

	public partial class Satellites
	{
		private unsafe void m_check_err() { if (m_pSatellites.GetErrNum() != 0) throw new Exception(new string(m_pSatellites.GetErrDesc())); }
	}

	public partial class Satellite
	{
		private unsafe void m_check_err() { if (m_pSatellite.GetErrNum() != 0) throw new Exception(new string(m_pSatellite.GetErrDesc())); }
	}

	public partial class Quality
	{
		private unsafe void m_check_err() { if (m_pQuality.GetErrNum() != 0) throw new Exception(new string(m_pQuality.GetErrDesc())); }
	}

	public partial class Movement
	{
		private unsafe void m_check_err() { if (m_pMovement.GetErrNum() != 0) throw new Exception(new string(m_pMovement.GetErrDesc())); }
	}

	public partial class ComStatus
	{
		private unsafe void m_check_err() { if (m_pComStatus != null && m_pComStatus.GetErrNum() != 0) throw new Exception(new string(m_pComStatus.GetErrDesc())); }
	}

	public partial class NmeaSentence
	{
		private unsafe void m_check_error() { if (m_pNmeaSentence.GetErrNum() != 0) throw new Exception(new string(m_pNmeaSentence.GetErrDesc())); }
	}
}
