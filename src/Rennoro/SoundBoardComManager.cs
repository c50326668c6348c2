/*
 * Talks to a sound board through ComInterface. Each method builds a short ASCII packet and sends
 * it with SendPacket; request methods then read a fixed-length reply with ReadBuffer and unpack
 * it. Multi-byte reply values are little-endian, while numbers sent to the board are spelled out
 * as fixed-width ASCII decimal digits by Byte2Ascii and Int2Ascii. The methods keep no state of
 * their own.
 */
namespace Rennoro {
    using System;
    using System.Threading;


     /// <summary>
     /// Each request is 'G' followed by an ASCII code matching RennoroRequest. A reply is read with
     /// a fixed length, and false, -1 or 0 is returned when it doesn't arrive.
     /// </summary>
     class SoundBoardComManager {

        private const int UNLOCK_SOUND_KEY = 0x12345678;

        private enum RennoroRequest {
            REQUEST_STATUS = 0x30, //'0'
            REQUEST_MIDI_INFO = 0x31, //'1'
            REQUEST_VUMETER = 0x32, //'2'
            REQUEST_MP3_INFO = 0x33, //'3'
            REQUEST_JUMP_INFO = 0x34, //'4'
            SET_CURRENT_BUFFER = 0x35, //'5'
            GET_FREE_BUFFER = 0x36, //'6'
            REQUEST_FREE_BASE_ADDRESS = 0x37, //'7'
            REQUEST_PLAYMP3_CHANNEL = 0x38, //'8'
            SYNC_SETP = 0x39, //'9'
            REQUEST_RELEASE = 0x41 // 'A'
        }

        public enum RennoroCmd {
            SEND_KEY    = 0x20,
            SEND_POT    = 0x30,
            SEND_SLIDER = 0x38,
            SEND_INC_ENC = 0x40,
            SEND_DEC_ENC = 0x41,
            GET_VALUES  = 0x50,
            SEND_BLK_TO_MEM = 0xAA
        }
  
      
        private object thisLock = new object(); 

        public SoundBoardComManager() {

        }

        /// <summary>
        /// Sends the same 'G','0' request as RequestStatusFlagOld but expects a 24-byte reply:
        /// flags at 0-1, bar 2-3, beat 4-5, absTick 6-9, noteOn 10-13, real_bpm 14-15, Millisec
        /// 16-19 and Millisec1 20-23. The ref arguments change only when a reply arrives.
        /// </summary>
        public bool RequestInfos(ref UInt16 boardStatusFlags, ref int bar, ref int beat, ref int absTick, ref uint noteOn, ref int real_bpm, ref int Millisec, ref int Millisec1)
        {
           
            Byte[] SendBuf = new byte[2];
            Byte[] RxBuf = new byte[24];
            ComInterface.PurgeCom();
            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'0';

            ComInterface.SendPacket(SendBuf);

            Thread.Sleep(3);

            if (ComInterface.ReadBuffer(ref RxBuf, 24)) {

                boardStatusFlags = (UInt16)(RxBuf[0] + (RxBuf[1] << 8));
                // Bar and beat arrive counted from zero and are returned counted from one: bytes
                // 05 00 give bar 6.
                bar = RxBuf[2] + (RxBuf[3] << 8) + 1;
                beat = RxBuf[4] + (RxBuf[5] << 8) + 1;
                absTick = RxBuf[6];
                absTick += (RxBuf[7] << 8);
                absTick += (RxBuf[8] << 16);
                // A top byte of 0x80 or more makes absTick negative, since the shifted bytes are
                // summed into an int.
                absTick += (RxBuf[9] << 24);
                noteOn = RxBuf[10];
                noteOn += (uint)(RxBuf[11] << 8);
                noteOn += (uint)(RxBuf[12] << 16);
                noteOn += (uint)(RxBuf[13] << 24);
                real_bpm = RxBuf[14] + (RxBuf[15] << 8);
                Millisec = RxBuf[16];
                Millisec += (RxBuf[17] << 8);
                Millisec += (RxBuf[18] << 16);
                Millisec += (RxBuf[19] << 24);
                Millisec1 = RxBuf[20];
                Millisec1 += (RxBuf[21] << 8);
                Millisec1 += (RxBuf[22] << 16);
                Millisec1 += (RxBuf[23] << 24);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads only the 2-byte flags reply to the 'G','0' request.
        /// </summary>
        public bool RequestStatusFlagOld(ref UInt16 boardStatusFlags)
        {
            Byte[] SendBuf = new Byte[2];
            Byte[] RxBuf =  new Byte[2]; 
            ComInterface.PurgeCom();
            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'0';
            ComInterface.SendPacket(SendBuf);
 
            if (ComInterface.ReadBuffer(ref RxBuf, 2)) { 
                boardStatusFlags = (UInt16)(RxBuf[0] + (RxBuf[1] << 8));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same fields and offsets as bytes 2 to 15 of the RequestInfos reply, including
        /// the +1 on bar and beat.
        /// </summary>
        public bool RequestMidiInfos(ref int bar, ref int beat, ref int absTick, ref uint noteOn, ref int real_bpm) {

            Byte[] SendBuf = new Byte[2];
            Byte[] RxBuf = new Byte[14]; 
            ComInterface.PurgeCom();
            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'1';

            ComInterface.SendPacket(SendBuf);

            if (ComInterface.ReadBuffer(ref RxBuf, 14)) {

                bar = RxBuf[0] + (RxBuf[1] << 8) + 1;
                beat = RxBuf[2] + (RxBuf[3] << 8) + 1;
                absTick = RxBuf[4];
                absTick += (RxBuf[5] << 8);
                absTick += (RxBuf[6] << 16);
                absTick += (RxBuf[7] << 24);
                noteOn = RxBuf[8];
                noteOn += (uint)(RxBuf[9] << 8);
                noteOn += (uint)(RxBuf[10] << 16);
                noteOn += (uint)(RxBuf[11] << 24);
                real_bpm = RxBuf[12] + (RxBuf[13] << 8);

                return true;
            }

            return false;
        }

        /// <summary>
        /// ack is the first byte as received. status arrives as an ASCII digit and is converted to
        /// its number: '3' gives 3.
        /// </summary>
        public bool RequestJumpAck(ref int ack, ref int status) {
        
            Byte[] SendBuf = new Byte[2];
            Byte[] RxBuf = new Byte[2]; 
            ComInterface.PurgeCom();
            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'4';
            ComInterface.SendPacket(SendBuf);

            if (ComInterface.ReadBuffer(ref RxBuf, 2))
            {
                ack = RxBuf[0];
                status = RxBuf[1]-0x30;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Millisec is built from a 4-byte little-endian reply and is changed only when that reply
        /// arrives.
        /// </summary>
        public bool RequestMp3Infos(ref int Millisec) {

            Byte[] SendBuf = new Byte[2];
            Byte[] RxBuf = new Byte[4]; 

            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'3';

            ComInterface.SendPacket(SendBuf);

            if (ComInterface.ReadBuffer(ref RxBuf, 4)) {
                Millisec = RxBuf[0];
                Millisec += (RxBuf[1] << 8);
                Millisec += (RxBuf[2] << 16);
                Millisec += (RxBuf[3] << 24);
                return true;
            }
            return false;
        }

        /// <summary>
        /// block receives the single reply byte, 0 to 255.
        /// </summary>
        public bool RequestMemoryBlock(ref int block) {

            Byte[] SendBuf = new Byte[2];
            Byte[] RxBuf = new Byte[1]; 

            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'7';

            ComInterface.SendPacket(SendBuf);

            if (ComInterface.ReadBuffer(ref RxBuf, 1)) {
                block = RxBuf[0];
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for a reply byte of 0xAA or 0xBB; any other byte, or no reply, gives false.
        /// </summary>
        public bool RequestGrantSetup() {            

            Byte[] SendBuf = new Byte[2];
            Byte[] RxBuf = new Byte[1];

            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'9';

            ComInterface.SendPacket(SendBuf);

            if (ComInterface.ReadBuffer(ref RxBuf, 1)) {
                return (RxBuf[0] == 0xAA || RxBuf[0] == 0xBB) ? true : false ;
            }
            return false;
        }

        /// <summary>
        /// True only for a reply byte of 0 or 1.
        /// </summary>
        public bool RequestBuffer() {            

            Byte[] SendBuf = new Byte[2];
            Byte[] RxBuf = new Byte[1]; 

            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'5';

            ComInterface.SendPacket(SendBuf);

            if (ComInterface.ReadBuffer(ref RxBuf, 1)) {
                return (RxBuf[0] == 0x00 || RxBuf[0] == 0x01) ? true : false;
            }
            return false;
        }

        /// <summary>
        /// Returns the reply byte, 0 to 255, or -1 when no reply arrives.
        /// </summary>
        public int RequestMp3Channel() {
            Byte[] SendBuf = new Byte[2];
            Byte[] RxBuf = new Byte[1];

            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'8';

            ComInterface.SendPacket(SendBuf);

            if (ComInterface.ReadBuffer(ref RxBuf, 1)) {
                return RxBuf[0];
            }

            return -1;
        }

        /// <summary>
        /// Returns a 16-bit little-endian value, so bytes 34 12 give 0x1234; &lt;&lt; binds tighter
        /// than |. A zero reply and no reply both return 0.
        /// </summary>
        public int RequestFujitsuRelease() {
            Byte[] SendBuf = new Byte[2];
            Byte[] RxBuf = new Byte[2];
            
            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'A';
            
            ComInterface.SendPacket(SendBuf);

            int rel = 0;
            if (ComInterface.ReadBuffer(ref RxBuf, 2)) {
                rel = RxBuf[0] | RxBuf[1] << 8;
                return rel;
            }

            return 0;
        }

        public bool GetFreeBuffer(ref int freeBuff) {
          
            Byte[] SendBuf = new Byte[2];
            Byte[] RxBuf = new Byte[1];

            SendBuf[0] = (byte)'G';
            SendBuf[1] = (byte)'6';

            ComInterface.SendPacket(SendBuf);

            if (ComInterface.ReadBuffer(ref RxBuf, 1)) {
                freeBuff = RxBuf[0];
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// Writes three ASCII digits for 0 to 255: 247 becomes "247" and 5 becomes "005". buf needs
        /// three bytes from offset.
        /// </summary>
        public void Byte2Ascii(ref Byte[] buf, int offset, Byte val) {
            buf[offset] = (byte)((val / 100) + 48);
            val %= 100;
            buf[offset + 1] = (byte)((val / 10) + 48);
            val %= 10;
            buf[offset + 2] = (byte)(val + 48);
        }

        /// <summary>
        /// Writes five ASCII digits, most significant first: 1234 becomes "01234". Only 0 to 99999
        /// gives digits; larger or negative values put non-digit characters in buf.
        /// </summary>
        public void Int2Ascii(ref Byte[] buf, int offset, int val) {
            int div = 10000;

            for (int i = 0; i < 5; i++) {
                buf[offset+i] = (byte)((val / div) + 48);
                val %= div;
                div /= 10;
            }
        }

        /// <summary>
        /// The packet is 'K' followed by three digits; the byte cast keeps only the low 8 bits of
        /// the command value.
        /// </summary>
        public void SendCmd(Commands code) {
            
            Byte[] SendBuf = new Byte[4]; 
   
            SendBuf[0] = (byte)'K';
            Byte2Ascii(ref SendBuf, 1, (byte)code);

            ComInterface.SendPacket(SendBuf);
        }

        /// <summary>
        /// The program commands from here to EndBlockSoundPrg are three-byte 'F' packets: "FD1",
        /// "FD2", "FSS", "FS2", "FSN" and "FSE".
        /// </summary>
        public void StartSam1Prg() {
            
            Byte[] SendBuf = new Byte[3];            

            SendBuf[0] = (byte)'F';
            SendBuf[1] = (byte)'D';
            SendBuf[2] = (byte)'1';

            ComInterface.SendPacket(SendBuf);
        }

        public void StartSam2Prg() {
            Byte[] SendBuf = new Byte[3];

            SendBuf[0] = (byte)'F';
            SendBuf[1] = (byte)'D';
            SendBuf[2] = (byte)'2';

            ComInterface.SendPacket(SendBuf);
        }

        public void StartSoundPrg() {
            Byte[] SendBuf = new Byte[3];
            
            SendBuf[0] = (byte)'F';
            SendBuf[1] = (byte)'S';
            SendBuf[2] = (byte)'S';

            ComInterface.SendPacket(SendBuf);
            
        }

        public void StartSoundPrgBank2() {
            Byte[] SendBuf = new Byte[3];
            
            SendBuf[0] = (byte)'F';
            SendBuf[1] = (byte)'S';
            SendBuf[2] = (byte)'2';

            ComInterface.SendPacket(SendBuf);
           
        }

        /// <summary>
        /// Sends "FSK" followed by UNLOCK_SOUND_KEY as decimal text zero-padded to at least nine
        /// digits. The array is sized from that text, so the packet length follows it.
        /// </summary>
        public void UnlockSoundPrg()
        {
            string key;
            byte[] b;

            key = String.Format("{0:000000000}", UNLOCK_SOUND_KEY);                        

            b = new byte[3 + key.Length];
            b[0] = (byte)'F';
            b[1] = (byte)'S';
            b[2] = (byte)'K';
        
            for (int i = 0; i < key.Length; ++i) {
                b[3 + i] = (byte)key[i];
            }

            ComInterface.SendPacket(b);
        }

        public void NextBlockSoundPrg() {
            Byte[] SendBuf = new Byte[3];
            
            SendBuf[0] = (byte)'F';
            SendBuf[1] = (byte)'S';
            SendBuf[2] = (byte)'N';

            ComInterface.SendPacket(SendBuf);
        }

        public void EndBlockSoundPrg() {
            Byte[] SendBuf = new Byte[3];
            
            SendBuf[0] = (byte)'F';
            SendBuf[1] = (byte)'S';
            SendBuf[2] = (byte)'E';

            ComInterface.SendPacket(SendBuf);
        }

        /// <summary>
        /// Sends "JL1" for true and "JL0" for false.
        /// </summary>
        public void SendLoopMode(bool mode)
        {
            Byte[] SendBuf = new Byte[3];

            SendBuf[0] = (byte)'J';
            SendBuf[1] = (byte)'L';
            SendBuf[2] = (byte)(mode ? '1' : '0');

            ComInterface.SendPacket(SendBuf);
            DebugPrint.WriteLine("LoopMode set to={0}", mode);
        }

        /// <summary>
        /// Values outside 0 to 999 send nothing. Inside that range the bar is sent as three digits,
        /// so 42 goes out as "JE042".
        /// </summary>
        public void SendEndBar(int val)
        {
            if (val > 999 || val < 0) {
                return;
            }

            Byte[] SendBuf = new Byte[5];

            SendBuf[0] = (byte)'J';
            SendBuf[1] = (byte)'E';
            SendBuf[2] = (byte)((val / 100) + 48);
            SendBuf[3] = (byte)((val / 10 % 10) + 48);
            SendBuf[4] = (byte)((val % 10) + 48);

            ComInterface.SendPacket(SendBuf);
            DebugPrint.WriteLine("End bar set to={0}", val);
        }

        /// <summary>
        /// Same range check and digit encoding as SendEndBar, with 'T' as the second byte.
        /// </summary>
        public void SendTargetBar(int val)
        {
            if (val > 999 || val < 0) {
                return;
            }

            Byte[] SendBuf = new Byte[5];

            SendBuf[0] = (byte)'J';
            SendBuf[1] = (byte)'T';
            SendBuf[2] = (byte)((val / 100) + 48);
            SendBuf[3] = (byte)((val / 10 % 10) + 48);
            SendBuf[4] = (byte)((val % 10) + 48);

            ComInterface.SendPacket(SendBuf);
            DebugPrint.WriteLine("Target bar set to={0}", val);
        }

        /// <summary>
        /// The packet is 'H', Mode as three digits, then octave + 2 as three digits. Octave -2 is
        /// sent as "000" and 1 as "003"; -3 passes through the byte cast as "255".
        /// </summary>
        public void SendHarmonizerParam(int Mode, int octave) {
            Byte[] SendBuf = new Byte[7]; 
            
            SendBuf[0] = (byte)'H';
            Byte2Ascii(ref SendBuf, 1, (byte)Mode);
            Byte2Ascii(ref SendBuf, 4, (byte)(octave + 2));

            ComInterface.SendPacket(SendBuf);            
        }  

        /// <summary>
        /// The packet is "T0", buffer + 0x30 as one character (0 to 9 give a digit), then decimiSec
        /// as five digits. Buffer 1 with 125 gives "T0100125".
        /// </summary>
        public void SendStartTimePosMp3(int buffer, int decimiSec) {
            Byte[] SendBuf = new Byte[8];

            SendBuf[0] = (byte)'T';
            SendBuf[1] = (byte)'0';
            SendBuf[2] = (byte)(buffer + 0x30);
            Int2Ascii(ref SendBuf, 3, decimiSec);

            ComInterface.SendPacket(SendBuf);
        }        

        /// <summary>
        /// Sends "T10" followed by five digits: 30 gives "T1000030".
        /// </summary>
        public void SendFastFadeTimeMp3(int decimiSec) {
            Byte[] SendBuf = new Byte[8];

            SendBuf[0] = (byte)'T';
            SendBuf[1] = (byte)'1';
            SendBuf[2] = (byte)'0';
            
            Int2Ascii(ref SendBuf, 3, decimiSec);

            ComInterface.SendPacket(SendBuf);
        }

        /// <summary>
        /// Four three-digit fields in the order Type, Time, PreDelay, LowCut, 13 bytes in all.
        /// </summary>
        public void SendMicReverbPreset(Microphone.RevPreset Rev) {
            Byte[] SendBuf = new Byte[13]; 
         
            SendBuf[0] = (byte)'R';
            Byte2Ascii(ref SendBuf, 1, Rev.Type);
            Byte2Ascii(ref SendBuf, 4, Rev.Time);
            Byte2Ascii(ref SendBuf, 7, Rev.PreDelay);
            Byte2Ascii(ref SendBuf, 10, Rev.LowCut);

            ComInterface.SendPacket(SendBuf);            
        }      
   
        /// <summary>
        /// The fields are written out of source order but land as Low at 1, Mid at 4 and High at 7.
        /// Low 10, Mid 20 and High 30 give "M010020030".
        /// </summary>
        public void SendMusicEq(EqValues Eq) {
            Byte[] SendBuf = new Byte[10];
            
            SendBuf[0] = (byte)'M';
            Byte2Ascii(ref SendBuf, 7, Eq.High);
            Byte2Ascii(ref SendBuf, 4, Eq.Mid);
            Byte2Ascii(ref SendBuf, 1, Eq.Low);

            ComInterface.SendPacket(SendBuf); 

            DebugPrint.WriteLine("Valori equalizzazione: " + Eq.High + " " + Eq.Mid + " " + Eq.Low);
        } 

        /// <summary>
        /// The packet is 'C', mic + 0x30 as one character, then val as three digits: mic 1 with val
        /// 64 gives "C1064".
        /// </summary>
        public void SendMicCompressor(int mic, Byte val) {
            Byte[] SendBuf = new Byte[5];

            SendBuf[0] = (byte)'C';
            SendBuf[1] = (byte)(mic + 0x30);
            Byte2Ascii(ref SendBuf, 2, val);

            ComInterface.SendPacket(SendBuf);            
        } 

        public void SendMicVoiceFx(Byte val)
        {
            Byte[] SendBuf = new Byte[4]; 
          
            SendBuf[0] = (byte)'V';
            Byte2Ascii(ref SendBuf, 1, val);

            ComInterface.SendPacket(SendBuf);
   
        }

        /// <summary>
        /// The packet is 'D' followed by Type, Time and FeedBack as three digits each, 10 bytes in
        /// all.
        /// </summary>
        public void SendMicDelayPreset(Microphone.DelPreset Del) {
            Byte[] SendBuf = new Byte[10]; 
            
            SendBuf[0] = (byte)'D';
            Byte2Ascii(ref SendBuf, 1, Del.Type);
            Byte2Ascii(ref SendBuf, 4, Del.Time);
            Byte2Ascii(ref SendBuf, 7, Del.FeedBack);
	
            ComInterface.SendPacket(SendBuf);            
        } 
    }
}
