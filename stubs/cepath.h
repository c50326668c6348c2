/* Shared by the native stand-ins: maps a CE path the program passes to a path on this machine. */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <dirent.h>
#include <sys/stat.h>

/* Maps a CE path: '\' -> '/', and each part that does not exist as written is matched
 * case-insensitively in its folder (\SDMemory -> /sdmemory, \Hard Disk -> /hard disk, \Temp -> /Temp). */
static void mappath(const char *in, char *out, int n)
{
	char tmp[4096], *s, *save;
	struct stat st;
	snprintf(tmp, sizeof tmp, "%s", in);
	for (s = tmp; *s; s++) if (*s == '\\') *s = '/';
	snprintf(out, n, "%s", tmp[0] == '/' ? "/" : "");
	for (s = strtok_r(tmp, "/", &save); s; s = strtok_r(0, "/", &save)) {
		int l = strlen(out);
		const char *sep = l && out[l - 1] != '/' ? "/" : "";
		DIR *d;
		struct dirent *e;
		snprintf(out + l, n - l, "%s%s", sep, s);
		if (!stat(out, &st)) continue;
		out[l] = 0;
		if ((d = opendir(l ? out : "."))) {
			while ((e = readdir(d)) && strcasecmp(e->d_name, s)) ;
			snprintf(out + l, n - l, "%s%s", sep, e ? e->d_name : s);
			closedir(d);
		} else snprintf(out + l, n - l, "%s%s", sep, s);
	}
}
