/*
 * Shows the PC MIDI connection page. It presents a read-only list of the MIDI-in tracks held by
 * Program.masterKeyboards, plus an advanced view for one track. Both views are program-wide
 * instances taken from Program on each show and reconfigured each time, with their delegates
 * cleared. Showing attaches handlers for the main bar keys and for two soundBoard events that
 * refresh whichever view is visible, and hiding detaches them. The main bar keys switch to the
 * keyboard or accordion pages after confirming a MIDI-in mode change, clear the collected data, or
 * act as escape.
 */
namespace Rennoro
{
    class MasterComputerForm2 : Form
    {
        private int y0 = 89;
        public static int WIDTH = 800;
        public static int HEIGHT = 480;
        private int x0, z = 1;
        private byte display = 0;

        private uint bkColor = 0x00333333;

        private GUI.GUIPanel background;
        private GUI.GUILabel formTitle;
        private GUI.GUILabel noDataLabel;

        MasterKeyboards masterk;
        EditMidiTracks tracksView;
        EditMidiTrackAdv trackAdvView;


        public MasterComputerForm2(GUI.GUIController gCtrl, Engine e)
            : base(gCtrl, e)
        {
            initializeComponents();
        }

        protected override void initializeComponents()
        {

            background = new GUI.GUIPanel(gui);
            background.init(bkColor, 0, 0, 0, WIDTH, HEIGHT, display);
            background.setVisible(false);
            background.draw();


            // FORM TITLE
            formTitle = new GUI.GUILabel(gui);
            formTitle.setBackColor(bkColor);
            formTitle.init("PC MIDI CONNECTION", 15, 10, z, 600, 30, display);
            formTitle.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 30));
            formTitle.setTextColor(0x00FFFFFF);
            formTitle.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_LEFT);
            formTitle.setVisible(false);
            formTitle.draw();

            noDataLabel = new GUI.GUILabel(gui);
            noDataLabel.setBackColor(0x00BEBEBE);
            // Placed at y = HEIGHT / 2 = 240 and WIDTH - 121 = 679 wide. The text set here is
            // replaced by the hyphenated wording on every show.
            noDataLabel.init("Waiting for MIDI IN data...", 0, HEIGHT / 2, z, WIDTH - 121, 30, display);
            noDataLabel.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 24));
            noDataLabel.setTextColor(0x00000000);
            noDataLabel.setHorizAlign(6);
            noDataLabel.setVisible(false);
            noDataLabel.draw();
        }

        protected override void showComponents()
        {
            base.showComponents();

            // hideComponents does not show the header again, so a form that follows this one and
            // needs the header must show it itself.
            headerForm.Hide();


            masterk = Program.masterKeyboards;
            tracksView = Program.editMidiTracksView;
            trackAdvView = Program.editMidiTrackAdvView;


            // main bar
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUI.GUIButton.States.DEFAULT);
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KLIBRARY, "KEY-\nBOARD");
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMEDIA, GUI.GUIButton.States.SELECTED);
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMEDIA, "COM-\nPUTER");
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUI.GUIButton.States.DEFAULT);
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KCHORDS, "ACCOR-\nDION");
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "CLEAR");
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUI.GUIButton.States.DISABLED);
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMENU, "SAVE");
            // KDELETE is shown but disabled. KSEL_FX_PAGE is hidden and disabled here, and it is
            // made visible again at the end of this method while still disabled.
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, true);
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE, false);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.DISABLED);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUI.GUIButton.States.DISABLED);

            mainBarForm.Show();
            // Each show adds one KeyHit and two soundBoard subscriptions, and each hide removes
            // them. Show and hide must alternate, or the handlers run more than once per event.
            mainBarForm.KeyHit += new touchEventHandler(mainBarForm_KeyHit);

            engine.soundBoard.ChangedMidiInStd += new ChangedMidiInStdHandler(soundBoard_ChangedMidiInStd);
            engine.soundBoard.ChangedMidiInExt += new ChangedMidiInExtHandler(soundBoard_ChangedMidiInExt);

            background.setVisible(true);
            background.draw();

            // form title
            formTitle.setText("PC MIDI CONNECTION");
            formTitle.setVisible(true);
            formTitle.draw();

            // set the midi tracks view
            tracksView.setReadonlyMode(true);
            // Every delegate and editor is set to null, so none left by an earlier user of this
            // shared view stays attached while it shows MIDI-in data.
            tracksView.setDataRef(masterk.midiInTrack, masterk.midiInEffect);
            tracksView.setEngineSendDelegate(null, null);
            tracksView.setNoteGraphView(null, null);
            tracksView.setPatchEditor(null);

            // set the midi track advanced view
            trackAdvView.setReadonlyMode(true);
            trackAdvView.showHarmonizerTrack(false);
            trackAdvView.setInstrumentSendDelegate(null);
            trackAdvView.setEngineSendDelegate(null);
            trackAdvView.setUndoDelegate(null);
            trackAdvView.setButtonMuteState(GUI.GUIButton.States.DISABLED);
            trackAdvView.setButtonSoloState(GUI.GUIButton.States.DISABLED);
            trackAdvView.setButtonUndoState(GUI.GUIButton.States.DISABLED);
            trackAdvView.setButtonResetState(GUI.GUIButton.States.DISABLED);
            trackAdvView.hideUIControl(false, false, false);

            // From here on, the form tells which of the two views is active only through
            // isVisible.
            tracksView.setAdvTrackView(trackAdvView);

            tracksView.Show();

            // The label shows on every entry. soundBoard_ChangedMidiInStd hides it when the first
            // standard MIDI-in event arrives.
            noDataLabel.setText("Waiting for MIDI-IN data...");
            noDataLabel.setVisible(true);
            noDataLabel.draw();

            Program.helpForm.setWindow("master_computer_form");
            mainBarForm.setHelpButton3("master_accordion_form");
            mainBarForm.setHelpButton4("clear_master_pc");
            mainBarForm.setHelpButton5("save_master_pc");
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE, true);
        }

        protected override void hideComponents()
        {
            base.hideComponents();

            // Both buttons are left visible for the next form, undoing the hidden KSEL_FX_PAGE
            // state set during show.
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE, true);
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, true);
            mainBarForm.KeyHit -= new touchEventHandler(mainBarForm_KeyHit);

            engine.soundBoard.ChangedMidiInStd -= new ChangedMidiInStdHandler(soundBoard_ChangedMidiInStd);
            engine.soundBoard.ChangedMidiInExt -= new ChangedMidiInExtHandler(soundBoard_ChangedMidiInExt);

            background.setVisible(false);
            background.draw();

            // form title
            formTitle.setVisible(false);
            formTitle.draw();


            noDataLabel.setVisible(false);
            noDataLabel.draw();

            tracksView.Hide();
            trackAdvView.Hide();
        }


        protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
        {
            switch (e.Code)
            {
                case PanelTouch.virtualKey.KLIBRARY:
                    {
                        // The key acts only when MIDI-in is not already in MasterKeyboard mode.
                        // After a Yes, the mode is set before this form hides and the keyboard
                        // page opens. If the mode is already MasterKeyboard, or the answer is No,
                        // nothing happens.
                        if (Setup.midiInEn != Setup.MidiInMode.MasterKeyboard)
                        {
                            messageBox.ShowModal("MIDI-IN", "Change MIDI-IN to MasterKeyboard mode?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                            if (messageBox.result)
                            {
                                Setup.midiInEn = Setup.MidiInMode.MasterKeyboard;
                                Hide();
                                Program.showMasterFromInstruments();
                            }
                        }
                    }
                    break;

                case PanelTouch.virtualKey.KMEDIA:
                    {
                        // Pressing this page's own selected button behaves like escape: from the
                        // advanced view it steps back, and from the list it leaves to the main
                        // form.
                        keyEscPressed();
                    }
                    break;

                case PanelTouch.virtualKey.KCHORDS:
                    {
                        // The same confirmation as for KLIBRARY, but Yes opens
                        // Program.masterAccordionForm.
                        if (Setup.midiInEn != Setup.MidiInMode.MasterKeyboard)
                        {
                            messageBox.ShowModal("MIDI-IN", "Change MIDI-IN to MasterKeyboard mode?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                            if (messageBox.result)
                            {
                                Setup.midiInEn = Setup.MidiInMode.MasterKeyboard;
                                Hide();
                                Program.masterAccordionForm.Show();
                            }
                        }
                    }
                    break;

                case PanelTouch.virtualKey.KADD2ONTHEFLY:
                    {
                        // CLEAR shows SELECTED only while the clear runs. The soundBoard data is
                        // cleared first, then the advanced view returns to the list so the emptied
                        // list is what gets redrawn, and the waiting label stays up until new data
                        // arrives.
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.SELECTED);

                        engine.soundBoard.ClearMidiInInfo();
                        if (trackAdvView.isVisible())
                        {
                            trackAdvView.Hide();
                            tracksView.Show();
                        }
                        tracksView.clear();
                        tracksView.updateView();

                        noDataLabel.setVisible(true);
                        noDataLabel.draw();

                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);
                    }
                    break;

                // SAVE is disabled in showComponents and has no action.
                case PanelTouch.virtualKey.KMENU:
                    {
                    }
                    break;
            }
        }

        private void soundBoard_ChangedMidiInExt(object sender, intEventArgs e)
        {
            // Extended MIDI-in changes refresh only the advanced view; the list view ignores them.
            if (trackAdvView.isVisible())
            {
                trackAdvView.updateView();
            }
        }

        private void soundBoard_ChangedMidiInStd(object sender, intEventArgs e)
        {
            if (noDataLabel.isVisible())
            {
                noDataLabel.setVisible(false);
                noDataLabel.draw();
            }

            if (tracksView.isVisible())
            {
                tracksView.updateView();
            }
            else if (trackAdvView.isVisible())
            {
                // The advanced view refreshes only for events whose Sel equals its track. Example:
                // with track 3 displayed, an event with Sel 5 is ignored.
                if (e.Sel == trackAdvView.getTrackNum())
                {
                    trackAdvView.updateView();
                }
            }
        }

        protected override bool keyEscPressed()
        {
            // Escape is always consumed, since the method returns true on every path. If
            // trackAdvView.esc() returns true, the advanced view stays open and only the help page
            // changes; otherwise the form goes back to the list.
            if (trackAdvView.isVisible())
            {
                if (trackAdvView.esc())
                {
                    Program.helpForm.setWindow("master_pc_edit");
                    return true;
                }
                else
                {
                    trackAdvView.Hide();
                    tracksView.Show();
                    return true;
                }
            }
            else
            {
                Hide();
                Program.panel.LedSmooth = Panel.LED_MODE.OFF;
                Program.showMainForm();
                return true;
            }
        }

        protected override bool keyUpPressed()
        {
            // Up and down reach only the list view. While the advanced view shows, they return
            // false, so the key is not handled here.
            return (tracksView.isVisible() ? tracksView.keyUp() : false);
        }

        protected override bool keyDownPressed()
        {
            return (tracksView.isVisible() ? tracksView.keyDown() : false);
        }
    }
}
