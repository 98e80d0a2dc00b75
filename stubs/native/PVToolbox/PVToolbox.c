/* Plain stand-in for the PanelView device's PVToolbox.Dll (CPU load callback, process list,
   sensor temperatures, BinFS and network counters), answered from this machine's /proc and /sys.
   Built into libPVToolbox.so by ToolBoxLib.csproj; ToolBoxLib.dll.config maps "PVToolbox.Dll" to it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <pthread.h>
#include <unistd.h>

#define MAX_PROC 1024
#define TMP_DEVICESTATE_OK 0
#define TMP_DEVICESTATE_NOT_AVAILABLE 0x00FFFFFF

typedef void (*cpu_load_cb)(int);
static cpu_load_cb callback;
static volatile int running, generation;
static pthread_t cpu_thread;

typedef struct { char name[256]; int pid, threads, base, heap, vm, committed, reserved; } proc_t;
static proc_t procs[MAX_PROC];
static int proc_count;

static void read_cpu(unsigned long long *busy, unsigned long long *total)
{
    unsigned long long v[8] = {0};
    FILE *f = fopen("/proc/stat", "r");
    *busy = *total = 0;
    if (!f) return;
    if (fscanf(f, "cpu %llu %llu %llu %llu %llu %llu %llu %llu", &v[0], &v[1], &v[2], &v[3], &v[4], &v[5], &v[6], &v[7]) == 8) {
        for (int i = 0; i < 8; i++) *total += v[i];
        *busy = *total - v[3] - v[4];
    }
    fclose(f);
}

/* Measures the load once a second and hands it to the registered callback, until it is stopped
   (a later start makes a new generation, so an old loop that wakes after a restart ends too). */
static void *cpu_loop(void *arg)
{
    int mine = (int)(long)arg;
    unsigned long long b0, t0, b1, t1;
    read_cpu(&b0, &t0);
    while (running && generation == mine) {
        sleep(1);
        read_cpu(&b1, &t1);
        int load = t1 > t0 ? (int)((b1 - b0) * 100 / (t1 - t0)) : 0;
        b0 = b1; t0 = t1;
        if (running && generation == mine && callback) callback(load);
    }
    return NULL;
}

int SetCpuLoadCallback(cpu_load_cb cb) { callback = cb; return 1; }

int CpuLoadStart(void)
{
    if (running) return 1;
    running = 1;
    if (pthread_create(&cpu_thread, NULL, cpu_loop, (void *)(long)++generation) != 0) return 0;
    pthread_detach(cpu_thread);
    return 1;
}

int CpuLoadStop(void)
{
    /* No join: the loop may be inside the managed callback, waiting on the caller's thread. */
    running = 0;
    return 1;
}

static long status_value(const char *text, const char *key)
{
    const char *p = strstr(text, key);
    return p ? atol(p + strlen(key)) : 0;
}

/* Takes a snapshot of /proc; memory sizes are in KB. */
int UpdateProcessList(void)
{
    DIR *d = opendir("/proc");
    struct dirent *e;
    char path[300], buf[4096];
    proc_count = 0;
    if (!d) return 0;
    while ((e = readdir(d)) && proc_count < MAX_PROC) {
        int pid = atoi(e->d_name);
        if (pid <= 0) continue;
        proc_t *p = &procs[proc_count];
        memset(p, 0, sizeof *p);
        p->pid = pid;
        snprintf(path, sizeof path, "/proc/%d/status", pid);
        FILE *f = fopen(path, "r");
        if (!f) continue;
        size_t n = fread(buf, 1, sizeof buf - 1, f);
        buf[n] = 0;
        fclose(f);
        sscanf(buf, "Name:\t%255[^\n]", p->name);
        p->threads = (int)status_value(buf, "Threads:");
        p->vm = (int)status_value(buf, "VmSize:");
        p->committed = (int)status_value(buf, "VmRSS:");
        p->reserved = p->vm - p->committed;
        snprintf(path, sizeof path, "/proc/%d/maps", pid);
        if ((f = fopen(path, "r"))) {
            unsigned long lo, hi;
            int first = 1;
            while (fgets(buf, sizeof buf, f)) {
                if (sscanf(buf, "%lx-%lx", &lo, &hi) != 2) continue;
                if (first) { p->base = (int)lo; first = 0; }
                if (strstr(buf, "[heap]")) p->heap = (int)((hi - lo) / 1024);
            }
            fclose(f);
        }
        proc_count++;
    }
    closedir(d);
    return proc_count;
}

int GetCount(void) { return proc_count; }
static proc_t *at(int n) { static proc_t none; return n >= 0 && n < proc_count ? &procs[n] : &none; }
int GetProcessName(int n, char *s) { strncpy(s, at(n)->name, 255); s[255] = 0; return (int)strlen(s); }
int GetProcessID(int n) { return at(n)->pid; }
int GetProcessThreadCount(int n) { return at(n)->threads; }
int GetProcessBaseAddress(int n) { return at(n)->base; }
int GetProcessHeapSize(int n) { return at(n)->heap; }
int GetProcessVirtualMemory(int n) { return at(n)->vm; }
int GetProcessVirtualMemoryCommitted(int n) { return at(n)->committed; }
int GetProcessVirtualMemoryReserved(int n) { return at(n)->reserved; }

/* Sensor 0 is the CPU (this machine's first thermal zone); the logic board (1) and the display
   (2) have no sensor here. Returns the state, or TMP_DEVICESTATE_NOT_AVAILABLE. */
unsigned int GetTemperatureAndState(int sensor, int *temp)
{
    long milli;
    FILE *f = sensor == 0 ? fopen("/sys/class/thermal/thermal_zone0/temp", "r") : NULL;
    if (!f) return TMP_DEVICESTATE_NOT_AVAILABLE;
    int ok = fscanf(f, "%ld", &milli) == 1;
    fclose(f);
    if (!ok) return TMP_DEVICESTATE_NOT_AVAILABLE;
    *temp = (int)(milli / 1000);
    return TMP_DEVICESTATE_OK;
}

/* BinFS page hits: this machine's major page faults, a running total. */
unsigned int GetBinFsPageHitTotal(void)
{
    char key[64];
    unsigned long long v, total = 0;
    FILE *f = fopen("/proc/vmstat", "r");
    if (!f) return 0;
    while (fscanf(f, "%63s %llu", key, &v) == 2)
        if (!strcmp(key, "pgmajfault")) total = v;
    fclose(f);
    return (unsigned int)total;
}

/* Bytes received and sent on every interface but loopback, a running total. */
unsigned int GetNetworkLoadTotal(void)
{
    char line[512], name[64];
    unsigned long long rx, tx, skip, total = 0;
    FILE *f = fopen("/proc/net/dev", "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        char *colon = strchr(line, ':');
        if (!colon) continue;
        *colon = ' ';
        if (sscanf(line, "%63s %llu %llu %llu %llu %llu %llu %llu %llu %llu", name, &rx, &skip, &skip, &skip, &skip, &skip, &skip, &skip, &tx) == 10 && strcmp(name, "lo"))
            total += rx + tx;
    }
    fclose(f);
    return (unsigned int)total;
}
