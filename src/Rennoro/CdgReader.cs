/*
 * Loads the CD+G file that sits next to an MP3 and replays its packets into on-screen views, in
 * step with playback time. load stops any previous loader thread, clears the packet list and
 * starts a background thread that appends 24-byte packets while playback is already reading them.
 * updateCdgViews turns elapsed milliseconds into a packet index, draws every packet since the last
 * call into the base view, then refreshes the second view. seek moves that read position without
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using GUI;


namespace Rennoro
{
    class CdgReader
    {
        /// <summary>
        /// One 24-byte CD+G packet: byte 0 is the command, byte 1 the instruction, and the 16 data
        /// bytes start at offset 4. A null or shorter buffer leaves every field, data included, at
        /// its default.
        /// </summary>
        public class CdgCommand
        {
            public byte command;
            public byte instruction;
            public byte[] data;

            public CdgCommand(byte [] buffer)
            {

                if (buffer != null && buffer.Length >= 24)
                {
                    command = buffer[0];
                    instruction = buffer[1];
                    data = new byte[16];
                    Array.Copy(buffer, 4, data, 0, data.Length);
                  
                }
            }
        }
        GUICdg baseCdgView;
        GUICdg virtualCdgView;
        List<GUICdg> cdgViewList;
        List<CdgCommand> commandList;
        int lastGetIndex;
        string cdgFilePath;
        Thread loaderThread;
        volatile bool stopLoading;
        Engine engine;
        GUIController gui;

        public CdgReader(Engine engine, GUIController gui)
        {
            this.gui = gui;
            this.engine = engine;
            baseCdgView = null;
            virtualCdgView = null;
            cdgViewList = new List<GUICdg>();
            this.commandList = new List<CdgCommand>();
            lastGetIndex = -1;
            cdgFilePath = "";

        }




        /// <summary>
        /// Reads the file in 24000-byte blocks of 1000 packets and appends each packet to
        /// commandList. stopLoading is checked only between blocks, and a 30 ms pause separates
        /// blocks.
        /// </summary>
        void readCdgFile_proc()
        {
            if (cdgFilePath.Length > 0)
            {
                byte[] buffer = new byte[24000];
                int readedData;
                MyFileStream inStream = new MyFileStream(cdgFilePath, FileMode.Open, FileAccess.Read);
                while (!stopLoading && (readedData = (int)inStream.Read(buffer, 0, buffer.Length)) > 0)
                {

                    int rd = 0;
                    while (rd < readedData)
                    {
                        byte[] buf = new byte[24];
                        Array.Copy(buffer, rd, buf, 0, buf.Length);
                        rd += buf.Length;

                        CdgCommand cmd = new CdgCommand(buf);
                        commandList.Add(cmd);

                    }
                    Thread.Sleep(30);
                }


            }
        }

        public static bool existCdgFile(string mp3Path)
        {
            string cdgPath = Path.ChangeExtension(mp3Path, ".cdg");
            if (File.Exists(cdgPath))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The old thread is joined before commandList is cleared, so a previous file's loader
        /// cannot add packets to the new list. The views are shown when a .cdg file with the same
        /// base name exists, and hidden otherwise.
        /// </summary>
        public void load(string mp3Path)
        {
            if (loaderThread != null)
            {
                stopLoading = true;
                loaderThread.Join();
                stopLoading = false;
                loaderThread = null;
            }

            cdgFilePath = "";
            // Reset so the next fetch starts at the first packet, index 0.
            lastGetIndex = -1;

            commandList.Clear();

            string cdgPath = Path.ChangeExtension(mp3Path, ".cdg");

            if (File.Exists(cdgPath))
            {
                foreach (GUICdg p in cdgViewList)
                {
                    p.setVisible(true);
                    p.draw();
                }

                cdgFilePath = cdgPath;
                Thread thread = new Thread(new ThreadStart(readCdgFile_proc));
                loaderThread = thread;

                thread.Start();
            }
            else
            {
                foreach (GUICdg p in cdgViewList)
                {
                    p.setVisible(false);
                    p.draw();
                }
            }

        }

        public CdgCommand getCommand(int i)
        {
            if (i >= 0 && i < commandList.Count)
                return commandList[i];
            return null;
        }

        /// <summary>
        /// CD+G runs at 300 packets per second, four every 13.33 ms. The time is rounded to a whole
        /// group and the index of that group's last packet is returned: 1000 ms gives 75 groups, so
        /// index 299. Time 0 gives −1, meaning nothing has played, and the result is capped at the
        /// last loaded packet.
        /// </summary>
        int getListIndexAtTime(int time_ms)
        {
            float t = time_ms / 13.33f;
            int ret = ((int)Math.Round(t)) * 4 - 1;

            if (ret >= commandList.Count)
                ret = commandList.Count - 1;

            return ret;
        }

        /// <summary>
        /// Returns the packets from lastGetIndex + 1 up to the index for time_ms, then advances
        /// lastGetIndex to that index. Returns null when time has not moved past the last fetched
        /// packet. Any exception also yields null and leaves lastGetIndex unchanged.
        /// </summary>
        CdgCommand[] getNextCommands(int time_ms)
        {
            try
            {
                CdgCommand[] ret = null;

                int newindex = getListIndexAtTime(time_ms);

                if (lastGetIndex < newindex)
                {
                    int ncommands = newindex - lastGetIndex;
                    if (lastGetIndex + ncommands < commandList.Count)
                    {
                        ret = commandList.GetRange(lastGetIndex + 1, ncommands).ToArray();
                        lastGetIndex = newindex;
                    }
                }

                return ret;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The first call creates the 288×192 base view and the second creates a view built on the
        /// base view; any later call returns null. Both views start hidden until load finds a CD+G
        /// file.
        /// </summary>
        public GUICdg createNewCdgView(byte display, int z)
        {
            if (baseCdgView == null)
            {
                baseCdgView = new GUICdg(gui);
                baseCdgView.init(0, 0, 0, z, 288, 192, display);
                    baseCdgView.setVisible(false);
                    baseCdgView.draw();
                    cdgViewList.Add(baseCdgView);
                    return baseCdgView;
           }
            else if (virtualCdgView == null)
            {
                virtualCdgView = new GUICdg(gui);
                virtualCdgView.init(baseCdgView, 0, 0, z, display);
                virtualCdgView.setVisible(false);
                virtualCdgView.draw();
                cdgViewList.Add(virtualCdgView);
                return virtualCdgView;
            }

            return null;
        }






        /// <summary>
        /// Only moves the read position. The views keep what they show, and packets before
        /// targetTime are not replayed.
        /// </summary>
        public void seek(int targetTime)
        {
            int targmsec = targetTime;
            lastGetIndex = getListIndexAtTime(targmsec);
        }

        public void updateCdgViews(int mSecElapsed)
        {


            if (baseCdgView == null)
            {
                return;
            }
            CdgCommand[] cmds = Program.cdgReader.getNextCommands((int)mSecElapsed);
            if (cmds != null)
            {
                foreach (CdgCommand cmd in cmds)
                {
                    // Check corectness
                    if (cmd != null && ((cmd.command & 0x3f) == 0x09))
                    {
                        // Masking the command with 0x3F keeps its mode bits, and 0x09 marks CD+G
                        // graphics packets; all other packets are skipped.
                        baseCdgView.drawCdgInstruction(cmd.instruction, cmd.data);
                    }

                }
                // Only the base view receives instructions. The virtual view is just forced to
                // redraw.
                if (virtualCdgView != null)
                {
                    virtualCdgView.forceDraw();
                }

            }


        }



        /// <summary>
        /// Fills each view with colour 0 before hiding it.
        /// </summary>
        public void hideCdgViews()
        {
            foreach (GUICdg p in cdgViewList)
            {
                p.setBackgroundColor(0);
                p.setVisible(false);
                p.draw();
            }
        }

    }
}
