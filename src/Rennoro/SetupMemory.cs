/*
 * Builds and runs a database-maintenance setup view: a backing panel, three column headings and
 * four buttons are laid out on a three-row, three-column grid and created hidden. showComponents
 * makes them visible and attaches the mouse-down handlers, and hideComponents hides them and
 * detaches the handlers again. The rebuild and delete handlers ask for confirmation through the
 * message box given to setMsgBox, stop Program.engine, and then call the matching Program database
 * routine. The export handler checks for a removable drive, asks for TXT or CSV format, and writes
 * Program's export text to the next unused numbered file.
 */
using GUI;

namespace Rennoro
{
    class SetupMemory : GUI.GUIView
    {
        #region Variabili interne 

        // initializeComponents()
        int x0 = 507;
        int x0_btn = 10;
        int zLevel = 1;

        int y_off = 9;
        /// <summary>
        /// Top edge of the panel, computed in initializeComponents; the row helper depends on it,
        /// so it must be set before that helper is called.
        /// </summary>
        int y0;

        int h_row = 41;
        int h_field = 22;
        int h_panel = 41;

        int w_panel = 180;

        int wBtn = 150;
        int hBtn = 37;

        uint backColor_panel = GUI.GraphicLib.RGB(0xFF, 0xB6, 0x00);
        uint backColor_field = GUI.GraphicLib.RGB(0xFF, 0xFF, 0xFF);
        uint foreColor_panel = GUI.GraphicLib.RGB(0xFF, 0xFF, 0xFF);
        uint foreColor_field = GUI.GraphicLib.RGB(0x1B, 0x18, 0x36);

        // Font Titillium Maps
        string fontName = "TitilliumMaps26L-750wt";

        /// <summary>
        /// Passed as the display argument to every component's init call; it is never assigned in
        /// this class, so it keeps the default byte value.
        /// </summary>
        private byte display;

        #endregion

        #region Interfaccia

        /// <param name="row">Row</param>
        private int getFieldYFromRow(int row)
        {
            // Row 0 sits y_off below the panel top, and each later row is h_row lower. With y0 =
            // 118 the rows start at 127, 168 and 209.
            return y0 + y_off + row * h_row;
        }

        /// <param name="col">Colonna</param>
        private int getFieldXFromCol(int col)
        {
            // Column offsets split w_panel into thirds plus a 10-pixel margin. With x0 = 169 and
            // w_panel = 510, column 0 is at 179, column 1 at 349 (170 + 10) and column 2 at 519.
            // Any other column value falls through with offset 0 and returns x0 itself.
            int col_x = 0;
            switch (col)
            {
                case 0:
                    col_x = 10;
                    break;
                case 1:
                    col_x = w_panel / 3 + 10;
                    break;
                case 2:
                    col_x = (w_panel / 3) * 2 + 10;
                    break;
            }
            return x0 + col_x;
        }

        /// <summary>
        /// Initialize controller
        /// </summary>
        protected override void initializeComponents()
        {
            // Inizializza costanti
            w_panel = 510;
            // The panel is three rows tall (3 × 41 = 123), and y0 = 241 − 123 = 118 keeps its
            // bottom edge fixed at 241 whatever h_row is.
            h_panel = 3 * h_row;

            y0 = 241 - h_panel;
            x0 = 169;
            x0_btn = 10 + x0;

            // Pannello fondo nascosto / 0
            backPanel = new GUI.GUIPanel(gui);
            // Each component is created hidden and drawn once, so nothing appears until
            // showComponents calls setVisible(true).
            backPanel.init("back_setup_memory.png", x0, y0, zLevel, w_panel, h_panel, 1, false, display);
            backPanel.setVisible(false);
            backPanel.draw();

            // Label Database rebuild
            labDatabase = new GUI.GUILabel(gui);
            labDatabase.setBackColor(backColor_panel);
            // Each heading spans one column minus 22 pixels (510 / 3 − 22 = 148), which leaves a
            // gap before the next column starts.
            labDatabase.init("REBUILD DATABASE", getFieldXFromCol(0), getFieldYFromRow(0),
                         zLevel, w_panel / 3 - 22, h_field, display);
            labDatabase.setTextColor(foreColor_field);
            labDatabase.setTextFont(new GL_Font(fontName, 20));
            labDatabase.setVisible(false);
            labDatabase.draw();

            // Label Database delete
            labDelete = new GUI.GUILabel(gui);
            labDelete.setBackColor(backColor_panel);
            labDelete.init("DELETE DATABASE", getFieldXFromCol(1), getFieldYFromRow(0),
                        zLevel, w_panel / 3 - 22, h_field, display);
            labDelete.setTextColor(foreColor_field);
            labDelete.setTextFont(new GL_Font(fontName, 20));
            labDelete.setVisible(false);
            labDelete.draw();

            // Label Database Export
            labExport = new GUI.GUILabel(gui);
            labExport.setBackColor(backColor_panel);
            labExport.init("EXPORT DATABASE", getFieldXFromCol(2), getFieldYFromRow(0),
                           zLevel, w_panel / 3 - 22, h_field, display);
            labExport.setTextColor(foreColor_field);
            labExport.setTextFont(new GL_Font(fontName, 20));
            labExport.setVisible(false);
            labExport.draw();

            // All four buttons share the long button background taken from SetupForm, so their
            // size comes from that panel and not from wBtn or hBtn.
            bkgBtn = SetupForm.bkgBtnLong;

            // HARD DISK ReBuild button
            btnRebuildHD = new GUI.GUIButton(gui);
            // Buttons are raised 15 pixels from their row's field position. Row 1 therefore lands
            // at y = 153 and row 2 at y = 194.
            btnRebuildHD.init(bkgBtn, getFieldXFromCol(0), getFieldYFromRow(1) - 15,
                              zLevel, display);
            btnRebuildHD.setBackColor(backColor_panel);
            btnRebuildHD.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);

            btnRebuildHD.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 20));
            btnRebuildHD.setText("HARD DISK");
            // White text in the default state; the selected and disabled states both use the same
            // blue, so they look identical.
            btnRebuildHD.setTextColorForState(0xFFFFFF, GUIButton.States.DEFAULT);
            btnRebuildHD.setTextColorForState(0x005CC3, GUIButton.States.SELECTED);
            btnRebuildHD.setTextColorForState(0x005CC3, GUIButton.States.DISABLED);
            btnRebuildHD.setState(GUIButton.States.DEFAULT);
            btnRebuildHD.setVisible(false);
            btnRebuildHD.draw();
            // Registers the button with the help system under this key, so help can be shown for
            // it.
            Program.help.add(btnRebuildHD, "harddiskreb");

            // USB Rebuild button
            btnRebuildUSB = new GUI.GUIButton(gui);
            // USB rebuild goes in column 0 under the hard-disk button. The delete and export
            // buttons share row 1 in columns 1 and 2, and row 2 holds only this button.
            btnRebuildUSB.init(bkgBtn, getFieldXFromCol(0), getFieldYFromRow(2) - 15,
                              zLevel, display);
            btnRebuildUSB.setBackColor(backColor_panel);
            btnRebuildUSB.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);

            btnRebuildUSB.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 20));
            btnRebuildUSB.setText("USB MEMORY");
            btnRebuildUSB.setTextColorForState(0xFFFFFF, GUIButton.States.DEFAULT);
            btnRebuildUSB.setTextColorForState(0x005CC3, GUIButton.States.SELECTED);
            btnRebuildUSB.setTextColorForState(0x005CC3, GUIButton.States.DISABLED);
            btnRebuildUSB.setState(GUIButton.States.DEFAULT);
            btnRebuildUSB.setVisible(false);
            btnRebuildUSB.draw();
            Program.help.add(btnRebuildUSB, "usbrebuild");

            // USB Delete button
            btnDeleteUSB = new GUI.GUIButton(gui);
            btnDeleteUSB.init(bkgBtn, getFieldXFromCol(1) , getFieldYFromRow(1) - 15,
                              zLevel, display);
            btnDeleteUSB.setBackColor(backColor_panel);
            btnDeleteUSB.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);

            btnDeleteUSB.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 20));
            btnDeleteUSB.setText("USB MEMORY");
            btnDeleteUSB.setTextColorForState(0xFFFFFF, GUIButton.States.DEFAULT);
            btnDeleteUSB.setTextColorForState(0x005CC3, GUIButton.States.SELECTED);
            btnDeleteUSB.setTextColorForState(0x005CC3, GUIButton.States.DISABLED);
            btnDeleteUSB.setState(GUIButton.States.DEFAULT);
            btnDeleteUSB.setVisible(false);
            btnDeleteUSB.draw();
            Program.help.add(btnDeleteUSB, "deletedb");

            // USB Export button
            btnExpUSB = new GUI.GUIButton(gui);
            btnExpUSB.init(bkgBtn, getFieldXFromCol(2), getFieldYFromRow(1) - 15,
                              zLevel, display);
            btnExpUSB.setBackColor(backColor_panel);
            btnExpUSB.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);

            btnExpUSB.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 20));
            btnExpUSB.setText("EXP. TO USB");
            btnExpUSB.setTextColorForState(0xFFFFFF, GUIButton.States.DEFAULT);
            btnExpUSB.setTextColorForState(0x005CC3, GUIButton.States.SELECTED);
            btnExpUSB.setTextColorForState(0x005CC3, GUIButton.States.DISABLED);
            btnExpUSB.setState(GUIButton.States.DEFAULT);
            btnExpUSB.setVisible(false);
            btnExpUSB.draw();
            Program.help.add(btnExpUSB, "expdb");
        }
        #endregion

        #region TouchHandler

        // Definisco l'handler per la evento di touch
        public event touchEventHandler KeyHit;
        /// <summary>
        /// Wraps the virtual key code in event arguments and raises KeyHit only if at least one
        /// subscriber is attached. Nothing in this class calls it.
        /// </summary>
        protected virtual void OnKeyHit(PanelTouch.virtualKey code)
        {
            virtualKeybEventArgs e = new virtualKeybEventArgs(code);
            if (KeyHit != null)
                KeyHit(this, e);
        }

        #endregion

        #region Componenti
        /// <summary>
        /// Components built once by initializeComponents and reused on every show and hide.
        /// </summary>
        private GUI.GUIPanel backPanel;

        private GUI.GUILabel labDatabase;
        private GUI.GUILabel labDelete;
        private GUI.GUILabel labExport;
        private GUI.GUIButton btnRebuildHD;
        private GUI.GUIButton btnRebuildUSB;
        private GUI.GUIButton btnDeleteUSB;
        private GUI.GUIButton btnExpUSB;

        // Pannello pulsante by default
        private GUI.GUIPanel bkgBtn;

        private Database database;
        #endregion
 
        #region Funzioni

        // Costruttore
        public SetupMemory(GUI.GUIController gCtrl) 
            : base(gCtrl)
        {
            // Builds every component hidden at construction time, so show and hide only toggle
            // visibility and never create anything.
            initializeComponents();
        }

        // Salva puntatore a finestra di messaggio
        private MessageBoxForm messageBox;
        /// <summary>
        /// Must be called before any rebuild or delete button is pressed, because those handlers
        /// call messageBox directly. The export handler uses Program.messageBox instead.
        /// </summary>
        public void setMsgBox(MessageBoxForm msgBox) 
        {
            messageBox = msgBox;
        }

        // Toggles visibility
        private void setVisible(bool mode)
        {
            // Attiva / disattiva panel
            backPanel.setVisible(mode);
            // Attiva / disattiva label
            labDatabase.setVisible(mode);
            labDelete.setVisible(mode);
            labExport.setVisible(mode);

            // Attiva / disattiva button
            btnRebuildHD.setState(GUIButton.States.DEFAULT);
            // Each button is reset to DEFAULT on both show and hide. This clears a DISABLED state
            // left from an earlier show, and showComponents then disables the USB buttons again if
            // no drive is present.
            btnRebuildUSB.setState(GUIButton.States.DEFAULT);
            btnDeleteUSB.setState(GUIButton.States.DEFAULT);
            btnExpUSB.setState(GUIButton.States.DEFAULT);
            btnRebuildHD.setVisible(mode);
            btnDeleteUSB.setVisible(mode);
            btnRebuildUSB.setVisible(mode);
            btnExpUSB.setVisible(mode);

            // Disegna sfondi per rimuovere componenti
            backPanel.draw();
            labDatabase.draw();
            labDelete.draw();
            labExport.draw();
            btnDeleteUSB.draw();
            btnRebuildHD.draw();
            btnRebuildUSB.draw();
            btnExpUSB.draw();
        }

        /// <summary>
        /// Mostro i componenti della view
        /// </summary>
        protected override void showComponents()
        {
            // Attiva componenti
            setVisible(true);

            // Solleva eventi mouse
            btnRebuildHD.enableMouseDownEvent();
            // Each += here is undone by the matching -= in hideComponents. Show and hide must
            // alternate, otherwise a handler would be attached twice and run twice per press.
            btnRebuildHD.OnMouseDown += btnRebuildHD_OnMouseDown;
            btnRebuildUSB.enableMouseDownEvent();
            btnRebuildUSB.OnMouseDown += btnRebuildUSB_OnMouseDown;
            btnDeleteUSB.enableMouseDownEvent();
            btnDeleteUSB.OnMouseDown += btnDeleteUSB_OnMouseDown;
            btnExpUSB.enableMouseDownEvent();
            btnExpUSB.OnMouseDown += btnExport_OnMouseDown;

            // Drive presence is checked only when the view is shown. The USB rebuild and delete
            // buttons are disabled while no drive is connected. The export button stays enabled
            // because its handler checks the drive on every press.
            bool conn = Program.mediaBrowser.isRemovableDriveConnected();
            if (!conn)
            {
                btnRebuildUSB.setState(GUIButton.States.DISABLED);
                btnRebuildUSB.draw();
                btnDeleteUSB.setState(GUIButton.States.DISABLED);
                btnDeleteUSB.draw();
            }

            // Points the help window at the database page while this view is on screen.
            Program.helpForm.setWindow("database");
        }

        /// <summary>
        /// Nascondo i componenti della view
        /// </summary>
        protected override void hideComponents()
        {
            // Disattiva componenti
            setVisible(false);

            // Toglie la sottoscrizione dagli eventi dei componenti
            btnRebuildHD.disableMouseDownEvent();
            // Disables the event before unsubscribing, so no mouse-down can reach a handler on a
            // hidden button.
            btnRebuildHD.OnMouseDown -= btnRebuildHD_OnMouseDown;

            btnRebuildUSB.disableMouseDownEvent();
            btnRebuildUSB.OnMouseDown -= btnRebuildUSB_OnMouseDown;

            btnDeleteUSB.disableMouseDownEvent();
            btnDeleteUSB.OnMouseDown -= btnDeleteUSB_OnMouseDown;

            btnExpUSB.disableMouseDownEvent();
            btnExpUSB.OnMouseDown -= btnExport_OnMouseDown;
        }

        /// <summary>
        /// Ricostruisci database esterno
        /// </summary>
        private void btnRebuildUSB_OnMouseDown(object sender, int x, int y)
        {
            // Colora pulsante selezionato
            btnRebuildUSB.setState(GUIButton.States.SELECTED);
            // Draws the selected colour right away so the pressed button shows while the
            // confirmation box is open.
            btnRebuildUSB.draw();

            messageBox.ShowModal("Rebuild Database USB",
                                          "Are you sure?\nThis operation will take some minutes.",
                                          MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
            // The answer is read from messageBox.result after ShowModal returns. Only a yes answer
            // stops the engine and runs the rebuild.
            if (messageBox.result)
            {
                // The engine is stopped before any database work begins.
                Program.engine.DoStop();

                Program.RebuildExternalDatabase();

                // Aggiorna database interno
                Program.MergeExternalDb(false);
            }

            // Disegna pulsante di default
            btnRebuildUSB.setState(GUIButton.States.DEFAULT);
            // The button goes back to DEFAULT whether the user confirmed or cancelled.
            btnRebuildUSB.draw();
        }
        private void btnRebuildHD_OnMouseDown(object sender, int x, int y)
        {
            // Colora pulsante selezionato
            btnRebuildHD.setState(GUIButton.States.SELECTED);
            btnRebuildHD.draw();

            messageBox.ShowModal("Rebuild Database HD",
                                          "Are you sure?\nThis operation will take some minutes.",
                                          MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
            if (messageBox.result)
            {
                Program.engine.DoStop();

                // Only the internal database is rebuilt here, with no merge step, unlike the USB
                // handler.
                Program.RebuildInternalDatabase();
            }

            // Disegna pulsante di default
            btnRebuildHD.setState(GUIButton.States.DEFAULT);
            btnRebuildHD.draw();
        }

        /// <summary>
        /// Delete Flash media database USB
        /// </summary>
        private void btnDeleteUSB_OnMouseDown(object sender, int x, int y)
        {
            // Colora pulsante selezionato
            btnDeleteUSB.setState(GUIButton.States.SELECTED);
            btnDeleteUSB.draw();

            messageBox.ShowModal("Delete Database USB",
                                          "Are you sure?\nThis operation will disable search into USB memory.",
                                          MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
            if (messageBox.result)
            {
                Program.engine.DoStop();

                // Runs only after a yes answer, with the engine already stopped.
                Program.DeleteExternalDatabase();
            }

            // Disegna pulsante di default
            btnDeleteUSB.setState(GUIButton.States.DEFAULT);
            btnDeleteUSB.draw();
        }

        /// <summary>
        /// Equals the panel's right edge after initialization (x0 + w_panel = 169 + 510).
        /// </summary>
        public static int WIDTH = 679;

        /// <summary>
        /// Esporta database USB
        /// </summary>
        private void btnExport_OnMouseDown(object sender, int x, int y)
        {
            // Verifica drive esterno connesso
            if (Program.browserForm.mediaBrowser.isRemovableDriveConnected())
            {
                // Available exporting file types
                Program.saveBox.ShowModal("Export Database file on external drive root.\nSelect Format File.", 
                                          "EXPORT DATABASE LIST", "TXT format", "CSV format");
                
                // Export
                if (Program.saveBox.result)
                {
                    // Any exception from the existence checks or the writes is caught below and
                    // shown as an error box. The export is then abandoned with no retry.
                    try
                    {
                        // TXT
                        if (Program.saveBox.getTipo() == 0)
                        {
                            // Finds the first unused index, so existing exports are never
                            // overwritten. For example, if files 0 and 1 exist, the output is
                            // rennoro3DB_2.txt. TXT and CSV use separate counters.
                            int counter = 0;
                            while (System.IO.File.Exists(@"\Hard Disk\rennoro3DB_" + counter + ".txt"))
                                counter++;
                            
                            // TXT output is written as UTF-16 (Encoding.Unicode) and closed by the
                            // using block.
                            using (System.IO.StreamWriter output = new System.IO.StreamWriter(@"\Hard Disk\rennoro3DB_" + counter + ".txt", false, System.Text.Encoding.Unicode))
                            {
                                output.Write(Program.exportDbTXT());
                            }
                        }
                        else // CSV
                        {
                            int counter = 0;
                            while (System.IO.File.Exists(@"\Hard Disk\rennoro3DB_" + counter + ".csv"))
                                counter++;
                            
                            // CSV output goes through File.CreateText, which writes UTF-8, so the
                            // two formats differ in encoding.
                            System.IO.StreamWriter sr = System.IO.File.CreateText(@"\Hard Disk\rennoro3DB_" + counter + ".csv");
                            sr.Write(Program.exportDbCSV());
                            sr.Close();
                        }
                    }
                    catch (System.Exception)
                    {
                        // Reports the failure through the shared Program message box, not the one
                        // set by setMsgBox.
                        Program.messageBox.ShowModal("EXPORT DATABASE LIST",
                                 "Error during file export.",
                                 MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    }
                }
            }

            // No USB
            else
            {
                // Without a removable drive, no format prompt appears and no file is written.
                Program.messageBox.ShowModal("EXPORT DATABASE LIST",
                                 "You must have an external\ndrive connected.",
                                 MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
            }
        }
        #endregion
    }
}
