using System;
using GartaFen.Network;

namespace GartaFen.Device
{
	/// <summary>
	/// Network connection Type
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "wlan")]
public enum ConnectionType
	{
		/// <summary>
		/// 802.11 wlan
		/// </summary>
		wlan,

		/// <summary>
		/// Cellular connection
		/// </summary>
		cellular,

		/// <summary>
		/// Active sync connection
		/// </summary>
		activesync,

		/// <summary>
		/// Don't know
		/// </summary>
		other
	}

}
