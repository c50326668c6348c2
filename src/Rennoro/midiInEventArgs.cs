/*
 * MidiInEventHandler: void callback with a sender and intEventArgs.
 */
namespace Rennoro
{
    public delegate void MidiInEventHandler(object sender, intEventArgs e);
}
