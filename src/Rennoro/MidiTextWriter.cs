using System;
using System.Collections;

namespace Rennoro
{
	/// <summary>
	/// Midifile lyrics syllables coloration datas
	/// </summary>
	internal class MidiTextWriter
	{
		#region Private data and methods

		/// <summary>
		/// The three builders share these fields, so only one track can be built at a time and each
		/// builder resets them before writing.
		/// </summary>
		static byte[]	track;
		static int		Position;
		static int		ActualTime;

		/// <summary>
		/// Writes a Delta-time in the midi track
		/// </summary>
		/// <param name="dt">Tick value of the delta time</param>
		/// <returns>the position in bytes in the track where data was written</returns>
		static int WriteMidiDeltaTime (int dt)
		{
			int val;
			bool f = false;

			// A negative delta is clamped to zero, but ActualTime still advances by this clamped
			// value, so a late event does not move time backwards.
			if (dt < 0) dt = 0;

			int delta = dt;
			// Writes a MIDI variable-length quantity of at most three bytes, seven bits per byte,
			// with the high bit set on every byte but the last. For example, 200 ticks gives 0x81
			// 0x48.
			if (delta >= 0x4000)
			{
				val = delta / 0x4000;
				track[Position++] = (byte)(val | 0x80);
				delta -= (0x4000 * val);
				f = true;
			}
			// Once a high byte has been written, the middle byte is needed even when it is zero,
			// so that the value keeps its place. For example, 0x4000 gives 0x81 0x80 0x00.
			if (delta >= 0x80 || f == true) 
			{
				val = delta / 0x80;
				track[Position++] = (byte)(val | 0x80);
				delta -= (0x80 * val);
			}
			track[Position++] = (byte)delta;
			ActualTime += dt;

			return Position;
		}

		/// <summary>
		/// Writes a Marker Event in the track
		/// </summary>
		/// <param name="DeltaT">the delta time</param>
		/// <param name="marker">the marker string</param>
		/// <returns>the position in bytes in the track where data was written</returns>
		static int WriteMidiMarker (int DeltaT, string marker)
		{
			WriteMidiDeltaTime (DeltaT);

			// The length is written as one byte and each char is cut to its low byte, so the
			// marker text is expected to be single-byte and shorter than 256 characters.
			int len = marker.Length;

			track[Position++] = 0xff;
			track[Position++] = 6;
			track[Position++] = (byte)len;

			char[] cArr = marker.ToCharArray ();
			foreach (char c in cArr)
				track[Position++] = (byte)c;

			return Position;
		}

		/// <summary>
		/// Writes a Lyrics Event in the track
		/// </summary>
		/// <param name="str">the lyrics string</param>
		/// <param name="newLine">a boolean defining if the line must be followed by a newline code</param>
		/// <returns>the position in bytes in the track where data was written</returns>
		static int WriteMidiLyrics (string str, bool newLine)
		{
			int len = str.Length;

			track[Position++] = 0xff;
			track[Position++] = 5;
			track[Position++] = (byte)len;

			char[] cArr = str.ToCharArray ();
			foreach (char c in cArr)
				track[Position++] = (byte)c;

			if (newLine)
			{
				// This appends a zero delta time and a one-character lyric holding a carriage
				// return, which ends the displayed line.
				track[Position++] = 0;
				track[Position++] = 0xff;
				track[Position++] = 5;
				track[Position++] = 1;
				track[Position++] = 0x0d;
			}

			return Position;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Creates a midi color/Lyrics track from a textliles list
		/// </summary>
		/// <param name="textLines">The lines list</param>
		/// <param name="colorList">The colored parts list</param>
		/// <returns>the track datas</returns>
		public static int CreateLyricsTxtMidiTrk (ArrayList textLines, ArrayList colorList, out byte[] Track) 
		{
			Track = new byte[65536];
			track = Track;
			track[0] = (byte)'M';
			track[1] = (byte)'T';
			track[2] = (byte)'r';
			track[3] = (byte)'k';

			int deltaT, tickPosition;
			TEXT_EV evText;
			string str;
			int row, offset, start;
			int i, len, pos;
			SYL_EV evColor;

			// init local variables
			deltaT = 0;
			start = 0;
			row = -1;
			offset = 0;
			ActualTime = 0;
			// The first eight bytes hold the "MTrk" tag and the four-byte length that is written
			// at the end.
			Position = 4 + 4;

			//
			// Compute new midi track with Lyrics events
			//

			len = textLines.Count;
			// The loop ends only when the last text line has been emitted. Steps that synthesise
			// an event decrement i, so a colour event can be read again on the next pass.
			for (i=0; row+1 < len || offset < ((TEXT_EV)textLines[row]).Text.Length; i++)
			{
				// get the next super color event
				if (i < colorList.Count)
					evColor = (SYL_EV)colorList[i];
				else if (colorList.Count > 0)
					evColor = (SYL_EV)colorList[colorList.Count-1];
				else {evColor = new SYL_EV(); evColor.row = (short)(row+1);  evColor.offset = 127; evColor.Tick = ((TEXT_EV)(textLines[evColor.row])).Tick;}

				// If rows were skipped, or the colour events have run out, a whole-line event for
				// the next row is made at that line's own tick. This way every line is written
				// even when it has no colour events.
				if (evColor.row > row+1 || i >= colorList.Count)
				{
					evColor = new SYL_EV();
					evColor.row = (short)Math.Min(row+1, len-1);
					evColor.offset = 127;						// force to display next line
					evColor.Tick = ((TEXT_EV)(textLines[(int)evColor.row])).Tick;	// force delaTa Time to be 0
					i--;
				}

				// compute delta Time in ticks
				tickPosition = (int)evColor.Tick;
				deltaT = tickPosition - ActualTime;

				// get the text part
				evText = (TEXT_EV)(textLines[(int)evColor.row]);
				if (evColor.row != row) start = 0;

				if (evColor.offset == 127)
				{
					// This skips a full-line event for a row that is already complete, so the line
					// and its newline are not written twice.
					if (row == evColor.row && offset == evText.Text.Length) continue;

					offset = evText.Text.Length;
				}
				else
				{
					// convert offset register to character position in the text line
					pos = evColor.offset;
					offset = 0;
					while (offset < evText.Text.Length && pos > 0)
					{
						if (evText.Text[offset] != ' ') pos--;
						offset++;
					}
				}

				// if correct range, write the lyrics part with its delta time
				if (offset >= start && offset <= evText.Text.Length)
				{
					str = evText.Text.Substring (start, offset-start);
					start = offset;
					row = evColor.row;
					WriteMidiDeltaTime (deltaT);
					WriteMidiLyrics (str, (offset == evText.Text.Length ? true:false));
				}
			}

			// Write End of track
			track[Position++] = 0;
			track[Position++] = 0xff;
			track[Position++] = 0x2f;
			track[Position++] = 0x00;

			// Write the track length
			int val = Position;
			track[4] = (byte)(val >> 24);
			val = val & 0x00ffffff;
			track[5] = (byte)(val >> 16);
			val = val & 0x0000ffff;
			track[6] = (byte)(val >> 8);
			val = val & 0x000000ff;
			track[7] = (byte)(val);

			// The value returned is Position plus 8.
			return Position+8;
		}

		/// <summary>
		/// Writes an MideRio color control change.
		/// </summary>
		/// <param name="deltaT">DeltaTime in ticks</param>
		/// <param name="val">val to send</param>
		static int WriteMideRioColorCC (int deltaT, byte val)
		{
			WriteMidiDeltaTime (deltaT);

			//write command
			track[Position++] = 0xb0;
			//write parameter code CC1F
			track[Position++] = 31;
			// Write val
			track[Position++] = val;

			return Position;
		}
		/// <summary>
		/// Miderio SysEx message codes
		/// </summary>
		enum MideRioSysExCode
		{
			START = 0,
			CLR = 3,
			LINE_1 = 4,
			LINE_2 = 5,
			LINE_3 = 6,
			LINE_4 = 7,
			SELECT_ROW = 8,
			INIT = 0x44
		}

		/// <summary>
		/// Write SysEx MideRio message
		/// </summary>
		/// <param name="deltaT">deltatime in ticks</param>
		/// <param name="code">Miderio SysEx message code</param>
		static int WriteMideRioSysEx (int deltaT, string str, MideRioSysExCode code)
		{
			// Write delta time
			WriteMidiDeltaTime (deltaT);

			// SysEx start code
			track[Position++] = 0xf0;
			// save position to write data length at the end
			int posLength = Position;
			// This is a placeholder for the data length. It is overwritten only when text follows,
			// so a message without text keeps a length of 6.
			track[Position++] = 6;
			track[Position++] = 0x00;		// Manufacturer code
			track[Position++] = 0x20;		// Manufacturer code
			track[Position++] = 0x24;		// Device code
			track[Position++] = 0x00;		// Product code
			track[Position++] = (byte)code;	// Message code
			// Write Text to send
			if (str != null)
			{
				int length = 6;
				char[] cArr = str.Trim().ToCharArray();
				foreach (char c in cArr)
					track[Position++] = (byte)c;
				// Write data length
				track[posLength] = (byte)(length + cArr.Length);
			}

			// SysEx end code
			track[Position++] = 0xf7;

			return Position;
		}
		static int WriteMideRioSysEx (int deltaT, MideRioSysExCode code)
		{
			return WriteMideRioSysEx (deltaT, null, code);
		}
		/// <summary>
		/// Creates a MidiShare Miderio text midi Track
		/// </summary>
		/// <param name="textLines"></param>
		/// <param name="colorList"></param>
		public static int CreateMideRioTxtMidiTrk (ArrayList textLines, ArrayList colorList, out byte[] Track)
		{
			Track = new byte[65536];
			track = Track;
			// Track Header
			track[0] = (byte)'M';
			track[1] = (byte)'T';
			track[2] = (byte)'r';
			track[3] = (byte)'k';

			// Init local position and time pointers
			Position = 4 + 4;
			ActualTime = 0;

			// init miderio
			WriteMideRioSysEx (0, MideRioSysExCode.INIT);

			// Send current lines to Miderio display
			WriteMideRioSysEx (10, MideRioSysExCode.START);
			WriteMideRioSysEx (10, MideRioSysExCode.CLR);
			// Init color
			WriteMideRioColorCC (0, (byte)127);

			// Send lines
			TEXT_EV evText = (TEXT_EV)textLines[0];
			// The first line goes out 200 ticks after the header messages. Later lines follow 5
			// ticks apart.
			int deltaT = 200;
			// Lines are sent in groups of four, one per display line. textLines must not be empty,
			// because element 0 is read above.
			for (int i=0; i<textLines.Count; i+=4)
			{
				// Send 4 lines of text
				int j;
				for (j=0; j<4; j++)
				{
					if (i+j >= textLines.Count) break;

					evText = (TEXT_EV)textLines[i+j];
					WriteMideRioSysEx (deltaT, evText.Text, MideRioSysExCode.LINE_1+j);
					deltaT = 5;		// Reset last line deltatime;
				}
				// select the current row
				for (int k=0; k<j; k++)
				{
					evText = (TEXT_EV)textLines[i+k];
					WriteMideRioSysEx ((int)(evText.Tick) - ActualTime, MideRioSysExCode.SELECT_ROW);
					// Send Color CC n31 val
					for (int n=0; n < colorList.Count; n++)
					{
						SYL_EV evColor = (SYL_EV)colorList[n];
						// This assumes colorList is sorted by row, since the scan stops at the
						// first event for a later row.
						if (evColor.row == i+k)
							WriteMideRioColorCC ((int)(evColor.Tick) - ActualTime, (byte)evColor.offset);
						if (evColor.row > i+k) break;
					}
				}
			}

			// Write End of track
			track[Position++] = 0;
			track[Position++] = 0xff;
			track[Position++] = 0x2f;
			track[Position++] = 0x00;

			// Write the track length
			int val = Position;
			track[4] = (byte)(val >> 24);
			val = val & 0x00ffffff;
			track[5] = (byte)(val >> 16);
			val = val & 0x0000ffff;
			track[6] = (byte)(val >> 8);
			val = val & 0x000000ff;
			track[7] = (byte)(val);

			return Position+8;
		}

		public static int CreateMarkersMidiTrk (ArrayList markersList, out byte[] Track)
		{
			Track = new byte[32768];
			track = Track;
			// Track Header
			track[0] = (byte)'M';
			track[1] = (byte)'T';
			track[2] = (byte)'r';
			track[3] = (byte)'k';

			// init local variables
			ActualTime = 0;
			Position = 8;

			MARKER_EV evMarker;
			for (int i=0; i<markersList.Count; i++)
			{
				evMarker = (MARKER_EV)markersList[i];
				// compute delta Time in ticks
				int tickP = evMarker.Tick;
				int deltaT = tickP - ActualTime;
				Position = WriteMidiMarker (deltaT, evMarker.Name);
			}

			// Write End of track
			track[Position++] = 0;
			track[Position++] = 0xff;
			track[Position++] = 0x2f;
			track[Position++] = 0x00;

			// Write the track length
			int val = Position;
			track[4] = (byte)(val >> 24);
			val = val & 0x00ffffff;
			track[5] = (byte)(val >> 16);
			val = val & 0x0000ffff;
			track[6] = (byte)(val >> 8);
			val = val & 0x000000ff;
			track[7] = (byte)(val);

			return Position+8;
		}

		#endregion
	}
}
