/*
 * VoiceFxChangedHandler: void callback with a sender and emptyEventArgs.
 */
namespace Rennoro
{
    public delegate void VoiceFxChangedHandler(object sender, emptyEventArgs e);
}
