/*
 * Draws and drives the header bar above the library lists. The bar holds a back button, a title
 * label, one shared slot that shows either a multipurpose button ("New Playlist", "Select all" or
 * "Delete All") or "Add to Quick", an autoplay toggle with its labels, a BPM/mk readout and an
 * info/warning button. Callers pick which controls appear through the Show/Hide methods, and move
 * the whole bar with setHalfScreen or setFullScreen, which set y0 and recompute every position
 * from it. Clicks become actions in two ways: some raise KeyHit with a virtual key after logging
 * it, and others call into Program's forms directly. The autoplay toggle reads and writes the
 * shared Setup.autoPlayListMode.
 */
namespace Rennoro
{
	using System;
	using System.Threading;
	using GUI;
	using static Rennoro.PanelTouch;


	internal class HeaderListsForm : GUIView
	{
		public event touchEventHandler KeyHit;
		public const int HEIGHT = 38;
		/// <summary>
		/// Records whether the shared slot holds the multipurpose button (true) or the Add to Quick
		/// button and BPM readout (false); show(true) reads it to restore the right set after the
		/// bar is hidden.
		/// </summary>
		private bool buttVisible = false;
		/// <summary>
		/// Logs the key with the current tick count before building the event args, so the log gets
		/// the key even when KeyHit has no subscribers.
		/// </summary>
		protected virtual void OnKeyHit(PanelTouch.virtualKey code)
		{
			RennoroKeyLogger.AddLogKey(code,Environment.TickCount);
			virtualKeybEventArgs e = new virtualKeybEventArgs(code);
			if (KeyHit != null)
				KeyHit(this, e);
		}

		private GUIButton guiBackButton, guiBottonNew, guiBottonAdd, guiBottonAuto;
		private GUILabel guiTextHeader, labelAuto_val, labelAuto, labBpm_val;
		/// <summary>
		/// y0 is the top of the bar and every position is derived from it; it stays 241 until
		/// setHalfScreen or setFullScreen replaces it with yLow or yHigh.
		/// </summary>
		private int x0, yHigh, yLow, y0 = 241;
		private int zLevelList = 1;
		private GUIPanel bgBpmMk, bgInfo_Warning; 
		private GUIButton guiBottonInfo_Warning;
	    /// <summary>
	    /// Never assigned, so it is 0 and adds nothing to xPosBackBtn or xPosText.
	    /// </summary>
	    private int OFF_X;
		private int OFF_Y = 3;
		private int wTextHeader = 319;
		private int hTextHeader = 24;
		private int wBack = 36;
		private int hBack = 31;
		private int wNew = 107;
		private int hNew = 31;
		private int wAuto = 24;
		private int hAuto = 26;
		private int fontHeight = 24;
	    public HeaderListsForm(GUIController gCtrl, int x, int yl ,int yh) : base(gCtrl)
		{

		    x0 = x;
		    yHigh = yh;
		    yLow = yl;
			// The controls are created in initializeComponents, so it must run before the handlers
			// below are attached.
			initializeComponents();

			guiBottonNew.enableMouseDownEvent();
			guiBottonNew.OnMouseDown += new GUIBase.MouseDownEventHandler(guiBottonNew_OnMouseDown);

			guiBottonAuto.enableMouseDownEvent();
			guiBottonAuto.OnMouseDown += new GUIBase.MouseDownEventHandler(guiBottonAuto_OnMouseDown);

			guiBottonAdd.enableMouseDownEvent();
			guiBottonAdd.OnMouseDown += new GUIBase.MouseDownEventHandler(guiBottonAdd_OnMouseDown);

			guiBackButton.enableMouseDownEvent();
			guiBackButton.OnMouseDown += new GUIBase.MouseDownEventHandler(guiBackButton_OnMouseDown);
            
			// The title label is wired to the back handler too, so a click on the folder title
			// acts like the back button, including the check for DISABLED.
			guiTextHeader.enableMouseDownEvent();
			guiTextHeader.OnMouseDown += new GUIBase.MouseDownEventHandler(guiBackButton_OnMouseDown);

			guiBottonInfo_Warning.enableMouseDownEvent();
			guiBottonInfo_Warning.OnMouseDown += new GUIBase.MouseDownEventHandler(guiBottonInfo_OnMouseDown);

		}

		
		/// <summary>
		/// Title, back and info buttons follow mode directly; the other controls follow buttVisible
		/// only when showing and are all forced hidden when hiding. Each control is drawn after its
		/// visibility changes so the new state appears.
		/// </summary>
		private void show(bool mode)
		{
			guiTextHeader.setVisible(mode);
			guiBackButton.setVisible(mode);
			guiTextHeader.draw();
			guiBackButton.draw();
			if (mode)
			{
				guiBottonNew.setVisible(buttVisible);
				guiBottonAuto.setVisible(buttVisible);
				labelAuto.setVisible(buttVisible);
				labelAuto_val.setVisible(buttVisible);
				labBpm_val.setVisible(!buttVisible);
				bgBpmMk.setVisible(!buttVisible);
				guiBottonAdd.setVisible(!buttVisible);
			}
			else
			{
				guiBottonNew.setVisible(false);
				guiBottonAuto.setVisible(false);
				labelAuto.setVisible(false);
				labelAuto_val.setVisible(false);
				labBpm_val.setVisible(false);
				bgBpmMk.setVisible(false);
				guiBottonAdd.setVisible(false);
			}
			guiBottonNew.draw();
			guiBottonAuto.draw();
			guiBottonAdd.draw();
			labelAuto.draw();
			labelAuto_val.draw();
			labBpm_val.draw();
			bgBpmMk.draw();

			guiBottonInfo_Warning.setVisible(mode);
			guiBottonInfo_Warning.draw();
		}		
		/// <summary>
		/// Shows or hides the BPM/mk background and its value label together.
		/// </summary>
		public void labBpmMkVisible(bool vis)
		{
			bgBpmMk.setVisible(vis);
			bgBpmMk.draw();
			labBpm_val.setVisible(vis);
			labBpm_val.draw();
			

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
        /// Also resets the button to DEFAULT, so a DISABLED state set before this call does not
        /// survive it.
        /// </summary>
        private void showNewButton(bool value)
        {
            buttVisible = value;
            guiBottonNew.setVisible(value);
            guiBottonNew.setState(GUIButton.States.DEFAULT);
			guiBottonNew.draw();
        }

		/// <summary>
		/// Disables the shared button whatever label it carries; the next ShowNewButton or
		/// ShowSelectAllButton sets it back to DEFAULT.
		/// </summary>
		public void disableSelectButton()
		{
			guiBottonNew.setState(GUIButton.States.DISABLED);
            guiBottonNew.draw();
		}

		/// <summary>
		/// Narrows the title so it does not run under the button: 319 - 107 - 100 - 10 = 102 pixels
		/// wide. The Add button is hidden because it sits at the same position.
		/// </summary>
		public void ShowNewButton()
		{
			guiBottonNew.setText("New Playlist");
			guiBottonNew.setState(GUIButton.States.DEFAULT);
            guiBottonNew.draw();
            showNewButton(true);
			guiTextHeader.setSize(wTextHeader - wNew - 100 - 10, hTextHeader);
            guiTextHeader.draw();
            guiBottonAdd.setVisible(false);
            guiBottonAdd.draw();
		}

		/// <summary>
		/// Unlike ShowNewButton, the title keeps its full 319-pixel width here.
		/// </summary>
		public void ShowSelectAllButton()
		{
			guiBottonNew.setText("Select all");
			guiBottonNew.setState(GUIButton.States.DEFAULT);
            guiBottonNew.draw();
            showNewButton(true);
            guiTextHeader.setSize(wTextHeader, hTextHeader);
            guiTextHeader.draw();
			guiBottonAdd.setVisible(false);
            guiBottonAdd.draw();
		}

		/// <summary>
		/// Mode 0 shows "off" with the checkbox in DEFAULT; any other value shows "on" with it
		/// SELECTED. The BPM readout is hidden while autoplay is shown.
		/// </summary>
		public void ShowAuto()
		{
			if (Setup.autoPlayListMode == 0)
			{
				labelAuto_val.setText("off");
				guiBottonAuto.setState(GUIButton.States.DEFAULT);
			}
			else
			{
				labelAuto_val.setText("on");
				guiBottonAuto.setState(GUIButton.States.SELECTED);
			}
			labelAuto.setVisible(true);
			labelAuto.draw();
			labelAuto_val.setVisible(true);
			labelAuto_val.draw();
			guiBottonAuto.setVisible(true);
			guiBottonAuto.draw();
			labBpmMkVisible(false);
		}

		/// <summary>
		/// Puts "Delete All" in the shared slot, narrows the title to 102 pixels as ShowNewButton
		/// does, and hides both the BPM readout and the Add button.
		/// </summary>
		public void ShowDelButton(bool notEmpty)
		{
			guiBottonNew.setText("Delete All");
			if (notEmpty)
			{
				guiBottonNew.setState(GUIButton.States.DEFAULT);
			}
			else
			{
				guiBottonNew.setState(GUIButton.States.DISABLED);
			}
			showNewButton(true);
			guiTextHeader.setSize(wTextHeader - wNew - 100 - 10, hTextHeader);
			guiTextHeader.draw();
			labBpmMkVisible(false);
			guiBottonAdd.setVisible(false);
			guiBottonAdd.draw();
		}

		public void HideAuto()
		{
			labelAuto.setVisible(false);
			labelAuto.draw();
			labelAuto_val.setVisible(false);
			labelAuto_val.draw();
			guiBottonAuto.setVisible(false);
			guiBottonAuto.draw();
		}

		/// <summary>
		/// Hands the shared slot to the Add button and widens the title to 319 - 30 = 289 pixels.
		/// </summary>
		public void HideNewButton()
		{
            showNewButton(false);
            guiTextHeader.setSize(wTextHeader-30, hTextHeader);
            guiTextHeader.draw();
			guiBottonAdd.setVisible(true);
            guiBottonAdd.draw();
		}

		public void HideAddButton()
		{
            guiBottonAdd.setVisible(false);
            guiBottonAdd.draw();
		}

		public void HideInfo_Warning_Button()
		{
            guiBottonInfo_Warning.setVisible(false);
            guiBottonInfo_Warning.draw();
		}

		public void ShowInfoButton()
		{
			guiBottonInfo_Warning.setState(GUIButton.States.DEFAULT);
			guiBottonInfo_Warning.setVisible(true);
			guiBottonInfo_Warning.draw();
		}

		/// <summary>
		/// The same button serves both roles: DEFAULT state draws it as info, SELECTED as warning.
		/// </summary>
		public void ShowWarningButton()
		{
			guiBottonInfo_Warning.setState(GUIButton.States.SELECTED);
			guiBottonInfo_Warning.setVisible(true);
			guiBottonInfo_Warning.draw();
		}
		public void setBpm(string bpm)
		{

			labBpm_val.setText(bpm);
			labBpm_val.draw();
		}

		/// <summary>
		/// mk true selects frame 0 of the background, false selects frame 1.
		/// </summary>
		public void setMk(bool mk)
		{

			if (!mk)
			{
				bgBpmMk.setFrameNumber(1);
			}
			else
			{
				bgBpmMk.setFrameNumber(0);
			}
			bgBpmMk.draw();

		}
		/// <summary>
		/// Same frame choice as setMk (0 for active, 1 for inactive), plus a text color for each
		/// case; forceDraw is used on the panel rather than draw.
		/// </summary>
		public void activeInfo(bool active)
		{
			if (active)
			{
				uint t = 1775670u;
				bgBpmMk.setFrameNumber(0);
				labBpm_val.setTextColor(t);
			}
			else
			{
				uint t = 10526880u;
				bgBpmMk.setFrameNumber(1);
				labBpm_val.setTextColor(t);
			}
			bgBpmMk.forceDraw();
			labBpm_val.draw();


		}
		public void SetText(string s)
        {
            guiTextHeader.setText(s);
            guiTextHeader.draw();
        }

		public string GetText()
		{
			return guiTextHeader.getText();
		}

		public void SetColor(uint color)
        {
            guiTextHeader.setTextColor(color);
            guiTextHeader.draw();
		}

		/// <summary>
		/// While the folder info view is visible the button keeps its x and only its y is aligned
		/// to the title; otherwise it goes to the title's right edge minus 25, that is xPosText() +
		/// 294.
		/// </summary>
		public void set_icons()
		{


			if (Program.folderInfo.isVisible())
			{
				guiBottonInfo_Warning.setPos(guiBottonInfo_Warning.getPosX(), yPos(hTextHeader) - 3);
				guiBottonInfo_Warning.draw();
				return;
			}

			guiBottonInfo_Warning.setPos(xPosText() + wTextHeader - 25, yPos(hTextHeader) - 3);
			guiBottonInfo_Warning.draw();
			guiBottonInfo_Warning.setPos(xPosText() + wTextHeader - 25, yPos(hTextHeader) - 3);
			guiBottonInfo_Warning.draw();
		}
		/// <summary>
		/// With hNew = 31, yPos gives y0 + 3 + 3 = y0 + 6, so the new button sits at y0 + 6,
		/// autoplay at y0 + 9 and Add at y0 + 5; the title uses yPos(24) - 2 = y0 + 8. The BPM
		/// label and panel use fixed x values (492 and 467) that do not include x0.
		/// </summary>
		public void setHalfScreen()
		{
			y0 = yLow;
	        guiTextHeader.setPos(xPosText(), yPos(hTextHeader)-2);
            guiBackButton.setPos(xPosBackBtn(), yPos(hBack));
            guiBottonNew.setPos(xPosNewBtn(), yPos(hNew));
            guiBottonAuto.setPos(xPosAutoBtn(), yPos(hNew) + 3);
            guiBottonAdd.setPos(xPosAddBtn(), yPos(hNew) - 1);
            labelAuto.setPos(xPosAutoBtn() - 95, yPos(hNew) + 3);
            labelAuto_val.setPos(xPosAutoBtn() + 30, yPos(hNew) + 3);
            labBpm_val.setPos(492, yPos(hNew) + 5);
            bgBpmMk.setPos(467, yPos(hNew) - 1);
            guiBottonAdd.draw();
            guiTextHeader.draw();
            guiBackButton.draw();
            guiBottonNew.draw();
            guiBottonAuto.draw();
            labelAuto.draw();
            labelAuto_val.draw();
            bgBpmMk.draw();
            labBpm_val.draw();
			set_icons();



		}

		/// <summary>
		/// Same layout as setHalfScreen but with y0 = yHigh, and the info button keeps its current
		/// x instead of going through set_icons.
		/// </summary>
		public void setFullScreen()
		{
			y0 = yHigh;
			guiTextHeader.setPos(xPosText(), yPos(hTextHeader) - 2);
			guiBackButton.setPos(xPosBackBtn(), yPos(hBack));
			guiBottonNew.setPos(xPosNewBtn(), yPos(hNew));
			guiBottonAuto.setPos(xPosAutoBtn(), yPos(hNew) + 3);
			guiBottonAdd.setPos(xPosAddBtn(), yPos(hNew) - 1);
			labelAuto.setPos(xPosAutoBtn() - 95, yPos(hNew) + 3);
			labelAuto_val.setPos(xPosAutoBtn() + 30, yPos(hNew) + 3);
			labBpm_val.setPos(492, yPos(hNew) + 5);
			bgBpmMk.setPos(467, yPos(hNew) - 1);
			guiBottonAdd.draw();
			guiTextHeader.draw();
			guiBackButton.draw();
			guiBottonNew.draw();
			guiBottonAuto.draw();
			labelAuto.draw();
			labelAuto_val.draw();
			bgBpmMk.draw();
			labBpm_val.draw();
			guiBottonInfo_Warning.setPos(guiBottonInfo_Warning.getPosX(), yPos(hTextHeader) - 3);
			guiBottonInfo_Warning.draw();
		}

		/// <summary>
		/// The 100 ms sleep blocks the calling thread so the SELECTED look stays drawn before the
		/// reset to DEFAULT; the action itself is raised through KeyHit afterwards.
		/// </summary>
		public void pressNewPList()
		{
			guiBottonNew.setState(GUIButton.States.SELECTED);
			guiBottonNew.draw();
			Thread.Sleep(100);
			guiBottonNew.setState(GUIButton.States.DEFAULT);
			guiBottonNew.draw();
			OnKeyHit(virtualKey.KNEW_PLL);
		}
		public void pressSelectAll()
		{
			guiBottonNew.setState(GUIButton.States.SELECTED);
			guiBottonNew.draw();
			Thread.Sleep(100);
			guiBottonNew.setState(GUIButton.States.DEFAULT);
			guiBottonNew.draw();
			OnKeyHit(virtualKey.KSELECT_ALL);

		}
		/// <summary>
		/// Acts directly through Program.RemoveAllSongOTG while the button is drawn SELECTED,
		/// instead of raising KeyHit.
		/// </summary>
		public void pressDeleteAll()
		{
			guiBottonNew.setState(GUIButton.States.SELECTED);
			guiBottonNew.draw();
			Program.RemoveAllSongOTG();
			Thread.Sleep(100);
			guiBottonNew.setState(GUIButton.States.DEFAULT);
			guiBottonNew.draw();


		}
		/// <summary>
		/// The action is chosen by comparing the button's current text with the translated form of
		/// each of the three labels the Show methods set; text matching none of them does nothing.
		/// </summary>
		void guiBottonNew_OnMouseDown(object sender, int x, int y)
		{

			if (guiBottonNew.getText().Equals(Program.translate("New Playlist"))==true)
			{
				pressNewPList();
			}
			else
				if (guiBottonNew.getText().Equals(Program.translate("Select all"))==true)
				{
					pressSelectAll();
				}
				else
				if (guiBottonNew.getText().Equals(Program.translate("Delete All"))==true)
				{
					pressDeleteAll();
				}
			
		}

		/// <summary>
		/// Flips the shared Setup.autoPlayListMode between 0 and 1; any nonzero value counts as on
		/// and flips to 0.
		/// </summary>
		void guiBottonAuto_OnMouseDown(object sender, int x, int y)
		{
			if (Setup.autoPlayListMode == 0)
			{
				Setup.autoPlayListMode = 1;
				labelAuto_val.setText("on");
				guiBottonAuto.setState(GUIButton.States.SELECTED);
				guiBottonAuto.draw();
				labelAuto_val.draw();
			}
			else
			{
				Setup.autoPlayListMode = 0;
				labelAuto_val.setText("off");
				guiBottonAuto.setState(GUIButton.States.DEFAULT);
				guiBottonAuto.draw();
				labelAuto_val.draw();
			}
		}

		/// <summary>
		/// Asks the browser form to show the current folder's info and then hides this button.
		/// </summary>
		private void guiBottonInfo_OnMouseDown(object sender, int x, int y)
		{
			Program.browserForm.ShowCurrentFolderInfos(false);
			HideInfo_Warning_Button();
		}

		/// <summary>
		/// Relative move: each call adds 210 to the button's current x. The title grows to 319 +
		/// 185 = 504 pixels.
		/// </summary>
		public void setFullHeader()
		{
			guiBottonInfo_Warning.setPos(guiBottonInfo_Warning.getPosX()+210, guiBottonInfo_Warning.getPosY());
			guiBottonInfo_Warning.draw();
			guiTextHeader.setSize(wTextHeader + 185, hTextHeader);
			guiTextHeader.draw();

		}

		/// <summary>
		/// Logs KADD2ONTHEFLY itself instead of going through OnKeyHit, so KeyHit is not raised;
		/// the add runs while the button is drawn SELECTED.
		/// </summary>
		public void pressAddQuick()
		{
			RennoroKeyLogger.AddLogKey(virtualKey.KADD2ONTHEFLY, Environment.TickCount);
			guiBottonAdd.setState(GUIButton.States.SELECTED);
            guiBottonAdd.draw();
			Program.browserForm.addSelectedToQuick();
			guiBottonAdd.setState(GUIButton.States.DEFAULT);
            guiBottonAdd.draw(); 
		}
		void guiBottonAdd_OnMouseDown(object sender, int x, int y)
		{
			pressAddQuick();
			
		}
		void guiBackButton_OnMouseUp(object sender, int x, int y)
		{
			guiBackButton.setState(GUIButton.States.DEFAULT);
			guiBackButton.draw();
		}

		/// <summary>
		/// Escape goes to the browser form if it is visible, or else to the copy browser form; with
		/// neither visible only the button visuals change.
		/// </summary>
		public void pressBackButt()
		{
			RennoroKeyLogger.AddLogKey(virtualKey.KBACK, Environment.TickCount);
			guiBackButton.setState(GUIButton.States.SELECTED);
			guiBackButton.draw();
			if (Program.browserForm.isVisible())
				Program.browserForm.esc();
			else if (Program.browserCopyForm.isVisible())
				Program.browserCopyForm.esc();

			// The state is read again after esc, so the reset to DEFAULT happens only if the
			// button is still SELECTED at that point.
			if (guiBackButton.getState() == GUIButton.States.SELECTED)
			{
				Thread.Sleep(100);

				this.guiBackButton.setState(GUIButton.States.DEFAULT);
				this.guiBackButton.draw();
			}
			// Returns the info button to its default spot at the title's right edge minus 25.
			guiBottonInfo_Warning.setPos(xPosText() + wTextHeader - 25, yPos(hTextHeader) - 3);
			guiBottonInfo_Warning.draw();
		}
		/// <summary>
		/// A DISABLED back button, set through setBackButtonEnabled(false), ignores clicks from
		/// both the button and the title.
		/// </summary>
		void guiBackButton_OnMouseDown(object sender, int x, int y)
		{
			if (this.guiBackButton.getState() != GUIButton.States.DISABLED)
			{
				pressBackButt();
			}
		}

		/// <summary>
		/// Disabling also switches the BPM/mk background to frame 2; enabling leaves that panel as
		/// it is.
		/// </summary>
		public void enableAddQuick(bool enable)
		{
            if (enable)
				guiBottonAdd.setState(GUIButton.States.DEFAULT);
			else
			{
				guiBottonAdd.setState(GUIButton.States.DISABLED);
				bgBpmMk.setFrameNumber(2);
				bgBpmMk.draw();

			}
            
			guiBottonAdd.draw();
		}
		public void setBackButtonEnabled(bool enabled)
		{
			if (enabled)
				guiBackButton.setState(GUIButton.States.DEFAULT);
			else
				guiBackButton.setState(GUIButton.States.DISABLED);
			guiBackButton.draw();
		}

		/// <summary>
		/// Runs while y0 is still 241 and OFF_X is 0, so first positions come from those values
		/// until a setHalfScreen or setFullScreen call. Panels that serve as button images are
		/// built before the buttons that take them, and each control is registered with
		/// Program.help under a key.
		/// </summary>
		protected override void initializeComponents()
		{
			bgInfo_Warning = new GUIPanel(gui);
			bgInfo_Warning.init("library_info_?.png", 1460, 1247, zLevelList, 25, 25, 2, false, 0);
			bgInfo_Warning.setVisible(false);
			bgInfo_Warning.draw();

            GUIPanel backImagePanel = new GUIPanel(gui);
            backImagePanel.init("library_btn_back_?.png", 1024, 100, 0, wBack, hBack, 3, true, 0);
            backImagePanel.setVisible(false);
            backImagePanel.draw();
            guiBackButton = new GUIButton(gui);
			guiBackButton.init(backImagePanel, xPosBackBtn(), yPos(hBack), zLevelList, 0);
			guiBackButton.setBackColor(6342381u);
			guiBackButton.setText("");
            guiBackButton.setState(GUIButton.States.DEFAULT);
            guiBackButton.setVisible(false);
			guiBackButton.draw();
			Program.help.add(guiBackButton, "backdir");

			guiTextHeader = new GUILabel(gui);
			guiTextHeader.setBackColor(GraphicLib.RGB(255, 255, 255));
			// The label is created 519 pixels wide; the Show/Hide methods and setFullHeader resize
			// it afterwards.
			guiTextHeader.init("", xPosText(), yPos(hTextHeader), zLevelList, wTextHeader+200, hTextHeader, 0);
			guiTextHeader.setTextColor(GraphicLib.RGB(47, 48, 65));
			guiTextHeader.setTextFont(new GL_Font("TitilliumMaps26L-750wt", fontHeight));
			guiTextHeader.setHorizAlign(0);
            guiTextHeader.setVisible(false);
            guiTextHeader.draw();
			// Translation is turned off for the title. The button captions are not excluded, and
			// guiBottonNew_OnMouseDown compares their text with Program.translate results.
			guiTextHeader.translate = false;
			Program.help.add(guiTextHeader, "directorybar");

		    // This one image panel is given to both guiBottonAdd and guiBottonNew, which share a
		    // position and are never shown together.
		    GUIPanel buttonNewPanel = new GUIPanel(gui);
            buttonNewPanel.init("library_newpl_btn_?.png",
                1000, 300, zLevelList, wNew, hNew, 3, true, 0);
            buttonNewPanel.setVisible(false);
            buttonNewPanel.draw();

		    GUIPanel buttonAuto = new GUIPanel(gui);
            buttonAuto.init("autoplay_chk_?.png",
                1000, 300, zLevelList, wAuto, hAuto, 2, true, 0);
            buttonAuto.setVisible(false);
            buttonAuto.draw();


			guiBottonAdd = new GUIButton(gui);
            guiBottonAdd.init(buttonNewPanel, xPosAddBtn(), yPos(hNew) - 1, zLevelList, 0);
            guiBottonAdd.setBackColor(6342381u);
            guiBottonAdd.setText("Add to Quick");
			guiBottonAdd.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			guiBottonAdd.setTextColorForState(1775670, GUIButton.States.DEFAULT);
			guiBottonAdd.setTextColorForState(16777215, GUIButton.States.SELECTED);
			guiBottonAdd.setTextColorForState(8487297, GUIButton.States.DISABLED);
            guiBottonAdd.setHorizAlign(6);
			guiBottonAdd.setState(GUIButton.States.DEFAULT);
			guiBottonAdd.setVisible(false);
			guiBottonAdd.draw();
			Program.help.add(guiBottonAdd, "addtoquick");

            guiBottonNew = new GUIButton(gui);
            guiBottonNew.init(buttonNewPanel, xPosNewBtn(), yPos(hNew) - 1, zLevelList, 0);
            guiBottonNew.setBackColor(6342381u);
            guiBottonNew.setText("New Playlist");
            guiBottonNew.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            guiBottonNew.setTextColorForState(1775670, GUIButton.States.DEFAULT);
            guiBottonNew.setTextColorForState(16777215, GUIButton.States.SELECTED);
            guiBottonNew.setTextColorForState(8487297, GUIButton.States.DISABLED);
            guiBottonNew.setHorizAlign(6);
            guiBottonNew.setState(GUIButton.States.DEFAULT);
            guiBottonNew.setVisible(false);
            guiBottonNew.draw();
			Program.help.add(guiBottonNew, "newPlaylist");

            guiBottonAuto = new GUIButton(gui);
            guiBottonAuto.init(buttonAuto, xPosAutoBtn(), yPos(hNew) + 3, zLevelList, 0);
            guiBottonAuto.setText("");
            guiBottonAuto.setBackColor(6342381u);
            guiBottonAuto.setTextColorForState(1775670, GUIButton.States.DEFAULT);
            guiBottonAuto.setTextColorForState(16777215, GUIButton.States.SELECTED);
            guiBottonAuto.setTextColorForState(8487297, GUIButton.States.DISABLED);
            guiBottonAuto.setHorizAlign(6);
            guiBottonAuto.setState(GUIButton.States.DEFAULT);
            guiBottonAuto.setVisible(false);
            guiBottonAuto.draw();
			Program.help.add(guiBottonAuto, "autoplaylist");


			guiBottonInfo_Warning = new GUIButton(gui);
			// Starts at the title's right edge (xPosText() + 319); set_icons and pressBackButt
			// later pull it 25 pixels left.
			guiBottonInfo_Warning.init(bgInfo_Warning, xPosText() + wTextHeader, yPos(hTextHeader), zLevelList, 0);
			guiBottonInfo_Warning.setBackColor(6342381u);
			guiBottonInfo_Warning.setText("");
			guiBottonInfo_Warning.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			guiBottonInfo_Warning.setHorizAlign(6);
			guiBottonInfo_Warning.setState(GUIButton.States.DEFAULT);
			guiBottonInfo_Warning.setVisible(false);
			guiBottonInfo_Warning.draw();
			// Shares the "directorybar" help key with the title label.
			Program.help.add(guiBottonInfo_Warning, "directorybar");

			labelAuto = new GUILabel(gui);
			labelAuto.setBackColor(6342381u); 
			labelAuto.setTextColor(1775670u);
			labelAuto.init("AUTOPLAY", xPosAutoBtn() - 95, yPos(hNew) + 3, zLevelList, 85, 25, 0);
			labelAuto.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			labelAuto.setVisible(false);
			labelAuto.draw();
			Program.help.add(labelAuto, "autoplaylist");

			bgBpmMk = new GUIPanel(gui);
			bgBpmMk.init("library_bpm_mk_bg_?.png", 555, 247, zLevelList, 95, 29, 3, false, 0);
			bgBpmMk.setFrameNumber(0);
			bgBpmMk.setVisible(false);
			bgBpmMk.draw();
			Program.help.add(bgBpmMk, "bpmmk");

			uint white=16777215u;
			uint nav = 1775670u;
			labBpm_val = new GUILabel(gui);
			
			labBpm_val.setBackColor(white);
			labBpm_val.setTextColor(nav);
			labBpm_val.init("-", xPosAutoBtn() + 75, yPos(hNew) + 3, zLevelList, 30, 20, 0);
			labBpm_val.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			labBpm_val.setVisible(false);
			labBpm_val.draw();
			labBpm_val.translate = false;
			Program.help.add(labBpm_val, "bpmmk");


			
			labelAuto_val = new GUILabel(gui);
			labelAuto_val.setBackColor(6342381u);
			labelAuto_val.setTextColor(1775670u);
			labelAuto_val.init("off",  xPosAutoBtn() + 30, yPos(hNew) + 3, zLevelList, 30, 25, 0);
			labelAuto_val.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			labelAuto_val.setVisible(false);
			labelAuto_val.translate = false;
			labelAuto_val.draw();
		}


		/// <summary>
		/// Centres a control of height h in the 38-pixel bar: for the 24-pixel title, y0 + 3 + (38
		/// - 24) / 2 = y0 + 10. Integer division rounds down for 31-pixel buttons: (38 - 31) / 2 =
		/// 3.
		/// </summary>
		private int yPos(int h)
		{
			return y0 + OFF_Y + (HEIGHT - h) / 2;
		}
		private int xPosBackBtn()
		{
			return x0 + OFF_X + 5;
		}
		/// <summary>
		/// Right-aligns the button, with a 5-pixel gap, at the space left of the filter bar;
		/// xPosAddBtn uses the same formula, so both buttons fill the same slot.
		/// </summary>
		private int xPosNewBtn()
		{

            int x= 800-( FilterBarForm.WIDTH + 121);
            
			return x0 + x - wNew- 5;
		}
		private int xPosAddBtn()
		{

            int x = 800 - (FilterBarForm.WIDTH + 121);

            return x0 + x - wNew - 5;
		}
		/// <summary>
		/// A fixed offset from x0 with no OFF_X; the autoplay labels are placed relative to it (95
		/// left and 30 right).
		/// </summary>
		private int xPosAutoBtn()
		{
			return x0 + 414;
		}
		private int xPosText()
		{
			return x0 + OFF_X + 52;
		}

		/// <summary>
		/// Only the Add and back buttons take the new background color; the other controls keep
		/// theirs.
		/// </summary>
		public void changeBackColor(uint color)
		{
			guiBottonAdd.setBackColor(color);
			guiBottonAdd.draw();

			guiBackButton.setBackColor(color);
			guiBackButton.draw(); 

		}


	}
}
