/* Stand-in for rapi.dll, the desktop side of ActiveSync's Remote API, as GartaFen's EditorLib
   calls it (CeCreateFile, CeGetFileTime, CeCloseHandle): the device's files are the local folder
   that the environment variable RAPI_DEVICE names, as in the managed RAPI stand-in
   (stubs/OpenNETCF.Desktop.Communication); device names are matched without regard to case.
   Handles are small numbers (slots), as the caller casts them to int. Built into librapi.so. */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <strings.h>
#include <dirent.h>
#include <sys/stat.h>

#define SLOTS 64
#define INVALID_HANDLE_VALUE ((intptr_t)-1)

static char *open_files[SLOTS];

/* UTF-16 device path to a local UTF-8 path under RAPI_DEVICE, each part matched without case. */
static char *local_path(const uint16_t *name)
{
	const char *root = getenv("RAPI_DEVICE");
	char part[1024], *path;
	size_t len, n = 0;
	struct stat st;
	if (!root || !*root)
		return NULL;
	len = strlen(root) + 4096;
	path = malloc(len);
	strcpy(path, root);
	for (;; name++) {
		uint16_t c = *name;
		if (c == '\\' || c == '/' || c == 0) {
			if (n > 0) {
				size_t end = strlen(path);
				part[n] = 0;
				if (end + n + 2 >= len)
					break;
				strcat(path, "/");
				strcat(path, part);
				if (stat(path, &st) != 0) {
					DIR *d;
					struct dirent *e;
					path[end] = 0;
					d = opendir(path);
					strcat(path, "/");
					strcat(path, part);
					if (d) {
						while ((e = readdir(d)) != NULL) {
							if (strcasecmp(e->d_name, part) == 0) {
								path[end + 1] = 0;
								strcat(path, e->d_name);
								break;
							}
						}
						closedir(d);
					}
				}
				n = 0;
			}
			if (c == 0)
				break;
		} else if (n + 4 < sizeof(part)) {
			if (c < 0x80) {
				part[n++] = (char)c;
			} else if (c < 0x800) {
				part[n++] = (char)(0xC0 | (c >> 6));
				part[n++] = (char)(0x80 | (c & 0x3F));
			} else {
				part[n++] = (char)(0xE0 | (c >> 12));
				part[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
				part[n++] = (char)(0x80 | (c & 0x3F));
			}
		}
	}
	return path;
}

intptr_t CeCreateFile(const uint16_t *name, uint32_t access, int share, int security, int disposition, int flags, int template_file)
{
	struct stat st;
	char *path = local_path(name);
	int i;
	if (!path || stat(path, &st) != 0) {
		free(path);
		return INVALID_HANDLE_VALUE;
	}
	for (i = 0; i < SLOTS; i++) {
		if (!open_files[i]) {
			open_files[i] = path;
			return i + 1;
		}
	}
	free(path);
	return INVALID_HANDLE_VALUE;
}

static int64_t filetime(struct timespec t)
{
	return ((int64_t)t.tv_sec + 11644473600LL) * 10000000LL + t.tv_nsec / 100;
}

int CeGetFileTime(intptr_t handle, int64_t *creation, int64_t *access, int64_t *write)
{
	struct stat st;
	if (handle < 1 || handle > SLOTS || !open_files[handle - 1] || stat(open_files[handle - 1], &st) != 0)
		return 0;
	*creation = filetime(st.st_ctim);
	*access = filetime(st.st_atim);
	*write = filetime(st.st_mtim);
	return 1;
}

int CeCloseHandle(intptr_t handle)
{
	if (handle < 1 || handle > SLOTS || !open_files[handle - 1])
		return 0;
	free(open_files[handle - 1]);
	open_files[handle - 1] = NULL;
	return 1;
}
