/* Stands in for the device's file system (FAT on Windows CE), which finds a name in any case and
 * resolves a path without a leading '\' from the root. Preloaded into mono by start.sh and
 * test.sh (LD_PRELOAD, the program run from "/"): the paths Mono hands to libc for the program's
 * own file calls (and the pictures System.Drawing opens) are mapped as the native stand-ins map
 * theirs (cepath.h). Mono then finds the file system case-insensitive (its check at the first
 * search) and matches patterns such as "*.MID" in any case too. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <fcntl.h>
#include <stdarg.h>
#include <sys/time.h>
#include <utime.h>
#include "cepath.h"

/* Set while a path is mapped: the mapping's own stat and opendir calls go to libc as they are. */
static __thread int busy;

static const char *ce(const char *p, char *buf)
{
	if (busy || !p)
		return p;
	busy = 1;
	mappath(p, buf, 4096);
	busy = 0;
	return buf;
}

#define REAL(T, f, ...) static T (*real)(__VA_ARGS__); if (!real) real = dlsym(RTLD_NEXT, f)
#define PATH1(T, f, A) T f(const char *p, A a) { char b[4096]; REAL(T, #f, const char *, A); return real(ce(p, b), a); }

PATH1(int, stat, struct stat *)
PATH1(int, stat64, struct stat64 *)
PATH1(int, lstat, struct stat *)
PATH1(int, lstat64, struct stat64 *)
PATH1(int, access, int)
PATH1(int, mkdir, mode_t)
PATH1(int, chmod, mode_t)
PATH1(int, utime, const struct utimbuf *)
PATH1(int, utimes, const struct timeval *)
PATH1(FILE *, fopen, const char *)
PATH1(FILE *, fopen64, const char *)

int rmdir(const char *p) { char b[4096]; REAL(int, "rmdir", const char *); return real(ce(p, b)); }
int unlink(const char *p) { char b[4096]; REAL(int, "unlink", const char *); return real(ce(p, b)); }
DIR *opendir(const char *p) { char b[4096]; REAL(DIR *, "opendir", const char *); return real(ce(p, b)); }

#define PATH2(f) int f(const char *p, const char *q) { char b[4096], c[4096]; REAL(int, #f, const char *, const char *); return real(ce(p, b), ce(q, c)); }
PATH2(rename)
PATH2(link)

#define OPEN(f) int f(const char *p, int flags, ...) \
{ \
	char b[4096]; \
	va_list v; \
	va_start(v, flags); \
	mode_t m = flags & (O_CREAT | O_TMPFILE) ? va_arg(v, mode_t) : 0; \
	va_end(v); \
	REAL(int, #f, const char *, int, mode_t); \
	return real(ce(p, b), flags, m); \
}
OPEN(open)
OPEN(open64)
