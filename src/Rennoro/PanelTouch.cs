/*
 * Defines the virtual key codes a touch panel can report, as an enum nested in PanelTouch, plus an
 * EventArgs type that carries one such code to handlers. PanelTouch holds no state, and its
 * constructor does nothing, so it serves as the container for the enum.
 */
using System;

namespace Rennoro
{
    /// <summary>
    /// Event data holding a single virtualKey, set once in the constructor and exposed read-only
    /// through Code.
    /// </summary>
    public class virtualKeybEventArgs : EventArgs
    {
        private PanelTouch.virtualKey locCode;

        public virtualKeybEventArgs(PanelTouch.virtualKey code)
        {
            locCode = code;
        }

        public PanelTouch.virtualKey Code
        {
            get
            {
                return locCode;
            }
        }
    }

   
    public class PanelTouch
    {
        /// <summary>
        /// Values are explicit and not in numeric order; for example NONE is 0x70 but is listed
        /// after KMEDIA at 0x71. Converting a raw code with a cast gives whichever name has that
        /// value.
        /// </summary>
        public enum virtualKey
        {
            KFULLSCREEN = 0x01,
            KTITLE = 0x03,
            KFOLDERS = 0x02,
            KINTERP = 0x04,
            KHALFSCREEN = 0x07,
            KMENU = 0x0A,
            KDELETE = 0x0B,
            KEDITMODE = 0x0C,
            KCLR_PLL = 0x0D,
            KEDIT_MIDI = 0x0E,
            KEDIT_PLIST = 0x0F,
            KADD2ONTHEFLY = 0x10,
            /// <summary>
            /// Shares 0x10 with KADD2ONTHEFLY, so the two names compare equal and a switch cannot
            /// give each its own case label.
            /// </summary>
            KEDIT = 0x10,
            KPLIST = 0x13,
            KMIXER = 0x14,
            KALPHA = 0x15,
            KMP3 = 0x16,
            KMIDI = 0x17,
            KFX1 = 0x18,
            KGENERE = 0x19,
            KLIBRARY = 0x1c,
            KNEXTSONG = 0x1a,
            KMARKER_CUR = 0x1b,
            KMARKER = 0x1d,
            KBRIDGE = 0x1e,
            KCROSSF = 0x20,
            KGOTO = 0x21,
            KIMMEDIATE = 0x22,
            KWIZARD = 0x23,
            KIMAGE = 0x24,
            KVIDEO = 0x25,
            KSLIDE = 0x26,
            KIMPORTMEDIA = 0x27,
            KFX3 = 0x2a,
            KFX4 = 0x2b,
            R_KFX2 = 0x40,
            R_KFX1 = 0x41,
            KFULLKAR = 0x44,
            KRGOTO = 0x46,
            KSEL_OTF = 0x47,
            KRMARKER = 0x48,
            R_KFX4 = 0x4a,
            R_KFX3 = 0x4b,
            KMMUTE_LONG = 0x55,
            KCROSSF_LONG = 0x56,
            KBRIDGE_LONG = 0x57,
            KSHORT_LONG = 0x58,
            KMENU_LONG = 0x59,
            KSEL_FX_PAGE = 0x5a,
            KINTERP_LONG = 0x5b,
            KSEL_GOTO_PAGE = 0x5c,
            KEDIT_LONG = 0x5d,
            KMARKER_NEXT = 0x5f,
            VK_REGEN = 0x60,
            KKEYB_SELECT = 0x63,
            KSELECT = 0x64,
            KCUT = 0x65,
            KCOPY = 0x66,
            KPASTE = 0x67,
            KNEWDIR = 0x68,
            VK_REBUILD_DB = 0x69,
            KCHORDS = 0x6A,
            KNEW_PLL = 0x6B,
            KSAVE = 0x6C,
            KSELECT_ALL = 0x6D,
            KDELETE_ALL = 0x6E,
            KBACK = 0x6F,
            KMEDIA = 0x71,
            NONE = 0x70
        }

        public  PanelTouch()
        {
           
        }

    }
}
