/*
 * Drives the running program through its screen dump and its touch and panel input. It switches
 * the language to Italian from Setup, then checks that the screens and the help turn Italian and
 * that the preset file records "Language = 1". It then switches back to English with the encoder
 * and leaves Setup. The finally block writes "Language = 0" back into the preset, so later runs
 * start in English even if an assertion fails midway.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The language job of Setup, SYSTEM & LANGUAGE, through the running program (ProgramRun).
public class LanguageJobTests : IClassFixture<ProgramRun>
{
	static readonly string Preset = Path.Combine(ScreenFile.Root, "build/run/sdmemory/system/Rennoro/Preset.DAT");

	static string WaitFor(Func<string, bool> shown) { return ScreenFile.WaitFor(shown, 20); }
	/// <summary>
	/// Matches an open list: a line starting "z=2", any indented child lines, then an indented text
	/// line whose quoted text is the item, which goes into the pattern unescaped.
	/// </summary>
	static bool DropDown(string s, string item) { return Regex.IsMatch(s, "z=2 [^\\n]*\\n(  [^\\n]*\\n)*?  text [^\\n]*\"" + item + "\""); }

	// The middle of the highest sprite that holds the item: the language row stands above the keyboard row.
	static string Top(string screen, string item)
	{
		// The screen must hold the item, since top stays null when nothing matches.
		Match top = null;
		foreach (Match m in Regex.Matches(screen, "x=(\\d+) y=(\\d+) w=(\\d+) h=(\\d+)[^\\n]*\\n(  [^\\n]*\\n)*?  [^\\n]*" + Regex.Escape(item)))
			if (top == null || int.Parse(m.Groups[2].Value) < int.Parse(top.Groups[2].Value))
				top = m;
		// Integer centre of the chosen sprite: for example, x=100 y=40 w=200 h=30 gives "200 55".
		return (int.Parse(top.Groups[1].Value) + int.Parse(top.Groups[3].Value) / 2) + " " + (int.Parse(top.Groups[2].Value) + int.Parse(top.Groups[4].Value) / 2);
	}

	// Help of the page shown (the setup menu, or the language page), then ESC.
	static void Help(string setup, string page)
	{
		ScreenFile.Panel("ENTER long");
		// Either text may appear, because the help shown depends on whether the setup menu or the
		// language page is open.
		WaitFor(t => t.Contains(setup) || t.Contains(page));
		ScreenFile.Panel("ESC");
		// Waits until both texts are gone, so the next touch reaches the page and not the help.
		WaitFor(t => !t.Contains(setup) && !t.Contains(page));
	}

	[Fact]
	public void ItalianTurnsTheScreensAndTheHelpItalianAndEnglishBack()
	{
		try {
			string s = WaitFor(t => t.Contains("\"Title (select a song)\"") && t.Contains("\"SETUP\""));
			ScreenFile.Touch(ScreenFile.Centre(s, "\"SETUP\""));
			ScreenFile.Touch(ScreenFile.Centre(WaitFor(t => t.Contains("\"LANGUAGE\"")), "\"LANGUAGE\""));
			ScreenFile.Touch(Top(WaitFor(t => t.Contains("\"BRIGHTNESS\"")), "\"English\""));
			ScreenFile.Touch(ScreenFile.At(WaitFor(t => DropDown(t, "Italian")), "Italian"));
			WaitFor(t => t.Contains("\"SISTEMA E\"") && t.Contains("\"BRANI\"") && t.Contains("\"Titolo (scegli un brano)\""));
			Assert.Contains("Language = 1", File.ReadAllText(Preset));
			Help("\"Apre il menu di setup, con le pagine per microfono,\"", "\" SISTEMA E LINGUA\"");

			s = WaitFor(t => t.Contains("\"SISTEMA E\""));
			// The page's tab is touched only when its contents (RIPRISTINO) are not already shown.
			if (!s.Contains("\"RIPRISTINO\""))
				ScreenFile.Touch(ScreenFile.Centre(s, "\"SISTEMA E\""));
			ScreenFile.Touch(Top(WaitFor(t => t.Contains("\"RIPRISTINO\"")), "\"Italiano\""));
			// The list opens on Italian; the dial moves to English.
			WaitFor(t => DropDown(t, "Italiano"));
			ScreenFile.Panel("enc -1", "ENTER");
			WaitFor(t => t.Contains("\"SYSTEM &\"") && t.Contains("\"SONGS\"") && t.Contains("\"Title (select a song)\""));
			Help("\"Opens the setup menu, with the pages for microphone,\"", "\" SYSTEM AND LANGUAGE\"");
			ScreenFile.Touch(ScreenFile.Centre(WaitFor(t => t.Contains("\"EXIT\"")), "\"EXIT\""));
			WaitFor(t => t.Contains("\"FILES\"") && t.Contains("\"Add to Quick\""));
		}
		finally {
			File.WriteAllText(Preset, File.ReadAllText(Preset).Replace("Language = 1", "Language = 0"));
		}
	}
}
