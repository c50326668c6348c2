using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Boot-time programming (Program.Main): a firmware image laid in the app folder before the start
// is programmed on the board (stubs/ComDLL.c answers busy, then ready), the notice says so, and
// Main then stops for ever, as on the device. Each test starts the program itself; the run is
// ended, and the image removed, whatever happens.
public class BoardProgrammingTests : IDisposable
{
	readonly bool hadStorage = Directory.Exists("/sdmemory"), hadTemp = Directory.Exists("/Temp");
	string image;
	Process run;

	// start.sh with the image in the app folder: the screen once programming has ended.
	string Start(string name)
	{
		string app = Path.Combine(ScreenFile.Root, "build/run/sdmemory/system/Rennoro");
		Directory.CreateDirectory(app);
		image = Path.Combine(app, name);
		File.WriteAllBytes(image, new byte[4096]);
		File.Delete(Path.Combine(ScreenFile.Control, "screen.txt"));
		run = Process.Start(new ProcessStartInfo("setsid", "./start.sh") { WorkingDirectory = ScreenFile.Root, UseShellExecute = false });
		return ScreenFile.WaitFor(t => t.Contains("\"Programming OK\"") || t.Contains("\"Error in Programming\""), 30);
	}

	public void Dispose()
	{
		if (run != null) {
			Process.Start("kill", "-- -" + run.Id).WaitForExit();
			run.WaitForExit();
		}
		File.Delete(image);
		if (!hadStorage)
			File.Delete("/sdmemory");
		if (!hadTemp)
			File.Delete("/Temp");
	}

	// Sound-board CPU (CheckFujistuSoftwareReload): after the image and the loader reset the board
	// goes busy, then ready; the image is deleted.
	[Fact]
	public void CpuImageInTheAppFolderIsProgrammedAtTheStart()
	{
		Assert.Contains("\"Programming OK\"", Start("MERISHT.mhx"));
		Assert.False(File.Exists(image));
	}

	// DSP2 (SoundBoard.FlashNewDream): the programming flag rises after the image and the reset,
	// then clears; the image is deleted.
	[Fact]
	public void DspImageInTheAppFolderIsProgrammedAtTheStart()
	{
		Assert.Contains("\"Programming OK\"", Start("rennoroSam2.bin"));
		Assert.False(File.Exists(image));
	}
}

// The program run (start.sh) with songs added to its songs folder, removed again at the end: two
// MP3s, one to cue, one with a lyrics block as EditTextForm2.saveMp3Std writes it; Keys, Demo under
// another title; Chord Tune, a KAR with the chords C G Am in their own track and two rows of lyrics
// (Hello world, Second line end), 10 bars.
public class StandInSongsRun : IDisposable
{
	public readonly string Sunny, Lyrics, Keys, Chords;
	readonly ProgramRun run;

	public StandInSongsRun()
	{
		string songs = Path.Combine(ScreenFile.Root, "build/run/sdmemory/songs"), la = "[00:02.00]Row one here\r\n[00:05.00]Row two there\r\n";
		Directory.CreateDirectory(songs);
		Sunny = Mp3(Path.Combine(songs, "Sunny.MP3"), "Sunny Day", "");
		Lyrics = Mp3(Path.Combine(songs, "Lyrics.MP3"), "Lyric Tune",
			"LYRICSBEGININD0000211LYR" + la.Length.ToString("00000") + la + (la.Length + 29).ToString("000000") + "LYRICS200");
		Encoding latin1 = Encoding.GetEncoding(28591);
		string demo = latin1.GetString(File.ReadAllBytes(Path.Combine(ScreenFile.Root, "songs/Demo.KAR")));
		File.WriteAllBytes(Keys = Path.Combine(songs, "Keys.KAR"), latin1.GetBytes(demo.Replace("Demo", "Keys")));
		File.WriteAllBytes(Chords = Path.Combine(songs, "Chords.KAR"), Device.Smf(
			Device.Track(Device.Meta(0, 1, "C"), Device.Meta(1920, 1, "G"), Device.Meta(1920, 1, "Am"), Device.Ev(0, 0x90, 60, 100), Device.Ev(15360, 0x80, 60, 0)),
			Device.Track(Device.Meta(0, 1, "@TChord Tune"), Device.Meta(0, 1, "@TTester"), Device.Meta(480, 1, "\\Hel"), Device.Meta(240, 1, "lo "),
				Device.Meta(240, 1, "world"), Device.Meta(960, 1, "/Sec"), Device.Meta(240, 1, "ond "), Device.Meta(240, 1, "li"), Device.Meta(240, 1, "ne "), Device.Meta(240, 1, "end"))));
		run = new ProgramRun();
	}

	// 20 s of 128 kbit/s frames that are not silent, then the text given, then an ID3v1 tag with the
	// title and the artist Tester.
	static string Mp3(string path, string title, string tail)
	{
		byte[] frame = new byte[417], tag = new byte[128], text = Encoding.ASCII.GetBytes(tail);
		for (int i = 4; i < frame.Length; i++)
			frame[i] = 0x55;
		new byte[] { 0xFF, 0xFB, 0x90, 0xC4 }.CopyTo(frame, 0);
		Encoding.ASCII.GetBytes("TAG" + title).CopyTo(tag, 0);
		Encoding.ASCII.GetBytes("Tester").CopyTo(tag, 33);
		using (FileStream f = File.Create(path)) {
			for (int i = 0; i < 765; i++)
				f.Write(frame, 0, frame.Length);
			f.Write(text, 0, text.Length);
			f.Write(tag, 0, tag.Length);
		}
		return path;
	}

	public void Dispose()
	{
		run.Dispose();
		foreach (string f in new string[] { Sunny, Lyrics, Keys, Chords })
			foreach (string g in new string[] { f, f + ".bak" })
				File.Delete(g);
	}
}

// Jobs that wait on what the device stand-ins answer (stubs/ComDLL.c, stubs/Extract.c), through the
// panel, touches and screen of the running program. Each test starts and ends on the song library
// with no song in play.
public class DeviceStandInScreenTests : IClassFixture<StandInSongsRun>
{
	readonly StandInSongsRun run;

	public DeviceStandInScreenTests(StandInSongsRun r)
	{
		run = r;
	}

	static string WaitFor(Func<string, bool> shown, int seconds = 20) { return ScreenFile.WaitFor(shown, seconds); }
	static void Tap(string screen, string item) { ScreenFile.Touch(ScreenFile.Centre(screen, item)); }
	static bool Library(string s) { return s.Contains("\"Title (select a song)\"") && s.Contains("\"FILES\""); }
	// The play status icon: 1 play, 0 pause, 4 stop; -1 while it is off the screen.
	static int Status(string s) { return Number(s, "frame=(\\d+) alpha=\\d+ img=topbar_status_"); }
	static int Bar(string s) { return Number(s, "\"(\\d+)\\.\\d\""); }
	static int Number(string s, string pattern) { Match m = Regex.Match(s, pattern); return m.Success ? int.Parse(m.Groups[1].Value) : -1; }
	// A text as the screen shows it: titles are upper case once the song database holds the song.
	static string Shown(string s, string text) { return Regex.Match(s, "\"(" + Regex.Escape(text) + ")\"", RegexOptions.IgnoreCase).Groups[1].Value; }
	static bool Shows(string s, string text) { return Shown(s, text) != ""; }

	// The song of the row played from the songs folder, with its title and artist in the header.
	static string Play(string row, string header)
	{
		Tap(WaitFor(Library), "\"FILES\"");
		string s = WaitFor(t => t.Contains("/sdmemory/songs:") || t.Contains("\"songs\""));
		if (!s.Contains("/sdmemory/songs:"))
			ScreenFile.Touch(ScreenFile.At(s, "songs"));
		s = WaitFor(t => t.Contains("/sdmemory/songs:") && Shows(t, row));
		ScreenFile.Touch(ScreenFile.At(s, Shown(s, row)));
		ScreenFile.Panel("PLAY");
		return WaitFor(t => Shows(t, header) && Status(t) == 1);
	}

	// The first STOP pauses, the second stops.
	static void Stop()
	{
		ScreenFile.Panel("STOP");
		if (!Library(WaitFor(t => Status(t) != 1 || Library(t))))
			ScreenFile.Panel("STOP");
		WaitFor(t => Library(t) && Status(t) == 4);
	}

	// GOTO from a MIDI song into a cued MP3: the board keeps its next-loaded flag until it has
	// switched, so the jump ends in the MP3, which plays under its own title.
	[Fact]
	public void GotoFromAMidiSongLandsInTheCuedMp3()
	{
		Play("Demo", "Demo - Rennoro");
		// A jump asked for while the song is still being sent to the board (bar 1) is dropped.
		Tap(WaitFor(t => Bar(t) >= 2), "\"SONGS\"");
		string s = WaitFor(t => Shows(t, "Sunny Day") && t.Contains("\"Add to Quick\""));
		ScreenFile.Touch(ScreenFile.At(s, Shown(s, "Sunny Day")));
		ScreenFile.Panel("ENTER");
		WaitFor(t => Shows(t, "Sunny Day - Tester") && Shows(t, "Demo - Rennoro"));
		ScreenFile.Panel("GOTO");
		WaitFor(t => t.Contains("\"Next song: No song\"") && Shows(t, "Sunny Day - Tester") && Status(t) == 1, 8);
		Stop();
	}

	// Lyrics sync editor on an MP3 (EditTextForm2.saveMp3Std), SAVE twice: the rows read back from
	// the lyrics block the first SAVE wrote come with their syllables, so the second keeps them.
	[Fact]
	public void LyricsSavedTwiceInAnMp3KeepTheirRows()
	{
		Play("Lyric Tune", "Lyric Tune - Tester");
		Tap(WaitFor(t => t.Contains("\"Row one here\"")), "\"EDIT\"");
		for (int i = 0; i < 2; i++) {
			DateTime saved = File.GetLastWriteTimeUtc(run.Lyrics);
			Tap(WaitFor(t => t.Contains("Press \"REC\" to sync lyrics") && Status(t) == 1), "\"SAVE\"");
			Tap(WaitFor(t => t.Contains("\"SAVE IN LYRICS FORMAT\"")), "\"YES\"");
			WaitFor(t => !t.Contains("\"SAVE FILE\"") && File.GetLastWriteTimeUtc(run.Lyrics) != saved && Status(t) == 1);
		}
		string file = Encoding.ASCII.GetString(File.ReadAllBytes(run.Lyrics));
		string block = file.Substring(file.LastIndexOf("LYRICSBEGIN"));
		Assert.Contains("]Row one here\r\n", block);
		Assert.Contains("]Row two there\r\n", block);
		Tap(WaitFor(t => true), "\"EXIT\"");
		Stop();
	}

	// Key and tempo saved into a KAR with the main bar's SAVE (Program.saveCurrSongParam): the song
	// played again shows them in the header.
	[Fact]
	public void KeyAndTempoSavedIntoAKarAreShownWhenItIsPlayedAgain()
	{
		Play("Keys", "Keys - Rennoro");
		ScreenFile.Panel("KEY_INC", "KEY_INC", "BPM_INC");
		Tap(WaitFor(t => t.Contains("\"[+2]\"") && t.Contains("\"[+1]\"")), "\"SAVE\"");
		Tap(WaitFor(t => t.Contains("\"Are you sure?\"")), "\"YES\"");
		WaitFor(t => !t.Contains("\"Are you sure?\"") && File.Exists(run.Keys + ".bak"));
		Stop();
		Play("Keys", "Keys - Rennoro");
		WaitFor(t => t.Contains("\"[+2]\"") && t.Contains("\"[+1]\""));
		Stop();
	}

	// Marker editor (EditMarkerForm2) on a KAR whose chords have their own track: REC adds a marker
	// named on the keyboard, SAVE writes it, and the song played again lists it, with its lyrics as
	// they were: no chord names in them.
	[Fact]
	public void MarkerSavedIntoAKarWithChordsLeavesItsLyricsAsTheyWere()
	{
		Tap(Play("Chord Tune", "Chord Tune - Tester"), "\"EDIT\"");
		Tap(WaitFor(t => t.Contains("\"RESTORE\"") && t.Contains("\"MARKER\"")), "\"MARKER\"");
		WaitFor(t => Bar(t) == 3);
		ScreenFile.Panel("REC");
		// The names already in the song db come first, "<new>" last.
		WaitFor(t => t.Contains("\"<new>\""));
		ScreenFile.Panel("enc +20", "ENTER");
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"MARKER:\"")), "Z"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"Z\"") && t.Contains("\"q\"")), "q"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"Zq\"")), "OK"));
		Tap(WaitFor(t => !t.Contains("\"MARKER:\"") && t.Contains("\"3\"")), "\"SAVE\"");
		Tap(WaitFor(t => t.Contains("\"Do you want to save changes?\"")), "\"YES\"");
		WaitFor(t => !t.Contains("\"Do you want to save changes?\"") && File.Exists(run.Chords + ".bak"));
		ScreenFile.Panel("ESC");
		Stop();

		Tap(Play("Chord Tune", "Chord Tune - Tester"), "img=topbar_btn_marker_");
		WaitFor(t => t.Contains("\"Zq\"") && t.Contains("\"Hello world\"") && t.Contains("\"Second line end\""));
		ScreenFile.Panel("ESC");
		Stop();
	}
}
