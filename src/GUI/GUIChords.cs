/*
 * Horizontal scroll list that can swap its cell renderer among several GUIListCellChords and mark
 * one item as highlighted. highlightItem finds the item among the drawn entries, has the current
 * cell paint it highlighted, and animates forward towards it. The scrollToItem override stores the
 * landing offset in targetPos, which autoScroll reads to decide how far to move.
 */
namespace GUI
{
    class GUIChords : GUIScrollList
    {

        /// <summary>
        /// Renderers that setCellType chooses from; entry 0 is installed by the constructor, so the
        /// array must not be empty.
        /// </summary>
        private GUIListCellChords[] cellTypeList;

        // used for autoscroll
        private int targetPos;


        public GUIChords(GUIController gCtrl, GUIListCellChords[] cellTypes)
            : base(gCtrl, cellTypes[0], ScrollType.Horizontal)
        {
            targetPos = 0;
            cellTypeList = cellTypes;
        }

        public void highlightItem(int item)
        {
            if (!visible)
                return;

            if (item < itemsCount)
            {

                // change the new row in a selected status
                for (int i = 0; i < drawnItemList.Count; i++)
                {
                    DRAWN_ITEM itm = drawnItemList[i];

                    if (itm.itemNum == item)
                    {
                        GUIListCellChords gcc = (GUIListCellChords)listCell;

                        // startposition
                        int startScrP = (itm.scrollPos % totLen);
                        gcc.highlightItem(itm.contentData, startScrP, itm.length, curH, id, itm.itemNum);

                        // handle the cell that needs twice drawing
                        if ((itm.scrollPos / totLen) != ((itm.scrollPos + itm.length) / totLen))
                        {
                            // second position
                            startScrP = (((itm.scrollPos % totLen)) - totLen);
                            // Second copy for an item that crosses the end of the surface: with
                            // totLen 1100, scrollPos 1050 and length 100, 1050 - 1100 = -50, so
                            // the tail shows at 0..50.
                            gcc.highlightItem(itm.contentData, startScrP, itm.length, curH, id, itm.itemNum);
                        }

                        // calculate where the selected cell should be fixed
                        targetPos = itm.scrollPos;

                        // scroll, if needed
                        autoScroll();

                        return;
                    }
                }

                // otherwise, jump to the requested item, and highlight the first one
                scrollToItem(item, false);

                // scrollToItem(item, false) fills only forward from the item it lands on, which
                // may be a clamped index, so entry 0 is that item.
                if (drawnItemList.Count > 0)
                {

                    DRAWN_ITEM itm = drawnItemList[0];

                    GUIListCellChords gcc = (GUIListCellChords)listCell;

                    // set the selected color
                    int startScrP = (itm.scrollPos % totLen);
                    gcc.highlightItem(itm.contentData, startScrP, itm.length, curH, id, itm.itemNum);
                }
            }
        }

        public bool setCellType(int type)
        {
            if (type >= 0 && type < cellTypeList.Length)
            {
                // Swapping the renderer alone repaints nothing, so the list is rebuilt from the
                // first item whose start is on screen, and that item is highlighted.
                listCell = cellTypeList[type];
                int firstItm = getFirstVisibleIndex();
                scrollToItem(firstItm);
                highlightItem(firstItm);
                return true;
            }
            return false;
        }

        public override int scrollToItem(int itemIndex) {
            // Keeps the landing offset so autoScroll measures from it; no backward page is
            // prepared.
            targetPos = base.scrollToItem(itemIndex,false);
            return targetPos;
        }

        public void autoScroll() {
            // Only forward moves are animated; a target behind the current offset causes no
            // scroll.
            int diff = targetPos - scrollOffset;
            if ( diff >0 )
                scrollWithDuration(diff, 200);

        }
        

    }
}
