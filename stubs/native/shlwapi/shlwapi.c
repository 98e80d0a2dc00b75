/* Stand-in for shlwapi.dll's PathCompactPathEx (Mono passes CharSet.Auto strings as UTF-8 bytes
   off Windows, so the lengths are in bytes): shortens a path to fit max - 1 characters by
   putting "..." in place of the folders before its file name, as the shell does. Built into
   libshlwapi.so. */
#include <stdint.h>
#include <string.h>

int PathCompactPathEx(char *out, const char *path, uint32_t max, uint32_t flags)
{
	int len = (int)strlen(path), keep, i, n = 0, name = len;
	if (max == 0)
		return 0;
	if ((uint32_t)len < max) {
		for (i = 0; i <= len; i++)
			out[i] = path[i];
		return 1;
	}
	while (name > 0 && path[name - 1] != '\\' && path[name - 1] != '/')
		name--;
	if (name > 0)
		name--; /* keep the separator before the file name */
	keep = (int)max - 1 - 3 - (len - name);
	if (keep < 0) { /* even the file name is too long: its end after "..." */
		name = len - ((int)max - 1 - 3);
		keep = 0;
		if (name < 0)
			name = 0;
	}
	for (i = 0; i < keep; i++)
		out[n++] = path[i];
	for (i = 0; i < 3 && n < (int)max - 1; i++)
		out[n++] = '.';
	for (i = name; i < len && n < (int)max - 1; i++)
		out[n++] = path[i];
	out[n] = 0;
	return 1;
}
