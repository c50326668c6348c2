/*
 * Shows the bordero settings page: three buttons on the left toggle the database's bordero flag,
 * reset the stored list and export it to a file, and a scrolling list of stored entries fills the
 * right. setBordero must be called first to supply the Database. Showing the page calls LoadInfo,
 * which sets the database's enabled state from Setup.enableBordero and sets the first button's
 * text. The list reads entries through songAtIndex from borderoItems, which is reloaded from the
 * database by setBordero and after a reset.
 */
using System;
using GUI;
using System.Collections;

namespace Rennoro
{
    /*==================================================================*/
    /*                                                                  */
    /*==================================================================*/
    class SetupBordero : GUIView
    {
        public struct BorderoLine{
            public string title;
            public string author;
            public string date;
            public string filename;
        }

        /// <summary>
        /// Entries shown in the list. It starts as an empty ArrayList and is replaced by setBordero
        /// and by the reset action.
        /// </summary>
        private ArrayList borderoItems;
        private Database database;

        public SetupBordero(GUIController gCtrl)
            : base(gCtrl)
        {
            initializeComponents();
        }

        /// <summary>
        /// Stores the database and loads its current entries; this must happen before
        /// showComponents, which uses both.
        /// </summary>
        public void setBordero(Database m)
        {
            database=m;
            borderoItems = m.getBordero();
        }
        //----------------------------------------------------------
        void setVisible(bool mode)
        {
            // Shows or hides the background and the three buttons; the list is handled separately
            // in showComponents and hideComponents.
            backPanel.setVisible(mode);
            but[0].setVisible(mode);
            but[1].setVisible(mode);
            but[2].setVisible(mode);

            backPanel.draw();
            but[0].draw();
            but[1].draw();
            but[2].draw();
        }


        //----------------------------------------------------------
        private void BtnPreset_OnMouseDown(object sender, int x, int y)
        {
            // Finds which of the three buttons was pressed, highlights it and runs its action by
            // index: 0 toggles, 1 resets, 2 exports. After a 100 ms pause the button returns to
            // its default look.
            for (int i = 0; i < but.Length; i++)
            {
                if (but[i] == (GUIButton)sender)
                {
                    but[i].setState(GUIButton.States.SELECTED);
                    but[i].draw();

                    //---------------------------------------------------
                    if (i == 0)
                    {
                        // The button text names the action the next press performs, so while the
                        // flag is enabled it reads DISABLE. Setup.enableBordero mirrors the state
                        // as 1 or 0 and is written at once, so LoadInfo applies the same value the
                        // next time the page is shown.
                        if (database.isBorderoEnabled())
                        {
                            database.setEnableBordero(false);
                            but[i].setText("ENABLE"); but[i].draw();
                            Setup.enableBordero = 0;
                            Setup.WriteAllSetup();
                        }
                        else
                        {
                            database.setEnableBordero(true);
                            but[i].setText("DISABLE"); but[i].draw();
                            Setup.enableBordero = 1;
                            Setup.WriteAllSetup();
                        }
                    }
                    //---------------------------------------------------
                    else if (i == 1)
                    {
                        // After a Yes, the database is reset and borderoItems reloaded, and the
                        // list is emptied and redrawn with a count of 0 so it asks for no stale
                        // entries.
                        Program.messageBox.ShowModal("CLEAN BORDERO LIST", "This operation will clear all borderò list.\n Continue?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                        if (Program.messageBox.result)
                        {
                            database.resetBordero();
                            borderoItems = database.getBordero();
                            bList.clear(); bList.setItemsCount(0); bList.draw();
                        }
                    }
                    //---------------------------------------------------
                    else if (i == 2)
                    {
                        // Export needs a removable drive; without one only an error message
                        // appears.
                        if (Program.browserForm.mediaBrowser.isRemovableDriveConnected())
                        {
                            Program.saveBox.ShowModal("Export Borderò file on external drive root.\nSelect Format File.",
                                                      "EXPORT BORDERO LIST",
                                                      "TXT format",
                                                      "CSV format");
                            if (Program.saveBox.result)
                            {
                                try
                                {
                                    Program.activityIndicator.Show();

                                    // getTipo 0 is the first choice, TXT, written through a
                                    // StreamWriter with Encoding.Unicode (UTF-16). The other
                                    // choice, CSV, uses File.CreateText, which writes UTF-8.
                                    if (Program.saveBox.getTipo() == 0)
                                    {
                                        // Picks the first free numbered name so no file is
                                        // overwritten: with bordero_0.txt and bordero_1.txt
                                        // present, k ends at 2.
                                        int k = 0;
                                        while (System.IO.File.Exists(@"\Hard Disk\bordero_" + k + ".txt")) k++;
                                        using (System.IO.StreamWriter file = new System.IO.StreamWriter(@"\Hard Disk\bordero_" + k + ".txt", false, System.Text.Encoding.Unicode))
                                        { file.Write(database.exportBorderoTXT()); }
                                    }
                                    else
                                    {
                                        // The same free-name search, for .csv files.
                                        int k = 0;
                                        while (System.IO.File.Exists(@"\Hard Disk\bordero_" + k + ".csv")) k++;
                                        System.IO.StreamWriter file = System.IO.File.CreateText(@"\Hard Disk\bordero_" + k + ".csv");
                                        file.Write(database.exportBorderoCSV());
                                        file.Close();
                                    }

                                    Program.activityIndicator.Hide();
                                }
                                catch (System.Exception)
                                {
                                    // Any failure while writing hides the indicator and shows an
                                    // error instead of the export.
                                    Program.activityIndicator.Hide();
                                    Program.messageBox.ShowModal("EXPORT BORDERO LIST", "Error during file export.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                                }
                            }
                        }
                        else
                        {
                            Program.messageBox.ShowModal("EXPORT BORDERO LIST", "You must have an external\ndrive connected.", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                        }    
                    }

                    // Keeps the highlight visible briefly before the button returns to its default
                    // state.
                    System.Threading.Thread.Sleep(100);

                    but[i].setState(GUIButton.States.DEFAULT);
                    but[i].draw();
                }
            }
            
        }


        /// <summary>
        /// LoadInfo runs before the buttons are drawn so the first button shows the right text. The
        /// list count is taken from borderoItems.Count, so songAtIndex is only asked for valid
        /// indices.
        /// </summary>
        protected override void showComponents()
        {     
            LoadInfo();
            setVisible(true);
            
            bList.clear();
            bList.setItemsCount(borderoItems.Count);
            bList.setItemDelegate(new ListItemDelegate(this.songAtIndex));
            bList.setVisible(true);
            bList.draw();
            bList.setFocus();
            
            //enable help
            Program.helpForm.setWindow("bordero");

        }

        /// <summary>
        /// The list loses focus and is cleared and hidden; showComponents rebuilds it from
        /// borderoItems the next time the page is shown.
        /// </summary>
        protected override void hideComponents()
        {
           setVisible(false);
           bList.removeFocus();
           bList.clear();
           bList.setVisible(false);
           bList.draw();
            
        }

        //==================================================================
        public static int WIDTH = 679;

        //--------------------------------------
        private int y0;
        private int x0;

        //----------------------------------
        // INIT 1
        private int y0_btn = 67+5;
        private int x0_btn = 7;
        private int yBtnSpace = 4;
        private int xBtnSpace = 5;
        private int zLevel = 1;


        //----------------------------------
        // INIT 2
        private int y_off = 29;
        /// <summary>
        /// Row geometry for getFieldYFromRow: rows start 29 below y0 and are 30 apart.
        /// </summary>
        private int h_row = 30;
        /// <summary>
        /// Buttons are 77×52, stacked at x 7 from y 72 with 4-pixel gaps, which places them at y
        /// 72, 128 and 184.
        /// </summary>
        private int wBtn = 77;
        private int hBtn = 52;

        //----------------------------------
        // Controller object
        private byte display;

        //----------------------------------
        // COLORS
        uint backColor_panel = GraphicLib.RGB(255, 182, 0);
        uint backColor_field = GraphicLib.RGB(255, 255, 255);
        uint foreColor_panel = GraphicLib.RGB(255, 255, 255);
        uint foreColor_field = GraphicLib.RGB(27, 24, 54);

        //==================================================================

        GUIPanel backPanel;
        private GUIPanel bkgBtn;
        GUIButton[] but;

        GUICursorList bList;

        /// <summary>
        /// Item source for the list; i comes from the list and must be below borderoItems.Count.
        /// </summary>
        object songAtIndex(int i)
        {

                return borderoItems[i];

        }

        /// <summary>
        /// Creates every component hidden: a 679×173 background at y 67, the off-screen button
        /// image panel, the list and the three buttons. The list starts at x 95 and is 679 - 100 =
        /// 579 wide, as tall as the background, with 45-pixel cells. Its colour value 0xffb600
        /// equals backColor_panel.
        /// </summary>
        protected override void initializeComponents()
        {

            y0 = 67;
            x0 = 0;

            //------------------------------------
            // Back panel
            const int panelW = 679;
            const int panelH = 173;
            backPanel = new GUIPanel(gui);
            backPanel.init("back_setup_bord.png", x0, y0, zLevel, panelW, panelH, 0, false, display);
            backPanel.setVisible(false);
            backPanel.draw();

            //bkg buttons
            bkgBtn = new GUIPanel(gui);
            // Hidden panel placed at 1100,1300; createMenuButton initialises each button from it.
            bkgBtn.init("bord_btn_?.png", 1100, 1300, zLevel, wBtn, hBtn, 2, true, display);
            bkgBtn.setVisible(false);
            bkgBtn.draw();

            borderoItems = new ArrayList();

            bList = new GUICursorList(gui, new ListCellBordero(gui), GUIScrollList.ScrollType.Vertical);
            bList.setBorderSize(0, 0, 0, 0);
            bList.init(0xffb600, 90+5, y0, zLevel, WIDTH - 95-5, panelH, display);
            bList.enableMouseDownEvent();
            bList.setCellLength(45);
            bList.setVisible(false);
            bList.draw();

            but = new GUIButton[3];

            int x = x0_btn;
            int y = y0_btn;
            //Button Disenable Borderò
            but[0] = createMenuButton(x, y, bkgBtn, "DISABLE");
            Program.help.add(but[0], "disenab");

            x = x0_btn;
            y = y0_btn + (hBtn + yBtnSpace);

            //Button Reset Bordero
            but[1] = createMenuButton(x, y, bkgBtn, "RESET");
            Program.help.add(but[1], "resetbor");

            x = x0_btn;
            y = y0_btn + 2 * (hBtn + yBtnSpace);

            //Button Export file
            but[2] = createMenuButton(x, y, bkgBtn, "EXPORT\nFILE");
            Program.help.add(but[2], "export");



            //eventi
            for (int i = 0; i < but.Length; i++)
            {

                // All three buttons share one handler, which tells them apart by reference.
                but[i].enableMouseDownEvent();
                but[i].OnMouseDown += new GUIBase.MouseDownEventHandler(this.BtnPreset_OnMouseDown);


            }

        }

        /// <summary>
        /// Builds one hidden button from bkgBtn, with white text in the default state and 0x005CC3
        /// text when selected.
        /// </summary>
        private GUIButton createMenuButton(int x, int y, GUIPanel bgButton, string text)
        {

            GUIButton button = new GUIButton(gui);

            button.init(bkgBtn, x, y, zLevel, display);
            button.setBackColor(backColor_panel);
            button.setHorizAlign(6);
            button.setTextFont(new GL_Font("Titillium WebSemiBold", 24));
            button.setText(text);
            button.setTextColorForState(0xFFFFFF, GUIButton.States.DEFAULT);
            button.setTextColorForState(0x005CC3, GUIButton.States.SELECTED);
            button.setState(GUIButton.States.DEFAULT);
            button.setVisible(false);
            button.draw();
            return button;
        }

        /// <summary>
        /// Applies Setup.enableBordero to the database. Any nonzero value enables the flag and
        /// labels the button DISABLE; zero disables it and shows ENABLE.
        /// </summary>
        public void LoadInfo()
        {
            if (Setup.enableBordero != 0)
            {
                but[0].setText("DISABLE"); but[0].draw();
                database.setEnableBordero(true);
            }
            else
            {
                but[0].setText("ENABLE"); but[0].draw();
                database.setEnableBordero(false);
            }
        }

        /// <summary>
        /// Moves the list cursor by value steps, backwards when value is negative: -3 calls
        /// moveCursorBkw three times, and 0 does nothing.
        /// </summary>
        public void changeValue(int value)
        {
            if (value < 0)
            {
                for (int i = 0; i < -value; i++)
                {
                    bList.moveCursorBkw();
                }
            }
            else
            {
                for (int i = 0; i < value; i++)
                {
                    bList.moveCursorFrw();
                }
            }
        }

        /// <summary>
        /// Row r sits at y0 + 29 + 30·r, so with y0 67 row 2 is at 156.
        /// </summary>
        int getFieldYFromRow(int row)
        {
            return y0 + y_off + (row * h_row);
        }

        /// <summary>
        /// Column offsets from x0 are 185, 380, 450 and 625; any other column gives x0.
        /// </summary>
        int getFieldXFromCol(int col)
        {
            int dx = 0;
            switch (col)
            {
                case 0: dx = 185; break;
                case 1: dx = 380; break;
                case 2: dx = 450; break;
                case 3: dx = 625; break;
            }
            return x0 + dx;
        }

        /// <summary>
        /// Widths are 160, 35, 140 and 35 for columns 0 to 3; any other column gives 0.
        /// </summary>
        int getFieldWFromCol(int col)
        {
            int w = 0;
            switch (col)
            {
                case 0: w = (160); break;
                case 1: w = (35); break;
                case 2: w = (140); break;
                case 3: w = (35); break;
            }
            return w;
        }
    }
}
