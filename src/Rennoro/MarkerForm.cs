/*
 * Shows a pop-up list of song markers for either the current or the next song. The encoder moves
 * the list cursor, and tapping a row picks a bar for the engine. Markers and Engine must be set
 * through the setters before the form is shown or receives events, because the handlers and
 * show/hide read both without null checks. showComponents first redraws the window at a height
 * that depends on markers.Actual, then sets the two external buttons and, for the current song
 * only, the loop footer and the pointer. The loop toggle turns the markers around engine.Bar into
 * loop bounds and hides the form once a loop starts.
 */
using System;
using GUI;

namespace Rennoro
{
    class MarkerForm : GUIView
    {
        /// <summary>
        /// Panel size for the next-song view; the current-song view adds H_FOOTER to the height to
        /// make room for the loop footer.
        /// </summary>
        public const int WIDTH = 165;
        public const int HEIGHT = 224;

        /// <summary>
        /// The header height is the offset from the panel top to the first list row.
        /// </summary>
        private const int H_HEADER = 24;
        private const int H_FOOTER = 35;
        /// <summary>
        /// Horizontal inset of header, list and footer from the panel's left edge.
        /// </summary>
        private const int BORDER_SZ = 2;

        Markers markers;
        Engine engine;
        /// <summary>
        /// Set by a list selection to the chosen marker's name; it keeps its previous value when
        /// the engine's list for the active song is empty.
        /// </summary>
        public string NameSelectedMarker;

        /// <summary>
        /// Supplied from outside; each is null-checked and only restyled when its song has at least
        /// one marker.
        /// </summary>
        GUIButton currentMarkerBtn, nextMarkerBtn;

        GUIPanel backPanel;
        GUIPanel loopPanel;
        GUICursorList guiListMk;

        GUILabel headerLab, loopLab;
        GUIButton loopBut;

        /// <summary>
        /// Panel origin; y0 is 7 for the current song and 249 for the next, and every position
        /// helper reads it, so it must be set before those helpers are called.
        /// </summary>
        int x0, y0;
        int w_list, h_list, z = 2;
        byte display;
        ListCellMarker listCellMarker;

        public MarkerForm(GUIController gCtrl) : base(gCtrl)
        {
            initializeComponents();

            // The list pulls rows on demand through this delegate, so it always reflects what
            // markers returns at draw time.
            guiListMk.setItemDelegate(new ListItemDelegate(getMarkerAtIndex));
            guiListMk.Selected += new SelectedSongHandler(listMk_Selected);
            // Encoder turns arrive from the shared front panel even when the form is hidden;
            // scrollMarkerList filters them by visibility and focus.
            Program.panel.EncoderChanged += new encoderEventHandler(panel_EncoderChanged);
        }

        public void setMarkers(Markers mar) { markers = mar; }

        public void setEngine(Engine en) { engine = en; }

        public void setCurrentMarkerButton(GUIButton currentBtn) { currentMarkerBtn = currentBtn; }

        public void setNextMarkerButton(GUIButton nextBtn) { nextMarkerBtn = nextBtn; }

        private void panel_EncoderChanged(object sender, encoderEventArgs e)
        {
            scrollMarkerList(e.Value);
        }

        /// <summary>
        /// The row index is used directly to index engine.Markers or engine.Next_Markers, so it
        /// relies on the list count having come from the matching markers count.
        /// </summary>
        private void listMk_Selected(object sender, SelectedEventArgs e)
        {            
            int selIdx = e.selectedIndex;            
            int selBar = 0;
            MARKER_EV mk;

            if(markers.Actual == Markers.SONGMK.CURRENT)
            {
                if (engine.Markers.Count > 0)
                {
                    mk = (MARKER_EV)engine.Markers[selIdx];
                    selBar = mk.Bar;
                    NameSelectedMarker = mk.Name;
                }
            }
            else
            {
                if (engine.Next_Markers.Count > 0)
                {
                    mk = (MARKER_EV)engine.Next_Markers[selIdx];
                    selBar = mk.Bar;
                    NameSelectedMarker = mk.Name;
                }
            }

            // Stored 1-based: a marker at bar 8 writes 9; if the chosen list was empty, selBar
            // stays 0 and 1 is written.
            engine.manualSelectedBar = selBar + 1;
        }

        private Object getMarkerAtIndex(int i)
        {
            return markers.GetItem(i);
        }

        /// <summary>
        /// Only the sign of n matters, so an encoder jump of 3 still moves one row.
        /// </summary>
        public void scrollMarkerList(int n)
        {
            if (!isMarkerWinActive())
                return;

            if (n > 0)
            {
                guiListMk.moveCursorFrw();
            }
            else if (n < 0)
            {
                guiListMk.moveCursorBkw();
            }
        }

        /// <summary>
        /// Scans backward from the last marker for the first one at or before bar. With markers at
        /// bars 1, 9, 17 and bar 12, j stops at 1; if bar precedes every marker, the loop ends at
        /// -1 and the pointer is cleared.
        /// </summary>
        public void highlightCurrentMarker(int bar)
        {
            if(markers.Actual == Markers.SONGMK.NONE)
                return;

            if(markers.Actual == Markers.SONGMK.NEXT)
            {
                guiListMk.setPointedItem(-1);
                return;
            }

            markers.currentBar = bar;

            int j = markers.CurrentMarkers - 1;
            for (; j >= 0; --j)
            {
                MARKER_EV mk = markers.GetItem(j);

                if(mk.Bar <= bar)
                {
                    break;
                }
            }

            guiListMk.setPointedItem(j);
        }

        /// <summary>
        /// Returns false without drawing anything when the active song has no markers;
        /// showComponents ignores the result and continues.
        /// </summary>
        private bool redrawMarkerWin() 
        {
            if (markers.Actual == Markers.SONGMK.CURRENT)
            {
                if (markers.CurrentMarkers == 0)
                    return false;
                // Set before any setPos call because xPosHeader, yPosList and the others derive
                // from y0.
                y0 = 7;
                backPanel.setPos(x0, y0);
                backPanel.draw();
                headerLab.setPos(xPosHeader(), yPosHeader());
                headerLab.draw();
                guiListMk.setPos(xPosList(), yPosList());
                guiListMk.setItemsCount(markers.CurrentMarkers);
                guiListMk.selectItemByIndex(markers.currentPos);                
                // Starts the pointer at the last marker at or before bar 1; showComponents later
                // moves it to the engine's real bar.
                highlightCurrentMarker(1);
            }
            else
            {
                if (markers.NextMarkers == 0)
                    return false;
                y0 = 249;
                backPanel.setPos(x0, y0);
                backPanel.draw();
                headerLab.setPos(xPosHeader(), yPosHeader());
                headerLab.draw();
                guiListMk.setPos(xPosList(), yPosList());
                guiListMk.setItemsCount(markers.NextMarkers);
                guiListMk.selectItemByIndex(markers.nextPos);
                // With Actual set to NEXT this clears the pointer, since a song that is not
                // playing has no passed marker.
                highlightCurrentMarker(-1);
            }

            guiListMk.clear();
            guiListMk.draw();
            
            return true;
        }

        public bool isMarkerWinActive()
        {           
            if (isVisible() && guiListMk.hasFocus())
                return true;

            return false;
        }

        protected override void showComponents()
        {
            redrawMarkerWin();

            // Sized after the redraw, so the footer space exists only in the current-song view.
            if (markers.Actual == Markers.SONGMK.CURRENT)
                backPanel.setSize(WIDTH, HEIGHT + H_FOOTER);
            else
                backPanel.setSize(WIDTH, HEIGHT);

            backPanel.setVisible(true);
            backPanel.draw();

            headerLab.setVisible(true);
            headerLab.draw();
            
            guiListMk.setVisible(true);
            // Defaults that the current-song branch below overrides with the last passed marker.
            guiListMk.selectItemByIndex(0);
            guiListMk.setPointedItem(-1);
            guiListMk.setFocus();
            guiListMk.draw();
            guiListMk.setFocus();

            if (markers.Actual == Markers.SONGMK.CURRENT)
            {
                if (currentMarkerBtn != null && markers.CurrentMarkers > 0)
                {
                    currentMarkerBtn.setState(GUIButton.States.SELECTED);
                    currentMarkerBtn.draw();
                }

                if (nextMarkerBtn != null && markers.NextMarkers > 0)
                {
                    nextMarkerBtn.setState(GUIButton.States.DEFAULT);
                    nextMarkerBtn.draw();
                }

                loopLab.setVisible(true);
                loopLab.draw();

                // Added on every current-song show and removed by hideComponents or the NEXT
                // branch. Removing with a new delegate for the same method drops one matching
                // subscription, so shows and hides must pair or the toggle would fire more than
                // once per press.
                loopBut.OnMouseDown += new GUIBase.MouseDownEventHandler(loopBut_OnMouseDown);
                loopLab.OnMouseDown += new GUIBase.MouseDownEventHandler(loopBut_OnMouseDown);

                loopBut.setVisible(true);                
                drawButtonLoop();

                // Unlike highlightCurrentMarker, n falls back to 0 when no marker has been passed,
                // so the pointer lands on the first row instead of none.
                if (markers.CurrentMarkers > 0)
                {
                    //search for the last passed marker in order to position pointer on it.
                    int n = 0;
                    for (int i = markers.CurrentMarkers - 1; i >= 0; i--)
                    {
                        MARKER_EV mk = markers.GetItem(i);
                        if (mk.Bar <= engine.Bar)
                        {
                            n = i;
                            break;
                        }
                    }
                    guiListMk.scrollToItem(n);
                    guiListMk.selectItemByIndex(n);
                    guiListMk.setPointedItem(n);
                }
            }
            else if (markers.Actual == Markers.SONGMK.NEXT)
            {
                if (nextMarkerBtn != null && markers.NextMarkers > 0)
                {
                    nextMarkerBtn.setState(GUIButton.States.SELECTED);
                    nextMarkerBtn.draw();
                }

                if (currentMarkerBtn != null && markers.CurrentMarkers > 0)
                {
                    currentMarkerBtn.setState(GUIButton.States.DEFAULT);
                    currentMarkerBtn.draw();
                }
                loopBut.OnMouseDown -= new GUIBase.MouseDownEventHandler(loopBut_OnMouseDown);
                loopLab.OnMouseDown -= new GUIBase.MouseDownEventHandler(loopBut_OnMouseDown);
                loopLab.setVisible(false);
                loopLab.draw();
                loopBut.setVisible(false);
                loopBut.draw();
            }            
        }

        void loopBut_OnMouseDown(object sender, int x, int y)
        {
            toggleLoopMode();            
        }

        /// <summary>
        /// To enable, it scans markers from last to first. Each marker after engine.Bar overwrites
        /// the end bound, so the end settles on the nearest marker ahead; the first passed marker
        /// sets the start. With markers 1, 9, 17, engine bar 12 and 40 total bars, bar 17 sets the
        /// end to 18 and bar 9 sets the start to 10. With no passed marker the start stays 0, and
        /// with none ahead the end stays at TotalBars.
        /// </summary>
        public void toggleLoopMode()
        {
            if (engine.isGotoLoop)     
            {
                engine.disableGotoLoop();
                Program.headerForm.loop(false);
            }
            else
            {
                int initLoopBar = 0;
                int finalLoopBar = engine.currentMidiInfo.TotalBars; //song end
                int engineBar = engine.Bar;
                for (int i = markers.CurrentMarkers - 1; i >= 0; i--) 
                {
                    MARKER_EV mk = markers.GetItem(i);
                    if (mk.Bar <= engineBar)
                    {
                        initLoopBar = mk.Bar + 1;
                        break;
                    }
                    finalLoopBar = (mk.Bar) + 1;
                }

                engine.enableGotoLoop(initLoopBar, finalLoopBar);
                Program.headerForm.loop(true);
            }            

            drawButtonLoop();

            // Only after enabling: the calling thread waits 100 ms, then the form closes.
            if (engine.isGotoLoop)
            {
                System.Threading.Thread.Sleep(100);
                base.Hide();
            }            
        }

        private void drawButtonLoop()
        {
            if (engine.isGotoLoop)
            {
                loopBut.setState(GUIButton.States.SELECTED);
                loopBut.draw();
            }
            else
            {
                loopBut.setState(GUIButton.States.DEFAULT);
                loopBut.draw();
            }
        }

        /// <summary>
        /// Unhooks the loop handlers and returns both external buttons to DEFAULT, so the next show
        /// starts from a known state.
        /// </summary>
        protected override void hideComponents()
        {
            backPanel.setVisible(false);
            backPanel.draw();
            headerLab.setVisible(false);
            headerLab.draw();
            guiListMk.setVisible(false);
            guiListMk.draw();
            guiListMk.removeFocus();
            loopLab.setVisible(false);
            loopLab.draw();

            loopBut.OnMouseDown -= new GUIBase.MouseDownEventHandler(loopBut_OnMouseDown);
            loopLab.OnMouseDown -= new GUIBase.MouseDownEventHandler(loopBut_OnMouseDown);

            loopBut.setVisible(false);
            loopBut.draw();

            if (currentMarkerBtn != null && markers.CurrentMarkers > 0)
            {
                currentMarkerBtn.setState(GUIButton.States.DEFAULT);
                currentMarkerBtn.draw();
            }

            if (nextMarkerBtn != null && markers.NextMarkers > 0)
            {
                nextMarkerBtn.setState(GUIButton.States.DEFAULT);
                nextMarkerBtn.draw();
            }            
        }

        //Header
        private int yPosHeader() { return y0 + BORDER_SZ; }
        private int xPosHeader() { return x0 + BORDER_SZ; }
        //Footer
        private int yPosFooter() { return y0 + h_list + H_HEADER; }
        private int xPosFooter() { return x0 + BORDER_SZ; }
        //Cells                
        private int yPosList() { return y0 + H_HEADER; }
        private int xPosList() { return x0 + BORDER_SZ; }

        protected override void initializeComponents()
        {
            y0 = 7;
            x0 = 235;
            // 198 px of rows at 28 px each gives room for about seven full rows.
            h_list = 165 + 33;
            w_list = 161;
            
            backPanel = new GUIPanel(gui);
            backPanel.init(0xc6ecff, x0, y0, z, 165 , 224 + 35, display);
            backPanel.setVisible(false);
            backPanel.draw();

            loopPanel = new GUIPanel(gui);
            // Hidden and placed at 2000,2000, this panel is never shown directly; it is handed to
            // loopBut.init.
            loopPanel.init("loop_chk_?.png", 2000, 2000, z, H_HEADER, H_HEADER + 2, BORDER_SZ, true, display);
            loopPanel.setVisible(false);
            loopPanel.draw();

            headerLab = new GUILabel(gui);
            headerLab.init("MARKER            BAR", xPosHeader(), yPosHeader(), 
                                                        z, w_list, H_HEADER, display);
            headerLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            headerLab.setTextColor(0xffffff);
            headerLab.setBackColor(0x1b1837);
            headerLab.setHorizAlign(6);
            headerLab.setVisible(false);
            headerLab.draw();

            loopLab = new GUILabel(gui);
            loopLab.init("MARKER LOOP", xPosFooter(), yPosFooter(),
                                            z, w_list, H_FOOTER, display);
            loopLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            loopLab.setTextOffset(5, 2);
            loopLab.setTextColor(0x111111);
            loopLab.enableMouseDownEvent();
            loopLab.setBackColor(0x60C6EE);
            loopLab.setHorizAlign(0);
            loopLab.setVisible(false);
            loopLab.draw();

            loopBut = new GUIButton(gui);
            // Places the button 130 px to the right of the footer's left edge and 5 px down,
            // beside the footer text.
            loopBut.init(loopPanel, xPosFooter() + 130, yPosFooter() + 5, z, display);
            loopBut.setText("");
            loopBut.setBackColor(0x60C6ED);
            loopBut.enableMouseDownEvent();
            loopBut.setVisible(false);
            loopBut.draw();

            listCellMarker = new ListCellMarker(gui);
            // The cell renderer is shared by every row; the delegate set in the constructor
            // supplies each row's marker.
            guiListMk = new GUICursorList(gui, listCellMarker, GUIScrollList.ScrollType.Vertical);
            guiListMk.setBorderSize(0, 0, 0, 0);
            guiListMk.setCellLength(28);
            guiListMk.init(0xc6ecff, xPosList(), yPosList(), z, w_list, h_list, display);
            guiListMk.enableMouseDownEvent();
            guiListMk.setVisible(false);
            guiListMk.draw();
        }
    }
}
