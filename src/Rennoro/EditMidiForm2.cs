/*
 * Edits the playback parameters of the loaded MIDI song on a touch panel: master reverb and chorus
 * type and level, and for each track the volume, pan, reverb, chorus, mute/solo, instrument,
 * velocity, transpose and insert effect, plus a loop range set on a per-track note bar. A basic
 * view lists the in-use tracks six at a time, and a track's plus button switches to an advanced
 * view for that one track. One shared combobox list serves every pick-list. Each edit is written
 * straight into engine.midiParameters and sent to the engine as it happens. A snapshot taken on
 * show is compared on hide to decide whether to offer a save, and saving keeps a .bak copy that
 * Restore moves back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GUI;
using static Rennoro.MidiEditor;
using static Rennoro.PanelTouch;
namespace Rennoro
{
	/// <summary>
	/// The form has two views that share one background panel. In the basic view, advancedMode is
	/// false and the effect rows and track rows are shown. In the advanced view, advancedMode is
	/// true and currentAdvacedEditTrack names the track being edited. Most handlers check
	/// advancedMode or currentAdvacedEditTrack before they touch engine data, so a widget hidden in
	/// the other view cannot change anything.
	/// </summary>
	internal class EditMidiForm2 : Form
	{
		/// <summary>
		/// WIDTH and HEIGHT give the size of the editor area. HEIGHT also places the scroll-down
		/// arrow at the bottom edge and sets the default height of the combobox list.
		/// </summary>
		public static int WIDTH = 679;
		public static int HEIGHT = 391;
		/// <summary>
		/// This is the top edge of the editor. Every row, label and popup is placed at an offset
		/// from y0 (or from x0 horizontally).
		/// </summary>
		private int y0 = 89;
		/// <summary>
		/// This is the snapshot of the song's parameters taken when the form is shown and again
		/// after each save or restore. isEditParamModified compares live engine values against it.
		/// </summary>
		private MidiEditParam midiParamUnmod;
		private EditMidiForm2.GUISongEffectRow effectReverbRow;
		private EditMidiForm2.GUISongEffectRow effectChorusRow;
		/// <summary>
		/// There are always six row widgets. They are reused for whichever six entries of
		/// activeTracks start at scrollOffset, and scrollStep is also 6, so each scroll moves one
		/// full page.
		/// </summary>
		private EditMidiForm2.GUISongTrackRow[] visibleTrackRows = new EditMidiForm2.GUISongTrackRow[6];
		private GUIPanel scrollBtnUp;
		private GUIPanel scrollBtnDn;
		/// <summary>
		/// This is the index into activeTracks that is shown in row 0. It stays a multiple of
		/// scrollStep, starting at 0.
		/// </summary>
		private int scrollOffset;
		private int scrollStep;
		/// <summary>
		/// These are the MIDI track indices (0-based) that have InUse set, in ascending order. A
		/// track row maps to a track only through this list.
		/// </summary>
		private List<int> activeTracks;
		private GUILabel advTitleLab;
		private GUIButton advMuteBtn;
		private GUIButton advSoloBtn;
		private GUIButton advUndoBtn;
		private GUILabel advInstrLab;
		private GUIButton advInstrBtn;
		private GUILabel advPrgLab;
		private GUILabel advBankLab;
		private GUILabel advChLab;
		private EditMidiForm2.GUISongAdvancedRow advVolumeRow;
		private EditMidiForm2.GUISongAdvancedRow advPanPotRow;
		private EditMidiForm2.GUISongAdvancedRow advReverbRow;
		private EditMidiForm2.GUISongAdvancedRow advChorusRow;
		private GUILabel advVelocityLab;
		private GUILabel advVelocityVal;
		private GUIPanel advVelocityBtn;
		private GUILabel advTranspLab;
		private GUILabel advTranspVal;
		private GUIPanel advTranspBtn;
		private GUILabel advInsertLab;
		private GUILabel advInsertVal;
		private GUIPanel advInsertBtn;
		/// <summary>
		/// advancedMode is true while the single-track view is open. currentAdvacedEditTrack is
		/// that track's index, or -1 when no track is open.
		/// </summary>
		private bool advancedMode;
		private int currentAdvacedEditTrack;
		/// <summary>
		/// This flag records whether the shared combobox popup is shown. Up, Down and Enter check
		/// it to decide whether they drive the list or the rest of the form.
		/// </summary>
		private bool isComboBoxOpen;
		private int comboboxCellHeight = 24;
		private GUILabel comboboxHeader;
		private GUIPanel comboboxListBg;
		private GUICursorList comboboxList;
		/// <summary>
		/// This records which parameter the open list edits. editParamFromCombobox uses it to
		/// decide where the selected index goes, and openComboBoxList uses it to toggle the list
		/// closed on a repeat tap.
		/// </summary>
		private EditMidiForm2.ComboboxType comboboxType;
		private ComboboxSimpleListCell comboboxSimpleListCell;
		private ComboboxGroupedListCell comboboxGroupedListCell;
		private GUIEditTrackBar noteGraphBar;
		private GUILabel noteGraphChLab;
		private GUIButton leftPtrBtn;
		private GUIButton rightPtrBtn;
		private GUIPanel trackNoteIcon;
		/// <summary>
		/// This colour is used both for the active segments of the note bar and for the number and
		/// name labels of the track currently shown in that bar.
		/// </summary>
		private uint noteGraphActiveColor = 16739328u;
		private uint leftPtrColor = 5401491u;
		private uint rightPtrColor = 5401491u;
		/// <summary>
		/// This is the track currently drawn in the note bar, or -1 before any has been drawn.
		/// updateVisibleTrackInfo redraws it after a scroll.
		/// </summary>
		private int currNoteGraphTrack = -1;
		/// <summary>
		/// These hold the cursor positions saved when a pointer button is first pressed, so Esc can
		/// put the cursor back.
		/// </summary>
		private int prevRightPtrVal;
		private int prevLeftPtrVal;
		/// <summary>
		/// z, display and x0 are not assigned anywhere in this class, so they keep their default 0.
		/// Widgets built with them therefore sit at layer 0, on display 0 and at a left offset of
		/// 0.
		/// </summary>
		private int z;
		private byte display;
		private int x0;
		private GUIPanel backPanel;
		/// <summary>
		/// Builds every widget once, all hidden, in a fixed layout. Basic view widgets are built
		/// first, then the advanced view widgets, then the combobox popup, then the note bar and
		/// its pointer buttons. Showing and hiding later only toggles visibility and redraws. This
		/// is called from the constructor before any data is loaded, so only placeholder texts are
		/// set here.
		/// </summary>
		protected override void initializeComponents()
		{
			int num = 0;
			// Sets the basic view geometry. The two effect rows are num4 = 44 pixels high at y0
			// and y0+44. The track rows start right below them at num2 = y0+88 and are num3 = 51
			// pixels high each.
			int num2 = this.y0 + 88;
			int num3 = 51;
			int num4 = 44;
			this.backPanel = new GUIPanel(this.gui);
			// The background has two frames: frame 0 is set for the basic view and frame 1 for the
			// advanced view, by openAdvancedMode and closeAdvancedMode.
			this.backPanel.init("edit_song_bg_?.png", this.x0, this.y0, this.z, EditMidiForm2.WIDTH, EditMidiForm2.HEIGHT, 2, false, this.display);
			this.backPanel.setFrameNumber(0);
			this.backPanel.setVisible(false);
			this.backPanel.draw();
			this.effectReverbRow = new EditMidiForm2.GUISongEffectRow(this.gui, this.x0, this.y0, EditMidiForm2.WIDTH, num4);
			this.effectReverbRow.effectLab.setText("REVERB");
			// Program.help.add links a widget to a help key. Every part of a row gets the same
			// key, so tapping any of them brings up the same help entry.
			Program.help.add(this.effectReverbRow.effectVolSlider, "revpot");
			Program.help.add(this.effectReverbRow.effectVolLab, "revpot");
			Program.help.add(this.effectReverbRow.effectLab, "reverb");
			Program.help.add(this.effectReverbRow.effectName, "reverb");
			Program.help.add(this.effectReverbRow.effectNameBtn, "reverb");
			Program.help.add(this.effectReverbRow.effectValDescr, "revpot");
			this.effectChorusRow = new EditMidiForm2.GUISongEffectRow(this.gui, this.x0, this.y0 + num4, EditMidiForm2.WIDTH, num4);
			this.effectChorusRow.effectLab.setText("CHORUS");
			Program.help.add(this.effectChorusRow.effectVolSlider, "chopot");
			Program.help.add(this.effectChorusRow.effectVolLab, "chopot");
			Program.help.add(this.effectChorusRow.effectLab, "chorus");
			Program.help.add(this.effectChorusRow.effectName, "chorus");
			Program.help.add(this.effectChorusRow.effectNameBtn, "chorus");
			Program.help.add(this.effectChorusRow.effectValDescr, "chopot");
			// Row i is placed at y0+88+i*51. For example, row 0 is at y0+88 and row 5 at y0+343.
			// The rows stay hidden until updateVisibleTrackInfo assigns tracks to them.
			for (num = 0; num < this.visibleTrackRows.Length; num++)
			{
				this.visibleTrackRows[num] = new EditMidiForm2.GUISongTrackRow(this.gui, this.x0, num2 + num * num3, EditMidiForm2.WIDTH, num3);
				this.visibleTrackRows[num].Hide();
				Program.help.add(this.visibleTrackRows[num].trackNum, "nometraccia");
				Program.help.add(this.visibleTrackRows[num].trackInstrName, "nometraccia");
				Program.help.add(this.visibleTrackRows[num].trackVolSlider, "barravolume");
				Program.help.add(this.visibleTrackRows[num].trackVolLab, "barravolume");
				Program.help.add(this.visibleTrackRows[num].trackMuteBtn, "muteedit");
				Program.help.add(this.visibleTrackRows[num].trackSoloBtn, "soloedit");
				Program.help.add(this.visibleTrackRows[num].trackPlusBtn, "piuedit");
			}
			// The note icon starts at the editor origin. drawNoteGraphIcon later moves it to the
			// right end of the highlighted track's name label.
			this.trackNoteIcon = new GUIPanel(this.gui);
			this.trackNoteIcon.init("note_icon.png", this.x0, this.y0, this.z, 23, 30, 1, true, this.display);
			this.trackNoteIcon.setVisible(false);
			this.trackNoteIcon.draw();
			this.scrollBtnUp = new GUIPanel(this.gui);
			// The scroll arrows are only 14 by 8 pixels. extendTouchArea(30, 30) makes them easier
			// to hit. The up arrow sits at the first track row, and the down arrow sits 8 pixels
			// above the bottom edge (y0+HEIGHT-8).
			this.scrollBtnUp.init("edit_scroll_up.png", this.x0, num2, this.z, 14, 8, 1, true, this.display);
			this.scrollBtnUp.setVisible(false);
			this.scrollBtnUp.draw();
			this.scrollBtnUp.extendTouchArea(30, 30);
			this.scrollBtnDn = new GUIPanel(this.gui);
			this.scrollBtnDn.init("edit_scroll_dn.png", this.x0, this.y0 + EditMidiForm2.HEIGHT - 8, this.z, 14, 8, 1, true, this.display);
			this.scrollBtnDn.setVisible(false);
			this.scrollBtnDn.draw();
			this.scrollBtnDn.extendTouchArea(30, 30);
			// Sets the advanced view geometry. The header rows are num6 = 66 pixels high. The
			// slider rows start at num5 = y0+138 and are num7 = 51 pixels apart. num8, num9 and
			// num10 are the text heights, and num11 is the button height.
			int num5 = this.y0 + 138;
			int num6 = 66;
			int num7 = 51;
			int num8 = 22;
			int num9 = 26;
			int num10 = 20;
			int num11 = 50;
			uint num12 = 32451u;
			uint num13 = 6407917u;
			uint num14 = 1580595u;
			uint num15 = 16777215u;
			uint num16 = 16777215u;
			uint num17 = 1596858u;
			num = 0;
			// num acts as a row counter here: num18 is the top of header row num. Row 0 is the
			// title and buttons, and row 1 is the instrument line.
			int num18 = this.y0 + num * num6;
			this.advTitleLab = new GUILabel(this.gui);
			// Each widget is centred vertically in its row by adding (rowHeight - widgetHeight)/2.
			// For the title that is (66-26)/2 = 20 pixels below the row top.
			this.advTitleLab.init("EDIT TRACK PARAMETER", this.x0 + 10, num18 + (num6 - num9) / 2, this.z, 420, num9, this.display);
			this.advTitleLab.setBackColor(num12);
			this.advTitleLab.setTextColor(num14);
			this.advTitleLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num9));
			this.advTitleLab.setHorizAlign(0);
			this.advTitleLab.setVisible(false);
			this.advTitleLab.draw();
			// These two panels are built off-screen at (1000, 350) and kept hidden. They only
			// provide the three-frame button images shared by MUTE/SOLO/UNDO and by the CHANGE
			// SOUND button.
			GUIPanel gUIPanel = new GUIPanel(this.gui);
			gUIPanel.init("edit_adv_status_btn_?.png", 1000, 350, this.z, 62, num11, 3, true, this.display);
			gUIPanel.setVisible(false);
			gUIPanel.draw();
			GUIPanel gUIPanel2 = new GUIPanel(this.gui);
			gUIPanel2.init("edit_adv_sound_btn_?.png", 1000, 350, this.z, 73, num11, 3, true, this.display);
			gUIPanel2.setVisible(false);
			gUIPanel2.draw();
			this.advMuteBtn = new GUIButton(this.gui);
			this.advMuteBtn.init(gUIPanel, this.x0 + 457, num18 + (num6 - num11) / 2, this.z, this.display);
			this.advMuteBtn.setBackColor(num12);
			this.advMuteBtn.setHorizAlign(6);
			this.advMuteBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			this.advMuteBtn.setText("MUTE");
			// The button text colour depends on state. MUTE, SOLO and UNDO switch colour when
			// SELECTED, which is how the active mute/solo status and a pending undo show.
			this.advMuteBtn.setTextColorForState(num16, GUIButton.States.DEFAULT);
			this.advMuteBtn.setTextColorForState(num17, GUIButton.States.SELECTED);
			this.advMuteBtn.setState(GUIButton.States.DEFAULT);
			this.advMuteBtn.setVisible(false);
			this.advMuteBtn.draw();
			Program.help.add(this.advMuteBtn, "muteedit");
			this.advSoloBtn = new GUIButton(this.gui);
			this.advSoloBtn.init(gUIPanel, this.x0 + 532, num18 + (num6 - num11) / 2, this.z, this.display);
			this.advSoloBtn.setBackColor(num12);
			this.advSoloBtn.setHorizAlign(6);
			this.advSoloBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			this.advSoloBtn.setText("SOLO");
			this.advSoloBtn.setTextColorForState(num16, GUIButton.States.DEFAULT);
			this.advSoloBtn.setTextColorForState(num17, GUIButton.States.SELECTED);
			this.advSoloBtn.setState(GUIButton.States.DEFAULT);
			this.advSoloBtn.setVisible(false);
			this.advSoloBtn.draw();
			Program.help.add(this.advSoloBtn, "soloedit");
			this.advUndoBtn = new GUIButton(this.gui);
			this.advUndoBtn.init(gUIPanel, this.x0 + 609, num18 + (num6 - num11) / 2, this.z, this.display);
			this.advUndoBtn.setBackColor(num12);
			this.advUndoBtn.setHorizAlign(6);
			this.advUndoBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			this.advUndoBtn.setText("UNDO");
			this.advUndoBtn.setTextColorForState(num16, GUIButton.States.DEFAULT);
			this.advUndoBtn.setTextColorForState(num17, GUIButton.States.SELECTED);
			this.advUndoBtn.setState(GUIButton.States.DEFAULT);
			this.advUndoBtn.setVisible(false);
			this.advUndoBtn.draw();
			Program.help.add(this.advUndoBtn, "undo");
			// Moves to header row 1, at y0+66. The program, bank and channel labels below
			// recompute num18 with the same num, so they share that row.
			num++;
			num18 = this.y0 + num * num6;
			this.advInstrLab = new GUILabel(this.gui);
			this.advInstrLab.init("INSTRUMENT", this.x0 + 10, num18 + (num6 - num9) / 2, this.z, 329, num9, this.display);
			this.advInstrLab.setBackColor(num13);
			this.advInstrLab.setTextColor(num14);
			this.advInstrLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num9));
			this.advInstrLab.setHorizAlign(0);
			this.advInstrLab.setVisible(false);
			this.advInstrLab.draw();
			Program.help.add(this.advInstrLab, "nometraccia");
			this.advInstrBtn = new GUIButton(this.gui);
			this.advInstrBtn.init(gUIPanel2, this.x0 + 357, num18 + (num6 - num11) / 2, this.z, this.display);
			this.advInstrBtn.setBackColor(num13);
			this.advInstrBtn.setHorizAlign(6);
			this.advInstrBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			// The instrument button uses the same text colour for DEFAULT and SELECTED. Only its
			// image frame changes when pressed.
			this.advInstrBtn.setText("CHANGE\nSOUND");
			this.advInstrBtn.setTextColorForState(num16, GUIButton.States.DEFAULT);
			this.advInstrBtn.setTextColorForState(num16, GUIButton.States.SELECTED);
			this.advInstrBtn.setState(GUIButton.States.DEFAULT);
			this.advInstrBtn.setVisible(false);
			this.advInstrBtn.draw();
			Program.help.add(this.advInstrBtn, "changesound");
			num18 = this.y0 + num * num6;
			this.advPrgLab = new GUILabel(this.gui);
			// "PRG 000", "BNK 000" and "CH 00" are placeholders. updateAdvancedTrackInfo and
			// editParamFromCombobox replace them with real values.
			this.advPrgLab.init("PRG 000", this.x0 + 453, num18 + (num6 - num10) / 2, this.z, 64, num10, this.display);
			this.advPrgLab.setBackColor(num13);
			this.advPrgLab.setTextColor(num14);
			this.advPrgLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num10));
			this.advPrgLab.setHorizAlign(6);
			this.advPrgLab.setVisible(false);
			this.advPrgLab.draw();
			num18 = this.y0 + num * num6;
			this.advBankLab = new GUILabel(this.gui);
			this.advBankLab.init("BNK 000", this.x0 + 531, num18 + (num6 - num10) / 2, this.z, 64, num10, this.display);
			this.advBankLab.setBackColor(num13);
			this.advBankLab.setTextColor(num14);
			this.advBankLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num10));
			this.advBankLab.setHorizAlign(6);
			this.advBankLab.setVisible(false);
			this.advBankLab.draw();
			num18 = this.y0 + num * num6;
			this.advChLab = new GUILabel(this.gui);
			this.advChLab.init("CH 00", this.x0 + 618, num18 + (num6 - num10) / 2, this.z, 46, num10, this.display);
			this.advChLab.setBackColor(num13);
			this.advChLab.setTextColor(num14);
			this.advChLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num10));
			this.advChLab.setHorizAlign(6);
			this.advChLab.setVisible(false);
			this.advChLab.draw();
			// The counter restarts for the four slider rows. They are placed at y0+138, y0+189,
			// y0+240 and y0+291.
			num = 0;
			num18 = num5 + num * num7;
			this.advVolumeRow = new EditMidiForm2.GUISongAdvancedRow(this.gui, this.x0, num18, EditMidiForm2.WIDTH, num7);
			this.advVolumeRow.paramName.setText("VOLUME");
			Program.help.add(this.advVolumeRow.paramName, "volumemidi");
			Program.help.add(this.advVolumeRow.paramSlider, "volumemidi");
			Program.help.add(this.advVolumeRow.paramVal, "volumemidi");
			Program.help.add(this.advVolumeRow.paramValDescr, "volumemidi");
			num++;
			num18 = num5 + num * num7;
			this.advPanPotRow = new EditMidiForm2.GUISongAdvancedRow(this.gui, this.x0, num18, EditMidiForm2.WIDTH, num7);
			this.advPanPotRow.paramName.setText("PAN POT");
			// Pan is shown centred on zero. The slider runs from -64 to 63, and the handlers add
			// 64 to get the stored 0 to 127 value.
			this.advPanPotRow.paramSlider.setMinValue(-64);
			this.advPanPotRow.paramSlider.setMaxValue(63);
			Program.help.add(this.advPanPotRow.paramName, "panpot");
			Program.help.add(this.advPanPotRow.paramSlider, "panpot");
			Program.help.add(this.advPanPotRow.paramVal, "panpot");
			Program.help.add(this.advPanPotRow.paramValDescr, "panpot");
			num++;
			num18 = num5 + num * num7;
			this.advReverbRow = new EditMidiForm2.GUISongAdvancedRow(this.gui, this.x0, num18, EditMidiForm2.WIDTH, num7);
			this.advReverbRow.paramName.setText("REVERB");
			Program.help.add(this.advReverbRow.paramName, "reverbmidi");
			Program.help.add(this.advReverbRow.paramSlider, "reverbmidi");
			Program.help.add(this.advReverbRow.paramVal, "reverbmidi");
			Program.help.add(this.advReverbRow.paramValDescr, "reverbmidi");
			num++;
			num18 = num5 + num * num7;
			this.advChorusRow = new EditMidiForm2.GUISongAdvancedRow(this.gui, this.x0, num18, EditMidiForm2.WIDTH, num7);
			this.advChorusRow.paramName.setText("CHORUS");
			Program.help.add(this.advChorusRow.paramName, "chorusmidi");
			Program.help.add(this.advChorusRow.paramSlider, "chorusmidi");
			Program.help.add(this.advChorusRow.paramVal, "chorusmidi");
			Program.help.add(this.advChorusRow.paramValDescr, "chorusmidi");
			num++;
			// The fifth row, at num5+4*51 = y0+342, holds the three label/value/arrow groups for
			// velocity, transpose and insert effect.
			num18 = num5 + num * num7;
			this.advVelocityLab = new GUILabel(this.gui);
			this.advVelocityLab.init("VELOCITY", this.x0 + 10, num18 + (num7 - num8) / 2, this.z, 83, num8, this.display);
			this.advVelocityLab.setBackColor(num13);
			this.advVelocityLab.setTextColor(num14);
			this.advVelocityLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num8));
			this.advVelocityLab.setHorizAlign(0);
			this.advVelocityLab.setVisible(false);
			this.advVelocityLab.draw();
			Program.help.add(this.advVelocityLab, "velocity");
			this.advVelocityVal = new GUILabel(this.gui);
			this.advVelocityVal.init("PUSH", this.x0 + 110, num18 + (num7 - num8) / 2, this.z, 53, num8, this.display);
			this.advVelocityVal.setBackColor(num15);
			this.advVelocityVal.setTextColor(num14);
			this.advVelocityVal.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num8));
			this.advVelocityVal.setHorizAlign(0);
			this.advVelocityVal.setVisible(false);
			this.advVelocityVal.draw();
			Program.help.add(this.advVelocityVal, "velocity");
			this.advVelocityBtn = new GUIPanel(this.gui);
			// The small arrow is centred with (51-11)/2 = 20, so it sits at y0+362. The combobox
			// popups for this row are sized so their bottom edge stops at y0+357, just above it.
			this.advVelocityBtn.init("combobox_btn_up.png", this.x0 + 166, num18 + (num7 - 11) / 2, this.z, 19, 11, 1, true, this.display);
			this.advVelocityBtn.extendTouchArea(5, 5);
			this.advVelocityBtn.setVisible(false);
			this.advVelocityBtn.draw();
			Program.help.add(this.advVelocityBtn, "velocity");
			this.advTranspLab = new GUILabel(this.gui);
			this.advTranspLab.init("TRANSPOSE", this.x0 + 205, num18 + (num7 - num8) / 2, this.z, 108, num8, this.display);
			this.advTranspLab.setBackColor(num13);
			this.advTranspLab.setTextColor(num14);
			this.advTranspLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num8));
			this.advTranspLab.setHorizAlign(0);
			this.advTranspLab.setVisible(false);
			this.advTranspLab.draw();
			Program.help.add(this.advTranspLab, "transposemidi");
			this.advTranspVal = new GUILabel(this.gui);
			this.advTranspVal.init("-12", this.x0 + 318, num18 + (num7 - num8) / 2, this.z, 31, num8, this.display);
			this.advTranspVal.setBackColor(num15);
			this.advTranspVal.setTextColor(num14);
			this.advTranspVal.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num8));
			this.advTranspVal.setHorizAlign(0);
			this.advTranspVal.setVisible(false);
			this.advTranspVal.draw();
			Program.help.add(this.advTranspVal, "transposemidi");
			this.advTranspBtn = new GUIPanel(this.gui);
			this.advTranspBtn.init("combobox_btn_up.png", this.x0 + 354, num18 + (num7 - 11) / 2, this.z, 19, 11, 1, true, this.display);
			this.advTranspBtn.extendTouchArea(5, 5);
			this.advTranspBtn.setVisible(false);
			this.advTranspBtn.draw();
			Program.help.add(this.advTranspBtn, "transposemidi");
			this.advInsertLab = new GUILabel(this.gui);
			this.advInsertLab.init("INSERT EFFECT", this.x0 + 395, num18 + (num7 - num8) / 2, this.z, 132, num8, this.display);
			this.advInsertLab.setBackColor(num13);
			this.advInsertLab.setTextColor(num14);
			this.advInsertLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num8));
			this.advInsertLab.setHorizAlign(0);
			this.advInsertLab.setVisible(false);
			this.advInsertLab.draw();
			Program.help.add(this.advInsertLab, "insert");
			this.advInsertVal = new GUILabel(this.gui);
			this.advInsertVal.init("PHASER LITE", this.x0 + 534, num18 + (num7 - num8) / 2, this.z, 114, num8, this.display);
			this.advInsertVal.setBackColor(num15);
			this.advInsertVal.setTextColor(num14);
			this.advInsertVal.setTextFont(new GL_Font("TitilliumMaps26L-750wt", num8));
			this.advInsertVal.setHorizAlign(0);
			this.advInsertVal.setVisible(false);
			this.advInsertVal.draw();
			Program.help.add(this.advInsertVal, "insert");
			this.advInsertBtn = new GUIPanel(this.gui);
			this.advInsertBtn.init("combobox_btn_up.png", this.x0 + 653, num18 + (num7 - 11) / 2, this.z, 19, 11, 1, true, this.display);
			this.advInsertBtn.extendTouchArea(5, 5);
			this.advInsertBtn.setVisible(false);
			this.advInsertBtn.draw();
			Program.help.add(this.advInsertBtn, "insert");
			// The popup starts out 400 pixels wide and HEIGHT tall at the editor origin.
			// openComboBoxList moves and resizes it for each list.
			int szX = 400;
			int szY = EditMidiForm2.HEIGHT;
			// There are two cell renderers. The simple cell shows one value per item. The grouped
			// cell can show a family header above an item and is used for instruments and drum
			// kits.
			this.comboboxSimpleListCell = new ComboboxSimpleListCell(this.gui, true);
			this.comboboxGroupedListCell = new ComboboxGroupedListCell(this.gui);
			this.comboboxListBg = new GUIPanel(this.gui);
			// The background panel is one layer above the other widgets (z+1), so the popup draws
			// over the rows beneath it.
			this.comboboxListBg.init(0u, this.x0, this.y0, this.z + 1, szX, szY, this.display);
			this.comboboxListBg.setVisible(false);
			this.comboboxListBg.draw();
			this.comboboxHeader = new GUILabel(this.gui);
			this.comboboxHeader.setBackColor(1775670u);
			// The header label is only shown for the instrument list. openComboBoxList places it
			// one cell height above the list.
			this.comboboxHeader.init("  INSTRUMENTS", this.x0 + 2, this.y0, this.z + 1, 286, this.comboboxCellHeight, this.display);
			this.comboboxHeader.setTextColor(16777215u);
			this.comboboxHeader.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			this.comboboxHeader.setHorizAlign(0);
			this.comboboxHeader.setVisible(false);
			this.comboboxHeader.draw();
			// The list starts with no item source and no items. Each opening handler clears it and
			// installs the delegates and item count for its own table.
			this.comboboxList = new GUICursorList(this.gui, this.comboboxSimpleListCell, GUIScrollList.ScrollType.Vertical);
			this.comboboxList.setBorderSize(1, 1, 1, 1);
			this.comboboxList.setCellLength(this.comboboxCellHeight);
			this.comboboxList.init(16777215u, this.x0, this.y0, this.z + 1, szX, szY, this.display);
			this.comboboxList.setItemDelegate(null);
			this.comboboxList.setItemsCount(0);
			this.comboboxList.setVisible(false);
			this.comboboxList.draw();
			// These pointer images become the start and end cursors of the note bar. They are
			// built off-screen and hidden like the button skins.
			GUIPanel leftPtr = new GUIPanel(this.gui);
			leftPtr.init("edit_left_ptr_?.png", 1000, 300, this.z, 8, 18, 2, true, this.display);
			leftPtr.setVisible(false);
			leftPtr.draw();
			GUIPanel rightPtr = new GUIPanel(this.gui);
			rightPtr.init("edit_right_ptr_?.png", 1000, 300, this.z, 8, 18, 2, true, this.display);
			rightPtr.setVisible(false);
			rightPtr.draw();
			int height = 12;
			// W_BACK_LIST comes in through the static imports. The local x is used as the vertical
			// position 49 of the bar and, less 2, of its channel label.
			int length = W_BACK_LIST;
			int x = 49;
			this.noteGraphBar = new GUIEditTrackBar(this.gui);
			this.noteGraphBar.setBorders(8, 8, 0);
			this.noteGraphBar.init(16777215u, 30, x, 1, length, height, this.display);
			this.noteGraphBar.initCursorStart(leftPtr);
			this.noteGraphBar.initCursorEnd(rightPtr);
			// Bars without notes are drawn in the first colour and bars with notes in
			// noteGraphActiveColor. setActiveSegments later supplies which bars are active.
			this.noteGraphBar.setSegmentsColors(16777215u, this.noteGraphActiveColor);
			this.noteGraphBar.setActiveSegmentsBorders(1);
			// Mouse down and drag are turned off on the bar. The cursors move only through the
			// encoder, after a pointer button has given one of them focus.
			this.noteGraphBar.disableMouseDownEvent();
			this.noteGraphBar.disableMouseDragEvent();
			this.noteGraphBar.setVisible(false);
			this.noteGraphBar.draw();
			Program.help.add(this.noteGraphBar, "barranote");
			this.noteGraphChLab = new GUILabel(this.gui);
			this.noteGraphChLab.setBackColor(1775671u);
			// The channel label sits at the right end of the note bar and shows which track's
			// notes are drawn, as "CH" plus a 1-based number.
			this.noteGraphChLab.init("CH 00", this.x0 + 630, x - 2, 1, 44, 14, this.display);
			this.noteGraphChLab.setTextFont(new GL_Font("Lucida Console", 12));
			this.noteGraphChLab.setTextOffset(0, 6);
			this.noteGraphChLab.setTextColor(16777215u);
			this.noteGraphChLab.setHorizAlign(2);
			this.noteGraphChLab.setVisible(false);
			this.noteGraphChLab.draw();
			Program.help.add(this.noteGraphChLab, "barranote");
			GUIPanel gUIPanel3 = new GUIPanel(this.gui);
			gUIPanel3.init("edit_left_ptr_btn_?.png", 1000, 350, 1, 52, 52, 3, true, this.display);
			gUIPanel3.setVisible(false);
			gUIPanel3.draw();
			this.leftPtrBtn = new GUIButton(this.gui);
			// The LEFT and RIGHT POINT buttons use fixed screen coordinates (687 and 743, 421),
			// not x0/y0 offsets.
			this.leftPtrBtn.init(gUIPanel3, 687, 421, 1, this.display);
			this.leftPtrBtn.setBackColor(1775671u);
			this.leftPtrBtn.setHorizAlign(6);
			this.leftPtrBtn.setTextOffsetY(10);
			this.leftPtrBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 13));
			this.leftPtrBtn.setRowHeight(10);
			this.leftPtrBtn.setText("LEFT\nPOINT");
			this.leftPtrBtn.setTextColorForState(GraphicLib.RGB(255, 255, 255), GUIButton.States.DEFAULT);
			this.leftPtrBtn.setTextColorForState(GraphicLib.RGB(0, 58, 168), GUIButton.States.SELECTED);
			this.leftPtrBtn.setTextColorForState(GraphicLib.RGB(0, 58, 168), GUIButton.States.DISABLED);
			this.leftPtrBtn.setState(GUIButton.States.DEFAULT);
			this.leftPtrBtn.setVisible(false);
			this.leftPtrBtn.draw();
			Program.help.add(this.leftPtrBtn, "leftpoint");
			GUIPanel gUIPanel4 = new GUIPanel(this.gui);
			gUIPanel4.init("edit_right_ptr_btn_?.png", 1000, 350, 1, 52, 52, 3, true, this.display);
			gUIPanel4.setVisible(false);
			gUIPanel4.draw();
			this.rightPtrBtn = new GUIButton(this.gui);
			this.rightPtrBtn.init(gUIPanel4, 743, 421, 1, this.display);
			this.rightPtrBtn.setBackColor(1775671u);
			this.rightPtrBtn.setHorizAlign(6);
			this.rightPtrBtn.setTextOffsetY(10);
			this.rightPtrBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 13));
			this.rightPtrBtn.setRowHeight(10);
			this.rightPtrBtn.setText("RIGHT\nPOINT");
			this.rightPtrBtn.setTextColorForState(GraphicLib.RGB(255, 255, 255), GUIButton.States.DEFAULT);
			this.rightPtrBtn.setTextColorForState(GraphicLib.RGB(0, 58, 168), GUIButton.States.SELECTED);
			this.rightPtrBtn.setTextColorForState(GraphicLib.RGB(0, 58, 168), GUIButton.States.DISABLED);
			this.rightPtrBtn.setState(GUIButton.States.DEFAULT);
			this.rightPtrBtn.setVisible(false);
			this.rightPtrBtn.draw();
			Program.help.add(this.rightPtrBtn, "rightpoint");
		}
		/// <summary>
		/// Sets scroll and mode state first, then builds the hidden widgets. Nothing is linked to
		/// engine events until showComponents runs.
		/// </summary>
		public EditMidiForm2(GUIController gCtrl, Engine e) : base(gCtrl, e)
		{
			this.activeTracks = new List<int>();
			this.scrollOffset = 0;
			this.advancedMode = false;
			this.currentAdvacedEditTrack = -1;
			this.scrollStep = 6;
			this.initializeComponents();
		}
		/// <summary>
		/// Shows or hides the whole form. Both pointer buttons are reset and both note bar cursors
		/// lose focus, the popup is closed, and the advanced view is torn down with advancedMode
		/// cleared. Because of this, showing the form always starts in the basic view.
		/// </summary>
		private void setComponentsVisible(bool val)
		{
			this.backPanel.setVisible(val);
			this.backPanel.draw();
			this.noteGraphBar.setVisible(val);
			this.noteGraphBar.draw();
			this.noteGraphChLab.setVisible(val);
			this.noteGraphChLab.draw();
			this.leftPtrBtn.setVisible(val);
			this.leftPtrBtn.setState(GUIButton.States.DEFAULT);
			this.leftPtrBtn.draw();
			this.noteGraphBar.setFocusCursorStart(false);
			this.rightPtrBtn.setVisible(val);
			this.rightPtrBtn.setState(GUIButton.States.DEFAULT);
			this.rightPtrBtn.draw();
			this.noteGraphBar.setFocusCursorEnd(false);
			this.comboboxListBg.setVisible(false);
			this.comboboxList.setVisible(false);
			this.comboboxListBg.draw();
			this.comboboxList.draw();
			this.hideAdvancedComponents();
			this.advancedMode = false;
			if (val)
			{
				this.showBasicComponents();
				return;
			}
			this.hideBasicComponents();
		}
		/// <summary>
		/// Shows the effect rows, refreshes their values from the engine, and then fills the six
		/// track rows from activeTracks at the current scrollOffset.
		/// </summary>
		private void showBasicComponents()
		{
			this.effectReverbRow.Show();
			this.effectChorusRow.Show();
			this.updateEffectInfo();
			this.updateVisibleTrackInfo();
		}
		/// <summary>
		/// Hides every basic widget, including both scroll arrows and the note icon. It also closes
		/// any open popup so it cannot remain over the advanced view.
		/// </summary>
		private void hideBasicComponents()
		{
			this.effectReverbRow.Hide();
			this.effectChorusRow.Hide();
			for (int i = 0; i < this.visibleTrackRows.Length; i++)
			{
				this.visibleTrackRows[i].Hide();
			}
			this.scrollBtnDn.setVisible(false);
			this.scrollBtnDn.draw();
			this.scrollBtnUp.setVisible(false);
			this.scrollBtnUp.draw();
			this.trackNoteIcon.setVisible(false);
			this.trackNoteIcon.draw();
			this.closeComboBoxList();
		}
		/// <summary>
		/// All visibility flags are set first and the widgets are drawn afterwards. The four slider
		/// rows are not handled here: showAdvancedComponents and hideAdvancedComponents call their
		/// own Show and Hide.
		/// </summary>
		private void setAdvancedComponentsVisible(bool val)
		{
			this.advTitleLab.setVisible(val);
			this.advMuteBtn.setVisible(val);
			this.advSoloBtn.setVisible(val);
			this.advUndoBtn.setVisible(val);
			this.advInstrLab.setVisible(val);
			this.advInstrBtn.setVisible(val);
			this.advPrgLab.setVisible(val);
			this.advBankLab.setVisible(val);
			this.advChLab.setVisible(val);
			this.advVelocityLab.setVisible(val);
			this.advVelocityVal.setVisible(val);
			this.advVelocityBtn.setVisible(val);
			this.advTranspLab.setVisible(val);
			this.advTranspVal.setVisible(val);
			this.advTranspBtn.setVisible(val);
			this.advInsertLab.setVisible(val);
			this.advInsertVal.setVisible(val);
			this.advInsertBtn.setVisible(val);
			this.advTitleLab.draw();
			this.advMuteBtn.draw();
			this.advSoloBtn.draw();
			this.advUndoBtn.draw();
			this.advInstrLab.draw();
			this.advInstrBtn.draw();
			this.advPrgLab.draw();
			this.advBankLab.draw();
			this.advChLab.draw();
			this.advVelocityLab.draw();
			this.advVelocityVal.draw();
			this.advVelocityBtn.draw();
			this.advTranspLab.draw();
			this.advTranspVal.draw();
			this.advTranspBtn.draw();
			this.advInsertLab.draw();
			this.advInsertVal.draw();
			this.advInsertBtn.draw();
		}
		private void showAdvancedComponents()
		{
			this.setAdvancedComponentsVisible(true);
			this.advVolumeRow.Show();
			this.advPanPotRow.Show();
			this.advReverbRow.Show();
			this.advChorusRow.Show();
			// Handlers are linked only while the advanced view is shown. Hiding unlinks them, so
			// stray events from hidden advanced widgets cannot change a track.
			this.linkSongAdvancedEvents();
		}
		private void hideAdvancedComponents()
		{
			this.setAdvancedComponentsVisible(false);
			this.advVolumeRow.Hide();
			this.advPanPotRow.Hide();
			this.advReverbRow.Hide();
			this.advChorusRow.Hide();
			this.closeComboBoxList();
			this.unlinkSongAdvancedEvents();
			// Clears the GUI's active object so that a slider or list from the advanced view does
			// not keep focus after it is hidden.
			this.gui.setActiveGUIObj(null);
		}
		/// <summary>
		/// advancedMode and currentAdvacedEditTrack are set before the widgets switch.
		/// updateAdvancedTrackInfo then loads the track's values into the controls, and the note
		/// bar switches to the same track. The InPlay subscription lets a pending undo refresh the
		/// view once playback restarts.
		/// </summary>
		private void openAdvancedMode(int trackNum)
		{
			Program.helpForm.setWindow("edittrack");
			this.advancedMode = true;
			this.currentAdvacedEditTrack = trackNum;
			this.backPanel.setFrameNumber(1);
			this.backPanel.draw();
			this.hideBasicComponents();
			this.showAdvancedComponents();
			this.updateAdvancedTrackInfo(trackNum);
			this.drawNoteGraph(trackNum);
			this.engine.InPlay += new PlayHandler(this.engine_InPlay);
		}
		/// <summary>
		/// Reverses openAdvancedMode in the same order. It restores the basic help page and
		/// background frame, rebuilds the track rows from the current scrollOffset, and removes the
		/// InPlay handler added on open.
		/// </summary>
		private void closeAdvancedMode()
		{
			Program.helpForm.setWindow("editmidi1");
			this.advancedMode = false;
			this.currentAdvacedEditTrack = -1;
			this.backPanel.setFrameNumber(0);
			this.backPanel.draw();
			this.hideAdvancedComponents();
			this.showBasicComponents();
			this.engine.InPlay -= new PlayHandler(this.engine_InPlay);
		}
		/// <summary>
		/// Reassigns the shared main bar buttons for this screen: LIBRARY becomes EDIT LYRICS,
		/// MIXER becomes EDIT MARKER, CHORDS becomes EXIT EDIT, MENU becomes SAVE and ADD2ONTHEFLY
		/// becomes RESTORE. hideComponents makes the FX page and DELETE buttons visible again.
		/// </summary>
		protected override void showComponents()
		{
			base.showComponents();
			this.mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
			this.mainBarForm.ButtonSetState(virtualKey.KMIXER, GUIButton.States.DEFAULT);
			this.mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUIButton.States.SELECTED);
			this.mainBarForm.ButtonSetState(virtualKey.KMENU, GUIButton.States.DEFAULT);
			this.mainBarForm.ButtonSetState(virtualKey.KDELETE, GUIButton.States.DEFAULT);
			this.mainBarForm.ButtonSetState(virtualKey.KSEL_FX_PAGE, GUIButton.States.DISABLED);
			this.mainBarForm.setButtonTitle(virtualKey.KLIBRARY, "EDIT\nLYRICS");
			this.mainBarForm.setButtonTitle(virtualKey.KMIXER, "EDIT\nMARKER");
			this.mainBarForm.setButtonTitle(virtualKey.KCHORDS, "EXIT\nEDIT");
			this.mainBarForm.setButtonTitle(virtualKey.KMENU, "SAVE");
			this.mainBarForm.setButtonTitle(virtualKey.KADD2ONTHEFLY, "RESTORE");
			this.mainBarForm.Show();
			this.mainBarForm.setButtonVisible(virtualKey.KSEL_FX_PAGE, false);
			this.mainBarForm.setButtonVisible(virtualKey.KDELETE, false);
			// RESTORE is enabled only when a .bak copy of the playing file exists next to it. That
			// copy is created by the first successful saveFile.
			if (File.Exists(this.engine.playPath + ".bak"))
			{
				this.mainBarForm.ButtonSetState(virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
			}
			else
			{
				this.mainBarForm.ButtonSetState(virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
			}
			this.mainBarForm.KeyHit += new touchEventHandler(this.mainBarForm_KeyHit);
			this.headerForm.setEditMode(true);
			// scrollOffset is reset and activeTracks rebuilt before setComponentsVisible, because
			// showing the basic view fills the rows from both.
			this.scrollOffset = 0;
			this.fillActiveTrackList();
			this.setComponentsVisible(true);
			this.linkSongBasicEvents();
			if (this.engine != null)
			{
				// The note bar spans bar 0 to TotalBars, and both cursors start at the ends. With
				// no loop set, the range is therefore the whole song.
				this.noteGraphBar.setMinValue(0);
				this.noteGraphBar.setMaxValue(this.engine.currentMidiInfo.TotalBars);
				this.noteGraphBar.setCursorStartValue(0);
				this.noteGraphBar.setCursorEndValue(this.engine.currentMidiInfo.TotalBars);
			}
			// The note bar opens on the first in-use track. If the song has no in-use tracks, it
			// stays as it was.
			if (this.activeTracks.Count > 0)
			{
				this.drawNoteGraph(this.activeTracks[0]);
				this.drawNoteGraphIcon(this.activeTracks[0]);
			}
			this.scrollBtnDn.enableMouseDownEvent();
			this.scrollBtnDn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.scrollBtnDn_OnMouseDown);
			this.scrollBtnUp.enableMouseDownEvent();
			this.scrollBtnUp.OnMouseDown += new GUIBase.MouseDownEventHandler(this.scrollBtnUp_OnMouseDown);
			this.comboboxList.enableMouseDownEvent();
			this.comboboxList.OnMouseDown += new GUIBase.MouseDownEventHandler(this.comboboxList_OnMouseDown);
			this.comboboxList.OnFocusChanged += new GUIBase.FocusChangedEventHandler(this.comboboxList_OnFocusChanged);
			this.leftPtrBtn.enableMouseDownEvent();
			this.leftPtrBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.leftPtrBtn_OnMouseDown);
			this.rightPtrBtn.enableMouseDownEvent();
			this.rightPtrBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.rightPtrBtn_OnMouseDown);
			this.engine.ReloadAtStop = true;
			// Takes the baseline snapshot after the form is set up, so isEditParamModified reports
			// only changes made while this screen is open.
			this.setUnmodMidiParam();
			Program.helpForm.setWindow("editmidi1");
			this.mainBarForm.setHelpButton1("editlyricsbtn");
			this.mainBarForm.setHelpButton2("editmarkerbtn");
			this.mainBarForm.setHelpButton3("exitedit");
			this.mainBarForm.setHelpButton4("restore");
			this.mainBarForm.setHelpButton5("savemidi");
		}
		/// <summary>
		/// If any compared value differs from the snapshot, the user is asked to save before the
		/// form goes away. saveFile shows its own yes/no box. Afterwards, handlers are unlinked,
		/// loop mode is turned off, and the header's bar label is unlocked.
		/// </summary>
		protected override void hideComponents()
		{
			if (this.isEditParamModified())
			{
				this.saveFile();
			}
			base.hideComponents();
			this.mainBarForm.setButtonVisible(virtualKey.KSEL_FX_PAGE, true);
			this.mainBarForm.setButtonVisible(virtualKey.KDELETE, true);
			this.mainBarForm.KeyHit -= new touchEventHandler(this.mainBarForm_KeyHit);
			this.unlinkSongBasicEvents();
			this.scrollBtnDn.disableMouseDownEvent();
			this.scrollBtnDn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.scrollBtnDn_OnMouseDown);
			this.scrollBtnUp.disableMouseDownEvent();
			this.scrollBtnUp.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.scrollBtnUp_OnMouseDown);
			this.comboboxList.disableMouseDownEvent();
			this.comboboxList.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.comboboxList_OnMouseDown);
			this.comboboxList.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(this.comboboxList_OnFocusChanged);
			this.leftPtrBtn.disableMouseDownEvent();
			this.leftPtrBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.leftPtrBtn_OnMouseDown);
			this.rightPtrBtn.disableMouseDownEvent();
			this.rightPtrBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.rightPtrBtn_OnMouseDown);
			this.setComponentsVisible(false);
			this.headerForm.setEditMode(false);
			this.engine.DisableLoopMode();
			this.headerForm.lockBarBeatLab(false);
			this.noteGraphBar.setFocusCursorEnd(false);
			this.noteGraphBar.setFocusCursorStart(false);
		}
		private void linkSongBasicEvents()
		{
			// The effect name label and its arrow are both linked to the same handler. Tapping
			// either opens the list, and tapping either again while it is open closes it.
			this.effectReverbRow.effectName.enableMouseDownEvent();
			this.effectReverbRow.effectName.OnMouseDown += new GUIBase.MouseDownEventHandler(this.effectReverbNameBtn_OnMouseDown);
			this.effectChorusRow.effectName.enableMouseDownEvent();
			this.effectChorusRow.effectName.OnMouseDown += new GUIBase.MouseDownEventHandler(this.effectChorusNameBtn_OnMouseDown);
			this.effectReverbRow.effectNameBtn.enableMouseDownEvent();
			this.effectReverbRow.effectNameBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.effectReverbNameBtn_OnMouseDown);
			this.effectChorusRow.effectNameBtn.enableMouseDownEvent();
			this.effectChorusRow.effectNameBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.effectChorusNameBtn_OnMouseDown);
			this.effectReverbRow.effectVolSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(this.effectVolSlider_OnCursorMoving);
			this.effectChorusRow.effectVolSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(this.effectVolSlider_OnCursorMoving);
			// Every row gets the same handlers. Each handler finds its row again through
			// getGuiTrackIndex(sender).
			for (int i = 0; i < this.visibleTrackRows.Length; i++)
			{
				this.visibleTrackRows[i].trackMuteBtn.enableMouseDownEvent();
				this.visibleTrackRows[i].trackMuteBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.trackMuteBtn_OnMouseDown);
				this.visibleTrackRows[i].trackSoloBtn.enableMouseDownEvent();
				this.visibleTrackRows[i].trackSoloBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.trackSoloBtn_OnMouseDown);
				this.visibleTrackRows[i].trackPlusBtn.enableMouseDownEvent();
				this.visibleTrackRows[i].trackPlusBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.trackPlusBtn_OnMouseDown);
				this.visibleTrackRows[i].trackVolSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(this.trackVolSlider_OnCursorMoving);
				this.visibleTrackRows[i].trackVolSlider.OnFocusChanged += new GUIBase.FocusChangedEventHandler(this.trackVolSlider_OnFocusChanged);
				this.visibleTrackRows[i].trackInstrName.enableMouseDownEvent();
				this.visibleTrackRows[i].trackInstrName.OnMouseDown += new GUIBase.MouseDownEventHandler(this.trackInstrName_OnMouseDown);
			}
		}
		private void unlinkSongBasicEvents()
		{
			this.effectReverbRow.effectName.disableMouseDownEvent();
			this.effectReverbRow.effectName.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.effectReverbNameBtn_OnMouseDown);
			this.effectChorusRow.effectName.disableMouseDownEvent();
			this.effectChorusRow.effectName.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.effectChorusNameBtn_OnMouseDown);
			this.effectReverbRow.effectNameBtn.disableMouseDownEvent();
			this.effectReverbRow.effectNameBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.effectReverbNameBtn_OnMouseDown);
			this.effectChorusRow.effectNameBtn.disableMouseDownEvent();
			this.effectChorusRow.effectNameBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.effectChorusNameBtn_OnMouseDown);
			this.effectReverbRow.effectVolSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(this.effectVolSlider_OnCursorMoving);
			this.effectChorusRow.effectVolSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(this.effectVolSlider_OnCursorMoving);
			for (int i = 0; i < this.visibleTrackRows.Length; i++)
			{
				this.visibleTrackRows[i].trackMuteBtn.disableMouseDownEvent();
				this.visibleTrackRows[i].trackMuteBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.trackMuteBtn_OnMouseDown);
				this.visibleTrackRows[i].trackSoloBtn.disableMouseDownEvent();
				this.visibleTrackRows[i].trackSoloBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.trackSoloBtn_OnMouseDown);
				this.visibleTrackRows[i].trackPlusBtn.disableMouseDownEvent();
				this.visibleTrackRows[i].trackPlusBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.trackPlusBtn_OnMouseDown);
				this.visibleTrackRows[i].trackVolSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(this.trackVolSlider_OnCursorMoving);
				this.visibleTrackRows[i].trackInstrName.disableMouseDownEvent();
				this.visibleTrackRows[i].trackInstrName.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.trackInstrName_OnMouseDown);
			}
		}
		private void linkSongAdvancedEvents()
		{
			// All four parameter sliders share one handler, which tells them apart by comparing
			// sender.
			this.advVolumeRow.paramSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(this.advParamSlider_OnCursorMoving);
			this.advPanPotRow.paramSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(this.advParamSlider_OnCursorMoving);
			this.advReverbRow.paramSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(this.advParamSlider_OnCursorMoving);
			this.advChorusRow.paramSlider.OnCursorMoving += new GUIHorizontalSlider.CursorMovingEventHandler(this.advParamSlider_OnCursorMoving);
			this.advMuteBtn.enableMouseDownEvent();
			this.advMuteBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.advMuteBtn_OnMouseDown);
			this.advSoloBtn.enableMouseDownEvent();
			this.advSoloBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.advSoloBtn_OnMouseDown);
			this.advInsertBtn.enableMouseDownEvent();
			this.advInsertBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.advInsertBtn_OnMouseDown);
			this.advInstrBtn.enableMouseDownEvent();
			this.advInstrBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.advInstrBtn_OnMouseDown);
			this.advTranspBtn.enableMouseDownEvent();
			this.advTranspBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.advTranspBtn_OnMouseDown);
			this.advVelocityBtn.enableMouseDownEvent();
			this.advVelocityBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.advVelocityBtn_OnMouseDown);
			// The value labels for velocity, transpose and insert open the same lists as their
			// arrows, so either one can be tapped.
			this.advVelocityVal.enableMouseDownEvent();
			this.advVelocityVal.OnMouseDown += new GUIBase.MouseDownEventHandler(this.advVelocityBtn_OnMouseDown);
			this.advTranspVal.enableMouseDownEvent();
			this.advTranspVal.OnMouseDown += new GUIBase.MouseDownEventHandler(this.advTranspBtn_OnMouseDown);
			this.advInsertVal.enableMouseDownEvent();
			this.advInsertVal.OnMouseDown += new GUIBase.MouseDownEventHandler(this.advInsertBtn_OnMouseDown);
			this.advUndoBtn.enableMouseDownEvent();
			this.advUndoBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.advUndoBtn_OnMouseDown);
		}
		private void unlinkSongAdvancedEvents()
		{
			this.advVolumeRow.paramSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(this.advParamSlider_OnCursorMoving);
			this.advPanPotRow.paramSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(this.advParamSlider_OnCursorMoving);
			this.advReverbRow.paramSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(this.advParamSlider_OnCursorMoving);
			this.advChorusRow.paramSlider.OnCursorMoving -= new GUIHorizontalSlider.CursorMovingEventHandler(this.advParamSlider_OnCursorMoving);
			this.advMuteBtn.disableMouseDownEvent();
			this.advMuteBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.advMuteBtn_OnMouseDown);
			this.advSoloBtn.disableMouseDownEvent();
			this.advSoloBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.advSoloBtn_OnMouseDown);
			this.advInsertBtn.disableMouseDownEvent();
			this.advInsertBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.advInsertBtn_OnMouseDown);
			this.advInstrBtn.disableMouseDownEvent();
			this.advInstrBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.advInstrBtn_OnMouseDown);
			this.advTranspBtn.disableMouseDownEvent();
			this.advTranspBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.advTranspBtn_OnMouseDown);
			this.advVelocityBtn.disableMouseDownEvent();
			this.advVelocityBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.advVelocityBtn_OnMouseDown);
			this.advVelocityVal.disableMouseDownEvent();
			this.advVelocityVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.advVelocityBtn_OnMouseDown);
			this.advTranspVal.disableMouseDownEvent();
			this.advTranspVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.advTranspBtn_OnMouseDown);
			this.advInsertVal.disableMouseDownEvent();
			this.advInsertVal.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.advInsertBtn_OnMouseDown);
			this.advUndoBtn.disableMouseDownEvent();
			this.advUndoBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.advUndoBtn_OnMouseDown);
		}
		/// <summary>
		/// Returns true only when the engine, its parameter set, the track array and the track
		/// entry at midiTrack all exist and the index is in range. Handlers call it before indexing
		/// track[] with a track number that may be -1 or stale.
		/// </summary>
		private bool assertMidiTrack(int midiTrack)
		{
			return this.engine != null && this.engine.midiParameters != null && this.engine.midiParameters.track != null && midiTrack >= 0 && midiTrack < this.engine.midiParameters.track.Length && this.engine.midiParameters.track[midiTrack] != null;
		}
		/// <summary>
		/// Writes the moved value to the open track and sends it to the engine. The value label is
		/// then updated. Nothing happens outside the advanced view or without a valid track.
		/// </summary>
		private void advParamSlider_OnCursorMoving(object sender, int value)
		{
			if (this.advancedMode && this.assertMidiTrack(this.currentAdvacedEditTrack))
			{
				if (sender == this.advVolumeRow.paramSlider)
				{
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].Volume = value;
					this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Volume, value);
					this.advVolumeRow.paramVal.setText(value.ToString());
					this.advVolumeRow.paramVal.draw();
					return;
				}
				if (sender == this.advPanPotRow.paramSlider)
				{
					// The slider value is shifted by 64 before it is stored and sent. For example,
					// slider -64 becomes 0, 0 becomes 64, and 63 becomes 127.
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].Pan = value + 64;
					this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Pan, value + 64);
					this.advPanPotRow.paramVal.setText(value.ToString());
					this.advPanPotRow.paramVal.draw();
					return;
				}
				if (sender == this.advReverbRow.paramSlider)
				{
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].Reverb = value;
					this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Reverb, value);
					this.advReverbRow.paramVal.setText(value.ToString());
					this.advReverbRow.paramVal.draw();
					return;
				}
				if (sender == this.advChorusRow.paramSlider)
				{
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].Chorus = value;
					this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Chorus, value);
					this.advChorusRow.paramVal.setText(value.ToString());
					this.advChorusRow.paramVal.draw();
				}
			}
		}
		/// <summary>
		/// Tapping a track's name switches the note bar to that track and highlights its row.
		/// getActiveTrackIndex turns the row into a MIDI track through scrollOffset.
		/// </summary>
		private void trackInstrName_OnMouseDown(object sender, int x, int y)
		{
			int guiTrackIndex = this.getGuiTrackIndex(sender);
			if (guiTrackIndex >= 0)
			{
				int activeTrackIndex = this.getActiveTrackIndex(guiTrackIndex);
				if (activeTrackIndex >= 0)
				{
					this.drawNoteGraph(activeTrackIndex);
					this.drawNoteGraphIcon(activeTrackIndex);
				}
			}
		}
		/// <summary>
		/// Only gaining focus matters. Touching a volume slider switches the note bar to the same
		/// track, just as tapping its name does.
		/// </summary>
		private void trackVolSlider_OnFocusChanged(object sender, bool focus)
		{
			if (focus)
			{
				int guiTrackIndex = this.getGuiTrackIndex(sender);
				if (guiTrackIndex >= 0)
				{
					int activeTrackIndex = this.getActiveTrackIndex(guiTrackIndex);
					if (activeTrackIndex >= 0)
					{
						this.drawNoteGraph(activeTrackIndex);
						this.drawNoteGraphIcon(activeTrackIndex);
					}
				}
			}
		}
		/// <summary>
		/// Sets the track's volume from a basic view row slider and sends it to the engine. The
		/// number beside the slider is updated too.
		/// </summary>
		private void trackVolSlider_OnCursorMoving(object sender, int value)
		{
			if (!this.advancedMode)
			{
				int guiTrackIndex = this.getGuiTrackIndex(sender);
				if (guiTrackIndex >= 0)
				{
					int activeTrackIndex = this.getActiveTrackIndex(guiTrackIndex);
					if (activeTrackIndex >= 0)
					{
						this.engine.midiParameters.track[activeTrackIndex].Volume = value;
						this.engine.SendMidiParameter(activeTrackIndex, MidiTrackSettingsParameters.Volume, value);
						this.visibleTrackRows[guiTrackIndex].trackVolLab.setText(value.ToString());
						this.visibleTrackRows[guiTrackIndex].trackVolLab.draw();
					}
				}
			}
		}
		/// <summary>
		/// The master effect levels are written to engine properties only. Unlike the track
		/// controls, no SendMidiParameter call is made here.
		/// </summary>
		private void effectVolSlider_OnCursorMoving(object sender, int value)
		{
			if (!this.advancedMode)
			{
				if (sender == this.effectReverbRow.effectVolSlider)
				{
					this.engine.MidiEfxRevMasterVol = value;
					this.effectReverbRow.effectVolLab.setText(value.ToString());
					this.effectReverbRow.effectVolLab.draw();
					return;
				}
				if (sender == this.effectChorusRow.effectVolSlider)
				{
					this.engine.MidiEfxChoMasterVol = value;
					this.effectChorusRow.effectVolLab.setText(value.ToString());
					this.effectChorusRow.effectVolLab.draw();
				}
			}
		}
		private void scrollBtnUp_OnMouseDown(object sender, int x, int y)
		{
			this.scrollUp();
		}
		private void scrollBtnDn_OnMouseDown(object sender, int x, int y)
		{
			this.scrollDown();
		}
		/// <summary>
		/// Solo toggles between SOLO and PLAY. MuteSolo is a single field, so turning solo on also
		/// clears mute, and the mute button is reset to match. The status values sent are 0 for
		/// PLAY, 1 for MUTE and 2 for SOLO.
		/// </summary>
		private void trackSoloBtn_OnMouseDown(object sender, int x, int y)
		{
			int guiTrackIndex = this.getGuiTrackIndex(sender);
			if (guiTrackIndex >= 0)
			{
				int activeTrackIndex = this.getActiveTrackIndex(guiTrackIndex);
				if (activeTrackIndex >= 0)
				{
					if (this.engine.midiParameters.track[activeTrackIndex].MuteSolo == PlayStatus.SOLO)
					{
						this.engine.midiParameters.track[activeTrackIndex].MuteSolo = PlayStatus.PLAY;
						this.engine.SendMidiParameter(activeTrackIndex, MidiTrackSettingsParameters.Status, 0);
						this.visibleTrackRows[guiTrackIndex].trackSoloBtn.setState(GUIButton.States.DEFAULT);
						this.visibleTrackRows[guiTrackIndex].trackMuteBtn.setState(GUIButton.States.DEFAULT);
						this.visibleTrackRows[guiTrackIndex].trackSoloBtn.draw();
						this.visibleTrackRows[guiTrackIndex].trackMuteBtn.draw();
						return;
					}
					this.engine.midiParameters.track[activeTrackIndex].MuteSolo = PlayStatus.SOLO;
					this.engine.SendMidiParameter(activeTrackIndex, MidiTrackSettingsParameters.Status, 2);
					this.visibleTrackRows[guiTrackIndex].trackSoloBtn.setState(GUIButton.States.SELECTED);
					this.visibleTrackRows[guiTrackIndex].trackMuteBtn.setState(GUIButton.States.DEFAULT);
					this.visibleTrackRows[guiTrackIndex].trackSoloBtn.draw();
					this.visibleTrackRows[guiTrackIndex].trackMuteBtn.draw();
				}
			}
		}
		/// <summary>
		/// This mirrors the solo handler: it toggles between MUTE and PLAY and always deselects the
		/// row's solo button.
		/// </summary>
		private void trackMuteBtn_OnMouseDown(object sender, int x, int y)
		{
			int guiTrackIndex = this.getGuiTrackIndex(sender);
			if (guiTrackIndex >= 0)
			{
				int activeTrackIndex = this.getActiveTrackIndex(guiTrackIndex);
				if (activeTrackIndex >= 0)
				{
					if (this.engine.midiParameters.track[activeTrackIndex].MuteSolo == PlayStatus.MUTE)
					{
						this.engine.midiParameters.track[activeTrackIndex].MuteSolo = PlayStatus.PLAY;
						this.engine.SendMidiParameter(activeTrackIndex, MidiTrackSettingsParameters.Status, 0);
						this.visibleTrackRows[guiTrackIndex].trackSoloBtn.setState(GUIButton.States.DEFAULT);
						this.visibleTrackRows[guiTrackIndex].trackMuteBtn.setState(GUIButton.States.DEFAULT);
						this.visibleTrackRows[guiTrackIndex].trackSoloBtn.draw();
						this.visibleTrackRows[guiTrackIndex].trackMuteBtn.draw();
						return;
					}
					this.engine.midiParameters.track[activeTrackIndex].MuteSolo = PlayStatus.MUTE;
					this.engine.SendMidiParameter(activeTrackIndex, MidiTrackSettingsParameters.Status, 1);
					this.visibleTrackRows[guiTrackIndex].trackSoloBtn.setState(GUIButton.States.DEFAULT);
					this.visibleTrackRows[guiTrackIndex].trackMuteBtn.setState(GUIButton.States.SELECTED);
					this.visibleTrackRows[guiTrackIndex].trackSoloBtn.draw();
					this.visibleTrackRows[guiTrackIndex].trackMuteBtn.draw();
				}
			}
		}
		/// <summary>
		/// This is the same toggle as the row mute button, applied to currentAdvacedEditTrack with
		/// the advanced view's MUTE and SOLO buttons.
		/// </summary>
		private void advMuteBtn_OnMouseDown(object sender, int x, int y)
		{
			if (this.assertMidiTrack(this.currentAdvacedEditTrack))
			{
				if (this.engine.midiParameters.track[this.currentAdvacedEditTrack].MuteSolo == PlayStatus.MUTE)
				{
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].MuteSolo = PlayStatus.PLAY;
					this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Status, 0);
					this.advSoloBtn.setState(GUIButton.States.DEFAULT);
					this.advMuteBtn.setState(GUIButton.States.DEFAULT);
					this.advSoloBtn.draw();
					this.advMuteBtn.draw();
					return;
				}
				this.engine.midiParameters.track[this.currentAdvacedEditTrack].MuteSolo = PlayStatus.MUTE;
				this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Status, 1);
				this.advSoloBtn.setState(GUIButton.States.DEFAULT);
				this.advMuteBtn.setState(GUIButton.States.SELECTED);
				this.advSoloBtn.draw();
				this.advMuteBtn.draw();
			}
		}
		private void advSoloBtn_OnMouseDown(object sender, int x, int y)
		{
			if (this.assertMidiTrack(this.currentAdvacedEditTrack))
			{
				if (this.engine.midiParameters.track[this.currentAdvacedEditTrack].MuteSolo == PlayStatus.SOLO)
				{
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].MuteSolo = PlayStatus.PLAY;
					this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Status, 0);
					this.advSoloBtn.setState(GUIButton.States.DEFAULT);
					this.advMuteBtn.setState(GUIButton.States.DEFAULT);
					this.advSoloBtn.draw();
					this.advMuteBtn.draw();
					return;
				}
				this.engine.midiParameters.track[this.currentAdvacedEditTrack].MuteSolo = PlayStatus.SOLO;
				this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Status, 2);
				this.advSoloBtn.setState(GUIButton.States.SELECTED);
				this.advMuteBtn.setState(GUIButton.States.DEFAULT);
				this.advSoloBtn.draw();
				this.advMuteBtn.draw();
			}
		}
		private void trackPlusBtn_OnMouseDown(object sender, int x, int y)
		{
			int guiTrackIndex = this.getGuiTrackIndex(sender);
			if (guiTrackIndex >= 0)
			{
				int activeTrackIndex = this.getActiveTrackIndex(guiTrackIndex);
				if (activeTrackIndex >= 0)
				{
					this.openAdvancedMode(activeTrackIndex);
				}
			}
		}
		/// <summary>
		/// The body is empty, so the base form's action for this key does not run on this screen.
		/// </summary>
		protected override void keyDjPressed()
		{
		}
		/// <summary>
		/// Stop only pauses here, and only while playing. Play then resumes from the same place
		/// through DoContinue.
		/// </summary>
		protected override void keyStopPressed()
		{
			if (this.engine.isPlaying)
			{
				this.engine.DoPause();
			}
		}
		/// <summary>
		/// A paused song resumes without touching the loop. A fresh play cancels any loop and puts
		/// both cursors back to the whole song before the base play runs.
		/// </summary>
		protected override void keyPlayPressed()
		{
			if (this.engine.isPause)
			{
				this.engine.DoContinue();
				return;
			}
			if (this.engine.LoopMode)
			{
				this.engine.DisableLoopMode();
				this.noteGraphBar.setCursorStartValue(0);
				this.noteGraphBar.setCursorEndValue(this.engine.currentMidiInfo.TotalBars);
			}
			base.keyPlayPressed();
		}
		/// <summary>
		/// Loads every advanced control from the stored track: mute/solo state, instrument name,
		/// program, bank and channel labels, the four sliders, and velocity, transpose and insert
		/// names. An invalid track number leaves the view unchanged.
		/// </summary>
		private void updateAdvancedTrackInfo(int trackNum)
		{
			if (this.assertMidiTrack(trackNum))
			{
				Track track = this.engine.midiParameters.track[trackNum];
				if (track.MuteSolo == PlayStatus.SOLO)
				{
					this.advSoloBtn.setState(GUIButton.States.SELECTED);
					this.advSoloBtn.draw();
				}
				else
				{
					this.advSoloBtn.setState(GUIButton.States.DEFAULT);
					this.advSoloBtn.draw();
				}
				if (track.MuteSolo == PlayStatus.MUTE)
				{
					this.advMuteBtn.setState(GUIButton.States.SELECTED);
					this.advMuteBtn.draw();
				}
				else
				{
					this.advMuteBtn.setState(GUIButton.States.DEFAULT);
					this.advMuteBtn.draw();
				}
				// Setup.harmMidiTrack is compared after subtracting 1, so it counts tracks from 1.
				// When it names this track, "(Harmonizer)" is added to the instrument name.
				if ((int)(Setup.harmMidiTrack - 1) == trackNum)
				{
					this.advInstrLab.setText(this.engine.midiParameters.GetInstrumentName(trackNum).ToUpper() + " (Harmonizer)");
				}
				else
				{
					this.advInstrLab.setText(this.engine.midiParameters.GetInstrumentName(trackNum).ToUpper());
				}
				this.advInstrLab.draw();
				// The program number is shown 1-based, so PrgCh 0 shows as "PRG 1". The bank is
				// shown as stored, and the channel is trackNum+1.
				this.advPrgLab.setText(string.Format("PRG {0}", (int)(track.PrgCh + 1)));
				this.advPrgLab.draw();
				this.advBankLab.setText(string.Format("BNK {0}", track.Bank));
				this.advBankLab.draw();
				this.advChLab.setText(string.Format("CH {0}", trackNum + 1));
				this.advChLab.draw();
				this.advVolumeRow.paramSlider.setCurrentValue((int)track.Volume);
				// This is the reverse of the pan handler: a stored Pan of 64 puts the slider at 0.
				this.advPanPotRow.paramSlider.setCurrentValue(track.Pan - 64);
				this.advReverbRow.paramSlider.setCurrentValue((int)track.Reverb);
				this.advChorusRow.paramSlider.setCurrentValue((int)track.Chorus);
				this.advVelocityVal.setText(this.engine.midiParameters.GetVelocityName(trackNum));
				this.advVelocityVal.draw();
				// This format gives "+5" for 5, "-3" for -3 and "0" for zero. The transpose list
				// uses the same format.
				this.advTranspVal.setText(string.Format("{0:+0;-0;0}", track.Transpose));
				this.advTranspVal.draw();
				this.advInsertVal.setText(this.engine.midiParameters.GetInsertName(trackNum));
				this.advInsertVal.draw();
			}
		}
		/// <summary>
		/// Copies the engine's master reverb and chorus type names and levels into the two effect
		/// rows. It does nothing if the song has no parameter set.
		/// </summary>
		private void updateEffectInfo()
		{
			if (this.engine.midiParameters != null)
			{
				this.effectReverbRow.effectName.setText(MidiEditor.GetEffectReverbName((int)this.engine.MidiEfxRevType));
				this.effectChorusRow.effectName.setText(MidiEditor.GetEffectChorusName((int)this.engine.MidiEfxChoType));
				this.effectReverbRow.effectName.draw();
				this.effectChorusRow.effectName.draw();
				this.effectReverbRow.effectVolLab.setText(string.Format("{0}", (int)this.engine.MidiEfxRevMasterVol));
				this.effectReverbRow.effectVolLab.draw();
				this.effectChorusRow.effectVolLab.setText(string.Format("{0}", (int)this.engine.MidiEfxChoMasterVol));
				this.effectChorusRow.effectVolLab.draw();
				this.effectReverbRow.effectVolSlider.setCurrentValue((int)this.engine.MidiEfxRevMasterVol);
				this.effectChorusRow.effectVolSlider.setCurrentValue((int)this.engine.MidiEfxChoMasterVol);
			}
		}
		/// <summary>
		/// Finds which of the six rows owns the sender by checking each of that row's widgets. It
		/// returns the row index 0 to 5, or -1 if no row matches.
		/// </summary>
		private int getGuiTrackIndex(object sender)
		{
			int i;
			for (i = 0; i < this.visibleTrackRows.Length; i++)
			{
				if (sender == this.visibleTrackRows[i].trackPlusBtn || sender == this.visibleTrackRows[i].trackMuteBtn || sender == this.visibleTrackRows[i].trackSoloBtn || sender == this.visibleTrackRows[i].trackVolSlider || sender == this.visibleTrackRows[i].trackInstrName || sender == this.visibleTrackRows[i].trackNum || sender == this.visibleTrackRows[i].trackVolLab || sender == this.visibleTrackRows[i].trackBg)
				{
					break;
				}
			}
			if (i < this.visibleTrackRows.Length)
			{
				return i;
			}
			return -1;
		}
		/// <summary>
		/// Maps a screen row to a MIDI track. For example, with scrollOffset 6, row 2 reads
		/// activeTracks[8]. It returns -1 past the end of the list or for an invalid track.
		/// </summary>
		private int getActiveTrackIndex(int pos)
		{
			int num = this.scrollOffset + pos;
			if (num >= 0 && num < this.activeTracks.Count)
			{
				int num2 = this.activeTracks[num];
				if (this.assertMidiTrack(num2))
				{
					return num2;
				}
			}
			return -1;
		}
		/// <summary>
		/// This works only in the basic view. The GUI's active object is cleared before the rows
		/// are reassigned, and the offset is clamped at 0. For example, going up from 6 gives 0,
		/// and going up from 0 stays at 0.
		/// </summary>
		private void scrollUp()
		{
			if (!this.advancedMode)
			{
				this.gui.setActiveGUIObj(null);
				this.scrollOffset -= this.scrollStep;
				if (this.scrollOffset < 0)
				{
					this.scrollOffset = 0;
				}
				this.updateVisibleTrackInfo();
			}
		}
		/// <summary>
		/// Scrolls only when another page exists. For example, with 14 active tracks the offset
		/// goes from 0 to 6 to 12. At 12, 12+6 is not less than 14, so it stops; rows 0 and 1 then
		/// show entries 12 and 13.
		/// </summary>
		private void scrollDown()
		{
			if (!this.advancedMode && this.scrollOffset + this.scrollStep < this.activeTracks.Count)
			{
				this.gui.setActiveGUIObj(null);
				this.scrollOffset += this.scrollStep;
				if (this.scrollOffset >= this.activeTracks.Count)
				{
					this.scrollOffset = this.activeTracks.Count / this.scrollStep * this.scrollStep;
				}
				this.updateVisibleTrackInfo();
			}
		}
		/// <summary>
		/// Rebuilds the list from scratch with each valid track that has InUse set. For example, if
		/// tracks 0, 1 and 9 are in use, the list is [0, 1, 9], and the third row is labelled "10".
		/// </summary>
		private void fillActiveTrackList()
		{
			this.activeTracks.Clear();
			if (this.engine.midiParameters != null && this.engine.midiParameters.track != null)
			{
				for (int i = 0; i < this.engine.midiParameters.track.Length; i++)
				{
					if (this.assertMidiTrack(i) && this.engine.midiParameters.track[i].InUse)
					{
						this.activeTracks.Add(i);
					}
				}
			}
		}
		/// <summary>
		/// Fills each row that has a track and hides the rest. Each scroll arrow is shown only when
		/// there is something in that direction. The note bar and its icon are then redrawn for
		/// currNoteGraphTrack, so the highlight follows its row, or disappears when that row
		/// scrolls away.
		/// </summary>
		private void updateVisibleTrackInfo()
		{
			if (this.engine.midiParameters != null)
			{
				for (int i = 0; i < this.visibleTrackRows.Length; i++)
				{
					int num = this.scrollOffset + i;
					if (num < this.activeTracks.Count)
					{
						this.visibleTrackRows[i].Show();
						this.updateTrackInfo(this.visibleTrackRows[i], this.activeTracks[num]);
					}
					else
					{
						this.visibleTrackRows[i].Hide();
					}
				}
				this.scrollBtnUp.setVisible(this.scrollOffset > 0);
				this.scrollBtnUp.draw();
				this.scrollBtnDn.setVisible(this.scrollOffset + this.scrollStep < this.activeTracks.Count);
				this.scrollBtnDn.draw();
				this.drawNoteGraph(this.currNoteGraphTrack);
				this.drawNoteGraphIcon(this.currNoteGraphTrack);
				return;
			}
			this.scrollBtnUp.setVisible(false);
			this.scrollBtnUp.draw();
			this.scrollBtnDn.setVisible(false);
			this.scrollBtnDn.draw();
		}
		/// <summary>
		/// Loads one row from the stored track: the 1-based two-digit number, the instrument name,
		/// the volume label and slider, and the mute/solo buttons.
		/// </summary>
		private void updateTrackInfo(EditMidiForm2.GUISongTrackRow trackRow, int midiCh)
		{
			if (this.assertMidiTrack(midiCh))
			{
				Track track = this.engine.midiParameters.track[midiCh];
				trackRow.trackNum.setText(string.Format("{0:00}", midiCh + 1));
				trackRow.trackNum.draw();
				trackRow.trackInstrName.setText(this.engine.midiParameters.GetInstrumentName(midiCh));
				trackRow.trackInstrName.draw();
				trackRow.trackVolLab.setText(string.Format("{0}", track.Volume));
				trackRow.trackVolLab.draw();
				trackRow.trackVolSlider.setCurrentValue((int)track.Volume);
				if (track.MuteSolo == PlayStatus.SOLO)
				{
					trackRow.trackSoloBtn.setState(GUIButton.States.SELECTED);
					trackRow.trackSoloBtn.draw();
				}
				else
				{
					trackRow.trackSoloBtn.setState(GUIButton.States.DEFAULT);
					trackRow.trackSoloBtn.draw();
				}
				if (track.MuteSolo == PlayStatus.MUTE)
				{
					trackRow.trackMuteBtn.setState(GUIButton.States.SELECTED);
					trackRow.trackMuteBtn.draw();
					return;
				}
				trackRow.trackMuteBtn.setState(GUIButton.States.DEFAULT);
				trackRow.trackMuteBtn.draw();
			}
		}
		/// <summary>
		/// Handles the reassigned main bar keys. Lyrics and marker editing are refused for .MF3,
		/// .MF4 and .MF5 files. Save and Restore run in place, and EXIT either leaves the advanced
		/// view or returns to the main form.
		/// </summary>
		protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
		{
			string value = "";
			switch (e.Code)
			{
			case virtualKey.KLIBRARY:
				// Path.GetExtension keeps the leading dot, and ToUpper makes the comparison ignore
				// case, so "song.mf3" also matches ".MF3".
				value = Path.GetExtension(this.engine.playPath).ToUpper();
				if (value == ".MF3" || value == ".MF4" || value == ".MF5")
				{
					this.messageBox.ShowModal("Warning", "Unable to edit lyrics for MF3, MF4 and MF5 files", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
					return;
				}
				this.mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUIButton.States.SELECTED);
				this.Hide();
				Program.showEditTextForm();
				return;
			case virtualKey.KMENU:
				this.mainBarForm.ButtonSetState(virtualKey.KMENU, GUIButton.States.SELECTED);
				this.saveFile();
				this.mainBarForm.ButtonSetState(virtualKey.KMENU, GUIButton.States.DEFAULT);
				return;
			case virtualKey.KMIXER:
				value = Path.GetExtension(this.engine.playPath).ToUpper();
				if (value == ".MF3" || value == ".MF4" || value == ".MF5")
				{
					this.messageBox.ShowModal("Warning", "Unable to edit markers for MF3, MF4 and MF5 files", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
					return;
				}
				this.mainBarForm.ButtonSetState(virtualKey.KMIXER, GUIButton.States.SELECTED);
				this.Hide();
				Program.showEditMarkerForm();
				return;
			case virtualKey.KADD2ONTHEFLY:
				this.mainBarForm.ButtonSetState(virtualKey.KADD2ONTHEFLY, GUIButton.States.SELECTED);
				// Once Restore has run, the .bak file has been moved over the song, so the button
				// is disabled afterwards.
				this.restoreFile();
				this.mainBarForm.ButtonSetState(virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
				return;
			case virtualKey.KDELETE:
				break;
			case virtualKey.KCHORDS:
				this.mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUIButton.States.SELECTED);
				// EXIT works in two steps: from the advanced view it returns to the track list,
				// and only from the basic view does it leave the editor.
				if (this.advancedMode)
				{
					this.closeAdvancedMode();
					return;
				}
				this.Hide();
				Program.showMainForm();
				break;
			default:
				return;
			}
		}
		/// <summary>
		/// After the base handling, the encoder acts only while the header is linked to the play
		/// cursor position. It then drives, in priority order: the open list, a focused loop
		/// cursor, and the focused slider of the current view.
		/// </summary>
		protected override void encoderChanged(int value)
		{
			base.encoderChanged(value);
			if (!this.headerForm.LinkInPlayCursorBarPosition)
			{
				return;
			}
			if (this.comboboxList.hasFocus())
			{
				if (value > 0)
				{
					this.comboboxList.moveCursorFrw();
					return;
				}
				if (value < 0)
				{
					this.comboboxList.moveCursorBkw();
					return;
				}
			}
			else
			{
				// Moves the focused cursor by the encoder delta, clamped to the bar's range. For
				// example, start 3 with delta -5 gives -2, which is clamped to 0. Loop mode is
				// turned off while the cursor is being moved.
				if (this.noteGraphBar.hasFocusCursorStart())
				{
					this.engine.DisableLoopMode();
					int num = this.noteGraphBar.getStartValue() + value;
					if (num < this.noteGraphBar.getMinValue())
					{
						num = this.noteGraphBar.getMinValue();
					}
					if (num > this.noteGraphBar.getMaxValue())
					{
						num = this.noteGraphBar.getMaxValue();
					}
					this.noteGraphBar.setCursorStartValue(num);
					// The value is read back from the bar so the header shows what the bar
					// actually holds. It is shown 1-based, in the pointer's colour.
					num = this.noteGraphBar.getStartValue();
					this.headerForm.setBarLabText(num + 1, 0, this.leftPtrColor);
					return;
				}
				if (this.noteGraphBar.hasFocusCursorEnd())
				{
					this.engine.DisableLoopMode();
					int num2 = this.noteGraphBar.getEndValue() + value;
					if (num2 < this.noteGraphBar.getMinValue())
					{
						num2 = this.noteGraphBar.getMinValue();
					}
					if (num2 > this.noteGraphBar.getMaxValue())
					{
						num2 = this.noteGraphBar.getMaxValue();
					}
					this.noteGraphBar.setCursorEndValue(num2);
					num2 = this.noteGraphBar.getEndValue();
					this.headerForm.setBarLabText(num2 + 1, 0, this.rightPtrColor);
					return;
				}
				if (!this.advancedMode)
				{
					if (this.effectReverbRow.effectVolSlider.hasFocus())
					{
						this.effectReverbRow.effectVolSlider.setCurrentValue(this.effectReverbRow.effectVolSlider.getCurrentValue() + value);
						return;
					}
					if (this.effectChorusRow.effectVolSlider.hasFocus())
					{
						this.effectChorusRow.effectVolSlider.setCurrentValue(this.effectChorusRow.effectVolSlider.getCurrentValue() + value);
						return;
					}
					// Each of the six rows is checked by index, so this chain must match the
					// length of visibleTrackRows.
					if (this.visibleTrackRows[0].trackVolSlider.hasFocus())
					{
						this.visibleTrackRows[0].trackVolSlider.setCurrentValue(this.visibleTrackRows[0].trackVolSlider.getCurrentValue() + value);
						return;
					}
					if (this.visibleTrackRows[1].trackVolSlider.hasFocus())
					{
						this.visibleTrackRows[1].trackVolSlider.setCurrentValue(this.visibleTrackRows[1].trackVolSlider.getCurrentValue() + value);
						return;
					}
					if (this.visibleTrackRows[2].trackVolSlider.hasFocus())
					{
						this.visibleTrackRows[2].trackVolSlider.setCurrentValue(this.visibleTrackRows[2].trackVolSlider.getCurrentValue() + value);
						return;
					}
					if (this.visibleTrackRows[3].trackVolSlider.hasFocus())
					{
						this.visibleTrackRows[3].trackVolSlider.setCurrentValue(this.visibleTrackRows[3].trackVolSlider.getCurrentValue() + value);
						return;
					}
					if (this.visibleTrackRows[4].trackVolSlider.hasFocus())
					{
						this.visibleTrackRows[4].trackVolSlider.setCurrentValue(this.visibleTrackRows[4].trackVolSlider.getCurrentValue() + value);
						return;
					}
					if (this.visibleTrackRows[5].trackVolSlider.hasFocus())
					{
						this.visibleTrackRows[5].trackVolSlider.setCurrentValue(this.visibleTrackRows[5].trackVolSlider.getCurrentValue() + value);
						return;
					}
				}
				else
				{
					if (this.advVolumeRow.paramSlider.hasFocus())
					{
						this.advVolumeRow.paramSlider.setCurrentValue(this.advVolumeRow.paramSlider.getCurrentValue() + value);
						return;
					}
					if (this.advPanPotRow.paramSlider.hasFocus())
					{
						this.advPanPotRow.paramSlider.setCurrentValue(this.advPanPotRow.paramSlider.getCurrentValue() + value);
						return;
					}
					if (this.advReverbRow.paramSlider.hasFocus())
					{
						this.advReverbRow.paramSlider.setCurrentValue(this.advReverbRow.paramSlider.getCurrentValue() + value);
						return;
					}
					if (this.advChorusRow.paramSlider.hasFocus())
					{
						this.advChorusRow.paramSlider.setCurrentValue(this.advChorusRow.paramSlider.getCurrentValue() + value);
					}
				}
			}
		}
		/// <summary>
		/// The base result is not used, and the key is always reported as handled. With the popup
		/// open, Up moves the list cursor back; otherwise it scrolls the track list up.
		/// </summary>
		protected override bool keyUpPressed()
		{
			base.keyUpPressed();
			if (this.isComboBoxOpen)
			{
				this.comboboxList.moveCursorBkw();
			}
			else
			{
				this.scrollUp();
			}
			return true;
		}
		/// <summary>
		/// Unlike Up, the base handler goes first and can consume the key. Otherwise, Down moves
		/// the list cursor forward or scrolls down.
		/// </summary>
		protected override bool keyDownPressed()
		{
			if (base.keyDownPressed())
			{
				return true;
			}
			if (this.isComboBoxOpen)
			{
				this.comboboxList.moveCursorFrw();
			}
			else
			{
				this.scrollDown();
			}
			return true;
		}
		/// <summary>
		/// Asks the engine to jump, marking the jump as internal and not taken from the
		/// next-markers logic. It is used when Enter confirms the marker window.
		/// </summary>
		private void GotoProc()
		{
			this.engine.internalJump = true;
			this.engine.barFromNextMarkers = false;
			this.engine.DoGoto();
		}
		/// <summary>
		/// Enter is tried in this order: base handling, then marker window jump, then applying the
		/// list selection, then confirming a loop cursor. When the header is not linked to the play
		/// cursor, the loop is cleared first. The result is false when nothing used the key.
		/// </summary>
		protected override bool keyEnterPressed()
		{
			if (!this.headerForm.LinkInPlayCursorBarPosition)
			{
				this.engine.DisableLoopMode();
				this.noteGraphBar.setCursorStartValue(0);
				this.noteGraphBar.setCursorEndValue(this.engine.currentMidiInfo.TotalBars);
			}
			if (base.keyEnterPressed())
			{
				return true;
			}
			if (Program.markerForm.isMarkerWinActive())
			{
				this.engine.DisableLoopMode();
				this.noteGraphBar.setCursorStartValue(0);
				this.noteGraphBar.setCursorEndValue(this.engine.currentMidiInfo.TotalBars);
				this.GotoProc();
				Program.markerForm.Hide();
				return true;
			}
			if (this.isComboBoxOpen)
			{
				if (this.comboboxList.hasFocus())
				{
					int selectedItemIndex = this.comboboxList.getSelectedItemIndex();
					this.editParamFromCombobox(selectedItemIndex);
					// After Enter, the instrument list stays open so further instruments can be
					// picked; every other list closes once its value is applied.
					if (this.comboboxType != EditMidiForm2.ComboboxType.Instrument)
					{
						this.closeComboBoxList();
					}
					return true;
				}
			}
			else
			{
				if (this.noteGraphBar.hasFocusCursorStart())
				{
					// Confirming either cursor turns on a loop between the bar's start and end
					// values. It then releases the pointer button, the header lock and the Enter
					// LED that the pointer press had set.
					this.engine.EnableLoopMode(this.noteGraphBar.getStartValue(), this.noteGraphBar.getEndValue());
					this.leftPtrBtn.setState(GUIButton.States.DEFAULT);
					this.leftPtrBtn.draw();
					this.headerForm.lockBarBeatLab(false);
					this.noteGraphBar.setFocusCursorStart(false);
					Program.panel.LedEnter = Panel.LED_MODE.OFF;
					return true;
				}
				if (this.noteGraphBar.hasFocusCursorEnd())
				{
					this.engine.EnableLoopMode(this.noteGraphBar.getStartValue(), this.noteGraphBar.getEndValue());
					this.rightPtrBtn.setState(GUIButton.States.DEFAULT);
					this.rightPtrBtn.draw();
					this.headerForm.lockBarBeatLab(false);
					this.noteGraphBar.setFocusCursorEnd(false);
					Program.panel.LedEnter = Panel.LED_MODE.OFF;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Esc steps back one level at a time: base handling, then the marker window, then the
		/// list, then a focused cursor (restored to its saved value), then the advanced view, and
		/// finally the editor itself.
		/// </summary>
		protected override bool keyEscPressed()
		{
			if (base.keyEscPressed())
			{
				return true;
			}
			if (Program.markerForm.isMarkerWinActive())
			{
				Program.markerForm.Hide();
				return true;
			}
			if (this.isComboBoxOpen)
			{
				if (this.comboboxList.hasFocus())
				{
					this.closeComboBoxList();
					return true;
				}
			}
			else
			{
				if (this.noteGraphBar.hasFocusCursorStart())
				{
					this.leftPtrBtn.setState(GUIButton.States.DEFAULT);
					this.leftPtrBtn.draw();
					this.headerForm.lockBarBeatLab(false);
					this.noteGraphBar.setFocusCursorStart(false);
					this.noteGraphBar.setCursorStartValue(this.prevLeftPtrVal);
					return true;
				}
				if (this.noteGraphBar.hasFocusCursorEnd())
				{
					this.rightPtrBtn.setState(GUIButton.States.DEFAULT);
					this.rightPtrBtn.draw();
					this.headerForm.lockBarBeatLab(false);
					this.noteGraphBar.setFocusCursorEnd(false);
					this.noteGraphBar.setCursorEndValue(this.prevRightPtrVal);
					return true;
				}
				if (this.advancedMode)
				{
					this.closeAdvancedMode();
					return true;
				}
				this.Hide();
				Program.showMainForm();
				return true;
			}
			return false;
		}
		/// <summary>
		/// Losing focus closes the list, so tapping elsewhere dismisses it without applying a
		/// value.
		/// </summary>
		private void comboboxList_OnFocusChanged(object sender, bool focus)
		{
			if (!focus)
			{
				this.closeComboBoxList();
			}
		}
		/// <summary>
		/// A tap applies the selected item and always closes the list, including the instrument
		/// list, which Enter keeps open.
		/// </summary>
		private void comboboxList_OnMouseDown(object sender, int x, int y)
		{
			int selectedItemIndex = this.comboboxList.getSelectedItemIndex();
			this.editParamFromCombobox(selectedItemIndex);
			this.closeComboBoxList();
		}
		/// <summary>
		/// These list delegates turn a list index straight into an entry of the matching MidiEditor
		/// table. The index chosen in the list is therefore the table index used by
		/// editParamFromCombobox.
		/// </summary>
		private object reverbListItemDelegate(int i)
		{
			return MidiEditor.EffectReverbName[i];
		}
		private object chorusListItemDelegate(int i)
		{
			return MidiEditor.EffectChorusName[i];
		}
		/// <summary>
		/// Builds an instrument cell. Only cells that instrumentListCellLengthDelegate makes double
		/// height get a family name header, so each header appears once, above the first entry of
		/// its family.
		/// </summary>
		private object instrumentListItemDelegate(int i)
		{
			GroupedListCellItem groupedListCellItem = new GroupedListCellItem();
			GS_INSTRUMENT_NAME gS_INSTRUMENT_NAME = MidiEditor.GsNames[i];
			groupedListCellItem.header = null;
			if (this.instrumentListCellLengthDelegate(i) > this.comboboxCellHeight)
			{
				groupedListCellItem.header = MidiEditor.GetInstrumentFamilyName_16(gS_INSTRUMENT_NAME.PrgCh, (int)gS_INSTRUMENT_NAME.bank);
			}
			groupedListCellItem.content = gS_INSTRUMENT_NAME.Name;
			return groupedListCellItem;
		}
		private object drumkitListItemDelegate(int i)
		{
			GroupedListCellItem groupedListCellItem = new GroupedListCellItem();
			GS_INSTRUMENT_NAME gS_INSTRUMENT_NAME = MidiEditor.GSshrtDrumKit[i];
			groupedListCellItem.header = null;
			groupedListCellItem.content = gS_INSTRUMENT_NAME.Name;
			return groupedListCellItem;
		}
		/// <summary>
		/// Entries whose program number is a multiple of 8 and whose bank is 0 get a double-height
		/// cell (48 pixels) to make room for the header. For example, PrgCh 0 on bank 0 gets 48 and
		/// PrgCh 1 gets 24.
		/// </summary>
		private int instrumentListCellLengthDelegate(int i)
		{
			GS_INSTRUMENT_NAME gS_INSTRUMENT_NAME = MidiEditor.GsNames[i];
			if (gS_INSTRUMENT_NAME.PrgCh % 8 == 0 && gS_INSTRUMENT_NAME.bank == 0)
			{
				return this.comboboxCellHeight * 2;
			}
			return this.comboboxCellHeight;
		}
		private object velocityListItemDelegate(int i)
		{
			return MidiEditor.VelocityStr[i];
		}
		/// <summary>
		/// Shows signed values with the same "{0:+0;-0;0}" format as the transpose label in the
		/// advanced view.
		/// </summary>
		private object transposeListItemDelegate(int i)
		{
			return string.Format("{0:+0;-0;0}", MidiEditor.TransposeVal[i]);
		}
		private object insertListItemDelegate(int i)
		{
			return MidiEditor.InsertMidiName[i];
		}
		/// <summary>
		/// Applies the selected list index to the parameter named by comboboxType. The effect types
		/// go to the engine master settings. Every other type needs a valid currentAdvacedEditTrack
		/// and writes to that track, sends the change, and refreshes its label.
		/// </summary>
		private void editParamFromCombobox(int selectedVal)
		{
			if (this.comboboxType == EditMidiForm2.ComboboxType.ReverbEffect)
			{
				this.engine.MidiEfxRevType = selectedVal;
				this.effectReverbRow.effectName.setText(MidiEditor.GetEffectReverbName(selectedVal));
				this.effectReverbRow.effectName.draw();
				return;
			}
			if (this.comboboxType == EditMidiForm2.ComboboxType.ChorusEffect)
			{
				this.engine.MidiEfxChoType = selectedVal;
				this.effectChorusRow.effectName.setText(MidiEditor.GetEffectChorusName(selectedVal));
				this.effectChorusRow.effectName.draw();
				return;
			}
			if (this.comboboxType == EditMidiForm2.ComboboxType.Instrument)
			{
				if (this.assertMidiTrack(this.currentAdvacedEditTrack))
				{
					GS_INSTRUMENT_NAME gS_INSTRUMENT_NAME;
					// Drum tracks pick from the drum kit table and other tracks from the
					// instrument table. This must match the table the list was filled from in
					// advInstrBtn_OnMouseDown, or the index would select the wrong entry.
					if (this.engine.midiParameters.track[this.currentAdvacedEditTrack].IsDrumTrack)
					{
						gS_INSTRUMENT_NAME = MidiEditor.GSshrtDrumKit[selectedVal];
					}
					else
					{
						gS_INSTRUMENT_NAME = MidiEditor.GsNames[selectedVal];
					}
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].Bank = (byte)gS_INSTRUMENT_NAME.bank;
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].PrgCh = (byte)gS_INSTRUMENT_NAME.PrgCh;
					this.engine.SendMidProgramAndBank(this.currentAdvacedEditTrack, gS_INSTRUMENT_NAME.bank, gS_INSTRUMENT_NAME.PrgCh);
					if ((int)(Setup.harmMidiTrack - 1) == this.currentAdvacedEditTrack)
					{
						this.advInstrLab.setText(this.engine.midiParameters.GetInstrumentName(this.currentAdvacedEditTrack).ToUpper() + " (Harmonizer)");
					}
					else
					{
						this.advInstrLab.setText(this.engine.midiParameters.GetInstrumentName(this.currentAdvacedEditTrack).ToUpper());
					}
					this.advInstrLab.draw();
					// The labels show prgCh2 and bank2 when they are not -1; otherwise they show
					// the PrgCh and bank that were sent. PRG is shown 1-based here too.
					this.advPrgLab.setText(string.Format("PRG {0}", ((gS_INSTRUMENT_NAME.prgCh2 == -1) ? gS_INSTRUMENT_NAME.PrgCh : gS_INSTRUMENT_NAME.prgCh2) + 1));
					this.advPrgLab.draw();
					this.advBankLab.setText(string.Format("BNK {0}", (gS_INSTRUMENT_NAME.bank2 == -1) ? gS_INSTRUMENT_NAME.bank : gS_INSTRUMENT_NAME.bank2));
					this.advBankLab.draw();
					// Choosing an instrument also sets the track's insert effect from the same
					// table entry and sends it, so the insert label changes along with the sound.
					byte b;
					if (this.engine.midiParameters.track[this.currentAdvacedEditTrack].IsDrumTrack)
					{
						b = (byte)MidiEditor.GSshrtDrumKit[selectedVal].Insert;
					}
					else
					{
						b = (byte)MidiEditor.GsNames[selectedVal].Insert;
					}
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].Insert = b;
					this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Inserts, (int)b);
					this.advInsertVal.setText(this.engine.midiParameters.GetInsertName(this.currentAdvacedEditTrack));
					this.advInsertVal.draw();
					return;
				}
			}
			else if (this.comboboxType == EditMidiForm2.ComboboxType.Velocity)
			{
				if (this.assertMidiTrack(this.currentAdvacedEditTrack))
				{
					// The list index is stored as the velocity value itself. The list is opened at
					// the stored Velocity, so the index and the value agree.
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].Velocity = (byte)selectedVal;
					this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Velocity, selectedVal);
					this.advVelocityVal.setText(this.engine.midiParameters.GetVelocityName(this.currentAdvacedEditTrack));
					this.advVelocityVal.draw();
					return;
				}
			}
			else if (this.comboboxType == EditMidiForm2.ComboboxType.Transpose)
			{
				if (this.assertMidiTrack(this.currentAdvacedEditTrack))
				{
					// The transpose list holds values, not codes: the index is looked up in
					// TransposeVal, and that value is stored, sent and shown.
					int num = MidiEditor.TransposeVal[selectedVal];
					this.engine.midiParameters.track[this.currentAdvacedEditTrack].Transpose = num;
					this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Transpose, num);
					this.advTranspVal.setText(string.Format("{0:+0;-0;0}", num));
					this.advTranspVal.draw();
					return;
				}
			}
			else if (this.comboboxType == EditMidiForm2.ComboboxType.Insert && this.assertMidiTrack(this.currentAdvacedEditTrack))
			{
				// As with velocity, the insert index is stored and sent directly. GetInsertName
				// then reads the name back from the track.
				this.engine.midiParameters.track[this.currentAdvacedEditTrack].Insert = (byte)selectedVal;
				this.engine.SendMidiParameter(this.currentAdvacedEditTrack, MidiTrackSettingsParameters.Inserts, (int)((byte)selectedVal));
				this.advInsertVal.setText(this.engine.midiParameters.GetInsertName(this.currentAdvacedEditTrack));
				this.advInsertVal.draw();
			}
		}
		/// <summary>
		/// Opens the reverb type list under the reverb row (at y0+34, 166 by 102 pixels) with the
		/// engine's current type selected. The chorus handler does the same one row lower, at
		/// y0+79.
		/// </summary>
		private void effectReverbNameBtn_OnMouseDown(object sender, int x, int y)
		{
			int szX = this.x0 + 99;
			int szY = this.y0 + 34;
			int cellLength = 166;
			int cellH = 102;
			this.comboboxList.clear();
			this.comboboxList.setCellType(this.comboboxSimpleListCell);
			this.comboboxList.setItemDelegate(new ListItemDelegate(this.reverbListItemDelegate));
			this.comboboxList.setCellLengthDelegate(null);
			this.comboboxList.setItemsCount(MidiEditor.EffectReverbName.Length);
			this.openComboBoxList(EditMidiForm2.ComboboxType.ReverbEffect, szX, szY, cellLength, cellH, (int)this.engine.MidiEfxRevType, false);
		}
		private void effectChorusNameBtn_OnMouseDown(object sender, int x, int y)
		{
			int szX = this.x0 + 99;
			int szY = this.y0 + 79;
			int cellLength = 166;
			int cellH = 102;
			this.comboboxList.clear();
			this.comboboxList.setCellType(this.comboboxSimpleListCell);
			this.comboboxList.setItemDelegate(new ListItemDelegate(this.chorusListItemDelegate));
			this.comboboxList.setCellLengthDelegate(null);
			this.comboboxList.setItemsCount(MidiEditor.EffectChorusName.Length);
			this.openComboBoxList(EditMidiForm2.ComboboxType.ChorusEffect, szX, szY, cellLength, cellH, (int)this.engine.MidiEfxChoType, false);
		}
		/// <summary>
		/// Opens the instrument picker for the open track. Drum tracks get the drum kit table with
		/// plain cells; other tracks get the full instrument table with family headers. The list
		/// opens at the track's current entry, with a header naming the list.
		/// </summary>
		private void advInstrBtn_OnMouseDown(object sender, int x, int y)
		{
			int szX = this.x0 + 5;
			int szY = this.y0 + 140;
			int cellLength = 290;
			int cellH = 196;
			int currPos = 0;
			this.comboboxList.clear();
			if (this.assertMidiTrack(this.currentAdvacedEditTrack))
			{
				if (this.engine.midiParameters.track[this.currentAdvacedEditTrack].IsDrumTrack)
				{
					this.comboboxList.setCellType(this.comboboxGroupedListCell);
					this.comboboxList.setItemDelegate(new ListItemDelegate(this.drumkitListItemDelegate));
					this.comboboxList.setCellLengthDelegate(null);
					this.comboboxList.setItemsCount(MidiEditor.GSshrtDrumKit.Length);
					currPos = this.engine.midiParameters.GetDrumkitIndex(this.currentAdvacedEditTrack);
					this.comboboxHeader.setText("  DRUM KIT");
				}
				else
				{
					this.comboboxList.setCellType(this.comboboxGroupedListCell);
					this.comboboxList.setItemDelegate(new ListItemDelegate(this.instrumentListItemDelegate));
					this.comboboxList.setCellLengthDelegate(new ListCellLengthDelegate(this.instrumentListCellLengthDelegate));
					this.comboboxList.setItemsCount(MidiEditor.GsNames.Length);
					currPos = this.engine.midiParameters.GetInstrumentIndex(this.currentAdvacedEditTrack);
					this.comboboxHeader.setText("  INSTRUMENTS");
				}
				this.openComboBoxList(EditMidiForm2.ComboboxType.Instrument, szX, szY, cellLength, cellH, currPos, true);
			}
		}
		/// <summary>
		/// The popup opens upward: with height 102, its top is y0+255 and its bottom y0+357, above
		/// the velocity row's arrow.
		/// </summary>
		private void advVelocityBtn_OnMouseDown(object sender, int x, int y)
		{
			int szX = this.x0 + 102;
			int num = 86;
			int num2 = 102;
			int szY = this.y0 + 357 - num2;
			this.comboboxList.clear();
			this.comboboxList.setCellType(this.comboboxSimpleListCell);
			this.comboboxList.setItemDelegate(new ListItemDelegate(this.velocityListItemDelegate));
			this.comboboxList.setCellLengthDelegate(null);
			this.comboboxList.setItemsCount(MidiEditor.VelocityStr.Length);
			int currPos = 0;
			if (this.assertMidiTrack(this.currentAdvacedEditTrack))
			{
				currPos = (int)this.engine.midiParameters.track[this.currentAdvacedEditTrack].Velocity;
			}
			this.openComboBoxList(EditMidiForm2.ComboboxType.Velocity, szX, szY, num, num2, currPos, false);
		}
		/// <summary>
		/// The starting index depends on the sign of the current transpose: 1 when it is zero, 0
		/// when it is positive, and 2 when it is negative. The popup is 73 pixels tall, so its top
		/// is at y0+284.
		/// </summary>
		private void advTranspBtn_OnMouseDown(object sender, int x, int y)
		{
			int szX = this.x0 + 313;
			int num = 62;
			int num2 = 73;
			int szY = this.y0 + 357 - num2;
			this.comboboxList.clear();
			this.comboboxList.setCellType(this.comboboxSimpleListCell);
			this.comboboxList.setItemDelegate(new ListItemDelegate(this.transposeListItemDelegate));
			this.comboboxList.setCellLengthDelegate(null);
			this.comboboxList.setItemsCount(MidiEditor.TransposeVal.Length);
			int num3 = 1;
			if (this.engine.midiParameters.track[this.currentAdvacedEditTrack].Transpose > 0)
			{
				num3 = 0;
			}
			if (this.engine.midiParameters.track[this.currentAdvacedEditTrack].Transpose < 0)
			{
				num3 = 2;
			}
			this.openComboBoxList(EditMidiForm2.ComboboxType.Transpose, szX, szY, num, num2, num3, false);
		}
		/// <summary>
		/// The insert list opens upward above its arrow at x0+527, 147 by 102 pixels, starting at
		/// the track's current insert index.
		/// </summary>
		private void advInsertBtn_OnMouseDown(object sender, int x, int y)
		{
			int szX = this.x0 + 527;
			int num = 147;
			int num2 = 102;
			int szY = this.y0 + 357 - num2;
			this.comboboxList.clear();
			this.comboboxList.setCellType(this.comboboxSimpleListCell);
			this.comboboxList.setItemDelegate(new ListItemDelegate(this.insertListItemDelegate));
			this.comboboxList.setCellLengthDelegate(null);
			this.comboboxList.setItemsCount(MidiEditor.InsertMidiName.Length);
			int currPos = 0;
			if (this.assertMidiTrack(this.currentAdvacedEditTrack))
			{
				currPos = (int)this.engine.midiParameters.track[this.currentAdvacedEditTrack].Insert;
			}
			this.openComboBoxList(EditMidiForm2.ComboboxType.Insert, szX, szY, num, num2, currPos, false);
		}
		/// <summary>
		/// Tapping the opener of a list that is already open closes it. Otherwise the popup is
		/// placed and sized, and the instrument list gets a coloured frame enlarged by one cell
		/// height for its header. The current item is scrolled to and selected, and the list takes
		/// focus so the encoder and Enter drive it.
		/// </summary>
		private void openComboBoxList(EditMidiForm2.ComboboxType type, int x, int y, int w, int h, int currPos, bool showHeader)
		{
			if (this.isComboBoxOpen && this.comboboxType == type)
			{
				this.closeComboBoxList();
				return;
			}
			this.comboboxType = type;
			this.isComboBoxOpen = true;
			if (type == EditMidiForm2.ComboboxType.Instrument)
			{
				this.comboboxListBg.setBackgroundColor(12971263u);
				this.comboboxList.setBorderSize(2, 2, 2, 2);
				// The frame starts cellHeight+2 = 26 pixels above the list and is 24 pixels
				// taller, so it also surrounds the header placed 24 pixels above the list.
				this.comboboxListBg.setPos(x, y - this.comboboxCellHeight - 2);
				this.comboboxListBg.setSize(w, h + this.comboboxCellHeight);
			}
			else
			{
				this.comboboxListBg.setBackgroundColor(0u);
				this.comboboxList.setBorderSize(1, 1, 1, 1);
				this.comboboxListBg.setPos(x, y);
				this.comboboxListBg.setSize(w, h);
			}
			this.comboboxList.setPos(x, y);
			this.comboboxList.setSize(w, h);
			this.comboboxListBg.setVisible(true);
			this.comboboxList.setVisible(true);
			if (showHeader)
			{
				this.comboboxHeader.setPos(x + 2, y - this.comboboxCellHeight);
				this.comboboxHeader.setVisible(true);
			}
			else
			{
				this.comboboxHeader.setVisible(false);
			}
			this.comboboxListBg.draw();
			this.comboboxList.scrollToItem(currPos);
			this.comboboxList.selectItemByIndex(currPos);
			this.comboboxList.setFocus();
			this.comboboxHeader.draw();
		}
		/// <summary>
		/// Hides the header, frame and list, and removes focus. Every path that ends list editing
		/// goes through here.
		/// </summary>
		private void closeComboBoxList()
		{
			this.isComboBoxOpen = false;
			this.comboboxHeader.setVisible(false);
			this.comboboxHeader.draw();
			this.comboboxListBg.setVisible(false);
			this.comboboxListBg.draw();
			this.comboboxList.setVisible(false);
			this.comboboxList.draw();
			this.comboboxList.removeFocus();
		}
		private void clearNoteGraph()
		{
			this.noteGraphBar.setActiveSegments(null);
		}
		/// <summary>
		/// Points the note bar at the track's note map (engine.NoteInTrack) and updates the channel
		/// label. currNoteGraphTrack changes only for a valid track, so an invalid number leaves
		/// the graph as it was.
		/// </summary>
		private void drawNoteGraph(int trackNum)
		{
			if (this.assertMidiTrack(trackNum))
			{
				this.currNoteGraphTrack = trackNum;
				this.noteGraphBar.setActiveSegments(this.engine.NoteInTrack[trackNum]);
				this.noteGraphChLab.setText(string.Format("CH {0:00}", trackNum + 1));
				this.noteGraphChLab.draw();
			}
		}
		/// <summary>
		/// Highlights the row whose number label matches trackNum+1 and moves the note icon to the
		/// right end of its name label, 5 pixels up. Every other row goes back to its default
		/// colour. The icon is shown only if a visible row matched, and any exception during the
		/// scan just leaves it hidden.
		/// </summary>
		private void drawNoteGraphIcon(int trackNum)
		{
			bool visible = false;
			try
			{
				for (int i = 0; i < this.visibleTrackRows.Length; i++)
				{
					EditMidiForm2.GUISongTrackRow gUISongTrackRow = this.visibleTrackRows[i];
					// The row's track is recovered by parsing its number label. For example, "03"
					// parses to 3 and matches trackNum 2.
					int num = Convert.ToInt32(gUISongTrackRow.trackNum.getText());
					if (num == trackNum + 1)
					{
						if (gUISongTrackRow.isVisible())
						{
							int x = gUISongTrackRow.trackInstrName.getPosX() + gUISongTrackRow.trackInstrName.getCurW() - this.trackNoteIcon.getCurW();
							int y = gUISongTrackRow.trackInstrName.getPosY();
							this.trackNoteIcon.setPos(x, y - 5);
							visible = true;
							gUISongTrackRow.trackNum.setTextColor(this.noteGraphActiveColor);
							gUISongTrackRow.trackNum.draw();
							gUISongTrackRow.trackInstrName.setTextColor(this.noteGraphActiveColor);
							gUISongTrackRow.trackInstrName.draw();
						}
					}
					else
					{
						gUISongTrackRow.trackNum.setTextColor(gUISongTrackRow.defaultTextColor);
						gUISongTrackRow.trackNum.draw();
						gUISongTrackRow.trackInstrName.setTextColor(gUISongTrackRow.defaultTextColor);
						gUISongTrackRow.trackInstrName.draw();
					}
				}
			}
			catch
			{
			}
			this.trackNoteIcon.setVisible(visible);
			this.trackNoteIcon.draw();
		}
		/// <summary>
		/// The first press saves the end value for Esc, gives the end cursor encoder focus, locks
		/// the header bar label to show the 1-based end bar, and lights the Enter LED. A second
		/// press while focused acts as Enter and confirms the loop.
		/// </summary>
		private void rightPtrBtn_OnMouseDown(object sender, int x, int y)
		{
			if (!this.noteGraphBar.hasFocusCursorEnd())
			{
				this.prevRightPtrVal = this.noteGraphBar.getEndValue();
				this.rightPtrBtn.setState(GUIButton.States.SELECTED);
				this.rightPtrBtn.draw();
				this.leftPtrBtn.setState(GUIButton.States.DEFAULT);
				this.leftPtrBtn.draw();
				this.noteGraphBar.setFocusCursorStart(false);
				this.noteGraphBar.setFocusCursorEnd(true);
				this.headerForm.lockBarBeatLab(true);
				this.headerForm.setBarLabText(this.noteGraphBar.getEndValue() + 1, 0, this.rightPtrColor);
				Program.panel.LedEnter = Panel.LED_MODE.ON;
				return;
			}
			this.keyEnterPressed();
		}
		/// <summary>
		/// This mirrors the right pointer for the start cursor. Each press also deselects the other
		/// pointer, so only one cursor takes encoder turns at a time.
		/// </summary>
		private void leftPtrBtn_OnMouseDown(object sender, int x, int y)
		{
			if (!this.noteGraphBar.hasFocusCursorStart())
			{
				this.prevLeftPtrVal = this.noteGraphBar.getStartValue();
				this.rightPtrBtn.setState(GUIButton.States.DEFAULT);
				this.rightPtrBtn.draw();
				this.leftPtrBtn.setState(GUIButton.States.SELECTED);
				this.leftPtrBtn.draw();
				this.noteGraphBar.setFocusCursorEnd(false);
				this.noteGraphBar.setFocusCursorStart(true);
				this.headerForm.lockBarBeatLab(true);
				this.headerForm.setBarLabText(this.noteGraphBar.getStartValue() + 1, 0, this.leftPtrColor);
				Program.panel.LedEnter = Panel.LED_MODE.ON;
				return;
			}
			this.keyEnterPressed();
		}
		/// <summary>
		/// Undo marks the button SELECTED and restarts playback with DoPlay. An active loop range
		/// is saved before play and reapplied after it. The values are then read back in
		/// engine_InPlay.
		/// </summary>
		private void advUndoBtn_OnMouseDown(object sender, int x, int y)
		{
			this.advUndoBtn.setState(GUIButton.States.SELECTED);
			this.advUndoBtn.draw();
			bool flag = false;
			int x2 = 0;
			int x3 = 0;
			if (this.engine.LoopMode)
			{
				x2 = this.noteGraphBar.getStartValue();
				x3 = this.noteGraphBar.getEndValue();
				flag = true;
				this.engine.DisableLoopMode();
			}
			this.engine.DoPlay();
			if (flag)
			{
				this.engine.EnableLoopMode(x2, x3);
			}
		}
		/// <summary>
		/// Runs on each InPlay event while the advanced view is open. It acts only while undo is
		/// pending: it reloads the open track's controls from the engine and resets the button.
		/// </summary>
		private void engine_InPlay(object sender, emptyEventArgs e)
		{
			if (this.advancedMode && this.advUndoBtn.getState() == GUIButton.States.SELECTED)
			{
				this.updateAdvancedTrackInfo(this.currentAdvacedEditTrack);
				this.advUndoBtn.setState(GUIButton.States.DEFAULT);
				this.advUndoBtn.draw();
			}
		}
		/// <summary>
		/// Copies the master effect settings, tempo offset and key transpose, and then each in-use
		/// track among the first 16, into midiParam. Tracks that are not in use leave their
		/// tracks[] slots untouched. The per-track volume, pan, reverb and chorus come from the
		/// Off* fields, not the live values.
		/// </summary>
		private void setMidiEditParam(MidiEditParam midiParam)
		{
			midiParam.reverbEffect = (byte)this.engine.MidiEfxRevType;
			midiParam.reverbEffectVol = (byte)this.engine.MidiEfxRevMasterVol;
			midiParam.chorusEffect = (byte)this.engine.MidiEfxChoType;
			midiParam.chorusEffectVol = (byte)this.engine.MidiEfxChoMasterVol;
			midiParam.deltaBpm = this.engine.deltaBpm;
			midiParam.deltaKey = this.engine.transpose;
			for (int i = 0; i < 16; i++)
			{
				if (this.engine.midiParameters.track[i].InUse)
				{
					midiParam.tracks[i] = new MidiTrackParam();
					midiParam.tracks[i].bank = this.engine.midiParameters.track[i].Bank;
					midiParam.tracks[i].chorus = this.engine.midiParameters.track[i].OffChorus;
					midiParam.tracks[i].insertEffect = this.engine.midiParameters.track[i].Insert;
					midiParam.tracks[i].muteStatus = (byte)this.engine.midiParameters.track[i].MuteSolo;
					midiParam.tracks[i].pan = this.engine.midiParameters.track[i].OffPan;
					midiParam.tracks[i].prgChg = this.engine.midiParameters.track[i].PrgCh;
					midiParam.tracks[i].reverb = this.engine.midiParameters.track[i].OffReverb;
					midiParam.tracks[i].transpose = this.engine.midiParameters.track[i].Transpose;
					midiParam.tracks[i].velocity = this.engine.midiParameters.track[i].Velocity;
					midiParam.tracks[i].volume = this.engine.midiParameters.track[i].OffVolume;
					// The flag byte is 128 when the track's instrument was changed and 0
					// otherwise. The has* flags are copied as they are.
					midiParam.tracks[i].flagPrgChgBank = (byte)(this.engine.midiParameters.track[i].ChangedInstrument ? 128 : 0);
					midiParam.tracks[i].hasBank = this.engine.midiParameters.track[i].hasBank;
					midiParam.tracks[i].hasChorus = this.engine.midiParameters.track[i].hasChorus;
					midiParam.tracks[i].hasPan = this.engine.midiParameters.track[i].hasPan;
					midiParam.tracks[i].hasPrgCh = this.engine.midiParameters.track[i].hasPrgCh;
					midiParam.tracks[i].hasReverb = this.engine.midiParameters.track[i].hasReverb;
					midiParam.tracks[i].hasVolume = this.engine.midiParameters.track[i].hasVolume;
				}
			}
		}
		/// <summary>
		/// Replaces the snapshot with a fresh copy of the current values. It is called on show and
		/// after each successful save or restore, so a later hide compares only against that point.
		/// </summary>
		public void setUnmodMidiParam()
		{
			this.midiParamUnmod = new MidiEditParam();
			this.setMidiEditParam(this.midiParamUnmod);
		}
		/// <summary>
		/// Returns true at the first difference between the snapshot and the live values in any of
		/// the fields compared here: master effect types and levels, tempo offset, key, and
		/// per-track bank, chorus, insert, mute status, pan, program, reverb, transpose, velocity
		/// and volume. It returns false when there is no snapshot.
		/// </summary>
		public bool isEditParamModified()
		{
			if (this.midiParamUnmod != null)
			{
				if (this.midiParamUnmod.reverbEffect != (byte)this.engine.MidiEfxRevType)
				{
					return true;
				}
				if (this.midiParamUnmod.reverbEffectVol != (byte)this.engine.MidiEfxRevMasterVol)
				{
					return true;
				}
				if (this.midiParamUnmod.chorusEffect != (byte)this.engine.MidiEfxChoType)
				{
					return true;
				}
				if (this.midiParamUnmod.chorusEffectVol != (byte)this.engine.MidiEfxChoMasterVol)
				{
					return true;
				}
				if (this.midiParamUnmod.deltaBpm != this.engine.deltaBpm)
				{
					return true;
				}
				if (this.midiParamUnmod.deltaKey != this.engine.transpose)
				{
					return true;
				}
				for (int i = 0; i < 16; i++)
				{
					if (this.engine.midiParameters.track[i].InUse)
					{
						if (this.midiParamUnmod.tracks[i].bank != this.engine.midiParameters.track[i].Bank)
						{
							return true;
						}
						if (this.midiParamUnmod.tracks[i].chorus != this.engine.midiParameters.track[i].OffChorus)
						{
							return true;
						}
						if (this.midiParamUnmod.tracks[i].insertEffect != this.engine.midiParameters.track[i].Insert)
						{
							return true;
						}
						if (this.midiParamUnmod.tracks[i].muteStatus != (byte)this.engine.midiParameters.track[i].MuteSolo)
						{
							return true;
						}
						if (this.midiParamUnmod.tracks[i].pan != this.engine.midiParameters.track[i].OffPan)
						{
							return true;
						}
						if (this.midiParamUnmod.tracks[i].prgChg != this.engine.midiParameters.track[i].PrgCh)
						{
							return true;
						}
						if (this.midiParamUnmod.tracks[i].reverb != this.engine.midiParameters.track[i].OffReverb)
						{
							return true;
						}
						if (this.midiParamUnmod.tracks[i].transpose != this.engine.midiParameters.track[i].Transpose)
						{
							return true;
						}
						if ((int)this.midiParamUnmod.tracks[i].velocity != (int)this.engine.midiParameters.track[i].Velocity)
						{
							return true;
						}
						if (this.midiParamUnmod.tracks[i].volume != this.engine.midiParameters.track[i].OffVolume)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Asks for confirmation, then writes the current parameters into the playing file. It
		/// returns true only when the user agrees and the file is written. Any failure hides the
		/// activity indicator and shows a generic error box.
		/// </summary>
		public bool saveFile()
		{
			string text = this.engine.playPath;
			this.messageBox.ShowModal("Save Song", Program.translate("Save file") + " \"" + Path.GetFileName(text) + "\"\n" + Program.translate("Are you sure?"), MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
			if (this.messageBox.result)
			{
				try
				{
					DebugPrint.WriteLine("SAVE MIDI");
					Program.activityIndicator.Show();
					DebugPrint.WriteLine("SAVE -> " + text);
					Program.removeFileReadOnlyFlag(text);
					string text2 = text + ".bak";
					// The backup is made only if none exists, so the first .bak keeps the file as
					// it was before any edits were saved.
					if (!File.Exists(text2))
					{
						File.Copy(text, text2);
					}
					SongFileRW songFileRW = new SongFileRW();
					bool flag = songFileRW.openFile(text);
					if (!flag)
					{
						throw new Exception("can't open file");
					}
					MidiEditParam midiEditParam = new MidiEditParam();
					// The file is opened, its missing-control state is reset, and the parameter
					// block is applied before saving, so the write is based on the file as it is
					// on disk.
					songFileRW.resetMissingControl();
					this.setMidiEditParam(midiEditParam);
					songFileRW.setSongEditParam(midiEditParam);
					flag = songFileRW.saveToFile(text);
					if (!flag)
					{
						throw new Exception("can't save file");
					}
					this.setUnmodMidiParam();
					Program.activityIndicator.Hide();
				}
				catch (Exception ex)
				{
					Program.activityIndicator.Hide();
					DebugPrint.WriteLine(ex.Message);
					this.messageBox.ShowModal("Error", "Unable to save file!\nPlease check the free memory\n on disk and try again", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
					return false;
				}
				// A .bak file now exists, so RESTORE is enabled.
				this.mainBarForm.ButtonSetState(virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
				return true;
			}
			return false;
		}
		/// <summary>
		/// After confirmation, replaces the song with its .bak copy and reloads it. Playback is
		/// paused, given 200 ms, and stopped. The code then waits in 100 ms steps until the file
		/// can be opened exclusively before deleting it and moving the backup into its place.
		/// Without a .bak file it does nothing.
		/// </summary>
		private void restoreFile()
		{
			this.messageBox.ShowModal("Restore Song", "Restore the original song parameters,\nare you sure?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
			if (this.messageBox.result)
			{
				try
				{
					DebugPrint.WriteLine("RESTORE MIDI");
					string text = string.Copy(this.engine.playPath);
					DebugPrint.WriteLine("RESTORE -> " + text);
					if (File.Exists(text + ".bak"))
					{
						Program.activityIndicator.Show();
						this.engine.DoPause();
						Thread.Sleep(200);
						this.engine.DoStop();
						while (this.IsFileLocked(text))
						{
							DebugPrint.WriteLine("RESTORE -> file locked");
							Thread.Sleep(100);
						}
						Program.removeFileReadOnlyFlag(text);
						File.Delete(text);
						File.Move(text + ".bak", text);
						// After the reload, the visible view, the header tempo and key, and the
						// chord transpose are refreshed from the engine, and a new snapshot is
						// taken so the restored values count as unmodified.
						this.engine.DoLoad();
						if (this.advancedMode)
						{
							this.updateAdvancedTrackInfo(this.currentAdvacedEditTrack);
						}
						else
						{
							this.updateVisibleTrackInfo();
						}
						this.headerForm.SetBpm(this.engine.RealBpm, this.engine.deltaBpm);
						this.headerForm.SetKey(Program.CurrentSongInfo.keySign, this.engine.transpose);
						this.chords.setChordTraspose(this.engine.transpose);
						this.setUnmodMidiParam();
						Program.activityIndicator.Hide();
					}
				}
				catch (Exception ex)
				{
					DebugPrint.WriteLine(ex.Message);
					if (Program.activityIndicator.isVisible())
					{
						Program.activityIndicator.Hide();
					}
					this.messageBox.ShowModal("Error", "Unable to restore file, please try again", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
				}
			}
		}
		/// <summary>
		/// Tries to open the file for read/write with no sharing. An IOException counts as locked,
		/// and the stream is closed again on success.
		/// </summary>
		private bool IsFileLocked(string filename)
		{
			FileInfo fileInfo = new FileInfo(filename);
			FileStream fileStream = null;
			try
			{
				fileStream = fileInfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
				DebugPrint.WriteLine("OPen file " + filename);
			}
			catch (IOException)
			{
				DebugPrint.WriteLine(string.Format("WARNING! file {0} is locked", filename));
				return true;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
				DebugPrint.WriteLine("CLose file " + filename);
			}
			return false;
		}
		/// <summary>
		/// In the instrument list, Page Down jumps to the first entry of the next group of eight
		/// programs on bank 0. For example, PrgCh 13 gives 13/8*8+8 = 16. From PrgCh 125 the target
		/// would be 128, so nothing moves.
		/// </summary>
		protected override void keyPageDownPressed()
		{
			if (this.isComboBoxOpen && this.comboboxType == EditMidiForm2.ComboboxType.Instrument)
			{
				int selectedItemIndex = this.comboboxList.getSelectedItemIndex();
				if (!this.engine.midiParameters.track[this.currentAdvacedEditTrack].IsDrumTrack)
				{
					GS_INSTRUMENT_NAME gS_INSTRUMENT_NAME = MidiEditor.GsNames[selectedItemIndex];
					int num = gS_INSTRUMENT_NAME.PrgCh / 8 * 8 + 8;
					if (num < 128)
					{
						int num2 = MidiEditor.InstrIndex(num, 0);
						this.comboboxList.scrollToItem(num2);
						this.comboboxList.selectItemByIndex(num2);
					}
				}
			}
		}
		/// <summary>
		/// Page Up targets the group before the current group's start: from PrgCh 13, 13/8*8-8 = 0.
		/// From PrgCh 5 the target is -8, so nothing moves.
		/// </summary>
		protected override void keyPageUpPressed()
		{
			if (this.isComboBoxOpen && this.comboboxType == EditMidiForm2.ComboboxType.Instrument)
			{
				int selectedItemIndex = this.comboboxList.getSelectedItemIndex();
				if (!this.engine.midiParameters.track[this.currentAdvacedEditTrack].IsDrumTrack)
				{
					GS_INSTRUMENT_NAME gS_INSTRUMENT_NAME = MidiEditor.GsNames[selectedItemIndex];
					int num = gS_INSTRUMENT_NAME.PrgCh / 8 * 8 - 8;
					if (num >= 0)
					{
						int num2 = MidiEditor.InstrIndex(num, 0);
						this.comboboxList.scrollToItem(num2);
						this.comboboxList.selectItemByIndex(num2);
					}
				}
			}
		}
		/// <summary>
		/// One row of the basic track list: number, instrument name, volume slider with value, and
		/// MUTE, SOLO and plus buttons. The owning form sets the texts, wires the handlers and
		/// decides which track the row shows.
		/// </summary>
		private class GUISongTrackRow : GUIView
		{
			private int x;
			private int y;
			private int w;
			private int h;
			private byte display;
			private int z;
			public GUIPanel trackBg;
			public GUILabel trackNum;
			public GUILabel trackInstrName;
			public GUIHorizontalSlider trackVolSlider;
			public GUILabel trackVolLab;
			public GUIButton trackMuteBtn;
			public GUIButton trackSoloBtn;
			public GUIButton trackPlusBtn;
			/// <summary>
			/// These skin panels are static. They are built by the first row constructed and reused
			/// by every later row, so all six rows share one set of images.
			/// </summary>
			private static GUIPanel trackSliderOver;
			private static GUIPanel trackSliderCursor;
			private static GUIPanel statusBtnBkg;
			private static GUIPanel plusBtnBkg;
			/// <summary>
			/// wsl and hsl set the volume slider's size (184 by 8). hText and hBtn set the label
			/// and button heights that are centred in the row.
			/// </summary>
			private int wsl = 184;
			private int hsl = 8;
			private int hText = 26;
			private int hBtn = 33;
			private uint bgColor = 6407917u;
			public uint defaultTextColor = 1580595u;
			public GUISongTrackRow(GUIController gCtrl, int x, int y, int w, int h) : base(gCtrl)
			{
				this.x = x;
				this.y = y;
				this.w = w;
				this.h = h;
				if (EditMidiForm2.GUISongTrackRow.trackSliderCursor == null)
				{
					EditMidiForm2.GUISongTrackRow.trackSliderCursor = new GUIPanel(this.gui);
					EditMidiForm2.GUISongTrackRow.trackSliderCursor.init("edit_slider_small_cursor_?.png", 1000, 350, this.z, 45, 27, 2, true, this.display);
					EditMidiForm2.GUISongTrackRow.trackSliderCursor.setVisible(false);
					EditMidiForm2.GUISongTrackRow.trackSliderCursor.draw();
				}
				if (EditMidiForm2.GUISongTrackRow.trackSliderOver == null)
				{
					EditMidiForm2.GUISongTrackRow.trackSliderOver = new GUIPanel(this.gui);
					EditMidiForm2.GUISongTrackRow.trackSliderOver.init("edit_slider_small_over_?.png", 1000, 350, this.z, this.wsl, this.hsl, 2, false, this.display);
					EditMidiForm2.GUISongTrackRow.trackSliderOver.setVisible(false);
					EditMidiForm2.GUISongTrackRow.trackSliderOver.draw();
				}
				if (EditMidiForm2.GUISongTrackRow.statusBtnBkg == null)
				{
					EditMidiForm2.GUISongTrackRow.statusBtnBkg = new GUIPanel(this.gui);
					EditMidiForm2.GUISongTrackRow.statusBtnBkg.init("edit_status_btn_?.png", 1000, 350, this.z, 40, this.hBtn, 3, true, this.display);
					EditMidiForm2.GUISongTrackRow.statusBtnBkg.setVisible(false);
					EditMidiForm2.GUISongTrackRow.statusBtnBkg.draw();
				}
				if (EditMidiForm2.GUISongTrackRow.plusBtnBkg == null)
				{
					EditMidiForm2.GUISongTrackRow.plusBtnBkg = new GUIPanel(this.gui);
					EditMidiForm2.GUISongTrackRow.plusBtnBkg.init("edit_plus_btn_?.png", 1000, 350, this.z, 35, this.hBtn, 3, true, this.display);
					EditMidiForm2.GUISongTrackRow.plusBtnBkg.setVisible(false);
					EditMidiForm2.GUISongTrackRow.plusBtnBkg.draw();
				}
				this.initializeComponents();
			}
			/// <summary>
			/// Lays the widgets out left to right from the row origin: number at +10, name at +50,
			/// slider at +290, value at +511, MUTE at +552, SOLO at +595 and plus at +640. Each is
			/// centred in the row height.
			/// </summary>
			protected override void initializeComponents()
			{
				this.trackBg = new GUIPanel(this.gui);
				this.trackBg.init("edit_song_track_bg.png", this.x, this.y, this.z, this.w, this.h, 1, false, this.display);
				this.trackBg.setVisible(false);
				this.trackBg.draw();
				this.trackNum = new GUILabel(this.gui);
				this.trackNum.init("01", this.x + 10, this.y + (this.h - this.hText) / 2, this.z, 25, this.hText, this.display);
				this.trackNum.setBackColor(this.bgColor);
				this.trackNum.setTextColor(this.defaultTextColor);
				this.trackNum.setTextFont(new GL_Font("TitilliumMaps26L-250wt", this.hText - 2));
				this.trackNum.setHorizAlign(0);
				this.trackNum.setVisible(false);
				this.trackNum.draw();
				this.trackInstrName = new GUILabel(this.gui);
				this.trackInstrName.init("GUITAR 1", this.x + 50, this.y + (this.h - this.hText) / 2, this.z, 200, this.hText, this.display);
				this.trackInstrName.setBackColor(this.bgColor);
				this.trackInstrName.setTextColor(this.defaultTextColor);
				this.trackInstrName.setTextFont(new GL_Font("TitilliumMaps26L-750wt", this.hText - 2));
				this.trackInstrName.setHorizAlign(0);
				this.trackInstrName.setVisible(false);
				this.trackInstrName.draw();
				int sliderX = this.x + 290;
				int sliderY = this.y + (this.h - this.hsl) / 2;
				this.trackVolSlider = new GUIHorizontalSlider(this.gui);
				this.trackVolSlider.setBorders(0, 0, 0);
				// The slider covers 0 to 127, the same as the track Volume values it shows.
				// Dragging is disabled, so it is moved by touch or by the encoder.
				this.trackVolSlider.init("edit_slider_small_bg.png", sliderX, sliderY, this.z, this.wsl, this.hsl, 1, false, (byte)0);
				this.trackVolSlider.initForeground(EditMidiForm2.GUISongTrackRow.trackSliderOver);
				this.trackVolSlider.initKnob(EditMidiForm2.GUISongTrackRow.trackSliderCursor);
				this.trackVolSlider.disableMouseDragEvent();
				this.trackVolSlider.setMaxValue(127);
				this.trackVolSlider.setMinValue(0);
				this.trackVolSlider.setCurrentValue(0);
				this.trackVolSlider.setVisible(false);
				this.trackVolSlider.draw();
				int volTextHeight = 20;
				this.trackVolLab = new GUILabel(this.gui);
				this.trackVolLab.init("000", this.x + 511, this.y + (this.h - volTextHeight) / 2, this.z, 30, volTextHeight, this.display);
				this.trackVolLab.setBackColor(this.bgColor);
				this.trackVolLab.setTextColor(this.defaultTextColor);
				this.trackVolLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", volTextHeight));
				this.trackVolLab.setHorizAlign(2);
				this.trackVolLab.setVisible(false);
				this.trackVolLab.draw();
				uint btnTextColor = 16777215u;
				uint btnSelectedTextColor = 16777215u;
				this.trackMuteBtn = new GUIButton(this.gui);
				this.trackMuteBtn.init(EditMidiForm2.GUISongTrackRow.statusBtnBkg, this.x + 552, this.y + (this.h - this.hBtn) / 2, this.z, this.display);
				this.trackMuteBtn.setBackColor(this.bgColor);
				this.trackMuteBtn.setHorizAlign(6);
				this.trackMuteBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 16));
				this.trackMuteBtn.setText("MUTE");
				this.trackMuteBtn.setTextColorForState(btnTextColor, GUIButton.States.DEFAULT);
				this.trackMuteBtn.setTextColorForState(btnSelectedTextColor, GUIButton.States.SELECTED);
				this.trackMuteBtn.setState(GUIButton.States.DEFAULT);
				this.trackMuteBtn.setVisible(false);
				this.trackMuteBtn.draw();
				this.trackSoloBtn = new GUIButton(this.gui);
				this.trackSoloBtn.init(EditMidiForm2.GUISongTrackRow.statusBtnBkg, this.x + 595, this.y + (this.h - this.hBtn) / 2, this.z, this.display);
				this.trackSoloBtn.setBackColor(this.bgColor);
				this.trackSoloBtn.setHorizAlign(6);
				this.trackSoloBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 16));
				this.trackSoloBtn.setText("SOLO");
				this.trackSoloBtn.setTextColorForState(btnTextColor, GUIButton.States.DEFAULT);
				this.trackSoloBtn.setTextColorForState(btnSelectedTextColor, GUIButton.States.SELECTED);
				this.trackSoloBtn.setState(GUIButton.States.DEFAULT);
				this.trackSoloBtn.setVisible(false);
				this.trackSoloBtn.draw();
				this.trackPlusBtn = new GUIButton(this.gui);
				this.trackPlusBtn.init(EditMidiForm2.GUISongTrackRow.plusBtnBkg, this.x + 640, this.y + (this.h - this.hBtn) / 2, this.z, this.display);
				this.trackPlusBtn.setBackColor(this.bgColor);
				this.trackPlusBtn.setHorizAlign(6);
				this.trackPlusBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 16));
				this.trackPlusBtn.setText("");
				this.trackPlusBtn.setTextColorForState(btnTextColor, GUIButton.States.DEFAULT);
				this.trackPlusBtn.setTextColorForState(btnSelectedTextColor, GUIButton.States.SELECTED);
				this.trackPlusBtn.setState(GUIButton.States.DEFAULT);
				this.trackPlusBtn.setVisible(false);
				this.trackPlusBtn.draw();
			}
			/// <summary>
			/// Sets each widget's visibility and redraws it. Show and Hide on the row call this
			/// through the overrides below.
			/// </summary>
			private void setComponentsVisible(bool value)
			{
				this.trackBg.setVisible(value);
				this.trackBg.draw();
				this.trackNum.setVisible(value);
				this.trackNum.draw();
				this.trackInstrName.setVisible(value);
				this.trackInstrName.draw();
				this.trackVolSlider.setVisible(value);
				this.trackVolSlider.draw();
				this.trackVolLab.setVisible(value);
				this.trackVolLab.draw();
				this.trackMuteBtn.setVisible(value);
				this.trackMuteBtn.draw();
				this.trackSoloBtn.setVisible(value);
				this.trackSoloBtn.draw();
				this.trackPlusBtn.setVisible(value);
				this.trackPlusBtn.draw();
			}
			protected override void showComponents()
			{
				this.setComponentsVisible(true);
			}
			protected override void hideComponents()
			{
				this.setComponentsVisible(false);
			}
		}
		/// <summary>
		/// One master effect row: title, effect name with a drop-down arrow, a "VAL" caption, the
		/// level value, and a 0 to 127 level slider. The form uses two of these, for reverb and
		/// chorus.
		/// </summary>
		private class GUISongEffectRow : GUIView
		{
			private int x;
			private int y;
			private int w;
			private int h;
			private byte display;
			private int z;
			public GUIPanel effectBg;
			public GUILabel effectLab;
			public GUILabel effectName;
			public GUIPanel effectNameBtn;
			public GUIHorizontalSlider effectVolSlider;
			public GUILabel effectValDescr;
			public GUILabel effectVolLab;
			/// <summary>
			/// The slider skins are static and built once by the first effect row, so both rows use
			/// the same images.
			/// </summary>
			private static GUIPanel effectSliderOver;
			private static GUIPanel effectSliderCursor;
			private int wsl1 = 254;
			private int hsl1 = 11;
			private int hText = 20;
			private uint bgColor = 14277339u;
			private uint textColor = 1580595u;
			public GUISongEffectRow(GUIController gCtrl, int x, int y, int w, int h) : base(gCtrl)
			{
				this.x = x;
				this.y = y;
				this.w = w;
				this.h = h;
				if (EditMidiForm2.GUISongEffectRow.effectSliderCursor == null)
				{
					EditMidiForm2.GUISongEffectRow.effectSliderCursor = new GUIPanel(this.gui);
					EditMidiForm2.GUISongEffectRow.effectSliderCursor.init("edit_slider_cursor_?.png", 1000, 300, this.z, 45, 27, 2, true, this.display);
					EditMidiForm2.GUISongEffectRow.effectSliderCursor.setVisible(false);
					EditMidiForm2.GUISongEffectRow.effectSliderCursor.draw();
				}
				if (EditMidiForm2.GUISongEffectRow.effectSliderOver == null)
				{
					EditMidiForm2.GUISongEffectRow.effectSliderOver = new GUIPanel(this.gui);
					EditMidiForm2.GUISongEffectRow.effectSliderOver.init("edit_slider_over_?.png", 1000, 300, this.z, this.wsl1, this.hsl1, 2, false, this.display);
					EditMidiForm2.GUISongEffectRow.effectSliderOver.setVisible(false);
					EditMidiForm2.GUISongEffectRow.effectSliderOver.draw();
				}
				this.initializeComponents();
			}
			protected override void initializeComponents()
			{
				this.effectBg = new GUIPanel(this.gui);
				this.effectBg.init("edit_song_effect_bg.png", this.x, this.y, this.z, this.w, this.h, 1, false, this.display);
				this.effectBg.setVisible(false);
				this.effectBg.draw();
				this.effectLab = new GUILabel(this.gui);
				this.effectLab.init("EFFECT", this.x + 10, this.y + (this.h - this.hText) / 2, this.z, 87, this.hText, this.display);
				this.effectLab.setBackColor(this.bgColor);
				this.effectLab.setTextColor(this.textColor);
				this.effectLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", this.hText));
				this.effectLab.setHorizAlign(0);
				this.effectLab.setVisible(false);
				this.effectLab.draw();
				this.effectName = new GUILabel(this.gui);
				this.effectName.init("Effect", this.x + 103, this.y + (this.h - this.hText) / 2, this.z, 135, this.hText, this.display);
				this.effectName.setBackColor(16777215u);
				this.effectName.setTextColor(this.textColor);
				this.effectName.setTextFont(new GL_Font("TitilliumMaps26L-750wt", this.hText));
				this.effectName.setHorizAlign(0);
				this.effectName.setVisible(false);
				this.effectName.draw();
				this.effectNameBtn = new GUIPanel(this.gui);
				// This arrow and the name label both open the effect type list. extendTouchArea
				// enlarges its small 19 by 11 tap area by 5 pixels.
				this.effectNameBtn.init("combobox_btn_dn.png", this.x + 245, this.y + (this.h - 11) / 2, this.z, 19, 11, 1, true, this.display);
				this.effectNameBtn.extendTouchArea(5, 5);
				this.effectNameBtn.setVisible(false);
				this.effectNameBtn.draw();
				this.effectValDescr = new GUILabel(this.gui);
				this.effectValDescr.init("VAL", this.x + 278, this.y + (this.h - this.hText) / 2, this.z, 35, this.hText, this.display);
				this.effectValDescr.setBackColor(this.bgColor);
				this.effectValDescr.setTextColor(this.textColor);
				this.effectValDescr.setTextFont(new GL_Font("TitilliumMaps26L-750wt", this.hText));
				this.effectValDescr.setHorizAlign(0);
				this.effectValDescr.setVisible(false);
				this.effectValDescr.draw();
				this.effectVolLab = new GUILabel(this.gui);
				this.effectVolLab.init("000", this.x + 313, this.y + (this.h - this.hText) / 2, this.z, 35, this.hText, this.display);
				this.effectVolLab.setBackColor(this.bgColor);
				this.effectVolLab.setTextColor(this.textColor);
				this.effectVolLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", this.hText));
				this.effectVolLab.setHorizAlign(2);
				this.effectVolLab.setVisible(false);
				this.effectVolLab.draw();
				int sliderX = this.x + 393;
				// Unlike the other rows, the slider is placed at a fixed 16 pixels below the row
				// top, not centred by height.
				int sliderY = this.y + 16;
				this.effectVolSlider = new GUIHorizontalSlider(this.gui);
				this.effectVolSlider.setBorders(0, 0, 0);
				this.effectVolSlider.init("edit_slider_bg.png", sliderX, sliderY, this.z, this.wsl1, this.hsl1, 1, false, (byte)0);
				this.effectVolSlider.initForeground(EditMidiForm2.GUISongEffectRow.effectSliderOver);
				this.effectVolSlider.initKnob(EditMidiForm2.GUISongEffectRow.effectSliderCursor);
				this.effectVolSlider.disableMouseDragEvent();
				this.effectVolSlider.setMaxValue(127);
				this.effectVolSlider.setMinValue(0);
				this.effectVolSlider.setCurrentValue(0);
				this.effectVolSlider.setVisible(false);
				this.effectVolSlider.draw();
			}
			private void setComponentsVisible(bool value)
			{
				this.effectBg.setVisible(value);
				this.effectLab.setVisible(value);
				this.effectName.setVisible(value);
				this.effectNameBtn.setVisible(value);
				this.effectValDescr.setVisible(value);
				this.effectVolLab.setVisible(value);
				this.effectVolSlider.setVisible(value);
				this.effectBg.draw();
				this.effectLab.draw();
				this.effectName.draw();
				this.effectNameBtn.draw();
				this.effectValDescr.draw();
				this.effectVolLab.draw();
				this.effectVolSlider.draw();
			}
			protected override void showComponents()
			{
				this.setComponentsVisible(true);
			}
			protected override void hideComponents()
			{
				this.setComponentsVisible(false);
			}
		}
		/// <summary>
		/// One labelled slider row of the advanced view: parameter name, "VAL" caption, numeric
		/// value and a wide slider. The form builds four of them and changes the range of the pan
		/// row only.
		/// </summary>
		private class GUISongAdvancedRow : GUIView
		{
			private int x;
			private int y;
			private int w;
			private int h;
			private byte display;
			private int z;
			public GUILabel paramName;
			public GUILabel paramValDescr;
			public GUILabel paramVal;
			public GUIHorizontalSlider paramSlider;
			/// <summary>
			/// The slider skins are static and built by the first row constructed, so all four
			/// parameter rows share them.
			/// </summary>
			private static GUIPanel paramSliderOver;
			private static GUIPanel paramSliderCursor;
			private int wsl = 350;
			private int hsl = 14;
			private int hText = 22;
			private uint bgColor = 6407917u;
			private uint textColor = 1580595u;
			public GUISongAdvancedRow(GUIController gCtrl, int x, int y, int w, int h) : base(gCtrl)
			{
				this.x = x;
				this.y = y;
				this.w = w;
				this.h = h;
				if (EditMidiForm2.GUISongAdvancedRow.paramSliderCursor == null)
				{
					EditMidiForm2.GUISongAdvancedRow.paramSliderCursor = new GUIPanel(this.gui);
					EditMidiForm2.GUISongAdvancedRow.paramSliderCursor.init("edit_adv_slider_cursor_?.png", 1000, 300, this.z, 45, 27, 2, true, this.display);
					EditMidiForm2.GUISongAdvancedRow.paramSliderCursor.setVisible(false);
					EditMidiForm2.GUISongAdvancedRow.paramSliderCursor.draw();
				}
				if (EditMidiForm2.GUISongAdvancedRow.paramSliderOver == null)
				{
					EditMidiForm2.GUISongAdvancedRow.paramSliderOver = new GUIPanel(this.gui);
					EditMidiForm2.GUISongAdvancedRow.paramSliderOver.init("edit_adv_slider_over_?.png", 1000, 300, this.z, this.wsl, this.hsl, 2, true, this.display);
					EditMidiForm2.GUISongAdvancedRow.paramSliderOver.setVisible(false);
					EditMidiForm2.GUISongAdvancedRow.paramSliderOver.draw();
				}
				this.initializeComponents();
			}
			protected override void initializeComponents()
			{
				this.paramName = new GUILabel(this.gui);
				this.paramName.init("PARAM 1", this.x + 10, this.y + (this.h - this.hText) / 2, this.z, 167, this.hText, this.display);
				this.paramName.setBackColor(this.bgColor);
				this.paramName.setTextColor(this.textColor);
				this.paramName.setTextFont(new GL_Font("TitilliumMaps26L-750wt", this.hText));
				this.paramName.setHorizAlign(0);
				this.paramName.setVisible(false);
				this.paramName.draw();
				this.paramValDescr = new GUILabel(this.gui);
				this.paramValDescr.init("VAL", this.x + 179, this.y + (this.h - this.hText) / 2, this.z, 38, this.hText, this.display);
				this.paramValDescr.setBackColor(this.bgColor);
				this.paramValDescr.setTextColor(this.textColor);
				this.paramValDescr.setTextFont(new GL_Font("TitilliumMaps26L-750wt", this.hText));
				this.paramValDescr.setHorizAlign(0);
				this.paramValDescr.setVisible(false);
				this.paramValDescr.draw();
				this.paramVal = new GUILabel(this.gui);
				this.paramVal.init("000", this.x + 217, this.y + (this.h - this.hText) / 2, this.z, 38, this.hText, this.display);
				this.paramVal.setBackColor(this.bgColor);
				this.paramVal.setTextColor(this.textColor);
				this.paramVal.setTextFont(new GL_Font("TitilliumMaps26L-750wt", this.hText));
				this.paramVal.setHorizAlign(2);
				this.paramVal.setVisible(false);
				this.paramVal.draw();
				int sliderX = this.x + 296;
				int sliderY = this.y + (this.h - this.hsl) / 2;
				this.paramSlider = new GUIHorizontalSlider(this.gui);
				this.paramSlider.setBorders(0, 0, 0);
				// The default range is 0 to 127, which suits volume, reverb and chorus as stored.
				// The form widens the pan row to -64 to 63 after construction.
				this.paramSlider.init("edit_adv_slider_bg.png", sliderX, sliderY, this.z, this.wsl, this.hsl, 1, true, (byte)0);
				this.paramSlider.initForeground(EditMidiForm2.GUISongAdvancedRow.paramSliderOver);
				this.paramSlider.initKnob(EditMidiForm2.GUISongAdvancedRow.paramSliderCursor);
				this.paramSlider.disableMouseDragEvent();
				this.paramSlider.setMaxValue(127);
				this.paramSlider.setMinValue(0);
				this.paramSlider.setCurrentValue(0);
				this.paramSlider.setVisible(false);
				this.paramSlider.draw();
			}
			private void setComponentsVisible(bool value)
			{
				this.paramName.setVisible(value);
				this.paramValDescr.setVisible(value);
				this.paramVal.setVisible(value);
				this.paramSlider.setVisible(value);
				this.paramName.draw();
				this.paramValDescr.draw();
				this.paramVal.draw();
				this.paramSlider.draw();
			}
			protected override void showComponents()
			{
				this.setComponentsVisible(true);
			}
			protected override void hideComponents()
			{
				this.setComponentsVisible(false);
			}
		}
		/// <summary>
		/// Tells editParamFromCombobox which value the open list edits. None is the default before
		/// any list has been opened.
		/// </summary>
		private enum ComboboxType
		{
			None,
			ReverbEffect,
			ChorusEffect,
			Instrument,
			Velocity,
			Transpose,
			Insert
		}
	}
}
