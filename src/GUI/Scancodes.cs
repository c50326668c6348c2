/*
 * Turns keyboard scancodes into characters for two layouts, Italian and English. Each layout has
 * four tables: base, Shift, AltGr and Shift+AltGr. setKeyboardLayout points the four active static
 * fields at one layout's tables. getCharForScanCode searches the table for the held modifiers,
 * falls back to the base table, then sets letter case from Shift and Caps Lock. A code found in no
 * table gives (char)0, and SearchForm.inputBox_OnKeyHit uses that to tell non-printing keys (the
 * KB_KEY constants) from characters. The state is static, so a layout switch applies to every
 * caller at once.
 */
using System;

namespace GUI {
	public static class Scancodes {

		public const int LAYOUT_ID_ENG = 0;
		public const int LAYOUT_ID_ITA = 1;

		/// <summary>
		/// One scancode-to-character pair; tables are scanned in order and the first entry with a
		/// matching scancode wins.
		/// </summary>
		private struct Key {
			public int scancode;
			public char ch;
			public Key(int sc, char c) {
				scancode = sc;
				ch = c;
			}
		}

		/// <summary>
		/// Letters are stored uppercase, and getCharForScanCode decides their case. Some characters
		/// sit under two codes ('/' under 74 and 0xE04A, '\r' under 0x5A and 0xE05A). Codes 0x5A,
		/// 0x76, 0x66, 0x29 and 13 equal KB_KEY_ENTER, ESCAPE, BACKSPACE, SPACE and TAB. Those keys
		/// therefore yield '\r', 27, 8, space and tab instead of 0.
		/// </summary>
		private static Key[] scancode_eng = {
												new Key(28, 'A'), new Key(50, 'B'), new Key(33, 'C'), new Key(35, 'D'),
												new Key(36, 'E'), new Key(43, 'F'), new Key(52, 'G'), new Key(51, 'H'),
												new Key(67, 'I'), new Key(59, 'J'), new Key(66, 'K'), new Key(75, 'L'),
												new Key(58, 'M'), new Key(49, 'N'), new Key(68, 'O'), new Key(77, 'P'),
												new Key(21, 'Q'), new Key(45, 'R'), new Key(27, 'S'), new Key(44, 'T'),
												new Key(60, 'U'), new Key(42, 'V'), new Key(29, 'W'), new Key(34, 'X'),
												new Key(53, 'Y'), new Key(26, 'Z'), new Key(69, '0'), new Key(22, '1'),
												new Key(30, '2'), new Key(38, '3'), new Key(37, '4'), new Key(46, '5'),
												new Key(54, '6'), new Key(61, '7'), new Key(62, '8'), new Key(70, '9'),
												new Key(14, '`'), new Key(78, '-'), new Key(85, '='), new Key(93, '\\'),
												new Key(84, '['), new Key(91, ']'), new Key(76, ';'), new Key(82, '\''),
												new Key(65, ','), new Key(73, '.'), new Key(74, '/'), 
												new Key(0xE04A, '/'), new Key(0x7C, '*'), new Key(0x7B, '-'),
												new Key(0x79, '+'), new Key(0x71, '.'), new Key(0x70, '0'),
												new Key(0x69, '1'), new Key(0x72, '2'), new Key(0x7A, '3'),
												new Key(0x6B, '4'), new Key(0x73, '5'), new Key(0x74, '6'),
												new Key(0x6C, '7'), new Key(0x75, '8'), new Key(0x7D, '9'), 
												new Key(0xE05A, '\r'), new Key(0x5A, '\r'), new Key(0x76, (char)27), new Key(0x66, (char)8),
												new Key(0x29,'\x20'), new Key(13, '\t') 
											};
		private static Key[] scancodes_shift_eng = {
													   new Key(0x45, ')'), new Key(0x16, '!'), new Key(0x1E, '@'), new Key(0x26, '#'), new Key(0x25, '$'),
													   new Key(0x2E, '%'), new Key(0x36, '^'), new Key(0x3D, '&'), new Key(0x3E, '*'), new Key(0x46, '('),
													   new Key(0x0E, '~'), new Key(0x4E, '_'), new Key(0x55, '+'), new Key(0x5D, '|'), new Key(0x54, '{'),
													   new Key(0x5B, '}'), new Key(0x4C, ':'), new Key(0x52, '"'), new Key(0x41, '<'), new Key(0x49, '>'),
													   new Key(0x4A, '?')
												   };
		/// <summary>
		/// English has no AltGr characters, so these empty tables make every AltGr lookup fall
		/// through to the base table.
		/// </summary>
		private static Key[] scancodes_altGr_eng = { };
		private static Key[] scancodes_shift_altGr_eng = { };

		/// <summary>
		/// Matches the English base table except for the punctuation keys and the extra code 97
		/// ('&lt;').
		/// </summary>
		private static Key[] scancode_ita = {
												new Key(28, 'A'), new Key(50, 'B'), new Key(33, 'C'), new Key(35, 'D'),
												new Key(36, 'E'), new Key(43, 'F'), new Key(52, 'G'), new Key(51, 'H'),
												new Key(67, 'I'), new Key(59, 'J'), new Key(66, 'K'), new Key(75, 'L'),
												new Key(58, 'M'), new Key(49, 'N'), new Key(68, 'O'), new Key(77, 'P'),
												new Key(21, 'Q'), new Key(45, 'R'), new Key(27, 'S'), new Key(44, 'T'),
												new Key(60, 'U'), new Key(42, 'V'), new Key(29, 'W'), new Key(34, 'X'),
												new Key(53, 'Y'), new Key(26, 'Z'), new Key(69, '0'), new Key(22, '1'),
												new Key(30, '2'), new Key(38, '3'), new Key(37, '4'), new Key(46, '5'),
												new Key(54, '6'), new Key(61, '7'), new Key(62, '8'), new Key(70, '9'),
												new Key(14, '\\'), new Key(78, '\''), new Key(85, 'Ì'),	new Key(93, 'Ù'),
												new Key(84, 'È'), new Key(91, '+'), new Key(76, 'Ò'), new Key(82, 'À'),
												new Key(65, ','), new Key(73, '.'), new Key(74, '-'), new Key(97, '<'), 
												new Key(0xE04A, '/'), new Key(0x7C, '*'), new Key(0x7B, '-'),
												new Key(0x79, '+'), new Key(0x71, '.'), new Key(0x70, '0'),
												new Key(0x69, '1'), new Key(0x72, '2'), new Key(0x7A, '3'),
												new Key(0x6B, '4'), new Key(0x73, '5'), new Key(0x74, '6'),
												new Key(0x6C, '7'), new Key(0x75, '8'), new Key(0x7D, '9'), 
												new Key(0xE05A, '\r'), new Key(0x5A, '\r'), new Key(0x76, (char)27), new Key(0x66, (char)8),
												new Key(0x29, '\x20'), new Key(13, '\t')
											};

		/// <summary>
		/// Keys missing here, such as letters and digits' neighbours not listed, fall back to the
		/// base table and then go through the case rule.
		/// </summary>
		private static Key[] scancodes_shift_ita = {
													   new Key(14, '|'), new Key(22, '!'), new Key(30, '"'), new Key(38, '£'), new Key(37, '$'),
													   new Key(46, '%'), new Key(54, '&'), new Key(61, '/'), new Key(62, '('), new Key(70, ')'),
													   new Key(69, '='), new Key(78, '?'), new Key(85, '^'), new Key(93, '§'), new Key(84, 'É'),
													   new Key(91, '*'), new Key(76, 'ç'), new Key(82, '°'), new Key(65, ';'), new Key(73, ':'),
													   new Key(74, '_'), new Key(97, '>')
												   };
		private static Key[] scancodes_altGr_ita = { 
													   new Key(84, '['), new Key(91, ']'), new Key(76, '@'), new Key(82, '#')
												   };
		private static Key[] scancodes_shift_altGr_ita = { 
															 new Key(84, '{'), new Key(91, '}')
														 };

		/// <summary>
		/// The active tables, starting on Italian. Static initializers run in textual order, so
		/// these must stay below the arrays they reference, or they would be null.
		/// </summary>
		private static Key[] scancodes = scancode_ita;
		private static Key[] scancodes_shift = scancodes_shift_ita;
		private static Key[] scancodes_altGr = scancodes_altGr_ita;
		private static Key[] scancodes_shift_altGr = scancodes_shift_altGr_ita;

		/// <summary>
		/// Codes for switch statements on non-character keys. The F-keys and the navigation keys
		/// below appear in no table, so getCharForScanCode returns 0 for them.
		/// </summary>
		public const int KB_KEY_ENTER			=  90;
		public const int KB_KEY_ESCAPE			= 118;
		public const int KB_KEY_BACKSPACE		= 102;
		public const int KB_KEY_SPACE			=  41;
		public const int KB_KEY_TAB				=  13;
		public const int KB_KEY_F1				=   5;
		public const int KB_KEY_F2				=   6;
		public const int KB_KEY_F3				=   4;
		public const int KB_KEY_F4				=  12;
		public const int KB_KEY_F5				=   3;
		public const int KB_KEY_F6				=  11;
		public const int KB_KEY_F7				= 131;
		public const int KB_KEY_F8				=  10;
		public const int KB_KEY_F9				=   1;
		public const int KB_KEY_F10				=   9;
		public const int KB_KEY_F11				= 120;
		public const int KB_KEY_F12				=   7;

		public const int KB_KEY_UP				= 57461;
		public const int KB_KEY_LEFT			= 57451;
		public const int KB_KEY_DOWN			= 57458;
		public const int KB_KEY_RIGHT			= 57460;
		public const int KB_KEY_PGUP			= 57469;
		public const int KB_KEY_PGDN			= 57466;
		public const int KB_KEY_DELETE			= 57457;
		public const int KB_KEY_HOME			= 57452;
		public const int KB_KEY_END				= 57449;
		public const int KB_KEY_INSERT			= 57456;

		/// <summary>
		/// Any id other than the two layout constants leaves the current tables unchanged.
		/// </summary>
		public static void setKeyboardLayout(int layoutId) {
			if (layoutId == Scancodes.LAYOUT_ID_ITA) {
				scancodes = scancode_ita;
				scancodes_shift = scancodes_shift_ita;
				scancodes_altGr = scancodes_altGr_ita;
				scancodes_shift_altGr = scancodes_shift_altGr_ita;
			} else if (layoutId == Scancodes.LAYOUT_ID_ENG) {
				scancodes = scancode_eng;
				scancodes_shift = scancodes_shift_eng;
				scancodes_altGr = scancodes_altGr_eng;
				scancodes_shift_altGr = scancodes_shift_altGr_eng;
			}
		}

		/// <summary>
		/// Linear search returning the first match, or (char)0 when no entry matches, so 0 never
		/// stands for a mapped character.
		/// </summary>
		private static char searchChar(Key[] array, int scancode) {
			foreach (Key k in array) {
				if (k.scancode == scancode) return k.ch;
			}
			return (char)0;
		}

		/// <summary>
		/// With no modifiers the first branch chain does nothing, ch stays 0, and only the base
		/// table is searched. Italian example: code 84 with Shift and AltGr gives '{', while code
		/// 28 with both finds nothing there, falls back to 'A' and stays 'A' because Shift is held
		/// and Caps Lock is off.
		/// </summary>
		public static char getCharForScanCode(int scancode, bool shift, bool altGr, bool capsLock, bool numLock) {
			char ch = (char)0;
			if (shift && !altGr)
				ch = searchChar(scancodes_shift, scancode);
			else if (!shift && altGr)
				ch = searchChar(scancodes_altGr, scancode);
			else if (shift && altGr)
				ch = searchChar(scancodes_shift_altGr, scancode);

			if (ch == (char)0) {
				ch = searchChar(scancodes, scancode);
			}

			// Lowercases when Shift and Caps Lock agree. Italian 84 with neither gives base 'È',
			// which becomes 'è'. With both held it gives Shift 'É', which becomes 'é'. Non-letters
			// such as '!' pass unchanged, and ToLower follows the current culture.
			if (Char.IsLetter(ch)) {
				bool toLow = ((!capsLock && !shift) || (capsLock && shift));
				if (toLow) {
					string s = "" + ch;
					s = s.ToLower();
					ch = s[0];
				}

			}
			return ch;
		}
	}
}
