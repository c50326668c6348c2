/*
 * Lets the user edit the song's karaoke lyrics: retype a row, stamp its start with REC during
 * playback, nudge a stamp with the encoder while paused, shift all stamps, delete rows, or replace
 * every row from a text file. Edits go straight into engine.TextLines, one TEXT_EV per row, and
 * engine.SylEvents, whose entries point to a row through their row field, so deleting a row must
 * renumber them. chiediSalvataggio marks unsaved edits; askSave then writes an MP3 with lyric
 * blocks or a MIDI file with a new text track, after a one-time .bak copy that RESTORE moves back.
 * showComponents hooks the event handlers that hideComponents unhooks.
 */
using System;
using System.IO;
using System.Collections;
using GUI;
using System.Text;

namespace Rennoro
{
    internal class EditTextForm2 : Form
    {
        /// <summary>
        /// WIDTH sizes the back panel and the edit list, and also fixes the split used by
        /// karaoke_OnMouseDown: taps left of WIDTH - 115 = 564 edit text, taps to the right work on
        /// timing, the same x where the karS help region starts.
        /// </summary>
        public static int WIDTH = 679;
        public static int HEIGHT = 413;
        /// <summary>
        /// Top of the edit area: the list starts at y0 + 35 = 102, and the time-mode slider is
        /// placed at an item's y plus y0 + 43, i.e. item y + 110.
        /// </summary>
        private int y0 = 67;
        public byte[] TAG_ID3 = new byte[] { 84, 65, 71 };

        private int z;
        private byte display;

        /// <summary>
        /// Markers framing the lyric and color blocks the MP3 saves write. Each block is begin
        /// marker, five-digit payload size, payload, six-digit size, end marker; clearMp3 finds an
        /// earlier block by the begin marker without its last five characters.
        /// </summary>
        public const string TAG_BEGIN = "LYRICSBEGININD0000211LYR";
        public const string TAG_END = "LYRICS200";
        public const string TAG_BEGIN_COLOR = "COLORSBEGININD0000211LYR";
        public const string TAG_END_COLOR = "COLORS200";
        /// <summary>
        /// clearMp3 looks for this string only in the last 128 characters of the audio data.
        /// </summary>
        public const string TAG = "TAG";

        /// <summary>
        /// Running XOR key for CryptByte. It changes after every byte, so each encode or decode
        /// pass resets it to 115 first; otherwise a second block would continue from wherever the
        /// first left the key.
        /// </summary>
        private byte cryptValue = 115;

        // components
        private int x0;
        private GUIPanel backPanel;
        /// <summary>
        /// Marker image: shown beside the shift label in shift mode, or at x 650 next to the chosen
        /// row in time mode, and moved off-screen when hidden.
        /// </summary>
        private GUIPanel slider;
        private GUIButton importTxtBtn;
        private GUIButton shiftBtn;
        private GUILabel textLabel;
        private GUILabel textLabelShift;
        private GUILabel textLabelLyr;
        private GUILabel textLabelPos;
        private GUIKaraokeEdit karaoke;
        /// <summary>
        /// Invisible regions over the text area and the timing column, registered with Program.help
        /// under "text" and "sync"; they draw nothing themselves.
        /// </summary>
        private GUIBase karT;
        private GUIBase karS;


        //forms, lists, boxes
        private ListCellSearch cellSearch;
        private ListCellGroup cellGroup;
        private SaveBoxForm saveBox;
        /// <summary>
        /// Callback handed to keyboardForm when a row's text is opened for editing; the outcome
        /// arrives in doEditOp.
        /// </summary>
        private KeyboardDisposeDelegate keyDisp;
        private BrowserForm browserForm;
        private SearchForm keyboardForm;
        //states
        private bool setTimeMode = false;
        /// <summary>
        /// Set by edits and by REC; the exit keys pass it to askSave, so their save prompt appears
        /// only after a change. Cleared on show, after a successful save and by the RESTORE key.
        /// </summary>
        private bool chiediSalvataggio = false;
        /// <summary>
        /// Encoder clicks counted since SHIFT was opened, in hundredths of a second; shiftAll
        /// applies it and adds it to oldshift.
        /// </summary>
        private int shift = 0;
        /// <summary>
        /// Sum of shifts already applied since the form was shown, in hundredths. The label shows
        /// shift + oldshift, so after applying 150 and turning back 20 it reads 1.30.
        /// </summary>
        private int oldshift = 0;
        private bool cryptEnable;

        /// <summary>
        /// Builds all widgets hidden, then borrows the shared browser, search keyboard and save box
        /// from Program; nothing appears until showComponents.
        /// </summary>
        public EditTextForm2(GUIController gCtrl, Engine e)
            : base(gCtrl, e)
        {
            initializeComponents();

            browserForm = Program.browserForm;
            keyboardForm = Program.searchForm;
            saveBox = Program.saveBox;
            keyDisp = new KeyboardDisposeDelegate(doEditOp);

        }
        /// <summary>
        /// Receives the result of the text keyboard opened by karaoke_OnMouseDown. On ok it stores
        /// the typed text in the selected row, collapses that row's syllable entries into one and
        /// redraws; both branches hide the keyboard, restore focus and the delete key, and
        /// re-enable the row taps that karaoke_OnMouseDown turned off.
        /// </summary>
        private void doEditOp(bool ok)
        {
            if (ok)      // operazione avvenuta
            {
                int index = karaoke.getSelectedItemIndex();

                // aggiorna lista.
                TEXT_EV t = (TEXT_EV)engine.TextLines[index];
                t.Text = keyboardForm.getSearchString();
                engine.TextLines[index] = t;
                engine.changeKaraokeTextRow(index, t);
                // Walks backwards so RemoveAt does not shift entries not yet visited, and expects
                // a row's entries to be adjacent: with rows [2,3,3,3,4] and index 3, the entries
                // at 3 and 2 are removed because their predecessor is also row 3, the one at 1 is
                // kept and reset, leaving [2,3,4]. A row with no entries only gets its new text.
                for (int i = engine.SylEvents.Count - 1; i >= 0; i--)
                {
                    if (((SYL_EV)engine.SylEvents[i]).row == index)
                    {
                        // An entry is dropped only when the entry before it belongs to the same
                        // row; index 0 has no predecessor and is kept.
                        if (i != 0 && ((SYL_EV)engine.SylEvents[i - 1]).row == index && ((SYL_EV)engine.SylEvents[i]).row == index)
                        {
                            engine.SylEvents.RemoveAt(i);
                        }
                        else
                        {
                            SYL_EV s = (SYL_EV)engine.SylEvents[i];
                            // The kept entry gets offset 0x7f, the value REC and time-mode edits
                            // also write, before the row is redrawn with the new text.
                            s.offset = 0x7f;
                            engine.SylEvents[i] = s;
                            engine.changeKaraokeRow(index, s, t, false);
                            break;
                        }
                    }
                }

                keyboardForm.Hide();

                karaoke.refresh(true);
                karaoke.setFocus();
                chiediSalvataggio = true;
                mainBarForm.DeleteKey(true);
            }
            else
            {
                // operazione abortita
                keyboardForm.Hide();
                karaoke.setFocus();
                mainBarForm.DeleteKey(true);
            }
            karaoke.enableMouseDownEventKaraokeEdit();
        }
        
        /// <summary>
        /// Creates every widget hidden at fixed screen positions; showComponents makes them visible
        /// and hooks their events. The import and shift buttons take their images from panels
        /// created here, left hidden and passed to GUIButton.init.
        /// </summary>
        protected override void initializeComponents()
        {
            cellSearch = new ListCellSearch(gui);
            cellGroup = new ListCellGroup(gui);
            backPanel = new GUIPanel(gui);
            backPanel.init("edit_lyrics_bg.png", x0, y0, z, WIDTH, HEIGHT, 0, false, display);
            backPanel.setVisible(false);
            backPanel.draw();
            textLabelLyr = new GUILabel(gui);
            textLabelLyr.setBackColor(GraphicLib.RGB(27, 24, 54));
            textLabelLyr.init("LYRICS", x0 + 13, y0 + 4, 1, 200, 24, 0);
            textLabelLyr.setTextColor(0xffffff);
            textLabelLyr.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 26));
            textLabelLyr.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            textLabelLyr.setVisible(false);
            textLabelLyr.draw();

            textLabelPos = new GUILabel(gui);
            textLabelPos.setBackColor(GraphicLib.RGB(27, 24, 54));
            textLabelPos.init("POSITION", x0 + 570, y0 + 4, 1, 105, 24, 0);
            textLabelPos.setTextColor(0xffffff);
            textLabelPos.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 26));
            textLabelPos.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            textLabelPos.setVisible(false);
            textLabelPos.draw();

            karaoke = new GUIKaraokeEdit(gui);
            karaoke.setBorderSize(0, 0, 0, 0);
            karaoke.setCellLength(40);
            // The list spans the full width and runs from y0 + 35 to the bottom of the screen; its
            // item count is later set to engine.TextLines.Count, one item per row.
            karaoke.init(GraphicLib.RGB(217, 218, 219), 0, y0 + 35, 0, WIDTH, H_LCD - (y0 + 35), display);
            karaoke.setNumRowsFromTop(3);
            karaoke.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 29));
            karaoke.setTextColor(GraphicLib.RGB(27, 24, 54));
            karaoke.setBackColorSelect(GraphicLib.RGB(0, 154, 0));
            karaoke.setTextColorSelect(GraphicLib.RGB(255, 255, 255));
            karaoke.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            karaoke.setVisible(false);
            karaoke.draw();

            // karT and karS split the list area into 564 and 115 pixels, together 679, the full
            // WIDTH.
            karT = new GUIBase(gui);
            karT.setPos(0, y0 + 35);
            karT.setSize(564, H_LCD - (y0 + 35));
            karT.setVisible(false);
            Program.help.add(karT, "text");
            karS = new GUIBase(gui);
            karS.setPos(564, y0 + 35);
            karS.setSize(115, H_LCD - (y0 + 35));
            karS.setVisible(false);
            Program.help.add(karS, "sync");

            slider = new GUIPanel(gui);
            slider.init("edit_cursor.png", 1100, 100, 1, 26, 24, 2, true, 0);
            slider.setVisible(false);
            slider.draw();

            GUIPanel pnl = new GUIPanel(gui);
            pnl.init("import_txt_btn_?.png", 1000, 350, 1, 52, 52, 3, true, display);
            pnl.setVisible(false);
            pnl.draw();

            importTxtBtn = new GUIButton(gui);
            importTxtBtn.init(pnl, 687, 415 + 6, 1, display);
            // Color packed by hand: 27 * 65536 + 24 * 256 + 55 = 1775671, three 8-bit values in
            // one int.
            importTxtBtn.setBackColor(27 * 65536 + 24 * 256 + 55);
            importTxtBtn.setHorizAlign(6);
            importTxtBtn.setTextOffsetY(14);
            importTxtBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 13));
            importTxtBtn.setRowHeight(10);
            importTxtBtn.setText("IMPORT\nTXT");
            importTxtBtn.setTextColorForState(GraphicLib.RGB(255, 255, 255), GUIButton.States.DEFAULT);
            importTxtBtn.setTextColorForState(GraphicLib.RGB(0, 58, 168), GUIButton.States.SELECTED);
            importTxtBtn.setTextColorForState(GraphicLib.RGB(0, 58, 168), GUIButton.States.DISABLED);
            importTxtBtn.setState(GUIButton.States.DEFAULT);
            importTxtBtn.setVisible(false);
            importTxtBtn.draw();

            GUIPanel pnl2 = new GUIPanel(gui);
            pnl2.init("btn_shift_?.png", 1000, 350, 1, 60, 22, 2, true, display);
            pnl2.setVisible(false);
            pnl2.draw();

            shiftBtn = new GUIButton(gui);
            shiftBtn.init(pnl2, H_LCD, 73, 1, display);
            shiftBtn.setBackColor(27 * 65536 + 24 * 256 + 55);
            shiftBtn.setHorizAlign(6);
            shiftBtn.setTextOffsetY(0);
            shiftBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            shiftBtn.setText("SHIFT");
            shiftBtn.setTextColorForState(GraphicLib.RGB(255, 255, 255), GUIButton.States.DEFAULT);
            shiftBtn.setTextColorForState(GraphicLib.RGB(0, 58, 168), GUIButton.States.SELECTED);
            shiftBtn.setTextColorForState(GraphicLib.RGB(0, 58, 168), GUIButton.States.DISABLED);
            shiftBtn.setState(GUIButton.States.DEFAULT);
            shiftBtn.setVisible(false);
            shiftBtn.draw();
            Program.help.add(shiftBtn, "shift");

            textLabel = new GUILabel(gui);
            textLabel.setBackColor(27 * 65536 + 24 * 256 + 55);
            textLabel.init("Press \"REC\" to sync lyrics", 100, 80 + 2, 1, 200, 15, 0);
            textLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            textLabel.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 18));
            textLabel.setTextColor(0xffffff);
            textLabel.setVisible(false);
            textLabel.draw();

            textLabelShift = new GUILabel(gui);
            textLabelShift.setBackColor(27 * 65536 + 24 * 256 + 55);
            textLabelShift.init("0.00 s", 420, 72, 1, 60, 25, 0);
            textLabelShift.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            textLabelShift.setTextFont(new GL_Font("TitilliumMaps26L-250wt", 24));
            textLabelShift.setTextColor(0xffffff);
            textLabelShift.setVisible(false);
            textLabelShift.draw();
        }
        
        /// <summary>
        /// Turns the main bar into the edit menu, hands the engine's lyric display to the edit
        /// list, and hooks the key, tap and button events that hideComponents unhooks. The list
        /// starts paused, with the current row selected and tappable, or playing, with no
        /// selection, taps off and DeleteKey(false).
        /// </summary>
        protected override void showComponents()
        {
            base.showComponents(); // mainbargorm und scrollbar zeichnen

            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);
            // For MP3 songs the marker and song-edit buttons are disabled.
            if (engine.isMp3)
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DISABLED);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DISABLED);
            }
            else
            {
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DEFAULT);
            }
            // RESTORE starts disabled and is enabled further down only if a .bak copy of the song
            // exists.
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.DEFAULT);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DEFAULT);

            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KLIBRARY, "EXIT\nEDIT");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMIXER, "EDIT\nMARKER");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KCHORDS, "EDIT\nSONG");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMENU, "SAVE");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "RESTORE");

            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE, false);
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, true);
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSAVE, false);

            mainBarForm.Show();

            importTxtBtn.setVisible(true);
            importTxtBtn.draw();

            karT.setVisible(true);
            karS.setVisible(true);

            // Balanced by the removal in hideComponents; each extra subscription would run the
            // handler once more per key.
            mainBarForm.KeyHit += new touchEventHandler(mainBarForm_KeyHit);

            karaoke.setTextColorHighlight(GraphicLib.RGB(0, 154, 0));
            // Karaoke updates are suspended while the display is switched to the edit list and
            // resumed only near the end, after the browser and buttons are set up.
            engine.suspendKaraoke(true);
            engine.changeKaraokeEdit(karaoke);

            // Paused: the current row becomes the selection, rows accept taps and the Enter LED is
            // lit.
            if (engine.isPause)
            {
                karaoke.enableMouseDownEventKaraokeEdit();
                int row = engine.getCurrentKaraokeRow();
                karaoke.setVisible(true);
                karaoke.draw();
                karaoke.setFocus();
                karaoke.selectItemByIndex(row);
                Program.panel.LedEnter = Panel.LED_MODE.ON;
            }
            else
            {
                mainBarForm.DeleteKey(false);
                karaoke.disableMouseDownEventKaraokeEdit();
                karaoke.selectItemByIndex(-1);
                karaoke.setVisible(true);
                karaoke.draw();

            }
            Program.panel.LedRecording = Panel.LED_MODE.ON;


            backPanel.setVisible(true);
            backPanel.draw();

            shiftBtn.setVisible(true);
            shiftBtn.draw();

            textLabel.setVisible(true);
            textLabel.draw();

            textLabelPos.setVisible(true);
            textLabelPos.draw();

            textLabelLyr.setVisible(true);
            textLabelLyr.draw();

            // The applied-shift total restarts at zero each time the form is shown.
            oldshift = 0;

            karaoke.OnMouseDown += new GUIBase.MouseDownEventHandler(karaoke_OnMouseDown);

            // A .bak file next to the song means an earlier save kept a copy, so RESTORE is
            // enabled.
            if (File.Exists(engine.playPath + ".bak"))
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);

            // The browser is switched to its text filter, folder mode and root, for picking a file
            // to import; hideComponents switches it back to songs.
            browserForm.mediaBrowser.setTextFilter();
            browserForm.mediaBrowser.clearCache();

            browserForm.disableFilters(FilterBarForm.KeyCode.ARTIST);
            browserForm.disableFilters(FilterBarForm.KeyCode.ONTHEFLY);
            browserForm.disableFilters(FilterBarForm.KeyCode.PLAYLIST);

            browserForm.songListMode = BrowserForm.SONGLIST_MODE.FOLDERS;
            browserForm.activeWin = BrowserForm.FUNCTION_AREA.SONGLIST;

            browserForm.backToRoot(false);

            setTimeMode = false;
            importTxtBtn.enableMouseDownEvent();
            importTxtBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(importTxtBtn_OnMouseDown);

            shiftBtn.enableMouseDownEvent();
            shiftBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(shiftBtn_OnMouseDown);
            engine.suspendKaraoke(false);

            // The unsaved flag starts false; ReloadAtStop stays on while the form is open and is
            // turned off in hideComponents.
            chiediSalvataggio = false;
            engine.ReloadAtStop = true;

            Program.help.isEditText = true;
            Program.helpForm.setWindow("editlyrics");

            mainBarForm.setHelpButton1("exitedit");
            mainBarForm.setHelpButton2("editmarkerbtn");
            mainBarForm.setHelpButton3("editmidibtn");
            mainBarForm.setHelpButton4("restore");
            mainBarForm.setHelpButton5("savemidi");
            mainBarForm.setHelpButtonDel("del");
        }
        /// <summary>
        /// Reports whether the file cannot be opened for exclusive read-write access right now. Any
        /// IOException counts as locked; a missing file raises FileNotFoundException, which is an
        /// IOException, so it also gives true, which is why the save loops also check File.Exists.
        /// Other exception types reach the caller.
        /// </summary>
        private bool IsFileLocked(string filename)
        {
            FileInfo fi = new FileInfo(filename);
            FileStream fs = null;
            try
            {
                fs = fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                DebugPrint.WriteLine("OPen file " + filename);
            }
            catch (IOException)
            {
                DebugPrint.WriteLine(string.Format("WARNING! file {0} is locked", filename));
                return true;
            }
            finally
            {
                // Closing in finally means a successful probe does not itself keep the file open;
                // the close message is logged even when the open failed.
                if (fs != null)
                    fs.Close();
                DebugPrint.WriteLine("CLose file " + filename);

            }
            return false;
        }


        /// <summary>
        /// Mirrors showComponents: gives the lyric display back to the main form first, restores
        /// the browser's song filter and filters, unhooks the same handlers, hides every widget and
        /// turns the LEDs and ReloadAtStop off.
        /// </summary>
        protected override void hideComponents()
        {
            Program.karaokeToMain();
            base.hideComponents(); //scroolbar
            browserForm.mediaBrowser.setSongsFilter();
            browserForm.enableAllFilters();
            browserForm.mediaBrowser.clearCache();

            browserForm.backToRoot(false);
            browserForm.Hide();

            // Removing with a new delegate works because delegates compare equal when they target
            // the same object and method.
            mainBarForm.KeyHit -= new touchEventHandler(mainBarForm_KeyHit);

            backPanel.setVisible(false);
            karaoke.setVisible(false);
            slider.setVisible(false);
            karaoke.disableMouseDownEventKaraokeEdit();
            karaoke.OnMouseDown -= new GUIBase.MouseDownEventHandler(karaoke_OnMouseDown);
            backPanel.draw();
            slider.draw();
            karaoke.draw();

            importTxtBtn.setVisible(false);
            importTxtBtn.draw();

            karT.setVisible(false);
            karS.setVisible(false);

            shiftBtn.setVisible(false);
            shiftBtn.draw();

            textLabel.setVisible(false);
            textLabel.draw();

            textLabelPos.setVisible(false);
            textLabelPos.draw();

            textLabelLyr.setVisible(false);
            textLabelLyr.draw();
            importTxtBtn.disableMouseDownEvent();
            importTxtBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(importTxtBtn_OnMouseDown);

            shiftBtn.disableMouseDownEvent();
            shiftBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(shiftBtn_OnMouseDown);
            Program.panel.LedEnter = Panel.LED_MODE.OFF;
            Program.panel.LedRecording = Panel.LED_MODE.OFF;
            engine.ReloadAtStop = false;

            Program.help.isEditText = false;
            
        }
        /// <summary>
        /// Toggles the import browser. An open shift is closed without being applied, and time mode
        /// is left through keyRecPressed, before the browser opens; a second press closes it and
        /// gives focus back to the list.
        /// </summary>
        private void importTxtBtn_OnMouseDown(object sender, int x, int y)
        {
            if (textLabelShift.isVisible())
            {
                textLabelShift.setVisible(false);
                textLabelShift.draw();
                slider.setVisible(false);
                slider.draw();
                shiftBtn.setState(GUIButton.States.DEFAULT);
                shiftBtn.draw();
            }
            if (!browserForm.isVisible())
            {
                if (setTimeMode)
                    keyRecPressed(); //recording
                // With a removable drive present, the browser is pointed at it and its current
                // folder rescanned before showing.
                if (browserForm.mediaBrowser.isRemovableDriveConnected())
                {
                    Program.SelectNewMedia(DriveType.Removable);
                    browserForm.mediaBrowser.ScanActualFolder(Program.ActualPath, false);
                }
                browserForm.Show();
                browserForm.library_setHalfScreen(false);
                importTxtBtn.setState(GUIButton.States.SELECTED);
                importTxtBtn.draw();

            }
            else
            {
                browserForm.Hide();
                importTxtBtn.setState(GUIButton.States.DEFAULT);
                importTxtBtn.draw();
                karaoke.setFocus();
            }

        }
        /// <summary>
        /// First press opens shift mode: shift is zeroed, the label shows the shift already
        /// applied, the slider appears and the Enter LED blinks; encoderChanged then adjusts shift.
        /// A press while the label is showing applies it through shiftAll.
        /// </summary>
        private void shiftBtn_OnMouseDown(object sender, int x, int y)
        {
            if (!textLabelShift.isVisible())
            {
                shiftBtn.setState(GUIButton.States.SELECTED);
                shiftBtn.draw();
                shift = 0;
                textLabelShift.setVisible(true);
                // Hundredths divided by 100.0: shift 0 with oldshift 35 shows 0.35".
                textLabelShift.setText("" + String.Format("{0:0.00}", ((shift + oldshift) / 100.0)) + '\"');
                textLabelShift.draw();

                slider.setPos(347 + 43, 72);
                slider.setVisible(true);
                slider.draw();
                Program.panel.LedEnter = Panel.LED_MODE.BIP;
                return;
            }
            else
            {
                shiftAll();
            }
        }
        /// <summary>
        /// Moves every stamped syllable and text line by shift hundredths of a second, converted
        /// with secToTick, then redisplays and closes shift mode. Entries whose Tick is INF_FILTER
        /// carry no stamp and are skipped.
        /// </summary>
        private void shiftAll()
        {
            // Only a nonzero shift counts as an unsaved change, but it is added to oldshift either
            // way.
            if (shift != 0)
                chiediSalvataggio = true;
            oldshift += shift;
            engine.suspendKaraoke(true);
            SYL_EV s;
            TEXT_EV t;
            int karaokePos = engine.getCurrentKaraokeRow();
            for (int i = 0; i < engine.SylEvents.Count; i++)
            {
                s = (SYL_EV)engine.SylEvents[i];
                if (s.Tick == engine.INF_FILTER) continue;

                // A positive shift is added outright. A negative one is subtracted only from ticks
                // larger than the amount, so an entry that would reach zero or less keeps its old
                // tick rather than being clamped: with shift -50, anything at or below
                // secToTick(0.5) stays put.
                if (shift > 0)
                {
                    s.Tick += engine.secToTick(shift / 100.0);

                }
                else if (s.Tick > engine.secToTick(-shift / 100.0))
                {
                    s.Tick -= engine.secToTick(-shift / 100.0);
                }
                engine.SylEvents[i] = s;
            }
            for (int i = 0; i < engine.TextLines.Count; i++)
            {
                t = (TEXT_EV)engine.TextLines[i];
                if (t.Tick == engine.INF_FILTER) continue;

                if (shift > 0)
                {
                    t.Tick += engine.secToTick(shift / 100.0);
                }
                else if (t.Tick > engine.secToTick(-shift / 100.0))
                {
                    t.Tick -= engine.secToTick(-shift / 100.0);
                }
                engine.TextLines[i] = t;
            }
            // Rebuilds the engine's display from the moved ticks; setLastRow then places the list
            // one row before the row that was current before the shift.
            engine.ReloadText4Display(false, false);
            karaoke.setLastRow(karaokePos - 1);
            engine.suspendKaraoke(false);

            textLabelShift.setVisible(false);
            textLabelShift.draw();
            slider.setVisible(false);
            slider.draw();
            shiftBtn.setState(GUIButton.States.DEFAULT);
            shiftBtn.draw();
            // Paused: the first visible row becomes the selection and the Enter LED is lit;
            // playing: the LED goes off.
            if (engine.isPause)
            {
                karaoke.selectItemByIndex(karaoke.getFirstVisibleIndex());
                Program.panel.LedEnter = Panel.LED_MODE.ON;
            }
            else
            {
                Program.panel.LedEnter = Panel.LED_MODE.OFF;
            }
        }

        /// <summary>
        /// Same shifting as shiftAll, but in milliseconds (divided by 1000.0, so -1500 moves stamps
        /// back 1.5 s), and nothing else is touched: no unsaved flag, no oldshift, no widgets and
        /// no list position.
        /// </summary>
        public void shiftFromExt(int millisToShift)
        {
            engine.suspendKaraoke(true);
            SYL_EV s;
            TEXT_EV t;
            for (int i = 0; i < engine.SylEvents.Count; i++)
            {
                s = (SYL_EV)engine.SylEvents[i];
                if (s.Tick == engine.INF_FILTER) continue;

                if (millisToShift > 0)
                {
                    s.Tick += engine.secToTick(millisToShift / 1000.0);

                }
                else if (s.Tick > engine.secToTick(-millisToShift / 1000.0))
                {
                    s.Tick -= engine.secToTick(-millisToShift / 1000.0);
                }
                engine.SylEvents[i] = s;
            }
            for (int i = 0; i < engine.TextLines.Count; i++)
            {
                t = (TEXT_EV)engine.TextLines[i];
                if (t.Tick == engine.INF_FILTER) continue;

                if (millisToShift > 0)
                {
                    t.Tick += engine.secToTick(millisToShift / 1000.0);
                }
                else if (t.Tick > engine.secToTick(-millisToShift / 1000.0))
                {
                    t.Tick -= engine.secToTick(-millisToShift / 1000.0);
                }
                engine.TextLines[i] = t;
            }
            engine.ReloadText4Display(false, false);
            engine.suspendKaraoke(false);

        }

        /// <summary>
        /// Handles taps on the list only while paused with shift mode closed. A tap in the text
        /// area opens the keyboard on that row, with the result returning through keyDisp to
        /// doEditOp; a tap in the timing column toggles time mode for that row.
        /// </summary>
        private void karaoke_OnMouseDown(object sender, int x, int y)
        {
            if (engine.isPause && !textLabelShift.isVisible())
            {
                if (x < WIDTH - 115)
                {
                    karaoke.selectItemByCoord(x, y, true);
                    Program.panel.LedRecording = Panel.LED_MODE.ON;
                    setTimeMode = false;
                    slider.setPos(1000, 1100);
                    slider.setVisible(false);
                    slider.draw();
                    // Row taps stay off while the keyboard is open; doEditOp and the Esc handler
                    // turn them back on.
                    karaoke.disableMouseDownEventKaraokeEdit();
                    keyboardForm.setTitleString("TEXT:");
                    keyboardForm.setSearchString(((TEXT_EV)engine.TextLines[karaoke.getSelectedItemIndex()]).Text);
                    keyboardForm.setDisposeDelegate(keyDisp);
                    keyboardForm.Show();
                }
                else
                {
                    // The row under the tap is selected before the toggle, so time mode works on
                    // the tapped row.
                    karaoke.selectItemByCoord(x, y, true);
                    if (!setTimeMode)
                    {
                        Program.panel.LedRecording = Panel.LED_MODE.BIP;
                        setTimeMode = true;
                        int currClickedItem = karaoke.getYItemByCoord(x, y);
                        // Slider at x 347 + 303 = 650 and y of the tapped item plus y0 + 43.
                        int ypos = currClickedItem + y0 + 43;
                        slider.setPos(347 + 303, ypos);
                        slider.setVisible(true);
                        slider.draw();
                    }
                    else
                    {
                        Program.panel.LedRecording = Panel.LED_MODE.ON;
                        setTimeMode = false;
                        slider.setPos(1000, 1100);
                        slider.setVisible(false);
                        slider.draw();
                    }
                }
            }
        }
        /// <summary>
        /// When the header's position bar moves and the move is not rejected, scrolls to the first
        /// row at or after the new position. The loop stops at the first match; if no row matches
        /// the list does not move.
        /// </summary>
        protected override void positionBarMoved(int val, bool reject)
        {
            if (!reject)
            {
                for (int i = 0; i < engine.TextLines.Count; i++)
                {
                    TEXT_EV t = (TEXT_EV)engine.TextLines[i];
                    if (!engine.isMp3)
                    {
                        // MIDI: val is compared with the bar of each row's tick, and the list
                        // scrolls to two rows before the match.
                        BarPositions pos = engine.getBarBeat(t.Tick);
                        if (pos.Bar >= val)
                        {
                            karaoke.setLastRow(i - 2);
                            karaoke.onlyClear();
                            karaoke.scrollToItem(i - 2);
                            break;
                        }
                    }
                    else
                    {

                        // MP3: the row's tick is scaled by 10 before comparing, the same factor
                        // the MP3 saves apply before formatting times.
                        if (t.Tick * 10 >= val)
                        {
                            karaoke.setLastRow(i);
                            karaoke.onlyClear();
                            karaoke.scrollToItem(i);
                            break;
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Routes encoder turns by state, first match wins: an open shift takes the clicks as
        /// hundredths; otherwise nothing more happens unless the header links the encoder to the
        /// play cursor; an open browser scrolls; while paused with the keyboard closed the clicks
        /// move the row cursor or, in time mode, the selected row's stamp.
        /// </summary>
        protected override void encoderChanged(int value)
        {
            base.encoderChanged(value);
            if (textLabelShift.isVisible())
            {
                // One click is 0.01 s: three clicks right with oldshift 0 show 0.03".
                shift += value;
                textLabelShift.setText("" + String.Format("{0:0.00}", ((shift + oldshift) / 100.0)) + '\"');
                textLabelShift.draw();
                return;
            }
            if (!headerForm.LinkInPlayCursorBarPosition)
            {
                return;
            }
            if (browserForm.isVisible())
            {
                browserForm.scrollCurrentList(value);
                return;
            }
            if (engine.isPause && !keyboardForm.isVisible())
            {
                if (engine.isPause && !setTimeMode)
                {
                    if (value > 0)
                    {
                        for (int i = 0; i < value; i++)
                        {
                            karaoke.moveCursorFrw();
                        }
                    }
                    else
                    {
                        for (int i = 0; i < -value; i++)
                        {
                            karaoke.moveCursorBkw();
                        }
                    }
                    // The Enter LED is lit when the new row has a stamp and turned off when its
                    // tick is INF_FILTER; an index of 0 or past the last row leaves the LED as it
                    // was.
                    int index = karaoke.getSelectedItemIndex();
                    if (index < engine.TextLines.Count && index > 0)
                    {
                        if (((TEXT_EV)engine.TextLines[index]).Tick == engine.INF_FILTER)
                        {
                            Program.panel.LedEnter = Panel.LED_MODE.OFF;
                        }
                        else
                        {
                            Program.panel.LedEnter = Panel.LED_MODE.ON;
                        }
                    }
                    karaoke.draw();
                }
                else if (engine.isPause && setTimeMode)
                {
                    // Time mode: collect the first stamp of the previous row (laTime), the first
                    // stamp of the selected row plus the turn (laTimeCorrente) and the first stamp
                    // of the next row (laTimeNext), then write the new stamp clamped between its
                    // neighbours.
                    TEXT_EV t;
                    // 0 doubles as not yet found for laTime and laTimeCorrente; INF_FILTER plays
                    // that role for laTimeNext, so a row with no later neighbour is bounded only
                    // by INF_FILTER - 1.
                    uint laTime = 0;
                    uint laTimeCorrente = 0;
                    uint laTimeNext = engine.INF_FILTER;

                    for (int i = 0; i < engine.SylEvents.Count; i++)
                    {
                        if (((SYL_EV)engine.SylEvents[i]).row == karaoke.getSelectedItemIndex() - 1 && laTime == 0)
                        {
                            SYL_EV s = (SYL_EV)engine.SylEvents[i];
                            laTime = s.Tick;
                        }
                        if (((SYL_EV)engine.SylEvents[i]).row == karaoke.getSelectedItemIndex() && laTimeCorrente == 0)
                        {
                            SYL_EV s = (SYL_EV)engine.SylEvents[i];
                            // MP3 ticks move by value directly; MIDI ticks by value * Tpqn / 8, an
                            // eighth of a quarter note per click, so Tpqn 480 and value 2 give 120
                            // ticks.
                            if (engine.isMp3)
                                laTimeCorrente = (uint)(s.Tick + value);
                            else
                                laTimeCorrente = (uint)(s.Tick + value * engine.currentMidiInfo.Tpqn / 8);
                        }
                        if (((SYL_EV)engine.SylEvents[i]).row == karaoke.getSelectedItemIndex() + 1 && laTimeNext == engine.INF_FILTER)
                        {
                            SYL_EV s = (SYL_EV)engine.SylEvents[i];
                            laTimeNext = s.Tick;
                        }
                    }
                    bool puoModificare = false;
                    // Walking backwards, the last of the row's entries in list order gets the new
                    // stamp and offset 0x7f and every earlier one is removed, leaving one syllable
                    // entry for the row. A row without entries is left untouched.
                    for (int i = engine.SylEvents.Count - 1; i >= 0; i--)
                    {

                        if (((SYL_EV)engine.SylEvents[i]).row == karaoke.getSelectedItemIndex())
                        {
                            if (puoModificare)
                            {
                                engine.SylEvents.RemoveAt(i);
                            }
                            else
                            {
                                SYL_EV s = (SYL_EV)engine.SylEvents[i];
                                s.Tick = laTimeCorrente;
                                // Clamps to strictly between the neighbours: with laTime 1000 and
                                // laTimeNext 1200, a value of 1230 becomes 1199 and 990 becomes
                                // 1001.
                                if (s.Tick >= laTimeNext)
                                    s.Tick = (uint)(laTimeNext - 1);
                                if (s.Tick <= laTime)
                                    s.Tick = (uint)(laTime + 1);

                                s.offset = 0x7f;
                                engine.SylEvents[i] = s;
                                puoModificare = true;

                                t = (TEXT_EV)engine.TextLines[karaoke.getSelectedItemIndex()];
                                // The text line follows the syllable: on MP3 it takes the same
                                // unclamped value, on MIDI it moves from its own old tick by the
                                // same step, then both are clamped alike.
                                if (engine.isMp3)
                                    t.Tick = laTimeCorrente;
                                else
                                    t.Tick = (uint)(t.Tick + value * engine.currentMidiInfo.Tpqn / 8);
                                if (t.Tick >= laTimeNext)
                                    t.Tick = (uint)(laTimeNext - 1);
                                if (t.Tick <= laTime)
                                    t.Tick = (uint)(laTime + 1);
                                engine.TextLines[karaoke.getSelectedItemIndex()] = t;
                                engine.changeKaraokeRow(karaoke.getSelectedItemIndex(), s, t, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empty override: the DJ key has no effect in this form.
        /// </summary>
        protected override void keyDjPressed()
        {
        }


        /// <summary>
        /// Stop while playing pauses instead, provided time mode is off, and puts the form into its
        /// paused editing state with the current row selected; the row is read after a 50 ms sleep
        /// following DoPause.
        /// </summary>
        protected override void keyStopPressed()
        {
            if (!setTimeMode && !engine.isPause)
            {
                engine.DoPause();
                System.Threading.Thread.Sleep(50);
                karaoke.setFocus();

                engine.getCurrentKaraokeRow();
                karaoke.selectItemByIndex(engine.getCurrentKaraokeRow());
                karaoke.draw();
                karaoke.enableMouseDownEventKaraokeEdit();
                mainBarForm.DeleteKey(true);
                Program.panel.LedRecording = Panel.LED_MODE.ON;
                Program.panel.LedEnter = Panel.LED_MODE.OFF;
            }
        }
        /// <summary>
        /// Esc closes the innermost open thing and returns true in every case: whatever the base
        /// form handles, then an open shift (discarded, oldshift unchanged), then the keyboard,
        /// then the browser; only when none is open does it offer to save and return to the main
        /// form.
        /// </summary>
        protected override Boolean keyEscPressed()
        {
            if (base.keyEscPressed())
            {
                karaoke.setFocus();
                return true;
            }
            if (textLabelShift.isVisible())
            {
                textLabelShift.setVisible(false);
                textLabelShift.draw();
                slider.setVisible(false);
                slider.draw();
                shiftBtn.setState(GUIButton.States.DEFAULT);
                shiftBtn.draw();
                if (engine.isPause)
                {
                    Program.panel.LedEnter = Panel.LED_MODE.ON;
                }
                else
                {
                    Program.panel.LedEnter = Panel.LED_MODE.OFF;
                }

                return true;
            }
            // Closing the keyboard here leaves the row text unchanged and restores the same focus,
            // delete key and taps that doEditOp(false) does.
            if (keyboardForm.isVisible())
            {
                keyboardForm.Hide();
                mainBarForm.DeleteKey(true);
                karaoke.setFocus();
                karaoke.enableMouseDownEventKaraokeEdit();
            }
            else if (browserForm.isVisible())
            {
                importTxtBtn.setState(GUI.GUIButton.States.DEFAULT);
                importTxtBtn.draw();
                browserForm.Hide();
                karaoke.setFocus();
            }
            else
            {
                askSave(chiediSalvataggio);
                Hide();
                Program.showMainForm();
            }
            return true;
        }

        /// <summary>
        /// Arrow keys the base form does not use become single encoder steps, so they also move the
        /// cursor, a time stamp or the shift amount.
        /// </summary>
        protected override Boolean keyUpPressed()
        {
            if (!base.keyUpPressed())
                encoderChanged(-1);
            return true;
        }

        protected override Boolean keyDownPressed()
        {
            if (!base.keyDownPressed())
                encoderChanged(+1);
            return true;
        }
        /// <summary>
        /// Ignored while the keyboard or browser is open and in time mode. Playing restarts through
        /// DoRestart; paused continues with the selection cleared and the list scrolled to the
        /// current row. Either way rows stop taking taps and the encoder is linked to the play
        /// cursor.
        /// </summary>
        protected override void keyPlayPressed()
        {
            if (keyboardForm.isVisible() || browserForm.isVisible())
                return;
            if (headerForm.hasMoveSliderFocus()) headerForm.esc();
            if (!setTimeMode)
            {
                if (!engine.isPause) //se e' isPlaying
                {
                    engine.DoRestart();
                }
                else
                {
                    engine.DoContinue();
                    karaoke.onlyClear();
                    karaoke.selectItemByIndex(-1);
                    int vf = engine.getCurrentKaraokeRow();
                    karaoke.scrollToItem(vf);
                }
                karaoke.removeFocus();
                karaoke.disableMouseDownEventKaraokeEdit();
                // With this link on, encoderChanged goes past its early return and handles the
                // clicks itself.
                headerForm.LinkInPlayCursorBarPosition = true;
                Program.panel.LedRecording = Panel.LED_MODE.ON;
                Program.panel.LedEnter = Panel.LED_MODE.OFF;
            }
        }

        /// <summary>
        /// Resets the list to its first row, selected, after a 100 ms wait.
        /// </summary>
        public void restart()
        {
            System.Threading.Thread.Sleep(100);
            karaoke.onlyClear();
            karaoke.scrollToItem(0);
            karaoke.setFocus();
            karaoke.selectItemByIndex(0);
        }
        /// <summary>
        /// REC has two meanings. While playing it stamps the row being sung with the engine's
        /// current position; while paused, with no keyboard or browser open, it toggles time mode
        /// for the selected row. It does nothing in shift mode and otherwise marks the lyrics as
        /// changed.
        /// </summary>
        protected override void keyRecPressed()
        {
            if (textLabelShift.isVisible()) return;
            if (headerForm.hasMoveSliderFocus()) headerForm.esc();
            base.keyRecPressed();
            chiediSalvataggio = true;

            Program.panel.LedRecording = Panel.LED_MODE.ON;
            // Updates are suspended while the row and its syllables are rewritten and resumed
            // after.
            if (!engine.isPause)
            {
                engine.suspendKaraoke(true);
                int index = engine.getCurrentKaraokeRow();

                if (index < engine.TextLines.Count)
                {
                    TEXT_EV t = (TEXT_EV)engine.TextLines[index];
                    
                    // MP3 positions are divided by 10 before storing, the inverse of the ×10 the
                    // MP3 saves use.
                    t.Tick = engine.getTick();
                    if (engine.isMp3)
                    {
                        t.Tick = (uint)t.Tick / 10;
                    }
                    engine.TextLines[index] = t;

                    bool puoModificare = false;
                    // Scanning backwards, the last entry of the row in list order gets the new
                    // stamp and offset 0x7f and earlier ones are removed. The scan stops at the
                    // first entry of an earlier row, which relies on SylEvents being ordered by
                    // row.
                    for (int i = engine.SylEvents.Count-1; i >= 0; i--)
                    {
                        if (((SYL_EV)engine.SylEvents[i]).row == (short)index)
                        {
                            if (puoModificare)
                            {
                                engine.SylEvents.RemoveAt(i);
                            }
                            else
                            {
                                SYL_EV s = (SYL_EV)engine.SylEvents[i];
                                s.Tick = engine.getTick();
                                if (engine.isMp3)
                                {
                                    s.Tick = (uint)s.Tick / 10;
                                }
                                s.offset = 0x7f;
                                engine.SylEvents[i] = s;
                                puoModificare = true;
                                engine.changeKaraokeRow(index, s, t, true);
                            }
                        }
                        else if (((SYL_EV)engine.SylEvents[i]).row <= (short)index)
                        {
                            break;
                        }
                    }
                // A row with no syllable entry gets a fresh one that is passed to
                // changeKaraokeRow; it is not added to SylEvents here.
                if (!puoModificare)
                    {
                        SYL_EV s = new SYL_EV();
                        s.Tick = engine.getTick();
                        s.row = (short)index;
                        if (engine.isMp3)
                        {
                            s.Tick = (uint)s.Tick / 10;
                        }
                        s.offset = 0x7f;
                        engine.changeKaraokeRow(index, s, t, true);
                    }
                }
                engine.suspendKaraoke(false);
            }
            else if (!keyboardForm.isVisible() && !browserForm.isVisible())
            {
                // A row whose syllable entry is unstamped (INF_FILTER) cannot enter time mode; the
                // press then only resumes karaoke updates and returns.
                if (!setTimeMode)
                {
                    for (int i = 0; i < engine.SylEvents.Count; i++)
                    {
                        if (((SYL_EV)engine.SylEvents[i]).row == karaoke.getSelectedItemIndex() && ((SYL_EV)engine.SylEvents[i]).Tick == engine.INF_FILTER)
                        {
                            engine.suspendKaraoke(false);
                            return;
                        }
                    }

                    Program.panel.LedRecording = Panel.LED_MODE.BIP;
                    int currClickedItem = karaoke.getSelectedItemIndex();
                    setTimeMode = true;
                    // Same slider placement as a tap in the timing column, with the y taken from
                    // the selected index.
                    int ypos = karaoke.getYItemByIndex(currClickedItem) + y0 + 43;
                    slider.setPos(347 + 303, ypos);
                    slider.setVisible(true);
                    slider.draw();
                }
                else
                {
                    Program.panel.LedRecording = Panel.LED_MODE.ON;
                    setTimeMode = false;
                    slider.setPos(1100, 1000);
                    slider.setVisible(false);
                    slider.draw();
                }
            }
        }

        /// <summary>
        /// Jumps playback to the selected row and resumes playing. It acts only while paused
        /// outside time mode, with a valid, stamped selection and engine.isPlaying set; it returns
        /// true in that paused state even when nothing moves, and false in other states.
        /// </summary>
        protected override Boolean keyGoToPressed()
        {
            Boolean ret = false;
            if (textLabelShift.isVisible())
            {
                return true;
            }
            if (base.keyGoToPressed())
                return true;
            if (engine.isPause && !setTimeMode)
            {
                ret = true;
                int selectedNow = karaoke.getSelectedItemIndex();
                base.keyGoToPressed();
                if (selectedNow == -1)
                    return ret;
                TEXT_EV t = (TEXT_EV)engine.TextLines[selectedNow];
                if (t.Tick == engine.INF_FILTER)
                {
                    return ret;
                }

                if (engine.isPlaying)
                {
                    if (engine.isMp3)
                    {
                        // MP3 seeks to tick × 10, the scale the saves use; MIDI seeks to the bar
                        // containing the row's tick.
                        engine.seekMp3Position = (int)t.Tick * 10;
                    }
                    else
                    {
                        engine.manualSelectedBar = engine.getBarBeat(t.Tick).Bar;
                    }
                    engine.MoveFast();
                    karaoke.setLastRow(karaoke.getSelectedItemIndex() - 1);
                    // keyPlayPressed finds the paused state and continues playback from the new
                    // position.
                    keyPlayPressed(); //player
                }
                Program.panel.LedEnter = Panel.LED_MODE.OFF;
                return ret;
            }
            return ret;
        }


        /// <summary>
        /// Enter, in order: base handling, applying an open shift, importing a file or entering a
        /// folder in the browser, and finally jumping to the selected stamped row without resuming
        /// playback as Go To does.
        /// </summary>
        protected override Boolean keyEnterPressed()
        {
            if (base.keyEnterPressed())
            {
                return true;
            }

            if (textLabelShift.isVisible())
            {
                shiftAll();
                return true;
            }

            if (browserForm.isVisible())
            {
                SongInfos si = (SongInfos)browserForm.getCurrentSelectedItem();
                if (si.type == EntryType.Directory)
                {
                    browserForm.enter();
                    return true;
                }
                // The text file is decoded with Encoding.Default.
                StreamReader sr = new StreamReader(browserForm.selectedItem.path, System.Text.Encoding.Default);
                short lineIndex = 0;
                // Import replaces all lyrics: both lists are cleared before the file is read.
                engine.TextLines.Clear();
                engine.SylEvents.Clear();

                string s = sr.ReadLine();
                while (s != null)
                {
                    if (s.Equals(""))
                    {
                        s = sr.ReadLine();
                        continue;
                    }
                    // Each file line is cut to 70 characters before the accent replacements, which
                    // can lengthen it again: "perché" becomes "perche'". Blank lines are skipped
                    // and use no row number.
                    if (s.Length > 70) s = s.Substring(0, 70);
                    s = s.Replace("à", "a'");
                    s = s.Replace("è", "e'");
                    s = s.Replace("ì", "i'");
                    s = s.Replace("ò", "o'");
                    s = s.Replace("ù", "u'");
                    s = s.Replace("é", "e'");
                   // splitWords breaks the line into pieces of whole words (see its rule below);
                   // each piece becomes its own row.
                   string[] ss= splitWords(s,39);
                   for (int j = 0; j < ss.Length; j++)
                   {
                   
                    TEXT_EV t = new TEXT_EV();
                    t.Text = ss[j] ; 
                    // Imported rows start unstamped: the text line and its one syllable entry both
                    // carry INF_FILTER, the syllable has offset 0, and its row is the running row
                    // counter lineIndex, not the file line number.
                    t.Tick = engine.INF_FILTER;
                    engine.TextLines.Add(t);

                    SYL_EV sy = new SYL_EV();
                    sy.offset = 0;
                    sy.row = lineIndex;
                    sy.Tick = engine.INF_FILTER;
                    engine.SylEvents.Add(sy);
                    lineIndex++;
                   }
                    s = sr.ReadLine();
                }
                sr.Close();
                karaoke.setItemsCount(engine.TextLines.Count);
                engine.ReloadText4Display(true, false);
                if (!engine.isPause)
                {
                    engine.DoRestart();
                }
                else
                {
                    karaoke.setFocus();
                    karaoke.selectItemByIndex(0);
                }
                browserForm.Hide();
                importTxtBtn.setState(GUIButton.States.DEFAULT);
                importTxtBtn.draw();
                return true;
            }
            // Jump to the selected row when paused outside time mode; unstamped rows are ignored.
            int index = karaoke.getSelectedItemIndex();
            if (engine.isPause && !setTimeMode && index != -1)
            {
                TEXT_EV t = (TEXT_EV)engine.TextLines[index];
                if (t.Tick == engine.INF_FILTER)
                {
                    return true;
                }

                if (engine.isPlaying)
                {
                    if (engine.isMp3)
                    {
                        engine.seekMp3Position = (int)t.Tick * 10;
                    }
                    else
                    {
                        engine.manualSelectedBar = engine.getBarBeat(t.Tick).Bar;
                    }
                    // MoveFast is followed by a wait in 10 ms steps until the engine stops
                    // jumping, so the list is rearranged only once the new position holds.
                    engine.MoveFast();
                    while (engine.IsJumping) System.Threading.Thread.Sleep(10);
                    karaoke.setLastRow(karaoke.getSelectedItemIndex() - 1);
                    karaoke.jumped = true;
                    karaoke.selectItemByIndex(-1);
                    karaoke.removeFocus();
                    karaoke.disableMouseDownEventKaraokeEdit();
                    karaoke.scrollToItem(karaoke.getSelectedItemIndex() - 2);
                    Program.panel.LedEnter = Panel.LED_MODE.OFF;
                }
            }
            return true;
        }
        /// <summary>
        /// Function for split larges sentences
        /// </summary>
        /// <param name="sentence"></param>
        /// <param name="partLength"></param>
        /// <returns></returns>
        string[] splitWords(String sentence, int partLength){
            // Splits on single spaces and fills each piece greedily: a word joins the current
            // piece when the piece length plus the word length, not counting the joining space, is
            // below partLength. A word that does not fit starts a new piece unbroken, so a first
            // word of partLength characters or more emits an empty piece ahead of it.
            String[] wordsArray = sentence.Split(' ');
            ArrayList parts = new ArrayList();
            String currentstring = string.Empty;
            int i = 0;
            foreach (String word in wordsArray)
            {
                // With partLength 39, a 30-character piece takes an 8-character word (30 + 8 = 38)
                // and grows to 39 characters with the space, but not a 9-character one.
                if (currentstring.Length + word.Length < partLength)
                {
                    currentstring += string.IsNullOrEmpty(currentstring) ? word : " " + word;
                }
                else
                {
                    parts.Add(currentstring);
                    currentstring = word;
                    i++;
                }
            }
            // The last piece is added even when empty, so an empty sentence yields one empty
            // piece.
            parts.Add(currentstring);
            return (string[]) parts.ToArray(typeof(string));
        }
        /// <summary>
        /// Leaves time mode, then, if chiedi is true, asks whether and in which format to save.
        /// Saving pauses playback, turns ReloadAtStop off so the stop inside the savers does not
        /// reload, writes the file, and for MP3 reloads the song from the info taken before the
        /// dialog. Failure keeps the unsaved flag and shows an error.
        /// </summary>
        private void askSave(Boolean chiedi)
        {
            if (setTimeMode)
            {
                keyRecPressed();
            }
            if (chiedi)
            {
                SongInfos si = Program.CurrentSongInfo;

                saveBox.ShowModal("Do you want to save changes?", "SAVE FILE", "SAVE IN LYRICS FORMAT", "SAVE IN MIDERIO FORMAT");
                if (saveBox.result)
                {
                    engine.ReloadAtStop = false;
                    karaoke.removeFocus();
                    if (!engine.isPause)
                    {
                        engine.DoPause();
                    }
                    System.Threading.Thread.Sleep(200);

                    Program.activityIndicator.Show();
                    bool saved;
                    // Type 0 selects the std savers; any other value selects the Miderio savers.
                    if (saveBox.getTipo() == 0)
                    {
                        if (engine.isMp3)
                        {
                            saved = saveMp3Std();
                            // The MP3 savers stop the engine to swap the file, so the remembered
                            // path and song info are put back and playback started again with no
                            // selection.
                            engine.actualPath = si.path;
                            Program.CurrentSongInfo = si;
                            headerForm.SetInfos(Program.CurrentSongInfo);
                            engine.DoPlay();
                            karaoke.selectItemByIndex(-1);
                        }
                        else
                            saved = saveMidiStd();
                    }
                    else
                    {
                        if (engine.isMp3)
                        {
                            saved = saveMp3Miderio();
                            engine.actualPath = si.path;
                            Program.CurrentSongInfo = si;
                            headerForm.SetInfos(Program.CurrentSongInfo);
                            engine.DoPlay();
                            karaoke.selectItemByIndex(-1);
                        }
                        else
                            saved = saveMidiMiderio();
                    }
                    Program.activityIndicator.Hide();
                    // Enabled after the attempt because the savers create the .bak copy when none
                    // exists.
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
                    // A failed save keeps the changes marked unsaved, so leaving asks again.
                    chiediSalvataggio = !saved;
                    if (!saved)
                        messageBox.ShowModal("Error", "Unable to save file!\nPlease check the free memory\n on disk and try again", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    engine.ReloadAtStop = true;
                    if (engine.isPause)
                    {
                        karaoke.setFocus();
                        // Paused: selects three rows below the first visible one and re-enables
                        // taps.
                        karaoke.selectItemByIndex(karaoke.getFirstVisibleIndex() + 3);
                        karaoke.enableMouseDownEvent();
                    }
                }
                else
                {
                    //se annullato
                    if (engine.isPause)
                        karaoke.setFocus();
                }
            }
        }
        /// <summary>
        /// Acts only while the main bar's delete button is in its default state.
        /// </summary>
        protected override void keyDeletePressed()
        {
            if (mainBarForm.ButtonGetState(PanelTouch.virtualKey.KDELETE) == GUIButton.States.DEFAULT)
            {
                deleteRow();
            }
        }
        /// <summary>
        /// Deletes the selected row while paused outside time mode. That row's syllable entries are
        /// removed and entries of later rows are renumbered down by one, keeping row numbers
        /// aligned with TextLines: rows [1,2,2,3] with row 2 deleted become [1,2]. Any exception is
        /// swallowed; a selection of -1 makes the first RemoveAt throw before anything changes.
        /// </summary>
        private void deleteRow()
        {
            try
            {
                if (engine.isPause && !setTimeMode)
                {
                    engine.TextLines.RemoveAt(karaoke.getSelectedItemIndex());
                    chiediSalvataggio = true;

                    for (int i = engine.SylEvents.Count - 1; i >= 0; i--)
                    {
                        if (((SYL_EV)engine.SylEvents[i]).row == karaoke.getSelectedItemIndex())
                        {
                            engine.SylEvents.RemoveAt(i);
                            continue;
                        }
                        if (((SYL_EV)engine.SylEvents[i]).row > karaoke.getSelectedItemIndex())
                        {
                            SYL_EV s = (SYL_EV)engine.SylEvents[i];
                            s.row--;
                            engine.SylEvents[i] = s;
                        }
                    }
                    engine.deleteKaraokeRow(karaoke.getSelectedItemIndex());
                    // Lists under 10 rows are cleared and scrolled again, and the same index
                    // reselected, which now holds the row after the deleted one.
                    if (engine.TextLines.Count < 10)
                    {
                        int corrente = karaoke.getSelectedItemIndex();
                        karaoke.onlyClear();
                        int emptyvalue = engine.getCurrentKaraokeRow();
                        karaoke.scrollToItem(emptyvalue);
                        karaoke.selectItemByIndex(corrente);
                    }

                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Any main bar key first closes an open shift without applying it. Keys that leave the
        /// form (EXIT EDIT, EDIT MARKER, EDIT SONG) ask to save only after a change, while SAVE
        /// asks every time.
        /// </summary>
        protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
        {
            if (headerForm.hasMoveSliderFocus()) headerForm.esc();
            if (textLabelShift.isVisible())
            {
                textLabelShift.setVisible(false);
                textLabelShift.draw();
                slider.setVisible(false);
                slider.draw();
                shiftBtn.setState(GUIButton.States.DEFAULT);
                shiftBtn.draw();
                if (engine.isPause)
                {
                    Program.panel.LedEnter = Panel.LED_MODE.ON;
                }
                else
                {
                    Program.panel.LedEnter = Panel.LED_MODE.OFF;
                }
            }
            switch (e.Code)
            {
                case PanelTouch.virtualKey.KMENU:                                        //altro\menu
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.SELECTED);
                    askSave(true);
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.DEFAULT);
                    break;
                case PanelTouch.virtualKey.KMIXER:
                    // Marker editing is refused for .MF3, .MF4 and .MF5 files; upper-casing the
                    // extension makes the check ignore case.
                    string ext = System.IO.Path.GetExtension(engine.playPath).ToUpper();
                    if (ext == ".MF3" || ext == ".MF4" || ext == ".MF5")
                    {
                        messageBox.ShowModal("Warning", "Unable to edit markers for MF3, MF4 and MF5 files",
                         MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                        return;
                    }
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.SELECTED);
                    askSave(chiediSalvataggio);
                    Hide();
                    Program.showEditMarkerForm();
                    break;
                // RESTORE: after confirmation the song file is replaced by its .bak copy, which is
                // moved rather than copied, so the copy is used up and the button stays disabled
                // until a save creates a new one.
                case PanelTouch.virtualKey.KADD2ONTHEFLY:
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.SELECTED);
                    SongInfos si = Program.CurrentSongInfo;
                    if (setTimeMode)
                    {
                        keyRecPressed();
                    }
                    if (System.IO.File.Exists(engine.playPath + ".bak"))
                    {
                        messageBox.ShowModal("Restore Song", "Restore the original song lyrics,\nare you sure?",
                         MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
                        if (messageBox.result)
                        {
                            engine.ReloadAtStop = false;
                            engine.DoPause();
                            // W_LCD serves as the millisecond count for this sleep.
                            System.Threading.Thread.Sleep(W_LCD);

                            Program.activityIndicator.Show();
                            engine.DoStop();
                            // Stops, then polls every 100 ms until the engine reports not playing
                            // and the file opens exclusively, before deleting it.
                            while (engine.isPlaying || IsFileLocked(engine.playPath))
                                System.Threading.Thread.Sleep(100);
                            System.IO.File.Delete(engine.playPath);
                            System.IO.File.Move(engine.playPath + ".bak", engine.playPath);
                            engine.actualPath = si.path;
                            Program.CurrentSongInfo = si;
                            engine.DoPlay();
                            karaoke.selectItemByIndex(-1);
                            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
                            engine.ReloadAtStop = true;
                        }
                        else
                            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
                    }
                    // The unsaved flag is cleared whether or not a restore took place.
                    chiediSalvataggio = false;
                    Program.activityIndicator.Hide();
                    break;
                // Time mode is left first because deleteRow does nothing while it is on.
                case PanelTouch.virtualKey.KDELETE:
                    if (setTimeMode)
                        keyRecPressed();
                    deleteRow();
                    break;
                case PanelTouch.virtualKey.KCHORDS: //chords in edit
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.SELECTED);
                    askSave(chiediSalvataggio);
                    Hide();
                    Program.showEditSongForm();
                    break;
                // Opens the browser at full size with the delete key off; ignored when the browser
                // is already open or time mode is on.
                case PanelTouch.virtualKey.KSEL_FX_PAGE:
                    if (browserForm.isVisible() || setTimeMode) break;
                    browserForm.Show();
                    browserForm.library_setHalfScreen(false);
                    mainBarForm.DeleteKey(false);
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.SELECTED);
                    break;
                case PanelTouch.virtualKey.KLIBRARY:
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);
                    askSave(chiediSalvataggio);
                    Hide();
                    Program.showMainForm();
                    break;
            }
        }


        /// <summary>
        /// XORs one byte with the current key, then advances the key by 19 modulo 256: 115, 134,
        /// 153, … 248, 11. XOR undoes itself, so the same routine decodes data encoded from the
        /// same starting key.
        /// </summary>
        private byte CryptByte(byte c)
        {
            byte ret = (byte)(c ^ cryptValue);
            cryptValue += 19;
            return ret;
        }

        /// <summary>
        /// Returns the index of the last byte of the first match, not its first, or -1. Each
        /// character is compared with one byte, so the string has to be plain ASCII.
        /// </summary>
        private int searchInBuffer(byte[] buffer, string matchString)
        {
            int key_index = 0;
            for (int i = 0; i < buffer.Length; i++)
            {
                if (matchString[key_index] == buffer[i])
                {
                    key_index++;
                    if (key_index == matchString.Length)
                        return i;
                }
                else
                    key_index = 0;
            }
            return -1;
        }

        /// <summary>
        /// Decodes a lyric block from buffer, starting 8 bytes after n, and rebuilds it in mp3_txt
        /// as begin marker, five-digit payload length, payload, six-digit total and end marker,
        /// zero-filling the rest. Returns false when the decoded data has no end marker.
        /// </summary>
        private bool convMP3_txt(byte[] buffer, int n, ref byte[] mp3_txt)
        {
            int j = 0;


            bool inBkts = false;
            byte[] uncrypt = new byte[65536];

            string searchString = TAG_END;
            string carat = "";
            bool header = true;

            cryptValue = 115;  //typical start crypt value
            // startsCrypted records whether the first raw byte is '('; cryptEnable takes that
            // value at the start of each line whose first byte decodes to '[' followed by a digit,
            // and is cleared at each line end.
            bool startsCrypted = (buffer[n + 8] == '(');

            for (int i = n + 8; i < buffer.Length; i++)
            {
                byte xorro = buffer[i];
                // The raw byte is compared with '[' encoded under the current key, and the peek
                // decodes the next byte with the key CryptByte will use next, current + 19.
                if (buffer[i] == ('[' ^ cryptValue))
                {
                    if (header)
                    {
                        if (i + 1 < buffer.Length)
                        {
                            byte t = (byte)(buffer[i + 1] ^ (byte)(cryptValue + 19));
                            if (t >= '0' && t <= '9')
                                cryptEnable = startsCrypted;
                        }
                        else
                            cryptEnable = startsCrypted;
                    }
                }
                header = false;
                // Every byte goes through CryptByte whatever cryptEnable holds, so the key
                // advances once per input byte and uncrypt receives the decoded stream.
                xorro = CryptByte(buffer[i]);



                if (xorro == '[')
                    inBkts = true;
                else
                    if (xorro == ']')
                        inBkts = false;
                // Zero bytes are dropped. Bytes inside brackets are kept as well, but a line feed
                // re-arms the header check only when it occurs outside brackets.
                if (!inBkts && xorro != 0)
                {
                    uncrypt[j++] = xorro;
                    carat += (char)xorro;
                    if (xorro == 0x0A)
                    {
                        header = true;
                        cryptEnable = false;
                        carat = "";

                    }
                }
                else
                    if (xorro != 0)
                    {
                        uncrypt[j++] = xorro;
                        carat += (char)xorro;
                    }
            }


            searchString = TAG_END;
            j = searchInBuffer(uncrypt, searchString);

            if (j < 0)
                return false;


            // j is the index of the last character of the 9-character end marker, so j - 9 - 5 = j
            // - 14 is where the six-digit size before it starts, and only bytes before that are
            // payload. With the marker starting at 100, j is 108 and 94 payload bytes are kept.
            int n2 = j - searchString.Length - 5;

            string s = String.Format("{0:00000}", n2);

            string mark = TAG_BEGIN + s;

         

            int i2;
            for (i2 = 0; i2 < mark.Length; i2++)
            {
                mp3_txt[i2] = (byte)mark[i2];
            }

            int i3 = i2;
            for (n = 0; n < j - searchString.Length - 5; n++)
            {
                mp3_txt[i3] = uncrypt[n];
                i3++;
            }

            mark = "";
            // The total counts bytes up to the first zero in mp3_txt, i.e. the 24-character begin
            // marker, five digits and payload when the buffer is zero past them: 29 + 94 gives
            // 000123.
            for (n = 0; mp3_txt[n] != 0; n++)
            {
                mark += (char)mp3_txt[n];
            }

            s = String.Format("{0:000000}", mark.Length);

            mark = s + TAG_END;

            int i4;

            for (i4 = 0; i4 < mark.Length; i4++)
            {
                mp3_txt[i3] = (byte)mark[i4];
                i3++;
            }

            // Everything after the end marker is zeroed to the end of mp3_txt.
            for (; i3 < mp3_txt.Length; i3++)
            {
                mp3_txt[i3] = (byte)0;
            }
            return true;
        }
        /// <summary>
        /// Formats a millisecond count as [mm:ss.cc], truncating to hundredths: 83456 becomes
        /// [01:23.45]. Minutes of 100 or more take three digits.
        /// </summary>
        private String millisToString(UInt32 millis)
        {
            UInt32 min = millis / 60000;
            UInt32 sec = (millis % 60000) / 1000;
            UInt32 ctc = ((millis % 60000) % 1000) / 10;
            String line;
            if (min < 10)
                line = "[0" + min + ":";
            else
                line = "[" + min + ":";
            if (sec < 10)
                line += "0" + sec + ".";
            else
                line += sec + ".";
            if (ctc < 10)
                line += "0" + ctc + "]";
            else
                line += ctc + "]";
            return line;
        }
        /// <summary>
        /// Same decoding and rebuilding as convMP3_txt, for the color block with the color begin
        /// and end markers.
        /// </summary>
        private bool convMP3Color_txt(byte[] buffer, int n, ref byte[] mp3_txt)
        {
            int j = 0;


            bool inBkts = false;
            byte[] uncrypt = new byte[65536];

            string searchString = TAG_END_COLOR;
            string carat = "";
            bool header = true;

            cryptValue = 115;  //typical start crypt value
            // The key restarts at 115 for the color block as well, matching saveMp3Miderio, which
            // resets the key before encoding each block separately.
            bool startsCrypted = (buffer[n + 8] == '(');

            for (int i = n + 8; i < buffer.Length; i++)
            {
                byte xorro = buffer[i];
                if (buffer[i] == ('[' ^ cryptValue))
                {
                    if (header)
                    {
                        if (i + 1 < buffer.Length)
                        {
                            byte t = (byte)(buffer[i + 1] ^ (byte)(cryptValue + 19));
                            if (t >= '0' && t <= '9')
                                cryptEnable = startsCrypted;
                        }
                        else
                            cryptEnable = startsCrypted;
                    }
                }
                header = false;
                xorro = CryptByte(buffer[i]);



                if (xorro == '[')
                    inBkts = true;
                else
                    if (xorro == ']')
                        inBkts = false;
                if (!inBkts && xorro != 0)
                {
                    uncrypt[j++] = xorro;
                    carat += (char)xorro;
                    if (xorro == 0x0A)
                    {
                        header = true;
                        cryptEnable = false;
                        carat = "";

                    }
                }
                else
                    if (xorro != 0)
                    {
                        uncrypt[j++] = xorro;
                        carat += (char)xorro;
                    }
            }


            searchString = TAG_END_COLOR;
            j = searchInBuffer(uncrypt, searchString);

            if (j < 0)
                return false;


            int n2 = j - searchString.Length - 5;

            string s = String.Format("{0:00000}", n2);

            
            string mark = TAG_BEGIN_COLOR + s;
            

            int i2;
            for (i2 = 0; i2 < mark.Length; i2++)
            {
                mp3_txt[i2] = (byte)mark[i2];
            }

            int i3 = i2;
            for (n = 0; n < j - searchString.Length - 5; n++)
            {
                mp3_txt[i3] = uncrypt[n];
                i3++;
            }

            mark = "";
            for (n = 0; mp3_txt[n] != 0; n++)
            {
                mark += (char)mp3_txt[n];
            }

            s = String.Format("{0:000000}", mark.Length);

            mark = s + TAG_END_COLOR;

            int i4;
            
            for (i4 = 0; i4 < mark.Length; i4++)
            {
                mp3_txt[i3] = (byte)mark[i4];
                i3++;
            }

            for (; i3 < mp3_txt.Length; i3++)
            {
                mp3_txt[i3] = (byte)0;
            }
            return true;
        }

        /// <summary>
        /// Returns only the audio: drops a leading ID3v2 tag together with anything before the
        /// first frame sync, then cuts at an earlier lyric block and, in one case, at a trailing
        /// TAG. Positions in the decoded string are used as byte offsets, which holds when
        /// Encoding.Default maps each byte to one character.
        /// </summary>
        private byte[] clearMp3(byte[] b)
        {
            Encoding myEnc = Encoding.Default;
            string st = myEnc.GetString(b, 0, b.Length);
            int p = st.IndexOf("ID3");
            Byte[] ret;
            if (p == 0)
            {
                //id3 tag exists
                int dim = b[9];
                // ID3v2 sizes are syncsafe: bytes 6 to 9 carry 7 bits each, plus the 10-byte
                // header. Bytes 0, 0, 2, 1 give 2 * 128 + 1 + 10 = 267.
                dim += b[8] * (int)Math.Pow(2, 7);
                dim += b[7] * (int)Math.Pow(2, 14);
                dim += b[6] * (int)Math.Pow(2, 21);
                dim += 10;
                Boolean started = false;
                int posIniziale = 0;
                ret = new Byte[b.Length - dim];
                for (int i = dim; i < b.Length - 1; i++)
                {
                    // Audio starts at the first 0xFF followed by 0xFA, 0xFB, 0xF2 or 0xF3 after
                    // the tag; ret is reallocated to the length from there and earlier bytes are
                    // dropped.
                    if (i < b.Length - 1 && b[i] == 0xff && (b[i + 1] == 0xfa || b[i + 1] == 0xfb || b[i + 1] == 0xf2 || b[i + 1] == 0xf3))
                    {
                        if (!started)
                        {
                            ret = new Byte[b.Length - i];
                            posIniziale = i;
                            ret[i - posIniziale] = b[i];
                            started = true;
                            continue;
                        }
                    }
                    if (started)
                    {
                        ret[i - posIniziale] = b[i];
                    }
                }
            }
            else
            {
                ret = b;
            }
            st = myEnc.GetString(ret, 0, ret.Length);
            // An earlier saved lyric block is found by the begin marker minus its last five
            // characters, and everything from there on is cut.
            string searchString = TAG_BEGIN.Substring(0, TAG_BEGIN.Length - 5);
            p = st.IndexOf(searchString);
            Byte[] ret1;
            if (p != -1)
            {
                ret1 = new Byte[p];
                for (int i = 0; i < p; i++)
                {
                    ret1[i] = ret[i];
                }
            }
            else
            {
                ret1 = ret;
            }
            int posTag;
            if (st.Length > 128)
            {
                searchString = TAG;
                posTag = st.IndexOf(searchString, st.Length - 128);
                // A TAG within the last 128 characters causes a cut only when a lyric block was
                // found after it; with no lyric block p is -1 and the data is kept as it is.
                if (p > posTag && posTag != -1)
                {
                    //in file con TAG
                    ret = new Byte[posTag];
                    for (int i = 0; i < posTag; i++)
                    {
                        ret[i] = ret1[i];
                    }
                }
                else
                {
                    ret = ret1;
                }
            }
            else
            {
                ret = ret1;
            }
            return ret;
        }

        /// <summary>
        /// Rewrites the MP3 in place as an updated ID3 tag, the cleaned audio and a plain lyric
        /// block with one [mm:ss.cc] line per text row. It writes to a .temp file first and swaps
        /// it in only once the player has released the song; a read failure or any exception
        /// returns false.
        /// </summary>
        public bool saveMp3Std()
        {
            string la;
            string las;
            string lac;
            TEXT_EV t;
            SYL_EV s = new SYL_EV();
            int j;
            int lastposSyl = 0;
            byte[] buf = null, ret = null;
            Encoding myEnc = Encoding.Default;
            engine.DoPause();
            try
            {
                Program.removeFileReadOnlyFlag(engine.playPath);
                MyFileStream fis = new MyFileStream(engine.playPath, FileMode.Open, FileAccess.Read);
                fis.ReadAllFile(ref ret);
                fis.Close();
            }
            catch
            {
                return false;
            }
            ret = clearMp3(ret);
            Mp3RW mrw = new Mp3RW();
            mrw.loadHeader(ret);
            mrw.setArtist(Program.CurrentSongInfo.interprete);
            mrw.setAuthor(Program.CurrentSongInfo.autore);
            mrw.setGenre(Program.CurrentSongInfo.genere);
            mrw.setTitle(Program.CurrentSongInfo.titolo);
            buf = mrw.getId3Bytes();
            la = "";
            for (int i = 0; i < engine.TextLines.Count; i++)
            {
                t = (TEXT_EV)engine.TextLines[i];
                // SylEvents is scanned forward from the last match, so it must be ordered by row.
                // A row takes its first syllable's stamp; if the next entry belongs to a later
                // row, or the list ends, the row's own tick is used. With no syllable entries at
                // all, no line is written.
                for (j = lastposSyl; j < engine.SylEvents.Count; j++)
                {
                    s = (SYL_EV)engine.SylEvents[j];
                    if (s.row == i)
                    {
                        lastposSyl = j;
                        // Syllable stamps are moved back 20 ticks before the ×10 scale: a stamp of
                        // 1520 with blank_mSec 0 gives 15000, written as [00:15.00].
                        la += millisToString(((s.Tick - 20) * 10) + (uint)engine.soundBoard.currentMp3.Mp3Control.blank_mSec) + t.Text + "\r\n";
                        break;
                    }
                    else if (s.row > i)
                    {
                        la += millisToString(((t.Tick) * 10) + (uint)engine.soundBoard.currentMp3.Mp3Control.blank_mSec) + t.Text + "\r\n";
                        break;
                    }
                    else if (j == engine.SylEvents.Count - 1)
                    {
                        la += millisToString(((t.Tick) * 10) + (uint)engine.soundBoard.currentMp3.Mp3Control.blank_mSec) + t.Text + "\r\n";
                        break;
                    }
                }
            }
            // Last five digits of the text length with leading zeros: 123 becomes 00123.
            las = ("00000"+la.Length);
            las = las.Substring(las.Length - 5);
            // Total adds the 24-character begin marker and those five digits: 123 + 29 = 152,
            // written as 000152.
            lac = ("000000" + (la.Length + (TAG_BEGIN.Length + 5)));
            lac = lac.Substring(lac.Length - 6);
            try
            {

                // The copy is made only when none exists, so it keeps the file as it was before
                // the first save.
                if (!File.Exists(engine.playPath + ".bak"))
                {
                    File.Copy(engine.playPath, engine.playPath + ".bak");
                }

                MyFileStream fs = new MyFileStream(engine.playPath + ".temp", FileMode.OpenOrCreate, FileAccess.Write);
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    writer.Write(buf);
                    writer.Write(ret);
                    // Layout: tag bytes, cleaned audio, then begin marker, five-digit size,
                    // lyrics, six-digit size and end marker.
                    writer.Write(myEnc.GetBytes(TAG_BEGIN + las + la + lac + TAG_END));
                }
                fs.Close();

                // The engine is stopped only after the .temp file is complete.
                engine.DoStop();
                // Waits until the player has released the file, up to 10 s; a file still held
                // then, or missing, fails the save.
                int tries = 0;
                while (engine.isPlaying || IsFileLocked(engine.playPath))
                {
                    if (++tries > 100 || !File.Exists(engine.playPath)) return false;
                    System.Threading.Thread.Sleep(100);
                }
                // Delete then Move puts the .temp file in the song's place.
                File.Delete(engine.playPath);
                File.Move(engine.playPath + ".temp", engine.playPath);


            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Keeps a one-time .bak copy and rewrites the MIDI file in place with a lyrics-format text
        /// track.
        /// </summary>
        private Boolean saveMidiStd()
        {
            if (!File.Exists(engine.playPath + ".bak"))
            {
                File.Copy(engine.playPath, engine.playPath + ".bak");
            }
            String Destination = engine.playPath;
            return saveMidi(false, Destination);
        }
        /// <summary>
        /// Same as saveMidiStd but with the Miderio text track.
        /// </summary>
        public Boolean saveMidiMiderio()
        {
            if (!File.Exists(engine.playPath + ".bak"))
            {
                File.Copy(engine.playPath, engine.playPath + ".bak");
            }
            String Destination = engine.playPath;
            return saveMidi(true, Destination);
        }
        /// <summary>
        /// Rewrites the MP3 in place with two XOR-encoded blocks, one for text rows and one for
        /// syllable stamps, added to mrw before getId3Bytes so they are written ahead of the audio.
        /// Reading, backup, .temp write and swap follow saveMp3Std.
        /// </summary>
        public bool saveMp3Miderio()
        {
            string la;
            string laColori;
            string las;
            string lac;

            string las1;
            string lac1;

            TEXT_EV t;
            SYL_EV s;

            byte[] buf = null, ret = null;
            Encoding myEnc = Encoding.Default;
            engine.DoPause();
            try
            {
                Program.removeFileReadOnlyFlag(engine.playPath);
                MyFileStream fis = new MyFileStream(engine.playPath, FileMode.Open, FileAccess.Read);
                fis.ReadAllFile(ref ret);
                fis.Close();
            }
            catch
            {
                return false;
            }
            ret = clearMp3(ret);
            Mp3RW mrw = new Mp3RW();
            mrw.loadHeader(ret);
            mrw.setArtist(Program.CurrentSongInfo.interprete);
            mrw.setAuthor(Program.CurrentSongInfo.autore);
            mrw.setGenre(Program.CurrentSongInfo.genere);
            mrw.setTitle(Program.CurrentSongInfo.titolo);

            la = "";

            for (int i = 0; i < engine.TextLines.Count; i++)
            {
                t = (TEXT_EV)engine.TextLines[i];
                // Text rows use only their own ticks, scaled by 10 plus blank_mSec, unlike
                // saveMp3Std, which prefers the first syllable's stamp.
                la += millisToString((t.Tick * 10) + (uint)engine.soundBoard.currentMp3.Mp3Control.blank_mSec) + t.Text + "\r\n";
            }
            laColori = "";
            for (int i = 0; i < engine.SylEvents.Count; i++)
            {
                s = (SYL_EV)engine.SylEvents[i];
                // One line per syllable entry: its time and its offset as three digits, so 0x7f is
                // written as 127 and an imported 0 as 000.
                laColori += millisToString((s.Tick * 10) + (uint)engine.soundBoard.currentMp3.Mp3Control.blank_mSec) + String.Format("{0:000}", s.offset) + "\r\n";
            }

            cryptValue = 115;  //typical start crypt value
            // Each block is encoded from a fresh key of 115, the start the decoders use.
            byte[] b = myEnc.GetBytes(la);
            byte[] s1 = new byte[b.Length];
            int j;
            for (j = 0; j < s1.Length; j++)
            {
                s1[j] = CryptByte(b[j]);
            }

            cryptValue = 115;  //typical start crypt value
            byte[] b1 = myEnc.GetBytes(laColori);
            byte[] s2 = new byte[b1.Length];
            for (j = 0; j < s2.Length; j++)
            {
                s2[j] = CryptByte(b1[j]);
            }

            // These sizes count encoded bytes, not characters; las1 and lac1 belong to the text
            // block, las and lac to the color block.
            las1 = ("00000" + s1.Length);
            las1 = las1.Substring(las1.Length - 5);
            lac1 = ("000000" + (s1.Length + (TAG_BEGIN.Length + 5)));
            lac1 = lac1.Substring(lac1.Length - 6);

            las = ("00000" + s2.Length);
            las = las.Substring(las.Length - 5);
            lac = ("000000" + (s2.Length + (TAG_BEGIN_COLOR.Length + 5)));
            lac = lac.Substring(lac.Length - 6);

            // 512 zero bytes go in ahead of the blocks.
            mrw.addBytes(new Byte[512]);

            mrw.addBytes(myEnc.GetBytes(TAG_BEGIN + las1 + "\r\n"));
            mrw.addBytes(s1);
            // The literal equals TAG_END's text plus a line break; the color block instead ends
            // with TAG_END_COLOR and no break.
            mrw.addBytes(myEnc.GetBytes(lac1 + "LYRICS200\r\n"));

            mrw.addBytes(myEnc.GetBytes(TAG_BEGIN_COLOR + las + "\r\n"));
            mrw.addBytes(s2);
            mrw.addBytes(myEnc.GetBytes(lac + TAG_END_COLOR));

            buf = mrw.getId3Bytes();

            try
            {

                if (!File.Exists(engine.playPath + ".bak"))
                {
                    File.Copy(engine.playPath, engine.playPath + ".bak");
                }

                MyFileStream fs = new MyFileStream(engine.playPath + ".temp", FileMode.OpenOrCreate, FileAccess.Write);
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    writer.Write(buf);
                    writer.Write(ret);
                }
                fs.Close();
                engine.DoStop();
                int tries = 0;
                while (engine.isPlaying || IsFileLocked(engine.playPath))
                {
                    if (++tries > 100 || !File.Exists(engine.playPath)) return false;
                    System.Threading.Thread.Sleep(100);
                }
                File.Delete(engine.playPath);
                File.Move(engine.playPath + ".temp", engine.playPath);


            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the MIDI file, normalizes it through ExtractInterface, builds a text track from
        /// TextLines and SylEvents, and overwrites path with the normalized sequence followed by
        /// that track. When normalization returns a negative length the file is left as it was.
        /// </summary>
        private Boolean saveMidi(Boolean isMideRioFormat, String path)
        {
            byte[] theMidiData = null;
            try
            {
                Program.removeFileReadOnlyFlag(path);
                MyFileStream fis = new MyFileStream(path, FileMode.Open, FileAccess.Read);
                fis.ReadAllFile(ref theMidiData);
                fis.Close();
            }
            catch
            {
                return false;
            }
            int n = ExtractInterface.NormalizeSequenceCutEvent(theMidiData, theMidiData.Length,false,true);
            byte[] normData = ExtractInterface.normalizedBuffer;

            if (n >= 0)
            {
                int mf1textSize;
                byte[] mf1Text;
                if (isMideRioFormat)
                {
                    mf1textSize = MidiTextWriter.CreateMideRioTxtMidiTrk(engine.TextLines, engine.SylEvents, out mf1Text);
                }
                else
                {
                    mf1textSize = MidiTextWriter.CreateLyricsTxtMidiTrk(engine.TextLines, engine.SylEvents, out mf1Text);
                }
                // Unlike the MP3 savers, the original is deleted before the new data is written,
                // with no .temp step.
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);

                MyFileStream fs = new MyFileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
                // PATCH il file generato dalla normalizzazione pone il nTracks a 1 visto che i tempi non ci sono e il cut taglia il flag a 0 pur avendo una traccia
                // quindi per ! ma dovuto ad un problema del Cut va ripristinato il flag da 0 a 1
                normData[9]++;
                normData[11]++;
                // FIn qui è stato scritto il codice che converte il flag nTracks da 0 a 1

                // il metodo e' proprio la writemidi modificata per scrivere il nuovo file...
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    // In the standard MIDI header, bytes 8-9 hold the format and 10-11 the track
                    // count, big-endian, so the two increments above raise the low byte of each by
                    // one; a track count of 1 becomes 2, counting the text track written next.
                    writer.Write(normData, 0, n);
                    writer.Write(mf1Text, 0, mf1textSize);
                }
                fs.Close();
            }
            return true;
        }
    }
}
