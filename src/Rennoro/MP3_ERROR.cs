/*
 * MP3 error results; NONE is 0, so a default value means no error.
 */
namespace Rennoro
{
    public enum MP3_ERROR
    {
        NONE,
        FILE_NOT_FOUND,
        INVALID_DATA,
        NOT_SUPPORTED,
        PLAYER_NOT_READY
    }
}
