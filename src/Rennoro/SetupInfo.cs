/*
 * Builds a hidden information screen with three columns: software and board versions, disk usage,
 * and song-database counts. The constructor runs initializeComponents once, which creates every
 * label on a grid from getFieldXFromCol and getFieldYFromRow after first setting the origin and
 * panel size. showComponents reads counts from the Database given to setDb, disk figures from
 * SystemInfo and the playlist count, and writes them into the value labels. It then calls
 * setVisible(true), which also refreshes the board release, code and date texts and redraws every
 * control. hideComponents calls setVisible(false). The KeyHit event lets listeners receive
 * virtual-key notifications raised through OnKeyHit.
 */
using System;
using System.Resources;
using System.Threading;
using System.Runtime.CompilerServices;

using Microsoft.Win32;
using System.Windows.Forms;

using GUI;


namespace Rennoro
{
    /// <summary>
    /// Fills in the GUIView hooks initializeComponents, showComponents and hideComponents; every
    /// control it owns starts hidden and becomes visible only through setVisible(true).
    /// </summary>
    class SetupInfo : GUIView
    {
        /// <summary>
        /// Matches the right edge of the panel built in initializeComponents: x0 169 plus w_panel
        /// 510 gives 679.
        /// </summary>
        public static int WIDTH = 679;
                
        /// <summary>
        /// Starts at 507 but initializeComponents sets it to 169 before any grid position is
        /// computed, so 507 only matters if a grid helper runs earlier.
        /// </summary>
        int x0 = 507;

        // content relative offsets
        int x0_btn = 10;
        int zLevel = 1;

        /// <summary>
        /// Stays 0 until initializeComponents sets it to 241 - h_panel = 81, which puts the panel's
        /// bottom edge at y 241.
        /// </summary>
        int y0;
        /// <summary>
        /// The first row sits this far below the panel top, and rows are spaced h_row apart.
        /// </summary>
        int y_off = 9;
        int h_row = 28;

        /// <summary>
        /// Every label is 22 px high, so the 28 px row pitch leaves 6 px between rows.
        /// </summary>
        int h_field = 22;

        /// <summary>
        /// Both are overwritten in initializeComponents with 160 and 510, and the column math uses
        /// those values.
        /// </summary>
        int h_panel = 41;
        int w_panel = 120;

        int wBtn = 150;
        int hBtn = 37;


        /// <summary>
        /// Every label gets backColor_panel as its background and foreColor_field as its text
        /// colour.
        /// </summary>
        uint backColor_panel =  GraphicLib.RGB(255, 182, 0);
        uint backColor_field = GraphicLib.RGB(255, 255, 255);
        uint foreColor_panel =  GraphicLib.RGB(255, 255, 255);
        uint foreColor_field =  GraphicLib.RGB(27, 24, 54);

        string fontName = "TitilliumMaps26L-750wt";

        string swVerText = "Rennoro3 v";


        GUIPanel backPanel;
        GUILabel labVersion;

        GUILabel labFiles;
        GUILabel labHd;

        /// <summary>
        /// Four value lines under the SW VERSION header, in rows 1 to 4 of column 0.
        /// </summary>
        GUILabel labVers_val;
        GUILabel labVers_val2;
        GUILabel labVers_val3;
        GUILabel labVers_val4;
        
        /// <summary>
        /// Captions for the disk figures, in the left half of column 1, rows 1 to 4.
        /// </summary>
        GUILabel labHd_val;
        GUILabel labHd_val2;
        GUILabel labHd_val3;
        GUILabel labHd_val4;

        /// <summary>
        /// Disk figures in the right half of the same rows as the captions above, right-aligned so
        /// the numbers line up at the column edge.
        /// </summary>
        GUILabel labHd_valB;
        GUILabel labHd_val2B;
        GUILabel labHd_val3B;
        GUILabel labHd_val4B;


        /// <summary>
        /// Captions for the database counts, in the left half of column 2.
        /// </summary>
        GUILabel labFiles_val;
        GUILabel labFiles_val2;
        GUILabel labFiles_val3;
        GUILabel labFiles_val4;

        /// <summary>
        /// Counts paired with the captions above, right-aligned in the right half of column 2.
        /// </summary>
        GUILabel labFiles_valN;
        GUILabel labFiles_val2N;
        GUILabel labFiles_val3N;
        GUILabel labFiles_val4N;

        GUIPanel bkgBtn;

        /// <summary>
        /// Set by setDb; showComponents dereferences it, so setDb must be called before the view is
        /// shown.
        /// </summary>
        Database database;

        /// <summary>
        /// Backing delegate for KeyHit; null while no handler is subscribed.
        /// </summary>
        touchEventHandler dh;

        /// <summary>
        /// The Synchronized attribute makes each accessor lock on this instance, so concurrent
        /// subscribe and unsubscribe calls cannot lose a handler during the += or -=
        /// read-modify-write.
        /// </summary>
        public event touchEventHandler KeyHit
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                dh += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                dh -= value;
            }
        }

        /// <summary>
        /// Wraps the key code in a virtualKeybEventArgs and calls every subscribed handler with
        /// this view as the sender; with no subscribers nothing happens.
        /// </summary>
        protected virtual void OnKeyHit(PanelTouch.virtualKey code)
        {
            virtualKeybEventArgs e = new virtualKeybEventArgs(code);
            if (dh != null)
            {
                dh(this, e);
            }
        }

        MessageBoxForm messageBox;
        public void setMsgBox(MessageBoxForm msgBox)
        {
            messageBox = msgBox;
        }

        
        /// <summary>
        /// Row 0 is the header and rows 1 and up get an extra 7 px gap below it. With y0 = 81, row
        /// 0 gives 81+9 = 90, row 1 gives 81+9+28+7 = 125 and row 4 gives 81+9+112+7 = 209.
        /// </summary>
        private int getFieldYFromRow(int row)
        {
            int delta = 0;
            if (row > 0)
            {
                delta = 7;
            }
            return y0 + y_off + row * h_row + delta;
        }

        /// <summary>
        /// Splits the panel width into thirds plus a 10 px margin. With x0 = 169 and w_panel = 510,
        /// column 0 is 179, column 1 is 169+170+10 = 349, column 2 is 169+340+10 = 519 and column 3
        /// is 689. Any other column gets no offset and returns x0.
        /// </summary>
        private int getFieldXFromCol(int col)
        {
            int delta = 0;
            switch (col)
            {
                case 0: // VERSION
                    delta = 10;
                    break;

                case 1: // HDSTORAGE
                    delta = w_panel / 3 + 10;
                    break;

                case 2: // FILES
                    delta = w_panel / 3 * 2 + 10;
                    break;

                case 3: // SYSTEM STATUS
                    delta = w_panel / 3 * 3 + 10;
                    break;
            }
            return x0 + delta;
        }


        /// <summary>
        /// Each control follows the same sequence: create it, set its colours, init it at a grid
        /// position, set its font, hide it, draw it and register it with Program.help under the
        /// "general" topic.
        /// </summary>
        protected override void initializeComponents()
        {
            // These geometry fields must be set before the first getFieldXFromCol or
            // getFieldYFromRow call, because both helpers read them.
            w_panel = 510;

            h_panel = 160;
            y0 = 241 - h_panel;
            x0 = 169;
            x0_btn = x0 + 10;

            // The background image spans the whole 510 x 160 panel at (169, 81) and starts hidden
            // like the labels.
            backPanel = new GUIPanel(gui);
            backPanel.init("back_setup_info.png", x0, y0, zLevel, w_panel, h_panel, 1, false, display);
            backPanel.setVisible(false);
            backPanel.draw();

            // Headers sit on row 0 with font size 20 and width w_panel / 3 - 22 = 148, which
            // leaves a 22 px gap before the next column.
            labVersion = new GUILabel(gui);
            labVersion.setBackColor(backColor_panel);
            labVersion.init("SW VERSION", getFieldXFromCol(0), getFieldYFromRow(0), zLevel, w_panel / 3 - 22, h_field, display);
            labVersion.setTextColor(foreColor_field);
            labVersion.setTextFont(new GL_Font(fontName, 20));
            labVersion.setVisible(false);
            labVersion.draw();
            Program.help.add(labVersion, "general");

            // The software version text is built only here from Setup.Version; unlike the next
            // three labels, setVisible does not rewrite it.
            labVers_val = new GUILabel(gui);
            labVers_val.setBackColor(backColor_panel);
            labVers_val.init(swVerText + (Setup.Version), getFieldXFromCol(0), getFieldYFromRow(1), zLevel, w_panel / 3 - 22, h_field, display);
            labVers_val.setTextColor(foreColor_field);
            labVers_val.setTextFont(new GL_Font(fontName, 19));
            labVers_val.setVisible(false);
            labVers_val.draw();
            Program.help.add(labVers_val, "general");

            // setVisible rewrites this text from soundBoard.Release each time it runs, so the
            // release shown follows the current engine state.
            labVers_val2 = new GUILabel(gui);
            labVers_val2.setBackColor(backColor_panel);
            labVers_val2.init("Sound Board v" + (Program.engine.soundBoard.Release), getFieldXFromCol(0), getFieldYFromRow(2), zLevel, w_panel / 3 - 22, h_field, display);
            labVers_val2.setTextColor(foreColor_field);
            labVers_val2.setTextFont(new GL_Font(fontName, 19));
            labVers_val2.setVisible(false);
            labVers_val2.draw();
            Program.help.add(labVers_val2, "general");

            // setVisible replaces this initial text with "code: " followed by the first seven
            // entries of Program.panel.rennoroCode.
            labVers_val3 = new GUILabel(gui);
            labVers_val3.setBackColor(backColor_panel);
            labVers_val3.init("cod: 1234567", getFieldXFromCol(0), getFieldYFromRow(3), zLevel, w_panel / 3 - 22, h_field, display);
            labVers_val3.setTextColor(foreColor_field);
            labVers_val3.setTextFont(new GL_Font(fontName, 19));
            labVers_val3.setVisible(false);
            labVers_val3.draw();
            Program.help.add(labVers_val2, "general");

            // setVisible replaces this initial timestamp with the day-first short date of the
            // it-IT culture, taken from UtcNow.
            labVers_val4 = new GUILabel(gui);
            labVers_val4.setBackColor(backColor_panel);
            labVers_val4.init("" + DateTime.UtcNow + "", getFieldXFromCol(0), getFieldYFromRow(4), zLevel, w_panel / 3 - 22, h_field, display);
            labVers_val4.setTextColor(foreColor_field);
            labVers_val4.setTextFont(new GL_Font(fontName, 19));
            labVers_val4.setVisible(false);
            labVers_val4.draw();
            Program.help.add(labVers_val2, "general");

            labHd = new GUILabel(gui);
            labHd.setBackColor(backColor_panel);
            labHd.init("HD USAGE", getFieldXFromCol(1), getFieldYFromRow(0), zLevel, w_panel / 3 - 22, h_field, display);
            labHd.setTextColor(foreColor_field);
            labHd.setTextFont(new GL_Font(fontName, 20));
            labHd.setVisible(false);
            labHd.draw();
            Program.help.add(labHd, "general");

            // Captions take half the column width: 148 / 2 = 74 px.
            labHd_val = new GUILabel(gui);
            labHd_val.setBackColor(backColor_panel);
            labHd_val.init("Used:", getFieldXFromCol(1), getFieldYFromRow(1), zLevel, (w_panel / 3 - 22 )/ 2, h_field, display);
            labHd_val.setTextColor(foreColor_field);
            labHd_val.setTextFont(new GL_Font(fontName, 19));
            labHd_val.setVisible(false);
            labHd_val.draw();
            Program.help.add(labHd_val, "general");

            labHd_val2 = new GUILabel(gui);
            labHd_val2.setBackColor(backColor_panel);
            labHd_val2.init("System:", getFieldXFromCol(1), getFieldYFromRow(2), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labHd_val2.setTextColor(foreColor_field);
            labHd_val2.setTextFont(new GL_Font(fontName, 19));
            labHd_val2.setVisible(false);
            labHd_val2.draw();
            Program.help.add(labHd_val2, "general");

            labHd_val3 = new GUILabel(gui);
            labHd_val3.setBackColor(backColor_panel);
            labHd_val3.init("Free:", getFieldXFromCol(1), getFieldYFromRow(3), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labHd_val3.setTextColor(foreColor_field);
            labHd_val3.setTextFont(new GL_Font(fontName, 19));
            labHd_val3.setVisible(false);
            labHd_val3.draw();
            Program.help.add(labHd_val3, "general");

            labHd_val4 = new GUILabel(gui);
            labHd_val4.setBackColor(backColor_panel);
            labHd_val4.init("Capacity:", getFieldXFromCol(1), getFieldYFromRow(4), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labHd_val4.setTextColor(foreColor_field);
            labHd_val4.setTextFont(new GL_Font(fontName, 19));
            labHd_val4.setVisible(false);
            labHd_val4.draw();
            Program.help.add(labHd_val4, "general");

            // Placed 74 px right of the column start, so in column 1 it spans 423 to 497, the same
            // right edge as the 148 px header at 349. showComponents replaces the initial text.
            labHd_valB = new GUILabel(gui);
            labHd_valB.setBackColor(backColor_panel);
            labHd_valB.init("30.5 GB", getFieldXFromCol(1) + (w_panel / 3 - 22) / 2, getFieldYFromRow(1), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labHd_valB.setTextColor(foreColor_field);
            labHd_valB.setTextFont(new GL_Font(fontName, 19));
            labHd_valB.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            labHd_valB.setVisible(false);
            labHd_valB.draw();
            Program.help.add(labHd_valB, "general");

            labHd_val2B = new GUILabel(gui);
            labHd_val2B.setBackColor(backColor_panel);
            labHd_val2B.init("33.5 GB", getFieldXFromCol(1) + (w_panel / 3 - 22) / 2, getFieldYFromRow(2), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labHd_val2B.setTextColor(foreColor_field);
            labHd_val2B.setTextFont(new GL_Font(fontName, 19));
            labHd_val2B.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            labHd_val2B.setVisible(false);
            labHd_val2B.draw();
            Program.help.add(labHd_val2B, "general");

            labHd_val3B = new GUILabel(gui);
            labHd_val3B.setBackColor(backColor_panel);
            labHd_val3B.init("64 GB", getFieldXFromCol(1) + (w_panel / 3 - 22) / 2, getFieldYFromRow(3), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labHd_val3B.setTextColor(foreColor_field);
            labHd_val3B.setTextFont(new GL_Font(fontName, 19));
            labHd_val3B.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            labHd_val3B.setVisible(false);
            labHd_val3B.draw();
            Program.help.add(labHd_val3B, "general");

            labHd_val4B = new GUILabel(gui);
            labHd_val4B.setBackColor(backColor_panel);
            labHd_val4B.init("64 GB", getFieldXFromCol(1) + (w_panel / 3 - 22) / 2, getFieldYFromRow(4), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labHd_val4B.setTextColor(foreColor_field);
            labHd_val4B.setTextFont(new GL_Font(fontName, 19));
            labHd_val4B.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            labHd_val4B.setVisible(false);
            labHd_val4B.draw();
            Program.help.add(labHd_val4B, "general");

            // Third column header at x 519, with rows laid out like the disk column.
            labFiles = new GUILabel(gui);
            labFiles.setBackColor(backColor_panel);
            labFiles.init("SONGS IN DB", getFieldXFromCol(2), getFieldYFromRow(0), zLevel, w_panel / 3 - 22, h_field, display);
            labFiles.setTextColor(foreColor_field);
            labFiles.setTextFont(new GL_Font(fontName, 20));
            labFiles.setVisible(false);
            labFiles.draw();
            Program.help.add(labFiles, "general");

            labFiles_val = new GUILabel(gui);
            labFiles_val.setBackColor(backColor_panel);
            labFiles_val.init("N. Midi:", getFieldXFromCol(2), getFieldYFromRow(1), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labFiles_val.setTextColor(foreColor_field);
            labFiles_val.setTextFont(new GL_Font(fontName, 19));
            labFiles_val.setVisible(false);
            labFiles_val.draw();
            Program.help.add(labFiles_val, "general");

            labFiles_val2 = new GUILabel(gui);
            labFiles_val2.setBackColor(backColor_panel);
            labFiles_val2.init("N. Mp3:", getFieldXFromCol(2), getFieldYFromRow(2), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labFiles_val2.setTextColor(foreColor_field);
            labFiles_val2.setTextFont(new GL_Font(fontName, 19));
            labFiles_val2.setVisible(false);
            labFiles_val2.draw();
            Program.help.add(labFiles_val2, "general");

            labFiles_val3 = new GUILabel(gui);
            labFiles_val3.setBackColor(backColor_panel);
            labFiles_val3.init("N. Artists:", getFieldXFromCol(2), getFieldYFromRow(3), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labFiles_val3.setTextColor(foreColor_field);
            labFiles_val3.setTextFont(new GL_Font(fontName, 19));
            labFiles_val3.setVisible(false);
            labFiles_val3.draw(); 
            Program.help.add(labFiles_val3, "general");

            labFiles_val4 = new GUILabel(gui);
            labFiles_val4.setBackColor(backColor_panel);
            labFiles_val4.init("N. Playlist:", getFieldXFromCol(2), getFieldYFromRow(4), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labFiles_val4.setTextColor(foreColor_field);
            labFiles_val4.setTextFont(new GL_Font(fontName, 19));
            labFiles_val4.setVisible(false);
            labFiles_val4.draw();
            Program.help.add(labFiles_val4, "general");

            // Counts use the smaller font size 17 and right alignment; showComponents overwrites
            // the initial text of all four count labels.
            labFiles_valN = new GUILabel(gui);
            labFiles_valN.setBackColor(backColor_panel);
            labFiles_valN.init("12.098", getFieldXFromCol(2) + (w_panel / 3 - 22) / 2, getFieldYFromRow(1), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labFiles_valN.setTextColor(foreColor_field);
            labFiles_valN.setTextFont(new GL_Font(fontName, 17));
            labFiles_valN.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            labFiles_valN.setVisible(false);
            labFiles_valN.draw();
            Program.help.add(labFiles_valN, "general");

            labFiles_val2N = new GUILabel(gui);
            labFiles_val2N.setBackColor(backColor_panel);
            labFiles_val2N.init("3.345", getFieldXFromCol(2) + (w_panel / 3 - 22) / 2, getFieldYFromRow(2), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labFiles_val2N.setTextColor(foreColor_field);
            labFiles_val2N.setTextFont(new GL_Font(fontName, 17));
            labFiles_val2N.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            labFiles_val2N.setVisible(false);
            labFiles_val2N.draw();
            Program.help.add(labFiles_val2N, "general");

            labFiles_val3N = new GUILabel(gui);
            labFiles_val3N.setBackColor(backColor_panel);
            labFiles_val3N.init("1.098", getFieldXFromCol(2) + (w_panel / 3 - 22) / 2, getFieldYFromRow(3), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labFiles_val3N.setTextColor(foreColor_field);
            labFiles_val3N.setTextFont(new GL_Font(fontName, 17));
            labFiles_val3N.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            labFiles_val3N.setVisible(false);
            labFiles_val3N.draw();
            Program.help.add(labFiles_val3N, "general");

            labFiles_val4N = new GUILabel(gui);
            labFiles_val4N.setBackColor(backColor_panel);
            labFiles_val4N.init("1.098", getFieldXFromCol(2) + (w_panel / 3 - 22) / 2, getFieldYFromRow(4), zLevel, (w_panel / 3 - 22) / 2, h_field, display);
            labFiles_val4N.setTextColor(foreColor_field);
            labFiles_val4N.setTextFont(new GL_Font(fontName, 17));
            labFiles_val4N.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            labFiles_val4N.setVisible(false);
            labFiles_val4N.draw();
            Program.help.add(labFiles_val4N, "general");
        }

        /// <summary>
        /// Passed as the display argument to every init call in initializeComponents.
        /// </summary>
        byte display;

        /// <summary>
        /// Applies one visibility state to every control and then redraws all of them. The three
        /// version texts are refreshed even when mode is false.
        /// </summary>
        private void setVisible(bool mode)
        {
            backPanel.setVisible(mode);
            labVersion.setVisible(mode);
            labHd.setVisible(mode);
            labFiles.setVisible(mode);

            labVers_val.setVisible(mode);
            labVers_val2.setVisible(mode);
            labVers_val2.setText("Sound Board v" + (Program.engine.soundBoard.Release));
            labVers_val3.setVisible(mode);
            // Reads elements 0..6 of rennoroCode, so the array needs at least seven entries. Fewer
            // throws IndexOutOfRangeException.
            labVers_val3.setText("code: " + Program.panel.rennoroCode[0] + Program.panel.rennoroCode[1] + Program.panel.rennoroCode[2] + 
                Program.panel.rennoroCode[3] + Program.panel.rennoroCode[4] + Program.panel.rennoroCode[5] + Program.panel.rennoroCode[6]);
            
            
            labVers_val4.setVisible(mode);
                        
            // The it-IT culture fixes the short date pattern to day-first, whatever the machine's
            // culture is.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("it-IT");
            string date = DateTime.UtcNow.ToString("d", ci);
            labVers_val4.setText("" + date + "");
            
            
            labHd_val.setVisible(mode);
            labHd_val2.setVisible(mode);
            labHd_val3.setVisible(mode);
            labHd_val4.setVisible(mode);

            labHd_valB.setVisible(mode);
            labHd_val2B.setVisible(mode);
            labHd_val3B.setVisible(mode);
            labHd_val4B.setVisible(mode);

            labFiles_val.setVisible(mode);
            labFiles_val2.setVisible(mode);
            labFiles_val3.setVisible(mode);
            labFiles_val4.setVisible(mode);
            labFiles_valN.setVisible(mode);
            labFiles_val2N.setVisible(mode);
            labFiles_val3N.setVisible(mode);
            labFiles_val4N.setVisible(mode);



            // Draws run after all visibility and text changes, so each control is repainted with
            // its updated state.
            backPanel.draw();
            labVersion.draw();
            labHd.draw();
            labVers_val.draw();
            labVers_val2.draw();
            labVers_val3.draw();
            labVers_val4.draw();
            labHd_val.draw();
            labHd_val2.draw();
            labHd_val3.draw();
            labHd_val4.draw();
            
            labHd_valB.draw();
            labHd_val2B.draw();
            labHd_val3B.draw();
            labHd_val4B.draw();
            
            labFiles_val.draw();
            labFiles_val2.draw();
            labFiles_val3.draw();
            labFiles_val4.draw();
            labFiles_valN.draw();
            labFiles_val2N.draw();
            labFiles_val3N.draw();
            labFiles_val4N.draw();
            labFiles.draw();
        }

        /// <summary>
        /// Stores the database used by showComponents for the MIDI, MP3 and artist counts.
        /// </summary>
        public void setDb(Database d)
        {
            database = d;
        }

        /// <summary>
        /// Shows the half-screen activity indicator, gathers every figure, makes the view visible,
        /// then hides the indicator and switches the help window to "general".
        /// </summary>
        protected override void showComponents()
        {
            Program.halfActivityIndicator.setTitle("PLEASE WAIT...");
            Program.halfActivityIndicator.Show();

            // Blocks the calling thread for 100 ms after the indicator is shown and before the
            // queries start.
            Thread.Sleep(100);
            
            // "0,0" inserts the current culture's group separator, and commas are then turned into
            // dots: 12098 becomes "12,098" and then "12.098" under a comma-grouping culture.
            // Values under 10 keep two digits, so 7 becomes "07".
            labFiles_val3N.setText(String.Format("{0:0,0}", database.getNArtists()).Replace(',', '.'));
            
            labFiles_valN.setText(String.Format("{0:0,0}", database.getNMidi()).Replace(',', '.'));
            // N MP3
            labFiles_val2N.setText(String.Format("{0:0,0}", database.getNMp3()).Replace(',', '.'));

            // N PLAYLIST
            labFiles_val4N.setText("" + Program.getNPlaylist() + "");
            
            // Refreshes SystemInfo's disk fields; the four figures below read them right after
            // this call.
            SystemInfo.UpdateDiskInfo();
            // Used space is capacity minus free, in MB, divided by 1024 and shown with one decimal
            // and a comma: 61440 - 30208 = 31232 MB becomes 30.5 and then "30,5 GB".
            labHd_valB.setText(String.Format("{0:0.0}", ((SystemInfo.DiskCapacityMB - SystemInfo.FreeMBOnDisk) / 1024d)).Replace('.', ',') + " GB");
            labHd_valB.draw();
            // Only DiskCapacityMB is divided, because division binds tighter than subtraction: a
            // FixedHD_GbSize of 64 with 61440 MB capacity gives 64 - 60 = 4, shown as "4,0 GB".
            labHd_val2B.setText(String.Format("{0:0.0}", (SystemInfo.FixedHD_GbSize - SystemInfo.DiskCapacityMB / 1024d)).Replace('.', ',') + " GB");
            labHd_val2B.draw();
            // Free space in GB with one decimal: 30208 MB becomes "29,5GB".
            labHd_val3B.setText(String.Format("{0:0.0}", (SystemInfo.FreeMBOnDisk / 1024d)).Replace('.', ',') + "GB");
            labHd_val3B.draw();
            // The fixed size is concatenated as it is, with no decimal formatting.
            labHd_val4B.setText("" + SystemInfo.FixedHD_GbSize + " GB");
            labHd_val4B.draw();
            
            // Comes after all setText calls so the redraw inside setVisible shows the new values.
            setVisible(true);

            // The help window topic "general" is the same topic every label on this screen is
            // registered under.
            Program.halfActivityIndicator.Hide();
            Program.helpForm.setWindow("general");
        }

        
        /// <summary>
        /// Hides and redraws every control; no figures are recomputed here.
        /// </summary>
        protected override void hideComponents()
        {
            setVisible(false);
        }


        /* Constructor */
        public SetupInfo(GUIController gCtrl)
            : base(gCtrl)
        {
            // Builds all controls, hidden, once per instance. The base constructor has already
            // run, so anything it sets up is in place for the init calls.
            initializeComponents();
        }


    }

}
