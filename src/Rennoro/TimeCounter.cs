using System;

namespace Rennoro
{
    /// <summary>
    /// Stopwatch for the log: print gives the ms since creation, printLap the ms since the last
    /// lap. Description, when set, starts every line.
    /// </summary>
    public class TimeCounter
    {
        private int start;
        private int lap;

        public string Description { get; set; }

        public TimeCounter()
        {
            start = lap = Environment.TickCount;
        }

        public TimeCounter(string label) : this()
        {
            DebugPrint.WriteLine(label);
        }

        public TimeCounter(int id) : this()
        {
            Description = id.ToString();
        }

        public void print(string msg)
        {
            DebugPrint.WriteLine("{0}{1} {2} ms", prefix(), msg, Environment.TickCount - start);
        }

        public void printLap(string msg)
        {
            int now = Environment.TickCount;
            DebugPrint.WriteLine("{0}{1} {2} ms", prefix(), msg, now - lap);
            lap = now;
        }

        private string prefix()
        {
            return Description == null ? "" : Description + ": ";
        }
    }
}
