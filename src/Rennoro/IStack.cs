namespace Rennoro
{
    /// <summary>
    /// List positions of the folders above the current one. Actual is the position in the
    /// current folder: Push saves a position when entering a subfolder and starts the new one at
    /// the top, Pop restores the saved one on the way back. Pushes beyond the capacity are dropped.
    /// </summary>
    public class IStack
    {
        private ListIndex[] items;
        private int count;

        public ListIndex Actual;

        public IStack(int capacity)
        {
            items = new ListIndex[capacity];
        }

        public void Push(ListIndex idx)
        {
            if (count < items.Length)
                items[count++] = idx;
            Actual = new ListIndex();
        }

        public void Pop()
        {
            if (count > 0)
                Actual = items[--count];
        }

        public void Clear()
        {
            count = 0;
            Actual = new ListIndex();
        }
    }
}
