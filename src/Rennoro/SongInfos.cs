using System;

namespace Rennoro
{
    /// <summary>
    /// format is stored as Int16 rather than as SongFormat, so casts are needed between the two.
    /// </summary>
    public struct SongInfos
    {
        public EntryType type;
        public String titolo;
        public String interprete;
        public String genere;
        public String autore;
        public Int16 bpm;
        public String keySign;
        public Int32 length;
        /// <summary>
        /// marker is a flag whether the song has markers.
        /// </summary>
        public Boolean marker;
        public Int16 format;
        public String path;
        public String filename;
        public DateTime lastModify;
        public String drive;
        /// <summary>
        /// The song shop's entries: its ids, the shop's site ("" for none) and whether the song
        /// is in the library already.
        /// </summary>
        public String song_id;
        public String product_id;
        public String web;
        public Boolean download;

        /// <summary>
        /// The format codes, as InfoForm names them.
        /// </summary>
        public enum songFormat { MIDI = 0, MP3 = 1, MF3 = 3, MF4 = 4, MF5 = 5 }
    }
}
