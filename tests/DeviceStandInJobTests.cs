using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Rennoro;
using Xunit;

// Jobs that wait on what the device stand-ins answer (stubs/ComDLL.c, stubs/Extract.c), through the
// program's own classes: the sound board started as Program.Main starts it, and songs saved by the
// editors and read again as the engine loads them.
[Collection("device")]
public class DeviceStandInJobTests
{
	static SoundBoard board;
	readonly Device dev;

	public DeviceStandInJobTests(Device d)
	{
		dev = d;
	}

	// An engine on the sound board, which is opened, reset and polled as Main and engine.Init do.
	Engine OnBoard()
	{
		lock (typeof(DeviceStandInJobTests)) {
			if (board == null) {
				new Setup(Path.Combine(dev.Folder("board"), "Preset.DAT"));
				Assert.NotEqual(0, ComInterface.OpenCom());
				SoundBoard b = new SoundBoard(new Microphone(6), new MidiEq());
				// Its loop then polls for the rest of the run: in the background, so the run can end.
				((Thread)typeof(SoundBoard).GetField("threadFujitsu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b)).IsBackground = true;
				b.Init();
				while (!b.Alive)
					Thread.Sleep(50);
				b.enableUpdate = true;
				board = b;
			}
		}
		Engine engine = (Engine)FormatterServices.GetUninitializedObject(typeof(Engine));
		engine.soundBoard = board;
		typeof(Engine).GetField("dataTransfer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(engine, new DataTransfer());
		return engine;
	}

	// A firmware image in the test's storage (never in the app folder, where Main would find it).
	string Image(string name)
	{
		byte[] b = new byte[70000];
		for (int i = 0; i < b.Length; i++)
			b[i] = (byte)(i * 7 + 1);
		string path = Path.Combine(dev.Folder("board"), name);
		File.WriteAllBytes(path, b);
		return path;
	}

	static void Load(string path)
	{
		byte[] song = File.ReadAllBytes(path), buf = new byte[song.Length + 512];
		song.CopyTo(buf, 0);
		Assert.True(ExtractInterface.NormalizeSequence(buf, song.Length));
	}

	static string[] Rows()
	{
		ArrayList rows = new ArrayList();
		ExtractInterface.GetTextLinesStruct(ref rows);
		return Array.ConvertAll(rows.ToArray(), r => ((TEXT_EV)r).Text);
	}

	// Sound-board CPU programming (Program.CheckFujistuSoftwareReload): after the image and the
	// loader reset the board goes busy, then ready, and the image is deleted.
	[Fact]
	public void CpuImageIsProgrammedAndDeleted()
	{
		Engine engine = OnBoard();
		string image = Image("MERISHT.mhx");
		Assert.True(engine.ReloadNewFujitsuSoftware(image));
		Assert.False(File.Exists(image));
	}

	// DSP programming (Main, SoundBoard.FlashNewDream): the programming flag rises after the image
	// and the reset, then clears, and the image is deleted.
	[Fact]
	public void DspImageIsProgrammedAndDeleted()
	{
		Engine engine = OnBoard();
		string image = Image("rennoroSam2.bin");
		Assert.True(engine.ReloadNewDreamSoftware(image, SoundBoard.DreamDSP.SAM2));
		Assert.False(File.Exists(image));
	}

	// Key/tempo and a track volume saved into a KAR as EditMidiForm2.saveFile saves them: the song
	// loaded again gives them back to the MIDI editor as Engine builds it.
	[Fact]
	public void KeyTempoAndTrackVolumeSavedInAKarAreReadBack()
	{
		string path = Path.Combine(dev.Folder("standin"), "KEYS.KAR");
		File.WriteAllBytes(path, Device.Kar("Blue Moon", "The Singer"));
		SongFileRW rw = new SongFileRW();
		Assert.True(rw.openFile(path));
		rw.resetMissingControl();
		MidiEditParam edit = new MidiEditParam { deltaKey = 2, deltaBpm = 1 };
		edit.tracks[0] = new MidiTrackParam { volume = 90 };
		rw.setSongEditParam(edit);
		Assert.True(rw.saveToFile(path));

		Load(path);
		byte[] db, initial, inserts;
		ExtractInterface.GetDbStruct(out db);
		MidiEditor editor = new MidiEditor(db);
		ExtractInterface.GetMidiInitialValues(out initial, out inserts);
		editor.SetInitialValues(initial, inserts);
		Assert.Equal(2, editor.key);
		Assert.Equal(1, editor.bpm);
		Assert.Equal(90, editor.track[0].Volume);
	}

	// Marker editor SAVE on a KAR (EditMarkerForm2): the song keeps its tracks, so the chord names of
	// one stay out of the lyrics of the other.
	[Fact]
	public void MarkerSaveLeavesTheLyricsAsTheyWere()
	{
		string path = Path.Combine(dev.Folder("standin"), "CHORDS.KAR");
		File.WriteAllBytes(path, Device.Smf(
			Device.Track(Device.Meta(0, 1, "C"), Device.Meta(1920, 1, "G"), Device.Meta(1920, 1, "Am"), Device.Meta(0, 6, "Chorus"),
				Device.Ev(0, 0x90, 60, 100), Device.Ev(480, 0x80, 60, 0)),
			Device.Track(Device.Meta(480, 1, "\\Hel"), Device.Meta(240, 1, "lo "), Device.Meta(240, 1, "world"), Device.Meta(960, 1, "/Sec"),
				Device.Meta(240, 1, "ond "), Device.Meta(240, 1, "li"), Device.Meta(240, 1, "ne "), Device.Meta(240, 1, "end"))));
		Load(path);
		string[] rows = Rows();
		Engine engine = (Engine)FormatterServices.GetUninitializedObject(typeof(Engine));
		engine.playPath = path;
		engine.Markers = new ArrayList();
		ExtractInterface.GetMarkersStruct(ref engine.Markers);
		object form = FormatterServices.GetUninitializedObject(typeof(EditMarkerForm2));
		typeof(Rennoro.Form).GetField("engine", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, engine);
		Assert.True((bool)typeof(EditMarkerForm2).GetMethod("saveMidiMiderio", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null));

		Load(path);
		Assert.Equal(2, rows.Length);
		Assert.Equal(rows, Rows());
	}
}

// The program run (start.sh) with two MP3s added to its songs folder, removed again at the end: one
// to cue, one with a lyrics block as EditTextForm2.saveMp3Std writes it.
public class StandInSongsRun : IDisposable
{
	public readonly string Sunny, Lyrics;
	readonly ProgramRun run;

	public StandInSongsRun()
	{
		string songs = Path.Combine(ScreenFile.Root, "build/run/sdmemory/songs"), la = "[00:02.00]Row one here\r\n[00:05.00]Row two there\r\n";
		Directory.CreateDirectory(songs);
		Sunny = Mp3(Path.Combine(songs, "Sunny.MP3"), "Sunny Day", "");
		Lyrics = Mp3(Path.Combine(songs, "Lyrics.MP3"), "Lyric Tune",
			"LYRICSBEGININD0000211LYR" + la.Length.ToString("00000") + la + (la.Length + 29).ToString("000000") + "LYRICS200");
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
		foreach (string f in new string[] { Sunny, Lyrics, Lyrics + ".bak" })
			File.Delete(f);
	}
}

// The same stand-ins under the running program, through its panel, touches and screen. Each test
// starts and ends on the song library with no song in play.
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
	static void Play(string row, string header)
	{
		Tap(WaitFor(Library), "\"FILES\"");
		string s = WaitFor(t => t.Contains("/sdmemory/songs:") || t.Contains("\"songs\""));
		if (!s.Contains("/sdmemory/songs:"))
			ScreenFile.Touch(ScreenFile.At(s, "songs"));
		s = WaitFor(t => t.Contains("/sdmemory/songs:") && Shows(t, row));
		ScreenFile.Touch(ScreenFile.At(s, Shown(s, row)));
		ScreenFile.Panel("PLAY");
		WaitFor(t => Shows(t, header) && Status(t) == 1);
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
}
