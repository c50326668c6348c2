/*
 * Runs a two-phase copy and move screen on top of the media browser lists. In the SELECT phase,
 * ENTER or a click toggles entries of the folder list or of a search-result mixed list. Marked
 * entries go into selectedItems, and running file and folder counts appear in the copy form
 * header. COPY or CUT (setPhase2) records the source folder, switches status and rebuilds the
 * folder list without marks so the user can browse to a destination. PASTE validates that
 * destination and copies or moves each entry through MediaBrowser while driving the progress form.
 * It then updates the database directly or, above a file-count threshold, asks the user to rebuild
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Drawing;
using GUI;


namespace Rennoro
{
    /// <summary>
    /// Specialises BrowserForm: it reuses the base list building, search input and header forms,
    /// but overrides ENTER handling, list building and the filter and header bar keys so that each
    /// one acts according to the copy phase held in status.
    /// </summary>
    class BrowserCopyForm : BrowserForm
    {

        /// <summary>
        /// SELECT is the phase in which entries are marked. COPY and CUT both mean a destination is
        /// being browsed, and they differ only in whether PASTE deletes the sources after copying
        /// them.
        /// </summary>
        public enum CopyStatus
        {
            SELECT,
            COPY,
            CUT
        }

        #region SELECT FIELDS

        //calcolo statistica selezione
        int nFolderSelected;
        /// <summary>
        /// Running totals for the header text. Each toggle changes them by the difference in the
        /// list's multiple-selection count, while select-all resets them to zero and recounts every
        /// marked row by type.
        /// </summary>
        int nFileSelected;

        //stato corrente della pagina copia
        public CopyStatus status;

        //modalità quick
        bool quick;

        //barra progresso
        ProgressForm progressForm;

        //lista di SongInfos che deve essere copiata
        ArrayList selectedItems;

        //fomr di copia
        CopyForm copyForm;
        #endregion


        #region COPY FIELDS
        //richiesta di sovrascrizione
        bool askAgain = true;
        /// <summary>
        /// Passed by reference to MediaBrowser.copyFile and copyDirectory, so an overwrite answer
        /// can carry across the files of one paste. showComponents resets both, and every confirmed
        /// paste sets askAgain back to true.
        /// </summary>
        bool overwrite = false;

        //sorgente
        string srcDir = "";

        //totale di file selezionat i(per esclusione dei file di tipo KModeArea
        int currN, prevN;

        //totale file selezionati (incluse le sottocartelle)
        int nTotSelFiles;
        #endregion



        #region COPY NO LIST LIMIT
        int max_files = 500;
        #endregion




        #region READ METHODS

        /// <summary>
        /// Costruttore della form di copia
        /// </summary>
        /// <param name="gui"></param>
        /// <param name="mb"></param>
        /// <param name="db"></param>
        public BrowserCopyForm(GUI.GUIController gui, MediaBrowser mb, Database db)
            : base(gui, mb, db)
        {
        }

        
        /// <summary>
        /// Mostra tutte le componenti grafiche di questa form
        /// </summary>
        protected override void showComponents()
        {
            // A new list on every show, so marks from an earlier visit of the copy screen are
            // dropped together with the counters reset further down.
            selectedItems = new ArrayList();

            //comportamento diverso se siamo in modalita QUICK LIST
            quick = (Program.browserForm.songListMode == SONGLIST_MODE.ON_THE_FLY);

            backgroundLists.setVisible(true);
            backgroundLists.draw();

            filterBarForm.Show();
            // Each handler is removed before it is added, so repeated calls of showComponents (for
            // example after a cancelled search) still leave exactly one subscription of each
            // handler.
            filterBarForm.sourceBar.SelectedDrive -= new SourcesBarForm.selectedDriveHandler(mainForm_SelectedDrive);
            filterBarForm.KeyHit -= new touchEventHandler(filterBarForm_KeyHit);
            filterBarForm.sourceBar.SelectedDrive += new SourcesBarForm.selectedDriveHandler(mainForm_SelectedDrive);
            filterBarForm.KeyHit += new touchEventHandler(filterBarForm_KeyHit);

            WaitRedraw();

            // System folders are listed only while this screen is open; hideComponents turns them
            // off again and rescans the same path, so the main browser returns to its normal
            // content.
            mediaBrowser.ShowSystemFolders = true;
            mediaBrowser.modified = true;

            mediaBrowser.ScanActualFolder(Program.ActualPath, false);


            if (!quick)
            {
                filterBarForm.SelectKey(FilterBarForm.KeyCode.FOLDER, true);
                // The element count is the larger of the two folder arrays held by the media
                // browser, and the list reopens at the position remembered in
                // Program.position.Actual.
                Build_ShowSongList(Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
                                                              Program.position.Actual, SONGLIST_MODE.FOLDERS);
                SetHeaderListWithPath(Program.ActualPath);
            }
            else
            {
                // In quick mode the on-the-fly list is shown instead of the folder, from its own
                // saved position; setPhase2 later switches media before choosing a destination.
                Build_ShowSongList(onTheFlyContent.nItems,
                                                                               onTheFlyContent.Actual, SONGLIST_MODE.ON_THE_FLY);
                filterBarForm.SelectKey(FilterBarForm.KeyCode.ONTHEFLY, true);
                SetHeaderListText("Quick List");
            }
            
            headerListForm.Show();

            hideSearchForm();
            isFromSearch = false;

            // Every show restarts in SELECT, whatever phase the screen was left in, and the filter
            // bar shows the copy buttons for the current mode.
            status = CopyStatus.SELECT;
            filterBarForm.SetButtonText(FilterBarForm.KeyCode.SELECTCANCEL, "CANCEL");
            filterBarForm.showCopyButtons(quick);

            headerListForm.setBackButtonEnabled(false);

            guiListMixed.enableMultipleSelection(true);
            guiListSong.enableMultipleSelection(true);

            // Counters start at zero to match the empty selectedItems created above.
            nFolderSelected = 0;
            nFileSelected = 0;
            headerListForm.HideAuto();
            headerListForm.labBpmMkVisible(false);
            headerListForm.ShowSelectAllButton();

            // The overwrite answers from a previous paste do not carry into a new visit of the
            // screen.
            askAgain = true;
            overwrite = false;
        }



        /// <summary>
        /// Rende invisibili tutte le componenti grafiche della form
        /// </summary>
        protected override void hideComponents()
        {
            // Undoes the system-folder setting applied in showComponents before the base class
            // hides the shared components.
            mediaBrowser.ShowSystemFolders = false;            
            mediaBrowser.modified = true;

            mediaBrowser.ScanActualFolder(Program.ActualPath, false);

            base.hideComponents();

            //riabilita la multiselezione normale
            guiListMixed.enableMultipleSelection(false);
            guiListSong.enableMultipleSelection(false);

            // currN is what setPhase2 tests to see whether anything is marked, so clearing it
            // means COPY and CUT need a fresh selection on the next visit.
            currN = 0;
        }




        /// <summary>
        /// gestisce il click sulla lista no mixed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        protected override void guiListSong_OnMouseDown(object sender, int x, int y)
        {
            //Disable if the list is empty(es. empty playlist)
            GUICursorList item = (GUICursorList)sender;
            if (item.getSelectedItem() == null)
                return;
            // A click takes the same path as the ENTER key, so it toggles a mark in SELECT and
            // enters a folder in COPY or CUT.
            LibraryListsManagement_ENTER();
        }


        /// <summary>
        /// setta riferimento alla classe
        /// </summary>
        /// <param name="pgrs"></param>
        public void setProgressForm(ProgressForm pgrs)
        {
            progressForm = pgrs;
        }

        /// <summary>
        /// setta riferimento alla classe
        /// </summary>
        /// <param name="cpyf"></param>
        public void setCopyForm(CopyForm cpyf)
        {
            copyForm = cpyf;
        }
        #endregion



        #region SEARCH FORM
        /// <summary>
        /// Richiama azioni sulla form searchForm
        /// nb. solo nella fase IDLE
        /// </summary>
        /// <returns></returns>
        public override bool toggleSearchForm()
        {
            // Search is refused once COPY or CUT has started, returning false without touching the
            // search form, so the selection list cannot be replaced during destination choice.
            if (status != CopyStatus.SELECT)
                return false;

            return base.toggleSearchForm();
        }


        /// <summary>
        /// bottone ok sulla form
        /// </summary>
        /// <param name="ok"></param>
        protected override void doSearchOp(bool ok)
        {
            if (ok)
            {
                // An empty string on OK does nothing, and the search form stays open because only
                // applyFilterToList and the cancel branch hide it.
                if (searchForm.getSearchString() != "")
                {
                    searchString = searchForm.getSearchString();
                    applyFilterToList(searchString);

                    //siamo nel browserform_copy
                    if (isVisible())
                        Build_ShowMixedList(new ListIndex());
                    else
                        Program.openSearchResults();

                } //end if searchString not empty

            } //end if ok
            else //if user cancel the search
            {
                hideSearchForm();

                if (isVisible())
                {
                    // Cancelling while visible runs showComponents again, which rebuilds the view
                    // and also clears selectedItems and the selection counters.
                    showComponents();
                }

            } //end else cancel action

        }

        /// <summary>
        /// applica il filtro alla lista
        /// </summary>
        /// <param name="filter"></param>
        public override void applyFilterToList(string filter)
        {
            //Start wheel
            Program.activityIndicator.Show();
                    
            // mixedList is emptied first so results from a previous search don't remain; Cerca
            // refills it, and its return value is kept in fileString, which Build_ShowMixedList
            // appends to the quoted search text in the header.
            InitializeMixedList(mixedList); //Empty List of all visualizied items;
            fileString = database.Cerca(filter, ref mixedList, 100, (activeWin == FUNCTION_AREA.INTERPRET),
                                                    true, searchForm.dir, searchForm.path);

            //stop wheel (on first item only) == FINE SEARCH QUI
            Program.activityIndicator.Hide();


            // The message only warns; the partial results already in mixedList are still shown by
            // the caller.
            if (database.TooMuchItems)
                messageBox.ShowModal("Search Incomplete",
                  "Too many items found. Refine your search", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);

            //Hide Input Panel
            hideSearchForm();


        }

        #endregion


        #region NEW FOLDER FORM

        /// <summary>
        /// Elabora operazioni per creare una nuova directory
        /// </summary>
        /// <param name="ok"></param>
        private void doNewFolderOp(bool ok)
        {

            if (ok)
            {
                // Slashes are removed from the typed name and dots from the name as well, so
                // "a.b/c" becomes "abc" and is created directly under Program.ActualPath.
                if (searchForm.getSearchString() != "")
                {
                    //disabilita / e .
                    string name = searchForm.getSearchString().Replace("/", "");
                    string path = Program.ActualPath + "\\" + name.Replace(".", "");
                    
                    // Directory.CreateDirectory returns without error when the folder already
                    // exists.
                    System.IO.Directory.CreateDirectory(path);

                    // The rescan and list rebuild make the new folder appear in the list the user
                    // is browsing.
                    Program.rescanFolder(Program.ActualPath, false);
                    Build_ShowSongList(Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
                                                                              Program.position.Actual, SONGLIST_MODE.FOLDERS);

                    hideSearchForm();

                } //end if searchString not empty

            } //end if ok
            else //if user cancel the search
            {
                hideSearchForm();
            } //end else cancel action

        }

        #endregion

        #region INPUT CONTROLS

        /// <summary>
        /// gestisce l'azione sul bottone invio
        /// </summary>
        public override void LibraryListsManagement_ENTER()
        {
            switch (activeWin)
            {
                #region GESTIONE MIXED LIST PER SELEZIONE MULTIPLA

                case FUNCTION_AREA.ALL_TYPE_ENTRY:
                    if (this.status == CopyStatus.SELECT)//azione di selezione MIXED
                    {
                        GUICursorList guiMixed = getGUIListActive();

                        // prevN and currN bracket the toggle, so their difference is +1 when a row
                        // is marked and -1 when it is unmarked. For example, 3 marked rows plus
                        // one newly marked file give prevN 3, currN 4, delta 1 and one more file
                        // in the count.
                        prevN = guiMixed.getMultipleSelectionItems().Length;

                        // toggleMultipleSelectionItem returns true when the row is marked after
                        // the call, which decides whether its SongInfos is added to selectedItems
                        // or removed from it.
                        if (guiMixed.toggleMultipleSelectionItem(guiMixed.getSelectedItemIndex()))
                            selectedItems.Add((SongInfos)guiMixed.getSelectedItem());
                        else
                            selectedItems.Remove((SongInfos)guiMixed.getSelectedItem());

                        currN = guiMixed.getMultipleSelectionItems().Length;

                        int delta = currN - prevN;

                        // selectedItem's type picks which counter takes the delta; other entry
                        // types change neither counter.
                        switch (selectedItem.type)
                        {
                            case EntryType.File:
                                nFileSelected = nFileSelected + delta;
                                break;
                            case EntryType.Directory:
                                nFolderSelected = nFolderSelected + delta;
                                break;
                        }

                        string line1 = Program.translate("Press \"ENTER\" to select/deselect an item");
                        string line2 = string.Format(Program.translate("Current selection") + ": {0} files, {1} " + Program.translate("folders"), nFileSelected, nFolderSelected);

                        // The header message is rebuilt after every toggle, so it always shows the
                        // totals after the last change.
                        copyForm.setHeaderMessage(line1 + "\n" + line2);
                    }

                    break;
                #endregion

                #region GESTIONE LISTE NO MIXED
                case FUNCTION_AREA.SONGLIST:
                    {

                        /************* SELEZIONE *************/
                        if (this.status == CopyStatus.SELECT)
                        {
                            GUICursorList guiList = getGUIListActive();

                            //indice multi selezione prima di aggiungere o togliere
                            prevN = guiList.getMultipleSelectionItems().Length;

                            // Same toggle bookkeeping as the mixed list, applied to the folder or
                            // quick list that is currently active.
                            if (guiList.toggleMultipleSelectionItem(guiList.getSelectedItemIndex()))
                                selectedItems.Add((SongInfos)guiList.getSelectedItem());
                            else
                                selectedItems.Remove((SongInfos)guiList.getSelectedItem());

                            //totale selezioni corrente
                            currN = guiList.getMultipleSelectionItems().Length;

                            int delta = currN - prevN;

                            switch (selectedItem.type)
                            {
                                case EntryType.File:
                                    nFileSelected = nFileSelected + delta;
                                    break;
                                case EntryType.Directory:
                                    nFolderSelected = nFolderSelected + delta;
                                    break;
                            }

                            string line1 = Program.translate("Press \"ENTER\" to select/deselect an item");
                            string line2 = string.Format(Program.translate("Current selection") + ": {0} files, {1} " + Program.translate("folders"), nFileSelected, nFolderSelected);

                            copyForm.setHeaderMessage(line1 + "\n" + line2);
                        }
                        /************* COPIA / MOVE *************/
                        else if(status == CopyStatus.COPY | status == CopyStatus.CUT)
                        {

                            switch (selectedItem.type)
                            {
                                //se entra in una directory il comportamento viene mimato da MediaBrowser
                                case EntryType.Directory:
                                    isFromSearch = false;
                                    hideSearchForm();
                    
                                    // Clearing the saved position makes the entered folder open at
                                    // its top, matching the new ListIndex passed to the rebuild
                                    // below.
                                    Program.position.Clear();
                                    Program.GoIntoSubDir(selectedItem.path, false);

                                    Build_ShowSongList(Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
                                                                              new ListIndex(), SONGLIST_MODE.FOLDERS);
                                    SetHeaderListWithPath(Program.ActualPath);

                                    break;
                            }

                        }
                    }

                    break;

                // These areas are not used by the copy screen, so ENTER does nothing there.
                case FUNCTION_AREA.INTERPRET:
                case FUNCTION_AREA.GENRE:
                case FUNCTION_AREA.INFOS:
                case FUNCTION_AREA.PLAYLIST:
                    break;
                #endregion
            }
        }
        #endregion


        #region BUILD

        /// <summary>
        /// Mostra la lista attiva e imposta l'help della form di copia
        /// </summary>
        /// <param name="active"></param>
        protected override void ShowLibrary(object active)
        {
            base.ShowLibrary(active);
            Program.helpForm.setWindow("copyForm");
        }

        /// <summary>
        /// Per lista non mixed
        /// </summary>
        /// <param name="numElements"></param>
        /// <param name="index"></param>
        /// <param name="type"></param>
        public override void Build_ShowSongList(int numElements, ListIndex index, SONGLIST_MODE type)
        {
            // Sets the mode and the active area before filling the list, since the ENTER handler
            // switches on activeWin.
            this.songListMode = type;
            this.activeWin = FUNCTION_AREA.SONGLIST;

            AddItems2SongList(numElements);

            // The list first scrolls to the saved first index, then further if the selected index
            // falls below the last visible row.
            guiListSong.scrollToItem(index.first);
            int last = guiListSong.getLastVisibleIndex();
            if (index.selected > last)
                guiListSong.scrollToItem(index.selected);

            ShowLibrary(guiListSong);

            headerListForm.labBpmMkVisible(false);
            headerListForm.ShowSelectAllButton();
            // Keeps the selection inside the list: with 10 elements and a saved index of 12 the
            // selection becomes 9, and with 0 elements it becomes -1.
            if (index.selected >= numElements)
                index.selected = numElements - 1;
            guiListSong.selectItemByIndex(index.selected);

            guiListSong.setPointedItem(-1); //serve per mettere in "deselction" la selezione
            guiListSong.clearSelection();

            // In COPY and CUT no marks are restored; only the back button state is refreshed.
            if (status != CopyStatus.SELECT)
            {
                this.backButton_checkDisable();
                return;
            }


            #region SELEZIONE

            //scandisci la lista di tutti gli elementi, toglile da lista dis elezione e riempi tutto nella lista seleziona
            for (int i = 0; i < numElements; i++)
            {
                // Re-marks every row whose path equals that of a saved selection, so marks survive
                // leaving and re-entering a folder. The break stops at the first match so a row is
                // toggled at most once; the work is rows times saved items.
                for (int j = 0; j < selectedItems.Count; j++)
                {
                    if (((SongInfos)getSongAtIndex(i)).path.Equals(((SongInfos)selectedItems[j]).path))
                    {
                        guiListSong.toggleMultipleSelectionItem(i);
                        break;
                    }
                }
            }

            #endregion

        }



        /// <summary>
        /// Per lista mixed
        /// </summary>
        /// <param name="index"></param>
        public override void Build_ShowMixedList(ListIndex index)
        {

            // The mixed list has no song-list mode; activeWin is set so ENTER takes the
            // ALL_TYPE_ENTRY branch.
            this.songListMode = SONGLIST_MODE.NONE;
            this.activeWin = FUNCTION_AREA.ALL_TYPE_ENTRY;
            AddEntry2MixList(mixedList.Count);

            guiListMixed.scrollToItem(index.first);
            int last = guiListMixed.getLastVisibleIndex();
            if (index.selected > last)
                guiListMixed.scrollToItem(index.selected);

            ShowLibrary(guiListMixed);

            headerListForm.labBpmMkVisible(false);
            headerListForm.ShowSelectAllButton();
            guiListMixed.selectItemByIndex(index.selected);

            // The header shows the search text in quotes followed by the fileString returned by
            // the last search.
            SetHeaderListText(string.Format("\"{0}\" " + fileString, searchString));
            guiListMixed.clearSelection();

            if (status != CopyStatus.SELECT)
            {
                this.backButton_checkDisable();
                return;
            }



            #region SELEZIONE

            //scandisci la lista di tutti gli elementi, toglile da lista dis elezione e riempi tutto nella lista seleziona
            for (int i = 0; i < selectedItems.Count; i++)
            {
                // The loops run the other way round from the song list: for each saved item, the
                // first mixedList entry with the same path is toggled.
                for (int k = 0; k < mixedList.Count; k++)
                {
                    if (((SongInfos)mixedList[k]).path.Equals(((SongInfos)selectedItems[i]).path))
                    {
                        guiListMixed.toggleMultipleSelectionItem(k);
                        break;
                    }
                }
            }
            #endregion
        }
        #endregion



        #region CONTROLS
        /// <summary>
        /// Seleziona / deseleziona tutta la lista corrente
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void headerListForm_KeyHit(object sender, virtualKeybEventArgs e)
        {

            if (e.Code == PanelTouch.virtualKey.KSELECT_ALL)
            {

                // The counters are rebuilt from zero after the toggle-all below.
                nFolderSelected = 0;
                nFileSelected = 0;

                GUICursorList guiList = getGUIListActive();
                prevN = guiList.getMultipleSelectionItems().Length;

                // Toggles every row; currN afterwards is 0 when everything was cleared, otherwise
                // the number of marked rows.
                guiList.toggleMultipleSelectionAllItem();
                currN = guiList.getMultipleSelectionItems().Length;

                if (activeWin == FUNCTION_AREA.ALL_TYPE_ENTRY)
                {
                    // In the mixed list every entry of mixedList is appended to selectedItems.
                    selectedItems.AddRange(mixedList);
                }
                else
                {

                    // When rows end up marked, selectedItems is replaced by the first currN rows
                    // read through getSongAtIndex, and each one is counted by type. For example, 2
                    // folders and 5 files give "5 files, 2 folders".
                    if (currN > 0)
                    {
                        selectedItems.Clear();

                        for (int i = 0; i < currN; i++)
                        {
                            selectedItems.Add(getSongAtIndex(i));

                            selectedItem_Temp = (SongInfos)selectedItems[i];
                            switch (selectedItem_Temp.type)
                            {
                                case EntryType.File:
                                    nFileSelected++;
                                    break;
                                case EntryType.Directory:
                                    nFolderSelected++;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Deselecting all empties the saved selection as well, and the counters
                        // stay at zero.
                        selectedItems.Clear();
                    }



                    string line1 = Program.translate("Press \"ENTER\" to select/deselect an item");
                    string line2 = string.Format(Program.translate("Current selection") + ": {0} files, {1} " + Program.translate("folders"), nFileSelected, nFolderSelected);

                    copyForm.setHeaderMessage(line1 + "\n" + line2);
                }
            }


        }


        /// <summary>
        /// territorio controllo form copia
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void filterBarForm_KeyHit(object sender, virtualKeybEventArgs e)
        {
            switch (e.Code)
            {
                #region read form
                // Returns to the folder view at the saved position, closing any search results and
                // the search form.
                case PanelTouch.virtualKey.KFOLDERS:
                    filterBarForm.SelectKey(FilterBarForm.KeyCode.FOLDER, true);
                    WaitRedraw();
                    Build_ShowSongList(Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
                                                                Program.position.Actual, SONGLIST_MODE.FOLDERS);
                    SetHeaderListWithPath(Program.ActualPath);
                    hideSearchForm();
                    isFromSearch = false;
                    break;



                // These filter keys have no action on the copy screen.
                case PanelTouch.virtualKey.KTITLE:
                case PanelTouch.virtualKey.KINTERP:
                case PanelTouch.virtualKey.KPLIST:
                    break;

                #endregion


                #region common buttons
                // Leaves the copy screen without copying and returns to the main form.
                case PanelTouch.virtualKey.KSELECT:
                    Program.hideCopyForm();
                    Program.showMainForm();
                    break;


                case PanelTouch.virtualKey.KCUT:
                    setPhase2(CopyStatus.CUT);
                    break;


                case PanelTouch.virtualKey.KCOPY:
                    setPhase2(CopyStatus.COPY);
                    break;


                // The destination is whatever folder is currently shown.
                case PanelTouch.virtualKey.KPASTE:
                    string dest = Program.ActualPath;
                    bool ok = false;

                    //se la destinazione è non valida esci
                    if (!checkDestinationPath(selectedItems, dest))
                        break;


                    //copia se attivo stato copia e viceversa
                    if (status == CopyStatus.COPY)
                        ok = copySelectedItemsList(selectedItems, dest, false);
                    else
                        ok = copySelectedItemsList(selectedItems, dest, true);

                    //se fa esito positivo (anche errori su file singoli contano come positivo (x filesystem crash)
                    //aggiorna la vista corrente e vai alla destinazione
                    //in caso contrario torna alla home
                    if (ok)
                    {
                        // Program.ActualPath is still the destination here, so the rescan
                        // refreshes the folder the main form then opens.
                        Program.rescanFolder(Program.ActualPath, false);
                        copyForm.Hide();
                        Program.showMainForm(dest);
                    }
                    else
                    {
                        copyForm.Hide();
                        Program.showMainForm();
                    }


                    break;

                #endregion


                #region special buttons
                // The search input panel is reused for typing the folder name, and its dispose
                // delegate is pointed at doNewFolderOp so OK creates the folder instead of
                // searching.
                case PanelTouch.virtualKey.KNEWDIR:

                    //Start input panel
                    searchForm.setTitleString("NEW FOLDER");
                    searchForm.setSearchString("");
                    searchForm.setDisposeDelegate(new KeyboardDisposeDelegate(doNewFolderOp));
                    searchForm.Show();
                    break;



                #endregion

                #region QUICK LIST
                // The quick-list select key has no action on this screen.
                case PanelTouch.virtualKey.KSEL_OTF:
                    break;
                #endregion
            }

        }
        #endregion



        #region COPY/MOVE
        /// <summary>
        /// ESegue operazioni logiche per inizio fase di copia
        /// </summary>
        /// <param name="st"></param>
        private void setPhase2(CopyStatus st)
        {
            GUICursorList guiList = getGUIListActive();
            // currN holds the mark count from the last toggle or select-all, so COPY and CUT do
            // nothing until something is marked.
            if (currN > 0)
            {
                //se sei in quickList equivale a cambiare sorgente
                if(quick)
                    Program.SelectNewMedia(mediaBrowser.internalDrive.type);
                    
                // srcDir is passed to the database only when a move is pasted.
                srcDir = Program.ActualPath;




                // status changes before the list is rebuilt, so Build_ShowSongList skips restoring
                // marks and ENTER starts navigating folders.
                status = st;

                saveSelectedItemsList();

                headerListForm.disableSelectButton();
                filterBarForm.setPhase2();
                this.backButton_checkDisable();
            }
        }



        private void saveSelectedItemsList()
        {
            // Switches the view to destination choosing: new header texts, the folder list at the
            // saved position, and no search form.
            Program.activityIndicator.Show();
            
            copyForm.setHeaderMessage("Select destination folder and press \"PASTE\" button");
            copyForm.setHeaderTitle("2. PASTE");

            filterBarForm.SelectKey(FilterBarForm.KeyCode.FOLDER, true);
            WaitRedraw();
            Build_ShowSongList(Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
                                                       Program.position.Actual, SONGLIST_MODE.FOLDERS);
            SetHeaderListWithPath(Program.ActualPath);
            hideSearchForm();
            isFromSearch = false;

            // Marks are switched off and cleared on the song list so nothing appears selected
            // while browsing; selectedItems itself is kept for PASTE.
            guiListSong.enableMultipleSelection(false);
            guiListSong.clearSelection();
            guiListSong.refresh(false);

            Program.activityIndicator.Hide();

        }


        /// <summary>
        /// controlla validità path di destinazione copia
        /// </summary>
        /// <param name="siList"></param>
        /// <param name="destFolder"></param>
        /// <returns></returns>
        private bool checkDestinationPath(ArrayList siList, string destFolder)
        {

            //se destFolder non esiste, return false
            if (!System.IO.Directory.Exists(destFolder))
            {
                // A missing destination is reported and rejected before any entry is checked.
                messageBox.ShowModal("Error", "Destination folder does not exist", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                return false;
            }



            //se selectedList contiene una directory che è comune con destFolder, return false
            foreach (SongInfos si in siList)
            {

                switch (si.type)
                {
                    case EntryType.Directory:
                        {
                            // For a folder, the target is destFolder plus its title. Adding a
                            // trailing backslash to both sides means source C:\A with destination
                            // C:\A\B gives C:\A\B\A\, which starts with C:\A\ and is rejected.
                            // Destination C:\AB gives C:\AB\A\ and is accepted, and pasting into
                            // C:\ gives C:\A\ and is rejected.
                            string longestPath = Path.Combine(destFolder, si.titolo);

                            if ((longestPath + "\\").StartsWith(si.path + "\\"))
                            {
                                messageBox.ShowModal("Error", "Files are already in this directory.\nSelect another destination.",
                                                                         MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                                return false;
                            }

                        }
                        break;
                    case EntryType.File:
                        {

                            //se path del file combaciano return false
                            string filename = Path.GetFileName(si.path);
                            string pathFile = Path.Combine(destFolder, filename);

                            // A file is rejected only when its target equals its current path,
                            // which means its own folder is the destination; string.Equals
                            // compares case-sensitively.
                            if (pathFile.Equals(si.path))
                            {
                                messageBox.ShowModal("Error", "Files are already in this directory.\nSelect another destination.",
                                                                         MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                                return false;
                            }
                        }
                        break;

                }
            }


            // Every entry passed, which also covers an empty list.
            return true;
        }



        /// <summary>
        /// Conteggia tutti i file selezionati nella lista
        /// </summary>
        /// <param name="siList"> lista di file selezionati</param>
        /// <returns></returns>
        private int countTotalSelectedFiles(ArrayList siList)
        {
            // The field is reset and then built up: each file adds one, and each folder hands the
            // running total to countTotalDirectoryFiles, which returns the new total including its
            // contents.
            nTotSelFiles = 0;
            foreach (SongInfos si in siList)
            {
                switch (si.type)
                {
                    //controlla tipo sia file e aumenta il conteggio in caso
                    //aggiornando progressform
                    case EntryType.File:
                        nTotSelFiles++;

                        // While Program.progressForm is visible, its Max follows the growing count
                        // so the total is shown before copying starts.
                        if(Program.progressForm!=null && Program.progressForm.isVisible())
                        {
                           
                            Program.progressForm.Max = nTotSelFiles;
                            Program.progressForm.SetMessage(string.Format(Program.translate("File copied:") +
                                                        " {0} " +Program.translate("of") +" {1}", Program.progressForm.Value, Program.progressForm.Max), "Copy file");
                        }
                        break;

                    //in caso di directory viene esplorata la sottostruttura
                    case EntryType.Directory:
                            nTotSelFiles = mediaBrowser.countTotalDirectoryFiles(si.path, nTotSelFiles);
                        break;
                }
            }
            return nTotSelFiles;
        }


        /// <summary>
        /// esegue copia di tutti i file e cartelle contenuti
        /// in una sola lista
        /// </summary>
        /// <param name="siList">lista da copiare</param>
        /// <param name="destFolder">destinazione</param>
        /// <param name="move">true for move false for copy</param>
        /// <returns></returns>
        private bool copySelectedItemsList(ArrayList siList, string destFolder, bool move)
        {
            //codice più corto di mezza riga
            string title = Program.translate("Copy");

            //aggiorna messaggi di dialog
            if (move)
                title = Program.translate("Move");


            //testo di dialog  window
            string tit = title;
            // The message names the action and the destination as returned by
            // Program.getPathToShow, and asks for confirmation.
            string msg = string.Format("{0} " + Program.translate("selected items into") + ":\n\"{1}\"\n" +
                            Program.translate("Are you sure?"), title, Program.getPathToShow(destFolder));
            mediaBrowser.modified = true;

            //chiedi all'utente conferma di operazione
            messageBox.ShowModal(tit, msg, MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);


            //se primo dialog è affermativo
            if (messageBox.result)
            {
                // A confirmed paste starts with askAgain true, so the first name conflict of this
                // paste asks the user again.
                askAgain = true;

                //setup inizialiale barra progresso
                if (progressForm != null)
                {
                    progressForm.Show();
                    // Max starts at 0 and is raised by countTotalSelectedFiles as files are
                    // counted.
                    progressForm.Max = 0;
                    progressForm.Value = 0;
                    progressForm.SetMessage(string.Format(Program.translate("File copied:") + " {0} " +
                                        Program.translate("of") + " {1}", progressForm.Value, progressForm.Max), "Copy file");
                }

                #region setup limite file e check
                //setup limite file e check
                int limit = 100;
                int nTot = countTotalSelectedFiles(siList);
                // Above 100 files in total, folder contents included, the user must confirm again;
                // No hides the progress form and returns false, which sends PASTE back to the
                // default main form. The same threshold later decides between a direct database
                // update and the rebuild notice.
                if (nTot > limit)
                {
                    messageBox.ShowModal("Warning", "To transfer many files,\n" +
                        "it is recommended to use a PC.\n" +
                        "Do you want to proceed anyway?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                    if (!messageBox.result)
                    {
                        progressForm.Hide();

                        return false;
                    }
                }
                #endregion


                #region copy/paste file or folder!!
                try
                {

                    //scansione della lista
                    foreach (SongInfos si in siList)
                    {
                        switch (si.type)
                        {

                            #region FILE
                            case EntryType.File:
                                {
                                        

                                    //trova il nome del file e copialo in direcotory di destinazione
                                    string filename = Path.GetFileName(si.path);
                                    // The file keeps its name under destFolder; conflicts with
                                    // existing files are settled inside copyFile through askAgain
                                    // and overwrite.
                                    string pathFile = Path.Combine(destFolder, filename);
                                        
                                    
                                    //CORE FUNCTION
                                    bool copied = mediaBrowser.copyFile(si.path, pathFile, ref askAgain, ref overwrite);

                                    #region SPOSTA FILE SORGENTE

                                    //se la copia viene fatta cancellare il file originale
                                    if (move && copied)
                                        deleteFile(si.path);
                                    #endregion



                                } break;
                            #endregion


                            #region DIRECTORY
                            case EntryType.Directory:
                                {

                                    //trova nome cartella e copia tuot in un altra cartella stesso nome in path destinazione
                                    string pathFolder = Path.Combine(destFolder, si.titolo);


                                    //CORE  - copia della cartella con emptyFolders settato
                                    bool ok = mediaBrowser.copyDirectory(si.path, pathFolder, true, ref askAgain, ref overwrite);
                                    // A false result from copyDirectory ends the whole paste with
                                    // false, and entries copied before it stay in place. On
                                    // success, a move then deletes the source tree recursively.
                                    if (!ok)
                                    {
                                        progressForm.Hide();
                                        return false;
                                    }

                                    #region SPOSTA CARTELLA SORGENTE
                                    //se la copia viene fatta cancellare il file originale
                                    //inclusa sua struttura
                                    if (move)
                                        Directory.Delete(si.path, true);
                                    #endregion

                                } break;
                            #endregion
                        }


                        //aggiorna la barra progresso sui file
                        if (progressForm != null)
                        {
                            // Value advances once per entry of siList, after that entry's copy
                            // (and delete, for a move) has finished.
                            progressForm.Value += 1;
                            progressForm.SetMessage(string.Format(Program.translate("File copied:") + " {0} " + Program.translate("of") + " {1}",
                                                                    progressForm.Value, progressForm.Max), "Copy file");

                            // Abort is checked only between entries, so the entry in progress
                            // completes and earlier ones remain at the destination.
                            if (progressForm.abort)
                            {
                                progressForm.Hide();
                                return false;
                            }


                        }
                    }
                    #endregion

                }
                catch
                {
                    // Any exception thrown by the copy loop lands here. The database step is
                    // skipped, as it would list every entry, but true is still returned, so the
                    // view moves to the destination.
                    messageBox.ShowModal("Error", "Unable to copy all files!\n" +
                                  "Please check the free memory\n on disk and try again", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    if (progressForm != null)
                        progressForm.Hide();
                    return true;
                }

                //FASE AGGIORNAMENTO DATABASE!
                if (nTot > limit)
                {
                    // Above the threshold the database is not updated here; the user is told to
                    // rebuild it, and the paste still counts as successful.
                    messageBox.ShowModal("Warning", "You must rebuild database.\n" +
                                                    "Setup->Database->Rebuild",
                                                    MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);

                    if (progressForm != null)
                        progressForm.Hide();

                    return true;
                }
                else
                {
                    if (progressForm != null)
                    {
                        // The bar is reused as a 0 to 100 percentage for the database phase that
                        // follows.
                        progressForm.Value = 0;
                        progressForm.Max = 100;
                        progressForm.SetMessage("Updating database...", "Copy file");

                    }

                    //event handler update
                    database.UpdateProgress += new UpdateDatabaseProgress(database_UpdateProgress);
                    // Attached for the database call below so that its progress events reach the
                    // progress form.
                    database.ChangeProgress += new ChangeDatabaseProgress(database_ChangeProgress);

                    // A move passes srcDir, taken from the path shown when COPY or CUT was
                    // pressed.
                    if (move)
                        database.MoveItemCrossDb(siList, destFolder, srcDir);
                    else
                        database.CopyItemCrossDb(siList, destFolder);

                    database.UpdateProgress -= new UpdateDatabaseProgress(database_UpdateProgress);
                    if (progressForm != null)
                        progressForm.Hide();
                }

                return true;
            } //end if messageBox.result - vero confermato

            // Reached when the first confirmation was answered No; nothing has been copied.
            return false;
        }

        /// <summary>
        /// gestisce layout per nuovo UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void database_ChangeProgress(object sender, messageEventArgs e)
        {
            if (progressForm != null)
            {
                // Each change of database phase resets the bar to 0% and shows the event text as
                // the title.
                progressForm.Value = 0;
                progressForm.SetOnlyMessage(Program.translate("Updating database...") + " " + "0%");
                progressForm.SetOnlyTitle(e.Text);
            }
        }

        /// <summary>
        /// Gestisce layout per nuovo UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void database_UpdateProgress(object sender, intEventArgs e)
        {
            if (progressForm != null)
            {
                // e.Sel is used directly as the percentage shown.
                progressForm.Value = e.Sel;
                progressForm.SetOnlyMessage(string.Format(Program.translate("Updating database...") + " {0}%", progressForm.Value));
            }
        }


        /// <summary>
        /// Cancellazione file recuperato da metodo dir
        /// </summary>
        /// <param name="file"></param>
        private void deleteFile(string file)
        {
            //in quickList the item is removed from the onTheFlyContent
            if (quick)
            {
               
                // In quick mode, a path not found in onTheFlyContent makes the method return
                // before the side files below are touched. When it is found, the on-the-fly list
                // drops an item and the filter bar shows the new count, and the file on disk is
                // left in place by this branch.
                int index = onTheFlyContent.getIndexFromPath(file);
                if(index >=0 && index < onTheFlyContent.nItems)
                {
                    onTheFlyContent.deleteItem();
                    filterBarForm.SetQuickListSong(onTheFlyContent.nItems);

                }
                else return;


            }
            else
            {

                // File.Delete fails on read-only files, so the flag is cleared first; the same is
                // done for each side file below.
                Program.removeFileReadOnlyFlag(file);
                File.Delete(file);
            }
            //togli anche il dat, bak se presente (usato per i cdg al cambio della copia)
            string path = Path.GetDirectoryName(file);
            // The suffix is appended to the full name, so song.mp3 is paired with song.mp3.dat.
            string dat = file + ".dat";
            if (File.Exists(dat))
            {
                Program.removeFileReadOnlyFlag(dat);
                File.Delete(dat);
            }

            // Same rule as the .dat file: song.mp3 is paired with song.mp3.bak.
            string bak = file + ".bak";
            if (File.Exists(bak))
            {
                Program.removeFileReadOnlyFlag(bak);
                File.Delete(bak);
            }

            //anche il cdg se presente
            string extension = Path.GetExtension(file).ToLower();
            // Only .mp3 files, compared in lower case, take a .cdg of the same base name with
            // them; for example C:\k\song.MP3 also removes C:\k\song.cdg when it exists.
            if (extension == ".mp3")
            {
                string cdg = Path.ChangeExtension(file, ".cdg");
                if (File.Exists(cdg))
                {
                    Program.removeFileReadOnlyFlag(cdg);
                    File.Delete(cdg);
                }
            }
        }
        #endregion

    }
}
