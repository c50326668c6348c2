/*
 * Shows two drive buttons, one for internal storage and one for a removable drive, and raises
 * SelectedDrive when the user picks one. The intended look of each button lives in ledInternal and
 * ledExternal and reaches the widgets only through drawBtnState, which in copy mode shows a
 * selected button as disabled instead. While shown, the view listens to the media browser's
 * connect and disconnect events, disabling the removable button when no drive is present and
 * falling back to internal storage if the removable one was selected. setFullScreen and
 * setHalfScreen move both buttons vertically.
 */
using GUI;

namespace Rennoro {
    class SourcesBarForm : GUIView {
        MediaBrowser mediaBrowser;

        public SourcesBarForm(GUIController gCtrl, MediaBrowser mediaBrowser) : base(gCtrl)
        { this.mediaBrowser = mediaBrowser; initializeComponents();
    
            // Starts with internal storage selected and the removable button enabled; the button
            // handlers are attached once here for the object's lifetime, unlike the media browser
            // events, which follow show and hide.
            ledInternal = GUIButton.States.SELECTED;
            ledExternal = GUIButton.States.DEFAULT;
            drawBtnState();
            enableDriveSelection = true;
            button1.OnMouseDown += new GUIBase.MouseDownEventHandler(button1_OnClick);
            button2.OnMouseDown += new GUIBase.MouseDownEventHandler(button2_OnClick);
   
        
        }

        /// <summary>
        /// If the removable drive was the selected one, selection falls back to internal and
        /// SelectedDrive(1) is raised; in every case the removable button then becomes DISABLED
        /// until a drive reconnects.
        /// </summary>
        void mediaBrowser_DisconnectedRemovableDrive()
        {
            if (ledExternal == GUIButton.States.SELECTED) {
                ledInternal = GUIButton.States.SELECTED;
                OnSelectedDrive(1);
            }
            ledExternal = GUIButton.States.DISABLED;
            drawBtnState();

            
        }

        /// <summary>
        /// Only lifts DISABLED to DEFAULT, so a connect event never changes which drive is
        /// selected; in copy mode the field changes but the redraw is left to the later
        /// drawBtnState call.
        /// </summary>
        void mediaBrowser_ConnectedRemovableDrive()
        {
            if (ledExternal == GUIButton.States.DISABLED) {
                ledExternal = GUIButton.States.DEFAULT;
                if (!copyMode) {
                    drawBtnState();
                }
            }
            
        }

        public const int HEIGHT = 30;
        public const int WIDTH = 88;
        const int ButtonWidth = 34;
        const int ButtonHeigh = 31;
        int buttonSpacingX = 5;
        int y0_button = 4;
        int y0 = 241;
        int x0; 
        int z = 1;

        bool enableDriveSelection;

        GUIButton button1;
        GUIButton button2;
        /// <summary>
        /// Static, so all instances share one background panel per button and it is created only on
        /// the first initializeComponents.
        /// </summary>
        static GUIPanel button1Bkg;
        static GUIPanel button2Bkg;
        uint bkCol = 6342381u;

        GUIButton.States ledInternal;
        GUIButton.States ledExternal;

        public bool firstView = true;
        public bool copyMode;
        /// <summary>
        /// Only SELECTED buttons are greyed while copying; the led fields are left untouched, so
        /// turning copy mode off lets drawBtnState restore the previous look.
        /// </summary>
        public void setCopyMode(bool cm) {
             copyMode = cm;
             if (cm) {
                 if (ledInternal == GUIButton.States.SELECTED) {
                    button1.setState(GUIButton.States.DISABLED);
                 }
                 if (ledExternal == GUIButton.States.SELECTED) {
                    button2.setState(GUIButton.States.DISABLED);
                 }
                button1.draw();
                button2.draw();
             } else {
                 drawBtnState();
             }
        
        }


        protected override  void initializeComponents()
        {
            if (button1Bkg == null)
            {
                button1Bkg = new GUIPanel(gui);
                button1Bkg.init("library_media_hd_?.png", 1100, 100, 0, ButtonWidth, ButtonHeigh, 3, true, (byte) 0);
                button1Bkg.setVisible(false);
                button1Bkg.draw();
            }
            if (button2Bkg == null)
            {
                button2Bkg = new GUIPanel(gui);
                button2Bkg.init("library_media_usb_?.png", 1100, 100, 0, ButtonWidth, ButtonHeigh, 3, true, (byte) 0);
                button2Bkg.setVisible(false);
                button2Bkg.draw();
            }

            button1 = new GUIButton(gui);
            button1.init(button1Bkg, xPos(0), yPos(0), z, 0);
            button1.setBackColor(bkCol);
            button1.enableMouseDownEvent();
            button1.setText("");
            button1.setVisible(false);
            button1.draw();
            Program.help.add(button1, "hd");

            button2 = new GUIButton(gui);
            button2.init(button2Bkg, xPos(1), yPos(1), z, 0);
            button2.setBackColor(bkCol);
            button2.enableMouseDownEvent();
            button2.setText("");
            button2.setVisible(false);
            button2.draw();
            Program.help.add(button2, "usb");
        }

        /// <summary>
        /// The index is ignored; both buttons share one row at y0+4, which is 245 in half screen
        /// and 71 in full screen.
        /// </summary>
        int yPos(int index) { int py = y0 + y0_button; return py; }
        /// <summary>
        /// Centres the pair inside WIDTH: the pair spans 34*2+5 = 73, the margin is (88-73)/2 = 7,
        /// so button 0 sits at x0+7 and button 1 at x0+46; x0 is never assigned here, so it stays
        /// zero.
        /// </summary>
        int xPos(int index) {
            int n = 2;
            int wsp = ButtonWidth * n + buttonSpacingX * (n - 1);
            int dx = (WIDTH - wsp) / n;
            int px = x0 + dx + index * (ButtonWidth + buttonSpacingX);
            return px;
        }

        public event selectedDriveHandler SelectedDrive;

        /// <summary>
        /// Raises 3 for the removable button, then lights it only if the media browser now reports
        /// a Removable drive type, so the highlight follows whatever the event handlers did.
        /// </summary>
        private void button2_OnClick(object sender, int x, int y) {
            if (enableDriveSelection) {
                OnSelectedDrive(3);
                if (mediaBrowser.driveType == DriveType.Removable) {
                    ledInternal = GUIButton.States.DEFAULT;
                    ledExternal = GUIButton.States.SELECTED;
                    drawBtnState();
                }  
            }
        }
        /// <summary>
        /// Raises 1 for the internal button; the highlight moves only if the drive type then reads
        /// Internal, and a DISABLED removable button stays disabled.
        /// </summary>
        private void button1_OnClick(object sender, int x, int y) {
            if (enableDriveSelection) {
                OnSelectedDrive(1);
                if (mediaBrowser.driveType == DriveType.Internal) {
                    ledInternal = GUIButton.States.SELECTED;
                    if (ledExternal == GUIButton.States.SELECTED) {
                        ledExternal = GUIButton.States.DEFAULT;
                    }

                    drawBtnState();
                }
            }
        }

        protected virtual void OnSelectedDrive(int num)
        {
            intEventArgs e = new intEventArgs(num); 
            if (SelectedDrive != null) {
                SelectedDrive(this, e);
            }
        }

        public delegate void selectedDriveHandler(object sender, intEventArgs e);
        /// <summary>
        /// In copy mode the selected button is overridden to DISABLED after the led states are
        /// applied, so the led fields always keep the un-overridden look.
        /// </summary>
        private void drawBtnState() {
            button1.setState(ledInternal);
            button2.setState(ledExternal);

            if (copyMode) {
                if (ledInternal == GUIButton.States.SELECTED) {
                    button1.setState(GUIButton.States.DISABLED);
                }
                if (ledExternal == GUIButton.States.SELECTED) {
                    button2.setState(GUIButton.States.DISABLED);
                }
                button1.draw();
                button2.draw();
            }

            button1.draw();
            button2.draw();

        }
            /// <summary>
            /// Detaches the media browser handlers before hiding, so drive events no longer change
            /// the buttons while the bar is hidden.
            /// </summary>
            protected override void hideComponents()
        {
            mediaBrowser.ConnectedRemovableDrive -= new MediaBrowser.ConnectDriveEventHandler(mediaBrowser_ConnectedRemovableDrive); 
            mediaBrowser.DisconnectedRemovableDrive -= new MediaBrowser.DisconnectDriveEventHandler(mediaBrowser_DisconnectedRemovableDrive);

            show(false);
           
        }
        void show(bool val) {
                button1.setVisible(val);
                button2.setVisible(val);
                button1.draw();
                button2.draw();
        }

        /// <summary>
        /// Rebuilds both led states from the media browser's current drive type and connection. No
        /// connected removable drive disables that button and, if it was selected, falls back to
        /// internal with SelectedDrive(1); a connected drive that is the current one becomes
        /// SELECTED. The connect and disconnect handlers are attached last, after the state is
        /// settled.
        /// </summary>
        protected override void showComponents()
        {
            show(true);
            ledInternal = GUIButton.States.DEFAULT;
            if (mediaBrowser.driveType == DriveType.Internal) {
                ledInternal = GUIButton.States.SELECTED;
                
                if (ledExternal == GUIButton.States.SELECTED) {
                    ledExternal = GUIButton.States.DEFAULT;
                }
            }
            drawBtnState();

            if (mediaBrowser.isRemovableDriveConnected())
            {
                if (mediaBrowser.driveType == DriveType.Removable)
                {
                    ledExternal = GUIButton.States.SELECTED;

                    if (ledInternal == GUIButton.States.SELECTED) {
                        ledInternal = GUIButton.States.DEFAULT;
                    }

                    if (!copyMode) {
                        drawBtnState();
                    }
                }
                else
                {
                    if (ledExternal == GUIButton.States.DISABLED) {
                        ledExternal = GUIButton.States.DEFAULT;
                        if (!copyMode) {
                            drawBtnState();
                        }
                    }
                }
            }
            else
            {
                if (ledExternal == GUIButton.States.SELECTED) {
                    ledInternal = GUIButton.States.SELECTED;
                    OnSelectedDrive(1);
                }

                ledExternal = GUIButton.States.DISABLED;
                drawBtnState();
            }
            mediaBrowser.ConnectedRemovableDrive += new MediaBrowser.ConnectDriveEventHandler(mediaBrowser_ConnectedRemovableDrive);
            mediaBrowser.DisconnectedRemovableDrive += new MediaBrowser.DisconnectDriveEventHandler(mediaBrowser_DisconnectedRemovableDrive);

        }

        /// <summary>
        /// Moves both buttons to the full-screen row; setHalfScreen restores the starting y0 of
        /// 241.
        /// </summary>
        public void setFullScreen()
        {
            y0 = 67;
            repos();
        }

        public void setHalfScreen()
        {
            y0 = 241;
            repos();
        }

        void repos()
        {
            button1.setPos(xPos(0), yPos(0));
            button1.draw();
            button2.setPos(xPos(1), yPos(1));
            button2.draw();
        }
    }
}
