#region File
// /Program.cs
#endregion

#region Using Directives


using GUI;

using Microsoft.Samples.DirectX.AudioRecord;

using System;

using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

#endregion

namespace Rennoro
{
    partial class Program
    {

        #region Constructor and Destructor

        #endregion

        #region Public Properties

        #endregion

        #region Protected Properties

        #endregion

        #region Private Properties

        /// <summary>
        /// Shared stop flag. The main loop in Main and the TimerLoop thread both run while it is
        /// false, and Main's shutdown sequence runs only once the main loop sees it true.
        /// </summary>
        private static Boolean exit = false;

        #endregion

        #region Protected Fields

        #endregion

        #region Private Fields

        #endregion

        #region Public Methods

        /// <summary>
        /// Throttles a heartbeat log by counting calls. The caller owns the counter through ref.
        /// Each call increments it, and when it reaches divisor it is reset to 0 and mess is
        /// printed, but only if enableAlive is set. With divisor 50, calls 1 to 49 are silent and
        /// call 50 prints. A divisor of 0 or less never matches, because the counter is at least 1
        /// after the increment.
        /// </summary>
        public static void LogAlive(String mess, int divisor, ref int prescaler)
        {
            {
                prescaler++;
                if (prescaler == divisor)
                {
                    prescaler = 0;
                    if (enableAlive)
                        DebugPrint.WriteLine(mess);
                    
                }
            }
        }
       
        /// <summary>
        /// Looks up s in the parallel arrays filled by readUiLang and returns its translation. If s
        /// is empty or nothing matches, s comes back unchanged. The scan relies on
        /// translationIndexes being sorted: it stops at the first null slot or at the first key
        /// whose lowercased first letter comes after that of s. Example: with keys "Cancel",
        /// "Error", "Save", s "Error" returns the second translation. With s "Apple" the scan stops
        /// at "Cancel" because 'c' &gt; 'a', and "Apple" is returned.
        /// </summary>
        public static String translate(String s)
        {
            // translationIndexes must already be set by readUiLang. While it is null, the Length
            // access below throws outside the try.
            if (s.Length == 0) return s;
            char iniziale = s[0];
            for (int i = 0; i < translationIndexes.Length; i++)
            {
                try
                {
                    // A null slot marks the end of the filled entries. readUiLang sizes the arrays
                    // by raw line count but fills only the non-empty lines.
                    if (translationIndexes[i] == null) break;
                    // An empty key makes [0] throw here; the catch then ends the search and s is
                    // returned as given.
                    if (Char.ToLower(translationIndexes[i][0]) > Char.ToLower(iniziale)) break;
                    if (translationIndexes[i].Equals(s))
                        return translationWords[i];
                }
                catch (Exception)
                {
                    break;
                }

            }
            return s;
        }
        public static void redrawSetupWindow()
        {
            // Hiding and then showing the form makes it draw again.
            setupForm.Hide();
            setupForm.Show();
        }
        /// <summary>
        /// Loads the UI translations chosen by Setup.lang. A value of 0 picks the ENG file, 1 picks
        /// the ITA file, and any other value keeps the ITA default. Each non-empty line is split on
        /// '|' into a key and its translation. Literal backslash-n pairs in either part become real
        /// newlines. If the file can't be read, the error is swallowed and trads stays empty, so
        /// translate later returns every string unchanged.
        /// </summary>
        public static void readUiLang()
        {
            String trads = "";
            String[] papole;
            String prefix = "ITA";
            switch (Setup.lang)
            {
                case 0:
                    prefix = "ENG";
                    break;
                case 1:
                    prefix = "ITA";
                    break;
            }

            try
            {
                // For example, prefix ENG opens uilang\UI-ENG.dik under the application directory,
                // decoded as UTF-8.
                StreamReader sr = new StreamReader(Path.Combine(MediaBrowser.ApplicationPathDir, "uilang\\UI-" + prefix + ".dik"), Encoding.UTF8);
                trads = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception) { }
            // Splitting on both '\n' and '\r' turns each CRLF into an extra empty string. The loop
            // below skips those.
            String[] ptroaa = trads.Split(new char[] { '\n', '\r' });

            // The key is the start of each line, so sorting the raw lines orders the entries by
            // key, which translate's early stop depends on. Empty strings sort first and are
            // dropped, so the filled entries stay contiguous from index 0.
            Array.Sort(ptroaa);

            // Sized by raw line count, so every slot from idx onward stays null.
            translationIndexes = new String[ptroaa.Length];
            translationWords = new String[ptroaa.Length];
            int idx = 0;
            foreach (String ptr in ptroaa)
            {
                if (ptr != null && !ptr.Equals(""))
                {             
                    // papole[0] is the key and papole[1] the translation; any text after a second
                    // '|' is ignored.
                    papole = ptr.Split(new char[] { '|' });
                    translationIndexes[idx] = (papole[0]).Replace("\\n", "\n");
                    translationWords[idx] = (papole[1]).Replace("\\n", "\n");
                    idx++;
                }
            }

        }
        public static GUI.GUIPanel getChordSpotPict()
        {

            // Created once on the first call and shared afterwards. Unlike the skinPanel getters,
            // this panel is left visible.
            if (chordSpotPict == null)
            {
                chordSpotPict = new GUI.GUIPanel(gui);
                chordSpotPict.init("chord_spot_?.png", 1024, 500, 0, 12, 12, 4, true, 0);
            }
            return chordSpotPict;
        }
        public static GUI.GUIPanel getChordTextPanel()
        {
            // Same create-once pattern as getChordSpotPict; later calls return the same panel.
            if (chordTextPanel == null)
            {
                chordTextPanel = new GUI.GUIPanel(gui);
                chordTextPanel.init("chord_text_bg_?.png", 1024, 500, 0, 126, 43, 2, false, 0);
            }
            return chordTextPanel;
        }

        public static GUI.GUIPanel getSaveBtnPanel()
        {
            // Created hidden on the first call and returned as the same instance afterwards, the
            // pattern skinPanel generalises.
            if (saveBtnBg == null)
            {
                saveBtnBg = new GUI.GUIPanel(gui);
                saveBtnBg.init("save_btn_?.png", 1000, 350, 0, 52, 52, 3, true, 0);
                saveBtnBg.setVisible(false);
            }
            return saveBtnBg;
        }

        /// <summary>
        /// Shared skin panels and combobox, created on first use like getSaveBtnPanel.
        /// </summary>
        public static GUI.GUIPanel getAddBtnBkg() { return skinPanel(ref addBtnBg, "addmarker_?.png", 1000, 1200, 52, 52, 3, true); }
        public static GUI.GUIPanel getBackBtnBkg() { return skinPanel(ref backBtnBg, "library_btn_back_?.png", 1024, 100, 36, 31, 3, true); }
        public static GUI.GUIPanel getSlidePlayBtnBkg() { return skinPanel(ref slidePlayBtnBg, "library_newpl_btn_?.png", 1000, 300, 107, 31, 3, true); }

        /// <summary>
        /// One combobox for the whole program, built on the shared gui controller the first time it
        /// is requested.
        /// </summary>
        public static ComboboxView getCombobox()
        {
            if (combobox == null)
                combobox = new ComboboxView(gui);
            return combobox;
        }

        /// <summary>
        /// Same create-once pattern, for the instruments combobox.
        /// </summary>
        public static InstrumentsCombobox getCombobox_instruments()
        {
            if (instrumentsCombobox == null)
                instrumentsCombobox = new InstrumentsCombobox(gui);
            return instrumentsCombobox;
        }

        /// <summary>
        /// A skin panel: an image source loaded off-screen on first use, then the same panel.
        /// </summary>
        static GUI.GUIPanel skinPanel(ref GUI.GUIPanel panel, string file, int x, int y, int w, int h, int frames, bool transp)
        {
            // The field is passed by ref, so the first call stores the new panel straight into the
            // caller's static field and later calls skip creation. gui must exist before the first
            // call.
            if (panel == null)
            {
                panel = new GUI.GUIPanel(gui);
                panel.init(file, x, y, 0, w, h, frames, transp, 0);
                panel.setVisible(false);
            }
            return panel;
        }

        /// <summary>
        /// Skin panels of the master-keyboard screens. The slider, status and plus images are
        /// those EditMidiForm2 uses for its rows.
        /// </summary>
        public static GUI.GUIPanel getSliderCursor184() { return skinPanel(ref sliderCursor184, "edit_slider_small_cursor_?.png", 1000, 350, 45, 27, 2, true); }
        public static GUI.GUIPanel getSliderOver184() { return skinPanel(ref sliderOver184, "edit_slider_small_over_?.png", 1000, 350, 184, 8, 2, false); }
        public static GUI.GUIPanel getSliderCursor350() { return skinPanel(ref sliderCursor350, "edit_adv_slider_cursor_?.png", 1000, 300, 45, 27, 2, true); }
        public static GUI.GUIPanel getSliderOver350() { return skinPanel(ref sliderOver350, "edit_adv_slider_over_?.png", 1000, 300, 350, 14, 2, true); }
        public static GUI.GUIPanel getStatusBtnBkg() { return skinPanel(ref statusBtnBg, "edit_status_btn_?.png", 1000, 350, 40, 33, 3, true); }
        public static GUI.GUIPanel getPlusBtnBkg() { return skinPanel(ref plusBtnBg, "edit_plus_btn_?.png", 1000, 350, 35, 33, 3, true); }
        public static GUI.GUIPanel getMasterPatchBtnBgPanel() { return skinPanel(ref masterPatchBtnBg, "master_patch_btn_?.png", 1000, 350, 110, 39, 3, true); }
        public static GUI.GUIPanel getMasterBtnBgPanel() { return skinPanel(ref masterBtnBg, "master_btn_?.png", 1000, 350, 138, 59, 3, true); }
        public static GUI.GUIPanel getMasterBtnBgPanelSmall() { return skinPanel(ref masterBtnBgSmall, "master_btn_small_?.png", 1000, 350, 138, 26, 3, true); }

        /// <summary>
        /// The master-keyboard screens. Nothing in this version creates them, so the show and hide
        /// calls do nothing until one is set.
        /// </summary>
        public static void showMasterFromInstruments()
        {
            if (masterForm2 != null) masterForm2.Show();
        }

        public static void HideMasterForm2()
        {
            if (masterForm2 != null) masterForm2.Hide();
        }

        public static void showMasterComputer()
        {
            if (masterComputerForm2 != null) masterComputerForm2.Show();
        }

        /// <summary>
        /// There is no patch editor screen in this version: the patch is loaded and sent, and the
        /// master screen comes back.
        /// </summary>
        public static void showEditPatch(string file)
        {
            // The patch is loaded and sent before the master screen is asked to show, so it
            // appears with the patch already on the board.
            engine.LoadActualPatch(file);
            engine.SendMasterActualPatch();
            showMasterFromInstruments();
        }

        static void WaitingConnection_Page()
        {
            // Enters standby at most once: the isStandBy guard stops repeated calls from showing
            // the indicator again. While isStandBy is set, the main loop skips its header refresh
            // and TimerLoop skips its recording and calibration work.
            if (!isStandBy)
            {
                isStandBy = true;
                activityIndicator.Show();
            }
        }

        static void WaitingConnection_ClosePage()
        {
            // Leaves standby even if WaitingConnection_Page was never called.
            isStandBy = false;
            activityIndicator.Hide();
        }

        public static bool checkImageSize(String srcFile)
        {
            // Opens the file as a bitmap just to read its size; true only for exactly 720 pixels
            // wide by 576 high.
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(srcFile);
            return (b.Height == 576 && b.Width == 720);

        }

        /// <summary>
        /// Scales srcFile to width by height by cropping to fill. It takes the largest centred
        /// region of the source that has the target's aspect ratio and stretches it over the whole
        /// target. The output format follows destFile's extension: .bmp, .png, and JPEG for
        /// anything else.
        /// </summary>
        public static void scaleBitmap(String destFile, String srcFile, int width, int height)
        {
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(width, height);
            System.Drawing.Bitmap g = new System.Drawing.Bitmap(srcFile);
            System.Drawing.Rectangle source = new System.Drawing.Rectangle();
            System.Drawing.Rectangle dest = new System.Drawing.Rectangle();

            dest.Width = b.Width;
            dest.Height = b.Height;
            System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(b);
            System.Drawing.Brush sb = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            // The black fill goes down first; DrawImage below covers the whole dest rectangle.
            gr.FillRectangle(sb, dest);
            float originalRatio = (float)g.Width / (float)g.Height;
            float newRatio = (float)b.Width / (float)b.Height;

            // Taller source, for example 720x576 (ratio 1.25) into 800x480 (ratio about 1.667).
            // Width stays 720, height becomes 720 / 1.667 = 432, and Y = (576 - 432) / 2 = 72, so
            // 72 rows are cut from the top and from the bottom.
            if (originalRatio < newRatio)
            {//il rapporto della nuova risoluzione è più quadrata di quella originale
                source.Width = g.Width;
                source.Height = (int)(g.Width / newRatio);
                source.X = 0;
                source.Y = (g.Height - source.Height) / 2;
            }
            else
            {
                // Wider source, for example 1920x1080 (ratio about 1.778) into 720x576 (ratio
                // 1.25). Height stays 1080, width becomes 1080 * 1.25 = 1350, and X = (1920 -
                // 1350) / 2 = 285 columns cut from each side. Equal ratios also land here and use
                // the whole source.
                source.Height = g.Height;
                source.Width = (int)(g.Height * newRatio);
                source.X = (g.Width - source.Width) / 2;
                source.Y = 0;
            }
            gr.DrawImage(g, dest, source, System.Drawing.GraphicsUnit.Pixel);
            // Any existing target file is deleted so Save writes a new one.
            if (File.Exists(destFile))
                File.Delete(destFile);
            // The extension test ignores case through ToLower, so .BMP and .Png are matched too.
            if (Path.GetExtension(destFile).ToLower().Equals(".bmp"))
                b.Save(destFile, System.Drawing.Imaging.ImageFormat.Bmp);
            else
            {
                if (Path.GetExtension(destFile).ToLower().Equals(".png"))
                {
                    b.Save(destFile, System.Drawing.Imaging.ImageFormat.Png);

                }
                else
                {
                    b.Save(destFile, System.Drawing.Imaging.ImageFormat.Jpeg);

                }
            }
            b.Dispose();
            g.Dispose();

        }

        /// <summary>
        /// Creates the notification box on first use and reuses it afterwards. Each call resets the
        /// message and title and sets icon 0 for work in progress. notifyProgramming_done updates
        /// this same box.
        /// </summary>
        private static void notifyProgramming_show(string title)
        {
            if (programNotifyBox == null)
                programNotifyBox = new NotifyBox(gui, false);
            programNotifyBox.SetMessage("Programming in progress...\nWarning: Do not switch off Rennoro!", title);
            programNotifyBox.SetIcon(0);
            programNotifyBox.Show();
        }

        /// <summary>
        /// Replaces the message with the outcome: icon 1 for success, icon 2 for failure, then a
        /// full redraw. Does nothing if notifyProgramming_show never ran.
        /// </summary>
        private static void notifyProgramming_done(bool ok)
        {
            if (programNotifyBox!=null)
            {
                if (ok)
                {
                    programNotifyBox.SetOnlyMessage("Programming OK\nPlease switch off and\nrestart Rennoro");
                    programNotifyBox.SetIcon(1);
                }
                else
                {
                    programNotifyBox.SetOnlyMessage("Error in Programming");
                    programNotifyBox.SetIcon(2);
                }
                programNotifyBox.redrawAll();
            }
        }

        /// <summary>
        /// Sound board firmware check, run at startup and on sync-setup errors. If the primary
        /// firmware file exists, the board is programmed from it and the program then stops in an
        /// endless loop, so the device must be switched off and restarted, as the success message
        /// says. Otherwise, if the production file exists, an unprogrammed board is programmed
        /// without asking; a board that is already programmed is reprogrammed only if the user
        /// answers yes. Only a no answer, or no file at all, returns to the caller. messageBox must
        /// exist for the production path.
        /// </summary>
        public static void CheckFujistuSoftwareReload()
        {
            if (File.Exists(MediaBrowser.FujitsuSwPathFiles))
            {
                notifyProgramming_show("Programming Soundboard BIOS");
                bool ok;
                if (!engine.SoundBoardIsProgrammed())
                {
                    DebugPrint.WriteLine("Fujitsu BootLoader detect");
                    ok =engine.ReloadNewFujitsuSoftware(MediaBrowser.FujitsuSwPathFiles);
                }
                else
                    ok = engine.ReloadNewFujitsuSoftware(MediaBrowser.FujitsuSwPathFiles);
                // After the result is shown, the empty loop that follows never exits, so this
                // thread stays here.
                notifyProgramming_done(ok);
                while (true);
            }
            else
            {
                if (File.Exists(MediaBrowser.ProdFujitsuSwPathFiles))
                {
                    // durante la produzione se non ho versione da file e non trovo CSPL posso leggere in produzione
                    bool ok;
                    if (!engine.SoundBoardIsProgrammed())
                    {
                        DebugPrint.WriteLine("Fujitsu BootLoader detect");
                        notifyProgramming_show("Programming Soundboard BIOS");
                        ok = engine.ReloadNewFujitsuSoftware(MediaBrowser.ProdFujitsuSwPathFiles, false);
                        notifyProgramming_done(ok);
                        while (true);
                    }

                    // Reached only when the board reports it is already programmed, so the user
                    // decides.
                    messageBox.ShowModal("Programming Soundboard BIOS", "Do you want to program CPU?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
                    if (messageBox.result)
                    {
                        notifyProgramming_show("Programming Soundboard BIOS");
                        ok = engine.ReloadNewFujitsuSoftware(MediaBrowser.ProdFujitsuSwPathFiles, false);
                        notifyProgramming_done(ok);
                        while (true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on its own thread. Main has already drawn splash0; this fades in splash1, splash2
        /// and splash3 in turn, each over the one before, and then hides the panel underneath. Each
        /// fade raises alpha by 10 every 150 ms: 0, 10, up to 250 is 26 steps, about 3.9 s per
        /// panel. After the third panel it sets end, which releases fadeAnimation.
        /// </summary>
        private static void splashAnimation()
        {
            int n = 1;

            while (!end)
            {
                int alpha = 0;
                GUI.GUIPanel actPanel = splash1;
                switch (n)
                {
                    case 1:
                        actPanel = splash1;
                        break;
                    case 2:
                        actPanel = splash2;
                        break;
                    case 3:
                        actPanel = splash3;
                        break;

                }
                // Made visible before the first step, so the fade starts from alpha 0.
                actPanel.setVisible(true);
                while (alpha < 255)
                {
                    actPanel.setAlpha((byte)alpha);
                    actPanel.draw();
                    alpha += 10;
                    Thread.Sleep(150);
                }
                // The loop stops after alpha 250 because the next value is 260, so full opacity is
                // set here.
                alpha = 255;
                actPanel.setAlpha((byte)alpha);
                actPanel.draw();
                // Hides the panel just covered: splash0 under splash1, splash1 under splash2, and
                // splash2 under splash3.
                switch (n)
                {
                    case 1:
                        splash0.setVisible(false);
                        splash0.draw();
                        break;
                    case 2:
                        splash1.setVisible(false);
                        splash1.draw();
                        break;
                    case 3:
                        splash2.setVisible(false);
                        splash2.draw();
                        break;

                }
                n++;
                if (n >= 4)
                    end = true;

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Polls every 20 ms until splashAnimation sets end. It then fades splash4 over splash3 in
        /// steps of 30 every 100 ms (0 to 240 is 9 steps, under a second) and sets full opacity. It
        /// hides splash3 and, 100 ms later, splash4 as well, which clears the splash area.
        /// </summary>
        private static void fadeAnimation()
        {
            int alpha = 0;
            while (!end) Thread.Sleep(20);
            splash4.setVisible(true);
            while (alpha < 255)
            {
                splash4.setAlpha((byte)alpha);
                splash4.draw();
                alpha += 30;
                Thread.Sleep(100);
            }
            alpha = 255;
            splash4.setAlpha((byte)alpha);
            splash4.draw();
            splash3.setVisible(false);
            splash3.draw();
            Thread.Sleep(100);
            splash4.setVisible(false);
            splash4.draw();
        }

        /// <summary>
        /// Sends the stored EQ settings and then the microphone preset to the board. Main calls it
        /// after the setup form has been given both objects.
        /// </summary>
        public static void SendDefPreset()
        {
            sound.SendEq();
            microphone.SendMicPreset();

        }
        /// <summary>
        /// When true, Main builds the TV splash and the TV output view. Several methods check it
        /// before touching tvOutView.
        /// </summary>
        public static bool UseTV = true;

        /// <summary>
        /// Starts the device in a fixed order, then runs the UI loop on this thread until exit
        /// turns true. The COM link, Setup, microphone, EQ and sound board come first because the
        /// splash and everything after depend on them. The splash animation plays on its own thread
        /// while the panel, data objects and forms are built. Forms are wired to the engine only
        /// after the board reports Alive. Firmware, DSP and sound-bank reprogramming are checked
        /// before the main form appears. Shutdown stops the timer thread before closing the
        /// devices.
        /// </summary>
        static void Main(string[] args)
        {

            int t0 = Environment.TickCount;
            int presc = 0;
            int presc2 = 0;
            Boolean blinkEnter = false;
            Boolean busyProg = false;
            int     t1;
            exit = false;
            gui = new GUIController();
            // Raised to 2 for the whole startup and set back to 0 just before mainForm2 is shown.
            GUI.GUIBase.MinZ = 2;
            // VIDEO OUT

            if (UseTV)
            {
                splashTv = new GUI.GUIPanel(gui);
                splashTv.init("splashTV.png", 30, 15, 2, 663, 550, 1, false, (byte)GUIOutDevType.TV);
                splashTv.draw();
            }
            mediaBrowser = new MediaBrowser();
            // Development mode is on only when the marker file at pathDevelopment exists. It
            // starts the key logger and enables TimerLoop's exception logging.
            development = File.Exists(pathDevelopment);

            RennoroDebugNoQueue.Start();

            Setup setup = new Setup(Path.Combine(MediaBrowser.ApplicationPathDir, "Preset.DAT"));

            // A return of 0 from OpenCom aborts startup with an exception.
            if (ComInterface.OpenCom() == 0)
                throw new Exception("Unable to open Fujitsu COM"); // COM fujutsu

            Setup.Version = Release;

            microphone = new Microphone(6);


            sound = new MidiEq();
            // The sound board is given the microphone and EQ objects, so both must be created
            // first.
            soundBoard = new SoundBoard(microphone, sound);
            soundBoard.LcdBrightness = Setup.brig;

            System.Threading.Thread.Sleep(100);
            soundBoard.Init();

            // splash0 is drawn at once and the LCD lamp is switched on. splashAnimation later
            // fades the other panels in over it.
            splash0 = new GUI.GUIPanel(gui);
            splash0.init("splash_0.png", 0, 0, 2, 800, 480, 1, false, (byte)GUIOutDevType.LCD);
            splash0.setVisible(true);
            splash0.draw();
            soundBoard.LcdLamp(true);

            string release = soundBoard.Release;

            #region Splash


            // Each splash panel is linked to the one before it through setOverlays, forming the
            // chain from splash0 to splash4 that the two animation threads step through.
            splash1 = new GUI.GUIPanel(gui);
            splash1.init("splash_1.png", 0, 0, 2, 800, 480, 1, false, (byte)GUIOutDevType.LCD);
            splash1.setOverlays(splash0);

            splash2 = new GUI.GUIPanel(gui);
            splash2.init("splash_2.png", 0, 0, 2, 800, 480, 1, false, (byte)GUIOutDevType.LCD);
            splash2.setOverlays(splash1);

            splash3 = new GUI.GUIPanel(gui);
            splash3.init("splash_3.png", 0, 0, 2, 800, 480, 1, false, (byte)GUIOutDevType.LCD);
            splash3.setOverlays(splash2);

            splash4 = new GUI.GUIPanel(gui);
            splash4.init("splash_4.png", 0, 0, 2, 800, 480, 1, false, (byte)GUIOutDevType.LCD);
            splash4.setOverlays(splash3);

            RennoroDebugNoQueue.WriteLine(String.Format("Splash init t = {0}", (System.Environment.TickCount - t0)));

            // Highest priority keeps the fade steps on time while this thread goes on building
            // objects.
            Thread splashtask = new Thread(splashAnimation);
            splashtask.Name = "Splash animation";
            splashtask.Priority = ThreadPriority.Highest;
            splashtask.Start();
            #endregion

            panel = new Panel();
            // A false result from OpenPanel aborts startup.
            if (!panel.OpenPanel())
                throw new Exception("Cannot Open Keyboard COM");

            panel.Init(true);
            t1 = System.Environment.TickCount;

            RennoroDebugNoQueue.WriteLine("Pannello inizializzato {0} ", (t1 - t0));


            help = new Help();
            
            // Loads the translations that translate needs. Until this runs, translationIndexes is
            // null.
            readUiLang();
            GUI.Scancodes.setKeyboardLayout(Setup.keybLayout);
            soundBoard.OnBarBeatChanged += new SoundBoard.BarBeatEventHandler(soundBoard_OnBarBeatChanged);
            lyrics = new Lyrics();
            markers = new Markers();
            chords = new Chords();
            database = new Database(mediaBrowser);  // DB proxy            
            playlistManager = new PlaylistManager(mediaBrowser);
            mediaBrowser.setPlaylistManager(playlistManager);
            engine = new Engine(soundBoard, microphone, lyrics, markers, chords, mediaBrowser);
            engine.BridgeTimeFactor = 3.0f;
            engine.BridgeTimeFactor = 2.5f;
            cdgReader = new CdgReader(engine, gui);

            // The LCD background colour is picked from SetupVideo.colorListBack by the index
            // Setup.lcdBkgCol and drawn over the full 800x480 screen.
            uint  backGndCol = SetupVideo.colorListBack[Setup.lcdBkgCol];
            backgroundLCD = new GUI.GUIPanel(gui);
            backgroundLCD.init(backGndCol, 0, 0, 0, 800, 480, (byte)GUIOutDevType.LCD);
            backgroundLCD.draw();

            RennoroDebugNoQueue.WriteLine("Background {0} ", (System.Environment.TickCount - t0));
            // With TV output, the TV view's chord display is registered with chords, so chord
            // updates reach it as well as the chords form added below.
            if (UseTV)
            {
                tvOutView = new TVOutView(gui);
                chords.addChordView(tvOutView.chordsTV);
            }
            gotoForm = new GotoForm(gui);
            browserForm = new BrowserForm(gui, mediaBrowser, database);
            browserCopyForm = new BrowserCopyForm(gui, mediaBrowser, database);
            infoForm = new InfoForm(gui, mediaBrowser);
            folderInfo = new FolderInfo(gui, mediaBrowser);            
            headerListForm = new HeaderListsForm(gui, FilterBarForm.WIDTH, 241, 67);
            filterBarForm = new FilterBarForm(gui, mediaBrowser);
            // The header list form and the filter bar are shared by both browser forms.
            browserForm.setHeaderListForm(headerListForm);
            browserForm.setFilterBarForm(filterBarForm);
            browserCopyForm.setFilterBarForm(filterBarForm);
            browserCopyForm.setHeaderListForm(headerListForm);
            RennoroDebugNoQueue.WriteLine("Karaoke, Browser form {0} ", (System.Environment.TickCount - t0));
            markerForm = new MarkerForm(gui);
            markerForm.setMarkers(markers);
            searchForm = new SearchForm(gui);
            mixerForm = new MixerForm(gui);
            effectForm = new EffectForm(gui);
            headerForm = new HeaderForm(gui);
            footerForm = new FooterForm(gui);
            footerForm.ClrInfos();
            mainBarForm = new MainBarForm(gui);
            helpForm=new HelpForm(gui);

            chordsForm = new ChordsForm(gui);
            // tvOutView is still null here when UseTV is false.
            chordsForm.setTvOutView(tvOutView);

            chords.addChordView(chordsForm.getGuiChords());
            recForm = new RecForm(gui);
            recForm.setBrowserForm(browserCopyForm);

            RennoroDebugNoQueue.WriteLine("Altri forms {0}", (System.Environment.TickCount - t0));


            // Waits, checking every 50 ms, until the sound board reports Alive. There is no
            // timeout.
            while (!soundBoard.Alive)
            {
                System.Threading.Thread.Sleep(50);
            }

            progressForm = new ProgressForm(gui);
            saveBox = new SaveBoxForm(gui);
            messageBox = new MessageBoxForm(gui);
            activityIndicator = new ActivityIndicator(gui);
            halfActivityIndicator = new HalfActivityIndicator(gui);

            browserForm.SetInfoForm(infoForm, folderInfo);
            browserForm.SetSearch(searchForm);
            browserForm.SetEngine(engine);
            browserCopyForm.SetInfoForm(infoForm, folderInfo);
            browserCopyForm.SetSearch(searchForm);
            browserCopyForm.SetEngine(engine);
            browserCopyForm.setProgressForm(progressForm);
            recForm.setEngine(engine);
            mixerForm.setEngine(engine);
            markerForm.setEngine(engine);
            gotoForm.setEngine(engine);
            effectForm.SetEngine(engine, mediaBrowser, microphone);

            RennoroDebugNoQueue.WriteLine("Fine forms {0} ", (System.Environment.TickCount - t0));

            ActualPath = mediaBrowser.RootPath;
            // Engine events drive the UI: InPlay goes to engine_Play, InStop to engine_InStop, and
            // interface messages to engine_UpdateInterface.
            engine.InPlay += new PlayHandler(engine_Play);
            engine.InStop += new InStopHandler(engine_InStop);
            engine.UpdateInterface += new InterfaceMessageHandler(engine_UpdateInterface);
            engine.actualPath = "";
            // The timer thread is created here but started only after the database is running,
            // further down.
            engineTimer = new Thread(TimerLoop);
            engineTimer.Priority = ThreadPriority.AboveNormal;
            engineTimer.Name = "Main Timer";
            RennoroDebugNoQueue.WriteLine(String.Format("{0:x} Main Timer thread, t = {1}", engineTimer.ManagedThreadId, System.Environment.TickCount - t0));


            // ErrorAndQuit throws, so a failure here ends startup.
            if (!ExtractInterface.Init())
                ErrorAndQuit("DLL Extract error");
            cal = new CalibrationForm(gui);

            if (!engine.Init())
                ErrorAndQuit("Can' t Initialize Engine");
            // The panel buffer is purged before the panel is enabled, so input queued during
            // startup is discarded.
            panel.PurgeBuffer();
            soundBoard.SetInitialVolume();



            Thread.Sleep(30);

            panel.Enabled = true;

            // An updater left in Temp replaces the copy on the SD card. Any existing copy is
            // deleted first because File.Copy without overwrite throws when the target exists. The
            // temporary file is then removed.
            if (File.Exists("Temp\\RennoroUpdate.exe"))
            {
                if (System.IO.File.Exists("SdMemory\\system\\Rennoro\\RennoroUpdate.exe"))
                {
                    System.IO.File.Delete("SdMemory\\system\\Rennoro\\RennoroUpdate.exe");
                }
                System.IO.File.Copy("Temp\\RennoroUpdate.exe", "SdMemory\\system\\Rennoro\\RennoroUpdate.exe");
                System.IO.File.Delete("Temp\\RennoroUpdate.exe");
            }

            // Copies the current mixer and pot values into the sound board now that the panel is
            // enabled.
            InitDataFromPanel();

            Thread.CurrentThread.Name = "Main";

            DebugPrint.Start();
            database.Start(false);

            // A removable drive present at boot has its database merged, or its file names
            // indexed, right away.
            if (mediaBrowser.isRemovableDriveConnected())
                manageExternalHdDatabase(true);


            // TimerLoop first sleeps 500 ms and does no periodic work until timerLoopEnable is set
            // a few lines below.
            engineTimer.Start();
            RennoroDebugNoQueue.WriteLine(String.Format("{0:x} {1} thread t={2}", Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.Name, (System.Environment.TickCount - t0)));

            int log_counter = 0;
            int i = 0;
            presc2 = 0;
            timerLoopEnable = true;
            // The recorder captures to record.wav in the application directory. Its three events
            // drive the save question, the end of MP3 conversion and the conversion progress.
            recorder = new Microsoft.Samples.DirectX.AudioRecord.AudioRecording(System.IO.Path.Combine(MediaBrowser.ApplicationPathDir, "record.wav"));
            recorder.DataReady += new dataReadyHandler(recorder_DataReady);
            recorder.EndEncoding += new EndEncodingHandler(recorder_EndEncoding);
            recorder.ProgressConversion += new ProgressConversionHandler(recorder_ProgressConversion);
            recorder.alwaysWrite();
            recForm.setRecorder(recorder);
            playlistManager.loadPlaylists(mediaBrowser.InternalStoragePath);
            browserForm.SetPlaylistManager(playlistManager);
            browserCopyForm.SetPlaylistManager(playlistManager);
            engine.SetCrossFadeCueingMode();
            engine.WizardActive = false;
            engine.setRecorder(recorder);
            onTheFlyContent = new OnTheFlyContent(mediaBrowser);
            onTheFlyContent.Read();

            // An on-the-fly list that reads back empty is rebuilt.
            if (onTheFlyContent.nItems == 0)
                onTheFlyContent.Rebuild();

             browserForm.SetOnTheFly(onTheFlyContent);
            browserCopyForm.SetOnTheFly(onTheFlyContent);
            lastDriveNum = mediaBrowser.DriveNum;
            browserForm.SetMessageBoxForm(messageBox);
            browserCopyForm.SetMessageBoxForm(messageBox);
            setupForm = new SetupForm(gui, engine);

            editMidiForm2 = new EditMidiForm2(gui, engine);
            editMp3Form2 = new EditMp3Form(gui, engine);
            etf2 = new EditTextForm2(gui, engine);

            editMarker = new EditMarkerForm2(gui, engine);

            editPlaylist2 = new EditPlaylistForm2(gui, engine);

            copyForm = new CopyForm(gui, engine);

            editMarker.setMarkerList(database);
            setupForm.setDatabase(database);
            setupForm.setMicrophone(microphone);
            setupForm.setMidiEq(sound);
             if (tvOutView!=null)
                setupForm.setTvOutView(tvOutView);
            setupForm.setBrowserForm(browserForm);
            // Sent only after setupForm has been given the microphone and EQ objects.
            SendDefPreset();

            database.HasDbInfo = true;


            soundBoard.ImmediateMp3FadeTime = 8;

            DebugPrint.WriteLine("S o f t w a r e    R e l e a s e {0}", Release);

            // May never return, because a firmware reload ends in an endless loop.
            CheckFujistuSoftwareReload();

            
            // If the second DSP image exists in the application directory, it is programmed and
            // the program halts. The first image is checked only when the second is absent.
            String filePath = Path.Combine(MediaBrowser.ApplicationPathDir, "rennoroSam2.bin");
            Boolean result;

            if (File.Exists(filePath))
            {
                notifyProgramming_show("Programming DSP2");
                result = engine.ReloadNewDreamSoftware(filePath, SoundBoard.DreamDSP.SAM2);
                notifyProgramming_done(result);
                while (true);
            }
            filePath = Path.Combine(MediaBrowser.ApplicationPathDir, "rennoroSam1.bin");

            if (File.Exists(filePath))
            {
                notifyProgramming_show("Programming DSP1");
                result = engine.ReloadNewDreamSoftware(filePath, SoundBoard.DreamDSP.SAM1);
                notifyProgramming_done(result);
                while (true);
            }

            // The SD card sound bank takes priority. PathSoundStore2 is checked only when the
            // first file is missing; if both are missing, both paths become empty and the question
            // is skipped. When the SD file exists it is used, whatever the second path holds.
            String PathSoundStore1 = "\\SDMemory\\Rennoro\\Rennoro3Snd.bin";
            String PathSoundStore2 = "\\Hard Disk\\Rennoro3Snd.bin";
            if (!File.Exists(PathSoundStore1))
            {
                PathSoundStore1 = "";
                if (!File.Exists(PathSoundStore2))
                    PathSoundStore2 = "";
            }
            if ((PathSoundStore1 != "") || (PathSoundStore2 != ""))
            {
                messageBox.ShowModal("Programming sounds", "Do you want to reload sounds?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                if (messageBox.result)
                {
                    if (PathSoundStore1 != "")
                        engine.ReloadNewSoundBank(PathSoundStore1);
                    else
                        engine.ReloadNewSoundBank(PathSoundStore2);
                }
            }
           
            // A setting of 0 means mono is off; any other value turns it on.
            soundBoard.AuxMonoMode = (Setup.monoAux == 0 ? false : true);
            soundBoard.MasterMonoMode = (Setup.monoMain == 0 ? false : true);

            System.Threading.Thread.Sleep(1000);

            // Outputs are enabled only after the mono modes are set and a one-second pause. The
            // initial volume is then sent again.
            soundBoard.EnableOutputs = true;
            soundBoard.SetInitialVolume();

            mainForm2 = new MainForm2(gui, engine);  // karaoke

            // Karaoke goes to the main form's view and, when present, to the TV view.
            // karaokeToMain repeats this same choice later.
            if (tvOutView != null)
                engine.changeKaraoke(mainForm2.karaoke, tvOutView.karaokeTV);
            else
                engine.changeKaraoke(mainForm2.karaoke, null);

            footerForm.setMainForm(mainForm2);

            panel.ForceReadPots();
            Setup.SetEngine(engine);
            System.Threading.Thread.Sleep(50);
            soundBoard.LcdBrightness = Setup.brig;
            engine.SetRecordingInit();

            soundBoard.VolClick = Setup.volClick * 2;

            // Back to 0 just before the main form appears.
            GUI.GUIBase.MinZ = 0;

            mainForm2.Show();
            RennoroDebugNoQueue.WriteLine(String.Format("Main loop start t = {0}", (System.Environment.TickCount - t0)));

            // fadeAnimation draws nothing until splashAnimation has set end.
            Thread levelsTask = new Thread(fadeAnimation);
            levelsTask.Name = "Splash fade";
            levelsTask.Priority = ThreadPriority.Highest;
            levelsTask.Start();

            // The engine's periodic task is enabled only now, after the main form and the karaoke
            // views exist.
            engine.periodiTaskEnabled = true;
 
            // A batch command started by the panel shows an alert until the panel raises
            // BatchStopped.
            if (panel.StartBatchCommand())
            {
                mainBarForm.SetAlert4batch();
                panel.BatchStopped+=new batchStoppedHandler(panel_BatchStopped);
            }

            if (development)
            {
                RennoroKeyLogger.Start();
            }

            if (UseTV)
            {
                splashTv.setVisible(false);
                splashTv.draw();
                tvOutView.setupKaraokeTv();

            }

            headerForm.setRealtimeLabelBarBeat(true);
            mainBarForm.setButtonsRealTime(true);
            mediaBrowser.enableUsbConnectionNotify();

            // If a sound bank is still being programmed, a progress form stays up. busyProg tells
            // the main loop to hide it once programming ends.
            if (soundBoard.IsProgrammingSounds)
            {
                progressForm.Max = soundBoard.Byte2program;
                progressForm.Show("Do not disconnect media or\nswitch off Rennoro", "Sound Bank Program");
                busyProg = true;
            }
            // Each pass polls input and then sleeps 10 ms, so the counters below count passes of
            // roughly 10 ms plus the work done. presc2 looks for drive changes every 30 passes.
            // presc opens a slower block every 3 passes, and inside it log_counter toggles the
            // blinking ENTER every 15 blocks, that is every 45 passes. Time2OntheFlayManaging
            // counts down in the same 10 ms units.
            while (!exit)
            {
                gui.inputListener_proc();
                panel.checkKeyHit();
                mainForm2.checkClosePanel();

                presc2++;
                if (presc2 >= 30)
                {
                    presc2 = 0;
                    // Drive names are re-read only when the current drive count differs from the
                    // count mediaBrowser last recorded as connected.
                    int newDrive = mediaBrowser.DriveNum;
                    if (newDrive != mediaBrowser.DriveConnected)
                        mediaBrowser.GetDrivesNames();
                }


                presc++;
                if (presc >= 3)
                {
                    presc = 0;
                    log_counter++;
                    // i grows by 2 per block and is cleared when the header block below runs. That
                    // happens on every block outside standby, and on the first block after standby
                    // ends.
                    i += 2;

                    if (log_counter == 15)  // blinking ENTER
                    {
                        blinkEnter = !blinkEnter;
                        headerForm.BlinkTask(blinkEnter,false);
                        log_counter = 0;

                        // Sound-bank progress is refreshed at the blink rate. When programming
                        // ends, the form is hidden once and busyProg is cleared.
                        if (soundBoard.IsProgrammingSounds)
                        {
                            progressForm.Value = soundBoard.ByteProgrammed;
                        }
                        else
                        {
                            if (busyProg)
                                progressForm.Hide();
                            busyProg = false;
                        }

                    }

                    if ((i > 0) && (!isStandBy))
                    {
                        i = 0;

                        // The header is refreshed only while playing and not paused. It is skipped
                        // only while the engine is busy with an internal jump.
                        if (soundBoard.isPlaying && !engine.isPause)
                        {
                            if (!engine.IsBusy4Jump || (engine.internalJump == false))
                            {
                                // For MIDI, bar, BPM and time come from the engine. For MP3,
                                // elapsed milliseconds come from the board and, when an MP3 is
                                // loaded, elapsed and total seconds; for example, mSecDuration
                                // 215000 gives 215.
                                if (engine.SongFormat == SongFormat.isMIDI)
                                {
                                    headerForm.SetBar(engine.AbsTick);
                                    headerForm.SetBpm(engine.RealBpm, engine.deltaBpm);
                                    headerForm.setTimeByFormat(engine.GetMidiElapsedSecs(), engine.GetMidiTotalSecs(),engine.Bar,engine.currentMidiInfo.TotalBars);
                                }
                                else
                                {
                                    int timeElapsed = soundBoard.mSecElapsed;
                                    headerForm.SetTime(timeElapsed);
                                    if (soundBoard.currentMp3 != null)
                                    {
                                        int mp3Duration = ((int)soundBoard.currentMp3.Mp3Control.mSecDuration / 1000);
                                        headerForm.setTimeByFormat((int)(timeElapsed / 1000), (int)(mp3Duration), 0, 0);
                                    }
                                }
                                 mixerForm.updateMixerLeds();							
                            }

                            // The wizard countdown shows the engine's start and target markers for
                            // external jumps, and the marker form's selection and the current
                            // marker for internal jumps. It is hidden when there is no wizard jump
                            // or during a fast move.
                            if (engine.IsWizardJumping && !engine.fastMove)
                            {
                                int countDown = engine.getWizardCountdown();
                                String targetMarker = engine.internalJump == false ? engine.WizardTargetMarker : markerForm.NameSelectedMarker;
                                String startMarker = engine.internalJump == false ? engine.WizardStartMarker : markers.NameCurrentMarker;
                                headerForm.showWizardCount(startMarker, targetMarker, countDown);
                            }
                            else
                                headerForm.hideWizardCount();
                        }
                    }

                }

                System.Threading.Thread.Sleep(10);

                if (engine.IsMp3ThreadAlive() == false)
                {
                    DebugPrint.WriteLine("Task MP3 down");
                }
                // IsTimerThreadAlive also advances the watchdog count, so this check must stay at
                // once per pass.
                if (IsTimerThreadAlive() == false)
                {
                    DebugPrint.WriteLine("Task Period command down");
                }

                // Play and goto events set this countdown to 500. At 10 per pass it reaches zero
                // after 50 passes and runs PlaylistManaging once.
                if (Time2OntheFlayManaging > 0)
                {
                    Time2OntheFlayManaging -= 10;
                    if (Time2OntheFlayManaging <= 0)
                    {
                        PlaylistManaging();
                        Time2OntheFlayManaging = 0;
                    }
                }

            }
            // The timer thread is aborted and joined before the devices it uses are closed. The
            // COM link is closed last.
            engineTimer.Abort();
            engineTimer.Join();
            gui.close();
            soundBoard.Close();
            engine.Close();
            panel.ClosePanel();
            database.Close();
            DebugPrint.Close();
            ComInterface.CloseCom();

        }

        private static void panel_BatchStopped(object sender, emptyEventArgs e)
        {
            // Clears the batch alert that Main set at startup.
            mainBarForm.ResetAlert4batch();
        }
        private enum JumpMode { INTERNAL, EXTERNAL }
        /// <summary>
        /// Watchdog check that the main loop calls once per pass. Each call increments
        /// engine.watchDogTimer. When the count goes past 100, it is zeroed and false is returned;
        /// otherwise the result is true.
        /// </summary>
        public static Boolean IsTimerThreadAlive()
        {
            engine.watchDogTimer++;

            if (engine.watchDogTimer > 100)
            {
                engine.watchDogTimer = 0;
                return false;
            }
            return true;
        }
        public static Boolean isCalibrating = false;

        static void recorder_ProgressConversion(object sender, intEventArgs e)
        {
            // Conversion progress goes straight to the progress form that doEditOp opened with Max
            // 100.
            progressForm.Value = e.Sel;
        }

        /// <summary>
        /// Runs when MP3 conversion ends. It hides the progress form, then reports a failure or, on
        /// success, gives the rec form the new file name and reloads its info. Karaoke resumes in
        /// both cases, undoing the suspend in doEditOp.
        /// </summary>
        static void recorder_EndEncoding(object sender, boolEventArgs e)
        {
            progressForm.Hide();
            if (!e.Ok)
            {
                messageBox.ShowModal("Conversion Error", "Error during MP3 conversion!", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
            }
            else
            {
                recForm.LastFileRecorded = recorder.FinalMp3FileName;
                recForm.LoadInfo();
            }
            engine.suspendKaraoke(false);
        }

        /// <summary>
        /// Bar and beat changes update the header only for MIDI, while playing and not paused.
        /// </summary>
        static void soundBoard_OnBarBeatChanged(int bar, int beat)
        {
            if (soundBoard.isPlaying && !engine.isPause)
            {
                if (engine.SongFormat == SongFormat.isMIDI)
                {
                    headerForm.SetOnlyBarBeat(bar, beat);
                }
            }
           
        }

        /// <summary>
        /// Raised after stopRec once the recording is written. Hides the writing indicator, waits
        /// 200 ms and asks whether to keep the recording. On yes, the search form opens as a
        /// file-name editor filled with the current base name, and doEditOp runs when it closes.
        /// waitRecorderDataReady is cleared and the rec button reset either way.
        /// </summary>
        static void recorder_DataReady(object sender, sliderEventArgs e)
        {
            halfActivityIndicator.Hide();
            System.Threading.Thread.Sleep(200);

            messageBox.ShowModal("End Record", "Do you want to save this recording?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
                
            if (messageBox.result)
            {
                KeyboardDisposeDelegate kdd = new KeyboardDisposeDelegate(doEditOp);

                searchForm.setSearchString(System.IO.Path.GetFileNameWithoutExtension(recorder.FinalMp3FileName));
                searchForm.setTitleString("FILE NAME:");
                searchForm.setDisposeDelegate(kdd);
                searchForm.Show();

            }
            waitRecorderDataReady = false;
            recForm.setRecButtoState(GUIButton.States.DEFAULT);
        }

        /// <summary>
        /// Runs when the file-name editor closes. If ok is set and the text has no invalid path
        /// characters, the base name inside FinalMp3FileName is replaced by the entered text;
        /// otherwise the old name stays. An existing file needs confirmation, and declining returns
        /// with the editor still open. Otherwise karaoke is suspended, progress is shown and the
        /// WAV to MP3 conversion starts.
        /// </summary>
        private static void doEditOp(bool ok)
        {
                
            if (ok && (searchForm.getSearchString().IndexOfAny(Path.GetInvalidPathChars())==-1))
            {
                
                String orig = recorder.FinalMp3FileName+"";
            
                // For example, \Hard Disk\rec\take1.mp3 with the entered name song becomes \Hard
                // Disk\rec\song.mp3.
                String prev = Path.GetFileNameWithoutExtension(orig);

                recorder.FinalMp3FileName = recorder.FinalMp3FileName.Replace(prev, searchForm.getSearchString());
            }

            if (File.Exists(recorder.FinalMp3FileName))
            {
                messageBox.ShowModal("End Record", "File alredy exist.\nDo you want to overwrite?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
                
                if (!messageBox.result)
                    return;
                    
                
                
            }
            headerForm.HideRecordImage();
            // Stays suspended until recorder_EndEncoding resumes karaoke.
            engine.suspendKaraoke(true);
            progressForm.Show();
            progressForm.Max = 100;
            progressForm.Value = 0;
            String str = String.Format("Saving file");
            progressForm.SetMessage(str, "Converting to MP3");
            recorder.ConvertWav2Mp3();
            searchForm.Hide();
        }

        public static void showEditTextForm()
        {
            etf2.Show();
        }

        public static void showEditMarkerForm()
        {
            editMarker.Show();
        }

        public static void shiftSync(int millis)
        {
            // Hands a sync shift, in milliseconds, to the text editor.
            etf2.shiftFromExt(millis);
        }

        public static void showMainForm(String browserPath)
        {
            // The browser path is set before the form shows.
            mainForm2.setBrowserPath(browserPath);
            mainForm2.Show();
        }

        public static void showMainForm()
        {
            mainForm2.Show();
        }
        public static void showMainFormWithBrowser()
        {
            mainForm2.Show();
            // Opens the library window only when the browser isn't already visible.
            if(!browserForm.isVisible())
                mainForm2.ShowLibraryWin();
        }
        public static void karaokeToMain()
        {
            // Sends karaoke output back to the main form's view, plus the TV view when one exists,
            // the same choice Main makes at startup.
            if (tvOutView != null)
                engine.changeKaraoke(mainForm2.karaoke, tvOutView.karaokeTV);
            else
                engine.changeKaraoke(mainForm2.karaoke, null);
        }
        public static void HideMainForm()
        {
            mainForm2.Hide();
        }

        public static void showCopyForm()
        {
            copyForm.Show();
        }

        public static void hideCopyForm()
        {
            copyForm.Hide();
        }

        public static void showSetupForm()
        {
            setupForm.Show();
        }


        public static void showEditPlaylistForm(PlayList pl)
        {
            editPlaylist2.setPlaylist(pl);
            editPlaylist2.Show();
        }

        public static void showEditSongForm()
        {
            // Opens the editor for the playing format: the text editor for MP3, the MIDI editor
            // otherwise. Nothing happens while stopped.
            if (engine.isPlaying)
            {


                if (engine.isMp3)
                    etf2.Show();
                else
                    editMidiForm2.Show();
            }
        }

        public static void RemoveAllSongOTG()
        { 
            // Empties the on-the-fly list and then refreshes the browser's quick list so it
            // matches.
            onTheFlyContent.Clear();
            browserForm.refreshQuickList();
        }

        public static bool addNextSongItem(SongInfos si)
        {
            // The song is queued as next only after it passes the integrity check. On success the
            // footer shows it and true is returned. On failure an error naming the song title
            // appears and false is returned.
            if (ExtractInterface.CheckIntegrityOfFile(si))
            {
                engine.loadNextSong(si.path);
                NextSongInfo = si;
                ShowInfoNextSongLoaded();
                return true;
            }
            else
            {
                messageBox.ShowModal("Corrupted File", String.Format("Error: File {0} is corrupted\nDon't use this file", si.titolo), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                return false;
            }

        }


        public static int getNPlaylist()
        {
            return playlistManager.getPlaylistCount();
        }


        /// <summary>
        /// Run from the main loop's countdown. With a playing playlist and a next item, that item
        /// is loaded as the next song and shown in the footer; if loading fails, the playlist
        /// stops. With no next item or no playing playlist, the next song is marked not decoded and
        /// the footer is cleared.
        /// </summary>
        public static void PlaylistManaging()
        {
            if (playlistManager.getPlayingPlaylist() != null)
            {
                PlayListItem pli = playlistManager.getNextPlaylistItem();
                if (pli != null)
                {

                    if (engine.loadNextSong(pli.path))
                    {
                        NextSongInfo = playlistManager.getSongInfos(pli.path);
                        ShowInfoNextSongLoaded();
                    }
                    else
                    {
                        playlistManager.setPlayingPlaylist(null, 0);
                        engine.nextDecoded = false;
                        footerForm.ClrInfos();

                    }
                   
                }
                else
                {
                    engine.nextDecoded = false;
                    footerForm.ClrInfos();
                }
            }
            else
            {
                engine.nextDecoded = false;
                footerForm.ClrInfos();
            }
        }


        private static void mainForm_KaraokeTouch(object sender, emptyEventArgs e)
        {
        }

        private static void InitDataFromPanel()
        {

            // The six mixer sliders feed the instrument groups in order: drum, bass, guitar,
            // keyboard, orchestra and wind. potAudio feeds both MP3 and effects volume, and
            // potSpia feeds aux.
            soundBoard.VolTrackEnabled = true;
            soundBoard.VolMixDrum = (byte)mixerForm.SliderValue[0];
            soundBoard.VolMixBass = (byte)mixerForm.SliderValue[1];
            soundBoard.VolMixGuitar = (byte)mixerForm.SliderValue[2];
            soundBoard.VolMixKeyboard = (byte)mixerForm.SliderValue[3];
            soundBoard.VolMixOrchestra = (byte)mixerForm.SliderValue[4];
            soundBoard.VolMixWind = (byte)mixerForm.SliderValue[5];
            soundBoard.VolMidi = (byte)panel.potMusic;
            soundBoard.VolMP3 = (byte)panel.potAudio;
            soundBoard.VolEfx = (byte)panel.potAudio;
            soundBoard.VolMic1 = (byte)panel.potMic1;
            soundBoard.VolReverb1 = (byte)panel.potReverb1;
            soundBoard.VolDelay1 = (byte)panel.potDelay1;
            soundBoard.VolMic2 = (byte)panel.potMic2;
            soundBoard.VolReverb2 = (byte)panel.potReverb2;
            soundBoard.VolDelay2 = (byte)panel.potDelay2;
            soundBoard.VolMaster = (byte)panel.potMaster;
            soundBoard.VolAux = (byte)panel.potSpia;
        }


        public static void stopBridge()
        {
            // Stops a playing bridge and unselects its button; does nothing when no bridge is
            // playing.
            if (engine.IsPlayingBridge)
            {
                engine.DoStopBridge();
                effectForm.UnselectBridgeButton();
            }

        }

        private static bool compareProcEntry(ToolHelpApi.ProcEntry target)  // for checking if calibration process if over
        {
            // Case-insensitive match on the calibration tool's executable name. TimerLoop uses it
            // to tell when calibration has finished.
            return target.ExeName.ToLower().Equals("touchc.exe");
        }

        public static void CloseCalibrationProcess()
        {
        }

        static void engine_UpdateInterface(object sender, interfaceMessageEventArgs e)
        {
            // Turns engine interface messages into UI changes. Play messages and the end of an
            // external goto start the 500 countdown that makes the main loop run PlaylistManaging.
            // Error codes become modal messages. Codes not listed do nothing.
            switch (e.Code)
            {
                case InterfaceMessageCode.BridgeOn:
                    break;
                case InterfaceMessageCode.BridgeOff:
                    break;
                case InterfaceMessageCode.StartRecording:
                    headerForm.ShowRecordImage();
               
                    break;
                case InterfaceMessageCode.IsPlayingMIDI:
                    engine.ClearNext();
                    headerForm.SetImageStatus(HeaderForm.PlayStatus.PLAY);
                    // The header marker flag follows whether the engine holds any markers for this
                    // MIDI song.
                    if (engine.Markers.Count > 0)
                        headerForm.HasMarker = true;
                    else
                        headerForm.HasMarker = false;

                    Time2OntheFlayManaging = 500;
                    mainForm2.showChordsOnKaraokeWin();

                    break;
                case InterfaceMessageCode.IsPlayingMP3:
                    headerForm.SetImageStatus(HeaderForm.PlayStatus.PLAY);
                    // MP3 songs always show no markers in the header.
                    headerForm.HasMarker = false;
                    Time2OntheFlayManaging = 500;
                    
                    mainForm2.showChordsOnKaraokeWin();
                    break;

                case InterfaceMessageCode.IsPaused:
                    headerForm.SetImageStatus(HeaderForm.PlayStatus.PAUSE);
                    break;
                case InterfaceMessageCode.EndDecodingNext:
                    ShowInfoNextSongLoaded();
                    
                    break;
                case InterfaceMessageCode.EndLoadingNext:
                    
                    // Internal jumps don't refresh the footer.
                    if (!engine.internalJump)
                    {
                        ShowInfoNextSongLoaded();
                        
                    }
                    break;

                case InterfaceMessageCode.StartGoto:
                    headerForm.SetImageStatus(HeaderForm.PlayStatus.GOTO);
                    panel.LedGoto = Panel.LED_MODE.ON;
                    break;

                case InterfaceMessageCode.ExecuteGoto:
                    // External jumps suspend lyrics and chords and fade karaoke out; internal
                    // jumps keep them running. EndGoto resumes both in every case.
                    if (!engine.internalJump)
                    {
                        lyrics.Suspend = true;
                        chords.Suspend = true;
                    }
                    headerForm.LinkInPlayCursorBarPosition = false;
                    headerForm.setBarJumpStart();

                    if (!engine.internalJump)
                        engine.fadeKaraokeOut();
                    break;

                case InterfaceMessageCode.EndGoto:

                    // For MIDI, after a 150 ms pause the chord view is moved to the engine's
                    // current tick.
                    if (engine.SongFormat == SongFormat.isMIDI)
                    {
                        Thread.Sleep(150);

                        chords.Seek(engine.AbsTick);
                    }
                    else
                        if (engine.SongFormat == SongFormat.isMP3)
                        {
                            Thread.Sleep(150);
                            if (engine.internalJump)
                            {
                                int feedAhead = (int)soundBoard.mSecElapsed / 10;
                            }
                        }

                    // After an external jump, the playlist pointer advances if its next item is
                    // the song just loaded, and with the wizard active that song is shown as
                    // current. The mixer and chords buttons are disabled for MP3, the next-song
                    // countdown restarts and the marker form closes.
                    if (!engine.internalJump)
                    {
                        if (playlistManager.getPlayingPlaylist() != null)
                        {
                            PlayListItem pli = playlistManager.getNextPlaylistItem();
                            if ((pli != null) && (pli.path == NextSongInfo.path))
                            {
                                playlistManager.toNextPlaylistItem();
                                if (engine.WizardActive)
                                {
                                    SongInfos si = playlistManager.getSongInfos(pli.path);
                                    ShowInfoCurrentSongInPlay(si);
                                }
                            }
                        }
                        GUIButton.States state = engine.isMp3? GUIButton.States.DISABLED: GUIButton.States.DEFAULT;
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER,state);
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, state);

                        Time2OntheFlayManaging = 500;
                        engine.ClearNext();
                        if (markerForm.isVisible())
                            markerForm.Hide();
                       
                        mainForm2.showChordsOnKaraokeWin();
                    }
                    else
                    {
                        headerForm.lockBarBeatLab(false);
                        if (engine.isMp3)
                            engine.resetNext();
                    }
                    // These resets run for every goto, and internalJump is set back to true
                    // afterwards.
                    lyrics.Suspend = false;
                    chords.Suspend = false;
                    panel.LedGoto = Panel.LED_MODE.OFF;
                    headerForm.SetImageStatus(HeaderForm.PlayStatus.PLAY);
                    headerForm.barAnimation = true;
                    headerForm.LinkInPlayCursorBarPosition = true;
                    headerForm.jump = false;
                    engine.internalJump = true;
                    engine.barFromNextMarkers = false;
                    break;
                case InterfaceMessageCode.Error_Decoding:
                    messageBox.ShowModal(translate("Error"), String.Format("The file {0} is corrupt\nDon't play this file", CurrentSongInfo.titolo), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    break;

                case InterfaceMessageCode.Error_Not_Supported_MP3:
                    messageBox.ShowModal(translate("Error"), String.Format("This MP3 file is not supported,\nthe quality is too low", CurrentSongInfo.titolo), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    break;
                case InterfaceMessageCode.Error_File_Not_Found:
                    messageBox.ShowModal("Error", "Error File not found", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    break;

                case InterfaceMessageCode.Error_Goto:
                    // Posizione utente fuori canzone mostrare messaggio di errore
                    messageBox.ShowModal("Error", "GOTO Error", MessageBoxForm.Mode.OK);
                    break;

                case InterfaceMessageCode.Error_Decoding_Next:
                    messageBox.ShowModal("Error", "Error decoding next!", MessageBoxForm.Mode.OK);
                    break;
                case InterfaceMessageCode.Error_Generator_Not_Available:
                    messageBox.ShowModal("Error", "Error: generator not available!", MessageBoxForm.Mode.OK);
                    break;
                case InterfaceMessageCode.Error_Marker_Not_Selected:
                    messageBox.ShowModal("Error", "Error: Marker not selected!", MessageBoxForm.Mode.OK);
                    break;
                case InterfaceMessageCode.Error_Sync_Setup:
                    // The firmware check runs before the message and may halt the program before
                    // the message shows.
                    CheckFujistuSoftwareReload();
                    messageBox.ShowModal("Error", "Error Sync setup!", MessageBoxForm.Mode.OK);
                    break;
                case InterfaceMessageCode.Error_Transfer_Current:
                    messageBox.ShowModal("Error", "Error", MessageBoxForm.Mode.OK);
                    break;
                case InterfaceMessageCode.Error_Transfer_Next:
                    messageBox.ShowModal("Error", "Error Transfer Next!", MessageBoxForm.Mode.OK);
                    break;
                case InterfaceMessageCode.Error_IntraBoard_Comm:
                    messageBox.ShowModal("Error", "IntraBoard Comm fail", MessageBoxForm.Mode.OK);
                    break;

                case InterfaceMessageCode.ChangedBeatBar:
                    if (markerForm.isVisible())
                        markerForm.highlightCurrentMarker(engine.Bar);
                    if (editMarker.isVisible())
                        editMarker.highlightCurrentMarker(engine.Bar);
                    break;

                default:
                    break;
            }
        }

        void StartWaitPlease(GUI.GUIActivityIndicator g)
        {
        }

        /// <summary>
        /// With newHD true, the external database is unmerged and read again from the drive while
        /// progress is shown. With false, only the progress hookup is set and removed. The database
        /// reports through progressForm only while it is attached, and it is detached at the end.
        /// </summary>
        public static void MergeExternalDb(bool newHD)
        {

            progressForm.SetMessage("Please wait while reading media information\nDo not remove the drive while working!", "Reading database");
            progressForm.abort = false;
            progressForm.Max = 100;
            database.SetProgressForm(progressForm);
            if (newHD)
            {
                database.demerge_db();
                progressForm.Show();
                database.readFile();
            }

            progressForm.Hide();
            database.SetProgressForm(null);


        }


        public static String exportDbCSV()
        {
            // The progress form is attached to the database only for the export. The returned name
            // is the one the database produces.
            database.SetProgressForm(progressForm);
            String fileName = database.exportDbCSV();
            database.SetProgressForm(null);
            return fileName;
        }

        public static String exportDbTXT()
        {
            database.SetProgressForm(progressForm);
            String fileName = database.exportDbTXT();
            database.SetProgressForm(null);
            return fileName;
        }

        public static void RebuildExternalDatabase()
        {
            // The engine is suspended while the external database is unmerged and rebuilt. The
            // browse stack and song list mode are reset first, and database info is marked
            // available at the end.
            engine.Suspend = true;
            position.Clear();
            browserForm.songListMode = BrowserForm.SONGLIST_MODE.NONE;
            progressForm.Show("Please wait while finding new information\nDo not remove the drive while working!", "Rebuilding database");
            database.SetProgressForm(progressForm);
            database.demerge_db();
            database.RebuildFastDb(mediaBrowser.ExternalDiskName, "\\hard disk");
            engine.Suspend = false;
            database.SetProgressForm(null);
            database.HasDbInfo = true;

        }

        public static void DeleteExternalDatabase()
        {

            // Deletes the external database with the engine suspended. It is unmerged only when
            // deletion succeeds; otherwise the user is told no database is present. HasDbInfo ends
            // up true in both cases.
            engine.Suspend = true;
            position.Clear();
            browserForm.songListMode = BrowserForm.SONGLIST_MODE.NONE;
            progressForm.Show("Please wait while deleting information\nDo not remove the drive while working!", "Deleting database");
            progressForm.Max = 100;
            database.SetProgressForm(progressForm);
            if (database.deleteExternalDB())
            {
                database.demerge_db();
            }
            else
            {
                messageBox.ShowModal("Deleting Database", "Database not present", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
            }

            engine.Suspend = false;
            progressForm.Hide();
            database.SetProgressForm(null);
            database.HasDbInfo = true;

        }

        public static void manageExternalHdDatabase(bool newHD)
        {

            // Does nothing until the database exists. An obsolete database on the drive brings up
            // a notice, but processing continues. A valid database is merged. Otherwise only file
            // names are indexed and HasDbInfo is set false.
            if (database == null)
                return;
            if (Database.HasExtDrvOldDb())
            {
                messageBox.ShowModal("Rebuild Database USB", "USB memory contain an obsolete database.\nPlease click Setup->Database->UsbMemory", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
            }
            if (Database.HasExtDrvValidDb())
            {
                MergeExternalDb(newHD);
                database.HasDbInfo = true;
            }
            else
            {
                database.HasDbInfo = false;

                database.RebuildFastDbOnlyNames(mediaBrowser.ExternalDiskName, "hard disk");

            }

        }

        public static void demergeExternalDb()
        {
            if (database != null)
                database.demerge_db();
        }

        public static void RebuildInternalDatabase()
        {
            // Full internal rebuild with the engine suspended, in order: rebuild tables,
            // regenerate the support tables, copy to disk, release extract memory, restart the
            // database, handle a connected removable drive, then return browsing to the root.
            engine.Suspend = true;
            progressForm.Show("Please wait while finding new information", "Rebuilding database");
            database.SetProgressForm(progressForm);
            database.RebuildDb(mediaBrowser.RootPath);
            database.RegenAllSupportTables();
            database.copyDatabaseToDisk();
            progressForm.SetMessage("Rebuilding Database...", "Rebuilding database");
            ExtractInterface.ReleaseMemoryInfo();
            database.Start(true);

            if (mediaBrowser.isRemovableDriveConnected())
                manageExternalHdDatabase(true);
            progressForm.Hide();
            ActualPath = mediaBrowser.RootPath;
            engine.Suspend = false;
            SetRoorDir();

            database.SetProgressForm(null);

        }

        public static void SelectNewMedia(DriveType type)
        {
            // Selects the first drive of the requested type. If none matches, nothing changes, not
            // even the activity indicator.
            for (int p = 0; p < mediaBrowser.driveList.Count; p++)
            {
                if (((DriveInfos)mediaBrowser.driveList[p]).type == type)
                {
                    SelectNewMedia(p);
                    break;
                }
            }
        }

        public static void MuteEfxVolume()
        {
            engine.soundBoard.VolEfx = 0;
        }
        public static void RestoreEfxVolume()
        {
            // Effects volume is restored from the audio pot, the same source used at startup.
            engine.soundBoard.VolEfx =(byte)panel.potAudio;
        }

        public static void exchangeActualPath()
        {
            // Swaps ActualPath and idlePath.
            String prev = idlePath;
            idlePath = ActualPath;
            ActualPath = prev;
        }

        /// <summary>
        /// Changes the selected drive. Moving to on-the-fly content saves the previous drive, path
        /// and browse position. Moving to any other drive resets browsing to its root and, if a
        /// path was saved, restores it with its position before clearing the saved values. Nothing
        /// changes when the index is already selected, but the activity indicator is hidden in
        /// every case.
        /// </summary>
        public static void SelectNewMedia(int sel)
        {
            int prev = mediaBrowser.SelectedDrive;
            bool wasOnTheFly = mediaBrowser.driveType == DriveType.OnTheFly;
            mediaBrowser.SelectedDrive = sel;
            if (mediaBrowser.SelectedDrive != prev)
            {
                TimeCounter tc = new TimeCounter("---------------- START NEW DEVICE");
                bool isOTG = (mediaBrowser.driveType == DriveType.OnTheFly);
                if (isOTG)
                {
                    lastDriveSelected = prev;
                    lastPathSelected = Program.ActualPath;
                    lastPos = position.Actual;
                }
                else
                {
                    if (mediaBrowser.isRemovableDriveConnected())
                    {
                        idlePath = Program.ActualPath;
                        if (mediaBrowser.useDatbaseForRemoveble)
                        {
                        }
                    }
                    else
                        if (lastDriveNum != mediaBrowser.DriveNum)
                        {
                            // Without a removable drive, a change in drive count since the last
                            // check marks database info as available again.
                            lastDriveNum = mediaBrowser.DriveNum;
                            database.HasDbInfo = true;
                        }
                    SetRoorDir();

                    if (lastPathSelected != "")
                    {
                        ActualPath = lastPathSelected;
                        position.Actual = lastPos;
                    }

                    lastDriveSelected = -1;
                    lastPathSelected = "";

                }
                tc.print("Time elapsed");
                tc = null;
            }
            activityIndicator.Hide();
        }

        private static void ShowInfoNextSongLoaded()
        {
            // Fills the footer from NextSongInfo and the engine's next-song markers, transpose and
            // BPM delta. NextSongInfo must be set before this runs.
            footerForm.SetInfos(NextSongInfo);
            footerForm.HasMarker = (engine.Next_Markers.Count > 0);
            footerForm.SetKey(NextSongInfo.keySign, engine.NextTranspose);
            footerForm.SetBpm(NextSongInfo.bpm, engine.NextDeltaBpm);
        }

        public static void setHeaderUpdateTime()
        {
            // Song length divided by 595: total MIDI ticks, or MP3 duration in milliseconds
            // (238000 ms gives 400). The MP3 branch needs a loaded MP3.
            if (engine.SongFormat == SongFormat.isMIDI)
            {
                headerForm.setUpdateTime(engine.currentMidiInfo.TotalTick / 595);
            }
            else
            {
                headerForm.setUpdateTime(soundBoard.currentMp3.Mp3Control.mSecDuration / 595);
            }
        }

        public static void updateMixer()
        {
            // With the mixer open, an MP3 song switches the main form back to karaoke. A
            // fullscreen mixer redraws its instrument objects.
            if (mixerForm.isVisible() && engine.isMp3)
                mainForm2.ShowKaraokeWin();
            if (mixerForm.isVisible() && mixerForm.isFullscreen())
                mixerForm.showInstrObjs();
        }

        public static void ShowInfoCurrentSongInPlay(SongInfos si)
        {
            // Makes si the current song. If its key is missing, the info is read again from the
            // file into CurrentSongInfo. The header, transpose, playlist label, pointed playlist
            // item and save button are updated, and the song is logged with insertBordero on every
            // call.
            CurrentSongInfo = si;
            if (si.keySign == null || si.keySign == "")
                mediaBrowser.GetSongInfo(si.path, ref CurrentSongInfo);
            headerForm.SetInfos(CurrentSongInfo);
            headerForm.SetImageStatus(HeaderForm.PlayStatus.PLAY);
            headerForm.SetBpm(engine.RealBpm, engine.deltaBpm);
            updateTransposeValue();
            PlayList playingList = playlistManager.getPlayingPlaylist();
            if (playingList != null)
            {
                headerForm.showPlaylistLabel(playingList.Name);
                browserForm.setPlaylistPointedItem(playlistManager.getPlayingSongIndex());
            }
            else
            {
                headerForm.hidePlaylistLabel();
                browserForm.setPlaylistPointedItem(-1);
            }
            mainForm2.setupSaveButton();
            mainForm2.resetModified();
            database.insertBordero(CurrentSongInfo.titolo, CurrentSongInfo.autore, CurrentSongInfo.path);
        }

        private static void ClearNextSongInfos()
        {
            footerForm.ClrInfos();
        }

        private static void ClearCurrentSongInfos()
        {
            headerForm.ClrInfos();
            browserForm.setPlaylistPointedItem(-1);
            mainForm2.clearSaveButton();
            mainForm2.resetModified();
        }

        public static void setupKaraoke()
        {
            // LCD karaoke first, then TV when it is enabled.
            mainForm2.setupKaraokeLcd();
            if (UseTV)
                tvOutView.setupKaraokeTv();
        }

        public static void setupKaraokeViews()
        {
            // A song's preset file sits next to it: for example, \Hard Disk\a.mid uses \Hard
            // Disk\a.mid.DAT. If present, it is loaded and sent in full. Otherwise the default
            // preset is loaded and sent only when a song preset was active, so the default isn't
            // sent again; if the default is already active, only the TV chord window is shown. The
            // CDG reader loads the song path in every case.
            if (File.Exists(engine.actualPath + ".DAT"))
            {
                Setup.loadPreset(engine.actualPath + ".DAT");
                DebugPrint.WriteLine("Load preset " + engine.actualPath + ".DAT");
                Setup.SendNewSetup();
                isDefaultPreset = false;
                setupKaraoke();
                soundBoard.RestoreBoard();
                microphone.reloadParameters();
                sound.reloadParameters();
                microphone.SendMicPreset();
                sound.SendEq();
            }
            else
            {
                if (!isDefaultPreset)
                {
                    Setup.loadPresetDefault();
                    DebugPrint.WriteLine("Load default preset");
                    Setup.SendNewSetup();
                    setupKaraoke();
                    soundBoard.RestoreBoard();
                    microphone.reloadParameters();
                    sound.reloadParameters();
                    microphone.SendMicPreset();
                    sound.SendEq();
                    isDefaultPreset = true;
                }
                else
                {
                    if (UseTV)
                        tvOutView.showChordsWin();
                }
            }
            cdgReader.load(engine.actualPath);
        }

        public static void refreshKaraokeViews()
        {
            setupKaraoke();
            lyrics.Draw();
            if (UseTV)
                tvOutView.rewriteKaraokeView();
        }

        /// <summary>
        /// e.Sel carries the engine StopMode. A user stop, or a stop during a bridge, resets
        /// everything to idle. End of song rewinds to the start. A normal end moves on to
        /// the decoded next song or falls back to idle.
        /// </summary>
        static void engine_InStop(object sender, intEventArgs e)
        {
            DebugPrint.WriteLine("Raise event OnStop");
            int editMode = e.Sel;
            markerForm.Hide();
            // internalJump, the current marker and both LEDs are reset before the stop mode is
            // examined.
            engine.internalJump = true;
            markers.Actual = Markers.SONGMK.NONE;
            panel.LedGoto = Panel.LED_MODE.OFF;
            panel.LedEnter = Panel.LED_MODE.OFF;

            Engine.StopMode mode = (Engine.StopMode)e.Sel;
            DebugPrint.WriteLine("stop mode: " + mode);

            // A recording that started automatically stops with the song.
            if (recorder.IsRecording && recorder.isAutoStartRecord)
                stopRec();

            if (mode == Engine.StopMode.StopPressed || engine.IsPlayingBridge)
            {
                playlistManager.setPlayingPlaylist(null, 0);
                ClearCurrentSongInfos();

                Setup.loadPresetDefault();
                setupKaraoke();
                isDefaultPreset = true;
                cdgReader.hideCdgViews();
                markerForm.Hide();
                if (mainForm2.isVisible())
                {
                    if(mainForm2.IsOnlyKar)
                        mainForm2.CloseFullScreenKaraoke();
                    mainForm2.ShowLibraryWin();
                }
                if (mainForm2.karaoke.getAlpha() < 255)
                    mainForm2.karaoke.setAlpha(255);
                if (UseTV)
                    if (tvOutView.panelFade.getAlpha() > 0)
                        tvOutView.panelFade.setAlpha(0);
                engine.suspendKaraoke(false);
               
                headerForm.lockBarBeatLab(false);
            }
            else
            {
                if (mode == Engine.StopMode.EndOfSong)
                {
                    panel.LedGoto = Panel.LED_MODE.OFF;
                    panel.LedEnter = Panel.LED_MODE.OFF;
                    engine.Reload();
                    if (etf2.isVisible())
                        etf2.restart();
                    headerForm.SetBar(1);
                    headerForm.SetOnlyBarBeat(1, 1);
                    headerForm.hideWizardCount();
                    if (engine.isMp3)
                        headerForm.updateSongSecPosition(0);
                    else
                        headerForm.updateSongBarsPosition(0);

                }
                else
                    if (mode == Engine.StopMode.Normal)
                    {
                        headerForm.ClrInfos();
                        cdgReader.hideCdgViews();
                        markerForm.Hide();
                        if (Setup.AutoPlaylist)
                        {
                            // With auto playlist, a decoded next song becomes current and plays at
                            // once. The return skips the idle cleanup at the end.
                            if (engine.nextDecoded)
                            {
                                PlayListItem pli = playlistManager.getNextPlaylistItem();
                                if ((pli != null) && (pli.path == NextSongInfo.path))
                                {
                                    playlistManager.toNextPlaylistItem();
                                }
                                engine.actualPath = (String)engine.NextSongPath;
                                CurrentSongInfo = NextSongInfo;
                                headerForm.SetInfos(CurrentSongInfo);
                                NextSongInfo.titolo = "";
                                engine.UseNextBpmAndKey();
                                engine.DoPlay();
                                updateTransposeValue();
                                return;
                            }
                            else
                            {

                                playlistManager.setPlayingPlaylist(null, 0);

                                if (mainForm2.isVisible())
                                {
                                    if (mainForm2.IsOnlyKar)
                                        mainForm2.CloseFullScreenKaraoke();
                                    if (!browserForm.isVisible())
                                         mainForm2.ShowLibraryWin();
                                }
                                Setup.loadPresetDefault();
                                setupKaraoke();
                                isDefaultPreset = true;
                            }

                        }
                        else
                        {
                            // Without auto playlist, the decoded next song is loaded but not
                            // started.
                            if (engine.nextDecoded)
                            {
                                PlayListItem pli = playlistManager.getNextPlaylistItem();
                                if ((pli != null) && (pli.path == NextSongInfo.path))
                                {
                                    playlistManager.toNextPlaylistItem();
                                }
                                engine.UseNextBpmAndKey();
                                engine.actualPath = (String)engine.NextSongPath;
                                CurrentSongInfo = NextSongInfo;
                                headerForm.SetInfos(CurrentSongInfo);
                                
                                engine.UseNextBpmAndKey();
                                NextSongInfo.titolo = "";
                                // On the engine's periodic task thread, Load is called directly;
                                // any other thread goes through DoLoad.
                                if (System.Threading.Thread.CurrentThread.ManagedThreadId == engine.PeriodicTaskId)
                                    engine.Load(); // I double call crasha 
                                else
                                    engine.DoLoad();
                                headerForm.SetBpm(engine.RealBpm, engine.deltaBpm);
                               updateTransposeValue();
                                database.insertBordero(CurrentSongInfo.titolo, CurrentSongInfo.autore, CurrentSongInfo.path);
                                footerForm.ClrInfos();
                                return;
                            }
                            else
                            {
                                playlistManager.setPlayingPlaylist(null, 0);
                                if (mainForm2.isVisible())
                                {
                                    if (mainForm2.IsOnlyKar)
                                        mainForm2.CloseFullScreenKaraoke();
                                    if (!browserForm.isVisible())
                                        mainForm2.ShowLibraryWin();
                                }
                                Setup.loadPresetDefault();
                                setupKaraoke();
                                isDefaultPreset = true;
                            }
                        }
                        // This cleanup is reached only when no next song was taken over.
                        if (!browserForm.isSearchList)
                            footerForm.Hide();
                        browserForm.library_SetFocus();
                        headerForm.DisableMouseDownMoveBar();
                        if (mainForm2.karaoke.getAlpha() < 255)
                            mainForm2.karaoke.setAlpha(255);

                        if (UseTV)
                            if (tvOutView.panelFade.getAlpha() > 0)
                                tvOutView.panelFade.setAlpha(0);
                        engine.suspendKaraoke(false);

						headerForm.lockBarBeatLab(false);

                    }
            }

        }


        static void engine_Play(object sender, emptyEventArgs e)
        {
            // Runs when playback starts. Refreshes the header for CurrentSongInfo and its update
            // time, and sets the mixer and chords buttons (disabled for MP3, default for MIDI)
            // unless those forms are showing.
            DebugPrint.WriteLine("Raise event InPlay");

            ShowInfoCurrentSongInPlay(CurrentSongInfo);

            setHeaderUpdateTime();

            GUIButton.States state = engine.isMp3 ? GUIButton.States.DISABLED : GUIButton.States.DEFAULT;
            if (!mixerForm.isVisible())
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, state);
            if (!chordsForm.isVisible())
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, state);
            if (mainForm2.isVisible())
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);

            headerForm.EnableMouseDownMoveBar();

        }


        public static String ActualPath;

        static int SetRoorDir()
        {
            // Resets browsing to the drive root, clears the browse stack and returns the item
            // count from the scan.
            ActualPath = mediaBrowser.RootPath;
            position.Clear();
            int n = mediaBrowser.ScanActualFolder(ActualPath, false);

            return n;
        }

        public static void QuitFromSubdir()
        {
            // Moves up one level without going past the root. For example, \Hard Disk\Pop\Rock
            // with root \Hard Disk becomes \Hard Disk\Pop; the folder name and its separator are
            // removed.
            if (ActualPath.Length > mediaBrowser.RootPath.Length)
            {
                if (ActualPath != mediaBrowser.RootPath)
                {
                    String dirName = System.IO.Path.GetFileName(ActualPath);
                    ActualPath = ActualPath.Substring(0, ActualPath.Length - (dirName.Length + 1));
                    mediaBrowser.ScanActualFolder(ActualPath, false);
                }
            }

        }

        public static bool fuoridb = false;
        public static int rescanFolder(String path, bool showTips)
        {
            // Marks the browser modified and rescans path, returning the scan's result.
            mediaBrowser.modified = true;
            int res = mediaBrowser.ScanActualFolder(path, showTips);
            return res;
        }
        public static bool orderSongInFolder(bool begin)
        {
            // fuoridb is reset, then set by the database through the out argument, and returned to
            // the caller.
            fuoridb = false;
            mediaBrowser.vetActualFolder = database.getOrderedVet(mediaBrowser.actualPathContent, out fuoridb, begin, false);
            return fuoridb;

        }

        public static bool orderAllSongInFolder()
        {
            fuoridb = false;
            mediaBrowser.vetActualFolder = database.getOrderedVet(mediaBrowser.actualPathContent, out fuoridb, false, true);
            return fuoridb;
        }

        public static void GoIntoSubDir(String path, bool showTips)
        {
            // An empty path is ignored. Otherwise the selected row is pushed on the position stack
            // before entering the folder.
            if (path != "")
            {
                ListIndex idx = browserForm.getSelectedRow();
                position.Push(idx);

                ActualPath = path;
                rescanFolder(ActualPath, showTips);
            }
        }

        public static void CalibratePanel()
        {

            // Shows the calibration form, waits 200 ms, starts the touch calibration tool and sets
            // isCalibrating. TimerLoop hides the form once the tool's process is gone. The same
            // calProc object is used on every call.
            cal.Show();
            System.Threading.Thread.Sleep(200);

            ProcessStartInfo x = new ProcessStartInfo("\\windows\\Touchc.exe", "");
            calProc.StartInfo = x;
            calProc.Start();
            isCalibrating = true;

        }

        /// <summary>
        /// Background loop of about 25 ms per pass, after a first 500 ms wait. Outside standby and
        /// once enabled, every 10 passes it refreshes the recording time and stops a recording
        /// whose RecordingTime has reached 900000. Every 20 passes it checks the calibration
        /// process and writes recording data to disk. The "MT" heartbeat comes every 50 passes. Any
        /// exception ends the loop and is logged only in development mode.
        /// </summary>
        private static void TimerLoop()
        {

            int presc = 0;
            int counter = 0;
            int counter2 = 0;


            System.Threading.Thread.Sleep(500);
            try
            {
                while (!exit)
                {

                    if ((!isStandBy) && (timerLoopEnable))
                    {
                        counter2++;
                        if (counter2 == 10)
                        {
                            counter2 = 0;
                            if (recorder.IsRecording)
                            {
                                recForm.UpdateRecTimeLabel();

                                if (recorder.RecordingTime >= 900000)
                                {
                                    stopRec();
                                }

                            }
                        }
                        counter += 1;
                        if (counter == 20)
                        {
                            if (isCalibrating)
                            {
                                List<ToolHelpApi.ProcEntry> processes = new List<ToolHelpApi.ProcEntry>();
                                ToolHelpApi.ProcessEnumerator.Enumerate(ref processes);
                                ToolHelpApi.ProcEntry res = processes.Find(delegate(ToolHelpApi.ProcEntry target) { return compareProcEntry(target); });
                                if (res == null)
                                {
                                    isCalibrating = false;
                                    cal.Hide();
                                }

                            }

                            counter = 0;

                            if (recorder.IsRecording)
                                recorder.WriteRecord2Disk();
                        }

                    }

                    LogAlive("MT", 50, ref presc);
                    System.Threading.Thread.Sleep(25);
                }

            }
            catch (Exception e)
            {
                if (development)
                {
                    RennoroDebugNoQueue.WriteLine("EXCEPTION TIMER LOOP");
                    RennoroDebugNoQueue.WriteLine(e.GetType().FullName);
                    RennoroDebugNoQueue.WriteLine(e.Message);
                    RennoroDebugNoQueue.WriteLine(e.StackTrace);
                }
            }

        }

        public static void saveSongInfo(ref SongInfos si)
        {
            // Song info goes to the database first and then into the file, after its read-only
            // flag is cleared. A file error shows a message, but the browser list is still
            // updated.
            activityIndicator.Show();
            database.updateSongInfos(ref si);
            SongFileRW sfrw = new SongFileRW();
            removeFileReadOnlyFlag(si.path);
            try
            {
                bool ok = sfrw.openFile(si.path);
                if (!ok)
                    throw new Exception("can't open file");
                sfrw.setSongInfo(si);
                ok = sfrw.saveToFile(si.path);
                if (!ok)
                    throw new Exception("can't save file");
                mediaBrowser.clearCache();
                mediaBrowser.modified = true;
            }
            catch
            {
                messageBox.ShowModal("Error", "Unable to save file!\nPlease check the free memory\n on disk and try again", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
            }

            browserForm.changeSongInfoList(si);
            activityIndicator.Hide();

        }

        public static void saveDirInfo(ref SongInfos si, String newDir)
        {
            // The parent folder is newDir cut just before the last occurrence of the title: \Hard
            // Disk\Pop\Rock with title Rock gives \Hard Disk\Pop\, which is then rescanned. The
            // title must appear in newDir, or Substring throws.
            database.updateDirInfos(si, newDir);
            String newFolder = newDir.Substring(0, newDir.LastIndexOf(si.titolo));
            mediaBrowser.modified = true;
            mediaBrowser.ScanActualFolder(newFolder, false);

        }
        /// <summary>
        /// Set by stopRec and cleared by recorder_DataReady, so it is true while the recorder is
        /// finishing its write.
        /// </summary>
        public static bool waitRecorderDataReady = false;
        public static void stopRec()
        {
            // With start-song-on-rec, a playing song is paused first. The recorder then stops, and
            // its DataReady event later asks about saving.
            waitRecorderDataReady = true;

            if (recForm.StartSongOnRec && engine.isPlaying && !engine.isPause)
                engine.DoPause();
            recorder.Stop();
            headerForm.HideRecordImage();
            if (recForm.isVisible())
            {
                halfActivityIndicator.setTitle("Writing to Disk...");
                halfActivityIndicator.Show();
            }
        }

        public static void record(String fileMp3, bool wait2rec)
        {
            // Recording starts immediately while a song plays unpaused, or when wait2rec is false.
            // Otherwise the recorder is armed with wait.
            if ((engine.isPlaying && (!engine.isPause)) || (!wait2rec))
            {
                recorder.SongInfo = CurrentSongInfo;
                recorder.StartRecording(fileMp3);
                headerForm.ShowRecordImage();
            }
            else
            {
                recorder.wait(fileMp3);
                headerForm.ShowRecordImage();
            }
        }

        public static bool isRecording()
        {
            return recorder.IsRecording;
        }

        public static DriveType getDriveType()
        {
            return mediaBrowser.driveType;
        }

        public static Boolean isDatabaseEmpty()
        {
            // True only when the database isn't available and no removable drive is connected.
            return ((!database.isAvailable) && (!mediaBrowser.isRemovableDriveConnected()));
        }

        public static Boolean isReadyForSearch()
        {
            return ((!database.isWorking) && (!database.isBuilding));
        }

        public static Boolean canPlay()
        {
            return database.canPlay;
        }

        public static void setFocusOnNext(Boolean next)
        {
            if (mainForm2 != null)
                mainForm2.setFocusOnNext(next);
        }

        public static void openSearchResults()
        {
            mainForm2.openSearchResults();
        }

        public static void closeSearch()
        {
            mainForm2.closeSearch();
        }

        public static void saveCurrSongParam()
        {
            // Saves through the editor for the current format. On success the save button is
            // disabled, and the text data is saved too if the main form reports changes.
            if (engine.isMp3)
            {
                if (editMp3Form2.saveFile())
                {
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.DISABLED);
                    if (mainForm2.isModified())
                        etf2.saveMp3Miderio();
                }
            }
            else
            {
                if (editMidiForm2.saveFile())
                {
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.DISABLED);
                    if (mainForm2.isModified())
                        etf2.saveMidiMiderio();
                }
            }
        }
        public static void ErrorAndQuit(String  message)
        {
            // Logs the message, waits one second and throws. Main doesn't catch this, so startup
            // ends.
            DebugPrint.WriteLine(">>>>>>>>> ERROR ! " + message); 
            Thread.Sleep(1000);
            throw new Exception(message);
        }

        public static void updateTransposeValue()
        {
            // The null checks let this run before the header form or chords exist.
            if (headerForm != null)
                headerForm.SetKey(CurrentSongInfo.keySign, engine.transpose);
            if (chords!=null)
                chords.setChordTraspose(engine.transpose);

 
        }

        /// <summary>
        /// Checks prefixes case-insensitively, in order, with and without a leading backslash: the
        /// SD card becomes HD: and Hard Disk becomes USB:. For example, \SDMemory\Songs\a.mid shows
        /// as HD:\Songs\a.mid. Any other path is returned unchanged.
        /// </summary>
        public static String getPathToShow(String path)
        {
            String res = path;
            String pref = "\\sdmemory";
            if (path.StartsWith(pref,StringComparison.OrdinalIgnoreCase))
            {
                res = (String)("HD:" + path.Substring(pref.Length)); 
                return res;
            }
            pref = "sdmemory";
            if (path.StartsWith(pref, StringComparison.OrdinalIgnoreCase))
            {
                res = (String)("HD:" + path.Substring(pref.Length));
                return res;
            }
            pref = "\\Hard Disk";
            if (path.StartsWith(pref, StringComparison.OrdinalIgnoreCase))
            {
                res = (String)("USB:" + path.Substring(pref.Length));
                return res;
            }
            pref = "Hard Disk";
            if (path.StartsWith(pref, StringComparison.OrdinalIgnoreCase))
            {
                res = (String)("USB:" + path.Substring(pref.Length));
                return res;
            }
            return res;
        }

        public static void openCurrentPlaylistWin()
        {
            if ((mainForm2 != null) && (mainForm2.isVisible()))
            {
                mainForm2.openPlaylistInPlay();
            }
        }

        public static void removeFileReadOnlyFlag(String path)
        {
            // Clears only the ReadOnly bit and keeps the other attributes. A missing file is
            // ignored.
            if (File.Exists(path))
            {

                FileInfo fi = new FileInfo(path);

                FileAttributes attrs = fi.Attributes;

                //controlla se il bit readonly è a 1 e in caso lo mette a 0

                if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {

                    attrs &= ~(FileAttributes.ReadOnly);

                    fi.Attributes = attrs;

                }

            }
        }
        #endregion

        #region Protected Methods

        #endregion
        /// <summary>
        /// Copied into Setup.Version at startup and printed in the release log line.
        /// </summary>
        public static String Release = "1.19";

        #region Private Methods

        #endregion

        #region Private Fields
        /// <summary>
        /// development is true when this file exists.
        /// </summary>
        private static String pathDevelopment = "\\sdmemory\\miderioDev";
        /// <summary>
        /// TimerLoop does no periodic work until Main sets this.
        /// </summary>
        private static bool timerLoopEnable = false;
        /// <summary>
        /// Browse position stack: GoIntoSubDir pushes onto it, and it is cleared on root resets and
        /// database rebuilds.
        /// </summary>
        public static IStack position = new IStack(100);
        /// <summary>
        /// Drive saved when switching to on-the-fly content; -1 after returning to another drive.
        /// </summary>
        private static int lastDriveSelected=-1;
        private static int lastDriveNum = -1;

        private static string lastPathSelected = "";

        private static ListIndex lastPos;
        /// <summary>
        /// Countdown in milliseconds, decremented by the main loop; 0 means nothing is pending.
        /// </summary>
        private static int Time2OntheFlayManaging= 0;
        #endregion

        #region Public Fields
        public static Boolean askForStopPlaylist = true;
        public static Boolean nextSongStopPlaylist = false;
        /// <summary>
        /// Standby flag that pauses the main loop's header refresh and TimerLoop's work.
        /// </summary>
        public static Boolean isStandBy = false;
        /// <summary>
        /// True while the default preset is loaded, so setupKaraokeViews doesn't send it again.
        /// </summary>
        public static Boolean isDefaultPreset = true;

        public static Engine engine;
        public static Panel panel;
        public static HeaderListsForm headerListForm;
        public static FilterBarForm filterBarForm;
        public static HeaderForm headerForm;
        public static FooterForm footerForm;
        public static BrowserForm browserForm;
        public static BrowserMediaForm browserMediaForm;
        public static BrowserCopyForm browserCopyForm;
        public static MainBarForm mainBarForm;

        public static GotoForm gotoForm;
        public static ChordsForm chordsForm;
        public static InfoForm infoForm;
        public static FolderInfo folderInfo;
        public static MessageBoxForm messageBox;
        public static SaveBoxForm saveBox;
        public static ProgressForm progressForm;
        public static SearchForm searchForm;
        public static MarkerForm markerForm;
        public static MixerForm mixerForm;
        public static EffectForm effectForm;
        public static RecForm  recForm;
        public static HelpForm helpForm;
        public static ActivityIndicator activityIndicator;
        public static HalfActivityIndicator halfActivityIndicator;
        public static GUI.GUIPanel backgroundLCD;
        public static MainForm2 mainForm2;
        private static CalibrationForm cal;
        private static EditMidiForm2 editMidiForm2;
        private static EditMp3Form editMp3Form2;
        private static EditTextForm2 etf2;
        private static EditMarkerForm2 editMarker;
        private static EditPlaylistForm2 editPlaylist2;
        private static SetupForm setupForm;
        public static TVOutView tvOutView;
        private static CopyForm copyForm;

        private static Database database;
        public static MediaBrowser mediaBrowser;
        private static Lyrics lyrics;
        public static Chords chords;
        public static SoundBoard soundBoard;
        public static Markers markers;
        private static System.Threading.Thread engineTimer;
        public static AudioRecording recorder;
        public static Help help;

        public static SongInfos CurrentSongInfo;
        public static SongInfos NextSongInfo;

        private static OnTheFlyContent onTheFlyContent;
        private static PlaylistManager playlistManager;
        /// <summary>
        /// Sorted translation keys, paired index by index with translationWords and ending at the
        /// first null.
        /// </summary>
        private static String[] translationIndexes;
        private static String[] translationWords;

        public struct trad
        {
            public String index;
            public String word;
        }


        private static GUI.GUIPanel chordSpotPict=null;
        private static GUI.GUIPanel chordTextPanel = null;

        private static GUI.GUIPanel saveBtnBg = null;
        private static GUI.GUIPanel addBtnBg = null;
        private static GUI.GUIPanel backBtnBg = null;
        private static GUI.GUIPanel slidePlayBtnBg = null;
        private static ComboboxView combobox = null;
        private static InstrumentsCombobox instrumentsCombobox = null;
        private static GUI.GUIPanel sliderCursor184, sliderOver184, sliderCursor350, sliderOver350, statusBtnBg, plusBtnBg;
        private static GUI.GUIPanel masterPatchBtnBg, masterBtnBg, masterBtnBgSmall;
        public static MasterKeyboards masterKeyboards = new MasterKeyboards();
        public static MasterForm2 masterForm2;
        public static MasterComputerForm2 masterComputerForm2;
        public static MasterAccordionForm masterAccordionForm;
        public static EditMidiTracks editMidiTracksView;
        public static EditMidiTrackAdv editMidiTrackAdvView;
        public static GUIController gui;
        public static CdgReader cdgReader;
        private static Microphone microphone;
        private static MidiEq sound;

        public static String idlePath;

        /// <summary>
        /// Set by splashAnimation after its last panel; fadeAnimation waits on it.
        /// </summary>
        private static Boolean end = false;
        private static NotifyBox programNotifyBox = null;

        private static GUI.GUIPanel splash0;
        private static GUI.GUIPanel splash1;
        private static GUI.GUIPanel splash2;
        private static GUI.GUIPanel splash3;
        private static GUI.GUIPanel splash4;
        private static GUI.GUIPanel splashTv;

        /// <summary>
        /// Gates LogAlive output.
        /// </summary>
        public static Boolean enableAlive = false;
        public static Boolean development = false;
        /// <summary>
        /// One process object, reused by every CalibratePanel call.
        /// </summary>
        private static Process calProc = new Process();

        #endregion

    }
}
