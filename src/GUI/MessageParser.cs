/*
 * Reads values in sequence from a byte array through one shared cursor that every read advances by
 * the bytes it consumes. Ints use the machine's byte order, readBool is true only for the int
 * value 1, and strings are an int length followed by that many bytes decoded with
 * Encoding.Default.
 */
using System;
using System.Text;

namespace GUI {
	class MessageParser {
		private byte[] buffer;
		private int cursor;

		public MessageParser(byte[] bytes) {
			buffer = bytes;
			reset();
		}

		public void reset() {
			cursor = 0;
		}

		public void seek(int pos) {
			if (buffer != null && pos >= 0 && pos < buffer.Length) {
				cursor = pos;
			}
		}

		public int readInt() {
			int s = BitConverter.ToInt32(buffer, cursor);
			cursor += 4;
			return s;
		}

		public uint readUInt() {
			uint s = BitConverter.ToUInt32(buffer, cursor);
			cursor += 4;
			return s;
		}

		public byte readByte() {
			byte s = buffer[cursor];
			cursor += 1;
			return s;
		}

		public bool readBool() {
			return (readInt() == 1);
		}

		public string readString() {
			int size = readInt();
			string s = Encoding.Default.GetString(buffer, cursor, size);
			cursor += size;
			return s;
		}
	}
}
