// Stand-in for FmodManaged, the managed wrapper of the FMOD audio engine: the calls GartaFen makes,
// passed to the native stand-in fmod.dll (stubs/native/fmod), which keeps stream and channel state.
using System;
using System.Runtime.InteropServices;
using FmodManaged.FSOUND.Enums;

namespace FmodManaged.FSOUND.Enums
{
	public enum FSOUND_MIXERTYPES { FSOUND_MIXER_AUTODETECT }

	[Flags]
	public enum FSOUND_INIT_FLAGS : uint { FSOUND_INIT_GLOBALFOCUS = 0x1 }

	[Flags]
	public enum FSOUND_MODES : uint
	{
		FSOUND_LOOP_OFF = 0x1,
		FSOUND_LOOP_NORMAL = 0x2,
		FSOUND_STEREO = 0x40,
		FSOUND_NORMAL = 0x80,
		FSOUND_LOADMEMORY = 0x8000
	}

	/// <summary>The memory flag under the name the streamed audio code uses.</summary>
	public enum FMOD_MODES : uint { FSOUND_LOADMEMORY = FSOUND_MODES.FSOUND_LOADMEMORY }

	public enum FMOD_ERRORS { FMOD_ERR_NONE, FMOD_ERR_UNINITIALIZED, FMOD_ERR_FILE_NOTFOUND, FMOD_ERR_INVALID_PARAM, FMOD_ERR_CHANNEL_ALLOC }
}

namespace FmodManaged.FSOUND.Function
{
	public static class Initialization
	{
		[DllImport("fmod.dll")]
		public static extern bool FSOUND_SetMixer(FSOUND_MIXERTYPES mixer);

		[DllImport("fmod.dll")]
		public static extern bool FSOUND_Init(int mixrate, int maxSoftwareChannels, FSOUND_INIT_FLAGS flags);

		[DllImport("fmod.dll")]
		public static extern void FSOUND_Close();
	}

	public static class Information
	{
		[DllImport("fmod.dll")]
		public static extern int FSOUND_GetError();

		[DllImport("fmod.dll")]
		public static extern int FSOUND_GetChannelsPlaying();
	}

	public static class Channels
	{
		[DllImport("fmod.dll")]
		public static extern bool FSOUND_SetVolume(int channel, int volume);

		[DllImport("fmod.dll")]
		public static extern bool FSOUND_SetPaused(int channel, bool paused);

		[DllImport("fmod.dll")]
		public static extern bool FSOUND_SetPan(int channel, int pan);
	}

	public static class Stream
	{
		[DllImport("fmod.dll", CharSet = CharSet.Ansi)]
		public static extern IntPtr FSOUND_Stream_Open(string name, FSOUND_MODES mode, int offset, int length);

		[DllImport("fmod.dll")]
		public static extern int FSOUND_Stream_PlayEx(int channel, IntPtr stream, IntPtr dsp, bool startPaused);

		[DllImport("fmod.dll")]
		public static extern bool FSOUND_Stream_Stop(IntPtr stream);

		[DllImport("fmod.dll")]
		public static extern bool FSOUND_Stream_Close(IntPtr stream);

		[DllImport("fmod.dll")]
		public static extern bool FSOUND_Stream_SetEndCallbackWM(IntPtr stream, IntPtr hwnd, IntPtr param);

		[DllImport("fmod.dll")]
		public static extern bool FSOUND_Stream_SetMode(IntPtr stream, FSOUND_MODES mode);

		[DllImport("fmod.dll")]
		public static extern uint FSOUND_Stream_GetMode(IntPtr stream);

		[DllImport("fmod.dll")]
		public static extern bool FSOUND_Stream_SetTime(IntPtr stream, int ms);

		[DllImport("fmod.dll")]
		public static extern int FSOUND_Stream_GetTime(IntPtr stream);
	}
}
