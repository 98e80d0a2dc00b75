using System.ComponentModel;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.EditorLib;

namespace GartaFen.Media.Flash
{
	/// <summary>
	/// Summary description for BaseFlashMovie.
	/// </summary>
	public abstract class BaseFlashMovie : RenamableScriptObject, IFileBased
	{
		private Status		_status;
		private RequiredFile _filename = new RequiredFile();

		/// <summary>
		/// Constructs a new FlashMovies object with a default unique name.
		/// </summary>
		public BaseFlashMovie() : base()
		{
		}
		/// <summary>
		/// true if this movie is currently playing
		/// </summary>
		[Description("true if this movie is currently playing")]
		[Category("Status")]
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public bool Playing
		{
			get{return _status == Status.Playing;}
		}
		/// <summary>
		/// true if this movie is currently paused
		/// </summary>
		[Editor(typeof(CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(BoolConverter))]
		[Category("Status")]
		[Description("true if this movie is currently paused")]
		public bool Paused
		{
			get{return _status == Status.Paused;}
		}
		/// <summary>
		/// The filename of the flash movie file
		/// </summary>
		[Description("The filename of the flash movie file")]
		public RequiredFile Datafile
		{
			get
			{
				return _filename;
			}
			set
			{
				_filename = value;
			}
		}
		/// <summary>
		/// Starts playback of this flash movie
		/// </summary>
		[Description("Starts playback of this flash movie")]
		public virtual void Play()
		{
			BaseFlashMovies player = GetPlayer();
			switch(_status)
			{
				case Status.Dormant:
				case Status.Paused:
				    if(player != null)
					{
						string absoluteFilename = "file://" + _filename.GetAbsolutePath(this);
						player.Play(absoluteFilename, this);
						// Status is changed only when a player was found, so with no player the
						// movie stays Dormant or Paused.
						Status = Status.Playing;
					}
					break;
			}
			if(player != null)
			{
				// Runs on every Play call, even when the movie is already playing and nothing was
				// restarted.
				player.OnActivate();
			}
		}
		/// <summary>
		/// Pauses playback of this flash movie. Call Play to resume
		/// </summary>
		[Description("Pauses playback of this flash movie. Call Play to resume")]
		public virtual void Pause()
		{
			// Only a playing movie can be paused; every other state returns early.
			switch(_status)
			{
				case Status.Dormant:
					return;
				case Status.Playing:
					break;
				case Status.Paused:
					return;
				default:
					return;
			}

			BaseFlashMovies player = GetPlayer();
			if(player != null)
			{
				player.Pause(this);
				Status = Status.Paused;
			}
		}
		/// <summary>
		/// Stops playback of this flash movie. Calling Play will start it again from the beginning
		/// </summary>
		[Description("Stops playback of this flash movie. Calling Play will start it again from the beginning")]
		public virtual void Stop()
		{
			BaseFlashMovies player = GetPlayer();
			switch(_status)
			{
				case Status.Playing:
				case Status.Paused:
					if(player != null)
					{
						player.Stop(this);
					}
					// The movie becomes Dormant even with no player, so the next Play starts it
					// over.
					Status = Status.Dormant;
					break;
				case Status.Dormant:
					break;
			}
			if(player != null)
			{
				player.OnDeactivate();
			}

		}
		protected BaseFlashMovies GetPlayer()
		{
			// Walks up the parent chain and returns the nearest BaseFlashMovies ancestor, or null
			// if there is none.
			for(IScriptObject o=Parent; o!=null; o=o.Parent)
			{
				if(o is BaseFlashMovies)
				{
					return (BaseFlashMovies)o;
				}
			}
			return null;
		}
		internal Status Status
		{
			get
			{
				return _status;
			}
			set
			{
				// Setting the same value again is skipped, so the trace only logs real changes.
				if(value != _status)
				{
					_status = value;
					Tracer.Information("Flash: Status is {0}", value);
				}
			}
		}

		internal virtual void InvokeOnFinished()
		{
		}

	}
}
