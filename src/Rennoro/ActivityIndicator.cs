/*
 * Shows a full-screen busy overlay. The indicator widget is built hidden at construction. The
 * view's show and hide overrides then reveal or hide it, locking the header's bar/beat label while
 * it is up and unlocking it afterwards.
 */
using GUI;

namespace Rennoro {
    class ActivityIndicator : GUIView {

        private GUIActivityIndicator guiAI;

        // Costruttore
        public ActivityIndicator(GUIController gCtrl)
            : base(gCtrl)
        {
            initializeComponents();
        }

        override protected void initializeComponents()
        {
            guiAI = new GUIActivityIndicator(gui);
            guiAI.init (0x111111, 0, 0, 2, 800, 480, 0);
            guiAI.setAlpha(100);
            guiAI.setVisible(false);
            guiAI.draw();
        }

        public void setTitle(string s)
        {
            guiAI.setTitle(s);
        }

        // FSM del GUIView

        protected override void showComponents()
        {
            Program.headerForm.lockBarBeatLab(true);
            guiAI.setVisible(true);
            guiAI.draw();
            // Blocks the calling thread for 100 ms after drawing; hiding pauses the same way.
            System.Threading.Thread.Sleep(100);
        }

        protected override void hideComponents()
        {
            guiAI.setVisible(false);
            guiAI.draw();
            Program.headerForm.lockBarBeatLab(false);
            System.Threading.Thread.Sleep(100);
        }
    }

}
