/*
 * Checks whether bytes form well-formed UTF-8 by walking them one encoded character at a time. The
 * stream overload reads the whole stream from its start into a buffer, and the array overload then
 * checks each character with IsValid. IsValid returns the character's width through its ref
 * parameter, and the caller advances by that many bytes. The first invalid character ends the scan
 * with false.
 */
using System;
using System.IO;

namespace Rennoro
{
    public class Utf8Checker
    {
        /// <summary>
        /// Reads the stream from offset 0 into a 4096-byte buffer, doubling the size and rereading
        /// from the start until a read fills less than the buffer. For example, a 5000-byte stream
        /// fills the 4096-byte buffer, is reread into 8192 bytes, and stops when 5000 comes back.
        /// The stream must support seeking.
        /// </summary>
        public bool IsUtf8(Stream stream)
        {
            int size = 4096;

            while (true)
            {
                byte[] buffer = new byte[size];
                stream.Seek(0, SeekOrigin.Begin);
                int count = stream.Read(buffer, 0, size);

                if (count < size)
                    return IsUtf8(buffer, count);

                buffer = null;
                size *= 2;
            }
        }

        /// <summary>
        /// Only the first length bytes are checked, so a partly filled buffer can be passed with
        /// its read count. An empty range (length 0) is valid.
        /// </summary>
        public static bool IsUtf8(byte[] buffer, int length)
        {
            int position = 0;
            int bytes = 0;
            while (position < length)
            {
                if (!IsValid(buffer, position, length, ref bytes))
                    return false;

                // bytes is at least 1 whenever IsValid returned true for a position inside the
                // range, so the loop always moves forward.
                position += bytes;
            }

            return true;
        }

        /// <summary>
        /// Checks the character starting at position, and on success sets bytes to its width (1 to
        /// 4). On failure the result is false, and bytes is 0 for a truncated or malformed
        /// sequence. A position at or past length counts as valid with width 0. Example: E2 82 AC
        /// takes the E1–EF branch, both continuation bytes lie in 80–BF, and bytes becomes 3.
        /// </summary>
        public static bool IsValid(byte[] buffer, int position, int length, ref int bytes)
        {
            if (length > buffer.Length)
                throw new ArgumentException("Invalid length");

            if (position > length - 1)
            {
                bytes = 0;
                return true;
            }

            byte ch = buffer[position];

            if (ch <= 0x7F)
            {
                bytes = 1;
                return true;
            }

            // Lead bytes C0 and C1 are left out here, so two-byte overlong forms fall through to
            // the final false.
            if (ch >= 0xC2 && ch <= 0xDF)
            {
                if (position > length - 2)
                {
                    bytes = 0;
                    return false;
                }

                if (buffer[position + 1] < 0x80 || buffer[position + 1] > 0xBF)
                {
                    bytes = 0;
                    return false;
                }
                bytes = 2;
                return true;
            }

            // After E0, the second byte must be A0–BF, which rejects three-byte overlong
            // encodings.
            if (ch == 0xE0)
            {
                if (position > length - 3)
                {
                    bytes = 0;
                    return false;
                }

                if (buffer[position + 1] < 0xA0 || buffer[position + 1] > 0xBF ||
                    buffer[position + 2] < 0x80 || buffer[position + 2] > 0xBF)
                {
                    bytes = 0;
                    return false;
                }
                bytes = 3;
                return true;
            }

            if (ch >= 0xE1 && ch <= 0xEF)
            {
                if (position > length - 3)
                {
                    bytes = 0;
                    return false;
                }

                if (buffer[position + 1] < 0x80 || buffer[position + 1] > 0xBF ||
                    buffer[position + 2] < 0x80 || buffer[position + 2] > 0xBF)
                {
                    bytes = 0;
                    return false;
                }
                bytes = 3;
                return true;
            }

            // After F0, the second byte must be 90–BF to reject four-byte overlong forms. After F4
            // it must be 80–8F, which caps the result at U+10FFFF.
            if (ch == 0xF0)
            {
                if (position > length - 4)
                {
                    bytes = 0;
                    return false;
                }

                if (buffer[position + 1] < 0x90 || buffer[position + 1] > 0xBF ||
                    buffer[position + 2] < 0x80 || buffer[position + 2] > 0xBF ||
                    buffer[position + 3] < 0x80 || buffer[position + 3] > 0xBF)
                {
                    bytes = 0;
                    return false;
                }
                bytes = 4;
                return true;
            }

            if (ch == 0xF4)
            {
                if (position > length - 4)
                {
                    bytes = 0;
                    return false;
                }

                if (buffer[position + 1] < 0x80 || buffer[position + 1] > 0x8F ||
                    buffer[position + 2] < 0x80 || buffer[position + 2] > 0xBF ||
                    buffer[position + 3] < 0x80 || buffer[position + 3] > 0xBF)
                {
                    bytes = 0;
                    return false;
                }
                bytes = 4;
                return true;
            }

            if (ch >= 0xF1 && ch <= 0xF3)
            {
                if (position > length - 4)
                {
                    bytes = 0;
                    return false;
                }

                if (buffer[position + 1] < 0x80 || buffer[position + 1] > 0xBF ||
                    buffer[position + 2] < 0x80 || buffer[position + 2] > 0xBF ||
                    buffer[position + 3] < 0x80 || buffer[position + 3] > 0xBF)
                {
                    bytes = 0;
                    return false;
                }
                bytes = 4;
                return true;
            }

            // Reached for stray continuation bytes 80–BF, for C0, C1 and for F5–FF. bytes is not
            // set on this path.
            return false;
        }
    }
}
