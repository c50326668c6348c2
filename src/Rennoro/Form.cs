/*
 * Base class for the application's screens. It turns front-panel keys, the encoder, sliders, pedal
 * presses, MIDI-in commands, record-list selection, header position-bar moves and GUI keyboard
 * events into a set of virtual key handlers that derived forms override. showComponents subscribes
 * to all of these sources and hideComponents removes the same handlers, so only a form that is
 * shown receives input. The base handlers drive the shared Engine (play, pause, stop, tempo,
 * transpose, harmonizer, smooth, melody mute) and keep the panel LEDs and header form in step with
 * the engine's answers. While help_mode is set, encoder, panel keys and sliders go to the help
 * form instead, and play_help records whether playback has to resume when help closes.
 */
using System.Collections.Generic;
using GUI;

namespace Rennoro
{
    /// <summary>
    /// Base layer of all forms handling base properties of the forms
    /// and key board management.
    /// </summary>
    abstract class Form: GUIView
    {
        /// <summary>
        /// Screen and layout geometry constants for use by derived forms when placing their
        /// components.
        /// </summary>
        public const int W_LCD = 800;
        public const int H_LCD = 480;
        public const int X_TV = 30;
        public const int Y_TV = 15;
        public const int W_TV = 663;
        public const int H_TV = 550;
        public const int W_BACK_LIST = 591;
        public const int H_FULL_BACK_LIST = 413;
        public const int H_HALF_BACK_LIST = 239;
        public const int Y_FULL_BACK_LIST = 67;
        public const int Y_HALF_BACK_LIST = 241;
        public const int H_HALF_KARAOKE = 174;
        protected Engine engine;
        protected int modalEncoderStatus = -1;
        protected HeaderForm headerForm;
        protected MessageBoxForm messageBox;
        protected List<Panel.keyCode> modalPanelKeys;
        protected MainBarForm mainBarForm;
        protected GotoForm gotoForm;
        protected Chords chords;
        /// <summary>
        /// Set by keyHelpOn only when help interrupted active, unpaused playback, so keyHelpOff
        /// resumes exactly that case and nothing else.
        /// </summary>
        protected bool play_help;
        /// <summary>
        /// While true, panel_EncoderChanged, panel_KeyHit and panel_SliderChanged hand their input
        /// to Program.helpForm instead of the normal handlers.
        /// </summary>
        protected bool help_mode;

        /// <summary>
        /// Copies the shared forms from Program's static fields once, so every form keeps the
        /// instances that were assigned at the moment it was constructed.
        /// </summary>
        public Form(GUIController gCtrl, Engine e)
            : base(gCtrl)
        {
            engine = e;
            headerForm = Program.headerForm;
            messageBox = Program.messageBox;
            mainBarForm = Program.mainBarForm;
            gotoForm = Program.gotoForm;
            chords = Program.chords;
            play_help = false;
        }

        /// <summary>
        /// Nothing to build at this level; derived forms create their own components.
        /// </summary>
        protected override void initializeComponents()
        {
        }

        /// <summary>
        /// Handles map between key press and more high level methods
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="keyCode"></param>
        /// <param name="keyChar"></param>
        private void gui_keyHitEvent(int sender, int keyCode, char keyChar)
        {
            // While the search form is visible, every key except F10 goes to its input box and
            // stops here; F10 is let through so it can reach keySearchPressed below.
            if (Program.searchForm.isVisible() && keyCode != (int) keyCodeEx.KF10){
                Program.searchForm.inputBox_OnKeyHit(sender, keyCode, keyChar);
                return;
            }

            // The first matching test wins, so order matters: any letter or digit goes to
            // keyLetterPressed unless the code is F7, which means a '0' reaches keyStopPressed
            // only with the F7 code; the long F5, F4 and F9 codes are tested before their short
            // forms.
            if (keyCode != (int)keyCodeEx.KF7 && char.IsLetterOrDigit(keyChar))
                keyLetterPressed(keyChar.ToString());
            else
                if (keyCode == (int)keyCodeEx.KF1)
                keyPlayPressed();
            else
                if (keyCode == (int)keyCodeEx.KRIGHT)
                keyFinePressed();
            else
                    if (keyCode == (int)keyCodeEx.KLEFT)
                keyInizioPressed();
            else
                        if (keyCode == (int)keyCodeEx.KESC)
                keyEscPressed();
            else
                            if (keyChar == '0')
                keyStopPressed();
            else
                                if (keyCode == (int)keyCodeEx.KDOWN)
                keyDownPressed();
            else
                                    if (keyCode == (int)keyCodeEx.KUP)
                keyUpPressed();
            else
                                        if (keyCode == (int)keyCodeEx.KPAGE_DN)
                keyPageDownPressed();
            else
                                            if (keyChar == '-')
                keyKeyDecPressed();
            else
                                                if (keyChar == '+')
                keyKeyIncPressed();
            else
                                                    if (keyCode == (int)keyCodeEx.KPAGE_UP)
                keyPageUpPressed();
            else
                                                        if (keyChar == '\r')
                keyEnterPressed();
            else
                                                            if (keyCode == (int)keyCodeEx.KF5_LONG)
                keyGoToPressed();
            else
                                                                if (keyCode == (int)keyCodeEx.KF5)
                keyDjPressed();
            else
                                                                    if (keyCode == (int)keyCodeEx.KF2)
                keySmoothPressed();
            else
                                                                        if (keyCode == (int)keyCodeEx.KF4_LONG)
                keyF4Pressed();
            else
                                                                            if (keyCode == (int)keyCodeEx.KF4)
                keyHarmPressed();
            else
                                                                                if (keyCode == (int)keyCodeEx.KF3)
                keyMutePressed();
            else
                                                                                    if (keyCode == (int)keyCodeEx.KF10)
                keySearchPressed();
            else
                                                                                        if (keyCode == (int)keyCodeEx.KF8)
                keyF8Pressed();
            else
                                                                                            if (keyCode == (int)keyCodeEx.KF9_LONG)
                keyF9Pressed();
            else
                                                                                                if (keyCode == (int)keyCodeEx.KF9)
                keyF10Pressed();
            else
                                                                                                    if (keyCode == (int)keyCodeEx.KF6)
                keyRecPressed();
            else
                                                                                                        if (keyCode == (int)keyCodeEx.KF12)
                keyF12Pressed();
            else
                                                                                                            if (keyCode == (int)keyCodeEx.KHOME)
                keyDeletePressed();
            else
                                                                                                                if (keyCode == (int)keyCodeEx.KF11)
                keyBackSpacePressed();
            else
                                                                                                                    if (keyCode == (int)keyCodeEx.KINS)
                keyInsPressed();
        }

        /// <summary>
        /// Each subscription here has a matching removal in hideComponents; if one were left out,
        /// showing the form again would add a second handler and the action would fire twice per
        /// event.
        /// </summary>
        protected override void showComponents()
        {
            Program.panel.EncoderChanged += panel_EncoderChanged;
            Program.panel.KeyHit += panel_KeyHit;
            Program.panel.SliderChanged += panel_SliderChanged;
            Program.engine.PedalPressed += engine_PedalPressed;
            Program.engine.PedalDoublePressed += engine_PedalDoublePressed;
            Program.recForm.SelectedRecordList += recForm_SelectedRecordList;
            headerForm.MovedPosBar += new OnMovedPosBarHandler(headerForm_MovedPosBar);
            gui.keyHitEvent += new GUIController.IntKeyHitEventHandler(gui_keyHitEvent);
            Program.engine.MidiInCmd += engine_MidiInCmd;

            // The header form is shown together with every form built on this class and hidden
            // again in hideComponents.
            headerForm.Show();
        }

        /// <summary>
        /// Play and continue commands both go through keyPlayPressed, stop goes through
        /// keyStopPressed, and any other MIDI-in command is ignored.
        /// </summary>
        void engine_MidiInCmd(object sender, intEventArgs e)
        {
            switch (e.Sel)
            {
                case (int)ServersMessages.MIDI_IN_PLAY_CMD:
                    keyPlayPressed();
                    break;
                case (int)ServersMessages.MIDI_IN_CONTINUE_CMD:
                    keyPlayPressed();
                    break;
                case (int)ServersMessages.MIDI_IN_STOP_CMD:
                    keyStopPressed();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A selection in the record list is forwarded to the keyRecordedSongPressed hook, which
        /// does nothing unless a derived form overrides it.
        /// </summary>
        void recForm_SelectedRecordList(object sender, emptyEventArgs e)
        {
            keyRecordedSongPressed();
        }

        /// <summary>
        /// In PlayPause mode a press while playing only toggles pause and continue, and never
        /// restarts. When the engine is not playing it defers to keyPlayPressed, whose base version
        /// also acts only while playing, so starting playback depends on an override.
        /// </summary>
        private void PedalProc(Setup.PedalAction mode)
        {
            switch (mode)
            {
                case Setup.PedalAction.Harmonizer:
                    keyHarmPressed();
                    break;
                case Setup.PedalAction.PlayPause:
                    if (engine.isPlaying)
                    {
                        if (engine.isPause)
                            engine.DoContinue();
                        else
                            engine.DoPause();
                    }
                    else
                        keyPlayPressed();
                    break;
                case Setup.PedalAction.Smooth:
                    keySmoothPressed();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A double press runs the action configured in Setup.pedalMode2.
        /// </summary>
        void engine_PedalDoublePressed(object sender, emptyEventArgs e)
        {
            PedalProc(Setup.pedalMode2);
        }

        /// <summary>
        /// A single press runs the action configured in Setup.pedalMode.
        /// </summary>
        void engine_PedalPressed(object sender, emptyEventArgs e)
        {
            PedalProc(Setup.pedalMode);
        }

        /// <summary>
        /// Removes every handler that showComponents added, clears the main bar's resize flags and
        /// hides the header and any open goto form, so nothing from this form stays active after it
        /// is hidden.
        /// </summary>
        protected override void hideComponents()
        {
            Program.panel.EncoderChanged -= panel_EncoderChanged;
            Program.panel.KeyHit -= panel_KeyHit;
            Program.panel.SliderChanged -= panel_SliderChanged;
            Program.engine.PedalDoublePressed -= engine_PedalDoublePressed;
            Program.engine.PedalPressed -= engine_PedalPressed;
            headerForm.MovedPosBar -= headerForm_MovedPosBar;
            // Removing through a new delegate instance works because delegate equality compares
            // the target object and the method.
            gui.keyHitEvent -= new GUIController.IntKeyHitEventHandler(gui_keyHitEvent);
            Program.recForm.SelectedRecordList -= recForm_SelectedRecordList;
            Program.engine.MidiInCmd -= engine_MidiInCmd;
            mainBarForm.resizeChords = false;
            mainBarForm.resizeEdit = false;
            mainBarForm.resizeLibrary = false;
            mainBarForm.resizeMenu = false;
            mainBarForm.resizeMixer = false;

            headerForm.Hide();
            if (gotoForm.isVisible())
                gotoForm.Hide();
        }

        /// <summary>
        /// Bar moves are ignored completely while the engine is not playing, and positionBarMoved
        /// is then not called. With reject set, no seek happens but positionBarMoved is still
        /// notified.
        /// </summary>
        private void headerForm_MovedPosBar(object sender, int val, bool reject)
        {

            if (engine.isPlaying)
            {
                if (!reject)
                {
                    // Clearing the link is what later lets keyGoToPressed act on the header.
                    headerForm.LinkInPlayCursorBarPosition = false;
                    if (engine.isMp3)
                    {
                        // For MP3 the bar value is passed straight through as the seek position.
                        engine.seekMp3Position = val;
                    }
                    else
                    {
                        // For MIDI the bar position is converted to a bar number; a negative bar
                        // from getBarBeat is clamped to 0 so the seek never targets before the
                        // first bar. The board counts bars from 1.
                        int selectedBar = engine.getBarBeat((uint)val).Bar;
                        if (selectedBar < 0)
                            selectedBar = 0;

                        // For example, a getBarBeat result of bar 4 gives manualSelectedBar 5, and
                        // bar -2 is clamped to 0 and gives 1.
                        engine.manualSelectedBar = selectedBar + 1;
                    }
                    // Called after either seek target is set, so the jump uses the value just
                    // stored.
                    engine.MoveFast();
                }
                // Hook for derived forms, called after any seek for every move made during
                // playback, rejected or not.
                positionBarMoved(val, reject);
            }
        }

        /// <summary>
        /// Default does nothing; derived forms override it to react to position-bar moves.
        /// </summary>
        protected virtual void positionBarMoved(int val, bool reject)
        {
            
        }

        /// <summary>
        /// The encoder either scrolls the help form or goes to encoderChanged, depending on
        /// help_mode.
        /// </summary>
        public void panel_EncoderChanged(object sender, encoderEventArgs e)
        {
            if (!help_mode)
                encoderChanged(e.Value);
            else
                Program.helpForm.scroll(e.Value);
        }

        private void panel_KeyHit(object sender, keyboardEventArgs e)
        {
            // While a message box or save box is open, only Enter and Esc pass; keyEnterPressed
            // and keyEscPressed then send them to the open box's Ok or No.
            if (Program.messageBox.isVisible() || Program.saveBox.isVisible())
            {
                if (e.Code != Panel.keyCode.KENTER && e.Code != Panel.keyCode.KESC)
                    return;
            }

            if (!help_mode)
            {
                // Each panel key code calls one handler; KHELP_OFF is accepted and does nothing in
                // normal mode, and codes not listed are dropped.
                switch (e.Code)
                {
                    case Panel.keyCode.KPLAY:
                        keyPlayPressed();
                        break;
                    case Panel.keyCode.KSTOP:
                        keyStopPressed();
                        break;
                    case Panel.keyCode.KENTER:
                        keyEnterPressed();
                        break;
                    case Panel.keyCode.KESC:
                        keyEscPressed();
                        break;
                    case Panel.keyCode.KDN:
                        keyDownPressed();
                        break;
                    case Panel.keyCode.KUP:
                        keyUpPressed();
                        break;
                    case Panel.keyCode.KBPM_DEC:
                        keyBpmDecPressed();
                        break;
                    case Panel.keyCode.KBPM_INC:
                        keyBpmIncPressed();
                        break;
                    case Panel.keyCode.KDJ:
                        keyDjPressed();
                        break;
                    case Panel.keyCode.KHARMONIZER:
                        keyHarmPressed();
                        break;
                    case Panel.keyCode.KGOTO:
                        keyGoToPressed();
                        break;
                    case Panel.keyCode.KKEY_DEC:
                        keyKeyDecPressed();
                        break;
                    case Panel.keyCode.KKEY_INC:
                        keyKeyIncPressed();
                        break;
                    case Panel.keyCode.KBPM_RES:
                        keyBpmResetPressed();
                        break;
                    case Panel.keyCode.KKEY_RES:
                        keyKeyResetPressed();
                        break;
                    case Panel.keyCode.KREC:
                        keyRecPressed();
                        break;
                    case Panel.keyCode.KMMUTE:
                        keyMutePressed();
                        break;
                    case Panel.keyCode.KSMOOTH:
                        keySmoothPressed();
                        break;
                    case Panel.keyCode.KSEARCH_LONG:
                        keySearchDirPressed();
                        break;
                    case Panel.keyCode.KBAR_SEARCH:
                        keySearchPressed();
                        break;
                    case Panel.keyCode.KHELP_ON:
                        keyHelpOn();
                        break;
                    case Panel.keyCode.KHELP_OFF:
                        break;
                    case Panel.keyCode.KESC_LONG:
                        keyEscLongPressed();
                        break;
                }
            }
            else
            {
                // In help mode Esc leaves help, and every other code, including KHELP_ON, goes to
                // the help form.
                if (e.Code == Panel.keyCode.KESC)
                    keyHelpOff();
                else
                    Program.helpForm.buttonPressed(e.Code);
            }
        }

        /// <summary>
        /// Toggles calibration: when not calibrating it starts calibration, enabling the panel's
        /// date setting first in development mode; when calibrating it closes the process.
        /// </summary>
        protected virtual void keyEscLongPressed()
        {
            if (!Program.isCalibrating)
            {
                if (Program.development)
                    Program.panel.enableSetDate();
                Program.CalibratePanel();
            }
            else
                Program.CloseCalibrationProcess();
        }

        protected virtual void keyStartRecPressed()
        {
        }

        protected virtual void keyF4Pressed()
        {
        }

        protected virtual void keyMasterPressed()
        {
        }

        protected virtual void keyWebPressed()
        {
        }

        protected virtual void keyF8Pressed()
        {
        }

        protected virtual void keyLetterPressed(string c)
        {
        }

        protected virtual void keyF9Pressed()
        {
        }

        protected virtual void keyF10Pressed()
        {
        }

        protected virtual void keyF12Pressed()
        {
        }

        protected virtual void keyInizioPressed()
        {
        }

        protected virtual void keyFinePressed()
        {
        }

        protected virtual void keyInsPressed()
        {
        }

        /// <summary>
        /// The LED follows the state returned by the engine's toggle, so panel and engine cannot
        /// drift apart.
        /// </summary>
        protected virtual void keyHarmPressed()
        {
            bool harmOn = engine.DoToggleHarmonizer();
            if (harmOn)
                Program.panel.LedHarmonizer = Panel.LED_MODE.ON;
            else
                Program.panel.LedHarmonizer = Panel.LED_MODE.OFF;
        }

        /// <summary>
        /// Forwarded only when the header is visible and playback is running; isMp3 goes with the
        /// value so the header knows which kind of song it is adjusting.
        /// </summary>
        virtual protected void encoderChanged(int value)
        {
            if (headerForm.isVisible() && engine.isPlaying)
                headerForm.encoderChanged(value, engine.isMp3);
        }

        /// <summary>
        /// Returns true when the marker list took the key and scrolled up one entry, so an override
        /// can call this first and stop; false means the key is still free.
        /// </summary>
        virtual protected bool keyUpPressed()
        {
            if (Program.markerForm.isVisible())
            {
                Program.markerForm.scrollMarkerList(-1);
                return true;
            }
            return false;
        }

        virtual protected void keyPageUpPressed()
        {
        }

        /// <summary>
        /// Pauses only playback that is running and not paused. For example, a song that was
        /// already paused leaves play_help false, so it stays paused when help closes.
        /// </summary>
        virtual protected void keyHelpOn()
        {
            help_mode = true;
            if (engine.isPlaying && !engine.isPause)
            {
                play_help = true;
                engine.DoPause();                
            }
            else
                play_help = false;
            Program.helpForm.Show();
        }
        /// <summary>
        /// Resumes only if keyHelpOn paused playback, then clears both flags and hides the help
        /// form.
        /// </summary>
        virtual protected void keyHelpOff()
        {
            if (play_help)
                engine.DoContinue();
            play_help = false;
            help_mode = false;
            Program.helpForm.Hide();
        }

        virtual protected void keyRecordedSongPressed()
        {
        }

        /// <summary>
        /// Same contract as keyUpPressed: true when the marker list scrolled down one entry.
        /// </summary>
        virtual protected bool keyDownPressed()
        {
            if (Program.markerForm.isVisible())
            {
                Program.markerForm.scrollMarkerList(+1);
                return true;
            }
            return false;
        }

        virtual protected void keyPageDownPressed()
        {
        }

        /// <summary>
        /// Enter is offered in priority order to the message box, the save box and then the header,
        /// which handles MIDI and MP3 differently. The return value tells overrides whether the key
        /// was consumed.
        /// </summary>
        virtual protected bool keyEnterPressed()
        {
            if (messageBox.isVisible())
            {
                messageBox.OkPressed();
                return true;
            }
            if (Program.saveBox.isVisible())
            {
                Program.saveBox.OkPressed();
                return true;
            }

            if (headerForm.isVisible())
            {
                if (!engine.isMp3)
                    return headerForm.enterMidi();
                else
                    return headerForm.enterMp3();
            }

            return false;
        }

        /// <summary>
        /// Esc is offered in order to the message box (No), the save box (No), the goto form (hide)
        /// and the header; true means one of them consumed it.
        /// </summary>
        virtual protected bool keyEscPressed()
        {
            if (messageBox.isVisible())
            {
                messageBox.NoPressed();
                return true;
            }
            if (Program.saveBox.isVisible())
            {
                Program.saveBox.NoPressed();
                return true;
            }
            if (gotoForm.isVisible())
            {
                gotoForm.Hide();
                return true;
            }
            if (headerForm.isVisible())
                return headerForm.esc();

            return false;
        }
        /// <summary>
        /// Toggles the goto form's visibility.
        /// </summary>
        virtual protected void keyDjPressed()
        {
            if (gotoForm.isVisible())
                gotoForm.Hide();
            else
            {
                gotoForm.Show();
            }
        }
        /// <summary>
        /// Tempo keys are ignored during a jump phase. After each change the header is refreshed
        /// from the engine's RealBpm and deltaBpm, not from the step that was requested.
        /// </summary>
        virtual protected void keyBpmIncPressed()
        {
            if (engine.IsInJumpPhase)
                return;
            // Incremento il bpm
            engine.DoModifyBpm(1);
            headerForm.SetBpm(engine.RealBpm, engine.deltaBpm);
        }
        virtual protected void keyBpmDecPressed()
        {
            if (engine.IsInJumpPhase)
                return;
            // Decremento il bpm
            engine.DoModifyBpm(-1);
            headerForm.SetBpm(engine.RealBpm, engine.deltaBpm);
        }
        /// <summary>
        /// Passes 0 to DoModifyBpm as the reset step, then refreshes the header the same way as the
        /// increment and decrement keys.
        /// </summary>
        virtual protected void keyBpmResetPressed()
        {
            if (engine.IsInJumpPhase)
                return;
            engine.DoModifyBpm(0);
            headerForm.SetBpm(engine.RealBpm, engine.deltaBpm);
        }
        /// <summary>
        /// Each key change refreshes both the header and the chord display from engine.transpose,
        /// so the two show the same transposition.
        /// </summary>
        virtual protected void keyKeyResetPressed()
        {
            if (engine.IsInJumpPhase)
                return;
            engine.DoModifyKey(0);
            headerForm.SetKey(Program.CurrentSongInfo.keySign, engine.transpose);
            chords.setChordTraspose(engine.transpose);
        }
        virtual protected void keyKeyDecPressed()
        {
            if (engine.IsInJumpPhase)
                return;
            engine.DoModifyKey(-1);
            headerForm.SetKey(Program.CurrentSongInfo.keySign, engine.transpose);
            chords.setChordTraspose(engine.transpose);
        }
        virtual protected void keyKeyIncPressed()
        {
            if (engine.IsInJumpPhase)
                return;
            engine.DoModifyKey(1);
            headerForm.SetKey(Program.CurrentSongInfo.keySign, engine.transpose);
            chords.setChordTraspose(engine.transpose);
        }
        /// <summary>
        /// Acts only when the header is visible and its bar is no longer linked to the play cursor,
        /// which headerForm_MovedPosBar arranges. It confirms the chosen position with the MIDI or
        /// MP3 enter call and returns true.
        /// </summary>
        virtual protected bool keyGoToPressed()
        {
            DebugPrint.WriteLine("<<GOTO>>");
            if (headerForm.isVisible() && !headerForm.LinkInPlayCursorBarPosition)
            {
                if (!engine.isMp3)
                    headerForm.enterMidi();
                else
                    headerForm.enterMp3();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Ignored while the engine is busy with a jump, and does nothing unless a song is playing.
        /// </summary>
        virtual protected void keyPlayPressed()
        {
            DebugPrint.WriteLine("<<PLAY>>");

            if (engine.IsBusy4Jump)
                return;

            if (engine.isPlaying)
            {
                // Paused with doppioPlay false continues; paused with doppioPlay true, or not
                // paused, restarts the song.
                if (engine.isPause && !Program.panel.doppioPlay)
                    engine.DoContinue();
                else
                {
                    Program.panel.doppioPlay = false; // altrimenti non fa restart ma solo continue
                    engine.DoRestart();
                }
            }
        }
        /// <summary>
        /// A playing bridge is stopped first on its own. The song then stops in two stages: the
        /// first press pauses, and a second press while paused stops.
        /// </summary>
        virtual protected void keyStopPressed()
        {
            DebugPrint.WriteLine("<<STOP>>");
            if (engine.IsPlayingBridge)
                engine.DoStopBridge();

            if (engine.isPlaying)
            {
                if (engine.isPause)
                {
                    engine.DoStop();
                }
                else
                {
                    engine.DoPause();
                }
            }
        }

        virtual protected void keyBackSpacePressed()
        {
        }

        virtual protected void keyDeletePressed()
        {
        }

        /// <summary>
        /// Base behaviour only closes an open goto form.
        /// </summary>
        virtual protected void keyRecPressed()
        {
            if (gotoForm.isVisible())
                gotoForm.Hide();
        }

        /// <summary>
        /// The three melody-mute states map to LED on, blinking and off; any other returned value
        /// leaves the LED unchanged.
        /// </summary>
        virtual protected void keyMutePressed()
        {
            Engine.mmute_type mmute = engine.DoMelodyMute();

            switch (mmute)
            {
                case Engine.mmute_type.MUTE_MELODY:
                    Program.panel.LedMelodyMute = Panel.LED_MODE.ON;
                    break;
                case Engine.mmute_type.SEMIMUTE_MELODY:
                    Program.panel.LedMelodyMute = Panel.LED_MODE.BIP;
                    break;
                case Engine.mmute_type.PLAY_MELODY:
                    Program.panel.LedMelodyMute = Panel.LED_MODE.OFF;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// As with the harmonizer, the LED follows the state returned by the toggle.
        /// </summary>
        virtual protected void keySmoothPressed()
        {
            bool smoothOn = engine.DoToggleSmooth();
            if (smoothOn)
                Program.panel.LedSmooth = Panel.LED_MODE.ON;
            else
                Program.panel.LedSmooth = Panel.LED_MODE.OFF;
        }

        virtual protected void keySearchDirPressed()
        {
        }

        /// <summary>
        /// Base behaviour only closes an open goto form.
        /// </summary>
        virtual protected void keySearchPressed()
        {
            // Esco da goto
            if (gotoForm.isVisible())
                gotoForm.Hide();
        }

        /// <summary>
        /// Closes an open goto form when a key is hit on the main bar.
        /// </summary>
        virtual protected void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
        {
            if (gotoForm.isVisible())
                gotoForm.Hide();
        }

        void panel_SliderChanged(object sender, sliderEventArgs e)
        {
            // With sound-board outputs disabled, slider moves are dropped entirely, including in
            // help mode.
            if (!engine.soundBoard.EnableOutputs)
                return;

            if (!help_mode)
            {
                // The slider's name selects the sound-board setting; the value is read from the
                // panel's current pot field rather than from the event arguments.
                switch (e.Name)
                {
                    case "VolMIDI":
                        engine.soundBoard.VolMidi = Program.panel.potMusic;
                        break;
                    // The audio slider sets both the MP3 and the effects volume to the same value.
                    case "VolAUDIO":
                        engine.soundBoard.VolMP3 = Program.panel.potAudio;
                        engine.soundBoard.VolEfx = Program.panel.potAudio;
                        break;
                    case "VolMIC1":
                        engine.soundBoard.VolMic1 = Program.panel.potMic1;
                        break;
                    case "VolMIC2":
                        engine.soundBoard.VolMic2 = Program.panel.potMic2;
                        break;
                    case "VolREVERB1":
                        engine.soundBoard.VolReverb1 = Program.panel.potReverb1;
                        break;
                    case "VolREVERB2":
                        engine.soundBoard.VolReverb2 = Program.panel.potReverb2;
                        break;
                    case "VolDELAY1":
                        engine.soundBoard.VolDelay1 = Program.panel.potDelay1;
                        break;
                    case "VolDELAY2":
                        engine.soundBoard.VolDelay2 = Program.panel.potDelay2;
                        break;
                    case "VolMaster":
                        engine.soundBoard.VolMaster = Program.panel.potMaster;
                        break;
                    case "VolAudioIn1":
                        engine.soundBoard.LineIn1Vol = Program.panel.potAudioIn1;
                        break;
                    case "VolAudioIn2":
                        engine.soundBoard.LineIn2Vol = Program.panel.potAudioIn2;
                        break;
                    case "VolHarmonizer":
                        // The harmonizer pot is halved before it is stored as a byte; for example,
                        // a pot value of 200 gives 100.
                        engine.soundBoard.VolHarm = (byte)(Program.panel.potHarm / 2);
                        break;
                    case "VolSpia":
                        engine.soundBoard.VolAux = Program.panel.potSpia;
                        break;
                    case "VolBASS1":
                        engine.soundBoard.EqGainLowMic1 = Program.panel.potBass1;
                        break;
                    case "VolHIGH1":
                        engine.soundBoard.EqGainHighMic1 = Program.panel.potHigh1;
                        break;
                    case "VolBASS2":
                        engine.soundBoard.EqGainLowMic2 = Program.panel.potBass2;
                        break;
                    case "VolHIGH2":
                        engine.soundBoard.EqGainHighMic2 = Program.panel.potHigh2;
                        break;
                    case "VolMED1":
                        engine.soundBoard.EqGainMidMic1 = Program.panel.potMed1;
                        break;
                    case "VolMED2":
                        engine.soundBoard.EqGainMidMic2 = Program.panel.potMed2;
                        break;
                }
            }
            else
            {
                // In help mode only the slider name goes to the help form and the sound board is
                // left unchanged.
                Program.helpForm.sliderChanged(e.Name);
            }
        }
    }
}
