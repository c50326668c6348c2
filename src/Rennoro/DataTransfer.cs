/*
 * Sends data blocks to a device through native ComDLL calls, paced by a hardware handshake line
 * that cts_ready reports. _sendMemoryBlock first takes the static busy flag and waits for the line
 * to show ready. It then writes a start word, waits for the line to drop, writes two header words
 * carrying the length and block type, waits for ready again, streams the payload and ends with
 * trailer words and an optional footer handshake. SendMemoryBlock wraps one such transfer in up to
 * three attempts, counting failures and raising ErrorTransfer. The higher-level methods fill a
 * buffer, mostly from ExtractInterface or Setup, pick a BlockType and hand it to SendMemoryBlock.
 */
using System;
using System.Runtime.InteropServices;

namespace Rennoro
{
    public class DataTransfer
    {
        /// <summary>
        /// The block type travels in the third byte of the second header word built in
        /// _sendMemoryBlock. Numbering starts at 1, so MAIN_SMF_BUFFER is 1 and GENERAL_SETUP is
        /// 12.
        /// </summary>
        public enum BlockType
        {
            MAIN_SMF_BUFFER = 1,
            SECOND_SMF_BUFFER,
            MAIN_MFI_BUFFER,
            MAIN_STREAM_BUFFER,
            MAIN_INFO_BUFFER,
            MAIN_DB_BUFFER,
            CONTINUE_BUFFER,
            /// <summary>
            /// SendMp3Block adds its channel to this value, so channels 0, 1 and 2 give
            /// HALF_MP3_BUFFER1, 2 and 3 (8, 9 and 10).
            /// </summary>
            HALF_MP3_BUFFER1 ,
            HALF_MP3_BUFFER2,
            HALF_MP3_BUFFER3,
            MIDI_POSITIONS,
            GENERAL_SETUP,

            /// <summary>
            /// Each NEXT_ type is its MAIN_ counterpart plus 16: NEXT_MFI_BUFFER is 3 + 16 = 19,
            /// followed by 20, 21 and 22 for stream, info and dB, so the pair differs only in bit
            /// 4.
            /// </summary>
            NEXT_MFI_BUFFER = MAIN_MFI_BUFFER + 16,
            NEXT_STREAM_BUFFER,
            NEXT_INFO_BUFFER,
            NEXT_DB_BUFFER

        }
        /// <summary>
        /// Static, so it is shared by every DataTransfer instance. It is tested and set together
        /// by ComInterface.TryTake, so only one thread can take it at a time.
        /// </summary>
        static bool busy = false;
        /// <summary>
        /// Serialises the loader reset and loader check calls on this instance; block transfers are
        /// guarded by busy, not by this lock.
        /// </summary>
        private object thisLock = new Object();

        /// <summary>
        /// First word of every block, written once the handshake line reports ready; the device
        /// answers by dropping the line.
        /// </summary>
        private const Int32 START_SPI_BLK = 0x55555555;
        /// <summary>
        /// Footer word, written only when EndCheckMode is set.
        /// </summary>
        private const Int32 END_SPI_BLK = 0x21842401;
        /// <summary>
        /// Filler word written after the payload; when EndCheckMode is off, two of them end the
        /// block.
        /// </summary>
        private const Int32 NUL_SPI_CODE = 0x00000000;
        public bool timeDebug = true;
        /// <summary>
        /// When true, a block ends with NUL, END_SPI_BLK and NUL plus two more line checks (low,
        /// then high); when false, it ends with two NUL words and no further check.
        /// </summary>
        public bool EndCheckMode = false;
        private ErrorTransferHandler errorTransfer;

        /// <summary>
        /// Incremented once per failed attempt in SendMemoryBlock, so a call that fails all three
        /// attempts adds 3.
        /// </summary>
        public int NumTransferError;

        [DllImport("ComDLL.dll")]
        private static extern bool write_byte(Byte b);

        [DllImport("ComDLL.dll")]
        private static extern int write_buffer(byte[] buffer, int numOfBytes, int offset);

        /// <summary>
        /// Ready2send treats a return of 0 as the device being ready to receive.
        /// </summary>
        [DllImport("ComDLL.dll")]
        private static extern int cts_ready();

        [DllImport("ComDLL.dll")]
        private static extern int enable_hwline();

        [DllImport("ComDLL.dll")]
        private static extern int disable_hwline();
        [DllImport("ComDLL.dll")]
        private static extern int write_spi_buffer(byte[] buffer, int numOfBytes, int offset);

        /// <summary>
        /// Sends one 32-bit word; WriteDWord wraps this and discards the result.
        /// </summary>
        [DllImport("ComDLL.dll")]
        private static extern int write_single_spi(UInt32 val);

        // Create the OnErrorTransfer method to
        // raise the event.
        public event ErrorTransferHandler ErrorTransfer
        {
            add
            {
                // Adding or removing a handler is not atomic, so the instance lock keeps
                // concurrent subscriptions from losing each other's handlers.
                lock (this)
                {
                    errorTransfer += value;
                }
            }
            remove
            {
                lock (this)
                {
                    errorTransfer -= value;
                }
            }
        }

        /// <summary>
        /// Handlers run synchronously on the sending thread between retry attempts of
        /// SendMemoryBlock, so a slow handler delays the next attempt.
        /// </summary>
        public virtual void OnErrorTransfer()
        {
            emptyEventArgs e = new emptyEventArgs();
            if (errorTransfer != null)
            {
                errorTransfer(this, e);
            }
        }

        public static void WriteDWord(UInt32 b)
        {
            write_single_spi(b);
        }
        //*
        //* DATA TRANSFER LIB CONTROL
        //*

        //
        // Subroutine : WriteBuffer
        // @arg : buffer is the array with data to transfer
        // @arg : numOfBytes is the number of bytes to send
        // @arg : offset is the start position of the array with data
        //
        public static int WriteBuffer(byte[] buffer, int numOfBytes, Int32 offset)
        {
            // Hands numOfBytes bytes starting at buffer[offset] to the native side and returns its
            // result unchanged.
            int j = write_spi_buffer(buffer, numOfBytes, offset);
            return j;
        }
        //
        // Subroutine : WaitAndWakeOtherThread
        // @arg : time is the delay to apply
        //
        private void WaitAndWakeOtherThread(Int32 time)
        {
            // Blocks the calling thread for the given milliseconds; SendSongBuffer uses 50 ms
            // between chunks and after the last one.
            System.Threading.Thread.Sleep(time);
        }
        //
        // Subroutine : setCTS
        // @arg : val on / off
        //
        public static void setCTS(bool val)
        {
            // true drives the hardware line through enable_hwline, false through disable_hwline.
            if (val)
                enable_hwline();
            else
                disable_hwline();
        }
        //
        // Function : Ready2send
        // @ret : bool if the data could be sent
        //
        public static bool Ready2send()
        {
            // Any nonzero result from cts_ready counts as not ready.
            int val = cts_ready();
            return (val == 0) ? true : false;
        }
        //
        // Subroutine : FujitsuLoaderReset
        //
        public void FujitsuLoaderReset()
        {
            lock (thisLock)
            {
                // Writes the loader reset word under thisLock, with no handshake check before or
                // after.
                WriteDWord(0xBBCCDDEE);
            }
        }
        //
        // Function : IsFujitsuProgrammed()
        // @ret : bool if fujitsu is active
        //
        public bool IsFujitsuProgrammed()
        {
            Int32 i;
            // Returns true as soon as any step fails and false only when all pass. The line must
            // start ready, drop within about 100 ms (20 polls of 5 ms) after 0xAAAAAAAA, and rise
            // again within about 100 ms after 0xBBBBBBBB.
            DebugPrint.Push("Check Bootloader Fujitsu Active");
            lock (thisLock)
            {
                if (!DataTransfer.Ready2send())
                {
                    DebugPrint.Push("Sync Error {0}, CTS Fail?");
                    return true;
                }
                WriteDWord(0xAAAAAAAA);

                for (i = 0; i < 20 && DataTransfer.Ready2send(); i++)
                {
                    System.Threading.Thread.Sleep(5);
                }
                // Re-reads the line after the loop, so a drop on the last poll still counts.
                if (DataTransfer.Ready2send())
                {
                    DebugPrint.Push("Sync Header Error {0}, CTS Fail?");
                    return true;
                }
                WriteDWord(0xBBBBBBBB);

                for (i = 0; i < 20 && !DataTransfer.Ready2send(); i++)
                {
                    System.Threading.Thread.Sleep(5);
                }
                if (!DataTransfer.Ready2send())
                {
                    DebugPrint.Push("Sync Header Error {0}, CTS Fail?");
                    return true;
                }

                return false;
            }
        }
        //
        // Function : CheckHandShakeLine
        // @arg : value the value to check
        // @arg : time the time to wait for checking
        // @ret : bool
        //
        private bool CheckHandShakeLine(bool value, Int32 time)
        {
            // Polls every 5 ms for at most time polls, so 20 waits about 100 ms and 10 about 50
            // ms. The result is a fresh read, so a line that changes just after the last poll
            // still passes.
            for (Int32 i = 0; ((i < (time)) && (Ready2send() != value)); i++)
            {
                System.Threading.Thread.Sleep(5);
            }
            return (Ready2send() == value);
        }
        /// <summary>
        /// Makes one attempt at one block and reports whether every handshake step passed; retries
        /// are left to SendMemoryBlock.
        /// </summary>
        private bool _sendMemoryBlock(byte[] Buffer, BlockType type, int lenBlock, int offset)
        {
            UInt32 val = 0;
            int len = lenBlock;
            UInt32 first;
            UInt32 second;
            bool returnValue = true;
            int droppedBytes = 0;
            timeDebug = false;

            // Waits for the shared busy flag, retrying every 20 ms with droppedBytes counting the
            // tries. After 51 failed tries (about a second) it returns false without clearing
            // busy, since another caller holds it.
            while (!ComInterface.TryTake(ref busy))
            {
                System.Threading.Thread.Sleep(20);
                if (++droppedBytes > 50)
                {
                    DebugPrint.WriteLine("---------! Data transfer busy ?", type);
                    System.Threading.Thread.Sleep(50);
                    return (false);
                }
            }

            DebugPrint.WriteLine("-----  Start transfer");

            // The device must show ready within about 100 ms before the start word is sent.
            if (!CheckHandShakeLine(true, 20))
            {
                DebugPrint.WriteLine("---------! Sync Error {0}, CTS Fail?", type);
                returnValue = false;
            }
            else
            {
                if (timeDebug) DebugPrint.WriteLine("-----  Ready to receive");
                WriteDWord(START_SPI_BLK);
                // The device acknowledges the start word by dropping the line.
                if (!CheckHandShakeLine(false, 20))
                {
                    DebugPrint.WriteLine("---------! Sync Header Error {0}, CTS Fail?", type);
                    returnValue = false;
                }
                else
                {
                    if (timeDebug) DebugPrint.WriteLine("-----  Header received");
                    // First header word: the low byte is 0xAA, followed by the low three bytes of
                    // the length, least significant first. For lenBlock 19366 (0x4BA6) that gives
                    // 0x004BA6AA; only 24 bits fit, so lengths of 16,777,216 or more lose their
                    // high byte.
                    first = 0xAA;
                    first += (UInt32)((len & 0xFF) << 8);
                    len >>= 8;
                    first += (UInt32)((len & 0xFF) << 16);
                    len >>= 8;
                    first += (UInt32)((len & 0xFF) << 24);
                    WriteDWord(first);

                    // Second header word: val is still 0, so its low two bytes are zero and the
                    // block type fills bits 16 to 23; MAIN_INFO_BUFFER (5) gives 0x00050000.
                    second = (byte)(val & 0xFF);
                    val >>= 8;
                    second += ((val & 0xFF) << 8);
                    val >>= 8;
                    second += ((UInt32)type << 16);

                    WriteDWord(second);
                    // The payload is streamed only after the device raises the line again, within
                    // about 50 ms.
                    if (!CheckHandShakeLine(true, 10))
                    {
                        DebugPrint.WriteLine("---------! DMA Sync Error {0}", type);
                        returnValue = false;
                    }
                    else
                    {
                        if (timeDebug) DebugPrint.WriteLine("-----  DMA Ready");
                        // Sends lenBlock bytes starting at Buffer[offset].
                        WriteBuffer(Buffer, lenBlock, offset);
                        if (timeDebug) DebugPrint.WriteLine("-----  End transfer ");
                        WriteDWord(NUL_SPI_CODE);
                        if (EndCheckMode)
                        {
                            WriteDWord(END_SPI_BLK);
                            if (!CheckHandShakeLine(false, 20))
                            {
                                DebugPrint.WriteLine("---------! Sync Footer Error {0}, CTS Fail?", type);
                                returnValue = false;
                            }
                            else
                            {
                                if (timeDebug) DebugPrint.WriteLine("-----  Sync Footer Ok");
                                WriteDWord(NUL_SPI_CODE);
                                if (!CheckHandShakeLine(true, 20))
                                {
                                    DebugPrint.WriteLine("---------! Last Sync Error {0}, CTS Fail?", type);
                                    returnValue = false;
                                }
                            }
                        }
                        else WriteDWord(NUL_SPI_CODE); // Additional 4 bytes
                        if (returnValue) DebugPrint.WriteLine("-----  Quit Transfer ");
                    }
                }
            }

            // Every path that took busy reaches this line, so the flag is released whether the
            // block passed or failed.
            busy = false;
            return returnValue;
        }
        public bool SendMemoryBlock(byte[] Buffer, BlockType type, int lenBlock)
        {
            return SendMemoryBlock(Buffer, type, lenBlock, 0);
        }
        public bool SendMemoryBlock(byte[] Buffer, BlockType type, int lenBlock, int offset)
        {
            // Makes up to three attempts. After each failed one it counts the error, raises
            // ErrorTransfer and sleeps 100, 200 or 300 ms, including after the last attempt, so a
            // call that fails throughout sleeps 600 ms on top of the handshake waits.
            int[] delayErr = { 100, 200, 300 };

            // tries to send data 3 times
            for (int cntAttempts = 0; cntAttempts < delayErr.Length; cntAttempts++)
            {
                if (_sendMemoryBlock(Buffer, type, lenBlock, offset))
                {
                    return true;
                }
                NumTransferError++;
                OnErrorTransfer();
                System.Threading.Thread.Sleep(delayErr[cntAttempts]);
                DebugPrint.WriteLine("ERROR!! Send Block not valid");
            }
            return false;
        }
        public Int32 SendMp3Block(int offset, ref Mp3Song.MP3_CONTROL Mp3Ctrl, int channel)
        {
            // Sends the whole Mp3Ctrl.buffer length starting at offset. On success the returned
            // offset is advanced by that length; on failure it comes back unchanged, so the caller
            // can resend from the same place.
            Int32 toW = Mp3Ctrl.buffer.Length;
            if (SendMemoryBlock(Mp3Ctrl.buffer, BlockType.HALF_MP3_BUFFER1 + channel,
                          toW, offset))
            {
                return offset + toW;
            }
            return offset;
        }
        public bool ready2transfer
        {
            get
            {
                return DataTransfer.Ready2send();
            }
        }
        public bool PreloadSongBuffer(byte[] Buffer, int nBuff)
        {
            // Always sends exactly 8192 bytes, so Buffer must hold at least that many; nBuff 0
            // selects MAIN_SMF_BUFFER and any other value SECOND_SMF_BUFFER.
            int bsize = 8192;
            timeDebug = true;
            return SendMemoryBlock(Buffer, (nBuff == 0 ? BlockType.MAIN_SMF_BUFFER : BlockType.SECOND_SMF_BUFFER), bsize);
        }
        public bool SendSongBuffer(byte[] Buffer, int n, int nBuff)
        {
            int bsize = 65536;

            int toW = n;

            // Up to 65536 bytes go as a single block; larger buffers are split below.
            if (n <= bsize)
            {
                if (!SendMemoryBlock(Buffer, (nBuff == 0 ? BlockType.MAIN_SMF_BUFFER : BlockType.SECOND_SMF_BUFFER),
                          toW))
                {
                    return false;
                }
            }
            else
            {
                // The first chunk carries the MAIN or SECOND type and every later one
                // CONTINUE_BUFFER. For n = 150000 that is 65536 bytes at offset 0, 65536 at 65536,
                // then the remaining 18928 at 131072, with a 50 ms pause after each full chunk. A
                // failed chunk stops the whole send.
                int left = n;
                int offset = 0;
                BlockType what = (nBuff == 0 ? BlockType.MAIN_SMF_BUFFER : BlockType.SECOND_SMF_BUFFER);
                while (left > 0)
                {
                    DebugPrint.WriteLine("Block {0}", offset);
                    if (left > bsize)
                    {
                        if (!SendMemoryBlock(Buffer, what, bsize, offset))
                        {
                            return false;
                        }
                        offset += bsize;
                        left -= bsize;
                        WaitAndWakeOtherThread(50);
                    }
                    else
                    {
                        if (!SendMemoryBlock(Buffer, what, left, offset))
                        {
                            return false;    // Still some data but size is < at block
                        }
                        else break;
                    }
                    what = BlockType.CONTINUE_BUFFER;
                }
            }
            WaitAndWakeOtherThread(50);
            return true;
        }
        //
        // Function : TransferMfiInfos
        // @arg : buffer from where get mfi infos
        // @arg : block number
        // @ret : bool
        //
        public bool TransferMfiInfos(int block, ref MIDI_INFO midiInformation)
        {

            byte[] buffer = new byte[84];

            // The struct is always fetched with index 0; block only chooses between
            // MAIN_MFI_BUFFER and NEXT_MFI_BUFFER.
            ExtractInterface.GetMfiStruct(buffer, 0);

            // Tpqn is read little-endian from bytes 10 and 11 before the send, so the caller's
            // MIDI_INFO is updated even when the transfer fails.
            midiInformation.Tpqn = (UInt16)(buffer[10] + (buffer[11] << 8));

            timeDebug = true;

            int dataLen = (buffer.Length);

            bool ret = (SendMemoryBlock(buffer, (block == 0 ? BlockType.MAIN_MFI_BUFFER : BlockType.NEXT_MFI_BUFFER), dataLen));
            return ret;
        }
        private bool transferMidiStreamData(int block, byte[] midiStream)
        {
            int dataLen = (int)(midiStream.Length);
            bool ret = (SendMemoryBlock(midiStream, (block == 0 ? BlockType.MAIN_STREAM_BUFFER : BlockType.NEXT_STREAM_BUFFER),
                      dataLen));
            return ret;
        }
        //
        // Function : TransferMidiStream
        // @arg : buffer from where get info
        // @arg : block number
        // @ret : bool
        //
        public bool TransferMidiStream(int block)
        {
            // The 44-byte stream struct is sent as fetched; the overloads below patch fields into
            // it first.
            byte[] buffer = new byte[44];
            ExtractInterface.GetMidiStreamStruct(buffer, block);
            return transferMidiStreamData(block, buffer);
        }
        public bool TransferMidiStream(int block, int bpm)
        {
            byte[] buffer = new byte[44];
            ExtractInterface.GetMidiStreamStruct(buffer, block);
            // bpm goes into bytes 4 and 5, low byte first, keeping only its low 16 bits: 120
            // becomes 0x78 0x00.
            buffer[4] = (byte)(bpm & 0xFF);
            buffer[5] = (byte)(bpm >> 8);
            return transferMidiStreamData(block, buffer);
        }
        public bool TransferMidiStream(int block, int deltaBpm, int key)
        {
            byte[] buffer = new byte[44];
            ExtractInterface.GetMidiStreamStruct(buffer, block);
            // key fills bytes 10 and 11 and deltaBpm bytes 6 and 7, low byte first. Negative
            // values keep their two's-complement form, so a deltaBpm of -5 is written as 0xFB
            // 0xFF.
            buffer[10] = (byte)(key & 0xFF);
            buffer[11] = (byte)(key >> 8);
            buffer[6] = (byte)(deltaBpm & 0xFF);
            buffer[7] = (byte)(deltaBpm >> 8);
            return transferMidiStreamData(block, buffer);
        }

        public bool TransferMidiStream(int block, int deltaBpm, int key, int bpm)
        {
            byte[] buffer = new byte[44];
            ExtractInterface.GetMidiStreamStruct(buffer, block);
            // Combines the patches of the other overloads: bpm at 4 and 5, deltaBpm at 6 and 7,
            // key at 10 and 11.
            buffer[4] = (byte)(bpm & 0xFF);
            buffer[5] = (byte)(bpm >> 8);
            buffer[10] = (byte)(key & 0xFF);
            buffer[11] = (byte)(key >> 8);
            buffer[6] = (byte)(deltaBpm & 0xFF);
            buffer[7] = (byte)(deltaBpm >> 8);
            return transferMidiStreamData(block, buffer);
        }
        //
        // Function : TransferMidiInfos
        // @arg : buffer from where get info
        // @arg : block number
        // @ret : bool
        //

        public bool TransferMidiInfos(int block, ref MIDI_INFO midiInformation)
        {
            byte[] buffer = new byte[19366]; // 8+(0xbf0-8)/32*20=19366

            ExtractInterface.GetMidiInfoStruct(buffer, block);

            // TotalBars comes from bytes 20 and 21 and TotalTick from bytes 28 to 31,
            // little-endian; both are stored before the send, whatever its result.
            midiInformation.TotalBars = (UInt16)(buffer[20] + (buffer[21] << 8));
            midiInformation.TotalTick = (buffer[28] + (buffer[29] << 8)
                                           + (buffer[30] << 16) + (buffer[31] << 24));

            int dataLen = ((buffer.Length));

            bool ret = (SendMemoryBlock(buffer, (block == 0 ? BlockType.MAIN_INFO_BUFFER : BlockType.NEXT_INFO_BUFFER), dataLen));
            return ret;
        }

        public bool TransferMidiPositions()
        {
            int timeBarsLen = ExtractInterface.getTimeBars();
            int offsetLen = ExtractInterface.getOffsetBars();
            // The two lengths from ExtractInterface size a single buffer, which GetMidiPositions
            // fills and which goes out as one MIDI_POSITIONS block.
            byte[] tmpBuffer = new byte[timeBarsLen + offsetLen];

            ExtractInterface.GetMidiPositions(tmpBuffer, timeBarsLen, offsetLen);

            int dataLen = tmpBuffer.Length;

            bool ret = (SendMemoryBlock(tmpBuffer, BlockType.MIDI_POSITIONS,
                                         dataLen));

            return ret;
        }
        //
        // Function : TransferdBInfos
        // @arg : buffer from where get info
        // @arg : block number
        // @ret : bool
        //
        public bool TransferdBInfos(int block)
        {
            int dataLen;
            byte[] tmpBuffer;
            // GetDbStruct supplies the array, so its length, not a fixed size, sets the block
            // length.
            ExtractInterface.GetDbStruct(out tmpBuffer);
            dataLen = tmpBuffer.Length;

            bool ret = (SendMemoryBlock(tmpBuffer, (block == 0 ? BlockType.MAIN_DB_BUFFER : BlockType.NEXT_DB_BUFFER),
                                        dataLen));
            return ret;
        }
        public bool TransferdBInfos(int block, out byte[] dB)
        {
            int dataLen;
            // Same transfer as the overload above, but the fetched bytes are also handed back
            // through dB.
            ExtractInterface.GetDbStruct(out dB);
            dataLen = dB.Length;

            bool ret = (SendMemoryBlock(dB, (block == 0 ? BlockType.MAIN_DB_BUFFER : BlockType.NEXT_DB_BUFFER),
                    dataLen));
            return ret;
        }

        //
        // Function : TransferdBInfos
        // @arg : buffer from where get info including eq infos
        // @arg : block number
        // @arg : bpm
        // @arg : key
        // @ret : bool
        //
        public bool TransferdBInfos(int block, out byte[] dB, int bpm, int key)
        {
            int dataLen;
            // bpm and key are passed to GetDbStruct, which builds the buffer with them.
            ExtractInterface.GetDbStruct(out dB, bpm, key);
            dataLen = dB.Length;

            bool ret = (SendMemoryBlock(dB, (block == 0 ? BlockType.MAIN_DB_BUFFER : BlockType.NEXT_DB_BUFFER),
                    dataLen));
            return ret;
        }
        //
        // Function : TransferSetup
        // @ret : bool
        //
        public bool TransferSetup()
        {
            int dataLen;

            // The setup bytes are built by Setup and sent as one GENERAL_SETUP block.
            byte[] tmpBuffer = Setup.buildBufferFromSetup();
            dataLen = tmpBuffer.Length;

            DebugPrint.WriteLine("Sending Setup conditions");
            bool ret = (SendMemoryBlock(tmpBuffer, BlockType.GENERAL_SETUP, dataLen));
            return ret;
        }
    }
}
