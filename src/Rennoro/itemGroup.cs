/*
 * Holds a group name with its count and countMp3 totals.
 */
namespace Rennoro
{
    public struct ItemGroup
    {
        public string name;
        public int count;
        public int countMp3;
    }
}
