/*
 * Lists the songs found in the download folder and lets the user inspect one or jump to the
 * move/copy screen. Each show rescans the folder through Program.mediaBrowser, fills songList and
 * lets the cursor list read it through getSongAtIndex. Pressing enter on a file entry, or clicking
 * one, shrinks the list by 225 pixels and opens the shared info form with a side panel of labels;
 * esc, the Close button or hiding the form undo that. Mouse handlers are attached in
 * showComponents and detached in hideComponents, so the two calls must alternate.
 */
using GUI;

namespace Rennoro
{
	internal class DownloadWebForm : GUI.GUIView
	{
		public static int WIDTH = 679;
		public static int HEIGHT = 413;

		private int y0 =  67;
        /// <summary>
        /// Not assigned in the shown code, so it stays 0 and the background panel starts at the
        /// left edge.
        /// </summary>
        private int x0;

		
		private int z = 1;
		private uint textColor;
		private uint backColor = 0x6F6F6F;
		private uint backcolorinfopanel = 0xFFB600;
		private string fontName = "TitilliumMaps26L-750wt";
		private byte display;
		
		private GUIPanel bkPanel;
		private GUIPanel LeftPanel;
		private GUILabel titleLabel; 
		private GUILabel infoLabel;

		private GUILabel SongTitleLabel;
		private GUILabel artistlabel;
		private GUILabel genrelabel;
        private GUILabel filelabel;
        private ListCellSearch cellWeb;
		private GUICursorSongList guiListSong;

		private GUIButton backBtnInfo;
		private GUIButton copiaincolla;
		
	    /// <summary>
	    /// Filled by getDownloadedSongs on each show. The list reads it by index and goToSong
	    /// searches it, so both need the form to have been shown at least once.
	    /// </summary>
	    protected SongInfos[] songList;

		private NetworkConn network;

        private WebConn web;

        /// <summary>
        /// Shared InfoForm taken from Program in the constructor; its visibility is what tells the
        /// other methods whether the info panel is open.
        /// </summary>
        private InfoForm info;
        private Database database;

        public DownloadWebForm( GUIController gCtrl )
            : base(gCtrl)
        {
            initializeComponents();

			// The item count starts at 0, so the list asks getSongAtIndex for nothing until
			// showComponents has filled songList and set the real count.
			guiListSong.setItemDelegate( this.getSongAtIndex );
			guiListSong.setItemsCount( 0 );
			guiListSong.draw();

			info = Program.infoForm;
        }

        /// <summary>
        /// Items come from songList through getSongAtIndex, so the selection is cast back to
        /// SongInfos.
        /// </summary>
        public SongInfos selectedItem
        {
            get { return (SongInfos)guiListSong.getSelectedItem(); }
        }

		public void setNetwork( NetworkConn net, WebConn w )
		{
			network = net;
            web = w;
		}
		//************************************************************************
		//Init components
        protected override void initializeComponents()
        {
			int btnH;
			int titleY;
			int posX = 10;       //inintial x
			int posY = 10;      //initial y
			int itemHeight = 28;
			int itemWidth = 81;
			
			// 67 + 10 = 77 is the title bar row; the Move/Copy button below is placed at titleY +
			// 3 so it sits inside the right end of that 38-pixel bar.
			titleY = posY + this.y0;
			//view background
            bkPanel = new GUIPanel(gui);
            bkPanel.init("news_bkg.png", x0, y0, z, WIDTH, HEIGHT, 0x000000, false, display);
            bkPanel.setVisible(false);
            bkPanel.draw();

            titleLabel = new GUILabel(gui);
			titleLabel.setBackColor(backColor);
			titleLabel.init("DOWNLOADED SONGS FOLDER", posX, titleY, z, 656, 38, display);
			titleLabel.setTextOffset(10, -3);
			titleLabel.setTextColor(0xFFFFFF);
			titleLabel.setHorizAlign(0);
			titleLabel.setTextFont(new GL_Font(fontName, 24));
			titleLabel.setVisible(false);
			titleLabel.draw();

            cellWeb = new ListCellSearch(gui);
			guiListSong = new GUICursorSongList(gui, cellWeb, GUIScrollList.ScrollType.Vertical);
            guiListSong.setBorderSize(0, 1, 0, 1);
			guiListSong.setCellLength ( itemHeight );
			// The list spans y 130 to 466. enter shrinks it by 225 to 111 pixels, so it ends at
			// 241, just above the info label at y 246.
			guiListSong.init(0xA9A9A9, posX, 130, z, 657, 336, 0);
            guiListSong.enableMouseDownEvent();
			guiListSong.setVisible( false );
			guiListSong.draw();
			// Because focus is given on mouse down, a click on a row also passes the hasFocus
			// check in enter, which the list's mouse-down handler calls.
			guiListSong.setFocusOnMouseDown(true);
            Program.help.add(guiListSong, "songlist");
            
            copiaincolla = new GUIButton(gui);
            
            copiaincolla.init("", 555, titleY + 3, z, 105, 32, display);
            copiaincolla.setBackColor(0xFFD101);
            copiaincolla.setText("Move/Copy");
            copiaincolla.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            copiaincolla.setTextColorForState(0x111111, GUIButton.States.DEFAULT);
            copiaincolla.setTextColorForState(0x111111, GUIButton.States.SELECTED);
            copiaincolla.setTextColorForState(0x666666, GUIButton.States.DISABLED);
            copiaincolla.setBackColorForState(0xFFD101, GUIButton.States.DEFAULT);
            copiaincolla.setBackColorForState(0xFF8000, GUIButton.States.SELECTED);
            copiaincolla.setBackColorForState(0xA9A9A9, GUIButton.States.DISABLED);
            copiaincolla.setState(GUIButton.States.DEFAULT);
            copiaincolla.setHorizAlign(6);
            copiaincolla.setVisible(false);
            copiaincolla.setTextOffset(1, -1);
            Program.help.add(copiaincolla, "copy_paste_web");
            copiaincolla.draw();


			//*** INFO VIEW ***

			// info song
			infoLabel = new GUILabel( gui );
			// The info panel fills the area freed when the list shrinks: this title row at y 246,
			// the left panel from y 242, and the four field labels 50 pixels apart at 297, 347,
			// 397 and 447.
			infoLabel.init("Info of song:", 96, 246, z, 575, 31, display);
			infoLabel.setTextColor(textColor);
			infoLabel.setBackColor(backcolorinfopanel);
			infoLabel.setHorizAlign(0);
			infoLabel.setTextFont(new GL_Font(fontName, 25 ));
			infoLabel.setVisible(false);
			infoLabel.draw();

            z = 1;

            posX = 10;
			posY = 10;
            titleY = posY + y0;
			//view background
            LeftPanel = new GUIPanel(gui);
            LeftPanel.init("left_panel.png", 0, 242, z, itemWidth + 7 , 250, 0x000000, false, display);
            LeftPanel.setVisible(false);
            LeftPanel.draw();

			//label title
			SongTitleLabel = new GUILabel( gui );
			SongTitleLabel.init("TITLE", 0, 297, z, itemWidth, itemHeight, display);
			SongTitleLabel.setTextColor(textColor);
			SongTitleLabel.setBackColor(backcolorinfopanel);
			SongTitleLabel.setTextOffset(10, -2);
			SongTitleLabel.setHorizAlign(0);
			SongTitleLabel.setTextFont(new GL_Font( fontName, 24 )); 
			SongTitleLabel.setVisible(false);
			SongTitleLabel.draw();

      //label artist
			artistlabel = new GUILabel( gui );
			artistlabel.init("ARTIST", 0, 347, z, itemWidth, itemHeight, display);
			artistlabel.setTextColor(textColor);
			artistlabel.setBackColor(backcolorinfopanel);
			artistlabel.setTextOffset(10, -2);
			artistlabel.setHorizAlign(0);
			artistlabel.setTextFont(new GL_Font( fontName, 24 )); 
			artistlabel.setVisible(false);
			artistlabel.draw();

      //label genre
			genrelabel = new GUILabel( gui );
			genrelabel.init("GENRE", 0, 397, z, itemWidth, itemHeight, display);
			genrelabel.setTextColor(textColor);
			genrelabel.setBackColor(backcolorinfopanel);
			genrelabel.setTextOffset(10, -2);
			genrelabel.setHorizAlign(0);
			genrelabel.setTextFont(new GL_Font( fontName, 24 )); 
			genrelabel.setVisible(false);
			genrelabel.draw();

            //label file
			filelabel = new GUILabel( gui );
			filelabel.init("FILE", 0, 447, z, itemWidth, itemHeight, display);
			filelabel.setTextColor(textColor);
			filelabel.setBackColor(backcolorinfopanel);
			filelabel.setTextOffset(10, -2);
			filelabel.setHorizAlign(0);
			filelabel.setTextFont(new GL_Font( fontName, 24 )); 
			filelabel.setVisible(false);
			filelabel.draw();


			//back button
			btnH = 23;

			backBtnInfo = new GUIButton(gui);
			// Close sits at the top of the 250-pixel left panel and is made visible only by enter,
			// together with the rest of the info panel.
			backBtnInfo.init("Close", 5, 250, z, 75, btnH, display);
			backBtnInfo.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			backBtnInfo.setTextColorForState(0xFFFFFF, GUIButton.States.DEFAULT);
			backBtnInfo.setTextColorForState(0xFFFFFF, GUIButton.States.SELECTED);
			backBtnInfo.setTextColorForState(0x666666, GUIButton.States.DISABLED);
			backBtnInfo.setBackColorForState(0x6F6F6F, GUIButton.States.DEFAULT);
			backBtnInfo.setBackColorForState(0xFF8000, GUIButton.States.SELECTED);
			backBtnInfo.setBackColorForState(0xA9A9A9, GUIButton.States.DISABLED);
			backBtnInfo.setState(GUIButton.States.DEFAULT);
			backBtnInfo.setHorizAlign(6);
			backBtnInfo.setTextOffset(1, -1);
			backBtnInfo.setVisible(false);
			backBtnInfo.draw();

        }

        
		//************************************************************************
		// list support functions
		protected object getSongAtIndex(int i)
		{
			// i must lie in [0, songList.Length); the count given to the list in showComponents is
			// songList.Length.
			return songList[i];
		}

		//************************************************************************
		//Setters
		public void setDatabase( Database db )
		{
			database = db;	
        }

        protected override void showComponents()
        {
            titleLabel.setVisible(true);
            titleLabel.draw();

            // Rescans the download folder on every show so that files added or removed since the
            // last visit appear. The list is then cleared, given the new count and reset to the
            // first entry.
            this.getDownloadedSongs();

            guiListSong.clear();
            guiListSong.getListCell();
            guiListSong.setItemsCount(songList.Length);

            guiListSong.scrollToItem(0);
            guiListSong.selectItemByIndex(0);

            guiListSong.setVisible(true);
            guiListSong.setFocus();
            guiListSong.draw();

            copiaincolla.setVisible(true);
            copiaincolla.draw();
            copiaincolla.enableMouseDownEvent();
            // Handlers are added with += on each show and removed with -= in hideComponents; a
            // second show without a hide in between would run each handler twice per click.
            // Removing with a new delegate instance works because C# delegates compare equal by
            // target and method.
            copiaincolla.OnMouseDown += new GUIBase.MouseDownEventHandler(copiasposta_OnMouseDown);

            backBtnInfo.enableMouseDownEvent();
            backBtnInfo.OnMouseDown += new GUIBase.MouseDownEventHandler(this.backBtnInfo_OnMouseDown);

            guiListSong.enableMouseDownEvent();
            guiListSong.OnMouseDown += new GUIBase.MouseDownEventHandler(this.guiListSong_OnMouseDown);

            Program.helpForm.setWindow("downloadweb_form");
        }

        protected virtual void guiListSong_OnMouseDown(object sender, int x, int y)
        {
            // A click on a row opens the info panel for the row that is now selected, through the
            // same path as the enter key.
            enter();
        }

        protected override void hideComponents()
        {
            titleLabel.setVisible(false);
            titleLabel.draw();

            guiListSong.setVisible(false);
            guiListSong.draw();

            // If the info panel is still open, the list gets its 225 pixels back before hiding, so
            // the next show starts at full height. The shrink in enter and the grows here, in
            // closeInfo and in the Close handler must stay paired.
            if (info.isVisible())
            {
                guiListSong.setSize(guiListSong.getCurW(), guiListSong.getCurH() + 225);
                info.Hide();

                LeftPanel.setVisible(false);
                LeftPanel.draw();
            }
            infoLabel.setVisible(false);
            infoLabel.draw();

            backBtnInfo.setVisible(false);
            backBtnInfo.draw();
            backBtnInfo.disableMouseDownEvent();
            backBtnInfo.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.backBtnInfo_OnMouseDown);

            copiaincolla.setVisible(false);
            copiaincolla.draw();
            copiaincolla.disableMouseDownEvent();
            copiaincolla.OnMouseDown -= new GUIBase.MouseDownEventHandler(copiasposta_OnMouseDown);

            SongTitleLabel.setVisible(false);
            artistlabel.setVisible(false);
            genrelabel.setVisible(false);
            filelabel.setVisible(false);

            filelabel.draw();
            SongTitleLabel.draw();
            artistlabel.draw();
            genrelabel.draw();

            guiListSong.disableMouseDownEvent();
            guiListSong.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.guiListSong_OnMouseDown);
        }

        /// <summary>
        /// The Close button reverses enter step by step. It grows the list by 225, hides the info
        /// form and the panel widgets, and re-enables the list's mouse-down event that enter turned
        /// off.
        /// </summary>
        private void backBtnInfo_OnMouseDown(object sender, int x, int y)
        {
            guiListSong.setSize(guiListSong.getCurW(), guiListSong.getCurH() + 225);
            guiListSong.draw();

            //option panel
            info.Hide();

            infoLabel.setVisible(false);
            infoLabel.draw();

            backBtnInfo.setVisible(false);
            backBtnInfo.draw();

            guiListSong.enableMouseDownEvent();

            LeftPanel.setVisible(false);
            LeftPanel.draw();

            //info encoder
            SongTitleLabel.setVisible(false);
            artistlabel.setVisible(false);
            genrelabel.setVisible(false);
            filelabel.setVisible(false);

            filelabel.draw();
            SongTitleLabel.draw();
            artistlabel.draw();
            genrelabel.draw();
        }

        /// <summary>
        /// Runs the same steps as the Close handler and is used by esc. It does not check whether
        /// the panel is open, so esc checks info.isVisible first to keep the 225-pixel grow from
        /// being applied twice.
        /// </summary>
        private void closeInfo()
        {
            guiListSong.setSize(
              guiListSong.getCurW(),
              guiListSong.getCurH() + 225);

            guiListSong.draw();
			

            //option panel
            info.Hide();

            infoLabel.setVisible(false);
            infoLabel.draw();

            backBtnInfo.setVisible(false);
            backBtnInfo.draw();


            guiListSong.enableMouseDownEvent();

            LeftPanel.setVisible(false);
            LeftPanel.draw();

            //info encoder
            SongTitleLabel.setVisible(false);
            artistlabel.setVisible(false);
            genrelabel.setVisible(false);
            filelabel.setVisible(false);

            filelabel.draw();
            SongTitleLabel.draw();
            artistlabel.draw();
            genrelabel.draw();
        }

        private void copiasposta_OnMouseDown(object sender, int x, int y)
        {
            // Playback that is running and not paused must be stopped before leaving, and nothing
            // happens if the user answers no. When playback is stopped or paused, the switch to
            // the copy form happens at once.
            if (Program.engine.isPlaying && !Program.engine.isPause)
            {
                Program.messageBox.ShowModal("SELECT MODE", "The selection will stop the song.\n Do you want to proceed?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
                if (Program.messageBox.result == true)
                {
                    Program.engine.DoStop();
                    Program.hideWebForm();
                    // The copy form is pointed at the download folder by setting
                    // Program.ActualPath before it is shown.
                    Program.ActualPath = Program.mediaBrowser.DownloadSongPath;
                    Program.showCopyForm();
                    return;
                }
            }
            else
            {
                Program.hideWebForm();
                Program.ActualPath = Program.mediaBrowser.DownloadSongPath;
                Program.showCopyForm();
            }
        }


        public void goToSong(SongInfos song, bool loadDownload)
        {
            // Finds the first entry with the same filename and moves the cursor, the selection and
            // the focus to it; with no match the list is left as it is.
            if (song.filename == null) return;
            for (int i = 0; i < songList.Length; i++)
            {
                if(songList[i].filename.Equals(song.filename))
                {
                    guiListSong.scrollToItem(i);
                    guiListSong.selectItemByIndex(i);
                    guiListSong.setFocus();
                    break;
                }
            }
        }


		//*******
		//*** Encoders
		public void encoderChanged(int n)
		{
			// Only the sign of n matters, at one step per call: n = 3 moves one row forward and n
			// = 0 does nothing. The call is ignored while the info panel is open or the list lacks
			// focus.
			if (guiListSong.hasFocus() && !info.isVisible())
			{
				if (n > 0)
				{
					guiListSong.moveCursorFrw();
				}
				else if (n < 0)
				{
					guiListSong.moveCursorBkw();
				}
			}
		}
		//*** pagina***
		public void scrollPage(int value)
		{
			int visibleCells;
		    int itemIdx; 

			if (guiListSong.hasFocus())
			{
					// A page is the distance between the first and last visible rows. First 10 and
					// last 20 give 10, so value 1 scrolls to row 20 and moves the selection down
					// 10 rows.
					visibleCells = guiListSong.getLastVisibleIndex() - guiListSong.getFirstVisibleIndex();

                    //scrolling
					itemIdx = guiListSong.getFirstVisibleIndex() + visibleCells*value;

					// Only the lower bound is clamped here: paging back from first row 4 with 10
					// visible cells gives -6, which becomes 0.
					if ( itemIdx < 0 )
						itemIdx = 0;

					guiListSong.scrollToItem( itemIdx );

					//selection
					itemIdx = guiListSong.getSelectedItemIndex() + visibleCells*value;

					if ( itemIdx < 0 )
						itemIdx = 0;

					guiListSong.selectItemByIndex( itemIdx );

			}
        }

       
        public bool esc()
        {
            // Returns true when esc was used to close the info panel, and false when there was
            // nothing to close.
            if ( info.isVisible() )
			{
				closeInfo();
				return true;
            }
            else
            {
                return false;
            }
        }

        public bool enter()
        {
            if (guiListSong.hasFocus() && !info.isVisible())
			{
                // Returns false only when the list has focus, the panel is closed and nothing is
                // selected. Every other path returns true, including an unfocused list and a
                // non-file entry.
                if(guiListSong.getSelectedItem() == null)
                    return false;

                else
                {
                    
                    SongInfos item = (SongInfos)guiListSong.getSelectedItem();


                    // Only file entries open the panel; other entry types from the folder scan
                    // stay selected and nothing else happens.
                    if ( item.type == EntryType.File )
					{
						// The list shrinks first so the info form and side panel have room below
						// it; see the 225-pixel layout in initializeComponents.
						guiListSong.setSize(
                            guiListSong.getCurW(), 
                            guiListSong.getCurH() - 225);

						guiListSong.draw();
						
                        //option panel
						info.setHalfScreen();
                        LeftPanel.setVisible(true);
                        LeftPanel.draw();

                        info.setFullWidth();

                        infoLabel.setVisible(true);
                        infoLabel.draw();

						info.Show();

						//back button
						backBtnInfo.setVisible(true);
                        backBtnInfo.draw();

                        //info encoder
                        SongTitleLabel.setVisible(true);
                        artistlabel.setVisible(true);
                        genrelabel.setVisible(true);
                        filelabel.setVisible(true);

                        SongTitleLabel.draw();
                        artistlabel.draw();
                        genrelabel.draw();
                        filelabel.draw();

                        info.LoadInfo(item);
                        // The heading is the translated prefix followed by the song's titolo
                        // field.
                        infoLabel.setText(string.Format(Program.translate("Info of song") + " {0}",item.titolo));

                        infoLabel.draw();

                        // Turned off while the panel is open so clicks on the list do not call
                        // enter again; closeInfo and the Close handler turn it back on.
                        guiListSong.disableMouseDownEvent();
                    }
                }	
			}
			return true;
        }

        //*****************************************
        //LIST OPERATION

        private void getDownloadedSongs()
        {
            Program.mediaBrowser.modified = true;
            // songList becomes the browser's vetActualFolder after scanning DownloadSongPath, so
            // it holds whatever entry types the scan returns; enter checks for EntryType.File.
            Program.mediaBrowser.ScanActualFolder(Program.mediaBrowser.DownloadSongPath, false);

            songList = Program.mediaBrowser.vetActualFolder;
        }

        public void changeValue(int value)
        {
            // Unlike encoderChanged, this moves |value| rows and skips the focus and info-panel
            // checks: -3 moves three rows back, 0 moves none.
            if (value < 0)
            {
                for(int i = 0; i < -value; i++)
                {
                    guiListSong.moveCursorBkw();
                }
            }
            else
            {
                for(int i = 0; i < value; i++)
                {
                    guiListSong.moveCursorFrw();
                }
            }
        }

	}
}
