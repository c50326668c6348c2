/*
 * Builds and drives a footer bar, 679 by 44 pixels, that shows the next song's title, bpm, key and
 * their deltas, plus a format icon, a marker button and a next-song button. The constructor
 * creates every component hidden, hands the marker button to Program.markerForm and hides the
 * form. showComponents and hideComponents switch visibility and add or remove the mouse-down
 * handlers together. Callers fill the bar through ClrInfos, WaitInfos or SetInfos, then may adjust
 * it with SetBpm, SetKey and highlightBpmKey. Clicks on the labels or the background move focus to
 * the next song, the marker button opens the marker window, and the next button calls into
 * mainForm, which setMainForm must set first.
 */
using System;
using GUI;
namespace Rennoro
{
    class FooterForm : GUIView
    {
        //dimensione
        public const int HEIGHT = 44;
        public const int WIDTH = 679;
        int wIcons = 32, hIcons = 26;
        /// <summary>
        /// With HEIGHT 44 the bar spans y 436 to 480.
        /// </summary>
        private int y0 = 436;//top-left corner
        private int z = 1;//depth
        //--------- COMPONENTI
        GUILabel labNextTitle;
        GUILabel labNextKey;
        GUILabel labNextBpm;
        GUILabel labDeltaKey;
        GUILabel labDeltaBpm;
        GUIPanel bkgPanel;
        GUIButton buttMarkers;
        GUIButton buttNext;
        GUIPanel iconFormat;
        
        /// <summary>
        /// Never assigned in this class, so it stays 0 and each component's x is simply its offset
        /// from the left edge.
        /// </summary>
        private int x0;//posizioni sullo schermo, left-top corner
        /// <summary>
        /// Never assigned here, so 0 is passed to every init call.
        /// </summary>
        private byte display;
        
        private MainForm2 mainForm;
        /// <summary>
        /// Sum of bpm and delta last written by SetBpm; -1 forces the next SetBpm to redraw.
        /// </summary>
        private int lastBpm = -1;
        /// <summary>
        /// Backing field of HasMarker; assign through the property so the marker button's enabled
        /// state follows.
        /// </summary>
        private bool hasMarker;
        /// <summary>
        /// True only from SetInfos until the next ClrInfos or WaitInfos; showFormatIcon reads it to
        /// decide whether the icon is visible.
        /// </summary>
        private bool nextSongInfoOnBar;
        /// <summary>
        /// Creates each component at an offset from (x0, y0), makes it invisible and draws it; show
        /// switches visibility later. Labels get translate set to false so song data is shown as
        /// given, and each one is registered with Program.help under a key, the four bpm and key
        /// labels sharing one key.
        /// </summary>
        protected override void initializeComponents()
        {
            uint back_col = 0x1B1837;
            //Sfondo
            bkgPanel = new GUIPanel(gui);
            bkgPanel.init("nextbar_bg.png", x0, y0, z, FooterForm.WIDTH, FooterForm.HEIGHT, 1, false, display);
            bkgPanel.setVisible(false);
            bkgPanel.draw();
            //Label titolo
            labNextTitle = new GUILabel(gui);
            labNextTitle.setBackColor(back_col);
            // The title spans x 13 to 401 and so ends before the marker button at 412.
            labNextTitle.init("", x0 + 13, y0 + 17, z, 388, 24, display);
            labNextTitle.setTextColor(0xFFFFFF);
            labNextTitle.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 24));
            labNextTitle.setVisible(false);
            labNextTitle.draw();
            labNextTitle.translate = false;
            Program.help.add(labNextTitle, "nexttitle");
            
            GL_Font fontKeyBpm = new GL_Font("TitilliumMaps26L-750wt", 16);
            int wKeyBpm = 56;
            labNextKey = new GUILabel(gui);
            labNextKey.setBackColor(back_col);
            // The key row sits 20 pixels below the bpm row (y0 + 27 against y0 + 7); the key and
            // bpm labels share x 506 and width 56.
            labNextKey.init("", x0 + 506, y0 + 7+20, z, wKeyBpm, 18, display);
            labNextKey.setTextColor(0xFFFFFF);
            labNextKey.setHorizAlign(0);
            labNextKey.setTextFont(fontKeyBpm);
            labNextKey.setVisible(false);
            labNextKey.draw();
            labNextKey.translate = false;
            Program.help.add(labNextKey, "nextbpmkey");
            
            //Label BPM
            labNextBpm = new GUILabel(gui);
            labNextBpm.setBackColor(back_col);
            labNextBpm.init("", x0 + 506, y0 + 7, z, wKeyBpm, 18, display);
            labNextBpm.setTextFont(fontKeyBpm);
            labNextBpm.setTextColor(0xFFFFFF);
            labNextBpm.setHorizAlign(0);
            labNextBpm.setVisible(false);
            labNextBpm.draw();
            labNextBpm.translate = false;
            Program.help.add(labNextBpm, "nextbpmkey");
            
            labDeltaKey = new GUILabel(gui);
            labDeltaKey.setBackColor(back_col);
            // Delta labels start at 562 = 506 + 56, right after the value labels, and end at 593,
            // before the next button at 612.
            labDeltaKey.init("", x0 + 562, y0 + 7+20, z, 31, 18, display);
            labDeltaKey.setTextColor(0xFFFFFF);
            labDeltaKey.setHorizAlign(2);
            labDeltaKey.setTextFont(fontKeyBpm);
            labDeltaKey.setVisible(false);
            labDeltaKey.draw();
            labDeltaKey.translate = false;
            Program.help.add(labDeltaKey, "nextbpmkey");
            //Label BPM DIFF
            labDeltaBpm = new GUILabel(gui);
            labDeltaBpm.setBackColor(back_col);
            labDeltaBpm.init("", x0 + 562, y0 + 7, z, 31, 18, display);
            labDeltaBpm.setTextFont(fontKeyBpm);
            labDeltaBpm.setTextColor(0xFFFFFF);
            labDeltaBpm.setHorizAlign(2);
            labDeltaBpm.setVisible(false);
            labDeltaBpm.draw();
            labDeltaBpm.translate = false;
            Program.help.add(labDeltaBpm, "nextbpmkey");
            //Icona formato simbolica
            iconFormat = new GUIPanel(gui);
            // show does not touch iconFormat; only showFormatIcon and hideFormatIcon change it.
            iconFormat.init("footbar_format_?.png", x0 + 455, y0 + 19, z, wIcons, hIcons, 2, false, display);
            iconFormat.setVisible(false);
            iconFormat.draw();
            //Menu a scomparsa marker
            GUIPanel panelButtMarker = new GUIPanel(gui);
            // Image panel handed to buttMarkers below; it stays hidden itself and is used only
            // through the button.
            panelButtMarker.init("nextbar_btn_marker_?.png", 100, z, 0, 32, 31, 3, true, 0);
            panelButtMarker.setVisible(false);
            panelButtMarker.draw();
            buttMarkers = new GUIButton(gui);
            buttMarkers.init(panelButtMarker, x0 + 412, y0 + 8, z, 0);
            buttMarkers.setBackColor(back_col);
            buttMarkers.setText("");
            buttMarkers.setState(GUIButton.States.DEFAULT);
            buttMarkers.setVisible(false);
            buttMarkers.draw();
            Program.help.add(buttMarkers, "marker");

            GUIPanel panelButtNext = new GUIPanel(gui);
            panelButtNext.init("nextbar_btn_?.png", 100, z, 0, 61, 31, 3, true, 0);
            panelButtNext.setVisible(false);
            panelButtNext.draw();
            //button next
            buttNext = new GUIButton(gui);
            buttNext.init(panelButtNext, x0 + 612, y0 + 8, z, 0);
            buttNext.setBackColor(back_col);
            // The newline splits the caption over two rows, and setRowHeight(12) sets the height
            // of each row.
            buttNext.setText("NEXT\nSONG");
            buttNext.setTextFont(new GL_Font("Titillium WebSemiBold", 18));
            buttNext.setTextColorForState(GraphicLib.RGB(255, 255, 255), GUIButton.States.DEFAULT);
            buttNext.setTextColorForState(GraphicLib.RGB(255, 255, 255), GUIButton.States.SELECTED);
            buttNext.setTextColorForState(0x032FA5, GUIButton.States.DISABLED);
            buttNext.setRowHeight(12);
            buttNext.setState(GUIButton.States.DEFAULT);
            buttNext.setVisible(false);
            buttNext.draw();
            Program.help.add(buttNext, "nextsongbtn");
        }

        /// <summary>
        /// Program.markerForm must already exist, since the marker button is passed to it straight
        /// after the components are built; Hide leaves the bar hidden until a caller shows it.
        /// </summary>
        public FooterForm(GUIController gCtrl):base(gCtrl)
        {
            initializeComponents();
            Program.markerForm.setNextMarkerButton(buttMarkers);
            Hide();
        }
        //pressBUTTMarker
        public void pressButtMarker()
        {
            // Logs the press with the tick count and moves focus to the next song. The window is
            // shown unless it is already visible with NEXT selected, so a second press leaves it
            // open rather than closing it; showNextMarkerWin still does nothing when there are no
            // markers.
            RennoroKeyLogger.AddLogKey(PanelTouch.virtualKey.KRMARKER, Environment.TickCount);
            bool isVisibleMarker = Program.markerForm.isVisible();
            Program.setFocusOnNext(true);
            if (Program.markers.Actual != Markers.SONGMK.NEXT || !isVisibleMarker)
            {
                showNextMarkerWin();
            }
        }
        private void buttMarkers_OnClick(object sender, int x, int y)
        {
            pressButtMarker();
        }
        private void showNextMarkerWin()
        {
            // Without markers the click is ignored and the marker selection is left unchanged.
            if (hasMarker)
            {
                Program.markers.Actual = Markers.SONGMK.NEXT;
                Program.markerForm.Show();
            }
        }
        private void hideNextMarkerWin()
        {
            Program.markerForm.Hide();
        }
        private void nextbar_OnClick(object sender, int x, int y)
        {
            Program.setFocusOnNext(true);
        }
        /// <summary>
        /// Switches and redraws every component except iconFormat, which follows nextSongInfoOnBar
        /// through showFormatIcon and hideFormatIcon.
        /// </summary>
        private void show(bool val)
        {
            labNextTitle.setVisible(val);
            labNextKey.setVisible(val);
            labNextBpm.setVisible(val);
            labDeltaKey.setVisible(val);
            labDeltaBpm.setVisible(val);
            buttMarkers.setVisible(val);
            buttNext.setVisible(val);
            bkgPanel.setVisible(val);

            labNextTitle.draw();
            labNextKey.draw();
            labNextBpm.draw();
            labDeltaKey.draw();
            labDeltaBpm.draw();
            bkgPanel.draw();
            buttMarkers.draw();
            buttNext.draw();
            // Assigning hasMarker back through the property reapplies DEFAULT or DISABLED to the
            // marker button and redraws it after the visibility change.
            this.HasMarker = hasMarker;
        }
        protected override void showComponents()
        {
            // show(true) runs first; showFormatIcon(-1) keeps the current frame and makes the icon
            // visible only if next-song info is on the bar.
            show(true);
            showFormatIcon(-1);//null icon
            // Each call adds one subscription per component and hideComponents removes one, so the
            // two calls must alternate or a click runs its handler more than once.
            buttMarkers.enableMouseDownEvent();
            buttMarkers.OnMouseDown += new GUIBase.MouseDownEventHandler(buttMarkers_OnClick);
            
            bkgPanel.enableMouseDownEvent();
            bkgPanel.OnMouseDown += new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);

            labNextTitle.enableMouseDownEvent();
            labNextTitle.OnMouseDown += new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);
            
            labNextBpm.enableMouseDownEvent();
            labNextBpm.OnMouseDown += new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);
            labNextKey.enableMouseDownEvent();
            labNextKey.OnMouseDown += new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);

            labDeltaBpm.enableMouseDownEvent();
            labDeltaBpm.OnMouseDown += new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);
            labDeltaKey.enableMouseDownEvent();
            labDeltaKey.OnMouseDown += new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);

            buttNext.enableMouseDownEvent();
            buttNext.OnMouseDown += new GUIBase.MouseDownEventHandler(buttNext_OnMouseDown);
        }

        protected override void hideComponents()
        {
            // The marker window is hidden along with the bar.
            Program.markerForm.Hide();
            show(false);
            hideFormatIcon();

            buttMarkers.disableMouseDownEvent();
            // Removing a newly created delegate works because C# matches delegates by target and
            // method, so this undoes the matching += in showComponents.
            buttMarkers.OnMouseDown -= new GUIBase.MouseDownEventHandler(buttMarkers_OnClick);
            
            bkgPanel.disableMouseDownEvent();
            bkgPanel.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);
            labNextTitle.disableMouseDownEvent();
            labNextTitle.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);

            labNextBpm.disableMouseDownEvent();
            labNextBpm.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);
            labNextKey.disableMouseDownEvent();
            labNextKey.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);

            labDeltaBpm.disableMouseDownEvent();
            labDeltaBpm.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);
            labDeltaKey.disableMouseDownEvent();
            labDeltaKey.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.nextbar_OnClick);

            buttNext.disableMouseDownEvent();
            buttNext.OnMouseDown -= new GUIBase.MouseDownEventHandler(buttNext_OnMouseDown);
        }
        public void setMainForm(MainForm2 form)
        {
            this.mainForm = form;
        }
        public void ClrInfos()
        {
            // Resets the bar to the no-song state: format icon hidden, placeholder texts, empty
            // deltas, marker button disabled and focus taken off the next song.
            nextSongInfoOnBar = false;
            hideFormatIcon();

            // translate is on only while this fixed message is set, so titles later set by
            // SetTitle keep it off.
            labNextTitle.translate = true;//TRADUCI MSG
            labNextTitle.setText("Next song: No song");
            labNextTitle.translate = false;
            labNextKey.setText("Key");
            labNextBpm.setText("Bpm");
            labDeltaKey.setText("");
            labDeltaBpm.setText("");
            labNextTitle.draw();
            labNextBpm.draw();
            labNextKey.draw();
            labDeltaKey.draw();
            labDeltaBpm.draw();

            this.HasMarker = false;
            Program.setFocusOnNext(false);
        }
        public void WaitInfos()
        {
            // Same reset as ClrInfos with a different message, except that focus on the next song
            // is left as it is.
            nextSongInfoOnBar = false;
            hideFormatIcon();

            labNextTitle.translate = true;//TRADUCI MSG
            labNextTitle.setText("Checking next...");
            labNextTitle.translate = false;
            labNextKey.setText("Key");
            labNextBpm.setText("Bpm");
            labDeltaKey.setText("");
            labDeltaBpm.setText("");

            labNextTitle.draw();
            labNextBpm.draw();
            labNextKey.draw();
            labDeltaKey.draw();
            labDeltaBpm.draw();

            this.HasMarker = false;
        }
        /// <summary>
        /// n below 0 keeps the current frame; SetInfos passes 0 or 1. The icon is redrawn only
        /// while the form is visible, and it is then shown only if nextSongInfoOnBar is true, so
        /// after ClrInfos or WaitInfos it stays hidden.
        /// </summary>
        private void showFormatIcon(int n)
        {
            if (n >= 0)
            {
                iconFormat.setFrameNumber(n);
            }
            if (this.visible)
            {
                iconFormat.setVisible(nextSongInfoOnBar);
                iconFormat.draw();
            }
        }
        private void hideFormatIcon()
        {
            iconFormat.setVisible(false);
            iconFormat.draw();
        }
        public void SetInfos(SongInfos si)
        {
            // Must be set before showFormatIcon below, which reads it to decide visibility.
            this.nextSongInfoOnBar = true;

            // Only format 1 selects frame 1; any other value, such as 0 or 2, selects frame 0.
            int iFormat = (si.format != 1) ? 0 : 1;
            SetTitle(si.titolo, si.interprete);
            showFormatIcon(iFormat);
            SetKey(si.keySign, 0);
            // Clearing lastBpm makes the SetBpm below redraw even when the new song's bpm equals
            // the last total.
            lastBpm = -1;
            SetBpm(si.bpm, 0);
        }
        public void SetTitle(string title, string artist)
        {
            labNextTitle.setText(title + " - " + artist);
            labNextTitle.draw();
        }
        public void SetBpm(int bpm, int delta)
        {
            // Skips the redraw when bpm + delta equals the last total. Example: bpm 120 with delta
            // -3 gives "Bpm 117" and "[-3]"; delta 2 gives "[+2]" and delta 0 gives "[0]". With
            // bpm 0 or less the value label shows just "Bpm", while the delta is still written.
            if (lastBpm != bpm + delta)
            {
                string strBpm = "Bpm";
                string strDelta = string.Format("[{0:+0;-0;0}]", delta);

                if (bpm > 0)
                {
                    strBpm = string.Format("Bpm {0}", bpm + delta);
                }
                labNextBpm.setText(strBpm);
                labDeltaBpm.setText(strDelta);

                labNextBpm.draw();
                labDeltaBpm.draw();
                lastBpm = bpm + delta;
            }
        }
        public void SetKey(string key, int traspose)
        {
            // A blank FormatChord result is replaced by the placeholder "Key". The transpose goes
            // into the delta label in the same form as SetBpm, so -2 gives "[-2]". There is no
            // cache here, so each call redraws.
            string txt = ExtractInterface.FormatChord(key, traspose,false);
            if (txt.Trim() == "") txt = "Key";
            string strBpm = string.Format("{0}", txt);
            string strDelta = string.Format("[{0:+0;-0;0}]", traspose);

            labNextKey.setText(strBpm);
            labDeltaKey.setText(strDelta);

            labNextKey.draw();
            labDeltaKey.draw();
        }
        /// <summary>
        /// Setting it also enables (DEFAULT) or disables (DISABLED) the marker button and redraws
        /// it; show reapplies it after changing visibility.
        /// </summary>
        public bool HasMarker
        {
            get
            {
                return hasMarker;
            }
            set
            {
                hasMarker = value;
                if (hasMarker)
                {
                    buttMarkers.setState(GUIButton.States.DEFAULT);
                }
                else
                {
                    buttMarkers.setState(GUIButton.States.DISABLED);
                }
                buttMarkers.draw();
            }
        }
        /// <summary>
        /// Switches the text colour of the four bpm and key labels between the normal and the
        /// highlight colour; the title keeps its colour.
        /// </summary>
        public void highlightBpmKey(bool hl)
        {
            uint col=0xFFFFFF;
            if (hl) col = 0x06B2E3;
            
            labNextKey.setTextColor(col);
            labNextBpm.setTextColor(col);
            labDeltaKey.setTextColor(col);
            labDeltaBpm.setTextColor(col);

            labNextKey.draw();
            labNextBpm.draw();
            labDeltaKey.draw();
            labDeltaBpm.draw();
        }
        public void PressButtNextSong()
        {
            // mainForm starts null, so setMainForm must have been called before this runs.
            RennoroKeyLogger.AddLogKey(PanelTouch.virtualKey.KNEXTSONG, Environment.TickCount);
            mainForm.showNextSongSelectionWin();
        }
        private void buttNext_OnMouseDown(object sender, int x, int y)
        {
            // SELECTED is drawn before the synchronous call and DEFAULT after it, so the button
            // looks pressed while the selection window is being opened.
            buttNext.setState(GUIButton.States.SELECTED);
            buttNext.draw();
            PressButtNextSong();
            buttNext.setState(GUIButton.States.DEFAULT);
            buttNext.draw();
        }
    }
}
