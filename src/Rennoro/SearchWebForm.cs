/*
 * Shows results from the online song service in a scrolling list under a title bar, and lets the
 * user drill into an artist or genre and come back one level. Showing the view opens the search
 * keyboard when the web connection is associated. When the keyboard closes with ok,
 * doKeyboardDisposeOp runs the search and replaces songList. The list reads its rows through
 * getSongAtIndex, so each replacement of songList is followed by setItemsCount with the new count.
 * Selecting a file shrinks the list to make room for the shared download info form, and
 * closeDownloadInfoForm restores the full height.
 */
using System;
using System.Collections;
using GUI;

namespace Rennoro {

    internal class SearchWebForm : GUIView {

        public static int WIDTH = 679;
        public static int HEIGHT = 413;

        /// <summary>
        /// Top offset of the view; the title bar sits 10 pixels below it, at y 77.
        /// </summary>
        private int y0 = 67;
        private int x0 = 0;
        private int z = 1;
        private byte display = 0;

        private GUILabel titleLabel;

        private ListCellWeb cellWeb;
        private GUICursorSongList guiListSong;

        private GUIButton backBtn;

        private uint backColor = 0x6f6f6f;
        private uint textColor;

        private string fontName = "TitilliumMaps26L-750wt";
        private uint backcolorinfopanel = 0xffe100;

        /// <summary>
        /// List heights: full height while browsing, and the smaller height while the download info
        /// form uses the rest of the view.
        /// </summary>
        private int listHeight_Full = 336;
        private int listHeight_Half = 111;
        /// <summary>
        /// Rows currently listed; the list reads them by index through getSongAtIndex.
        /// </summary>
        protected ArrayList songList;
        /// <summary>
        /// The list shown before drilling into an artist or genre; null means there is nothing to
        /// go back to, and the back button stays hidden.
        /// </summary>
        protected ArrayList prevSonglist;
        private NetworkConn network;
        private WebConn web;
        private Database database;
        private SearchForm searchForm;
        private DownloadInfoForm downloadInfo;


        /// <summary>
        /// Text of the last completed search, reused for the title when going back.
        /// </summary>
        private string searchString;

        protected  override void initializeComponents() {
            int y;
            int button_h = 50;


            int contentYPos = 10;
            int titleY = contentYPos;
            y = titleY + y0;

            int labelW = WIDTH - 22;

            titleLabel = new GUILabel(gui);

            titleLabel.setBackColor(backColor);
            titleLabel.init(Program.translate("SEARCH:"), 10, y, z, 656, 38, display);
            titleLabel.setTextColor(0xFFFFFF);
            titleLabel.setTextFont(new GL_Font(fontName, 24));
            titleLabel.setVisible(false);
            titleLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            titleLabel.setTextOffset(10, -3);
            titleLabel.draw();



            cellWeb = new ListCellWeb(gui);

            guiListSong = new GUICursorSongList(gui, cellWeb,
                                                GUIScrollList.ScrollType.Vertical);
            guiListSong.setBorderSize(0, 1, 0, 1);
            guiListSong.setCellLength(28);
            guiListSong.init(0xFFFFFF, 10, 130, z, 657, listHeight_Full, 0);
            guiListSong.enableMouseDownEvent();
            guiListSong.setVisible(false);
            guiListSong.draw();
            guiListSong.setFocusOnMouseDown(true);
            Program.help.add(guiListSong, "songlist");

            backBtn = new GUIButton(gui);
            // The back button sits inside the title bar, 3 pixels below its top, at the right end.
            backBtn.init("Back", 585, y + 3, z, 76, 32, display);
            backBtn.setTextOffset(1, -1);
            backBtn.setBackColor(0xffd101);
            backBtn.setTextColor(0);
            backBtn.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            backBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 23));
            backBtn.setTextColorForState(0x111111, GUIButton.States.DEFAULT);
            backBtn.setTextColorForState(0x111111, GUIButton.States.SELECTED);
            backBtn.setTextColorForState(0x666666, GUIButton.States.DISABLED);
            backBtn.setBackColorForState(0xffd101, GUIButton.States.DEFAULT);
            backBtn.setBackColorForState(0xff8000, GUIButton.States.SELECTED);
            backBtn.setBackColorForState(0xa9a9a9, GUIButton.States.DISABLED);
            backBtn.setState(GUIButton.States.DEFAULT);
            backBtn.setVisible(false);
            backBtn.draw();
        }


        /// <summary>
        /// Item delegate for the list; it indexes songList directly, so the list's item count must
        /// not exceed songList.Count.
        /// </summary>
        protected object getSongAtIndex(int i){
          return songList[i];
        }

        public SearchWebForm(GUIController gCtrl)
            : base(gCtrl) {

            initializeComponents();
            // songList is created after initializeComponents; the list starts with zero items and
            // reads songList only through the delegate.
            songList = new ArrayList();
            guiListSong.setItemDelegate(new ListItemDelegate(getSongAtIndex));
            guiListSong.setItemsCount(0);
            guiListSong.draw();

            downloadInfo = Program.downloadInfoForm;
        }

        public void setNetwork(NetworkConn net, WebConn w) {
            network = net;
            web = w;
        }
        public void setDatabase(Database db) {
            database = db;
        }
        public void setSearch(SearchForm sch) {
            searchForm = sch;
        }


        protected override void showComponents() {
            titleLabel.setVisible(true);
            titleLabel.draw();

            // The back button shows only when there is a previous list to return to.
            if (prevSonglist != null) {
                backBtn.setVisible(true);
            } else {
                backBtn.setVisible(false);
            }
            backBtn.draw();

            backBtn.enableMouseDownEvent();
            backBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(backBtn_OnMouseDown);

            guiListSong.enableMouseDownEvent();
            guiListSong.OnMouseDown += new GUIBase.MouseDownEventHandler(guiListSong_OnMouseDown);

            // Each show starts with the info form hidden and the list at full height on its first
            // row.
            downloadInfo.Hide();
            guiListSong.setSize(guiListSong.getCurW(), listHeight_Full);

            guiListSong.getListCell();
            guiListSong.setItemsCount(songList.Count);

            guiListSong.scrollToItem(0);
            guiListSong.selectItemByIndex(0);

            guiListSong.setVisible(true);
            guiListSong.setFocus();
            guiListSong.draw();

            // The keyboard's dispose delegate is set on every show so that closing it reaches
            // doKeyboardDisposeOp; the keyboard opens with an empty search only when the web
            // connection is associated.
            searchForm.setDisposeDelegate(new KeyboardDisposeDelegate(doKeyboardDisposeOp));
            if(web.isAssociated()) {
                searchForm.setSearchString("");
                searchForm.setTitleString("SEARCH");
                Program.searchForm.searchbutt = false;
                searchForm.Show();
            }
        }

        protected override void hideComponents() {
            titleLabel.setVisible(false);
            titleLabel.draw();

            backBtn.setVisible(false);
            backBtn.draw();
            backBtn.disableMouseDownEvent();
            // Handlers removed here match those added in showComponents, so repeated show and hide
            // cycles do not stack subscriptions.
            backBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(backBtn_OnMouseDown);

            downloadInfo.Hide();

            guiListSong.disableMouseDownEvent();
            guiListSong.OnMouseDown -= new GUIBase.MouseDownEventHandler(guiListSong_OnMouseDown);

            guiListSong.setVisible(false);
            guiListSong.draw();

            searchForm.Hide();
        }

        /// <summary>
        /// Also re-enables list mouse input, which enter turns off while the info form shows a
        /// file.
        /// </summary>
        private void closeDownloadInfoForm() {
            guiListSong.setSize(guiListSong.getCurW(), listHeight_Full);
            guiListSong.draw();
            downloadInfo.Hide();
            guiListSong.enableMouseDownEvent();
        }

        private void backBtn_OnMouseDown(object sender, int x, int y) {
            back();
        }

        /// <summary>
        /// Needs prevSonglist to be non-null; esc checks this, and the button is shown only when it
        /// is set. Clearing prevSonglist afterwards means only one level can be undone, and the
        /// title is rebuilt from searchString with the restored count.
        /// </summary>
        private void back() {
            backBtn.setState(GUIButton.States.SELECTED);
            backBtn.draw();
            songList = prevSonglist;
            prevSonglist = null;
            string s = Program.translate("SEARCH: \"{0}\", {1} results");
            titleLabel.setText(String.Format(s, searchString, songList.Count));
            titleLabel.draw();
            guiListSong.clear();
            guiListSong.getListCell();
            guiListSong.setItemsCount(songList.Count);
            guiListSong.scrollToItem(0);
            guiListSong.selectItemByIndex(0);
            guiListSong.setVisible(true);
            guiListSong.draw();
            guiListSong.setFocus();
            backBtn.setState(GUIButton.States.DEFAULT);
            backBtn.setVisible(false);
            backBtn.draw();
        }

        /// <summary>
        /// On ok, runs the search with the keyboard's text, drops any saved previous list, and
        /// resets the view to the first result, with the activity indicator shown around the
        /// service call. Otherwise it only closes the keyboard and returns focus to the list.
        /// </summary>
        private void doKeyboardDisposeOp(bool ok) {
            if (ok) {
                Program.activityIndicator.Show();
                prevSonglist = null;
                songList = Program.browserForm.searchOnSongservice(searchForm.getSearchString(), "search");
                searchString = searchForm.getSearchString();
                string s = Program.translate("SEARCH: \"{0}\", {1} results");
                titleLabel.setText(String.Format(s, searchString, songList.Count));
                titleLabel.draw();

                guiListSong.clear();
                guiListSong.getListCell();
                guiListSong.setItemsCount(songList.Count);

                guiListSong.scrollToItem(0);
                guiListSong.selectItemByIndex(0);
                guiListSong.setVisible(true);
                guiListSong.draw();

                searchForm.Hide();

                guiListSong.setFocus();
                backBtn.setState(GUIButton.States.DEFAULT);
                backBtn.setVisible(false);
                backBtn.draw();

                Program.activityIndicator.Hide();
            } else {
                searchForm.Hide();

                guiListSong.setFocus();
            }
        }

        /// <summary>
        /// Moves both the view and the selection by one visible page per unit of value, clamped
        /// only at 0. Example: first visible 10, last 21, selected 15, value -1 gives a page of 11,
        /// a scroll to 0 after clamping -1, and selection 4.
        /// </summary>
        public void scrollPage(int value) {
            int visItemsCount = 0;
            int i = 0;
            if (guiListSong.hasFocus()) {
                visItemsCount = guiListSong.getLastVisibleIndex() - guiListSong.getFirstVisibleIndex();
                i = guiListSong.getFirstVisibleIndex()  + visItemsCount * value;
                if (i < 0)
                    i = 0;
                guiListSong.scrollToItem(i);
                i = guiListSong.getSelectedItemIndex() + visItemsCount*value;
                if (i < 0)
                    i = 0;
                guiListSong.selectItemByIndex(i);
            }
        }
        /// <summary>
        /// Undoes the innermost open layer: the info form first, then the keyboard, then one
        /// drill-down level; it returns false when none of them applies.
        /// </summary>
        public bool esc() {
            if (downloadInfo.isVisible()) {
                closeDownloadInfoForm();
                return true;
            } else {
                if (searchForm.isVisible()) {
                    searchForm.Hide();
                    guiListSong.setFocus();
                    return true;
                } else {
                    if (prevSonglist != null) {
                        back();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false only when the list has focus and no row is selected; every other path,
        /// including an unfocused list, returns true.
        /// </summary>
        public bool enter() {
            if (downloadInfo.isVisible()) {
                closeDownloadInfoForm();
                return true;
            }
            if (guiListSong.hasFocus() && !downloadInfo.isVisible()) {
                if (guiListSong.getSelectedItem() == null)
                    return false;
                SongInfos song = ((SongInfos)guiListSong.getSelectedItem());
                // Artist and genre rows save the current list in prevSonglist and load that
                // entry's songs; drilling again from a drilled list overwrites the saved list.
                if (song.type == EntryType.Artist) {
                    backBtn.setState(GUIButton.States.DEFAULT);
                    backBtn.setVisible(true);
                    prevSonglist = songList;
                    songList = Program.browserForm.searchOnSongservice(song.interprete, "interpreter");

                    string s = Program.translate("ARTIST: \"{0}\", \"{1}\" songs");
                    titleLabel.setText(String.Format(s, song.interprete, songList.Count));
                    backBtn.draw();
                    titleLabel.draw();

                    guiListSong.clear();
                    guiListSong.getListCell();
                    guiListSong.setItemsCount(songList.Count);

                    guiListSong.scrollToItem(0);
                    guiListSong.selectItemByIndex(0);
                    guiListSong.setVisible(true);
                    guiListSong.draw();

                } else if (song.type == EntryType.Genre) {
                    backBtn.setState(GUIButton.States.DEFAULT);
                    backBtn.setVisible(true);
                    prevSonglist = songList;
                    songList = Program.browserForm.searchOnSongservice(song.genere, "genre");

                    string s = Program.translate("GENRE: \"{0}\", \"{1}\" songs");
                    titleLabel.setText(String.Format(s, song.genere, songList.Count));

                    titleLabel.draw();

                    guiListSong.clear();
                    guiListSong.getListCell();
                    guiListSong.setItemsCount(songList.Count);

                    guiListSong.scrollToItem(0);
                    guiListSong.selectItemByIndex(0);
                    guiListSong.setVisible(true);
                    guiListSong.draw();

                    backBtn.draw();

                } else if (song.type == EntryType.File) {
                    // File rows shrink the list and show their details in the shared info form;
                    // list mouse input stays off until closeDownloadInfoForm runs.
                    guiListSong.setSize(guiListSong.getCurW(), listHeight_Half);
                    guiListSong.draw();

                    downloadInfo.setFullWidth(true);
                    downloadInfo.setHalfScreen();
                    downloadInfo.setHeaderVisible(true);
                    downloadInfo.setDisposeDelegate(new InfoFormDisposeDelegate(closeDownloadInfoForm));
                    downloadInfo.Show();
                    downloadInfo.setHeaderText(String.Format(Program.translate("Info of song") + " \"{0}\"", song.titolo));
                    downloadInfo.LoadInfo(song);

                    downloadInfo.setHeaderText(String.Format(Program.translate("Info of song") + " \"{0}\"", song.titolo));
                    guiListSong.disableMouseDownEvent();


                }
            }

            return true;
        }

        /// <summary>
        /// Toggles the keyboard; opening it first closes the info form, which restores the list
        /// height.
        /// </summary>
        public void search() {
            if (searchForm.isVisible()) {
                searchForm.Hide();
            } else {
                closeDownloadInfoForm();
                searchForm.setSearchString("");
                searchForm.searchbutt = false;
                searchForm.Show();
            }
        }

        protected virtual void guiListSong_OnMouseDown(object sender, int x, int y) {
            enter();
        }

        /// <summary>
        /// Moves the cursor one row per call by the sign of n, only while the list has focus and no
        /// info form is shown.
        /// </summary>
        public void encoderChanged(int n) {
            if (guiListSong.hasFocus() && !downloadInfo.isVisible()) {
                if (n > 0) {
                    guiListSong.moveCursorFrw();
                } else if (n < 0) {
                    guiListSong.moveCursorBkw();
                }
            }
        }
        /// <summary>
        /// Moves the cursor by the absolute value of value, one row per step, without checking
        /// focus or the info form; 0 does nothing.
        /// </summary>
        public void changeValue(int value) {
            if (value < 0) {
                for (int i = 0; i < -value; i++)
                    guiListSong.moveCursorBkw();
            } else {
                for (int i = 0; i < value; i++)
                    guiListSong.moveCursorFrw();
            }
        }
    }
}
