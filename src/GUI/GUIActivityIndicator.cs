/*
 * Shows a panel with a centred 130×130 frame-animated image and a text label, and animates the
 * image on a background thread while the panel is shown. init builds the indicator panel and the
 * label. setVisible(true) starts a new thread that steps the frame every 100 ms; the loop ends
 * once the inherited visible flag goes false. The layout calls keep the image centred in the
 * panel, or offset from it by the same amount.
 */
using System.Threading;

namespace GUI
{
	internal class GUIActivityIndicator : GUIBase
	{
		public GUIActivityIndicator(GUIController gCtrl) : base(gCtrl)
        {
			totImgFrame = 0;
            indicator = null;
            animationThread = new Thread(new ThreadStart(animationLoop));
            animationThread.Name = "GUIActivityIndicator";
        }

		public virtual void init(uint bkColor, int x, int y, int z, int w, int h, byte display)
		{
            // Centres the 130-pixel image in the panel: with x = 0 and w = 800, curX = 335.
            int curX = x + (w - 130) / 2;
            int curY = y + (h - 130) / 2;
			totImgFrame = 8;
			if( createWithColor(bkColor, w, h, z, display) )
				base.init(x,y,w,h,0,0,true);
            indicator = new GUIPanel(controller);
            indicator.init("waiting_?.png", curX, curY, z, 130, 130, totImgFrame, true, display);
            indicator.setFrameNumber(0);
            wait = new GUILabel(controller);
            wait.setBackColor(0xFF000000);
            wait.init("PLEASE WAIT...", 280, 320, z, 250, 40, 0);
            wait.setHorizAlign(6);
            wait.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 38));
            wait.setTextColor(0xFFFFFF);
        }
		
		public override void draw()
		{
			base.draw();
			indicator.draw();
		}
		public void setTitle(string title)
		{
			wait.setText(title);
		}
		public override void setAlpha(byte alpha)
		{
			base.setAlpha(alpha);
		}
		public override void setVisible(bool visible)
		{
			base.setVisible(visible);
			draw();
			indicator.setVisible(visible);
            wait.setVisible(visible);
            wait.draw();
            if (visible)
            {
                // Each show starts a fresh thread; the thread built in the constructor is replaced
                // here before it is ever started.
                animationThread = new Thread(new ThreadStart(animationLoop));
                animationThread.Name = "GUIActivityIndicator";
                animationThread.Start();
            }
		}
		public override void setPos(int x, int y)
		{
			// Moves the image by the same delta as the panel so its offset is kept: a panel moved
			// from 100 to 150 shifts the image from 435 to 485.
			int curX = indicator.getPosX() + (x-getPosX());
			int curY = indicator.getPosY() + (y-getPosY()); 
			base.setPos(x,y);
			indicator.setPos(curX,curY);
		}
		
		public override void setSize(int width, int height)
		{
			base.setSize(width,height);
			int curX = getPosX() + (width - 130) / 2;
			int curY = getPosY() + (height - 130) / 2;
			indicator.setPos(curX, curY);
		}

        void animationLoop()
        {
            int f;
            // Exits once setVisible(false) clears visible; frames advance 0..7 and then wrap to 0,
            // one step per 100 ms.
            while (visible)
            {
                f = indicator.getFrameNumber();
                if (sali)
                    f++;
                else
                    f--;
                if (f > 7)
                {
                    f = 0;
                }
                indicator.setFrameNumber(f);
                indicator.draw();
                Thread.Sleep(100);
            }
        }

        private int totImgFrame;
		private GUIPanel indicator;
        private GUILabel wait;
        private Thread animationThread;
        private bool sali = true;
	}
}
