using System;
using System.Collections.Generic;
using System.IO;

namespace Rennoro
{
    /// <summary>
    /// The program log. Lines always go to the console; once Start has run in development mode
    /// (Program.development) they also go to LogFile. Push keeps lines back until Commit, so time
    /// critical loops can log without touching the file.
    /// </summary>
    public static class DebugPrint
    {
        public const string LogFile = @"\Temp\Rennoro.log";

        private static StreamWriter log;
        private static readonly List<string> pending = new List<string>();

        public static void Start()
        {
            lock (pending)
            {
                if (log == null && Program.development)
                    open();
            }
        }

        public static void Close()
        {
            Commit();
            lock (pending)
            {
                if (log != null)
                    log.Close();
                log = null;
            }
        }

        public static void WriteLine(string s)
        {
            lock (pending)
            {
                Console.WriteLine(s);
                if (log != null)
                    log.WriteLine(s);
            }
        }

        public static void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }

        /// <summary>
        /// A format without arguments is kept as it is, so a stray "{0}" does not throw.
        /// </summary>
        public static void Push(string format, params object[] args)
        {
            lock (pending)
                pending.Add(args.Length == 0 ? format : string.Format(format, args));
        }

        public static void Commit()
        {
            lock (pending)
            {
                foreach (string s in pending)
                    WriteLine(s);
                pending.Clear();
            }
        }

        /// <summary>
        /// Copies the log and the key log to the root of the USB stick. False when there is no
        /// stick, no log, or the copy fails.
        /// </summary>
        public static bool ExportLogs()
        {
            Commit();
            if (!Directory.Exists(@"\Hard Disk") || !File.Exists(LogFile))
                return false;
            lock (pending)
            {
                bool wasOpen = log != null;
                if (wasOpen)
                    log.Close();
                log = null;
                try
                {
                    File.Copy(LogFile, @"\Hard Disk\" + Path.GetFileName(LogFile), true);
                    if (File.Exists(RennoroKeyLogger.LogFile))
                        File.Copy(RennoroKeyLogger.LogFile, @"\Hard Disk\" + Path.GetFileName(RennoroKeyLogger.LogFile), true);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    if (wasOpen)
                        open();
                }
            }
        }

        private static void open()
        {
            try
            {
                log = new StreamWriter(LogFile, true);
                log.AutoFlush = true;
            }
            catch (Exception)
            {
                log = null;
            }
        }
    }
}
