/*
 * Maps one record in unmanaged memory onto properties, so each get and set reads or writes those
 * bytes directly and nothing is cached in the object.
 */
namespace GUI {
    using System;
    using System.Runtime.InteropServices;

    class CdgInfo {
        public const int size = 24;

        private const int MAX_DATA_LEN = 16;

        private IntPtr p_idSprite;
        private IntPtr p_instruction;
        private IntPtr p_data;
 

        /// <summary>
        /// The fields sit at offsets 0 (idSprite), 4 (instruction) and 5 (data) and end at byte 21,
        /// inside the 24 bytes of size. The caller owns the memory at start and must keep it valid
        /// while this object is used.
        /// </summary>
        public CdgInfo(IntPtr start) {
            int offset = 0;

            p_idSprite = start;
            offset += 4;

            p_instruction = (IntPtr)(start.ToInt32() + offset);
            offset += 1;
          
            p_data = (IntPtr)(start.ToInt32() + offset);
            offset += MAX_DATA_LEN;
        }

        public uint idSprite {

            get {
                return (uint) Marshal.ReadInt32(p_idSprite);
            }
            set {
                Marshal.WriteInt32(p_idSprite, (int)value);                
            }
        }

        public byte instruction {
            get {
                return Marshal.ReadByte(p_instruction);
            }
            set {
                Marshal.WriteByte(p_instruction, value);
            }
        }

        public byte[] data {
            get {
                Byte[] d = new Byte[MAX_DATA_LEN];
                Marshal.Copy(p_data, d, 0, MAX_DATA_LEN);
                return d;
            }

            set {
                // Exactly 16 bytes are copied, so an array shorter than 16 makes Marshal.Copy
                // throw and any extra bytes are ignored. The getter returns a new array on each
                // call.
                Marshal.Copy(value, 0, p_data, MAX_DATA_LEN);
            }
        }
    }
}
