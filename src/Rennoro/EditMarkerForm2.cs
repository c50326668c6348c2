/*
 * Runs the marker-editing screen for the loaded song: a full-width list of the song's markers
 * (engine.Markers) with their bar positions, plus a pop-up list of stored marker names read from a
 * Database. While playback runs, REC or the ADD button pauses, refuses a marker on a bar that
 * already has one, and opens the name list; picking a name, or typing a new one through the shared
 * search keyboard whose callback is doEditOp, adds a marker at the current tick and resumes
 * playback. While paused, the encoder or up/down keys move through markers, REC toggles a mode in
 * which the encoder shifts the selected marker's bar, and delete removes the selected marker.
 * Every change sets chiediSalvataggio; the lyrics, song and exit buttons ask to save when it is
 * set, and SAVE always asks. Saving writes the markers back into the MIDI file after keeping a
 * one-time .bak copy, which RESTORE moves back over the song.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Data.SqlClient;
using System.Threading;
using GUI;

namespace Rennoro
{
	class EditMarkerForm2 : Form
	{
		public static int WIDTH = 679;
		public static int HEIGHT = 413;
		/// <summary>
		/// Depth (z-order) passed to the background panel, the overlay panel and the ADD button
		/// face; it is never assigned, so it stays 0.
		/// </summary>
		private int z;
		byte display;
		/// <summary>
		/// Top offset of the whole screen; the label rows and both lists are placed relative to it.
		/// </summary>
		int y0 = 67;	
		int x0;
		GUIButton addBtn;
		GUIPanel backPanel,slider;
		GUIPanel winPanel;
		GUILabel textLabel, textLabelPos;
		GUILabel textLabel2,textLabel3;
		/// <summary>
		/// Main list with one row per entry of engine.Markers, filled through markerAtIndex.
		/// </summary>
		GUICursorList markerSync;
		/// <summary>
		/// Pop-up list of marker names from the database (listaMarker), filled through
		/// markerListAtIndex and shown only while adding a marker.
		/// </summary>
		GUICursorList markerList;
		/// <summary>
		/// Invisible regions over the name column and the sync column, registered with the help
		/// system under separate keys.
		/// </summary>
		GUIBase marT,marS;
		GUILabel textLabel4;
		ListCellSearch cellSearch;
		ListCellGroup cellGroup;
		SaveBoxForm saveBox;
		KeyboardDisposeDelegate keyDisp;
		SearchForm keyboardForm;
		/// <summary>
		/// True while the encoder moves the bar of the marker at indexTimeChenge instead of moving
		/// the cursor; the slider panel is shown beside that row for as long as it holds.
		/// </summary>
		bool timeChange = false;
		int indexTimeChenge;
		Database database;
		OrdinaPerBar myOrd = new OrdinaPerBar();
		/// <summary>
		/// Re-entry guard for the bar-shifting branch of encoderChanged, so that a second encoder
		/// event is dropped while one shift is still sorting and redrawing.
		/// </summary>
		bool encoderBusy = false;
		ArrayList listaMarker= new ArrayList();
		/// <summary>
		/// Unsaved-changes flag; askSave only prompts when it is true, and it is cleared by a save,
		/// by RESTORE and by each showComponents.
		/// </summary>
		bool chiediSalvataggio = false;

		/// <summary>
		/// Builds every control once, hidden; showComponents and hideComponents later only toggle
		/// visibility and events. Controls drawn later are layered over earlier ones, so the
		/// overlay panel is created after markerSync and before markerList.
		/// </summary>
		protected override void initializeComponents()
		{
			cellSearch = new ListCellSearch(gui);
			cellGroup = new ListCellGroup(gui);

			//init desktop
			backPanel = new GUIPanel(gui);
			backPanel.init("edit_marker_bg.png", x0, y0, z, WIDTH, HEIGHT, 0, false, display);
			backPanel.setVisible(false);
			backPanel.draw();

			marT = new GUIBase(gui);
			marT.setPos(0,y0+35);
			marT.setSize(564,Form.H_LCD-(y0+35));
			marT.setVisible(false);
			// marT spans the name column from x 0 to 564 and marS the remaining 115 pixels,
			// matching WIDTH 679.
			Program.help.add(marT,"stringhemarker");

			marS = new GUIBase(gui);
			marS.setPos(564,y0+35);
			marS.setSize(115,Form.H_LCD-(y0+35));
			marS.setVisible(false);
			Program.help.add(marS,"syncmarker");

			//label commands
			textLabel = new GUILabel(gui);
			textLabel.setBackColor(GraphicLib.RGB(27,24,54));
			textLabel.init("MARKERS", x0+20, y0+4, 1, 200, 24, 0);
			textLabel.setTextColor(0xffffff); 
			textLabel.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 26));
			textLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
			textLabel.setVisible(false);
			textLabel.draw();

			//label commands
			textLabelPos = new GUILabel(gui);
			textLabelPos.setBackColor(GraphicLib.RGB(27,24,54));
			textLabelPos.init("POSITION",x0+Form.H_TV,y0+4,1,120,24,0);
			textLabelPos.setTextColor(0xffffff); 
			textLabelPos.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 26));
			textLabelPos.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
			textLabelPos.setVisible(false);
			textLabelPos.draw();

			//label commands
			textLabel2 = new GUILabel(gui);
			textLabel2.setBackColor(GraphicLib.RGB(27,24,54));
			textLabel2.init("Marker list",WIDTH/4+5,y0+46,1,100,24,0);
			textLabel2.setTextColor(0xffffff); 
			textLabel2.setTextFont(new GL_Font("TitilliumMaps26L-250wt", 22));
			textLabel2.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
			textLabel2.setVisible(false);
			textLabel2.draw();

			//label commands
			textLabel3 = new GUILabel(gui);
			textLabel3.setBackColor(GraphicLib.RGB(27,24,54));
			textLabel3.init("X",WIDTH/4*3-55,y0+46,1,50,24,0);
			textLabel3.setTextColor(0xffffff); 
			textLabel3.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 22));
			textLabel3.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
			textLabel3.enableMouseDownEvent();
			// The "X" label works as the close button of the name pop-up.
			textLabel3.OnMouseDown += new GUIBase.MouseDownEventHandler(close_OnMouseDown);
			textLabel3.setVisible(false);
			textLabel3.draw();

			//pointer mark
			slider = new GUIPanel(gui);
			// The slider marks the row whose bar is being changed; it starts at a parked position
			// and is moved to x 630 beside the row while time-change mode is on.
			slider.init("edit_cursor.png",1100,100,1,26,24,2,true,0);
			slider.setVisible(false);
			slider.draw();

			//list marker
			markerSync = new GUICursorList(gui, new ListCellMarkerEdit(gui),GUIScrollList.ScrollType.Vertical);
			markerSync.setBorderSize(0,0,0,0);
			markerSync.init(
				GraphicLib.RGB(217,218,219),//face color
				0,y0+35,
				0,
				WIDTH, Form.H_LCD-(y0+35),
				display
				);
			markerSync.setCellLength(40);
			markerSync.setVisible(false);
			markerSync.draw();

			//screen effect
			winPanel = new GUIPanel(gui);
			// Panel of half the screen width centred horizontally (x = WIDTH/4 = 169), framing the
			// name pop-up; markerList sits 25 pixels lower inside it.
			winPanel.init(
				GraphicLib.RGB(27,24,55),
				WIDTH/4,y0+45,
				z,
				WIDTH/2,Form.H_LCD-(y0+50),
				display
				);
			winPanel.setVisible(false);
			winPanel.draw();

			//marker list
			markerList = new GUICursorList(gui, new ListCellMarkerRight(gui),GUIScrollList.ScrollType.Vertical);
			markerList.setBorderSize(2,2,2,2);
			markerList.init(
				GraphicLib.RGB(255,255,255),//face color
				WIDTH/4,y0+70,
				0,
				WIDTH/2,Form.H_LCD-(y0+75),
				display
				);
			markerList.setCellLength(40);
			markerList.setVisible(false);
            markerList.draw();

			textLabel4 = new GUILabel(gui);
			textLabel4.setBackColor(0x1B1837);
			textLabel4.init("Press \"REC\" to sync", 140, 82, 1, 200, 15, 0);
			textLabel4.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
			textLabel4.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 18));
			textLabel4.setVisible(false);
			textLabel4.setTextColor(0xffffff);

			GUIPanel addUpPanel = new GUIPanel(gui);
			// Three-state image panel used only as the face of the ADD button, which draws it at
			// the button's own position.
			addUpPanel.init("addmarker_?.png", 1000, 1200, z,
				52,52, //panel size
				3, //total states
				true, //byStates
				display
				);
			addUpPanel.setVisible(false);
			addUpPanel.draw();
			addBtn = new GUIButton(gui);
            addBtn.init(addUpPanel,
				687, 421,// btn pos
				1, //z-order
				display
				);
            addBtn.setBackColor(0x1B1837);
            addBtn.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            addBtn.setTextOffsetY(17);
            addBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 15));
            addBtn.setRowHeight(12);
			addBtn.setText("ADD");
			addBtn.setTextColorForState(GraphicLib.RGB(255,255,255),GUIButton.States.DEFAULT);
			addBtn.setTextColorForState(GraphicLib.RGB(0,58,168),GUIButton.States.SELECTED);
			addBtn.setTextColorForState(GraphicLib.RGB(0,58,168),GUIButton.States.DISABLED);
			addBtn.setState(GUIButton.States.DEFAULT);
			addBtn.setVisible(false);
			addBtn.draw();
			Program.help.add(addBtn,"addmarker");
		}

		/// <summary>
		/// Row provider for markerSync: returns the marker at row i straight from engine.Markers,
		/// so the list always shows that collection's current order.
		/// </summary>
		object markerAtIndex(int i)
		{
			return engine.Markers[i];
		}
		/// <summary>
		/// Row provider for markerList, reading from listaMarker; because setMarkerList and
		/// doEditOp replace that list, the provider always reads the field rather than a captured
		/// list.
		/// </summary>
		object markerListAtIndex(int i)
		{
			return listaMarker[i];
		}

		/// <summary>
		/// Orders markers by ascending Bar, returning the bar difference; equal bars compare as 0.
		/// Used after each add or bar change so row index and bar order stay the same.
		/// </summary>
		public class OrdinaPerBar:IComparer
		{
			int IComparer.Compare( Object x, Object y )
			{
				MARKER_EV a = (MARKER_EV) x;
				MARKER_EV b = (MARKER_EV) y;
				if ( a.Bar == b.Bar   )
				{
					return 0;
				}
				else
				{
					return ( a.Bar - b.Bar );
				}
			}
		}

		public EditMarkerForm2(GUIController gCtrl,Engine e):base(gCtrl,e)
		{
			initializeComponents();
			keyboardForm = Program.searchForm;
			saveBox = Program.saveBox;
			keyDisp = new KeyboardDisposeDelegate(doEditOp);
		}

		/// <summary>
		/// Creates a marker at the engine's current tick with the bar computed for that tick,
		/// appends it, then re-sorts so it lands in bar order. The list is rebuilt with the new
		/// count and scrolled back to the first row that was visible, so the view does not jump;
		/// the shared marker set in Program.markers is reloaded from engine.Markers.
		/// </summary>
		void addMarker(string name)
		{
			uint ticksPos = engine.getTick();
			BarPositions bp = engine.getBarBeat(ticksPos);
			MARKER_EV tmpMarkerEv = new MARKER_EV();
			tmpMarkerEv.Bar = bp.Bar;
			tmpMarkerEv.Tick = (int) ticksPos;
			tmpMarkerEv.Name = name;
			engine.Markers.Add(tmpMarkerEv);
			//sort(LIST)all markers BAR:
			engine.Markers.Sort(myOrd);
			int idx = markerSync.getFirstVisibleIndex();
			markerSync.clear();
			markerSync.setItemsCount(engine.Markers.Count);
			markerSync.scrollToItem(idx);
			chiediSalvataggio = true;
			// si adegua la lista in lavorazione
			Program.markers.LoadMarkers(engine.Markers);
		}
        
		/// <summary>
		/// Shows the name pop-up and gives it focus; the ADD button is drawn selected while the
		/// pop-up is open.
		/// </summary>
		void openWindow()
		{
			addBtn.setState(GUIButton.States.SELECTED);
			addBtn.draw();
			textLabel2.setVisible(true);textLabel2.draw();
			textLabel3.setVisible(true);textLabel3.draw();
			winPanel.setVisible(true);winPanel.draw();
			markerList.setVisible(true);
			markerList.setFocus();
			markerList.draw();
		}

		void closeWindow()
		{
			addBtn.setState(GUIButton.States.DEFAULT);
			addBtn.draw();
			winPanel.setVisible(false);winPanel.draw();
			textLabel2.setVisible(false);textLabel2.draw();
			textLabel3.setVisible(false);textLabel3.draw();
			markerList.setVisible(false);
			markerList.draw();
		}

		/// <summary>
		/// Stores the database so doEditOp can insert new names, and loads the name list shown in
		/// the pop-up.
		/// </summary>
		public void setMarkerList(Database db)
		{
			database = db;
			listaMarker = db.getMarker();
		}

		/// <summary>
		/// Closing the pop-up also resumes playback that the add flow paused, and turns the Enter
		/// LED off again.
		/// </summary>
		private void close_OnMouseDown(Object sender, int x, int y)
		{
			if(markerList.isVisible())
			{
				closeWindow();
				engine.DoContinue();
				Program.panel.LedEnter = Panel.LED_MODE.OFF;
			}
		}
		/// <summary>
		/// When the position bar moves (not rejected), playback position changes, so the marker
		/// list leaves edit mode: no focus, no clicks, no selection, and time-change mode ends.
		/// </summary>
		protected override void positionBarMoved(int val,bool reject)
		{
			if(!reject)
			{
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE,GUIButton.States.DEFAULT);
				//other loadings
				markerSync.removeFocus();
				markerSync.disableMouseDownEvent();
				markerSync.selectItemByIndex(-1);
				markerSync.draw();
				timeChange = false;
				slider.setVisible(false);
				slider.draw();
			}		
		}
		/// <summary>
		/// Callback run when the search keyboard closes; ok is true on confirm. With the name
		/// pop-up open the typed text is a new name: it is stored in the database, the name list is
		/// reloaded, a marker with that name is added, and the pop-up closes and playback resumes.
		/// Otherwise the text renames the selected row of markerSync. On cancel the keyboard just
		/// hides and focus returns to the pop-up.
		/// </summary>
		private void doEditOp(bool ok)
		{
			if(ok)
			{
				if(engine.isPause && markerList.isVisible())
				{
					database.insertMarker(keyboardForm.getSearchString());
					listaMarker.Clear();
					listaMarker = database.getMarker();
					addMarker(keyboardForm.getSearchString());

					textLabel2.setVisible(false);textLabel2.draw();
					textLabel3.setVisible(false);textLabel3.draw();
					winPanel.setVisible(false);winPanel.draw();
					markerList.clear();
					markerList.setItemsCount(listaMarker.Count);
					markerList.refresh(true);
					markerList.setVisible(false);
					markerList.draw();
					addBtn.setState(GUIButton.States.DEFAULT);
					addBtn.draw();
					engine.DoContinue();
					Program.panel.LedEnter = Panel.LED_MODE.OFF;
					keyboardForm.Hide();
					chiediSalvataggio = true;
				}
				else
				{
					// The edited marker is written back to engine.Markers at the same selected
					// index before the row is redrawn.
					MARKER_EV copy = (MARKER_EV)(engine.Markers[markerSync.getSelectedItemIndex()]);
					copy.Name = keyboardForm.getSearchString();
					engine.Markers[markerSync.getSelectedItemIndex()] = copy;
					markerSync.refresh(true);
					markerSync.draw();
					markerSync.setFocus();
					keyboardForm.Hide();
					chiediSalvataggio = true;
				}
				Program.markers.LoadMarkers(engine.Markers);
			}
			else
			{
				keyboardForm.Hide();
				markerList.setFocus();
			}
			// Re-enables clicks on the name pop-up, which markerSync_OnMouseDown disables before
			// opening the keyboard for a rename.
			markerList.enableMouseDownEvent();
		}
		/// <summary>
		/// Clicks on the marker list are handled only while paused. The row under the click is
		/// selected first; the x coordinate then picks the action: left of 525 the name is edited,
		/// further right time-change mode is toggled for that row.
		/// </summary>
		private void markerSync_OnMouseDown(Object sender, int x, int y) 
		{
			if(!engine.isPause)
				return;
			markerSync.selectItemByCoord(x,y,true);
			// MARKER NAME WINDOW SHOW
			if(x<525)
			{
				// Renaming is blocked while the name pop-up is open; clicks on the pop-up are
				// switched off so it cannot react while the keyboard is up.
				if(engine.isPause && !markerList.isVisible())
				{
					markerList.disableMouseDownEvent();
					keyboardForm.setSearchString(((MARKER_EV)engine.Markers[markerSync.getSelectedItemIndex()]).Name);
					keyboardForm.setTitleString("MARKER:");
					keyboardForm.setDisposeDelegate(keyDisp);
					keyboardForm.Show();
				}
				timeChange = false;
				slider.setPos(1000,1100);
				slider.setVisible(false);
				slider.draw();
			}
				// MARKER TIME CHANGE
			else
			{
				if(!timeChange)
				{
					timeChange = true;
					indexTimeChenge = markerSync.getSelectedItemIndex();
					// Slider y is the clicked row's y inside the list plus y0+40, the list's top
					// offset on screen.
					slider.setPos(630, markerSync.getYItemByCoord(x,y)+y0+40);
					slider.setVisible(true);
					slider.draw();
				}
				else
				{
					timeChange = false;
					slider.setPos(1000,1100);
					slider.setVisible(false);
					slider.draw();
				}
			}
		}

		private void markerList_OnMouseDown(Object sender, int x, int y) 
		{
			if(engine.isPause)
			{
				markerList.setFocus();
				markerList.selectItemByCoord(x,y,true);
			}
		}

		/// <summary>
		/// The ADD button has two roles. With the pop-up open (paused), it confirms the selected
		/// name: "&lt;new&gt;" opens the keyboard for a typed name, any other name is added at once
		/// and playback resumes. While playing, it pauses and checks whether any marker already has
		/// the current bar; if so an error is shown and playback resumes, otherwise the pop-up
		/// opens with the Enter LED on.
		/// </summary>
		private void add_OnMouseDown(Object sender, int x, int y) 
		{
			if(engine.isPause && markerList.isVisible())
			{
				if(((MARKER_EV)listaMarker[markerList.getSelectedItemIndex()]).Name.Equals("<new>"))
				{
					keyboardForm.setTitleString("MARKER:");
					keyboardForm.setSearchString("");
					keyboardForm.setDisposeDelegate(keyDisp);
					keyboardForm.Show();
				}
				else
				{
					addMarker(((MARKER_EV)listaMarker[markerList.getSelectedItemIndex()]).Name);
					closeWindow();
					engine.DoContinue();
					Program.panel.LedEnter = Panel.LED_MODE.OFF;
				}
			}
			else if(!engine.isPause)
			{
				engine.DoPause();

				uint ticksPos = engine.getTick();
				BarPositions bp = engine.getBarBeat(ticksPos);
				for(int i=0;i<engine.Markers.Count;i++)
				{
					if(bp.Bar == ((MARKER_EV)engine.Markers[i]).Bar)
					{
						messageBox.ShowModal("NEW MARKER","Two markers can't have the same bar value.",
							MessageBoxForm.Mode.OK,MessageBoxForm.Icon.ERROR);
						engine.DoContinue();
						return;
					}
				}

				Program.panel.LedEnter = Panel.LED_MODE.ON;
				openWindow();
			}
		}

		/// <summary>
		/// Prepares the screen each time it is shown: relabels the main-bar buttons, subscribes the
		/// click and key handlers, binds both lists to their row providers and sets edit state by
		/// whether the engine is paused. Handlers added here are removed in hideComponents; since
		/// += on an event adds a further delegate each time, without that pairing every later show
		/// would run them again.
		/// </summary>
		protected override void showComponents()
		{
			base.showComponents();

			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.DEFAULT);
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.SELECTED);
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DEFAULT);
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.DEFAULT);

			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE,GUIButton.States.DEFAULT);

			mainBarForm.setButtonTitle(PanelTouch.virtualKey.KLIBRARY, "EDIT\nLYRICS");
			mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMIXER, "EXIT\nEDIT");
			mainBarForm.setButtonTitle(PanelTouch.virtualKey.KCHORDS, "EDIT\nSONG");
			mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMENU, "SAVE");
			mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "RESTORE");
			mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE,false);
			mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, true);
			mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSAVE,false);

			mainBarForm.DeleteKey(false);

			addBtn.setVisible(true);
			addBtn.draw();
			addBtn.enableMouseDownEvent();
			addBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(add_OnMouseDown);

			mainBarForm.KeyHit += new touchEventHandler(mainBarForm_KeyHit);
			
			markerSync.clear();
			markerSync.setItemsCount(engine.Markers.Count);
			markerSync.setItemDelegate(new ListItemDelegate(markerAtIndex));
			markerSync.OnMouseDown += new GUIBase.MouseDownEventHandler(markerSync_OnMouseDown);
			markerSync.setVisible(true);
			 // RESTORE is enabled only when a .bak copy of the song exists, which the save methods
			 // create on the first save.
			 if(File.Exists(engine.playPath+".bak"))
			 {
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
			 }

			markerList.setItemsCount(listaMarker.Count);
			markerList.setItemDelegate(new ListItemDelegate(markerListAtIndex));
			markerList.OnMouseDown += new GUIBase.MouseDownEventHandler(markerList_OnMouseDown);

			// While playing, the marker list cannot be edited and delete is disabled; while
			// paused, the first marker is selected and the list takes focus so the encoder and
			// keys edit it.
			if(!engine.isPause)
			{
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE,GUIButton.States.DEFAULT);
			}
			else
			{
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE,GUIButton.States.DISABLED);
				markerSync.enableMouseDownEvent();
				markerSync.setFocus();
				markerSync.selectItemByIndex(0);
				Program.panel.LedEnter = Panel.LED_MODE.ON;
			}
			Program.panel.LedRecording = Panel.LED_MODE.ON;

			markerList.enableMouseDownEvent();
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
			markerSync.draw();
			markerList.draw();

			// Opening the screen starts with no unsaved changes, whatever was left from an earlier
			// visit.
			chiediSalvataggio = false;
			engine.ReloadAtStop = true;
			Program.help.isEditMarker = true;
			Program.helpForm.setWindow("editmarker");
			mainBarForm.setHelpButton1("editlyricsbtn");
			mainBarForm.setHelpButton2("exitedit");
			mainBarForm.setHelpButton3("editmidibtn");
			mainBarForm.setHelpButton4("restore");
			mainBarForm.setHelpButton5("savemidi");
		}

		/// <summary>
		/// Points markerSync at the marker whose range contains the given bar: the last marker
		/// whose Bar is below the first marker with a larger Bar. With bars [1,5,9], bar 6 reaches
		/// i=2 (9 &gt; 6) and points row 1; bar 10 passes every marker and points the last row, 2.
		/// A bar equal to the last marker's bar matches neither case and leaves the pointer
		/// unchanged, as does bar 0 (which hits row 0 with i = 0). Returns early when the row is
		/// already pointed.
		/// </summary>
		public void highlightCurrentMarker(int bar)
		{
			for(int i=0;i<engine.Markers.Count;i++)
			{
				MARKER_EV tmpMarkerEv = (MARKER_EV)engine.Markers[i];
				if(tmpMarkerEv.Bar > bar && i>0)
				{
					if(markerSync.getPointedItem() == i-1)	break;
					markerSync.setPointedItem(i-1);
					// For rows past index 2, the list scrolls in steps of 20 until the pointed row
					// is at least two rows from either visible edge, stopping when the end or
					// start of the list is already visible.
					if(i> 2 && i<engine.Markers.Count)
					{
						while(markerSync.getPointedItem()>markerSync.getLastVisibleIndex()-2 && 
							markerSync.getLastVisibleIndex()!=engine.Markers.Count-1)
						{
							markerSync.scrollWithDuration(20,200);
						}
						while(markerSync.getPointedItem()<markerSync.getFirstVisibleIndex()+2 &&
							markerSync.getFirstVisibleIndex()!=0)
						{
							markerSync.scrollWithDuration(-20,200);
						}
					}
					break;
				}
				if(i==engine.Markers.Count-1 && tmpMarkerEv.Bar < bar)
				{
					if(	markerSync.getPointedItem() == i)	break;
					markerSync.setPointedItem(i);
					if(i> 2 && i < engine.Markers.Count)
					{
						while(markerSync.getPointedItem()>markerSync.getLastVisibleIndex()-2 && 
							markerSync.getLastVisibleIndex()!=engine.Markers.Count-1)
						{
							markerSync.scrollWithDuration(20,200);
						}
						while(markerSync.getPointedItem()<markerSync.getFirstVisibleIndex()+2 &&
							markerSync.getFirstVisibleIndex()!=0)
						{
							markerSync.scrollWithDuration(-20,200);
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Reports whether the file can be opened for read and write with no sharing; any
		/// IOException, including a missing file, counts as locked. The stream is closed in finally
		/// so the check itself holds no lock.
		/// </summary>
		private bool IsFileLocked( string filename )
		{
			FileInfo file = new FileInfo( filename );
			FileStream stream = null;

			try
			{
				stream = file.Open( FileMode.Open, FileAccess.ReadWrite, FileShare.None );
				DebugPrint.WriteLine("OPen file "+filename);
			}
			catch( IOException )
			{ 
				// the file is unavailable because it is: 
				// still being written to 
				// or being processed by another thread 
				// or does not exist (has already been processed) 
				DebugPrint.WriteLine(String.Format("WARNING! file {0} is locked",filename));
				return true;
			}
			finally
			{
				if( stream != null ) 
					stream.Close();
				DebugPrint.WriteLine("CLose file "+filename);
			}

			//file is not locked 
			return false;
		}
		/// <summary>
		/// Undoes showComponents: hides every control, removes each handler it added, ends
		/// time-change mode and turns both LEDs off.
		/// </summary>
		protected override void hideComponents()
		{
			base.hideComponents();
			addBtn.setVisible(false);
			addBtn.draw();
			addBtn.disableMouseDownEvent();
			addBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(add_OnMouseDown);
			mainBarForm.KeyHit -= new touchEventHandler(mainBarForm_KeyHit);
			markerSync.OnMouseDown -= new GUIBase.MouseDownEventHandler(markerSync_OnMouseDown);
			markerList.OnMouseDown -= new GUIBase.MouseDownEventHandler(markerList_OnMouseDown);

			backPanel.setVisible(false);
			textLabel.setVisible(false);
			textLabelPos.setVisible(false);
			markerSync.setVisible(false);
			markerList.setVisible(false);
			marT.setVisible(false);
			marS.setVisible(false);

			backPanel.draw();
			textLabel.draw();
			textLabelPos.draw();
			markerSync.draw();
			markerList.draw();
			
			timeChange = false;
			slider.setPos(1000,1100);
			slider.setVisible(false);
			slider.draw();

			textLabel4.setVisible(false);
			textLabel4.draw();

			Program.panel.LedRecording = Panel.LED_MODE.OFF;
			Program.panel.LedEnter = Panel.LED_MODE.OFF;
			engine.ReloadAtStop = false;
			Program.help.isEditMarker = false;
		}

		/// <summary>
		/// Empty override so that this key does nothing on this screen.
		/// </summary>
		protected override void keyDjPressed()
		{
		}
		/// <summary>
		/// Stop is handled only while playing; after the base stop, the list turns editable and
		/// selects the marker that was pointed during playback.
		/// </summary>
		protected override void keyStopPressed()
		{
			if(!engine.isPause)
			{
				base.keyStopPressed();
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE,GUIButton.States.DISABLED);
				//other loadings
				markerSync.setFocus();
				markerSync.enableMouseDownEvent();
				markerSync.selectItemByIndex(markerSync.getPointedItem());
				Program.panel.LedRecording = Panel.LED_MODE.ON;
				Program.panel.LedEnter = Panel.LED_MODE.ON;
			}
		}
		/// <summary>
		/// When the base class does not use the key, up acts as one encoder step back; the key is
		/// always reported as handled.
		/// </summary>
		protected override bool keyUpPressed()
		{
			if(!base.keyUpPressed())
			{
				encoderChanged(-1);
				return true;
			}
			else 
				return true;
		}
		protected override bool keyDownPressed()
		{
			if(!base.keyDownPressed())
			{
				encoderChanged(1);
				return true;
			}
			else
				return true;
		}
		/// <summary>
		/// Encoder steps act only when the header's cursor is linked to the bar position, and only
		/// while paused. With the pop-up hidden they either shift a marker's bar (time-change mode)
		/// or move the marker cursor; with the pop-up shown they move its cursor. value is a signed
		/// count of steps, so -3 moves three rows back.
		/// </summary>
		protected override void encoderChanged(int value)
		{
			base.encoderChanged(value);
			if(!headerForm.LinkInPlayCursorBarPosition)
				return;
			if(engine.isPause && !markerList.isVisible())
			{
				if(timeChange)
				{
					if(encoderBusy)	return;
					encoderBusy = true;
					// The new marker value gets the neighbouring bar and the old name; its Tick is
					// set from the chosen bar further below.
					MARKER_EV tempMarkerEv = new MARKER_EV();
					if(value>0)
					{
						tempMarkerEv.Bar = ((MARKER_EV)engine.Markers[indexTimeChenge]).Bar+1;
					}
					else
					{
						tempMarkerEv.Bar = ((MARKER_EV)engine.Markers[indexTimeChenge]).Bar-1;
					}
					tempMarkerEv.Name = ((MARKER_EV)engine.Markers[indexTimeChenge]).Name;

					// A marker's bar never goes below 1.
					if(tempMarkerEv.Bar <= 0)
						tempMarkerEv.Bar = 1;

					// listPosition keeps the original row, which receives the new value;
					// indexTimeChenge follows the marker into its new row.
					int listPosition = indexTimeChenge;
					// index sulla lista
					if(indexTimeChenge<engine.Markers.Count-1 && ((MARKER_EV)engine.Markers[indexTimeChenge+1]).Bar<=tempMarkerEv.Bar)
					{
						//il marker ha la stessa posizione del successivo
						while(indexTimeChenge<engine.Markers.Count-1 &&((MARKER_EV)engine.Markers[indexTimeChenge+1]).Bar == tempMarkerEv.Bar)
						{
							indexTimeChenge++;
							tempMarkerEv.Bar++;
							markerSync.moveCursorFrw();
						}
						// The slider is moved to the new row except when the selection has hit the
						// last visible row and the list is not at its end.
						if(markerSync.getSelectedItemIndex()-(indexTimeChenge-listPosition)!=markerSync.getLastVisibleIndex() || markerSync.getSelectedItemIndex()==markerSync.getItemsCount()-1)
						{
							slider.setPos(630, markerSync.getYItemByIndex(indexTimeChenge)+y0+40);
							slider.draw();
						}
					}
					// o quello precedente
					else if(indexTimeChenge>0 && ((MARKER_EV)engine.Markers[indexTimeChenge-1]).Bar>=tempMarkerEv.Bar)
					{
						// Moving back skips occupied bars the same way, but stops at bar 1.
						while(indexTimeChenge>0 &&((MARKER_EV)engine.Markers[indexTimeChenge-1]).Bar == tempMarkerEv.Bar)
						{
							// questa condizione per bloccare perchè altrimenti va sotto zero e fa casino
							if(tempMarkerEv.Bar <= 1)
								break;
							tempMarkerEv.Bar--;
							indexTimeChenge--;
							markerSync.moveCursorBkw();
						}
						// Reaching bar 1 means there was no free bar below, so the cursor and
						// index are returned to the original row and nothing is changed. With bars
						// [1,2] and row 1 stepping back, target 1 is taken and the marker stays at
						// 2.
						if(tempMarkerEv.Bar == 1)
						{
							while(listPosition > indexTimeChenge)
							{
								indexTimeChenge++;
								markerSync.moveCursorFrw();
							}
							encoderBusy = false;
							return;
						}
						else 
						{
							if(markerSync.getSelectedItemIndex()!=markerSync.getFirstVisibleIndex())
							{
								slider.setPos(630, markerSync.getYItemByIndex(indexTimeChenge)+y0+40);
								slider.draw();
							}
						}
					}
					//posiziona il tick per lo split
					tempMarkerEv.Tick = engine.getTickFromBar(tempMarkerEv.Bar).Tick;
					chiediSalvataggio = true;
					engine.Markers[listPosition] = tempMarkerEv;
					// Writing into the original row and re-sorting puts the marker in its new
					// place by bar.
					engine.Markers.Sort(myOrd);
					markerSync.refresh(true);
					markerSync.draw();
					encoderBusy = false;
				}
				else
				{
					if(value>0)
					{
						for(int i=0;i<value;i++)
						{
							markerSync.moveCursorFrw();
						}
					}
					else
					{
						for(int i=0;i>value;i--)
						{
							markerSync.moveCursorBkw();
						}
					}
				}
			}
			else if(engine.isPause)
			{
				if(value>0)
				{
					for(int i=0;i<value;i++)
					{
						markerList.moveCursorFrw();
					}
				}
				else
				{
					for(int i=0;i>value;i--)
					{
						markerList.moveCursorBkw();
					}
				}
			}
		}

		/// <summary>
		/// Esc first closes the name pop-up and resumes playback; only when the pop-up is not open
		/// does it leave time-change mode and return to the main form.
		/// </summary>
		protected override bool keyEscPressed()
		{
			if(!base.keyEscPressed())
			{
				if(engine.isPause)
				{
					if(markerList.isVisible())
					{
						winPanel.setVisible(false);winPanel.draw();
						textLabel2.setVisible(false);textLabel2.draw();
						textLabel3.setVisible(false);textLabel3.draw();
						markerList.setVisible(false);
						markerList.draw();
						engine.DoContinue();
						Program.panel.LedEnter = Panel.LED_MODE.OFF;
						return true;
					}
				}
				timeChange = false;
				slider.setVisible(false);
				slider.draw();
				Hide();
				Program.showMainForm();
			}
			return true;
		}
		/// <summary>
		/// An active move slider on the header is cancelled first. While playing, play goes to the
		/// base handler and the list returns to the top with no selection. While paused it resumes
		/// playback and locks the list, except in time-change mode, where play is ignored so the
		/// marker being moved stays selected.
		/// </summary>
		protected override void keyPlayPressed()
		{
			if(headerForm.hasMoveSliderFocus())
				headerForm.esc();
	
			if (!engine.isPause) 
			{
				base.keyPlayPressed();
				markerSync.selectItemByIndex(-1);
				markerSync.scrollToItem(0);
				markerSync.draw();
			}
			else
			{
				if(!timeChange)
				{
					base.keyPlayPressed();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE,GUIButton.States.DEFAULT);
					//other loadings
					markerSync.scrollToItem(markerSync.getPointedItem());
					markerSync.selectItemByIndex(-1);
					markerSync.removeFocus();
					markerSync.disableMouseDownEvent();
					markerSync.draw();
					timeChange = false;
					slider.setVisible(false);
					slider.draw();
					Program.panel.LedRecording = Panel.LED_MODE.ON;
					Program.panel.LedEnter = Panel.LED_MODE.OFF;
				}
			}
		}

		/// <summary>
		/// REC has four roles in order: confirm a name while the pop-up is open, start the add flow
		/// while playing (same duplicate-bar check as ADD), enter time-change mode on the selected
		/// marker, or leave it. Leaving reloads Program.markers, since the bar changes made with
		/// the encoder are only pushed to it here.
		/// </summary>
		protected override void keyRecPressed()
		{
			base.keyRecPressed();
			if(engine.isPause && markerList.isVisible())
			{
				if(((MARKER_EV)listaMarker[markerList.getSelectedItemIndex()]).Name.Equals("<new>"))
				{
					keyboardForm.setTitleString("MARKER:");
					keyboardForm.setSearchString("");
					keyboardForm.setDisposeDelegate(keyDisp);
					keyboardForm.Show();
				}
				else
				{
					addMarker(((MARKER_EV)listaMarker[markerList.getSelectedItemIndex()]).Name);
					closeWindow();
					engine.DoContinue();
					Program.panel.LedEnter = Panel.LED_MODE.OFF;
				}
			}
			else if(!engine.isPause)
            {
				engine.DoPause();

				uint ticksPos = engine.getTick();
				BarPositions bp = engine.getBarBeat(ticksPos);
                for(int i=0;i<engine.Markers.Count;i++)
				{
					if(bp.Bar == ((MARKER_EV)engine.Markers[i]).Bar)
					{
						messageBox.ShowModal("NEW MARKER","Two markers can't have the same bar value.",
							MessageBoxForm.Mode.OK,MessageBoxForm.Icon.ERROR);
						engine.DoContinue();
						return;
					}
				}

				Program.panel.LedEnter = Panel.LED_MODE.ON;
				openWindow();
            }
			else if(!timeChange)
			{
				// Without a selected marker there is nothing to move, so time-change mode is not
				// entered.
				if(markerSync.getSelectedItemIndex() < 0) return;
				timeChange = true;
				indexTimeChenge = markerSync.getSelectedItemIndex();
				slider.setPos(630, markerSync.getYItemByIndex(indexTimeChenge)+y0+40);
				slider.setVisible(true);
				slider.draw();
				// The blinking REC LED shows that the encoder is moving a marker's bar.
				Program.panel.LedRecording = Panel.LED_MODE.BIP;
			}
			else
			{
				timeChange = false;
				slider.setPos(1000,1100);
				slider.setVisible(false);
				slider.draw();
				Program.markers.LoadMarkers(engine.Markers);
				Program.panel.LedRecording = Panel.LED_MODE.ON;
			}
		}
		/// <summary>
		/// Enter is offered to the base class first. With the pop-up open it confirms a name like
		/// REC, and after adding it resumes playback and highlights the marker for the bar after
		/// engine.Bar. With the list editable and not in time-change mode it jumps playback to the
		/// selected marker and locks the list again; the jump is made only when the engine reports
		/// it is playing.
		/// </summary>
		protected override bool keyEnterPressed()
		{
			if(base.keyEnterPressed())
				return true;

			if (engine.isPause && markerList.isVisible()) 
			{//BOTTON == PAUSE
				if(((MARKER_EV)listaMarker[markerList.getSelectedItemIndex()]).Name.Equals("<new>"))
				{
					keyboardForm.setTitleString("MARKER:");
					keyboardForm.setSearchString("");
					keyboardForm.setDisposeDelegate(keyDisp);
					keyboardForm.Show();
				}
				else
				{
					addMarker(((MARKER_EV)listaMarker[markerList.getSelectedItemIndex()]).Name);
					closeWindow();
					engine.DoContinue();
					highlightCurrentMarker(engine.Bar+1);
				    Program.panel.LedRecording = Panel.LED_MODE.ON;
				    Program.panel.LedEnter = Panel.LED_MODE.OFF;
				}
				return true;
			}
			if (engine.isPause && !markerList.isVisible() && !timeChange)
			{
				int selectedIndex = markerSync.getSelectedItemIndex();
				if(selectedIndex != -1)
				{
					MARKER_EV selectedMarker = (MARKER_EV)engine.Markers[selectedIndex];
					if(engine.isPlaying)
					{
						// MP3 files seek by the marker's tick times 10; other files jump to the
						// bar after the marker's own bar.
						if(engine.isMp3)
							engine.seekMp3Position = selectedMarker.Tick*10;
						else
							engine.manualSelectedBar = engine.getBarBeat((uint)selectedMarker.Tick).Bar+1;
						engine.MoveFast();
						// MoveFast starts the jump; the thread waits in 10 ms steps until the
						// engine stops jumping before touching the list.
						while (engine.IsJumping)
						{
							Thread.Sleep(10);
						}
						mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
						mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE,GUIButton.States.DEFAULT);
						markerSync.removeFocus();
						markerSync.disableMouseDownEvent();
						markerSync.selectItemByIndex(-1);
						markerSync.draw();
						timeChange = false;
						slider.setVisible(false);
						slider.draw();
						Program.panel.LedRecording = Panel.LED_MODE.ON;
						Program.panel.LedEnter = Panel.LED_MODE.OFF;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Saving happens only after a yes answer and only for non-MP3 songs; on success RESTORE
		/// becomes available and the unsaved flag clears. A no answer leaves chiediSalvataggio set.
		/// </summary>
		private void askSave(bool chiedi)
		{
			if(chiedi)
			{
				messageBox.ShowModal("SAVE", "Do you want to save changes?",
					MessageBoxForm.Mode.YESNO,MessageBoxForm.Icon.INFO);
				if(!engine.isMp3 && messageBox.result)
				{ 
					Program.activityIndicator.Show();
					saveMidiMiderio();
					Program.activityIndicator.Hide();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
					chiediSalvataggio = false;
				}
			}
		}

		/// <summary>
		/// Main-bar buttons as relabelled in showComponents: lyrics, song and exit switch screens
		/// after offering to save pending changes; SAVE always asks; RESTORE puts the .bak file
		/// back; delete removes the selected marker.
		/// </summary>
		protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e) 
		{
			if(headerForm.hasMoveSliderFocus())
				headerForm.esc();
			switch (e.Code) 
			{
				case PanelTouch.virtualKey.KLIBRARY:

					string currEx = Path.GetExtension(engine.playPath).ToUpper();
					// Lyrics editing is refused for these three file types before any save prompt
					// or screen change.
					if(currEx == ".MF3" || currEx == ".MF4" || currEx == ".MF5")
					{
						messageBox.ShowModal("Warning", "Unable to edit lyrics for MF3, MF4 and MF5 files",
							MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
						return;
					}
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);
					askSave(chiediSalvataggio);
					Hide();
					Program.showEditTextForm();
					break;
				case PanelTouch.virtualKey.KCHORDS:
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.SELECTED);
					askSave(chiediSalvataggio);
					Hide();
					Program.showEditSongForm();
					break;
				case PanelTouch.virtualKey.KMENU:
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.SELECTED);
					askSave(true);
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.DEFAULT);
					break;
				case PanelTouch.virtualKey.KADD2ONTHEFLY:
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.SELECTED);
					if(File.Exists(engine.playPath+".bak"))
					{
						SongInfos csi = Program.CurrentSongInfo;
						messageBox.ShowModal("Restore Song", "Restore the original song markers,\nare you sure?",
							MessageBoxForm.Mode.YESNO,MessageBoxForm.Icon.INFO);
						if(messageBox.result)
						{ 
							// The song is paused, then stopped, and the code waits until the file
							// is no longer locked before replacing it with the backup; the song
							// info is captured before the stop and applied again after reload.
							Program.activityIndicator.Show();
							engine.DoPause();
							Thread.Sleep(200);
							engine.DoStop();
							while(IsFileLocked(engine.playPath))
								Thread.Sleep(100);
							File.Delete(engine.playPath);
							File.Move(engine.playPath+".bak",engine.playPath);
							engine.actualPath = csi.path;
							Program.CurrentSongInfo = csi;
							engine.DoLoad();
							engine.LoadCurrentMetaStructures();
							headerForm.resetSongBarsPosition();
							// reset della lista dei markers
							markerSync.setItemsCount(engine.Markers.Count);
							markerSync.refresh(true);
							mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
							Program.activityIndicator.Hide();
							markerSync.draw();
							chiediSalvataggio = false;
						}
						else mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
					}
					break;
				case PanelTouch.virtualKey.KMIXER:
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUIButton.States.SELECTED);
					askSave(chiediSalvataggio);
					Hide();
					Program.showMainForm();
					break;
				case PanelTouch.virtualKey.KDELETE:
					// In time-change mode, calling keyRecPressed first ends that mode (and reloads
					// Program.markers) before the row is deleted.
					if(timeChange)
					{
						keyRecPressed();
					}
					deleteRow();
					break;
				case PanelTouch.virtualKey.KSEL_FX_PAGE:
					break;
			}
		}

		/// <summary>
		/// The hardware delete key acts only while the on-screen delete button is enabled, which
		/// matches the paused, editable state.
		/// </summary>
		protected override void keyDeletePressed()
		{
			if(mainBarForm.ButtonGetState(PanelTouch.virtualKey.KDELETE) == GUIButton.States.DEFAULT)
				deleteRow();
		}

		/// <summary>
		/// Removes the selected marker while paused, then restores the view: the first visible row
		/// is kept and the selection stays on the same index, clamped to the new last row. With 3
		/// markers and row 2 deleted, the selection moves to row 1; deleting the only marker leaves
		/// index -1. Time-change mode ends, and the shared marker set is reloaded.
		/// </summary>
		private void deleteRow()
		{
			if(engine.isPause && engine.Markers.Count > 0)
			{
				int currListSel = markerSync.getSelectedItemIndex();
				int currFirstVisible = markerSync.getFirstVisibleIndex();
				engine.Markers.RemoveAt(markerSync.getSelectedItemIndex());
				chiediSalvataggio = true;
				markerSync.setItemsCount(engine.Markers.Count);
				markerSync.clear();
				markerSync.refresh(true);
				if(currListSel >= engine.Markers.Count)
					currListSel = engine.Markers.Count-1;
				markerSync.draw();
				// ripristena la posizione
				markerSync.scrollToItem(currFirstVisible);
				markerSync.selectItemByIndex(currListSel);
				markerSync.setFocus();
				if(timeChange)
				{
					timeChange = false;
					slider.setPos(1000,1100);
					slider.setVisible(false);
					slider.draw();
					Program.panel.LedRecording = Panel.LED_MODE.ON;
				}
				Program.markers.LoadMarkers(engine.Markers);
			}
		}

		/// <summary>
		/// Both save methods copy the current song to playPath + ".bak" only if no backup exists
		/// yet, so the backup keeps the file as it was before the first save, then rewrite the song
		/// in place.
		/// </summary>
		private bool saveMidiStd()
		{
			if(!File.Exists(engine.playPath+".bak"))
			{
				File.Copy(engine.playPath,engine.playPath+".bak");
			}
			string dest2 = engine.playPath;
			return saveMidi(false, dest2);
		}

		private bool saveMidiMiderio()
		{
			if(!File.Exists(engine.playPath+".bak"))
			{
				File.Copy(engine.playPath,engine.playPath+".bak");
			}
			string dest2 = engine.playPath;
			return saveMidi(true, dest2);
		}

		/// <summary>
		/// Reads the whole song from engine.playPath, passes it through
		/// ExtractInterface.NormalizeSequenceCutEvent and, when that returns a non-negative length,
		/// rewrites the file at path as the normalized data followed by a marker track built from
		/// engine.Markers. Returns false only if reading the song fails.
		/// </summary>
		private bool saveMidi(bool isMideRioFormat, string path)
		{
			byte[] fileBuffer = null;
			MyFileStream fs;
			try
			{
				Program.removeFileReadOnlyFlag(path);
				fs = new MyFileStream(engine.playPath,FileMode.Open,FileAccess.Read);
				fs.ReadAllFile(ref fileBuffer);
				fs.Close();
			}
			catch
			{
				return false;
			}
			int normalLenght = ExtractInterface.NormalizeSequenceCutEvent(fileBuffer,fileBuffer.Length,true,false);
            byte[] normalBuff = ExtractInterface.normalizedBuffer;

			if(normalLenght>=0)
			{
				byte[] tempTextBuffer;
				int TempLength = MidiTextWriter.CreateMarkersMidiTrk(engine.Markers,out tempTextBuffer);
				// The old file is deleted first, so the new content does not mix with leftover
				// bytes of a longer file.
				if(File.Exists(path))
				{
					File.Delete(path);
				}
				MyFileStream outputFileStream = new MyFileStream(path,FileMode.OpenOrCreate,FileAccess.Write);

				// In a Standard MIDI File header, bytes 9 and 11 are the low bytes of the format
				// and track-count fields; both are raised by one before the marker track is
				// appended after the normalized data.
				normalBuff[9]++;
				normalBuff[11]++;
				BinaryWriter sw = new BinaryWriter(outputFileStream);
				try
				{
					sw.Write(normalBuff,0,normalLenght);
					sw.Write(tempTextBuffer,0,TempLength);
				}
				finally
				{
					if(sw!=null)
						((IDisposable)sw).Dispose();
				}
				outputFileStream.Close();
			}
			return true;
		}
	}
}
