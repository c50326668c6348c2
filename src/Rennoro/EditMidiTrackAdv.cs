/*
 * Builds and runs a two-page panel for editing one MIDI track's settings, driven by touch events
 * and by encoder and key calls from outside. The caller hands in the track with setTrackNum and,
 * optionally, delegates; showComponents then copies the track's values into the controls and
 * attaches handlers. The first page shows volume, pan, reverb and chorus sliders, velocity,
 * transpose and insert pickers, mute, solo, undo and an instrument browser. The second page,
 * entered through the edit-sound button and left with esc, shows attack, decay, sustain and
 * release values with a graph, plus cutoff and resonance sliders. Every edit writes straight into
 * the shared track object and goes out through sendToEngine, tagged with the track number as
 * channel. The editsound flag records which page is up, and it decides which handler set must be
 * unlinked.
 */
using System;
using GUI;

namespace Rennoro
{
    /// <summary>
    /// One view object serves whichever track was last passed to setTrackNum. The nested row class
    /// builds the slider rows, and initializeComponents builds every other control once, hidden.
    /// Showing and hiding only toggle visibility and re-link the events.
    /// </summary>
    class EditMidiTrackAdv : GUIView
    {
        /// <summary>
        /// These public static sizes set the back panel and every slider row width. Because they
        /// are mutable statics, a change affects all instances and any row built after it.
        /// </summary>
        public static int WIDTH = 679;
        /// <summary>
        /// HEIGHT is used only as the back panel's height in initializeComponents.
        /// </summary>
        public static int HEIGHT = 391; 

        /// <summary>
        /// y0 is the top edge of the panel, and x0 below is its left edge. Every control position
        /// is an offset from these two, so moving the panel means changing them before
        /// initializeComponents runs.
        /// </summary>
        int y0 = 89;
        /// <summary>
        /// h_advRow1 is the height of the header row and of the instrument row. With a value of 66,
        /// the second row starts at y0 + 66.
        /// </summary>
        int h_advRow1 = 66;
        /// <summary>
        /// h_advRow2 is the height of each slider row and of the velocity/transpose/insert row.
        /// Successive rows step down by 51 pixels from y1.
        /// </summary>
        int h_advRow2 = 51;
        /// <summary>
        /// These three text heights act as both label heights and font sizes: 22 for row text, 26
        /// for titles and the instrument name, and 20 for the PRG/BNK/CH labels. Vertical centring
        /// uses (rowHeight - textHeight) / 2.
        /// </summary>
        int h_advText = 22;
        int h_advTextBig = 26;
        int h_advTextSmall = 20;
        /// <summary>
        /// h_advBtn is the button height used for the mute, solo, undo, reset, instrument and
        /// edit-sound buttons. The modified-sound button adds 13 pixels to it.
        /// </summary>
        int h_advBtn = 50;
        /// <summary>
        /// advTextColor is the resting text colour. advSoundLabel_OnFocusChanged and showEditSound
        /// put the ADSR labels back to it when focus leaves them.
        /// </summary>
        private uint advTextColor = 1580595;
        /// <summary>
        /// advBgColorHeader backs the header-row controls, and advBgColorBody backs the body labels
        /// and hidePanel. Both are passed as-is to the GUI colour setters.
        /// </summary>
        private uint advBgColorHeader = 8289918;
        private uint advBgColorBody = 12500670;

        /// <summary>
        /// currentTrackNum serves as the channel in every sendToEngine call and as the CH label
        /// (shown plus one). hideComponents sets it to -1, so setTrackNum must be called again
        /// before the next show.
        /// </summary>
        private int currentTrackNum;
        /// <summary>
        /// The track object is edited in place. Every handler assigns its fields directly, so the
        /// caller sees changes at once, without any commit step.
        /// </summary>
        private MidiEditor.Track currentTrack;

        /// <summary>
        /// Both comboboxes come from Program and are shared. The generic one is cleared and
        /// reconfigured with new item, count and commit delegates each time a picker opens, so
        /// whichever handler opened it last owns its commit.
        /// </summary>
        private InstrumentsCombobox instrumentCombobox;
        private ComboboxView combobox;

        /// <summary>
        /// editsound is true only while the edit-sound page is up. setAdvancedComponentsVisible
        /// clears it, showEditSound sets it last, and hideEditSound and esc test it.
        /// </summary>
        private Boolean editsound;
        /// <summary>
        /// When showHarmTrack is true and the track number matches Setup.harmMidiTrack minus one,
        /// the instrument label gets a " (Harmonizer)" suffix. The constructor starts it at true.
        /// </summary>
        private Boolean showHarmTrack;
        /// <summary>
        /// readonlyMode is read when events are linked and when slider values are pushed. Setting
        /// it therefore takes effect only at the next show or updateView.
        /// </summary>
        private Boolean readonlyMode;
        /// <summary>
        /// These hide flags are stored by hideUIControl and applied by setAdvancedComponentsVisible
        /// each time the first page is shown.
        /// </summary>
        private Boolean hideTranspose;
        private Boolean hideVelocity;
        private Boolean hideInstrument;

        /// <summary>
        /// When instrumentSendDelegate is null, instrument changes fall back to two separate
        /// sendToEngine calls. A null engineSendDelegate makes every engine send a no-op, and the
        /// undo delegate is null-checked before it is invoked.
        /// </summary>
        protected InstrumentSendDelegate instrumentSendDelegate;
        protected EngineSendTrackDelegate engineSendDelegate;
        protected UndoEditTrackDelegate undoDelegate;

        /// <summary>
        /// z and display are passed unchanged to every control's init call, so all controls share
        /// one layer and one display target.
        /// </summary>
        private int z = 0;
        private byte display = (byte)0;

        // Componenti view EDIT MIDI TRACK ADVANCED

        private int x0 = 0;
        /// <summary>
        /// backPanel is the panel background, loaded with two frames. Frame 0 is set for the track
        /// page and frame 1 for the edit-sound page. A click on it closes any open picker.
        /// </summary>
        private GUIPanel backPanel;

        private GUILabel advTitleLab;
        private GUILabel advTitleLab2;
        private GUIButton advMuteBtn;
        private GUIButton advModifiedSoundBtn;
        private GUIButton advSoloBtn;
        private GUIButton advUndoBtn;
        private GUILabel advInstrLab;
        private GUIButton advInstrBtn;
        private GUIButton advEditSoundBtn;
        private GUILabel advPrgLab;
        private GUILabel advBankLab;
        private GUILabel advChLab;
        /// <summary>
        /// The four first-page slider rows. Each exposes its name label, value label and slider, so
        /// this class can attach handlers and set values directly.
        /// </summary>
        private GUISongAdvancedRow advVolumeRow;
        private GUISongAdvancedRow advPanPotRow;
        private GUISongAdvancedRow advReverbRow;
        private GUISongAdvancedRow advChorusRow;

        private GUILabel advAttackLabel;
        private GUILabel advAttackValue;
        private GUILabel advDecayLabel;
        private GUILabel advDecayValue;
        private GUILabel advSustainLabel;
        private GUILabel advSustainValue;
        private GUILabel advReleaseLabel;
        private GUILabel advReleaseValue;

        /// <summary>
        /// The cutoff and resonance rows belong to the edit-sound page. They use the same row class
        /// and share advParamSlider_OnCursorMoving with the first-page sliders.
        /// </summary>
        private GUISongAdvancedRow advCFilterRow;
        private GUISongAdvancedRow advResonanceRow;

        /// <summary>
        /// The graph receives each ADSR value minus 64. It is redrawn whenever an ADSR value
        /// changes through the encoder or updateAdvancedTrackInfo.
        /// </summary>
        private GUIADSRGraph advADSRGraph;

        private GUILabel advVelocityLab;
        private GUILabel advVelocityVal;
        /// <summary>
        /// Each small arrow panel opens its picker. The value labels next to them are linked to the
        /// same handlers, so tapping either one opens the list.
        /// </summary>
        private GUIPanel advVelocityBtn;
        private GUILabel advTranspLab;
        private GUILabel advTranspVal;
        private GUIPanel advTranspBtn;
        private GUILabel advInsertLab;
        private GUILabel advInsertVal;
        private GUIPanel advInsertBtn;

        /// <summary>
        /// hidePanel is a plain panel in the body colour, laid over the velocity and/or transpose
        /// area when hideUIControl hides them. hideUIControl sets its position and size.
        /// </summary>
        private GUIPanel hidePanel;
        /// <summary>
        /// reset appears only on the edit-sound page. It puts the six sound parameters back to 64
        /// and resends them.
        /// </summary>
        private GUIButton reset;

        /// <summary>
        /// One labelled slider row: a name label, a value label and a horizontal slider, all
        /// positioned from the row's x, y and h. Its show/hide overrides toggle all three together.
        /// </summary>
        private class GUISongAdvancedRow : GUIView
        {
            private int x;
            private int y;
            private int w;
            private int h;
            /// <summary>
            /// wsl and hsl are the slider's pixel width and height. hText is the height and font
            /// size of both labels. bgColor and textColor repeat the outer class's body colours.
            /// </summary>
            private int wsl = 350;
            private int hsl = 14;
            private int hText = 22;
            private uint bgColor = 12500670;
            private uint textColor = 1580595;

            private byte display = (byte)0;
            private int z = 0;

            public GUILabel paramName;
            public GUILabel paramVal;
            public GUIHorizontalSlider paramSlider;
            private GUIPanel paramSliderOver;
            private GUIPanel paramSliderCursor;

            /// <summary>
            /// The geometry must be stored, and the cursor and overlay fetched, before
            /// initializeComponents runs, because that method reads all of them to place and build
            /// the slider.
            /// </summary>
            public GUISongAdvancedRow(GUIController gCtrl, int x, int y, int w, int h)
                : base(gCtrl)
            {
                this.x = x;
                this.y = y;
                this.w = w;
                this.h = h;
                // The knob and overlay graphics come from Program, and initForeground and initKnob
                // hand them to this row's slider.
                paramSliderCursor = Program.getSliderCursor350();
                paramSliderOver = Program.getSliderOver350();
                initializeComponents();
            }

            protected override void initializeComponents()
            {
                paramName = new GUILabel(gui);
                // Labels are centred vertically in the row. With h = 51 and hText = 22, the top is
                // y + 29 / 2 = y + 14 after integer division.
                paramName.init("PARAM 1", x + 10, y + (h - hText) / 2, z, 167, hText, display);
                paramName.setBackColor(bgColor);
                paramName.setTextColor(textColor);
                paramName.setTextFont(new GL_Font("TitilliumMaps26L-750wt", hText));
                paramName.setHorizAlign(0);
                paramName.setVisible(false);
                paramName.draw();
                paramVal = new GUILabel(gui);
                // The value label sits 217 pixels in from the row's x and is 38 wide. The outer
                // class rewrites its text on every slider change.
                paramVal.init("000", x + 217, y + (h - hText) / 2, z, 38, hText, display);
                paramVal.setBackColor(bgColor);
                paramVal.setTextColor(textColor);
                paramVal.setTextFont(new GL_Font("TitilliumMaps26L-750wt", hText));
                paramVal.setHorizAlign(2);
                paramVal.setVisible(false);
                paramVal.draw();
                // The slider starts 296 pixels in from x. Its vertical offset is (51 - 14) / 2 =
                // 18 for a 51-pixel row.
                int xsl = x + 296;
                int ysl = y + (h - hsl) / 2;
                paramSlider = new GUIHorizontalSlider(gui);
                paramSlider.setBorders(0, 0, 0);
                paramSlider.init("edit_adv_slider_bg.png", xsl, ysl, z, wsl, hsl, 1, true, (byte)0);
                paramSlider.initForeground(paramSliderOver);
                paramSlider.initKnob(paramSliderCursor);
                paramSlider.disableMouseDragEvent();
                // The range defaults to 0..127 with the value at 0. The pan row overrides it
                // afterwards to -64..63, and updateAdvancedTrackInfo supplies the real value.
                paramSlider.setMaxValue(127);
                paramSlider.setMinValue(0);
                paramSlider.setCurrentValue(0);
                // All three parts start hidden and are drawn once in that state. They appear only
                // when the row's showComponents runs.
                paramSlider.setVisible(false);
                paramSlider.draw();
            }

            /// <summary>
            /// Each part's visibility is set first and then drawn. Drawing them in the same order
            /// keeps the three parts in step.
            /// </summary>
            private void setComponentsVisible(bool value)
            {
                paramName.setVisible(value);
                paramVal.setVisible(value);
                paramSlider.setVisible(value);
                paramName.draw();
                paramVal.draw();
                paramSlider.draw();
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
       
        // Constructor
        public EditMidiTrackAdv(GUIController gCtrl) : base(gCtrl) {
            instrumentCombobox = Program.getCombobox_instruments();
            combobox = Program.getCombobox();
            editsound = false;
            showHarmTrack = true;
            engineSendDelegate = null;
            instrumentSendDelegate = null;
            initializeComponents();
        }

        /// <summary>
        /// This only stores the values and redraws nothing. The controls pick them up on the next
        /// showComponents or updateView.
        /// </summary>
        public void setTrackNum(int trackNum, MidiEditor.Track track) {
            currentTrackNum = trackNum;
            currentTrack = track;
        }

        /// <summary>
        /// Returns -1 after hideComponents has run, until setTrackNum is called again.
        /// </summary>
        public int getTrackNum() {
            return currentTrackNum;
        }

        public MidiEditor.Track getTrackObj()
        {
            return currentTrack;
        }

        /// <summary>
        /// Affects only the instrument label text. It is applied the next time the label is
        /// rewritten.
        /// </summary>
        public void showHarmonizerTrack(Boolean val) {
            showHarmTrack = val;
        }

        public void setEngineSendDelegate(EngineSendTrackDelegate deleg)
        {
            engineSendDelegate = deleg;
        }

        public void setInstrumentSendDelegate(InstrumentSendDelegate deleg)
        {
            instrumentSendDelegate = deleg;
        }

        public void setUndoDelegate(UndoEditTrackDelegate deleg)
        {
            undoDelegate = deleg;
        }

        /// <summary>
        /// This is the single path for engine updates apart from instrument selection with a
        /// delegate set. When no delegate is set, the call is silently dropped.
        /// </summary>
        protected void sendToEngine(int channel, MidiTrackSettingsParameters type, int val)
        {
            if (engineSendDelegate != null)
            {
                engineSendDelegate(channel, type, val);
            }
        }

        /// <summary>
        /// Handlers are attached or skipped at link time based on this flag, so it should be set
        /// before showComponents.
        /// </summary>
        public void setReadonlyMode(Boolean readmode)
        {
            readonlyMode = readmode;
        }

        /// <summary>
        /// Stores the three flags and places hidePanel over the hidden group in the bottom row, at
        /// y0 + 347, 42 high. Velocity hidden alone gives x0 + 100 and 97 wide. Transpose hidden
        /// alone gives x0 + 310 and 77 wide. Otherwise the panel is x0 + 100 and 288 wide, covering
        /// both groups. hideInstrument does not move the panel.
        /// </summary>
        public void hideUIControl(Boolean hInstrum, Boolean hVelcity, Boolean hTransp)
        {
            hideInstrument = hInstrum;
            hideVelocity = hVelcity;
            hideTranspose = hTransp;

            if (hideVelocity == true && hideTranspose == false)
            {
                hidePanel.setPos((x0 + 100), (y0 + 347));
                hidePanel.setSize(97, 42);
            }
            else if (hideVelocity == false && hideTranspose == true)
            {
                hidePanel.setPos((x0 + 310), (y0 + 347));
                hidePanel.setSize(77, 42);
            }
            else
            {
                hidePanel.setPos((x0 + 100), (y0 + 347));
                hidePanel.setSize(288, 42);
            }
        }

        /// <summary>
        /// The order matters. The back panel goes to frame 0 first, then the track values are
        /// loaded into the controls, and only then are controls shown and handlers linked. This way
        /// no handler fires against stale values.
        /// </summary>
        protected override void showComponents()
        {
            Program.helpForm.setWindow("edittrack");
            backPanel.setVisible(true);
            backPanel.setFrameNumber(0);
            backPanel.draw();

            updateAdvancedTrackInfo(currentTrackNum, currentTrack);

            showAdvancedComponents();

            // The undo button is returned to DEFAULT on each show unless it is DISABLED, so a
            // disabled state set through setButtonUndoState survives hide and show.
            if (advUndoBtn.getState() != GUIButton.States.DISABLED)
            {
                advUndoBtn.setState(GUIButton.States.DEFAULT);
                advUndoBtn.draw();
            }

            // The modified-sound badge is not handled by setAdvancedComponentsVisible, so its
            // visibility is set here from the track's IsSoundModified flag.
            showModifiedSoundButton();
       }

        /// <summary>
        /// Leaves edit-sound mode first, so its handlers are unlinked, then hides the first page
        /// and unlinks its handlers. currentTrackNum is reset, but currentTrack is kept.
        /// </summary>
        protected override void hideComponents()
        {
            currentTrackNum = -1;

            backPanel.setVisible(false);
            backPanel.draw();

            hideEditSound();

            hideAdvancedComponents();

            advModifiedSoundBtn.setVisible(false);
            advModifiedSoundBtn.draw();
        }
       

        /// <summary>
        /// Attaches the first-page handlers. When readonlyMode is true, only the edit-sound button
        /// and the back panel are linked, so the sliders, pickers and mute/solo/undo stay inert.
        /// Each call adds handlers, so it must be balanced by unlinkSongAdvancedEvents.
        /// </summary>
        private void linkSongAdvancedEvents()
        {
            if (readonlyMode == false)
            {
                // All four sliders share one handler, which tells them apart by comparing the
                // sender with each row's slider.
                advVolumeRow.paramSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
                // Taps on a row's name or value label only give its slider focus, so the encoder
                // can then adjust it.
                advVolumeRow.paramName.enableMouseDownEvent();
                advVolumeRow.paramName.OnMouseDown += new GUIBase.MouseDownEventHandler(advVolumeLabel_OnMouseDown);
                advVolumeRow.paramVal.enableMouseDownEvent();
                advVolumeRow.paramVal.OnMouseDown += new GUIBase.MouseDownEventHandler(advVolumeLabel_OnMouseDown);

                advPanPotRow.paramSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
                advPanPotRow.paramName.enableMouseDownEvent();
                advPanPotRow.paramName.OnMouseDown += new GUIBase.MouseDownEventHandler(advPanPotLabel_OnMouseDown);
                advPanPotRow.paramVal.enableMouseDownEvent();
                advPanPotRow.paramVal.OnMouseDown += new GUIBase.MouseDownEventHandler(advPanPotLabel_OnMouseDown);

                advReverbRow.paramSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
                advReverbRow.paramName.enableMouseDownEvent();
                advReverbRow.paramName.OnMouseDown += new GUIBase.MouseDownEventHandler(advReverbLabel_OnMouseDown);
                advReverbRow.paramVal.enableMouseDownEvent();
                advReverbRow.paramVal.OnMouseDown += new GUIBase.MouseDownEventHandler(advReverbLabel_OnMouseDown);

                advChorusRow.paramSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
                advChorusRow.paramName.enableMouseDownEvent();
                advChorusRow.paramName.OnMouseDown += new GUIBase.MouseDownEventHandler(advChorusLabel_OnMouseDown);
                advChorusRow.paramVal.enableMouseDownEvent();
                advChorusRow.paramVal.OnMouseDown += new GUIBase.MouseDownEventHandler(advChorusLabel_OnMouseDown);

                // Mute and solo toggle the track's single MuteSolo field, so the two handlers also
                // reset each other's button.
                advMuteBtn.enableMouseDownEvent();
                advMuteBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advMuteBtn_OnMouseDown);
                advSoloBtn.enableMouseDownEvent();
                advSoloBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advSoloBtn_OnMouseDown);
                advInsertBtn.enableMouseDownEvent();
                advInsertBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advInsertBtn_OnMouseDown);
                advInstrBtn.enableMouseDownEvent();
                advInstrBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advInstrBtn_OnMouseDown);

                advTranspBtn.enableMouseDownEvent();
                advTranspBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advTranspBtn_OnMouseDown);
                advVelocityBtn.enableMouseDownEvent();
                advVelocityBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advVelocityBtn_OnMouseDown);
                advVelocityVal.enableMouseDownEvent();
                advVelocityVal.OnMouseDown += new GUIBase.MouseDownEventHandler(advVelocityBtn_OnMouseDown);
                advTranspVal.enableMouseDownEvent();
                advTranspVal.OnMouseDown += new GUIBase.MouseDownEventHandler(advTranspBtn_OnMouseDown);
                advInsertVal.enableMouseDownEvent();
                advInsertVal.OnMouseDown += new GUIBase.MouseDownEventHandler(advInsertBtn_OnMouseDown);
                advUndoBtn.enableMouseDownEvent();
                advUndoBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advUndoBtn_OnMouseDown);
        }
            // Linked even in readonly mode, so the edit-sound page can still be opened and any
            // picker closed with a tap on the background.
            advEditSoundBtn.enableMouseDownEvent();
            advEditSoundBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advEditSoundBtn_OnMouseDown);
            backPanel.enableMouseDownEvent();
            backPanel.OnMouseDown += new GUIBase.MouseDownEventHandler(backPanel_OnMouseDown);

       }

        /// <summary>
        /// Removes every handler that the link method can add, whether or not readonlyMode skipped
        /// it. With standard C# events, removing a delegate that was never added leaves the list
        /// unchanged. Removal matches on the same target and method, so a new delegate instance
        /// removes the earlier one.
        /// </summary>
        private void unlinkSongAdvancedEvents()
        {
            advVolumeRow.paramSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
            advVolumeRow.paramName.disableMouseDownEvent();
            advVolumeRow.paramName.OnMouseDown -= new GUIBase.MouseDownEventHandler(advVolumeLabel_OnMouseDown);
            advVolumeRow.paramVal.disableMouseDownEvent();
            advVolumeRow.paramVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(advVolumeLabel_OnMouseDown);

            advPanPotRow.paramSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
            advPanPotRow.paramName.disableMouseDownEvent();
            advPanPotRow.paramName.OnMouseDown -= new GUIBase.MouseDownEventHandler(advPanPotLabel_OnMouseDown);
            advPanPotRow.paramVal.disableMouseDownEvent();
            advPanPotRow.paramVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(advPanPotLabel_OnMouseDown);

            advReverbRow.paramSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
            advReverbRow.paramName.disableMouseDownEvent();
            advReverbRow.paramName.OnMouseDown -= new GUIBase.MouseDownEventHandler(advReverbLabel_OnMouseDown);
            advReverbRow.paramVal.disableMouseDownEvent();
            advReverbRow.paramVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(advReverbLabel_OnMouseDown);

            advChorusRow.paramSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
            advChorusRow.paramName.disableMouseDownEvent();
            advChorusRow.paramName.OnMouseDown -= new GUIBase.MouseDownEventHandler(advChorusLabel_OnMouseDown);
            advChorusRow.paramVal.disableMouseDownEvent();
            advChorusRow.paramVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(advChorusLabel_OnMouseDown);

            advMuteBtn.disableMouseDownEvent();
            advMuteBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advMuteBtn_OnMouseDown);
            advSoloBtn.disableMouseDownEvent();
            advSoloBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advSoloBtn_OnMouseDown);
            advInsertBtn.disableMouseDownEvent();
            advInsertBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advInsertBtn_OnMouseDown);
            advInstrBtn.disableMouseDownEvent();
            advInstrBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advInstrBtn_OnMouseDown);

            advEditSoundBtn.disableMouseDownEvent();
            advEditSoundBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advEditSoundBtn_OnMouseDown);

            advTranspBtn.disableMouseDownEvent();
            advTranspBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advTranspBtn_OnMouseDown);
            advVelocityBtn.disableMouseDownEvent();
            advVelocityBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advVelocityBtn_OnMouseDown);
            advVelocityVal.disableMouseDownEvent();
            advVelocityVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(advVelocityBtn_OnMouseDown);
            advTranspVal.disableMouseDownEvent();
            advTranspVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(advTranspBtn_OnMouseDown);
            advInsertVal.disableMouseDownEvent();
            advInsertVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(advInsertBtn_OnMouseDown);
            advUndoBtn.disableMouseDownEvent();
            advUndoBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advUndoBtn_OnMouseDown);

            backPanel.disableMouseDownEvent();
            backPanel.OnMouseDown -= new GUIBase.MouseDownEventHandler(backPanel_OnMouseDown);
        }

       
       
        /// <summary>
        /// Sets the first-page controls to the given visibility, applying the hide flags on top: a
        /// hidden control stays hidden when val is true. It also clears editsound and closes both
        /// pickers. The four slider rows and the modified-sound badge are handled by callers.
        /// </summary>
        private void setAdvancedComponentsVisible(Boolean val)
        {
            // Clearing editsound here matters because showEditSound calls hideAdvancedComponents
            // first and sets the flag to true only at its end.
            editsound = false;
            advTitleLab.setVisible(val);
            advMuteBtn.setVisible(val);
            advSoloBtn.setVisible(val);
            advUndoBtn.setVisible(val);
            advInstrLab.setVisible(val);
            if (hideInstrument == true)
            {
                advInstrBtn.setVisible(false);
            }
            else
            {
                advInstrBtn.setVisible(val);
            }
            advEditSoundBtn.setVisible(val);
            advPrgLab.setVisible(val);
            advBankLab.setVisible(val);
            advChLab.setVisible(val);

            if (hideVelocity == true)
            {
                advVelocityLab.setVisible(false);
                advVelocityVal.setVisible(false);
                advVelocityBtn.setVisible(false);
            }
            else
            {
                advVelocityLab.setVisible(val);
                advVelocityVal.setVisible(val);
                advVelocityBtn.setVisible(val);
            }

            if (hideTranspose == true)
            {
                advTranspLab.setVisible(false);
                advTranspVal.setVisible(false);
                advTranspBtn.setVisible(false);
            }
            else
            {
                advTranspLab.setVisible(val);
                advTranspVal.setVisible(val);
                advTranspBtn.setVisible(val);
            }

            // hidePanel shows only when the page is visible and at least one of velocity or
            // transpose is hidden. In every other case it is hidden, including whenever the whole
            // page hides.
            if (val == true && (hideTranspose == true || hideVelocity == true))
            {
                hidePanel.setVisible(true);
                hidePanel.draw();
            }
            else
            {
                hidePanel.setVisible(false);
                hidePanel.draw();
            }
           
            advInsertLab.setVisible(val);
            advInsertVal.setVisible(val);
            advInsertBtn.setVisible(val);

            // Every control is redrawn, including the ones forced hidden, so that a control hidden
            // by a flag is drawn in its hidden state.
            advTitleLab.draw();
            advMuteBtn.draw();
            advSoloBtn.draw();
            advUndoBtn.draw();
            advInstrLab.draw();
            advInstrBtn.draw();
            advEditSoundBtn.draw();
            advPrgLab.draw();
            advBankLab.draw();
            advChLab.draw();
            advVelocityLab.draw();
            advVelocityVal.draw();
            advVelocityBtn.draw();
            advTranspLab.draw();
            advTranspVal.draw();
            advTranspBtn.draw();
            advInsertLab.draw();
            advInsertVal.draw();
            advInsertBtn.draw();

            // Closing both pickers here means any page switch also dismisses an open list.
            hideCombobox();
        }

        /// <summary>
        /// Both comboboxes are hidden regardless of which one is open, because encoderChanged,
        /// enter and esc pick their target by testing visibility.
        /// </summary>
        private void hideCombobox()
        {
            combobox.Hide();
            instrumentCombobox.Hide();
        }
        
        /// <summary>
        /// Shows the page, then the four rows, and links handlers last, so no handler is attached
        /// to a control that is still hidden.
        /// </summary>
        private void showAdvancedComponents()
        {
            setAdvancedComponentsVisible(true);
            advVolumeRow.Show();
            advPanPotRow.Show();
            advReverbRow.Show();
            advChorusRow.Show();

            linkSongAdvancedEvents();
        }

        /// <summary>
        /// Mirrors showAdvancedComponents in reverse. The controller's active object is cleared
        /// only after the handlers are removed.
        /// </summary>
        private void hideAdvancedComponents()
        {
            setAdvancedComponentsVisible(false);
            advVolumeRow.Hide();
            advPanPotRow.Hide();
            advReverbRow.Hide();
            advChorusRow.Hide();

            unlinkSongAdvancedEvents();
            gui.setActiveGUIObj(null);
        }

       

        /// <summary>
        /// Returns false only for a null track. Every editing handler calls it before touching
        /// currentTrack.
        /// </summary>
        private Boolean assertMidiTrack(MidiEditor.Track track)
        {
            if (track == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Public entry to redraw every control from the current track, for example after the
        /// caller changed the track or undid an edit.
        /// </summary>
        public void updateView()
        {
            updateAdvancedTrackInfo(currentTrackNum, currentTrack);
        }

        /// <summary>
        /// Copies every track field into its control and does nothing when the track is null.
        /// Slider values, value labels, the ADSR labels and the graph are all written, so both
        /// pages reflect the track after this call.
        /// </summary>
        private void updateAdvancedTrackInfo(int trackNum, MidiEditor.Track track)
        {
            if (this.assertMidiTrack(track))
            {
                // Mute and solo buttons are synced from MuteSolo only when not DISABLED. Of the
                // two, at most one ends up SELECTED, because MuteSolo holds a single status.
                if (advSoloBtn.getState() != GUIButton.States.DISABLED)
                {
                    if (track.MuteSolo == MidiEditor.PlayStatus.SOLO)
                    {
                        advSoloBtn.setState(GUIButton.States.SELECTED);
                        advSoloBtn.draw();
                    }
                    else
                    {
                        advSoloBtn.setState(GUIButton.States.DEFAULT);
                        advSoloBtn.draw();
                    }
                }
                if (advMuteBtn.getState() != GUIButton.States.DISABLED)
                {
                    if (track.MuteSolo == MidiEditor.PlayStatus.MUTE)
                    {
                        advMuteBtn.setState(GUIButton.States.SELECTED);
                        advMuteBtn.draw();
                    }
                    else
                    {
                        advMuteBtn.setState(GUIButton.States.DEFAULT);
                        advMuteBtn.draw();
                    }
                }
                // Setup.harmMidiTrack is compared after subtracting one, while trackNum counts
                // from zero. For example, harmMidiTrack = 4 matches trackNum 3, which shows as "CH
                // 4".
                if (showHarmTrack == true && Setup.harmMidiTrack-1 == trackNum)
                {
                    advInstrLab.setText(MidiEditor.GetInstrumentName(track.PrgCh, track.Bank, track.Insert, track.IsDrumTrack).ToUpper()+ " (Harmonizer)");
                }
                else
                {
                    advInstrLab.setText(MidiEditor.GetInstrumentName(track.PrgCh, track.Bank, track.Insert, track.IsDrumTrack).ToUpper());
                }
                advInstrLab.draw();
                // The program number is shown one-based and the bank is shown raw. For example,
                // PrgCh 0 and Bank 8 show as "PRG 1" and "BNK 8".
                advPrgLab.setText("PRG " + (track.PrgCh + 1));
                advPrgLab.draw();
                advBankLab.setText("BNK " + (track.Bank));
                advBankLab.draw();
                advChLab.setText("CH " + (trackNum + 1));
                advChLab.draw();
                // Volume, reverb and chorus are shown raw on 0..127 sliders, and each slider also
                // takes readonlyMode here.
                advVolumeRow.paramSlider.setCurrentValue(track.Volume);
                advVolumeRow.paramSlider.setReadonlyMode(readonlyMode);
                advVolumeRow.paramVal.setText("" + track.Volume);
                advVolumeRow.paramVal.draw();
                // Pan is stored as 0..127 with 64 as centre, while the slider runs -64..63. So Pan
                // 64 shows 0, Pan 0 shows -64 and Pan 127 shows 63.
                advPanPotRow.paramSlider.setCurrentValue((track.Pan - 64));
                advPanPotRow.paramSlider.setReadonlyMode(readonlyMode);
                advPanPotRow.paramVal.setText("" + (track.Pan - 64));
                advPanPotRow.paramVal.draw();
                advReverbRow.paramSlider.setCurrentValue(track.Reverb);
                advReverbRow.paramSlider.setReadonlyMode(readonlyMode);
                advReverbRow.paramVal.setText("" + track.Reverb);
                advReverbRow.paramVal.draw();
                advChorusRow.paramSlider.setCurrentValue(track.Chorus);
                advChorusRow.paramSlider.setReadonlyMode(readonlyMode);
                advChorusRow.paramVal.setText("" + track.Chorus);
                advChorusRow.paramVal.draw();

                // ADSR values are stored as 0..127 and displayed minus 64. For example, 64 shows
                // "0", 127 shows "63" and 0 shows "-64". The graph gets the same offset values.
                this.updateADSRLabel(this.advAttackValue, track.Attack);
                this.updateADSRLabel(this.advReleaseValue, track.Release);
                this.updateADSRLabel(this.advSustainValue, track.Sustain);
                this.updateADSRLabel(this.advDecayValue, track.Decay);

                advADSRGraph.setAttackValue(track.Attack - 64);
                advADSRGraph.setDecayValue(track.Decay - 64);
                advADSRGraph.setSustainValue(track.Sustain - 64);
                advADSRGraph.setReleaseValue(track.Release - 64);

                // The cutoff and resonance sliders keep the stored 0..127 value, but their labels
                // show it minus 64. A stored 64 therefore puts the knob at mid-range and reads
                // "0".
                advCFilterRow.paramSlider.setCurrentValue(track.CutOff);
                advCFilterRow.paramSlider.setReadonlyMode(readonlyMode);
                advCFilterRow.paramVal.setText("" + (track.CutOff - 64));
                advCFilterRow.paramVal.draw();
                advResonanceRow.paramSlider.setCurrentValue(track.Resonance);
                advResonanceRow.paramSlider.setReadonlyMode(readonlyMode);
                advResonanceRow.paramVal.setText("" + (track.Resonance - 64));
                advResonanceRow.paramVal.draw();

                // Velocity and Insert are indexes into the MidiEditor name tables, and the pickers
                // store the chosen index directly.
                advVelocityVal.setText(MidiEditor.VelocityStr[track.Velocity]);
                advVelocityVal.draw();
                // The format "{0:+0;-0;0}" uses separate positive, negative and zero sections. 5
                // becomes "+5", -3 becomes "-3", and 0 becomes "0" with no sign.
                advTranspVal.setText(String.Format("{0:+0;-0;0}", track.Transpose));
                advTranspVal.draw();
                advInsertVal.setText(MidiEditor.InsertMidiName[track.Insert]);
                advInsertVal.draw();

                // The badge is refreshed last so it reflects the track after all fields have been
                // read.
                this.showModifiedSoundButton();
            }
        }

        /// <summary>
        /// Label taps only move focus. Through encoderChanged, the focused slider then takes
        /// encoder steps.
        /// </summary>
        void advVolumeLabel_OnMouseDown(object sender, int x, int y)
        {
            advVolumeRow.paramSlider.setFocus();
        }

        void advPanPotLabel_OnMouseDown(object sender, int x, int y)
        {
            advPanPotRow.paramSlider.setFocus();
        }

        void advReverbLabel_OnMouseDown(object sender, int x, int y)
        {
            advReverbRow.paramSlider.setFocus();
        }

        void advChorusLabel_OnMouseDown(object sender, int x, int y)
        {
            advChorusRow.paramSlider.setFocus();
        }

        /// <summary>
        /// A tap on empty background closes any open picker without committing it.
        /// </summary>
        void backPanel_OnMouseDown(object sender, int x, int y)
        {
            this.hideCombobox();
        }

        /// <summary>
        /// Shared by all six sliders. It writes the value into the matching track field, sends it
        /// to the engine on the track's channel and updates the value label. Nothing happens when
        /// there is no track. Only cutoff and resonance changes re-check the modified-sound badge.
        /// Every handled change ends with AllSoundOff.
        /// </summary>
        void advParamSlider_OnCursorMoving(object sender, int value)
        {
            if (this.assertMidiTrack(currentTrack))
            {
                if (sender == advVolumeRow.paramSlider)
                {
                    currentTrack.Volume = value;
                    this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Volume, value);
                    advVolumeRow.paramVal.setText("" + value);
                    advVolumeRow.paramVal.draw();
                }
                else if (sender == advPanPotRow.paramSlider)
                {
                    // The pan slider value is shifted back to the stored range before it is stored
                    // and sent. A knob at -10 stores and sends 54, while the label shows "-10".
                    currentTrack.Pan = value + 64;
                    this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Pan, value + 64);
                    advPanPotRow.paramVal.setText("" + (value));
                    advPanPotRow.paramVal.draw();
                }
                else if (sender == advReverbRow.paramSlider)
                {
                    currentTrack.Reverb = value;
                    this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Reverb, value);
                    advReverbRow.paramVal.setText("" + (value));
                    advReverbRow.paramVal.draw();
                }
                else if (sender == advChorusRow.paramSlider)
                {
                    currentTrack.Chorus = value;
                    this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Chorus, value);
                    advChorusRow.paramVal.setText("" + (value));
                    advChorusRow.paramVal.draw();
                }
                else
                {
                    // Cutoff and resonance are stored and sent raw, and only their labels subtract
                    // 64.
                    if (sender == advCFilterRow.paramSlider)
                    {
                        currentTrack.CutOff = value;
                        this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.CutOff, value);
                        advCFilterRow.paramVal.setText("" + (value - 64));
                        advCFilterRow.paramVal.draw();
                    }
                    else if (sender == advResonanceRow.paramSlider)
                    {
                        currentTrack.Resonance = value;
                        this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Resonance, value);
                        advResonanceRow.paramVal.setText("" + (value - 64));
                        advResonanceRow.paramVal.draw();
                    }

                    this.showModifiedSoundButton();
                }
                // All sound is stopped after each parameter change, and this runs only when a
                // track is present.
                Program.engine.soundBoard.AllSoundOff();
            }
        }

        /// <summary>
        /// Toggles mute. A muted track goes back to PLAY with status 0, and anything else,
        /// including SOLO, becomes MUTE with status 1, so solo is visibly cleared as well.
        /// AllSoundOff runs even without a track.
        /// </summary>
        void advMuteBtn_OnMouseDown(object sender, int x, int y)
        {
            if (this.assertMidiTrack(currentTrack))
            {
                if (currentTrack.MuteSolo == MidiEditor.PlayStatus.MUTE)
                {
                    currentTrack.MuteSolo = MidiEditor.PlayStatus.PLAY;
                    this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Status, 0);
                    advSoloBtn.setState(GUIButton.States.DEFAULT);
                    advMuteBtn.setState(GUIButton.States.DEFAULT);
                    advSoloBtn.draw();
                    advMuteBtn.draw();
                }
                else
                {
                    currentTrack.MuteSolo = MidiEditor.PlayStatus.MUTE;
                    this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Status, 1);
                    advSoloBtn.setState(GUIButton.States.DEFAULT);
                    advMuteBtn.setState(GUIButton.States.SELECTED);
                    advSoloBtn.draw();
                    advMuteBtn.draw();
                }
            }
            Program.engine.soundBoard.AllSoundOff();
           
        }

        /// <summary>
        /// Toggles solo the same way. A soloed track returns to PLAY with status 0, and anything
        /// else becomes SOLO with status 2, clearing the mute button.
        /// </summary>
        void advSoloBtn_OnMouseDown(object sender, int x, int y)
        {
            if (this.assertMidiTrack(currentTrack))
            {
                if (currentTrack.MuteSolo == MidiEditor.PlayStatus.SOLO)
                {
                    currentTrack.MuteSolo = MidiEditor.PlayStatus.PLAY;
                    this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Status, 0);
                    advSoloBtn.setState(GUIButton.States.DEFAULT);
                    advMuteBtn.setState(GUIButton.States.DEFAULT);
                    advSoloBtn.draw();
                    advMuteBtn.draw();
                }
                else
                {
                    currentTrack.MuteSolo = MidiEditor.PlayStatus.SOLO;
                    this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Status, 2);
                    advSoloBtn.setState(GUIButton.States.SELECTED);
                    advMuteBtn.setState(GUIButton.States.DEFAULT);
                    advSoloBtn.draw();
                    advMuteBtn.draw();
                }
            }
            Program.engine.soundBoard.AllSoundOff();
            
        }

        /// <summary>
        /// Opens the instrument picker at x0 + 5, y0 + 140, preselected from the track's program
        /// and bank. Drum tracks get the drum-kit list and the others the family browser. Both
        /// commit through instrumentSelectedFromCombobox. The generic picker is closed first so
        /// only one list is open.
        /// </summary>
        void advInstrBtn_OnMouseDown(object sender, int x, int y)
        {
            int cbX = x0 + 5;
            int cbY = y0 + 140;

            this.hideCombobox();

            if (this.assertMidiTrack(currentTrack))
            { 
                if (currentTrack.IsDrumTrack == true)
                {
                    instrumentCombobox.setCommitDelegate(instrumentSelectedFromCombobox);
                    instrumentCombobox.OpenDrumKitList(cbX, cbY, currentTrack.PrgCh, currentTrack.Bank);
                }
                else
                {
                    instrumentCombobox.setCommitDelegate(instrumentSelectedFromCombobox);
                    instrumentCombobox.OpenInstrumentFamilyBrowser(cbX, cbY, currentTrack.PrgCh, currentTrack.Bank);
                }
            }
            Program.engine.soundBoard.AllSoundOff();
           
        }

        /// <summary>
        /// Opens the generic picker as the velocity list. The top is computed so the list's bottom
        /// sits at y0 + 357: for a height of 102, cbY = y0 + 255, just above the arrow. The current
        /// velocity is preselected, or index 0 when there is no track.
        /// </summary>
        void advVelocityBtn_OnMouseDown(object sender, int x, int y)
        {
            int cbX = x0 + 102;
            int cbW = 86;
            int cbH = 102;
            int cbY = y0 + 357 - cbH;

            this.hideCombobox();

            combobox.clear();
            combobox.setCellType(null);
            combobox.setItemsCount(MidiEditor.VelocityStr.Length);
            combobox.setItemDelegate(velocityListItemDelegate, false);
            combobox.setCommitDelegate(velocitySelectedFromCombobox);
            int currentVal = 0;

            if (this.assertMidiTrack(currentTrack))
            {
                currentVal = currentTrack.Velocity;
            }

            combobox.Open(cbX, cbY, cbW, cbH, currentVal);
        }

        /// <summary>
        /// The transpose list preselects the index whose TransposeVal equals the track's transpose.
        /// If none matches, it falls back to the middle index, Length / 2; a 25-entry table would
        /// give 12.
        /// </summary>
        void advTranspBtn_OnMouseDown(object sender, int x, int y)
        {
            int cbX = x0 + 313;
            int cbW = 62;
            int cbH = 104;
            int cbY = y0 + 357 - cbH;

            this.hideCombobox();

            combobox.clear();
            combobox.setCellType(null);
            combobox.setItemDelegate(transposeListItemDelegate, false);
            combobox.setCellLengthDelegate(null);
            combobox.setItemsCount(MidiEditor.TransposeVal.Length);
            combobox.setCommitDelegate(transposeSelectedFromCombobox);
            int currentVal = MidiEditor.TransposeVal.Length / 2;
            for (int i = 0; i < MidiEditor.TransposeVal.Length; i++)
            {
                if (currentTrack.Transpose == MidiEditor.TransposeVal[i])
                {
                    currentVal = i;
                    break;
                }
            }
            combobox.Open(cbX, cbY, cbW, cbH, currentVal);
        }

        /// <summary>
        /// The insert list is 147 wide, anchored near the right edge at x0 + 527, and opens upward
        /// like the velocity list. The track's Insert index is preselected.
        /// </summary>
        void advInsertBtn_OnMouseDown(object sender, int x, int y)
        {
            int cbX = x0 + 527;
            int cbW = 147;
            int cbH = 102;
            int cbY = y0 + 357 - cbH;

            this.hideCombobox();

            combobox.clear();
            combobox.setCellType(null);
            combobox.setItemDelegate(insertListItemDelegate, false);
            combobox.setCellLengthDelegate(null);
            combobox.setItemsCount(MidiEditor.InsertMidiName.Length);
            combobox.setCommitDelegate(insertSelectedFromCombobox);
            int currentVal = 0;

            if (this.assertMidiTrack(currentTrack))
            {
                currentVal = currentTrack.Insert;
                
            }
            combobox.Open(cbX, cbY, cbW, cbH, currentVal);
        }

        /// <summary>
        /// Undo is left entirely to the delegate, which is expected to change the track and refresh
        /// the view. Nothing happens when no delegate is set.
        /// </summary>
        void advUndoBtn_OnMouseDown(object sender, int x, int y)
        {
            if (undoDelegate != null)
            {
                undoDelegate.Invoke();
            }
            Program.engine.soundBoard.AllSoundOff();
        
        }

        /// <summary>
        /// Switches to the edit-sound page. The rows are hidden and the pickers closed before
        /// showEditSound runs, and the help window is then pointed at the ADSR page.
        /// </summary>
        void advEditSoundBtn_OnMouseDown(object sender, int x, int y)
        {

            advVolumeRow.Hide();
            advPanPotRow.Hide();
            advReverbRow.Hide();
            advChorusRow.Hide();

            this.hideCombobox();

            this.showEditSound();

            Program.helpForm.setWindow("edit_adsr");
            Program.engine.soundBoard.AllSoundOff();
        }
        
         /// <summary>
         /// Routes one encoder step by priority. An open picker scrolls first. Otherwise the
         /// focused slider is moved by the step, and if no slider has focus, the focused ADSR value
         /// label is adjusted. A step with nothing focused only stops sound.
         /// </summary>
         public void encoderChanged(int value) {
            if (combobox.isVisible()) {
                combobox.scroll(value);
            }
            else if (instrumentCombobox.isVisible()) {
                instrumentCombobox.scroll(value);
            }
            else if (advVolumeRow.paramSlider.hasFocus()) {
                // Sliders are moved through setCurrentValue, with getCurrentValue plus the step.
                advVolumeRow.paramSlider.setCurrentValue(advVolumeRow.paramSlider.getCurrentValue() + value);
            }
            else if (advPanPotRow.paramSlider.hasFocus()) {
                advPanPotRow.paramSlider.setCurrentValue(advPanPotRow.paramSlider.getCurrentValue() + value);
            }
            else if (advReverbRow.paramSlider.hasFocus()) {
                advReverbRow.paramSlider.setCurrentValue(advReverbRow.paramSlider.getCurrentValue() + value);
            }
            else if (advChorusRow.paramSlider.hasFocus()) {
                advChorusRow.paramSlider.setCurrentValue(advChorusRow.paramSlider.getCurrentValue() + value);
            }
            else if (advCFilterRow.paramSlider.hasFocus()) {
                advCFilterRow.paramSlider.setCurrentValue(advCFilterRow.paramSlider.getCurrentValue() + value);
            }
            else if (advResonanceRow.paramSlider.hasFocus()) {
                advResonanceRow.paramSlider.setCurrentValue(advResonanceRow.paramSlider.getCurrentValue() + value);
            }
            else if (advAttackValue.hasFocus()) {
                // ADSR steps are clamped to 0..127, stored, sent, relabelled and graphed minus 64.
                // For example, Attack 126 plus a step of 5 clamps to 127 and reads "63".
                currentTrack.Attack = boundsADSRValue(currentTrack.Attack + value);
                this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Attack, currentTrack.Attack);
                this.updateADSRLabel(advAttackValue, currentTrack.Attack);
                advADSRGraph.setAttackValue(currentTrack.Attack - 64);
                this.showModifiedSoundButton();
            }
            else if (advDecayValue.hasFocus()) {
                currentTrack.Decay = boundsADSRValue(currentTrack.Decay + value);
                this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Decay, currentTrack.Decay);
                this.updateADSRLabel(advDecayValue, currentTrack.Decay);
                advADSRGraph.setDecayValue(currentTrack.Decay - 64);
                this.showModifiedSoundButton();
            }
            else if (advSustainValue.hasFocus()) {
                currentTrack.Sustain = boundsADSRValue(currentTrack.Sustain + value);
                this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Sustain, currentTrack.Sustain);
                this.updateADSRLabel(advSustainValue, currentTrack.Sustain);
                advADSRGraph.setSustainValue(currentTrack.Sustain - 64);
                this.showModifiedSoundButton();
            }
            else if (advReleaseValue.hasFocus()) {
                currentTrack.Release = boundsADSRValue(currentTrack.Release + value);
                this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Release, currentTrack.Release);
                this.updateADSRLabel(advReleaseValue, currentTrack.Release);
                advADSRGraph.setReleaseValue(currentTrack.Release - 64);
                this.showModifiedSoundButton();
            }
         
            // Runs for every encoder step, including scrolling a picker.
            Program.engine.soundBoard.AllSoundOff();
        }

        /// <summary>
        /// Clamps to the inclusive range 0..127, so -3 becomes 0 and 130 becomes 127. Only the ADSR
        /// encoder path uses it.
        /// </summary>
        int boundsADSRValue(int val)
        {
            if (val < 0)
            {
                val = 0;
            }
            if (val > 127)
            {
                val = 127;
            }
            return val;
        }

         /// <summary>
         /// Commits the open picker and returns true, or returns false so the caller can handle the
         /// key. The generic picker wins if both report visible.
         /// </summary>
         public Boolean enter() {
            if (combobox.isVisible()) {
                this.combobox.enter();
                return true;
            } else if (instrumentCombobox.isVisible())
            {
                instrumentCombobox.enter(false);
                return true;
            }
            return false;
        }

         /// <summary>
         /// Handles back in layers. It closes the generic picker, then the instrument picker, then
         /// leaves edit-sound mode for the first page. It returns false only when none applied, so
         /// the caller can close the view.
         /// </summary>
         public Boolean esc() {
             if (combobox.isVisible())
             {
                 this.combobox.Hide();
                 return true;
             }
             else if ( instrumentCombobox.isVisible() )
             {
                 instrumentCombobox.esc();
                 return true;
             }
             // Returning from edit sound relies on hideEditSound running before
             // showAdvancedComponents, because the latter relinks the mute, solo and undo handlers
             // that hideEditSound has just removed.
             if (editsound)
             {
                 this.hideEditSound();
                 this.showAdvancedComponents();
                 return true;
             }
             return false;
        }

         /// <summary>
         /// Scrolls an open picker up one item. Every path returns true, so the up key is always
         /// reported as handled, even with no picker open.
         /// </summary>
         public Boolean keyUp() {
             if (combobox.isVisible())
             {
                 combobox.scroll(-1);
                 return true;
             }
             else if (instrumentCombobox.isVisible())
             {
                 instrumentCombobox.scroll(-1);
                 return true;
             }
             return true;
         }
         
         /// <summary>
         /// The down-key counterpart scrolls by +1 and likewise always returns true.
         /// </summary>
         public Boolean keyDown() {
             if (combobox.isVisible())
             {
                 combobox.scroll(1);
                 return true;
             }
             else if (instrumentCombobox.isVisible())
             {
                 instrumentCombobox.scroll(1);
                 return true;
             }
            return true;
        }

         /// <summary>
         /// Page keys are accepted and ignored.
         /// </summary>
         public void keyPgUp() {
         }
         
         public void keyPgDown() {
         }
         
 
        /// <summary>
        /// The item delegates map a list index to its display text, and each one reads the same
        /// table that the matching commit handler uses.
        /// </summary>
        object velocityListItemDelegate(int i) {
            return MidiEditor.VelocityStr[i];
        }

        /// <summary>
        /// Transpose items use the same signed format as the value label, so the list and the label
        /// read alike.
        /// </summary>
        object transposeListItemDelegate(int i)
        {
            return String.Format("{0:+0;-0;0}", MidiEditor.TransposeVal[i]);
        }

        object insertListItemDelegate(int i) {
            return MidiEditor.InsertMidiName[i];
        }

        /// <summary>
        /// Commits an instrument. It resolves the picked index to an entry, stores its bank and
        /// program as bytes, and sends them, through instrumentSendDelegate if set or else as bank
        /// select followed by program change. It then relabels the view and applies the entry's
        /// insert effect to the track and engine.
        /// </summary>
        void instrumentSelectedFromCombobox(int val) {
            if (this.assertMidiTrack(currentTrack))
            {
                Boolean dummy;
                MidiEditor.GS_INSTRUMENT_NAME instrument = this.instrumentCombobox.getSelectedInstrument(val, out dummy);
                currentTrack.Bank = (byte)instrument.bank;
                currentTrack.PrgCh = (byte)instrument.PrgCh;
                if (instrumentSendDelegate != null)
                {
                    instrumentSendDelegate(currentTrackNum, instrument.bank, instrument.PrgCh);
                }
                else
                {
                    sendToEngine(currentTrackNum, MidiTrackSettingsParameters.BankSelect, instrument.bank);
                    sendToEngine(currentTrackNum, MidiTrackSettingsParameters.PrgChange, instrument.PrgCh);
                }

                // The harmonizer suffix rule matches the one in updateAdvancedTrackInfo, so both
                // paths label the instrument the same way.
                if (showHarmTrack == true && Setup.harmMidiTrack-1 == currentTrackNum)
                {
                    advInstrLab.setText(MidiEditor.GetInstrumentName(currentTrack.PrgCh, currentTrack.Bank, currentTrack.Insert, currentTrack.IsDrumTrack).ToUpper()+ " (Harmonizer)");
                }
                else
                {
                    advInstrLab.setText(MidiEditor.GetInstrumentName(currentTrack.PrgCh, currentTrack.Bank, currentTrack.Insert, currentTrack.IsDrumTrack).ToUpper());
                }
                advInstrLab.draw();
                // The labels prefer prgCh2 and bank2 unless they are -1. For example, PrgCh 24
                // with prgCh2 -1 shows "PRG 25", while prgCh2 = 30 would show "PRG 31", even
                // though 24 is what was stored and sent.
                advPrgLab.setText("PRG " + ((instrument.prgCh2 == -1 ? instrument.PrgCh : instrument.prgCh2) + 1));
                advPrgLab.draw();
                advBankLab.setText("BNK " + ((instrument.bank2 == -1 ? instrument.bank : instrument.bank2)));
                advBankLab.draw();
                // Choosing an instrument also replaces the track's insert effect with the entry's
                // own, which is sent as a separate Inserts message.
                byte ins = (byte)instrument.Insert;
                currentTrack.Insert = ins;
                this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Inserts, ins);
                advInsertVal.setText(MidiEditor.InsertMidiName[currentTrack.Insert]);
                advInsertVal.draw();
            }
            
        }

        /// <summary>
        /// The chosen list index is the stored velocity, so the stored value is always a valid
        /// index into VelocityStr.
        /// </summary>
        void velocitySelectedFromCombobox(int val) {
            if (this.assertMidiTrack(currentTrack))
            {
                currentTrack.Velocity = (byte)val;
                this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Velocity, val);
                advVelocityVal.setText(MidiEditor.VelocityStr[currentTrack.Velocity]);
                advVelocityVal.draw();
            }
        }

        /// <summary>
        /// Unlike velocity and insert, the list index is mapped through TransposeVal, so the stored
        /// and sent value is the semitone amount, not the index.
        /// </summary>
        void transposeSelectedFromCombobox(int val)
        {
            if (this.assertMidiTrack(currentTrack))
            {
                int transpVal = MidiEditor.TransposeVal[val];
                currentTrack.Transpose = transpVal;
                this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Transpose, transpVal);
                advTranspVal.setText(String.Format("{0:+0;-0;0}", transpVal));
                advTranspVal.draw();
            }
        }

        /// <summary>
        /// The insert index is stored as a byte and sent unchanged, and the label is looked up
        /// again from the stored value.
        /// </summary>
        void insertSelectedFromCombobox(int val) {
            if (this.assertMidiTrack(currentTrack))
            {
                currentTrack.Insert = (byte)val;
                this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Inserts, (byte)val);
                advInsertVal.setText(MidiEditor.InsertMidiName[currentTrack.Insert]);
                advInsertVal.draw();
            }
        }

        // ---- EDIT SOUND ----

        private void linkEditSoundEvents()
        {
            // Attaches the edit-sound handlers, or none at all in readonly mode. Mute, solo and
            // undo are linked again here because hideAdvancedComponents, called at the start of
            // showEditSound, has just unlinked them.
            if (readonlyMode == false)
            {
                advAttackLabel.enableMouseDownEvent();
                advAttackLabel.OnMouseDown += new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
                advAttackValue.enableMouseDownEvent();
                advAttackValue.OnMouseDown += new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
                // Focus-change handlers sit only on the value labels, because tapping a name label
                // moves focus to its value label.
                advAttackValue.OnFocusChanged += new GUIBase.FocusChangedEventHandler(advSoundLabel_OnFocusChanged);
                advDecayLabel.enableMouseDownEvent();
                advDecayLabel.OnMouseDown += new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
                advDecayValue.enableMouseDownEvent();
                advDecayValue.OnMouseDown += new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
                advDecayValue.OnFocusChanged += new GUIBase.FocusChangedEventHandler(advSoundLabel_OnFocusChanged);
                advSustainLabel.enableMouseDownEvent();
                advSustainLabel.OnMouseDown += new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
                advSustainValue.enableMouseDownEvent();
                advSustainValue.OnMouseDown += new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
                advSustainValue.OnFocusChanged += new GUIBase.FocusChangedEventHandler(advSoundLabel_OnFocusChanged);
                advReleaseLabel.enableMouseDownEvent();
                advReleaseLabel.OnMouseDown += new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
                advReleaseValue.enableMouseDownEvent();
                advReleaseValue.OnMouseDown += new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
                advReleaseValue.OnFocusChanged += new GUIBase.FocusChangedEventHandler(advSoundLabel_OnFocusChanged);

                // The cutoff and resonance sliders reuse the first-page slider handler, which
                // recognises them by sender.
                advCFilterRow.paramSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
                advCFilterRow.paramName.enableMouseDownEvent();
                advCFilterRow.paramName.OnMouseDown += new GUIBase.MouseDownEventHandler(advCFilterLabel_OnMouseDown);
                advCFilterRow.paramVal.enableMouseDownEvent();
                advCFilterRow.paramVal.OnMouseDown += new GUIBase.MouseDownEventHandler(advCFilterLabel_OnMouseDown);

                advResonanceRow.paramSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
                advResonanceRow.paramName.enableMouseDownEvent();
                advResonanceRow.paramName.OnMouseDown += new GUIBase.MouseDownEventHandler(advResonanceRow_OnMouseDown);
                advResonanceRow.paramVal.enableMouseDownEvent();
                advResonanceRow.paramVal.OnMouseDown += new GUIBase.MouseDownEventHandler(advResonanceRow_OnMouseDown);

                reset.enableMouseDownEvent();
                reset.OnMouseDown += new GUIBase.MouseDownEventHandler(reset_OnMouseDown);
                advMuteBtn.enableMouseDownEvent();
                advMuteBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advMuteBtn_OnMouseDown);
                advSoloBtn.enableMouseDownEvent();
                advSoloBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advSoloBtn_OnMouseDown);
                advUndoBtn.enableMouseDownEvent();
                advUndoBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(advUndoBtn_OnMouseDown);
            }
        }

        /// <summary>
        /// Removes everything linkEditSoundEvents may add, unconditionally. hideEditSound calls it
        /// only while editsound is true.
        /// </summary>
        private void unlinkEditSoundEvents()
        {
            advAttackLabel.disableMouseDownEvent();
            advAttackLabel.OnMouseDown -= new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
            advAttackValue.disableMouseDownEvent();
            advAttackValue.OnMouseDown -= new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
            advAttackValue.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(advSoundLabel_OnFocusChanged);
            advDecayLabel.disableMouseDownEvent();
            advDecayLabel.OnMouseDown -= new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
            advDecayValue.disableMouseDownEvent();
            advDecayValue.OnMouseDown -= new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
            advDecayValue.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(advSoundLabel_OnFocusChanged);
            advSustainLabel.disableMouseDownEvent();
            advSustainLabel.OnMouseDown -= new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
            advSustainValue.disableMouseDownEvent();
            advSustainValue.OnMouseDown -= new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
            advSustainValue.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(advSoundLabel_OnFocusChanged);
            advReleaseLabel.disableMouseDownEvent();
            advReleaseLabel.OnMouseDown -= new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
            advReleaseValue.disableMouseDownEvent();
            advReleaseValue.OnMouseDown -= new GUIBase.MouseDownEventHandler(advSoundLabel_OnMouseDown);
            advReleaseValue.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(advSoundLabel_OnFocusChanged);

            advCFilterRow.paramSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
            advCFilterRow.paramName.disableMouseDownEvent();
            advCFilterRow.paramName.OnMouseDown -= new GUIBase.MouseDownEventHandler(advCFilterLabel_OnMouseDown);
            advCFilterRow.paramVal.disableMouseDownEvent();
            advCFilterRow.paramVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(advCFilterLabel_OnMouseDown);

            advResonanceRow.paramSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(advParamSlider_OnCursorMoving);
            advResonanceRow.paramName.disableMouseDownEvent();
            advResonanceRow.paramName.OnMouseDown -= new GUIBase.MouseDownEventHandler(advResonanceRow_OnMouseDown);
            advResonanceRow.paramVal.disableMouseDownEvent();
            advResonanceRow.paramVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(advResonanceRow_OnMouseDown);

            reset.disableMouseDownEvent();
            reset.OnMouseDown -= new GUIBase.MouseDownEventHandler(reset_OnMouseDown);
            advMuteBtn.disableMouseDownEvent();
            advMuteBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advMuteBtn_OnMouseDown);
            advSoloBtn.disableMouseDownEvent();
            advSoloBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advSoloBtn_OnMouseDown);
            advUndoBtn.disableMouseDownEvent();
            advUndoBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(advUndoBtn_OnMouseDown);
        }

        /// <summary>
        /// Swaps the first page for the sound page. The first page is hidden and unlinked, the back
        /// panel goes to frame 1, and the header buttons are rearranged. The ADSR controls are then
        /// filled from the track, the sound handlers linked, and editsound set to true last.
        /// </summary>
        private void showEditSound()
        {

            hideAdvancedComponents();

            backPanel.setFrameNumber(1);
            backPanel.draw();
            // Mute and solo shift one slot left, to 382 and 457, because reset takes the 532 slot
            // that solo uses on the first page.
            advSoloBtn.setPos(457, 97);
            advMuteBtn.setPos(382, 97);
            advMuteBtn.setVisible(true);
            advSoloBtn.setVisible(true);
            advUndoBtn.setVisible(true);
            advMuteBtn.draw();
            advSoloBtn.draw();
            advUndoBtn.draw();


            advTitleLab.setVisible(true);
            advTitleLab.setText("EDIT SOUND PARAMETER");
            // The title moves up 15 pixels and shrinks by 4 to make room for the second title
            // line, 15 pixels below its start position, which repeats the instrument label's text.
            advTitleLab.setPos(x0 + 10, y0 + (h_advRow1 - h_advTextBig) / 2 - 15);
            advTitleLab.setSize(advTitleLab.getCurW(), h_advTextBig - 4);
            advTitleLab.draw();
            advTitleLab2.setVisible(true);
            advTitleLab2.setText(advInstrLab.getText());
            advTitleLab2.draw();
            reset.setVisible(true);
            reset.draw();

            this.advADSRGraph.setVisible(true);
            this.advADSRGraph.draw();

            this.advAttackLabel.setVisible(true);
            this.advReleaseLabel.setVisible(true);
            this.advSustainLabel.setVisible(true);
            this.advDecayLabel.setVisible(true);
            this.advAttackValue.setVisible(true);
            this.advReleaseValue.setVisible(true);
            this.advSustainValue.setVisible(true);
            this.advDecayValue.setVisible(true);

            // Every ADSR label starts in the resting colour, so a highlight left over from an
            // earlier focus does not carry into this visit.
            this.advAttackLabel.setTextColor(this.advTextColor);
            this.advReleaseLabel.setTextColor(this.advTextColor);
            this.advSustainLabel.setTextColor(this.advTextColor);
            this.advDecayLabel.setTextColor(this.advTextColor);
            this.advAttackValue.setTextColor(this.advTextColor);
            this.advReleaseValue.setTextColor(this.advTextColor);
            this.advSustainValue.setTextColor(this.advTextColor);
            this.advDecayValue.setTextColor(this.advTextColor);

            // The value labels are drawn inside updateADSRLabel, so only the name labels need
            // drawing below.
            this.updateADSRLabel(this.advAttackValue, currentTrack.Attack);
            this.updateADSRLabel(this.advReleaseValue, currentTrack.Release);
            this.updateADSRLabel(this.advSustainValue, currentTrack.Sustain);
            this.updateADSRLabel(this.advDecayValue, currentTrack.Decay);

            this.advAttackLabel.draw();
            this.advReleaseLabel.draw();
            this.advSustainLabel.draw();
            this.advDecayLabel.draw();

            this.advCFilterRow.Show();
            this.advResonanceRow.Show();

            // Only the slider knobs are set here. The cutoff and resonance value labels keep the
            // text last written by updateAdvancedTrackInfo or the slider handler.
            this.advCFilterRow.paramSlider.setCurrentValue(currentTrack.CutOff);
            this.advResonanceRow.paramSlider.setCurrentValue(currentTrack.Resonance);
        
            this.linkEditSoundEvents();

            // Set last, because hideAdvancedComponents above clears it through
            // setAdvancedComponentsVisible.
            editsound = true;
        }

        /// <summary>
        /// Does nothing unless the sound page is up. Otherwise it restores frame 0 and the
        /// first-page title, hides the sound controls and the header buttons, and returns mute and
        /// solo to 457 and 532. The caller must show the first page again, as esc does.
        /// </summary>
        private void hideEditSound()
        {
            if (editsound == true)
            {
                backPanel.setFrameNumber(0);
                backPanel.draw();
                advTitleLab.setVisible(true);
                advTitleLab.setText("EDIT TRACK PARAMETER");
                advTitleLab.setPos(x0 + 10, y0 + (h_advRow1 - h_advTextBig) / 2);
                advTitleLab.setSize(advTitleLab.getCurW(), h_advTextBig);
                advTitleLab.draw();
                advTitleLab2.setVisible(false);
                advTitleLab2.draw();
                advMuteBtn.setVisible(false);
                advSoloBtn.setVisible(false);
                advUndoBtn.setVisible(false);
                advMuteBtn.draw();
                advSoloBtn.draw();
                advUndoBtn.draw();
                reset.setVisible(false);
                reset.draw();
                // These positions equal the initial x0 + 457 and x0 + 532 only while x0 is 0,
                // because setPos here is given the sums directly.
                advSoloBtn.setPos(532, 97);
                advMuteBtn.setPos(457, 97);

                this.advADSRGraph.setVisible(false);
                this.advADSRGraph.draw();

                this.advAttackLabel.setVisible(false);
                this.advReleaseLabel.setVisible(false);
                this.advSustainLabel.setVisible(false);
                this.advDecayLabel.setVisible(false);
                this.advAttackValue.setVisible(false);
                this.advReleaseValue.setVisible(false);
                this.advSustainValue.setVisible(false);
                this.advDecayValue.setVisible(false);
                this.advAttackLabel.draw();
                this.advReleaseLabel.draw();
                this.advSustainLabel.draw();
                this.advDecayLabel.draw();
                this.advAttackValue.draw();
                this.advReleaseValue.draw();
                this.advSustainValue.draw();
                this.advDecayValue.draw();

                this.advCFilterRow.Hide();
                this.advResonanceRow.Hide();
                this.unlinkEditSoundEvents();
                editsound = false;
            }
        }

        void advCFilterLabel_OnMouseDown(object sender, int x, int y)
        {
            this.advCFilterRow.paramSlider.setFocus();
        }

        void advResonanceRow_OnMouseDown(object sender, int x, int y)
        {
            this.advResonanceRow.paramSlider.setFocus();
        }

        /// <summary>
        /// Recolours a value label and its name label together, in a highlight colour when focus
        /// arrives and in advTextColor when it leaves. A sender that is not one of the four value
        /// labels is ignored.
        /// </summary>
        void advSoundLabel_OnFocusChanged(object sender, Boolean focus)
        {

            GUILabel label = (GUILabel)sender;
            UInt32 textColor = advTextColor;

            if (focus == true)
            {
                textColor = 16739584;
            }

            if (label == advAttackValue)
            {
                this.advAttackLabel.setTextColor(textColor);
                this.advAttackLabel.draw();
                this.advAttackValue.setTextColor(textColor);
                this.advAttackValue.draw();
            }
            else if (label == advDecayValue)
            {
                this.advDecayLabel.setTextColor(textColor);
                this.advDecayLabel.draw();
                this.advDecayValue.setTextColor(textColor);
                this.advDecayValue.draw();
            }
            else if (label == advSustainValue)
            {
                this.advSustainLabel.setTextColor(textColor);
                this.advSustainLabel.draw();
                this.advSustainValue.setTextColor(textColor);
                this.advSustainValue.draw();
            }
            else if (label == advReleaseValue)
            {
                this.advReleaseLabel.setTextColor(textColor);
                this.advReleaseLabel.draw();
                this.advReleaseValue.setTextColor(textColor);
                this.advReleaseValue.draw();
            }
           
        }

        /// <summary>
        /// A tap on a name label focuses its value label. A tap on a value label falls to the last
        /// branch and focuses itself. In both cases the encoder then adjusts that ADSR value.
        /// </summary>
        void advSoundLabel_OnMouseDown(object sender, int x, int y)
        {
            GUILabel label = (GUILabel)sender;
            if (label == this.advAttackLabel)
            {
                advAttackValue.setFocus();
            }
            else if (label == this.advDecayLabel)
            {
                advDecayValue.setFocus();
            }
            else if (label == this.advSustainLabel)
            {
                advSustainValue.setFocus();
            }
            else if (label == this.advReleaseLabel)
            {
                advReleaseValue.setFocus();
            }
            else
            {
                label.setFocus();
            }

        }

        /// <summary>
        /// Shows the modified-sound badge exactly when the track reports IsSoundModified. With no
        /// track, the badge is left as it was.
        /// </summary>
        private void showModifiedSoundButton()
        {

            if (!this.assertMidiTrack(currentTrack))
            {
                return;
            }

            Boolean isModified = currentTrack.IsSoundModified;

            advModifiedSoundBtn.setVisible(isModified);
            advModifiedSoundBtn.draw();
        }

        /// <summary>
        /// Shows the stored 0..127 value minus 64, so 64 displays "0". Used for all four ADSR
        /// labels.
        /// </summary>
        private void updateADSRLabel(GUILabel lab, int value)
        {
            lab.setText("" + (value - 64));
            lab.draw();
        }

        /// <summary>
        /// Sets attack, release, decay, sustain, cutoff and resonance to 64, sends them to the
        /// engine in ADSR-then-filter order, and redraws the whole view from the track. The button
        /// shows SELECTED while this runs and returns to DEFAULT.
        /// </summary>
        void reset_OnMouseDown(object sender, int x, int y)
        {
            reset.setState(GUIButton.States.SELECTED);
            reset.draw();
            currentTrack.Attack = 64;
            currentTrack.Release = 64;
            currentTrack.Decay = 64;
            currentTrack.Sustain = 64;
            currentTrack.CutOff = 64;
            currentTrack.Resonance = 64;

            this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Attack, currentTrack.Attack);
            this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Decay, currentTrack.Decay);
            this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Sustain, currentTrack.Sustain);
            this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Release, currentTrack.Release);
            this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.CutOff, currentTrack.CutOff);
            this.sendToEngine(currentTrackNum, MidiTrackSettingsParameters.Resonance, currentTrack.Resonance);

            this.updateView();
            reset.setState(GUIButton.States.DEFAULT);
            reset.draw();
        }

        /// <summary>
        /// External setters for header button states. A DISABLED state set here makes
        /// updateAdvancedTrackInfo and showComponents leave that button's state alone.
        /// </summary>
        public void setButtonSoloState(GUIButton.States state)
        {
            advSoloBtn.setState(state);
            advSoloBtn.draw();
        }

        public void setButtonMuteState(GUIButton.States state)
        {
            advMuteBtn.setState(state);
            advMuteBtn.draw();
        }

        public void setButtonResetState(GUIButton.States state)
        {
            reset.setState(state);
            reset.draw();
        }

        public void setButtonUndoState(GUIButton.States state)
        {
            advUndoBtn.setState(state);
            advUndoBtn.draw();
        }


        // Inizializzo componenti del frame Edit Midi Track Advanced

        protected override void initializeComponents()
        {
            // The background is loaded with two frames, matching the frame numbers 0 and 1 used by
            // the two pages, and starts hidden.
            backPanel = new GUIPanel(gui);
            backPanel.init("edit_midi_adv_bg_?.png", this.x0, this.y0, this.z, WIDTH, HEIGHT, 2, false, this.display);
            backPanel.setFrameNumber(0);
            backPanel.setVisible(false);
            backPanel.draw();

            // y1 = y0 + 138 is the top of the first slider row, six pixels below the header and
            // instrument rows (2 × 66 = 132).
            int y1 = y0 + 138;

            // Both button text colours are 0, so mute, solo, undo and reset keep the same text
            // colour in DEFAULT and SELECTED. Only DISABLED gets its own colour.
            UInt32 bgColorValue = 16777215;
            UInt32 unselectedTextColor = 0;
            UInt32 selectedTextColor = 0;
            // currRow counts rows and curY is their top edge. Row 0 is the header, at y0.
            int currRow = 0;
            int curY = y0 + (currRow) * h_advRow1;

            advTitleLab = new GUILabel(this.gui);
            // The title is centred in the 66-pixel header row: (66 - 26) / 2 = 20 pixels below
            // curY.
            advTitleLab.init("EDIT TRACK PARAMETER", (x0 + 10), (curY) + ((h_advRow1 - h_advTextBig) / 2), z, 262, h_advTextBig, display);
            advTitleLab.setBackColor(advBgColorHeader);
            advTitleLab.setTextColor(advTextColor);
            advTitleLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advTextBig));
            advTitleLab.setHorizAlign(0);
            advTitleLab.setVisible(false);
            advTitleLab.draw();
            advTitleLab2 = new GUILabel(this.gui);
            // The second title line is 15 pixels lower and 4 pixels shorter. Its text is replaced
            // in showEditSound before it ever becomes visible.
            advTitleLab2.init("CLEAN LIVE GUITAR", (x0 + 10), (curY) + ((h_advRow1 - h_advTextBig) / 2) + 15, z, 240, h_advTextBig - 4, display);
            advTitleLab2.setBackColor(advBgColorHeader);
            advTitleLab2.setTextColor(16777215);
            advTitleLab2.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advTextBig));
            advTitleLab2.setHorizAlign(0);
            advTitleLab2.setVisible(false);
            advTitleLab2.draw();
            // Program.help.add registers each control under a help key. Controls in one group
            // share a key so that any part of a row leads to the same entry.
            Program.help.add(advTitleLab2, "advTitleLab2");

            // These three-frame panels are built off-panel at 1000, 350 and kept hidden. They
            // serve only as image sources for the buttons below. One serves mute, reset, solo and
            // undo, and the other serves the instrument and edit-sound buttons.
            GUIPanel advMuteBtnBg = new GUIPanel(this.gui);
            advMuteBtnBg.init("edit_adv_status_btn_?.png", 1000, 350, 0, 62, h_advBtn, 3, true, (byte)0);
            advMuteBtnBg.setVisible(false);
            advMuteBtnBg.draw();
            GUIPanel advUndoBtnBg = new GUIPanel(this.gui);
            advUndoBtnBg.init("edit_adv_sound_btn_?.png", 1000, 350, 0, 73, h_advBtn, 3, true, (byte)0);
            advUndoBtnBg.setVisible(false);
            advUndoBtnBg.draw();
            GUIPanel advModifiedSoundBtnBg = new GUIPanel(this.gui);
            advModifiedSoundBtnBg.init("edit_song_modified_bg.png", 1000, 350, 0, 89, h_advBtn + 13, 3, true, (byte)0);
            advModifiedSoundBtnBg.setVisible(false);
            advModifiedSoundBtnBg.draw();

            advMuteBtn = new GUIButton(this.gui);
            // Header buttons are centred in the 66-pixel row: (66 - 50) / 2 = 8 pixels below curY.
            advMuteBtn.init(advMuteBtnBg, x0 + 457, curY + (h_advRow1 - h_advBtn) / 2, z, display);
            advMuteBtn.setBackColor(advBgColorHeader);
            advMuteBtn.setHorizAlign(6);
            advMuteBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            advMuteBtn.setText("MUTE");
            advMuteBtn.setTextColorForState(unselectedTextColor, GUIButton.States.DEFAULT);
            advMuteBtn.setTextColorForState(selectedTextColor, GUIButton.States.SELECTED);
            advMuteBtn.setTextColorForState(GraphicLib.RGB(69, 69, 69), GUIButton.States.DISABLED);
            advMuteBtn.setState(GUIButton.States.DEFAULT);
            advMuteBtn.setVisible(false);
            advMuteBtn.draw();
            Program.help.add(advMuteBtn, "muteedit");
            reset = new GUIButton(this.gui);
            // Reset is placed at the same spot as solo. The two never show together, because reset
            // appears only on the sound page, where solo moves to 457.
            reset.init(advMuteBtnBg, x0 + 532, curY + (h_advRow1 - h_advBtn) / 2, z, display);
            reset.setBackColor(advBgColorHeader);
            reset.setHorizAlign(6);
            reset.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            reset.setText("RESET");
            reset.setTextColorForState(unselectedTextColor, GUIButton.States.DEFAULT);
            reset.setTextColorForState(selectedTextColor, GUIButton.States.SELECTED);
            reset.setTextColorForState(GraphicLib.RGB(69, 69, 69), GUIButton.States.DISABLED);
            reset.setState(GUIButton.States.DEFAULT);
            reset.setVisible(false);
            reset.draw();
            Program.help.add(reset, "reset");
            advModifiedSoundBtn = new GUIButton(this.gui);
            // The modified-sound badge is 13 pixels taller than the other buttons and raised 5
            // pixels to fit in the header row. Both of its text states use the same colour.
            advModifiedSoundBtn.init(advModifiedSoundBtnBg, x0 + 265, curY + (h_advRow1 - h_advBtn) / 2 - 5, z, display);
            advModifiedSoundBtn.setBackColor(advBgColorHeader);
            advModifiedSoundBtn.setHorizAlign(6);
            advModifiedSoundBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 18));
            advModifiedSoundBtn.setText("MODIFIED\nSOUND");
            advModifiedSoundBtn.setTextColorForState(unselectedTextColor, GUIButton.States.DEFAULT);
            advModifiedSoundBtn.setTextColorForState(unselectedTextColor, GUIButton.States.SELECTED);
            advModifiedSoundBtn.setState(GUIButton.States.DEFAULT);
            advModifiedSoundBtn.setVisible(false);
            advModifiedSoundBtn.draw();
            Program.help.add(advModifiedSoundBtn, "modifiedsound");
            advSoloBtn = new GUIButton(this.gui);
            advSoloBtn.init(advMuteBtnBg, x0 + 532, curY + (h_advRow1 - h_advBtn) / 2, z, display);
            advSoloBtn.setBackColor(advBgColorHeader);
            advSoloBtn.setHorizAlign(6);
            advSoloBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            advSoloBtn.setText("SOLO");
            advSoloBtn.setTextColorForState(unselectedTextColor, GUIButton.States.DEFAULT);
            advSoloBtn.setTextColorForState(selectedTextColor, GUIButton.States.SELECTED);
            advSoloBtn.setTextColorForState(GraphicLib.RGB(69, 69, 69), GUIButton.States.DISABLED);
            advSoloBtn.setState(GUIButton.States.DEFAULT);
            advSoloBtn.setVisible(false);
            advSoloBtn.draw();
            Program.help.add(advSoloBtn, "soloedit");
            advUndoBtn = new GUIButton(this.gui);
            advUndoBtn.init(advMuteBtnBg, x0 + 609, curY + (h_advRow1 - h_advBtn) / 2, z, display);
            advUndoBtn.setBackColor(advBgColorHeader);
            advUndoBtn.setHorizAlign(6);
            advUndoBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            advUndoBtn.setText("UNDO");
            advUndoBtn.setTextColorForState(unselectedTextColor, GUIButton.States.DEFAULT);
            advUndoBtn.setTextColorForState(selectedTextColor, GUIButton.States.SELECTED);
            advUndoBtn.setTextColorForState(GraphicLib.RGB(69, 69, 69), GUIButton.States.DISABLED);
            advUndoBtn.setState(GUIButton.States.DEFAULT);
            advUndoBtn.setVisible(false);
            advUndoBtn.draw();
            Program.help.add(advUndoBtn, "undo");

            // Row 1 is the instrument row, starting at y0 + 66.
            currRow++;
            curY = y0 + (currRow) * h_advRow1;

            advInstrLab = new GUILabel(this.gui);
            advInstrLab.init("INSTRUMENT",
                (x0 + 10),
                (curY) + ((h_advRow1 - h_advTextBig) / 2),
                z,
                250,
                h_advTextBig,
                display);
            advInstrLab.setBackColor(advBgColorBody);
            advInstrLab.setTextColor(advTextColor);
            advInstrLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advTextBig));
            advInstrLab.setHorizAlign(0);
            advInstrLab.setVisible(false);
            advInstrLab.draw();
            Program.help.add(advInstrLab, "nometraccia");
            advInstrBtn = new GUIButton(this.gui);
            // Change-sound sits at x0 + 357 and edit-sound at x0 + 275, both centred in the
            // 66-pixel row.
            advInstrBtn.init(advUndoBtnBg, x0 + 357, curY + (h_advRow1 - h_advBtn) / 2, z, display);
            advInstrBtn.setBackColor(advBgColorBody);
            advInstrBtn.setHorizAlign(6);
            advInstrBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            advInstrBtn.setText("CHANGE\nSOUND");
            advInstrBtn.setTextColorForState(16777215, GUIButton.States.DEFAULT);
            advInstrBtn.setTextColorForState(0x185dba, GUIButton.States.SELECTED);
            advInstrBtn.setState(GUIButton.States.DEFAULT);
            advInstrBtn.setVisible(false);
            advInstrBtn.draw();
            Program.help.add(advInstrBtn, "changesound");

            advEditSoundBtn = new GUIButton(this.gui);
            advEditSoundBtn.init(advUndoBtnBg, x0 + 275, curY + (h_advRow1 - h_advBtn) / 2, z, display);
            advEditSoundBtn.setBackColor(advBgColorBody);
            advEditSoundBtn.setHorizAlign(6);
            advEditSoundBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            advEditSoundBtn.setText("EDIT\nSOUND");
            advEditSoundBtn.setTextColorForState(16777215, GUIButton.States.DEFAULT);
            advEditSoundBtn.setTextColorForState(0x185dba, GUIButton.States.SELECTED);
            advEditSoundBtn.setState(GUIButton.States.DEFAULT);
            advEditSoundBtn.setVisible(false);
            advEditSoundBtn.draw();
            Program.help.add(advEditSoundBtn, "editsound");
            curY = y0 + (currRow) * h_advRow1;
            advPrgLab = new GUILabel(this.gui);
            // PRG, BNK and CH labels use the smaller 20-pixel text, centred at (66 - 20) / 2 = 23
            // pixels below the row top.
            advPrgLab.init("PRG 000",
                (x0 + 453),
                (curY) + ((h_advRow1 - h_advTextSmall) / 2),
                z,
                64,
                h_advTextSmall,
                display);
            advPrgLab.setBackColor(advBgColorBody);
            advPrgLab.setTextColor(advTextColor);
            advPrgLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advTextSmall));
            advPrgLab.setHorizAlign(6);
            advPrgLab.setVisible(false);
            advPrgLab.draw();
            curY = y0 + (currRow) * h_advRow1;
            advBankLab = new GUILabel(this.gui);
            advBankLab.init("BNK 000",
                (x0 + 531),
                (curY) + ((h_advRow1 - h_advTextSmall) / 2),
                z,
                64,
                h_advTextSmall,
                display);
            advBankLab.setBackColor(advBgColorBody);
            advBankLab.setTextColor(advTextColor);
            advBankLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advTextSmall));
            advBankLab.setHorizAlign(6);
            advBankLab.setVisible(false);
            advBankLab.draw();
            curY = y0 + (currRow) * h_advRow1;
            advChLab = new GUILabel(this.gui);
            advChLab.init("CH 00",
                (x0 + 618),
                (curY) + ((h_advRow1 - h_advTextSmall) / 2),
                z,
                46,
                h_advTextSmall,
                display);
            advChLab.setBackColor(advBgColorBody);
            advChLab.setTextColor(advTextColor);
            advChLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advTextSmall));
            advChLab.setHorizAlign(6);
            advChLab.setVisible(false);
            advChLab.draw();

            // currRow restarts for the slider block. Volume, pan, reverb and chorus sit at y1, y1
            // + 51, y1 + 102 and y1 + 153, and the velocity/transpose/insert row sits at y1 + 204.
            currRow = 0;
            curY = y1 + (currRow) * h_advRow2;
            advVolumeRow = new GUISongAdvancedRow(this.gui, x0, curY, WIDTH, h_advRow2);
            advVolumeRow.paramName.setText("VOLUME");
            Program.help.add(advVolumeRow.paramName, "volumemidi");
            Program.help.add(advVolumeRow.paramSlider, "volumemidi");
            Program.help.add(advVolumeRow.paramVal, "volumemidi");
            currRow++;
            curY = y1 + (currRow) * h_advRow2;
            advPanPotRow = new GUISongAdvancedRow(this.gui, x0, curY, WIDTH, h_advRow2);
            advPanPotRow.paramName.setText("PAN POT");
            // Only the pan slider is re-ranged, to -64..63, which the +64 / -64 conversions in the
            // handlers and in updateAdvancedTrackInfo depend on.
            advPanPotRow.paramSlider.setMinValue(-64);
            advPanPotRow.paramSlider.setMaxValue(63);
            Program.help.add(advPanPotRow.paramName, "panpot");
            Program.help.add(advPanPotRow.paramSlider, "panpot");
            Program.help.add(advPanPotRow.paramVal, "panpot");
            currRow++;
            curY = y1 + (currRow) * h_advRow2;
            advReverbRow = new GUISongAdvancedRow(this.gui, x0, curY, WIDTH, h_advRow2);
            advReverbRow.paramName.setText("REVERB");
            Program.help.add(advReverbRow.paramName, "reverbmidi");
            Program.help.add(advReverbRow.paramSlider, "reverbmidi");
            Program.help.add(advReverbRow.paramVal, "reverbmidi");
            currRow++;
            curY = y1 + (currRow) * h_advRow2;
            advChorusRow = new GUISongAdvancedRow(this.gui, x0, curY, WIDTH, h_advRow2);
            advChorusRow.paramName.setText("CHORUS");
            Program.help.add(advChorusRow.paramName, "chorusmidi");
            Program.help.add(advChorusRow.paramSlider, "chorusmidi");
            Program.help.add(advChorusRow.paramVal, "chorusmidi");
            currRow++;
            curY = y1 + (currRow) * h_advRow2;
            // The bottom row packs three groups side by side, each a label, a white value box and
            // a picker arrow: velocity from x0 + 10, transpose from x0 + 205 and insert from x0 +
            // 395.
            advVelocityLab = new GUILabel(this.gui);
            advVelocityLab.init("VELOCITY",
                (x0 + 10),
                (curY) + ((h_advRow2 - h_advText) / 2),
                z,
                83,
                h_advText,
                display);
            advVelocityLab.setBackColor(advBgColorBody);
            advVelocityLab.setTextColor(advTextColor);
            advVelocityLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advText));
            advVelocityLab.setHorizAlign(0);
            advVelocityLab.setVisible(false);
            advVelocityLab.draw();
            Program.help.add(advVelocityLab, "velocity");
            advVelocityVal = new GUILabel(this.gui);
            advVelocityVal.init("PUSH",
                (x0 + 110),
                (curY) + ((h_advRow2 - h_advText) / 2),
                z,
                53,
                h_advText,
                display);
            advVelocityVal.setBackColor(bgColorValue);
            advVelocityVal.setTextColor(advTextColor);
            advVelocityVal.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advText));
            advVelocityVal.setHorizAlign(0);
            advVelocityVal.setVisible(false);
            advVelocityVal.draw();
            Program.help.add(advVelocityVal, "velocity");
            advVelocityBtn = new GUIPanel(this.gui);
            // The arrow images are 19 by 11 pixels, centred in the 51-pixel row.
            // extendTouchArea(5, 5) enlarges their tap area beyond the image.
            advVelocityBtn.init("combobox_btn_up.png", x0 + 166, curY + (h_advRow2 - 11) / 2, z, 19, 11, 1, true, display);
            advVelocityBtn.extendTouchArea(5, 5);
            advVelocityBtn.setVisible(false);
            advVelocityBtn.draw();
            Program.help.add(advVelocityBtn, "velocity");
            advTranspLab = new GUILabel(this.gui);
            advTranspLab.init("TRANSPOSE",
                (x0 + 205),
                (curY) + ((h_advRow2 - h_advText) / 2),
                z,
                108,
                h_advText,
                display);
            advTranspLab.setBackColor(advBgColorBody);
            advTranspLab.setTextColor(advTextColor);
            advTranspLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advText));
            advTranspLab.setHorizAlign(0);
            advTranspLab.setVisible(false);
            advTranspLab.draw();
            Program.help.add(advTranspLab, "transposemidi");
            advTranspVal = new GUILabel(this.gui);
            advTranspVal.init("-12",
                (x0 + 318),
                (curY) + ((h_advRow2 - h_advText) / 2),
                z,
                31,
                h_advText,
                display);
            advTranspVal.setBackColor(bgColorValue);
            advTranspVal.setTextColor(advTextColor);
            advTranspVal.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advText));
            advTranspVal.setHorizAlign(0);
            advTranspVal.setVisible(false);
            advTranspVal.draw();
            Program.help.add(advTranspVal, "transposemidi");
            advTranspBtn = new GUIPanel(this.gui);
            advTranspBtn.init("combobox_btn_up.png", x0 + 354, curY + (h_advRow2 - 11) / 2, z, 19, 11, 1, true, display);
            advTranspBtn.extendTouchArea(5, 5);
            advTranspBtn.setVisible(false);
            advTranspBtn.draw();
            Program.help.add(advTranspBtn, "transposemidi");
            advInsertLab = new GUILabel(this.gui);
            advInsertLab.init("INSERT EFFECT",
                (x0 + 395),
                (curY) + ((h_advRow2 - h_advText) / 2),
                z,
                132,
                h_advText,
                display);
            advInsertLab.setBackColor(advBgColorBody);
            advInsertLab.setTextColor(advTextColor);
            advInsertLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advText));
            advInsertLab.setHorizAlign(0);
            advInsertLab.setVisible(false);
            advInsertLab.draw();
            Program.help.add(advInsertLab, "insert");
            advInsertVal = new GUILabel(this.gui);
            advInsertVal.init("PHASER LITE",
                (x0 + 534),
                (curY) + ((h_advRow2 - h_advText) / 2),
                z,
                114,
                h_advText,
                display);
            advInsertVal.setBackColor(bgColorValue);
            advInsertVal.setTextColor(advTextColor);
            advInsertVal.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_advText));
            advInsertVal.setHorizAlign(0);
            advInsertVal.setVisible(false);
            advInsertVal.draw();
            Program.help.add(advInsertVal, "insert");
            advInsertBtn = new GUIPanel(this.gui);
            advInsertBtn.init("combobox_btn_up.png",
                x0 + 653,
                curY + (h_advRow2 - 11) / 2,
                z, 19, 11, 1,
                true, display);
            advInsertBtn.extendTouchArea(5, 5);
            advInsertBtn.setVisible(false);
            advInsertBtn.draw();
            Program.help.add(advInsertBtn, "insert");

            // Editor sound
            int xLeft = 10;
           int h_EditSoundAdvRow2 = 51;
            int h_EditSoundText = 22;
            // The sound-page rows start one row above y1, so attack, decay, sustain and release
            // sit at y0 + 87, 138, 189 and 240, and cutoff and resonance at y0 + 291 and 342. They
            // share screen space with the first page, which is why only one page is visible at a
            // time.
            currRow = -1;
            curY = y1 + (currRow) * h_EditSoundAdvRow2;
            this.advAttackLabel = new GUILabel(this.gui);
            advAttackLabel.init("ATTACK", (x0 + xLeft), curY + (h_EditSoundAdvRow2 - h_EditSoundText) / 2, z, 167, h_EditSoundText, display);
            advAttackLabel.setBackColor(advBgColorBody);
            advAttackLabel.setTextColor(advTextColor);
            advAttackLabel.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_EditSoundText));
            advAttackLabel.setHorizAlign(0);
            advAttackLabel.setVisible(false);
            advAttackLabel.draw();
            Program.help.add(advAttackLabel, "advAttackLabel");
            advAttackValue = new GUILabel(this.gui);
            advAttackValue.init("000", (x0 + 217), curY + (h_EditSoundAdvRow2 - h_EditSoundText) / 2, z, 38, h_EditSoundText, display);
            advAttackValue.setBackColor(advBgColorBody);
            advAttackValue.setTextColor(advTextColor);
            advAttackValue.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_EditSoundText));
            advAttackValue.setHorizAlign(2);
            advAttackValue.setVisible(false);
            advAttackValue.draw();
            Program.help.add(advAttackValue, "advAttackLabel");
            currRow++;
            curY = y1 + (currRow) * h_EditSoundAdvRow2;
            this.advDecayLabel = new GUILabel(this.gui);
            advDecayLabel.init("DECAY", (x0 + xLeft), curY + (h_EditSoundAdvRow2 - h_EditSoundText) / 2, z, 167, h_EditSoundText, display);
            advDecayLabel.setBackColor(advBgColorBody);
            advDecayLabel.setTextColor(advTextColor);
            advDecayLabel.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_EditSoundText));
            advDecayLabel.setHorizAlign(0);
            advDecayLabel.setVisible(false);
            advDecayLabel.draw();
            Program.help.add(advDecayLabel, "advDecayLabel");
            advDecayValue = new GUILabel(this.gui);
            advDecayValue.init("000", (x0 + 217), curY + (h_EditSoundAdvRow2 - h_EditSoundText) / 2, z, 38, h_EditSoundText, display);
            advDecayValue.setBackColor(advBgColorBody);
            advDecayValue.setTextColor(advTextColor);
            advDecayValue.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_EditSoundText));
            advDecayValue.setHorizAlign(2);
            advDecayValue.setVisible(false);
            advDecayValue.draw();
            Program.help.add(advDecayValue, "advDecayLabel");
            currRow++;
            curY = y1 + (currRow) * h_EditSoundAdvRow2;
            this.advSustainLabel = new GUILabel(this.gui);
            advSustainLabel.init("SUSTAIN", (x0 + xLeft), curY + (h_EditSoundAdvRow2 - h_EditSoundText) / 2, z, 167, h_EditSoundText, display);
            advSustainLabel.setBackColor(advBgColorBody);
            advSustainLabel.setTextColor(advTextColor);
            advSustainLabel.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_EditSoundText));
            advSustainLabel.setHorizAlign(0);
            advSustainLabel.setVisible(false);
            advSustainLabel.draw();
            Program.help.add(advSustainLabel, "advSustainLabel");
            advSustainValue = new GUILabel(this.gui);
            advSustainValue.init("000", (x0 + 217), curY + (h_EditSoundAdvRow2 - h_EditSoundText) / 2, z, 38, h_EditSoundText, display);
            advSustainValue.setBackColor(advBgColorBody);
            advSustainValue.setTextColor(advTextColor);
            advSustainValue.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_EditSoundText));
            advSustainValue.setHorizAlign(2);
            advSustainValue.setVisible(false);
            advSustainValue.draw();
            Program.help.add(advSustainValue, "advSustainLabel");
            currRow++;
            curY = y1 + (currRow) * h_EditSoundAdvRow2;
            this.advReleaseLabel = new GUILabel(this.gui);
            advReleaseLabel.init("RELEASE", (x0 + xLeft), curY + (h_EditSoundAdvRow2 - h_EditSoundText) / 2, z, 167, h_EditSoundText, display);
            advReleaseLabel.setBackColor(advBgColorBody);
            advReleaseLabel.setTextColor(advTextColor);
            advReleaseLabel.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_EditSoundText));
            advReleaseLabel.setHorizAlign(0);
            advReleaseLabel.setVisible(false);
            advReleaseLabel.draw();
            Program.help.add(advReleaseLabel, "advReleaseLabel");
            advReleaseValue = new GUILabel(this.gui);
            advReleaseValue.init("000", (x0 + 217), curY + (h_EditSoundAdvRow2 - h_EditSoundText) / 2, z, 38, h_EditSoundText, display);
            advReleaseValue.setBackColor(advBgColorBody);
            advReleaseValue.setTextColor(advTextColor);
            advReleaseValue.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h_EditSoundText));
            advReleaseValue.setHorizAlign(2);
            advReleaseValue.setVisible(false);
            advReleaseValue.draw();
            Program.help.add(advReleaseValue, "advReleaseLabel");

            currRow++;
            curY = y1 + (currRow) * h_EditSoundAdvRow2;
            this.advCFilterRow = new GUISongAdvancedRow(this.gui, x0, curY, WIDTH, h_EditSoundAdvRow2);
            advCFilterRow.paramName.setText("CUTOFF FILTER");
            Program.help.add(advCFilterRow.paramName, "advCFilterRow");
            Program.help.add(advCFilterRow.paramVal, "advCFilterRow");
            Program.help.add(advCFilterRow.paramSlider, "advCFilterRow");

            currRow++;
            curY = y1 + (currRow) * h_EditSoundAdvRow2;
            this.advResonanceRow = new GUISongAdvancedRow(this.gui, x0, curY, WIDTH, h_EditSoundAdvRow2);
            advResonanceRow.paramName.setText("RESONANCE");
            Program.help.add(advResonanceRow.paramName, "advResonanceRow");
            Program.help.add(advResonanceRow.paramVal, "advResonanceRow");
            Program.help.add(advResonanceRow.paramSlider, "advResonanceRow");

            // The graph fills the area right of the ADSR labels, whose value boxes end at x0 +
            // 255, starting at x0 + 266, y0 + 69, 413 by 219.
            this.advADSRGraph = new GUIADSRGraph(this.gui);
            advADSRGraph.init(0xd7d7d7, (x0 + 266), (y0 + 69), this.z, 413, 219, this.display);
            advADSRGraph.setVisible(false);
            advADSRGraph.draw();

            hidePanel = new GUIPanel(this.gui);
            // The default geometry matches the case in hideUIControl where both groups are hidden.
            // It starts hidden until a hide flag and a show call bring it up.
            hidePanel.init(advBgColorBody, x0 + 100, y0 + 347, this.z, 288, 42, display);
            hidePanel.setVisible(false);
            hidePanel.draw();
        } 
    }
}
