/*
 * Builds a chord screen: a side column of buttons beside a horizontal chord strip.
 * initializeComponents creates everything hidden. showComponents makes it visible, attaches the
 * click handlers and replays the remembered cell type through its handler. hideComponents reverses
 * this and gives the karaoke window back its full area. The text, piano and guitar handlers resize
 * the strip and shrink the karaoke window into the height left over. The TV and LCD buttons toggle
 * the shared Setup.tvChords and Setup.lcdChords switches.
 */
using GUI;

namespace Rennoro
{
	class ChordsForm : GUIView
	{
		uint bkgColor = 0xd9dadc;
		/// <summary>
		/// Top edge of the chord strip. The cell-type handlers reset it to 480 - hChord, so the
		/// start value 263 equals the 217-pixel layout.
		/// </summary>
		int y0 = 263;
		int z = 1;

		int x0_sidePanel = 618;
		int y0_sidePanel = 67;
		public const int WIDTH_SIDE_PANEL = 61;
		public const int HEIGHT_SIDE_PANEL = 413;
		uint bgColor_sidePanel = 0x1b1837;
		int hBtn = 54;
		int wBtn = 54;

		int wChord = 618;
		public const int HEIGHT = 217;
		public const int WIDTH = 618;
		public const int HEIGHT_TEXT = 79;
		int hChord = HEIGHT;

		GUIChords chordsView;
		/// <summary>
		/// x0 and display are never assigned in this class, so they keep their default of 0.
		/// </summary>
		int x0;

		byte display;
		GUIPanel bgSidePanel;
		GUIButton pianoBtn;
		GUIButton guitarBtn;
		GUIButton textBtn;
		GUIButton tvBtn;
		GUIButton lcdBtn;

		GUIPanel pianoBtnBg;
		GUIPanel guitarBtnBg;
		GUIPanel textBtnBg;
		GUIPanel tvBtnBg;

		GUIKaraoke karaoke;
		TVOutView tvOutView;

		/// <summary>
		/// Remembered across hide and show so that showComponents can restore the last chosen
		/// layout.
		/// </summary>
		int chordCellType;

		public ChordsForm(GUIController gCtrl)
			: base(gCtrl)
		{
			chordCellType = GUIListCellChords.CELL_TYPE_TEXT;
			karaoke = null;
			tvOutView = null;

			initializeComponents();
		}

		public GUIChords getGuiChords() { return chordsView; }
		public void setKaraokeWin(GUIKaraoke kar) { karaoke = kar; }
		public void setTvOutView(TVOutView tvOut) { tvOutView = tvOut; }

		// initialize
		protected override void initializeComponents()
		{
			// Every component is created hidden; showall makes them visible later.
			bgSidePanel = new GUIPanel(gui);
			bgSidePanel.init("chord_side_bg.png", x0_sidePanel, y0_sidePanel, z, WIDTH_SIDE_PANEL, HEIGHT_SIDE_PANEL, 1, false, display);
			bgSidePanel.setVisible(false);
			bgSidePanel.draw();

			pianoBtnBg = new GUIPanel(gui);
			pianoBtnBg.init("chord_btn_piano_?.png", 1000, 300, z, wBtn, hBtn, 2, true, display);
			pianoBtnBg.setVisible(false);
			pianoBtnBg.draw();

			guitarBtnBg = new GUIPanel(gui);
			guitarBtnBg.init("chord_btn_guitar_?.png", 1000, 300, z, wBtn, hBtn, 2, true, display);
			guitarBtnBg.setVisible(false);
			guitarBtnBg.draw();

			textBtnBg = new GUIPanel(gui);
			textBtnBg.init("chord_btn_text_?.png", 1000, 300, z, wBtn, hBtn, 2, true, display);
			textBtnBg.setVisible(false);
			textBtnBg.draw();

			tvBtnBg = new GUIPanel(gui);
			tvBtnBg.init("chord_btn_tv_?.png", 1000, 300, z, wBtn, hBtn, 2, true, display);
			tvBtnBg.setVisible(false);
			tvBtnBg.draw();


			int pad = 4;
			// Centres the buttons in the side column: 618 + 1 + (61 - 54) / 2 = 622, with integer
			// division dropping the half pixel.
			int x = x0_sidePanel + 1 + (WIDTH_SIDE_PANEL - wBtn) / 2;

			// guitar button
			int y = y0_sidePanel + HEIGHT_SIDE_PANEL - 3*(hBtn+pad);
			// The three cell-type buttons stack upward from the panel's bottom edge in 58-pixel
			// steps (54 + 4). Guitar sits at 480 - 174 = 306, piano at 364 and text at 422.
			guitarBtn = new GUIButton(gui);
			guitarBtn.init(guitarBtnBg, x, y, z, display);
			guitarBtn.setBackColor(bgColor_sidePanel);
			guitarBtn.setText("");
			guitarBtn.setState(GUIButton.States.DEFAULT);
				
			guitarBtn.setVisible(false);
			guitarBtn.draw();
			Program.help.add(guitarBtn, "chordguitar");
			
			// piano button
			y = y0_sidePanel + HEIGHT_SIDE_PANEL - 2*(hBtn+pad);
			pianoBtn = new GUIButton(gui);
			pianoBtn.init(pianoBtnBg, x, y, z, display);
			pianoBtn.setBackColor(bgColor_sidePanel);
			pianoBtn.setText("");
			pianoBtn.setState(GUIButton.States.DEFAULT);

			pianoBtn.setVisible(false);
			pianoBtn.draw();
			Program.help.add(pianoBtn, "chordpiano");

			// text button
			y = y0_sidePanel + HEIGHT_SIDE_PANEL - 1*(hBtn+pad);
			textBtn = new GUIButton(gui);
			textBtn.init(textBtnBg, x, y, z, display);
			textBtn.setBackColor(bgColor_sidePanel);
			textBtn.setText("");
			textBtn.setState(GUIButton.States.DEFAULT);
				
			textBtn.setVisible(false);
			textBtn.draw();
			Program.help.add(textBtn, "chordtext");


			// tv button
			y = y0_sidePanel + 1*pad;
			// The TV and LCD buttons stack downward from the panel's top instead: TV at 67 + 4 =
			// 71 and LCD one step lower at 129.
			tvBtn = new GUIButton(gui);
			tvBtn.init(tvBtnBg, x, y, z, display);
			tvBtn.setBackColor(bgColor_sidePanel);
			tvBtn.setText("TV");
			tvBtn.setTextColorForState(0xffffff, GUIButton.States.DEFAULT);
			tvBtn.setTextColorForState(0x0b42aa, GUIButton.States.SELECTED);
			tvBtn.setTextColorForState(0x0b42aa, GUIButton.States.DISABLED);
			tvBtn.setTextFont(new GL_Font("Titillium WebBold", 28));
			tvBtn.setState(GUIButton.States.DEFAULT);

			tvBtn.setVisible(false);
			tvBtn.draw();
			Program.help.add(tvBtn, "chordTV");


			// lcd button
			y = y0_sidePanel + 1*pad + 1 * (hBtn + pad);
			lcdBtn = new GUIButton(gui);
			// The LCD button reuses the TV button's background panel.
			lcdBtn.init(tvBtnBg, x, y, z, display);
			lcdBtn.setBackColor(bgColor_sidePanel);
			lcdBtn.setText("LCD");
			lcdBtn.setTextColorForState(0xffffff, GUIButton.States.DEFAULT);
			lcdBtn.setTextColorForState(0x0b42aa, GUIButton.States.SELECTED);
			lcdBtn.setTextColorForState(0x0b42aa, GUIButton.States.DISABLED);
			lcdBtn.setTextFont(new GL_Font("Titillium WebBold", 28));
			lcdBtn.setState(GUIButton.States.DEFAULT);

			lcdBtn.setVisible(false);
			lcdBtn.draw();

			Program.help.add(lcdBtn, "chordLCD");


			
			// create chords view
			
			GUIPanel chordSpotView = Program.getChordSpotPict();
			GUIPanel textPanel = Program.getChordTextPanel();
			
			// Cells are in text, piano, guitar order. Piano and guitar share the chord picture
			// panel, and all three share the text panel.
			GUIListCellChords[] cellFalse = new GUIListCellChords[3];
			cellFalse[0] = new ListCellChordsText(gui, textPanel);
			cellFalse[1] = new ListCellChordsPiano(gui, chordSpotView, textPanel);
			cellFalse[2] = new ListCellChordsGuitar(gui, chordSpotView, textPanel);

			chordsView = new GUIChords(gui, cellFalse);
			chordsView.setBorderSize(0, 0, 0, 0);
			// Three cells fit across the strip: 618 / 3 = 206 pixels each.
			chordsView.setCellLength(wChord / 3);
			chordsView.init(bkgColor, x0, y0, z, wChord, hChord, display);
			chordsView.setVisible(false);
			chordsView.draw();
		}

		/// <summary>
		/// Sets visibility on the side panel, all five buttons and the chord strip, redrawing each
		/// one after the change.
		/// </summary>
		void showall(bool val)
		{

			bgSidePanel.setVisible(val);
			bgSidePanel.draw();
			guitarBtn.setVisible(val);
			guitarBtn.draw();
			pianoBtn.setVisible(val);
			pianoBtn.draw();
			textBtn.setVisible(val);
			textBtn.draw();
			tvBtn.setVisible(val);
			tvBtn.draw();
			lcdBtn.setVisible(val);
			lcdBtn.draw();

			chordsView.setVisible(val);
			chordsView.draw();
		}
		
		protected override void showComponents()
		{
			showall(true);

			guitarBtn.enableMouseDownEvent();
			// Handlers are attached on every show and detached on every hide. Removing a fresh
			// delegate for the same method works because delegates compare by target and method,
			// so the pairs stay balanced and one click never fires twice.
			guitarBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(guitarBtn_OnMouseDown);
			
			pianoBtn.enableMouseDownEvent();
			pianoBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(pianoBtn_OnMouseDown);
		
			textBtn.enableMouseDownEvent();
			textBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(textBtn_OnMouseDown);
		
			tvBtn.enableMouseDownEvent();
			tvBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(tvBtn_OnMouseDown);

			lcdBtn.enableMouseDownEvent();
			lcdBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(lcdBtn_OnMouseDown);

			// Zeroing hChord makes the chosen handler's height check fail, because both 217 and 79
			// are non-zero. The strip and karaoke are therefore resized on every show.
			hChord = 0;
			switch(chordCellType) {
				case GUIListCellChords.CELL_TYPE_TEXT:
					// The handlers are called directly here; they ignore the sender and the
					// coordinates.
					textBtn_OnMouseDown(null, 0, 0);
					break;
				case GUIListCellChords.CELL_TYPE_PIANO:
					pianoBtn_OnMouseDown(null, 0, 0);
					break;
				case GUIListCellChords.CELL_TYPE_GUITAR:
					guitarBtn_OnMouseDown(null, 0, 0);
					break;
			}

			updateChordsLcd();
			Program.helpForm.setWindow("chordForm");
		}

		protected override void hideComponents()
		{
			guitarBtn.disableMouseDownEvent();
			guitarBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(guitarBtn_OnMouseDown);

			pianoBtn.disableMouseDownEvent();
			pianoBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(pianoBtn_OnMouseDown);
		
			textBtn.disableMouseDownEvent();
			textBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(textBtn_OnMouseDown);
		
			tvBtn.disableMouseDownEvent();
			tvBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(tvBtn_OnMouseDown);
			
			lcdBtn.disableMouseDownEvent();
			lcdBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(lcdBtn_OnMouseDown);


			// set original size of karaoke
			if(karaoke != null) {
				// Restores karaoke to the full 618 + 61 = 679 width and 413 height at the panel's
				// top, undoing the shrink made by the cell-type handlers.
				karaoke.setSize(679, HEIGHT_SIDE_PANEL);
				karaoke.setPos(0, 67);
				karaoke.draw();
			}

			showall(false);
		}
		
		private void guitarBtn_OnMouseDown(object sender, int x, int y)
		{
			// Resizes only when the height actually changes. The 217-pixel strip moves to y 480 -
			// 217 = 263, and karaoke keeps its width but shrinks to 413 - 217 = 196.
			if(hChord != HEIGHT) {
				hChord  = HEIGHT;
				y0 = 480 - hChord;
				chordsView.setSize(wChord, hChord);
				chordsView.setPos(x0, y0);
				if(karaoke != null) {
					int karH = HEIGHT_SIDE_PANEL - hChord;
					karaoke.setSize(karaoke.getCurW(), karH);
					karaoke.draw();
				}
			}

			// The cell type is stored after the resize; updateChordsTv then forwards it to the TV
			// view when TV chords are on.
			chordCellType = GUIListCellChords.CELL_TYPE_GUITAR;
			chordsView.setCellType(chordCellType);
			updateChordsTv();

			// Radio-style selection: the chosen button becomes SELECTED and the other two DEFAULT.
			// The TV and LCD buttons keep their own states.
			guitarBtn.setState(GUIButton.States.SELECTED);
			guitarBtn.draw();
			pianoBtn.setState(GUIButton.States.DEFAULT);
			pianoBtn.draw();
			textBtn.setState(GUIButton.States.DEFAULT);
			textBtn.draw();
		}
		
		private void pianoBtn_OnMouseDown(object sender, int x, int y)
		{
			// Same 217-pixel layout as guitar, so switching between piano and guitar skips the
			// resize.
			if(hChord != HEIGHT) {
				hChord  = HEIGHT;
				y0 = 480 - hChord;
				chordsView.setSize(wChord, hChord);
				chordsView.setPos(x0, y0);
				if(karaoke != null) {
					int karH = HEIGHT_SIDE_PANEL - hChord;
					karaoke.setSize(karaoke.getCurW(), karH);
					karaoke.draw();
				}
			}
			chordCellType = GUIListCellChords.CELL_TYPE_PIANO;
			chordsView.setCellType(chordCellType);
			updateChordsTv();

			guitarBtn.setState(GUIButton.States.DEFAULT);
			guitarBtn.draw();
			pianoBtn.setState(GUIButton.States.SELECTED);
			pianoBtn.draw();
			textBtn.setState(GUIButton.States.DEFAULT);
			textBtn.draw();
		}

		private void textBtn_OnMouseDown(object sender, int x, int y)
		{
			// Text uses the shorter 79-pixel strip, placed at y 480 - 79 = 401, which leaves
			// karaoke 413 - 79 = 334 pixels.
			if(hChord != HEIGHT_TEXT) {
				hChord  = HEIGHT_TEXT;
				y0 = 480 - hChord;
				chordsView.setSize(wChord, hChord);
				chordsView.setPos(x0, y0);
				if(karaoke != null) {
					int karH = HEIGHT_SIDE_PANEL - hChord;
					karaoke.setSize(karaoke.getCurW(), karH);
					karaoke.draw();
				}
			}
			chordCellType = GUIListCellChords.CELL_TYPE_TEXT;
			chordsView.setCellType(chordCellType);
			updateChordsTv();

			guitarBtn.setState(GUIButton.States.DEFAULT);
			guitarBtn.draw();
			pianoBtn.setState(GUIButton.States.DEFAULT);
			pianoBtn.draw();
			textBtn.setState(GUIButton.States.SELECTED);
			textBtn.draw();
		}

		private void tvBtn_OnMouseDown(object sender, int x, int y)
		{
			// Flips between 0 and 1; any non-zero value becomes 0.
			Setup.tvChords = (byte)(Setup.tvChords == 0 ? 1 : 0);
			updateChordsTv();
		}

		private void lcdBtn_OnMouseDown(object sender, int x, int y)
		{
			Setup.lcdChords = (byte)(Setup.lcdChords == 0 ? 1 : 0);
			updateChordsLcd();
		}



		//------------------------------
		//  utils

		private void updateChordsTv()
		{
			// Only the on branch passes the cell type to the TV view. Both branches refresh its
			// chord window and karaoke view, and both skip that work when no TV view was set.
			if(Setup.tvChords != 0) {
				tvBtn.setState(GUIButton.States.SELECTED);
				tvBtn.draw();

				if(tvOutView != null) {
					tvOutView.setChordsType(chordCellType);
					tvOutView.showChordsWin();
					tvOutView.rewriteKaraokeView();
				}
			}
			else {
				tvBtn.setState(GUIButton.States.DEFAULT);
				tvBtn.draw();

				if(tvOutView != null) {
					tvOutView.showChordsWin();
					tvOutView.rewriteKaraokeView();
				}
			}
		}

		private void updateChordsLcd()
		{
			// Mirrors the shared LCD switch on the button: SELECTED when the switch is non-zero,
			// DEFAULT when it is 0.
			if(Setup.lcdChords != 0) {
				lcdBtn.setState(GUIButton.States.SELECTED);
				lcdBtn.draw();
			}
			else {
				lcdBtn.setState(GUIButton.States.DEFAULT);
				lcdBtn.draw();
			}
		}

	} // class ChordsForm
} // namespace
