/*
 * Holds the header bytes of an MF3, MF4 or MF5 file and edits fields at fixed byte offsets inside
 * it. loadHeader must succeed first: it checks the four-byte tag and a minimum length, then copies
 * the bytes. The setters change those bytes in place, and header() returns them as a new array.
 * Text fields are fixed 32-byte ASCII slots padded with '\0', and numbers are stored low byte
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text;

// read and write METAL files

namespace Rennoro
{
    class MfxRW
    {
        /// <summary>
        /// Minimum header lengths that loadHeader checks for the _MF3 and _MF4 tags and for the
        /// _MF5 tag.
        /// </summary>
        public const int MIN_MF34_HEADER_SIZE = 512;
        public const int MIN_MF5_HEADER_SIZE = 1024;
        const int MAX_TITLE_LEN = 32;

        List<byte> m_header;
        int m_fileType; //-1 = unknow , 3 = MF3, 4 = MF4, 5 = MF5

        public MfxRW()
        {
            m_header = new List<byte>();
            m_fileType = -1;
        }

        /// <summary>
        /// The tag is read from bytes 0 to 3, so header needs at least four bytes. A known tag with
        /// a header that is too short returns false, with the stored bytes cleared and m_fileType
        /// unchanged; an unknown tag also sets m_fileType to -1.
        /// </summary>
        public bool loadHeader(byte[] header)
        {
            m_header.Clear();

            string typeStr = System.Text.ASCIIEncoding.ASCII.GetString(header, 0, 4);

            if (typeStr == "_MF3")
            {
                if (header.Length < MIN_MF34_HEADER_SIZE)
                    return false;
                m_fileType = 3;
            }
            else if (typeStr == "_MF4")
            {
                if (header.Length < MIN_MF34_HEADER_SIZE)
                    return false;
                m_fileType = 4;
            }
            else if (typeStr == "_MF5")
            {
                if (header.Length < MIN_MF5_HEADER_SIZE)
                    return false;
                m_fileType = 5;
            }
            else
            {
                m_fileType = -1;
                return false;
            }
            // The bytes are copied, so later changes to the caller's array do not reach the stored
            // header.
            m_header.AddRange(header);
            return true;
        }

        public byte[] header()
        {
            return m_header.ToArray();
        }

        public int fileType()
        {
            return m_fileType;
        }

        /// <summary>
        /// Cuts str to maxlen characters, and returns shorter strings unchanged.
        /// </summary>
        string clipStringLen(string str, int maxlen)
        {
            string data = str;
            if (str.Length > maxlen)
                data = str.Substring(0, maxlen);
            return data;
        }

        /// <summary>
        /// Writes the title into bytes 122 to 153. The field is replaced only if encoding yields
        /// exactly 32 bytes, and RemoveRange followed by InsertRange keeps the header length
        /// unchanged. Characters outside ASCII are written as '?'.
        /// </summary>
        public void setTitle(string title)
        {
            string data = clipStringLen(title, MAX_TITLE_LEN);
            string data2 = data.PadRight(MAX_TITLE_LEN, '\0');
            byte[] asciibytes = System.Text.ASCIIEncoding.ASCII.GetBytes(data2);
            if (asciibytes.Length == MAX_TITLE_LEN)
            {
                m_header.RemoveRange(122, MAX_TITLE_LEN);
                m_header.InsertRange(122, asciibytes);
            }
        }

        /// <summary>
        /// Uses the same scheme for bytes 186 to 217.
        /// </summary>
        public void setAuthor(string author)
        {
            string data = clipStringLen(author, MAX_TITLE_LEN);
            string data2 = data.PadRight(MAX_TITLE_LEN, '\0');
            byte[] asciibytes = System.Text.ASCIIEncoding.ASCII.GetBytes(data2);
            if (asciibytes.Length == MAX_TITLE_LEN)
            {
                m_header.RemoveRange(186, MAX_TITLE_LEN);
                m_header.InsertRange(186, asciibytes);
            }
        }

        /// <summary>
        /// Uses the same scheme for bytes 218 to 249.
        /// </summary>
        public void setArtist(string artist)
        {
            string data = clipStringLen(artist, MAX_TITLE_LEN);
            string data2 = data.PadRight(MAX_TITLE_LEN, '\0');
            byte[] asciibytes = System.Text.ASCIIEncoding.ASCII.GetBytes(data2);
            if (asciibytes.Length == MAX_TITLE_LEN)
            {
                m_header.RemoveRange(218, MAX_TITLE_LEN);
                m_header.InsertRange(218, asciibytes);
            }
        }

        /// <summary>
        /// Uses the same scheme for bytes 250 to 281.
        /// </summary>
        public void setGenre(string genre)
        {
            string data = clipStringLen(genre, MAX_TITLE_LEN);
            string data2 = data.PadRight(MAX_TITLE_LEN, '\0');
            byte[] asciibytes = System.Text.ASCIIEncoding.ASCII.GetBytes(data2);
            if (asciibytes.Length == MAX_TITLE_LEN)
            {
                m_header.RemoveRange(250, MAX_TITLE_LEN);
                m_header.InsertRange(250, asciibytes);
            }
        }

        /// <summary>
        /// Stores a 32-bit little-endian value at bytes 4 to 7. For example, 0x12345678 is stored
        /// as 78 56 34 12.
        /// </summary>
        public  void  setSize(int size)
        {
            m_header[4] = (byte)(size);
            m_header[5] = (byte)(size >> 8);
            m_header[6] = (byte)(size >> 16);
            m_header[7] = (byte)(size >> 24);
        }

        /// <summary>
        /// Uses the same layout at bytes 12 to 15.
        /// </summary>
        public void setOrigSize(int origSize)
        {
            m_header[12] = (byte)(origSize);
            m_header[13] = (byte)(origSize >> 8);
            m_header[14] = (byte)(origSize >> 16);
            m_header[15] = (byte)(origSize >> 24);
        }

        /// <summary>
        /// ORs flag into byte 185. Bits that are already set are never cleared here.
        /// </summary>
        private void setFlag(byte flag)
        {
            byte val = m_header[185];
            val = (byte)(val | flag);
            m_header[185] = (byte)(val);
        }

        /// <summary>
        /// Stores a 16-bit little-endian value at bytes 38 and 39. For example, 300 becomes 44 then
        /// 1. Higher bits are dropped.
        /// </summary>
        public void setTempo(int tempo)
        {
            m_header[38] = (byte)tempo;
            m_header[39] = (byte)((tempo) >> 8);
        }

        /// <summary>
        /// Uses bytes 284 and 285 with the same layout. A negative value keeps its two low bytes,
        /// so -1 is stored as FF FF.
        /// </summary>
        public void setDeltaBpm(int deltaBpm)
        {
            m_header[284] = (byte)deltaBpm;
            m_header[285] = (byte)(deltaBpm >> 8);
        }

        /// <summary>
        /// Uses bytes 282 and 283 with the same layout.
        /// </summary>
        public void setDeltaKey(int deltaKey)
        {
            m_header[282] = (byte)deltaKey;
            m_header[283] = (byte)(deltaKey >> 8);
        }

        /// <summary>
        /// Each track has a 9-byte block starting at byte 286, so track 2 uses bytes 304 to 312.
        /// When flagPrgChgBank is set, 128 is added to the program and the bank; for example,
        /// program 5 is stored as 133.
        /// </summary>
        public void setTrackParameter(int track, MidiTrackParam parm)
        {
            int total_size = 9;
            int start_offs = 286 + total_size * track;

            m_header[start_offs] = parm.muteStatus;
            if (parm.flagPrgChgBank != 0)
            {
                m_header[start_offs + 1] = (byte)((parm.prgChg) + 128);
                m_header[start_offs + 2] = (byte)((parm.bank) + 128);
            }
            else
            {
                m_header[start_offs + 1] = (byte)(parm.prgChg);
                m_header[start_offs + 2] = (byte)(parm.bank);
            }

            // The casts keep only the low byte of each value.
            m_header[start_offs + 3] = (byte)parm.volume;
            m_header[start_offs + 4] = (byte)parm.pan;
            m_header[start_offs + 5] = (byte)parm.reverb;
            m_header[start_offs + 6] = (byte)parm.chorus;
            m_header[start_offs + 7] = parm.velocity;
            m_header[start_offs + 8] = (byte)parm.transpose;

        }

        public string getTitle()
        {
            string str = ASCIIEncoding.ASCII.GetString(m_header.ToArray(), 122, MAX_TITLE_LEN);
            // The '\0' padding written by the setters is removed before trimming.
            str =  str.TrimEnd('\0').Trim();
            return str;
        }
        /// <summary>
        /// Reads 31 bytes starting at byte 154, ending just before the flags byte at 185. Only
        /// whitespace is trimmed, so any '\0' padding stays in the result.
        /// </summary>
        public string getEditor()
        {
            string str = ASCIIEncoding.ASCII.GetString(m_header.ToArray(), 154, 31);
            str =  str.Trim();
            return str;
        }

        public string getAuthor()
        {
            string str = ASCIIEncoding.ASCII.GetString(m_header.ToArray(), 186, MAX_TITLE_LEN);
            str = str.TrimEnd('\0').Trim();
            return str;
        }
        string getArtist()
        {
            string str = ASCIIEncoding.ASCII.GetString(m_header.ToArray(), 218, MAX_TITLE_LEN);
            str = str.TrimEnd('\0').Trim();
            return str;
        }

        public string getGenre()
        {
            string str = ASCIIEncoding.ASCII.GetString(m_header.ToArray(), 250, MAX_TITLE_LEN);
            str = str.TrimEnd('\0').Trim();
            return str;
        }

        public byte getFlags()
        {
            byte val = m_header[185];
            return val;
        }

        /// <summary>
        /// Reads bytes 38 and 39 back as low + high * 256. For example, 44 and 1 give 300.
        /// </summary>
        public int getTempo()
        {
            
            int tempo = m_header[38];
            tempo += m_header[39] << 8;

            if (tempo <= 0)
                return 0;

            return tempo;
        }


    }
}
