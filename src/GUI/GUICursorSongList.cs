/*
 * Adds edit and playlist modes to the cursor list, in which touches on icon columns at the right
 * edge of a row raise AddItem or MoveItem instead of selecting. Both events carry the row's item
 * index and content in AddItemEventArgs. Outside those columns, or with both modes off, the row is
 * selected as in the base list.
 */
namespace GUI 
{
	/// <summary>
	/// GUIScrollList for display cursor
	/// </summary>
	class GUICursorSongList : GUICursorList
	{
        public delegate void AddItemHandler(object sender, AddItemEventArgs e);
        public event AddItemHandler AddItem;
        protected virtual void OnAddItem(int Row, object contentData)
        {
           AddItemEventArgs ev = new AddItemEventArgs(Row, contentData);
            if (AddItem != null) AddItem(this, ev);
        }
        public delegate void MoveItemHandler(object sender, AddItemEventArgs e);
        public event MoveItemHandler MoveItem;
        protected virtual void OnMoveItem(int Row, object contentData)
        {
            AddItemEventArgs ev = new AddItemEventArgs(Row, contentData);
            if (MoveItem != null) MoveItem(this, ev);
        }
        /// <summary>
        /// Both modes start off; they can be on together, and then the move column is checked
        /// before the add column.
        /// </summary>
        private bool editMode;
        private bool playlistMode;
        public bool EditMode { get { return this.editMode; } set { this.editMode = value; } }
        public bool PlayListMode { get { return this.playlistMode; } set { this.playlistMode = value; } }
        public GUICursorSongList(GUIController gCtrl, GUICursorListCell cellType,GUIScrollList.ScrollType listType): base(gCtrl, cellType, listType) 
        {
            editMode = false;
            playlistMode = false;
        }

        //Selezione col mouse
        public override void selectItemByCoord(int x, int y, bool touch)
        {

            // Same hit test as the base: y 10 with scrollOffset 50 hits the row whose scrollPos ≤
            // 60 < scrollPos + length.
            int Q = y + scrollOffset;
            foreach (DRAWN_ITEM drawnItem in drawnItemList)
            {
                if (Q >= drawnItem.scrollPos && Q < drawnItem.scrollPos + drawnItem.length)
                {
                    //handling del touch nella lista dei video playlist edit mode
                    if (this.playlistMode)
                    {
                        // The move column lies strictly between totX - 4 × IconEditModeW and totX
                        // - 2 × IconEditModeW; with a width of 40 and totX 480 that is x from 321
                        // to 399. Only touch input counts, and a hit ends the scan without
                        // selecting.
                        if (touch && x > totX - Rennoro.ListCellSearch.IconEditModeW * 4 && x < totX - Rennoro.ListCellSearch.IconEditModeW * 2)
                        {
                            DRAWN_ITEM tmp = drawnItem;
                            if (tmp == null) return;
                            OnMoveItem(tmp.itemNum, tmp.contentData);
                            break;
                        }
                    }
                    //Gestione del pulsante di aggiunta alla videolist 
                    if (this.editMode)
                    {
                       
                        // The add column is everything right of totX - 2 × IconEditModeW (x above
                        // 400 in that example), so it does not overlap the move column.
                        if (touch && x > totX - Rennoro.ListCellSearch.IconEditModeW*2)
                        {
                            DRAWN_ITEM tmp = drawnItem;
                            if (tmp == null) return;
                            OnAddItem(tmp.itemNum, tmp.contentData);
                            break;
                        }
                    }
                    //selezione standard
                    this.selectItem(drawnItem, touch);
                    break;
                }
            }
        }
	} //end class
} //end namespace
