/*
 * HarmControlHandler: void callback receiving a sender and emptyEventArgs.
 */
namespace Rennoro
{
    public delegate void HarmControlHandler(object sender, emptyEventArgs e);
}
