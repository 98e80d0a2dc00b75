namespace GartaFen.Location {
  /// <summary>
  /// An interactive point. 
  /// </summary>
  [Attributes.Type.ProjectIconAttribute("speaker.gif","speaker32.gif")]
  [System.ComponentModel.Description("Script object used in a place to make sounds appear to be coming from a particular point. Speakers are particularly useful for ambient sounds.")]
  public class Speaker : PlaceObject, IRedrawOnZoom, GartaFen.Core.Interfaces.INeedsDisposing, Core.Interfaces.ISettingsEditor {
    #region "Events"

    /// <summary>
    /// Forwards the message when the user's location changes. Only called when user is in range
    /// </summary>
    public event Core.Coordinate.CoordinateEventHandler LocationChangedInRange;
    
    /// <summary>
    /// When the user enters range of the speaker
    /// </summary>
    public event System.EventHandler InRange;

    /// <summary>
    /// When the user exits range of the speaker
    /// </summary>
    public event System.EventHandler OutOfRange;
    #endregion

    /// <summary>
    /// The active radius of this speaker.
    /// </summary>
    private double                    _range              	    = 10;
    /// <summary>
    /// The X-Coordinate of this speaker
    /// </summary>
    private double                    _x;
    /// <summary>
    /// The Y-Coordinate of this speaker
    /// </summary>
    private double                    _y;
    /// <summary>
    /// The last Coordinates given to this object by the MapObjectManager
    /// </summary>
    private Core.Coordinate           _lastLocation            = new Core.Coordinate(0, 0);
    /// <summary>
    /// Keeps track of how far the speaker is from the current location
    /// </summary>
    private double                    _distanceFromCenter      = float.MaxValue;

	
    /// <summary>
    /// Action to perform when we're within the speakers active range.
    /// </summary>
    private Core.Handler              _onInRange;
    /// <summary>
    /// Action to perform when we leave the speakers active range.
    /// </summary>
    private Core.Handler              _onOutOfRange;


    /// <summary>
    /// Keep track of whether we are currently in range or not.
    /// </summary>
    private bool                      _inRange;
    /// <summary>
    /// Script name of the audio file to play when we come in range.
    /// </summary>
    private string                    _audioName               = "";
    /// <summary>
    /// The audio file to play when we come in range.
    /// </summary>
    private Media.Audio               _audio;
    
    /// <summary>
    /// Determines if the audio is auto played when the user is in range
    /// </summary>
    private bool                      _autoPlay                = true;
    /// <summary>
    /// Determines if the audio should be faded in and out when the user comes in range
    /// </summary>
    private bool                      _fade;
    /// <summary>
    /// Determines if an audio should be paused rather than stopped when the user leaves this speakers range.
    /// This only applies when AutoPlay is true
    /// </summary>
    private bool                      _resume                  = true;

    //--------------------------------------------------------------------------------
    /// <summary>
    /// Static instance of the settings form that is shared between BasicScriptingObjects
    /// </summary>
    static Controls.SpeakerSettingsForm _settingsForm;
    
    #region "Constructors"
    /// <summary>
    /// Initializes a new instance of a speaker.
    /// </summary>
    public Speaker() {
      _onInRange      = new Core.Handler("OnInRange");
      _onInRange.Description = "Triggered when the user comes in range of the speaker";
      _onOutOfRange   = new Core.Handler("OnOutOfRange");
      _onOutOfRange.Description = "Triggered when the user goes out of range of the speaker";

      Core.MediascapeManager.Loaded  += new Core.MediascapeManager.MediascapeEventHandler(this.MediascapeManager_ScriptLoaded);      
      Core.MediascapeManager.Closing += new Core.MediascapeManager.MediascapeEventHandler(this.MediascapeManager_ScriptClosing);      
    }
    #endregion

    //================================================================================
    // Properties that must be gotten/set programmatically
    // These properties are hidden when showing the properties window (the default easel
    // settings editor).
    //================================================================================
    #region "Action Properties"
    /// <summary>
    /// Gets or sets the action that happens when the user comes into the active range of the speaker.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public Core.Handler OnInRange { 
      get { return _onInRange; }
      set { _onInRange.Code = value.Code; } }


    /// <summary>
    /// Gets the distance between the last location in range and this speaker
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public double DistanceFromCenter {
      get { return _distanceFromCenter; }
    }
    
    /// <summary>
    /// Gets or sets the action that happens when we come leave the active range of this speaker.
    /// </summary>
    [System.ComponentModel.Browsable(false)]    
    public Core.Handler OnOutOfRange { 
      get { return _onOutOfRange; } 
      set { _onOutOfRange.Code = value.Code; } }

    #endregion

    //--------------------------------------------------------------------------------
    #region "Location Properties"
    /// <summary>
    /// The x coordinate of this speaker.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    [System.ComponentModel.Description("The X-Coordinate of the speaker")]
    [System.ComponentModel.Category("Shape")]
    public double X { 
      get { return _x; }
      set {
        if ( value != _x ) {
          _x = value;
          Refresh();
        }
      }
    }

    /// <summary>
    /// The y coordinate of this speaker.
    /// </summary>
    [System.ComponentModel.Category("Shape")]
    [System.ComponentModel.Description("The Y-Coordinate of the speaker")]
    [System.Xml.Serialization.XmlAttribute]
    public double Y { 
      get { return _y; } 
      set {
        if ( value != _y ) {
          _y = value;
          Refresh();    
        }
      }
    }
    
    /// <summary>
    /// The radius of this speaker
    /// </summary>
    [System.ComponentModel.Category("Shape")]
    [System.ComponentModel.Description("The range of the speaker.  This is the distance at which the volume of any sounds playing though this speaker will be 0")]
    [System.Xml.Serialization.XmlAttribute]
    public double Range { 
      get { return _range; }
      set {
        if ( value != _range ) {
          // Negative ranges are stored as their magnitude, because the range checks compare
          // absolute offsets against it.
          _range = System.Math.Abs(value); 
          Refresh();

          if ( Core.MediascapeManager.EaselMode == GartaFen.Core.ToolkitMode.Emulator ||  
            Core.MediascapeManager.EaselMode == GartaFen.Core.ToolkitMode.Client ) {
            // Replaying the last location re-evaluates in-range state and volume against the new
            // radius, but only while a show is running.
            UpdateLocation(_lastLocation); // update related fields etc.    
          }
        }
      }  
    }
    
    /// <summary>
    /// Gets/Sets the name of this object in the mediascape.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    [System.ComponentModel.Description("The name of this speaker")]
    public override string Name {
      get { return _name; }
      set { 
        _name = value;      
        Refresh();      
      }
    }

    /// <summary>
    /// Gets whether or not we are currently within range of this speaker.
    /// </summary>
    [System.ComponentModel.Description("Is the user currently within the range of this speaker?")]
    [System.ComponentModel.TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
    [System.ComponentModel.Category("Status")]
    [System.Xml.Serialization.XmlIgnore]
    [System.ComponentModel.Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public bool IsInRange {
      get { return _inRange; }
    }
    #endregion   

    //--------------------------------------------------------------------------------
    #region "AutoPlay Properties"
    /// <summary>
    /// Gets or sets whether an audio file should start playing automatically.
    /// </summary>
    [System.ComponentModel.Category("AutoPlay")]
    [System.Xml.Serialization.XmlAttribute]
    [Attributes.Type.ScriptObjectReference()]
    [System.ComponentModel.Description("The Name of the Audio to play when the user comes within range of the speaker. The AutoPlay property must be set to true.")]
    [System.ComponentModel.TypeConverter("GartaFen.Location.AudioConverter")]
    public string AudioName {
      get { return _audioName; }
      set {
         // Skipped only when the name is unchanged and already bound to a matching audio, so
         // setting the same name still rebinds a missing audio.
         if( _audioName == value && _audio != null && _audio.Name == value )
         { return; }
        _audioName = value;      
        // FindAudio here if there is a mediascape already loaded -> avoid missing novel situation
        if (Core.MediascapeManager.Mediascape != null)
        {
          FindAudio();
        }
      }
    }



    /// <summary>
    /// Gets or sets the AutoResume flag
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
    [System.Xml.Serialization.XmlAttribute]
    [System.ComponentModel.Category("AutoPlay")]
    [System.ComponentModel.Description("This property only applies if AutoPlay is true. If Resume is true the audio is paused when the user exits the range of this speaker. When the user re-enters the audio will be resumed where it left off.")]
    [System.ComponentModel.Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public bool Resume {
      get { return _resume; }
      set { _resume = value; }
    }


    /// <summary>
    /// Gets or sets the AutoFade flag
    /// </summary>
    [System.ComponentModel.Category("AutoPlay")]
    [System.Xml.Serialization.XmlAttribute]
    [System.ComponentModel.TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
    [System.ComponentModel.Description("This property only applies if AutoPlay is true.  If Fade is true the audio is faded in and out when the user enters and exits the active range of the speaker.")]
    [System.ComponentModel.Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public bool Fade {
      get { return _fade; }
      set { _fade = value; }
    }
    #endregion

    //--------------------------------------------------------------------------------
    /// <summary>
    /// Looks up an object by name from the current mediascape to connect to the AudioName property. 
    /// </summary>
    private void FindAudio() {
      // Releases the current audio before rebinding: with AutoPlay it is stopped, otherwise it
      // keeps playing at full volume, since distance scaling will no longer reach it.
      if(_audio != null && _inRange)
      {
        if(AutoPlay)
        {StopAudio();}
        else
        { _audio.Expression = 1f; }
      }

      if ( _audioName != "" ) {
        Core.Mediascape mediascape = Core.MediascapeManager.Mediascape;
        if ( mediascape != null ) {
          Core.Interfaces.IScriptObject obj = mediascape.GetScriptObject(_audioName);
          if ( obj != null ) {
            Media.Audio audio = obj as Media.Audio;
            // A name that resolves to a non-audio object returns early and leaves any previous
            // _audio in place.
            if ( audio == null ) {
              Core.Tracer.Error("Speaker.FindAudio: Object called '{0}' is not an Audio", _audioName);
              return;
            } else {
              _audio = audio;
              Core.Tracer.Debug("Speaker.FindAudio: Found '{0}'", _audioName);
              // we are already in range and should play audio
              if ( _inRange && AutoPlay )
              { PlayAudio(); }
              return;
            }
          } else {
            Core.Tracer.Error("Speaker.FindAudio: No script object called '{0}' found", _audioName);
          }
        }
      }
      // Reached for an empty name, no loaded mediascape or an unknown name, leaving the speaker
      // with no audio.
      _audio = null;
    }
    
    /// <summary>
    ///Refreshes the speakers display and alerts anyone who cares about new coordinates. 
    /// </summary>
    protected override void Refresh() {

      // Listeners get the last user location, not the speaker position, whenever the speaker's
      // shape or name changes.
      if ( LocationChangedInRange != null && _lastLocation != null )

      {
        LocationChangedInRange(_lastLocation);
      }
      base.Refresh();
    }

    /// <summary>
    /// Called by the MapObjectManager when a new location is obtained.
    /// </summary>
    /// <param name="point">User's location</param>
    public override void UpdateLocation(Core.Coordinate point) {

      bool TallyFlag = true;

      // The square test is a cheap reject; a point inside the square but in its corners still
      // fails the distance check below, so only points within the circle count as in range.
        double squared_X = System.Math.Abs(_x - point.X) * System.Math.Abs(_x - point.X);
        double squared_Y = System.Math.Abs(_y - point.Y) * System.Math.Abs(_y - point.Y);
        _distanceFromCenter = System.Math.Sqrt(squared_X + squared_Y);        

      if (System.Math.Abs(point.X - _x) <= _range && System.Math.Abs(point.Y - _y) <= _range)
      {

        // A distance exactly equal to Range still counts as in range, giving a volume of 0 at the
        // edge.
        if (_distanceFromCenter > Range)
        {
          TallyFlag = false;    
        }
        }
        else
        {
          TallyFlag = false;
        }

        // Enter and leave handlers fire only on a change of state, so repeated updates on the same
        // side of the edge do nothing.
        if (TallyFlag)
        {
          if (!_inRange) NowInRange();
        }
        else
        {
          if (_inRange) NowOutOfRange();
        }


        // Stored before the volume update so that a later Range change can replay UpdateLocation
        // with this point.
        _lastLocation = point;
        base.UpdateLocation(point);
        
        if (TallyFlag) {        
        
          if (_audio != null && _audio.Playing) {
              // Volume falls linearly from 1 at the centre to 0 at the edge; with Range 10 and
              // distance 4 the expression is 0.6. A Range of 0 with the user exactly on the centre
              // gives 0/0, so the volume is not a number.
              double volume = 1 - _distanceFromCenter / Range;
              _audio.Expression = (float)volume;
          }
          
          if ( LocationChangedInRange != null )
          { LocationChangedInRange(point); }
        }
      }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// Called from UpdateLocation when the user enters this speakers range.
    /// </summary>
    private void NowInRange() {           
      _inRange = true;

      if ( InRange != null )
      { InRange(this, System.EventArgs.Empty); }

      // The scripted handler runs after the .NET event and before auto play starts the sound.
      _onInRange.Invoke(this);

      // auto play responsibilites
      if ( AutoPlay )
      { PlayAudio(); }

      // The shared list tracks every speaker the user is inside so that StopAudio can tell whether
      // another speaker still uses the same audio.
      if ( _speakersInRange.Contains(this) == false ) {
        _speakersInRange.Add(this);
        Core.Tracer.Information(_speakersInRange.Count + " speakers in range");
      }
    }

    /// <summary>
    /// Called from UpdateLocation when the user leaves this speakers range.
    /// </summary>
    private void NowOutOfRange() {
      _inRange = false;
      if ( OutOfRange != null )
      { OutOfRange(this, System.EventArgs.Empty); }
      
      _onOutOfRange.Invoke(this);

      // auto play responsibilites
      if ( AutoPlay ) { 
        // Called before this speaker is removed from the shared list; StopAudio skips itself, so
        // order does not affect the check.
        StopAudio();
      } else {
        // if we are not in _autoPlay mode keep playing the sound and reset its expression
        if ( _audio != null && _audio.Playing ) {
          _audio.Expression = 1;
        }
      }

      if ( _speakersInRange.Contains(this) == true ) {
        _speakersInRange.Remove(this);
        Core.Tracer.Information(_speakersInRange.Count + " speakers in range");
      }
    }    

    private void StopAudio() {
      // check a list of speakers and only stop the audio if no other speakers are playing it
      foreach ( Speaker speaker in _speakersInRange ) {
        if ( speaker != null &&
          speaker != this &&
          _audio != null &&
          speaker._audio == _audio ) {
          Core.Tracer.Information("Speaker: Not stopping audio as another speaker is using it");
          return;
        }
      }

      if ( _audio != null ) {
        if ( Fade ) {
          // With Resume the audio is paused so it can continue where it left off; otherwise it is
          // stopped.
          if ( Resume ) {
            _audio.FadeOutAndPause();
          } else {
            _audio.FadeOutAndStop();
          }
        } else {
          if ( Resume ) {
            _audio.Pause();
          } else {
            _audio.Stop();
          }
        }
      }
    }

    private void PlayAudio() {
      if ( _audio != null ) {
        if ( Fade ) {
          // An audio that is already playing is restarted directly rather than faded in again.
          if ( _audio.Playing ) {
            _audio.Pause();
            _audio.Play();
          } else {
            _audio.FadeIn();
          }
        } else {
          _audio.Play();
        }
      }
    }    
    //--------------------------------------------------------------------------------
    
    /// <summary>
    /// Gets or sets the AutoPlay flag.
    /// </summary>
    [System.ComponentModel.Category("AutoPlay")]
    [System.ComponentModel.Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.Description("If true, the audio whose name is entered in the AudioName property will be played automatically when the user enters the area covered by the speaker.")]
    [System.ComponentModel.TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
    [System.Xml.Serialization.XmlAttribute]
    public bool AutoPlay {
      get { return _autoPlay; }
      set { 
        _autoPlay = value; 

        // Changing the flag while inside the range starts or stops the sound immediately instead
        // of waiting for the next range change.
        if ( _inRange && _audio != null ) {
          if ( _autoPlay )
            PlayAudio();
          else {
            if ( _audio.Playing ) {
              StopAudio();
            }
          }
        }
      }
    }   

    /// <summary>
    /// Called when the mediascape finishes loading.
    /// </summary>
    /// <remarks>
    /// Looks up the AudioName script object and connects it to internal fields.
    /// </remarks>
    /// <param name="scape">The newly loaded scape.</param>
    private void MediascapeManager_ScriptLoaded(Core.Mediascape scape) {
      FindAudio();
    }

    /// <summary>
    /// Called when the mediascape is in the process of closing.
    /// </summary>
    /// <param name="scape">The soon to be closed mediascape.</param>
    private void MediascapeManager_ScriptClosing(Core.Mediascape scape) {
      // Both handlers are removed on close, so a speaker that outlives its mediascape no longer
      // reacts to later loads.
      Core.MediascapeManager.Loaded  -= new Core.MediascapeManager.MediascapeEventHandler(this.MediascapeManager_ScriptLoaded);      
      Core.MediascapeManager.Closing -= new Core.MediascapeManager.MediascapeEventHandler(this.MediascapeManager_ScriptClosing);      
    }

    /// <summary>
    /// This method creates and show the settings form dialog.
    /// </summary>
    /// <remarks>
    /// This is called from the drawer when the double click handler is executing.
    /// </remarks>
    [System.ComponentModel.Browsable(false)]
    public void ShowSettings() {
      // The form is created once and reused by every speaker, so its fields are overwritten from
      // this speaker each time it is shown.
      if ( _settingsForm == null )
        _settingsForm = new Controls.SpeakerSettingsForm();

      // Assumes a mediascape is loaded; the form is only reachable from the editor with one open.
      Core.Interfaces.IScriptObject[] obs = Core.MediascapeManager.Mediascape.GetScriptObjectsOfType("GartaFen.Media.Audio");
      var audio = new Media.Audio[obs.Length];
      obs.CopyTo(audio, 0);

      _settingsForm.Audios = audio;
      _settingsForm.AudioName = AudioName;
      _settingsForm.ObjectName = Name;

      if ( _settingsForm.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
        // Applied through a transaction so the change can be undone like any other edit.
        Transactions.Transaction t = new GartaFen.Transactions.Transaction("Edit Settings");
        t.AddEdit(new Transactions.PropertyEdit(this,"AudioName",_settingsForm.AudioName));
        t.Send();
      }
    }


    private static System.Collections.Generic.List<Speaker> _speakersInRange = new System.Collections.Generic.List<Speaker>();

    /// <summary>
    /// Disposes objects.
    /// </summary>
    public void Dispose() { 
      // The list is static, so disposing any one speaker empties it for all speakers.
      if ( _speakersInRange.Count > 0 ) {
        _speakersInRange.Clear();
        Core.Tracer.Information("0 speakers in range (cleared)");
      }
    }
  }
}
