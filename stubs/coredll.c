/* Stand-in for coredll.dll (libcoredll.so), the Windows CE system library: only SetSystemTime,
 * which the panel thread calls with the panel's clock. It succeeds and sets nothing. */
typedef struct { unsigned short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; } SYSTEMTIME;

unsigned SetSystemTime(const SYSTEMTIME *t) { (void)t; return 1; }
