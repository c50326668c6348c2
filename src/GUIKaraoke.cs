/*
 * Shows lyrics as a vertical list in which each row is measured and, when too wide, split at a
 * space into a two-cell item; highlightText highlights the sung text from a row number and letter
 * count. highlightText also sets requests from the highlighted row's screen position:
 * autoScrollText acts on scroll requests, and autoFadeText starts fadeText on a new thread for
 * half-screen swaps. In fade mode the list does not scroll: scrollToItem lays rows out from the
 * top, and fadeText fades one half out, refills it with the following rows and fades it in,
 * alternating halves through page. drawnItemList is shared by these paths under listLock.
 */
using System; using System.Collections.Generic; using System.Text; using System.Threading; using Rennoro; namespace GUI { class GUIKaraoke : GUIScrollList { 
#region Costructors
    /// <summary>
    /// reset clears the highlight state first. karaokeCell is the base's listCell cast to its real
    /// type, so styling it changes how the base draws cells.
    /// </summary>
    public GUIKaraoke(GUIController gCtrl) : base(gCtrl, new GUIListCellKaraoke(gCtrl), GUIScrollList.ScrollType.Vertical) 
    { 
        reset(); 
        karaokeCell = (GUIListCellKaraoke)listCell;
        scrollLastItemToTop = true;
    }

     /// <summary>
     /// No rows are buffered behind the view, and one page plus the largest cell are buffered
     /// ahead. pageLength and maxCellLength come from the base init, so they are read after it.
     /// </summary>
     public override void init(uint color, int x, int y, int z, int w, int h, byte display)
    {
        base.init( color, x, y, z, w, h, display);
        bkwBuffSize = 0;
        frwBuffSize = pageLength + maxCellLength;
    }
      
#endregion

    public override void draw()
    {
        // When rewriteRows is set, the view is rebuilt from the first item and the normal draw is
        // skipped for this call.
        if (rewriteRows)
        {
            scrollToItem(0);
            rewriteRows = false;
            return;
        }
        base.draw();
    }
    #region Variables
    //Descrizione opzioni appropriate di testo paralitico
    // - numRighe/Row Top -> numero di righe prima delle quali scattare lo scrolling verticale
    // - numRighe/Row Bottom -> numero di righe dal fondo oltre le quali scattare lo scrolling verticale
    // - lastRow -> indica l'ultima linea visualizzata
    private int lastRow;
    /// <summary>
    /// lastRow and lastLength hold the row and letter count of the last highlightText call, or -1
    /// after reset. drawCell draws every row numbered up to lastRow fully highlighted, and
    /// scrollToTarget returns to lastRow.
    /// </summary>
    private int lastLength;
    
    /// <summary>
    /// When false, fadeOut sets the background overlay before dimming, and fadeIn removes overlays
    /// after brightening.
    /// </summary>
    public bool isOverlay = true;
    
    /// <summary>
    /// numRowsFromTop is the number of rows kept above the target row after a jump scroll.
    /// numRowsFromBottom sets how near the bottom a finished row may get before a one-row scroll is
    /// requested. addTopRows adds one more row of headroom for split rows.
    /// </summary>
    private int numRowsFromTop;
    private int addTopRows;
    private int numRowsFromBottom;
    /// <summary>
    /// Duration of a jump scroll in milliseconds; a one-row step takes 70% of it.
    /// </summary>
    private int scrollTime = 1000;
    /// <summary>
    /// scrollEn requests a jump scroll and scrollOne a one-row step; highlightText sets them when a
    /// row is finished, and autoScrollText clears each once acted on. lastHalf records that the
    /// second line of a split row is being highlighted.
    /// </summary>
    private bool scrollEn;
    private bool scrollOne;
    private bool lastHalf;
    /// <summary>
    /// fadeEn asks autoFadeText for a half swap. fading is true while fadeText runs and blocks new
    /// requests. page is 0 when the upper half is replaced next and 1 when the lower half is.
    /// </summary>
    private bool fadeEn;
    private bool fading;
    private byte page;


    /// <summary>
    /// fadeMode selects half-screen swaps instead of scrolling. mezzariga is true when the last row
    /// laid out was cut at its split point, so its second line must open the next fill.
    /// </summary>
    private bool fadeMode;
    private bool mezzariga;


    //Fine paralitico           

    private int targetPosY;
    private GUIListCellKaraoke karaokeCell;
    /// <summary>
    /// Guards drawnItemList between highlightText, refresh, scrollToItem and the fade thread.
    /// </summary>
    private readonly object listLock = new object();
#endregion

    #region Set & Get methods

    public void setNumRowsFromTop(int n)
    {
        numRowsFromTop = n;
    }

    public void setNumRowsFromBottom(int n)
    {
        numRowsFromBottom = n;
    }

    /// <summary>
    /// Changes which rows drawCell paints as already sung on the next redraw.
    /// </summary>
    public void setLastRow(int r)
    {
        lastRow = r;
    }
    /// <summary>
    /// Clears the list without reset, so lastRow and targetPosY keep their values.
    /// </summary>
    public void onlyClear()
    {
        base.clear();
    }
    #endregion

    /// <summary>
    /// A value of -1 in lastRow and lastLength means no highlight has been made yet, so the first
    /// highlightText call is never skipped as a repeat.
    /// </summary>
    public void reset()
    {
        targetPosY = 0;
        lastLength = -1;
        lastRow = -1;
    }
    public void fadeOut()
    {
        DebugPrint.WriteLine("START fade out");
        if (!isOverlay)
        {
            // The overlay is set before the first step so it is in place while the text dims.
            setOverlays(Program.backgroundLCD);
        }

        // Alpha goes 255, 215, 175 and so on down to 15 while the list stays visible, each step
        // about 100 ms apart, then drops to 0. The call blocks its thread for up to about 700 ms.
        for (int i = 255; i > 10 && visible ; i -= 40)
        {
            setAlpha((byte)(((i>255) ? 255: i)));
            draw();
            System.Threading.Thread.Sleep(100);
        }
        
        setAlpha(0);
       
        draw();
        DebugPrint.WriteLine("FINISH fade out");
    }

    public void fadeIn()
    {
        DebugPrint.WriteLine("START fade in");
        
        int i = 0;
        // Alpha goes 0, 40 and so on up to 240 while the list stays visible, then is set to 255 so
        // the final value is exact whatever the step count.
        for (; i < 255 && visible; i += 40)
        {
            setAlpha((byte)i);
            draw();
            System.Threading.Thread.Sleep(100);
        }
        i = 255;
        setAlpha((byte)i);
        draw();

        // Overlays are removed only after full opacity, the reverse of fadeOut's order.
        if (!isOverlay)
        {
            setOverlays(null);
        }
        
        DebugPrint.WriteLine("FINISH fade in");
    }
    /// <summary>
    /// Unlike onlyClear, this also forgets the last highlighted row and the scroll target.
    /// </summary>
    public override void clear()
    {
        reset();
        base.clear();
    }

#region Attributi estetici
        public void setTextFontHighlight(GL_Font fontHl)
        {
            karaokeCell.fontHighlight = fontHl;
        }
        public void setTextColorHighlight(uint txtCol)
        {
            karaokeCell.textColorHighlight = txtCol;
        }
        public void setBackColorHighlight(uint bkCol)
        {
            karaokeCell.backColorHighlight = bkCol;
        }

        /// <summary>
        /// This also sets the highlight font, so a different highlight font must be set with
        /// setTextFontHighlight after this call.
        /// </summary>
        public void setTextFont(GL_Font f)
        {
            karaokeCell.font = f;
            karaokeCell.fontHighlight = f;
        }
        public void setTextColor(uint txtCol)
        {
            karaokeCell.textColor = txtCol;
        }
        public void setHorizAlign( int hAlign)
        {
            karaokeCell.textAlignH = hAlign;
        }
        /// <summary>
        /// The list and the cell share one background colour.
        /// </summary>
        public override void setBackColor(uint bkCol)
        {
            this.backColor = bkCol;
            karaokeCell.backColor = bkCol;
        }
#endregion 
        /// <summary>
        /// Only alignment value 6 centres the text; any other value gives 0. Example: an area 400
        /// wide and text 300 wide give 50. Text wider than the area gives a negative offset.
        /// </summary>
        private int getTextOffsetX(int width, string txt, int align, GL_Font font)
        {
            int res = 0;
            if (align == 6)
            {
                int txtT = graphic.measureString(txt, font);
                res = (width - txtT) / 2;
            }
            return res;
        }

        /// <summary>
        /// Per-item layout. textCutPoint is the index in the untrimmed text where it splits into
        /// two lines, or 0 for one line. xPosText0 and xPosText1 are the x offsets of the first and
        /// second line.
        /// </summary>
        protected class DRAW_INFO_KARAOKE
        {
            public int textCutPoint;
            public int xPosText0;
            public int xPosText1;
        }

        protected override DRAWN_ITEM createNewDrawnItem(int itemNum, int y)
        {
            DRAWN_ITEM drawnItem = base.createNewDrawnItem(itemNum, y);
            DRAW_INFO_KARAOKE drawInfo = new DRAW_INFO_KARAOKE();
            drawInfo.textCutPoint = 0;
            drawInfo.xPosText0 = 0;
            drawInfo.xPosText1 = 0;
            string text = (string)drawnItem.contentData;
            // The split is measured against the current curW and font; refresh(true) rebuilds
            // items so a change to either takes effect.
            int textSplitPoint = calculateTextSplitPoint(text, curW);            
            if (textSplitPoint > 0)
            {
                // Both halves are trimmed before measuring, so the space at the cut does not shift
                // the centring. The item becomes two cells tall.
                string text1 = text.Substring(0, textSplitPoint).Trim();
                string text2 = text.Substring(textSplitPoint).Trim();
                drawInfo.textCutPoint = textSplitPoint;
                drawInfo.xPosText0 = getTextOffsetX(curW, text1, karaokeCell.textAlignH, karaokeCell.font);
                drawInfo.xPosText1 = getTextOffsetX(curW, text2, karaokeCell.textAlignH, karaokeCell.font);                
                drawnItem.length = minCellLength * 2;
               
            }
            else
            {
                drawInfo.textCutPoint = 0;
                drawInfo.xPosText0 = getTextOffsetX(curW, text, karaokeCell.textAlignH, karaokeCell.font);
                drawInfo.xPosText1 = 0;
                drawnItem.length = minCellLength;
            }

            

            drawnItem.optDrawnInfo = drawInfo;
            

            return drawnItem;
        }

        /// <summary>
        /// Returns 0 when the text is narrower than maxWidth. Otherwise it takes the index just
        /// past the nearest space at or after the middle when the first part then fits. If not, it
        /// takes the nearest space at or before the middle when the rest fits, and failing both,
        /// the middle itself. Example: "hello big world" (15 chars, mid 7) splits at 10, giving
        /// "hello big" and "world".
        /// </summary>
        private int calculateTextSplitPoint(string text, int maxWidth)
        {
            char sep = ' ';
            int res = 0;
            int mid = text.Length / 2;

            int width = graphic.measureString(text, karaokeCell.font);

            if (width >= maxWidth)
            {
                int pos = mid;
                for (; pos < text.Length; pos++)
                {
                    // With no space after the middle, the last character sets res to text.Length,
                    // so the whole text becomes the first part.
                    if (text[pos] == sep || pos == text.Length - 1)
                    {
                        res = pos + 1;
                        break;
                    }
                }

                string t = text.Substring(0, res).Trim();

                width = graphic.measureString(t, karaokeCell.font);
                if (width > maxWidth)
                {
                    for (int j = mid; j >= 0; j--)
                    {
                        // At j = 0 the result is 1, which leaves only the first character in the
                        // first part.
                        if (text[j] == sep || j == 0)
                        {
                            res = j + 1;
                            break;
                        }
                    }

                    t = text.Substring(res).Trim();

                    width = graphic.measureString(t, karaokeCell.font);
                    if (width > maxWidth)
                    {
                        res = mid;
                    }

                }


            }

            return res;
        }

        /// <summary>
        /// The text is drawn first. Rows up to lastRow then get a full highlight, so rows already
        /// sung stay highlighted after a scroll or refresh.
        /// </summary>
        protected override void drawCell(DRAWN_ITEM itmToDraw, int pos, int w, int h)
        {
            string text = (string)itmToDraw.contentData;
            DRAW_INFO_KARAOKE drawInfo = (DRAW_INFO_KARAOKE)itmToDraw.optDrawnInfo;
            karaokeCell.drawItem(text, pos, curW, itmToDraw.length, id, itmToDraw.itemNum, drawInfo.textCutPoint, drawInfo.xPosText0, drawInfo.xPosText1);
            if (itmToDraw.itemNum <= lastRow)
            {
                karaokeCell.highlight(text, pos, curW, itmToDraw.length, id, drawInfo.textCutPoint, drawInfo.xPosText0, drawInfo.xPosText1, text.Length);
            }
        }

        
     
        
        /// <summary>
        /// Highlights the first length letters of row and sets the scroll and fade requests. length
        /// counts letters without spaces, and the spaces are added back below. A call that repeats
        /// the previous row and length returns at once. autoScrollText or autoFadeText must be
        /// called afterwards to act on the requests.
        /// </summary>
        public void highlightText(int row, int length, bool pause, bool lastOfRow, bool rowByRow)
        
        {
            if (lastRow == row && lastLength == length)
            {
                return;
                
            }

            // A new row starts on its first line.
            if (lastRow != row)
            {
                lastHalf = false;
            }
            

            int charwithSpace = 0;
            


            

            // posRow is the screen position of the bottom of the first cell of the row targeted so
            // far; rowByRow adds one more cell. halfHeight is the upper half rounded up to whole
            // cells: a height of 300 and cells of 40 give 7 rows, 4 of them above, so 160.
            int posRow = targetPosY - scrollOffset + minCellLength;
            int halfHeight = (getCurH() / minCellLength / 2 + getCurH() / minCellLength %2) * minCellLength;

            if (rowByRow)
            {
                posRow += minCellLength;
            }

            lock (listLock)
            {
            // Rows at or beyond itemsCount are not drawn but are still stored in lastRow and
            // lastLength.
            if (row < itemsCount)
            {
                for (int i = 0; i < drawnItemList.Count; i++)
                {
                    DRAWN_ITEM dItem = drawnItemList[i];
                    // In fade mode one row can appear as two drawn items, the two lines of a cut
                    // row, and the loop may handle both.
                    if (dItem.itemNum == row)
                    {

                        string rTxt = (string)dItem.contentData;
                        charwithSpace = 0;

                        // For a finished row, scrollEn is set when pause is true and the row is in
                        // the lower half. scrollOne is set when the row is within
                        // numRowsFromBottom + 1 cells of the bottom. fadeEn is set on page 0 for a
                        // row starting at or below halfHeight, and on page 1 for one above it,
                        // never while fading.
                        if (length >= rTxt.Length)
                        {
                            charwithSpace = rTxt.Length;

                            scrollEn = pause && (posRow < getCurH() / 2) == false;

                            scrollOne = posRow >= getCurH() - (numRowsFromBottom * minCellLength) - minCellLength ;
                            if (page == 0)
                            {
                                fadeEn = ((dItem.scrollPos >= halfHeight) && (fading == false));
                            }
                            else
                            {
                                fadeEn = ((dItem.scrollPos < halfHeight) && (fading == false));
                            }
                        }
                        else
                        {
                            // Each space met adds one to the count and extends the scan, turning a
                            // letter count into a string length. Example: "la la la" with length 4
                            // scans to index 6 and highlights "la la " (6 characters).
                            charwithSpace = length;
                            for (int idx = 0; idx <= charwithSpace && idx < rTxt.Length; idx++)
                            {
                                char chr = rTxt[idx];
                                if (chr == ' ')
                                {
                                    charwithSpace++;
                                }
                            }
                            if (charwithSpace >= rTxt.Length)
                            {
                                charwithSpace = rTxt.Length;
                                scrollEn = pause && (posRow < getCurH() / 2) == false;

                                scrollOne = posRow >= getCurH() - (numRowsFromBottom * minCellLength) - minCellLength;
                                if (page == 0)
                                {
                                    fadeEn = ((dItem.scrollPos >= halfHeight) && (fading == false));
                                }
                                else
                                {
                                    fadeEn = ((dItem.scrollPos < halfHeight) && (fading == false));
                                }

                            }
                            else
                            {
                                // The row is not finished, so no scroll or fade is requested.
                                scrollEn = false;
                                scrollOne = false;
                                fadeEn = false;
                            }
                        }

                        // Positions wrap modulo totY. An item that crosses a multiple of totY is
                        // also highlighted one totY higher so its wrapped part is painted. This
                        // second pass is skipped in fade mode.
                        int posCellY = dItem.scrollPos % totY;
                        DRAW_INFO_KARAOKE dInfo = (DRAW_INFO_KARAOKE)dItem.optDrawnInfo;
                        karaokeCell.highlight(rTxt, posCellY, curW, dItem.length, id, dInfo.textCutPoint, dInfo.xPosText0, dInfo.xPosText1, charwithSpace);
                       
                        //resize per il "cortometraggio"
                        bool t = (dItem.scrollPos / totY) == ((dItem.scrollPos + dItem.length) / totY);
                        if (!t && !fadeMode)
                        {
                            posCellY -= totY;
                            karaokeCell.highlight(rTxt, posCellY, curW, dItem.length, id, dInfo.textCutPoint, dInfo.xPosText0, dInfo.xPosText1, charwithSpace);
                        }
                        //fine resize
                        targetPosY = dItem.scrollPos;
                        // Once the highlight passes the cut point, the target moves half the item
                        // height down, to the second line. The first time that happens for this
                        // row, the scroll and fade requests are recomputed. In row-by-row mode
                        // outside fade mode, a row at or past the last visible index then scrolls
                        // at once with one extra top row.
                        if (dInfo.textCutPoint > 0)
                        {
                           
                            if (charwithSpace > dInfo.textCutPoint)
                            {
                                targetPosY += dItem.length / 2;
                                if (!lastHalf )
                                {
                                    scrollOne = posRow >= getCurH() - (numRowsFromBottom * minCellLength) - minCellLength;
                                    if (page == 0)
                                    {
                                        fadeEn = ( (dItem.scrollPos + minCellLength > halfHeight) && (fading == false));
                                    }
                                    else
                                    {
                                        fadeEn = ((dItem.scrollPos < halfHeight) && (fading == false));
                                    }
                                    lastHalf = true;
                                    
                                    if (rowByRow && (row >= getLastVisibleIndex()) && !fadeMode)
                                    {
                                        addTopRows = 1;
                                        autoScrollText(1);

                                    }
                               }
                                   
                               
                            }
                            else
                            {
                                lastHalf = false;
                            }
                          
                            // Split rows keep one extra row above them on a jump scroll;
                            // single-line rows keep none.
                            addTopRows = 1;

                        }
                        else
                        {
                            lastHalf = false;
                            addTopRows = 0;
                        }

                        

                        //resize per il "cortometraggio"
                        if (fadeMode)
                        {
                            // In fade mode, a finished part whose next drawn item has the same row
                            // number continues there, with length cut by this part's letters.
                            // Example: the part "la la" (4 letters) and length 6 give 6 + 1 - 5 =
                            // 2 for the next part.
                            if (charwithSpace < rTxt.Length)
                            {
                                break;
                            }
                            else if (i < drawnItemList.Count - 1 && drawnItemList[i + 1].itemNum == row)
                            {
                                charwithSpace = length;
                                for (int idx = 0; idx < rTxt.Length; idx++)
                                {
                                    char chr = rTxt[idx];
                                    if (chr == ' ')
                                    {
                                        charwithSpace++;
                                    }
                                }
                                length = charwithSpace - rTxt.Length;

                                continue;

                            }
                            
                            
                        }
                        break;
                        //fine resize
                    }

                }
            }

            }

            // lastLength keeps the length as it stands after any fade-mode continuation.
            lastRow = row;
            lastLength = length;
        }

        

        /// <summary>
        /// Redraws every drawn item under listLock. With force, each item in range is rebuilt by
        /// createNewDrawnItem so its split and offsets are measured again. In fade mode its
        /// position is first reset to slot i modulo the items that fit: a height of 300 and a
        /// length of 40 put item 8 at 40.
        /// </summary>
        public override void refresh(bool force)
        {
            lock (listLock)
            {
            for (int i = 0; i < drawnItemList.Count; i++)
            {
                DRAWN_ITEM itm = drawnItemList[i];
                if (itm != null)
                {

                    if (force)
                    {


                        if (fadeMode)
                        {
                            if (itm.itemNum >= 0 && itm.itemNum < itemsCount)
                            {
                                itm.scrollPos = itm.length * (i % (getCurH() / itm.length));
                                drawnItemList[i] = createNewDrawnItem(itm.itemNum, itm.scrollPos);
                            }

                        }
                        else
                        {

                            if (itm.itemNum >= 0 && itm.itemNum < itemsCount)
                            {
                                drawnItemList[i] = createNewDrawnItem(itm.itemNum, itm.scrollPos);
                            }
                        }


                    }
                    drawItem(drawnItemList[i]);
                }
            }
            }
        }

       
        /// <summary>
        /// In fade mode the view is laid out without scrolling from itemIndex on page 0. The
        /// rounded-up upper half is filled first, then the rest, and the method returns 0. With
        /// itemIndex -1 or no items, fade mode only resets the state. Otherwise the base scrolls to
        /// the item, and its returned position becomes targetPosY.
        /// </summary>
        public override int scrollToItem(int itemIndex) // simulo scorrimento fermo
        {
            mezzariga = false;
            int startY = 0;
            int totRow = getCurH() / minCellLength;
            int itemId = itemIndex;
            int index = 0;

            if (fadeMode)
            {
                
                rewriteRows = false;
                targetPosY = 0;
                scrollOffset = 0;
                page = 0;

                lock (listLock)
                {
                if (itemsCount > 0 && itemIndex != -1)
                {
                    doAnimation_Stop();
                    setScrollOffset(0);

                    drawBase();
                    drawnItemList.Clear();

                    DRAWN_ITEM dItem;
                    DRAW_INFO_KARAOKE dInfo;

                    // A split row that would cross into the lower half keeps only its first line
                    // here. mezzariga makes the next loop start with that row's second line.
                    for (int i = 0; i + itemId < itemsCount && startY < (totRow / 2 + totRow % 2) * minCellLength; i++)
                    {
                        dItem = createNewDrawnItem(itemId + i, startY);
                        mezzariga = false;
                        if (startY + dItem.length > (totRow / 2 + totRow % 2) * minCellLength)
                        {
                            dItem.contentData = ((string)dItem.contentData).Substring(0, ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo).textCutPoint);
                            dItem.length = minCellLength;

                            dInfo = ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo);
                            dInfo.xPosText1 = 0;
                            dInfo.textCutPoint = 0;
                            dItem.optDrawnInfo = dInfo;
                            mezzariga = true;
                        }
                        startY += dItem.length;
                        drawnItemList.Add(dItem);
                        drawItem(dItem);
                        index = i;
                       
                    }
                    // index holds the last row placed. It moves on to the following row unless
                    // that row still has a second line to place.
                    if (!mezzariga)
                    {
                        index++;
                    }
                    for (int i = index; i + itemId < itemsCount && startY < totRow * minCellLength; i++)
                    {
                        dItem = createNewDrawnItem(itemId + i , startY);
                        if (mezzariga)
                        {
                            dItem.contentData = ((string)dItem.contentData).Substring(((DRAW_INFO_KARAOKE)dItem.optDrawnInfo).textCutPoint);
                            dItem.length = minCellLength;

                            dInfo = ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo);
                            dInfo.xPosText0 = dInfo.xPosText1;
                            dInfo.xPosText1 = 0;
                            dInfo.textCutPoint = 0;
                            dItem.optDrawnInfo = dInfo;
                            mezzariga = false;
                        }
                        startY += dItem.length;
                        // A split row that overflows the bottom keeps its first line. mezzariga
                        // stays set so fadeText opens the next fill with the second line.
                        if (startY > totRow * minCellLength )
                        {
                            dItem.contentData = ((string)dItem.contentData).Substring(0, ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo).textCutPoint);
                            dItem.length = minCellLength;

                            dInfo = ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo);
                            dInfo.xPosText1 = 0;
                            dInfo.textCutPoint = 0;
                            dItem.optDrawnInfo = dInfo;
                            mezzariga = true;
                        }

                        drawnItemList.Add(dItem);
                        drawItem(dItem);
                       
                    }
                    

                }
                }
                return 0;
            }
            else
            {
                targetPosY = base.scrollToItem(itemIndex, false);
                return targetPosY;
            }

            
        }
        
        /// <summary>
        /// Uses lastRow, which is -1 after reset.
        /// </summary>
        public void scrollToTarget()
        {

            scrollToItem(lastRow);
        }

        public void setKarScrollTime(int millisec)
        {
            scrollTime = millisec;
        }
        
        /// <summary>
        /// Acts on the request set by highlightText. A jump scroll first caps addTopRows by the
        /// argument, then brings the target row to numRowsFromTop + addTopRows rows from the top
        /// over scrollTime. Example: cells of 40, numRowsFromTop 2, addTopRows 0 and posRow 200
        /// scroll by 120. Otherwise a one-row step takes 70% of scrollTime. Nothing happens while
        /// the row is within the top numRowsFromTop rows.
        /// </summary>
        public void autoScrollText(int addTopRows2)
        {
            int posRow = targetPosY - scrollOffset + minCellLength;
            if (posRow > numRowsFromTop * minCellLength && scrollEn)
            {
                addTopRows = Math.Min(addTopRows, addTopRows2);
                scrollWithDuration(posRow - ((numRowsFromTop+addTopRows) * minCellLength), scrollTime);
                           
                scrollEn = false;
            }
            else if (posRow > (numRowsFromTop * minCellLength) && scrollOne)
            {
                scrollWithDuration((int)minCellLength, (int)(scrollTime * 0.7));
                scrollOne = false;
            }
        }

        public void autoFadeText(int row)
        {
            int posRow = targetPosY - scrollOffset + minCellLength;
            // fading is set before the thread starts, so calls made while a fade runs start no
            // second one. This call returns at once.
            if (fadeEn && (fading == false) )
            {
                fading = true;
                Thread fadeThread = new Thread(new ThreadStart(fadeText));
                fadeThread.Start();
                fadeEn = false;
            }
        }

        /// <summary>
        /// Runs on its own thread. It fades one half of the TV output view out and waits, then
        /// replaces that half's items with the rows after the last drawn item. It then fades the
        /// half back in and flips page. Past the last item, blank rows fill the half. fading is
        /// cleared at the end, allowing the next request.
        /// </summary>
        protected void fadeText()
        {
            fadeEn = false;
            int charwithSpace = 0;
            int totRow = getCurH() / minCellLength;

            if (drawnItemList.Count == 0)
            {
                fading = false;
                return;

            }


            if (itemsCount > 0)
            {
                if (page == 0)
                {
                    Program.tvOutView.fadeKaraokeOutHalf(true);
                    Program.tvOutView.waitFade();
                    lock (listLock)
                    {

                    int spaceHeight = 0;
                    DRAWN_ITEM dItem = drawnItemList[drawnItemList.Count - 1];
                    // When the last row was cut, the fill starts again with that same row to place
                    // its second line.
                    int nextItem = dItem.itemNum + 1;
                    
                    if(mezzariga)
                    {
                        nextItem--;
                    }
                    
                    int lastvisible = 0;
                    // Items are removed from the front until that half's rows are gone, and a
                    // two-cell item counts for both of its rows. With 7 rows, page 0 removes 4
                    // rows and page 1 removes 3.
                    for ( ; lastvisible < totRow / 2 + totRow % 2 && drawnItemList.Count > 0; lastvisible++)
                    {
                        lastvisible += (drawnItemList[0].length/minCellLength) - 1;
                        
                        drawnItemList.RemoveAt(0);
                    }
                   

                    charwithSpace = 0;
                    int startCell = spaceHeight + charwithSpace;

                    DRAW_INFO_KARAOKE dInfo;
                    int index1 = 0;
                    while (startCell < (totRow / 2 + totRow % 2) * minCellLength)
                    {
                        
                        
                        // Beyond the last item, blank one-cell rows built from the last item fill
                        // the rest of the half.
                        if (nextItem + index1 >= itemsCount)
                        {
                            dItem = createNewDrawnItem(itemsCount-1, startCell);
                            dItem.contentData = "";
                            dItem.length = minCellLength;

                            dInfo = ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo);
                            dInfo.xPosText1 = 0;
                            dInfo.textCutPoint = 0;
                            dItem.optDrawnInfo = dInfo;
                            startCell += dItem.length;
                            drawnItemList.Add(dItem);
                            drawItem(dItem);
                        }
                        else
                        {

                            dItem = createNewDrawnItem(nextItem + index1, startCell);

                            // Places the second line of the row cut in the previous fill.
                            if (mezzariga )
                            {
                                dItem.contentData = ((string)dItem.contentData).Substring(((DRAW_INFO_KARAOKE)dItem.optDrawnInfo).textCutPoint);
                                dItem.length = minCellLength;

                                dInfo = ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo);
                                dInfo.xPosText0 = dInfo.xPosText1;
                                dInfo.xPosText1 = 0;
                                dInfo.textCutPoint = 0;
                                dItem.optDrawnInfo = dInfo;
                                mezzariga = false;
                            }

                            startCell += dItem.length;
                            // A split row that would cross the half boundary keeps its first line,
                            // leaving mezzariga set for the other half's fill.
                            if (startCell > (totRow / 2 + totRow % 2) * minCellLength)
                            {
                                dItem.contentData = ((string)dItem.contentData).Substring(0, ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo).textCutPoint);
                                dItem.length = minCellLength;

                                dInfo = ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo);
                                dInfo.xPosText1 = 0;
                                dInfo.textCutPoint = 0;
                                dItem.optDrawnInfo = dInfo;
                                mezzariga = true;
                            }

                            drawnItemList.Add(dItem);
                            drawItem(dItem);
                        }
                         index1++;



                    }

                    

                    
                    }
                    Program.tvOutView.fadeKaraokeInHalf(true);

                    page = 1;
                }
                else
                {
                    
                    
                    
                    Program.tvOutView.fadeKaraokeOutHalf(false);
                    Program.tvOutView.waitFade();
                    lock (listLock)
                    {

                    int spaceHeight = 0;
                    DRAWN_ITEM dItem = drawnItemList[drawnItemList.Count - 1];
                    int nextItem = dItem.itemNum + 1;
                    
                    if(mezzariga)
                    {
                        nextItem--;
                    }

                    int lastvisible = 0;
                    for( ; lastvisible < (totRow / 2 ) && drawnItemList.Count > 0; lastvisible++)
                    {
                        lastvisible += (drawnItemList[0].length/minCellLength) - 1;
                        

                        drawnItemList.RemoveAt(0);
                    }
                    

                    charwithSpace = 0;
                    // The lower half starts just below the rounded-up upper half.
                    int startCell = spaceHeight + charwithSpace + (minCellLength * (totRow / 2 + totRow % 2));


                    DRAW_INFO_KARAOKE dInfo;
                    int index1 = 0;
                    while (startCell < totRow * minCellLength)
                    {
                        
                        if (nextItem + index1 >= itemsCount)
                        {
                            dItem = createNewDrawnItem(itemsCount-1, startCell);
                            dItem.contentData = "";
                            dItem.length = minCellLength;

                            dInfo = ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo);
                            dInfo.xPosText1 = 0;
                            dInfo.textCutPoint = 0;
                            dItem.optDrawnInfo = dInfo;
                            startCell += dItem.length;
                            drawnItemList.Add(dItem);
                            drawItem(dItem);
                        }
                        else
                        {
                            dItem = createNewDrawnItem(nextItem + index1, startCell);

                            if (mezzariga )
                            {
                                dItem.contentData = ((string)dItem.contentData).Substring(((DRAW_INFO_KARAOKE)dItem.optDrawnInfo).textCutPoint);
                                dItem.length = minCellLength;

                                dInfo = ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo);
                                dInfo.xPosText0 = dInfo.xPosText1;
                                dInfo.xPosText1 = 0;
                                dInfo.textCutPoint = 0;
                                dItem.optDrawnInfo = dInfo;
                                mezzariga = false;
                            }

                            startCell += dItem.length;
                            if (startCell > totRow * minCellLength)
                            {
                                dItem.contentData = ((string)dItem.contentData).Substring(0, ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo).textCutPoint);
                                dItem.length = minCellLength;

                                dInfo = ((DRAW_INFO_KARAOKE)dItem.optDrawnInfo);
                                dInfo.xPosText1 = 0;
                                dInfo.textCutPoint = 0;
                                dItem.optDrawnInfo = dInfo;
                                mezzariga = true;
                            }

                            drawnItemList.Add(dItem);
                            drawItem(dItem);
                        }
                   index1++;     

                             

                    }

                    }
                    Program.tvOutView.fadeKaraokeInHalf(false);
                    page = 0;

                }
            }
            fading = false;
        }

        public int getLineHeight()
        {
            return minCellLength;
        }

        /// <summary>
        /// With redraw, the karaoke engine is suspended and given 100 ms before the mode changes,
        /// the view is rebuilt at lastRow, and the engine resumes. Without redraw, only the flag
        /// changes, and the layout stays until the next rebuild.
        /// </summary>
        public void setFadeMode(bool mode, bool redraw)
        {
            if (redraw)
            {
                Program.engine.suspendKaraoke(true);
                Thread.Sleep(100);
                fadeMode = mode;
                scrollToTarget();
                Program.engine.suspendKaraoke(false);
            }
            else
            {
                fadeMode = mode;
            }
        }
        public bool isFadeMode()
        {
            return fadeMode;
        }

    }
}
