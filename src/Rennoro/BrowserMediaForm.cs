/*
 * Runs a media browser screen with four cursor lists for images, videos, the slideshow, and a
 * shared list used for search results and import. Only one list is shown and focused at a time,
 * and activeWin chooses which. Filter-bar keys and drive events call the Build_Show*List methods.
 * These size a list from the MediaBrowser folder content, the slideshow or mixedList, restore a
 * saved ListIndex and pass the list to ShowLibrary. Each list's Selected event stores the chosen
 * SongInfos in selectedItem, and play, enter, stop and delete then act on it according to
 * activeWin. showComponents attaches the filter-bar, drive and video-status handlers and
 * hideComponents detaches them, so the two must be called in pairs.
 */
using System;
using System.Drawing;
using System.Collections;
using GUI;
using System.IO;
using System.Threading;
using System.Collections.Generic;

namespace Rennoro {
    internal class BrowserMediaForm: GUIView	{
        #region FORM COMPONENTS

        public FilterBarMediaForm filterBarForm;
        protected InfoForm infoForm;
        protected FolderInfo folderInfo;
        protected SearchForm searchForm;
        protected HeaderListsMediaForm headerListForm;
        public MediaBrowser mediaBrowser;
        /// <summary>
        /// Its HasDbInfo flag decides whether the image and video rows are built with database
        /// info.
        /// </summary>
        protected Database database;
        protected ArrayList songList;
        /// <summary>
        /// Backing store of the search result list. InitializeMixedList and doSearchOp replace it
        /// as a whole, and getMixedAtIndex indexes into it directly.
        /// </summary>
        protected ArrayList mixedList;
        protected MessageBoxForm messageBox;
        /// <summary>
        /// Every list selection overwrites this with the first visible and selected indices.
        /// Slideshow edits and deletes rebuild their list at this position, and SelectLibraryItem
        /// assigns it into videoIndex and mixedIndex.
        /// </summary>
        private ListIndex lastPos = new ListIndex ();
        /// <summary>
        /// When set, filter-bar key presses also retitle, and possibly disable, the main bar's
        /// on-the-fly button.
        /// </summary>
        public bool isMainForm;
        /// <summary>
        /// NONE means nothing is open. PAUSE is set after enterVideo opens a file or after stop
        /// pauses a running video. PLAY is set while it runs. playVideo and stop move between these
        /// states, and a PLAY_STATUS.INIT event resets the status to NONE.
        /// </summary>
        public VideoStatus videoStatus = VideoStatus.NONE;
        /// <summary>
        /// These are the saved positions that rebuildList and the filter-bar keys restore. Only
        /// videoIndex and mixedIndex are reassigned later, by SelectLibraryItem.
        /// </summary>
        ListIndex slideIndex   = new ListIndex ();
        ListIndex imageIndex   = new ListIndex ();
        ListIndex videoIndex   = new ListIndex ();
        ListIndex mixedIndex   = new ListIndex ();
        /// <summary>
        /// Holds the last confirmed search text. It stays set after the keyboard closes.
        /// </summary>
        protected String searchString = "";
        private Slideshow slideshow;
        /// <summary>
        /// When true, the slideshow list is in move mode. ENTER toggles it, and while it is set a
        /// scroll also moves the selected image inside the slideshow.
        /// </summary>
        private Boolean scambio;
        private PlayList selectedPlaylist;
        
        public SONGLIST_MODE songListMode = SONGLIST_MODE.FOLDERS;
        /// <summary>
        /// Decides which list is shown and how play, enter, stop, delete and scrolling behave.
        /// INFOS is entered by the Show*Infos methods and left by ESC, which restores
        /// prevActiveWin.
        /// </summary>
        public FUNCTION_AREA activeWin = FUNCTION_AREA.IMAGES;
        private Engine engine;
        /// <summary>
        /// Holds the last item reported by a list's Selected event. Play, enter, delete and the
        /// import copy all read it.
        /// </summary>
        public SongInfos selectedItem = new SongInfos();
        protected Boolean isFromSearch = false;
        /// <summary>
        /// These are saved when an info view opens, so ESC can return to the previous area and
        /// header text.
        /// </summary>
        private String prevListHeader;
        private FUNCTION_AREA  prevActiveWin;
        private DriveType prevDriverType;

        /// <summary>
        /// Panel drawn behind the lists. It is resized to 591x239 in half-screen mode and to
        /// 591x413 in full-screen mode.
        /// </summary>
        protected GUI.GUIPanel backgroundLists;
        private GUI.GUICursorList guiListVideo;
        private GUI.GUICursorList guiListSlide;
        protected GUI.GUICursorSongList guiListMixed;
        /// <summary>
        /// Layout values filled in by initializeComponents. The list heights are rounded down to
        /// whole rows.
        /// </summary>
        private int xLists;
        private int yListHalf;
        private int yListFull;
        private int hListsHalf;
        private int hListsFull;
        private int ySourcesHigh;
        private int ySourcesLow;
        /// <summary>
        /// One cell renderer instance is shared by all four lists.
        /// </summary>
        private ListCellSearch cellSearch;

        /// <summary>
        /// The lists fill the width right of the filter bar, starting at X_BACK_LIST, where the bar
        /// ends.
        /// </summary>
        private int  W_LISTS = 800 - (FilterBarForm.WIDTH + 121);
        /// <summary>
        /// Row height, which is also the unit that the list heights are rounded to.
        /// </summary>
        private int H_CELL_LIST = 28;
        private int X_BACK_LIST = FilterBarForm.WIDTH;
        private uint backColor = 0xa9a9a9;
        /// <summary>
        /// Holds every list registered by InitGuiListHalfWindow. ShowLibrary and the full/half
        /// screen resizers iterate it, so a list missing from it is never resized, hidden or
        /// focused by them.
        /// </summary>
        private ArrayList guiListContainer = new ArrayList ();
        private int zLevelList = 1;

        
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// initializeComponents creates the four GUI lists, so it has to run before the delegate
        /// and event wiring below touches them.
        /// </summary>
        public BrowserMediaForm (GUIController gui, MediaBrowser mb, Database db) : base (gui){
            initializeComponents ();
     
            mixedList = new ArrayList();
            songList = new ArrayList();
            // Rows are fetched on demand through this delegate. setItemsCount only says how many
            // rows exist, and each visible row is then requested by index.
            guiListImage.setItemDelegate (new ListItemDelegate (getImageAtIndex));
      
            guiListImage.setItemsCount (0);
            guiListImage.draw ();
            
            guiListVideo.setItemDelegate (new ListItemDelegate (getVideoAtIndex));
            guiListVideo.setItemsCount (0);
            guiListSlide.setItemDelegate (new ListItemDelegate (getSlideAtIndex));
            guiListSlide.setItemsCount (0);
            
            guiListMixed.setItemDelegate (new ListItemDelegate (getMixedAtIndex));
            // mixedList was created just above, so this sets a count of 0.
            guiListMixed.setItemsCount (mixedList.Count);
            
            /* add event handler */
            guiListImage.Selected += new SelectedSongHandler (list1_Selected);
            // The video, mixed and slideshow lists share the image list's selection handler.
            // SelectLibraryItem uses activeWin, not the sender, to decide what to store.
            guiListVideo.Selected += new SelectedSongHandler (list1_Selected);
            guiListMixed.Selected += new SelectedSongHandler (list1_Selected);
            guiListSlide.Selected += new SelectedSongHandler (list1_Selected);

            // Pressing an item in any list runs the same action as ENTER on that item.
            guiListImage.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiList_OnMouseDown);
            guiListMixed.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiList_OnMouseDown);
            guiListVideo.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiList_OnMouseDown);
            guiListSlide.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiList_OnMouseDown);
            
            /* copy db and mb object */
            database = db;
            // The image, video and import delegates dereference mediaBrowser and database. All
            // item counts set before this point are 0, so no row is requested earlier.
            mediaBrowser = mb;
            
            slideshow = new Slideshow ();
            
            prevDriverType = DriveType.Internal;
        }
        #endregion SONGLISTFORM

        #region SET METHODS COMPONENTS
        /// <summary>
        /// Only the first non-null form is accepted and later calls are ignored. This keeps the
        /// KeyHit handler from being attached twice and the slideshow from being rebound.
        /// </summary>
        public void setHeaderListForm (HeaderListsMediaForm headerList)
        {
            if((headerListForm == null) && (headerList != null)){
                headerListForm = headerList;
                headerListForm.KeyHit += new touchEventHandler (headerListForm_KeyHit);
                headerListForm.setSlideshow(slideshow);
            }
        }
        public void setFilterBarForm (FilterBarMediaForm f){
            filterBarForm = f;
        }

        public void SetEngine(Engine en)
        {
            engine = en;
        }
        public void SetMessageBoxForm(MessageBoxForm msgf)
        {
            messageBox = msgf;
        }        
        /// <summary>
        /// The dispose delegate makes doSearchOp run when the keyboard closes. The keyboard is
        /// handed only to info forms that already exist, and SetInfoForm does not do this itself,
        /// so SetInfoForm has to be called first.
        /// </summary>
        public void SetSearch(SearchForm sch)
        {
            searchForm = sch;
            searchForm.setTitleString ("SEARCH:");
            searchForm.setDisposeDelegate (new KeyboardDisposeDelegate (doSearchOp));
            if(infoForm != null){
                infoForm.setKeyboard(searchForm);
            }
            if(folderInfo != null){
                folderInfo.setKeyboard(searchForm);
            }

        }

        /// <summary>
        /// fi must not be null. Its title label is made clickable, and a press opens the folder
        /// keyboard prefilled with the current title (see gText_OnMouseDown).
        /// </summary>
        public virtual void SetInfoForm(InfoForm nf, FolderInfo fi) {
            infoForm = nf;
            folderInfo = fi;
            folderInfo.labTitle_val.enableMouseDownEvent();
            folderInfo.labTitle_val.OnMouseDown += new GUIBase.MouseDownEventHandler(gText_OnMouseDown);
        }
        #endregion METODI DI SET    

        #region LIST MANAGEMENT METHODS
        GUI.GUICursorList guiListImage;
        private void list1_Selected (Object sender, SelectedEventArgs e) {
            SelectLibraryItem (e.selectedObject, e.selectedIndex, e.firstIndex);
        }
        /// <summary>
        /// IMPORT shares the mixed list with search results. INFOS has no list and returns null,
        /// which callers check before using the result.
        /// </summary>
        public GUI.GUICursorList getGUIListActive (){
            switch (activeWin){
                case FUNCTION_AREA.IMAGES:       return guiListImage; 
                case FUNCTION_AREA.VIDEO:        return guiListVideo;
                case FUNCTION_AREA.SLIDESHOW:    return guiListSlide; 
                case FUNCTION_AREA.ALL_TYPE_ENTRY: return guiListMixed;
                case FUNCTION_AREA.IMPORT:       return guiListMixed;
            }
            return null;
        }
        
        /// <summary>
        /// Replaces the backing list but sets the row count to 0. The new items appear only after
        /// Build_ShowMixedList sets the count from mixedList.Count.
        /// </summary>
        public void InitializeMixedList(ArrayList listBoxSongs){
            mixedList = listBoxSongs;
            guiListMixed.clear ();
            guiListMixed.setItemsCount (0);
            guiListMixed.draw ();
        }
        
        /// <summary>
        /// The image and video rows read the same MediaBrowser folder content. Which files it holds
        /// depends on the filter and root scanned last.
        /// </summary>
        protected object getImageAtIndex (int i) {
            return mediaBrowser.FileInfoFromIndex (i, database.HasDbInfo);
        }

        public object getVideoAtIndex (int i) {
            return mediaBrowser.FileInfoFromIndex (i, database.HasDbInfo);
        }
        public object getSlideAtIndex (int i) {
            return slideshow.getImage (i);
        }
        public object getMixedAtIndex (int i) {
            return mixedList [i];
        }
        /// <summary>
        /// Used only by the import view. It asks MediaBrowser for the entry without database info.
        /// </summary>
        public object getImportAtIndex (int i) {
            return mediaBrowser.FileInfoFromIndex (i, false);
        }

        /// <summary>
        /// Clearing before setting the count drops rows from the previous content. n is returned
        /// unchanged.
        /// </summary>
        public int AddItems2ImageList (int n) {
            guiListImage.clear ();
            guiListImage.setItemsCount (n);
            return n;
        }

        public int AddItems2SlideList (int n) {
            guiListSlide.clear ();
            guiListSlide.setItemsCount (n);
            return n;
        }

        public int AddItems2VideoList (int n) {
            guiListVideo.clear ();
            guiListVideo.setItemsCount (n);
            return n;
        }

        public int AddItems2MixedList (int n) {
            guiListMixed.clear ();
            guiListMixed.setItemsCount (n);
            return n;
        }

        public int AddEntry2MixList (int n) {
            guiListMixed.clear ();
            guiListMixed.setItemsCount (n);
            return n;
        }
        
        public void AddItemsVideo2List () {
            if (database.fastartistDB == null)
                return;
            
            guiListVideo.clear ();
            guiListVideo.setItemsCount (10);
        }
        
        public void AddItemsImage2List () {
            guiListImage.clear ();
            guiListImage.setItemsCount (10);
        }
        
        public void AddItemsSlide2List () {
            guiListSlide.clear ();
            guiListSlide.setItemsCount (10);
        }
        
        /// <summary>
        /// INFOS always counts as focused even though no list is shown. Every other area reports
        /// the focus state of its own list.
        /// </summary>
        public bool library_hasFocus () {
            switch (activeWin) {
                case FUNCTION_AREA.IMAGES:
                if (guiListImage.hasFocus ()) return true;
                else return false;
                case FUNCTION_AREA.VIDEO:
                if (guiListVideo.hasFocus ()) return true;
                else return false;
                case FUNCTION_AREA.SLIDESHOW:
                if (guiListSlide.hasFocus ()) return true;
                else return false;
                case FUNCTION_AREA.ALL_TYPE_ENTRY:
                if (guiListMixed.hasFocus ()) return true;
                else return false;
                case FUNCTION_AREA.IMPORT:
                if (guiListMixed.hasFocus ()) return true;
                else return false;
                case FUNCTION_AREA.INFOS:
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// IMPORT and INFOS are not handled, so this call gives nothing focus in those areas.
        /// </summary>
        public void library_SetFocus () {
            switch (activeWin) {
                case FUNCTION_AREA.IMAGES:
                guiListImage.setFocus ();
                break;
                
                case FUNCTION_AREA.VIDEO:
                guiListVideo.setFocus ();
                break;
                
                case FUNCTION_AREA.SLIDESHOW:
                guiListSlide.setFocus ();
                break;
                
                case FUNCTION_AREA.ALL_TYPE_ENTRY:
                guiListMixed.setFocus ();
                break;
            }
        }
        
        /// <summary>
        /// True for every area except IMPORT.
        /// </summary>
        public Boolean isSearchList {
            get {
                if (activeWin == FUNCTION_AREA.VIDEO)
                    return true;
                if (activeWin == FUNCTION_AREA.IMAGES)
                    return true;
                if (activeWin == FUNCTION_AREA.ALL_TYPE_ENTRY)
                    return true;
                if (activeWin == FUNCTION_AREA.INFOS)
                    return true;
                if (activeWin == FUNCTION_AREA.SLIDESHOW)
                    return true;
                return false;
            }
        }
        
        /// <summary>
        /// Moves the cursor one step per unit of n, capped at five steps per call. For example, n =
        /// -8 moves back five rows and n = 0 does nothing.
        /// </summary>
        public void scrollList (int n, GUI.GUICursorList list) {
            for (int a = 0; a < Math.Abs (n) && (a < 5); a++) {
                            if (n > 0)
                                list.moveCursorFrw ();
                            else
                                list.moveCursorBkw ();
                        }
        }

        /// <summary>
        /// Each Scroll*List method ignores input unless its own list belongs to the active area.
        /// The mixed list accepts both the search and the import area.
        /// </summary>
        public void ScrollVideoList (int n) {
            if (activeWin != FUNCTION_AREA.VIDEO)
                return;
            scrollList (n, guiListVideo);
        }
        
        public void ScrollImageList (int n) {
            if (activeWin != FUNCTION_AREA.IMAGES)
                return;
            scrollList (n, guiListImage);
        }
        
        public void ScrollMixedList (int n) {
            if ((activeWin != FUNCTION_AREA.ALL_TYPE_ENTRY) && (activeWin != FUNCTION_AREA.IMPORT))
                return;
            scrollList (n, guiListMixed);
        }
        

        public void ScrollSlideshowList (int n) {
            if (activeWin != FUNCTION_AREA.SLIDESHOW)
                return;
            // In move mode the selected image is moved by n only if the target index stays within
            // 0..count-1. With 4 images, selected index 3 and n = 1 nothing is reordered, but the
            // cursor move below still runs.
            if((scambio) && (((guiListSlide.getSelectedItemIndex() + n) < slideshow.getImageNum()) && ((guiListSlide.getSelectedItemIndex() + n) >= 0))) {
                slideshow.changeImagePosition(guiListSlide.getSelectedItemIndex(), n);
                // The list is rebuilt from the reordered slideshow at lastPos, and the playing
                // marker is then moved onto the image's new row.
                Build_ShowSlideList(lastPos);
                guiListSlide.setPointedItem(guiListSlide.getSelectedItemIndex()+n);
            }
            
            scrollList (n, guiListSlide);
        }
        
        /// <summary>
        /// Does nothing while the form is hidden. Every registered list gets the full-height
        /// geometry, and then the child forms switch mode. When redrawList is set, the active list
        /// scrolls back to its selection and takes focus.
        /// </summary>
        public void library_setFullScreen (bool redrawList) {
            if (!visible)
                return;
            foreach (GUI.GUICursorList l in guiListContainer) {
                l.setSize (W_LISTS, hListsFull);
                l.setPos (xLists, yListFull);
            }            
            backgroundLists.setSize(591, 413);
            backgroundLists.setPos(xLists, 67);
            backgroundLists.draw();
            filterBarForm.setFullScreen ();
            headerListForm.setFullScreen ();
            infoForm.setFullScreen ();
            folderInfo.setFullScreen();

            backgroundLists.draw();
            if (redrawList) {
                GUICursorList list = getGUIListActive ();
                if (list != null) {
                    list.scrollToItem(list.getSelectedItemIndex());
                    list.setFocus ();
                }
            }
        }
        
        /// <summary>
        /// Mirror of library_setFullScreen for the lower half. Here the active list is refocused
        /// before the header form changes mode.
        /// </summary>
        public void library_setHalfScreen (bool redrawList) {
            if (!visible)
                return;
            foreach (GUI.GUICursorList l in guiListContainer) {
                l.setSize (W_LISTS, hListsHalf);
                l.setPos (xLists, yListHalf);
            }

            backgroundLists.setSize(591, 239);
            backgroundLists.setPos(xLists, 241);
            backgroundLists.draw();
            
            filterBarForm.setHalfScreen ();
            infoForm.setHalfScreen ();
            folderInfo.setHalfScreen ();
            if (redrawList) {
                GUICursorList list = getGUIListActive ();
                if (list != null) {
                    list.scrollToItem(list.getSelectedItemIndex());
                    list.setFocus ();
                }
            }
          
            headerListForm.setHalfScreen ();
            backgroundLists.draw();
        }
        #endregion GESTIONE LISTE
        #region  METHODS        
        
        public PlayList getSelectedPlaylist()
        {
            return selectedPlaylist;
        }
        
        public void setSelectedPlaylist(PlayList pl)
        {
            selectedPlaylist = pl;
        }
        
        public Boolean isSearchActive() {
            return searchForm.isVisible ();
        }
        
        /// <summary>
        /// Acts only on a file entry in the image list. The enter LED flashes and the slideshow key
        /// stays highlighted during the add, with 100 ms pauses around it. All other areas ignore
        /// the request.
        /// </summary>
        public virtual void addSelectedToSlide (){
            switch (activeWin){
                case FUNCTION_AREA.IMAGES : 
                    if (selectedItem.type != EntryType.File) break;
                    
                    Program.panel.LedEnter = Panel.LED_MODE.FLASH;
                    Thread.Sleep (100);
                    filterBarForm.SelectKey(FilterBarMediaForm.KeyCode.SLIDESHOW, true);
                    if (addItemSlideshow (selectedItem)) {
                        Thread.Sleep (100);
                    }
                    filterBarForm.SelectKey(FilterBarMediaForm.KeyCode.SLIDESHOW, false);
                    Program.panel.LedEnter = Panel.LED_MODE.OFF;
                    break;
                case FUNCTION_AREA.VIDEO  :
                case FUNCTION_AREA.SLIDESHOW : 
                case FUNCTION_AREA.ALL_TYPE_ENTRY : 
                case FUNCTION_AREA.INFOS :
                    break;
            }
        }
        
        /// <summary>
        /// From INFOS, ESC restores the saved area, rebuilds its list and puts the saved header
        /// back. From IMPORT it pops one directory level and rebuilds the import list from the top.
        /// The image area and all other areas ignore it.
        /// </summary>
        private void LibraryListsManagement_ESC () {
            switch (activeWin) {
                case FUNCTION_AREA.INFOS :
                    activeWin = prevActiveWin;
                    rebuildList();
                    SetHeaderListText(prevListHeader);
                    headerListForm.setHalfHeader();
                    break;
                    
                case FUNCTION_AREA.IMPORT :
                    Program.position.Pop();
                    Program.QuitFromSubdir();
                    Build_ShowImportList (new ListIndex (0, 0));
                    break;
                case FUNCTION_AREA.IMAGES :
                    break;
            }
        }

        /// <summary>
        /// Toggles the play button, clears the playing marker and stops playback. It then reapplies
        /// Setup.tvBkgImage and makes the karaoke TV layer visible again, so the TV shows the song
        /// background or default colour.
        /// </summary>
        public void stopSlideshow ()
        {
            headerListForm.togglePlaySlideButton();            
            guiListSlide.setPointedItem (-1);
            guiListSlide.draw();
            slideshow.stop_slideshow();
            setImage();
            Program.tvOutView.karaokeTV.setVisible(true);
            Program.tvOutView.karaokeTV.draw();

        }
        /// <summary>
        /// A PLAY_STATUS.INIT notice resets the video status to NONE and rebuilds the current list.
        /// This handler is attached only between showComponents and hideComponents.
        /// </summary>
        private void gui_videoStatusEvent (PLAY_STATUS status) {
            if (status == PLAY_STATUS.INIT) {
                videoStatus = VideoStatus.NONE;
                rebuildList ();
            }
        }

        public Boolean isPlayingSlideshow()
        {
            return slideshow.isPlaying();
        }
        
        /// <summary>
        /// Video stop works in two stages. The first call pauses a playing video. A second call
        /// closes it, sets the status to NONE and restores the sound board. In the slideshow, only
        /// a running show is stopped.
        /// </summary>
        public void stop ()
        {
            switch (activeWin){
                case FUNCTION_AREA.SLIDESHOW :
                    if (slideshow.isPlaying ()) { 
                        stopSlideshow ();
                    }
                    break;

                case FUNCTION_AREA.VIDEO :
                case FUNCTION_AREA.ALL_TYPE_ENTRY :
                    if (videoStatus == VideoStatus.PLAY) {
                        gui.play_pauseVideo ();
                        videoStatus = VideoStatus.PAUSE;
                        break;
                    }
                    else if ((videoStatus == VideoStatus.PAUSE)) {
                        gui.closeVideo();
                        videoStatus = VideoStatus.NONE;
                        engine.soundBoard.RestoreBoard ();
                    }
                    break;
                case FUNCTION_AREA.IMAGES :
                    break;
            }
            return;
        }

        /// <summary>
        /// Passing def = false attaches the image to the loaded song's configuration rather than
        /// the default one.
        /// </summary>
        public void setImageToSong ()
        {
            setImage(selectedItem.path, false);
        }

        /// <summary>
        /// def selects the target. True makes the image the default background, and false stores it
        /// in the loaded song's configuration, which requires a loaded or playing song.
        /// </summary>
        private void setImage (String filePath, Boolean def)
        {
            // An empty path skips the size check. Any other file that fails checkImageSize is
            // rescaled to 720x576 in place, because source and target are the same path.
            if((filePath != "") && !Program.checkImageSize(filePath)) {
                String s = filePath;
                Program.scaleBitmap(s,filePath,720,576);
            }
            if(def)
            {
                String actualPresetPath="";
                // When a song configuration is active, its path is saved first. The default preset
                // is loaded so tvBkgImage is set on it, and the song preset is then reloaded. The
                // TV is not redrawn on this branch.
                if(!Setup.isNotSongConfiguration()){
                    actualPresetPath = Setup.getActualPresetPath();
                    Setup.loadPresetDefault();
                    Setup.tvBkgImage = filePath;
                    Setup.loadPreset(actualPresetPath);
                } 
                else
                {
                    // Without a song configuration, the background is set and shown on the TV at
                    // once.
                    Setup.tvBkgImage = filePath;
                    setImage();
                }
            }
            else
            {
            // With no song loaded the user is informed and no image is assigned.
            if((!Program.engine.isPlaying) && (!Program.engine.isLoaded)) {
                Program.messageBox.ShowModal("Song not loaded","Load a song to associate an image.",MessageBoxForm.Mode.OK,MessageBoxForm.Icon.INFO);
                return;
            }
            
            // When no song-specific configuration exists, the active custom preset is copied next
            // to the song as a .DAT file and loaded, so the image is stored with that song.
            // File.Copy without the overwrite flag fails if that file already exists.
            if(Setup.isNotSongConfiguration()) //se non è la prima
            {
                File.Copy(Setup.getActiveCustomPresetPath(),engine.actualPath+".DAT");
                Setup.loadPreset(engine.actualPath+".DAT");
                Program.isDefaultPreset = false;
                Setup.tvBkgImage = filePath;
                setImage();
            }
            else
            {
                // With a song configuration already active, only the image path changes before the
                // TV is redrawn.
                Setup.tvBkgImage = filePath;
                setImage();
            }
            }

            
        }

        /// <summary>
        /// Applies Setup.tvBkgImage to the TV background and fade panels. An empty value falls back
        /// to the colour that Setup.tvBkgCol selects from SetupVideo.colorListBack. Both branches
        /// redraw every fade panel and rebuild the sprite font.
        /// </summary>
        private void setImage ()
        {
            if (!Setup.tvBkgImage.Equals ("") ) {
                Program.tvOutView.backgroundTV.reloadImageFromFile (Setup.tvBkgImage);
                Program.tvOutView.panelFade.reloadImageFromFile(Setup.tvBkgImage);
                Program.tvOutView.backgroundTV.draw ();
                Program.tvOutView.panelFade.draw();
                Program.tvOutView.panelFadeUp.draw();
                Program.tvOutView.panelFadeDown.draw();

                Program.tvOutView.setupSpriteFont();

            }
            else {// No image associated to song! using defaults
                Program.tvOutView.backgroundTV.setBackgroundColor (SetupVideo.colorListBack[(int)Setup.tvBkgCol]);
                Program.tvOutView.panelFade.setBackgroundColor(SetupVideo.colorListBack[(int)Setup.tvBkgCol]);
                Program.tvOutView.backgroundTV.draw();
                Program.tvOutView.panelFade.draw();
                Program.tvOutView.panelFadeUp.draw();
                Program.tvOutView.panelFadeDown.draw();
                    Program.tvOutView.setupSpriteFont();
            } 

        }
        
        public void setImageSlideshow (String filePath, int index)
        {
            // A file no longer on disk is dropped from the slideshow, and the list is rebuilt at
            // lastPos.
            if(!TestDirs.FileExists(filePath))
            {
                slideshow.deleteImage(index);
                Build_ShowSlideList(lastPos);
            }

            // Oversized slides are rescaled in place to 720x576 before being shown.
            if(!Program.checkImageSize(filePath))
            {
                String s = filePath;
                Program.scaleBitmap(s,filePath,720,576);
            }
            // The pointed row marks the slide currently on screen. The TV panels are touched only
            // when the TV view exists.
            guiListSlide.setPointedItem (index);
            guiListSlide.draw ();
            if(Program.tvOutView != null){
                    Program.tvOutView.backgroundTV.reloadImageFromFile (filePath);
                    Program.tvOutView.panelFade.reloadImageFromFile(filePath);

                Program.tvOutView.backgroundTV.draw();

                Program.tvOutView.panelFade.draw();
                Program.tvOutView.panelFadeUp.draw();
                Program.tvOutView.panelFadeDown.draw();
                
                Program.tvOutView.setupSpriteFont();
            }

        }

        /// <summary>
        /// Refuses to run while a network download is in progress. From PAUSE it resumes. From NONE
        /// it opens selectedItem when its type is 0, first stopping a running slideshow and pausing
        /// the song engine. A return of 0 from openVideo starts playback and disables sound-board
        /// updates, and any other return shows a format error.
        /// </summary>
        private void playVideo () {
            if(Program.networkConn.Download)
            {
                messageBox.ShowModal("Error","You can't play a video while a download is in progres",MessageBoxForm.Mode.OK);
                return;
            }
            if (videoStatus == VideoStatus.PAUSE) {
                gui.play_pauseVideo ();
                videoStatus = VideoStatus.PLAY;
                return;
            } else if (videoStatus == VideoStatus.NONE) {
                SongInfos selected = selectedItem;
                if (selected.type == 0) {
                    if (slideshow.isPlaying()) {
                        stopSlideshow();
                        Thread.Sleep(200);
                    }
                    if(engine.isPlaying) {
                        engine.DoPause();
                    }

                    if (gui.openVideo(selected.path, Setup.lang) == 0) { //apertura file selezionato
                        gui.play_pauseVideo();
                        videoStatus = VideoStatus.PLAY;
                        engine.soundBoard.DisableUpdate ();
                    } else {
                        messageBox.ShowModal("Error", "Unsupported video format", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    }
                }
            }
        }

        /// <summary>
        /// The action depends on activeWin. The slideshow starts from the selected row unless it is
        /// empty or already running. The video area plays, and the image area sets the selected
        /// image as the default TV background. In the mixed list, format 5 takes the image path and
        /// 10 the video path, and other formats do nothing.
        /// </summary>
        public void play ()
        {
            switch (activeWin) {

                case FUNCTION_AREA.SLIDESHOW :
                    if (!slideshow.isPlaying()) {
                        if (guiListSlide.getItemsCount() == 0) {
                            Program.messageBox.ShowModal("Slideshow", "Add Images before playing slideshow", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                            break;
                        }
                        headerListForm.togglePlaySlideButton();
                        // Playback starts at the highlighted row, so the user can begin the show
                        // anywhere in the list.
                        slideshow.play_slideshow (guiListSlide.getSelectedItemIndex());
                        Thread.Sleep (100);
                    }
                    break;

                case FUNCTION_AREA.VIDEO :
                    playVideo ();
                    break;

                case FUNCTION_AREA.IMAGES :
                    setImage(selectedItem.path, true);
                    break;

                case FUNCTION_AREA.ALL_TYPE_ENTRY :
                    switch (selectedItem.format) {
                        case 5 :
                            headerListForm.togglePlaySlideButton();
                            guiListSlide.setPointedItem (-1);
                            guiListSlide.draw();
                            slideshow.stop_slideshow();
                            setImage(selectedItem.path, true);
                            break;
                        case 10:
                            playVideo ();
                            break;
                    }
                    break;

            } 
        }

        /// <summary>
        /// Works like playVideo but only opens the file and leaves it paused. A later play then
        /// resumes it. Nothing happens while a video is already open.
        /// </summary>
        private void enterVideo () {
            if(Program.networkConn.Download)
            {
                messageBox.ShowModal("Error","You can't play a video while a download is in progres",MessageBoxForm.Mode.OK);
                return;
            }

            if (videoStatus == VideoStatus.NONE) {
                SongInfos selected = selectedItem;
                if (selected.type == 0) {
                    if(engine.isPlaying) {
                        engine.DoPause();
                    }

                    if (gui.openVideo(selected.path,Setup.lang) == 0) { //apertura file selezionato
                        videoStatus = VideoStatus.PAUSE;
                    } else {
                        messageBox.ShowModal("Error","Unsupported video format",MessageBoxForm.Mode.OK,MessageBoxForm.Icon.ERROR);
                    }
                }
            }
        }

        /// <summary>
        /// The area decides what ENTER does. In the slideshow, entering move mode marks the
        /// selected row, and leaving it points the marker back at the slide currently shown.
        /// </summary>
        public virtual void LibraryListsManagement_ENTER () {
            switch (activeWin) {
                case FUNCTION_AREA.SLIDESHOW :
                    if(!scambio)
                    {
                        guiListSlide.setPointedItem (guiListSlide.getSelectedItemIndex ());
                        scambio = true;                        
                    }
                    else
                    {
                        scambio = false;
                        guiListSlide.setPointedItem (slideshow.getCurrentIndex());
                    }
                    break;

                case FUNCTION_AREA.VIDEO :
                    enterVideo ();
                    break;

                // A file in the image list stops a running slideshow, clears the slide marker and
                // becomes the default TV background. Directories are ignored.
                case FUNCTION_AREA.IMAGES :
                    if (selectedItem.type == EntryType.File) {
                        if (slideshow.isPlaying()) {
                            headerListForm.togglePlaySlideButton();
                            slideshow.stop_slideshow();
                        }
                        guiListSlide.setPointedItem (-1);
                        guiListSlide.draw();
                        setImage(selectedItem.path, true);
                    }
                    break;

                case FUNCTION_AREA.ALL_TYPE_ENTRY :
                    switch (selectedItem.format) {
                        case 5 :
                            if (slideshow.isPlaying()) {
                                headerListForm.togglePlaySlideButton();
                                slideshow.stop_slideshow();
                            }
                            guiListSlide.setPointedItem (-1);
                            guiListSlide.draw();
                            setImage(selectedItem.path, true);
                            break;
                        case 10:
                            enterVideo ();
                            break;
                    }
                    break;
                
                // In import mode a directory is entered after the position stack is cleared and
                // the search bar is hidden. A file is copied into the image root if its extension
                // is an image one, otherwise into the video root.
                case FUNCTION_AREA.IMPORT :
                    switch (selectedItem.type) {
                        case EntryType.Directory :
                            isFromSearch = false;
                            hideSearchForm ();
                            Program.position.Clear ();
                            Program.GoIntoSubDir (selectedItem.path, false);
                            Build_ShowImportList (new ListIndex (0, 0));
                            break;
                        
                        case EntryType.File :
                            string filename = Path.GetFileName (selectedItem.path);
                            string totalDestinationFile;
                            string extension = Path.GetExtension (selectedItem.path);
                            if (mediaBrowser.isImageExtensions (selectedItem.path))
                                totalDestinationFile = Path.Combine (mediaBrowser.RootImages, filename);
                            else
                                totalDestinationFile = Path.Combine (mediaBrowser.RootVideos, filename);
                            if (totalDestinationFile.Length > 0)
                                copyFile (selectedItem.path, totalDestinationFile, Program.progressForm);
                            break;
                            
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the entry by its titolo and always reports success.
        /// </summary>
        private Boolean addItemSlideshow (SongInfos selected) {
            slideshow.addImage (selected.titolo);
                return true;
        }

        /// <summary>
        /// Returns true when the search form was opened. Closing it while this form is visible
        /// reruns hideComponents and showComponents, which resets to the image area and rescans the
        /// image root.
        /// </summary>
        public virtual bool toggleSearchForm (){
            if (!searchForm.isVisible()) {
                showSearchForm();
                return true;
            }
            else {
                hideSearchForm();
                if(isVisible()) {
                    hideComponents();
                    showComponents();
                }
                return false;
            }
        }
        /// <summary>
        /// Clears the image list and opens an empty search keyboard. doSearchOp runs when the
        /// keyboard is closed.
        /// </summary>
        public void showSearchForm (){
            guiListImage.clear();
            searchForm.setTitleString ("MEDIA:");
            searchForm.setSearchString ("");
            searchForm.setDisposeDelegate (new KeyboardDisposeDelegate (doSearchOp));
            searchForm.Show ();
        }

        //mostra la barra gialla con la stringa di ricerca aperta in una determinata cartella
        public void showHalfSearchForm (String s){
            // Same as showSearchForm, but in half-height mode and prefilled with s.
            guiListImage.clear();
            searchForm.setTitleString ("MEDIA:");
            searchForm.setHalfSearch();
            searchForm.setSearchString (s);
            searchForm.setDisposeDelegate (new KeyboardDisposeDelegate (doSearchOp));
            searchForm.Show ();
        }

        public void hideSearchForm () {
            searchForm.Hide ();
        }
        /// <summary>
        /// The returned entries replace mixedList as a whole.
        /// </summary>
        private ArrayList applyFilterToList (String searchString){
                return mediaBrowser.getImagesAndVideos (searchString);
        }

        /// <summary>
        /// ok is false when the keyboard was cancelled, which closes the search through Program. A
        /// confirmed empty string does nothing. Otherwise the results replace mixedList and are
        /// shown here at mixedIndex if this form is visible, and through Program.openSearchResults
        /// if not.
        /// </summary>
        protected virtual void doSearchOp (bool ok) {
            if (ok) {
                if (searchForm.getSearchString () != "") {
                    searchString = searchForm.getSearchString ();
                    mixedList = applyFilterToList (searchString);
                    hideSearchForm ();
                    if (this.isVisible ()) Build_ShowMixedList (mixedIndex);
                    else Program.openSearchResults ();
                }
            }
            else {
                Program.closeSearch ();
            }
        }

        /// <summary>
        /// In the slideshow, delete removes only the entry from the slideshow. Video and image
        /// deletes ask first, remove the file from disk, rescan the folder and rebuild the list at
        /// lastPos. The activity indicator is hidden on both success and failure.
        /// </summary>
        public void LibraryListsManagement_DELETE () {
            switch (activeWin) {
                case FUNCTION_AREA.SLIDESHOW :
                    slideshow.deleteImage(guiListSlide.getSelectedItemIndex());
                    Build_ShowSlideList(lastPos);
                    break;

                case FUNCTION_AREA.VIDEO :
                    messageBox.ShowModal("Delete File", Program.translate("Do you want to delete") + "\n\"" + Path.GetFileName(selectedItem.path) + "\"?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
                    if (messageBox.result) {
                        
                        Program.activityIndicator.Show();
                        try {
                            File.Delete(selectedItem.path);
                            // The rescan refreshes the folder content that the video rows read, so
                            // the rebuilt list no longer shows the deleted file.
                            Program.rescanFolder("\\SDMemory\\Videos",false);
                            Build_ShowVideoList(lastPos);
                            Program.activityIndicator.Hide();
                        } catch {
                            Program.activityIndicator.Hide();
                            showDeleteErrorMessage();

                        }
                    }
                    break;

                case FUNCTION_AREA.IMAGES :
                    messageBox.ShowModal("Delete File", Program.translate("Do you want to delete") + "\n\"" + Path.GetFileName(selectedItem.path) + "\"?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
                    if (messageBox.result)             // is equal to "yes"
                        {   
                        Program.activityIndicator.Show();
                        try {
                            //Se la immagine è quella di sfondo la cancello e carico i default
                            if(Setup.tvBkgImage == selectedItem.path)
                            {
                                Setup.tvBkgImage = "";
                                setImage();
                            }
                            //cancello inoltre la immagine dallo slideshow
                            slideshow.deletePath(selectedItem.titolo);
                            // The slideshow entry is removed before the file, so the slideshow
                            // never points at the deleted path.
                            File.Delete(selectedItem.path);
                            Program.rescanFolder("\\SDMemory\\Images",false);
                            Build_ShowImageList(lastPos);
                        Program.activityIndicator.Hide();
                        } catch {
                            Program.activityIndicator.Hide();

                            showDeleteErrorMessage();

                        }
                    }
                    break;
                
                case FUNCTION_AREA.ALL_TYPE_ENTRY:
                    break;

            }
        }

        private void showDeleteErrorMessage()
        {
            messageBox.ShowModal("Delete File", "Error during deleting file,\nplease try again.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);

        }

        /// <summary>
        /// Blocks the calling thread for 100 ms before a list switch.
        /// </summary>
        public void WaitRedraw () {
            Thread.Sleep (100);
        }
        /// <summary>
        /// Only the folder info title label is handled. Its text prefills the keyboard, which then
        /// opens.
        /// </summary>
        private void gText_OnMouseDown(object sender, int x, int y)
        {    
            if (sender == folderInfo.labTitle_val) {
                folderInfo.keybForm.setSearchString(folderInfo.labTitle_val.getText());
                folderInfo.keybForm.Show();
            }
        }
        
        #endregion chiamate ai pulsanti
        #region FILTERBAR EVENT MANAGING
        /// <summary>
        /// Each media key sets the MediaBrowser filter, rescans the matching root, builds its list
        /// at the saved position and adjusts the header buttons. The slideshow key skips the scan
        /// because its rows come from the slideshow. The background uses frame 1 for the slideshow
        /// and frame 0 otherwise.
        /// </summary>
        public virtual void filterBarForm_KeyHit (object sender, virtualKeybEventArgs e) {
            switch (e.Code) {

                case PanelTouch.virtualKey.KIMAGE:
                    WaitRedraw ();
                    mediaBrowser.setImageFilter ();
                    backgroundLists.setFrameNumber(0);
                    mediaBrowser.ScanActualFolder (mediaBrowser.RootImages, false);
                    Build_ShowImageList (imageIndex);
                    headerListForm.HideSlideButton();
                    hideSearchForm();
                    headerListForm.enableAddButton();
                    headerListForm.enableBackButton(false);
                    isFromSearch = false;
                    break;

                case PanelTouch.virtualKey.KVIDEO:
                    WaitRedraw ();
                    mediaBrowser.setVideoFilter ();
                    backgroundLists.setFrameNumber(0);
                    mediaBrowser.ScanActualFolder (mediaBrowser.RootVideos, false);
                    Build_ShowVideoList (videoIndex);
                    headerListForm.HideSlideButton();
                    hideSearchForm();
                    headerListForm.disableAddButton();
                    headerListForm.enableBackButton(false);
                    isFromSearch = false;
                    break;

                case PanelTouch.virtualKey.KSLIDE:
                    WaitRedraw ();
                    mediaBrowser.setImageFilter ();
                    backgroundLists.setFrameNumber(1);
                    Build_ShowSlideList (slideIndex);
                    headerListForm.enableBackButton(false);
                    headerListForm.ShowSlideButton();
                    hideSearchForm();
                    isFromSearch = false;
                    break;

                // Import switches to the removable drive, scans its root and always starts at the
                // top. The back button is enabled so ESC can leave subdirectories.
                case PanelTouch.virtualKey.KIMPORTMEDIA:
                    backgroundLists.setFrameNumber(0);
                    Thread.Sleep (100);
                    Program.SelectNewMedia(DriveType.Removable);
                    prevDriverType = DriveType.Removable;
                    
                    mediaBrowser.setMediaFilter ();
                    mediaBrowser.ScanActualFolder (mediaBrowser.RootPath, false);
                    Build_ShowImportList (new ListIndex (0, 0));
                    headerListForm.HideSlideButton();
                    hideSearchForm();
                    headerListForm.disableAddButton();
                    headerListForm.enableBackButton(true);
                    isFromSearch = false;
                    break;

            }

            // On the main form every filter key retitles the on-the-fly button to EDIT, and
            // disables it while no song is playing.
            if (isMainForm) {
                if (!engine.isPlaying)
                {
                    Program.mainBarForm.ButtonSetState (PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DISABLED);
                }
                Program.mainBarForm.setButtonTitle (PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT");
            }
        }
        #endregion CHIAMATE AI PULSANTI DALLA FILTERBAR
        #region SCROLLING CON WHEEL
        /// <summary>
        /// Sends wheel input to whichever list has focus. If no list is focused, the header form
        /// scrolls instead.
        /// </summary>
        public void scrollCurrentList (int value) {
            if (guiListImage.hasFocus ()) {
                ScrollImageList (value);
            }
            else if (guiListVideo.hasFocus ()) {
                ScrollVideoList (value);
            }
            else if (guiListSlide.hasFocus ()) {
                ScrollSlideshowList (value);
            }
            else if (guiListMixed.hasFocus ()) {
                ScrollMixedList (value);
            }
            else headerListForm.scroll(value);
        }
        /// <summary>
        /// Moves by one visible page per unit of value, where a page is the last minus the first
        /// visible index. With rows 10..17 visible and value 1, the view scrolls to 17 and the
        /// selection moves 7 rows down. Both results are clamped at 0 only.
        /// </summary>
        public void scrollPage (int value) {
            int entryNum = 0;
            int pos = 0;
            if (guiListImage.hasFocus ()) {
                entryNum = guiListImage.getLastVisibleIndex () - guiListImage.getFirstVisibleIndex ();
                pos = guiListImage.getFirstVisibleIndex () + (entryNum * value);
                if (pos < 0) pos = 0;
                guiListImage.scrollToItem (pos);
                pos = guiListImage.getSelectedItemIndex () + (entryNum * value);
                if (pos < 0) pos = 0;
                guiListImage.selectItemByIndex (pos);
            }
            else if (guiListVideo.hasFocus ()) {
                entryNum = guiListVideo.getLastVisibleIndex () - guiListVideo.getFirstVisibleIndex ();
                pos = guiListVideo.getFirstVisibleIndex () + (entryNum * value);
                if (pos < 0) pos = 0;
                guiListVideo.scrollToItem (pos);
                pos = guiListVideo.getSelectedItemIndex () + (entryNum * value);
                if (pos < 0) pos = 0;
                guiListVideo.selectItemByIndex (pos);
            }
            else if (guiListSlide.hasFocus ()) {
                entryNum = guiListSlide.getLastVisibleIndex () - guiListSlide.getFirstVisibleIndex ();
                pos = guiListSlide.getFirstVisibleIndex () + (entryNum * value);
                if (pos < 0) pos = 0;
                guiListSlide.scrollToItem (pos);
                pos = guiListSlide.getSelectedItemIndex () + (entryNum * value);
                if (pos < 0) pos = 0;
                guiListSlide.selectItemByIndex (pos);
            }
            else if (guiListMixed.hasFocus ()) {
                entryNum = guiListMixed.getLastVisibleIndex () - guiListMixed.getFirstVisibleIndex ();
                pos = guiListMixed.getFirstVisibleIndex () + (entryNum * value);
                if (pos < 0) pos = 0;
                guiListMixed.scrollToItem (pos);
                pos = guiListMixed.getSelectedItemIndex () + (entryNum * value);
                if (pos < 0) pos = 0;
                guiListMixed.selectItemByIndex (pos);
            }
        }
        
        public void scrollToStart () {
            if (guiListImage.hasFocus ()) {
                guiListImage.scrollToItem (0);
                guiListImage.selectItemByIndex (0);
            }
            else if (guiListVideo.hasFocus ()) {
                guiListVideo.scrollToItem (0);
                guiListVideo.selectItemByIndex (0);
            }
            else if (guiListMixed.hasFocus ()) {
                guiListMixed.scrollToItem (0);
                guiListMixed.selectItemByIndex (0);
            }
        }
        /// <summary>
        /// Scrolls to and selects the last row of the focused list. An empty list is left
        /// untouched.
        /// </summary>
        public void scrollToEnd () {
            int entryNum = 0;
            if (guiListImage.hasFocus ()) {
                entryNum = guiListImage.getItemsCount ();
                if (entryNum > 0) {
                    guiListImage.scrollToItem (entryNum - 1);
                    guiListImage.selectItemByIndex (entryNum - 1);
                }
            }
            else if (guiListVideo.hasFocus ()) {
                entryNum = guiListVideo.getItemsCount ();
                if (entryNum > 0) {
                    guiListVideo.scrollToItem (entryNum - 1);
                    guiListVideo.selectItemByIndex (entryNum - 1);
                }
            }
            else if (guiListMixed.hasFocus ()) {
                entryNum = guiListMixed.getItemsCount ();
                if (entryNum > 0) {
                    guiListMixed.scrollToItem (entryNum - 1);
                    guiListMixed.selectItemByIndex (entryNum - 1);
                }
            }
            else if (guiListSlide.hasFocus ()) {
                entryNum = guiListSlide.getItemsCount ();
                if (entryNum > 0) {
                    guiListSlide.scrollToItem (entryNum - 1);
                    guiListSlide.selectItemByIndex (entryNum - 1);
                }
            }
        }
        #endregion GESTIONE SCROLLING CON WHEEL
        #region gestione visibilità lista in primo piano
        /// <summary>
        /// active is the list or info form to bring forward. A null active hides the background,
        /// filter bar and header. The header colour and help page depend on whether an info form is
        /// active. Each registered list other than active is hidden, and active is shown and
        /// focused.
        /// </summary>
        protected virtual void ShowLibrary (object active) {
            Show ();
            if (active != null) {
                backgroundLists.setVisible (true);
                backgroundLists.draw ();
                filterBarForm.Show ();
                headerListForm.Show ();}
            else {
                backgroundLists.setVisible (false);
                backgroundLists.draw ();
                filterBarForm.Hide ();
                headerListForm.Hide ();
            }
            // Casting to object makes these reference comparisons between different form types.
            if ((active == (object)infoForm) || (active == (object)folderInfo)) {
                if (active == (object)infoForm){
                    infoForm.Show();
                    headerListForm.changeBackColor (16758272);
                    Program.helpForm.setWindow("songinfo");
                }
                if (active == (object)folderInfo){
                    folderInfo.Show();
                    headerListForm.changeBackColor (16758272);
                    Program.helpForm.setWindow("dirinfo");
                }
            }
            else {
                 Program.helpForm.setWindow("mainform");
                 folderInfo.Hide();
                 infoForm.Hide();
                headerListForm.changeBackColor (11119017);
                
            }
            foreach (GUI.GUICursorList l in guiListContainer) {
                if (l != (object)active) {
                    l.setVisible (false);
                    l.draw ();
                }
                else {
                    l.setVisible (true);
                    l.draw ();
                    l.setFocus ();
                }
            }
        }
        #endregion gestione visibilità lista in primo piano
        #region filtri
        public void enableAllFilters () {
            filterBarForm.EnableKey (FilterBarMediaForm.KeyCode.IMAGES);
            filterBarForm.EnableKey (FilterBarMediaForm.KeyCode.VIDEOS);
            filterBarForm.EnableKey (FilterBarMediaForm.KeyCode.SLIDESHOW);
            filterBarForm.EnableKey (FilterBarMediaForm.KeyCode.IMPORT);
        }
        
        public void disableFilters (FilterBarMediaForm.KeyCode f) {
            filterBarForm.DisableKey (f);
        }
        #endregion gestione filtri
        #region gestione finestra
        /// <summary>
        /// Every show resets to the image area and rescans the image root. The handlers attached
        /// here are removed in hideComponents, and the import key is disabled when no removable
        /// drive is connected.
        /// </summary>
        protected override void showComponents ()
        {
            backgroundLists.setVisible(true);
            backgroundLists.draw();
            filterBarForm.Show ();
            filterBarForm.KeyHit += new touchEventHandler (filterBarForm_KeyHit);
            activeWin = FUNCTION_AREA.IMAGES;
            songListMode = SONGLIST_MODE.IMAGES;
            mediaBrowser.setImageFilter ();
            mediaBrowser.ScanActualFolder (mediaBrowser.RootImages, false);
            Build_ShowImageList (imageIndex);
            backgroundLists.setFrameNumber(0);
            hideSearchForm ();
            isFromSearch = false;
            headerListForm.HideSlideButton();
            headerListForm.enableBackButton(false);
            headerListForm.Show ();
            if (!mediaBrowser.isRemovableDriveConnected())
                filterBarForm.DisableKey (FilterBarMediaForm.KeyCode.IMPORT);
            mediaBrowser.ConnectedRemovableDrive += new MediaBrowser.ConnectDriveEventHandler (mediaBrowser_ConnectedRemovableDrive);
            mediaBrowser.DisconnectedRemovableDrive += new MediaBrowser.DisconnectDriveEventHandler (mediaBrowser_DisconnectedRemovableDrive);
            gui.videoStatusEvent += new GUIController.VideoStatusEventHandler (gui_videoStatusEvent);
            Program.helpForm.setWindow("media_form");

        }
        
        /// <summary>
        /// Removing a freshly created delegate works because delegate equality compares target and
        /// method. Only the list of the current area is hidden.
        /// </summary>
        protected override void hideComponents ()
        {
            gui.videoStatusEvent -= new GUIController.VideoStatusEventHandler (gui_videoStatusEvent);
            mediaBrowser.ConnectedRemovableDrive -= new MediaBrowser.ConnectDriveEventHandler (mediaBrowser_ConnectedRemovableDrive);
            mediaBrowser.DisconnectedRemovableDrive -= new MediaBrowser.DisconnectDriveEventHandler (mediaBrowser_DisconnectedRemovableDrive);
            backgroundLists.setVisible (false);
            backgroundLists.draw ();
            filterBarForm.KeyHit -= new touchEventHandler (filterBarForm_KeyHit);
            filterBarForm.Hide ();
            headerListForm.Hide ();
            folderInfo.Hide();
            infoForm.Hide();
            switch (activeWin) {
                case FUNCTION_AREA.IMAGES:
                guiListImage.setVisible(false);
                guiListImage.draw ();
                break;
                
                case FUNCTION_AREA.VIDEO:
                guiListVideo.setVisible(false);
                guiListVideo.draw ();
                break;
                
                case FUNCTION_AREA.SLIDESHOW:
                guiListSlide.setVisible(false);
                guiListSlide.draw ();
                break;
                
                case FUNCTION_AREA.ALL_TYPE_ENTRY:
                case FUNCTION_AREA.IMPORT:
                guiListMixed.setVisible(false);
                guiListMixed.draw ();
                break;
            }
        }
        #endregion gestione finestra
        /// <summary>
        /// Rebuilds and focuses the current area's list at its saved position. IMPORT and INFOS are
        /// left unchanged.
        /// </summary>
        public void rebuildList () {
            switch(this.activeWin  ) {
                 case FUNCTION_AREA.IMAGES:
                    Build_ShowImageList(imageIndex);
                    guiListImage.setFocus();
                    break;
                    
                case FUNCTION_AREA.VIDEO:
                    Build_ShowVideoList(videoIndex);
                    guiListVideo.setFocus();
                    break;
                    
                case FUNCTION_AREA.SLIDESHOW:
                    Build_ShowSlideList(slideIndex);
                    guiListSlide.setFocus();
                    break;
                    
                case FUNCTION_AREA.ALL_TYPE_ENTRY:
                    Build_ShowMixedList(mixedIndex);
                    guiListMixed.setFocus();
                    break;
            }
        }

        #region REACTION TO PANELS
        /// <summary>
        /// The header form sees ENTER first. If it consumes the key, focus moves to the slideshow
        /// list and the list action is skipped.
        /// </summary>
        public void enter () {
            if (headerListForm.enterPressed ()) {
                guiListSlide.setFocus ();
                return;
            }
            LibraryListsManagement_ENTER ();
        }
        /// <summary>
        /// ESC follows the same rule as ENTER: the header form gets the key before the list areas
        /// do.
        /// </summary>
        public void esc () {
            if (headerListForm.escPressed ()) {
                guiListSlide.setFocus ();
                return;
            }
            LibraryListsManagement_ESC ();
        }
        public void delete () {
            LibraryListsManagement_DELETE ();
        }
        #endregion
        #region event handler
        public delegate void ChangedSongListFocusEventHandler (Object sender, boolEventArgs e);
        public event ChangedSongListFocusEventHandler ChangedSongListFocus;
        /// <summary>
        /// Raised through guiListSong_OnFocusChanged whenever a subscribed list gains or loses
        /// focus.
        /// </summary>
        protected virtual void OnChangedSongListFocus (bool focus){
            boolEventArgs e = new boolEventArgs (focus);
            if((ChangedSongListFocus != null))ChangedSongListFocus(this, e);
        }
        
        public delegate void DoubleClickSongListEventHandler (Object sender, intEventArgs e);
        public event DoubleClickSongListEventHandler DoubleClickSongList;
        protected virtual void OnDoubleClickSongList (int index){
            intEventArgs e = new intEventArgs (index);
            if((DoubleClickSongList != null))DoubleClickSongList(this, e);
        }
        
        public delegate void NewPlaylistEventHandler (object sender, intEventArgs e);

        #endregion
        #region form title management
        public void SetHeaderListText (String s) {
            headerListForm.SetText (s);
        }
        private String formatSongInFolder (int nMP3, int nMidi) {
            String sX = "";
            if (nMidi > 0) {
                sX += String.Format ("{0:#,##0} Midi", nMidi, nMP3);
                if (nMP3 > 0)
                    sX += String.Format ("? {0:#,##0} MP3 ", nMP3);
            }
            else {
                if (nMP3 > 0)
                    sX += String.Format ("{0:#,##0} MP3 ", nMP3);
            }
            if (sX == "") sX = "<No files>";
            else {
                sX = sX.Replace (',', '.');
                sX = sX.Replace ('?', ',');
            }
            return sX;
        }
        
        private String formatSongInFolder () {
            return formatSongInFolder (mediaBrowser.NumOfMp3, mediaBrowser.NumOfMidi);
        }
        
        private String formatSongInFolder (ArrayList songList) {
            int nMP3 = 0;
            int nMidi = 0;
            
            foreach (SongInfos songInfos in songList) {
                if (songInfos.format == 0)
                    nMP3++;
                else nMidi++;
            }
            return formatSongInFolder (nMP3, nMidi);
        }
        /// <summary>
        /// The header becomes the filter prefix plus the last folder name of s, for example "MP3 -
        /// Live" for a path ending in \Live. At the root, only the prefix remains.
        /// </summary>
        protected void SetHeaderListWithPath (String s) {
            int l = this.mediaBrowser.RootPath.Length;
            string sRet = "";
            string tMedia = "";
            string sCabinet = "";
            if (mediaBrowser.isMp3Filter ())
                tMedia = "MP3 - ";
            else if (mediaBrowser.isMidiFilter ())
                tMedia = "MIDI - ";
            if (mediaBrowser.driveType == DriveType.Internal)
                sCabinet = "";
            else if (mediaBrowser.driveType == DriveType.Removable)
                sCabinet = "";
            
            if (s == mediaBrowser.RootPath || l == -1)
                sRet = sCabinet;
            else {
                int i = s.LastIndexOf ('\\');
                sRet = String.Format ("{0}", s.Substring (i + 1));                
            }
            headerListForm.SetText (tMedia + sRet);

        }

        #endregion
        #region GESTIONE BROWSER & VISIBILITA'
        /// <summary>
        /// Restores a saved ListIndex. It scrolls so index.first is the top row, then scrolls
        /// further if the saved selection lies below the visible rows. A selection past the end is
        /// clamped to the last row, so 12 with 5 results becomes 4, and with no results it becomes
        /// -1. The delegate is reset because the import view puts another one on this list.
        /// </summary>
        public virtual void Build_ShowMixedList (ListIndex index) {
            this.songListMode = SONGLIST_MODE.NONE;
            this.activeWin = FUNCTION_AREA.ALL_TYPE_ENTRY;
            guiListMixed.setItemDelegate (new ListItemDelegate (getMixedAtIndex));
            AddItems2MixedList (mixedList.Count);
            guiListMixed.scrollToItem (index.first);
            int cursor = guiListMixed.getLastVisibleIndex ();
            if (index.selected > cursor)
                guiListMixed.scrollToItem (index.selected);
            if (index.selected >= this.mixedList.Count)
                index.selected = this.mixedList.Count - 1;
            ShowLibrary (guiListMixed);
            guiListMixed.selectItemByIndex (index.selected);
            headerListForm.SetText ("SEARCH");
            filterBarForm.AllFilterModeOff ();
        }

        /// <summary>
        /// Uses the same restore steps as the mixed list, sized from the scanned folder content.
        /// </summary>
        public void Build_ShowVideoList (ListIndex index) {
            this.songListMode = SONGLIST_MODE.NONE;
            this.activeWin = FUNCTION_AREA.VIDEO;
            AddItems2VideoList (this.mediaBrowser.actualPathContent.Length);
            guiListVideo.scrollToItem (index.first);
            int cursor = guiListVideo.getLastVisibleIndex ();
            if (index.selected > cursor)
                guiListVideo.scrollToItem (index.selected);
            if (index.selected >= this.mediaBrowser.actualPathContent.Length)
                index.selected = this.mediaBrowser.actualPathContent.Length - 1;
            ShowLibrary (guiListVideo);
            guiListVideo.selectItemByIndex (index.selected);
            headerListForm.SetText ("VIDEOS");
            filterBarForm.AllFilterModeOff ();
            filterBarForm.SelectKey (FilterBarMediaForm.KeyCode.VIDEOS, true);
        }

        public void Build_ShowImageList (ListIndex index) {
            this.songListMode = SONGLIST_MODE.NONE;
            this.activeWin = FUNCTION_AREA.IMAGES;
            AddItems2ImageList (this.mediaBrowser.actualPathContent.Length);
            guiListImage.scrollToItem (index.first);
            int cursor = guiListImage.getLastVisibleIndex ();
            if (index.selected > cursor)
                guiListImage.scrollToItem (index.selected);
            if (index.selected >= this.mediaBrowser.actualPathContent.Length)
                index.selected = this.mediaBrowser.actualPathContent.Length - 1;
            ShowLibrary (guiListImage);
            guiListImage.selectItemByIndex (index.selected);
            headerListForm.SetText ("IMAGES");
            filterBarForm.AllFilterModeOff ();
            filterBarForm.SelectKey (FilterBarMediaForm.KeyCode.IMAGES, true);
        }
        
        /// <summary>
        /// Sized from the slideshow's image count, so edits to the slideshow show only after this
        /// rebuild.
        /// </summary>
        public void Build_ShowSlideList (ListIndex index) {
            this.songListMode = SONGLIST_MODE.NONE;
            this.activeWin = FUNCTION_AREA.SLIDESHOW;
            AddItems2SlideList (slideshow.getImageNum());
            guiListSlide.scrollToItem (index.first);
            int cursor = guiListSlide.getLastVisibleIndex ();
            if (index.selected > cursor)
                guiListSlide.scrollToItem (index.selected);
            if (index.selected >= slideshow.getImageNum())
                index.selected = slideshow.getImageNum() - 1;
            ShowLibrary (guiListSlide);
            guiListSlide.selectItemByIndex (index.selected);
            
            headerListForm.SetText ("SLIDESHOW");
            filterBarForm.AllFilterModeOff ();
            filterBarForm.SelectKey (FilterBarMediaForm.KeyCode.SLIDESHOW, true);
        }
        
        /// <summary>
        /// Points the shared mixed list at getImportAtIndex. Build_ShowMixedList therefore has to
        /// set its own delegate again when switching back.
        /// </summary>
        public void Build_ShowImportList(ListIndex index) {
            this.songListMode = SONGLIST_MODE.NONE;
            this.activeWin = FUNCTION_AREA.IMPORT;
            guiListMixed.setItemDelegate(new ListItemDelegate(getImportAtIndex));
            AddEntry2MixList (mediaBrowser.actualPathContent.Length);
            guiListMixed.scrollToItem (index.first);
            int cursor = guiListMixed.getLastVisibleIndex ();
            if (index.selected > cursor)
                guiListMixed.scrollToItem (index.selected);
            ShowLibrary (guiListMixed);
            guiListMixed.selectItemByIndex (index.selected);
            headerListForm.SetText ("IMPORT");
            filterBarForm.AllFilterModeOff ();
            filterBarForm.SelectKey (FilterBarMediaForm.KeyCode.IMPORT, true);
        }
        #endregion
        #region HANDLER EVENTI
        private void guiListSong_OnFocusChanged (Object sender, bool focus) {
            OnChangedSongListFocus (focus);
        }
        protected virtual void headerListForm_KeyHit (object sender, virtualKeybEventArgs e) {
        }

        private void guiListImage_OnMouseDoubleClick(object sender, int x, int y)
        {
            OnDoubleClickSongList (guiListImage.getSelectedItemIndex ());
        }
        /// <summary>
        /// Presses on empty rows are ignored. Otherwise the list takes focus, the header form gets
        /// an ESC, and the ENTER action runs for the current area on selectedItem.
        /// </summary>
        protected virtual void guiList_OnMouseDown (object sender, int x, int y) {
            GUICursorList gui = (GUI.GUICursorList)sender;
            if (gui.getSelectedItem () == null)
                return;
            gui.setFocus ();
            headerListForm.escPressed ();
                SongInfos selected = (SongInfos)gui.getSelectedItem ();
                LibraryListsManagement_ENTER ();
        }


        /// <summary>
        /// Every selection is recorded in lastPos first. Images and import only update
        /// selectedItem, and the mixed list also saves its position unless it is empty. Video saves
        /// its position too. Slideshow and info selections leave selectedItem unchanged.
        /// </summary>
        public void SelectLibraryItem (Object selected, int n, int first) {
            lastPos.first = first;
            lastPos.selected = n;
            switch (activeWin) {
                case FUNCTION_AREA.IMAGES:
                    selectedItem = (SongInfos)selected;
                    break;
                    
                case FUNCTION_AREA.IMPORT:
                    selectedItem = (SongInfos)selected;
                    break;

                case FUNCTION_AREA.ALL_TYPE_ENTRY:
   
                    selectedItem = (SongInfos)selected;
                    if (mixedList.Count == 0) break;
                    mixedIndex = lastPos;
                    break;

                case FUNCTION_AREA.VIDEO:
                    videoIndex = lastPos;
                    selectedItem = (SongInfos)selected;
                    break;
                
                case FUNCTION_AREA.SLIDESHOW:
                    break;
                case FUNCTION_AREA.INFOS:
                    break;
            }
        }

        /// <summary>
        /// Saves the header and area for ESC. When titolo equals filename, fuller info is loaded
        /// from the file path with database info. Otherwise the given entry is shown as it is.
        /// </summary>
        public virtual void ShowInfos (SongInfos current)  {
            prevListHeader = headerListForm.GetText ();
            prevActiveWin = activeWin;
            activeWin = FUNCTION_AREA.INFOS;
            ShowLibrary (infoForm);
            if (current.titolo.Equals(current.filename))
                infoForm.LoadInfo (mediaBrowser.FileInfoFromPath (current.path, true));
            else
                infoForm.LoadInfo (current);
            
            headerListForm.setFullHeader();
            SetHeaderListText (String.Format(Program.translate("Info of song")+" {0}", current.titolo));
        }
        public virtual void ShowFolderInfos (SongInfos current) {
            prevListHeader = headerListForm.GetText ();
            prevActiveWin = activeWin;
            activeWin = FUNCTION_AREA.INFOS;
            ShowLibrary (folderInfo);
            folderInfo.LoadInfo (current);
 
            headerListForm.setFullHeader();
            SetHeaderListText (String.Format(Program.translate("Info of directory")+" {0}", current.titolo));
        }
        /// <summary>
        /// Builds the entry for Program.ActualPath before switching to the folder view, then
        /// follows the same save-and-show steps as ShowFolderInfos.
        /// </summary>
        public virtual void ShowCurrentFolderInfos () {
            SongInfos current = new SongInfos ();
            mediaBrowser.GetSongInfo(Program.ActualPath,ref current);
            prevListHeader = headerListForm.GetText ();
            prevActiveWin = activeWin;
            activeWin = FUNCTION_AREA.INFOS;
            ShowLibrary (folderInfo);
            folderInfo.LoadInfo (current);
 
            headerListForm.setFullHeader();
            SetHeaderListText (String.Format(Program.translate("Info of directory")+" {0}", current.titolo));
        }
        #endregion
		
		
        /// <summary>
        /// Copies in 64 KiB blocks and reports progress as a percentage of the source length, so
        /// after two full blocks of a 262,144-byte file the bar shows 50%. A short read marks the
        /// end, which means a file that is an exact multiple of the block size needs one extra
        /// zero-length read. Returns 0 on success and -1 otherwise.
        /// </summary>
        private int copyFile (string src, string dest, ProgressForm progress) {
            int copiedBytesTot = 0;
            int copiedBytes = 0;
            bool isCopied = false;
             byte[] buff = new byte[65536];
             FileInfo fi = new FileInfo (src);
            
            if (progress != null) {
                progress.Min = 0;
                progress.Max = 100;
                progress.Show ("File import in progress...", "File import");
            }
            FileStream myFileStreamRead = null;
            FileStream myFileStreamWrite = null;
            try {
             myFileStreamRead = fi.OpenRead();
             myFileStreamWrite = new FileStream(dest, FileMode.Create);       
                
            while (!isCopied) {
                copiedBytes = myFileStreamRead.Read(buff, 0, buff.Length);
                myFileStreamWrite.Write(buff, 0, copiedBytes);
                if (copiedBytes < buff.Length)
                    isCopied = true;
                    
                if (progress != null) {
                    copiedBytesTot += copiedBytes;
                    float tmp = ((float)copiedBytesTot / (float)fi.Length) * 100;
                    progress.Value = (int)(tmp);
                    
                    progress.SetOnlyMessage ("File import in progress... " + progress.Value + "%");
                }
                // An abort from the progress form leaves isCopied false, so the partial
                // destination is deleted below.
                if (progress != null && progress.abort)
                    break;
                }
                        }
             
             catch {
             
             }
                if((myFileStreamRead != null) && (myFileStreamWrite != null))
                {
                    myFileStreamRead.Close ();
                    myFileStreamWrite.Close ();
                }
                
                    // After a failure or abort the incomplete destination file is removed.
                    if ((isCopied == false) && TestDirs.FileExists(dest))
                        File.Delete(dest);
                    
            if (progress != null) progress.Hide ();
            if (isCopied)
                return 0;
            return -1;
            
        }
		
        #region HANDLER DRIVE MEDIA
        /// <summary>
        /// If the import view is open when the drive disconnects, the image key handler is called
        /// to switch back to images.
        /// </summary>
        private void mediaBrowser_DisconnectedRemovableDrive () {
            filterBarForm.DisableKey (FilterBarMediaForm.KeyCode.IMPORT);
            if (activeWin == FUNCTION_AREA.IMPORT) {
                filterBarForm_KeyHit (this, new virtualKeybEventArgs(PanelTouch.virtualKey.KIMAGE));
            }
        }
        private void mediaBrowser_ConnectedRemovableDrive () {
            filterBarForm.EnableKey (FilterBarMediaForm.KeyCode.IMPORT);
        }
        #endregion HANDLER DRIVE MEDIA

        #region INITIALIZE COMPONENTS
        
        /// <summary>
        /// Heights are rounded down to whole rows: 197 / 28 * 28 = 196 gives 7 rows, and 371 / 28 *
        /// 28 = 364 gives 13. The lists sit 40 pixels below their source bar, at y = 281 in half
        /// mode and y = 107 in full mode.
        /// </summary>
        protected override void initializeComponents ()
        {
            ySourcesHigh = 67;
            ySourcesLow = 241;
            
            hListsHalf = 197;
            hListsHalf = hListsHalf / H_CELL_LIST * H_CELL_LIST;
            hListsFull = 371;
            hListsFull = hListsFull / H_CELL_LIST * H_CELL_LIST;
            
            xLists = X_BACK_LIST;
            yListHalf = ySourcesLow + 40;
            yListFull = ySourcesHigh + 40;
            
            // Backgound List
            backgroundLists = new GUI.GUIPanel (gui);
            backgroundLists.init ("media_list_bg_?.png", xLists, 241, 1, 591, 413, 2, false, 0x00);
            backgroundLists.setSize (591, 239);
            backgroundLists.setVisible (false);
            backgroundLists.draw ();
            
            //list Cell
            cellSearch = new ListCellSearch (gui);
            new ListCellGroup (gui);
                        
            // The image, slideshow and mixed lists forward focus changes to ChangedSongListFocus.
            // The video list does not.
            guiListImage = new GUI.GUICursorSongList (gui, cellSearch, GUI.GUIScrollList.ScrollType.Vertical);
            InitGuiListHalfWindow (guiListImage, false);
            guiListImage.setFocusOnMouseDown(true);
            guiListImage.OnFocusChanged += new GUIBase.FocusChangedEventHandler (guiListSong_OnFocusChanged);
            Program.help.add (guiListImage, "imagelist");
            
            guiListVideo = new GUI.GUICursorList (gui, cellSearch, GUI.GUIScrollList.ScrollType.Vertical);
            InitGuiListHalfWindow (guiListVideo, false);
            Program.help.add (guiListVideo, "videolist");
            guiListSlide = new GUI.GUICursorList (gui, cellSearch, GUI.GUIScrollList.ScrollType.Vertical);
            guiListSlide.OnFocusChanged += new GUIBase.FocusChangedEventHandler (guiListSong_OnFocusChanged);
            Program.help.add (guiListSlide, "slidelist");
            InitGuiListHalfWindow (guiListSlide, false);

            guiListMixed = new GUI.GUICursorSongList (gui, cellSearch, GUI.GUIScrollList.ScrollType.Vertical);
            InitGuiListHalfWindow (guiListMixed, false);
            guiListMixed.OnFocusChanged += new GUIBase.FocusChangedEventHandler (guiListSong_OnFocusChanged);

            
        }

 
        private void InitGuiListHalfWindow(GUI.GUICursorList guiList, bool visible){
            InitGuiListHalfWindow (guiList, visible, 0xff);
        }
        /// <summary>
        /// Every list starts with the half-screen geometry and is added to guiListContainer, which
        /// later resizing and visibility switching iterate. The two-argument overload passes full
        /// opacity.
        /// </summary>
        private void InitGuiListHalfWindow (GUI.GUICursorList guiList, bool visible, byte alpha) {
            guiList.setBorderSize (0, 1, 0, 1);
            guiList.setCellLength (H_CELL_LIST);
            guiList.init (backColor, xLists, yListHalf, zLevelList, W_LISTS, hListsHalf, 0);
            guiList.enableMouseDownEvent ();
            guiList.setVisible (visible);
            guiList.setAlpha (alpha);
            guiList.draw ();
             guiListContainer.Add (guiList);
        }

        
        /// <summary>
        /// ALL_TYPE_ENTRY is the search result area and IMPORT shares its GUI list. INFOS stands
        /// for the song and folder info views.
        /// </summary>
        public enum FUNCTION_AREA {IMAGES, VIDEO, SLIDESHOW, ALL_TYPE_ENTRY, INFOS,IMPORT};
        public enum SONGLIST_MODE {FOLDERS, IMAGES, VIDEO, IMAGE_OF_SLIDE, NONE};        
        public enum VideoStatus {PLAY, PAUSE, NONE};
        #endregion END INITIALIZE COMPONENTS
    }
}
