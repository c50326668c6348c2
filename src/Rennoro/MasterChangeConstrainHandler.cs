/*
 * Handler signature passing the sender and a PartsEventArgs object along.
 */
namespace Rennoro
{
    public delegate void MasterChangeConstrainHandler(object sender, PartsEventArgs e);
}
