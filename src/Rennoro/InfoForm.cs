/*
 * Shows one song's metadata in a panel of caption and value labels laid out on a grid of rows and
 * columns. The title, artist and genre values can be edited through an on-screen keyboard form.
 * LoadInfo fills the value labels from a SongInfos record, while showComponents and hideComponents
 * switch all the labels on or off and redraw them. Tapping an editable value opens the keyboard
 * given by setKeyboard; when the keyboard closes, doEditDoneOp writes the text back, copies it
 * into the record and saves it through Program.saveSongInfo. setFullScreen and setHalfScreen
 * change the panel's top and height and re-place every label.
 */
using GUI;
using System.IO;

namespace Rennoro {
    class InfoForm:GUIView {
        //UI elements vars
        private GUIPanel backPanel;
        private GUILabel labTitle_descr, labTitle_val;
        private GUILabel labArtist_descr, labArtist_val;
        private GUILabel labFilename_descr, labFilename_val;
        private GUILabel labGenre_descr, labGenre_val;
        private GUILabel labFormat_descr, labFormat_val;
        private GUILabel labBPM_descr, labBPM_val;
        private GUILabel labKey_descr, labKey_val;
        private GUILabel labDurat_descr, labDurat_val;
        private GUILabel labPath_descr, labPath_val;
        private GUILabel labConf_descr, labConf_val;


        /// <summary>
        /// The record last passed to LoadInfo; edits are written into it and saved from it.
        /// </summary>
        private SongInfos songInfos;
        /// <summary>
        /// The value label being edited; it is set on a tap and cleared after a confirmed edit.
        /// </summary>
        private GUILabel editlabel;
        private SearchForm keybForm;
        private MediaBrowser mediaBrowser;
        public static int WIDTH = 800 - (FilterBarForm.WIDTH + 121);

        //GUI Settings
        private int zLevel = 1;
        private int y_off = 55; //Y offset from panel origin
        private int h_row = 50; //Row height including margin
        private int h_field = 25; //Field heigth
        private int y0; //Y initial position of the panel
        private int x0; //X initial position of the panel
        private int inset = 2; //Margin for field pos
        private byte display;
        private uint backColor_panel = GraphicLib.RGB(0xff, 0xb6, 0x00); //FFB600
        private uint backColor_field = GraphicLib.RGB(0xff, 0xff, 0xff); //FFFFFF
        private uint foreColor_panel = GraphicLib.RGB(0xff, 0xff, 0xff); //FFFFFF
        private uint foreColor_field = GraphicLib.RGB(27, 24, 54); //1B1836
        private string fontName = "TitilliumMaps26L-750wt";
        private string fontName2 = "Titillium WebSemiBold";

        public event touchEventHandler KeyHit;
        /// <summary>
        /// Wraps the key code in virtualKeybEventArgs and raises KeyHit only when there are
        /// subscribers.
        /// </summary>
        protected virtual void OnKeyHit(PanelTouch.virtualKey code) {
            virtualKeybEventArgs e = new virtualKeybEventArgs(code);
            if (KeyHit != null)
                KeyHit(this, e);
        }

        /// <summary>
        /// initializeComponents runs before mediaBrowser is assigned, so component setup cannot use
        /// it.
        /// </summary>
        public InfoForm(GUIController gCtrl, MediaBrowser mediaBrws) : base(gCtrl) {
            this.initializeComponents();
            this.mediaBrowser = mediaBrws;
        }

        private bool fullWidth = false;

        /// <summary>
        /// For the next show only: the title, artist and genre captions are left out, as the
        /// caller draws its own beside the panel.
        /// </summary>
        public void setFullWidth() {
            fullWidth = true;
        }

        /// <summary>
        /// While fullWidth is set, the title, artist and genre captions stay hidden. Every element
        /// is then drawn again with its new visibility.
        /// </summary>
        private void setVisible(bool mode) {
            backPanel.setVisible(mode);
            labTitle_descr.setVisible(mode && !fullWidth);
            labTitle_val.setVisible(mode);
            labArtist_descr.setVisible(mode && !fullWidth);
            labArtist_val.setVisible(mode);
            labFilename_descr.setVisible(mode);
            labFilename_val.setVisible(mode);
            labGenre_descr.setVisible(mode && !fullWidth);
            labGenre_val.setVisible(mode);
            labFormat_descr.setVisible(mode);
            labFormat_val.setVisible(mode);
            labBPM_descr.setVisible(mode);
            labBPM_val.setVisible(mode);
            labKey_descr.setVisible(mode);
            labKey_val.setVisible(mode);
            labDurat_descr.setVisible(mode);
            labDurat_val.setVisible(mode);
            labPath_descr.setVisible(mode);
            labPath_val.setVisible(mode);
            labConf_descr.setVisible(mode);
            labConf_val.setVisible(mode);

            backPanel.draw();
            labTitle_descr.draw();
            labTitle_val.draw();
            labArtist_descr.draw();
            labArtist_val.draw();
            labFilename_descr.draw();
            labFilename_val.draw();
            labGenre_descr.draw();
            labGenre_val.draw();
            labFormat_descr.draw();
            labFormat_val.draw();
            labBPM_descr.draw();
            labBPM_val.draw();
            labKey_descr.draw();
            labKey_val.draw();
            labDurat_descr.draw();
            labDurat_val.draw();
            labPath_descr.draw();
            labPath_val.draw();
            labConf_descr.draw();
            labConf_val.draw();
        }

        /// <summary>
        /// Must be called before any editable label is tapped, since the tap handler opens this
        /// keyboard.
        /// </summary>
        public void setKeyboard(SearchForm keyboard) {
            this.keybForm = keyboard;
        }

        protected override void showComponents() {
            this.setVisible(true);

            // The callback is registered on every show rather than once, so it is set again
            // whenever this form becomes visible.
            if (this.keybForm != null)
                this.keybForm.setDisposeDelegate(new KeyboardDisposeDelegate(this.doEditDoneOp));
        }

        protected override void hideComponents() {
            this.setVisible(false);
            // Reset here so that a setFullWidth request applies to a single show.
            fullWidth = false;
        }

        /// <summary>
        /// Maps the numeric format code to its label; any code other than 0, 1, 3, 4 and 5,
        /// including 2, gives an empty string.
        /// </summary>
        private string formatDescr(int format) {
            string ret = "";

            switch (format) {
                case 0: { ret = "MIDI"; break; }
                case 1: { ret = "MP3"; break; }
                case 3: { ret = "MF3"; break; }
                case 4: { ret = "MF4"; break; }
                case 5: { ret = "MF5"; break; }
            }

            return ret;
        }

        /// <summary>
        /// Sets every value label from si and redraws them, leaving the captions alone. A null
        /// artist or genre becomes empty text, and a missing BPM, key or length shows ---.
        /// </summary>
        public void LoadInfo(SongInfos si) {
            this.songInfos = si;

            labTitle_val.setText(si.titolo);

            if (si.interprete == null)
                labArtist_val.setText("");
            else
                labArtist_val.setText(si.interprete);

            if (si.genere == null)
                labGenre_val.setText("");
            else
                labGenre_val.setText(si.genere);

            // Shows only the file-name part of the path; the folder goes to the path row.
            labFilename_val.setText(Path.GetFileName(si.path));

            labFormat_val.setText(this.formatDescr(si.format));

            if (si.bpm > 0)
                labBPM_val.setText(si.bpm.ToString());
            else
                labBPM_val.setText("---");

            if (si.keySign != null && si.keySign.Length > 0) {
                // FormatChord is told whether Setup.internChordMode is nonzero.
                int key = Setup.internChordMode;
                labKey_val.setText(ExtractInterface.FormatChord(si.keySign, 0, key != 0));
            }
            else
                labKey_val.setText("---");

            int duration, min, sec;
            // Length is in seconds, except for format 1, whose value is divided by 1000 first. For
            // example, format 1 with 185000 gives 185 s and shows 3:05; the seconds are always
            // padded to two digits.
            if (si.length > 0) {
                duration = si.length;
                if (si.format == 1)
                    duration /= 1000;
                min = duration / 60;
                sec = duration % 60;
                labDurat_val.setText(string.Format("{0:0}:{1:00}", min, sec));
            } else
                labDurat_val.setText("---");

            string path2show = Program.getPathToShow(Path.GetDirectoryName(si.path));
            labPath_val.setText(path2show);

            // Shows yes when a companion file exists whose name is the full path plus .DAT, for
            // example song.mid.DAT beside song.mid.
            if (File.Exists(si.path + ".DAT"))
                labConf_val.setText("yes");
            else
                labConf_val.setText("no");

            labTitle_val.draw();
            labArtist_val.draw();
            labFilename_val.draw();
            labGenre_val.draw();
            labFormat_val.draw();
            labBPM_val.draw();
            labKey_val.draw();
            labDurat_val.draw();
            labPath_val.draw();
            labConf_val.draw();
        }

        /// <summary>
        /// Moves the panel top to 68 and sets its height to 413, then re-places and redraws all
        /// labels from the new y0.
        /// </summary>
        public void setFullScreen() {
            this.y0 = 68;
            this.backPanel.setSize(591, 413);
            this.repos();
        }

        /// <summary>
        /// Returns to the layout set in initializeComponents: top 242 and height 239.
        /// </summary>
        public void setHalfScreen() {
            this.y0 = 242;
            this.backPanel.setSize(591, 239);
            this.repos();
        }

        /// <summary>
        /// Recomputes each label position with the same offsets createField used, so the two must
        /// change together. Column 1 captions sit 20 pixels above their value row, and the path and
        /// configuration values are moved 360 left, with the path also 5 lower. With y0 at 242, row
        /// 0 lands at 242 + 55 + 0 + 2 = 299 and row 5 at 549.
        /// </summary>
        private void repos() {
            this.backPanel.setPos(x0, y0);
            this.labTitle_descr.setPos(this.getFieldXFromCol(1), this.getFieldYFromRow(0) - 20);
            this.labTitle_val.setPos(this.getFieldXFromCol(0), this.getFieldYFromRow(0));
            this.labArtist_descr.setPos(this.getFieldXFromCol(1), this.getFieldYFromRow(1) - 20);
            this.labArtist_val.setPos(this.getFieldXFromCol(0), this.getFieldYFromRow(1));
            this.labFilename_descr.setPos(this.getFieldXFromCol(1), this.getFieldYFromRow(3) - 20);
            this.labFilename_val.setPos(this.getFieldXFromCol(0), this.getFieldYFromRow(3));
            this.labGenre_descr.setPos(this.getFieldXFromCol(1), this.getFieldYFromRow(2) - 20);
            this.labGenre_val.setPos(this.getFieldXFromCol(0), this.getFieldYFromRow(2));
            this.labFormat_descr.setPos(this.getFieldXFromCol(2), this.getFieldYFromRow(0));
            this.labFormat_val.setPos(this.getFieldXFromCol(3), this.getFieldYFromRow(0));
            this.labBPM_descr.setPos(this.getFieldXFromCol(2), this.getFieldYFromRow(1));
            this.labBPM_val.setPos(this.getFieldXFromCol(3), this.getFieldYFromRow(1));
            this.labKey_descr.setPos(this.getFieldXFromCol(2), this.getFieldYFromRow(2));
            this.labKey_val.setPos(this.getFieldXFromCol(3), this.getFieldYFromRow(2));
            this.labDurat_descr.setPos(this.getFieldXFromCol(2), this.getFieldYFromRow(3));
            this.labDurat_val.setPos(this.getFieldXFromCol(3), this.getFieldYFromRow(3));
            this.labPath_descr.setPos(this.getFieldXFromCol(0), this.getFieldYFromRow(4));
            this.labPath_val.setPos(this.getFieldXFromCol(3) - 360, this.getFieldYFromRow(4) + 5);
            this.labConf_descr.setPos(this.getFieldXFromCol(0), this.getFieldYFromRow(5));
            this.labConf_val.setPos(this.getFieldXFromCol(3) - 360, this.getFieldYFromRow(5));

            this.backPanel.draw();
            this.labTitle_descr.draw();
            this.labTitle_val.draw();
            this.labArtist_descr.draw();
            this.labArtist_val.draw();
            this.labFilename_descr.draw();
            this.labFilename_val.draw();
            this.labGenre_descr.draw();
            this.labGenre_val.draw();
            this.labFormat_descr.draw();
            this.labFormat_val.draw();
            this.labBPM_descr.draw();
            this.labBPM_val.draw();
            this.labKey_descr.draw();
            this.labKey_val.draw();
            this.labDurat_descr.draw();
            this.labDurat_val.draw();
            this.labPath_descr.draw();
            this.labPath_val.draw();
            this.labConf_descr.draw();
            this.labConf_val.draw();
        }

        /// <summary>
        /// Compares title, artist and genre with their labels in that order, copies only the first
        /// field that differs and returns true. A false result means nothing is saved. A null
        /// artist counts as empty, so an empty artist label does not mark it as changed.
        /// </summary>
        private bool fillSongInfodFromUI(ref SongInfos si) {
            if (si.titolo != labTitle_val.getText()) {
                si.titolo = labTitle_val.getText();
                return true;
            }
            if ((si.interprete ?? "") != labArtist_val.getText()) {
                si.interprete = labArtist_val.getText();
                return true;
            }
            if (si.genere != labGenre_val.getText()) {
                si.genere = labGenre_val.getText();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs when the keyboard closes. On confirmation with a label being edited, the typed text
        /// goes into that label and the record is saved if it changed. The keyboard is hidden
        /// either way; a cancel leaves editlabel set until the next tap replaces it.
        /// </summary>
        private void doEditDoneOp(bool ok) {
            if (ok && this.editlabel != null) {
                editlabel.setText(this.keybForm.getSearchString());
                editlabel.draw();

                if (this.fillSongInfodFromUI(ref this.songInfos))
                    Program.saveSongInfo(ref songInfos);
                editlabel = null;
            }
            keybForm.Hide();
        }

        /// <summary>
        /// The sender is the tapped value label; its current text seeds the keyboard, and the
        /// prompt is chosen by which label was tapped.
        /// </summary>
        private void gText_OnMouseDown(object sender, int x, int y) {
            editlabel = (GUILabel)sender; 
            string title = "INPUT NAME:";

            if (editlabel == labTitle_val) title = "INPUT TITLE:";
            else if (editlabel == labArtist_val) title = "INPUT ARTIST:";
            else if (editlabel == labGenre_val) title = "INPUT GENRE:";

            this.keybForm.setTitleString(title);
            this.keybForm.setSearchString(editlabel.getText());
            this.keybForm.Show();
        }

        /// <summary>
        /// For example, at full screen with y0 68, row 2 gives 68 + 55 + 100 + 2 = 225.
        /// </summary>
        private int getFieldYFromRow(int row) {
            return this.y0 + this.y_off + row * this.h_row + this.inset;
        }

        /// <summary>
        /// Column 3 is placed by its right edge: its width is subtracted so the edge lands at x0 +
        /// 580, with the left at x0 + 525. Columns 0 and 1 share the left margin, and an unknown
        /// column gives x0.
        /// </summary>
        private int getFieldXFromCol(int col) {
            int x = 0;

            switch (col) {
                case 0: { x = 6 + this.inset; break; }
                case 1: { x = 6 + this.inset; break; }
                case 2: { x = 445; break; }
                case 3: { x = 580 - this.getFieldWFromCol(col); break; }
            }
            
            return this.x0 + x;
        }

        /// <summary>
        /// An unknown column gets a width of 0.
        /// </summary>
        private int getFieldWFromCol(int col) {
            int w = 0;

            switch (col) {
                case 0: { w = 420; break; }
                case 1: { w = 155; break; }
                case 2: { w = 80; break; }
                case 3: { w = 55; break; }
            }

            return w;
        }

        /// <summary>
        /// Builds one label according to its column: 0 for value fields, 1 for small captions above
        /// them, 2 for right-hand captions and 3 for right-hand values. Every label starts hidden
        /// and is drawn once. Editable labels get mouse-down enabled and routed to
        /// gText_OnMouseDown. Rows 4 and 5 hold the path and configuration lines and use the panel
        /// colour as background.
        /// </summary>
        private GUILabel createField(int row, int col, string txt, bool editable) {
            GUILabel lab = null;
            // This local y_off shadows the field; getFieldYFromRow still uses the 55-pixel field.
            int ins = 0, y_off = 0;
            if (col == 0) {
                // In column 0, row 4 is the path caption, narrowed by 270 to 150 pixels.
                if (row == 4) ins = 270;
                lab = new GUILabel(this.gui);

                if (row >= 4)
                    lab.setBackColor(backColor_panel);
                else
                    lab.setBackColor(backColor_field);

                lab.init(txt, this.getFieldXFromCol(col), this.getFieldYFromRow(row),
                    this.zLevel, this.getFieldWFromCol(col) - ins, this.h_field, this.display);

                lab.setTextColor(foreColor_field);
                lab.setTextFont(new GL_Font(fontName, 24));
                lab.setVisible(false);
                lab.draw();
            }
            else if (col == 1) {
                lab = new GUILabel(this.gui);
                lab.setBackColor(backColor_panel);

                lab.init(txt, this.getFieldXFromCol(col), this.getFieldYFromRow(row) - 20,
                    this.zLevel, this.getFieldWFromCol(col), this.h_field - 10, this.display);

                lab.setTextColor(foreColor_field);
                lab.setTextFont(new GL_Font(fontName2, 19));
                lab.setVisible(false);
                lab.setHorizAlign(0);
                lab.draw();
            }
            else if (col == 2) {
                lab = new GUILabel(this.gui);
                lab.setBackColor(backColor_panel);

                lab.init(txt, this.getFieldXFromCol(col), this.getFieldYFromRow(row),
                    this.zLevel, this.getFieldWFromCol(col), this.h_field, this.display);

                lab.setTextColor(foreColor_field);
                lab.setTextFont(new GL_Font(fontName, 24));
                lab.setVisible(false);
                lab.draw();
            }
            else if (col == 3) {
                // Rows 4 and up stretch 360 to the left while keeping the right edge: left is 525
                // - 360 = 165 and width is 55 + 360 = 415. They also use alignment 0 and font size
                // 19, where the upper rows use alignment 2 and size 24.
                if (row >= 4) {
                    ins = 360;
                    y_off = 5;
                }
                lab = new GUILabel(this.gui);
                lab.setBackColor(backColor_panel);

                lab.init(txt, this.getFieldXFromCol(col) - ins, this.getFieldYFromRow(row) + y_off,
                    this.zLevel, this.getFieldWFromCol(col) + ins, this.h_field, this.display);

                lab.setTextColor(foreColor_field);

                if (row >= 4) {
                    lab.setHorizAlign(0);
                    lab.setTextFont(new GL_Font(fontName, 19));
                }
                else {
                    lab.setHorizAlign(2);
                    lab.setTextFont(new GL_Font(fontName, 24));
                }

                lab.setVisible(false);
                lab.draw();
            }

            if (lab != null) {
                if (editable) {
                    lab.enableMouseDownEvent();
                    lab.OnMouseDown += gText_OnMouseDown;
                }
            }

            return lab;
        }

        /// <summary>
        /// Starts in the half-screen layout. The background is loaded at 420 pixels tall and then
        /// sized to 239, the height setHalfScreen also uses.
        /// </summary>
        protected override void initializeComponents() {
            this.y0 = 242;
            this.x0 = FilterBarForm.WIDTH;
            this.backPanel = new GUIPanel(this.gui);
            this.backPanel.init("library_info_bg.png", x0, y0, zLevel, 591, 420, 0, false, this.display);
            this.backPanel.setSize(591, 239);
            this.backPanel.setVisible(false);
            this.backPanel.draw();

            // Only the title, artist and genre values are editable; repos must place each label
            // created here the same way createField does.
            this.labTitle_val = this.createField(0, 0, "", true);
            this.labTitle_descr = this.createField(0, 1, "TITLE", false);
            this.labArtist_val = this.createField(1, 0, "", true);
            this.labArtist_descr = this.createField(1, 1, "ARTIST", false);
            this.labGenre_val = this.createField(2, 0, "", true);
            this.labGenre_descr = this.createField(2, 1, "GENRE", false);
            this.labFilename_val = this.createField(3, 0, "", false);
            this.labFilename_descr = this.createField(3, 1, "FILE NAME", false);
            this.labFormat_descr = this.createField(0, 2, "Format:", false);
            this.labFormat_val = this.createField(0, 3, "", false);
            this.labBPM_descr = this.createField(1, 2, "BPM:", false);
            this.labBPM_val = this.createField(1, 3, "", false);
            this.labKey_descr = this.createField(2, 2, "Key:", false);
            this.labKey_val = this.createField(2, 3, "", false);
            this.labDurat_descr = this.createField(3, 2, "Duration:", false);
            this.labDurat_val = this.createField(3, 3, "", false);
            this.labPath_descr = this.createField(4, 0, "Complete Path:", false);
            this.labPath_val = this.createField(4, 3, "Path", false);
            this.labConf_descr = this.createField(5, 0, "Configuration:", false);
            this.labConf_val = this.createField(5, 3, "No", false);
        }
    }
}
