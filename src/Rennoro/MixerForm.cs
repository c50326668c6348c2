/*
 * Builds the mixer view: one strip per instrument group (title, vertical volume slider, mute and
 * solo buttons) plus a grid of MIDI instrument labels and activity LEDs. initializeComponents
 * creates every widget hidden, and showComponents and hideComponents toggle their visibility and
 * attach or detach the event handlers. Slider commits, and steps passed through changeValue, are
 * stored in SliderValue and written to the engine's sound board. Mute and solo toggles go to the
 * engine, and the buttons are then redrawn from engine.SliderStatus. The selSlider index is shared
 * state: focus and commit handlers set it, and changeValue, AddSliderValue, mute and solo act on
 * whichever group it names.
 */
using GUI;

namespace Rennoro
{
	internal class MixerForm : GUIView
	{
		/// <summary>
		/// HEIGHT and y0 start at the half-screen layout; setFullScreen switches to 413 and 67.
		/// Both layouts end at the same bottom edge: 241 + 239 = 480 and 67 + 413 = 480.
		/// </summary>
		private int HEIGHT = 239;

		private int WIDTH = 679;

		private int x0 = 0;

		private int y0 = 241;

		private const int N_GROUP = 6;

		private const int MIDI_CHANNELS = 16;

		private const int N_INSTR = 6;

		private int zLevel = 1;

		private Engine engine;

		/// <summary>
		/// Index of the group (0 to 5, in the order drum, bass, guitar, keyboard, orchestra, wind)
		/// that changeValue, AddSliderValue, mute, solo and the value label act on. The focus and
		/// value-commit handlers update it.
		/// </summary>
		private int selSlider = 0;

		private byte display = 0;

		private int wGroup = 113;

		private int wTitle = 105;

		private int hTitle = 27;

		private int wLabCurVal = 21;

		private int hLabCurVal = 20;

		private int wSlider_bg = 95;

		private int hSlider_bg = 170;

		private int wSlider_kb = 45;

		private int hSlider_kb = 27;

		private int wBtn_mute = 43;

		private int hBtn_mute = 35;

		private int y0_instr = 245;

		private int wLab_instr = 92;

		private int hLab_instr = 28;

		private int wLed_instr = 10;

		private int hLed_instr = 28;

		private uint bgColor1 = 6342382u;

		private uint txtColor1 = 211366u;

		private uint bgColor2 = 1775671u;

		/// <summary>
		/// Indexed [row, family]: the second index is the column, one per instrument family, and
		/// the first is the slot within that column. Both arrays are N_INSTR by N_INSTR.
		/// </summary>
		private GUILabel[,] instrumetsLabels;

		private GUIPanel[,] instrumetsLeds;

		/// <summary>
		/// Maps each of the 16 MIDI channels to the LED that showInstrObjs gave it, or null when
		/// the channel has no instrument name. updateMixerLeds only lights the LEDs found here.
		/// </summary>
		private GUIPanel[] instrLedsInUse = new GUIPanel[16];

		private GUIPanel background;

		private GUIPanel sliderBkgPanel;

		private GUIPanel sliderKnobPanel;

		private GUIPanel muteBkgPanel,  soloBkgPanel;

		private GUIPanel ledInstrBkgPanel;

		private GUIVerticalSlider slider0,  slider1,  slider2,  slider3,  slider4,  slider5;

		private GUILabel labTitle0,  labTitle1,  labTitle2,  labTitle3,  labTitle4,  labTitle5;

		private GUILabel labCurrVal;

		private GUIButton btnMute0,  btnSolo0;

		private GUIButton btnMute1,  btnSolo1;

		private GUIButton btnMute2,  btnSolo2;

		private GUIButton btnMute3,  btnSolo3;

		private GUIButton btnMute4,  btnSolo4;

		private GUIButton btnMute5,  btnSolo5;

		/// <summary>
		/// Raw slider positions per group, in the range 0 to 255; the displayed value is half of
		/// this.
		/// </summary>
		public int[] SliderValue = new int[N_GROUP];

		public MixerForm(GUIController gCtrl)
			: base(gCtrl)
		{
			// Must be filled before initializeComponents, because createSlider reads
			// SliderValue[n] for each slider's starting position. All groups therefore start at
			// the maximum, 255.
			for (int i = 0; i < SliderValue.Length; i++)
				{ SliderValue[i] = 255; }

			initializeComponents();
		}

		/// <summary>
		/// Step entry used from outside this form. It does nothing unless one of the six sliders
		/// has focus; otherwise it scales the step by 3 and applies it to selSlider. For example, a
		/// value of -2 lowers the slider by 6.
		/// </summary>
		public void changeValue(int value)
		{
			if (slider0.hasFocus() || slider1.hasFocus() || slider2.hasFocus() || slider3.hasFocus() || slider4.hasFocus() || slider5.hasFocus())
				AddSliderValue(value * 3);
		}

		/// <summary>
		/// Must be called before any method that touches engine (AddSliderValue, showInstrObjs,
		/// updateMixerLeds, mute, solo, the event handlers), since engine stays null until then.
		/// </summary>
		public void setEngine(Engine e)
		{
			engine = e;
		}

		protected override void initializeComponents()
		{
			background = new GUIPanel(gui);
			// Initialised with the full-screen height of 413, then immediately resized to the
			// current HEIGHT, so it starts at the half-screen size of 239.
			background.init("mixer_bg.png", x0, y0, zLevel, WIDTH, 413, 1, false, display);
			background.setSize(WIDTH, HEIGHT);
			background.setVisible(false);
			background.draw();

			/// group labels
			labTitle0 = createLabelGroup("DRUM", 0);
			labTitle1 = createLabelGroup("BASS", 1);
			labTitle2 = createLabelGroup("GUITAR", 2);
			labTitle3 = createLabelGroup("KEYBOARD", 3);
			labTitle4 = createLabelGroup("ORCHESTRA", 4);
			labTitle5 = createLabelGroup("WIND", 5);

			/// current value label
			labCurrVal = new GUILabel(gui);
			// Single shared value readout, moved over whichever slider has focus. It starts over
			// slider 0 showing 127, which is 255 / 2.
			labCurrVal.init("127", xPosCurVal(0), yPosCurVal(0), zLevel + 1, wLabCurVal, hLabCurVal, display);
			labCurrVal.setBackColor(bgColor1);
			labCurrVal.setHorizAlign(2);
			labCurrVal.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 15));
			labCurrVal.setTextColor(txtColor1);
			labCurrVal.setVisible(false);
			labCurrVal.draw();

			/// sliders controller
			sliderBkgPanel = new GUIPanel(gui);
			// Hidden template panels placed off to the side at x 900 and 1000. Each slider, button
			// and LED below is initialised from one of them rather than loading its own image.
			sliderBkgPanel.init("mixer_slider_bg_?.png", 900, 0, 0, wSlider_bg, hSlider_bg, 2, false, display);
			sliderBkgPanel.setVisible(false);
			sliderBkgPanel.draw();

			sliderKnobPanel = new GUIPanel(gui);
			sliderKnobPanel.init("mixer_slider_cursor_?.png", 900, 0, 0, wSlider_kb, hSlider_kb, 2, true, display);
			sliderKnobPanel.setVisible(false);
			sliderKnobPanel.draw();

			// SliderValue is already filled at this point, so each slider is created at 255.
			slider0 = createSlider(sliderBkgPanel, sliderKnobPanel, 0);
			slider1 = createSlider(sliderBkgPanel, sliderKnobPanel, 1);
			slider2 = createSlider(sliderBkgPanel, sliderKnobPanel, 2);
			slider3 = createSlider(sliderBkgPanel, sliderKnobPanel, 3);
			slider4 = createSlider(sliderBkgPanel, sliderKnobPanel, 4);
			slider5 = createSlider(sliderBkgPanel, sliderKnobPanel, 5);

			/// button controller
			muteBkgPanel = new GUIPanel(gui);
			muteBkgPanel.init("mixer_btn_mute_?.png", 1000, 100, 0, wBtn_mute, hBtn_mute, 2, true, display);
			muteBkgPanel.setVisible(false);
			muteBkgPanel.draw();

			soloBkgPanel = new GUIPanel(gui);
			soloBkgPanel.init("mixer_btn_solo_?.png", 1000, 200, 0, wBtn_mute, hBtn_mute, 2, true, display);
			soloBkgPanel.setVisible(false);
			soloBkgPanel.draw();

			btnMute0 = createMuteButton(muteBkgPanel, 0);
			btnSolo0 = createSoloButton(soloBkgPanel, 0);
			btnMute1 = createMuteButton(muteBkgPanel, 1);
			btnSolo1 = createSoloButton(soloBkgPanel, 1);
			btnMute2 = createMuteButton(muteBkgPanel, 2);
			btnSolo2 = createSoloButton(soloBkgPanel, 2);
			btnMute3 = createMuteButton(muteBkgPanel, 3);
			btnSolo3 = createSoloButton(soloBkgPanel, 3);
			btnMute4 = createMuteButton(muteBkgPanel, 4);
			btnSolo4 = createSoloButton(soloBkgPanel, 4);
			btnMute5 = createMuteButton(muteBkgPanel, 5);
			btnSolo5 = createSoloButton(soloBkgPanel, 5);

			// MIDI instrument Leds
			ledInstrBkgPanel = new GUIPanel(gui);
			// The LEDs built from this panel are switched between frame 0 and frame 1 by
			// updateMixerLeds.
			ledInstrBkgPanel.init("mixer_led_instr_?.png", 1000, 300, 0, wLed_instr, hLed_instr, 2, false, display);
			ledInstrBkgPanel.setVisible(false);
			ledInstrBkgPanel.draw();
			
			// MIDI instrument labels
			instrumetsLabels = new GUILabel[N_INSTR, N_INSTR];
			instrumetsLeds = new GUIPanel[N_INSTR, N_INSTR];
			for (int fi = 0; fi < N_INSTR; fi++)
			{
				for (int ri = 0; ri < N_INSTR; ri++)
				{
					// Labels start empty and hidden; showInstrObjs later fills and shows only the
					// slots it assigns to channels.
					instrumetsLabels[ri, fi] = createInstrButton(null, ri, fi);
					instrumetsLeds[ri, fi] = createInstrLed(ledInstrBkgPanel, ri, fi);
				}
			}
		}

		/// <summary>
		/// Sets the visibility of the background and the six group strips, then redraws them. It
		/// does not touch the instrument grid or the value label; hideComponents handles those
		/// separately.
		/// </summary>
		private void showGeneralObjs(bool val)
		{
			/// show components
			background.setVisible(val);

			/// groups
			labTitle0.setVisible(val);
			labTitle1.setVisible(val);
			labTitle2.setVisible(val);
			labTitle3.setVisible(val);
			labTitle4.setVisible(val);
			labTitle5.setVisible(val);

			/// sliders
			slider0.setVisible(val);
			slider1.setVisible(val);
			slider2.setVisible(val);
			slider3.setVisible(val);
			slider4.setVisible(val);
			slider5.setVisible(val);

			/// buttons
			btnMute0.setVisible(val);
			btnSolo0.setVisible(val);
			btnMute1.setVisible(val);
			btnSolo1.setVisible(val);
			btnMute2.setVisible(val);
			btnSolo2.setVisible(val);
			btnMute3.setVisible(val);
			btnSolo3.setVisible(val);
			btnMute4.setVisible(val);
			btnSolo4.setVisible(val);
			btnMute5.setVisible(val);
			btnSolo5.setVisible(val);

			/// draw
			background.draw();

			/// group labels
			labTitle0.draw();
			labTitle1.draw();
			labTitle2.draw();
			labTitle3.draw();
			labTitle4.draw();
			labTitle5.draw();

			/// sliders
			slider0.draw();
			slider1.draw();
			slider2.draw();
			slider3.draw();
			slider4.draw();
			slider5.draw();

			/// buttons
			btnMute0.draw();
			btnSolo0.draw();
			btnMute1.draw();
			btnSolo1.draw();
			btnMute2.draw();
			btnSolo2.draw();
			btnMute3.draw();
			btnSolo3.draw();
			btnMute4.draw();
			btnSolo4.draw();
			btnMute5.draw();
			btnSolo5.draw();
		}

		/// <summary>
		/// Hides and redraws all 36 instrument labels and LEDs. Used both when the view is hidden
		/// and when it drops to half-screen, where the grid does not fit.
		/// </summary>
		private void hideInstrObjs()
		{
			/// sound labels
			for (int fi = 0; fi < N_INSTR; fi++)
				{
				for (int ri = 0; ri < N_INSTR; ri++)
				{
					GUILabel lab = instrumetsLabels[ri, fi];
					GUIPanel led = instrumetsLeds[ri, fi];
					lab.setVisible(false);
					led.setVisible(false);
					lab.draw();
					led.draw();
				}
			}
		}

		/// <summary>
		/// Lays out the instrument grid from the current MIDI parameters. Each channel with a name
		/// goes into the next free row of its family's column. For example, if channels 0, 3 and 9
		/// all report family 2, they take rows 0, 1 and 2 of column 2.
		/// </summary>
		public void showInstrObjs()
		{
			// With no MIDI parameters there is nothing to list, so the whole grid is hidden.
			if (engine.midiParameters == null)
			{
				hideInstrObjs();
				return;
			}

			// Next free row per family column, reset on every call, so the layout is rebuilt from
			// row 0 each time.
			int[] rows = new int[N_INSTR];

			/// show instrument labels
			for (int index = 0; index < MIDI_CHANNELS; index++)
			{
				string sound = engine.midiParameters.GetInstrumentName(index);

				// A channel with an empty instrument name gets no slot, and its LED mapping is
				// cleared so updateMixerLeds skips it.
				if (sound.Length <= 0)
					instrLedsInUse[index] = null;
				else
				{
					// The returned family is used directly as an index into rows and as the grid
					// column, so it must lie between 0 and 5.
					int family = engine.midiParameters.GetInstrumentFamily_6(index);

					// A column holds at most six instruments; a seventh channel of the same family
					// is skipped without a label.
					if (rows[family] >= N_INSTR)
						continue;

					GUILabel lab = instrumetsLabels[rows[family], family];
					lab.setVisible(true);
					lab.setText(sound);
					lab.draw();

					GUIPanel led = instrumetsLeds[rows[family], family];
					led.setVisible(true);
					led.draw();

					// The slot is claimed only after its label and LED are shown, and the channel
					// is mapped to that LED for updateMixerLeds.
					rows[family] += 1;
					instrLedsInUse[index] = led;
				}
			}
		}

		protected override void showComponents()
		{
			// The handlers attached here are detached in hideComponents, so events reach this form
			// only while it is shown; the two calls need to alternate.
			showGeneralObjs(true);

			// sliders
			slider0.OnValueCommitChange += new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider0_OnValueCommitChanged);
			slider0.OnFocusChanged += new GUIBase.FocusChangedEventHandler(Slider0_OnFocusChanged);
			slider1.OnValueCommitChange += new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider1_OnValueCommitChanged);
			slider1.OnFocusChanged += new GUIBase.FocusChangedEventHandler(Slider1_OnFocusChanged);
			slider2.OnValueCommitChange += new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider2_OnValueCommitChanged);
			slider2.OnFocusChanged += new GUIBase.FocusChangedEventHandler(Slider2_OnFocusChanged);
			slider3.OnValueCommitChange += new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider3_OnValueCommitChanged);
			slider3.OnFocusChanged += new GUIBase.FocusChangedEventHandler(Slider3_OnFocusChanged);
			slider4.OnValueCommitChange += new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider4_OnValueCommitChanged);
			slider4.OnFocusChanged += new GUIBase.FocusChangedEventHandler(Slider4_OnFocusChanged);
			slider5.OnValueCommitChange += new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider5_OnValueCommitChanged);
			slider5.OnFocusChanged += new GUIBase.FocusChangedEventHandler(Slider5_OnFocusChanged);

			// buttons
			btnMute0.OnMouseDown += new GUIBase.MouseDownEventHandler(Mute0_OnMouseDown);
			btnSolo0.OnMouseDown += new GUIBase.MouseDownEventHandler(Solo0_OnMouseDown);

			btnMute1.OnMouseDown += new GUIBase.MouseDownEventHandler(Mute1_OnMouseDown);
			btnSolo1.OnMouseDown += new GUIBase.MouseDownEventHandler(Solo1_OnMouseDown);

			btnMute2.OnMouseDown += new GUIBase.MouseDownEventHandler(Mute2_OnMouseDown);
			btnSolo2.OnMouseDown += new GUIBase.MouseDownEventHandler(Solo2_OnMouseDown);

			btnMute3.OnMouseDown += new GUIBase.MouseDownEventHandler(Mute3_OnMouseDown);
			btnSolo3.OnMouseDown += new GUIBase.MouseDownEventHandler(Solo3_OnMouseDown);

			btnMute4.OnMouseDown += new GUIBase.MouseDownEventHandler(Mute4_OnMouseDown);
			btnSolo4.OnMouseDown += new GUIBase.MouseDownEventHandler(Solo4_OnMouseDown);

			btnMute5.OnMouseDown += new GUIBase.MouseDownEventHandler(Mute5_OnMouseDown);
			btnSolo5.OnMouseDown += new GUIBase.MouseDownEventHandler(Solo5_OnMouseDown);
		}

		/// <summary>
		/// Hides everything, including the instrument grid and the value readout, then detaches
		/// every handler that showComponents attached.
		/// </summary>
		protected override void hideComponents()
		{
			showGeneralObjs(false);
			hideInstrObjs();

			// Clears the GUI's active object when the view is hidden.
			gui.setActiveGUIObj(null);
			labCurrVal.setVisible(false);
			labCurrVal.draw();

			// sliders
			slider0.OnValueCommitChange -= new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider0_OnValueCommitChanged);
			slider0.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(Slider0_OnFocusChanged);
			slider1.OnValueCommitChange -= new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider1_OnValueCommitChanged);
			slider1.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(Slider1_OnFocusChanged);
			slider2.OnValueCommitChange -= new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider2_OnValueCommitChanged);
			slider2.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(Slider2_OnFocusChanged);
			slider3.OnValueCommitChange -= new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider3_OnValueCommitChanged);
			slider3.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(Slider3_OnFocusChanged);
			slider4.OnValueCommitChange -= new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider4_OnValueCommitChanged);
			slider4.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(Slider4_OnFocusChanged);
			slider5.OnValueCommitChange -= new GUIHorizontalSlider.ValueCommitChangeEventHandler(Slider5_OnValueCommitChanged);
			slider5.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(Slider5_OnFocusChanged);

			// buttons
			btnMute0.OnMouseDown -= new GUIBase.MouseDownEventHandler(Mute0_OnMouseDown);
			btnSolo0.OnMouseDown -= new GUIBase.MouseDownEventHandler(Solo0_OnMouseDown);

			btnMute1.OnMouseDown -= new GUIBase.MouseDownEventHandler(Mute1_OnMouseDown);
			btnSolo1.OnMouseDown -= new GUIBase.MouseDownEventHandler(Solo1_OnMouseDown);

			btnMute2.OnMouseDown -= new GUIBase.MouseDownEventHandler(Mute2_OnMouseDown);
			btnSolo2.OnMouseDown -= new GUIBase.MouseDownEventHandler(Solo2_OnMouseDown);

			btnMute3.OnMouseDown -= new GUIBase.MouseDownEventHandler(Mute3_OnMouseDown);
			btnSolo3.OnMouseDown -= new GUIBase.MouseDownEventHandler(Solo3_OnMouseDown);

			btnMute4.OnMouseDown -= new GUIBase.MouseDownEventHandler(Mute4_OnMouseDown);
			btnSolo4.OnMouseDown -= new GUIBase.MouseDownEventHandler(Solo4_OnMouseDown);

			btnMute5.OnMouseDown -= new GUIBase.MouseDownEventHandler(Mute5_OnMouseDown);
			btnSolo5.OnMouseDown -= new GUIBase.MouseDownEventHandler(Solo5_OnMouseDown);
		}

		/// <summary>
		/// Adds a signed step to the selected group's raw value, clamps it to 0 through 255, and
		/// pushes the result to both the slider and the engine's sound board. For example, 254 + 3
		/// = 257 is stored as 255, and 2 - 6 is stored as 0.
		/// </summary>
		public void AddSliderValue(int value)
		{
			int i = SliderValue[selSlider] + value;

			// The clamp keeps the value inside the slider's maximum of 255 and makes the byte cast
			// below lossless.
			if (i < 0)
				i = 0;
			else if (i > 255)
				i = 255;

			SliderValue[selSlider] = i;
			// Each case pairs a slider with its sound-board field in the same drum-to-wind order
			// as the titles.
			switch (selSlider)
			{
				case 0:
						slider0.setCurrentValue(i);
						engine.soundBoard.VolMixDrum = (byte)i;
						break;
				case 1:
						slider1.setCurrentValue(i);
						engine.soundBoard.VolMixBass = (byte)i;
						break;
				case 2:
						slider2.setCurrentValue(i);
						engine.soundBoard.VolMixGuitar = (byte)i;
						break;
				case 3:
						slider3.setCurrentValue(i);
						engine.soundBoard.VolMixKeyboard = (byte)i;
						break;
				case 4:
						slider4.setCurrentValue(i);
						engine.soundBoard.VolMixOrchestra = (byte)i;
						break;
				case 5:
						slider5.setCurrentValue(i);
						engine.soundBoard.VolMixWind = (byte)i;
						break;
			}

			// The readout is refreshed without moving it; it stays wherever the last focus change
			// placed it.
			updateLabelCurrValue(selSlider, true);
		}

		/// <summary>
		/// Has no effect while the form is hidden. Otherwise it moves the strips back to y0 241 and
		/// hides the instrument grid, which has no room in the shorter layout.
		/// </summary>
		public void setHalfScreen()
		{
			if (visible == true)
			{
				HEIGHT = 239;
				y0 = 241;
				repos();
				hideInstrObjs();
			}
		}

		/// <summary>
		/// Has no effect while the form is hidden. Otherwise it lifts the strips to y0 67, which
		/// leaves room below for the instrument grid, and then fills and shows the grid.
		/// </summary>
		public void setFullScreen()
		{
			if (visible == true)
			{
				HEIGHT = 413;
				y0 = 67;
				repos();
				showInstrObjs();
			}
		}

		/// <summary>
		/// Full-screen mode is detected only from y0, so it holds only while setFullScreen is the
		/// sole place that sets y0 to 67.
		/// </summary>
		public bool isFullscreen()
		{
			return (y0 == 67);
		}

		/// <summary>
		/// Reapplies the current y0 and HEIGHT to the background and recomputes the position of
		/// every group widget and of the readout over selSlider. The instrument grid is left in
		/// place.
		/// </summary>
		private void repos()
		{
			/// background 
			background.setPos(x0, y0);
			background.setSize(WIDTH, HEIGHT);
			background.draw();

			/// position for current value label
			labCurrVal.setPos(xPosCurVal(selSlider), yPosCurVal(selSlider));

			/// group labels
			int n = 0;
			labTitle0.setPos(xPosTitle(n), yPosTitle(n));
			slider0.setPos(xPosSlider(n), yPosSlider(n));
			btnMute0.setPos(xPosBtnMute(n), yPosBtnMute(n));
			btnSolo0.setPos(xPosBtnSolo(n), yPosBtnSolo(n));

			n = 1;
			labTitle1.setPos(xPosTitle(n), yPosTitle(n));
			slider1.setPos(xPosSlider(n), yPosSlider(n));
			btnMute1.setPos(xPosBtnMute(n), yPosBtnMute(n));
			btnSolo1.setPos(xPosBtnSolo(n), yPosBtnSolo(n));

			n = 2;
			labTitle2.setPos(xPosTitle(n), yPosTitle(n));
			slider2.setPos(xPosSlider(n), yPosSlider(n));
			btnMute2.setPos(xPosBtnMute(n), yPosBtnMute(n));
			btnSolo2.setPos(xPosBtnSolo(n), yPosBtnSolo(n));

			n = 3;
			labTitle3.setPos(xPosTitle(n), yPosTitle(n));
			slider3.setPos(xPosSlider(n), yPosSlider(n));
			btnMute3.setPos(xPosBtnMute(n), yPosBtnMute(n));
			btnSolo3.setPos(xPosBtnSolo(n), yPosBtnSolo(n));

			n = 4;
			labTitle4.setPos(xPosTitle(n), yPosTitle(n));
			slider4.setPos(xPosSlider(n), yPosSlider(n));
			btnMute4.setPos(xPosBtnMute(n), yPosBtnMute(n));
			btnSolo4.setPos(xPosBtnSolo(n), yPosBtnSolo(n));

			n = 5;
			labTitle5.setPos(xPosTitle(n), yPosTitle(n));
			slider5.setPos(xPosSlider(n), yPosSlider(n));
			btnMute5.setPos(xPosBtnMute(n), yPosBtnMute(n));
			btnSolo5.setPos(xPosBtnSolo(n), yPosBtnSolo(n));

			/// draw
			labTitle0.draw();
			labTitle1.draw();
			labTitle2.draw();
			labTitle3.draw();
			labTitle4.draw();
			labTitle5.draw();
			slider0.draw();
			slider1.draw();
			slider2.draw();
			slider3.draw();
			slider4.draw();
			slider5.draw();
			btnMute0.draw();
			btnSolo0.draw();
			btnMute1.draw();
			btnSolo1.draw();
			btnMute2.draw();
			btnSolo2.draw();
			btnMute3.draw();
			btnSolo3.draw();
			btnMute4.draw();
			btnSolo4.draw();
			btnMute5.draw();
			btnSolo5.draw();
			labCurrVal.draw();
		}

		/// <summary>
		/// Shows half of the raw value, using integer division to map the range 0 to 255 onto 0 to
		/// 127. For example, 255 shows as 127 and 201 shows as 100. When draw is false, the caller
		/// redraws the label itself.
		/// </summary>
		private void updateLabelCurrValue(int n, bool draw)
		{
			/// scale: [0, 255] -> [0, 127]
			string value = (SliderValue[n] / 2).ToString();
			labCurrVal.setText(value);

			if (draw == true)
				labCurrVal.draw();
		}

		/// <summary>
		/// On gaining focus it refreshes the text and moves the readout over slider n before
		/// showing it. On losing focus it only hides the readout, and it redraws in both cases.
		/// </summary>
		private void showLabelCurrValue(int n, bool visible)
		{
			if (visible == true)
			{
				updateLabelCurrValue(n, false);
				/// set position
				labCurrVal.setPos(xPosCurVal(n), yPosCurVal(n));
			}

			labCurrVal.setVisible(visible);
			labCurrVal.draw();
		}
		

		/// <summary>
		/// Meant to be called repeatedly from outside. For each MIDI channel that has a grid LED,
		/// it shows frame 1 while the engine reports a note on and frame 0 otherwise.
		/// </summary>
		public void updateMixerLeds()
		{
			// Nothing is updated while the form is hidden or while the engine reports an MP3.
			if (visible == false || engine.isMp3 == true)
				return;

			for (int index = 0; index < MIDI_CHANNELS; index++)
			{
				bool state = engine.StatusNoteOn(index);
				int n = 0;
				if (state)
					n = 1;

				if (instrLedsInUse[index] != null)
				{
					instrLedsInUse[index].setFrameNumber(n);
					instrLedsInUse[index].draw();
				}
			}
		}

		/// <summary>
		/// Mirrors the engine's play status for one group onto its pair of buttons. PLAY clears
		/// both buttons, SOLO selects only the solo button, and MUTE selects only the mute button.
		/// Any other status leaves both states unchanged but still redraws them.
		/// </summary>
		private void drawButtonStatus(GUIButton buttonMute, GUIButton buttonSolo, int typeBusSlider)
		{
			MidiEditor.PlayStatus playStatus = engine.SliderStatus(typeBusSlider);
			if (playStatus == MidiEditor.PlayStatus.PLAY)
			{
				buttonMute.setState(GUIButton.States.DEFAULT);
				buttonSolo.setState(GUIButton.States.DEFAULT);
			}
			else if (playStatus == MidiEditor.PlayStatus.SOLO)
			{
				buttonMute.setState(GUIButton.States.DEFAULT);
				buttonSolo.setState(GUIButton.States.SELECTED);
			}
			else if (playStatus == MidiEditor.PlayStatus.MUTE)
			{
				buttonMute.setState(GUIButton.States.SELECTED);
				buttonSolo.setState(GUIButton.States.DEFAULT);
			}

			buttonMute.draw();
			buttonSolo.draw();
		}


		/// <summary>
		/// Toggles mute for the group in selSlider, that is, the last slider to receive focus or a
		/// value commit, then redraws that group's buttons from the engine's resulting status.
		/// </summary>
		public void mute()
		{
			engine.ToggleMute(selSlider);
			switch (selSlider)
			{
				case 0:
						drawButtonStatus(btnMute0, btnSolo0, 0);
						break;
				case 1:
						drawButtonStatus(btnMute1, btnSolo1, 1);
						break;
				case 2:
						drawButtonStatus(btnMute2, btnSolo2, 2);
						break;
				case 3:
						drawButtonStatus(btnMute3, btnSolo3, 3);
						break;
				case 4:
						drawButtonStatus(btnMute4, btnSolo4, 4);
						break;
				case 5:
						drawButtonStatus(btnMute5, btnSolo5, 5);
						break;
			}
		}

		/// <summary>
		/// Same as mute, but toggles solo for the group in selSlider.
		/// </summary>
		public void solo()
		{
			engine.ToggleSolo(selSlider);
			switch (selSlider)
			{
				case 0:
						drawButtonStatus(btnMute0, btnSolo0, 0);
						break;
				case 1:
						drawButtonStatus(btnMute1, btnSolo1, 1);
						break;
				case 2:
						drawButtonStatus(btnMute2, btnSolo2, 2);
						break;
				case 3:
						drawButtonStatus(btnMute3, btnSolo3, 3);
						break;
				case 4:
						drawButtonStatus(btnMute4, btnSolo4, 4);
						break;
				case 5:
						drawButtonStatus(btnMute5, btnSolo5, 5);
						break;
			}
		}

		#region eventHandlers

		/// <summary>
		/// Each button handler ignores the click coordinates. It toggles its fixed group in the
		/// engine and then redraws both buttons of that group, because a toggle can change the
		/// other button's state too.
		/// </summary>
		private void Solo0_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleSolo(0);
			drawButtonStatus(btnMute0, btnSolo0, 0);
		}
		private void Mute0_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleMute(0);
			drawButtonStatus(btnMute0, btnSolo0, 0);
		}

		private void Solo1_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleSolo(1);
			drawButtonStatus(btnMute1, btnSolo1, 1);
		}
		private void Mute1_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleMute(1);
			drawButtonStatus(btnMute1, btnSolo1, 1);
		}

		private void Solo2_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleSolo(2);
			drawButtonStatus(btnMute2, btnSolo2, 2);
		}
		private void Mute2_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleMute(2);
			drawButtonStatus(btnMute2, btnSolo2, 2);
		}

		private void Solo3_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleSolo(3);
			drawButtonStatus(btnMute3, btnSolo3, 3);
		}
		private void Mute3_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleMute(3);
			drawButtonStatus(btnMute3, btnSolo3, 3);
		}

		private void Solo4_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleSolo(4);
			drawButtonStatus(btnMute4, btnSolo4, 4);
		}
		private void Mute4_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleMute(4);
			drawButtonStatus(btnMute4, btnSolo4, 4);
		}

		private void Solo5_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleSolo(5);
			drawButtonStatus(btnMute5, btnSolo5, 5);
		}
		private void Mute5_OnMouseDown(object sender, int x, int y)
		{
			engine.ToggleMute(5);
			drawButtonStatus(btnMute5, btnSolo5, 5);
		}

		/// <summary>
		/// Runs on both gaining and losing focus. In either case it sets selSlider to this group,
		/// then shows or hides the readout according to focus.
		/// </summary>
		private void Slider5_OnFocusChanged(object sender, bool focus)
		{
			selSlider = 5;
			showLabelCurrValue(selSlider, focus);
		}

		private void Slider4_OnFocusChanged(object sender, bool focus)
		{
			selSlider = 4;
			showLabelCurrValue(selSlider, focus);
		}

		private void Slider3_OnFocusChanged(object sender, bool focus)
		{
			selSlider = 3;
			showLabelCurrValue(selSlider, focus);
		}

		private void Slider2_OnFocusChanged(object sender, bool focus)
		{
			selSlider = 2;
			showLabelCurrValue(selSlider, focus);
		}

		private void Slider1_OnFocusChanged(object sender, bool focus)
		{
			selSlider = 1;
			showLabelCurrValue(selSlider, focus);
		}

		private void Slider0_OnFocusChanged(object sender, bool focus)
		{
			selSlider = 0;
			showLabelCurrValue(selSlider, focus);
		}

		/// <summary>
		/// A committed slider value also selects its group. The value is sent to the sound board,
		/// stored in SliderValue and shown in the readout; the slider's maximum of 255 keeps the
		/// byte cast exact.
		/// </summary>
		private void Slider5_OnValueCommitChanged(object sender, int value)
		{   
			selSlider = 5;
			engine.soundBoard.VolMixWind = (byte) value;
			SliderValue[selSlider] = value;
			updateLabelCurrValue(selSlider, true);
		}

		private void Slider4_OnValueCommitChanged(object sender, int value)
		{
			selSlider = 4;
			engine.soundBoard.VolMixOrchestra = (byte) value;
			SliderValue[selSlider] = value;
			updateLabelCurrValue(selSlider, true);
		}

		private void Slider3_OnValueCommitChanged(object sender, int value)
		{
			selSlider = 3;
			engine.soundBoard.VolMixKeyboard = (byte) value;
			SliderValue[selSlider] = value;
			updateLabelCurrValue(selSlider, true);
		}

		private void Slider2_OnValueCommitChanged(object sender, int value)
		{
			selSlider = 2;
			engine.soundBoard.VolMixGuitar = (byte) value;
			SliderValue[selSlider] = value;
			updateLabelCurrValue(selSlider, true);
		}

		private void Slider1_OnValueCommitChanged(object sender, int value)
		{
			selSlider = 1;
			engine.soundBoard.VolMixBass = (byte) value;
			SliderValue[selSlider] = value;
			updateLabelCurrValue(selSlider, true);
		}

		private void Slider0_OnValueCommitChanged(object sender, int value)
		{
			selSlider = 0;
			engine.soundBoard.VolMixDrum = (byte) value;
			SliderValue[selSlider] = value;
			updateLabelCurrValue(selSlider, true);
		}
		#endregion

		/// <summary>
		/// Centres a title inside its group column: 113 * n + (113 - 105) / 2. For n = 2 this gives
		/// 226 + 4 = 230.
		/// </summary>
		private int xPosTitle(int n)
		{
			int val = wGroup * n + (wGroup - wTitle) / 2;
			return val;
		}

		private int yPosTitle(int n)
		{
			int val = y0 + 3;
			return val;
		}

		/// <summary>
		/// Centres the slider background inside its column: 113 * n + 9. For n = 1 this gives 122.
		/// The vertical position is y0 + 24, which is 265 at half screen and 91 at full screen.
		/// </summary>
		private int xPosSlider(int n)
		{
			int val = wGroup * n + (wGroup - wSlider_bg) / 2;
			return val;
		}

		private int yPosSlider(int n)
		{
			int val = y0 + 24;
			return val;
		}

		private int xPosCurVal(int n)
		{
			int val = xPosSlider(n) + 2;
			return val;
		}

		/// <summary>
		/// Centres the readout vertically on the slider track: yPosSlider + (170 - 20) / 2, which
		/// is yPosSlider + 75. At half screen this gives 340.
		/// </summary>
		private int yPosCurVal(int n)
		{
			int val = yPosSlider(n) + (hSlider_bg - hLabCurVal) / 2;
			return val;
		}

		/// <summary>
		/// Mute sits left of the column's centre and solo right of it, each 3 pixels from 113 * n +
		/// 56. For n = 0 mute spans 10 to 53 and solo starts at 59.
		/// </summary>
		private int xPosBtnMute(int n)
		{
			int val = wGroup * n + wGroup / 2 - wBtn_mute - 3;
			return val;
		}

		/// <summary>
		/// Buttons sit 5 pixels below the slider background, at y0 + 199; this is 440 at half
		/// screen.
		/// </summary>
		private int yPosBtnMute(int n)
		{
			int val = yPosSlider(n) + hSlider_bg + 5;
			return val;
		}

		private int xPosBtnSolo(int n)
		{
			int val = wGroup * n + wGroup / 2 + 3;
			return val;
		}

		private int yPosBtnSolo(int n)
		{
			return yPosBtnMute(n); // same y position
		}

		/// <summary>
		/// Each label sits 2 pixels right of its 10-pixel LED and 5 pixels lower. For column c this
		/// gives x = 113 * c + 17.
		/// </summary>
		private int xPosLabInstr(int r, int c)
		{
			int val = xPosLedInstr(r, c) + wLed_instr + 2;
			return val;
		}

		private int yPosLabInstr(int r, int c)
		{
			int val = yPosLedInstr(r, c) + (5);
			return val;
		}

		private int xPosLedInstr(int r, int c)
		{
			int val = wGroup * c + 5;
			return val;
		}

		/// <summary>
		/// Rows are spaced 30 pixels apart (28 high plus a 2-pixel gap), starting at 245 + 67 =
		/// 312. Row 5 is therefore at 462.
		/// </summary>
		private int yPosLedInstr(int r, int c)
		{
			int val = y0_instr + 67 + (hLab_instr + 2) * r;
			return val;
		}

		private GUILabel createLabelGroup(string title, int n)
		{
			GUILabel lab = new GUILabel(gui);
			lab.setBackColor(bgColor1);
			lab.init(title, xPosTitle(n), yPosTitle(n), zLevel, wTitle, hTitle - 5, display);
			lab.setHorizAlign(6);
			lab.setTextFont(new GL_Font("Titillium WebBold", hTitle));
			lab.setTextColor(txtColor1);
			lab.setVisible(false);
			lab.draw();

			return lab;
		}

		/// <summary>
		/// The nameSlider entries follow the same group order as the titles, and the chosen name is
		/// the key registered with Program.help.
		/// </summary>
		private GUIVerticalSlider createSlider(GUIPanel bkgPanel, GUIPanel knobPanel, int n)
		{
			string[] nameSlider = new string[] 
			{
				"drum", "bass", "guitar", "keyboard", "orchestra", "wind" 
			};

			GUIVerticalSlider slider = new GUIVerticalSlider(gui);
			slider.setBorders(8, 6, 0);
			slider.init(bkgPanel, xPosSlider(n), yPosSlider(n), zLevel, display);
			slider.initForeground("mixer_slider_over.png", 9, 156, 1, true);
			slider.initKnob(knobPanel);
			slider.setVisible(false);
			// The range is set before the starting value, so that 255 from SliderValue lands
			// inside it.
			slider.setMaxValue(255);
			slider.setCurrentValue(SliderValue[n]);
			slider.disableMouseDragEvent();
			slider.draw();
			Program.help.add(slider, nameSlider[n]);

			return slider;
		}

		private GUIButton createMuteButton(GUIPanel bkgPanel, int n)
		{
			GUIButton btn = new GUIButton(gui);
			btn.init(bkgPanel, xPosBtnMute(n), yPosBtnMute(n), zLevel, display);
			btn.setBackColor(bgColor1);
			btn.setHorizAlign(6);
			btn.setTextFont(new GL_Font("Titillium WebBold", 22));
			btn.setText("MUTE");
			btn.setTextColorForState(0xffffff, GUIButton.States.DEFAULT);
			btn.setTextColorForState(0xE20318, GUIButton.States.SELECTED);
			btn.setState(GUIButton.States.DEFAULT);
			btn.enableMouseDownEvent();
			btn.setVisible(false);
			btn.draw();
			Program.help.add(btn, "mute");

			return btn;
		}

		private GUIButton createSoloButton(GUIPanel bkgPanel, int n)
		{
			GUIButton btn = new GUIButton(gui);
			btn.init(bkgPanel, xPosBtnSolo(n), yPosBtnSolo(n), zLevel, display);
			btn.setBackColor(bgColor1);
			btn.setHorizAlign(6);
			btn.setTextFont(new GL_Font("Titillium WebBold", 22));
			btn.setText("SOLO");
			btn.setTextColorForState(0xffffff, GUIButton.States.DEFAULT);
			btn.setTextColorForState(0x36AB36, GUIButton.States.SELECTED);
			btn.setState(GUIButton.States.DEFAULT);
			btn.enableMouseDownEvent();
			btn.setVisible(false);
			btn.draw();
			Program.help.add(btn, "solo");

			return btn;
		}

		/// <summary>
		/// The bkgPanel argument is not read; labels are plain coloured text boxes. Every label
		/// shares the help key "ledsound".
		/// </summary>
		private GUILabel createInstrButton(GUIPanel bkgPanel, int r, int c)
		{
			GUILabel lab = new GUILabel(gui);
			lab.init("Instrument", xPosLabInstr(r, c), yPosLabInstr(r, c), zLevel, wLab_instr, hLab_instr, display);
			lab.setBackColor(bgColor2);
			lab.setHorizAlign(0);
			lab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 14));
			lab.setTextColor(0xffffff);
			lab.setText("");
			lab.setVisible(false);
			lab.draw();
			Program.help.add(lab, "ledsound");

			return lab;
		}

		/// <summary>
		/// Each LED is initialised from the shared LED panel and starts hidden until showInstrObjs
		/// assigns it to a channel.
		/// </summary>
		private GUIPanel createInstrLed(GUIPanel bkgPanel, int r, int c)
		{
			GUIPanel panel = new GUIPanel(gui);
			panel.init(bkgPanel, xPosLedInstr(r, c), yPosLedInstr(r, c), zLevel, display);
			panel.setVisible(false);
			panel.draw();

			return panel;
		}        
	}
}
