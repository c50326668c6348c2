/*
 * Writes requests into a ring buffer in unmanaged memory laid out as four 4-byte words (locked,
 * count, head, tail) followed by 900 slots of 24 bytes, each accessed through a CdgInfo.
 * pushCDGRequest fills the slot at tail and then advances tail. head is only read here, so
 * whatever drains the buffer must advance it.
 */
namespace GUI {
    using System;
    using System.Runtime.InteropServices;


    class CdgMMF {

        private const int CDG_BUFFER_LEN = 900;
        /// <summary>
        /// Must stay equal to CdgInfo.size, because slot addresses are computed with this stride.
        /// </summary>
        private const int CDG_INFO_SIZE = 24;

        private IntPtr start;
        private int size;

        private IntPtr p_locked;
        private IntPtr p_count;
        private IntPtr p_head;
        private IntPtr p_tail;
        private IntPtr p_buffer;

        public CdgMMF(IntPtr start) {
            this.start = start;
            int offset = 0;

            p_locked = start;
            offset += 4;

            p_count = (IntPtr)(start.ToInt32()+offset);
            offset += 4;
            p_head = (IntPtr)(start.ToInt32()+offset);
            offset += 4;
            p_tail = (IntPtr)(start.ToInt32()+offset);
            offset += 4;
            p_buffer = (IntPtr)(start.ToInt32()+offset);

            // size ends as 16 + 900 * 24 = 21616 bytes.
            offset += CDG_BUFFER_LEN* CdgInfo.size;

            size = offset;
        }

        public IntPtr basePtr {
            get {
                return start;
            }
        }

        private uint head {

            get {
                return (uint)Marshal.ReadInt32(p_head);
            }

            set {
                Marshal.WriteInt32(p_head, (int)value);
            }
        }

        private uint tail {

            get {
                return (uint)Marshal.ReadInt32(p_tail);
            }

            set {
                Marshal.WriteInt32(p_tail, (int)value);
            }
        }

        /// <summary>
        /// One slot always stays empty so that full and empty differ: with head 0 and tail 899 the
        /// next tail would be 0, so the buffer counts as full while holding 899 entries.
        /// </summary>
        private bool isFull() {
            uint newtail = (tail + 1) % CDG_BUFFER_LEN;

            return (newtail == head);
        }

        private bool isEmpty() {
            return (tail == head);
        }

        /// <summary>
        /// Returns the slot at tail; the caller advances tail, wrapping at 900, once the slot is
        /// written. The caller must check isFull first.
        /// </summary>
        private CdgInfo getCdgInfo()  {                    
            IntPtr p = (IntPtr) (p_buffer.ToInt32() + (tail*CDG_INFO_SIZE));

            return new CdgInfo(p);
        }

        public void pushCDGRequest(uint idSprite, byte cdgInstruc, byte[] cdgData) { 
           
            // When the buffer is full the request is dropped without any error.
            if (isFull()) {
                return;
            }
            
            CdgInfo info = getCdgInfo();

            info.idSprite = idSprite;
            info.instruction = cdgInstruc;
            info.data = cdgData;

            // The barrier keeps the slot writes from moving past the tail update, so the advanced
            // tail never becomes visible before its slot is complete.
            System.Threading.Thread.MemoryBarrier();
            tail = (tail + 1) % CDG_BUFFER_LEN;
        }
    }
}
