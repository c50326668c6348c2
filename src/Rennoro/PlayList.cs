/*
 * Keeps playlists as lists of PlayListItem, each a song path plus start and stop values, and saves
 * them as text: a name line, then one path^startFrom^stopAt line per song. OnTheFlyContent is a
 * quicklist of at most 100 songs. Adding a song copies it and its companion files into
 * MediaBrowser.OnTheFlyDir under a free numbered name, deleting removes those copies, and each of
 * these changes reports the new count to the MediaBrowser through SetNumSong.
 */
using System;
using System.IO;
using System.Collections;

namespace Rennoro
{
    public class PlayListItem
    {
        public String path;
        public int startFrom;
        public int stopAt;
        public PlayListItem()
        {
        }
        /// <summary>
        /// Copies the three fields from src.
        /// </summary>
        public PlayListItem(PlayListItem src)
        {
            Copy( src);
        }

        public void Copy( PlayListItem src )
        {
            path = src.path;
            stopAt = src.stopAt;
            startFrom = src.startFrom;
        }
    }

    public  class PlayList
    {
        public ArrayList Items;
        public String Name;
        public String path;
        public MediaBrowser mediaBrowser;
        /// <summary>
        /// The index used by the parameterless deleteItem.
        /// </summary>
        public int selectedItem;

        public PlayList( String pathOfPlaylist,
            MediaBrowser mb)
        {
            path = pathOfPlaylist;
            Items = new ArrayList();
            mediaBrowser = mb;
            // The name starts as the file name without its extension, and Read replaces it with
            // the file's first line.
            Name = Path.GetFileNameWithoutExtension(path);
        }

        virtual public int nItems
        {
            get
            {
                return Items.Count;
            }
        }

		/// <summary>
		/// Only the path of item is used. stopAt starts at Int16.MaxValue (32767) and startFrom at
		/// 0, and pos must lie between 0 and Count.
		/// </summary>
		virtual public void InsertItem(SongInfos item,  int pos)
		{
            PlayListItem pit = new PlayListItem();
            pit.path = item.path;
            pit.stopAt = Int16.MaxValue;
            Items.Insert(pos, pit);
		}
        virtual public void AddItem(String path)
        {
            PlayListItem pit = new PlayListItem();
            pit.path = path;
            pit.stopAt = Int16.MaxValue;
            Items.Add(pit);
        }
        /// <summary>
        /// Swaps the two entries instead of shifting the ones between them. For example, [A,B,C]
        /// with positions 0 and 2 becomes [C,B,A]. Out-of-range positions return false with no
        /// change.
        /// </summary>
        virtual public Boolean MoveItem(int oldPos, int newPos)
        {
            if ((oldPos < 0) || (oldPos >= Items.Count))
                return false;
            if ((newPos < 0) || (newPos >= Items.Count))
                return false;
            PlayListItem PitSrc = (PlayListItem)Items[oldPos];
            PlayListItem PitDst = (PlayListItem)Items[newPos];
            Items[newPos] = PitSrc;
            Items[oldPos] = PitDst;
            return true;
 
        }
        /// <summary>
        /// Deletes the file and sets Items to null, so any member that uses Items fails afterwards.
        /// </summary>
        public void Erase()
        {
            Items = null;
            mediaBrowser = null;
            File.Delete(path);

            Name = "";
            path = "";
        }

        /// <summary>
        /// Overwrites the file at path. For example, an item a.mp3 with start 0 and stop 32767 is
        /// written as a.mp3^0^32767.
        /// </summary>
        public void Save()
        {
            DebugPrint.WriteLine("Opening file:" + path);
            string pathDB;
            StreamWriter sw = new StreamWriter(path);
            sw.WriteLine(Name);
            foreach (PlayListItem it in Items)
            {
                pathDB = it.path;
                pathDB += String.Format("^{0}^{1}", it.startFrom, it.stopAt);
                sw.WriteLine(pathDB);
            }
            sw.Close();
            DebugPrint.WriteLine("Close file:" + path);
        }

        /// <summary>
        /// Items is emptied first. If the file does not exist, the list stays empty and Name keeps
        /// its current value.
        /// </summary>
        virtual public void Read()
        {
            Items.Clear();
            if (File.Exists(path))
            {
                StreamReader sr = new StreamReader(path);
                Name = sr.ReadLine();

                while (!sr.EndOfStream)
                {
                    PlayListItem item = new PlayListItem();
                    String buff = sr.ReadLine();
                    // The path is the text before the first '^'.
                    String[] part = buff.Split(new char[] { '^' });
                    item.path = part[0];
                    try
                    {
                        item.startFrom = Convert.ToInt32(part[1]);
                        item.stopAt = Convert.ToInt32(part[2]);
                        Items.Add(item);
                    }
                    catch
                    {
                        // Reached when a line has fewer than three fields or a number does not
                        // parse. The item is still added, with start 0 and stop 32535, and a
                        // message is pushed to DebugPrint.
                        String s;
                        s = String.Format(
                            "ERROR!! ==> File {0} not found", part[0]);
                        item.startFrom = 0;
                        item.stopAt = 32535;
                        Items.Add(item);
                        DebugPrint.Push(s);
                    }

                }
                sr.Close();
            }

            return;


        }


        virtual public void deleteItem()
        {
            deleteItem(selectedItem);
        }

        virtual public void deleteItem(int pos)
        {
            // Only the upper bound is checked, and positions at or past Count are ignored.
            if (pos < Items.Count)
            {
                Items.RemoveAt(pos);
            }
        }
    }


    /// <summary>
    /// A PlayList whose file is Content.pls in MediaBrowser.OnTheFlyDir, and whose songs are copies
    /// stored in that same folder.
    /// </summary>
    class OnTheFlyContent : PlayList
    {
        public bool isPointed;
        public ListIndex Actual;
        public String PlayListFolder;

        public OnTheFlyContent(MediaBrowser mb )
            : base(Path.Combine(MediaBrowser.OnTheFlyDir, "Content.pls"), mb)
        {
            PlayListFolder = MediaBrowser.OnTheFlyDir;
            isPointed = false;

        }
        /// <summary>
        /// Rebuilds the list from the folder rather than from the file. Each file whose extension
        /// the MediaBrowser accepts becomes an item with start and stop 0, and the scan stops at
        /// 100 items. The order follows Directory.GetFiles, which does not guarantee sorting.
        /// </summary>
        public void Rebuild()
        {
            String[] files = Directory.GetFiles(PlayListFolder);
            Items.Clear();
            foreach (string file in files)
            {
                if (mediaBrowser.isAvailableSongExtensions(file))
                {
                    PlayListItem item = new PlayListItem();
                    item.path = file;
                    item.startFrom = 0;
                    item.stopAt = 0;
                    Items.Add(item);
                    if (Items.Count == 100)
                        return;
                }
            }
        }

		public override  void InsertItem( SongInfos item,  int pos)
		{
            // The 100-item limit is reported with an OutOfMemoryException.
            if (Items.Count >= 100)
                throw new System.OutOfMemoryException("More than "
                    + Items.Count + " items in Quicklist");

            String src = item.path;
            // The prefix is the current count, for example "0007_song.mp3" for the eighth item,
            // raised until no file in the folder already has that name.
            String dst = FreeQuickListPath(src);
            // The copy overwrites any file already at dst, and a companion .DAT file is copied
            // alongside it when one exists.
            File.Copy(src, dst, true);
            if (File.Exists(src + ".DAT"))
                File.Copy(src + ".DAT", dst + ".DAT", true);
            item.path = dst;
            base.InsertItem(item, pos);
            // The new count is reported for the last entry of driveList.
            mediaBrowser.SetNumSong(
                mediaBrowser.driveList.Count - 1,
                Items.Count);

		}
        /// <summary>
        /// Copies the song together with any .DAT and .BAK companions, and for an MP3 also the .CDG
        /// file of the same name, then adds the path of the copy.
        /// </summary>
        public override void AddItem(string songpath)
        {
            String src;
            String dst;
            String srccdg;
            String dstcdg;
            if (Items.Count >= 100)
                throw new System.OutOfMemoryException("More than "
                    + Items.Count + " items in Quicklist");

            src = songpath;
            dst = FreeQuickListPath(src);
            File.Copy(src, dst, true);
            if (File.Exists(src + ".DAT"))
                File.Copy(src + ".DAT", dst + ".DAT", true);
            if (File.Exists(src + ".BAK"))
                File.Copy(src + ".BAK", dst + ".BAK", true);
            if (Path.GetExtension(src).ToUpper() == ".MP3")
            {
                srccdg = Path.ChangeExtension(src, ".CDG");
                dstcdg = Path.ChangeExtension(dst, ".CDG");
                if (File.Exists(srccdg))
                    File.Copy(srccdg, dstcdg, true);
            }

            base.AddItem(dst);
            mediaBrowser.SetNumSong(
                mediaBrowser.driveList.Count - 1,
                Items.Count);
        }
        /// <summary>
        /// Collisions are checked only against files on disk, not against the paths held in Items.
        /// </summary>
        private String FreeQuickListPath(String src)
        {
            int n = Items.Count;
            String dst;
            do
            {
                dst = Path.Combine(MediaBrowser.OnTheFlyDir,
                    String.Format("{0:0000}_{1}", n, Path.GetFileName(src)));
                n++;
            } while (File.Exists(dst));
            return dst;
        }
        /// <summary>
        /// Removes a song and the same companion files that AddItem copies. Missing files are
        /// skipped.
        /// </summary>
        void deleteFile(String songPath)
        {
            String srccdg;
            if (File.Exists(songPath))
                    File.Delete(songPath);
            if (File.Exists(songPath + ".DAT"))
                File.Delete(songPath + ".DAT");
            if (File.Exists(songPath + ".BAK"))
                File.Delete(songPath + ".BAK");
            if (Path.GetExtension(songPath).ToUpper() == ".MP3")
            {
                srccdg = Path.ChangeExtension(songPath, ".CDG");
                if (File.Exists(srccdg))
                    File.Delete(srccdg);
            }
            return;
        }
        /// <summary>
        /// A linear search using exact, case-sensitive comparison, returning -1 when the path is
        /// not found.
        /// </summary>
        public int getIndexFromPath( String path )
        {
            int n;
            PlayListItem item;
            for (n = 0; n < nItems; n++)
            {
                item = (PlayListItem)Items[n];
                if (item.path.Equals(path))
                    return n;
            }
            return -1;
        }
        public override void deleteItem()
        {
            deleteItem(selectedItem);
        }
        /// <summary>
        /// The files are deleted before the entry is removed. An out-of-range pos throws at
        /// Items[pos] before anything is deleted.
        /// </summary>
        public override void deleteItem(int pos)
        {
            PlayListItem song = (PlayListItem)Items[pos];
            deleteFile(song.path);
            base.deleteItem(pos);
            mediaBrowser.SetNumSong(
                mediaBrowser.driveList.Count - 1,
                Items.Count);
        }
        /// <summary>
        /// Deletes the files of every copied song, but not the Content.pls file itself, then
        /// reports a count of 0.
        /// </summary>
        public void Clear()
        {
            foreach (PlayListItem song in Items)
            {
                deleteFile(song.path);
            }
            Items.Clear();
            mediaBrowser.SetNumSong(
                mediaBrowser.driveList.Count - 1,
                0);
        }
        override public void Read()
        {
      
            base.Read();
        }

        /// <summary>
        /// Swaps only the entries; the numeric prefixes in the copied file names keep their old
        /// values.
        /// </summary>
        public override bool MoveItem(int oldPos, int newPos)
        {
            bool res = base.MoveItem(oldPos, newPos);
            return res;
        }
    }
}
