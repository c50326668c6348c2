/*
 * Holds the microphone effect presets loaded from Setup, with a reverb, delay, two compressor
 * values and a name per slot, plus the values currently in use. The constructor and
 * reloadParameters read n slots through Setup getters and copy slot Setup.micUserPreset into the
 * in-use fields. SelectPreset switches to another slot, and SaveFxPreset writes the in-use values
 * back into a slot and into Setup. The Send methods transmit nothing themselves; they only raise
 * events whose arguments carry no data. EqValue turns an EQ byte into a signed dB string.
 */
using System;

namespace Rennoro
{
    public class Microphone
    {
        public struct DelPreset
        {
            public byte Type;
            public byte Time;
            public byte FeedBack;
        }

        public struct RevPreset
        {
            public byte Type;
            public byte Time;
            public byte Tone;
            public byte PreDelay;
            public byte LowCut;
        }

        public EqValues Eq;

        public string[] Name;
        public RevPreset[] revPreset;
        public DelPreset[] delPreset;
        public byte[] Compressor1;
        public byte[] Compressor2;

        /// <summary>
        /// RevPreset and DelPreset are structs, so taking one from an array copies it; changes to
        /// the in-use copy reach the arrays only through SaveFxPreset.
        /// </summary>
        public RevPreset revInUse;
        public DelPreset delInUse;

        public byte comprInUseMic1;
        public byte comprInUseMic2;

        public string nameInUse;
        /// <summary>
        /// Number of preset slots, reused by reloadParameters to size the arrays.
        /// </summary>
        private int n;
        public string[] comprNames = {"No", "Limiter", "Soft Compr", "Hard Compr"};
        public string[] ReverbNames ={"Off","ShrtRoom1","ShrtRoom2","ShrtRoom3","Room A","Room B",
                                "SmallHall 1","SmallHall 2","LargeHall 1","LargeHall 2",
                                "Short plate","Vocal plate","Church 1","Church 2","Cathedral",
                                "GatedRev 1","GatedRev 2","GatedPlate 1","GatedPlate 2"};
        public string[] DelayNames = { "Off", "Mono echo", "Stereo Echo", "Triplet echo", "Multi tap" };
        /// <summary>
        /// Holds an EfxType as an int: SendVoiceFxSend sets it just before its event fires, and the
        /// constructor and reloadParameters reset it to 0 (Off).
        /// </summary>
        public int actualVoiceEfx;
        public enum EfxType
        {
            Off,
            Woman,
            Megaphone,
            Monster,
            Child,
        }
        /// <summary>
        /// Same order as EfxType, so an EfxType value cast to int indexes its label.
        /// </summary>
        public string[] VoiceEfxNames = {"NO EFFECT",
                                "WOMAN",
                                "MEGAPHONE",
                                "MONSTER",
                                "CHILD"
                                };
        ////////// EVENTS

        // VAl2send
        public event RevChangedHandler Rev2Send;
        public event DelChangedHandler Del2Send;
        public event EqChangedHandler Eq2Send;
        public event ComprChangedHandler Compr2Send;
        public event VoiceFxChangedHandler VoiceFx2Send;

        protected virtual void OnRev2Send(emptyEventArgs e)
        {
            // With no subscribers the event is null and nothing happens; the other On methods
            // follow the same rule.
            if (Rev2Send != null)
                Rev2Send(this, e);
        }
        protected virtual void OnDel2Send(emptyEventArgs e)
        {
            if (Del2Send != null)
                Del2Send(this, e);
        }
        protected virtual void OnEq2Send(emptyEventArgs e)
        {
            if (Eq2Send != null)
                Eq2Send(this, e);
        }
        protected virtual void OnCompr2Send(emptyEventArgs e)
        {
            if (Compr2Send != null)
                Compr2Send(this, e);
        }
        protected virtual void OnVoiceFx2Send(emptyEventArgs e)
        {
            if (VoiceFx2Send != null)
                VoiceFx2Send(this, e);
        }

        public Microphone(int n)
        {
            // Setup.micUserPreset must be between 0 and n - 1, because it indexes the freshly
            // built arrays at the end; otherwise the constructor throws.
            this.n = n;
            revPreset = new RevPreset[n];
            delPreset = new DelPreset[n];
            Compressor1 = new byte[n];
            Compressor2 = new byte[n];
            Name = new string[n];
            delInUse = new DelPreset();
            revInUse = new RevPreset();
            byte[] tmp = new byte[5];
            for (int nPreset = 0; nPreset < n; nPreset++)
            {
                // tmp is reused for every slot; BuildRevPreset copies the bytes out in this order:
                // type, time, pre-delay, low cut, tone.
                tmp[0] = Setup.getMicRevType(nPreset);
                tmp[1] = Setup.getMicRevTime(nPreset);
                tmp[2] = Setup.getMicRevPreDelay(nPreset);
                tmp[3] = Setup.getMicRevLowCut(nPreset);
                tmp[4] = Setup.getMicRevTone(nPreset);
                BuildRevPreset(tmp, nPreset);
            }
            tmp = new byte[3];
            for (int nPreset = 0; nPreset < n; nPreset++)
            {
                tmp[0] = Setup.getMicDelType(nPreset);
                tmp[1] = Setup.getMicDelTime(nPreset);
                tmp[2] = Setup.getMicDelFeedB(nPreset);
                BuildDelPreset(tmp, nPreset);
                Compressor1[nPreset] = Setup.getMic1ComprPreset(nPreset);
                // The cast keeps only the low eight bits of the returned value.
                Compressor2[nPreset] = (byte)Setup.getMic2ComprPreset(nPreset);
                Name[nPreset] = Setup.getMicEfxPresetNames(nPreset);
            }
            comprInUseMic1 = Compressor1[(int)Setup.micUserPreset];
            comprInUseMic2 = Compressor2[(int)Setup.micUserPreset];
            revInUse = revPreset[(int)Setup.micUserPreset];
            delInUse = delPreset[(int)Setup.micUserPreset];
            nameInUse = Name[(int)Setup.micUserPreset];
            // Eq starts from a new EqValues rather than from Setup.
            Eq = new EqValues();
            actualVoiceEfx = 0;
        }

        public void reloadParameters()
        {
            // Each array is replaced with a new one, so arrays taken from this object earlier keep
            // the old values.
            revPreset = new RevPreset[n];
            delPreset = new DelPreset[n];
            Compressor1 = new byte[n];
            Compressor2 = new byte[n];
            Name = new string[n];
            delInUse = new DelPreset();
            revInUse = new RevPreset();
            byte[] tmp = new byte[5];
            for(int nPreset=0;nPreset<n;nPreset++)
            {
                tmp[0] = Setup.getMicRevType(nPreset);
                tmp[1] = Setup.getMicRevTime(nPreset);
                tmp[2] = Setup.getMicRevPreDelay(nPreset);
                tmp[3] = Setup.getMicRevLowCut(nPreset);
                tmp[4] = Setup.getMicRevTone(nPreset);
                BuildRevPreset(tmp, nPreset);

            }
            tmp = new byte[3];
            for (int nPreset = 0; nPreset < n; nPreset++)
            {
                tmp[0] = Setup.getMicDelType(nPreset);
                tmp[1] = Setup.getMicDelTime(nPreset);
                tmp[2] = Setup.getMicDelFeedB(nPreset);
                BuildDelPreset(tmp, nPreset);
                Compressor1[nPreset] =  Setup.getMic1ComprPreset(nPreset);
                Compressor2[nPreset] = (byte)Setup.getMic2ComprPreset(nPreset);
                Name[nPreset] = Setup.getMicEfxPresetNames(nPreset);
            }
            comprInUseMic1 = Compressor1[(int)Setup.micUserPreset];
            comprInUseMic2 = Compressor2[(int)Setup.micUserPreset];
            revInUse = revPreset[(int)Setup.micUserPreset];
            delInUse =delPreset[(int)Setup.micUserPreset];
            nameInUse = Name[(int)Setup.micUserPreset];
            Eq = new EqValues();
            actualVoiceEfx = 0;
        }

        public void WriteToDisc()
        {
        }

        public int actualPreset
        {
            get
            {
                // Reads Setup directly, so it follows SelectPreset and any other change to
                // Setup.micUserPreset.
                return Setup.micUserPreset;
            }
        }

        /// <summary>
        /// Reads up to len bytes from offset, stops at the first zero byte and maps each byte
        /// straight to a char: bytes 'M' 'i' 'c' 0 'x' with len 5 give "Mic".
        /// </summary>
        private string Byte2String(byte[] b, int offset, int len)
        {
            int end;
            for (end = 0; end < len; end++)
            {
                if (b[end + offset] <= 0) break;
            }
            char[] buffer = new char[end];
            for(int n = 0; (n < end)&&(b[n+offset]>0); n++)
            {
                buffer[n] = (char)(b[n + offset]);
            }
            string cs = new string(buffer);
            return cs;
        }

        /// <summary>
        /// Writes exactly len bytes at offset: shorter strings are padded with zeros, longer ones
        /// cut, and each char keeps only its low eight bits, so "AB" with len 4 gives 41 42 00 00.
        /// </summary>
        private void String2Byte(ref byte[] b, int offset, int len, string s)
        {
            for (int n = 0; n < len; n++)
            {
                b[n + offset] = n < s.Length ? (byte)s[(int)n] : (byte)0;
            }
        }
        /// <summary>
        /// Copies slot n into the in-use reverb, delay and compressor values and stores n in Setup.
        /// nameInUse stays as it was, and nothing is sent until SendMicPreset or a single Send
        /// method raises its event.
        /// </summary>
        public void SelectPreset(byte n)
        {
            revInUse = revPreset[n];
            delInUse = delPreset[n];
            comprInUseMic1 = Compressor1[n];
            comprInUseMic2 = Compressor2[n];
            Setup.micUserPreset = n;
        }

        public void SendReverb()
        {
            emptyEventArgs e = new emptyEventArgs();
            OnRev2Send(e);
        }

        public void SendDelay()
        {
            emptyEventArgs e = new emptyEventArgs();
            OnDel2Send(e);
        }

        public void SendCompressor()
        {
            emptyEventArgs e = new emptyEventArgs();
            OnCompr2Send(e);
        }

        public void SendVoiceFxSend(EfxType efx)
        {
            actualVoiceEfx = (int)efx;
            emptyEventArgs e = new emptyEventArgs();
            OnVoiceFx2Send(e);
        }

        /// <summary>
        /// Raises the reverb, delay and compressor events in that order; the voice effect goes out
        /// separately through SendVoiceFxSend.
        /// </summary>
        public void SendMicPreset()
        {
            SendReverb();
            SendDelay();
            SendCompressor();
        }

        public void SaveActualName()
        {
            // Takes the name from Name for the current slot, so a new name must be written there
            // before this call.
            nameInUse = Name[(int)Setup.micUserPreset];
            Setup.setMicEfxPresetNames(Setup.micUserPreset, nameInUse);
        }

        public void SaveFxPreset(int n)
        {
            // Only slots 0 to 5 are saved: a higher n returns with nothing changed, and a negative
            // n fails on the array index.
            if (n > 5) return;

            revPreset[n] = revInUse;
            delPreset[n] = delInUse;
            Compressor1[n] = comprInUseMic1;
            Compressor2[n] = comprInUseMic2;

            // The in-use values go into the slot arrays above and into Setup, one setter per
            // field.
            Setup.setMic1ComprPreset(n, comprInUseMic1);

            Setup.setMic2ComprPreset(n, comprInUseMic2);
            Setup.setMicDelFeedB(n, delInUse.FeedBack);
            Setup.setMicDelTime(n, delInUse.Time);
            Setup.setMicDelType(n, delInUse.Type);
            Setup.setMicRevTime(n, revInUse.Time);
            Setup.setMicRevType(n, revInUse.Type);
            Setup.setMicRevTone(n, revInUse.Tone);
            Setup.setMicRevPreDelay(n, revInUse.PreDelay);
            Setup.setMicRevLowCut(n, revInUse.LowCut);
        }
        public void SaveActualFxPreset()
        {
            int n = Setup.micUserPreset;
            SaveFxPreset(n);
        }
        public void BuildRevPreset(byte[] buffer, int n)
        {
            // Creates the struct anew and fills it from buffer in the order type, time, pre-delay,
            // low cut, tone.
            revPreset[n] = new RevPreset();
            revPreset[n].Type = buffer[0];
            revPreset[n].Time = buffer[1];
            revPreset[n].PreDelay = buffer[2];
            revPreset[n].LowCut = buffer[3];
            revPreset[n].Tone = buffer[4];
            WriteToDisc();
        }

        public void BuildDelPreset(byte[] buffer, int n)
        {
            // Elements of a struct array are changed in place here; buffer order is type, time,
            // feedback.
            delPreset[n].Type = buffer[0];
            delPreset[n].Time = buffer[1];
            delPreset[n].FeedBack = buffer[2];
        }

        public string TypeValues(byte val)
        {
            // Plain decimal text of the byte; TimeValue, PreDelayValue, LowCutValue and
            // FeedBackValue format the same way.
            string strFormatted = string.Format("{0}", val);
            return (strFormatted);
        }
        public string TimeValue(byte val)
        {
            string strFormatted=string.Format("{0}", val);
            return (strFormatted);
        }
        public string PreDelayValue(byte val)
        {
            string strFormatted=string.Format("{0}", val);
            return (strFormatted);
        }
        public string LowCutValue(byte val)
        {
            string strFormatted=string.Format("{0}", val );
            return (strFormatted);
        }
        public string FeedBackValue(byte val)
        {
            string strFormatted=string.Format("{0}", val );
            return (strFormatted);
        }

        public string EqValue(byte val)
        {
            int tmp=val;
            // Maps the byte to tenths of a dB with integer division. 0 gives -12.0dB; 64 gives
            // 64*240/127 = 120, minus 120 = 0.0dB; 127 gives 12.0dB. Values above 127 go past +12:
            // 255 gives 36.1dB.
            tmp=(tmp*240/127)-120;
            float dB = ((float)tmp)/10;
            string strFormatted = string.Format("{0:#0.0}dB", dB);
            return (strFormatted);
        }

    }
}
