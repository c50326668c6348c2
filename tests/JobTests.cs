using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The screen file of a running program (start.sh): waits on it, finds sprites in it, and appends
// touches and panel keys to the control files.
static class ScreenFile
{
	public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ScreenFile).Assembly.Location), "../../../.."));
	public static readonly string Control = Path.Combine(Root, "build/run/control");

	public static string WaitFor(Func<string, bool> shown, int seconds = 120)
	{
		string file = Path.Combine(Control, "screen.txt");
		for (int i = 0; i < seconds * 10; i++) {
			string s = File.Exists(file) ? File.ReadAllText(file) : "";
			if (shown(s))
				return s;
			Thread.Sleep(100);
		}
		throw new TimeoutException(File.Exists(file) ? File.ReadAllText(file) : "no screen");
	}

	// The middle of the sprite that holds the item (a quoted text, or a picture such as "img=NAME").
	public static string Centre(string screen, string item)
	{
		Match m = Regex.Match(screen, "x=(\\d+) y=(\\d+) w=(\\d+) h=(\\d+)[^\\n]*\\n(  [^\\n]*\\n)*?  [^\\n]*" + Regex.Escape(item));
		Assert.True(m.Success, item);
		int[] v = new int[4];
		for (int i = 0; i < 4; i++)
			v[i] = int.Parse(m.Groups[i + 1].Value);
		return (v[0] + v[2] / 2) + " " + (v[1] + v[3] / 2);
	}

	// Just inside where a text starts: a row of a list, a key of the keyboard.
	public static string At(string screen, string text)
	{
		Match m = Regex.Match(screen, "x=(\\d+) y=(\\d+) w=[^\\n]*\\n(  [^\\n]*\\n)*?  text x=(-?\\d+) y=(-?\\d+) [^\\n]*\"" + Regex.Escape(text) + "\"");
		Assert.True(m.Success, text);
		return (int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[4].Value) + 8) + " " + (int.Parse(m.Groups[2].Value) + int.Parse(m.Groups[5].Value) + 10);
	}

	public static void Touch(string at)
	{
		File.AppendAllText(Path.Combine(Control, "touch.txt"), "touch " + at + "\n");
	}

	public static void Panel(params string[] keys)
	{
		File.AppendAllText(Path.Combine(Control, "panel.txt"), string.Join("\n", keys) + "\n");
	}
}

// Runs the program (once for a test class) with the songs folder (songs/Demo.KAR: lyrics, markers
// Intro/Verse/Chorus at bars 1/3/7, 120 bpm, about 20 s).
public class ProgramRun : IDisposable
{
	readonly bool hadStorage = Directory.Exists("/sdmemory"), hadTemp = Directory.Exists("/Temp");
	readonly Process p;

	public ProgramRun() : this("songs")
	{
	}

	// start.sh with these arguments, e.g. "songs --usb FOLDER" (internal: a class fixture has one public constructor).
	internal ProgramRun(string args) : this(args, null)
	{
	}

	// lay writes what a test class needs into the run's storage (build/run) before the start.
	protected ProgramRun(string args, Action lay)
	{
		File.Delete(Path.Combine(ScreenFile.Control, "screen.txt"));
		lay?.Invoke();
		p = Process.Start(new ProcessStartInfo("setsid", "./start.sh " + args) { WorkingDirectory = ScreenFile.Root, UseShellExecute = false });
		ScreenFile.WaitFor(t => t.Contains("\"SETUP\"") && t.Contains("\"FILES\"") && !t.Contains("splash"));
	}

	public void Dispose()
	{
		Process.Start("kill", "-- -" + p.Id).WaitForExit();
		p.WaitForExit();
		if (!hadStorage)
			File.Delete("/sdmemory");
		if (!hadTemp)
			File.Delete("/Temp");
	}
}

// One test a job, through the panel keys and touches of the running program, read off its screen.
// Each starts and ends on the song library with no song in play.
public class JobTests : IClassFixture<ProgramRun>
{
	const string Idle = "\"Title (select a song)\"";

	static string WaitFor(Func<string, bool> shown, int seconds = 20) { return ScreenFile.WaitFor(shown, seconds); }
	static void Tap(string screen, string item) { ScreenFile.Touch(ScreenFile.Centre(screen, item)); }
	static void Panel(params string[] keys) { ScreenFile.Panel(keys); }

	internal static bool Library(string s) { return s.Contains(Idle) && s.Contains("\"FILES\"") && s.Contains("\"Add to Quick\""); }
	// The play status icon: 1 play, 0 pause, 4 stop; -1 while it is off the screen.
	internal static int Status(string s) { return Number(s, "frame=(\\d+) alpha=\\d+ img=topbar_status_"); }
	// The bar of the header's bar.beat label.
	static int Bar(string s) { return Number(s, "\"(\\d+)\\.\\d\""); }
	// The seconds left of the song in play.
	static int Left(string s) { return Number(s, "\"-\\d\\d:(\\d\\d)\""); }
	// The number the pattern's group holds on the screen, -1 while the screen lacks it.
	static int Number(string s, string pattern) { Match m = Regex.Match(s, pattern); return m.Success ? int.Parse(m.Groups[1].Value) : -1; }
	static string Colour(string s, string text) { return Regex.Match(s, "col=(\\w+) \"" + Regex.Escape(text) + "\"").Groups[1].Value; }

	// The library in the songs folder, with Demo, its only song, selected.
	internal static void OpenSongs()
	{
		Tap(WaitFor(Library), "\"FILES\"");
		string s = WaitFor(t => t.Contains("/sdmemory/songs:") || t.Contains("\"songs\""));
		if (!s.Contains("/sdmemory/songs:"))
			ScreenFile.Touch(ScreenFile.At(s, "songs"));
		WaitFor(t => t.Contains("/sdmemory/songs:"));
	}

	static string Play()
	{
		OpenSongs();
		Panel("PLAY");
		return WaitFor(t => t.Contains("\"Demo - Rennoro\"") && Status(t) == 1);
	}

	// The first STOP pauses, the second stops.
	internal static void Stop()
	{
		Panel("STOP");
		if (!Library(WaitFor(t => Status(t) != 1 || Library(t))))
			Panel("STOP");
		WaitFor(t => Library(t) && Status(t) == 4);
	}

	// Characters sung so far on the lyrics view: a highlight is a second text drawn at a row's place.
	static int Sung(string s)
	{
		Match b = Regex.Match(s, "\\n\\S[^\\n]*\\n(  [^\\n]*\\n)*?  text [^\\n]*\"Like a diamond in the sky\"\\n(  [^\\n]*\\n)*");
		var rows = new System.Collections.Generic.HashSet<string>();
		int n = 0;
		foreach (Match m in Regex.Matches(b.Value, "text x=(-?\\d+) y=(-?\\d+) col=\\w+ \"([^\"]*)\""))
			if (!rows.Add(m.Groups[1].Value + "," + m.Groups[2].Value))
				n += m.Groups[3].Length;
		return n;
	}

	[Fact]
	public void PlayShowsTheLyricsAndTheHighlightMoves()
	{
		Play();
		int sung = Sung(WaitFor(t => t.Contains("\"How I wonder what you are\"") && Sung(t) > 0));
		WaitFor(t => Sung(t) > sung + 5);
		Stop();
	}

	[Fact]
	public void StopPausesThenStops()
	{
		Play();
		Panel("STOP");
		WaitFor(t => Status(t) == 0);
		// The time left may be drawn once more from the last position read before the pause.
		Thread.Sleep(500);
		string left = Regex.Match(WaitFor(t => true), "\"-\\d\\d:\\d\\d\"").Value;
		Thread.Sleep(1500);
		string s = WaitFor(t => true);
		Assert.Contains(left, s);
		Assert.Contains("\"Twinkle twinkle\"", s);
		Panel("STOP");
		WaitFor(t => Library(t) && Status(t) == 4);
	}

	[Fact]
	public void KeyAndTempoKeysChangeTheHeader()
	{
		Play();
		Panel("KEY_INC", "KEY_INC", "BPM_INC");
		WaitFor(t => t.Contains("\"[+2]\"") && t.Contains("\"[+1]\""));
		Stop();
	}

	[Fact]
	public void MixerShowsTheSixGroupsOfAMidiSong()
	{
		Tap(Play(), "\"MIXER\"");
		WaitFor(t => t.Contains("\"DRUM\"") && t.Contains("\"BASS\"") && t.Contains("\"GUITAR\"") && t.Contains("\"KEYBOARD\"")
			&& t.Contains("\"ORCHESTRA\"") && t.Contains("\"WIND\""));
		Stop();
	}

	// Marker list: ENTER on Chorus lands on its bar, 7. The list opens on the last marker passed:
	// GOTO on Verse lands on bar 3, where MARKER LOOP plays the verse (bars 3 to 6) again from bar 3.
	[Fact]
	public void MarkerListJumpsToTheChorusAndLoopsTheVerse()
	{
		Play();
		// A jump asked for while the song is still being sent to the board (bar 1) is dropped.
		Tap(WaitFor(t => Bar(t) == 2), "img=topbar_btn_marker_");
		WaitFor(t => t.Contains("\"Intro\"") && t.Contains("\"Verse\"") && t.Contains("\"Chorus\""));
		Panel("DN", "DN", "ENTER");
		// Played on from bar 2, the song would need 8 s to get to bar 6.
		Assert.Equal(7, Bar(WaitFor(t => Bar(t) >= 6 && Status(t) == 1, 5)));
		Stop();
		// With less than 7 s left (from bar 7 on) GOTO is not taken.
		Play();
		Tap(WaitFor(t => Bar(t) == 5), "img=topbar_btn_marker_");
		WaitFor(t => t.Contains("\"MARKER LOOP\""));
		Panel("GOTO");
		Assert.Equal(3, Bar(WaitFor(t => Bar(t) > 0 && Bar(t) < 5 && Status(t) == 1, 5)));
		Tap(WaitFor(t => !t.Contains("\"MARKER LOOP\"")), "img=topbar_btn_marker_");
		Tap(WaitFor(t => t.Contains("\"MARKER LOOP\"")), "\"MARKER LOOP\"");
		WaitFor(t => Bar(t) == 5, 8);
		Assert.Equal(3, Bar(WaitFor(t => Bar(t) > 0 && Bar(t) < 5, 6)));
		// A STOP while the loop jumps is lost: the loop is turned off once it has landed.
		Tap(WaitFor(t => Bar(t) == 4), "img=topbar_btn_marker_");
		Tap(WaitFor(t => t.Contains("\"MARKER LOOP\"")), "\"MARKER LOOP\"");
		WaitFor(t => Bar(t) == 6, 8);
		Stop();
	}

	// Full-screen lyrics: the lyrics alone, without the header.
	static bool FullScreen(string s) { return !s.Contains("img=topbar_bg_") && s.Contains("\"Twinkle twinkle\""); }

	// One touch on the lyrics under the header opens them full screen.
	static void OpenFullScreen()
	{
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("img=topbar_bg_") && t.Contains("\"Twinkle twinkle\"")), "Twinkle twinkle"));
		WaitFor(FullScreen, 3);
	}

	// Full-screen lyrics closed by the REC page, or by a STOP, open again at the next touch.
	[Fact]
	public void OneTouchOpensTheFullScreenLyricsAfterRecOrStopClosedThem()
	{
		Play();
		OpenFullScreen();
		Panel("REC");
		WaitFor(t => t.Contains("\"RECORDING SETUP\""));
		Panel("ESC");
		OpenFullScreen();
		Panel("STOP", "wait 500", "STOP");
		WaitFor(t => Library(t) && t.Contains("img=topbar_bg_"));
		Play();
		OpenFullScreen();
		Panel("ESC");
		WaitFor(t => !FullScreen(t));
		Stop();
	}

	[Fact]
	public void DjKeyShowsTheCueModesAndSwitchesThem()
	{
		WaitFor(Library);
		Panel("DJ");
		string s = WaitFor(t => t.Contains("\"WIZARD\"") && t.Contains("\"SHORT\"") && t.Contains("\"IMMEDIATE\""));
		string on = Colour(s, "X-FADE"), off = Colour(s, "IMMEDIATE");
		Assert.NotEqual(on, off);
		Tap(s, "\"IMMEDIATE\"");
		s = WaitFor(t => Colour(t, "IMMEDIATE") == on && Colour(t, "X-FADE") == off);
		Tap(s, "\"X-FADE\"");
		WaitFor(t => Colour(t, "IMMEDIATE") == off && Colour(t, "X-FADE") == on);
		Panel("DJ");
		WaitFor(t => !t.Contains("\"WIZARD\""));
	}

	// From the library: the REC page, a recording started and stopped, saved under the name proposed.
	static string Record()
	{
		WaitFor(Library);
		Panel("REC");
		WaitFor(t => t.Contains("\"RECORDING SETUP\""));
		Panel("REC");
		WaitFor(t => t.Contains("\"STOP\"") && t.Contains("\"Time 00:01"));
		Panel("REC");
		Tap(WaitFor(t => t.Contains("\"Do you want to save this recording?\"")), "\"YES\"");
		string s = WaitFor(t => t.Contains("\"FILE NAME:\""));
		ScreenFile.Touch(ScreenFile.At(s, "OK"));
		return Path.Combine(ScreenFile.Root, "build/run/sdmemory/Recorded files", Regex.Match(s, "\"(rec_\\d+)\"").Groups[1].Value + ".MP3");
	}

	[Fact]
	public void RecKeyRecordsAndSavesTheRecording()
	{
		string file = Record();
		try {
			WaitFor(t => !t.Contains("\"FILE NAME:\"") && File.Exists(file));
			Assert.True(new FileInfo(file).Length > 0);
		}
		finally {
			File.Delete(file);
		}
		Panel("ESC");
		WaitFor(Library);
	}

	[Fact]
	public void LongEnterShowsTheHelpOfTheKeysPressed()
	{
		WaitFor(Library);
		Panel("ENTER long");
		WaitFor(t => t.Contains("\" SONG LIBRARY\"") && t.Contains("\"Choose a song in the list and press ENTER to load it or\""));
		// The ENTER release and the next key close the window; a key then shows its own help.
		Panel("PLAY");
		string s = WaitFor(t => !t.Contains("\" SONG LIBRARY\""));
		if (!s.Contains("\" PLAY\""))
			Panel("PLAY");
		WaitFor(t => t.Contains("\" PLAY\"") && t.Contains("\"Plays the selected song. While a song is paused it\""));
		Panel("ESC");
		Assert.True(Library(WaitFor(t => !t.Contains("\" PLAY\""))));
		Assert.Equal(4, Status(WaitFor(t => true)));
	}

	// Setup, DATABASE, HARD DISK, YES, then back to the library.
	static void Rebuild()
	{
		Tap(WaitFor(Library), "\"SETUP\"");
		Tap(WaitFor(t => t.Contains("\"DATABASE\"")), "\"DATABASE\"");
		Tap(WaitFor(t => t.Contains("\"REBUILD DATABASE\"")), "\"HARD DISK\"");
		Tap(WaitFor(t => t.Contains("\"Rebuild Database HD\"")), "\"YES\"");
		Tap(WaitFor(t => !t.Contains("\"Rebuild Database HD\"") && !t.Contains("\"Rebuilding database\"")), "\"EXIT\"");
		Tap(WaitFor(Library), "\"ARTISTS\"");
	}

	[Fact]
	public void DatabaseRebuildFollowsTheSongsOnDisk()
	{
		Encoding Latin1 = Encoding.GetEncoding(28591);
		string song = Path.Combine(ScreenFile.Root, "build/run/sdmemory/songs/Zephyro.KAR");
		byte[] kar = File.ReadAllBytes(Path.Combine(ScreenFile.Root, "songs/Demo.KAR"));
		File.WriteAllBytes(song, Latin1.GetBytes(Latin1.GetString(kar).Replace("Rennoro", "Zephyro")));
		try {
			Rebuild();
			WaitFor(t => t.Contains("\"ZEPHYRO\"") && t.Contains("\"RENNORO\""));
		}
		finally {
			File.Delete(song);
		}
		Rebuild();
		WaitFor(t => t.Contains("\"RENNORO\"") && !t.Contains("\"ZEPHYRO\""));
		OpenSongs();
	}

	[Fact]
	public void EnterWhilePlayingCuesTheNextSongAndGotoJumpsIntoIt()
	{
		Play();
		Tap(WaitFor(t => t.Contains("\"Next song: No song\"") && Bar(t) >= 4), "\"SONGS\"");
		WaitFor(t => t.Contains("\"Add to Quick\"") && t.Contains("/sdmemory/songs:"));
		Panel("ENTER");
		// The footer names the cued song under the header's.
		int left = Left(WaitFor(t => t.Contains("\"NEXT\"") && Regex.Matches(t, "\"Demo - Rennoro\"", RegexOptions.IgnoreCase).Count == 2));
		Panel("GOTO");
		WaitFor(t => t.Contains("\"Next song: No song\"") && Left(t) > left, 8);
		Stop();
	}

	[Fact]
	public void SearchTypedOnTheKeyboardFindsTheSong()
	{
		Rebuild();
		Panel("SEARCH");
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"SEARCH:\"")), "D"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"D\"") && t.Contains("\"e\"")), "e"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"De\"")), "OK"));
		WaitFor(t => !t.Contains("\"SEARCH:\"") && t.Contains(" Midi: 1, MP3: 0") && t.Contains("\"DEMO\""));
		OpenSongs();
	}

	[Fact]
	public void NewPlaylistGetsTheSongAddedInItsEditor()
	{
		string lists = Path.Combine(ScreenFile.Root, "build/run/sdmemory/system/Playlist");
		int had = Directory.GetFiles(lists).Length;
		Tap(WaitFor(t => Library(t) && t.Contains("\"PLAYLIST\"")), "\"PLAYLIST\"");
		Tap(WaitFor(t => t.Contains("\"New Playlist\"")), "\"New Playlist\"");
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"PLAYLIST NAME:\"")), "Z"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"Z\"") && t.Contains("\"q\"")), "q"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"Zq\"")), "OK"));
		WaitFor(t => t.Contains("\"ADD\"") && t.Contains("\"INSERT\""));
		OpenSongs();
		Tap(WaitFor(t => true), "\"ADD\"");
		Tap(WaitFor(t => t.Contains("\"001\"")), "\"EXIT\"");
		WaitFor(t => t.Contains("\"Zq\"") && t.Contains("\"1 songs\""));
		Assert.Equal(had + 1, Directory.GetFiles(lists).Length);
		// Deleted again: the first row below New Playlist, the only playlist.
		Panel("DN");
		Tap(WaitFor(t => Regex.IsMatch(t, "col=00FFFFFF \"Zq\"")), "\"DEL\"");
		Tap(WaitFor(t => t.Contains("\"Delete Playlist\"")), "\"YES\"");
		Tap(WaitFor(t => !t.Contains("\"Zq\"")), "\"FILES\"");
		Assert.Equal(had, Directory.GetFiles(lists).Length);
		OpenSongs();
	}

	[Fact]
	public void MicrophonePresetSetsItsReverbAndExitAsksToSave()
	{
		Tap(WaitFor(Library), "\"SETUP\"");
		Tap(WaitFor(t => t.Contains("\"MICROPHONE\"")), "\"MICROPHONE\"");
		Tap(WaitFor(t => t.Contains("\"BALLAD\"") && !t.Contains("\"Vocal plate\"")), "\"BALLAD\"");
		Tap(WaitFor(t => t.Contains("\"Vocal plate\"")), "\"EXIT\"");
		Tap(WaitFor(t => t.Contains("\"Do you want to save changes?\"")), "\"NO\"");
		WaitFor(Library);
	}

	[Fact]
	public void PlayLastRecPlaysTheRecordingToItsEnd()
	{
		string file = Record();
		try {
			Tap(WaitFor(t => !t.Contains("\"FILE NAME:\"") && File.Exists(file)), "\"LAST REC\"");
			WaitFor(t => Regex.IsMatch(t, "\"STOP\"\n[^\n]*\"LAST REC\""));
			WaitFor(t => Regex.IsMatch(t, "\"PLAY\"\n[^\n]*\"LAST REC\""), 10);
		}
		finally {
			File.Delete(file);
		}
		Panel("ESC");
		WaitFor(Library);
	}
}
