/*
 * Internal format tags: NONE 0, isMP3 1, isMIDI 2, unlike SongInfos.songFormat, where MIDI is 0.
 */
namespace Rennoro
{
    enum SongFormat : int
    {
        NONE,
        isMP3,
        isMIDI
    }
}
