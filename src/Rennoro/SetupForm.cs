/*
 * Runs the setup screen: a 3×4 grid of menu buttons sits over a colored background, and each
 * button opens one setup sub-panel. Hardware keys and encoder turns go to whichever sub-panel is
 * visible. On show, the active preset file is copied to a ".bak" backup. On exit,
 * saveConfiguration writes the changes as default or song settings, or moves the backup back and
 * reloads the microphone, equalizer, database and language state. setMicrophone, setMidiEq and
 * setDatabase must run before that discard path or the bordero panel is used, because they supply
 * the objects these call into.
 */
using System.Drawing;
using System.IO;
using System.Threading;
using static Rennoro.PanelTouch;
using Microsoft.Win32;

namespace Rennoro
{ 
	internal class SetupForm : Form
	{
		/// <summary>
		/// Height of the upper colored panel (pannelloSetup), paired with wPanelUp.
		/// </summary>
		private readonly int hPanelUp = 173;

		/// <summary>
		/// Height of the lower background panel that holds the button grid, paired with wPanel.
		/// </summary>
		private readonly int hPanel = 239;

		private readonly int wPanel = 679;

		private readonly int wPanelUp = 169;

		/// <summary>
		/// Top edge of the background panel; the button grid starts 9 pixels below it.
		/// </summary>
		private readonly int y0 = 241;

		/// <summary>
		/// Top edge of the upper colored panel.
		/// </summary>
		private readonly int y1 = 67;

		/// <summary>
		/// Size of the shared slider "over" image handed to the sub-panels that draw sliders.
		/// </summary>
		private readonly int wsl1 = 150;

		private readonly int hsl1 = 11;

		/// <summary>
		/// Fill color of the background panel, also used as back color of every menu button.
		/// </summary>
		private readonly uint bgColor = 12971263u;

		private readonly uint bgPanel = 16758272u;

		/// <summary>
		/// Menu button size and the gaps between buttons, used to compute the grid positions in
		/// initializeComponents.
		/// </summary>
		private readonly int wBtn = 135;

		private readonly int hBtn = 70;

		private readonly int xBtnSpace = 34;

		private readonly int yBtnSpace = 6;

		private GUI.GUIPanel background;

		private GUI.GUIButton micBtn;

		private GUI.GUIButton harmBtn;

		private GUI.GUIButton videoBtn;

		private GUI.GUIButton memoryBtn;

		private GUI.GUIButton eqBtn;

		private GUI.GUIButton midiBtn;

		private GUI.GUIButton siaeBtn;

		private GUI.GUIButton plistBtn;

		private GUI.GUIButton pedalBtn;

		private GUI.GUIButton phantomBtn;

		private GUI.GUIButton systemBtn;

		private GUI.GUIButton infoBtn;

		/// <summary>
		/// Upper colored panel. It is created hidden and re-hidden by closeAllPanel; this class
		/// never makes it visible.
		/// </summary>
		private GUI.GUIPanel pannelloSetup;

		private SetupMicrophone stpMic;

		private SetupPhantom stpPhan;

		private SetupHarmonizer stpHarm;

		private SetupMidi stpMidi;

		private SetupPedal stpPedal;

		private SetupEqualizer stpEqu;

		private SetupPlaylist stpPlay;

		private SetupMemory stpMemory;

		private SetupSystem stpVersion;

		private SetupVideo stpVideo;

		private SetupBordero stpBord;

		private SetupInfo stpInfo;

		private GUI.GUIPanel effectSliderOver;

		private GUI.GUIPanel effectSliderCursor;

		private GUI.GUIPanel buttonCheck;

		private GUI.GUIPanel bkgBtn;

		private GUI.GUIButton saveBtn;

		/// <summary>
		/// Public and static, so other code can reach it through the class without a form
		/// reference; it is created here, hidden.
		/// </summary>
		public static GUI.GUIPanel bkgBtnLong;

		/// <summary>
		/// Horizontal origin for the background, the upper panel and the button grid.
		/// </summary>
		private int x0;

		private int z;

		private byte display;

		public int selSlider;

		public int[] SliderValue = new int[6];

		private MidiEq sound;

		private Database database;

		private TVOutView tvOutView;

		private Microphone mic;

		/// <summary>
		/// Builds every widget hidden. The shared images must exist before they are handed to
		/// sub-panels, so the sub-panels are created first, then the images, then
		/// setSliderImages/setCheckImage are called. Grid step per column is wBtn+xBtnSpace = 169
		/// and per row hBtn+yBtnSpace = 76. So systemBtn lands at x0+16+3·169 = x0+523, y0+9, and
		/// infoBtn at the same x, y0+9+152.
		/// </summary>
		protected override void initializeComponents()
		{
			int x = this.x0 + 16;
			int y = this.y0 + 9;
			// Long button image, created hidden; nothing in this class shows it.
			SetupForm.bkgBtnLong = new GUI.GUIPanel(this.gui);
			SetupForm.bkgBtnLong.init("setup_btn_long_?.png", 1100, 1300, this.z, 150, 37, 3, true, this.display);
			SetupForm.bkgBtnLong.setVisible(false);
			SetupForm.bkgBtnLong.draw();
			this.stpEqu = new SetupEqualizer(this.gui);
			this.stpMic = new SetupMicrophone(this.gui);
			this.stpPhan = new SetupPhantom(this.gui);
			this.stpHarm = new SetupHarmonizer(this.gui);
			this.stpMidi = new SetupMidi(this.gui);
			this.stpPedal = new SetupPedal(this.gui);
			this.stpPlay = new SetupPlaylist(this.gui);
			this.stpMemory = new SetupMemory(this.gui);
			this.stpVersion = new SetupSystem(this.gui);
			this.stpVideo = new SetupVideo(this.gui);
			this.stpBord = new SetupBordero(this.gui);
			this.stpInfo = new SetupInfo(this.gui);
			this.background = new GUI.GUIPanel(this.gui);
			this.background.init(this.bgColor, this.x0, this.y0, this.z, this.wPanel, this.hPanel, this.display);
			this.background.setVisible(false);
			this.background.draw();
			this.pannelloSetup = new GUI.GUIPanel(this.gui);
			this.pannelloSetup.init(this.bgPanel, this.x0, this.y1, this.z, this.wPanelUp, this.hPanelUp, this.display);
			this.pannelloSetup.setVisible(false);
			this.pannelloSetup.draw();
			this.bkgBtn = new GUI.GUIPanel(this.gui);
			this.bkgBtn.init("settings_btn_?.png", 1000, 300, this.z, this.wBtn, this.hBtn, 2, true, this.display);
			this.bkgBtn.setVisible(false);
			this.bkgBtn.draw();
			// Slider cursor and slider-over images are created once and shared by the equalizer,
			// harmonizer, phantom and system panels.
			this.effectSliderCursor = new GUI.GUIPanel(this.gui);
			this.effectSliderCursor.init("setup_slider_cursor_?.png", 1000, 300, this.z, 45, 27, 2, true, this.display);
			this.effectSliderCursor.setVisible(false);
			this.effectSliderCursor.draw();
			this.effectSliderOver = new GUI.GUIPanel(this.gui);
			this.effectSliderOver.init("setup_slider_over_?.png", 1000, 300, this.z, this.wsl1, this.hsl1, 2, false, this.display);
			this.effectSliderOver.setVisible(false);
			this.effectSliderOver.draw();
			// Check-mark image shared by the playlist, phantom, MIDI and video panels; unlike the
			// others it uses layer 1 and display 0 literally.
			this.buttonCheck = new GUI.GUIPanel(this.gui);
			this.buttonCheck.init("settings_chk_?.png", 1100, 100, 1, 24, 26, 2, true, 0);
			this.buttonCheck.setVisible(false);
			this.buttonCheck.draw();
			this.stpEqu.setSliderImages(this.effectSliderCursor, this.effectSliderOver);
			this.stpHarm.setSliderImages(this.effectSliderCursor, this.effectSliderOver);
			this.stpPhan.setSliderImages(this.effectSliderCursor, this.effectSliderOver);
			this.stpVersion.setSliderImages(this.effectSliderCursor, this.effectSliderOver);
			this.stpPlay.setCheckImage(this.buttonCheck);
			this.stpPhan.setCheckImage(this.buttonCheck);
			this.stpMidi.setCheckImage(this.buttonCheck);
			this.stpVideo.setCheckImage(this.buttonCheck);
			this.stpMemory.setMsgBox(this.messageBox);
			// Row 0 holds microphone, harmonizer, video and system. Row 1 holds equalizer, MIDI,
			// bordero and playlist. Row 2 holds pedal, phantom, database and info. Each button is
			// also registered with its help topic key.
			int buttonXp = x;
			int buttonYp = y;
			this.micBtn = new GUI.GUIButton(this.gui);
			this.micBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "MICROPHONE");
			Program.help.add(micBtn, "microphone");
			buttonXp = x + this.wBtn + this.xBtnSpace;
			buttonYp = y;
			this.harmBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "HARMONIZER");
			Program.help.add(harmBtn, "harmonizer");
			buttonXp = x + 2 * (this.wBtn + this.xBtnSpace);
			buttonYp = y;
			this.videoBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "VIDEO\nKARAOKE");
			Program.help.add(videoBtn, "video");
			buttonXp = x + 3 * (this.wBtn + this.xBtnSpace);
			buttonYp = y;
			this.systemBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "SYSTEM &\nLANGUAGE");
			Program.help.add(systemBtn, "syslang");
			buttonXp = x + 3 * (this.wBtn + this.xBtnSpace);
			buttonYp = y + 2 * (this.hBtn + this.yBtnSpace);
			this.infoBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "GENERAL\nINFO");
			Program.help.add(infoBtn, "general");
			buttonXp = x;
			buttonYp = y + this.hBtn + this.yBtnSpace;
			this.eqBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "BACKING TRACK\nEQUALIZER");
			Program.help.add(eqBtn, "backtrack");
			buttonXp = x + this.wBtn + this.xBtnSpace;
			buttonYp = y + this.hBtn + this.yBtnSpace;
			this.midiBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "MIDI");
			Program.help.add(midiBtn, "midisetup");
			buttonXp = x + 2 * (this.wBtn + this.xBtnSpace);
			buttonYp = y + this.hBtn + this.yBtnSpace;
			this.siaeBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "BORDERO'\nSIAE");
			Program.help.add(siaeBtn, "bordero");
			buttonXp = x + 3 * (this.wBtn + this.xBtnSpace);
			buttonYp = y + this.hBtn + this.yBtnSpace;
			this.plistBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "PLAYLIST & CUE");
			Program.help.add(plistBtn, "playecue");
			buttonXp = x;
			buttonYp = y + 2 * (this.hBtn + this.yBtnSpace);
			this.pedalBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "PEDAL");
			Program.help.add(pedalBtn, "pedal");
			buttonXp = x + this.wBtn + this.xBtnSpace;
			buttonYp = y + 2 * (this.hBtn + this.yBtnSpace);
			this.phantomBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "AUDIO\nPHANTOM MIC");
			Program.help.add(phantomBtn, "audio");
			buttonXp = x + 2 * (this.wBtn + this.xBtnSpace);
			buttonYp = y + 2 * (this.hBtn + this.yBtnSpace);
			this.memoryBtn = this.createMenuButton(buttonXp, buttonYp, this.bkgBtn, "DATABASE");
			Program.help.add(memoryBtn, "database");
			// SAVE button at a fixed position, styled separately from the menu grid. It is shown
			// only by showComponents, not by showall.
			GUI.GUIPanel btnSave = Program.getSaveBtnPanel();
			saveBtn = new GUI.GUIButton(gui);
			saveBtn.init(btnSave, 687, 421, 1, display);
			saveBtn.setBackColor(1775671u);
			saveBtn.setHorizAlign(6);
			saveBtn.setTextOffsetY(17);
			saveBtn.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 15));
			saveBtn.setRowHeight(12);
			saveBtn.setText("SAVE");
			saveBtn.setTextColorForState(GUI.GraphicLib.RGB(255, 255, 255), GUI.GUIButton.States.DEFAULT);
			saveBtn.setTextColorForState(GUI.GraphicLib.RGB(0, 58, 168), GUI.GUIButton.States.SELECTED);
			saveBtn.setTextColorForState(GUI.GraphicLib.RGB(0, 58, 168), GUI.GUIButton.States.DISABLED);
			saveBtn.setState(GUI.GUIButton.States.DEFAULT);
			saveBtn.setVisible(false);
			saveBtn.draw();
			Program.help.add(this.saveBtn, "savesetup");
		}

		/// <summary>
		/// Creates one hidden grid button: 20 pt font, white text in DEFAULT state, a blue tone
		/// when SELECTED. The image always comes from bkgBtn; the bgButton argument is not read.
		/// </summary>
		private GUI.GUIButton createMenuButton(int x, int y, GUI.GUIPanel bgButton, string text)
		{
			GUI.GUIButton GUIButton = new GUI.GUIButton(this.gui);
			GUIButton.init(this.bkgBtn, x, y, this.z, this.display);
			GUIButton.setBackColor(this.bgColor);
			GUIButton.setHorizAlign(6);
			GUIButton.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 20));
			GUIButton.setText(text);
			GUIButton.setTextColorForState(16777215u, GUI.GUIButton.States.DEFAULT);
			GUIButton.setTextColorForState(23747u, GUI.GUIButton.States.SELECTED);
			GUIButton.setState(GUI.GUIButton.States.DEFAULT);
			GUIButton.setVisible(false);
			GUIButton.draw();
			return GUIButton;
		}

		/// <summary>
		/// initializeComponents must run before SetMessageBoxForm, since stpPhan is created inside
		/// it.
		/// </summary>
		public SetupForm(GUI.GUIController gCtrl, Engine e) : base(gCtrl, e)
		{
			initializeComponents();
			stpPhan.SetMessageBoxForm(messageBox);
		}

		/// <summary>
		/// The microphone is kept as well as forwarded, because the discard path of
		/// saveConfiguration reloads and resends its parameters.
		/// </summary>
		public void setMicrophone(Microphone m)
		{
			this.mic = m;
			this.stpMic.setMicrophone(m);
			this.stpPhan.SetMicrophone(m);
		}

		/// <summary>
		/// Kept for saveConfiguration, which reloads and resends the equalizer when changes are
		/// discarded.
		/// </summary>
		public void setMidiEq(MidiEq s)
		{
			this.sound = s;
			this.stpEqu.setMidiEq(s);
		}

		public void setTvOutView(TVOutView tvOut)
		{
			this.tvOutView = tvOut;
			this.stpVideo.setTVOutView(tvOut);
		}

		/// <summary>
		/// Forwarded only; the video panel uses it, and the KDELETE handler asks the video panel
		/// whether its browser is showing.
		/// </summary>
		public void setBrowserForm(BrowserForm brwForm)
		{
			this.stpVideo.setBrowserForm(brwForm);
		}

		/// <summary>
		/// Shows or hides the background and the twelve menu buttons, redrawing each. The SAVE
		/// button and the upper panel are handled elsewhere.
		/// </summary>
		private void showall(bool val)
		{
			this.background.setVisible(val);
			this.background.draw();
			this.micBtn.setVisible(val);
			this.micBtn.draw();
			this.harmBtn.setVisible(val);
			this.harmBtn.draw();
			this.videoBtn.setVisible(val);
			this.videoBtn.draw();
			this.memoryBtn.setVisible(val);
			this.memoryBtn.draw();
			this.eqBtn.setVisible(val);
			this.eqBtn.draw();
			this.midiBtn.setVisible(val);
			this.midiBtn.draw();
			this.siaeBtn.setVisible(val);
			this.siaeBtn.draw();
			this.plistBtn.setVisible(val);
			this.plistBtn.draw();
			this.pedalBtn.setVisible(val);
			this.pedalBtn.draw();
			this.phantomBtn.setVisible(val);
			this.phantomBtn.draw();
			this.systemBtn.setVisible(val);
			this.systemBtn.draw();
			this.infoBtn.setVisible(val);
			this.infoBtn.draw();
		}

		/// <summary>
		/// Two development-only diagnostics, chosen by pot positions. Master 0, mic1 0 and mic2
		/// non-zero runs a 1000-block communication test. Master 0, mic1 non-zero and mic2 0
		/// exports logs.
		/// </summary>
		protected override void keyEscLongPressed()
		{
			if (Program.panel.potMaster == 0 && Program.panel.potMic1 == 0 && Program.panel.potMic2 != 0 && Program.development == true)
			{
				int num = 1000;
				int num1 = -1;
				this.engine.NumTransferError = 0;
				this.engine.TestSendingDefinedBlock(num);
				Program.progressForm.Max = num;
				Program.progressForm.SetMessage("Testing Board", "Freescale COM Test");
				Program.progressForm.Value = 0;
				Program.progressForm.Show();
				double num2 = 0;
				// Polls every 100 ms while the engine reports success, and stops early once 1000
				// iterations are reached. The text is rebuilt only when iterations/10 changes. For
				// example, 537 iterations gives bucket 53 and shows "53.7%".
				while (this.engine.TestSendingBlockResult)
				{
					Program.progressForm.Value = this.engine.TestSendingBlockIterations;
					if (this.engine.TestSendingBlockIterations / 10 != num1)
					{
						num1 = this.engine.TestSendingBlockIterations / 10;
						num2 = ((double)this.engine.TestSendingBlockIterations / num) * 100;		
						Program.progressForm.SetMessage(string.Format("Testing Board {0:##0.0}%\nError in transfer {1}", num2, this.engine.NumTransferError), "Freescale COM Test");
					}
                    Thread.Sleep(100);
					if (this.engine.TestSendingBlockIterations >= num)
					{
						break;
					}
				}
				// The loop exits either because the result went false or because the count was
				// reached, so the flag tells which. On failure, iterations/10 equals the whole
				// percent only because num is 1000.
				if (this.engine.TestSendingBlockResult == true)
				{
					this.messageBox.ShowModal("Freescale COM Test", "Test OK", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
				}
				else
				{
					this.messageBox.ShowModal("Freescale COM Test", string.Format("Test FAILED! {0}%", this.engine.TestSendingBlockIterations/10), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
				}
				Program.progressForm.Hide();
			}
			// ExportLogs is called only when the earlier conditions hold, because &&
			// short-circuits. The dialog appears only if the export returns true.
			if (Program.panel.potMaster == 0 && Program.panel.potMic1 != 0 && Program.panel.potMic2 == 0 && Program.development == true && DebugPrint.ExportLogs())
			{
				this.messageBox.ShowModal("LOG Transfer", "File LOG transferred!", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
			}
		}

		/// <summary>
		/// Every += here has a matching -= in hideComponents. Keep the pairs in step, or handlers
		/// pile up and fire more than once after repeated visits.
		/// </summary>
		protected override void showComponents()
		{
			base.showComponents();
			this.showall(true);
			this.background.enableMouseDownEvent();
			this.background.OnMouseDown += this.back_OnMouseDown;
			Program.backgroundLCD.enableMouseDownEvent();
			Program.backgroundLCD.OnMouseDown += this.back_OnMouseDown;
			this.setAllButtonStateToDefault();
			this.micBtn.enableMouseDownEvent();
			this.micBtn.OnMouseDown += this.micBtn_OnMouseDown;
			this.harmBtn.enableMouseDownEvent();
			this.harmBtn.OnMouseDown += this.harmBtn_OnMouseDown;
			this.videoBtn.enableMouseDownEvent();
			this.videoBtn.OnMouseDown += this.videoBtn_OnMouseDown;
			this.memoryBtn.enableMouseDownEvent();
			this.memoryBtn.OnMouseDown += this.memoryBtn_OnMouseDown;
			this.eqBtn.enableMouseDownEvent();
			this.eqBtn.OnMouseDown += this.eqBtn_OnMouseDown;
			this.midiBtn.enableMouseDownEvent();
			this.midiBtn.OnMouseDown += this.midiBtn_OnMouseDown;
			this.siaeBtn.enableMouseDownEvent();
			this.siaeBtn.OnMouseDown += this.siaeBtn_OnMouseDown;
			this.plistBtn.enableMouseDownEvent();
			this.plistBtn.OnMouseDown += this.plistBtn_OnMouseDown;
			this.pedalBtn.enableMouseDownEvent();
			this.pedalBtn.OnMouseDown += this.pedalBtn_OnMouseDown;
			this.phantomBtn.enableMouseDownEvent();
			this.phantomBtn.OnMouseDown += this.phantomBtn_OnMouseDown;
			this.systemBtn.enableMouseDownEvent();
			this.systemBtn.OnMouseDown += this.versionBtn_OnMouseDown;
			this.infoBtn.enableMouseDownEvent();
			this.infoBtn.OnMouseDown += this.infoBtn_OnMouseDown;
			this.mainBarForm.KeyHit += this.mainBarForm_KeyHit;
			// While setup is open, the edit, songs, mixer and chords keys are disabled and
			// renamed. The menu key becomes "EXIT SETUP" and the bar's own save key is hidden.
			this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DISABLED);
			this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT");
			this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUI.GUIButton.States.DISABLED);
			this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KLIBRARY, "SONGS");
			this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUI.GUIButton.States.DISABLED);
			this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMIXER, "MIXER");
			this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUI.GUIButton.States.DISABLED);
			this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KCHORDS, "CHORDS");
			this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUI.GUIButton.States.SELECTED);
			this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMENU, "EXIT\nSETUP");
			this.mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSAVE, false);
			// Delete is enabled only when a song-specific preset file (song path + ".DAT") exists.
			if (File.Exists(this.engine.actualPath + ".DAT"))
			{
				this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.DEFAULT);
			}
			else
			{
				this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.DISABLED);
			}
			this.mainBarForm.Show();
			this.mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE, false);
			this.saveBtn.setVisible(true);
			this.saveBtn.draw();
			// Backup current preset
			if (File.Exists(Setup.getActualPresetPath() + ".bak"))
			{
				File.Delete(Setup.getActualPresetPath() + ".bak");
			}
			File.Copy(Setup.getActualPresetPath(), Setup.getActualPresetPath() + ".bak");
			this.saveBtn.enableMouseDownEvent();
			this.saveBtn.OnMouseDown += this.saveBtn_OnMouseDown;
			// Clearing the flag makes saveConfiguration prompt only for edits made during this
			// visit.
			Setup.changed = false;
			this.engine.ReloadAtStop = true;

			Program.helpForm.setWindow("setup");
			this.mainBarForm.setHelpButton1("songs");
			this.mainBarForm.setHelpButton2("mixer");
			this.mainBarForm.setHelpButton3("chords");
			this.mainBarForm.setHelpButton4("edit");
			this.mainBarForm.setHelpButton5("setup");
		}

		/// <summary>
		/// Only resumes a paused song; starting playback from the setup screen is ignored.
		/// </summary>
		protected override void keyPlayPressed()
		{
			if (this.engine.isPause)
			{
				base.keyPlayPressed();
			}
		}

		/// <summary>
		/// Stop is forwarded only while actually playing, not while paused.
		/// </summary>
		protected override void keyStopPressed()
		{
			if (!this.engine.isPause && this.engine.isPlaying)
			{
				base.keyStopPressed();
			}
		}

		/// <summary>
		/// Clears the reload flag and removes the backup, then unhooks everything showComponents
		/// hooked. closeAllPanel runs before base.hideComponents, so the current setup is sent once
		/// more on leaving.
		/// </summary>
		protected override void hideComponents()
		{
			this.engine.ReloadAtStop = false;
			if (File.Exists(Setup.getActualPresetPath() + ".bak"))
			{
				File.Delete(Setup.getActualPresetPath() + ".bak");
			}
			this.background.disableMouseDownEvent();
			this.background.OnMouseDown -= this.back_OnMouseDown;
			Program.backgroundLCD.disableMouseDownEvent();
			Program.backgroundLCD.OnMouseDown -= this.back_OnMouseDown;
			this.micBtn.disableMouseDownEvent();
			this.micBtn.OnMouseDown -= this.micBtn_OnMouseDown;
			this.harmBtn.disableMouseDownEvent();
			this.harmBtn.OnMouseDown -= this.harmBtn_OnMouseDown;
			this.videoBtn.disableMouseDownEvent();
			this.videoBtn.OnMouseDown -= this.videoBtn_OnMouseDown;
			this.memoryBtn.disableMouseDownEvent();
			this.memoryBtn.OnMouseDown -= this.memoryBtn_OnMouseDown;
			this.eqBtn.disableMouseDownEvent();
			this.eqBtn.OnMouseDown -= this.eqBtn_OnMouseDown;
			this.midiBtn.disableMouseDownEvent();
			this.midiBtn.OnMouseDown -= this.midiBtn_OnMouseDown;
			this.siaeBtn.disableMouseDownEvent();
			this.siaeBtn.OnMouseDown -= this.siaeBtn_OnMouseDown;
			this.plistBtn.disableMouseDownEvent();
			this.plistBtn.OnMouseDown -= this.plistBtn_OnMouseDown;
			this.pedalBtn.disableMouseDownEvent();
			this.pedalBtn.OnMouseDown -= this.pedalBtn_OnMouseDown;
			this.phantomBtn.disableMouseDownEvent();
			this.phantomBtn.OnMouseDown -= this.phantomBtn_OnMouseDown;
			this.systemBtn.disableMouseDownEvent();
			this.systemBtn.OnMouseDown -= this.versionBtn_OnMouseDown;
			this.infoBtn.disableMouseDownEvent();
			this.infoBtn.OnMouseDown -= this.infoBtn_OnMouseDown;
			this.mainBarForm.KeyHit -= this.mainBarForm_KeyHit;
			this.closeAllPanel();
			base.hideComponents();
			this.showall(false);
			this.saveBtn.setVisible(false);
			this.saveBtn.draw();
			this.saveBtn.disableMouseDownEvent();
			this.saveBtn.OnMouseDown -= this.saveBtn_OnMouseDown;
		}

		public void setDatabase(Database d)
		{
			this.database = d;
			this.stpInfo.setDb(this.database);
		}

		/// <summary>
		/// Saves without leaving. Passing false refreshes the backup after a save, so a later
		/// discard on exit returns to this saved state. Declining here leaves the edits in place
		/// with Setup.changed still true, so the exit will ask again.
		/// </summary>
		private void saveBtn_OnMouseDown(object sender, int x, int y)
		{
			this.saveBtn.setState(GUI.GUIButton.States.SELECTED);
			this.saveBtn.draw();
			this.saveConfiguration(false);
			this.saveBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.saveBtn.draw();
		}

		/// <summary>
		/// ESC never leaves the form while a sub-panel is open. Each of the six panels gets a
		/// chance to consume it, and the &amp;&amp; chain stops at the first that returns true.
		/// Only if none does are all panels closed and the buttons reset.
		/// </summary>
		protected override bool keyEscPressed()
		{
			if (base.keyEscPressed())
			{
				return true;
			}
			if (this.panelsVisible)
			{
				if (!this.stpMidi.escPressed() &&
					!this.stpPlay.escPressed() &&
					!this.stpHarm.escPressed() &&
					!this.stpPedal.escPressed() &&
					!this.stpMic.escPressed() &&
					!this.stpVideo.escPressed())
				{
					this.closeAllPanel();
					this.setAllButtonStateToDefault();
				}
				return true;
			}

			// With no panel open, ESC saves or discards and leaves. It returns false, staying
			// here, only when a song save is refused.
			if (this.saveConfiguration(true))
			{
				this.Hide();
				Program.showMainForm();
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when any of eleven sub-panels is visible. stpInfo is not checked, so with only the
		/// info panel open, ESC goes straight to the save-and-exit path.
		/// </summary>
		private bool panelsVisible
		{
			get
			{
				if (this.stpMic.isVisible())
				{
					return true;
				}
				if (this.stpPhan.isVisible())
				{
					return true;
				}
				if (this.stpHarm.isVisible())
				{
					return true;
				}
				if (this.stpMidi.isVisible())
				{
					return true;
				}
				if (this.stpPedal.isVisible())
				{
					return true;
				}
				if (this.stpEqu.isVisible())
				{
					return true;
				}
				if (this.stpPlay.isVisible())
				{
					return true;
				}
				if (this.stpMemory.isVisible())
				{
					return true;
				}
				if (this.stpVersion.isVisible())
				{
					return true;
				}
				if (this.stpVideo.isVisible())
				{
					return true;
				}
				if (this.stpBord.isVisible())
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Hides all twelve sub-panels and resets the edit key. Setup.SendNewSetup runs on every
		/// call, so each panel switch, background click or toggle pushes the current setup.
		/// </summary>
		private void closeAllPanel()
		{
			this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT");
			this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DISABLED);
			this.stpMic.Hide();
			this.stpPhan.Hide();
			this.stpHarm.Hide();
			this.stpMidi.Hide();
			this.stpPedal.Hide();
			this.stpEqu.Hide();
			this.stpPlay.Hide();
			this.stpMemory.Hide();
			this.stpVersion.Hide();
			this.stpVideo.Hide();
			this.stpBord.Hide();
			this.stpInfo.Hide();
			this.pannelloSetup.setVisible(false);
			this.pannelloSetup.draw();
			Setup.SendNewSetup();
			Program.helpForm.setWindow("setup");
		}

		/// <summary>
		/// Clicks on the form background or on the LCD background close any open panel.
		/// </summary>
		private void back_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			this.setAllButtonStateToDefault();
		}

		/// <summary>
		/// Same toggle pattern as the other menu handlers. All panels are closed first, so pressing
		/// an already selected button just closes its panel and deselects it. Otherwise it selects
		/// this button and shows its panel. Only the microphone panel turns the edit key into
		/// "RESTORE", which mainBarForm_KeyHit routes to restoreCurrentPreset.
		/// </summary>
		private void micBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.micBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.micBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.micBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.micBtn.setState(GUI.GUIButton.States.SELECTED);
			this.micBtn.draw();
			this.stpMic.Show();
			this.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "RESTORE");
			this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);
		}

		private void harmBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.harmBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.harmBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.harmBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.harmBtn.setState(GUI.GUIButton.States.SELECTED);
			this.harmBtn.draw();
			this.stpHarm.Show();
		}

		private void videoBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.videoBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.videoBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.videoBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.videoBtn.setState(GUI.GUIButton.States.SELECTED);
			this.videoBtn.draw();

			this.stpVideo.Show();
		}

		private void memoryBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.memoryBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.memoryBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.memoryBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.memoryBtn.setState(GUI.GUIButton.States.SELECTED);
			this.memoryBtn.draw();
			this.stpMemory.Show();
		}

		private void eqBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.eqBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.eqBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.eqBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.eqBtn.setState(GUI.GUIButton.States.SELECTED);
			this.eqBtn.draw();
			this.stpEqu.Show();
		}

		private void midiBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.midiBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.midiBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.midiBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.midiBtn.setState(GUI.GUIButton.States.SELECTED);
			this.midiBtn.draw();
			this.stpMidi.Show();
		}

		private void siaeBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.siaeBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.siaeBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.siaeBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.siaeBtn.setState(GUI.GUIButton.States.SELECTED);
			this.siaeBtn.draw();
			// The bordero panel is given the database each time it opens, so setDatabase must have
			// been called first.
			this.stpBord.setBordero(this.database);
			this.stpBord.Show();
		}

		private void plistBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.plistBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.plistBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.plistBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.plistBtn.setState(GUI.GUIButton.States.SELECTED);
			this.plistBtn.draw();
			this.stpPlay.Show();
		}

		private void pedalBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.pedalBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.pedalBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.pedalBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.pedalBtn.setState(GUI.GUIButton.States.SELECTED);
			this.pedalBtn.draw();
			this.stpPedal.Show();
		}

		private void phantomBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.phantomBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.phantomBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.phantomBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.phantomBtn.setState(GUI.GUIButton.States.SELECTED);
			this.phantomBtn.draw();
			this.stpPhan.Show();
		}

		/// <summary>
		/// Handler for systemBtn; it opens the panel held in stpVersion.
		/// </summary>
		private void versionBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.systemBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.systemBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.systemBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.systemBtn.setState(GUI.GUIButton.States.SELECTED);
			this.systemBtn.draw();
			this.stpVersion.Show();
		}

		private void infoBtn_OnMouseDown(object sender, int x, int y)
		{
			this.closeAllPanel();
			if (this.infoBtn.getState() == GUI.GUIButton.States.SELECTED)
			{
				this.infoBtn.setState(GUI.GUIButton.States.DEFAULT);
				this.infoBtn.draw();
				return;
			}
			this.setAllButtonStateToDefault();
			this.infoBtn.setState(GUI.GUIButton.States.SELECTED);
			this.infoBtn.draw();
			this.stpInfo.Show();
		}

		private void setAllButtonStateToDefault()
		{
			this.micBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.micBtn.draw();
			this.harmBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.harmBtn.draw();
			this.videoBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.videoBtn.draw();
			this.memoryBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.memoryBtn.draw();
			this.eqBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.eqBtn.draw();
			this.midiBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.midiBtn.draw();
			this.siaeBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.siaeBtn.draw();
			this.plistBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.plistBtn.draw();
			this.pedalBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.pedalBtn.draw();
			this.phantomBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.phantomBtn.draw();
			this.systemBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.systemBtn.draw();
			this.infoBtn.setState(GUI.GUIButton.States.DEFAULT);
			this.infoBtn.draw();
		}

		/// <summary>
		/// Down sends +1 and Up sends -1 to the first visible panel among seven. The phantom,
		/// equalizer, database, video and info panels are not handled and return false. Menu
		/// handlers close everything before showing one panel, so normally one is visible and the
		/// different order of stpBord and stpVersion between Up and Down has no effect.
		/// </summary>
		protected override bool keyDownPressed()
		{
			if (base.keyDownPressed())
			{
				return true;
			}
			if (this.stpHarm.isVisible())
			{
				this.stpHarm.changeValue(1);
				return true;
			}
			else if (this.stpMic.isVisible())
			{
				this.stpMic.changeValue(1);
				return true;
			}
			else if (this.stpMidi.isVisible())
			{
				this.stpMidi.changeValue(1);
				return true;
			}
			else if (this.stpPedal.isVisible())
			{
				this.stpPedal.changeValue(1);
				return true;
			}
			else if (this.stpPlay.isVisible())
			{
				this.stpPlay.changeValue(1);
				return true;
			}
			else if (this.stpVersion.isVisible())
			{
				this.stpVersion.changeValue(1);
				return true;
			}
			else if (this.stpBord.isVisible())
			{
				this.stpBord.changeValue(1);
				return true;
			}
			return false;
		}

		protected override bool keyUpPressed()
		{
			if (base.keyUpPressed())
			{
				return true;
			}
			if (this.stpHarm.isVisible())
			{
				this.stpHarm.changeValue(-1);
				return true;
			}
			else if (this.stpMic.isVisible())
			{
				this.stpMic.changeValue(-1);
				return true;
			}
			else if (this.stpMidi.isVisible())
			{
				this.stpMidi.changeValue(-1);
				return true;
			}
			else if (this.stpPedal.isVisible())
			{
				this.stpPedal.changeValue(-1);
				return true;
			}
			else if (this.stpPlay.isVisible())
			{
				this.stpPlay.changeValue(-1);
				return true;
			}
			else if (this.stpBord.isVisible())
			{
				this.stpBord.changeValue(-1);
				return true;
			}
			else if (this.stpVersion.isVisible())
			{
				this.stpVersion.changeValue(-1);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The base result is not checked; the turn is always passed on too. The harmonizer and
		/// system panels get both changeValue and slide. Phantom and equalizer only slide, video
		/// gets encoder, and the database panel swallows the turn.
		/// </summary>
		protected override void encoderChanged(int value)
		{
			base.encoderChanged(value);
			if (this.stpHarm.isVisible())
			{
				this.stpHarm.changeValue(value);
				this.stpHarm.slide(value);
				return;
			}
			if (this.stpMic.isVisible())
			{
				this.stpMic.changeValue(value); 
				return;
			}
			if (this.stpPhan.isVisible())
			{
				this.stpPhan.slide(value);
				return;
			}
			if (this.stpMidi.isVisible())
			{
				this.stpMidi.changeValue(value);
				return;
			}
			if (this.stpPedal.isVisible())
			{
				this.stpPedal.changeValue(value);
				return;
			}
			if (this.stpEqu.isVisible())
			{
				this.stpEqu.slide(value);
				return;
			}
			if (this.stpPlay.isVisible())
			{
				this.stpPlay.changeValue(value);
				return;
			}
			if (this.stpMemory.isVisible())
			{
				return;
			}
			if (this.stpVersion.isVisible())
			{
				this.stpVersion.slide(value);
				this.stpVersion.changeValue(value);
				return;
			}
			if (this.stpVideo.isVisible())
			{
				this.stpVideo.encoder(value);
				return;
			}
			if (this.stpBord.isVisible())
			{
				this.stpBord.changeValue(value);
				return;
			}
		}

		/// <summary>
		/// Returns true when the caller may continue, for example leave the form. With no change
		/// since the last save or show, it returns true without asking. overwrite is true when
		/// leaving; then declining restores the backup. From the SAVE button it is false; then a
		/// save refreshes the backup and declining changes nothing.
		/// </summary>
		private bool saveConfiguration(bool overwrite)
		{
			if (Setup.changed == false)
			{
				return true;
			}
			// Terminate Browsing
			this.stpMidi.escPressed();
			this.stpPlay.escPressed();
			this.stpHarm.escPressed();
			this.stpPedal.escPressed();
			this.stpMic.escPressed();
			this.stpVideo.escPressed();
			this.stpVersion.escPressed();
			// Ask for save parameters
			Program.saveBox.ShowModal("Do you want to save changes?", 
							"SAVE CONFIGURATION",
							"SAVE DEFAULT SETTINGS",
							"SAVE SONG SETTINGS"
				);
			Program.activityIndicator.Show();
			if (Program.saveBox.result == true)
			{
				// Choice 0 writes the current values as default settings if a song preset is not
				// active.
				if (Program.saveBox.getTipo() == 0) // Save Default
				{
					if (!Setup.isDefault())
					{
						Setup.WriteAllSetupDefault();
						Program.isDefaultPreset = true;
					}
					// Delete backup
					if (!overwrite)
					{
						if (File.Exists(Setup.getActualPresetPath() + ".bak"))
						{
							File.Delete(Setup.getActualPresetPath() + ".bak");
						}	
						// Backup current preset
						File.Copy(Setup.getActualPresetPath(), Setup.getActualPresetPath() + ".bak");
					}
				}
				else if (Program.saveBox.getTipo() == 1) // Save Song
				{
					// Song settings need a playing song whose file exists. The indicator is hidden
					// before the error so it does not stay up over the dialog.
					if (!engine.isPlaying || !File.Exists(engine.actualPath))
					{
						Program.activityIndicator.Hide();
						Program.messageBox.ShowModal("SAVE CONFIGURATION", "You must have an active song\nto save this settings on it", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
						return false;
					}
					// Starting from the default preset: preset.DAT is copied to the song's ".DAT"
					// file, and the default file is replaced by its backup so it returns to its
					// state before this visit. The song file is then loaded as the active preset
					// and Delete is enabled, since a song preset now exists.
					if (Setup.isDefault())
					{
						// Preset settings to SONG preset
						File.Copy(MediaBrowser.ApplicationPathDir + "\\preset.DAT", this.engine.actualPath + ".DAT");
						if (File.Exists(Setup.getActualPresetPath()))
						{
							File.Delete(Setup.getActualPresetPath());
						}
						// restore oldest configuration for song
						File.Move(Setup.getActualPresetPath() + ".bak", Setup.getActualPresetPath());
						// Load actual preset
						Setup.loadPreset(this.engine.actualPath + ".DAT");
						Program.isDefaultPreset = false; // Song editing
						this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.DEFAULT);
					}
					// Delete backup
					if (!overwrite)
					{
						if (File.Exists(Setup.getActualPresetPath() + ".bak"))
						{
							File.Delete(Setup.getActualPresetPath() + ".bak");
						}
						// Backup current preset
						File.Copy(Setup.getActualPresetPath(), Setup.getActualPresetPath() + ".bak");
					}

				}
				// Cleared after either save choice, so a second call without new edits returns
				// true at once.
				Setup.changed = false;
			}
			else
			{
				// Discard on exit: wait for exclusive access, polling every 50 ms, then move the
				// backup over the active preset. Next re-read it and push the restored values to
				// the database bordero flag, microphone, equalizer and UI language.
				if (overwrite)
				{
					// Wait until lock is removed
					while (this.IsFileLocked(Setup.getActualPresetPath()))
					{
						Thread.Sleep(50);
					}

					// Load previous configuration
					File.Delete(Setup.getActualPresetPath());
					File.Move(Setup.getActualPresetPath() + ".bak", Setup.getActualPresetPath());
					// Restore old configuration	
					Setup.ReadPreset();
					this.database.setEnableBordero(Setup.enableBordero != 0);
					this.mic.reloadParameters();
					this.sound.reloadParameters();
					this.mic.SendMicPreset();
					this.sound.SendEq();

					Program.readUiLang();
					Program.help.changeLang();
					this.gui.onLangChanged(Setup.lang);
				}
			}
			Program.refreshKaraokeViews();
			Program.activityIndicator.Hide();
			
			return true;
		}

		/// <summary>
		/// Probes by opening the file for exclusive read/write and closing it at once. Any
		/// IOException counts as locked, and FileNotFoundException is an IOException, so a missing
		/// file also reports true. Other exception types propagate to the caller.
		/// </summary>
		private bool IsFileLocked(string filename)
		{
			FileInfo file = new FileInfo(filename);
			FileStream stream = null;

			try
			{
				stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
				DebugPrint.WriteLine("OPen file " + filename);
			}
			catch (IOException)
			{
				DebugPrint.WriteLine("WARNING! Setup file is locked");
				return true;
            }
            finally
            {
                if (stream != null)
				{
					stream.Close();
				}
				DebugPrint.WriteLine("CLose file " + filename);
			}

			return false;
		}

		protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
		{
			base.mainBarForm_KeyHit(sender, e);
			PanelTouch.virtualKey Code = e.Code;
			switch (Code)
			{
				// The menu key follows the same save-or-discard-then-leave path as ESC with no
				// panel open.
				case virtualKey.KMENU:
					if (this.saveConfiguration(true))
					{
						this.Hide();
						Program.showMainForm();
					}
					return;
				// Delete goes to the video panel when its browser is showing. Otherwise, after a
				// YES, it removes the song-specific preset and its backup, which happens only when
				// the active preset is not the default. It then loads the defaults and makes a
				// fresh backup from the path Setup reports after loading them. Delete is disabled
				// since no song preset remains.
				case virtualKey.KDELETE:
					if (this.stpVideo.isVisible() && this.stpVideo.isBrowserFormVisible())
					{
						this.stpVideo.deleteKeyHit();
						return;
					}
					Program.messageBox.ShowModal("DELETE CONFIGURATION", "You will delete specific configuration\nfor this song. Are you sure?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
					if (Program.messageBox.result)
					{
						if (!Setup.isDefault())
						{
							// Deselect all button for setup panels
							this.closeAllPanel();
							this.setAllButtonStateToDefault();

							// Wait until lock is removed
							while (this.IsFileLocked(Setup.getActualPresetPath()))
							{
								Thread.Sleep(50);
							}

							if (File.Exists(Setup.getActualPresetPath()))
							{
								File.Delete(Setup.getActualPresetPath());
							}
                            if (File.Exists(Setup.getActualPresetPath() + ".bak"))
                            {
                                File.Delete(Setup.getActualPresetPath() + ".bak");
                            }
							Setup.loadPresetDefault();
							File.Copy(Setup.getActualPresetPath(), Setup.getActualPresetPath() + ".bak");

							this.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.DISABLED);
							Program.setupKaraokeViews();
						}
					}
					return;
				// The edit key reads "RESTORE" only while the microphone panel is open, and it
				// acts only then.
				case virtualKey.KADD2ONTHEFLY:
					if (this.stpMic.isVisible())
					{
						this.stpMic.restoreCurrentPreset();
					}
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// If the base does not handle Enter, it is sent to select() on seven panels in this order,
		/// whether or not they are visible. The method then returns false.
		/// </summary>
		protected override bool keyEnterPressed()
		{
			if (base.keyEnterPressed()) return true;
			this.stpMic.select();
			this.stpMidi.select();
			this.stpPedal.select();
			this.stpHarm.select();
			this.stpVideo.select();
			this.stpPlay.select();
			this.stpVersion.select();
			return false;
		}
    }
}
