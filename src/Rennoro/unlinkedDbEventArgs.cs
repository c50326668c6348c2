/*
 * UnlinkedDbHandler: void callback receiving a sender and emptyEventArgs.
 */
namespace Rennoro
{
    public delegate void UnlinkedDbHandler(object sender, emptyEventArgs e);
}
