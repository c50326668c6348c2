/*
 * RevChangedHandler: void callback with a sender and emptyEventArgs only.
 */
namespace Rennoro
{
    public delegate void RevChangedHandler(object sender, emptyEventArgs e);
}
