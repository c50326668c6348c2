/*
 * Wraps the native Extract.dll behind static methods that turn .NET strings and arrays into
 * fixed-layout byte buffers and read native results back into managed types. Song metadata travels
 * as a 1000-byte record with field offsets from POS_IN_TRANSF_BUFFER: GetInfos, GetInfosOpenFile
 * and GetInfosItem decode it, and AddInfos and InsertInfos encode it. The two sequence normalizers
 * write into the shared normalizedBuffer, whose size Init hands to the DLL. Most getters take no
 * input and copy from native pointers, so they return state held inside the DLL rather than data
 * passed to them. Text mostly crosses as single-byte, zero-terminated strings.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace Rennoro
{
	public class ExtractInterface
	{
		/// <summary>
		/// Byte offsets of each field in the 1000-byte song record. A text field's room runs up to
		/// the next offset, minus one byte for its terminator, so Titolo holds up to 129 characters
		/// (0 to 130) and KeySign up to 23 (524 to 548). Bpm, Length, Marker and Format each get 4
		/// bytes. LAST marks the end of the record, matching the 1000-byte arrays used below.
		/// </summary>
		private enum POS_IN_TRANSF_BUFFER{Titolo=0, Interprete=130, Genere=260, Autore=390, Bpm=520, KeySign=524, Length=548, Marker=552, Format=556, Path=560, Filename=800, LAST=1000};

		private static Object thisLock = new Object();
		/// <summary>
		/// Scratch buffers shared by GetInfos and GetInfosOpenFile; each call replaces them, so
		/// their contents belong to the most recent call.
		/// </summary>
		private static byte[] ptr;
		private static byte[] sinfo;

		/// <summary>
		/// Write-only: the value goes straight to SetDestBufferSize in the DLL. Init sets it to
		/// normalizedBuffer.Length, the size of the destination array passed to both normalize
		/// calls.
		/// </summary>
		public static int ExBufferLen
		{
			set 
			{
			    SetDestBufferSize(value); 
			}
		}
		#region DllImport signatures
		

		/// <summary>
		/// Every import below uses default marshalling: a byte[] goes to native code as a pointer
		/// to its data, and an IntPtr result points into native memory that the wrappers copy from
		/// with Marshal.Copy and never free.
		/// </summary>
		[DllImport("Extract.dll")]
		private static extern int normalizeSequence(byte[] ptr, byte[] destPtr, int len);
		[DllImport("Extract.dll")]
		private static extern int normalizeSequenceNoTxt(byte[] ptr, byte[] destPtr, int len, int mode);
		[DllImport("Extract.dll")]
		private static extern int normalizeMp3(byte[] ptr, int len, byte[] ctrl);
		[DllImport("Extract.dll")]
		private static extern int Mp3BlankSize(byte[] ptr, int offset);
        [DllImport("Extract.dll")]
		private static extern int Mp3BlankTime();
        [DllImport("Extract.dll")]
		private static extern IntPtr getMfiStruct(int i);
		[DllImport("Extract.dll")]
		private static extern IntPtr getMidiInfoStruct(int i);
		[DllImport("Extract.dll")]
		public static extern IntPtr getTimeBarsPtr();
		[DllImport("Extract.dll")]
		public static extern IntPtr getOffsetBarsPtr();
		[DllImport("Extract.dll")]
		public static extern int getTimeBars();
		[DllImport("Extract.dll")]
		public static extern int getOffsetBars();
		[DllImport("Extract.dll")]
		public static extern IntPtr getMidiStreamStruct(int i);
		
		[DllImport("Extract.dll")]
		private static extern int getDbStruct(byte[] ptr);
		[DllImport("Extract.dll")]
		public static extern int getDbStructLen();
		[DllImport("Extract.dll")]
		public static extern IntPtr getDbStructPtr();
		[DllImport("Extract.dll")]
		private static extern IntPtr getChordsStruct(int i);
		[DllImport("Extract.dll")]
		private static extern IntPtr getMarkersStruct(int i);
		[DllImport("Extract.dll")]
		private static extern IntPtr getTextStruct(int i);
		[DllImport("Extract.dll")]
		private static extern IntPtr getSylStruct(int i);
		[DllImport("Extract.dll")]
		private static extern IntPtr getNormalizedSongBuffer(int i);
		[DllImport("Extract.dll")]
		private static extern int getLengthNormalizedSongBuffer(int i);
		[DllImport("Extract.dll")]
		private static extern int getTextLines();
		[DllImport("Extract.dll")]
		private static extern int getSylLines();
		[DllImport("Extract.dll")]
		private static extern int getMarkerLines();
		[DllImport("Extract.dll")]
		private static extern int getChordLines();
		[DllImport("Extract.dll")]
		public static extern int getNormalizedSongLenBuffer();
		[DllImport("Extract.dll")]
		private static extern int getMp3Text(byte[] basePtr, int size);
		
		[DllImport("Extract.dll")]
		private static extern int getInitialTrackValues(byte[] dest);
		[DllImport("Extract.dll")]
		private static extern int getInitialTrackValuesLen();
		[DllImport("Extract.dll")]
        private static extern IntPtr getInitialTrackValuesPtr();
        [DllImport("Extract.dll")]
		private static extern int  checkDLLOk(int chk);
		[DllImport("Extract.dll")]
		private static extern int  GetSongInfo(byte[] entry, int entryLength, byte[] sInfo, byte[] nomeFile);
		[DllImport("Extract.dll")]
		private static extern int  GetSongInfoOpenFile(int entryLength, byte[] sInfo, byte[] nomeFile);
		[DllImport("Extract.dll")]
		private static extern int  FormatChords(byte[] entry, int transpose, bool standard);
		[DllImport("Extract.dll")]
		private static extern void translateChordITA(byte[] s);
		[DllImport("Extract.dll")]
		private static extern int  getInstrumentFamily(int prgChg, int bank);
		[DllImport("Extract.dll")]
		private static extern IntPtr  getTrackNoteBuffer();
		[DllImport("Extract.dll")]
		private static extern int  getNumPosBar();
		[DllImport("Extract.dll")]
		private static extern IntPtr  getPosBarStructPtr();
		[DllImport("Extract.dll")]
		private static extern uint  seqReadInitialEfxs();

		[DllImport("Extract.dll")]
		private static extern int checkMidiSequence(byte[] basePtr, int size);
		[DllImport("Extract.dll")]
		private static extern int loadingError();
		[DllImport("Extract.dll")]
		private static extern int getInitialInsertValues(byte[] dest);
		[DllImport("Extract.dll")]
		private static extern int getInitialInsertValuesLen();
		[DllImport("Extract.dll")]
		private static extern IntPtr getInitialInsertValuesPtr();
	
		[DllImport("Extract.dll")]
		private static extern void SetDestBufferSize(int val);
	
		[DllImport("Extract.dll")]
		private static extern void CreateSongInfo(int n) ;
		[DllImport("Extract.dll")]
		private static extern void ClearSongInfo();
		[DllImport("Extract.dll")]
		private static extern int  addSongInfo(byte[] dest) ;
		[DllImport("Extract.dll")]
		private static extern int  insertSongInfo(byte[] dest, bool ext) ;
		[DllImport("Extract.dll")]
		private static extern int  getInfosItem(byte[] sinfo, int n);
		[DllImport("Extract.dll")]
		private static extern int  findStringInFastSongDb(byte[] patternBuff, int mode, byte[] result);
		/// <summary>
		/// Unlike the other search imports, this one takes a single byte rather than a buffer.
		/// </summary>
		[DllImport("Extract.dll")]
		private static extern int  findInitInFastSongDb(byte patternBuff, int mode, byte[] result);
		[DllImport("Extract.dll")]
		private static extern int  findAndChangeStringFastSongDb(byte[] patternBuff, int modeFind, byte[] newVal, int modeChange);
		[DllImport("Extract.dll")]
		private static extern int  deleteSongInFastSongDb(byte[] patternBuff);
		[DllImport("Extract.dll")]
		private static extern int  deleteSongExtFastSongDb();
		[DllImport("Extract.dll")]
		private static extern int  findExactStringFastSongDb(byte[] patternBuff, int mode, byte[] result);
 		[DllImport("Extract.dll")]
		private static extern int  findPathFastSongDb(byte[] patternBuff, byte[] result);

		[DllImport("Extract.dll")]
		private static extern int  saveMoveFastSongDb(byte[] patternBuff, byte[] newPath);
        
		[DllImport("Extract.dll")]
		private static extern int  findStringInPathFastSongDb(byte[] patternBuffPath, byte[] patternBuff, int mode, byte[] result);
		[DllImport("Extract.dll")]
		private static extern int  findStringInPathInitFastSongDb(byte[] patternBuffPath, byte[] patternBuff, int mode, byte[] result);
		[DllImport("Extract.dll")]
		private static extern int getNumSongs();
		[DllImport("Extract.dll")]
		private static extern int getExtSongs();
		[DllImport("Extract.dll")]
		private static extern void setExtSongs(int n);
			

		#endregion // DllImport signatures

		/// <summary>
		/// Guard for the normalize wrappers: while it is set, a second normalize call returns
		/// failure at once instead of reaching the DLL. It is cleared after the native call
		/// returns.
		/// </summary>
		private static bool nomalizeBusy=false;
		/// <summary>
		/// 512 KiB destination for normalizeSequence and normalizeSequenceNoTxt.
		/// GetNormalizedBuffer returns this same array, not a copy, so a later normalization
		/// overwrites what an earlier caller holds.
		/// </summary>
		public static byte[] normalizedBuffer = new byte[1024*512];
	

		public ExtractInterface()
		{
			}
			


		public static bool Init()
		{
			// The DLL passes the check when it returns the same value it was given. Because this
			// is the first native call, a missing DLL surfaces here as a DllNotFoundException.
			int ok = checkDLLOk(0xECC0);
			ExBufferLen = normalizedBuffer.Length;
			return (ok == 0xECC0);
		}

		/// <summary>
		/// Encodes the chord in the system default code page into a 20-byte zeroed buffer, lets the
		/// DLL rewrite it in place, and decodes the result. Splitting on '\0' drops the terminator
		/// and the unused zero bytes after it.
		/// </summary>
		public static string translateITAChord(string str)
		{
			Encoding f = Encoding.Default;
			byte[] d = new byte[20]; 
			byte[] src = f.GetBytes(str);
			uint i;
			for(i=0; i<src.Length && i<d.Length; i++) d[i] = src[i];
			translateChordITA(d);
			char[] test = f.GetChars(d);
			return new string(test).Split('\0')[0];
		}

		public static int LoadingErrorCode
		{
			get
			{
				return (loadingError());
			}
		}
  
		/// <summary>
		/// Format 9 is rejected and format 1 accepted without opening the file. Any other song has
		/// its whole file read into memory and checked by checkMidiSequence, where a positive
		/// result means it passed. Every exception, such as a missing or locked file, gives false.
		/// DebugPrint records tick counts before and after the native check.
		/// </summary>
		public static bool CheckIntegrityOfFile(SongInfos si)
		{
			if(si.format == 9) return false;
			if(si.format == 1) return true;
			try
			{
				FileInfo fi = new FileInfo(si.path);
				MyFileStream fs = new MyFileStream(si.path, FileMode.Open, FileAccess.Read);
				byte[] tmp = new byte[fi.Length*2];
				fs.Read(tmp, 0, (int)fi.Length);
				fs.Close();
				Rennoro.DebugPrint.Push("Start checking file ", System.Environment.TickCount);
				int res = checkMidiSequence(tmp, (int)fi.Length);
				Rennoro.DebugPrint.Push("End checking file ", System.Environment.TickCount);
				return (res > 0);
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns false when another normalization is running or when the DLL returns zero or
		/// less. On success the output is in normalizedBuffer.
		/// </summary>
		public static bool NormalizeSequence(byte[] buffer, int numOfBytes)
		{
			if(nomalizeBusy) return false;
			nomalizeBusy = true;
			int i = normalizeSequence(buffer, normalizedBuffer, numOfBytes);
			nomalizeBusy = false;
			return (i > 0);
		}

		/// <summary>
		/// Bit 1 keeps text events and bit 2 keeps markers, and both start set. For example,
		/// removeMarker true with removeText false leaves mode 1. Returns the DLL's result, or 0
		/// when busy, so a 0 cannot tell "busy" from a native failure.
		/// </summary>
		public static int NormalizeSequenceCutEvent(byte[] buffer, int numOfBytes, bool removeMarker, bool removeText)
		{	
			if(nomalizeBusy) return 0;
			nomalizeBusy = true;
			int i;
			int mode = 1 | 2;
			if (removeMarker) mode &= ~2;
			if (removeText) mode &= ~1;
			i = normalizeSequenceNoTxt(buffer, normalizedBuffer, numOfBytes, mode);
			nomalizeBusy = false;
			return i;
		}

		/// <summary>
		/// The DLL fills a 100-byte control block and returns the bit rate, and a result of zero or
		/// less is returned with dest untouched. Bytes 8 to 11 form a little-endian offset:
		/// 0x10,0x02,0x00,0x00 gives 0x0210 = 528. The blank size is then measured from that
		/// offset, and the blank time is read from the DLL.
		/// </summary>
		public static int NormalizeMp3(byte[] buffer, int numOfBytes, ref Mp3Song.MP3_CONTROL dest)
		{
			byte[] tmp = new byte[100];
			int i = normalizeMp3(buffer, numOfBytes, tmp);
			if(i <= 0) return i;
			dest.kBitRate = i;
			dest.buffer = buffer;
			dest.size = numOfBytes;
			dest.offset = tmp[8];
			dest.offset += tmp[9] << 8;
			dest.offset += tmp[10] << 16;
			dest.offset += tmp[11] << 24;
            dest.blankSize = Mp3BlankSize(buffer, dest.offset);
            dest.blank_mSec = Mp3BlankTime();
			return i;
		}

		/// <summary>
		/// Copies at most c.Length - 1 characters and terminates with '\0'. Returns the count
		/// without the terminator. A null string returns 0 and leaves c untouched.
		/// </summary>
		static int String2Char(string s, char[] c)
		{
			if(s == null)
			{
				return 0;
			}
			int i;
			for(i = 0; i < s.Length && i < c.GetLength(0) - 1; i++)
				c[i] = s[i];
			c[i] = '\0';
			return i;
		}

		/// <summary>
		/// Each char is cast to byte, so only its low 8 bits survive. The return value counts the
		/// terminator: "Am" gives 'A','m',0 and returns 3. A null string returns 0 and writes
		/// nothing, so c keeps its previous contents.
		/// </summary>
		public static int String2Byte(string s, byte[] c)
		{
			if(s == null)
			{
				return 0;
			}
			int i;
			for(i = 0; i < s.Length && i < c.GetLength(0) - 1; i++)
				c[i] = (byte)s[i];
			c[i] = 0;
			i++;
			return i;
		}

		/// <summary>
		/// Chooses a decoding from the first two bytes at offset. An FF FE or FE FF prefix makes
		/// the bytes after it UTF-16, copied until the first two adjacent zero bytes: FF FE 41 00
		/// 00 00 yields bytes 41 00, which give "A". Any other start is read one byte per char,
		/// mapping each byte straight to the same code point, up to the first zero. A leading zero
		/// gives "".
		/// </summary>
		static string  Byte2String(byte[] c, int offset)
		{
			int i = offset;
			if(c[offset] == 0xff && c[offset+1] == 0xfe)
			{
				byte[] b =  new byte[1000];
				for(i = offset+2; i < c.Length-1; i++)
				{
					b[i - offset - 2] = (byte)c[i];
					if(c[i] == 0 && c[i+1] == 0)
						break;
				}
				return Encoding.Unicode.GetString(b, 0, i - offset - 1);
			}
			if(c[offset] == 0xfe && c[offset+1] == 0xff)
			{
				byte[] b =  new byte[1000];
				for(i = offset+2; i < c.Length-1; i++)
				{
					b[i - offset - 2] = (byte)c[i];
					if(c[i] == 0 && c[i+1] == 0)
						break;
				}
				return Encoding.Unicode.GetString(b, 0, i - offset - 1);
			}
			else
			{
				char[] d =  new char[1000];
				for(i = offset; i < c.Length && c[i] != 0; i++)
					d[i - offset] = (char)c[i];
				if(i == offset) return "";
				string s = new string(d);
				return s.Substring(0, i - offset);
			}
		}
		
		/// <summary>
		/// Shorthand for decoding a zero-terminated string that starts at index 0.
		/// </summary>
		static string  Byte2String(byte[] c)
		{
			return Byte2String(c, 0);
		}

		public static void GetNormalizedBuffer(ref byte[] dest)
		{
			// Flushes pending debug output, then hands the caller a reference to the shared
			// buffer.
			DebugPrint.Commit();
			dest = normalizedBuffer;
		}

		public static string FormatChord(string s, int tranpose, bool italianMode)
		{
			// 25 bytes leave room for 24 characters plus the terminator. The DLL transposes and
			// formats the chord in place, and the result is read back as single-byte text.
			byte[] local = new byte[25];
			String2Byte(s, local);
			FormatChords(local, tranpose, italianMode);
			string ret = Byte2String(local);
			return ret;
		}

		/// <summary>
		/// Splits a formatted chord after its root (note name with # or b) and joins the parts
		/// with sep: "C#m7" gives "C#" + sep + "m7". A bare root, or text that starts with no
		/// note name, is returned as is. "Fadd"/"Faug" are F chords, not Fa.
		/// </summary>
		public static string divideChord(string chord, string sep)
		{
			int n = 0;
			foreach (string r in new string[] { "Sol", "Do", "Re", "Mi", "Fa", "La", "Si" })
				if (chord.StartsWith(r) && !chord.StartsWith("Fadd") && !chord.StartsWith("Faug")) { n = r.Length; break; }
			if (n == 0 && chord.Length > 0 && chord[0] >= 'A' && chord[0] <= 'G')
				n = 1;
			if (n > 0 && n < chord.Length && (chord[n] == '#' || chord[n] == 'b'))
				n++;
			// Traces: "Sib7" gives n = 2, then 3 for the 'b', so the result is "Sib" + sep + "7".
			// "F#" gives n = 2, which equals the length, so "F#" comes back unchanged.
			return (n == 0 || n >= chord.Length) ? chord : chord.Substring(0, n) + sep + chord.Substring(n);
		}

		/// <summary>
		/// The DLL reports both the length and the address, and exactly len bytes are copied into a
		/// new managed array.
		/// </summary>
		public static void GetDbStruct(out byte[] ptr)
		{
			int len = getDbStructLen();
			ptr = new Byte[len];
			IntPtr source = getDbStructPtr();
			Marshal.Copy(source, ptr, 0, len);
		}

		/// <summary>
		/// Overwrites bytes 282 to 285 of the copy only; the native struct is unchanged. Key and
		/// bpm each go in as a little-endian 16-bit value, so bpm 120 is stored as 0x78, 0x00.
		/// </summary>
		public static void GetDbStruct(out byte[] ptr, int bpm, int key)
		{
			GetDbStruct(out ptr);
			ptr[282] = (byte)(key & 0xff);
			ptr[283] = (byte)(key >>8);
			ptr[284] = (byte)(bpm & 0xff);
			ptr[285] = (byte)(bpm >>8);
		}

		public static void GetMidiStreamStruct(byte[] buffer, int block)
		{
			IntPtr source = getMidiStreamStruct(block);
			// The caller's array length decides how many bytes are read from the block pointer.
			Marshal.Copy(source, buffer, 0, buffer.Length);
		}

		public static void GetMidiInfoStruct(byte[] buffer, int block)
		{
			IntPtr source = getMidiInfoStruct(block);
			Marshal.Copy(source, buffer, 0, buffer.Length);
		}

		public static void GetMfiStruct(byte[] buffer, int block)
		{
			IntPtr source = getMfiStruct(block);
			Marshal.Copy(source, buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Bar times go at the start of buffer and bar offsets right after them, so buffer must
		/// hold at least sizeofBars + sizeofOffsets bytes.
		/// </summary>
		public static void GetMidiPositions(byte[] buffer, int sizeofBars, int sizeofOffsets)
		{
			IntPtr source = getTimeBarsPtr();
			Marshal.Copy(source, buffer, 0, sizeofBars);
			source = getOffsetBarsPtr();
			Marshal.Copy(source, buffer, sizeofBars, sizeofOffsets);
		}

		/// <summary>
		/// Each array is 100 bytes longer than the native data, and the extra bytes stay zero.
		/// </summary>
		public static void GetMidiInitialValues(out byte[] buffer, out byte[] inserts)
		{
			int len = getInitialTrackValuesLen();
			buffer = new Byte[len+100];
			IntPtr source = getInitialTrackValuesPtr();
			Marshal.Copy(source, buffer, 0, len);
			len = getInitialInsertValuesLen();
			inserts = new Byte[len+100];
			source = getInitialInsertValuesPtr();
			Marshal.Copy(source, inserts, 0, len);
		}

		/// <summary>
		/// Unpacks one 32-bit value from the DLL, starting from the low byte: 0x04402810 gives
		/// DelayVal 0x10, DelayType 0x28, RevValue 0x40 and RevType 0x04.
		/// </summary>
		public static void SeqReadInitialEfx(ref byte RevValue, ref byte RevType, ref byte DelayVal, ref byte DelayType)
		{
			uint o = seqReadInitialEfxs();
			DelayVal = (byte)(o & 0xff);
			DelayType = (byte)((o >> 8) & 0xff);
			RevValue = (byte)((o >> 16) & 0xff);
			RevType = (byte)((o >> 24) & 0xff);
		}

		/// <summary>
		/// Each native record is 48 bytes: up to 42 text bytes, ending at the first zero, and a
		/// 32-bit tick at offset 44. The list is cleared first, so each call replaces its contents.
		/// </summary>
		public static void GetTextLinesStruct(ref System.Collections.ArrayList textLines)
		{
			int i;
			byte[] typeGettedTextBuffer = new byte[48];

			int nl = getTextLines();
			textLines.Clear();
			for(i=0; i<nl; i++)
			{
				int x;
				char []names = new char[42];
				IntPtr source = getTextStruct(i);
				Marshal.Copy(source, typeGettedTextBuffer, 0, typeGettedTextBuffer.Length);
				TEXT_EV t = new TEXT_EV();
				for(x = 0; x < 42 && typeGettedTextBuffer[x] != 0; x++)
					names[x] = (char)typeGettedTextBuffer[x];
				t.Text = new string(names);
				// x is the number of text bytes read, so this cuts off the unused '\0' chars from
				// the 42-char array.
				t.Text = t.Text.Substring(0, x);
				t.Tick = 0;
				t.Tick = BitConverter.ToUInt32(typeGettedTextBuffer, 44);
				textLines.Add(t);
			}
		}

		public static void GetMp3TextLinesStruct(byte[] buffTxt)
		{
			// The DLL writes the MP3 text directly into buffTxt and is told its full length. The
			// return value is discarded.
			getMp3Text(buffTxt, buffTxt.Length);
		}

		/// <summary>
		/// Each syllable record is 8 bytes: the offset byte at 0, a 16-bit row at 2 and a 32-bit
		/// tick at 4.
		/// </summary>
		public static void GetTextSylStruct(ref System.Collections.ArrayList textColoring)
		{
			byte[] typeGettedSylBuffer = new byte[8];
			int nb = getSylLines();
			textColoring.Clear();
			for(int i=0; i<nb; i++)
			{				
				IntPtr source = getSylStruct(i);
				Marshal.Copy(source, typeGettedSylBuffer, 0, typeGettedSylBuffer.Length);
				SYL_EV syl;
				syl = new SYL_EV();
				syl.offset = typeGettedSylBuffer[0];
				syl.row = BitConverter.ToInt16(typeGettedSylBuffer, 2);
				syl.Tick = 0;
				syl.Tick = BitConverter.ToUInt32(typeGettedSylBuffer, 4);
				textColoring.Add(syl);
			}
			SYL_EV s0, s1;
			// Walking backwards keeps the indices valid after RemoveAt. An entry is dropped when
			// the next one has the same tick and row and offset 0x7f. For example, (tick 100, row
			// 2, offset 5) followed by (100, 2, 0x7f) leaves only the second entry.
			for(int i=textColoring.Count-2; i>=0; i--)
			{
				
				s1 = (SYL_EV)textColoring[i+1];
				s0 = (SYL_EV)textColoring[i];
				if(s1.Tick == s0.Tick && s1.row == s0.row && s1.offset == 0x7f)
					textColoring.RemoveAt(i);
			}
		}

		/// <summary>
		/// Chord records are 20 bytes: a name of up to 10 bytes and a 32-bit tick at offset 12. A
		/// name that fills all 10 bytes has no terminator inside the record, so the loop stops at
		/// 10.
		/// </summary>
		public static void GetChordsStruct(ref System.Collections.ArrayList textColoring)
		{
			byte[] typeGettedSylBuffer = new byte[20];
			int nb = getChordLines();
			textColoring.Clear();
			for(int i=0; i<nb; i++)
			{				
				int x;
				char []names = new char[10];
				IntPtr source = getChordsStruct(i);
				Marshal.Copy(source, typeGettedSylBuffer, 0, typeGettedSylBuffer.Length);
				CHORD_EV chord = new CHORD_EV();
				for(x = 0; x < 10 && typeGettedSylBuffer[x] != 0; x++)
					names[x] = (char)typeGettedSylBuffer[x];
				chord.Name = new string(names);
				chord.Name = chord.Name.Substring(0, x);
				chord.Tick = (uint)BitConverter.ToInt32(typeGettedSylBuffer, 12);
				textColoring.Add(chord);
			}
		}

		/// <summary>
		/// Marker records are 32 bytes: a name of up to 16 bytes, a 16-bit bar at 16 and a 32-bit
		/// tick at 20.
		/// </summary>
		public static void GetMarkersStruct(ref System.Collections.ArrayList markers)
		{
			byte[] typeGettedMarkBuffer = new byte[32];
			int nl = getMarkerLines();
			markers.Clear();
			for(int i=0; i<nl; i++)
			{
				int x;
				char []names = new char[16];
				IntPtr source = getMarkersStruct(i);
				Marshal.Copy(source, typeGettedMarkBuffer, 0, typeGettedMarkBuffer.Length);
				MARKER_EV mark = new MARKER_EV();
				for(x = 0; x < 16 && typeGettedMarkBuffer[x] != 0; x++)
					names[x] = (char)typeGettedMarkBuffer[x];
				mark.Name = new string(names);
				mark.Name = mark.Name.Substring(0, x);
				mark.Bar = BitConverter.ToInt16(typeGettedMarkBuffer, 16);
				mark.Tick = BitConverter.ToInt32(typeGettedMarkBuffer, 20);
				markers.Add(mark);
			}
		}

		/// <summary>
		/// The file name is encoded in the default code page with a trailing NUL, and that array
		/// replaces the 200-byte one. A result of zero or less is returned as is, with sInfo
		/// untouched. Path and filename are not filled here.
		/// </summary>
		public static int GetInfosOpenFile(int entryLength, ref SongInfos sInfo, string nomeFile)
		{
			ptr = new byte[200];
			sinfo = new byte[1000];
			ptr = Encoding.Default.GetBytes(nomeFile + "\0");
			int ok = GetSongInfoOpenFile(entryLength, sinfo, ptr);
			if(ok <= 0)
				return ok;
			sInfo.titolo = Byte2String(sinfo, (int)POS_IN_TRANSF_BUFFER.Titolo);
			// An unknown or empty title falls back to the file name with its directory removed.
			if(sInfo.titolo=="<unknown>" || sInfo.titolo=="")
			{
				sInfo.titolo = System.IO.Path.GetFileName(nomeFile);
			}
			sInfo.interprete = Byte2String(sinfo, (int)POS_IN_TRANSF_BUFFER.Interprete); 
			if(sInfo.interprete=="<unknown>") sInfo.interprete = "";
			sInfo.genere = Byte2String(sinfo, (int)POS_IN_TRANSF_BUFFER.Genere);
			sInfo.autore = Byte2String(sinfo, (int)POS_IN_TRANSF_BUFFER.Autore);
			sInfo.bpm = BitConverter.ToInt16(sinfo, (int)POS_IN_TRANSF_BUFFER.Bpm);
			sInfo.keySign = Byte2String(sinfo, (int)POS_IN_TRANSF_BUFFER.KeySign);
			sInfo.length = BitConverter.ToInt32(sinfo, (int)POS_IN_TRANSF_BUFFER.Length);
			sInfo.marker = (sinfo[(int)POS_IN_TRANSF_BUFFER.Marker]!=0);
			sInfo.format = BitConverter.ToInt16(sinfo, (int)POS_IN_TRANSF_BUFFER.Format);
			// Format values above 1 are forced to 0 before returning.
			if(sInfo.format > 1) sInfo.format = 0;
			return 1;
		}

		/// <summary>
		/// Unlike GetInfosOpenFile, this passes the already-read entry bytes and only the file
		/// name, copied byte by byte (at most 199 bytes). Only a result of 0 counts as failure. The
		/// title falls back to the file name only for "&lt;unknown&gt;", not for an empty title.
		/// </summary>
		public static bool GetInfos(byte[] entry, int entryLength, ref SongInfos sInfo, string nomeFile)
		{
			ptr = new byte[200];
			sinfo = new byte[1000];
			String2Byte(Path.GetFileName(nomeFile), ptr);
			int ok = GetSongInfo(entry, entryLength, sinfo, ptr);
			if(ok==0)
			{
				return false;
			}
			sInfo.titolo = Byte2String(sinfo, (int)POS_IN_TRANSF_BUFFER.Titolo);
			if(sInfo.titolo=="<unknown>")
			{
				sInfo.titolo = System.IO.Path.GetFileName(nomeFile);
			}
			sInfo.interprete = Byte2String(sinfo, (int)POS_IN_TRANSF_BUFFER.Interprete); 
			if(sInfo.interprete=="<unknown>")
			{
				sInfo.interprete = "";
			}
			sInfo.genere = Byte2String(sinfo, (int)POS_IN_TRANSF_BUFFER.Genere);
			sInfo.autore = Byte2String(sinfo, (int)POS_IN_TRANSF_BUFFER.Autore);
			sInfo.bpm = BitConverter.ToInt16(sinfo, (int)POS_IN_TRANSF_BUFFER.Bpm);
			sInfo.keySign = Byte2String(sinfo, (int)POS_IN_TRANSF_BUFFER.KeySign);
			sInfo.length = BitConverter.ToInt32(sinfo, (int)POS_IN_TRANSF_BUFFER.Length);
			sInfo.marker = (sinfo[(int)POS_IN_TRANSF_BUFFER.Marker]!=0);
			sInfo.format = BitConverter.ToInt16(sinfo, (int)POS_IN_TRANSF_BUFFER.Format);
			if(sInfo.format > 1) sInfo.format = 0;
			return true;
		}

		/// <summary>
		/// Writes v in BitConverter byte order, the same order the readers use with
		/// ToInt16/ToInt32. Bpm and Format are written as 4 bytes but read back with ToInt16, which
		/// sees the low two bytes on a little-endian machine.
		/// </summary>
		public static void Int2ByteVect(ref byte[] vect, int pos, int v)
		{
			byte[] cval = BitConverter.GetBytes(v);
			
			Array.Copy(cval, 0, vect, pos, 4);
		}

		private static int FieldLength(string s, POS_IN_TRANSF_BUFFER from, POS_IN_TRANSF_BUFFER to)
		{
			// The number of bytes to copy is the smaller of the string length and the field's room
			// minus one. KeySign (524 to 548) therefore takes at most 23 bytes. The terminator is
			// not copied: the field ends in zero because cfile is freshly zeroed.
			return Math.Min(s.Length, (int)to - (int)from - 1);
		}

		public static void AllocMemorySongInfo(int n)
		{
			// Forwards the count n to the DLL's CreateSongInfo.
			CreateSongInfo(n);
		}

		public static void ReleaseMemoryInfo()
		{
			ClearSongInfo();
		}

		public static int GetNumSongs()
		{
			return getNumSongs();
		}

		public static int GetExtSongs()
		{
			return getExtSongs();
		}

		public static void SetExtSongs(int n)
		{
			setExtSongs(n);
		}

		/// <summary>
		/// Builds a fresh 1000-byte record field by field and passes it to addSongInfo. A text
		/// field that is null is set to "" first. lsong is reused for every field, but each copy is
		/// limited to the current string's length, so leftovers from a longer earlier field are
		/// never copied. Success means the DLL returned exactly 1.
		/// </summary>
		public static bool AddInfos(SongInfos sInfo)
		{
			byte[] lsong = new byte[300];
			byte[] 	cfile = new byte[1000];
			if(sInfo.titolo == null)
			{
				sInfo.titolo = "";
			}
			String2Byte(sInfo.titolo, lsong);
			Array.Copy(lsong, 0, cfile, 0, FieldLength(sInfo.titolo, POS_IN_TRANSF_BUFFER.Titolo, POS_IN_TRANSF_BUFFER.Interprete));
			if(sInfo.interprete == null)
			{
				sInfo.interprete = "";
			}
			String2Byte(sInfo.interprete, lsong);
			Array.Copy(lsong, 0, cfile, 130, FieldLength(sInfo.interprete, POS_IN_TRANSF_BUFFER.Interprete, POS_IN_TRANSF_BUFFER.Genere));
			if(sInfo.genere == null)
			{
				sInfo.genere = "";
			}
			String2Byte(sInfo.genere, lsong);
			Array.Copy(lsong, 0, cfile, 260, FieldLength(sInfo.genere, POS_IN_TRANSF_BUFFER.Genere, POS_IN_TRANSF_BUFFER.Autore));
			if(sInfo.autore == null)
			{
				sInfo.autore = "";
			}
			String2Byte(sInfo.autore, lsong);
			Array.Copy(lsong, 0, cfile, 390, FieldLength(sInfo.autore, POS_IN_TRANSF_BUFFER.Autore, POS_IN_TRANSF_BUFFER.Bpm));
			Int2ByteVect(ref cfile, (int)POS_IN_TRANSF_BUFFER.Bpm, sInfo.bpm);
			if(sInfo.keySign == null)
			{
				sInfo.keySign = "";
			}
			String2Byte(sInfo.keySign, lsong);
			Array.Copy(lsong, 0, cfile, 524, FieldLength(sInfo.keySign, POS_IN_TRANSF_BUFFER.KeySign, POS_IN_TRANSF_BUFFER.Length));
			Int2ByteVect(ref cfile, (int)POS_IN_TRANSF_BUFFER.Length, sInfo.length);
			cfile[(int)POS_IN_TRANSF_BUFFER.Marker] = (byte)(sInfo.marker?1:0);
			Int2ByteVect(ref cfile, (int)POS_IN_TRANSF_BUFFER.Format, sInfo.format);
			String2Byte(sInfo.path, lsong);
			Array.Copy(lsong, 0, cfile, 560, FieldLength(sInfo.path, POS_IN_TRANSF_BUFFER.Path, POS_IN_TRANSF_BUFFER.Filename));
			String2Byte(sInfo.filename, lsong);
			Array.Copy(lsong, 0, cfile, 800, FieldLength(sInfo.filename, POS_IN_TRANSF_BUFFER.Filename, POS_IN_TRANSF_BUFFER.LAST));
			return(addSongInfo(cfile) == 1);
		}

		/// <summary>
		/// Encodes the record exactly as AddInfos does, then passes ext through to insertSongInfo.
		/// Success is a return of 1.
		/// </summary>
		public static bool InsertInfos(SongInfos sInfo, bool ext)
		{
			byte[] 	lsong = new byte[300];
			byte[] 	cfile = new byte[1000];

			if(sInfo.titolo == null)
			{
				sInfo.titolo = "";
			}
			String2Byte(sInfo.titolo, lsong);
			Array.Copy(lsong, 0, cfile, 0, FieldLength(sInfo.titolo, POS_IN_TRANSF_BUFFER.Titolo, POS_IN_TRANSF_BUFFER.Interprete));
			if(sInfo.interprete == null)
			{
				sInfo.interprete = "";
			}
			String2Byte(sInfo.interprete, lsong);
			Array.Copy(lsong, 0, cfile, 130, FieldLength(sInfo.interprete, POS_IN_TRANSF_BUFFER.Interprete, POS_IN_TRANSF_BUFFER.Genere));
			if(sInfo.genere == null)
			{
				sInfo.genere = "";
			}
			String2Byte(sInfo.genere, lsong);
			Array.Copy(lsong, 0, cfile, 260, FieldLength(sInfo.genere, POS_IN_TRANSF_BUFFER.Genere, POS_IN_TRANSF_BUFFER.Autore));
			if(sInfo.autore == null)
			{
				sInfo.autore = "";
			}
			String2Byte(sInfo.autore, lsong);
			Array.Copy(lsong, 0, cfile, 390, FieldLength(sInfo.autore, POS_IN_TRANSF_BUFFER.Autore, POS_IN_TRANSF_BUFFER.Bpm));
			Int2ByteVect(ref cfile, (int)POS_IN_TRANSF_BUFFER.Bpm, sInfo.bpm);
			if(sInfo.keySign == null)
			{
				sInfo.keySign = "";
			}
			String2Byte(sInfo.keySign, lsong);
			Array.Copy(lsong, 0, cfile, 524, FieldLength(sInfo.keySign, POS_IN_TRANSF_BUFFER.KeySign, POS_IN_TRANSF_BUFFER.Length));
			Int2ByteVect(ref cfile, (int)POS_IN_TRANSF_BUFFER.Length, sInfo.length);
			cfile[(int)POS_IN_TRANSF_BUFFER.Marker] = (byte)(sInfo.marker?1:0);
			Int2ByteVect(ref cfile, (int)POS_IN_TRANSF_BUFFER.Format, sInfo.format);
			String2Byte(sInfo.path, lsong);
			Array.Copy(lsong, 0, cfile, 560, FieldLength(sInfo.path, POS_IN_TRANSF_BUFFER.Path, POS_IN_TRANSF_BUFFER.Filename));
			String2Byte(sInfo.filename, lsong);
			Array.Copy(lsong, 0, cfile, 800, FieldLength(sInfo.filename, POS_IN_TRANSF_BUFFER.Filename, POS_IN_TRANSF_BUFFER.LAST));
			return(insertSongInfo(cfile, ext) == 1);
		}

		/// <summary>
		/// Decodes record n, including path and filename, and always sets the type to File. Marker
		/// is true only when its byte is exactly 1, whereas GetInfos accepts any nonzero byte. The
		/// return value of getInfosItem is ignored.
		/// </summary>
		public static void GetInfosItem(ref SongInfos sInfo, int n)
		{
			byte[]  cfile = new byte[1000];

			getInfosItem(cfile, n);
			sInfo.titolo = Byte2String(cfile, (int)POS_IN_TRANSF_BUFFER.Titolo); 
			sInfo.interprete = Byte2String(cfile, (int)POS_IN_TRANSF_BUFFER.Interprete); 
			sInfo.genere = Byte2String(cfile, (int)POS_IN_TRANSF_BUFFER.Genere);
			sInfo.autore = Byte2String(cfile, (int)POS_IN_TRANSF_BUFFER.Autore);
			sInfo.bpm = BitConverter.ToInt16(cfile, (int)POS_IN_TRANSF_BUFFER.Bpm);
			sInfo.keySign = Byte2String(cfile, (int)POS_IN_TRANSF_BUFFER.KeySign);
			sInfo.length = BitConverter.ToInt32(cfile, (int)POS_IN_TRANSF_BUFFER.Length);
			sInfo.marker = (cfile[552] == 1);
			sInfo.format = BitConverter.ToInt16(cfile, (int)POS_IN_TRANSF_BUFFER.Format);
			sInfo.path = Byte2String(cfile, (int)POS_IN_TRANSF_BUFFER.Path); 
			sInfo.filename = Byte2String(cfile, (int)POS_IN_TRANSF_BUFFER.Filename); 
			sInfo.type = EntryType.File; 
			return;
		}

		public static int FindStringInFastSongDb(string pattern, int mode, byte[] result)
		{
			// Length + 10 bytes always leave room for the whole pattern and its terminator. This
			// search and the path searches below keep the pattern's case. Delete, exact search,
			// find-and-change, path lookup and the old path in SaveMove upper-case it first.
			byte[]  cfile = new byte[pattern.Length+10];

			String2Byte(pattern, cfile);
			return(findStringInFastSongDb(cfile, mode, result));
		}

		public static int FindInitInFastSongDb(string pattern, int mode, byte[] result)
		{
			byte[]  cfile = new byte[pattern.Length+10];

			String2Byte(pattern, cfile);
			// Only the first byte of the encoded pattern reaches the DLL. An empty pattern
			// therefore sends the terminator, 0.
			return(findInitInFastSongDb(cfile[0], mode, result));
		}

		public static int DeleteSongInFastSongDb(string pattern)
		{
		 	byte[]  cfile = new byte[pattern.Length+10];

			String2Byte(pattern.ToUpper(), cfile);
			return(deleteSongInFastSongDb(cfile));
		}

		public static int DeleteExtSongs()
		{
            // Forwards to deleteSongExtFastSongDb and returns its result.
            return (deleteSongExtFastSongDb());
		}	


		public static int FindExactStringInFastSongDb(string pattern, int mode, byte[] result)
		{
			byte[] cfile = new byte[pattern.Length+10];
			
			String2Byte(pattern.ToUpper(), cfile);
			return(findExactStringFastSongDb(cfile, mode, result));
		}

		public static int FindStringInPathFastSongDb(string path, string pattern, int mode, byte[] result)
		{
			byte[] cpath = new byte[path.Length+10];
			byte[]	cp = new byte[pattern.Length+10];
			
			String2Byte(path, cpath);
			String2Byte(pattern, cp);
			return(findStringInPathFastSongDb(cpath, cp, mode, result));
		}

		public static int SaveMoveFastSongDb (string path, string newPath)
		{
			byte[] cp = new byte[path.Length+10];
			byte[] cpath = new byte[newPath.Length+10];
			
			// The old path is upper-cased for matching, while the new path is stored exactly as
			// given.
			String2Byte(path.ToUpper(), cp);
			String2Byte(newPath, cpath);
			
			return(saveMoveFastSongDb(cp, cpath));
				
			}

		public static int FindStringInPathInitFastSongDb (string path, string pattern, int mode, byte[] result)
		{
			byte[] cpath = new byte[path.Length+10];
			byte[]	cp = new byte[pattern.Length+10];
			
			String2Byte(path, cpath);
			String2Byte(pattern, cp);
			return(findStringInPathInitFastSongDb(cpath, cp, mode, result));
			}

		public static int FindAndChangeStringFastSongDb (string pattern, int modeFind, string newVal, int modeChange)
		{
			byte[] cpattern = new byte[pattern.Length+10];
			byte[] cnewVal = new byte[newVal.Length+10];
			
			// The pattern is upper-cased for matching, while the replacement value keeps its case.
			String2Byte(pattern.ToUpper(), cpattern);
			String2Byte(newVal, cnewVal);
			
			return(findAndChangeStringFastSongDb(cpattern, modeFind, cnewVal, modeChange));
		}

 		public static int FindPathInFastSongDb(string path, byte[] result)
		{
			byte[] cp = new byte[path.Length+10];
			String2Byte(path.ToUpper(), cp);
			return(findPathFastSongDb(cp, result));
		}

		public static int getFamilyFromPrgChg(int prgChg, int bank)
		{
			return(getInstrumentFamily(prgChg, bank));
		}

		public static byte[][] GetTrackNote(int nBar)
		{
			// The native buffer holds 32 rows of 550 bytes (17600 bytes in total), so nBar is
			// capped at 550. Row i starts at 550 * i: with nBar 100, res[3] is buff[1650..1749].
			if(nBar > 550) nBar = 550;
			byte[] buff = new byte[17600];
			byte[][] res = new byte[32][];
			

			IntPtr source = getTrackNoteBuffer();
			Marshal.Copy(source, buff, 0, buff.Length);

			for(int i=0; i<32; i++)
			{
				res[i] = new byte[nBar];
				Array.Copy(buff, 550*i, res[i], 0, nBar);
			}
			return res;
		}

		public static int GetBarBeat(ref SongInfos sInfo, string nomeFile)
		{
			// Returns only the number of bar positions reported by the DLL.
			return (getNumPosBar());
		}

		/// <summary>
		/// Reads n 8-byte records. In each one, Bar and Beat are 16-bit and Tick is 32-bit, all
		/// little-endian: 03 00 01 00 80 01 00 00 gives Bar 3, Beat 1, Tick 384. The buffer has
		/// room for two extra records, which stay zero. When n is 0 the result is an empty array.
		/// </summary>
		public static int GetBarBeatPosition(out BarPositions[] barPosition)
		{
			int n = getNumPosBar();
			barPosition = new BarPositions[n];
			byte[] buff = new byte[8*(n+2)];
			int pos;

			IntPtr source = getPosBarStructPtr();
			Marshal.Copy(source, buff, 0, 8*n);
			for(int i=0; i<n; i++)
			{
				pos = i*8;
				barPosition[i].Bar = buff[pos] + (buff[pos+1]<<8);
				pos += 2;
				barPosition[i].Beat = buff[pos] + (buff[pos+1]<<8);
				pos += 2;
				barPosition[i].Tick = buff[pos] + (buff[pos+1]<<8) + (buff[pos+2]<<16) + (buff[pos+3]<<24);
			}
			return n;
		}
	}


}
