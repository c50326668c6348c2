/*
 * Holds the editable state of one song read from a fixed-layout byte record: text fields, key,
 * tempo and sixteen per-channel tracks, plus static tables that turn program, bank and insert
 * numbers into display names. The byte-array constructor parses the record into Track objects that
 * hold user offsets and user-chosen instruments. SetInitialValues then fills each track's original
 * file values from a second buffer, so it must run after that constructor. Track properties merge
 * the two layers, adding an offset to an original value or falling back to a fixed base when the
 * original is the 255 "absent" marker. The per-channel getters read those merged properties and
 * search the static tables front to back, returning 0, -1 or an empty string for an invalid or
 * unused channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rennoro
{
    /// <summary>
    /// An instance is built either empty, which leaves every element of track null, or from a byte
    /// record. All channel accessors assume the byte-record constructor has filled the tracks, and
    /// they only touch indices 0 to 15.
    /// </summary>
    public class MidiEditor
    {
        /// <summary>
        /// Read as a signed 16-bit little-endian value at bytes 282–283 of the record.
        /// </summary>
        public int key;
        /// <summary>
        /// Read the same way as key, at bytes 284–285.
        /// </summary>
        public int bpm;
        /// <summary>
        /// Up to 32 bytes from offset 122, cut short at the first zero byte.
        /// </summary>
        public string Title;
        /// <summary>
        /// Up to 32 bytes from offset 218.
        /// </summary>
        public string Interprete;
        /// <summary>
        /// Up to 32 bytes from offset 250.
        /// </summary>
        public string Genere;
        /// <summary>
        /// Up to 32 bytes from offset 154.
        /// </summary>
        public string Autore;
        /// <summary>
        /// Labels indexed directly by Track.Velocity in GetVelocityName. The array has 8 entries,
        /// so only velocity codes 0 to 7 have a label, and a larger code throws
        /// IndexOutOfRangeException there.
        /// </summary>
        public static string[] VelocityStr = { "NORM", "-3dB", "COMP", "PUSH", "+3db", "+6db", "MAX ", "----" };
        /// <summary>
        /// Insert effect labels. Track.Insert indexes them in GetInsertName and is also compared
        /// with GS_INSTRUMENT_NAME.Insert in InstrName, so both use this numbering. Code 0 is
        /// "Off", and the 17 entries cover codes 0 to 16.
        /// </summary>
        public static string[] InsertMidiName =
        {
	        "Off",
	        "Chorus",
	        "Flanger",
	        "Phaser",
	        "PhaserLite",
	        "Tremolo",
	        "Auto Wah",
	        "Low-Fi",
	        "DistRotary",
	        "DistDelay",
	        "VO Drive",
	        "Crunch",
	        "Dyna Amp",
	        "R-Fier",
	        "Metal",
	        "Stack",
	        "Tweed"
        };
        /// <summary>
        /// Reverb type labels. GetEffectReverbName only hands out entries 1 to 7, so it never
        /// returns the label at index 0.
        /// </summary>
        public static string[] EffectReverbName =
        {
	        "Room1",
	        "Room2",
	        "Room3",
	        "Hall1",
	        "Hall2",
	        "Plate",
	        "Delay",
	        "Pan delay"
        };
        /// <summary>
        /// Chorus type labels. GetEffectChorusName has the same 1-to-7 window, so it never returns
        /// the label at index 0.
        /// </summary>
        public static string[] EffectChorusName =
        {
	        "Chorus1",
	        "Chorus2",
	        "Chorus3",
	        "Chorus4",
	        "Feedback",
	        "Flanger",
	        "Short Delay",
	        "FB Delay"
        };


        /// <summary>
        /// One row of a lookup table: program number, bank, insert effect code and display name,
        /// plus an optional second program and bank. The same struct serves the melodic table
        /// GsNames and the drum table GSshrtDrumKit. The drum lookups compare only PrgCh and bank.
        /// </summary>
        public struct GS_INSTRUMENT_NAME
        {
            /// <summary>
            /// PrgCh is the program number, which the family helpers divide by 8 to group rows.
            /// bank selects a variation within a program. Insert uses the InsertMidiName numbering,
            /// where 0 means no insert effect.
            /// </summary>
            public int bank, PrgCh, Insert;
            public string Name;
            //optional voice substitution per instrument (-1 = not used)
            public int prgCh2, bank2;

            /// <summary>
            /// Arguments come program first, then bank, then insert, even though the field
            /// declaration lists bank first. For example, the row (4, 8, 0, ...) is program 4, bank
            /// 8, insert 0.
            /// </summary>
            public GS_INSTRUMENT_NAME(int p, int b, int i, string s, int pc2, int b2)
            {
                PrgCh = p;
                bank = b;
                Insert = i;
                Name = s;
                prgCh2 = pc2;
                bank2 = b2;
            }
        }


        /// <summary>
        /// Octave shifts expressed in semitones, 12 to an octave, in the order up, none, down.
        /// Index 1 is the neutral entry.
        /// </summary>
        public static int[] TransposeVal =
        {
	        +12,   //+1 Octave
            0,     //0  Octave
            -12    //-1 Octave
        };
        /// <summary>
        /// Melodic instrument table with several rows per program for banks and insert variants.
        /// Rows of each family of eight programs sit together, which the family helpers rely on.
        /// InstrIndex and InstrName stop at the first match, so row order decides which row wins
        /// when rows share a program and bank. Every insert variant is listed after the plain row
        /// with the same program and bank, so a lookup that ignores Insert lands on the plain
        /// instrument.
        /// </summary>
        public static GS_INSTRUMENT_NAME[] GsNames = {
	            new GS_INSTRUMENT_NAME( 0, 0, 0, "Stereo Grand Piano",		-1, -1),
	            new GS_INSTRUMENT_NAME( 0, 2, 0, "Mono Grand",				-1, -1),
	            new GS_INSTRUMENT_NAME( 0, 98, 0, "Pianovox 2",			    -1, -1),
	            new GS_INSTRUMENT_NAME( 0, 99, 0, "Piano & Strings",		-1, -1),
	            new GS_INSTRUMENT_NAME( 1, 0, 0, "Stage Ac. Piano",		    -1, -1),
	            new GS_INSTRUMENT_NAME( 1, 98, 0, "Pianovox 1",			    -1, -1),
	            new GS_INSTRUMENT_NAME( 1, 99, 0, "Pianopad",			    -1, -1),
	            new GS_INSTRUMENT_NAME( 2, 0, 0, "El. Grand Piano",		    -1, -1),
	            new GS_INSTRUMENT_NAME( 2, 98, 0, "Chip 80 Atmos",		    -1, -1),
	            new GS_INSTRUMENT_NAME( 2, 99, 0, "Bass & Piano",			-1, -1),
	            new GS_INSTRUMENT_NAME( 3, 0, 0, "Honky-Tonk",				-1, -1),
	            new GS_INSTRUMENT_NAME( 3, 99, 0, "Latin Piano",			-1, -1),
	            new GS_INSTRUMENT_NAME( 4, 0, 0, "Stage El. Piano",         -1, -1),
	            new GS_INSTRUMENT_NAME( 4, 0, 3, "Rhodes heavy phaser (i)", -1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 4, 0, 3, "Rhodes light phaser(i)",  -1, 59),//NSW
	            new GS_INSTRUMENT_NAME( 4, 0, 5, "Rhodes Tremolo (i)",      -1, 69),//NSW
	            new GS_INSTRUMENT_NAME( 4, 1, 0, "El. Piano",				-1, -1),
	            new GS_INSTRUMENT_NAME( 4, 8, 0, "Detuned El.Piano 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 4, 9, 0, "Soft El.Piano",			-1, -1),
	            new GS_INSTRUMENT_NAME( 4, 16, 0, "Fm+Sa El.Piano",			-1, -1),
	            new GS_INSTRUMENT_NAME( 4, 24, 0, "Wurli",					-1, -1),
	            new GS_INSTRUMENT_NAME( 4, 32, 0, "Hard Rodex",				-1, -1),
	            new GS_INSTRUMENT_NAME( 4, 40, 0, "Rodex",					-1, -1),
	            new GS_INSTRUMENT_NAME( 4, 48, 0, "60's El.Piano",			-1, -1),
	            new GS_INSTRUMENT_NAME( 4, 99, 0, "Electric Mood",			-1, -1),
	            new GS_INSTRUMENT_NAME( 5, 0, 0, "El. Fm Piano",			-1, -1),
	            new GS_INSTRUMENT_NAME( 5, 8, 0, "Detuned El.Piano 3",		-1, -1),
	            new GS_INSTRUMENT_NAME( 5, 9, 0, "Detuned El.Piano 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 5, 16, 0, "Fm Soft El.Piano",		-1, -1),
	            new GS_INSTRUMENT_NAME( 5, 24, 0, "Hard Fm Ep",				-1, -1),
	            new GS_INSTRUMENT_NAME( 5, 32, 0, "El. Piano 3",			-1, -1),
	            new GS_INSTRUMENT_NAME( 5, 99, 0, "Fm & Pad",				-1, -1),
	            new GS_INSTRUMENT_NAME( 6, 0, 0, "Harpsichord",				-1, -1),
	            new GS_INSTRUMENT_NAME( 6, 8, 0, "Coupled Harpsi",			-1, -1),
	            new GS_INSTRUMENT_NAME( 6, 99, 0, "Harpsistrings",			-1, -1),
	            new GS_INSTRUMENT_NAME( 7, 0, 0, "Clavinet 1",				-1, -1),
	            new GS_INSTRUMENT_NAME( 7, 0, 3, "Claviphaser 1 (i)",	    -1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 7, 0, 3, "Claviphaser 2 (i)",		-1, 59),//NSW
	            new GS_INSTRUMENT_NAME( 7, 1, 0, "Clavinet 2",				-1, -1),
	            new GS_INSTRUMENT_NAME( 8, 0, 0, "Celesta",					-1, -1),
	            new GS_INSTRUMENT_NAME( 9, 0, 0, "Glockenspiel",			-1, -1),
	            new GS_INSTRUMENT_NAME( 10, 0, 0, "Music Box",				-1, -1),
	            new GS_INSTRUMENT_NAME( 11, 0, 0, "Vibes",					-1, -1),
	            new GS_INSTRUMENT_NAME( 11, 0, 5, "Vibro Vibes (i)",     	-1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 11, 1, 0, "Vibraphone",				-1, -1),
	            new GS_INSTRUMENT_NAME( 12, 0, 0, "Marimba",				-1, -1),
	            new GS_INSTRUMENT_NAME( 12, 8, 0, "Balafon",				-1, -1),
	            new GS_INSTRUMENT_NAME( 12, 0, 6, "Marimba Synth (i)",      -1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 12, 0, 5, "Panned Marimba (i)",     -1, 59),//NSW
	            new GS_INSTRUMENT_NAME( 13, 0, 0, "Xylophone",				-1, -1),
	            new GS_INSTRUMENT_NAME( 14, 0, 0, "Tubular Bells",			-1, -1),
	            new GS_INSTRUMENT_NAME( 14, 8, 0, "Church Bell",			-1, -1),
	            new GS_INSTRUMENT_NAME( 14, 9, 0, "Carillon",				-1, -1),
	            new GS_INSTRUMENT_NAME( 15, 0, 0, "Santur",					-1, -1),
	            new GS_INSTRUMENT_NAME( 16, 0, 0, "Drawbar Organ",			-1, -1),
	            new GS_INSTRUMENT_NAME( 16, 8, 0, "Detuned Organ 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 16, 9, 0, "Ham 109 (Organ 109)",    -1, -1),
	            new GS_INSTRUMENT_NAME( 16, 16, 0, "60's Organ",			-1, -1),
	            new GS_INSTRUMENT_NAME( 16, 24, 0, "Pedal Bass Organ",		-1, -1),
	            new GS_INSTRUMENT_NAME( 16, 32, 0, "Even Bar",				-1, -1),
	            new GS_INSTRUMENT_NAME( 16, 24, 5, "TremolOrgan (i)",		-1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 17, 0, 0, "Percussive Organ",       -1, -1),
	            new GS_INSTRUMENT_NAME( 17, 1, 0, "Organ 2",				-1, -1),
	            new GS_INSTRUMENT_NAME( 17, 8, 0, "Detuned Organ 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 17, 9, 0, "Jazz Organ (Organ 201)",	-1, -1),
	            new GS_INSTRUMENT_NAME( 17, 16, 0, "Detuned Organ 3",		-1, -1),
	            new GS_INSTRUMENT_NAME( 17, 24, 0, "Jazz Vib Organ (Organ 2)", -1, -1),
	            new GS_INSTRUMENT_NAME( 18, 0, 0, "Rock Organ",				-1, -1),
	            new GS_INSTRUMENT_NAME( 18, 1, 0, "Organ 3",				-1, -1),
	            new GS_INSTRUMENT_NAME( 18, 8, 0, "Rotary Organ Switch",	-1, -1),
	            new GS_INSTRUMENT_NAME( 18, 16, 0, "Rotary Organ Perc.",	-1, -1),
	            new GS_INSTRUMENT_NAME( 18, 24, 0, "Rotary Organ Fast",		-1, -1),
	            new GS_INSTRUMENT_NAME( 18, 99, 0, "Organizer",				-1, -1),
	            new GS_INSTRUMENT_NAME( 19, 0, 0, "Church Organ Tutti",		-1, -1),
	            new GS_INSTRUMENT_NAME( 19, 1, 0, "Church Organ 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 19, 8, 0, "Church Organ 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 20, 0, 0, "Reed Organ",				-1, -1),
	            new GS_INSTRUMENT_NAME( 21, 0, 0, "Fisa Musette",			-1, -1),
	            new GS_INSTRUMENT_NAME( 21, 1, 0, "French Accordion",		-1, -1),
	            new GS_INSTRUMENT_NAME( 21, 8, 0, "Master Fisa",			-1, -1),
	            new GS_INSTRUMENT_NAME( 21, 16, 0, "Italian Accordion",		-1, -1),
	            new GS_INSTRUMENT_NAME( 21, 99, 0, "Folk Lead",				-1, -1),
	            new GS_INSTRUMENT_NAME( 22, 0, 0, "Harmonica 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 22, 1, 0, "Harmonica 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 22, 8, 0, "Electric Harmonica",		-1, -1),
	            new GS_INSTRUMENT_NAME( 23, 0, 0, "Bandoneon 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 23, 1, 0, "Bandoneon 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 23, 8, 0, "Bandoneon 3",			-1, -1),
	            new GS_INSTRUMENT_NAME( 24, 0, 0, "Classic Guitar",			-1, -1),
	            new GS_INSTRUMENT_NAME( 24, 1, 0, "Nylon Live Guitar",		-1, -1),
	            new GS_INSTRUMENT_NAME( 24, 2, 0, "Nylon Guitar",			-1, -1),
	            new GS_INSTRUMENT_NAME( 24, 8, 0, "Ukulele",				-1, -1),
	            new GS_INSTRUMENT_NAME( 24, 9, 0, "Veloharmnix",			-1, -1),
	            new GS_INSTRUMENT_NAME( 24, 16, 0, "Nylon Gt.O",			-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 0, 0, "Steel Live Guitar",		-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 1, 0, "Steel Guitar 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 2, 0, "Steel Strummed Guitar",	-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 3, 0, "Steel Live Guitar Rel.",	-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 5, 0, "Steelstrings Guitar",	-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 8, 0, "12-Strings Guitar 1",	-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 9, 0, "12-Strings Guitar 2",	-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 16, 0, "Mandolin",				-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 24, 0, "Steel Guitar 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 32, 0, "Steel Guitar 3",		-1, -1),
	            new GS_INSTRUMENT_NAME( 25, 40, 0, "Nylon + Steel",			-1, -1),
	            new GS_INSTRUMENT_NAME( 26, 0, 0, "Jazz Guitar 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 26, 1, 0, "Jazz Guitar 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 26, 8, 0, "Hawaiian Guitar",		-1, -1),
	            new GS_INSTRUMENT_NAME( 26, 0, 5, "Guitar Vibrojazz (i)",	-1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 27, 0, 0, "Clean Live Guitar",		-1, -1),
	            new GS_INSTRUMENT_NAME( 27, 1, 0, "Clean Guitar 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 27, 8, 0, "Chorus Live Guitar",		-1, -1),
	            new GS_INSTRUMENT_NAME( 27, 16, 0, "Chorus Guitar",			-1, -1),
	            new GS_INSTRUMENT_NAME( 27, 24, 0, "Clean Guitar 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 27, 99, 0, "Clean Pad",				-1, -1),
	            new GS_INSTRUMENT_NAME( 27, 1, 1, "Clean Chorus Gtr (i)",	-1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 28, 0, 0, "Muted Guitar 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 28, 1, 0, "Muted Guitar 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 28, 8, 0, "Funk Guitar",			-1, -1),
	            new GS_INSTRUMENT_NAME( 28, 16, 0, "Chorus Funk",			-1, -1),
	            new GS_INSTRUMENT_NAME( 28, 24, 0, "Funky Okytar",			-1, -1),
	            new GS_INSTRUMENT_NAME( 29, 0, 0, "Overdrive LP Guitar",	-1, -1),
	            new GS_INSTRUMENT_NAME( 29, 2, 0, "Overdrive Guitar 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 29, 8, 0, "Overdrive Guitar 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 29, 0, 9, "OVD Solo Gtr (i)",		-1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 30, 0, 0, "Distorted Live Guitar",	-1, -1),
	            new GS_INSTRUMENT_NAME( 30, 1, 0, "Distorted Guitar 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 30, 2, 0, "Distorted Guitar 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 30, 3, 0, "Heavy Distorted Guitar", -1, -1),
	            new GS_INSTRUMENT_NAME( 30, 8, 0, "Feedback Guitar 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 30, 16, 0, "Power Chords",			-1, -1),
	            new GS_INSTRUMENT_NAME( 30, 1, 11, "Dist Crunch Gtr (i)",   -1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 26, 0, 10, "Light Crunch Gtr (i)",  29, 59),//NSW substitute for GS
	            new GS_INSTRUMENT_NAME( 31, 0, 0, "Distorted Harmonix",		-1, -1),
	            new GS_INSTRUMENT_NAME( 31, 1, 0, "Feedback Guitar",		-1, -1),
	            new GS_INSTRUMENT_NAME( 31, 8, 0, "Feedback Guitar 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 31, 16, 0, "Ac. Guitar Harmonix",	-1, -1),
	            new GS_INSTRUMENT_NAME( 32, 0, 0, "Acoustic Live Bass",		-1, -1),
	            new GS_INSTRUMENT_NAME( 32, 1, 0, "Acoustic Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 32, 2, 0, "Acoustic Bass Release",	-1, -1),
	            new GS_INSTRUMENT_NAME( 33, 0, 0, "Electric Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 33, 0, 13, "Dist El.Bass (i)",		-1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 33, 1, 0, "Fingered Bass 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 33, 2, 0, "Fingered Okybass",		-1, -1),
	            new GS_INSTRUMENT_NAME( 33, 8, 0, "Fingered Bass 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 33, 16, 0, "Dynamic Bass 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 33, 24, 0, "Dynamic Bass 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 33, 32, 0, "Lisciobass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 34, 0, 0, "Picked & Hybrid",		-1, -1),
	            new GS_INSTRUMENT_NAME( 34, 1, 0, "Picked Okybass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 35, 0, 0, "Fretless Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 35, 1, 0, "Fretless Bass 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 36, 0, 0, "Slap Live Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 36, 8, 0, "Slap Bass 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 36, 16, 0, "Slap Bass 3",			-1, -1),
	            new GS_INSTRUMENT_NAME( 37, 0, 0, "Slap Bass 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 38, 0, 0, "Synth Bass 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 38, 0, 1, "Syn Chorusbass 1 (i)",	-1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 38, 1, 0, "Synth Okybass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 38, 5, 0, "Reso Sh Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 38, 6, 0, "Synth Bass 5",			-1, -1),
	            new GS_INSTRUMENT_NAME( 38, 8, 0, "Synth Bass 3",			-1, -1),
	            new GS_INSTRUMENT_NAME( 38, 9, 0, "Tb 303 Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 38, 16, 0, "Tekno Bass 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 38, 24, 0, "Tekno Bass 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 38, 32, 0, "Sq 303 Flat",			-1, -1),
	            new GS_INSTRUMENT_NAME( 38, 40, 0, "Sq 303 Overdr.",		-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 0, 0, "Rubber Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 0, 1, "Syn Chorusbass 2 (i)",	38, 59),//NSW subs for GS
	            new GS_INSTRUMENT_NAME( 39, 1, 0, "Synbass 201",			-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 2, 0, "Modular Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 3, 0, "Seq Bass",				-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 4, 0, "Analogic Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 5, 0, "Subsonic Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 6, 0, "Synth Bass 6",			-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 8, 0, "Synth Bass 4",			-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 9, 0, "Smooth Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 16, 0, "Synth Bass 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 24, 0, "80's Bass",				-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 32, 0, "Sh101 Bass 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 39, 40, 0, "Sh101 Bass 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 40, 0, 0, "Violin Solo",			-1, -1),
	            new GS_INSTRUMENT_NAME( 40, 1, 0, "Violin",					-1, -1),
	            new GS_INSTRUMENT_NAME( 41, 0, 0, "Viola Solo",				-1, -1),
	            new GS_INSTRUMENT_NAME( 41, 1, 0, "Viola",					-1, -1),
	            new GS_INSTRUMENT_NAME( 42, 0, 0, "Cello Solo",				-1, -1),
	            new GS_INSTRUMENT_NAME( 42, 1, 0, "Cello",					-1, -1),
	            new GS_INSTRUMENT_NAME( 43, 0, 0, "Double Bass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 43, 1, 0, "Contrabass",				-1, -1),
	            new GS_INSTRUMENT_NAME( 44, 0, 0, "Tremolo Strings",		-1, -1),
	            new GS_INSTRUMENT_NAME( 45, 0, 0, "Pizzicatostrings",		-1, -1),
	            new GS_INSTRUMENT_NAME( 46, 0, 0, "Orchestral Harp",		-1, -1),
	            new GS_INSTRUMENT_NAME( 46, 1, 0, "Mellow Harp",			-1, -1),
	            new GS_INSTRUMENT_NAME( 47, 0, 0, "Timpani 1",				-1, -1),
	            new GS_INSTRUMENT_NAME( 47, 1, 0, "Timpani 2",				-1, -1),
	            new GS_INSTRUMENT_NAME( 48, 0, 0, "Stereo Strings",			-1, -1),
	            new GS_INSTRUMENT_NAME( 48, 2, 0, "Mono Strings",			-1, -1),
	            new GS_INSTRUMENT_NAME( 48, 8, 0, "Ensemble Orch.",			-1, -1),
	            new GS_INSTRUMENT_NAME( 48, 99, 0, "Jazzstrings",			-1, -1),
	            new GS_INSTRUMENT_NAME( 49, 0, 0, "Slow St.Strings",		-1, -1),
	            new GS_INSTRUMENT_NAME( 49, 2, 0, "Slow Monostrings",		-1, -1),
	            new GS_INSTRUMENT_NAME( 50, 0, 0, "Synth Strings 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 50, 8, 0, "Synth Strings 3",		-1, -1),
	            new GS_INSTRUMENT_NAME( 51, 0, 0, "Synth Strings 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 51, 1, 0, "Synth Section",			-1, -1),
	            new GS_INSTRUMENT_NAME( 52, 0, 0, "Choir St. Aahs",			-1, -1),
	            new GS_INSTRUMENT_NAME( 52, 1, 0, "Choir Aahs",				-1, -1),
	            new GS_INSTRUMENT_NAME( 52, 2, 0, "Choir Mono Aahs",		-1, -1),
	            new GS_INSTRUMENT_NAME( 52, 8, 0, "Real Choirs Vib",		-1, -1),
	            new GS_INSTRUMENT_NAME( 53, 0, 0, "Choir St. Oohs",			-1, -1),
	            new GS_INSTRUMENT_NAME( 53, 1, 0, "Choir Oohs",				-1, -1),
	            new GS_INSTRUMENT_NAME( 54, 0, 0, "Synvox Stereo",			-1, -1),
	            new GS_INSTRUMENT_NAME( 54, 1, 0, "Synvox",					-1, -1),
	            new GS_INSTRUMENT_NAME( 55, 0, 0, "Orchestra Hit",			-1, -1),
	            new GS_INSTRUMENT_NAME( 55, 8, 0, "Impact Hit",				-1, -1),
	            new GS_INSTRUMENT_NAME( 55, 9, 0, "Philly Hit",				-1, -1),
	            new GS_INSTRUMENT_NAME( 56, 0, 0, "Trumpet 1",				-1, -1),
	            new GS_INSTRUMENT_NAME( 56, 1, 0, "Classic Trumpet",		-1, -1),
	            new GS_INSTRUMENT_NAME( 56, 8, 0, "Flugel Horn",			-1, -1),
	            new GS_INSTRUMENT_NAME( 56, 9, 0, "Trumpet 2",				-1, -1),
	            new GS_INSTRUMENT_NAME( 56, 16, 0, "Mariachi",				-1, -1),
	            new GS_INSTRUMENT_NAME( 56, 24, 0, "Bright Trumpet",		-1, -1),
	            new GS_INSTRUMENT_NAME( 56, 32, 0, "Sharp Trumpets",		-1, -1),
	            new GS_INSTRUMENT_NAME( 56, 40, 0, "Trumpet 3",				-1, -1),
	            new GS_INSTRUMENT_NAME( 57, 0, 0, "Trombone Solo",			-1, -1),
	            new GS_INSTRUMENT_NAME( 57, 1, 0, "Dark Bone",				-1, -1),
	            new GS_INSTRUMENT_NAME( 58, 0, 0, "Tuba",					-1, -1),
	            new GS_INSTRUMENT_NAME( 59, 0, 0, "Muted Trumpet Straight",	-1, -1),
	            new GS_INSTRUMENT_NAME( 59, 1, 0, "Muted Trumpet 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 59, 8, 0, "Muted Trumpet 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 60, 0, 0, "Dyn.Frenchhorns",		-1, -1),
	            new GS_INSTRUMENT_NAME( 60, 1, 0, "French Horns",			-1, -1),
	            new GS_INSTRUMENT_NAME( 61, 0, 0, "Brass Standard",			-1, -1),
	            new GS_INSTRUMENT_NAME( 61, 1, 0, "Octaver Live Brass",		-1, -1),
	            new GS_INSTRUMENT_NAME( 61, 2, 0, "Brass Section 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 61, 8, 0, "Brass Section 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 61, 16, 0, "Brass Fall",			-1, -1),
	            new GS_INSTRUMENT_NAME( 62, 0, 0, "Super Synbrass",			-1, -1),
	            new GS_INSTRUMENT_NAME( 62, 1, 0, "Synth Brass 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 62, 8, 0, "Synth Brass 3",			-1, -1),
	            new GS_INSTRUMENT_NAME( 63, 0, 0, "Synth Brass 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 63, 8, 0, "Synth Brass 4",			-1, -1),
	            new GS_INSTRUMENT_NAME( 64, 0, 0, "Soprano Sax 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 64, 8, 0, "Soprano Sax 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 65, 0, 0, "Alto Sax 1",				-1, -1),
	            new GS_INSTRUMENT_NAME( 65, 1, 0, "Alto Okysax",			-1, -1),
	            new GS_INSTRUMENT_NAME( 65, 2, 0, "Liscio Sax",				-1, -1),
	            new GS_INSTRUMENT_NAME( 65, 8, 0, "Hyper Alto Sax",			-1, -1),
	            new GS_INSTRUMENT_NAME( 65, 9, 0, "Alto Sax 2",				-1, -1),
	            new GS_INSTRUMENT_NAME( 66, 0, 0, "Tenor Sax",				-1, -1),
	            new GS_INSTRUMENT_NAME( 66, 8, 0, "Breathy Tenor",			-1, -1),
	            new GS_INSTRUMENT_NAME( 67, 0, 0, "Baritone Sax 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 67, 1, 0, "Baritone Sax 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 68, 0, 0, "Oboe",					-1, -1),
	            new GS_INSTRUMENT_NAME( 69, 0, 0, "English Horn 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 69, 8, 0, "English Horn 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 70, 0, 0, "Bassoon",				-1, -1),
	            new GS_INSTRUMENT_NAME( 70, 8, 0, "Bassoon 2",				-1, -1),
	            new GS_INSTRUMENT_NAME( 71, 0, 0, "Clarinet",				-1, -1),
	            new GS_INSTRUMENT_NAME( 71, 8, 0, "Bass Clarinet",			-1, -1),
	            new GS_INSTRUMENT_NAME( 72, 0, 0, "Piccolo",				-1, -1),
	            new GS_INSTRUMENT_NAME( 73, 0, 0, "Flute Vibrato",			-1, -1),
	            new GS_INSTRUMENT_NAME( 73, 1, 0, "Flute",					-1, -1),
	            new GS_INSTRUMENT_NAME( 74, 0, 0, "Recorder",				-1, -1),
	            new GS_INSTRUMENT_NAME( 75, 0, 0, "Panflute Vibrato",		-1, -1),
	            new GS_INSTRUMENT_NAME( 75, 1, 0, "Panflute",				-1, -1),
	            new GS_INSTRUMENT_NAME( 75, 99, 0, "Pan Atmos",				-1, -1),
	            new GS_INSTRUMENT_NAME( 76, 0, 0, "Bottle Blown",			-1, -1),
	            new GS_INSTRUMENT_NAME( 77, 0, 0, "Shakuhaci",				-1, -1),
	            new GS_INSTRUMENT_NAME( 78, 0, 0, "Whistle",				-1, -1),
	            new GS_INSTRUMENT_NAME( 79, 0, 0, "Ocarina",				-1, -1),
	            new GS_INSTRUMENT_NAME( 80, 0, 0, "Dance Square",			-1, -1),
	            new GS_INSTRUMENT_NAME( 80, 1, 0, "Square Synwave 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 80, 2, 0, "Square Lead Synth",		-1, -1),
	            new GS_INSTRUMENT_NAME( 80, 8, 0, "Sine Wave",				-1, -1),
	            new GS_INSTRUMENT_NAME( 80, 16, 0, "Square Synwave 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 81, 0, 0, "Dance Saw",				-1, -1),
	            new GS_INSTRUMENT_NAME( 81, 1, 0, "Saw Synwave",			-1, -1),
	            new GS_INSTRUMENT_NAME( 81, 8, 0, "Saw Synwave 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 81, 16, 0, "Hands-Up! Synth",		-1, -1),
	            new GS_INSTRUMENT_NAME( 81, 24, 0, "Killer Techno Synth",	-1, -1),
	            new GS_INSTRUMENT_NAME( 81, 99, 0, "House Combo",			-1, -1),
	            new GS_INSTRUMENT_NAME( 81, 8, 2, "Solo Synflange (i)",		-1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 82, 0, 0, "Syn Calliope",			-1, -1),
	            new GS_INSTRUMENT_NAME( 83, 0, 0, "Chiffer Lead",			-1, -1),
	            new GS_INSTRUMENT_NAME( 84, 0, 0, "Dist.Charang",			-1, -1),
	            new GS_INSTRUMENT_NAME( 84, 1, 0, "Charang Gm",				-1, -1),
	            new GS_INSTRUMENT_NAME( 85, 0, 0, "Solo Vox",				-1, -1),
	            new GS_INSTRUMENT_NAME( 86, 0, 0, "5th Saw Synth",			-1, -1),
	            new GS_INSTRUMENT_NAME( 87, 0, 0, "Bass & Lead",			-1, -1),
	            new GS_INSTRUMENT_NAME( 88, 0, 0, "Fantasia Pad",			-1, -1),
	            new GS_INSTRUMENT_NAME( 88, 99, 0, "Saxopad",				-1, -1),
	            new GS_INSTRUMENT_NAME( 89, 0, 0, "Warm Stereo Pad",		-1, -1),
	            new GS_INSTRUMENT_NAME( 89, 0, 2, "Flanging Pad (i)",		-1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 89, 1, 0, "Air Stereo Pad",			-1, -1),
	            new GS_INSTRUMENT_NAME( 89, 2, 0, "Warmono Pad",			-1, -1),
	            new GS_INSTRUMENT_NAME( 89, 3, 0, "Okywarm Pad",			-1, -1),
	            new GS_INSTRUMENT_NAME( 89, 8, 0, "Rotary Strings",			-1, -1),
	            new GS_INSTRUMENT_NAME( 89, 99, 0, "Solo & Pad",			-1, -1),
	            new GS_INSTRUMENT_NAME( 90, 0, 0, "Poly Synth Pad",			-1, -1),
	            new GS_INSTRUMENT_NAME( 91, 0, 0, "Space Voice Pad",		-1, -1),
	            new GS_INSTRUMENT_NAME( 92, 0, 0, "Bowed Glass Pad",		-1, -1),
	            new GS_INSTRUMENT_NAME( 93, 0, 0, "Metal Pad",				-1, -1),
	            new GS_INSTRUMENT_NAME( 94, 0, 0, "Halo Pad",				-1, -1),
	            new GS_INSTRUMENT_NAME( 95, 0, 0, "Sweeping Pad",			-1, -1),
	            new GS_INSTRUMENT_NAME( 95, 0, 2, "Sweepy Flange (i)",		-1, 49),//NSW
	            new GS_INSTRUMENT_NAME( 95, 1, 0, "Okysweep Pad",			-1, -1),
	            new GS_INSTRUMENT_NAME( 96, 0, 0, "Ice Rain",				-1, -1),
	            new GS_INSTRUMENT_NAME( 97, 0, 0, "Soundtrack",				-1, -1),
	            new GS_INSTRUMENT_NAME( 98, 0, 0, "Crystal Pad",			-1, -1),
	            new GS_INSTRUMENT_NAME( 99, 0, 0, "Atmosphere",				-1, -1),
	            new GS_INSTRUMENT_NAME( 100, 0, 0, "Brightness",			-1, -1),
	            new GS_INSTRUMENT_NAME( 101, 0, 0, "Goblin",				-1, -1),
	            new GS_INSTRUMENT_NAME( 102, 0, 0, "Echo Drops",			-1, -1),
	            new GS_INSTRUMENT_NAME( 102, 8, 0, "Echo Pan",				-1, -1),
	            new GS_INSTRUMENT_NAME( 103, 0, 0, "Star Theme",			-1, -1),
	            new GS_INSTRUMENT_NAME( 104, 0, 0, "Sitar",					-1, -1),
	            new GS_INSTRUMENT_NAME( 105, 0, 0, "Banjo",					-1, -1),
	            new GS_INSTRUMENT_NAME( 106, 0, 0, "Shamisen",				-1, -1),
	            new GS_INSTRUMENT_NAME( 107, 0, 0, "Koto",					-1, -1),
	            new GS_INSTRUMENT_NAME( 107, 8, 0, "Taisho Koto",			-1, -1),
	            new GS_INSTRUMENT_NAME( 108, 0, 0, "Kalimba",				-1, -1),
	            new GS_INSTRUMENT_NAME( 109, 0, 0, "Bagpipes",				-1, -1),
	            new GS_INSTRUMENT_NAME( 110, 0, 0, "Fiddle",				-1, -1),
	            new GS_INSTRUMENT_NAME( 111, 0, 0, "Shanai",				-1, -1),
	            new GS_INSTRUMENT_NAME( 112, 0, 0, "Tinkle Bell",			-1, -1),
	            new GS_INSTRUMENT_NAME( 113, 0, 0, "Agogo",					-1, -1),
	            new GS_INSTRUMENT_NAME( 114, 0, 0, "Steel Drums",			-1, -1),
	            new GS_INSTRUMENT_NAME( 115, 0, 0, "Woodblock",				-1, -1),
	            new GS_INSTRUMENT_NAME( 115, 8, 0, "Castanets",				-1, -1),
	            new GS_INSTRUMENT_NAME( 116, 0, 0, "Taiko",					-1, -1),
	            new GS_INSTRUMENT_NAME( 116, 8, 0, "Concert B-Drum",		-1, -1),
	            new GS_INSTRUMENT_NAME( 117, 0, 0, "Melodic Toms 1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 117, 8, 0, "Melodic Toms 2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 118, 0, 0, "Synth Drums",			-1, -1),
	            new GS_INSTRUMENT_NAME( 118, 8, 0, "Tr-808 Toms",			-1, -1),
	            new GS_INSTRUMENT_NAME( 118, 9, 0, "El.Percussions",		-1, -1),
	            new GS_INSTRUMENT_NAME( 119, 0, 0, "Reverse Cymbal1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 119, 1, 0, "Reverse Cymbal2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 119, 2, 0, "White Noise Reverse",	-1, -1),
	            new GS_INSTRUMENT_NAME( 119, 3, 0, "White Noise Basic",		-1, -1),
	            new GS_INSTRUMENT_NAME( 119, 4, 0, "Turbo Jet",				-1, -1),
	            new GS_INSTRUMENT_NAME( 120, 0, 0, "Gtr. Fret Noise",		-1, -1),
	            new GS_INSTRUMENT_NAME( 120, 1, 0, "Gtr. Cut Noise",		-1, -1),
	            new GS_INSTRUMENT_NAME( 120, 2, 0, "String Slap",			-1, -1),
	            new GS_INSTRUMENT_NAME( 120, 5, 0, "Bass Slide",			-1, -1),
	            new GS_INSTRUMENT_NAME( 120, 6, 0, "Pick Scrape",			-1, -1),
	            new GS_INSTRUMENT_NAME( 121, 0, 0, "Breath Noise",			-1, -1),
	            new GS_INSTRUMENT_NAME( 121, 1, 0, "Fl. Key Ckick",			-1, -1),
	            new GS_INSTRUMENT_NAME( 122, 0, 0, "Seashore",				-1, -1),
	            new GS_INSTRUMENT_NAME( 122, 1, 0, "Rain",					-1, -1),
	            new GS_INSTRUMENT_NAME( 122, 2, 0, "Thunder",				-1, -1),
	            new GS_INSTRUMENT_NAME( 122, 3, 0, "Wind",					-1, -1),
	            new GS_INSTRUMENT_NAME( 122, 4, 0, "Stream",				-1, -1),
	            new GS_INSTRUMENT_NAME( 122, 5, 0, "Bubbles",				-1, -1),
	            new GS_INSTRUMENT_NAME( 123, 0, 0, "Bird 1",				-1, -1),
	            new GS_INSTRUMENT_NAME( 123, 1, 0, "Dog",					-1, -1),
	            new GS_INSTRUMENT_NAME( 123, 2, 0, "Horse Gallop",			-1, -1),
	            new GS_INSTRUMENT_NAME( 123, 3, 0, "Bird 2",				-1, -1),
	            new GS_INSTRUMENT_NAME( 124, 0, 0, "Telephone Ring1",		-1, -1),
	            new GS_INSTRUMENT_NAME( 124, 1, 0, "Telephone Ring2",		-1, -1),
	            new GS_INSTRUMENT_NAME( 124, 2, 0, "Door Creaking",			-1, -1),
	            new GS_INSTRUMENT_NAME( 124, 3, 0, "Door Closing",			-1, -1),
	            new GS_INSTRUMENT_NAME( 124, 4, 0, "Scratch",				-1, -1),
	            new GS_INSTRUMENT_NAME( 124, 5, 0, "Wind Chime 1",			-1, -1),
	            new GS_INSTRUMENT_NAME( 124, 6, 0, "Wind Chime 2",			-1, -1),
	            new GS_INSTRUMENT_NAME( 125, 0, 0, "Helicopter",			-1, -1),
	            new GS_INSTRUMENT_NAME( 125, 1, 0, "Car Engine Start",		-1, -1),
	            new GS_INSTRUMENT_NAME( 125, 2, 0, "Car Breaking",			-1, -1),
	            new GS_INSTRUMENT_NAME( 125, 3, 0, "Car Pass",				-1, -1),
	            new GS_INSTRUMENT_NAME( 125, 4, 0, "Car Crash",				-1, -1),
	            new GS_INSTRUMENT_NAME( 125, 5, 0, "Police Siren",			-1, -1),
	            new GS_INSTRUMENT_NAME( 125, 6, 0, "Train",					-1, -1),
	            new GS_INSTRUMENT_NAME( 125, 7, 0, "Jet Takeoff",			-1, -1),
	            new GS_INSTRUMENT_NAME( 125, 8, 0, "Starship",				-1, -1),
	            new GS_INSTRUMENT_NAME( 125, 9, 0, "Burst Noise",			-1, -1),
	            new GS_INSTRUMENT_NAME( 126, 0, 0, "Applause",				-1, -1),
	            new GS_INSTRUMENT_NAME( 126, 1, 0, "Laughing",				-1, -1),
	            new GS_INSTRUMENT_NAME( 126, 2, 0, "Screaming",				-1, -1),
	            new GS_INSTRUMENT_NAME( 126, 3, 0, "Punch",					-1, -1),
	            new GS_INSTRUMENT_NAME( 126, 4, 0, "Heart Beat",			-1, -1),
	            new GS_INSTRUMENT_NAME( 126, 5, 0, "Footstep",				-1, -1),
	            new GS_INSTRUMENT_NAME( 127, 0, 0, "Gun Shot",				-1, -1),
	            new GS_INSTRUMENT_NAME( 127, 1, 0, "Machine Gun",			-1, -1),
	            new GS_INSTRUMENT_NAME( 127, 2, 0, "Laser Gun",				-1, -1),
	            new GS_INSTRUMENT_NAME( 127, 3, 0, "Explosion",				-1, -1),
        };


        /// <summary>
        /// Drum kit table matched on program and bank only, and each program/bank pair occurs once.
        /// The trailing comment on each row repeats its program and bank in "program- bank" form.
        /// </summary>
        public static GS_INSTRUMENT_NAME[] GSshrtDrumKit =
        {
            new GS_INSTRUMENT_NAME(0,0,0,	"Standard Rennoro", -1, -1),	//<- 0- 0
            new GS_INSTRUMENT_NAME(1,0,0,	"Standard 1"	 , -1, -1),	//  1- 0
            new GS_INSTRUMENT_NAME(1,1,0,	"Standard 2"	 , -1, -1),	//  1- 1
            new GS_INSTRUMENT_NAME(2,0,0,	"R&B 1"			 , -1, -1),	//  2- 0
            new GS_INSTRUMENT_NAME(2,1,0,	"R&B 2"			 , -1, -1),	//  2- 1
            new GS_INSTRUMENT_NAME(3,0,0,	"Hip-Hop 1"		 , -1, -1),	//  3- 0
            new GS_INSTRUMENT_NAME(3,1,0,	"Rapper"		 , -1, -1),	//  3- 1
            new GS_INSTRUMENT_NAME(3,2,0,	"Hip-Hop 2"		 , -1, -1),	//  3- 2
            new GS_INSTRUMENT_NAME(4,0,0,	"Okyweb Style"	 , -1, -1),	//  4- 0
            new GS_INSTRUMENT_NAME(5,0,0,	"Standard 3"	 , -1, -1),	//  5- 0
            new GS_INSTRUMENT_NAME(6,0,0,	"Standard 4"	 , -1, -1),	//  6- 0
            new GS_INSTRUMENT_NAME(7,0,0,	"Standard 5"	 , -1, -1),	//  7- 0
            new GS_INSTRUMENT_NAME(8,0,0,	"Room Acoustic"	 , -1, -1),	//  8- 0
            new GS_INSTRUMENT_NAME(9,0,0,	"Room Standard"	 , -1, -1),	//  9- 0
            new GS_INSTRUMENT_NAME(10,0,0,	"Electroacustic" , -1, -1),//  10- 0
            new GS_INSTRUMENT_NAME(11,0,0,  "80's mood"		 , -1, -1),	//  11- 0
            new GS_INSTRUMENT_NAME(12,0,0,	"Hybrid"		 , -1, -1),	//  12- 0
            new GS_INSTRUMENT_NAME(13,0,0,	"Vintage"		 , -1, -1),	//  13- 0
            new GS_INSTRUMENT_NAME(13,1,0,	"70's Disco"	 , -1, -1),	//  13- 1
            new GS_INSTRUMENT_NAME(14,0,0,	"Soul"		 	 , -1, -1),	//  14- 0
            new GS_INSTRUMENT_NAME(16,0,0,	"Power Rock"	 , -1, -1),	//  16- 0
            new GS_INSTRUMENT_NAME(17,0,0,	"Power Standard" , -1, -1),//  17- 0
            new GS_INSTRUMENT_NAME(18,0,0,	"Live Rock"		 , -1, -1),	//  18- 0
            new GS_INSTRUMENT_NAME(24,0,0,	"Electronic 1"	 , -1, -1),	//  24- 0
            new GS_INSTRUMENT_NAME(25,0,0,	"Tr-808 Boost"	 , -1, -1),	//  25- 0
            new GS_INSTRUMENT_NAME(25,1,0,	"Tr-808 Standard", -1, -1),//  25- 1
            new GS_INSTRUMENT_NAME(26,0,0,	"Dance 1"	 	 , -1, -1),	//  26- 0
            new GS_INSTRUMENT_NAME(26,1,0,	"Dance 2"	 	 , -1, -1),	//  26- 1	
            new GS_INSTRUMENT_NAME(26,2,0,	"Dance 3"	 	 , -1, -1),	//  26- 2
            new GS_INSTRUMENT_NAME(27,0,0,	"Techno"	 	 , -1, -1),	//  27- 0
            new GS_INSTRUMENT_NAME(28,0,0,	"Pop Dance"	 	 , -1, -1),	//  28- 0
            new GS_INSTRUMENT_NAME(29,0,0,	"Electronic 2"	 , -1, -1),	//  29- 0
            new GS_INSTRUMENT_NAME(30,0,0,	"Electronic 3"	 , -1, -1),	//  30- 0
            new GS_INSTRUMENT_NAME(31,0,0,	"Reggaeton"	 	 , -1, -1),	//  31- 0
            new GS_INSTRUMENT_NAME(32,0,0,	"Jazz 1"	 	 , -1, -1),	//  32- 0
            new GS_INSTRUMENT_NAME(33,0,0,	"Jazz 2"	 	 , -1, -1),	//  33- 0
            new GS_INSTRUMENT_NAME(34,0,0,	"Jazz 3"	 	 , -1, -1),	//  34- 0
            new GS_INSTRUMENT_NAME(40,0,0,	"Brush 1"	 	 , -1, -1),	//  40- 0
            new GS_INSTRUMENT_NAME(41,0,0,	"Brush 2"	 	 , -1, -1),	//  41- 0
            new GS_INSTRUMENT_NAME(48,0,0,	"Orchestra 1"	 , -1, -1),	//  48- 0
            new GS_INSTRUMENT_NAME(48,1,0,	"Orchestra 2"	 , -1, -1),	//  48- 1
            new GS_INSTRUMENT_NAME(49,0,0,	"Ethnic 1"	 	 , -1, -1),	//  49- 0
            new GS_INSTRUMENT_NAME(50,0,0,	"Ethnic 2"	 	 , -1, -1),	//  50- 0
            new GS_INSTRUMENT_NAME(53,0,0,	"All Bd & Sd"	 , -1, -1), //<- 53- 0
            new GS_INSTRUMENT_NAME(56,0,0,	"Sfx Set"	 	 , -1, -1),	//  56- 0	
            new GS_INSTRUMENT_NAME(127,0,0,	"Cm-64/32 Set"	 , -1, -1)	//  127- 0

        };

        /// <summary>
        /// Sixteen family names indexed by program / 8. Programs 0 to 127 map onto indices 0 to 15;
        /// for example, program 33 gives 33 / 8 = 4, "Bass".
        /// </summary>
        public static string[] GSInstrFamilies =
        {
	        "Piano",
	        "Chromatic Percussion",
	        "Organ",
	        "Guitar",
	        "Bass",
	        "Strings",
	        "Ensemble",
	        "Brass",
	        "Reed",
	        "Pipe",
	        "Synth Lead",
	        "Synth Pad",
	        "Synth Effects",
	        "Ethnic",
	        "Percussive",
	        "Sound Effects"
        };

        /// <summary>
        /// Room for 32 tracks, but the constructor, SetInitialValues and every channel accessor use
        /// only indices 0 to 15. Elements that no constructor fills stay null.
        /// </summary>
        public Track[] track = new Track[32];
        /// <summary>
        /// The constructor casts the first byte of each track record to this type, so 0 is PLAY, 1
        /// MUTE and 2 SOLO.
        /// </summary>
        public enum PlayStatus { PLAY, MUTE, SOLO };

        /// <summary>
        /// Song-wide reverb and chorus: effect type and send level.
        /// </summary>
        public class Effect
        {
            /// <summary>
            /// Each setting fits a single byte, so it holds 0 to 255 with no range check.
            /// </summary>
            public byte reverbType, reverbVolume, chorusType, chorusVolume;
        }

        /// <summary>
        /// Each audible setting keeps an original value from the file next to a user offset. The
        /// public properties add the two on read, and on write they store only the difference, so
        /// the original stays intact while the offset changes. PrgCh and Bank work differently:
        /// they switch wholesale to the user's choice once ChangedInstrument is set.
        /// </summary>
        public class Track
        {
            /// <summary>
            /// False when the record's program byte is 0xFF. The channel getters then return their
            /// "nothing" value instead of reading the track.
            /// </summary>
            public bool InUse;
            public PlayStatus MuteSolo;
            /// <summary>
            /// Read as a signed 16-bit value, so negative shifts survive. It is stored as read,
            /// with no range check.
            /// </summary>
            public int Transpose;
            /// <summary>
            /// Code into InsertMidiName. The constructor sets it from the song record, and
            /// SetInitialValues then overwrites it from its inserts array.
            /// </summary>
            public byte Insert;
            /// <summary>
            /// True for any nonzero value in the last byte of the track record. It switches name
            /// lookups to the drum kit table.
            /// </summary>
            public bool IsDrumTrack;

            //object state after user modification
            public bool ChangedInstrument;
            /// <summary>
            /// User-chosen program, kept to 0–127 by the constructor's 0x7F mask. PrgCh returns it
            /// only while ChangedInstrument is set.
            /// </summary>
            public byte ModPrgCh;
            public byte ModBank;
            /// <summary>
            /// The four mix offsets are read as signed 16-bit little-endian values. Each is added
            /// to the matching Orig value, or stands alone over a fixed base when that original is
            /// 255.
            /// </summary>
            public int OffVolume;
            public int OffPan;
            public int OffReverb;
            public int OffChorus;

            /// <summary>
            /// Velocity code used as a direct index into VelocityStr. It arrives as a raw byte, so
            /// values outside 0 to 7 can occur.
            /// </summary>
            public byte Velocity;
            /// <summary>
            /// Envelope and filter offsets. Attack, Release, CutOff, Resonance and Decay add them
            /// to their Orig values, while OffSustain is added to a fixed 64.
            /// </summary>
            public int OffAttack;
            public int OffRelease; 
            public int Off_CutOff;
            public int OffResonance;
            public int OffDecay;
            public int OffSustain;

            //initial state of Midi1 file SYX file
            //a value of 255 means do not use
            public byte OrigPrgCh;
            /// <summary>
            /// Bank from the initial-state buffer. When this is 255, Bank falls back to 0 unless
            /// the user has chosen an instrument.
            /// </summary>
            public byte OrigBank;
            public int OrigVolume;
            public int OrigPan;
            public int OrigReverb;
            public int OrigChorus;

            public int OrigAttack;
            /// <summary>
            /// SetInitialValues fills OrigCutOff, OrigDecay, OrigResonance and OrigRelease from
            /// bytes 15, 17, 16 and 14 of each track record.
            /// </summary>
            public int OrigRelease;
            public int OrigCutOff;
            public int OrigResonance;
            public int OrigDecay;

            //final state
            //add modified offsets to initial original values
            //if initial value is 255 then only the offset is used

            public int Volume
            {
                // With a file volume present, the result is original plus offset: OrigVolume 100
                // and OffVolume -10 read as 90. When OrigVolume is 255, the base is 0 and the
                // offset alone is the volume.
                get
                {
                    if (hasVolume)
                    {
                        return OrigVolume + OffVolume;
                    }
                    else
                    {
                        return OffVolume;
                    }
                }
                // Inverse of the getter: writing 90 against OrigVolume 100 stores OffVolume -10,
                // so reading back returns exactly the value written. No clamping happens here.
                set
                {
                    if (hasVolume)
                    {
                        OffVolume = value - OrigVolume;
                    }
                    else
                    {
                        OffVolume = value;
                    }
                }
            }
            public int Pan
            {
                // Without a file pan the base is 64, the centre, instead of the 0 that Volume
                // uses. With OrigPan 255, OffPan -10 reads as 54.
                get
                {
                    if (hasPan)
                    {
                        return OrigPan + OffPan;
                    }
                    else
                    {
                        return 64 + OffPan;
                    }
                }
                // Mirrors the getter, so writing 64 when the file gave no pan stores an offset of
                // 0.
                set
                {
                    if (hasPan)
                    {
                        OffPan = value - OrigPan;
                    }
                    else
                    {
                        OffPan = value - 64;
                    }
                }
            }
            public int Reverb
            {
                // Same scheme as Volume: OrigReverb 40 with OffReverb 8 reads as 48. With
                // OrigReverb 255, only OffReverb counts.
                get
                {
                    if (hasReverb)
                    {
                        return OrigReverb + OffReverb;
                    }
                    else
                    {
                        return OffReverb;
                    }
                }
                set
                {
                    if (hasReverb)
                    {
                        OffReverb = value - OrigReverb;
                    }
                    else
                    {
                        OffReverb = value;
                    }
                }
            }
            public int Chorus
            {
                // Chorus follows the Volume rule, using 0 as the base when OrigChorus is 255.
                get
                {
                    if (hasChorus)
                    {
                        return OrigChorus + OffChorus;
                    }
                    else
                    {
                        return OffChorus;
                    }
                }
                set
                {
                    if (hasChorus)
                    {
                        OffChorus = value - OrigChorus;
                    }
                    else
                    {
                        OffChorus = value;
                    }
                }
            }

            /// <summary>
            /// There is no 255 check here, so a 255 in the file is summed like any other value.
            /// Setting one of these envelope and filter values stores its offset.
            /// </summary>
            public int Attack
            {
                get
                {
                    // For example, OrigAttack 64 with OffAttack 0 reads as 64, which
                    // IsSoundModified treats as unchanged.
                    return (OrigAttack + OffAttack);
                }
                set
                {
                    // Writing 70 against OrigAttack 64 stores an offset of 6.
                    OffAttack = value - OrigAttack;
                }
            }

            public int Release
            {
                get
                {
                    return (OrigRelease + OffRelease);
                }
                set
                {
                    OffRelease = value - OrigRelease;
                }
            }

            public int CutOff
            {
                get
                {
                    // The offset lives in the field named Off_CutOff; OrigCutOff 60 with
                    // Off_CutOff 10 reads as 70.
                    return (OrigCutOff + Off_CutOff);
                }
                set
                {
                    Off_CutOff = value - OrigCutOff;
                }
            }

            public int Resonance
            {
                get
                {
                    return (OrigResonance + OffResonance);
                }
                set
                {
                    OffResonance = value - OrigResonance;
                }
            }
            public int Decay
            {
                get
                {
                    // OrigDecay comes from byte 17 of the initial-state record.
                    return (OrigDecay + OffDecay);
                }
                set
                {
                    OffDecay = value - OrigDecay;
                }
            }
            /// <summary>
            /// The file gives no sustain, so the base is the centre value 64.
            /// </summary>
            public int Sustain
            {
                get
                {
                    // OffSustain 0 reads as 64, and writing 80 stores 16.
                    return (64 + OffSustain);
                }
                set
                {
                    OffSustain = value - 64;
                }
            }

            /// <summary>
            /// True when any envelope or filter value is away from 64, the centre value.
            /// </summary>
            public bool IsSoundModified
            {
                get
                {
                    // The test looks at the summed values, not at the offsets. A nonzero offset
                    // that brings its original to 64 still counts as unmodified; for example,
                    // OrigCutOff 60 with Off_CutOff 4 reads as 64.
                    return Attack != 64 || Decay != 64 || Sustain != 64 || Release != 64 || CutOff != 64 || Resonance != 64;
                }
            }

            public byte PrgCh
            {
                get
                {
                    // ChangedInstrument is shared with Bank, so once either setter runs, both
                    // PrgCh and Bank return their Mod values. Set program and bank together, or a
                    // new bank will be paired with whatever ModPrgCh already holds.
                    if (ChangedInstrument)
                    {
                        //user has chosen new instrument
                        return ModPrgCh;
                    }
                    else if (!hasPrgCh)
                    {
                        // Program 0 is also the first program in GsNames, so an absent program
                        // resolves to that instrument in the lookups.
                        return 0; //otherwise a Piano
                    }
                    //default is the file instrument
                    return OrigPrgCh;
                }
                set
                {
                    // Only ModPrgCh changes. OrigPrgCh is kept, but it stays hidden while the flag
                    // is set.
                    ModPrgCh = value;
                    ChangedInstrument = true;
                }
            } //user can select instrument from list
            public byte Bank
            {
                get
                {
                    if (ChangedInstrument)
                    {
                        //user has chosen new instrument
                        return ModBank;
                    }
                    else if (!hasBank)
                    {
                        return 0; //we can't use 255 so set to 0 which is GS Bank
                    }
                    //default is the file instrument
                    return OrigBank;
                }
                set
                {
                    // Like the PrgCh setter, this sets the shared ChangedInstrument flag, so PrgCh
                    // also starts returning ModPrgCh.
                    ModBank = value;
                    ChangedInstrument = true;
                }
            } //such as Stereo, Regular, Mega for GS instruments

            public bool hasPrgCh
            {
                get
                {
                    // Masking with 0xFF and comparing to 0xFF makes 255 the only "absent" value.
                    // Any other byte, including 0, counts as present.
                    return (((OrigPrgCh & 0xFF) == 0xFF) ? false : true);
                }
            }
            public bool hasBank
            {
                get
                {
                    return (((OrigBank & 0xFF) == 0xFF) ? false : true);
                }
            }
            public bool hasVolume
            {
                get
                {
                    // OrigVolume is an int, so the mask looks only at its low byte.
                    // SetInitialValues fills it from a single byte, so in practice this tests for
                    // exactly 255; the same holds for pan, reverb and chorus below.
                    return (((OrigVolume & 0xFF) == 0xFF) ? false : true);
                }
            }
            public bool hasPan
            {
                get
                {
                    return (((OrigPan & 0xFF) == 0xFF) ? false : true);
                }
            }
            public bool hasReverb
            {
                get
                {
                    return (((OrigReverb & 0xFF) == 0xFF) ? false : true);
                }
            }
            public bool hasChorus
            {
                get
                {
                    return (((OrigChorus & 0xFF) == 0xFF) ? false : true);
                }
            }
        }


        /// <summary>
        /// Leaves every track element null and every text field null. The track elements must be
        /// filled before any channel getter is called.
        /// </summary>
        public MidiEditor()
        {
        }

        //object storement
        public MidiEditor(byte[] dB)
        {
            // Each text field is a fixed 32-byte slot that may end early at a zero byte. Title
            // covers bytes 122–153 and Autore 154–185.
            Title = Byte2String(dB, 122, 32);
            Autore = Byte2String(dB, 154, 32);
            // Interprete and Genere occupy bytes 218–249 and 250–281.
            Interprete = Byte2String(dB, 218, 32);
            Genere = Byte2String(dB, 250, 32);
            // Key and tempo come directly before the track records, each as two bytes, low byte
            // first.
            key = BytePtr2Int(dB, 282);
            bpm = BytePtr2Int(dB, 284);   //beats per minute

            // Sixteen 18-byte track records follow from byte 286. The last one ends at byte 573,
            // so dB must hold at least 574 bytes.
            for (int a = 0; a < 16; a++)
            {
                // For example, track 2 starts at 18 * 2 + 286 = 322.
                int offset_b = (18 * a) + 286;
                track[a] = new Track();
                // Byte 0 of the record is the play state. A value above 2 casts to an unnamed
                // PlayStatus without error.
                track[a].MuteSolo = (PlayStatus)dB[offset_b];
                // Bit 7 of the program and bank bytes is a flag, not part of the number, so
                // masking with 0x7F keeps 0 to 127; 0x85 gives program 5.
                track[a].ModPrgCh = (byte)(dB[offset_b + 1] & 0x7F);
                track[a].ModBank = (byte)(dB[offset_b + 2] & 0x7F);
                
                // A program byte of exactly 0xFF marks the channel unused. Because 0xFF also has
                // bit 7 set, the next line marks such a track changed as well.
                track[a].InUse = !(dB[offset_b + 1] == 0xFF);
                // The instrument counts as user-chosen when bit 7 is set on either the program
                // byte or the bank byte. PrgCh and Bank then return the masked Mod values instead
                // of the file's values.
                track[a].ChangedInstrument = ((dB[offset_b + 1] >= 0x80) || !(dB[offset_b + 2] < 0x80));

                // Bytes 4–11 hold four signed 16-bit offsets in the order volume, pan, reverb,
                // chorus; byte 3 is not read.
                track[a].OffVolume = BytePtr2Int(dB, offset_b + 4);
                track[a].OffPan = BytePtr2Int(dB, offset_b + 6);
                track[a].OffReverb = BytePtr2Int(dB, offset_b + 8);
                track[a].OffChorus = BytePtr2Int(dB, offset_b + 10);
                
                // Byte 12 is the velocity code and bytes 14–15 the signed transpose; byte 13 is
                // not read.
                track[a].Velocity = dB[offset_b + 12];
                track[a].Transpose = BytePtr2Int(dB, offset_b + 14);
                // Byte 16 is the insert code, which SetInitialValues later replaces. Byte 17 flags
                // a drum track when it is nonzero.
                track[a].Insert = dB[offset_b + 16];
                track[a].IsDrumTrack = !(dB[offset_b + 17] == 0x0);

                track[a].Off_CutOff = BytePtr2Int(dB, offset_b + 10);
                track[a].OffDecay = BytePtr2Int(dB, offset_b + 10);
                track[a].OffResonance = BytePtr2Int(dB, offset_b + 10);
                track[a].OffRelease = BytePtr2Int(dB, offset_b + 10);

            }
        }

        /// <summary>
        /// Fills each track's original values from sixteen 22-byte records in buffer, and its
        /// insert code from inserts[a]. It dereferences track[a], so the byte-array constructor
        /// must have run first. Record 15 reads up to offset 347, so buffer needs at least 348
        /// bytes, and inserts needs at least 16 entries.
        /// </summary>
        public void SetInitialValues(byte[] buffer, byte[] inserts)
        {
            for (int a = 0; a < 16; a++)
            {
                int offset_b = 22 * a;
                // Within a record, byte 5 is the program and byte 4 the bank. A 255 in either
                // makes hasPrgCh or hasBank false.
                track[a].OrigPrgCh = buffer[offset_b + 5];
                track[a].OrigBank = buffer[offset_b + 4];

                // Bytes 2 and 3 are volume and pan, byte 7 is reverb and byte 6 chorus. A 255 in
                // any of them switches the matching property to its fallback base.
                track[a].OrigVolume = buffer[offset_b + 2];//0xff
                track[a].OrigPan = buffer[offset_b + 3];   //0xff
                track[a].OrigReverb = buffer[offset_b + 7];
                track[a].OrigChorus = buffer[offset_b + 6];

                // Bytes 14 to 17 give release, cut-off, resonance and decay. Their properties add
                // offsets to them without a 255 check.
                track[a].OrigCutOff = buffer[offset_b + 15];
                track[a].OrigDecay = buffer[offset_b + 17];
                track[a].OrigResonance = buffer[offset_b + 16];
                track[a].OrigRelease = buffer[offset_b + 14];

                // Replaces the insert code the constructor read from byte 16 of the song record.
                track[a].Insert = inserts[a];
            }
        }


        /// <summary>
        /// Counts bytes until len is reached or a zero byte appears, then maps each byte to the
        /// char with the same code. Bytes 128–255 therefore become Latin-1 characters, and no text
        /// encoding is applied. A slot with no zero byte yields all len characters, and a leading
        /// zero yields an empty string.
        /// </summary>
        private string Byte2String(byte[] b, int offset, int len)
        {
            int a;
            int strLen = 0;
            for (; strLen < len && b[strLen + offset] > 0; strLen++) ;
            char[] c = new char[strLen];
            for (a = 0; a < strLen && b[a + offset] > 0; a++)
            {
                c[a] = (char)b[a + offset];
            }

            string s = new string(c);
            return s;
        }
        /// <summary>
        /// Writes exactly len bytes: the first characters of s, each cut to its low 8 bits, then
        /// zero padding. A longer string is truncated, leaving a full slot with no terminating
        /// zero, which Byte2String reads back as len characters.
        /// </summary>
        private void String2Byte(ref byte[] b, int offset, int len, string s)
        {
            for (int a = 0; a < len; a++)
            {
                b[a + offset] = ((a < s.Length) ? (byte)s[a] : (byte)0);
            }
        }
        /// <summary>
        /// Reads a little-endian 16-bit two's-complement value and sign-extends it. Bytes 0xF6,
        /// 0xFF combine to 0xFFF6; the high byte is at least 128, so 0xFFFF0000 is ORed in and the
        /// result is -10. Bytes 0x78, 0x00 give 120.
        /// </summary>
        private int BytePtr2Int(byte[] b, int offset)
        {
            uint data = (uint)(b[offset] | (b[offset + 1] << 8));
            if (b[offset + 1] >= 128)
            {
                data |= 0xFFFF0000;
            }
            return (int)data;
        }

        /// <summary>
        /// Returns the position of the first GsNames row whose program and bank both match. Failing
        /// that, it returns the first row with the program alone, and if the program is absent too,
        /// 0. For example, (4, 8) finds the "Detuned El.Piano 1" row, while (4, 7) falls back to
        /// the first program-4 row, "Stage El. Piano". Insert is ignored, so (4, 0) lands on the
        /// plain row ahead of its insert variants.
        /// </summary>
        public static int InstrIndex(int prgCh,int bank)
        {
            int acceptableIndex = -1;
            for (int a = 0; a < GsNames.Length; a++ )
            {
                GS_INSTRUMENT_NAME GNx = GsNames[a];
                if (GNx.PrgCh == prgCh)
                {
                    // Set once, on the first program match, and kept as the fallback while the
                    // loop goes on looking for the bank.
                    if (acceptableIndex == -1)acceptableIndex = a;
                    if (GNx.bank == bank)
                    {
                        return a;
                    }
                }
            }
            if (acceptableIndex >= 0) return acceptableIndex;
            return 0;
        }

        /// <summary>
        /// Makes two passes over GsNames: first an exact match on program, bank and insert, then
        /// program and bank alone. (4, 0, 5) finds "Rhodes Tremolo (i)", while (4, 0, 7) has no
        /// exact row and falls back to "Stage El. Piano". Unlike InstrIndex, there is no
        /// program-only fallback, so (4, 7, 0) gives "Unknown".
        /// </summary>
        private static string InstrName(int prgCh,int bank,int Insert)
        {
            foreach (GS_INSTRUMENT_NAME GNx in GsNames)
            {
                if ((GNx.bank==bank)&&(GNx.PrgCh==prgCh)&&(GNx.Insert==Insert))
                {
                    return GNx.Name;
                }
            }
            // The second pass returns the first row for the program/bank pair. In this table that
            // is always the plain row, because insert variants follow it.
            foreach (GS_INSTRUMENT_NAME GNx in GsNames)
            {
                if ((GNx.bank == bank) && (GNx.PrgCh == prgCh) )
                {
                    return GNx.Name;
                }
            }
            return "Unknown";
        }

        /// <summary>
        /// Returns 0 when no kit matches. That is also the index of the first real kit, so callers
        /// cannot tell a miss from "Standard Rennoro".
        /// </summary>
        public static int DrumIndex(int prgCh,int bank)
        {
            // The first match wins, and since each program/bank pair occurs once in the drum
            // table, row order does not change the result.
            for (int a = 0; a < GSshrtDrumKit.Length; a++ )
            {
                GS_INSTRUMENT_NAME GNx = GSshrtDrumKit[a];
                if ((GNx.bank==bank)&&(GNx.PrgCh==prgCh))
                {
                    return a;
                }
            }
            return 0;
        }

        /// <summary>
        /// Matches on program and bank only and returns "Unknown" on a miss, so unlike DrumIndex a
        /// miss is visible to the caller.
        /// </summary>
        private static string DrumName(int prgCh, int bank)
        {
            foreach (GS_INSTRUMENT_NAME GNx in GSshrtDrumKit)
            {
                if ((GNx.bank == bank) && (GNx.PrgCh == prgCh))
                {
                    return GNx.Name;
                }
            }
            return "Unknown";
        }

        /// <summary>
        /// Returns 0 for an invalid or unused channel as well as for an unmatched kit. It uses the
        /// effective PrgCh and Bank, so a user-chosen instrument overrides the file's values.
        /// IsDrumTrack is not checked here.
        /// </summary>
        public int GetDrumkitIndex(int ch)
        {
            if ((ch >= 0) && (ch < 16) && track[ch].InUse)
            {
                return DrumIndex((int)track[ch].PrgCh, (int)track[ch].Bank);
            }
            return 0;
        }

        /// <summary>
        /// Same guards as GetDrumkitIndex, passing the effective program and bank to InstrIndex.
        /// IsDrumTrack is not checked, so a drum channel still gets a melodic row index.
        /// </summary>
        public int GetInstrumentIndex(int ch)
        {
            if ((ch >= 0) && (ch < 16) && track[ch].InUse)
            {
                return InstrIndex((int)track[ch].PrgCh, (int)track[ch].Bank);
            }
            return 0;
        }

        /// <summary>
        /// An empty string means an invalid or unused channel, while "Unknown" means no matching
        /// row. Drum tracks go through DrumName, which ignores Insert; melodic tracks pass their
        /// Insert, so insert variants get their own names.
        /// </summary>
        public string GetInstrumentName(int ch)
        {
            if ((ch >= 0) && (ch < 16) && track[ch].InUse)
            {
                if (track[ch].IsDrumTrack)
                {
                    return DrumName((int)track[ch].PrgCh, (int)track[ch].Bank);
                }
                return InstrName((int)(track[ch].PrgCh),(int)(track[ch].Bank),(int)(track[ch].Insert));
            }
            return "";
        }

        /// <summary>
        /// The same lookup as above for a program, bank and insert not tied to a channel.
        /// </summary>
        public static string GetInstrumentName(int prgCh, int bank, int insert, bool isDrum)
        {
            return isDrum ? DrumName(prgCh, bank) : InstrName(prgCh, bank, insert);
        }

        /// <summary>
        /// A family is a block of 8 programs (see GetInstrumentFamilyName_16). Its rows lie
        /// together in GsNames, so pos counts from the family's first row.
        /// </summary>
        public static int GetFamilyInstrCount(int family)
        {
            // Integer division puts programs 0–7 in family 0, 8–15 in family 1 and so on; family 4
            // counts every row with a program from 32 to 39.
            return GsNames.Count(g => g.PrgCh / 8 == family);
        }

        public static GS_INSTRUMENT_NAME GetInstrumentByFamilyPos(int family, int pos)
        {
            // Positions count from 0 in GsNames order within the family. Past the end,
            // ElementAtOrDefault returns the default struct, with PrgCh, bank, Insert and the
            // second pair all 0 and a null Name, rather than throwing.
            return GsNames.Where(g => g.PrgCh / 8 == family).ElementAtOrDefault(pos);
        }


        /// <summary>
        /// Returns -1 for an invalid or unused channel and 0 for any drum track. Otherwise it
        /// passes the effective program and bank to ExtractInterface.getFamilyFromPrgChg, whose
        /// numbering is defined there.
        /// </summary>
        public int GetInstrumentFamily_6(int ch)
        {
            if ((ch >= 0) && (ch < 16) && track[ch].InUse)
            {
                if (track[ch].IsDrumTrack)
                {
                    return 0;
                }
                return Rennoro.ExtractInterface.getFamilyFromPrgChg(track[ch].PrgCh, track[ch].Bank);
            }
            return -1;
        }


        public static string GetInstrumentFamilyName_16(int prgCh, int bank)
        {
            // bank is not used; the family comes from program / 8 alone, so program 81 gives 10,
            // "Synth Lead". Programs from 128 up and from -8 down give an empty string, while -1
            // to -7 truncate toward zero and give "Piano".
            int ifam = prgCh / 8;
            if ((ifam >= 0) && (ifam < GSInstrFamilies.Length))
            {
                return GSInstrFamilies[ifam];
            }
            return "";
        }

        public string GetVelocityName(int ch)
        {
            // Indexes VelocityStr without a range check, so only velocity codes 0 to 7 are valid
            // on an in-use channel.
            if ((ch >= 0) && (ch < 16) && track[ch].InUse)
            {
                return VelocityStr[track[ch].Velocity];
            }
            return "";
        }

        public string GetInsertName(int ch)
        {
            // Indexes InsertMidiName without a range check, so valid insert codes are 0 to 16. The
            // code here is the one SetInitialValues stored.
            if ((ch >= 0) && (ch < 16) && track[ch].InUse)
            {
                return InsertMidiName[track[ch].Insert];
            }
            return "";
        }

        public static string GetEffectChorusName(int index)
        {
            // Accepts 1 through Length - 1 only; index 0 and any out-of-range index give an empty
            // string.
            if ((index > 0) && (index < EffectChorusName.Length))
            {
                return EffectChorusName[index];
            }
            return "";
        }

        public static string GetEffectReverbName(int index)
        {
            // Same window as the chorus lookup: 1 to 7 return a reverb name, anything else an
            // empty string.
            if ((index > 0) && (index < EffectReverbName.Length))
            {
                return EffectReverbName[index];
            }
            return "";
        }



    }
}
