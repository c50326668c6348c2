/*
 * Builds the short ASCII command packets that control a sound board, and caches the few settings
 * that can be read back. Most public methods fill a small byte array and pass it to
 * ComInterface.SendPacket. Level commands share one layout: a header byte, one index character,
 * then three decimal digits written by MakeAscii. Only SendCmd goes through the injected
 * SoundBoardComManager instead. Mic EQ bands and the relay, clock and transpose properties keep
 * the last value set in fields, so one band can change without losing the other two, and the
 * getters answer without asking the device.
 */
using System;
using System.IO.Ports;

namespace Rennoro
{
    class SoundBoardCmdInterface
    {
        #region communication manager

        /// <summary>
        /// Used only by SendCmd. Every other send in this class goes through
        /// ComInterface.SendPacket.
        /// </summary>
        private SoundBoardComManager comManager;

        #region comManager interface

        public SoundBoardCmdInterface(SoundBoardComManager cmm)
        {
            this.comManager = cmm;
        }

        #endregion

        #region sending commands


        /// <summary>
        /// Any positive delay throws before anything is sent. Zero or a negative delay forwards the
        /// code to the manager unchanged.
        /// </summary>
        public void SendCmd(Commands code, int delay)
        {
            if (delay > 0) throw new Exception("Not supported");
            comManager.SendCmd(code);
        }
        /// <summary>
        /// Passes a zero delay, so this overload never takes the throwing branch.
        /// </summary>
        public void SendCmd(Commands code)
        {
            this.SendCmd(code, 0);
        }

        #endregion

        #endregion

        #region commands

        /// <summary>
        /// Each member's numeric value becomes the index character of a 'P' command through
        /// MakeVal. For example, OutMasterVol (20) becomes byte 55 + 20 = 75.
        /// </summary>
        private enum PotLevelCmd
        {
            Mp3MasterVolume = 0,
            MidiMasterVolume = 1,

            Mic1BlockVolume = 2,
            Mic1BlockReverb = 3,
            Mic1BlockDelay = 4,

            SwMasterVolume = 5,
            HarmVolume = 6,
            PercHarm = 7,

            DryWetValue = 8,

            Mic2BlockVolume = 9,
            Mic2BlockReverb = 10,
            Mic2BlockDelay = 11,

            Mic1MainOutMicLevel = 12,
            Mic2MainOutMicLevel = 13,
            ClickVolume = 14,
            Mp3_1MainOutLevel = 15,
            Mp3_2MainOutLevel = 16,
            HostMainOutLevel = 17,
            Line_1MainOutLevel = 18,
            Line_2MainOutLevel = 19,
            OutMasterVol = 20,

            Mic1HostInMicLevel = 21,
            Mic2HostInMicLevel = 22,
            MidiHostInLevel = 23,
            Mp3_1HostInLevel = 24,
            Mp3_2HostInLevel = 25,
            HostHostInLevel = 26,
            Line_1HostInEnable = 27,
            Line_2HostInEnable = 28,

            AuxOutLevel = 29,
        }

        #endregion

        #region Inferiore

        /// <summary>
        /// 240 is 0xF0 and 15 is 0x0F, which select the high and low four bits of a byte.
        /// </summary>
        private const byte leftHiMask = 240;
        private const byte rightLoMask = 15;

        /// <summary>
        /// Per-mic EQ cache: element 0 is low, 1 is mid and 2 is high. A single-band update resends
        /// all three from here, so untouched bands default to zero until they are first set.
        /// </summary>
        byte[] Mic1Gain = new byte[3];
        byte[] Mic2Gain = new byte[3];

        /// <summary>
        /// writes a value as three ascii decimal digits starting at the given index
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="startIndx"></param>
        /// <param name="val"></param>
        private void MakeAscii(ref byte[] buf, int startIndx, int val)
        {
            // Writes the hundreds, tens and units digits into three bytes, so buf needs room up to
            // startIndx + 2. For example, 255 gives '2','5','5' and 7 gives '0','0','7'. Only 0 to
            // 999 come out as three digit characters.
            buf[startIndx++] = (byte)(val / 100 + 48);
            val %= 100;
            buf[startIndx++] = (byte)(val / 10 + 48);
            val %= 10;
            buf[startIndx] = (byte)(val + 48);
        }

        /// <summary>
        /// builds the string command to be sent for single value on one index
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="code"></param>
        /// <param name="indx"></param>
        /// <param name="val"></param>
        public void MakeVal(ref byte[] buf, Char code, int indx, byte val)
        {
            // Produces a 5-byte packet: the code character, one index character, and three digits.
            // buf must be at least 5 long.
            buf[0] = (byte)code;
            // Indexes 0 to 9 become the digits '0' to '9'. From 10 up, 55 + indx continues in
            // ASCII letters: 10 gives 'A' and 29 gives 'T'. For example, ClickVolume (14) with
            // value 128 yields 'P','E','1','2','8'.
            buf[1] = (indx < 10) ? (byte)(48 + indx) : (byte)(55 + indx);
            MakeAscii(ref buf, 2, val);
        }

        /// <summary>
        /// Builds the string command to be sent for two values sent on one index
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="code"></param>
        /// <param name="indx"></param>
        /// <param name="val"></param>
        /// <param name="val_1"></param>
        /// <param name="val_2"></param>
        public void MakeVal(ref byte[] buf, Char code, int indx, byte val, byte val_1, int channel)
        {
            // Writes a 9-byte layout: code, index digit, channel letter (0 gives 'A', 1 gives
            // 'B'), then two three-digit values. buf must hold at least 9 bytes. Here the index is
            // written as 48 + indx with no letter branch.
            buf[0] = (byte)code;
            buf[1] = (byte)(48 + indx);
            buf[2] = (byte)(65 + channel);
            MakeAscii(ref buf, 3, val);
            MakeAscii(ref buf, 6, val_1);
        }

        /// <summary>
        /// Builds the string command to be sent for a single value and a channel index id
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="code"></param>
        /// <param name="indx"></param>
        /// <param name="val"></param>
        public void MakeVal(ref byte[] buf, Char code, int indx, byte val, int channel)
        {
            // Same header as the two-value overload, followed by one three-digit value, so buf
            // needs 6 bytes.
            buf[0] = (byte)code;
            buf[1] = (byte)(48 + indx);
            buf[2] = (byte)(65 + channel);
            MakeAscii(ref buf, 3, val);
        }

        /// <summary>
        /// Builds the string command to be sent for a single value and a type character
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="code"></param>
        /// <param name="indx"></param>
        /// <param name="val"></param>
        /// <param name="type"></param>
        public void MakeVal(ref byte[] buf, Char code, int indx, byte val, char type)
        {
            // The caller's type character takes the third position instead of a channel letter.
            // buf needs 6 bytes.
            buf[0] = (byte)code;
            buf[1] = (byte)(48 + indx);
            buf[2] = (byte)type;
            MakeAscii(ref buf, 3, val);
        }
        #endregion

        #region Superiore TCP/IP
        public void SendSlidersValues(byte[] sliders)
        {
            // One buffer is reused for all six packets. Every byte is rewritten on each pass
            // before sending.
            byte[] buf = new byte[5];

            // Sends the packets for sliders 0 to 5 in order, so sliders must have at least six
            // elements.
            for(int i=0; i<6; i++)
            {
                MakeVal(ref buf, 'S', i, sliders[i]);
                ComInterface.SendPacket(buf);
            }
            return;
        }

        public void SendSliderMaxValue()
        {
            byte[] buf = new byte[5];

            for (int i = 0; i < 6; i++)
            {
                // 255 is written as the digits '2','5','5' for each of the six sliders.
                MakeVal(ref buf, 'S', i, (byte)255);
                ComInterface.SendPacket(buf);
            }
        }

        public void SendMp3VolValue(byte val)
        {
            byte[] buf = new byte[5];
            MakeVal(ref buf, 'P', (int)PotLevelCmd.Mp3MasterVolume, val);
            ComInterface.SendPacket(buf);

        }

        public void SendMidiVolValue(byte val)
        {
            byte[] buf = new byte[5];
            MakeVal(ref buf, 'P', (int)PotLevelCmd.MidiMasterVolume, val);
            ComInterface.SendPacket(buf);

        }
        public void SendMicVolValue(int mic, byte val)
        {
            byte[] buf = new byte[5];
            // Only 1 selects mic 1. Any other value, including 0 or 3, addresses mic 2.
            if (mic == 1)
            {
                MakeVal(ref buf, 'P', (int)PotLevelCmd.Mic1BlockVolume, val);
            }
            else
            {
                MakeVal(ref buf, 'P', (int)PotLevelCmd.Mic2BlockVolume, val);
            }
            ComInterface.SendPacket(buf);

        }

        public void SendAuxMonoMode(bool val)
        {
            // A three-byte flag packet: two fixed bytes, then ASCII '1' or '0'. The mono, host-in
            // open and relay commands share this shape and differ only in the second byte.
            byte[] buf = new byte[3];
            buf[0] = (byte)80;
            buf[1] = (byte)68;
            buf[2] = (val) ? (byte)49 : (byte)48;
            ComInterface.SendPacket(buf);

        }

        public void SendMasterMonoMode(bool val)
        {
            byte[] buf = new byte[3];
            buf[0] = (byte)80;
            buf[1] = (byte)67;
            buf[2] = (val) ? (byte)49 : (byte)48;
            ComInterface.SendPacket(buf);

        }

        public void SendClickVolume(byte val)
        {
            byte[] buf = new byte[5];
            MakeVal(ref buf, 'P', (int)PotLevelCmd.ClickVolume, val);
            ComInterface.SendPacket(buf);
        }

        public void SendMp3SkipBlank(int chan, bool blank)
        {
            // A four-byte packet. The third byte is '1' only when chan is 1 (every other value
            // sends '0'), and the fourth byte is the blank flag.
            byte[] buf = new byte[4];
            buf[0] = (byte)74;
            buf[1] = (byte)83;
            buf[2] = (chan == 1) ? (byte)49 : (byte)48;
            buf[3] = (blank) ? (byte)49 : (byte)48;
            ComInterface.SendPacket(buf);
        }

        public void SendMainOutLineInLevel(int chan, byte val)
        {
            byte[] buf = new byte[5];
            if (chan == 1)
            {
                MakeVal(ref buf, 'P', (int)PotLevelCmd.Line_1MainOutLevel, val);
            }
            else
            {
                MakeVal(ref buf, 'P', (int)PotLevelCmd.Line_2MainOutLevel, val);
            }
            ComInterface.SendPacket(buf);

        }

        public void SendMainOutHostLevel(byte val)
        {
            byte[] buf = new byte[5];
            MakeVal(ref buf, 'P', (int)PotLevelCmd.HostMainOutLevel, val);
            ComInterface.SendPacket(buf);

        }

        public void SendMasterLevel(byte val)
        {
            byte[] buf = new byte[5];
            MakeVal(ref buf, 'P', (int)PotLevelCmd.OutMasterVol, val);
            ComInterface.SendPacket(buf);

        }

        public void SendMasterLevelUsingSend(byte val)
        {
            byte[] buf = new byte[5];
            // Uses SwMasterVolume (index 5), whereas SendMasterLevel uses OutMasterVol (index 20).
            // The two methods therefore address different pot indexes.
            MakeVal(ref buf, 'P', (int)PotLevelCmd.SwMasterVolume, val);
            ComInterface.SendPacket(buf);
        }

        /// <summary>
        /// Host-In Line-Mic mute/linome commands
        /// </summary>
        /// <param name="mic"></param>
        /// <param name="val"></param>
        private void SendHostInLineOpen(int mic, bool val) //digital command
        {
            byte[] buf = new byte[3];
            buf[0] = (byte)80;
            // Mic 1 gets one second byte and every other value gets the other. EnableLineRec and
            // DisableLineRec are the public callers.
            buf[1] = (mic == 1) ? (byte)82 : (byte)83;
            buf[2] = (val) ? (byte)49 : (byte)48;
            ComInterface.SendPacket(buf);
        }
        
        private void SendHostInMicOpen(int mic, bool val) //digital
        {
            byte[] buf = new byte[3];
            buf[0] = (byte)80;
            // The same mic-1-versus-other choice as the line variant, but with a different pair of
            // second bytes. EnableMicRec and DisableMicRec are the public callers.
            buf[1] = (mic == 1) ? (byte)76 : (byte)77;
            buf[2] = (val) ? (byte)49 : (byte)48;
            ComInterface.SendPacket(buf);

        }

        /// <summary>
        /// Host-In Midi-Mp3-host mute/linome commands
        /// </summary>
        /// <param name="val"></param>
        private void SendHostInMidiOpen(bool val) 
        {
            byte[] buf = new byte[3];
            // Same three-byte flag layout as the other host-in commands, with a fixed second byte.
            // It is reached through EnableMidiRec and DisableMidiRec.
            buf[0] = (byte)80;
            buf[1] = (byte)78;
            buf[2] = (val) ? (byte)49 : (byte)48;
            ComInterface.SendPacket(buf);

        }

        private void SendHostInMP3Open(bool val) 
        {
            // Same three-byte flag layout. Its only shown caller is DisableAudioRec, which passes
            // false.
            byte[] buf = new byte[3];
            buf[0] = (byte)80;
            buf[1] = (byte)79;
            buf[2] = (val) ? (byte)49 : (byte)48;
            ComInterface.SendPacket(buf);

        }

        private void SendHostInHostOpen(bool val) 
        {
            // Returns at once without building or sending any packet, whatever val is.
            return;
        }

        #region effects
        public void SendAuxOutLevel(byte val)
        {
            byte[] buf = new byte[5];
            MakeVal(ref buf, 'P', (int)PotLevelCmd.AuxOutLevel, val);
            ComInterface.SendPacket(buf);
        }

        public void SendReverbValue(int mic, byte val)
        {
            byte[] buf = new byte[5];
            // Only 1 selects the mic 1 reverb index. Any other value uses mic 2.
            if (mic == 1)
            {
                MakeVal(ref buf, 'P', (int)PotLevelCmd.Mic1BlockReverb, val);
            }
            else
            {
                MakeVal(ref buf, 'P', (int)PotLevelCmd.Mic2BlockReverb, val);
            }
            ComInterface.SendPacket(buf);

        }
        public void SendDelayValue(int mic, byte val)
        {
            byte[] buf = new byte[5];
            // Only 1 selects the mic 1 delay index. Any other value uses mic 2.
            if (mic == 1)
            {
                MakeVal(ref buf, 'P', (int)PotLevelCmd.Mic1BlockDelay, val);
            }
            else
            {
                MakeVal(ref buf, 'P', (int)PotLevelCmd.Mic2BlockDelay, val);
            }
            ComInterface.SendPacket(buf);
        }
        
        private void sendMicGain(int mic, byte low, byte mid, byte high)
        {
            // An 11-byte packet: header, mic byte ('0' for mic 1, '1' otherwise), then three
            // digits each for high, mid and low. That order is the reverse of the parameter order.
            // For example, low 10, mid 20, high 30 gives digits 030 020 010.
            byte[] buf = new byte[11];
            buf[0] = (byte)81;
            buf[1] = (mic == 1) ? (byte)48 : (byte)49;
            MakeAscii(ref buf, 2, high);
            MakeAscii(ref buf, 5, mid);
            MakeAscii(ref buf, 8, low);
            ComInterface.SendPacket(buf);
        }

        public void SendMicGain(int mic, byte low, byte mid, byte high)
        {
            // Refreshes the cache before sending, so later single-band updates resend these
            // values.
            if (mic == 1)
            {
                Mic1Gain[0] = low;
                Mic1Gain[1] = mid;
                Mic1Gain[2] = high;
            }
            else
            {
                Mic2Gain[0] = low;
                Mic2Gain[1] = mid;
                Mic2Gain[2] = high;
            }
            this.sendMicGain(mic, low, mid, high);
        }

        /// <summary>
        /// Changes only the low band in the cache, then resends the full triple with the cached mid
        /// and high values.
        /// </summary>
        public void SendMicEqLow(int mic, byte val)
        {
            if (mic == 1)
            {
                Mic1Gain[0] = val;
            }
            else
            {
                Mic2Gain[0] = val;
            }
            this.SendActualMicEq(mic);
        }

        /// <summary>
        /// Changes only the mid band, then resends all three from the cache.
        /// </summary>
        public void SendMicEqMid(int mic, byte val)
        {
            if (mic == 1)
            {
                Mic1Gain[1] = val;
            }
            else
            {
                Mic2Gain[1] = val;
            }
            this.SendActualMicEq(mic);
        }

        /// <summary>
        /// Reads the cache for the chosen mic and sends the whole EQ packet. An untouched mic sends
        /// zeros.
        /// </summary>
        public void SendActualMicEq(int mic)
        {
            if (mic == 1)
            {
                this.sendMicGain(mic, Mic1Gain[0], Mic1Gain[1], Mic1Gain[2]);
            }
            else
            {
                this.sendMicGain(mic, Mic2Gain[0], Mic2Gain[1], Mic2Gain[2]);
            }

        }

        /// <summary>
        /// Changes only the high band, then resends all three from the cache.
        /// </summary>
        public void SendMicEqHigh(int mic, byte val)
        {
            if (mic == 1)
            {
                Mic1Gain[2] = val;
            }
            else
            {
                Mic2Gain[2] = val;
            }
            this.SendActualMicEq(mic);
        }

        public void SendMasterVolValue(byte val)
        {
            byte[] buf = new byte[5];
            // Uses the same HostMainOutLevel index as SendMainOutHostLevel, so both methods emit
            // identical packets for the same value.
            MakeVal(ref buf, 'P', (int)PotLevelCmd.HostMainOutLevel, val);
            ComInterface.SendPacket(buf);

        }

        public void SendHarmVolValue(byte val)
        {
            byte[] buf = new byte[5];
            MakeVal(ref buf, 'P', (int)PotLevelCmd.HarmVolume, val);
            ComInterface.SendPacket(buf);

        }

        public void SendPercHarmValue(byte val)
        {
            byte[] buf = new byte[5];
            MakeVal(ref buf, 'P', (int)PotLevelCmd.PercHarm, val);
            ComInterface.SendPacket(buf);


        }

        public void SendDryWetValue(byte val)
        {
            byte[] buf = new byte[5];
            MakeVal(ref buf, 'P', (int)PotLevelCmd.DryWetValue, val);
            ComInterface.SendPacket(buf);

        }

        

        #endregion

        //-----------------------------------------------
        // Inferiore Section Refactoring

        public void EnableLineRec(int line)
        {
            SendHostInLineOpen(line, true);
        }
        public void DisableLineRec(int line)
        {
            SendHostInLineOpen(line, false);
        }

        public void EnableMicRec(int mic)
        {
            // The mic number goes straight to SendHostInMicOpen, where only 1 means mic 1.
            SendHostInMicOpen(mic, true);
        }
        public void DisableMicRec(int mic)
        {
            SendHostInMicOpen(mic, false);
        }
        public void EnableMidiRec()
        {
            SendHostInMidiOpen(true);
        }
        public void DisableMidiRec()
        {
            SendHostInMidiOpen(false);
        }

        public void SendMicNoiseGate(byte value)
        {
            // A fixed two-byte header, then the value as three digits, so the buffer is exactly 5
            // bytes.
            byte[] buf = new byte[5];
            buf[0] = (byte)80;
            buf[1] = (byte)70;
            MakeAscii(ref buf, 2, value);
            ComInterface.SendPacket(buf);

        }

        public void DisableAudioRec()
        {
            // Only this call sends a packet, because SendHostInHostOpen returns without sending.
            SendHostInMP3Open(false);
            SendHostInHostOpen(false);
        }
        #endregion

        #region getter/setter
        /// <summary>
        /// Holds the last value written through the setter. The getter does not query the device.
        /// </summary>
        private int chanMp3Transpose = 0;
        public int ChanMp3Transpose
        {
            get
            {
                return this.chanMp3Transpose;
            }
            set
            {
                // The packet goes out before the field is stored, so if SendPacket throws, the
                // getter keeps reporting the old value. The int is sent as three digits, so only 0
                // to 999 encode as digits.
                byte[] buf = new byte[4];
                buf[0] = (byte)89;
                MakeAscii(ref buf, 1, value);
                ComInterface.SendPacket(buf);
                this.chanMp3Transpose=value;
            }
        }

        /// <summary>
        /// The relay and clock setters share header byte 88. Their second byte (48, 49, 50 or 51)
        /// picks the target, and their third byte is the '1' or '0' flag.
        /// </summary>
        private bool releAudio = false;
        public bool ReleAudio
        {
            get
            {
                return this.releAudio;
            }
            set
            {
                // As with the transpose setter, the field updates only after SendPacket returns.
                byte[] buf = new byte[3];
                buf[0] = (byte)88;
                buf[1] = (byte)48;
                buf[2] = (value) ? (byte)49 : (byte)48;
                ComInterface.SendPacket(buf);
                this.releAudio = value;
            }
        }

        private bool midiClockOut = false;
        public bool MidiClockOut
        {
            get
            {
                return this.midiClockOut;
            }
            set
            {
                // Second byte 51 selects the clock target in this family of 88-prefixed packets.
                byte[] buf = new byte[3];
                buf[0] = (byte)88;
                buf[1] = (byte)51;
                buf[2] = (value) ? (byte)49 : (byte)48;
                ComInterface.SendPacket(buf);
                this.midiClockOut = value;
            }

        }

        private bool relePhantom1 = false;
        public bool RelePhantom1
        {
            get
            {
                return this.relePhantom1;
            }
            set
            {
                // Second byte 49 selects this phantom relay.
                byte[] buf = new byte[3];
                buf[0] = (byte)88;
                buf[1] = (byte)49;
                buf[2] = (value) ? (byte)49 : (byte)48;
                ComInterface.SendPacket(buf);
                this.relePhantom1 = value;
            }
        }

        private bool relePhantom2 = false;
        public bool RelePhantom2
        {
            get
            {
                return this.relePhantom2;
            }
            set
            {
                // Second byte 50 selects the second phantom relay.
                byte[] buf = new byte[3];
                buf[0] = (byte)88;
                buf[1] = (byte)50;
                buf[2] = (value) ? (byte)49 : (byte)48;
                ComInterface.SendPacket(buf);
                this.relePhantom2 = value;
            }

        }

        public void LcdLamp(bool on)
        {
            // A two-byte packet: a fixed header and the '1' or '0' flag.
            byte[] buf = new byte[2];
            buf[0] = (byte)87;
            buf[1] = (on) ? (byte)49 : (byte)48;
            ComInterface.SendPacket(buf);
        }

        /// <summary>
        /// Write-only, with no backing field, so the last brightness set cannot be read back.
        /// </summary>
        public byte LcdBrightness
        {
            set
            {
                byte[] buf = new byte[4];
                buf[0] = (byte)90;
                // The brightness goes out as three digits after one header byte.
                MakeAscii(ref buf, 1, value);
                ComInterface.SendPacket(buf);
                // Each brightness change sends a second packet that switches the lamp on, after
                // the brightness packet.
                this.LcdLamp(true);
            }
        }
        #endregion
    }
}
