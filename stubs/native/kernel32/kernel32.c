/* Stand-in for the kernel32.dll calls of GartaFen's core that Mono lacks, doing the work on this
   system: opening a file and setting its times (CreateFile, SetFileTime, CloseHandle) and a
   snapshot of the running processes read from /proc (CreateToolhelp32Snapshot,
   Process32First/Next). A program run by mono is listed under its .exe name. Built into
   libkernel32.so. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <fcntl.h>
#include <unistd.h>
#include <dirent.h>
#include <sys/stat.h>

#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)
#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define CREATE_NEW 1
#define CREATE_ALWAYS 2
#define OPEN_EXISTING 3
#define EPOCH_DIFFERENCE 116444736000000000LL /* 1601 to 1970 in 100 ns */

typedef struct entry { uint32_t pid, ppid, threads; char exe[260]; } entry;
typedef struct handle { int fd; entry *entries; int count, next; } handle;

typedef struct PROCESSENTRY32 {
	uint32_t dwSize, cntUsage, th32ProcessID;
	void *th32DefaultHeapID;
	uint32_t th32ModuleID, cntThreads, th32ParentProcessID;
	int32_t pcPriClassBase;
	uint32_t dwFlags;
	char szExeFile[260];
} PROCESSENTRY32;

void *CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, void *template_file)
{
	int mode = (access & GENERIC_READ) && (access & GENERIC_WRITE) ? O_RDWR : (access & GENERIC_WRITE) ? O_WRONLY : O_RDONLY;
	handle *h;
	int fd;
	if (disposition == CREATE_NEW) mode |= O_CREAT | O_EXCL;
	else if (disposition == CREATE_ALWAYS) mode |= O_CREAT | O_TRUNC;
	fd = open(name, mode, 0666);
	if (fd < 0) return INVALID_HANDLE_VALUE;
	h = calloc(1, sizeof *h);
	h->fd = fd;
	return h;
}

/* Linux keeps no creation time; access and write times are set. */
int SetFileTime(handle *h, const int64_t *creation, const int64_t *access, const int64_t *write)
{
	struct timespec times[2];
	const int64_t *ft[2] = { access, write };
	int i;
	if (h == NULL || h == INVALID_HANDLE_VALUE || h->fd < 0) return 0;
	for (i = 0; i < 2; i++)
	{
		if (ft[i] == NULL) { times[i].tv_nsec = UTIME_OMIT; continue; }
		times[i].tv_sec = (*ft[i] - EPOCH_DIFFERENCE) / 10000000;
		times[i].tv_nsec = (*ft[i] - EPOCH_DIFFERENCE) % 10000000 * 100;
	}
	return futimens(h->fd, times) == 0;
}

int CloseHandle(handle *h)
{
	if (h == NULL || h == INVALID_HANDLE_VALUE) return 0;
	if (h->fd > 0) close(h->fd);
	free(h->entries);
	free(h);
	return 1;
}

static const char *base(const char *path)
{
	const char *slash = strrchr(path, '/');
	return slash ? slash + 1 : path;
}

static void read_entry(const char *pid, entry *e)
{
	char path[64], buf[4096];
	size_t n, i;
	FILE *f;
	e->pid = (uint32_t)atoi(pid);
	snprintf(path, sizeof path, "/proc/%s/status", pid);
	if ((f = fopen(path, "r")) != NULL)
	{
		while (fgets(buf, sizeof buf, f))
		{
			if (strncmp(buf, "PPid:", 5) == 0) e->ppid = (uint32_t)atoi(buf + 5);
			if (strncmp(buf, "Threads:", 8) == 0) e->threads = (uint32_t)atoi(buf + 8);
		}
		fclose(f);
	}
	snprintf(path, sizeof path, "/proc/%s/cmdline", pid);
	if ((f = fopen(path, "r")) == NULL) return;
	n = fread(buf, 1, sizeof buf - 1, f);
	fclose(f);
	buf[n] = 0;
	if (n == 0) return;
	snprintf(e->exe, sizeof e->exe, "%s", base(buf));
	if (strncmp(e->exe, "mono", 4) == 0)
		for (i = strlen(buf) + 1; i < n; i += strlen(buf + i) + 1)
			if (strlen(buf + i) > 4 && strcasecmp(buf + i + strlen(buf + i) - 4, ".exe") == 0)
			{
				snprintf(e->exe, sizeof e->exe, "%s", base(buf + i));
				break;
			}
}

void *CreateToolhelp32Snapshot(uint32_t flags, uint32_t pid)
{
	handle *h = calloc(1, sizeof *h);
	DIR *d = opendir("/proc");
	struct dirent *de;
	h->fd = -1;
	if (d == NULL) return h;
	while ((de = readdir(d)) != NULL)
	{
		if (de->d_name[0] < '0' || de->d_name[0] > '9') continue;
		h->entries = realloc(h->entries, (h->count + 1) * sizeof(entry));
		memset(&h->entries[h->count], 0, sizeof(entry));
		read_entry(de->d_name, &h->entries[h->count++]);
	}
	closedir(d);
	return h;
}

static int fill(handle *h, PROCESSENTRY32 *pe)
{
	entry *e;
	if (h == NULL || h == INVALID_HANDLE_VALUE || pe == NULL || h->next >= h->count) return 0;
	e = &h->entries[h->next++];
	pe->cntUsage = 1;
	pe->th32ProcessID = e->pid;
	pe->th32ParentProcessID = e->ppid;
	pe->cntThreads = e->threads;
	memcpy(pe->szExeFile, e->exe, sizeof pe->szExeFile);
	return 1;
}

int Process32First(handle *h, PROCESSENTRY32 *pe)
{
	if (h == NULL || h == INVALID_HANDLE_VALUE) return 0;
	h->next = 0;
	return fill(h, pe);
}

int Process32Next(handle *h, PROCESSENTRY32 *pe)
{
	return fill(h, pe);
}
