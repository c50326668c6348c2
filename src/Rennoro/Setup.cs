/*
 * Keeps the device's setup values in static fields and mirrors them as "Key = value" text lines in
 * one file, held in setupFileLines and rewritten whole on every change. Loading (the constructor,
 * loadPreset, loadPresetDefault, loadCustomPreset) reads the file into those lines and parses each
 * known key into its field. It then clamps values with checkSetup and, when the file is missing or
 * incomplete, rebuilds the lines from the fields and writes them back. Each property setter stores
 * its field and replaces the matching line through save, which rewrites the file; setters for
 * values the engine uses also call OnRemoteSetupChanged. Lines must be read or built before
 * setters run, since save only replaces lines that already exist. SetEngine must be called before
 * changes can reach the sound board or the engine, and buildBufferFromSetup packs a subset of the
 * values into a fixed 20-byte block.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;


namespace Rennoro
{
    /// <summary>
    /// All state is static; the instance constructor only sets the file paths and loads, so
    /// creating a second Setup reloads from its file and replaces defaultPath.
    /// </summary>
    class Setup
    {
        /// <summary>
        /// Puts every setup value back to its factory default. A few lines assign fields directly
        /// (voiceFxPreset, globalKey, globalTranspose, mp3Master); the rest go through property
        /// setters. Each of those setters also calls save, which rewrites the file when
        /// setupFileLines already holds that key, and some of them notify the engine or push to the
        /// sound board. Callers follow this with buildAllLines and WriteAllSetup so the file
        /// matches the fields, even for keys whose lines did not exist yet.
        /// </summary>
        private static void ResetToFactory()
        {

            pedalMode = PedalAction.Disable;
            pedalMode2 = PedalAction.Disable;
            autoPlayListMode = 1;

            voiceFxPreset = 0;
            
            durataSong = 60;
            globalKey = 0;
            globalTranspose = 0;

            mp3Master = 0;

            bpmAdjustRate = 10;

            crossfadeCurve = CrossFadeCurve.Auto;

            monoAux = 0;
            monoMain = 0;

            volClick = 127;
            lang = 0;
            keybLayout = 1;
            brig = 8;

            recMode = 2;

            // Only the four factory slots of the six-slot mic arrays are reset; slots 4 and 5 keep
            // their current values.
            resetToFactoryAllMicPerset();

            resetToFactoryMusicEq();

            resetToFactoryHarmonizer();

            resetToFactoryVideo();

            resetToFactoryMidi();
        }
        /// <summary>
        /// Set true by WriteAllSetup, WriteAllSetupDefault and resetToFactoryMicPerset, and cleared
        /// only at the end of restoreFactorySettings, so it stays true after any ordinary save.
        /// </summary>
        public static bool changed = false;
        /// <summary>
        /// Factory reset that also rebuilds every line in buildAllLines' fixed order and rewrites
        /// the file at path, so keys missing from the old file come back and unknown ones are
        /// dropped. changed ends false even though WriteAllSetup has just set it.
        /// </summary>
        public static void restoreFactorySettings()
        {
            ResetToFactory();
            buildAllLines();
            WriteAllSetup();
            changed = false;
        }

        /// <summary>
        /// Equals the member count of CrossFadeCurve; checkSetup accepts 0 to MAX_FADE_CURVE - 1,
        /// that is 0 to 4.
        /// </summary>
        private const byte MAX_FADE_CURVE = 5;

        #region SETUP MEMBERS

        #region DESCRIPTIONS

        /// <summary>
        /// In-memory copy of the setup file, one string per line, either "Key = value" or "Key[n] =
        /// a;b;c". save looks keys up here and WriteAllSetup writes exactly these strings, so this
        /// list is the file's content until the next read or rebuild.
        /// </summary>
        static ArrayList setupFileLines = new ArrayList();

        /// <summary>
        /// Each descr_ string is the key of one file line, matched case-insensitively after
        /// trimming. Renaming one makes older files miss that key, so ReadPreset returns false for
        /// them and the load methods rewrite the file.
        /// </summary>
        const string descr_pedalMode = "Pedal Mode";
        const string descr_melodyTrack = "Melody Track";
        const string descr_autoPlayListMode = "Auto Playlist Mode";

        const string descr_internChordMode = "International Chords";

        const string descr_presetColor = "Preset Color";



        const string descr_videoMode = "Video Mode";
        const string descr_alignText = "Karaoke Text Align";

        const string descr_micUserPreset = "Mic Default  Preset";

        const string descr_micRevType = "Mic Rev Type";
        const string descr_micRevTime = "Mic Rev Time";
        const string descr_micRevPreDelay = "Mic Rev PreDelay";
        const string descr_micRevLowCut = "Mic Rev LowCut";
        const string descr_micRevTone = "Mic Rev Tone";

        const string descr_micDelType = "Mic Del Type";
        const string descr_micDelTime = "Mic Del Time";
        const string descr_micDelFeedB = "Mic Del Feedback";

        const string descr_mic1ComprPreset = "Mic1 Compress Preset";
        const string descr_mic2ComprPreset = "Mic2 Compress Preset";


        const string descr_midiInEn = "Midi In Mode";
        const string descr_globalKey = "GlobalKey";
        const string descr_crossfadeCurve = "Crossfade curve";
        const string descr_mp3Master = "MP3 Master Vol";
        const string descr_globalTranspose = "MP3 GLobal Transpose";
        const string descr_harmPercEfx = "Harm Perc efx";
        const string descr_harmMidiTrack = "Harm MIDI track";
        const string descr_harmDryWet = "Harm Dry-Wet";

        const string descr_durataSong = "Durata Short Song";
        const string descr_micEfxPresetNames = "Mic Efx Name";
        const string descr_harmMode = "Harm modality";
        const string descr_harmOctave = "Harm Octave";
        const string descr_musicEqGain = "MIDI eq Gain";

        const string descr_bpmAdjustRate = "Bpm Adjust rate";

        const string descr_ClickCountIn = "Fast Run";

        const string descr_ClockMidiOut = "Clock Midi Out";

        const string descr_config = "System Config";
        const string descr_searchMode = "Search Mode";
        const string descr_lcdFont = "Lcd Font";
        const string descr_lcdSize = "Lcd Size";
        const string descr_lcdAlign = "Lcd Align";
        const string descr_lcdTxtCol = "Lcd Txt Color";
        const string descr_lcdKarCol = "Lcd Kar Color";
        const string descr_lcdBkgCol = "Lcd Bkg Color";

        const string descr_tvFont = "TV Font";
        const string descr_tvSize = "TV Size";
        const string descr_tvAlign = "TV Align";
        const string descr_tvTxtCol = "TV Txt Color";
        const string descr_tvKarCol = "TV Kar Color";
        const string descr_tvBkgCol = "TV Bkg Color";

        const string descr_tvBkgImage = "TV Bkg Image";

        const string descr_tvChords = "TV Chords";
        const string descr_tvKarMode = "TV Karaoke Mode";
        const string descr_lcdChords = "LCD Chords";

        const string descr_version = "Version";
        const string descr_enableBordero = "Enable Bordero";

        const string descr_pedalMode2 = "Pedal Mode 2";
        const string descr_monoMain = "Mono Main";
        const string descr_monoAux = "Mono Aux";
        const string descr_volClick = "Volume Click";
        const string descr_lang = "Language";
        const string descr_keybLayout = "Keyboard Layout";

        const string descr_recMode = "Rec Mode";
        const string descr_brig = "Brightness";
        const string descr_recMic1 = "Rec_Mic1";
        const string descr_recMic2 = "Rec_Mic2";
        const string descr_recLine1 = "Rec_Line1";
        const string descr_recLine2 = "Rec_Line2";
        const string descr_recBackT = "Rec_BackT";
        const string descr_noiseGate = "NoiseGate";


        #endregion

        /// <summary>
        /// Per-slot mic effect arrays indexed by preset slot 0 to 5. Each one is stored as a single
        /// "Key[6] = ..." line, so the length 6 is part of the key that save searches for.
        /// </summary>
        private static byte[] p_micRevType = new byte[6];
        private static byte[] p_micRevTime = new byte[6];
        private static byte[] p_micRevPreDelay = new byte[6];
        private static byte[] p_micRevLowCut = new byte[6];
        private static byte[] p_micRevTone = new byte[6];


        /// <summary>
        /// One row per factory mic slot 0 to 3; copyFactoryPreset reads column 0 as type, 1 as
        /// time, 2 as pre-delay, 3 as low cut and 4 as tone.
        /// </summary>
        private static byte[,] factoryRevPreset = new byte[,]{ { 8,65,14,19,1}, {11,100,0,0,0}, {16,33,16,61,1}, {15,64,0,8,1} };

        private static byte[] p_micDelType = new byte[6];
        private static byte[] p_micDelTime = new byte[6];
        private static byte[] p_micDelFeedB = new byte[6];
        /// <summary>
        /// Rows line up with factoryRevPreset's slots; the columns are type, time and feedback, in
        /// that order.
        /// </summary>
        private static byte[,] factoryDelPreset = new byte[,]{{1,22,3}, {1,41,8}, {2,10,13}, {2,23,5} };

        private const byte MAX_CHRD = 3;

        private const byte MAX_SHORT_TIMES = 11;
        private const byte MAX_PED = 4;

        private const byte MAX_MIDIINEN = 3;
        
        /// <summary>
        /// Compressor preset per slot for each mic; the factory reset copies the same
        /// factoryCompressorPreset entry into both arrays.
        /// </summary>
        private static byte[] p_mic1ComprPreset = new byte[6];
        private static byte[] p_mic2ComprPreset = new byte[6];
        
        /// <summary>
        /// Slot names, saved on one line joined by ';'. Reading splits on '=', '[', ']' and ';' and
        /// skips empty tokens, so a name holding one of those characters, or a blank name before a
        /// filled one, reads back shifted into other slots.
        /// </summary>
        private static string[] p_micEfxPresetNames = new string[6];

        /// <summary>
        /// Its length, 4, bounds resetToFactoryMicPerset and the loop in
        /// resetToFactoryAllMicPerset. It equals the row count of the factory tables, which
        /// copyFactoryPreset indexes without checking.
        /// </summary>
        private static string[] factoryMicPresetName = { "STANDARD", "BALLAD", "VINTAGE", "DANCE ROCK" };
        private static byte[] factoryCompressorPreset = { 0, 0, 2, 2 };


        private const byte MAX_COMPR_PRESET = 4;
        private const byte MAX_REV_PRESET = 19;
        private const byte MAX_DELAY_PRESET = 5;

        /// <summary>
        /// Backing fields for the public properties. An initialiser holds until a load reads that
        /// key or a factory reset sets it, and the two can differ: crossfade starts as Linear here
        /// but becomes Auto after ResetToFactory.
        /// </summary>
        private static byte p_autoPlayListMode = 0;
        private static byte p_internChordMode = 0;
        private static byte p_pedalMode = (byte)PedalAction.Disable;
        private static byte p_pedalMode2 = (byte)PedalAction.Disable;

        private static byte p_melodyTrack = 4;
        private static byte p_micUserPreset = 0;
        private static byte p_midiInEn = 0;
        /// <summary>
        /// Has no property here. It is read from and written to the file and sent as byte 3 of
        /// buildBufferFromSetup, and checkSetup does not bound it.
        /// </summary>
        private static byte globalKey = 0;

        private static byte p_crossfadeCurve = (byte)CrossFadeCurve.Linear;

        /// <summary>
        /// Signed offset, clamped to -12..12 by checkSetup on load and sent as two bytes, low byte
        /// first, by buildBufferFromSetup.
        /// </summary>
        private static short globalTranspose = 0;

        private static byte mp3Master = 0;

        /// <summary>
        /// Has no file line. Only resetToFactoryHarmonizer (100) and checkSetup (0 to 200) set it,
        /// and buildBufferFromSetup sends it as byte 8.
        /// </summary>
        private static byte harmVol = 0;
        private static byte p_harmPercEfx = 0;
        private static byte p_harmMidiTrack = 5;

        private static byte voiceFxPreset = 0;

        /// <summary>
        /// Starts at 0, below checkSetup's range of 60 to 210, so a load that finds no readable
        /// value ends with 60.
        /// </summary>
        private static byte p_durataSong = 0;

        private static byte p_harmMode = 0;

        private static short p_harmOctave = 0;
        /// <summary>
        /// Three gains with 64 as the default; checkSetup resets any entry above 127 to 64.
        /// </summary>
        private static byte[] p_musicEqGain = new byte[3] { 64, 64, 64 };
        private static byte[] mic2EqGain = new byte[3] { 64, 64, 64 };

        private static byte p_bpmAdjustRate = 10;
        private static byte p_ClickCountIn = 0;
        private static byte p_ClockMidiOut = 0;


        /// <summary>
        /// checkSetup forces every value other than 170 to 187, so only those two survive a load.
        /// </summary>
        private static byte p_config = 0;
        private static byte p_harmDryWet = 50;
        private static byte p_searchMode = 0;

        private static byte p_lcdFont = 7;
        private static byte p_lcdSize = 1;
        private static byte p_lcdAlign = 1;
        private static byte p_lcdTxtCol = 0;
        private static byte p_lcdKarCol = 4;
        private static byte p_lcdBkgCol = 7;

        private static byte p_tvFont = 14;
        private static byte p_tvSize = 2;
        private static byte p_tvAlign = 1;
        private static byte p_tvTxtCol = 4;
        private static byte p_tvKarCol = 0;
        private static byte p_tvBkgCol = 7;

        private const byte MAX_LISTS_FONT = 4;
        private const byte MAX_PCOLOR = 4;

        /// <summary>
        /// Stored as free text; reading keeps only what lies between the first and second '=', so a
        /// path containing '=' is cut there.
        /// </summary>
        private static string p_tvBkgImage = (@"\sdmemory\Images\sky.jpg");

        /// <summary>
        /// Written as the last line by buildAllLines and read back only when setParameterFromList
        /// gets def true.
        /// </summary>
        private static string p_version = "1.2";
        private static byte p_enableBordero = 0;


        private static byte p_tvChords = 0;
        private static byte p_tvKarMode = 0;
        private static byte p_lcdChords = 0;

        private static byte p_keybLayout = 1;
        private static byte p_monoMain = 0;
        private static byte p_monoAux = 0;
        private static byte p_volClick = 127;

        private static byte p_lang = 0;

        private static byte p_recMode = 2;

        private static byte p_brig = 10; /* full brightness */
        /// <summary>
        /// Recording flags, kept as 0 or 1 bytes in the file. The bool properties treat only 1 as
        /// true, so any other byte read from a file counts as false.
        /// </summary>
        private static byte p_RecMic1 = 1;
        private static byte p_RecMic2 = 1;
        private static byte p_RecLine1 = 1;
        private static byte p_RecLine2 = 1;
        private static byte p_RecBackT = 1;
        private static byte p_NoiseGate = 0;

        #region ACCESS TO SETUP MEMBERS



        /// <summary>
        /// Range 0 to 3. The getter also repairs the field in place, because setParameterFromList
        /// can load any byte without going through the setter and checkSetup does not bound this
        /// field.
        /// </summary>
        public static byte recMode
        {
            get { if (p_recMode > 3) p_recMode = 3; return Setup.p_recMode; }
            set { if (value > 3) value = 3;  save(descr_recMode, value); Setup.p_recMode = value; }
        }

        /* Bright */
        public static byte brig
        {
            get { return Setup.p_brig; }
            // Values above 10 become 10 before they reach the LCD and the file. Any exception from
            // the sound board call is swallowed, including the one thrown when SetEngine has not
            // been called, and the value is saved either way.
            set
            {
                if (value > 10) value = 10; try
                {
                    Setup.engine.soundBoard.LcdBrightness = value;
                }
                catch { }

                save(Setup.descr_brig, value);
                Setup.p_brig = value;
            }
        }

        public static byte lang { get { return Setup.p_lang; } set { Setup.p_lang = value; Setup.save(Setup.descr_lang, value); } }
        public static byte keybLayout { get { return Setup.p_keybLayout; } set { Setup.p_keybLayout = value; save(descr_keybLayout, value); } }

        /// <summary>
        /// The sound board only gets a flag, with 0 meaning off and any other value on, while the
        /// file keeps the exact byte.
        /// </summary>
        public static byte monoMain
        {
            get { return Setup.p_monoMain; }
            set
            {
                try
                {
                    if (value == 0)
                        Setup.engine.soundBoard.MasterMonoMode = false;
                    else
                        Setup.engine.soundBoard.MasterMonoMode = true;
                }

                catch { }

                Setup.save(Setup.descr_monoMain, value);

                Setup.p_monoMain = value;
            }
        }

        /// <summary>
        /// Works like monoMain, but drives AuxMonoMode.
        /// </summary>
        public static byte monoAux
        {
            get { return Setup.p_monoAux; }
            set
            {
                try
                {
                    if (value == 0)
                        Setup.engine.soundBoard.AuxMonoMode = false;
                    else
                        Setup.engine.soundBoard.AuxMonoMode = true;
                }

                catch { }

                Setup.save(Setup.descr_monoAux, value);

                Setup.p_monoAux = value;
            }
        }

        /// <summary>
        /// The sound board gets twice the stored value as an int, so bytes 0 to 255 map to 0 to
        /// 510; the factory value 127 sends 254. The field is set before the push, and the value is
        /// saved whether or not the push failed.
        /// </summary>
        public static byte volClick
        {
            get { return Setup.p_volClick; }
            set
            {
                Setup.p_volClick = value;
                try
                {
                    Setup.engine.soundBoard.VolClick = value * 2;
                }
                catch { }

                Setup.save(Setup.descr_volClick, value);
            }
        }

        /// <summary>
        /// The valid range of 60 to 210 is applied only by checkSetup on load, not by this setter.
        /// </summary>
        public static byte durataSong
        {
            get { return Setup.p_durataSong; }
            set {
                Setup.p_durataSong = value;
                Setup.save(Setup.descr_durataSong, value);
            }
        }


        public static byte bpmAdjustRate
        {
            get { return Setup.p_bpmAdjustRate; }
            set
            {
                Setup.p_bpmAdjustRate = value;
                Setup.save(Setup.descr_bpmAdjustRate, value);
            }
        }

        /// <summary>
        /// Read from a file only when setParameterFromList gets def true; AutoPlaylist treats any
        /// nonzero value as on.
        /// </summary>
        public static byte autoPlayListMode
        {
            get { return Setup.p_autoPlayListMode; }
            set
            {
                Setup.p_autoPlayListMode = value;
                Setup.save(descr_autoPlayListMode, value);
            }
        }

        public static byte enableBordero { get { return Setup.p_enableBordero; } set { Setup.p_enableBordero = value; save(descr_enableBordero, value); } }

        public static byte searchMode
        {
            get { return Setup.p_searchMode; }
            set
            {
                Setup.p_searchMode = value;
                Setup.save(descr_searchMode, value);
            }
        }

        public static byte config
        {
            get { return Setup.p_config; }
            set
            {
                Setup.p_config = value;
                Setup.save(descr_config, value);
            }
        }

        /// <summary>
        /// Stored as the enum's byte value, Disable 0 to Harmonizer 3. Nothing bounds it, so a file
        /// value such as 9 casts to a PedalAction with no named member.
        /// </summary>
        public static PedalAction pedalMode
        {
            get { return (PedalAction)Setup.p_pedalMode; }
            set
            {
                Setup.p_pedalMode = (byte)(value);
                Setup.save(descr_pedalMode, Setup.p_pedalMode);
            }
        }
        public static PedalAction pedalMode2
        {
            get { return (PedalAction)Setup.p_pedalMode2; }
            set
            {
                Setup.p_pedalMode2 = (byte)(value);
                Setup.save(descr_pedalMode2, Setup.p_pedalMode2);
            }
        }

        public static byte internChordMode
        {
            get { return Setup.p_internChordMode; }
            set
            {
                Setup.p_internChordMode = value;
                Setup.save(descr_internChordMode, value);
            }
        }


        /// <summary>
        /// Unlike the other setters, this one does not call save and does not clamp. The new offset
        /// reaches the engine, but the file line changes only when buildAllLines runs again before
        /// a write.
        /// </summary>
        public static short GlobalTranspose
        {
            get { return globalTranspose; }
            set
            {
                globalTranspose = value;
                OnRemoteSetupChanged();
            }
        }

        /// <summary>
        /// Values of midiInEn, in the order of the list on the MIDI setup page.
        /// </summary>
        public static class MidiInMode
        {
            public const byte MasterKeyboard = 0, Sequencer = 1, Disabled = 2;
        }

        /// <summary>
        /// checkSetup resets values above 2 to 0 (MasterKeyboard); the factory reset sets 1
        /// (Sequencer).
        /// </summary>
        public static byte midiInEn
        {
            get { return Setup.p_midiInEn; }
            set
            {
                Setup.p_midiInEn = value;
                Setup.save(descr_midiInEn, value);
                OnRemoteSetupChanged();
            }
        }

        /// <summary>
        /// checkSetup keeps it between 1 and 16 with 4 as the default, but the setter stores and
        /// sends any byte.
        /// </summary>
        public static byte melodyTrack
        {
            get { return Setup.p_melodyTrack; }
            set
            {
                Setup.p_melodyTrack = value;
                Setup.save(descr_melodyTrack, value);
                OnRemoteSetupChanged();
            }
        }


        /// <summary>
        /// Bounded by checkSetup to 0 to 100, with a default of 50.
        /// </summary>
        public static byte harmDryWet
        {
            get { return Setup.p_harmDryWet; }
            set
            {
                Setup.p_harmDryWet = value;
                Setup.save(descr_harmDryWet, value);
                OnRemoteSetupChanged();
            }
        }

        public static byte harmPercEfx
        {
            get { return Setup.p_harmPercEfx; }
            set
            {
                Setup.p_harmPercEfx = value;
                Setup.save(descr_harmPercEfx, value);
                OnRemoteSetupChanged();
            }
        }



        public static byte harmMidiTrack
        {
            get { return Setup.p_harmMidiTrack; }
            set
            {
                Setup.p_harmMidiTrack = value;
                Setup.save(descr_harmMidiTrack, value);
                OnRemoteSetupChanged();
            }
        }

        public static byte harmMode
        {
            get { return Setup.p_harmMode; }
            set
            {
                Setup.p_harmMode = value;
                Setup.save(descr_harmMode, value);
                OnRemoteSetupChanged();
            }
        }

        /// <summary>
        /// Short so that it can be negative; buildBufferFromSetup sends it as two bytes, low byte
        /// first.
        /// </summary>
        public static short harmOctave
        {
            get { return Setup.p_harmOctave; }
            set
            {
                Setup.p_harmOctave = value;
                Setup.save(Setup.descr_harmOctave, value);
                OnRemoteSetupChanged();
            }
        }

        /// <summary>
        /// Stored by numeric value, 0 to 4, in the file and in byte 4 of the engine buffer, so the
        /// members must keep their order and MAX_FADE_CURVE must match their count.
        /// </summary>
        public enum CrossFadeCurve
        {
            Linear,
            Classic,
            DiscoMode_A,
            DiscoMode_B,
            Auto
        }
        public static CrossFadeCurve crossfadeCurve
        {
            get { return (CrossFadeCurve)Setup.p_crossfadeCurve; }
            set
            {
                p_crossfadeCurve = (byte)value;
                Setup.save(Setup.descr_crossfadeCurve, (byte)value);
                OnRemoteSetupChanged();
            }
        }

        /// <summary>
        /// Index of a mic preset slot; neither this setter nor checkSetup bounds it.
        /// </summary>
        public static byte micUserPreset
        {
            get { return Setup.p_micUserPreset; }
            set
            {
                Setup.p_micUserPreset = value;
                Setup.save(descr_micUserPreset, value);
            }
        }
        
        
        /// <summary>
        /// An index outside 0 to 5 gives an empty string rather than throwing; the byte getters
        /// below return 0 in the same case.
        /// </summary>
        public static string getMicEfxPresetNames(int i)
        {
            if (i >= 0 && i < p_micEfxPresetNames.Length)
                return p_micEfxPresetNames[i];
            return "";
        }
        /// <summary>
        /// Out-of-range indexes are ignored. A valid index rewrites the whole names line, all six
        /// entries, through save(string[]), which looks for the key with its "[6]" suffix.
        /// </summary>
        public static void setMicEfxPresetNames(int i, string value)
        {
            if ((i >= 0) && (i < p_micEfxPresetNames.Length))
            {
                p_micEfxPresetNames[i] = value;
                Setup.save(descr_micEfxPresetNames, p_micEfxPresetNames);
            }
        }

        /// <summary>
        /// Every per-slot pair below follows one pattern: check the index, change one slot, then
        /// save the whole array's line, so one change rewrites all six values.
        /// </summary>
        public static byte getMic1ComprPreset(int i)
        {
            if (i >= 0 && i < p_mic1ComprPreset.Length)
                return p_mic1ComprPreset[i];
            return 0;
        }
        public static void setMic1ComprPreset(int i, byte value)
        {
            if ((i >= 0) && (i < p_mic1ComprPreset.Length))
            {
                p_mic1ComprPreset[i] = value;
                Setup.save(descr_mic1ComprPreset, p_mic1ComprPreset);
            }
        }

        public static byte getMic2ComprPreset(int i)
        {
            if (i >= 0 && i < p_mic2ComprPreset.Length)
                return p_mic2ComprPreset[i];
            return 0;
        }
        public static void setMic2ComprPreset(int i, byte value)
        {
            if ((i >= 0) && (i < p_mic2ComprPreset.Length))
            {
                p_mic2ComprPreset[i] = value;
                Setup.save(descr_mic2ComprPreset, p_mic2ComprPreset);
            }
        }

        public static byte getMicDelFeedB(int  i)
        {
            if (i >= 0 && i < p_micDelFeedB.Length)
                return p_micDelFeedB[i];
            return 0;
        }
        public static void  setMicDelFeedB(int i, byte value)
        {
            if ((i >= 0) && (i < p_micDelFeedB.Length))
            {
                p_micDelFeedB[i] = value;
                Setup.save(descr_micDelFeedB, p_micDelFeedB);
            }
        }

        public static byte getMicDelTime(int i)
        {
            if (i >= 0 && i < p_micDelTime.Length)
                return p_micDelTime[i];
            return 0;
        }
        public static void  setMicDelTime(int i, byte value)
        {
            if ((i >= 0) && (i < p_micDelTime.Length))
            {
                p_micDelTime[i] = value;
                Setup.save(descr_micDelTime, p_micDelTime);
            }
        }

        public static byte getMicDelType(int i)
        {
            if (i >= 0 && i < p_micDelType.Length)
                return p_micDelType[i];
            return 0;

        }
        public static void  setMicDelType(int i, byte value)
        {
            if ((i >= 0) && (i < p_micDelType.Length))
            {
                p_micDelType[i] = value;
                Setup.save(descr_micDelType, p_micDelType);
            }
        }


        public static byte getMicRevPreDelay(int  i)
        {
            if (i >= 0 && i < p_micRevPreDelay.Length)
                return p_micRevPreDelay[i];
            return 0;
        }
        public static void  setMicRevPreDelay(int i, byte value)
        {
            if ((i >= 0) && (i < p_micRevPreDelay.Length))
            {
                p_micRevPreDelay[i] = value;
                Setup.save(descr_micRevPreDelay, p_micRevPreDelay);
            }
        }

        public static byte getMicRevLowCut(int i)
        {
            if (i >= 0 && i < p_micRevLowCut.Length)
                return p_micRevLowCut[i];
            return 0;
        }
        public static void  setMicRevLowCut(int i, byte value)
        {
            if ((i >= 0) && (i < p_micRevLowCut.Length))
            {
                p_micRevLowCut[i] = value;
                Setup.save(descr_micRevLowCut, p_micRevLowCut);
            }
        }

        public static byte getMicRevTime(int i)
        {
            if (i >= 0 && i < p_micRevTime.Length)
                return p_micRevTime[i];
            return 0;

        }
        public static void  setMicRevTime(int i, byte value)
        {
            if ((i >= 0) && (i < p_micRevTime.Length))
            {
                p_micRevTime[i] = value;
                Setup.save(descr_micRevTime, p_micRevTime);
            }
        }

        public static byte getMicRevType(int i)
        {
            if (i >= 0 && i < p_micRevType.Length)
                return p_micRevType[i];
            return 0;
        }
        public static void setMicRevType(int i, byte value)
        {
            if ((i >= 0) && (i < p_micRevType.Length))
            {
                p_micRevType[i] = value;
                Setup.save(descr_micRevType, p_micRevType);
            }
        }

        public static byte getMicRevTone(int i)
        {
            if (i >= 0 && i < p_micRevTone.Length)
                return p_micRevTone[i];
            return 0;
        }
        public static void setMicRevTone(int i, byte value)
        {
            if ((i >= 0) && (i < p_micRevTone.Length))
            {
                p_micRevTone[i] = value;
                Setup.save(descr_micRevTone, p_micRevTone);
            }
        }





        /// <summary>
        /// Sent to the engine inverted, in byte 17 of buildBufferFromSetup.
        /// </summary>
        public static byte ClickCountIn
        {
            get { return p_ClickCountIn; }
            set
            {
                p_ClickCountIn = value;
                Setup.save(descr_ClickCountIn, p_ClickCountIn);
                OnRemoteSetupChanged();
            }
        }

        public static byte ClockMidiOut { get { return (p_ClockMidiOut); } set { p_ClockMidiOut = value; save(descr_ClockMidiOut, p_ClockMidiOut); OnRemoteSetupChanged(); } }




        /// <summary>
        /// The getter hands out the live array, so writes to its elements, as resetToFactoryMusicEq
        /// does, change the setting without saving or notifying. The setter swaps in a new array,
        /// and save finds the line only if that array also has 3 entries; otherwise the file is
        /// left as it was.
        /// </summary>
        public static byte[] musicEqGain
        {
            get { return p_musicEqGain; }
            set
            {
                p_musicEqGain = value;
                Setup.save(descr_musicEqGain, value);
                OnRemoteSetupChanged();
            }
        }

        /// <summary>
        /// Display settings. None of them is range-checked here or in checkSetup, and
        /// resetToFactoryVideo restores them all.
        /// </summary>
        public static byte lcdFont
        {
            get { return Setup.p_lcdFont; }
            set
            {
                Setup.p_lcdFont = value;
                Setup.save(descr_lcdFont, value);
            }
        }
        public static byte lcdSize
        {
            get { return Setup.p_lcdSize; }
            set
            {
                Setup.p_lcdSize = value;
                Setup.save(descr_lcdSize, value);
            }
        }
        public static byte lcdAlign
        {
            get { return Setup.p_lcdAlign; }
            set
            {
                Setup.p_lcdAlign = value;
                Setup.save(descr_lcdAlign, value);
            }
        }
        public static byte lcdTxtCol
        {
            get { return Setup.p_lcdTxtCol; }
            set
            {
                Setup.p_lcdTxtCol = value;
                Setup.save(descr_lcdTxtCol, value);
            }
        }
        public static byte lcdKarCol
        {
            get { return Setup.p_lcdKarCol; }
            set
            {
                Setup.p_lcdKarCol = value;
                Setup.save(descr_lcdKarCol, value);
            }
        }
        public static byte lcdBkgCol
        {
            get { return Setup.p_lcdBkgCol; }
            set
            {
                Setup.p_lcdBkgCol = value;
                Setup.save(descr_lcdBkgCol, value);
            }
        }

        public static byte tvFont
        {
            get { return Setup.p_tvFont; }
            set
            {
                Setup.p_tvFont = value;
                Setup.save(descr_tvFont, value);
            }
        }
        public static byte tvSize
        {
            get { return Setup.p_tvSize; }
            set
            {
                Setup.p_tvSize = value;
                Setup.save(descr_tvSize, value);
            }
        }
        public static byte tvAlign
        {
            get { return Setup.p_tvAlign; }
            set
            {
                Setup.p_tvAlign = value;
                Setup.save(descr_tvAlign, value);
            }
        }
        public static byte tvTxtCol
        {
            get { return Setup.p_tvTxtCol; }
            set
            {
                Setup.p_tvTxtCol = value;
                Setup.save(descr_tvTxtCol, value);
            }
        }
        public static byte tvKarCol
        {
            get { return Setup.p_tvKarCol; }
            set
            {
                Setup.p_tvKarCol = value;
                Setup.save(descr_tvKarCol, value);
            }
        }
        public static byte tvBkgCol
        {
            get { return Setup.p_tvBkgCol; }
            set
            {
                Setup.p_tvBkgCol = value;
                Setup.save(descr_tvBkgCol, value);
            }
        }

        public static string tvBkgImage
        {
            get { return Setup.p_tvBkgImage; }
            set
            {
                Setup.p_tvBkgImage = value;
                Setup.save(descr_tvBkgImage, value);
            }
        }

        public static string Version
        {
            get { return Setup.p_version; }
            set
            {
                Setup.p_version = value;
                Setup.save(descr_version, value);
            }
        }

        /// <summary>
        /// Takes an int but keeps a byte: values above 3 become 3, and a negative int wraps in the
        /// cast, so -1 is stored as 255.
        /// </summary>
        public static int NoiseGate
        {
            get { return Setup.p_NoiseGate; }
            set
            {
                if (value > 3)
                    value = 3;
                Setup.p_NoiseGate = (byte)value;
                Setup.save(descr_noiseGate, Setup.p_NoiseGate);
            }
        }

        public static byte tvChords
        {
            get { return Setup.p_tvChords; }
            set
            {
                Setup.p_tvChords = value;
                Setup.save(descr_tvChords, value);
            }
        }
        public static byte tvKaraokeMode
        {
            get { return Setup.p_tvKarMode; }
            set
            {
                Setup.p_tvKarMode = value;
                Setup.save(descr_tvKarMode, value);
            }
        }
        public static byte lcdChords
        {
            get { return Setup.p_lcdChords; }
            set
            {
                Setup.p_lcdChords = value;
                Setup.save(descr_lcdChords, value);
            }
        }

        /// <summary>
        /// Each flag is saved as the byte 1 or 0, never as text.
        /// </summary>
        public static bool RecMic1 { get { return Setup.p_RecMic1 == 1 ? true : false; } set { Setup.p_RecMic1 = (byte)(value ? 1 : 0); Setup.save(descr_recMic1, (byte)Setup.p_RecMic1); } }
        public static bool RecMic2 { get { return Setup.p_RecMic2 == 1 ? true : false; } set { Setup.p_RecMic2 = (byte)(value ? 1 : 0); Setup.save(descr_recMic2, (byte)Setup.p_RecMic2); } }
        public static bool RecLine1 { get { return Setup.p_RecLine1 == 1 ? true : false; } set { Setup.p_RecLine1 = (byte)(value ? 1 : 0); Setup.save(descr_recLine1, (byte)Setup.p_RecLine1); } }
        public static bool RecLine2 { get { return Setup.p_RecLine2 == 1 ? true : false; } set { Setup.p_RecLine2 = (byte)(value ? 1 : 0); Setup.save(descr_recLine2, (byte)Setup.p_RecLine2); } }
        public static bool RecBackT { get { return Setup.p_RecBackT == 1 ? true : false; } set { Setup.p_RecBackT = (byte)(value?1:0); Setup.save(descr_recBackT, (byte)Setup.p_RecBackT); } }
        #endregion

        #endregion

        /// <summary>
        /// Binds the class to a setup file and loads it; path and defaultPath both become p, so
        /// this file is the default preset. A missing file gets factory values and is created. An
        /// existing file is parsed, buildAllLines replaces its raw lines with a full ordered set,
        /// and that set is written back if any key was missing or unreadable. checkSetup runs last,
        /// so the values it corrects stay in memory until their lines are saved again.
        /// </summary>
        public Setup(string p)
        {
            Setup.path = p;

            defaultPath = p;
            if (!File.Exists(Setup.path))
            {
                checkSetup();
                ResetToFactory();
                buildAllLines();
                Setup.WriteAllSetup();
            } else
            {
                bool res = ReadPreset();
                buildAllLines();
                if (!res) WriteAllSetupDefault();
                // la prima volta carico il default in RAM E SCRIVO IL FILE SU DISCO

                checkSetup();
            }
        }
        /// <summary>
        /// Switches path to another setup file, such as a song's own .DAT or a custom preset. A
        /// missing file falls back to loadPresetDefault, which moves path back to defaultPath. Keys
        /// absent from the new file keep whatever value the previous preset left in memory, and if
        /// any key is missing or bad, those values are written back into the new file.
        /// </summary>
        public static void loadPreset(string p)
        {
            Setup.path = p;
            if (!File.Exists(Setup.path))

                loadPresetDefault();

            else
            {
                bool res = ReadPreset();
                buildAllLines();
                if (!res)
                    WriteAllSetup();

                checkSetup();
            }
        }
        /// <summary>
        /// Reads the default file without rebuilding the lines and ignores ReadPreset's result, so
        /// setupFileLines keep the file's own lines. A setter whose key is absent from them finds
        /// nothing to replace and writes nothing.
        /// </summary>
        public static void loadPresetDefault()
        {
            Setup.path = defaultPath;
            if (!File.Exists(defaultPath))
            {
                checkSetup();
                ResetToFactory();
                buildAllLines();
                Setup.WriteAllSetup();
            }
            else
            {
                ReadPreset();

                checkSetup();
            }
        }
        public static string getActualPresetPath()
        {
            return path;
        }
        /// <summary>
        /// True whenever the file in use is the default one, however it was loaded.
        /// </summary>
        public static bool isDefault()
        {
            return path == defaultPath;
        }

        /// <summary>
        /// Custom presets: the default file ("DEFAULT", index 0) plus the NAME.DAT files of the
        /// Presets folder beside it. A song's own .DAT is not one of them.
        /// </summary>
        public static string[] getCustomPresetsList()
        {
            ArrayList l = new ArrayList();
            l.Add("DEFAULT");
            // The Presets folder sits beside the default file; if it does not exist the list holds
            // only DEFAULT.
            string dir = Path.Combine(Path.GetDirectoryName(defaultPath), "Presets");
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, "*.DAT"))
                    l.Add(Path.GetFileNameWithoutExtension(f));
            return (string[])l.ToArray(typeof(string));
        }
        /// <summary>
        /// Any path other than defaultPath is named by its file name without extension, so a path
        /// ending in Presets\LIVE.DAT gives LIVE.
        /// </summary>
        public static string getCustomPresetName(string p)
        {
            return p == defaultPath ? "DEFAULT" : Path.GetFileNameWithoutExtension(p);
        }
        /// <summary>
        /// index is the entry's position in getCustomPresetsList. Index 0 always means the default
        /// file, whatever name says; any other index loads Presets\name.DAT. The choice is stored
        /// in activeCustomPreset before loading, so it stays set even when loadPreset falls back to
        /// the default file.
        /// </summary>
        public static void loadCustomPreset(string name, int index)
        {
            activeCustomPreset = index == 0 ? defaultPath : Path.Combine(Path.Combine(Path.GetDirectoryName(defaultPath), "Presets"), name + ".DAT");
            if (index == 0)
                loadPresetDefault();
            else
                loadPreset(activeCustomPreset);
        }
        /// <summary>
        /// Before any loadCustomPreset the field is null, and the default path is reported.
        /// </summary>
        public static string getActiveCustomPresetPath()
        {
            return activeCustomPreset ?? defaultPath;
        }
        public static bool isDefaultPresetActive()
        {
            return getActiveCustomPresetPath() == defaultPath;
        }
        /// <summary>
        /// True while the active file is the custom preset, not a song's own .DAT.
        /// </summary>
        public static bool isNotSongConfiguration()
        {
            return path == getActiveCustomPresetPath();
        }



        /* called everytime remote parameter is changed in setup so they can be sent to player or other media */
        public static bool OnRemoteSetupChanged()
        {
            if (engine != null)
                return engine.TransferSetup();
            return false;
        }

        /// <summary>
        /// Requires SetEngine to have been called, because there is no null check here.
        /// </summary>
        public static void SendNewSetup()
        {
            engine.PerformNewSetup();
        }

        /// <summary>
        /// The file that save and WriteAllSetup write to, switched by the load methods.
        /// </summary>
        private static string path = "";
        /// <summary>
        /// Set by the constructor and used by loadPresetDefault and WriteAllSetupDefault; the
        /// Presets folder is found beside it.
        /// </summary>
        private static string defaultPath = "";
        private static string activeCustomPreset = null;
        /// <summary>
        /// Replaces the first line whose key (the text before '=', trimmed and lowercased) equals
        /// key, then rewrites the whole file at path. Returns false and writes nothing when no line
        /// has that key, as happens before any file has been read or lines built.
        /// </summary>
        private static bool save(string key, byte value)
        {
            for (int i = 0; i < setupFileLines.Count; i++)
            {
                string s0 = (string)setupFileLines[i];
                string[] st = s0.Split('=');
                if (st[0].Trim().ToLower() == key.ToLower())
                {
                    setupFileLines[i] = Setup.StringValue(key, value);
                    Setup.WriteAllSetup();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same lookup as the byte overload, for signed values.
        /// </summary>
        private static bool save(string key, short value)
        {
            for (int i = 0; i < setupFileLines.Count; i++)
            {
                string s0 = (string)setupFileLines[i];
                string[] st = s0.Split('=');
                if (st[0].Trim().ToLower() == key.ToLower())
                {
                    setupFileLines[i] = Setup.StringValue(key, value);
                    Setup.WriteAllSetup();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Array lines carry their length in the key, so for a six-slot array the text before '='
        /// must read "key[6]". A line written with another length is not found, and nothing is
        /// saved.
        /// </summary>
        private static bool save(string key, byte[] value)
        {
            for (int i = 0; i < setupFileLines.Count; i++)
            {
                string s0 = (string)setupFileLines[i];
                string[] st = s0.Split('=');
                if (st[0].Trim().ToLower() == key.ToLower() + "[" + value.Length + "]")
                {
                    setupFileLines[i] = Setup.StringArrValue(key, value);
                    Setup.WriteAllSetup();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same length rule as the byte[] overload; the names are joined with ';' as they are
        /// written.
        /// </summary>
        private static bool save(string key, string[] value)
        {
            for (int i = 0; i < setupFileLines.Count; i++)
            {
                string s0 = (string)setupFileLines[i];
                string[] st = s0.Split('=');
                if (st[0].Trim().ToLower() == key.ToLower() + "[" + value.Length + "]")
                {
                    setupFileLines[i] = Setup.StringArrValue(key, value);
                    Setup.WriteAllSetup();
                    return true;
                }
            }
            return false;
        }
        private static bool save(string key, string value)
        {
            for (int i = 0; i < setupFileLines.Count; i++)
            {
                string s0 = (string)setupFileLines[i];
                string[] st = s0.Split('=');
                if (st[0].Trim().ToLower() == key.ToLower())
                {
                    setupFileLines[i] = Setup.StringValue(key, value);
                    Setup.WriteAllSetup();
                    return true;
                }
            }
            return false;
        }
        #region BUILDING PARAMETERS STRINGS

        /// <summary>
        /// Produces "Key = value", for example "Pedal Mode = 0"; the spaces around '=' are
        /// tolerated when the line is parsed back.
        /// </summary>
        private static string StringValue(string descriptor, byte value)
        {
            return (string.Format("{0} = {1}", descriptor, value));
        }
        private static string StringValue(string descriptor, short value)
        {
            return (string.Format("{0} = {1}", descriptor, value));
        }
        /// <summary>
        /// Produces "Key[n] = a;b;..." with no trailing ';'. For example, the factory reverb types
        /// with slots 4 and 5 still at 0 give "Mic Rev Type[6] = 8;11;16;15;0;0".
        /// </summary>
        private static string StringArrValue(string descriptor, byte[] value)
        {
            int len = value.Length;
            string retstr = string.Format("{0}[{1}] = ", descriptor, len);
            for (int i = 0; i < len; i++)
            {
                retstr += string.Format("{0}", value[i]);
                if (i != len - 1)
                    retstr += ";";
            }
            return retstr;
        }
        /// <summary>
        /// String form of the same line. A null entry formats as nothing, and reading skips the
        /// resulting empty token.
        /// </summary>
        private static string StringArrValue(string descriptor, string[] value)
        {
            int len = value.Length;
            string retstr = string.Format("{0}[{1}] = ", descriptor, len);
            for (int i = 0; i < len; i++)
            {
                retstr += string.Format("{0}", value[i]);
                if (i != len - 1)
                    retstr += ";";
            }
            return retstr;
        }

        private static string StringValue(string descriptor, string value)
        {
            return (string.Format("{0} = {1}", descriptor, value));
        }


        /// <summary>
        /// Discards the current lines and adds one line per setting from the in-memory values, in a
        /// fixed order ending with Version. It does not write the file itself; callers follow it
        /// with a write, or leave that to the next save. harmVol and voiceFxPreset get no line.
        /// </summary>
        private static void buildAllLines()
        {
            setupFileLines.Clear();

            setupFileLines.Add(StringValue(descr_pedalMode, (byte)pedalMode));
            setupFileLines.Add(StringValue(descr_pedalMode2, (byte)pedalMode2));
            setupFileLines.Add(StringValue(descr_melodyTrack, melodyTrack));
            setupFileLines.Add(StringValue(descr_autoPlayListMode, autoPlayListMode));
            setupFileLines.Add(StringValue(descr_internChordMode, internChordMode));
            setupFileLines.Add(StringValue(descr_micUserPreset, micUserPreset));
            setupFileLines.Add(StringArrValue(descr_micRevType, p_micRevType));
            setupFileLines.Add(StringArrValue(descr_micRevTime, p_micRevTime));
            setupFileLines.Add(StringArrValue(descr_micRevPreDelay, p_micRevPreDelay));
            setupFileLines.Add(StringArrValue(descr_micRevLowCut, p_micRevLowCut));
            setupFileLines.Add(StringArrValue(descr_micRevTone, p_micRevTone));

            setupFileLines.Add(StringArrValue(descr_micDelType, p_micDelType));
            setupFileLines.Add(StringArrValue(descr_micDelTime, p_micDelTime));
            setupFileLines.Add(StringArrValue(descr_micDelFeedB, p_micDelFeedB));
            setupFileLines.Add(StringArrValue(descr_mic1ComprPreset, p_mic1ComprPreset));
            setupFileLines.Add(StringArrValue(descr_mic2ComprPreset, p_mic2ComprPreset));

            setupFileLines.Add(StringValue(descr_midiInEn, midiInEn));
            setupFileLines.Add(StringValue(descr_globalKey, globalKey));
            setupFileLines.Add(StringValue(descr_crossfadeCurve, p_crossfadeCurve));
            setupFileLines.Add(StringValue(descr_mp3Master, mp3Master));
            setupFileLines.Add(StringValue(descr_globalTranspose, globalTranspose));
            setupFileLines.Add(StringValue(descr_harmPercEfx, harmPercEfx));
            setupFileLines.Add(StringValue(descr_harmMidiTrack, harmMidiTrack));
            setupFileLines.Add(StringValue(descr_harmDryWet, harmDryWet));

            setupFileLines.Add(StringValue(descr_durataSong, durataSong));
            setupFileLines.Add(StringArrValue(descr_micEfxPresetNames, p_micEfxPresetNames));
            setupFileLines.Add(StringValue(descr_harmMode, harmMode));
            setupFileLines.Add(StringValue(descr_harmOctave, harmOctave));
            setupFileLines.Add(StringArrValue(descr_musicEqGain, musicEqGain));
            
            setupFileLines.Add(StringValue(descr_bpmAdjustRate, bpmAdjustRate));

            setupFileLines.Add(StringValue(descr_ClickCountIn, ClickCountIn));

            setupFileLines.Add(StringValue(descr_ClockMidiOut, ClockMidiOut));

            setupFileLines.Add(StringValue(descr_config, config));


            setupFileLines.Add(StringValue(descr_lcdFont, lcdFont));
            setupFileLines.Add(StringValue(descr_lcdSize, lcdSize));
            setupFileLines.Add(StringValue(descr_lcdAlign, lcdAlign));
            setupFileLines.Add(StringValue(descr_lcdTxtCol, lcdTxtCol));
            setupFileLines.Add(StringValue(descr_lcdKarCol, lcdKarCol));
            setupFileLines.Add(StringValue(descr_lcdBkgCol, lcdBkgCol));

            setupFileLines.Add(StringValue(descr_tvFont, tvFont));
            setupFileLines.Add(StringValue(descr_tvSize, tvSize));
            setupFileLines.Add(StringValue(descr_tvAlign, tvAlign));
            setupFileLines.Add(StringValue(descr_tvTxtCol, tvTxtCol));
            setupFileLines.Add(StringValue(descr_tvKarCol, tvKarCol));
            setupFileLines.Add(StringValue(descr_tvBkgCol, tvBkgCol));

            setupFileLines.Add(StringValue(descr_tvBkgImage, tvBkgImage));

            setupFileLines.Add(StringValue(descr_tvChords, tvChords));
            setupFileLines.Add(StringValue(descr_tvKarMode, tvKaraokeMode));
            setupFileLines.Add(StringValue(descr_lcdChords, lcdChords));

            setupFileLines.Add(StringValue(descr_enableBordero, enableBordero));
            setupFileLines.Add(StringValue(descr_volClick, volClick));
            setupFileLines.Add(StringValue(descr_monoAux, monoAux));
            setupFileLines.Add(StringValue(descr_monoMain, monoMain));
            setupFileLines.Add(StringValue(descr_brig, brig));
            setupFileLines.Add(StringValue(descr_lang, lang));
            setupFileLines.Add(StringValue(descr_keybLayout, keybLayout));


            setupFileLines.Add(StringValue(descr_recMode, recMode));
            setupFileLines.Add(StringValue(descr_recMic1, p_RecMic1));
            setupFileLines.Add(StringValue(descr_recMic2, p_RecMic2));
            setupFileLines.Add(StringValue(descr_recLine1, p_RecLine1));
            setupFileLines.Add(StringValue(descr_recLine2, p_RecLine2));
            setupFileLines.Add(StringValue(descr_recBackT, p_RecBackT));
            setupFileLines.Add(StringValue(descr_noiseGate, p_NoiseGate));

            setupFileLines.Add(StringValue(descr_version, Setup.Version));

        }

        /// <summary>
        /// Packs a subset of values into 20 bytes: 0 pedalMode, 1 melodyTrack, 2 midiInEn, 3
        /// globalKey, 4 crossfade curve, 5 mp3Master, 6-7 globalTranspose, 8 harmVol, 9
        /// harmPercEfx, 10 harmDryWet, 11 harmMidiTrack, 12 zero, 13 harmMode, 14-15 harmOctave, 16
        /// bpmAdjustRate, 17 ClickCountIn, 18 config and 19 the constant 168. Inserting a value
        /// shifts every later byte for the receiver.
        /// </summary>
        public static byte[] buildBufferFromSetup()
        {


            int i;
            i = 0;
            byte[] buff = new byte[20];

            buff[i++] = (byte)pedalMode;
            buff[i++] = (byte)melodyTrack;

            buff[i++] = midiInEn;
            buff[i++] = globalKey;
            buff[i++] = (byte)p_crossfadeCurve;

            buff[i++] = mp3Master;
            // Two's complement, low byte first: -3 (0xFFFD) gives 0xFD then 0xFF, and 12 gives
            // 0x0C then 0x00.
            buff[i++] = (byte)(globalTranspose & 0x00FF);
            buff[i++] = (byte)((globalTranspose >> 8) & 0x00FF);

            buff[i++] = harmVol;
            buff[i++] = harmPercEfx;
            buff[i++] = harmDryWet;
            buff[i++] = harmMidiTrack;


            buff[i++] = (byte)0; //free byte
            buff[i++] = harmMode;
            buff[i++] = (byte)(harmOctave & 0x00FF);
            buff[i++] = (byte)((harmOctave >> 8) & 0x00FF);
            buff[i++] = bpmAdjustRate;

            // Inverted: ClickCountIn 0 sends 1, and any nonzero value sends 0.
            buff[i++] = (byte)(ClickCountIn > 0 ? 0 : 1);

            buff[i++] = config;
            buff[i++] = 168;

            return buff;

        }

        #endregion

        #region READ AND WRITE SETUP

        /// <summary>
        /// Null until SetEngine. The sound board pushes catch the resulting exception and
        /// OnRemoteSetupChanged checks for null, but SendNewSetup does not.
        /// </summary>
        static Engine engine;
        public static void SetEngine(Engine eng)
        {
            engine = eng;

        }

        const byte MAX_ATTEMPT = 20;

        /// <summary>
        /// Tries to open the file for read-write with no sharing, then closes it at once. Any
        /// failure counts as locked, including a missing file or denied access, so true only means
        /// the exclusive open failed.
        /// </summary>
        public static bool IsFileLocked(string filename)
        {
            FileInfo file = new FileInfo(filename);
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                DebugPrint.WriteLine("OPen file " + filename);
            }
            catch
            {
                DebugPrint.WriteLine("WARNING! Setup file is locked");
                return true;
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
            }
            finally
            {
                if (stream != null)
                    stream.Close();
                DebugPrint.WriteLine("CLose file " + filename);
                
            }

            return false;
            //file is not locked
        }

        /// <summary>
        /// Every save call ends here, so one setter change writes the whole file once, and a
        /// factory reset through setters writes it many times. It polls every 20 ms, with no time
        /// limit, until an exclusive open succeeds, then deletes the file and writes every line
        /// afresh.
        /// </summary>
        public static void WriteAllSetup()
        {
            /* check if file already present */

            if (File.Exists(path))
            {
                while (IsFileLocked(path))
                {
                    /* il file è lockato...per cui si rende necessario cancellarlo,
                     aspetto che lororino rilasci il lock */
                    Thread.Sleep(20);
                }
                File.Delete(path);
            }


            DebugPrint.WriteLine("Opening file:" + path);
            StreamWriter sw = new StreamWriter(path);

            foreach (string s in Setup.setupFileLines)
            {
                sw.WriteLine(s);
            }
            
            sw.Close();


            DebugPrint.WriteLine("Closing file:" + path);
            changed = true;
        }

        /// <summary>
        /// Same as WriteAllSetup, but always targets defaultPath whatever path currently is; the
        /// constructor uses it when both point to the same file.
        /// </summary>
        public static void WriteAllSetupDefault()
        {
            /* check if file already present */

            if (File.Exists(defaultPath))
            {
                while (IsFileLocked(defaultPath))
                {
                    /* il file è lockato...per cui si rende necessario cancellarlo,
                     aspetto che lororino rilasci il lock */
                    Thread.Sleep(20);
                }
                File.Delete(defaultPath);
            }


            DebugPrint.WriteLine("Opening file:" + path);
            StreamWriter sw = new StreamWriter(defaultPath);

            foreach (string s in Setup.setupFileLines)
            {
                sw.WriteLine(s);
            }

            sw.Close();


            DebugPrint.WriteLine("Closing file:" + path);
            changed = true;
        }

        /// <summary>
        /// Parses the text after the first '=' of the matching line. A value that is not a whole
        /// number from 0 to 255, such as "300" or "x", sets val to 255 and returns false. A missing
        /// key returns false and leaves val untouched, so the field keeps its earlier value.
        /// </summary>
        private static bool getValueFromKey(string key, ref byte val)
        {
            for (int i = 0; i < setupFileLines.Count; i++)
            {
                string s0 = (string)setupFileLines[i];
                string[] st = s0.Split('=');
                if (st[0].Trim().ToLower() == key.ToLower())
                {
                    try
                    {
                        val = System.Convert.ToByte(st[1]);
                        return true;
                    }
                    catch
                    {
                        val = 255;
                        /* ok here we are sure there was something wrong */
                        return false;
                    }
                }
            }

            return false;

        }
        /// <summary>
        /// Same as the byte version, but failure sets -1000; for globalTranspose, checkSetup later
        /// clamps that to -12.
        /// </summary>
        private static bool getValueFromKey(string key, ref short val)
        {
            for (int i = 0; i < setupFileLines.Count; i++)
            {
                string s0 = (string)setupFileLines[i];
                string[] st = s0.Split('=');
                if (st[0].Trim().ToLower() == key.ToLower())
                {
                    try
                    {
                        val = System.Convert.ToInt16(st[1]);
                        return true;
                    }
                    catch
                    {
                        val = -1000;
                        /* ok here we are sure there was something wrong */
                        return false;
                    }
                }
            }

            return false;

        }
        /// <summary>
        /// Splitting "Mic Rev Type[6] = 8;11;16;15;0;0" on '=', '[', ']' and ';' gives the name,
        /// "6", a blank token, then " 8", "11" and so on, so parsing starts at token 2 and skips
        /// blanks. The bracket count drives the loop. A count larger than the array, too few
        /// numbers or a bad number throws inside the try and returns false, with the slots before
        /// the failure already overwritten.
        /// </summary>
        private static bool getValueFromKey(string key, ref byte[] val)
        {
            for (int i = 0; i < setupFileLines.Count; i++)
            {

                string s0 = (string)setupFileLines[i];
                string[] st = s0.Split('=', ']', '[', ';');
                if (st[0].Trim().ToLower() == key.ToLower())
                {
                    try
                    {
                        int j = 2;
                        int len = System.Convert.ToInt32(st[1]);

                        for (int ind = 0; ind < len; )
                        {
                            if (st[j].Trim() != "")
                            {
                                byte ret = System.Convert.ToByte(st[j]);

                                val[ind++] = ret;
                            }
                            j++;

                        }
                        return true;
                    }
                    catch
                    {
                    }
                    return false;

                }
            }

            return false;

        }
        /// <summary>
        /// Uses the same token layout as the byte[] version, but keeps trimmed text, skips empty
        /// tokens and fills the remaining slots with empty strings. There is no try, so a count
        /// that is not a number, or one larger than the array, throws to the caller of ReadPreset.
        /// </summary>
        private static bool getValueFromKey(string key, ref string[] val)
        {
            for (int i = 0; i < setupFileLines.Count; i++)
            {

                string s0 = (string)setupFileLines[i];
                string[] st = s0.Split('=', ']', '[', ';');
                if (st[0].Trim().ToLower() == key.ToLower())
                {
                    {
                        int j = 2;
                        int len = System.Convert.ToInt32(st[1]);

                        int ind;
                        for (ind = 0; ind < len && j < st.Length; )
                        {
                            if (st[j].Trim() != "")
                            {
                                string ret = st[j].Trim();
                                val[ind++] = ret;
                            }
                            j++;
                        }
                        while (ind < len)
                            val[ind++] = "";
                        return true;
                    }

                }
            }

            return false;

        }
        /// <summary>
        /// Keeps the trimmed text between the first and second '='; a matching line with no '='
        /// fails on st[1], which gives an empty string and false.
        /// </summary>
        private static bool getValueFromKey(string key, ref string val)
        {
            for (int i = 0; i < setupFileLines.Count; i++)
            {
                string s0 = (string)setupFileLines[i];
                string[] st = s0.Split('=');
                if (st[0].Trim().ToLower() == key.ToLower())
                {
                    try
                    {
                        val = st[1].Trim();
                        return true;
                    }
                    catch
                    {
                        val = "";
                        /* ok here we are sure there was something wrong */
                        return false;
                    }
                }
            }

            return false;

        }

        private static int WriteArr(ref byte[] buff, int n, byte[] src, int cnt)
        {
            for (int i = n; i < cnt; i++)
            {
                buff[n + i] = src[i];
            }
            return cnt + n;
        }

        private static int ReadArr(ref byte[] buff, int n, byte[] src, int cnt)
        {
            for (int i = n; i < cnt; i++)
            {
                src[i] = buff[n + i];
            }
            return cnt + n;
        }


        /// <summary>
        /// Copies every known key from setupFileLines into its backing field, bypassing the
        /// setters, so nothing is saved, clamped or sent to the engine here. The first 48 lookups
        /// always run, and def adds the 16 keys from autoPlayListMode to version. Only with def
        /// true is the outcome checked, and then all 64 must succeed; with def false it returns
        /// true. A failing key does not stop the lookups after it.
        /// </summary>
        private static bool setParameterFromList(bool def)
        {
            // Sized for exactly 48 + 16 lookups, so adding a key means growing the array, or
            // results[i++] runs past its end.
            bool[] results = new bool[64];
            int i = 0;

            results[i++] = getValueFromKey(descr_pedalMode, ref p_pedalMode);
            results[i++] = getValueFromKey(descr_pedalMode2, ref p_pedalMode2);
            results[i++] = getValueFromKey(descr_melodyTrack, ref p_melodyTrack);
            results[i++] = getValueFromKey(descr_internChordMode, ref p_internChordMode);
            results[i++] = getValueFromKey(descr_micUserPreset, ref p_micUserPreset);
            results[i++] = getValueFromKey(descr_micRevType, ref p_micRevType);
            results[i++] = getValueFromKey(descr_micRevTime, ref p_micRevTime);
            results[i++] = getValueFromKey(descr_micRevPreDelay, ref p_micRevPreDelay);
            results[i++] = getValueFromKey(descr_micRevLowCut, ref p_micRevLowCut);
            results[i++] = getValueFromKey(descr_micRevTone, ref p_micRevTone);
            results[i++] = getValueFromKey(descr_micDelType, ref p_micDelType);
            results[i++] = getValueFromKey(descr_micDelTime, ref p_micDelTime);
            results[i++] = getValueFromKey(descr_micDelFeedB, ref p_micDelFeedB);
            results[i++] = getValueFromKey(descr_mic1ComprPreset, ref p_mic1ComprPreset);
            results[i++] = getValueFromKey(descr_mic2ComprPreset, ref p_mic2ComprPreset);
            results[i++] = getValueFromKey(descr_midiInEn, ref p_midiInEn);
            results[i++] = getValueFromKey(descr_globalKey, ref globalKey);
            results[i++] = getValueFromKey(descr_crossfadeCurve, ref p_crossfadeCurve);
            results[i++] = getValueFromKey(descr_mp3Master, ref mp3Master);
            results[i++] = getValueFromKey(descr_globalTranspose, ref globalTranspose);
            results[i++] = getValueFromKey(descr_harmPercEfx, ref p_harmPercEfx);
            results[i++] = getValueFromKey(descr_harmMidiTrack, ref p_harmMidiTrack);
            results[i++] = getValueFromKey(descr_harmDryWet, ref p_harmDryWet);
            results[i++] = getValueFromKey(descr_durataSong, ref p_durataSong);
            results[i++] = getValueFromKey(descr_micEfxPresetNames, ref p_micEfxPresetNames);
            results[i++] = getValueFromKey(descr_harmMode, ref p_harmMode);
            results[i++] = getValueFromKey(descr_harmOctave, ref p_harmOctave);
            results[i++] = getValueFromKey(descr_musicEqGain, ref p_musicEqGain);
            results[i++] = getValueFromKey(descr_bpmAdjustRate, ref p_bpmAdjustRate);
            results[i++] = getValueFromKey(descr_ClickCountIn, ref p_ClickCountIn);
            results[i++] = getValueFromKey(descr_ClockMidiOut, ref p_ClockMidiOut);
            results[i++] = getValueFromKey(descr_config, ref p_config);
            results[i++] = getValueFromKey(descr_lcdFont, ref p_lcdFont);
            results[i++] = getValueFromKey(descr_lcdSize, ref p_lcdSize);
            results[i++] = getValueFromKey(descr_lcdAlign, ref p_lcdAlign);
            results[i++] = getValueFromKey(descr_lcdTxtCol, ref p_lcdTxtCol);
            results[i++] = getValueFromKey(descr_lcdKarCol, ref p_lcdKarCol);
            results[i++] = getValueFromKey(descr_lcdBkgCol, ref p_lcdBkgCol);
            results[i++] = getValueFromKey(descr_tvFont, ref p_tvFont);
            results[i++] = getValueFromKey(descr_tvSize, ref p_tvSize);
            results[i++] = getValueFromKey(descr_tvAlign, ref p_tvAlign);
            results[i++] = getValueFromKey(descr_tvTxtCol, ref p_tvTxtCol);
            results[i++] = getValueFromKey(descr_tvKarCol, ref p_tvKarCol);
            results[i++] = getValueFromKey(descr_tvBkgCol, ref p_tvBkgCol);
            results[i++] = getValueFromKey(descr_tvBkgImage, ref p_tvBkgImage);
            results[i++] = getValueFromKey(descr_tvChords, ref p_tvChords);
            results[i++] = getValueFromKey(descr_tvKarMode, ref p_tvKarMode);
            results[i++] = getValueFromKey(descr_lcdChords, ref p_lcdChords);
            if (def)
            {
                results[i++] = getValueFromKey(descr_autoPlayListMode, ref p_autoPlayListMode);
                results[i++] = getValueFromKey(Setup.descr_enableBordero, ref Setup.p_enableBordero);
                results[i++] = getValueFromKey(Setup.descr_volClick, ref Setup.p_volClick);
                results[i++] = getValueFromKey(Setup.descr_monoAux, ref Setup.p_monoAux);
                results[i++] = getValueFromKey(Setup.descr_monoMain, ref Setup.p_monoMain);
                results[i++] = getValueFromKey(Setup.descr_brig, ref Setup.p_brig);
                results[i++] = getValueFromKey(Setup.descr_lang, ref Setup.p_lang);
                results[i++] = getValueFromKey(Setup.descr_keybLayout, ref Setup.p_keybLayout);
                results[i++] = getValueFromKey(Setup.descr_recMode, ref Setup.p_recMode);
                results[i++] = getValueFromKey(Setup.descr_recBackT, ref Setup.p_RecBackT);
                results[i++] = getValueFromKey(Setup.descr_noiseGate, ref Setup.p_NoiseGate);
                results[i++] = getValueFromKey(descr_recMic1, ref p_RecMic1);
                results[i++] = getValueFromKey(descr_recMic2, ref p_RecMic2);
                results[i++] = getValueFromKey(descr_recLine1, ref p_RecLine1);
                results[i++] = getValueFromKey(descr_recLine2, ref p_RecLine2);
                results[i++] = getValueFromKey(Setup.descr_version, ref Setup.p_version);

                for (i = 0; i < results.Length; i++)
                {
                    if (!results[i])
                        return false;
                }
                
            }


            return true;
        }

        /// <summary>
        /// Replaces setupFileLines with every line of the file at path, then parses them. The file
        /// must exist, because the StreamReader constructor throws otherwise.
        /// </summary>
        public static bool ReadPreset(bool def)
        {
            StreamReader reader = new StreamReader(path);
            string line;

            setupFileLines.Clear();

            /* read all setup lines first */
            while (true)
            {
                line = reader.ReadLine();

                if (line == null)
                    break;
                setupFileLines.Add(line);

            }

            reader.Close();
            return setParameterFromList(def);
        }
        /// <summary>
        /// Same as ReadPreset(true); the load methods call it only after checking that the file
        /// exists.
        /// </summary>
        public static bool ReadPreset()
        {
           
            StreamReader reader = new StreamReader(path);
            string line;

            setupFileLines.Clear();

            /* read all setup lines first */
            while (true)
            {
                line = reader.ReadLine();

                if (line == null)
                    break;
                setupFileLines.Add(line);

            }

            reader.Close();
            return setParameterFromList(true);
        }
        #endregion

        #region CHECK ACCESSD
        /// <summary>
        /// Returns def for values outside min..max and passes the others through; for example,
        /// melodyTrack 0 with range 1..16 becomes 4.
        /// </summary>
        private static byte bbound(byte val, byte min, byte max, byte def) { if ((val > max) || (val < min)) return def; return val; }
        /// <summary>
        /// Bounds each element in place and returns the same array.
        /// </summary>
        private static byte[] bbound(byte[] val, byte min, byte max, byte def)
        {
            for (int i = 0; i < val.Length; i++)
            {
                val[i] = bbound(val[i], min, max, def);
            }
            return val;
        }

        /// <summary>
        /// Repairs loaded values in memory only: most out-of-range bytes go back to a default,
        /// globalTranspose is clamped to the nearer end, and config is forced to one of two values.
        /// Nothing is saved or sent to the engine, and the display, pedal, mic-slot and recMode
        /// values are not checked here. Always returns 1.
        /// </summary>
        private static int checkSetup()
        {
            p_melodyTrack = bbound(p_melodyTrack, (byte)1, (byte)(16), 4);

            p_internChordMode = bbound(p_internChordMode, (byte)0, (byte)(2), 0);

            p_midiInEn = bbound(p_midiInEn, 0, (byte)(2), 0);

            p_crossfadeCurve = bbound(p_crossfadeCurve, 0, (byte)(MAX_FADE_CURVE - 1), 0);

            mp3Master = bbound(mp3Master, 0, 127, 0);
            p_harmMode = bbound(p_harmMode, 0, 1, 0);

            harmVol = bbound(harmVol, 0, (byte)(200), 0);
            p_harmPercEfx = bbound(p_harmPercEfx, 0, (byte)(200), 0);
            p_harmMidiTrack = bbound(p_harmMidiTrack, 1, (byte)(16), 5);
            p_harmDryWet = bbound(p_harmDryWet, 0, (byte)(100), 50);

            p_musicEqGain = bbound(p_musicEqGain, 0, (byte)(127), 64);
            p_brig = bbound(p_brig, 0, 10, 10);

            if (globalTranspose < -12)
                globalTranspose = -12;
            else if (globalTranspose > 12)
                globalTranspose = 12;

            voiceFxPreset = bbound(voiceFxPreset, 0, 1, 0);
            p_enableBordero = bbound(p_enableBordero, 0, 1, 0);
            p_durataSong = bbound(p_durataSong, 60, 210, 60);

            if (p_config != 170) p_config = 187;

            return 1;
        }
        #endregion

        public static bool AutoPlaylist { get { return (autoPlayListMode == 0 ? false : true); } }

        /// <summary>
        /// Resets the live array in place, with no save and no engine notice; the callers rebuild
        /// the lines and write afterwards.
        /// </summary>
        private static void resetToFactoryMusicEq()
        {
            for (int i = 0; i < musicEqGain.Length; i++) { musicEqGain[i] = 64; }
        }
        /// <summary>
        /// Writes the fields directly, so on its own it neither saves nor sets the LCD brightness.
        /// Persisting the result needs a later rebuild and write of the lines, as
        /// restoreFactorySettings does.
        /// </summary>
        public static void resetToFactoryVideo()
        {

            p_lcdFont = 7;
            p_lcdSize = 1;
            p_lcdAlign = 1;
            p_lcdTxtCol = 0;
            p_lcdKarCol = 4;
            p_lcdBkgCol = 7;

            p_tvFont = 14;
            p_tvSize = 2;
            p_tvAlign = 1;
            p_tvTxtCol = 4;
            p_tvKarCol = 0;
            p_tvBkgCol = 7;

            p_tvBkgImage = (@"\sdmemory\Images\sky.jpg");

            p_tvChords = 0;
            p_tvKarMode = 0;
            p_lcdChords = 0;
            p_brig = 10;
        }

        /// <summary>
        /// Goes through the setters, so every value is saved. melodyTrack, midiInEn, ClickCountIn
        /// and ClockMidiOut also notify the engine, while internChordMode is only saved.
        /// </summary>
        private static void resetToFactoryMidi()
        {
            melodyTrack = 4;
            internChordMode = 0;
            midiInEn = 1;
            ClickCountIn = (byte)1;
            ClockMidiOut = (byte)0;
        }

        /// <summary>
        /// Has no bounds check: i must be a row of the factory tables, 0 to 3, which
        /// resetToFactoryMicPerset ensures.
        /// </summary>
        private static void copyFactoryPreset(int i)
        {
            p_micDelType[i] = factoryDelPreset[i, 0];
            p_micDelTime[i] = factoryDelPreset[i, 1];
            p_micDelFeedB[i] = factoryDelPreset[i, 2];

            p_micRevType[i] = factoryRevPreset[i, 0];
            p_micRevTime[i] = factoryRevPreset[i, 1];
            p_micRevTone[i] = factoryRevPreset[i, 4];
            p_micRevLowCut[i] = factoryRevPreset[i, 3];
            p_micRevPreDelay[i] = factoryRevPreset[i, 2];

            p_mic1ComprPreset[i] = factoryCompressorPreset[i];
            p_mic2ComprPreset[i] = factoryCompressorPreset[i];
        }



        /// <summary>
        /// Resets a single slot, for 0 to 3 only, and ignores any other index. It changes memory
        /// and sets changed, but saves nothing.
        /// </summary>
        public static void resetToFactoryMicPerset(int i)
        {
            if (i >= 0 && i < factoryMicPresetName.Length)
            {
                Setup.copyFactoryPreset(i);
                p_micEfxPresetNames[i] = (factoryMicPresetName[i]);
                changed = true;
            }
        }
        /// <summary>
        /// micUserPreset goes through its setter, so it is the only value in this reset that is
        /// saved at once.
        /// </summary>
        private static void resetToFactoryAllMicPerset()
        {
            for (int i = 0; i < factoryMicPresetName.Length; i++)
            {
                resetToFactoryMicPerset(i);
            }

            micUserPreset = 0;
        }

        /// <summary>
        /// harmVol is a plain field with no file line; the other five go through setters, and each
        /// one saves and notifies the engine.
        /// </summary>
        private static void resetToFactoryHarmonizer()
        {
            harmVol = 100;
            harmPercEfx = 100;
            harmMidiTrack = 5;
            harmDryWet = 50;
            harmMode = 0;
            harmOctave = 0;
        }




        // SongInfos.format values
        public enum MediaType { MID, MP3 }

        // Song shop choices, kept while the program runs: what pays for downloads (0 the
        // songnet credit, 1 the subscription), the second column of its song lists (0 artist,
        // 1 genre) and whether searches go to the shop ("on"/"off").
        public static int download = 0;
        public static int artistGenre = 0;
        public static string Get_Search_On_SongService = "off";
        // Frame count of the shop's three-state button images (default, selected, disabled).
        public enum Transparent { Active = 3 }

        /// <summary>
        /// The numeric order is what the file and buffer byte 0 store, so the members must keep
        /// their positions.
        /// </summary>
        public enum PedalAction
        {
            Disable,
            PlayPause,
            Smooth,
            Harmonizer,
        }


    }
}
