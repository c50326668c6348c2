/*
 * Builds and drives the account screen. On it the user logs in or out against a web service, sees
 * their name, credit and subscription status, and the wifi state, and picks the download mode
 * stored in Setup.download. The constructor creates every control hidden. setNetwork, setDatabase
 * and setSearch must be called before the form is first shown, because showComponents and the
 * handlers use network, web, database and searchForm directly. showComponents draws the current
 * state and attaches the tap handlers, and hideComponents hides everything and detaches them
 * again. Email and password entry go through the shared SearchForm, which calls doEditOp back; the
 * editEmail and editPsw flags tell it which field is being edited.
 */
using System;

namespace Rennoro
{   
    /// <summary>
    /// Screen for the account, built from panels, labels and buttons from the GUI layer and placed
    /// below the web header.
    /// </summary>
    class AccountForm : GUI.GUIView
    {
        public static int WIDTH = 679;
        /// <summary>
        /// Because y0 starts at WebForm.HEADER_HEIGHT, y0 + HEIGHT is always 480, so the bottom
        /// rows land at the same screen position whatever the header height is.
        /// </summary>
        public static int HEIGHT = 480 - WebForm.HEADER_HEIGHT; 
        public static int PADDING = 10;
        
        /// <summary>
        /// Static, so every AccountForm shares the connection last passed to setNetwork; it is null
        /// until then, and showComponents reads network.Download straight away.
        /// </summary>
        static NetworkConn network;
        WebConn web;
        Database database;
        
        /// <summary>
        /// Tell doEditOp which label the SearchForm result belongs to; doEditOp tests editEmail
        /// first, so when both are set the email wins.
        /// </summary>
        bool editEmail;
        bool editPsw;
        /// <summary>
        /// The plain text password typed by the user; the label only ever shows asterisks, so the
        /// login request reads this field, not the label.
        /// </summary>
        string password;
        SearchForm searchForm;
        /// <summary>
        /// Credit text shown in creditLabelVal; "--" means no value has been loaded.
        /// </summary>
        string songnet = "--";
        /// <summary>
        /// Subscription end date as the server sends it, expected as year-month-day separated by
        /// '-'; showCreditInfo treats the exact string "--" as no subscription.
        /// </summary>
        string abbonamento = "--";
        /// <summary>
        /// Label text for an empty field; the login check and the email editor compare label text
        /// to it by value, and showComponents re-reads the translation each time the form is shown.
        /// </summary>
        string placeholder = Program.translate("<touch here to fill in>");
    
        /// <summary>
        /// Shared layout cursors that initializeComponents moves as it places each control, so
        /// every block depends on the values the block before it left; x0 stays 0 and z puts all
        /// controls on layer 1.
        /// </summary>
        int x0; int y0 = WebForm.HEADER_HEIGHT; int x; int y; int w; int h; int z = 1; 
        byte display;
        uint backColor = 0xFFFFFF;
        uint backColor2 = 0xD2D2D2;
        uint activeColor = 0xFFD101;
        uint textColor;
        string fontName = "TitilliumMaps26L-750wt";
            
        GUI.GUIPanel backPanel;
        GUI.GUIPanel loginPanel;
        GUI.GUIPanel creditPanel;
        GUI.GUIPanel wifiIcon;
        GUI.GUIPanel creditIcon;
        GUI.GUIPanel subPanel;
        GUI.GUIPanel subIcon;
        GUI.GUILabel serverLabel;
        GUI.GUILabel emailLabel;
        GUI.GUILabel pswLabel;
        GUI.GUILabel emailLabelVal;
        GUI.GUILabel pswLabelVal;
        GUI.GUILabel serverLabelVal;
        GUI.GUILabel wifiLabel;
        GUI.GUILabel subLabel;
        GUI.GUILabel loginTitle;
        GUI.GUILabel hintLabel;
        GUI.GUILabel creditLabel;
        GUI.GUILabel creditLabelVal;
        GUI.GUILabel subLabelVal;
        GUI.GUIButton loginBtn;
        GUI.GUIButton checkSongnet;
        GUI.GUIButton checkSubscription;
        
        /// <summary>
        /// Creates all controls hidden; nothing is shown and no handler is attached until
        /// showComponents runs.
        /// </summary>
        public AccountForm(GUI.GUIController gCtrl): base(gCtrl)
        {
            initializeComponents();
        }
        
        /// <summary>
        /// Sets the static connection shared by all instances and this form's web client; both must
        /// be set before the form is shown or a button is tapped.
        /// </summary>
        public void setNetwork(NetworkConn net, WebConn w)
        {
            network = net;
            web = w;
        }
        
        /// <summary>
        /// Draws the screen in one of two ways depending on whether a download is running, and
        /// attaches the tap handlers only when the full screen is shown.
        /// </summary>
        protected override void showComponents()
        {
            backPanel.setVisible(true);
            backPanel.draw();
            loginTitle.setVisible(true);
            loginTitle.draw();
            placeholder = Program.translate("<touch here to fill in>");
            // During a download only the background and title stay visible after the error box,
            // and no handler is attached, so nothing on the form can be tapped until it is shown
            // again.
            if(network.Download) {
                Program.messageBox.ShowModal("Error", "Operation not allowed during download", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                loginPanel.setVisible(false);
                loginPanel.draw();
                emailLabel.setVisible(false);
                emailLabel.draw();
                emailLabelVal.setVisible(false);
                emailLabelVal.draw();
                pswLabel.setVisible(false);
                pswLabel.draw();
                pswLabelVal.setVisible(false);
                pswLabelVal.draw();
                loginBtn.setVisible(false);
                loginBtn.draw();
                serverLabel.setVisible(false);
                serverLabel.draw();
                serverLabelVal.setVisible(false);
                serverLabelVal.draw();
                hideCreditInfo();
            }
            else {
                // showUserInfo(true) asks for a server refresh when a user is logged in and the
                // link is associated, so the activity indicator covers that network wait.
                Program.activityIndicator.Show();
                showWifiInfo();
                showUserInfo(true);
                Program.activityIndicator.Hide();
                
                // hideComponents removes each of these handlers, so every hide followed by a show
                // leaves exactly one subscription per control. Both check buttons share
                // check_onMouseDown.
                loginBtn.enableMouseDownEvent();
                loginBtn.OnMouseDown += loginBtn_OnMouseDown;    
                pswLabelVal.enableMouseDownEvent();
                pswLabelVal.OnMouseDown += pswLab_OnMouseDown;
                emailLabelVal.enableMouseDownEvent();
                emailLabelVal.OnMouseDown += emailLab_OnMouseDown;
                
                checkSubscription.enableMouseDownEvent();
                checkSubscription.OnMouseDown += check_onMouseDown;
                checkSongnet.enableMouseDownEvent();
                checkSongnet.OnMouseDown += check_onMouseDown;
                Program.helpForm.setWindow("account_form");
            }
        }
        
        
        /// <summary>
        /// Hides every control, including the wifi, credit and subscription rows, and then detaches
        /// the handlers that showComponents attached.
        /// </summary>
        protected override void hideComponents()
        {
            backPanel.setVisible(false);
            backPanel.draw();
            loginPanel.setVisible(false);
            loginPanel.draw();
            serverLabel.setVisible(false);
            serverLabel.draw();
            serverLabelVal.setVisible(false);
            serverLabelVal.draw();
            emailLabel.setVisible(false);
            emailLabel.draw();
            pswLabel.setVisible(false);
            pswLabel.draw();
            emailLabelVal.setVisible(false);
            emailLabelVal.draw();
            pswLabelVal.setVisible(false);
            pswLabelVal.draw();
            loginBtn.setVisible(false);
            loginBtn.draw();
            hideWifiInfo();
            loginTitle.setVisible(false);
            loginTitle.draw();
            hintLabel.setVisible(false);
            hintLabel.draw();
            hideCreditInfo();
            
            // Removing a delegate that was never added is a no-op for C# delegates, so this also
            // works after the download branch of showComponents, which attaches nothing.
            loginBtn.disableMouseDownEvent();
            loginBtn.OnMouseDown -= loginBtn_OnMouseDown;
            pswLabelVal.disableMouseDownEvent();
            pswLabelVal.OnMouseDown -= pswLab_OnMouseDown;
            emailLabelVal.disableMouseDownEvent();
            emailLabelVal.OnMouseDown -= emailLab_OnMouseDown;

            checkSongnet.disableMouseDownEvent();
            checkSongnet.OnMouseDown -= check_onMouseDown;
            checkSubscription.disableMouseDownEvent();
            checkSubscription.OnMouseDown -= check_onMouseDown;
        }
        
        public void setDatabase(Database db)
        {
            database = db;
        }
        
        public void setSearch(SearchForm sch)
        {
            searchForm = sch;
        }
        
        /// <summary>
        /// One button for both actions: the label and the branch come from database.isUserLogged().
        /// Login sends the email, the password and the device id, and stores the user the server
        /// returns. Logout tells the server and then clears the local user.
        /// </summary>
        void loginBtn_OnMouseDown(object sender, int x, int y)
        {
            if(!database.isUserLogged()) { //Se è stato premuto il tasto login
                // Checked before the fields, so a disconnected device reports that first, even
                // with empty fields.
                if(!web.isConnected()) {
                    Program.messageBox.ShowModal("Error", "Rennoro4 not connected.\nCheck your internet connection and try again.", MessageBoxForm.Mode.OK);
                    return;
                }
                // A label still showing the placeholder has never been filled in through doEditOp,
                // because an edited password label shows asterisks instead.
                if(emailLabelVal.getText() == placeholder || pswLabelVal.getText() == placeholder) {
                    Program.messageBox.ShowModal("Error", Program.translate("Enter your username and password to login"), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    return;
                }
                // isConnected passed, but the request is sent only when the link is also
                // associated; otherwise the password label goes back to the placeholder.
                if(web.isAssociated()) {
                    Program.activityIndicator.Show();
                    // The device id is the seven rennoroCode entries appended in order. The leading
                    // string literal makes every + a string concatenation.
                    if(web.GetXmlContentAndWait("/service/login.php", "email=" + Uri.EscapeDataString(emailLabelVal.getText()) + "&psw=" + Uri.EscapeDataString(password) + "&id_device=" + Program.panel.rennoroCode[0] + Program.panel.rennoroCode[1] + Program.panel.rennoroCode[2] + Program.panel.rennoroCode[3] + Program.panel.rennoroCode[4] + Program.panel.rennoroCode[5] + Program.panel.rennoroCode[6])) {
                        System.Xml.XmlDocument xmlOutput = web.xmlOutput;
                        // The reply is XML and its status text sits at /songservice_message/msg;
                        // only the exact text "LOGIN OK" counts as success.
                        System.Xml.XmlNode root = xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/msg");
                        if(root.InnerText.Equals("LOGIN OK")) {
                            // The user fields are read from fixed paths under
                            // /songservice_message/user, and user_id must parse as an Int32 or
                            // Int32.Parse throws. The empty strings between the rennoroCode
                            // entries make the device id a string concatenation.
                            database.loginUser(Int32.Parse(xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/user_id").InnerText),
                                               xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/name").InnerText,
                                               xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/surname").InnerText,
                                               xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/email").InnerText,
                                               Program.panel.rennoroCode[0] + "" + Program.panel.rennoroCode[1] + "" + Program.panel.rennoroCode[2] + "" + Program.panel.rennoroCode[3] + "" + Program.panel.rennoroCode[4] + "" + Program.panel.rennoroCode[5] + "" + Program.panel.rennoroCode[6] + "",
                                               xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/subscription/id_subscription").InnerText,
                                               xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/subscription/date_end").InnerText);
                            // Only euro balances set songnet here. For any other currency, songnet
                            // stays at "--".
                            songnet = "--";
                            if(xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/currency").InnerText.Equals("euro")) {
                                string creditString = xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/songnet").InnerText.PadLeft(3, '0');
                                // Drops the last two characters of the server value, so "1250"
                                // becomes "€12". Short values are zero-padded first, so "5" becomes "€0".
                                songnet = "€" + creditString.Substring(0, creditString.Length - 2);
                            }
                            // Any value but "0" counts as active and stores the end date; on "0"
                            // abbonamento keeps whatever it held before.
                            if(!xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/subscription/active").InnerText.Equals("0")) {
                                abbonamento = xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/subscription/date_end").InnerText;
                            }
                            // The labels are reset first, but showUserInfo then sees a logged in
                            // user and writes the email and full name over them. Passing false
                            // skips a second request, since this reply already carried the data.
                            emailLabelVal.setText(placeholder);
                            pswLabelVal.setText(placeholder);
                            showUserInfo(false);
                            Program.headerwebform.reloadinfo();
                        }
                        else {
                            // The indicator is hidden before the modal box so it does not stay on
                            // screen while the user reads the error.
                            Program.activityIndicator.Hide();
                            Program.messageBox.ShowModal("Error", Program.translate("Invalid username or password"), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                            // After a rejected login the password label is emptied rather than set
                            // back to the placeholder.
                            pswLabelVal.setText("");
                            pswLabelVal.draw();
                        }
                    } else {
                        // GetXmlContentAndWait returned false, meaning the transfer failed, so
                        // nothing is parsed.
                        Program.activityIndicator.Hide();
                        Program.messageBox.ShowModal("Error", Program.translate("An Error occurred during data transfer"), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                        pswLabelVal.setText(placeholder);
                        pswLabelVal.draw();
                    }
                    Program.activityIndicator.Hide();
                } else {
                    Program.messageBox.ShowModal("Error", Program.translate("Connection is not active"), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    pswLabelVal.setText(placeholder);
                    pswLabelVal.draw();
                }
            } else { //Se è stato premuto il tasto logout
                // Logout, like showing the form, is refused while a download is running.
                if(network.Download) {
                    Program.messageBox.ShowModal("Error", "Operation not allowed during download", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    return;
                }
                Program.activityIndicator.Show();
                if(web.isAssociated()) {
                    // The logout request sends the stored user id and the same seven-part device
                    // id as the login request.
                    if(web.GetXmlContentAndWait("/service/logout.php", "id_user="+Program.user.id+"&id_device=" +Program.panel.rennoroCode[0] + Program.panel.rennoroCode[1] + Program.panel.rennoroCode[2] + Program.panel.rennoroCode[3] + Program.panel.rennoroCode[4] + Program.panel.rennoroCode[5] + Program.panel.rennoroCode[6])) {
                        System.Xml.XmlDocument xmlOutput = web.xmlOutput;
                        System.Xml.XmlNode root = xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/msg");
                        if(root.InnerText.Equals("LOGOUT OK")) {
                            database.logoutUser();
                            showUserInfo(false);
                            Program.headerwebform.reloadinfo();
                        }
                        else {
                            // The local user is logged out whatever the reply, even when it is not
                            // "LOGOUT OK" or the transfer fails; only the success path redraws the
                            // user info and reloads the header here.
                            database.logoutUser();
                        }
                    } else {
                        database.logoutUser();
                    }
                    Program.activityIndicator.Hide();
                } else {
                    
                    // Without an associated link the local user stays logged in and the form is
                    // not rebuilt.
                    Program.activityIndicator.Hide();
                    Program.messageBox.ShowModal("Error", Program.translate("You must be connected to logout"), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    return;
                }
                // Hiding and showing again rebuilds the whole screen for the logged out state and
                // attaches the handlers fresh.
                hideComponents();
                showComponents();
            }
        }
        
        /// <summary>
        /// Fetches the current user's data from the server and refreshes the database record,
        /// songnet and abbonamento. Only showUserInfo calls it, and only for a logged in user on an
        /// associated link. On an error it shows a message and leaves songnet and abbonamento as
        /// they were.
        /// </summary>
        void refreshUser()
        {
            Program.activityIndicator.setTitle("LOADING INFORMATION...");
            Program.activityIndicator.Show();
            if(web.GetXmlContentAndWait("/service/user_info.php", "id_user=" + Program.user.id + "&id_device=" + Program.panel.rennoroCode[0] + Program.panel.rennoroCode[1] + Program.panel.rennoroCode[2] + Program.panel.rennoroCode[3] + Program.panel.rennoroCode[4] + Program.panel.rennoroCode[5] + Program.panel.rennoroCode[6])) {
            	System.Xml.XmlDocument xmlOutput = web.xmlOutput;
            	System.Xml.XmlNode root = xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/msg");
            	// Unlike the login path, a missing msg node is checked here and ends up in the
            	// error branch instead of throwing.
            	if(root != null && root.InnerText.Equals("USER OK")) {
            		database.refreshUser(Int32.Parse(xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/user_id").InnerText),
            		                   xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/name").InnerText,
            		                   xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/surname").InnerText,
            		                   xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/email").InnerText,
            		                   Program.panel.rennoroCode[0] + "" + Program.panel.rennoroCode[1] + "" + Program.panel.rennoroCode[2] + "" + Program.panel.rennoroCode[3] + "" + Program.panel.rennoroCode[4] + "" + Program.panel.rennoroCode[5] + "" + Program.panel.rennoroCode[6] + "",
            		                   xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/subscription/id_subscription").InnerText,
            		                   xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/subscription/date_end").InnerText);
            		double tmp;
            		if(!xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/songnet").InnerText.Equals("")) {
            			string temp = xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/songnet").InnerText;
            			tmp = System.Convert.ToDouble(temp);
            		} else {
            			tmp = 0;
            		}        
            		// "euro" gives a euro sign, and every other currency gives a dollar sign; N2
            		// always writes two decimals, so 12.5 becomes "€ 12.50".
            		if(xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/currency").InnerText.Equals("euro")) {
            			songnet = "€ " + string.Format("{0:N2}", tmp);
            		} else {
            			songnet = "$ " + string.Format("{0:N2}", tmp);
            		}
                    // Swaps the separators. With a culture that groups with ',' and uses '.' for
                    // decimals, 1234.5 gives "€ 1,234.50". Replace turns that into "€ 1.234.50",
                    // and the Remove and Insert at Length - 3 turn the last '.' into ',', giving
                    // "€ 1.234,50".
                    if(Setup.lang == 1) {
                        songnet = songnet.Replace(",", ".");
                        songnet = songnet.Remove(songnet.Length - 3, 1).Insert(songnet.Length - 3, ",");
                    } 
            		// Unlike the login path, an inactive subscription resets abbonamento to "--"
            		// here.
            		if(!xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/subscription/active").InnerText.Equals("0")) {
            			abbonamento = xmlOutput.DocumentElement.SelectSingleNode("/songservice_message/user/subscription/date_end").InnerText;
            		}
            		else {
            			abbonamento = "--";
            		}
            	}
            	else {
            		Program.activityIndicator.Hide();
            		Program.messageBox.ShowModal("Error", Program.translate("Error while retrieving information"), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
            		return;
            	}
            } else {
                // A failed transfer also changes the wifi label and sets the web LED to flash,
                // since the link cannot reach the server.
                Program.activityIndicator.Hide();
                Program.messageBox.ShowModal("Error", Program.translate("An Error occurred during data transfer"), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                wifiLabel.setText("Check internet connection");
                Program.panel.LedWeb = Panel.LED_MODE.FLASH;
                return;
            }            
            Program.activityIndicator.Hide();
        }
        
        /// <summary>
        /// Opens the shared SearchForm empty for the password; editPsw is set and editEmail cleared
        /// so that doEditOp stores the result as the password. It does nothing when a user is
        /// logged in, because the label then shows the name.
        /// </summary>
        void pswLab_OnMouseDown(object sender, int x, int y)
        {
            if(!database.isUserLogged()) {
                editEmail = false;
                editPsw = true;
                searchForm.setTitleString("PASSWORD:");
                searchForm.setSearchString("");
                searchForm.setDisposeDelegate(doEditOp);
                searchForm.Show();
            }
        }
        
        /// <summary>
        /// Both check buttons call this handler and the sender is not read, so a tap on either
        /// flips Setup.download between 0 and 1. With 0 the songnet button is selected, and with 1
        /// the subscription button is selected.
        /// </summary>
        void check_onMouseDown(object sender, int x, int y)
        {
            if(Setup.download == 0) {//songnet
                Setup.download = 1;
                checkSongnet.setState(GUI.GUIButton.States.DEFAULT);
                checkSubscription.setState(GUI.GUIButton.States.SELECTED);
            } else {//sottoscrizione
               Setup.download = 0;
               checkSongnet.setState(GUI.GUIButton.States.SELECTED);
               checkSubscription.setState(GUI.GUIButton.States.DEFAULT);
            }
            checkSongnet.draw();
            checkSubscription.draw();
        }
        
        /// <summary>
        /// Opens the shared SearchForm for the email, starting from the current label text unless
        /// that is still the placeholder; only editEmail is set here.
        /// </summary>
        void emailLab_OnMouseDown(object sender, int x, int y)
        {
            if(!database.isUserLogged()) {
                editEmail = true;
                searchForm.setTitleString("EMAIL:");
                if(emailLabelVal.getText()==placeholder) searchForm.setSearchString("");
                else searchForm.setSearchString(emailLabelVal.getText());
                searchForm.setDisposeDelegate(doEditOp);
                searchForm.Show();
            }
        }
        
        /// <summary>
        /// Callback from SearchForm. When ok is true it copies the entered text to the field named
        /// by the edit flags, hides the search form and clears the flag. When ok is false it leaves
        /// the labels unchanged and closes the search through Program.closeSearch.
        /// </summary>
        protected virtual void doEditOp(bool ok) {
            if(ok) {
                string str;
                if(editEmail) {
                    str = searchForm.getSearchString();
                    emailLabelVal.setText(str);
                    emailLabelVal.draw();
                    searchForm.Hide();
                    editEmail = false;
              
                } else if(editPsw) {
                    password = searchForm.getSearchString();
                    // The label shows one '*' per character typed, so "abc" shows as "***", while
                    // the real text stays in password.
                    str = "";
                    for(int i=0; i<searchForm.getSearchString().Length; i++)
                        str += "*";
                    pswLabelVal.setText(str);
                    pswLabelVal.draw();
                    searchForm.Hide();
                    editPsw = false;
                }
                
            } else {
                Program.closeSearch();
            }
        }
        
        /// <summary>
        /// Uses the same controls for both states. Logged out, it shows the email and password
        /// fields with the placeholder, a LOGIN button and the hint. Logged in, it relabels the
        /// password row as NAME, fills in the email and full name, and shows a LOGOUT button. The
        /// credit and subscription rows appear only when logged in with an associated link. The
        /// logged out branch leaves them as they are.
        /// </summary>
        public void showUserInfo(bool refresh) {
            if (!database.isUserLogged()) {
                loginPanel.setVisible(true);
                loginPanel.draw();
                serverLabel.setVisible(true);
                serverLabel.draw();
                serverLabelVal.setVisible(true);
                serverLabelVal.draw();
                emailLabel.setVisible(true);
                emailLabel.draw();
                pswLabel.setText("PASSWORD");
                pswLabel.setVisible(true);
                pswLabel.draw();
                emailLabelVal.setText(placeholder);
                emailLabelVal.setVisible(true);
                emailLabelVal.draw();
                pswLabelVal.setText(placeholder);
                pswLabelVal.setVisible(true);
                pswLabelVal.draw();
                Program.help.change(pswLabelVal, "account_password");
                loginBtn.setText("LOGIN");
                loginBtn.setBackColor(activeColor);
                loginBtn.setVisible(true);
                loginBtn.draw();
                hintLabel.setVisible(true);
                hintLabel.draw();
            } else {
                // refreshUser runs only when it was asked for and the link is associated;
                // otherwise the labels show the values already held in Program.user, songnet and
                // abbonamento.
                if(web.isAssociated()) {
                    if(refresh) {
                        refreshUser();
                    }
                }
                loginPanel.setVisible(true);
                loginPanel.draw();
                serverLabel.setVisible(true);
                serverLabel.draw();
                serverLabelVal.setVisible(true);
                serverLabelVal.draw();
                emailLabel.setVisible(true);
                emailLabel.draw();
                emailLabelVal.setText(Program.user.email);
                emailLabelVal.setVisible(true);
                emailLabelVal.draw();
                // The password row doubles as the name row, so the help topic for pswLabelVal is
                // switched to match below.
                pswLabel.setText("NAME");
                pswLabel.setVisible(true);
                pswLabel.draw();
                pswLabelVal.setText(Program.user.name + " " + Program.user.surname);
                pswLabelVal.setVisible(true);
                pswLabelVal.draw();
                Program.help.change(pswLabelVal, "account_name");
                loginBtn.setText("LOGOUT");
                loginBtn.setBackColor(backColor2);
                loginBtn.setVisible(true);
                loginBtn.draw();
                hintLabel.setVisible(false);
                hintLabel.draw();
                // The credit and subscription values come from the server, so without an
                // associated link these rows are hidden rather than showing old values.
                if(web.isAssociated()) { 
                    showCreditInfo();
                } else { 
                    hideCreditInfo();
                }
            }
        }
        
        /// <summary>
        /// Sets the wifi label, the icon frame and the web LED from three checks taken in order:
        /// not connected, no network, then connected to ActualNet. When connected and linked but
        /// ActualNet is null, the label and icon keep their previous text and frame and are only
        /// made visible.
        /// </summary>
        void showWifiInfo() {
        	if(!network.PenConnected) {
                wifiLabel.setText("WIFI: not connected");
                wifiIcon.setFrameNumber(0);
                Program.panel.LedWeb = Panel.LED_MODE.OFF;
            } else if(!network.NetIsLinked) {
                wifiLabel.setText("WIFI: no network");
                wifiIcon.setFrameNumber(0);
                Program.panel.LedWeb = Panel.LED_MODE.FLASH;
            } else if(network.ActualNet!=null) {
                string msg = Program.translate("WIFI: conneted to \"{0}\"");
                wifiLabel.setText(  string.Format(msg, network.ActualNet.SSID));
                Program.panel.LedWeb = Panel.LED_MODE.ON;
                // Frame 0 is the no-signal image, so the signal rating from rateSignalByPower is
                // shifted up by one to choose among the connected frames.
                int tmp = NetworkConn.rateSignalByPower(network.ActualNet.power);
                wifiIcon.setFrameNumber(1+tmp);
            }
            wifiLabel.setVisible(true);
            wifiLabel.draw();
            wifiIcon.setVisible(true);
            wifiIcon.draw();
        }
        
        void hideWifiInfo() {
            wifiLabel.setVisible(false);
            wifiLabel.draw();
            wifiIcon.setVisible(false);
            wifiIcon.draw();
        }
        
        /// <summary>
        /// Shows the credit row with the current songnet text and the subscription row, marks the
        /// check button that matches Setup.download, and formats the subscription date.
        /// </summary>
        void showCreditInfo() {
            creditPanel.setVisible(true);
            creditPanel.draw();
            creditLabel.setVisible(true);
            creditLabel.draw();
            creditLabelVal.setText(songnet);
            creditLabelVal.setVisible(true);
            creditLabelVal.draw();
            creditIcon.setVisible(true);
            creditIcon.draw();
            creditPanel.setVisible(true);
            creditPanel.draw();
            checkSubscription.setVisible(true);
            checkSongnet.setVisible(true);
            if(Setup.download == 0) {
                checkSongnet.setState(GUI.GUIButton.States.SELECTED);
                checkSongnet.draw();
                checkSubscription.setState(GUI.GUIButton.States.DEFAULT);
                checkSubscription.draw();
            } else {
                checkSongnet.setState(GUI.GUIButton.States.DEFAULT);
                checkSongnet.draw();
                checkSubscription.setState(GUI.GUIButton.States.SELECTED);
                checkSubscription.draw();
            }
            subIcon.setVisible(true);
            subIcon.draw();
            subLabel.setVisible(true);
            subLabel.draw();
            if(abbonamento.Equals("--")) {
                subLabelVal.setText("Not active.\nSubscribe on tunehub.example");
            } else {
                // The date is split on '-' into year, month and day, and shown as day/month/year.
                // A part that is missing or not a number makes the indexing or Int32.Parse throw.
                string[] tempDate = abbonamento.Split('-');
                DateTime date = new DateTime(Int32.Parse(tempDate[0]), Int32.Parse(tempDate[1]), Int32.Parse(tempDate[2]), 0, 0, 0);
                // The end date is taken at midnight and compared with the current UTC time, so on
                // the end day itself it already counts as expired.
                if(date.CompareTo(DateTime.UtcNow) > 0) {
                    subLabelVal.setText(Program.translate("Expires on ") + tempDate[2] + "/" + tempDate[1] + "/" + tempDate[0]);
                } else {
                    subLabelVal.setText(Program.translate("Expired on ") + tempDate[2] + "/" + tempDate[1] + "/" + tempDate[0]);
                }
            }
            subLabelVal.setVisible(true);
            subLabelVal.draw();
            subPanel.setVisible(true);
            subPanel.draw();
        }
        
        /// <summary>
        /// Hides every control in the credit and subscription rows, including both check buttons.
        /// </summary>
        void hideCreditInfo() {
            creditPanel.setVisible(false);
            creditPanel.draw();
            creditLabel.setVisible(false);
            creditLabel.draw();
            creditLabelVal.setVisible(false);
            creditLabelVal.draw();
            creditIcon.setVisible(false);
            creditIcon.draw();
            checkSongnet.setVisible(false);
            checkSongnet.draw();
            checkSubscription.setVisible(false);
            checkSubscription.draw();
            subIcon.setVisible(false);
            subIcon.draw();
            subLabel.setVisible(false);
            subLabel.draw();
            subLabelVal.setVisible(false);
            subLabelVal.draw();
            subPanel.setVisible(false);
            subPanel.draw();
        }
        
        /// <summary>
        /// Places every control once, each created hidden. The layout runs top to bottom: title,
        /// login panel with its three label and value rows, login button, hint, credit row,
        /// subscription row and wifi row. y is carried from block to block, so changing one block's
        /// height moves all the blocks after it.
        /// </summary>
        protected override void initializeComponents()
        {
            /***************
             * BACKGROUND
             ***************/
            backPanel = new GUI.GUIPanel(gui);
            backPanel.init(backColor, x0, y0, z, WIDTH, HEIGHT, display);
            backPanel.setVisible(false);
            backPanel.draw();
            
            /***************
             * LOGIN TITLE
             ***************/
            x = x0 + PADDING;
            // The title sits at y0 + 5 with height 38, so the login panel below starts at y0 + 53
            // and ends at y0 + 138.
            y = y0 + 5;
            w = WIDTH - 2 * PADDING;
            h = 38;
            loginTitle = new GUI.GUILabel(gui);
            loginTitle.setBackColor(0x828282);
            loginTitle.init("ACCOUNT", x, y, z, w, h, display);
            loginTitle.setTextColor(backColor);
            loginTitle.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            loginTitle.setTextFont(new GUI.GL_Font(fontName, 24));
            loginTitle.setTextOffset(5, -2);
            loginTitle.setVisible(false);
            loginTitle.draw();
            
            x = x0 + PADDING;
            y = y + h + PADDING;
            w = 661;
            h = 85;
            loginPanel = new GUI.GUIPanel(gui);
            loginPanel.init("login_bkg.png", x, y, z, w, h, 0, false, display);
            loginPanel.setVisible(false);
            loginPanel.draw();
            
            /***********
             * ETICHETTE
             ***********/
            x = x0 + 113;
            // The label rows use fixed offsets 57, 85 and 113 from y0, 28 apart, so they sit
            // inside the login panel whatever the cursor holds.
            y = y0 + 57;
            w = 140;
            h = 22;
            serverLabel = new GUI.GUILabel(gui);
            serverLabel.setBackColor(backColor);
            serverLabel.init("SERVER", x, y, z, w, h, display);
            serverLabel.setTextColor(textColor);
            serverLabel.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            serverLabel.setTextFont(new GUI.GL_Font(fontName, h));
            serverLabel.setVisible(false);
            serverLabel.draw();
            
            x = x0 + 113;
            y = y0 + 85;
            w = 140;
            h = 22;
            emailLabel = new GUI.GUILabel(gui);
            emailLabel.setBackColor(backColor);
            emailLabel.init("E-MAIL", x, y, z, w, h, display);
            emailLabel.setTextColor(textColor);
            emailLabel.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            emailLabel.setTextFont(new GUI.GL_Font(fontName, h));
            emailLabel.setVisible(false);
            emailLabel.draw();
            
            x = x0 + 113;
            y = y0 + 113;
            w = 140;
            h = 22;
            pswLabel = new GUI.GUILabel(gui);
            pswLabel.setBackColor(backColor);
            pswLabel.init("PASSWORD", x, y, z, w, h, display);
            pswLabel.setTextColor(textColor);
            pswLabel.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            pswLabel.setTextFont(new GUI.GL_Font(fontName, h));
            pswLabel.setVisible(false);
            pswLabel.draw();
            
            /***********
             * VALORI ETICHETTE
             ***********/
            x = x0 + 263;
            y = y0 + 57;
            w = 400;
            h = 22;
            serverLabelVal = new GUI.GUILabel(gui);
            serverLabelVal.setBackColor(backColor2);
            serverLabelVal.init("tunehub.example", x, y, z, w, h, display);
            serverLabelVal.setTextColor(textColor);
            serverLabelVal.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            serverLabelVal.setTextFont(new GUI.GL_Font(fontName, h-2));
            serverLabelVal.setVisible(false);
            Program.help.add(serverLabelVal, "server_name");
            serverLabelVal.draw();
            
            x = x0 + 263;
            y = y0 + 85;
            w = 400;
            h = 22;
            emailLabelVal = new GUI.GUILabel(gui);
            emailLabelVal.setBackColor(backColor2);
            emailLabelVal.init(placeholder, x, y, z, w, h, display);
            emailLabelVal.setTextColor(textColor);
            emailLabelVal.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            emailLabelVal.setTextFont(new GUI.GL_Font(fontName, h-2));
            emailLabelVal.setVisible(false);
            Program.help.add(emailLabelVal, "emailLabel");
            emailLabelVal.draw();
            
            // x is not set again here, so the password value reuses x0 + 263 from the email value
            // above.
            y = y0 + 113;
            w = 400;
            h = 22;
            pswLabelVal = new GUI.GUILabel(gui);
            pswLabelVal.setBackColor(backColor2);
            pswLabelVal.init(placeholder, x, y, z, w, h, display);
            pswLabelVal.setTextColor(textColor);
            pswLabelVal.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            pswLabelVal.setTextFont(new GUI.GL_Font(fontName, h-2));
            pswLabelVal.setVisible(false);
            Program.help.add(pswLabelVal, "account_password");
            pswLabelVal.draw();
            
            /*********
             * LOGIN BUTTON
             ********/ 
            y = y + h + PADDING;
            // The button is right aligned inside the padding: with WIDTH 679 and w 105, x = 679 -
            // 10 - 105 = 564, and y = y0 + 113 + 22 + 10 = y0 + 145.
            w = 105;
            x = x0 + WIDTH - PADDING - w;
            h = 25;
            loginBtn = new GUI.GUIButton(gui);
            loginBtn.setBackColor(activeColor);
            loginBtn.init("LOGIN", x, y, z, w, h, display);
            loginBtn.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 23));
            loginBtn.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_RIGHT);
            loginBtn.setTextColorForState(0x222222, GUI.GUIButton.States.DEFAULT);
            loginBtn.setTextColorForState(0x005cc3, GUI.GUIButton.States.SELECTED);
            loginBtn.setTextColorForState(0xb2b2b2, GUI.GUIButton.States.DISABLED);
            loginBtn.setBackColorForState(0xffd101, GUI.GUIButton.States.DEFAULT);
            loginBtn.setBackColorForState(0xff8000, GUI.GUIButton.States.SELECTED);
            loginBtn.setBackColorForState(0xa9a9a9, GUI.GUIButton.States.DISABLED); 
            loginBtn.setState(GUI.GUIButton.States.DEFAULT);
            loginBtn.setVisible(false);
            Program.help.add(loginBtn, "loginBtn");
            loginBtn.draw();
            
           /***************
            * HINT LABEL
            ***************/
            x = x0 + 113;
            // The hint spans y0 + 205 to y0 + 335. The credit row placed next starts inside that
            // band, but the hint is shown only when logged out and the credit rows only when
            // logged in, so they never appear together.
            y = y + h + PADDING + 25;
            w = 555;
            h = 130;
            hintLabel = new GUI.GUILabel(gui);
            hintLabel.setBackColor(backColor);
            hintLabel.init("You're not part of the community?\n"+
            		   "   1. visit the web site TUNEHUB.EXAMPLE on your PC\n"+
            		   "   2. click \"Register\" and fill in the requested data\n"+
            		   "   3. buy a SONGNET CREDIT\n"+
            		   "   4. enter your e-mail and password above", x, y, z, w, h, display);
            hintLabel.setRowHeight(22);
            hintLabel.setTextColor(0x000000);
            hintLabel.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            hintLabel.setTextFont(new GUI.GL_Font(fontName, 22));
            hintLabel.setVisible(false);
            hintLabel.draw();
            
            /*************
             * INFO SONGNET
             *************/
            x = x0;
            // The credit panel starts at y0 + 215. The lines drawn on it are at panel offsets 0
            // and 63, which is h - 23.
            w = WIDTH;
            h = 86;
            y += PADDING;
            creditPanel = new GUI.GUIPanel(gui);
            creditPanel.init(backColor, x, y, z, w, h, display);
            creditPanel.setVisible(false);
            creditPanel.draw();
            drawHLine(creditPanel.getID(), 0);
            drawHLine(creditPanel.getID(), h-23);
            
            x = x0 + PADDING;
            w = 46;
            h = 44;
            y += PADDING;
            creditIcon = new GUI.GUIPanel(gui);
            creditIcon.setBackgroundColor(backColor);
            creditIcon.init("credit_icon.png", x, y, z, w, h, 0, false, display);
            creditIcon.setVisible(false);
            creditIcon.draw();
            
            x = x + w + PADDING;
            w = 265;
            h = 44;
            creditLabel = new GUI.GUILabel(gui);
            creditLabel.setBackColor(backColor);
            creditLabel.init("SONGNET CREDIT", x, y, z, w, h, display);
            creditLabel.setTextColor(activeColor);
            creditLabel.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            creditLabel.setTextFont(new GUI.GL_Font(fontName, 26));
            creditLabel.setVisible(false);
            creditLabel.draw();
            
            x = x + w + 10;
            w = 270;
            h = 44;
            creditLabelVal = new GUI.GUILabel(gui);
            creditLabelVal.setBackColor(backColor);
            creditLabelVal.init("", x, y, z, w, h, display);
            creditLabelVal.setTextColor(textColor);
            creditLabelVal.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            creditLabelVal.setTextFont(new GUI.GL_Font(fontName, 26));
            creditLabelVal.setVisible(false);
            Program.help.add(creditLabelVal, "songnet_credit");
            creditLabelVal.draw();
            
            // A three-frame image is loaded once off screen at (1000, 1000) and passed to both
            // check buttons as their image source, so they share it.
            GUI.GUIPanel tmpCheck = new GUI.GUIPanel(gui);
            tmpCheck.init("check_icon_?.png", 1000, 1000, 0, 46, 44, 3, true, display);
            tmpCheck.setVisible(false);
            tmpCheck.draw();
            x = x + w + 10;
            w = 46;
            h = 44;
            checkSongnet = new GUI.GUIButton(gui);
            checkSongnet.init(tmpCheck, x, y, z, display);
            checkSongnet.setState(GUI.GUIButton.States.DEFAULT);
            checkSongnet.setVisible(false);
            Program.help.add(checkSongnet, "checkSongnet");
            checkSongnet.draw();
            
            
            
            /***************
             * SUBSCRIPTION
             ***************/
            x = x0;
            w = WIDTH;
            h = 86;
            // The subscription panel starts one 44-pixel row plus padding below the credit icon
            // row, that is y0 + 225 + 44 + 10 = y0 + 279.
            y = 44+y + PADDING;
            subPanel = new GUI.GUIPanel(gui);
            subPanel.init(backColor, x, y, z, w, h, display);
            subPanel.setVisible(false);
            subPanel.draw();
            drawHLine(subPanel.getID(), h-23);
            
            x = x0 + PADDING;
            w = 46;
            h = 44;
            y += PADDING;
            subIcon = new GUI.GUIPanel(gui);
            subIcon.setBackgroundColor(backColor);
            subIcon.init("sub_icon.png", x, y, z, w, h, 0, false, display);
            subIcon.setVisible(false);
            subIcon.draw();
            
            x = x + w + PADDING;
            w = 265;
            h = 44;
            subLabel = new GUI.GUILabel(gui);
            subLabel.setBackColor(backColor);
            subLabel.init("SUBSCRIPTION ALLSONGS", x, y, z, w, h, display);
            subLabel.setTextColor(activeColor);
            subLabel.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            subLabel.setTextFont(new GUI.GL_Font(fontName, 26));
            subLabel.setVisible(false);
            subLabel.draw();
            
            x = x + w + 10;
            w = 270;
            h = 44;
            subLabelVal = new GUI.GUILabel(gui);
            subLabelVal.setBackColor(backColor);
            subLabelVal.init("", x, y, z, w, h, display);
            subLabelVal.setTextColor(textColor);
            subLabelVal.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            subLabelVal.setTextFont(new GUI.GL_Font(fontName, 26));
            subLabelVal.setVisible(false);
            Program.help.add(subLabelVal, "subscription_expires");
            subLabelVal.draw();
            
            x = x + w + 10;
            w = 46;
            h = 44;
            checkSubscription = new GUI.GUIButton(gui);
            checkSubscription.init(tmpCheck, x, y, z, display);
            checkSubscription.setState(GUI.GUIButton.States.DEFAULT);
            checkSubscription.setVisible(false);
            Program.help.add(checkSubscription, "checkSongnet");
            checkSubscription.draw();
            
            
            
            /************
             * WIFI STATUS
             ************/
            x = x0 + PADDING;
            w = 46;
            h = 44;
            // Anchored to the bottom instead of the cursor: y0 + HEIGHT is 480, so the wifi row is
            // always at 480 - 44 - 20 = 416.
            y = y0 + HEIGHT - h - 2 * PADDING;
            wifiIcon = new GUI.GUIPanel(gui);
            wifiIcon.setBackgroundColor(backColor);
            wifiIcon.init("wifi_signal_?.png", x, y, z, w, h, 6, false, display);
            wifiIcon.setFrameNumber(0);
            wifiIcon.setVisible(false);
            wifiIcon.draw();
            
            x = x0 + PADDING + w + PADDING;
            w = WIDTH - 3 * PADDING - w;
            wifiLabel = new GUI.GUILabel(gui);
            wifiLabel.setBackColor(backColor);
            wifiLabel.init("WIFI: not connected", x, y, z, w, h, display);
            wifiLabel.setTextColor(textColor);
            wifiLabel.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_CENTER);
            wifiLabel.setTextFont(new GUI.GL_Font(fontName, 26));
            wifiLabel.setTextOffset(0, -2);
            wifiLabel.setVisible(false);
            Program.help.add(wifiLabel, "wifiLabel");
            wifiLabel.draw();
            
            // Two separators on the background panel, one just above the wifi row and one 10
            // pixels above the panel's bottom edge.
            drawHLine(backPanel.getID(), HEIGHT - h - 3 * PADDING);
            drawHLine(backPanel.getID(), HEIGHT - PADDING);
        }
        
        /// <summary>
        /// Draws a one-pixel line in backColor2 on the control with the given id. y is relative to
        /// that control, and the line starts at x = PADDING.
        /// </summary>
        void drawHLine(uint id, int y)
        {
            GUI.RectParam rect;
            rect.color = backColor2;
            rect.x = PADDING;
            rect.y = y;
            rect.w = WIDTH-PADDING;
            rect.h = y;
            gui.graphic.drawLine(id, rect, 1);
        }
    }
}
