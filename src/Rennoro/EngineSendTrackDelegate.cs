/*
 * Callback taking a channel, a MidiTrackSettingsParameters selector, and value.
 */
namespace Rennoro
{
    public delegate void EngineSendTrackDelegate(int channel, MidiTrackSettingsParameters type, int val);
}
