/*
 * Base for chord list cells: adds highlightItem beside the plain drawItem, and three numbered cell
 * type constants.
 */
namespace GUI
{
    abstract class GUIListCellChords : GUIListCell
    {
        public const int CELL_TYPE_TEXT = 0, CELL_TYPE_PIANO = 1, CELL_TYPE_GUITAR = 2;

        abstract public void highlightItem(object item, int pos, int w, int h, uint destId, int index);

        public GUIListCellChords(GUIController gCtrl) : base(gCtrl) { }
    }

}
