/*
 * Cueing modes: CROSS_FADE is 0, so a default value is CROSS_FADE, not UNDEFINED.
 */
namespace Rennoro
{
    public enum CueingMode
    {
        CROSS_FADE,
        IMMEDIATE,
        UNDEFINED = -1
    }
}
