/*
 * batchStoppedHandler: void callback taking a sender and emptyEventArgs, with no data.
 */
namespace Rennoro
{
    public delegate void batchStoppedHandler(object sender, emptyEventArgs e);
}
