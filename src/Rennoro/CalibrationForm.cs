/*
 * Shows an 800x480 touch calibration image while the view is visible, and whenever hideComponents
 * runs, copies the touch CalibrationData registry value into a file on the storage card. The
 * constructor builds the panel hidden, showComponents shows and redraws it, and the panel is
 * hidden again after the save.
 */
using Microsoft.Win32;
using System.IO;

namespace Rennoro
{
    class CalibrationForm : GUI.GUIView
    {

        private GUI.GUIPanel panelTouch;

        //inicia todos los componentes
        protected override void initializeComponents()
        {
            //imagen de calibración táctil
            panelTouch =
                new GUI.GUIPanel(gui);
            panelTouch.init("TouchC800.png",
                0, 0, 2, 800, 480,
                0, false, 0);
            panelTouch.setVisible(false);
            panelTouch.draw();
        }

        //constructor
        public CalibrationForm(GUI.GUIController gCtrl)
            : base(gCtrl)
        {
            initializeComponents();
        }



        //se visulizan los componentes
        protected override void showComponents()
        {
            panelTouch.setVisible(true);
            panelTouch.draw();
        }


        //se ocultan los componentes
        protected override void hideComponents()
        {
            // Saved before the panel is hidden, so the file is rewritten on every hide.
            writeCalibrationFile();

            panelTouch.setVisible(false);
            panelTouch.draw();
        }

        private void writeCalibrationFile()
        {

            System.IO.StreamWriter wr;
            Microsoft.Win32.RegistryKey localKey =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\TOUCH");
            // When the touch key is absent, nothing is written and any existing file is kept.
            if (localKey != null)
            {
                string data = (string)localKey.GetValue("CalibrationData");
                localKey.Close();

                string path = "\\sdmemory\\system";

                if (!Directory.Exists(path))
                 {
                    Directory.CreateDirectory(path);
                 }
                string file = Path.Combine(path, "touchc.dat");

                // Passing false overwrites touchc.dat instead of appending to it.
                wr = new System.IO.StreamWriter(file, false);
                wr.Write(data);
                wr.Close();
            }

        }
    }
}
