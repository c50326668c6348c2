/*
 * InStopHandler carries intEventArgs, the same shape as MidiInEventHandler.
 */
namespace Rennoro
{
    public delegate void InStopHandler(object sender, intEventArgs e);
}
