/*
 * touchEventHandler receives a sender and virtualKeybEventArgs, returning nothing.
 */
namespace Rennoro
{
    public delegate void touchEventHandler(object sender, virtualKeybEventArgs e);
}
