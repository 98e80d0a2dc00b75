/* Plain stand-in for the parts of the PanelView device's coredll.dll that ToolBoxLib calls: the
   System event log (kept as <evt .../> lines in the file that PV_EVENTLOG names, default
   eventlog.xml in the current folder; as on the device, an event is reported only through a
   handle from RegisterEventSourceW), OutputDebugString (to stderr), GlobalMemoryStatus (this
   machine's /proc/meminfo), GetSystemPowerStatusEx2 (no backup battery here: its state is
   unknown), and the service calls that start and stop the TestMon service. The TestMon stand-in
   answers telnet commands on localhost port 23 with the "TestMon>" prompt; it has no Tux engine,
   so every "tux" test reports a failure. Built into libPanelViewCoredll.so by ToolBoxLib.csproj;
   ToolBoxLib.dll.config maps "coredll" to it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <time.h>
#include <pthread.h>
#include <unistd.h>
#include <netinet/in.h>
#include <arpa/inet.h>
#include <sys/socket.h>

#define TESTMON_PORT 23

typedef struct { long offset; int source; } event_log;

static const char *log_path(void)
{
    const char *p = getenv("PV_EVENTLOG");
    return p && *p ? p : "eventlog.xml";
}

uintptr_t OpenEventLogW(const char *server, const char *source)
{
    return (uintptr_t)calloc(1, sizeof(event_log));
}

int CloseEventLog(uintptr_t h) { free((void *)h); return 1; }

uintptr_t RegisterEventSourceW(const char *server, const char *source)
{
    event_log *log = calloc(1, sizeof(event_log));
    if (log) log->source = 1;
    return (uintptr_t)log;
}

int DeregisterEventSource(uintptr_t h) { free((void *)h); return 1; }

int LockEventLog(uintptr_t h) { return h != 0; }
int UnLockEventLog(uintptr_t h) { return h != 0; }

/* Hands out the log as one XML document, <evtlog> around the file's lines, piece by piece;
   0 once all of it was read. */
int ReadEventLogRaw(uintptr_t h, char *data, unsigned int size, int64_t *read)
{
    static const char head[] = "<evtlog>\n", tail[] = "</evtlog>\n";
    event_log *log = (event_log *)h;
    FILE *f = fopen(log_path(), "rb");
    long n = 0, length = 0;
    *read = 0;
    if (!log) { if (f) fclose(f); return 0; }
    if (f) { fseek(f, 0, SEEK_END); length = ftell(f); }
    while (n < (long)size) {
        long at = log->offset + n, body = at - (long)(sizeof head - 1);
        if (at < (long)(sizeof head - 1)) data[n++] = head[at];
        else if (body < length) { fseek(f, body, SEEK_SET); n += (long)fread(data + n, 1, (size_t)(size - n < length - body ? size - n : length - body), f); }
        else if (body - length < (long)(sizeof tail - 1)) data[n++] = tail[body - length];
        else break;
    }
    if (f) fclose(f);
    log->offset += n;
    *read = n;
    return n > 0;
}

int ClearEventLogW(uintptr_t h, const char *backup)
{
    FILE *f = h ? fopen(log_path(), "w") : NULL;
    if (!f) return 0;
    fclose(f);
    return 1;
}

static void write_escaped(FILE *f, const char *s)
{
    for (; *s; s++) {
        switch (*s) {
        case '&': fputs("&amp;", f); break;
        case '<': fputs("&lt;", f); break;
        case '>': fputs("&gt;", f); break;
        case '"': fputs("&quot;", f); break;
        default: fputc(*s, f);
        }
    }
}

int ReportEventW(uintptr_t h, unsigned short type, unsigned short category, unsigned int id, void *sid,
                 unsigned short count, unsigned int size, const char **strings, void *data)
{
    const char *name = type == 1 ? "Error" : type == 2 ? "Warning" : type == 4 ? "Information" :
                       type == 8 ? "Audit Success" : type == 16 ? "Audit Failure" : "Success";
    char d[16], t[16];
    time_t now = time(NULL);
    FILE *f = h && ((event_log *)h)->source ? fopen(log_path(), "a") : NULL;
    if (!f) return 0;
    strftime(d, sizeof d, "%m/%d/%Y", localtime(&now));
    strftime(t, sizeof t, "%H:%M:%S", localtime(&now));
    fprintf(f, "<evt type=\"%s\" d=\"%s\" t=\"%s\" c=\"%u\" id=\"%u\" msg=\"", name, d, t, category, id);
    for (int i = 0; i < count && strings; i++) {
        if (i) fputc(' ', f);
        write_escaped(f, strings[i]);
    }
    fputs("\"/>\n", f);
    fclose(f);
    return 1;
}

void OutputDebugString(const char *message) { fprintf(stderr, "%s\n", message); }

typedef struct { uint32_t dwLength, dwMemoryLoad, dwTotalPhys, dwAvailPhys, dwTotalPageFile, dwAvailPageFile, dwTotalVirtual, dwAvailVirtual; } MEMORYSTATUS;

/* A machine with more than 4 GB is shown scaled down to 4 GB, as a 32-bit device, keeping the
   share that is in use. */
void GlobalMemoryStatus(MEMORYSTATUS *m)
{
    char key[64];
    unsigned long long v, total = 0, avail = 0;
    FILE *f = fopen("/proc/meminfo", "r");
    while (f && fscanf(f, "%63s %llu kB", key, &v) == 2) {
        if (!strcmp(key, "MemTotal:")) total = v * 1024;
        if (!strcmp(key, "MemAvailable:")) avail = v * 1024;
    }
    if (f) fclose(f);
    memset(m, 0, sizeof *m);
    m->dwLength = sizeof *m;
    m->dwMemoryLoad = total ? (uint32_t)((total - avail) * 100 / total) : 0;
    if (total > 0xFFFFFFFFull) {
        avail = (unsigned long long)((double)avail * 0xFFFFFFFFull / total);
        total = 0xFFFFFFFFull;
    }
    m->dwTotalPhys = (uint32_t)total;
    m->dwAvailPhys = (uint32_t)avail;
}

typedef struct {
    uint8_t ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1;
    uint32_t BatteryLifeTime, BatteryFullLifeTime;
    uint8_t Reserved2, BackupBatteryFlag, BackupBatteryLifePercent, Reserved3;
    uint32_t BackupBatteryLifeTime, BackupBatteryFullLifeTime, BatteryVoltage, BatteryCurrent,
             BatteryAverageCurrent, BatteryAverageInterval, BatterymAHourConsumed, BatteryTemperature,
             BackupBatteryVoltage;
    uint8_t BatteryChemistry;
} SYSTEM_POWER_STATUS_EX2;

uint32_t GetSystemPowerStatusEx2(SYSTEM_POWER_STATUS_EX2 *s, uint32_t length, int update)
{
    memset(s, 0, length);
    s->ACLineStatus = 1;
    s->BatteryFlag = s->BackupBatteryFlag = 0xFF;
    s->BatteryLifePercent = s->BackupBatteryLifePercent = 0xFF;
    return length;
}

static int listener = -1;

static void *testmon_client(void *arg)
{
    int fd = (int)(intptr_t)arg;
    char line[1024], reply[1200], c;
    size_t len = 0;
    while (recv(fd, &c, 1, 0) == 1) {
        if (c == '\n') continue;
        if (c != '\r') { if (len < sizeof line - 1) line[len++] = c; continue; }
        line[len] = 0;
        len = 0;
        char dll[256] = "", num[32] = "";
        if (sscanf(line, "tux %255s %31s", dll, num) >= 1)
            snprintf(reply, sizeof reply, "%s;F;no Tux engine in the TestMon stand-in:%s\r\n\r\nTestMon>", dll, num);
        else if (!strncmp(line, "set ", 4) || !strcmp(line, "reset"))
            snprintf(reply, sizeof reply, "%s\r\nTestMon>", line);
        else
            snprintf(reply, sizeof reply, "unknown command: %s\r\nTestMon>", line);
        send(fd, reply, strlen(reply), 0);
    }
    close(fd);
    return NULL;
}

static void *testmon_server(void *arg)
{
    int fd, s = (int)(intptr_t)arg;
    pthread_t t;
    while ((fd = accept(s, NULL, NULL)) >= 0) {
        pthread_create(&t, NULL, testmon_client, (void *)(intptr_t)fd);
        pthread_detach(t);
    }
    return NULL;
}

/* Starts the TestMon stand-in; -1 when it can't listen. */
int ActivateService(const char *key, int info)
{
    struct sockaddr_in a;
    pthread_t t;
    int one = 1, s;
    if (strcmp(key, "TestMon")) return -1;
    if (listener >= 0) return listener;
    s = socket(AF_INET, SOCK_STREAM, 0);
    memset(&a, 0, sizeof a);
    a.sin_family = AF_INET;
    a.sin_port = htons(TESTMON_PORT);
    a.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    setsockopt(s, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (bind(s, (struct sockaddr *)&a, sizeof a) || listen(s, 4)) { close(s); return -1; }
    listener = s;
    pthread_create(&t, NULL, testmon_server, (void *)(intptr_t)s);
    pthread_detach(t);
    return listener;
}

int GetServiceHandle(const char *prefix, int dll, int buf)
{
    return !strcmp(prefix, "TST0:") && listener >= 0 ? listener : -1;
}

int DeregisterService(int h)
{
    if (h < 0 || h != listener) return 0;
    shutdown(listener, SHUT_RDWR);
    close(listener);
    listener = -1;
    return 1;
}
