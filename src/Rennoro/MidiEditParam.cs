/*
 * Plain holders for song edit settings that SongFileRW.setSongEditParam passes to its writers:
 * MidiEditParam for MIDI and MFX files, Mp3EditParam for MP3 files.
 */
namespace Rennoro
{
    public class MidiTrackParam
    {
        public byte muteStatus = 0;
        public byte prgChg = 0;
        public byte bank = 0;
        public byte flagPrgChgBank = 0;
        public int volume = 0;
        public int pan = 0;
        public int reverb = 0;
        public int chorus = 0;
        public byte velocity = 0;
        public int transpose=0;
        public byte insertEffect = 0;
        public bool hasPrgCh = false;
        public bool hasBank = false;
        public bool hasVolume = false;
        public bool hasPan = false;
        public bool hasReverb = false;
        public bool hasChorus = false;
    }
    public class MidiEditParam
    {
        public byte reverbEffect;
        public byte reverbEffectVol;
        public byte chorusEffect;
        public byte chorusEffectVol;
        public int deltaBpm;
        public int deltaKey;
        public MidiTrackParam[] tracks;
        public MidiEditParam()
        {
            // All 16 slots start null; SongFileRW skips null slots, so only the tracks that are
            // filled in get written.
            tracks = new MidiTrackParam[16];
        }
    }
    public class Mp3EditParam
    {
        public sbyte deltaBpm;
        public sbyte deltaKey;
        public bool voiceCancel;
    }
}
