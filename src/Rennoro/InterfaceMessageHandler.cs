/*
 * Signature for interface-message callbacks: a sender plus interfaceMessageEventArgs, returning
 * nothing.
 */
namespace Rennoro
{
    public delegate void InterfaceMessageHandler(object sender, interfaceMessageEventArgs e);
}
