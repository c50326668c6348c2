using System;
using System.Runtime.InteropServices;

namespace GUI
{
    /// <summary>
    /// interface to events memory mapped file
    /// </summary>
    class EventsMMF
    {
        /// <summary>
        /// The layout here must match the driver's exactly: four Int32 fields (locked, count, head,
        /// tail) followed by 100 slots of 20 bytes, 2016 bytes in all.
        /// </summary>
        const int EVENT_BUFFER_LEN    = 100;     // must be the same as stored in kernel
        const int EVENT_INFO_SIZE     = 20;      // must be the same as stored in kernel

        private IntPtr start;
        private int size;

        // "real" pointers to the mmf base
        private IntPtr p_locked;
        private IntPtr p_count;
        private IntPtr p_head;
        private IntPtr p_tail;
        private IntPtr p_buffer;

        public EventsMMF(IntPtr start)
        {
            // calculates the addresses of the objects inside the MMF

            this.start = start;

            int offset = 0;
            //======================================
            this.p_locked = start;

            offset += System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.Int32));

            // Uses ToInt32, so the mapped address must fit in 32 bits.
            this.p_count = (IntPtr)(start.ToInt32() + offset);

            offset += System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.Int32));

            //======================================
            this.p_head = (IntPtr)(start.ToInt32() + offset); ;

            offset += System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.Int32));

            //======================================

            this.p_tail = (IntPtr)(start.ToInt32() + offset); ;

            offset += System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.Int32));
            
            //======================================
            this.p_buffer = (IntPtr)(start.ToInt32() + offset);

            offset += EVENT_BUFFER_LEN* EVENT_INFO_SIZE;

            size = offset;
        }
        //**********************************************
        public IntPtr basePtr
        {
            get
            {
                return start;
            }
        }
        //**********************************************
        // Gets the event number to read
        private uint count
        {
            get
            {
                // Adding the buffer length before the modulo keeps the unsigned result from
                // wrapping when tail is behind head; for example tail 3 and head 98 give 5 pending
                // events.
                uint count = (tail - head + EVENT_BUFFER_LEN) % EVENT_BUFFER_LEN;                
                return count;
            }
        }
        //**********************************************
        private uint head
        {
            get
            {
                return (uint)Marshal.ReadInt32(p_head);
            }
            set
            {
                Marshal.WriteInt32(p_head, (int)value);
            }
        }
        //**********************************************
        private uint tail
        {
            get
            {
                return (uint)Marshal.ReadInt32(p_tail);
            }
            set
            {
                Marshal.WriteInt32(p_tail, (int)value);
            }
        }
        //**********************************************
        private bool isFull()
        {
            // buffer is full when (end+1)==start
            uint tail1 = (tail + 1) % EVENT_BUFFER_LEN;
            // One slot always stays empty so that head == tail can only mean empty; at most 99
            // events are held at once.
            bool full = (tail1 == head);
            return full;
        }        
        //**********************************************
        // Read event from buffer at the head
        ///
        /// <param name="eventData">return the event data</param>
        /// <returns>true if a message has been read</returns>
        public bool popEvent(out byte[] eventData)
        {
            eventData = null;
            // Only the head is advanced here and only the tail in pushEvent, so the reader and the
            // writer each move their own index.
            if (head != tail)
            {
                eventData = new byte[EVENT_INFO_SIZE];
                IntPtr fromPtr = (IntPtr)( p_buffer.ToInt32() +  head* EVENT_INFO_SIZE);

                Marshal.Copy(fromPtr, eventData, 0, EVENT_INFO_SIZE);

                // move the head
                head = (head + 1) % EVENT_BUFFER_LEN;
                return true;
            }
            return false;
        }
        //**********************************************
        // Write event to buffer at the tail
        ///
        /// <param name="eventData">the event data to write</param>
        public void  pushEvent(byte[] eventData)
        {                       
            // When the buffer is full the event is dropped silently and the caller gets no signal.
            if (isFull()) 
            {
                // event buffer is full
                return;
            }

            // Events of any other length are ignored instead of being truncated or padded.
            if (eventData.Length == EVENT_INFO_SIZE)
            {                
                IntPtr toPtr = (IntPtr)(p_buffer.ToInt32() + tail * EVENT_INFO_SIZE);
                Marshal.Copy(eventData, 0, toPtr, EVENT_INFO_SIZE);

                // move the tail
                tail = (tail + 1)%EVENT_BUFFER_LEN;
            }
        }
    }
}
