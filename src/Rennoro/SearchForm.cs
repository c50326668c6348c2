/*
 * On-screen text entry form that builds a graphic keyboard, a text panel with two title labels and
 * a text box. It routes keyboard hits, touches and encoder turns into the box. Enter and Escape
 * end input by calling the dispose delegate with true or false. showComponents reads two flags:
 * half drops the keyboard and moves the bar down (set through setHalfSearch), and dir switches to
 * the wider title with a narrower box. hideComponents restores the starting positions and clears
 * both flags, so each show starts from the full layout unless the flags are set again.
 */
using GUI;

namespace Rennoro
{
    internal class SearchForm : GUIView
    {
        public const int WIDTH = 43;
        public int HEIGHT = 239;
        int z = 2;

        public string path = "";
        public bool searchbutt;
        private byte display;
        /// <summary>
        /// Offsets of the text box inside the panel. clearBtnSz is the width of the clear zone at
        /// the panel's right edge, used both to size the box and to detect touches there.
        /// </summary>
        int box_offx = 205;
        int box_offy = 13;
        int clearBtnSz = 40;

        private GUITextBox inputBox;
        private GUIKeyboard guiKeyb;
        private GUIPanel panelText;
        private GUILabel titleLabel;
        private GUILabel titleLabelLargo;
        private GL_Font defaultTitleFont;
        private string defaultTitleFontName;

        int lab_x;
        int lab_y;
        int box_x;
        int box_y;
        int box_w;
        int box_h;

        /// <summary>
        /// Keyboard origin; the text panel sits 50 pixels above it, and hideComponents uses the
        /// same 50 when it puts the panel back.
        /// </summary>
        int xkb, ykb;


        /// <summary>
        /// Each component is created, placed, hidden and drawn. panelText must be initialised
        /// before the labels and the box because their positions are computed from its position and
        /// width.
        /// </summary>
        protected override void initializeComponents()
        {
            xkb = 0;
            ykb = 290;

            guiKeyb = new GUIKeyboard(gui);
            guiKeyb.init(xkb, ykb, z, display);
            guiKeyb.setVisible(false);
            guiKeyb.draw();
            int yOff = 50;
            panelText = new GUIPanel(gui);
            // Frame 0 is used with the normal title and frame 1 with the dir layout, as chosen in
            // showComponents.
            panelText.init("keyboard_textfield?_bg.png", xkb, ykb - yOff, z, 800, 50, 2, false, display);
            panelText.setFrameNumber(0);
            panelText.setVisible(false);
            panelText.draw();

            defaultTitleFontName = "TitilliumMaps26L-750wt";
            defaultTitleFont = new GL_Font(defaultTitleFontName, 28);

            lab_x = panelText.getPosX() + 15;
            lab_y = panelText.getPosY() + 9;
            titleLabel = new GUILabel(gui);
            titleLabel.setBackColor(1775671);
            titleLabel.init("Input:", lab_x, lab_y, z, 170, 28, display);
            titleLabel.setTextFont(defaultTitleFont);
            titleLabel.setTextColor(0xFFFFFF);
            titleLabel.setHorizAlign(6);
            titleLabel.setVisible(false);
            titleLabel.draw();

            titleLabelLargo = new GUILabel(gui);
            titleLabelLargo.setBackColor(1775671);
            // The dir-mode label starts 30 pixels further right and is 300 wide instead of 170.
            titleLabelLargo.init("Input:", lab_x + 30, lab_y, z, 300, 28, display);
            titleLabelLargo.setTextFont(defaultTitleFont);
            titleLabelLargo.setTextColor(0xFFFFFF);
            
			titleLabelLargo.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            titleLabelLargo.setVisible(false);
            titleLabelLargo.draw();

            box_x = panelText.getPosX() + box_offx;
            box_y = panelText.getPosY() + box_offy;
            // The box fills the panel after the left offset, the clear zone and a 20-pixel gap. If
            // the panel is 800 wide as passed to init, box_w = 800 - 205 - 40 - 20 = 535.
            box_w = panelText.getCurW() - box_offx - clearBtnSz - 20;
            box_h = 25;

            inputBox = new GUITextBox(gui);
            inputBox.setTextFont(new GL_Font("Lucida Sans", 26));
            inputBox.setBackColor(GraphicLib.RGB(255, 255, 255));
            inputBox.setCursorColor(GraphicLib.RGB(57, 135, 204));
            inputBox.init("", box_x, box_y, z, box_w, box_h, display);
            inputBox.setTextColor(GraphicLib.RGB(0, 58, 167));
            inputBox.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            inputBox.setVisible(false);
            inputBox.draw();
        }

        /// <summary>
        /// initializeComponents must run before the handlers are attached, because they subscribe
        /// to the components it creates. The encoder subscription on Program.panel keeps this form
        /// reachable from that object.
        /// </summary>
        public SearchForm(GUIController gCtrl)
            : base(gCtrl)
        {

            initializeComponents();
            inputBox.setText("");

            guiKeyb.OnGraphicKeyHit += new GUIKeyboardEventHandler(keyb_OnGraphicKeyHit);
            inputBox.enableMouseDownEvent();
            inputBox.OnMouseDown += new GUIBase.MouseDownEventHandler(inputBox_OnMouseDown);
            Program.panel.EncoderChanged += new encoderEventHandler(panel_EncoderChanged);

            panelText.enableMouseDownEvent();
            panelText.OnMouseDown += new GUIBase.MouseDownEventHandler(panelText_OnMouseDown);
        }

        /// <summary>
        /// Called with true on Enter and false on Escape; while it is null those keys only cause a
        /// redraw.
        /// </summary>
        protected KeyboardDisposeDelegate disposeDelegate;
        public void setDisposeDelegate( KeyboardDisposeDelegate deleg)
        {
            disposeDelegate = deleg;
        }

        private void callDisposeDelegate( bool ok)
        {
            if( disposeDelegate != null )
            {
                disposeDelegate(ok);
            }
        }

        public bool half = false;
        public bool dir = false;

        /// <summary>
        /// Hides the keyboard and moves the panel, title label and box down by the keyboard's
        /// height. Each call adds the offset again, so call it once per show; hideComponents undoes
        /// the move.
        /// </summary>
        public void setHalfSearch()
        {
            half = true;
            guiKeyb.setVisible(false);
            guiKeyb.draw();
            panelText.setPos(panelText.getPosX(), panelText.getPosY() + guiKeyb.getCurH());
            panelText.draw();
            titleLabel.setPos(titleLabel.getPosX(), titleLabel.getPosY() + guiKeyb.getCurH());
            titleLabel.draw();
            inputBox.setPos(inputBox.getPosX(), inputBox.getPosY() + guiKeyb.getCurH());
            inputBox.draw();
        }

        /// <summary>
        /// Disables real-time main-bar buttons until hideComponents re-enables them.
        /// </summary>
        protected override void showComponents()
        {
            Program.mainBarForm.setButtonsRealTime(false);
            if (!half)
            {
                guiKeyb.setVisible(true);
                // The keyboard opens on page 0 with Shift on and first set. inputBox_OnKeyHit
                // releases Shift after the first inserted character, so only that one is shifted.
                guiKeyb.setKeyboardPage(0);
                guiKeyb.shift(true);
                guiKeyb.draw();
                guiKeyb.first = true;
            }

            if (dir)
            {
                panelText.setFrameNumber(1);
                titleLabelLargo.setVisible(true);
                titleLabelLargo.draw();

                // In dir mode the box is 348 wide and placed so that its right edge is box_x +
                // box_w + 20, 20 pixels past the normal box's right edge.
                inputBox.setSize(348, box_h);
                inputBox.setPos(box_x + (box_w - 348 + 20), box_y);
            }
            else
            {
                panelText.setFrameNumber(0);
                titleLabel.setVisible(true);
                titleLabel.draw();

                // Restores the full-width box in case an earlier dir show resized it; in half mode
                // the position moved by setHalfSearch is kept.
                if (!half)
                {
                    inputBox.setSize(box_w, box_h);
                    inputBox.setPos(box_x, box_y);
                }
            }

            panelText.setVisible(true);
            inputBox.setVisible(true);
            panelText.draw();
            inputBox.draw();
            inputBox.setFocus();
        }

        protected override void hideComponents()
        {
            panelText.setVisible(false);
            guiKeyb.setVisible(false);
            inputBox.setVisible(false);
            titleLabel.setVisible(false);
            titleLabelLargo.setVisible(false);

            // Resetting these positions undoes setHalfSearch and the dir placement; the keyboard's
            // own position is never changed.
            inputBox.setPos(box_x, box_y);
            titleLabel.setPos(lab_x, lab_y);
            panelText.setPos(xkb, ykb - 50);
            
            titleLabel.draw();
            titleLabelLargo.draw();
            panelText.draw();
            guiKeyb.draw();
            inputBox.draw();
            inputBox.removeFocus();

            Program.mainBarForm.setButtonsRealTime(true);
            // Clearing the flags makes the next show use the full layout unless a caller sets them
            // again.
            half = false;
            dir = false;
        }

        public string getSearchString()
        {
            return inputBox.getText();
        }

        public void setSearchString(string text)
        {
            inputBox.setText(text);
        }

        public void setTitleString(string text)
        {
            titleLabel.setTextFont(defaultTitleFont);
            titleLabel.setText(text);
            titleLabelLargo.setTextFont(defaultTitleFont);
            titleLabelLargo.setText(text);
        }

        /// <summary>
        /// Builds a new font at the given size for each label on every call, instead of reusing
        /// defaultTitleFont.
        /// </summary>
        public void setTitleString(string text, int sz)
        {
            titleLabel.setTextFont(new GL_Font(defaultTitleFontName, sz));
            titleLabel.setText(text);
            titleLabelLargo.setTextFont(new GL_Font(defaultTitleFontName, sz));
            titleLabelLargo.setText(text);
        }

        /// <summary>
        /// x is compared with the panel width, so it is panel-local. A touch in the rightmost
        /// clearBtnSz pixels (x of 760 or more on an 800-wide panel) empties the box.
        /// </summary>
        void panelText_OnMouseDown(object sender, int x, int y)
        {
            if (x >= panelText.getCurW() - clearBtnSz)
            {
                inputBox.setText("");
                inputBox.draw();
            }
        }

        /// <summary>
        /// Only the sign of the value counts: any positive value moves the cursor one place
        /// forward, and zero or negative moves it one place back.
        /// </summary>
        void panel_EncoderChanged(object sender, encoderEventArgs e)
        {
            if (e.Value > 0)
                inputBox.moveCursorFrw(1);
            else
                inputBox.moveCursorBkw(1);
        }

        /// <summary>
        /// When the box lacks focus the hit only gives it focus and the character is dropped.
        /// Otherwise the character's code is passed as keyCode, which the non-zero path ignores.
        /// </summary>
        void keyb_OnGraphicKeyHit(object sender, char lastKey)
        {
            if (inputBox.hasFocus())
            {
                inputBox_OnKeyHit(this, (int)lastKey, lastKey);
            }
            else
            {
                inputBox.setFocus();
            }
        }

        /// <summary>
        /// The first touch only focuses the box, and later touches place the cursor at the touched
        /// point.
        /// </summary>
        void inputBox_OnMouseDown(object sender, int x, int y)
        {
            if (inputBox.hasFocus())
            {
                inputBox.setCursorByCoord(x, y);
            }
            else
            {
                inputBox.setFocus();
            }
        }

        /// <summary>
        /// A non-zero keyChar is text or a control character; '\r', 8 and 27 match what Scancodes
        /// gives for Enter, Backspace and Escape. A zero keyChar means a key with no character. For
        /// example, Scancodes.getCharForScanCode returns 0 for KB_KEY_LEFT, so the scancode is
        /// matched in the switch below.
        /// </summary>
        public void inputBox_OnKeyHit(object sender, int keyCode, char keyChar)
        {
            if (keyChar != (char)0)
            {
                // NORMAL CHAR
                if (keyChar == '\r')
                {
                    callDisposeDelegate(true);
                }
                else if (keyChar == (char)8)
                {
                    inputBox.removeCharAtCursorPos(true);
                }
                else if (keyChar == (char)27)
                {
                    callDisposeDelegate(false);
                }
                else if (keyChar == '\t')
                {
                    // DO NOTHING
                }
                else
                {
                    // After the first inserted character, the Shift that showComponents turned on
                    // is released and first is cleared, so later letters follow the keyboard's own
                    // Shift.
                    inputBox.insertStringAtCursorPos(keyChar.ToString());

                    if (guiKeyb.first)
                    {
                        guiKeyb.shift(false);
                        guiKeyb.first = false;
                    }
                }
                // Runs after every non-zero character, including after the dispose delegate has
                // been called.
                inputBox.draw();
            }
            else
            {
                switch (keyCode)
                {
                    // Moving by the full text length is enough to reach the end from any cursor
                    // position; Home does the same backwards.
                    case Scancodes.KB_KEY_END:
                        inputBox.moveCursorFrw(inputBox.getText().Length);
                        break;
                    case Scancodes.KB_KEY_HOME:
                        inputBox.moveCursorBkw(inputBox.getText().Length);
                        break;
                    case Scancodes.KB_KEY_LEFT:
                        inputBox.moveCursorBkw(1);
                        break;
                    case Scancodes.KB_KEY_RIGHT:
                        inputBox.moveCursorFrw(1);
                        break;
                    case Scancodes.KB_KEY_DELETE:
                        // false here and true for Backspace above select the two deletion modes of
                        // removeCharAtCursorPos.
                        inputBox.removeCharAtCursorPos(false);
                        inputBox.draw();
                        break;
                }
            }
        }

        /// <summary>
        /// The COLORS value is cast to uint and used directly as the background colour, and the
        /// text is written back before redrawing.
        /// </summary>
        public void SetKeybLabColor(COLORS Color)
        {
            string testoCorrente = inputBox.getText();
            inputBox.setBackColor((uint)Color);
            inputBox.setText(testoCorrente);
            inputBox.draw();
        }
    }
}
