/*
 * Handler signature for end-of-download notifications with emptyEventArgs, no payload.
 */
namespace Rennoro
{
    public delegate void EndOfDownloadHandler(object sender, emptyEventArgs e);
}
