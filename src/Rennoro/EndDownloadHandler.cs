/*
 * Handler signature receiving the sender and a downloadEventArgs describing downloads.
 */
namespace Rennoro
{
    public delegate void EndDownloadHandler(object sender, downloadEventArgs e);
}
