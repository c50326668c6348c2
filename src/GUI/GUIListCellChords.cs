namespace GUI
{
    abstract class GUIListCellChords : GUIListCell
    {
        /// <summary>
        /// Draws the item in its highlighted colours.
        /// </summary>
        abstract public void highlightItem(object item, int pos, int w, int h, uint destId, int index);

        public GUIListCellChords(GUIController gCtrl) : base(gCtrl) { }
    }

}
