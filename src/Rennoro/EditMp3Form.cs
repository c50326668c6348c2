/*
 * Saves the engine's current tempo and key shift into the playing song's file on disk, and can
 * restore that file from a backup. saveFile asks for confirmation, pauses and stops the engine,
 * and waits for the file to be released. It then keeps a one-time .bak copy and writes deltaBpm,
 * transpose and the voice-cancel flag through SongFileRW. After a successful save the same values
 * are kept as a snapshot, which isEditParamModified compares against. restoreFile uses the same
 * stop-and-wait sequence and then moves the .bak back over the song.
 */
using GUI;
using System;
using System.IO;
using System.Threading;

namespace Rennoro
{
    internal class EditMp3Form : Form
    {

        protected override void initializeComponents()
        {
            base.initializeComponents();
        }

        public EditMp3Form(GUIController gCtrl, Engine e)
            : base(gCtrl, e)
        {
            initializeComponents();
        }

        protected override void showComponents()
        {

        }

        protected override void hideComponents()
        {

        }

        /// <summary>
        /// Copies the engine's tempo delta and transpose into the given object as sbyte values in
        /// -128..127, together with this form's voice-cancel flag. Both saveFile and the snapshot
        /// use it, so the snapshot matches what was written.
        /// </summary>
        private void setMp3EditParamParam(Mp3EditParam mp3Param)
        {
            mp3Param.deltaBpm = (sbyte)(engine.deltaBpm);
            mp3Param.deltaKey = (sbyte)(engine.transpose);
            mp3Param.voiceCancel = voiceCanc;
         }

        /// <summary>
        /// Snapshot of the parameters as last saved; it stays null until the first successful save.
        /// </summary>
        private Mp3EditParam mp3ParamUnmod;
        private void setUnmodMp3Param()
        {
            mp3ParamUnmod = new Mp3EditParam();
            setMp3EditParamParam(mp3ParamUnmod);
        }

        /// <summary>
        /// Reports whether the engine's values differ from the snapshot. With no snapshot yet it
        /// returns false, so nothing counts as modified before the first save. Example: saved with
        /// transpose 2 and the engine now at 3, it returns true.
        /// </summary>
        private bool isEditParamModified()
        {
            if (mp3ParamUnmod != null)
            {
                if (mp3ParamUnmod.deltaBpm != engine.deltaBpm) return true;
                if (mp3ParamUnmod.deltaKey != engine.transpose) return true;
                if (mp3ParamUnmod.voiceCancel != voiceCanc) return true;
            }
            return false;
        }

        /// <summary>
        /// Voice-cancel state, written with each save and compared against the snapshot; it starts
        /// as false.
        /// </summary>
        private bool voiceCanc=false;
        //==================================================================
        public bool saveFile()
        {
            string path = engine.playPath;
            messageBox.ShowModal(
                    "Save Song",
                    Program.translate("Save file") + " \"" + Path.GetFileName(path) + "\"\n" +
                        Program.translate("Song will be stopped, are you sure?"),
                    MessageBoxForm.Mode.YESNO,
                    MessageBoxForm.Icon.WARNING);
            // Only a Yes answer goes on; No returns false without touching the engine or the file.
            if (messageBox.result)
            {
                DebugPrint.WriteLine("SAVE MP3");
                try
                {
                    Program.activityIndicator.Show();
                    // The engine is paused and then stopped before the file is touched, so that
                    // playback lets go of it; the loop below checks that it has.
                    engine.DoPause();
                    DebugPrint.WriteLine("SAVE -> pause");
                    engine.DoStop();
                    DebugPrint.WriteLine("SAVE -> stop");
                    // Waits until playback has released the file, up to 10 s; a file still held
                    // then, or missing, ends the save with the error below.
                    int tries = 0;
                    while (IsFileLocked(engine.playPath))
                    {
                        DebugPrint.WriteLine("SAVE -> file locked");
                        if (++tries > 100 || !File.Exists(engine.playPath)) throw new IOException("file locked");
                        Thread.Sleep(100);
                    }
                    DebugPrint.WriteLine("SAVE -> " + path);
                    // Read-only is cleared so that the later save to the same path can overwrite
                    // the file.
                    Program.removeFileReadOnlyFlag(path);
                    string bkPath = path + ".bak";
                    // The backup is made only when none exists, so repeated saves keep the
                    // existing .bak rather than overwriting it with an already edited version.
                    if (!File.Exists(bkPath))
                        File.Copy(path, bkPath);
                    // The file is opened, given the new parameters and saved back to the same
                    // path. A false from open or save becomes an exception, so it reaches the
                    // shared error handler.
                    SongFileRW songFileRW = new SongFileRW();
                    bool ret = songFileRW.openFile(path);
                    if (!ret) throw new Exception("can't open file");
                    Mp3EditParam mp3Param =new Mp3EditParam();
                    setMp3EditParamParam(mp3Param);
                    songFileRW.setSongEditParam(mp3Param);
                    ret = songFileRW.saveToFile(path);
                    if (!ret) throw new Exception("can't save file");
                    // The snapshot is taken only after a successful write.
                    setUnmodMp3Param();
                    Program.activityIndicator.Hide();
                    return true;
                }
                catch
                {
                    // Any failure, including the lock timeout, hides the indicator, shows the
                    // error and falls through to return false.
                    Program.activityIndicator.Hide();
                    messageBox.ShowModal(
                        "Error",
                        "Unable to save file!\nPlease check the free memory\n on disk and try again",
                        MessageBoxForm.Mode.OK,
                        MessageBoxForm.Icon.ERROR);

                }
            }
            return false;
        }


        /// <summary>
        /// Restores the song from its .bak after confirmation; without a .bak the try only shows
        /// and hides the indicator. The backup is moved, not copied, so afterwards no .bak remains
        /// and the next saveFile makes a fresh one.
        /// </summary>
        private void restoreFile()
        {
            messageBox.ShowModal(
                "Restore Song",
                "Restore the original song parameter,\nare you sure?",
                MessageBoxForm.Mode.YESNO,
                MessageBoxForm.Icon.INFO);
            if (messageBox.result)
            {
                try
                {
                    DebugPrint.WriteLine("RESTORE MP3");
                    Program.activityIndicator.Show();
                    DebugPrint.WriteLine("RESTORE -> " + engine.playPath);
                    if (File.Exists(engine.playPath + ".bak"))
                    {
                        engine.DoPause();
                        // Short wait between pause and stop; the loop below then waits up to 100
                        // more tries of 100 ms for the file to be free.
                        Thread.Sleep(200);
                        engine.DoStop();
                        int tries = 0;
                        while (IsFileLocked(engine.playPath))
                        {
                            if (++tries > 100 || !File.Exists(engine.playPath)) throw new IOException("file locked");
                            Thread.Sleep(100);
                        }
                        Program.removeFileReadOnlyFlag(engine.playPath);

                        // The current file is deleted first because File.Move fails when the
                        // target already exists.
                        File.Delete(engine.playPath);
                        File.Move(engine.playPath + ".bak", engine.playPath);
                    }

                    Program.activityIndicator.Hide();
                }
                catch(Exception e)
                {
                    DebugPrint.WriteLine(e.Message);
                    Program.activityIndicator.Hide();
                    messageBox.ShowModal(
                        "Error",
                        "Unable to restore file, please try again",
                        MessageBoxForm.Mode.OK,
                        MessageBoxForm.Icon.ERROR);
                }

                // Runs after any Yes answer, whether or not a backup existed and whether or not
                // the restore succeeded.
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            }
        }


        /// <summary>
        /// Tests whether the file can be opened for exclusive read-write access. An IOException,
        /// which includes a missing file, counts as locked; other exception types are not caught
        /// here and reach the caller. A stream that did open is closed in finally, so a successful
        /// probe leaves the file free.
        /// </summary>
        private bool IsFileLocked(string filename)
        {
            FileInfo file = new FileInfo(filename);
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                DebugPrint.WriteLine("OPen file " + filename);
            }
            catch (IOException)
            {
                // the file is unavailable because it is:
                // still being written to
                // or being processed by another thread
                // or does not exist (has already been processed)
                DebugPrint.WriteLine(string.Format("WARNING! file {0} is locked", filename));
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
                DebugPrint.WriteLine("CLose file " + filename);
            }

            //file is not locked
            return false;
        }
    }
}
