using System;

namespace Rennoro
{
    // Managing the Equalization settings
    // setup "music eq" section

    public class MidiEq
    {
        // Actual EQ values        
        public Rennoro.EqValues Eq;

        /// <summary>
        /// Raised by SendEq with empty args; subscribers read the current values from Eq
        /// themselves.
        /// </summary>
        public event EqChangedHandler Eq2Send;
        protected virtual void OnEq2Send(emptyEventArgs e)
        {
            if (Eq2Send != null)
                Eq2Send(this, e);
        }       

        public MidiEq()
        {
            Eq = new Rennoro.EqValues();

            // Indexes 0, 1 and 2 of the setup gain array are Low, Mid and High; the array must
            // have at least three entries.
            Eq.Low = Setup.musicEqGain[0];   
            Eq.Mid = Setup.musicEqGain[1];
            Eq.High = Setup.musicEqGain[2];
        }

        // reload parameters from SetupValues
        public void reloadParameters()
        {
            Eq = new Rennoro.EqValues();

            Eq.Low = Setup.musicEqGain[0];
            Eq.Mid = Setup.musicEqGain[1];
            Eq.High = Setup.musicEqGain[2];
        }

        // creates the necessary event args
        public void SendEq()
        {
            emptyEventArgs e = new emptyEventArgs();
            OnEq2Send(e);
        }

        //
        // save current Eq Values on Disk
        //
        public void SaveToDisk()
        {            
            SaveActualEq();            
        }

        // save just the active
        public void  SaveActualEq() 
        {
            // Stores a fresh array in Setup rather than writing into the existing one, in the
            // order Low, Mid, High, which the constructor reads back.
            byte[] eq = new byte[3];
            eq[0] = Eq.Low;
            eq[1] = Eq.Mid;
            eq[2] = Eq.High;

            Setup.musicEqGain = eq;
        }

        // returns EQ value converted as string for display panel
        public String EqValue(byte val)
        {
            int tVal = val;

            // Maps a raw 0..127 value onto tenths of a dB from -120 to +120 using integer math;
            // for example 64 gives 64*240/127-120 = 0, shown as "0.0dB".
            tVal = (tVal * 240) / 127 - 120;
            float tFVal = tVal / 10.0f;
            String tStr =  String.Format("{0:#0.0}dB", tFVal);

            return tStr;
        }
    }
}
