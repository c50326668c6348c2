/*
 * Builds a right-hand sidebar out of GUI library widgets: a background panel, five tall buttons in
 * a column, and small EFX, DEL and SAVE buttons at the bottom. Each press becomes a
 * PanelTouch.virtualKey, which is logged and raised through the KeyHit event, so the subscriber
 * decides what the press means. The subscriber drives the buttons back through ButtonSetState,
 * setButtonTitle and setButtonVisible, using the same virtual keys. The led fields remember the
 * last state pushed to each button, and SetMode and drawResizeButton use them to restore the
 * buttons' appearance. When the library or mixer button is selected and its public resize flag is
 * set, a resize icon is drawn inside that button, and a press on the icon toggles full-screen mode
 * instead of sending the button's own key.
 */
using System;

namespace Rennoro
{


	internal class MainBarForm : GUI.GUIView
	{
		/// <summary>
		/// Vertical gap between the five large buttons; yPos adds it to ButtonHeigh, giving a step
		/// of 83 pixels.
		/// </summary>
		private int buttonSpacing = 11;
		/// <summary>
		/// Margin used both above the first large button and below the bottom row of small buttons.
		/// </summary>
		private int y0_offset_button = 7;
		public const int HEIGHT = 480;
		public const int WIDTH = 121;
		/// <summary>
		/// Left edge of the sidebar; xOffset adds 8 to it, so the buttons start at x = 687.
		/// </summary>
		private int x0 = 679;
		/// <summary>
		/// y0 and y1 are never assigned in this class, so they stay 0 and every vertical position
		/// is measured from the top.
		/// </summary>
		private int y0;
		private int y1;
		private int SUB_MENU_HEIGH = 155;
		private int SUB_MENU_KEY_HEIGHT = 35;
		private const int N_BUTTONS = 5;
		private const int ButtonWidth = 108;
		private const int ButtonHeigh = 72;
		private const int ButtonSmallWidth = 52;
		private const int ButtonSmallHeigh = 52;
		/// <summary>
		/// Back colour passed to every button through setBackColor.
		/// </summary>
		private uint bkCol = 1775671;

		GUI.GUIPanel bkgPanel;
		GUI.GUIButton button1;
		GUI.GUIButton button2;
		GUI.GUIButton button3;
		GUI.GUIButton button4;
		GUI.GUIButton button5;
		GUI.GUIPanel resizeButton;
		GUI.GUIButton buttonEfx;
		GUI.GUIButton buttonDel;
		GUI.GUIButton buttonSave;
		/// <summary>
		/// The led fields hold the state last set through ButtonSetState. SetMode reapplies them,
		/// and drawResizeButton reads ledLibrary and ledMixer to decide which button gets the
		/// resize icon.
		/// </summary>
		GUI.GUIButton.States ledMixer = GUI.GUIButton.States.DEFAULT;
		GUI.GUIButton.States ledLibrary = GUI.GUIButton.States.DEFAULT;
		GUI.GUIButton.States ledSetup = GUI.GUIButton.States.DEFAULT;
		GUI.GUIButton.States ledEdit = GUI.GUIButton.States.DEFAULT;
		GUI.GUIButton.States ledChords = GUI.GUIButton.States.DEFAULT;
		GUI.GUIButton.States ledDeletePage = GUI.GUIButton.States.DEFAULT;
		GUI.GUIButton.States ledFxPage = GUI.GUIButton.States.DEFAULT;
		GUI.GUIButton.States ledSave = GUI.GUIButton.States.DEFAULT;
		/// <summary>
		/// The resize flags are public and set from outside this class. Only resizeLibrary and
		/// resizeMixer are read here, to allow the resize icon on button1 and button2.
		/// </summary>
		public bool resizeLibrary;
		public bool resizeMixer;
		public bool resizeChords;
		public bool resizeEdit;
		public bool resizeMenu = false;
		/// <summary>
		/// Read by showButtonResize to choose the icon frame and by toggleFullScreenMode to choose
		/// between KFULLSCREEN and KHALFSCREEN.
		/// </summary>
		private bool fullScreenMode = false;

		/// <summary>
		/// Raised by OnKeyHit for every key produced by this sidebar. If nothing subscribes,
		/// presses are only logged.
		/// </summary>
		public event touchEventHandler KeyHit;


		#region help management

		/// <summary>
		/// These setters replace the help text that initializeComponents registered with
		/// Program.help.add for each button.
		/// </summary>
		public void setHelpButton1(string s) {
			Program.help.change (button1, s);
		}

		public void setHelpButton2(string s) {
			Program.help.change (button2, s);
		}

		public void setHelpButton3(string s) {
			Program.help.change (button3, s);
		}

		public void setHelpButton4(string s) {
			Program.help.change (button4, s);
		}

		public void setHelpButton5(string s) {
			Program.help.change (button5, s);
		}
		
		public void setHelpButtonDel(string s) {
			Program.help.change (buttonDel, s);
		}
		#endregion

		public MainBarForm(GUI.GUIController gCtrl) : base(gCtrl)
		{
			// initializeComponents has to run before SetMode, because SetMode sets text and state
			// on buttons that initializeComponents creates.
			initializeComponents();

			SetMode();
			fullScreenMode = false;
		}

		/// <summary>
		/// All five large buttons share the single hidden panel buttonBkg as their background.
		/// Index i only sets the vertical slot through yPos, so index 0 sits at y = 7 and index 4
		/// at y = 339.
		/// </summary>
		private GUI.GUIButton CreateButton(int i, GUI.GUIPanel buttonBkg) {
			GUI.GUIButton b = new GUI.GUIButton (gui);
			b.init (buttonBkg, xOffset, yPos (i), 1, 0);
			b.setBackColor (bkCol);
			b.setTextColorForState (GUI.GraphicLib.RGB (255, 255, 255), GUI.GUIButton.States.DEFAULT);
			b.setTextColorForState (GUI.GraphicLib.RGB (41, 45, 63), GUI.GUIButton.States.SELECTED);
			b.setTextColorForState (GUI.GraphicLib.RGB (0, 58, 168), GUI.GUIButton.States.DISABLED);
			b.setTextFont (new GUI.GL_Font ("Titillium WebBold", 35));
			b.setRowHeight (27);
			// Without this call the button would never fire OnMouseDown, and its click handler
			// would never run.
			b.enableMouseDownEvent ();
			b.draw ();
			return b;
		}

		protected override void initializeComponents()
		{
			bkgPanel = new GUI.GUIPanel(gui);
			bkgPanel.init ("sidebar_bg.png", x0, y0, 1, WIDTH, HEIGHT, 0, false, 0);
			bkgPanel.draw();

			GUI.GUIPanel buttonBkg = new GUI.GUIPanel(gui);
			// The template panel is hidden and parked at x = 1100, away from the sidebar, because
			// it is only passed to the buttons' init and is not shown on its own.
			buttonBkg.init ("sidebar_btn_?.png", 1100, 100, 1, ButtonWidth, ButtonHeigh, 3, true, 0);
			buttonBkg.setVisible(false);
			buttonBkg.draw ();

			button1 = CreateButton (0, buttonBkg);
			button1.OnMouseDown += button1_OnClick;
			Program.help.add (button1, "songs");          

			button2 = CreateButton (1, buttonBkg);
			button2.OnMouseDown += button2_OnClick;
			Program.help.add (button2, "mixer");

			button3 = CreateButton (2, buttonBkg);
			button3.OnMouseDown += button3_OnClick;
			Program.help.add (button3, "chords");

			button4 = CreateButton (3, buttonBkg);
			button4.OnMouseDown += button4_OnClick;
			Program.help.add (button4, "edit");

			button5 = CreateButton (4, buttonBkg);
			button5.OnMouseDown += button5_OnClick;
			Program.help.add (button5, "setup");

			resizeButton = new GUI.GUIPanel (gui);
			// The resize icon panel starts hidden and at 0,0. showButtonResize later moves it and
			// attaches it to button1 or button2 with setPicture.
			resizeButton.init ("panel-resize_?.png", 0, 0, 1,47, 32, 2, true, 0);
			resizeButton.setVisible (false);

			GUI.GUIPanel buttonEfxBkg = new GUI.GUIPanel (gui);
			buttonEfxBkg.init ("sidebar_btn_efx_?.png", 1100, 300, 1, ButtonSmallWidth, ButtonSmallHeigh, 3, true, 0);
			buttonEfxBkg.setVisible (false);
			buttonEfxBkg.draw ();
			
			GUI.GUIPanel buttonDelBkg = new GUI.GUIPanel (gui);
			buttonDelBkg.init ("sidebar_btn_del_?.png", 1160, 300, 1, ButtonSmallWidth, ButtonSmallHeigh, 3, true, 0);
			buttonDelBkg.setVisible (false);
			buttonDelBkg.draw ();

			int x = xOffset;

			// Anchors the small buttons to the bottom of the sidebar: 0 + 480 - 52 - 7 = 421. The
			// EFX button sits at x = 687.
			int y = y0 + HEIGHT - ButtonSmallHeigh - y0_offset_button;
			buttonEfx = new GUI.GUIButton (gui);
			buttonEfx.init (buttonEfxBkg, x, y, 1, 0);
			buttonEfx.setBackColor (bkCol);
			buttonEfx.setTextColorForState (GUI.GraphicLib.RGB (255, 255, 255), GUI.GUIButton.States.DEFAULT);
			buttonEfx.setTextColorForState (GUI.GraphicLib.RGB (41, 45, 63), GUI.GUIButton.States.SELECTED);
			buttonEfx.setTextColorForState (GUI.GraphicLib.RGB (0, 58, 168), GUI.GUIButton.States.DISABLED);
			buttonEfx.setTextFont (new GUI.GL_Font ("Titillium WebBold", 20));
			buttonEfx.setState (GUI.GUIButton.States.DEFAULT);
			buttonEfx.setTextOffsetY (17);
			buttonEfx.setText ("EFX");
			buttonEfx.enableMouseDownEvent ();
			buttonEfx.OnMouseDown += buttonEfx_OnMouseDown;
			buttonEfx.draw ();
			Program.help.add (buttonEfx, "effects"); 

			// The DEL button sits one small-button width (52) plus a 4-pixel gap to the right of
			// EFX, at x = 743.
			int xS = xOffset + 52 + 4;
			int yS = y0 + HEIGHT - ButtonSmallHeigh - y0_offset_button;
			
			buttonDel = new GUI.GUIButton (gui);
			buttonDel.init (buttonDelBkg, xS, yS, 1, 0);
			buttonDel.setBackColor (bkCol);
			buttonDel.setTextColorForState (GUI.GraphicLib.RGB (255, 255, 255), GUI.GUIButton.States.DEFAULT);
			buttonDel.setTextColorForState (GUI.GraphicLib.RGB (41, 45, 63), GUI.GUIButton.States.SELECTED);
			buttonDel.setTextColorForState (GUI.GraphicLib.RGB (0, 58, 168), GUI.GUIButton.States.DISABLED);
			buttonDel.setTextFont (new GUI.GL_Font ("Titillium WebBold", 20));
			buttonDel.setState (GUI.GUIButton.States.DEFAULT);
			buttonDel.setTextOffsetY (17);
			buttonDel.setText ("DEL");
			buttonDel.enableMouseDownEvent ();
			buttonDel.OnMouseDown += buttonDel_OnMouseDown;
			buttonDel.draw ();
			Program.help.add (buttonDel, "del");

			// SAVE takes its background from Program.getSaveBtnPanel and occupies the same spot as
			// DEL. It starts hidden and DISABLED, and only setButtonVisible or ButtonSetState with
			// KSAVE changes that.
			GUI.GUIPanel saveBtnPanel = Program.getSaveBtnPanel();
			buttonSave = new GUI.GUIButton (gui);
			buttonSave.init (saveBtnPanel, xS, yS, 1, 0);
			buttonSave.setBackColor (bkCol);
			buttonSave.setTextColorForState (GUI.GraphicLib.RGB (255, 255, 255), GUI.GUIButton.States.DEFAULT);
			buttonSave.setTextColorForState (GUI.GraphicLib.RGB (41, 45, 63), GUI.GUIButton.States.SELECTED);
			buttonSave.setTextColorForState (GUI.GraphicLib.RGB (0, 58, 168), GUI.GUIButton.States.DISABLED);
			buttonSave.setTextFont (new GUI.GL_Font ("Titillium WebBold", 20));
			buttonSave.setState (GUI.GUIButton.States.DISABLED);
			buttonSave.setTextOffsetY (17);
			buttonSave.setText ("SAVE");
			buttonSave.enableMouseDownEvent ();
			buttonSave.OnMouseDown += buttonSave_OnMouseDown;
			buttonSave.setVisible (false);
			buttonSave.draw ();
			Program.help.add (buttonSave, "save");
		}

		/// <summary>
		/// Left edge shared by the large buttons and the EFX button.
		/// </summary>
		private int xOffset {
			get { 
				int x = 8 + x0;
				return x;
			}
		}

		/// <summary>
		/// Top of the large button at a given index, stepping 72 + 11 = 83 pixels per slot.
		/// </summary>
		private int yPos(int index)
		{
			int y = y0 + y0_offset_button + index * (ButtonHeigh + buttonSpacing);
			return y;
		}

		/// <summary>
		/// Spreads four 35-pixel keys over a 155-pixel area with 5-pixel margins. The division is
		/// done on ints, so (155 - 10 - 140) / 3 = 1. The result is y = 5 + 36 * index + y1, so
		/// index 3 lands at 113.
		/// </summary>
		private int ySubMenuPos(int index)
		{
			int nButtons = 4;
			int y_off = 5;
			float spacing = (SUB_MENU_HEIGH - 2 * y_off - nButtons * SUB_MENU_KEY_HEIGHT) / (nButtons - 1);
			int y = y_off + (int)(spacing + SUB_MENU_KEY_HEIGHT) * index + y1;
			return y;
		}

		/// <summary>
		/// Logs the key with Environment.TickCount before raising KeyHit, so a press is logged even
		/// when no handler is attached.
		/// </summary>
		public virtual void OnKeyHit(PanelTouch.virtualKey code)
		{
			RennoroKeyLogger.AddLogKey(code, Environment.TickCount);
			virtualKeybEventArgs e = new virtualKeybEventArgs(code);
			if (KeyHit != null) {
				KeyHit(this, e);
			}
		}

		/// <summary>
		/// The save button is not in this list. It stays as setButtonVisible last left it, while
		/// hideComponents does hide it.
		/// </summary>
		protected override void showComponents()
		{
			bkgPanel.setVisible(true);
			button1.setVisible(true);
			button2.setVisible(true);
			button3.setVisible(true);
			button4.setVisible(true);
			button5.setVisible(true);
			buttonEfx.setVisible(true);
			buttonDel.setVisible(true);
			bkgPanel.draw();
			button1.draw();
			button2.draw();
			button3.draw();
			button4.draw();
			button5.draw();
			buttonEfx.draw();
			buttonDel.draw();
			// Called last so that the resize icon is attached to, or removed from, button1 and
			// button2 to match the current led and fullScreenMode.
			drawResizeButton ();
		}

		protected override void hideComponents()
		{
			bkgPanel.setVisible(false);
			button1.setVisible(false);
			button2.setVisible(false);
			button3.setVisible(false);
			button4.setVisible(false);
			button5.setVisible(false);
			buttonEfx.setVisible(false);
			buttonDel.setVisible(false);
			buttonSave.setVisible(false);
			bkgPanel.draw();
			button1.draw();
			button2.draw();
			button3.draw();
			button4.draw();
			button5.draw();
			buttonEfx.draw();
			buttonDel.draw();
			buttonSave.draw();
		}

		/// <summary>
		/// Fixes the five captions and applies the stored led states, which are all DEFAULT when
		/// this runs from the constructor.
		/// </summary>
		private void SetMode()
		{
			button1.setText("SONGS");
			button2.setText("MIXER");
			button3.setText("CHORDS");
			button4.setText("EDIT");
			button5.setText("SETUP");

			button1.setState(ledLibrary);
			button2.setState(ledMixer);
			button3.setState(ledChords);
			button4.setState(ledEdit);
			button5.setState(ledSetup);

			button1.draw();
			button2.draw();
			button3.draw();
			button4.draw();
			button5.draw();
		}

		/// <summary>
		/// Turns the library button's text red in every state, so the alert shows whether the
		/// button is selected, idle or disabled.
		/// </summary>
		public void SetAlert4batch()
		{
			button1.setTextColorForState(GUI.GraphicLib.RGB(255, 0, 0), GUI.GUIButton.States.SELECTED);
			button1.setTextColorForState(GUI.GraphicLib.RGB(255, 0, 0), GUI.GUIButton.States.DEFAULT);
			button1.setTextColorForState(GUI.GraphicLib.RGB(255, 0, 0), GUI.GUIButton.States.DISABLED);
			button1.draw();
		}

		/// <summary>
		/// Restores the same three text colours that CreateButton sets.
		/// </summary>
		public void ResetAlert4batch()
		{
			button1.setTextColorForState(GUI.GraphicLib.RGB(255, 255, 255), GUI.GUIButton.States.DEFAULT);
			button1.setTextColorForState(GUI.GraphicLib.RGB(41, 45, 63), GUI.GUIButton.States.SELECTED);
			button1.setTextColorForState(GUI.GraphicLib.RGB(0, 58, 168), GUI.GUIButton.States.DISABLED);
			button1.draw();
		}
		
		/// <summary>
		/// The public ClickButt methods let other code simulate a press and send the same key that
		/// a real click would.
		/// </summary>
		public void ClickButt_5() 
		{
			OnKeyHit(PanelTouch.virtualKey.KMENU); 
		}
		
		private void button5_OnClick(object sender,int x, int y)
		{
			ClickButt_5();
		}
		
		public void ClickButt_4()
		{
			OnKeyHit(PanelTouch.virtualKey.KADD2ONTHEFLY);
		}
		
		private void button4_OnClick(object sender,int x, int y)
		{
			ClickButt_4();
		}
		
		public void ClickButt_3()
		{
			OnKeyHit(PanelTouch.virtualKey.KCHORDS);
		}
		
		private void button3_OnClick(object sender,int x, int y)
		{
			ClickButt_3();
		}
		
		public void ClickButt_2()
		{
			OnKeyHit(PanelTouch.virtualKey.KMIXER);
		}
		
		private void button2_OnClick(object sender,int x, int y)
		{
			// The full-screen toggle takes over only when all three conditions hold: the mixer
			// button is already selected, the press lands inside the resize icon's rectangle, and
			// resizeMixer is set. Any other press sends KMIXER.
			if (button2.getState () == GUI.GUIButton.States.SELECTED && checkResizeButtonClicked (x, y) && resizeMixer) {
				toggleFullScreenMode ();
			} else {
				ClickButt_2 ();
			}
		}
		
		public void ClickButt_1()
		{
			OnKeyHit(PanelTouch.virtualKey.KLIBRARY);
		}

		private void button1_OnClick(object sender,int x, int y)
		{
			// Same rule as button2_OnClick, applied to the library button and resizeLibrary.
			if (button1.getState () == GUI.GUIButton.States.SELECTED && checkResizeButtonClicked (x, y) && resizeLibrary) {
				toggleFullScreenMode ();
			} else {
				ClickButt_1 ();
			}
		}

		private void buttonDel_OnMouseDown (object sender, int x, int y) {
			OnKeyHit (PanelTouch.virtualKey.KDELETE);
		}

		private void buttonEfx_OnMouseDown (object sender, int x, int y) {
			OnKeyHit(PanelTouch.virtualKey.KSEL_FX_PAGE);
		}

		private void buttonSave_OnMouseDown (object sender, int x, int y) {
			OnKeyHit(PanelTouch.virtualKey.KSAVE);
		}

		/// <summary>
		/// Hit test against the resize icon's current position and size. The upper bounds are
		/// exclusive, so a click exactly at posX + w misses.
		/// </summary>
		private bool checkResizeButtonClicked(int x, int y)
		{
			int posX = resizeButton.getPosX();
			int posY = resizeButton.getPosY();
			int w = resizeButton.getCurW();
			int h = resizeButton.getCurH();
			if (x >= posX && x < posX + w && y >= posY && y < posY + h) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Flips the mode first, then sends the key for the new mode, then redraws so the icon
		/// frame matches that mode.
		/// </summary>
		private void toggleFullScreenMode()
		{
			fullScreenMode = !fullScreenMode;
			if (fullScreenMode) {
				OnKeyHit(PanelTouch.virtualKey.KFULLSCREEN);
			} else {
				OnKeyHit(PanelTouch.virtualKey.KHALFSCREEN);
			}
			drawResizeButton();
		}

		/// <summary>
		/// Resets every sidebar button except SAVE to DEFAULT, and the stored led fields with them.
		/// </summary>
		public void AllLedOff()
		{
			ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUI.GUIButton.States.DEFAULT);
			ButtonSetState(PanelTouch.virtualKey.KMIXER, GUI.GUIButton.States.DEFAULT);
			ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);
			ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUI.GUIButton.States.DEFAULT);
			ButtonSetState(PanelTouch.virtualKey.KMENU, GUI.GUIButton.States.DEFAULT);
			ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.DEFAULT);
			ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUI.GUIButton.States.DEFAULT);
		}

		/// <summary>
		/// Switches DEL between DEFAULT and DISABLED, which also updates ledDeletePage.
		/// </summary>
		public void DeleteKey(bool enable)
		{
			if (enable)
			{
				ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.DEFAULT);
			} 
			else
			{
				ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.DISABLED);
			}
		}
		
		/// <summary>
		/// Stores the state in the matching led field and pushes it to the widget. Library and
		/// mixer redraw through drawResizeButton, because the resize icon depends on their state. A
		/// key with no case calls Program.ErrorAndQuit.
		/// </summary>
		public void ButtonSetState(PanelTouch.virtualKey key, GUI.GUIButton.States val)
		{
			switch (key)
			{
			case PanelTouch.virtualKey.KLIBRARY:
				ledLibrary = val;
				button1.setState(val);
				drawResizeButton ();
				return;
			case PanelTouch.virtualKey.KMIXER:
				ledMixer = val;
				button2.setState(val);
				drawResizeButton ();
				return;
			case PanelTouch.virtualKey.KCHORDS:
				ledChords = val;
				button3.setState(val);
				button3.draw();
				return;
			case PanelTouch.virtualKey.KADD2ONTHEFLY:
				ledEdit = val;
				button4.setState(val);
				button4.draw();
				return;
			case PanelTouch.virtualKey.KMENU:
				ledSetup = val;
				button5.setState(val);
				button5.draw();
				return;
			case PanelTouch.virtualKey.KDELETE:
				ledDeletePage = val;
				buttonDel.setState(val);
				buttonDel.draw();
				return;
			case PanelTouch.virtualKey.KSAVE:
				ledSave = val;
				buttonSave.setState(val);
				buttonSave.draw();
				return;
			case PanelTouch.virtualKey.KSEL_FX_PAGE:
				ledFxPage = val;
				buttonEfx.setState(val);
				buttonEfx.draw();
				return;
			}
			Program.ErrorAndQuit("Codice Tasto Luminoso banda non acora definito");
		}
		
		/// <summary>
		/// Reads the state back from the widget rather than from the led fields. Any key without a
		/// case returns DISABLED.
		/// </summary>
		public GUI.GUIButton.States ButtonGetState(PanelTouch.virtualKey key)
		{
			switch (key)
			{
			case PanelTouch.virtualKey.KLIBRARY:
				return button1.getState();
			case PanelTouch.virtualKey.KMIXER:
				return button2.getState();
			case PanelTouch.virtualKey.KCHORDS:
				return button3.getState();
			case PanelTouch.virtualKey.KADD2ONTHEFLY:
				return button4.getState();
			case PanelTouch.virtualKey.KMENU:
				return button5.getState();
			case PanelTouch.virtualKey.KDELETE:
				return buttonDel.getState();
			case PanelTouch.virtualKey.KSAVE:
				return buttonSave.getState();
			case PanelTouch.virtualKey.KSEL_FX_PAGE:
				return buttonEfx.getState();

			}
			
			return GUI.GUIButton.States.DISABLED;
		}
		
		/// <summary>
		/// Applies the same flag to all eight buttons. What the flag does is defined inside
		/// GUIButton.
		/// </summary>
		public void setButtonsRealTime(bool val)
		{
			button1.setRealTimeFlag (val);
			button2.setRealTimeFlag (val);
			button3.setRealTimeFlag (val);
			buttonDel.setRealTimeFlag (val);
			buttonSave.setRealTimeFlag (val);
			buttonEfx.setRealTimeFlag (val);
			button5.setRealTimeFlag (val);
			button4.setRealTimeFlag (val);
		}
		
		/// <summary>
		/// KSAVE has no case here, so passing it reaches Program.ErrorAndQuit just like any other
		/// key without a case.
		/// </summary>
		public void setButtonTitle (PanelTouch.virtualKey key,string title)
		{
			switch (key)
			{
			case PanelTouch.virtualKey.KLIBRARY:
				button1.setText(title);
				button1.draw();
				return;
			case PanelTouch.virtualKey.KMIXER:
				button2.setText(title);
				button2.draw();
				return;
			case PanelTouch.virtualKey.KCHORDS:
				button3.setText(title);
				button3.draw();
				return;
			case PanelTouch.virtualKey.KADD2ONTHEFLY:
				button4.setText(title);
				button4.draw();
				return;
			case PanelTouch.virtualKey.KMENU:
				button5.setText(title);
				button5.draw();
				return;
			case PanelTouch.virtualKey.KDELETE:
				buttonDel.setText(title);
				buttonDel.draw();
				return;
			case PanelTouch.virtualKey.KSEL_FX_PAGE:
				buttonEfx.setText(title);
				buttonEfx.draw();
				return;
			}
			Program.ErrorAndQuit("Codice Tasto Luminoso banda non acora definito");
		}
		
		/// <summary>
		/// Every one of the eight buttons has a case here, including SAVE. Any other key ends in
		/// Program.ErrorAndQuit.
		/// </summary>
		public void setButtonVisible(PanelTouch.virtualKey key,bool visibleVal)
		{
			switch (key)
			{
			case PanelTouch.virtualKey.KLIBRARY:
				button1.setVisible(visibleVal);
				button1.draw();
				return;
			case PanelTouch.virtualKey.KMIXER:
				button2.setVisible(visibleVal);
				button2.draw();
				return;
			case PanelTouch.virtualKey.KCHORDS:
				button3.setVisible(visibleVal);
				button3.draw();
				return;
			case PanelTouch.virtualKey.KADD2ONTHEFLY:
				button4.setVisible(visibleVal);
				button4.draw();
				return;
			case PanelTouch.virtualKey.KMENU:
				button5.setVisible(visibleVal);
				button5.draw();
				return;
			case PanelTouch.virtualKey.KDELETE:
				buttonDel.setVisible(visibleVal);
				buttonDel.draw();
				return;
			case PanelTouch.virtualKey.KSAVE:
				buttonSave.setVisible(visibleVal);
				buttonSave.draw();
				return;
			case PanelTouch.virtualKey.KSEL_FX_PAGE:
				buttonEfx.setVisible(visibleVal);
				buttonEfx.draw();
				return;
			}
			Program.ErrorAndQuit("Codice Tasto Luminoso banda non acora definito");
		}

		/// <summary>
		/// Only one button carries the resize icon at a time, and the library button wins if both
		/// qualify. Both buttons are redrawn in every branch, so an icon removed from one
		/// disappears on screen.
		/// </summary>
		private void drawResizeButton()
		{
			if (resizeLibrary && ledLibrary == GUI.GUIButton.States.SELECTED) {
				showButtonResize (button1, fullScreenMode);
				hideButtonResize (button2);
				button1.draw ();
				button2.draw ();
			} else if (resizeMixer && ledMixer == GUI.GUIButton.States.SELECTED) {
				showButtonResize (button2, fullScreenMode);
				hideButtonResize (button1);
				button1.draw ();
				button2.draw ();
			} else {
				hideButtonResize (button1);
				hideButtonResize (button2);
				button1.draw ();
				button2.draw ();
			}
		}

		/// <summary>
		/// Centres the icon horizontally and places its top 3 pixels above the button's middle. For
		/// a 108 by 72 button and a 47-pixel icon this gives 30, 33. Frame 0 is used in full-screen
		/// mode and frame 1 otherwise, and the text moves up 20 pixels to make room.
		/// </summary>
		private void showButtonResize(GUI.GUIButton button, bool full)
		{
			if (full) {
				int x = (int)((button.getCurW () - resizeButton.getCurW ()) / 2d);
				int y = button.getCurH () / 2 - 3;
				resizeButton.setPos (x, y);
				resizeButton.setFrameNumber (0);
				button.setPicture (resizeButton);
				button.setTextOffsetY (-20);
			} else {
				int x = (button.getCurW () - resizeButton.getCurW ()) / 2;
				int y = button.getCurH () / 2 - 3;
				resizeButton.setPos (x, y);
				resizeButton.setFrameNumber (1);
				button.setPicture (resizeButton);
				button.setTextOffsetY (-20);
			}

		}

		/// <summary>
		/// Removes the icon and puts the text back at its normal vertical offset.
		/// </summary>
		private void hideButtonResize (GUI.GUIButton button)
		{
			button.setPicture (null);
			button.setTextOffsetY (0);
		}
	}
}
