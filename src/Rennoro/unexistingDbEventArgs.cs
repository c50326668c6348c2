/*
 * UnexistingDbHandler: void callback with a sender and emptyEventArgs only.
 */
namespace Rennoro
{
    public delegate void UnexistingDbHandler(object sender, emptyEventArgs e);
}
