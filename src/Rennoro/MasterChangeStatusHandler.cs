/*
 * Handler signature with the sender and a PartsEventArgs instance argument.
 */
namespace Rennoro
{
    public delegate void MasterChangeStatusHandler(object sender, PartsEventArgs e);
}
