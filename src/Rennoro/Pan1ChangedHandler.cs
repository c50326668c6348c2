/*
 * Handler signature receiving the sender with an emptyEventArgs, no payload.
 */
namespace Rennoro
{
    public delegate void Pan1ChangedHandler(object sender, emptyEventArgs e);
}
