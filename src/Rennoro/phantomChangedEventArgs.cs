/*
 * PhantomChangedHandler: void callback receiving a sender and emptyEventArgs.
 */
namespace Rennoro
{
    public delegate void PhantomChangedHandler(object sender, emptyEventArgs e);
}
