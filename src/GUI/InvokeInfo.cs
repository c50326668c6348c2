/*
 * Views one 108-byte invoke slot in shared memory: the request type at offset 0, the result at 4,
 * and a 100-byte input area at 8. The properties read and write that memory on every access, so
 * they see changes made by the graphics process.
 */
using System;
using System.Runtime.InteropServices;

namespace GUI {
    class InvokeInfo {
        IntPtr start;
        IntPtr p_invokeType;
        IntPtr p_retVal;
        IntPtr p_inputData;
        /// <summary>
        /// 4 bytes of type, 4 of result and INVOKE_INPUT_LEN (100) of input; InvokeMMF uses this as
        /// its slot stride.
        /// </summary>
        public const int size = 108;
        // tipi di operazioni da richiedere
        // INVOKE_NO_OP indica che non ci sono chiamate da gestire
        public const int INVOKE_NO_OP = 0;
        public const int INVOKE_SPRT_CREATE_IMG = 1;
        public const int INVOKE_SPRT_CREATE_VIRTUAL = 2;
        public const int INVOKE_SPRT_CREATE_COL = 3;
        public const int INVOKE_SPRT_CLEAR_ALL = 4;
        public const int INVOKE_SPRT_TEXT_EXTENT = 5;
        public const int INVOKE_SPRT_RELOAD_IMG = 6;
        public const int INVOKE_CREATE_SPRITE_FONT=7;
        // video sul TV-out, riprodotto dal processo grafico
        public const int INVOKE_VIDEO_OPEN = 8;
        public const int INVOKE_VIDEO_PLAY_PAUSE = 9;
        public const int INVOKE_VIDEO_CLOSE = 10;

        private const int INVOKE_INPUT_LEN = 100;

        public InvokeInfo(IntPtr start) {
            this.start = start;

            int offset = 0;//4
            p_invokeType = start;
            offset += 4;
            p_retVal = (IntPtr)(start.ToInt32() + offset);
            offset += 4;
            p_inputData = (IntPtr)(start.ToInt32() + offset);
            offset += INVOKE_INPUT_LEN;

            
        }

        public int invokeType {
            get {
                return Marshal.ReadInt32(p_invokeType);
            }
            set {
                Marshal.WriteInt32(p_invokeType, value);
            }
        }
        public int retVal {
            get {
                return Marshal.ReadInt32(p_retVal);
            }
            set {
                Marshal.WriteInt32(p_retVal, value);
            }
        }
        
        public void setInputData(byte[] data) {
            if (data.Length > INVOKE_INPUT_LEN) {
                // Input longer than 100 bytes is cut off silently. Shorter input overwrites only
                // its own length, leaving later bytes from a previous request in that slot as they
                // were.
                Marshal.Copy(data, 0, p_inputData, INVOKE_INPUT_LEN);
            }
            else {
                Marshal.Copy(data, 0, p_inputData, data.Length);
            }
        }
    }
}
