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
		JobTests.OpenSongs();
		ScreenFile.Panel("PLAY");
		WaitFor(t => t.Contains("\"Demo - Rennoro\"") && JobTests.Status(t) == 1);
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
		JobTests.Stop();
	}
}
