/*
 * Keeps an ID3v2 tag as an editable byte list. loadHeader copies the tag from the start of a
 * file's bytes, or builds an empty version 2.3 header when there is none, and records where the
 * audio begins. Each setter removes its frame and inserts a fresh one right after the 10-byte
 * header; each getter searches for the frame and decodes its payload. Inserts, removals and
 * addBytes all adjust m_id3Size and rewrite the syncsafe size in header bytes 6 to 9, so the size
 * field follows the frames.
 */
namespace Rennoro {

    using System;
    using System.Collections.Generic;
    using System.Text;

    class Mp3RW {
        private const string ID3_FRAME_TITLE        = "TIT2";
        private const string ID3_FRAME_GENRE        = "TCON";
        private const string ID3_FRAME_ARTIST       = "TPE1";
        private const string ID3_FRAME_AUTHOR       = "TCOM";
        private const string ID3_FRAME_BPM          = "TBPM";
        private const string ID3_FRAME_KEY          = "TKEY";
        private const string ID3_FRAME_LENGTH       = "TLEN";
        private const string ID3_FRAME_COPYRIGHT    = "TCOP";
        
        /// <summary>
        /// Holds three raw bytes of edit parameters rather than text.
        /// </summary>
        private const string ID3_FRAME_RENNORO_EDIT  = "MEDT";


        /// <summary>
        /// Holds the tag only: the 10-byte header plus frames, with no audio bytes.
        /// </summary>
        private List<byte> m_header;
        /// <summary>
        /// Offset where frames begin and where every new frame is inserted; it is only ever set to
        /// 10, the header length.
        /// </summary>
        private int m_insertIdx;
        /// <summary>
        /// Tag size excluding the 10-byte header, the value stored in header bytes 6 to 9.
        /// </summary>
        private int m_id3Size;
        private int m_audioStartPos;

        public Mp3RW() {
            m_header = new List<byte>();
            m_insertIdx = 10;
            m_id3Size = 0;
            m_audioStartPos = 0;
        }

        /// <summary>
        /// Returns false when data is shorter than 10 bytes or the declared tag runs past its end.
        /// In both cases m_header is left empty.
        /// </summary>
        public bool loadHeader(byte[] data) {
            m_header.Clear();
            m_insertIdx = 10;

            if (data.Length < 10) {
                return false;
            }
            int id3Size = 0;

            // check magic number
            if (data[0] == (byte)'I' && data[1] == (byte)'D' && data[2] == (byte)'3') {
                //tag found
                id3Size = getId3TagSize(data);                

                // The whole tag is 10 header bytes plus id3Size, so data must hold at least that
                // many bytes.
                if (id3Size + 10 > data.Length) {
                    // if tag size is greater than size of loaded data
                    // must be an error
                    return false;
                }

                // Example: id3Size 257 in 4096 bytes of data gives a 267-byte tag, an audio start
                // of 267, and removes the 3829 bytes after it.
                m_header.AddRange(data);
                m_audioStartPos = id3Size + 10;
                int count = data.Length - m_audioStartPos;
                m_header.RemoveRange(m_audioStartPos, count);

            } else {
                // no id3 tag found
                id3Size = 0;

                // create a small 10bytes id3 tag
                m_header.Add((byte)'I');
                m_header.Add((byte)'D');
                m_header.Add((byte)'3');
                m_header.Add((byte)0x3);
                m_header.Add((byte)0x0);
                m_header.Add((byte)0x0);
                m_header.Add((byte)0x0);
                m_header.Add((byte)0x0);
                m_header.Add((byte)0x0);
                m_header.Add((byte)0x0);
                // The ten bytes just added are "ID3", version bytes 3 and 0, a zero flags byte and
                // a zero size. With no tag present, the data counts as audio from offset 0.
                m_audioStartPos = 0;

            }
            
            m_id3Size = id3Size;

            return true;
        }


        public byte[] stream() { 
            return m_header.ToArray();
        }

        /// <summary>
        /// Reads the syncsafe size from bytes 6 to 9, seven bits per byte, most significant first:
        /// bytes 00 00 02 01 give (2 &lt;&lt; 7) + 1 = 257. A byte above 0x80 makes it return 0.
        /// </summary>
        private int getId3TagSize(byte[] data) {
            int size = 0;
            byte d;
            
            for (int i = 0; i < 4; ++i) {
                d = data[6 + i];

                if (d > 0x80) {
                    return 0;
                }

                size += d << (7*(3-i));
            }

            return size;
        }

        /// <summary>
        /// Reads the big-endian 32-bit size at start+4 to start+7; this size excludes the 10-byte
        /// frame header. Returns -1 when fewer than 10 bytes remain from start.
        /// </summary>
        private int getSingleFrameLength(int start) {
            int len = 0;

            if (start < 0 || (long)start + 10 > m_header.Count) {
                return -1;
            }

            len = m_header[start+4] << 24;
            len += m_header[start+5] << 16;
            len += m_header[start+6] << 8;
            len += m_header[start+7];

            return len;
        }

        /// <summary>
        /// The long cast keeps position + 10 + frameLen from overflowing before it is compared with
        /// the list length.
        /// </summary>
        private bool isFrameInHeader(int position, int frameLen) {
            return frameLen >= 0 && (long)position + 10 + frameLen <= m_header.Count;
        }

        /// <summary>
        /// Inverse of getId3TagSize: 257 becomes 00 00 02 01, each byte masked to 7 bits. The
        /// header must already be in m_header, because bytes 6 to 9 are overwritten.
        /// </summary>
        private void updateId3TagSize() {
            int size = 0;
            byte d;

            size = m_id3Size;

            for (int i = 0; i < 4; ++i) {
                d = (byte)(size >> (7*(3-i)));
                d &= 0x7F;
                m_header[6 + i] = d;
            }
        }

        /// <summary>
        /// The appended bytes count toward the tag size, so they become part of the tag after the
        /// existing frames.
        /// </summary>
        public void addBytes(byte[] b) {
            m_header.AddRange(b);
            m_id3Size += b.Length;
            updateId3TagSize();
        }

        public int getAudioDataStartPos() {
            return m_audioStartPos;
        }

        /// <summary>
        /// On a mismatch after a partial match, position steps back so scanning resumes one byte
        /// past where that partial match began. On success, position is the first byte of the
        /// match: "TIT2" that begins at 20 completes at 23, and position becomes 20.
        /// </summary>
        private bool findInBuffer(byte[] buffer, byte[] sequence, int start, out int position) {
            int c = 0;
            position = start;

            while (position < buffer.Length) {
                byte b = buffer[position];

                if (b == sequence[c]) {
                    // match
                    if (c == (sequence.Length - 1)) {
                        // found!
                        if (position >= (sequence.Length - 1)) {
                            position = position - (sequence.Length - 1);
                        }
                        return true;
                    }
                    ++c;
                } else {
                    if (c != 0) {
                        position = position - c;
                        c = 0;
                    }
                }

                position = position + 1;
            }
            
            return false;
        }

        /*
         * eat one id3 frame
         * 
         * Return
         *      number of bytes were removed
         * */
        private int removeId3Frame(string sign) {
            int position;
            byte[] signArr = Encoding.ASCII.GetBytes(sign);
            bool found = findInBuffer(m_header.ToArray(), signArr, m_insertIdx, out position);

            if (!found) {
                // id3 frame not found
                return 0;
            }

            // A match at or past the tag's end, 10 + m_id3Size, is not treated as a frame.
            if (position >= (m_insertIdx + m_id3Size)) {
                // id3 frame not found - result found in wrong place
                return 0;
            }

            int frameLen = getSingleFrameLength(position);

            if (!isFrameInHeader(position, frameLen)) {
                // malformed id3 frame
                return 0;
            }

            // Adding the header makes the whole frame come out, and the tag size shrinks by the
            // same amount: a size field of 3 removes 13 bytes.
            frameLen += 10;

            m_header.RemoveRange(position, frameLen);
            m_id3Size -= frameLen;
            updateId3TagSize();

            return frameLen;
        }

        /*
         * Insert a new id3 frame
         * 
         * Return
         *      number of bytes were added
         * */
        private int insertId3Frame(byte[] data, string sign, int offset) {
            // An offset past the list's end or an empty payload inserts nothing. An empty string
            // passed to a setter therefore only removes the old frame.
            if (m_header.Count < offset) {
                return 0;
            }

            if (data.Length == 0) {
                return 0;
            }

            byte[] signArr = Encoding.ASCII.GetBytes(sign);
            List<byte> frame = new List<byte>();
            int l;

            // The frame is the 4-byte ID, a big-endian size of payload + 1, two zero flag bytes,
            // then a zero text-encoding byte before the payload. For example, "Hi" gives size 3
            // and a 13-byte frame.
            frame.AddRange(signArr);
            l = (data.Length +1);
            frame.Add((byte)(l >> 24));
            frame.Add((byte)(l >> 16));
            frame.Add((byte)(l >> 8));
            frame.Add((byte)l);
            frame.Add((byte)0);
            frame.Add((byte)0);
            frame.Add((byte)0);
            frame.AddRange(data);

            // Inserting at m_insertIdx places the new frame first, ahead of the frames already in
            // the tag.
            m_header.InsertRange(offset, frame.ToArray());

            int len = frame.Count;
            m_id3Size += len;            
            updateId3TagSize();            
            
            return len;
        }

        /// <summary>
        /// A null title leaves the tag unchanged; otherwise any TIT2 frame is replaced. setKey,
        /// setGenre, setArtist and setAuthor follow the same pattern, and Encoding.ASCII writes
        /// non-ASCII characters as '?'.
        /// </summary>
        public void setTitle(string title) {
            if (title == null) {
                return;
            }
            
            removeId3Frame(ID3_FRAME_TITLE);

            byte[] d = Encoding.ASCII.GetBytes(title);
            insertId3Frame(d, ID3_FRAME_TITLE, m_insertIdx);
        }


        public byte[] getId3Bytes() {
            return m_header.ToArray();
        }

        public void setKey(string key) {
            if (key == null) {
                return;
            }

            removeId3Frame(ID3_FRAME_KEY);            

            byte[] d = Encoding.ASCII.GetBytes(key);
            insertId3Frame(d, ID3_FRAME_KEY, m_insertIdx);
        }

        public void setGenre(string genre) {
            if (genre == null) {
                return;
            }

            removeId3Frame(ID3_FRAME_GENRE);            

            byte[] d = Encoding.ASCII.GetBytes(genre);
            insertId3Frame(d, ID3_FRAME_GENRE, m_insertIdx);
        }

        public void setArtist(string artist) {
            if (artist == null) {
                return;
            }

            removeId3Frame(ID3_FRAME_ARTIST);

            byte[] d = Encoding.ASCII.GetBytes(artist);
            insertId3Frame(d, ID3_FRAME_ARTIST, m_insertIdx);
        }

        public void setAuthor(string author) {
            if (author == null) {
                return;
            }

            removeId3Frame(ID3_FRAME_AUTHOR);

            byte[] d = Encoding.ASCII.GetBytes(author);
            insertId3Frame(d, ID3_FRAME_AUTHOR, m_insertIdx);
        }

        /// <summary>
        /// The removal comes first, so 0 or a negative length only clears the frame. Other values
        /// are stored times 1000 as decimal text: 215 becomes "215000".
        /// </summary>
        public void setLength(int length) {
            removeId3Frame(ID3_FRAME_LENGTH);
            
            if (length <= 0) {
                return;
            }
            
            string len = String.Format("{0}", length*1000);

            byte[] d = Encoding.ASCII.GetBytes(len);
            insertId3Frame(d, ID3_FRAME_LENGTH, m_insertIdx);
        }

        /// <summary>
        /// Same scheme as setLength: 120 is stored as "120000".
        /// </summary>
        public void setUserBpm(int userBpm) {
            removeId3Frame(ID3_FRAME_BPM);

            if (userBpm <= 0) {
                return;
            }

            string bpm = String.Format("{0}", userBpm * 1000);

            byte[] d = Encoding.ASCII.GetBytes(bpm);
            insertId3Frame(d, ID3_FRAME_BPM, m_insertIdx);
        }

        /// <summary>
        /// The payload is the two deltas as two's-complement bytes (-2 becomes 0xFE) followed by
        /// 0x55 or 0x00. The frame's size field is 4, for 14 bytes in all.
        /// </summary>
        public void setRennoroEditParam(sbyte deltaBpm, sbyte deltaKey, bool voiceCanc) {
            removeId3Frame(ID3_FRAME_RENNORO_EDIT);

            byte[] b = new byte[3];
            b[0] = (byte)deltaBpm;
            b[1] = (byte)deltaKey;
            b[2] = (byte)(voiceCanc ? 0x55 : 0x00);
            
            insertId3Frame(b, ID3_FRAME_RENNORO_EDIT, m_insertIdx);
        }

        /// <summary>
        /// Returns "" when no frame matches or its size field is below 1. The text starts at
        /// position + 11, after the frame header and the encoding byte, runs frameLen - 1 bytes,
        /// and is trimmed of surrounding whitespace.
        /// </summary>
        private string extractId3Frame(string sign) {
            int position;
            byte[] signArr = Encoding.ASCII.GetBytes(sign);
            bool found = findInBuffer(m_header.ToArray(), signArr, m_insertIdx, out position);

            if (!found) {
                // id3 frame not found
                return "";
            }

            int frameLen = getSingleFrameLength(position);

            if (frameLen < 1 || !isFrameInHeader(position, frameLen)) {
                // malformed id3 frame
                return "";
            }
            
            string extract = Encoding.ASCII.GetString(m_header.GetRange(position + 11, frameLen-1).ToArray(), 0, frameLen-1);
            extract = extract.Trim();
            
            return extract;
        }

        /// <summary>
        /// Same lookup as extractId3Frame, but returns the raw payload, or null instead of "".
        /// </summary>
        private byte[] extractId3FrameData(string sign) {
            int position;
            byte[] signArr = Encoding.ASCII.GetBytes(sign);
            bool found = findInBuffer(m_header.ToArray(), signArr, m_insertIdx, out position);

            if (!found) {
                // id3 frame not found
                return null;
            }

            int frameLen = getSingleFrameLength(position);

            if (frameLen < 1 || !isFrameInHeader(position, frameLen)) {
                // malformed id3 frame
                return null;
            }

            byte[] extract = m_header.GetRange(position + 11, frameLen - 1).ToArray();

            return extract;
        }

        public string getTitle() {
            string title = extractId3Frame(ID3_FRAME_TITLE);
            return title;
        }

        public string getKey() {
            string key = extractId3Frame(ID3_FRAME_KEY);
            return key;
        }

        public string getGenre() {
            string genre = extractId3Frame(ID3_FRAME_GENRE);
            return genre;
        }

        public string getArtist() {
            string artist = extractId3Frame(ID3_FRAME_ARTIST);
            return artist;
        }

        public string getAuthor() {
            string author = extractId3Frame(ID3_FRAME_AUTHOR);
            return author;
        }

        /// <summary>
        /// Missing, empty or non-numeric text ends as 0. Otherwise the stored value is
        /// integer-divided by 1000, so "215000" gives 215.
        /// </summary>
        public int getLength() {
            int length = 0;
            string value = extractId3Frame(ID3_FRAME_LENGTH);

            try {
                length = Convert.ToInt32(value, 10);
                length /= 1000;
            } catch  {
                length = 0;
            }

            return length;
        }

        public int getUserBpm() {
            int bpm = 0;
            string value = extractId3Frame(ID3_FRAME_BPM);

            try {
                bpm = Convert.ToInt32(value, 10);
                bpm /= 1000;
            } catch {
                bpm = 0;
            }

            return bpm;
        }

        /// <summary>
        /// Falls back to zero deltas and voice cancel off when the frame is missing or shorter than
        /// 3 bytes. Any non-zero third byte reads as voice cancel on, not only 0x55.
        /// </summary>
        public Mp3EditParam getRennoroEditParam() {
            byte[] data = extractId3FrameData(ID3_FRAME_RENNORO_EDIT);
            Mp3EditParam param = new Mp3EditParam();

            param.deltaBpm = 0;
            param.deltaKey = 0;
            param.voiceCancel = false;

            if (data != null && data.Length >= 3) {
                param.deltaBpm =  (sbyte)data[0];
                param.deltaKey = (sbyte)data[1];
                param.voiceCancel = (data[2] != 0) ? true : false;
            }

            return param;
        }
    }
}
