/*
 * States a playlist can be in: dormant, playing, stopped or paused.
 */
namespace GartaFen.Media
{
	public enum PlaylistStatus
	{
		Dormant,
		Playing,
		Stopped,
		Paused
	}
}
