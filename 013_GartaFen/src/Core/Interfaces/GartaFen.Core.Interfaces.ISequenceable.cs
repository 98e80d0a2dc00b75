using System;

namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// A player object that can be played (can be only played, stopped and then paused again)
	/// </summary>
	public interface ISequenceable : IPlaylistItem
	{
		/// <summary>
		/// Plays from where it is usually stopped
		/// </summary>
		void Play();

		/// <summary>
		/// Stops it and resets it to the start
		/// </summary>
		void Stop();
		
		/// <summary>
		/// Pauses it so that it can be resumed later (by calling Play)
		/// </summary>
		void Pause();

		/// <summary>
		/// Name of this ISequenceable
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Set to true if this has been visited during the progress of a main Sequence
		/// </summary>
		[System.ComponentModel.Browsable( false )]
		void SetPlayed( bool value );

		/// <summary>
		/// True if it has been played (is set to false by Stop)
		/// </summary>
		bool Played { get; }

		/// <summary>
		/// true if it's playing
		/// </summary>
		bool Playing { get; }

		/// <summary>
		/// Whether the object is paused - to try and fix bugs where Play doesn't start playing
		/// </summary>
		bool Paused { get; }

		/// <summary>
		/// Raised when Playing has finished
		/// </summary>
		event System.EventHandler Finished;
	}
}
