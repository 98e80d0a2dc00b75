/*
 * Wraps one audio file as a scriptable object with a five-state playback machine (Dormant,
 * Playing, Paused, FadingIn, FadingOut). Every real sound operation goes through one static Audios
 * player shared by all instances, which must be assigned through Player before anything can play.
 * Play, Pause, Stop, FadeIn and the two fade-out actions check the current state and then call the
 * player, change state through SetState, or signal a running fade. Fades run on a thread-pool
 * thread that steps the volume every 250 ms. That thread talks to callers only through the boolean
 * fields _stopFadeThread, _fadeInNow, _fadeOutNow and _fadeOutPause. RunOnFinished closes the
 * track, marks it played and raises the OnFinished handler and the Finished event, and an editor
 * Preview command opens a preview form for the object.
 */
#region Using Directives

using System;
using System.Threading;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing.Design;

using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.Editor;
using GartaFen.EditorLib;
using GartaFen.Attributes;
using GartaFen.Attributes.Type;
using GartaFen.Media.Controls;

#endregion Using Directives

namespace GartaFen.Media
{
    /// <summary>
    /// Audio object.
    /// </summary>
    [DescriptionAttribute("An Audio represents a file on disk. Audio can be added to an Audios object.")]
    [ProjectIconAttribute("audio.gif", "audio32.gif")]
    [ImportFileAttribute("Audio", "Import audio files into the project",
        new string[] { "mp3", "wav", "ogg" }, "audio.gif")]
    public class Audio : RenamableScriptObject, ISequenceable, IPlaylistItem, IFileBased, IEditorCommands
    {
        // step fade
        private const int _fadeStep = 250; // in ms
        // Shared by every Audio and null until Player is assigned. Play, Pause and Stop return
        // early while it is null, but the fade, volume and finish paths call it without checking.
        private static Audios _audios;

        /// <summary>
        /// Variables describing the audio
        /// </summary>
        internal class AudioRec
        {
            /// <summary>
            /// The sample data.
            /// </summary>
            public IntPtr stream = new IntPtr();
            /// <summary>
            /// channel.
            /// </summary>
            public int channel;
            /// <summary>
            /// Paused position.
            /// </summary>
            public int pausedPosition = 0;
        }

        /// <summary>
        /// The playback states of an audio object
        /// </summary>
        protected enum AudioState
        {
            /// <summary>
            /// No track is loaded: SetState clears the stream and channel on entering this state,
            /// and Play starts from position 0.
            /// </summary>
            Dormant,
            Playing,
            /// <summary>
            /// Entered through Pause, or through a fade-out that ends with _fadeOutPause set. Play
            /// resumes from AudioRecord.pausedPosition.
            /// </summary>
            Paused,
            /// <summary>
            /// FadingIn and FadingOut are set only by the fade thread, and both count as Playing.
            /// </summary>
            FadingIn,
            FadingOut
        }


        // Starts as Dormant, the enum's default value, and is changed only through SetState.
        private AudioState _state;
        // SetState resets its stream to IntPtr.Zero and its channel to -1 whenever the audio goes
        // Dormant or Paused.
        private AudioRec _audioRecord = new AudioRec();
        private bool _loop = false;
        private RequiredFile _filename = "";
        // Whole percent from 0 to 100, kept in range by the Volume setter; it is the level a
        // fade-in ends on and a fade-out starts from.
        private int _volume = 100;

        // fade durations - have some sensible minimum
        private Decimal _fadeDurationSeconds = new Decimal(2.0);
        // Created once in the constructor and never replaced; the OnStarted and OnFinished setters
        // only copy Code into them.
        private Handler _onFinished, _onStarted;

        // Set by Pause, Stop and SetState so that a running fade loop returns at its next step. It
        // is cleared before a new fade is queued.
        protected bool _stopFadeThread;
        // Asks a running fade-in to become a fade-out from its current volume. FadeOutAndStop and
        // FadeOutAndPause set it while the state is FadingIn.
        private bool _fadeOutNow;
        // Asks a running fade-out to become a fade-in. FadeIn sets it during FadingOut, and it is
        // cleared when a fade-out finishes or switches.
        private bool _fadeInNow;
        // Chooses how a fade-out ends: Paused when true, Dormant when false. Play(false) also
        // reads it to choose between Pause and Stop when it interrupts a fade-out.
        protected bool _fadeOutPause;

        /// <summary>
        /// Multiplier applied to the playback volume.
        /// </summary>
        private float _expression = 1.0f;

        // Whole value from -100 to 100, kept in range by the Pan setter.
        private int _pan = 0;
        // Backs both Heard and Played; it is set by RunOnFinished, SetHeard and SetPlayed.
        private bool _played = false;

        /// <summary>
        /// An event raised when audio finishes playing
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// The default constructor
        /// </summary>
        public Audio()
        {
            // Each handler gets a fixed name and description here. Later assignments keep them,
            // because the property setters copy only Code.
            _onFinished = new Handler("OnFinished");
            _onFinished.Description = "This event is triggered when the audio file reaches the end";
            _onStarted = new Handler("OnStarted");
            _onStarted.Description = "This event is triggered when the audio file starts to play";

            // Starts with an empty path, converted explicitly to RequiredFile.
            Datafile = (RequiredFile)"";

            // Holds a single command, so DoubleClick, which runs index 0, opens the preview.
            _commands = new CommandEntry[]
            {
                new CommandEntry("Preview", delegate
                {
                    // Any exception from resolving the path or from building and showing the form
                    // is logged as an error instead of reaching the editor.
                    try
                    {
                        string audio_path = Datafile.GetAbsolutePath(this);
                        AudioPreviewForm preview = new AudioPreviewForm();
                        preview.Audio = this;
                        // As an owned form, the preview stays above the main window and is
                        // minimized with it.
                        preview.Owner = GuiUtils.MainForm;
                        preview.Show();
                    }
                    catch (Exception ex)
                    {
                        Tracer.Error("Audio Preview Failed: " + ex.Message);
                    }
                }, "Preview this audio", "audio.gif", this),
            };
        }

        //
        //  PROPERTIES
        /// <summary>
        /// The static Audios object that does the actual audio playback
        /// </summary>
        public static Audios Player
        {
            set
            {
                // Write-only. Once it is replaced, later calls from every Audio go to the new
                // player, including those from tracks that started on the previous one.
                _audios = value;
            }
        }

        // Lets subclasses read the state; only SetState changes it.
        protected AudioState State { get { return _state; } }

        /// <summary>
        /// The state of the audio object
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal AudioRec AudioRecord { get { return _audioRecord; } }

        /// <summary>
        /// The audio file to play
        /// </summary>
        [Description("The audio file to play")]
        [Category("Basic")]
        public RequiredFile Datafile { get { return _filename; } set { _filename = value; } }

        /// <summary>
        /// Volume at which to play audio file rounded to an integer value in the range 0-100,
        /// where 0 is silent, 100 is maximum
        /// </summary>
        [XmlAttribute]
        [Description("Volume at which to play audio file rounded to an integer value in the range 0-100, where 0 is silent, 100 is maximum")]
        [Category("Settings")]
        public double Volume
        {
            get { return _volume; }
            set
            {
                // Math.Round uses round-half-to-even by default, so 2.5 becomes 2 and 3.5 becomes
                // 4. The result is then clamped: 150.4 gives 100 and -3.6 gives 0.
                _volume = (int)Math.Round(value);

                if (_volume < 0)
                {
                    _volume = 0;
                }
                if (_volume > 100)
                {
                    _volume = 100;
                }

                // Sent to the player only while Playing or Paused. In other states the stored
                // value is read later, for example when a fade-in sets its final level.
                if (_state == AudioState.Playing || (_state == AudioState.Paused))
                    _audios.SetVolume(this, _volume);
            }
        }
 
        /// <summary>
        /// Position in stereo spectrum of this sound rounded to an integer value in the range -100 to 100,
        /// where -100 is hard left, 0 is center, and 100 is hard right.
        /// Note that this only has any effect for monophonic sounds
        /// </summary>
        [XmlAttribute]
        [Description("Position in stereo spectrum of this sound rounded to an integer value in the range -100 to 100, where -100 is hard left, 0 is center, and 100 is hard right. Note that this only has any effect for monophonic sounds")]
        [Category("Settings")]
        public double Pan
        {
            get { return _pan; }
            set
            {
                // Clamping tests the raw value, not the rounded one. For example, 100.6 rounds to
                // 101 and is then set to 100, while 100.4 rounds to 100 and is kept.
                _pan = (int)Math.Round(value);

                if (value < -100)
                {
                    _pan = -100;
                }
                if (value > 100)
                {
                    _pan = 100;
                }

                // As with Volume, the value is sent to the player only while Playing or Paused.
                if (_state == AudioState.Playing || (_state == AudioState.Paused))
                    _audios.SetPan(this, _pan);
            }
        }

        /// <summary>
        /// Flag indicating whether audio is looped during play
        /// </summary>
        [XmlAttribute]
        [Description("Flag indicating whether audio is looped during play")]
        [Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [Category("Settings")]
        public bool Loop
        {
            get
            {
                return _loop;
            }
            set
            {
                _loop = value;
            }
        }

        /// <summary>
        /// Duration of fades (in seconds).
        /// </summary>
        [XmlAttribute]
        [Description("Duration of fades (in seconds)")]
        [Category("Settings")]
        public double FadeDuration
        {
            get
            {
                return (double)_fadeDurationSeconds;
            }
            set
            {
                // Decimal.Round keeps one decimal using round-half-to-even, so 2.34 becomes 2.3
                // and 2.25 becomes 2.2. The explicit cast from double throws OverflowException for
                // NaN or for values outside the decimal range.
                _fadeDurationSeconds = Decimal.Round((Decimal)value, 1);
                // Values below 0.5, such as 0.3, become 0.5. This floor keeps the fade step count
                // at 2 or more (500 ms / 250 ms).
                if (_fadeDurationSeconds < (decimal).5)
                {
                    _fadeDurationSeconds = (decimal).5;
                }
            }
        }

        /// <summary>
        /// An optional function to invoke when this Audio begins to play.
        /// </summary>
        [Browsable(false)]
        public Handler OnStarted
        {
            get
            {
                return _onStarted;
            }

            set
            {
                // Copies only the script code into the existing handler, so its name and
                // description are kept. A null value throws NullReferenceException when Code is
                // read.
                _onStarted.Code = value.Code;
            }
        }

        /// <summary>
        /// An optional function to invoke when this Audio stops.
        /// </summary>
        [Browsable(false)]
        public Handler OnFinished
        {
            get
            {
                return _onFinished;
            }

            set
            {
                // As with OnStarted, only Code is copied into the existing handler.
                _onFinished.Code = value.Code;
            }
        }
    
        //
        // State
        //
        /// <summary>
        /// Has this audio been played all the way through? If the audio is played 
        /// looped, this value will not be set.
        /// </summary>
        [Browsable(false)]
        [Category("Status")]
        [Description("Has this audio been played all the way through? If the audio is played looped, this value will not be set.")]
        [Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool Heard { get { return _played; } }


        /// <summary>
        /// Has this audio been played all the way through? If the audio is played 
        /// looped, this value will not be set.
        /// </summary>
        [Category("Status")]
        [Description("Has this audio been played all the way through? If the audio is played looped, this value will not be set.")]
        [Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool Played { get { return _played; } }

        // Internal setter for the flag behind Heard and Played, with the same effect as the public
        // SetPlayed.
        internal void SetHeard(bool heard)
        {
            _played = heard;
        }

        /// <summary>
        /// Is this audio currently in paused mode?
        /// </summary>
        [Category("Status")]
        [Description("Is this audio currently in paused mode?")]
        [Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [XmlIgnore]
        public bool Paused { get { return _state == AudioState.Paused; } }

        /// <summary>
        /// Is this audio currently playing?
        /// </summary>
        [Category("Status")]
        [Description("Is this audio currently playing?")]
        [Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [XmlIgnore]
        public bool Playing { get { return _state == AudioState.FadingIn || _state == AudioState.FadingOut || _state == AudioState.Playing; } }

        /// <summary>
        /// Is this audio currently in the process of fading?
        /// </summary>
        [Category("Status")]
        [Description("Is this audio currently in the process of fading?")]
        [Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool Fading { get { return _state == AudioState.FadingOut || _state == AudioState.FadingIn; } }


        /// <summary>
        /// The expression of the audio track
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public float Expression
        {
            get { return _expression; }
            set
            {
                // While a fade runs, the multiplier is reset to 1 and nothing is sent to the
                // player. The fade loops read Expression at every step.
                if (Fading)
                {
                    _expression = 1.0f;
                }
                else
                {
                    _expression = value;
                    // Outside a fade the scaled level is applied at once; for example, Expression
                    // 0.5 with Volume 80 sends 40.
                    Thread_SetFadeVolume((int)(_expression * _volume));
                }
            }
        }

        //
        //  INTERFACE METHODS
        //
        #region Interface

        [Description("Play the audio. If the audio is paused, it will be resumed.")]
        public virtual void Play()
        {
            // Plays without a fade; a Paused track is resumed from its stored position.
            Play(false);
        }

        [Description("Pauses the audio. Calling Play on a paused audio will resume it")]
        public virtual void Pause()
        {
            // Set before the driver check, so any running fade loop stops even when no player is
            // assigned.
            _stopFadeThread = true;
            Tracer.Debug("Audio:pause: {0} from {1}", Name, Datafile);

            if (_audios == null)
            {
                Tracer.Debug("Audio: No audio driver");
                return;
            }

            switch (_state)
            {
                case AudioState.Dormant:
                    Tracer.Debug("Audio:pause:Error - cannot pause dormant {0}", Datafile);
                    break;
                case AudioState.Playing:
                case AudioState.FadingIn:
                case AudioState.FadingOut:
                    // Fading states are paused too. The fade loop was already told to stop above,
                    // and the player is stopped before the state changes.
                    _audios.Stop(this);
                    // SetState(Paused) also clears the stream and channel. A later Play resumes
                    // from AudioRecord.pausedPosition, which this class only reads.
                    SetState(AudioState.Paused);
                    break;
                case AudioState.Paused:
                    Tracer.Debug("Audio:pause:audio {0} already paused", Name);
                    break;
            }
        }

        [Description("Stops the audio from playing. Calling Play after a Stop will restart the audio from the beginning")]
        public virtual void Stop()
        {
            Tracer.Debug("Audio:stop: {0}", Name);

            if (_audios == null)
            {
                Tracer.Debug("Audio: No audio driver");
                return;
            }

            switch (_state)
            {
                case AudioState.Dormant:
                    Tracer.Debug("Audio:stop:audio {0} already stopped", Name);
                    break;
                case AudioState.Playing:
                case AudioState.Paused:
                case AudioState.FadingIn:
                case AudioState.FadingOut:
                    // Stops any fade loop before the player is stopped.
                    _stopFadeThread = true;
                    // A paused track was already stopped in the player by Pause, so here only the
                    // state changes.
                    if (_state != AudioState.Paused)
                        if (!_audios.Stop(this))
                        {
                            Tracer.Debug("Audio:stop: Error - stopping audio {0}", Name);
                            // If the player reports a failure, the state is left as it was,
                            // although the fade loop has already been told to stop.
                            break;
                        }

                    SetState(AudioState.Dormant);
                    break;
            }

        }

        [Description("Fades in the Audio. The time taken to perform the fade is specified in the Audio's FadeDuration property")]
        public virtual void FadeIn()
        {
            switch (_state)
            {
                case AudioState.Dormant:
                case AudioState.Paused:
                    
                    // Cleared first because SetState(Dormant or Paused) left it set; otherwise the
                    // new fade loop would return at its first step.
                    _stopFadeThread = false;
                    // Play(true) starts or resumes the track. The state is checked afterwards
                    // because Play leaves it unchanged when the player is missing or fails to
                    // start.
                    Play(true);
                    if (_state != AudioState.Playing)
                        break;
                    // start the fade thread going
                    ThreadPool.QueueUserWorkItem(new WaitCallback(Thread_FadeFunction), true);
                    break;

                // interrupt a fade out!!
                case AudioState.FadingOut:
                    // The running fade-out loop sees this flag and then fades in from its current
                    // volume on the same thread.
                    _fadeInNow = true;
                    break;

                // report errors
                case AudioState.Playing:
                case AudioState.FadingIn:
                    Tracer.Debug("Audio:FadeIn: audio {0} already playing", Name);
                    break;
            }
        }

        [Description("Fades the audio out. When the fade is complete, the Stop action is automatically called. The time taken to perform the fade is specified in the Audio's FadeDuration property")]
        public virtual void FadeOutAndStop()
        {
            switch (_state)
            {
                case AudioState.Dormant:
                    Tracer.Debug("Audio:FadeOut: audio {0} not playing", Name);
                    break;

                case AudioState.FadingIn:
                    Tracer.Debug("Asking fade thread to switch to fade out");
                    // Cleared so that the switched fade-out ends in Dormant rather than Paused.
                    _fadeOutPause = false;
                    _fadeOutNow = true;
                    break;

                case AudioState.Playing:
                    // Reset because an earlier Stop or Pause may have left it set. The queued
                    // thread then fades down from the full _volume.
                    _stopFadeThread = false;
                    _fadeOutPause = false;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(Thread_FadeFunction), false);
                    break;

                case AudioState.FadingOut:
                    Tracer.Debug("Audio:FadeOut: audio {0} already fading out", Name);
                    break;

                case AudioState.Paused:
                    Tracer.Debug("Audio:FadeOut: audio {0} is paused", Name);
                    break;
            }
        }

        [Description("Fades the audio out. When the fade is complete, the Pause action is automatically called. The time taken to perform the fade is specified in the Audio's FadeDuration property")]
        public virtual void FadeOutAndPause()
        {
            switch (_state)
            {
                case AudioState.Dormant:
                case AudioState.Paused:
                    Tracer.Debug("Audio:PauseWithFade:Audio {0} is not playing", Name);
                    break;

                case AudioState.Playing:
                case AudioState.FadingIn:
                case AudioState.FadingOut:
                    if (_state == AudioState.FadingIn)
                    {
                        Tracer.Debug("Asking fade thread to switch to fade out");
                        // The pause flag is set here too, so the fade out ends in Pause.
                        _fadeOutPause = true;
                        // The fade-in loop picks this up at its next step and continues as a
                        // fade-out from the level it has reached.
                        _fadeOutNow = true;
                    }
                    else
                    {
                        _fadeOutPause = true;
                        // Queued the same way as in FadeOutAndStop, including when the state is
                        // already FadingOut, but with the pause flag set.
                        _stopFadeThread = false;
                        ThreadPool.QueueUserWorkItem(new WaitCallback(Thread_FadeFunction), false);
                    }
                    break;

            }
        }

        [Browsable(false)]
        public void SetPlayed(bool value)
        {
            // Sets the same flag as SetHeard.
            _played = value;
        }

        #endregion

        //
        //  IMPLEMENTATION METHODS
        //

        private void Thread_FadeFunction(object fadeIn)
        {
            // The work item carries a boxed bool: true fades in from 0, and false fades out from
            // the current _volume.
            bool fi = (bool)fadeIn;
            if (fi)
                Thread_FadeIn(0);
            else
                Thread_FadeOut(_volume);

        }

        private void SetState(AudioState state)
        {
            switch (state)
            {
                case AudioState.Dormant:
                case AudioState.Paused:
                    // Entering Dormant or Paused always stops any fade loop and drops the player
                    // handles.
                    _stopFadeThread = true;
                    AudioRecord.stream = IntPtr.Zero;
                    AudioRecord.channel = -1;
                    break;
            }
            Tracer.Debug("Audio: " + Name + ": State set to " + state);
            _state = state;
            // force the status of any control that is still using this object to update
            EaselEvents.RefreshScriptObject(this);
        }
        
        // Return true if fade-in completed, false if 'interrupted' by Fade out
        private bool Thread_FadeIn(int startVolume)
        {
            // Shows FadingIn for the whole loop, so both Playing and Fading report true.
            SetState(AudioState.FadingIn);

            int fadeDurationInMilliSecs = (int)(_fadeDurationSeconds * 1000);
            int numSteps = fadeDurationInMilliSecs / _fadeStep;
            // Step size example: with the default 2.0 s, 2000 / 250 gives 8 steps. Fading from 0
            // to 100 adds 12.5 per step, so the loop sets 0, 12, 25, 37 … 87, and the final line
            // sets 100. Starting from 40 gives 7.5 per step.
            float fadeStep = (float)(((float)(_volume - startVolume)) / (float)numSteps);
            for (int i = 0; i < numSteps; i++)
            {
                if (_stopFadeThread)
                {
                    Tracer.Debug("Fading in stopped.");
                    // Returns false when stopped; the state is then whatever Pause, Stop or
                    // SetState set.
                    return false;
                }
                // Each step is scaled by Expression. Play resets it to 1, and its setter keeps it
                // at 1 while fading.
                int vol = (int)(Expression * ((float)startVolume + (float)i*fadeStep));
                
                Thread_SetFadeVolume(vol);
                // A requested fade-out continues on this thread from the level just set, and the
                // method then reports true.
                if (_fadeOutNow)
                {
                    _fadeOutNow = false;
                    Tracer.Debug("FadeIn: Changing to fade out.. volume = " + vol);
                    Thread_FadeOut(vol);
                    return true;
                }
                // One 250 ms sleep per step, so 8 steps take about 2 seconds.
                Thread.Sleep(_fadeStep);
            }

            if (_stopFadeThread)
            {
                Tracer.Debug("Fading in stopped.");
                return false;
            }

            // Lands exactly on the target level, because the loop stops one step short and
            // truncates each value.
            Thread_SetFadeVolume(_volume);

            // A fade-out request that arrives after the loop's last check is discarded here.
            _fadeOutNow = false;

            Tracer.Debug("Fade in complete..");
            SetState(AudioState.Playing);
            return true;
        }

        // Return true if fade-out completed, false if 'interrupted' by Fade in
        private bool Thread_FadeOut(int startVolume)
        {
            SetState(AudioState.FadingOut);

            int fadeDurationInMilliSecs = (int)(_fadeDurationSeconds * 1000);
            // This is at least 2 because of the 0.5 s floor on FadeDuration; the check still skips
            // the loop when it is 0.
            int numSteps = fadeDurationInMilliSecs / _fadeStep;
            if (numSteps > 0)
            {
                for (int i = numSteps; i >= 0; i--)
                {
                    if (_stopFadeThread)
                    {
                        Tracer.Debug("Fading out stopped.");
                        return false;
                    }
                    // Counts down from numSteps to 0 inclusive, so the loop runs numSteps + 1
                    // times. From 100 over 8 steps it sets 100, 87, 75, 62, 50, 37, 25, 12, 0.
                    int vol = (int)(i * ((float)startVolume * Expression) / numSteps);
                    Thread_SetFadeVolume(vol); // percent
                    if (_fadeInNow)
                    {
                        _fadeInNow = false;
                        Tracer.Debug("FadeOut: Changing to fade in.. volume = " + vol);
                        // Continues as a fade-in from the current level and returns true without
                        // stopping the player.
                        Thread_FadeIn(vol);
                        return true;
                    }

                    Thread.Sleep(_fadeStep);
                }
            }

            

            // Discards a fade-in request that arrived too late for the loop to see.
            _fadeInNow = false;

            // The player is stopped only after the last step, which sets volume 0.
            _audios.Stop(this);

            // _fadeOutPause chooses the end state; Paused lets a later Play resume.
            if (!_fadeOutPause)
            {
                SetState(AudioState.Dormant);
            }
            else
            {
                SetState(AudioState.Paused);
            }
            return true;
        }

        /// <summary>
        /// Set the current fade volume on the thread that is executing audio playback.
        /// If you override Play() then you should also override Thread_SetFadeVolume
        /// </summary>
        protected virtual void Thread_SetFadeVolume(int volumePercent)
        {
            _audios.SetVolume(this, volumePercent);
        }

        private void Play(bool fadeIn)
        {
            // Resets the multiplier so that an earlier Expression does not scale a new start or
            // fade.
            _expression = 1.0f;

            Tracer.Information("Audio: '{0}' Playing", Name);
            Tracer.Debug("Audio: file '{1}'", Name, Datafile);

            if (_audios == null)
            {
                // With no player, this returns with the state unchanged.
                return;
            }
            // A plain Play during a fade-out ends the fade first. Pause or Stop moves the state to
            // Paused or Dormant, so the switch below resumes or restarts. If Stop fails, the state
            // stays FadingOut, which the switch handles like Dormant.
            if (_state == AudioState.FadingOut)
            {
                if (!fadeIn)
                {
                    if (_fadeOutPause)
                    {
                        Pause();
                    }
                    else
                    {
                        Stop();
                    }
                }
            }
            switch (_state)
            {
                case AudioState.Dormant:
                case AudioState.FadingOut:
                    // A fresh start from position 0. On failure the state stays as it was and
                    // OnStarted does not run.
                    if (!_audios.Play(this, fadeIn, 0))
                    {
                        Tracer.Debug("Audio:play:Error - cannot play '{0}'", Datafile);
                        return;
                    }
                    Tracer.Debug("Audio:playing:audio {0} playing", Name);
                    SetState(AudioState.Playing);
                    // OnStarted runs only on a fresh start, not when resuming.
                    _onStarted.Invoke(this);
                    break;

                case AudioState.Playing:
                case AudioState.FadingIn:
                    Tracer.Debug("Audio:play:audio {0} already playing", Name);
                    break;

                case AudioState.Paused:
                    Tracer.Debug("Audio:play:audio {0} paused - resuming", Name);
                    // The player's return value is not checked on resume; the state becomes
                    // Playing either way.
                    _audios.Play(this, fadeIn, AudioRecord.pausedPosition);
                    SetState(AudioState.Playing);
                    break;
            }
        }       

        internal void RunOnFinished()
        {
            // Marks the track heard, closes it in the player and sets Dormant before any handler
            // runs, so a handler that calls Play starts the track again from the beginning.
            _played = true;
            _audios.Close(this);
            SetState(AudioState.Dormant);
            // The script handler runs before the Finished event subscribers.
            OnFinished.Invoke(this);
            if (Finished != null)
            {
                Finished(this, EventArgs.Empty);
            }
        }

        //
        //  IEditorCommands Interface
        //
        CommandEntry[] _commands;

        /// <summary>
        /// The commands that this object provides.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public CommandEntry[] Commands
        {
            get
            {
                return _commands;
            }
        }

        [Browsable(false)]
        public void DoubleClick()
        {
            // Runs the Preview command with this object as the sender.
            _commands[0].Action(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Stops the player only when the state is Playing, FadingIn or FadingOut; the state
            // itself is left unchanged.
            if (Playing && _audios != null)
            {
                _audios.Stop(this);
            }
        }
    }
}
