/*
 * Holds two integers, first and selected, set together by the constructor.
 */
namespace Rennoro
{
    public struct ListIndex
    {
        public int first, selected;

        public ListIndex(int f, int s)
        {
            first = f;
            selected = s;
        }
    }
}
