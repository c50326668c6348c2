/*
 * Draws a vertical bar of seven touch buttons at the left screen edge for switching library views
 * and running the cut, copy and paste steps. It also owns a SourcesBarForm sub view that is shown,
 * hidden, resized and put into copy mode along with the bar. Each button press becomes a virtual
 * key, which is logged with the tick count and raised through KeyHit. Per-key enable and select
 * flags in buttonState decide which state setLed draws, and refresh reapplies those flags after
 * the copy methods override a button. The constructor needs initializeComponents to run before
 * SetMode, because SetMode labels the buttons that initializeComponents creates.
 */
using System;
using GUI;

namespace Rennoro
{
	internal class FilterBarForm : GUIView
	{
		/// <summary>
		/// Static, so every instance shares it. It sets the panel width and is used to centre the
		/// buttons in xPos.
		/// </summary>
		public static int WIDTH = 88;

		/// <summary>
		/// Holds 239 in half screen and 413 in full screen. repos applies it to the background
		/// panel.
		/// </summary>
		public int HEIGHT = 239;
		/// <summary>
		/// Sizes buttonState. The KeyCode values 0 to 6 index it directly.
		/// </summary>
		private const int N_BUTTONS = 7;

		/// <summary>
		/// Extra top offset that yPos adds to every button.
		/// </summary>
		private int y0_button = 5;
		public GUIPanel buttonBkg;

		private const int ButtonSpacingY = 5;
		private const int ButtonSpacingX = 2;
		private const int ButtonWidth = 76;
		/// <summary>
		/// Height in pixels of each button's background. It is passed to buttonBkg.init together
		/// with ButtonWidth.
		/// </summary>
		private const int ButtonHeigh = 43;

		/// <summary>
		/// Top edge of the bar: 241 in half screen and 67 in full screen. Since 241+239 and 67+413
		/// both equal 480, the bottom edge stays the same in both modes.
		/// </summary>
		private int y0;
		private int x0; //Origin of the bar

		private GUIButton button1;
		private GUIButton button2;
		private GUIButton button3;
		private GUIButton button4;
		private GUIButton button5;
		private GUIButton button6;
		private GUIButton button7;
		private GUIPanel bkgPanel;

		/// <summary>
		/// Layer value passed to buttonBkg and to every button.
		/// </summary>
		private int z = 1;
		private uint bkCol = 6342381; //0x60C6ED

		public SourcesBarForm sourceBar; //Sous View de FilterBarForm

		private MediaBrowser mediaBrowser;

		public FilterBarForm(GUIController gCtrl, MediaBrowser mediaBrowser)
			: base(gCtrl)
		{
			this.mediaBrowser = mediaBrowser;
			initializeComponents ();
			// Created after initializeComponents. Its visibility, screen mode and copy mode are
			// all driven from this bar.
			sourceBar = new SourcesBarForm (gui, mediaBrowser);
			// Every key starts enabled and unselected, so the refresh calls in SetMode draw every
			// button as DEFAULT.
			for (int i = 0; i < buttonState.Length; i++) {
				buttonState [i].enable = true;
				buttonState [i].select = false;
			}
			SetMode();

		}

		/// <summary>
		/// Buttons 2 to 4 go back to DEFAULT whatever select flag buttonState holds, and button1 is
		/// redrawn from buttonState.
		/// </summary>
		public void removeCopyButtons()
		{
			// button1 may have been disabled by showCopyButtons(true), so it is restored from its
			// flags rather than forced to DEFAULT.
			refresh (KeyCode.FOLDER);
			button2.setState (GUIButton.States.DEFAULT);
			button2.draw ();
			button3.setState (GUIButton.States.DEFAULT);
			button3.draw ();
			button4.setState (GUIButton.States.DEFAULT);
			button4.draw ();
			// Hides the CUT and COPY buttons and points button7's help back to "selectbtn" after
			// showCopyButtons set it to "cancel".
			button5.setVisible (false);
			button5.draw ();
			button6.setVisible (false);
			button6.draw ();
			sourceBar.setCopyMode (false);

			Program.help.change (button5, "cut");
			Program.help.change (button6, "copy");
			Program.help.change (button7, "selectbtn");
		}

		/// <summary>
		/// quick=true disables button1 and otherwise button4 is disabled. Buttons 2 and 3 are
		/// disabled in both cases. These states bypass buttonState, so only removeCopyButtons or a
		/// refresh undoes them.
		/// </summary>
		public void showCopyButtons(bool quick)
		{
			sourceBar.setCopyMode (true);
			if (quick) {
				button1.setState (GUIButton.States.DISABLED);
				button1.draw ();
			} else {
				button4.setState (GUIButton.States.DISABLED);
				button4.draw ();
			}
			button2.setState (GUIButton.States.DISABLED);
			button2.draw ();
			button3.setState (GUIButton.States.DISABLED);
			button3.draw ();
			// The labels are reset because setPhase2 changes them, and button5_OnClick and
			// button6_OnClick choose their key by comparing this text.
			button5.setText ("CUT");
			button6.setText ("COPY");
			button5.setVisible (true);
			button5.draw ();
			button6.setVisible (true);
			button6.draw ();

			Program.help.change (button5, "cut");
			Program.help.change (button6, "copy");
			Program.help.change (button7, "cancel");
		}

		public void setFullScreen()
		{
			HEIGHT = 413;
			y0 = 67;
			repos ();
			sourceBar.setFullScreen ();
		}

		public void setHalfScreen()
		{
			HEIGHT = 239;
			y0 = 241;
			repos ();
			sourceBar.setHalfScreen ();
		}


		/// <summary>
		/// The buttons are not children of the panel, so each one is moved separately from the new
		/// y0 to follow the panel.
		/// </summary>
		private void repos()
		{
			bkgPanel.setPos (x0, y0);
			bkgPanel.setSize (WIDTH, HEIGHT);
			bkgPanel.draw ();

			button1.setPos (xPos (0), yPos (0));
			button1.draw ();
			button2.setPos (xPos (1), yPos (1));
			button2.draw ();
			button3.setPos (xPos (2), yPos (2));
			button3.draw ();
			button4.setPos (xPos (3), yPos (3));
			button4.draw ();
			button5.setPos (xPos (4), yPos (4));
			button5.draw ();
			button6.setPos (xPos (5), yPos (5));
			button6.draw ();
			button7.setPos (xPos (6), yPos (6));
			button7.draw ();
		}

		/// <summary>
		/// Builds button n at its slot position. It stays hidden until showComponents runs. Text is
		/// white in DEFAULT and SELECTED and blue when DISABLED. Only mouse-down events are
		/// enabled, and the caller attaches the handler.
		/// </summary>
		private GUIButton setButton(int n, GUIPanel buttonBkg)
		{
			GUIButton button = new GUIButton (gui);
			button.init (buttonBkg, xPos (n), yPos (n), z, 0);
			button.setVisible (false);
			button.setBackColor (bkCol);

			button.setTextColorForState (GraphicLib.RGB (255, 255, 255), GUIButton.States.DEFAULT);
			button.setTextColorForState (GraphicLib.RGB (255, 255, 255), GUIButton.States.SELECTED);
			button.setTextColorForState (GraphicLib.RGB (0, 58, 168), GUIButton.States.DISABLED);

			button.setTextFont (new GL_Font("TitilliumMaps26L-750wt", 19));
			button.setRowHeight (15);
			button.setHorizAlign (6);

			button.enableMouseDownEvent ();

			return button;
		}

		protected override void initializeComponents()
		{
			y0 = 241;
			x0 = 0;

			bkgPanel = new GUIPanel (gui);
			// Initialised with the full-screen height of 413, then trimmed to HEIGHT, so the same
			// panel serves both modes.
			bkgPanel.init ("library_filter_bg.png", x0, y0, 1, WIDTH, 413, 1, false, 0);
			bkgPanel.setSize (WIDTH, HEIGHT);
			bkgPanel.setVisible (false);
			bkgPanel.draw ();

			buttonBkg = new GUIPanel (gui);
			// Shared by all seven buttons through setButton. It is placed off to the side and
			// hidden, and setVisible never shows it.
			buttonBkg.init ("library_filter_btn_?.png", 1100, 300, z, ButtonWidth, ButtonHeigh, 3, true, 0);
			buttonBkg.setVisible (false);
			buttonBkg.draw ();


			button1 = setButton (0, buttonBkg);
			button1.OnMouseDown += button1_OnClick;

			button2 = setButton (1, buttonBkg);
			button2.OnMouseDown += button2_OnClick;

			button3 = setButton (2, buttonBkg);
			button3.OnMouseDown += button3_OnClick;

			button4 = setButton (3, buttonBkg);
			button4.OnMouseDown += button4_OnClick;

			button5 = setButton (4, buttonBkg);
			button5.OnMouseDown += button5_OnClick;

			button6 = setButton (5, buttonBkg);
			button6.OnMouseDown += button6_OnClick;

			button7 = setButton (6, buttonBkg);
			button7.OnMouseDown += button7_OnClick;
		}

		/// <summary>
		/// The first four buttons are 48 px apart. Buttons 5 to 7 get a further 30 px gap. Example
		/// in full screen (y0=67): index 0 gives 67+5+30+10 = 112, and index 4 gives 112+192+30 =
		/// 334.
		/// </summary>
		private int yPos(int index)
		{
			int res;

			res = y0 + y0_button + 30;
			res += 10 + index * 48;
			if (index > 3) {
				res += 30;			
			}
			return res;
		}

		/// <summary>
		/// The index is ignored, so every button is centred in the same column: 0 + (88-76)/2 = 6.
		/// </summary>
		private int xPos(int index)
		{
			return x0 + (WIDTH - ButtonWidth) / 2;
		}

		/// <summary>
		/// Each value indexes buttonState and maps to button1 through button7, in order, in setLed
		/// and SetButtonText.
		/// </summary>
		public enum KeyCode
		{
			FOLDER = 0,
			ARTIST = 1,
			PLAYLIST = 2,
			ONTHEFLY = 3,
			CUTNEW = 4,
			COPYPASTE = 5,
			SELECTCANCEL = 6,
		};

		public event touchEventHandler KeyHit;

		/// <summary>
		/// The key is logged even when KeyHit has no subscribers.
		/// </summary>
		protected virtual void OnKeyHit(PanelTouch.virtualKey code)
		{
			RennoroKeyLogger.AddLogKey (code, Environment.TickCount);
			virtualKeybEventArgs e = new virtualKeybEventArgs (code);
			if (KeyHit != null)
				KeyHit (this, e);
		}

		private struct ButtonState
		{
			public bool enable;
			public bool select;
		};
		private ButtonState[] buttonState = new ButtonState[N_BUTTONS];

		/// <summary>
		/// The select flag is kept, so a later EnableKey brings back SELECTED if the key was
		/// selected.
		/// </summary>
		public void DisableKey(KeyCode code)
		{
			buttonState[(int)code].enable = false;
			setLed (code, GUIButton.States.DISABLED);
		}

		public void EnableKey(KeyCode code)
		{
			buttonState [(int)code].enable = true;
			setLed (code, buttonState [(int)code].select ? GUIButton.States.SELECTED : GUIButton.States.DEFAULT);
		}

		/// <summary>
		/// The flag is always stored, but a disabled key keeps its DISABLED look until EnableKey
		/// redraws it from the flag.
		/// </summary>
		public void SelectKey(KeyCode code, bool Val)
		{
			buttonState [(int)code].select = Val;
			if (buttonState [(int)code].enable) {
				setLed (code, Val ? GUIButton.States.SELECTED : GUIButton.States.DEFAULT);
			}
		}

		/// <summary>
		/// Disabled takes priority over selected.
		/// </summary>
		private GUIButton.States State(KeyCode code)
		{
			if (!buttonState [(int)code].enable)
				return GUIButton.States.DISABLED;
			if (!buttonState [(int)code].select)
				return GUIButton.States.DEFAULT;
			return GUIButton.States.SELECTED;
		}

		/// <summary>
		/// Only draws the state and leaves buttonState unchanged. Unknown codes do nothing.
		/// </summary>
		private void setLed(KeyCode code, GUIButton.States val)
		{
			switch (code) {
			case KeyCode.FOLDER:
				{
					button1.setState (val);
					button1.draw ();
				}
				break;
			case KeyCode.ARTIST:
				{
					button2.setState (val);
					button2.draw ();
				}
				break;
			case KeyCode.PLAYLIST:
				{
					button3.setState (val);
					button3.draw ();
				}
				break;
			case KeyCode.ONTHEFLY:
				{
					button4.setState (val);
					button4.draw ();
				}
				break;
			case KeyCode.CUTNEW:
				{
					button5.setState (val);
					button5.draw ();
				}
				break;
			case KeyCode.COPYPASTE:
				{
					button6.setState (val);
					button6.draw ();
				}
				break;
			case KeyCode.SELECTCANCEL:
				{
					button7.setState (val);
					button7.draw ();
				}
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Clears selection on the four view keys only. The cut, copy and select keys are left as
		/// they are.
		/// </summary>
		public void AllFilterModeOff()
		{
			SelectKey(KeyCode.PLAYLIST, false );
			SelectKey(KeyCode.ARTIST, false );
			SelectKey(KeyCode.ONTHEFLY, false );
			SelectKey(KeyCode.FOLDER, false );
		}

		private void refresh(KeyCode code)
		{
			setLed (code, State (code)); 
		}

		/// <summary>
		/// Changes only the label. The button's state and help entry stay the same.
		/// </summary>
		public void SetButtonText(KeyCode code, string text)
		{
			switch (code) {
			case KeyCode.FOLDER:
				{
					button1.setText (text);
					button1.draw ();
				}
				break;
			case KeyCode.ARTIST:
				{
					button2.setText (text);
					button2.draw ();
				}
				break;
			case KeyCode.PLAYLIST:
				{
					button3.setText (text);
					button3.draw ();
				}
				break;
			case KeyCode.ONTHEFLY:
				{
					button4.setText (text);
					button4.draw ();
				}
				break;
			case KeyCode.CUTNEW:
				{
					button5.setText (text);
					button5.draw ();
				}
				break;
			case KeyCode.COPYPASTE:
				{
					button6.setText (text);
					button6.draw ();
				}
				break;
			case KeyCode.SELECTCANCEL:
				{
					button7.setText (text);
					button7.draw ();
				}
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Registers a help key for each button with Program.help.add. Later copy-mode changes
		/// retarget these entries with Program.help.change.
		/// </summary>
		private void SetMode()
		{
			button1.setText ("FILES");
			Program.help.add (button1, "files");
			refresh (KeyCode.FOLDER);

			button2.setText ("ARTISTS");
			Program.help.add (button2, "artist");
			refresh (KeyCode.ARTIST);

			button3.setText ("PLAYLIST");
			Program.help.add (button3, "playlist");
			refresh (KeyCode.PLAYLIST);

			button4.setText ("QUICK\nLIST");
			Program.help.add (button4, "quicklist");
			refresh (KeyCode.ONTHEFLY);

			button5.setText ("CUT");
			Program.help.add (button5, "cut");
			refresh (KeyCode.CUTNEW);

			button6.setText ("COPY");
			Program.help.add (button6, "copy");
			refresh (KeyCode.COPYPASTE);

			button7.setText ("COPY\nPASTE");
			Program.help.add (button7, "selectbtn");
			refresh (KeyCode.SELECTCANCEL);

			button1.draw ();
			button2.draw ();
			button3.draw ();
			button4.draw ();
			button5.draw ();
			button6.draw ();
			button7.draw ();
		}

		/// <summary>
		/// For example, n=3 gives "QUICK\nLIST [3]". Zero or a negative number shows the plain
		/// label.
		/// </summary>
		public void SetQuickListSong (int n)
		{
			String text="QUICK\nLIST";
			if (n > 0) {
				text = String.Format ("QUICK\nLIST [{0}]", n);
			} else {
				text = "QUICK\nLIST";
			}
			button4.setText (text);
			button4.draw ();
		}

		/// <summary>
		/// Shows or hides the panel and all seven buttons together, including buttons 5 and 6.
		/// </summary>
		private void setVisible(bool mode)
		{
			bkgPanel.setVisible (mode);
			button1.setVisible (mode);
			button2.setVisible (mode);
			button3.setVisible (mode);
			button4.setVisible (mode);
			button5.setVisible (mode);
			button6.setVisible (mode);
			button7.setVisible (mode);

			bkgPanel.draw ();
			button1.draw ();
			button2.draw ();
			button3.draw ();
			button4.draw ();
			button5.draw ();
			button6.draw ();
			button7.draw ();
		}

		protected override void showComponents()
		{
			setVisible (true);
			sourceBar.Show ();
		}

		protected override void hideComponents()
		{
			setVisible (false);
			sourceBar.Hide ();
		}

		/// <summary>
		/// Second copy step. Buttons 5 and 6 are relabelled so that their handlers send KNEWDIR and
		/// KPASTE instead of KCUT and KCOPY. The source bar leaves copy mode.
		/// </summary>
		public void setPhase2()
		{
			sourceBar.setCopyMode (false);
			button4.setState (GUIButton.States.DISABLED);
			button4.draw ();
			button5.setText ("NEW\nFOLDER");
			button6.setText ("PASTE");
			button5.draw ();
			button6.draw ();

			Program.help.change (button5, "newfolder");
			Program.help.change (button6, "paste");
		}

		private void button7_OnClick(object sender, int x, int y)
		{
			OnKeyHit (PanelTouch.virtualKey.KSELECT);
		}

		private void button6_OnClick(object sender, int x, int y)
		{
			// Compares the current label with the translated "COPY". Any other label, such as
			// "PASTE" from setPhase2, sends KPASTE.
			if (button6.getText().Equals(Program.translate("COPY")))
				OnKeyHit (PanelTouch.virtualKey.KCOPY);
			else
				OnKeyHit (PanelTouch.virtualKey.KPASTE);
		}

		private void button5_OnClick(object sender, int x, int y)
		{
			if (button5.getText().Equals(Program.translate("CUT")))
				OnKeyHit (PanelTouch.virtualKey.KCUT);
			else
				OnKeyHit (PanelTouch.virtualKey.KNEWDIR);
		}

		/// <summary>
		/// Public, so other code can raise the same key as button4 without a touch. The same holds
		/// for pressPList, pressArtist and pressFolder.
		/// </summary>
		public void pressSelOTF ()
		{
			OnKeyHit (PanelTouch.virtualKey.KSEL_OTF);
		}

		private void button4_OnClick (object sender, int x, int y)
		{
			pressSelOTF ();
		}

		public void pressPList ()
		{
			OnKeyHit (PanelTouch.virtualKey.KPLIST);
		}

		private void button3_OnClick(object sender, int x, int y)
		{
			pressPList ();
		}

		public void pressArtist ()
		{
			OnKeyHit (PanelTouch.virtualKey.KINTERP);
		}

		private void button2_OnClick(object sender, int x, int y)
		{
			pressArtist ();
		}

		public void pressFolder ()
		{
			OnKeyHit (PanelTouch.virtualKey.KFOLDERS);
		}

		private void button1_OnClick(object sender, int x, int y)
		{
			pressFolder ();
		}
	}
}
