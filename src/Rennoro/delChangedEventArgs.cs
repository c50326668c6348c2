/*
 * DelChangedHandler: void callback receiving a sender and emptyEventArgs only.
 */
namespace Rennoro
{
    public delegate void DelChangedHandler(object sender, emptyEventArgs e);
}
