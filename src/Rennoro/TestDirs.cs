/*
 * Wraps native TestDirs.dll functions that count and list directory entries and test whether paths
 * exist. Each listing method first calls a counting method to size a StringBuilder at 260
 * characters per entry. It then passes the buffer to the native call, treats the returned number
 * as the length of text written, drops the last character and splits the rest on '\n'. Extension
 * filters go to the native side as one comma-separated string ending in a comma. All methods are
 * static and keep no state between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Rennoro
{
    public class TestDirs
    {
        /// <summary>
        /// All imports marshal strings as UTF-16 (LPWStr). CheckNumFilesLimitExceeded also writes a
        /// total into totalSum, which every wrapper below discards.
        /// </summary>
        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern int CheckNumFilesLimitExceeded([MarshalAs(UnmanagedType.LPWStr)]string path, bool recursive, int nFileLimitInFolder, int nFileLimitInTotal, ref int totalSum);

        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern void CountDirAndFileInPath([MarshalAs(UnmanagedType.LPWStr)] string path, ref int cntDirs, ref int cntFiles);

        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern void CountDirAndFileExtFilteredInPath([MarshalAs(UnmanagedType.LPWStr)]string path, [MarshalAs(UnmanagedType.LPWStr)]string extList, ref int cntDirs, ref int cntFiles);

        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern void CountDirAndFileExtFilteredInPathWithFileLimit([MarshalAs(UnmanagedType.LPWStr)]string path, [MarshalAs(UnmanagedType.LPWStr)]string extList, ref int cntDirs, ref int cntFiles, int nFileLimitInFolder);

        /// <summary>
        /// maxLenght receives the buffer capacity in characters allocated by the wrappers. The int
        /// result is read as the number of characters written.
        /// </summary>
        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern int GetFullDirContents([MarshalAs(UnmanagedType.LPWStr)]string path, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder content, int maxLenght);

        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern int GetFullDirContentsOrdered([MarshalAs(UnmanagedType.LPWStr)]string path, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder content, int maxLenght);

        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern int GetOnlyDirs([MarshalAs(UnmanagedType.LPWStr)]string path, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder content, int maxLenght);

        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern int GetOnlyFiles([MarshalAs(UnmanagedType.LPWStr)]string path, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder content, int maxLenght);

        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern int GetOnlyFilesExtFiltered([MarshalAs(UnmanagedType.LPWStr)]string path, [MarshalAs(UnmanagedType.LPWStr)]string extList, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder content, int maxLenght);

        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern int isDirExists([MarshalAs(UnmanagedType.LPWStr)]string path);

        [DllImport("TestDirs.dll", CharSet = CharSet.Unicode)]
        private static extern int isFileExists([MarshalAs(UnmanagedType.LPWStr)]string path);


        /// <summary>
        /// A nonzero result from the native check means a limit was exceeded. The check is
        /// recursive and applies both the per-folder and the total limit.
        /// </summary>
        public static bool CheckLimitNumFilesPerFolderAndTotal(string dirPath, int nFileLimitInFolder, int nFileLimitInTotal)
        {
            int totalSum = 0;
            return (CheckNumFilesLimitExceeded(dirPath, true, nFileLimitInFolder, nFileLimitInTotal, ref totalSum) != 0);
        }

        public static bool CheckLimitNumFilesPerFolder(string dirPath, int nFileLimitInFolder)
        {
            int totalSum = 0;
            // The total limit is int.MaxValue, the largest int, so only the per-folder limit can
            // practically trip.
            return (CheckNumFilesLimitExceeded(dirPath, true, nFileLimitInFolder, int.MaxValue, ref totalSum) != 0);
        }

        public static bool CheckLimitNumFilesInFolder(string dirPath, int nFileLimitInFolder)
        {
            int totalSum = 0;
            // The same check as above with recursive set to false, so only dirPath itself is
            // examined.
            return (CheckNumFilesLimitExceeded(dirPath, false, nFileLimitInFolder, int.MaxValue, ref totalSum) != 0);
        }


        public static int CountEntriesInFolder(string dirPath, ref int cntDirs, ref int cntFiles)
        {
            // The outputs are zeroed before the native call so they hold only this call's counts.
            // The result adds the two counts: 2 directories and 5 files give 7.
            cntDirs = 0; cntFiles = 0;
            TestDirs.CountDirAndFileInPath(dirPath, ref cntDirs, ref cntFiles);

            return cntDirs + cntFiles;
        }
        public static int CountEntriesInFolder(string dirPath)
        {
            int cntDirs, cntFiles;
            cntDirs = 0; cntFiles = 0;
            TestDirs.CountDirAndFileInPath(dirPath, ref cntDirs, ref cntFiles);

            return cntDirs + cntFiles;
        }



        public static int CountDirsInFolder(string dirPath)
        {
            int cntDirs, cntFiles;
            cntDirs = 0; cntFiles = 0;
            TestDirs.CountDirAndFileInPath(dirPath, ref cntDirs, ref cntFiles);

            return cntDirs;
        }

        public static int CountFilesInFolder(string dirPath)
        {
            int cntDirs, cntFiles;
            cntDirs = 0; cntFiles = 0;
            TestDirs.CountDirAndFileInPath(dirPath, ref cntDirs, ref cntFiles);

            return cntFiles;
        }

        public static int CountFilesInFolder(string dirPath, string ext)
        {
            int cntDirs, cntFiles;
            cntDirs = 0; cntFiles = 0;
            // The trailing comma closes the list, so "mid" is sent as "mid,".
            TestDirs.CountDirAndFileExtFilteredInPath(dirPath, ext + ",", ref cntDirs, ref cntFiles);

            return cntFiles;
        }

        public static int CountFilesInFolder(string dirPath, string[] extArray)
        {
            int cntDirs, cntFiles;
            cntDirs = 0; cntFiles = 0;
            // Joined with commas and then closed with one more comma: {"mid", "wav"} becomes
            // "mid,wav,".
            string ext = string.Join(",", extArray);

            TestDirs.CountDirAndFileExtFilteredInPath(dirPath, ext + ",", ref cntDirs, ref cntFiles);

            return cntFiles;
        }

        public static int CountFilesInFolderLimit(string dirPath, string ext, int nFileLimitInFolder)
        {
            int cntDirs, cntFiles;
            cntDirs = 0; cntFiles = 0;
            TestDirs.CountDirAndFileExtFilteredInPathWithFileLimit(dirPath, ext + ",", ref cntDirs, ref cntFiles, nFileLimitInFolder);

            return cntFiles;
        }

        public static int CountFilesInFolderLimit(string dirPath, string[] extArray, int nFileLimitInFolder)
        {
            int cntDirs, cntFiles;
            cntDirs = 0; cntFiles = 0;
            string ext = string.Join(",", extArray);

            TestDirs.CountDirAndFileExtFilteredInPathWithFileLimit(dirPath, ext + ",", ref cntDirs, ref cntFiles, nFileLimitInFolder);

            return cntFiles;
        }

        /// <summary>
        /// A maxEntries of 0 means no limit. Above the limit the method returns null, unlike the
        /// empty array returned for no text, so callers must handle both.
        /// </summary>
        public static string[] GetDirContents(string dirPath, int maxEntries)
        {
            int cnt = TestDirs.CountEntriesInFolder(dirPath);
            if (maxEntries == 0 || cnt <=  maxEntries)
            {
                const int PATH_LENGHT = 260;

                // The buffer allows 260 characters per entry counted just before. For example, 3
                // entries give a 780-character buffer, and 0 entries give a buffer of zero
                // capacity.
                int len = PATH_LENGHT * cnt;
                StringBuilder buffer = new StringBuilder(len);
                int res = TestDirs.GetFullDirContents(dirPath, buffer, len);
                string path = buffer.ToString();

                if (res == 0)
                {
                    return new string[0];
                }
                // The last character is dropped before splitting. For example, text a\nb\n with
                // res 4 becomes a\nb, which splits into "a" and "b".
                path = path.Substring(0, res - 1);
                string[] arr = path.Split('\n');

                return arr;
            }
            else
            {
                return null;
            }
        }

        public static string[] GetDirContents(string dirPath)
        {
            return GetDirContents(dirPath, 0);
        }


        /// <summary>
        /// Same flow as GetDirContents, but the native call is GetFullDirContentsOrdered, so the
        /// order comes from the native side.
        /// </summary>
        public static string[] GetDirContentsOrdered(string dirPath, int maxEntries)
        {
            int cnt = TestDirs.CountEntriesInFolder(dirPath);
            if (maxEntries == 0 || cnt <= maxEntries)
            {
                const int PATH_LENGHT = 260;

                int len = PATH_LENGHT * cnt;
                StringBuilder buffer = new StringBuilder(len);
                int res = TestDirs.GetFullDirContentsOrdered(dirPath, buffer, len);
                string path = buffer.ToString();

                if (res == 0)
                {
                    return new string[0];
                }
                path = path.Substring(0, res - 1);
                string[] arr = path.Split('\n');

                return arr;
            }
            else
            {
                return null;
            }
        }

        public static string[] GetDirContentsOrdered(string dirPath)
        {
            return GetDirContentsOrdered(dirPath, 0);
        }

        public static string[] GetDirectories(string dirPath)
        {
            const int PATH_LENGHT = 260;
            // The buffer is sized from the directory count alone, then filled with directory names
            // only.
            int cnt = TestDirs.CountDirsInFolder(dirPath);
            int len = PATH_LENGHT * cnt;
            StringBuilder buffer = new StringBuilder(len);
            int res = TestDirs.GetOnlyDirs(dirPath, buffer, len);
            string path = buffer.ToString();

            if (res == 0)
            {
                return new string[0];
            }
            path = path.Substring(0, res - 1);
            string[] arr = path.Split('\n');

            return arr;
        }

        public static string[] GetFiles(string dirPath)
        {
            const int PATH_LENGHT = 260;
            int cnt = TestDirs.CountFilesInFolder(dirPath);
            int len = PATH_LENGHT * cnt;
            StringBuilder buffer = new StringBuilder(len);
            int res = TestDirs.GetOnlyFiles(dirPath, buffer, len);
            string path = buffer.ToString();

            if (res == 0)
            {
                return new string[0];
            }
            path = path.Substring(0, res - 1);
            string[] arr = path.Split('\n');

            return arr;
        }

        public static string[] GetFiles(string dirPath, string ext)
        {
            const int PATH_LENGHT = 260;
            // The buffer is sized from the count of all files, not only those matching ext. The
            // extension string gets its closing comma as in CountFilesInFolder.
            int cnt = TestDirs.CountFilesInFolder(dirPath);
            int len = PATH_LENGHT * cnt;
            StringBuilder buffer = new StringBuilder(len);
            int res = TestDirs.GetOnlyFilesExtFiltered(dirPath, ext + ",", buffer, len);
            string path = buffer.ToString();

            if (res == 0)
            {
                return new string[0];
            }
            path = path.Substring(0, res - 1);
            string[] arr = path.Split('\n');

            return arr;
        }

        /// <summary>
        /// The extensions are joined with commas and passed to the single-string overload, which
        /// adds the closing comma.
        /// </summary>
        public static string[] GetFiles(string dirPath, string[] extArray)
        {
            string ext = string.Join(",", extArray);
            return GetFiles(dirPath, ext);
        }

        public static bool DirExists(string fullPath)
        {
            // A nonzero native result maps to true; FileExists below works the same way.
            return (isDirExists(fullPath) != 0);
        }

        public static bool FileExists(string fullPath)
        {
            return (isFileExists(fullPath) != 0);
        }
    }
}
