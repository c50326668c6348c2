/*
 * Runs the network section of the program: a full-size background panel, a search toggle button, a
 * Wi-Fi button and six sub-pages (Wi-Fi setup, account, news, web search, download list, download
 * progress). The open* methods set the main-bar highlight and hide the other sub-pages before
 * showing their own. Key, encoder and main-bar handlers pass input to the first visible sub-page,
 * checked in a fixed order per handler. Network, database and search objects arrive after
 * construction through setNetwork, setDatabase and SetSearch; showComponents and hideComponents
 * use them, so all three must be set before the form is first shown. Loading or playing a
 * downloaded song closes this form and returns control to the main form through Program.
 */
using System;
using System.Threading;
using System.IO;
using static Rennoro.PanelTouch;
using GUI;

namespace Rennoro
{
    class WebForm : Rennoro.Form
    {
        public static int HEADER_HEIGHT = 65;
        /// <summary>
        /// WIDTH and HEIGHT size the background panel built in initializeComponents; they are
        /// public static and not readonly, so a change must happen before construction to have any
        /// effect.
        /// </summary>
        public static int WIDTH = 679;
        public static int HEIGHT = 480;

        private WiFiSetupForm wifiSetup;
        private AccountForm accountForm;
        private NewsWebForm newsForm;
        private SearchWebForm searchWebForm;
        private DownloadWebForm downloadForm;
        private DownloadingWebForm downloadingForm;
        /// <summary>
        /// Shared with Program rather than created here, so Program.downloadInfoForm must already
        /// exist when this constructor runs.
        /// </summary>
        private DownloadInfoForm downloadinfoForm;
        /// <summary>
        /// Assigned only by SetSearch; hideComponents calls Hide on it, so SetSearch has to run
        /// before the form is first hidden.
        /// </summary>
        protected SearchForm searchForm;
        /// <summary>
        /// Null until setNetwork runs; showComponents and keySearchPressed dereference it with
        /// isAssociated.
        /// </summary>
        private WebConn webconn;
        private Database database;
        /// <summary>
        /// Layer value passed to the init of both pointer buttons and of the Wi-Fi button image
        /// panel.
        /// </summary>
        private int z = 1;

        private HeaderWebForm headerWeb;
        /// <summary>
        /// Set to true when openDownload brings up the download list, and cleared by every main-bar
        /// key press. showComponents reads it, so reopening this form returns to the download list
        /// if that was the last page chosen.
        /// </summary>
        private bool exploreDownload;

        private GUIPanel bkPanel;

        private GUIButton leftPtrBtn;
        private GUIButton rightPtrBtn;

        private int x0 = 0;
        /// <summary>
        /// Origin of the background panel; with WIDTH and HEIGHT it covers the area from (0,0) to
        /// (679,480).
        /// </summary>
        private int y0 = 0;

        private uint backColor = 0xFFCC00;
        private uint textColor;

        /// <summary>
        /// Font family used at size 13 for the text of both pointer buttons.
        /// </summary>
        private string fontName = "TitilliumMaps26L-750wt";
        /// <summary>
        /// Passed as the last argument to every init call in initializeComponents.
        /// </summary>
        private byte display = 0;

        public WebForm(GUIController gCtrl, Engine e)
            : base(gCtrl, e)
        {
            // Runs before the sub-pages are built, so the background panel and both buttons exist
            // before anything else is created.
            this.initializeComponents();

            wifiSetup = new WiFiSetupForm(gui);
            accountForm = new AccountForm(gui);
            newsForm = new NewsWebForm(gui);
            searchWebForm = new SearchWebForm(gui);
            downloadForm = new DownloadWebForm(gui);
            downloadingForm = new DownloadingWebForm(gui);
            downloadinfoForm = Program.downloadInfoForm;

            // Also taken from Program, so the same header instance is shared with any other user
            // of Program.headerwebform.
            headerWeb = Program.headerwebform;
        }

        protected override void showComponents()
        {
            base.showComponents();

            // Puts the main bar into web mode: three navigation keys and EXIT are enabled, while
            // the on-the-fly key, delete and FX page keys are disabled; the last two are also
            // hidden a few lines below.
            mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
            mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUIButton.States.DEFAULT);
            mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUIButton.States.DEFAULT);
            mainBarForm.ButtonSetState(virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            mainBarForm.ButtonSetState(virtualKey.KMENU, GUIButton.States.DEFAULT);
            mainBarForm.ButtonSetState(virtualKey.KDELETE, GUIButton.States.DISABLED);
            mainBarForm.ButtonSetState(virtualKey.KSEL_FX_PAGE, GUIButton.States.DISABLED);

            mainBarForm.setButtonTitle(virtualKey.KLIBRARY, "SONG\nSERVICE");
            mainBarForm.setButtonTitle(virtualKey.KMEDIA, "DOWN\nLOAD");
            mainBarForm.setButtonTitle(virtualKey.KCHORDS, "ACCOUNT");
            mainBarForm.setButtonTitle(virtualKey.KADD2ONTHEFLY, "RENNORO\nAPP");
            mainBarForm.setButtonTitle(virtualKey.KMENU, "EXIT");

            // Swaps the standard header for the web header, which is shown further down once the
            // buttons are set up.
            headerForm.Hide();
            mainBarForm.Show();

            mainBarForm.setButtonVisible(virtualKey.KDELETE, false);
            mainBarForm.setButtonVisible(virtualKey.KSEL_FX_PAGE, false);

            bkPanel.setVisible(true);
            bkPanel.draw();

            // Subscribed here and removed in hideComponents, so each show and hide pair leaves the
            // handler attached once at most.
            mainBarForm.KeyHit += new touchEventHandler(mainBarForm_KeyHit);

            // The left button mirrors the saved search setting; any value other than "off" is
            // drawn as selected.
            if (Setup.Get_Search_On_SongService == "off")
                leftPtrBtn.setState(GUIButton.States.DEFAULT);
            else
                leftPtrBtn.setState(GUIButton.States.SELECTED);

            leftPtrBtn.setVisible(true);
            leftPtrBtn.draw();

            rightPtrBtn.setVisible(true);
            rightPtrBtn.setState(GUIButton.States.DEFAULT);
            rightPtrBtn.draw();

            // Mouse-down handling is enabled and subscribed on every show and undone in
            // hideComponents, keeping the two methods symmetric.
            leftPtrBtn.enableMouseDownEvent();
            leftPtrBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(leftPtrBtn_OnMouseDown);
            rightPtrBtn.enableMouseDownEvent();
            rightPtrBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(rightPtrBtn_OnMouseDown);

            headerWeb.Show();

            // Chooses the starting page. Without an association the Wi-Fi page opens with the
            // Wi-Fi button selected. With one, a running download goes first to the progress page,
            // then a remembered download list, then news for a logged-in user, otherwise the
            // account page. Example: associated, no download, exploreDownload false, no user
            // logged in gives the ACCOUNT key selected and the account page shown.
            if (webconn.isAssociated())
            {
                if (Program.networkConn.Download)
                {
                    openDownloading();
                }
                else if (exploreDownload)
                {
                    mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUIButton.States.SELECTED);
                    openDownload(new SongInfos(), false);
                }
                else if (database.isUserLogged())
                {
                    mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUIButton.States.SELECTED);
                    newsForm.Show();
                }
                else
                {
                    mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUIButton.States.SELECTED);
                    accountForm.Show();
                }
            }
            else
            {
                rightPtrBtn.setState(GUIButton.States.SELECTED);
                rightPtrBtn.draw();
                wifiSetup.Show();
            }

            // Binds a help topic to each of the five main-bar buttons; the order matches the
            // button titles set above.
            mainBarForm.setHelpButton1("news_web");
            mainBarForm.setHelpButton2("download_web");
            mainBarForm.setHelpButton3("account_web");
            mainBarForm.setHelpButton4("merishapp_web");
            mainBarForm.setHelpButton5("exit_web");
        }

        protected override void hideComponents()
        {
            base.hideComponents();

            // Mirrors showComponents in reverse: the bar, panel and buttons are hidden, then
            // handlers and mouse-down events are removed, then every sub-page is hidden.
            mainBarForm.Hide();
            bkPanel.setVisible(false);
            bkPanel.draw();

            leftPtrBtn.setVisible(false);
            leftPtrBtn.draw();
            rightPtrBtn.setVisible(false);
            rightPtrBtn.draw();

            // Removing with a new delegate instance works because delegate equality compares the
            // target object and the method, not the instance.
            mainBarForm.KeyHit -= new touchEventHandler(mainBarForm_KeyHit);

            leftPtrBtn.disableMouseDownEvent();
            leftPtrBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(leftPtrBtn_OnMouseDown);
            rightPtrBtn.disableMouseDownEvent();
            rightPtrBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(rightPtrBtn_OnMouseDown);

            wifiSetup.Hide();
            newsForm.Hide();
            accountForm.Hide();
            // This is the separate SearchForm passed to SetSearch, not the web search page, which
            // is hidden two lines below.
            searchForm.Hide();
            downloadForm.Hide();
            searchWebForm.Hide();
            headerWeb.Hide();

            downloadingForm.Hide();
        }

        public void setProgress(int num)
        {
            // Forwards directly to the progress page, whether it is visible or not.
            downloadingForm.setVal(num);
        }

        public void setFileDownload(string titolo, int size)
        {
            downloadingForm.setFileDownload(titolo, size);
        }

        public void endDownload(SongInfos s)
        {
            // Goes through openDownload with loadDownload false. If the download list is already
            // visible nothing changes, so goToSong is not called for the finished song.
            openDownload(s, false);
        }

        public void refresh_networkstatus()
        {
            // Status labels are redrawn every time; the error box and the hiding of the activity
            // indicator happen only when isJoined returns true.
            wifiSetup.drawStatusLabels();
            if (webconn.isJoined())
            {
                Program.activityIndicator.Hide();
                messageBox.ShowModal("Error", "Network address not available", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
            }
        }

        private void leftPtrBtn_OnMouseDown(object sender, int x, int y)
        {
            // Toggles the saved setting between "on" and "off" and redraws the button to match.
            // Any stored value other than "on" is switched to "on".
            if (Setup.Get_Search_On_SongService == "on")
            {
                leftPtrBtn.setState(GUIButton.States.DEFAULT);
                leftPtrBtn.draw();
                Setup.Get_Search_On_SongService = "off";
            }
            else
            {
                leftPtrBtn.setState(GUIButton.States.SELECTED);
                leftPtrBtn.draw();
                Setup.Get_Search_On_SongService = "on";
            }
        }

        private void rightPtrBtn_OnMouseDown(object sender, int x, int y)
        {
            openWiFi();
        }

        /// <summary>
        /// The network objects go to five sub-pages; the progress page gets none here. webconn is
        /// kept for the association checks in showComponents and keySearchPressed.
        /// </summary>
        public void setNetwork(NetworkConn net, WebConn w)
        {
            wifiSetup.setNetwork(net, w);
            accountForm.setNetwork(net, w);
            newsForm.setNetwork(net, w);
            searchWebForm.setNetwork(net, w);
            downloadForm.setNetwork(net, w);
            this.webconn = w;
        }

        public void setDatabase(Database db)
        {
            // Stored before being forwarded, so showComponents can call isUserLogged; the web
            // header also receives it.
            database = db;
            accountForm.setDatabase(database);
            newsForm.setDatabase(database);
            searchWebForm.setDatabase(database);
            headerWeb.setDatabase(database);
        }

        public void SetSearch(SearchForm sch)
        {
            this.searchForm = sch;
            accountForm.setSearch(sch);
            searchWebForm.setSearch(sch);
        }

        protected override void keyPageUpPressed()
        {
            // After the base call, scrolls one page back in the first visible list among news, web
            // search and download; the other pages ignore the key.
            base.keyUpPressed();
            if (newsForm.isVisible())
            {
                newsForm.scrollPage(-1);
            }
            else if (searchWebForm.isVisible())
            {
                searchWebForm.scrollPage(-1);
            }
            else if (downloadForm.isVisible())
            {
                downloadForm.scrollPage(-1);
            }
        }

        protected override void keyPageDownPressed()
        {
            // Same routing as page up, scrolling one page forward with +1.
            base.keyUpPressed();
            if (newsForm.isVisible())
            {
                newsForm.scrollPage(1);
            }
            else if (searchWebForm.isVisible())
            {
                searchWebForm.scrollPage(1);
            }
            else if (downloadForm.isVisible())
            {
                downloadForm.scrollPage(1);
            }
        }

        protected override void keyStopPressed()
        {
            base.keyStopPressed();
            // After the base stop handling, also stops any preview running on the download info
            // page.
            if (downloadinfoForm.isVisible())
            {
                downloadinfoForm.stop_preview();
            }
        }

        protected override void keyPlayPressed()
        {
            // Checks pages in the order Wi-Fi, web search, download list, download info, news.
            // Every branch except download info and the early returns falls through to the pause
            // check at the end, so a paused song also resumes.
            if (wifiSetup.isVisible())
            {
                wifiSetup.enter();
            }
            else if (searchWebForm.isVisible())
            {
                searchWebForm.enter();
            }
            else if (downloadForm.isVisible())
            {
                SongInfos s = downloadForm.selectedItem;
                // Only file entries are played here; any other entry type goes to the base play
                // handling.
                if (s.type == EntryType.File)
                {
                    if (!Program.canPlay())
                    {
                        messageBox.ShowModal("Loading not complete", "Not ready to play,\nplease wait some seconds.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
                        return;
                    }
                    

                    // Extension checks are case-sensitive prefix tests on the string from
                    // Path.GetExtension, which includes the dot. A ".XMID" file needs a non-empty
                    // result from checkSubMidi, a ".XMP3" file needs initializeDecrypt to succeed,
                    // and anything else must pass the integrity check.
                    if (Path.GetExtension(s.path).StartsWith(".XMID"))
                    {
                        if (Program.checkSubMidi(s.path).Length == 0)
                        {
                            return;
                        }
                    }
                    else if (Path.GetExtension(s.path).StartsWith(".XMP3"))
                    {
                        if (!Program.initializeDecrypt())
                        {
                            messageBox.ShowModal("SUBSCRIPTION FILE", "This file is related to an expired subscription,\nPlease check it in your account page.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                            return;
                        }
                    }
                    else
                    {
                        if (!ExtractInterface.CheckIntegrityOfFile(s))
                        {
                            messageBox.ShowErrorLoadingFile(s.path);
                            return;
                        }
                    }



                    Program.activityIndicator.setTitle("WAIT...");
                    Program.activityIndicator.Show();
                    // Unlike loadSongFromDownload, actualPath here is the listed path itself, even
                    // for ".XMID" files.
                    Program.CurrentSongInfo = s;
                    engine.actualPath = s.path;
                    // If the selected song is the one already playing, a paused song continues and
                    // a running one restarts; any other song starts through DoPlay.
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
                    headerForm.LinkInPlayCursorBarPosition = true;
                    // Polls the engine up to 10 times at 500 ms, so it waits at most 5 seconds for
                    // playback to start and then switches to the main form either way.
                    for (int i = 0; !engine.isPlaying && i < 10; i++)
                    {
                        Thread.Sleep(500);
                    }
                    Program.hideWebForm();
                    Program.showMainForm();
                    Program.activityIndicator.Hide();
                }
                else
                {
                    base.keyPlayPressed();
                }
            }


            else if (downloadinfoForm.isVisible())
            {
                // The download info page handles play itself, and the early return skips the
                // resume check below.
                downloadinfoForm.do_play_ant();
                return;
            }
            else if (newsForm.isVisible())
            {
                newsForm.enter();
            }


            // Reached after the Wi-Fi, search, news and non-file download branches, and after a
            // file has started playing.
            if (engine.isPause)
            {
                engine.DoContinue();
            }
        }

        protected override void keyWebPressed()
        {
            // The web key leaves this form and returns to the main form, whatever page is open.
            Hide();
            Program.showMainForm();
        }

        protected override void keySearchPressed()
        {
            // Does nothing without an association. The first press opens the web search page and a
            // second press, with that page visible, runs the search.
            if (webconn.isAssociated())
            {
                if (searchWebForm.isVisible())
                {
                    searchWebForm.search();
                }
                else
                {
                    openSearch();
                }
            }
        }

        protected override bool keyEscPressed()
        {
            // On the search page, esc is handled inside the page first; when the page reports
            // nothing left to handle, the search closes and the news page opens. On news or
            // download, a true result from the page keeps the form open. In every other case,
            // including the Wi-Fi and account pages, the form closes and the main form is shown.
            // The method always returns true.
            if (searchWebForm.isVisible())
            {
                if (searchWebForm.esc())
                {
                    return true;
                }
                else
                {
                    searchWebForm.Hide();
                    newsForm.Show();
                    return true;
                }
            }
            else if (newsForm.isVisible())
            {
                if (newsForm.esc())
                {
                    return true;
                }
            }
            else if (downloadForm.isVisible())
            {
                if (downloadForm.esc())
                {
                    return true;
                }
            }
            Hide();
            Program.showMainForm();
            return true;
        }

        protected override void keyBackSpacePressed()
        {
            if (searchWebForm.isVisible())
            {
                // Backspace acts only on the web search page, and the result of esc is ignored.
                searchWebForm.esc();
            }
        }

        protected override void encoderChanged(int value)
        {
            // Encoder turns go to the first visible page in the order Wi-Fi, news, web search,
            // download; the account and progress pages ignore them.
            if (wifiSetup.isVisible())
            {
                wifiSetup.encoderChanged(value);
                return;
            }
            if (newsForm.isVisible())
            {
                newsForm.encoderChanged(value);
                return;
            }
            if (searchWebForm.isVisible())
            {
                searchWebForm.encoderChanged(value);
                return;
            }
            if (downloadForm.isVisible())
            {
                downloadForm.encoderChanged(value);
                return;
            }
        }

        protected override bool keyUpPressed()
        {
            // Moves the selection up on the first visible page in the order news, download, web
            // search, Wi-Fi. It returns false when none of them is visible, for example on the
            // account or progress page.
            if (newsForm.isVisible())
            {
                newsForm.changeValue(-1);
                return true;
            }
            if (downloadForm.isVisible())
            {
                downloadForm.changeValue(-1);
                return true;
            }
            if (searchWebForm.isVisible())
            {
                searchWebForm.changeValue(-1);
                return true;
            }
            if (wifiSetup.isVisible())
            {
                wifiSetup.changeValue(-1);
                return true;
            }
            return false;
        }

        protected override bool keyDownPressed()
        {
            // Same order as keyUpPressed, moving the selection down with +1.
            if (newsForm.isVisible())
            {
                newsForm.changeValue(1);
                return true;
            }
            if (downloadForm.isVisible())
            {
                downloadForm.changeValue(1);
                return true;
            }
            if (searchWebForm.isVisible())
            {
                searchWebForm.changeValue(1);
                return true;
            }
            if (wifiSetup.isVisible())
            {
                wifiSetup.changeValue(1);
                return true;
            }
            return false;
        }

        private bool loadSongFromDownload(SongInfos si)
        {
            // When the engine is stopped or paused, the song is loaded without starting playback
            // and the main form is shown. When a song is playing, the new song is queued as the
            // next one instead.
            if (!engine.isPlaying || (engine.isPlaying && engine.isPause))
            {
                if (Path.GetExtension(si.path).StartsWith(".XMID"))
                {
                    // For ".XMID" files the engine loads the path that checkSubMidi returns, not
                    // the listed path; an empty result aborts with false.
                    String checkXmid = Program.checkSubMidi(si.path);
                    if (checkXmid.Length == 0)
                    {
                        return false;
                    }

                    Program.activityIndicator.setTitle("WAIT...");
                    Program.activityIndicator.Show();  
                    engine.actualPath = checkXmid;
                    engine.DoLoad();

                    Program.ShowInfoCurrentSongInPlay(si);
                    
                    headerForm.EnableMouseDownMoveBar();
                    headerForm.resetSongBarsPosition();
                    headerForm.SetBar(0);
                    headerForm.SetOnlyBarBeat(1, 1);
                    Thread.Sleep(30); //for giving engine time to send messages to display
                    this.Hide();
                    Program.showMainForm();
                    Program.activityIndicator.Hide();
                }
                else
                {
                    if (ExtractInterface.CheckIntegrityOfFile(si))
                    {
                        engine.actualPath = si.path;

                        // This is an exact match on ".XMP3", unlike the prefix test used in
                        // keyPlayPressed. After the subscription message the method returns true
                        // with nothing loaded.
                        if (Path.GetExtension(si.path).Equals(".XMP3") && !Program.initializeDecrypt())
                        {
                            messageBox.ShowModal("SUBSCRIPTION FILE", "This file is related to an expired subscription,\nPlease check it in your account page.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                            return true;
                        }

                        Program.activityIndicator.setTitle("WAIT...");
                        Program.activityIndicator.Show();
                        engine.DoLoad();

                        Program.ShowInfoCurrentSongInPlay(si);

                        headerForm.EnableMouseDownMoveBar();
                        headerForm.resetSongBarsPosition();
                        headerForm.SetBar(0);
                        headerForm.SetOnlyBarBeat(1, 1);
                        Thread.Sleep(30); //for giving engine time to send messages to display
                        this.Hide();
                        Program.showMainForm();
                        Program.activityIndicator.Hide();
                    }
                    else
                    {
                        // An integrity failure only shows an error; the method still returns true
                        // below.
                        messageBox.ShowErrorLoadingFile(si.path);
                    }
                }
                return true;
            }
            else
            {
                // Queuing is refused (false) while any jump is in progress, or for a MIDI song
                // with less than 4 seconds left. Example: total 200 s and elapsed 197 s leaves 3
                // s, so nothing is queued. For MP3 songs the time test is skipped.
                if (engine.IsWizardJumping || engine.IsJumping || ((engine.isMp3 == false) && ((engine.GetMidiTotalSecs() - engine.GetMidiElapsedSecs()) < 4)))
                {
                    return false;
                }
                Program.addNextSongItem(si);
                this.Hide();
                Program.showMainForm();
                return true;
            }
        }

        protected override bool keyEnterPressed()
        {
            // The base form gets the first chance at enter; only if it declines do the sub-pages
            // see the key.
            if (base.keyEnterPressed())
            {
                return true;
            }
            if (wifiSetup.isVisible())
            {
                return wifiSetup.enter();
            }
            if (searchWebForm.isVisible())
            {
                return searchWebForm.enter();
            }
            if (newsForm.isVisible())
            {
                return newsForm.enter();
            }

            if (downloadForm.isVisible())
            {
                // While Program.infoForm is visible, enter only calls esc on the download list and
                // returns false; otherwise the selected item is loaded or queued.
                if (Program.infoForm.isVisible())
                {
                    downloadForm.esc();
                }
                else
                {
                    return loadSongFromDownload(downloadForm.selectedItem);
                }
            }
            return false;
        }

        public void openDownload(SongInfos song, Boolean loadDownload)
        {
            // With loadDownload false, the list is shown only if it is not already visible, and
            // exploreDownload is set so showComponents reopens it. With true, the song is loaded
            // or queued directly and the visible page does not change.
            if (!loadDownload)
            {
                if (!downloadForm.isVisible())
                {
                    exploreDownload = true;
                    mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
                    mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUIButton.States.SELECTED);
                    mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUIButton.States.DEFAULT);
                    mainBarForm.ButtonSetState(virtualKey.KMENU, GUIButton.States.DEFAULT);
                    rightPtrBtn.setState(GUIButton.States.DEFAULT);
                    rightPtrBtn.draw();

                    accountForm.Hide();
                    newsForm.Hide();
                    searchWebForm.Hide();
                    wifiSetup.Hide();
                    downloadingForm.Hide();

                    downloadForm.Show();
                    downloadForm.goToSong(song, loadDownload);
                }
                return;
            }
            else
            {
                loadSongFromDownload(song);
                return;
            }
        }

        /// <summary>
        /// This shows the progress page and hides downloadForm. It does nothing at all
        /// when the progress page is already visible.
        /// </summary>
        public void openDownloading()
        {
            if (!downloadingForm.isVisible())
            {
                // Sets the same button states as openDownload but leaves exploreDownload
                // unchanged.
                mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUIButton.States.SELECTED);
                mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(virtualKey.KMENU, GUIButton.States.DEFAULT);
                rightPtrBtn.setState(GUIButton.States.DEFAULT);
                rightPtrBtn.draw();

                accountForm.Hide();
                newsForm.Hide();
                searchWebForm.Hide();
                wifiSetup.Hide();
                downloadForm.Hide();

                downloadingForm.Show();
            }
        }

        public void openWiFi()
        {
            if (!wifiSetup.isVisible())
            {
                // Leaves the EXIT key state untouched and marks the Wi-Fi button as selected
                // instead of a main-bar key.
                mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUIButton.States.DEFAULT);
                rightPtrBtn.setState(GUIButton.States.SELECTED);
                rightPtrBtn.draw();

                accountForm.Hide();
                newsForm.Hide();
                searchWebForm.Hide();
                downloadForm.Hide();
                downloadingForm.Hide();

                wifiSetup.Show();
            }
        }

        public void openSearch()
        {
            if (!searchWebForm.isVisible())
            {
                // Highlights the SONG SERVICE key, the same key as the news page.
                mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUIButton.States.SELECTED);
                mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUIButton.States.DEFAULT);
                rightPtrBtn.setState(GUIButton.States.DEFAULT);
                rightPtrBtn.draw();


                wifiSetup.Hide();
                newsForm.Hide();
                accountForm.Hide();
                downloadForm.Hide();
                downloadingForm.Hide();

                searchWebForm.Show();
            }

        }

        public void openAccount()
        {
            if (!accountForm.isVisible())
            {
                // Highlights the ACCOUNT key and hides every other page, including the progress
                // page, before showing the account page.
                mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUIButton.States.SELECTED);
                mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUIButton.States.DEFAULT);
                rightPtrBtn.setState(GUIButton.States.DEFAULT);
                rightPtrBtn.draw();


                wifiSetup.Hide();
                newsForm.Hide();
                searchWebForm.Hide();
                downloadForm.Hide();
                downloadingForm.Hide();


                accountForm.Show();
            }
        }

        public void openNews()
        {
            if (!newsForm.isVisible())
            {
                // Highlights the SONG SERVICE key and hides every other page before showing news.
                mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUIButton.States.SELECTED);
                mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUIButton.States.DEFAULT);
                rightPtrBtn.setState(GUIButton.States.DEFAULT);
                rightPtrBtn.draw();


                wifiSetup.Hide();
                accountForm.Hide();
                searchWebForm.Hide();
                downloadForm.Hide();
                downloadingForm.Hide();


                newsForm.Show();
            }
        }

        protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
        {
            // Any main-bar key clears exploreDownload first. While a download is running, every
            // key, EXIT included, only opens the progress page.
            base.mainBarForm_KeyHit(sender, e);
            exploreDownload = false;
            if (Program.networkConn.Download)
            {
                openDownloading();
            }
            else
            {
                switch (e.Code)
                {

                    case virtualKey.KLIBRARY:
                        openNews();
                        break;

                    case virtualKey.KMEDIA:
                        openDownload(new SongInfos(), false);
                        break;

                    case virtualKey.KCHORDS:
                        openAccount();
                        break;

                    case virtualKey.KMENU:
                        this.Hide();
                        Program.showMainForm();
                        break;

                    // No action is taken for this key; showComponents sets it to disabled.
                    case virtualKey.KADD2ONTHEFLY:
                        break;
                }
            }
        }

        public void closeSearch()
        {
            // Acts on Program.searchForm rather than on the searchForm field set by SetSearch.
            Program.searchForm.Hide();
        }

        #region Initialize Web Components

        protected override void initializeComponents()
        {
            bkPanel = new GUIPanel(gui);
            // Builds a white panel covering the whole form area at the origin; it stays hidden
            // until showComponents makes it visible.
            bkPanel.init(0xFFFFFF, x0, y0, 0, WIDTH, HEIGHT, display);
            bkPanel.setVisible(false);
            bkPanel.draw();

            // The left button is drawn from a panel supplied by Program; the right button uses the
            // image panel created just below.
            GUIPanel p2 = Program.getSearchWebBtnPanel();
            leftPtrBtn = new GUIButton(gui);
            leftPtrBtn.init(p2, 687, 421, z, display);
            leftPtrBtn.setBackColor(0x454545);
            leftPtrBtn.setHorizAlign(6);
            leftPtrBtn.setTextOffsetY(10);
            leftPtrBtn.setTextFont(new GL_Font(fontName, 13));
            leftPtrBtn.setRowHeight(10);
            leftPtrBtn.setText("");
            // Both buttons use the same text colour for the default and selected states, and a
            // grey one for disabled.
            leftPtrBtn.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.DEFAULT);
            leftPtrBtn.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.SELECTED);
            leftPtrBtn.setTextColorForState(GraphicLib.RGB(0x45, 0x45, 0x45), GUIButton.States.DISABLED);
            leftPtrBtn.setState(GUIButton.States.DEFAULT);
            leftPtrBtn.setVisible(false);
            leftPtrBtn.draw();
            // Registers the button with the help system under this key; the Wi-Fi button gets its
            // own key at the end.
            Program.help.add(leftPtrBtn, "leftprtbtn");

            GUIPanel p = new GUIPanel(gui);
            // The image panel only supplies graphics for the Wi-Fi button; it is created hidden
            // and never shown on its own.
            p.init("butt_wifi_?.png", 1000, 350, z, 52, 52, 3, true, display);
            p.setVisible(false);
            p.draw();

            rightPtrBtn = new GUIButton(gui);
            rightPtrBtn.init(p, 743, 421, z, display);
            rightPtrBtn.setBackColor(0x454545);
            rightPtrBtn.setHorizAlign(6);
            rightPtrBtn.setTextOffsetY(10);
            rightPtrBtn.setTextFont(new GL_Font(fontName, 13));
            rightPtrBtn.setRowHeight(10);
            rightPtrBtn.setText("");
            rightPtrBtn.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.DEFAULT);
            rightPtrBtn.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.SELECTED);
            rightPtrBtn.setTextColorForState(GraphicLib.RGB(0x45, 0x45, 0x45), GUIButton.States.DISABLED);
            rightPtrBtn.setState(GUIButton.States.DEFAULT);
            rightPtrBtn.setVisible(false);
            rightPtrBtn.draw();
            Program.help.add(rightPtrBtn, "wifi_setup");
        }

        #endregion
    }
}
