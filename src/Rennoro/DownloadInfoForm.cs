/*
 * Shows one catalogue song's details and lets the user play a preview, buy the song or download it
 * through a subscription. LoadInfo stores the song, asks the song service for fresh details and
 * fills the labels. It also sets the bought flag, and that flag picks the path the download button
 * takes. downloadAndBuy and downloadWithSub send an encrypted request, check the signed reply,
 * then either fetch a MIDI file at once and add it to the database or start a background download
 * that Program's handlers finish. initializeComponents builds every widget once; setFullScreen and
 * setHalfScreen move them, and showComponents and hideComponents switch them on and off.
 * setWebConnection must be called before LoadInfo or any button press, because web is used without
 * a null check.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using GUI;
using System.IO;
using System.Security.Cryptography;

namespace Rennoro
{
    /// <summary>
    /// Every widget is a private field declared at the end of the class. initializeComponents
    /// creates them all hidden, and afterwards they are only moved, shown, hidden and redrawn.
    /// </summary>
    class DownloadInfoForm : GUIView
    {
        /// <summary>
        /// Set by do_play_ant to the local preview file, "\Temp\&lt;song_id&gt;.MID" or ".MP3".
        /// That value is then compared with the engine's actualPath to tell whether this song's
        /// preview is the one loaded.
        /// </summary>
        public string path = "";

        /// <summary>
        /// Updated by LoadInfo only when the server reply has a songid element. LoadInfo then uses
        /// it to decide whether the preview that is playing belongs to this song.
        /// </summary>
        public string selected_song_id = "";

        /// <summary>
        /// The song on show, set by LoadInfo. LoadInfo's parse loop and doEditDoneOp change this
        /// same object in place. The preview and download methods dereference it, so LoadInfo must
        /// run before them.
        /// </summary>
        private SongInfos songInfos;

        /// <summary>
        /// Injected through setWebConnection. After each GetXmlContentAndWait call, the reply is
        /// read from its xmlOutput.
        /// </summary>
        private WebConn web;

        /// <summary>
        /// Passed to every widget's init call.
        /// </summary>
        private int zLevel = 1;

        /// <summary>
        /// Grid constants read by getFieldYFromRow: row y = y0 + y_off + row * h_row + inset. At
        /// half screen, row 3 lands at 242 + 50 + 144 + 2 = 438.
        /// </summary>
        private int y_off = 50;
        private int h_row = 48;
        private int h_field = 30;
        private int inset = 2;

        /// <summary>
        /// Neither field is assigned in this class, so each widget gets the default value of its
        /// type.
        /// </summary>
        private byte display;
        private uint textColor;

        /// <summary>
        /// backColor_panel fills captions, header and the lower rows. backColor_field fills the
        /// value boxes in rows 0 to 3 of column 0.
        /// </summary>
        uint backColor_panel = 16769280u;
        uint backColor_field = GraphicLib.RGB(210, 210, 210);
        uint foreColor_panel = GraphicLib.RGB(255, 255, 255);
        uint foreColor_field = GraphicLib.RGB(27, 24, 54);

        private GUILabel editlabel;

        /// <summary>
        /// fontName is used for values and right-hand captions. fontName2 is used for the small
        /// column-1 captions, the price and the button text.
        /// </summary>
        string fontName = "TitilliumMaps26L-750wt";
        string fontName2 = "Titillium WebSemiBold";

        /// <summary>
        /// Keyboard whose dispose delegate showComponents points at doEditDoneOp. getSearchString
        /// supplies the edited text.
        /// </summary>
        SearchForm keybForm;

        MediaBrowser mediaBrowser;

        /// <summary>
        /// Used for the login check and to register MIDI songs after they are downloaded.
        /// </summary>
        Database database;

        /// <summary>
        /// True when LoadInfo's reply has &lt;download&gt;true&lt;/download&gt;, or after a
        /// successful order. LoadInfo resets it to false each time. It picks the branch in
        /// downloadAndBuy and in but_download_OnClick.
        /// </summary>
        private bool buyed = false;

        /// <summary>
        /// Read only inside setVisible. When true, the column-1 captions are hidden and the left
        /// panel labels and close button are shown in their place.
        /// </summary>
        private bool full_width = false;

        private bool showHeader = false; 

        /// <summary>
        /// Called when the close button is pressed. It is null-checked, so the form works without
        /// one.
        /// </summary>
        protected InfoFormDisposeDelegate disposeDelegate;

        /// <summary>
        /// Set to true after an ORDER_OK reply and never reset here. Callers can read it to learn a
        /// purchase happened.
        /// </summary>
        public bool hasOrdered = false;

        /// <summary>
        /// The widgets are built before mediaBrowser and database are stored; initializeComponents
        /// does not use either field.
        /// </summary>
        public DownloadInfoForm(GUIController gCtrl,MediaBrowser mediaBrws, Database db)
            : base(gCtrl)
        {
            initializeComponents();

            mediaBrowser = mediaBrws;
            database = db;
        }

        public void setDisposeDelegate(InfoFormDisposeDelegate deleg)
        {
            disposeDelegate = deleg;
        }

        /// <summary>
        /// Both setters take effect only at the next setVisible call, which comes through
        /// showComponents or hideComponents.
        /// </summary>
        public void setFullWidth(bool v)
        {
            full_width = v;
        }

        public void setHeaderVisible(bool visib)
        {
            showHeader = visib;
        }

        /// <summary>
        /// The text is redrawn at once. Whether the label is visible still depends on showHeader
        /// and on the current show or hide state.
        /// </summary>
        public void setHeaderText(string text)
        {
            headerLabel.setText(text);
            headerLabel.draw();
        }

        /// <summary>
        /// Switches the visible state of the whole form. labPrice, labBuyed and subFlag are always
        /// hidden here, because LoadInfo later shows whichever one suits the song. The visible
        /// flags of but_buy, but_sub and but_ant_Pause are left as they are, although but_buy and
        /// but_sub are redrawn.
        /// </summary>
        private void setVisible(bool mode)
        {
            backPanel.setVisible(mode);
            // In full-width mode the left panel labels take the place of these three captions.
            labTitle_descr.setVisible(mode && !full_width);
            labTitle_val.setVisible(mode);
            labArtist_descr.setVisible(mode && !full_width);
            labArtist_val.setVisible(mode);
            labPrice.setVisible(false);
            labBuyed.setVisible(false);
            subFlag.setVisible(false);
            labGenre_descr.setVisible(mode && !full_width);
            labGenre_val.setVisible(mode);
            labFormat_descr.setVisible(mode);
            labFormat_val.setVisible(mode);
            labBPM_descr.setVisible(mode);
            labBPM_val.setVisible(mode);
            labKey_descr.setVisible(mode);
            labKey_val.setVisible(mode);
            labAnteprima.setVisible(mode);
            labPath_descr.setVisible(mode);
            labPath_val.setVisible(mode);
            labConf_descr.setVisible(mode);
            labConf_val.setVisible(mode);
            but_ant.setVisible(mode);
            but_download.setVisible(mode);
            buyPanel.setVisible(mode);

            // The header shows only when mode and showHeader are both true. Any other combination
            // hides it.
            if (showHeader == false || mode == false)
                headerLabel.setVisible(false);
            else
                headerLabel.setVisible(true);
            headerLabel.draw();

            // The left panel, its four labels and the close button all follow one rule: they are
            // visible only when the form is shown and full_width is set.
            if (full_width == false || mode == false)
                leftBkPanel.setVisible(false);
            else
                leftBkPanel.setVisible(true);
            leftBkPanel.draw();

            if (full_width == false || mode == false)
            {
                leftTitleLabel.setVisible(false);
                leftArtistLabel.setVisible(false);
                leftGenreLabel.setVisible(false);
            }
            else
            {
                leftTitleLabel.setVisible(true);
                leftArtistLabel.setVisible(true);
                leftGenreLabel.setVisible(true);
            }
            leftTitleLabel.draw();
            leftArtistLabel.draw();
            leftGenreLabel.draw();

            if (full_width == false || mode == false)
                leftSiteLabel.setVisible(false);
            else
                leftSiteLabel.setVisible(true);
            leftSiteLabel.draw();

            if (full_width == false || mode == false)
                closeBtn.setVisible(false);
            else
                closeBtn.setVisible(true);
            closeBtn.draw();

            // The redraws come after all the visibility flags are set, so each widget is painted
            // in its final state.
            backPanel.draw();
            labTitle_descr.draw();
            labTitle_val.draw();
            labArtist_descr.draw();
            labArtist_val.draw();
            labPrice.draw();
            labBuyed.draw();
            labGenre_descr.draw();
            labGenre_val.draw();
            labFormat_descr.draw();
            labFormat_val.draw();
            labBPM_descr.draw();
            labBPM_val.draw();
            labKey_descr.draw();
            labKey_val.draw();
            labAnteprima.draw();
            labPath_descr.draw();
            labPath_val.draw();
            labConf_descr.draw();
            labConf_val.draw();
            but_ant.draw();
            but_buy.draw();
            but_sub.draw();
            buyPanel.draw();
            but_download.draw();
            subFlag.draw();
		}
        /// <summary>
        /// Close-button handler. The owner supplies the reaction through the dispose delegate.
        /// </summary>
        void backBtnInfo_OnMouseDown(Object sender, int x, int y)
        {
            if (disposeDelegate != null)
                disposeDelegate();
        }

        private void but_ant_OnClick(Object sender, int x, int y)
        {
            do_play_ant();
        }

        /// <summary>
        /// Only the buttons are reset; playback itself is left to the caller. Nothing is drawn
        /// while the form is hidden.
        /// </summary>
        public void stop_preview()
        {
            if (isVisible())
            {
                but_ant.setVisible(true);
                but_ant.draw();
                but_ant_Pause.setVisible(false);
                but_ant_Pause.draw();
            }
        }

        /// <summary>
        /// The SELECTED state works as a busy flag, so a second click during a download returns at
        /// once. Every branch below sets the button back to DEFAULT. Song id "123" in MIDI format
        /// gives path "\Temp\123.MID"; any other format gives ".MP3".
        /// </summary>
        public void do_play_ant()
        {
            if (but_ant.getState() == GUIButton.States.SELECTED)
                return;

            but_ant.setState(GUIButton.States.SELECTED);
            but_ant.draw();

            path = "\\Temp\\" + songInfos.song_id + "." + (songInfos.format == (int)SongInfos.songFormat.MIDI ? "MID" : "MP3");

            // When nothing is playing, the preview is downloaded and played, and the play button
            // is swapped for the pause button.
            if (Program.engine.isPlaying == false)
            {
                play_preview(path);
                but_ant.setState(GUIButton.States.DEFAULT);
                but_ant.setVisible(false);
                but_ant.draw();
                but_ant_Pause.setVisible(true);
                but_ant_Pause.draw();
            }
            else
            {
                // The engine reports playing and already holds this preview's path, so DoContinue
                // is called instead of downloading again.
                if (Program.engine.actualPath == path)
                {
                    but_ant.setState(GUIButton.States.DEFAULT);
                    but_ant.draw();
                    Program.engine.DoContinue();
                    but_ant.setState(GUIButton.States.DEFAULT);
                    but_ant.setVisible(false);
                    but_ant.draw();
                    but_ant_Pause.setVisible(true);
                    but_ant_Pause.draw();
                }
                else
                {
                    // Other audio is playing, so the user is asked first. ShowModal returns after
                    // the answer, which is then read from messageBox.result.
                    Program.messageBox.ShowModal("PLAY PREVIEW", "Playing the preview will stop\nany song or playlist, continue?",MessageBoxForm.Mode.YESNO );
                    if (Program.messageBox.result == true)
                    {
                        // The current audio is paused, then stopped, with 200 ms and 300 ms waits,
                        // before the new preview replaces it.
                        Program.engine.DoPause();

                        System.Threading.Thread.Sleep(200);

                        Program.engine.DoStop();
                        System.Threading.Thread.Sleep(300);
                        
                        play_preview(path);

                        but_ant.setState(GUIButton.States.DEFAULT);
                        but_ant.setVisible(false);
                        but_ant.draw();
                        but_ant_Pause.setVisible(true);
                        but_ant_Pause.draw();
                    }
                    else
                    {
                        // The user declined, so the buttons go back to the play state and the
                        // running audio is left alone.
                        but_ant.setState(GUIButton.States.DEFAULT);
                        but_ant.setVisible(true);
                        but_ant.draw();
                        but_ant_Pause.setVisible(false);
                        but_ant_Pause.draw();
                    }
                }
            }
        }

        /// <summary>
        /// Both paths end with the play button shown again. A later play click on the same song
        /// then goes to DoContinue in do_play_ant, because actualPath is unchanged.
        /// </summary>
        private void but_ant_Pause_OnClick(Object sender, int x, int y)
        {
            if (but_ant_Pause.getState() == GUIButton.States.SELECTED)
                return;

            if (Program.engine.isPlaying == false)
            {
                but_ant_Pause.setVisible(false);
                but_ant_Pause.draw();
                but_ant.setVisible(true);
                but_ant.draw();
                return;
            }
            Program.engine.DoPause();

            but_ant_Pause.setVisible(false);
            but_ant_Pause.draw();
            but_ant.setVisible(true);
            but_ant.draw();
        }

        /// <summary>
        /// Does nothing unless the connection is associated. The sample is fetched from
        /// "/song-samples/&lt;MID|MP3&gt;/&lt;song_id&gt;.&lt;MID|MP3&gt;", for example
        /// "/song-samples/MP3/123.MP3", and stored at path. The activity indicator is hidden
        /// whether or not the download succeeds.
        /// </summary>
        private void play_preview(string path)
        {
            if (web.isAssociated() == true)
            {
                Program.halfActivityIndicator.setTitle("DOWNLOADING PREVIEW...");
                Program.halfActivityIndicator.Show();
                if (web.DownloadAndWait(path, "/song-samples/" + (songInfos.format == (int)SongInfos.songFormat.MIDI ? "MID" : "MP3") + "/" +
                    songInfos.song_id + "." + (songInfos.format == (int)SongInfos.songFormat.MIDI ? "MID" : "MP3")) == true)
                {
                    // The song path, the engine's actualPath and Program.CurrentSongInfo are set
                    // before DoPlay. This lets the engine and other views see which song is
                    // playing, and lets do_play_ant and LoadInfo match it later.
                    songInfos.path = path;
                    Program.engine.actualPath = path;
                    Program.CurrentSongInfo = songInfos;
                    Program.engine.DoPlay();
                }
                Program.halfActivityIndicator.Hide();
            }
        }

        /// <summary>
        /// Subscription download. loadAfterDownload is passed on to showWebForm after a MIDI
        /// download. The clicking_sub flag blocks re-entry, and every return path shown here clears
        /// it again. When the connection is down, nothing is requested and only the indicator is
        /// hidden at the end.
        /// </summary>
        public void downloadWithSub(bool loadAfterDownload)
        {
            string url;
            // Filled by AddSongInfo2Db for new MIDI files and passed to showWebForm. It stays
            // empty when an existing file is overwritten.
            SongInfos si = new SongInfos();

            if (clicking_sub)
                return;

            clicking_sub = true;

            Program.halfActivityIndicator.setTitle("DOWNLOADING SONG...");
            Program.halfActivityIndicator.Show();

            // UTC timestamp in "yyyy-MM-dd HH:mm:ss" form, sent as the date field of the request.
            string data = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            if (web.isConnected() == true)
            {
                // The parameters are built as a query string, encrypted with Program.crypt and
                // URL-escaped into one request parameter.
                if (database.isUserLogged() == true)
                {
                    // The device id is the concatenation of rennoroCode[0] through rennoroCode[6],
                    // so rennoroCode must have at least seven elements. The same concatenation is
                    // used in every request this form sends.
                    if (web.GetXmlContentAndWait("/service/download_song_subscription.php", "request=" + Uri.EscapeDataString(
                        Program.crypt("id_product=" + songInfos.product_id + "&id_user=" + Program.user.id + "&date=" + data + 
                        "&id_device=" + Program.panel.rennoroCode[0] + Program.panel.rennoroCode[1] + Program.panel.rennoroCode[2] +
                        Program.panel.rennoroCode[3] + Program.panel.rennoroCode[4] + Program.panel.rennoroCode[5] + Program.panel.rennoroCode[6] +
                        "&lang=2"))) == true)
                    {
                        // The download_status text is signed. verifySign returns the plain
                        // parameters, and an empty result is treated as a busy-network error.
                        XmlDocument xmlDocument = web.xmlOutput;
                        XmlNode xmlNode = xmlDocument.DocumentElement.SelectSingleNode("/songservice_message/download_status");

                        string response = Program.verifySign(xmlNode.InnerText);
                        bool fileDownloaded = false;

                        if (response != "")
                        {
                            // The verified text is split into name/value pairs, which getValue
                            // looks up by name.
                            string[,] props = Program.parseQueryString(response);
                            string status = Program.getValue(props, "status");
                            if (status.Equals("SUBSCRIPTION_OK"))
                            {
                                // Title and artist are made safe for a file name before the target
                                // path is built.
                                string titolo = normalizeNames(songInfos.titolo);
                                string interprete = normalizeNames(songInfos.interprete);

                                // Subscription files get an X-prefixed extension (.XMID or .XMP3),
                                // while bought files get .MID or .MP3. For title "A/B" and artist
                                // "C" this gives "<DownloadSongPath>\A_B-C.XMID".
                                string path = Program.mediaBrowser.DownloadSongPath + "\\" + titolo + "-" + interprete + "."
                                    + (songInfos.format == (int)SongInfos.songFormat.MIDI ? "XMID" : "XMP3") + "";
                                // The service host prefix is removed so url is relative; the host
                                // is passed separately to the download calls.
                                url = Program.getValue(props, "url");
                                url = url.Replace("http://songservice.example", "");

                                // If the file exists, the user is asked before overwriting it.
                                // Saying yes sets fileDownloaded, which skips the database step
                                // after a MIDI download.
                                if (TestDirs.FileExists(path))
                                {
                                    Program.halfActivityIndicator.Hide();

                                    Program.messageBox.ShowModal("FILE EXISTS", "Do you want to overwrite this file?",
                                        MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                                    if (Program.messageBox.result == false)
                                    {
                                        clicking_sub = false;
                                        return;
                                    }
                                    Program.halfActivityIndicator.setTitle("DOWNLOADING SONG...");
                                    Program.halfActivityIndicator.Show();
                                    fileDownloaded = true;
                                }

                                // MIDI files are downloaded synchronously. A new file is added to
                                // the database, the support tables are rebuilt, the details are
                                // inserted through ExtractInterface, and the database is copied to
                                // disk. Then the media browser cache is cleared and the web form
                                // is shown.
                                if (songInfos.format == (int)SongInfos.songFormat.MIDI)
                                {
                                    if (web.DownloadAndWait(path, url, "songservice.example") == true)
                                    {
                                        Program.halfActivityIndicator.Hide();
                                        if (!fileDownloaded)
                                        {
                                            Program.progressForm.Show("Please wait...", "Updating Database");
                                            database.AddSongInfo2Db(path, ref si);
                                            database.RegenAllSupportTables();
                                            ExtractInterface.InsertInfos(si, false);
                                            database.copyDatabaseToDisk(); // backup 
                                            Program.progressForm.Hide();
                                        }
                                        Program.mediaBrowser.modified = true;
                                        Program.mediaBrowser.clearCache();
                                        Program.HideMainForm();
                                        Program.showWebForm(true, loadAfterDownload, si);
                                    }
                                }
                                else
                                {
                                    web.Download("\\Temp\\0_" + System.IO.Path.GetFileName(path), url.Replace("devices/", "devices/0_"), "songservice.example");
                                    web.EndDownload += new EndDownloadHandler(Program.webConn_EndDownloadSplit);

                                    Program.networkConn.Progress += new ProgressHandler(Program.networkConn_Progress);

                                    // The size value goes through int.Parse, which throws if the
                                    // reply lacks a numeric size.
                                    Program.setFileDownload(url.Replace("devices/", "devices/0_"), songInfos.titolo, int.Parse(Program.getValue(props, "size")), fileDownloaded);

                                    Program.halfActivityIndicator.Hide();
                                }
                            }
                            else
                            {
                                // A status other than SUBSCRIPTION_OK picks its message from the
                                // user's end_sub: empty means no subscription, a date earlier than
                                // now means expired, and anything else gets a generic hint. The
                                // song details are reloaded afterwards.
                                Program.halfActivityIndicator.Hide();
                                if (Program.user.end_sub.Equals(""))
                                {
                                    Program.messageBox.ShowModal("SUBSCRIPTION ERROR", "Your haven't an active subscription.",
                                        MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                                }
                                else
                                {
                                    // Convert.ToDateTime parses with the current culture and
                                    // throws a FormatException on text it cannot read.
                                    DateTime endDate = System.Convert.ToDateTime(Program.user.end_sub);
                                    if (endDate < DateTime.UtcNow)
                                    {
                                        Program.messageBox.ShowModal("SUBSCRIPTION ERROR", "Your subscription is expired,\nPlease check it in your account page.",
                                                    MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                                    }
                                    else
                                    {
                                        Program.messageBox.ShowModal("SUBSCRIPTION ERROR", "Please check your account page.",
                                                    MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                                    }
                                }
                                LoadInfo(songInfos);
                            }
                        }
                        else
                        {
                            // The signature check returned nothing, so the reply is reported as a
                            // busy network and the details are reloaded.
                            Program.halfActivityIndicator.Hide();
                            Program.messageBox.ShowModal("DOWNLOAD ERROR", "Network is busy\nplease retry.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                            LoadInfo(songInfos);
                        }
                    }
                    else
                    {
                        Program.halfActivityIndicator.Hide();
                        Program.messageBox.ShowModal("DOWNLOAD ERROR", "Network is busy\nplease retry.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                        LoadInfo(songInfos);
                    }
                }
                else
                {
                    // Not logged in: only an error is shown; there is no reload and no login
                    // offer.
                    Program.halfActivityIndicator.Hide();
                    Program.messageBox.ShowModal("DOWNLOAD ERROR", "You must be logged in,\nwith an active subscription", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                }
            }

            // Covers the not-connected path and hides the indicator again on the other paths.
            Program.halfActivityIndicator.Hide();

            clicking_sub = false;
        }
        /// <summary>
        /// Replaces / \ ? &lt; &gt; * : with "_" and a double quote with "-". For example, AC/DC:
        /// "Live" becomes AC_DC_ -Live-. A null input throws.
        /// </summary>
        private string normalizeNames(string input)
        {
            string ret = input.Replace("/", "_").Replace("\\", "_").Replace("?", "_").Replace("<", "_")
                .Replace(">", "_").Replace("*", "_").Replace(":", "_").Replace("\"", "-");

            return ret;
        }

        /// <summary>
        /// Purchase path in two steps. When buyed is false, buy_song is requested; an ORDER_OK
        /// reply sets buyed and calls this method again, which then takes the download branch. It
        /// has no re-entry guard like clicking_sub.
        /// </summary>
        public void downloadAndBuy()
        {
            string url;
            SongInfos si = new SongInfos();

            Program.halfActivityIndicator.setTitle("DOWNLOADING SONG...");
            Program.halfActivityIndicator.Show();

            string data = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            if (web.isConnected() == true)
            {
                // Three cases: logged in and bought leads to the download; logged in and not
                // bought leads to the order; anything else leads to the login offer.
                if (database.isUserLogged() == true && buyed == true)
                {
                    if (web.GetXmlContentAndWait("/service/download_song.php", "request=" + Uri.EscapeDataString(
                        Program.crypt("id_product=" + songInfos.product_id + "&id_user=" + Program.user.id + "&date=" + data +
                        "&id_device=" + Program.panel.rennoroCode[0] + Program.panel.rennoroCode[1] + Program.panel.rennoroCode[2] +
                        Program.panel.rennoroCode[3] + Program.panel.rennoroCode[4] + Program.panel.rennoroCode[5] + Program.panel.rennoroCode[6] +
                        "&lang=2"))) == true)
                    {
                        XmlDocument xmlDocument = web.xmlOutput;
                        XmlNode xmlNode = xmlDocument.DocumentElement.SelectSingleNode("/songservice_message/download_status");

                        string response = Program.verifySign(xmlNode.InnerText);
                        bool fileDownloaded = false;

                        if (response != "")
                        {
                            string[,] props = Program.parseQueryString(response);
                            string status = Program.getValue(props, "status");
                            // Only DOWNLOAD_OK continues. Any other status is reported as a busy
                            // network and the details are reloaded.
                            if (status.Equals("DOWNLOAD_OK"))
                            {
                                string titolo = normalizeNames(songInfos.titolo);
                                string interprete = normalizeNames(songInfos.interprete);

                                // Bought songs use the plain .MID or .MP3 extension in the same
                                // folder that subscription downloads use.
                                string path = Program.mediaBrowser.DownloadSongPath + "\\" + titolo + "-" + interprete + "."
                                    + (songInfos.format == (int)SongInfos.songFormat.MIDI ? "MID" : "MP3") + "";
                                url = Program.getValue(props, "url");
                                url = url.Replace("http://songservice.example", "");

                                if (TestDirs.FileExists(path))
                                {
                                    Program.halfActivityIndicator.Hide();

                                    Program.messageBox.ShowModal("FILE EXISTS", "Do you want to overwrite this file?",
                                        MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                                    // Declining returns at once. The indicator is already hidden
                                    // at this point.
                                    if (Program.messageBox.result == false)
                                        return;
                                    Program.halfActivityIndicator.setTitle("DOWNLOADING SONG...");
                                    Program.halfActivityIndicator.Show();
                                    fileDownloaded = true;
                                }

                                // Same MIDI handling as the subscription path, except that
                                // showWebForm is always called with false for its second argument.
                                if (songInfos.format == (int)SongInfos.songFormat.MIDI)
                                {
                                    if (web.DownloadAndWait(path, url, "songservice.example") == true)
                                    {
                                        Program.halfActivityIndicator.Hide();
                                        if (!fileDownloaded)
                                        {
                                            Program.progressForm.Show("Please wait...", "Updating Database");
                                            database.AddSongInfo2Db(path, ref si);
                                            database.RegenAllSupportTables();
                                            ExtractInterface.InsertInfos(si, false);
                                            database.copyDatabaseToDisk(); 
                                            Program.progressForm.Hide();
                                        }
                                        Program.mediaBrowser.modified = true;
                                        Program.mediaBrowser.clearCache();
                                        Program.HideMainForm();
                                        Program.showWebForm(true, false, si);
                                    }
                                }
                                else
                                {
                                    // Unlike the subscription path, the file downloads straight to
                                    // its final path from the unchanged url, and
                                    // Program.webConn_EndDownload is called when it ends.
                                    web.Download(path, url, "songservice.example");
                                    web.EndDownload += new EndDownloadHandler(Program.webConn_EndDownload);

                                    Program.networkConn.Progress += new ProgressHandler(Program.networkConn_Progress);

                                    Program.setFileDownload(url, songInfos.titolo, int.Parse(Program.getValue(props, "size")), fileDownloaded);

                                    Program.halfActivityIndicator.Hide();
                                }
                            }
                            else
                            {
                                Program.halfActivityIndicator.Hide();
                                Program.messageBox.ShowModal("DOWNLOAD ERROR", "Network is busy\nplease retry.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                                LoadInfo(songInfos);
                            }
                        }
                        else
                        {
                            Program.halfActivityIndicator.Hide();
                            Program.messageBox.ShowModal("DOWNLOAD ERROR", "Network is busy\nplease retry.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                            LoadInfo(songInfos);
                        }
                    }
                    else
                    {
                        Program.halfActivityIndicator.Hide();
                        Program.messageBox.ShowModal("DOWNLOAD ERROR", "Network is busy\nplease retry.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                        LoadInfo(songInfos);
                    }
                }
                else if (database.isUserLogged() == true && buyed == false)
                {
                    // The order request also carries id_song. Its signed answer is read from
                    // order_status instead of download_status.
                    if (web.GetXmlContentAndWait("/service/buy_song.php", "request=" + Uri.EscapeDataString(
                        Program.crypt("id_product=" + songInfos.product_id + "&id_song=" + songInfos.song_id +
                        "&id_user=" + Program.user.id + "&date=" + data + 
                        "&id_device=" + Program.panel.rennoroCode[0] + Program.panel.rennoroCode[1] + Program.panel.rennoroCode[2] +
                        Program.panel.rennoroCode[3] + Program.panel.rennoroCode[4] + Program.panel.rennoroCode[5] + Program.panel.rennoroCode[6] +
                        "&lang=2"))) == true)
                    {
                        XmlDocument xmlDocument = web.xmlOutput;
                        XmlNode xmlNode = xmlDocument.DocumentElement.SelectSingleNode("/songservice_message/order_status");
                        string response = Program.verifySign(xmlNode.InnerText);
                        if (response != "")
                        {
                            string[,] props = Program.parseQueryString(response);
                            string status = Program.getValue(props, "status");
                            if (status.Equals("ORDER_OK"))
                            {
                                // hasOrdered and buyed are set before the 500 ms pause and the
                                // recursive call. Because buyed is now true, the second call goes
                                // to the download branch and does not order again.
                                hasOrdered = true;
                                buyed = true;
                                System.Threading.Thread.Sleep(500);
                                downloadAndBuy();
                            }
                            else
                            {
                                Program.halfActivityIndicator.Hide();
                                // Any status other than ORDER_OK is reported as a purchase error,
                                // with no reload.
                                Program.messageBox.ShowModal("ORDER ERROR", "Error on purchase song,\nPlease retry", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                            }
                        }
                        else
                        {
                            Program.halfActivityIndicator.Hide();
                            Program.messageBox.ShowModal("ORDER ERROR", "Server response\nis not correct.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                        }
                    }
                }
                else
                {
                    // Reached only when no user is logged in. Accepting the offer shows the web
                    // form if mainForm2 is visible (hiding mainForm2 first); otherwise it shows
                    // the account form.
                    Program.halfActivityIndicator.Hide();
                    Program.messageBox.ShowModal("ORDER INFO", "You must be logged in, to buy songs.\nDo you want to log in now?",
                        MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
                    if (Program.messageBox.result == true)
                    {
                        if (Program.mainForm2.isVisible() == true)
                        {
                            Program.mainForm2.Hide();
                            Program.showWebForm();
                        }
                        else
                        {
                            Program.showAccountForm();
                        }
                    }
                }
            }
            // Final hide for the not-connected case and for branches that left the indicator up.
            Program.halfActivityIndicator.Hide();
        }

        /// <summary>
        /// Set while downloadWithSub runs, so repeated clicks cannot start a second subscription
        /// request.
        /// </summary>
        private bool clicking_sub = false;

        /// <summary>
        /// Subscription button; showWebForm is told not to load the song after download.
        /// </summary>
        private void but_sub_OnClick(Object sender, int x, int y)
        {
            downloadWithSub(false);
        }

        /// <summary>
        /// Bought songs always go to downloadAndBuy, which downloads them. Unbought songs go to
        /// downloadAndBuy, which orders them, only when Setup.download is 0; otherwise they go to
        /// the subscription download.
        /// </summary>
        private void but_download_OnClick(Object sender, int x, int y)
        {
            if (buyed == true)
            {
                downloadAndBuy();
                return;
            }

            if (Setup.download == 0)
            {
                downloadAndBuy();
                return;
            }
            else
                downloadWithSub(false);
        }

        private void but_buy_OnClick(Object sender, int x, int y)
        {
            downloadAndBuy();
        }

        public void setWebConnection(WebConn w)
        {
            web = w;
        }

        public void setKeyboard(SearchForm keyboard)
        {
            keybForm = keyboard;
        }

        /// <summary>
        /// Hooks the keyboard back to doEditDoneOp and subscribes the close handler. hideComponents
        /// removes the handler again; C# delegates match by target and method, so a new delegate
        /// instance still unsubscribes the old one and repeated show/hide leaves a single
        /// subscription.
        /// </summary>
        protected override void showComponents()
        {
			setVisible(true);
            if (keybForm != null)
                keybForm.setDisposeDelegate(new KeyboardDisposeDelegate(doEditDoneOp));

            closeBtn.enableMouseDownEvent();
            closeBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(backBtnInfo_OnMouseDown);
        }

        /// <summary>
        /// The pause button is hidden here because setVisible does not touch it.
        /// </summary>
        protected override void hideComponents()
        {
            closeBtn.disableMouseDownEvent();
            closeBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(backBtnInfo_OnMouseDown);

            setVisible(false);

            but_ant_Pause.setVisible(false);
            but_ant_Pause.draw();
        }

        /// <summary>
        /// Maps a format code to its display name. Any code outside the five listed formats yields
        /// an empty string.
        /// </summary>
        private string formatDescr(int format)
        {
            string ret = "";
            switch (format)
            {
                case (int)SongInfos.songFormat.MIDI:
                    ret = "MIDI";
                break;
                case (int)SongInfos.songFormat.MP3:
                    ret = "MP3";
                break;
                case (int)SongInfos.songFormat.MF3:
                    ret = "MF3";
                break;
                case (int)SongInfos.songFormat.MF4:
                    ret = "MF4";
                break;
                case (int)SongInfos.songFormat.MF5:
                    ret = "MF5";
                break;
            }
            return ret;
        }

        /// <summary>
        /// Fills the view in two passes. First the local values are shown with price "---"; then
        /// song_info is queried and its children overwrite si in place, and si is the same object
        /// now stored in songInfos. After that, the labels, the price or status marker, the buy
        /// state and the preview buttons are refreshed.
        /// </summary>
        public void LoadInfo(SongInfos si)
        {
            bool success;

            songInfos = si;

            // Stays false unless the reply has <download>true</download>, so a failed or empty
            // reply leaves the song shown as not bought.
            buyed = false; // query from the web server

            string priceVal = "";
            string priceCur = "";

            labTitle_val.setText(si.titolo);
            if (si.interprete == null)
                labArtist_val.setText("");
            else
                labArtist_val.setText(si.interprete);
            if (si.interprete == null)
                labGenre_val.setText("");
            else
                labGenre_val.setText(si.genere);
            labPrice.setText("---");
            labTitle_val.draw();
            labArtist_val.draw();
            labGenre_val.draw();
            labPrice.draw();

            Program.halfActivityIndicator.setTitle("LOADING INFORMATION...");
            Program.halfActivityIndicator.Show();
            // The query is sent as a plain query string, not encrypted. A logged-in user also
            // sends id_user and id_device, which lets the reply report whether the song can be
            // downloaded.
            if (web.isAssociated() == true)
            {
                if (!database.isUserLogged())
                    success = web.GetXmlContentAndWait("/service/song_info.php", "id_product=" + si.product_id + "&id_song=" + si.song_id + "&lang=2");
                else
                    success = web.GetXmlContentAndWait("/service/song_info.php", "id_product=" + si.product_id + "&id_song=" + si.song_id + "&lang=2&id_user=" + Program.user.id +
                        "&id_device=" + Program.panel.rennoroCode[0] + Program.panel.rennoroCode[1] + Program.panel.rennoroCode[2] +
                        Program.panel.rennoroCode[3] + Program.panel.rennoroCode[4] + Program.panel.rennoroCode[5] + Program.panel.rennoroCode[6]);
                if (success == true)
                {
                    XmlDocument xmlDocument = web.xmlOutput;
                    XmlNodeList xmlNodeSongInfo;
                    XmlNodeList xmlNodeSongServiceMessage;

                    xmlNodeSongServiceMessage = xmlDocument.DocumentElement.SelectNodes("/songservice_message/song_info");
                    // Only the first song_info element is read. Without one, si keeps its earlier
                    // values.
                    if (xmlNodeSongServiceMessage.Count > 0)
                    {
                        System.Xml.XmlNodeList songInfoList = xmlNodeSongServiceMessage[0].ChildNodes;
                        // Element names are matched exactly, "lenght" included, and unknown
                        // elements are ignored. A format of "MIDI" maps to MIDI and any other text
                        // maps to MP3. Length and bpm values that cannot be parsed become 0.
                        for (int j = 0; j < songInfoList.Count; j++)
                        {
                            if (songInfoList[j].Name == "title")
                                si.titolo = songInfoList[j].InnerText;
                            else if (songInfoList[j].Name == "authors")
                                si.autore = songInfoList[j].InnerText;
                            else if (songInfoList[j].Name == "interpreters")
                                si.interprete = songInfoList[j].InnerText;
                            else if (songInfoList[j].Name == "genre")
                                si.genere = songInfoList[j].InnerText;
                            else if (songInfoList[j].Name == "format")
                                si.format = (short)(songInfoList[j].InnerText == "MIDI"? 
                                                        (int)SongInfos.songFormat.MIDI : 
                                                        (int)SongInfos.songFormat.MP3);
                            else if (songInfoList[j].Name == "productid")
                                si.product_id = songInfoList[j].InnerText;
                            else if (songInfoList[j].Name == "songid")
                            {
                                si.song_id = songInfoList[j].InnerText;
                                // Recorded so the check after the labels are filled can compare
                                // the playing preview with this song.
                                selected_song_id = si.song_id;
                            }
                            else if (songInfoList[j].Name == "lenght")
                            {
                                try
                                {
                                    si.length = int.Parse(songInfoList[j].InnerText);
                                }
                                catch (Exception esl) { si.length = 0; }
                            }
                            else if (songInfoList[j].Name == "bpm")
                            {
                                try
                                {
                                    si.bpm = short.Parse(songInfoList[j].InnerText);
                                }
                                catch (Exception espl) { si.bpm = 0; }
                            }
                            else if (songInfoList[j].Name == "key")
                                si.keySign = songInfoList[j].InnerText;
                            else if (songInfoList[j].Name == "price")
                                priceVal = songInfoList[j].InnerText;
                            else if (songInfoList[j].Name == "currency")
                                priceCur = songInfoList[j].InnerText;
                            else if (songInfoList[j].Name == "download")
                                buyed = (songInfoList[j].InnerText == "true" ? true : false);
                        }
                    }

                    Program.halfActivityIndicator.Hide();
                }
                else
                {
                    // On either failure the method still goes on and shows the local values.
                    Program.halfActivityIndicator.Hide();
                    Program.messageBox.ShowModal("Download failed", "Please check internet connection", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                }
            }
            else
            {
                Program.halfActivityIndicator.Hide();
                Program.messageBox.ShowModal("Connection failed", "Please check internet connection", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
            }

            labTitle_val.setText(si.titolo);
            if (si.interprete == null)
                labArtist_val.setText("");
            else
                labArtist_val.setText(si.interprete);
            if (si.interprete == null)
                labGenre_val.setText("");
            else
                labGenre_val.setText(si.genere);
            if (si.path != null)
                labPrice.setText(System.IO.Path.GetFileName(si.path));

            labFormat_val.setText(formatDescr(si.format));

            // Zero or negative bpm is shown as "---".
            if (si.bpm > 0)
                labBPM_val.setText(si.bpm.ToString());
            else
                labBPM_val.setText("---");

            // The key is formatted by ExtractInterface.FormatChord. Its last argument is true
            // whenever Setup.internChordMode is not 0.
            if (si.keySign != null && si.keySign.Length > 0)
                labKey_val.setText(ExtractInterface.FormatChord(si.keySign, 0, !(Setup.internChordMode == 0)));
            else
                labKey_val.setText("---");

            // A price is shown only when both value and currency arrived. For example, a value of
            // "0.99" shows as "€0.99".
            if (priceVal != "" && priceCur != "")
            {
                if (priceCur.Equals("euro"))
                    labPrice.setText("€"+priceVal);
                else
                    labPrice.setText("€"+priceVal);
            }
            else
            {
                labPrice.setText("---");
            }

            // labPrice, labBuyed and subFlag sit on roughly the same spot, so only one is made
            // visible. Bought songs show labBuyed and select but_buy. Unbought songs show the
            // price when Setup.download is 0, and subFlag otherwise.
            if (buyed == true)
            {
                but_buy.setState(GUIButton.States.SELECTED);
                labBuyed.setVisible(true);
                labPrice.setVisible(false);
                subFlag.setVisible(false);
            }
            else
            {
                if (Setup.download == 0)
                {
                    but_buy.setState(GUIButton.States.DEFAULT);
                    labBuyed.setVisible(false);
                    labPrice.setVisible(true);
                    subFlag.setVisible(false);
                }
                else
                {
                    subFlag.setVisible(true);
                    labBuyed.setVisible(false);
                    labPrice.setVisible(false);

                }
            }

            but_buy.draw();
            labTitle_val.draw();
            labArtist_val.draw();
            labPrice.draw();
            labBuyed.draw();
            labGenre_val.draw();
            labFormat_val.draw();
            labBPM_val.draw();
            labKey_val.draw();
            subFlag.draw();
            labPath_val.draw();
            labConf_val.draw();

            // The pause button is shown only when the engine is playing and its actualPath equals
            // this song's preview path, for example "\Temp\123.MP3" for song 123 in MP3. In every
            // other case the play button is shown.
            if (Program.engine.isPlaying)
            {
                if ("\\Temp\\" + selected_song_id + "." + (songInfos.format == (int)SongInfos.songFormat.MIDI ? "MID" : "MP3") == Program.engine.actualPath)
                {
                    if (selected_song_id != "" || Program.engine.actualPath != "")
                    {
                        but_ant.setVisible(false);
                        but_ant.draw();
                        but_ant_Pause.setVisible(true);
                        but_ant_Pause.draw();
                    }
                    else
                    {
                        but_ant.setVisible(true);
                        but_ant.draw();
                        but_ant_Pause.setVisible(false);
                        but_ant_Pause.draw();
                    }
                }
                else
                {
                    but_ant.setVisible(true);
                    but_ant.draw();
                    but_ant_Pause.setVisible(false);
                    but_ant_Pause.draw();
                }
            }
            else
            {
                but_ant.setVisible(true);
                but_ant.draw();
                but_ant_Pause.setVisible(false);
                but_ant_Pause.draw();
            }

        }
        /// <summary>
        /// Width left over after the filter bar: with a filter bar width w, this gives 679 - w.
        /// </summary>
        public static int WIDTH = 800 - (FilterBarForm.WIDTH+121);
        /// <summary>
        /// x0 is the filter bar's width, so every column position is measured from the bar's right
        /// edge. y0 is the panel top: 242 at half screen and 68 at full screen.
        /// </summary>
        private int x0;
        private int y0;
        /// <summary>
        /// With y0 = 68, row 0 lands at 68 + 50 + 0 + 2 = 120 and the panel grows to 413 pixels
        /// high.
        /// </summary>
        public void setFullScreen()
        {
            y0 = 68;

            backPanel.setSize(591, 413);

            repos();
        }
        /// <summary>
        /// With y0 = 242, row 0 lands at 294, matching the layout built by initializeComponents.
        /// </summary>
        public void setHalfScreen()
        {
            y0 = 242;

            backPanel.setSize(591, 239);

            repos();
        }

        /// <summary>
        /// Moves the grid widgets to the current y0 and redraws them. Widgets placed at fixed
        /// coordinates in initializeComponents are not moved here: buyPanel, subFlag, header, left
        /// panel labels, close button and pause button.
        /// </summary>
        private void repos()
        {
            backPanel.setPos(x0,y0);

            // Column-1 captions sit 15 pixels above the value box they name.
            labTitle_descr.setPos(getFieldXFromCol(1), getFieldYFromRow(0)-15);
            labTitle_val.setPos(getFieldXFromCol(0), getFieldYFromRow(0));
            labArtist_descr.setPos(getFieldXFromCol(1), getFieldYFromRow(1) - 15);
            labArtist_val.setPos(getFieldXFromCol(0), getFieldYFromRow(1));
            labPrice.setPos(278, getFieldYFromRow(3)+1);
            labBuyed.setPos(278, getFieldYFromRow(3)+1);
            labGenre_descr.setPos(getFieldXFromCol(1), getFieldYFromRow(2) - 15);
            labGenre_val.setPos(getFieldXFromCol(0), getFieldYFromRow(2));

            labFormat_descr.setPos(getFieldXFromCol(2), getFieldYFromRow(0));
            labFormat_val.setPos(getFieldXFromCol(3), getFieldYFromRow(0));
            labBPM_descr.setPos(getFieldXFromCol(2), getFieldYFromRow(1));
            labBPM_val.setPos(getFieldXFromCol(3), getFieldYFromRow(1));
            labKey_descr.setPos(getFieldXFromCol(2), getFieldYFromRow(2));
            // Column 3 starts at x0 + 580 - 55 = x0 + 525, so the preview button sits at x0 + 538.
            // The buy and download buttons sit at x0 + 271, and the subscription button at x0 +
            // 328.
            but_ant.setPos(getFieldXFromCol(3) + 13, getFieldYFromRow(3));
            but_buy.setPos(getFieldXFromCol(3) - 254, getFieldYFromRow(3));
            but_download.setPos(getFieldXFromCol(3) - 254, getFieldYFromRow(3));
            but_sub.setPos(getFieldXFromCol(3) - 197, getFieldYFromRow(3));
            labAnteprima.setPos(getFieldXFromCol(2), getFieldYFromRow(3));
            labPath_descr.setPos(getFieldXFromCol(0), getFieldYFromRow(4));
            // Path and configuration values start at x0 + 165, the same left edge that createField
            // gives the widened column-3 labels in rows 4 and 5.
            labPath_val.setPos(getFieldXFromCol(3)-360, getFieldYFromRow(4) + 5);
            labConf_descr.setPos(getFieldXFromCol(0), getFieldYFromRow(5));
            labConf_val.setPos(getFieldXFromCol(3)-360, getFieldYFromRow(5));
            labKey_val.setPos(getFieldXFromCol(3)+12, getFieldYFromRow(2));

            backPanel.draw();
            labTitle_descr.draw();
            labTitle_val.draw();
            labArtist_descr.draw();
            labArtist_val.draw();
            labPrice.draw();
            labBuyed.draw();
            labGenre_descr.draw();
            labGenre_val.draw();
            labFormat_descr.draw();
            labFormat_val.draw();
            labBPM_descr.draw();
            labBPM_val.draw();
            labKey_descr.draw();
            labKey_val.draw();
            labAnteprima.draw();
            labPath_descr.draw();
            labPath_val.draw();
            labConf_descr.draw();
            labConf_val.draw();
            but_ant.draw();
            but_buy.draw();
            but_sub.draw();
        }

        /// <summary>
        /// Copies only the first field, in the order title, artist, genre, whose label text differs
        /// from si, then returns true. If title and artist both changed, one call copies just the
        /// title. Returns false when all three already match.
        /// </summary>
        private bool fillSongInfodFromUI(ref SongInfos si)
        {
            if (si.titolo != labTitle_val.getText())
            {
                si.titolo = labTitle_val.getText();
                return true;
            }
            if (si.interprete != labArtist_val.getText())
            {
                si.interprete = labArtist_val.getText();
                return true;
            }
            if (si.genere != labGenre_val.getText())
            {
                si.genere = labGenre_val.getText();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keyboard close callback. When accepted with a label being edited, the typed text goes
        /// into the label; a changed song is saved through Program.saveSongInfo and the edit target
        /// is cleared. The keyboard is hidden in every case.
        /// </summary>
        private void doEditDoneOp(bool ok)
        {
            if (ok)
            {
                if (editlabel != null)
                {
                    editlabel.setText(keybForm.getSearchString());
                    editlabel.draw();
                    if (fillSongInfodFromUI(ref songInfos))
                    {
                        Program.saveSongInfo(ref songInfos);
                    }
                    editlabel = null;
                }
            }
            keybForm.Hide();
        }

        /// <summary>
        /// Example at full screen: row 2 is at 68 + 50 + 96 + 2 = 216.
        /// </summary>
        private int getFieldYFromRow(int row)
        {
            return y0 + y_off + row * h_row + inset;
        }
        /// <summary>
        /// Columns 0 and 1 start at x0 + 8, column 2 at x0 + 445, and column 3 ends at x0 + 580, so
        /// it starts at x0 + 525. Any other column gets offset 0.
        /// </summary>
        private int getFieldXFromCol(int col)
        {
            int offX = 0;
            switch (col)
            {
                case 0:
                    offX = 6 + inset;
                    break;
                case 1:
                    offX = 6 + inset;
                    break;
                case 2:
                    offX = 445;
                    break;
                case 3:
                    offX = 580 - getFieldWFromCol(col);
                    break;
            }
            return x0 + offX;
        }
        /// <summary>
        /// Column widths are 420, 155, 80 and 55; any other column gets 0.
        /// </summary>
        private int getFieldWFromCol(int col)
        {
            int w = 0;
            switch (col)
            {
                case 0:
                    w = 420;
                    break;
                case 1:
                    w = 155;
                    break;
                case 2:
                    w = 80;
                    break;
                case 3:
                    w = 55;
                    break;
            }
            return w;
        }
        /// <summary>
        /// Builds one hidden label in its column's style; columns outside 0 to 3 return null. A
        /// column-0 label in row 4 is 270 pixels narrower (150 wide). Column-1 captions sit 20
        /// pixels higher and are 15 high. Column-3 labels in rows 4 and above widen 360 pixels to
        /// the left, drop 5 pixels and align left.
        /// </summary>
        private GUILabel createField(int row, int col, string txt, bool editable)
        {
            GUILabel lab = null;
            int offsetX = 0;
            int offsetY = 0;
                if (col == 0)
                {
                    if (row == 4)
                    {
                        offsetX = 270;
                    }
                    
                    lab = new GUILabel(gui);
                    // Rows 4 and above use the panel colour, so their boxes blend into the
                    // background instead of showing as fields.
                    if (row >= 4)
                        lab.setBackColor(backColor_panel);
                    else
                        lab.setBackColor(backColor_field);
                    lab.init(txt, getFieldXFromCol(col), getFieldYFromRow(row), zLevel, getFieldWFromCol(col)-offsetX, h_field, display);
                    lab.setTextColor(foreColor_field);
                    lab.setTextFont(new GL_Font(fontName, 24));
                    lab.setVisible(false);
                    lab.draw();
                }
                else if (col == 1)
                {
                    lab = new GUILabel(gui);
                    lab.setBackColor(backColor_panel);
                    lab.init(txt, getFieldXFromCol(col), getFieldYFromRow(row) - 20, zLevel, getFieldWFromCol(col), h_field - 15, display);
                    lab.setTextColor(foreColor_field);
                    lab.setTextFont(new GL_Font(fontName2, 19));
                    lab.setVisible(false);
                    lab.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
                    lab.draw();
                }
                else if (col == 2)
                {
                    lab = new GUILabel(gui);
                    lab.setBackColor(backColor_panel);
                    lab.init(txt, getFieldXFromCol(col), getFieldYFromRow(row), zLevel, getFieldWFromCol(col), h_field, display);
                    lab.setTextColor(foreColor_field);
                    lab.setTextFont(new GL_Font(fontName, 24));
                    lab.setVisible(false);
                    lab.draw();
                }
                else if (col == 3)
                {
                    if (row >= 4)
                    {
                        offsetX = 360;
                        offsetY = 5;
                    }
                    lab = new GUILabel(gui);
                    lab.setBackColor(backColor_panel);
                    lab.init(txt, getFieldXFromCol(col) - offsetX, getFieldYFromRow(row) + offsetY, zLevel, getFieldWFromCol(col) + offsetX, h_field, display);
                    lab.setTextColor(foreColor_field);
                    if (row >= 4)
                    {
                        lab.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
                        lab.setTextFont(new GL_Font(fontName, 19));
                    }
                    else
                    {
                        lab.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
                        lab.setTextFont(new GL_Font(fontName, 24));
                    }
                    lab.setVisible(false);
                    lab.draw();
                }
            return lab;
        }

        /// <summary>
        /// x0 and y0 are set first because every getField call below depends on them. The layout
        /// starts at half screen; setFullScreen later moves the grid widgets.
        /// </summary>
        protected override void initializeComponents()
        {
            y0 = 242;
            x0 = FilterBarForm.WIDTH;

            backPanel = new GUIPanel(gui);
            // The panel image is opened at 591x420 and then cut to the half-screen height of 239.
            backPanel.init("download_info_bg.png", x0, y0, zLevel, 591, 420, 0, false, display);
            backPanel.setSize(591,239);
            backPanel.setVisible(false);
            backPanel.draw();

            buyPanel = new GUIPanel(gui);
            // Solid rectangle at fixed coordinates behind the price or status marker. repos does
            // not move it.
            buyPanel.init(16481024, 277, 438, zLevel, 82, 33, display);
            buyPanel.setVisible(false);
            buyPanel.draw();

            // Value boxes get a dark fill, white text and a 5-pixel text offset, and are
            // registered with Program.help under their field names.
            labTitle_val = createField(0, 0, "", true);
            labTitle_val.setTextOffset(5, -2);
            labTitle_val.setBackColor(7303023u);
            labTitle_val.setTextColor(16777215u);
            Program.help.add(labTitle_val, "labTitle_val");
            labTitle_descr = createField(0, 1, "TITLE", false);

            labArtist_val = createField(1, 0, "", true);
            labArtist_val.setTextOffset(5, -2);
            labArtist_val.setBackColor(7303023u);
            labArtist_val.setTextColor(16777215u);
            Program.help.add(labArtist_val, "labArtist_val");
            labArtist_descr = createField(1, 1, "ARTIST", false);

            labGenre_val = createField(2, 0, "", true);
            labGenre_val.setTextOffset(5, -2);

            labGenre_val = createField(1, 0, "", true);
            labGenre_val.setTextOffset(5, -2);
            labGenre_val.setBackColor(7303023u);
            labGenre_val.setTextColor(16777215u);
            Program.help.add(labGenre_val, "labGenre_val");
            labGenre_descr = createField(2, 1, "GENRE", false);

            labPrice = createField(3, 0, "", false);
            labPrice = new GUILabel(gui);
            labPrice.setBackColor(backColor_field);
            labPrice.init("", 300, 440, zLevel, 80, 31, display);
            labPrice.setTextColor(foreColor_field);
            labPrice.setTextFont(new GL_Font(fontName2, 35));
            labPrice.setTextOffset(0, -7);
            labPrice.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            labPrice.setVisible(false);
            labPrice.draw();
            Program.help.add(labPrice, "labPrice");

            labBuyed = createField(3, 0, "", false);
            labBuyed = new GUILabel(gui);
            labBuyed.setBackColor(backColor_field);
            labBuyed.init("", 300, 440, zLevel, 80, 31, display);
            labBuyed.setTextColor(foreColor_field);
            labBuyed.setTextFont(new GL_Font(fontName2, 30));
            // Fixed text. LoadInfo only toggles this label, showing it for bought songs in place
            // of the price.
            labBuyed.setText("FREE");
            labBuyed.setTextOffset(0, -4);
            labBuyed.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            labBuyed.setVisible(false);
            labBuyed.draw();

            // The right-hand block pairs a column-2 caption with a column-3 value in rows 0 to 3.
            labFormat_descr = createField(0, 2, "Format:", false);
            labFormat_val = createField(0, 3, "", false);
            Program.help.add(labFormat_val, "labFormat_val");

            labBPM_descr = createField(1, 2, "BPM:", false);
            labBPM_val = createField(1, 3, "", false);
            Program.help.add(labBPM_val, "labBPM_val");

            labKey_descr = createField(2, 2, "Key:", false);
            labKey_val = createField(2, 3, "", false);
            // The key value is narrowed to 50 pixels while keeping its height.
            labKey_val.setSize(50,labKey_val.getCurH());
            Program.help.add(labKey_val, "labKey_val");

            labAnteprima = createField(3, 2, "Preview:", false);
            

            // Rows 4 and 5 use wide left-aligned column-3 labels for their values. Only the row-4
            // caption is shortened by createField.
            labPath_descr = createField(4, 0, "Complete Path:", false);
            labPath_val = createField(4, 3, "Path", false);
            labConf_descr = createField(5, 0, "Configuration:", false);
            labConf_val = createField(5, 3, "No", false);

            // Hidden image panel that serves only as the image source handed to but_ant.init.
            GUIPanel pp = new GUIPanel(gui);
            pp.init("preview_btn_?.png", 1000, 100, 0, 43, 35, (int)Setup.Transparent.Active, true, display);
            pp.setVisible(false);
            pp.draw();

            but_ant = new GUIButton(gui);
            but_ant.init(pp, getFieldXFromCol(3) + 13, getFieldYFromRow(3), zLevel, display);
            but_ant.setTextFont(new GL_Font(fontName2, 27));
            but_ant.setBackColor(backColor_panel);
            but_ant.setText("");
            but_ant.setState(GUIButton.States.DEFAULT);
            but_ant.enableMouseDownEvent();
            but_ant.setVisible(false);
            but_ant.OnMouseDown += new GUIBase.MouseDownEventHandler(but_ant_OnClick);
            Program.help.add(but_ant, "but_ant");
            but_ant.draw();

            GUIPanel pp_Pause = new GUIPanel(gui);
            pp_Pause.init("preview_btn_pause_?.png", 1000, 100, 0, 43, 35, (int)Setup.Transparent.Active, true, display);
            pp_Pause.setVisible(false);
            pp_Pause.draw();

            // Same position as but_ant. The two are shown alternately, with the pause button up
            // while this song's preview plays.
            but_ant_Pause = new GUIButton(gui);
            but_ant_Pause.init(pp_Pause, getFieldXFromCol(3) + 13, getFieldYFromRow(3), zLevel, display);
            but_ant_Pause.setTextFont(new GL_Font(fontName2, 27));
            but_ant_Pause.setBackColor(backColor_panel);
            but_ant_Pause.setText("");
            but_ant_Pause.setState(GUIButton.States.DEFAULT);
            but_ant_Pause.enableMouseDownEvent();
            but_ant_Pause.setVisible(false);
            but_ant_Pause.OnMouseDown += new GUIBase.MouseDownEventHandler(but_ant_Pause_OnClick);
            Program.help.add(but_ant_Pause, "but_ant_Pause");
            but_ant_Pause.draw();

            GUIPanel p = new GUIPanel(gui);
            p.init("cart_?.png", 1000, 100, 0, 50, 33, (int)Setup.Transparent.Active, true, display);
            p.setVisible(false);
            p.draw();

            // Same rectangle as buyPanel. LoadInfo shows it for unbought songs when Setup.download
            // is not 0.
            subFlag = new GUIPanel(gui);
            subFlag.init("sub_flag.png", 277, 438, zLevel, 80, 33, (int)Setup.Transparent.Active, true, display);
            subFlag.setVisible(false);
            subFlag.draw();

            // The starting positions of the buy, download and subscription buttons are replaced by
            // repos.
            but_buy = new GUIButton(gui);
            but_buy.init(p, getFieldXFromCol(3) - 90, getFieldYFromRow(2) + 13, zLevel, display);
            but_buy.setTextFont(new GL_Font(fontName2, 30));
            but_buy.setText("");
            but_buy.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            but_buy.setTextColorForState(0u, GUIButton.States.DEFAULT);
            but_buy.setTextColorForState(0u, GUIButton.States.SELECTED);
            but_buy.setTextColorForState(foreColor_panel, GUIButton.States.DISABLED);
            but_buy.setBackColorForState(16538624u, GUIButton.States.SELECTED);
            but_buy.setBackColorForState(16481024u, GUIButton.States.DEFAULT);
            but_buy.setState(GUIButton.States.DEFAULT);
            but_buy.setTextOffset(0, -5);
            but_buy.enableMouseDownEvent();
            but_buy.setVisible(false);
            but_buy.OnMouseDown += new GUIBase.MouseDownEventHandler(but_buy_OnClick);
            Program.help.add(but_buy, "but_buy");
            but_buy.draw();

            // Text button on the same spot as but_buy. setVisible shows this one and leaves
            // but_buy's flag unchanged.
            but_download = new GUIButton(gui);
            but_download.init("DOWNLOAD", getFieldXFromCol(3) - 90, getFieldYFromRow(2) + 13, zLevel, 157, 33, display);
            but_download.setTextFont(new GL_Font(fontName2, 30));
            but_download.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            but_download.setTextColorForState(0u, GUIButton.States.DEFAULT);
            but_download.setTextColorForState(0u, GUIButton.States.SELECTED);
            but_download.setTextColorForState(foreColor_panel, GUIButton.States.DISABLED);
            but_download.setBackColorForState(16538624u, GUIButton.States.SELECTED);
            but_download.setBackColorForState(16481024, GUIButton.States.DEFAULT);
            but_download.setState(GUIButton.States.DEFAULT);
            but_download.setTextOffset(0, -5);
            but_download.enableMouseDownEvent();
            but_download.setVisible(false);
            but_download.OnMouseDown += new GUIBase.MouseDownEventHandler(but_download_OnClick);
            Program.help.add(but_download, "but_buy");
            but_download.draw();

            GUIPanel pDownload = new GUIPanel(gui);
            pDownload.init("sub_?.png", 1000, 100, 0, 100, 33, (int)Setup.Transparent.Active, true, display);
            pDownload.setVisible(false);
            pDownload.draw();

            but_sub = new GUIButton(gui);
            but_sub.init(pDownload, getFieldXFromCol(3) - 50, getFieldYFromRow(2) + 13, zLevel, display);
            but_sub.setText("");
            but_sub.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            but_sub.setTextColorForState(0u, GUIButton.States.DEFAULT);
            but_sub.setTextColorForState(0u, GUIButton.States.SELECTED);
            but_sub.setTextColorForState(foreColor_panel, GUIButton.States.DISABLED);
            but_sub.setBackColorForState(16538624u, GUIButton.States.SELECTED);
            but_sub.setBackColorForState(16481024u, GUIButton.States.DEFAULT);
            but_sub.setState(GUIButton.States.DEFAULT);
            but_sub.setTextOffset(0, -5);
            but_sub.enableMouseDownEvent();
            but_sub.setVisible(false);
            but_sub.OnMouseDown += new GUIBase.MouseDownEventHandler(but_sub_OnClick);
            Program.help.add(but_sub, "but_sub");
            but_sub.draw();


            // Fixed position, shown only when showHeader is set and the form is visible.
            headerLabel = new GUILabel(gui);
            headerLabel.init("Info of song:", 96, 250, zLevel, 575, 31, display);
            headerLabel.setTextColor(textColor);
            headerLabel.setBackColor(backColor_panel);
            headerLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            headerLabel.setTextFont(new GL_Font(fontName, 25));
            headerLabel.setVisible(false);
            headerLabel.draw();

            int w2 = 28;

            // The left labels sit at y 293, 342, 390 and 440, next to the half-screen rows at 294,
            // 342, 390 and 438.
            leftBkPanel = new GUIPanel(gui);
            leftBkPanel.init("left_panel_web.png", 0, 242, zLevel, 88, 250, 0, false, display);
            leftBkPanel.setVisible(false);
            leftBkPanel.draw();

            leftTitleLabel = new GUILabel(gui);
            leftTitleLabel.init("TITLE", 0, 293, zLevel, 81, w2, display);
            leftTitleLabel.setTextColor(textColor);
            leftTitleLabel.setBackColor(backColor_panel);
            leftTitleLabel.setTextOffset(10, -2);
            leftTitleLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            leftTitleLabel.setTextFont(new GL_Font(fontName, 24));
            leftTitleLabel.setVisible(false);
            leftTitleLabel.draw();

            leftArtistLabel = new GUILabel(gui);
            leftArtistLabel.init("ARTIST", 0, 342, zLevel, 81, w2, display);
            leftArtistLabel.setTextColor(textColor);
            leftArtistLabel.setBackColor(backColor_panel);
            leftArtistLabel.setTextOffset(10, -2);
            leftArtistLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            leftArtistLabel.setTextFont(new GL_Font(fontName, 24));
            leftArtistLabel.setVisible(false);
            leftArtistLabel.draw();

            leftGenreLabel = new GUILabel(gui);
            leftGenreLabel.init("GENRE", 0, 390, zLevel, 81, w2, display);
            leftGenreLabel.setTextColor(textColor);
            leftGenreLabel.setBackColor(backColor_panel);
            leftGenreLabel.setTextOffset(10, -2);
            leftGenreLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            leftGenreLabel.setTextFont(new GL_Font(fontName, 24));
            leftGenreLabel.setVisible(false);
            leftGenreLabel.draw();

            leftSiteLabel = new GUILabel(gui);
            leftSiteLabel.init("SITE", 0, 440, zLevel, 81, w2, display);
            leftSiteLabel.setTextColor(textColor);
            leftSiteLabel.setBackColor(backColor_panel);
            leftSiteLabel.setTextOffset(10, -2);
            leftSiteLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            leftSiteLabel.setTextFont(new GL_Font(fontName, 24));
            leftSiteLabel.setVisible(false);
            leftSiteLabel.draw();



            // Mouse events are enabled in showComponents rather than here, so the handler is live
            // only while the form is shown.
            closeBtn = new GUIButton(gui);
            closeBtn.init("Close", 5, 250, zLevel, 75, 30, display);
            closeBtn.setBackColor(7303023u);
            closeBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            closeBtn.setTextColorForState(0u, GUIButton.States.DEFAULT);
            closeBtn.setTextColorForState(0u, GUIButton.States.SELECTED);
            closeBtn.setTextColorForState(6710886u, GUIButton.States.DISABLED);
            closeBtn.setBackColorForState(16481024u, GUIButton.States.DEFAULT);
            closeBtn.setBackColorForState(16538624u, GUIButton.States.SELECTED);
            closeBtn.setBackColorForState(11119017u, GUIButton.States.DISABLED);
            closeBtn.setState(GUIButton.States.DEFAULT);
            closeBtn.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            closeBtn.setTextOffset(1, -1);
            closeBtn.setVisible(false);
            closeBtn.draw();

        }

        private GUIPanel backPanel;

        private GUIPanel buyPanel;

        private GUILabel labTitle_descr;
        private GUILabel labTitle_val;

        private GUILabel labArtist_descr;
        private GUILabel labArtist_val;

        private GUILabel labPrice;
        private GUILabel labBuyed;

        private GUILabel labGenre_descr;
        private GUILabel labGenre_val;

        private GUILabel labFormat_descr;
        private GUILabel labFormat_val;

        private GUILabel labBPM_descr;
        private GUILabel labBPM_val;

        private GUILabel labKey_descr;
        private GUILabel labKey_val;

        private GUILabel labAnteprima;
        private GUILabel labPath_descr;
        private GUILabel labPath_val;
        private GUILabel labConf_descr;
        private GUILabel labConf_val;

        private GUIButton but_buy;
        private GUIButton but_sub;
        private GUIButton but_download;
        
        /// <summary>
        /// Public preview buttons sharing one spot. LoadInfo, do_play_ant and stop_preview keep
        /// exactly one of them visible while the form is shown.
        /// </summary>
        public GUIButton but_ant;
        public GUIButton but_ant_Pause;

        private GUILabel headerLabel;
        private GUILabel leftTitleLabel;
        private GUILabel leftArtistLabel;
        private GUILabel leftGenreLabel;
        private GUILabel leftSiteLabel;
        private GUIButton closeBtn;

        private GUIPanel leftBkPanel;

        private GUIPanel subFlag;

    }
}
