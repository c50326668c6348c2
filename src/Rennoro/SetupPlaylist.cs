/*
 * Shows the playlist setup panel: fade curve, auto BPM range, auto playlist on/off and short-time
 * duration, all read from and written to static Setup fields. The constructor builds every widget
 * hidden. Showing calls LoadInfo to copy Setup into the labels and attaches the fade list handler;
 * hiding detaches it. Clicking a label focuses its value: the fade value toggles a dropdown list,
 * while the others show an edit cursor that changeValue, select and escPressed then act on.
 * setCheckImage must be called before the view is shown, because it creates the check button used
 * by the visibility code and by LoadInfo.
 */
using System;
using GUI;
using static Rennoro.PanelTouch;
using System.Runtime.CompilerServices;

namespace Rennoro
{
    // **************************************************************************************+
    // **************************************************************************************+
    // ********** I M P L E M E N T A Z I O N E   D E L L A    P A G I N A ********************+
    // **************************************************************************************+
    // **************************************************************************************+

    class SetupPlaylist : GUIView
    {
        public static int WIDTH = 679;    // larghezza fisica in px del contenitore (e di  tutti i widget contenuti)
        /// <summary>
        /// These starting values are replaced in initializeComponents, which fixes x0 at 308, y0 at
        /// 67 and x0_btn at 318.
        /// </summary>
        private int x0 = 339;            // posizione x del contenitore
        private int x0_btn = 10;         // posizione x del bottone relativa al contenitore, serve per il controllo del mouse
        private int y0;                   // posizione y del contenitore, nell'albero dell'ereditarietĀ
        private int zLevel = 1;
        private byte display = 0;         // la id del display (in realtĀ Ć una bandiera)
        private int y_off = 19;           // offset relativo al contenitore, nell'albero dell'ereditarietĀ, della prima label
        private int h_row = 41;           // altezza di una riga
        private int h_field = 22;         // altezza rettangolo testo
        private uint backColor_panel = GraphicLib.RGB(255, 182, 0);      // colore arancio del rettangolo contenitore
        private uint backColor_field = GraphicLib.RGB(255, 255, 255);    // colore bianco del rettangolo testo
        private uint foreColor_panel = GraphicLib.RGB(255, 255, 255);    // colore bianco delle label
        private uint foreColor_field = GraphicLib.RGB(27, 24, 54);    // colore scuro del testo dei campi

        private uint foreColor_field_sel = 0xFF5200;    // colore rosso delle label selezionate
        private string fontName = "TitilliumMaps26L-750wt";
        // DICHIARAZIONE DEI WIDGETS
        private GUI.GUIPanel sliderImage;           // Immagine usata come cursore di modifica
        private GUIPanel backPanel;                 //!< Riquadro di background
        private GUILabel labList;                   //!< Label per bottone AUTOPLAY
        private GUILabel labFade;
        private GUILabel labBpm;
        private GUILabel labShort;
        private GUILabel labList_val;               //!< Label display Playlist
        private GUILabel labFade_val;
        private GUILabel labBpm_val;
        private GUILabel labShort_val;
        /// <summary>
        /// changeValue decides what to edit by comparing against this reference. It is cleared
        /// whenever the panel is shown or hidden and on escape from the list.
        /// </summary>
        private GUILabel labFocussed;               //!< Label che e' selezionata, null se non ce ne sono
        private GUILabel labFade_click;				// label per estendere area click su fadecurve val
        private GUIButton butCheck;                 //!< Bottone check per auto playlist
        private GUIPanel buttonCheck;               //!< Panel con le immagini per bottone check
        private GUIPanel comboboxListBg;			// Rect che imposta zona cliccabile fuori dalla lista delle combobox
        private GUIPanel fadePanel;					//!< panel con le immagini delle varianti fadecurve
        private GUICursorList listFade;              //!< Combobox per scelta fade curve
        // HANDLE DEGLI EVENTI AL PARENT
        private touchEventHandler cs = null;
        // VARIABILI
        private string[] vetFade;                   //!< Vettore di stringhe usato per la combobox della lista
        // **************************************************************************************+
        // ********************** F U N Z I O N I   P R I V A T E *******************************+
        // **************************************************************************************+

        // controllore delle posizioni delle label
        private int getFieldYFromRow(int row) { return y0 + y_off + row * h_row; }
        /// <summary>
        /// Column 0 is 10 px and column 1 is 170 px in from x0, and any other column gets offset 0.
        /// Rows step 41 px from y0 + 19, so with y0 = 67 row 3 is at 67 + 19 + 123 = 209.
        /// </summary>
        private int getFieldXFromCol(int col)
        {
            int offset = 0;
            switch (col) {
                case 0: offset = 10; break;
                case 1: offset = 170; break;
            }
            return x0 + offset;
        }
        // controllore delle larghezze delle label
        private int getFieldWFromCol(int col)
        {
            // Captions are 135 px wide and values 30 px; unknown columns give width 0.
            int width = 0;
            switch (col) {
                case 0: width = 135; break;
                case 1: width = 30; break;
            }
            return width;
        }

        /// <summary>
        /// Must run once before the view is shown. It places the check button on the auto playlist
        /// row and routes its clicks to BtnCheck_OnMouseDown.
        /// </summary>
        public void setCheckImage(GUIPanel check)
        {
            buttonCheck = check;
            // With x0 = 308 this is x 443, and row 3 gives y 209.
            butCheck = createCheckButton(x0 + 135, getFieldYFromRow(3), buttonCheck, "");
            butCheck.OnMouseDown += new GUIBase.MouseDownEventHandler(this.BtnCheck_OnMouseDown);
        }

        // crea una label per i valori
        private GUILabel createField(int row, int col, string txt, bool editable)
        {
            GUILabel field = null;
            int xoff = 0;
            // In column 0, only row 1 (the fade value) gets the field backing and a further 10 px
            // inset; other rows blend with the panel colour.
            if (col == 0) {
                field = new GUILabel(gui);
                if (row == 1) {
                    field.setBackColor(backColor_field);
                    xoff = 10;
                } else {
                    field.setBackColor(backColor_panel);
                }
                field.init(txt, getFieldXFromCol(col) + xoff, getFieldYFromRow(row), zLevel, getFieldWFromCol(col), h_field, display);
                field.setTextColor(foreColor_field);
                // Every label routes clicks to label_OnMouseDown, which maps captions to their
                // value label.
                field.enableMouseDownEvent();
                field.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                field.setTextFont(new GL_Font(fontName, 20));
                field.setVisible(false);
                field.draw();

            } else if (col == 1) {
                field = new GUILabel(gui);
                if (row == 2) {
                    field.setBackColor(backColor_field);
                    xoff = 13;
                } else {
                    field.setBackColor(backColor_panel);
                }
                field.init(txt, getFieldXFromCol(col) - xoff, getFieldYFromRow(row), zLevel, getFieldWFromCol(col), h_field, display);
                field.setTextColor(foreColor_field);
                field.enableMouseDownEvent();
                field.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                field.setTextFont(new GL_Font(fontName, 20));
                field.setHorizAlign(0);
                field.setVisible(false);
                field.draw();
            }
            field.enableMouseDownEvent();

            return field;
        }

        // inizializzatore
        override protected void initializeComponents()
        {
            // Every widget position below derives from this origin.
            y0 = 67; 
            x0 = 308;
            x0_btn = x0 + 10;

            // Crea e inizializza il panel di background
            backPanel = new GUIPanel(gui);
            backPanel.init("back_setup_play.png", x0, y0, zLevel, 371, 173, 0, false, display);
            backPanel.setVisible(false);
            backPanel.draw();

            // Crea e inizializza il panel delle curve di fade
            fadePanel = new GUIPanel(gui);
            // Five frames, one per curve, chosen later with setFrameNumber using the same 0..4
            // index as vetFade.
            fadePanel.init("fade_?.PNG", x0 + 210 , y0 + 20 , zLevel, 146, 99, 5, false, display);
            fadePanel.setVisible(false);
            fadePanel.draw();
            // The caption, value and preview of a setting are registered under the same help key.
            Program.help.add(fadePanel, "fadecurve");

            // Serie di labels
            labFade = createField(0, 0, "FADE CURVE", true);
            Program.help.add(labFade, "fadecurve");
            labFade_val = createField(1, 0, "Dance", true);
            Program.help.add(labFade_val, "fadecurve");
            labBpm = createField(2, 0, "AUTOBPM RANGE", true);
            Program.help.add(labBpm, "autobpm");
            labBpm_val = createField(2, 1, "", true);
            Program.help.add(labBpm_val, "autobpm");
            labList = createField(3, 0, "AUTO PLAYLIST", true);
            Program.help.add(labList, "autoplaylist");
            labList_val = createField(3, 1, "", true);
            Program.help.add(labList_val, "autoplaylist");
            // The short-time caption and value are built by hand at x0 + 205 and x0 + 315,
            // positions that createField's two columns cannot produce.
            labShort = new GUILabel(gui);
            labShort.setBackColor(backColor_panel);
            labShort.init("SHORT-TIME", x0 + 205, getFieldYFromRow(3), zLevel, 100, h_field, display);
            labShort.setTextColor(foreColor_field);
            labShort.enableMouseDownEvent();
            labShort.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
            labShort.setTextFont(new GL_Font(fontName, 20));
            labShort.setVisible(false);
            labShort.draw();
            Program.help.add(labShort, "shorttime");
            labShort_val = new GUILabel(gui);
            labShort_val.setBackColor(backColor_field);
            labShort_val.init("0:00", x0 + 315, getFieldYFromRow(3), zLevel, 35, h_field, display);
            labShort_val.setTextColor(foreColor_field);
            labShort_val.enableMouseDownEvent();
            labShort_val.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
            labShort_val.setTextFont(new GL_Font(fontName, 20));
            labShort_val.setHorizAlign(0);
            labShort_val.setVisible(false);
            labShort_val.draw();
            Program.help.add(labShort_val, "shorttime");

            // label in piu' per click area a piu' sulle combobox
            labFade_click = new GUILabel(gui);
            // An extra text-less 28x25 click target at x0 + 162 on row 1; label_OnMouseDown treats
            // it as the fade value.
            labFade_click.setBackColor(0xFF000000);
            labFade_click.init("", getFieldXFromCol(1) - 8, getFieldYFromRow(1), zLevel, 28, 25, display);
            labFade_click.setTextColor(foreColor_field);
            labFade_click.OnMouseDown += new GUIBase.MouseDownEventHandler(this.label_OnMouseDown);
            labFade_click.enableMouseDownEvent();
            labFade_click.setVisible(false);
            labFade_click.draw();

            // Crea e inizializza il panel copribackground lista
            comboboxListBg = new GUIPanel(gui);
            // Sits one level above the panel at 1000x1000; each time the list opens it is resized
            // and moved to the list's bounds, and it is hidden with the list.
            comboboxListBg.init(0u, 200, 200, (zLevel+1), 1000, 1000, display);
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();

            // Combobox lista 
            listFade = new GUICursorList(gui, new ComboboxSimpleListCell(gui, true), GUIScrollList.ScrollType.Vertical);
            listFade.setBorderSize(1,1,1,1);
            // The dropdown sits one level above the panel, is 150x110 px with 20 px cells, and
            // gets its items from fadeListAtIndex once shown.
            listFade.init(GraphicLib.RGB(0xff, 0xff, 0xff), 320, y0+82, zLevel + 1, 150, 110, display);
            listFade.setCellLength(20);
            listFade.setVisible(false);
            listFade.draw();

            sliderImage = new GUIPanel(gui);
            // Starts at 1000,1000 and is moved beside the value being edited when a BPM or
            // short-time label is clicked.
            sliderImage.init("edit_cursor.png", 1000, 1000, zLevel, 26, 24, 0, true, display);
            sliderImage.setVisible(false);
            sliderImage.draw();
        }

        // crea il bottone check
        private GUIButton createCheckButton(int x, int y, GUIPanel bgButton, string text)
        {
            GUIButton newBut = new GUIButton(gui);
            // Uses the buttonCheck field, which setCheckImage assigns just before calling here, so
            // it is the same panel as bgButton.
            newBut.init(buttonCheck, x, y, zLevel, display);
            newBut.setBackColor(backColor_panel);
            newBut.setHorizAlign(6);
            newBut.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            newBut.setText(text);
            newBut.setTextColorForState(0xFFFFFF, GUIButton.States.DEFAULT);
            newBut.setTextColorForState(0x005CC3, GUIButton.States.SELECTED);
            newBut.setState(GUIButton.States.DEFAULT);
            newBut.enableMouseDownEvent();
            newBut.setVisible(false);
            newBut.draw();

            return newBut;
        }

        // **************************************************************************************+
        // ********************** F U N Z I O N I   P U B L I C  ********************************+
        // **************************************************************************************+

        public SetupPlaylist(GUIController gCtrl): base(gCtrl)
        {
            // Widgets are built before vetFade exists; vetFade is read only later, through
            // LoadInfo and the list delegate after show.
            initializeComponents();
            // Crea e inizializza il vettore di stringhe
            vetFade = new string[5];
            // The order matches the CrossFadeCurve mapping used throughout: 0 Classic shows
            // "Fast", through 4 Auto shows "Auto".
            vetFade[0] = "Fast";
            vetFade[1] = "Slow";
            vetFade[2] = "Dance";
            vetFade[3] = "Rythm Adjust";
            vetFade[4] = "Auto";
        }

        // FUNZIONI PRIVATE
        private void setVisible(bool mode)
        {
            // First sets every widget's flag, then drops any focus and closes the fade list and
            // its catch area, then redraws. The list and catch area stay hidden even when showing.
            backPanel.setVisible(mode);
            labList.setVisible(mode);
            labBpm.setVisible(mode);
            labFade.setVisible(mode);
            labBpm_val.setVisible(mode);
            labFade_val.setVisible(mode);
            labList_val.setVisible(mode);
            labFade_click.setVisible(mode);
            labShort.setVisible(mode);
            labShort_val.setVisible(mode);
            butCheck.setVisible(mode);
            fadePanel.setVisible(mode);

            // Hides the edit cursor and restores the focused label's colour, so the panel reopens
            // with nothing selected.
            if (labFocussed != null) {
                sliderImage.setVisible(false);
                sliderImage.draw();

                labFocussed.removeFocus();
                labFocussed.setTextColor(foreColor_field);
                labFocussed = null;
            }
            comboboxListBg.setVisible(false); comboboxListBg.draw();
            listFade.setVisible(false);                 listFade.draw();

            backPanel.draw();
            labList.draw();
            labBpm.draw();
            labFade.draw();
            labBpm_val.draw();
            labFade_val.draw();
            labList_val.draw();
            labFade_click.draw();
            fadePanel.draw();
            labShort.draw();
            labShort_val.draw();
            butCheck.draw();
            
        }
        protected override void showComponents()
        {
            // LoadInfo runs before the widgets become visible, so they appear with the current
            // Setup values.
            LoadInfo();
            setVisible(true);

            // Carica e abilita il panel lista
            listFade.setItemsCount(vetFade.Length);
            listFade.setItemDelegate(fadeListAtIndex);
            listFade.enableMouseDownEvent();
            listFade.OnMouseDown += new GUIBase.MouseDownEventHandler(fadeList_OnMouseDown);
            Program.helpForm.setWindow("playecue");
 
        }

        protected override void hideComponents()
        {
            setVisible(false); 
            
            listFade.disableMouseDownEvent();
            listFade.OnMouseDown -= new GUIBase.MouseDownEventHandler(fadeList_OnMouseDown);
        }
        // **************************************************************************************+
        // ********************** H A N D L E   D E G L I   E V E N T I *************************+
        // **************************************************************************************+

        // Selezione fade curve
        private void fadeList_OnMouseDown(object sender, int x, int y)
        {
            int selectedIndex;
            // Maps the clicked row to a curve in vetFade order; an index outside 0..4 leaves the
            // curve unchanged. LoadInfo then refreshes the value label and preview before the list
            // closes.
            selectedIndex = listFade.getSelectedItemIndex();
            switch (selectedIndex) {
                case 0: Setup.crossfadeCurve = Setup.CrossFadeCurve.Classic; break;
                case 1: Setup.crossfadeCurve = Setup.CrossFadeCurve.Linear; break;
                case 2: Setup.crossfadeCurve = Setup.CrossFadeCurve.DiscoMode_A; break;
                case 3: Setup.crossfadeCurve = Setup.CrossFadeCurve.DiscoMode_B; break;
                case 4: Setup.crossfadeCurve = Setup.CrossFadeCurve.Auto; break;
            }
            LoadInfo();

            listFade.setVisible(false);
            listFade.draw();
            comboboxListBg.setVisible(false); comboboxListBg.draw();
        }

        // Button playlist
        private void BtnCheck_OnMouseDown(object sender, int x, int y)
        {
            // Toggles on the button's current state rather than on Setup, writing 1 or 0 to
            // Setup.autoPlayListMode; label clicks also reach here.
            if (butCheck.getState() == GUIButton.States.DEFAULT) {
                Setup.autoPlayListMode = 1;
                butCheck.setState(GUIButton.States.SELECTED); butCheck.draw();
                labList_val.setText("on"); labList_val.draw();
            } else {
                Setup.autoPlayListMode = 0;
                butCheck.setState(GUIButton.States.DEFAULT); butCheck.draw();
                labList_val.setText("off"); labList_val.draw();
            }
        }

        // Click on label
        private void label_OnMouseDown(object sender, int x, int y)
        {
            // The auto playlist caption and value toggle the check directly and never take focus.
            if (sender == labList || sender == labList_val) {
                BtnCheck_OnMouseDown(butCheck, 0, 0);
                return;
            }

            // Captions and the extra click area are redirected, so focus always lands on the fade,
            // BPM or short-time value label.
            if (sender == labFade_click)
                sender = labFade_val;
            if (sender == labBpm)
                sender = labBpm_val;
            if (sender == labFade)
                sender = labFade_val;
            if (sender == labShort)
                sender = labShort_val;

            if (labFocussed != null) { // se giĆ  c'erć una label focussed
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
            }
                // The edit cursor is hidden on every click and shown again below only for the BPM
                // and short-time values.
                sliderImage.setVisible(false);
                sliderImage.draw();

            labFocussed = (GUILabel)sender;
            labFocussed.setFocus();
            labFocussed.setTextColor(foreColor_field_sel);
            labFocussed.draw();

            // Toggles the list. Opening it selects the current curve and fits the catch area to
            // the list; closing hides the catch area. The label keeps focus either way.
            if (labFocussed == labFade_val) { // per fadecurve visualizza lista
                listFade.setVisible(!listFade.isVisible());

                // Seleziona la lista corrente
                int selectedIndex = 0;
                switch (Setup.crossfadeCurve) {
                    case Setup.CrossFadeCurve.Classic: selectedIndex = 0; break;
                    case Setup.CrossFadeCurve.Linear: selectedIndex = 1; break;
                    case Setup.CrossFadeCurve.DiscoMode_A: selectedIndex = 2; break;
                    case Setup.CrossFadeCurve.DiscoMode_B: selectedIndex = 3; break;
                    case Setup.CrossFadeCurve.Auto: selectedIndex = 4; break;
                }
                if (listFade.isVisible()) {
                    listFade.scrollToItem(selectedIndex); // cerca di scrollare alla lista selezionata
                    listFade.selectItemByIndex(selectedIndex);
                    listFade.setFocus();

                    // The catch area takes the list's current size and sits 2 px above its top.
                    comboboxListBg.setSize(listFade.getCurW(), listFade.getCurH());
                    comboboxListBg.setPos(listFade.getPosX(), listFade.getPosY() - 2);
                    comboboxListBg.setVisible(true); comboboxListBg.draw();
                } else {
                    comboboxListBg.setVisible(false); comboboxListBg.draw();
                }
                listFade.draw();

                LoadInfo();

                return;
            }
            System.Threading.Thread.Sleep(50);
            // With the fixed origin this places the cursor at the BPM value's x 465 and row 0's y
            // 86.
            sliderImage.setPos(labBpm_val.getPosX(), getFieldYFromRow(0));
            sliderImage.setVisible(true);
            sliderImage.draw();
            comboboxListBg.setVisible(false); comboboxListBg.draw();
            listFade.setVisible(false); listFade.draw();
        }

        // Aggiornatore dei valori
        public void LoadInfo()
        {
            // Check
            if (Setup.autoPlayListMode == 0) {
                // Any non-zero mode counts as on, and the button state is set to match.
                labList_val.setText("off");
                butCheck.setState(GUIButton.States.DEFAULT);
            } else {
                labList_val.setText("on");
                butCheck.setState(GUIButton.States.SELECTED);
            }
            labList_val.draw();

            // BPM
            labBpm_val.setText("" + Setup.bpmAdjustRate + "%");
            labBpm_val.draw();

            // ShortTime
            int mm = Setup.durataSong / 60;
            // Seconds are shown as m:ss, e.g. 135 gives 2:15.
            int ss = Setup.durataSong % 60;
            labShort_val.setText("" + mm + ":" + String.Format("{0:00}", ss));
            labShort_val.draw();

            // A curve outside the five mapped cases falls back to index 0, so the label shows
            // "Fast" and the preview shows frame 0.
            int selectedIndex = 0;
            switch (Setup.crossfadeCurve) {
                case Setup.CrossFadeCurve.Classic: selectedIndex = 0; break;
                case Setup.CrossFadeCurve.Linear: selectedIndex = 1; break;
                case Setup.CrossFadeCurve.DiscoMode_A: selectedIndex = 2; break;
                case Setup.CrossFadeCurve.DiscoMode_B: selectedIndex = 3; break;
                case Setup.CrossFadeCurve.Auto: selectedIndex = 4; break;
            }
            fadePanel.setFrameNumber(selectedIndex);
            fadePanel.draw();
            labFade_val.setText(vetFade[selectedIndex]);
            labFade_val.draw();
        }

        public void changeValue(int value)
        {
            // The BPM range moves by value and is held within 0..25. A result below 0 becomes 0;
            // otherwise value is added as a byte and capped, e.g. 20 + 10 gives 25.
            if (labFocussed == labBpm_val) {
                if (Setup.bpmAdjustRate + value < 0) {
                    Setup.bpmAdjustRate = 0;
                } else {
                    Setup.bpmAdjustRate += (byte)value;
                    if (Setup.bpmAdjustRate > 25) {
                        Setup.bpmAdjustRate = 25;
                    }
                }
                labBpm_val.setText("" + Setup.bpmAdjustRate + "%");
                labBpm_val.draw();
                return;
            }

            if (labFocussed == labShort_val) {
                // Steps by 15 s whatever the size of value, never above 210 or below 60. For
                // example, at 3:30 an increase is ignored, and at 1:00 a decrease is ignored.
                if (value > 0 && Setup.durataSong + 15 < 211) {
                    Setup.durataSong += 15;
                }
                if (value < 0 && Setup.durataSong - 15 > 59) {
                    Setup.durataSong -= 15;
                }
                int mm = Setup.durataSong / 60;
                int ss = Setup.durataSong % 60;
                labShort_val.setText("" + mm + ":" + String.Format("{0:00}", ss));
                labShort_val.draw();
                return;
            }

            // With neither value focused, a step moves the open list's cursor and previews that
            // curve; Setup is not changed until select or a click.
            if (listFade.isVisible()) {
                if (value < 0) {
                    listFade.moveCursorBkw();
                } else {
                    listFade.moveCursorFrw();
                }
                fadePanel.setFrameNumber(listFade.getSelectedItemIndex());
                fadePanel.draw();
            }
        }

        public bool escPressed()
        {
            // escape nell'elenco delle curve
            if (listFade.isVisible()) {
                // Closing discards the highlighted row by reloading from Setup and clears focus.
                // When no list is open, the method does nothing and returns false.
                comboboxListBg.setVisible(false); comboboxListBg.draw();
                listFade.setVisible(false); listFade.draw();
                labFocussed.removeFocus(); labFocussed.setTextColor(foreColor_field); labFocussed.draw();
                LoadInfo();
                labFocussed = null;
                return true;
            }
            return false;
        }

        public void select()
        {
            // selezione nell'elenco delle curve
            if (listFade.isVisible()) {
                // Commits the highlighted row with the same mapping as a mouse click, then closes
                // the list; focus stays on the fade label.
                int selectedIndex;
                selectedIndex = listFade.getSelectedItemIndex();
                switch (selectedIndex) {
                    case 0: Setup.crossfadeCurve = Setup.CrossFadeCurve.Classic; break;
                    case 1: Setup.crossfadeCurve = Setup.CrossFadeCurve.Linear; break;
                    case 2: Setup.crossfadeCurve = Setup.CrossFadeCurve.DiscoMode_A; break;
                    case 3: Setup.crossfadeCurve = Setup.CrossFadeCurve.DiscoMode_B; break;
                    case 4: Setup.crossfadeCurve = Setup.CrossFadeCurve.Auto; break;
                }
                LoadInfo();

                listFade.setVisible(false); 
                listFade.draw();
                comboboxListBg.setVisible(false); comboboxListBg.draw();
            }
        }

        // **************************************************************************************+
        // ************ F U N Z I O N I   C A L L B A C K   D E L   D A T A   M O D E L *************+
        // **************************************************************************************+

        private object fadeListAtIndex(int i)
        {
            // i is expected within 0..4, the item count set in showComponents.
            return vetFade[i];
        }

        public event touchEventHandler KeyHit
        {
            // Synchronized accessors lock the instance while handlers are added to or removed from
            // cs.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { cs += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { cs -= value; }
        }

        protected virtual void OnKeyHit(virtualKey code)
        {
            virtualKeybEventArgs e = new virtualKeybEventArgs(code);
            // Raises KeyHit with a new args object for the code, only when a handler is attached.
            if (cs != null) { cs(this, e); } // issue the event
        }
    }
}
