/*
 * Holds four 32-bit integer MIDI totals: TotalBars, Tpqn, TotalTick and TotalTime.
 */
using System;

namespace Rennoro
{
    public struct MIDI_INFO
    {
        public Int32 TotalBars;
        public Int32 Tpqn;
        public Int32 TotalTick;
        public Int32 TotalTime;
    }
}
