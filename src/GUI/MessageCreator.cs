/*
 * Builds a byte message by appending values in call order. Ints and uints become four bytes in the
 * machine's byte order via BitConverter, bools a four-byte 0 or 1, and strings a four-byte length
 * followed by their bytes. clear empties it for reuse, and getByteArray returns a new array
 * holding everything written so far.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace GUI
{
    class MessageCreator
    {
        private List<byte> buffer;
        private int cursor;

        public MessageCreator()
        {
            buffer = new List<byte>();
        }
        public void clear()
        {
            buffer.Clear();
            cursor = 0;
        }
        public void writeInt(int val)
        {
            byte[] val_arr = BitConverter.GetBytes(val);
            buffer.AddRange(val_arr);
            cursor += val_arr.Length;
        }
        public void writeUInt(uint val)
        {
            byte[] val_arr = BitConverter.GetBytes(val);
            buffer.AddRange(val_arr);
            cursor += val_arr.Length;
        }
        public void writeByte(byte val)
        {
            buffer.Add(val);
            cursor += 1;
        }
        public void writeBool(bool val)
        {
            // The bool goes through writeInt, so it takes four bytes: true becomes 01 00 00 00 on
            // a little-endian machine.
            byte cast_val = (byte)(val == true ? 1 : 0);
            writeInt(cast_val);
        }
        public void writeString(String val)
        {
            // The length prefix is the byte count, and the bytes come from the default code page.
            // The two agree, even for non-ASCII text.
            byte[] toBytes = System.Text.ASCIIEncoding.Default.GetBytes(val);
            writeInt(toBytes.Length);
            buffer.AddRange(toBytes);
            cursor += toBytes.Length;
        }
        public byte[] getByteArray()
        {
            return buffer.ToArray();
        }
    }
}
