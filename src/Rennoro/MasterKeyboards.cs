/*
 * Models keyboard patches as a name plus four Parts, and lets other code watch changes to those
 * parts through three events, each carrying the affected Parts in a PartsEventArgs. Events fire
 * only from Patches' own methods: Disable raises MasterChangedStatus, UpdateConstrains raises
 * MasterChangedConstrain and UpdateParameters raises MasterChangedParameters. Code that edits a
 * Parts directly must therefore call the matching Update method for listeners to hear of it.
 * MasterKeyboards holds the input effect and sixteen input tracks, plus static helpers that copy
 * and compare patches field by field.
 */
using System;

namespace Rennoro
{
    public class PartsEventArgs : EventArgs
    {
        public PartsEventArgs(Parts part)
        {
            _part = part;
        }

        Parts _part;
        /// <summary>
        /// Read-only access to the Parts given to the constructor, which tells a handler which part
        /// the event concerns.
        /// </summary>
        public Parts Ok
        {
            get { return _part; }
        }

    }

    public class Patches
    {
        public string Name;
        /// <summary>
        /// Always four slots, each filled and numbered 0 to 3 by the constructor. Every method
        /// taking an index reads part[i] directly, so an i outside 0 to 3 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Parts[] part = new Parts[4];


        // Eventi handler
        private MasterChangeStatusHandler ct;
        public event MasterChangeStatusHandler MasterChangedStatus
        {
            add
            {
                this.ct += value;
            }
            remove
            {
                this.ct -= value;
            }
        }
    
        private void OnMasterChangeStatus(Parts value)
        {
            PartsEventArgs newArgs = new PartsEventArgs(value);
            // Skips raising when nobody is subscribed, because invoking a null delegate would
            // throw.
            if (this.ct != null)
                ct(this, newArgs);
        }
 
        private MasterChangeParameterHandler cu;
        public event MasterChangeParameterHandler MasterChangedParameters
        {
            add
            {
                this.cu += value;
            }
            remove
            {
                this.cu -= value;
            }
        }
        private void OnMasterChangedParameters(Parts value)
        {
            PartsEventArgs newArgs = new PartsEventArgs(value);
            if (this.cu != null)
                cu(this, newArgs);
        }

        private MasterChangeConstrainHandler cv;
        public event MasterChangeConstrainHandler MasterChangedConstrain
        {
            add
            {
                this.cv += value;
            }
            remove
            {
                this.cv -= value;
            }
        }
        private void OnMasterChangedConstrain(Parts value)
        {
            PartsEventArgs newArgs = new PartsEventArgs(value);
            if (this.cv != null)
                cv(this, newArgs);
        }

        public Patches()
        {
            for (int i = 0; i < this.part.Length; i++)
            {
                this.part[i] = new Parts();
                // The index lets a handler tell which of the four slots an event's Parts came
                // from.
                this.part[i].index = i;
            }
        }
        // Tutte le parti sono attive
        public void EnableAll()
        {
            for (int i = 0; i < this.part.Length; i++)
            {
                this.Enable(i);
            }
        }
        /// <summary>
        /// Only sets IsActive and raises no event, so MasterChangedStatus subscribers hear about
        /// disabling but not about enabling.
        /// </summary>
        public void Enable(int i)
        {
            this.part[i].IsActive = true;
        }

        // Tutte le parti sono disattive
        public void DisableAll()
        {
            for (int i = 0; i < this.part.Length; i++)
            {
                // Each Disable raises its own event, so DisableAll raises four MasterChangedStatus
                // events, in index order.
                this.Disable(i);
            }
        }
        public void Disable(int i)
        {
            this.part[i].IsActive = false;
            // Raised after the flag is cleared, so handlers already see IsActive as false.
            OnMasterChangeStatus(this.part[i]);
        }
        /// <summary>
        /// Changes nothing in the part; it only tells subscribers to reread part i, so call it
        /// after editing that part's limits.
        /// </summary>
        public void UpdateConstrains(int i)
        {
            OnMasterChangedConstrain(this.part[i]);
        }
        public void UpdateParameters(int i)
        {
            OnMasterChangedParameters(this.part[i]);
        }

        /// <summary>
        /// Numbered from 1, so the enum's default value 0 matches none of these members.
        /// </summary>
        public enum MasterkeyboardContrains
        {
            LowRange = 1,
            HiRange = 2,
            LowVelocity = 3,
            HighVelocity = 4,
            DestChannel = 5,
            SrcChannel = 6,
        }
    }

    public class MasterKeyboards
    {
        // EFFETTI IN INGRESSO DALLE TASTIERIE
        public MidiEditor.Effect midiInEffect;
        public MidiEditor.Track[] midiInTrack;

       
        public MasterKeyboards()
        {
            // APPO MidiIn
            this.midiInEffect = new MidiEditor.Effect();
            // Sixteen tracks, each created here so that no slot is ever null.
            this.midiInTrack = new MidiEditor.Track[16];
            for (int i = 0; i < this.midiInTrack.Length; i++)
            {
                this.midiInTrack[i] = new MidiEditor.Track();
            }
        }

        /// <summary>
        /// Starts from a new Patches, so the copy gets fresh Parts already indexed 0 to 3 and no
        /// event subscribers. It then copies the name and the 22 listed fields of each part; any
        /// Parts field left out of this list keeps the value a new Parts starts with.
        /// </summary>
        public static Patches clonePatch(Patches srcPatch)
        {
            Patches clonedPatch = new Patches();
            clonedPatch.Name = srcPatch.Name;
            for (int i = 0; i < srcPatch.part.Length; i++)
            {
                clonedPatch.part[i].Attack = srcPatch.part[i].Attack;
                clonedPatch.part[i].BankSelect = srcPatch.part[i].BankSelect;
                clonedPatch.part[i].Chorus = srcPatch.part[i].Chorus;
                clonedPatch.part[i].CutOff = srcPatch.part[i].CutOff;
                clonedPatch.part[i].Decay = srcPatch.part[i].Decay;
                clonedPatch.part[i].HiKeyLimit = srcPatch.part[i].HiKeyLimit;
                clonedPatch.part[i].HiVelLimit = srcPatch.part[i].HiVelLimit;
                clonedPatch.part[i].Insert = srcPatch.part[i].Insert;
                clonedPatch.part[i].IsActive = srcPatch.part[i].IsActive;
                clonedPatch.part[i].IsDrumKit = srcPatch.part[i].IsDrumKit;
                clonedPatch.part[i].LowKeyLimit = srcPatch.part[i].LowKeyLimit;
                clonedPatch.part[i].LowVelLimit = srcPatch.part[i].LowVelLimit;
                clonedPatch.part[i].Mute = srcPatch.part[i].Mute;
                clonedPatch.part[i].pan = srcPatch.part[i].pan;
                clonedPatch.part[i].PrgChange = srcPatch.part[i].PrgChange;
                clonedPatch.part[i].Release = srcPatch.part[i].Release;
                clonedPatch.part[i].Resonance = srcPatch.part[i].Resonance;
                clonedPatch.part[i].Rev = srcPatch.part[i].Rev;
                clonedPatch.part[i].Sustain = srcPatch.part[i].Sustain;
                clonedPatch.part[i].volume = srcPatch.part[i].volume;
                clonedPatch.part[i].Transpose = srcPatch.part[i].Transpose;
                clonedPatch.part[i].SrcChannel = srcPatch.part[i].SrcChannel;
            }
            return clonedPatch;
        }

        /// <summary>
        /// Checks the name, then the same 22 part fields that clonePatch copies, and returns false
        /// at the first difference, so a fresh clone compares equal to its source. A field added to
        /// Parts must go into both lists for that to stay true. Index and subscribers are not
        /// compared.
        /// </summary>
        public static bool isEqualPatch(Patches patch1, Patches patch2)
        {
            // String != compares text, so equal names held in different string objects still
            // match.
            if (patch1.Name != patch2.Name)
                return false;
            for (int i = 0; i < patch2.part.Length; i++)
            {
                if (patch1.part[i].Attack != patch2.part[i].Attack)
                    return false;
                if (patch1.part[i].BankSelect != patch2.part[i].BankSelect)
                    return false;
                if (patch1.part[i].Chorus != patch2.part[i].Chorus)
                    return false;
                if (patch1.part[i].CutOff != patch2.part[i].CutOff)
                    return false;
                if (patch1.part[i].Decay != patch2.part[i].Decay)
                    return false;
                if (patch1.part[i].HiKeyLimit != patch2.part[i].HiKeyLimit)
                    return false;
                if (patch1.part[i].HiVelLimit != patch2.part[i].HiVelLimit)
                    return false;
                if (patch1.part[i].Insert != patch2.part[i].Insert)
                    return false;
                if (patch1.part[i].IsActive != patch2.part[i].IsActive)
                    return false;
                if (patch1.part[i].IsDrumKit != patch2.part[i].IsDrumKit)
                    return false;
                if (patch1.part[i].LowKeyLimit != patch2.part[i].LowKeyLimit)
                    return false;
                if (patch1.part[i].LowVelLimit != patch2.part[i].LowVelLimit)
                    return false;
                if (patch1.part[i].Mute != patch2.part[i].Mute)
                    return false;
                if (patch1.part[i].pan != patch2.part[i].pan)
                    return false;
                if (patch1.part[i].PrgChange != patch2.part[i].PrgChange)
                    return false;
                if (patch1.part[i].Release != patch2.part[i].Release)
                    return false;
                if (patch1.part[i].Resonance != patch2.part[i].Resonance)
                    return false;
                if (patch1.part[i].Rev != patch2.part[i].Rev)
                    return false;
                if (patch1.part[i].Sustain != patch2.part[i].Sustain)
                    return false;
                if (patch1.part[i].volume != patch2.part[i].volume)
                    return false;
                if (patch1.part[i].Transpose != patch2.part[i].Transpose)
                    return false;
                if (patch1.part[i].SrcChannel != patch2.part[i].SrcChannel)
                    return false;
            }
            return true;
        }
    }
}
