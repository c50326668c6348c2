/*
 * UpdateDatabaseProgress passes progress as intEventArgs beside the sender.
 */
namespace Rennoro
{
    public delegate void UpdateDatabaseProgress(object sender, intEventArgs e);
}
