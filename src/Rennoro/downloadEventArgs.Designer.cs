namespace Rennoro {
    public class downloadEventArgs : System.EventArgs {
        bool _ok;
        bool exists;
        SongInfos s;

        public downloadEventArgs(bool ok, SongInfos song, bool ex) {
            _ok = ok;
            s = song;
            exists = ex;
        }
        public bool Ok { get { return _ok; } }
        public SongInfos songDownloaded { get { return s; } }
        public bool fileExists{get { return exists; }}
    }
}
