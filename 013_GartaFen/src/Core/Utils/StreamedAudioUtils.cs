/*
 * Plays audio from a .NET stream through FMOD by copying the whole stream into a natively
 * allocated block and opening an FMOD stream over that memory. AudioInitialize does the copy and
 * open and keeps both the FMOD handle and the memory pointer. play starts the stream on a new
 * channel at a scaled volume under the shared audio lock, and stop halts it. Dispose closes the
 * stream and then frees the memory. A second AudioInitialize while a stream is open is refused and
 * returns false.
 */
using System;
using System.Runtime.InteropServices;
using GartaFen.Core;
using FmodManaged;
using FmodManaged.FSOUND.Enums;
using FmodManaged.FSOUND.Function;
using System.Diagnostics;

namespace GartaFen.Core.Utils
{
    public class StreamedAudioUtils
    {
        #region Fields
        private bool _disposed = false;
        /// <summary>
        /// FMOD stream handle; IntPtr.Zero means nothing is open, and play and stop check for it
        /// before doing anything.
        /// </summary>
        private IntPtr _audio = IntPtr.Zero;
        /// <summary>
        /// Native copy of the audio bytes, kept until Dispose so that it is freed only after the
        /// stream is closed.
        /// </summary>
        private IntPtr _data = IntPtr.Zero;
        #endregion //Fields
        #region Public Methods

        [DllImport("coredll")]
        private static extern IntPtr LocalAlloc(int flags, int size);

        [DllImport("coredll")]
        private static extern IntPtr LocalFree(IntPtr mem);

        [DllImport("fmod.dll", EntryPoint = "FSOUND_Stream_Open", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern IntPtr Open(IntPtr data, int mode, int offset, int length);

        public StreamedAudioUtils() {}

        public StreamedAudioUtils(System.IO.Stream str)
        {
            AudioInitialize(str);
        }
        public IntPtr Audio
        {
            get
            {
                return this._audio;
            }
            set
            {
                this._audio = value;
            }
        }
        public bool AudioInitialize(System.IO.Stream str)
        {
            bool toReturn = false;
            if (Audio != IntPtr.Zero)
            {
                Tracer.Debug("Audio is already open");
                toReturn =  false;
            }
            else
            {
                // Reading str.Length requires a stream that supports seeking, and the whole
                // content is loaded in one go.
                byte[] data = new byte[str.Length];
                str.Read(data, 0, data.Length);

                IntPtr d = LocalAlloc(0x0040, data.Length);
                Marshal.Copy(data, 0, d, data.Length);
            
                // FSOUND_LOADMEMORY makes FMOD treat the pointer as the data itself and the last
                // argument as its length in bytes.
                Audio = Open(d, (int)FMOD_MODES.FSOUND_LOADMEMORY, 0, data.Length);
                if (Audio == IntPtr.Zero)
                {
                    FMOD_ERRORS err = (FMOD_ERRORS)Information.FSOUND_GetError();
                    Tracer.Debug("Audios: Can't open the stream. FMOD Error:{0}",err);
                    // On failure the native block is freed at once and Audio stays zero, so a
                    // later call can try again.
                    LocalFree(d);
                    toReturn = false;
                }
                else
                {
                    _data = d;
                    toReturn = true;
                }
            }
            return toReturn;
        }
        public void play(Int32 volume)
        {
            // Does nothing when the shared audio engine is not initialised or no stream is open;
            // the lock serialises these FMOD calls with other code that locks the same object.
            if (MediascapeManager.Audio.Initialized)
            {
                lock (MediascapeManager.Audio.Lock)
                {
                    int ch;
                    if (Audio != IntPtr.Zero)
                    {
                        //FSOUND_Stream_PlayEx uses the last parameter to start the playback in a paused state.
                        ch = Stream.FSOUND_Stream_PlayEx(-1, Audio, IntPtr.Zero, true);
                        if (ch != -1)
                        {
                            //set the volume of the channel to given volume.
                            if (volume <= 0)
                                volume = 0;
                            else
                                if (volume >= 100)
                                    volume = 255;
                                else
                                    volume = (volume * 255 / 100);
                            // By this point volume has been clamped and scaled from a 0 to 100
                            // percentage to 0 to 255: for example, 50 gives 50 * 255 / 100 = 127
                            // with integer division, -5 gives 0, and 120 gives 255.
                            Channels.FSOUND_SetVolume(ch, volume);
                            //Unpause to start playing the sound
                            Channels.FSOUND_SetPaused(ch, false);
                        }
                        else
                        {
                            Tracer.Debug("AudioEngine Cannot start in paused mode");
                        }
                    }
                }
            }
        }
        public void stop()
        {
            if (Audio != IntPtr.Zero)
            {
                if (!Stream.FSOUND_Stream_Stop(Audio))
                {
                    Tracer.Debug("StreamedAudioEngine:Stop: Can't stop stream");
                }
                else
                {
                    Tracer.Debug("StreamedAudioEngine:Stop: Stopped ");
                }
            }
        }
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                //close the audio file
                if (!Stream.FSOUND_Stream_Close(Audio))
                {
                    Tracer.Debug("StreamedAudioEngine:Stop: Can't close stream");
                }
                // Audio is cleared and the memory block freed only after the close call, so the
                // native data outlives the open stream.
                Audio = IntPtr.Zero;
                if (_data != IntPtr.Zero)
                {
                    LocalFree(_data);
                    _data = IntPtr.Zero;
                }
            }

        }
        #endregion //Public Methods
    }
}
