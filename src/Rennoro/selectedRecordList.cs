/*
 * SelectedRecordListHandler: void callback receiving a sender and emptyEventArgs.
 */
namespace Rennoro
{
    public delegate void SelectedRecordListHandler(object sender, emptyEventArgs e);
}
