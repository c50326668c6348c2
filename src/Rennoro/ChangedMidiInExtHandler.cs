/*
 * Delegate for handlers receiving a sender and an intEventArgs payload.
 */
namespace Rennoro
{
    public delegate void ChangedMidiInExtHandler(object sender, intEventArgs e);
}
