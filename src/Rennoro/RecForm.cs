using System;
using System.Drawing;
using GUI;
using System.Threading;
using Microsoft.Samples.DirectX.AudioRecord;

namespace Rennoro
{
    /// <summary>
    /// Screen section whose rectangle starts at (x0, y0) = (0, 241) and is width 679 by height 239.
    /// Every widget position in initializeComponents is an offset from x0 and y0, so moving the
    /// whole section only needs those two fields changed.
    /// </summary>
    class RecForm: GUIView
    {
        private int height = 239;
        private int width = 679;
        private int y0 = 241;
        private int x0 = 0;

        /// <summary>
        /// Drawing layer shared by all widgets. The two drop-down lists and their backdrop use z +
        /// 1 so that they cover the buttons they open over.
        /// </summary>
        private int z = 1;
        /// <summary>
        /// Passed to every init call. This class never assigns it, so each widget receives the
        /// field's default of 0.
        /// </summary>
        private byte display;
        
        // left part
        private GUIPanel bgPanel;
        /// <summary>
        /// Left-column colour, also set as the back colour of every left-column label and button so
        /// their text blends with the panel image.
        /// </summary>
        private uint bgColorLeft = 13036799U; // #C6ECFF
        private uint bgColorRight = 5383300U; // #522484
        private GUILabel labTitle1;
        private GUILabel labTitle2;
        private GUILabel labRecTime;
        private GUIButton inputMic1Btn;
        private GUIButton inputMic2Btn;
        private GUIButton inputAudio1Btn;
        private GUIButton inputAudio2Btn;
        private GUIButton inputBkTrackBtn;

        private GUIButton setupNoiseGateOn;
        private GUIButton startSongOnRecBtn;
        private GUIButton setupPlayLastRec;
        private GUIButton setupRecordedFiles;
        private GUIButton startBtn;
        private GUIButton midi2Mp3Btn;

        /// <summary>
        /// Bitrate drop-down. It is opened only by label_OnMouseDown (clicking labMode, labMode_val
        /// or labMode_click), and it is closed by a mouse pick, select(), escPressed(), a second
        /// label click or setComponentsVisible.
        /// </summary>
        private GUICursorList listMode;
        /// <summary>
        /// A single backdrop shared by both lists. label_OnMouseDown resizes it to the open list
        /// and moves it 2 pixels above that list. Opening one list always hides the other, so one
        /// backdrop is enough.
        /// </summary>
        private GUIPanel comboboxListBg;
        private GUILabel labMode_click;
        private GUILabel labMode_val;
        private GUILabel labMode;

        private GUICursorList listNoise;
        private GUILabel labNoise_click;
        private GUILabel labNoise_val;
        /// <summary>
        /// The value label currently highlighted in orange while its drop-down is in use. Closing a
        /// list by picking, select(), escPressed() or setComponentsVisible resets its text colour
        /// to 0x111111 and clears this field. Closing by clicking the label again leaves it
        /// highlighted until another label is clicked.
        /// </summary>
        private GUILabel labFocussed;

        // variables contents
        Engine engine;

        public Boolean recExternal;
        /// <summary>
        /// When true, StartStopRec starts the loaded song together with the recording and rewinds
        /// it on stop, and setupAutoSave copies the value to recorder.isAutoStartRecord. The button
        /// is created SELECTED, but setComponentsVisible redraws it from this field, which starts
        /// false.
        /// </summary>
        public Boolean StartSongOnRec;
        private Boolean noiseGate;
        /// <summary>
        /// Path handed to engine.DoPlayLastRec. While it is empty, setComponentsVisible keeps the
        /// play-last button DISABLED. This class only reads it.
        /// </summary>
        public String LastFileRecorded = "";
        /// <summary>
        /// When true, the five source buttons and the start-song button are shown DISABLED and
        /// their click handlers return at once. Only midiBtn_OnMouseDown flips it, and it starts
        /// false.
        /// </summary>
        private Boolean midi2Mp3;
        private AudioRecording recorder;
        /// <summary>
        /// Gate strength from 0 to 3. A value of 0 means off, and 1 to 3 select vetNoise[mode - 1]
        /// (1 Soft, 2 Medium, 3 Hard). The same integer is written to Setup.NoiseGate and cast to
        /// Engine.NoiseGateMode.
        /// </summary>
        private int noiseGateMode;
        /// <summary>
        /// engine_UpdateInterface sets this when the engine reports EndGoto. StartStopRec clears it
        /// before DoRestart and then polls it to learn when the rewind has finished.
        /// </summary>
        private Boolean endOfJump;

        // comboboxes contents
        private String[] vetMode;
        /// <summary>
        /// vetMode holds the four bitrate labels indexed by Setup.recMode, and vetNoise holds the
        /// three strength labels indexed by noiseGateMode - 1. The constructor fills both, and the
        /// lists read them through modeListAtIndex and noiseListAtIndex. LoadInfo indexes vetMode
        /// directly, so Setup.recMode must stay within 0 to 3.
        /// </summary>
        private String[] vetNoise;
        /// <summary>
        /// Backing delegate for the SelectedRecordList event. It is null until the first handler is
        /// added.
        /// </summary>
        private SelectedRecordListHandler cb;
        BrowserForm browserForm;
        /// <summary>
        /// Set by PlayLastRec and cleared by SetLastRecToStop. StartStopRec reads it to stop
        /// playback of the last take before it starts or stops a recording.
        /// </summary>
        Boolean isLastRecPlaying = false;

        /// <summary>
        /// Raised through OnSelectedRecordList when the recorded-files button is pressed, after the
        /// recording folder has been rescanned.
        /// </summary>
        public event SelectedRecordListHandler SelectedRecordList
        {
            // MethodImplOptions.Synchronized makes each accessor lock on this instance, so two
            // threads adding or removing handlers at the same time cannot lose an update to cb.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                cb += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                cb -= value;
            }
        }

        /// <summary>
        /// Builds the widgets first and fills the label arrays afterwards. That order works because
        /// the arrays are only read later, when showComponents wires the lists or LoadInfo runs.
        /// </summary>
        public RecForm(GUIController gCtrl)
            : base(gCtrl)
        {
            initializeComponents();

            vetMode = new String[4];
            vetMode[0] = "128 kb/s";
            vetMode[1] = "192 kb/s";
            vetMode[2] = "256 kb/s";
            vetMode[3] = "320 kb/s";

            vetNoise = new String[3];
            vetNoise[0] = "Soft";
            vetNoise[1] = "Medium";
            vetNoise[2] = "Hard";
        }

        /// <summary>
        /// Invokes cb directly with this form as sender and a new emptyEventArgs. When nobody has
        /// subscribed, nothing happens.
        /// </summary>
        public virtual void OnSelectedRecordList()
        {
            emptyEventArgs args = new emptyEventArgs();
            if (cb != null)
                cb(this, args);
        }

        /// <summary>
        /// Creates every widget hidden and draws it once, so it exists in the GUI before the first
        /// show; setComponentsVisible flips visibility from then on. The left column starts at x0 +
        /// 12 and the right column at x0 + 318, both at y0 + 40 below titles at y0 + 5.
        /// </summary>
        protected override void initializeComponents()
        {          
            this.bgPanel = new GUIPanel(base.gui);
            this.bgPanel.init("rec_bg.png", x0, y0, z, width, height, 1, false, display);
            bgPanel.setVisible(false);
            bgPanel.draw();

            int x, y, w, h;
            x = x0 + 12;
            y = y0 + 5;
            w = 257;
            h = 24;
            this.labTitle1 = new GUILabel(base.gui);
            this.labTitle1.setBackColor(bgColorLeft);
            this.labTitle1.init("SELECT SOURCE", x, y, z, w, h, display);
            labTitle1.setTextColor(15015U);
            labTitle1.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h));
            labTitle1.setHorizAlign(0);
            labTitle1.setVisible(false);
            labTitle1.draw();

            // The second title moves to the right column at x = 318 and keeps the same y, width
            // and height as the first.
            x = x0 + 318;
            this.labTitle2 = new GUILabel(base.gui);
            this.labTitle2.setBackColor(bgColorRight);
            this.labTitle2.init("RECORDING SETUP", x, y, z, w, h, display);
            labTitle2.setTextColor(16777215U);
            labTitle2.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h));
            labTitle2.setHorizAlign(0);
            labTitle2.setVisible(false);
            labTitle2.draw();

            // Buttons
            int panelInpBtnWidth = 128;
            // Sizes for the button grid: input buttons are 128 by 67, the bottom row of input
            // buttons is 48 high, setup buttons are 111 by 93, and REC is 101 by 102.
            int panelInpBtnHeight = 67;
            int panelInpBtnHeight2 = 48;
            int panelSetBtnWidth = 111;
            int panelSetBtnHeight = 93;
            // These spacings lay out the left grid. Both are reassigned before the right grid is
            // built.
            int horizSpacing = 26;
            int vertSpacing = 5;
            int panelStartBtnWidth = 101;
            int panelStartBtnHeight = 102;

            // Hidden template panels that the buttons below are initialised from. They are never
            // shown themselves.
            GUIPanel panelButtonGUIInp = new GUIPanel(base.gui);
            panelButtonGUIInp.init("rec_input_btn_?.png", 1300, 100, z, panelInpBtnWidth, panelInpBtnHeight, 3, true, display);
            panelButtonGUIInp.setVisible(false);
            panelButtonGUIInp.draw();
            GUIPanel panelButtonGUIInpSmall = new GUIPanel(base.gui);
            panelButtonGUIInpSmall.init("rec_input_small_btn_?.png", 1300, 100, z, panelInpBtnWidth, panelInpBtnHeight2, 3, true, display);
            panelButtonGUIInpSmall.setVisible(false);
            panelButtonGUIInpSmall.draw();
            // Created with an arbitrary 1000 by 1000 size. label_OnMouseDown resizes and moves it
            // to match the open list before making it visible.
            comboboxListBg = new GUIPanel(base.gui);
            comboboxListBg.init(
                0,
                200, 200,
                z + 1,
                1000, 1000,
                display
                );
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            GUIPanel panelButtonGUI = new GUIPanel(base.gui);
            panelButtonGUI.init("rec_setup_btn_?.png", 1300, 100, z, panelSetBtnWidth, panelSetBtnHeight, 3, true, display);
            panelButtonGUI.setVisible(false);
            panelButtonGUI.draw();
            GUIPanel panelButtonGUISetupInv = new GUIPanel(base.gui);
            panelButtonGUISetupInv.init("rec_setup_inv_btn_?.png", 1300, 100, z, panelSetBtnWidth, panelSetBtnHeight, 3, true, display);
            panelButtonGUISetupInv.setVisible(false);
            panelButtonGUISetupInv.draw();
            GUIPanel panelButtonGUISmall = new GUIPanel(base.gui);
            panelButtonGUISmall.init("rec_settings_small_btn_?.png", 1300, 100, z, panelSetBtnWidth, 45, 2, true, display);
            panelButtonGUISmall.setVisible(false);
            panelButtonGUISmall.draw();
            GUIPanel panelButtonGUIStart = new GUIPanel(base.gui);
            panelButtonGUIStart.init("rec_start_btn_?.png", 1300, 100, z, panelStartBtnWidth, panelStartBtnHeight, 3, true, display);
            panelButtonGUIStart.setVisible(false);
            panelButtonGUIStart.draw();

            // Font and per-state text colours shared by the left-column buttons. The right column
            // reuses the font and the disabled colour, but reassigns the other two colours.
            GL_Font btnFont = new GL_Font("TitilliumMaps26L-750wt", 19);
            uint btnNonFocussedTextColor = 16777215U;
            uint btnFocussedTextColor = 15015U;
            uint btnDisabledTextColor = 0xff909090;   // #909090
            // Left grid origin at (12, 281) in screen terms, with x0 = 0 and y0 = 241.
            x = x0 + 12;
            y = y0 + 40;
            this.inputMic1Btn = new GUIButton(base.gui);
            this.inputMic1Btn.init(panelButtonGUIInp, x, y, z, display);
            this.inputMic1Btn.setBackColor(bgColorLeft);
            this.inputMic1Btn.setText("MICROPHONE 1");
            this.inputMic1Btn.setTextFont(btnFont);
            this.inputMic1Btn.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.inputMic1Btn.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);
            this.inputMic1Btn.setTextColorForState(btnDisabledTextColor, GUIButton.States.DISABLED);
            this.inputMic1Btn.setState(GUIButton.States.DEFAULT);
            this.inputMic1Btn.setVisible(false);
            this.inputMic1Btn.draw();
            Program.help.add(this.inputMic1Btn, "recMic1");

            x = x0 + 12;
            // One row down: 281 + 67 + 5 gives y = 353.
            y = y0 + 40 + (panelInpBtnHeight + vertSpacing);
            this.inputMic2Btn = new GUIButton(base.gui);
            this.inputMic2Btn.init(panelButtonGUIInp, x, y, z, display);
            this.inputMic2Btn.setBackColor(bgColorLeft);
            this.inputMic2Btn.setText("MICROPHONE 2");
            this.inputMic2Btn.setTextFont(btnFont);
            this.inputMic2Btn.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.inputMic2Btn.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);
            this.inputMic2Btn.setTextColorForState(btnDisabledTextColor, GUIButton.States.DISABLED);
            this.inputMic2Btn.setState(GUIButton.States.DEFAULT);
            this.inputMic2Btn.setVisible(false);
            this.inputMic2Btn.draw();
            Program.help.add(this.inputMic2Btn, "recMic2");

            // One column right: 12 + 128 + 26 gives x = 166.
            x = x0 + 12 + (panelInpBtnWidth + horizSpacing); 
            y = y0 + 40;  
            this.inputAudio1Btn = new GUIButton(base.gui);
            this.inputAudio1Btn.init(panelButtonGUIInp, x, y, z, display);
            this.inputAudio1Btn.setBackColor(bgColorLeft);
            this.inputAudio1Btn.setText("AUDIO INPUT 1");
            this.inputAudio1Btn.setTextFont(btnFont);
            this.inputAudio1Btn.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.inputAudio1Btn.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);
            this.inputAudio1Btn.setTextColorForState(btnDisabledTextColor, GUIButton.States.DISABLED);
            this.inputAudio1Btn.setState(GUIButton.States.DEFAULT);
            this.inputAudio1Btn.setVisible(false);
            this.inputAudio1Btn.draw();
            Program.help.add(this.inputAudio1Btn, "recAudio1");

            x = x0 + 12  + (panelInpBtnWidth + horizSpacing);
            y = y0 + 40 + (panelInpBtnHeight + vertSpacing);
            this.inputAudio2Btn = new GUIButton(base.gui);
            this.inputAudio2Btn.init(panelButtonGUIInp, x, y, z, display);
            this.inputAudio2Btn.setBackColor(bgColorLeft);
            this.inputAudio2Btn.setText("AUDIO INPUT 2");
            this.inputAudio2Btn.setTextFont(btnFont);
            this.inputAudio2Btn.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.inputAudio2Btn.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);            
            this.inputAudio2Btn.setTextColorForState(btnDisabledTextColor, GUIButton.States.DISABLED);
            this.inputAudio2Btn.setState(GUIButton.States.DEFAULT);
            this.inputAudio2Btn.setVisible(false);
            this.inputAudio2Btn.draw();
            Program.help.add(this.inputAudio2Btn, "recAudio2");

            x = x0 + 12;
            // Third row: 281 + 2 × 72 gives y = 425. It uses the 48-high template, so the row ends
            // at 473, inside the 239-high section.
            y = y0 + 40 + (2 * (panelInpBtnHeight + vertSpacing));
            this.inputBkTrackBtn = new GUIButton(base.gui);
            this.inputBkTrackBtn.init(panelButtonGUIInpSmall, x, y, z, display);
            this.inputBkTrackBtn.setBackColor(bgColorLeft);
            this.inputBkTrackBtn.setText("BACKING TRACK");
            this.inputBkTrackBtn.setTextFont(btnFont);
            this.inputBkTrackBtn.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.inputBkTrackBtn.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);
            this.inputBkTrackBtn.setTextColorForState(btnDisabledTextColor, GUIButton.States.DISABLED);
            this.inputBkTrackBtn.setState(GUIButton.States.DEFAULT);
            this.inputBkTrackBtn.setVisible(false);
            this.inputBkTrackBtn.draw();
            Program.help.add(this.inputBkTrackBtn, "recBackTrk");

            // Sits beside BACKING TRACK at (166, 425). This is the only left-column button without
            // a disabled text colour, and this class never disables it.
            x = x0 + 12 + (panelInpBtnWidth + horizSpacing);            
            y = y0 + 40 + (2 * (panelInpBtnHeight + vertSpacing));
            this.midi2Mp3Btn = new GUIButton(base.gui);
            this.midi2Mp3Btn.init(panelButtonGUIInpSmall, x, y, z, display);
            this.midi2Mp3Btn.setBackColor(bgColorLeft);
            this.midi2Mp3Btn.setText("MIDI TO MP3");
            this.midi2Mp3Btn.setTextFont(btnFont);
            this.midi2Mp3Btn.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.midi2Mp3Btn.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);
            this.midi2Mp3Btn.setState(GUIButton.States.DEFAULT);
            this.midi2Mp3Btn.setVisible(false);
            this.midi2Mp3Btn.draw();
            Program.help.add(this.midi2Mp3Btn, "recMidToMp3");
            
            // Right-column settings. With horizSpacing now 10, the setup columns sit at x = 318,
            // 318 + 121 = 439 and 439 + 121 = 560.
            btnNonFocussedTextColor = 5383300U;
            btnFocussedTextColor = 15015U;
            horizSpacing = 10;
            vertSpacing = 5;            

            x = x0 + 318  ;
            y = y0 + 40 ; 
            this.setupNoiseGateOn = new GUIButton(base.gui);
            // Uses the 45-high small template, which leaves room below it at y = 338 for the
            // strength value label.
            this.setupNoiseGateOn.init(panelButtonGUISmall, x, y, z, display);
            this.setupNoiseGateOn.setBackColor(bgColorRight);
            this.setupNoiseGateOn.setText("NOISE GATE");
            this.setupNoiseGateOn.setTextFont(btnFont);
            this.setupNoiseGateOn.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.setupNoiseGateOn.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);
            this.setupNoiseGateOn.setState(GUIButton.States.DEFAULT);
            this.setupNoiseGateOn.setVisible(false);
            this.setupNoiseGateOn.draw();
            Program.help.add(this.setupNoiseGateOn, "recNoisGate");

            // Strength value label at (320, 338). Its click, like that of labNoise_click, goes to
            // label_OnMouseDown, which opens listNoise. Its initial text is replaced by
            // loadInfoNoiseGate on show.
            x = x0 + 320 ;
            y = y0 + 97 ;
            labNoise_val =  new GUILabel(base.gui);
            labNoise_val.setBackColor(16777215U);
            labNoise_val.init("Medium", x, y, z, 75, 25, display);
            labNoise_val.setTextColor(0x111111);
            labNoise_val.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
            labNoise_val.enableMouseDownEvent();
            labNoise_val.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            labNoise_val.setHorizAlign(6);
            labNoise_val.setVisible(false);
            labNoise_val.draw();
            Program.help.add(labNoise_val, "recNoisGate");
            // A 28 by 25 extra hit area at x + 80 = 400 beside the value label. label_OnMouseDown
            // treats a click here as a click on labNoise_val.
            labNoise_click = new GUILabel(base.gui);
            labNoise_click.setBackColor(0xFF000000);
            labNoise_click.init(
                "",
                x + 80,
                y, z,
                28, 25,
                display
                );
            labNoise_click.setTextColor(0x111111);
            labNoise_click.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
            labNoise_click.enableMouseDownEvent();
            labNoise_click.setVisible(false);
            labNoise_click.draw();
            Program.help.add(labNoise_click, "recNoisGate");
            
            // Placed at y - 72 = 266 with height 70, so it ends at 336, just above the label at
            // 338; the list opens upwards. With 20-pixel cells, the three strengths fill 60 of
            // those 70 pixels.
            listNoise = new GUICursorList(gui, new ComboboxSimpleListCell(gui,true), GUIScrollList.ScrollType.Vertical);
            listNoise.setBorderSize(1, 1, 1, 1);
            listNoise.init(
                GraphicLib.RGB(255, 255, 255),
                x, y - 72,
                z+1,
                100, 70, display);
            listNoise.setCellLength(20);
            listNoise.setVisible(false);
            listNoise.draw();
                        
            x = x0 + 318 ;
            // Second setup row: 281 + 93 + 5 gives y = 379.
            y = y0 + 40 + (panelSetBtnHeight + vertSpacing) ;
            this.setupPlayLastRec = new GUIButton(base.gui);
            this.setupPlayLastRec.init(panelButtonGUI, x, y, z, display);
            this.setupPlayLastRec.setBackColor(bgColorRight);
            this.setupPlayLastRec.setText("PLAY\nLAST REC");
            this.setupPlayLastRec.setTextFont(btnFont);
            this.setupPlayLastRec.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.setupPlayLastRec.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);
            this.setupPlayLastRec.setTextColorForState(btnDisabledTextColor, GUIButton.States.DISABLED);
            this.setupPlayLastRec.setState(GUIButton.States.DEFAULT);
            this.setupPlayLastRec.setVisible(false);
            this.setupPlayLastRec.draw();
            Program.help.add(this.setupPlayLastRec, "recPlayLast");

            x = x0 + 318 + (panelSetBtnWidth + horizSpacing)  ;
            y = y0 + 40 ;
            this.startSongOnRecBtn = new GUIButton(base.gui);
            // Created SELECTED to match the look after leaving MIDI-to-MP3 mode, but
            // setComponentsVisible sets its real state from StartSongOnRec.
            this.startSongOnRecBtn.init(panelButtonGUISetupInv, x, y, z, display);
            this.startSongOnRecBtn.setBackColor(bgColorRight);
            this.startSongOnRecBtn.setText("START SONG\nON \"REC\"");
            this.startSongOnRecBtn.setTextFont(btnFont);
            this.startSongOnRecBtn.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.startSongOnRecBtn.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);
            this.startSongOnRecBtn.setTextColorForState(btnDisabledTextColor, GUIButton.States.DISABLED);
            this.startSongOnRecBtn.setState(GUIButton.States.SELECTED);
            this.startSongOnRecBtn.setVisible(false);
            this.startSongOnRecBtn.draw();
            Program.help.add(this.startSongOnRecBtn, "recStartOn");

            x = x0 + 318 + (panelSetBtnWidth + horizSpacing) ;
            y = y0 + 40 + (panelSetBtnHeight + vertSpacing)  ;
            this.setupRecordedFiles = new GUIButton(base.gui);
            this.setupRecordedFiles.init(panelButtonGUI, x, y, z, display);
            this.setupRecordedFiles.setBackColor(bgColorRight);
            this.setupRecordedFiles.setText("RECORDED\nFILES");
            this.setupRecordedFiles.setTextFont(btnFont);
            this.setupRecordedFiles.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.setupRecordedFiles.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);
            this.setupRecordedFiles.setState(GUIButton.States.DEFAULT);
            this.setupRecordedFiles.setVisible(false);
            this.setupRecordedFiles.draw();
            Program.help.add(this.setupRecordedFiles, "recFiles");

            // Third setup column at x = 318 + 2 × 121 = 560, the top of the right column.
            x = x0 + 318 + (2 * (panelSetBtnWidth + horizSpacing)) ;
            y = y0 + 40 ;
            this.startBtn = new GUIButton(base.gui);
            this.startBtn.init(panelButtonGUIStart, x, y, z, display);
            this.startBtn.setBackColor(bgColorRight);
            this.startBtn.setText("REC");
            startBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 23));
            this.startBtn.setTextColorForState(btnNonFocussedTextColor, GUIButton.States.DEFAULT);
            this.startBtn.setTextColorForState(btnFocussedTextColor, GUIButton.States.SELECTED);
            this.startBtn.setTextColorForState(btnDisabledTextColor, GUIButton.States.DISABLED);
            this.startBtn.setState(GUIButton.States.DEFAULT);
            this.startBtn.setVisible(false);
            this.startBtn.draw();
            Program.help.add(this.startBtn, "recBtn");

            w = 105;
            h = 20;
            // Right-aligned under REC: x = 0 + 679 - 12 - 105 = 562, and y is REC's position plus
            // its reported height plus 5. UpdateRecTimeLabel overwrites the initial text with the
            // "Time mm:ss.d" format.
            x = x0 + width - 12 - w  ;
            y = this.startBtn.getPosY() + this.startBtn.getCurH() + vertSpacing ;
            this.labRecTime = new GUILabel(base.gui);
            this.labRecTime.setBackColor(bgColorRight);
            this.labRecTime.init("REC 00:00", x, y, z, w, h, display);
            labRecTime.setTextColor(0xFFFFFF);
            labRecTime.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h));
            labRecTime.setHorizAlign(6);
            labRecTime.setVisible(false);
            labRecTime.draw();

            // Caption at x = 318 + 242 + 12 = 572, y = 241 + 67 + 103 = 411. A click on it is
            // treated by label_OnMouseDown as a click on labMode_val.
            x = x0 + 318 + 2 * (panelSetBtnWidth + horizSpacing) + 12;
            y = y0 + 67 + (panelSetBtnHeight + 2 * vertSpacing);
            labMode = new GUILabel(base.gui);
            labMode.setBackColor(bgColorRight);
            labMode.init("REC MODE", x, y, z, 80, 25, display);
            labMode.setTextColor(16777215U);
            labMode.setTextOffset(0, 4);
            labMode.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
            labMode.enableMouseDownEvent();
            labMode.setTextFont(new GL_Font("TitilliumMaps26L-750wt", h));
            labMode.setHorizAlign(6);
            labMode.setVisible(false);
            labMode.draw();
            Program.help.add(labMode, "recMode");
            // Bitrate value label at (562, 442). It shows "wav" only until LoadInfo replaces that
            // text with vetMode[Setup.recMode].
            x = x0 + 320 + 2 * (panelSetBtnWidth + horizSpacing);
            y = y0 + 103 + (panelSetBtnHeight + vertSpacing);
            labMode_val = new GUILabel(base.gui);
            labMode_val.setBackColor(16777215U);
            labMode_val.init("wav", x, y, z, 75, 25, display);
            labMode_val.setTextColor(0x111111);
            labMode_val.setTextOffset(0, 2);
            labMode_val.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
            labMode_val.enableMouseDownEvent();
            labMode_val.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            labMode_val.setHorizAlign(6);
            labMode_val.setVisible(false);
            labMode_val.draw();
            Program.help.add(labMode_val, "recMode");
            // Extra hit area at x = 642, mapped by label_OnMouseDown to labMode_val.
            labMode_click = new GUILabel(base.gui);
            labMode_click.setBackColor(0xFF000000);
            labMode_click.init(
                "",
                x + 80,
                y, z,
                28, 25,
                display
                );
            labMode_click.setTextColor(0x111111);
            labMode_click.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
            labMode_click.enableMouseDownEvent();
            labMode_click.setVisible(false);
            labMode_click.draw();
            Program.help.add(labMode_click, "recMode");
            // Placed at y - 82 = 360 with height 80, so it ends at 440 just above the value label.
            // Four 20-pixel rows fill it exactly.
            listMode = new GUICursorList(gui, new ComboboxSimpleListCell(gui, true), GUIScrollList.ScrollType.Vertical);
            listMode.setBorderSize(1, 1, 1, 1);
            listMode.init(
                GraphicLib.RGB(255, 255, 255),
                x, y - 82,
                z + 1,
                100, 80, display);
            listMode.setCellLength(20);
            listMode.setVisible(false);
            listMode.draw();
        }

        public void setBrowserForm(BrowserForm brwForm)
        {
            this.browserForm = brwForm;
        }

        /// <summary>
        /// Row delegate for listMode. The list asks for indices in the range given to
        /// setItemsCount, here 0 to 3.
        /// </summary>
        private Object modeListAtIndex(int i)
        {
            return vetMode[i];
        }

        /// <summary>
        /// Row delegate for listNoise, asked for indices 0 to 2.
        /// </summary>
        private Object noiseListAtIndex(int i)
        {
            return vetNoise[i];
        }

        public void setEngine(Engine e)
        {
            this.engine = e;
        }

        /// <summary>
        /// When the engine raises EfxStop, the play-last button is reset to PLAY and
        /// isLastRecPlaying is cleared. The handler is subscribed in showComponents and removed in
        /// hideComponents.
        /// </summary>
        private void engine_EfxStop(Object sender, emptyEventArgs e)
        {
            SetLastRecToStop();
        }

        public void setRecorder(AudioRecording r)
        {
            this.recorder = r;
        }

        /// <summary>
        /// Shared by showComponents (true) and hideComponents (false). Either way it closes both
        /// lists, the backdrop and any highlighted label, then rebuilds every button state from
        /// Setup, StartSongOnRec, midi2Mp3 and the engine, so the screen reflects settings changed
        /// while it was hidden. The order matters: states are set before the final setVisible and
        /// draw calls, so each button is drawn once in its correct look.
        /// </summary>
        private void setComponentsVisible(Boolean val)
        {
            bgPanel.setVisible(val);
            bgPanel.draw();
            labTitle1.setVisible(val);
            labTitle1.draw();
            labTitle2.setVisible(val);
            labTitle2.draw();

            labMode.setVisible(val);
            labMode.draw();
            labMode_val.setVisible(val);
            labMode_val.draw();
            labMode_click.setVisible(val);
            labMode_click.draw();

            labNoise_val.setVisible(val);
            labNoise_val.draw();
            labNoise_click.setVisible(val);
            labNoise_click.draw();

            // These buttons get their draw calls later, either in the state branch below or in
            // drawMidi2Mp3Status.
            inputMic1Btn.setVisible(val);
            inputMic2Btn.setVisible(val);
            inputAudio1Btn.setVisible(val);
            inputAudio2Btn.setVisible(val);
            inputBkTrackBtn.setVisible(val);
            midi2Mp3Btn.setVisible(val);
            startSongOnRecBtn.setVisible(val);
            // The time label is visible only while a recording is actually running. This reads
            // recorder, so setRecorder must already have been called.
            labRecTime.setVisible(val && recorder.IsRecording);
            labRecTime.draw();

            // The lists are forced hidden even when showing, so a drop-down left open never
            // reappears on the next show.
            listNoise.setVisible(false);
            listNoise.draw();
            listMode.setVisible(false);
            listMode.draw();
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            if (labFocussed != null)
            {
                labFocussed.removeFocus();
                labFocussed.setTextColor(0x111111);
                labFocussed.draw();
                labFocussed = null;
            }

            // In MIDI-to-MP3 mode every source button and the start-song button are DISABLED.
            // Otherwise each is SELECTED or DEFAULT from its Setup flag or StartSongOnRec.
            if (midi2Mp3)
            {
                setComponentsMidi2Mp3Mode();
            }
            else
            {
                if (Setup.RecMic1)
                    inputMic1Btn.setState(GUIButton.States.SELECTED);
                else
                    inputMic1Btn.setState(GUIButton.States.DEFAULT);
                inputMic1Btn.draw();
                if (Setup.RecMic2)
                    inputMic2Btn.setState(GUIButton.States.SELECTED);
                else
                    inputMic2Btn.setState(GUIButton.States.DEFAULT);
                inputMic2Btn.draw();
                if (Setup.RecLine1)
                    inputAudio1Btn.setState(GUIButton.States.SELECTED);
                else
                    inputAudio1Btn.setState(GUIButton.States.DEFAULT);
                inputAudio1Btn.draw();
                if (Setup.RecLine2)
                    inputAudio2Btn.setState(GUIButton.States.SELECTED);
                else
                    inputAudio2Btn.setState(GUIButton.States.DEFAULT);
                inputAudio2Btn.draw();
                if (Setup.RecBackT)
                    inputBkTrackBtn.setState(GUIButton.States.SELECTED);
                else
                    inputBkTrackBtn.setState(GUIButton.States.DEFAULT);
                inputBkTrackBtn.draw();
                if (this.StartSongOnRec)
                    startSongOnRecBtn.setState(GUIButton.States.SELECTED);
                else
                    startSongOnRecBtn.setState(GUIButton.States.DEFAULT);
                startSongOnRecBtn.draw();
            }
            drawMidi2Mp3Status();

            // Reloads the strength from Setup. If the gate is off when the form is shown or
            // hidden, this sets noiseGateMode to 0, so the next ToggleNoiseGate turns the gate on
            // at Soft rather than at an earlier strength.
            noiseGateMode = Setup.NoiseGate;
            if (noiseGateMode == 0)
                setupNoiseGateOn.setState(GUIButton.States.DEFAULT);
            else
                setupNoiseGateOn.setState(GUIButton.States.SELECTED);
            loadInfoNoiseGate();

            // Play-last is enabled only when there is a last file and the engine is stopped or
            // paused. For example, a file while a song is playing unpaused gives DISABLED, and no
            // file gives DISABLED in every case.
            if (LastFileRecorded != "")
            {
                if (!engine.isPlaying || engine.isPause)
                {
                    setupPlayLastRec.setState(GUIButton.States.DEFAULT);
                }
                else
                {
                    setupPlayLastRec.setState(GUIButton.States.DISABLED);
                }
            }
            else
            {
                setupPlayLastRec.setState(GUIButton.States.DISABLED);
            }

            setupNoiseGateOn.setVisible(val);
            setupNoiseGateOn.draw();
            startSongOnRecBtn.draw();
            setupPlayLastRec.setVisible(val);
            setupPlayLastRec.draw();
            setupRecordedFiles.setVisible(val);
            setupRecordedFiles.draw();
            startBtn.setVisible(val);
            startBtn.draw();
        }

        /// <summary>
        /// Makes everything visible, subscribes one handler per button, wires both lists to their
        /// label arrays, subscribes to two engine events, then calls LoadInfo. LoadInfo runs last
        /// so that its isVisible checks pass and its labels are drawn.
        /// </summary>
        protected override void showComponents()
        {
            setComponentsVisible(true);

            inputMic1Btn.enableMouseDownEvent();
            inputMic1Btn.OnMouseDown += new GUIBase.MouseDownEventHandler(inputMic1Btn_OnMouseDown);
            inputMic2Btn.enableMouseDownEvent();
            inputMic2Btn.OnMouseDown += new GUIBase.MouseDownEventHandler(inputMic2Btn_OnMouseDown);
            inputAudio1Btn.enableMouseDownEvent();
            inputAudio1Btn.OnMouseDown += new GUIBase.MouseDownEventHandler(inputAudio1Btn_OnMouseDown);
            inputAudio2Btn.enableMouseDownEvent();
            inputAudio2Btn.OnMouseDown += new GUIBase.MouseDownEventHandler(inputAudio2Btn_OnMouseDown);
            inputBkTrackBtn.enableMouseDownEvent();
            inputBkTrackBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(inputBkTrackBtn_OnMouseDown);
            midi2Mp3Btn.enableMouseDownEvent();
            midi2Mp3Btn.OnMouseDown += new GUIBase.MouseDownEventHandler(midiBtn_OnMouseDown);

            setupNoiseGateOn.enableMouseDownEvent();
            setupNoiseGateOn.OnMouseDown += new GUIBase.MouseDownEventHandler(setupNoiseGateOn_OnMouseDown);
            startSongOnRecBtn.enableMouseDownEvent();
            startSongOnRecBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(setupStartSongOnRec_OnMouseDown);
            setupPlayLastRec.enableMouseDownEvent();
            setupPlayLastRec.OnMouseDown += new GUIBase.MouseDownEventHandler(setupPlayLastRec_OnMouseDown);
            setupRecordedFiles.enableMouseDownEvent();
            setupRecordedFiles.OnMouseDown += new GUIBase.MouseDownEventHandler(setupRecordedFiles_OnMouseDown);
            startBtn.enableMouseDownEvent();
            startBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(startBtn_OnMouseDown);

            // The item count and delegate are set on every show. The counts come from the arrays,
            // so adding an entry to vetMode or vetNoise is picked up here.
            listMode.setItemsCount(this.vetMode.Length);
            listMode.setItemDelegate(modeListAtIndex);
            listMode.enableMouseDownEvent();
            listMode.OnMouseDown += new GUIBase.MouseDownEventHandler(modeList_OnMouseDown);

            listNoise.setItemsCount(this.vetNoise.Length);
            listNoise.setItemDelegate(noiseListAtIndex);            
            listNoise.enableMouseDownEvent();
            listNoise.OnMouseDown += new GUIBase.MouseDownEventHandler(noiseList_OnMouseDown);
            
            // engine is read unconditionally here, so setEngine must be called first.
            engine.EfxStop += new EfxStopHandler(engine_EfxStop);
            engine.UpdateInterface += new InterfaceMessageHandler(engine_UpdateInterface);

            this.LoadInfo();

            Program.helpForm.setWindow("recForm");
        }

        /// <summary>
        /// The only writer of endOfJump besides StartStopRec. It reacts to the EndGoto code and
        /// ignores every other interface message.
        /// </summary>
        void engine_UpdateInterface(Object sender, interfaceMessageEventArgs e)
        {
            if (e.Code == InterfaceMessageCode.EndGoto)
                endOfJump = true;
        }

        /// <summary>
        /// Hides everything and removes the handlers added in showComponents. Removing with a new
        /// delegate works because C# delegate equality compares target and method, so the matching
        /// subscription is the one taken off.
        /// </summary>
        protected override void hideComponents()
        {
            setComponentsVisible(false);

            inputMic1Btn.disableMouseDownEvent();
            inputMic1Btn.OnMouseDown -= new GUIBase.MouseDownEventHandler(inputMic1Btn_OnMouseDown);
            inputMic2Btn.disableMouseDownEvent();
            inputMic2Btn.OnMouseDown -= new GUIBase.MouseDownEventHandler(inputMic2Btn_OnMouseDown);
            inputAudio1Btn.disableMouseDownEvent();
            inputAudio1Btn.OnMouseDown -= new GUIBase.MouseDownEventHandler(inputAudio1Btn_OnMouseDown);
            inputAudio2Btn.disableMouseDownEvent();
            inputAudio2Btn.OnMouseDown -= new GUIBase.MouseDownEventHandler(inputAudio2Btn_OnMouseDown);
            inputBkTrackBtn.disableMouseDownEvent();
            inputBkTrackBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(inputBkTrackBtn_OnMouseDown);
            
            setupNoiseGateOn.disableMouseDownEvent();
            setupNoiseGateOn.OnMouseDown -= new GUIBase.MouseDownEventHandler(setupNoiseGateOn_OnMouseDown);
            startSongOnRecBtn.disableMouseDownEvent();
            startSongOnRecBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(setupStartSongOnRec_OnMouseDown);
            setupPlayLastRec.disableMouseDownEvent();
            setupPlayLastRec.OnMouseDown -= new GUIBase.MouseDownEventHandler(setupPlayLastRec_OnMouseDown);
            setupRecordedFiles.disableMouseDownEvent();
            setupRecordedFiles.OnMouseDown -= new GUIBase.MouseDownEventHandler(setupRecordedFiles_OnMouseDown);
            startBtn.disableMouseDownEvent();
            startBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(startBtn_OnMouseDown);
            midi2Mp3Btn.disableMouseDownEvent();
            midi2Mp3Btn.OnMouseDown -= new GUIBase.MouseDownEventHandler(midiBtn_OnMouseDown);
            listMode.OnMouseDown -= new GUIBase.MouseDownEventHandler(modeList_OnMouseDown);
            listNoise.OnMouseDown -= new GUIBase.MouseDownEventHandler(noiseList_OnMouseDown);
            
            engine.EfxStop -= new EfxStopHandler(engine_EfxStop);
        }

        /// <summary>
        /// Mouse pick in the bitrate list. It stores the row as Setup.recMode, calls
        /// Setup.SendNewSetup, refreshes the label through LoadInfo, then closes the list and
        /// un-highlights the label.
        /// </summary>
        private void modeList_OnMouseDown(Object sender, int x, int y)
        {
            int index = listMode.getSelectedItemIndex();
            // The row index is 0 to 3, so the byte cast cannot overflow.
            Setup.recMode = (byte)index;
            Setup.SendNewSetup();
            this.LoadInfo();

            listMode.setVisible(false);
            listMode.draw();
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            if (labFocussed != null)
            {
                labFocussed.removeFocus();
                labFocussed.setTextColor(0x111111);
                labFocussed.draw();
                labFocussed = null;
            }
        }

        /// <summary>
        /// Mouse pick in the strength list. Row 0 to 2 becomes strength 1 to 3; for example, the
        /// third row, Hard, gives 3. The strength is written to the field, Setup and the engine,
        /// and the list is closed. A pick never turns the gate off, because 0 is reached only
        /// through ToggleNoiseGate.
        /// </summary>
        private void noiseList_OnMouseDown(Object sender, int x, int y)
        {
            noiseGateMode = listNoise.getSelectedItemIndex() + 1;
            Setup.NoiseGate = noiseGateMode;
            loadInfoNoiseGate();
            engine.MicNoiseGate = (Engine.NoiseGateMode)noiseGateMode;

            listNoise.setVisible(false);
            listNoise.draw();
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            if (labFocussed != null)
            {
                labFocussed.removeFocus();
                labFocussed.setTextColor(0x111111);
                labFocussed.draw();
            }
            labFocussed = null;
        }

        /// <summary>
        /// Shows the strength name, or empty text when the gate is off. For example, 2 shows
        /// "Medium" and 0 shows "". It draws only when the form is visible, so it can safely update
        /// the label text while the form is hidden.
        /// </summary>
        private void loadInfoNoiseGate()
        {
            if (noiseGateMode == 0)
            {
                labNoise_val.setText("");
            }
            else
            {
                labNoise_val.setText(vetNoise[noiseGateMode - 1]);
            }
            if (isVisible())
                labNoise_val.draw();
        }

        /// <summary>
        /// Refreshes the bitrate and strength labels from Setup and disables play-last while the
        /// recorder is recording or waiting. It can be called while the form is hidden, because
        /// drawing happens only when it is visible.
        /// </summary>
        public void LoadInfo()
        {
            labMode_val.setText(vetMode[Setup.recMode]);
            loadInfoNoiseGate();
            if (isRecording())
            {
                setupPlayLastRec.setState(GUIButton.States.DISABLED);
            }
            if (isVisible())
            {
                labMode_val.draw();
                setupPlayLastRec.draw();
            }
        }

        /// <summary>
        /// Closes whichever drop-down is open and returns true, or returns false when neither is
        /// open. It relies on labFocussed being set whenever a list is visible; label_OnMouseDown
        /// is the only place that opens a list, and it assigns labFocussed first.
        /// </summary>
        public Boolean escPressed()
        {
            if (listMode.isVisible())
            {
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listMode.setVisible(false);
                listMode.draw();
                labFocussed.removeFocus();
                labFocussed.setTextColor(0x111111);
                labFocussed.draw();
                labFocussed = null;
                return true;
            }
            if (listNoise.isVisible())
            {
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listNoise.setVisible(false);
                listNoise.draw();
                labFocussed.removeFocus();
                labFocussed.setTextColor(0x111111);
                labFocussed.draw();
                labFocussed = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the cursor of the open list: a positive value moves forward, while zero or a
        /// negative value moves back. When no list is open it does nothing.
        /// </summary>
        public void changeValue(int value)
        {
            if (listMode.isVisible())
            {
                if (value > 0)
                    listMode.moveCursorFrw();
                else
                    listMode.moveCursorBkw();
            }
            else
                if (listNoise.isVisible())
                {
                    if (value > 0)
                        listNoise.moveCursorFrw();
                    else
                        listNoise.moveCursorBkw();
                }
        }

        /// <summary>
        /// Confirms the cursor row of the open list, the same way the mouse handlers do, and closes
        /// that list. When no list is open it does nothing.
        /// </summary>
        public void select()
        {
            int index;
            if (listMode.isVisible())
            {
                index = listMode.getSelectedItemIndex();
                Setup.recMode = (byte)index;
                this.LoadInfo();
                listMode.setVisible(false);
                listMode.draw();
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                if (labFocussed != null)
                {
                    labFocussed.removeFocus();
                    labFocussed.setTextColor(0x111111);
                    labFocussed.draw();
                    labFocussed = null;
                }
            }
            else if (listNoise.isVisible())
            {
                index = listNoise.getSelectedItemIndex();
                // Row 0 to 2 maps to strength 1 to 3, matching noiseList_OnMouseDown.
                noiseGateMode = index + 1;
                Setup.NoiseGate = noiseGateMode;
                engine.MicNoiseGate = (Engine.NoiseGateMode)noiseGateMode;
                loadInfoNoiseGate();
                listNoise.setVisible(false);
                listNoise.draw();
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                if (labFocussed != null)
                {
                    labFocussed.removeFocus();
                    labFocussed.setTextColor(0x111111);
                    labFocussed.draw();
                    labFocussed = null;
                }
            }
        }

        /// <summary>
        /// Handles clicks on the caption, value and hit-area labels. Each click is first mapped to
        /// the value label of its group, so clicking labMode_click behaves exactly like clicking
        /// labMode_val.
        /// </summary>
        private void label_OnMouseDown(Object sender, int x, int y)
        {
            if (sender == labMode_click)
                sender = labMode_val;
            if (sender == labNoise_click)
                sender = labNoise_val;
            if (sender == labMode)
                sender = labMode_val;

            // The previously highlighted label loses only its colour here; its focus is replaced
            // when the new label takes focus.
            if (labFocussed != null)
            {
                labFocussed.setTextColor(0x111111);
                labFocussed.draw();
            }
            labFocussed = (GUILabel)sender;
            labFocussed.setFocus();
            labFocussed.setTextColor(0x00FF5200);
            labFocussed.draw();

            if (labFocussed == labMode_val)
            {
                // Clicking the bitrate label toggles its list and always hides the strength list.
                // When the list opens, the backdrop is sized to it and the cursor starts on the
                // current Setup.recMode.
                listMode.setVisible(!(listMode.isVisible()));
                listNoise.setVisible(false);
                if (listMode.isVisible())
                {
                    comboboxListBg.setSize(listMode.getCurW(), listMode.getCurH());
                    comboboxListBg.setPos(listMode.getPosX(), listMode.getPosY() - 2);
                    comboboxListBg.setVisible(true);
                    comboboxListBg.draw();
                    listMode.selectItemByIndex(Setup.recMode);
                    listMode.setFocus();
                }
                else
                {
                    comboboxListBg.setVisible(false);
                    comboboxListBg.draw();
                }
            }
            if (labFocussed == labNoise_val)
            {
                // The strength list opens only while the gate is on. With Setup.NoiseGate 0, the
                // click still highlights labNoise_val but shows no list.
                if (Setup.NoiseGate > 0)
                {
                    listNoise.setVisible(!(listNoise.isVisible()));
                    listMode.setVisible(false);
                    if (listNoise.isVisible())
                    {
                        comboboxListBg.setSize(listNoise.getCurW(), listNoise.getCurH());
                        comboboxListBg.setPos(listNoise.getPosX(), listNoise.getPosY() - 2);
                        comboboxListBg.setVisible(true);
                        comboboxListBg.draw();
                        // Strength 1 to 3 maps back to row 0 to 2, so the cursor starts on the
                        // current setting.
                        listNoise.selectItemByIndex(Setup.NoiseGate - 1);
                        listNoise.setFocus();
                    }
                    else
                    {
                        comboboxListBg.setVisible(false);
                        comboboxListBg.draw();
                    }
                }
            }
            // Both lists are redrawn, because either may have just been hidden by the other's
            // branch.
            listNoise.draw();
            listMode.draw();
        }

        /// <summary>
        /// Writes one source flag to the engine, the button's look and Setup.RecMic1. The same
        /// three-way pattern repeats for each source below. The click handler flips Setup.RecMic1,
        /// so Setup is the value that decides the next state.
        /// </summary>
        private void inputMic1(Boolean value)
        {
            engine.EnableRecMic1 = value;
            if (value)
            {
                inputMic1Btn.setState(GUIButton.States.SELECTED);
                inputMic1Btn.draw();
            }
            else
            {
                inputMic1Btn.setState(GUIButton.States.DEFAULT);
                inputMic1Btn.draw();
            }
            Setup.RecMic1 = value;
        }

        private void inputMic1Btn_OnMouseDown(Object sender, int x, int y)
        {
            // The button only looks disabled in MIDI-to-MP3 mode; this guard is what actually
            // blocks the toggle.
            if (midi2Mp3)
                return;
            inputMic1(!Setup.RecMic1);
        }

        private void inputMic2(Boolean value)
        {
            engine.EnableRecMic2 = value;
            if (value)
            {
                inputMic2Btn.setState(GUIButton.States.SELECTED);
                inputMic2Btn.draw();
            }
            else
            {
                inputMic2Btn.setState(GUIButton.States.DEFAULT);
                inputMic2Btn.draw();
            }
            Setup.RecMic2 = value;
        }

        private void inputMic2Btn_OnMouseDown(Object sender, int x, int y)
        {
            if (midi2Mp3)
                return;
            inputMic2(!Setup.RecMic2);
        }

        private void inputAudio1Val(Boolean value)
        {
            engine.EnableLine1Rec = value;
            if (value)
            {
                inputAudio1Btn.setState(GUIButton.States.SELECTED);
                inputAudio1Btn.draw();
            }
            else
            {
                inputAudio1Btn.setState(GUIButton.States.DEFAULT);
                inputAudio1Btn.draw();
            }
            Setup.RecLine1 = value;
        }

        private void inputAudio1Btn_OnMouseDown(Object sender, int x, int y)
        {
            if (midi2Mp3)
                return;
            inputAudio1Val(!Setup.RecLine1);
        }

        private void inputAudio2Val(Boolean value)
        {
            engine.EnableLine2Rec = value;
            if (value)
            {
                inputAudio2Btn.setState(GUIButton.States.SELECTED);
                inputAudio2Btn.draw();
            }
            else
            {
                inputAudio2Btn.setState(GUIButton.States.DEFAULT);
                inputAudio2Btn.draw();
            }
            Setup.RecLine2 = value;
        }

        private void inputAudio2Btn_OnMouseDown(Object sender, int x, int y)
        {
            if (midi2Mp3)
                return;
            inputAudio2Val(!Setup.RecLine2);
        }

        private void inputBkTrack(Boolean value)
        {
            engine.EnableRecBackT = value;
            if (value)
            {
                inputBkTrackBtn.setState(GUIButton.States.SELECTED);
                inputBkTrackBtn.draw();
            }
            else
            {
                inputBkTrackBtn.setState(GUIButton.States.DEFAULT);
                inputBkTrackBtn.draw();
            }
            Setup.RecBackT = value;
        }

        private void inputBkTrackBtn_OnMouseDown(Object sender, int x, int y)
        {
            if (midi2Mp3)
                return;
            inputBkTrack(!Setup.RecBackT);
        }

        /// <summary>
        /// Mirrors the midi2Mp3 field on its button as SELECTED or DEFAULT.
        /// </summary>
        private void drawMidi2Mp3Status()
        {
            midi2Mp3Btn.setState(this.midi2Mp3 ? GUIButton.States.SELECTED : GUIButton.States.DEFAULT);
            midi2Mp3Btn.draw();
        }

        private void setComponentsMidi2Mp3Mode()
        {
            this.inputAudio1Btn.setState(GUIButton.States.DISABLED);
            this.inputAudio2Btn.setState(GUIButton.States.DISABLED);
            this.inputMic1Btn.setState(GUIButton.States.DISABLED);
            this.inputMic2Btn.setState(GUIButton.States.DISABLED);
            this.inputBkTrackBtn.setState(GUIButton.States.DISABLED);
            this.startSongOnRecBtn.setState(GUIButton.States.DISABLED);
            inputAudio1Btn.draw();
            inputAudio2Btn.draw();
            inputMic1Btn.draw();
            inputMic2Btn.draw();
            inputBkTrackBtn.draw();
            startSongOnRecBtn.draw();
        }

        /// <summary>
        /// Enters MIDI-to-MP3 mode by switching off both microphones and both audio inputs,
        /// switching on the backing track and start-song-on-record (each pushed to engine, Setup
        /// and recorder), then disabling those buttons. setComponentsMidi2Mp3Mode must come last,
        /// because the helpers set SELECTED or DEFAULT states that it then overrides.
        /// </summary>
        private void setMidi2Mp3()
        {
            inputMic1(false);
            inputMic2(false);
            inputAudio1Val(false);
            inputAudio2Val(false);
            inputBkTrack(true);
            setupAutoSave(true);
            setComponentsMidi2Mp3Mode();
        }
        
        /// <summary>
        /// Toggles MIDI-to-MP3 mode. Leaving the mode changes only button looks: inputs DEFAULT,
        /// backing track and start-song SELECTED. These match the flags setMidi2Mp3 stored on
        /// entry, so no engine or Setup value needs to change.
        /// </summary>
        private void midiBtn_OnMouseDown(Object sender, int x, int y)
        {
            midi2Mp3 = !midi2Mp3;
            if (midi2Mp3)
            {
                setMidi2Mp3();
            }
            else
            {
                inputAudio1Btn.setState(GUIButton.States.DEFAULT);
                inputAudio2Btn.setState(GUIButton.States.DEFAULT);
                inputMic1Btn.setState(GUIButton.States.DEFAULT);
                inputMic2Btn.setState(GUIButton.States.DEFAULT);
                inputBkTrackBtn.setState(GUIButton.States.SELECTED);
                startSongOnRecBtn.setState(GUIButton.States.SELECTED);
                inputAudio1Btn.draw();
                inputAudio2Btn.draw();
                inputMic1Btn.draw();
                inputMic2Btn.draw();
                inputBkTrackBtn.draw();
                startSongOnRecBtn.draw();
            }
            drawMidi2Mp3Status();
        }

        private void setupNoiseGateOn_OnMouseDown(Object sender, int x, int y)
        {
            ToggleNoiseGate();
        }

        private void setupStartSongOnRec_OnMouseDown(Object sender, int x, int y)
        {
            // Start-song-on-record cannot be changed in MIDI-to-MP3 mode, which keeps it on.
            if (midi2Mp3)
                return;
            setupAutoSave(!StartSongOnRec);
        }

        /// <summary>
        /// Sets StartSongOnRec, redraws its button and copies the value to
        /// recorder.isAutoStartRecord, so recorder must already be set.
        /// </summary>
        private void setupAutoSave(Boolean value)
        {
            StartSongOnRec = value;
            if (StartSongOnRec)
            {
                startSongOnRecBtn.setState(GUIButton.States.SELECTED);
                startSongOnRecBtn.draw();
            }
            else
            {
                startSongOnRecBtn.setState(GUIButton.States.DEFAULT);
                startSongOnRecBtn.draw();
            }
            recorder.isAutoStartRecord = StartSongOnRec;
        }

        /// <summary>
        /// Marks playback as active and turns the button into STOP before asking the engine to play
        /// LastFileRecorded.
        /// </summary>
        private void PlayLastRec()
        {
            isLastRecPlaying = true;
            setPlayLastRecButtoState(GUIButton.States.SELECTED);
            engine.DoPlayLastRec(LastFileRecorded);
        }

        private void StopLastRec()
        {
            engine.DoStopLastRec();
            SetLastRecToStop();
        }

        /// <summary>
        /// Always clears isLastRecPlaying. The button itself returns to PLAY only when no recording
        /// is running, because setPlayLastRecButtoState ignores DEFAULT while recording.
        /// </summary>
        private void SetLastRecToStop()
        {
            setPlayLastRecButtoState(GUIButton.States.DEFAULT);
            isLastRecPlaying = false;
        }

        /// <summary>
        /// The engine's PlayLastRecActive decides between stop and play, not isLastRecPlaying. A
        /// playback the engine has already ended therefore starts again on the next click.
        /// </summary>
        private void setupPlayLastRec_OnMouseDown(Object sender, int x, int y)
        {
            if (engine.PlayLastRecActive)
                StopLastRec();
            else
            {
                PlayLastRec();
            }
        }

        /// <summary>
        /// Rescans the recording folder through Program.rescanFolder, creates the folder if it is
        /// missing, then raises SelectedRecordList. browserForm must have been set through
        /// setBrowserForm.
        /// </summary>
        private void back2recoderdFiles()
        {
            Program.rescanFolder(this.browserForm.mediaBrowser.RecordedSongPath, false);
            if (!System.IO.Directory.Exists(this.browserForm.mediaBrowser.RecordedSongPath))
                System.IO.Directory.CreateDirectory(this.browserForm.mediaBrowser.RecordedSongPath);
            OnSelectedRecordList();
        }

        /// <summary>
        /// The on/off state is read from Setup.NoiseGate and mirrored in the noiseGate field, which is separate from noiseGateMode.
        /// Turning the gate on reuses the last strength, or Soft (1) if none was set. Turning it
        /// off stores 0 but keeps noiseGateMode in memory.
        /// </summary>
        public void ToggleNoiseGate()
        {
            // The direction comes from Setup.NoiseGate rather than from the button, so a gate
            // switched on elsewhere is switched off by this call.
            if (Setup.NoiseGate == 0)
            {
                setupNoiseGateOn.setState(GUIButton.States.SELECTED);
                setupNoiseGateOn.draw();
                noiseGate = true;
                if (noiseGateMode == 0)
                    noiseGateMode = 1;
                Setup.NoiseGate = noiseGateMode;
            }
            else
            {
                setupNoiseGateOn.setState(GUIButton.States.DEFAULT);
                setupNoiseGateOn.draw();
                noiseGate = false;
                Setup.NoiseGate = 0;
            }
            // The engine receives the stored value, 0 when off or 1 to 3 when on.
            // loadInfoNoiseGate then shows the matching name, for example "Soft" the first time
            // the gate is switched on after a show with the gate off.
            engine.MicNoiseGate = (Engine.NoiseGateMode)Setup.NoiseGate;
            loadInfoNoiseGate();
        }

        private void setupRecordedFiles_OnMouseDown(Object sender, int x, int y)
        {
            back2recoderdFiles();
        }

        /// <summary>
        /// A recorder that is waiting also counts as recording, so LoadInfo disables play-last and
        /// StartStopRec treats the press as a stop in both cases.
        /// </summary>
        public Boolean isRecording()
        {
            if (recorder.IsRecording || recorder.IsWaiting)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Formats recorder.RecordingTime in milliseconds as whole minutes, remaining seconds and
        /// tenths. For example, 125300 gives 125300 / 60000 = 2, 5300 / 1000 = 5 and 300 / 100 = 3,
        /// shown as "Time 02:05.3". Nothing is drawn while the form is hidden.
        /// </summary>
        public void UpdateRecTimeLabel()
        {
            if (this.isVisible())
            {
                int sec = recorder.RecordingTime / 60000;
                int ms = (recorder.RecordingTime % 60000) / 1000;
                int dec = (recorder.RecordingTime % 1000) / 100;
                labRecTime.setText(String.Format("Time {0:00}:{1:00}.{2:0}", sec, ms, dec));
                labRecTime.draw();
            }
        }

        /// <summary>
        /// Sets both the state and the caption of the play-last button: SELECTED reads STOP, and
        /// the other two states read PLAY. DEFAULT is skipped entirely while the recorder is
        /// recording, so nothing can re-enable playback during a take.
        /// </summary>
        private void setPlayLastRecButtoState(GUIButton.States state)
        {
            switch (state)
            {
                case GUIButton.States.DEFAULT:
                    if (!recorder.IsRecording)
                    {
                        setupPlayLastRec.setState(GUIButton.States.DEFAULT);
                        setupPlayLastRec.setText("PLAY\nLAST REC");
                        setupPlayLastRec.draw();
                    }
                    break;
                case GUIButton.States.SELECTED:
                    setupPlayLastRec.setState(GUIButton.States.SELECTED);
                    setupPlayLastRec.setText("STOP\nLAST REC");
                    setupPlayLastRec.draw();
                    break;
                case GUIButton.States.DISABLED:
                    setupPlayLastRec.setState(GUIButton.States.DISABLED);
                    setupPlayLastRec.setText("PLAY\nLAST REC");
                    setupPlayLastRec.draw();
                    break;
            }
        }

        /// <summary>
        /// Sets the REC button's state and caption, and keeps play-last consistent with it.
        /// DEFAULT, meaning idle, re-enables play-last, subject to the recording check. SELECTED,
        /// meaning recording, disables it. DISABLED leaves play-last as it is.
        /// </summary>
        public void setRecButtoState(GUIButton.States state)
        {
            switch (state)
            {
                case GUIButton.States.DEFAULT:
                    startBtn.setState(GUIButton.States.DEFAULT);
                    startBtn.setText("REC");
                    startBtn.draw();

                    setPlayLastRecButtoState(GUIButton.States.DEFAULT);
                    break;
                case GUIButton.States.SELECTED:
                    startBtn.setText("STOP\nREC");
                    startBtn.setState(GUIButton.States.SELECTED);
                    startBtn.draw();

                    setPlayLastRecButtoState(GUIButton.States.DISABLED);
                    break;
                case GUIButton.States.DISABLED:
                    startBtn.setState(GUIButton.States.DISABLED);
                    startBtn.setText("REC");
                    startBtn.draw();
                    break;
            }
        }

        /// <summary>
        /// Stops the recording if one is running or waiting; otherwise it starts one after checking
        /// the folder and free disk space. Presses are ignored while Program.waitRecorderDataReady
        /// is set.
        /// </summary>
        public void StartStopRec()
        {
            if (Program.waitRecorderDataReady)
                return;

            // A playing last take is stopped first, so that its audio does not run during the new
            // action.
            if (isLastRecPlaying)
                StopLastRec();

            String recPath = browserForm.mediaBrowser.RecordedSongPath;
            if (recorder.IsRecording || recorder.IsWaiting)
            {
                // On stop, the REC button is disabled before Program.stopRec. This method does not
                // set it back; setRecButtoState is public for that.
                setRecButtoState(GUIButton.States.DISABLED);
                Program.stopRec();
                labRecTime.setVisible(false);
                labRecTime.draw();
                // With start-song-on-record on and the song still playing, the song is rewound
                // after a stop: an MP3 is reloaded, and anything else is restarted and then
                // paused.
                if (this.StartSongOnRec && engine.isPlaying)
                {
                    if (engine.isMp3)
                    {
                        engine.DoLoad();

                    }
                    else
                    {
                        // endOfJump is cleared before DoRestart so that an EndGoto left from an
                        // earlier jump cannot end the wait early.
                        this.endOfJump = false;
                        engine.DoRestart();

                        // Polls every 50 ms until engine_UpdateInterface reports EndGoto, and only
                        // then pauses, so the pause applies to the restarted position.
                        while (!(this.endOfJump))
                        {
                            Thread.Sleep(50);
                        }

                        engine.DoPause();
                    }
                    Program.headerForm.resetSongBarsPosition();
                }
            }
            else
            {
                // check Recorder folder
                if (!System.IO.Directory.Exists(recPath))
                    System.IO.Directory.CreateDirectory(recPath);

                // check free space
                if (SystemInfo.ReadFreeMBOnDisk() < 200)
                {
                    // Recording is refused below 200 MB of free space, before anything is started.
                    Program.messageBox.ShowModal(
                        "Low Memory Disk", "Not enought space to record",
                        MessageBoxForm.Mode.OK,
                        MessageBoxForm.Icon.WARNING
                    );
                    return;
                }

                labRecTime.setVisible(true);
                if (this.StartSongOnRec)
                {
                    // The song can be started with the recording when it is loaded, or when it is
                    // playing but paused. Otherwise an info box is shown and nothing is recorded.
                    if (engine.isLoaded || (engine.isPlaying && engine.isPause))
                    {
                        // The output name derives from the loaded song. For example, a song at
                        // ...\Song.mid gives rec_Song.MP3 in the recording folder; with no song
                        // path, only the "rec_" prefix is passed. The true argument marks this as
                        // a song-driven recording.
                        if (engine.actualPath == null || engine.actualPath == "")
                            Program.record(System.IO.Path.Combine(recPath, "rec_"), true);
                        else
                            Program.record(System.IO.Path.Combine(recPath, "rec_") + 
                                System.IO.Path.GetFileNameWithoutExtension(engine.actualPath)+".MP3", true);
                        setRecButtoState(GUIButton.States.SELECTED);
                        // DoContinue starts or resumes the song only after Program.record has been
                        // called, so the take starts no later than the song.
                        engine.DoContinue();
                    }
                    else
                    {
                        Program.messageBox.ShowModal(
                            "Start \"Song on Rec\" selected", "You have to load a song first",
                            MessageBoxForm.Mode.OK,
                            MessageBoxForm.Icon.INFO
                        );
                    }
                }
                else
                {
                    // find new unique rec file
                    String[] fileList = System.IO.Directory.GetFiles(recPath, "rec_????.MP3");
                    // Picks the first free numbered name. For example, with rec_0001.MP3 and
                    // rec_0003.MP3 present the count is 2, so the search tries rec_0003 (taken)
                    // and settles on rec_0004. Files outside the four-character pattern are not
                    // counted.
                    int fileIndex = fileList.Length + 1;
                    String newFileName = System.IO.Path.Combine(recPath, String.Format("rec_{0:0000}.MP3", fileIndex));
                    while (System.IO.File.Exists(newFileName))
                        newFileName = System.IO.Path.Combine(recPath, String.Format("rec_{0:0000}.MP3", ++fileIndex));
                    Program.record(newFileName, false);
                    setRecButtoState(GUIButton.States.SELECTED);
                }
                // The time label is shown and filled at once, with the recorder's current
                // RecordingTime.
                labRecTime.setVisible(true);
                this.UpdateRecTimeLabel();
            }
        }

        /// <summary>
        /// The REC button does the same as any other caller of StartStopRec.
        /// </summary>
        private void startBtn_OnMouseDown(Object sender, int x, int y)
        {
            this.StartStopRec();
        }
    }
}
