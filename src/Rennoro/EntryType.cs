/*
 * Library entry kinds; File is 0, so a default value is File, not Unknown.
 */
namespace Rennoro
{
    public enum EntryType
    {
        File,
        Directory,
        Artist,
        Genre,
        Unknown,
        Playlist
    }
}
