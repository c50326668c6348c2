/*
 * Tests a storage card by writing 1 GiB files of a repeating two-byte pattern in 4 MiB blocks,
 * reading each file back to verify it, and showing per-block progress on a ProgressForm. run
 * handles one numbered file per call and returns 0 on success, 0x01 when writing fails, 0x02 when
 * verification fails, or 0x03. clearTestFiles afterwards deletes every *.TEST file in a folder.
 */
using System;

namespace Rennoro
{
    class TestSD
    {
        private ProgressForm progress;
        private int filecount;
        private bool resume;

        const int BUFFER_SZ = 4096 * 1024;
        const int FILE_SZ = 1024 * 1024 * 1024;
        /// <summary>
        /// 1 GiB / 4 MiB gives 256 blocks per file.
        /// </summary>
        const int SECTOR_CNT = FILE_SZ / BUFFER_SZ;

        private byte v1 = 0xAA;
        private byte v2 = 0x55;

        
        public TestSD(ProgressForm progressForm, bool resume)
        {
            progress = progressForm;
            this.resume = resume;

            // The two pattern bytes are drawn from 0..254 (Next excludes its bound) for each
            // instance, so a file verifies only with the instance that wrote it.
            Random rnd = new Random();
            v1 = (byte)rnd.Next(0xff);
            v2 = (byte)rnd.Next(0xff);
        }

        private int writeTestFile(string fname, out bool fullDisc)
        {
            fullDisc = false;
            byte[] content = new byte[BUFFER_SZ];

            // BUFFER_SZ is even, so i + 1 stays in range and the buffer alternates v1 and v2
            // throughout.
            for (int i = 0; i < content.Length; i+=2)
            {
                content[i] = v1;
                content[i + 1] = v2;
            }
            
            System.IO.FileStream f = null;
            try
            {
                f = new System.IO.FileStream(fname, System.IO.FileMode.Create);

                for (int i = 0; i < SECTOR_CNT; i++)
                {
                    string msg = string.Format("writing file {2} sector {0:000}/{1}", i, SECTOR_CNT, filecount);
                    progress.SetOnlyMessage(msg);

                    f.Write(content, 0, content.Length);
                }

                f.Close();
            }
            catch(System.IO.IOException ioex)
            {
                // A full disk is recognised by this message text. Any other IOException gives 0x02
                // and any other exception gives 0x01, and run reports both as 0x01.
                int n = ioex.Message.IndexOf("not enough space on the disk");
                if (n > 0 && f != null)
                {
                    fullDisc = true;
                    f.Close();
                    return 0;
                }
                return 0x02;
            }
            catch
            {
                return 0x01;
            }
            return 0;
        }

        private int checkTestFile(string fname)
        {
            int ret = 0x00;
            byte[] content = new byte[BUFFER_SZ];

            try
            {
                System.IO.FileStream f = new System.IO.FileStream(fname, System.IO.FileMode.Open);
                for (int i = 0; i < SECTOR_CNT; i++)
                {
                    string msg = string.Format("reading file {2} sector {0:000}/{1}", i, SECTOR_CNT, filecount);
                    progress.SetOnlyMessage(msg);

                    int n = f.Read(content, 0, content.Length);
                    // Only the n bytes actually read are checked, in pairs. The j + 1 < n test
                    // covers a read that ends on an odd count.
                    for (int j = 0; j < n; j+=2)
                    {
                        if (content[j] != v1)
                        {
                            ret = 0x02;
                            f.Close();
                            return ret;
                        }
                        if (j + 1 < n && content[j + 1] != v2)
                        {
                            ret = 0x02;
                            f.Close();
                            return ret;
                        }            
                    }
                    // A short read ends the check with success, so a truncated file passes when
                    // its written part matches.
                    if (n < content.Length)
                    {
                        ret = 0x00;
                        break;
                    }
                }
                f.Close();
            }
            catch
            {
                // Any exception, such as a missing file, gives 0x01, which run reports as 0x02.
                ret = 0x01;
            }
            return ret;
        }

        public int run(string path, int count)
        {
            bool fullDisc;
            filecount = count;
            // The name is eight zero-padded digits: count 7 gives 00000007.TEST.
            string filename = string.Format("{0:00000000}.TEST",count);

            string dummy = System.IO.Path.Combine(path, filename);

            
            if (resume)
            {
                System.IO.FileInfo fInfo = new System.IO.FileInfo(dummy);
                // With resume on, a file already at full size is accepted without being rewritten
                // or verified.
                if (fInfo.Exists && fInfo.Length >= FILE_SZ)
                {
                    return 0x00;
                }

            }

            // A full card gives res 0 with fullDisc set; the partial file is still read back, then
            // 0x03 tells the caller to stop without an error.
            int res = writeTestFile(dummy, out fullDisc);
            if (res != 0)
            {
                return 0x01; // cannot write file
            }

            res = checkTestFile(dummy);
            if (res != 0)
            {
                return 0x02; // cannot read file
            }

            return fullDisc ? 0x03 : 0x00; // 0x03: card full
        }

        public int clearTestFiles(string path)
        {
            string[] files;

            try
            {
                files = System.IO.Directory.GetFiles(path, "*.TEST");
                // Progress runs from 0 to the file count and advances once per deletion. Any
                // exception returns 0x01.
                progress.Max = files.Length;
                progress.Min = 0;
                progress.Value = 0;

                progress.SetMessage("", "Deleting test files");
                progress.Show();
                foreach (string file in files)
                {
                    progress.SetOnlyMessage(System.IO.Path.GetFileName(file));
                    System.IO.File.Delete(file);
                    progress.Value++;
                }
                progress.Hide();

            }
            catch
            {
                return 0x01;
            }
            return 0;
        }
    }
}
