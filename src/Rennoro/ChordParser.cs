/*
 * Parses a chord symbol such as "Amin7/G", or one starting with an Italian note name, into a root
 * index, a bass index and an index into a table of 48 chord shapes, plus a normalized spelling
 * ("Am7/G"). parseChord strips spaces, maps a leading Italian name to a letter, splits off a slash
 * bass and reads the root. It then consumes the rest token by token, and each token sets or alters
 * slots of a 13-slot degree array through the string overload of setChordNote.
 * getChordIdxFromNotes matches the finished array exactly against chordText, and
 * setChordStructValues builds the result from that match, falling back to the original text when
 * nothing matches.
 */
using System;

namespace Rennoro
{
    /// <summary>
    /// The only state is the static chordText table; parseChord keeps all its working values in
    /// locals, so one instance can parse any number of strings.
    /// </summary>
    class ChordParser
    {
        /// <summary>
        /// Size of chordText; the array creation there uses this count, and C# rejects an
        /// initializer whose element count differs, so adding an entry means raising this value.
        /// </summary>
        public const int CHORD_TEXT_COUNT = 48;
        /// <summary>
        /// Slots per degree array: slot n-1 holds degree n for degrees 1 to 13, which is the
        /// mapping setChordNote and getChordNote apply.
        /// </summary>
        public const int CHORD_TEXT_NOTES = 13;

        /// <summary>
        /// Pairs the suffix that setChordStructValues appends after the root with the 13-slot
        /// degree pattern that identifies it.
        /// </summary>
        public struct ChordText
        {
            public String chordName;
            public short[] chordNotes;

            public ChordText(String name, short[] notes)
            {
                chordName = name;
                chordNotes = notes;
            }
        }

        /// <summary>
        /// Per-degree states stored in the slots: NONE means the degree is absent, the others say
        /// how it is altered; table and parser compare these values exactly.
        /// </summary>
        public const short NONE = 0;
        public const short NATURAL = 1;
        public const short SHARP = 2;
        public const short FLAT = 3;

        /// <summary>
        /// A match in the remaining chord text: location is its start or -1 when absent, and length
        /// is how many characters parseChord consumes when the match sits at position 0.
        /// </summary>
        private struct Range
        {
            public int location;
            public int length;

            public void setRange(int loc, int len)
            {
                location = loc;
                length = len;
            }
        }



        /// <summary>
        /// Lookup table of suffixes and degree patterns. getChordIdxFromNotes returns the first
        /// exact match, so an entry identical to an earlier one would never be returned. The parser
        /// must rebuild a pattern exactly: "dim7" is stored with degree 6 NATURAL and no degree 7,
        /// which is what the dim and flat commands on degree 7 produce.
        /// </summary>
        public static ChordText[] chordText = new ChordText[CHORD_TEXT_COUNT] {new ChordText("", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //0
            new ChordText("m", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //1
            new ChordText("5", new short[] 
            {NATURAL, NONE, NONE, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //2
            new ChordText("(b5)", new short[] 
            {NATURAL, NONE, NATURAL, NONE, FLAT, NONE, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //3
            new ChordText("7" , new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, FLAT, NONE, NONE, NONE, NONE, NONE, NONE}),  //4
            new ChordText("M7", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE}),  //5
            new ChordText("m7", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, FLAT, NONE, NONE, NONE, NONE, NONE, NONE}),  //6
            new ChordText("mM7", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE}),  //7
            new ChordText("7(b5)", new short[] 
            {NATURAL, NONE, NATURAL, NONE, FLAT, NONE, FLAT, NONE, NONE, NONE, NONE, NONE, NONE}),  //8
            new ChordText("m7(b5)", new short[] 
            {NATURAL, NONE, FLAT, NONE, FLAT, NONE, FLAT, NONE, NONE, NONE, NONE, NONE, NONE}),  //9
            new ChordText("M7(b5)", new short[] 
            {NATURAL, NONE, NATURAL, NONE, FLAT, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE}),  //10
            new ChordText("mM7(b5)", new short[] 
            {NATURAL, NONE, FLAT, NONE, FLAT, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE}),  //11
            new ChordText("7aug", new short[] 
            {NATURAL, NONE, NATURAL, NONE, SHARP, NONE, FLAT, NONE, NONE, NONE, NONE, NONE, NONE}),  //12
            new ChordText("m7aug", new short[] 
            {NATURAL, NONE, FLAT, NONE, SHARP, NONE, FLAT, NONE, NONE, NONE, NONE, NONE, NONE}),  //13
            new ChordText("M7aug", new short[] 
            {NATURAL, NONE, NATURAL, NONE, SHARP, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE}),  //14
            new ChordText("dim7", new short[] 
            {NATURAL, NONE, FLAT, NONE, FLAT, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //15
            new ChordText("7sus4", new short[] 
            {NATURAL, NONE, NONE, NATURAL, NATURAL, NONE, FLAT, NONE, NONE, NONE, NONE, NONE, NONE}),  //16
            new ChordText("2", new short[] 
            {NATURAL, NATURAL, NATURAL, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //17
            new ChordText("sus2", new short[] 
            {NATURAL, NATURAL, NONE, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //18
            new ChordText("sus4", new short[] 
            {NATURAL, NONE, NONE, NATURAL, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //19
            new ChordText("6", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //20
            new ChordText("6/9", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NATURAL, NONE, NONE, NATURAL, NONE, NONE, NONE, NONE}),  //21
            new ChordText("m6", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //22
            new ChordText("m6/9", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NATURAL, NONE, NONE, NATURAL, NONE, NONE, NONE, NONE}),  //23 
            new ChordText("9", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, FLAT, NONE, NATURAL, NONE, NONE, NONE, NONE}),  //24
            new ChordText("7(b9)", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, FLAT, NONE, FLAT, NONE, NONE, NONE, NONE}),  //25
            new ChordText("7(#9)", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, FLAT, NONE, SHARP, NONE, NONE, NONE, NONE}),  //26
            new ChordText("m9", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, FLAT, NONE, NATURAL, NONE, NONE, NONE, NONE}),  //27
            new ChordText("m7(b9)", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, FLAT, NONE, FLAT, NONE, NONE, NONE, NONE}),  //28
            new ChordText("m7(#9)", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, FLAT, NONE, SHARP, NONE, NONE, NONE, NONE}),  //29
            new ChordText("M9", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NONE, NONE, NONE}),  //30
            new ChordText("M7(b9)", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, FLAT, NONE, NONE, NONE, NONE}),  //31
            new ChordText("M7(#9)", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, SHARP, NONE, NONE, NONE, NONE}),  //32
            new ChordText("add9", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NONE, NONE, NATURAL, NONE, NONE, NONE, NONE}),  //33
            new ChordText("madd9", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, NONE, NONE, NATURAL, NONE, NONE, NONE, NONE}),  //34
            new ChordText("9sus4", new short[] 
            {NATURAL, NONE, NONE, NATURAL, NATURAL, NONE, FLAT, NONE, NATURAL, NONE, NONE, NONE, NONE}),  //35
            new ChordText("11", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, FLAT, NONE, NONE, NONE, NATURAL, NONE, NONE}),  //36               
            new ChordText("m11", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, FLAT, NONE, NONE, NONE, NATURAL, NONE, NONE}),  //37
            new ChordText("M11", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NONE, NONE, NATURAL, NONE, NONE}),  //38
            new ChordText("add11", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NATURAL, NONE, NONE}),  //39
            new ChordText("madd11", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NATURAL, NONE,NONE}),  //40
            new ChordText("13", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, FLAT, NONE, NONE, NONE, NONE, NONE,NATURAL}),  //41
            new ChordText("m13", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, FLAT, NONE, NONE, NONE, NONE, NONE,NATURAL}),  //42
            new ChordText("M13", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE,NATURAL}),  //43
            new ChordText("add13", new short[] 
            {NATURAL, NONE, NATURAL, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE, NATURAL}),  //44
            new ChordText("madd13", new short[] 
            {NATURAL, NONE, FLAT, NONE, NATURAL, NONE, NONE, NONE, NONE, NONE, NONE, NONE,NATURAL}),  //45
            new ChordText("aug", new short[] 
            {NATURAL, NONE, NATURAL, NONE, SHARP, NONE, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //46
            new ChordText("dim", new short[] 
            {NATURAL, NONE, FLAT, NONE, FLAT, NONE, NONE, NONE, NONE, NONE, NONE, NONE, NONE}),  //47
        };

        /// <summary>
        /// Removes only the space character, building a new string; e.g. "A m 7" becomes "Am7",
        /// while tabs and other whitespace are kept.
        /// </summary>
        private String trimSpaces(string chordStr)
        {
            String tmpStr = "";
            for(int lnc=0; lnc<chordStr.Length; lnc++)
            {
                char chr = chordStr[lnc];
                if(!chr.Equals(' '))
                {
                    tmpStr += chr;
                }
            }

            return tmpStr;
        }

        /// <summary>
        /// Sets the degree numbered from 1 to value; positions outside 1..13 are ignored silently,
        /// so callers need no bounds checks.
        /// </summary>
        private void setChordNote(short[] notes, int notePos, short value)
        {
            if((notePos>0)&&(notePos<=CHORD_TEXT_NOTES))
            {
                notes[notePos-1] = value;
            }
        }

        /// <summary>
        /// Returns NONE for out-of-range positions, which reads the same as an absent degree.
        /// </summary>
        private short getChordNote(short[] notes, int notePos)
        {
            if((notePos>0)&&(notePos<=CHORD_TEXT_NOTES))
            {
                return notes[notePos-1];
            }
            return NONE;
        }

        /// <summary>
        /// Accepts only an uppercase A to G at position 0, with an optional 'b' or '#' right after;
        /// the length of 1 or 2 is how much parseChord takes as the root. A 'b' here is always read
        /// as an accidental, so "Bb7" yields root "Bb"; a lowercase first letter yields -1.
        /// </summary>
        private Range searchForRoot(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);
            if(chordStr.Length>0)
            {
                char chr = chordStr[0];
                if(chr.Equals('A') || chr.Equals('B') || chr.Equals('C') || chr.Equals('D') || chr.Equals('E') || chr.Equals('F') || chr.Equals('G'))
                {
                    range.setRange(0, 1);
                    if(chordStr.Length>1)
                    {
                        chr = chordStr[1];
                        if(chr.Equals('b') || chr.Equals('#'))
                        {
                            range.setRange(0, 2);
                        }
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// "maj" and "mj" ignore case and are preferred, while the single "M" fallback is
        /// case-sensitive, so a lowercase "m" stays free for minor.
        /// </summary>
        private Range searchForMajor(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("maj", StringComparison.CurrentCultureIgnoreCase);
            if(loc>=0)
            {
                range.setRange(loc, 3);
            }
            else
            {
                loc = chordStr.IndexOf("mj", StringComparison.CurrentCultureIgnoreCase);
                if(loc>=0)
                {
                    range.setRange(loc, 2);
                }
                else
                {
                    loc = chordStr.IndexOf("M", StringComparison.CurrentCulture);
                    if (loc >= 0)
                    {
                        range.setRange(loc, 1);
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// Only "min" ignores case; "mi" and "m" must be lowercase. E.g. "Cmi7" consumes "mi" and
        /// then reads 7.
        /// </summary>
        private Range searchForMinor(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("min", StringComparison.CurrentCultureIgnoreCase);
            if(loc>=0)
            {
                range.setRange(loc, 3);
            }
            else
            {
                loc = chordStr.IndexOf("mi", StringComparison.CurrentCulture);
                if (loc >= 0)
                {
                    range.setRange(loc, 2);
                }
                else
                {
                    loc = chordStr.IndexOf("m", StringComparison.CurrentCulture);
                    if (loc >= 0)
                    {
                        range.setRange(loc, 1);
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// '#' is preferred, '+' is the fallback; e.g. the '+' of "C+" becomes a pending sharp that
        /// raises degree 5 when the string ends.
        /// </summary>
        private Range searchForSharp(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("#", StringComparison.CurrentCulture);
            if(loc>=0)
            {
                range.setRange(loc, 1);
            }
            else
            {
                loc = chordStr.IndexOf("+", StringComparison.CurrentCulture);
                if(loc>=0)
                {
                    range.setRange(loc, 1);
                }
            }
            return range;
        }

        /// <summary>
        /// Only a lowercase 'b' counts as a flat, with '-' as the fallback; a root accidental such
        /// as the b of "Eb" is consumed by searchForRoot before this runs.
        /// </summary>
        private Range searchForFlat(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("b", StringComparison.CurrentCulture);
            if(loc>=0)
            {
                range.setRange(loc, 1);
            }
            else
            {
                loc = chordStr.IndexOf("-", StringComparison.CurrentCulture);
                if (loc >= 0)
                {
                    range.setRange(loc, 1);
                }
            }

            return range;
        }

        /// <summary>
        /// Case-insensitive, three characters; parseChord applies the suspension as soon as the
        /// token is found at position 0.
        /// </summary>
        private Range searchForSus(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("sus", StringComparison.CurrentCultureIgnoreCase);
            if(loc>=0)
            {
                range.setRange(loc, 3);
            }

            return range;
        }

        /// <summary>
        /// Case-insensitive, three characters; parseChord raises degree 5 as soon as the token is
        /// found at position 0.
        /// </summary>
        private Range searchForAug(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("aug", StringComparison.CurrentCultureIgnoreCase);
            if(loc>=0)
            {
                range.setRange(loc, 3);
            }

            return range;
        }

        /// <summary>
        /// Case-insensitive, three characters; parseChord flattens degrees 3 and 5 as soon as the
        /// token is found at position 0.
        /// </summary>
        private Range searchForDim(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("dim", StringComparison.CurrentCultureIgnoreCase);
            if(loc>=0)
            {
                range.setRange(loc, 3);
            }

            return range;
        }

        /// <summary>
        /// Case-insensitive, three characters; the token itself changes no degree and only shapes
        /// how the next number is applied.
        /// </summary>
        private Range searchForAdd(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("add", StringComparison.CurrentCultureIgnoreCase);
            if(loc>=0)
            {
                range.setRange(loc, 3);
            }

            return range;
        }

        /// <summary>
        /// Matches "no" in any case; the following number names the degree to clear, e.g. "no5"
        /// clears degree 5.
        /// </summary>
        private Range searchForNo(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("no", StringComparison.CurrentCultureIgnoreCase);
            if(loc>=0)
            {
                range.setRange(loc, 2);
            }

            return range;
        }

        /// <summary>
        /// Tries the single digits 7, 2, 4, 5, 6 and 9, then "11" and "13", returning the first
        /// found, so 0, 1, 3 and 8 alone are never recognized. parseChord passes at most two
        /// characters: "11" contains none of the single digits and gets the two-digit match, and
        /// "13" is found only because 3 is not in the single-digit list.
        /// </summary>
        private Range searchNumber(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("7", StringComparison.CurrentCulture);
            if(loc>=0)
            {
                range.setRange(loc, 1);
            }
            else
            {
                loc = chordStr.IndexOf("2", StringComparison.CurrentCulture);
                if(loc>=0)
                {
                    range.setRange(loc, 1);
                }
                else
                {
                    loc = chordStr.IndexOf("4", StringComparison.CurrentCulture);
                    if(loc>=0)
                    {
                        range.setRange(loc, 1);
                    }
                    else
                    {
                        loc = chordStr.IndexOf("5", StringComparison.CurrentCulture);
                        if(loc>=0)
                        {
                            range.setRange(loc, 1);
                        }
                        else
                        {
                            loc = chordStr.IndexOf("6", StringComparison.CurrentCulture);
                            if(loc>=0)
                            {
                                range.setRange(loc, 1);
                            }
                            else
                            {
                                loc = chordStr.IndexOf("9", StringComparison.CurrentCulture);
                                if(loc>=0)
                                {
                                    range.setRange(loc, 1);
                                }
                                else
                                {
                                    loc = chordStr.IndexOf("11", StringComparison.CurrentCulture);
                                    if(loc>=0)
                                    {
                                        range.setRange(loc, 2);
                                    }
                                    else
                                    {
                                        loc = chordStr.IndexOf("13", StringComparison.CurrentCulture);
                                        if(loc>=0)
                                        {
                                            range.setRange(loc, 2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// Recognizes "/", "_", "(" and ")" in that order of precedence; a bass slash has already
        /// been removed by parseChord, so a slash reaching here is one like that of "6/9".
        /// </summary>
        private Range searchForSeparator(String chordStr)
        {
            Range range = new Range();
            range.setRange(-1, 0);

            int loc = chordStr.IndexOf("/", StringComparison.CurrentCulture);
            if(loc>=0)
            {
                range.setRange(loc, 1);
            }
            else
            {
                loc = chordStr.IndexOf("_", StringComparison.CurrentCulture);
                if (loc >= 0)
                {
                    range.setRange(loc, 1);
                }
                else
                {
                    loc = chordStr.IndexOf("(",StringComparison.CurrentCulture);
                    if (loc >= 0)
                    {
                        range.setRange(loc, 1);
                    }
                    else
                    {
                        loc = chordStr.IndexOf(")",StringComparison.CurrentCulture);
                        if (loc >= 0)
                        {
                            range.setRange(loc, 1);
                        }
                    }
                }
            }
            return range;
        }

        /// <summary>
        /// Applies a degree number together with the command pending before it, or the accidental
        /// right after it: "maj", "min", "flat", "sharp", "sus", "aug", "dim", "add", "no" or
        /// empty. Besides the degree itself it may rewrite related degrees; a null command does
        /// nothing.
        /// </summary>
        private void setChordNote(short[] noteArray, int note, string command)
        {
            if (command == null)
            {
                return;
            }

            // E.g. "no5" clears degree 5 and changes nothing else.
            if (command.Equals("no"))
            {
                setChordNote(noteArray, note, NONE);
                return;
            }

            // The sus token has already set 4 and cleared 3, so "sus2" must undo the 4: "Csus2"
            // ends with degrees 1, 2 and 5, the sus2 entry.
            if (command.Equals("sus") && (note == 2))
            {
                setChordNote(noteArray, 4, NONE);
                setChordNote(noteArray, 3, NONE);
                setChordNote(noteArray, 2, NATURAL);
                return;
            }

            // A 4 without "add" replaces the third, so "C4" ends with degrees 1, 4 and 5, the same
            // pattern as "Csus4".
            if ((note == 4) && (!command.Equals("add")))
            {
                setChordNote(noteArray, 3, NONE);
            }

            // A 7 read as a number is stored NATURAL only after "maj"; every other command either
            // alters other degrees or stores 7 as FLAT.
            if (note == 7)
            {
                if (command.Equals("maj"))
                {
                    setChordNote(noteArray, 7, NATURAL);
                    return;
                }

                // After a pending sharp, the 7 raises degree 5 and returns without touching degree
                // 7.
                if (command.Equals("sharp"))
                {
                    setChordNote(noteArray, 5, SHARP);
                    return;
                }

                // Reached when a 'b' or '-' follows a 7 with no digit after it, as in "C7b" or
                // "C7-".
                if (command.Equals("flat"))
                {
                    // A dominant shape (3 NATURAL, 7 FLAT) becomes the dim7 pattern: 3 and 5 FLAT,
                    // 6 NATURAL, no 7. In any other state nothing changes and degree 7 is not set.
                    if ((getChordNote(noteArray, 7) == FLAT) && (getChordNote(noteArray, 3) == NATURAL))
                    {
                        setChordNote(noteArray, 3, FLAT);
                        setChordNote(noteArray, 5, FLAT);
                        setChordNote(noteArray, 6, NATURAL);
                        setChordNote(noteArray, 7, NONE);
                        return;
                    }
                }
                else if (command.Equals("dim"))
                {
                    // As in "Cdim7": the dim token already flattened 3 and 5, and the 7 is stored
                    // as degree 6 NATURAL to match the dim7 entry.
                    setChordNote(noteArray, 6, NATURAL);
                    setChordNote(noteArray, 7, NONE);
                    return;
                }
                else
                {
                    // Covers the empty command and "min", "sus", "aug" and "add"; e.g. "Cm7"
                    // stores 7 FLAT after the minor token flattened 3.
                    setChordNote(noteArray, 7, FLAT);
                    return;
                }
            }
            else
            {
                // Other degrees take the accidental directly, as in "7b5" or "7#9"; any other
                // command stores NATURAL.
                if (command.Equals("sharp"))
                {
                    setChordNote(noteArray, note, SHARP);
                }
                else if (command.Equals("flat"))
                {
                    setChordNote(noteArray, note, FLAT);
                }
                else
                {
                    setChordNote(noteArray, note, NATURAL);
                }

                // A 9, 11 or 13 without "add" implies a seventh when neither 6 nor 7 is set:
                // NATURAL after "maj", FLAT otherwise. "C9" gives 1, 3, 5, b7, 9 (entry 24),
                // "Cadd9" gets no 7 (entry 33), and "C6/9" keeps its 6 and gets no 7 (entry 21).
                if ((note > 7) && (!command.Equals("add")) && (getChordNote(noteArray, 7) == NONE) && (getChordNote(noteArray, 6) == NONE))
                {
                    if(command.Equals("maj"))
                    {
                        setChordNote(noteArray, 7, NATURAL);
                    }
                    else
                    {
                        setChordNote(noteArray, 7, FLAT);
                    }
                }
            }
        }

        //restituisce un indice da 0 a 11 oppure -1 se la chordRoot è null o la stringa non è valida
        private short getKeyIdxFromNoteStr(String chordRoot)
        {
            // Comparison is exact and case-sensitive, and enharmonic spellings share an index:
            // "Db" and "C#" both give 1, "Cb" gives 11 and "B#" gives 0; lowercase letters and
            // double accidentals give -1.
            if (chordRoot != null)
            {
                if (chordRoot.Equals("C") || chordRoot.Equals("B#"))
                {
                    return 0;
                }
                else if (chordRoot.Equals("C#") || chordRoot.Equals("Db"))
                {
                    return 1;
                }
                else if (chordRoot.Equals("D"))
                {
                    return 2;
                }
                else if (chordRoot.Equals("D#") || chordRoot.Equals("Eb"))
                {
                    return 3;
                }
                else if (chordRoot.Equals("E") || chordRoot.Equals("Fb"))
                {
                    return 4;
                }
                else if (chordRoot.Equals("F") || chordRoot.Equals("E#"))
                {
                    return 5;
                }
                else if (chordRoot.Equals("F#") || chordRoot.Equals("Gb"))
                {
                    return 6;
                }
                else if (chordRoot.Equals("G"))
                {
                    return 7;
                }
                else if (chordRoot.Equals("G#") || chordRoot.Equals("Ab"))
                {
                    return 8;
                }
                else if (chordRoot.Equals("A"))
                {
                    return 9;
                }
                else if (chordRoot.Equals("A#") || chordRoot.Equals("Bb"))
                {
                    return 10;
                }
                else if (chordRoot.Equals("B") || chordRoot.Equals("Cb"))
                {
                    return 11;
                }
            }

            return -1;
        }

        /// <summary>
        /// Result of parseChord: chordIdx and rootIdx are both -1 when no table entry or no root
        /// was found, and normalizedText then repeats the input; bassIdx is -1 whenever there is no
        /// usable bass.
        /// </summary>
        public struct ChordStruct
        {
            public short rootIdx; //indice da 0 a 11 che indica la tonica
            public short chordIdx; //indice della sequenza di note che compone il chord
            public short bassIdx;  //indice della nota di basso
            public String normalizedText; //stringa del chord non tradotta e nella forma più semplice e corretta
            public String itaText; //stringa del chord tradotta in forma italiana
        }
        /// <summary>
        /// Every failure, including the null notes passed by parseChord's error paths, takes one of
        /// the two fallback branches, which set all indices to -1 and keep origText.
        /// </summary>
        private void setChordStructValues(ref ChordStruct chordStruct, String root, short[] notes, String bass, String origText)
        {
            int chord = getChordIdxFromNotes(notes);
            if (chord == -1)
            {
                chordStruct.bassIdx = -1;
                chordStruct.rootIdx = -1;
                chordStruct.normalizedText = origText;
                chordStruct.itaText = ExtractInterface.translateITAChord(origText);
                chordStruct.chordIdx = -1;
                return;
            }

            chordStruct.chordIdx = (short)chord;

            // Checked after the lookup, so a null or unknown root also falls back even when the
            // degree pattern matched.
            chordStruct.rootIdx = getKeyIdxFromNoteStr(root);
            if (chordStruct.rootIdx == -1)
            {
                chordStruct.bassIdx = -1;
                chordStruct.rootIdx = -1;
                chordStruct.normalizedText = origText;
                chordStruct.itaText = ExtractInterface.translateITAChord(origText);
                chordStruct.chordIdx = -1;
                return;
            }

            // A missing or unknown bass is not an error: bassIdx stays -1 and no "/bass" is
            // appended, e.g. "C/Gx" normalizes to "C".
            chordStruct.bassIdx = getKeyIdxFromNoteStr(bass);

            // The root keeps the input spelling, so "Db" and "C#" give different text but the same
            // rootIdx; e.g. root "A", entry 6 ("m7") and bass "G" give "Am7/G".
            String name = ChordParser.chordText[chord].chordName;
            chordStruct.normalizedText = root + name;
            chordStruct.itaText = ExtractInterface.translateITAChord(root + name);
            // itaText is recomputed from the full normalized text once the bass is appended.
            if (chordStruct.bassIdx > -1)
            {
                chordStruct.normalizedText += "/" + bass;
                chordStruct.itaText = ExtractInterface.translateITAChord(chordStruct.normalizedText);
            }
        }
        /// <summary>
        /// Replaces a leading Italian note name (DO, RE, MI, FA, SOL, LA, SI, in any case) with its
        /// letter and keeps the rest, e.g. "lam7" becomes "Am7" and "Sol/Si" becomes "G/Si"; text
        /// without such a prefix comes back unchanged.
        /// </summary>
        private string getInternationalChord(string itaChord)
        {
            string[] itaNames = { "DO", "RE", "MI", "FA", "SOL", "LA", "SI" };
            string[] internationalNames = { "C", "D", "E", "F", "G", "A", "B" };
            string internationalChord = itaChord;
            for (int i = 0; i < itaNames.Length; i++)
            {
                string itaNote = itaNames[i];
                int itaNoteLength = itaNote.Length;
                if (itaChord.Length >= itaNoteLength)
                {
                    string noteACausalInt = itaChord.Substring(0, itaNoteLength).ToUpper();
                    // FA needs an exception because chords such as "Fadd9" and "Faug" also begin
                    // with "FA" once uppercased; when the text after the first character starts
                    // with "add" or "aug", the string is left as it is.
                    if (noteACausalInt == itaNote && !(itaNote == "FA" && (itaChord.Substring(1).StartsWith("add", StringComparison.CurrentCultureIgnoreCase) || itaChord.Substring(1).StartsWith("aug", StringComparison.CurrentCultureIgnoreCase))))// found a note
                    {
                        internationalChord = internationalNames[i];
                        if (itaChord.Length > itaNoteLength)
                        {
                            internationalChord += itaChord.Substring(itaNoteLength);
                        }
                        break;
                    }
                }
            }
            return internationalChord;
        }
        /// <summary>
        /// Returns true when everything after the root was consumed as known tokens; the pattern
        /// may still match no entry, so callers must also check chordIdx for -1. Returns false,
        /// with the fallback values, for null or all-space input, a missing root or an unknown
        /// token.
        /// </summary>
        public Boolean parseChord(string chordString, out ChordStruct chordStruct)
        {
            String rootString = null;
            String bassChordString = null;
            chordStruct = new ChordStruct();

            if (chordString == null)
            {
                setChordStructValues(ref chordStruct, null, null, null, "");
                return false;
            }

            String chordStr = trimSpaces(chordString);
            if (chordStr.Length == 0)
            {
                setChordStructValues(ref chordStruct, null, null, null, "");
                return false;
            }
            // Degree array for this call; all slots start as NONE, and tokens only set or clear
            // single degrees.
            short[] notes = new short[CHORD_TEXT_NOTES];
            for (int cnt = 0; cnt < CHORD_TEXT_NOTES; cnt++)
            {
                notes[cnt] = NONE;
            }

            // Converted before the bass search, so an Italian root such as "Re" becomes "D" first;
            // the bass part is converted on its own below.
            chordStr = getInternationalChord(chordStr);

            // The last slash splits off a bass only if the text after it, once converted, starts
            // with A to G. Otherwise, as in "C6/9", or when the slash is the last character, the
            // slash stays in the chord text and is read later as a separator.
            int bassIdx = chordStr.LastIndexOf("/", StringComparison.CurrentCulture);
            if (bassIdx >= 0)
            {
                if (bassIdx + 1 < chordStr.Length)
                {
                    bassChordString = chordStr.Substring(bassIdx + 1);
                    bassChordString = getInternationalChord(bassChordString);
                    char first = bassChordString[0];//first Letter
                    if (first == 'A' || first == 'B' || first == 'C' || first == 'D' || first == 'E' || first == 'F' || first == 'G')
                    {
                        chordStr = chordStr.Substring(0, bassIdx);
                    }
                    else
                    {
                        bassChordString = null;
                    }
                }
            }

            // With the bass gone, the root must sit at position 0; input such as "m7" or "7" fails
            // here.
            Range range = searchForRoot(chordStr);
            if (range.location == -1)
            {
                setChordStructValues(ref chordStruct, null, null, null, chordString);
                return false;
            }

            rootString = chordStr.Substring(range.location, range.length);
            // From here chordStr holds only the quality and extensions, e.g. "min7" for "Amin7".
            chordStr = chordStr.Substring(range.length);

            // Every chord starts as a major triad; tokens then alter it, so "C" with nothing after
            // it matches entry 0.
            setChordNote(notes, 1, NATURAL);
            setChordNote(notes, 3, NATURAL);
            setChordNote(notes, 5, NATURAL);

            // A lone "5" is handled here because the loop would only set degree 5 again and keep
            // the third, giving a plain major triad; clearing the third matches entry 2.
            if (chordStr.Equals("5"))
            {
                setChordNote(notes, 3, NONE);
                setChordStructValues(ref chordStruct, rootString, notes, bassChordString, chordString);
                return true;
            }

            // num holds the last degree number read and cmd the pending command; separators and an
            // applied trailing accidental reset both.
            int num = 0;
            string cmd = "";
            while (chordStr.Length > 0)
            {
                // Each search helper reports the first hit of its preferred spelling anywhere in
                // the rest, and only a hit at position 0 counts, so a fallback spelling at the
                // start is seen only if no preferred spelling occurs later. Major is tried before
                // minor so the m of "maj" or "mj" is not read as minor.
                range = searchForMajor(chordStr);

                if (range.location == 0)
                {
                    cmd = "maj";
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                // Minor flattens degree 3 at once and leaves "min" pending, so a following 7 is
                // stored FLAT: "Am7" ends with 1, b3, 5, b7 (entry 6).
                range = searchForMinor(chordStr);
                if (range.location == 0)
                {
                    setChordNote(notes, 3, FLAT);
                    cmd = "min";
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                range = searchForFlat(chordStr);
                if (range.location == 0)
                {
                    cmd = "flat";
                    // A flat or sharp written after a number, as in "5b", applies to that number,
                    // unless a number follows, as in "7b5". Written before a number, as in "b5",
                    // it stays pending until the number arrives.
                    if ((num > 0) && ((chordStr.Length <= range.length) || !Char.IsDigit(chordStr[range.length])))
                    {
                        setChordNote(notes, num, cmd);
                        num = 0;
                        cmd = "";
                    }
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                range = searchForSharp(chordStr);
                if (range.location == 0)
                {
                    cmd = "sharp";
                    if ((num > 0) && ((chordStr.Length <= range.length) || !Char.IsDigit(chordStr[range.length])))
                    {
                        setChordNote(notes, num, cmd);
                        num = 0;
                        cmd = "";
                    }
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                // sus acts at once as sus4, setting 4 and clearing 3; a following 2 turns it into
                // sus2 in setChordNote.
                range = searchForSus(chordStr);
                if (range.location == 0)
                {
                    setChordNote(notes, 4, NATURAL);
                    setChordNote(notes, 3, NONE);
                    cmd = "sus";
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                // E.g. "Caug" ends with 1, 3 and #5, entry 46.
                range = searchForAug(chordStr);
                if (range.location == 0)
                {
                    setChordNote(notes, 5, SHARP);
                    cmd = "aug";
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                // E.g. "Cdim" ends with 1, b3 and b5, entry 47; a following 7 becomes degree 6 in
                // setChordNote.
                range = searchForDim(chordStr);
                if (range.location == 0)
                {
                    setChordNote(notes, 3, FLAT);
                    setChordNote(notes, 5, FLAT);
                    cmd = "dim";
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                // add matters only for the next number: it keeps a 4 from clearing the third and
                // keeps a 9, 11 or 13 from implying a seventh.
                range = searchForAdd(chordStr);
                if (range.location == 0)
                {
                    cmd = "add";
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                // The number after "no" is cleared instead of set.
                range = searchForNo(chordStr);
                if (range.location == 0)
                {
                    cmd = "no";
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                range = searchNumber(chordStr.Substring(0, Math.Min(2, chordStr.Length)));
                if (range.location == 0)
                {
                    string str = chordStr.Substring(range.location, range.length);
                    // Only the first two characters are searched, so a later digit, as the 4 of
                    // "9sus4", is not found before the number at position 0.
                    num = Convert.ToInt32(str);

                    // cmd is cleared, but num is kept so an accidental right after the number, as
                    // in "5b", can still apply to it.
                    setChordNote(notes, num, cmd);
                    cmd = "";
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                // A separator first applies any command still pending on the last number and then
                // resets both. In "C7(b9)" the 'b' waits for 9, and the result is 1, 3, 5, b7, b9
                // (entry 25).
                range = searchForSeparator(chordStr);
                if (range.location == 0)
                {
                    if (cmd.Length > 0)
                    {
                        if (num > 0)
                        {
                            setChordNote(notes, num, cmd);
                        }
                    }
                    cmd = "";
                    num = 0;
                    chordStr = chordStr.Substring(range.length);
                    continue;
                }

                // Any other character ends parsing with failure, and the struct gets the fallback
                // built from the original input.
                cmd = "";
                bassChordString = null;
                rootString = null;
                setChordStructValues(ref chordStruct, null, null, null, chordString);
                return false;
            }

            // A command pending at the end applies to the last number. With no number, a trailing
            // sharp raises 5 ("C+" becomes aug) and a trailing flat lowers 3 and 5 ("C-" becomes
            // dim); "maj" or "min" alone add nothing here.
            if (cmd.Length > 0)
            {
                if (num > 0)
                {
                    setChordNote(notes, num, cmd);
                }
                else
                {
                    if (cmd.Equals("sharp"))
                    {
                        setChordNote(notes, 5, SHARP);
                    }
                    else if (cmd.Equals("flat"))
                    {
                        setChordNote(notes, 3, FLAT);
                        setChordNote(notes, 5, FLAT);
                    }
                }
            }

            setChordStructValues(ref chordStruct, rootString, notes, bassChordString, chordString);
            return true;
        }

        /// <summary>
        /// Linear scan comparing all 13 slots of each entry in order; the first exact match wins,
        /// and -1 means no entry matched or notes is null.
        /// </summary>
        private int getChordIdxFromNotes(short[] notes)
        {
            int num = -1;
            if (notes != null)
            {
                for (int chord = 0; chord < CHORD_TEXT_COUNT; chord++)
                {
                    int j = 0;
                    for (; j < CHORD_TEXT_NOTES; j++)
                    {
                        if (chordText[chord].chordNotes[j] != notes[j])
                        {
                            break;
                        }
                    }

                    if (j == CHORD_TEXT_NOTES)
                    {
                        num = chord;
                        break;
                    }
                }
            }
            return num;
        }
    }
}
