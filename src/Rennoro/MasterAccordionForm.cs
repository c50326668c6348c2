/*
 * Runs the master-keyboard accordion screen. It loads the patch stored under "ACCORDION" into the
 * engine, shows one row for each active part among the four parts (chords, bass and two keyboard
 * layers), and routes touch, encoder and key input to the row controls, two shared comboboxes and
 * an advanced track editor. Each edit goes to the engine at once through SendMasterParam or
 * SendMasterContrain, and the rows are then redrawn from actualPatch. A clone taken at load time
 * lets the save key and leaving the screen detect changes and offer to store them. On this screen
 * only part 3, the second keyboard layer, can be added or removed.
 */
namespace Rennoro
{
    using System;
    using GUI;
    
    
    /// <summary>
    /// Shares three pieces of state across all handlers: the live patch, its clone, and
    /// actualTrack, the focused row that channel and instrument commits apply to.
    /// </summary>
    internal class MasterAccordionForm : Form
    {
        private const int MAX_TRACKS = 4;
        private GUIPanel background;
        /// <summary>
        /// There is one row for each patch part from 0 to 3. A row's array index is also the track
        /// number passed to the engine, and getGuiTrackIndex relies on that.
        /// </summary>
        private GUIAccordionTrackRow[] visibleTrackRows;
        private GUILabel accordionLabel;
        private GUIPanel accordionPanel;
        private GUIButton addBtn;
        private int x0;
        private int y0;
        private byte display;
        private HeaderMasterForm headerMaster;
        private EditMidiTrackAdv advTrackView;
        private int z = 1;
        /// <summary>
        /// Row height in pixels. Rows are stacked from y = 280 at this pitch, so rows 0 to 3 start
        /// at 280, 330, 380 and 430.
        /// </summary>
        private int h_track = 50;
        /// <summary>
        /// Text colour for the page title and for the number and instrument name of the focused
        /// row.
        /// </summary>
        private uint focusColor = 0xF55A22;
        /// <summary>
        /// Patch read from the engine's sound board after loading, and the rows are drawn from it.
        /// While it is null, showVisibleTrackRows and updateVisibleTrackVal draw nothing.
        /// </summary>
        private Patches actualPatch;
        /// <summary>
        /// Clone of actualPatch, taken on load, on save and on undo. hideComponents compares it
        /// with actualPatch to decide whether to ask about saving.
        /// </summary>
        private Patches unmodifiedPatch;
        private InstrumentsCombobox instrCombobox;
        /// <summary>
        /// Both comboboxes are shared objects fetched from Program. Every handler that opens one
        /// first hides both, so only one is open at a time.
        /// </summary>
        private ComboboxView combobox;
        /// <summary>
        /// Index of the focused row. The channel and instrument commit callbacks read it, so it is
        /// set before either combobox opens.
        /// </summary>
        private int actualTrack;
        public static int WIDTH = 679;
        public static int HEIGHT = 480;
        
        /// <summary>
        /// Builds the hidden controls first and fetches the comboboxes afterwards. Only later
        /// handlers use the comboboxes. advTrackView stays null until setAdvTrackView is called.
        /// </summary>
        public MasterAccordionForm(GUIController gCtrl, Engine e, HeaderMasterForm header) : 
                base(gCtrl, e)
        {
            this.headerMaster = header;
            this.advTrackView = null;
            this.initializeComponents();
            this.combobox = Program.getCombobox();
            this.instrCombobox = Program.getCombobox_instruments();
        }
        
        /// <summary>
        /// Creates every control hidden and drawn once. showComponents and setContentVisible make
        /// them visible later.
        /// </summary>
        protected override void initializeComponents()
        {
            this.background = new GUIPanel(this.gui);
            this.background.init("MasterAccordionBg.png", this.x0, 0, 0, MasterAccordionForm.WIDTH, MasterAccordionForm.HEIGHT, 0, false, this.display);
            this.background.setVisible(false);
            this.background.draw();
            this.accordionLabel = new GUILabel(this.gui);
            this.accordionLabel.init("Chords", (this.x0 + H_FULL_BACK_LIST), (this.y0 + 114), this.z, 199, 30, this.display);
            this.accordionLabel.setBackColor(((uint)(16777215)));
            this.accordionLabel.setTextColor(this.focusColor);
            this.accordionLabel.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 26));
            this.accordionLabel.setHorizAlign(6);
            this.accordionLabel.setVisible(false);
            this.accordionLabel.draw();
            Program.help.add(this.accordionLabel, "accordionLabel");
            this.accordionPanel = new GUIPanel(this.gui);
            // The panel's frame is switched by drawFocusTrackRow: frame 0 for chords, 1 for bass
            // and 2 for both keyboard layers.
            this.accordionPanel.init("accordion_?.png", 64, 87, this.z, 301, 170, 3, false, this.display);
            this.accordionPanel.setFrameNumber(0);
            this.accordionPanel.setVisible(false);
            this.accordionPanel.draw();
            // The add button draws on a background panel shared through Program rather than one of
            // its own.
            GUIPanel addBtnPanel = Program.getAddBtnBkg();
            this.addBtn = new GUIButton(this.gui);
            this.addBtn.init(addBtnPanel, 687, 421, 1, this.display);
            this.addBtn.setBackColor(((uint)(4539717)));
            this.addBtn.setHorizAlign(6);
            this.addBtn.setTextOffsetY(17);
            this.addBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 15));
            this.addBtn.setRowHeight(12);
            this.addBtn.setText("LAYER");
            // The text colour is set for each button state because setContentVisible and the
            // handlers switch the button between DEFAULT and DISABLED.
            this.addBtn.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.DEFAULT);
            this.addBtn.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.SELECTED);
            this.addBtn.setTextColorForState(GraphicLib.RGB(69, 69, 69), GUIButton.States.DISABLED);
            this.addBtn.setState(GUIButton.States.DEFAULT);
            this.addBtn.setVisible(false);
            this.addBtn.draw();
            Program.help.change(this.addBtn, "add_layer_accordion");
            int yTrack = 280;
            // All four rows are created up front and hidden. showVisibleTrackRows later shows only
            // the rows whose part is active.
            this.visibleTrackRows = new GUIAccordionTrackRow[4];
            for (int i = 0; (i < visibleTrackRows.Length); i++)
            {
                // Each row gets the full form width and one row height. For i = 2, y = 280 + 2 *
                // 50 = 380.
                this.visibleTrackRows[i] = new GUIAccordionTrackRow(this.gui, this.x0, (yTrack + (i 
                                * this.h_track)), MasterAccordionForm.WIDTH, this.h_track);
                this.visibleTrackRows[i].Hide();
            }
        }

        /// <summary>
        /// Supplies the editor that the plus button opens. The plus handler does nothing while this
        /// is null. The key, encoder, hide and media handlers call the editor directly.
        /// </summary>
        public void setAdvTrackView(EditMidiTrackAdv advView)
        {
            this.advTrackView = advView;
        }

        /// <summary>
        /// Order matters here. The patch must be loaded and actualPatch assigned before
        /// setContentVisible reads part[3], and the rows must be shown before drawFocusTrackRow,
        /// which only focuses a visible row.
        /// </summary>
        protected override void showComponents()
        {
            base.showComponents();
            // This screen uses headerMaster in place of the generic header.
            this.headerForm.Hide();
            // Relabels the shared main bar for this page. The add-on-the-fly key becomes SAVE,
            // library goes to the keyboard view, media goes to the computer view, the chords key
            // is shown selected as the current page, and menu exits master mode.
            this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
            this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "SAVE");
            this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
            this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KLIBRARY, "KEY-\nBOARD");
            this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMEDIA, GUIButton.States.DEFAULT);
            this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMEDIA, "COM-\nPUTER");
            this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.SELECTED);
            this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KCHORDS, "ACCOR-\nDION");
            this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.DEFAULT);
            this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMENU, "EXIT\nMASTER");
            // Delete is made visible but left disabled. setContentVisible enables it only when
            // part 3 is active.
            this.mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, true);
            this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
            this.mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE, false);
            this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DISABLED);
            this.mainBarForm.Show();
            // This subscription is added on every show and removed in hideComponents. Keeping the
            // two paired stops the handler from running more than once per key.
            this.mainBarForm.KeyHit += new touchEventHandler(this.mainBarForm_KeyHit);
            this.addBtn.enableMouseDownEvent();
            this.addBtn.OnMouseDown += new GUIButton.MouseDownEventHandler(this.addBtn_OnMouseDown);
            this.addBtn.setState(GUIButton.States.DEFAULT);
            this.addBtn.setVisible(true);
            this.addBtn.draw();
            // Loads the stored accordion patch, sends it to the engine, then keeps a reference to
            // the sound board's patch and a clone of it for change detection.
            this.engine.LoadActualPatch("ACCORDION");
            this.engine.SendMasterActualPatch();
            this.actualPatch = this.engine.soundBoard.actualPatch;
            this.unmodifiedPatch = MasterKeyboards.clonePatch(this.actualPatch);
            this.background.setVisible(true);
            this.background.draw();
            this.headerMaster.setHeight(false);
            this.headerMaster.setAccordionTitle();
            this.headerMaster.Show();
            this.setContentVisible(true);
            // Focus starts on row 0, which sets the "Chords" title and panel frame 0.
            this.drawFocusTrackRow(0);
            this.linkTrackEvents();
            Program.helpForm.setWindow("master_accordion_form");
            mainBarForm.setHelpButton4("save_master_pc");
            mainBarForm.setHelpButton5("master_exit");
            set_tracks_help();
        }
            
        /// <summary>
        /// Attaches a help key to each row's channel label. Rows 2 and 3, the two keyboard layers,
        /// share one key. It runs on show and again after the add button is pressed.
        /// </summary>
        void set_tracks_help()
        {
            for (int i = 0; i < visibleTrackRows.Length; i++)
            {
                switch (i) { 
                    case 0:  
                        Program.help.add(visibleTrackRows[i].trackNum, "chord_midi_ch");
                        break;
                    case 1:  
                        Program.help.add(visibleTrackRows[i].trackNum, "bass_midi_ch");
                        break;
                    case 2:  
                        Program.help.add(visibleTrackRows[i].trackNum, "keyboard_midi_ch");
                        break;
                    case 3:  
                        Program.help.add(visibleTrackRows[i].trackNum, "keyboard_midi_ch");
                        break;
                }
            }
        }


        /// <summary>
        /// The save prompt comes first, while the screen is still intact. The prompt is modal, so
        /// teardown waits for the answer.
        /// </summary>
        protected override void hideComponents()
        {
            // Compares the live patch with the clone taken at load or last save. Any difference
            // triggers the prompt.
            if ((MasterKeyboards.isEqualPatch(this.actualPatch, this.unmodifiedPatch) == false))
            {
                this.askForSave();
            }
            base.hideComponents();
            // Undoes exactly what linkTrackEvents and showComponents attached, so handlers do not
            // pile up across show and hide cycles.
            this.unlinkTrackEvents();
            this.mainBarForm.KeyHit -= new touchEventHandler(this.mainBarForm_KeyHit);
            this.headerMaster.Hide();
            this.addBtn.disableMouseDownEvent();
            this.addBtn.OnMouseDown -= new GUIButton.MouseDownEventHandler(this.addBtn_OnMouseDown);
            this.addBtn.setVisible(false);
            this.addBtn.draw();
            this.background.setVisible(false);
            this.background.draw();
            this.setContentVisible(false);
            // Also closes the advanced editor in case the form is left while it is open.
            this.advTrackView.Hide();
        }
        
        /// <summary>
        /// Wires the controls of every row, including rows that are hidden. The solo, plus,
        /// instrument-name and channel controls use mouse-down. The volume slider uses its
        /// cursor-moving and focus-changed events. unlinkTrackEvents must mirror this list.
        /// </summary>
        private void linkTrackEvents()
        {
            for (int i = 0; (i < this.visibleTrackRows.Length); i++)
            {
                this.visibleTrackRows[i].trackSoloBtn.enableMouseDownEvent();
                this.visibleTrackRows[i].trackSoloBtn.OnMouseDown += new GUIButton.MouseDownEventHandler(this.trackSoloBtn_OnMouseDown);
                this.visibleTrackRows[i].trackPlusBtn.enableMouseDownEvent();
                this.visibleTrackRows[i].trackPlusBtn.OnMouseDown += new GUIButton.MouseDownEventHandler(this.trackPlusBtn_OnMouseDown);
                this.visibleTrackRows[i].trackVolSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(this.trackVolSlider_OnCursorMoving);
                this.visibleTrackRows[i].trackVolSlider.OnFocusChanged += new GUIHorizontalSlider.FocusChangedEventHandler(this.trackVolSlider_OnFocusChanged);
                this.visibleTrackRows[i].trackInstrName.enableMouseDownEvent();
                this.visibleTrackRows[i].trackInstrName.OnMouseDown += new GUILabel.MouseDownEventHandler(this.trackInstrName_OnMouseDown);
                this.visibleTrackRows[i].trackNum.enableMouseDownEvent();
                this.visibleTrackRows[i].trackNum.OnMouseDown += new GUILabel.MouseDownEventHandler(this.trackNum_OnMouseDown);
            }
        }
        
        /// <summary>
        /// Removes the same handlers. A new delegate with the same target and method compares
        /// equal, so each -= removes the subscription added earlier.
        /// </summary>
        private void unlinkTrackEvents()
        {
            for (int i = 0; (i < this.visibleTrackRows.Length); i++)
            {
                this.visibleTrackRows[i].trackSoloBtn.disableMouseDownEvent();
                this.visibleTrackRows[i].trackSoloBtn.OnMouseDown -= new GUIButton.MouseDownEventHandler(this.trackSoloBtn_OnMouseDown);
                this.visibleTrackRows[i].trackPlusBtn.disableMouseDownEvent();
                this.visibleTrackRows[i].trackPlusBtn.OnMouseDown -= new GUIButton.MouseDownEventHandler(this.trackPlusBtn_OnMouseDown);
                this.visibleTrackRows[i].trackVolSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(this.trackVolSlider_OnCursorMoving);
                this.visibleTrackRows[i].trackVolSlider.OnFocusChanged -= new GUIHorizontalSlider.FocusChangedEventHandler(this.trackVolSlider_OnFocusChanged);
                this.visibleTrackRows[i].trackInstrName.disableMouseDownEvent();
                this.visibleTrackRows[i].trackInstrName.OnMouseDown -= new GUILabel.MouseDownEventHandler(this.trackInstrName_OnMouseDown);
                this.visibleTrackRows[i].trackNum.disableMouseDownEvent();
                this.visibleTrackRows[i].trackNum.OnMouseDown -= new GUILabel.MouseDownEventHandler(this.trackNum_OnMouseDown);
            }
        }
        
        /// <summary>
        /// Switches between the track list and the editor layout. It always closes both comboboxes
        /// first. With v true, the rows are redrawn from the patch, and Delete and the add button
        /// mirror whether part 3 is active, so at most one extra layer can exist. With v false,
        /// everything is hidden and both buttons are disabled.
        /// </summary>
        private void setContentVisible(bool v)
        {
            this.instrCombobox.Hide();
            this.combobox.Hide();
            this.accordionLabel.setVisible(v);
            this.accordionLabel.draw();
            this.accordionPanel.setVisible(v);
            this.accordionPanel.draw();
            if (v)
            {
                this.headerMaster.setHeight(false);
                this.showVisibleTrackRows();
                // Example: when part 3 is active, Delete is enabled and the add button is
                // disabled. When part 3 is inactive, it is the other way round.
                if (this.actualPatch.part[3].IsActive)
                {
                    this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
                    this.addBtn.setState(GUIButton.States.DISABLED);
                    this.addBtn.draw();
                }
                else
                {
                    this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                    this.addBtn.setState(GUIButton.States.DEFAULT);
                    this.addBtn.draw();
                }
            }
            else
            {
                // The header switches its height while the list is hidden.
                this.headerMaster.setHeight(true);
                this.hideVisibleTrackRows();
                this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                this.addBtn.setState(GUIButton.States.DISABLED);
                this.addBtn.draw();
            }
        }
        
        /// <summary>
        /// Shows a modal yes/no prompt. On yes, the SAVE key is shown selected while the engine
        /// stores the patch under "ACCORDION", and the clone is refreshed so later comparisons see
        /// no change. On no, nothing changes, so leaving the screen later asks again.
        /// </summary>
        private void askForSave()
        {
            this.instrCombobox.Hide();
            this.combobox.Hide();
            this.messageBox.ShowModal("Save Patch", "Do you want to save changes?", MessageBoxForm.Mode.YESNO);
            if (this.messageBox.result)
            {
                this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.SELECTED);
                this.engine.SaveActualPatch("ACCORDION");
                this.unmodifiedPatch = MasterKeyboards.clonePatch(this.actualPatch);
                this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
            }
        }

        /// <summary>
        /// Undo callback handed to the advanced editor. It reloads the stored patch, refreshes both
        /// the reference and the clone, closes the editor and brings the track list back.
        /// </summary>
        private void undoAdvTrackChanges()
        {
            this.engine.LoadActualPatch("ACCORDION");
            this.actualPatch = this.engine.soundBoard.actualPatch;
            this.unmodifiedPatch = MasterKeyboards.clonePatch(this.actualPatch);
            this.advTrackView.Hide();
            this.setContentVisible(true);
        }

        protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
        {
            switch (e.Code)
            {
                // Menu leaves master mode and returns to the main form.
                case PanelTouch.virtualKey.KMENU:
                    this.Hide();
                    Program.showMainForm();
                    break;
                // The keyboard key switches to the master view for instruments.
                case PanelTouch.virtualKey.KLIBRARY:
                    this.Hide();
                    Program.showMasterFromInstruments();
                    break;
                // Delete removes the second keyboard layer by deactivating part 3. Redrawing the
                // rows hides row 3, and the add button becomes available again.
                case PanelTouch.virtualKey.KDELETE:
                    this.engine.SendMasterActivate(3, false);
                    this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                    this.addBtn.setState(GUIButton.States.DEFAULT);
                    this.addBtn.draw();
                    this.showVisibleTrackRows();
                    break;
                case PanelTouch.virtualKey.KADD2ONTHEFLY:
                    this.askForSave();
                    break;
                // If MIDI-IN is already in Sequencer mode, the key does nothing. Otherwise the
                // user confirms the switch. On yes, the mode is changed, this form, the search
                // form and the editor are hidden, and the computer view opens.
                case PanelTouch.virtualKey.KMEDIA:
                    if ((Setup.midiInEn == Setup.MidiInMode.Sequencer))
                    {
                        break;
                    }
                    messageBox.ShowModal("MIDI-IN", "Change MIDI-IN to Expander mode?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                    if (messageBox.result)
                    {
                        Setup.midiInEn = Setup.MidiInMode.Sequencer;
                        this.Hide();
                        Program.searchForm.Hide();
                        this.advTrackView.Hide();
                        Program.showMasterComputer();
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the instrument family browser centred on the form at ((679 - 290) / 2, (480 - 196)
        /// / 2) = (194, 142). The chosen instrument becomes a new layer on part 3 through
        /// familyInstrumentSelectedFromCombobox.
        /// </summary>
        private void addBtn_OnMouseDown(object sender, int x, int y)
        {
            this.showVisibleTrackRows();
            int combox_posX = ((MasterAccordionForm.WIDTH - 290) / 2);
            int combox_posY = ((MasterAccordionForm.HEIGHT - 196) / 2);
            this.instrCombobox.setCommitDelegate(new ComboboxCommitDelegate(this.familyInstrumentSelectedFromCombobox));
            this.instrCombobox.OpenFamilyBrowser(combox_posX, combox_posY, true);
            set_tracks_help();
        }

        /// <summary>
        /// Commit callback for the add button. It always targets part 3.
        /// </summary>
        private void familyInstrumentSelectedFromCombobox(int val)
        {
            int track = 3;
            bool isDrumKit;
            // Reads layer 1's source channel before anything else, so the new layer listens on the
            // same channel. channelSelectedFromCombobox keeps parts 2 and 3 equal after that.
            byte SrcCh = this.actualPatch.part[2].SrcChannel;
            MidiEditor.GS_INSTRUMENT_NAME instru = this.instrCombobox.getSelectedInstrument(val, out isDrumKit);
            // Silences everything before changing the part's sound, so notes started with the
            // previous settings are cut.
            this.engine.soundBoard.AllSoundOff();
            this.engine.SendMasterActivate(track, true);
            // The drum-kit flag is written straight into the sound board's patch. Program, bank
            // and insert go through the engine.
            this.engine.soundBoard.actualPatch.part[track].IsDrumKit = isDrumKit;
            this.engine.SendMasterParam(track, MidiTrackSettingsParameters.PrgChange, ((byte)(instru.PrgCh)));
            this.engine.SendMasterParam(track, MidiTrackSettingsParameters.BankSelect, ((byte)(instru.bank)));
            this.engine.SendMasterParam(track, MidiTrackSettingsParameters.Inserts, ((byte)(instru.Insert)));
            // Opens the layer to the full key range 0 to 127 and full velocity range 0 to 127, so
            // it sounds on every note of its channel.
            this.engine.SendMasterContrain(track, Patches.MasterkeyboardContrains.LowRange, 0);
            this.engine.SendMasterContrain(track, Patches.MasterkeyboardContrains.HiRange, 127);
            this.engine.SendMasterContrain(track, Patches.MasterkeyboardContrains.LowVelocity, 0);
            this.engine.SendMasterContrain(track, Patches.MasterkeyboardContrains.HighVelocity, 127);
            this.engine.SendMasterContrain(3, Patches.MasterkeyboardContrains.SrcChannel, SrcCh);
            // With part 3 now active, the add button is disabled and Delete is enabled, matching
            // the rule in setContentVisible. Redrawing the rows shows row 3.
            this.addBtn.setState(GUIButton.States.DISABLED);
            this.addBtn.draw();
            this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
            this.showVisibleTrackRows();
        }
        
        /// <summary>
        /// Toggles solo on the pressed row, then refreshes the solo buttons from the patch.
        /// </summary>
        private void trackSoloBtn_OnMouseDown(object sender, int x, int y)
        {
            this.engine.soundBoard.AllSoundOff();
            int track = this.getGuiTrackIndex(sender);
            if ((track >= 0))
            {
                // The value sent depends on the current state: 0 when the part is already SOLO, 2
                // otherwise.
                if ((this.actualPatch.part[track].Mute == MidiEditor.PlayStatus.SOLO))
                {
                    this.engine.SendMasterParam(track, MidiTrackSettingsParameters.Status, 0);
                }
                else
                {
                    this.engine.SendMasterParam(track, MidiTrackSettingsParameters.Status, 2);
                }
                // Re-reads Mute for every active part, so a change that affects other parts shows
                // on their buttons too. Buttons of inactive parts are left as they are.
                for (int i = 0; i < this.actualPatch.part.Length; i++)
                {
                    if (this.actualPatch.part[i].IsActive)
                    {
                        if ((this.actualPatch.part[i].Mute == MidiEditor.PlayStatus.SOLO))
                        {
                            this.visibleTrackRows[i].trackSoloBtn.setState(GUIButton.States.SELECTED);
                        }
                        else
                        {
                            this.visibleTrackRows[i].trackSoloBtn.setState(GUIButton.States.DEFAULT);
                        }
                        this.visibleTrackRows[i].trackSoloBtn.draw();
                    }
                }
            }
        }
        
        /// <summary>
        /// Opens the advanced editor for the row's track and hides the track list behind it. The
        /// editor is given this form's parameter sender and the undo callback. Its instrument-send
        /// callback is cleared.
        /// </summary>
        private void trackPlusBtn_OnMouseDown(object sender, int x, int y)
        {
            int track = this.getGuiTrackIndex(sender);
            if (((track >= 0) 
                        && (this.advTrackView != null)))
            {
                this.setContentVisible(false);
                MidiEditor.Track t = new MidiEditor.Track();
                // Fills a fresh Track with the engine's current settings for this part so the
                // editor starts from live values.
                this.engine.getActualMasterFromInstrument(t, track);
                this.advTrackView.setReadonlyMode(false);
                this.advTrackView.showHarmonizerTrack(false);
                this.advTrackView.setTrackNum(track, t);
                this.advTrackView.setInstrumentSendDelegate(null);
                this.advTrackView.setEngineSendDelegate(new EngineSendTrackDelegate(this.sendMasterParam));
                this.advTrackView.setUndoDelegate(new UndoEditTrackDelegate(this.undoAdvTrackChanges));
                // Maps the track's play status to the editor buttons: MUTE selects mute, SOLO
                // selects solo, and any other value leaves both at default.
                if ((t.MuteSolo == MidiEditor.PlayStatus.MUTE))
                {
                    this.advTrackView.setButtonMuteState(GUIButton.States.SELECTED);
                    this.advTrackView.setButtonSoloState(GUIButton.States.DEFAULT);
                }
                else
                {
                    if ((t.MuteSolo == MidiEditor.PlayStatus.SOLO))
                    {
                        this.advTrackView.setButtonMuteState(GUIButton.States.DEFAULT);
                        this.advTrackView.setButtonSoloState(GUIButton.States.SELECTED);
                    }
                    else
                    {
                        this.advTrackView.setButtonMuteState(GUIButton.States.DEFAULT);
                        this.advTrackView.setButtonSoloState(GUIButton.States.DEFAULT);
                    }
                }
                this.advTrackView.setButtonUndoState(GUIButton.States.DEFAULT);
                this.advTrackView.setButtonResetState(GUIButton.States.DEFAULT);
                this.advTrackView.hideUIControl(false, true, false);
                this.advTrackView.Show();
                Program.helpForm.setWindow("edittrack_accordion");
            }
        }

        /// <summary>
        /// Parameter sender used by the advanced editor, where channel is the track index.
        /// Transpose and insert changes silence all sound before the change is sent. The
        /// non-short-circuit | gives the same result as || here.
        /// </summary>
        private void sendMasterParam(int channel, MidiTrackSettingsParameters type, int val)
        {
            if (type == MidiTrackSettingsParameters.Transpose | type == MidiTrackSettingsParameters.Inserts)
                this.engine.soundBoard.AllSoundOff();
            this.engine.SendMasterParam(channel, type, val);
        }
        
        /// <summary>
        /// Focuses the row and opens the instrument chooser at (194, 142), preselected at the
        /// part's current program and bank. Drum-kit parts get the drum kit list and other parts
        /// get the family browser. Both commit through instrumentSelectedFromCombobox to
        /// actualTrack.
        /// </summary>
        private void trackInstrName_OnMouseDown(object sender, int x, int y)
        {
            int track = this.getGuiTrackIndex(sender);
            if ((track >= 0))
            {
                this.instrCombobox.Hide();
                this.combobox.Hide();
                this.actualTrack = track;
                this.drawFocusTrackRow(track);
                int combox_posX;
                int combox_posY;
                int prgNum;
                int bankNum;
                if (this.engine.soundBoard.actualPatch.part[track].IsDrumKit)
                {
                    combox_posX = ((MasterAccordionForm.WIDTH - 290) / 2);
                    combox_posY = ((MasterAccordionForm.HEIGHT - 196) / 2);
                    prgNum = actualPatch.part[track].PrgChange;
                    bankNum = actualPatch.part[track].BankSelect;
                    this.instrCombobox.setCommitDelegate(new ComboboxCommitDelegate(this.instrumentSelectedFromCombobox));
                    this.instrCombobox.OpenDrumKitList(combox_posX, combox_posY, prgNum, bankNum);
                }
                else
                {
                    combox_posX = ((MasterAccordionForm.WIDTH - 290) / 2);
                    combox_posY = ((MasterAccordionForm.HEIGHT - 196) / 2);
                    prgNum = this.engine.soundBoard.actualPatch.part[track].PrgChange;
                    bankNum = this.engine.soundBoard.actualPatch.part[track].BankSelect;
                    this.instrCombobox.setCommitDelegate(new ComboboxCommitDelegate(this.instrumentSelectedFromCombobox));
                    this.instrCombobox.OpenInstrumentFamilyBrowser(combox_posX, combox_posY, prgNum, bankNum);
                }
            }
        }
        
        /// <summary>
        /// Reacts only to a slider gaining focus. The slider's row then becomes the focused track.
        /// </summary>
        private void trackVolSlider_OnFocusChanged(object sender, bool focus)
        {
            if (focus)
            {
                int track = this.getGuiTrackIndex(sender);
                if (((track >= 0) 
                            && focus))
                {
                    this.drawFocusTrackRow(track);
                }
            }
        }
        
        /// <summary>
        /// Every cursor move silences sound and sends the new volume. The slider range 0 to 127
        /// fits the byte cast. The row's label then shows the plain number.
        /// </summary>
        private void trackVolSlider_OnCursorMoving(object sender, int value)
        {
            this.engine.soundBoard.AllSoundOff();
            int track = this.getGuiTrackIndex(sender);
            if ((track >= 0))
            {
                this.engine.SendMasterParam(track, MidiTrackSettingsParameters.Volume, ((byte)(value)));
                this.visibleTrackRows[track].trackVolLab.setText(value.ToString());
                this.visibleTrackRows[track].trackVolLab.draw();
            }
        }

        /// <summary>
        /// Item text for the channel list is one-based: item 0 shows "1" and item 15 shows "16".
        /// </summary>
        private object channelListItemDelegate(int i)
        {
            return (String.Format("{0}", (i + 1)));
        }
        
        /// <summary>
        /// val is the zero-based channel. The label shows val + 1 and the engine gets val. The two
        /// keyboard layers are kept linked. Example: choosing item 4 on row 3 sets rows 3 and 2 to
        /// "5" and both parts to source channel 4. Rows 0 and 1 change only themselves.
        /// </summary>
        private void channelSelectedFromCombobox(int val)
        {
            this.engine.soundBoard.AllSoundOff();
            this.visibleTrackRows[this.actualTrack].trackNum.setText(("" + (val + 1)));
            this.visibleTrackRows[this.actualTrack].trackNum.draw();
            this.engine.SendMasterContrain(this.actualTrack, Patches.MasterkeyboardContrains.SrcChannel, ((byte)(val)));
            if ((this.actualTrack == 3))
            {
                this.visibleTrackRows[(this.actualTrack - 1)].trackNum.setText(("" + (val + 1)));
                this.visibleTrackRows[(this.actualTrack - 1)].trackNum.draw();
                this.engine.SendMasterContrain((this.actualTrack - 1), Patches.MasterkeyboardContrains.SrcChannel, ((byte)(val)));
            }
            if ((this.actualTrack == 2))
            {
                this.visibleTrackRows[(this.actualTrack + 1)].trackNum.setText(("" + (val + 1)));
                this.visibleTrackRows[(this.actualTrack + 1)].trackNum.draw();
                this.engine.SendMasterContrain((this.actualTrack + 1), Patches.MasterkeyboardContrains.SrcChannel, ((byte)(val)));
            }
        }
        
        /// <summary>
        /// Opens a 16-entry channel list just above the row's channel label.
        /// </summary>
        private void trackNum_OnMouseDown(object sender, int x, int y)
        {
            int track = this.getGuiTrackIndex(sender);
            if ((track >= 0))
            {
                this.actualTrack = track;
                this.drawFocusTrackRow(track);
                GUILabel trackNum = this.visibleTrackRows[track].trackNum;
                // The list is 20 pixels wider than the label and 62 pixels tall, with its top at
                // the label's y minus 62, so it does not cover the label.
                int w = (trackNum.getCurW() + 20);
                int h = 62;
                int x0 = trackNum.getPosX();
                int y0 = (trackNum.getPosY() - h);
                this.instrCombobox.Hide();
                this.combobox.Hide();
                // Clears and reconfigures the shared combobox each time, because trackNum handlers
                // on every row reuse it.
                this.combobox.clear();
                this.combobox.setCellType(null);
                this.combobox.setItemsCount(16);
                this.combobox.setItemDelegate(new ListItemDelegate(this.channelListItemDelegate), false);
                this.combobox.setCommitDelegate(new ComboboxCommitDelegate(this.channelSelectedFromCombobox));
                // The list opens with item 0 highlighted.
                int actualItem = 0;
                this.combobox.Open(x0, y0, w, h, actualItem);
            }
        }

        /// <summary>
        /// The encoder goes to the first match in this order: instrument combobox, then channel
        /// combobox (either only while the editor is hidden), the header if focused, the focused
        /// volume slider of rows 0 to 3, and finally the editor. The slider branches add the
        /// encoder delta to the current value.
        /// </summary>
        protected override void encoderChanged(int value)
        {
            if ((this.instrCombobox.isVisible() && !this.advTrackView.isVisible()))
            {
                this.instrCombobox.scroll(value);
            }
            else if ((this.combobox.isVisible() && !this.advTrackView.isVisible()))
            {
                this.combobox.scroll(value);
            }
            else if ((this.headerMaster.hasFocus()))
            {
                this.headerMaster.encoder(value);
            }
            else if ((this.visibleTrackRows[0].trackVolSlider.hasFocus()))
            {
                this.visibleTrackRows[0].trackVolSlider.setCurrentValue((this.visibleTrackRows[0].trackVolSlider.getCurrentValue() + value));
            }
            else if ((this.visibleTrackRows[1].trackVolSlider.hasFocus()))
            {
                this.visibleTrackRows[1].trackVolSlider.setCurrentValue((this.visibleTrackRows[1].trackVolSlider.getCurrentValue() + value));
            }
            else if ((this.visibleTrackRows[2].trackVolSlider.hasFocus()))
            {
                this.visibleTrackRows[2].trackVolSlider.setCurrentValue((this.visibleTrackRows[2].trackVolSlider.getCurrentValue() + value));
            }
            else if ((this.visibleTrackRows[3].trackVolSlider.hasFocus()))
            {
                this.visibleTrackRows[3].trackVolSlider.setCurrentValue((this.visibleTrackRows[3].trackVolSlider.getCurrentValue() + value));
            }
            else if ((this.advTrackView.isVisible()))
            {
                this.advTrackView.encoderChanged(value);
            }
        }
        
        /// <summary>
        /// Returns true when a combobox scrolled up by one. With no combobox open, it returns
        /// whatever the editor's keyUp gives, or false when the editor is hidden.
        /// </summary>
        protected override bool keyUpPressed()
        {
            if ((this.instrCombobox.isVisible() && !this.advTrackView.isVisible()))
            {
                this.instrCombobox.scroll(-1);
                return true;
            }
            if ((this.combobox.isVisible() && !this.advTrackView.isVisible()))
            {
                this.combobox.scroll(-1);
                return true;
            }
            return (this.advTrackView.isVisible() && this.advTrackView.keyUp());
        }
        
        /// <summary>
        /// Mirrors keyUpPressed but scrolls down by one.
        /// </summary>
        protected override bool keyDownPressed()
        {
            if ((this.instrCombobox.isVisible() && !this.advTrackView.isVisible()))
            {
                this.instrCombobox.scroll(1);
                return true;
            }
            if ((this.combobox.isVisible() && !this.advTrackView.isVisible()))
            {
                this.combobox.scroll(1);
                return true;
            }
            return (this.advTrackView.isVisible() && this.advTrackView.keyDown());
        }
        
        /// <summary>
        /// The base handler gets the first chance. Enter on an open combobox commits its selection
        /// through the combobox's commit delegate. Otherwise Enter goes to the editor if it is
        /// visible.
        /// </summary>
        protected override bool keyEnterPressed()
        {
            if (base.keyEnterPressed())
            {
                return true;
            }
            if ((this.instrCombobox.isVisible() && !this.advTrackView.isVisible()))
            {
                this.instrCombobox.enter();
                return true;
            }
            if ((this.combobox.isVisible() && !this.advTrackView.isVisible()))
            {
                this.combobox.enter();
                return true;
            }
            if (this.advTrackView.isVisible())
            {
                return this.advTrackView.enter();
            }
            return base.keyEnterPressed();
        }
        
        /// <summary>
        /// Esc unwinds one layer at a time: base handler, then the instrument combobox's own esc,
        /// then closing the channel list, then the editor. With nothing open, Esc leaves to the
        /// main form.
        /// </summary>
        protected override bool keyEscPressed()
        {
            if (base.keyEscPressed())
            {
                return true;
            }
            if ((this.instrCombobox.isVisible() && !this.advTrackView.isVisible()))
            {
                this.instrCombobox.esc();
                return true;
            }
            if ((this.combobox.isVisible() && !this.advTrackView.isVisible()))
            {
                this.combobox.Hide();
                return true;
            }
            else if ((this.advTrackView.isVisible()))
            {
                // If the editor handles Esc itself, it stays open and the help window is reset to
                // the editor page. Otherwise the editor is closed and the track list is shown
                // again.
                if (this.advTrackView.esc())
                {
                    Program.helpForm.setWindow("edittrack_accordion");
                    return true;
                }
                this.advTrackView.Hide();
                this.setContentVisible(true);
                return true;
            }
            else
            {
                this.Hide();
                Program.showMainForm();
                return true;
            }
        }

        /// <summary>
        /// While the engine is playing, Stop gets the base behaviour. Otherwise Stop only silences
        /// all sound.
        /// </summary>
        protected override void keyStopPressed()
        {
            if (this.engine.isPlaying)
            {
                base.keyStopPressed();
            }
            else
            {
                this.engine.soundBoard.AllSoundOff();
            }
        }
        
        /// <summary>
        /// Commit callback for the instrument chooser. It applies the choice to actualTrack when
        /// that index is below 4, then redraws the rows so the new instrument name appears.
        /// </summary>
        private void instrumentSelectedFromCombobox(int val)
        {
            if ((this.actualTrack < 4))
            {
                bool isDrumKit;
                MidiEditor.GS_INSTRUMENT_NAME instru = this.instrCombobox.getSelectedInstrument(val, out isDrumKit);
                this.engine.soundBoard.AllSoundOff();
                this.engine.soundBoard.actualPatch.part[this.actualTrack].IsDrumKit = isDrumKit;
                this.engine.SendMasterParam(this.actualTrack, MidiTrackSettingsParameters.PrgChange, ((byte)(instru.PrgCh)));
                this.engine.SendMasterParam(this.actualTrack, MidiTrackSettingsParameters.BankSelect, ((byte)(instru.bank)));
                this.engine.SendMasterParam(this.actualTrack, MidiTrackSettingsParameters.Inserts, ((byte)(instru.Insert)));
                this.showVisibleTrackRows();
            }
        }
        
        /// <summary>
        /// Finds the row that owns the sender by identity against seven controls of each row.
        /// Example: row 2's volume slider gives 2. When nothing matches, the loop ends at the array
        /// length and -1 is returned, which every caller checks.
        /// </summary>
        private int getGuiTrackIndex(object sender)
        {
            int trackBtn = 0;
            for (trackBtn = 0; (trackBtn < this.visibleTrackRows.Length); trackBtn++)
            {
                if ((((((((sender == this.visibleTrackRows[trackBtn].trackPlusBtn) 
                                || (sender == this.visibleTrackRows[trackBtn].trackSoloBtn)) 
                                || (sender == this.visibleTrackRows[trackBtn].trackVolSlider)) 
                                || (sender == this.visibleTrackRows[trackBtn].trackInstrName)) 
                                || (sender == this.visibleTrackRows[trackBtn].trackNum)) 
                                || (sender == this.visibleTrackRows[trackBtn].trackVolLab)) 
                                || (sender == this.visibleTrackRows[trackBtn].trackBg)))
                {
                    break;
                }
            }
            if ((trackBtn < this.visibleTrackRows.Length))
            {
                return trackBtn;
            }
            return -1;
        }
        
        /// <summary>
        /// Resets the number and name colours of every other row and highlights the target row only
        /// if it is visible. Only then does actualTrack change. The title and panel frame follow
        /// actualTrack, so asking for a hidden row keeps the previous title. Any exception while
        /// drawing is discarded.
        /// </summary>
        private void drawFocusTrackRow(int trackNum)
        {
            try
            {
                for (int i = 0; (i < this.visibleTrackRows.Length); i++)
                {
                    GUIAccordionTrackRow row = this.visibleTrackRows[i];
                    if ((i == trackNum))
                    {
                        if (row.isVisible())
                        {
                            this.actualTrack = trackNum;
                            row.trackNum.setTextColor(this.focusColor);
                            row.trackNum.draw();
                            row.trackInstrName.setTextColor(this.focusColor);
                            row.trackInstrName.draw();
                        }
                    }
                    else
                    {
                        row.trackNum.setTextColor(row.defaultTextColor);
                        row.trackNum.draw();
                        row.trackInstrName.setTextColor(row.defaultTextColor);
                        row.trackInstrName.draw();
                    }
                }
                // Tracks 2 and 3 share panel frame 2 and differ only in the layer number in the
                // title.
                switch (this.actualTrack)
                {
                    case 0:
                        this.accordionLabel.setText("Chords");
                        this.accordionPanel.setFrameNumber(0);
                        break;
                    case 1:
                        this.accordionLabel.setText("Bass");
                        this.accordionPanel.setFrameNumber(1);
                        break;
                    case 2:
                        this.accordionLabel.setText("Keyboard - layer 1");
                        this.accordionPanel.setFrameNumber(2);
                        break;
                    case 3:
                        this.accordionLabel.setText("Keyboard - layer 2");
                        this.accordionPanel.setFrameNumber(2);
                        break;
                }
                this.accordionLabel.draw();
                this.accordionPanel.draw();
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Shows and fills the rows whose part is active and hides the rest. Example: with parts 0
        /// to 2 active, row 3 is hidden. Nothing happens while the patch is null.
        /// </summary>
        private void showVisibleTrackRows()
        {
            if ((this.actualPatch == null))
            {
                return;
            }
            for (int i = 0; (i < this.visibleTrackRows.Length); i++)
            {
                // The bound check against part.Length keeps a patch with fewer parts from indexing
                // past its end.
                if ((((i >= 0) && (i < this.actualPatch.part.Length)) 
                            && this.actualPatch.part[i].IsActive))
                {
                    this.updateVisibleTrackVal(i);
                    this.visibleTrackRows[i].Show();
                }
                else
                {
                    this.visibleTrackRows[i].Hide();
                }
            }
        }
        
        private void hideVisibleTrackRows()
        {
            for (int i = 0; (i < this.visibleTrackRows.Length); i++)
            {
                this.visibleTrackRows[i].Hide();
            }
        }
        
        /// <summary>
        /// Copies one part's channel, instrument name, volume and solo state into its row. Inactive
        /// parts are left untouched.
        /// </summary>
        private void updateVisibleTrackVal(int i)
        {
            if ((this.actualPatch == null))
            {
                return;
            }
            if (((i < 0) 
                        && (i >= 4)))
            {
                return;
            }
            if (this.actualPatch.part[i].IsActive)
            {
                Parts part = this.actualPatch.part[i];
                // The channel is shown one-based: SrcChannel 0 shows "1".
                string trackNum = string.Format("{0}", (part.SrcChannel + 1));
                bool isDrumKit = actualPatch.part[i].IsDrumKit;
                // The displayed name is looked up from program, bank, insert and the drum-kit flag
                // together.
                string _name = MidiEditor.GetInstrumentName((int)part.PrgChange, (int)part.BankSelect, (int)part.Insert, isDrumKit);
                this.visibleTrackRows[i].trackNum.setText(trackNum);
                this.visibleTrackRows[i].trackNum.draw();
                this.visibleTrackRows[i].trackInstrName.setText(_name);
                this.visibleTrackRows[i].trackInstrName.draw();
                this.visibleTrackRows[i].trackVolSlider.setCurrentValue(part.volume);
                // Volume is padded to three digits: 5 shows "005" and 100 shows "100".
                this.visibleTrackRows[i].trackVolLab.setText(string.Format("{0:000}", ((int)(part.volume))));
                this.visibleTrackRows[i].trackVolLab.draw();
                // The solo button is selected only for SOLO. MUTE and every other status show it
                // unselected.
                switch (part.Mute)
                {
                    case MidiEditor.PlayStatus.MUTE:
                        this.visibleTrackRows[i].trackSoloBtn.setState(GUIButton.States.DEFAULT);
                        break;
                    case MidiEditor.PlayStatus.SOLO:
                        this.visibleTrackRows[i].trackSoloBtn.setState(GUIButton.States.SELECTED);
                        break;
                    default:
                        this.visibleTrackRows[i].trackSoloBtn.setState(GUIButton.States.DEFAULT);
                        break;
                }
            }
        }
        
        /// <summary>
        /// One row of controls for a single track. The controls are public so the form can wire
        /// their events and match senders in getGuiTrackIndex.
        /// </summary>
        private class GUIAccordionTrackRow : GUIView
        {
            /// <summary>
            /// These panels are static and shared by every row. The first constructor to run
            /// fetches them from Program, and later rows reuse the same objects.
            /// </summary>
            private static GUIPanel trackSliderOver = null;
            private static GUIPanel trackSliderCursor = null;
            private static GUIPanel statusBtnBkg = null;
            private static GUIPanel plusBtnBkg = null;
            public static int max_bar_w = 572;
            public static int x0_bar = 53;
            private int x;
            private int y;
            private int w;
            private int h;
            private int z = 1;
            /// <summary>
            /// The volume slider is 184 by 8 pixels. Labels use a text height of 26 and buttons are
            /// 33 pixels tall. All of these are centred vertically within the row height.
            /// </summary>
            private int wsl = 184;
            private int hsl = 8;
            private int hText = 26;
            private int hBtn = 33;
            private uint bgColor = 0xA9A9A9;
            private byte display;
            public GUIPanel trackBg;
            public GUILabel trackNum;
            public GUILabel trackInstrName;
            public GUIHorizontalSlider trackVolSlider;
            public GUILabel trackVolLab;
            public GUIButton trackSoloBtn;
            public GUIButton trackPlusBtn;
            /// <summary>
            /// The form's drawFocusTrackRow restores this colour on rows that lose focus.
            /// </summary>
            public uint defaultTextColor = 0x181E33;
        
            /// <summary>
            /// Geometry is stored before initializeComponents because every control position is
            /// derived from it.
            /// </summary>
            public GUIAccordionTrackRow(GUIController gCtrl, int x, int y, int w, int h) : 
                    base(gCtrl)
            {
                this.x = x;
                this.y = y;
                this.w = w;
                this.h = h;
                if ((trackSliderCursor == null))
                {
                    trackSliderCursor = Program.getSliderCursor184();
                }
                if ((trackSliderOver == null))
                {
                    trackSliderOver = Program.getSliderOver184();
                }
                if ((statusBtnBkg == null))
                {
                    statusBtnBkg = Program.getStatusBtnBkg();
                }
                if ((plusBtnBkg == null))
                {
                    plusBtnBkg = Program.getPlusBtnBkg();
                }
                this.initializeComponents();
            }
            
            /// <summary>
            /// Lays out the controls left to right at fixed offsets from the row origin and creates
            /// them all hidden.
            /// </summary>
            protected override void initializeComponents()
            {
                this.trackBg = new GUIPanel(this.gui);
                this.trackBg.init("accordion_track_bg.png", this.x, this.y, this.z, this.w, this.h, 1, false, this.display);
                this.trackBg.setVisible(false);
                this.trackBg.draw();
                this.trackNum = new GUILabel(this.gui);
                // With a 50-pixel row, the channel label sits at y + ((50 - 26) / 2 + 3) = y + 15
                // and is 23 pixels tall.
                this.trackNum.init("01", (this.x + 16), (this.y + (((this.h - this.hText) / 2) + 3)), this.z, 35, (this.hText - 3), this.display);
                this.trackNum.setBackColor(((uint)(16777215)));
                this.trackNum.setTextColor(this.defaultTextColor);
                // Enlarges the label's touch area, which makes the small channel label easier to
                // hit.
                this.trackNum.extendTouchArea(30, 0);
                this.trackNum.setTextFont(new GL_Font("TitilliumMaps26L-750wt", (this.hText - 2)));
                this.trackNum.setHorizAlign(6);
                this.trackNum.setVisible(false);
                this.trackNum.draw();
                this.trackInstrName = new GUILabel(this.gui);
                // The name label is centred: y + (50 - 26) / 2 = y + 12.
                this.trackInstrName.init("GUITAR 1", (this.x + 100), (this.y + ((this.h - this.hText) / 2)), this.z, 200, this.hText, this.display);
                this.trackInstrName.setBackColor(this.bgColor);
                this.trackInstrName.setTextColor(this.defaultTextColor);
                this.trackInstrName.setTextFont(new GL_Font("TitilliumMaps26L-750wt", (this.hText - 2)));
                this.trackInstrName.setHorizAlign(0);
                this.trackInstrName.setVisible(false);
                this.trackInstrName.draw();
                Program.help.add(this.trackInstrName, "trackInstrName_accordion");
                // The slider sits at x + 364, y + (50 - 8) / 2 = y + 21.
                int xsl = (x + 364);
                int ysl = (this.y + ((this.h - this.hsl) / 2));
                this.trackVolSlider = new GUIHorizontalSlider(this.gui);
                this.trackVolSlider.setBorders(0, 0, 0);
                this.trackVolSlider.init("edit_slider_small_bg.png", xsl, ysl, this.z, this.wsl, this.hsl, 1, false, ((byte)(0)));
                this.trackVolSlider.initForeground(trackSliderOver);
                this.trackVolSlider.initKnob(trackSliderCursor);
                // Dragging is disabled and the range 0 to 127 matches the volume byte the form
                // sends to the engine.
                this.trackVolSlider.disableMouseDragEvent();
                this.trackVolSlider.setMaxValue(127);
                this.trackVolSlider.setMinValue(0);
                this.trackVolSlider.setCurrentValue(0);
                this.trackVolSlider.setVisible(false);
                this.trackVolSlider.draw();
                Program.help.add(this.trackVolSlider, "trackVolSlider_accordion");
                int hLabSmall = 20;
                this.trackVolLab = new GUILabel(this.gui);
                // The volume label sits at x + 555, y + (50 - 20) / 2 = y + 15.
                this.trackVolLab.init("000", (this.x + 555), (this.y + ((this.h - hLabSmall) / 2)), this.z, 30, hLabSmall, this.display);
                this.trackVolLab.setBackColor(this.bgColor);
                this.trackVolLab.setTextColor(this.defaultTextColor);
                this.trackVolLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", hLabSmall));
                this.trackVolLab.setHorizAlign(2);
                this.trackVolLab.setVisible(false);
                this.trackVolLab.draw();
                Program.help.add(this.trackVolLab, "trackVolLab_accordion");
                uint txtColorOff = ((uint)(0x000000));
                uint txtColorOn = ((uint)(0x000000));
                this.trackSoloBtn = new GUIButton(this.gui);
                // The buttons are centred with integer division: y + (50 - 33) / 2 = y + 8. The
                // solo button is at x + 595 and the plus button at x + 640.
                this.trackSoloBtn.init(statusBtnBkg, (this.x + 595), (this.y + ((this.h - this.hBtn) / 2)), this.z, this.display);
                this.trackSoloBtn.setBackColor(this.bgColor);
                this.trackSoloBtn.setHorizAlign(6);
                this.trackSoloBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 16));
                this.trackSoloBtn.setText("SOLO");
                this.trackSoloBtn.setTextColorForState(txtColorOff, GUIButton.States.DEFAULT);
                this.trackSoloBtn.setTextColorForState(txtColorOn, GUIButton.States.SELECTED);
                this.trackSoloBtn.setState(GUIButton.States.DEFAULT);
                this.trackSoloBtn.setVisible(false);
                this.trackSoloBtn.draw();
                Program.help.add(this.trackSoloBtn, "trackSoloBtn_accordion");
                this.trackPlusBtn = new GUIButton(this.gui);
                this.trackPlusBtn.init(plusBtnBkg, (this.x + 640), (this.y + ((this.h - this.hBtn) / 2)), this.z, this.display);
                this.trackPlusBtn.setBackColor(this.bgColor);
                this.trackPlusBtn.setHorizAlign(6);
                this.trackPlusBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 16));
                this.trackPlusBtn.setText("");
                this.trackPlusBtn.setTextColorForState(txtColorOff, GUIButton.States.DEFAULT);
                this.trackPlusBtn.setTextColorForState(txtColorOn, GUIButton.States.SELECTED);
                this.trackPlusBtn.setState(GUIButton.States.DEFAULT);
                this.trackPlusBtn.setVisible(false);
                this.trackPlusBtn.draw();
                Program.help.add(this.trackPlusBtn, "trackPlusBtn_accordion");
            }
            
            /// <summary>
            /// Sets and redraws the visibility of all seven controls together. The row's show and
            /// hide overrides both route here, so the controls never get out of step.
            /// </summary>
            private void setComponentsVisible(bool value)
            {
                this.trackBg.setVisible(value);
                this.trackBg.draw();
                this.trackNum.setVisible(value);
                this.trackNum.draw();
                this.trackInstrName.setVisible(value);
                this.trackInstrName.draw();
                this.trackVolSlider.setVisible(value);
                this.trackVolSlider.draw();
                this.trackVolLab.setVisible(value);
                this.trackVolLab.draw();
                this.trackSoloBtn.setVisible(value);
                this.trackSoloBtn.draw();
                this.trackPlusBtn.setVisible(value);
                this.trackPlusBtn.draw();
            }
            
            protected override void showComponents()
            {
                this.setComponentsVisible(true);
            }
            
            protected override void hideComponents()
            {
                this.setComponentsVisible(false);
            }
        }
    }
}
