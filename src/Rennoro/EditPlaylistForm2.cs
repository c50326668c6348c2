/*
 * Runs the playlist editing screen: the songs of one playlist sit in a cursor list next to the
 * library browser, and the main bar soft keys are relabelled as add, rename, insert, move, exit
 * and delete. The caller hands over the playlist with setPlaylist before the form is shown.
 * showComponents sets up the browser, fills the list and hooks the key and focus events, and
 * hideComponents unhooks them again. Two fields hold the editing mode: insertPlaylistPos (-1 when
 * no insert is pending) and isSongMoving. The key, encoder and focus handlers read these to pick
 * actions and button states. Most edits save the playlist, then rebuild the list count and
 * selection.
 */
using System;
using System.IO;
using System.Drawing;
using GUI;

namespace Rennoro {
  class EditPlaylistForm2 : Form {
    // GLOBAL
    public static int WIDTH = 679;
    public static int HEIGHT = 413;
    /// <summary>
    /// Layer, display and left edge passed to every component init call. They are not assigned in
    /// this class.
    /// </summary>
    private int z;
    private byte display;
    private int x0;
    /// <summary>
    /// Top edge of the form. The song list starts 38 + 5 pixels below it, under the header.
    /// </summary>
    private int y0 = 67;
    private int wList = WIDTH;
    /// <summary>
    /// Height of one list row. The list heights are rounded down to whole multiples of it.
    /// </summary>
    private int H_CELL_LIST = 25;
    /// <summary>
    /// List heights worked out in initializeComponents. The half height is the one applied once a
    /// playlist is shown.
    /// </summary>
    private int hListFull;
    private int hListHalf;
    /// <summary>
    /// Scroll hint images, shown only when rows are hidden above or below the visible part (see
    /// showArrowUpDw).
    /// </summary>
    private GUIPanel arrowUp;
    private GUIPanel arrowDw;
    // CONTROLS
    private GUIPanel backPanel;
    private GUILabel headerLabel;
    /// <summary>
    /// Rows are fetched on demand through getPlaylistSongAtIndex and drawn with cellPlaylistEdit.
    /// </summary>
    private GUICursorList playlistGuiList;
    private ListCellPlaylistEdit cellPlaylistEdit;
    // LOCALS
    private BrowserForm browserForm;
    private SearchForm keyboardForm;
    private PlayList currentPlaylist;
    /// <summary>
    /// Guards showPlaylistSongs so the list is rebuilt only once per showing. showComponents resets
    /// it first.
    /// </summary>
    private bool isSongsListShown;
    /// <summary>
    /// True while move mode is on. Encoder steps then drag the selected song instead of only moving
    /// the cursor.
    /// </summary>
    private bool isSongMoving;
    /// <summary>
    /// Playlist index where the next library song will be inserted, or -1 when no insert is
    /// pending. Set by the INSERT key and cleared once the insert completes.
    /// </summary>
    private int insertPlaylistPos = -1;

    protected override void initializeComponents() {
      // Worked example with HEIGHT 413: 413 - 38 - 239 = 136, and 136 / 25 * 25 = 125, so five
      // rows. Integer division drops the partial row.
      this.hListHalf = HEIGHT - 38 - 239;
      this.hListHalf = this.hListHalf/this.H_CELL_LIST * this.H_CELL_LIST;
      // 413 - 38 = 375, which is exactly 15 rows of 25, so nothing is dropped.
      this.hListFull = HEIGHT - 38;
      this.hListFull = this.hListFull/this.H_CELL_LIST * this.H_CELL_LIST;
      // ListCells
      this.cellPlaylistEdit = new ListCellPlaylistEdit(this.gui);
      // background panel
      this.backPanel = new GUIPanel(this.gui);
      // Components are built hidden and drawn once; setComponentsVisible later shows or hides them
      // together.
      this.backPanel.init("edit_plist_bg.png", this.x0, this.y0, this.z, WIDTH, HEIGHT, 0, false, this.display);
      this.backPanel.setVisible(false);
      this.backPanel.draw();
      // header Playlist name
      this.headerLabel = new GUILabel(this.gui);
      this.headerLabel.setBackColor(GUI.GraphicLib.RGB(0xff,0xff,0xff));
      this.headerLabel.init("playlist", this.x0+207, this.y0+7, z,  455, 26, 0);
      this.headerLabel.setTextColor(GUI.GraphicLib.RGB(47,48,65));
      this.headerLabel.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 24));
      this.headerLabel.setHorizAlign(0); // left
      this.headerLabel.setVisible(false);
      this.headerLabel.draw();
      // SongList
      this.playlistGuiList = new GUICursorList(this.gui, this.cellPlaylistEdit, GUIScrollList.ScrollType.Vertical);
      this.playlistGuiList.setBorderSize(0, 15, 0, 5);
      this.playlistGuiList.setCellLength(this.H_CELL_LIST);
      // The list starts at full height. showPlaylistSongs shrinks it to hListHalf when a playlist
      // is loaded.
      this.playlistGuiList.init(0x61C6ED, this.x0, this.y0 + 38 + 5, this.z,  this.wList, this.hListFull, this.display);
      this.playlistGuiList.enableMouseDownEvent();
      this.playlistGuiList.setVisible(false);
      this.playlistGuiList.draw();
      // Registers the list under the "plSongs" help key.
      Program.help.add(this.playlistGuiList, "plSongs");
      // Arrow Up
      this.arrowUp = new GUIPanel(this.gui);
      // The up arrow sits at the top of the list area, at the left edge.
      this.arrowUp.init("edit_scroll_up.png", this.x0, this.y0 + 38 + 5, z, 14, 8, 1, true, this.display);
      this.arrowUp.setVisible(false);
      this.arrowUp.draw();
      // Arrow Down
      this.arrowDw = new GUIPanel(this.gui);
      // The down arrow is placed from hListHalf, the height the list takes once songs are shown.
      this.arrowDw.init("edit_scroll_dn.png", this.x0, this.y0 + 38 + this.hListHalf - 5, z, 14, 8, 1, true, this.display);
      this.arrowDw.setVisible(false);
      this.arrowDw.draw();
    }

    public EditPlaylistForm2(GUIController gCtrl, Engine e) : base(gCtrl, e) {
      // Components must exist before anything else, because the handlers and show logic use them.
      // The shared browser and keyboard forms come from Program.
      this.initializeComponents();
      this.browserForm = Program.browserForm;
      this.keyboardForm = Program.searchForm;
      this.currentPlaylist = null;
      this.isSongsListShown = false;
      this.isSongMoving = false;
    }

    /// <summary>
    /// Shows or hides the panel, header and list together. The arrows are handled separately by
    /// showArrowUpDw and hideComponents.
    /// </summary>
    private void setComponentsVisible(bool val) {
      this.backPanel.setVisible(val);     this.backPanel.draw();
      this.headerLabel.setVisible(val);   this.headerLabel.draw();
      this.playlistGuiList.setVisible(val);  this.playlistGuiList.draw();
    }

    /// <summary>
    /// Must be called before the form is shown. showPlaylistSongs reads the playlist only when it
    /// runs from showComponents.
    /// </summary>
    public void setPlaylist(PlayList pl) {
      this.currentPlaylist = pl;
    }

    /// <summary>
    /// Sets up the main bar labels and states, the browser and the song list, then hooks the
    /// events. The step order matters: the browser takes focus before the button states are
    /// computed for browser focus.
    /// </summary>
    protected override void showComponents() {
      base.showComponents();
      mainBarForm.AllLedOff();
      mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
      mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
      mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DEFAULT);
      mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DEFAULT);
      mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.DEFAULT);
      mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.SELECTED);
      mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DISABLED);
      mainBarForm.setButtonTitle(PanelTouch.virtualKey.KLIBRARY, "ADD");
      mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMIXER, "RENAME\nPLAYLIST");
      mainBarForm.setButtonTitle(PanelTouch.virtualKey.KCHORDS, "INSERT");
      mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMENU, "MOVE");
      mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EXIT\nEDIT");
      mainBarForm.Show();
      // library
      this.browserForm.mediaBrowser.SelectedDrive = 0;
      this.browserForm.mediaBrowser.setSongsFilter();
      this.browserForm.songListMode = BrowserForm.SONGLIST_MODE.FOLDERS;
      this.browserForm.activeWin = BrowserForm.FUNCTION_AREA.SONGLIST;
      this.browserForm.backToRoot(false);
      this.browserForm.Show();
      this.browserForm.library_setHalfScreen(false);
      this.browserForm.enableAllFilters();
      this.browserForm.disableFilters(FilterBarForm.KeyCode.ONTHEFLY);
      this.browserForm.disableFilters(FilterBarForm.KeyCode.PLAYLIST);
      setComponentsVisible(true);
      // Liste
      this.isSongsListShown = false;
      this.showPlaylistSongs();
      this.browserForm.library_SetFocus();
      // Called by hand to apply the button states for "library has focus", since setting focus
      // just above may not raise the event.
      this.browserForm_ChangedSongListFocus(this, new boolEventArgs(true));
      // These subscriptions are removed in hideComponents. Without that pairing, every new showing
      // would add another handler, and each key press would run once per handler.
      this.mainBarForm.KeyHit += new touchEventHandler(this.mainBarForm_KeyHit);
      this.playlistGuiList.setFocusOnMouseDown(true);
      this.playlistGuiList.OnFocusChanged += new GUIBase.FocusChangedEventHandler(this.playlistGuiList_OnFocusChanged);
      this.browserForm.ChangedSongListFocus += new BrowserForm.ChangedSongListFocusEventHandler(this.browserForm_ChangedSongListFocus);
      // Passes null and -1 to the playlist manager's setPlayingPlaylist.
      this.browserForm.playlistManager.setPlayingPlaylist(null, -1);
      Program.helpForm.setWindow("editPlaylist");
      mainBarForm.setHelpButton1("plAdd");
      mainBarForm.setHelpButton2("plRename");
      mainBarForm.setHelpButton3("plInsert");
      mainBarForm.setHelpButton4("plExit");
      mainBarForm.setHelpButton5("plMove");
      mainBarForm.setHelpButtonDel("plDel");
      // Starts with no insert pending.
      this.insertPlaylistPos = -1;
    }

    protected override void hideComponents() {
      base.hideComponents();
      Program.panel.LedEnter = Panel.LED_MODE.OFF;
      // Unsubscribing with a new delegate works because delegates compare equal when they have the
      // same target and method.
      this.mainBarForm.KeyHit -= new touchEventHandler(this.mainBarForm_KeyHit);
      this.playlistGuiList.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(this.playlistGuiList_OnFocusChanged);
      this.browserForm.ChangedSongListFocus -= new BrowserForm.ChangedSongListFocusEventHandler(this.browserForm_ChangedSongListFocus);
      setComponentsVisible(false);
      this.browserForm.Hide();
      mainBarForm.Hide();
      this.arrowUp.setVisible(false);
      this.arrowDw.setVisible(false);
      this.arrowUp.draw();
      this.arrowDw.draw();
    }

    /// <summary>
    /// Item delegate for the list. It maps a row index to the SongInfos of that playlist entry via
    /// its path, and returns null for an index out of range.
    /// </summary>
    private object getPlaylistSongAtIndex(int i) {
      if (i >= 0 && i < this.currentPlaylist.Items.Count) {
        PlayListItem plItem = (PlayListItem)this.currentPlaylist.Items[i];
        SongInfos songInfos = this.browserForm.playlistManager.getSongInfos(plItem.path);
        return songInfos;
      }
      else return null;
    }

    /// <summary>
    /// Runs only when the flag is clear and a playlist is set. With no playlist the flag is still
    /// set, and the list stays as it was.
    /// </summary>
    private void showPlaylistSongs() {
      if (!this.isSongsListShown) {
        this.isSongsListShown = true;
        if (this.currentPlaylist != null) {
          this.headerLabel.setText(this.currentPlaylist.Name);
          this.headerLabel.draw();
          this.playlistGuiList.clear();
          // Shrinks the list to half height and sets the row count; rows are then pulled lazily
          // through the item delegate.
          this.playlistGuiList.setSize(this.wList, this.hListHalf);
          this.playlistGuiList.setItemsCount(this.currentPlaylist.nItems);
          this.playlistGuiList.setItemDelegate(new ListItemDelegate(this.getPlaylistSongAtIndex));
          this.playlistGuiList.setCellType(this.cellPlaylistEdit);
          this.playlistGuiList.setFocus();
          this.playlistGuiList.draw();
          // The background is cut to a height of 174 to match the shorter list.
          this.backPanel.setSize(WIDTH, 174);
          this.backPanel.draw();
          this.showArrowUpDw();
        }
      }
    }

    /// <summary>
    /// Callback from the keyboard form. On confirm, the typed text becomes the name, is saved and
    /// shown in the header. On cancel, only the keyboard is closed.
    /// </summary>
    private void keyboardDispose_renamePl(bool ok) {
      if (ok) {
        string newName = this.keyboardForm.getSearchString();
        this.currentPlaylist.Name = newName;
        this.currentPlaylist.Save();
        this.headerLabel.setText(this.currentPlaylist.Name);
        this.headerLabel.draw();
      }
      this.keyboardForm.Hide();
    }

    /// <summary>
    /// Appends a song if the file passes the integrity check, saves, then scrolls to and selects
    /// the new last row. A failed check shows a load error instead. Arrows are redrawn in both
    /// cases.
    /// </summary>
    public void addSongToCurrentPlaylist(SongInfos si) {
      if (this.currentPlaylist != null) {
        if (ExtractInterface.CheckIntegrityOfFile(si)) {
          this.currentPlaylist.AddItem(si.path);
          this.currentPlaylist.Save();
          this.playlistGuiList.clear();
          if (this.currentPlaylist.nItems > 0) {
            this.playlistGuiList.setItemsCount(this.currentPlaylist.nItems);
            // For example, after adding a fourth song nItems is 4, so index 3 is scrolled to and
            // selected.
            this.playlistGuiList.scrollToItem(this.currentPlaylist.nItems - 1);
            this.playlistGuiList.selectItemByIndex(this.currentPlaylist.nItems - 1);
          }
        }
        else {
          this.messageBox.ShowErrorLoadingFile(si.titolo);
        }
        this.showArrowUpDw();
      }
    }

    /// <summary>
    /// Inserts at pos, then restores the previous scroll position. Selection goes to the first
    /// visible row, not to the inserted song.
    /// </summary>
    private void insertSongToCurrentPlaylistAtPos(SongInfos si, int pos) {
      if (this.currentPlaylist != null) {
        if (ExtractInterface.CheckIntegrityOfFile(si)) {
          this.currentPlaylist.InsertItem(si, pos);
          this.currentPlaylist.Save();
          // Read before clear(), which would otherwise lose the scroll position.
          int firstVisible = this.playlistGuiList.getFirstVisibleIndex();
          this.playlistGuiList.clear();
          if (this.currentPlaylist.nItems > 0) {
            this.playlistGuiList.setItemsCount(this.currentPlaylist.nItems);
            this.playlistGuiList.scrollToItem(firstVisible);
            this.playlistGuiList.selectItemByIndex(firstVisible);
          }
        }
        else
        {
          this.messageBox.ShowErrorLoadingFile(si.titolo);
        }
      }
    }

    /// <summary>
    /// Moves one entry without saving; commitMoveSong saves once move mode ends. The pointed marker
    /// follows the song only when MoveItem reports success.
    /// </summary>
    private void moveSongInCurrentPlaylist(int songPos, int newPos) {
      if (this.currentPlaylist != null) {
        if (this.currentPlaylist.MoveItem(songPos, newPos)) {
          this.playlistGuiList.setPointedItem(newPos);
          this.playlistGuiList.refresh(true);
        }
      }
    }

    /// <summary>
    /// Starts move mode on songPos. The pointed marker marks the dragged song, and every soft key
    /// except MOVE is disabled until the move is committed.
    /// </summary>
    private void beginMoveSong(int songPos) {
      if (!this.isSongMoving) {
        this.playlistGuiList.setPointedItem(songPos);
        this.isSongMoving = true;
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DISABLED);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DISABLED);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DISABLED);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU,GUIButton.States.DEFAULT);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DISABLED);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
      }
    }

    /// <summary>
    /// Ends move mode, clears the marker, saves the reordered playlist and returns the buttons to
    /// list-focus states. It does nothing when no move is in progress.
    /// </summary>
    private void commitMoveSong() {
      if (this.isSongMoving) {
        this.playlistGuiList.setPointedItem(-1);
        this.isSongMoving = false;
        if (this.currentPlaylist != null)
          this.currentPlaylist.Save();
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DISABLED);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DEFAULT);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DEFAULT);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU,GUIButton.States.DEFAULT);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DISABLED);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
      }
    }

    /// <summary>
    /// Deletes an in-range index, saves and keeps the scroll position. Selection stays on the same
    /// index, or moves to the previous one if the last row was deleted.
    /// </summary>
    private void deleteSongInPlaylist(int songPos) {
      if (this.currentPlaylist != null && songPos >= 0 && songPos < this.currentPlaylist.Items.Count) {
        this.currentPlaylist.deleteItem(songPos);
        this.currentPlaylist.Save();
        int firstVisible = this.playlistGuiList.getFirstVisibleIndex();
        this.playlistGuiList.clear();
        this.playlistGuiList.setItemsCount(this.currentPlaylist.nItems);
        if (this.currentPlaylist.nItems > 0) {
          this.playlistGuiList.scrollToItem(firstVisible);
          // Example: with 5 songs, deleting index 4 leaves nItems 4. Since 4 is not below 4, index
          // 3 is selected.
          if (songPos < this.currentPlaylist.nItems) {
            this.playlistGuiList.selectItemByIndex(songPos);
          }
          else {
            this.playlistGuiList.selectItemByIndex(songPos - 1);
          }
        }
      }
    }

    /// <summary>
    /// Runs when the library gains focus. Normally ADD and RENAME work; while an insert is pending,
    /// only INSERT is enabled, so the user can just finish it.
    /// </summary>
    private void browserForm_ChangedSongListFocus(object sender, boolEventArgs e) {
      if (e.Ok) {
        if (this.insertPlaylistPos == -1) {
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DEFAULT);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DISABLED);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU,GUIButton.States.DISABLED);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DISABLED);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
        }
        else {
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DISABLED);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DISABLED);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DEFAULT);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU,GUIButton.States.DISABLED);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DISABLED);
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
        }
        Program.panel.LedEnter = Panel.LED_MODE.ON;
      }
    }

    /// <summary>
    /// Gaining list focus enables the list actions. Any focus change, gained or lost, also ends a
    /// pending move through commitMoveSong, which does nothing when no move is on.
    /// </summary>
    private void playlistGuiList_OnFocusChanged(object sender, bool focus) {
      if (focus) {
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DISABLED);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DEFAULT);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DEFAULT);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU,GUIButton.States.DEFAULT);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DISABLED);
        this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
        Program.panel.LedEnter = Panel.LED_MODE.ON;
      }
      this.commitMoveSong();
    }

    /// <summary>
    /// The rotary value is routed to whichever list has focus. In move mode the song is swapped
    /// with its neighbour before the cursor moves. Example: at index 3, value -1 calls MoveItem(3,
    /// 2), then the cursor goes to 2.
    /// </summary>
    protected override void encoderChanged(int value) {
      if (playlistGuiList.hasFocus()) {
        int songPos = this.playlistGuiList.getSelectedItemIndex();
        if (value < 0) {
          if (this.isSongMoving)
            this.moveSongInCurrentPlaylist(songPos, songPos - 1);
          this.playlistGuiList.moveCursorBkw();
        }
        else if (value > 0) {
          if (this.isSongMoving)
            this.moveSongInCurrentPlaylist(songPos, songPos + 1);
          this.playlistGuiList.moveCursorFrw();
        }
        this.showArrowUpDw();
      }
      else if (browserForm.library_hasFocus()) {
        browserForm.scrollCurrentList(value);
      }
      else {
        base.encoderChanged(value);
      }
    }

    /// <summary>
    /// Each case marks its button SELECTED while it runs and resets it afterwards, except EXIT,
    /// which hides the form, and DELETE, which changes no button state.
    /// </summary>
    protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e) {
      base.mainBarForm_KeyHit(sender, e);
      switch (e.Code) {
        case PanelTouch.virtualKey.KLIBRARY:
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);
            // ADD only applies to a file row selected in the library with no insert pending.
            // Folders and pending inserts are ignored.
            if (this.browserForm.library_hasFocus()) {
              SongInfos si = this.browserForm.selectedItem;
              if (si.type == EntryType.File) {
                if (this.insertPlaylistPos == -1) { // normal add song
                  this.addSongToCurrentPlaylist(si);
                }
              }
            }
            this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
            break;
        case PanelTouch.virtualKey.KMIXER:
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.SELECTED);
          // Opens the keyboard prefilled with the current name; keyboardDispose_renamePl handles
          // the result.
          this.keyboardForm.setTitleString("PLAYLIST NAME:");
          this.keyboardForm.setDisposeDelegate(new KeyboardDisposeDelegate(this.keyboardDispose_renamePl));
          this.keyboardForm.setSearchString(this.currentPlaylist.Name);
          this.keyboardForm.Show();
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DEFAULT);
          break;
        case PanelTouch.virtualKey.KCHORDS:
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.SELECTED);
          if (this.playlistGuiList.hasFocus()) {
            if (this.insertPlaylistPos == -1) {
              // First INSERT press, from the list: remember the selected index, mark it and move
              // focus to the library to choose a song.
              this.insertPlaylistPos = this.playlistGuiList.getSelectedItemIndex();
              this.playlistGuiList.setPointedItem(this.insertPlaylistPos);
              this.browserForm.library_SetFocus();
            }
          }
          else if (this.browserForm.library_hasFocus() && this.insertPlaylistPos >= 0) {
            SongInfos si = this.browserForm.selectedItem;
            if (si.type == EntryType.File) {
              this.insertSongToCurrentPlaylistAtPos(si, this.insertPlaylistPos);
            }
            this.insertPlaylistPos = -1;
            this.playlistGuiList.setPointedItem(this.insertPlaylistPos);
            this.browserForm_ChangedSongListFocus(this, new boolEventArgs(true));
          }
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DEFAULT);
          break;
        case PanelTouch.virtualKey.KMENU:
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU,GUIButton.States.SELECTED);
          // MOVE toggles: the first press starts moving the selected song, and the second commits
          // it.
          if (this.playlistGuiList.hasFocus() && this.isSongsListShown) {
            if (this.isSongMoving) {
              this.commitMoveSong();
            }
            else {
              this.beginMoveSong(this.playlistGuiList.getSelectedItemIndex());
            }
          }
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU,GUIButton.States.DEFAULT);
          break;
        // EXIT EDIT leaves this form and goes back to the main form.
        case PanelTouch.virtualKey.KADD2ONTHEFLY:
          this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.SELECTED);
          this.Hide();
          Program.showMainForm();
          break;
        // DELETE removes the selected list row. deleteSongInPlaylist ignores an out-of-range
        // index.
        case PanelTouch.virtualKey.KDELETE:
          if (this.isSongsListShown) {
            this.deleteSongInPlaylist(this.playlistGuiList.getSelectedItemIndex());
          }
          break;
      }
    }

    /// <summary>
    /// The INS key shows file or folder info for the library selection, unless the info area is
    /// already open.
    /// </summary>
    protected override void keyInsPressed() {
      if (this.browserForm.isVisible() && this.browserForm.library_hasFocus() && this.browserForm.activeWin != BrowserForm.FUNCTION_AREA.INFOS) {
        SongInfos si = this.browserForm.selectedItem;
        if (si.type == EntryType.File) {
          this.browserForm.ShowInfos(this.browserForm.selectedItem);
        } else if (si.type == EntryType.Directory) {
          this.browserForm.ShowFolderInfos(this.browserForm.selectedItem);
        }
      }
    }

    /// <summary>
    /// In the library, ENTER on a file acts as ADD, or as the second INSERT press when an insert is
    /// pending; on a folder it opens it. In the list, ENTER acts as MOVE.
    /// </summary>
    protected override bool keyEnterPressed() {
      if (base.keyEnterPressed()) return true;
      else if (this.browserForm.library_hasFocus()) {
        SongInfos si = this.browserForm.selectedItem;
        if (si.type == EntryType.File) {
          if (this.insertPlaylistPos == -1) {
            // Handlers are invoked with a built event, so the key logic lives in one place.
            this.mainBarForm_KeyHit(this, new virtualKeybEventArgs(PanelTouch.virtualKey.KLIBRARY));
          }
          else {
            this.mainBarForm_KeyHit(this, new virtualKeybEventArgs(PanelTouch.virtualKey.KCHORDS));
          }
        } else {
          this.browserForm.enter();
        }
        return true;
      }
      else if (this.playlistGuiList.hasFocus()) {
        // ENTER in the list toggles move mode, the same as the MOVE key.
        this.mainBarForm_KeyHit(this, new virtualKeybEventArgs(PanelTouch.virtualKey.KMENU));
        return true;
      }
      return false;
    }

    /// <summary>
    /// ESC closes the keyboard first, then library info; otherwise it leaves the form. It reports
    /// the key as handled in each branch.
    /// </summary>
    protected override bool keyEscPressed() {
      if (base.keyEscPressed()) return true;
      else if (this.keyboardForm.isVisible()) {
        this.keyboardForm.Hide();
        return true;
      }
      else if (this.browserForm.isVisible() && this.browserForm.library_hasFocus() && this.browserForm.activeWin == BrowserForm.FUNCTION_AREA.INFOS) {
        this.browserForm.esc();
        return true;
      }
      else {
        this.Hide();
        Program.showMainForm();
        return true;
      }
    }

    /// <summary>
    /// Up and down keys are turned into encoder steps of -1 and +1, so they also drive move mode.
    /// </summary>
    protected override bool keyUpPressed() {
      if (base.keyUpPressed()) return true;
      this.encoderChanged(-1);
      return true;
    }

    protected override bool keyDownPressed() {
      if (base.keyDownPressed()) return true;
      this.encoderChanged(1);
      return true;
    }

    /// <summary>
    /// Plays the selected song from whichever list has focus. Replaying the file already loaded
    /// resumes it if paused, or restarts it otherwise.
    /// </summary>
    protected override void keyPlayPressed() {
      SongInfos si = new SongInfos();
      if (this.playlistGuiList.hasFocus()) {
        si = (SongInfos)this.playlistGuiList.getSelectedItem();
      }
      else if (this.browserForm.library_hasFocus()) {
        si = this.browserForm.selectedItem;
      }
      if (si.type == EntryType.File) {
        Program.CurrentSongInfo = si;
        this.engine.actualPath = si.path;
        // Compares paths to tell replay of the loaded song from a new song.
        if (this.engine.actualPath == this.engine.playPath && this.engine.isPlaying) {
          if (this.engine.isPause) this.engine.DoContinue();
          else this.engine.DoRestart();
        }
        else {
          this.engine.DoPlay();
        }
      }
    }

    /// <summary>
    /// Search is refused while the database is empty or still being analysed, with a warning in
    /// each case, and is skipped on the on-the-fly drive.
    /// </summary>
    protected override void keySearchPressed() {
      if (this.browserForm.isVisible() && Program.getDriveType() != DriveType.OnTheFly) {
        if (Program.isDatabaseEmpty())
          this.messageBox.ShowModal("Warning", "The database is empty.\nPlease click Setup->Database->HardDisk", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
        else if (Program.isReadyForSearch()) {
          this.browserForm.toggleSearchForm();
        }
        else {
          this.messageBox.ShowModal("Search not complete", "Warning!\nStill analizing archive\nSearch is not complete", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING); 
        }
      }
    }

    /// <summary>
    /// Example: with first visible 0, last visible 4 and 10 items (last index 9), the up arrow is
    /// hidden and the down arrow is shown.
    /// </summary>
    private void showArrowUpDw() {
      int firstVisibleIndex = this.playlistGuiList.getFirstVisibleIndex();
      int lastVisibleIndex = this.playlistGuiList.getLastVisibleIndex();
      int lastIndex = this.playlistGuiList.getItemsCount() - 1;
      bool drawArrowUp = (firstVisibleIndex > 0);
      this.arrowUp.setVisible(drawArrowUp);
      this.arrowUp.draw();
      bool drawArrowDw = (lastVisibleIndex < lastIndex);
      this.arrowDw.setVisible(drawArrowDw);
      this.arrowDw.draw();
    }

  }
}
