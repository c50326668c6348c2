/*
 * Shows the system settings panel with fields for UI language, keyboard layout and brightness,
 * plus a factory reset button, all reading and writing the static Setup values. The constructor
 * builds hidden widgets, setSliderImages initialises the brightness slider, and showComponents
 * loads current values, makes everything visible and attaches handlers that hideComponents
 * detaches. Clicking a language or keyboard field highlights it and opens one shared ComboboxView
 * beneath it, whose commit delegate stores the chosen index and refreshes the labels. The owning
 * form forwards keys through escPressed, slide, changeValue and select, which act on the slider or
 * the open list.
 */
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading;
using System.Drawing.Imaging;

namespace Rennoro
{
	class SetupSystem : GUI.GUIView
	{
		/// <summary>
		/// Raised by OnKeyHit with the virtual key wrapped in virtualKeybEventArgs.
		/// </summary>
		public event touchEventHandler KeyHit;

		protected virtual void OnKeyHit(PanelTouch.virtualKey code)
		{
			virtualKeybEventArgs e = new virtualKeybEventArgs(code);
			// With no subscribers the key is dropped.
			if (KeyHit != null)
				KeyHit(this, e);
		}
		
		/// <summary>
		/// Item source for both drop-downs: returns the translated name at index i of vetLang,
		/// which is why the combobox is told not to translate again.
		/// </summary>
		object modeListAtIndex(int i)
		{
			return Program.translate(vetLang[i]);
		}

		/// <summary>
		/// Overwritten with 121 in initializeComponents before any layout uses it.
		/// </summary>
		int x0 = 399;
		int x0_btn = 0 + 10;

		int zLevel = 1;
		int y_off = 15;
		/// <summary>
		/// Row pitch and column pitch of the two-column grid used by getFieldYFromRow and
		/// getFieldXFromCol.
		/// </summary>
		int h_row = 54;
		int w_row = 279;
		int h_field = 22;

		uint backColor_panel = GUI.GraphicLib.RGB(255, 182, 0);
		uint backColor_field = GUI.GraphicLib.RGB(255, 255, 255);
		uint foreColor_panel = GUI.GraphicLib.RGB(255, 255, 255);
		uint foreColor_field = GUI.GraphicLib.RGB(27, 24, 54);
		uint foreColor_field_sel = 0xFF5200;

		string fontName	= "TitilliumMaps26L-750wt";
		/// <summary>
		/// Names listed in both drop-downs; Setup.lang and Setup.keybLayout store an index into it.
		/// </summary>
		string[] vetLang;

		int y0;
		int wsl1 = 150, hsl1 = 11;
		byte display;
		public static int WIDTH = 679;

		GUI.GUIPanel backPanel;

		GUI.GUILabel labLang;
		GUI.GUILabel labKeyb;
		GUI.GUILabel labBrig;
		GUI.GUILabel labFactory;
		GUI.GUIHorizontalSlider slider;

		GUI.GUILabel labLang_val;
		GUI.GUILabel labKeyb_val;
		GUI.GUILabel labBrig_val;
		GUI.GUILabel labLang_click;
		GUI.GUILabel labKeyb_click;
		/// <summary>
		/// Value label currently highlighted with foreColor_field_sel, or null; cleared when the
		/// panel is toggled, when Esc closes the list or when the slider gains focus.
		/// </summary>
		GUI.GUILabel labFocussed = null;

		GUI.GUIPanel effectSliderOver;
		GUI.GUIPanel effectSliderCursor;
		GUI.GUIPanel bkgBtn;

		/// <summary>
		/// Single drop-down shared by the language and keyboard fields; each click refills it and
		/// swaps its commit delegate.
		/// </summary>
		ComboboxView combobox;
		GUI.GUIButton btnFactory;
		
		//----------------------------------------------------------------------------------------------
		public SetupSystem(GUI.GUIController gCtrl) : base(gCtrl)
		{
			// initializeComponents runs before vetLang exists; vetLang is read only by LoadInfo,
			// the click handler and the item source, all reached after construction.
			initializeComponents();
			vetLang = new string[2];
			vetLang[0] = "English";
			vetLang[1] = "Italian";
		}
		//----------------------------------------------------------------------------------------------
		void setVisible(bool mode)
		{
			// Shared by show and hide: sets every widget's visibility, closes the drop-down in
			// both cases, resets the factory button and drops any highlight, then redraws each
			// widget so the change appears.
			backPanel.setVisible(mode);

			labLang.setVisible(mode);
			labKeyb.setVisible(mode);
			labBrig.setVisible(mode);
			labFactory.setVisible(mode);
			slider.setVisible(mode);

			labLang_val.setVisible(mode);
			labKeyb_val.setVisible(mode);
			labBrig_val.setVisible(mode);
			labLang_click.setVisible(mode);
			labKeyb_click.setVisible(mode);
			combobox.Hide();
			
			btnFactory.setState(GUI.GUIButton.States.DEFAULT);
			btnFactory.setVisible(mode);
			
			if (labFocussed != null) {
				labFocussed.removeFocus();
				labFocussed.setTextColor(foreColor_field);
				labFocussed = null;
			}


			backPanel.draw();

			labLang.draw();
			labKeyb.draw();
			labBrig.draw();
			labFactory.draw();
			slider.draw();

			labLang_val.draw();
			labKeyb_val.draw();
			labBrig_val.draw();
			labLang_click.draw();
			labKeyb_click.draw();
			btnFactory.draw();
		}

		//----------------------------------------------------------------------------------------------
		protected override void showComponents()
		{
			// Values are loaded before setVisible, whose draws then show them, including the
			// brightness label LoadInfo leaves undrawn.
			LoadInfo();
			setVisible(true);

			// Handlers are attached here and detached in hideComponents; show and hide are
			// expected to alternate, as a repeated show would subscribe them again.
			slider.OnCursorMoving += new GUI.GUIHorizontalSlider.CursorMovingEventHandler(slider_OnCursorMoving);
			slider.OnFocusChanged += new GUI.GUIBase.FocusChangedEventHandler(slider_OnFocusChanged);
			btnFactory.enableMouseDownEvent();
			btnFactory.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(btnFactory_OnMouseDown);
			labLang.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labLang.enableMouseDownEvent();
			labLang_click.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labLang_click.enableMouseDownEvent();
			labLang_val.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labLang_val.enableMouseDownEvent();
			labKeyb.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labKeyb.enableMouseDownEvent();
			labKeyb_click.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labKeyb_click.enableMouseDownEvent();
			labKeyb_val.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labKeyb_val.enableMouseDownEvent();
			labBrig.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labBrig.enableMouseDownEvent();
			labBrig_val.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labBrig_val.enableMouseDownEvent();

			// Selects the help page key for this panel.
			Program.helpForm.setWindow("syslang");
		}

		//----------------------------------------------------------------------------------------------
		protected override void hideComponents()
		{
			setVisible(false);
			slider.OnCursorMoving -= new GUI.GUIHorizontalSlider.CursorMovingEventHandler(slider_OnCursorMoving);
			slider.OnFocusChanged -= new GUI.GUIBase.FocusChangedEventHandler(slider_OnFocusChanged);

			btnFactory.disableMouseDownEvent();
			btnFactory.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(btnFactory_OnMouseDown);

			
			labLang_click.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labLang_click.disableMouseDownEvent();
			labLang.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labLang.disableMouseDownEvent();
			labLang_click.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labLang_click.disableMouseDownEvent();
			labLang_val.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labLang_val.disableMouseDownEvent();
			labKeyb.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labKeyb.disableMouseDownEvent();
			labKeyb_click.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labKeyb_click.disableMouseDownEvent();
			labKeyb_val.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labKeyb_val.disableMouseDownEvent();
			labBrig.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labBrig.disableMouseDownEvent();
			labBrig_val.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(label_OnMouseDown);
			labBrig_val.disableMouseDownEvent();
		}
		//----------------------------------------------------------------------------------------------
		public void setSliderImages(GUI.GUIPanel p1, GUI.GUIPanel p2)
		{
			// p1 becomes the knob and p2 the foreground overlay. The slider is initialised only
			// here, so this call precedes showing the view. Its position is column 1 + 110, row 0
			// + 10: with x0 121 and y0 133 that is (520, 158), 150 by 11 pixels.
			effectSliderCursor = p1;
			effectSliderOver = p2;

			slider.setBorders(0, 0, 0);
			slider.init("setup_slider_bg.png", getFieldXFromCol(1) + 110, getFieldYFromRow(0) + 10, zLevel, wsl1, hsl1, 1, false, 0);
			slider.initForeground(effectSliderOver);
			slider.initKnob(effectSliderCursor);
			slider.disableMouseDragEvent();
			// Range 0 to 10; the brightness label shows ten times the value as a percentage.
			slider.setMaxValue(10);
			slider.setMinValue(0);
			slider.setCurrentValue(0);
			slider.setVisible(false);
			slider.draw();
		}
		//----------------------------------------------------------------------------------------------
		void langSelectedFromCombobox(int val)
		{
			// Stores the picked row as the language index, then reloads UI strings and help in
			// that language.
			Setup.lang = (byte)val;
			Program.readUiLang();
			Program.help.changeLang();

			// The indicator stays up while the GUI switches language and the thread sleeps two
			// seconds; the labels and the setup window are then rebuilt in the new language.
			Program.activityIndicator.Show(); //Shows the Activity Indicator..
			gui.onLangChanged(Setup.lang);
			Thread.Sleep(2000);
			LoadInfo();
			Program.redrawSetupWindow();
			Program.activityIndicator.Hide(); //Removes the Activity Indicator..
		}
		//----------------------------------------------------------------------------------------------
		void keybLayoutSelectedFromCombobox(int val)
		{
			// Applies the chosen layout to scancode translation at once, then refreshes the
			// labels.
			Setup.keybLayout = (byte)val;
			GUI.Scancodes.setKeyboardLayout(Setup.keybLayout);
			LoadInfo();
		}
		//----------------------------------------------------------------------------------------------
		void label_OnMouseDown(object sender, int x, int y)
		{
			// Each row's name label and the click area right of its value map onto that row's
			// value label, so all parts of a row act alike.
			if (sender == labLang_click)
				sender = labLang_val;

			if (sender == labKeyb_click)
				sender = labKeyb_val;

			if (sender == labLang)
				sender = labLang_val;

			if (sender == labKeyb)
				sender = labKeyb_val;
			
			if (sender == labBrig)
				sender = labBrig_val;
			
			// Brightness has no list: a click there gives the slider focus, and the slider's focus
			// handler clears any highlight.
			if (sender == labBrig_val) {
				slider.setFocus(); 
				return;
			}
			
			// Restores the previous highlight's normal colour before the new field takes it.
			if (labFocussed != null) {
				labFocussed.setTextColor(foreColor_field);
				labFocussed.draw();
			}
			
			labFocussed = (GUI.GUILabel)sender;
			labFocussed.setFocus();
			labFocussed.setTextColor(foreColor_field_sel);
			labFocussed.draw();

			if (labFocussed == labLang_val) {
				// The list opens just below the value label and spans from its left edge to the
				// right edge of the click area. With x0 121 the value label starts at 241 and the
				// click area at 361; if the click area is 25 wide the list is 145 wide.
				int p_x = labLang_val.getPosX();
				int p_y = labLang_val.getPosY() + labLang_val.getCurH();
				int p_w = labLang_click.getPosX() + labLang_click.getCurW() - labLang_val.getPosX();
				int p_h = 41;

				// clear and setCellType(null) reset the shared list to the simple cell before it
				// is refilled for this field.
				combobox.clear();
				combobox.setCellType(null);
				combobox.setItemCount(vetLang.Length);
				combobox.setItemDelegate(new GUI.ListItemDelegate(modeListAtIndex), false);
				combobox.setCommitDelegate(langSelectedFromCombobox);
				// Setup.lang picks the pre-highlighted row; opening again at the same spot closes
				// the list, so a second click on the field hides it.
				combobox.Open(p_x, p_y, p_w, p_h, Setup.lang);
			}
			else if (labFocussed == labKeyb_val) {
				int p_x = labKeyb_val.getPosX();
				int p_y = labKeyb_val.getPosY() + labKeyb_val.getCurH();
				int p_w = labKeyb_click.getPosX() + labKeyb_click.getCurW() - labKeyb_val.getPosX();
				int p_h = 41;

				combobox.clear();
				combobox.setCellType(null);
				combobox.setItemCount(vetLang.Length);
				combobox.setItemDelegate(new GUI.ListItemDelegate(modeListAtIndex), false);
				// Same list contents as the language field, committed to the keyboard layout
				// instead.
				combobox.setCommitDelegate(keybLayoutSelectedFromCombobox);
				combobox.Open(p_x, p_y, p_w, p_h, Setup.keybLayout);
			}
			else {
				// Any other sender closes the list after a 50 ms pause.
				Thread.Sleep(50);
				combobox.Hide();
			}
		}
		
		//----------------------------------------------------------------------------------------------
		private void slider_OnFocusChanged(object sender, bool focus)
		{
			// Only gaining focus matters here; losing it leaves the labels as they are.
			if (focus && labFocussed != null) {
				labFocussed.setTextColor(foreColor_field);
				labFocussed.draw();
				labFocussed = null;
			}
		}
		
		//----------------------------------------------------------------------------------------------
		private void slider_OnCursorMoving(object sender, int value)
		{
			// value is the slider step from 0 to 10; a step of 7 is stored as 7 and shown as "70
			// %".
			Setup.brig = (byte)(value);
			labBrig_val.setText("" + (Setup.brig * 10) + " %");
			labBrig_val.draw();
		}

		//----------------------------------------------------------------------------------------------
		public bool escPressed()
		{
			// Esc first closes an open drop-down and unhighlights its field, returning true so the
			// caller knows the key was used. Otherwise it returns false so the caller can handle
			// it. The highlighted field may already be cleared while the list is open, for example
			// after the slider takes focus.
			if (combobox.isVisible()) {
				combobox.Hide();
				if (labFocussed != null) {
					labFocussed.removeFocus();
					labFocussed.setTextColor(foreColor_field);
					labFocussed.draw();
					labFocussed = null;
				}
				return true;
			}
			return false;
		}
		
		//----------------------------------------------------------------------------------------------
		public void slide(int value)
		{
			// Arrow input moves brightness only while the slider has focus; value is added to the
			// current step.
			if (slider.hasFocus())
				slider.setCurrentValue(slider.getCurrentValue() + value);
		}
		
		//---------------------------------------------------------------------------------------------
		public void LoadInfo()
		{
			// An out-of-range language index falls back to the first entry; with two entries an
			// index of 2 becomes 0.
			if (Setup.lang >= vetLang.Length)
				Setup.lang = 0;

			labLang_val.setText(vetLang[Setup.lang]);
			labLang_val.draw();

			labKeyb_val.setText(vetLang[Setup.keybLayout]);
			labKeyb_val.draw();

			// The brightness label gets its text without a draw; showComponents and the language
			// change redraw it afterwards.
			slider.setCurrentValue(Setup.brig);
			labBrig_val.setText("" + (Setup.brig * 10) + " %");
		}
		
		//---------------------------------------------------------------------------------------------
		public void changeValue(int value)
		{
			// Routes up or down input to the open list's cursor; with the list closed it does
			// nothing.
			if (combobox.isVisible())
				combobox.scroll(value);
		}

		//---------------------------------------------------------------------------------------------
		public void select()
		{
			// Commits the highlighted row just as a click on the list would.
			if (combobox.isVisible())
				combobox.enter();
		}
		
		//-------------------------------------------------------------------------------------	
		private void btnFactory_OnMouseDown(object sender, int x, int y)
		{
			// The button shows its selected state while the confirmation box is up and returns to
			// default afterwards, whatever the answer.
			btnFactory.setState(GUI.GUIButton.States.SELECTED);
			btnFactory.draw();

			Program.messageBox.ShowModal("Settings", "Reset to factory settings, are you sure?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
			
			// On yes, factory values are restored and the TV and LCD views reapply their setup if
			// they exist.
			if (Program.messageBox.result) {
				Setup.restoreFactorySettings();

				if (Program.tvOutView != null) {
					Program.tvOutView.setupKaraokeTv();
				}
				
				if (Program.mainForm2 != null) {
					Program.mainForm2.setupKaraokeLcd();
				}
			}
			btnFactory.setState(GUI.GUIButton.States.DEFAULT);
			btnFactory.draw();
		}
		
		//--------------------------------------------------------------------------------------
		int getFieldYFromRow(int row)
		{
			// Example: row 1 gives 133 + 15 + 54 = 202 once initializeComponents has set y0.
			return (y0 + y_off + row * h_row);
		}
		
		//--------------------------------------------------------------------------------------
		int getFieldXFromCol(int col)
		{
			// Example: column 1 gives 121 + 10 + 279 = 410 with x0 at 121.
			return (x0 + 10 + col * w_row);
		}
		
		//--------------------------------------------------------------------------------------
		GUI.GUILabel createDescrField(int row, int col, string txt, int w)
		{
			// Builds a hidden name label 22 pixels high on the panel colour at the given grid
			// cell; showComponents later makes it visible.
			GUI.GUILabel g = null;
			g = new GUI.GUILabel(gui);
			g.setBackColor(backColor_panel);
			g.init(txt, getFieldXFromCol(col), getFieldYFromRow(row), zLevel, w, h_field, display);
			g.setTextColor(foreColor_field);
			g.setTextFont(new GUI.GL_Font(fontName, 20));
			g.setVisible(false);
			g.draw();
			return g;
		}

		//--------------------------------------------------------------------------------------
		//-------------------------------------------------------------------------------------
		protected override void initializeComponents()
		{
			// The origin is set before any widget, since every position below is derived from x0
			// and y0.
			y0 = 133;
			x0 = 121;
			x0_btn = x0 + 10;

			backPanel = new GUI.GUIPanel(gui);
			backPanel.init("back_setup_sys.png", x0, y0, zLevel, 558, 108, 0, false, display);
			backPanel.setVisible(false);
			backPanel.draw();

			// The factory button uses the shared long button image from SetupForm.
			bkgBtn = SetupForm.bkgBtnLong;

			labLang = createDescrField(0, 0, "LANGUAGE", 100);
			// Each widget is registered with the help system under a topic key; widgets in one row
			// share a key.
			Program.help.add(labLang, "lang");

			labKeyb = createDescrField(1, 0, "KEYBOARD", 100);
			Program.help.add(labKeyb, "keyblay");

			labBrig = createDescrField(0, 1, "BRIGHTNESS", 100);
			Program.help.add(labBrig, "bright");

			labFactory = createDescrField(1, 1, "SETTINGS", 100);
			Program.help.add(labFactory, "settings");
			
			// Created bare here; setSliderImages gives it images, range and position.
			slider = new GUI.GUIHorizontalSlider(gui);
			Program.help.add(slider, "bright");
			
			labLang_val = new GUI.GUILabel(gui);
			labLang_val.setBackColor(backColor_field);
			labLang_val.init("", getFieldXFromCol(0)+110, getFieldYFromRow(0), zLevel, 115, h_field, display);
			labLang_val.setTextColor(foreColor_field);
			labLang_val.setTextFont(new GUI.GL_Font(fontName, 20));
			labLang_val.setHorizAlign(6);
			labLang_val.setVisible(false);
			labLang_val.draw();
			Program.help.add(labLang_val, "lang");

			labKeyb_val = new GUI.GUILabel(gui);
			labKeyb_val.setBackColor(backColor_field);
			labKeyb_val.init("", getFieldXFromCol(0) + 110, getFieldYFromRow(1), zLevel, 115, h_field, display);
			labKeyb_val.setTextColor(foreColor_field);
			labKeyb_val.setTextFont(new GUI.GL_Font(fontName, 20));
			labKeyb_val.setHorizAlign(6);
			labKeyb_val.setVisible(false);
			labKeyb_val.draw();
			Program.help.add(labKeyb_val, "keyblay");

			labBrig_val = new GUI.GUILabel(gui);
			// Drawn on the panel colour, unlike the white value fields, next to the slider at
			// (575, 134).
			labBrig_val.setBackColor(backColor_panel);
			labBrig_val.init("", getFieldXFromCol(1) + 165, getFieldYFromRow(0)-14, zLevel, 40, h_field, display);
			labBrig_val.setTextColor(foreColor_field);
			labBrig_val.setTextFont(new GUI.GL_Font(fontName, 20));
			labBrig_val.setHorizAlign(6);
			labBrig_val.setVisible(false);
			labBrig_val.draw();
			Program.help.add(labBrig_val, "bright");

			// Clickable area right of the language value, 25 by 20; clicks here act like clicks on
			// the value itself.
			labLang_click = new GUI.GUILabel(gui);
			labLang_click.setBackColor(0xFF000000);
			labLang_click.init("", getFieldXFromCol(0)+230, getFieldYFromRow(0), zLevel, 25, 20, display);
			labLang_click.setTextColor(foreColor_field);
			labLang_click.setVisible(false);
			labLang_click.draw();

			labKeyb_click = new GUI.GUILabel(gui);
			labKeyb_click.setBackColor(0xFF000000);
			labKeyb_click.init("", getFieldXFromCol(0) + 230, getFieldYFromRow(1), zLevel, 25, 20, display);
			labKeyb_click.setTextColor(foreColor_field);
			labKeyb_click.setVisible(false);
			labKeyb_click.draw();

			// Created hidden; it appears only when a field click calls Open.
			combobox = new ComboboxView(gui);

			btnFactory = new GUI.GUIButton(gui);
			// Placed at column 1 + 110, seven pixels above row 1.
			btnFactory.init(bkgBtn, getFieldXFromCol(1)+110, getFieldYFromRow(1)-7, zLevel, display);
			btnFactory.setBackColor(backColor_panel);
			btnFactory.setHorizAlign(6);
			btnFactory.setTextFont(new GUI.GL_Font("Titillium Web", 25));
			btnFactory.setText("RESET TO FACTORY");
			btnFactory.setTextColorForState(0xFFFFFF, GUI.GUIButton.States.DEFAULT);
			btnFactory.setTextColorForState(0x5CC3, GUI.GUIButton.States.SELECTED);
			btnFactory.setState(GUI.GUIButton.States.DEFAULT);
			btnFactory.setVisible(false);
			btnFactory.draw();
			Program.help.add(btnFactory, "settings");
		}
	}
}
