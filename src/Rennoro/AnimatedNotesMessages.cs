using System;

namespace Rennoro
{
    public class CHORD_EV
    {
        public String Name;    // Just dummy, but matches what VST has and I wanted the info to be the same
        /// <summary>
        /// Counted in beats, not quarter notes.
        /// </summary>
        public uint  Tick;     /* MIDI song tick; beats instead of quarters (for convenience) */
    }

    public class TEXT_EV
    {
        public String Text;    /* Always the current text, but you can display either */
        public uint Tick;     /* MIDI song tick; beats instead of quarters (for convenience) */
    }

    public class MARKER_EV
    {
        public String Name;    /* only first 4 chars */
        /// <summary>
        /// Bar 0 is the count-in, so real bars start at 1.
        /// </summary>
        public int Bar;     /* bar number + 1 (0 == count in) and offset into the bar in PPQN */
        public int Tick;
    }

}
