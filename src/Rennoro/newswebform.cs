/*
 * Shows a weekly list of news songs fetched as XML from a web service and split into a MIDI list
 * and an MP3 list. Two toggle buttons choose the list, and the list control reads its items
 * through getSongAtIndex, which picks the list that matches the button states. Showing the view
 * fetches again when an order was placed or the UTC hour has changed since the last non-empty
 * fetch. Enter on a file entry shrinks the list and opens the shared download-info panel, and
 * enter, esc or a list click closes it. setNetwork and setDatabase must be called before the view
 * is first shown, because showing uses network, web and database.
 */
using System;
using GUI;
using System.Xml;
using System.Collections;
using System.IO;

namespace Rennoro
{
  class NewsWebForm : GUIView
  {
    public static int WIDTH = 679;
    public static int HEIGHT = 413;
    /// <summary>
    /// y0 shifts the title row and the status label down; z is the layer passed to every control's
    /// init.
    /// </summary>
    private  int y0 = 67, z = 1,x0;
    private uint backColor = 0x6F6F6F, backcolorinfopanel = 0xFFE100;
    private String fontName = "TitilliumMaps26L-750wt";
    /// <summary>
    /// The list is full height while the info panel is hidden and shrinks to the half height while
    /// the panel is open.
    /// </summary>
    private int listHeight_Full = 336, listHeight_Half = 111;
    private byte display;
    private GUILabel titleLabel, statusLabel;
    private ListCellWeb cellWeb;
    private GUICursorSongList guiListSong;
    private GUIButton mp3Btn, midiBtn, comingSoonBtn;
    private uint textColor;
    /// <summary>
    /// -1 can never equal a UTC hour (0–23), so the first show always fetches.
    /// </summary>
    private int updateHour = -1;
    /// <summary>
    /// songList holds every parsed song; the two format lists hold the same objects split by
    /// format, and they stay null until the first getNews.
    /// </summary>
    protected ArrayList songList;
    protected ArrayList songListMidi;
    protected ArrayList songListMp3;
    private NetworkConn network; 
    private WebConn web;
    private DownloadInfoForm downloadInfo;
    private Database database;

    protected override void initializeComponents()
    {
      // y is 77, so the title row sits at (10, 77), and the format buttons are placed 3 pixels
      // lower inside it.
      int x = 10, y = x + y0;
      titleLabel = new GUILabel(gui);
      titleLabel.setBackColor(backColor);
      titleLabel.init("NEWS OF THE WEEK", x, y, z, 656, 38, display);
      titleLabel.setTextColor(0xFFFFFF);
      titleLabel.setTextOffset(10, -2);
      titleLabel.setHorizAlign(0);
      titleLabel.setTextFont( new GL_Font(fontName, 24) );
      titleLabel.setVisible(false);
      titleLabel.draw();

      mp3Btn = new GUIButton(gui);
      mp3Btn.init("", 540, y + 3, z, 60, 32, display);
      mp3Btn.setBackColor(0xFFD101);
      mp3Btn.setText("Mp3");
      mp3Btn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
      mp3Btn.setTextColorForState(0x111111, GUIButton.States.DEFAULT);
      mp3Btn.setTextColorForState(0x111111, GUIButton.States.SELECTED);
      mp3Btn.setTextColorForState(0x666666, GUIButton.States.DISABLED);
      mp3Btn.setBackColorForState(0xFFD101, GUIButton.States.SELECTED);
      mp3Btn.setBackColorForState(0xFF8000, GUIButton.States.DEFAULT);
      mp3Btn.setBackColorForState(0xA9A9A9, GUIButton.States.DISABLED);
      mp3Btn.setState(GUIButton.States.DEFAULT);
      mp3Btn.setHorizAlign(6);
      mp3Btn.setVisible(false);
      mp3Btn.setTextOffset(1, -1);
      Program.help.add(mp3Btn, "mp3_web_btn");
      mp3Btn.draw();

      midiBtn = new GUIButton(gui);
      // The MIDI button sits 63 pixels right of the MP3 button, which is 60 wide, leaving a
      // 3-pixel gap. It starts SELECTED while MP3 starts DEFAULT, so the MIDI list is shown first.
      midiBtn.init("", 540 + 63, y + 3, z, 60, 32, display);
      midiBtn.setBackColor(0xFFD101);
      midiBtn.setText("Midi");
      midiBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
      midiBtn.setTextColorForState(0x111111, GUIButton.States.DEFAULT);
      midiBtn.setTextColorForState(0x111111, GUIButton.States.SELECTED);
      midiBtn.setTextColorForState(0x666666, GUIButton.States.DISABLED);
      midiBtn.setBackColorForState(0xFFD101, GUIButton.States.SELECTED);
      midiBtn.setBackColorForState(0xFF8000, GUIButton.States.DEFAULT);
      midiBtn.setBackColorForState(0xA9A9A9, GUIButton.States.DISABLED);
      midiBtn.setState(GUIButton.States.SELECTED);
      midiBtn.setHorizAlign(6);
      midiBtn.setVisible(false);
      midiBtn.setTextOffset(1, -1);
      Program.help.add(midiBtn, "midi_web_btn");
      midiBtn.draw();

      comingSoonBtn = new GUIButton( gui );
      // The placeholder spans x 403–523, just left of the MP3 button. It is created DISABLED, and
      // no handler is attached to it.
      comingSoonBtn.init( "", 403, y + 3, z, 120, 32, display );
      comingSoonBtn.setBackColor( 0xFFD101 );
      comingSoonBtn.setText( "Coming soon" );
      comingSoonBtn.setTextFont( new GL_Font( "TitilliumMaps26L-750wt", 20 ) );
      comingSoonBtn.setTextColorForState( 0x111111, GUIButton.States.DEFAULT );
      comingSoonBtn.setTextColorForState( 0x111111, GUIButton.States.SELECTED );
      comingSoonBtn.setTextColorForState( 0x666666, GUIButton.States.DISABLED );
      comingSoonBtn.setBackColorForState( 0xFFD101, GUIButton.States.DEFAULT );
      comingSoonBtn.setBackColorForState( 0xFF8000, GUIButton.States.SELECTED );
      comingSoonBtn.setBackColorForState( 0xA9A9A9, GUIButton.States.DISABLED );
      comingSoonBtn.setState( GUIButton.States.DISABLED );
      comingSoonBtn.setHorizAlign( 6 );
      comingSoonBtn.setVisible( false );
      comingSoonBtn.setTextOffset( 1, -1 );
      comingSoonBtn.draw();

      cellWeb = new ListCellWeb( gui );
      guiListSong = new GUICursorSongList(gui, cellWeb, GUIScrollList.ScrollType.Vertical);
      guiListSong.setBorderSize( 0, 1, 0, 1);
      guiListSong.setCellLength( 28 );
      guiListSong.init(0xFFFFFF, 10, 130, z, 657, listHeight_Full, 0);
      guiListSong.enableMouseDownEvent();
      guiListSong.setVisible(false);
      guiListSong.draw();
      guiListSong.setFocusOnMouseDown(true);
      Program.help.add(guiListSong, "songlist");

      statusLabel = new GUILabel(gui);
      // Centred vertically at 67 + 413 / 2 = 273 (integer division) across the whole form width,
      // it is hidden until a fetch fails.
      statusLabel.init( "offline", 0, y0 + HEIGHT / 2, z, WIDTH, 28, display );
      statusLabel.setTextColor(textColor);
      statusLabel.setBackColor(0xFFFFFF);
      statusLabel.setHorizAlign(6);
      statusLabel.setTextFont(new GL_Font(fontName, 24));
      statusLabel.setVisible(false);
      statusLabel.draw();
    }

    public NewsWebForm(GUIController gCtrl)
      : base(gCtrl)
    {
      // The controls must exist before the delegate is set. The count is 0 because the song lists
      // are still null, so the list must not ask getSongAtIndex for items yet.
      initializeComponents();
      guiListSong.setItemDelegate( new ListItemDelegate( getSongAtIndex ) );
      guiListSong.setItemsCount( 0 );
      guiListSong.draw();

      downloadInfo = Program.downloadInfoForm;
    }

    public void setNetwork( NetworkConn net, WebConn w )
    {
      network = net;
      web = w;
    }
    public void setDatabase ( Database db)
    {
      database = db;
    }

    protected override void showComponents()
    {
      titleLabel.setVisible(true);
      titleLabel.draw();
      mp3Btn.setVisible(true);
      mp3Btn.draw();
      midiBtn.setVisible(true);
      midiBtn.draw();

      comingSoonBtn.setVisible( true );
      comingSoonBtn.draw();

      statusLabel.setVisible( false );
      statusLabel.draw();

      downloadInfo.Hide();

      Program.activityIndicator.setTitle( "LOADING NEWS...");
      Program.activityIndicator.Show();

      // Example: a successful fetch during UTC hour 14 stores 14, so later shows in that hour
      // reuse the lists, and the first show at 15:00 or later fetches again. Empty results leave
      // updateHour alone, so they are retried on every show.
      if( downloadInfo.hasOrdered || DateTime.UtcNow.Hour != updateHour )
          getNews();

      guiListSong.setSize(guiListSong.getCurW(), listHeight_Full);
      guiListSong.enableMouseDownEvent();
      // Handlers are added on every show and removed in hideComponents. Removing works with a new
      // delegate instance because delegates compare by target and method.
      guiListSong.OnMouseDown += new GUIBase.MouseDownEventHandler(guiListSong_OnMouseDown);
      guiListSong.setVisible(true);
      guiListSong.setFocus();

      // After this clear, refreshList sets the count again from whichever format list is selected.
      if ( network.Download || !network.NetIsLinked )
          guiListSong.clear();

      refreshList();
      guiListSong.draw();

      mp3Btn.enableMouseDownEvent();
      mp3Btn.OnMouseDown += new GUIBase.MouseDownEventHandler(mp3Midi_OnMouseDown);
      midiBtn.enableMouseDownEvent();
      midiBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(mp3Midi_OnMouseDown);

      Program.activityIndicator.Hide();
      Program.helpForm.setWindow( "newsweb_form" );
    }

    /// <summary>
    /// The item count comes from the list of whichever format button is SELECTED, and the view then
    /// jumps to and selects the first item. If neither button is selected, the count is left
    /// unchanged.
    /// </summary>
    private void refreshList()
    {
      if( midiBtn.getState() == GUIButton.States.SELECTED )
          guiListSong.setItemsCount( songListMidi.Count );
      else if( mp3Btn.getState() == GUIButton.States.SELECTED )
          guiListSong.setItemsCount( songListMp3.Count );

      guiListSong.scrollToItem(0);
      guiListSong.selectItemByIndex(0);
    }

    protected override void hideComponents()
    {
      titleLabel.setVisible(false);
      titleLabel.draw();
      mp3Btn.setVisible(false);
      mp3Btn.draw();
      midiBtn.setVisible(false);
      midiBtn.draw();

      comingSoonBtn.setVisible( false );
      comingSoonBtn.draw();

      downloadInfo.Hide();

      guiListSong.disableMouseDownEvent();
      guiListSong.OnMouseDown -= new GUIBase.MouseDownEventHandler(guiListSong_OnMouseDown);
      guiListSong.setVisible(false);
      guiListSong.draw();

      mp3Btn.disableMouseDownEvent();
      mp3Btn.OnMouseDown -= new GUIBase.MouseDownEventHandler(mp3Midi_OnMouseDown);
      midiBtn.disableMouseDownEvent();
      midiBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(mp3Midi_OnMouseDown);

      statusLabel.setVisible(false);
      statusLabel.draw();
    }

    protected virtual void guiListSong_OnMouseDown(object sender, int x, int y)
    {
      enter();
    }

    private void closeDownloadInfoForm()
    {
      guiListSong.setSize(guiListSong.getCurW(), listHeight_Full);
      guiListSong.draw();
      downloadInfo.Hide();
      guiListSong.enableMouseDownEvent();
    }

    /// <summary>
    /// Both format buttons share this handler and it ignores sender. It flips to MP3 when MP3 is
    /// not selected, and otherwise flips to MIDI, so clicking the already-selected button also
    /// switches lists.
    /// </summary>
    private void mp3Midi_OnMouseDown(object sender, int x, int y)
    {
      if( mp3Btn.getState() == GUIButton.States.DEFAULT )
      {
        midiBtn.setState( GUIButton.States.DEFAULT );
        midiBtn.draw();
        mp3Btn.setState( GUIButton.States.SELECTED );
        mp3Btn.draw();
        refreshList();
      }
      else
      {
        midiBtn.setState(GUIButton.States.SELECTED);
        midiBtn.draw();
        mp3Btn.setState(GUIButton.States.DEFAULT);
        mp3Btn.draw();
        refreshList();
      }
    }

    /// <summary>
    /// Item delegate for the list. Any state other than MIDI SELECTED reads the MP3 list, and i
    /// must be within that list's count.
    /// </summary>
    protected object getSongAtIndex(int i)
    {
      if( midiBtn.getState() == GUIButton.States.SELECTED )
        return songListMidi[ i ];

      else return songListMp3[ i ];
    }

    /// <summary>
    /// Only the sign of n counts: one cursor step per call, whatever its size. The cursor does not
    /// move while the info panel is open.
    /// </summary>
    public void encoderChanged(int n)
    {
      if (guiListSong.hasFocus() && !downloadInfo.isVisible() )
      {
        if ( n > 0 )
          guiListSong.moveCursorFrw();
        else if ( n < 0 )
          guiListSong.moveCursorBkw();
      }
    }

    public void scrollPage(int value)
    {
      int nRows = 0,
          itemToHover = 0;

      if (guiListSong.hasFocus())
      {
        // nRows is the visible span. With rows 10 through 21 visible, nRows is 11, and value 1
        // moves both the view start and the selection forward by 11.
        nRows = guiListSong.getLastVisibleIndex() - guiListSong.getFirstVisibleIndex();
        itemToHover = guiListSong.getFirstVisibleIndex() + nRows * value;
        // Only the lower end is clamped: with the first visible row 5 and value -1, the target is
        // -6, which becomes 0.
        if (itemToHover < 0)
          itemToHover = 0;
        guiListSong.scrollToItem(itemToHover);

        itemToHover = guiListSong.getSelectedItemIndex() + nRows * value;
        if (itemToHover < 0)
          itemToHover = 0;
        guiListSong.selectItemByIndex(itemToHover);
      }
    }

    /// <summary>
    /// true means the key was used to close the info panel; false lets the caller handle it.
    /// </summary>
    public bool esc()
    {
      if (downloadInfo.isVisible() == true)
      {
        closeDownloadInfoForm();
        return true;
      }

      return false;
    }

    /// <summary>
    /// An open info panel is closed first and nothing else happens. Otherwise a selected File entry
    /// opens the panel with that song. The result is false only when the focused list has no
    /// selection.
    /// </summary>
    public bool enter()
    {
      if (downloadInfo.isVisible() == true)
      {
        closeDownloadInfoForm();
        return true;
      }
      if (guiListSong.hasFocus() && !downloadInfo.isVisible())
      {
        if (guiListSong.getSelectedItem() == null)
          return false;
        
        SongInfos song = (SongInfos)guiListSong.getSelectedItem();

        if (song.type == EntryType.File)
        {
          // The list shrinks to the half height to make room for the panel. Its mouse-down events
          // stay off until closeDownloadInfoForm turns them back on, so list clicks don't reach
          // enter while the panel is open.
          guiListSong.setSize(guiListSong.getCurW(), listHeight_Half);
          guiListSong.draw();
          downloadInfo.setFullWidth(true);
          downloadInfo.setHalfScreen();
          downloadInfo.setHeaderVisible(true);
          downloadInfo.setDisposeDelegate(new InfoFormDisposeDelegate(closeDownloadInfoForm));
          downloadInfo.Show();
          downloadInfo.setHeaderText(String.Format(Program.translate("Info of song")+" \"{0}\"", song.titolo));
          downloadInfo.LoadInfo( song );
          downloadInfo.setHeaderText(String.Format(Program.translate("Info of song")+" \"{0}\"", song.titolo));
          guiListSong.disableMouseDownEvent();
        }
      }
      return true;
    }

    /// <summary>
    /// Replaces all three lists on every call, even when the fetch returns nothing.
    /// </summary>
    private void getNews()
    {
        songList = newsOnSongservice();
        songListMidi = new ArrayList();
        songListMp3 = new ArrayList();

        if( songList.Count > 0 )
        {
            downloadInfo.hasOrdered = false;
            updateHour = DateTime.UtcNow.Hour;
        }

        for( int i = 0; i < songList.Count; i++ )
        {
            // Format 0 goes to MIDI and 1 to MP3; any other value lands in neither list.
            if( ((SongInfos)songList[ i ]).format == 0 )
                songListMidi.Add( songList[ i ] );

            if( ((SongInfos)songList[ i ]).format == 1 )
                songListMp3.Add( songList[ i ] );
        }
    }
    /// <summary>
    /// Returns an empty list when the web connection is not associated, when the request fails
    /// (which also shows the status label), or when the reply has no list element. The user id is
    /// added to the query only when someone is logged in.
    /// </summary>
    public ArrayList newsOnSongservice()
    {
      ArrayList l = new ArrayList();
      string userId;

      if( web.isAssociated() )
      {
        if( database.isUserLogged() )
          userId = "&id_user=" + (Program.user.id);
        else
          userId = "";

        if (web.GetXmlContentAndWait( "/service/songlist_news.php", "lang=2" + userId))
        {
          XmlDocument xmlDoc = web.xmlOutput;

          // The path is absolute, so it matches list elements under a root named
          // songservice_message, and only the first match is read.
          XmlNodeList xnodeTable = xmlDoc.DocumentElement.SelectNodes("/songservice_message/list");
          // Expects at least one list element under songservice_message; with none, the empty list
          // is returned.
          if (xnodeTable.Count == 0)
            return l;
          XmlNodeList xnodeList = xnodeTable[0].ChildNodes;
          XmlNodeList xChilds;

          for (int i = 0; i < xnodeList.Count; i++)
          {
            // Children other than song elements are skipped. Within a song, unknown child elements
            // are ignored, and a repeated element overwrites the earlier value.
            if (xnodeList[i].Name == "song")
            {
              SongInfos song = new SongInfos();
              song.type = EntryType.File;
              song.web = "songshop.example";

              xChilds = xnodeList[i].ChildNodes;
              for (int j = 0; j < xChilds.Count; j++)
              {
                if (xChilds[j].Name == "title")
                  song.titolo = xChilds[j].InnerText;
                else if (xChilds[j].Name == "authors")
                  song.autore = xChilds[j].InnerText;
                else if (xChilds[j].Name == "interpreters")
                  song.interprete = xChilds[j].InnerText;
                else if (xChilds[j].Name == "genre")
                  song.genere = xChilds[j].InnerText;
                else if (xChilds[j].Name == "format")
                  song.format = (short)(xChilds[j].InnerText == "MIDI" ? 0 : 1);
                else if (xChilds[j].Name == "productid")
                  song.product_id = xChilds[j].InnerText;
                else if (xChilds[j].Name == "songid")
                  song.song_id = xChilds[j].InnerText;
                else if (xChilds[j].Name == "download" && xChilds[j].InnerText == "true")
                    song.download = true;
              }
              l.Add(song);
            }
          }
        }
        else
        {
          statusLabel.setText("No internet connection");
          statusLabel.setVisible(true);
          statusLabel.draw();
        }
      }
      return l;
    }

    /// <summary>
    /// Moves the cursor one step per unit of value, backward for negative values; 0 does nothing.
    /// Example: -3 calls moveCursorBkw three times.
    /// </summary>
    public void changeValue( int value )
    {
      if( value < 0 )
      {
        for( int i = 0; i < -value; i++ )
          guiListSong.moveCursorBkw();
      }
      else
      {
        for( int i = 0; i < value; i++ )
          guiListSong.moveCursorFrw();
      }
    }

  }
}
