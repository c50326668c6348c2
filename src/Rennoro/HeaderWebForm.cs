/*
 * Builds and drives the header strip of the web screens: a background panel, a greeting label and
 * a user button. initializeComponents runs from the constructor and creates all of them hidden.
 * showComponents refreshes the label text and button state from the database before showing the
 * header, and hideComponents hides all three again. The database arrives only through setDatabase,
 * which must be called before the form is first shown, because reloadinfo reads it without a null
 * check.
 */
using GUI;

namespace Rennoro
{
    class HeaderWebForm : GUIView
    {
        private Database database;

        private GUIPanel headerPanel;
        private GUILabel titleLabel;
        private GUIButton userBtn;

        private GUIPanel bkPanel;

        private GUIButton leftPtrBtn;
        private GUIButton rightPtrBtn;

        private int x0 = 0;
        private int y0 = 0;
        /// <summary>
        /// x0, y0 and z are the header's origin and layer. The label is placed relative to them
        /// (260 right, 33 down), while the user button uses fixed coordinates.
        /// </summary>
        private int z = 1;

        private string fontName = "TitilliumMaps26L-750wt";
        private uint backColor = 0xFFCC00;
        private uint textColor;
        private byte display = 0;


        /// <summary>
        /// The header panel is WIDTH wide and this many pixels tall; being public static, the value
        /// is shared by every reader.
        /// </summary>
        public static int HEADER_HEIGHT = 65;
        
        public static int WIDTH = 679;
        public static int HEIGHT = 480;

        public HeaderWebForm(GUIController gCtrl): base(gCtrl)
        {
            this.initializeComponents();
        }
        public void setDatabase(Database db)
        {
            this.database = db;
        }
        protected override void showComponents()
        {
            // Runs before the panel is drawn, so the label and button already reflect the current
            // login state when the header appears.
            reloadinfo();
            headerPanel.setVisible(true);
            headerPanel.draw();

        }

        protected override void hideComponents()
        {
            headerPanel.setVisible(false);
            headerPanel.draw();

            titleLabel.setVisible(false);
            titleLabel.draw();

            userBtn.setVisible(false);
            userBtn.draw();

        }
        public void reloadinfo()
        {
            // A logged-in user gets a greeting built around Program.user.name and a SELECTED
            // button. Otherwise the label returns to the same text set at construction and the
            // button to DEFAULT.
            if (this.database.isUserLogged())
            {
                titleLabel.setText(Program.translate("Hi ") + Program.user.name + Program.translate(", Welcome Back"));
                userBtn.setState(GUIButton.States.SELECTED);
            }
            else
            {
                titleLabel.setText("Over 10,000 Karaoke songs in MIDI and MP3");
                userBtn.setState(GUIButton.States.DEFAULT);
            }
       
            titleLabel.setVisible(true);
            titleLabel.draw();

            userBtn.setVisible(true);
            userBtn.draw();
        }

        protected override void initializeComponents()
        {
            // Sfondi base
            headerPanel = new GUIPanel(this.gui);
            headerPanel.init("header_songservice.png", x0, y0, z, WIDTH, HEADER_HEIGHT, 0, false, display);// Header
            headerPanel.setVisible(false);
            headerPanel.draw();


            titleLabel = new GUILabel(this.gui);
            titleLabel.setBackColor(backColor);
            titleLabel.init("Over 10,000 Karaoke songs in MIDI and MP3", x0 + 260, y0 + 33, z, WIDTH - 280, 25, display);
            titleLabel.setTextColor(textColor);
            titleLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            titleLabel.setTextFont(new GL_Font(fontName, 20));
            titleLabel.setVisible(false);
            titleLabel.draw();

            // Kept only as a local and set invisible; it is handed to userBtn.init, so after this
            // method the button is its only holder.
            GUIPanel userIcon =new GUIPanel(this.gui);
            userIcon.init("user_icon_?.png", 1000, 350, 1, 48, 48, 3,true, display);
            userIcon.setVisible(false);
            userIcon.draw();

            userBtn = new GUIButton(this.gui);
            userBtn.init(userIcon, 600, 7, 1, display);
            userBtn.setBackColor(0x111111);
            userBtn.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            userBtn.setTextOffsetY(10);

            userBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 13));
            userBtn.setRowHeight(10);
            userBtn.setText("");

            // Black text for DEFAULT and SELECTED, grey for DISABLED; reloadinfo later switches
            // only between DEFAULT and SELECTED.
            userBtn.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.DEFAULT);
            userBtn.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.SELECTED);
            userBtn.setTextColorForState(GraphicLib.RGB(69, 69, 69), GUIButton.States.DISABLED);
            userBtn.setState(GUIButton.States.DEFAULT);
            userBtn.setVisible(false);
            userBtn.draw();

            // rightPtrBtn is never created in this class, so it is registered only when present.
            if (rightPtrBtn != null)
                Program.help.add(rightPtrBtn, "rightpoint");
        }
    }
}
