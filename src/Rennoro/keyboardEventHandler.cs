/*
 * keyboardEventHandler: void callback receiving a sender and keyboardEventArgs.
 */
namespace Rennoro
{
    public delegate void keyboardEventHandler(object sender, keyboardEventArgs e);
}
