using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The program (once for a test class) with a USB stick that start.sh links (--usb): a folder made
// for the run holding Stick.KAR, a copy of the demo song, and optionally the batch file
// Commands.dat; the panel answers the device code 1234567. With dev, the marker \sdmemory\miderioDev
// turns on the development functions. Preset.DAT is put back as it was when the run ends.
public class StickRun : IDisposable
{
	public static readonly string Run = Path.Combine(ScreenFile.Root, "build/run");
	public static readonly string Preset = Path.Combine(Run, "sdmemory/system/Rennoro/Preset.DAT");
	public readonly string Stick = Path.Combine(Path.GetTempPath(), "rennoro_stick_" + Process.GetCurrentProcess().Id);
	readonly string marker = Path.Combine(Run, "sdmemory/miderioDev");
	readonly byte[] preset = File.Exists(Preset) ? File.ReadAllBytes(Preset) : null;
	readonly bool dev;
	readonly ProgramRun run;

	public StickRun() : this(null, false)
	{
	}

	protected StickRun(string commands, bool dev)
	{
		this.dev = dev;
		Directory.CreateDirectory(Stick);
		File.Copy(Path.Combine(ScreenFile.Root, "songs/Demo.KAR"), Path.Combine(Stick, "Stick.KAR"), true);
		if (commands != null)
			File.WriteAllText(Path.Combine(Stick, "Commands.dat"), commands);
		if (dev) {
			Directory.CreateDirectory(Path.GetDirectoryName(marker));
			File.WriteAllText(marker, "");
		}
		Environment.SetEnvironmentVariable("RENNORO_PANEL_CODE", "1234567");
		run = new ProgramRun("songs --usb " + Stick);
	}

	public void Dispose()
	{
		run.Dispose();
		Environment.SetEnvironmentVariable("RENNORO_PANEL_CODE", null);
		if (dev)
			foreach (string f in new[] { marker, Path.Combine(Run, "Temp/Rennoro.log"), Path.Combine(Run, "Temp/Keys.dat") })
				File.Delete(f);
		if (preset != null)
			File.WriteAllBytes(Preset, preset);
		Directory.Delete(Stick, true);
		// The stick's links that start.sh made at the root, left pointing nowhere.
		Device.Run("find", "/ -maxdepth 1 -lname " + Stick + " -delete");
	}
}

// One test a Setup page (harmonizer, video, system, equalizer, MIDI, playlist and cue, pedal, audio,
// general info, database) and the TV output: a setting changed on the page takes effect in what
// the screen shows and in Preset.DAT, the preset the next start reads. Each starts and ends on the
// song library, and leaving Setup with NO puts Preset.DAT back as it was.
public class SetupJobTests : IClassFixture<StickRun>
{
	readonly string stick;

	public SetupJobTests(StickRun run)
	{
		stick = run.Stick;
	}

	static string WaitFor(Func<string, bool> shown, int seconds = 20) { return ScreenFile.WaitFor(shown, seconds); }
	static void Tap(string screen, string item) { ScreenFile.Touch(ScreenFile.Centre(screen, item)); }
	static bool Library(string s) { return s.Contains("\"FILES\"") && s.Contains("\"SETUP\"") && !s.Contains("\"EXIT\""); }
	// Preset.DAT, read again while it is being written anew.
	static string Preset()
	{
		for (int i = 0; ; i++)
			try {
				return File.ReadAllText(StickRun.Preset);
			}
			catch (IOException) when (i < 50) {
				Thread.Sleep(20);
			}
	}
	static bool Has(string line) { return Preset().Split('\n').Contains(line); }

	// Setup, then the page's button: the screen once the page shows the text.
	static string Page(string button, string shown)
	{
		if (!Library(WaitFor(t => true)))
			Leave();
		Tap(WaitFor(Library), "\"SETUP\"");
		Tap(WaitFor(t => t.Contains("\"GENERAL\"")), button);
		return WaitFor(t => t.Contains(shown));
	}

	// Waits until Preset.DAT, which each change writes anew, holds the line.
	static void Saved(string line)
	{
		for (int i = 0; i < 100 && !Has(line); i++)
			Thread.Sleep(100);
		Assert.True(Has(line), line);
	}

	// EXIT SETUP, and NO if it asks to save.
	static void Leave()
	{
		Tap(WaitFor(t => true), "\"EXIT\"");
		string s = WaitFor(t => t.Contains("\"Do you want to save changes?\"") || Library(t));
		if (!Library(s))
			Tap(s, "\"NO\"");
		WaitFor(Library);
	}

	// Leaving Setup with NO puts Preset.DAT back as it was.
	static void Discard(string before)
	{
		Tap(WaitFor(t => true), "\"EXIT\"");
		Tap(WaitFor(t => t.Contains("\"Do you want to save changes?\"")), "\"NO\"");
		WaitFor(Library);
		Assert.Equal(before, Preset());
	}

	// x, y, w, h of the sprite that holds the text, the one most to the left (or right).
	static int[] Box(string screen, string text, bool left = true)
	{
		Match m = Regex.Matches(screen, "x=(\\d+) y=(\\d+) w=(\\d+) h=(\\d+)[^\\n]*\\n(  [^\\n]*\\n)*?  [^\\n]*\"" + Regex.Escape(text) + "\"").Cast<Match>()
			.OrderBy(x => int.Parse(x.Groups[1].Value) * (left ? 1 : -1)).First();
		return Enumerable.Range(1, 4).Select(i => int.Parse(m.Groups[i].Value)).ToArray();
	}

	static void TapBox(string screen, string text, bool left = true)
	{
		int[] b = Box(screen, text, left);
		ScreenFile.Touch((b[0] + b[2] / 2) + " " + (b[1] + b[3] / 2));
	}

	// A slider that has the focus shows its knob's second frame.
	static bool SliderFocused(string s) { return Regex.IsMatch(s, "frame=1 [^\\n]*img=setup_slider_cursor"); }

	[Fact]
	public void HarmonizerMelodyTrackerModeSwapsMidiChannelForDryWet()
	{
		string before = Preset();
		Tap(Page("\"HARMONIZER\"", "\"OCTAVE\""), "\"MODE\"");
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"Melody Tracker\"")), "Melody Tracker"));
		WaitFor(t => t.Contains("\"DRY/WET\"") && !t.Contains("\"MIDI CH\""));
		Saved("Harm modality = 1");
		Discard(before);
	}

	// The preview of the LCD lyrics takes the alignment chosen: left, every row starts at one x.
	[Fact]
	public void VideoLcdAlignmentLeftLinesUpThePreviewRows()
	{
		string before = Preset();
		TapBox(Page("\"KARAOKE\"", "\"RENNORO DISPLAY\""), "Center");
		WaitFor(t => Regex.Matches(t, "\"Center\"").Count == 3);
		ScreenFile.Panel("enc -1", "ENTER");
		Saved("Lcd Align = 0");
		Tap(WaitFor(t => t.Contains("\"Left\"")), "\"Preview\"");
		string s = WaitFor(t => t.Contains("\"UT ENIM AD MINIM VENIAM,\""));
		Assert.Equal(ScreenFile.At(s, "LOREM IPSUM DOLOR SIT AMET,").Split(' ')[0], ScreenFile.At(s, "UT ENIM AD MINIM VENIAM,").Split(' ')[0]);
		ScreenFile.Touch(ScreenFile.At(s, "UT ENIM AD MINIM VENIAM,"));
		WaitFor(t => !t.Contains("\"UT ENIM AD MINIM VENIAM,\""));
		Discard(before);
	}

	// Brightness goes to the LCD and the preset; RESET TO FACTORY writes the factory preset.
	[Fact]
	public void SystemBrightnessAndResetToFactory()
	{
		string before = Preset();
		Tap(Page("\"LANGUAGE\"", "\"BRIGHTNESS\""), "\"BRIGHTNESS\"");
		WaitFor(SliderFocused);
		ScreenFile.Panel("enc -3");
		WaitFor(t => t.Contains("\"70 %\""));
		Saved("Brightness = 7");
		Tap(WaitFor(t => true), "\"RESET TO FACTORY\"");
		Tap(WaitFor(t => t.Contains("Reset to factory settings")), "\"YES\"");
		Saved("Brightness = 10");
		// A change after the reset, so that EXIT asks again.
		Tap(WaitFor(t => !t.Contains("Reset to factory settings")), "\"BRIGHTNESS\"");
		WaitFor(SliderFocused);
		ScreenFile.Panel("enc -1");
		for (int i = 0; i < 100 && Has("Brightness = 10"); i++)
			Thread.Sleep(100);
		Discard(before);
	}

	[Fact]
	public void EqualizerHighGainIsShownAndSaved()
	{
		string before = Preset();
		Tap(Page("\"EQUALIZER\"", "\"HIGH\""), "\"HIGH\"");
		WaitFor(SliderFocused);
		ScreenFile.Panel("enc +5");
		WaitFor(t => t.Contains("\"5dB\""));
		Saved("MIDI eq Gain[3] = 64;64;79");
		Discard(before);
	}

	// The global transpose goes to the board and the header at once; it is not stored.
	[Fact]
	public void MidiGlobalTransposeShowsInTheHeaderKey()
	{
		Tap(Page("\"MIDI\"", "\"GLOBAL TRANSP.\""), "\"GLOBAL TRANSP.\"");
		WaitFor(t => t.Contains("col=00FF5200 \"0\""));
		ScreenFile.Panel("enc +2");
		WaitFor(t => t.Contains("\"[+2]\""));
		ScreenFile.Panel("enc -2");
		WaitFor(t => t.Contains("\"[0]\""));
		Leave();
	}

	// The auto playlist saved as default shows on the playlist header, whose AUTOPLAY button
	// turns it on again.
	[Fact]
	public void PlaylistAutoPlayOffShowsOnThePlaylistHeader()
	{
		string before = Preset();
		Tap(Page("\"PLAYLIST & CUE\"", "\"AUTO PLAYLIST\""), "\"AUTO PLAYLIST\"");
		Saved("Auto Playlist Mode = 0");
		Tap(WaitFor(t => true), "\"EXIT\"");
		Tap(WaitFor(t => t.Contains("\"SAVE DEFAULT SETTINGS\"")), "\"YES\"");
		Tap(WaitFor(Library), "\"PLAYLIST\"");
		int[] b = Box(WaitFor(t => t.Contains("\"AUTOPLAY\"")), "AUTOPLAY");
		// The button sits 95 px right of the label, its value 125 px.
		WaitFor(t => Regex.IsMatch(t, "x=" + (b[0] + 125) + " y=" + b[1] + " .*\\n.*\"off\""));
		ScreenFile.Touch((b[0] + 107) + " " + (b[1] + 12));
		Saved("Auto Playlist Mode = 1");
		Assert.Equal(before, Preset());
		Tap(WaitFor(t => true), "\"FILES\"");
	}

	[Fact]
	public void PedalFirstPressSetToPlayPause()
	{
		string before = Preset();
		Tap(Page("\"PEDAL\"", "\"FIRST PRESS\""), "\"FIRST PRESS\"");
		WaitFor(t => t.Contains("\"Harmonizer\""));
		ScreenFile.Panel("enc +1", "ENTER");
		WaitFor(t => t.Contains("\"Play/Pause\"") && !t.Contains("\"Harmonizer\""));
		Saved("Pedal Mode = 1");
		Discard(before);
	}

	// Phantom power asks first, and the page shows what the board then reports.
	[Fact]
	public void AudioPhantomOnMic1AsksThenSwitches()
	{
		int[] b = Box(Page("\"PHANTOM MIC\"", "\"MONO OUTS\""), "MIC 1");
		// The check box sits 60 px right of its caption, the value label 30 px further.
		string check = (b[0] + 72) + " " + (b[1] + 12), on = "x=" + (b[0] + 90) + " y=" + b[1] + " ";
		ScreenFile.Touch(check);
		Tap(WaitFor(t => t.Contains("\"Phantom Supply on MIC1?\"")), "\"YES\"");
		WaitFor(t => Regex.IsMatch(t, on + ".*\\n.*\"on\""));
		ScreenFile.Touch(check);
		WaitFor(t => Regex.IsMatch(t, on + ".*\\n.*\"off\""));
		Leave();
	}

	[Fact]
	public void InfoShowsTheBoardReleaseAndThePanelCode()
	{
		Page("\"INFO\"", "\"SW VERSION\"");
		WaitFor(t => t.Contains("\"code: 1234567\"") && t.Contains("\"Sound Board v1.30\""));
		Leave();
	}

	// The stick's database is rebuilt onto it, the song list exported to its root, and the
	// database deleted again.
	[Fact]
	public void DatabaseOfTheStickIsRebuiltExportedAndDeleted()
	{
		string db = Path.Combine(stick, "Rennoro3db2.DB"), txt = Path.Combine(stick, "rennoro3DB_0.txt");
		TapBox(Page("\"DATABASE\"", "\"EXP. TO USB\""), "USB MEMORY");
		Tap(WaitFor(t => t.Contains("\"Rebuild Database USB\"")), "\"YES\"");
		WaitFor(t => !t.Contains("\"Rebuild Database USB\"") && !t.Contains("\"Rebuilding database\"") && File.Exists(db));
		Tap(WaitFor(t => true), "\"EXP. TO USB\"");
		Tap(WaitFor(t => t.Contains("\"TXT format\"")), "\"YES\"");
		WaitFor(t => !t.Contains("\"TXT format\"") && File.Exists(txt));
		Assert.Contains("FILENAME: Stick.KAR", File.ReadAllText(txt));
		TapBox(WaitFor(t => true), "USB MEMORY", false);
		Tap(WaitFor(t => t.Contains("\"Delete Database USB\"")), "\"YES\"");
		WaitFor(t => !t.Contains("\"Delete Database USB\"") && !File.Exists(db));
		Leave();
	}

	// Characters sung so far on the TV view: a highlight is a second text drawn at a row's place.
	static int TvSung(string s)
	{
		int n = 0;
		var rows = new System.Collections.Generic.HashSet<string>();
		foreach (Match m in Regex.Matches(Tv(s), "text x=(-?\\d+) y=(-?\\d+) col=\\w+ \"([^\"]*)\""))
			if (!rows.Add(m.Groups[1].Value + "," + m.Groups[2].Value))
				n += m.Groups[3].Length;
		return n;
	}

	// The TV part of the screen, after the LCD's.
	static string Tv(string s) { return s.Contains("\nTV ") ? s.Substring(s.IndexOf("\nTV ")) : ""; }

	// While a song plays, the TV view shows its lyrics in its own rows, sung as the song goes.
	[Fact]
	public void TvShowsTheLyricsOfTheSongInPlay()
	{
		Tap(WaitFor(Library), "\"FILES\"");
		string s = WaitFor(t => t.Contains("/sdmemory/songs:") || t.Contains("\"songs\""));
		if (!s.Contains("/sdmemory/songs:"))
			ScreenFile.Touch(ScreenFile.At(s, "songs"));
		WaitFor(t => t.Contains("/sdmemory/songs:"));
		ScreenFile.Panel("PLAY");
		int sung = TvSung(WaitFor(t => Tv(t).Contains("\"How I wonder\"") && TvSung(t) > 0));
		WaitFor(t => TvSung(t) > sung + 5);
		ScreenFile.Panel("STOP", "wait 300", "STOP");
		WaitFor(t => Library(t) && t.Contains("\"Title (select a song)\""));
	}
}
