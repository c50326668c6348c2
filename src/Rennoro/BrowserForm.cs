/*
 * Drives the library browser: four cursor lists (songs, artists, playlists, search results) share
 * one screen slot, and activeWin plus songListMode decide which one is shown and what the song
 * list holds. The lists are virtual: each gets a row count and an item delegate that pulls rows on
 * demand from songList, mixedList, the quick list, the playlist manager, the media browser or the
 * database. The Build_Show methods set the mode, restore a saved ListIndex position and call
 * ShowLibrary to show one list. SelectLibraryItem records each selection, and the ENTER, ESC and
 * DELETE handlers then act on it. The collaborating forms arrive through setters and must be set
 * before the form is shown.
 */
namespace Rennoro {
	using System.IO;
	using System.Collections;
	using System.Threading;
	using System;

	/// <summary>
	/// Many members are virtual or protected, so a derived form can replace how searches,
	/// quick-list adds, ENTER and the show logic behave.
	/// </summary>
	internal class BrowserForm : GUI.GUIView
	{
		#region Datatype definitions

			/// <summary>
			/// Signatures of the events raised further down. CreatedNewPlaylist carries the new
			/// playlist's index. ChangedSongListFocus carries the focus state forwarded from the
			/// song, playlist and search-result lists. DoubleClickSongList carries the song list's
			/// selected row.
			/// </summary>
			public delegate void NewPlaylistEventHandler( object sender, intEventArgs e);
			public delegate void ChangedSongListFocusEventHandler(object sender, boolEventArgs e);
			public delegate void DoubleClickSongListEventHandler(object sender, intEventArgs e);

		#endregion

		#region Constants

			/// <summary>
			/// List width is what remains of 800 after the filter bar's width and a further 121.
			/// Every list in guiListContainer keeps this width in both half and full screen.
			/// </summary>
			private int W_LISTS = 800 - ( FilterBarForm.WIDTH + 121 );       
			/// <summary>
			/// Row height of every list. initializeComponents rounds the half and full heights down
			/// to a multiple of it.
			/// </summary>
			private int H_CELL_LIST = 28;
			/// <summary>
			/// Lists and their background are placed at an x equal to the filter bar's width, so
			/// they sit beside it.
			/// </summary>
			private int X_BACK_LIST = FilterBarForm.WIDTH;
			/// <summary>
			/// What guiListSong currently holds. NONE is also set whenever another list is active,
			/// and it marks the search-result view, which DELETE and changeSongInfoList use to
			/// recognise search results.
			/// </summary>
			public enum SONGLIST_MODE
			{
				FOLDERS,
				SONG_OF_INTERPRET,
				SONG_OF_GENRE,
				SONG_OF_PLAYLIST,
				ON_THE_FLY,
				NONE
			}

			/// <summary>
			/// Which view is active; getGUIListActive maps it to a list. GENRE has no list of its
			/// own, and INFOS stands for the song or folder info panel, so both map to null.
			/// </summary>
			public enum FUNCTION_AREA
			{
				SONGLIST,
				INTERPRET,
				GENRE,
				ALL_TYPE_ENTRY,
				INFOS,
				PLAYLIST
			}

		#endregion

		#region Public Members

			/// <summary>
			/// Background panel behind the lists. library_setFullScreen and library_setHalfScreen
			/// resize and move it, and showPlaylistHeader switches its frame.
			/// </summary>
			protected GUI.GUIPanel backgroundLists;
			
			/// <summary>
			/// All four lists share the same geometry and are registered in guiListContainer.
			/// ShowLibrary keeps at most one of them visible.
			/// </summary>
			private GUI.GUICursorList guiListInterp;
			private GUI.GUICursorList guiListPlaylist;
			protected GUI.GUICursorSongList guiListSong;
			protected GUI.GUICursorSongList guiListMixed;

			/// <summary>
			/// Geometry set in initializeComponents. It holds the lists' x, their top y and height
			/// in half and full screen, and the background's top y for full (High) and half (Low)
			/// screen.
			/// </summary>
			private int xLists;
			private int yListHalf;
			private int yListFull;
			private int hListsHalf;			
			private int hListsFull;			
			private int ySourcesHigh;
			private int ySourcesLow;

			public FilterBarForm  filterBarForm;
			protected InfoForm infoForm;
			protected FolderInfo folderInfo;
			protected SearchForm searchForm;
			protected HeaderListsForm headerListForm;
			public MediaBrowser mediaBrowser;
			protected Database database;
			/// <summary>
			/// songList holds the rows of the artist, genre and playlist-content views, as
			/// SongInfos or PlayListItem depending on mode. mixedList holds search results filled
			/// by database.Cerca.
			/// </summary>
			protected ArrayList songList;
			protected ArrayList mixedList;
			protected OnTheFlyContent onTheFlyContent;
			public PlaylistManager playlistManager;
			protected MessageBoxForm messageBox;
			
			/// <summary>
			/// When set, selection and key handling also update the main bar's KADD2ONTHEFLY button
			/// and allow adding to the quick list.
			/// </summary>
			public bool	isMainForm;
			/// <summary>
			/// Text returned by database.Cerca and appended to the search-result header.
			/// </summary>
			public string fileString;

		#endregion

		#region Private Members

			/// <summary>
			/// True while a playlist's contents, or the songs of an artist or genre, are shown.
			/// Only the first opening saves the list position to return to, and the filter keys
			/// read these flags to reopen the last detail view. The genre view shares
			/// ViewingInterpDetails.
			/// </summary>
			private bool ViewingPlaylistDetails;
			private bool ViewingInterpDetails;

			/// <summary>
			/// Playlist picked in the playlist list; ENTER, DELETE and showComponents act on it.
			/// </summary>
			private PlayList selectedPlaylist;

			private uint backColor = 0x60C6ED;

			/// <summary>
			/// Every list made by InitGuiListHalfWindow, walked when resizing or when choosing the
			/// visible list.
			/// </summary>
			private ArrayList guiListContainer = new ArrayList();
			private int zLevelList = 1;
		
			/// <summary>
			/// Position (first visible row, selected row) of the latest selection, written by
			/// SelectLibraryItem. It is copied into the index of the view being left when a detail
			/// view opens.
			/// </summary>
			private ListIndex lastPos = new ListIndex();
			/// <summary>
			/// Saved positions of the playlist, artist and search-result lists, used when those
			/// lists are rebuilt or returned to.
			/// </summary>
			private ListIndex playlistIndex = new ListIndex();
			private ListIndex genreIndex = new ListIndex();
			private ListIndex interpIndex = new ListIndex();
			private ListIndex mixedIndex = new ListIndex();
			public SONGLIST_MODE songListMode;

			public FUNCTION_AREA activeWin;

			private Engine engine;

			/// <summary>
			/// Last non-empty search text, reused in the header and when a delete reruns the
			/// search.
			/// </summary>
			protected string searchString = "";

			public SongInfos selectedItem;
			public SongInfos selectedItem_Temp;
			/// <summary>
			/// Set when an artist or genre view was opened from search results, so ESC goes back to
			/// the results instead of the artist list.
			/// </summary>
			protected bool isFromSearch = false;

			/// <summary>
			/// Header text and area saved when an info panel opens; ESC from INFOS restores both.
			/// </summary>
			private string prevListHeader;
			private FUNCTION_AREA prevActiveWin;


			/// <summary>
			/// Last drive picked on the source bar. KFOLDERS switches back to it when leaving the
			/// quick-list drive.
			/// </summary>
			private DriveType prevDriverType;

			/// <summary>
			/// A saved position plus the filter (artist, genre or playlist name) needed to rebuild
			/// a detail view.
			/// </summary>
			public struct ListEntriesParameter
			{
				public ListIndex pos;
				public string filter;
			};

			private ListEntriesParameter lastPlaylistContentParameters;
			private ListEntriesParameter lastInterpFilteredParameters;
			private ListEntriesParameter lastGenreFilteredParameters;

		#endregion
		
		#region Inizializator

			/// <summary>
			/// Called from the constructor before the item delegates and events are attached, so
			/// the lists exist but have no rows yet. Every list starts hidden at the half-screen
			/// slot.
			/// </summary>
			protected override void initializeComponents()
			{
				ySourcesHigh = 67;
				ySourcesLow = 241;
				hListsHalf = 197;
				// Integer division rounds the heights down to whole rows: 197 / 28 * 28 gives 196
				// (7 rows), and 371 / 28 * 28 gives 364 (13 rows).
				hListsHalf = hListsHalf / H_CELL_LIST * H_CELL_LIST;
				hListsFull = 371;
				hListsFull = hListsFull / H_CELL_LIST * H_CELL_LIST;
				xLists = X_BACK_LIST;
				yListHalf = 281;
				yListFull = 107;

				backgroundLists = new GUI.GUIPanel(gui);
				// The panel is created at its full size of 591 by 413, then shrunk to the
				// half-screen height of 239 and kept hidden until a list is shown.
				backgroundLists.init("library_list_bg_?.png", xLists, ySourcesLow, 1, 591, 413, 2, false, 0);
				backgroundLists.setSize(591, 239);
				backgroundLists.setVisible(false);
				backgroundLists.draw();

				// One cell renderer is shared by the song and search-result lists, and another by
				// the artist and playlist lists.
				ListCellSearch cellSearch = new ListCellSearch(gui);
				ListCellGroup cellGroup = new ListCellGroup(gui);

				guiListSong = new GUI.GUICursorSongList(gui, cellSearch, GUI.GUIScrollList.ScrollType.Vertical);
				InitGuiListHalfWindow(guiListSong, false);
				guiListSong.setFocusOnMouseDown(true);
				// The song, playlist and search-result lists forward focus changes to
				// ChangedSongListFocus; the artist list does not.
				guiListSong.OnFocusChanged += new GUI.GUIBase.FocusChangedEventHandler(guiListSong_OnFocusChanged);
				Program.help.add(guiListSong, "songlist");

				guiListInterp = new GUI.GUICursorList(gui, cellGroup, GUI.GUIScrollList.ScrollType.Vertical);
				InitGuiListHalfWindow(guiListInterp, false);

				guiListPlaylist = new GUI.GUICursorList(gui, cellGroup, GUI.GUIScrollList.ScrollType.Vertical);
				guiListPlaylist.OnFocusChanged += new GUI.GUIBase.FocusChangedEventHandler(guiListSong_OnFocusChanged);
				InitGuiListHalfWindow(guiListPlaylist, false);

				guiListMixed = new GUI.GUICursorSongList(gui, cellSearch, GUI.GUIScrollList.ScrollType.Vertical);
				InitGuiListHalfWindow(guiListMixed, false);
				guiListMixed.OnFocusChanged += new GUI.GUIBase.FocusChangedEventHandler(guiListSong_OnFocusChanged);
			}

			/// <summary>
			/// The two-argument form uses full opacity, 255.
			/// </summary>
			private void InitGuiListHalfWindow(GUI.GUICursorList guiList, bool visible)
			{
				InitGuiListHalfWindow(guiList, visible, 255);
			}

			/// <summary>
			/// Sets row height and borders, places the list at the half-screen slot and adds it to
			/// guiListContainer. From then on it takes part in resizing and in ShowLibrary's choice
			/// of visible list.
			/// </summary>
			private void InitGuiListHalfWindow(GUI.GUICursorList guiList, bool visible, byte alpha)
			{
				guiList.setBorderSize(0, 1, 0, 1);
				guiList.setCellLength(H_CELL_LIST);
				guiList.init(backColor, xLists, yListHalf, zLevelList, W_LISTS, hListsHalf, 0);
				guiList.enableMouseDownEvent();
				guiList.setVisible(visible);
				guiList.setAlpha(alpha);
				guiList.draw();
				guiListContainer.Add(guiList);
			}

			/// <summary>
			/// Attaches the item delegates and events once initializeComponents has built the
			/// lists. Every list starts with zero rows except the search list, which takes the
			/// count of the new empty mixedList.
			/// </summary>
			public BrowserForm(GUI.GUIController gui, MediaBrowser mb, Database db) :
				base(gui)
			{
				initializeComponents();
				mixedList = new ArrayList();
				songList = new ArrayList();
				guiListSong.setItemDelegate(new GUI.ListItemDelegate(getSongAtIndex));
				guiListSong.setItemsCount(0);
				guiListSong.draw();
				guiListInterp.setItemDelegate(new GUI.ListItemDelegate(getInterpAtIndex));
				guiListInterp.setItemsCount(0);
				guiListPlaylist.setItemDelegate(new GUI.ListItemDelegate(getPlaylistAtIndex));
				guiListPlaylist.setItemsCount( 0 );
				guiListMixed.setItemDelegate(new GUI.ListItemDelegate(getMixedAtIndex));
				guiListMixed.setItemsCount(mixedList.Count);
				
				// Per registrare l'evento
				guiListSong.Selected      += new GUI.SelectedSongHandler(list1_Selected);
				// Selection in any of the four lists goes to SelectLibraryItem.
				guiListInterp.Selected    += new GUI.SelectedSongHandler(list1_Selected);
				guiListMixed.Selected     += new GUI.SelectedSongHandler(list1_Selected);
				guiListPlaylist.Selected  += new GUI.SelectedSongHandler(list1_Selected);

				// Per registrare l'evento di click di un elemento dalla lista
				guiListSong.OnMouseDown   += new GUI.GUIBase.MouseDownEventHandler(guiListSong_OnMouseDown);	
				guiListMixed.OnMouseDown  += new GUI.GUIBase.MouseDownEventHandler(guiListSong_OnMouseDown);

				// A click on the artist or playlist list goes straight to ENTER, opening the
				// clicked entry.
				guiListInterp.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiListGroup_OnMouseDown);	
				guiListPlaylist.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(guiListGroup_OnMouseDown);	

				// Attach the event only for the song
				guiListSong.enableMouseDoubleClickEvent();
				// Double-click is raised only for the song list, as DoubleClickSongList with the
				// selected row.
				guiListSong.OnMouseDoubleClick += new GUI.GUIBase.MouseDownEventHandler(guiListSong_OnMouseDoubleClick);	

				database = db;
				mediaBrowser = mb;

				// Until a drive is chosen on the source bar, KFOLDERS returns to the internal
				// drive.
				prevDriverType = DriveType.Internal;
			}

			/// <summary>
			/// Only the first non-null header form is kept, so its KeyHit handler is attached once;
			/// later calls are ignored.
			/// </summary>
			public void setHeaderListForm(HeaderListsForm headerList)
			{
				if(headerListForm == null && headerList != null)
				{
					headerListForm = headerList;

					headerListForm.KeyHit += new touchEventHandler(headerListForm_KeyHit);
				}
			}

			public void setFilterBarForm(FilterBarForm f)
			{
				filterBarForm = f;
			}

			public void SetEngine(Engine en)
			{
				engine = en;
			}

			public void SetMessageBoxForm(MessageBoxForm msgf)
			{
				messageBox = msgf;
			}

			public void SetPlaylistManager(PlaylistManager plm)
			{
				playlistManager = plm;
			}


			/// <summary>
			/// filterBarForm must already be set, because the quick-list count is shown on it at
			/// once.
			/// </summary>
			public void SetOnTheFly(OnTheFlyContent otf)
			{
				onTheFlyContent = otf;
				filterBarForm.SetQuickListSong(onTheFlyContent.nItems);
			}

			/// <summary>
			/// Passes the keyboard form to the info panels only if SetInfoForm has already run;
			/// SetInfoForm does not pass it on itself. The dispose delegate routes the typed text
			/// to doSearchOp.
			/// </summary>
			public void SetSearch(SearchForm sch)
			{
				searchForm = sch;
				searchForm.setTitleString("SEARCH:");
				searchForm.setDisposeDelegate(new KeyboardDisposeDelegate(doSearchOp));

				if(infoForm != null)
				{
					infoForm.setKeyboard(searchForm);
				}

				if(folderInfo != null)
				{
					folderInfo.setKeyboard(searchForm);
				}
			}

			/// <summary>
			/// Makes the folder title label clickable. gText_OnMouseDown then opens the folder
			/// panel's keyboard with the current title.
			/// </summary>
			public virtual void SetInfoForm(InfoForm nf, FolderInfo fi)
			{
				infoForm = nf;
				folderInfo = fi;

				folderInfo.labTitle_val.enableMouseDownEvent();
				folderInfo.labTitle_val.OnMouseDown += new GUI.GUIBase.MouseDownEventHandler(gText_OnMouseDown);
			}

			/// <summary>
			/// Selected handler of all four lists. firstIndex is the first visible row, which
			/// SelectLibraryItem keeps in lastPos.
			/// </summary>
			private void list1_Selected(object sender, GUI.SelectedEventArgs e)
			{
				SelectLibraryItem(e.selectedObject, e.selectedIndex, e.firstIndex);				
			}
		#endregion
        
		#region Menage Of Song / Folder List

			/// <summary>
			/// Returns null for GENRE and INFOS, so callers check the result before use.
			/// </summary>
			public GUI.GUICursorList getGUIListActive()
			{
				switch(activeWin)
				{
					case FUNCTION_AREA.PLAYLIST:
						return guiListPlaylist;

					case FUNCTION_AREA.INTERPRET:
						return guiListInterp;

					case FUNCTION_AREA.SONGLIST:
						return guiListSong;

					case FUNCTION_AREA.ALL_TYPE_ENTRY:
						return guiListMixed;

					default:
					
						return null;
				}
			}

			/// <summary>
			/// Replaces songList with the given list and sets the row count. The rows themselves
			/// are read later through getSongAtIndex.
			/// </summary>
			public void InitializeSongsList(ArrayList listBoxSongs)
			{
				songList = listBoxSongs;
				guiListSong.clear();
				guiListSong.setItemsCount(songList.Count);
			}

			/// <summary>
			/// The row count stays at zero even when the list has entries. Build_ShowMixedList sets
			/// the real count through AddEntry2MixList after database.Cerca has filled the list.
			/// </summary>
			public void InitializeMixedList(ArrayList listBoxSongs)
			{
				mixedList = listBoxSongs;
				guiListMixed.clear();
				guiListMixed.setItemsCount(0);
				guiListMixed.draw();
			}	

			/// <summary>
			/// Returns false only when the integrity check of a file whose format is not 1 fails,
			/// after showing an error; format 1 files skip the check. When AddItem throws, a
			/// message is shown, yet the counts on the media browser and filter bar are still
			/// refreshed and true is returned.
			/// </summary>
			private bool addItemQuickList(SongInfos si)
			{
				if(si.format == 1)
				{
					try
					{
						onTheFlyContent.AddItem(si.path);
					}
					catch
					{
						this.messageBox.ShowModal("Error","Unable to add file in quick list!\nPlease check the free memory\n on disk and try again", 
							MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);

					}
				
					mediaBrowser.SetNumSong(mediaBrowser.OTF_DriveNum, onTheFlyContent.nItems);
					filterBarForm.SetQuickListSong(onTheFlyContent.nItems);
				}
				else
				{
					if(ExtractInterface.CheckIntegrityOfFile(si) == false)
					{
						messageBox.ShowErrorLoadingFile(si.titolo);
						return false;
					}
					else
					{
						try
						{
							onTheFlyContent.AddItem(si.path);
						}
						catch
						{
							this.messageBox.ShowModal("Error","Unable to add file in quick list!\nPlease check the free memory\n on disk and try again", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);

						}
					
						mediaBrowser.SetNumSong(mediaBrowser.OTF_DriveNum, onTheFlyContent.nItems);
						filterBarForm.SetQuickListSong(onTheFlyContent.nItems);
					}
				}

				return true;
			}

			/// <summary>
			/// Always updates the count on the filter bar. The list is rebuilt, at its saved
			/// position, only when the form is visible and already showing the quick list.
			/// </summary>
			public void refreshQuickList()
			{				
				filterBarForm.SetQuickListSong(onTheFlyContent.nItems);

				if(isVisible())
				{
					if(songListMode == SONGLIST_MODE.ON_THE_FLY)
					{
						this.Build_ShowSongList(onTheFlyContent.nItems, onTheFlyContent.Actual, SONGLIST_MODE.ON_THE_FLY);
					}
				}
			}

			/// <summary>
			/// Item delegate of guiListSong, chosen by songListMode. Playlist and quick-list rows
			/// are PlayListItem objects resolved to SongInfos by path through playlistManager.
			/// Artist and genre rows are returned as stored, and folder rows come from the media
			/// browser by index. NONE yields null.
			/// </summary>
			protected object getSongAtIndex(int i)
			{
				if(songListMode == SONGLIST_MODE.SONG_OF_PLAYLIST)
				{
					PlayListItem pli = (PlayListItem)songList[i];
					SongInfos ei = playlistManager.getSongInfos( pli.path );
					return ei;
				}
				if(songListMode == SONGLIST_MODE.SONG_OF_INTERPRET || songListMode == SONGLIST_MODE.SONG_OF_GENRE)
				{
					return songList[i];
				}
				if(songListMode == SONGLIST_MODE.ON_THE_FLY)
				{
					PlayListItem plio = (PlayListItem)onTheFlyContent.Items[i];
					SongInfos eio = playlistManager.getSongInfos( plio.path );
					return eio;
				}
				if(songListMode == SONGLIST_MODE.FOLDERS)
				{
					return(mediaBrowser.FileInfoFromIndex(i, database.HasDbInfo ));
				}
				return null;
			}

			public object getInterpAtIndex(int i)
			{
				return database.GetInterpInfo(i);
			}

			/// <summary>
			/// Wraps a playlist's name and item count in an ItemGroup for the shared group cell.
			/// </summary>
			public object getPlaylistAtIndex(int i)
			{
				ItemGroup item = new ItemGroup();

				PlayList pl = playlistManager.getPlaylistAtIndex(i);
				item.name = pl.Name;
				item.count = pl.Items.Count;
				return item;
			}

			public object getMixedAtIndex(int i)
			{
				return mixedList[i];
			}

		#endregion
	
		#region GUI Events

			/// <summary>
			/// Clears the song list, sets n rows and returns n unchanged.
			/// </summary>
			public int AddItems2SongList(int n)
			{
				guiListSong.clear();
				guiListSong.setItemsCount( n );
				return n;
			}
        
			/// <summary>
			/// When n is zero or less, the count is left as clear() set it.
			/// </summary>
			public int AddEntry2MixList(int n)
			{
				guiListMixed.clear();
				if(n > 0)
				{
					guiListMixed.setItemsCount( n );
				}
				return n;
			}

			/// <summary>
			/// When the fast artist table is missing, the list keeps its previous rows.
			/// </summary>
			public void AddItemsInterp2List()
			{
				if(database.fastartistDB == null)
				{
					return;
				}

				guiListInterp.clear();
				guiListInterp.setItemsCount( database.fastartistDB.Length );
			}
       
			public void AddItemsPlaylist2List()
			{
				guiListPlaylist.clear();
				guiListPlaylist.setItemsCount(playlistManager.getPlaylistCount());
			}
        
		#endregion

		#region Combo Controller

			/// <summary>
			/// INFOS always counts as focused; GENRE, and any list without focus, give false.
			/// </summary>
			public bool library_hasFocus()
			{
				switch(activeWin)
				{
					case FUNCTION_AREA.SONGLIST:
						if(guiListSong.hasFocus())
						{
							return(true);
						}
						break;

					case FUNCTION_AREA.INTERPRET:
						if(guiListInterp.hasFocus())
						{
							return(true);
						}
						break;

					case FUNCTION_AREA.PLAYLIST:
						if(guiListPlaylist.hasFocus())
						{
							return(true);
						}
						break;

					case FUNCTION_AREA.ALL_TYPE_ENTRY:				
						if(guiListMixed.hasFocus())
						{
							return(true);
						}
						break;

					case FUNCTION_AREA.INFOS:
						return(true);
				}

				return(false);
			}

			public void library_SetFocus()
			{
				switch(activeWin)
				{
					case FUNCTION_AREA.SONGLIST:
						guiListSong.setFocus();
						break;

					case FUNCTION_AREA.INTERPRET:
						guiListInterp.setFocus();
						break;

					case FUNCTION_AREA.PLAYLIST:
						guiListPlaylist.setFocus();
						break;

					case FUNCTION_AREA.ALL_TYPE_ENTRY:
						guiListMixed.setFocus();
						break;
				}

			}

			/// <summary>
			/// True for every area except the playlist list, where it is true only in
			/// SONG_OF_PLAYLIST mode.
			/// </summary>
			public bool isSearchList
			{
				get
				{
					if(activeWin == FUNCTION_AREA.INTERPRET)
					{
						return true;				
					}
					if(activeWin == FUNCTION_AREA.GENRE)
					{
						return true;				
					}
					if(activeWin == FUNCTION_AREA.ALL_TYPE_ENTRY)
					{
						return true;				
					}
					if(activeWin == FUNCTION_AREA.PLAYLIST)
					{
						return songListMode == SONGLIST_MODE.SONG_OF_PLAYLIST;
					}
					if(activeWin == FUNCTION_AREA.INFOS)
					{
						return true;
					}
					if(activeWin == FUNCTION_AREA.SONGLIST)
					{
						return true;		
					}
					return false;
				}
			}

			/// <summary>
			/// Moves the cursor by |n| rows, capped at 5 per call, forward for positive n and back
			/// for negative n. For example, n = -8 moves back 5 and n = 0 does nothing.
			/// </summary>
			public void scrollList(int n, GUI.GUICursorList list)
			{
				for(int c = 0; c < System.Math.Abs(n) && c < 5; c++)
				{
					if(n > 0)
					{
						list.moveCursorFrw();
					}
					else
					{
						list.moveCursorBkw();
					}
				}
			}

			/// <summary>
			/// Each of these scrolls only when its list is the active area, so a call for another
			/// list is ignored.
			/// </summary>
			public void ScrollInterprList(int n)
			{
				if(activeWin != FUNCTION_AREA.INTERPRET)
				{
					return;
				}
				scrollList(n, guiListInterp);
			}

			public void ScrollMixedList(int n)
			{
				if(activeWin != FUNCTION_AREA.ALL_TYPE_ENTRY)
				{
					return;
				}
				scrollList(n, guiListMixed);
			}

        
			public void ScrollPlaylistList(int n)
			{
				if(activeWin != FUNCTION_AREA.PLAYLIST)
				{
					return;
				}
				scrollList(n, guiListPlaylist);
			}
        
			public void ScrollSongList(int n)
			{
				if(activeWin != FUNCTION_AREA.SONGLIST)
				{
					return;
				}
				scrollList(n, guiListSong);
			}

            
			/// <summary>
			/// Does nothing while the form is hidden. Every list becomes 364 high at y 107, and the
			/// background becomes 591 by 413 at y 67; the sub-forms follow. With redrawList set,
			/// the active list is scrolled back to its selection and focused, so the selected row
			/// is in view at the new height.
			/// </summary>
			public void library_setFullScreen(Boolean redrawList)
			{				
				if(visible == false)
				{
					return;
				}            

				foreach(GUI.GUICursorList list in guiListContainer)
				{
					list.setSize( W_LISTS, hListsFull);
					list.setPos(xLists, yListFull);
				}

				backgroundLists.setSize(591, 413);				
				backgroundLists.setPos(xLists, ySourcesHigh);
				backgroundLists.draw();

				filterBarForm.setFullScreen();
				headerListForm.setFullScreen();
				infoForm.setFullScreen();
				folderInfo.setFullScreen();

				backgroundLists.draw();

				
				if(redrawList == true)
				{
					GUI.GUICursorList list = getGUIListActive();
					if(list != null)
					{
						list.scrollToItem( list.getSelectedItemIndex() );
						list.setFocus();
					}
				}
			}
        
			/// <summary>
			/// Mirror of library_setFullScreen: the lists return to 196 high at y 281, and the
			/// background to 591 by 239 at y 241. Here the active list is re-scrolled before the
			/// header form switches size.
			/// </summary>
			public void library_setHalfScreen(Boolean redrawList)
			{
				if(visible == false)
				{
					return;
				}

				foreach(GUI.GUICursorList list in guiListContainer)
				{
					list.setSize(W_LISTS, hListsHalf);
					list.setPos(xLists, yListHalf);
				}

				backgroundLists.setSize(591, 239);				
				backgroundLists.setPos(xLists, ySourcesLow);
				backgroundLists.draw();

				filterBarForm.setHalfScreen();									
				
				infoForm.setHalfScreen();
				folderInfo.setHalfScreen();
				if(redrawList == true)
				{
					GUI.GUICursorList list = getGUIListActive();
					if(list != null)
					{
						list.scrollToItem( list.getSelectedItemIndex() );
						list.setFocus();
					}
				}

				headerListForm.setHalfScreen();

				backgroundLists.draw();
			}

			public PlayList getSelectedPlaylist()
			{
				return selectedPlaylist;
			}

			public void setSelectedPlaylist(PlayList pl)
			{
				selectedPlaylist = pl;
			}

		#endregion
		
		#region Search Event

			public bool isSearchActive()
			{
				return(searchForm.isVisible());
			}

		#endregion

        #region Quick Add

			/// <summary>
			/// Adds the selected file to the quick list. In the search results or an info panel any
			/// file is added; in the song list a file is added unless the quick list itself is
			/// shown. Directories, artists and other types are ignored. The enter LED flashes and
			/// the quick-list key stays highlighted only while the add runs.
			/// </summary>
			public virtual void addSelectedToQuick()
			{
				switch(activeWin)
				{
					case FUNCTION_AREA.ALL_TYPE_ENTRY:
					case FUNCTION_AREA.INFOS:
					{

						switch(selectedItem.type)
						{
							case EntryType.Directory:
							case EntryType.Artist:

								break;

							case EntryType.File:
								Program.panel.LedEnter = Rennoro.Panel.LED_MODE.FLASH;
								filterBarForm.SelectKey(FilterBarForm.KeyCode.ONTHEFLY, true);

								addItemQuickList(this.selectedItem);

								filterBarForm.SelectKey(FilterBarForm.KeyCode.ONTHEFLY, false);
								Program.panel.LedEnter = Rennoro.Panel.LED_MODE.OFF;
								break;

							default:
								break;
						}
						break;

					}

					case FUNCTION_AREA.SONGLIST:
					{
						switch(selectedItem.type)
						{
							case EntryType.File:
								
								// In quick-list mode the file is already in the quick list, so
								// nothing is added.
								if(songListMode != SONGLIST_MODE.ON_THE_FLY)
								{
									Program.panel.LedEnter = Rennoro.Panel.LED_MODE.FLASH;
									filterBarForm.SelectKey(FilterBarForm.KeyCode.ONTHEFLY, true);

									addItemQuickList(this.selectedItem);

									filterBarForm.SelectKey(FilterBarForm.KeyCode.ONTHEFLY, false);
									Program.panel.LedEnter = Rennoro.Panel.LED_MODE.OFF;
								}
								
								return;

							case EntryType.Directory:
								break;

							default:
								return;
						}
						break;

					}
				}

				return;
			}
	
		#endregion

		#region Button Enter/Esc

			/// <summary>
			/// Steps one level back from the current view. backButton_checkDisable then updates the
			/// back button for the view reached.
			/// </summary>
			private void LibraryListsManagement_ESC()
			{
				switch( activeWin )
				{
					
					/////////////////////////////////////////
					// Switch to subDirs items
					/////////////////////////////////////////
					case FUNCTION_AREA.SONGLIST:
						switch(songListMode)
						{
							case SONGLIST_MODE.FOLDERS:

								// Restore old status
								Program.position.Pop();
								Program.QuitFromSubdir();

								// The row count is the larger of the media browser's two folder
								// arrays; every folder rebuild in this class uses the same rule.
								Build_ShowSongList(
									System.Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
									Program.position.Actual,
									SONGLIST_MODE.FOLDERS                                
									);

								SetHeaderListWithPath(Program.ActualPath);
								// The warning button replaces the info button when the folder has
								// more than 1000 entries or Program.fuoridb is set. The same rule
								// recurs wherever a folder list is shown.
								if( mediaBrowser.actualPathContent.Length > 1000 || Program.fuoridb == true)
								{
									this.headerListForm.ShowWarningButton();
								}
								else
								{
									this.headerListForm.ShowInfoButton();
								}
								break;

							case SONGLIST_MODE.SONG_OF_INTERPRET:

								// An artist view opened from search results goes back to the
								// results at mixedIndex; otherwise it goes back to the artist list
								// at interpIndex. Clearing ViewingInterpDetails makes the next
								// opening save a fresh return position.
								if(isFromSearch)
								{
									Build_ShowMixedList(mixedIndex);
								}
								else
								{
									Build_ShowInterpList(interpIndex);
								}
								ViewingInterpDetails = false;
								break;

							// Genre views follow the same rule and share the same flag.
							case SONGLIST_MODE.SONG_OF_GENRE:

								if(isFromSearch)
								{
									Build_ShowMixedList(mixedIndex);
								}
								else
								{
									Build_ShowInterpList(interpIndex);
								}
								ViewingInterpDetails = false;
								break;

							case SONGLIST_MODE.SONG_OF_PLAYLIST:

								Build_ShowPlaylistsList(playlistIndex);
								ViewingPlaylistDetails = false;
								break;
						}
						break;

					/////////////////////////////////////////
					// Switch to music
					/////////////////////////////////////////
					case FUNCTION_AREA.INFOS:
						// Leaving an info panel restores the area and header text saved when the
						// panel opened.
						this.activeWin = prevActiveWin;
						this.rebuildList();

						SetHeaderListText(prevListHeader);
						break;
				}

				this.backButton_checkDisable();

			}

			/// <summary>
			/// Opens the selected entry of the active view. File entries and the INFOS area have no
			/// effect here beyond the back-button update.
			/// </summary>
			public virtual void LibraryListsManagement_ENTER()
			{
				switch(this.activeWin)
				{
					/////////////////////////////////////////
					// Switch to songs from playlist
					/////////////////////////////////////////
					case FUNCTION_AREA.PLAYLIST:

						if(selectedPlaylist != null)
						{
							this.ShowPlaylistContents(selectedPlaylist);
							SetHeaderListText(string.Format("Contents of :\"{0}\"", selectedPlaylist.Name));
						}

						this.headerListForm.HideInfo_Warning_Button();
						this.headerListForm.HideInfo_Warning_Button();

						break;

					/////////////////////////////////////////
					// Switch to songs of interpret
					/////////////////////////////////////////
					case FUNCTION_AREA.INTERPRET:
  
						// Artist songs are opened only when the database is available.
						// isFromSearch is cleared so ESC returns to the artist list.
						if(this.database.isAvailable)
						{
							isFromSearch = false;
							this.ShowFilterModeInterpret(this.selectedItem.interprete);

							string m;

							// A null, empty or single-space artist name is shown as <no artist>.
							// The header also gets the Midi/MP3 counts of the songs just loaded.
							if(this.selectedItem.interprete != " " &&
								this.selectedItem.interprete != "" &&
								this.selectedItem.interprete != null)
							{
								m = this.selectedItem.interprete;
							}
							else
							{
								m = "<no artist>";
							}

							SetHeaderListText(string.Format("Artist:\"{0}\": {1}",
								m, 	
								this.formatSongInFolder(this.songList)));

							this.headerListForm.HideInfo_Warning_Button();
							this.headerListForm.HideInfo_Warning_Button();
						}
						break;

					case FUNCTION_AREA.ALL_TYPE_ENTRY:
						switch(this.selectedItem.type)
						{
							/////////////////////////////////////////
							// Switch to music
							/////////////////////////////////////////
							case EntryType.File:
								break;

							/////////////////////////////////////////
							// Switch to subDirs items
							/////////////////////////////////////////
							case EntryType.Directory:
								
								// A folder in search results starts a fresh navigation: the search
								// form is hidden, the saved position stack is cleared, and the
								// folder opens at its first row.
								isFromSearch = false;
								this.hideSearchForm();
								Program.position.Clear();
								Program.GoIntoSubDir(this.selectedItem.path, true);

								Build_ShowSongList(
									System.Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
									new ListIndex(),
									SONGLIST_MODE.FOLDERS);

								SetHeaderListWithPath(Program.ActualPath);
								
								if( mediaBrowser.actualPathContent.Length > 1000 ||  Program.fuoridb == true)
								{
									this.headerListForm.ShowWarningButton();
								}
								else
								{
									this.headerListForm.ShowInfoButton();
								}

								break;

							/////////////////////////////////////////
							// Switch to songs of interpret
							/////////////////////////////////////////
							case EntryType.Artist:
								// Artist and genre entries in search results set isFromSearch, so
								// ESC goes back to the results.
								isFromSearch = true;

								this.ShowFilterModeInterpret(this.selectedItem.interprete);

								this.headerListForm.HideInfo_Warning_Button();
								this.headerListForm.HideInfo_Warning_Button();
								break;

							/////////////////////////////////////////
							// Switch to songs of genre
							/////////////////////////////////////////
							case EntryType.Genre:
								isFromSearch = true;

								this.ShowFilterModeGenre(this.selectedItem.genere);

								this.headerListForm.HideInfo_Warning_Button();
								this.headerListForm.HideInfo_Warning_Button();
								break;
						}
						break;
					/////////////////////////////////////////
					// Switch to subDirs of folder
					/////////////////////////////////////////
					case FUNCTION_AREA.SONGLIST:
      
						switch(this.selectedItem.type)
						{
							case EntryType.File:
								break;


							// Unlike the search-result branch, Program.position is not cleared
							// here, so the saved parent positions stay available to ESC.
							case EntryType.Directory:

								this.hideSearchForm();
								Program.GoIntoSubDir( this.selectedItem.path, true);

								Build_ShowSongList(
									System.Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
									new ListIndex(),
									SONGLIST_MODE.FOLDERS
									);

								SetHeaderListWithPath(Program.ActualPath);

								break;
						}

						break;
				}

				this.backButton_checkDisable();
			}
        
			/// <summary>
			/// Returns true when the search form is opened and false when it is closed. On closing,
			/// the form rebuilds its components if it is visible.
			/// </summary>
			public virtual bool toggleSearchForm()
			{
				if(searchForm.isVisible() == false)
				{
					showSearchForm();
					return true;
				}
				else
				{
					hideSearchForm();
					if(this.isVisible())
					{
						this.showComponents();
					}
					return false;
				}
			}

			/// <summary>
			/// The dispose delegate is set again each time, because newButton_OnMouseDown reuses
			/// the same form for playlist names with another delegate.
			/// </summary>
			public void showSearchForm()
			{
				guiListSong.clear();

				searchForm.setTitleString("SEARCH:");
				searchForm.setSearchString("");
				searchForm.setDisposeDelegate(new KeyboardDisposeDelegate(doSearchOp));
				searchForm.Show();
			}

			/// <summary>
			/// dir and path are read by applyFilterToList and passed to database.Cerca, which
			/// restricts the search to this folder.
			/// </summary>
			public void showDirSearchForm(string nome, string path)
			{
				guiListSong.clear();

				searchForm.setTitleString("SEARCH IN '"  + nome + "':");
				searchForm.dir = true;
				searchForm.path = path;
				searchForm.setSearchString("");
				searchForm.setDisposeDelegate(new KeyboardDisposeDelegate(doSearchOp));
				searchForm.Show();

			}

			/// <summary>
			/// Opens with s already typed. The half-search flag makes applyFilterToList minimise
			/// its wait indicator.
			/// </summary>
			public void showHalfSearchForm(string s)
			{
				guiListSong.clear();

				searchForm.setTitleString("SEARCH:");
				searchForm.setHalfSearch();
				searchForm.setSearchString(s);
				searchForm.setDisposeDelegate(new KeyboardDisposeDelegate(doSearchOp));
				searchForm.Show();
			}

			public void hideSearchForm()
			{
				searchForm.Hide();
			}

			/// <summary>
			/// The song shop's songs whose field ("search", "interpreter" or "genre") matches text.
			/// The shop's search page is not named in this version, so no search is sent and the
			/// list is empty.
			/// </summary>
			public ArrayList searchOnSongservice(string text, string field)
			{
				return new ArrayList();
			}

			/// <summary>
			/// Dispose callback of the search keyboard. On OK with non-empty text, the text is kept
			/// in searchString and searched. The results are shown from the top when the form is
			/// visible; otherwise Program.openSearchResults is asked to show them. OK with empty
			/// text does nothing, and cancel closes the search.
			/// </summary>
			protected virtual void doSearchOp(bool ok)
			{
				if(ok)
				{
					if(searchForm.getSearchString() != "")
					{
						this.searchString = searchForm.getSearchString();
						this.applyFilterToList(this.searchString);

						if(this.isVisible())
						{
							Build_ShowMixedList(new ListIndex());
							// The KADD2ONTHEFLY button is disabled while nothing plays, and it is
							// relabelled EDIT in either case.
							if(engine.isPlaying == false)
							{
								Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DISABLED);
							}

							
							Program.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT");
						}
						else
						{
							Program.openSearchResults();
						}
					}
				}
				else
				{
					Program.closeSearch();
				}
			}

			/// <summary>
			/// Blocks the calling thread. It waits up to 10 x 500 ms = 5 seconds for the database
			/// to finish building, then searches whether or not building has finished. Results fill
			/// mixedList by reference, capped by the 100 passed to Cerca, with the artist flag set
			/// when the artist list is active. Cerca's return value becomes fileString for the
			/// header.
			/// </summary>
			public virtual void applyFilterToList(string filter)
			{
				if(searchForm.half == true)
				{
					Program.halfActivityIndicator.minimize();
				}
				Program.halfActivityIndicator.setTitle("PLEASE WAIT...");
				Program.halfActivityIndicator.Show();

				// Wait the total init of database

				int count = 0;
				while(database.isBuilding == true && count < 10)
				{
					System.Threading.Thread.Sleep(500);
					count++;
				}

				// The view is emptied first, so the list shows no rows while Cerca rewrites
				// mixedList.
				this.InitializeMixedList(this.mixedList);
				fileString = database.Cerca(
					filter, 
					ref this.mixedList, 
					100, 
					activeWin == FUNCTION_AREA.INTERPRET,
					false,
					searchForm.dir,
					searchForm.path);

				Program.halfActivityIndicator.Hide();

				// TooMuchItems is read after the search and reported as an incomplete search.
				if(database.TooMuchItems == true)
				{
					this.messageBox.ShowModal(
						"Search Incomplete", 
						"Too much items found. Refine your search", 
						MessageBoxForm.Mode.OK, 
						MessageBoxForm.Icon.INFO);
				}
				this.hideSearchForm();
			}

			/// <summary>
			/// Deletes the selection after a modal YES/NO box. ShowModal returns once the box is
			/// answered, and messageBox.result holds the answer.
			/// </summary>
			public void LibraryListsManagement_DELETE()
			{
				string message;

				switch(activeWin)
				{
					/////////////////////////////////////////
					// Delte Playlist
					/////////////////////////////////////////
					case FUNCTION_AREA.PLAYLIST:
						if(selectedPlaylist == null)
						{
							break;
						}
						message = Program.translate("Do you want to delete the playlist") + "\n" + 
							"\"" + selectedPlaylist.Name + "\"?";

						this.messageBox.ShowModal(
							"Delete Playlist", 
							message,
							MessageBoxForm.Mode.YESNO,
							MessageBoxForm.Icon.INFO);

						if(this.messageBox.result == false)
						{
							break;
						}

						// The playlist is deleted by its saved index, then the selection moves one
						// row up unless it is already the first. Deleting index 3 selects 2;
						// deleting index 0 keeps 0, which is now the next playlist.
						playlistManager.deletePlaylistAtIndex(playlistIndex.selected);


						// Select a new item
						selectedPlaylist = null;
						if(playlistIndex.selected > 0)
						{
							--playlistIndex.selected;
						}
						
						selectedPlaylist = playlistManager.getPlaylistAtIndex(playlistIndex.selected);
						this.Build_ShowPlaylistsList(this.playlistIndex);
                       
						break;

					/////////////////////////////////////////
					// Delte File / Directory
					/////////////////////////////////////////
					case FUNCTION_AREA.SONGLIST:
					case FUNCTION_AREA.ALL_TYPE_ENTRY:

						switch(this.selectedItem.type)
						{

							/////////////////////////////////////////
							// Remove item in quick list
							/////////////////////////////////////////
							case EntryType.File:

								// In the quick list a file is removed without confirmation.
								// deleteItem takes no index; in this mode SelectLibraryItem keeps
								// onTheFlyContent.selectedItem and Actual current.
								if(songListMode == SONGLIST_MODE.ON_THE_FLY)
								{
									if(onTheFlyContent.nItems > 0)
									{
										Program.activityIndicator.Show();
										try
										{
											onTheFlyContent.deleteItem();
											Build_ShowSongList(
												onTheFlyContent.nItems, 
												onTheFlyContent.Actual, 
												SONGLIST_MODE.ON_THE_FLY);

											mediaBrowser.SetNumSong(mediaBrowser.OTF_DriveNum, onTheFlyContent.nItems);
											filterBarForm.SetQuickListSong(onTheFlyContent.nItems);

											Program.activityIndicator.Hide();
										}
										catch
										{
											Program.activityIndicator.Hide();
											showDeleteErrorMessage();
										}
									}
									break;
								}

								// Songs inside a playlist are not deleted from here.
								if(songListMode == SONGLIST_MODE.SONG_OF_PLAYLIST)
								{
									break;
								}

								message = Program.translate("Do you want to delete")+ "\n" + 
									"\"" + Path.GetFileName(this.selectedItem.path) + "\"?";

								this.messageBox.ShowModal(
									"Delete File", 
									message,
									MessageBoxForm.Mode.YESNO,
									MessageBoxForm.Icon.INFO);

								if(this.messageBox.result == false)
								{
									break;
								}

								Program.activityIndicator.Show();

								try
								{
									// After the file is removed from the database, the view of the
									// current mode is rebuilt. Folders are rescanned at the saved
									// position, artist and genre views rerun their last filter,
									// and search results (NONE) rerun the last search.
									database.DeleteSingleFile(this.selectedItem.path);
				
									if (this.songListMode == SONGLIST_MODE.FOLDERS)
									{
										Program.rescanFolder(Program.ActualPath, false);
                              
										Build_ShowSongList(
											System.Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
											Program.position.Actual,
											SONGLIST_MODE.FOLDERS
											);

									}
									else if (this.songListMode == SONGLIST_MODE.SONG_OF_INTERPRET)
									{
										ShowFilterModeInterpret(this.lastInterpFilteredParameters.filter);
									}
									else if (this.songListMode == SONGLIST_MODE.SONG_OF_GENRE)
									{
										ShowFilterModeGenre(this.lastGenreFilteredParameters.filter);

									}
									else if (this.songListMode == SONGLIST_MODE.NONE)
									{
										this.applyFilterToList(searchString);
										if(this.isVisible())
										{
											Build_ShowMixedList(new ListIndex());
										}
										else
										{
											Program.openSearchResults();
										}

									}
									Program.activityIndicator.Hide();
								}
								catch
								{
									Program.activityIndicator.Hide();
									showDeleteErrorMessage();
								}

								break;

							/////////////////////////////////////////
							// Remove all song in folder
							/////////////////////////////////////////
							case EntryType.Directory:
						
								message = Program.translate(
									"Do you want to delete all the song of") + " \n" + 
									"\"" + Program.getPathToShow(this.selectedItem.path) + "\"?";


								this.messageBox.ShowModal(
									"Delete Directory", 
									message,
									MessageBoxForm.Mode.YESNO,
									MessageBoxForm.Icon.INFO);

								if(this.messageBox.result == false)
								{
									break;
								}

								Program.activityIndicator.Show();

								try
								{
									bool ret;
									// A false result from RemoveDirectory is reported only after
									// the folder has been rescanned and redrawn.
									ret = database.RemoveDirectory( this.selectedItem.path );

									Program.rescanFolder(Program.ActualPath, false);
							
									Build_ShowSongList(
										System.Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
										Program.position.Actual,
										SONGLIST_MODE.FOLDERS
										);

									Program.activityIndicator.Hide();

									if(ret == false)
									{
										showDeleteErrorMessage();
									}
								}

								catch
								{
									Program.activityIndicator.Hide();
									showDeleteErrorMessage();
								}
								break;
						}
						break;
				}
			}

			private void showDeleteErrorMessage()
			{
				this.messageBox.ShowModal(
					"Delete File",
					"Error during deleting file,\nplease try again.", 
					MessageBoxForm.Mode.OK, 
					MessageBoxForm.Icon.ERROR);
			}

		#endregion

		#region Play-List Controller

			/// <summary>
			/// Sleeps 100 ms on the calling thread. The filter-key handlers call it after
			/// highlighting a key and before building a list.
			/// </summary>
			public void WaitRedraw() 
			{
				System.Threading.Thread.Sleep(100);
			}

			// Show extended playlist contents
        
			public void ShowPlaylistContents(PlayList pl)
			{
				// On the first opening, the position to return to is saved in playlistIndex and
				// the contents start at the top. While the contents are already open, the last
				// content position is kept. The playlist's items are then copied into songList as
				// PlayListItem rows.
				if(ViewingPlaylistDetails == false)
				{
					// Not prim selection// making stuff
					this.playlistIndex = this.lastPos;

					this.lastPlaylistContentParameters.pos.first = 0;
					this.lastPlaylistContentParameters.pos.selected = 0;
				}

				songList.Clear();
				foreach(PlayListItem pli in pl.Items)
				{
					songList.Add(pli);
				}

				InitializeSongsList(songList);
				Build_ShowSongList(
					songList.Count,
					lastPlaylistContentParameters.pos,
					SONGLIST_MODE.SONG_OF_PLAYLIST
					);                            

				ViewingPlaylistDetails = true;

				// The playlist name is kept as the filter of the last contents view.
				lastPlaylistContentParameters.filter = pl.Name;
			}

			/// <summary>
			/// Show the songs of an artist
			/// </summary>
			/// <param name="s">Artist name</param>
			public void ShowFilterModeInterpret(string s)
			{
            
				// The return position goes to mixedIndex or interpIndex depending on isFromSearch,
				// matching where ESC returns. The database call then replaces songList's rows with
				// up to 100 songs of the artist.
				if(ViewingInterpDetails == false)
				{
					// Not prim selection// making stuff

					if(isFromSearch)
					{
						this.mixedIndex = this.lastPos;
					}
					else
					{
						this.interpIndex = this.lastPos;
					}

					this.lastInterpFilteredParameters.pos.first = 0;
					this.lastInterpFilteredParameters.pos.selected = 0;

				}

				database.GetSongInterpFilter(s, ref songList, 100);

				InitializeSongsList(songList);
				Build_ShowSongList(
					songList.Count,
					lastInterpFilteredParameters.pos,
					SONGLIST_MODE.SONG_OF_INTERPRET
					);                                               

				ViewingInterpDetails = true;

				lastInterpFilteredParameters.filter = s;

			}

			public void ShowFilterModeGenre(string s)
			{
            
				// Shares ViewingInterpDetails with the artist view and saves the return position
				// in mixedIndex, as ENTER opens genre views from search results.
				if(ViewingInterpDetails == false)
				{
					// Not prim selection// making stuff

					this.mixedIndex = this.lastPos;

					this.lastGenreFilteredParameters.pos.first = 0;
					this.lastGenreFilteredParameters.pos.selected = 0;

				}

				database.GetSongGenreFilter(s, ref songList, 100);

				InitializeSongsList(songList);
				Build_ShowSongList(
					songList.Count,
					lastGenreFilteredParameters.pos,
					SONGLIST_MODE.SONG_OF_GENRE
					);                                               

				ViewingInterpDetails = true;

				lastGenreFilteredParameters.filter = s;
			}

			/// <summary>
			/// Puts an edited song back into the list on show, matched by path. In artist and genre
			/// views the scan stops at the first PlayListItem row. Lists under 400 rows are
			/// re-sorted after clearing the media browser cache: by title only for artist and genre
			/// views, by SongInfoComparer for search results. Larger lists keep their order.
			/// Folders under 10000 entries are rescanned and re-sorted. Playlist and quick-list
			/// rows are resolved by path on each read, so they need nothing.
			/// </summary>
			public void changeSongInfoList(SongInfos s)
			{
				switch(this.songListMode)
				{
					case SONGLIST_MODE.SONG_OF_INTERPRET:
					case SONGLIST_MODE.SONG_OF_GENRE:
						for(int c = 0; c < this.songList.Count; c++)
						{
							if(this.songList[c].GetType() == typeof(PlayListItem ))
							{
								break;
							}
                    
							if(((SongInfos)this.songList[c]).type == EntryType.File)
							{
								if(((SongInfos)this.songList[c]).path.Equals(s.path))
								{
									this.songList[c] = s;
									if(this.songList.Count < 400)
									{
										mediaBrowser.clearCache();
										IComparer popo1 = new Database.OnlySongTitleComparer();
										this.songList.Sort(popo1);
                                		popo1 = null;
                                    	
									}
									break;
								}
							}
						}
						break;

					case SONGLIST_MODE.NONE:
						for(int c = 0; c < this.mixedList.Count; c++)
						{
							if(((SongInfos)this.mixedList[c]).type == EntryType.File)
							{
								if(((SongInfos)this.mixedList[c]).path.Equals(s.path))
								{
									this.mixedList[c] = s;
									if(this.mixedList.Count < 400)
									{
										mediaBrowser.clearCache();
										IComparer popo1 = new Database.SongInfoComparer();
										this.mixedList.Sort(popo1);
                                    	popo1 = null;
                                    	
									}
									break;
								}
							}
						}
						break;

					case SONGLIST_MODE.FOLDERS:

						if(mediaBrowser.vetActualFolder != null && mediaBrowser.vetActualFolder.Length < 10000)
						{
							mediaBrowser.clearCache();
							mediaBrowser.modified  = true;
							mediaBrowser.ScanActualFolder(Program.ActualPath, false);
							Program.orderSongInFolder(true);
						}
						break;

					case SONGLIST_MODE.SONG_OF_PLAYLIST:
						break;

					case SONGLIST_MODE.ON_THE_FLY:
						break;

				}
			}


			/// <summary>
			/// Only the folder panel's title label triggers this. Its keyboard opens with the
			/// current title already typed in.
			/// </summary>
			private void gText_OnMouseDown(object sender, int x, int y)
			{
				if(sender == (object)folderInfo.labTitle_val)
				{

					folderInfo.keybForm.setSearchString(folderInfo.labTitle_val.getText());
					folderInfo.keybForm.Show();

				}
			}


		#endregion 

        #region Scrolling
        
			/// <summary>
			/// Resolves the active list's selected row through getSongAtIndex, so the result
			/// follows songListMode. Returns null when no list is active.
			/// </summary>
			public object getCurrentSelectedItem()
			{
				GUI.GUICursorList list = getGUIListActive();
				if(list != null)
				{
					int n = list.getSelectedItemIndex();
					return getSongAtIndex(n);
				}
				return null;
			}

			/// <summary>
			/// Returns the first visible and selected row of the active list, or a fresh ListIndex
			/// when there is none.
			/// </summary>
			public ListIndex getSelectedRow()
			{
				ListIndex position = new ListIndex();

				GUI.GUICursorList list = getGUIListActive();
				if(list != null)
				{
					
					position.first = list.getFirstVisibleIndex();
					position.selected = list.getSelectedItemIndex();
				}
				return position;
			}

		#endregion
        
		#region Controller Model Button Events

			/// <summary>
			/// Handles the filter bar keys. Afterwards, on the main form, it sets the KADD2ONTHEFLY
			/// button: in a playlist view it is titled EDIT PLAYLIST and enabled only when
			/// playlists exist. Elsewhere it is titled EDIT and disabled when nothing plays.
			/// </summary>
			public virtual void filterBarForm_KeyHit(object sender, virtualKeybEventArgs e)
			{
				PanelTouch.virtualKey virtualKey = e.Code;		

				switch(virtualKey)
				{
					/////////////////////////////////////////
					// Build list with subfolders
					/////////////////////////////////////////
					case PanelTouch.virtualKey.KFOLDERS:
                
						// Leaving the quick-list drive returns to the drive last picked on the
						// source bar and rescans its current folder before the folder list is
						// built.
						if(this.mediaBrowser.driveType == DriveType.OnTheFly)
						{
							Program.SelectNewMedia(this.prevDriverType);
							this.mediaBrowser.ScanActualFolder(Program.ActualPath, false);
						}

						this.filterBarForm.AllFilterModeOff();
						filterBarForm.SelectKey(FilterBarForm.KeyCode.FOLDER, true);

						this.WaitRedraw();

						Build_ShowSongList(
							System.Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
							Program.position.Actual,
							SONGLIST_MODE.FOLDERS
							);

						SetHeaderListWithPath(Program.ActualPath);

						this.hideSearchForm();
						this.isFromSearch = false;
						break;

					/////////////////////////////////////////
					// Build list with active filter
					/////////////////////////////////////////
					case PanelTouch.virtualKey.KTITLE:
						break;

					/////////////////////////////////////////
					// Build list with author
					/////////////////////////////////////////
					case PanelTouch.virtualKey.KINTERP:

						this.filterBarForm.AllFilterModeOff();
						filterBarForm.SelectKey(FilterBarForm.KeyCode.ARTIST, true);

						this.WaitRedraw();
                
						// Work on arraylist
                
						if(ViewingInterpDetails == false)
						{
							// With no artist view open, the artist list is shown at its saved
							// position.
							Build_ShowInterpList(interpIndex);
							this.hideSearchForm();
                    	}
						else
						{
							// When an artist view was open, the last artist filter is put back
							// into selectedItem, and ENTER reopens that artist's songs.
							this.selectedItem.interprete = this.lastInterpFilteredParameters.filter;
							activeWin = FUNCTION_AREA.INTERPRET;

							this.LibraryListsManagement_ENTER();

						}

						this.isFromSearch = false;
						break;
                
					/////////////////////////////////////////
					// Show quick list
					/////////////////////////////////////////
					case PanelTouch.virtualKey.KSEL_OTF:

						// The quick list is selected as a drive of its own and opened at its saved
						// position.
						Program.SelectNewMedia(this.mediaBrowser.OTF_DriveNum);
						Build_ShowSongList(
							onTheFlyContent.nItems,
							onTheFlyContent.Actual,
							SONGLIST_MODE.ON_THE_FLY);

						SetHeaderListText("Quick List");
						break;

					/////////////////////////////////////////
					// Build list with playlist
					/////////////////////////////////////////
					case PanelTouch.virtualKey.KPLIST:

						Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);             
					
						filterBarForm.AllFilterModeOff();
						filterBarForm.SelectKey(FilterBarForm.KeyCode.PLAYLIST, true);

						this.WaitRedraw();

						// selectedPlaylist is refreshed from the saved index only while that index
						// is in range.
						if(	playlistIndex.selected < playlistManager.getPlaylistCount())
						{
							selectedPlaylist = playlistManager.getPlaylistAtIndex(playlistIndex.selected);
						}

						this.hideSearchForm();

						// Pressing the key inside a playlist's contents, or with no contents open,
						// shows the playlist list. From any other view it reopens the contents of
						// selectedPlaylist through ENTER.
						if(ViewingPlaylistDetails == false || 
							songListMode == SONGLIST_MODE.SONG_OF_PLAYLIST)
						{
							Build_ShowPlaylistsList(playlistIndex);
							this.isFromSearch = false;
						}
						else
						{
							activeWin = FUNCTION_AREA.PLAYLIST;
							this.LibraryListsManagement_ENTER();
						}

						break;

					/////////////////////////////////////////
					// Switch to copy form
					/////////////////////////////////////////
					case PanelTouch.virtualKey.KSELECT:
				
						// A playing song needs confirmation before the copy form stops it; a
						// paused song is stopped without asking.
						if(engine.isPlaying && engine.isPause == false)
						{
							this.messageBox.ShowModal(
								"SELECT MODE",
								"The selection will stop the song.\n" + 
								" Do you want to proceed?",
								MessageBoxForm.Mode.YESNO,
								MessageBoxForm.Icon.INFO);

							if(this.messageBox.result == true)
							{
								engine.DoStop();

								Program.HideMainForm();
								Program.showCopyForm();
							}
						}
						else if(engine.isPlaying && engine.isPause == true)
						{
							engine.DoStop();
							
							Program.HideMainForm();
							Program.showCopyForm();
						}
						else
						{
							Program.HideMainForm();
							Program.showCopyForm();

							this.headerListForm.HideInfo_Warning_Button();
							this.headerListForm.HideInfo_Warning_Button();
						}
					
						break;
				}

				if(this.isMainForm)
				{
					if(this.isPlaylistWindowActive())
					{
						if(playlistManager.getPlaylistCount() > 0)
						{
							Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);             
						}
						else
						{
							Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DISABLED);             
						}

						Program.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY,"EDIT\nPLAYLIST");
					}
					else
					{
						if(engine.isPlaying == false)
						{
							Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DISABLED);  
						}

						Program.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT");
					}
				}
			}

			/// <summary>
			/// Dispatches by focus. The called method also checks activeWin, so a focused list that
			/// is not the active area does not scroll.
			/// </summary>
			public void scrollCurrentList(int value)
			{            
				if(guiListSong.hasFocus())
				{
					ScrollSongList(value);
					return;
				}
				else if(guiListInterp.hasFocus())
				{
					ScrollInterprList(value);
					return;
				}  
				else if(guiListMixed.hasFocus())
				{
					ScrollMixedList(value);
					return;
				}
				else if(guiListPlaylist.hasFocus())
				{
					ScrollPlaylistList(value);
				}
			}

			/// <summary>
			/// Selects the last row of the focused list and leaves an empty list alone. A song list
			/// of 1000 rows or more first calls Program.orderAllSongInFolder.
			/// </summary>
			public void scrollToEnd()
			{
				int itemCount = 0;
				if(guiListSong.hasFocus())
				{
					itemCount = guiListSong.getItemsCount();
					if(itemCount>0)
					{
						if(itemCount >= 1000)
						{
							Program.orderAllSongInFolder();
						}
						guiListSong.scrollToItem(itemCount-1);
						guiListSong.selectItemByIndex(itemCount-1);
						return;
					}
				}
				else if(guiListInterp.hasFocus())
				{
					itemCount = guiListInterp.getItemsCount();
					if(itemCount>0)
					{
						guiListInterp.scrollToItem(itemCount-1);
						guiListInterp.selectItemByIndex(itemCount-1);
						return;
					}                
				}         
				else if(guiListMixed.hasFocus())
				{
					itemCount = guiListMixed.getItemsCount();
					if(itemCount>0)
					{
						guiListMixed.scrollToItem(itemCount-1);
						guiListMixed.selectItemByIndex(itemCount-1);
						return;
					}           
				}
				else if(guiListPlaylist.hasFocus())
				{
					itemCount = guiListPlaylist.getItemsCount();
					if(itemCount>0)
					{
						guiListPlaylist.scrollToItem(itemCount-1);
						guiListPlaylist.selectItemByIndex(itemCount-1);
						return;
					}
				} 
           
			}

			/// <summary>
			/// Scrolls the focused list by value pages, where a page is the last minus the first
			/// visible index. With rows 10 to 16 visible and row 14 selected, n = 6 and value -2
			/// scroll to 10 - 12 = -2, clamped to 0, and select 14 - 12 = 2. Only the lower bound
			/// is clamped here.
			/// </summary>
			public void scrollPage(int value)
			{
				int n = 0;
				int m = 0;

				if(guiListSong.hasFocus())
				{
					n = guiListSong.getLastVisibleIndex() - guiListSong.getFirstVisibleIndex();                
					m = guiListSong.getFirstVisibleIndex() + n * value;                
					if(m < 0)
					{
						m = 0;
					}
					guiListSong.scrollToItem(m);

					m = guiListSong.getSelectedItemIndex() + n * value;                
					if(m < 0)
					{
						m = 0;
					}
					guiListSong.selectItemByIndex(m);                
					return;
				}
				else if(guiListInterp.hasFocus())
				{
					n = guiListInterp.getLastVisibleIndex() - guiListInterp.getFirstVisibleIndex();                
					m = guiListInterp.getFirstVisibleIndex() + n * value;                
					if(m < 0)
					{
						m = 0;
					}
					guiListInterp.scrollToItem(m);

					m = guiListInterp.getSelectedItemIndex() + n * value;                
					if(m < 0)
					{
						m = 0;
					}
					guiListInterp.selectItemByIndex(m);                
					return;
				}		
				else if(guiListMixed.hasFocus())
				{
					n = guiListMixed.getLastVisibleIndex() - guiListMixed.getFirstVisibleIndex();                
					m = guiListMixed.getFirstVisibleIndex() + n * value;                
					if(m < 0)
					{
						m = 0;
					}
					guiListMixed.scrollToItem(m);

					m = guiListMixed.getSelectedItemIndex() + n * value;                
					if(m < 0)
					{
						m = 0;
					}
					guiListMixed.selectItemByIndex(m);                
					return;
				}
				else if(guiListPlaylist.hasFocus())
				{
					n = guiListPlaylist.getLastVisibleIndex() - guiListPlaylist.getFirstVisibleIndex();                
					m = guiListPlaylist.getFirstVisibleIndex() + n * value;                
					if(m < 0)
					{
						m = 0;
					}
					guiListPlaylist.scrollToItem(m);

					m = guiListPlaylist.getSelectedItemIndex() + n * value;                
					if(m < 0)
					{
						m = 0;
					}
					guiListPlaylist.selectItemByIndex(m);   
				}
	
			}

		#endregion

		#region Library List Controller

			/// <summary>
			/// Shows the form with one component active. A null active hides the background, filter
			/// bar and header. An info panel gets the alternate header colour, hides the auto and
			/// new buttons (plus the add button for folders) and selects its help page. A list
			/// hides both info panels, restores the list header colour and shows the playlist
			/// header only for the playlist list. Every list except active is then hidden, so an
			/// info panel leaves no list visible.
			/// </summary>
			protected virtual void ShowLibrary(object active)
			{			
				this.Show();

				if(active != null)
				{
					this.backgroundLists.setVisible(true);
					this.backgroundLists.draw();
					this.filterBarForm.Show();	
					this.headerListForm.Show();
				}
				else
				{
					this.backgroundLists.setVisible(false);
					this.backgroundLists.draw();
					this.filterBarForm.Hide();
					this.headerListForm.Hide();
				}

				if(active == infoForm || active == folderInfo)
				{
					if(active == infoForm)
					{
						this.infoForm.Show();
						this.headerListForm.changeBackColor(0xFFB600);
						this.headerListForm.labBpmMkVisible(false);
                    
						this.headerListForm.HideAuto();
						this.headerListForm.HideNewButton();
						Program.helpForm.setWindow("songinfo");

					}
	
					if(active == folderInfo)
					{
						this.folderInfo.Show();
						this.headerListForm.changeBackColor(0xFFB600);
						this.headerListForm.labBpmMkVisible(false);
                    
						this.headerListForm.HideAuto();
						this.headerListForm.HideNewButton();
						this.headerListForm.HideAddButton();
						Program.helpForm.setWindow("dirinfo");
						}
				}
				else
				{
					Program.helpForm.setWindow("mainform");

					this.folderInfo.Hide();
					this.infoForm.Hide();
					this.headerListForm.changeBackColor(0x60C6ED);					
					this.headerListForm.set_icons();

					if(active == guiListPlaylist)
					{
						this.showPlaylistHeader(true);
					}
					else
					{
						this.showPlaylistHeader(false);
					}
				}

				foreach(GUI.GUICursorList list in this.guiListContainer)
				{
					if(list != active)
					{
						list.setVisible(false);
						list.draw();
					}
					else
					{
						list.setVisible(true);
						list.draw();
						list.setFocus();
					}
				}
			}

			/// <summary>
			/// Moves the browser to the root folder and updates the header. The list itself is not
			/// rebuilt here.
			/// </summary>
			public void backToRoot(bool showTips)
			{
				// Guardo la root
				Program.ActualPath = mediaBrowser.RootPath;

				mediaBrowser.ScanActualFolder(mediaBrowser.RootPath, showTips);
				SetHeaderListWithPath(mediaBrowser.RootPath);
			}

		#endregion


		#region Public Controls

			/// <summary>
			/// Enables the artist, quick-list and playlist keys; the folder key is not touched.
			/// </summary>
			public void enableAllFilters()
			{
				filterBarForm.EnableKey(FilterBarForm.KeyCode.ARTIST);
				filterBarForm.EnableKey(FilterBarForm.KeyCode.ONTHEFLY);
				filterBarForm.EnableKey(FilterBarForm.KeyCode.PLAYLIST);
				filterBarForm.EnableKey(FilterBarForm.KeyCode.PLAYLIST);
			}

			public void disableFilters(FilterBarForm.KeyCode f)
			{
				filterBarForm.DisableKey(f);
			}

		#endregion

		#region Display/Hide Components

			/// <summary>
			/// Re-shows the background and filter bar, wires the filter bar handlers, and rebuilds
			/// the active area from its saved state with a matching header.
			/// </summary>
			protected override void showComponents()
			{
				backgroundLists.setVisible(true);
				backgroundLists.draw();
				filterBarForm.Show();
				// These handlers are attached every time the form is shown and detached in
				// hideComponents. Any earlier subscription is removed first, so showing again
				// without hiding does not handle a key press more than once.
				filterBarForm.sourceBar.SelectedDrive -= new SourcesBarForm.selectedDriveHandler(mainForm_SelectedDrive);
				filterBarForm.KeyHit -= new touchEventHandler(filterBarForm_KeyHit);
				filterBarForm.sourceBar.SelectedDrive += new SourcesBarForm.selectedDriveHandler(mainForm_SelectedDrive);
				filterBarForm.KeyHit += new touchEventHandler(filterBarForm_KeyHit);
				
				if(isMainForm)
				{
					filterBarForm.SetButtonText(FilterBarForm.KeyCode.SELECTCANCEL, "COPY\nPASTE");
					filterBarForm.removeCopyButtons();
				}
				
				// Each song-list mode rebuilds from its own saved position. The playlist contents
				// reopen selectedPlaylist, which must be set.
				if(this.activeWin == FUNCTION_AREA.SONGLIST)
				{
					switch(songListMode)
					{
						case SONGLIST_MODE.FOLDERS:
							Build_ShowSongList(
								System.Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length), 
								Program.position.Actual,
								SONGLIST_MODE.FOLDERS);
							SetHeaderListWithPath(Program.ActualPath);
							if( mediaBrowser.actualPathContent.Length > 1000 || Program.fuoridb == true)
							{
								this.headerListForm.ShowWarningButton();
							}
							else
							{
								this.headerListForm.ShowInfoButton();
							}
							break;
					
						case SONGLIST_MODE.SONG_OF_INTERPRET:
							Build_ShowSongList(
								songList.Count, 
								lastInterpFilteredParameters.pos,
								SONGLIST_MODE.SONG_OF_INTERPRET);
							SetHeaderListText(string.Format("{0}", selectedItem.interprete));						
							this.headerListForm.HideInfo_Warning_Button();
							break;

						case SONGLIST_MODE.SONG_OF_GENRE:
							Build_ShowSongList(
								songList.Count, 
								lastInterpFilteredParameters.pos,
								SONGLIST_MODE.SONG_OF_GENRE);
							SetHeaderListText(string.Format("{0}", selectedItem.genere));						
							this.headerListForm.HideInfo_Warning_Button();
							break;
					
						case SONGLIST_MODE.SONG_OF_PLAYLIST:
							ShowPlaylistContents(selectedPlaylist);
							SetHeaderListText(string.Format("{0}", selectedPlaylist.Name));						
							this.headerListForm.HideInfo_Warning_Button();
							break;
					
						case SONGLIST_MODE.ON_THE_FLY:
							Build_ShowSongList(
								onTheFlyContent.nItems, 
								onTheFlyContent.Actual, 
								SONGLIST_MODE.ON_THE_FLY);
							SetHeaderListText("Quick list");
							this.headerListForm.HideInfo_Warning_Button();
							break;
					}

					guiListSong.setFocus();
				}
				else if(this.activeWin == FUNCTION_AREA.INTERPRET)
				{	
					Build_ShowInterpList(this.interpIndex);
					guiListInterp.setFocus();
					SetHeaderListText("Artist list");
				}
				else if(this.activeWin == FUNCTION_AREA.PLAYLIST)
				{
					Build_ShowPlaylistsList(this.playlistIndex);

					guiListPlaylist.setFocus();
					SetHeaderListText("Playlist");
				}
				else if(this.activeWin == FUNCTION_AREA.ALL_TYPE_ENTRY)
				{
					Build_ShowMixedList(this.mixedIndex);
					guiListMixed.setFocus();
					SetHeaderListText(string.Format("\"{0}\" " + this.fileString, this.searchString));
				}

				this.headerListForm.Show();

				if(isMainForm)
				{
					if(isPlaylistWindowActive())
					{
						Program.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT\nPLAYLIST");
					}
					else
					{
						Program.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT");
					}
				}
			}

			/// <summary>
			/// Saves the header text and area for ESC, then shows the folder panel filled with the
			/// info of Program.ActualPath.
			/// </summary>
			public virtual void ShowCurrentFolderInfos(bool show_warning)
			{
				SongInfos f = new SongInfos();
				mediaBrowser.GetSongInfo(Program.ActualPath, ref f);
				
				prevListHeader = this.headerListForm.GetText();
				prevActiveWin = this.activeWin;

				activeWin = FUNCTION_AREA.INFOS;
				ShowLibrary(folderInfo);
				folderInfo.LoadInfo(f);
				headerListForm.setFullHeader();

				SetHeaderListText(string.Format(Program.translate("Info of directory") + " {0}",
					f.titolo
					));

				this.backButton_checkDisable();
			}

			/// <summary>
			/// Counterpart of showComponents. The filter bar handlers are detached, so key presses
			/// are not handled while the form is hidden. Only the list of the active area is hidden
			/// here.
			/// </summary>
			protected override void hideComponents()
			{
				backgroundLists.setVisible(false);
				backgroundLists.draw();
				filterBarForm.sourceBar.SelectedDrive -= new SourcesBarForm.selectedDriveHandler(mainForm_SelectedDrive);
				filterBarForm.KeyHit -= new touchEventHandler(filterBarForm_KeyHit);
				filterBarForm.Hide();
				headerListForm.Hide();
				folderInfo.Hide();
				infoForm.Hide();

				if(this.activeWin == FUNCTION_AREA.SONGLIST)
				{
					guiListSong.setVisible(false);
					guiListSong.draw();
				}
				else if(this.activeWin == FUNCTION_AREA.INTERPRET)
				{	
					guiListInterp.setVisible(false);
					guiListInterp.draw();
				}
				else if(this.activeWin == FUNCTION_AREA.PLAYLIST)
				{
					guiListPlaylist.setVisible(false);
					guiListPlaylist.draw();
				}
				else if(this.activeWin == FUNCTION_AREA.ALL_TYPE_ENTRY)
				{
					guiListMixed.setVisible(false);
					guiListMixed.draw();
				}

				if(this.isMainForm)
				{
					Program.mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT");
				}
			}

			/// <summary>
			/// Rebuilds the active area like showComponents but leaves the header text and handlers
			/// alone. ESC from an info panel uses it and restores the header text itself.
			/// </summary>
			public void rebuildList()
			{
				if(this.activeWin == FUNCTION_AREA.SONGLIST)
				{
					switch(this.songListMode)
					{
						case SONGLIST_MODE.FOLDERS:
							Build_ShowSongList(
								System.Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length), 
								Program.position.Actual,
								SONGLIST_MODE.FOLDERS
								);
							break;

						case SONGLIST_MODE.SONG_OF_INTERPRET:

							Build_ShowSongList(
								songList.Count, 
								lastInterpFilteredParameters.pos,
								SONGLIST_MODE.SONG_OF_INTERPRET);
							
							this.headerListForm.HideInfo_Warning_Button();
							break;

						case SONGLIST_MODE.SONG_OF_GENRE:

							Build_ShowSongList(
								songList.Count, 
								this.lastGenreFilteredParameters.pos,
								SONGLIST_MODE.SONG_OF_GENRE);

							this.headerListForm.HideInfo_Warning_Button();
							break;

						case SONGLIST_MODE.SONG_OF_PLAYLIST:

							Build_ShowSongList(
								songList.Count, 
								this.lastPlaylistContentParameters.pos,
								SONGLIST_MODE.SONG_OF_PLAYLIST);

							this.headerListForm.HideInfo_Warning_Button();
							break;

						case SONGLIST_MODE.ON_THE_FLY:

							Build_ShowSongList(
								onTheFlyContent.nItems, 
								onTheFlyContent.Actual, 
								SONGLIST_MODE.ON_THE_FLY);

							this.headerListForm.HideInfo_Warning_Button();
							break;
					}
                
					guiListSong.setFocus();
				}
				else if(this.activeWin == FUNCTION_AREA.INTERPRET)
				{   
					Build_ShowInterpList(this.interpIndex);
					guiListInterp.setFocus();
					this.headerListForm.HideInfo_Warning_Button();
				}
				else if(this.activeWin == FUNCTION_AREA.PLAYLIST)
				{
					Build_ShowPlaylistsList(this.playlistIndex);

					guiListPlaylist.setFocus();
					this.headerListForm.HideInfo_Warning_Button();

				}
				else if(this.activeWin == FUNCTION_AREA.ALL_TYPE_ENTRY)
				{
					Build_ShowMixedList(this.mixedIndex);
					guiListMixed.setFocus();
					this.headerListForm.HideInfo_Warning_Button();
				}
			}


			public void enter()
			{
				this.LibraryListsManagement_ENTER();
			}

			public void esc()
			{
				this.LibraryListsManagement_ESC();
			}

			public void delete()
			{
				this.LibraryListsManagement_DELETE();
			}

			/// <summary>
			/// Reuses the search form as a text entry for the new playlist's name, replacing its
			/// dispose delegate with keyboardDispose_newPl.
			/// </summary>
			public void newButton_OnMouseDown()
			{
				this.searchForm.setDisposeDelegate(new KeyboardDisposeDelegate(keyboardDispose_newPl));
				this.searchForm.setTitleString("PLAYLIST NAME:");
				this.searchForm.setSearchString("");
				this.searchForm.Show();
			}

			/// <summary>
			/// On OK, creates the playlist and refreshes the playlist count; focus returns to the
			/// playlist list either way. CreatedNewPlaylist is raised only for an index of 0 or
			/// more, so cancelling, which leaves n at -1, raises nothing.
			/// </summary>
			private void keyboardDispose_newPl(bool ok)
			{
				int n = -1;

				if(ok == true)
				{
					string playlistName = this.searchForm.getSearchString();
					n = playlistManager.createNewPlaylist(playlistName);
					this.guiListPlaylist.clear();
					this.guiListPlaylist.setItemsCount((int)playlistManager.getPlaylistCount());
					this.guiListPlaylist.draw();
				}

				this.guiListPlaylist.setFocus();
				this.searchForm.Hide();

				if(n >= 0)
				{
					OnCreatedNewPlaylist( n );
				}

			}

		#endregion

		#region Event Handler

			public event NewPlaylistEventHandler CreatedNewPlaylist;
			public event ChangedSongListFocusEventHandler ChangedSongListFocus;

			
			/// <summary>
			/// Raised with the new playlist's index; nothing happens when there are no subscribers.
			/// </summary>
			protected virtual void OnCreatedNewPlaylist( int index )
			{
				intEventArgs e = new intEventArgs(index);
				if(CreatedNewPlaylist != null)
				{
					CreatedNewPlaylist(this, e);
				}
			}
			 

			protected virtual void OnChangedSongListFocus(bool focus)
			{
				boolEventArgs e = new boolEventArgs(focus);
				if(ChangedSongListFocus != null)
				{
					ChangedSongListFocus(this, e);
				}
			}



			
			public event DoubleClickSongListEventHandler DoubleClickSongList;

			protected virtual void OnDoubleClickSongList( int index)
			{
				intEventArgs e = new intEventArgs(index);
				if(DoubleClickSongList != null)
				{
					DoubleClickSongList(this, e);
				}
			}



			/// <summary>
			/// Source bar handler, which takes e.Sel as a DriveType. After a 100 ms pause the drive
			/// is selected, remembered for KFOLDERS, and its folder list is shown from the top.
			/// </summary>
			protected void mainForm_SelectedDrive(object sender, intEventArgs e)
			{
				Thread.Sleep(100);

				DriveType driveType = (DriveType)e.Sel;
				Program.SelectNewMedia(driveType);

				prevDriverType = driveType;
								
				Build_ShowSongList(
					System.Math.Max(mediaBrowser.actualPathContent.Length, mediaBrowser.vetActualFolder.Length),
					new ListIndex(),
					SONGLIST_MODE.FOLDERS
					);

				SetHeaderListWithPath(Program.ActualPath);
			}

			public void SetHeaderListText(string s)
			{
				this.headerListForm.SetText(s);
			}

			/// <summary>
			/// Builds the count text. With a culture that groups by comma, nMidi 1234 and nMP3 5
			/// give "1,234 Midi/ 5 MP3 ". Commas then become dots and the slash becomes a comma,
			/// giving "1.234 Midi, 5 MP3 "; this order of the two Replace calls keeps the separator
			/// from turning into a dot. Both counts at zero give &lt;No files&gt;.
			/// </summary>
			private string formatSongInFolder(int nMP3, int nMidi)
			{
				string s = "";
				if(nMidi > 0)
				{
					// use "#,##0" as string to set thousands separator
					s = s + string.Format("{0:#,##0} Midi", nMidi, nMP3);
					if (nMP3 > 0) 
					{
						s = s + string.Format("/ {0:#,##0} MP3 ", nMP3);
					}
				}
				else
				{
					if (nMP3 > 0) 
					{
						s = s + string.Format("{0:#,##0} MP3 ", nMP3);
					}
				}
            
				if(s == "")
				{
					s = "<No files>";
				}
				else
				{
					s = s.Replace(',', '.');
					s = s.Replace('/', ',');
				}
        
				return s;
			}
        
			/// <summary>
			/// Uses the counts of the folder last scanned by the media browser.
			/// </summary>
			private string formatSongInFolder()
			{
				return this.formatSongInFolder(mediaBrowser.NumOfMp3, mediaBrowser.NumOfMidi);
			}

			/// <summary>
			/// Counts the songs of a list; every element must be a SongInfos.
			/// </summary>
			private string formatSongInFolder(ArrayList songList)
			{
				int count_mp3 = 0;
				int count_midi = 0;
				foreach(SongInfos s in songList)
				{
					// Format 0 is Midi, and every other value is counted as MP3.
					if(s.format == 0)
					{
						count_midi++;
					}
					else
					{
						count_mp3++;
					}
				}

				return this.formatSongInFolder(count_mp3, count_midi);
			}

			/// <summary>
			/// Builds the header for a folder from three parts: a filter prefix (MP3 or MIDI), the
			/// last path segment after a backslash (empty at the root), and the counts of the
			/// scanned folder. For a folder Live with 3 MP3 files, 2 subfolders and no filter, the
			/// text is "Live: 3 MP3 , 2 Directories", with Directories translated.
			/// </summary>
			protected void SetHeaderListWithPath(string s)
			{
				int curdir_pos = mediaBrowser.RootPath.Length;
				string folderPart = "";
				string filterPart = "";
				string typePart = "";

				// Building filter part
				if(mediaBrowser.isMp3Filter())
				{
					filterPart = "MP3 - ";
				}
				else if(mediaBrowser.isMidiFilter())
				{
					filterPart = "MIDI - ";
				}

				if(mediaBrowser.driveType == DriveType.Internal)
				{
					typePart = "";
 				}
				else if(mediaBrowser.driveType == DriveType.Removable)
				{
					typePart = "";
				}

				// Building name of currend
				if(s == mediaBrowser.RootPath ||  curdir_pos == -1)
				{
					folderPart = typePart;
				}
				else
				{
					int last_slash_index = s.LastIndexOf('\\');
					folderPart = string.Format("{0}: ", s.Substring(last_slash_index + 1));
				}

				// Building info about files and folder
				folderPart += this.formatSongInFolder();

				if(mediaBrowser.NumOfSubdirs != 0)
				{
					folderPart += string.Format(", {0} " + 
						Program.translate("Directories") +
						"", mediaBrowser.NumOfSubdirs);
				}	

				headerListForm.SetText(filterPart + folderPart);
			}

			/// <summary>
			/// Shows the search results. Mode NONE and area ALL_TYPE_ENTRY mark them for DELETE,
			/// changeSongInfoList and the back button. The list scrolls to the saved first row, and
			/// if the selected row lies beyond the last visible one it scrolls to that row instead.
			/// With first 20, selected 30 and rows 20 to 26 visible, it scrolls to 30. The row is
			/// selected after ShowLibrary has made the list visible.
			/// </summary>
			public virtual void Build_ShowMixedList(ListIndex index)
			{
				this.songListMode = SONGLIST_MODE.NONE;
				this.activeWin = FUNCTION_AREA.ALL_TYPE_ENTRY;
				this.AddEntry2MixList(mixedList.Count);

				this.showPlaylistHeader(false);


				guiListMixed.scrollToItem(index.first);
				int n = guiListMixed.getLastVisibleIndex();
				if(index.selected > n)
				{
					guiListMixed.scrollToItem( index.selected );
				}

				ShowLibrary(guiListMixed);

				guiListMixed.selectItemByIndex(index.selected);                
                
				SetHeaderListText(string.Format(
					"\"{0}\" " + this.fileString,
					this.searchString));

				this.filterBarForm.AllFilterModeOff();
				this.backButton_checkDisable();
			}

			/// <summary>
			/// Shows the playlist list at a saved position and marks the playlist that is playing,
			/// found by reference among all playlists. setPointedItem(-1) first clears any old
			/// mark.
			/// </summary>
			public void Build_ShowPlaylistsList(ListIndex index)
			{
				this.songListMode = SONGLIST_MODE.NONE; 
				this.activeWin = FUNCTION_AREA.PLAYLIST;
				this.AddItemsPlaylist2List();

				this.showPlaylistHeader(true);

				guiListPlaylist.scrollToItem(index.first);
				int n = guiListPlaylist.getLastVisibleIndex();
				if(index.selected > n)
				{
					guiListPlaylist.scrollToItem( index.selected );
				}

				ShowLibrary(guiListPlaylist);

				guiListPlaylist.selectItemByIndex(index.selected);                
				guiListPlaylist.setPointedItem(-1);

				// Setting the indicator
                
				PlayList pt = playlistManager.getPlayingPlaylist();
				if(pt != null)
				{
					int c = playlistManager.getPlaylistCount();
					for(int u = 0; u < c ; u++)
					{
						if(pt == playlistManager.getPlaylistAtIndex(u))
						{
							this.guiListPlaylist.setPointedItem(u);
							break;
						}
					}
				}
                
				this.headerListForm.SetText("Playlist");

				this.filterBarForm.AllFilterModeOff();
				this.filterBarForm.SelectKey(FilterBarForm.KeyCode.PLAYLIST, true);
				this.backButton_checkDisable();

				this.headerListForm.HideInfo_Warning_Button();
				this.headerListForm.HideInfo_Warning_Button();
			}
        
			/// <summary>
			/// Shows the artist list; its header names the active MP3 or MIDI filter, if any.
			/// </summary>
			public void Build_ShowInterpList(ListIndex index)
			{
				this.songListMode = SONGLIST_MODE.NONE;
				this.activeWin = FUNCTION_AREA.INTERPRET;
				this.AddItemsInterp2List();
        
				guiListInterp.scrollToItem(index.first);
				int n = guiListInterp.getLastVisibleIndex();
				if(index.selected > n)
				{
					guiListInterp.scrollToItem( index.selected );
				}

				ShowLibrary(guiListInterp);

				guiListInterp.selectItemByIndex(index.selected);

				string file_mode_name;

				if(mediaBrowser.isMp3Filter())
				{
					file_mode_name = Program.translate("MP3 List by Artist");
				}
				else if(mediaBrowser.isMidiFilter())
				{
					file_mode_name = Program.translate("MIDI List by Artist");
				}
				else
				{
					file_mode_name = Program.translate("Artists list");
				}
                
				this.headerListForm.SetText(file_mode_name);

				this.filterBarForm.AllFilterModeOff();
				this.filterBarForm.SelectKey(FilterBarForm.KeyCode.ARTIST, true);
				this.backButton_checkDisable();

				this.headerListForm.HideInfo_Warning_Button();
				this.headerListForm.HideInfo_Warning_Button();
			}

        /// <summary>
        /// Common builder for every song-list mode. It sets the mode and area, sets numElements
        /// rows, restores the position, shows the list and highlights the matching filter key.
        /// </summary>
        public virtual void Build_ShowSongList( int numElements, ListIndex index, SONGLIST_MODE type )
        {            
			this.songListMode = type;
			this.activeWin = FUNCTION_AREA.SONGLIST;
			this.AddItems2SongList( numElements );

		 // The contents of the playlist that is playing open at the playing song instead of the
		 // saved position.
		 if(type == SONGLIST_MODE.SONG_OF_PLAYLIST)
		 {
			 PlayList pt = playlistManager.getPlayingPlaylist();
			 if(pt != null && pt == selectedPlaylist)
			 {
				 int pos = this.playlistManager.getPlayingSongIndex();
				 index.first = pos;
				 index.selected = pos;
			 }
		 }

			guiListSong.scrollToItem(index.first);
			int n = guiListSong.getLastVisibleIndex();
			if(index.selected > n)
			{
				guiListSong.scrollToItem( index.selected );
			}         
		         
			ShowLibrary(guiListSong);
			// The selection is clamped to the last row after scrolling; with no rows it becomes
			// -1.
			if(index.selected >= numElements)
			{
                index.selected = numElements - 1;
            }
            
			guiListSong.selectItemByIndex(index.selected);            
			guiListSong.setPointedItem(-1);
         	
			this.filterBarForm.AllFilterModeOff();
                
			if(type == SONGLIST_MODE.FOLDERS) 
			{
				this.filterBarForm.SelectKey(FilterBarForm.KeyCode.FOLDER, true);
			}
			else if (type == SONGLIST_MODE.SONG_OF_INTERPRET)
			{
				this.filterBarForm.SelectKey(FilterBarForm.KeyCode.ARTIST, true);
			}
			else if (type == SONGLIST_MODE.SONG_OF_PLAYLIST)
			{
				this.filterBarForm.SelectKey(FilterBarForm.KeyCode.PLAYLIST, true);

				int pos = this.playlistManager.getPlayingSongIndex();
                setPlaylistPointedItem(pos);
			}

			else if (type == SONGLIST_MODE.ON_THE_FLY)
			{
				// An empty quick list marks selectedItem as Unknown, so the file-only branches of
				// ENTER, DELETE and addSelectedToQuick skip it.
				if(this.onTheFlyContent.nItems == 0)
				{
					this.selectedItem.type = EntryType.Unknown;
				}

				this.filterBarForm.SelectKey(FilterBarForm.KeyCode.ONTHEFLY, true);

				this.headerListForm.HideInfo_Warning_Button();
				this.headerListForm.HideInfo_Warning_Button();
			}

				
			this.backButton_checkDisable();                
		}
		
		#endregion

		#region Private Events Management

			private void guiListSong_OnFocusChanged(object sender, bool focus)
			{
				this.OnChangedSongListFocus(focus);
			}

			protected virtual void headerListForm_KeyHit(object sender, virtualKeybEventArgs e)
			{
				switch(e.Code)
				{
					case PanelTouch.virtualKey.KNEW_PLL:
						this.newButton_OnMouseDown();
						break;

					default:
						break;
				}
			}

			private void guiListSong_OnMouseDoubleClick(object sender, int x, int y)
			{				
				this.OnDoubleClickSongList(guiListSong.getSelectedItemIndex());
			}

			/// <summary>
			/// Acts on the clicked row by its x position. Below 50 it opens the info panel for a
			/// file or folder. For a folder, 50 to 539 enters it and 540 or more opens a search in
			/// it. Artist and genre rows of the search results are entered on any click. Rows
			/// without an item are ignored.
			/// </summary>
			protected virtual void guiListSong_OnMouseDown( object sender, int x, int y )
			{
				GUI.GUICursorList list = (GUI.GUICursorList)sender;
				if(list.getSelectedItem() == null)
				{
					return;
				}
				SongInfos si = (SongInfos)list.getSelectedItem();

				switch(si.type)
				{
					case EntryType.File:
					{
						if(x < 50)
						{
							this.ShowInfos(this.selectedItem);
						}
						break;
					}
					
					case EntryType.Directory:

						if(x < 50)
						{
							this.ShowFolderInfos(this.selectedItem);
							this.headerListForm.HideInfo_Warning_Button();
							this.headerListForm.HideInfo_Warning_Button();
						}
						else if(x < 540)
						{
							LibraryListsManagement_ENTER();
						}
						else
						{
							showDirSearchForm(si.titolo, si.path);                        
						}
						break;

					default:
						if(this.selectedItem.type == EntryType.Artist ||
							this.selectedItem.type == EntryType.Genre)
						{
							LibraryListsManagement_ENTER();
						}
						break;
				}
			}

			private void guiListGroup_OnMouseDown(object sender, int x, int y)
			{
				LibraryListsManagement_ENTER();
			}

			/// <summary>
			/// Records the selection: lastPos gets the first visible and selected rows, then the
			/// area's own state is updated. The header shows the bpm only for a format-0 file and a
			/// dash otherwise.
			/// </summary>
			public void SelectLibraryItem(object selected, int n, int first)
			{
				this.lastPos.first = first;
				this.lastPos.selected = n;

				switch(this.activeWin)
				{
					case FUNCTION_AREA.PLAYLIST:
						this.selectedPlaylist = playlistManager.getPlaylistAtIndex(n);
						this.selectedItem.titolo = selectedPlaylist.Name;
						this.selectedItem.type = EntryType.Playlist;
						this.playlistIndex = this.lastPos;
						headerListForm.setBpm("-");
						break;

					case FUNCTION_AREA.SONGLIST:
						this.selectedItem = (SongInfos)selected;
						switch(songListMode)
						{
							case SONGLIST_MODE.FOLDERS:
								// Saving into Program.position lets ESC and rebuilds return to
								// this row of the folder.
								Program.position.Actual = lastPos;

								if(selectedItem.type == EntryType.File)
								{
									if(selectedItem.format == 0)
									{
										this.headerListForm.setBpm( string.Format("{0}",selectedItem.bpm));
									}
									else
									{
										this.headerListForm.setBpm("-");
									}
									this.headerListForm.activeInfo(true);
								}
								else
								{
									this.headerListForm.setBpm("-");
									this.headerListForm.activeInfo(false);
								}
								break;

							case SONGLIST_MODE.ON_THE_FLY:
								// The quick list stores the selection itself; its Actual is the
								// position passed back to Build_ShowSongList when the quick list
								// is rebuilt.
								onTheFlyContent.selectedItem = n;
								onTheFlyContent.Actual = lastPos;

								if(selectedItem.format == 0)
								{
									this.headerListForm.setBpm( string.Format("{0}",selectedItem.bpm));
								}
								else
								{
									this.headerListForm.setBpm("-");
								}

								this.headerListForm.activeInfo(true);

								break;

							case SONGLIST_MODE.SONG_OF_PLAYLIST:
								lastPlaylistContentParameters.pos = lastPos;
								
								if(selectedItem.format == 0)
								{
									this.headerListForm.setBpm( string.Format("{0}",selectedItem.bpm));
								}
								else
								{
									this.headerListForm.setBpm("-");
								}

								this.headerListForm.activeInfo(true);
								break;

							case SONGLIST_MODE.SONG_OF_INTERPRET:
							case SONGLIST_MODE.SONG_OF_GENRE:
								// Artist and genre views both save into
								// lastInterpFilteredParameters.
								lastInterpFilteredParameters.pos = lastPos;

								if(selectedItem.format == 0)
								{
									this.headerListForm.setBpm( string.Format("{0}",selectedItem.bpm));
								}
								else
								{
									this.headerListForm.setBpm("-");
								}

								this.headerListForm.activeInfo(true);
								break;
						}
						break;

					case FUNCTION_AREA.ALL_TYPE_ENTRY:
						this.selectedItem = (SongInfos)selected;
						// Positions and the header are updated only when there are results.
						if(this.mixedList.Count != 0)
						{
							this.mixedIndex = this.lastPos;
							if(selectedItem.type == EntryType.File)
							{
								if(selectedItem.format == 0)
								{
									this.headerListForm.setBpm( string.Format("{0}",selectedItem.bpm));
								}
								else
								{
									this.headerListForm.setBpm("-");
								}
								this.headerListForm.activeInfo(true);
							}
							else
							{
								this.headerListForm.setBpm("-");
								this.headerListForm.activeInfo(false);
							}
						}					

						break;

					case FUNCTION_AREA.INTERPRET:
						this.interpIndex = this.lastPos;
						// The artist name comes from the fast artist table at the selected row.
						this.selectedItem.interprete = database.fastartistDB[n].interprete;
						this.selectedItem.type = EntryType.Artist;
						this.headerListForm.setBpm("-");
						this.headerListForm.activeInfo(false);
						break;
				}
				this.headerListForm.setMk(this.selectedItem.marker);


				// Adding to the quick list is offered only on the main form and only for files.
				if(isMainForm)
				{
					this.headerListForm.enableAddQuick(this.selectedItem.type == EntryType.File);
				}
				else
				{
					this.headerListForm.enableAddQuick(false);
				}
			}
        
			/// <summary>
			/// Saves the header and area for ESC and shows the song panel. When the title equals
			/// the file name, the entry is reloaded from its path through the media browser before
			/// it is shown.
			/// </summary>
			public virtual void ShowInfos(SongInfos current)
			{
				prevListHeader = this.headerListForm.GetText();
				prevActiveWin = this.activeWin;

				activeWin = FUNCTION_AREA.INFOS;
				ShowLibrary(infoForm);

				// Loading song. If was generate
				if(current.titolo.Equals(current.filename))
				{					
					infoForm.LoadInfo(
						mediaBrowser.FileInfoFromPath(current.path, true));
				}
				else
				{
					infoForm.LoadInfo(current);
				}
				
				SetHeaderListText(string.Format(Program.translate("Info of song") + " {0}",
					current.titolo));

				this.backButton_checkDisable();
			}

			/// <summary>
			/// Works like ShowInfos for a folder, showing the given entry as it is.
			/// </summary>
			public virtual void ShowFolderInfos(SongInfos current)
			{
				prevListHeader = this.headerListForm.GetText();
				prevActiveWin = this.activeWin;

				activeWin = FUNCTION_AREA.INFOS;
				ShowLibrary(folderInfo);
				folderInfo.LoadInfo(current);

				SetHeaderListText(string.Format(Program.translate("Info of directory") + " {0}",
					current.titolo));

				this.backButton_checkDisable();
			}

		#endregion

		#region Private

			/// <summary>
			/// True only while the form is visible and showing the playlist list or a playlist's
			/// contents.
			/// </summary>
			public bool isPlaylistWindowActive()
			{
				if(this.activeWin == FUNCTION_AREA.PLAYLIST   ||   
					this.songListMode == SONGLIST_MODE.SONG_OF_PLAYLIST)
				{
					if(this.isVisible())
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Switches the background frame and the header buttons. Playlists get frame 1 with the
			/// New and Auto buttons and no bpm or marker labels; other views get frame 0. In other
			/// views the quick list also shows the delete button, enabled only when the list has
			/// items.
			/// </summary>
			protected void showPlaylistHeader(bool show)
			{
				if(show == true)
				{
					this.backgroundLists.setFrameNumber(1);
					this.backgroundLists.draw();
					this.headerListForm.ShowNewButton();
					this.headerListForm.ShowAuto();
					this.headerListForm.labBpmMkVisible(false);
				}
				else
				{
					this.backgroundLists.setFrameNumber(0);
					this.backgroundLists.draw();
					this.headerListForm.HideNewButton();
					if(mediaBrowser.actualPathContent.Length > 1000 || Program.fuoridb == true)
					{
						this.headerListForm.HideInfo_Warning_Button();
						this.headerListForm.ShowWarningButton();
					}
					else
					{
						this.headerListForm.HideInfo_Warning_Button();
						this.headerListForm.ShowInfoButton();
					}
					
					if(this.songListMode == SONGLIST_MODE.ON_THE_FLY)
					{						
						this.headerListForm.ShowDelButton(onTheFlyContent.nItems > 0);
						this.headerListForm.HideAuto();
					}
					else
					{
						this.headerListForm.HideAuto();
					}

					this.headerListForm.labBpmMkVisible(true);
				}
			}

			/// <summary>
			/// Back is enabled where ESC has somewhere to go: subfolders, artist, genre and
			/// playlist contents, and info panels. It is disabled at the root folder (compared
			/// case-insensitively), in the quick list, and in the artist, playlist, genre and
			/// search-result lists.
			/// </summary>
			protected void backButton_checkDisable()
			{
				bool backEnabled = true;

				switch(this.activeWin) 
				{
					case FUNCTION_AREA.SONGLIST:
						switch(songListMode)
						{
							case SONGLIST_MODE.FOLDERS:
								if(Program.ActualPath.ToLower() == mediaBrowser.RootPath.ToLower())
								{
									backEnabled = false;
								}
								else
								{
									backEnabled = true;
								}
								break;

							case SONGLIST_MODE.SONG_OF_INTERPRET:
								backEnabled = true;
								break;

							case SONGLIST_MODE.SONG_OF_GENRE:
								backEnabled = true;
								break;

							case SONGLIST_MODE.SONG_OF_PLAYLIST:
								backEnabled = true;
								break;

							case SONGLIST_MODE.ON_THE_FLY:
								backEnabled = false;
								break;
						}
						break;

					case FUNCTION_AREA.INTERPRET:
						backEnabled = false;
						break;

					case FUNCTION_AREA.PLAYLIST:
						backEnabled = false;
						break;

					case FUNCTION_AREA.GENRE:
						backEnabled = false;
						break;

					case FUNCTION_AREA.ALL_TYPE_ENTRY:
						backEnabled = false;
						break;

					case FUNCTION_AREA.INFOS:
						backEnabled = true;
						break;
				}

				this.headerListForm.setBackButtonEnabled(backEnabled);
			}


			public void backButton_setDisabled()
			{
				this.headerListForm.setBackButtonEnabled(false);
			}

			/// <summary>
			/// Marks row i only while the contents of the playing playlist are shown. In the
			/// contents of any other playlist the mark is cleared, and in other modes nothing
			/// changes.
			/// </summary>
			public void setPlaylistPointedItem(int i)
			{
				if(this.activeWin == FUNCTION_AREA.SONGLIST &&
					this.songListMode == SONGLIST_MODE.SONG_OF_PLAYLIST)
				{
					if(playlistManager.getPlayingPlaylist() == selectedPlaylist)
					{
						this.guiListSong.setPointedItem(i);
					}
					else
					{
						this.guiListSong.setPointedItem(-1);
					}
				}
			}

			public int getQuickLisItemCount()
			{
				return onTheFlyContent.nItems;
			}
		#endregion
	}
}
