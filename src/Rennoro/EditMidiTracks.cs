/*
 * Builds and drives a song mixer page with two effect rows for reverb and chorus, an optional
 * master-keyboard patch selector, and six reusable track rows that page through the in-use MIDI
 * tracks six at a time. Callers first hand over the track array, the effect object, the
 * engine-send delegates and the optional note graph, detail view and patch editor through the set
 * methods, and then show the view. Showing rebuilds the list of in-use track indices, fills the
 * rows from it and subscribes the input handlers; hiding unsubscribes them. Each handler maps the
 * sending widget back to a row and the row to a MIDI track index through the scroll offset. It
 * then writes the change into the shared track or effect object and forwards it through the
 * delegates. Encoder, enter, escape and arrow keys go to the open combobox first, and otherwise to
 * paging or to the focused slider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GUI;

namespace Rennoro
{
	class EditMidiTracks : GUIView
	{
		/// <summary>
		/// One reusable row of track controls. updateTrackInfo rewrites its text and state whenever
		/// the view pages, so the same six instances serve every in-use track. All widgets are
		/// created hidden.
		/// </summary>
		private class GUISongTrackRow : GUIView
		{
			public GUIPanel trackBg;
			public GUILabel trackNum;
			public GUILabel trackInstrName;
			public GUIHorizontalSlider trackVolSlider;
			public GUILabel trackVolLab;
			public GUIButton trackMuteBtn;
			public GUIButton trackSoloBtn;
			public GUIButton trackPlusBtn;

			int x;
			int y;
			int w;
			int h;
			/// <summary>
			/// Shared by every row: the first row constructed fetches these panels from Program,
			/// and later rows reuse the same instances as slider foreground, slider knob and button
			/// backgrounds.
			/// </summary>
			static GUIPanel trackSliderOver = null;
			static GUIPanel trackSliderCursor = null;
			static GUIPanel statusBtnBkg = null;
			static GUIPanel plusBtnBkg = null;

			byte display;
			int z = 0;

			/// <summary>
			/// Slider size; the slider is centered vertically in the row, so for a row height of 51
			/// it sits at y + (51 - 8) / 2 = y + 21.
			/// </summary>
			int wsl = 184;
			int hsl = 8;

			/// <summary>
			/// Label and button heights used for vertical centering: in a 51-pixel row, labels sit
			/// 12 pixels and buttons 9 pixels below the row top.
			/// </summary>
			int hText = 26;
			int hBtn = 33;

			uint bgColor = 0xBEBEBE;
			/// <summary>
			/// Public so that drawNoteGraphIcon can restore this colour on rows that lose the
			/// note-graph highlight.
			/// </summary>
			public uint defaultTextColor = 0x181E33;

			/**
			 * Inizializza GUISongTrackRow
			 * @param	GUIController GUIController object
			 * @param	x coordinata X
			 * @param	y coordinata Y
			 */
			public GUISongTrackRow(GUIController gCtrl, int x, int y, int w, int h) : base(gCtrl)
			{
				this.x = x;
				this.y = y;
				this.w = w;
				this.h = h;

				// Each static panel is filled only once, on the first row built; the null checks
				// keep later rows from fetching new ones.
				if (trackSliderCursor == null)
				{
					trackSliderCursor = Program.getSliderCursor184();
				}

				if (trackSliderOver == null)
				{
					trackSliderOver = Program.getSliderOver184();
				}

				if (statusBtnBkg == null)
				{
					statusBtnBkg = Program.getStatusBtnBkg();
				}

				if (plusBtnBkg == null)
				{
					plusBtnBkg = Program.getPlusBtnBkg();
				}

				// Runs after the shared panels are set, because the volume slider takes them as
				// its foreground and knob.
				initializeComponents();
			}

			protected override void initializeComponents()
			{
				trackBg = new GUIPanel(gui);
				trackBg.init("edit_song_track_bg.png", x, y, z, w, h, 1, false, display);
				trackBg.setVisible(false);
				trackBg.draw();

				trackNum = new GUILabel(gui);
				// Placeholder text; updateTrackInfo replaces it with the two-digit track number
				// before the row is shown.
				trackNum.init("01", x + 10, y + (h - hText) / 2, z, 25, hText, display);
				trackNum.setBackColor(bgColor);
				trackNum.setTextColor(defaultTextColor);
				trackNum.setTextFont(new GL_Font("TitilliumMaps26L-250wt", hText - 2));
				trackNum.setHorizAlign(0);
				trackNum.setVisible(false);
				trackNum.draw();

				trackInstrName = new GUILabel(gui);
				trackInstrName.init("GUITAR 1", x + 50, y + (h - hText) / 2, z, 200, hText, display);
				trackInstrName.setBackColor(bgColor);
				trackInstrName.setTextColor(defaultTextColor);
				trackInstrName.setTextFont(new GL_Font("TitilliumMaps26L-750wt", hText - 2));
				trackInstrName.setHorizAlign(0);
				trackInstrName.setVisible(false);
				trackInstrName.draw();

				int sliderX = x + 290;
				int sliderY = y + (h - hsl) / 2;
				trackVolSlider = new GUIHorizontalSlider(gui);
				trackVolSlider.setBorders(0, 0, 0);
				trackVolSlider.init("edit_slider_small_bg.png", sliderX, sliderY, z, wsl, hsl, 1, false, 0);
				trackVolSlider.initForeground(trackSliderOver);
				trackVolSlider.initKnob(trackSliderCursor);
				// Mouse dragging is disabled; value changes reach this view through OnCursorMoving
				// and through encoderChanged.
				trackVolSlider.disableMouseDragEvent();
				// The range is 0 to 127, the span of a 7-bit MIDI value, which
				// trackVolSlider_OnCursorMoving stores in Track.Volume.
				trackVolSlider.setMaxValue(127);
				trackVolSlider.setMinValue(0);
				trackVolSlider.setCurrentValue(0);
				trackVolSlider.setVisible(false);
				trackVolSlider.draw();

				int hlab = 20;
				trackVolLab = new GUILabel(gui);
				trackVolLab.init("000", x + 511, y + (h - hlab) / 2, z, 30, hlab, display);
				trackVolLab.setBackColor(bgColor);
				trackVolLab.setTextColor(defaultTextColor);
				trackVolLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", hlab));
				trackVolLab.setHorizAlign(2);
				trackVolLab.setVisible(false);
				trackVolLab.draw();

				uint specialGreen = 0x000000;
				uint specialWhite = 0x000000;

				trackMuteBtn = new GUIButton(gui);
				trackMuteBtn.init(statusBtnBkg, x + 552, y + (h - hBtn) / 2, z, display);
				trackMuteBtn.setBackColor(bgColor);
				trackMuteBtn.setHorizAlign(6);
				trackMuteBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 16));
				trackMuteBtn.setText("MUTE");
				// The text colour follows the button state: DEFAULT when off, SELECTED when the
				// track is muted or soloed.
				trackMuteBtn.setTextColorForState(specialWhite, GUIButton.States.DEFAULT);
				trackMuteBtn.setTextColorForState(specialGreen, GUIButton.States.SELECTED);
				trackMuteBtn.setState(GUIButton.States.DEFAULT);
				trackMuteBtn.setVisible(false);
				trackMuteBtn.draw();

				trackSoloBtn = new GUIButton(gui);
				trackSoloBtn.init(statusBtnBkg, x + 595, y + (h - hBtn) / 2, z, display);
				trackSoloBtn.setBackColor(bgColor);
				trackSoloBtn.setHorizAlign(6);
				trackSoloBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 16));
				trackSoloBtn.setText("SOLO");
				trackSoloBtn.setTextColorForState(specialWhite, GUIButton.States.DEFAULT);
				trackSoloBtn.setTextColorForState(specialGreen, GUIButton.States.SELECTED);
				trackSoloBtn.setState(GUIButton.States.DEFAULT);
				trackSoloBtn.setVisible(false);
				trackSoloBtn.draw();

				trackPlusBtn = new GUIButton(gui);
				trackPlusBtn.init(plusBtnBkg, x + 640, y + (h - hBtn) / 2, z, display);
				trackPlusBtn.setBackColor(bgColor);
				trackPlusBtn.setHorizAlign(6);
				trackPlusBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 16));
				trackPlusBtn.setText("");
				trackPlusBtn.setTextColorForState(specialWhite, GUIButton.States.DEFAULT);
				trackPlusBtn.setTextColorForState(specialGreen, GUIButton.States.SELECTED);
				trackPlusBtn.setState(GUIButton.States.DEFAULT);
				trackPlusBtn.setVisible(false);
				trackPlusBtn.draw();
			}

			/// <summary>
			/// Toggles every widget of the row together and redraws each one, so a hidden row
			/// leaves nothing on screen.
			/// </summary>
			private void setComponentsVisible(bool value)
			{
				trackBg.setVisible(value);
				trackBg.draw();

				trackNum.setVisible(value);
				trackNum.draw();

				trackInstrName.setVisible(value);
				trackInstrName.draw();

				trackVolSlider.setVisible(value);
				trackVolSlider.draw();

				trackVolLab.setVisible(value);
				trackVolLab.draw();

				trackMuteBtn.setVisible(value);
				trackMuteBtn.draw();

				trackSoloBtn.setVisible(value);
				trackSoloBtn.draw();

				trackPlusBtn.setVisible(value);
				trackPlusBtn.draw();
			}

			protected override void showComponents()
			{
				setComponentsVisible(true);
			}

			protected override void hideComponents()
			{
				setComponentsVisible(false);
			}
		}

		/// <summary>
		/// A row with a label, a clickable effect-type name with an arrow, and a level slider. The
		/// view builds two, one for reverb and one for chorus, and sets their label text afterward.
		/// </summary>
		private class GUISongEffectRow : GUIView
		{
			public GUIPanel effectBg;
			public GUILabel effectLab;
			public GUILabel effectName;
			public GUIPanel effectNameBtn;
			public GUIHorizontalSlider effectVolSlider;
			public GUILabel effectVolLab;

			int x;
			int y;
			int w;
			int h;
			/// <summary>
			/// Shared by both effect rows. They are built once, on the first constructor call,
			/// placed off to the side and hidden, then attached to each row's slider as its
			/// foreground and knob.
			/// </summary>
			static GUIPanel effectSliderOver = null;
			static GUIPanel effectSliderCursor = null;

			byte display;
			int z = 0;

			int wsl1 = 254;
			int hsl1 = 11;

			int hText = 20;

			uint bgColor = 0xD9DADB;
			uint textColor = 0x181E33;

			/**
			 * Inizializza GUISongEffectRow
			 * @param	GUIController GUIController object
			 * @param	x coordinata X
			 * @param	y coordinata Y
			 */
			public GUISongEffectRow(GUIController gCtrl, int x, int y, int w, int h) : base(gCtrl)
			{
				this.x = x;
				this.y = y;
				this.w = w;
				this.h = h;

				if (effectSliderCursor == null)
				{
					effectSliderCursor = new GUIPanel(gui);
					effectSliderCursor.init("edit_slider_cursor_?.png", 1000, 300, z, 45, 27, 2, true, display);
					effectSliderCursor.setVisible(false);
					effectSliderCursor.draw();
				}

				if (effectSliderOver == null)
				{
					effectSliderOver = new GUIPanel(gui);
					effectSliderOver.init("edit_slider_over_?.png", 1000, 300, z, wsl1, hsl1, 2, false, display);
					effectSliderOver.setVisible(false);
					effectSliderOver.draw();
				}

				initializeComponents();
			}

			protected override void initializeComponents()
			{
				effectBg = new GUIPanel(gui);
				effectBg.init("edit_song_effect_bg.png", x, y, z, w, h, 1, false, display);
				effectBg.setVisible(false);
				effectBg.draw();

				effectLab = new GUILabel(gui);
				// Placeholder; the outer view's initializeComponents sets REVERB or CHORUS after
				// construction.
				effectLab.init("EFFECT", x + 10, y + (h - hText) / 2, z, 87, hText, display);
				effectLab.setBackColor(bgColor);
				effectLab.setTextColor(textColor);
				effectLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", hText));
				effectLab.setHorizAlign(0);
				effectLab.setVisible(false);
				effectLab.draw();

				effectName = new GUILabel(gui);
				effectName.init("Effect", x + 103, y + (h - hText) / 2, z, 113, hText, display);
				effectName.setBackColor(0xffffff);
				effectName.setTextColor(textColor);
				effectName.setTextFont(new GL_Font("TitilliumMaps26L-750wt", hText));
				effectName.setHorizAlign(0);
				effectName.setVisible(false);
				effectName.draw();

				effectNameBtn = new GUIPanel(gui);
				// Arrow beside the name. Its touch area is widened by 5 so the small 19x11 image
				// is easier to hit, and it opens the same combobox as the name label.
				effectNameBtn.init("combobox_btn_dn.png", x + 219, y + (h - 11) / 2, z, 19, 11, 1, true, display);
				effectNameBtn.extendTouchArea(5, 5);
				effectNameBtn.setVisible(false);
				effectNameBtn.draw();

				effectVolLab = new GUILabel(gui);
				effectVolLab.init("000", 512, y + (h - hText) / 2, z, 28, hText, display);
				effectVolLab.setBackColor(bgColor);
				effectVolLab.setTextColor(textColor);
				effectVolLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", hText));
				effectVolLab.setHorizAlign(2);
				effectVolLab.setVisible(false);
				effectVolLab.draw();

				// The slider sits a fixed 16 pixels below the row top rather than being centered.
				int sliderY = y + 16;
				effectVolSlider = new GUIHorizontalSlider(gui);
				effectVolSlider.setBorders(0, 0, 0);
				effectVolSlider.init("edit_slider_bg.png", 290, sliderY, z, 184, hsl1, 1, false, 0);
				effectVolSlider.initForeground(effectSliderOver);
				effectVolSlider.initKnob(effectSliderCursor);
				effectVolSlider.disableMouseDragEvent();
				effectVolSlider.setMaxValue(127);
				effectVolSlider.setMinValue(0);
				effectVolSlider.setCurrentValue(0);
				effectVolSlider.setVisible(false);
				effectVolSlider.draw();
			}

			/// <summary>
			/// Sets the visibility of all six widgets first and then draws them.
			/// </summary>
			private void setComponentsVisible(bool value)
			{
				effectBg.setVisible(value);
				effectLab.setVisible(value);
				effectName.setVisible(value);
				effectNameBtn.setVisible(value);
				effectVolLab.setVisible(value);
				effectVolSlider.setVisible(value);
				effectBg.draw();
				effectLab.draw();
				effectName.draw();
				effectNameBtn.draw();
				effectVolLab.draw();
				effectVolSlider.draw();
			}

			protected override void showComponents()
			{
				setComponentsVisible(true);
			}

			protected override void hideComponents()
			{
				setComponentsVisible(false);
			}
		}

		/// <summary>
		/// MIDI track indices of the in-use tracks in ascending order; row i on screen shows
		/// activeTracks[scrollOffset + i].
		/// </summary>
		private List<int> activeTracks;
		private Engine engine;

		public static int WIDTH = 679;
		public static int HEIGHT = 391;

		/// <summary>
		/// Position in activeTracks of the first visible row. scrollUp and scrollDown keep it at 0
		/// or a multiple of scrollStep.
		/// </summary>
		int scrollOffset;
		int scrollStep;
		/// <summary>
		/// Decides whether the master-keyboard patch widgets are shown and wired; setPatchEditor
		/// ties it to whether a patch editor was supplied.
		/// </summary>
		bool showPatch;

		int z;
		byte display;
		int x0;

		/* buttons */
		private GUIPanel backPanel;

		private GUISongEffectRow effectReverbRow;
		private GUISongEffectRow effectChorusRow;
		/// <summary>
		/// Exactly six rows are built, matching scrollStep, and encoderChanged addresses them by
		/// index 0 to 5.
		/// </summary>
		private GUISongTrackRow[] visibleTrackRows = new GUISongTrackRow[6];

		private GUIPanel scrollBtnUp;
		private GUIPanel scrollBtnDn;

		private GUILabel masteKeybLab;
		private GUILabel masterKeybLab_val;
		private GUIPanel patchBtn;
		private GUIPanel patchBg;

		private GUIPanel trackNoteIcon = null;

		/// <summary>
		/// Stores the caller's array and effect object. Every edit in this view is written straight
		/// into them through these references, and fillActiveTrackList reads InUse from them.
		/// </summary>
		public void setDataRef(MidiEditor.Track[] list, MidiEditor.Effect fx)
		{
			allTracks = list;
			effect = fx;
		}

		MidiEditor.Track[] allTracks;
		MidiEditor.Effect effect;

		/// <summary>
		/// Builds all widgets hidden. engine is assigned after initializeComponents, which does not
		/// use it, and showPatch starts true until setPatchEditor decides.
		/// </summary>
		public EditMidiTracks(GUIController gCtrl) : base(gCtrl)
		{
			combobox = Program.getCombobox();
			activeTracks = new List<int>();
			scrollOffset = 0;
			scrollStep = 6; // num tracks shown
			advTrackView = null;
			initializeComponents();
			engine = Program.engine;
			showPatch = true;
		}

		/// <summary>
		/// Optional callbacks. When one is null, sendTrackToEngine or sendEffectToEngine skips the
		/// send and the edit stays only in the data objects.
		/// </summary>
		protected EngineSendTrackDelegate engineSendTrackDelegate;
		protected EngineSendEffectDelegate engineSendEffectDelegate;

		public void setEngineSendDelegate(EngineSendTrackDelegate trkDeleg, EngineSendEffectDelegate efxDeleg)
		{
			engineSendTrackDelegate = trkDeleg;
			engineSendEffectDelegate = efxDeleg;
		}

		/// <summary>
		/// Optional note graph and its channel label; every drawing method checks noteGraphBar for
		/// null first.
		/// </summary>
		private GUIEditTrackBar noteGraphBar = null;
		private GUILabel noteGraphChLab = null;

		public void setNoteGraphView(GUIEditTrackBar noteBar, GUILabel noteLab)
		{
			noteGraphBar = noteBar;
			noteGraphChLab = noteLab;
		}

		/// <summary>
		/// Optional detail view opened by a row's plus button; without it the plus button does
		/// nothing.
		/// </summary>
		private EditMidiTrackAdv advTrackView;

		public void setAdvTrackView(EditMidiTrackAdv advView)
		{
			advTrackView = advView;
		}

		private RefPatchEditor refPatchEditor = null;
		/// <summary>
		/// Shown in the patch label when the song has no patch, and listed as item 0 of the patch
		/// combobox.
		/// </summary>
		string noPatchText = "<none>";

		public void setPatchEditor(RefPatchEditor patch)
		{
			refPatchEditor = patch;
			if (refPatchEditor == null)
			{
				showPatch = false;
			}
			else
			{
				showPatch = true;
			}
		}

		/// <summary>
		/// Read by linkSongBasicEvents, which then wires only the plus buttons, and passed to every
		/// slider in updateTrackInfo and updateEffectInfo. A change takes effect on the next show
		/// or refresh.
		/// </summary>
		private bool readonlyMode = false;

		public void setReadonlyMode(bool readmode)
		{
			readonlyMode = readmode;
		}

		/// <summary>
		/// The channel is the 0-based MIDI track index from getActiveTrackIndex, not the row
		/// number.
		/// </summary>
		protected void sendTrackToEngine(int channel, MidiTrackSettingsParameters type, int val)
		{
			if (engineSendTrackDelegate != null)
				engineSendTrackDelegate(channel, type, val);
		}

		protected void sendEffectToEngine(MidiSettingsParameters type, int val)
		{
			if (engineSendEffectDelegate != null)
				engineSendEffectDelegate(type, val);
		}

		private ComboboxView combobox;

		/// <summary>
		/// The order matters: the offset is reset and the active list rebuilt before
		/// updateVisibleTrackInfo reads them. Handlers are subscribed here once per show and
		/// removed in hideComponents, so repeated shows never attach the same handler twice.
		/// </summary>
		protected override void showComponents()
		{
			Program.helpForm.setWindow("editmidi1");
			scrollOffset = 0;
			fillActiveTrackList();

			backPanel.setVisible(true);
			backPanel.draw();

			if (showPatch && refPatchEditor != null)
			{
				// Looks up the patch stored for the current song path; a null Name shows
				// noPatchText instead.
				PatchInfos p = refPatchEditor.GetPatchForSong(engine.actualPath);
				if (p.Name != null)
				{
					masterKeybLab_val.setText(p.Name);
				}
				else
				{
					masterKeybLab_val.setText(noPatchText);
				}

				masteKeybLab.setVisible(true);
				masteKeybLab.draw();

				masterKeybLab_val.setVisible(true);
				masterKeybLab_val.draw();

				patchBg.setVisible(true);
				patchBg.draw();

				patchBtn.setVisible(true);
				patchBtn.draw();
			}

			updateEffectInfo();
			effectReverbRow.Show();
			effectChorusRow.Show();
			updateVisibleTrackInfo();

			scrollBtnDn.enableMouseDownEvent();
			scrollBtnDn.OnMouseDown += scrollBtnDn_OnMouseDown;
			scrollBtnUp.enableMouseDownEvent();
			scrollBtnUp.OnMouseDown += scrollBtnUp_OnMouseDown;

			linkSongBasicEvents();

			// Moves the note graph to the first in-use track, replacing whatever
			// updateVisibleTrackInfo drew for currNoteGraphTrack.
			if (activeTracks.Count > 0)
			{
				drawNoteGraph(activeTracks[0]);
				drawNoteGraphIcon(activeTracks[0]);
			}

			// Closes any combobox left open from an earlier visit.
			combobox.Hide();
		}

		/// <summary>
		/// Mirrors showComponents. It removes the handlers first so no input reaches widgets being
		/// hidden, then hides every widget, including the patch widgets even if they were never
		/// shown.
		/// </summary>
		protected override void hideComponents()
		{
			scrollBtnDn.disableMouseDownEvent();
			scrollBtnDn.OnMouseDown -= scrollBtnDn_OnMouseDown;
			scrollBtnUp.disableMouseDownEvent();
			scrollBtnUp.OnMouseDown -= scrollBtnUp_OnMouseDown;

			unlinkSongBasicEvents();

			backPanel.setVisible(false);
			backPanel.draw();

			masteKeybLab.setVisible(false);
			masteKeybLab.draw();

			masterKeybLab_val.setVisible(false);
			masterKeybLab_val.draw();

			patchBg.setVisible(false);
			patchBg.draw();

			patchBtn.setVisible(false);
			patchBtn.draw();

			effectReverbRow.Hide();
			effectChorusRow.Hide();

			for (int i = 0; i < visibleTrackRows.Length; i++)
			{
				visibleTrackRows[i].Hide();
			}

			scrollBtnDn.setVisible(false);
			scrollBtnDn.draw();
			scrollBtnUp.setVisible(false);
			scrollBtnUp.draw();

			trackNoteIcon.setVisible(false);
			trackNoteIcon.draw();

			combobox.Hide();
		}

		/// <summary>
		/// In read-only mode, the handlers for effect names, effect sliders, the patch selector,
		/// mute, solo, volume and instrument names stay unwired. Only the plus buttons respond, so
		/// the detail view can still be opened.
		/// </summary>
		private void linkSongBasicEvents()
		{
			if (!readonlyMode)
			{
				effectReverbRow.effectName.enableMouseDownEvent();
				effectReverbRow.effectName.OnMouseDown += effectReverbNameBtn_OnMouseDown;
				effectChorusRow.effectName.enableMouseDownEvent();
				effectChorusRow.effectName.OnMouseDown += effectChorusNameBtn_OnMouseDown;

				effectReverbRow.effectNameBtn.enableMouseDownEvent();
				effectReverbRow.effectNameBtn.OnMouseDown += effectReverbNameBtn_OnMouseDown;
				effectChorusRow.effectNameBtn.enableMouseDownEvent();
				effectChorusRow.effectNameBtn.OnMouseDown += effectChorusNameBtn_OnMouseDown;

				effectReverbRow.effectVolSlider.OnCursorMoving += effectVolSlider_OnCursorMoving;
				effectChorusRow.effectVolSlider.OnCursorMoving += effectVolSlider_OnCursorMoving;

				if (showPatch)
				{
					patchBtn.enableMouseDownEvent();
					patchBtn.OnMouseDown += MasterkeyboardSetupLab_OnMouseDown;
					masterKeybLab_val.enableMouseDownEvent();
					masterKeybLab_val.OnMouseDown += MasterkeyboardSetupLab_OnMouseDown;
				}
			}

			// Every row is wired, including rows with no track. The handlers go through
			// getActiveTrackIndex, which yields -1 for a row past the end of activeTracks.
			for (int i = 0; i < visibleTrackRows.Length; i++)
			{
				if (!readonlyMode)
				{
					visibleTrackRows[i].trackMuteBtn.enableMouseDownEvent();
					visibleTrackRows[i].trackMuteBtn.OnMouseDown += trackMuteBtn_OnMouseDown;
					visibleTrackRows[i].trackSoloBtn.enableMouseDownEvent();
					visibleTrackRows[i].trackSoloBtn.OnMouseDown += trackSoloBtn_OnMouseDown;

					visibleTrackRows[i].trackVolSlider.OnCursorMoving += trackVolSlider_OnCursorMoving;
					visibleTrackRows[i].trackVolSlider.OnFocusChanged += trackVolSlider_OnFocusChanged;

					visibleTrackRows[i].trackInstrName.enableMouseDownEvent();
					visibleTrackRows[i].trackInstrName.OnMouseDown += trackInstrName_OnMouseDown;
				}

				visibleTrackRows[i].trackPlusBtn.enableMouseDownEvent();
				visibleTrackRows[i].trackPlusBtn.OnMouseDown += trackPlusBtn_OnMouseDown;
			}
		}

		/// <summary>
		/// Removes every subscription linkSongBasicEvents may have made, regardless of readonlyMode
		/// or showPatch; in C#, removing a handler that was never added does nothing.
		/// </summary>
		private void unlinkSongBasicEvents()
		{
			effectReverbRow.effectName.disableMouseDownEvent();
			effectReverbRow.effectName.OnMouseDown -= effectReverbNameBtn_OnMouseDown;
			effectChorusRow.effectName.disableMouseDownEvent();
			effectChorusRow.effectName.OnMouseDown -= effectChorusNameBtn_OnMouseDown;

			effectReverbRow.effectNameBtn.disableMouseDownEvent();
			effectReverbRow.effectNameBtn.OnMouseDown -= effectReverbNameBtn_OnMouseDown;
			effectChorusRow.effectNameBtn.disableMouseDownEvent();
			effectChorusRow.effectNameBtn.OnMouseDown -= effectChorusNameBtn_OnMouseDown;

			effectReverbRow.effectVolSlider.OnCursorMoving -= effectVolSlider_OnCursorMoving;
			effectChorusRow.effectVolSlider.OnCursorMoving -= effectVolSlider_OnCursorMoving;

			patchBtn.disableMouseDownEvent();
			patchBtn.OnMouseDown -= MasterkeyboardSetupLab_OnMouseDown;
			masterKeybLab_val.disableMouseDownEvent();
			masterKeybLab_val.OnMouseDown -= MasterkeyboardSetupLab_OnMouseDown;

			for (int i = 0; i < visibleTrackRows.Length; i++)
			{
				visibleTrackRows[i].trackMuteBtn.disableMouseDownEvent();
				visibleTrackRows[i].trackMuteBtn.OnMouseDown -= trackMuteBtn_OnMouseDown;
				visibleTrackRows[i].trackSoloBtn.disableMouseDownEvent();
				visibleTrackRows[i].trackSoloBtn.OnMouseDown -= trackSoloBtn_OnMouseDown;
				visibleTrackRows[i].trackPlusBtn.disableMouseDownEvent();
				visibleTrackRows[i].trackPlusBtn.OnMouseDown -= trackPlusBtn_OnMouseDown;

				visibleTrackRows[i].trackVolSlider.OnCursorMoving -= trackVolSlider_OnCursorMoving;

				visibleTrackRows[i].trackInstrName.disableMouseDownEvent();
				visibleTrackRows[i].trackInstrName.OnMouseDown -= trackInstrName_OnMouseDown;
			}
		}

		/// <summary>
		/// Opens the shared combobox under the reverb row, listing MidiEditor.EffectReverbName with
		/// the current reverb type preselected. The choice returns through
		/// reverbSelectedeFromCombobox. The combobox is cleared first because the same instance
		/// also serves the chorus and patch lists.
		/// </summary>
		private void effectReverbNameBtn_OnMouseDown(object sender, int x, int y)
		{
			int posx = x0 + 99;
			int posy = y0 + 34;
			int w = 143;
			int h = 102;

			combobox.clear();
			combobox.setCellType(null);
			combobox.setItemDelegate(reverbListItemDelegate, false);
			combobox.setCellLengthDelegate(null);
			combobox.setItemsCount(MidiEditor.EffectReverbName.Length);
			combobox.setCommitDelegate(reverbSelectedeFromCombobox);
			combobox.Open(posx, posy, w, h, effect.reverbType);
		}

		/// <summary>
		/// Same as the reverb opener but 45 pixels lower, next to the chorus row, with the chorus
		/// names, current chorus type and chorus commit delegate.
		/// </summary>
		private void effectChorusNameBtn_OnMouseDown(object sender, int x, int y)
		{
			int posx = x0 + 99;
			int posy = y0 + 79;
			int w = 143;
			int h = 102;
			combobox.clear();
			combobox.setCellType(null);
			combobox.setItemDelegate(chorusListItemDelegate, false);
			combobox.setCellLengthDelegate(null);
			combobox.setItemsCount(MidiEditor.EffectChorusName.Length);
			combobox.setCommitDelegate(chorusSelectedeFromCombobox);
			combobox.Open(posx, posy, w, h, effect.chorusType);
		}

		/// <summary>
		/// Lists noPatchText followed by every patch, so the item count is one more than
		/// getPatchInfoCount. The list opens at item 0 rather than at the current patch and uses
		/// fixed screen coordinates, unlike the effect lists.
		/// </summary>
		private void MasterkeyboardSetupLab_OnMouseDown(object sender, int x, int y)
		{
			if (refPatchEditor != null)
			{
				int posx = 555;
				int posy = 164;
				int w = 115;
				int h = 102;
				combobox.clear();
				combobox.setCellType(null);
				combobox.setItemDelegate(master_patchesListItemDelegate, false);
				combobox.setCellLengthDelegate(null);
				combobox.setItemsCount(refPatchEditor.getPatchInfoCount() + 1);
				combobox.setCommitDelegate(patchSelectedeFromCombobox);
				combobox.Open(posx, posy, w, h, 0);
			}
		}

		/**
		 * Routine di gestione evendo slider ON_CURSOR_MOVING
		 * @param	sender il GUIObject sender
		 * @param	value valore
		 */
		private void trackVolSlider_OnCursorMoving(object sender, int value)
		{
			// Maps row to MIDI track: with scrollOffset 6 and the slider on row 2, the track is
			// activeTracks[8]. Either lookup returns -1 for an unknown sender or an empty row, and
			// the handler then does nothing.
			int guiTrackIndex = getGuiTrackIndex(sender);
			if (guiTrackIndex >= 0)
			{
				int midiTrackIndex = getActiveTrackIndex(guiTrackIndex);
				if (midiTrackIndex >= 0)
				{
					// Writes the new volume into the shared track, forwards it to the engine under
					// that track's index and updates the number beside the slider.
					allTracks[midiTrackIndex].Volume = value;
					// update track info
					sendTrackToEngine(midiTrackIndex, MidiTrackSettingsParameters.Volume, value);
					visibleTrackRows[guiTrackIndex].trackVolLab.setText(value.ToString());
					visibleTrackRows[guiTrackIndex].trackVolLab.draw();
				}
			}
		}

		private void effectVolSlider_OnCursorMoving(object sender, int value)
		{
			// Both effect sliders share this handler, and the sender picks reverb or chorus. The
			// slider range of 0 to 127 fits in the byte fields.
			if (sender == effectReverbRow.effectVolSlider)
			{
				effect.reverbVolume = (byte)value;
				sendEffectToEngine(MidiSettingsParameters.ReverbMaster, effect.reverbVolume);
				effectReverbRow.effectVolLab.setText(value.ToString());
				effectReverbRow.effectVolLab.draw();
			}
			else if (sender == effectChorusRow.effectVolSlider)
			{
				effect.chorusVolume = (byte)value;
				sendEffectToEngine(MidiSettingsParameters.ChorusMaster, effect.chorusVolume);
				effectChorusRow.effectVolLab.setText(value.ToString());
				effectChorusRow.effectVolLab.draw();
			}
		}

		private void trackSoloBtn_OnMouseDown(object sender, int x, int y)
		{
			int guiTrackIndex = getGuiTrackIndex(sender);
			if (guiTrackIndex >= 0)
			{
				int midiTrackIndex = getActiveTrackIndex(guiTrackIndex);
				if (midiTrackIndex >= 0)
				{
					// MuteSolo holds a single status, so mute and solo exclude each other.
					// Pressing solo on a soloed track returns it to PLAY; from PLAY or MUTE it
					// becomes SOLO and the mute button is reset.
					if (allTracks[midiTrackIndex].MuteSolo == MidiEditor.PlayStatus.SOLO)
					{
						allTracks[midiTrackIndex].MuteSolo = MidiEditor.PlayStatus.PLAY;
						sendTrackToEngine(midiTrackIndex, MidiTrackSettingsParameters.Status, (int)MidiEditor.PlayStatus.PLAY);
						visibleTrackRows[guiTrackIndex].trackSoloBtn.setState(GUIButton.States.DEFAULT);
						visibleTrackRows[guiTrackIndex].trackMuteBtn.setState(GUIButton.States.DEFAULT);
					}
					else
					{
						allTracks[midiTrackIndex].MuteSolo = MidiEditor.PlayStatus.SOLO;
						sendTrackToEngine(midiTrackIndex, MidiTrackSettingsParameters.Status, (int)MidiEditor.PlayStatus.SOLO);
						visibleTrackRows[guiTrackIndex].trackSoloBtn.setState(GUIButton.States.SELECTED);
						visibleTrackRows[guiTrackIndex].trackMuteBtn.setState(GUIButton.States.DEFAULT);
					}

					visibleTrackRows[guiTrackIndex].trackSoloBtn.draw();
					visibleTrackRows[guiTrackIndex].trackMuteBtn.draw();
				}
			}
		}

		private void trackMuteBtn_OnMouseDown(object sender, int x, int y)
		{
			int guiTrackIndex = getGuiTrackIndex(sender);
			if (guiTrackIndex >= 0)
			{
				int midiTrackIndex = getActiveTrackIndex(guiTrackIndex);
				if (midiTrackIndex >= 0)
				{
					// Mirror of the solo handler: MUTE toggles back to PLAY, and any other status
					// becomes MUTE and clears the solo button.
					if (allTracks[midiTrackIndex].MuteSolo == MidiEditor.PlayStatus.MUTE)
					{
						allTracks[midiTrackIndex].MuteSolo = MidiEditor.PlayStatus.PLAY;
						sendTrackToEngine(midiTrackIndex, MidiTrackSettingsParameters.Status, (int)MidiEditor.PlayStatus.PLAY);
						visibleTrackRows[guiTrackIndex].trackSoloBtn.setState(GUIButton.States.DEFAULT);
						visibleTrackRows[guiTrackIndex].trackMuteBtn.setState(GUIButton.States.DEFAULT);
					}
					else
					{
						allTracks[midiTrackIndex].MuteSolo = MidiEditor.PlayStatus.MUTE;
						sendTrackToEngine(midiTrackIndex, MidiTrackSettingsParameters.Status, (int)MidiEditor.PlayStatus.MUTE);
						visibleTrackRows[guiTrackIndex].trackSoloBtn.setState(GUIButton.States.DEFAULT);
						visibleTrackRows[guiTrackIndex].trackMuteBtn.setState(GUIButton.States.SELECTED);
					}

					visibleTrackRows[guiTrackIndex].trackSoloBtn.draw();
					visibleTrackRows[guiTrackIndex].trackMuteBtn.draw();
				}
			}
		}

		/// <summary>
		/// Tapping a track's name moves the note graph and its row highlight to that track.
		/// </summary>
		private void trackInstrName_OnMouseDown(object sender, int x, int y)
		{
			int guiTrackIndex = getGuiTrackIndex(sender);
			if (guiTrackIndex >= 0)
			{
				int midiTrackIndex = getActiveTrackIndex(guiTrackIndex);
				if (midiTrackIndex >= 0)
				{
					drawNoteGraph(midiTrackIndex);
					drawNoteGraphIcon(midiTrackIndex);
				}
			}
		}

		/// <summary>
		/// Only gaining focus triggers this, so grabbing a volume slider also moves the note graph
		/// to that track.
		/// </summary>
		private void trackVolSlider_OnFocusChanged(object sender, bool focus)
		{
			if (focus)
			{
				int guiTrackIndex = getGuiTrackIndex(sender);
				if (guiTrackIndex >= 0)
				{
					int midiTrackIndex = getActiveTrackIndex(guiTrackIndex);
					if (midiTrackIndex >= 0)
					{
						drawNoteGraph(midiTrackIndex);
						drawNoteGraphIcon(midiTrackIndex);
					}
				}
			}
		}

		/// <summary>
		/// Switches to the detail view for the chosen track. The note graph moves to it, this view
		/// hides and drops its handlers, and the detail view gets the MIDI index and the shared
		/// track object before it shows. The help page chosen depends on showPatch.
		/// </summary>
		private void trackPlusBtn_OnMouseDown(object sender, int x, int y)
		{
			int guiTrackIndex = getGuiTrackIndex(sender);
			if (guiTrackIndex >= 0)
			{
				int midiTrackIndex = getActiveTrackIndex(guiTrackIndex);
				if (midiTrackIndex >= 0)
				{
					if (advTrackView != null)
					{
						drawNoteGraph(midiTrackIndex);
						Hide();
						advTrackView.setTrackNum(midiTrackIndex, allTracks[midiTrackIndex]);
						advTrackView.Show();

						if (!showPatch)
						{
							Program.helpForm.setWindow("master_pc_edit");
						}
						else
						{
							Program.helpForm.setWindow("edittrack");
						}
					}
				}
			}
		}

		/// <summary>
		/// Item delegates for the combobox: index i maps straight into the name arrays whose
		/// lengths were given as the item count.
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
		/// Item 0 is the no-patch entry, so combobox index i maps to patch i - 1; for example,
		/// index 3 reads getPatchInfoAt(2).
		/// </summary>
		private object master_patchesListItemDelegate(int i)
		{
			if (refPatchEditor != null)
			{
				if (i == 0)
				{
					return noPatchText;
				}
				return refPatchEditor.getPatchInfoAt(i - 1).Name;
			}
			return null;
		}

		private void scrollBtnUp_OnMouseDown(object sender, int x, int y)
		{
			scrollUp();
		}

		private void scrollBtnDn_OnMouseDown(object sender, int x, int y)
		{
			scrollDown();
		}

		/// <summary>
		/// Routes an encoder step by priority. An open combobox scrolls; otherwise the first
		/// focused slider, in the order reverb, chorus, then track rows 0 to 5, moves by value.
		/// Only one target changes per call, and nothing happens when no slider has focus.
		/// </summary>
		public void encoderChanged(int value)
		{
			if (combobox.isVisible())
				combobox.scroll(value);
			else if (effectReverbRow.effectVolSlider.hasFocus())
				effectReverbRow.effectVolSlider.setCurrentValue(effectReverbRow.effectVolSlider.getCurrentValue() + value);
			else if (effectChorusRow.effectVolSlider.hasFocus())
				effectChorusRow.effectVolSlider.setCurrentValue(effectChorusRow.effectVolSlider.getCurrentValue() + value);
			else if (visibleTrackRows[0].trackVolSlider.hasFocus())
				visibleTrackRows[0].trackVolSlider.setCurrentValue(visibleTrackRows[0].trackVolSlider.getCurrentValue() + value);
			else if (visibleTrackRows[1].trackVolSlider.hasFocus())
				visibleTrackRows[1].trackVolSlider.setCurrentValue(visibleTrackRows[1].trackVolSlider.getCurrentValue() + value);
			else if (visibleTrackRows[2].trackVolSlider.hasFocus())
				visibleTrackRows[2].trackVolSlider.setCurrentValue(visibleTrackRows[2].trackVolSlider.getCurrentValue() + value);
			else if (visibleTrackRows[3].trackVolSlider.hasFocus())
				visibleTrackRows[3].trackVolSlider.setCurrentValue(visibleTrackRows[3].trackVolSlider.getCurrentValue() + value);
			else if (visibleTrackRows[4].trackVolSlider.hasFocus())
				visibleTrackRows[4].trackVolSlider.setCurrentValue(visibleTrackRows[4].trackVolSlider.getCurrentValue() + value);
			else if (visibleTrackRows[5].trackVolSlider.hasFocus())
				visibleTrackRows[5].trackVolSlider.setCurrentValue(visibleTrackRows[5].trackVolSlider.getCurrentValue() + value);
		}

		/// <summary>
		/// Returns true only when the combobox took the key, so the caller handles enter in every
		/// other case.
		/// </summary>
		public bool enter()
		{
			if (combobox.isVisible())
			{
				combobox.enter();
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool esc()
		{
			if (combobox.isVisible())
			{
				combobox.Hide();
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Always reports the key as handled: it scrolls an open combobox by one item, and
		/// otherwise pages the track rows up.
		/// </summary>
		public bool keyUp()
		{
			if (combobox.isVisible())
			{
				combobox.scroll(-1);
			}
			else
			{
				scrollUp();
			}
			return true;
		}

		public bool keyDown()
		{
			if (combobox.isVisible())
			{
				combobox.scroll(1);
			}
			else
			{
				scrollDown();
			}
			return true;
		}

		/// <summary>
		/// Clears the active GUI object before paging so focus is not left on a row that is about
		/// to show another track. For example, from offset 6 a step of 6 gives 0; from 0 it would
		/// give -6, which is clamped back to 0.
		/// </summary>
		private void scrollUp()
		{
			gui.setActiveGUIObj(null);
			scrollOffset -= scrollStep;

			if (scrollOffset < 0)
			{
				scrollOffset = 0;
			}

			updateVisibleTrackInfo();
		}

		/// <summary>
		/// Pages only when another page exists. With 14 active tracks, offset 0 becomes 6 (6 &lt;
		/// 14), then 12 (12 &lt; 14), and at 12 it stops because 18 is not below 14; rows 0 and 1
		/// then show activeTracks[12] and [13].
		/// </summary>
		private void scrollDown()
		{
			if ((scrollOffset + scrollStep) < activeTracks.Count)
			{
				gui.setActiveGUIObj(null);
				scrollOffset += scrollStep;

				if (scrollOffset >= activeTracks.Count)
				{
					scrollOffset = (activeTracks.Count / scrollStep) * scrollStep;
				}

				updateVisibleTrackInfo();
			}
		}

		/// <summary>
		/// Guards every access to allTracks. It returns false for a missing array, an index out of
		/// range or a null slot, so callers can pass -1 or stale indices.
		/// </summary>
		private bool assertMidiTrack(int midiTrack)
		{
			if (allTracks == null)
				return false;

			if (midiTrack < 0 || midiTrack >= allTracks.Length)
				return false;

			if (allTracks[midiTrack] == null)
				return false;

			return true;
		}

		/// <summary>
		/// Fills one row from a MIDI track and leaves the row untouched for an invalid index. The
		/// number is 1-based and zero-padded, so midiCh 0 shows 01 and midiCh 9 shows 10;
		/// drawNoteGraphIcon later parses this text back.
		/// </summary>
		private void updateTrackInfo(GUISongTrackRow trackRow, int midiCh)
		{
			if (assertMidiTrack(midiCh))
			{
				MidiEditor.Track currTrack = allTracks[midiCh];

				trackRow.trackNum.setText(string.Format("{0:00}", midiCh + 1));
				trackRow.trackNum.draw();

				trackRow.trackInstrName.setText(MidiEditor.GetInstrumentName(currTrack.PrgCh, currTrack.Bank, currTrack.Insert, currTrack.IsDrumTrack));
				trackRow.trackInstrName.draw();

				trackRow.trackVolLab.setText(string.Format("{0}", currTrack.Volume));
				trackRow.trackVolLab.draw();

				// On every refresh the slider gets the stored volume and the current read-only
				// flag.
				trackRow.trackVolSlider.setCurrentValue(currTrack.Volume);
				trackRow.trackVolSlider.setReadonlyMode(readonlyMode);

				if (currTrack.MuteSolo == MidiEditor.PlayStatus.SOLO)
				{
					trackRow.trackSoloBtn.setState(GUIButton.States.SELECTED);
					trackRow.trackSoloBtn.draw();
				}
				else
				{
					trackRow.trackSoloBtn.setState(GUIButton.States.DEFAULT);
					trackRow.trackSoloBtn.draw();
				}

				if (currTrack.MuteSolo == MidiEditor.PlayStatus.MUTE)
				{
					trackRow.trackMuteBtn.setState(GUIButton.States.SELECTED);
					trackRow.trackMuteBtn.draw();
				}
				else
				{
					trackRow.trackMuteBtn.setState(GUIButton.States.DEFAULT);
					trackRow.trackMuteBtn.draw();
				}
			}
		}

		/// <summary>
		/// Empties the in-use list and resets paging without touching the widgets; the next show or
		/// updateView rebuilds the list.
		/// </summary>
		public void clear()
		{
			activeTracks.Clear();
			scrollOffset = 0;
		}

		/// <summary>
		/// Rebuilds the in-use list from the shared tracks and redraws the rows, keeping the
		/// current scrollOffset.
		/// </summary>
		public void updateView()
		{
			fillActiveTrackList();
			updateVisibleTrackInfo();
		}

		/// <summary>
		/// Row i shows activeTracks[scrollOffset + i] when that position exists and is hidden
		/// otherwise. The up arrow shows when not on the first page, and the down arrow when
		/// another page follows. currNoteGraphTrack is -1 until a track is picked, so before then
		/// drawNoteGraph does nothing and drawNoteGraphIcon matches no row.
		/// </summary>
		private void updateVisibleTrackInfo()
		{
			if (allTracks != null)
			{
				int currTrackIndex = 0;
				for (int i = 0; i < visibleTrackRows.Length; i++)
				{
					currTrackIndex = scrollOffset + i;
					if (currTrackIndex < activeTracks.Count)
					{
						updateTrackInfo(visibleTrackRows[i], activeTracks[currTrackIndex]);
						visibleTrackRows[i].Show();
					}
					else
					{
						visibleTrackRows[i].Hide();
					}
				}

				scrollBtnUp.setVisible((scrollOffset > 0));
				scrollBtnUp.draw();
				scrollBtnDn.setVisible((scrollOffset + scrollStep) < activeTracks.Count);
				scrollBtnDn.draw();

				drawNoteGraph(currNoteGraphTrack);
				drawNoteGraphIcon(currNoteGraphTrack);
			}
			else
			{
				scrollBtnUp.setVisible(false);
				scrollBtnUp.draw();
				scrollBtnDn.setVisible(false);
				scrollBtnDn.draw();
			}
		}

		/// <summary>
		/// Copies the effect type names, levels and read-only flag into both effect rows; with no
		/// effect object nothing is updated.
		/// </summary>
		private void updateEffectInfo()
		{
			if (effect != null)
			{
				effectReverbRow.effectName.setText(MidiEditor.GetEffectReverbName(effect.reverbType));
				effectChorusRow.effectName.setText(MidiEditor.GetEffectChorusName(effect.chorusType));

				effectReverbRow.effectName.draw();
				effectChorusRow.effectName.draw();

				effectReverbRow.effectVolLab.setText(string.Format("{0}", effect.reverbVolume));
				effectReverbRow.effectVolLab.draw();

				effectChorusRow.effectVolLab.setText(string.Format("{0}", effect.chorusVolume));
				effectChorusRow.effectVolLab.draw();

				effectReverbRow.effectVolSlider.setCurrentValue(effect.reverbVolume);
				effectChorusRow.effectVolSlider.setCurrentValue(effect.chorusVolume);

				effectReverbRow.effectVolSlider.setReadonlyMode(readonlyMode);
				effectChorusRow.effectVolSlider.setReadonlyMode(readonlyMode);
			}
		}

		/// <summary>
		/// Returns the row whose widget raised the event, found by comparing the sender with each
		/// of the row's eight widgets, or -1 if none matches.
		/// </summary>
		private int getGuiTrackIndex(object sender)
		{
			int i = 0;
			for (i = 0; i < visibleTrackRows.Length; i++)
			{
				if (sender == visibleTrackRows[i].trackPlusBtn ||
					sender == visibleTrackRows[i].trackMuteBtn ||
					sender == visibleTrackRows[i].trackSoloBtn ||
					sender == visibleTrackRows[i].trackVolSlider ||
					sender == visibleTrackRows[i].trackInstrName ||
					sender == visibleTrackRows[i].trackNum ||
					sender == visibleTrackRows[i].trackVolLab ||
					sender == visibleTrackRows[i].trackBg)
				{
					break;
				}
			}
			if (i < visibleTrackRows.Length)
			{
				return i;
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Converts a row position into a MIDI track index through the current page. It returns
		/// activeTracks[scrollOffset + pos], or -1 when that position is outside the list or the
		/// track fails assertMidiTrack.
		/// </summary>
		private int getActiveTrackIndex(int pos)
		{
			int activeTrackIdx = scrollOffset + pos;
			if (activeTrackIdx >= 0 && activeTrackIdx < activeTracks.Count)
			{
				int index = activeTracks[activeTrackIdx];	// index is midi track index
				if (assertMidiTrack(index))
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Collects the indices of non-null tracks with InUse set, in ascending order. For example,
		/// tracks 0, 3 and 9 in use give [0, 3, 9], shown on rows 0 to 2 as 01, 04 and 10.
		/// </summary>
		private void fillActiveTrackList()
		{
			activeTracks.Clear();
			if (allTracks != null)
			{
				for (int i = 0; i < allTracks.Length; i++)
				{
					if (assertMidiTrack(i) && allTracks[i].InUse == true)
					{
						activeTracks.Add(i);
					}
				}
			}
		}

		/// <summary>
		/// Index 0 clears the song's patch: the label shows noPatchText, the line for the current
		/// song path is removed and the engine cancels the master patch. Any other index selects
		/// patch index - 1, saves its file name for the song path, loads it into the engine and
		/// sends it.
		/// </summary>
		private void patchSelectedeFromCombobox(int selectedVal)
		{
			if (refPatchEditor != null)
			{
				if (selectedVal == 0)
				{
					masterKeybLab_val.setText(noPatchText);
					masterKeybLab_val.draw();

					refPatchEditor.Remove_Line(engine.actualPath);
					engine.SendMasterCancelPatch();
				}
				else
				{
					PatchInfos info = refPatchEditor.getPatchInfoAt(selectedVal - 1);
					masterKeybLab_val.setText(info.Name);
					masterKeybLab_val.draw();
					refPatchEditor.Write_Line(engine.actualPath, info.FileName);
					engine.LoadActualPatch(info.FileName);
					engine.SendMasterActualPatch();
				}
			}
		}

		/// <summary>
		/// Stores the chosen type and sends it, then resends the current reverb level along with
		/// it, and shows the new name.
		/// </summary>
		private void reverbSelectedeFromCombobox(int selectedVal)
		{
			effect.reverbType = (byte)selectedVal;
			sendEffectToEngine(MidiSettingsParameters.ReverbType, effect.reverbType);
			sendEffectToEngine(MidiSettingsParameters.ReverbMaster, effect.reverbVolume);
			effectReverbRow.effectName.setText(MidiEditor.GetEffectReverbName(selectedVal));
			effectReverbRow.effectName.draw();
		}

		/// <summary>
		/// Same sequence as for reverb, applied to the chorus fields and parameters.
		/// </summary>
		private void chorusSelectedeFromCombobox(int selectedVal)
		{
			effect.chorusType = (byte)selectedVal;
			sendEffectToEngine(MidiSettingsParameters.ChorusType, effect.chorusType);
			sendEffectToEngine(MidiSettingsParameters.ChorusMaster, effect.chorusVolume);
			effectChorusRow.effectName.setText(MidiEditor.GetEffectChorusName(selectedVal));
			effectChorusRow.effectName.draw();
		}

		private void clearNoteGraph()
		{
			if (noteGraphBar != null)
			{
				noteGraphBar.setActiveSegments(null);
			}
		}

		/// <summary>
		/// MIDI index of the track shown in the note graph; it stays -1 until drawNoteGraph accepts
		/// a track.
		/// </summary>
		private int currNoteGraphTrack = -1;

		/// <summary>
		/// Shows the notes the engine holds for that track and labels the graph CH with the 1-based
		/// number, so track 2 gives CH 03. An invalid index is ignored and currNoteGraphTrack keeps
		/// its old value.
		/// </summary>
		private void drawNoteGraph(int trackNum)
		{
			if (noteGraphBar != null)
			{
				if (assertMidiTrack(trackNum))
				{
					currNoteGraphTrack = trackNum;
					noteGraphBar.setActiveSegments(engine.NoteInTrack[trackNum]);
					noteGraphChLab.setText(string.Format("CH {0:00}", trackNum + 1));
					noteGraphChLab.draw();
				}
			}
		}

		/// <summary>
		/// Top edge for the view's widgets and base for the reverb and chorus combobox positions.
		/// </summary>
		int y0 = 89;
		
		uint noteGraphActiveColor = 0xF55A22;

		/// <summary>
		/// Finds the row whose number text equals trackNum + 1 by parsing the label, so trackNum 2
		/// matches the row labelled 03. A visible match gets the note icon at the right end of its
		/// instrument name, 5 pixels up, and both labels turn noteGraphActiveColor; every other row
		/// gets defaultTextColor. Any exception during the scan is swallowed, and the icon shows
		/// only if a visible match was reached.
		/// </summary>
		private void drawNoteGraphIcon(int trackNum)
		{
			if (noteGraphBar == null)
			{
				trackNoteIcon.setVisible(false);
				trackNoteIcon.draw();
			}
			else
			{
				bool icon_visible = false;
				try
				{
					for (int i = 0; i < visibleTrackRows.Length; i++)
					{
						GUISongTrackRow guiTrack = visibleTrackRows[i];
						int guiTrackNum = Convert.ToInt32(guiTrack.trackNum.getText());
						if (guiTrackNum == (trackNum + 1))
						{
							if (guiTrack.isVisible())
							{
								int posX = guiTrack.trackInstrName.getPosX() + guiTrack.trackInstrName.getCurW() - trackNoteIcon.getCurW();
								int posY = guiTrack.trackInstrName.getPosY();
								trackNoteIcon.setPos(posX, posY - 5);
								icon_visible = true;

								guiTrack.trackNum.setTextColor(noteGraphActiveColor);
								guiTrack.trackNum.draw();
								guiTrack.trackInstrName.setTextColor(noteGraphActiveColor);
								guiTrack.trackInstrName.draw();
							}
						}
						else
						{
							guiTrack.trackNum.setTextColor(guiTrack.defaultTextColor);
							guiTrack.trackNum.draw();
							guiTrack.trackInstrName.setTextColor(guiTrack.defaultTextColor);
							guiTrack.trackInstrName.draw();
						}
					}
				}
				catch
				{
				}
				trackNoteIcon.setVisible(icon_visible);
				trackNoteIcon.draw();
			}
		}

		/// <summary>
		/// Start and end of the note graph range, or 0 when no graph was set.
		/// </summary>
		public int getNoteTrackStart()
		{
			if (noteGraphBar != null)
			{
				return noteGraphBar.getStartValue();
			}
			return 0;
		}

		public int getNoteTrackEnd()
		{
			if (noteGraphBar != null)
			{
				return noteGraphBar.getEndValue();
			}
			return 0;
		}

		/// <summary>
		/// Lays out from x0 and y0: two 44-pixel effect rows, then six 51-pixel track rows starting
		/// at y0 + 88, so row i sits at y0 + 88 + 51 * i. Everything is created hidden, and the
		/// Program.help entries bind each widget to a help key.
		/// </summary>
		protected override void initializeComponents()
		{
			int i;

			int rowH = 44;
			int trackRowStartY = y0 + rowH * 2;
			int trackRowH = 51;

			backPanel = new GUIPanel(gui);
			backPanel.init("edit_midi_bg.png", x0, y0, z, WIDTH, HEIGHT, 0, false, display);
			backPanel.setVisible(false);
			backPanel.draw();

			// The effect rows are built with placeholder labels and renamed here.
			effectReverbRow = new GUISongEffectRow(gui, x0, y0, WIDTH, rowH);
			effectReverbRow.effectLab.setText("REVERB");
			Program.help.add(effectReverbRow.effectVolSlider, "revpot");
			Program.help.add(effectReverbRow.effectVolLab, "revpot");
			Program.help.add(effectReverbRow.effectLab, "reverb");
			Program.help.add(effectReverbRow.effectName, "reverb");
			Program.help.add(effectReverbRow.effectNameBtn, "reverb");
			effectChorusRow = new GUISongEffectRow(gui, x0, y0 + rowH, WIDTH, rowH);
			effectChorusRow.effectLab.setText("CHORUS");
			Program.help.add(effectChorusRow.effectVolSlider, "chopot");
			Program.help.add(effectChorusRow.effectVolLab, "chopot");
			Program.help.add(effectChorusRow.effectLab, "chorus");
			Program.help.add(effectChorusRow.effectName, "chorus");
			Program.help.add(effectChorusRow.effectNameBtn, "chorus");

			patchBg = new GUIPanel(gui);
			patchBg.init("Background_Patch.png", x0 + 546, y0, z, 134, 86, 0, false, display);
			patchBg.setVisible(false);
			patchBg.draw();

			patchBtn = new GUIPanel(gui);
			patchBtn.init("combobox_btn_dn2.png", x0 + 652, y0 + 61, z, 16, 9, 1, true, display);
			patchBtn.extendTouchArea(5, 5);
			patchBtn.setVisible(false);
			patchBtn.draw();

			masteKeybLab = new GUILabel(gui);
			masteKeybLab.init("MASTERKEYB\nSETUP", x0 + 555, y0 + 3, z, 117, 50, display);
			masteKeybLab.setBackColor(0xD9DADB);
			masteKeybLab.setTextColor(0x181E33);
			masteKeybLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 22));
			masteKeybLab.setHorizAlign(6);
			masteKeybLab.setVisible(false);
			masteKeybLab.draw();
			Program.help.add(masteKeybLab, "masteKeybLab");

			masterKeybLab_val = new GUILabel(gui);
			masterKeybLab_val.init("", x0 + 560, y0 + 59, z, 88, 15, display);
			masterKeybLab_val.setBackColor(0xffffff);
			masterKeybLab_val.setTextColor(0x181E33);
			masterKeybLab_val.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			masterKeybLab_val.setHorizAlign(0);
			masterKeybLab_val.setVisible(false);
			masterKeybLab_val.draw();
			Program.help.add(masterKeybLab_val, "masteKeybLab");

			for (i = 0; i < visibleTrackRows.Length; i++)
			{
				visibleTrackRows[i] = new GUISongTrackRow(gui, x0, trackRowStartY + i * trackRowH, WIDTH, trackRowH);
				visibleTrackRows[i].Hide();
				Program.help.add(visibleTrackRows[i].trackNum, "nometraccia");
				Program.help.add(visibleTrackRows[i].trackInstrName, "nometraccia");
				Program.help.add(visibleTrackRows[i].trackVolSlider, "barravolume");
				Program.help.add(visibleTrackRows[i].trackVolLab, "barravolume");
				Program.help.add(visibleTrackRows[i].trackMuteBtn, "muteedit");
				Program.help.add(visibleTrackRows[i].trackSoloBtn, "soloedit");
				Program.help.add(visibleTrackRows[i].trackPlusBtn, "piuedit");
			}

			trackNoteIcon = new GUIPanel(gui);
			// This position is temporary; drawNoteGraphIcon moves the icon beside the highlighted
			// row.
			trackNoteIcon.init("note_icon.png", x0, y0, z, 23, 30, 1, true, display);
			trackNoteIcon.setVisible(false);
			trackNoteIcon.draw();

			scrollBtnUp = new GUIPanel(gui);
			scrollBtnUp.init("edit_scroll_up.png", x0, trackRowStartY, z, 14, 8, 1, true, display);
			scrollBtnUp.setVisible(false);
			scrollBtnUp.draw();
			// extendTouchArea(30, 30) enlarges the hit area of the small 14x8 arrow.
			scrollBtnUp.extendTouchArea(30, 30);

			scrollBtnDn = new GUIPanel(gui);
			// The down arrow is bottom-aligned: y0 + HEIGHT - 8 puts its 8-pixel height flush with
			// the view's bottom edge.
			scrollBtnDn.init("edit_scroll_dn.png", x0, y0 + HEIGHT - 8, z, 14, 8, 1, true, display);
			scrollBtnDn.setVisible(false);
			scrollBtnDn.draw();
			scrollBtnDn.extendTouchArea(30, 30);
		}
	}
}
