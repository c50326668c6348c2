/*
 * Handler signature taking the sender plus an intEventArgs integer payload.
 */
namespace Rennoro
{
    public delegate void ChangedMidiInStdHandler(object sender, intEventArgs e);
}
