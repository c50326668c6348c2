/*
 * Handler signature passing the sender and an intEventArgs progress value.
 */
namespace Rennoro
{
    public delegate void ProgressHandler(object sender, intEventArgs e);
}
