/*
 * Shows three equalizer bands (high, mid, low) on one background panel, each as a name label, a
 * horizontal slider with steps 0 to 40, and a dB readout. Slider steps map to a 0 to 127 byte kept
 * in the Eq fields of the MidiEq object given to setMidiEq. Each cursor move writes that byte,
 * refreshes the readout, saves to disk and sends the equalizer. initializeComponents only
 * constructs the sliders, and setSliderImages places them and sets their range. showComponents
 * loads the stored values and attaches the slider handlers, and hideComponents detaches them.
 * Clicking a band's label focuses its slider, and slide() moves whichever slider has focus.
 */
using static Rennoro.PanelTouch;
using GUI;
using System.Drawing.Drawing2D;

namespace Rennoro
{
    class SetupEqualizer:GUIView
    {
        public event touchEventHandler KeyHit;
        protected virtual void OnKeyHit(virtualKey code)
        {
            virtualKeybEventArgs touchEventArgs = new
                                            virtualKeybEventArgs(code);
            // The null check keeps the call from throwing a NullReferenceException when no handler
            // is subscribed.
            if (KeyHit != null)
                KeyHit(this, touchEventArgs);
        }
        public static int WIDTH = 679;
        /// <summary>
        /// x0 and y0 are the view origin and are set in initializeComponents. h_row is the spacing
        /// between band rows, so row 2 sits 120 pixels below row 0.
        /// </summary>
        private int x0, y0, x0_btn = 10, zLevel = 1, y_off = 13, h_row = 60, h_field = 22;
        private byte display;
        MidiEq sound;
        uint backColor_panel = GraphicLib.RGB(255, 182, 0), backColor_field = GraphicLib.RGB(255, 255, 255), foreColor_panel = GraphicLib.RGB(255, 255, 255), foreColor_field = GraphicLib.RGB(27, 24, 54);
        string fontName = "TitilliumMaps26L-750wt";

        private GUIPanel backPanel = null;
        private GUILabel labHi = null, labMe = null, labLo = null;
        private GUILabel labHi_val = null, labMe_val = null, labLo_val = null;
        private GUIHorizontalSlider sliderHi = null, sliderMe = null, sliderLo = null;
        private GUILabel labFocussed = null;
        /// <summary>
        /// These are set by setSliderImages, and the same two panels serve as foreground and knob
        /// for all three sliders.
        /// </summary>
        private GUIPanel effectSliderOver, effectSliderCursor;
        /// <summary>
        /// Width and height in pixels shared by the three sliders.
        /// </summary>
        int wsl1 = 150;
        int hsl1 = 11;
        public SetupEqualizer(GUIController gCtrl)
            : base(gCtrl)
        {
            initializeComponents();
        }

        /// <summary>
        /// With y0 = 67, row 0 gives 80, row 1 gives 140 and row 2 gives 200.
        /// </summary>
        int getFieldYFromRow(int row)
        {
            return y0 + y_off + row * h_row;
        }

        /// <summary>
        /// Column 0 holds the band names and column 1 the dB readouts. Any other column gets no
        /// offset and lands at x0.
        /// </summary>
        int getFieldXFromCol(int col)
        {
            int ret_x = 0;
            switch (col)
            {
                case 0:
                    ret_x = 10;
                    break;
                case 1:
                    ret_x = 108;
                    break;
            }
            return x0 + ret_x;
        }

        /// <summary>
        /// Any column other than 0 or 1 gets width 0.
        /// </summary>
        int getFieldWFromCol(int col)
        {
            int width = 0;
            switch (col)
            {
                case 0:
                    width = 90;
                    break;
                case 1:
                    width = 50;
                    break;
            }
            return width;
        }

        /// <summary>
        /// Only columns 0 and 1 are handled. Any other column leaves ret null, so the call after
        /// the switch throws a NullReferenceException.
        /// </summary>
        GUILabel createField(int row, int col, string txt, bool editable)
        {
            GUILabel ret = null;
            // This local hides the field of the same value. Column 1 subtracts it, so a readout
            // sits at y0 + row * h_row, which is 13 pixels above its name label (for example 67
            // against 80 on row 0).
            int y_off = 13;

            switch (col)
            {
                case 0:
                    ret = new GUILabel(gui);
                    ret.setBackColor(backColor_panel);
                    ret.init(txt, getFieldXFromCol(col), getFieldYFromRow(row),
                    zLevel, getFieldWFromCol(col), h_field,
                    display);
                    ret.setTextColor(foreColor_field);
                    ret.enableMouseDownEvent();
                    ret.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                    ret.setTextFont(new GL_Font(fontName, 20));
                    // Fields are created hidden and only appear when setVisible(true) runs from
                    // showComponents.
                    ret.setVisible(false);
                    ret.draw();
                    break;
                case 1:
                
                    ret = new GUILabel(gui);
                    ret.setBackColor(backColor_panel);
                    ret.init(txt, getFieldXFromCol(col), getFieldYFromRow(row)-y_off,
                 zLevel, getFieldWFromCol(col), h_field,
                 display);
                    ret.setTextColor(foreColor_field);
                    ret.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                    ret.enableMouseDownEvent();
                    ret.setTextFont(new GL_Font(fontName, 20));
                    ret.setHorizAlign(6);
				    ret.setVisible (false);
                    ret.draw();
				    break;
			}
			ret.enableMouseDownEvent ();
			return ret;
		}



        /// <summary>
        /// This runs from the constructor. The origin must be set before createField is called,
        /// because every field position is computed from x0 and y0.
        /// </summary>
        protected override void initializeComponents()
        {
            y0 = 67;
            x0 = 0;
            x0_btn = x0 + 10;
            backPanel = new GUIPanel(gui);
            backPanel.init("back_setup_equa.png", this.x0,
            this.y0, zLevel,224,173,
            0, false, display);
            backPanel.setVisible(false);
            backPanel.draw();

            // Every control is registered under the "backtrack" help topic, the same one
            // showComponents opens.
            labHi = createField(0, 0, "HIGH", true);
            Program.help.add(labHi, "backtrack");
            labMe = createField(1, 0, "MED", true);
            Program.help.add(labMe, "backtrack");
            labLo = createField(2, 0, "LOW", true);
            Program.help.add(labLo, "backtrack");

            sliderHi = new GUIHorizontalSlider(gui);
            Program.help.add(sliderHi, "backtrack");
            sliderMe = new GUIHorizontalSlider(gui);
            Program.help.add(sliderMe, "backtrack");
            sliderLo = new GUIHorizontalSlider(gui);
            Program.help.add(sliderLo, "backtrack");

            labHi_val = createField(0, 1, "", true);
            Program.help.add(labHi_val, "backtrack");
            labMe_val = createField(1, 1, "", true);
            Program.help.add(labMe_val, "backtrack");
            labLo_val = createField(2, 1, "", true);
            Program.help.add(labLo_val, "backtrack");
        }

        /// <summary>
        /// All ten controls get their visibility first and are then redrawn. labFocussed is left as
        /// it is.
        /// </summary>
        private void setVisible(bool mode)
        {
            backPanel.setVisible(mode);
            labHi.setVisible(mode);
            labMe.setVisible(mode);
            labLo.setVisible(mode);
            sliderHi.setVisible(mode);
            sliderMe.setVisible(mode);
            sliderLo.setVisible(mode);
            labHi_val.setVisible(mode);
            labMe_val.setVisible(mode);
            labLo_val.setVisible(mode);

            backPanel.draw();
            labHi.draw();
            labMe.draw();
            labLo.draw();
            sliderHi.draw();
            sliderMe.draw();
            sliderLo.draw();
            labHi_val.draw();
            labMe_val.draw();
            labLo_val.draw();
        }

        protected override void showComponents()
        {
            // LoadInfo runs before the cursor handlers are attached, so any cursor event raised by
            // its setCurrentValue calls reaches no handler from this view. It throws if setMidiEq
            // was never called, because it reads sound.
            LoadInfo();
            setVisible(true);
            sliderHi.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(sliderHi_OnCursorMoving);
            sliderHi.OnFocusChanged += new GUIBase.FocusChangedEventHandler(sliderHi_OnFocusChanged);
            sliderMe.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(sliderMe_OnCursorMoving);
            sliderMe.OnFocusChanged += new GUIBase.FocusChangedEventHandler(sliderMe_OnFocusChanged);
            sliderLo.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(sliderLo_OnCursorMoving);
            sliderLo.OnFocusChanged += new GUIBase.FocusChangedEventHandler(sliderLo_OnFocusChanged);

            Program.helpForm.setWindow("backtrack");
        }

        /// <summary>
        /// Removing a freshly built delegate works because delegate equality compares target and
        /// method. This keeps repeated show/hide cycles from stacking handlers.
        /// </summary>
        protected override void hideComponents()
        {
            setVisible(false);
            sliderHi.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(sliderHi_OnCursorMoving);
            sliderHi.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(sliderHi_OnFocusChanged);
            sliderMe.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(sliderMe_OnCursorMoving);
            sliderMe.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(sliderMe_OnFocusChanged);
            sliderLo.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(sliderLo_OnCursorMoving);
            sliderLo.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(sliderLo_OnFocusChanged);
        }

        /// <summary>
        /// Each slider is placed at x 65, 19 pixels below its row top (99, 159 and 219 with y0 =
        /// 67), ranges over 0 to 40 and starts at 20. Step 20 reads as 0dB through LoadInfo's
        /// mapping.
        /// </summary>
        public void setSliderImages(GUIPanel p1, GUIPanel p2)
        {
            effectSliderCursor = p1;
            effectSliderOver = p2;

            sliderHi.setBorders(0, 0, 0);
            sliderHi.init("setup_slider_bg.png", 65, getFieldYFromRow(0) + 19, zLevel, wsl1, hsl1, 1, false, (byte)0);
            sliderHi.initForeground(effectSliderOver);
            sliderHi.initKnob(effectSliderCursor);
            sliderHi.disableMouseDragEvent();
            sliderHi.setMaxValue(40);
            sliderHi.setMinValue(0);
            sliderHi.setCurrentValue(20);
            sliderHi.setVisible(false);
            sliderHi.draw();

            sliderMe.setBorders(0, 0, 0);
            sliderMe.init("setup_slider_bg.png", 65, getFieldYFromRow(1) + 19, zLevel, wsl1, hsl1, 1, false, (byte)0);
            sliderMe.initForeground(effectSliderOver);
            sliderMe.initKnob(effectSliderCursor);
            sliderMe.disableMouseDragEvent();
            sliderMe.setMaxValue(40);
            sliderMe.setMinValue(0);
            sliderMe.setCurrentValue(20);
            sliderMe.setVisible(false);
            sliderMe.draw();

            sliderLo.setBorders(0, 0, 0);
            sliderLo.init("setup_slider_bg.png", 65, getFieldYFromRow(2) + 19, zLevel, wsl1, hsl1, 1, false, (byte)0);
            sliderLo.initForeground(effectSliderOver);
            sliderLo.initKnob(effectSliderCursor);
            sliderLo.disableMouseDragEvent();
            sliderLo.setMaxValue(40);
            sliderLo.setMinValue(0);
            sliderLo.setCurrentValue(20);
            sliderLo.setVisible(false);
            sliderLo.draw();
        }

        /// <summary>
        /// When the slider gains focus, any label recorded in labFocussed gets its normal text
        /// colour back and is forgotten. The Mid and Low handlers below do the same.
        /// </summary>
        void sliderHi_OnFocusChanged(object sender, bool focus)
        {
            if (focus && labFocussed != null)
            {
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
                labFocussed = null;
            }
        }

        /// <summary>
        /// The step is scaled to 0 to 127 and truncated by the byte cast. For example, step 30
        /// gives 95.25 and stores 95, and step 40 stores 127. Every move both saves to disk and
        /// sends the equalizer.
        /// </summary>
        void sliderHi_OnCursorMoving(object sender, int value)
        {
            sound.Eq.High = (byte)(value / 40d * 127d);
            // The readout is worked out back from the stored byte, not from the slider. For
            // example, 95 / 127 * 40 - 20 = 9.92, shown as 10dB.
            labHi_val.setText(string.Concat("", (int)System.Math.Round(sound.Eq.High / 127d * 40d - 20d), "dB"));
            labHi_val.draw();
            sound.SaveToDisk();
            sound.SendEq();
        }

        void sliderMe_OnFocusChanged(object sender, bool focus)
        {
            if (focus && labFocussed != null)
            {
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
                labFocussed = null;
            }
        }

        void sliderMe_OnCursorMoving(object sender, int value)
        {
            // Step 20 gives 63.5, which is stored as 63, and the readout is 63 / 127 * 40 - 20 =
            // -0.16, shown as 0dB.
            sound.Eq.Mid = (byte)(value / 40d * 127d);
            labMe_val.setText(string.Concat("", (int)System.Math.Round(sound.Eq.Mid / 127d * 40d - 20d), "dB"));
            labMe_val.draw();
            sound.SaveToDisk();
            sound.SendEq();
        }

        void sliderLo_OnFocusChanged(object sender, bool focus)
        {
            if (focus && labFocussed != null)
            {
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
                labFocussed = null;
            }
        }

        void sliderLo_OnCursorMoving(object sender, int value)
        {
            // Same mapping as the other bands. Step 0 stores 0 and shows -20dB.
            sound.Eq.Low = (byte)(value / 40d * 127d);
            labLo_val.setText(string.Concat("", (int)System.Math.Round(sound.Eq.Low / 127d * 40d - 20d), "dB"));
            labLo_val.draw();
            sound.SaveToDisk();
            sound.SendEq();
        }

        /// <summary>
        /// A band's name label and its value label both focus that band's slider. A sender matching
        /// none of the six labels changes nothing.
        /// </summary>
        void label_OnMouseDown(object sender, int x, int y)
        {
            if (sender == labHi_val || sender == labHi)
            {
                sliderHi.setFocus();
                return;
            }
            if (sender == labMe_val || sender == labMe)
            {
                sliderMe.setFocus();
                return;
            }
            if (sender == labLo_val || sender == labLo)
            {
                sliderLo.setFocus();
            }
        }

        /// <summary>
        /// The signed step is added to the focused slider. Hi is checked first, so at most one
        /// slider moves, and nothing happens when no slider has focus.
        /// </summary>
        public void slide(int value)
        {
            if (sliderHi.hasFocus())
            {
                sliderHi.setCurrentValue(sliderHi.getCurrentValue() + value);
                sliderHi.draw();
                return;
            }
            if (sliderMe.hasFocus())
            {
                sliderMe.setCurrentValue(sliderMe.getCurrentValue() + value);
                sliderMe.draw();
                return;
            }
            if (sliderLo.hasFocus())
            {
                sliderLo.setCurrentValue(sliderLo.getCurrentValue() + value);
                sliderLo.draw();
            }
        }

        #region getters & setters
        /// <summary>
        /// This must run before showComponents or LoadInfo, which dereference sound.
        /// </summary>
        public void setMidiEq(MidiEq s)
        {
            sound = s;
        }

        /// <summary>
        /// Parameters are reloaded first, so the view shows the stored state rather than the last
        /// edit made here. The value labels are only given text here, and showComponents draws them
        /// through setVisible(true) afterwards. Byte 0 reads as -20dB and byte 127 reads as 20dB.
        /// </summary>
        public void LoadInfo()
        {
            sound.reloadParameters();

            double high = sound.Eq.High / 127d;
            // The byte is turned back into a slider step. For example, 64 / 127 * 40 = 20.16,
            // shown at step 20. The step from a byte is rounded back to the one that set it:
            // step 30 gives 95, and 95 gives step 30.
            sliderHi.setCurrentValue((int)System.Math.Round(high * 40d));
            sliderHi.draw();
            labHi_val.setText(string.Concat("", (int)System.Math.Round(high * 40d - 20d), "dB"));

            double mid = sound.Eq.Mid / 127d;
            sliderMe.setCurrentValue((int)System.Math.Round(mid * 40d));
            sliderMe.draw();
            labMe_val.setText(string.Concat("", (int)System.Math.Round(mid * 40d - 20d), "dB"));

            double low = sound.Eq.Low / 127d;
            sliderLo.setCurrentValue((int)System.Math.Round(low * 40d));
            sliderLo.draw();
            labLo_val.setText(string.Concat("", (int)System.Math.Round(low * 40d - 20d), "dB"));
        }
        #endregion
    }
}
