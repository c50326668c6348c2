/*
 * Shows the song header bar: title and artist, key and bpm with their deltas, the bar.beat or
 * mm:ss position, the time-left label, the play-status and format icons, and a progress slider
 * that doubles as a seek control. Playback code pushes position through
 * SetBar/SetTime/SetOnlyBarBeat/setTimeByFormat, and these move the knob as ticks or milliseconds
 * divided by valPx. Giving the slider focus starts seek mode: the knob is unlinked from playback
 * and the bar label is locked to show the selected spot. encoderChanged moves the knob, and
 * enterMidi/enterMp3 raise MovedPosBar with value*valPx while esc restores the knob. setUpdateTime
 * and setBufferBarBeat must be called before seeking, because the lookups divide by valPx and
 * index bufferBarBeat.
 */
using System;
using System.Threading;

using GL_Font = GUI.GL_Font;

namespace Rennoro
{
	/// <summary>
	/// A view whose showComponents/hideComponents overrides switch every child widget's visibility
	/// and redraw it, and whose public setters skip redraws when cached values are unchanged.
	/// </summary>
	internal class HeaderForm : GUI.GUIView
	{

		/// <summary>
		/// WIDTH is used for both background sizes; only the height changes between normal mode
		/// (HEIGHT) and edit mode (HEIGHT_EDIT).
		/// </summary>
		public const int WIDTH = 679;
		public const int HEIGHT = 67;
		public const int HEIGHT_EDIT = 89;
		/// <summary>
		/// Depth passed to every component; the wizard labels use z+1 so they sit above the bar
		/// label, which covers part of the same area.
		/// </summary>
		int z=1;

		private int wIcons=32;
		private int hIcons=26;

		/// <summary>
		/// When true, playback updates no longer move the slider knob, so the user can seek; it is
		/// exposed inverted as LinkInPlayCursorBarPosition.
		/// </summary>
		private bool disableEventChanged=false;
		
		/// <summary>
		/// lastBar2 caches the bar for setTimeByFormat only, while lastBar is shared by
		/// SetOnlyBarBeat, SetTime (which stores seconds in it) and the seek code.
		/// </summary>
		private int lastBar2=-1;
		private int lastBar=-1;
		private int lastBeat=-1;
		private int lastBpm=-1;
		/// <summary>
		/// Starts at 0, so SetInfos sets it to Int32.MinValue to force the first SetBpm call to
		/// redraw the delta label.
		/// </summary>
		private int lastDeltaBpm;
		/// <summary>
		/// Starts at a value that real seconds never take, so the first setTimeByFormat call always
		/// redraws.
		/// </summary>
		private int lastSec=-23;
		/// <summary>
		/// -1 lets the first SetBar(0) pass the lastTick &lt; ticks test.
		/// </summary>
		private int lastTick = -1;

		/// <summary>
		/// Text colour of the position label while the user is picking a seek target.
		/// </summary>
		uint labTextColor_barSelected = 0xffb600;

		private bool Blink = false;



		/// <summary>
		/// Remembered so that showComponents can show the record icon again after a hide.
		/// </summary>
		private bool isRecording=false;
		private bool showLoopIcon=false;

		/// <summary>
		/// Full width of the title label; showPlaylistLabel shrinks it to make room for the
		/// playlist name, and hidePlaylistLabel restores it.
		/// </summary>
		int defaultTitleLen = 388;

		int Countdown;
		/// <summary>
		/// Set by enterMidi/enterMp3 before focus is removed, so the focus-lost handler leaves the
		/// slider unlinked and the label locked; nothing in this class sets it back to false.
		/// </summary>
		public bool jump=false;
		/// <summary>
		/// Knob value recorded by setBarJumpStart; the animation in SetBar/SetTime starts from it.
		/// </summary>
		private int jumpPx=0;
		/// <summary>
		/// When true, the next SetBar/SetTime steps the knob toward its target in 35-unit moves, 40
		/// ms apart, and then clears the flag.
		/// </summary>
		public bool barAnimation = false;

		/// <summary>
		/// Ticks (MIDI) or milliseconds (mp3) per slider unit; e.g. with valPx 48, knob value 50
		/// maps to tick 2400, and with valPx 1000 it maps to 50 s.
		/// </summary>
		private int valPx;
		/// <summary>
		/// 0 = remaining time, 1 = elapsed time, 2 = bar/total bars; a click on the time or bar
		/// label cycles it.
		/// </summary>
		private int timeFormat;


		#region theming

		bool isBpmKeyHighlight = true;
		uint bpmKeyHighlightColor = 0x06b2e3;
		uint bpmKeyDefaultColor = 0xffffff;

		/// <summary>
		/// Used for the key delta whenever Setup.GlobalTranspose is non-zero, taking priority over
		/// the highlight setting.
		/// </summary>
		uint globalTransposeColor = 0xff6c00;

		uint labTextColor = 0xffffff;


		/// <summary>
		/// Starts at INIT so that the STOP status set in ClrInfos differs from it and gets drawn.
		/// </summary>
		PlayStatus lastStatus= PlayStatus.INIT;
		#endregion

		#region components
		GUI.GUIPanel bkgPanel;
		GUI.GUIPanel loopPanel;
		GUI.GUILabel labMessage;

		GUI.GUILabel labCurrentKey;
		GUI.GUILabel labCurrentBpm;
		GUI.GUIPanel panelCurrentStatus;

		GUI.GUILabel labTimeLeft;
		GUI.GUIButton buttMarkers;

		GUI.GUILabel labCurrentBar;
		GUI.GUILabel labDeltaKey;
		GUI.GUILabel labDeltaBpm;

		GUI.GUILabel labPlaylist;
		GUI.GUILabel labPlaylistName;

		GUI.GUILabel labWizardCount;
		GUI.GUILabel labWizardTarget;

		/// <summary>
		/// Its maximum value equals its width in pixels, so a slider value is a pixel offset and
		/// valPx converts it to ticks or milliseconds.
		/// </summary>
		GUI.GUIHorizontalSlider guiMoveSlider;
		private int x0 = 0;
		private int y0 = 0;

		GUI.GUIPanel iconFormat;
		GUI.GUIPanel iconRecord;
		#endregion



		/// <summary>
		/// Raised with the chosen target position (slider value times valPx) and a reject flag that
		/// is always false here.
		/// </summary>
		public event OnMovedPosBarHandler MovedPosBar;
		protected virtual void OnMovedPosBar(int val, bool reject) {
			if (MovedPosBar != null) {
				MovedPosBar(this, val, reject);
			}
		}
		#region construc

		/// <summary>
		/// initializeComponents must run first, because every line after it wires handlers to the
		/// components it creates; ClrInfos last puts all labels into the empty-song state.
		/// </summary>
		public HeaderForm(GUI.GUIController gCtrl) : base(gCtrl)
		{
			initializeComponents();

			// Hands the marker button to the marker form, which therefore shares this widget.
			Program.markerForm.setCurrentMarkerButton(buttMarkers);

			this.guiMoveSlider.OnFocusChanged += guiMoveSlider_OnFocusChanged;
			this.guiMoveSlider.OnValueCommitChange += guiMoveSlider_OnValueCommitChange;

			this.buttMarkers.enableMouseDownEvent();
			this.buttMarkers.OnMouseDown += buttMarkers_OnMouseDown;

			this.labCurrentBar.enableMouseDownEvent();
			// The bar label and the time label share one handler, so clicking either cycles
			// timeFormat.
			this.labCurrentBar.OnMouseDown += labTimeLeft_OnMouseDown;
			this.labTimeLeft.enableMouseDownEvent();
			this.labTimeLeft.OnMouseDown += labTimeLeft_OnMouseDown;


			bkgPanel.enableMouseDownEvent();
			bkgPanel.OnMouseDown += header_OnMouseDown;
			this.labMessage.enableMouseDownEvent();
			this.labMessage.OnMouseDown += header_OnMouseDown;
			this.labCurrentKey.enableMouseDownEvent();
			this.labCurrentKey.OnMouseDown += header_OnMouseDown;
			this.labCurrentBpm.enableMouseDownEvent();
			this.labCurrentBpm.OnMouseDown += header_OnMouseDown;

			this.labPlaylistName.enableMouseDownEvent();
			this.labPlaylistName.OnMouseDown += labPlaylistName_OnMouseDown;

			// Mouse-down on the slider stays off until EnableMouseDownMoveBar is called.
			this.guiMoveSlider.disableMouseDownEvent ();
			ClrInfos();
		}

		private void labPlaylistName_OnMouseDown (object sender, int x, int y)
		{
			Program.openCurrentPlaylistWin();
		}



		/// <summary>
		/// Rewrites the position label for the knob's new spot. For mp3 it shows value*valPx/1000
		/// seconds. For MIDI it scans bufferBarBeat for the first entry whose Tick exceeds the
		/// target and uses the entry before it. E.g. with ticks [0, 1920, 3840] and target 2400,
		/// index 1 is used. If no entry exceeds the target, the last one is used; if the first
		/// does, index 0 is used. The text only appears while barLabLocked is set.
		/// </summary>
		void guiMoveSlider_OnValueCommitChange (object sender, int value)
		{
			if (Program.engine.isMp3) {
				setTimeLabText (guiMoveSlider.getCurrentValue () * valPx / 1000, labTextColor_barSelected);
			} else {
				// The buffer needs at least one entry, because the chosen index is read without a
				// length check.
				int index = bufferBarBeat.Length - 1;
				for (int i = 0; i < bufferBarBeat.Length; i++) {
					if (bufferBarBeat [i].Tick > guiMoveSlider.getCurrentValue () * valPx) {
						index = i - 1;
						if (index < 0)
							index = 0;
						break;

					}
				}
				// Bar is shown plus one, and the beat shown is always 1.
				int bar = bufferBarBeat[index].Bar + 1;
				int beat = bufferBarBeat[index].Beat;
				if (bar < 0)
					bar = 0;
				setBarLabText (bar, 1, labTextColor_barSelected);
			}
		}

		#endregion
		/// <summary>
		/// Shows and draws the always-present widgets, then the playlist, wizard, loop and record
		/// pieces only when their flags are set.
		/// </summary>
		protected override void showComponents()
		{
			bkgPanel.setVisible(true);		
			labMessage.setVisible(true);
			labCurrentKey.setVisible(true);
			labCurrentBpm.setVisible(true);
			labDeltaKey.setVisible(true);
			labDeltaBpm.setVisible(true);
			labCurrentBar.setVisible(true);
			panelCurrentStatus.setVisible(true);
			labTimeLeft.setVisible(true);
			buttMarkers.setVisible(true);
			this.guiMoveSlider.setVisible (true);
			if(isRecording) iconRecord.setVisible(true);

			bkgPanel.draw();			
			labMessage.draw();
			labCurrentKey.draw();
			labCurrentBpm.draw();
			labDeltaKey.draw();
			labDeltaBpm.draw();
			labCurrentBar.draw();
			panelCurrentStatus.draw();
			labTimeLeft.draw();
			buttMarkers.draw();
			this.guiMoveSlider.draw ();
			if(isRecording) iconRecord.draw();

			if(chkPlaylistLabel) {
				this.labPlaylist.setVisible(true);
				this.labPlaylist.draw();
				this.labPlaylistName.setVisible(true);
				this.labPlaylistName.draw();
			}

			if(chkWizardCount) {
				this.labWizardCount.setVisible(true);
				this.labWizardCount.draw();
				this.labWizardTarget.setVisible(true);
				this.labWizardTarget.draw();
			}
			
			if(showLoopIcon) {
				loopPanel.setVisible(showLoopIcon);
				loopPanel.draw();
			}
			
			// -1 redraws the format icon with its current frame unchanged.
			showFormatIcon(-1);
			// The self-assignment runs the HasMarker setter again, which re-applies the marker
			// button's enabled or disabled state and redraws it.
			this.HasMarker = HasMarker;
		}
		/// <summary>
		/// Also hides the marker form; each widget is drawn after setVisible(false) so that the
		/// hidden state is rendered.
		/// </summary>
		protected override void hideComponents()
		{
			Program.markerForm.Hide();
			bkgPanel.setVisible(false);
			labMessage.setVisible(false);
			labCurrentKey.setVisible(false);
			labCurrentBpm.setVisible(false);
			labDeltaKey.setVisible(false);
			labDeltaBpm.setVisible(false);
			labCurrentBar.setVisible(false);
			panelCurrentStatus.setVisible(false);
			labTimeLeft.setVisible(false);
			buttMarkers.setVisible(false);
			this.guiMoveSlider.setVisible (false);
			labPlaylist.setVisible(false);
			labPlaylistName.setVisible(false);

			labWizardCount.setVisible(false);
			labWizardTarget.setVisible(false);

			iconRecord.setVisible(false);
			loopPanel.setVisible(false);

			bkgPanel.draw();			
			labMessage.draw();
			labCurrentKey.draw();
			labCurrentBpm.draw();
			labDeltaKey.draw();
			labDeltaBpm.draw();
			labCurrentBar.draw();
			panelCurrentStatus.draw();
			labTimeLeft.draw();
			buttMarkers.draw();
			this.guiMoveSlider.draw ();
			labPlaylist.draw();
			labPlaylistName.draw();
			labWizardCount.draw();
			labWizardTarget.draw();
			iconRecord.draw();
			loopPanel.draw();
			hideFormatIcon();
		}
		
		/// <summary>
		/// Stores the flag as well, so that showComponents restores the loop icon after a hide.
		/// </summary>
		public void loop(bool active){
			showLoopIcon = active;
			loopPanel.setVisible(active);
			loopPanel.draw();
		}

	
		public void setRealtimeLabelBarBeat(bool rt) {
			labCurrentBar.setRealTimeFlag(rt);
		}

		public void DisableMouseDownMoveBar() {
			guiMoveSlider.disableMouseDownEvent();
		}
		public void EnableMouseDownMoveBar() {
			guiMoveSlider.enableMouseDownEvent();
		}

		/* event handlers */
		void header_OnMouseDown(object sender, int x, int y) {
			Program.setFocusOnNext(false);
		}

		/// <summary>
		/// Cycles 0→1→2→0; the label only changes at the next setTimeByFormat call whose sec or bar
		/// differs from the cached one.
		/// </summary>
		void labTimeLeft_OnMouseDown (object sender, int x, int y)
		{
			timeFormat = (timeFormat + 1) % 3;
		}

		/// <summary>
		/// Losing focus relinks the knob to playback and unlocks the label, unless a jump is
		/// pending or the engine is busy jumping; the LED turns off either way. Gaining focus is
		/// refused while the engine jumps; otherwise it starts seek mode.
		/// </summary>
		void guiMoveSlider_OnFocusChanged (object sender, bool focus) 
		{
			if (!focus) { //lost focus
				if (jump == false && ! Program.engine.IsBusy4Jump) {
					this.LinkInPlayCursorBarPosition = true;
					lockBarBeatLab (false);
				}
				Program.panel.LedEnter = Panel.LED_MODE.OFF;
			} else { //focus
				if(Program.engine.IsBusy4Jump || Program.engine.IsWizardJumping) {
					this.guiMoveSlider.removeFocus();
					return;
				}

				this.LinkInPlayCursorBarPosition = false;
				Program.panel.LedEnter = Panel.LED_MODE.ON;
				// lockBarBeatLab writes before it sets the flag, so when locking from the unlocked
				// state its own write is skipped; the call below is what paints the selection
				// colour.
				lockBarBeatLab (true);

				if (Program.engine.isMp3)
					setTimeLabText ((guiMoveSlider.getCurrentValue() * valPx / 1000), labTextColor_barSelected);
				else
					setBarLabText (lastBar, lastBeat, labTextColor_barSelected);

					
			}
		}
		
		/// <summary>
		/// Logs the key, then opens the current-marker window unless it is already visible showing
		/// CURRENT; the window opens only when the song has markers.
		/// </summary>
		public void pressButtMarker () {
			RennoroKeyLogger.AddLogKey(PanelTouch.virtualKey.KMARKER_CUR, Environment.TickCount);

			bool vis = Program.markerForm.isVisible();
			Program.setFocusOnNext(false);
			if (Program.markers.Actual != Markers.SONGMK.CURRENT || !vis) {
				showCurrentMarkerWin ();
			}
		}
		
		void buttMarkers_OnMouseDown (object sender, int x, int y)
		{
			pressButtMarker();
		}
		private void showCurrentMarkerWin() {
			if (HasMarker) {
				Program.markers.Actual = Markers.SONGMK.CURRENT;
				Program.markerForm.Show ();
			}
		}
		private void hideCurrentMarkerWin() {
			Program.markerForm.Hide ();
		}
		/* end event handlers */

		public  bool enterMidi () 
		{
			// Commits a MIDI seek. The target tick is raised through MovedPosBar, lastTick is
			// reset to 0 so the next SetBar with a positive tick passes its forward-only test, and
			// lastBar/lastBeat are set to the chosen bar by the same lookup as the commit handler.
			// Returns true only if the slider had focus.
			if (this.guiMoveSlider.hasFocus()) {
				jump = true;
				OnMovedPosBar ( guiMoveSlider.getCurrentValue() * valPx, false);
				this.guiMoveSlider.removeFocus ();
				lastTick = 0;

				//set accurate the barlabel!
				int index = bufferBarBeat.Length - 1;
				for (int i = 0; i < bufferBarBeat.Length; i++) {
					if(bufferBarBeat [i].Tick > guiMoveSlider.getCurrentValue () * valPx) {
						index = i-1;
						if(index<0)
							index=0;
						break;
						
					}
				}
				lastBar = bufferBarBeat[index].Bar + 1;
				lastBeat = 1;
				return true;
			}
			return false;
		}

		public  bool enterMp3 () 
		{
			// Commits an mp3 seek the same way, without the bar lookup; returns true only if the
			// slider had focus.
			if (this.guiMoveSlider.hasFocus()) {
				jump = true;
				OnMovedPosBar(guiMoveSlider.getCurrentValue() * valPx, false);
				this.guiMoveSlider.removeFocus ();
				lastTick = 0;
				return true;
			} 
			 
			return false;
		}

		public bool esc() {
			// Cancels a seek without raising MovedPosBar: the knob goes back to the engine's
			// AbsTick/valPx while playing, or to 0 otherwise.
			if (this.guiMoveSlider.hasFocus()) {
				lastTick = 0;

				if(Program.engine.isPlaying) {
					updateSongBar( Program.engine.AbsTick/valPx);
				} else {
					updateSongBar(0);
				}
								
				this.guiMoveSlider.removeFocus();
				return true;
			}
			return false;
		}

		public bool hasMoveSliderFocus() {
			return this.guiMoveSlider.hasFocus ();
		}

		/// <summary>
		/// Each encoder step moves the knob 4 units, and a negative value moves it back; e.g. value
		/// -2 at knob 100 gives 92. It then updates the label as time or as bar, depending on
		/// useTime.
		/// </summary>
		public void encoderChanged(int value, bool useTime) {
			if (this.guiMoveSlider.hasFocus()) {
				this.LinkInPlayCursorBarPosition = false;
				this.guiMoveSlider.setCurrentValue(value * 4 + this.guiMoveSlider.getCurrentValue());

				if (useTime)
					setTimeLabText (guiMoveSlider.getCurrentValue() * valPx / 1000, labTextColor_barSelected);
				else {

					//set accurate the barlabel!
					int index = bufferBarBeat.Length - 1;
					for (int i = 0; i < bufferBarBeat.Length; i++) {
						if(bufferBarBeat [i].Tick > guiMoveSlider.getCurrentValue () * valPx) {
							index = i-1;
							if(index<0)
								index=0;
							break;
	                        
						}
					}
					int bar = bufferBarBeat[index].Bar + 1;
					int beat = bufferBarBeat[index].Beat;
					if (bar < 0)
						bar = 0;
					setBarLabText (bar, 1, labTextColor_barSelected);
				}
				
			}

		} 



		/* visual stuffs */
		private BarPositions[] bufferBarBeat;
		/// <summary>
		/// Keeps the array reference for the seek lookups, which stop at the first entry with a
		/// larger Tick, so entries must be in ascending Tick order.
		/// </summary>
		public void setBufferBarBeat(BarPositions[] b) {
			bufferBarBeat = b;
		}

		/// <summary>
		/// Resets the header to the no-song state. SetBar(0) and SetOnlyBarBeat(0,0) still respect
		/// the bar-label lock and the caches, so they may redraw nothing.
		/// </summary>
		public void ClrInfos()
		{
			hideFormatIcon();
			SetTitle("Title (select a song)","");
			labCurrentKey.setText("Key");
			labCurrentBpm.setText("Bpm");
			labDeltaKey.setText("");
			labDeltaBpm.setText("");
			labCurrentBpm.draw();
			labCurrentKey.draw();
			labDeltaKey.draw();
			labDeltaBpm.draw();
			hidePlaylistLabel();
			SetBar(0);
			SetOnlyBarBeat(0,0);
			hideWizardCount();
			setTimeByFormat( 0, 0, 0, 0);
			resetSongBarsPosition ();
			SetImageStatus(PlayStatus.STOP);
			this.HasMarker = false;
		}

		/// <summary>
		/// A negative n keeps the current frame; nothing is drawn while the view is hidden.
		/// </summary>
		private void showFormatIcon (int n)
		{
			if (visible) {
				if(n>=0)
					iconFormat.setFrameNumber(n);
				iconFormat.setVisible(true);
				iconFormat.draw();
			}
		}
		public void ShowRecordImage()
		{
			if (visible) {
				iconRecord.setVisible(true);
				iconRecord.draw();
			}
			// Set even when hidden, so showComponents shows the icon later.
			isRecording=true;
		}
		public void HideRecordImage()
		{
			iconRecord.setVisible(false);
			iconRecord.draw();
			isRecording=false;
		}
		private void hideFormatIcon ()
		{
			iconFormat.setVisible(false);
			iconFormat.draw();
		}
		/// <summary>
		/// Format 1 selects icon frame 1 and any other format selects frame 0. The bpm caches are
		/// reset so both bpm labels redraw even when the new song has the same values as the
		/// previous one.
		/// </summary>
		public void SetInfos(SongInfos si)
		{
			int formatType = (si.format==1) ? 1 : 0;
			showFormatIcon(formatType);
			SetTitle(si.titolo,si.interprete);
			SetKey(si.keySign,0);
			lastBpm = -1;
			lastDeltaBpm = Int32.MinValue;
			SetBpm(si.bpm,0);
		}

		/// <summary>
		/// Shows "title - artist", or only the title when the artist is null or empty.
		/// </summary>
		public void SetTitle(string title, string artist) {
		
			if (artist != null && artist.Length > 0) {
				labMessage.setText(String.Format("{0} - {1}", title, artist));
			} else {
				labMessage.setText(title);
			}
			labMessage.draw();
		}
		/// <summary>
		/// A bpm of 0 or less shows plain "Bpm". The delta format gives 3→"[+3]", -2→"[-2]",
		/// 0→"[0]"; each label redraws only when its value changed.
		/// </summary>
		public void SetBpm (int bpm, int delta) {
			if(lastBpm!=bpm) {
				string message="Bpm";
				if(bpm>0) message = String.Format("Bpm {0}", bpm);
				labCurrentBpm.setText(message);
				labCurrentBpm.draw();
				lastBpm = bpm;
			}
			if(lastDeltaBpm!=delta) {
				string message = String.Format("[{0:+0;-0;0}]", delta);
				labDeltaBpm.setText(message);
				labDeltaBpm.draw();
				lastDeltaBpm = delta;
			}
		}
		/// <summary>
		/// The displayed delta is the song's transpose plus Setup.GlobalTranspose; e.g. 2 and -1
		/// give "[+1]", and the chord is formatted with that delta. A blank chord falls back to
		/// "Key". The delta colour is global-transpose first, then highlight, then default.
		/// </summary>
		public void SetKey(string key, int traspose) {
			int delta=traspose + Setup.GlobalTranspose;
			string k= ExtractInterface.FormatChord(key,delta , Setup.internChordMode!=0);
			if (k.Trim() == "") k = "Key";


			string ch = String.Format("{0}",k);
			string deltaStr = String.Format("[{0:+0;-0;0}]",delta);

			if (Setup.GlobalTranspose!=0) {
				this.labDeltaKey.setTextColor(this.globalTransposeColor);
			} else if (isBpmKeyHighlight) {
				this.labDeltaKey.setTextColor(bpmKeyHighlightColor);
			} else {
				this.labDeltaKey.setTextColor(bpmKeyDefaultColor);
			}

			labCurrentKey.setText(ch);
			labDeltaKey.setText(deltaStr);
			labCurrentKey.draw();
			labDeltaKey.draw();
		}
		/// <summary>
		/// Skipped while the label is locked for seeking; otherwise it redraws only when bar or
		/// beat changed.
		/// </summary>
		public void SetOnlyBarBeat(int bar,int beat) {
			if (!barLabLocked) {
				if(lastBar!=bar || lastBeat !=beat) {
					string bars = String.Format("{0:0}.{1:0}",bar,beat);
					labCurrentBar.setText(bars);
					labCurrentBar.draw();
					lastBeat=beat;
					lastBar=bar;
				}
			}
		}
		/// <summary>
		/// When the label is unlocked, the knob only moves forward: ticks must exceed lastTick.
		/// lastTick is stored anyway, so a backward jump becomes the new baseline. In seek mode it
		/// stays put because disableEventChanged is set.
		/// </summary>
		public void SetBar(int ticks) {
			if(!barLabLocked) {
				if(lastTick<ticks) {

					if(!this.disableEventChanged) {

						// Blocks the calling thread 40 ms per step. E.g. from jumpPx 100 to target
						// 240 the knob goes 135, 170, 205, 240, taking 160 ms; an overshoot is
						// corrected by the exact update after the loop.
						if(barAnimation) {
							int runTick = jumpPx;
							
							if(ticks / valPx > jumpPx) {
								while (runTick < ticks / valPx) {
									runTick += 35;
									Thread.Sleep (40);
									guiMoveSlider.setCurrentValue (runTick);
								}
							} else {
								while (runTick > ticks / valPx) {
									runTick -= 35;
									Thread.Sleep (40);
									guiMoveSlider.setCurrentValue (runTick);
								}
								
								
							}
							barAnimation = false;
						}
						updateSongBarsPosition ( ticks); 
					} //if could change
				}
				lastTick = ticks;
			} else {
				if(!this.disableEventChanged) {
					updateSongBarsPosition ( ticks); 
				}
			}

		}
		/// <summary>
		/// Shows mm:ss of whole seconds with negatives clamped to 0; e.g. 125400 ms → 125 s →
		/// "02:05". lastBar caches the second, so the label redraws once per second. Unlike SetBar,
		/// the knob also moves backward.
		/// </summary>
		public void SetTime(int millisec) {
			if(!barLabLocked) {
				if(lastBar!=millisec/1000) {
					string time="";
					int seconds = (millisec / 1000 < 0) ? 0 : millisec/1000;
					time=String.Format("{0:00}:{1:00}",seconds/60,seconds%60);
					labCurrentBar.setText(time);
					labCurrentBar.draw();
					lastBar=millisec/1000;
				}
				if(!this.disableEventChanged) {
					if(barAnimation) {
						int runTick = jumpPx;
						
						if(millisec / valPx > jumpPx) {
							while (runTick < millisec / valPx) {
								runTick += 35;
								Thread.Sleep (40);
								guiMoveSlider.setCurrentValue (runTick);
							}
						} else {
							while (runTick > millisec / valPx) {
								runTick -= 35;
								Thread.Sleep (40);
								guiMoveSlider.setCurrentValue (runTick);
							}
							
							
						}

						barAnimation = false;
					}
					updateSongSecPosition ( millisec); 
				} 
			} else {
				if(!this.disableEventChanged) {
					updateSongSecPosition ( millisec); 
				}
			}
		}
		/// <summary>
		/// The enum value is the frame number, and INIT hides the icon. While hidden, nothing is
		/// drawn and lastStatus is not updated, so the next call made while visible still draws.
		/// </summary>
		public void SetImageStatus(PlayStatus stat) {
			if(lastStatus!=stat && visible) {
				if (stat != PlayStatus.INIT) {
					panelCurrentStatus.setFrameNumber ((int)stat);
					panelCurrentStatus.setVisible (true);
				} else {
					panelCurrentStatus.setVisible (false);
				}
				panelCurrentStatus.draw ();
				lastStatus=stat;
			}
		}
		/// <summary>
		/// Redraws when the second or the bar changed. E.g. format 0 with sec 70 and totsec 200
		/// gives "-02:10", format 1 gives " 01:10", format 2 gives "bar/totbar".
		/// </summary>
		public void setTimeByFormat(int sec, int totsec, int bar, int totbar)
		{
			if(lastSec != sec || lastBar2!=bar) {
				String time="";
				bool change;
				do {
					change=false;
					switch(this.timeFormat) {
						case 0:
						{
						int tleft = totsec-sec;
						if(tleft < 0) tleft = 0;
						time=String.Format("-{0:#00}:{1:#00}",tleft/60,(tleft)%60);
						break;
						}
						case 1:
						{							
							time=String.Format(" {0:#00}:{1:#00}",sec/60,(sec)%60);
							break;
						}
						case 2:
						{							
							// With no total bars, format 2 cannot be shown, so the loop advances
							// timeFormat to 0 for good and builds the remaining-time text instead.
							if(totbar>0) time=String.Format("{0:#00}/{1:#00}",bar,totbar);
							else {
								timeFormat=(timeFormat+1)%3;
								change=true;
							}
							break;
						}
					}
				} while(change);
				this.labTimeLeft.setText(time);
				this.labTimeLeft.draw();
				this.lastSec=sec;
				this.lastBar2=bar;
			}
		}
		/// <summary>
		/// The status icon follows blink only in GOTO status or when forced; while the wizard
		/// countdown is shown, its text is rewritten because Blink is set at the top.
		/// </summary>
		public void BlinkTask(bool blink, bool force)
		{	
			Blink = true;
			
			if(visible) {
				if(this.lastStatus==PlayStatus.GOTO || force) {	
					this.panelCurrentStatus.setVisible(blink);
					this.panelCurrentStatus.draw();
				}
				
				if (this.chkWizardCount) {
					if (Blink) this.labWizardCount.setText(this.Countdown.ToString());
					else this.labWizardCount.setText("");
					this.labWizardCount.draw();
				}
			}
		}
		#region songbar
		/// <summary>
		/// Must be non-zero before seeking or animating, because those paths divide by valPx
		/// without the zero check the update methods below have.
		/// </summary>
		public void setUpdateTime (int mills) {
			this.valPx = mills;
		}

		public void resetSongBarsPosition ()
		{
			this.guiMoveSlider.setCurrentValue(0);
		}
		public void updateSongBarsPosition (int ticks)
		{
			// A zero valPx means no song scale yet, so the knob is left alone instead of dividing
			// by zero.
			if (this.valPx == 0)
				return;
			this.guiMoveSlider.setCurrentValue (ticks / valPx);
		}
		public void updateSongSecPosition (int millisec)
		{
			if (this.valPx == 0)
				return;
			this.guiMoveSlider.setCurrentValue (millisec / valPx);
		}
		/// <summary>
		/// Takes a slider value directly, with no valPx conversion.
		/// </summary>
		public void updateSongBar (int px) 
		{
			this.guiMoveSlider.setCurrentValue (px);
		}
		public bool LinkInPlayCursorBarPosition {
			get {return !disableEventChanged;}
			set {disableEventChanged = !value;}
		}
		/// <summary>
		/// Call before setting barAnimation, since the animation starts from this recorded knob
		/// value.
		/// </summary>
		public void setBarJumpStart () {
			jumpPx = guiMoveSlider.getCurrentValue();
		}
		#endregion




		#region helpers
		/// <summary>
		/// The setter enables or disables the marker button and redraws it; showCurrentMarkerWin
		/// opens the window only when this is true.
		/// </summary>
		public bool HasMarker {
			get { return hasMarker; }
			set {
				hasMarker = value;
				if (value)
					buttMarkers.setState (GUI.GUIButton.States.DEFAULT);
				else
					buttMarkers.setState (GUI.GUIButton.States.DISABLED);
				buttMarkers.draw ();
			}
		}
		
		/// <summary>
		/// All four key/bpm labels get the same colour, except the key delta, which keeps the
		/// global-transpose colour while a global transpose is active.
		/// </summary>
		public void highlightBpmKey(bool hl) {
			isBpmKeyHighlight = hl;
			uint color;
			if (isBpmKeyHighlight)
			{
				color = bpmKeyHighlightColor;
			}
			else
			{
				color = bpmKeyDefaultColor;
			}
			labCurrentKey.setTextColor(color);
			labCurrentBpm.setTextColor(color);
			labDeltaKey.setTextColor(color);
			if (Setup.GlobalTranspose != 0)
			{
				labDeltaKey.setTextColor(globalTransposeColor);
			}
			labDeltaBpm.setTextColor(color);
			labCurrentKey.draw();
			labCurrentBpm.draw();
			labDeltaKey.draw();
			labDeltaBpm.draw();
		}

		private bool hasMarker=false;
		private bool editMode = false;
		/// <summary>
		/// While true, SetOnlyBarBeat and SetTime leave the position label alone, and only
		/// setBarLabText/setTimeLabText write it.
		/// </summary>
		private bool barLabLocked = false;

		
		/// <summary>
		/// Edit mode uses the taller background frame 1 and moves the slider row to y 71; normal
		/// mode uses frame 0 and y HEIGHT-18 = 49, the slider's starting row. The time label sits 4
		/// or 5 px above the row, and the status icon 2 px above it.
		/// </summary>
		public void setEditMode(bool edit) {
			editMode=edit;
			
			if(edit) {
				bkgPanel.setSize(WIDTH,HEIGHT_EDIT);
				bkgPanel.setFrameNumber(1);
				bkgPanel.draw();
				
				int ypos=71;
				
				labTimeLeft.setPos(labTimeLeft.getPosX(),ypos-4);
				labTimeLeft.draw();
				
				panelCurrentStatus.setPos(panelCurrentStatus.getPosX(),ypos-2);
				panelCurrentStatus.draw();

				this.guiMoveSlider.setPos (this.guiMoveSlider.getPosX (), ypos);
				this.guiMoveSlider.draw();

				return;
			}
			
			this.bkgPanel.setSize(WIDTH,HEIGHT);
			this.bkgPanel.setFrameNumber(0);
			this.bkgPanel.draw();
			
			int ypos2=HEIGHT-18;
			this.labTimeLeft.setPos(this.labTimeLeft.getPosX(),ypos2-5);
			this.labTimeLeft.draw();
			
			this.panelCurrentStatus.setPos(this.panelCurrentStatus.getPosX(),ypos2-2);
			this.panelCurrentStatus.draw();

			this.guiMoveSlider.setPos (this.guiMoveSlider.getPosX (), ypos2);
			this.guiMoveSlider.draw();
		}

		
		/// <summary>
		/// Writes the current position in the normal colour and only then sets the flag. Unlocking
		/// (true→false) therefore restores the normal colour, while locking from unlocked writes
		/// nothing.
		/// </summary>
		public void lockBarBeatLab(bool lockVal) {
			if (Program.engine.isMp3) 
				setTimeLabText(guiMoveSlider.getCurrentValue() * valPx / 1000, labTextColor);
			else 
				setBarLabText(lastBar, lastBeat, labTextColor);
			barLabLocked = lockVal;
		}
		
		/// <summary>
		/// Draws only while locked, so the playback updates and these seek-time writes never
		/// overwrite each other.
		/// </summary>
		public void setBarLabText(int bar, int beat, uint color) {
			if(barLabLocked) {
				string barTxt = String.Format("{0:0}.{1:0}",bar,beat);
				labCurrentBar.setTextColor(color);				
				labCurrentBar.setText(barTxt);
				labCurrentBar.draw();				
			}
		}
		
		
		public  void setTimeLabText(int sec, uint color) {
			if(barLabLocked) {
				int sec2 = (sec < 0) ? 0 : sec;
				
				string time = String.Format("{0:00}:{1:00}",sec2/60,sec2%60);
				labCurrentBar.setTextColor(color);				
				labCurrentBar.setText(time);
				labCurrentBar.draw();	
						
			}
		}
		
		
		
		
		/* playlist image label field in the header */
		bool chkPlaylistLabel = false;
		/// <summary>
		/// Narrows the title to leave room for the name: width = defaultTitleLen - name width - 1,
		/// e.g. 388 - 100 - 1 = 287.
		/// </summary>
		public void showPlaylistLabel(string plName) {
			this.chkPlaylistLabel = true;
			this.labPlaylistName.setText(plName);
			int maxw = defaultTitleLen - labPlaylistName.getCurW()-1;
			int hh = labMessage.getCurH();
			this.labMessage.setSize(maxw, hh);
			this.labMessage.draw();
			if (isVisible()) {
				this.labPlaylist.setVisible(true);
				this.labPlaylist.draw();
				this.labPlaylistName.setVisible(true);
				this.labPlaylistName.draw();
			}
			
		}
		/// <summary>
		/// Does nothing unless the label is shown, so repeated calls do not redraw.
		/// </summary>
		public void hidePlaylistLabel () {	
			if (chkPlaylistLabel) {
				chkPlaylistLabel = false;
				this.labPlaylist.setVisible(false);
				this.labPlaylist.draw();
				this.labPlaylistName.setVisible(false);
				this.labPlaylistName.draw();
				
				int maxw = defaultTitleLen;
				int hh = labMessage.getCurH();
				this.labMessage.setSize(maxw, hh);
				this.labMessage.draw();
			}
		}
		
		
		
		/* counter backwards! */
		private bool chkWizardCount = false;

		/// <summary>
		/// The bar label is hidden because the countdown label covers its area; the target label
		/// shows the from and to names on two lines.
		/// </summary>
		public void showWizardCount (string from, string to, int countdown) {
			chkWizardCount = true;
			this.Countdown = countdown;
			string text = String.Format("From: {0}\nTo: {1}", from, to);
			this.labWizardTarget.setText(text);
			if (Blink) this.labWizardCount.setText(this.Countdown.ToString());
			else this.labWizardCount.setText("");
			this.labCurrentBar.setVisible(false);
			if (isVisible()) {
				this.labWizardCount.setVisible(true);
				this.labWizardCount.draw();
				this.labWizardTarget.setVisible(true);
				this.labWizardTarget.draw();
			}
		}
		/// <summary>
		/// The bar label is made visible again only if the view itself is visible.
		/// </summary>
		public void hideWizardCount () {
			if (chkWizardCount) {
				chkWizardCount = false;
				this.labWizardCount.setVisible(false);
				this.labWizardCount.draw();
				this.labWizardTarget.setVisible(false);
				this.labWizardTarget.draw();

				if (isVisible()) {
					this.labCurrentBar.setVisible(true);
				}
			}
		}
		#endregion



		/// <summary>
		/// Creates, places and draws every widget at offsets from x0/y0. The background is created
		/// at HEIGHT_EDIT so the taller frame is available, then shrunk to HEIGHT. The slider's
		/// maximum is set to its pixel width.
		/// </summary>
		protected override void initializeComponents()
		{
			bkgPanel = new GUI.GUIPanel(gui);
			this.bkgPanel.init("topbar_bg_?.png",x0,y0,z,WIDTH,HEIGHT_EDIT,2,false,0);
			this.bkgPanel.setSize(WIDTH,HEIGHT);
			this.bkgPanel.draw();
			this.iconFormat = new GUI.GUIPanel(gui);
			this.iconFormat.init("topbar_format_?.png",x0+455,y0+18,z,wIcons,hIcons,2,false,0);
			this.iconFormat.draw();
			this.iconRecord = new GUI.GUIPanel(gui);
			this.iconRecord.init("topbar_record.png",x0+607,y0,z,68,16,0,false,0);
			this.iconRecord.draw();

			uint bkColor = 0x1b1b1b;

			this.labMessage = new GUI.GUILabel(gui);
			this.labMessage.setBackColor(bkColor);
			this.labMessage.init("",x0+13,y0+14,z,defaultTitleLen,26,0);
			this.labMessage.setTextColor(labTextColor);
			this.labMessage.setTextFont(new GL_Font("TitilliumMaps26L-750wt",24));
			this.labMessage.draw();
			Program.help.add(this.labMessage,"songtitle");

			GL_Font labfont = new GL_Font("TitilliumMaps26L-750wt", 16);

			this.labCurrentKey = new GUI.GUILabel(gui);
			this.labCurrentKey.setBackColor(bkColor);
			this.labCurrentKey.init("",x0+506,y0+7+20,z,56,18,0);
			this.labCurrentKey.setTextColor(labTextColor);
			this.labCurrentKey.setHorizAlign(0);
			this.labCurrentKey.setTextFont(labfont);
			this.labCurrentKey.draw();
			Program.help.add(this.labCurrentKey,"bpmkey");

			this.labCurrentBpm = new GUI.GUILabel(gui);
			this.labCurrentBpm.setBackColor(bkColor);
			this.labCurrentBpm.init("",x0+506,y0+7,z,56,18,0);
			this.labCurrentBpm.setTextFont(labfont);
			this.labCurrentBpm.setTextColor(labTextColor);
			this.labCurrentBpm.setHorizAlign(0);
			this.labCurrentBpm.draw();
			this.labCurrentBpm.translate = false;
			Program.help.add(this.labCurrentBpm,"bpmkey");

			this.labDeltaKey = new GUI.GUILabel(gui);
			this.labDeltaKey.setBackColor(bkColor);
			this.labDeltaKey.init("",x0+562,y0+7+20,z,31,18,0);
			this.labDeltaKey.setTextColor(labTextColor);
			this.labDeltaKey.setHorizAlign(2);
			this.labDeltaKey.setTextFont(labfont);
			this.labDeltaKey.draw();
			this.labDeltaKey.translate = false;
			Program.help.add(this.labDeltaKey,"bpmkey");

			this.labDeltaBpm = new GUI.GUILabel(gui);
			this.labDeltaBpm.setBackColor(bkColor);
			this.labDeltaBpm.init("",x0+562,y0+7,z,31,18,0);
			this.labDeltaBpm.setTextFont(labfont);
			this.labDeltaBpm.setTextColor(labTextColor);
			this.labDeltaBpm.setHorizAlign(2);
			this.labDeltaBpm.draw();
			this.labDeltaBpm.translate = false;
			Program.help.add(this.labDeltaBpm,"bpmkey");

			GL_Font labfont2 = new GL_Font("TitilliumMaps26L-750w",28);

			this.labCurrentBar = new GUI.GUILabel(gui);
			this.labCurrentBar.setBackColor(bkColor);
			this.labCurrentBar.init("0.0",x0+606,y0+15,z,67,24,0);
			this.labCurrentBar.setTextFont(labfont2);			
			this.labCurrentBar.setTextColor(labTextColor);
			this.labCurrentBar.setHorizAlign(2);
			this.labCurrentBar.setVisible(false);
			this.labDeltaBpm.translate = false;
			this.labCurrentBar.draw();

			this.panelCurrentStatus = new GUI.GUIPanel(gui);
			this.panelCurrentStatus.init("topbar_status_?.png",x0+13,y0+47,z,9,10,5,true,0);
			this.panelCurrentStatus.setFrameNumber((int)PlayStatus.STOP);
			this.panelCurrentStatus.setOverlays(bkgPanel);
			this.panelCurrentStatus.draw();
			
			this.loopPanel = new GUI.GUIPanel(gui);
			this.loopPanel.init("loop.png",x0+457,y0+7,z,29,17,0,true,0);
			this.loopPanel.setVisible(false);
			this.loopPanel.draw();
		
			
			int posX = x0+28;
			int posY = y0+49;
			int lenW = 595;
			int lenH = 7;

			this.guiMoveSlider = new GUI.GUIHorizontalSlider (gui);
			this.guiMoveSlider.setBorders (0, 0, 0);
			this.guiMoveSlider.init ("topbar_progress_bg.png", posX, posY, z, lenW, lenH, 0, true, 0);
			this.guiMoveSlider.initForeground ("topbar_progress_over.png", lenW, lenH, z, true);
			this.guiMoveSlider.initKnob ("topbar_progress_cursor_?.png", 20, 20, 2, true);
			this.guiMoveSlider.draw();
			this.guiMoveSlider.disableMouseDownEvent();
			this.guiMoveSlider.disableMouseDragEvent();
			this.guiMoveSlider.extendTouchArea(10, 10);
			this.guiMoveSlider.setMaxValue (this.guiMoveSlider.getCurW ());
			this.guiMoveSlider.setCurrentValue (0);
			Program.help.add(this.guiMoveSlider,"songpp");


			this.labTimeLeft = new GUI.GUILabel(gui);
			this.labTimeLeft.setBackColor(bkColor);
			this.labTimeLeft.init("-00:00",x0+624,y0+46,z,49,16,0);
			this.labTimeLeft.setTextFont(new GL_Font("TitilliumMaps26L-750wt",16));
			this.labTimeLeft.setTextOffset(0,0);			
			this.labTimeLeft.setTextColor(labTextColor);
			this.labTimeLeft.setHorizAlign(2);
			this.labTimeLeft.draw();
			this.labTimeLeft.translate = false;
			Program.help.add(this.labTimeLeft,"songtime");
			
			
			// An invisible panel that only supplies the marker button's images.
			GUI.GUIPanel markerPanel = new GUI.GUIPanel(gui);			
			markerPanel.init("topbar_btn_marker_?.png",100,z,0,32,31,3,true,0);
			markerPanel.setVisible(false);
			markerPanel.draw();
			
			
			this.buttMarkers = new GUI.GUIButton(gui);
			this.buttMarkers.init(markerPanel,x0+412,y0+7,z,0);
			this.buttMarkers.setBackColor(bkColor);
			this.buttMarkers.setText("");
			this.buttMarkers.setState(GUI.GUIButton.States.DEFAULT);
			this.buttMarkers.draw();
			Program.help.add(this.buttMarkers,"marker");
			
			//playlist icon

			this.labPlaylist = new GUI.GUILabel(gui);
			this.labPlaylist.setBackColor(bkColor);
			this.labPlaylist.init("Playlist:",x0+301,y0+3,z,100,18,0);
			this.labPlaylist.setTextColor(labTextColor);
			this.labPlaylist.setTextFont(new GL_Font("TitilliumMaps26L-750wt",16));
			this.labPlaylist.setHorizAlign(2);
			this.labPlaylist.setVisible(false);
			this.labPlaylist.translate = false;
			this.labPlaylist.draw();

			this.labPlaylistName = new GUI.GUILabel(gui);
			this.labPlaylistName.setBackColor(bkColor);
			this.labPlaylistName.init("MyPlaylist",x0+301,y0+3+17,z,100,20,0);
			this.labPlaylistName.setTextOffset(0,-4);
			this.labPlaylistName.setTextColor(labTextColor);
			this.labPlaylistName.setTextFont(new GL_Font("TitilliumMaps26L-750wt",22));
			this.labPlaylistName.setHorizAlign(2);
			this.labPlaylistName.setVisible(false);
			this.labPlaylistName.translate = false;
			this.labPlaylistName.draw();

			//count down wizard label


			this.labWizardCount = new GUI.GUILabel(gui);
			this.labWizardCount.setBackColor(bkColor);
			this.labWizardCount.init("",x0+621+5,y0,z+1,47,41,0);
			this.labWizardCount.setTextColor(labTextColor);
			this.labWizardCount.setTextOffset(0,3);
			this.labWizardCount.setTextFont(new GL_Font("TitilliumMaps26L-750wt",28));
			this.labWizardCount.setHorizAlign(2);
			this.labWizardCount.setVisible(false);
			this.labWizardCount.translate = false;
			this.labWizardCount.draw();

			this.labWizardTarget = new GUI.GUILabel(gui);
			this.labWizardTarget.setBackColor(bkColor);
			this.labWizardTarget.init("",x0+506,y0,z+1,120,41,0);
			this.labWizardTarget.setTextColor(labTextColor);
			this.labWizardTarget.setTextOffset(0,3);
			this.labWizardTarget.setTextFont(new GL_Font("TitilliumMaps26L-750wt",16));
			this.labWizardTarget.setHorizAlign(0);
			this.labWizardTarget.setVisible(false);
			this.labWizardTarget.translate = false;
			this.labWizardTarget.draw();

		}		

		/// <summary>
		/// Values are used as frame numbers of the status icon (created with 5 frames); INIT (-1)
		/// is never used as a frame but hides the icon.
		/// </summary>
		public enum PlayStatus
		{
			STOP=4,PLAY=1,PAUSE=0,GOTO=3,REC=2,INIT=-1
		}
	}
}
