/* Stand-in for coredll.dll of Windows CE, the calls GartaFen's core makes: events (create,
   set/reset/pulse, wait for one or several), power notification message queues (the PC posts
   no power message: a SIGUSR1 to the process stands for the device coming back on, and each
   queue then gets the suspend transition it would read on waking), LocalAlloc and LocalFree, and hotkeys (registered
   per window and id; a key the device's buttons send through keybd_event reaches the window
   that registered it as WM_HOTKEY), and the player's calls (shell windows, platform type, key
   state, wave volume) below. Built into libcoredll.so. */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <pthread.h>
#include <time.h>
#include <errno.h>
#include <signal.h>
#include <unistd.h>

#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102
#define WAIT_FAILED 0xFFFFFFFF
#define EVENT_PULSE 1
#define EVENT_RESET 2
#define EVENT_SET 3
#define LMEM_ZEROINIT 0x40

typedef struct object {
	int manual, signaled, pending;
	unsigned long pulses;
	char *name;
	struct object *next;
} object;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static object *named;

static object *create(const char *name, int manual, int initial)
{
	object *o;
	pthread_mutex_lock(&lock);
	for (o = named; name && o; o = o->next)
		if (strcmp(o->name, name) == 0) { pthread_mutex_unlock(&lock); return o; }
	o = calloc(1, sizeof *o);
	o->manual = manual;
	o->signaled = initial;
	if (name) { o->name = strdup(name); o->next = named; named = o; }
	pthread_mutex_unlock(&lock);
	return o;
}

void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
	return create(name, manualReset, initialState);
}

int EventModify(object *o, unsigned int func)
{
	if (o == NULL) return 0;
	pthread_mutex_lock(&lock);
	if (func == EVENT_SET) o->signaled = 1;
	else if (func == EVENT_RESET) o->signaled = 0;
	else if (func == EVENT_PULSE) { o->pulses++; o->signaled = 0; }
	pthread_cond_broadcast(&changed);
	pthread_mutex_unlock(&lock);
	return 1;
}

/* Waits until one of the objects is signalled (or pulsed) and returns its index. */
unsigned int WaitForMultipleObjects(unsigned int count, object **handles, int waitAll, int ms)
{
	unsigned long seen[64];
	unsigned int i, result = WAIT_TIMEOUT;
	struct timespec until;
	if (count == 0 || count > 64) return WAIT_FAILED;
	clock_gettime(CLOCK_REALTIME, &until);
	until.tv_sec += ms / 1000;
	until.tv_nsec += (long)(ms % 1000) * 1000000;
	if (until.tv_nsec >= 1000000000) { until.tv_sec++; until.tv_nsec -= 1000000000; }
	pthread_mutex_lock(&lock);
	for (i = 0; i < count; i++) seen[i] = handles[i] ? handles[i]->pulses : 0;
	for (;;)
	{
		for (i = 0; i < count && result == WAIT_TIMEOUT; i++)
		{
			object *o = handles[i];
			if (o && (o->signaled || o->pulses != seen[i]))
			{
				if (!o->manual) o->signaled = 0;
				result = WAIT_OBJECT_0 + i;
			}
		}
		if (result != WAIT_TIMEOUT) break;
		if (ms < 0) pthread_cond_wait(&changed, &lock);
		else if (pthread_cond_timedwait(&changed, &lock, &until) == ETIMEDOUT) break;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

unsigned int WaitForSingleObject(object *handle, int ms)
{
	return WaitForMultipleObjects(1, &handle, 0, ms);
}

#define POWER_STATE_SUSPEND 0x00200000
static object *queues; /* unnamed, so linked through next */
static int wake[2] = { -1, -1 };

void *CreateMsgQueue(const char *name, void *options)
{
	object *o = create(NULL, 0, 0);
	pthread_mutex_lock(&lock);
	o->next = queues;
	queues = o;
	pthread_mutex_unlock(&lock);
	return o;
}

static void on_resume(int signal)
{
	char c = 0;
	if (write(wake[1], &c, 1) < 0) {}
}

/* Turns each SIGUSR1 (written to a pipe by the handler) into a message on every queue. */
static void *resumes(void *unused)
{
	char c;
	object *o;
	while (read(wake[0], &c, 1) == 1) {
		pthread_mutex_lock(&lock);
		for (o = queues; o; o = o->next) {
			o->pending++;
			o->signaled = 1;
		}
		pthread_cond_broadcast(&changed);
		pthread_mutex_unlock(&lock);
	}
	return NULL;
}

void *RequestPowerNotifications(void *queue, unsigned int flags)
{
	pthread_t thread;
	struct sigaction action;
	pthread_mutex_lock(&lock);
	if (wake[0] < 0 && pipe(wake) == 0) {
		pthread_create(&thread, NULL, resumes, NULL);
		memset(&action, 0, sizeof action);
		action.sa_handler = on_resume;
		action.sa_flags = SA_RESTART;
		sigaction(SIGUSR1, &action, NULL);
	}
	pthread_mutex_unlock(&lock);
	return queue;
}

/* A POWER_BROADCAST: the transition (PBT_TRANSITION), the state's flags, no name. */
int ReadMsgQueue(object *queue, void *buffer, unsigned int size, unsigned int *read, int timeout, unsigned int *flags)
{
	uint32_t message[3] = { 1, POWER_STATE_SUSPEND, 0 };
	int ok = 0;
	if (read) *read = 0;
	pthread_mutex_lock(&lock);
	if (queue && queue->pending > 0 && size >= sizeof message) {
		queue->pending--;
		queue->signaled = queue->pending > 0;
		memcpy(buffer, message, sizeof message);
		if (read) *read = sizeof message;
		ok = 1;
	}
	pthread_mutex_unlock(&lock);
	return ok;
}

void *LocalAlloc(int flags, int size)
{
	return (flags & LMEM_ZEROINIT) ? calloc(1, size) : malloc(size);
}

void *LocalFree(void *mem)
{
	free(mem);
	return NULL;
}

#define HOTKEYS 64
static struct { void *hwnd; int id; unsigned int modifiers; int key; } hotkeys[HOTKEYS];
static int hotkey_count;

int RegisterHotKey(void *hwnd, int id, unsigned int modifiers, int key)
{
	int i, ok = 0;
	pthread_mutex_lock(&lock);
	for (i = 0; i < hotkey_count; i++)
		if (hotkeys[i].hwnd == hwnd && hotkeys[i].id == id)
			break;
	if (i == hotkey_count && hotkey_count < HOTKEYS) {
		hotkeys[hotkey_count].hwnd = hwnd;
		hotkeys[hotkey_count].id = id;
		hotkeys[hotkey_count].modifiers = modifiers;
		hotkeys[hotkey_count].key = key;
		hotkey_count++;
		ok = 1;
	}
	pthread_mutex_unlock(&lock);
	return ok;
}

int UnregisterHotKey(void *hwnd, int id)
{
	int i, ok = 0;
	pthread_mutex_lock(&lock);
	for (i = 0; i < hotkey_count; i++) {
		if (hotkeys[i].hwnd == hwnd && hotkeys[i].id == id) {
			hotkeys[i] = hotkeys[--hotkey_count];
			ok = 1;
			break;
		}
	}
	pthread_mutex_unlock(&lock);
	return ok;
}

/* GetSystemPowerStatusEx (015's Device): this machine's power supply from /sys/class/power_supply
   (the first battery's capacity and whether a mains supply is online); a machine without a
   battery reports mains power and an unknown charge (255), as Windows CE does. */
typedef struct {
	unsigned char ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1;
	uint32_t BatteryLifeTime, BatteryFullLifeTime;
	unsigned char Reserved2, BackupBatteryFlag, BackupBatteryLifePercent, Reserved3;
	uint32_t BackupBatteryLifeTime, BackupBatteryFullLifeTime;
} SYSTEM_POWER_STATUS_EX;

#include <stdio.h>
#include <dirent.h>

static int read_supply(const char *supply, const char *file, char *out, int size)
{
	char path[512];
	snprintf(path, sizeof path, "/sys/class/power_supply/%s/%s", supply, file);
	FILE *f = fopen(path, "r");
	if (!f)
		return 0;
	int ok = fgets(out, size, f) != NULL;
	fclose(f);
	return ok;
}

unsigned int GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX *status, int update)
{
	char value[64];
	int battery = -1, mains = 0, any_mains = 0;
	DIR *dir = opendir("/sys/class/power_supply");
	struct dirent *e;
	while (dir && (e = readdir(dir)) != NULL) {
		if (e->d_name[0] == '.' || !read_supply(e->d_name, "type", value, sizeof value))
			continue;
		if (strncmp(value, "Battery", 7) == 0 && battery < 0 && read_supply(e->d_name, "capacity", value, sizeof value))
			battery = atoi(value);
		else if (strncmp(value, "Mains", 5) == 0) {
			any_mains = 1;
			if (read_supply(e->d_name, "online", value, sizeof value) && atoi(value) == 1)
				mains = 1;
		}
	}
	if (dir)
		closedir(dir);
	memset(status, 0, sizeof *status);
	status->ACLineStatus = (mains || !any_mains) ? 1 : 0;
	status->BatteryFlag = battery < 0 ? 128 : 0;
	status->BatteryLifePercent = battery < 0 ? 255 : (unsigned char)battery;
	status->BatteryLifeTime = status->BatteryFullLifeTime = 0xFFFFFFFF;
	status->BackupBatteryFlag = 128;
	status->BackupBatteryLifePercent = 255;
	status->BackupBatteryLifeTime = status->BackupBatteryFullLifeTime = 0xFFFFFFFF;
	return 1;
}

/* The player's calls. Windows: the device shell's task bar ("HHTaskBar", at the top of the
   screen) and the program's own window (the foreground window, found by its title and the
   Compact Framework's window class); MoveWindow
   and ShowWindow keep their place and state (Mono's windows are not these). */
#define WM_HOTKEY 0x0312
#define KEYEVENTF_KEYUP 2
#define MOD_KEYUP 0x1000

typedef struct { const char *cls; int x, y, w, h, cmd; } window;
static window windows[] = { { "HHTaskBar", 0, 0, 240, 26, 5 }, { "#NETCF_AGL_BASE_", 0, 0, 240, 320, 5 } };
#define TASKBAR ((void *)1)
#define PROGRAM ((void *)2)

static window *find(void *hwnd)
{
	return (hwnd == TASKBAR || hwnd == PROGRAM) ? &windows[(intptr_t)hwnd - 1] : NULL;
}

void *FindWindow(const char *className, const char *windowName)
{
	if (className && strcmp(className, windows[0].cls) == 0)
		return TASKBAR;
	return (!className || strcmp(className, windows[1].cls) == 0) && windowName ? PROGRAM : NULL;
}

void *GetForegroundWindow(void)
{
	return PROGRAM;
}

int GetClassName(void *hwnd, char *className, int maxCount)
{
	window *w = find(hwnd);
	if (!w || maxCount <= 0)
		return 0;
	strncpy(className, w->cls, maxCount - 1);
	className[maxCount - 1] = 0;
	return strlen(className);
}

int MoveWindow(void *hwnd, int x, int y, int width, int height, int repaint)
{
	window *w = find(hwnd);
	if (!w)
		return 0;
	w->x = x; w->y = y; w->w = width; w->h = height;
	return 1;
}

int ShowWindow(void *hwnd, int cmd)
{
	window *w = find(hwnd);
	int was = w && w->cmd != 0;
	if (w)
		w->cmd = cmd;
	return was;
}

/* SPI_GETPLATFORMTYPE: "PocketPC" (the touch player), or what WINCE_PLATFORM names
   ("SmartPhone" for the keypad one). */
int SystemParametersInfo(unsigned int action, unsigned int param, char *value, unsigned int winIni)
{
	const char *platform = getenv("WINCE_PLATFORM");
	if (action != 257 || !value || param == 0)
		return 0;
	strncpy(value, platform && *platform ? platform : "PocketPC", param - 1);
	value[param - 1] = 0;
	return 1;
}

/* Keys: keybd_event presses and releases a key, as the device's buttons do; a key registered
   as a hotkey goes to its window as WM_HOTKEY (on release when registered with MOD_KEYUP), through
   the sink that the Microsoft.WindowsCE.Forms stand-in's MessageWindow gives here. */
typedef void (*message_sink)(void *hwnd, int msg, intptr_t wParam, intptr_t lParam);
static message_sink sink;
static unsigned char down[256];

void SetMessageSink(message_sink s)
{
	sink = s;
}

void keybd_event(unsigned char vk, unsigned char scan, int flags, int extra)
{
	int i, up = (flags & KEYEVENTF_KEYUP) != 0;
	void *hwnd = NULL;
	intptr_t id = 0, lParam = 0;
	pthread_mutex_lock(&lock);
	down[vk] = !up;
	for (i = 0; i < hotkey_count && !hwnd; i++)
		if (hotkeys[i].key == vk && up == ((hotkeys[i].modifiers & MOD_KEYUP) != 0)) {
			hwnd = hotkeys[i].hwnd;
			id = hotkeys[i].id;
			lParam = (intptr_t)((hotkeys[i].modifiers & 0xFFFF) | ((unsigned int)vk << 16));
		}
	pthread_mutex_unlock(&lock);
	if (hwnd && sink)
		sink(hwnd, WM_HOTKEY, id, lParam);
}

/* The high bit while the key is down (Windows CE keeps no "pressed since" bit). */
short GetAsyncKeyState(int vk)
{
	return (vk >= 0 && vk < 256 && down[vk]) ? (short)0x8000 : 0;
}

/* The wave device's volume (left in the low word, right in the high word), kept here. */
static uint32_t volume = 0xFFFFFFFF;

unsigned int waveOutGetVolume(void *device, uint32_t *value)
{
	*value = volume;
	return 0;
}

unsigned int waveOutSetVolume(void *device, uint32_t value)
{
	volume = value;
	return 0;
}
