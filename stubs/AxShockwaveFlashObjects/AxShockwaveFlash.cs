// Plain stand-in for the Shockwave Flash ActiveX control (AxShockwaveFlashObjects.AxShockwaveFlash):
// Mono hosts no ActiveX and no Flash player can be had. The control plays nothing: it keeps the
// movie, its settings and the variables set on it, shows the movie's name, and reports a loaded
// movie as ready (state 4) with its progress at 100; a movie plays until it is stopped. A movie's own FSCommand calls never come.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
	public class _IShockwaveFlashEvents_FSCommandEvent
	{
		public string command;
		public string args;

		public _IShockwaveFlashEvents_FSCommandEvent(string command, string args)
		{
			this.command = command;
			this.args = args;
		}
	}

	public class _IShockwaveFlashEvents_OnReadyStateChangeEvent
	{
		public int newState;

		public _IShockwaveFlashEvents_OnReadyStateChangeEvent(int newState)
		{
			this.newState = newState;
		}
	}

	public class _IShockwaveFlashEvents_OnProgressEvent
	{
		public int percentDone;

		public _IShockwaveFlashEvents_OnProgressEvent(int percentDone)
		{
			this.percentDone = percentDone;
		}
	}

	public delegate void _IShockwaveFlashEvents_FSCommandEventHandler(object sender, _IShockwaveFlashEvents_FSCommandEvent e);
	public delegate void _IShockwaveFlashEvents_OnReadyStateChangeEventHandler(object sender, _IShockwaveFlashEvents_OnReadyStateChangeEvent e);
	public delegate void _IShockwaveFlashEvents_OnProgressEventHandler(object sender, _IShockwaveFlashEvents_OnProgressEvent e);

	public class AxShockwaveFlash : Control
	{
		private string _movie = "";
		private bool _playing;
#pragma warning disable 67
		private readonly Hashtable _variables = new Hashtable();

		public event _IShockwaveFlashEvents_FSCommandEventHandler FSCommand;
		public event _IShockwaveFlashEvents_OnReadyStateChangeEventHandler OnReadyStateChange;
		public event _IShockwaveFlashEvents_OnProgressEventHandler OnProgress;
#pragma warning restore 67

		public string Movie
		{
			get { return _movie; }
			set { _movie = value ?? ""; _playing = _movie.Length > 0; Invalidate(); }
		}

		public bool Loop { get; set; }
		public bool Menu { get; set; }
		public int ScaleMode { get; set; }

		public void LoadMovie(int layer, string url)
		{
			Movie = url;
			if (OnProgress != null)
				OnProgress(this, new _IShockwaveFlashEvents_OnProgressEvent(100));
			if (OnReadyStateChange != null)
				OnReadyStateChange(this, new _IShockwaveFlashEvents_OnReadyStateChangeEvent(4));
		}

		public void Rewind() { }

		public void Play() { _playing = _movie.Length > 0; }

		public void StopPlay() { _playing = false; }

		public void Stop() { _playing = false; }

		public bool IsPlaying() { return _playing; }

		public void SetVariable(string name, string value) { _variables[name] = value; }

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawString(System.IO.Path.GetFileName(_movie), Font, BackColor.GetBrightness() < 0.5f ? Brushes.White : Brushes.Black, 2, 2);
			base.OnPaint(e);
		}
	}
}
