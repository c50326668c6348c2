/*
 * Screen shown while songs download: a title, two fixed messages, the song title, a stop button,
 * and a progress bar made of two panels with the same place and size. initializeComponents builds
 * everything hidden. showComponents and hideComponents switch visibility and attach or detach the
 * button handler. setFileDownload supplies the title and total size, and each setVal call resizes
 * the front panel to the downloaded share. Stop asks the global network connection to stop the
 * download.
 */
using GUI;

namespace Rennoro
{
	//form di lavoro che visualizza il nome della canzone che sta per essere aggiunta
	//alla playlist da un sito internet o il sito che la cartella che sta per essere aggiunta
	internal class DownloadingWebForm: GUIView
	{
		public static int WIDTH= 656+23;
		public static int HEIGHT=413;

		/// <summary>
		/// initializeComponents runs from the constructor, after the field initializers have set
		/// y0, z, the colors and the font name, all of which it reads.
		/// </summary>
		public DownloadingWebForm(GUIController gCtrl):base(gCtrl)
		{
			initializeComponents();
		}

		public void setNetwork(NetworkConn net, WebConn w)
		{
			network=net;
			web=w;
		}

		protected override void showComponents()
		{				
			titleLabel.setVisible(true);
			titleLabel.draw();

			// The message text is set again on every show.
			infoLabel.setText("You can't access web services while downloading songs.\nPlease wait...");
			infoLabel.setVisible(true);
			infoLabel.draw();

			infoLabel2.setVisible(true);
			infoLabel2.draw();

			titleSongLabel.setVisible(true);
			titleSongLabel.draw();

			backPanel.setVisible(true);
			backPanel.draw();
			
			btnStop.setVisible(true);
			btnStop.draw();

			// The handler is added on every show and removed on every hide, so the two calls must
			// stay paired. Two shows without a hide would add it twice, and one press would then
			// call stop twice.
			btnStop.enableMouseDownEvent();
			btnStop.OnMouseDown +=new GUIBase.MouseDownEventHandler(btnStop_OnMouseDown);

			// forePanel is drawn after backPanel so the progress fill appears over the grey track.
			forePanel.setVisible(true);
			forePanel.draw();
		}
		
		public void setFileDownload(string titolo,long size)
		{
			titleSongLabel.setText("DOWNLOADING\n"+titolo);	
			// size is the divisor in setVal and must be nonzero before setVal runs.
			this.size=size;
		}
		public void setVal(long val )
		{
			// The width is val*656/size, worked out in long arithmetic and then cast. With size
			// 2000 and val 500 the bar is 164 px wide. With the initial size of 100, val reads as
			// a percentage: 50 gives 328 px.
			forePanel.setSize((int)((val*656)/size),50);
			forePanel.draw();
		}

		private void btnStop_OnMouseDown(object sender, int x, int y)
		{
			// Uses the static Program.networkConn, not the network field set by setNetwork.
			Program.networkConn.setStopDownload();
		}


				
		protected override void hideComponents()
		{	
			titleLabel.setVisible(false);
			titleLabel.draw();

			infoLabel.setVisible(false);
			infoLabel.draw();

			infoLabel2.setVisible(false);
			infoLabel2.draw();

			titleSongLabel.setVisible(false);
			titleSongLabel.draw();

			backPanel.setVisible(false);
			backPanel.draw();
			
			btnStop.setVisible(false);
			btnStop.draw();

			btnStop.disableMouseDownEvent();
			// Removing through a new delegate of the same method works because delegate equality
			// compares the target and the method.
			btnStop.OnMouseDown -=new GUIBase.MouseDownEventHandler(btnStop_OnMouseDown);

			forePanel.setVisible(false);
			forePanel.draw();	
		}	

		protected override void initializeComponents()
		{
			int posX	= 10;
			int posY;
			int sp=1;
			int dim=50;

			// Controls are stacked downward from y 77: title at 77, info at 147, info2 at 217,
			// song title at 297, button at 375, panels at 417.
			posY=10+y0;

			titleLabel = new GUILabel(gui);
			titleLabel.setBackColor(backColor);
			titleLabel.init("DOWNLOADING...", posX, posY, z, 656, 38, display);
			titleLabel.setTextColor(0xffffff);
			titleLabel.setTextOffset(10, -2*sp);
			titleLabel.setHorizAlign(0);
			titleLabel.setTextFont(new GL_Font(fontName, 24));
			titleLabel.setVisible(false);
			titleLabel.draw();
			posY+=70;

			infoLabel = new GUILabel(gui);
			infoLabel.setBackColor(0xffffff);
			infoLabel.init("You can't access web services while downloading songs.\nPlease wait...", posX, posY, z, 656, 70, display);
			infoLabel.setTextColor(textColor);
			infoLabel.setRowHeight(35);
			infoLabel.setHorizAlign(6);		
			infoLabel.setTextFont(new GL_Font(fontName, 32));
			infoLabel.setVisible(false);
			infoLabel.draw();
			posY+=70;
			
			infoLabel2 = new GUILabel(gui);
			infoLabel2.setBackColor(0xffffff);
			infoLabel2.init("You will be notified when download is done.", posX, posY, z, 656, 70, display);
			infoLabel2.setTextColor(textColor);
			infoLabel2.setRowHeight(35);
			infoLabel2.setHorizAlign(6);		
			infoLabel2.setTextFont(new GL_Font(fontName, 32));
			infoLabel2.setVisible(false);
			infoLabel2.draw();
			posY+=80;

			titleSongLabel = new GUILabel(gui);
			titleSongLabel.setBackColor(0xffffff);
			titleSongLabel.init("DOWNLOADING\nTitolo della canzone", posX, posY, z, 656, 65, display);
			titleSongLabel.setTextColor(textColor);
			titleSongLabel.setRowHeight(35);
			titleSongLabel.setHorizAlign(6);		
			titleSongLabel.setTextFont(new GL_Font(fontName, 30));
			titleSongLabel.setVisible(false);
			titleSongLabel.draw();
			posY+=75;
			
			btnStop = new GUIButton(gui);
			btnStop.init("",  505, posY+3, z, 160, 32, display);
			btnStop.setBackColor(0xffd101);
			btnStop.setText("STOP DOWNLOAD");
			btnStop.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			btnStop.setTextColorForState(0x111111, GUIButton.States.DEFAULT);
			btnStop.setTextColorForState(0x111111, GUIButton.States.SELECTED);
			btnStop.setTextColorForState(0x666666, GUIButton.States.DISABLED);
			btnStop.setBackColorForState(0xffd101, GUIButton.States.SELECTED);
			// The button is orange in DEFAULT and yellow in SELECTED; the help entry ties it to
			// the key stop_download.
			btnStop.setBackColorForState(0xff8000, GUIButton.States.DEFAULT);
			btnStop.setBackColorForState(0xA9A9A9, GUIButton.States.DISABLED);
			btnStop.setState(GUIButton.States.DEFAULT);
			btnStop.setHorizAlign(6);
			btnStop.setVisible(false);		
			btnStop.setTextOffset(1, -1);
			Program.help.add(btnStop,"stop_download");
			btnStop.draw();
			posY+=45;

			backPanel = new GUIPanel(gui);
			backPanel.init(backColor2, posX, posY, z, 656, dim, display);
			backPanel.setVisible(false);
			backPanel.draw();
			
			forePanel = new GUIPanel(gui);
			// forePanel starts at full width; setVal then resizes it to the progress share.
			forePanel.init(backcolorinfopanel, posX, posY, z, 656, dim, display);
			forePanel.setVisible(false);
			forePanel.draw();
		}		

		private NetworkConn network;
		private WebConn web;

		private int x0=0;
		private byte display;

		private GUIPanel backPanel;

		private GUIPanel forePanel;

		private GUILabel titleLabel;
		private GUILabel infoLabel;
		private GUILabel infoLabel2;
		private GUILabel titleSongLabel;
		private GUIButton btnStop;

		private long size=100;

		private int y0=67;
		private int z=1;
		private uint textColor = 0x000000;
		private uint backColor  = 0x6f6f6f;
		private uint backcolorinfopanel  = 0xffb600;
		private uint backColor2  = 0xdfdfdf;

		private string fontName= "TitilliumMaps26L-750wt";
	}
}
