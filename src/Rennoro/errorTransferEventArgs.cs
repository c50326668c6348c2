/*
 * ErrorTransferHandler: void callback with a sender and emptyEventArgs, no details.
 */
namespace Rennoro
{
    public delegate void ErrorTransferHandler(object sender, emptyEventArgs e);
}
