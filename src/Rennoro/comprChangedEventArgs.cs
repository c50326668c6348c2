/*
 * ComprChangedHandler: void callback with a sender and emptyEventArgs, no payload.
 */
namespace Rennoro
{
    public delegate void ComprChangedHandler(object sender, emptyEventArgs e);
}
