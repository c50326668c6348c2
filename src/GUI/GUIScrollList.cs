/*
 * Virtualized list that paints only a window of items into an off-screen surface longer than the
 * page and uses that surface as a ring. Each item has a logical scrollPos on the scroll axis and
 * is painted at scrollPos modulo totLen, and painted twice when it straddles the end.
 * drawnItemList holds the painted items in order between drw_head and drw_tail. scrollToItem
 * rebuilds the window around one item. prepareScroll then extends it as the offset moves, while
 * removeOffscreenItems evicts from the other end. Content and lengths come from delegates set by
 * the owner.
 */
using System;
using System.Collections.Generic;

namespace GUI
{
    class GUIScrollList : GUIBase
    {
        public enum ScrollType { Horizontal, Vertical };
        /// <summary>
        /// FRW appends an item that starts at the given position; BKW inserts one at the front that
        /// ends at it.
        /// </summary>
        protected enum DrawMode { BKW, FRW };
        private const int TOT_PAGES = 3;

        protected ScrollType scrollType;

        protected int topBorder;
        protected int bottomBorder;
        protected int leftBorder;
        protected int rightBorder;

        protected int scrollOffset;
        /// <summary>
        /// Extent of the ring surface on the scroll axis, set in init; every painted position is
        /// taken modulo it.
        /// </summary>
        protected int totLen;
        /// <summary>
        /// Placeholder spacing, used for blank cells, for the start position in scrollToItem, for
        /// the visible-count estimate and as the default item length.
        /// </summary>
        protected int minCellLength;
        /// <summary>
        /// Upper clamp for delegate lengths; it equals minCellLength until init sets it to a
        /// quarter page.
        /// </summary>
        protected int maxCellLength;

        protected int pageLength;
        /// <summary>
        /// Room in pixels that prepareScroll tries to keep painted ahead of and behind
        /// scrollOffset.
        /// </summary>
        protected int frwBuffSize;
        protected int bkwBuffSize;

        // drawn element
        protected int drw_tail;
        /// <summary>
        /// Logical start of the first painted item, as drw_tail is the end of the last;
        /// drwTotLength sums painted lengths and eviction keeps it below totLen.
        /// </summary>
        protected int drw_head;
        protected int drwTotLength;

        protected uint backColor;

        // flag to rewrite content
        protected bool rewriteRows;

        protected int itemsCount;
        protected ListItemDelegate getListItem;
        protected ListCellLengthDelegate getListCellLength;
        protected GUIListCell listCell;

        /// <summary>
        /// When set, blank cells are appended after the last item so it can scroll up to the
        /// leading edge, and the index clamp in scrollToItem is skipped.
        /// </summary>
        protected bool scrollLastItemToTop;

        /// <summary>
        /// One painted item: its index, logical start and length on the scroll axis, the content
        /// object from getListItem, and optDrawnInfo, which this class sets to null.
        /// </summary>
        protected class DRAWN_ITEM {
            public int itemNum;
            public int scrollPos;
            public int length;
            public object contentData;
            public object optDrawnInfo;                        
        }

        protected List<DRAWN_ITEM> drawnItemList;

        // animation management
        private int lastScrollOffset;
        private bool stopScrollAnimation = false; 


        public GUIScrollList(GUIController gCtrl, GUIListCell cellType, ScrollType listType)
            : base(gCtrl)
        {
            scrollLastItemToTop = false;

            scrollType = listType;

            rewriteRows = false;

            itemsCount = 0;

            listCell = cellType;

            topBorder = 5;
            bottomBorder = 5;
            leftBorder = 5;
            rightBorder = 5;

            // bilancia velocità scorrimento e dimensione riga
            minCellLength = 21;
            maxCellLength = minCellLength;

            drw_head = 0;
            drw_tail = 0;
            drwTotLength = 0;

            backColor = 0xFFFFFFu;

            // external delegates
            getListItem = null;
            getListCellLength = null;

            drawnItemList = new List<DRAWN_ITEM>();
        }

        /// <summary>
        /// Sizes the ring from the inner page. For example, a horizontal list 410 pixels wide with
        /// 5-pixel borders gives pageLength 400, maxCellLength 100, frwBuffSize 900 and bkwBuffSize
        /// 100, and requests a surface 1100 pixels long. Borders are read here, so setBorderSize
        /// must come first to affect the layout.
        /// </summary>
        public virtual void init( uint color, 
                                  int x, int y, int z, int w, int h,byte display) {

            // set back color
            setBackColor(color);

            // internal width / height
            int internalW = w - (leftBorder + rightBorder);
            int internalH = h - (topBorder + bottomBorder);

            pageLength = internalH;
            if ( scrollType == ScrollType.Horizontal )
                pageLength = internalW;

            maxCellLength = pageLength / 4;

            frwBuffSize = (pageLength*2) + maxCellLength;
            bkwBuffSize = maxCellLength;

            int items_coll_length = frwBuffSize + bkwBuffSize + maxCellLength;

            bool res = false;
            if ( scrollType == ScrollType.Vertical ) 
                res = createWithColor(backColor, internalW, items_coll_length, z,display);                                   

            else if ( scrollType == ScrollType.Horizontal ) 
                res = createWithColor(backColor, items_coll_length, internalH, z,display);

            // The base is placed on the inner area only when the surface was created.
            if (res)
                base.init(x + leftBorder, y + topBorder, internalW, internalH, 0, 0,true);
            rewriteRows = false;

            // Read after creation so the ring arithmetic uses the surface's own extent.
            totLen = totY;
            if ( scrollType == ScrollType.Horizontal)
                totLen = totX;
        }

        public virtual void setBackColor(uint color) {
            backColor = color;
        }

        public GUIListCell getListCell() {
            return listCell;
        }

        /// <summary>
        /// Takes the outer size and passes the inner size, without borders, to the base.
        /// </summary>
        override public void setSize(int width, int height) {
            int internalW = width - leftBorder - rightBorder;
            int internalH = height - topBorder - bottomBorder;
            base.setSize(internalW, internalH);
        }

        override public void setPos(int x, int y) {
            int xx =x + leftBorder;
            int yy = y + topBorder;
            base.setPos(xx, yy);
        }

        public override int getPosX() {
            return base.getPosX() - leftBorder;
        }

        public override int getPosY() {
            return base.getPosY() + topBorder;
        }

        public override int getCurH() {
            return base.getCurH() + topBorder + bottomBorder;
        }

        public override int getCurW() {
            return base.getCurW() + leftBorder + rightBorder;
        }

        /// <summary>
        /// Changing a delegate marks the rows stale, so the next draw() rebuilds the list from item
        /// 0.
        /// </summary>
        public void setItemDelegate(ListItemDelegate itemDelegate) {
            getListItem = itemDelegate;            
            rewriteRows = true;
        }

        public void setCellLengthDelegate(ListCellLengthDelegate cellLenDelegate) {
            getListCellLength = cellLenDelegate;
            rewriteRows = true;
        }

        public void setItemsCount(int count) {
            itemsCount = count;
        }

        public int getItemsCount() {
            return itemsCount;
        }

        // return elem length based on scroll direction
        protected virtual int getCurLen() {
            if (scrollType == ScrollType.Vertical)
            {
                return curH;
            }
            else if (scrollType == ScrollType.Horizontal)
            {
                return curW;
            }
            return 0;
        }

        /// <summary>
        /// Indices outside 0..itemsCount-1 are ignored. An item that straddles the ring end is
        /// drawn again, shifted back: scrollPos 1050 and length 100 with totLen 1100 give end 1150,
        /// which lies in a different multiple of 1100. The second draw therefore starts at 1150 %
        /// 1100 - 100 = -50.
        /// </summary>
        protected virtual void drawItem(DRAWN_ITEM itmToDraw) {
            if (itmToDraw.itemNum < 0 || itmToDraw.itemNum >= itemsCount)
                return;

            int startScrP = itmToDraw.scrollPos % totLen;
            int endScrP = itmToDraw.scrollPos + itmToDraw.length;
            bool drawTwice = ((endScrP / totLen) == (itmToDraw.scrollPos / totLen)) ? false : true;

            int itemBound, ogLen;
            // Along the scroll axis the cell gets the item length; across it, the list's current
            // size.
            if (scrollType == ScrollType.Horizontal) {
                itemBound = itmToDraw.length;
                ogLen = curH;
            }
            else {
                itemBound = curW;
                ogLen = itmToDraw.length;
            }

            // first draw
            drawCell(itmToDraw, startScrP, itemBound, ogLen);

            // handle the cell that needs twice drawing
            if (drawTwice) {           
                startScrP = endScrP % totLen - itmToDraw.length;
                // second draw
                drawCell(itmToDraw, startScrP, itemBound, ogLen);
            }
        }

        protected virtual void drawCell(DRAWN_ITEM itmToDraw, int pos, int w, int h) {
            listCell.drawItem(itmToDraw.contentData, pos, w, h, id, itmToDraw.itemNum);
        }

       
        /// <summary>
        /// Length comes from the delegate when one is set, clamped: a negative value becomes
        /// minCellLength and one above maxCellLength is cut to it, while zero is kept. getListItem
        /// is called on every creation.
        /// </summary>
        protected virtual DRAWN_ITEM createNewDrawnItem(int itemNum, int pos) {
            DRAWN_ITEM ds = new DRAWN_ITEM();
            ds.itemNum = itemNum;
            ds.scrollPos = pos;

            int ll = minCellLength;
            // asks to list to get length
            if (getListCellLength != null) {
                ll = getListCellLength(itemNum);
                if (ll < 0)
                    ll = minCellLength;
                if (ll > maxCellLength)
                    ll = maxCellLength;
            }
            ds.length = ll;

            // asks to list to get a new list item to draw
            // add object to list
            ds.contentData = getListItem(itemNum);

            ds.optDrawnInfo = null;

            return ds;
        }

        /// <summary>
        /// Fills a minCellLength strip at pos modulo totLen with the back colour, across the whole
        /// cross axis.
        /// </summary>
        protected virtual void clearCell(int pos, DrawMode direction) {
            RectParam rp = new RectParam();

            if (scrollType == ScrollType.Vertical) {
                rp.x = 0;

                // direct compuation of visible pos
                rp.y = (pos % totLen);

                rp.w = totX;
                rp.h = minCellLength;
            }
            else if (scrollType == ScrollType.Horizontal) {
                // direct compuation of visible pos
                rp.x = (pos % totLen);

                rp.y = 0;

                rp.w = minCellLength;
                rp.h = totY;
            }
            rp.color = backColor;
            graphic.refillRect(id, rp);
        }

        // utility function
        protected virtual int addDrawnItemToList(int itemNum, int pos, DrawMode direction, bool draw) {
            // Returns how far the painted span grew. Out-of-range indices add nothing to
            // drawnItemList. With scrollLastItemToTop, a forward call blanks one minCellLength
            // cell, split at the ring end as in drawItem, and reports that length. Otherwise it
            // returns 0, which ends the fill loops in prepareScroll.
            int mod_pos;
            bool drawTwice;
            if (itemNum < 0 || itemNum >= itemsCount) {
                // just adding a clear cell
                if (scrollLastItemToTop && direction == DrawMode.FRW) {
                    mod_pos = pos + minCellLength;
                    drawTwice = ((mod_pos / totLen) == (pos / totLen)) ? false : true;
                    // first printing
                    clearCell(pos, direction);
                    if (drawTwice) {
                        pos = mod_pos % totLen - minCellLength;
                        clearCell(pos, direction);
                    }
                    return minCellLength;
                }
                else
                    return 0;
            }

            DRAWN_ITEM newDataBuff = createNewDrawnItem(itemNum, pos);

            if (direction == DrawMode.FRW) {
                drawnItemList.Add(newDataBuff);
            }
            else if (direction == DrawMode.BKW)
            {
                // adjust postions if we're exceeding
                newDataBuff.scrollPos -= newDataBuff.length;
                if ( newDataBuff.scrollPos < 0)
                    newDataBuff.scrollPos = 0;

                // Inserted at the front so drawnItemList stays ordered by scrollPos.
                drawnItemList.Insert(0, newDataBuff);
            }

            drwTotLength += newDataBuff.length;

            if (draw)
                drawItem(newDataBuff);

            return newDataBuff.length;
        }

        // rewrite main background order
        public override void draw()
        {
            // A pending rebuild replaces the normal draw. scrollToItem is virtual, so a subclass
            // override is the one that runs.
            if (rewriteRows && visible)
            {
                scrollToItem(0);
                rewriteRows = false;
                return;
            }

            base.draw();
        }

        // overloaded method only draws the base of the list
        public void drawBase()
        {
            base.draw();
        }

        // rewrite main background order
        public void draw(int row)
        {
            // Unlike draw(), this rebuild ignores visibility and starts at the given row.
            if (rewriteRows)
            {
                scrollToItem(row);
                rewriteRows = false;
                return;
            }

            base.draw();
        }

        /// <summary>
        /// True when the last painted item is the list's last one and the offset has reached the
        /// point where drw_tail meets the trailing edge, or, with scrollLastItemToTop, where the
        /// last item sits at the leading edge. False when nothing is painted.
        /// </summary>
        protected bool isEndOfList() {
            if (drawnItemList.Count == 0)
                return false;

            DRAWN_ITEM itm = drawnItemList[drawnItemList.Count - 1];
            int notVisible = drw_tail - getCurLen();
            if ( scrollLastItemToTop)
                notVisible = drw_tail - itm.length;

            // end of list
            if (itm.itemNum == itemsCount - 1 && scrollOffset >= notVisible)
                return true;

            return false;
        }

        /// <summary>
        /// The offset goes to 0 when both the painted length and the item count fit in one page. At
        /// the end of the list it is pinned to the end position used by isEndOfList, and it never
        /// goes below 0.
        /// </summary>
        private void clipOffset(int step) {
            
            if (drwTotLength <= getCurLen()) {
                if ( itemsCount <= getNumVisibleItem())
                    scrollOffset = 0;
            }
            // if we're at the bottom of the list, block the scrolling
            else if (isEndOfList()) {                 
                scrollOffset = drw_tail - getCurLen();
                if (scrollLastItemToTop) {
                    DRAWN_ITEM itm = drawnItemList[drawnItemList.Count - 1];
                    scrollOffset = drw_tail - itm.length;
                }
            }

            // clip the offset with the length of the rendered list
            if (scrollOffset < 0)
                scrollOffset = 0;

            
        }

        /// <summary>
        /// Evicts items from the end opposite to direction while drwTotLength is at least totLen,
        /// so the painted span never wraps onto itself. A forward eviction moves drw_head to the
        /// start of the first survivor; a backward one moves drw_tail to the end of the last
        /// survivor.
        /// </summary>
        protected void removeOffscreenItems(int newItmStart, int newItmEnd, DrawMode direction) {

            int rmvd = 0;

            if (direction == DrawMode.FRW)
            {
                // for all row to remove
                rmvd = 0;
                if (drawnItemList.Count > 0)
                {
                    DRAWN_ITEM item = drawnItemList[0];
                    while (drwTotLength >= totLen)
                    {
                        drwTotLength -= item.length;
                        rmvd ++;
                        if (rmvd >= drawnItemList.Count)
                            break;
                        item = drawnItemList[rmvd];
                    }
                    if (rmvd>0 && rmvd <= drawnItemList.Count) {
                        drw_head = item.scrollPos;
                        drawnItemList.RemoveRange(0, rmvd);                                             
                    } 
                }

               
            }
            else if (direction == DrawMode.BKW)
            {
                rmvd = 0;
                int index = drawnItemList.Count -1;
                if (index >= 0)
                {
                    DRAWN_ITEM item = drawnItemList[index];
                    while (drwTotLength >= totLen)
                    {
                        drwTotLength -= item.length;
                        rmvd++;                        
                        if ((index - rmvd)<0)
                            break;
                        item = drawnItemList[index - rmvd];
                    }
                    if (rmvd > 0  && rmvd <= drawnItemList.Count ) { 
                        drw_tail =  item.scrollPos + item.length;
                        drawnItemList.RemoveRange(drawnItemList.Count - rmvd, rmvd);
                    }
                }
            }
        }

        // scrolls a certain amount of pixel and manipulates the buffers
        protected void prepareScroll(int step, bool draw) {
            
            // Does nothing for a zero step or an empty window; scrollToItem supplies the first
            // item as the anchor.
            if (step == 0)
                return;
            if (drawnItemList.Count == 0)
                return;

            // update scroll offset
            scrollOffset += step;
            clipOffset(step);

            // If clipping left the offset where it was, no buffer work is done. scrollToItem sets
            // lastScrollOffset to -1 to force a fill.
            if (scrollOffset == lastScrollOffset)
                return;
            lastScrollOffset = scrollOffset;
            
            // Forward example: with frwBuffSize 900, drw_tail 1200 and scrollOffset 400, room is
            // 800, so items after the last are appended at drw_tail until at least 900 pixels lie
            // ahead.
            if (step > 0)
            {
                // add items to list until i fill frw buff
                int room = (drw_tail) - scrollOffset;

                while (room < frwBuffSize)
                {
                    // get last max buff boundary
                    DRAWN_ITEM prev = drawnItemList[drawnItemList.Count - 1];
                    int newItemNum = prev.itemNum + 1;

                    int oldDrw_T = drw_tail;
                    int addLen = addDrawnItemToList(newItemNum, drw_tail, DrawMode.FRW, draw);
                    
                    drw_tail += addLen;

                    int oldDrw_h = oldDrw_T + addLen;
                    // Eviction runs after each append, before the zero-length check.
                    removeOffscreenItems(oldDrw_T, oldDrw_h, DrawMode.FRW);

                    // can't add any item to buffer, stop trying
                    if (addLen == 0)
                        break;

                    room = (drw_tail) - scrollOffset;
                }
            }
            else if (step < 0)
            {
                // add items to list until i fill bkw buff
                int room = scrollOffset - drw_head;

                // Mirror of the forward loop: earlier items are inserted ending at drw_head until
                // bkwBuffSize pixels lie behind the offset.
                while (room < bkwBuffSize)
                {
                    DRAWN_ITEM prev = drawnItemList[0];
                    int newItemNum = prev.itemNum - 1;

                    int oldDrw_head = drw_head;
                    int addLen = addDrawnItemToList(newItemNum, drw_head, DrawMode.BKW, draw);
                    drw_head -= addLen;

                    int oldDrw_T = oldDrw_head - addLen;
                    removeOffscreenItems(oldDrw_T, oldDrw_head, DrawMode.BKW);

                    // can't add any item to buffer, stop trying
                    if (addLen == 0)
                        break;

                    room = scrollOffset - drw_head;
                }
            }
        }


        /// <summary>
        /// Applies the logical offset to the base on the scroll axis only.
        /// </summary>
        protected void setScrollOffset(int scrollOffset) {
            if (scrollType == ScrollType.Horizontal)
                setOffset(scrollOffset, 0);
            else if (scrollType == ScrollType.Vertical)
                setOffset(0, scrollOffset);
        }

        /// <summary>
        /// Cancels any running animation, extends the window, clips again and repaints at once.
        /// </summary>
        public virtual void scroll(int step) {
            doAnimation_Stop();

            prepareScroll(step, true);
            clipOffset(step);
            setScrollOffset(scrollOffset);
            this.draw();
            
        }

        /// <summary>
        /// Forward requests at the end of the list are dropped. Otherwise the window is extended
        /// first, so the animation runs over items that are already painted.
        /// </summary>
        public virtual void scrollWithDuration(int step, int duration) {

            stopScrollAnimation = step > 0 && isEndOfList();

            if (!stopScrollAnimation) {
                prepareScroll(step, true);
                if (scrollType == ScrollType.Horizontal)
                {
                    doAnimation_HorizontalScroll(duration, scrollOffset);
                }
                else if (scrollType == ScrollType.Vertical)
                {
                    doAnimation_VerticalScroll(duration, scrollOffset);
                }
            }
        }

        public void setBorderSize(int top, int left, int bottom, int right) {
            topBorder = top;
            bottomBorder = bottom;
            leftBorder = left;
            rightBorder = right;
        }

        /// <summary>
        /// Read at each use, so it changes item positions and blank cells from the next rebuild
        /// onwards.
        /// </summary>
        public void setCellLength(int length)
        {
            minCellLength = length;
        }

        /// <summary>
        /// Wipes the whole surface and the window state; rewriteRows makes the next draw() rebuild
        /// from item 0.
        /// </summary>
        public virtual void clear() {
            scrollOffset = 0;

            RectParam rp;
            rp.x = 0;
            rp.y = 0;
            rp.w = totX;
            rp.h = totY;
            rp.color = backColor;
            graphic.refillRect(id, rp);

            drw_head = 0;
            drw_tail = 0;
            drwTotLength = 0;

            drawnItemList.Clear();
            rewriteRows = true;

            stopScrollAnimation = false;

            
        }

        public virtual int scrollToItem(int itemIndex) {
            return scrollToItem(itemIndex, true);
        }


        /// <summary>
        /// Rounded rather than floored: a 400-pixel page with 21-pixel cells gives 19.05, so 19.
        /// </summary>
        protected int getNumVisibleItem() {
            // number of visible items at once
            // used when scrolling to end to avoid scrolling beyond limits
            float f = (float)getCurLen() / (float)minCellLength;
            int num_row = (int)Math.Round(f);
            return num_row;
        }

        // jump to a list item, vertically or horizontally
        // will add elements until exceed the requested scroll Length
        // also creates a back bloack of a page height, so it is possible to scroll in
        // either directions

        protected virtual int scrollToItem(int itemIndex, bool prepareScrollUp) {
            
            // Without scrollLastItemToTop, the index is clamped so the last page is full: 50 items
            // with 19 visible cap it at 31, and fewer items than a page force 0.
            if (!scrollLastItemToTop)
            {
                int numElemVisib = getNumVisibleItem();
                if (itemsCount < numElemVisib)
                    itemIndex = 0;
                else if (itemIndex > (itemsCount - numElemVisib))
                    itemIndex = (itemsCount - numElemVisib);
            }

            if (itemIndex >= 0 && itemIndex < itemsCount) {

                
                doAnimation_Stop();

                drw_head = 0;
                drw_tail = 0;
                drwTotLength = 0;

                drawnItemList.Clear();
                rewriteRows = false;

                // The logical start is the index times minCellLength, not the sum of the real
                // lengths.
                drw_tail = itemIndex * minCellLength;

                // logic for playlistview
                if (prepareScrollUp && getListCellLength != null)
                    drw_tail += pageLength;

                // Head and tail coincide before the first item is added. The extra page added
                // above, only when a length delegate is set, gives the backward fill room, since
                // backward starts are clamped at 0.
                drw_head = drw_tail;
                setScrollOffset(drw_tail);               

                base.draw();

                // The requested item goes in first so prepareScroll has an anchor to extend from.
                int len = addDrawnItemToList(itemIndex, drw_tail, DrawMode.FRW, true);
                drw_tail += len;               

                // prepare frw items
                lastScrollOffset = -1;
                // Starting one page back and stepping one page forward brings the offset back to
                // the item while forcing a forward fill; lastScrollOffset -1 defeats the
                // unchanged-offset check.
                scrollOffset = drw_head - pageLength;
                prepareScroll(pageLength,true);

                // The same trick in the other direction builds the backward buffer.
                if (prepareScrollUp) {
                    lastScrollOffset = -1;
                    scrollOffset = drw_head + pageLength;
                    prepareScroll(-pageLength,true);
                }

                return scrollOffset;
            }

            // An out-of-range index, which includes every index of an empty list, only repaints
            // the base and leaves the window as it was.
            base.draw();

            return scrollOffset;
        }


        /// <summary>
        /// First painted item whose start is at or past the offset, so an item cut off at the
        /// leading edge is skipped; -1 when there is none.
        /// </summary>
        public int getFirstVisibleIndex()
        {
            foreach (DRAWN_ITEM itm in drawnItemList)
            {
                if (itm.scrollPos >= scrollOffset)
                    return itm.itemNum;
            }
            return -1;
        }

        /// <summary>
        /// Last item that lies wholly inside the page, scanning until one runs past the trailing
        /// edge; -1 if even the first one does.
        /// </summary>
        public int getLastVisibleIndex() {
            DRAWN_ITEM lastOne = null;
            foreach (DRAWN_ITEM itm in drawnItemList)
            {
                if (( itm.scrollPos + itm.length) > (scrollOffset + getCurLen() ))
                    break;
                lastOne = itm;
            }

            if (lastOne != null)
                return lastOne.itemNum;

            return -1;
        }

        /// <summary>
        /// Redraws every painted item; force also fetches content again for in-range indices.
        /// </summary>
        public virtual void refresh(bool force)
        {            
            // update showed rows
            foreach (DRAWN_ITEM itm in drawnItemList)
            {
                if (itm != null)
                {
                    if (force)  {
                        if (itm.itemNum >= 0 && itm.itemNum < itemsCount)
                            itm.contentData = getListItem(itm.itemNum);
                    }
                    drawItem(itm);
                }
            }
        }

        /// <summary>
        /// Fetches and redraws only the painted entries with that index; items outside the window
        /// are untouched.
        /// </summary>
        public void refreshItem(int num) {
           
            // update showed rows
            foreach (DRAWN_ITEM itm in drawnItemList)
            {
                if (itm != null) {
                    if (num != itm.itemNum)
                        continue;

                    if (itm.itemNum >= 0 && itm.itemNum < itemsCount)
                        itm.contentData = getListItem(itm.itemNum);

                    drawItem(itm);
                }
            }
        }
    }
}
