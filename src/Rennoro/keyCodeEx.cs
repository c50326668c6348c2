using GUI;

namespace Rennoro
{
    /// <summary>
    /// PC keyboard keys as they arrive in GUIController.keyHitEvent: the scan codes of
    /// GUI.Scancodes. The _LONG codes are the same keys held down, with bit 16 set.
    /// </summary>
    public enum keyCodeEx
    {
        KF1 = Scancodes.KB_KEY_F1,
        KF2 = Scancodes.KB_KEY_F2,
        KF3 = Scancodes.KB_KEY_F3,
        KF4 = Scancodes.KB_KEY_F4,
        KF5 = Scancodes.KB_KEY_F5,
        KF6 = Scancodes.KB_KEY_F6,
        KF7 = Scancodes.KB_KEY_F7,
        KF8 = Scancodes.KB_KEY_F8,
        KF9 = Scancodes.KB_KEY_F9,
        KF10 = Scancodes.KB_KEY_F10,
        KF11 = Scancodes.KB_KEY_F11,
        KF12 = Scancodes.KB_KEY_F12,
        KF4_LONG = KF4 | 0x10000,
        KF5_LONG = KF5 | 0x10000,
        KF9_LONG = KF9 | 0x10000,
        KUP = Scancodes.KB_KEY_UP,
        KDOWN = Scancodes.KB_KEY_DOWN,
        KLEFT = Scancodes.KB_KEY_LEFT,
        KRIGHT = Scancodes.KB_KEY_RIGHT,
        KHOME = Scancodes.KB_KEY_HOME,
        KINS = Scancodes.KB_KEY_INSERT,
        KPAGE_UP = Scancodes.KB_KEY_PGUP,
        KPAGE_DN = Scancodes.KB_KEY_PGDN,
        KESC = Scancodes.KB_KEY_ESCAPE
    }
}
