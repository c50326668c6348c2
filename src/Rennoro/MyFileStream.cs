using System.IO;

namespace Rennoro
{
    /// <summary>
    /// FileStream that logs every file it opens while LogActive is set. The database build turns
    /// LogActive off while it reads every song.
    /// </summary>
    public class MyFileStream : FileStream
    {
        public static bool LogActive = true;

        public MyFileStream(string path, FileMode mode) : base(path, mode)
        {
            logOpen(path);
        }

        public MyFileStream(string path, FileMode mode, FileAccess access) : base(path, mode, access)
        {
            logOpen(path);
        }

        /// <summary>
        /// Reads the whole file from its start into a new array.
        /// </summary>
        public void ReadAllFile(ref byte[] data)
        {
            data = new byte[Length];
            Seek(0, SeekOrigin.Begin);
            int n = 0;
            int r;
            while (n < data.Length && (r = Read(data, n, data.Length - n)) > 0)
                n += r;
        }

        private static void logOpen(string path)
        {
            if (LogActive)
                DebugPrint.WriteLine("Open " + path);
        }
    }
}
