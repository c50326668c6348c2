/*
 * Lists the command codes as named constants, each with an explicit integer value except NONE,
 * which takes 0, so a default Commands value is NONE. Codes run without a gap from 151 to 188. The
 * entries under "new" hold 195 to 197, and the two reset codes are 204 and 221. Because the values
 * are explicit, the position of a line does not set its number.
 */
namespace Rennoro
{
    public enum Commands
    {
        NONE,
        /// <summary>
        /// Every member after NONE sets its value explicitly, so moving, reordering or inserting
        /// lines keeps the existing numbers; the trailing comments only echo each value.
        /// </summary>
        CMD_PLAY_ACTUAL_MIDI_AGAIN = 151,                            //151
        /// <summary>
        /// Key and tempo controls come in triplets of decrease, increase and reset. MP3 uses
        /// 152–154 and 155–157, and MIDI mirrors them at 166–168 and 169–171, so MIDI code = MP3
        /// code + 14 for each matching control, e.g. CMD_KEY_INC_MP3 153 and CMD_KEY_INC_MIDI 167.
        /// </summary>
        CMD_KEY_DEC_MP3 = 152,                                       //152
        CMD_KEY_INC_MP3 = 153,                                       //153
        CMD_KEY_RES_MP3 = 154,                                       //154
        CMD_BPM_DEC_MP3 = 155,                                       //155
        CMD_BPM_INC_MP3 = 156,                                       //156
        CMD_BPM_RES_MP3 = 157,                                       //157

        CMD_LOAD_ACTUAL_MP3 = 158,                                   //158
        CMD_LOAD_ACTUAL_SONG = 159,                                  //159
        CMD_PLAY_ACTUAL_SONG = 160,                                  //160
        CMD_STOP_ACTUAL_SONG = 161,                                  //161
        CMD_PAUSE_ACTUAL_SONG = 162,                                 //162

        CMD_MMUTE_ON = 163,                                          //163
        CMD_MMUTE_HALF = 164,                                        //164
        CMD_MMUTE_OFF = 165,                                         //165
        CMD_KEY_DEC_MIDI = 166,                                      //166
        CMD_KEY_INC_MIDI = 167,                                      //167
        CMD_KEY_RES_MIDI = 168,                                      //168
        CMD_BPM_DEC_MIDI = 169,                                      //169
        CMD_BPM_INC_MIDI = 170,                                      //170
        CMD_BPM_RES_MIDI = 171,                                      //171
        /// <summary>
        /// 172 belongs to MP3 although it sits among the MIDI entries, between 171 and 173.
        /// </summary>
        CMD_PLAY_ACTUAL_MP3 = 172,                                   //172
        CMD_JUMP = 173,                                              //173

        #region General
        /// <summary>
        /// 174 to 188 continue the run with no gap; no member here uses 189 to 194.
        /// </summary>
        CMD_NEXTSONG_MIDI = 174,                                     //174
        CMD_SET_CROSSFADE = 175,                                     //175
        CMD_SET_IMMEDIATE = 176,                                     //176
        CMD_NEXTSONG_MP3 = 177,                                      //177
        CMD_PLAY_EFX = 178,                                          //178
        CMD_STOP_EFX = 179,                                          //179
        CMD_BRIDGE = 180,                                            //180
        CMD_SEND_MIC_PRESET = 181,                                   //181
        CMD_SEND_MUSIC_PRESET = 182,                                 //182
        CMD_SMOOTH_ON = 183,                                         //183
        CMD_SMOOTH_OFF = 184,                                        //184
        CMD_HARM_ON = 185,                                           //185
        CMD_HARM_OFF = 186,                                          //186
        CMD_SET_FAST_CROSSFADE = 187,                                //187
        CMD_LOAD_DEFAULT = 188,                                      //188
        #endregion

        #region Reset
        /// <summary>
        /// The reset codes leave gaps after 188; no other member here uses 205 to 220.
        /// </summary>
        RESET_BOARD = 204,                                           //204
        RESET_SPI = 221,                                             //221
        #endregion

        #region new
        /// <summary>
        /// These values sit between 188 and 204, out of textual order. C# accepts duplicate enum
        /// values silently, and a duplicate would make two names compare equal, so a code taken
        /// from this gap must avoid 195–197.
        /// </summary>
        CMD_FADE_AND_STOP_ACTUAL_SONG = 195,
        CMD_MMUTE_MP3_ON = 196,                                      //196
        CMD_MMUTE_MP3_OFF = 197,                                     //197
        #endregion
    }
}
