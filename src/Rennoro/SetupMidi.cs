/*
 * Runs a MIDI setup screen that shows values from the static Setup fields and writes the user's
 * changes back to them. The constructor builds every widget hidden through initializeComponents
 * and fills the two option arrays. setCheckImage must run before the screen is shown, because
 * LoadInfo and setVisible use the check buttons it creates. Touches go to label_OnMouseDown, which
 * either toggles a yes/no option, opens one of two dropdown lists, or focuses a numeric field.
 * Outside input then arrives through changeValue, select and escPressed, all steered by the shared
 * labFocussed field.
 */
using System;
using GUI;

namespace Rennoro
{
	class SetupMidi : GUIView
	{
		// ************************ public static members ***********************
		public static int	WIDTH = 679;
		// ************************ layout members ******************************
		private int x0 = 169, x0_btn = 10;
		private int	zLevel = 1;
		private int	y_off = 9;
		private int	h_row = 41, w_row = 220;
		private int h_field = 22, w_lab = 125, w_space = 15;
		// ************************ private members *****************************
		private int			y0;
		/// <summary>
		/// Passed unchanged to every widget init call on this screen.
		/// </summary>
		private byte		display;
		//
		private GUIPanel	backPanel;
		//
		private GUILabel	labMelody;
		private GUILabel	labChord;
		private GUILabel	labMidi;
		private GUILabel	labClickCnt;
		private GUILabel	labGlobal;
		private GUILabel	labClockMidiOut;
		
		private GUILabel	labMelody_val;
		private GUILabel	labChord_val;
		private GUILabel	labMidi_val;
		private GUILabel	labClickCnt_val;
		private GUILabel	labGlobal_val;
		private GUILabel	labClockMidiOut_val;
		
		private GUILabel	labChord_click;
		private GUILabel	labMidi_click;
		/// <summary>
		/// The value label that currently has focus and the highlight colour, or null; changeValue,
		/// escPressed and setVisible all depend on it.
		/// </summary>
		private GUILabel	labFocussed;

		/// <summary>
		/// Cursor image shown beside a focused numeric field; it sits off-screen until a field is
		/// focused.
		/// </summary>
		private GUIPanel	sliderImage;
		private GUIPanel	comboboxListBg;
		private GUICursorList	listChord;
		private GUICursorList	listMidi;
		//
		private GUIButton	butClickCnt;
		private GUIPanel	buttonCheck;
		private GUIButton	butClockMidiOut;
		//
		private uint		backColor_panel = GraphicLib.RGB(255, 182, 0);
		private uint		backColor_field = GraphicLib.RGB(255, 255, 255);
		//
		private uint		foreColor_panel = GraphicLib.RGB(255, 255, 255);
		private uint		foreColor_field = GraphicLib.RGB(27, 24, 54);
		private uint		foreColor_field_sel = 0xFF5200;
		private string		fontName = "TitilliumMaps26L-750wt";
		//
		private string[]	vetMidi;
		/// <summary>
		/// Option texts for the CHORD MODE list; Setup.internChordMode is used as an index into
		/// this array.
		/// </summary>
		private string[]	vetChord;
		//
		#region private members
		private int getFieldYFromRow(int row) {
			// Top of a grid row, rows being h_row apart; for example, row 2 gives 79 + 9 + 2*41 =
			// 170 once y0 is set.
			return y0 + y_off + (row * h_row);
		}
		
		private int getFieldXFromCol(int col) {
			// Left edge of a grid column; for example, column 1 gives 169 + 5 + 220 = 394.
			return x0 + 5 + (col * w_row);
		}
		
		/// <summary>
		/// Builds a descriptor label at a grid cell, hidden, routing its touches to
		/// label_OnMouseDown so a tap on the caption acts like a tap on its value.
		/// </summary>
		private GUILabel createDescrField(int row, int col, String txt, bool editable) {
			GUILabel	lab = null;
			
			lab = new GUILabel(gui);
			lab.setBackColor(backColor_panel);
			lab.init(txt, getFieldXFromCol(col), getFieldYFromRow(row), zLevel, w_lab, h_field, display);
			lab.setTextColor(foreColor_field);
			lab.enableMouseDownEvent();
			lab.OnMouseDown += new GUIBase.MouseDownEventHandler(this.label_OnMouseDown);
			lab.setTextFont(new GL_Font(fontName, 20));
			lab.setVisible(false);
			lab.draw();
			return lab;
		}

		/// <summary>
		/// Creates a hidden check button drawn from the buttonCheck image field, so setCheckImage
		/// assigns that field before calling this; the text is white when unchecked and a different
		/// colour when selected.
		/// </summary>
		private GUIButton createCheckButton(int x, int y, GUIPanel bgButton, String text) {
			GUIButton	btn;

			btn = new GUIButton(gui);
			btn.init(buttonCheck, x, y, zLevel, display);
			btn.setBackColor(backColor_panel);
			btn.setHorizAlign(6);
			btn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			btn.setText(text);
			btn.setTextColorForState(0xFFFFFF, GUIButton.States.DEFAULT);
			btn.setTextColorForState(0x5CC3, GUIButton.States.SELECTED);
			btn.setState(GUIButton.States.DEFAULT);
			btn.enableMouseDownEvent();
			btn.setVisible(false);
			btn.draw();
			return btn;
		}

		#region key handling delegate
		public event touchEventHandler KeyHit;
		/// <summary>
		/// Wraps the key code in event args and raises KeyHit only when at least one handler is
		/// attached.
		/// </summary>
		protected virtual void OnKeyHit(PanelTouch.virtualKey code) {
			virtualKeybEventArgs	e;
			
			e = new virtualKeybEventArgs(code);
			if (KeyHit != null) {
				KeyHit(this, e);
			}
		}
		#endregion

		#region override from GUIView
		protected override void initializeComponents ()
		{
			// y0 must be set before any getFieldYFromRow call below, since every row position is
			// derived from it.
			y0 = 79;
			x0 = 169;
			x0_btn = x0 + 10;
			this.backPanel = new GUIPanel(this.gui);
			this.backPanel.init("back_setup_midi.png", this.x0, this.y0, this.zLevel, 440, 161, 0, false, this.display);
			this.backPanel.setVisible(false);
			this.backPanel.draw();
			
			this.sliderImage = new GUIPanel(this.gui);
			// Placed at 1000,1000 so it stays off-screen until label_OnMouseDown moves it next to
			// a focused field.
			this.sliderImage.init("edit_cursor.png", 1000, 1000, this.zLevel, 26, 24, 0, true, this.display);
			//
			this.sliderImage.setVisible(false);
			this.sliderImage.draw();
				
			// first row
			this.labMelody = this.createDescrField(0, 0, "MELODY TRACK", true);
			Program.help.add(labMelody, "melodytrack");
			this.labChord = this.createDescrField(1, 0, "CHORD MODE", true);
			Program.help.add(labChord, "chord");
			this.labMidi = this.createDescrField(2, 0, "MIDI IN", true);
			Program.help.add(labMidi, "mididin");
			this.labClickCnt = this.createDescrField(3, 0, "CLICK COUNT IN", true);
			Program.help.add(labClickCnt, "clickcount");
			// Value labels start at the column edge plus w_lab + w_space, for example 174 + 125 +
			// 15 = 314 in column 0.
			this.labMelody_val = new GUILabel(gui);
			labMelody_val.setBackColor(backColor_field);
			labMelody_val.init("", getFieldXFromCol(0) + w_lab + w_space, getFieldYFromRow(0), zLevel, 30, h_field, display);
			labMelody_val.setTextColor(foreColor_field);
			labMelody_val.enableMouseDownEvent();
			labMelody_val.OnMouseDown += new GUIBase.MouseDownEventHandler(this.label_OnMouseDown);
			labMelody_val.setTextFont(new GL_Font(fontName, 20));
			labMelody_val.setHorizAlign(6);
			labMelody_val.setVisible(false);
			labMelody_val.draw();
			Program.help.add(labMelody_val, "melodytrack");
			this.labChord_val = new GUILabel(gui);
			labChord_val.setBackColor(backColor_field);
			labChord_val.init("", getFieldXFromCol(0) + w_lab + w_space, getFieldYFromRow(1), zLevel, 110, h_field, display);
			labChord_val.setTextColor(foreColor_field);
			labChord_val.enableMouseDownEvent();
			labChord_val.OnMouseDown += new GUIBase.MouseDownEventHandler(this.label_OnMouseDown);
			labChord_val.setTextFont(new GL_Font(fontName, 20));
			labChord_val.setHorizAlign(6);
			labChord_val.setVisible(false);
			labChord_val.draw();
			Program.help.add(labChord_val, "chord");
			this.labMidi_val = new GUILabel(gui);
			labMidi_val.setBackColor(backColor_field);
			labMidi_val.init("", getFieldXFromCol(0) + w_lab + w_space, getFieldYFromRow(2), zLevel, 110, h_field, display);
			labMidi_val.setTextColor(foreColor_field);
			labMidi_val.enableMouseDownEvent();
			labMidi_val.OnMouseDown += new GUIBase.MouseDownEventHandler(this.label_OnMouseDown);
			labMidi_val.setTextFont(new GL_Font(fontName, 20));
			labMidi_val.setHorizAlign(6);
			labMidi_val.setVisible(false);
			labMidi_val.draw();
			Program.help.add(labMidi_val, "mididin");
			this.labClickCnt_val = new GUILabel(gui);
			labClickCnt_val.setBackColor(backColor_panel);
			// The yes/no text is offset by 40 instead of w_space, leaving room for the check
			// button that setCheckImage places at offset 10.
			labClickCnt_val.init("", getFieldXFromCol(0) + w_lab + 40, getFieldYFromRow(3), zLevel, 30, h_field, display);
			labClickCnt_val.setTextColor(foreColor_field);
			labClickCnt_val.enableMouseDownEvent();
			labClickCnt_val.OnMouseDown += new GUIBase.MouseDownEventHandler(this.label_OnMouseDown);
			labClickCnt_val.setTextFont(new GL_Font(fontName, 20));
			labClickCnt_val.setHorizAlign(0);
			labClickCnt_val.setVisible(false);
			labClickCnt_val.draw();
			Program.help.add(labClickCnt_val, "clickcount");

			// second row
			this.labGlobal = this.createDescrField(0, 1, "GLOBAL TRANSP.", true);
			Program.help.add(labGlobal, "global");
			this.labGlobal_val = new GUILabel(gui);
			labGlobal_val.setBackColor(backColor_field);
			labGlobal_val.init("", getFieldXFromCol(1) + w_lab + w_space, getFieldYFromRow(0), zLevel, 30, h_field, display);
			labGlobal_val.setTextColor(foreColor_field);
			labGlobal_val.enableMouseDownEvent();
			labGlobal_val.OnMouseDown += new GUIBase.MouseDownEventHandler(this.label_OnMouseDown);
			labGlobal_val.setTextFont(new GL_Font(fontName, 20));
			labGlobal_val.setHorizAlign(6);
			labGlobal_val.setVisible(false);
			labGlobal_val.draw();
			Program.help.add(labGlobal_val, "global");
			this.labClockMidiOut = this.createDescrField(3, 1, "CLOCK MIDI OUT", true);
			Program.help.add(labClockMidiOut, "clockmidiout");
			this.labClockMidiOut_val = new GUILabel(gui);
			labClockMidiOut_val.setBackColor(backColor_panel);
			labClockMidiOut_val.init("", getFieldXFromCol(1) + w_lab + 40, getFieldYFromRow(3), zLevel, 30, h_field, display);
			labClockMidiOut_val.setTextColor(foreColor_field);
			labClockMidiOut_val.enableMouseDownEvent();
			labClockMidiOut_val.OnMouseDown += new GUIBase.MouseDownEventHandler(this.label_OnMouseDown);
			labClockMidiOut_val.setTextFont(new GL_Font(fontName, 20));
			labClockMidiOut_val.setHorizAlign(0);
			labClockMidiOut_val.setVisible(false);
			labClockMidiOut_val.draw();
			Program.help.add(labClockMidiOut_val, "clockmidiout");

			// specific parameter, drawn after the field to hide it if combobox is shown
			this.labChord_click = new GUILabel(gui);
			labChord_click.setBackColor(0xff000000);
			// Sits at 314 + 115 = 429, just right of the 110-wide chord value label; taps on it
			// are redirected to labChord_val.
			labChord_click.init("", getFieldXFromCol(0) + w_lab + w_space + 115, getFieldYFromRow(1), zLevel, 25, 20, display);
			labChord_click.setTextColor(foreColor_field);
			labChord_click.OnMouseDown += new GUIBase.MouseDownEventHandler(this.label_OnMouseDown);
			labChord_click.enableMouseDownEvent();
			labChord_click.setVisible(false);
			labChord_click.draw();
			this.labMidi_click = new GUILabel(gui);
			labMidi_click.setBackColor(0xff000000);
			labMidi_click.init("", getFieldXFromCol(0) + w_lab + w_space + 115, getFieldYFromRow(2), zLevel, 25, 20, display);
			labMidi_click.setTextColor(foreColor_field);
			labMidi_click.OnMouseDown += new GUIBase.MouseDownEventHandler(this.label_OnMouseDown);
			labMidi_click.enableMouseDownEvent();
			labMidi_click.setVisible(false);
			labMidi_click.draw();
			
			// lists
			comboboxListBg = new GUIPanel(gui);
			// Created at a size of 1000x1000 as a placeholder; each time a list opens, it is
			// resized and moved to that list's bounds.
			comboboxListBg.init(0, 200, 200, zLevel+1, 1000, 1000, display);
			comboboxListBg.setVisible(false);
			comboboxListBg.draw();

			this.listChord = new GUICursorList(this.gui, new ComboboxSimpleListCell(gui, true), GUIScrollList.ScrollType.Vertical);
			listChord.setBorderSize(1, 1, 1, 1);
			// At y0 + 71 = 150 the list opens just below the chord value field (row 1 spans 129 to
			// 151); its height of 62 with 20-pixel cells fits about three rows.
			listChord.init(GraphicLib.RGB(255, 255, 255), 305, y0+71, zLevel+1, 150, 62, display);
			listChord.setCellLength(20);
			listChord.setVisible(false);
			listChord.draw();
			
			this.listMidi = new GUICursorList(this.gui, new ComboboxSimpleListCell(gui, true), GUIScrollList.ScrollType.Vertical);
			listMidi.setBorderSize(1, 1, 1, 1);
			// One h_row lower, so it opens just below the MIDI IN value field at 170 to 192.
			listMidi.init(GraphicLib.RGB(255, 255, 255), 305, y0+71+h_row, zLevel+1, 150, 62, display);
			listMidi.setCellLength(20);
			listMidi.setVisible(false);
			listMidi.draw();
		}
		#endregion
		#endregion
		/// <summary>
		/// Item delegate for listMidi; indices stay below vetMidi.Length because showComponents
		/// sets that as the item count.
		/// </summary>
		private object midiListAtIndex(int i) {
			return vetMidi[i];
		}
		private object chordListAtIndex(int i) {
			return vetChord[i];
		}

		public SetupMidi(GUIController gCtrl) : base (gCtrl)
		{
			// Builds the widgets before the option arrays exist; nothing in initializeComponents
			// reads them.
			this.initializeComponents();
			vetMidi = new String[3];
			vetMidi[0] = "Keyb Mode";
			vetMidi[1] = "Seq Mode";
			vetMidi[2] = "Disabled";
			vetChord = new String[2];
			vetChord[0] = "Italian";
			vetChord[1] = "Internat.";
		}
		/// <summary>
		/// Stores the shared check image and creates both toggle buttons 5 pixels above row 3,
		/// wiring each to its own toggle handler.
		/// </summary>
		public void setCheckImage(GUIPanel check) {
			this.buttonCheck = check;
			this.butClickCnt = createCheckButton(getFieldXFromCol(0) + w_lab + 10, getFieldYFromRow(3) - 5, buttonCheck, "");
			this.butClickCnt.OnMouseDown += new GUIBase.MouseDownEventHandler(this.BtnCheck_OnMouseDown);
			Program.help.add(butClickCnt, "clickcount");
			this.butClockMidiOut = createCheckButton(getFieldXFromCol(1) + w_lab + 10, getFieldYFromRow(3) - 5, buttonCheck, "");
			this.butClockMidiOut.OnMouseDown += new GUIBase.MouseDownEventHandler(this.butClockMidiOut_OnMouseDown);
			Program.help.add(butClockMidiOut, "clockmidiout");
		}


		/// <summary>
		/// Shows or hides all static widgets, but always hides both lists and their background and
		/// drops any focus, so the screen reopens with nothing open or highlighted.
		/// </summary>
		private void setVisible(bool mode) {
			backPanel.setVisible(mode);
			
			labMelody.setVisible(mode);
			labGlobal.setVisible(mode);
			labChord.setVisible(mode);
			labMidi.setVisible(mode);
			labClickCnt.setVisible(mode);
			
			labGlobal_val.setVisible(mode);
			labMelody_val.setVisible(mode);
			labChord_val.setVisible(mode);
			labMidi_val.setVisible(mode);
			labClickCnt_val.setVisible(mode);
			
			labChord_click.setVisible(mode);
			labMidi_click.setVisible(mode);
			
			butClickCnt.setVisible(mode);
			
			comboboxListBg.setVisible(false);
			comboboxListBg.draw();
			listMidi.setVisible(false);
			listMidi.draw();
			listChord.setVisible(false);
			listChord.draw();
			if (labFocussed != null) {
				sliderImage.setVisible(false);
				sliderImage.draw();
				labFocussed.removeFocus();
				labFocussed.setTextColor(foreColor_field);
				labFocussed = null;
			}
							
			backPanel.draw();
			labGlobal.draw();
			labMelody.draw();
			labChord.draw();
			labMidi.draw();
			labClickCnt.draw();
			butClickCnt.draw();

			labMidi_click.draw();
			labChord_click.draw();
			
			labGlobal_val.draw();
			labMelody_val.draw();
			labChord_val.draw();
			labMidi_val.draw();
			labClickCnt_val.draw();

			labClockMidiOut.setVisible(mode);
			labClockMidiOut_val.setVisible(mode);
			butClockMidiOut.setVisible(mode);
			labClockMidiOut.draw();
			labClockMidiOut_val.draw();
			butClockMidiOut.draw();
		}
		protected override void showComponents ()
		{
			// Runs before setVisible(true), so the labels already hold current values when
			// setVisible draws them.
			LoadInfo();

			this.setVisible(true);
			// The handlers added here are removed in hideComponents; keeping the two in pairs
			// stops repeated show calls from stacking duplicate handlers.
			this.listMidi.setItemsCount(vetMidi.Length);
			this.listMidi.setItemDelegate(new GUI.ListItemDelegate(this.midiListAtIndex));
			this.listMidi.enableMouseDownEvent();
			this.listMidi.OnMouseDown += new GUIBase.MouseDownEventHandler(this.midiList_OnMouseDown);
			this.listChord.setItemsCount(vetChord.Length);
			this.listChord.setItemDelegate(new GUI.ListItemDelegate(this.chordListAtIndex));
			this.listChord.enableMouseDownEvent();
			this.listChord.OnMouseDown += new GUIBase.MouseDownEventHandler(this.chordList_OnMouseDown);
			Program.helpForm.setWindow("midisetup");
		}
		protected override void hideComponents ()
		{
			setVisible(false);
			// A new delegate with the same target and method compares equal, so this removes the
			// handler that was added in showComponents.
			this.listMidi.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.midiList_OnMouseDown);
			this.listChord.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.chordList_OnMouseDown);
		}
		
		/// <summary>
		/// Commits the touched entry: the list index becomes Setup.midiInEn, LoadInfo refreshes the
		/// label from vetMidi, and the list closes.
		/// </summary>
		private void midiList_OnMouseDown(object sender, int x, int y) {
			int	val;
			
			val = (byte)listMidi.getSelectedItemIndex();
			Setup.midiInEn = (byte) val;
			this.LoadInfo();
			this.listMidi.setVisible(false);
			this.listMidi.draw();
			comboboxListBg.setVisible(false);
			comboboxListBg.draw();
		}
		
		/// <summary>
		/// Same as midiList_OnMouseDown, but for the chord list and Setup.internChordMode.
		/// </summary>
		private void chordList_OnMouseDown(object sender, int x, int y) {
			int	val;
			
			val = (byte)listChord.getSelectedItemIndex();
			Setup.internChordMode = (byte)val;
			this.LoadInfo();
			this.listChord.setVisible(false);
			this.listChord.draw();
			comboboxListBg.setVisible(false);
			comboboxListBg.draw();
		}
		
		private void label_OnMouseDown(object sender, int x, int y) {
			// Maps captions and the small click areas to their value labels, so every tap below is
			// handled as a tap on a value field.
			if (sender == labMidi_click) {
				sender = labMidi_val;
			}
			if (sender == labChord_click) {
				sender = labChord_val;
			}
			if (sender == labGlobal) {
				sender = labGlobal_val;
			}
			if (sender == labMelody) {
				sender = labMelody_val;
			}
			if (sender == labChord) {
				sender = labChord_val;
			}
			if (sender == labMidi) {
				sender = labMidi_val;
			}
			if (sender == labClickCnt) {
				sender = labClickCnt_val;
			}
			if (sender == labClockMidiOut) {
				sender = labClockMidiOut_val;
			}
			// The yes/no rows never take focus; a tap on them only toggles the option, just as
			// pressing the check button does.
			if (sender == labClickCnt_val) {
				BtnCheck_OnMouseDown(null, 0, 0);
				return;
			}
			if (sender == labClockMidiOut_val) {
				butClockMidiOut_OnMouseDown(null, 0, 0);
				return;
			}
			// Restores the normal text colour of the previous field before the new one is
			// highlighted.
			if (labFocussed != null) {
				labFocussed.setTextColor(foreColor_field);
				labFocussed.draw();
			}
			sliderImage.setVisible(false);
			sliderImage.draw();
			labFocussed = (GUILabel) sender;
			labFocussed.setFocus();
			labFocussed.setTextColor(foreColor_field_sel);
			labFocussed.draw();
			// show combobox list
			if (labFocussed == labMidi_val) {
				// A second tap on the same field closes the list again; labFocussed stays set in
				// that case.
				this.listMidi.setVisible(!listMidi.isVisible());
				if (this.listMidi.isVisible()) {
					// Opening scrolls to and selects the stored value, so select or an outside
					// click commits the current choice unless the cursor is moved.
					this.listMidi.scrollToItem(Setup.midiInEn);
					this.listMidi.selectItemByIndex(Setup.midiInEn);
					this.listMidi.setFocus();
					this.comboboxListBg.setSize(listMidi.getCurW(), listMidi.getCurH());
					this.comboboxListBg.setPos(listMidi.getPosX(), listMidi.getPosY()-2);
					this.comboboxListBg.setVisible(true);
					this.comboboxListBg.draw();
				} else {
					this.comboboxListBg.setVisible(false);
					this.comboboxListBg.draw();
				}
				// Only one list can be open, so the other list is hidden.
				this.listChord.setVisible(false);
				this.listChord.draw();
				this.listMidi.draw();
			} else if (labFocussed == labChord_val) {
				this.listChord.setVisible(!listChord.isVisible());
				if (this.listChord.isVisible()) {
					this.listChord.scrollToItem(Setup.internChordMode);
					this.listChord.selectItemByIndex(Setup.internChordMode);
					this.listChord.setFocus();
					this.comboboxListBg.setSize(listChord.getCurW(), listChord.getCurH());
					this.comboboxListBg.setPos(listChord.getPosX(), listChord.getPosY()-2);
					this.comboboxListBg.setVisible(true);
					this.comboboxListBg.draw();
				} else {
					this.comboboxListBg.setVisible(false);
					this.comboboxListBg.draw();
				}
				this.listMidi.setVisible(false);
				this.listMidi.draw();
				this.listChord.draw();
			} else {
				// Blocks the calling thread for 50 ms before the cursor image is drawn.
				System.Threading.Thread.Sleep(50);

				// Remaining targets are the numeric fields (global transpose, melody track); the
				// cursor image is drawn 47 pixels right of the field's left edge.
				sliderImage.setPos(labFocussed.getPosX() + 47, labFocussed.getPosY());
				sliderImage.setVisible(true);
				sliderImage.draw();
				comboboxListBg.setVisible(false);
				comboboxListBg.draw();
				this.listMidi.setVisible(false);
				this.listMidi.draw();
				this.listChord.setVisible(false);
				this.listChord.draw();
			}
		}
		
		/// <summary>
		/// Reloads every value label from Setup; midiInEn must be 0 to 2 and internChordMode must
		/// be 0 or 1, or the array lookups throw.
		/// </summary>
		public void LoadInfo() {
			this.labGlobal_val.setText("" + Setup.GlobalTranspose);
			this.labGlobal_val.draw();
			this.labMelody_val.setText("" + Setup.melodyTrack);
			this.labMelody_val.draw();
			this.labMidi_val.setText(this.vetMidi[Setup.midiInEn]);
			this.labMidi_val.draw();
			this.labChord_val.setText( this.vetChord[Setup.internChordMode]);
			this.labChord_val.draw();
			// Any nonzero value counts as "yes"; the button states and yes/no texts are set here
			// but not drawn, and setVisible draws them when the screen is shown.
			if (Setup.ClickCountIn == 0) {
				this.butClickCnt.setState(GUIButton.States.DEFAULT);
				this.labClickCnt_val.setText("no");
			} else {
				this.butClickCnt.setState(GUIButton.States.SELECTED);
				this.labClickCnt_val.setText("yes");
			}
			if (Setup.ClockMidiOut == 0) {
				this.butClockMidiOut.setState(GUIButton.States.DEFAULT);
				this.labClockMidiOut_val.setText("no");
			} else {
				this.butClockMidiOut.setState(GUIButton.States.SELECTED);
				this.labClockMidiOut_val.setText("yes");
			}
		}

		/// <summary>
		/// Applies a step from an outside control to the focused field, or moves the cursor of the
		/// open list when no numeric field is focused.
		/// </summary>
		public void changeValue(int value) {
			if (labFocussed == labGlobal_val) {
				// Clamps transpose to -12..12; for example, 10 + 5 gives 15, stored as 12, and -10
				// - 5 gives -15, stored as -12.
				if ((Setup.GlobalTranspose + value) < -12) Setup.GlobalTranspose = -12;
				else { 
					Setup.GlobalTranspose = (short)(Setup.GlobalTranspose + value);
					if (Setup.GlobalTranspose > 12) Setup.GlobalTranspose = 12;
				}
				labGlobal_val.setText("" + Setup.GlobalTranspose);
				labGlobal_val.draw();
				// Lets the rest of the program pick up the new transpose value right away.
				Program.updateTransposeValue();
			}
			if (labFocussed == labMelody_val) {
				// The sum is computed as an int, so a negative result is caught before the byte
				// cast; the range is 0..16, so for example 15 + 3 gives 16.
				if ((Setup.melodyTrack + value) < 0) Setup.melodyTrack = 0;
				else {
					Setup.melodyTrack = (byte)(Setup.melodyTrack + value);
					if (Setup.melodyTrack > 16) Setup.melodyTrack = 16;
				}
				labMelody_val.setText("" + Setup.melodyTrack);
				labMelody_val.draw();
			} else {
				// The chord list is checked first; a negative step moves the cursor back and any
				// other step moves it forward.
				if (this.listChord.isVisible()) {
					if (value < 0) this.listChord.moveCursorBkw();
					else this.listChord.moveCursorFrw();
				} else if (this.listMidi.isVisible()) {
					if (value < 0) this.listMidi.moveCursorBkw();
					else this.listMidi.moveCursorFrw();
				}
				
			}
		}
		
		/// <summary>
		/// Returns true when escape was used to close an open list without committing its choice;
		/// it expects labFocussed to be set, which holds because lists only open through
		/// label_OnMouseDown.
		/// </summary>
		public bool escPressed() {
			if (listChord.isVisible() || listMidi.isVisible()) {
				comboboxListBg.setVisible(false);
				comboboxListBg.draw();
				listChord.setVisible(false);
				listChord.draw();
				listMidi.setVisible(false);
				listMidi.draw();
				labFocussed.removeFocus();
				labFocussed.setTextColor(foreColor_field);
				labFocussed.draw();
				labFocussed = null;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Commits the highlighted entry of whichever list is open, in the same way the list touch
		/// handlers do, and does nothing when no list is open.
		/// </summary>
		public void select() {
			int	val;
			
			if (listMidi.isVisible()) {
				val = (byte)listMidi.getSelectedItemIndex();
				Setup.midiInEn = (byte) val;
				this.LoadInfo();
				this.listMidi.setVisible(false);
				this.listMidi.draw();
				comboboxListBg.setVisible(false);
				comboboxListBg.draw();
			} else if (listChord.isVisible()) {
				val = (byte)listChord.getSelectedItemIndex();
				Setup.internChordMode = (byte)val;
				this.LoadInfo();
				this.listChord.setVisible(false);
				this.listChord.draw();
				comboboxListBg.setVisible(false);
				comboboxListBg.draw();
			}
		}
		
		private void butClockMidiOut_OnMouseDown(object sender, int x, int y) {
			// The button's current state decides the new value: unchecked becomes 1/"yes", checked
			// becomes 0/"no".
			if (this.butClockMidiOut.getState() == GUIButton.States.DEFAULT) {
				Setup.ClockMidiOut = 1;
				this.butClockMidiOut.setState(GUIButton.States.SELECTED);
				this.butClockMidiOut.draw();
				this.labClockMidiOut_val.setText("yes");
				this.labClockMidiOut_val.draw();
			} else {
				Setup.ClockMidiOut = 0;
				this.butClockMidiOut.setState(GUIButton.States.DEFAULT);
				this.butClockMidiOut.draw();
				this.labClockMidiOut_val.setText("no");
				this.labClockMidiOut_val.draw();
			}
		}
		
		/// <summary>
		/// Toggles Setup.ClickCountIn the same way; label_OnMouseDown calls it with null and zeros
		/// when the yes/no label is tapped.
		/// </summary>
		private void BtnCheck_OnMouseDown(object sender, int x, int y) {
			if (this.butClickCnt.getState() == GUIButton.States.DEFAULT) {
				Setup.ClickCountIn = 1;
				this.butClickCnt.setState(GUIButton.States.SELECTED);
				this.butClickCnt.draw();
				this.labClickCnt_val.setText("yes");
				this.labClickCnt_val.draw();
			} else {
				Setup.ClickCountIn = 0;
				this.butClickCnt.setState(GUIButton.States.DEFAULT);
				this.butClickCnt.draw();
				this.labClickCnt_val.setText("no");
				this.labClickCnt_val.draw();
			}
		}
	}
}
