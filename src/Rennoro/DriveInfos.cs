/*
 * Drive kinds and a struct for one drive's kind, name, path and song count; Unknown is 0, so a
 * default DriveInfos has type Unknown.
 */
using System;

namespace Rennoro
{
    public enum DriveType 
    { 
        Unknown,
        Internal,
        SDCard,
        Removable,
        Playlist,
        OnTheFly
    };
    public struct DriveInfos
    {
        public DriveType type;
        public String Name;
        public String Path;
        public int nSongs;
    }
}
