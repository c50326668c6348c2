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
    }
}
