/*
 * Plays the project's Audio objects through the FMOD sound library, opening one stream per audio
 * and keeping its stream handle and channel in the audio's AudioRecord. The instance stores itself
 * in the static Audio.Player and clears it on Dispose. Play, Stop, SetVolume, SetPan and Close
 * each hold the shared MediascapeManager.Audio lock around their sound calls and do nothing useful
 * until that system is initialized. End-of-stream notices arrive through an event-catcher window
 * and are matched back to their Audio, and a power-on handler restarts the sound system.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using FmodManaged;
using FmodManaged.FSOUND.Enums;
using FSOUND = FmodManaged.FSOUND;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.ScriptUtils;
using System.ComponentModel;
using GartaFen.Core.Collections;
using GartaFen.Attributes.Type;
using GpsToolsNET;
using System.Threading;
using Microsoft.Win32;

namespace GartaFen.Media {
    #region AudioEngine
    /// <summary>
    /// this class encapsulates the control of the audio part of a teepee project. Media is stored in the Datafile class.
    /// It is treated as a single object by the LR and has only one set of properties. it should be a singleton
    /// </summary>
    [ProjectIcon("audios.gif","audios32.gif")]
    [Description("Adds the ability to play audio to your project")]
    public class Audios:BaseScriptCollection, IMedia, INeedsDisposing, IGroupCollection
    {
        #region Constructor/Destructor

        #region Dispose pattern
        /// <summary>
        /// Makes Dispose run its cleanup only on the first call.
        /// </summary>
        bool _disposed = false; // this is the explicit Dispose tracker
        /// <summary>
        /// Its Handle is passed to FMOD in Play as the window that receives end-of-stream notices,
        /// which then surface as AudioEnded.
        /// </summary>
        AudioEventCatcher _audioEventCatcher = new AudioEventCatcher();

        public Audios()
        {
            // Audio.Player is a single static slot, so a newer Audios instance replaces the
            // reference held by an earlier one.
            Audio.Player = this;

            Tracer.VerboseDebug("AudioEngine:AudioEngine(): constructed");

            // we are interested in the AudioEnded event
            _audioEventCatcher.AudioEnded += new AudioEventCatcher.AudioEndedEventHandler(_audioEventCatcher_AudioEnded);
            // If there is no power notifier, power-on recovery is simply not wired up.
            if (StaticPowerNotifier.EventCatcher != null)
                StaticPowerNotifier.EventCatcher.PowerOn += new EventHandler(RecoverFromPowerOff);
        }

        /// <summary>
        /// Only audios that were playing are paused and remembered, so after the sound-system Reset
        /// only those are started again. Audios that were paused or stopped keep that state.
        /// Nothing happens if the sound system is not initialized.
        /// </summary>
        private void RecoverFromPowerOff(object sender, EventArgs e)
        {
             Tracer.Information("Restarting audio system..");
             if (MediascapeManager.Audio.Initialized)
             {
                 ArrayList paused = new ArrayList();

                 foreach (Audio audio in GetAllAudios())
                 {
                     if (audio.Playing)
                     {
                         paused.Add(audio);
                         audio.Pause();
                     }
                 }

                 MediascapeManager.Audio.Reset();

                 foreach (Audio audio in paused)
                 {
                     audio.Play();
                 }
             }
        }
        /// <summary>
        /// Stops every audio, detaches the end-of-stream and power-on handlers, then calls Stop
        /// directly on any child audio that still reports Playing. Only after that is the static
        /// player slot released.
        /// </summary>
        public void Dispose()
        {
            // Must call Stop so that callbacks get cleaned up.
            if (!_disposed)
            {
                _disposed = true; // so that we only process this _once_

                StopAll();

                if (_audioEventCatcher != null)
                {
                    // Removing with a new delegate works because delegates with the same target
                    // and method compare equal.
                    _audioEventCatcher.AudioEnded -= new AudioEventCatcher.AudioEndedEventHandler(_audioEventCatcher_AudioEnded);
                    _audioEventCatcher = null;
                }
                if (StaticPowerNotifier.EventCatcher != null)
                    StaticPowerNotifier.EventCatcher.PowerOn -= new EventHandler(RecoverFromPowerOff);

                IScriptObject[] childObjects = ScriptObjectUtils.GetChildObjectsRecursive(this);

                foreach (IScriptObject child in childObjects)
                {
                    if (child is Audio)
                    {
                        Audio audio = (Audio)child;
                        if (audio.Playing)
                        {
                            Stop(audio);
                        }
                    }
                }
                Audio.Player = null;
            }
        }
        #endregion

        #endregion

        #region Public properties

        [Category("Status")]
        [Description("Gets the number of audios currently being played by the Audios")]
        [XmlIgnore]
        public int AudiosPlaying
        {
            get
            {
                // The count comes from FMOD's total of playing channels rather than from walking
                // this collection, and it stays 0 while the sound system is not initialized.
                int streamsPlaying = 0;

                if (MediascapeManager.Audio.Initialized)
                {
                    lock (MediascapeManager.Audio.Lock)
                    {
                        streamsPlaying = FSOUND.Function.Information.FSOUND_GetChannelsPlaying();
                    }
                }

                return streamsPlaying;
            }
        }

        [Browsable(false)]
        public Type GroupType
        {
            get{ return typeof(AudioFolder);}
        }

        [Browsable(false)]
        public override Type ItemType
        {
            get{ return typeof(Audio);}
        }
        #endregion


        #region Protected methods and overrides

        // in the case of FMOD it is a good idea to catch the 'Audio Ended' event from FMOD so that
        // we know when the audio has really stopped playing.
        private void _audioEventCatcher_AudioEnded(IntPtr stream, bool endedByCommand)
        {
            // Finds the Audio whose open stream matches the notice; a zeroed stream never matches,
            // so closed audios are skipped. Only a natural end, where endedByCommand is false,
            // runs the audio's finished handling. The loop stops at the first match.
            foreach (Audio audio in GetAllAudios()) 
            {
                if ( audio.AudioRecord.stream == stream && audio.AudioRecord.stream != IntPtr.Zero)
                {
                    if (!endedByCommand)
                    {
                        Tracer.Information("Audio: '{0}' finished", audio.Name);
                        audio.RunOnFinished();
                    }
                    else
                    {
                        Tracer.Information("Audio: '{0}' stopped", audio.Name);
                    }
                    break;
                }
            }
        }

        #endregion

		#region Public methods used to control the audio
		/// <summary>
		/// Stops all the audios
		/// </summary>
        [Description("Stops all playing audios")]
        public void StopAll()
        {
            // Only audios reporting Playing are stopped. The list is built fresh, so stopping one
            // does not disturb the iteration.
            foreach (Audio audio in GetAllAudios())
            {
                if (audio.Playing)
                {
                    audio.Stop();
                }
            }
        }

		/// <summary>
		/// Pauses all audios
		/// </summary>
        [Description("Pauses all playing audios")]
        public void PauseAll()
        {
            foreach (Audio audio in GetAllAudios())
            {
                if (audio.Playing)
                {
                    audio.Pause();
                }
            }

        }

		/// <summary>
		/// Resumes all audios
		/// </summary>
        [Description("Resumes the playback of all audios that are currently paused")]
        public void ResumeAll()
        {
            foreach (Audio audio in GetAllAudios())
            {
                // Only audios flagged Paused are restarted, so stopped audios stay silent.
                if (audio.Paused)
                {
                    audio.Play();
                }
            }
        }

		/// <summary>
		/// Resets the heard flag on all audio objects
		/// </summary>
        [Description("Resets the Heard property on all audios")]
        public void Reset()
        {
            // Clears the heard flag on every audio, whether or not it is playing.
            foreach (Audio audio in GetAllAudios())
            {
                audio.SetHeard(false);
            }
        }

		/// <summary>
		/// Fades out all playing audios
		/// </summary>
        [Description("Fades out all playing audios. Note that the fade duration is specified by the FadeDuration property for each audio individually.")]
        public void FadeOutAll()
        {
            foreach (Audio audio in GetAllAudios())
            {
                if (audio.Playing)
                {
                    audio.FadeOutAndStop();
                }
            }
        }
		#endregion

        #region Internal methods
        /// <summary>
        /// Walks the child objects recursively, so audios nested inside folders are included. A new
        /// list is returned on each call, which lets callers change audio state while they iterate
        /// it.
        /// </summary>
        internal ArrayList GetAllAudios()
        {
            ArrayList audios = new ArrayList();

            IScriptObject[] childObjects = ScriptObjectUtils.GetChildObjectsRecursive(this);

            foreach (IScriptObject child in childObjects)
            {
                Audio audio = child as Audio;
                if (audio != null)
                {
                    audios.Add(audio);
                }
            }

            return audios;
        }

        internal bool SetVolume(Audio audio, int volume)
        {
            if (MediascapeManager.Audio.Initialized)
            {
                lock (MediascapeManager.Audio.Lock)
                {
                    // A channel of -1 means the audio has no open channel, so there is nothing to
                    // adjust and the method reports false.
                    if (audio.AudioRecord.channel == -1)
                    {
                        Tracer.Debug("AudioEngine:SetVolume:Audio is not ready");
                        return false;
                    }

                    // FMOD works with 0-255
                    volume = (volume <= 0) ? 0 : ( (volume >= 100) ? 255 : (volume * 255)/100);

                    // Before this call the volume was clamped to 0..100 and scaled to FMOD's
                    // 0..255 range by integer division. For example, 50 becomes 12750 / 100 = 127,
                    // and any value of 100 or more becomes 255.
                    FSOUND.Function.Channels.FSOUND_SetVolume(audio.AudioRecord.channel, volume);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The order is: open the stream, register the end callback, fix the loop mode, claim a
        /// channel in paused mode, set volume, pan and start time, and finally unpause. It returns
        /// false if the stream is already open, the file is missing, opening fails, no channel is
        /// free, unpausing fails, or the sound system is not initialized.
        /// </summary>
        internal bool Play(Audio audio, bool fadeIn, int positionMS)
        {
            string file = audio.Datafile.GetAbsolutePath(audio);

            if (MediascapeManager.Audio.Initialized)
            {
                
                
                lock (MediascapeManager.Audio.Lock)
                {
                    // A nonzero stream means this audio is already open, so a second Play is
                    // refused instead of opening a second stream.
                    if ( audio.AudioRecord.stream != IntPtr.Zero )
                    {
                        Tracer.Debug("Audios:Play: File is already open");
                        return false;
                    }

                    if (System.IO.File.Exists(file))
                    {

                        FSOUND_MODES mode = FSOUND_MODES.FSOUND_NORMAL;

                        Tracer.Debug("Audios: Trying to open " + file);

                        audio.AudioRecord.stream = FSOUND.Function.Stream.FSOUND_Stream_Open(file, mode, 0, 0);
                        if (audio.AudioRecord.stream == IntPtr.Zero)
                        {
                            // FMOD signals a failed open only through the null handle, so the
                            // error code is fetched here for the log.
                            FMOD_ERRORS error = (FMOD_ERRORS)FSOUND.Function.Information.FSOUND_GetError();

                            Tracer.Debug("Audios: Can't open '{0}' even though it exists. FMOD Error:{1}", file, error);
                            return false;
                        }
                        else
                        {
                            // If the end callback cannot be registered, this is only logged and
                            // playback still proceeds; the audio then gets no end-of-stream notice
                            // through the catcher.
                            try
                            {
                                // sign up for the end of stream callback
                                if (!FSOUND.Function.Stream.FSOUND_Stream_SetEndCallbackWM(
                                        audio.AudioRecord.stream, _audioEventCatcher.Handle, new IntPtr(0)))
                                {
                                    Tracer.Debug("AudioEngine:Open:Cannot set up end of stream calback for {0}", file);
                                }
                                
                            }
                            catch( Exception e)
                            {
                                Tracer.Debug(e.Message);
                                if (e.InnerException != null)
                                {
                                    Tracer.Debug(e.InnerException.Message);
                                }
                            }

                            // The loop mode is taken from the audio's Loop flag at the moment the
                            // stream opens.
                            FSOUND.Function.Stream.FSOUND_Stream_SetMode(audio.AudioRecord.stream, (audio.Loop ? FSOUND_MODES.FSOUND_LOOP_NORMAL : FSOUND_MODES.FSOUND_LOOP_OFF));

                            // Passing -1 asks FMOD for any free channel. Starting paused lets
                            // volume, pan and start position be set before anything is heard.
                            audio.AudioRecord.channel = FSOUND.Function.Stream.FSOUND_Stream_PlayEx( -1,
                                                            audio.AudioRecord.stream,
                                                            IntPtr.Zero, // send it to an unused channel
                                                            true);       // start in paused mode

                            if (audio.AudioRecord.channel == -1)
                            {
                                Tracer.Debug("AudioEngine:Open:Cannot start in paused mode", file);

                                // must close the stream now since we won't get an end of stream callback
                                FSOUND.Function.Stream.FSOUND_Stream_Close(audio.AudioRecord.stream);
                                // Clearing both fields marks the audio as closed, so a later Play
                                // can open it again.
                                audio.AudioRecord.stream = IntPtr.Zero;
                                audio.AudioRecord.channel = -1;

                                return false;
                            }
                        }
                    }
                    else
                    {
                        Tracer.Error("Audios:Play:File '{0}' not found", file);
                        return false;
                    }
                }

                // Play it
                if (!SetVolume(audio, fadeIn ? 0 : (int)audio.Volume))
                {
                    Tracer.Debug("Audios:Play:Error - could not set volume for {0}", Name);

                }

                // Set the pan (must do it before we Play it)
                if (!SetPan(audio, (int)audio.Pan))
                {
                    Tracer.Debug("Audios:Play:Error - could not set pan for {0}", Name);
                }

                // By this point the volume has been set to 0 when fading in, or to the audio's
                // Volume otherwise, and the pan has been set too, all while the channel is still
                // paused. A nonzero start position then seeks the stream before it is unpaused.
                if (positionMS != 0)
                {
                    FSOUND.Function.Stream.FSOUND_Stream_SetTime(audio.AudioRecord.stream, positionMS);
                }

                lock (MediascapeManager.Audio.Lock)
                {
                    // Unpausing is the step that makes the audio audible, so its result decides
                    // what Play returns.
                    if (!FSOUND.Function.Channels.FSOUND_SetPaused(audio.AudioRecord.channel, false))
                    {
                        Tracer.Debug("Audios:Play:Can't unpause " + audio.Name);
                        return false;
                    }
                }
            }
            else
            {
                Tracer.Debug("Audios:Play: Not initialized");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Records the current time into pausedPosition, stops and closes the stream, and zeroes
        /// the stream and channel fields so the audio reads as closed. Stop or close failures are
        /// only logged. The method returns false only when the sound system is not initialized or
        /// no stream is open.
        /// </summary>
        internal bool Stop(Audio audio)
        {
            if (MediascapeManager.Audio.Initialized)
            {
                lock (MediascapeManager.Audio.Lock)
                {
                    if (audio.AudioRecord.stream.ToInt32() == 0)
                    {
                        Tracer.Debug("AudioEngine:Stop:Error - audio stream is null");
                        return false;
                    }

                    // save away the current position just to be sure
                    audio.AudioRecord.pausedPosition = FSOUND.Function.Stream.FSOUND_Stream_GetTime(audio.AudioRecord.stream);

                    if (!FSOUND.Function.Stream.FSOUND_Stream_Stop(audio.AudioRecord.stream))
                    {
                        Tracer.Debug("AudioEngine:Stop: Can't stop stream");
                    }

                    if (!FSOUND.Function.Stream.FSOUND_Stream_Close(audio.AudioRecord.stream))
                    {
                        Tracer.Debug("AudioEngine:Stop: Can't close stream");
                    }
                    audio.AudioRecord.stream = IntPtr.Zero;
                    audio.AudioRecord.channel = -1;

                    Tracer.Debug("AudioEngine:Stop: Stopped '{0}'", audio.Name);

                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only closes the stream under the lock. Unlike Stop, it records no position and leaves
        /// the AudioRecord fields as they are.
        /// </summary>
        internal void Close(Audio audio)
        {
            if (MediascapeManager.Audio.Initialized)
            {
                lock (MediascapeManager.Audio.Lock)
                {
                    if (!FSOUND.Function.Stream.FSOUND_Stream_Close(audio.AudioRecord.stream))
                    {
                        Tracer.Debug("AudioEngine:Stop: Can't close stream");
                    }
                }
            }
        }

        internal bool SetPan(Audio audio, int pan)
        {
            if (MediascapeManager.Audio.Initialized)
            {
                lock (MediascapeManager.Audio.Lock)
                {
                    if (audio.AudioRecord.channel == -1)
                    {
                        Tracer.Debug("AudioEngine:SetVolume:Audio is not ready");
                        return false;
                    }

                    // FMOD works with 0-255
                    pan = ((pan + 100) * 255) / 200;

                    // The pan computed above maps -100..100 linearly onto 0..255: -100 becomes 0,
                    // 0 becomes 100 * 255 / 200 = 127, and 100 becomes 255. The stream's mode is
                    // read next to check whether the stream is stereo.
                    uint mode = FSOUND.Function.Stream.FSOUND_Stream_GetMode(audio.AudioRecord.stream);

                    // Stereo streams are given -1 instead of the computed value, so the audio's
                    // Pan setting affects only non-stereo streams.
                    if ((mode & (uint)FSOUND_MODES.FSOUND_STEREO) == (uint)FSOUND_MODES.FSOUND_STEREO)
                    {
                        FSOUND.Function.Channels.FSOUND_SetPan(audio.AudioRecord.channel, -1);
                    }
                    else
                    {
                        FSOUND.Function.Channels.FSOUND_SetPan(audio.AudioRecord.channel, pan);
                    }
                }
            }
            else
            {
                return false;
            }

            return true;

        }

        #endregion

        #region Serialization methods
        /// <summary>
        /// Uses the AudioObjects element name, the same one AudioFolder uses, so audio items
        /// serialize under one name at both levels.
        /// </summary>
        [XmlElement("AudioObjects")]
        [Browsable(false)]
        public override NotifyArrayList Items
        {
            get{return base.Items;}
            set{base.Items=value;}
        }
        #endregion

        #region Events
        public delegate void MediaStoppedEventHandler(Audios sender, MediaStoppedEventArgs e);

        /// <summary>
        /// Holds the Audio that stopped, for handlers of the delegate declared above.
        /// </summary>
        public class MediaStoppedEventArgs
        {
            Audio _audio;
            public MediaStoppedEventArgs(Audio a)
            {
                _audio = a;
            }

            public Audio Audio
            {
                get{return _audio;}
            }
        }
        #endregion
    }
    #endregion
}
