/*
 * Builds and runs the audio setup page: phantom power switches for MIC 1 and MIC 2, mono-out
 * switches for MAIN and AUX, and a click-volume slider with its numeric label. The constructor
 * lays out the hidden background and labels. setCheckImage must then create the four check
 * buttons, and setSliderImages must initialise the slider, before the page is first shown, because
 * showComponents and LoadInfo draw both. Phantom state lives in the shared soundBoard, while mono
 * outs and click volume are written to static Setup fields. Clicking a caption or value label runs
 * the same toggle as its button, and every toggle drops the slider's focus.
 */
using System.Drawing;
using GUI;
namespace Rennoro {
	class SetupPhantom : GUIView {
        #region properties
        private uint backColor_panel = GraphicLib.RGB(255, 182, 0);
        private uint backColor_field = GraphicLib.RGB(255, 255, 255);

        private uint foreColor_panel = GraphicLib.RGB(255, 255, 255);
        private uint foreColor_field = GraphicLib.RGB(27, 24, 54);

        private string fontName = "TitilliumMaps26L-750wt";

        /// <summary>
        /// This is the left edge of the panel; every field and button x position is an offset from
        /// it.
        /// </summary>
        private int x0 = 169;
        public static int WIDTH = 679;
        private int x0_btn = 10;
        private MessageBoxForm messageBox;
        private Microphone microphone;

        /// <summary>
        /// Stays true until the user answers YES to the phantom warning once. It is shared by both
        /// mics, so after one confirmation either mic switches on without asking.
        /// </summary>
        private bool firstTime;

        private int zLevel = 1;
        private SoundBoard soundBoard;
        
        private int y0;
        /// <summary>
        /// Never assigned in this class, so every init call passes its default value 0.
        /// </summary>
        private byte display;

        /// <summary>
        /// These set the row layout: field y = y0 + 20 + row × 40, and each field is 22 px high.
        /// </summary>
        private int y_off = 20;
        private int h_row = 40;
        private int h_field = 22;

        #region elements

        private GUIPanel backPanel;
        
        private GUILabel labPhan;
        

        private GUILabel labMono;

        private GUILabel labMic1;
        private GUILabel labMic2;

        private GUIButton butMic1;
        private GUIButton butMic2;

        private GUILabel labMic1_val;
        private GUILabel labMic2_val;

        private GUILabel labMonoAux;
        private GUILabel labMonoMain;

        private GUIButton butMonoAux;
        private GUIButton butMonoMain;

        private GUILabel labMonoAux_val;
        private GUILabel labMonoMain_val;

		private GUILabel labVolClick;
		private GUILabel labVolClick_val;

        // check buttons
        private GUIPanel buttonCheck;

        // effect slider
        private GUIHorizontalSlider slider;
        /// <summary>
        /// The click-volume track is 150 px wide and 11 px high.
        /// </summary>
        private int wsl1 = 150;
        private int hsl1 = 11;
        private GUIPanel effectSliderOver;
        private GUIPanel effectSliderCursor;
        #endregion
        #region events
        public event touchEventHandler KeyHit;
       
        /// <summary>
        /// Wraps the key code in virtualKeybEventArgs and raises KeyHit; with no handler attached,
        /// nothing happens.
        /// </summary>
        protected virtual void OnKeyHit(PanelTouch.virtualKey code) {
            virtualKeybEventArgs e = new virtualKeybEventArgs(code);
           
            if (KeyHit != null) {
                KeyHit(this, e);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// initializeComponents runs before soundBoard is assigned, which is fine because the
        /// layout code never reads soundBoard.
        /// </summary>
        public SetupPhantom(GUIController gCtrl)
            : base(gCtrl) {
            initializeComponents();
            firstTime = true;

            soundBoard = Program.soundBoard;

        }

        /// <summary>
        /// The message box must be set before the first phantom click, because the MIC handlers
        /// call ShowModal on it.
        /// </summary>
        public void SetMessageBoxForm(MessageBoxForm msgf) {
            this.messageBox = msgf;
        }
        public void SetMicrophone(Microphone mic) {
            this.microphone = mic;
        }


        /// <summary>
        /// Creates the four check buttons with the shared check image. MAIN and MIC1 go at x0+185 =
        /// 354, and AUX and MIC2 go at x0+315 = 484. Row 1 (mono outs) lands at y 169 and row 2
        /// (phantom) at y 209. This must run before showComponents, which uses these buttons.
        /// </summary>
        public void setCheckImage(GUIPanel check) {
            this.buttonCheck = check;

            // BOTTONE CHECK
            butMic1 = createCheckButton(this.x0 + 185, getFieldYFromRow(2), this.buttonCheck, "");
            butMic1.OnMouseDown += BtnCheck1_OnMouseDown;

            butMic2 = createCheckButton(this.x0 + 315, getFieldYFromRow(2), this.buttonCheck, "");
            butMic2.OnMouseDown += BtnCheck2_OnMouseDown;

            butMonoAux = createCheckButton(this.x0 + 315, getFieldYFromRow(1), this.buttonCheck, "");
            butMonoAux.OnMouseDown += butMonoAux_OnMouseDown;

            butMonoMain = createCheckButton(this.x0 + 185, getFieldYFromRow(1), this.buttonCheck, "");
            butMonoMain.OnMouseDown += butMonoMain_OnMouseDown;

            
        }

        /// <summary>
        /// Each element's visibility flag is set first and then every element is redrawn, so both
        /// showing and hiding go through draw.
        /// </summary>
        private void setVisible(bool mode) {

            backPanel.setVisible(mode);
			labVolClick.setVisible(mode);
			labVolClick_val.setVisible(mode);
			labMic1.setVisible(mode);
			labMic2.setVisible(mode);

			butMic1.setVisible(mode);
			butMic2.setVisible(mode);
			butMonoAux.setVisible(mode);
			butMonoMain.setVisible(mode);

			labMic1_val.setVisible(mode);
			labMic2_val.setVisible(mode);
			labPhan.setVisible(mode);
			labMonoMain_val.setVisible(mode);
			labMonoAux_val.setVisible(mode);
			labMonoAux.setVisible(mode);
			labMonoMain.setVisible(mode);
			labMono.setVisible(mode);
            slider.setVisible(mode);




            backPanel.draw();
			labVolClick.draw();
			labVolClick_val.draw();
			labMic1.draw();
			labMic2.draw();

           


            butMic1.draw();
            butMic2.draw();
            butMonoAux.draw();
            butMonoMain.draw();

			labMic1_val.draw();
			labMic2_val.draw();
			labPhan.draw();
			labMonoMain_val.draw();
			labMonoAux_val.draw();
			labMonoAux.draw();
			labMonoMain.draw();
			labMono.draw();
            slider.draw();

        }

        /// <summary>
        /// The action depends on the button's current state. DEFAULT turns the output on
        /// (Setup.monoAux = 1); anything else turns it off. The button and its on/off label are
        /// redrawn either way. Removing the slider's focus first stops later slide() steps from
        /// changing the volume.
        /// </summary>
        private void butMonoAux_OnMouseDown(object sender, int x, int y) {
            slider.removeFocus();
            if (butMonoAux.getState() == GUIButton.States.DEFAULT) {
                Setup.monoAux = 1;
                butMonoAux.setState(GUIButton.States.SELECTED);
                butMonoAux.draw();
                labMonoAux_val.setText("on");
                labMonoAux_val.draw();
            } else {
                Setup.monoAux = 0;
                butMonoAux.setState(GUIButton.States.DEFAULT);
                butMonoAux.draw();
                labMonoAux_val.setText("off");
                labMonoAux_val.draw();
            }
        }

        /// <summary>
        /// Same toggle as the AUX handler, writing to Setup.monoMain.
        /// </summary>
        private void butMonoMain_OnMouseDown(object sender, int x, int y) {
            slider.removeFocus();
            if (butMonoMain.getState() == GUIButton.States.DEFAULT) {
                Setup.monoMain = 1;
                butMonoMain.setState(GUIButton.States.SELECTED);
                butMonoMain.draw();
                labMonoMain_val.setText("on");
                labMonoMain_val.draw();
            } else {
                Setup.monoMain = 0;
                butMonoMain.setState(GUIButton.States.DEFAULT);
                butMonoMain.draw();
                labMonoMain_val.setText("off");
                labMonoMain_val.draw();
            }
        }

        /// <summary>
        /// Turning phantom on may need confirmation, while turning it off never does. If the user
        /// answers NO, soundBoard is left alone and firstTime stays true, so the next click asks
        /// again.
        /// </summary>
        private void BtnCheck1_OnMouseDown(object sender, int x, int y) {

            this.slider.removeFocus();

            if (butMic1.getState() == GUIButton.States.DEFAULT) {

                if (firstTime) {
                    messageBox.ShowModal("Enable Phantom", "Do you want to enable\nPhantom Supply on MIC1?\nWarning this can damage standard Microphones!", MessageBoxForm.Mode.YESNO,
                        MessageBoxForm.Icon.WARNING);
                    // result is read right after ShowModal, so the answer must be set by the time
                    // ShowModal returns.
                    if (messageBox.result) {
                        firstTime = false;
                        
                        
                        soundBoard.PhantomMic1 = true;

                    }
                } else {
                    
                    soundBoard.PhantomMic1 = true;
                }

                // The UI is driven by reading the property back from soundBoard. After a NO, or if
                // the board reports false, the button stays DEFAULT and the label keeps "off".
                if (soundBoard.PhantomMic1) {
                    butMic1.setState(GUIButton.States.SELECTED);
                    butMic1.draw();
                    labMic1_val.setText("on");
                    labMic1_val.draw();
                }
            } else {
                soundBoard.PhantomMic1 = false;
                butMic1.setState(GUIButton.States.DEFAULT);
                butMic1.draw();
                labMic1_val.setText("off");
                labMic1_val.draw();

            }

        }

        /// <summary>
        /// Mirrors the MIC1 handler for MIC2 and shares the same firstTime flag.
        /// </summary>
        private void BtnCheck2_OnMouseDown(object sender, int x, int y) {

            this.slider.removeFocus();

            if (butMic2.getState() == GUIButton.States.DEFAULT) {

                if (firstTime) {
                    messageBox.ShowModal("Enable Phantom", "Do you want to enable\nPhantom Supply on MIC2?\nWarning this can damage standard Microphones!", MessageBoxForm.Mode.YESNO,
                        MessageBoxForm.Icon.WARNING);
                    if (messageBox.result) {
                        firstTime = false;
                        
                        
                        soundBoard.PhantomMic2 = true;

                    }
                } else {
                   
                    soundBoard.PhantomMic2 = true;
                }

                if (soundBoard.PhantomMic2) {
                    butMic2.setState(GUIButton.States.SELECTED);
                    butMic2.draw();
                    labMic2_val.setText("on");
                    labMic2_val.draw();
                }
            } else {

                soundBoard.PhantomMic2 = false;
                butMic2.setState(GUIButton.States.DEFAULT);
                butMic2.draw();
                labMic2_val.setText("off");
                labMic2_val.draw();

            }

        }

        /// <summary>
        /// LoadInfo runs first so the buttons, labels and slider reflect current state before they
        /// become visible. The slider handlers are attached here and detached in hideComponents, so
        /// show and hide are expected to alternate to keep each handler attached once.
        /// </summary>
        protected override void showComponents() {
            this.LoadInfo();
            butMic1.enableMouseDownEvent();
            butMic2.enableMouseDownEvent();
            butMonoAux.enableMouseDownEvent();
            butMonoMain.enableMouseDownEvent();
            this.slider.OnCursorMoving += slider_OnCursorMoving;
            this.slider.OnFocusChanged += slider_OnFocusChanged;
            setVisible(true);
            Program.helpForm.setWindow("audio");
        }
        protected override void hideComponents() {
            butMic1.disableMouseDownEvent();
            butMic2.disableMouseDownEvent();
            butMonoAux.disableMouseDownEvent();
            butMonoMain.disableMouseDownEvent();
            this.slider.OnCursorMoving -= slider_OnCursorMoving;
            this.slider.OnFocusChanged -= slider_OnFocusChanged;
            setVisible(false);
        }

        private void slider_OnFocusChanged(object sender, bool focus) {

        }
        /// <summary>
        /// The slider range is 0–127, set in setSliderImages, so the byte cast never truncates.
        /// </summary>
        private void slider_OnCursorMoving(object sender, int value) {
            Setup.volClick = (byte)value;
            this.labVolClick_val.setText("" + Setup.volClick + "");
            this.labVolClick_val.draw();
        }

        /// <summary>
        /// The slider exists from initializeComponents but is only set up here: its track is placed
        /// at x0+185 = 354 and y 137, which is 8 px below row 0's field y of 129. Its range is
        /// 0–127, it starts at 0, and dragging is disabled. This must run before showComponents.
        /// </summary>
        public void setSliderImages(GUIPanel p1, GUIPanel p2) {
            this.effectSliderCursor = p1;
            this.effectSliderOver = p2;

            this.slider.setBorders(0, 0, 0);
            this.slider.init("setup_slider_bg.png", this.x0 + 185, 137, this.zLevel, this.wsl1, this.hsl1, 1, false, 0);
            this.slider.initForeground(this.effectSliderOver);
            this.slider.initKnob(this.effectSliderCursor);
            this.slider.disableMouseDragEvent();

            this.slider.setMaxValue(127);
            this.slider.setMinValue(0);
            this.slider.setCurrentValue(0);


            this.slider.setVisible(false);
            this.slider.draw();
			
        }

        /// <summary>
        /// Adds a relative step to the volume, but only while the slider has focus. Focus is gained
        /// by clicking the click-volume labels and lost on any toggle.
        /// </summary>
        public void slide(int value) {

            if (this.slider.hasFocus()) {
                this.slider.setCurrentValue(this.slider.getCurrentValue() + value);

            }
        }

		/// <summary>
		/// Routes label clicks to actions. The CLICK VOLUME caption is treated like its value
		/// label, and both give the slider focus. Mic and mono captions or values call the same
		/// handler as the matching button, so clicking the text toggles too. PHANTOM and MONO OUTS
		/// match no case and do nothing.
		/// </summary>
		private void label_OnMouseDown(object sender, int x, int y) {
			if (sender == labVolClick) sender = labVolClick_val;
			if (sender == labVolClick_val) {
				this.slider.setFocus();
				return;
			}
			if (sender == labMic1 || sender == labMic1_val) {
				BtnCheck1_OnMouseDown(this.butMic1, 0, 0);
				return;
			}
			if (sender == labMic2 || sender == labMic2_val) {
				BtnCheck2_OnMouseDown(this.butMic2, 0, 0);
				return;
			}
			if (sender == labMonoAux || sender == labMonoAux_val) {
				butMonoAux_OnMouseDown(this.butMonoAux,0,0);
				return;
			}
			if (sender == labMonoMain || sender == labMonoMain_val) {
				butMonoMain_OnMouseDown(this.butMonoMain,0,0);
				return;
			}
		}


		/// <summary>
		/// Synchronises the page with stored state: phantom from soundBoard, and mono outs and
		/// click volume from Setup. Any nonzero mono value shows as "on" with a SELECTED button.
		/// </summary>
		public void LoadInfo() {

			if (soundBoard.PhantomMic1) {
				this.labMic1_val.setText("on");
				this.butMic1.setState(GUIButton.States.SELECTED);
			} else {
				this.labMic1_val.setText("off");
				this.butMic1.setState(GUIButton.States.DEFAULT);
			}
			this.butMic1.draw();
			this.labMic1_val.draw();
			

		

			if (soundBoard.PhantomMic2) {
				this.labMic2_val.setText("on");
				this.butMic2.setState(GUIButton.States.SELECTED);
			} else {
				this.labMic2_val.setText("off");
				this.butMic2.setState(GUIButton.States.DEFAULT);
			}
			this.butMic2.draw();
			this.labMic2_val.draw();

			this.labMonoMain_val.setText(Setup.monoMain == 0 ? "off" : "on");
			this.labMonoMain_val.draw();

			this.labMonoAux_val.setText(Setup.monoAux == 0 ? "off" : "on");
			this.labMonoAux_val.draw();

			if (Setup.monoMain == 0) {
				this.butMonoMain.setState(GUIButton.States.DEFAULT);
			} else {
				this.butMonoMain.setState(GUIButton.States.SELECTED);
			}
			this.butMonoMain.draw();



			if (Setup.monoAux == 0) {
				this.butMonoAux.setState(GUIButton.States.DEFAULT);
			} else {
				this.butMonoAux.setState(GUIButton.States.SELECTED);
			}
			this.butMonoAux.draw();
          
           

            this.slider.setCurrentValue(Setup.volClick);
            this.labVolClick_val.setText("" + Setup.volClick + "");
            this.labVolClick_val.draw();
        }

        /// <summary>
        /// With y0 = 109, row 0 gives 129, row 1 gives 169 and row 2 gives 209.
        /// </summary>
        private int getFieldYFromRow(int row) {
            return y0 + this.y_off + row * h_row;
        }
        /// <summary>
        /// Returns x0 plus a fixed column offset; for example, column 3 gives 169 + 255 = 424. Any
        /// other column gets offset 0, which is x0 itself.
        /// </summary>
        private int getFieldXFromCol(int col) {
            int ret = 0;
            switch (col) {

                case 0: ret = 10;
                    break;
                case 1: ret = 125;
                    break;
                case 2: ret = 215;
                    break;

                case 3: ret = 255;
                    break;
                case 4: ret = 345;
                    break;
            }
            return this.x0 + ret;
        }
        /// <summary>
        /// Returns the field width for each column; any unlisted column gets width 0.
        /// </summary>
        private int getFieldWFromCol(int col) {
            int ret = 0;
            switch (col) {

                case 0: ret = 110;
                    break;
                case 1: ret = 50;
                    break;
                case 2: ret = 30;
                    break;

                case 3: ret = 50;
                    break;
                case 4: ret = 30;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Columns 0, 1 and 3 are captions in a 22 pt font, and a row-0 caption gets 50 px more
        /// width (column 0: 110 + 50 = 160). Columns 2 and 4 are value labels in a 20 pt font. Any
        /// other column leaves lab null, so the enableMouseDownEvent call at the end throws
        /// NullReferenceException. Every field is created hidden and wired to label_OnMouseDown.
        /// </summary>
        private GUILabel createField(int row, int col, string txt, bool editable) {
            GUILabel lab = null;
            int xExtra = 0;
            if (col == 0 || col == 1 || col == 3) {
                if (row == 0) {
                    xExtra = 50;
                }
                lab = new GUILabel(gui);
                lab.setBackColor(this.backColor_panel);
                lab.init(txt, this.getFieldXFromCol(col), getFieldYFromRow(row), this.zLevel, getFieldWFromCol(col) + xExtra, this.h_field, this.display);
                lab.setTextColor(foreColor_field);
                lab.enableMouseDownEvent();
                lab.OnMouseDown += this.label_OnMouseDown;

                lab.setTextFont(new GL_Font(fontName, 22));
                lab.setVisible(false);
                lab.draw();
            } else if (col == 2 || col == 4) {

                lab = new GUILabel(gui);
                lab.setBackColor(this.backColor_panel);
                lab.init(txt, this.getFieldXFromCol(col), getFieldYFromRow(row), this.zLevel, getFieldWFromCol(col), this.h_field, this.display);
                lab.setTextColor(foreColor_field);
                lab.enableMouseDownEvent();
                lab.OnMouseDown += this.label_OnMouseDown;
                lab.setTextFont(new GL_Font(fontName, 20));
                lab.setVisible(false);
                lab.draw();
            }
            lab.enableMouseDownEvent();
            return lab;
        }


        /// <summary>
        /// y0 must be set before any createField call, because every field's y comes from
        /// getFieldYFromRow. The background is 385×131 at (169, 109). Each element is registered
        /// with a help topic: "click", "phantom" or "monoouts".
        /// </summary>
        protected override void initializeComponents() {
            this.y0 = 109;
            x0 = 169;
            x0_btn = this.x0 + 10;

            backPanel = new GUIPanel(gui);
            backPanel.init("back_setup_phan2.png", x0, this.y0, this.zLevel, 385, 131 , 0, false, this.display);
			backPanel.setVisible(false);
			backPanel.draw();


            
            // Only constructed here; its images, position and range are applied later in
            // setSliderImages.
            slider = new GUIHorizontalSlider(gui);

			Program.help.add(this.slider, "click");
             

			labVolClick = createField(0, 0, "CLICK VOLUME", true);
			Program.help.add(this.labVolClick, "click");

			labPhan = createField(2, 0, "PHANTOM", true);
			Program.help.add(this.labPhan, "phantom");

			labMic1 = createField(2, 1, "MIC 1", true);
			Program.help.add(this.labMic1, "phantom");

			labMic2 = createField(2, 3, "MIC 2", true);
			Program.help.add(this.labMic2, "phantom");
			
			// The "on" and "off" starting texts are replaced by LoadInfo every time the page is
			// shown.
			labMic1_val = createField(2, 2, "on", true);
			Program.help.add(this.labMic1_val, "phantom");

			labMic2_val = createField(2, 4, "off", true);
			Program.help.add(this.labMic2_val, "phantom");

			labMono = createField(1, 0, "MONO OUTS", true);
			Program.help.add(this.labMono, "monoouts");

			labMonoMain = createField(1, 1, "MAIN", true);
			Program.help.add(this.labMonoMain, "monoouts");

			labMonoAux = createField(1, 3, "AUX", true);
			Program.help.add(this.labMonoAux, "monoouts");
		
			labMonoMain_val = createField(1, 2, "on", true);
			Program.help.add(this.labMonoMain_val, "monoouts");

			labMonoAux_val = createField(1, 4, "off", true);
			Program.help.add(this.labMonoAux_val, "monoouts");

			// Built by hand instead of through createField so it can sit at x 414 and y 111, 10 px
			// left of column 3 and 18 px above row 0.
			labVolClick_val = new GUILabel( gui);
			labVolClick_val.setBackColor(this.backColor_panel);
            this.labVolClick_val.init("127", this.getFieldXFromCol(3)-10, getFieldYFromRow(0)-18 , this.zLevel, getFieldWFromCol(3), this.h_field, this.display);
            this.labVolClick_val.setTextColor(foreColor_field);
            this.labVolClick_val.enableMouseDownEvent();
            this.labVolClick_val.OnMouseDown += this.label_OnMouseDown;
            this.labVolClick_val.setTextFont(new GL_Font(fontName, 20));
            this.labVolClick_val.setVisible(false);
            this.labVolClick_val.draw();
            Program.help.add(this.labVolClick_val, "click");


        }



        /// <summary>
        /// The button uses the image stored in buttonCheck, so setCheckImage must assign that field
        /// before calling this. Text is white in DEFAULT and blue in SELECTED, and each button
        /// starts hidden in DEFAULT.
        /// </summary>
        private GUIButton createCheckButton(int x, int y, GUIPanel bgButton, string text) {
            GUIButton but = new GUIButton(gui);
            but.init(this.buttonCheck, x, y, this.zLevel, this.display);
            but.setBackColor(this.backColor_panel);
            but.setHorizAlign(6);
            but.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            but.setText(text);
            but.setTextColorForState(GraphicLib.RGB(255, 255, 255), GUIButton.States.DEFAULT);
            but.setTextColorForState(GraphicLib.RGB(0, 92, 195), GUIButton.States.SELECTED);
            but.setState(GUIButton.States.DEFAULT);
            but.setVisible(false);
            but.draw();
            return but;
        }


    }


}
