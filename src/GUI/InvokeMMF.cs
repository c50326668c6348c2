/*
 * Runs a ring of ten InvokeInfo slots that follows a four-int header in the invoke region; head
 * and tail live in shared memory. pushInvokeRequest takes the slot at tail, moves tail forward,
 * fills the slot and polls it until the graphics process sets the type back to INVOKE_NO_OP. It
 * then reads the result and moves head forward, so each call blocks until its request is answered
 * or the wait runs out.
 */
using System;
using System.Runtime.InteropServices;

namespace GUI {
    class InvokeMMF {

        IntPtr start;
        int size;

        IntPtr p_locked;
        IntPtr p_count;
        IntPtr p_head;
        IntPtr p_tail;

        IntPtr p_buffer;

        /// <summary>
        /// One slot is always kept free to tell full from empty, so at most 9 requests can be
        /// outstanding; 16 header bytes plus 10 × 108 gives the 1096-byte region.
        /// </summary>
        private const int INVOKE_BUFFER_LEN = 10;

        public InvokeMMF(IntPtr start) {
            this.start = start;

            int offset = 0;// 4 
            p_locked = start;
            offset += 4;
            p_count = (IntPtr)(start.ToInt32() + offset);
            offset += 4;
            p_head = (IntPtr)(start.ToInt32() + offset);
            offset += 4;
            p_tail = (IntPtr)(start.ToInt32() + offset);


            offset += 4;
            p_buffer = (IntPtr)(start.ToInt32() + offset);
            offset += (InvokeInfo.size * INVOKE_BUFFER_LEN);

            size = offset;
        }

        public IntPtr basePtr {
            get {
                return this.start;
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

        private bool isFull() {
            // Example: head 3 and tail 2 make newTail 3, so the ring counts as full.
            uint newTail = (tail + 1) % InvokeMMF.INVOKE_BUFFER_LEN;
            return (newTail == head);
        }
        private bool isEmpty() {
            return (tail == head);
        }

        private InvokeInfo getInvokeInfo() {
            // The slot is taken at the current tail, and tail moves forward before the slot is
            // filled.
            IntPtr ptr = (IntPtr)(((IntPtr)p_buffer).ToInt32() + tail * InvokeInfo.size);
            tail = (tail + 1) % InvokeMMF.INVOKE_BUFFER_LEN;
            return new InvokeInfo(ptr);
        }

        /* Metodo di interfaccia col processo di backgorund,
         * manda il tipo di funzione da usare con relativi dati e
         * fa "timeout" per attendere la risposta
         */
        public int pushInvokeRequest(int functionId, byte[] data, int timeout) {

            if (isFull()) {
                // A full ring returns 0 at once, without posting or waiting.
                return 0;
            }
            InvokeInfo info = getInvokeInfo();
            info.setInputData(data);
            info.retVal = -1;
            // The type is written last, so the slot already holds its input and the -1 preset
            // result by the time it is marked pending.
            info.invokeType = functionId;

            // tt counts loop passes, each sleeping 3 ms, not milliseconds; a timeout throws
            // without moving head forward.
            int tt = timeout;
            /* attende la risposta dal processo di background */
            while (info.invokeType != InvokeInfo.INVOKE_NO_OP) {
                System.Threading.Thread.Sleep(3);
                tt--;
                if (tt <= 0) {
                    throw new Exception("Graphic program does not respond");
                }
            }
            int ret = info.retVal;
            // head moves only after the result has been read, which frees the slot for reuse.
            head = (head + 1) % InvokeMMF.INVOKE_BUFFER_LEN;
            return ret;
        }
    }
}
