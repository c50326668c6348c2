/* Stand-in for coredll.dll (libcoredll.so), the Windows CE system library: SetSystemTime, which
 * the panel thread calls with the panel's clock (it succeeds and sets nothing), and
 * GetDiskFreeSpaceEx, which SystemInfo asks for the internal storage's size and free space. */
#include <stdint.h>
#include <sys/statvfs.h>

#include "cepath.h"

typedef struct { unsigned short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; } SYSTEMTIME;

unsigned SetSystemTime(const SYSTEMTIME *t) { (void)t; return 1; }

/* The bytes free to the caller, the size and the bytes free of the disk that holds the CE path
 * (UTF-16; its names are ASCII). Non-zero on success. */
int GetDiskFreeSpaceEx(const uint16_t *dir, uint64_t *avail, uint64_t *total, uint64_t *totalFree)
{
	char u[4096], path[4096];
	struct statvfs st;
	int o = 0;
	for (; dir && *dir && o < (int)sizeof u - 1; dir++)
		u[o++] = *dir < 0x80 ? *dir : '?';
	u[o] = 0;
	mappath(u, path, sizeof path);
	if (statvfs(path, &st))
		return 0;
	if (avail) *avail = (uint64_t)st.f_bavail * st.f_frsize;
	if (total) *total = (uint64_t)st.f_blocks * st.f_frsize;
	if (totalFree) *totalFree = (uint64_t)st.f_bfree * st.f_frsize;
	return 1;
}
