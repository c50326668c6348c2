/*
 * Builds a panel at the bottom of the screen with six sample buttons, two bridge buttons and four
 * voice buttons, and turns presses on them into play, stop and fade calls on an Engine and effect
 * calls on a Microphone. The constructor sets sizes and colors and then builds every control
 * hidden. SetEngine must run before the view is shown, because the handlers, hideComponents and
 * the edit keys all use engine, mediaBrowser or microphone. showComponents and hideComponents
 * attach and detach the press handlers as a pair. lastEfxInPlay, lastBridgeInPlay and
 * lastMicEfxInPlay record what is running, and selectedEffect records which slot the edit, play
 * and enter keys work on: picking a file in the browser form, previewing it by swapping the path
 * for a moment, or storing it through the media browser.
 */
using System;
using GUI;
using System.IO;
using System.Threading;

namespace Rennoro
{
    /// <summary>
    /// Button states also show what is playing: SELECTED marks the running sample, bridge or voice
    /// effect, and DISABLED on both bridge buttons marks a bridge fade in progress.
    /// </summary>
    internal class EffectForm : GUIView
    {
        /// <summary>
        /// Slot identifiers kept in selectedEffect. Sound values 1 to 6 and Bridge values 10 and 11
        /// are only compared, never used as array indexes. None (1000) falls outside both ranges,
        /// so IsSoundEffectSel and IsBridgeSel both return false for it.
        /// </summary>
        public enum EffectType
        {
            None = 1000,
            Sound1 = 1,
            Sound2,
            Sound3,
            Sound4,
            Sound5,
            Sound6,
            Bridge1 = 10,
            Bridge2,
        }
        private BrowserForm browserForm;
        private Engine engine;
        private MediaBrowser mediaBrowser;  
        // Voice fx activate
        private Microphone.EfxType lastMicEfxInPlay;
        private Microphone microphone;


        /// <summary>
        /// Set true when keyEditPressed opens the browser for a sample or bridge slot, and cleared
        /// again on every hide.
        /// </summary>
        public bool editMode;
        /// <summary>
        /// Zero-based index of the sample last started by TogglePlayEfx, or -1 before any has
        /// started. It is not cleared when the sample ends, so TogglePlayEfx reads it only while
        /// IsPlayingEfx is true.
        /// </summary>
        private int lastEfxInPlay = -1;
        /// <summary>
        /// Zero-based index of the bridge in play, or -1 for none. TogglePlayBridge sets it and
        /// engine_EndBridge resets it, and drawBridgeButtInPlay and isPlayingBridge derive the
        /// bridge button states from it.
        /// </summary>
        private int lastBridgeInPlay = -1;
        /// <summary>
        /// The slot that the edit, play and enter keys act on. A press on a sample or bridge button
        /// sets it; voice buttons leave it unchanged.
        /// </summary>
        private EffectType selectedEffect = EffectType.None;

        /// <summary>
        /// Layout values in pixels. The sizes are set in the constructor, while x0, y0 and z are
        /// set in initializeComponents.
        /// </summary>
        int x0, y0, z, HEIGHT, WIDTH, wBtnSnd, hBtnSnd, wBtnBridge, hBtnBridge, wBtnVoice, hBtnVoice;
        uint bgColorYellow, bgColorGreen, txtColorBlue, txtColorWhite;

        /// <summary>
        /// Never assigned in this class, so every control is created with its default value.
        /// </summary>
        byte display;
        private GUIPanel bgPanel;
        private GUILabel soundLab, bridgeLab, voiceLab;
        
        private GUIButton soundEffect1, soundEffect2, soundEffect3, soundEffect4, soundEffect5, soundEffect6;
        private GUIButton bridgeEffect1, bridgeEffect2;
        private GUIButton voiceEffectMonster, voiceEffectChild, voiceEffectMegaph, voiceEffectWoman;

        /// <summary>
        /// Sizes and colors must be set before initializeComponents, which reads them to place and
        /// color every control. engine stays null until SetEngine is called.
        /// </summary>
        public EffectForm(GUIController gCtrl):base(gCtrl)
        {
            engine = null;
            browserForm = Program.browserForm;

            HEIGHT = 239;
            WIDTH = 679;
            wBtnSnd = 106;
            hBtnSnd = 54;
            wBtnBridge = 77;
            hBtnBridge = 78;
            wBtnVoice = 101;
            hBtnVoice = 83;
         
            bgColorYellow = 0xffb600;
            bgColorGreen = 0x9a00;
            txtColorBlue = 0x3aa7;
            txtColorWhite = 0xffffff;
            initializeComponents();
        }

        /// <summary>
        /// Connects the form to its audio objects and labels each sample and bridge button with the
        /// file name of its stored path; slots without a path keep their EFFECT n or BRIDGE n text.
        /// Expects pathEfx to hold at least six entries and pathBridge at least two.
        /// </summary>
        public void SetEngine(Engine e, MediaBrowser mb, Microphone m)
        {
            engine = e;
            mediaBrowser = mb;
            microphone = m;
            setSoundEfxName(soundEffect1, engine.pathEfx[0]);
            setSoundEfxName(soundEffect2, engine.pathEfx[1]);
            setSoundEfxName(soundEffect3, engine.pathEfx[2]);
            setSoundEfxName(soundEffect4, engine.pathEfx[3]);
            setSoundEfxName(soundEffect5, engine.pathEfx[4]);
            setSoundEfxName(soundEffect6, engine.pathEfx[5]);
            setSoundEfxName(bridgeEffect1, engine.pathBridge[0]);
            setSoundEfxName(bridgeEffect2, engine.pathBridge[1]);

            // engine_EndBridge is what clears lastBridgeInPlay and redraws the bridge buttons
            // after a fade that TogglePlayBridge started.
            engine.EndBridge += new EndBridgeHandler(engine_EndBridge);
        }

        /// <summary>
        /// Shows or hides every control and redraws each one so the change reaches the screen.
        /// Bridge buttons get a state only when shown: SELECTED for a bridge still in play.
        /// Reopening the view during a bridge therefore shows that button lit.
        /// </summary>
        private void setComponentsVisible(bool val)
        {
            bgPanel.setVisible(val); bgPanel.draw();
            soundLab.setVisible(val); soundLab.draw();
            bridgeLab.setVisible(val); bridgeLab.draw();
            voiceLab.setVisible(val); voiceLab.draw();

            soundEffect1.setVisible(val);
            soundEffect2.setVisible(val);
            soundEffect3.setVisible(val);
            soundEffect4.setVisible(val);
            soundEffect5.setVisible(val);
            soundEffect6.setVisible(val);
            soundEffect1.draw();
            soundEffect2.draw();
            soundEffect3.draw();
            soundEffect4.draw();
            soundEffect5.draw();
            soundEffect6.draw();

            voiceEffectChild.setVisible(val);
            voiceEffectMonster.setVisible(val);
            voiceEffectMegaph.setVisible(val);
            voiceEffectWoman.setVisible(val);
            voiceEffectChild.draw();
            voiceEffectMonster.draw();
            voiceEffectMegaph.draw();
            voiceEffectWoman.draw();

            bridgeEffect1.setVisible(val);
            bridgeEffect2.setVisible(val);

            if (val == true)
            {
                drawBridgeButton(bridgeEffect1, isPlayingBridge(0));
                drawBridgeButton(bridgeEffect2, isPlayingBridge(1));
            }
            else
            {
                bridgeEffect1.draw();
                bridgeEffect2.draw(); // to ensure focus is removed
            };
        }

        /// <summary>
        /// Each show adds one handler per button and hideComponents removes them. Show and hide
        /// must alternate, or a single press would run its handler more than once.
        /// </summary>
        protected override void showComponents()
        {
            setComponentsVisible(true);
          
            soundEffect1.enableMouseDownEvent(); soundEffect1.OnMouseDown += new GUIBase.MouseDownEventHandler(soundEffect1_OnMouseDown);
            soundEffect2.enableMouseDownEvent(); soundEffect2.OnMouseDown += new GUIBase.MouseDownEventHandler(soundEffect2_OnMouseDown);
            soundEffect3.enableMouseDownEvent(); soundEffect3.OnMouseDown += new GUIBase.MouseDownEventHandler(soundEffect3_OnMouseDown);
            soundEffect4.enableMouseDownEvent(); soundEffect4.OnMouseDown += new GUIBase.MouseDownEventHandler(soundEffect4_OnMouseDown);
            soundEffect5.enableMouseDownEvent(); soundEffect5.OnMouseDown += new GUIBase.MouseDownEventHandler(soundEffect5_OnMouseDown);
            soundEffect6.enableMouseDownEvent(); soundEffect6.OnMouseDown += new GUIBase.MouseDownEventHandler(soundEffect6_OnMouseDown);
            bridgeEffect1.enableMouseDownEvent(); bridgeEffect1.OnMouseDown += new GUIBase.MouseDownEventHandler(bridgeEffect1_OnMouseDown);
            bridgeEffect2.enableMouseDownEvent(); bridgeEffect2.OnMouseDown += new GUIBase.MouseDownEventHandler(bridgeEffect2_OnMouseDown);

            voiceEffectChild.enableMouseDownEvent(); voiceEffectChild.OnMouseDown += new GUIBase.MouseDownEventHandler(voiceEffectChild_OnMouseDown);
            voiceEffectMonster.enableMouseDownEvent(); voiceEffectMonster.OnMouseDown += new GUIBase.MouseDownEventHandler(voiceEffectMonster_OnMouseDown);
            voiceEffectMegaph.enableMouseDownEvent(); voiceEffectMegaph.OnMouseDown += new GUIBase.MouseDownEventHandler(voiceEffectMegaph_OnMouseDown);
            voiceEffectWoman.enableMouseDownEvent(); voiceEffectWoman.OnMouseDown += new GUIBase.MouseDownEventHandler(voiceEffectWoman_OnMouseDown);

            // Delete stays disabled while the panel is shown; only keyEditPressed enables it.
            Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
            Program.helpForm.setWindow("efx");
            Program.mainBarForm.setHelpButton4("editeffects");
        }

        /// <summary>
        /// Leaves edit mode, detaches the handlers that showComponents attached, and sets the media
        /// browser back to its song filter, replacing the mp3 filter set by keyEditPressed.
        /// Removing with a new delegate works because delegates with the same target and method
        /// compare equal.
        /// </summary>
        protected override void hideComponents()
        {
            editMode = false;

            soundEffect1.disableMouseDownEvent(); soundEffect1.OnMouseDown -= new GUIBase.MouseDownEventHandler(soundEffect1_OnMouseDown);
            soundEffect2.disableMouseDownEvent(); soundEffect2.OnMouseDown -= new GUIBase.MouseDownEventHandler(soundEffect2_OnMouseDown);
            soundEffect3.disableMouseDownEvent(); soundEffect3.OnMouseDown -= new GUIBase.MouseDownEventHandler(soundEffect3_OnMouseDown);
            soundEffect4.disableMouseDownEvent(); soundEffect4.OnMouseDown -= new GUIBase.MouseDownEventHandler(soundEffect4_OnMouseDown);
            soundEffect5.disableMouseDownEvent(); soundEffect5.OnMouseDown -= new GUIBase.MouseDownEventHandler(soundEffect5_OnMouseDown);
            soundEffect6.disableMouseDownEvent(); soundEffect6.OnMouseDown -= new GUIBase.MouseDownEventHandler(soundEffect6_OnMouseDown);
            bridgeEffect1.disableMouseDownEvent(); bridgeEffect1.OnMouseDown -= new GUIBase.MouseDownEventHandler(bridgeEffect1_OnMouseDown);
            bridgeEffect2.disableMouseDownEvent(); bridgeEffect2.OnMouseDown -= new GUIBase.MouseDownEventHandler(bridgeEffect2_OnMouseDown);

            voiceEffectChild.disableMouseDownEvent(); voiceEffectChild.OnMouseDown -= new GUIBase.MouseDownEventHandler(voiceEffectChild_OnMouseDown);
            voiceEffectMonster.disableMouseDownEvent(); voiceEffectMonster.OnMouseDown -= new GUIBase.MouseDownEventHandler(voiceEffectMonster_OnMouseDown);
            voiceEffectMegaph.disableMouseDownEvent(); voiceEffectMegaph.OnMouseDown -= new GUIBase.MouseDownEventHandler(voiceEffectMegaph_OnMouseDown);
            voiceEffectWoman.disableMouseDownEvent(); voiceEffectWoman.OnMouseDown -= new GUIBase.MouseDownEventHandler(voiceEffectWoman_OnMouseDown);

            mediaBrowser.setSongsFilter();
            setComponentsVisible(false);
            Program.mainBarForm.setHelpButton4("edit");
        }

        // Bridges
        public void UnselectBridgeButton()
        {
            // Setting DEFAULT also clears the DISABLED state that DisableBridgeButtons sets during
            // a fade.
            bridgeEffect2.setState(GUIButton.States.DEFAULT);
            bridgeEffect2.draw();
            bridgeEffect1.setState(GUIButton.States.DEFAULT);
            bridgeEffect1.draw();
        }

        // Sound Effects
        private void unselectEfxButton()
        {
            // Only changes how the buttons are drawn; no playback is stopped.
            soundEffect6.setState(GUIButton.States.DEFAULT);
            soundEffect6.draw();
            soundEffect5.setState(GUIButton.States.DEFAULT);
            soundEffect5.draw();
            soundEffect4.setState(GUIButton.States.DEFAULT);
            soundEffect4.draw();
            soundEffect3.setState(GUIButton.States.DEFAULT);
            soundEffect3.draw();
            soundEffect2.setState(GUIButton.States.DEFAULT);
            soundEffect2.draw();
            soundEffect1.setState(GUIButton.States.DEFAULT);
            soundEffect1.draw();
        }

        // Voice Effects
        private void unselectMicEfxButton()
        {
            // Only changes how the voice buttons look. The microphone keeps its current effect,
            // and lastMicEfxInPlay is not touched.
            voiceEffectWoman.setState(GUIButton.States.DEFAULT);
            voiceEffectWoman.draw();
            voiceEffectMegaph.setState(GUIButton.States.DEFAULT);
            voiceEffectMegaph.draw();
            voiceEffectMonster.setState(GUIButton.States.DEFAULT);
            voiceEffectMonster.draw();
            voiceEffectChild.setState(GUIButton.States.DEFAULT);
            voiceEffectChild.draw();
        }

        /// <summary>
        /// Resets the bridge and sample buttons but leaves the voice buttons as they are. A sample
        /// press uses this.
        /// </summary>
        private void unselectSoundButton()
        {
            UnselectBridgeButton();
            unselectEfxButton();
        }

        /// <summary>
        /// Used by bridge presses, so starting a bridge also draws the voice buttons as DEFAULT.
        /// Only the drawing changes: no voice effect is sent to the microphone.
        /// </summary>
        private void unselectAllButton()
        {
            unselectMicEfxButton();
            unselectSoundButton();
        }

        /// <summary>
        /// Pressing the effect that is already active sends Off and returns false; any other effect
        /// is sent and returns true, and the caller lights its button only on true. Example: Woman
        /// then Woman sends Woman, then Off. Woman then Child sends Woman, then switches straight
        /// to Child.
        /// </summary>
        private bool ToggleMicEfx(Microphone.EfxType e)
        {
            if (lastMicEfxInPlay == e)
            {
                microphone.SendVoiceFxSend(Microphone.EfxType.Off);
                lastMicEfxInPlay = Microphone.EfxType.Off;
            }
            else
            {
                microphone.SendVoiceFxSend(e);
                lastMicEfxInPlay = e;
                return true;
            }
            return false;
        }

        /// <summary>
        /// All four voice handlers follow the same steps: clear every voice button, toggle, select
        /// this button only if its effect is now on, and redraw it either way.
        /// </summary>
        private void voiceEffectWoman_OnMouseDown(object sender, int x, int y)
        {
            unselectMicEfxButton();
            if (ToggleMicEfx(Microphone.EfxType.Woman))
            {
                voiceEffectWoman.setState(GUIButton.States.SELECTED);
            }
            voiceEffectWoman.draw();
        }

        private void voiceEffectMegaph_OnMouseDown(object sender, int x, int y)
        {
            unselectMicEfxButton();
            if (ToggleMicEfx(Microphone.EfxType.Megaphone))
            {
                voiceEffectMegaph.setState(GUIButton.States.SELECTED);
            }
            voiceEffectMegaph.draw();
        }

        private void voiceEffectMonster_OnMouseDown(object sender, int x, int y)
        {
            unselectMicEfxButton();
            if (ToggleMicEfx(Microphone.EfxType.Monster))
            {
                voiceEffectMonster.setState(GUIButton.States.SELECTED);
            }
            voiceEffectMonster.draw();
        }

        private void voiceEffectChild_OnMouseDown(object sender, int x, int y)
        {
            unselectMicEfxButton();
            if (ToggleMicEfx(Microphone.EfxType.Child))
            {
                voiceEffectChild.setState(GUIButton.States.SELECTED);
            }
            voiceEffectChild.draw();
        }

        /// <summary>
        /// Maps the flag to SELECTED or DEFAULT, so any DISABLED state left by a fade is
        /// overwritten.
        /// </summary>
        private void drawBridgeButton(GUIButton button, bool active)
        {
            if (active)
                button.setState(GUIButton.States.SELECTED);
            else
                button.setState(GUIButton.States.DEFAULT);
            button.draw();
        }

        // Call this when: opening the EFF window & engine orders a refresh
        private void drawBridgeButtInPlay()
        {
            // Lights at most the one bridge matching lastBridgeInPlay; with -1 both buttons end up
            // DEFAULT. Unlike isPlayingBridge, this does not check whether the slot has a path.
            drawBridgeButton(bridgeEffect1, (lastBridgeInPlay == 0));
            drawBridgeButton(bridgeEffect2, (lastBridgeInPlay == 1));
        }

        /// <summary>
        /// Engine callback at the end of a bridge. It forgets the bridge in play and, only while
        /// both buttons are visible, redraws them as DEFAULT and re-enables KADD2ONTHEFLY. While
        /// the panel is hidden, the next setComponentsVisible(true) draws the buttons from the
        /// cleared index instead.
        /// </summary>
        private void engine_EndBridge(object sender, emptyEventArgs e)
        {
            lastBridgeInPlay = -1;
            if (bridgeEffect1.isVisible() && bridgeEffect2.isVisible())
            {
                drawBridgeButtInPlay();
                Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
            }
        }

        /// <summary>
        /// Shared by bridge presses, preview and enter. KADD2ONTHEFLY is disabled first and
        /// re-enabled only when TogglePlayBridge returns true. On false a fade has begun and both
        /// bridge buttons are DISABLED; they stay that way until engine_EndBridge redraws them and
        /// re-enables the key.
        /// </summary>
        private void soundBridgeAction(EffectType selected, GUIButton button, int indx)
        {
            Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            unselectAllButton();
            selectedEffect = selected;
            // Both checks use this one result. Redrawing from lastBridgeInPlay after the toggle
            // lights the new bridge, or none if the press stopped one.
            bool abc = TogglePlayBridge(indx);
            if (abc)
            {
                Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
            }
            if (abc)
            {
                drawBridgeButtInPlay();
            }

        }

        private void bridgeEffect2_OnMouseDown(object sender, int x, int y)
        {
            soundBridgeAction(EffectType.Bridge2, bridgeEffect2, 1);
        }

        private void bridgeEffect1_OnMouseDown(object sender, int x, int y)
        {
            soundBridgeAction(EffectType.Bridge1, bridgeEffect1, 0);
        }

        /// <summary>
        /// Ends a playing bridge with EndOfBridge. FadeBridge calls DoStopBridge instead; both act
        /// only while the engine reports a bridge playing.
        /// </summary>
        private void StopBridge()
        {
            if (engine.IsPlayingBridge)
            {
                engine.EndOfBridge();
            }
        }

        private void FadeBridge()
        {
            if (engine.IsPlayingBridge)
            {
                engine.DoStopBridge();
            }
        }

        /// <summary>
        /// Asks the engine to stop, then blocks the calling thread, polling every 20 ms with no
        /// time limit, until no effect is reported playing. This way the PlaySoundEfx that follows
        /// in TogglePlayEfx starts only after the previous effect has stopped.
        /// </summary>
        private void StopEfx()
        {
            if (engine.IsPlayingEfx)
            {
                engine.DoStopSoundEfx();
                while (engine.IsPlayingEfx == true)
                {
                    Thread.Sleep(20);
                }
            }
        }

        /// <summary>
        /// Stops the bridge, then polls IsPlayingEfx every 20 ms for at most about 1000 ms, and
        /// returns whether that flag is false at the end. Subtracting TickCount values gives the
        /// elapsed time even when the counter wraps, because int subtraction wraps the same way.
        /// </summary>
        private bool StopBridgeAndWait()
        {
            StopBridge();
            int t = Environment.TickCount;
            while ((engine.IsPlayingEfx == true) && (Environment.TickCount - t) < 1000)
            {
                Thread.Sleep(20);
            }
            return !engine.IsPlayingEfx;
        }

        /// <summary>
        /// Toggles sample n (0 to 5; the engine numbers them 1 to 6). Returns false only when the
        /// press stopped the sample that was already playing, otherwise true. Example: slot 1
        /// playing, press slot 3: StopEfx waits, 1 differs from 3, PlaySoundEfx(4) runs,
        /// lastEfxInPlay becomes 3, and the result is true. Press slot 3 again: StopEfx runs, the
        /// indexes match, and the result is false.
        /// </summary>
        private bool TogglePlayEfx(int n)
        {
            if (engine.pathEfx[n] == null) return true; // in this state, it is called from startup
            if (engine.pathEfx[n] == "") // grey, stop previous efx and go
            {
                if (engine.IsPlayingEfx)
                {
                    StopEfx();
                }
                return true;
            }
            // A press on a slot that has a file always ends any bridge first, so a sample and a
            // bridge are not started together from here.
            if (engine.IsPlayingBridge) StopBridge();
            if (!engine.IsPlayingEfx)
            {
                engine.PlaySoundEfx(n+1);
                lastEfxInPlay = n;
                return true;
            }
            else
            {
                StopEfx();
                if (lastEfxInPlay != n)
                {
                    engine.PlaySoundEfx(n + 1);
                    lastEfxInPlay = n;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A slot with no file never counts as playing, even if lastBridgeInPlay names it.
        /// </summary>
        private bool isPlayingBridge(int n)
        {
            if (engine.pathBridge[n] == null) return false;
            if (engine.pathBridge[n] == "") return false;
            return (lastBridgeInPlay == n);
        }

        /// <summary>
        /// Used during a fade so that neither bridge can be pressed again until engine_EndBridge
        /// redraws both buttons.
        /// </summary>
        public void DisableBridgeButtons()
        {
            bridgeEffect1.setState(GUIButton.States.DISABLED);
            bridgeEffect1.draw();
            bridgeEffect2.setState(GUIButton.States.DISABLED);
            bridgeEffect2.draw();
        }

        /// <summary>
        /// Toggles bridge n (0 or 1; the engine numbers them 1 and 2). Returns true when the caller
        /// should redraw the buttons now, and false when a fade has started and the end-of-bridge
        /// event will redraw them. Example: bridge 0 playing, press bridge 1: EndOfBridge, a 100 ms
        /// pause, DoBridge(2), lastBridgeInPlay becomes 1, and the result is true. Press bridge 1
        /// again: no fade is running, so both buttons are disabled, the fade starts, and the result
        /// is false.
        /// </summary>
        private bool TogglePlayBridge(int n)
        {
            string b = engine.pathBridge[n];
            if (b == null) return true; // in this state, it is called from startup
            if (b == "") return true; // choose another file

            if (!File.Exists(b)) // this may happen if bridge points to an invalid name
            {
                FileInfo ff = new FileInfo(b);
                // Only the file name part is shown, with the translated text joined into the
                // format string. Returning true lets the caller re-enable KADD2ONTHEFLY and redraw
                // from lastBridgeInPlay, which this path leaves unchanged.
                Program.messageBox.ShowModal("Bridge Error", String.Format("File {0} " + Program.translate("not found"), ff.Name), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                return true;
            }

            // Any sample is ended before a bridge starts or stops, and StopEfx blocks until it has
            // actually stopped.
            if (engine.IsPlayingEfx) StopEfx();
            if (lastBridgeInPlay == -1)
            {
                engine.DoFadeAndStop(); // stop other playing bridges
                engine.DoBridge(n + 1);
                lastBridgeInPlay = n;
            }
            else
            {
                if (lastBridgeInPlay != n) // started a new bridge, and another one was playing
                {
                    engine.EndOfBridge();
                    Thread.Sleep(100); // to ensure engine thread has terminated
                    engine.DoBridge(n + 1);
                    lastBridgeInPlay = n;
                    return true;
                }
                // Reached only when n is the bridge already in play. This method does not reset
                // lastBridgeInPlay on this path.
                if (engine.isFadingBridge==true)
                {
                    engine.EndOfBridge(); // press just in the middle (fade) of a playing bridge: just stop
                }
                else {
                    DisableBridgeButtons(); // we dont want the user to press twice the same bridge button while fading
                    FadeBridge();
                    return false; // don't draw the buttons, the even EndOfBridge will do it itself
                }
            }
            return true;
        }

        /// <summary>
        /// Shared by sample presses, preview and enter, and it leaves the voice buttons as they
        /// are. The pressed button is always drawn SELECTED, including when TogglePlayEfx returned
        /// false because the press stopped that sample. The result only decides whether
        /// KADD2ONTHEFLY is re-enabled.
        /// </summary>
        private void soundEffectAction(EffectType selected, GUIButton button, int indx)
        {
            unselectSoundButton();
            selectedEffect = selected;
            bool abc = TogglePlayEfx(indx);
            if (abc)
            {
                Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
            }
            UnselectBridgeButton(); // This avoid disabling a bridge when an efx is selected
            button.setState(GUIButton.States.SELECTED);
            button.draw();
        }

        /// <summary>
        /// Each sample handler passes its slot's EffectType and a zero-based index that is one less
        /// than the enum value.
        /// </summary>
        private void soundEffect6_OnMouseDown(object sender, int x, int y)
        {
            soundEffectAction(EffectType.Sound6, soundEffect6, 5);
        }

        private void soundEffect5_OnMouseDown(object sender, int x, int y)
        {
            soundEffectAction(EffectType.Sound5, soundEffect5, 4);
        }

        private void soundEffect4_OnMouseDown(object sender, int x, int y)
        {
            soundEffectAction(EffectType.Sound4, soundEffect4, 3);
        }

        private void soundEffect3_OnMouseDown(object sender, int x, int y)
        {
            soundEffectAction(EffectType.Sound3, soundEffect3, 2);
        }

        private void soundEffect2_OnMouseDown(object sender, int x, int y)
        {
            soundEffectAction(EffectType.Sound2, soundEffect2, 1);
        }
        
        private void soundEffect1_OnMouseDown(object sender, int x, int y)
        {
            soundEffectAction(EffectType.Sound1, soundEffect1, 0);
        }

        /// <summary>
        /// True for the six sample slots only; None and both bridges return false.
        /// </summary>
        private bool IsSoundEffectSel()
        {
            if (selectedEffect == EffectType.Sound1) return true;
            if (selectedEffect == EffectType.Sound2) return true;
            if (selectedEffect == EffectType.Sound3) return true;
            if (selectedEffect == EffectType.Sound4) return true;
            if (selectedEffect == EffectType.Sound5) return true;
            if (selectedEffect == EffectType.Sound6) return true;
            return false;
        }

        /// <summary>
        /// True only for the two bridge slots.
        /// </summary>
        private bool IsBridgeSel()
        {
            if (selectedEffect == EffectType.Bridge1) return true;
            if (selectedEffect == EffectType.Bridge2) return true;
            return false;
        }

        /// <summary>
        /// Prepares the browser to pick a file for the selected slot: folder song list, mp3 filter,
        /// and a scan of the samples or bridges root with the back button disabled. With no sample
        /// or bridge selected, the browser is not shown and editMode is left as it was. The filters
        /// and the Delete key still change.
        /// </summary>
        public void keyEditPressed()
        {
            browserForm.activeWin = BrowserForm.FUNCTION_AREA.SONGLIST;
            browserForm.songListMode = BrowserForm.SONGLIST_MODE.FOLDERS;
            if (IsSoundEffectSel())
            {
                editMode = true;
                mediaBrowser.setMp3Filter();
                mediaBrowser.ScanActualFolder(mediaBrowser.RootEfx, false); // RootEfx will contain only "" or matching cands
                browserForm.Show();
                browserForm.SetHeaderListText("Audio EFX");
                browserForm.backButton_setDisabled();
            }
            else if (IsBridgeSel())
            {
                editMode = true;
                mediaBrowser.setMp3Filter();
                mediaBrowser.ScanActualFolder(mediaBrowser.RootBridge, false);
                browserForm.Show();
                browserForm.SetHeaderListText("Audio Bridge");
                browserForm.backButton_setDisabled();
            }
            // These lines run whatever the selection is.
            browserForm.disableFilters(FilterBarForm.KeyCode.ARTIST);
            browserForm.disableFilters(FilterBarForm.KeyCode.PLAYLIST);
            browserForm.disableFilters(FilterBarForm.KeyCode.ONTHEFLY);
            Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
        }
        /// <summary>
        /// Sets the button label to the file name of path without folder or extension, lowercased
        /// with the first letter raised. Example: fx\BIG HORN.MP3 becomes "big horn" and then "Big
        /// horn". A null or empty path leaves the label unchanged. The name part needs at least one
        /// character for wf[0].
        /// </summary>
        private void setSoundEfxName(GUIButton soundEffect, string path)
        {
            if (path == null) return;
            if (path == "") return;
            string wf = Path.GetFileNameWithoutExtension(path.ToLower().Trim());
            soundEffect.setText(wf[0].ToString().ToUpper() + wf.Substring(1));
            soundEffect.draw();
        }

        /// <summary>
        /// Updates the slot in the engine's own array, so the next TogglePlayEfx plays the new
        /// file, then saves the whole sample array through the media browser.
        /// </summary>
        private void ChangeExf(int n, string path)
        {
            engine.pathEfx[n] = path;
            mediaBrowser.WriteDefaultEfx(engine.pathEfx);
        }
        /// <summary>
        /// Same as ChangeExf, for the bridge array and its own saved default.
        /// </summary>
        private void ChangeBridge(int n, string path)
        {
            engine.pathBridge[n] = path;
            mediaBrowser.WriteDefaultBridge(engine.pathBridge);
        }

        // to preview any (yellow) file in browser
        public void keyPlayPressed()
        {
            // Preview: after stopping anything that plays, the selected browser file is written
            // into the selected slot just for one action call plus 50 ms. The stored path is then
            // put back, so the preview plays the file without saving it or renaming the button.
            // Nothing plays when no slot is selected.
            if (engine.IsPlayingEfx) StopEfx();
            if (engine.IsPlayingBridge) StopBridge();

            if (this.browserForm.isVisible())
            {
                // The cast expects the browser's current item to be a SongInfos, and only file
                // entries go on to be previewed.
                SongInfos si = (SongInfos)this.browserForm.getCurrentSelectedItem();
                if (si.type != EntryType.File) return;

                string tmp = "";
                switch (selectedEffect)
                {
                    case EffectType.Sound1:
                        tmp = engine.pathEfx[0];
                        engine.pathEfx[0] = si.path;
                        soundEffectAction(EffectType.Sound1, soundEffect1, 0);
                        Thread.Sleep(50);
                        engine.pathEfx[0] = tmp;
                        break;
                    case EffectType.Sound2:
                        tmp = engine.pathEfx[1];
                        engine.pathEfx[1] = si.path;
                        soundEffectAction(EffectType.Sound2, soundEffect2, 1);
                        Thread.Sleep(50);
                        engine.pathEfx[1] = tmp;
                        break;
                    case EffectType.Sound3:
                        tmp = engine.pathEfx[2];
                        engine.pathEfx[2] = si.path;
                        soundEffectAction(EffectType.Sound3, soundEffect3, 2);
                        Thread.Sleep(50);
                        engine.pathEfx[2] = tmp;
                        break;
                    case EffectType.Sound4:
                        tmp = engine.pathEfx[3];
                        engine.pathEfx[3] = si.path;
                        soundEffectAction(EffectType.Sound4, soundEffect4, 3);
                        Thread.Sleep(50);
                        engine.pathEfx[3] = tmp;
                        break;
                    case EffectType.Sound5:
                        tmp = engine.pathEfx[4];
                        engine.pathEfx[4] = si.path;
                        soundEffectAction(EffectType.Sound5, soundEffect5, 4);
                        Thread.Sleep(50);
                        engine.pathEfx[4] = tmp;
                        break;
                    case EffectType.Sound6:
                        tmp = engine.pathEfx[5];
                        engine.pathEfx[5] = si.path;
                        soundEffectAction(EffectType.Sound6, soundEffect6, 5);
                        Thread.Sleep(50);
                        engine.pathEfx[5] = tmp;
                        break;
                    case EffectType.Bridge1:
                        tmp = engine.pathBridge[0];
                        engine.pathBridge[0] = si.path;
                        soundBridgeAction(EffectType.Bridge1, bridgeEffect1, 0);
                        Thread.Sleep(50);
                        engine.pathBridge[0] = tmp;
                        break;
                    case EffectType.Bridge2:
                        tmp = engine.pathBridge[1];
                        engine.pathBridge[1] = si.path;
                        soundBridgeAction(EffectType.Bridge2, bridgeEffect2, 1);
                        Thread.Sleep(50);
                        engine.pathBridge[1] = tmp;
                        break;
                }
            }
        }

        /// <summary>
        /// Commit: playback is stopped first. A folder entry is opened in the browser. A file
        /// closes the browser, is stored and saved for the selected slot, relabels that slot's
        /// button, and is played once through the same action a button press uses.
        /// </summary>
        public void keyEnterPressed()
        {
            if (engine.IsPlayingEfx) StopEfx();
            if (engine.IsPlayingBridge) StopBridge();
            
            if (this.browserForm.isVisible())
            {
                // With no sample or bridge selected, a file still closes the browser, but the
                // switch below stores nothing.
                SongInfos si = (SongInfos)this.browserForm.getCurrentSelectedItem();

                if (si.type == EntryType.Directory)
                {
                    this.browserForm.enter();
                    return;
                }

                string path = this.browserForm.selectedItem.path;
                this.browserForm.Hide();
                Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);

                switch (selectedEffect)
                {
                    case EffectType.Sound1:
                        ChangeExf(0, si.path);
                        setSoundEfxName(soundEffect1, engine.pathEfx[0]);
                        soundEffectAction(EffectType.Sound1, soundEffect1, 0);
                        break;
                    case EffectType.Sound2:
                        ChangeExf(1, si.path);
                        setSoundEfxName(soundEffect2, engine.pathEfx[1]);
                        soundEffectAction(EffectType.Sound2, soundEffect2, 1);
                        break;
                    case EffectType.Sound3:
                        ChangeExf(2, si.path);
                        setSoundEfxName(soundEffect3, engine.pathEfx[2]);
                        soundEffectAction(EffectType.Sound3, soundEffect3, 2);
                        break;
                    case EffectType.Sound4:
                        ChangeExf(3, si.path);
                        setSoundEfxName(soundEffect4, engine.pathEfx[3]);
                        soundEffectAction(EffectType.Sound4, soundEffect4, 3);
                        break;
                    case EffectType.Sound5:
                        ChangeExf(4, si.path);
                        setSoundEfxName(soundEffect5, engine.pathEfx[4]);
                        soundEffectAction(EffectType.Sound5, soundEffect5, 4);
                        break;
                    case EffectType.Sound6:
                        ChangeExf(5, si.path);
                        setSoundEfxName(soundEffect6, engine.pathEfx[5]);
                        soundEffectAction(EffectType.Sound6, soundEffect6, 5);
                        break;
                    case EffectType.Bridge1:
                        ChangeBridge(0, si.path);
                        setSoundEfxName(bridgeEffect1, engine.pathBridge[0]);
                        soundBridgeAction(EffectType.Bridge1, bridgeEffect1, 0);
                        break;
                    case EffectType.Bridge2:
                        ChangeBridge(1, si.path);
                        setSoundEfxName(bridgeEffect2, engine.pathBridge[1]);
                        soundBridgeAction(EffectType.Bridge2, bridgeEffect2, 1);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds every control hidden. The panel sits on the bottom of a 480-pixel-high area: y0 =
        /// 480 - 239 = 241.
        /// </summary>
        protected override void initializeComponents()
        {
            x0 = 0;
            y0 = 480 - HEIGHT;
            z = 0;
            bgPanel = new GUIPanel(gui);
            bgPanel.init("effect_bg.png", x0, y0, z, WIDTH, HEIGHT, 1, false, display);	// Layer 1
            bgPanel.setVisible(false);
            bgPanel.draw();

            int fsize = 32;
            soundLab = new GUILabel(gui);
            soundLab.init("SAMPLES", x0 + 5, y0 + 5, z, 264, fsize, display);
            soundLab.setBackColor(bgColorYellow);
            soundLab.setTextColor(txtColorBlue);
            soundLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", fsize));
            soundLab.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            soundLab.setVisible(false);
            soundLab.draw();

            bridgeLab = new GUILabel(gui);
            bridgeLab.init("BRIDGES", x0 + 281, y0 + 5, z, 128, fsize, display);
            bridgeLab.setBackColor(bgColorGreen);
            bridgeLab.setTextColor(txtColorBlue);
            bridgeLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", fsize));
            bridgeLab.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            bridgeLab.setVisible(false);
            bridgeLab.draw();

            voiceLab = new GUILabel(gui);
            voiceLab.init("VOICES", x0 + 422, y0 + 5, z, 252, fsize, display);
            voiceLab.setBackColor(bgColorYellow);
            voiceLab.setTextColor(txtColorBlue);
            voiceLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", fsize));
            voiceLab.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            voiceLab.setVisible(false);
            voiceLab.draw();

            // One background panel per button style, created hidden at 1000,200. The create
            // methods below use these panels to build each button of that style.
            GUIPanel bkgSoundButton = new GUIPanel(gui);
            bkgSoundButton.init("effect_sample_btn_?.png", 1000, 200, z, wBtnSnd, hBtnSnd, 2, true, display);
            bkgSoundButton.setVisible(false);
            bkgSoundButton.draw();

            GUIPanel bkgBridgeButton = new GUIPanel(gui);
            bkgBridgeButton.init("effect_bridge_btn_?.png", 1000, 200, z, wBtnBridge, hBtnBridge, 3, true, display);
            bkgBridgeButton.setVisible(false);
            bkgBridgeButton.draw();

            GUIPanel bkgVoiceButton1 = new GUIPanel(gui);
            bkgVoiceButton1.init("effect_child_btn_?.png", 1000, 200, z, wBtnVoice, hBtnVoice, 2, true, display);
            bkgVoiceButton1.setVisible(false);
            bkgVoiceButton1.draw();

            GUIPanel bkgVoiceButton2 = new GUIPanel(gui);
            bkgVoiceButton2.init("effect_monster_btn_?.png", 1000, 200, z, wBtnVoice, hBtnVoice, 2, true, display);
            bkgVoiceButton2.setVisible(false);
            bkgVoiceButton2.draw();

            GUIPanel bkgVoiceButton3 = new GUIPanel(gui);
            bkgVoiceButton3.init("effect_woman_btn_?.png", 1000, 200, z, wBtnVoice, hBtnVoice, 2, true, display);
            bkgVoiceButton3.setVisible(false);
            bkgVoiceButton3.draw();

            GUIPanel bkgVoiceButton4 = new GUIPanel(gui);
            bkgVoiceButton4.init("effect_megaph_btn_?.png", 1000, 200, z, wBtnVoice, hBtnVoice, 2, true, display);
            bkgVoiceButton4.setVisible(false);
            bkgVoiceButton4.draw();

            int xx = x0 + 22; int yy = y0 + 45; // Top-left (only Y matters)
            int bx = 10; int by = 10; // spaces between buttons
            int btx = xx, bty = yy;

            // Samples form a two-column, three-row grid: columns at x 22 and 22 + 106 + 10 = 138,
            // rows at y 286, 350 and 414, so the last row ends at 414 + 54 = 468.
            soundEffect1 = createSoundButton(btx, bty, "EFFECT 1", bkgSoundButton); Program.help.add(soundEffect1, "samples");
            btx = xx + (wBtnSnd + bx); bty = yy;
            soundEffect2 = createSoundButton(btx, bty, "EFFECT 2", bkgSoundButton); Program.help.add(soundEffect2, "samples");

            btx = xx; bty = yy + 1 * (hBtnSnd + by);
            soundEffect3 = createSoundButton(btx, bty, "EFFECT 3", bkgSoundButton); Program.help.add(soundEffect3, "samples");
            btx = xx + (wBtnSnd + bx); bty = yy + 1 * (hBtnSnd + by);
            soundEffect4 = createSoundButton(btx, bty, "EFFECT 4", bkgSoundButton); Program.help.add(soundEffect4, "samples");

            btx = xx; bty = yy + 2 * (hBtnSnd + by);
            soundEffect5 = createSoundButton(btx, bty, "EFFECT 5", bkgSoundButton); Program.help.add(soundEffect5, "samples");
            btx = xx + (wBtnSnd + bx); bty = yy + 2 * (hBtnSnd + by);
            soundEffect6 = createSoundButton(btx, bty, "EFFECT 6", bkgSoundButton); Program.help.add(soundEffect6, "samples");

            // Bridges
            xx = x0 + 281 + 25; bx = 10; by = 26;
            // Bridges stack in one column at x 306, at y 286 and 286 + 78 + 26 = 390, ending at
            // 468 like the sample grid.
            btx = xx; bty = yy;
            bridgeEffect1 = createBridgeButton(btx, bty, "BRIDGE 1", bkgBridgeButton); Program.help.add(bridgeEffect1, "bridges");
            btx = xx; bty = yy + 1 * (hBtnBridge + by);
            bridgeEffect2 = createBridgeButton(btx, bty, "BRIDGE 2", bkgBridgeButton); Program.help.add(bridgeEffect2, "bridges");

            // Voices
            xx = x0 + 422 + 21; bx = 10; by = 16;
            // Voices form a two-by-two grid at x 443 and 443 + 101 + 10 = 554, and y 286 and 286 +
            // 83 + 16 = 385. They also end at 468, and their right edge of 655 stays inside the
            // 679 width.
            btx = xx; bty = yy;
            voiceEffectMonster = createVoiceButton(btx, bty, "MONSTER", bkgVoiceButton2); Program.help.add(voiceEffectMonster, "monster");
            btx = xx + (wBtnVoice + bx); bty = yy;
            voiceEffectMegaph = createVoiceButton(btx, bty, "MEGAPH.", bkgVoiceButton4); Program.help.add(voiceEffectMegaph, "megaf");
            btx = xx; bty = yy + (hBtnVoice + by);
            voiceEffectChild = createVoiceButton(btx, bty, "CHILD", bkgVoiceButton1); Program.help.add(voiceEffectChild, "child");
            btx = xx + (wBtnVoice + bx); bty = yy + (hBtnVoice + by);
            voiceEffectWoman = createVoiceButton(btx, bty, "WOMAN", bkgVoiceButton3); Program.help.add(voiceEffectWoman, "woman");
        }

        /// <summary>
        /// The three create methods differ only in back color and, for voice buttons, a text
        /// offset. Each button starts DEFAULT and hidden, with txtColorWhite text for DEFAULT and
        /// txtColorBlue for SELECTED and DISABLED.
        /// </summary>
        private GUIButton createSoundButton(int x, int y, string txt, GUIPanel bkgPanel)
        {
            GUIButton button = new GUIButton(gui);
            button.init(bkgPanel, x, y, z, display);
            button.setBackColor(bgColorYellow);
            button.setTextColorForState(txtColorWhite, GUIButton.States.DEFAULT);
            button.setTextColorForState(txtColorBlue, GUIButton.States.SELECTED);
            button.setTextColorForState(txtColorBlue, GUIButton.States.DISABLED);
            button.setText(txt);
            button.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 19));
            button.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            button.setState(GUIButton.States.DEFAULT);
            button.setVisible(false);
            button.draw();
            return button;
        }

        private GUIButton createBridgeButton(int x, int y, string txt, GUIPanel bkgPanel)
        {
            GUIButton button = new GUIButton(gui);
            button.init(bkgPanel, x, y, z, display);
            button.setBackColor(bgColorGreen);
            button.setTextColorForState(txtColorWhite, GUIButton.States.DEFAULT);
            button.setTextColorForState(txtColorBlue, GUIButton.States.SELECTED);
            button.setTextColorForState(txtColorBlue, GUIButton.States.DISABLED);
            button.setText(txt);
            button.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 19));
            button.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            button.setState(GUIButton.States.DEFAULT);
            button.setVisible(false);
            button.draw();
            return button;
        }

        /// <summary>
        /// Same as createSoundButton, except the label is moved down 25 pixels.
        /// </summary>
        private GUIButton createVoiceButton(int x, int y, string txt, GUIPanel bkgPanel)
        {
            GUIButton button = new GUIButton(gui);
            button.init(bkgPanel, x, y, z, display);
            button.setBackColor(bgColorYellow);
            button.setTextColorForState(txtColorWhite, GUIButton.States.DEFAULT);
            button.setTextColorForState(txtColorBlue, GUIButton.States.SELECTED);
            button.setTextColorForState(txtColorBlue, GUIButton.States.DISABLED);
            button.setText(txt);
            button.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 19));
            button.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            button.setTextOffsetY(25); // Two lines, so we shift
            button.setState(GUIButton.States.DEFAULT);
            button.setVisible(false);
            button.draw();
            return button;
        }


    }
}
