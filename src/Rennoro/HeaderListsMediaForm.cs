/*
 * Builds and runs a 38-pixel header bar for the media browser. The bar has a back button, a title
 * label, and one of two button sets: a slideshow set (Start/Stop, the lyrics toggle, and the
 * time-per-slide and transition fields) or an add set (Add to slide, Add to Song).
 * initializeComponents creates every widget hidden. show, reached through showComponents and
 * hideComponents, copies values from the Slideshow given to setSlideshow, shows the chosen set and
 * connects or disconnects the mouse handlers. Tapping a field focuses its value label; scroll,
 * escPressed and enterPressed then change the duration, drive the transition combobox or drop the
 * focus. setHalfScreen and setFullScreen move the whole bar between two heights.
 */
using System;
using GUI;
using static Rennoro.PanelTouch;

namespace Rennoro 
{
    /// <summary>
    /// Button actions go to Program.browserMediaForm and Program.tvOutView. Key codes from
    /// pressNewPList and pressSelectAll leave through the KeyHit event. The slideshow settings
    /// shown and edited here are read from and written to the Slideshow set with setSlideshow.
    /// </summary>
    class HeaderListsMediaForm : GUIView
    {

        /// <summary>
        /// Altezza tutta la barra
        /// </summary>
        public const int HEIGHT = 38;

        private GUIButton guiBottonNew;
        private GUIButton guiBottonAdd;
        private GUIButton guiBottonAuto;
        
        private GUIButton guiBottonSong; 
        private GUILabel guiTextHeader;
        private GUILabel labelAuto_val;
        private GUILabel labelAuto;
        private GUILabel labTime;
        private GUILabel labTime_val;
        private GUILabel labTrans;
        private GUILabel labTrans_val;
        private GUILabel labTrans_click;
        private GUILabel labFocussed;
        private GUIPanel bkgBtnNew;
        private GUIPanel bkgBtnAuto;
        /// <summary>
        /// Text colour of a value label without focus; label_OnMouseDown, escPressed and
        /// enterPressed restore it when focus moves or is dropped.
        /// </summary>
        private uint foreColor_field = GraphicLib.RGB(27, 24, 54);
        /// <summary>
        /// Text colour that label_OnMouseDown gives to the value label that has focus, so the user
        /// sees which field scroll will act on.
        /// </summary>
        private uint foreColor_field_sel = 16732672u;
        /// <summary>
        /// One combobox shared by the transition field. label_OnMouseDown refills and opens it each
        /// time, and escPressed, show and the screen-switch methods close it.
        /// </summary>
        private ComboboxView combobox;
        private GUIButton guiBackButton;

        /// <summary>
        /// Top of the bar used by every position helper. It starts at 241 until setHalfScreen or
        /// setFullScreen replaces it with yLow or yHigh.
        /// </summary>
        private int y0 = 241;
        private int x0;
        private int yHigh;
        private int yLow;
        /// <summary>
        /// Z level passed to init for every widget of the bar.
        /// </summary>
        private int zLevelList = 1;

        private int OFF_Y = 3;
        private int wTextHeader = 195;
        private int hTextHeader = 24;
        private int wBack = 36;
        private int hBack = 31;
        private int wNew = 107;
        private int hNew = 31;
        private int wAuto = 24;
        private int hAuto = 26;
        
        private int fontHeight = 24;
        private int OFF_X = 0 ;
        /// <summary>
        /// Chooses which button set show makes visible when the bar appears: true gives the
        /// slideshow set, false gives the add set. Only showSlideButtons sets it.
        /// </summary>
        private bool buttVisible;

        private Slideshow slideshow;
        /// <summary>
        /// Whether show last ran with true. show only makes changes when the requested mode differs
        /// from this flag, so each handler is added once and removed once.
        /// </summary>
        private bool visible;
        //translations
        private string[] vetTrans;

        public HeaderListsMediaForm(GUIController gCtrl, int x, int yl, int yh, GUIPanel bkgBtnNew, GUIPanel bkgBtnAuto)
            : base(gCtrl)
        {
            
            // The position and background fields are set before initializeComponents runs, because
            // xPosText and the other helpers read x0, and the buttons are built on bkgBtnNew and
            // bkgBtnAuto.
            x0 = x;
            yHigh = yh;
            yLow = yl;
            this.bkgBtnNew = bkgBtnNew;
            this.bkgBtnAuto = bkgBtnAuto;
            
            initializeComponents();
            //translations intialization
            vetTrans = new string[3];
            // These are the untranslated keys. transListAtIndex passes each one through
            // Program.translate when the combobox asks for it, and labTrans_val shows the same
            // English words.
            vetTrans[0] = "Fade"; //il traducibile va nella cella 0
            vetTrans[1] = "Scroll";
            vetTrans[2] = "None";
        }

        /// <summary>
        /// Creates every widget at its starting place with visibility off. Nothing shows and no
        /// mouse handler is connected until show(true) runs. Each widget is also registered with
        /// Program.help under a help key.
        /// </summary>
        protected override void initializeComponents()
        {
            //sfondo
            GUIPanel bkgBack = Program.getBackBtnBkg();

            uint bkgBtnColor = 11119017; //bkgGray
            
           

            //bottone di back (chiusura)
            guiBackButton = new GUIButton(gui);
            // The back button sits at x0 + 5; with hBack = 31, yPos gives it y0 + 3 + 3.
            guiBackButton.init(bkgBack, xPosBackBtn(), yPos(hBack), zLevelList, 0);
            guiBackButton.setBackColor(bkgBtnColor);
            guiBackButton.setText("");
            guiBackButton.setState(GUIButton.States.DEFAULT);
            guiBackButton.setVisible(false);
            guiBackButton.draw();
            Program.help.add(guiBackButton, "backdir");


            //barra titolo della directory
            guiTextHeader = new GUILabel(gui);
            guiTextHeader.setBackColor(GUI.GraphicLib.RGB(255, 255, 255)); //con white matte borderò  meglio
            // The title starts 40 pixels right of the text column and is 300 pixels wide (195 +
            // 105). setHalfHeader, setFullHeader, show and showSlideButtons resize it later.
            guiTextHeader.init("", xPosText() + 40, yPos(hTextHeader), zLevelList, wTextHeader + 105, hTextHeader, 0);
            guiTextHeader.setTextColor(GraphicLib.RGB(47, 48, 65));
            guiTextHeader.setTextFont(new GL_Font("TitilliumMaps26L-750wt", fontHeight));
            guiTextHeader.setHorizAlign(0);
            guiTextHeader.setVisible(false);
            guiTextHeader.draw();
            // translate is switched off because the title shows a directory name, which is not a
            // key for Program.translate.
            guiTextHeader.translate = false;
            Program.help.add(guiTextHeader, "directorybar");
            
            //bottone di add
            guiBottonAdd = new GUIButton(gui);
            // The Add button and the Start/Stop button get the same x from xPosAddBtn and
            // xPosNewBtn. They share one place, and every call in this class that shows one of
            // them hides the other.
            guiBottonAdd.init(bkgBtnNew, xPosAddBtn(), yPos(hNew)-1, zLevelList, 0);
            guiBottonAdd.setBackColor(bkgBtnColor);
            
            guiBottonAdd.setText("Add to slide");
            guiBottonAdd.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            guiBottonAdd.setTextColorForState(1775670u, GUIButton.States.DEFAULT);
            guiBottonAdd.setTextColorForState(16777215u, GUIButton.States.SELECTED);
            guiBottonAdd.setTextColorForState(8487297u, GUIButton.States.DISABLED);
            guiBottonAdd.setHorizAlign(6);
            guiBottonAdd.setState(GUIButton.States.DEFAULT);
            guiBottonAdd.setVisible(false);
            guiBottonAdd.draw();
            Program.help.add(guiBottonAdd, "addtoslide");
            //bottone di start/Stop
            guiBottonNew = new GUIButton(gui);
            guiBottonNew.init(Program.getSlidePlayBtnBkg(), xPosNewBtn(), yPos(hNew)-1, zLevelList, 0);
            guiBottonNew.setBackColor(bkgBtnColor);
            guiBottonNew.setText("Start");
            guiBottonNew.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            guiBottonNew.setTextColorForState(1775670u, GUIButton.States.DEFAULT);
            guiBottonNew.setTextColorForState(1775670u, GUIButton.States.SELECTED);
            guiBottonNew.setTextColorForState(16777215u, GUIButton.States.DISABLED);
            // The Start/Stop caption is left-aligned with a 10-pixel offset.
            // guiBottonNew_OnMouseDown and togglePlaySlideButton read this caption as the play
            // state, so its text must stay "Start" or "Stop".
            guiBottonNew.setTextOffsetX(10);
            guiBottonNew.setHorizAlign(0);
            guiBottonNew.setState(GUIButton.States.DEFAULT);
            guiBottonNew.setVisible(false);
            guiBottonNew.draw();
            Program.help.add(guiBottonNew, "playslide");
            //bottone di add to Song
            guiBottonSong = new GUIButton(gui);
            // Add to Song is placed 55 pixels left of the lyrics toggle, at x0 + 365. It is shown
            // together with the Add button, not with the slideshow set.
            guiBottonSong.init(bkgBtnNew, xPosAutoBtn() - 55, yPos(hNew) - 1, zLevelList, 0);
            guiBottonSong.setBackColor(bkgBtnColor);
            guiBottonSong.setText("Add to Song");
            guiBottonSong.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            guiBottonSong.setTextColorForState(1775670u, GUIButton.States.DEFAULT);
            guiBottonSong.setTextColorForState(16777215u, GUIButton.States.SELECTED);
            guiBottonSong.setTextColorForState(8487297u, GUIButton.States.DISABLED);
            guiBottonSong.setHorizAlign(6);
            guiBottonSong.setState(GUIButton.States.DEFAULT);
            guiBottonSong.setVisible(false);
            guiBottonSong.draw();
            Program.help.add(guiBottonSong, "AddtoSong");
            //bottone di autoplay
            guiBottonAuto = new GUIButton(gui);
            // The lyrics toggle sits 4 pixels lower than the other buttons (yPos + 3 against yPos
            // - 1). Its SELECTED or DEFAULT state mirrors slideshow.getTextallowed(), which
            // labelAuto_val repeats as "yes" or "no".
            guiBottonAuto.init(bkgBtnAuto, xPosAutoBtn(), yPos(hNew)+3, zLevelList, 0);
            guiBottonAuto.setText("");
            guiBottonAuto.setBackColor(bkgBtnColor);
            guiBottonAuto.setTextColorForState(1775670u, GUIButton.States.DEFAULT);
            guiBottonAuto.setTextColorForState(16777215u, GUIButton.States.SELECTED);
            guiBottonAuto.setTextColorForState(8487297u, GUIButton.States.DISABLED);
            guiBottonAuto.setHorizAlign(6);
            guiBottonAuto.setState(GUIButton.States.DEFAULT);
            guiBottonAuto.setVisible(false);
           
            guiBottonAuto.draw();
            Program.help.add(guiBottonAuto, "autoplaylist");

            //label del bottone di autoplay
            labelAuto = new GUILabel(gui);
            labelAuto.setBackColor(bkgBtnColor);
            labelAuto.setTextColor(1775670u);
            labelAuto.init("Lyrics", xPosAutoBtn() - 95, yPos(hNew) + 3, zLevelList, 45, 25, 0);
            labelAuto.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            labelAuto.setVisible(false);
           
            labelAuto.draw();
            Program.help.add(labelAuto, "autoplaylist_lyrics");
            //start setup dello Slideshow
            uint fBkgColor = 16777215u;
            uint fTextColor = 1775670u;
            //label for Duration
            labTime = new GUILabel(gui);
            labTime.setBackColor(bkgBtnColor);
            labTime.setTextColor(1775670u);
            // The "Time/Slide" caption. A tap on it is sent to labTime_val by label_OnMouseDown,
            // so the caption and the value act as one field.
            labTime.init("Time/Slide", xPosText(), yPos(hTextHeader), zLevelList, 85, hTextHeader, 0);
            labTime.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            labTime.setVisible(false);
            labTime.draw();
            Program.help.add(labTime, "Time/Slide");
            //label for transition
            labTrans = new GUILabel(gui);
            labTrans.setBackColor(bkgBtnColor);
            labTrans.setTextColor(1775670u);
            labTrans.init("Transition", xPosText() + 124, yPos(hTextHeader), zLevelList, 85, hTextHeader, 0);
            labTrans.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            labTrans.setVisible(false);
            labTrans.draw();
            Program.help.add(labTime, "bpmmk");
            //edit field duration
            labTime_val = new GUILabel(gui);
            labTime_val.setBackColor(fBkgColor);
            labTime_val.setTextColor(fTextColor);
            // The duration value. "1:00" is only the starting text: show and scroll rewrite it as
            // minutes:seconds from slideshow.getDuration(), and it is the label scroll acts on
            // when it has focus.
            labTime_val.init("1:00", xPosText() +90, yPos(hTextHeader)-2, zLevelList, 50, hTextHeader-5, 0);
            labTime_val.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            labTime_val.setHorizAlign(6);
            labTime_val.setVisible(false);
            labTime_val.draw();
            labTime_val.translate = false;
            Program.help.add(labTime_val, "bpmmk");
            //edit field transition
            labTrans_val = new GUILabel(gui);
            labTrans_val.setBackColor(fBkgColor);
            labTrans_val.setTextColor(fTextColor);
            // The transition value starts as "Fade". It is rewritten from
            // slideshow.getTransition() in show and from the combobox choice in
            // transSelectedFromCombobox.
            labTrans_val.init("Fade", xPosText() +90, yPos(hTextHeader)-2, zLevelList, 72, hTextHeader - 5, 0);
            labTrans_val.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            labTrans_val.setHorizAlign(6);
            labTrans_val.setVisible(false);
            labTrans_val.draw();
            labTrans_val.translate = false;
            Program.help.add(labTime_val, "bpmmk");
            // An empty label laid over the right end of the transition field, with its touch area
            // widened by 5 pixels each way. A tap on it counts as a tap on labTrans_val, and its
            // right edge sets where the combobox ends.
            labTrans_click = new GUILabel(gui);
            labTrans_click.setBackColor(0xFF000000);
            labTrans_click.setTextColor(fTextColor);
            labTrans_click.init("", xPosText() + 90, yPos(hTextHeader) - 2, zLevelList, 25, hTextHeader - 5, 0);
            labTrans_click.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            labTrans_click.setHorizAlign(6);
            labTrans_click.setVisible(false);
            labTrans_click.extendTouchArea(5, 5);
            labTrans_click.draw();
            labTrans_click.translate = false;
            Program.help.add(labTime_val, "bpmmk");
            combobox = new ComboboxView(gui);
            

            //label del valore di autoplay
            labelAuto_val = new GUILabel(gui);
            labelAuto_val.setBackColor(bkgBtnColor);
            labelAuto_val.setTextColor(1775670u);
            // Shows "yes" or "no" for the lyrics toggle, 30 pixels right of the toggle button.
            labelAuto_val.init("yes", xPosAutoBtn()+30, yPos(hNew)+3, zLevelList, 30, 25, 0);
            labelAuto_val.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            labelAuto_val.setVisible(false);   
            labelAuto_val.draw();
        }


        /// <summary>
        /// Calcola pos y
        /// </summary>
        /// <returns></returns>
        private int yPos(int h)
        {
            // Centres a widget of height h in the bar using integer division. With y0 = 241 and
            // OFF_Y = 3: h = 31 gives 241 + 3 + 3 = 247, and h = 24 gives off = 7 and 251.
            int off = (HEIGHT - h) / 2;
            return y0 + OFF_Y + off;
        }

        private int xPosBackBtn()
        {
            return (x0 + OFF_X + 5);
        }

        private int xPosNewBtn()
        {
            // Both of the next two helpers give x0 + w - 107 - 5, where w depends on
            // FilterBarForm.WIDTH, so the Start/Stop and Add buttons always land at the same x.
            int w = 800 - (FilterBarForm.WIDTH + 121); //ogni sinistro dipende l'uno dall'altro
            int pos = x0 + w - wNew - 5;
            return pos;
        }
        private int xPosAddBtn()
        {
            int w = 800 - (FilterBarForm.WIDTH + 121); //ogni sinistro dipende l'uno dall'altro
            int pos = x0 + w - wNew - 5;
            return pos;
        }
        private int xPosAutoBtn()
        {
            int w = FilterBarForm.WIDTH;
            // A fixed 420-pixel offset from x0. The lyrics toggle, its labels and Add to Song are
            // placed relative to this value.
            return x0 + 420;
        }  


        private int xPosText()
        {
            // The text column starts 12 pixels right of x0. The title and the field labels are
            // placed relative to it.
            return (x0 + OFF_X + 12);
        }

        public void changeBackColor(uint color)
        {
            // Only the Add button's background changes. The other widgets keep bkgBtnColor.
            guiBottonAdd.setBackColor(color);
            guiBottonAdd.draw();
        }


        /** EVENTO KEYHIT **/
        public event touchEventHandler KeyHit;
        /// <summary>
        /// Records the key and the current Environment.TickCount with RennoroKeyLogger before
        /// raising KeyHit. The key is logged even when no handler is subscribed.
        /// </summary>
        protected virtual void OnKeyHit(virtualKey code)
        {
            RennoroKeyLogger.AddLogKey(code, Environment.TickCount);
            virtualKeybEventArgs e = new virtualKeybEventArgs(code);
            if (KeyHit != null)
                KeyHit(this, e);
        }
        /** END EVENTO KEYHIT **/


        /// <summary>
        /// Metodo delegato della lista del combobox
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private object transListAtIndex(int i)
        {
            // Item delegate for the combobox. Index i must be within vetTrans, which setItemsCount
            // in label_OnMouseDown guarantees with vetTrans.Length; the entry is translated each
            // time it is drawn.
            return Program.translate(vetTrans[i]);
        }


        public void setSlideshow(Slideshow s)
        {
            // Must be called before the bar is shown or any slideshow control is used. show,
            // scroll and the lyrics handler all read this field without a null check.
            slideshow = s;
        }
       
        public void setHalfHeader()
        {
            // Narrows the title to 195 pixels; setFullHeader widens it to 355 (195 + 160).
            guiTextHeader.setSize(wTextHeader, hTextHeader);
            guiTextHeader.draw();
        }

        public void setFullHeader()
        {
            guiTextHeader.setSize(wTextHeader + 160, hTextHeader);
            guiTextHeader.draw();
        }
        /// <summary>
        /// Runs in three steps. First it copies the lyrics flag, the duration and the transition
        /// from the slideshow into their labels on every call, even when the mode does not change.
        /// Then, only when visibility actually changes, it switches the widgets and adds or removes
        /// the handlers. Last, it drops any field focus, closes the combobox and redraws
        /// everything.
        /// </summary>
        private void show(bool mode)
        {
                //qui setto il valore del bottone autoplay
                if (slideshow.getTextallowed())
                {
                    guiBottonAuto.setState(GUIButton.States.SELECTED);
                    labelAuto_val.setText("yes");
                }
                else
                {
                    guiBottonAuto.setState(GUIButton.States.DEFAULT);
                    labelAuto_val.setText("no");
                }
                //setto il valore di durata
                labTime_val.setText(slideshow.getDuration() / 60 + ":" + String.Format("{0:00}", slideshow.getDuration() % 60));
                //setto il valore della transition
                Slideshow.Transition t = slideshow.getTransition();
                // A transition value outside these three cases leaves labTrans_val with its
                // previous text.
                switch (t)
                {
                    case Slideshow.Transition.FADE:
                        labTrans_val.setText("Fade");
                        break;
                    case Slideshow.Transition.SCROLL:
                        labTrans_val.setText("Scroll");
                        break;
                    case Slideshow.Transition.NONE:
                        labTrans_val.setText("None");
                        break;
                
                }

            

                

            // Showing uses buttVisible to pick the set. With true, the title is 195 wide next to
            // the slideshow controls; with false, it is 400 wide (195 + 205) and the Add and Add
            // to Song buttons appear. The title and the back button are always shown.
            if (mode && !visible)
            {
                visible = mode;
                guiBottonNew.setVisible(buttVisible);
                guiBottonAuto.setVisible(buttVisible);
                labelAuto.setVisible(buttVisible);
                labelAuto_val.setVisible(buttVisible);
                labTime.setVisible(buttVisible);
                labTime_val.setVisible(buttVisible);
                guiTextHeader.setSize(buttVisible ? wTextHeader  : wTextHeader + 205, guiTextHeader.getCurH());
                guiBottonAdd.setVisible(!buttVisible);
                guiBottonSong.setVisible(!buttVisible);
                
                guiTextHeader.setVisible(true);
                   guiBackButton.setVisible(true);
                
                guiBottonNew.enableMouseDownEvent();
                // Each handler is added only in this branch, which runs once per hidden-to-shown
                // change, so a handler never fires twice for one press.
                guiBottonNew.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiBottonNew_OnMouseDown);
                guiBottonAuto.enableMouseDownEvent();
                guiBottonAuto.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiBottonAuto_OnMouseDown);
                guiBottonAdd.enableMouseDownEvent();
                guiBottonAdd.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiBottonAdd_OnMouseDown);
                guiBottonSong.enableMouseDownEvent();
                guiBottonSong.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiBottonSong_OnMouseDown);
                labTime.enableMouseDownEvent();
                labTime.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labTime_val.enableMouseDownEvent();
                labTime_val.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labTrans.enableMouseDownEvent();
                labTrans.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labTrans_val.enableMouseDownEvent();
                labTrans_val.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labTrans_click.enableMouseDownEvent();
                labTrans_click.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                guiBackButton.enableMouseDownEvent();
                guiBackButton.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiBackButton_OnMouseDown);
               
            }
            else if (!mode && visible)
            {
                // Hiding turns off every widget the bar showed. It removes the same handlers that
                // were added, so taps on hidden widgets reach no handler.
                visible = mode;
                guiBottonNew.setVisible(false);
                guiBottonAuto.setVisible(false);
                labelAuto.setVisible(false);
                labelAuto_val.setVisible(false);
                labTime.setVisible(false);
                labTime_val.setVisible(false);
                guiBottonAdd.setVisible(false);
                guiBottonSong.setVisible(false);
                labTime_val.setVisible(false);
                guiTextHeader.setVisible(false);
                guiBackButton.setVisible(false);
                
                guiBottonNew.disableMouseDownEvent();
                // Removing with a new delegate instance works because delegates to the same target
                // and method compare equal in .NET.
                guiBottonNew.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(guiBottonNew_OnMouseDown);
                guiBottonAuto.disableMouseDownEvent();
                guiBottonAuto.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(guiBottonAuto_OnMouseDown);
                guiBottonAdd.disableMouseDownEvent();
                guiBottonAdd.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(guiBottonAdd_OnMouseDown);
                guiBottonSong.disableMouseDownEvent();
                guiBottonSong.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(guiBottonSong_OnMouseDown);
                labTime.disableMouseDownEvent();
                labTime.OnMouseDown -= new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labTime_val.disableMouseDownEvent();
                labTime_val.OnMouseDown -= new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labTrans.disableMouseDownEvent();
                labTrans.OnMouseDown -= new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labTrans_val.disableMouseDownEvent();
                labTrans_val.OnMouseDown -= new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labTrans_click.disableMouseDownEvent();
                labTrans_click.OnMouseDown -= new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                guiBackButton.disableMouseDownEvent();
                guiBackButton.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(guiBackButton_OnMouseDown);
            
            }
            // Runs for both modes, so showing or hiding never leaves a focused field or an open
            // transition list behind.
            escPressed();//tolgo il combobox
            combobox.Hide();
            guiBottonNew.draw();
            guiBottonAuto.draw();
            guiBottonSong.draw();
            guiBottonAdd.draw();
            labelAuto.draw();
            labelAuto_val.draw();
            labTrans.draw();
            labTrans_val.draw();
            labTime.draw();
            labTime_val.draw();
            guiTextHeader.draw();
            guiBackButton.draw();
        
        }
       
      

        void guiBackButton_OnMouseDown(object sender, int x, int y)
        {
            // A disabled back button ignores taps; enableBackButton sets that state.
            if (guiBackButton.getState() != GUIButton.States.DISABLED)
            {
                this.pressBackButt();
            }
        }
        /// <summary>
        /// Logs a KBACK key, shows the button pressed, and closes the media browser's current level
        /// if that browser is visible. The state check below restores DEFAULT only if nothing
        /// changed the state during that call; if it was changed, for example to DISABLED through
        /// enableBackButton, the new state is kept. The 100 ms sleep blocks the calling thread so
        /// the pressed look can be seen.
        /// </summary>
        public void pressBackButt()
        {
            RennoroKeyLogger.AddLogKey(PanelTouch.virtualKey.KBACK, Environment.TickCount);
            guiBackButton.setState(GUIButton.States.SELECTED);
            guiBackButton.draw();

            if (Program.browserMediaForm.isVisible())
                Program.browserMediaForm.esc();

            //rimetto lo state di default
            if (guiBackButton.getState() == GUIButton.States.SELECTED)
            {
                System.Threading.Thread.Sleep(100);
                guiBackButton.setState(GUIButton.States.DEFAULT);
                guiBackButton.draw();
            }
        }

        protected override void showComponents()
        {
            show(true);
        }

        protected override void hideComponents()
        {
            show(false);
        }
        /// <summary>
        /// quando muovi con il wheel sul label 
        /// oppure con i tasi su e giu
        /// </summary>
        /// <param name="value"></param>
        public void scroll(int value)
        {
            // Only the duration field reacts to a value. It is clamped to 5–300 seconds: 298 + 5
            // stays at 300 and 7 - 5 becomes 5. The label is then rewritten in the same
            // minutes:seconds form.
            if (labFocussed == labTime_val)
            {
                if ((slideshow.getDuration() + value) < 5)
                {
                    slideshow.setDuration(5);
                }
                else if ((slideshow.getDuration() + value) > 300)
                {
                    slideshow.setDuration(300);
                }
                else
                {
                    slideshow.setDuration(slideshow.getDuration() + value);
                }
                labTime_val.setText(slideshow.getDuration() / 60 + ":" + String.Format("{0:00}", slideshow.getDuration() % 60));
                labTime_val.draw();
                
            }
            else if (combobox.isVisible())
            {//devo scorrere il combobox
                combobox.scroll(value);
            }

        }
        /// <summary>
        /// mostra solo il bottone di slide plya e quello di autoplaylist
        /// e il bottone di newplaylist
        /// </summary>
        /// <param name="value"></param>
        private void showSlideButtons(bool value)
        {
            // Remembers the choice in buttVisible and switches the two button sets at once. This
            // works even while the bar is hidden, because show only reapplies buttVisible the next
            // time the bar is shown. The title here becomes 145 pixels (195 - 50) with the
            // slideshow set and 300 (195 + 105) without it.
            escPressed();//chiudo la view degli label e combobox
            buttVisible = value;
            

            guiBottonNew.setVisible(value);
            guiBottonAdd.setVisible(!value);
            guiBottonSong.setVisible(!value);
            guiBottonAuto.setVisible(value);
            labelAuto.setVisible(value);
            labelAuto_val.setVisible(value);
            labTime.setVisible(value);
            labTime_val.setVisible(value);
            guiTextHeader.setSize(value ? wTextHeader - 50 : wTextHeader +105, guiTextHeader.getCurH());
            guiTextHeader.draw();
            guiBottonNew.draw();
            guiBottonAuto.draw();
            guiBottonSong.draw();
            guiBottonAdd.draw();
            labelAuto.draw();
            labelAuto_val.draw();
            labTime.draw();
            labTime_val.draw();
            

        }


        public void disableAddButton()
        {
            // Disables both add buttons. disableSongButton disables only Add to Song.
            guiBottonSong.setState(GUI.GUIButton.States.DISABLED);
            guiBottonSong.draw();
            guiBottonAdd.setState(GUI.GUIButton.States.DISABLED);
            guiBottonAdd.draw();
        }
        public void enableAddButton()
        {
            guiBottonSong.setState(GUI.GUIButton.States.DEFAULT);
            guiBottonSong.draw();
            guiBottonAdd.setState(GUI.GUIButton.States.DEFAULT);
            guiBottonAdd.draw();
        }

        public void disableSongButton()
        {
            guiBottonSong.setState(GUI.GUIButton.States.DISABLED);
            guiBottonSong.draw();
            
        }
        public void enableSongButton()
        {
            guiBottonSong.setState(GUI.GUIButton.States.DEFAULT);
            guiBottonSong.draw();   
        }
        

        public void ShowSlideButton()
        {
            showSlideButtons(true);
        }

        public void HideSlideButton()
        {
            showSlideButtons(false);
        }
        public void SetText(String s)
        {
            guiTextHeader.setText(s);
            guiTextHeader.draw();
        }
        public String GetText()
        {
            // Returns the title text as stored in the label; SetText draws it without translation,
            // because the label's translate flag is off.
            return guiTextHeader.getText();
        }
        /// <summary>
        /// setta questo colore al testo della header barra
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(uint color)
        {

            // Changes only the title's text colour; the field labels keep foreColor_field and
            // foreColor_field_sel.
            guiTextHeader.setTextColor(color);
            guiTextHeader.draw();
        }

       

        /// <summary>
        /// Differs from setFullScreen only in taking yLow as the bar top. Every widget is moved by
        /// calling the position helpers again with the new y0. Focus is dropped and the combobox is
        /// closed first, so it is not left open at the old place. After this, labTrans_val is at
        /// text column + 245 and labTrans_click ends at + 345, so the next combobox is 100 pixels
        /// wide.
        /// </summary>
        public void setHalfScreen()
        {
            y0 = yLow;
            escPressed();
            guiTextHeader.setPos(xPosText() + 40, yPos(hTextHeader) - 2);
            guiBottonNew.setPos(xPosNewBtn(), yPos(hNew));
            guiBottonAuto.setPos(xPosAutoBtn(), yPos(hNew) + 3);
            guiBottonAdd.setPos(xPosAddBtn(), yPos(hNew)-1);
            guiBottonSong.setPos(xPosAutoBtn() - 55, yPos(hNew) - 1);
            labelAuto.setPos(xPosAutoBtn() - 45, yPos(hNew) + 3);
            labelAuto_val.setPos(xPosAutoBtn() + 30, yPos(hNew) + 3);
            labTime.setPos(xPosText() + 200, yPos(hNew) + 3);
            labTrans.setPos(xPosText() + 155, yPos(hNew) + 3);
            labTime_val.setPos(xPosText() + 290, yPos(hNew) + 5);
            labTrans_val.setPos(xPosText() + 245, yPos(hNew) + 5);
            labTrans_click.setPos(xPosText() + 320, yPos(hNew) + 5);
            guiBackButton.setPos(xPosBackBtn(), yPos(hNew));
            combobox.Hide();
            guiBottonAdd.draw();
            guiTextHeader.draw();
            guiBottonNew.draw();
            guiBottonAuto.draw();
            guiBottonSong.draw();
            labelAuto.draw();
            labelAuto_val.draw();
            labTrans.draw();
            labTime.draw();
            labTrans_val.draw();
            labTime_val.draw();
            //draw label e combobox
            labTrans_click.draw();
            guiBackButton.draw();
        }

        public void setFullScreen()
        {
            // Same layout as setHalfScreen with yHigh as the bar top; the x offsets of all widgets
            // are the same in both methods.
            y0 = yHigh;
            escPressed();
            guiTextHeader.setPos(xPosText() + 40, yPos(hTextHeader) - 2);
            guiBottonNew.setPos(xPosNewBtn(), yPos(hNew));
            guiBottonAuto.setPos(xPosAutoBtn(), yPos(hNew) + 3);
            guiBottonAdd.setPos(xPosAddBtn(), yPos(hNew) - 1);
            guiBottonSong.setPos(xPosAutoBtn() - 55, yPos(hNew) - 1);
            labelAuto.setPos(xPosAutoBtn() - 45, yPos(hNew) + 3);
            labelAuto_val.setPos(xPosAutoBtn() + 30, yPos(hNew) + 3);
            labTime.setPos(xPosText() + 200, yPos(hNew) + 3);
            labTrans.setPos(xPosText() + 155, yPos(hNew) + 3);
            labTime_val.setPos(xPosText() + 290, yPos(hNew) + 5);
            labTrans_val.setPos(xPosText() + 245, yPos(hNew) + 5);
            labTrans_click.setPos(xPosText() + 320, yPos(hNew) + 5);
            guiBackButton.setPos(xPosBackBtn(), yPos(hNew));
            combobox.Hide();
            guiBottonAdd.draw();
            guiTextHeader.draw();
            guiBottonNew.draw();
            guiBottonAuto.draw();
            guiBottonSong.draw();
            labelAuto.draw();
            labelAuto_val.draw();
            labTime.draw();
            labTrans.draw();
            labTrans_val.draw();
            labTime_val.draw();
            //draw label e combobox
            labTrans_click.draw();
            guiBackButton.draw();
        }

        /// <summary>
        /// Shows a 100 ms press on the Start/Stop button, then raises KeyHit with KNEW_PLL so
        /// subscribers handle the action. pressSelectAll does the same with KSELECT_ALL.
        /// </summary>
        public void pressNewPList()
        {
            guiBottonNew.setState(GUIButton.States.SELECTED);
            guiBottonNew.draw();
            System.Threading.Thread.Sleep(100);
            guiBottonNew.setState(GUIButton.States.DEFAULT);
            guiBottonNew.draw();
            this.OnKeyHit(virtualKey.KNEW_PLL);
        }

        public void pressSelectAll()
        {
            guiBottonNew.setState(GUIButton.States.SELECTED);
            guiBottonNew.draw();
            System.Threading.Thread.Sleep(100);
            guiBottonNew.setState(GUIButton.States.DEFAULT);
            guiBottonNew.draw();
            this.OnKeyHit(virtualKey.KSELECT_ALL);
        }
        /// <summary>
        /// The press look stays on while Program.RemoveAllSongOTG runs, and for 100 ms more, before
        /// the button returns to DEFAULT.
        /// </summary>
        public void pressDeleteAll()
        {
            guiBottonNew.setState(GUIButton.States.SELECTED);
            guiBottonNew.draw();
            Program.RemoveAllSongOTG();
            System.Threading.Thread.Sleep(100);
            guiBottonNew.setState(GUIButton.States.DEFAULT);
            guiBottonNew.draw();
        }
        

        void guiBottonNew_OnMouseDown(object sender, int x, int y)
        {
            // The play state is read from the caption, compared with the translated "Start" and
            // "Stop". If the caption is neither, the tap does nothing, and the caption itself is
            // changed only by togglePlaySlideButton.
            if (guiBottonNew.getText().Equals(Program.translate("Start")))
            {
                
                Program.browserMediaForm.play();
            }
            else if (guiBottonNew.getText().Equals(Program.translate("Stop")))
            {
                Program.browserMediaForm.stop();
            }
        }
        public void togglePlaySlideButton()
        {
            
            // Flips the caption between Start and Stop after a 100 ms DISABLED flash. Stop leaves
            // the button SELECTED and Start returns it to DEFAULT, so the button also shows
            // whether the slideshow is running.
            if (guiBottonNew.getText().Equals(Program.translate("Start")))
            {
                guiBottonNew.setState(GUIButton.States.DISABLED);
                guiBottonNew.draw();
                System.Threading.Thread.Sleep(100);
                guiBottonNew.setState(GUIButton.States.SELECTED);
                guiBottonNew.setText("Stop");
                guiBottonNew.draw();
            }
            else if (guiBottonNew.getText().Equals(Program.translate("Stop")))
            {
                guiBottonNew.setState(GUIButton.States.DISABLED);
                guiBottonNew.draw();
                System.Threading.Thread.Sleep(100);
                guiBottonNew.setState(GUIButton.States.DEFAULT);
                guiBottonNew.setText("Start");
                guiBottonNew.draw();
            }
        }
      
        void guiBottonAuto_OnMouseDown(object sender, int x, int y)
        {

            // Toggles the slideshow's lyrics flag and keeps the button state and the "yes"/"no"
            // label in step with it. The karaoke view on the TV output is shown or hidden at once
            // only while the slideshow plays; when it is not playing, only the flag changes.
            if (slideshow.getTextallowed())
            {
                //dovrò cambiare il valore
                slideshow.setTextallowed(false);
                labelAuto_val.setText("no");
                guiBottonAuto.setState(GUIButton.States.DEFAULT);
                guiBottonAuto.draw();
                labelAuto_val.draw();

                // dovrei togliere il testo dalla casella di drag
                if (slideshow.isPlaying())
                {
                    Program.tvOutView.karaokeTV.setVisible(false);
                    Program.tvOutView.karaokeTV.draw();
                }
            }
            else
            {
                //dovrò cambiare il valore
                slideshow.setTextallowed(true);
                labelAuto_val.setText("yes");
                guiBottonAuto.setState(GUIButton.States.SELECTED);
                guiBottonAuto.draw();
                labelAuto_val.draw();
                if (slideshow.isPlaying())
                {
                    Program.tvOutView.karaokeTV.setVisible(true);
                    Program.tvOutView.karaokeTV.draw();
                }
            }
            escPressed();//chiudo la view degli label e combobox
        }


        
        public void pressAddSlide()
        {
            // The Add button shows SELECTED while browserMediaForm.addSelectedToSlide runs, then
            // returns to DEFAULT. pressToSong does the same steps on the same button.
            guiBottonAdd.setState(GUIButton.States.SELECTED);
            guiBottonAdd.draw();
            Program.browserMediaForm.addSelectedToSlide();
            guiBottonAdd.setState(GUIButton.States.DEFAULT);
            guiBottonAdd.draw();
        }
        /// <summary>
        /// stesso di press add slide
        /// </summary>
        public void pressToSong()
        {
            guiBottonAdd.setState(GUIButton.States.SELECTED);
            guiBottonAdd.draw();
            Program.browserMediaForm.addSelectedToSlide();
            guiBottonAdd.setState(GUIButton.States.DEFAULT);
            guiBottonAdd.draw();
        }
        void guiBottonAdd_OnMouseDown(object sender, int x, int y)
        {
            pressAddSlide();
        }
        void guiBottonSong_OnMouseDown(object sender, int x, int y)
        {
            // Shows Add to Song as pressed while browserMediaForm.setImageToSong runs, then
            // returns it to DEFAULT.
            guiBottonSong.setState(GUIButton.States.SELECTED);
            guiBottonSong.draw();
            Program.browserMediaForm.setImageToSong();
            guiBottonSong.setState(GUIButton.States.DEFAULT);
            guiBottonSong.draw();
        }
        /// <summary>
        /// mostra le info della cartella corrente
        /// </summary>
        void guiBottonInfo_OnMouseDown(object sender, int x, int y)
        {
            Program.browserForm.ShowCurrentFolderInfos(false);
        }

        /// <summary>
        /// Selected Transition
        /// </summary>
        /// <param name="val"></param>
        private void transSelectedFromCombobox(int val)
        {
            // Index order matches vetTrans. The slideshow and the label are updated together; an
            // index outside 0–2 changes neither and only redraws.
            switch (val)
            {
                case 0:
                    slideshow.setTransition(Slideshow.Transition.FADE);
                    labTrans_val.setText("Fade");
                    break;
                case 1:
                    slideshow.setTransition(Slideshow.Transition.SCROLL);
                    labTrans_val.setText("Scroll");
                    break;
                case 2:
                    slideshow.setTransition(Slideshow.Transition.NONE);
                    labTrans_val.setText("None");
                    break;
              
            }
            labTrans_val.draw();//aggiorno il valore
            
        }

        /// <summary>
        /// MouseDown sui label sulla barra cioé Duration e Transition
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void label_OnMouseDown(object sender, int x, int y)
        {
            // The caption labels and the click strip pass their tap on to the value they belong
            // to. After these steps, labFocussed is always labTime_val or labTrans_val, because
            // only these five labels use this handler.
            if (sender == labTrans_click)
            {
                sender = labTrans_val;
            }
            if (sender == labTrans)
            {
                sender = labTrans_val;
            }
            if (sender == labTime)
            {
                sender = labTime_val;
            }
            // The previous field gets its normal colour back before the new one is highlighted, so
            // only one value label at a time shows foreColor_field_sel.
            if (labFocussed != null)
            {
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
            }
            //setto il focus che poi uso quando premo up e down
            labFocussed = (GUILabel)sender;
            labFocussed.setFocus();
            labFocussed.setTextColor(foreColor_field_sel);
            labFocussed.draw();
            if (labFocussed == labTrans_val)
            {
                // The combobox opens just below the value label, offset by labTime_val's height,
                // and spans from the left edge of labTrans_val to the right edge of
                // labTrans_click. The height is fixed at 63 pixels.
                int x0 = labTrans_val.getPosX();
                int y0 = labTrans_val.getPosY() + labTime_val.getCurH();
                int w0 = labTrans_click.getPosX() + labTrans_click.getCurW() - labTrans_val.getPosX();
                int h = 63;
                // The list is rebuilt on every opening: it is cleared, given three items, the
                // translating item delegate and the commit delegate that applies the chosen
                // transition.
                combobox.clear(); //svuoto le celle esistenti prima di riempire nuove
                combobox.setCellType(null);
                combobox.setItemsCount(vetTrans.Length);
                combobox.setItemDelegate(new ListItemDelegate(transListAtIndex), false);
                combobox.setCommitDelegate(new ComboboxCommitDelegate(transSelectedFromCombobox));
                combobox.Open(x0, y0, w0, h, Setup.lang);
            }
            else
            {
                // Focusing the duration field closes any open transition list after a 50 ms pause.
                // Up and down then go to the duration through scroll.
                System.Threading.Thread.Sleep(50);
                combobox.Hide();
            }
        }
        /// <summary>
        /// IL metodo chiude il combobox se è aperto oppure 
        /// toglie il focus al label e la sua color foo  
        /// ritorna true se ha fatto qualcosa
        /// </summary>
        /// <returns></returns>
        public bool escPressed()
        {
            // Closing an open combobox also clears the field focus. Otherwise only the focus is
            // cleared. The return value tells the caller whether the key did anything; false means
            // there was neither a list nor a focus.
            if (combobox.isVisible())
            {
                combobox.Hide();
                labFocussed.removeFocus();
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
                labFocussed = null;
                return true;
            }
            else if (labFocussed != null)
            {
                labFocussed.removeFocus();
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
                labFocussed = null;
                return true;
            }
            return false;

        }
        /// <summary>
        /// IL metodo chiudi il combobox con il valore selezionato se è aperto e controlla se labFocus non è null
        /// OPPURE toglie il focus al label e la sua colorfoo e ritorna true
        /// </summary>
        /// <returns></returns>
        public bool enterPressed()
        {
            // Asks the combobox to accept its current entry and close; a chosen transition comes
            // back through the commit delegate set in label_OnMouseDown. Focus is then dropped as
            // in escPressed, and the result is true, just as with Escape.
            if (combobox.isVisible())
            {
                combobox.enter();
                if (labFocussed != null)
                {
                    labFocussed.removeFocus();
                    labFocussed.setTextColor(foreColor_field);
                    labFocussed.draw();
                    labFocussed = null;
                }
                return true;
            }
            else if (labFocussed != null)
            {
                labFocussed.removeFocus();
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
                labFocussed = null;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Attiva o Disattiva il pulsante "indietro"
        /// </summary>
        /// <param name="enabled"></param>
        public void enableBackButton(bool enabled)
        {
            // Only switches between DEFAULT and DISABLED. guiBackButton_OnMouseDown ignores taps
            // while the button is disabled, and pressBackButt leaves a disabled state in place.
            if (enabled)
            {
                guiBackButton.setState(GUIButton.States.DEFAULT);

            }
            else
            {  
                guiBackButton.setState(GUIButton.States.DISABLED);
            }

            guiBackButton.draw();
        }

    }
}
