/*
 * Draws an 800×190 on-screen keyboard into this panel's surface and turns mouse presses on it into
 * characters sent to OnGraphicKeyHit subscribers. The constructor lays out the special-key
 * rectangles and builds hidden two-frame image panels that supply key artwork. init then fills the
 * background, hooks the mouse-down handler and paints every key. A press is tested first against
 * the character rows and then against each special key in turn; the hit key is drawn pressed, its
 * character is sent, and after a short sleep the key is drawn released. Shift state and the
 * current page (letters, digits, symbols) decide which characters the rows show and which page
 * keys are drawn.
 */
using System;
using System.Threading;
namespace GUI
{
    class GUIKeyboard : GUIPanel
    {
        public const int WIDTH = 800;
        public const int HEIGHT = 190;


#region Graphic parameters
        /// <summary>
        /// Layout constants in pixels. Each row key starts KEY_W + KEY_SPC = 61 pixels right of the
        /// previous one, and rows are ROWS_H = 63 apart after OFF_Y, so row tops fall at 1, 64 and
        /// 127.
        /// </summary>
        const int N_PAGES = 3;
        const int N_ROWS = 3;
        const int KEY_W = 54;
        const int KEY_H = 58;
        const int KEY_SPC = 7;
        const int ROWS_H = 63;
        const int OFF_Y = 1;
        /// <summary>
        /// The text and fill rectangle of a key sit this many pixels inside its outer box on every
        /// side.
        /// </summary>
        const int KEY_INSET_SZ = 3;

        /// <summary>
        /// KEY_W_2 is the width of back, the page keys and shift; KEY_W_3 is the width of space.
        /// </summary>
        const int KEY_W_2 = 80;
        const int KEY_W_3 = 170;

        GL_Font font = new GL_Font("Lucida Sans", 36);
        uint keyBackground = GraphicLib.RGB(27, 24, 54);
        uint keyBackColor = 0xFF000000;
        uint keyBackColor_esc = 0xFF000000;
        uint keyBackColor_enter = 0xFF000000;
        uint keyTextColor = GraphicLib.RGB(0, 58, 167);
        uint keyTextColorSel = GraphicLib.RGB(255, 255, 255);

        /// <summary>
        /// These strings are drawn as labels, but they also choose the key image in drawSingleKey
        /// and identify the pressed key in checkSpecKey, so changing one changes which artwork a
        /// key gets.
        /// </summary>
        string keyOkText = "OK";
        string keyExitText = "EXIT";
        string keySpaceText = "space";
        string keyBackText = "back";
        string keyShiftText = "";
        string keyAlphaText = "abc";
        string keyNumText = "123";
        string keySymbText = "#+=";
#endregion

        /// <summary>
        /// Each page holds three rows written in upper case, and getRowChars lowercases them while
        /// shift is off. The length of a row sets how many keys drawRowKeys places and which
        /// indices checkKeyByRow accepts.
        /// </summary>
        string[] page0= new string[] {"QWERTYUIOP",
                                       "ASDFGHJKL",
                                       "ZXCVBNM" };

        string[] page1 = new string[] {"1234567890",
                                       ".,-_&*'",
                                       "ÀÈÌÒÙ!?" };

        string[] page2 = new string[] {"()[]{}%#+=",
                                       ":;<>$^\"",
                                       "ÀÈÌÒÙ/|" };





        /// <summary>
        /// Position and size of a special key, relative to the keyboard panel. Because this is a
        /// struct, checkSpecKey receives a copy, so changes made there never reach the fields
        /// below.
        /// </summary>
        struct SpecKey
        {
            public int x;
            public int y;
            public int w;
            public int h;
        }

        SpecKey escKey;
        SpecKey enterKey;
        SpecKey backKey;
        SpecKey spaceKey;
        SpecKey numKey;
        SpecKey shiftKey;
        SpecKey symbKey;

        /// <summary>
        /// Handlers receive this keyboard and the character of the pressed key, including '\r', 27,
        /// 8 and 32 for OK, EXIT, back and space.
        /// </summary>
        GUIKeyboardEventHandler cf;
        public event GUIKeyboardEventHandler OnGraphicKeyHit
        {
            add
            {
                cf += value;
            }
            remove
            {
                cf -= value;
            }
        }




        /// <summary>
        /// Hidden panels used only as picture sources for key backgrounds. Each has two frames:
        /// frame 0 for a released key and frame 1 for a pressed one.
        /// </summary>
        GUIPanel buttonBkg;
        GUIPanel buttonExit;
        GUIPanel buttonOk;
        GUIPanel buttonSpace;
        GUIPanel buttonShift;
        GUIPanel buttonSymb;


        /// <summary>
        /// shiftActive picks the letter case, currentPage indexes keyboardPages (0 letters, 1
        /// digits, 2 symbols), and shiftTime holds the TickCount at which shift was last turned on.
        /// </summary>
        bool shiftActive;
        string[][] keyboardPages;
        int currentPage;
        int shiftTime;

        /// <summary>
        /// Set true when shift is turned on, and set false by a later shift press while shift is
        /// active.
        /// </summary>
        public bool first = true;


      

        /// <summary>
        /// Must run before init, because every draw call uses the key rectangles and image panels
        /// built here. The enter key spans rows 1 and 2, from 64 to 185. Each image panel is 3
        /// pixels larger than its key in both directions, so it frames the key's inset text area.
        /// </summary>
        public GUIKeyboard(GUIController gCtrl) : base(gCtrl)
        {
            escKey.x = 710; escKey.y = 1; escKey.w = 84; escKey.h = KEY_H;
            enterKey.x = 710; enterKey.y = 64; enterKey.w = 84; enterKey.h = 121;
            backKey.x = 616; backKey.y = keyYByRow(0); backKey.w = KEY_W_2; backKey.h = KEY_H;
            spaceKey.x = 524; spaceKey.y = keyYByRow(2); spaceKey.w = KEY_W_3; spaceKey.h = KEY_H;
            numKey.x = 585; numKey.y = keyYByRow(1); numKey.w = KEY_W_2; numKey.h = KEY_H;
            shiftKey.x = 6; shiftKey.y = keyYByRow(2); shiftKey.w = KEY_W_2; shiftKey.h = KEY_H;
            symbKey.x = 56; symbKey.y = keyYByRow(1); symbKey.w = KEY_W_2; symbKey.h = KEY_H;
            
            keyboardPages = new string[N_PAGES][];
            keyboardPages[0] = page0;
            keyboardPages[1] = page1;
            keyboardPages[2] = page2;
            currentPage = 0;

            buttonBkg = new GUIPanel(gCtrl);
            // Created at 1100,100 with two frames and transparency, then hidden. Only its surface
            // ID is used later, as a picture source.
            buttonBkg.init("keyboard_key_?.png", 1100, 100, 1, KEY_W + 3, KEY_H + 3, 2, true, 0);
            buttonBkg.setVisible(false);
            buttonBkg.draw();

            buttonExit = new GUIPanel(gCtrl);
            buttonExit.init("keyboard_esc_?.png", 1100, 100, 1, escKey.w + 3, escKey.h + 3, 2, true, 0);
            buttonExit.setVisible(false);
            buttonExit.draw();

            buttonOk = new GUIPanel(gCtrl);
            buttonOk.init("keyboard_ok_?.png", 1100, 100, 1, enterKey.w + 3, enterKey.h + 3, 2, true, 0);
            buttonOk.setVisible(false);
            buttonOk.draw();

            buttonSpace = new GUIPanel(gCtrl);
            buttonSpace.init("keyboard_space_?.png", 1100, 100, 1, spaceKey.w + 3, spaceKey.h + 3, 2, true, 0);
            buttonSpace.setVisible(false);
            buttonSpace.draw();

            buttonShift = new GUIPanel(gCtrl);
            buttonShift.init("keyboard_shift_?.png", 1100, 100, 1, shiftKey.w + 3, shiftKey.h + 3, 2, true, 0);
            buttonShift.setVisible(false);
            buttonShift.draw();

            buttonSymb = new GUIPanel(gCtrl);
            buttonSymb.init("keyboard_num_?.png", 1100, 100, 1, symbKey.w + 3, symbKey.h + 3, 2, true, 0);
            buttonSymb.setVisible(false);
            buttonSymb.draw();

        }
        /// <summary>
        /// Creates the surface filled with keyBackground, subscribes the mouse-down handler, then
        /// paints all keys.
        /// </summary>
        public virtual void init(int x, int y, int z, byte display)
        {

            base.init(keyBackground, x, y, z, WIDTH, HEIGHT, display);
            this.enableMouseDownEvent();
            OnMouseDown += new MouseDownEventHandler(GUIKeyboard_OnMouseDown);
     
            drawAllKeys();
        }

        /// <summary>
        /// Top edge of row r; for r = 2 this is 1 + 2 × 63 = 127.
        /// </summary>
        int keyYByRow(int r)
        {
            return OFF_Y + r * ROWS_H;
        }


        /// <summary>
        /// Draws a key in its released look: the text always uses keyTextColor, and srcFrame is
        /// left unset. The label also selects the hidden panel that supplies the background
        /// picture, and any label that matches no special string, such as a single character, uses
        /// buttonBkg.
        /// </summary>
        void drawSingleKey(int x, int y, int w, int h, string text, uint backColor)
        {
            PictParam picRef = new PictParam();
            if (text.Equals(keyExitText))
            {
                picRef.srcID = (int)buttonExit.getID();
            }
            else if (text.Equals(keyOkText))
            {
                picRef.srcID = (int)buttonOk.getID();
            }
            else if (text.Equals(keySpaceText))
            {
                picRef.srcID = (int)buttonSpace.getID();
            }
            else if (text.Equals(keyShiftText))
            {
                picRef.srcID = (int)buttonShift.getID();
            }
            else if (text.Equals(keyAlphaText) || text.Equals(keyNumText) || text.Equals(keySymbText) || text.Equals(keyBackText))
            {
                picRef.srcID = (int)buttonSymb.getID();
            }
        
            
            else
            {
                picRef.srcID = (int)buttonBkg.getID();
            }

            
            // x is shifted by the current frame index times totX, so drawing lands in that frame's
            // region of this surface. The text area is the key box shrunk by KEY_INSET_SZ on each
            // side: a 54×58 key gives 48×52.
            int textKey_x = getFrameNumber() * this.totX + x + KEY_INSET_SZ;
            int textKey_y =  y + KEY_INSET_SZ;
            int textKey_w = w - KEY_INSET_SZ * 2;
            int textKey_h = h - KEY_INSET_SZ * 2;


            TextParam text123 = new TextParam();
            text123 = new TextParam();
            text123.x = textKey_x + GraphicLib.getTextPosByAlign(GraphicLib.TEXT_ALIGN_CENTER , textKey_w,0);
            // Centres the text vertically. With a 52-pixel area and a font 40 high, the text
            // starts 6 pixels down.
            text123.y = textKey_y + (textKey_h - font.height) / 2;
            text123.wMax = textKey_w ;
            text123.txt = text;
            text123.align = GraphicLib.TEXT_ALIGN_CENTER;
            text123.txtCol = keyTextColor;
            text123.bkgCol = backColor;
            text123.font= font;
            
        
            RectParam rect_key = new RectParam();
            rect_key.x = textKey_x;
            rect_key.y = textKey_y;
            
            // The picture goes at the key's outer corner, shifted one more pixel left, so the
            // 3-pixel-larger image surrounds the inset area.
            picRef.x = textKey_x - KEY_INSET_SZ - 1;
            picRef.y = textKey_y - KEY_INSET_SZ;
            
            rect_key.w = textKey_w;
            rect_key.h = textKey_h; 
            rect_key.color = keyBackground;
            // Draws the picture, the filled rectangle and the centred text on this panel's surface
            // in a single call.
            graphic.drawTextRefillRect(id, text123, rect_key, picRef);
        }

        /// <summary>
        /// Same as the overload above, except the source frame is given. Frame 0 draws with
        /// keyTextColor and any other frame with keyTextColorSel. Press handling calls this with 1
        /// and then with 0.
        /// </summary>
        void drawSingleKey(int x, int y, int w, int h, string text, uint backColor, int frame)
        {            
            PictParam picRef = new PictParam();
            if (text.Equals(keyExitText))
            {
                picRef.srcID = (int)buttonExit.getID();
            }
            else if (text.Equals(keyOkText))
            {
                picRef.srcID = (int)buttonOk.getID();
            }
            else if (text.Equals(keySpaceText))
            {
                picRef.srcID = (int)buttonSpace.getID();
            }
            else if (text.Equals(keyShiftText))
            {
                picRef.srcID = (int)buttonShift.getID();
            }
            else if (text.Equals(keyAlphaText) || text.Equals(keyNumText) || text.Equals(keySymbText) || text.Equals(keyBackText))
            {
                picRef.srcID = (int)buttonSymb.getID();
            }
            else
            {
                picRef.srcID = (int)buttonBkg.getID();
            }
            picRef.srcFrame = frame;



            int textKey_x = getFrameNumber() * this.totX + x + KEY_INSET_SZ;
            int textKey_y = y + KEY_INSET_SZ;
            int textKey_w = w - KEY_INSET_SZ * 2;
            int textKey_h = h - KEY_INSET_SZ * 2;

            TextParam text_param_ = new TextParam();
            text_param_ = new TextParam();
            text_param_.x = textKey_x + GraphicLib.getTextPosByAlign(GraphicLib.TEXT_ALIGN_CENTER, textKey_w, 0);
            text_param_.y = textKey_y + (textKey_h - font.height) / 2;
            text_param_.wMax = textKey_w ;
            text_param_.txt = text;
            text_param_.align = GraphicLib.TEXT_ALIGN_CENTER;

            if (frame == 0)
            {
                text_param_.txtCol = keyTextColor;
            }
            else
            {
                text_param_.txtCol = keyTextColorSel;
            }
            
            text_param_.bkgCol = backColor;
            text_param_.font = font;
           
            RectParam rect_key = new RectParam();
            rect_key.x = textKey_x;
            rect_key.y = textKey_y;
            picRef.x = textKey_x - KEY_INSET_SZ - 1;
            picRef.y = textKey_y - KEY_INSET_SZ;
            
            rect_key.w = textKey_w;
            rect_key.h = textKey_h;
            rect_key.color = keyBackground;

           graphic.drawTextRefillRect(id, text_param_, rect_key, picRef);
        }


        /// <summary>
        /// The shift key's background colour follows shiftActive. The key is repainted by shift and
        /// switchShiftMode whenever the state changes.
        /// </summary>
        void drawShiftKey()
        {
            if (shiftActive)
            {
                drawSingleKey(shiftKey.x, shiftKey.y, shiftKey.w, shiftKey.h, keyShiftText, keyBackColor_enter);
            }
            else
            {
                drawSingleKey(shiftKey.x, shiftKey.y, shiftKey.w, shiftKey.h, keyShiftText, keyBackColor);
            }
        }
        /// <summary>
        /// The row-1 page key reads '123' on the letter page. On either other page it reads 'abc'
        /// and returns to letters.
        /// </summary>
        void drawNumAlphKey()
        {
            if (currentPage == 0)
            {
                drawSingleKey(numKey.x, numKey.y, numKey.w, numKey.h, keyNumText, keyBackColor);
            }
            else
            {
                // The 'abc' key is drawn 10 pixels left of the '123' key; click tests add the
                // same 10.
                drawSingleKey(numKey.x - 10, numKey.y, numKey.w, numKey.h, keyAlphaText, keyBackColor);
            }
        }
        /// <summary>
        /// Drawn only on pages 1 and 2, where it switches between digits and symbols. On page 0
        /// this area keeps the cleared background.
        /// </summary>
        void drawSymbNumKey()
        {
            if (currentPage == 1)
            {
                drawSingleKey(symbKey.x, symbKey.y, symbKey.w, symbKey.h, keySymbText, keyBackColor);
            }
            else if (currentPage == 2)
            {
                drawSingleKey(symbKey.x, symbKey.y, symbKey.w, symbKey.h, keyNumText, keyBackColor);             
            }
        }

        /// <summary>
        /// Clears the whole 800×190 surface first, so keys from the previous page or shift state do
        /// not linger. It then draws the special keys and the three rows; setKeyboardPage relies on
        /// this for a full repaint.
        /// </summary>
        public void drawAllKeys()
        {
            RectParam rect;
            rect.x = 0;
            rect.y = 0;
            rect.w = WIDTH;
            rect.h = HEIGHT;
            rect.color = keyBackground;
            graphic.refillRect(this.id, rect);
            
            drawSingleKey(escKey.x, escKey.y,escKey.w, escKey.h, keyExitText, keyBackColor_esc);
            drawSingleKey(enterKey.x, enterKey.y, enterKey.w, enterKey.h, keyOkText, keyBackColor_enter);
            drawSingleKey(spaceKey.x, spaceKey.y, spaceKey.w, spaceKey.h, keySpaceText, keyBackColor);
            drawSingleKey(backKey.x, backKey.y, backKey.w, backKey.h, keyBackText, keyBackColor);
            drawShiftKey();
            drawNumAlphKey();
            drawSymbNumKey();
            drawRowKeys(0);
            drawRowKeys(1);
            drawRowKeys(2);
        }

        

        /// <summary>
        /// Keys in row r start at getRowStartOffset(r) and step 61 pixels. On page 0, row 2 starts
        /// at 96, so its fourth key sits at 96 + 3 × 61 = 279.
        /// </summary>
        void drawRowKeys(int r)
        {
            int offX = getRowStartOffset(r);
            string text = getRowChars(r);
            for (int i = 0; i < text.Length; i++)
            {
                char chr = text[i];
                int x = offX + (i * 61);
                int y = keyYByRow(r);
                drawSingleKey(x, y, KEY_W, KEY_H, chr.ToString(), keyBackColor);
            }


        }

        /// <summary>
        /// Returns the visible characters of row r on the current page, lowercased unless shift is
        /// on. Rows outside 0–2 give an empty string, which draws nothing and matches no key.
        /// </summary>
        string getRowChars(int r)
        {
            string ret = "";

            if (r >= 0 && r < 3)
            {
                ret = keyboardPages[currentPage][r];
                if (!shiftActive)
                {
                    ret =ret.ToLower();
                }
            }


            return ret;
        }

        /// <summary>
        /// Left edge of the first key in each row. On the letter page row 1 starts at 36; on the
        /// other pages it starts at 146, leaving room for the symbol key at x 56. Any other row
        /// gives 0.
        /// </summary>
        int getRowStartOffset(int r)
        {
            if (currentPage == 0)
            {
                switch (r)
                {
                    case 0: return 6;
                    case 1: return 36;
                    case 2: return 96;
                }
            }
            else
            {
                switch (r)
                {
                    case 0: return 6;
                    case 1: return 146;
                    case 2: return 96;
                }
            }
            return 0;
           
        }

        /// <summary>
        /// Maps x to a key index by integer division. On page 0, row 1 starts at 36, so x = 100
        /// gives (100 − 36) / 61 = 1, the 's' key at qx = 97. A click in the 7-pixel gap counts as
        /// the key to its left. An index past the row end returns false, so special keys are tested
        /// next. y is not used here.
        /// </summary>
        bool checkKeyByRow(int row, int x, int y)
        {
            int off = getRowStartOffset(row);
            if (x > off)
            {
                int r = (x - off) / 61;
                int qx = r * 61 + off;
                string s = getRowChars(row);
                if (r >= 0 && r < s.Length)
                {
                    char c = s[r];
                    // ROWS_H * row + 1 equals keyYByRow(row) because OFF_Y is 1. The 100 ms sleep
                    // between the pressed and released drawings runs on the thread that raised the
                    // mouse event.
                    drawSingleKey(qx, ROWS_H * row + 1, KEY_W, KEY_H, "" + c, keyBackColor, 1);
                    cf(this, c);
                    Thread.Sleep(100);
                    string lowerChar;
                    if (shiftActive)
                      lowerChar= c.ToString().ToUpper();
                    else
                        lowerChar = c.ToString().ToLower();
                    drawSingleKey(qx, ROWS_H * row + 1, KEY_W, KEY_H, "" + lowerChar, keyBackColor, 0);

                    return true;
                }
            }
            return false;


        }

        /// <summary>
        /// Inclusive hit test against the key rectangle. On a hit the key is drawn pressed and
        /// then, after 100 ms, usually drawn released.
        /// </summary>
        bool checkSpecKey(SpecKey key, int x, int y, string s)
        {
            if (x >= key.x && y >= key.y && x <= (key.x + key.w) && y <= (key.y + key.h))
            {
                if (s.Equals("abc"))
                {
                    key.x = key.x - 10; //il testo e la box a sx
                }
                drawSingleKey(key.x, key.y, key.w, key.h, s, keyBackColor, 1);

                // The released redraw is skipped only when s is empty and shiftTime is less than
                // 300 ms old; every other key is always redrawn released.
                if (System.Environment.TickCount - shiftTime > 300 || !s.Equals(""))
                {
                    Thread.Sleep(100);
                    drawSingleKey(key.x, key.y, key.w, key.h, s, keyBackColor, 0);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// The row comes from y: y from 1 to 63 gives row 0, and 64 to 126 gives row 1. Special
        /// keys are tried only when no character key matched, and they are tried in this order, so
        /// the first rectangle hit wins.
        /// </summary>
        private void GUIKeyboard_OnMouseDown(object sender, int x, int y)
        {
            int row = (y - OFF_Y) / ROWS_H;
            if (!checkKeyByRow(row, x, y))
            {
                if (checkSpecKey(enterKey, x, y, keyOkText))
                {
                    cf(this, '\r');

                }
                else if (checkSpecKey(escKey, x, y, keyExitText))
                {
                    cf(this, (char)(27));

                }
                else if (checkSpecKey(backKey, x, y, keyBackText))
                {
                    cf(this, (char)(8));


                }
                else if (checkSpecKey(spaceKey, x, y, keySpaceText))
                {
                    cf(this, (char)(32));

                }
                else if (checkSpecKey(shiftKey, x, y, keyShiftText))
                {

                    // A shift press while shift is on turns it off only when more than 300 ms have
                    // passed since shift was turned on. A quicker second press leaves shift on.
                    if (shiftActive)
                    {

                        first = false;
                        if (System.Environment.TickCount - shiftTime > 300)
                        {
                            //switch
                            shift(false);
                        }
                    }
                    else
                    {//switch
                        shift(true);

                        first = true;
                        shiftTime = System.Environment.TickCount;


                    }

                }
                else if(checkSpecKey(numKey, (currentPage==0)? x :x+10, y, (currentPage == 0) ? keyNumText : keyAlphaText))
                {
                    // The 'abc' key is tested with x moved 10 to the right, which moves its hit
                    // area 10 to the left to match the drawing. For example, a click at 580 is
                    // tested as 590, which lies inside 585–665.
                    if (currentPage == 0)
                    {
                        setKeyboardPage(1);
                    }
                    else
                    {
                        setKeyboardPage(0);
                    }
                   

                }
                else if (currentPage ==1 || currentPage==2)
                {
                    // The symbol key exists only on pages 1 and 2, and pressing it toggles between
                    // them.
                    if (checkSpecKey(symbKey, x, y, (currentPage == 1) ? keyNumText : keySymbText))
                    {
                        if (currentPage == 1)
                        {
                            setKeyboardPage(2);
                        }
                        else
                        {
                            setKeyboardPage(1);
                        }
                    }

                }
            }

        }
        /// <summary>
        /// Toggles shift, then repaints the shift key and the rows. The page keys and the other
        /// special keys do not depend on shift, so they are left alone.
        /// </summary>
        void switchShiftMode()
        {
            this.shiftActive = !shiftActive;


            drawShiftKey();
            drawRowKeys(0);
            drawRowKeys(1);
            drawRowKeys(2);
        }
        /// <summary>
        /// Sets shift to the given value instead of toggling it, then repaints the same keys as
        /// switchShiftMode.
        /// </summary>
        public void shift(bool s)
        {
            this.shiftActive = s;


            drawShiftKey();
            drawRowKeys(0);
            drawRowKeys(1);
            drawRowKeys(2);
        }

        /// <summary>
        /// Any value other than 0, 1 or 2 is ignored, leaving the page and the display unchanged.
        /// </summary>
        public void setKeyboardPage(int page)
        {
            if (page == 0)
            {
                currentPage = 0;
                drawAllKeys();
            }
            else if (page == 1)
            {

                currentPage = 1;
                drawAllKeys();
            }
            else if (page == 2)
            {
                currentPage = 2;
                drawAllKeys();

            }
        }
       

    }
}
