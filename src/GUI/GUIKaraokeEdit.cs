/*
 * Shows lyric lines in a vertical scrolling cursor list and paints a karaoke-style highlight over
 * part of one line. Each item's content is a Rennoro.Lyrics.KAR_TIMES. createNewDrawnItem splits
 * text that is too wide into two lines and gives that item twice the row height. It stores the cut
 * point and the x offsets in a DRAW_INFO_KARAOKE_EDIT, which drawCell and the highlight methods
 * read back. highlightText and selectText find the drawn item for a row, repaint part of its text
 * through the shared karaoke cell, and record its scroll position in targetPosY, which
 * autoScrollText then scrolls toward.
 */
using System;



namespace GUI
{
    /// <summary>
    /// Karaoke Edit activity adapted from GUICursorList
    /// </summary>
    internal class GUIKaraokeEdit : GUICursorList
    {
        /// <summary>
        /// Row and length from the last highlightText or selectText call. reset sets both to -1, so
        /// the next highlightText always paints. drawCell draws rows at or before lastRow as
        /// pointed.
        /// </summary>
        int     lastRow;
        int     lastLength;
        /// <summary>
        /// Scroll position of the item last highlighted or selected, or the position returned by
        /// scrollToItem. autoScrollText scrolls relative to it.
        /// </summary>
        int     targetPosY;
        /// <summary>
        /// The same cell object passed to the base constructor, kept with its concrete type so the
        /// setters and highlight calls can reach its karaoke fields.
        /// </summary>
        GUIListCellKaraokeEdit     karaokeCell;

        /// <summary>
        /// Number of rows to keep above the current line when scrolling. scrollToItem and
        /// autoScrollText use it.
        /// </summary>
        int numRowsFromTop;

        public bool jumped = false;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="gCtrl"></param>
        public GUIKaraokeEdit(GUIController gCtrl): base (gCtrl, new GUIListCellKaraokeEdit(gCtrl),  GUIScrollList.ScrollType.Vertical)
        {
            reset();
            this.karaokeCell = (GUIListCellKaraokeEdit)this.listCell;

        }

        /// <summary>
        /// Sets the item's selected and pointed flags from selectedItem and pointedItem before the
        /// base class draws it. Items without extra draw info are passed through unchanged.
        /// </summary>
        override protected void drawItem(GUIScrollList.DRAWN_ITEM itmToDraw)
        {
                 if(itmToDraw.optDrawnInfo != null)
			{
                 DRAW_INFO_KARAOKE_EDIT diCursor = (DRAW_INFO_KARAOKE_EDIT)itmToDraw.optDrawnInfo;
                    diCursor.selected = (itmToDraw.itemNum == this.selectedItem);            
                    diCursor.pointed = (itmToDraw.itemNum == this.pointedItem);            
                    itmToDraw.optDrawnInfo =diCursor;
            }
            base.drawItem(itmToDraw);
               
        }

        public void reset()
        {
            targetPosY = 0; 
            lastLength = -1;
            lastRow = -1;
        }
        public override void clear ()
        {
            this.reset();
            base.clear ();
        }

        /// <summary>
        /// Clears the items but keeps lastRow, lastLength and targetPosY, unlike clear, which
        /// resets them first.
        /// </summary>
        public void onlyClear ()
        {
            base.clear ();
        }

        public void setNumRowsFromTop(int n)
        {
            this.numRowsFromTop = n;
        }

        public void setTextColorHighlight(uint txtCol)
        {
            this.karaokeCell.textColorHighlight = txtCol;
        }
        
        public void setBackColorHighlight(uint bkCol)
        {
            this.karaokeCell.backColorHighlight = bkCol;
        }
        
        public void setBackColorSelect(uint bkCol)
        {
            this.karaokeCell.selectBackColor = bkCol;
        }
        
        public void setTextColorSelect (uint bkCol)
        {
            this.karaokeCell.selectTextColor = bkCol;
        }
        
        public void setTextFont (GL_Font f)
        {
            this.karaokeCell.font = f;
        }
        
        public void setTextColor (uint txtCol)
        {
            this.karaokeCell.textColor = txtCol;
        }
        
        public void setHorizAlign (int hAlign)
        {
            this.karaokeCell.textAlignH = hAlign;
        }
        
        /// <summary>
        /// Sets both the list's own background and the cell's, so they paint in the same color.
        /// </summary>
        public override void setBackColor(uint bkCol)
        {
            this.backColor = bkCol;
            this.karaokeCell.backColor = bkCol;
        }
        
        /// <summary>
        /// Returns the left offset that centres txt in width when align is 6, and 0 for any other
        /// alignment. Example: width 400 and a 300-pixel string give 50.
        /// </summary>
        private int getTextOffsetX(int width, string txt, int align, GL_Font font)
        {
            int offsetX = 0;
            if(align == 6)
            {
                int txtW = this.graphic.measureString(txt, font);
                offsetX = (width - txtW)/2;
            }
            return offsetX;
        }

        /// <summary>
        /// Decides whether the lyric needs two lines. A cut point of 10 gives a first line of the
        /// first 10 characters and a second line of the rest, both trimmed and positioned
        /// separately, and the item takes minCellLength * 2. A cut point of 0 keeps one line of
        /// minCellLength.
        /// </summary>
        override protected GUIScrollList.DRAWN_ITEM createNewDrawnItem(int itemNum, int y)
        {
            GUIScrollList.DRAWN_ITEM di = base.createNewDrawnItem(itemNum, y);
            DRAW_INFO_KARAOKE_EDIT diKaraoke = new DRAW_INFO_KARAOKE_EDIT();
            diKaraoke.textCutPoint = 0;
            diKaraoke.xPosText0 = 0;
            diKaraoke.xPosText1 = 0;
            string text = ((Rennoro.Lyrics.KAR_TIMES)di.contentData).text;
            
           
            int indexCutPoint = this.calculateTextSplitPoint((string)text, this.curW);
            if(indexCutPoint>0)
            {
                string text0 = ((string)text.Substring(0, indexCutPoint)).Trim();
                string text1 = ((string)text.Substring(indexCutPoint)).Trim();

                diKaraoke.textCutPoint = indexCutPoint;
                diKaraoke.xPosText0 = getTextOffsetX(this.curW, text0, this.karaokeCell.textAlignH, this.karaokeCell.font);
                diKaraoke.xPosText1 = getTextOffsetX(this.curW, text1, this.karaokeCell.textAlignH, this.karaokeCell.font);
                di.length = minCellLength * 2;
            }
            else
            {
                diKaraoke.textCutPoint = 0;
                diKaraoke.xPosText0 = getTextOffsetX(this.curW, text, this.karaokeCell.textAlignH,  this.karaokeCell.font);
                diKaraoke.xPosText1 = 0;
                di.length = minCellLength;
            }

            di.optDrawnInfo = diKaraoke;
            return di;
        }
        
        /// <summary>
        /// Returns 0 when the whole text fits maxWidth, meaning no split. Otherwise it cuts after
        /// the first space at or after the middle character, and the last character also counts as
        /// a match. Example: "hello big world" (15 chars, middle index 7) finds the space at 9 and
        /// returns 10, so the first line is "hello big".
        /// </summary>
        private int calculateTextSplitPoint(string text, int maxWidth)
        {
            char c = ' ';
            int index = 0;
            int txtLength = text.Length;
            int indexMax = txtLength/2;
            int txtWidth = this.graphic.measureString(text, this.karaokeCell.font);
            if(txtWidth >= maxWidth)
            {
                int i = indexMax;
                for(; i < txtLength; i++)
				{
					if(text[i] == c || i == txtLength -1)
					{
						index = i+1;
						break;
					}
                }
                
                string text0 = ((string)text.Substring(0, index)).Trim();
                txtWidth = this.graphic.measureString(text0, this.karaokeCell.font);
                // If the first part is still too wide, it searches backwards from the middle for a
                // space, with index 0 as the fallback. For "hello big world" that space is at 5,
                // giving 6. If the text from that cut onward is still wider than maxWidth, the cut
                // becomes the middle index.
                if(txtWidth > maxWidth)
                {
                    for(i = indexMax; i >= 0; i--)
                    {
                        if(text[i] == c || i == 0)
                        {
                            index = i + 1;
                            break;
                        }
                    }
                    text0 = ((string)text.Substring(index)).Trim();
                    txtWidth = this.graphic.measureString(text0, this.karaokeCell.font);
                    if(txtWidth > maxWidth)
                    {
                        index = indexMax;
                    }
                }
                
            }
            
            return index;
        }
        
        /// <summary>
        /// The mouseDownEventEnabled flag keeps the handler from being added twice. The disable
        /// method removes the handler only when the flag says it was added.
        /// </summary>
        public void enableMouseDownEventKaraokeEdit()
        {
            if (!this.mouseDownEventEnabled)
            {
                this.mouseDownEventEnabled = true;
                this.controller.mouseDownEvent += new GUIController.IntMouseDownEventHandler(controller_mouseDownEvent);
            }
        }
        
        public void disableMouseDownEventKaraokeEdit()
        {
            if(this.mouseDownEventEnabled)
            {
                this.controller.mouseDownEvent -= new GUIController.IntMouseDownEventHandler(controller_mouseDownEvent);
            }
            this.mouseDownEventEnabled = false;
        }

        /// <summary>
        /// Rows with itemNum up to lastRow are forced to pointed. The draw info is a class
        /// instance, so the flag set here stays on the item. With lastRow at -1, no row is forced.
        /// </summary>
        override protected void drawCell(GUIScrollList.DRAWN_ITEM itmToDraw, int pos, int w, int h)
        {
            Rennoro.Lyrics.KAR_TIMES strToDraw = (Rennoro.Lyrics.KAR_TIMES)itmToDraw.contentData;
            DRAW_INFO_KARAOKE_EDIT dikaraoke = (DRAW_INFO_KARAOKE_EDIT)itmToDraw.optDrawnInfo;
            if(itmToDraw.itemNum <= this.lastRow)
            {
                dikaraoke.pointed = true;
            }
            
            this.karaokeCell.drawItem(strToDraw, pos, this.curW, itmToDraw.length, this.id, itmToDraw.itemNum, dikaraoke.textCutPoint, dikaraoke.xPosText0, dikaraoke.xPosText1, dikaraoke.pointed, dikaraoke.selected);
        }
        
        /// <summary>
        /// Paints the highlight over the start of row, but only if that row is among the drawn
        /// items. A repeated call with the same row and length returns at once. The time label is
        /// repainted only when the row changes.
        /// </summary>
        public void highlightText(int row, int length)
        {
            if(this.lastRow == row && this.lastLength == length)
                return;

            int realLenght = 0;

            if(row < this.itemsCount)
            {
                
                for(int i = 0; i < this.drawnItemList.Count; i++)
                {
                    GUIScrollList.DRAWN_ITEM itmToDraw = (GUIScrollList.DRAWN_ITEM)this.drawnItemList[i];
                    if(itmToDraw.itemNum == row)
                    {
                        string txt = ((Rennoro.Lyrics.KAR_TIMES)itmToDraw.contentData).text;
                        string time = ((Rennoro.Lyrics.KAR_TIMES)itmToDraw.contentData).time;
                        realLenght = 0;
                        if(length >= txt.Length)
                            realLenght = txt.Length;
                        else
                        {
                            // Each space among characters 0 to length inclusive adds one to the
                            // highlighted count, capped at the text length. Example: "la la la"
                            // with length 3 sees one space in "la l", so 4 characters are
                            // highlighted.
                            int npunctuation = 0;
                            for(int j = 0; j <= length; j++)
                            {
                                char c = txt[j];
                                if(c == ' ')
                                    npunctuation++;
                            }
                            realLenght = length + npunctuation;
                            if(realLenght > txt.Length)
                                realLenght = txt.Length;
                            
                        }
                        // The item's scroll position is reduced modulo totY to get the y used for
                        // drawing.
                        int yPos = ((GUIScrollList.DRAWN_ITEM)itmToDraw).scrollPos % this.totY;
                            DRAW_INFO_KARAOKE_EDIT idkaraoke = (DRAW_INFO_KARAOKE_EDIT)itmToDraw.optDrawnInfo;
                        karaokeCell.highlight(txt, yPos, this.curW, itmToDraw.length, this.id, idkaraoke.textCutPoint, idkaraoke.xPosText0, idkaraoke.xPosText1, realLenght);
                        if(this.lastRow != row)
                            this.karaokeCell.highlightTime(time, yPos, this.curW, itmToDraw.length, this.id);
                        // An item whose span crosses a multiple of totY is painted a second time,
                        // shifted up by totY. Example: with totY 600, scrollPos 580 and length 40,
                        // 580/600 is 0 and 620/600 is 1, so it is also drawn at y -20.
                        bool check = (itmToDraw.scrollPos/this.totY) != ((itmToDraw.scrollPos+itmToDraw.length)/this.totY);
                        
                        if(check)
                        {
                            yPos = (itmToDraw.scrollPos % this.totY) - this.totY;
                            this.karaokeCell.highlight(txt, yPos, this.curW, itmToDraw.length, this.id, idkaraoke.textCutPoint, idkaraoke.xPosText0, idkaraoke.xPosText1, realLenght);
                        }
                        this.targetPosY = itmToDraw.scrollPos;
                        break;
                    }
                }
                
            }
            this.lastRow = row;
            this.lastLength = length;
        }
        
        /// <summary>
        /// Does the same painting as highlightText, but repaints even for an unchanged row and
        /// length and never redraws the time label.
        /// </summary>
        public void selectText(int row, int length)
        {
            int realLenght = 0;

            if(row < this.itemsCount)
            {
                
                for(int i = 0; i < this.drawnItemList.Count; i++)
                {
                    GUIScrollList.DRAWN_ITEM itmToDraw = (GUIScrollList.DRAWN_ITEM)this.drawnItemList[i];
                    if(itmToDraw.itemNum == row)
                    {
                        string txt = ((Rennoro.Lyrics.KAR_TIMES)itmToDraw.contentData).text;
                        realLenght = 0;
                        if(length >= txt.Length)
                            realLenght = txt.Length;
                        else
                        {
                            int npunctuation = 0;
                            for(int j = 0; j <= length; j++)
                            {
                                char c = txt[j];
                                if(c == ' ')
                                    npunctuation++;
                            }
                            realLenght = length + npunctuation;
                            if(realLenght > txt.Length)
                                realLenght = txt.Length;
                            
                        }
                        int yPos = ((GUIScrollList.DRAWN_ITEM)itmToDraw).scrollPos % this.totY;
						DRAW_INFO_KARAOKE_EDIT idkaraoke = (DRAW_INFO_KARAOKE_EDIT)itmToDraw.optDrawnInfo;
						karaokeCell.highlight(txt, yPos, this.curW, itmToDraw.length, this.id, idkaraoke.textCutPoint, idkaraoke.xPosText0, idkaraoke.xPosText1, realLenght);
                        bool check = (itmToDraw.scrollPos/this.totY) != ((itmToDraw.scrollPos+itmToDraw.length)/this.totY);
                        
                        if(check)
                        {
                            yPos = (itmToDraw.scrollPos % this.totY) - this.totY;
							karaokeCell.highlight(txt, yPos, this.curW, itmToDraw.length, this.id, idkaraoke.textCutPoint, idkaraoke.xPosText0, idkaraoke.xPosText1, realLenght);
                        }
                        this.targetPosY = itmToDraw.scrollPos;
                        break;
                    }
                }
                
            }
            this.lastRow = row;
            this.lastLength = length;
        }

        /// <summary>
        /// No focus frame is drawn for this list.
        /// </summary>
        override protected void drawFocus(bool focus)
        {
            return;
        }

        /// <summary>
        /// Scrolls so itemIndex appears numRowsFromTop rows below the top, never before item 0.
        /// Example: item 5 with numRowsFromTop 2 scrolls to item 3. The returned position also
        /// becomes targetPosY.
        /// </summary>
        public override int scrollToItem (int itemIndex)
        {
            int newIndex = itemIndex - this.numRowsFromTop;
            if(newIndex < 0)
                    newIndex = 0;
            this.targetPosY = base.scrollToItem (newIndex, true);
            return this.targetPosY;
        }

        /// <summary>
        /// Changes which rows drawCell shows as pointed and which row highlightText treats as the
        /// previous one.
        /// </summary>
        public void setLastRow(int r) {
            this.lastRow = r;
        }

        /// <summary>
        /// Scrolls with a duration of 1000, and only when the target lies more than numRowsFromTop
        /// rows of minCellLength below the current offset. Example: targetPosY 500, scrollOffset
        /// 300 and two rows of 40 give 200 &gt; 80, so it scrolls by 120 and the target ends 80
        /// below the top. A target within that band, or above the offset, leaves the list still.
        /// </summary>
        public void autoScrollText()
        {
            int newPosY = this.targetPosY - this.scrollOffset;
            if(newPosY > this.numRowsFromTop*this.minCellLength)
            {
                this.scrollWithDuration(newPosY - this.numRowsFromTop*this.minCellLength, 1000);
            }
           
            return;
        }
         /// <summary>
         /// Per-item layout kept with each drawn item. textCutPoint is the character index of the
         /// two-line split, or 0 for one line. xPosText0 and xPosText1 are the horizontal offsets
         /// of the first and second lines.
         /// </summary>
         protected class DRAW_INFO_KARAOKE_EDIT : GUICursorList.DRAW_INFO_CURSOR
		{
			public int textCutPoint;
			public int xPosText0;
			public int xPosText1;
		}
    }
}
