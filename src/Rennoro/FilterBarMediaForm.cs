/*
 * Shows a vertical column of four text buttons over a background panel and turns their presses
 * into virtual key events. The constructor stores the parent panel and builds the buttons hidden.
 * It then labels each button and paints it from its enable/select state. Callers change each
 * button's look through DisableKey, EnableKey and SelectKey, which keep the state array and the
 * drawn button state in step. setFullScreen and setHalfScreen move the whole column between two
 * vertical placements.
 */
using System;
using System.Windows.Forms;
using GUI;

namespace Rennoro
{
    class FilterBarMediaForm : GUIView
    {

        public static int WIDTH = 88;
        /// <summary>
        /// setHalfScreen and setFullScreen switch this between 239 and 413, and it sets the drawn
        /// height of the background panel.
        /// </summary>
        public int HEIGHT = 239;

        private const int N_BUTTONS = 3;
        private const int ButtonSpacingY = 5;
        private const int ButtonSpacingX = 2;
        private const int ButtonWidth = 76;
        private const int ButtonHeigh = 43;
        /// <summary>
        /// Gap from the top of the column to the first button; yPos adds it to y0.
        /// </summary>
        private int y0_button = 5;
        private int z = 1;


        public GUIPanel buttonBkg;

        /// <summary>
        /// Top of the column in screen coordinates: 241 in half screen and 67 in full screen. Every
        /// button position is derived from it, so it must be set before any call to yPos.
        /// </summary>
        private int y0;
        private int x0;

        private GUIButton button1, button2, button3, button4;
        private GUIPanel bkgPanel;

        private uint bkCol = GraphicLib.RGB(169, 169, 169);

        /// <summary>
        /// These values double as indexes into buttonState and choose the button in setLed and
        /// SetButtonText.
        /// </summary>
        public enum KeyCode { 
            IMAGES = 0,
            VIDEOS=1,
            SLIDESHOW=2,
            IMPORT=3
        }

        struct ButtonState
        {
            public bool enable;
            public bool select;
        };

        /// <summary>
        /// Each KeyCode value uses the entry at its own index, so only indexes 0 to 3 are reached
        /// through the enum. A code cast to 7 or above throws IndexOutOfRangeException.
        /// </summary>
        ButtonState[] buttonState = new ButtonState[7];

        MediaBrowser mediaBrowser;

        /// <summary>
        /// Creates one button under the given parent at column slot n. It stays hidden until
        /// showComponents runs. Its text is black in the default and selected states and grey when
        /// disabled. Mouse-down events are switched on so the click handlers can be attached.
        /// </summary>
        private GUIButton setButton(int n, GUIPanel buttonBkg)
        {

            GUIButton b = new GUIButton(gui);
            
            b.init(buttonBkg, xPos(n), yPos(n), z, 0);

            b.setVisible(false);
            b.setBackColor(bkCol);
            b.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.DEFAULT);
            b.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.SELECTED);
            b.setTextColorForState(GraphicLib.RGB(69, 69, 69), GUIButton.States.DISABLED);
            b.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 19));
            b.setRowHeight(15);
            b.setHorizAlign(6);

            b.enableMouseDownEvent();
            return b;
        }


        protected override void initializeComponents()
        {
            // Starts in the half-screen layout, with the same values setHalfScreen uses.
            y0 = 241;
            x0 = 0;
            bkgPanel = new GUIPanel(gui);
            // The panel is created 413 high, the full-screen height, and then cut to the current
            // HEIGHT.
            bkgPanel.init("library_filter_bg.png", x0, y0, 1, WIDTH, 413, 1, false, 0);
            bkgPanel.setSize(WIDTH, HEIGHT);
            bkgPanel.setVisible(false);
            bkgPanel.draw();

            // The buttons take the buttonBkg field as their parent, so the constructor must assign
            // it before this method runs.
            button1 = setButton(0, buttonBkg);
            button1.OnMouseDown += new GUIBase.MouseDownEventHandler(button1_OnClick);

            button2 = setButton(1, buttonBkg);
            button2.OnMouseDown += new GUIBase.MouseDownEventHandler(button2_OnClick);

            button3 = setButton(2, buttonBkg);
            button3.OnMouseDown += new GUIBase.MouseDownEventHandler(button3_OnClick);

            button4 = setButton(3, buttonBkg);
            button4.OnMouseDown += new GUIBase.MouseDownEventHandler(button4_OnClick);
        }

        /// <summary>
        /// Each slot sits one button height plus a 5-pixel gap below the one before. In half screen
        /// y0 is 241, so slots 0 to 3 land at 246, 294, 342 and 390; in full screen they land at
        /// 72, 120, 168 and 216.
        /// </summary>
        private int yPos(int index)
        {
            int y = y0 + y0_button + index * (ButtonHeigh + 5);
            return y;
        }
        /// <summary>
        /// Centres the button in the panel width: (88 - 76) / 2 + 0 gives 6 for every index, so all
        /// buttons share one column.
        /// </summary>
        private int xPos(int index)
        {
            return (WIDTH - ButtonWidth) / 2 + x0;
        }


        public event touchEventHandler KeyHit;

        /// <summary>
        /// The key is logged with the current tick count before the event is raised, so a press is
        /// logged even when nothing is subscribed.
        /// </summary>
        protected virtual void OnKeyHit(PanelTouch.virtualKey code)
        {
            RennoroKeyLogger.AddLogKey(code, Environment.TickCount);

            virtualKeybEventArgs e = new virtualKeybEventArgs(code);

            if (KeyHit != null)
            {
                KeyHit(this, e);
            }
        }


        public FilterBarMediaForm(GUIController gCtrl, MediaBrowser mediaBrowser, GUIPanel buttonBkg)
            : base(gCtrl)
        {
            this.buttonBkg = buttonBkg;
            // The buttons must exist before SetMode labels and refreshes them. Every entry starts
            // enabled and unselected, so each button first draws in its default state.
            initializeComponents();
            for (int i = 0; i < buttonState.Length; i++)
            {
                buttonState[i].enable = true;
                buttonState[i].select = false;
            }

            SetMode();

            this.mediaBrowser = mediaBrowser;
        }

        public void setFullScreen()
        {
            HEIGHT = 413;
            y0 = 67;
            repos();
        }

        public void setHalfScreen()
        {
            HEIGHT = 239;
            y0 = 241;
            repos();
        }

        /// <summary>
        /// Moves the panel and all four buttons to the current x0, y0 and HEIGHT and redraws them;
        /// callers change those fields first.
        /// </summary>
        private void repos()
        {
            bkgPanel.setPos(x0, y0);
            bkgPanel.setSize(WIDTH, HEIGHT);
            bkgPanel.draw();

            button1.setPos(xPos(0), yPos(0));
            button1.draw();
            button2.setPos(xPos(1), yPos(1));
            button2.draw();
            button3.setPos(xPos(2), yPos(2));
            button3.draw();
            button4.setPos(xPos(3), yPos(3));
            button4.draw();
        }

        public void DisableKey(KeyCode code)
        {
            buttonState[(int)code].enable = false;
            setLed(code, GUIButton.States.DISABLED);
        }

        /// <summary>
        /// Re-enabling brings back whatever selection SelectKey stored while the button was
        /// disabled.
        /// </summary>
        public void EnableKey(KeyCode code)
        {
            buttonState[(int)code].enable = true;
            setLed(code, buttonState[(int)code].select ? GUIButton.States.SELECTED : GUIButton.States.DEFAULT);
        }

        /// <summary>
        /// The selection is always stored, but a disabled button is not repainted, so it keeps its
        /// disabled look until EnableKey runs.
        /// </summary>
        public void SelectKey(KeyCode code, bool Val)
        {
            buttonState[(int)code].select = Val;
            if (buttonState[(int)code].enable)
            {
                setLed(code, Val ? GUIButton.States.SELECTED : GUIButton.States.DEFAULT);
            }
        }

        /// <summary>
        /// Disabled wins over selected: a button that is both disabled and selected reports
        /// DISABLED.
        /// </summary>
        private GUIButton.States State(KeyCode code)
        {
            if (!buttonState[(int)code].enable) return GUIButton.States.DISABLED;
            return (buttonState[(int)code].select) ? GUIButton.States.SELECTED : GUIButton.States.DEFAULT;
        }

        /// <summary>
        /// Changes only the drawn state, not buttonState. A code outside the four enum values falls
        /// to the default and changes nothing.
        /// </summary>
        private void setLed(KeyCode code, GUIButton.States val)
        {
            switch (code)
            {
                case KeyCode.IMAGES:
                    button1.setState(val);
                    button1.draw();
                    break;

                case KeyCode.VIDEOS:
                    button2.setState(val);
                    button2.draw();
                    break;

                case KeyCode.SLIDESHOW:
                    button3.setState(val);
                    button3.draw();
                    break;

                case KeyCode.IMPORT:
                    button4.setState(val);
                    button4.draw();
                    break;

                default:
                    // unexpected case value
                    break;
            }
        }

        /// <summary>
        /// Clears the selection of all four keys; a disabled key keeps its disabled look.
        /// </summary>
        public void AllFilterModeOff()
        {
            SelectKey(KeyCode.IMAGES, false);
            SelectKey(KeyCode.VIDEOS, false);
            SelectKey(KeyCode.SLIDESHOW, false);
            SelectKey(KeyCode.IMPORT, false);
        }

        private void refresh(KeyCode code)
        {
            setLed(code, State(code));
        }

        public void SetButtonText(KeyCode code, string text)
        {
            switch (code)
            {
                case KeyCode.IMAGES:
                    button1.setText(text);
                    button1.draw();
                    break;

                case KeyCode.VIDEOS:
                    button2.setText(text);
                    button2.draw();
                    break;

                case KeyCode.SLIDESHOW:
                    button3.setText(text);
                    button3.draw();
                    break;

                case KeyCode.IMPORT:
                    button4.setText(text);
                    button4.draw();
                    break;

                default:
                    // unexpected case value
                    break;
            }
        }


        /// <summary>
        /// Sets each label and help entry, then repaints each button from its stored state through
        /// refresh.
        /// </summary>
        private void SetMode()
        {
            button1.setText("IMAGES");
            Program.help.add(button1, "images");
            refresh(KeyCode.IMAGES);


            button2.setText("VIDEOS");
            Program.help.add(button2, "videos");
            refresh(KeyCode.VIDEOS);

            // The newline splits this label over two rows.
            button3.setText("SLIDE\nSHOW");
            Program.help.add(button3, "slideshow");
            refresh(KeyCode.SLIDESHOW);

            button4.setText("IMPORT");
            Program.help.add(button4, "import");
            refresh(KeyCode.IMPORT);

            button1.draw();
            button2.draw();
            button3.draw();
            button4.draw();
        }

        /// <summary>
        /// Shows or hides the panel and all buttons together, then redraws them so the change
        /// appears.
        /// </summary>
        private void setVisible(Boolean mode)
        {
            bkgPanel.setVisible(mode);

            button1.setVisible(mode);
            button2.setVisible(mode);
            button3.setVisible(mode);
            button4.setVisible(mode);

            bkgPanel.draw();
            button1.draw();
            button2.draw();
            button3.draw();
            button4.draw();
        }

        protected override void showComponents()
        {
            setVisible(true);
        }

        protected override void hideComponents()
        {
            setVisible(false);
        }



        /// <summary>
        /// Each handler ignores the click position and sends the virtual key tied to its button.
        /// </summary>
        private void button4_OnClick(object sender, int x, int y)
        {
            OnKeyHit(PanelTouch.virtualKey.KIMPORTMEDIA);
        }

        private void button3_OnClick(object sender, int x, int y)
        {
            OnKeyHit(PanelTouch.virtualKey.KSLIDE);
        }

        private void button2_OnClick(object sender, int x, int y)
        {
            OnKeyHit(PanelTouch.virtualKey.KVIDEO);
        }

        private void button1_OnClick(object sender, int x, int y)
        {
            OnKeyHit(PanelTouch.virtualKey.KIMAGE);
        }
    }
}
