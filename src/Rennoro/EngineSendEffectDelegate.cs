/*
 * Callback taking a MidiSettingsParameters selector and its integer value.
 */
namespace Rennoro
{
    public delegate void EngineSendEffectDelegate(MidiSettingsParameters type, int val);
}
