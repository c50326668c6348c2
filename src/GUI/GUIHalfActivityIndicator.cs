using System.Threading;

namespace GUI
{
    /// <summary>
    /// Small visual indicator that communicate to the user that something is being done in background
    /// while the insensitive view is half transparent. Typically used for waiting labels.
    /// </summary>
   internal class GUIHalfActivityIndicator:GUIBase
    {
        private int         totImgFrame;
        private GUIPanel    indicator;
        private GUILabel    wait;

        private Thread      animationThread;

        private bool sali = true;

        public GUIHalfActivityIndicator(GUIController gCtrl) : base(gCtrl)
        {
                totImgFrame = 0;
                indicator = null;
                // This thread is never started: setVisible(true) starts a new one each time the
                // overlay is shown, and animationLoop ends as soon as visible is false.
                animationThread = new Thread(animationLoop);
                animationThread.Name = "GUIHalfActivityIndicator";
        }

        /// <summary>
        /// Init parameters
        /// </summary>
        /// <param name="bkColor">the color of the rounded rect at the center of the indicator</param>
        /// <param name="x">x pos</param>
        /// <param name="y">y pos</param>
        /// <param name="z">z pos</param>
        /// <param name="w">width</param>
        /// <param name="h">height</param>
        public virtual void init(uint bkColor, int x, int y, int z, int w, int h, byte display)
        {
            int indCoord;
            
            // Centres the 80x80 spinner. Example: x 0 and w 480 give 200.
            indCoord = x + (w - 80) / 2;
            int yWait = y + (h - 80) / 2;

            totImgFrame = 8;

            if (createWithColor(bkColor, w, h, z, display))
            {
                // The base is set up only when the coloured background is created; the spinner and
                // label are still built either way.
                base.init(x, y, w, h, 0, 0, true);
            }
           
           
            this.indicator = new GUIPanel(this.controller) ;
            // The panel holds 8 frames, so frame numbers 0 to 7 are valid.
            this.indicator.init ("waitingHalf_?.png", indCoord, yWait, z, 80, 80, this.totImgFrame, true, display);
            this.indicator.setFrameNumber (0);
            this.indicator.setVisible (false);
            this.indicator.draw ();
            
            
            this.wait = new GUILabel(this.controller);
            this.wait.setBackColor(0xFF000000);
            // The label sits 80 pixels left of the spinner and 50 pixels below its top, 250 wide,
            // so the text is centred under the spinner.
            this.wait.init("PLEASE WAIT...", indCoord - 80, yWait + 50, z, 250, 30, 0);
            this.wait.setHorizAlign(6);
            this.wait.setTextFont (new GL_Font("TitilliumMaps26L-750wt", 25));
            this.wait.setTextColor (0xFFFFFF);
            
        }

        public override void draw()
        {
            base.draw();
            this.indicator.draw();

        }

        public override void setAlpha(byte alpha)
        {
            base.setAlpha(alpha);
        }

        public override void setVisible(bool visible)
        {
            base.setVisible (visible);
            this.indicator.setVisible (visible);
            this.draw ();
            if (visible && !animationThread.IsAlive)
            {
                animationThread = new Thread(animationLoop);
                animationThread.Name = "GUIHalfActivityIndicator";
                animationThread.Start();
            }
           
            this.wait.setVisible (visible);
            this.wait.draw (); 
        }

        public override void setPos(int x, int y)
        {
            int oldX = this.getPosX();
            int oldY = this.getPosY();
            base.setPos(x, y);
            // Moves the spinner by the same shift as the frame.
            int newx = this.indicator.getPosX() + (x - oldX);  
            int newy = this.indicator.getPosY() + (y - oldY);  
            this.indicator.setPos(newx, newy);
            
            int indCoord;
            indCoord = x + (this.getCurW() - 80) / 2;
            int yWait = y + (this.getCurH() - 80) / 2;
            this.wait.setPos(indCoord - 80, yWait + 50);
        }

        public override void setSize(int width, int height)
        {
               base.setSize(width, height);
               // The spinner is centred here using 130 instead of the 80 used in init and setPos.
               int indx = this.getPosX() + (width - 130) / 2;
               int indy = this.getPosY() + (height - 130) / 2;
               this.indicator.setPos(indx, indy);
               
        }

        public void setTitle(string title)
        {
               this.wait.setText(title);
        }

           /// <summary>
        /// creates the animation thread at the current X / Y
        /// </summary>
        private void animationLoop()
        {
             // The loop stops when visible goes false, so the thread ends instead of running
             // forever after the overlay is hidden.
             while(this.visible)
             {
                  int newFrameNumber = this.indicator.getFrameNumber();

                  if(sali)
                     newFrameNumber++;
                  else newFrameNumber--;

                  
                  // Wraps after frame 7 back to 0. sali is never cleared, so the count only runs
                  // forward.
                  if(newFrameNumber > 7)
                     newFrameNumber = 0;
                  

                   this.indicator.setFrameNumber(newFrameNumber);
                    this.indicator.draw();
                    // About 10 frames per second.
                    Thread.Sleep(100);

             }
             
        }
    }
}
