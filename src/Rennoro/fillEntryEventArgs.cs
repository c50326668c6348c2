/*
 * FillEntryHandler returns a SongInfos built from a string, an entry type and a long key. When
 * several methods are attached, invoking the delegate yields only the last one's result.
 */
namespace Rennoro
{
    public delegate SongInfos FillEntryHandler(string s, EntryType type , long key);
}
