/*
 * Declares a Tick, Bar, Beat and Fraz position record, and delegates for combo-box commits, go-to
 * song changes, bridge stops and database-change progress.
 */
using GUI;

namespace Rennoro
{
    public struct BarPositions
    {
        public int Tick;
        public int Bar;
        public int Beat;
        public int Fraz;
    }

    public delegate void ComboboxCommitDelegate(int selectedVal);
    public delegate void ChangeSongOnGotoHandler(object sender, emptyEventArgs e);
    public delegate void BridgeStopHandler(object sender, emptyEventArgs e);
    public delegate void ChangeDatabaseProgress(object sender, messageEventArgs e);
}
