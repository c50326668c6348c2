/*
 * RemoteSetupChangedHandler: void callback receiving a sender and emptyEventArgs.
 */
namespace Rennoro
{
    public delegate void RemoteSetupChangedHandler(object sender, emptyEventArgs e);
}
