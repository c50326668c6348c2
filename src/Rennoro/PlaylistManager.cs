/*
 * Keeps the playlists found as .pls files in a playlist folder and tracks which playlist is
 * playing and at which item. loadPlaylists rebuilds the in-memory list from a folder under the
 * given drive path, createNewPlaylist saves a new playlist under the first free numbered name in
 * internal storage and appends it, and deletePlaylistAtIndex erases a file and drops its entry
 * unless it is the one playing. The navigation methods walk forward from curPlayPos, skipping
 * items whose file no longer exists; only toNextPlaylistItem moves the shared position. Song
 * details come from the MediaBrowser given to the constructor.
 */
using System.Collections.Generic;
using System;
using System.IO;


namespace Rennoro
{
    public class PlaylistManager
    {
        /// <summary>
        /// Bounds the name search in getNewPlaylistFile, so only 00000000.pls to 00000999.pls can
        /// be produced.
        /// </summary>
        private const int MAX_PLAYLISTS = 1000;

        private PlayList playlistInPlay;            // current playlist
        /// <summary>
        /// Paired with playlistInPlay; it is -1 before any playlist is set and is reset to 0 when
        /// toNextPlaylistItem runs off the end.
        /// </summary>
        private int curPlayPos;                     // position in current playlist
        
        private MediaBrowser mediaBrowser;                 // needed to get song infos from library files

        // Array of pointers to HDD playlists
	    private List<PlayList> playlists;

        //
        //=========================================================================================        
        public PlaylistManager(MediaBrowser mb)
        {
            mediaBrowser = mb;

            playlistInPlay = null;
            // -1 with a null playlist means nothing is playing; when a playlist is set with
            // position -1, getNextPlaylistItem starts its search at index 0.
            curPlayPos = -1;

            playlists = new List<PlayList>();
        }
        //=========================================================================================        
        public void setPlayingPlaylist(PlayList pl, int pos)
        {
            playlistInPlay = pl;
            curPlayPos = pos;
        }
        //=========================================================================================        
        public PlayList getPlayingPlaylist()
        {
            return playlistInPlay;
        }
        //=========================================================================================        
        public int getPlayingSongIndex()
        {
            // The index is reported only while a playlist is playing, so after toNextPlaylistItem
            // reaches the end (position 0, playlist null) the caller gets -1.
            if (playlistInPlay != null)
                return curPlayPos;
            return -1;
        }
        //=========================================================================================        
        // Get file infos from the library based on song path
        public SongInfos getSongInfos(string path)
        {
            SongInfos si = new SongInfos();
            // si is passed by ref for GetSongInfo to fill; the last argument is passed as true.
            mediaBrowser.GetSongInfo(path, ref si, true);
            return si;
        }
        //=========================================================================================        
        // Get next media item from the current playlist
        public PlayListItem getNextPlaylistItem()
        {

            // Play current playlist
            if (playlistInPlay != null)
            {
                // Looks ahead without touching curPlayPos. Example: position 2, item 3's file
                // missing, item 4's present: item 4 is returned and the position stays 2.
                int next = curPlayPos + 1;
                // Ends at the list's end, so null is returned when no later item has an existing
                // file.
                while ( next >= 0 && next < playlistInPlay.Items.Count)
                {
                    PlayListItem pli = (PlayListItem)playlistInPlay.Items[next];

                    if (!File.Exists(pli.path))
                        next++;
                    else
                    {
                        return pli;
                    }
                }
            }

            return null;
        }
        //=========================================================================================        
        // Get current media item from the current playlist
        public PlayListItem getCurrentPlaylistItem()
        {

            // Play current playlist
            if (playlistInPlay != null)
            {
                // Same skip as getNextPlaylistItem but starting at the current index itself; if
                // the current file is gone a later item is returned while curPlayPos stays put,
                // and a position of -1 gives null.
                int next = curPlayPos;
                while (next >= 0 && next < playlistInPlay.Items.Count)
                {
                    PlayListItem pli = (PlayListItem)playlistInPlay.Items[next];

                    if (!File.Exists(pli.path))
                        next++;
                    else
                    {
                        return pli;
                    }
                }
            }

            return null;
        }
        //=========================================================================================        
        // Move to next media item from the current playlist
        // Additional stop rule is for med_next to stop at the end of the list
        //  so the list repeat mode is false
        public bool toNextPlaylistItem()
        {

            // Play current playlist
            if (playlistInPlay != null)
            {
                // Unlike the two getters, every step advances curPlayPos, so skipped missing files
                // stay skipped. Example: position 2 in 5 items, item 3 missing, item 4 present:
                // the position ends at 4 and true is returned.
                while (curPlayPos + 1 >= 0 && curPlayPos + 1 < playlistInPlay.Items.Count)
                {
                    curPlayPos++;
                    PlayListItem pli = (PlayListItem)playlistInPlay.Items[curPlayPos];
                    
                    if (File.Exists(pli.path))
                    {
                        return true;
                    }
                }
                // Stop playing of existing songs
                //  or on the end of the playlist
                playlistInPlay = null;
                // Reached when no later item exists on disk; playback is cleared, which also makes
                // getPlayingSongIndex return -1.
                curPlayPos = 0;
            }

            return false;
        }
        //=========================================================================================        
        public void loadPlaylists(string drivePath)
        {
            // The folder name is taken from the media browser and joined to the drive path
            // supplied by the caller.
            string fullPath = Path.Combine(drivePath, mediaBrowser.DIRECTORY_PLAYLIST);

            // Erase the whole playlist list...
            playlists.Clear();        
            
            // Try loading from hard disk ...
            if (!Directory.Exists(fullPath))
            {
                // Create folder if it doesn't exist
                Directory.CreateDirectory(fullPath);
                // A folder created just now holds no playlists, so the cleared list is left empty.
                return;
            }
		    // List indexes used by getPlaylistAtIndex and deletePlaylistAtIndex follow the order
		    // this call returns the names in.
		    string[] files = Directory.GetFiles(fullPath, "*.pls");

            // Create media libraries objects
            foreach (string path in files)
            {
                // Each playlist is read fully at load time, before it is added.
                PlayList pl = new PlayList(path, mediaBrowser);
                pl.Read();
                playlists.Add(pl);
            }        
        }
        //=========================================================================================        
        // 
        private string getNewPlaylistFile()
        {
            // New files go under the media browser's internal storage path, not under the drive
            // path given to loadPlaylists.
            string fullPath = Path.Combine(mediaBrowser.InternalStoragePath, mediaBrowser.DIRECTORY_PLAYLIST);
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }

            // Goes over 1000 possible numbers
            for (int i = 0; i < MAX_PLAYLISTS; i++)
            {
                // Zero-based 8-digits numbers with .pls extension
                string plistName = String.Format(@"{0:00000000}.pls", i);
                string plistPath = Path.Combine(fullPath, plistName);
                // The lowest free number wins, so gaps are reused: with 00000000, 00000001 and
                // 00000003 present, 00000002.pls is returned.
                if (!File.Exists(plistPath))
                {
                    return plistPath;
                }
            }
            // Reached only when all MAX_PLAYLISTS names already exist.
            return "";
        }
        //=========================================================================================        
        public int createNewPlaylist(string plName)
        {
            string plistPath = getNewPlaylistFile();

            // Create new playlist in memory
            PlayList pl = new PlayList(plistPath, mediaBrowser);
            pl.Name = plName;
            // The playlist is saved with its name before it joins the in-memory list.
            pl.Save();

            // Update total Playlist collection
            playlists.Add(pl);

            // Gives the caller the index to use with getPlaylistAtIndex for the playlist just
            // appended.
            return playlists.IndexOf(pl);
        }
        //=========================================================================================        
        public bool deletePlaylistAtIndex(int index)
        {
            if (index >= 0 && index < playlists.Count)
            {
                PlayList pl = (PlayList)playlists[index];
                
                // The playlist in play cannot be deleted; this returns false just as an
                // out-of-range index does, so a caller cannot tell the two cases apart.
                if (pl == playlistInPlay)
                    return false;

                // The file is erased before the entry is removed; entries after it then shift down
                // by one index.
                pl.Erase();                

                playlists.RemoveAt(index);

                return true;

            }
            return false;
        }
        //=========================================================================================        
        public PlayList getPlaylistAtIndex(int i)
        {
            // Out-of-range indexes, including negative ones, give null instead of throwing.
            return (i >= 0 && i < playlists.Count)? playlists[i]:null;
        }
        //=========================================================================================        

        public int getPlaylistCount()
        {
            return playlists.Count;
        }
    }
}
