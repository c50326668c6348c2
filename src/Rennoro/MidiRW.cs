/*
 * Edits a Standard MIDI File held in memory, working only on the first track chunk. It reads and
 * rewrites text meta events and custom SysEx events at the track's start, and keeps the chunk's
 * length field in step with every byte added or removed. loadHeader must succeed first, because it
 * copies the file into m_data and sets m_trackSizeIdx, m_insertIdx and m_trackSize, the shared
 * state that every search, insert and removal relies on. Setters delete any earlier copy of an
 * event and insert the new one, either where the old one was or at m_insertIdx; getters search
 * forward from m_insertIdx and decode the first match. Default controller and program-change
 * events are queued in a separate buffer between resetMissingControl and AddMissingController,
 * which writes them into the track, and stream then returns the edited bytes.
 */
using System;
using System.Text;
using System.Collections.Generic;


namespace Rennoro {
    class MidiRW {
        /// <summary>
        /// Identifier written right after the SysEx length byte of every custom event; together
        /// with the sub-command byte that follows it, it forms the signature indexOfMiderioSysEx
        /// searches for.
        /// </summary>
        byte[] miderioSysExID = { 0x00, 0x20, 0x24, 0x00}; // 4byte
        /// <summary>
        /// Sub-command bytes placed after the four identifier bytes to select the payload that
        /// follows; setTrackParameter also appends the track number so each track's event has its
        /// own signature.
        /// </summary>
        const byte MIDERIO_SYSEX_TRACK_PARAM = 0x1F;
        const byte MIDERIO_SYSEX_DELTA_BPM = 0x2F;
        const byte MIDERIO_SYSEX_DELTA_KEY = 0x3F;
        const byte MIDERIO_SYSEX_DELAY_EFFECT = 0x4F;
        const byte MIDERIO_SYSEX_REVERB_EFFECT = 0x5F;

        /// <summary>
        /// Subtype byte stored as the first data byte of a 0x4B meta event, so several text fields
        /// share one meta type; this byte is counted in the event's length byte.
        /// </summary>
        enum MideRioMetaTypeEnum {
          GENRE = 0x01,
          ARTIST = 0x02,
          AUTHOR = 0x03,
          LENGTH = 0x04,
          USER_BPM = 0x05,
          MARKER = 0x06
        }

        /// <summary>
        /// Meta type byte for all custom text fields; these events are recognised by the three
        /// bytes 00 FF 4B at zero delta time.
        /// </summary>
        const byte MIDERIO_RESERVED_METAEVENT = 0x4B;

        /// <summary>
        /// Standard meta event types, written and read as 00 FF type length data with no subtype
        /// byte.
        /// </summary>
        const byte STD_META_COPYRIGHT = 0x02;
        const byte STD_META_TITLE = 0x03;
        const byte STD_META_KEY = 0x59;

        /// <summary>
        /// Controller numbers used as the first data byte of a control-change message; the binary
        /// literals are 93 for Chorus and 91 for Reverb.
        /// </summary>
        enum MidiControls {
          Volume = 0x7,
          Expression = 0xb,
          Pan = 0xa,
          Chorus = 0b1011101,
          Reverb = 0b1011011,
          Bank = 0x00
        }

        MidiEditor midiEditor;
        /// <summary>
        /// The whole file as a mutable byte list, null until loadHeader succeeds; every edit
        /// inserts into or removes from it in place.
        /// </summary>
        List<byte> m_data;
        int m_midiType;
        int m_numTracks;
        /// <summary>
        /// Length of the first track chunk's data as stored in its header; bytes from m_insertIdx
        /// up to m_insertIdx + m_trackSize belong to that track, and searches stop at this bound.
        /// Any insert or removal must change it and then call updateTrackSize.
        /// </summary>
        int m_trackSize;
        /// <summary>
        /// Index of the four-byte big-endian length field after "MTrk"; it lies before every edited
        /// position, so insertions and removals never shift it.
        /// </summary>
        int m_trackSizeIdx;
        /// <summary>
        /// Index of the first event byte of the first track, where searches start and where new
        /// events go when no earlier copy exists.
        /// </summary>
        int m_insertIdx;
        /// <summary>
        /// Queue of default events built per track, null until resetMissingControl allocates it;
        /// posTrackMissingEvents counts the bytes filled.
        /// </summary>
        byte[] trackMissingEvents;
        int posTrackMissingEvents;
        /// <summary>
        /// 125 text bytes plus the subtype byte give a custom meta length of 126, below 128, so the
        /// length always fits the single byte the insert methods write.
        /// </summary>
        const int MAX_STRING_LEN = 125;

        public MidiRW() {
            m_data = null;
            // -1 marks that no file has been loaded yet.
            m_midiType = -1;

            m_numTracks = 0;
            m_trackSize = 0;
            m_trackSizeIdx = 0;
            m_insertIdx = 0;
        }

        /// <summary>
        /// Returns the string unchanged when it has at most MAX_STRING_LEN characters, and
        /// otherwise its first 125; a null argument throws at str.Length.
        /// </summary>
        string clipStringLen(string str) {
            string ret = str;

            if (str.Length > MAX_STRING_LEN) {
                ret = str.Substring(0, MAX_STRING_LEN);
            }
            return ret;
        }

        /// <summary>
        /// Forward search for sequence in buffer beginning at start. On success position is the
        /// index of the first matched byte; on failure it is buffer.Length, or start if start is
        /// already past the end. Example: searching 4D 54 in 00 4D 4D 54 from 0 begins a partial
        /// match at 1 that fails at 2, rewinds, matches 2..3 and returns position 2.
        /// </summary>
        bool findInBuffer(byte[] buffer, byte[] sequence, int start, out int position) {
            int sequenceIdx;

            int bufIdx = start;
            sequenceIdx = 0;
            while (bufIdx < buffer.Length) {
                byte c = buffer[bufIdx];
                if (c == sequence[sequenceIdx]) {
                    // bufIdx sits on the last matched byte, so stepping back Length - 1 reaches
                    // the match's first byte.
                    if (sequenceIdx == (sequence.Length - 1)) {
                        //found sequence
                        if (bufIdx >= (sequence.Length - 1)) {
                            bufIdx -= (sequence.Length - 1);
                        }
                        position = bufIdx;
                        return true;
                    }

                    sequenceIdx++;
                }
                else  {
                    // A mismatch after a partial match rewinds bufIdx to that match's first byte,
                    // and the increment below resumes one byte later, so overlapping candidates
                    // are not skipped.
                    if (sequenceIdx != 0) {
                        bufIdx -= sequenceIdx;
                        sequenceIdx = 0;
                    }
                }

                bufIdx++;
            }
            position = bufIdx;
            return false;
        }

        public void setMidiEditor(MidiEditor m) {
            midiEditor = m;
        }


        /// <summary>
        /// Accepts only format 0 or 1 data that contains both "MThd" and "MTrk", then caches the
        /// first track chunk's position and size. The format and track count are read as big-endian
        /// words at fixed offsets 8 and 10, which assumes the header begins at byte 0. Returns
        /// false on null or rejected input, before any field is changed.
        /// </summary>
        public bool loadHeader(byte[] data) {

            int idxTrackStart;

            if (data == null) {
                return false;
            }

            //reserved label for a track start
            byte[] trackLabel = Encoding.ASCII.GetBytes("MTrk");
            bool findTrack = findInBuffer(data, trackLabel, 0, out idxTrackStart);

            int typeNumber = (data[8] << 8) + data[9];

            byte[] mlabel = Encoding.ASCII.GetBytes("MThd");
            int p;
            bool s = findInBuffer(data, mlabel, 0, out p);
            // && binds tighter than ||, so the type test reads as "neither 0 nor 1".
            if ((s==false) || (findTrack == false) || (typeNumber != 1) && (typeNumber != 0)) {
                return false;
            }

            // The list is a copy, so later edits leave the caller's array as it was.
            m_data = new List<byte>(data);
            m_midiType = typeNumber;

            m_numTracks = (m_data[10] << 8);
            m_numTracks += m_data[11];

            // Big-endian 32-bit chunk length taken from the four bytes after "MTrk". Example: a
            // standard 14-byte header at byte 0 puts "MTrk" at 14, the length at 18..21 and the
            // first event at 22.
            m_trackSize = m_data[idxTrackStart + 4] << 24;
            m_trackSize += ((m_data[idxTrackStart + 5]) << 16);
            m_trackSize += (m_data[idxTrackStart + 6]) << 8;
            m_trackSize += ((m_data[idxTrackStart + 7]));

            m_trackSizeIdx = idxTrackStart + 4; //trackSize is placed next, idoneial to update quickly

            m_insertIdx = idxTrackStart + 8; //insert next my events

            return true;
        }

        /// <summary>
        /// Returns a fresh array of the current bytes; m_data is null before a successful
        /// loadHeader, so this call must come after it.
        /// </summary>
        public byte[] stream() {
            return m_data.ToArray();
        }

//---------------------------
        void updateTrackSize() {
            byte[] tsize = new byte[4];

            tsize[0] = (byte) (m_trackSize >> 24);
            tsize[1] = (byte) (m_trackSize >> 16);
            tsize[2] = (byte) (m_trackSize >> 8);
            tsize[3] = (byte) (m_trackSize);

            m_data.RemoveRange((int)m_trackSizeIdx, 4);
            m_data.InsertRange(m_trackSizeIdx, tsize);
        }

        /// <summary>
        /// Deletes custom text meta events of subtype mType from the first track and returns the
        /// total bytes removed. A candidate must begin with 00 FF 4B, so only events at zero delta
        /// time are found, and the loop stops at the first match past the track's end. Event size
        /// is the length byte plus 4 for the delta, FF, type and length bytes, so a length of 6
        /// removes 10 bytes.
        /// </summary>
        int removeHeadMetaevent(MideRioMetaTypeEnum mType, bool firstOnly) {
            var lbuf = new List<byte>();
            lbuf.Add(0x00);
            lbuf.Add(0xff);
            lbuf.Add(MIDERIO_RESERVED_METAEVENT);

            int posStart = m_insertIdx;
            int len = 0;
            int matched = 0;
           
            // The search works on a new array each pass because removals change m_data.
            while(findInBuffer(m_data.ToArray(), lbuf.ToArray(), posStart, out matched)) {

                posStart = matched;

                if (posStart >= (m_insertIdx+m_trackSize)) {//overflowed my metaevents miderioSysEx - ignore it, NOT OUR TRACK
                    break;
                }
                //check event is real ML
                var x = m_data[matched + 4];
                if ( x == (byte)mType) {
                    var nidx = m_data[matched+3];
                    // A zero length byte leaves no room for a subtype, so this candidate is
                    // skipped one byte on.
                    if (nidx <= 0)  { // should NEVER happen
                            posStart++;
                        continue;
                    } 

                    int mEventLen = m_data[matched+3] + 4;
                    m_data.RemoveRange(matched, mEventLen);
                    len += mEventLen;

                    m_trackSize -= mEventLen;
                    updateTrackSize();

                    // When firstOnly is false the search continues from the same index, since the
                    // bytes after the removed event have moved into it.
                    if (firstOnly) {
                        break;
                    }
                    //position unchanged
                    continue;
                }
                posStart++;
            }
            return (len);
        }

        /// <summary>
        /// Performs the same deletion for standard meta events of the given type, matched as 00 FF
        /// type at zero delta time. Events whose length byte is 0 are left in place and skipped,
        /// and the sum of removed bytes is returned.
        /// </summary>
        int removeHeadMetaevent(byte type, bool firstOnly) {
            var lbuf = new byte[3];
            lbuf[0] = 0x00;
            lbuf[1] = 0xff;
            lbuf[2] = type;

            int pos = m_insertIdx;
            int len = 0;
            int matched = 0;

            while (findInBuffer(m_data.ToArray(), lbuf, pos, out matched)) {
                pos = matched;
                if (pos >= (m_insertIdx + m_trackSize)) {//overflowed my metaevents miderioSysEx - ignore it, NOT OUR TRACK
                    break;
                }
                if (m_data[matched + 3] > 0) {//definitly metaevent
                    int mEventLen = m_data[matched + 3] + 4;
                    m_data.RemoveRange(matched, mEventLen);
                    len += mEventLen;

                    m_trackSize -= mEventLen;
                    updateTrackSize();

                    if (firstOnly) {
                        break;
                    }
                    //position unchanged
                    continue;
                }
                pos++;
            }
            return (len);
        }

        /// <summary>
        /// Builds 00 FF 4B, a length byte counting the subtype plus the data, the subtype and then
        /// the data; inserts it at offset and grows the track size. Returns the bytes inserted, or
        /// 0 with no change when offset is past the end of m_data. Example: GENRE "Rock" gives 00
        /// FF 4B 05 01 52 6F 63 6B, 9 bytes.
        /// </summary>
        int insertMetaevent(byte[] data, MideRioMetaTypeEnum mType, int offset) {
            if (m_data.Count < offset) {
                return 0; //error
            }

            var sData = new List<byte>();
            sData.Add(0x00);
            sData.Add(0xff);
            sData.Add(MIDERIO_RESERVED_METAEVENT);
            // This is a single-byte length; clipStringLen in every caller keeps it below 128.
            sData.Add((byte)(data.Length + 1));
            sData.Add((byte)mType);
            sData.AddRange(data);

            m_data.InsertRange((int)offset, sData);

            int lengthInserted = sData.Count;
            m_trackSize += lengthInserted;

            updateTrackSize();

            return (lengthInserted);
        }

        /// <summary>
        /// Uses the standard form 00 FF type length data with no subtype byte, so the length byte
        /// equals data.Length; otherwise it works like the overload above.
        /// </summary>
        int insertMetaevent(byte[] data, byte type, int offset) {
            if (m_data.Count < offset) {
                return 0; //error
            }

            var sData = new List<byte>();
            sData.Add(0x00);
            sData.Add(0xff);
            sData.Add(type);
            sData.Add((byte)(data.Length));
            sData.AddRange(data);

            m_data.InsertRange(offset, sData);

            int lengthInserted = sData.Count;
            m_trackSize += lengthInserted;

            updateTrackSize();

            return (lengthInserted);
        }


        /// <summary>
        /// Removes every zero-delta meta event of type 03 in the first track, then inserts one
        /// holding the clipped title at the track's start. Encoding.ASCII writes at most one byte
        /// per character, turning non-ASCII characters into '?'.
        /// </summary>
        public void setTitle(string title) {

            removeHeadMetaevent(STD_META_TITLE, false);

            string t = clipStringLen(title);
            byte[] tBytes = Encoding.ASCII.GetBytes(t);

            insertMetaevent(tBytes, STD_META_TITLE, m_insertIdx);
        }

        public void setKey(string key) {

            if (key.Length == 0) return;
        }

        /// <summary>
        /// Replaces the custom GENRE text field. ARTIST, AUTHOR and the two numeric setters below
        /// follow the same remove-then-insert-at-start pattern, each with its own subtype.
        /// </summary>
        public void setGenre(string genre) {
            removeHeadMetaevent(MideRioMetaTypeEnum.GENRE, false);

            string v = clipStringLen(genre);
            byte[] vBytes = Encoding.ASCII.GetBytes(v);

            insertMetaevent(vBytes, MideRioMetaTypeEnum.GENRE, m_insertIdx);
        }

        public void setArtist(string artist) {
            removeHeadMetaevent(MideRioMetaTypeEnum.ARTIST, false);

            string v = clipStringLen(artist);
            byte[] vBytes = Encoding.ASCII.GetBytes(v);

            insertMetaevent(vBytes, MideRioMetaTypeEnum.ARTIST, m_insertIdx);
        }

        public void setAuthor(string author) {
            removeHeadMetaevent(MideRioMetaTypeEnum.AUTHOR, false);

            string v = clipStringLen(author);
            byte[] vBytes = Encoding.ASCII.GetBytes(v);

            insertMetaevent(vBytes, MideRioMetaTypeEnum.AUTHOR, m_insertIdx);

        }

        /// <summary>
        /// Stores the number as decimal ASCII text, so 215 becomes the three bytes "215"; getLength
        /// parses it back.
        /// </summary>
        public void setLength(int length) {
            removeHeadMetaevent(MideRioMetaTypeEnum.LENGTH, false);

            string v = clipStringLen(length.ToString());
            byte[] vBytes = Encoding.ASCII.GetBytes(v);

            insertMetaevent(vBytes, MideRioMetaTypeEnum.LENGTH, m_insertIdx);

        }

        public void setUserBpm(int userBpm) {
            removeHeadMetaevent(MideRioMetaTypeEnum.USER_BPM, false);

            string v = clipStringLen(userBpm.ToString());
            byte[] vBytes = Encoding.ASCII.GetBytes(v);

            insertMetaevent(vBytes, MideRioMetaTypeEnum.USER_BPM, m_insertIdx);
        }

        /// <summary>
        /// Finds the first custom meta event of subtype mType at or after offset and returns the
        /// index of its FF byte, or -1 if there is none. The search covers the rest of the file,
        /// not only the first track, and matches FF 4B without needing a zero delta before it. From
        /// the returned index, +2 is the length byte and +3 the subtype.
        /// </summary>
        int indexOfMiderioMetaevent(byte[] buf, int offset ,MideRioMetaTypeEnum mType) {
            //find reserved metaevents only
            byte[] sign = new byte[2];
            sign[0] = 0xff;
            sign[1] = MIDERIO_RESERVED_METAEVENT;
            
            int pos;
            while (findInBuffer(m_data.ToArray(), sign, offset, out pos)) {

                if (pos >= 0 && buf[pos + 3] == (byte)mType) {
                    return (pos);
                }
                // Each miss moves offset one byte past its previous value, so the same match is
                // found again until offset passes it and the next one is reached.
                offset ++;
            }
            return (-1);
        }

        /// <summary>
        /// Reads the text of the first custom meta event of subtype mType. The length byte minus
        /// one for the subtype gives the data size, and the data starts four bytes past FF, so a
        /// length of 05 yields 4 characters. Surrounding whitespace is trimmed, and "" means not
        /// found.
        /// </summary>
        string extractMetaevent(MideRioMetaTypeEnum mType) {
            var metapos = indexOfMiderioMetaevent(m_data.ToArray(), m_insertIdx, mType);
            if (metapos >= 0) {

                int mEventSize = (byte)m_data[metapos+2] - 1;

                var bytes = (m_data.GetRange(metapos + 4, mEventSize)).ToArray();
                string r =  Encoding.ASCII.GetString(bytes, 0, mEventSize);
                r = r.Trim();
                return (r);

            }
            return ("");
        }

        /// <summary>
        /// Reads the first FF type pair found from m_insertIdx onward, taking the next byte as the
        /// data length and the bytes after it as ASCII text. No subtype, delta or track-end check
        /// is made, so any later occurrence of those two bytes counts.
        /// </summary>
        string extractMetaevent(byte type) {
            //find reserved metaevents only
            var sign = new byte[2];
            sign[0] = 0xff;
            sign[1] = type;

            int pos;
            bool found = findInBuffer(m_data.ToArray(), sign, m_insertIdx, out pos);
            if (found) {
                int mEventSize = m_data[pos + 2];

                var bytes = (m_data.GetRange(pos + 3, mEventSize)).ToArray();
                string r = Encoding.ASCII.GetString(bytes, 0, mEventSize);
                r = r.Trim();
                return (r);

            }
            return ("");
        }

        public string getTitle() {
            string r = extractMetaevent(STD_META_TITLE);
            return (r);
        }

        public string getKey() {
            return ("");
        }

        public string getGenre() {

            string r = extractMetaevent(MideRioMetaTypeEnum.GENRE);
            return (r);
        }

        public string getArtist() {
            string r = extractMetaevent(MideRioMetaTypeEnum.ARTIST);
            return (r);
        }

        public string getAuthor() {
            string r = extractMetaevent(MideRioMetaTypeEnum.AUTHOR);
            return (r);
        }

        /// <summary>
        /// Parses the stored decimal text; a missing field (empty string) or non-numeric text makes
        /// Convert.ToInt32 throw, and that is caught and returned as 0.
        /// </summary>
        public int getLength() {
            int result = 0;
            string r = extractMetaevent(MideRioMetaTypeEnum.LENGTH);
            try {
                result = Convert.ToInt32(r, 10);
            } catch {
                result = 0;
            }
            return (result);
        }

        /// <summary>
        /// Parses the USER_BPM field the same way getLength does.
        /// </summary>
        public int userBpm() {
            int result = 0;
            string r = extractMetaevent(MideRioMetaTypeEnum.USER_BPM);
            try {
                result = Convert.ToInt32(r, 10);
            } catch {
                result = 0;
            }
            return (result);
        }

        /// <summary>
        /// Builds a 30-byte SysEx: delta 0, F0, a length of 27 covering bytes 3 through the F7 at
        /// 29, the identifier, the sub-command, the track and the parameters. Signed values are
        /// split into two bytes, with a positive value in the first and the magnitude of a negative
        /// one in the second: volume -10 gives 00 0A and +10 gives 0A 00. changed becomes true only
        /// when flagPrgChgBank, volume, pan, reverb or chorus is nonzero.
        /// </summary>
        byte[] createTrackParamEvent(byte track, MidiTrackParam editParam, ref bool changed) {  
                var dataTrackEvent = new byte[6+1+23];

                changed = false;

                dataTrackEvent[0] = 0x00; //delata
                dataTrackEvent[1] = 0xf0;//sysex is standard
                dataTrackEvent[2] = (byte)(dataTrackEvent.Length - 3); //length
                dataTrackEvent[3] = miderioSysExID[0];
                dataTrackEvent[4] = miderioSysExID[1];
                dataTrackEvent[5] = miderioSysExID[2];
                dataTrackEvent[6] = miderioSysExID[3]; //Live sysex ID

                dataTrackEvent[7] = MIDERIO_SYSEX_TRACK_PARAM; //sub-command live6 ID
                dataTrackEvent[8] =  track;

                dataTrackEvent[9] = editParam.muteStatus; //0 - mute 0 - ON

                dataTrackEvent[10] = editParam.prgChg;
                dataTrackEvent[11] = editParam.bank;

                // Stored out of positional order at index 25; indexes 24 and 26 are filled further
                // down.
                dataTrackEvent[25] = editParam.flagPrgChgBank;
                if (editParam.flagPrgChgBank != 0) {
                  changed = true;
                }

				int v;
				v = editParam.volume;
				if (v != 0) {
				  changed = true;
				}
                if (v < 0) {
                    dataTrackEvent[12] = (byte)(0); //int - (additive) 0-127
                    dataTrackEvent[13] = (byte)(-v);
                }
                else {
                    // The byte cast keeps only the low eight bits, so magnitudes above 255 wrap;
                    // 300 becomes 44.
                    dataTrackEvent[12] = (byte)v;
                    dataTrackEvent[13] = (byte)0;
                }
				v = editParam.pan;
				if (v != 0) {
				  changed = true;
				}
                if (v < 0) {
                    dataTrackEvent[14] = (byte)(0); //int - (additive) 0-127
                    dataTrackEvent[15] = (byte)(-v);
                }
                else {
                    dataTrackEvent[14] = (byte)v;
                    dataTrackEvent[15] = 0;
                }

				v = editParam.reverb;
				if (v != 0) {
				  changed = true;
				}
                if (v < 0) 
                {
                    dataTrackEvent[16] = (byte)(0); //int - (additive) 0-127
                    dataTrackEvent[17] = (byte)(-v);
                }
                else {
                    dataTrackEvent[16] = (byte)v;
                    dataTrackEvent[17] = 0;
                }

				v = editParam.chorus;
				if (v != 0) {
				  changed = true;
				}
                if (v < 0) {
                    dataTrackEvent[18] = (byte)(0); //int - (additive) 0-127
                    dataTrackEvent[19] = (byte)(-v);
                }
                else {
                    dataTrackEvent[18] = (byte)v;
                    dataTrackEvent[19] = 0;
                }
                dataTrackEvent[20] = editParam.velocity;
                v = editParam.transpose;
				if (v < 0) {
                  dataTrackEvent[21] = 0;
                  dataTrackEvent[22] = (byte)(-v);
				}
				else {
                  dataTrackEvent[21] = (byte)v;
                  dataTrackEvent[22] = 0;
				}
                dataTrackEvent[23] = editParam.insertEffect;
                dataTrackEvent[24] = 0;//1 - line
                dataTrackEvent[26] = 0; //extended bank

                dataTrackEvent[27] = 0x00; //variable delta time
                dataTrackEvent[28] = 0x00; //filters
                // 247 is F7, the end-of-exclusive byte that closes the SysEx.
                dataTrackEvent[29] = 247; //EOF
            return (dataTrackEvent);
        }

        /// <summary>
        /// Removes len bytes at startIdx only when startIdx + len is below the first track's end;
        /// otherwise nothing changes and 0 is returned. Because the test uses &gt;=, an event whose
        /// last byte is the track's last byte is also left alone.
        /// </summary>
        int removeMidiEvent(int startIdx, int len) {
            //overflowed my track?
            if (startIdx + len >= (m_insertIdx + m_trackSize)) {
                return 0;
            }

            m_data.RemoveRange(startIdx, len);

            m_trackSize -= len;
            updateTrackSize();
            return (len);
        }

        /// <summary>
        /// Inserts only when startIdx lies inside the first track, returning the bytes added or 0;
        /// inserting at m_insertIdx therefore needs a track of at least one byte.
        /// </summary>
        int insertMidiEvent(int startIdx, byte[] mevent) {
            if (startIdx >= (m_insertIdx + m_trackSize)) {
                return (0);
            }
            m_data.InsertRange(startIdx, mevent);

            int lengthInserted = mevent.Length;

            m_trackSize += lengthInserted;
            updateTrackSize();

            return (lengthInserted);
        }

        //event from Rennoro Live
        int indexOfMiderioSysEx(byte[] sign, int offset, out int len) {
            int pos=0; 
            int p;
            var buf = m_data.ToArray();

            len = 0;

            while (findInBuffer(buf, sign, offset, out p)) {
                pos = p - 2;
                if (pos >= (m_insertIdx + m_trackSize)) {//overflowed my track header miderioSysEx - ignore it, NOT OURS
                    break;
                }
                if (m_data[pos] == 0xf0) {//sysEx
                    len = m_data[pos + 1] + 3;
                    pos--;
                    return (pos);
                }
                // As in indexOfMiderioMetaevent, offset moves one byte past its previous value on
                // each miss.
                offset ++;
            }

            return (-1);
        }

        /// <summary>
        /// Replaces the reverb SysEx where it stands, or inserts one at the track's start when none
        /// exists; the delay, delta BPM and delta key setters below repeat this with their own
        /// sub-command.
        /// </summary>
        public void setReverbEffect(byte reverbEffect, byte volume) {
            var sign = new List<byte>();
            sign.AddRange(miderioSysExID);
            sign.Add(MIDERIO_SYSEX_REVERB_EFFECT);

            int p;
            int pos = indexOfMiderioSysEx(sign.ToArray(), m_insertIdx, out p);
            if (pos >= 0) {
                removeMidiEvent(pos, p);
            }
            else {
                pos = m_insertIdx;
            }
            var f = createReverbEffectEvent(reverbEffect, volume);
            insertMidiEvent(pos, f);
        }

        public void setDelayEffect(byte delayEffect, byte volume) {
            var sign = new List<byte>();
            sign.AddRange(miderioSysExID);
            sign.Add(MIDERIO_SYSEX_DELAY_EFFECT);

            int p;
            var pos = indexOfMiderioSysEx(sign.ToArray(), m_insertIdx, out p);
            if (pos >= 0) {
                removeMidiEvent(pos, p);
            }
            else {
                pos = m_insertIdx;
            }
            var f = createDelayEffectEvent(delayEffect, volume);
            insertMidiEvent(pos, f);

        }

        public void setDeltaBpm(int deltaBpm) {
            var sign = new List<byte>();
            sign.AddRange(miderioSysExID);
            sign.Add(MIDERIO_SYSEX_DELTA_BPM);

            int p;
            var pos = indexOfMiderioSysEx(sign.ToArray(), m_insertIdx, out p);
            if (pos >= 0) {
                removeMidiEvent(pos, p);
            }
            else {
                pos = m_insertIdx;
            }
            var f = createDeltaBpmEvent(deltaBpm);
            insertMidiEvent(pos, f);
        }

        public void setDeltaKey(int deltaKey) {
            var sign = new List<byte>();
            sign.AddRange(miderioSysExID);
            sign.Add(MIDERIO_SYSEX_DELTA_KEY);

            int p;
            var pos = indexOfMiderioSysEx(sign.ToArray(), m_insertIdx, out p);
            if (pos >= 0) {
                removeMidiEvent(pos, p);
            }
            else {
                pos = m_insertIdx;
            }
            var f = createDeltaKeyEvent(deltaKey);
            insertMidiEvent(pos, f);
        }

        /// <summary>
        /// Builds an 11-byte SysEx whose length byte of 8 covers the identifier, the sub-command,
        /// two value bytes and F7. The signed delta is split as in createTrackParamEvent: -5 gives
        /// 00 05, +5 gives 05 00 and 0 gives 00 00.
        /// </summary>
        byte[] createDeltaBpmEvent(int deltaBpm) {
            var dataDeltaBpmEvent = new byte[6 + 5];

            dataDeltaBpmEvent[0] = 0x00; //delata
            dataDeltaBpmEvent[1] = 0xf0;//sysex is standard
            dataDeltaBpmEvent[2] = 0x08; //length
            dataDeltaBpmEvent[3] = miderioSysExID[0];
            dataDeltaBpmEvent[4] = miderioSysExID[1];
            dataDeltaBpmEvent[5] = miderioSysExID[2];
            dataDeltaBpmEvent[6] = miderioSysExID[3]; //Live sysex ID

            dataDeltaBpmEvent[7] = MIDERIO_SYSEX_DELTA_BPM; //sub-command live6 ID

            if (deltaBpm < 0) {
                dataDeltaBpmEvent[8] = 0;
                dataDeltaBpmEvent[9] = (byte)(-deltaBpm);
            }
            else {
                dataDeltaBpmEvent[8] = (byte)deltaBpm;
                dataDeltaBpmEvent[9] = (byte)0;
            }
            dataDeltaBpmEvent[10] = 0xF7;

            return (dataDeltaBpmEvent);
        }

        byte[] createDeltaKeyEvent(int deltaKey) {
            var dataDeltaKeyEvent = new byte[6 + 5];

            dataDeltaKeyEvent[0] = 0x00; //delata
            dataDeltaKeyEvent[1] = 0xf0;//sysex is standard
            dataDeltaKeyEvent[2] = 0x08; //length
            dataDeltaKeyEvent[3] = miderioSysExID[0];
            dataDeltaKeyEvent[4] = miderioSysExID[1];
            dataDeltaKeyEvent[5] = miderioSysExID[2];
            dataDeltaKeyEvent[6] = miderioSysExID[3]; //Live sysex ID

            dataDeltaKeyEvent[7] = MIDERIO_SYSEX_DELTA_KEY; //sub-command live6 ID

            if (deltaKey < 0) {
                dataDeltaKeyEvent[8] = 0;
                dataDeltaKeyEvent[9] = (byte)(-deltaKey);
            }
            else {
                dataDeltaKeyEvent[8] = (byte)deltaKey;
                dataDeltaKeyEvent[9] = (byte)0;
            }
            dataDeltaKeyEvent[10] = 0xF7;

            return (dataDeltaKeyEvent);
        }

        /// <summary>
        /// Uses the same 11-byte layout, with the two bytes stored unchanged after the sub-command;
        /// createReverbEffectEvent below differs only in its sub-command.
        /// </summary>
        byte[] createDelayEffectEvent(byte delayEffect, byte volume) {
            var evt = new byte[6+5];

            evt[0] = 0x00; //delata
            evt[1] = 0xf0;//sysex is standard
            evt[2] = 0x08; //length
            evt[3] = miderioSysExID[0];
            evt[4] = miderioSysExID[1];
            evt[5] = miderioSysExID[2];
            evt[6] = miderioSysExID[3]; //Live sysex ID

            evt[7] = MIDERIO_SYSEX_DELAY_EFFECT; //sub-command live6 ID

            evt[8] = delayEffect;
            evt[9] = volume;
            evt[10] = 0xF7;

            return (evt);
        }

        byte[] createReverbEffectEvent(byte reverbEffect, byte volume) {
            var evt = new byte[6 + 5];

            evt[0] = 0x00; //delata
            evt[1] = 0xf0; //sysex is standard
            evt[2] = 0x08; //length
            evt[3] = miderioSysExID[0];
            evt[4] = miderioSysExID[1];
            evt[5] = miderioSysExID[2];
            evt[6] = miderioSysExID[3]; //Live sysex ID

            evt[7] = MIDERIO_SYSEX_REVERB_EFFECT; //sub-command live6 ID

            evt[8] = (byte)reverbEffect;
            evt[9] = volume;
            evt[10] = 0xF7;

            return (evt);
        }

        //we need to store track missing events to insert them on file save
        public void resetMissingControl() {
            // Starts a new batch with a fresh 1000-byte buffer and a zero count. Each track adds
            // at most 23 bytes (four for each of five controllers, three for the program change),
            // so 43 full tracks fit; a write past index 999 throws IndexOutOfRangeException.
            trackMissingEvents = null;
            trackMissingEvents = new byte[1000];
            posTrackMissingEvents = 0;
        }


        /// <summary>
        /// Appends delta 0, a program-change status C0 with the track number OR-ed into the low
        /// nibble as channel, and program 0; only tracks 0 to 15 keep the C0 status.
        /// </summary>
        void addDefaultPrgChEvent(int track) {
            trackMissingEvents[posTrackMissingEvents ++] = 0x00;
            trackMissingEvents[posTrackMissingEvents ++] = (byte)(0xC0 | (byte)track);
            trackMissingEvents[posTrackMissingEvents ++] = (byte)0;
        }

        /// <summary>
        /// Appends delta 0, a control-change status B0 OR-ed with the track, the controller number
        /// and a value of 64 for Pan, the centre position, or 0 for the others; track 2 volume
        /// gives 00 B2 07 00.
        /// </summary>
        void addDefaultControllerEvent(int track, MidiControls ctrl) {
            trackMissingEvents[posTrackMissingEvents ++] = 0x00;
            trackMissingEvents[posTrackMissingEvents ++] = (byte)(0xB0 | (byte)track);
            trackMissingEvents[posTrackMissingEvents ++] = (byte)ctrl;
            trackMissingEvents[posTrackMissingEvents ++] = (byte)(ctrl == MidiControls.Pan ? 64 : 0);
        }

        /// <summary>
        /// Queues a default, in the fixed order bank, program, chorus, pan, reverb, volume, for
        /// each parameter the track lacks; nothing reaches m_data until AddMissingController runs.
        /// </summary>
        void insertMissingEvents(int track, MidiTrackParam parm) {
            if (!parm.hasBank) {
                addDefaultControllerEvent(track, MidiControls.Bank);
            }
            if (!parm.hasPrgCh) {
                addDefaultPrgChEvent(track);
            }
            if (!parm.hasChorus) {
                addDefaultControllerEvent(track, MidiControls.Chorus);
            }
            if (!parm.hasPan) {
                addDefaultControllerEvent(track, MidiControls.Pan);
            }
            if (!parm.hasReverb) {
                addDefaultControllerEvent(track, MidiControls.Reverb);
            }
            if (!parm.hasVolume) {
                addDefaultControllerEvent(track, MidiControls.Volume);
            }
        }

        /// <summary>
        /// Inserts the queued bytes as one block at the first track's start, and does nothing when
        /// the queue is empty. The queue is not cleared here, so a second call inserts the same
        /// bytes again unless resetMissingControl runs in between.
        /// </summary>
        public void AddMissingController() {
            if (posTrackMissingEvents == 0) {
                return;
            }
            var missing = new byte[posTrackMissingEvents];
            Array.Copy(trackMissingEvents, missing, posTrackMissingEvents);
            insertMidiEvent(m_insertIdx, missing);
        }

        /// <summary>
        /// Replaces this track's parameter SysEx, whose signature includes the track number, or
        /// inserts one at the track's start. When the new event carries a nonzero mix value or
        /// program/bank flag, defaults for the track's absent parameters are queued;
        /// resetMissingControl must have run first, because the queue starts as null.
        /// </summary>
        public void setTrackParameter(int track, MidiTrackParam parm) {
            var changed = false;

            var lbuf = new List<byte>();
            lbuf.AddRange(miderioSysExID);
            lbuf.Add(MIDERIO_SYSEX_TRACK_PARAM);
            lbuf.Add((byte) track);

            int len;
            var pos = indexOfMiderioSysEx(lbuf.ToArray(), m_insertIdx, out len);
            if (pos >= 0) {
                removeMidiEvent(pos, len);
            }
            else {
                pos = m_insertIdx;
            }

            byte[] e = createTrackParamEvent((byte)track, parm, ref changed);
            var r = insertMidiEvent(pos, e);


            if (changed) {
                insertMissingEvents(track, parm);
            }
        }
    }
}
