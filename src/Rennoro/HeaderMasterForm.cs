/*
 * Draws a header strip with a title, a caption and a centred slider that trades volume between the
 * master keyboard and the sequencer through Engine. initializeComponents builds every control
 * hidden. showComponents turns both engine volumes into one slider position and attaches the
 * cursor handler, which hideComponents detaches, so show and hide must alternate to keep a single
 * subscription. calcVolumeSliderVal and masterVolumeSlider_OnCursorMoving map in opposite
 * directions between the two volumes and the slider value.
 */
namespace Rennoro
{
    class HeaderMasterForm : GUI.GUIView
    {
        public static int WIDTH = 679;
        public static int HEIGHT_FULL = 89;
        public static int HEIGHT_HALF = 63;

        private Engine engine;
        /// <summary>
        /// Also used as the title label's back colour, so the title's background matches the panel.
        /// </summary>
        private uint bgcolor = 0x00333333;

        private GUI.GUIPanel bgPanel;
        private GUI.GUIHorizontalSlider masterVolumeSlider;
        private GUI.GUILabel volumeLabel;
        private GUI.GUILabel masterTitleLabel;


        public HeaderMasterForm(GUI.GUIController gCtrl, Engine e) : base(gCtrl)
        {
            engine = e;

            initializeComponents();
        }

        protected override void showComponents()
        {
            bgPanel.setVisible(true);
            bgPanel.draw();

            masterTitleLabel.setVisible(true);
            masterTitleLabel.draw();

            // Set volume values
            int val = calcVolumeSliderVal(engine.getMasterKeyboardVolume(), engine.getSequencerVolume());
            // The slider is read from Engine on every show, so volume changes made through Engine
            // while the header was hidden appear here. The value is set before the slider is drawn
            // below.
            masterVolumeSlider.setCurrentValue(val);

            volumeLabel.setVisible(true);
            volumeLabel.draw();

            masterVolumeSlider.setVisible(true);
            masterVolumeSlider.draw();

            masterVolumeSlider.OnCursorMoving += new GUI.GUIHorizontalSlider.CursorMovingEventHandler(masterVolumeSlider_OnCursorMoving);
        }

        protected override void hideComponents()
        {
            // A fresh delegate can be removed because C# delegate removal matches by target and
            // method. Each hide removes the one subscription that the matching show added.
            masterVolumeSlider.OnCursorMoving -= new GUI.GUIHorizontalSlider.CursorMovingEventHandler(masterVolumeSlider_OnCursorMoving);

            masterTitleLabel.setVisible(false);
            masterTitleLabel.draw();

            volumeLabel.setVisible(false);
            volumeLabel.draw();

            masterVolumeSlider.setVisible(false);
            masterVolumeSlider.draw();

            bgPanel.setVisible(false);
            bgPanel.draw();

        }


        /// <summary>
        /// Only the side that is below 127 counts. Example: master 97 and sequencer 127 give 97 -
        /// 127 = -30. Master 127 and sequencer 100 give 127 - 100 = 27. Both at 127, or both below
        /// 127, give 0, the centre.
        /// </summary>
        private int calcVolumeSliderVal(int vMast, int vSeq)
        {
            int val = 0;
            if (vMast < 127 && vSeq == 127)
            {
                val = vMast - 127;
            }
            else if (vMast == 127 && vSeq < 127)
            {
                val = 127 - vSeq;
            }
            return val;
        }

        /// <summary>
        /// A negative value lowers only the master keyboard, a positive one lowers only the
        /// sequencer, and 0 leaves both at 127. Example: -30 sets master 97 and sequencer 127,
        /// which calcVolumeSliderVal maps back to -30. Both volumes are sent on every move.
        /// </summary>
        private void masterVolumeSlider_OnCursorMoving(object sender, int value)
        {
            byte vMast = 127;
            byte vSeq = 127;

            if (value < 0)
            {
                vMast = (byte)(127 + value);
                vSeq = 127;
            }
            else if (value > 0)
            {
                vMast = 127;
                vSeq = (byte)(127 - value);
            }
            engine.setMasterKeyboardVolume(vMast);
            engine.setSequencerVolume(vSeq);
        }

        public bool hasFocus()
        {
            return masterVolumeSlider.hasFocus();
        }

        /// <summary>
        /// This method calls no Engine setter itself; the engine volumes change only through
        /// OnCursorMoving.
        /// </summary>
        public void encoder(int value)
        {
            masterVolumeSlider.setCurrentValue(masterVolumeSlider.getCurrentValue() + value);
        }

        public void setKeyboardTitle()
        {
            masterTitleLabel.setText("Midi In Control - Keyboard");
            masterTitleLabel.draw();

            volumeLabel.setText("Backing Track               Master Keyboard");
            volumeLabel.draw();
        }

        public void setAccordionTitle()
        {
            masterTitleLabel.setText("Midi In Control - Accordion");
            masterTitleLabel.draw();

            volumeLabel.setText("Backing Track                      Accordion");
            volumeLabel.draw();
        }

        /// <summary>
        /// Only the background panel is resized. The title (bottom 10 + 36 = 46) and the slider
        /// (bottom 30 + 14 = 44) keep their places and still fit within HEIGHT_HALF, 63.
        /// </summary>
        public void setHeight(bool full)
        {
            if (full)
            {
                bgPanel.setSize(WIDTH, HEIGHT_FULL);
                bgPanel.draw();
            }
            else
            {
                bgPanel.setSize(WIDTH, HEIGHT_HALF);
                bgPanel.draw();
            }
        }

        protected override void initializeComponents()
        {
            int z = 1;
            byte display = 0;
            string default_font_name = "TitilliumMaps26L-750wt";
            int width = 350;
            int height;
            int x, y;
            GUI.RectParam rp = new GUI.RectParam();

            bgPanel = new GUI.GUIPanel(gui);
            bgPanel.init(bgcolor, 0, 0, z, WIDTH, HEIGHT_FULL, display);
            bgPanel.setVisible(false);
            bgPanel.draw();

            // divider
            height = 14;
            // x, y, width and height are reused below by the slider and the volume label, so
            // changing them here moves all three.
            x = 325;
            y = 30;
            // rp.x and rp.w both get 325 + 350 / 2 = 500, the slider's horizontal centre. rp.y and
            // rp.h get 20 and 54, ten pixels beyond the slider's top (30) and bottom (44).
            rp.x = x + width / 2;
            rp.y = y - 10;
            rp.w = rp.x;
            rp.h = y + height + 10;
            rp.color = 0x00FFFFFF;
            gui.graphic.drawLine(bgPanel.getID(), rp, 2);


            // Title Label
            masterTitleLabel = new GUI.GUILabel(gui);
            masterTitleLabel.setBackColor(bgcolor);
            masterTitleLabel.init("Midi In Control - Keyboard", 15, 10, z, 300, 36, display);
            masterTitleLabel.setTextFont(new GUI.GL_Font(default_font_name, 30));
            masterTitleLabel.setTextColor(0x00FFFFFF);
            masterTitleLabel.setHorizAlign(GUI.GraphicLib.TEXT_ALIGN_LEFT);
            masterTitleLabel.setVisible(false);
            masterTitleLabel.draw();

            Program.help.add(masterTitleLabel, "MidiInControl");


            // Slider
            GUI.GUIPanel sliderForeground = Program.getSliderOver350();
            GUI.GUIPanel sliderCursor     = Program.getSliderCursor350();

            masterVolumeSlider = new GUI.GUIHorizontalSlider(gui);
            masterVolumeSlider.setBorders(0, 0, 0);
            masterVolumeSlider.init("edit_adv_slider_bg.png", x, y, z, width, height, 1, true, display);
            masterVolumeSlider.initForeground(sliderForeground);
            masterVolumeSlider.initKnob(sliderCursor);
            masterVolumeSlider.disableMouseDragEvent();
            // The range -127..127 with middle mode and a start value of 0 matches
            // calcVolumeSliderVal, where 0 means both volumes are at 127.
            masterVolumeSlider.setMiddleMode(true);
            masterVolumeSlider.setMaxValue(127);
            masterVolumeSlider.setMinValue(-127);
            masterVolumeSlider.setCurrentValue(0);
            masterVolumeSlider.setVisible(false);
            masterVolumeSlider.draw();

            Program.help.add(masterVolumeSlider, "master_slider");


            volumeLabel = new GUI.GUILabel(gui);
            volumeLabel.setBackColor(0xFF000000);
            // It sits at y - 23 = 7 and is 18 high, so it ends at 25, above the slider's top at
            // 30.
            volumeLabel.init("Backing Track               Master Keyboard", x, y - 23, z, width, 18, display);
            volumeLabel.setTextFont(new GUI.GL_Font(default_font_name, 20));
            volumeLabel.setTextColor(0x00FFFFFF);
            volumeLabel.setHorizAlign(6);
            volumeLabel.setVisible(false);
            volumeLabel.draw();
        }
    }
}
