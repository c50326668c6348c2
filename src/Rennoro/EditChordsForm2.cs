/*
 * Runs the chord-editing screen: a scrollable list of the song's timed chord events, plus a pop-up
 * picker (root list and chord-type list) used to insert a chord at the current playback tick.
 * Keys, the encoder and touch handlers change three shared pieces of state: the engine's
 * ChordsEvents list, the time-edit flags (timeChange, indexTimeChenge) and the dirty flag that
 * askSave checks before leaving. Every change to ChordsEvents is followed by a re-sort by tick and
 * a reload of Program.chords, so the list always stays in time order. showComponents wires the
 * event handlers and hideComponents removes them, so the two must be called in pairs. Saving goes
 * through the linked EditTextForm2, and restoring replaces the song file with its ".bak" copy.
 */
using System;
using System.Drawing;
using System.Collections ;
using System.IO;

namespace Rennoro
{
	using virtualKey = PanelTouch.virtualKey;

	internal class EditChordsForm2: Form
	{
		// Testo iniziale ID3 del file mp3 per scrittura VAMP
		public const string TAG_BEGIN = "LYRICSBEGININD0000211LYR";
		public const string TAG_END = "LYRICS200";
		public const string TAG_BEGIN_COLOR = "COLORSBEGININD0000211LYR";
		public const string TAG_END_COLOR = "COLORS200";
		public const string TAG_BEGIN_CHORD = "CHORDSBEGININD0000211LYR";
		public const string TAG_END_CHORD = "CHORDS200";
		public byte[] TAG_ID3 = {0x54, 0x41, 0x47};
		
		/// <summary>
		/// Panel size used for the background and as the base for the picker layout; for example
		/// WIDTH/4 = 169 with integer division.
		/// </summary>
		public static int WIDTH = 679;
		public static int HEIGHT = 413;

		/// <summary>
		/// Sorts chord events by ascending Tick, using the sign of the tick difference cast to int;
		/// equal ticks compare as 0.
		/// </summary>
		public class OrdinaPerBar : IComparer
		{
			int IComparer.Compare( Object x, Object y )
			{
				CHORD_EV xx = (CHORD_EV)x;
				CHORD_EV yy = (CHORD_EV)y;

				if ( xx.Tick - yy.Tick == 0 ) return 0;

				return ( (int) (xx.Tick - yy.Tick) );
			}
		}

		/// <summary>
		/// One shared comparer instance, used by every Sort call on ChordsEvents.
		/// </summary>
		private OrdinaPerBar myOrd = new OrdinaPerBar();

		// GUI variables
		private GUI.GUIButton addBtn;

		private GUI.GUIPanel backPanel;
		private GUI.GUIPanel slider;
		private GUI.GUIPanel winPanel;

		private GUI.GUILabel textLabel;
		private GUI.GUILabel textLabelPos;
		private GUI.GUILabel textLabel2;
		private GUI.GUILabel textLabel3;

		/// <summary>
		/// chordSync lists the song's chord events; chordList holds the picker's root names, and
		/// chordList2 holds the picker's chord-type names.
		/// </summary>
		private GUI.GUICursorList chordSync;
		private GUI.GUICursorList chordList;
		private GUI.GUICursorList chordList2;

		/// <summary>
		/// Invisible regions registered with the help system, one over the chord names and one over
		/// the position column.
		/// </summary>
		private GUI.GUIBase marT;
		private GUI.GUIBase marS;
		
		private GUI.GUILabel textLabel4;

		// Program variables
		private SaveBoxForm saveBox;
		/// <summary>
		/// Stays null until setTextForm is called; askSave goes through it to write the file.
		/// </summary>
		private EditTextForm2 edtTextForm;
		private ChordsKeyboard keyboard;
		/// <summary>
		/// While false, highlightCurrentChord returns at once; showComponents keeps it false until
		/// all setup is done.
		/// </summary>
		private bool enableHl;
		/// <summary>
		/// timeChange is true while the event at indexTimeChenge is being moved in time with the
		/// encoder and the slider marker is shown.
		/// </summary>
		private bool timeChange = false;
		private int indexTimeChenge = 0;
		/// <summary>
		/// Root note names, enharmonic spellings included (17 entries); the picker joins one of
		/// these with a chordText name to form the chord string.
		/// </summary>
		private System.Collections.ArrayList listaChord = new System.Collections.ArrayList();
		/// <summary>
		/// Stops encoderChanged from re-entering while a move is in progress.
		/// </summary>
		private bool encoderBusy = false;
		/// <summary>
		/// Dirty flag, set by adding, moving or deleting an event; askSave asks the user only when
		/// it is true.
		/// </summary>
		private bool chiediSalvataggio = false;
		/// <summary>
		/// True when the picker was opened from the add button while already paused; addChord then
		/// only forwards the name to the keyboard and does not insert an event.
		/// </summary>
		private bool keyboardMode = false;
		
		private ListCellSearch cellSearch;
		private ListCellGroup cellGroup;

		/// <summary>
		/// While true, highlightCurrentChord does nothing.
		/// </summary>
		private bool adding = false;

		// Form's variables
		private int y0 = 67;
		private int z;
		private byte display;
		private int x0;

		public EditChordsForm2(GUI.GUIController gCtrl, Engine e) : base(gCtrl, e)
		{
			initializeComponents();
			
			saveBox = Program.saveBox;	

			this.keyboard = new ChordsKeyboard(this, gCtrl) ;
			
			listaChord = new System.Collections.ArrayList();
			listaChord.Add("C");
			listaChord.Add("C#");
			listaChord.Add("Db");
			listaChord.Add("D");
			listaChord.Add("D#");
			listaChord.Add("Eb");
			listaChord.Add("E");
			listaChord.Add("F");
			listaChord.Add("F#");
			listaChord.Add("Gb");
			listaChord.Add("G");
			listaChord.Add("G#");
			listaChord.Add("Ab");
			listaChord.Add("A");
			listaChord.Add("A#");
			listaChord.Add("Bb");
			listaChord.Add("B");
			
			edtTextForm = null;
		}

		public void setTextForm(EditTextForm2 edtTextForm)
		{
			this.edtTextForm = edtTextForm;
		}

		/// <summary>
		/// Inserts the chosen chord at the current engine tick. For MP3 the tick is divided by 10,
		/// so engine tick 12345 is stored as 1234, and highlightCurrentChord and keyEnterPressed
		/// use the same scale. After inserting, the events are re-sorted and the list is rebuilt at
		/// its old scroll position. Playback resumes through DoContinue. In keyboardMode none of
		/// this runs, and only the picker is closed and the keyboard is given the name.
		/// </summary>
		public void addChord(string name)
		{
			adding = true;
			if (!keyboardMode){				
				
				uint tick = engine.getTick();
				if (engine.isMp3)
				{
					tick = tick/10;
				}
                CHORD_EV cEv = new CHORD_EV();
				cEv.Tick = tick;
				// The name is formatted with the negated transpose, so the stored chord is shifted
				// back by the current transpose amount.
				cEv.Name = ExtractInterface.FormatChord(name, -Program.chords.getTranspose(), true);
				
				engine.ChordsEvents.Add(cEv);
				engine.ChordsEvents.Sort(myOrd);
				
				// Saved before clear() so that the rebuilt list can scroll back to the same place.
				int firstVisibleIndex = chordSync.getFirstVisibleIndex();
				
				chordSync.clear();
				chordSync.setItemsCount(engine.ChordsEvents.Count);
				chordSync.scrollToItem(firstVisibleIndex);

				chiediSalvataggio = true;
				// Refreshes Program.chords from the new event list.
				Program.chords.LoadChordsList(engine.ChordsEvents);
				engine.DoContinue();
				highlightCurrentChord(((int) tick) + 1);
			}
			closeWindow();
			keyboard.add(name);
			keyboardMode = false;
			adding = false;
		}

		#region Window Functions

		/// <summary>
		/// Shows the picker with both lists reset to their first item and focus on the root list.
		/// Enter/Rec then move focus to the type list, and a second press adds the chord.
		/// </summary>
		private void openWindow()
		{
			addBtn.setState(GUI.GUIButton.States.SELECTED);
			addBtn.draw();

			textLabel2.setVisible(true);
			textLabel2.draw();
			textLabel3.setVisible(true);
			textLabel3.draw();

			winPanel.setVisible(true);
			winPanel.draw();

			chordList.setVisible(true);
			chordList.scrollToItem(0);		
			chordList.selectItemByIndex(0);
			chordList.setFocus();

			chordList.draw();
			
			chordList2.setVisible(true);
			chordList2.scrollToItem(0);		
			chordList2.selectItemByIndex(0);
			
			chordList2.draw();
		}

		private void closeWindow()
		{
			addBtn.setState(GUI.GUIButton.States.DEFAULT);
			addBtn.draw();

			winPanel.setVisible(false);
			winPanel.draw();
			
			textLabel2.setVisible(false);
			textLabel2.draw();
			
			textLabel3.setVisible(false);
			textLabel3.draw();

			chordList.setVisible(false);
			chordList.draw();
			
			chordList2.setVisible(false);
			chordList2.draw();
		}

		#endregion

		#region Handling functions

		/// <summary>
		/// Item delegates that the lists call to get the object shown at row i.
		/// </summary>
		private object chordAtIndex(int i){
			return engine.ChordsEvents[i];
		}
		
		private object chordListAtIndex(int i){
			return listaChord[i];
		}
		
		private object chordList2AtIndex(int i){
			return ChordParser.chordText[i].chordName;
		}

		/// <summary>
		/// The "X" label closes the picker without adding anything and turns off the Enter LED.
		/// </summary>
		private void close_OnMouseDown(object sender, int x, int y)
		{
			if (chordList.isVisible())
			{
				closeWindow();
				keyboardMode = false;
				Program.panel.LedEnter = Panel.LED_MODE.OFF;
			}
		}

		/// <summary>
		/// A position-bar move that is not rejected leaves list editing: the selection is cleared,
		/// clicks on the list are disabled and any time edit is cancelled.
		/// </summary>
		protected override void positionBarMoved(int val, bool reject)
		{
			if ( ! reject )
			{
				mainBarForm.ButtonSetState(virtualKey.KDELETE, GUI.GUIButton.States.DISABLED);
				mainBarForm.ButtonSetState(virtualKey.KSEL_FX_PAGE, GUI.GUIButton.States.DEFAULT);
                chordSync.removeFocus();
                chordSync.disableMouseDownEvent();
                chordSync.selectItemByIndex(-1);
				chordSync.draw();
				timeChange = false;
				slider.setVisible(false);
				slider.draw();
			}
		}

		/// <summary>
		/// Works only while paused. A click left of x 525 selects the row and cancels time editing.
		/// A click in the position column toggles time editing for the clicked row and places the
		/// slider beside it.
		/// </summary>
		private void chordSync_OnMouseDown(object sender, int x, int y)
		{
			
				if (engine.isPause)
				{
				chordSync.selectItemByCoord(x, y, true); //in questo caso setta anche il focus
					if (x < 525)
					{
						// Clicks on the picker lists are turned off while the picker is hidden.
						if (engine.isPause && !chordList.isVisible())
						{
							chordList.disableMouseDownEvent();
							chordList2.disableMouseDownEvent();
						}
						timeChange = false;
						// Hiding the slider also moves it to (1000, 1100), outside the form's
						// area.
						slider.setPos(1000, 1100);
						slider.setVisible(false);
						slider.draw();
					}
					else
					{
						if (!timeChange)
						{
							timeChange = true;
							indexTimeChenge = chordSync.getSelectedItemIndex();
							slider.setPos(640, chordSync.getYItemByCoord(x, y) + y0 + 40);
							slider.setVisible(true);
							slider.draw();
						}
						else
						{
							timeChange = false;
							slider.setPos(1000, 1100);
							slider.setVisible(false);
							slider.draw();
						}
					}
				}
			}
		
		private void chordList_OnMouseDown(object sender, int x, int y)
		{
			// Root-list clicks are accepted when the song is not paused or when the type list
			// currently has focus.
			if (!engine.isPause || chordList2.hasFocus())
			{
				chordList.setFocus();
				chordList.selectItemByCoord(x, y, true);
			}
		}

		private void chordList2_OnMouseDown(object sender, int x, int y)
		{
			if (engine.isPause)
			{
				chordList2.setFocus();
				chordList2.selectItemByCoord(x, y, true);
			}
		}

		/// <summary>
		/// While paused: with the picker open this is the two-step confirm (type list focus, then
		/// add); with it closed it opens the picker in keyboardMode. While playing, it pauses and
		/// opens the picker, so the chord will be inserted at the paused tick.
		/// </summary>
		private void add_OnMouseDown(object sender, int x, int y)
		{
			if (engine.isPause)
			{
				if (chordList.isVisible())
				{
					if (chordList.hasFocus())
					{
						chordList2.setFocus();
						chordList2.draw();
					}
					else
					{
						addChord(listaChord[chordList.getSelectedItemIndex()] + ChordParser.chordText[chordList2.getSelectedItemIndex()].chordName);
						Program.panel.LedRecording = Panel.LED_MODE.ON;
						Program.panel.LedEnter = Panel.LED_MODE.OFF;
					}
				}
				else
				{
					keyboardMode = true;
					Program.panel.LedEnter = Panel.LED_MODE.ON;
					openWindow();
				}
			}
			else
			{
				
				engine.DoPause();
				engine.getTick();
				
				Program.panel.LedEnter = Panel.LED_MODE.ON;
				openWindow();
			}
		}

		#endregion

        /// <summary>
        /// Sets up the main bar buttons, subscribes the handlers and fills the three lists. The
        /// list can be edited only when the engine is paused. enableHl is set back to true only at
        /// the end, so highlighting cannot touch the list while it is being rebuilt.
        /// </summary>
        protected override void showComponents()
		{
			enableHl = false;

			base.showComponents();
			
			mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUI.GUIButton.States.DEFAULT);
			mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUI.GUIButton.States.DEFAULT);
			mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUI.GUIButton.States.DEFAULT);
			mainBarForm.ButtonSetState(virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.SELECTED);
			mainBarForm.ButtonSetState(virtualKey.KMENU, GUI.GUIButton.States.DISABLED);
			mainBarForm.ButtonSetState(virtualKey.KDELETE, GUI.GUIButton.States.DEFAULT);
			mainBarForm.ButtonSetState(virtualKey.KSEL_FX_PAGE, GUI.GUIButton.States.DEFAULT);
			mainBarForm.setButtonTitle(virtualKey.KLIBRARY, "EDIT\nLYRICS");
			mainBarForm.setButtonTitle(virtualKey.KMEDIA, "EDIT\nMARKER");
			mainBarForm.setButtonTitle(virtualKey.KCHORDS, "EDIT\nSONG");
			mainBarForm.setButtonTitle(virtualKey.KADD2ONTHEFLY, "SAVE");
			mainBarForm.setButtonTitle(virtualKey.KMENU, "RESTORE");
			// For MP3 songs the song and marker editors are disabled.
			if (engine.isMp3)
			{
				mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUI.GUIButton.States.DISABLED);
				mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUI.GUIButton.States.DISABLED);
			}
			mainBarForm.setButtonVisible(virtualKey.KSEL_FX_PAGE, false);
			mainBarForm.setButtonVisible(virtualKey.KDELETE, true);
			mainBarForm.setButtonVisible(virtualKey.KSAVE, false);
			mainBarForm.DeleteKey(false);
			
			addBtn.setVisible(true);
			addBtn.draw();
			addBtn.enableMouseDownEvent();
			// Each += here has a matching -= in hideComponents; removing a new delegate works
			// because delegates compare equal by target and method.
			addBtn.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(add_OnMouseDown);

			mainBarForm.KeyHit += new touchEventHandler(mainBarForm_KeyHit);

			chordSync.clear();
			chordSync.setItemsCount(engine.ChordsEvents.Count);
			chordSync.setItemDelegate(new GUI.ListItemDelegate(this.chordAtIndex));
			chordSync.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(chordSync_OnMouseDown);
			chordSync.setVisible(true);
			
			// The RESTORE button is enabled only when a ".bak" copy of the song file exists.
			if ( TestDirs.FileExists(engine.playPath + ".bak") )
			{
				mainBarForm.ButtonSetState(virtualKey.KMENU, GUI.GUIButton.States.DEFAULT);
			}
			
			chordList.setItemsCount(listaChord.Count);
			chordList.setItemDelegate(new GUI.ListItemDelegate(this.chordListAtIndex));
			chordList.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(chordList_OnMouseDown);
			
			chordList2.setItemsCount(ChordParser.chordText.Length);
			chordList2.setItemDelegate(new GUI.ListItemDelegate(this.chordList2AtIndex));
			chordList2.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(chordList2_OnMouseDown);
			
			
			if (!engine.isPause){
				mainBarForm.ButtonSetState(virtualKey.KDELETE, GUI.GUIButton.States.DISABLED);
				mainBarForm.ButtonSetState(virtualKey.KSEL_FX_PAGE, GUI.GUIButton.States.DEFAULT);
			}
            else
            {
                mainBarForm.ButtonSetState(virtualKey.KDELETE, GUI.GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(virtualKey.KSEL_FX_PAGE, GUI.GUIButton.States.DISABLED);
				chordSync.enableMouseDownEvent();
				chordSync.setFocus();
                chordSync.selectItemByIndex(0);
				Program.panel.LedEnter = Panel.LED_MODE.ON;
			}
			
			

			Program.panel.LedRecording = Panel.LED_MODE.ON;

			chordList.enableMouseDownEvent();
			chordList2.enableMouseDownEvent();

			backPanel.setVisible(true);
			textLabel.setVisible(true);
			textLabelPos.setVisible(true);
			textLabel4.setVisible(true);
			marT.setVisible(true);
			marS.setVisible(true);
			
			textLabel4.draw();
			backPanel.draw();
			textLabel.draw();
			textLabelPos.draw();
			chordSync.draw();
			chordList.draw();
			chordList2.draw();
			
			keyboard.Show();
			chiediSalvataggio = false;
			
			// ReloadAtStop stays true while this form is shown; hideComponents and the save and
			// restore paths turn it off.
			engine.ReloadAtStop = true;
			
			Program.helpForm.setWindow("editchords");
			mainBarForm.setHelpButton1("editlyricsbtn");
			mainBarForm.setHelpButton2("editmarkerbtn");
			mainBarForm.setHelpButton3("editmidibtn");
			mainBarForm.setHelpButton4("savemidi");
			mainBarForm.setHelpButton5("restore");
			
			enableHl = true;
		}

		/// <summary>
		/// Points the list at the chord sounding at tick: the last event whose Tick is not greater
		/// than tick. For ticks [100,200,300] and tick 250, index 2 is the first event above 250,
		/// so item 1 is chosen. At tick 350 the last event is below the tick, so item 2 is chosen.
		/// A tick equal to the last event's tick matches neither case and leaves the pointer
		/// unchanged. After that the list scrolls to keep two rows of margin.
		/// </summary>
		public void highlightCurrentChord(int tick)
		{
			if(!adding){
				if (engine.isMp3)
				{
					// MP3 ticks are divided by 10 to match the scale used for stored events.
					tick = tick/10;
				}
				if (!enableHl)
					return;
				
				for (int i = 0; i < engine.ChordsEvents.Count; i++)
				{
					CHORD_EV ev = (CHORD_EV) engine.ChordsEvents[i];
					int item;
					if ((ev.Tick > tick) && (i > 0))
					{
						item = i - 1;
					}
					else if ((i == engine.ChordsEvents.Count-1) && (ev.Tick < tick))
					{
						item = i;
					}
					else
					{
						continue;
					}

					// If the right row is already pointed, nothing is done, so scrolling is
					// skipped too.
					if (chordSync.getPointedItem() == item)
						break;

					chordSync.setPointedItem(item);

					// For the first few rows no scrolling is done.
					if ( i <= 2 || i >= engine.ChordsEvents.Count)
						break;

					// Scrolls forward until the pointed row is at least two rows above the bottom,
					// or until the last row is visible.
					while ((chordSync.getPointedItem() > (chordSync.getLastVisibleIndex()-2))
						&& (chordSync.getLastVisibleIndex() != engine.ChordsEvents.Count -1))
					{
						chordSync.scrollWithDuration(20, 200);
					}
					// Scrolls back until the pointed row is at least two rows below the top; when
					// the list is already at its top, it returns.
					while (chordSync.getPointedItem() < (chordSync.getFirstVisibleIndex()+2))
					{
						if (chordSync.getFirstVisibleIndex() != 0)
							chordSync.scrollWithDuration(-20, 200);
						else return;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Opens the file for exclusive read/write. Any IOException while opening is reported as
		/// locked; otherwise the stream is closed again and false is returned. The restore code
		/// polls this until the engine has released the song file.
		/// </summary>
		private bool IsFileLocked(string filename) {
			FileInfo file = new FileInfo(filename); 
            FileStream stream = null; 
            try 
            { 
				 stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
				 DebugPrint.WriteLine("OPen file " + filename);
            } 
            catch (IOException) 
            { 
				DebugPrint.WriteLine("WARNING! file "+filename+" is locked");
                return true; 
            } 
            finally 
            { 
	            if (stream != null) 
	                stream.Close(); 
				DebugPrint.WriteLine("CLose file " + filename);
            }
 
           return false; 
         }

		/// <summary>
		/// Reverses showComponents: unsubscribes the handlers, hides every control, cancels time
		/// editing, turns off the LEDs and closes the picker.
		/// </summary>
		protected override void hideComponents()
		{
			enableHl = false;
			base.hideComponents();

			addBtn.setVisible(false);
			addBtn.draw();
			addBtn.disableMouseDownEvent();
			addBtn.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(add_OnMouseDown);

			mainBarForm.KeyHit -= new touchEventHandler(mainBarForm_KeyHit);

			chordSync.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(chordSync_OnMouseDown);
			chordList.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(chordList_OnMouseDown);
			chordList2.OnMouseDown -= new GUI.GUIBase.MouseDownEventHandler(chordList2_OnMouseDown);

			backPanel.setVisible(false);            
			textLabel.setVisible(false);
			textLabelPos.setVisible(false);
			chordSync.setVisible(false);
			chordList.setVisible(false);
			chordList2.setVisible(false);
			marT.setVisible(false);
			marS.setVisible(false);
			
			backPanel.draw();
			textLabel.draw();
			textLabelPos.draw();
			chordSync.draw();
			chordList.draw();
			chordList2.draw();

			timeChange = false;
			slider.setPos(1000, 1100);
			slider.setVisible(false);
			slider.draw();
			
			textLabel4.setVisible(false);
			textLabel4.draw();
			
			Program.panel.LedRecording = Panel.LED_MODE.OFF;
			Program.panel.LedEnter = Panel.LED_MODE.OFF;
						
			engine.ReloadAtStop = false;
			
			keyboard.Hide();

			closeWindow();
			keyboardMode = false;
		}

		
		protected override void keyDjPressed()
		{
		}

		/// <summary>
		/// Acts only while playing and not jumping: after the base stop, list editing is turned on
		/// and the chord that was pointed during playback is selected.
		/// </summary>
		protected override void keyStopPressed()
		{
			if (!engine.isPause && ! engine.IsBusy4Jump)
			{
				
				
				
				base.keyStopPressed();
				mainBarForm.ButtonSetState(virtualKey.KDELETE, GUI.GUIButton.States.DEFAULT);
				mainBarForm.ButtonSetState(virtualKey.KSEL_FX_PAGE, GUI.GUIButton.States.DISABLED);
				chordSync.setFocus();
				chordSync.enableMouseDownEvent();
				chordSync.selectItemByIndex(chordSync.getPointedItem());
				Program.panel.LedRecording = Panel.LED_MODE.ON;
				Program.panel.LedEnter = Panel.LED_MODE.ON;
			}
		}

		/// <summary>
		/// Page keys move the focused list by one page, counted as its visible row count; rows 3 to
		/// 9 visible gives a delta of 7. The event list is skipped while a time edit is in
		/// progress.
		/// </summary>
		protected override void keyPageDownPressed()
		{
			if (chordList.isVisible() && chordList.hasFocus())
			{
                int delta = (chordList.getLastVisibleIndex() - chordList.getFirstVisibleIndex() + 1);
                encoderChanged (delta);
			}
			else if (chordList2.isVisible() && chordList2.hasFocus())
			{
				int delta = (chordList2.getLastVisibleIndex() - chordList2.getFirstVisibleIndex() + 1);
				encoderChanged (delta);
			}
			else if (chordSync.isVisible() && chordSync.hasFocus() && !timeChange)
            {
                int delta = (chordSync.getLastVisibleIndex() - chordSync.getFirstVisibleIndex() + 1);
                encoderChanged (delta);
			}
			
		
			
		}

		protected override void keyPageUpPressed()
		{
			if (chordList.isVisible() && chordList.hasFocus())
			{
				int delta = (chordList.getLastVisibleIndex() - chordList.getFirstVisibleIndex() + 1);
                encoderChanged (-delta);
			}
			else if (chordList2.isVisible() && chordList2.hasFocus())
			{
				int delta = (chordList2.getLastVisibleIndex() - chordList2.getFirstVisibleIndex() + 1);
				encoderChanged (-delta);
			}
			else if (chordSync.isVisible() && chordSync.hasFocus() && !timeChange)
            {
                int delta = (chordSync.getLastVisibleIndex() - chordSync.getFirstVisibleIndex() + 1);
                encoderChanged (-delta);
			}

			
		}

		protected override void keyInizioPressed()
		{
			if (chordList.isVisible() && chordList.hasFocus())
			{
				chordList.scrollToItem(0);		
				chordList.selectItemByIndex(0);
			}
			else if (chordList2.isVisible() && chordList2.hasFocus())
			{
				chordList2.scrollToItem(0);		
				chordList2.selectItemByIndex(0);
			}
			else if (chordSync.isVisible() && chordSync.hasFocus() && !timeChange)
            {
                chordSync.scrollToItem(0);
                chordSync.selectItemByIndex(0);
			}
		}

		protected override void keyFinePressed()
		{
			if (chordList.isVisible() && chordList.hasFocus())
			{
				// Scrolls past the end and selects count-1, so the last row ends up both visible
				// and selected.
				chordList.scrollToItem(chordList.getItemsCount());		
				chordList.selectItemByIndex(chordList.getItemsCount()-1);
			}
			else if (chordList2.isVisible() && chordList2.hasFocus())
			{
				chordList2.scrollToItem(chordList2.getItemsCount());		
				chordList2.selectItemByIndex(chordList2.getItemsCount()-1);
			}
            else if (chordSync.isVisible() && chordSync.hasFocus() && !timeChange)
            {
                chordSync.scrollToItem(chordSync.getItemsCount());
                chordSync.selectItemByIndex(chordSync.getItemsCount()-1);
			}
		}

		protected override void keyKeyDecPressed()
		{
			base.keyKeyDecPressed();
			if (engine.IsInJumpPhase)
			{
				return;	
			}
			
			// The list is redrawn after the base key change, unless the engine is in its jump
			// phase.
			chordSync.refresh(true);
		}

		protected override void keyKeyIncPressed()
		{
			base.keyKeyIncPressed();
			if (engine.IsInJumpPhase)
			{
				return;	
			}
			chordSync.refresh(true);
		}

		protected override bool keyUpPressed()
		{
			// Moves by one step only when the base class did not handle the key; the key counts as
			// handled either way.
			if ( ! base.keyUpPressed() )
			{
				encoderChanged(-1);
			}
			return true;
		}

		protected override bool keyDownPressed()
		{
			if ( ! base.keyDownPressed() )
			{
				encoderChanged(1);
			}
			return true;
		}

		/// <summary>
		/// Shared by the encoder, the arrow keys and the page keys. It does nothing unless the
		/// header links the play cursor to the bar position. While paused with the picker hidden,
		/// it either moves the event under time edit or moves the list cursor. With the picker
		/// shown, it moves the cursor of whichever picker list has focus, by value rows.
		/// </summary>
		protected override void encoderChanged(int value)
		{
            base.encoderChanged(value);
            
            if (!headerForm.LinkInPlayCursorBarPosition)
                return;
            
            if (engine.isPause && !chordList.isVisible())
            {
                if (timeChange)
                {
                    if (encoderBusy) return;

                    encoderBusy = true;

                    
					CHORD_EV ev = new CHORD_EV();
					
                    // One step is 100 for MP3, or an eighth of the MIDI Tpqn (Tpqn 480 gives 60).
                    // Only the sign of value counts here, so every call moves the event by one
                    // step.
                    uint stepDefault = (uint)((engine.isMp3)?100:engine.currentMidiInfo.Tpqn/8);
					
                    if (value > 0)
					{
						ev.Tick = ((CHORD_EV)engine.ChordsEvents[indexTimeChenge]).Tick + stepDefault;
					}
                    else
                    {
                        uint oldTick = ((CHORD_EV)engine.ChordsEvents[indexTimeChenge]).Tick;
                        // Clamped to 0 to avoid unsigned wrap-around, then raised to 1 below, so
                        // an event never sits at tick 0.
                        ev.Tick = (oldTick > stepDefault) ? oldTick - stepDefault : 0;
                    }
                    
                    ev.Name = ((CHORD_EV)engine.ChordsEvents[indexTimeChenge]).Name;
                    
                    if (ev.Tick <= 0)
					{
						ev.Tick = 1;
					}
					
                    int startIndex = indexTimeChenge;
					
                    // Moving forward past a neighbour makes the event skip over it: with events at
                    // 100 and 160 and a step of 60, moving the first gives 160, which is not below
                    // the next tick, so it becomes 220 and the cursor advances to index 1.
                    if (indexTimeChenge < engine.ChordsEvents.Count - 1
						&& ((CHORD_EV)(engine.ChordsEvents[indexTimeChenge+1])).Tick <= ev.Tick)
                    {
                        while (indexTimeChenge < engine.ChordsEvents.Count -1
							&& ((CHORD_EV)(engine.ChordsEvents[indexTimeChenge+1])).Tick <= ev.Tick)
                        {
                            indexTimeChenge++;
                            ev.Tick += stepDefault;
                            chordSync.moveCursorFrw();
                        }
                        
                        // The slider follows the new row unless the selection has reached the
                        // bottom of the visible rows, except when it is on the final item.
                        if ((chordSync.getSelectedItemIndex() - (indexTimeChenge - startIndex) != chordSync.getLastVisibleIndex())
							|| (chordSync.getSelectedItemIndex() == chordSync.getItemsCount()-1))
                        {
                            slider.setPos(640, chordSync.getYItemByIndex(indexTimeChenge) + y0 + 40);
                            slider.draw();
                        }
                    }
                    else if (indexTimeChenge > 0 && ((CHORD_EV)(engine.ChordsEvents[indexTimeChenge - 1])).Tick >= ev.Tick)
                    {
						// Moving back past a neighbour makes the event skip over it, one step per
						// neighbour, and stops once the tick is down to one step or less.
						while ( (indexTimeChenge > 0 && ((CHORD_EV)(engine.ChordsEvents[indexTimeChenge - 1])).Tick >= ev.Tick ) )
						{
							if (ev.Tick <= stepDefault )
							{
								break;
							}
							ev.Tick -= stepDefault;
							indexTimeChenge--;
							chordSync.moveCursorBkw();
						}
						// A tick of 1 means the move was clamped. The cursor and indexTimeChenge
						// are walked back to the starting row, and the function returns without
						// changing anything.
						if (ev.Tick == 1){
							while (startIndex > indexTimeChenge){
								indexTimeChenge++;
								chordSync.moveCursorFrw();
							}
							encoderBusy = false;
							return;
						}
						
                        if (chordSync.getSelectedItemIndex() != chordSync.getFirstVisibleIndex())
                        {
                            slider.setPos(640, chordSync.getYItemByIndex(indexTimeChenge) + y0 + 40);
                            slider.draw();
                        }
                    }
                    
                    chiediSalvataggio = true;

                    // The moved copy replaces the original at its old index, and the sort then
                    // puts it in tick order.
                    engine.ChordsEvents[startIndex] = ev;
                    engine.ChordsEvents.Sort(myOrd);
                    
                    chordSync.refresh(true);
                    chordSync.draw();

                    encoderBusy = false;
                }
                else if (chordSync.hasFocus())
                {
					if (value > 0){
						for (int c = 0;c<value;c++){
							chordSync.moveCursorFrw();
						}
						
					}
					else {
						for (int c = 0 ;c>value;c--){
							chordSync.moveCursorBkw();
						}
						
					}
                }
            }
			else if (engine.isPause && chordList.isVisible())
			{
				if (chordList.hasFocus())
				{
					if (value > 0){
						for (int c = 0;c<value;c++){
							chordList.moveCursorFrw();
						}
						
					}
					else {
						for (int c = 0 ;c>value;c--){
							chordList.moveCursorBkw();
						}
						
					}
				}
				else
				{
					if (value > 0){
						for (int c = 0;c<value;c++){
							chordList2.moveCursorFrw();
						}
						
					}
					else {
						for (int c = 0 ;c>value;c--){
							chordList2.moveCursorBkw();
						}
						
					}	
				}
			}
        }

		/// <summary>
		/// With the picker open, Esc closes it and resumes playback. Otherwise it offers to save
		/// and returns to the main form.
		/// </summary>
		protected override bool keyEscPressed()
		{
			if (base.keyEscPressed())
				return true;
			
			if (engine.isPause && chordList.isVisible())
			{
				winPanel.setVisible(false);
				winPanel.draw();
				textLabel2.setVisible(false);
				textLabel2.draw();
				textLabel3.setVisible(false);
				textLabel3.draw();
				chordList.setVisible(false);
				chordList.draw();
				chordList2.setVisible(false);
				chordList2.draw();
				keyboardMode = false;

				engine.DoContinue();
				
				Program.panel.LedEnter = Panel.LED_MODE.OFF;
			}
			else
			{
				askSave(chiediSalvataggio);

				timeChange = false;
				slider.setVisible(false);
				slider.draw();

				this.Hide();
				Program.showMainForm();
			}
			

			return true;
		}

		protected override void keyMasterPressed()
		{
			askSave(chiediSalvataggio);
			
			timeChange = false;
			slider.setVisible(false);
			slider.draw();
			
			base.keyMasterPressed();
		}

		/// <summary>
		/// While playing, this hands off to the base and resets the list to the top. With the
		/// picker open it acts as Enter. While paused and not editing a time, it resumes play and
		/// leaves list editing. During a time edit it does nothing.
		/// </summary>
		protected override void keyPlayPressed()
		{
			if (headerForm.hasMoveSliderFocus())
				{
					headerForm.esc();
				}
			
			if(!engine.isPause){
				base.keyPlayPressed();
                chordSync.selectItemByIndex(-1);
                chordSync.scrollToItem(0);
                chordSync.draw();
			}
			else if (engine.isPause && chordList.isVisible())
			{
				this.keyEnterPressed();
			}
			else if (!timeChange)
			{
				base.keyPlayPressed();
				mainBarForm.ButtonSetState(virtualKey.KDELETE, GUI.GUIButton.States.DISABLED);
				mainBarForm.ButtonSetState(virtualKey.KSEL_FX_PAGE, GUI.GUIButton.States.DEFAULT);
				chordSync.scrollToItem(chordSync.getPointedItem());
				chordSync.selectItemByIndex(-1);
                chordSync.removeFocus();
				chordSync.disableMouseDownEvent();
				chordSync.draw();
				timeChange = false;
				slider.setVisible(false);
				slider.draw();
				Program.panel.LedRecording = Panel.LED_MODE.ON;
				Program.panel.LedEnter = Panel.LED_MODE.OFF;
			}
		}

		/// <summary>
		/// With the picker open this is the two-step confirm. While playing it pauses and opens the
		/// picker. While paused it toggles the time edit of the selected row, and ending an edit
		/// reloads Program.chords from the reordered events. With no events, a hint is shown
		/// instead.
		/// </summary>
		protected override void keyRecPressed()
		{
			base.keyRecPressed();
			if (engine.isPause && chordList.isVisible())
			{
				if (chordList.hasFocus())
				{
					chordList2.setFocus();
					chordList2.draw();
				}
				else
				{
					addChord(listaChord[chordList.getSelectedItemIndex()] + ChordParser.chordText[chordList2.getSelectedItemIndex()].chordName);
					Program.panel.LedRecording = Panel.LED_MODE.ON;
					Program.panel.LedEnter = Panel.LED_MODE.OFF;
				}
			}
			else if (!engine.isPause && !engine.IsBusy4Jump)
			{
				engine.DoPause();
				engine.getTick();
				
				Program.panel.LedEnter = Panel.LED_MODE.ON;
				openWindow();
			}
			else if (engine.isPause)
			{
				if (chordSync.getItemsCount() > 0)
				{
					if (!timeChange)
					{
						// A time edit needs a selected row.
						if (chordSync.getSelectedItemIndex() < 0) return;
						timeChange = true;
						indexTimeChenge = chordSync.getSelectedItemIndex();
						slider.setPos(640, chordSync.getYItemByIndex(indexTimeChenge) + y0 + 40);
						slider.setVisible(true);
						slider.draw();
						// The Rec LED blinks for as long as the time edit lasts.
						Program.panel.LedRecording = Panel.LED_MODE.BIP;
					}
					else
					{
						timeChange = false;
						slider.setPos(1000, 1100);
						slider.setVisible(false);
						slider.draw();
						//aggiorna i chordObj
						Program.chords.LoadChordsList(engine.ChordsEvents);
						Program.panel.LedRecording = Panel.LED_MODE.ON;	
					}

				}
				else
				{
					Program.messageBox.ShowModal("EDIT CHORDS", "Press \"PLAY\", then\n\"REC\" to sync",
                        MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
				}
			}
		}
		
		/// <summary>
		/// Besides the picker confirm, Enter on a selected row jumps playback to that chord when
		/// the engine is playing. For MP3 the stored tick is multiplied by 10 into the seek
		/// position. For MIDI the chord's bar plus one is used. The method returns true whenever
		/// the list has focus, even when no jump happens.
		/// </summary>
		protected override bool keyEnterPressed()
		{
			if (base.keyEnterPressed())
			return true;
				
			if (engine.isPause && chordList.isVisible())
			{
				if (chordList.hasFocus())
				{
					chordList2.setFocus();
					chordList2.draw();
				}
				else
				{
					addChord(listaChord[chordList.getSelectedItemIndex()] + ChordParser.chordText[chordList2.getSelectedItemIndex()].chordName);
					Program.panel.LedRecording = Panel.LED_MODE.ON;
					Program.panel.LedEnter = Panel.LED_MODE.OFF;
				}
				return true;
			}
			
			if (engine.isPause && !chordList.isVisible())
			{
				if (!timeChange)
				{
					if (chordSync.hasFocus()){
						int index = chordSync.getSelectedItemIndex();
						if ( index != -1)
						{
							CHORD_EV ev = ((CHORD_EV)engine.ChordsEvents[index]);
							if (engine.isPlaying)
							{
								if (engine.isMp3)
								{
									engine.seekMp3Position =(int)ev.Tick*10;
								}
								else 
								{
									engine.manualSelectedBar = engine.getBarBeat(ev.Tick).Bar + 1;
								}
								engine.MoveFast();
								
								// Blocks this thread in 10 ms sleeps until the engine finishes the
								// jump.
								while (engine.IsJumping)
								System.Threading.Thread.Sleep(10);
								
								mainBarForm.ButtonSetState(virtualKey.KDELETE, GUI.GUIButton.States.DISABLED);
								mainBarForm.ButtonSetState(virtualKey.KSEL_FX_PAGE, GUI.GUIButton.States.DEFAULT);
		        				chordSync.removeFocus();
                                chordSync.disableMouseDownEvent();
                                chordSync.selectItemByIndex(-1);
		        				chordSync.draw();
		        				timeChange = false;
		        				slider.setVisible(false);
		        				slider.draw();
		        				Program.panel.LedRecording = Panel.LED_MODE.ON;
		        				Program.panel.LedEnter = Panel.LED_MODE.OFF;
							}
						}
					return true;
					}
				}
			}
			return false;

		}

        /// <summary>
        /// Asks only when chiedi is true. On yes, reload-at-stop is suspended, playback is paused
        /// and given 200 ms, and the file is written through edtTextForm, so setTextForm must have
        /// been called before this. For MP3, song info and path are put back and playback restarts.
        /// Afterwards RESTORE is enabled and the dirty flag is cleared.
        /// </summary>
        private void askSave(bool chiedi)
        {
			if (chiedi)
			{
				
				messageBox.ShowModal("SAVE", "Do you want to save changes?",
                    MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
            
                if (messageBox.result)
                {
                	
                	SongInfos infoSong =Program.CurrentSongInfo;
                	
                	engine.ReloadAtStop = false;
                	
                	if (!engine.isPause)
                    {
                        engine.DoPause();
                    }
                    System.Threading.Thread.Sleep(200);
                    
                    Program.activityIndicator.Show();
                    
                    if (engine.isMp3)
					{
						edtTextForm.saveMp3Miderio();
						
						engine.actualPath = infoSong.path;
						Program.CurrentSongInfo = infoSong;
						headerForm.SetInfos(Program.CurrentSongInfo);
						engine.DoPlay();
						chordSync.selectItemByIndex(-1);
					}
                    else                 
					{
						edtTextForm.saveMidiMiderio();
					}
					Program.activityIndicator.Hide();
					mainBarForm.ButtonSetState(virtualKey.KMENU, GUI.GUIButton.States.DEFAULT);
	                chiediSalvataggio = false;
	                
	                engine.ReloadAtStop = true;					
            	}
            
                
				
			}
        }

		protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
		{	
            if (headerForm.hasMoveSliderFocus())
			{
				headerForm.esc();
			}
			
			// The upper-cased extension decides whether the lyrics and marker editors may be
			// opened.
			string extension = Path.GetExtension(engine.playPath).ToUpper();
			
			SongInfos infoSong;
			switch (e.Code)
			{
                case virtualKey.KADD2ONTHEFLY:
                {
						mainBarForm.ButtonSetState(virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.SELECTED);
		                askSave(chiediSalvataggio);
						break;
					}
                case virtualKey.KMENU:
                    {
                    	mainBarForm.ButtonSetState(virtualKey.KMENU, GUI.GUIButton.States.SELECTED);
                        // Restore: after a confirmation, playback is stopped and the code waits
                        // until the song file can be opened exclusively. The file is then deleted,
                        // replaced by its ".bak" copy and reloaded. The order matters, because the
                        // file cannot be deleted while the engine still holds it.
                        if (TestDirs.FileExists(engine.playPath + ".bak"))
                        {
	                    	infoSong = Program.CurrentSongInfo;
	                        messageBox.ShowModal("Restore Song", "Restore the original song,\nare you sure?",
	                            MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
	                        
	                        if (messageBox.result)
	                        {
	                        	Program.activityIndicator.Show();
	                        	
	                            engine.ReloadAtStop = false;
	                            engine.DoPause();
	                        	System.Threading.Thread.Sleep(200);
	                            engine.DoStop();
	                            while (IsFileLocked(engine.playPath))
	                            {
	                                System.Threading.Thread.Sleep(100);
	                            }
	                            File.Delete(engine.playPath);
	                            File.Move(engine.playPath + ".bak", engine.playPath);
	                            
	                            engine.actualPath = infoSong.path;
	                            Program.CurrentSongInfo = infoSong;
	                            
	                            // Reload and metadata refresh come before the list count is reset,
	                            // so the count reflects the restored chords.
	                            engine.DoLoad();
	
	                            engine.LoadCurrentMetaStructures();
	                            headerForm.resetSongBarsPosition();
	                            chordSync.setItemsCount(engine.ChordsEvents.Count);
                            	chordSync.refresh(true);
	                            mainBarForm.ButtonSetState(virtualKey.KMENU, GUI.GUIButton.States.DISABLED);
	                            Program.activityIndicator.Hide();
	                            chordSync.draw();
	                            chiediSalvataggio = false;
	                            
	                            engine.ReloadAtStop = true;
	                        }
	                        else
	                        {
								mainBarForm.ButtonSetState(virtualKey.KMENU, GUI.GUIButton.States.DEFAULT);
							}
                        }
                        

                        break;
                    }
                case virtualKey.KLIBRARY:
					{
                    	if (extension == ".MF3" || extension == ".MF4" || extension == ".MF5")
                    	{
                    		messageBox.ShowModal("Warning", "Unable to edit lyrics for MF3, MF4 and MF5 files",
                            	MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
						}
						else
						{
							mainBarForm.ButtonSetState(virtualKey.KLIBRARY, GUI.GUIButton.States.SELECTED);
							askSave(chiediSalvataggio);
							this.Hide();
							Program.showEditTextForm();
						}
						break;
					}
				case virtualKey.KCHORDS:
					{
						mainBarForm.ButtonSetState(virtualKey.KCHORDS, GUI.GUIButton.States.SELECTED);
						askSave(chiediSalvataggio);
						this.Hide();
						Program.showEditSongForm();
						break;
					}
				case virtualKey.KMEDIA:
					{
						if (extension == ".MF3" || extension == ".MF4" || extension == ".MF5")
                    	{
                    		messageBox.ShowModal("Warning", "Unable to edit markers for MF3, MF4 and MF5 files",
                            	MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
						}
						else
						{
							mainBarForm.ButtonSetState(virtualKey.KMEDIA, GUI.GUIButton.States.SELECTED);
							askSave(chiediSalvataggio);
							Hide();
							Program.showEditMarkerForm();
						}
						break;
					}
                case virtualKey.KDELETE:
					{
						// A running time edit is first ended through keyRecPressed, which hides
						// the slider and reloads the chords, before the row is deleted.
						if (timeChange) keyRecPressed();
						deleteRow();
					}
					break;
				// With the picker open this adds the chord directly, without the two-step focus
				// move. While playing it pauses and opens the picker.
				case virtualKey.KSEL_FX_PAGE:
					{
						if (engine.isPause && chordList.isVisible())
						{
							addChord(listaChord[chordList.getSelectedItemIndex()] + ChordParser.chordText[chordList2.getSelectedItemIndex()].chordName);
							Program.panel.LedRecording = Panel.LED_MODE.ON;
							Program.panel.LedEnter = Panel.LED_MODE.OFF;
						}
						else if (!engine.isPause)				
						{
							engine.DoPause();
							engine.getTick();
							
							
							Program.panel.LedEnter = Panel.LED_MODE.ON;
							openWindow();
						}
						break;
					}
			}
		}

		protected override void keyDeletePressed()
		{
			// Acts only when the main-bar DELETE button is in its enabled (DEFAULT) state.
			if (mainBarForm.ButtonGetState(virtualKey.KDELETE) == GUI.GUIButton.States.DEFAULT)
			{
				deleteRow();
			}
		}

		/// <summary>
		/// Removes the selected event while paused, then rebuilds the list at the same scroll
		/// position. The selection is clamped to the new last row: with 5 events and row 4
		/// selected, 4 events remain and row 3 is selected.
		/// </summary>
		private void deleteRow()
		{
			if (engine.isPause && engine.ChordsEvents.Count > 0)
			{
				int selItem = chordSync.getSelectedItemIndex();
                int firstIndex = chordSync.getFirstVisibleIndex();
				
				engine.ChordsEvents.RemoveAt(chordSync.getSelectedItemIndex());
				chiediSalvataggio = true;
				Program.chords.LoadChordsList(engine.ChordsEvents);
                chordSync.setItemsCount(engine.ChordsEvents.Count);
				chordSync.clear();
                chordSync.refresh(true);
				if (selItem >= engine.ChordsEvents.Count)
				{
					selItem = engine.ChordsEvents.Count-1;
				}
				chordSync.draw();
				chordSync.scrollToItem(firstIndex);
				chordSync.selectItemByIndex(selItem);
				chordSync.setFocus();
				if (timeChange)
				{
					timeChange = false;
					slider.setPos(1000, 1100);
					slider.setVisible(false);
					slider.draw();
					Program.panel.LedRecording = Panel.LED_MODE.ON;
				}
			}
		}

		/// <summary>
		/// Builds every control once, hidden; showComponents and openWindow make them visible. The
		/// picker is centred: winPanel starts at x 169 with width 339, and the two lists sit side
		/// by side at x 169 and 339, each 169 wide. The "X" label sits at 3*169-55 = 452.
		/// </summary>
		protected override void initializeComponents()
		{
			cellSearch = new ListCellSearch(gui);
			cellGroup = new ListCellGroup(gui);
			
			backPanel = new GUI.GUIPanel(gui);
			backPanel.init("edit_marker_bg.png", x0, y0, z, WIDTH, HEIGHT , 0, false, display);
			backPanel.setVisible(false);
			backPanel.draw();

			marT = new GUI.GUIBase(gui);
			// The two help regions split the width at x 564: 564 plus 115 gives the full 679.
			marT.setPos(0, y0+35);
			marT.setSize(564, H_LCD - (y0+35));
			marT.setVisible(false);
			Program.help.add(marT, "stringhechord");
			
			marS = new GUI.GUIBase(gui);
			marS.setPos(564, y0+35);
			marS.setSize(115, H_LCD - (y0+35));
			marS.setVisible(false);
			Program.help.add(marS, "syncchord");
			
			textLabel = new GUI.GUILabel(gui);
			textLabel.setBackColor(GUI.GraphicLib.RGB(69, 69, 69));
			textLabel.init("CHORDS", x0 + 20, y0 + 4, 1, 200, 24 , 0);
			textLabel.setTextColor(0xFFFFFF);
			textLabel.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 26));
			textLabel.setHorizAlign(0);
			textLabel.setVisible(false);
			textLabel.draw();

			textLabelPos = new GUI.GUILabel(gui);
			textLabelPos.setBackColor(GUI.GraphicLib.RGB(69, 69, 69));
			textLabelPos.init("POSITION", x0 + 550, y0 + 4, 1, 120, 24 , 0);
			textLabelPos.setTextColor(0xFFFFFF);
			textLabelPos.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 26));
			textLabelPos.setHorizAlign(0);
			textLabelPos.setVisible(false);
			textLabelPos.draw();

			textLabel3 = new GUI.GUILabel(gui);
			textLabel3.setBackColor(GUI.GraphicLib.RGB(0, 0, 0));
			textLabel3.init("X", 3*(WIDTH/4) - 55, y0 + 46, 2, 50, 24 , 0);
			textLabel3.setTextColor(0xFFFFFF);
			textLabel3.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 22));
			textLabel3.setHorizAlign(2);
			textLabel3.enableMouseDownEvent();
			textLabel3.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(close_OnMouseDown);
			textLabel3.setVisible(false);
			textLabel3.draw();

			slider = new GUI.GUIPanel(gui);
			slider.init("edit_cursor.png", 1100, 100, 1, 26, 24, 2, true, (byte) 0);
			slider.setVisible(false);
			slider.draw();

			chordSync = new GUI.GUICursorList(gui, new ListCellChordEdit(gui), GUI.GUIScrollList.ScrollType.Vertical);
			chordSync.setBorderSize(0, 0, 0, 0);
			// The event list is 150 pixels shorter than the space below its header, leaving room
			// at the bottom.
			chordSync.init(GUI.GraphicLib.RGB(217, 218, 219), 0, y0+35, 0, WIDTH, H_LCD - (y0+35+150), display);
			chordSync.setCellLength(40);
			chordSync.setVisible(false);
			chordSync.draw();

			winPanel = new GUI.GUIPanel(gui);
			winPanel.init(GUI.GraphicLib.RGB(0, 0, 0), WIDTH/4, y0 + 45, 2, WIDTH/2, H_LCD - (y0 + 50), display);
			winPanel.setVisible(false);
			winPanel.draw();

			chordList = new GUI.GUICursorList(gui, new ListCellChordRight(gui), GUI.GUIScrollList.ScrollType.Vertical);
			chordList.setBorderSize(2, 2, 2, 0);
			chordList.init(GUI.GraphicLib.RGB(255, 255, 255), WIDTH/4, y0 + 70, 2, WIDTH/4, H_LCD - (y0 + 75), display);
			chordList.setCellLength(40);
			chordList.setVisible(false);
			chordList.draw();

			chordList2 = new GUI.GUICursorList(gui, new ListCellChordRight(gui), GUI.GUIScrollList.ScrollType.Vertical);
			chordList2.setBorderSize(2, 0, 2, 2);
			chordList2.init(GUI.GraphicLib.RGB(255, 255, 255), 2*WIDTH/4, y0 + 70, 2, WIDTH/4, H_LCD - (y0 + 75), display);
			chordList2.setCellLength(40);
			chordList2.setVisible(false);
			chordList2.draw();
			
			textLabel4 = new GUI.GUILabel(gui);
			textLabel4.setBackColor(0x454545);
			textLabel4.init("Press \"REC\" to sync", 140, 82, 1, 315, 15, 0);
			textLabel4.setHorizAlign(0);
			textLabel4.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 18));
			textLabel4.setVisible(false);
			textLabel4.setTextColor(0xFFFFFF);

			textLabel2 = new GUI.GUILabel(gui);
			textLabel2.setBackColor(GUI.GraphicLib.RGB(0, 0, 0));
			textLabel2.init("Chords list", WIDTH/4+5, y0 + 46, 2, 150, 24 , 0);
			textLabel2.setTextColor(0xFFFFFF);
			textLabel2.setTextFont(new GUI.GL_Font("TitilliumMaps26L-250wt", 22));
			textLabel2.setHorizAlign(0);
			textLabel2.setVisible(false);
			textLabel2.draw();

			GUI.GUIPanel addBkg = Program.getAddBtnBkg();
			addBtn = new GUI.GUIButton(gui);
			addBtn.init(addBkg, 687, 421, 1, display);
			addBtn.setBackColor(0x454545);
			addBtn.setHorizAlign(6);
			addBtn.setTextOffsetY(17);
			addBtn.setTextFont(new GUI.GL_Font("TitilliumMaps26L-750wt", 15));
			addBtn.setRowHeight(12);
			addBtn.setText("CHORD");
			addBtn.setTextColorForState(GUI.GraphicLib.RGB(0, 0, 0), GUI.GUIButton.States.DEFAULT);
			addBtn.setTextColorForState(GUI.GraphicLib.RGB(0, 0, 0), GUI.GUIButton.States.SELECTED);
			addBtn.setTextColorForState(GUI.GraphicLib.RGB(69, 69, 69), GUI.GUIButton.States.DISABLED);
			addBtn.setState(GUI.GUIButton.States.DEFAULT);
			addBtn.setVisible(false);
			addBtn.draw();
			
			Program.help.change(addBtn, "addchord");
		}
	}
}
