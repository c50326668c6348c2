/*
 * EqChangedHandler: void callback receiving a sender and emptyEventArgs.
 */
namespace Rennoro
{
    public delegate void EqChangedHandler(object sender, emptyEventArgs e);
}
