/*
 * Keeps a song-to-patch table, stored as one "song;patch" line per entry in XREFPATCH.DAT, and a
 * separate name-sorted list of the patch files in the master keyboard folder. fill_XRefPatch loads
 * the table, and GetPatchForSong looks a song up and reads the name from its patch file.
 * Write_Line and Remove_Line edit the table and rewrite the whole file. Lookups use binary search
 * by song, so the table must stay sorted; write_XRefPatch sorts before every save, which keeps the
 * file sorted for the next load.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Rennoro
{
    class RefPatchEditor
    {
        public struct Ref_Patch
        {
            public string song;
            public string patch;
        }
        /// <summary>
        /// Orders entries by song only. Sort and every BinarySearch use this same comparer, so they
        /// agree on the order, and two entries with the same song compare equal whatever their
        /// patch.
        /// </summary>
        private class RefPatchSongComparer : IComparer<Ref_Patch>
        {
            public int Compare(Ref_Patch item1, Ref_Patch item2)
            {
                return item1.song.CompareTo(item2.song);
            }
        }

        List<Ref_Patch> refPatchList;
        List<PatchInfos> patchInfoList;
        private MediaBrowser mediaBrowser;
        RefPatchSongComparer songComparer;

        private String xref_patch_dat_pah = "\\SDMemory\\system\\Rennoro\\MasterK\\XREFPATCH.DAT";

        public RefPatchEditor(MediaBrowser mb)
        {
            songComparer = new RefPatchSongComparer();
            refPatchList = new List<Ref_Patch>();
            patchInfoList = new List<PatchInfos>();
            mediaBrowser = mb;
        }

        public PatchInfos GetPatchForSong(string midi_path)
        {
            PatchInfos patch_info = new PatchInfos();
            // Only song is filled in; the comparer never reads patch, so this probe is enough for
            // BinarySearch.
            Ref_Patch tmpAppo = new Ref_Patch();

            tmpAppo.song = midi_path;
            int index = refPatchList.BinarySearch(tmpAppo, songComparer);
            // A negative index means no entry for this song, and the caller gets back the freshly
            // constructed PatchInfos.
            if (index >= 0)
            {
                tmpAppo = refPatchList[index];
                patch_info = getPatchInfoFromFile(tmpAppo.patch);
            }
            return patch_info;
        }

        public void Remove_Line(string midi_path)
        {
            Ref_Patch tmpAppo = new Ref_Patch();
            tmpAppo.song = midi_path;
            int index = refPatchList.BinarySearch(tmpAppo, songComparer);
            if (index >= 0)
            {
                refPatchList.RemoveAt(index);
                write_XRefPatch();
            }
        }

        public void Write_Line(string midi_path, string patch_name)
        {
            Ref_Patch tmpAppo = new Ref_Patch();
            tmpAppo.song = midi_path;
            tmpAppo.patch = patch_name;
            // An existing entry for the same song is removed first, so each song maps to at most
            // one patch. The new entry is appended and then moved into place by the sort in
            // write_XRefPatch.
            int index = refPatchList.BinarySearch(tmpAppo, songComparer);
            if (index >= 0)
            {
                refPatchList.RemoveAt(index);
            }
            refPatchList.Add(tmpAppo);

            write_XRefPatch();
        }

        private void write_XRefPatch()
        {
            // Needed because Write_Line appends at the end; later BinarySearch calls rely on this
            // order.
            refPatchList.Sort(songComparer);
            // Passing false truncates the file, so the full table replaces the old contents.
            StreamWriter fw = new StreamWriter(xref_patch_dat_pah, false);
            for (int i = 0; i < refPatchList.Count; i++)
            {
                fw.WriteLine(refPatchList[i].song + ";" + refPatchList[i].patch);
            }
            fw.Close();
        }

        public void fill_XRefPatch()
        {
            string sBuffer = "";
            refPatchList.Clear();
            if (TestDirs.FileExists(xref_patch_dat_pah))
            {
                StreamReader fr = new StreamReader(xref_patch_dat_pah);
                // Lines are added in file order without sorting, which relies on the file having
                // been written sorted. The song goes in spl[0] and the patch in spl[1]; a line
                // with no ';' has no spl[1] and throws.
                while ((sBuffer = fr.ReadLine()) != null)
                {
                    string[] spl = sBuffer.Split((char)';');
                    Ref_Patch tmp1 = new Ref_Patch();
                    tmp1.song = spl[0];
                    tmp1.patch = spl[1];
                    refPatchList.Add(tmp1);
                }
                fr.Close();
            }
        }

        //metodi per leggere lista patch da file

        private int comparePatchInfo(PatchInfos item1, PatchInfos item2)
        {
            return item1.Name.CompareTo(item2.Name);
        }
        /// <summary>
        /// Reads only the first line and accepts it only in the form "name = value", with the key
        /// matched in any case. The value is stored trimmed and lower-cased, together with the file
        /// path; any other first line leaves pi without a name. A missing file, or an empty one
        /// whose null line makes Split throw, lands in the catch, which shows a modal error and
        /// still returns pi.
        /// </summary>
        private PatchInfos getPatchInfoFromFile(string file)
        {
            PatchInfos pi = new PatchInfos();
            try
            {
                StreamReader fr = new StreamReader(file);
                String sBuffer = fr.ReadLine();
                fr.Close();

                string[] x = sBuffer.Split((char)'=');
                if (x.Length == 2)
                {
                    if (x[0].Trim().ToLower() == "name")
                    {
                        pi.Name = x[1].Trim().ToLower();
                        pi.FileName = file;
                    }
                }
                return pi;
            }
            catch
            {
                Program.messageBox.ShowModal("Error", "The Patch associated to this song\nis damaged or missing", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                return pi;
            }
        }
        public int refreshPatchesList()
        {
            patchInfoList.Clear();
            string[] files = Directory.GetFiles(mediaBrowser.RootMasterkeyboard,"*.PTC");
            foreach (string file in files)
            {
                FileInfo fi = new FileInfo(file);
                // Skips the patch file Engine currently has loaded, matched by its name plus
                // ".PTC".
                if (fi.Name == (Engine.ActualPatchFilename + ".PTC"))
                    continue;
                PatchInfos pi = getPatchInfoFromFile(file);
                // Files whose first line is not a name line stay out of the list.
                if (pi.Name != null)
                {
                    patchInfoList.Add(pi);
                }
            }
            patchInfoList.Sort(comparePatchInfo);
            return patchInfoList.Count;
        }
        public PatchInfos getPatchInfoAt(int i)
        {
            // An index out of range returns an empty PatchInfos instead of throwing.
            if (i >= 0 && i < this.patchInfoList.Count)
            {
                return this.patchInfoList[i];
            }
            PatchInfos ptcnull = new PatchInfos();
            return ptcnull;
        }
        public int getPatchInfoCount()
        {
            return this.patchInfoList.Count;
        }
    }
}
