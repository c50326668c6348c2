using System.Runtime.InteropServices;

namespace Rennoro
{
    /// <summary>
    /// Size and free space of the internal storage (\sdmemory), in MB, asked of the system with
    /// GetDiskFreeSpaceEx. FixedHD_GbSize is the nominal size of that disk: its capacity rounded up
    /// to a power of two GB, so the difference to the capacity is the part the system keeps.
    /// </summary>
    public static class SystemInfo
    {
        private const string DiskPath = "\\sdmemory";

        public static long DiskCapacityMB;
        public static long FreeMBOnDisk;
        public static int FixedHD_GbSize;

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetDiskFreeSpaceEx(string directoryName, out ulong freeBytesAvailable, out ulong totalNumberOfBytes, out ulong totalNumberOfFreeBytes);

        public static void UpdateDiskInfo()
        {
            ulong free, total, totalFree;
            if (!GetDiskFreeSpaceEx(DiskPath, out free, out total, out totalFree))
                return;
            DiskCapacityMB = (long)(total / 1048576);
            FreeMBOnDisk = (long)(free / 1048576);
            FixedHD_GbSize = 1;
            while (FixedHD_GbSize * 1024L < DiskCapacityMB)
                FixedHD_GbSize *= 2;
        }

        public static long ReadFreeMBOnDisk()
        {
            UpdateDiskInfo();
            return FreeMBOnDisk;
        }
    }
}
