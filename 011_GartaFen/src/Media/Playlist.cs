using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;

using GartaFen.EditorLib;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Attributes.Type;
using GartaFen.Media.Controls;

namespace GartaFen.Media
{
	/// <summary>
	/// An object that allows you to queue up new media items in order while your script is running.
	/// </summary>
	/// <remarks>This is useful if you want a previously-playing audio
	/// to finish before a new one starts due to the user entering a region or similar.</remarks>
	[ProjectIcon("playlist.gif", "playlist32.gif")]
    [Description("An object that allows you to queue up new media items in order while your script is running. This is useful if you want a previously-playing audio to finish before a new one starts due to the user entering a region or similar.")]
	public class Playlist : BaseScriptObject, ITools, INeedsAdditionalTypes, INeedsDisposing
	{
		#region Member Variables

			private ISequenceable _currentMedia;
			private ArrayList _queue = new ArrayList();
			private bool _allowDuplicates;
			private bool _enabled = true;

			private PlaylistStatus _status;

			private Handler _onItemComplete;
			private Handler _onItemAdded;
			private Handler _onFinished;
			private Handler _onStarting;
    
			private PlaylistViewer _viewer;
			private bool _disposed;

		#endregion

		/// <summary>
		/// Initializes a new instance of the Playlist class.
		/// </summary>
		public Playlist()
		{
			this._onItemComplete = new Handler("OnItemComplete");
			this._onItemComplete.Description = "Triggered when the Now Playing item has finished";
			this._onItemComplete.Parameters = new Handler.Parameter[]{ new Handler.Parameter("mediaItem", typeof(ISequenceable), "The media item that has just finished playing") };

			this._onItemAdded = new Handler("OnItemAdded");
			this._onItemAdded.Description = "Triggered when an item is added to the playlist";
			this._onItemAdded.Parameters = new Handler.Parameter[]{ new Handler.Parameter("mediaItem", typeof(ISequenceable), "The media item that has just been added") };

			this._onFinished = new Handler("OnFinished");
			this._onFinished.Description = "Triggered when the Now Playing item completes and there are no items left in the queue";

			this._onStarting = new Handler("OnStarted");
			this._onStarting.Description = "Triggered when the playlist has finished and something is added";
		}

		/// <summary>
		/// Dispose of this object
		/// </summary>
		public void Dispose()
		{
			if (!this._disposed)
			{
				try
				{
					// Stop is called first so the current item stops and its Finished handler is
					// detached before the references are dropped; a failure there is logged so
					// disposal still completes.
					this.Stop();
				}
				catch (Exception e)
				{
					Tracer.Error("Playlist: Exception when stopping. {0}", e.Message);
				}

				// The flag is set before the viewer and queue are released, so any further call
				// does nothing even if a later step throws.
				this._disposed = true;

				if (this._viewer != null)
				{
					this._viewer.Dispose();
					this._viewer = null;
				}

				this._queue.Clear();
				this._currentMedia = null;

				// Clearing the events releases subscribers such as the viewer, so they are not
				// kept alive by this object.
				this.ItemAdded = null;
				this.Cleared = null;
				this.Skipped = null;
			}
		}
	
		#region Events

			public delegate void AddedEventHandler(IPlaylistItem item);
			public event AddedEventHandler ItemAdded;
			public event EventHandler Cleared;
			public event EventHandler Skipped;

		#endregion

		#region Public Properties

			[XmlAttribute]
			[Description("If set to false, new items will not be appended if they are already scheduled to play")]
            [Category("Settings")]
			[Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
			[TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
			public bool AllowDuplicates
			{
				get { return this._allowDuplicates; }
				set { this._allowDuplicates = value; }
			}

			[XmlAttribute]
			[Category("Settings")]
			[Description("Determines if the playlist is enabled. Set to false to stop it running, and true to start it again.")]
			[Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
			[TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
			public bool Enabled
			{
				get { return this._enabled; }
				set { this._enabled = value; }
			}

			
			[Description("The number of items waiting to be played")]
			[Category("Status")]
			public int ItemsInQueue
			{
				get { return this._queue.Count; }
			}

			[Description("The current state of the playlist")]
			[Category("Status")]
			public PlaylistStatus Status
			{
				get { return this._status; }
			}

			[Description("The media item that is currently playing. Will be null if no item is playing")]
			public ISequenceable NowPlaying
			{
				get { return this._currentMedia; }
			}

		#endregion

		#region Event Handlers

			[Browsable(false)]
			public Handler OnItemComplete
			{
				get { return this._onItemComplete; }
				// Only the script code is copied, so the handler's name, description and
				// parameters set in the constructor are kept.
				set { this._onItemComplete.Code = value.Code; }
			}

			[Browsable(false)]
			public Handler OnItemAdded
			{
				get { return this._onItemAdded; }
				set { this._onItemAdded.Code = value.Code; }
			}
			
			[Browsable(false)]
			public Handler OnStarted
			{
				get { return this._onStarting; }
				set { this._onStarting.Code = value.Code; }
			}

			[Browsable(false)]
			public Handler OnFinished
			{
				get { return this._onFinished; }
				set { this._onFinished.Code = value.Code; }
			}

		#endregion

		#region Public Methods

			/// <summary>
			/// Add a new piece of media (e.g. audio, video, sequence, image) to the playlist. 
			/// This media will be played when all of the other media currently in the queue has finished
			/// </summary>
			/// <param name="mediaIn">The media item to add</param>
			[Description("Add a new piece of media (e.g. audio, video, sequence, image) to the playlist. This media will be played when all of the other media currently in the queue has finished")]
			public void Add([Description("The media item to add")] BaseScriptObject mediaIn)
			{
				if (mediaIn != null)
				{
					if (mediaIn is IPlaylistItem)
					{
						IPlaylistItem item = mediaIn as IPlaylistItem;
						if (!AllowDuplicates)
						{
							// The current item counts as a duplicate only while the playlist is
							// active; once Dormant, the last played item may be queued again even
							// with duplicates disallowed.
							if(this._queue.Contains(item) || ((object)this._currentMedia==(object)item && this._status != PlaylistStatus.Dormant))
							{
								Tracer.Information("Playlist: '{0}' is a duplicate. Ignoring", item.Name);
								return;
							}
						}
						
						// put it in the queue
						this._queue.Add(item);

						// notify the helper!
						if (this.ItemAdded != null) ItemAdded(item);

						Tracer.Information("Playlist: '{0}' added. {1} queued", item.Name, this.ItemsInQueue);

						// Playback starts only from Dormant; while Paused or Stopped the item just
						// waits in the queue until the current item ends or Skip is called.
						if (this._enabled && this._status==PlaylistStatus.Dormant)
						{
							// OnStarted fires before Skip, so its handler runs before the first
							// item plays, and OnItemAdded fires after playback has already begun.
							this.OnStarted.Invoke(this, new object[0]);
							this.Skip(); // go!
						}

						this.OnItemAdded.Invoke(this, new object[]{ item });
						EaselEvents.RefreshScriptObject(this);
					}
					else
					{
						Tracer.Warning("Playlist: Can't add '{0}' to the list, is a {1}. Images, Videos, Audios, etc are supported.", mediaIn.Name, mediaIn.GetType().Name);
					}
				}
			}

			/// <summary>
			/// Adds a new media to the playlist only if it has not yet been played to the end
			/// </summary>
			/// <param name="mediaIn">The media item to add</param>
			[Description("Adds a new media to the playlist only if it has not yet been played to the end")]
			public void AddIfNotPlayed([Description("The media item to add")] BaseScriptObject mediaIn)
			{
				if (mediaIn != null)
				{
					if (mediaIn is ISequenceable)
					{
						ISequenceable sequencable = mediaIn as ISequenceable;
						// Items already played to the end are skipped; anything not played is
						// passed to Add, which still applies the duplicate check and the
						// IPlaylistItem requirement.
						if (!sequencable.Played)
						{
							try 
							{
								// The cast succeeds whenever mediaIn itself was passed in, as it
								// is already a BaseScriptObject; the catch only matters if that
								// ever changes.
								this.Add((BaseScriptObject)sequencable);
							}
							catch (InvalidCastException)
							{
								Tracer.Warning("Playlist: {0} is not a BaseScriptObject", sequencable.Name);
							}
						}
						else
						{
							Tracer.Debug("Playlist: '{0}' already played", sequencable.Name);
							return;
						}
					}
					else
					{
                        Tracer.Warning("Playlist: Can't AddIfNotPlayed '{0}' as it is a {1}. Audios, Videos, etc are supported but not Images", mediaIn.Name, mediaIn.GetType().Name);
					}
				}
			}

			/// <summary>
			/// Clear all media items in the queue. This will not stop the currently-playing media item. 
			/// If you perform a Clear, then an Add while an audio is playing, your new audio will be played 
			/// after the current one finishes
			/// </summary>
			[Description("Clear all media items in the queue. This will not stop the currently-playing media item.  "+
							"If you perform a Clear, then an Add while an audio is playing, your new audio will be played "+
							"after the current one finishes")]
			public void Clear()
			{
				// Only waiting items are removed; the current item keeps playing and will still
				// advance to anything added afterwards.
				this._queue.Clear();

				Tracer.Information("Playlist: Cleared");
				EaselEvents.RefreshScriptObject(this);
				if (this.Cleared != null) this.Cleared(this, EventArgs.Empty);
			}

			/// <summary>
			/// Pauses the current media item. Resume it with the Resume action
			/// </summary>
			[Description("Pauses the current media item. Resume it with the Resume action")]
			public void Pause()
			{
				if (this._currentMedia != null)
				{
					this._currentMedia.Pause();
					// The status becomes Paused even if it was Dormant, which then lets Resume
					// replay the last item.
					this.SetStatus(PlaylistStatus.Paused);
				}
			}
			
			/// <summary>
			/// Resumes the current media item. If the item is paused, playback will continue from the point where 
			/// it was paused.  If the item was stopped, playback will start again from the beginning
			/// </summary>
			[Description("Resumes the current media item. If the item is paused, playback will continue from the point where "+
							"it was paused.  If the item was stopped, playback will start again from the beginning")]
			public void Resume()
			{
				if (this._currentMedia != null)
				{
					switch (this._status)
					{
						case PlaylistStatus.Paused:
						case PlaylistStatus.Stopped:
							// The status is set to Playing before Play so that a refresh triggered
							// by Play shows the new state.
							this.SetStatus(PlaylistStatus.Playing);
							this._currentMedia.Play();
							this._currentMedia.Finished -= new EventHandler(this.Media_Ended); // remove first to ensure we don't add twice
							this._currentMedia.Finished += new EventHandler(this.Media_Ended);
							break;
						case PlaylistStatus.Dormant:
							Tracer.Debug("Playlist: Can only resume a paused or stopped media item");
							break;
						case PlaylistStatus.Playing:
							Tracer.Debug("Playlist: Can't resume already playing item");
							break;
					}
				}
			}

			/// <summary>
			/// Stops the current media item. The next item will NOT be played. Calling Resume will play 
			/// the current media from the beginning.
			/// </summary>
			[Description("Stops the current media item. The next item will NOT be played. Calling Resume will play "+
							"the current media from the beginning.")]
			public void Stop()
			{
				if (this._currentMedia != null)
				{
					this._currentMedia.Stop();
					// Detaching here keeps a stopped item from advancing the playlist if it later
					// raises Finished.
					this._currentMedia.Finished -= new EventHandler(this.Media_Ended);
					this.SetStatus(PlaylistStatus.Stopped);
				}
			}
			
			/// <summary>
			/// Plays the next media item in the queue. If a media item is currently playing, it will be stopped.
			/// </summary>
			[Description("Plays the next media item in the queue. If a media item is currently playing, it will be stopped.")]
			public void Skip()
			{
				// Skipping with an empty queue ends the playlist through Finished, which stops the
				// current item and fires OnFinished.
				if (this._queue.Count > 0)
				{
					this.Stop();

					// remove any non-playable items (e.g. images) from the list and show them
					while (this._queue.Count > 0)
					{
						object item = this._queue[0];
						
						// Items that can be shown but not sequenced have no Finished event to wait
						// on, so they are shown immediately and dropped, and each one raises
						// Skipped.
						if (item is IShowable && !(item is ISequenceable))
						{
							IShowable showable = item as IShowable;
							Tracer.Information("Playlist: Showing '{0}'", showable.Name);
							showable.Show();

							this._queue.Remove(showable);
							if (this.Skipped != null) Skipped(this, EventArgs.Empty);
						}
						else
						{
							// found something playable
							break;
						}
					}
				
					// if there's still things to play
					if (this._queue.Count > 0)
					{
						// A queued item that is neither showable nor sequenceable becomes a null
						// current media; the status is still set to Playing, but nothing will ever
						// end it.
						this._currentMedia = this._queue[0] as ISequenceable;
						// Remove takes out the first equal entry, which is index 0 here, so with
						// duplicates allowed only the head copy is taken.
						this._queue.Remove(this._currentMedia);
						this.SetStatus(PlaylistStatus.Playing);

						if (this._currentMedia != null)
						{
							Tracer.Information("Playlist: Playing '{0}'", this._currentMedia.Name, this.ItemsInQueue);
							// Detaching before attaching keeps exactly one Media_Ended
							// subscription, so an item that is replayed does not advance the
							// playlist twice.
							this._currentMedia.Finished -= new EventHandler(this.Media_Ended); // remove first to ensure we don't add twice
							this._currentMedia.Finished += new EventHandler(this.Media_Ended);
							this._currentMedia.Play();
						}
						else
						{
							Tracer.Error("Playlist: Null media in the queue");
						}

						if (this.Skipped != null) Skipped(this, EventArgs.Empty);
					}
					else
					{
						// nothing playable left on the queue so call finished!
						this.Finished();
					}
				}
				else
				{
					// queue is empty so call finished
					this.Finished();
				}
			}

		#endregion

		#region Private Methods

			private void SetStatus(PlaylistStatus status)
			{
				this._status = status;
				EaselEvents.RefreshScriptObject(this);
			}
			
			private void Media_Ended(object sender, EventArgs e)
			{
				ISequenceable sequenceable = sender as ISequenceable;

				// stop this one properly so that it tidies itself up
				this.Stop();

				if (sequenceable != null)
				{
					this.OnItemComplete.Invoke(this, new object[]{ sequenceable });
					
					// When disabled, the playlist does not advance; a non-empty queue is left
					// Dormant, so the next Add sees Dormant but only restarts once Enabled is true
					// again.
					if (this._enabled)
						this.Skip();
					else
						if (this._queue.Count == 0)
							this.Finished();
						else
							this.SetStatus(PlaylistStatus.Dormant);
				}
				else
				{
					// A sender that is not an ISequenceable gives no item to report, so the
					// playlist just goes Dormant without firing OnItemComplete or advancing.
					this.SetStatus(PlaylistStatus.Dormant);
				}
			}

			private void Finished()
			{
				this.Stop();

				// kill the queue first - buggy if we're added from the event
				this._queue = new ArrayList();
				
				// The status is written directly, not through SetStatus, so the single refresh
				// call below covers both the queue and the status change.
				this._status = PlaylistStatus.Dormant;

				Tracer.Information("Playlist: Finished");
				EaselEvents.RefreshScriptObject(this);
				
				// call the event
				this._onFinished.Invoke(this, new object[0]);
				if (this.Skipped != null) this.Skipped(this, EventArgs.Empty);
			}

			/// <summary>
			/// this is used by Easel to display additional types in the XML file that we are not using elsewhere
			/// </summary>
			/// <returns>an array of additional types to serialize</returns>
			[Browsable(false)]
			public Type[] GetAdditionalTypes()
			{
				// PlaylistStatus is listed so it can be serialized even though no serialized
				// property refers to it directly.
				return new Type[]{ typeof(PlaylistStatus) };
			}
		
		#endregion

		#region ITools Implementation

			/// <summary>
			/// the control that appears on the client
			/// </summary>
			[Browsable(false)]
			public Control GadgetControl
			{
				get
				{
					// The viewer is created lazily and shared with ClientControl, so both
					// properties return the same instance.
					if (this._viewer == null)
					{
						this._viewer = new PlaylistViewer();
                        this._viewer.Playlist = this;
					}

					return this._viewer;
				}
			}

			/// <summary>
			/// the control that appears in the emulator window
			/// </summary>
			[Browsable(false)]
			public Control EmulatorControl
			{			
				get
				{
					return null;
				}
			}

		
			/// <summary>
			/// the control that appears in the editor
			/// </summary>
			[Browsable(false)]
			public Control EditorControl
			{			
				get
				{
					return null;
				}
			}
	
			/// <summary>
			/// the control that appears on the client
			/// </summary>
			/// <remarks>
			/// IMPORTANT: A control can only have one parent, so we have to make a new one
			/// we're still using the same instance of PlaylistViewer class though
			/// </remarks>
			[Browsable(false)]
			public Control ClientControl
			{
				get
				{
					if (this._viewer == null)
					{
						this._viewer = new PlaylistViewer();
						this._viewer.Playlist = this;
					}

					return this._viewer;
				}
			}

		#endregion
	}
}
