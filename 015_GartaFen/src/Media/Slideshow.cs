namespace GartaFen.Media{using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	using GartaFen.Attributes.Type;
	using GartaFen.Core;
	using GartaFen.Core.Collections;
	using GartaFen.Core.Interfaces;
	using Form=System.Windows.Forms.Form;
	using GartaFen.Transactions;
	using GartaFen.Core.Utils;
	using GartaFen.EditorLib;
	using GartaFen.Editor;
	using Size=System.Drawing.Size;

	/// <summary>
	/// Shows visual objects at set times during playback. With an Audio, the audio's Finished event
	/// ends the show. Without one, _endTimer ends it after EndTime seconds.
	/// </summary>
	[ProjectIcon("slideshow.gif","slideshow32.gif")]
	[Description("Allows you to show images (and other visual objects) at particular times while playing an audio soundtrack")]
	public class Slideshow: RenamableScriptObject, ISequenceable,IPlaylistItem,INeedsDisposing,IEditorCommands,IMedia
	{
		private string _audioName="";
		private Audio _audio;
		private Handler _onFinished;
		private NotifyArrayList _visualObjects=new NotifyArrayList();
		private bool _playing;
		private bool _paused;
		private bool _played;
		private bool _disposed;
		private long _elapsedTimeInMilliSec;
		private VisualObject _currentvisualObject;
		private VisualObject _nextvisualObject;
		private VisualObject _lastVisualObject;
		private Timer _endTimer;
		private Timer _timer=new Timer();

		public event EventHandler Finished;

		/// <summary>
		/// These are static events, so they keep this instance reachable until Dispose unsubscribes
		/// them.
		/// </summary>
		public Slideshow()
		{	
			_onFinished = new Handler("OnFinished");
			_onFinished.Description="Triggered when the slide show reaches the end of the audio file. This is not triggered if "
															+"you stop the slideshow by calling its stop action.";

			_visualObjects.Added += new NotifyArrayList.ArrayListEventHandler(_visualObjects_Added);
			_timer.Tick += new EventHandler(_timer_Tick);

			MediascapeManager.Loaded += new MediascapeManager.MediascapeEventHandler(MediascapeManager_ScriptLoaded);

			AddRemoveEdit.RemovingItem += new GartaFen.Transactions.AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_RemovingItem);
			RenameEdit.RenamedItem += new GartaFen.Transactions.RenameEdit.RenamingItemEventHandler(RenameEdit_RenamedItem);
		}

		public void Dispose()
		{

			if(!_disposed)
			{
				_disposed = true;

				if(null!=_endTimer)
				{
					_endTimer.Enabled = false;
					_endTimer.Tick -= new EventHandler(EndTimer_Tick);
					_endTimer.Dispose();
					_endTimer = null;
				}

				_timer.Enabled = false;
				_timer.Tick -= new EventHandler(_timer_Tick);
				_timer.Dispose();
				_timer = null;

				Audio = null;

				MediascapeManager.Loaded -= new MediascapeManager.MediascapeEventHandler(MediascapeManager_ScriptLoaded);

				AddRemoveEdit.RemovingItem -= new GartaFen.Transactions.AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_RemovingItem);
				RenameEdit.RenamedItem -= new GartaFen.Transactions.RenameEdit.RenamingItemEventHandler(RenameEdit_RenamedItem);
			}
		}

		private void EndTimer_Tick(object sender, EventArgs e)
		{
			if(null!=_endTimer && !_disposed)
			{
				_endTimer.Enabled = false;
			}

			Audio_Finished(sender,e);
		}

		//This is used internally to check that the audio to use is known to the slideshow.
		[ScriptObjectReference]
		[System.Xml.Serialization.XmlAttribute()]
		[Browsable(false)]
		public string AudioName 
		{ 
			get{return _audioName;} 
			set{ 
				// Skips only when the name is unchanged and the resolved Audio still has that
				// name. A renamed audio is looked up again.
				if(_audioName==value && null!=_audio && _audio.Name==value)
				{
					return;
				}
				_audioName=value;
				// During loading there is no Mediascape yet. MediascapeManager_ScriptLoaded
				// resolves the name later.
				if(null!=MediascapeManager.Mediascape)
				{			
					FindAudio();}
				}
		}

		[Browsable(true)]
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(CheckBoxBoolEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Description("True if the slide show is currently paused.")]
		[Category("Status")]
		public bool Paused { get{return _paused;}}
		
		[Browsable(true)]
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(CheckBoxBoolEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Description("True if the slide show is currently playing.")]
		[Category("Status")]
		public bool Playing { get{return _playing;}}

		[Description("Gets a value indicating if this media object has ever been played all the way through")]
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(CheckBoxBoolEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Status")]
		public bool Played{get{return _played;}}
	
		[Browsable(true)]
		[Description("How much of the slideshow has elapsed in seconds.")]
		[Category("Status")]
		public double ElapsedTime
		{
			get
			{
				// Reading this adds the ticks since the last check. The getter changes state, just
				// like ElapsedTimeInMilliSec.
				if(_playing)
				{
					_elapsedTimeInMilliSec+=Environment.TickCount-_lastTimeCheck;
					_lastTimeCheck=Environment.TickCount;
				}

				// Rounds to two places with to-even rounding, so 12345 ms reads as 12.34.
				decimal r=Decimal.Round(((decimal)_elapsedTimeInMilliSec)/1000,2);

				return (double)r;
			}
		}

		private long _lastTimeCheck = Environment.TickCount;

		[Description("Call this action to play the slideshow.")]
		public void Play()
		{		
			if(_disposed)
			{
				return;
			}

			// Reset only when starting or resuming. If already playing, resetting would drop the
			// time not yet added to _elapsedTimeInMilliSec.
			if(!_playing)
			{
				_lastTimeCheck = Environment.TickCount;
			}

			// Only a video that Pause paused goes on; one that had finished is not played again.
			if(_paused && null!=_currentvisualObject && null!=_currentvisualObject.Video && _currentvisualObject.Video.Paused)
			{
				_currentvisualObject.Video.Play();
			}

			_playing=true;
			_paused=false;

			if(null!=Audio)
			{
				Audio.Play();
			}
			else
			{
				//There is no audio.
				if(null==_endTimer)
				{
					_endTimer = new Timer();
					_endTimer.Tick += new EventHandler(EndTimer_Tick);
				}

				// The part of EndTime not yet played is used: EndTime 10 after 4000 ms gives 6000 ms.
				// Timer.Interval rejects zero or less, so at least 1 ms is used.
				_endTimer.Interval = (int)Math.Max(1,(long)_endTime*1000-ElapsedTimeInMilliSec);

				_endTimer.Enabled=true;
			}

			// The loop assumes _visualObjects is sorted by start time. From a fresh start, the
			// earliest item already due is picked. When resuming, an already queued
			// _nextvisualObject is kept.
			long et=ElapsedTimeInMilliSec;

			//Find the first visual object after the current time that has not yet been displayed thus far.

			foreach(VisualObject o in _visualObjects)
			{
				if(o.StartTimeInMilliSec < et)
				{
					if(null!=_currentvisualObject)
					{
						continue;
					
					}

					_nextvisualObject=o;
					break;
				}
				else
				{
					if( o.StartTimeInMilliSec >= et && null == _nextvisualObject)
					{
						_nextvisualObject=o;
						break;
					}
				}
			}

			if(null == _nextvisualObject )
			{
				return;
			}

			// Anything starting less than 9 ms from now is shown at once. With et 1000, a start of
			// 1005 gives 996 < 1000.
			if(_nextvisualObject.StartTimeInMilliSec - 9 < et)//If it is within about 10 milliseconds then display straght away
			{
				SwitchVisualObjects();
				return;
			}

			_timer.Enabled=false;
			// With a start of 4000 and et 1500, the timer fires in 2500 ms.
			_timer.Interval = (int)(_nextvisualObject.StartTimeInMilliSec-et);
			_timer.Enabled=true;
		}

		[Description("Call this action to pause the slideshow, all audio and video will be paused. Call play to resume the slideshow.")]
		public void Pause()
		{
			if(_disposed)
			{
				return;
			}

			if(_playing)
			{
				// Elapsed time must be banked before _playing is cleared, because the getters only
				// accumulate while playing.
				_elapsedTimeInMilliSec+=Environment.TickCount-_lastTimeCheck;
				_lastTimeCheck=Environment.TickCount;

				EaselEvents.RefreshScriptObject(this);
			}
	
			_paused=true;
			_playing=false;
			
			if(null!=Audio)
			{
				Audio.Pause();
			}

			if(null!=_endTimer)
			{
				_endTimer.Enabled=false;
			}

			if(null!=_currentvisualObject)
			{
				_currentvisualObject.pause();
			}

		}

		[Description("Call this action to stop the slideshow. All audio and video will be stopped. Calling play will start again from the begining.")]
		public void Stop()
		{
			if(_disposed)
			{
				return;
			}

			// Elapsed time is cleared only when the show was running or paused, so Play starts
			// from zero.
			if(_playing || _paused)
			{
				_elapsedTimeInMilliSec=0;
				_lastTimeCheck = Environment.TickCount;

				EaselEvents.RefreshScriptObject(this);
			}

			_playing=false;
			_paused=false;
			
			if(null!=Audio)
			{
				Audio.Stop();
			}

			// Disabling _endTimer keeps Finished and OnFinished from firing after an explicit
			// stop.
			if(null!=_endTimer)
			{
				_endTimer.Enabled=false;
			}

			if(null!=_currentvisualObject)
			{
				_currentvisualObject.StopAndHide();
				_currentvisualObject=null;
			}
			_nextvisualObject=null;
			_lastVisualObject=null;
			_timer.Enabled=false;
		}


		private Audio Audio
		{
			get{return _audio;}
			set
			{
				// The old audio is detached first, so only the current audio's Finished can end
				// the show.
				if(_audio==value){return;}

				if(null!=_audio)
				{
					//Detach
					_audio.Finished -= new EventHandler(Audio_Finished);
				}

				_audio=value;

				if(null!=_audio)
				{
					//Attach
					_audio.Finished += new EventHandler(Audio_Finished);
				}
			}
		}

		[Browsable(false)]
		public long ElapsedTimeInMilliSec
		{
			get
			{
				if(_playing)
				{
					_elapsedTimeInMilliSec+=Environment.TickCount-_lastTimeCheck;
					_lastTimeCheck=Environment.TickCount;
				}	

				return _elapsedTimeInMilliSec;
			}
		}

		private int _endTime =10;
		
		[System.Xml.Serialization.XmlAttribute()]
		[Description("Only used if there is no audio for this slideshow. Determines the length of the slideshow in whole seconds")]
		public double EndTime
		{
			get{return (double)_endTime;}
			// Rounds to whole seconds with to-even rounding: 2.5 becomes 2 and 3.5 becomes 4.
			set{ _endTime = (int)Math.Round(value); }
		}

		[Browsable(false)]
		public Handler OnFinished
		{
			get{return _onFinished;}	
			// Only the code is copied. The Handler instance and its description stay.
			set{_onFinished.Code=value.Code;}	
		}

		[Browsable(false)]
		[ScriptObjectReference()]
		public NotifyArrayList VisualObjects 
		{
			get{return _visualObjects;}
			// Playback walks the list in order, so an assigned list is sorted immediately.
			set{_visualObjects = value;_visualObjects.Sort();}
		}

		private void FindAudio()
		{
			if(null!=Audio)
			{
				//We might already have the right audio.
				if(Audio.Name == _audioName)
				{
					return;
				}
				else
				{
					// The previous audio is stopped and detached before a lookup by the new name.
					Audio.Stop();
					Audio=null;
				}
			}

			if(_audioName!="")
			{
				Mediascape m=MediascapeManager.Mediascape;
				if(null!=m)
				{
					IScriptObject o=m.GetScriptObject(_audioName);
					if(null!=o)
					{
						Audio a=o as Audio;
						// A name that resolves to something other than an Audio leaves Audio null.
						// Any earlier Audio was already cleared above.
						if(null==a)
						{
							Tracer.Error("Slideshow.FindAudio: Object called '{0}' is not an Audio",_audioName);
							return;
						}

						Audio=a as Audio;

						Tracer.Debug("Slideshow.FindAudio: Found '{0}'",_audioName);
						return;
					}
					else
					{
						Tracer.Error("Slideshow.FindAudio: No script object called '{0}' found",_audioName);
					}
				}
			}

			Audio=null;
		}



		/// <summary>
		/// Also reached from _endTimer when there is no audio. Elapsed time goes back to zero, but
		/// the current visual object stays shown.
		/// </summary>
		private void Audio_Finished(object sender, EventArgs e)
		{
			_playing=false;
			_played=true;
			_elapsedTimeInMilliSec=0;
			_nextvisualObject=null;

			if(Finished != null)
			{
				Finished(this,EventArgs.Empty);
			}
			OnFinished.Invoke(this);
		}

		private void _heartbeat_OnHeartbeatHalfSecond(object sender,EventArgs e)
		{
			EaselEvents.RefreshScriptObject(this);
		}


		/// <summary>
		/// Advances one item and arms _timer for the following one.
		/// </summary>
		private void SwitchVisualObjects()
		{
			//Display the next visual object
			_nextvisualObject.Display();

			//If there is an old image lets wait until its loaded and then hide it.
			if(null!=_currentvisualObject && null!=_nextvisualObject.Image)
			{
				// The previous object is hidden only when the new image raises Loaded. When the
				// new item is a video, nothing here hides the previous one.
				_nextvisualObject.Image.Loaded+=new EventHandler(Image_Loaded);
			}

			//Keep a reference to the image we want to hide.
			_lastVisualObject=_currentvisualObject;
			_currentvisualObject=_nextvisualObject;
			
			//Now prepare for the nextimage.
			int index = _visualObjects.IndexOf(_currentvisualObject);
			// True only when an item follows index. With Count 3 and index 1, the next item is
			// index 2.
			if(index+2 <= _visualObjects.Count)
			{
				_nextvisualObject = (VisualObject)_visualObjects[index+1];

				_timer.Enabled=false;
				int interval=(int)_nextvisualObject.StartTimeInMilliSec-(int)ElapsedTimeInMilliSec;
				// Overdue items are shown back to back through recursion, one level per overdue
				// item.
				if(interval <= 0)
				{
					SwitchVisualObjects();
					return;
				}

				_timer.Interval = interval;
				_timer.Enabled=true;
			}
			else
			{
				_nextvisualObject = null;
			}
		}


		private void Image_Loaded(object sender,EventArgs e)
		{
			if(_lastVisualObject==null)return;
			_lastVisualObject.StopAndHide();
		}

		private void _timer_Tick(object sender, EventArgs e)
		{
			// Ticks are ignored while paused or stopped. Play rearms the timer.
			if(!_playing)
			{
				return;
			}
			_timer.Enabled=false;

			SwitchVisualObjects();
		}

		/// <summary>
		/// After a load, names are resolved to live objects again, because references were stored
		/// by name.
		/// </summary>
		private void MediascapeManager_ScriptLoaded(Mediascape scape)
		{
			//Make sure the visual objects are all attached to real objects
			foreach(VisualObject v in _visualObjects)
			{
				v.FindObjectFromName();
			}

			if(null!=MediascapeManager.Mediascape)
			{
				FindAudio();
			}
		}

		
		private void _visualObjects_Added(NotifyArrayList array,object[] items)
		{
			//Order the visual objects.
			_visualObjects.Sort();
		}

		[Browsable(false)]
		public void SetPlayed(bool value)
		{
			_played = value;
		}

		/// <summary>
		/// When the user picks "Don't Remove", throwing TransactionCancelledException cancels the
		/// whole removal.
		/// </summary>
		private void AddRemoveEdit_RemovingItem(IScriptObject item,IScriptCollection parent,int index)
		{
			//If this is an audio or slideshow we need to stop it
			bool inUse = false;
			if(VisualObject.IsVisualObject(item))
			{
				foreach(VisualObject s in _visualObjects)
				{
					if(s.Image==item || s.Video==item)
					{
						inUse = true;
					}
				}
			}

			if(inUse)
			{
				MessageBoxQuestion.ButtonPressed pressed = MessageBoxQuestion.Show(string.Format("The object '{0}' is used in the Slideshow '{1}'. Continuing will remove the object from the slideshow and delete it",item.Name,Name) ,
					"Remove","Don't Remove",GuiUtils.MainForm);

				if(pressed == MessageBoxQuestion.ButtonPressed.Button2)
				{
					throw new TransactionCancelledException(string.Format("Object {0} is being used in slideshow {1} and so is not being deleted.",item.Name,Name));
				}

				for(int i=_visualObjects.Count-1;i>=0;i--)
				{
					VisualObject s=(VisualObject)_visualObjects[i];
					if(s.Image==item || s.Video==item)
					{
						_visualObjects.RemoveAt(i);
					}
				}
			}

		}

		private void RenameEdit_RenamedItem(IScriptObject item,string oldName, string newName)
		{
			//We are only interested in renames to anything we're associated with
			if(VisualObject.IsVisualObject(item))
			{
				foreach(VisualObject s in _visualObjects)
				{
					if(s.Image==item || s.Video==item)
					{
						// Setting ObjectName also resolves the object again from the new name.
						s.ObjectName=newName;
					}
				}
			}
		}


		private void Command_ConfigureSlideShow(object sender, EventArgs e)
		{
			if(null!=this)
			{
				new SlideshowForm(){Owner=GuiUtils.MainForm,SelectedSlideshow=this}.Show();
			}
		}


		[Browsable(false)]
		public CommandEntry[] Commands 
		{
			get 
			{
				return new CommandEntry[] 
				{
				new CommandEntry("Configure Slideshow",new System.EventHandler(this.Command_ConfigureSlideShow),"Allows you to select which images and videos are used in the slideshow and when.","folder.gif",this)
				};
			}
		}

		[Browsable(false)]
		public void DoubleClick()
		{
			Command_ConfigureSlideShow(this,EventArgs.Empty);
		}
	}

	[ScriptTermAttribute]
	class VisualObject:IComparable
	{
		private Image _image;
		private ISequenceable _video;
		private long _startTime;
		private string _objectName="";

		public VisualObject()
		{
		
		}

		/// <summary>
		/// Video is matched by its type name string, not by a type test.
		/// </summary>
		public static bool IsVisualObject(IScriptObject toTest)
		{
			if(toTest==null)return false;
			if(toTest is Image)
			{
				return true;
			}
			if(toTest.GetType().ToString()=="GartaFen.Media.Flash.Video")
			{
				return true;
			}
			return false;
		}

		[System.Xml.Serialization.XmlIgnore]
		public Image Image{get{return _image;}set{_image=value;_video=null;if(null!=_image){_objectName=_image.Name;}}}

		[System.Xml.Serialization.XmlIgnore]
		public ISequenceable Video{get{return _video;}set{_video=value;_image=null;if(null!=_video){_objectName=_video.Name;}}}

		[ScriptObjectReference("Image"),System.Xml.Serialization.XmlAttribute()]
		public string ObjectName{get{return _objectName;}set{_objectName=value;FindObjectFromName();}}

		[System.Xml.Serialization.XmlAttribute()]
		public long StartTimeInMilliSec{get{return _startTime;}set{_startTime=value;}}

		public void Display()
		{
			if(null!=_image)_image.Show();
			if(null!=_video)_video.Play();
		}

		public void pause()
		{
			if(null!=_video)_video.Pause();
		}

		public void StopAndHide()
		{
			if(null!=_image)_image.Hide();
			if(null!=_video)_video.Stop();
		}

		public void FindObjectFromName()
		{
			if(null==MediascapeManager.Mediascape)
			{
				_image=null;
				_video=null;
				return;
			}

			IScriptObject o = MediascapeManager.Mediascape.GetScriptObject(_objectName);
			if(null==o)
			{
				_image=null;
				_video=null;
				return;
			}

			// An Image takes precedence over an ISequenceable.
			_image = o as Image;
			_video=null;
			if(null!=_image)
			{
				return;
			}
		
			_video = o as ISequenceable;
			if(null!=_video)
			{
				return;
			}

			_image=null;
			_video=null;
		}

		/// <summary>
		/// Orders items by ascending start time. Items with equal times compare as 0, and
		/// ArrayList.Sort may reorder them.
		/// </summary>
		public int CompareTo(object obj)
		{
			VisualObject o = obj as VisualObject;
			if(null==o) return -1;
			
			if(o.StartTimeInMilliSec<StartTimeInMilliSec)return 1;
			if(o.StartTimeInMilliSec>StartTimeInMilliSec)return -1;
			return 0;
		}

	}
}
