/*
 * Search modes are distinct single bits, so they combine with OR, e.g. TITLE|GENRE is 18.
 */
namespace Rennoro
{
    public enum SEARCH_FAST_DB_MODE
    {
        PATH = 1,
        TITLE = 2,
        INTERPRET = 4,
        FILENAME = 8,
        GENRE = 16
    }
}
