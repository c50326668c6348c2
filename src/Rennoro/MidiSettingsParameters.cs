/*
 * Names MIDI effect settings and per-track parameters. The track values cover 0 to 15 once each,
 * listed out of order, e.g. PrgChange 0 and Resonance 15.
 */
namespace Rennoro
{
    public enum MidiSettingsParameters { ReverbType, ReverbMaster, ChorusType, ChorusMaster }
    public enum MidiTrackSettingsParameters { Status = 0x1, Volume = 0x2, Reverb = 0x3, Chorus = 0x4, Inserts = 0x5, Pan = 0x6, PrgChange = 0x0, BankSelect = 0x9, Transpose = 0x7, Velocity = 0x8, Attack = 0xA, Decay = 0xB, Sustain = 0xC, Release = 0xD, CutOff = 0xE, Resonance = 0xF }
}
