/* Stand-in for TestDirs.dll (libTestDirs.so): the file and folder tests isDirExists/isFileExists
 * (UTF-16 paths, non-zero = true) on the CE path mapped to this machine. */
#define _GNU_SOURCE
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <stdint.h>
#include <dirent.h>
#include <sys/stat.h>

#include "cepath.h"

static int test(const uint16_t *w, int dir)
{
	char u[4096], path[4096];
	struct stat st;
	int o = 0;
	for (; w && *w && o < (int)sizeof u - 4; w++) {   /* UTF-16 -> UTF-8 */
		unsigned c = *w;
		if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*++w - 0xDC00);
		if (c < 0x80) u[o++] = c;
		else if (c < 0x800) { u[o++] = 0xC0 | c >> 6; u[o++] = 0x80 | (c & 63); }
		else if (c < 0x10000) { u[o++] = 0xE0 | c >> 12; u[o++] = 0x80 | (c >> 6 & 63); u[o++] = 0x80 | (c & 63); }
		else { u[o++] = 0xF0 | c >> 18; u[o++] = 0x80 | (c >> 12 & 63); u[o++] = 0x80 | (c >> 6 & 63); u[o++] = 0x80 | (c & 63); }
	}
	u[o] = 0;
	if (!o) return 0;
	mappath(u, path, sizeof path);
	return !stat(path, &st) && (dir ? S_ISDIR(st.st_mode) : S_ISREG(st.st_mode));
}

int isDirExists(const uint16_t *path) { return test(path, 1); }
int isFileExists(const uint16_t *path) { return test(path, 0); }
