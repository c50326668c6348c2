/*
 * Handler signature with the sender and PartsEventArgs, same as its siblings.
 */
namespace Rennoro
{
    public delegate void MasterChangeParameterHandler(object sender, PartsEventArgs e);
}
