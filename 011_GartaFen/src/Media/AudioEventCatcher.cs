using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace GartaFen.Media
{
	/// <summary>
	/// Hooks onto the message handlers of this control and provides events for
	/// the stream change and stream end messages.
	/// </summary>
	public class AudioEventCatcher : Control
	{
		#region declarations
		
		/// <summary>
		/// Constant moved from the actual DLL as it does not reside in one file
		/// </summary>
		private const int FMOD_STREAM_END = 0x0900;
		
		#endregion

		#region key events

		/// <summary>
		/// hookable event when the audio stream finishes playing
		/// </summary>
		public event AudioEndedEventHandler AudioEnded;
		/// <summary>
		/// Delegate for the above event
		/// </summary>
		public delegate void AudioEndedEventHandler(IntPtr stream, bool endedByCommand);

		#endregion

		/// <summary>
		/// interrupts the base message processor to check for certain
		/// messages that define a finished level of audio stream playback
		/// </summary>
		/// <param name="m">window message</param>
		protected override void WndProc(ref Message m)
		{
			IntPtr stream;
			bool endedByCommand;

			switch ((uint)m.Msg)
			{
				// The audio library posts this message to the control's window handle, so the
				// control must exist with a handle for events to arrive.
				case FMOD_STREAM_END:
					stream = m.LParam;
					// Any positive WParam counts as ended by command; zero or negative means the
					// stream ran to its end.
					endedByCommand = m.WParam.ToInt32() > 0 ? true : false;

					if (AudioEnded != null)
						AudioEnded(stream, endedByCommand);
					break;
			}
			
			// Every message, including the handled one, still goes to the base handler.
			base.WndProc(ref m);
		}
	}
}
