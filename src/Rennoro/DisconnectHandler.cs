/*
 * Handler signature for disconnect notifications, carrying an emptyEventArgs argument.
 */
namespace Rennoro
{
    public delegate void DisconnectHandler(object sender, emptyEventArgs e);
}
