/*
 * Drives a Wi-Fi setup screen. It connects the network module, scans for networks and lists them
 * in a cursor list. It joins the chosen network with a saved or typed password, and it asks a web
 * service whether a newer software release exists, which it can download and check. Showing the
 * view wires the mouse handlers, registers the keyboard callback and runs a connection check;
 * hiding it unwires them. Connection state lives in the static network object, which setNetwork
 * must fill before the view is shown, and the connecting flag blocks cursor moves while a join
 * runs.
 */
using System;
using System.Text;
using GUI;
using System.Xml;
using System.Threading;
using System.IO;


namespace Rennoro
{
    class WiFiSetupForm : GUIView
    {
        /// <summary>
        /// Width of the view in pixels; every layout calculation in initializeComponents derives
        /// from it and from HEIGHT.
        /// </summary>
        public static int WIDTH = 679;  
        /// <summary>
        /// The view height is what remains of 480 rows below the header, and y0 starts at that same
        /// header height, so the view fills the area under the header.
        /// </summary>
        public static int HEIGHT = 480 - WebForm.HEADER_HEIGHT;

        /// <summary>
        /// Static, so every instance shares the last connection passed to setNetwork; it must be
        /// set before showComponents or any handler runs, since they use it without a null check.
        /// </summary>
        static NetworkConn   network;
        WebConn              web;
        /// <summary>
        /// Set true for the length of an enter call so encoderChanged ignores knob turns while a
        /// join is in progress.
        /// </summary>
        bool connecting = false;

        /// <summary>
        /// Network chosen in enter; doKeyboardDisposeOp reads it later when the typed password
        /// comes back, so it must outlive the enter call.
        /// </summary>
        NETWORK_INFO selectedNetwork;

        /// <summary>
        /// Each line of this file holds an SSID, the separator below, and the saved password as
        /// text; readNetworkPassword, saveNetworkPassword and deleteNetwork all work on it.
        /// </summary>
        string   networksFile     = @"\sdmemory\system\rennoro\networks.dat";
        char     dataSeparator    = '\u001F';

        /// <summary>
        /// Origin and depth used by every widget; y0 places the view below the header.
        /// </summary>
        int  x0 = 0, y0 = WebForm.HEADER_HEIGHT, z = 1;
        byte display = 0;
        uint textColor = 0;
        uint backColorTitle = 0x828282, 
             backColor      = 0xFFFFFF;
        uint backColor2     = 0xD2D2D2;
        uint activeColor    = 0xFFD101;
        string fontName     = "TitilliumMaps26L-750wt";

        GUIPanel bkPanel, netPanel, updateIcon, powerIcon;
        GUILabel titleLabel, networkTitle, networkLabel, ipLabel, 
                 powerLabel, networkLabelVal, ipLabelVal, updateLabel, hintLabel;
        GUIButton scanBtn, updateBtn;
 
        GUICursorList networkGUIList;
        NetworkListCell networkListCell;

        /// <summary>
        /// Spacing in pixels between blocks; drawHLine also uses margin_y when it computes the line
        /// width.
        /// </summary>
        int margin_y = 10, margin_x = 10;


        /// <summary>
        /// Builds all widgets hidden, then tells the list to fetch its rows through
        /// getNetworkListItem and to start empty until a scan supplies a count.
        /// </summary>
        public WiFiSetupForm(GUIController gCtrl) : base(gCtrl)
        {
            initializeComponents();

            networkGUIList.setItemDelegate(getNetworkListItem);
            networkGUIList.setItemsCount(0);
        }


        /// <summary>
        /// Stores the connection objects; network is static, so this also changes what any other
        /// instance sees.
        /// </summary>
        public void setNetwork(NetworkConn net, WebConn w)
        {
            network = net;
            web     = w;
        }

      
        /// <summary>
        /// Order matters here. Widgets become visible before focus and handlers are set, and the
        /// keyboard dispose callback is registered so a typed password returns to
        /// doKeyboardDisposeOp. checkConnectionState runs last so it draws into visible labels.
        /// Each call adds the handlers again, so it must be paired with hideComponents.
        /// </summary>
        protected override void showComponents()
        {
            setComponentsVisible(true);

            networkGUIList.setFocus();

            scanBtn.enableMouseDownEvent();
            scanBtn.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(scanBtn_OnMouseDown);
            
            networkGUIList.enableMouseDownEvent();
            networkGUIList.OnMouseDown +=new GUI.GUIBase.MouseDownEventHandler(networkGUIList_OnMouseDown);

            updateBtn.enableMouseDownEvent();
            updateBtn.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(updateBtn_OnMouseDown);

            Program.searchForm.setDisposeDelegate(doKeyboardDisposeOp);

            checkConnectionState();

            Program.helpForm.setWindow("wifi_setupform");
        }


        /// <summary>
        /// Removes the handlers added by showComponents; a new delegate to the same method on the
        /// same object compares equal, so -= drops the earlier subscription.
        /// </summary>
        protected override void hideComponents()
        {
            scanBtn.disableMouseDownEvent();
            scanBtn.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(scanBtn_OnMouseDown);

            networkGUIList.disableMouseDownEvent();
            networkGUIList.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(networkGUIList_OnMouseDown);
            
            updateBtn.disableMouseDownEvent();
            updateBtn.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(updateBtn_OnMouseDown);

            setComponentsVisible(false);
        }

        
        /// <summary>
        /// Only the status area follows v. The network list, its title, the hint and all update
        /// widgets are hidden here in both cases, and come back only through scanBtn_OnMouseDown or
        /// showSystemUpdateComponents.
        /// </summary>
        void setComponentsVisible(bool v)
        {
            bkPanel.setVisible(v);
            bkPanel.draw();
            netPanel.setVisible(v);
            netPanel.draw();

            titleLabel.setVisible(v);
            titleLabel.draw();
            networkLabel.setVisible(v);
            networkLabel.draw();
            networkLabelVal.setVisible(v);
            networkLabelVal.draw();
            ipLabel.setVisible(v);
            ipLabel.draw();
            ipLabelVal.setVisible(v);
            ipLabelVal.draw();
            powerLabel.setVisible(v);
            powerLabel.draw();
            powerIcon.setVisible(v);
            powerIcon.draw();

            scanBtn.setVisible(v);
            scanBtn.draw();
    
            networkTitle.setVisible(false);
            networkTitle.draw();
            networkGUIList.setVisible(false);
            networkGUIList.draw();
            hintLabel.setVisible(false);
            hintLabel.draw();

            updateIcon.setVisible(false);
            updateIcon.draw();
            updateLabel.setVisible(false);
            updateLabel.draw();
            updateBtn.setVisible(false);
            updateBtn.draw();
        }

        /// <summary>
        /// Picks one of three messages from checkSoftwareUpdate. A newer version shows its number
        /// and the install button. No newer version, but a version string read from the server,
        /// means up to date. An empty version string is reported as no internet connection. The
        /// icon is shown in all three cases.
        /// </summary>
        void showSystemUpdateComponents()
        {
            string server_ver, url, cs;
            int sz;

            if (checkSoftwareUpdate(out server_ver, out url, out cs, out sz))
            {
                updateLabel.setText(Program.translate("System update:") + " " + server_ver);
                updateLabel.setVisible(true);
                updateLabel.draw();
                updateBtn.setVisible(true);
                updateBtn.draw();
                updateIcon.setVisible(true);
                updateIcon.draw();
            }
            else 
            {
                // checkSoftwareUpdate sets server_ver to "" before any return, so this test
                // separates a request that got no version from a comparison that found nothing
                // newer.
                if (server_ver != null && server_ver.Length > 0)
                {
                    updateLabel.setText("System is up to date");
                    updateLabel.setVisible(true);
                    updateLabel.draw();
                    updateBtn.setVisible(false);
                    updateBtn.draw();
                    updateIcon.setVisible(true);
                    updateIcon.draw();
                }
                else
                {
                    updateLabel.setText("No internet connection");
                    updateLabel.setVisible(true);
                    updateLabel.draw();
                    updateBtn.setVisible(false);
                    updateBtn.draw();
                    updateIcon.setVisible(true);
                    updateIcon.draw();
                }
            }
        }

         /// <summary>
         /// Refuses to run while a download is active. Otherwise it connects the pen if needed and
         /// asks the server about updates only when a network is associated, then refreshes the
         /// labels whatever the outcome.
         /// </summary>
         void checkConnectionState()
         {
             if (network.Download)
             {
                 Program.messageBox.ShowModal("Error", "Operation not allowed during download", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                 return;
             }

             Program.activityIndicator.setTitle("CHECKING CONNECTION...");
             Program.activityIndicator.Show();

             openConnection();
             if (network.PenConnected)
             {
                if (network.GetAssociatedNetwork())
                    showSystemUpdateComponents();
             }
             drawStatusLabels();

             Program.activityIndicator.Hide();
         }


        /// <summary>
        /// Connects only when not already connected, so it can be called before every operation.
        /// </summary>
        void openConnection()
        {
            if (!network.PenConnected)
                network.PenConnect();
        }


        /// <summary>
        /// Maps the connection to three display states. Not connected gives placeholders, power
        /// frame 0, the web LED off and a cleared list. Linked gives SSID, IP, a signal frame from
        /// the power value and the LED on. Connected but not linked shows the SSID only if joined,
        /// no IP, frame 0 and a flashing LED.
        /// </summary>
        public void drawStatusLabels()
        {
            if (!network.PenConnected)
            {
                networkLabelVal.setText("<not connected>");
                networkLabelVal.draw();
                ipLabelVal.setText("<none>");
                ipLabelVal.draw();
                powerIcon.setFrameNumber(0);
                powerIcon.draw();
                Program.panel.LedWeb = Panel.LED_MODE.OFF;
                networkGUIList.clear();
            }
            else
            {
                if (network.NetIsLinked)
                {
                    networkLabelVal.setText(network.ActualNet.SSID);
                    networkLabelVal.draw();
                    ipLabelVal.setText(network.ActualNet.IP);
                    ipLabelVal.draw();
                    // The icon frame comes from NetworkConn.rateSignalByPower, so the icon's
                    // frames must cover every value it returns.
                    int framenum = NetworkConn.rateSignalByPower(network.ActualNet.power);
                    powerIcon.setFrameNumber(framenum);
                    powerIcon.draw();
                    Program.panel.LedWeb = Panel.LED_MODE.ON;
                }
                else
                {
                    if (network.NetIsJoined)
                        networkLabelVal.setText(network.ActualNet.SSID);
                    else networkLabelVal.setText("<none>");
                    networkLabelVal.draw();
                    ipLabelVal.setText("<none>");
                    ipLabelVal.draw();
                    powerIcon.setFrameNumber(0);
                    powerIcon.draw();
                    Program.panel.LedWeb = Panel.LED_MODE.FLASH;
                }
            }
        }


        /// <summary>
        /// Progress steps through 20, 40, 60, 80 and 90 as each stage finishes. If the connection
        /// cannot be opened, it stops after updating the labels and leaves the list hidden and
        /// empty.
        /// </summary>
        void scanBtn_OnMouseDown(object sender, int x, int y)
        {
            if (network.Download)
            {
                Program.messageBox.ShowModal("Error", "Operation not allowed during download", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                return;
            }

            Program.progressForm.Show("Please wait...\nSearching Wi-Fi networks.", "Network Scan");
           
            // Cleared before scanning so the list never shows rows from an older scan while the
            // count changes.
            networkGUIList.clear();
            Program.progressForm.Value = 20;
            
            openConnection ();
            Program.progressForm.Value = 40;

            if (!network.PenConnected)
            {
                Program.progressForm.Value = 50;
                drawStatusLabels();
                Program.progressForm.Hide();
                return;
            }
            Program.progressForm.Value = 60;
           
            network.Scan();
            Program.progressForm.Value = 80;

            if (network.Networks.Count == 0)
                hintLabel.setText("No network found");
            else hintLabel.setText("Select and press 'Enter'");

            networkTitle.setVisible(true);
            networkTitle.draw();
            hintLabel.setVisible(true);
            hintLabel.draw();
            networkGUIList.setVisible(true);
            // The list reads rows lazily through getNetworkListItem, so the count must match
            // network.Networks before the list draws; row 0 is then selected and scrolled into
            // view.
            networkGUIList.setItemsCount(network.Networks.Count);
            networkGUIList.scrollToItem(0);
            networkGUIList.selectItemByIndex(0);
            networkGUIList.setFocus();
            Program.progressForm.Value = 90;
            Program.progressForm.Hide();

            // Asks for the association again after the scan so the status labels show the network
            // currently joined.
            network.GetAssociatedNetwork();
            drawStatusLabels();
        }


        /// <summary>
        /// Row delegate for the cursor list; i indexes network.Networks directly, so it is only
        /// valid within the count set by the last scan.
        /// </summary>
        private object getNetworkListItem(int i)
        {
            return network.Networks[i];
        }


        // scrolls the network list according to the knob rotation
        public void encoderChanged(int n)
        {
            // n only sets the direction: any positive value moves one row forward, any negative
            // value one row back, and zero does nothing.
            if (!network.Download && !connecting)
            {
                if (n > 0)
                    networkGUIList.moveCursorFrw();
                else if (n < 0)
                    networkGUIList.moveCursorBkw();
            }
        }


        /// <summary>
        /// Returns false when the list lacks focus or nothing is selected, and true after a join
        /// attempt. For an encrypted network it first tries the saved password. If none is stored
        /// or the association fails, it opens the text entry form, whose result arrives later in
        /// doKeyboardDisposeOp. An open network is joined with an empty password.
        /// </summary>
        public bool enter()
        {
            if (networkGUIList.hasFocus())
            {
                // Blocks encoderChanged until the attempt finishes; every return path resets it.
                connecting = true;

                int selindex = networkGUIList.getSelectedItemIndex();
                if (selindex < 0)
                {
                     connecting = false;
                     return false;
                }

                selectedNetwork = (NETWORK_INFO) network.Networks[selindex];
                // An empty Encrypt string marks an open network.
                if (selectedNetwork.Encrypt != "")
                {
                    bool associated = false;
                    Program.activityIndicator.Show();
                    string pwd = readNetworkPassword(selectedNetwork.SSID);
                    // An empty result means nothing was saved, so a saved empty password is
                    // treated the same as no entry.
                    if (pwd != "")
                    {
                        network.SelectFromNetDetected(selectedNetwork.SSID, pwd);
                        bool ok = network.GetAssociatedNetwork();
                        if (ok)
                        {
                            associated = true;
                             showSystemUpdateComponents();
                        }
                    }
                    Program.activityIndicator.Hide();
                    if (!associated)
                    {
                        // The entry form starts empty. The status labels below are drawn before
                        // the password is typed, so they show the state after the saved-password
                        // attempt.
                        Program.searchForm.setSearchString("");
                        Program.searchForm.setTitleString("Password:");
                        Program.searchForm.Show();
                    }
                }
                else
                {
                    Program.activityIndicator.Show();
                    network.SelectFromNetDetected(selectedNetwork.SSID, "");
                    // The association result is not checked here; showSystemUpdateComponents then
                    // reports no connection if no version can be read.
                    network.GetAssociatedNetwork();
                    showSystemUpdateComponents();
                    Program.activityIndicator.Hide();
                }

                drawStatusLabels();

                connecting = false;
                return true;
            }

            connecting = false;
            return false;
        }

        /// <summary>
        /// Callback from the text entry form, registered in showComponents. When the typed password
        /// joins the network, it offers to save the password, closes the form and refreshes the
        /// labels. When the join fails, it leaves the form open so the user can type again. Cancel
        /// closes the form and returns focus to the list.
        /// </summary>
        void doKeyboardDisposeOp(bool ok)
        {
            if (ok)
            {
                string password = Program.searchForm.getSearchString();
                // selectedNetwork is null until enter has picked a network, so a confirmed entry
                // before that does nothing.
                if (selectedNetwork != null)
                {
                    Program.activityIndicator.Show();
                    network.SelectFromNetDetected(selectedNetwork.SSID, password);
                    bool ok2 = network.GetAssociatedNetwork();
                    if (ok2)
                        showSystemUpdateComponents();
                    Program.activityIndicator.Hide();

                    if (ok2)
                    {
                        Program.messageBox.ShowModal("Wi-Fi", "Would you like to save\npassword for this network?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
                        // Saving replaces any earlier line for this SSID.
                        if (Program.messageBox.result) saveNetworkPassword(selectedNetwork.SSID, password);
                        Program.searchForm.Hide();
                        networkGUIList.setFocus();
                        drawStatusLabels();
                    }
                    else
                        Program.messageBox.ShowModal("Wi-Fi", "Connection failed.\nPlease retry to type the password", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                }
            }
            else
            {
                Program.searchForm.Hide();
                networkGUIList.setFocus();
            }
        }


        /// <summary>
        /// Removes any existing line for the SSID, then appends a new one, so each SSID keeps at
        /// most one line. If the file does not exist yet, deleteNetwork catches the failure and
        /// returns false, and the append then creates the file.
        /// </summary>
        private void saveNetworkPassword(string name, string password)
        {
            deleteNetwork(name);
            StreamWriter sw = new StreamWriter(networksFile, true);
            // Example: SSID "home" and password "pw" give home, the separator and pw on one line;
            // readNetworkPassword splits on the separator and takes parts 0 and 1.
            string line = name + dataSeparator + password;
            sw.WriteLine(line);
            sw.Close();
        }


        /// <summary>
        /// Scans lines in order and returns the password from the first line whose name matches
        /// exactly, case included. A missing or unreadable file is caught and yields "", and so
        /// does no match.
        /// </summary>
        private string readNetworkPassword(string name)
        {
            string password = "";

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(networksFile);
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    string[] linedata = line.Split(new char[] { dataSeparator });
                    // Lines without a separator are skipped.
                    if (linedata.Length > 1)
                    {
                        string name_str = linedata[0];
                        string pwd_str = linedata[1];
                        if (name_str == name)
                        {
                            password = pwd_str;
                            break;
                        }
                    }
                }
                sr.Close();
            }
            catch
            {
                if (sr != null) sr.Close();
            }

            return password;
        }


        /// <summary>
        /// Reads the whole file, then rewrites it, keeping only lines that have a separator and a
        /// different name. Returns false when any step throws, for example when the file does not
        /// exist.
        /// </summary>
        private bool deleteNetwork(string name)
        {
            StreamReader sr = null;
            StreamWriter sw = null;
            try
            {
                sr = new StreamReader(networksFile);
                string all = sr.ReadToEnd();
                sr.Close();

                sw = new StreamWriter(networksFile);
                // Splitting on each character of the newline sequence yields empty pieces between
                // a carriage return and a line feed; those have no separator and the length test
                // below drops them.
                string[] lines = all.Split(sw.NewLine.ToCharArray());
                foreach (string line in lines)
                {
                    string[] linedata = line.Split(new char[] { dataSeparator });
                    if (linedata.Length > 1)
                    {
                        string name_str = linedata[0];
                        if (name_str != name)
                        {
                            sw.WriteLine(line);
                        }
                    }
                }
                sw.Close();
            }
            catch
            {
                if (sr != null) sr.Close();
                if (sw != null) sw.Close();
                return false;
            }

            return true;
        }


        /// <summary>
        /// A tap on an unfocused list only gives it focus; a tap on the focused list joins the
        /// selected network through enter.
        /// </summary>
        void networkGUIList_OnMouseDown(object sender, int x, int y)
        {
            if (networkGUIList.hasFocus())
            {
                int selindex = networkGUIList.getSelectedItemIndex();
                networkGUIList.selectItemByIndex(selindex);
                enter();
            }
            else
            {
                networkGUIList.setFocus();
                networkGUIList.draw();
            }
        }


        /// <summary>
        /// Static, so the same delegate can be added to and removed from Program.networkConn. It
        /// copies the event's Sel value into the progress form only while that form is visible.
        /// </summary>
        public static void networkConn_Progress(object sender, intEventArgs e)
        {
            if (Program.progressForm.isVisible())
                Program.progressForm.Value = e.Sel;
        }


        /// <summary>
        /// Fetches the version document and returns true only when the server version is newer than
        /// Program.Release. All out values are first set to empty or zero, so a false result with
        /// an empty server_ver means no version was read. Any exception, from a missing node to a
        /// bad number, is swallowed and gives false, but values already read stay set.
        /// </summary>
        private bool checkSoftwareUpdate(out string server_ver, out string url_download, out string checksum, out int size)
        {
            checksum = "";
            server_ver = "";
            url_download = "";
            size = 0;

            // With no association, no request is made and every out value stays empty.
            if (!web.isAssociated()) return false;

            try
            {
                if (web.GetXmlContentAndWait("/service/check_version.php", ""))
                {
                    XmlDocument xml = web.xmlOutput;
                    server_ver = xml.DocumentElement.SelectSingleNode("/songservice_message/rennoro4/sw_version").InnerText;
                    url_download = xml.DocumentElement.SelectSingleNode("/songservice_message/rennoro4/url_update").InnerText;
                    checksum = xml.DocumentElement.SelectSingleNode("/songservice_message/rennoro4/hash").InnerText;
                    size = Int32.Parse(xml.DocumentElement.SelectSingleNode("/songservice_message/rennoro4/size").InnerText);
                    // The time node passes through Program.verifySign; the result, minus its last
                    // character, is then parsed with Italian culture date rules.
                    string server_time = Program.verifySign(xml.DocumentElement.SelectSingleNode("/songservice_message/time").InnerText);

                    // check web time against device time
                    DateTime webTime = Convert.ToDateTime(server_time.Substring(0, server_time.Length - 1),
                                                          new System.Globalization.CultureInfo("it-IT", true));

                    // The check uses the absolute difference, so the set-date action is offered
                    // whether the device clock runs ahead or behind. Example: 45 minutes either
                    // way exceeds the 30-minute limit; 20 minutes does not.
                    TimeSpan webMinusUtc = DateTime.UtcNow - webTime;
                    double minutes = webMinusUtc.TotalMinutes; // get difference with local device time
                    
                    if (Math.Abs(minutes) > 30) // if local device time differs more than 30 minutes ask for sync
                    {
                        // Stores the server time on the panel and enables its set-date action; the
                        // clock itself is not changed here.
                        Program.panel.web_date = server_time;
                        Program.panel.enableSetDate();
                    }

                    string currentRelease = Program.Release;
                    // Versions are split on dots and spaces and compared part by part as integers.
                    // Example: server "1.2.3" against release "1.2" finds parts 1 and 2 equal,
                    // then a third part the release lacks, so it returns true. Server "1.2"
                    // against "1.2.3", or an equal version, runs out of parts and falls through to
                    // false. A non-numeric part throws and also gives false.
                    string[] sp = server_ver.Split(new char[] { '.', ' ' });
                    string[] y = currentRelease.Split(new char[] { '.', ' ' });

                    for (int i = 0; i < sp.Length; i++)
                    {
                        int a = Convert.ToInt32(sp[i]);
                        if (i < y.Length)
                        {
                            int b = Convert.ToInt32(y[i]);
                            if (a > b)
                                return true;
                            if (a < b)
                                return false;
                        }
                        else return true; // sp has n sub-versions while y has m<n sub-versions
                    }
                }
            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// Disables the button while working and restores it on every path. It checks the server
        /// again, downloads the file to the SD card with progress, compares its MD5 digest with the
        /// server hash and asks for a restart to install. Each failure shows the same retry
        /// message.
        /// </summary>
        void updateBtn_OnMouseDown(object sender, int x, int y)
        {
            updateBtn.setState(GUIButton.States.DISABLED);
            updateBtn.draw();

            string server_ver, url_download, checksum;
            int size;
            if (checkSoftwareUpdate(out server_ver, out url_download, out checksum, out size))
            {
                // The download address is split at its first slash into host and path. Example:
                // "srv/upd/f.zip" gives host "srv" and path "/upd/f.zip".
                int pos = url_download.IndexOf('/', 0);
                string host = url_download.Substring(0, pos);
                string url_base = url_download.Substring(pos);

                Program.progressForm.Show("Downloading files\nPlease wait!", "Updating Rennoro 4");
                Program.progressForm.Min = 0;
                // The progress range runs from zero to the size the server reported, and
                // networkConn_Progress copies each progress event into it.
                Program.progressForm.Max = size;
                Program.networkConn.Progress += new ProgressHandler(networkConn_Progress);

                if (web.DownloadAndWait("\\SDMemory\\RennoroUpdate.zip", url_base, host))
                {
                    // verify checksum
                    bool good = false;
                    using (var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
                    {
                        using (var stream = System.IO.File.OpenRead(@"\SDMemory\RennoroUpdate.zip"))
                        {
                            // Each byte becomes two lowercase hex digits, so the 16-byte digest
                            // yields 32 characters; they must equal the server hash exactly, case
                            // included.
                            var hash_byte = md5.ComputeHash(stream);
                            System.Text.StringBuilder hash = new System.Text.StringBuilder();
                            for (int i = 0; i < hash_byte.Length; i++)
                                hash.Append(hash_byte[i].ToString("x2"));
                            string received_cs = hash.ToString();
                            if (!checksum.Equals(received_cs))
                            {
                                // On a mismatch the stream is closed, one second passes and the
                                // file is deleted, so the mismatched archive does not stay on the
                                // card.
                                stream.Close();
                                Thread.Sleep(1000);
                                File.Delete(@"\SDMemory\RennoroUpdate.zip");
                                good = false;
                            }
                            else
                            {
                                stream.Close();
                                good = true;
                            }
                        }
                    }

                    Program.progressForm.Hide();
                    // Removed on each path so later downloads do not feed this progress form.
                    Program.networkConn.Progress -= new ProgressHandler(networkConn_Progress);

                    if (!good)
                    {
                        Program.messageBox.ShowModal("Error", "Unable to download software, please retry");
                        updateBtn.setState(GUIButton.States.DEFAULT);
                        updateBtn.draw();
                    }
                    else
                    {
                        updateBtn.setState(GUIButton.States.DEFAULT);
                        updateBtn.draw();
                        Program.messageBox.ShowModal("Download completed", "Please restart Rennoro to install software update");
                    }
                }
                else
                {
                    Program.progressForm.Hide();
                    Program.networkConn.Progress -= new ProgressHandler(networkConn_Progress);
                    Program.messageBox.ShowModal("Error", "Unable to download software, please retry");
                    updateBtn.setState(GUIButton.States.DEFAULT);
                    updateBtn.draw();
                }
            }
            else
            {
                Program.messageBox.ShowModal("Error", "Unable to download software, please retry");
                updateBtn.setState(GUIButton.States.DEFAULT);
                updateBtn.draw();
            }
        }


        /// <summary>
        /// Moves the cursor one row per unit of value, backwards when negative. Example: -3 moves
        /// three rows back and 0 moves none. Unlike encoderChanged, it does not check the download
        /// or connecting state.
        /// </summary>
        public void changeValue(int value)
        {
            if (value < 0)
                for (int i = 0; i < -value; i++) networkGUIList.moveCursorBkw();
            else
                for (int i = 0; i < value; i++) networkGUIList.moveCursorFrw();
        }


        /// <summary>
        /// Creates every widget hidden and places them top to bottom. y mostly carries on from the
        /// block above, while the status rows use fixed offsets from y0; setComponentsVisible later
        /// drives what shows.
        /// </summary>
        protected override void initializeComponents()
        {
#region bkg panel
            bkPanel = new GUIPanel(this.gui);
            bkPanel.init(backColor, x0, y0, z, WIDTH, HEIGHT, display);
            bkPanel.setVisible(false);
            bkPanel.draw();
#endregion

#region title panel
            // Title band: 5 pixels below the top and 38 high, with margin_x on both sides, so 679
            // - 20 = 659 wide.
            int x = x0 + margin_x, y = y0 + 5, w = WIDTH - (2 * margin_x), h = 38;
            titleLabel = new GUILabel(this.gui);
            titleLabel.setBackColor(backColorTitle);
            titleLabel.init("WI-FI SETUP", x, y, z, w, h, display);
            titleLabel.setTextColor(backColor);
            titleLabel.setHorizAlign(0);  // left
            titleLabel.setTextFont(new GUI.GL_Font(fontName, 24));
            titleLabel.setTextOffset(5, -2);
            titleLabel.setVisible(false);
            titleLabel.draw();
#endregion

#region Connection btn
            x = x0 + margin_x;
            // The connection panel starts at y0 + 5 + 38 + 10 = y0 + 53 and is 85 high; the three
            // status rows sit on it at y0 + 57, y0 + 85 and y0 + 113, 28 pixels apart.
            y = y + h + margin_y;
            w = 661;
            h = 85;
            netPanel = new GUIPanel(this.gui);
            netPanel.init("network_bkg.png", x, y, z, w, h, 0, false, display);
            netPanel.setVisible(false);
            netPanel.draw();

            // network label
            x = x0 + 113;
            // Captions sit at x0 + 113 and their values at x0 + 263, which leaves 140 pixels of
            // caption and a 10-pixel gap.
            w = 140;
            h = 22;
            y = y0 + 57;
            networkLabel = new GUILabel(this.gui);
            networkLabel.setBackColor(backColor);
            networkLabel.init("NETWORK", x, y, z, w, h, display);   // Network
            networkLabel.setTextColor(textColor);
            networkLabel.setHorizAlign(0);  // left
            networkLabel.setTextFont(new GUI.GL_Font(fontName, h));
            networkLabel.setVisible(false);
            networkLabel.draw();

            // network label val
            x = x0 + 263;
            y = y0 + 57;
            w = 400;
            h = 22;
            networkLabelVal = new GUILabel(this.gui);
            networkLabelVal.setBackColor(backColor2);
            networkLabelVal.init("<none>", x, y, z, w, h, display);
            networkLabelVal.setTextColor(textColor);
            networkLabelVal.setHorizAlign(0);  // left
            networkLabelVal.setTextFont(new GUI.GL_Font(fontName, h - 2));
            networkLabelVal.setVisible(false);
            Program.help.add(networkLabelVal, "network_id");
            networkLabelVal.draw();

            // ip label
            x = x0 + 113;
            y = y0 + 85;
            w = 140;
            h = 22;
            ipLabel = new GUILabel(this.gui);
            ipLabel.setBackColor(backColor);
            ipLabel.init("LOCAL IP", x, y, z, w, h, display);   
            ipLabel.setTextColor(textColor);
            ipLabel.setHorizAlign(0);  // left
            ipLabel.setTextFont(new GUI.GL_Font(fontName, h));
            ipLabel.setVisible(false);
            ipLabel.draw();

            // ip label val
            x = x0 + 263;
            y = y0 + 85;
            w = 400;
            h = 22;
            ipLabelVal = new GUILabel(this.gui);
            ipLabelVal.setBackColor(backColor2);
            ipLabelVal.init("<none>", x, y, z, w, h, display);
            ipLabelVal.setTextColor(textColor);
            ipLabelVal.setHorizAlign(0);  // left
            ipLabelVal.setTextFont(new GUI.GL_Font(fontName, h - 2));
            ipLabelVal.setVisible(false);
            Program.help.add(ipLabelVal, "network_ip");
            ipLabelVal.draw();

            // power label
            x = x0 + 113;
            y = y0 + 113;
            w = 140;
            h = 22;
            powerLabel = new GUILabel(this.gui);
            powerLabel.setBackColor(backColor);
            powerLabel.init("POWER", x, y, z, w, h, display);
            powerLabel.setTextColor(textColor);
            powerLabel.setHorizAlign(0);  // left
            powerLabel.setTextFont(new GUI.GL_Font(fontName, h));
            powerLabel.setVisible(false);
            powerLabel.draw();

            // power label val
            x = x0 + 263;
            y = y0 + 113;
            w = 400;
            h = 22;

            GUIPanel graph = Program.getWifiPowerIcon();
            powerIcon = new GUIPanel(gui);
            powerIcon.setBackgroundColor(backColor2);
            powerIcon.init(graph, x, y, z, display);
            powerIcon.setFrameNumber(0);
            powerIcon.setVisible(false);
            Program.help.add(powerIcon, "network_power");
            powerIcon.draw();

            // scan button
            y = y + h + 2 * margin_y; 
            // The scan button goes two margins below the power row: y0 + 113 + 22 + 20 = y0 + 155.
            w = 140;
            x = x0 + 113;
            h = 25;
            scanBtn = new GUIButton(this.gui);
            scanBtn.setBackColor(activeColor);
            scanBtn.init("SEARCH WI-FI", x, y, z, w, h, display);
            scanBtn.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 23));
            scanBtn.setHorizAlign(6); // center
            scanBtn.setTextColorForState(textColor, GUIButton.States.DEFAULT);
            scanBtn.setTextColorForState(textColor, GUIButton.States.SELECTED);
            scanBtn.setTextColorForState(textColor, GUIButton.States.DISABLED);
            scanBtn.setBackColorForState(0xFFD101, GUIButton.States.DEFAULT);
            scanBtn.setBackColorForState(0xFF8000, GUIButton.States.SELECTED);
            scanBtn.setBackColorForState(0xA9A9A9, GUIButton.States.DISABLED);
            scanBtn.setState(GUIButton.States.DEFAULT);
            scanBtn.setVisible(false);
            Program.help.add(scanBtn, "scanBtn");
            scanBtn.draw();

            // netowrks title panel
            x = x0 + margin_x;
            // The networks title band starts at y0 + 155 + 25 + 10 = y0 + 190.
            y = y + h + margin_y;
            w = WIDTH - (2 * margin_x);
            h = 30;
            networkTitle = new GUILabel(this.gui);
            networkTitle.setBackColor(backColorTitle);
            networkTitle.init("NETWORKS", x, y, z, w, h, display);
            networkTitle.setTextColor(backColor);
            networkTitle.setHorizAlign(0);  // left
            networkTitle.setTextFont(new GUI.GL_Font(fontName, 24));
            networkTitle.setTextOffset(5, -2);
            networkTitle.setVisible(false);
            networkTitle.draw();

            w = 400;
            h = 30;
            // The hint sits at the right of the title band: x0 + 679 - 10 - 400 - 10 = x0 + 259,
            // so its right edge stops 20 pixels from the view edge.
            x = x0 + WIDTH - margin_x - w - margin_x;
            hintLabel = new GUILabel(this.gui);
            hintLabel.setBackColor(backColorTitle);
            hintLabel.init("Select and press 'Enter'", x, y, z, w, h, display);
            hintLabel.setTextColor(backColor);
            hintLabel.setHorizAlign(2);  // right
            hintLabel.setTextFont(new GUI.GL_Font(fontName, 20));
            hintLabel.setVisible(false);
            hintLabel.draw();
#endregion

#region networks list
            // The list starts just under the title band at y0 + 220; at 120 pixels high with
            // 30-pixel cells, it shows four networks at once.
            x = margin_x;
            y = y + h;
            h = 120;
            w = WIDTH - (2 * margin_x);
            networkListCell = new NetworkListCell(this.gui);
            this.networkGUIList = new GUICursorList(this.gui, networkListCell, GUIScrollList.ScrollType.Vertical);
            this.networkGUIList.setBorderSize(0, 0, 0, 0);
            this.networkGUIList.setCellLength(30);
            this.networkGUIList.init(backColor, x, y, z, w, h, display);
            this.networkGUIList.setVisible(false);
            this.networkGUIList.draw();
            Program.help.add(this.networkGUIList, "networkGUIList");
#endregion

#region Update component
            x = x0 + margin_x;
            w = 46;
            h = 44;
            // The update row is 44 high and ends 20 pixels above the view bottom.
            y = y0 + HEIGHT - h - 2 * margin_y;
            updateIcon = new GUIPanel(gui);
            updateIcon.setBackgroundColor(backColor);
            updateIcon.init("system_update.png", x, y, z, w, h, 0, false, display);
            updateIcon.setFrameNumber(0);
            updateIcon.setVisible(false);
            updateIcon.draw();

            x = x0 + margin_x + w + margin_x;
            // The label fills what is left after three margins, the 46-pixel icon and a 150-pixel
            // slot for the button: 679 - 30 - 46 - 150 = 453.
            w = WIDTH - (3 * margin_x) - 46 - 150;
            updateLabel = new GUILabel(this.gui);
            updateLabel.setBackColor(backColor);
            updateLabel.init("System update: 1.0", x, y, z, w, h, display);
            updateLabel.setTextColor(textColor);
            updateLabel.setHorizAlign(0);  
            updateLabel.setTextFont(new GUI.GL_Font(fontName, 26));
            updateLabel.setTextOffset(0, -2);
            updateLabel.setVisible(false);
            Program.help.add(updateLabel, "system_update");
            updateLabel.draw();

            // Two lines on the background panel frame the update row, at HEIGHT - 44 - 30 = HEIGHT
            // - 74 and at HEIGHT - 10.
            drawHLine(bkPanel.getID(), HEIGHT - h - 3*margin_y);
            drawHLine(bkPanel.getID(), HEIGHT - margin_y);

            w = 140;
            // The button is placed at 679 - 140 - 10 = 529, 10 pixels below the icon top.
            x = WIDTH - w - margin_x;
            y = y + 10;
            h = 25;
            updateBtn = new GUIButton(this.gui);
            updateBtn.setBackColor(activeColor);
            updateBtn.init("INSTALL NOW", x, y, z, w, h, display);
            updateBtn.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 23));
            updateBtn.setTextColorForState(textColor, GUIButton.States.DEFAULT);
            updateBtn.setTextColorForState(textColor, GUIButton.States.SELECTED);
            updateBtn.setTextColorForState(textColor, GUIButton.States.DISABLED);
            updateBtn.setBackColorForState(activeColor, GUIButton.States.DEFAULT);
            updateBtn.setBackColorForState(0xFF8000, GUIButton.States.SELECTED);
            updateBtn.setBackColorForState(0xA9A9A9, GUIButton.States.DISABLED);
            updateBtn.setHorizAlign(6); // center
            updateBtn.setState(GUIButton.States.DEFAULT);
            updateBtn.setVisible(false);
            Program.help.add(updateBtn, "btn_update");
            updateBtn.draw();
#endregion

        }

        /// <summary>
        /// Fills a rectangle description in backColor2, starting at margin_x and at the given y,
        /// and hands it to gui.graphic.drawLine for the widget with the given id.
        /// </summary>
        private void drawHLine(uint id, int y)
        {
            RectParam rect;
            rect.color = this.backColor2;
            rect.x = this.margin_x;
            rect.y = y;
            rect.w = WIDTH - this.margin_y;
            rect.h = y;
            this.gui.graphic.drawLine(id, rect, 1);
        }
    }
}
