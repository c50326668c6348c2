/*
 * PlayHandler: void callback with a sender and emptyEventArgs only.
 */
namespace Rennoro
{
    public delegate void PlayHandler(object sender, emptyEventArgs e);
}
