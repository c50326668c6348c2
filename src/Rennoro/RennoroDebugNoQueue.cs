namespace Rennoro
{
    /// <summary>
    /// Log lines that are written at once, never held in the DebugPrint queue. Start opens the
    /// log early in Main, before DebugPrint.Start.
    /// </summary>
    public static class RennoroDebugNoQueue
    {
        public static void Start()
        {
            DebugPrint.Start();
        }

        public static void WriteLine(string s)
        {
            DebugPrint.WriteLine(s);
        }

        public static void WriteLine(string format, params object[] args)
        {
            DebugPrint.WriteLine(format, args);
        }
    }
}
