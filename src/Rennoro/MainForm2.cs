/*
 * Runs the main playback screen. It arranges a karaoke lyric view, a CDG view, a chord strip and a
 * text-settings button alongside shared library, mixer, chords, effects and recorder panels, and
 * shows one panel layout at a time. The key, encoder and side-button handlers override the base
 * form and send each input to whichever panel is visible, falling back to the base handler. Every
 * Show...Win method first calls HideAllWin, which saves the library's path, area and mode for
 * ShowLibraryWin to restore, and each then refreshes the side buttons through setSideButton.
 * Handlers are attached in showComponents and detached in hideComponents, so those two calls must
 * stay paired. Key and tempo keys act on the current song, or on the engine's next-song offsets
 * while focus is on the next song.
 */
using System;
using System.IO;
using GUI;

namespace Rennoro
{
	class MainForm2 : Form
	{
        /// <summary>
        /// Zoom value given to the CDG view in half-height layouts, both at start-up and in
        /// HideAllWin. In those layouts the view is centred horizontally as (679 - getCurW()) / 2.
        /// </summary>
        private const int CDG_ZOOM_HALF = 906;
        /// <summary>
        /// Zoom value given to the CDG view in the karaoke window and in full-screen karaoke. Those
        /// layouts centre the view as if its width were twice getCurW().
        /// </summary>
        private const int CDG_ZOOM_FULL = 1921;

		private System.Collections.ArrayList guiListContainer = new System.Collections.ArrayList();
		
		/// <summary>
		/// Panels shared with other forms through Program. This form only shows and hides them,
		/// reads their state and forwards input to them.
		/// </summary>
		private BrowserForm browserForm;
		private FooterForm footerForm;
        private MarkerForm markerForm;
        private Markers markers;
        private ChordsForm chordsForm;
        private MixerForm mixerForm;
        private EffectForm effectForm;
        private RecForm recForm;
        /// <summary>
        /// True while the lyric view fills the whole LCD with the header and main bar hidden.
        /// OpenFullScreenKaraoke sets it, CloseFullScreenKaraoke clears it, and Esc and
        /// pressKaraoke read it to decide whether to leave full screen.
        /// </summary>
        private bool isOnlyKar;
        /// <summary>
        /// Lets showComponents apply the saved LCD font and colour setup only on the first showing
        /// of this form, not on every return to it.
        /// </summary>
        private bool firstLoad = true;
        /// <summary>
        /// Karaoke view width and its full and half heights, fixed at 679, 369 and 174 in
        /// initializeComponents. Layouts switch the view between the two heights, and the chord
        /// strip takes 79 of the full height.
        /// </summary>
        public int wKaraoke;
        public int hKaraoke;
        public int hHalfKaraoke;
        /// <summary>
        /// Snapshot of the library's folder path, function area and list mode. HideAllWin takes it
        /// whenever it hides a visible browser, and ShowLibraryWin writes it back; several public
        /// methods set it directly to choose what the next ShowLibraryWin opens.
        /// </summary>
        private string mainPath;
        private BrowserForm.FUNCTION_AREA mainArea;
        private BrowserForm.SONGLIST_MODE mainMode;
        /// <summary>
        /// Remembers whether the list was last put in full or half screen, so ShowLibraryWin and
        /// ShowMixerWin reopen in the same layout.
        /// </summary>
        private bool fullScreenList;
        /// <summary>
        /// Panel Esc returns to when it closes the search form: the mixer, the chords panel, or
        /// null for the karaoke window or library.
        /// </summary>
        private GUIView prec;
        /// <summary>
        /// Set when a next-song key or BPM offset changes. setupSaveButton reads it to light the
        /// Save button and then clears it.
        /// </summary>
        private bool isNextBpmKeyMod = false;
        /// <summary>
        /// While true, the key and BPM keys change engine.NextTranspose and engine.NextDeltaBpm for
        /// the next song instead of the current one. setFocusOnNext keeps the header and footer
        /// highlights in step with it.
        /// </summary>
        private bool focusOnNextSong = false;
        /// <summary>
        /// True only while the karaoke window is the active layout. showChordsOnKaraokeWin uses it
        /// to decide whether the bottom strip goes to chords, and HideAllWin clears it before any
        /// other layout opens.
        /// </summary>
        private bool isChordsOnKaraokeWin = false;
        public GUIKaraoke karaoke;
        public GUICdg cdgView;
        public GUIButton txtBtn;
        private TextPanel setupPanel;
		
		public MainForm2(GUIController gCtrl, Engine e): base(gCtrl, e)
		{
			// Builds the karaoke view, text button and CDG view before the shared panels below are
			// fetched from Program. At that point those fields are still null, so only widgets
			// this form creates itself can be used there.
			initializeComponents();
            // An empty path makes the first ShowLibraryWin call backToRoot instead of scanning a
            // folder.
            mainPath = "";
            mainMode = BrowserForm.SONGLIST_MODE.FOLDERS;
            mainArea = BrowserForm.FUNCTION_AREA.SONGLIST;
            browserForm = Program.browserForm;
            footerForm = Program.footerForm;
            markerForm = Program.markerForm;
            chordsForm = Program.chordsForm;
            mixerForm = Program.mixerForm;
            markers = Program.markers;
            effectForm = Program.effectForm;
            recForm = Program.recForm;

            firstLoad = true; 

            
		}

        /// <summary>
        /// Recomputes the side-bar button states from engine and panel state. Mixer and Chords are
        /// disabled when nothing plays or an MP3 plays; for MIDI they are SELECTED when their panel
        /// is visible. Edit is usable during playback unless a jump is running, and when stopped
        /// only if the playlist window is active and holds at least one playlist.
        /// </summary>
        void setSideButton()
        {
            if (engine.isPlaying)
            {
                if (engine.isMp3)
                {
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DISABLED);
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DISABLED);
                }
                else
                {
                    if (mixerForm.isVisible())
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.SELECTED);
                    else
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DEFAULT);

                    if (chordsForm.isVisible())
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.SELECTED);
                    else
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DEFAULT);
                }


                if(!engine.IsJumping) mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
                else mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            }
            else
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DISABLED);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DISABLED);

                if (browserForm.isPlaylistWindowActive())
                {
                    if (browserForm.playlistManager.getPlaylistCount() > 0)
                    {
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
                    }
                    else
                    {
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
                    }
                }
                else
                {
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
                }
               
            }

            // Library and EFX mirror their panels' visibility whatever the playback state, and
            // Setup is always returned to its default state.
            if (browserForm.isVisible())
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);
            else
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DEFAULT);

           
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.DEFAULT);

            if (effectForm.isVisible())
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.SELECTED);
            else
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DEFAULT);

        }

        protected override void showComponents()
        {
            base.showComponents();
			
			// Tells the shared browser that this form now hosts it; hideComponents clears the flag
			// again when the form goes away.
			browserForm.isMainForm = true;

            mainBarForm.resizeLibrary = true;
            mainBarForm.resizeMixer = true;

            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KLIBRARY, "SONGS");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMIXER, "MIXER");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KCHORDS, "CHORDS");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMENU, "SETUP");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KSEL_FX_PAGE, "EFX");
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE, true);
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, true);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
            mainBarForm.Show();
			
		  	// When the form is shown while a song is already playing, the header key display and
		  	// the footer are restored at once.
		  	if(engine.isPlaying)
		  	{
		  		headerForm.SetKey(Program.CurrentSongInfo.keySign, engine.transpose);
		  		footerForm.Show();
		  	}
         
		
            // Focus always returns to the current song on entry, which also closes the marker
            // window.
            setFocusOnNext(false);

            engine.ReloadAtStop = false;

            // Karaoke updates are suspended while the layout is rebuilt and resumed only after the
            // karaoke or library window has been chosen.
            engine.suspendKaraoke(true);
            if (firstLoad)
            {
                setupKaraokeLcd();
                firstLoad = false;
            }

            // A playing song opens the karaoke window with the text button shown; otherwise the
            // text panel is closed and the library opens.
            if (engine.isPlaying)
            {
                ShowKaraokeWin();
                txtBtn.setVisible(true);
                txtBtn.draw();
            }
            else
            {
                hideTxtPanel();
                ShowLibraryWin();
                
            }

            engine.suspendKaraoke(false);

            
            // The handlers attached here are removed in hideComponents. Attaching them again
            // without a hide in between would make each event call its handler twice.
            mainBarForm.KeyHit += this.mainBarForm_KeyHit;
            
            browserForm.ChangedSongListFocus += new BrowserForm.ChangedSongListFocusEventHandler(browserForm_ChangedSongListFocus);
            browserForm.DoubleClickSongList += new BrowserForm.DoubleClickSongListEventHandler(browserForm_DoubleClickSongList);
            browserForm.CreatedNewPlaylist += new BrowserForm.NewPlaylistEventHandler(browserForm_CreatedNewPlaylist);

            txtBtn.OnMouseDown += new GUIButton.MouseDownEventHandler(txtBtn_OnMouseDown);
            Program.helpForm.setWindow("mainform");
            engine.RecallWizard();

            // Help topics for the side buttons and the delete button are bound again on each show.
            mainBarForm.setHelpButton1("songs");
            mainBarForm.setHelpButton2("mixer");
            mainBarForm.setHelpButton3("chords");
            mainBarForm.setHelpButton4("edit");
            mainBarForm.setHelpButton5("setup");
            mainBarForm.setHelpButtonDel("del");
        }

        /// <summary>
        /// Toggles the text-settings panel. Closing it restores the button to the LCD background
        /// colour chosen in setup, opening it uses a fixed highlight colour and the SELECTED state.
        /// Either way the button is redrawn once at the end.
        /// </summary>
        void txtBtn_OnMouseDown(object sender, int x, int y)
        {
            if (setupPanel.isVisible())
            {
                setupPanel.Hide();
                txtBtn.setBackColor(SetupVideo.colorListBack[Setup.lcdBkgCol]);
                txtBtn.setState(GUIButton.States.DEFAULT);
            }
            else
            {
                txtBtn.setBackColor(0x1B1836);
                txtBtn.setState(GUIButton.States.SELECTED);
                setupPanel.Show();

            }

            txtBtn.draw();
        }

        /// <summary>
        /// Closes the text-settings panel and hides its button. Every layout except the karaoke
        /// window calls this, and ShowKaraokeWin makes the button visible again.
        /// </summary>
        void hideTxtPanel()
        {
            txtBtn.setState(GUIButton.States.DEFAULT);
            txtBtn.setVisible(false);
            txtBtn.draw();
            setupPanel.Hide();
            txtBtn.setBackColor(SetupVideo.colorListBack[Setup.lcdBkgCol]);
        }

        protected override void hideComponents()
        {
            base.hideComponents();

            hideTxtPanel();

            // HideAllWin also saves the browser's path, area and mode, so the next showing of this
            // form reopens the library where it was left.
            HideAllWin();

            mainBarForm.Hide();
            footerForm.Hide();
			
			karaoke.setVisible(false);
            karaoke.draw();

            // Each -= builds a new delegate for the same target and method, which C# treats as
            // equal, so the handlers added in showComponents are the ones removed.
            mainBarForm.KeyHit -= this.mainBarForm_KeyHit;
            browserForm.ChangedSongListFocus -= new BrowserForm.ChangedSongListFocusEventHandler(browserForm_ChangedSongListFocus);
            browserForm.DoubleClickSongList -= new BrowserForm.DoubleClickSongListEventHandler(browserForm_DoubleClickSongList);
            browserForm.CreatedNewPlaylist -= new BrowserForm.NewPlaylistEventHandler(browserForm_CreatedNewPlaylist);           
            txtBtn.OnMouseDown -= txtBtn_OnMouseDown;

            browserForm.isMainForm = false;

        }

        /// <summary>
        /// A double-click on a song list row is handled exactly like the Play key.
        /// </summary>
        void browserForm_DoubleClickSongList(object sender, intEventArgs e)
        {
            keyPlayPressed();
        }
        
        /// <summary>
        /// Refreshes the Delete key whenever the song list gains or loses focus.
        /// </summary>
        void browserForm_ChangedSongListFocus(object sender, boolEventArgs e)
        {
            manageDeleteKeyEnable(e.Ok);
        }

        #region "encoder change and keypress"
        //Encoder
        protected override void positionBarMoved(int val, bool reject)
        {
            base.positionBarMoved(val, reject);

            // Moving the position bar hands keyboard focus back to the library list when it is on
            // screen.
            if (browserForm.isVisible())
                browserForm.library_SetFocus();


            // Unless the move was rejected, the text lines are scanned in order and the scan stops
            // at the first line at or past the target. For MIDI the line's tick is turned into a
            // bar through getBarBeat and compared with val; for MP3 the tick times 10 is compared,
            // so a tick of 12 counts as 120.
            if (!reject)
            {
                for (int i = 0; i < engine.TextLines.Count; i++)
                {
                    TEXT_EV lTempt;

                    lTempt = (TEXT_EV)engine.TextLines[i];
                    if (!engine.isMp3)
                    {
                        BarPositions barPos = engine.getBarBeat(lTempt.Tick);
                        if (barPos.Bar >= val)
                        {						
                            break;
                        }
                    }
                    else
                    {
                        long a = (long)(lTempt.Tick * 10);
                        if (a >= val)
                        {
                            break;
                        }

                    }

                }
            }
        }
        /// <summary>
        /// Only the first visible panel in the order setup panel, browser, recorder, mixer receives
        /// the encoder step; the others are not touched.
        /// </summary>
        protected override void encoderChanged(int value)
        {
            base.encoderChanged(value);

            if (setupPanel.isVisible())
                setupPanel.slide(value);
            else if (browserForm.isVisible())
                browserForm.scrollCurrentList(value);
            else if (recForm.isVisible())
                recForm.changeValue(value);
            else if (mixerForm.isVisible())
                mixerForm.changeValue(value);

        }

        /// <summary>
        /// The base handler is tried first. Otherwise the browser list scrolls back one row or the
        /// recorder value drops by one, both reported as handled. The mixer instead receives +1 for
        /// this key, and the method then returns false.
        /// </summary>
        protected override bool keyUpPressed()
        {
            if (base.keyUpPressed())
                return true;

            if (browserForm.isVisible())
            {
                browserForm.scrollCurrentList(-1);
                return true;
            }
            else if (recForm.isVisible())
            {
                recForm.changeValue(-1);
                return true;
            }
            else if (mixerForm.isVisible())
            {
                mixerForm.changeValue(1);
            }

            return false;
        }

        /// <summary>
        /// Pages the browser list back by one page when it is on screen.
        /// </summary>
        protected override void keyPageUpPressed()
        {
            base.keyUpPressed();

            if (browserForm.isVisible())
            {
                browserForm.scrollPage(-1);
            }
        }





        /// <summary>
        /// Mirrors keyUpPressed. The browser list scrolls forward a row and the recorder value
        /// rises by one, both reported as handled, while the mixer receives -1 and the method
        /// returns false.
        /// </summary>
        protected override bool keyDownPressed()
        {
            if (base.keyDownPressed())
                return true;

            if (browserForm.isVisible())
            {
                browserForm.scrollCurrentList(1);
                return true;
            }
            else if (recForm.isVisible())
            {
                recForm.changeValue(1);
                return true;
            }
            else if (mixerForm.isVisible())
            {
                mixerForm.changeValue(-1);
            }

            return false;
        }

        /// <summary>
        /// Pages the browser list forward by one page when it is on screen.
        /// </summary>
        protected override void keyPageDownPressed()
        {
            base.keyDownPressed();

            if (browserForm.isVisible())
            {
                browserForm.scrollPage(1);
            }
            
        }

        /// <summary>
        /// Start/stop recording is accepted only while the recorder panel is visible.
        /// </summary>
        protected override void keyStartRecPressed()
        {
            if (recForm.isVisible())
                recForm.StartStopRec();
        }

        /// <summary>
        /// Backspace steps back in the browser only while it is visible.
        /// </summary>
        protected override void keyBackSpacePressed()
        {
            if (browserForm.isVisible())
            {
                Program.browserForm.esc();
            }
        }

        /// <summary>
        /// Queues the selected library file as the next song while another plays. It returns false
        /// when the entry is not a file or the file is no longer on disk. Otherwise it opens the
        /// karaoke window, handles the running playlist and hands the song to
        /// Program.addNextSongItem. A declined interrupt prompt returns true with nothing queued.
        /// </summary>
        private bool selectNextSong()
        {
            PlayList playingPlaylist = null;
            int pos = 0;
            SongInfos p = browserForm.selectedItem;
            bool ok = false;
            if (browserForm.selectedItem.type == EntryType.File)
            {
                // When the pick comes from the playlist window, its row and playlist are kept so
                // the playlist can carry on from this song.
                if (browserForm.isPlaylistWindowActive())
                {
                    {
                        pos = browserForm.getSelectedRow().selected;
                        playingPlaylist = browserForm.getSelectedPlaylist();
                    }
                }
                p = browserForm.selectedItem;           

                if (!File.Exists(p.path))
                    return false;

                ShowKaraokeWin();
                ok = true;
            }

            if (ok)
            {
                // The interrupt prompt appears only when a playlist is playing and the pick did
                // not come from the playlist window.
                if (browserForm.playlistManager.getPlayingPlaylist() != null && playingPlaylist == null)
                {
                    bool ok2 = showInterruptPlaylistMessage();
                    if (!ok2)
                        return true;
                }

                if (playingPlaylist != null)
                {
                    browserForm.playlistManager.setPlayingPlaylist(playingPlaylist, pos);
                }

                Program.addNextSongItem(p);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Routes Enter by priority: setup panel, marker window, effect edit mode, focused library
        /// list, then recorder. A true result means the key was used up and the caller stops.
        /// </summary>
        protected override bool keyEnterPressed()
        {
            if (base.keyEnterPressed())
                return true;

            if (setupPanel.isVisible())
            {
                setupPanel.enter();

            }
            else if (markerForm.isMarkerWinActive())
            {
                // At end of song no jump is made, but Enter still counts as handled.
                if (!engine.isEndOfSong)
                {
                    GotoProc();
                    markerForm.Hide();

                    if (browserForm.isVisible())
                        browserForm.library_SetFocus();

                }

                return true;

            }
            else if (effectForm.editMode)
            {
                effectForm.keyEnterPressed();
                return true;
            }
            else if (browserForm.library_hasFocus() && browserForm.isVisible())
            {
                // With nothing playing, or with the song paused, a selected file is loaded at
                // once. During playback it is queued as the next song instead.
                if (browserForm.selectedItem.type == EntryType.File)
                {
                    if (!engine.isPlaying || (engine.isPlaying && engine.isPause))
                    {
                        
                        // Loading from the playlist window makes that playlist the playing one,
                        // starting at the selected row.
                        if (browserForm.isPlaylistWindowActive())
                        {
                            int pos = browserForm.getSelectedRow().selected;
                            browserForm.playlistManager.setPlayingPlaylist(browserForm.getSelectedPlaylist(), pos);
                        }

                        // Only files that pass the integrity check are loaded. The header's bar
                        // display is reset to bar 0 and bar/beat 1/1, then after a 30 ms pause the
                        // karaoke window is shown.
                        if (ExtractInterface.CheckIntegrityOfFile(browserForm.selectedItem))
                        {
                            engine.actualPath = browserForm.selectedItem.path;
                            engine.DoLoad();
                            Program.ShowInfoCurrentSongInPlay(browserForm.selectedItem);

                            headerForm.EnableMouseDownMoveBar();

                            headerForm.resetSongBarsPosition();
                            headerForm.SetBar(0);
                            headerForm.SetOnlyBarBeat(1, 1);
                            System.Threading.Thread.Sleep(30);
                            ShowKaraokeWin();
                        }
                        else
                        {
                            messageBox.ShowErrorLoadingFile(browserForm.selectedItem.titolo);
                        }

                        return true;

                    }
                    else
                    {
                        // Queuing is refused during any jump, or when under 4 seconds of a MIDI
                        // song remain. For example, 180 s total and 177 s elapsed leaves 3 s, so
                        // Enter returns false; MP3 songs skip the time test.
                        if (engine.IsWizardJumping || engine.IsJumping || (!engine.isMp3 && (engine.GetMidiTotalSecs() - engine.GetMidiElapsedSecs()) < 4))
                            return false;

                        // If selectNextSong returns false, control falls through to the browser's
                        // own Enter handling below.
                        if (selectNextSong())
                            return true;

                    }
                }
                {
                    // Directories, playlists and files that were not queued go to the browser's
                    // own Enter handling, after the Delete key has been refreshed for a focused
                    // list.
                    manageDeleteKeyEnable(true);
                    browserForm.enter();
                }
                return true;
            }
            else if (recForm.isVisible())
            {
                recForm.select();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Delete is enabled only while the browser is visible, its list has focus and it is not
        /// showing a playlist's songs. With the browser hidden, the key is left as it is.
        /// </summary>
        private void manageDeleteKeyEnable(bool focus)
        {
            if (browserForm.isVisible())
            {
                if (focus)
                {
                    if(browserForm.songListMode == BrowserForm.SONGLIST_MODE.SONG_OF_PLAYLIST)
                        mainBarForm.DeleteKey(false);
                    else
                        mainBarForm.DeleteKey(true);
                }
                else
                    mainBarForm.DeleteKey(false);
            }
        }

        /// <summary>
        /// Switches to internal media and points the saved browser state at the recorded-songs
        /// folder in folder mode, so the ShowLibraryWin call opens that folder.
        /// </summary>
        protected override void keyRecordedSongPressed()
        {
            Program.SelectNewMedia(DriveType.Internal);
            mainPath = Program.mediaBrowser.RecordedSongPath;
            mainArea = BrowserForm.FUNCTION_AREA.SONGLIST;
            mainMode = BrowserForm.SONGLIST_MODE.FOLDERS;
            ShowLibraryWin();

        }

        /// <summary>
        /// Esc closes the top layer in a fixed order: setup panel, effect panel, recorder, focused
        /// library, search form, marker window, mixer, chords, then full-screen karaoke. The
        /// setup-panel branch, and a recorder whose escPressed returned true, still return false.
        /// </summary>
        protected override bool keyEscPressed()
        {
            if (base.keyEscPressed())
                return true;

            if (setupPanel.isVisible())
            {
                setupPanel.Hide();
            }
            else if (effectForm.isVisible())
            {
                // Outside edit mode, Esc leaves the effect panel for the karaoke window if playing
                // or the library if not. In edit mode it hides the browser and disables Delete;
                // either way edit mode ends.
                if (!effectForm.editMode)
                {
                    if (engine.isPlaying)
                        ShowKaraokeWin();
                    else
                        ShowLibraryWin();
                    

                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DEFAULT);
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);
                }
                else
                {
                    Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                    browserForm.Hide();
                }


                effectForm.editMode = false;
                return true;
            }
            else if (recForm.isVisible())
            {
                if (!recForm.escPressed())
                {
                    if (engine.isPlaying)
                        ShowKaraokeWin();
                    else
                        ShowLibraryWin();
                    
                    return true;
                }

            }
            else if (browserForm.isVisible() && browserForm.library_hasFocus())
            {
                // In the info area Esc steps back inside the browser. Otherwise a playing song
                // returns to the karaoke window, and when stopped the library stays.
                if (browserForm.activeWin == BrowserForm.FUNCTION_AREA.INFOS)
                    browserForm.esc();
                else if (engine.isPlaying)
                    ShowKaraokeWin();

                return true;

            }
            else if (browserForm.isSearchActive())
            {                
              
                // The search form closes back to the mixer or chords panel stored in prec, or to
                // karaoke or library when prec is null; any other value leaves the layout
                // unchanged before the search form is toggled.
                if(prec == mixerForm)
                    ShowMixerWin();
                else if (prec == chordsForm)
                    ShowChordsWin();
                else if (prec == null)
                {
                    if (engine.isPlaying)
                        ShowKaraokeWin();
                    else
                        ShowLibraryWin();
                }
                browserForm.toggleSearchForm();
            
                return true;
            }
            else if (markerForm.isVisible())
            {
                markerForm.Hide();

                if (browserForm.isVisible())
                    browserForm.library_SetFocus();

                return true;
            }
            else if (mixerForm.isVisible())
            {
                // Leaving the mixer or chords panel opens karaoke while playing or the library
                // when stopped, and the Library button highlight follows whichever opens.
                if (engine.isPlaying)
                {
                    ShowKaraokeWin();
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DEFAULT);                   
                }
                else
                {
                    ShowLibraryWin();
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);
                }
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DEFAULT);
                return true;
            }
            else if (chordsForm.isVisible())
            {
                if (engine.isPlaying)
                {
                    ShowKaraokeWin();
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
                }
                else
                {
                    ShowLibraryWin();
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);
                }
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DEFAULT);
                
                return true;
            }
            else if (isOnlyKar)
            {
                CloseFullScreenKaraoke();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Play starts, resumes or restarts a song picked in the library. An auto-started record in
        /// the recorder, a pending jump and effect edit mode each take the key first. Entries other
        /// than files and playlists, and any state without a visible browser, go to the base
        /// handler.
        /// </summary>
        protected override void keyPlayPressed()
        {
            DebugPrint.WriteLine("{0} [PlayDelay] Play Detected ", Environment.TickCount);

            if (recForm.isVisible() && Program.recorder.isAutoStartRecord)
            {
                return;
            }

            if (engine.IsBusy4Jump)
            {
                DebugPrint.WriteLine("{0} [PlayDelay] is jumping ", Environment.TickCount);
                return;
            }

            if (effectForm.editMode)
            {
                effectForm.keyPlayPressed();
                return;
            }

            if (browserForm.isVisible())
            {                   

                SongInfos s = browserForm.selectedItem;
                if (s.type == EntryType.File || s.type == EntryType.Playlist)
                {

                    // try to avoid two play with first play press
                    if (!Program.canPlay())
                    {
                        messageBox.ShowModal("Loading not complete", "Not ready to play,\nplease wait some seconds.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
                        return ;
                    }                



                    // A playlist entry starts that playlist at item 0, and a song inside a
                    // playlist starts it at the selected row. In both cases the song is looked up
                    // from the manager's current item, and a null item stops here; a plain file
                    // first asks to interrupt any running playlist.
                    if (s.type == EntryType.Playlist)
                    {
                        browserForm.playlistManager.setPlayingPlaylist(browserForm.getSelectedPlaylist(), 0);
                        PlayListItem pi = browserForm.playlistManager.getCurrentPlaylistItem();
                        if (pi == null)
                        {
                            return;
                        }
                        s = browserForm.playlistManager.getSongInfos(pi.path);

                    }
                    else if (browserForm.songListMode == BrowserForm.SONGLIST_MODE.SONG_OF_PLAYLIST)
                    {
                        int pos = browserForm.getSelectedRow().selected;
                        browserForm.playlistManager.setPlayingPlaylist(browserForm.getSelectedPlaylist(), pos);
                        PlayListItem pi = browserForm.playlistManager.getCurrentPlaylistItem();
                        if (pi == null)
                        {
                            return;
                        }
                        s = browserForm.playlistManager.getSongInfos(pi.path);

                    }
                    else
                    {
                        if (browserForm.playlistManager.getPlayingPlaylist() != null)
                        {
                            bool ok = showInterruptPlaylistMessage();
                            if (!ok)
                                return;
                        }

                        s = browserForm.selectedItem;
                    }


                    if (!ExtractInterface.CheckIntegrityOfFile(s))
                    {
                        messageBox.ShowModal(string.Format(Program.translate("Corrupted File: Error {0}"), ExtractInterface.LoadingErrorCode),
                                             string.Format(Program.translate("File {0} is corrupted\nDon't use this file"),  browserForm.selectedItem.titolo),
                                             MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                        return;

                    }

                    // The current song info and engine path are set before the engine is told what
                    // to do.
                    Program.CurrentSongInfo = s;
                    engine.actualPath = s.path;

                    // If the chosen path is already the one playing, a paused song continues and a
                    // running one restarts; any other path is played afresh.
                    if (engine.actualPath == engine.playPath && engine.isPlaying)
                    {
                        if (engine.isPause)
                        {
                            engine.DoContinue();
                        }
                        else
                        {
                            engine.DoRestart();
                        }
                    }
                    else
                    {
                        engine.DoPlay();
                    }


                    karaoke.setVisible(true);
                    karaoke.draw();
                    ShowKaraokeWin();
                    // From here on, the header's bar display follows the play cursor.
                    headerForm.LinkInPlayCursorBarPosition = true;

                    karaoke.setVisible(true);
                    karaoke.draw();
                }
                else
                {
                    base.keyPlayPressed();
                }


            }
            else if (recForm.isVisible() && Program.recorder.isAutoStartRecord && engine.isPause)
            {                
                return;
            }            
            else
            {                
                base.keyPlayPressed();
                
            }
        }

        /// <summary>
        /// Starts a jump picked in the marker window. A CURRENT marker jumps inside the playing
        /// song. Any other marker loads the next song's path and takes its bar from the next-song
        /// markers. A NEXT marker is ignored while the engine is still busy with an earlier jump.
        /// </summary>
        private void GotoProc()
        {
            if (engine.IsBusy4Jump && markers.Actual == Markers.SONGMK.NEXT)
                return;

            engine.internalJump = (markers.Actual == Markers.SONGMK.CURRENT);
            engine.barFromNextMarkers = !engine.internalJump;
            if (!engine.internalJump)
            {
                engine.actualPath = Program.NextSongInfo.path;
            }
            engine.DoGoto();
        }
        /// <summary>
        /// Go To either plays or jumps. With the browser visible and nothing running, it acts as
        /// Play; during playback the selected file becomes the next song and the engine jumps to
        /// it. With the browser hidden it jumps to an already decoded next song. It returns true
        /// only when the base handler used the key or the file failed its check.
        /// </summary>
        protected override bool keyGoToPressed()
        {
            if (base.keyGoToPressed())
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
                return true;
            }
                

            if (engine.IsWizardJumping || engine.IsJumping)
                return false;
            

            if (markerForm.isMarkerWinActive())
            {
                if (!engine.isEndOfSong)
                {
                    GotoProc();
                    markerForm.Hide();

                    if (browserForm.isVisible())
                        browserForm.library_SetFocus();
                    
                }

                return false;
            }

            if (browserForm.isVisible())
            {
                // Stopped, paused or finished songs are simply played, using the same path as the
                // Play key.
                if ((!engine.isPlaying || (engine.isPlaying && engine.isPause)) || engine.isEndOfSong)
                {
                    keyPlayPressed();

                    return false;

                }


                // Picking anything other than a file only sets the Go To LED to TWO_BIP.
                if (browserForm.selectedItem.type != EntryType.File)
                {
                    Program.panel.LedGoto = Panel.LED_MODE.TWO_BIP;
                    return false;
                }

                // Playlist handling matches Play: a song inside a playlist restarts that playlist
                // at the selected row, and any other pick must first interrupt a running playlist.
                if (browserForm.songListMode == BrowserForm.SONGLIST_MODE.SONG_OF_PLAYLIST)
                {
                    int pos = browserForm.getSelectedRow().selected;
                    browserForm.playlistManager.setPlayingPlaylist(browserForm.getSelectedPlaylist(), pos);
                }
                else if (browserForm.playlistManager.getPlayingPlaylist() != null)
                {
                    bool ok = showInterruptPlaylistMessage();

                    if (!ok)
                        return false;
                }

                if(ExtractInterface.CheckIntegrityOfFile(browserForm.selectedItem))
                {
                    engine.actualPath = browserForm.selectedItem.path;

                    Program.NextSongInfo = browserForm.selectedItem;
                    // The picked file becomes the next song, not yet decoded.
                    engine.nextDecoded = false;

                    // The target bar is 1 for IMMEDIATE cueing and 2 for any other cueing mode.
                    engine.manualSelectedBar = engine.getCueMode() == CueingMode.IMMEDIATE ? 1 : 2;
                }
                else
                {
                    messageBox.ShowErrorLoadingFile(browserForm.selectedItem.titolo);
                    return true;
                }

                ShowKaraokeWin();



            }
            else
            {
                // With the browser hidden, a jump needs a next song that is already decoded;
                // otherwise the LED is set and nothing else happens.
                if (!engine.nextDecoded)
                {
                    Program.panel.LedGoto = Panel.LED_MODE.TWO_BIP;
                    return false;
                }

                engine.manualSelectedBar = engine.getCueMode() == CueingMode.IMMEDIATE ? 1 : 2;

                engine.actualPath = Program.NextSongInfo.path;


                // A paused song is first set playing through keyPlayPressed before the jump below.
                if (engine.isPlaying && engine.isPause)
                {
                    keyPlayPressed();

                }


            }
            // Edit stays disabled once a jump is under way, the same rule setSideButton keeps
            // while the engine is jumping.
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);

            // At end of song the engine is told to stop instead of jumping; otherwise internalJump
            // is cleared, so the jump goes to the next song.
            if (!engine.isEndOfSong)
            {
                engine.internalJump = false;
                engine.DoGoto();
            }
            else
            {
                engine.noifyStop();
            }

			return false;
		}
		
		
		protected override void keyRecPressed()
		{
			base.keyRecPressed();
			
			// When the recorder panel is hidden, Rec opens it, even while a recording runs. When
			// it is already visible, Rec starts or stops recording.
			if(recForm.isRecording() || recForm.isVisible())
			{
				if(!recForm.isVisible())
				{
					ShowRecWin(); //IS CALLED recForm.Show();
				}
				else
				{
					recForm.StartStopRec();
				}
				
			}
			else
			{
				ShowRecWin();
			}
		}

       
		
		protected override void keySearchDirPressed()
		{
            // Folder search is offered only in folder mode with the browser visible, and only
            // after the database is non-empty and indexing reports ready. It searches under
            // Program.ActualPath, titled with that path's last part.
            if (browserForm.isVisible() && browserForm.songListMode == BrowserForm.SONGLIST_MODE.FOLDERS)
            {

                if (Program.isDatabaseEmpty())
                {
                        messageBox.ShowModal("Warning", "The database is empty.\n" +
                             "Please click Setup->Database->HardDisk",
                             MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
                    return;
                }

                if (Program.isReadyForSearch())
                {
                    browserForm.showDirSearchForm(Path.GetFileName(Program.ActualPath), Program.ActualPath);
                }
                else
                {
                    messageBox.ShowModal("Search not complete", "Warning!\nStill analizing archive\nSearch is not complete", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
                }
            }
		}
		
		/// <summary>
		/// Toggles the global search with the same readiness checks. Full-screen karaoke, detected
		/// by the hidden main bar, is closed first. When toggleSearchForm returns true, the text
		/// button is hidden and karaoke shrinks to half height.
		/// </summary>
		protected override void keySearchPressed()
		{
            base.keySearchPressed();

            if (Program.isDatabaseEmpty())
            {
                    messageBox.ShowModal("Warning", "The database is empty.\nPlease click Setup->Database->HardDisk",
                     MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
                return;
            }

            if (!Program.isReadyForSearch())
            {
                messageBox.ShowModal("Search not complete", "Warning!\nStill analizing archive\nSearch is not complete", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
                return;
            }

            if (!mainBarForm.isVisible())
            {
                CloseFullScreenKaraoke();
            }

            if (browserForm.toggleSearchForm())
            {
                hideTxtPanel();
                karaoke.setSize(wKaraoke, hHalfKaraoke);
                karaoke.draw();
                return;
            }   
                
            // When the toggle returned false and no browser is visible, karaoke goes back to full
            // height with its text button.
            if (!browserForm.isVisible())
            {
                txtBtn.setVisible(true);
                txtBtn.draw();
                karaoke.setSize(wKaraoke, hKaraoke);
                karaoke.draw();

            }
                
		}

        /// <summary>
        /// Toggles the search form. When that returns false with no browser visible, it brings back
        /// the full-height karaoke layout, as keySearchPressed does.
        /// </summary>
        public void closeSearch()
        {
            if (!browserForm.toggleSearchForm())
            {
                if (!browserForm.isVisible())
                {
                    txtBtn.setVisible(true);
                    txtBtn.draw();
                    karaoke.setSize(wKaraoke, hKaraoke);
                    karaoke.draw();
                }
            }
        }

		public void clearSaveButton()
		{
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.DISABLED);
			isNextBpmKeyMod = false;
		}
		
		/// <summary>
		/// Lights Save only if a next-song key or BPM change was made since the last call, then
		/// clears the flag. So a second call in a row disables Save.
		/// </summary>
		public void setupSaveButton()
		{
			if(isNextBpmKeyMod)
			{
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.SELECTED);
			}
			else
			{
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.DISABLED);
			}
			isNextBpmKeyMod = false;
		}
		
		/// <summary>
		/// With focus on the current song, the base handler resets the key and Save is lit. With
		/// focus on the next song, and only once it is decoded, its transpose becomes 0 and the
		/// footer shows the next song's key. Nothing happens during a jump phase.
		/// </summary>
		protected override void keyKeyResetPressed()
		{
            if (engine.IsInJumpPhase)
                return;

            if (!focusOnNextSong)
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.SELECTED);
                base.keyKeyResetPressed();
            }
            else
            {
                if (engine.nextDecoded)
                {
                    isNextBpmKeyMod = true;

                    engine.NextTranspose = 0;
                    footerForm.SetKey(Program.NextSongInfo.keySign, engine.NextTranspose);
                }
            }

            
        }

        protected override void keyKeyIncPressed()
        {
            if (engine.IsInJumpPhase)
                return;

            if (!focusOnNextSong)
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.SELECTED);
                base.keyKeyIncPressed();
            }
            else
            {
                if (engine.nextDecoded)
                {
                    // The next-song transpose is kept within -12..+12. At +12 a further press
                    // fails the 13 <= 12 test and nothing changes, Save flag included.
                    if (engine.NextTranspose + 1 <= 12)
                    {
                        isNextBpmKeyMod = true;

                        engine.NextTranspose += 1;
                        footerForm.SetKey(Program.NextSongInfo.keySign, engine.NextTranspose);
                    }
                }
            }


        }

        protected override void keyKeyDecPressed()
        {
            if (engine.IsInJumpPhase)
                return;

            if (!focusOnNextSong)
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.SELECTED);
                base.keyKeyDecPressed();
            }
            else
            {
                if (engine.nextDecoded)
                {
                    // At -12 a further press fails the -13 >= -12 test and leaves the transpose
                    // and Save flag as they are.
                    if (engine.NextTranspose - 1 >= -12)
                    {
                        isNextBpmKeyMod = true;

                        engine.NextTranspose -= 1;
                        footerForm.SetKey(Program.NextSongInfo.keySign, engine.NextTranspose);
                    }
                }
            }


        }

        /// <summary>
        /// Same routing as the key reset, but for tempo: the next song's BPM offset goes to 0 and
        /// the footer shows its base BPM.
        /// </summary>
        protected override void keyBpmResetPressed()
        {
            if (engine.IsInJumpPhase)
                return;

            if (!focusOnNextSong)
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.SELECTED);
                base.keyBpmResetPressed();
            }
            else
            {
                if (engine.nextDecoded)
                {
                    isNextBpmKeyMod = true;

                    engine.NextDeltaBpm = 0;
                    footerForm.SetBpm(Program.NextSongInfo.bpm, engine.NextDeltaBpm);
                }
            }
        }

        protected override void keyBpmIncPressed()
        {
            if (engine.IsInJumpPhase)
                return;

            if (!focusOnNextSong)
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.SELECTED);
                base.keyBpmIncPressed();
            }
            else
            {
                if (engine.nextDecoded)
                {
                    // The next-song BPM offset stays within -30..+30. At 30, the 31 <= 30 test
                    // fails and the press is ignored.
                    if (engine.NextDeltaBpm + 1 <= 30)
                    {
                        isNextBpmKeyMod = true;

                        engine.NextDeltaBpm += 1;
                        footerForm.SetBpm(Program.NextSongInfo.bpm, engine.NextDeltaBpm);
                    }
                }
            }
        }

        protected override void keyBpmDecPressed()
        {
            if (engine.IsInJumpPhase)
                return;

            if (!focusOnNextSong)
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.SELECTED);
                base.keyBpmDecPressed();
            }
            else
            {
                if (engine.nextDecoded)
                {
                    // At -30, the -31 >= -30 test fails and the press is ignored.
                    if (engine.NextDeltaBpm - 1 >= -30)
                    {
                        isNextBpmKeyMod = true;

                        engine.NextDeltaBpm -= 1;
                        footerForm.SetBpm(Program.NextSongInfo.bpm, engine.NextDeltaBpm);
                    }
                }
            }
        }

        protected override void keyStopPressed()
        {
            // With the recorder hidden, an auto-started recording is brought to the recorder panel
            // and stopped. Otherwise the base stop runs, and either the side buttons or the effect
            // bridge buttons are refreshed.
            if (!recForm.isVisible())
            {
                if (recForm.isRecording() && Program.recorder.isAutoStartRecord)
                {
                    ShowRecWin();
                    recForm.StartStopRec();
                }
                else
                {
                    base.keyStopPressed();
                    if (!effectForm.isVisible())
                        setSideButton();
                    else
                        effectForm.DisableBridgeButtons();

                }
            }
            else
            {
                // With the recorder visible, an auto-started recording is toggled. Otherwise a
                // playing last recording is stopped and the engine is paused, not stopped.
                if (recForm.isRecording() && Program.recorder.isAutoStartRecord)
                {
                    recForm.StartStopRec();
                }
                else
                {
                    if (engine.PlayLastRecActive)
                    {
                        engine.DoStopLastRec();
                    }
                    if (!engine.isPause)
                    {
                        engine.DoPause();
                    }

                }
            }

        }


        /// <summary>
        /// Switches which song the key/BPM keys act on: the header is highlighted for the current
        /// song and the footer for the next. The marker window is closed on every switch.
        /// </summary>
        public void setFocusOnNext(bool next)
        {
            focusOnNextSong = next;
            headerForm.highlightBpmKey(!next);
            footerForm.highlightBpmKey(next);
            markerForm.Hide();
        }

		#endregion
		
        
        public void checkClosePanel()
        {
            setupPanel.checkClose();
        }

        /// <summary>
        /// Shows the full-height lyric view with the footer, Save visible and Delete hidden.
        /// </summary>
        public void ShowKaraokeWin()
        {
            HideAllWin();
            setSideButton();

            karaoke.setVisible(true);
            karaoke.setSize(wKaraoke, hKaraoke);
            karaoke.draw();

            footerForm.Show();
            Program.helpForm.setWindow("karaokeform");

			mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSAVE, true);
			mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, false);

            // An on-screen CDG view is enlarged and centred as if twice its width; a width of 300
            // gives x = (679 - 600) / 2 = 39 at y 67.
            if (cdgView.isVisible())
            {
                cdgView.setPos((679 - (cdgView.getCurW() * 2)) / 2, 67);
                cdgView.setZoom(CDG_ZOOM_FULL, CDG_ZOOM_FULL);
                cdgView.draw();
            }

            txtBtn.setVisible(true);
            txtBtn.draw();

            // The chord strip is set up last because HideAllWin, at the start of this method, had
            // just cleared the flag and hidden it.
            isChordsOnKaraokeWin = true;
            showChordsOnKaraokeWin();
        }

        /// <summary>
        /// Does nothing while the chords panel is visible. When the LCD chords option is 1, the
        /// karaoke window is active and the chords are loaded, the lyric view loses 79 (369 to 290)
        /// and the strip goes below it at y 357, which is 67 + 290. Otherwise the strip is hidden,
        /// and the lyric view regains full height only in the karaoke window.
        /// </summary>
        public void showChordsOnKaraokeWin()
        {
            if (!chordsForm.isVisible())
            {
                GUIChords chords = chordsForm.getGuiChords();
                if (chords != null)
                {
                    if (Setup.lcdChords == 1 && isChordsOnKaraokeWin && this.chords.isLoaded())
                    {
                        karaoke.setSize(wKaraoke, hKaraoke - 79);
                        karaoke.draw();

                        chords.setPos(0, 357);
                        chords.setSize(679, 79);
                        chords.setCellType(0); //standard chord
                        chords.setVisible(true);
                        chords.draw();
                    }
                    else
                    {
                        if (isChordsOnKaraokeWin)
                        {
                            karaoke.setSize(wKaraoke, hKaraoke);
                            karaoke.draw();
                        }

                        chords.setVisible(false);
                        chords.draw();
                    }
                }
            }
        }
		
		
		/// <summary>
		/// Reopens the library where it was left: song filters are reset, the saved area, mode and
		/// path are restored, and the layout follows the last full/half choice.
		/// </summary>
		public void ShowLibraryWin()
		{
			HideAllWin();

            hideTxtPanel();
			
			Program.helpForm.setWindow("mainform");
			
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);
			mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSAVE, false);
			mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, true);
			
            browserForm.mediaBrowser.setSongsFilter();
            browserForm.enableAllFilters();

            browserForm.activeWin = mainArea;
			browserForm.songListMode = mainMode;
			Program.ActualPath = mainPath;
			
			
			// A path with this prefix while removable media is selected makes the browser switch
			// back to internal media first.
			if (Program.ActualPath.StartsWith("\\sdmemory") && browserForm.mediaBrowser.driveType == DriveType.Removable)
			{
				Program.SelectNewMedia(DriveType.Internal);
			}
			
			// An empty saved path returns to the root list; any other path has its folder scanned
			// again.
			if (mainPath == "")
				browserForm.backToRoot(true);
			else
				browserForm.mediaBrowser.ScanActualFolder(mainPath, false);
			
			
			// A saved info area is stepped back out of with esc before the browser is shown.
			if(mainArea == BrowserForm.FUNCTION_AREA.INFOS)
			{
				browserForm.esc();
			}
			
			browserForm.Show();
            setSideButton();
            if (fullScreenList)
                FullScreenList(false);
            else
                HalfScreenList(false);
			
		}
		
		/// <summary>
		/// Shows the mixer in the last chosen list layout, with Save visible and Delete hidden.
		/// </summary>
		private void ShowMixerWin()
		{
			HideAllWin();

            hideTxtPanel();

			mixerForm.Show();
			
			Program.helpForm.setWindow("mixerForm");

			if(fullScreenList)
				FullScreenList(false);
			else
				HalfScreenList(false);
            setSideButton();

            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.SELECTED);

            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSAVE, true);
			mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, false);
		}
		
		/// <summary>
		/// The chords panel receives the karaoke view before it is shown, so it can work with it.
		/// </summary>
		private void ShowChordsWin()
		{
            HideAllWin();

            hideTxtPanel();

            Program.helpForm.setWindow("chordForm");
            chordsForm.setKaraokeWin(karaoke);
            chordsForm.Show();
            setSideButton();
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.SELECTED);


            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSAVE, true);
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, false);
		}

        /// <summary>
        /// Effects share the screen with half-height karaoke. Edit is disabled and Delete is made
        /// visible.
        /// </summary>
        private void ShowEffectWin()
        {
            HideAllWin();

            hideTxtPanel();

            karaoke.setVisible(true);
            karaoke.setSize(wKaraoke, hHalfKaraoke);
            karaoke.draw();

            effectForm.Show();
            setSideButton();
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.SELECTED);

            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, true);
                    
            Program.helpForm.setWindow("efx");
        }

        /// <summary>
        /// Full-screen karaoke, detected by the hidden main bar, is closed first so the recorder
        /// opens with the normal header and bar.
        /// </summary>
        private void ShowRecWin()
        {
            HideAllWin();

            hideTxtPanel();
            
            if (!mainBarForm.isVisible())
            {
                CloseFullScreenKaraoke();
            }
            Program.helpForm.setWindow("recForm");
            
            karaoke.setVisible(true);
            karaoke.setSize(wKaraoke, hHalfKaraoke);
            karaoke.draw();

			mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSAVE, true);
			mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, false);


            recForm.Show();
            setSideButton();
        }

        /// <summary>
        /// Common first step of every layout. It removes the chord strip, closes the search form,
        /// saves and hides the browser, and hides each other visible panel and the footer. It then
        /// shrinks the CDG view to half zoom, centred so a width of 300 gives x = 189, and returns
        /// focus to the current song.
        /// </summary>
        private void HideAllWin()
        {
            isChordsOnKaraokeWin = false;
            showChordsOnKaraokeWin();

            browserForm.hideSearchForm();

            if (browserForm.isVisible()) 
            {
                mainPath = Program.ActualPath;
                mainArea = browserForm.activeWin;
                mainMode = browserForm.songListMode;
                browserForm.Hide();
            }

            if (mixerForm != null && mixerForm.isVisible())
            {
                mixerForm.Hide();
            }

            if (chordsForm != null && chordsForm.isVisible())
            {
                chordsForm.Hide();
            }

            if (footerForm != null && footerForm.isVisible())
            {
                footerForm.Hide();
            }

            if (effectForm != null && effectForm.isVisible())
            {
                effectForm.Hide();
            }

            if (recForm != null && recForm.isVisible())
            {
                recForm.Hide();
            }

            if (cdgView.isVisible())
            {
                cdgView.setPos((679 - cdgView.getCurW()) / 2, 67);
                cdgView.setZoom(CDG_ZOOM_HALF, CDG_ZOOM_HALF);
                cdgView.draw();
            }

            setFocusOnNext(false);

        }

        /// <summary>
        /// Expands the browser and mixer lists whether or not they are visible, and hides the lyric
        /// view.
        /// </summary>
        private void FullScreenList(bool redrawList)
        {
            fullScreenList = true;

            hideTxtPanel();
            
			if (browserForm != null)
            {
                browserForm.library_setFullScreen(redrawList);
            }
            if (mixerForm != null)
            {
                mixerForm.setFullScreen();
            }
      
            karaoke.setVisible(false);
            karaoke.draw();
        }
		
        /// <summary>
        /// Puts the lyric view at half height; only a visible browser or mixer is resized.
        /// </summary>
        private void HalfScreenList(bool redrawList)
        {
            fullScreenList = false;

            hideTxtPanel();

			karaoke.setVisible(true);
			karaoke.setSize(wKaraoke, hHalfKaraoke);
			karaoke.draw();

            if (browserForm != null && browserForm.isVisible())
            {
                browserForm.library_setHalfScreen(redrawList);
            }

            if (mixerForm != null && mixerForm.isVisible())
            {
                mixerForm.setHalfScreen();
            }
        }

        /// <summary>
        /// Fills the whole LCD with the lyric view at (0, 0) and hides the header and main bar. The
        /// font comes from the full-screen size table, and the cell length is 1.1 times the size,
        /// truncated, so 40 gives 44. After the font change the view scrolls back to its first
        /// visible line.
        /// </summary>
        private void OpenFullScreenKaraoke()
        {   
            isOnlyKar = true;
            hideTxtPanel();

            headerForm.setRealtimeLabelBarBeat(false);
            engine.suspendKaraoke(true);
            headerForm.Hide();
            mainBarForm.Hide();
            HideAllWin();

            karaoke.setPos(0,0);
            karaoke.setSize(W_LCD, H_LCD);

            string fontname = SetupVideo.fontList[Setup.lcdFont];
            int size = SetupVideo.lcdSizeListFullKar[Setup.lcdFont, Setup.lcdSize];

            karaoke.setCellLength((int)(size * 1.1));
            karaoke.setTextFont(new GL_Font(fontname, size));

            karaoke.scrollToItem(karaoke.getFirstVisibleIndex());

            if (cdgView.isVisible())
            {
                // The CDG view is centred both ways as if twice its width and height.
                cdgView.setPos((W_LCD - (cdgView.getCurW() * 2)) / 2, (H_LCD - (cdgView.getCurH() * 2)) / 2);
                cdgView.setZoom(CDG_ZOOM_FULL, CDG_ZOOM_FULL);
                cdgView.draw();
            }

            engine.suspendKaraoke(false);
            
        }

        public bool IsOnlyKar
        {
            get {return isOnlyKar;}
        }

        /// <summary>
        /// Leaves full-screen karaoke. The lyric view goes back to y 67 under the header,
        /// ShowKaraokeWin rebuilds the layout, and then the normal-size font replaces the
        /// full-screen one, all while karaoke updates are suspended.
        /// </summary>
        public void CloseFullScreenKaraoke()
        {
            isOnlyKar = false;
            engine.suspendKaraoke(true);

            headerForm.Show();
            mainBarForm.Show();

            karaoke.setPos(0,67);

            ShowKaraokeWin();

            string fontname = SetupVideo.fontList[Setup.lcdFont];
            int size = SetupVideo.lcdSizeList[Setup.lcdFont, Setup.lcdSize];

            karaoke.setCellLength((int)(size * 1.1));
            karaoke.setTextFont(new GL_Font(fontname, size));


            karaoke.scrollToItem(karaoke.getFirstVisibleIndex());

            engine.suspendKaraoke(false);

            headerForm.setRealtimeLabelBarBeat(true);

            

        }

        /// <summary>
        /// Logs the key with the current tick count, then toggles full-screen karaoke. Opening is
        /// allowed only while a song plays; closing is always allowed.
        /// </summary>
        public void pressKaraoke()
        {
            RennoroKeyLogger.AddLogKey(PanelTouch.virtualKey.KFULLKAR , Environment.TickCount);

            if (isOnlyKar || engine.isPlaying)
            {
                if (isOnlyKar)
                {
                    CloseFullScreenKaraoke();
                }
                else
                {
                    OpenFullScreenKaraoke();
                }

            }

        }

        void karaoke_OnMouseDown(object sender, int x, int y)
        {
            pressKaraoke();
        }        

        /// <summary>
        /// Hides this form and opens the playlist editor on the playlist at the index carried by
        /// the event.
        /// </summary>
        private void browserForm_CreatedNewPlaylist(object sender, intEventArgs e)
        {
            Hide();
            PlayList p = browserForm.playlistManager.getPlaylistAtIndex(e.Sel);
            Program.showEditPlaylistForm(p);

        }

        #region "virtual key management"

        protected override void keyDeletePressed()
        {
            DeleteAction();
        }


        /// <summary>
        /// Flashes Delete as SELECTED for 50 ms around the browser's delete, then refreshes the
        /// side buttons, whose Edit state depends on the playlist count.
        /// </summary>
        void DeleteAction()
        {
            if (browserForm.isVisible())
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.SELECTED);
                browserForm.delete();
                System.Threading.Thread.Sleep(50);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);

                setSideButton();
            }
        }

        /// <summary>
        /// Both pass through to the text-settings panel's modified flag; the Save key also resets
        /// it after saving.
        /// </summary>
        public void resetModified()
        {
            setupPanel.resetModified();
        }

        public bool isModified()
        {
            return setupPanel.isModified();
        }

        /// <summary>
        /// F4, F8 and F9 are passed to the main bar as the Library, Mixer and Chords virtual keys.
        /// </summary>
        protected override void keyF4Pressed()
        {
            mainBarForm.OnKeyHit(PanelTouch.virtualKey.KLIBRARY);
        }

        protected override void keyF8Pressed()
        {
            mainBarForm.OnKeyHit(PanelTouch.virtualKey.KMIXER);
        }

        protected override void keyF9Pressed()
        {
            mainBarForm.OnKeyHit(PanelTouch.virtualKey.KCHORDS);
			
        }

        /// <summary>
        /// This key and the next one act as solo and mute, but only while the mixer is visible.
        /// </summary>
        protected override void keyInizioPressed()
        {
            if(mixerForm.isVisible())
                mixerForm.solo();

        }

        protected override void keyFinePressed()
        {
            if(mixerForm.isVisible())
                mixerForm.mute();

        }

        /// <summary>
        /// Opens the info view for the focused file or folder, unless the browser is already in its
        /// info area.
        /// </summary>
        protected override void keyInsPressed()
        {
            if(browserForm.isVisible() && browserForm.library_hasFocus() && browserForm.activeWin != BrowserForm.FUNCTION_AREA.INFOS)
            {
                SongInfos s = browserForm.selectedItem;
                if (s.type == EntryType.File)
                    browserForm.ShowInfos(browserForm.selectedItem);
                else if(s.type == EntryType.Directory)
                    browserForm.ShowFolderInfos(browserForm.selectedItem);
            }
        }

        /// <summary>
        /// Typing a letter opens the half-screen search already seeded with that letter, after the
        /// same database and indexing checks as the Search key.
        /// </summary>
        protected override void keyLetterPressed(string s)
        {
            if (Program.isDatabaseEmpty())
            {
                messageBox.ShowModal("Warning", "The database is empty.\nPlease click Setup->Database->HardDisk",
                     MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
                return;
            }

            if (!Program.isReadyForSearch())
            {
                messageBox.ShowModal("Search not complete", "Warning!\nStill analizing archive\nSearch is not complete", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
                return;
            }

            browserForm.showHalfSearchForm(s);
            hideTxtPanel();
        }

        #endregion

        /// <summary>
        /// Handles side-button taps after the base handler. Library, Mixer and Chords toggle
        /// between their panel and karaoke. Edit opens the playlist or song editor, Setup opens
        /// setup, EFX toggles effects, and Save stores the current song's settings.
        /// </summary>
        protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
        {
            base.mainBarForm_KeyHit(sender, e);


            switch (e.Code)
            {

                case PanelTouch.virtualKey.KFULLSCREEN:
                    FullScreenList(true);
                    break;

                case PanelTouch.virtualKey.KHALFSCREEN:
                    HalfScreenList(true);
                    break;


                case PanelTouch.virtualKey.KLIBRARY:
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);

                    // When effects and browser are both visible, the browser is hidden first so
                    // the branch below reopens the full library. A visible browser while stopped
                    // stays as it is.
                    if(effectForm.isVisible() && browserForm.isVisible())
                        browserForm.Hide();
                    if (browserForm.isVisible())
                    {
                        if (engine.isPlaying)
                            ShowKaraokeWin();
                    }
                    else
                    {
                        ShowLibraryWin();
                    }
                    break;
					
                     case PanelTouch.virtualKey.KMIXER:
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.SELECTED);
                    if (mixerForm.isVisible())
                    {
                        ShowKaraokeWin();
                    }
                    else
                    {
                        ShowMixerWin();
                    }

                    break;
					
					case PanelTouch.virtualKey.KCHORDS:
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.SELECTED);
                    if(chordsForm.isVisible())
					{
						ShowKaraokeWin();
					}
					else
					{
						ShowChordsWin();
					}

                    break;
					
                    // Effects take Edit first. Otherwise a running playlist must be interrupted
                    // before editing. The playlist window opens the playlist editor; elsewhere the
                    // wizard mode is saved and the Go To form closed before the song editor opens.
                    case PanelTouch.virtualKey.KADD2ONTHEFLY:
                    if (effectForm.isVisible())
                    {
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.SELECTED);
                        effectForm.keyEditPressed();
                    }
                    else if (browserForm.playlistManager.getPlayingPlaylist() != null)
                    {
                        bool ok = showInterruptPlaylistMessage();

                        if (ok)
                        {
                            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.SELECTED);                            

                            if (browserForm.isPlaylistWindowActive())
                            {
                                Hide();
                                PlayList pl = browserForm.getSelectedPlaylist();
                                Program.showEditPlaylistForm(pl);
                            }
                            else
                            {
                                Hide();
                                engine.SaveWizardMode();
                                if (gotoForm.isVisible())
                                    gotoForm.Hide();

                                Program.showEditSongForm();
                            }
                        }
                    }
                    else
                    {
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.SELECTED);

                        if (browserForm.isPlaylistWindowActive())
                        {
                            Hide();
                            PlayList pl = browserForm.getSelectedPlaylist();
                            Program.showEditPlaylistForm(pl);
                        }
                        else
                        {
                            Hide();
                            engine.SaveWizardMode();
                            if (gotoForm.isVisible())
                                gotoForm.Hide();

                            Program.showEditSongForm();
                        }
                    }
                    break;

                case PanelTouch.virtualKey.KMENU:
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.SELECTED);
                    Hide();
                    Program.showSetupForm();
                    break;

                case PanelTouch.virtualKey.KSEL_FX_PAGE:
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.SELECTED);
                    // The browser is hidden first; then effects toggle off to karaoke or library,
                    // or open.
                    if (browserForm.isVisible())
                        browserForm.Hide();
                                       
                    if (effectForm.isVisible())
                    {
                        if (engine.isPlaying)
                            ShowKaraokeWin();
                        else
                            ShowLibraryWin();
                    }    
                    else
                        ShowEffectWin();
                    break;

                case PanelTouch.virtualKey.KDELETE:
                    DeleteAction();
                    break;

                case PanelTouch.virtualKey.KSAVE:
                    // After the song settings are saved, the text panel's modified flag is
                    // cleared.
                    Program.saveCurrSongParam();
                    setupPanel.resetModified();
                    break;

                

            }

            
        }
        #region "lcd setup"
        /// <summary>
        /// Applies the saved LCD settings by indexing the SetupVideo tables: font and size,
        /// alignment, text and highlight colours, and one background colour for the lyric view,
        /// text button and LCD background. The cell length is 1.1 times the font size, truncated.
        /// </summary>
        public void setupKaraokeLcd()
        {
            string fontname = SetupVideo.fontList[Setup.lcdFont];
            int size = SetupVideo.lcdSizeList[Setup.lcdFont, Setup.lcdSize];
            karaoke.setTextFont(new GL_Font(fontname, size));

            karaoke.setHorizAlign(SetupVideo.alignListVal[Setup.lcdAlign]);

            int cellLen = (int)(size * 1.1);
            karaoke.setCellLength(cellLen);  

            uint txtCol = SetupVideo.colorList[Setup.lcdTxtCol];
            uint karCol = SetupVideo.colorList[Setup.lcdKarCol];
            uint bckCol = SetupVideo.colorListBack[Setup.lcdBkgCol];


            karaoke.setTextColor(txtCol);
            karaoke.setTextColorHighlight(karCol);
            karaoke.setBackColorHighlight(bckCol);
            karaoke.setBackColor(bckCol);

            karaoke.scrollToTarget();

            txtBtn.setBackColor(SetupVideo.colorListBack[Setup.lcdBkgCol]);
            txtBtn.draw();

            Program.backgroundLCD.setBackgroundColor(bckCol);
            Program.backgroundLCD.draw();
        }
        #endregion

        /// <summary>
        /// Acts as a Library tap. With the browser already visible and a song playing, it shows the
        /// karaoke window instead.
        /// </summary>
        public void showNextSongSelectionWin()
        {
            mainBarForm_KeyHit(this, new virtualKeybEventArgs(PanelTouch.virtualKey.KLIBRARY));
        }

        /// <summary>
        /// Stores a NONE mode and the all-entry area, then opens the library, which applies them.
        /// </summary>
        public void openSearchResults()
        {
            mainMode = BrowserForm.SONGLIST_MODE.NONE;
            mainArea = BrowserForm.FUNCTION_AREA.ALL_TYPE_ENTRY;
            ShowLibraryWin();
        }

        /// <summary>
        /// Only stores the path in folder mode; it takes effect at the next ShowLibraryWin.
        /// </summary>
        public void setBrowserPath(string path)
        {
            mainPath = path;
            mainArea = BrowserForm.FUNCTION_AREA.SONGLIST;
            mainMode = BrowserForm.SONGLIST_MODE.FOLDERS ;
        }

        /// <summary>
        /// Decides whether a running playlist may be interrupted, and returns true after clearing
        /// it. When asking is on, a Yes/No box sets the answer and its tick box says whether to ask
        /// again. When asking is off, the last answer is reused: a stored Yes clears the playlist
        /// silently, and a stored No shows a note and returns false.
        /// </summary>
        private bool showInterruptPlaylistMessage()
        {

            bool ask = Program.askForStopPlaylist;
            if (Program.askForStopPlaylist)
            {
                Program.nextSongStopPlaylist = false;
                messageBox.ShowModal("Playlist", "This action will interrupt the playlist.\nAre you sure?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO, true);
                Program.askForStopPlaylist = messageBox.askAgain;
                if (messageBox.result)
                {
                    Program.nextSongStopPlaylist = true;
                }
            }

            if (Program.nextSongStopPlaylist)
            {
                browserForm.playlistManager.setPlayingPlaylist(null, 0);
                return true;
            }
            else
            {
                if (!ask) {

                    messageBox.ShowModal("Playlist", "Interrupt the playlist before proceeding", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO, false);
                }
            }
            return false;

        }


        /// <summary>
        /// Does nothing if the playlist window is already active. Otherwise it shows the songs of
        /// the running playlist, or the playlist area in folder mode when none is playing.
        /// </summary>
        public void openPlaylistInPlay()
        {
            if (browserForm.isPlaylistWindowActive())
                return;

            PlayList p = browserForm.playlistManager.getPlayingPlaylist();
            if (p != null)
            {
                HideAllWin();
                mainArea = BrowserForm.FUNCTION_AREA.SONGLIST;
                mainMode = BrowserForm.SONGLIST_MODE.SONG_OF_PLAYLIST;
                browserForm.setSelectedPlaylist(p);
                ShowLibraryWin();
            }
            else
            {
                HideAllWin();
                mainArea = BrowserForm.FUNCTION_AREA.PLAYLIST;
                mainMode = BrowserForm.SONGLIST_MODE.FOLDERS;
                ShowLibraryWin();
            }

        }

        protected override void keyF12Pressed()
        {
            openPlaylistInPlay();
        }

        /// <summary>
        /// With the marker window closed, F10 presses the footer's marker button when the footer is
        /// visible with a marker, and the header's otherwise. With it open, a non-NEXT marker
        /// presses the footer button, and a NEXT marker the header's.
        /// </summary>
        protected override void keyF10Pressed()
        {

            if (!markerForm.isVisible())
            {
                if (footerForm.isVisible() && footerForm.HasMarker)
                {
                    footerForm.pressButtMarker();
                }
                else if (headerForm.HasMarker)
                {
                    headerForm.pressButtMarker();
                }

            }
            else
            {
                if (markers.Actual != Markers.SONGMK.NEXT)
                {
                    if (footerForm.isVisible() && footerForm.HasMarker)
                    {
                        footerForm.pressButtMarker();
                    }

                }
                else if (markers.Actual != Markers.SONGMK.CURRENT)
                {
                       if (headerForm.HasMarker)
                       {

                            headerForm.pressButtMarker();

                       }
         
                }
            }

        }


        protected override void initializeComponents()
        {
            base.initializeComponents();

            // Fixed layout sizes; the chord strip and CDG centring also use the 679 width.
            wKaraoke = 679;
            hHalfKaraoke = 174;
            hKaraoke = 369;

            karaoke = new GUIKaraoke(this.gui);
            karaoke.setBorderSize(5, 30, 0, 30);

            uint backCol = SetupVideo.colorListBack[Setup.lcdBkgCol];
            // The lyric view is initialised with the LCD background colour at y 67, the same
            // offset CloseFullScreenKaraoke restores.
            karaoke.init(backCol, 0, 67, 0, W_LCD, H_LCD, 0);
            karaoke.setHorizAlign(6);
            // These font and colour defaults hold only until setupKaraokeLcd applies the saved
            // setup on first show; the cell length ends at 50 until then.
            karaoke.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 48));

            int size = SetupVideo.lcdSizeList[Setup.lcdFont, Setup.lcdSize];
            karaoke.setCellLength((int)(size * 1.1));


            karaoke.setCellLength(50);
            karaoke.setTextColor(0xFFFFFF);
            karaoke.setTextColorHighlight(0x06B2E3);
            karaoke.setBackColorHighlight(backCol);
            karaoke.setNumRowsFromTop(1);
            karaoke.setNumRowsFromBottom(1);
            

            // Tapping the lyric view toggles full-screen karaoke through karaoke_OnMouseDown.
            karaoke.OnMouseDown += new GUIBase.MouseDownEventHandler(karaoke_OnMouseDown);
            karaoke.enableMouseDownEvent();

            karaoke.isOverlay = false;

            // The view starts at half height, matching the library layout.
            karaoke.setSize(wKaraoke, hHalfKaraoke);

            karaoke.setKarScrollTime(250);
            karaoke.draw();

            // The text-settings panel is created before its button and linked to it afterwards
            // through setButton.
            setupPanel = new TextPanel(this.gui);


            // A hidden panel supplies the button's images.
            GUIPanel p = new GUIPanel(this.gui);
            p.init("btn_text_?.png", 1000, 350, 2, 30, 30, 3, true, 0);
            p.setVisible(false);
            p.draw();


            // The text button sits at (643, 73) and stays hidden until the karaoke window shows
            // it.
            txtBtn = new GUIButton(this.gui);
            txtBtn.init(p, 643, 73, 1, 0);
            txtBtn.setBackColor(0xff000000);
            txtBtn.setText("");
            txtBtn.setState(GUIButton.States.DEFAULT);

            txtBtn.setVisible(false);
            txtBtn.enableMouseDownEvent();
            txtBtn.draw();

            setupPanel.setButton(txtBtn);

            // The CDG view starts centred at half zoom, the same placement HideAllWin uses.
            cdgView = Program.cdgReader.createNewCdgView(0, 0);
            cdgView.setPos((679 - cdgView.getCurW()) / 2, 67);

            cdgView.setZoom(CDG_ZOOM_HALF, CDG_ZOOM_HALF);

            Program.help.add(txtBtn, "karfont");
        }
    }
}
