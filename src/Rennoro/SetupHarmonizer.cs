/*
 * Shows and edits the harmonizer settings held in Setup: mode, effect percentage, MIDI channel or
 * dry/wet, and octave. initializeComponents builds every component hidden, showComponents loads
 * the Setup values and hooks the list and slider events, and hideComponents hides the page and
 * unhooks them again. Edits arrive from mouse clicks on the labels, the mode list and the slider,
 * or from the parent through changeValue, slide, select and escPressed; each edit writes a Setup
 * field and calls Setup.SendNewSetup. labFocussed names the value label that changeValue steps.
 * The MIDI channel and dry/wet pairs share one row, and Setup.harmMode picks which pair shows.
 */
using System;
using GUI;
using System.Threading;

namespace Rennoro
{
    class SetupHarmonizer : GUI.GUIView
	{
        // event for updating the Parent
        public event touchEventHandler KeyHit;
        //       
		protected virtual void OnKeyHit(PanelTouch.virtualKey code)
		{
            // The args are built on every call, even when no handler is attached.
            virtualKeybEventArgs e = new virtualKeybEventArgs(code);

			if (KeyHit != null)
				KeyHit(this, e);
		}


		/// <summary>
		/// Left edge of the page; both field columns and the background are placed relative to it.
		/// </summary>
		private int x0 = 	169;
		private int x0_btn = 10;
		/// <summary>
		/// Set in initializeComponents; every row's vertical position is derived from it.
		/// </summary>
		private int y0;
		/// <summary>
		/// Not assigned anywhere in this class, so 0 is passed as the scene id to every component.
		/// </summary>
		private byte display;
		//
		private int zLevel = 1;
		/// <summary>
		/// Added to each row's position in getFieldYFromRow; see the example there.
		/// </summary>
		private int y_off =  9;
		//
		private int h_row = 40;
		//
		private int h_field = 22;
		//
		// colors
		uint backColor_panel =	GUI.GraphicLib.RGB(255, 182, 0);
		uint backColor_field =	GUI.GraphicLib.RGB(255, 255, 255);
		uint foreColor_panel =	GUI.GraphicLib.RGB(255, 255, 255);
		uint foreColor_field =	GUI.GraphicLib.RGB(27, 24, 54);
		/// <summary>
		/// Text color of the value label that currently has focus; every other label is drawn in
		/// foreColor_field.
		/// </summary>
		uint foreColor_field_sel = 0xFF5200; 
		string fontName = "TitilliumMaps26L-750wt";

		/// <summary>
		/// Indexed by Setup.harmMode: 0 is the harmonizer mode, which shows the MIDI channel row,
		/// while 1 shows the dry/wet row instead.
		/// </summary>
		string[] vetMode;
		/// <summary>
		/// Width and height of the effect slider, used in setSliderImages.
		/// </summary>
		int wsl1 = 150;
		int hsl1 = 11; 

        // components
        private GUIPanel backPanel;
        private GUILabel labMode;
        private GUILabel labEffect;
        private GUILabel labMidi;
        private GUILabel labOctave;
        private GUIHorizontalSlider slider;
        private GUILabel labMode_val;
        private GUILabel labEffect_val;
        private GUILabel labMidi_val;
        private GUILabel labOctave_val;
        private GUILabel labDryWet;
        private GUILabel labDryWet_val;
        private GUILabel labMode_click;
        /// <summary>
        /// The value label that keyboard steps in changeValue apply to; null when no label is
        /// selected.
        /// </summary>
        private GUILabel labFocussed;
        /// <summary>
        /// Both slider images come from setSliderImages.
        /// </summary>
        private GUIPanel effectSliderOver;
        private GUIPanel effectSliderCursor;
        /// <summary>
        /// Edit cursor image shown beside the focused value label.
        /// </summary>
        private GUIPanel sliderImage;
        private GUICursorList listMode;
        private GUIPanel comboboxListBg;
        
        //==========================================================
        private object modeListAtIndex(int i)
        {
            // Item delegate for listMode; indexes beyond the two modes throw
            // IndexOutOfRangeException.
            return vetMode[i];
        }

        //==========================================================
        public SetupHarmonizer(GUIController gCtrl) : base(gCtrl)
		{
			// The components are built before vetMode is filled; vetMode is read only later, by
			// showComponents and LoadInfo.
			initializeComponents();

			vetMode = new String[2];
			vetMode[0] = "Harmonizer";
			vetMode[1] = "Melody Tracker";		
        }
        //==========================================================

        private void setVisible(bool mode)
        {
 
            // Standard components            
            if (mode)
            {
                // Set visible components specific to the current mode
                if (Setup.harmMode == (byte)0)
                {
                    // Both pairs sit at row 2 in the same place, so exactly one of them is made
                    // visible.
                    labMidi.setVisible(true);
                    labMidi_val.setVisible(true);

                    labDryWet.setVisible(false);
                    labDryWet_val.setVisible(false);
                }
                else
                {
                    labMidi.setVisible(false);
                    labMidi_val.setVisible(false);

                    labDryWet.setVisible(true);
                    labDryWet_val.setVisible(true);
                }
            }
            else
            {
                // On hide both pairs are hidden whatever the mode.
                labMidi.setVisible(false);
                labMidi_val.setVisible(false);
                labDryWet.setVisible(false);
                labDryWet_val.setVisible(false);
            }

            backPanel.setVisible(mode);
            labMode.setVisible(mode);
            labEffect.setVisible(mode);
            labOctave.setVisible(mode);          
            slider.setVisible(mode);

            labMode_val.setVisible(mode);
            labEffect_val.setVisible(mode);            
            labOctave_val.setVisible(mode);            

            labMode_click.setVisible(mode);

            // The mode list and its backdrop are closed on both show and hide, so the page never
            // opens with the list already showing.
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            //
            listMode.setVisible(false);
            listMode.draw();
            //
            if (labFocussed != null)
            {
                sliderImage.setVisible(false);
                sliderImage.draw();
                //
                labFocussed.removeFocus();
                labFocussed.setTextColor(foreColor_field);
                labFocussed = null;
            }

            // Each component is drawn again after its visibility is set; the background is drawn
            // before the labels and the slider.
            backPanel.draw();
            //
            labMode.draw();
            labEffect.draw();
            labMidi.draw();
            labOctave.draw();
            labDryWet.draw();
            //
            slider.draw();
  
            labMode_val.draw();
            labEffect_val.draw();            
            labMidi_val.draw();            
            labOctave_val.draw();            
            labDryWet_val.draw();

            labMode_click.draw();

        }
        //==========================================================
        protected override void showComponents()
        {
            // LoadInfo fills the value labels and the slider from Setup before setVisible(true)
            // shows the page.
            LoadInfo();

            setVisible(true);

            // The list's count and item source are set again on every show.
            listMode.setItemsCount(vetMode.Length);
            listMode.setItemDelegate(modeListAtIndex);
            listMode.enableMouseDownEvent();
            // These handlers are removed in hideComponents with new delegate instances; C#
            // delegate removal matches on target and method, so that works. Each show needs a
            // matching hide, or the handlers stack up and fire more than once.
            listMode.OnMouseDown += new GUIBase.MouseDownEventHandler(modeList_OnMouseDown);    

            slider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(slider_OnCursorMoving);
            slider.OnFocusChanged += new GUIBase.FocusChangedEventHandler(slider_OnFocusChanged);            

            // Points the help window at this page's topic.
            Program.helpForm.setWindow("harmonizer");
        }

        protected override void hideComponents()
        {
            setVisible(false);

            listMode.OnMouseDown -= new GUIBase.MouseDownEventHandler(modeList_OnMouseDown);            

            slider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(slider_OnCursorMoving);
            slider.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(slider_OnFocusChanged);
        }
        //==========================================================
        public void setSliderImages(GUIPanel p1, GUIPanel p2)
        {
            effectSliderCursor = p1;
            effectSliderOver = p2;
            //
            slider.setBorders(0,0,0);
            // The slider gets its images and position (237, 137), sized wsl1 by hsl1, only here,
            // so this must run before the page is shown.
            slider.init("setup_slider_bg.png",
                            237,
                            137,
                            zLevel,
                            wsl1,
                            hsl1,
                            1,
                            false,
                            0);
            slider.initForeground(effectSliderOver);
            slider.initKnob(effectSliderCursor);
            // Dragging is off; values change through cursor moves and through slide().
            slider.disableMouseDragEvent();
            // The range tops out at 200, which still fits the byte cast in slider_OnCursorMoving;
            // the label then reads "200%".
            slider.setMaxValue(200);
            slider.setMinValue(0);
            slider.setCurrentValue(0);
            slider.setVisible(false);
            slider.draw();
        }

        //==========================================================
        private void modeList_OnMouseDown(object sender, int x, int y)
        {
            // The list index is stored directly as the mode: 0 Harmonizer, 1 Melody Tracker.
            int pos = listMode.getSelectedItemIndex();

            Setup.harmMode = (byte)pos;
            Setup.SendNewSetup();

            // LoadInfo runs after the send so the label text and the MIDI/dry-wet row switch to
            // the new mode.
            LoadInfo();

            listMode.setVisible(false);
            listMode.draw();

            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
        }
        //==========================================================
        private void label_OnMouseDown(object sender, int x, int y)
        {

            // Clicks on a caption or on the small click area next to the mode value are redirected
            // to the matching value label, so both parts of a row act the same.
            if (sender == labMode_click)
                sender = labMode_val;
            if (sender == labMode)
                sender = labMode_val;
            if (sender == labEffect)
                sender = labEffect_val;
            if (sender == labOctave)
                sender = labOctave_val;
            if (sender == labMidi)
                sender = labMidi_val;
            if (sender == labDryWet)
                sender = labDryWet_val;

            // The effect value is edited with the slider, not through labFocussed; the slider's
            // focus handler then releases any selected label.
            if (sender == labEffect_val)
            {
                slider.setFocus();
                return;
            }

            // The previous selection goes back to the normal text color.
            if (labFocussed != null)
            {
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
            }

            // hide
            sliderImage.setVisible(false);
            sliderImage.draw();

            labFocussed = (GUILabel)sender;
            labFocussed.setFocus();
            labFocussed.setTextColor(foreColor_field_sel);
            labFocussed.draw();

            // A click on the mode value toggles the list, so a second click closes it.
            if (labFocussed == labMode_val)
            {
                // Open mode selector
                listMode.setVisible(!listMode.isVisible());
                if (listMode.isVisible())
                {
                    listMode.scrollToItem(Setup.harmMode);
                    listMode.selectItemByIndex(Setup.harmMode);
                    listMode.setFocus();
                    //

                    comboboxListBg.setSize(listMode.getCurW(), listMode.getCurH());
                    // The backdrop takes the list's size and sits 2 px above it.
                    comboboxListBg.setPos(listMode.getPosX(), listMode.getPosY() - 2);
                    comboboxListBg.setVisible(true);
                    comboboxListBg.draw();
                }
                else
                {
                    comboboxListBg.setVisible(false);
                    comboboxListBg.draw();
                }

                listMode.draw();

                return;
            }
            else
            {
                // wait for a while. Just visibility
                Thread.Sleep(50);
                
                // show
                sliderImage.setPos(labFocussed.getPosX() + 75, labFocussed.getPosY() - 2);
                // The edit cursor is placed 75 px right of the label and 2 px above it.
                sliderImage.setVisible(true);
                sliderImage.draw();
            }

            // For any label other than the mode value the list is closed.
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            //
            listMode.setVisible(false);
            listMode.draw();
        }
        //==========================================================
        private void slider_OnFocusChanged(object sender, bool focus)
        {
            // When the slider gains focus the selected label is released, so later changeValue
            // calls no longer step it.
            if (focus)
                if (labFocussed != null)
                {
                    // hide
                    sliderImage.setVisible(false);
                    sliderImage.draw();

                    labFocussed.setTextColor(foreColor_field);
                    labFocussed.draw();
                    labFocussed = null;
                }
        }
        //==========================================================
        private void slider_OnCursorMoving(object sender, int value)
        {
            // The slider range 0 to 200 fits the byte cast.
            Setup.harmPercEfx = (byte)value;
            Setup.SendNewSetup();

            labEffect_val.setText("" + Setup.harmPercEfx + "%");
            labEffect_val.draw();
        }
        //==========================================================
        public bool escPressed()
        {
            // Esc is handled only while the mode list is open; true tells the caller it was used,
            // and false leaves it to the caller.
            if (listMode.isVisible())
            {
                // close the combobox!
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listMode.setVisible(false);
                listMode.draw();
                //
                if (labFocussed != null)
                {
                    labFocussed.removeFocus();
                    labFocussed.setTextColor(foreColor_field);
                    labFocussed.draw();
                    labFocussed = null;
                }

                return true;
            }

            return false;
        }

        //==========================================================
        public void slide(int value)
        {
            // Steps apply only while the slider has focus; the step is added to the current value.
            if (slider.hasFocus())
            {
                int curVal = slider.getCurrentValue();
                slider.setCurrentValue(curVal + value );
            }

        }
        //==========================================================
        public void LoadInfo()
        {
            // Repeats the mode-dependent row choice made in setVisible, so the correct pair shows
            // after a mode change too.
            if (Setup.harmMode == (byte)0)
            {
                labMidi.setVisible(true);
                labMidi_val.setVisible(true);

                labDryWet.setVisible(false);
                labDryWet_val.setVisible(false);
            }
            else
            {
                labMidi.setVisible(false);
                labMidi_val.setVisible(false);

                labDryWet.setVisible(true);
                labDryWet_val.setVisible(true);
            }
            labMidi.draw();
            labDryWet.draw();

            // harmMode indexes vetMode directly; a value above 1 would throw.
            labMode_val.setText(vetMode[Setup.harmMode]);
            labMode_val.draw();

            labMidi_val.setText("" + Setup.harmMidiTrack);
            labMidi_val.draw();
            //
            labDryWet_val.setText("" + (Setup.harmDryWet - (byte)50));
            labDryWet_val.draw();
            //
            labOctave_val.setText("" + Setup.harmOctave);
            labOctave_val.draw();

            // The effect label's text is updated here but not drawn; callers draw it afterwards.
            slider.setCurrentValue(Setup.harmPercEfx);
            labEffect_val.setText("" + Setup.harmPercEfx + "%");
        }
        //==========================================================
        public void changeValue(int value)
        {
            if (labFocussed == labMidi_val)
            {
                // Keeps the channel within 1 to 16: at 1 with -1 the sum is 0, so 1 is stored; at
                // 16 with +1 the sum of 17 is cut to 16.
                if ((Setup.harmMidiTrack + value) < 1)
                    Setup.harmMidiTrack = 1;
                else
                {
                    Setup.harmMidiTrack += (byte)value;
                    if (Setup.harmMidiTrack > 16)
                        Setup.harmMidiTrack = 16;
                }

                labMidi_val.setText("" + Setup.harmMidiTrack);
                labMidi_val.draw();
            }
            //
            else if (labFocussed == labDryWet_val)
            {
                // Same clamping for the stored dry/wet, 0 to 100.
                if ((Setup.harmDryWet + value) < 0)
                    Setup.harmDryWet = 0;
                else
                {
                    Setup.harmDryWet += (byte)value;
                    if (Setup.harmDryWet > 100)
                        Setup.harmDryWet = 100;
                }

                labDryWet_val.setText("" + (Setup.harmDryWet - (byte)50));
                labDryWet_val.draw();
            }
            //
            else if (labFocussed == labOctave_val)
            {
                // Octave shifts stay within -2 to 2; at 2 with +1 the value 3 is cut back to 2.
                Setup.harmOctave += (short)value;
                if (Setup.harmOctave > 2)
                    Setup.harmOctave = 2;
                if (Setup.harmOctave < -2)
                    Setup.harmOctave = -2;
                
                labOctave_val.setText("" + Setup.harmOctave);
                labOctave_val.draw();
            }
            //
            else if (listMode.isVisible())
            {
                // mode
                if (value > 0)
                    listMode.moveCursorFrw();
                else
                    listMode.moveCursorBkw();
            }

            // Sent on every call, even when no branch above matched.
            Setup.SendNewSetup();
        }
        //==========================================================
        public void select()
        {
            // As in the mouse path, confirming from the keys calls SendNewSetup.
            if (listMode.isVisible())
            {
                // Confirms the highlighted list entry the same way modeList_OnMouseDown does.
                int pos = listMode.getSelectedItemIndex();

                Setup.harmMode = (byte)pos;
                Setup.SendNewSetup();

                LoadInfo();

                listMode.setVisible(false);
                listMode.draw();

                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
            }
        }
        //==========================================================

        private int getFieldYFromRow(int row)
        {
            // Example: row 2 gives 67 + 9 + 2 * 40 = 156 before createField adds its own offset.
            return y0 + y_off + row * h_row;
        }
        //==========================================================
        private int getFieldXFromCol(int col)
        {
            int xoff = 0;

            // Column 0 starts 10 px and column 1 starts 118 px right of x0; any other column
            // starts at x0.
            switch (col)
            {
                case 0:
                    xoff = 10;
                    break;
                //
                case 1:
                    xoff = 118;
                    break;
            }

            return this.x0 + xoff;
        }
        //==========================================================
        private int getFieldWFromCol(int col)
        {
            // Base widths are 70 and 40; any other column gets 0.
            int wd = 0;

            switch (col)
            {
                case 0:
                    wd = 70;
                    break;
                //
                case 1:
                    wd = 40;
                    break;
            }

            return wd;
        }
        //==========================================================
        // 
        private GUILabel createField(int row, int col, string txt, bool editable)
        {
            // Only columns 0 and 1 create a label; for any other column tField stays null, and the
            // call after the branches throws NullReferenceException.
            GUILabel tField = null;

            int sizeDecrease = 0;
            int yOff = 0;
            int xOff = 0;

            // Left column
            if (col == 0)
            {
                // Modify width and height as per graphics
                if (row == 0)
                    sizeDecrease = -21;
                else
                    yOff = 15;
                // In the caption column row 0 is 21 px narrower, rows 1 to 3 move 15 px down, and
                // row 2 is 15 px wider. Example: row 2 ends up at x 179, y 171, width 85.
                if (row == 2)
                    sizeDecrease = 15;

                // Create Label                
                tField = new GUILabel(gui);                
                tField.setBackColor(backColor_panel);
                tField.init(txt,                            //
                        getFieldXFromCol(col),              // int hPos,
                        getFieldYFromRow(row) + yOff,       // int vPos,
                        zLevel,                             // int zLevel,
                        getFieldWFromCol(col) + sizeDecrease,  // int w,
                        h_field,                            // int h,                                            
                        display);                           // int sceneId 
                tField.setTextColor(foreColor_field);
                tField.enableMouseDownEvent();
                tField.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);

                tField.setTextFont(new GL_Font(fontName, 20));

                //
                tField.setVisible(false);
                tField.draw();
            }
                // Right column
            else if (col == 1)
            {
                // Modify width and height as per graphics
                if (row == 0)
                {
                    // The mode value is wider and starts further left: x = 169 + 118 - 75 + 25 =
                    // 237, width 115.
                    sizeDecrease = 75;
                    xOff = 25;
                }
                // Row 1 moves up 8 px; rows 2 and 3 move down 15 px, so row 2 lands at x 287, y
                // 171, width 40.
                if (row == 1)
                    yOff = -8;
                if (row > 1)
                    yOff = 15;

                tField = new GUILabel(gui);
                // The effect value row uses the panel color like the captions; the other value
                // rows get a white field.
                if (row != 1)
                    tField.setBackColor(backColor_field);
                else
                    tField.setBackColor(backColor_panel);
                tField.init(txt,                            //
                        getFieldXFromCol(col) - sizeDecrease + xOff,       // int hPos,
                        getFieldYFromRow(row) + yOff,       // int vPos,
                        zLevel,                             // int zLevel,
                        getFieldWFromCol(col) + sizeDecrease,  // int w,
                        h_field,                            // int h,                                            
                        display);                           // int sceneId 
                tField.setTextColor(foreColor_field);
                tField.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);

                tField.setTextFont(new GL_Font(fontName, 20));
                tField.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);

                // Every field starts hidden; setVisible makes it show.
                tField.setVisible(false);
                tField.draw();
            }

            // General parameters
            tField.enableMouseDownEvent();

            //
            return tField;
        }

        //==========================================================
        protected override void initializeComponents()
        {
            // x0 is set again here; the rows are based on y0.
            y0 = 67;
            x0 = 169;
            x0_btn = x0 + 10;

            // back image for setup 
            backPanel = new GUIPanel(gui);
            backPanel.init("back_setup_harm.png", x0, y0, zLevel, 223 + 1, 173, 0, false, display);
            backPanel.setVisible(false);
            backPanel.draw();

            // slider image
            sliderImage = new GUIPanel(gui);
            // Created off-screen at (1000, 1000); label_OnMouseDown moves it beside the selected
            // label.
            sliderImage.init("edit_cursor.png",
                            1000,
                            1000,
                            zLevel,
                            26,
                            24,         
                            0,          
                            true,
                            display);   
            sliderImage.setVisible(false);
            sliderImage.draw();


            // Left: fields
            labMode = createField(0, 0, "MODE", true);
            Program.help.add(labMode, "mode");
            //
            labEffect = createField(1, 0, "EFFECT", true);
            Program.help.add(labEffect, "effect");
            //
            labMidi = createField(2, 0, "MIDI CH", true);
            Program.help.add(labMidi, "midich");
            // Built at the same row and column as MIDI CH; visibility by harmMode decides which
            // one shows.
            labDryWet = createField(2, 0, "DRY/WET", true);
            Program.help.add(labDryWet, "drywet");
            //
            labOctave = createField(3, 0, "OCTAVE", true);
            Program.help.add(labOctave, "octave");

            // Only created here; setSliderImages initializes it.
            slider = new GUIHorizontalSlider(gui);
            Program.help.add(slider, "effect");

            // Right: fields
            labMode_val = createField(0, 1, "", true);
            Program.help.add(labMode_val, "mode");
            //
            labEffect_val = createField(1, 1, "", true);
            Program.help.add(labEffect_val, "effect");
            //
            labMidi_val = createField(2, 1, "", true);
            Program.help.add(labMidi_val, "midich");
            labDryWet_val = createField(2, 1, "", true);
            Program.help.add(labDryWet_val, "drywet");
            //
            labOctave_val = createField(3, 1, "", true);
            Program.help.add(labOctave_val, "octave");

            {
                // Extra click area 70 px right of the mode value's column start, at x 357, 25 by
                // 20, which also opens the mode list.
                labMode_click = new GUILabel(gui);
                labMode_click.setBackColor(0xFF000000);
                labMode_click.init("",
                                    getFieldXFromCol(1) + 70,
                                    getFieldYFromRow(0),
                                    zLevel,
                                    25,
                                    20,
                                    display);
                labMode_click.setTextColor(foreColor_field);
                labMode_click.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labMode_click.enableMouseDownEvent();
                
                labMode_click.setVisible(false);
                labMode_click.draw();
            }

            // comboboxes
            comboboxListBg = new GUIPanel(gui);
            // Its size and position are reset to match listMode each time the list opens.
            comboboxListBg.init(
                            0,
                            200,
                            200,
                            zLevel + 1,
                            1000,
                            1000,
                            display);
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();

            // Cursor mode selector
            listMode = new GUICursorList(gui, new ComboboxSimpleListCell(gui, true),
                                                    GUIScrollList.ScrollType.Vertical);
            listMode.setBorderSize(1, 1, 1, 1);
            listMode.init(      GraphicLib.RGB(255, 255, 255),
                                230,
                                y0 + 32,
                                zLevel + 1,
                                154,
                                60,                 //to have three visible rows
                                display);
            // A cell length of 20 against the list height of 60 gives the three visible rows.
            listMode.setCellLength(20);
            listMode.setVisible(false);
            listMode.draw();
        
        }
        //==========================================================
        public static int WIDTH = 679;
        //==========================================================
    }
}
