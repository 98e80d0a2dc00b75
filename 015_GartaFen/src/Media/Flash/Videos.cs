/*
 * Plays video movies through the inherited Flash control and detects when one ends by polling.
 * Play starts a 400 ms Windows Forms timer and Pause stops it. On each tick the code asks the
 * ActiveX control whether it is still playing, and once it is not, the movie is rewound, polling
 * stops and the current movie's finished event is raised. Items serialize as VideoObjects, holding
 * Video objects grouped in VideoFolders, and ScaleMode is kept out of XML and the property grid.
 */
namespace GartaFen.Media.Flash
{
	using System;
	using System.Drawing.Drawing2D;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using GartaFen.Attributes.Type;
	using GartaFen.Core;
	using GartaFen.Core.Interfaces;
	using GartaFen.Core.Collections;
	using GartaFen.EditorLib;

	using System.ComponentModel;

	[ProjectIcon("videos.gif", "videos32.gif")]
	[Description("Allows the playback of video files in your mediascape")]
	public class Videos : BaseFlashMovies
	{
		[XmlIgnore]
		[Browsable(false)]
		public override ScaleModes ScaleMode
		{
			get
			{
				return base.ScaleMode;
			}
			set
			{
				base.ScaleMode = value;
			}
		}
		private System.Windows.Forms.Timer _timer;

		[XmlElement("VideoObjects")]
		[Browsable(false)]
		public override GartaFen.Core.Collections.NotifyArrayList Items
		{
			get
			{
				return base.Items;
			}
			set
			{
				base.Items = value;
			}
		}

		[Browsable(false)]
		public override Type ItemType
		{
			get
			{
				return typeof(Video);
			}
		}

		[Browsable(false)]
		public override Type GroupType
		{
			get
			{
				return typeof(VideoFolder);
			}
		}

		internal override void Play( string moviePath, BaseFlashMovie movie )
		{
			base.Play( moviePath, movie );
			StartTimer();
		}

		private void StartTimer()
		{
			// The timer is created on first play and then reused, so the Tick handler is attached
			// only once.
			if ( this._timer == null )
			{
				this._timer = new System.Windows.Forms.Timer();
				this._timer.Interval = 400;
				this._timer.Tick += new EventHandler(Timer_Tick);
			}
			this._timer.Enabled = true;
		}

		internal override void Pause( BaseFlashMovie movie )
		{
			base.Pause (movie);
			this.StopTimer();
		}

		private void StopTimer()
		{
			// Before Play has run the timer is null, and there is nothing to stop.
			if ( this._timer != null )
				this._timer.Enabled = false;
		}

		private void Timer_Tick( object sender, EventArgs e )
		{
			// Both the control and a current movie must exist, because a tick can arrive before
			// either is set.
			if ( this.FlashActiveX != null && _currentFlashMovie != null )
			{
				bool isPlaying = this.FlashActiveX.IsPlaying();
				if ( !isPlaying )
				{
					this.FlashActiveX.Rewind();
					// Fires once; the timer stops here and a handler that plays again restarts it.
					this.StopTimer();
					this._currentFlashMovie.InvokeOnFinished();
				}
			}
		}

		public override void Dispose()
		{
			base.Dispose ();

			if ( this._timer != null )
			{
				this._timer.Enabled = false;
				this._timer.Tick -= new EventHandler(Timer_Tick);
				this._timer.Dispose();
				this._timer = null;
			}
		}
	}
}
