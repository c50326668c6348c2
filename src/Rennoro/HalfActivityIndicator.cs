/*
 * Shows a busy overlay made of two panels: an opaque black panel and a partly transparent activity
 * indicator. Both are drawn hidden on creation, then shown or hidden together. minimize moves the
 * indicator to (0, 430), and hiding returns it to (0, 243), the coordinates it is created with, so
 * each show starts from the same place.
 */
using System.Drawing;

namespace Rennoro
{
    class HalfActivityIndicator:GUI.GUIView
    {
        private GUI.GUIHalfActivityIndicator guiAI;
        private GUI.GUIPanel upper;

        public HalfActivityIndicator(GUI.GUIController gCtrl): base(gCtrl)
        {
            initializeComponents();
        }

        protected override void initializeComponents()
        {
            upper = new GUI.GUIPanel(gui);
            upper.init((uint)Color.Black.ToArgb(), 0, 0, 2, 800, 240, (byte)0);
            upper.setAlpha(255);
            upper.setVisible(false);
            upper.draw();

            guiAI = new GUI.GUIHalfActivityIndicator(gui);
            guiAI.init(0x111111, 0, 243, 2, 800, 237, 0);
            guiAI.setAlpha(100);
            guiAI.setVisible(false);
            guiAI.draw();
        }

        protected override void showComponents()
        {
            upper.setVisible(true);
            upper.draw();
            guiAI.setVisible(true);
            guiAI.draw();
            // Blocks the calling thread for 100 ms after drawing, as hideComponents does.
            System.Threading.Thread.Sleep(100);
        }

        public void minimize()
        {
            guiAI.setPos(0, 430);
        }
        public void setTitle(string s)
        {
            guiAI.setTitle(s);
        }

        protected override void hideComponents() 
        {
            guiAI.setVisible(false);
            guiAI.setPos(0, 243);
            guiAI.draw();
            upper.setVisible(false);
            upper.draw();
            System.Threading.Thread.Sleep(100);
        }
    }
}
