using System.Runtime.InteropServices;

namespace Rennoro
{
    /// <summary>
    /// Size and free space of the internal storage (\sdmemory), in MB, read with statvfs.
    /// FixedHD_GbSize is the nominal size of that disk: its capacity rounded up to a power of
    /// two GB, so the difference to the capacity is the part the system keeps.
    /// </summary>
    public static class SystemInfo
    {
        // The native call does not see Mono's path mapping, so the path is the Linux one.
        private const string DiskPath = "/sdmemory";

        public static long DiskCapacityMB;
        public static long FreeMBOnDisk;
        public static int FixedHD_GbSize;

        // struct statvfs on 64-bit Linux: 11 unsigned longs (f_frsize at 1, f_blocks at 2,
        // f_bavail at 4), then 6 spare ints.
        [DllImport("libc", EntryPoint = "statvfs")]
        private static extern int statvfs(string path, ulong[] buf);

        public static void UpdateDiskInfo()
        {
            ulong[] st = new ulong[14];
            if (statvfs(DiskPath, st) != 0)
                return;
            DiskCapacityMB = (long)(st[2] * st[1] / 1048576);
            FreeMBOnDisk = (long)(st[4] * st[1] / 1048576);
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
