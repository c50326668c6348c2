namespace Rennoro
{
    /// <summary>
    /// MIDI-in commands passed to Engine.OnMidiInCmd: the MIDI real-time bytes Start, Continue
    /// and Stop.
    /// </summary>
    public enum ServersMessages
    {
        MIDI_IN_PLAY_CMD = 0xFA,
        MIDI_IN_CONTINUE_CMD = 0xFB,
        MIDI_IN_STOP_CMD = 0xFC
    }
}
