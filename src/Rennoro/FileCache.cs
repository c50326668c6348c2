using System;
using System.Collections.Generic;

namespace Rennoro
{
    /// <summary>
    /// Song infos already read from files, found by path (case-insensitive, as on the device).
    /// </summary>
    public class FileCache
    {
        private List<SongInfos> items = new List<SongInfos>();
        private Dictionary<string, int> index = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Index of the entry for path, or -1 if it is not cached.
        /// </summary>
        public int inCache(string path)
        {
            int i;
            return (path != null && index.TryGetValue(path, out i)) ? i : -1;
        }

        public SongInfos getAtIndex(int i)
        {
            return items[i];
        }

        /// <summary>
        /// A path already cached gets its entry replaced.
        /// </summary>
        public void insert(SongInfos si)
        {
            int i = inCache(si.path);
            if (i >= 0)
            {
                items[i] = si;
                return;
            }
            if (si.path != null)
                index[si.path] = items.Count;
            items.Add(si);
        }

        public void clear()
        {
            items.Clear();
            index.Clear();
        }
    }
}
