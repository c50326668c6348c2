/*
 * Displays details of a library folder in a panel beside the filter bar: its name, the counts of
 * subfolders, MIDI-type files and MP3 files it directly holds, and the path of the folder that
 * contains it. LoadInfo fills the labels from a SongInfos and may show one of two warnings.
 * setFullScreen and setHalfScreen move everything by changing y0 and redrawing through repos. The
 * name label is the only editable field: a tap opens the SearchForm given through setKeyboard.
 * When that keyboard closes, doEditDoneOp renames the folder on disk and stores the new info
 * through Program.saveDirInfo.
 */
using System;
using System.IO;
using GUI;

namespace Rennoro
{
    /*==================================================================*/
    /*                                                                  */
    /*==================================================================*/
    class FolderInfo : GUIView
    {

        /// <summary>
        /// Keyboard used to edit the name. It must be set through setKeyboard before showComponents
        /// or any tap on the name, because the tap handler uses it without a null check.
        /// </summary>
        public SearchForm keybForm;
        /// <summary>
        /// Info of the folder last passed to LoadInfo; doEditDoneOp renames the folder through it.
        /// </summary>
        private SongInfos songInfos;
        /// <summary>
        /// Label being edited while the keyboard is open; it is set by the tap handler and cleared
        /// after each completed edit.
        /// </summary>
        private GUILabel editlabel;
        private MediaBrowser mediaBrowser;

        public FolderInfo(GUIController gCtrl, MediaBrowser mediaBrws)
            : base(gCtrl)
        {
            initializeComponents();
            mediaBrowser = mediaBrws;
        }


        //----------------------------------------------------
        // Control keyboard values
        //----------------------------------------------------
        public event touchEventHandler KeyHit;
        /// <summary>
        /// Wraps the key code in virtualKeybEventArgs and raises KeyHit with this view as sender;
        /// nothing happens when no handler is attached.
        /// </summary>
        protected virtual void OnKeyHit(PanelTouch.virtualKey code)
        {
            PanelTouch.virtualKey key = code;
            virtualKeybEventArgs e = new virtualKeybEventArgs(key);
            if (KeyHit != null)
                KeyHit(this, e);
        }


        //----------------------------------------------------------
        void setVisible(bool mode)
        {
            // Shows or hides the background and all ten info labels and redraws each one. The
            // warning icon and text are always hidden here, so showComponents clears any warning
            // and only a later LoadInfo can bring it back.
            backPanel.setVisible(mode);
            labTitle_descr.setVisible(mode);
            labTitle_val.setVisible(mode);
            labFormat_descr.setVisible(mode);
            labFormat_val.setVisible(mode);
            labBPM_descr.setVisible(mode);
            labBPM_val.setVisible(mode);
            labKey_descr.setVisible(mode);
            labKey_val.setVisible(mode);
            labPath_descr.setVisible(mode);
            labPath_val.setVisible(mode);
            
            backPanel.draw();
            labTitle_descr.draw();
            labTitle_val.draw();
            labFormat_descr.draw();
            labFormat_val.draw();
            labBPM_descr.draw();
            labBPM_val.draw();
            labKey_descr.draw();
            labKey_val.draw();
            labPath_descr.draw();
            labPath_val.draw();

            labelWarning.setVisible(false);
            labelWarning.draw();
            warningPanel.setVisible(false);
            warningPanel.draw();
        }

        public void setKeyboard(SearchForm keyboard)
        {
            keybForm = keyboard;
        }


        /// <summary>
        /// The dispose delegate is attached again on every show, so closing the keyboard calls this
        /// view's doEditDoneOp; if no keyboard was set, editing is not wired up.
        /// </summary>
        protected override void showComponents()
        {
            setVisible(true);
            if(keybForm != null)
                keybForm.setDisposeDelegate(new KeyboardDisposeDelegate(this.doEditDoneOp));
        }
       

        protected override void hideComponents()
        {
            setVisible(false);
        }

        /// <summary>
        /// Maps a numeric format code to a display name: 0 gives MIDI, 1 MP3, 3 MF3, 4 MF4 and 5
        /// MF5. Code 2 or any other value gives an empty string.
        /// </summary>
        private string formatDescr(int format)
        {
            string song_format = "";
            switch (format)
            {
                case 0:
                    song_format = "MIDI";
                    break;
                case 1:
                    song_format = "MP3";
                    break;
                case 3:
                    song_format = "MF3";
                    break;
                case 4:
                    song_format = "MF4";
                    break;
                case 5:
                    song_format = "MF5";
                    break;
            }
            return song_format;
        }

        /// <summary>
        /// Fills the labels for the given folder. The Format, BPM and Key labels show the
        /// subfolder, MIDI-type and MP3 counts, matching the captions set in initializeComponents.
        /// Only entries directly inside si.path are counted, and MID, KAR, MF3, MF4 and MF5 files
        /// all add to the MIDI total.
        /// </summary>
        public void LoadInfo(SongInfos si)
        {
            songInfos = si;

            labTitle_val.setText(si.titolo);

            // si.path must name an existing directory, because GetFiles and GetDirectories throw
            // for a missing one.
            DirectoryInfo parent = new DirectoryInfo(si.path);
            int n_midi = parent.GetFiles("*.MID").Length;
            n_midi += parent.GetFiles("*.KAR").Length;
            n_midi += parent.GetFiles("*.MF3").Length;
            n_midi += parent.GetFiles("*.MF4").Length;
            n_midi += parent.GetFiles("*.MF5").Length;
            int n_mp3 = parent.GetFiles("*.MP3").Length;
            int n_dirs = parent.GetDirectories().Length;

            labFormat_val.setText(n_dirs.ToString());
            labBPM_val.setText(n_midi.ToString());
            labKey_val.setText(n_mp3.ToString());

            // The path shown is the containing directory, since the folder's own name is already
            // in the title label. Example: \Hard Disk\Songs\Rock is shown as the getPathToShow
            // form of \Hard Disk\Songs.
            string path2show = Program.getPathToShow(Path.GetDirectoryName(parent.FullName));
            labPath_val.setText(path2show);

            labTitle_val.draw();
            labFormat_val.draw();
            labBPM_val.draw();
            labKey_val.draw();
            labPath_val.draw();


            //******************* WARNING NOT IN DB *****************
            bool warn = Program.fuoridb;

            // The folder-size warning takes priority over the not-in-database one. Example: 800
            // MIDI-type files plus 201 MP3s make 1001, so the size text shows even when
            // Program.fuoridb is set; a total of exactly 1000 does not trigger it.
            if (n_midi + n_mp3 > 1000)
            {
                labelWarning.setText("There are more than 1000 songs\nin this folder: it is recommended\nto split the songs into multiple folders\nto improve the performance.");
                Show_Warning_Label(true);
            }
            else if (warn)
            {
                labelWarning.setText("This folder contains some songs\nthat are not in your Database.\nIt is recommended to rebuild your\nDatabase,to improve the performance\nSetup->Database->Rebuild");
                Show_Warning_Label(true);
            }
            
            else
                Show_Warning_Label(false);
            //********************* END WARNING **************************
        }


        //==================================================================
        public static int WIDTH = 800 - (FilterBarForm.WIDTH + 121);

        //----------------------------------
        // INIT 1
        private int zLevel = 1;
        /// <summary>
        /// Panel origin: x0 is the filter bar's width, and y0 is 242 in the half-screen layout and
        /// 68 in the full-screen one.
        /// </summary>
        private int x0;
        private int y0;
        private int x0_button;

        //----------------------------------
        // INIT 2
        private int y_off = 55;
        /// <summary>
        /// Row geometry for getFieldYFromRow: rows start 55 below y0 plus the 2-pixel inset and are
        /// 50 apart, and each field is 25 high.
        /// </summary>
        private int h_row = 50;
        private int h_field = 25;
        private int inset = 2;
        //----------------------------------

        //----------------------------------
        // Controller object
        private byte display;

        //----------------------------------
        // COLORS
        uint backColor_panel = GraphicLib.RGB(255, 182, 0);
        uint backColor_field = GraphicLib.RGB(255, 255, 255);
        uint foreColor_panel = GraphicLib.RGB(255, 255, 255);
        uint foreColor_field = GraphicLib.RGB(27, 24, 54);

        //----------------------------------
        // FONTS
        string fontName = "TitilliumMaps26L-750wt";
        string fontName2 = "Titillium WebSemiBold";

        //==================================================================

        GUIPanel backPanel;
        GUILabel labTitle_descr;
        public GUILabel labTitle_val;
        GUILabel labFormat_descr;
        GUILabel labFormat_val;
        GUILabel labBPM_descr;
        GUILabel labBPM_val;
        GUILabel labKey_descr;
        GUILabel labKey_val;
        GUILabel labPath_descr;
        GUILabel labPath_val;


        GUILabel labelWarning;
        GUIPanel warningPanel;

        /// <summary>
        /// Builds every component hidden, at y0 242 with a 591×420 background that setHalfScreen or
        /// setFullScreen later resize. The row and column passed to createField select positions
        /// from getFieldYFromRow and getFieldXFromCol, and only the name value field is editable.
        /// </summary>
        protected override void initializeComponents()
        {
            y0 = 242;
            x0 = FilterBarForm.WIDTH;


            // Back panel
            const int BG_W = 591;
            const int BG_H = 420;
            backPanel = new GUIPanel(gui);
            backPanel.init("library_folder_info_bg.png", x0, y0, zLevel, BG_W, BG_H, 0, false, display);
            backPanel.setVisible(false);
            backPanel.draw();

            labTitle_val = createField(0, 0, "", true);
            labTitle_descr = createField(0, 1, "NAME", false);
            labFormat_descr = createField(0, 2, "N. Subdir:", false);
            labFormat_val = createField(0, 3, "", false);
            labBPM_descr = createField(1, 2, "N. MIDI:", false);
            labBPM_val = createField(1, 3, "", false);
            labKey_descr = createField(2, 2, "N. MP3:", false);
            labKey_val = createField(2, 3, "", false);
            labPath_descr = createField(4, 0, "Complete Path:", false);
            labPath_val = createField(4, 3, "Path", false);

            //creo label per campo
            warningPanel = new GUIPanel(gui);
            // The warning icon and text start at fixed positions, and setFullScreen and
            // setHalfScreen move them regardless of x0.
            warningPanel.init("picture_warning.png", 100, 100, zLevel, 90, 79, 0, false, display);
            warningPanel.setVisible(false);
            warningPanel.draw();

            labelWarning = new GUILabel(gui);
            labelWarning.init("", 100, 330, zLevel, 310, 110, display);
            labelWarning.setText("There are more than 1000 songs\nin this folder: it is recommended\nto split the songs into multiple folders\nto improve the performance.");
            labelWarning.setTextFont(new GL_Font(fontName, 21)); ;
            labelWarning.setVisible(false);
            labelWarning.setTextColor(foreColor_field);
            labelWarning.setBackColor(backColor_panel);
            labelWarning.setRowHeight(21);
            labelWarning.draw();
        }


        /// <summary>
        /// Moves the view up to y0 68 with a 413-high background, then repositions every label
        /// through repos; the warning gets absolute positions. Example: the name field moves from y
        /// 299 to 68 + 55 + 2 = 125.
        /// </summary>
        public void setFullScreen()
        {
            y0 = 68;
            const int BG_W = 591;
            const int BG_H = 413;
            backPanel.setSize(BG_W, BG_H);
            repos();
            labelWarning.setPos(200,155);
            labelWarning.draw();
            warningPanel.setPos(100,170);
            warningPanel.draw();
        }

        /// <summary>
        /// Returns to y0 242 with a 239-high background. The warning sits lower here, at y 330 for
        /// the text and 344 for the icon.
        /// </summary>
        public void setHalfScreen()
        {
            y0 = 242;
            const int BG_W = 591;
            const int BG_H = 239;
            backPanel.setSize(BG_W, BG_H);
            repos();
            labelWarning.setPos(200,330);
            labelWarning.draw();
            warningPanel.setPos(100,344);
            warningPanel.draw();
        }

        /// <summary>
        /// Places every label from the current x0 and y0 with the same offsets createField used, so
        /// both layouts stay aligned. The name caption sits 20 above row 0, and the path value
        /// keeps the row-4 shift of 360 left and 5 down.
        /// </summary>
        void repos()
        {
            backPanel.setPos(x0, y0);
            labTitle_descr.setPos(getFieldXFromCol(1), getFieldYFromRow(0) - 20);
            labTitle_val.setPos(getFieldXFromCol(0), getFieldYFromRow(0));
            labFormat_descr.setPos(getFieldXFromCol(2), getFieldYFromRow(0));
            labFormat_val.setPos(getFieldXFromCol(3), getFieldYFromRow(0));
            labBPM_descr.setPos(getFieldXFromCol(2), getFieldYFromRow(1));
            labBPM_val.setPos(getFieldXFromCol(3), getFieldYFromRow(1));
            labKey_descr.setPos(getFieldXFromCol(2), getFieldYFromRow(2));
            labKey_val.setPos(getFieldXFromCol(3), getFieldYFromRow(2));
            labPath_descr.setPos(getFieldXFromCol(0), getFieldYFromRow(4));
            labPath_val.setPos(getFieldXFromCol(3) - 360, getFieldYFromRow(4) + 5);

            backPanel.draw();
            labTitle_descr.draw();
            labTitle_val.draw();
            labFormat_descr.draw();
            labFormat_val.draw();
            labBPM_descr.draw();
            labBPM_val.draw();
            labKey_descr.draw();
            labKey_val.draw();
            labPath_descr.draw();
            labPath_val.draw(); 
        }


        //--------------------------------------------------------
        bool fillSongInfodFromUI(ref SongInfos si)
        {
            // Copies the edited name label into si.titolo and returns true only when the text
            // changed; an unchanged name returns false and leaves si as it was.
            if (si.titolo != labTitle_val.getText())
            {
                si.titolo = labTitle_val.getText();
                return true;
            }
            return false;
        }
      


        //--------------------------------------------------------
        private void doEditDoneOp(bool ok)
        {
            // With ok and an open edit, the typed text goes into the label. If the title changed,
            // the folder path is cut at the last occurrence of the old title and the new title is
            // appended. Example: \Hard Disk\Songs\Rock with old title Rock and new title Pop gives
            // idx 17 and \Hard Disk\Songs\Pop. The keyboard is hidden on every call, whether or
            // not ok is set.
            if (ok && editlabel != null)
            {

                Program.halfActivityIndicator.setTitle("PLEASE WAIT...");
                Program.halfActivityIndicator.Show();


                editlabel.setText(keybForm.getSearchString());
                editlabel.draw();
                string oldTitle = songInfos.titolo;
                if (fillSongInfodFromUI(ref songInfos))
                {
                    int idx = songInfos.path.LastIndexOf(oldTitle);
                    // The rename runs only when idx is above 0; a title that is not found (-1) or
                    // that sits at the very start skips it.
                    if (idx > 0)
                    {
                        string oldPath = songInfos.path;
                        string newPath = null;
                        try
                        {
                            newPath = songInfos.path.Substring(0, (idx)) + songInfos.titolo;
                            Directory.Move(songInfos.path, newPath);
                                // The folder info is saved only after the directory move has
                                // succeeded.
                                Program.saveDirInfo(ref songInfos, newPath);
                        }
                        catch
                        {
                            // Put the folder back under its old name if it was already moved.
                            if (newPath != null && Directory.Exists(newPath) && !Directory.Exists(oldPath))
                            {
                                // The move back is best effort, and its own failure is ignored.
                                try { Directory.Move(newPath, oldPath); }
                                catch { ; }
                            }
                            // Any failure in the move or the save puts the old title back in
                            // songInfos and in the label.
                            songInfos.titolo = oldTitle;
                            editlabel.setText(oldTitle);
                            editlabel.draw();
                        }
                    }
                }

                editlabel = null;
                Program.halfActivityIndicator.Hide();
            }
            keybForm.Hide();
        }
        
        //---------------------------------------------------------------
        private void gText_OnMouseDown(object sender, int x, int y)
        { 
            // Only labTitle_val registers this handler, so the sender is the name label. The
            // keyboard opens with its current text, and the result arrives in doEditDoneOp.
            editlabel = (GUILabel)sender;

            string boxTitle = "INPUT NAME:";
            keybForm.setTitleString(boxTitle);
            keybForm.setSearchString(editlabel.getText());
            keybForm.Show();
        }


        /// <summary>
        /// Shows or hides the warning icon and text together and redraws both.
        /// </summary>
        public void Show_Warning_Label(bool show)
        {
            labelWarning.setVisible(show);
            labelWarning.draw();
            warningPanel.setVisible(show);
            warningPanel.draw();
        }


        /// <summary>
        /// Row 4 is not four rows down but just below row 3, less 5 pixels. With y0 242: row 0 is
        /// at 299, row 2 at 399, and row 4 at 242 + 55 + 150 + 2 - 5 = 444.
        /// </summary>
        int getFieldYFromRow(int row)
        {
            if(row == 4){
                return y0 + y_off + (3 * h_row) + inset - 5;
            }

            return y0 + y_off + (row * h_row) + inset;
        }

        /// <summary>
        /// Column offsets from x0: columns 0 and 1 both start at 8 and column 2 at 445. Column 3 is
        /// placed so its 55-wide field ends at 580, which means it starts at 525. Any other value
        /// returns x0.
        /// </summary>
        int getFieldXFromCol(int col)
        {
            int dx = 0;
            switch (col)
            {
                case 0: dx = 6 + inset; break;
                case 1: dx = (0 + 6) + inset; break;
                case 2: dx = (348 + 90 + 7); break;
                case 3: dx = 580 - getFieldWFromCol(col); break;
            }
            return x0 + dx;
        }

        /// <summary>
        /// Width per column; any column outside 0..3 gives 0.
        /// </summary>
        int getFieldWFromCol(int col)
        {
            int w = 0;
            switch (col)
            {
                case 0: w = (420); break;
                case 1: w = (55); break;
                case 2: w = (90); break;
                case 3: w = (55); break;
            }
            return w;
        }

        /// <summary>
        /// Creates one hidden label styled by its column. Column 0 is a white input field in size
        /// 24, except row 4, which is 270 narrower (150 wide) on the panel colour. Column 1 is a
        /// small caption placed 20 above its row and 10 lower than a field, and column 2 is a
        /// caption. Column 3 is a right-aligned value, except row 4, which is widened 360 to the
        /// left to 415, moved 5 down and left-aligned in size 19. A column outside 0..3 returns
        /// null.
        /// </summary>
        GUILabel createField(int row, int col, string txt, bool editable)
        {
            GUILabel label = null;
            int dx = 0, dy = 0;

            if (col == 0)
            {
                if (row == 4)
                {
                    dx = 270;
                }
                label = new GUILabel(gui);
                if (row == 4)
                    label.setBackColor(backColor_panel);
                else
                    label.setBackColor(backColor_field);
                label.init(txt, getFieldXFromCol(col), getFieldYFromRow(row), zLevel, getFieldWFromCol(col) - dx, h_field, display);
                label.setTextColor(foreColor_field);
                label.setTextFont(new GL_Font(fontName, 24));
                label.setVisible(false);
                label.draw();

            }
            else if (col == 1)
            {
                label = new GUILabel(gui);
                label.setBackColor(backColor_panel);
                label.init(txt, getFieldXFromCol(col), getFieldYFromRow(row) - 20, zLevel,
                    getFieldWFromCol(col), h_field - 10, display);
                label.setTextColor(foreColor_field);
                label.setTextOffset(0, 2);
                label.setTextFont(new GL_Font(fontName, 15));
                label.setVisible(false);
                label.setHorizAlign(0);
                label.draw();
            }

            else if (col == 2)
            {
                label = new GUILabel(gui);
                label.setBackColor(backColor_panel);
                label.init(txt, getFieldXFromCol(col), getFieldYFromRow(row), zLevel,
                    getFieldWFromCol(col), h_field, display);
                label.setTextColor(foreColor_field);
                label.setTextFont(new GL_Font(fontName, 24));
                label.setVisible(false);
                label.draw();
            }
            else if (col == 3)
            {
                if (row == 4)
                {
                    dx = 360;
                    dy = 5;
                }

                label = new GUILabel(gui);
                label.setBackColor(backColor_panel);
                label.init(txt, getFieldXFromCol(col) - dx, getFieldYFromRow(row) + dy, zLevel,
                    getFieldWFromCol(col) + dx, h_field, display);
                label.setTextColor(foreColor_field);
                if (row == 4)
                    label.setTextFont(new GL_Font(fontName, 19));
                else
                    label.setTextFont(new GL_Font(fontName, 24));
                label.setVisible(false);
                if (row == 4)
                {
                    label.setHorizAlign(0);
                }
                else
                {
                    label.setHorizAlign(2);
                }

                label.draw();
            }

            if (label != null)
            {
                if (editable)
                {
                    label.enableMouseDownEvent();
                    label.OnMouseDown += new GUIBase.MouseDownEventHandler(this.gText_OnMouseDown);
                }
            }
            return label;
        }
    }
}
