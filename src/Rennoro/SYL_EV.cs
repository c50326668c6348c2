/*
 * Holds a 16-bit offset and row with an unsigned 32-bit Tick.
 */
namespace Rennoro
{
    public struct SYL_EV
    {
        public short offset;
        public short row;
        public uint Tick;
    }
}
