using System;
using System.ComponentModel;
using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.Media.Flash
{
	/// <summary>
	/// Project item for one imported video file, played through the Flash player of the nearest
	/// Videos ancestor; it can be sequenced in a playlist or slideshow.
	/// </summary>
	[Description("A Video File")]
	[ProjectIcon("video.gif", "video32.gif")]
	[ImportFile("Video", "Import videos into the project", new string[] { "flv", "swf" }, "video.gif")]
	public class Video : BaseFlashMovie, ISequenceable, IPlaylistItem
	{
		private Handler _onFinished;
		private bool _played;

		public event EventHandler Finished;

		public Video()
		{
			_onFinished = new Handler("OnFinished");
			_onFinished.Description = "This event is triggered when the video reaches the end";
		}

		[Browsable(false)]
		public Handler OnFinished
		{
			get { return _onFinished; }
			set { _onFinished.Code = value.Code; }
		}

		[Description("true if this video has been played to the end")]
		[Category("Status")]
		public bool Played
		{
			get { return _played; }
		}

		[Browsable(false)]
		public void SetPlayed(bool value)
		{
			_played = value;
		}

		/// <summary>
		/// Called by Videos when the player has stopped at the end of this video.
		/// </summary>
		internal override void InvokeOnFinished()
		{
			if (Status != Status.Playing)
				return;
			_played = true;
			Stop();
			_onFinished.Invoke(this);
			if (Finished != null)
				Finished(this, EventArgs.Empty);
		}
	}
}
