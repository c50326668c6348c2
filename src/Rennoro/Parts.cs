/*
 * Mutable value struct grouping one part's routing, key and velocity ranges and sound settings;
 * assigning it copies every field.
 */
namespace Rennoro
{
    using static Rennoro.MidiEditor;
    public struct Parts
    {
        public int index;
        public bool IsActive;
        /// <summary>
        /// Typed as PlayStatus, brought in through the using static MidiEditor directive.
        /// </summary>
        public PlayStatus Mute;
        public byte SrcChannel;
        public byte DestChannel;
        public byte LowKeyLimit;
        public byte HiKeyLimit;
        public byte LowVelLimit;
        public byte HiVelLimit;
        public byte Insert;
        public byte volume;
        public byte pan;
        public byte BankSelect;
        public byte PrgChange;
        public byte Chorus;
        public byte Rev;
        public byte Attack;
        public byte Release;
        public byte CutOff;
        public byte Resonance;
        public byte Decay;
        public byte Sustain;
        /// <summary>
        /// Only 16-bit setting here; the other numeric fields are bytes, 0–255.
        /// </summary>
        public ushort PitchBand;
        public bool IsDrumKit;
        public byte Transpose;
    }
}
