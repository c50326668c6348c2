/*
 * EndBridgeHandler: void callback with a sender and emptyEventArgs only.
 */
namespace Rennoro
{
    public delegate void EndBridgeHandler(object sender, emptyEventArgs e);
}
