/*
 * Extends a scrolling list with a cursor: one selected item that follows focus, a separate pointed
 * item, and an optional set of multi-selected indexes. Each drawn item gets a DRAW_INFO_CURSOR in
 * createNewDrawnItem, and every drawing path sets its selected and pointed flags before drawCell
 * hands them to the cell renderer. Clicks, index lookups and one-step cursor moves all end in
 * selectItem, which raises Selected only while the list has focus. selectedItem, pointedItem and
 * prevSelectedDrawn are kept together, and clear and scrollToItem reset them so no stale drawn
 * item is redrawn.
 */
using System;
using System.Collections.Generic;

namespace GUI
{
	/// <summary>
	/// GUIScrollList for display cursor
	/// </summary>
	class GUICursorList : GUIScrollList
	{
		/// <summary>
		/// Index of the selected item, or -1 when nothing is selected; draw falls back to item 0 in
		/// that case.
		/// </summary>
		protected int selectedItem; //cursvideo viola;  
		protected int pointedItem;  //cursore normale; nota: pu? esistere selezione senza pointing
		protected GUICursorListCell cursorListCell;
		/// <summary>
		/// When set, a click on an unfocused list takes focus without selecting; when clear, such a
		/// click is ignored.
		/// </summary>
		private bool focusOnMouseDown;
		/// <summary>
		/// Drawn item last highlighted as selected; it is unhighlighted when the selection moves or
		/// focus is lost, and it is the source of getSelectedItem.
		/// </summary>
		private DRAWN_ITEM prevSelectedDrawn;

		/// <summary>
		/// Raised from selectItem with the first visible index, the selected index, its content and
		/// whether the selection came from touch.
		/// </summary>
		public event SelectedSongHandler Selected;
        

        protected virtual void OnSelected(SelectedEventArgs e)
        {
            if (Selected != null)
                Selected(this, e);
        }
		
		public GUICursorList( GUIController gCtrl, GUICursorListCell cellType,
							  GUIScrollList.ScrollType listType)
			:base( gCtrl, cellType, listType )
		{
			this.cursorListCell = cellType;
			this.selectedItem = -1;
			this.pointedItem = -1;
		}
		public void setCellType( GUICursorListCell cellType ){
			this.cursorListCell = cellType;
		}

        public override void init( uint color, int x, int y, int z, int w, int h,
							byte display )
        {
            base.init(color, x, y, z, w, h, display);
		}
		public override void draw()
		{
			base.draw();
			// While focused, every draw re-runs selection for the current item (or item 0 if none)
			// so the highlight is repainted; when that item is drawn this also raises Selected
			// again, even if nothing changed.
			if(this.visible && this.hasFocus()){
                if (this.selectedItem == -1) { selectItemByIndex(0); }
                else { selectItemByIndex(this.selectedItem); }
				//aggiorna la parte selezionata
			}
		}
		//
		public override void setVisible(bool visible)
		{
			base.setVisible(visible);
		}

		//selezione col mouse
		public override void enableMouseDownEvent()
		{
			base.enableMouseDownEvent();
			OnMouseDown += new MouseDownEventHandler(GUICursorList_OnMouseDown);
		}
		public override void disableMouseDownEvent()
		{
			base.disableMouseDownEvent();
			OnMouseDown -= new MouseDownEventHandler(GUICursorList_OnMouseDown);
		}
		public void setFocusOnMouseDown(bool focus){ focusOnMouseDown = focus; }
		
		/// <summary>
		/// Clicks reach this handler only after enableMouseDownEvent has subscribed it.
		/// </summary>
		private void GUICursorList_OnMouseDown(object sender, int x, int y)
		{
			if( this.hasFocus() ){
			  selectItemByCoord(x, y, true);
			}else{
				if( focusOnMouseDown ){
				  setFocus();
				}
			}
		}
		public virtual void selectItemByCoord(int x, int y, bool touch)
		{
            // Q converts the view y into list coordinates; e.g. y 10 with scrollOffset 50 gives
            // 60, which hits an item with scrollPos 40 and length 30 because 40 ≤ 60 < 70. Only
            // the first matching drawn item is selected.
            int Q = y + scrollOffset;
            foreach (DRAWN_ITEM drawnItem in this.drawnItemList)
            {
                if (Q >= drawnItem.scrollPos && Q < drawnItem.scrollPos + drawnItem.length)
                {
                    this.selectItem(drawnItem, touch);
                    break;
                }
            }
		}
		//ritorna la posizione y dell'item se c'?, altrimenti -100
		public virtual int getYItemByCoord(int x, int y)
		{
			// Returns the item's top in view coordinates, negative when it is partly scrolled
			// above the view: scrollPos 40 with scrollOffset 50 gives -10. -100 means no drawn
			// item contains the point.
			int Q = y + scrollOffset;
			foreach(DRAWN_ITEM drawnItem in drawnItemList)
			{
				if(Q >= drawnItem.scrollPos && Q < drawnItem.scrollPos+drawnItem.length)
				{
					return drawnItem.scrollPos-scrollOffset;
				}
			}
			return -100;
		}
		public virtual int getYItemByIndex(int index)
		{
			// Only items currently in drawnItemList are found; an index that is not drawn gives
			// -100.
			foreach(DRAWN_ITEM drawnItem in drawnItemList)
			{
				if(drawnItem.itemNum == index)
				{
					return drawnItem.scrollPos-scrollOffset;
				}
			}
			return -100;
		}
		//selezionare un item per indice
		public void selectItemByIndex(int index)
		{
			// If the item is not drawn, getDrawnItemByIndex returns null and selectItem ignores
			// it, so the selection stays as it was.
			DRAWN_ITEM draw = getDrawnItemByIndex(index);
			selectItem(draw, false);
		}
		//ritorna l'oggetto draw se questo e' stato disegnato, altrimenti null
		protected DRAWN_ITEM getDrawnItemByIndex(int index)
		{
			foreach(DRAWN_ITEM drawnItem in drawnItemList){
			  if(drawnItem.itemNum == index) return drawnItem;
			}
			return null;
		}
		//
		public void moveCursorBkw()
		{
			// With nothing selected (-1) the guard fails and nothing happens. If the previous
			// item's top is above the view (scrollPos 20, scrollOffset 30 gives -10), the list
			// first scrolls back by that item's length. An undrawn previous item yields null,
			// which selectItem ignores.
			if( selectedItem-1 >= 0 && selectedItem-1 < itemsCount ){
			  DRAWN_ITEM drawItem = getDrawnItemByIndex(selectedItem-1);
			  if(drawItem!=null){
				int currentPos = drawItem.scrollPos - scrollOffset;
                if (currentPos < 0)
                {
                    base.scroll(-drawItem.length);
                }
			  }
			  selectItem(drawItem, false);
			}
		}
		public void moveCursorFrw()
		{
			// From -1 this targets item 0. The list scrolls forward by the item's length when its
			// bottom would pass getCurLen().
			if( selectedItem+1 >= 0 && selectedItem+1 < itemsCount ){
                DRAWN_ITEM drawItem = getDrawnItemByIndex(selectedItem + 1);
                if (drawItem != null)
                {
                    int currentPos = drawItem.scrollPos - scrollOffset;
                    if ((currentPos + drawItem.length) > getCurLen())
                    {
                        base.scroll(drawItem.length);
                    }
                }
                selectItem(drawItem, false);
			}
		}
		public override void clear()
		{
			// Selection state is dropped with the items so later selection or focus changes do not
			// redraw a DRAWN_ITEM left from the old content.
			base.clear();
			//Pulisci la selezione
			prevSelectedDrawn = null;
			this.selectedItem = -1;
			this.pointedItem = -1;
		}
		#region cursor interface
		protected void selectItem(DRAWN_ITEM item, bool touch)
		{
            if (item == null)
            {
                return;
            }

            // Out-of-range item numbers are ignored while nothing is selected.
            if (item.itemNum < 0 || item.itemNum >= itemsCount)
            {
                if (this.selectedItem < 0)
                    return;
            }

            if (this.hasFocus())
            {
                // Re-selecting the current item skips the redraw but still raises Selected, so a
                // repeated click or touch on it reaches listeners.
                if (this.selectedItem == item.itemNum)
                {
                    SelectedEventArgs ev1 = new SelectedEventArgs(getFirstVisibleIndex(), this.selectedItem, item.contentData, touch);
                    OnSelected(ev1);
                    return;
                }

                // The new item is highlighted before the old one is cleared; drawSelectedItem sets
                // the flag itself because selectedItem still holds the old index here.
                drawSelectedItem(item, true);
                if (prevSelectedDrawn != null)
                {
                    drawSelectedItem(prevSelectedDrawn, false);
                }
            }
			
			// Without focus the state is updated silently, with no redraw and no event; the
			// highlight appears later through draw or drawFocus.
			this.selectedItem = item.itemNum;
			prevSelectedDrawn = item;
            if (hasFocus())
            {
                int firstVisible = getFirstVisibleIndex();
                SelectedEventArgs ev = new SelectedEventArgs(firstVisible, this.selectedItem, item.contentData, touch);
                OnSelected(ev);
            }
		}
		/// <summary>
		/// Returns the content of the last highlighted drawn item, or null after clear or before
		/// any selection.
		/// </summary>
		public object getSelectedItem()
		{
		  if( this.prevSelectedDrawn!= null){
		    return this.prevSelectedDrawn.contentData;
		  } 
		  return null;
		}
		protected void drawSelectedItem(DRAWN_ITEM itmToDraw, bool selected)
		{
            if (itmToDraw != null)
            {
                if (itmToDraw.optDrawnInfo != null)
                {
                    DRAW_INFO_CURSOR drawCursorInfo = (DRAW_INFO_CURSOR)itmToDraw.optDrawnInfo;
                    drawCursorInfo.selected = selected;
                    drawCursorInfo.pointed = isPointedItem(itmToDraw.itemNum);
                }
                // Calls the base drawItem directly to bypass the override below, which would
                // recompute selected from selectedItem and overwrite the flag just set.
                base.drawItem(itmToDraw); //effettua il disegno
            }
		}
		public int getSelectedItemIndex()	{ return selectedItem; }
		#endregion
		#region pointing interface
		public int getPointedItem()				{ return pointedItem; }
		public void setPointedItem( int index )	
		{
			// An out-of-range index is ignored when nothing is pointed; otherwise it clears the
			// current pointer, e.g. index -1 with pointedItem 4 redraws item 4 unpointed and
			// leaves pointedItem at -1. The same index again draws nothing.
			if(index<0 || index>=itemsCount){
				if(this.pointedItem< 0) return;
			}
			//se non ci sono cambiamenti non si disegna
			if( this.pointedItem == index ) return;
			
			// One pass redraws the new item as pointed and the old one as unpointed; when drawn
			// items come in ascending itemNum order the breaks stop after the second of the two,
			// e.g. moving from 3 to 5 unpoints 3, points 5 and stops.
			foreach( DRAWN_ITEM drawnItem in drawnItemList ){
			  if( drawnItem.itemNum == index ){
				drawPointedItem( drawnItem, true );
				//esci nel caso in cui si va indietro (e quindi ho gi? disegnato
				//tutto)
				if( pointedItem < index ) break;
			  }else if( drawnItem.itemNum == this.pointedItem ){
				drawPointedItem( drawnItem, false );
				if( index < this.pointedItem ) break;
			  }
			}
			if( index >= 0 && index < itemsCount )
				this.pointedItem = index;
			else
				this.pointedItem = -1;
		}

		//ci serve per gestire la selezione, e il pointing indipendentemente
        protected override DRAWN_ITEM createNewDrawnItem(int itemNum, int pos)
		{
			// Every drawn item gets a fresh cursor record with both flags false; drawCell casts
			// optDrawnInfo to DRAW_INFO_CURSOR without a null check, so it relies on this.
			DRAWN_ITEM newItem = base.createNewDrawnItem(itemNum, pos);
			//metti informazione aggiuntiva se ?selezionato oppure puntato
			//campo non usato e usabile da altri
			DRAW_INFO_CURSOR drawInfo = new DRAW_INFO_CURSOR();
			drawInfo.selected = false;
			drawInfo.pointed = false;
			newItem.optDrawnInfo = drawInfo;
			return newItem;
		}
		protected 	void drawPointedItem( DRAWN_ITEM itmToDraw, bool pointed)
		{
			if( itmToDraw.optDrawnInfo != null ){
			  DRAW_INFO_CURSOR drawCursorInfo = (DRAW_INFO_CURSOR)itmToDraw.optDrawnInfo;
			  // Selection is shown only with focus, so pointing in an unfocused list does not
			  // bring back the selection highlight.
			  drawCursorInfo.selected =
					(itmToDraw.itemNum == this.selectedItem) && 
					hasFocus();
			  drawCursorInfo.pointed = pointed;
			}
			base.drawItem( itmToDraw ); //effettua il disegno
		}
		/// <summary>
		/// Used for ordinary redraws: the flags are recomputed from selectedItem and the pointed
		/// state, without the focus check made in drawPointedItem.
		/// </summary>
		protected override void drawItem(DRAWN_ITEM itmToDraw)
		{//inserisci qui le informazioni di selezione
			if( itmToDraw.optDrawnInfo != null ){
			  DRAW_INFO_CURSOR drawCursorInfo = (DRAW_INFO_CURSOR)itmToDraw.optDrawnInfo;
			  drawCursorInfo.selected =
					(itmToDraw.itemNum == this.selectedItem);
			  drawCursorInfo.pointed = this.isPointedItem( itmToDraw.itemNum );
			  itmToDraw.optDrawnInfo = drawCursorInfo;
			}
			base.drawItem(itmToDraw);
		}
		protected override void drawCell(DRAWN_ITEM itmToDraw, int pos, int w, int h)
		{
			//aggiungi informazioni di posizione del cursore
			DRAW_INFO_CURSOR drawCursorInfo = (DRAW_INFO_CURSOR)itmToDraw.optDrawnInfo;
			// Passes the list id, item index and both flags so the cell renderer can style
			// selection and pointing independently.
			this.cursorListCell.drawItem(itmToDraw.contentData,
										 pos, w, h,
										 this.id,
										 itmToDraw.itemNum,
									     drawCursorInfo.selected,
										 drawCursorInfo.pointed);
		}
		/// <summary>
		/// Repaints the last selected drawn item on a focus change; drawSelectedItem ignores null,
		/// so a list with no selection draws nothing here.
		/// </summary>
		protected override void drawFocus(bool focus)
		{
			if(focus){
				this.drawSelectedItem(prevSelectedDrawn, true);
			} else {
				this.drawSelectedItem(prevSelectedDrawn, false);
			}
		}

		protected override int scrollToItem(int itemIndex, bool prepareScrollUp)
		{
			//Salva il cursore per fargli fare il giro lungo
			int selCursor = selectedItem;
			// With selectedItem and prevSelectedDrawn cleared while the base scrolls, redraws
			// during the scroll show no selected item and no old drawn item gets unhighlighted
			// afterwards.
			selectedItem = -1;
			prevSelectedDrawn = null;
			int res = base.scrollToItem(itemIndex, prepareScrollUp);
			// Because selectedItem is -1, selectItem treats the target as a change: it highlights
			// it when focused and raises Selected.
			selectItemByIndex(selCursor);
			// Restores the index even when the item is not drawn after the scroll and selectItem
			// returned early.
			selectedItem = selCursor;
			return res;
		}
		#endregion
		//salva informazioni del disegno corrente, aggiunte a quelle di base
		protected class DRAW_INFO_CURSOR
		{
			public bool selected; //indica se l'elemento e' selezionato
			public bool pointed;  //indica se l'elemento e' puntato
		}

		//drawing functions
		protected bool isPointedItem( int i )
		{
			bool isPointed;
			// In multi-selection mode an item counts as pointed when its index is in
			// multiSelItemList; otherwise only pointedItem does.
			if(multiSelEanbled) {
                isPointed = multiSelItemList.Contains(i);
			}else {
                isPointed = (i == pointedItem);
			}
			return isPointed;
		}

		#region multi selection functions
        public void enableMultipleSelection(bool multiSel)
		{
			// Switching the mode either way empties the multi-selection list, without redrawing.
			multiSelEanbled = multiSel;
			multiSelItemList.Clear();
		}
		public int [] getMultipleSelectionItems() {   return multiSelItemList.ToArray(); }
		//ritorna se dopo l'operazione l'elemento ? attivo o meno
		public bool toggleMultipleSelectionItem( int itmPos )
		{
			// Returns false and does nothing when multi-selection is off. If itmPos is not among
			// the drawn items, the list still changes but nothing is redrawn and false is
			// returned.
			if( multiSelEanbled ){
			    if( multiSelItemList.Contains( itmPos ) ){
			        multiSelItemList.Remove( itmPos );
			        foreach(DRAWN_ITEM drawnItem in drawnItemList ){
			            if( drawnItem.itemNum == itmPos ){
			                drawPointedItem( drawnItem, false );
			                return false;
			            }
			        }
			    }else{
			        multiSelItemList.Add( itmPos );
			        foreach(DRAWN_ITEM drawnItem in drawnItemList ){
			            if( drawnItem.itemNum == itmPos ){
			                drawPointedItem( drawnItem, true );
			                return true;
			            }
			        }
			    }
			}
			return false;
		}
        public void clearSelection() {   multiSelItemList.Clear(); }
		//inverte le selezioni ISSUE 39
		public void toggleMultipleSelectionAllItem() //fa il booleano al contrario
		{
			if( multiSelEanbled ){
			    // Selects every index when at least one is missing, otherwise empties the list:
			    // with 5 items and 2 selected all 5 become selected, with 5 selected none are.
			    // Every drawn item is then redrawn.
			    if( multiSelItemList.Count < itemsCount ){
			        multiSelItemList.Clear(); //pulisce prima di ripopolare la selezione
			        for(int i=0;i<itemsCount; i++){
			            multiSelItemList.Add( i );
			        }
			    }else{
			        multiSelItemList.Clear();
			    }
				//disegna gli elementi
				foreach(DRAWN_ITEM drawnItem in drawnItemList ){
					if(multiSelItemList.Contains(drawnItem.itemNum)) {
						drawPointedItem( drawnItem, true );
					}else {
						drawPointedItem( drawnItem, false );
					}
				}
			}
		}

        /// <summary>
        /// Indexes chosen in multi-selection mode; toggleMultipleSelectionItem checks Contains
        /// before Add and toggleMultipleSelectionAllItem clears before refilling, so no index is
        /// stored twice.
        /// </summary>
        private System.Collections.Generic.List<int> multiSelItemList = new System.Collections.Generic.List<int>();
        protected bool multiSelEanbled;
        #endregion
	} //end class
} //end namespace
