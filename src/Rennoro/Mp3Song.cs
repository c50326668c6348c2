/*
 * Streams an MP3 file in fixed-size blocks and keeps timing figures for it. OpenAndSeekMusic
 * probes the start of the file through ExtractInterface.NormalizeMp3, which receives Mp3Control by
 * ref. It then reopens the file at the audio offset, skips the leading blank when SkipBlank is
 * set, and derives the duration from the bit rate. ReadNextBuffer hands out MP3_BLOCK_LEN-byte
 * blocks, looping or zero-padding at the end. A ten-entry ring of tick deltas between sends gives
 * an average interval, ExtractText shifts lyric timings by the skipped blank, and Close waits for
 * any block read in progress before releasing the file.
 */
using System;

namespace Rennoro
{
	public class Mp3Song
	{
		#region Variables and properties
		public struct MP3_CONTROL
		{
			public byte [] buffer;
			public int offset;
			public int size;
			public int kBitRate;
			public int blankSize;
			public int blank_mSec;	// used only to allign lyrics to the song when skipBlank is true
			public int mSecDuration;
			public int mSecElapsed;
			public int filePosition;
			public int tElapsedSinceLastSend;
			public bool accessing;
		};
		public int MP3_BLOCK_LEN;
		public MP3_CONTROL Mp3Control;
		public int channel;
		public bool EndOfSong;
		public bool LoopMode;
		private bool inUse;
		public bool InUse { get{return inUse;} }
		public void SkipThisTimeSinceLastSend()
		{
			skipThisDelta = true;
		}
		public int UpdateTimeSinceLastSend()
		{
			int currTick = Environment.TickCount;
			int delta = currTick-lastTick;
			lastTick = currTick;
			// After initDeltaArray, indx is -1, so the first call only sets lastTick and stores
			// nothing. Later calls fill slots 0..9 and wrap, except for one call skipped by each
			// SkipThisTimeSinceLastSend.
			if (indx < 0)
				indx++;
			else if (!skipThisDelta)
			{
				deltaArray[indx++] = delta;
				if (indx >= deltaArray.Length)
					indx = 0;
			}
			Mp3Control.tElapsedSinceLastSend = 0;
			skipThisDelta = false;
			return delta; 
		}
		public int AverageTimeElapsedSinceLastSend
		{
			get
			{
				// Averages only the slots holding a delta, skipping -1: slots 40 and 60 with the
				// rest empty give 50; with no slot filled it returns 5000.
				int n = 0, s = 0;
				for (int i=0; i<deltaArray.Length; i++)
				{
					if (deltaArray[i] >= 0)
					{
						n++;
						s += deltaArray[i];
					}
				}
				if (n == 0)
					return 5000;
				s /= n;
				return s;
			}
		}
		private MyFileStream song;
		private System.IO.FileInfo f;
		public string PathFile;
		private int [] deltaArray;
		private int indx;
		private int lastTick;
		private bool skipThisDelta;
		private void initDeltaArray()
		{
			indx = -1;
			for (int i=0; i<deltaArray.Length; i++)
				deltaArray[i] = -1;
		}

		#endregion
		public bool SkipBlank = true;
		public Mp3Song(int lenMp3Block)
		{
			Mp3Control = new MP3_CONTROL();
			channel = -1;
			MP3_BLOCK_LEN = lenMp3Block;
			deltaArray = new int[10];
			initDeltaArray();
		}
		private void SeekFile(int pos)
		{
			song.Seek(pos,System.IO.SeekOrigin.Begin);
			EndOfSong = false;
			Mp3Control.filePosition = pos;
		}
		public void Rewind()
		{
			SeekFile(Mp3Control.offset);
		}
		public void Seek(long mSecPosition)
		{
			// kbit/s equals bits per ms, so the byte position is ms × kBitRate / 8 past the audio
			// offset: 1000 ms at 128 gives 16000 bytes.
			long pos = mSecPosition * Mp3Control.kBitRate / 8 + Mp3Control.offset;
			SeekFile((int)pos);
		}
		public MP3_ERROR OpenAndSeekMusic(string path)
		{
			if (!System.IO.File.Exists(path)) return MP3_ERROR.FILE_NOT_FOUND;
			f = new System.IO.FileInfo(path);
			song = new MyFileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			PathFile = path;
			// The first probe reads at most 512 KB; a NormalizeMp3 result of 0 triggers a second
			// probe of up to 1.5 MB.
			int len = ((int)f.Length > 512*1024) ? 512*1024 : (int)f.Length;
			byte [] buffer = new byte[len];
			song.Read(buffer,0,len);
			song.Close();
			int errOffset = ExtractInterface.NormalizeMp3(buffer, buffer.Length, ref Mp3Control);
			if (errOffset == 0)
			{
				len = ((int)f.Length > 512*1024*3) ? 512*1024*3 : (int)f.Length;
				buffer = new byte[len];
				song = new MyFileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				song.Read(buffer,0,len);
				song.Close();
				errOffset = ExtractInterface.NormalizeMp3(buffer, buffer.Length, ref Mp3Control);
			}
			// A positive result means success; -3 and -4 map to NOT_SUPPORTED, and any other value
			// to INVALID_DATA.
			if (errOffset > 0)
			{
				song = new MyFileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				this.Rewind();
				if (SkipBlank && Mp3Control.blankSize > 0)
				{
					song.Seek(Mp3Control.blankSize,System.IO.SeekOrigin.Current);
					Mp3Control.filePosition += Mp3Control.blankSize;
				}
				Mp3Control.size = (int)f.Length;
				if (Mp3Control.kBitRate <= 0)
				{
					return MP3_ERROR.INVALID_DATA;
				}
				// Duration in ms from the audio bytes: 4,000,000 bytes past the offset at 128
				// kbit/s gives 250000 ms.
				Mp3Control.mSecDuration = (Mp3Control.size-Mp3Control.offset)*8/Mp3Control.kBitRate;
				if (SkipBlank)
					Mp3Control.mSecDuration -= Mp3Control.blank_mSec;
				Mp3Control.mSecElapsed = 0;
				inUse = true;
				return MP3_ERROR.NONE;
			}
			else if (errOffset == -3 || errOffset == -4)
				return MP3_ERROR.NOT_SUPPORTED;
			return MP3_ERROR.INVALID_DATA;
		}
		public void ExtractText(ref System.Collections.ArrayList lines, ref System.Collections.ArrayList Coloring)
		{
			int t;
			System.IO.FileInfo info = new System.IO.FileInfo(PathFile);
			byte[] buffer;
			if (info.Length > 512*1024)
			{
				/* we need to extract some of the song's clews to extract the karaoke */
				MyFileStream srcFile = new MyFileStream(PathFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				buffer = new byte[512*1024];
				// A large file is read as its first 256 KB and last 256 KB joined in one 512 KB
				// buffer.
				srcFile.Read(buffer,0,256*1024);		/* 1st half - we need to take the tags (if any) into account */
				srcFile.Seek(-256*1024,System.IO.SeekOrigin.End);
				srcFile.Read(buffer,256*1024,256*1024);	/* last half */
				srcFile.Close();
			}
			else
			{
				MyFileStream srcFile = new MyFileStream(PathFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				buffer = new byte[info.Length];
				srcFile.Read(buffer,0,(int)info.Length);
				srcFile.Close();
			}
			ExtractInterface.GetMp3TextLinesStruct(buffer);
			ExtractInterface.GetTextLinesStruct(ref lines);
			ExtractInterface.GetTextSylStruct(ref Coloring);
			if (SkipBlank && Mp3Control.blank_mSec > 10)
			{
				uint tm = 50;
				for (int i=0; i<(int)lines.Count; i++)
				{
					TEXT_EV txt;
					txt = (TEXT_EV)lines[i];
					// Ticks count 10 ms units, so blank_mSec is divided by 10: a 2000 ms blank
					// moves each tick back by 200. Events that would go negative are spread at 50,
					// 100, 150 and so on, in order, instead of all landing on one tick.
					t = (int)txt.Tick - Mp3Control.blank_mSec/10;
					if (t < 0)
					{
						txt.Tick = tm;
						tm += 50;
					}
					else
						txt.Tick = (uint)t;
					lines[i] = txt;
				}
				tm = 50;
				for (int i=0; i<(int)Coloring.Count; i++)
				{
					SYL_EV syl;
					syl = (SYL_EV)Coloring[i];
					t = (int)syl.Tick - Mp3Control.blank_mSec/10;
					if (t < 0)
					{
						syl.Tick = tm;
						tm += 50;
					}
					else syl.Tick = (uint)t;
					Coloring[i] = syl;
				}
			}
		}
		public MP3_CONTROL ReadNextBuffer(ref byte[] buffer)
		{
			Mp3Control.accessing = true;
			int b = song.Read(buffer,0,MP3_BLOCK_LEN);
			// filePosition advances by a full block even when fewer bytes were read.
			Mp3Control.filePosition += MP3_BLOCK_LEN;
			if (b < MP3_BLOCK_LEN)
				if (LoopMode)
				{
					/* we need to continue from beginning */
					DebugPrint.Push("Restarting...",Environment.TickCount);
					this.Rewind();
					// Fills the rest of the block from the audio start, so each block handed out
					// in loop mode is full.
					song.Read(buffer,b,MP3_BLOCK_LEN-b);	/* its a *must*... for notification loop */
					Mp3Control.filePosition += MP3_BLOCK_LEN;
				}
				else
				{ 
					//clearing the part of buffer only if the mp3 song is ended
					Array.Clear(buffer,b,MP3_BLOCK_LEN-b);
					EndOfSong = true;
				}
			Mp3Control.buffer = buffer;
			Mp3Control.accessing = false;
			return Mp3Control;
		}
		public void  Close()
		{
			// Polls every 20 ms until ReadNextBuffer clears accessing, so the stream is not closed
			// in the middle of a read.
			while (Mp3Control.accessing)
				System.Threading.Thread.Sleep(20);
			inUse = false;
			if (song != null)
			{
				song.Close();
				song = null;
				DebugPrint.WriteLine("File handle erased");
			}
			initDeltaArray();
		}
	}
}
