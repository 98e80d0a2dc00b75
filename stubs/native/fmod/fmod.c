/* Stand-in for the FMOD audio engine (fmod.dll): a plain engine that plays nothing but keeps
   the state of its streams and channels (open, mode, time, playing, paused, volume, pan), so
   the audio code of GartaFen runs and can be checked. Built into libfmod.so. */
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <stdlib.h>

#define MAX_CHANNELS 32
/* Mode flags, matching stubs/FmodManaged. */
#define MODE_LOADMEMORY 0x8000 /* FSOUND_LOADMEMORY */
/* Error codes, matching FMOD_ERRORS in stubs/FmodManaged. */
enum { ERR_NONE, ERR_UNINITIALIZED, ERR_FILE_NOTFOUND, ERR_INVALID_PARAM, ERR_CHANNEL_ALLOC };

typedef struct stream { unsigned int mode; int time; int channel; } stream;
typedef struct channel { stream *s; int used, paused, volume, pan; } channel;

static int initialized, error, maxchannels;
static channel channels[MAX_CHANNELS];

static int fail(int e) { error = e; return 0; }

int FSOUND_SetMixer(int mixer) { return 1; }

int FSOUND_Init(int mixrate, int maxsoftwarechannels, unsigned int flags)
{
	if (mixrate <= 0 || maxsoftwarechannels <= 0) return fail(ERR_INVALID_PARAM);
	maxchannels = maxsoftwarechannels < MAX_CHANNELS ? maxsoftwarechannels : MAX_CHANNELS;
	memset(channels, 0, sizeof channels);
	initialized = 1;
	error = ERR_NONE;
	return 1;
}

void FSOUND_Close(void) { initialized = 0; memset(channels, 0, sizeof channels); }

int FSOUND_GetError(void) { return error; }

int FSOUND_GetChannelsPlaying(void)
{
	int i, n = 0;
	for (i = 0; i < maxchannels; i++)
		if (channels[i].used && !channels[i].paused) n++;
	return n;
}

static channel *get(int ch)
{
	if (ch < 0 || ch >= maxchannels || !channels[ch].used) { error = ERR_INVALID_PARAM; return NULL; }
	return &channels[ch];
}

int FSOUND_SetVolume(int ch, int vol) { channel *c = get(ch); if (!c) return 0; c->volume = vol < 0 ? 0 : vol > 255 ? 255 : vol; return 1; }
int FSOUND_SetPaused(int ch, int paused) { channel *c = get(ch); if (!c) return 0; c->paused = paused != 0; return 1; }
int FSOUND_SetPan(int ch, int pan) { channel *c = get(ch); if (!c) return 0; c->pan = pan; return 1; }

/* name_or_data is a file name, or the sound itself when mode has MODE_LOADMEMORY. */
stream *FSOUND_Stream_Open(const char *name_or_data, unsigned int mode, int offset, int length)
{
	stream *s;
	if (!initialized) { error = ERR_UNINITIALIZED; return NULL; }
	if (name_or_data == NULL) { error = ERR_INVALID_PARAM; return NULL; }
	if (!(mode & MODE_LOADMEMORY))
	{
		FILE *f = fopen(name_or_data, "rb");
		if (!f) { error = ERR_FILE_NOTFOUND; return NULL; }
		fclose(f);
	}
	else if (length <= 0) { error = ERR_INVALID_PARAM; return NULL; }
	s = calloc(1, sizeof *s);
	s->mode = mode;
	s->channel = -1;
	return s;
}

int FSOUND_Stream_PlayEx(int ch, stream *s, void *dsp, int startpaused)
{
	int i;
	if (!initialized || s == NULL) { error = ERR_INVALID_PARAM; return -1; }
	if (ch < 0)
		for (i = 0; i < maxchannels && ch < 0; i++)
			if (!channels[i].used) ch = i;
	if (ch < 0 || ch >= maxchannels) { error = ERR_CHANNEL_ALLOC; return -1; }
	channels[ch].used = 1;
	channels[ch].s = s;
	channels[ch].paused = startpaused != 0;
	channels[ch].volume = 255;
	channels[ch].pan = 128;
	s->channel = ch;
	return ch;
}

int FSOUND_Stream_Stop(stream *s)
{
	if (s == NULL) return fail(ERR_INVALID_PARAM);
	if (s->channel >= 0) memset(&channels[s->channel], 0, sizeof(channel));
	s->channel = -1;
	s->time = 0;
	return 1;
}

int FSOUND_Stream_Close(stream *s)
{
	if (s == NULL) return fail(ERR_INVALID_PARAM);
	FSOUND_Stream_Stop(s);
	free(s);
	return 1;
}

/* The stand-in never reaches the end of a stream, so no message is ever posted. */
int FSOUND_Stream_SetEndCallbackWM(stream *s, void *hwnd, void *param) { return s != NULL ? 1 : fail(ERR_INVALID_PARAM); }

int FSOUND_Stream_SetMode(stream *s, unsigned int mode) { if (s == NULL) return fail(ERR_INVALID_PARAM); s->mode = (s->mode & MODE_LOADMEMORY) | mode; return 1; }
unsigned int FSOUND_Stream_GetMode(stream *s) { return s != NULL ? s->mode : 0; }
int FSOUND_Stream_SetTime(stream *s, int ms) { if (s == NULL || ms < 0) return fail(ERR_INVALID_PARAM); s->time = ms; return 1; }
int FSOUND_Stream_GetTime(stream *s) { return s != NULL ? s->time : 0; }
