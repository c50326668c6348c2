using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// Melody mute, smooth and harmonizer on the running program, read off the panel LEDs the front-panel
// stand-in writes to leds.txt. Starts and ends on the song library with no song in play.
public class PanelLedJobTests : IClassFixture<ProgramRun>
{
	static string WaitFor(Func<string, bool> shown) { return ScreenFile.WaitFor(shown, 20); }
	static bool Library(string s) { return s.Contains("\"Title (select a song)\"") && s.Contains("\"FILES\"") && s.Contains("\"Add to Quick\""); }
	static int Status(string s) { Match m = Regex.Match(s, "frame=(\\d+) alpha=\\d+ img=topbar_status_"); return m.Success ? int.Parse(m.Groups[1].Value) : -1; }

	// Waits until leds.txt holds the line, e.g. "MMUTE on", or "MMUTE blink" for any blinking.
	static void Led(string line)
	{
		string file = Path.Combine(ScreenFile.Control, "leds.txt"), s = "";
		for (int i = 0; i < 100 && !Regex.IsMatch(s, "^" + line + "\\b", RegexOptions.Multiline); i++) {
			Thread.Sleep(100);
			s = File.Exists(file) ? File.ReadAllText(file) : "";
		}
		Assert.Matches(new Regex("^" + line + "\\b", RegexOptions.Multiline), s);
	}

	// A PC key (touch.txt): F2 smooth, F3 melody mute, F4 harmonizer.
	static void Key(int scancode)
	{
		File.AppendAllText(Path.Combine(ScreenFile.Control, "touch.txt"), "key " + scancode + " 0\n");
	}

	[Fact]
	public void MuteSmoothAndHarmonizerKeysSetTheirLeds()
	{
		ScreenFile.Touch(ScreenFile.Centre(WaitFor(Library), "\"FILES\""));
		string s = WaitFor(t => t.Contains("/sdmemory/songs:") || t.Contains("\"songs\""));
		if (!s.Contains("/sdmemory/songs:"))
			ScreenFile.Touch(ScreenFile.At(s, "songs"));
		WaitFor(t => t.Contains("/sdmemory/songs:"));
		ScreenFile.Panel("PLAY");
		WaitFor(t => t.Contains("\"Demo - Rennoro\"") && Status(t) == 1);
		// Melody mute cycles mute (lit), half mute (bip), play (dark); the panel key, then F3.
		ScreenFile.Panel("MMUTE");
		Led("MMUTE on");
		ScreenFile.Panel("MMUTE");
		Led("MMUTE blink 3/5");
		Key(4);
		Led("MMUTE off");
		ScreenFile.Panel("SMOOTH");
		Led("SMOOTH on");
		Key(6);
		Led("SMOOTH off");
		ScreenFile.Panel("HARMONIZER");
		Led("HARMONIZER on");
		Key(12);
		Led("HARMONIZER off");
		ScreenFile.Panel("STOP");
		if (!Library(WaitFor(t => Status(t) != 1 || Library(t))))
			ScreenFile.Panel("STOP");
		WaitFor(t => Library(t) && Status(t) == 4);
	}
}
