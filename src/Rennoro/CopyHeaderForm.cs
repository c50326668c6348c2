/*
 * Draws a fixed header strip from a background image, a title label and a message label. All three
 * are created hidden at construction and are toggled together by the show and hide overrides. The
 * public setters change one label's text or offsets and redraw only that label.
 */
using GUI;

namespace Rennoro
{
    class CopyHeaderForm : GUIView
    {
        // DICHIARAZIONE DELLE VARIABILI
        public const int HEIGHT = 67;
        public const int WIDTH = 679;
        /// <summary>
        /// x0 and y0 are never assigned in this class, so they keep the default 0 and every widget
        /// below sits at a fixed offset from the top-left corner.
        /// </summary>
        private int x0, y0;
        private int z = 1;
        private uint labTextColor = 0x111111;   // colore label
        private uint labBackCol = 0xFFB600;    // colore arancio del rettangolo contenitore label

        // DICHIARAZIONE WIDGETS
        private GUIPanel bkgPanel;          // riquadro di background grigio titogest pag
        private GUILabel labMessage;        // SCRITTA IN HEADER
        private GUILabel labTitle;          // ETICHETTA ome titolo

        // Costruttore
        public CopyHeaderForm(GUIController gCtrl)
            : base(gCtrl)
        {
            initializeComponents();
        }

        // FSM del GUIView
        // Serie di metodi override

        protected override void showComponents()
        {
            // Caricamento widgets
            bkgPanel.setVisible(true);
            labMessage.setVisible(true);
            labTitle.setVisible(true);
            // Each widget is redrawn after its visibility flag changes, background first, so it is
            // painted in its new state; hide follows the same order.
            bkgPanel.draw();
            labMessage.draw();
            labTitle.draw();
        }
        protected override void hideComponents()
        {
            bkgPanel.setVisible(false);
            labMessage.setVisible(false);
            labTitle.setVisible(false);
            bkgPanel.draw();
            labMessage.draw();
            labTitle.draw();
        }

        /// <summary>
        /// Only the message label is touched, so this can be called whether the header is shown or
        /// hidden, because every label exists from construction.
        /// </summary>
        public void setMessageText(string msg)
        {
            labMessage.setText(msg);
            labMessage.draw();
        }
        public void setTitleText(string msg)
        {
            labTitle.setText(msg);
            labTitle.draw();
        }
        // cambio degli offset
        public void setMessageOffsets(int offx, int offy)
        {
            labMessage.setTextOffset(offx, offy);
            labMessage.draw();
        }

        // Inizializzazione widgets
        protected override void initializeComponents()
        {
            bkgPanel = new GUIPanel(gui);
            // The background is created and drawn before the labels, which share the same z level.
            bkgPanel.init("topbar_copy_bg.png", x0, y0, z, WIDTH, HEIGHT, 1, false, 0);
            bkgPanel.setSize(WIDTH, HEIGHT);
            bkgPanel.setVisible(false);
            bkgPanel.draw();

            labMessage = new GUILabel(gui);
            labMessage.setBackColor(labBackCol);
            // The message area starts 170 px right of and 14 px below the header origin and is
            // 499x39 px, on the shared label backing colour.
            labMessage.init("", x0 + 170, y0 + 14, z, 499, 39, 0);
            labMessage.setTextColor(labTextColor);
            labMessage.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 24));
            labMessage.setVisible(false);
            labMessage.draw();

            labTitle = new GUILabel(gui);
            labTitle.setBackColor(0xFFFFFF);
            // The title keeps this initial text until setTitleText replaces it; at x 20 with width
            // 130 it ends at 150, left of the message area at 170.
            labTitle.init("1. SELECT", x0 + 20, y0 + 14, z, 130, 29, 0);
            labTitle.setTextColor(labTextColor);
            labTitle.setHorizAlign(6);
            labTitle.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 33));
            labTitle.setVisible(false);
            labTitle.draw();
        }
    }
}
