/* Stand-in for \windows\Touchc.exe, the Windows CE touch calibration tool (a host program): a
 * process named Touchc.exe that shows nothing and ends by itself after a few seconds, as the tool
 * does once the user has touched its targets. build.sh builds it, start.sh lays it out. */
#include <unistd.h>

int main(void)
{
	sleep(3);
	return 0;
}
