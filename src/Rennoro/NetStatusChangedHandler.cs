/*
 * Handler signature carrying the sender and an intEventArgs status payload.
 */
namespace Rennoro
{
    public delegate void NetStatusChangedHandler(object sender, intEventArgs e);
}
