/*
 * Declares delegate types: per-index list item and cell-length callbacks, and handlers for
 * keyboard, touched and selected-song events.
 */
namespace GUI
{
    public delegate object ListItemDelegate(int item);
    public delegate int ListCellLengthDelegate(int item);
    public delegate void GUIKeyboardEventHandler(object sender, char lastKey);
    public delegate void touchedEventHandler(object sender, SelectedBtnEventArgs e);
    public delegate void SelectedSongHandler(object sender, SelectedEventArgs e);
}
