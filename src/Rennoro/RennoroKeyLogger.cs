using System;
using System.IO;

namespace Rennoro
{
    /// <summary>
    /// Development key log (Program.development). Every key, encoder step, touch and PC key is
    /// written in the form Panel.cmdLoop replays: "delay_ms,COMMAND[,args]", the delay counted
    /// from the previous event. Renamed to Commands.dat on the USB stick, the log replays the
    /// session.
    /// </summary>
    public static class RennoroKeyLogger
    {
        public const string LogFile = @"\Temp\Keys.dat";

        private static StreamWriter log;
        private static int lastTick;
        private static readonly object lk = new object();

        public static void Start()
        {
            lock (lk)
            {
                if (log != null)
                    return;
                try
                {
                    log = new StreamWriter(LogFile, false);
                    log.AutoFlush = true;
                    lastTick = Environment.TickCount;
                }
                catch (Exception)
                {
                    log = null;
                }
            }
        }

        /// <summary>
        /// Panel keys carry their Panel.KeysName name; keys without one are logged by their enum
        /// name, which the replay skips.
        /// </summary>
        public static void AddLogKey(Panel.keyCode code, int tick)
        {
            foreach (Panel.KeyName k in Panel.KeysName)
            {
                if (k.code == code)
                {
                    add(tick, k.name);
                    return;
                }
            }
            add(tick, code.ToString());
        }

        public static void AddLogKey(PanelTouch.virtualKey code, int tick)
        {
            foreach (Panel.KeyName k in Panel.KeysName)
            {
                if (k.code == Panel.keyCode.NOCODE && k.vcode == code)
                {
                    add(tick, k.name);
                    return;
                }
            }
            add(tick, code.ToString());
        }

        public static void AddLogEncoder(int value, int tick)
        {
            add(tick, "ENCODER," + value);
        }

        /// <summary>
        /// The replay takes the third field as a character code.
        /// </summary>
        public static void AddLogKeyboard(int kcode, char c, int tick)
        {
            add(tick, "KEYBOARD," + kcode + "," + (int)c);
        }

        public static void AddLogMouseDown(int sprtId, int x, int y, int tick)
        {
            add(tick, "MOUSE_DOWN," + sprtId + "," + x + "," + y);
        }

        public static void AddLogMouseDoubleClick(int sprtId, int x, int y, int tick)
        {
            add(tick, "MOUSE_DCLICK," + sprtId + "," + x + "," + y);
        }

        private static void add(int tick, string cmd)
        {
            lock (lk)
            {
                if (log == null)
                    return;
                log.WriteLine("{0},{1}", Math.Max(0, tick - lastTick), cmd);
                lastTick = tick;
            }
        }
    }
}
