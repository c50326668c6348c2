using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The program started as ProgramRun starts it, with songs written for these tests into the
// internal storage (the folder "jobs": Demo, Chords with C Am7 F G7 in turn a bar each in its first
// track and fewer lyrics in its second, Edit with a track volume of 100, Info, each 32 s), an
// effect in EFFECTS and a bridge in BRIDGES. They and the effect and bridge lists are removed again
// at the end, and the default preset, which the setters of the chords view and the lyrics panel
// write at once, is put back as it was.
public class JobSongsRun : ProgramRun, IDisposable
{
	public static readonly string Storage = Path.Combine(ScreenFile.Root, "build/run/sdmemory");
	static readonly string[] Made = { "jobs", "EFFECTS/Boom.MP3", "BRIDGES/Loop.MP3", "system/Rennoro/EfxPath.LST", "system/Rennoro/BrgPath.LST" };
	static readonly string Preset = Path.Combine(Storage, "system/Rennoro/Preset.DAT");
	static byte[] preset;

	public JobSongsRun() : base("songs", Lay)
	{
	}

	static void Lay()
	{
		Remove();
		preset = File.Exists(Preset) ? File.ReadAllBytes(Preset) : null;
		string jobs = Path.Combine(Storage, "jobs");
		Directory.CreateDirectory(jobs);
		Directory.CreateDirectory(Path.Combine(Storage, "EFFECTS"));
		Directory.CreateDirectory(Path.Combine(Storage, "BRIDGES"));
		File.Copy(Path.Combine(ScreenFile.Root, "songs/Demo.KAR"), Path.Combine(jobs, "Demo.KAR"));
		List<byte[]> chords = new List<byte[]> { Device.Meta(0, 3, "Chords") }, lyrics = new List<byte[]>();
		for (int i = 0; i < 16; i++)
			chords.Add(Device.Meta(i == 0 ? 0 : 1920, 1, new[] { "C", "Am7", "F", "G7" }[i % 4]));
		chords.AddRange(new[] { Device.Ev(0, 0x90, 60, 100), Device.Ev(1920, 0x80, 60, 0) });
		foreach (string syllable in new[] { "\\Sing ", "a ", "song ", "of ", "the ", "chords ", "/as ", "they ", "go ", "by" })
			lyrics.Add(Device.Meta(1920, 1, syllable));
		File.WriteAllBytes(Path.Combine(jobs, "Chords.KAR"), Device.Smf(Device.Track(chords.ToArray()), Device.Track(lyrics.ToArray())));
		File.WriteAllBytes(Path.Combine(jobs, "Edit.KAR"), Song("Edit", Device.Ev(0, 0xB0, 7, 100)));
		File.WriteAllBytes(Path.Combine(jobs, "Info.KAR"), Song("Info"));
		File.WriteAllBytes(Path.Combine(Storage, "EFFECTS/Boom.MP3"), Mp3(1));
		File.WriteAllBytes(Path.Combine(Storage, "BRIDGES/Loop.MP3"), Mp3(2));
	}

	// A one-track song at 120 bpm: its name, the events given, then two notes of 8 bars each.
	static byte[] Song(string title, params byte[][] head)
	{
		List<byte[]> events = new List<byte[]> { Device.Meta(0, 3, title) };
		events.AddRange(head);
		events.AddRange(new[] { Device.Ev(0, 0xC0, 0), Device.Ev(0, 0x90, 60, 100), Device.Ev(15360, 0x80, 60, 0),
			Device.Ev(0, 0x90, 62, 100), Device.Ev(15360, 0x80, 62, 0) });
		return Device.Smf(Device.Track(events.ToArray()));
	}

	// Silent MPEG-1 Layer III frames at 128 kbit/s (417 bytes each) for about the seconds given.
	static byte[] Mp3(int seconds)
	{
		byte[] b = new byte[seconds * 16000];
		for (int i = 0; i + 417 <= b.Length; i += 417) {
			b[i] = 0xFF; b[i + 1] = 0xFB; b[i + 2] = 0x90;
		}
		return b;
	}

	static void Remove()
	{
		foreach (string m in Made) {
			string p = Path.Combine(Storage, m);
			if (Directory.Exists(p))
				Directory.Delete(p, true);
			File.Delete(p);
		}
	}

	public new void Dispose()
	{
		base.Dispose();
		Remove();
		if (preset != null)
			File.WriteAllBytes(Preset, preset);
		else
			File.Delete(Preset);
	}
}

// Reading and driving the screen of the running program, as JobTests does.
static class Jobs
{
	public static string WaitFor(Func<string, bool> shown, int seconds = 20) { return ScreenFile.WaitFor(shown, seconds); }
	public static void Tap(string screen, string item) { ScreenFile.Touch(ScreenFile.Centre(screen, item)); }
	public static bool Library(string s) { return s.Contains("\"Title (select a song)\"") && s.Contains("\"FILES\"") && s.Contains("\"Add to Quick\""); }
	// The play status icon: 1 play, 0 pause, 4 stop; -1 while it is off the screen.
	public static int Status(string s) { return Number(s, "frame=(\\d+) alpha=\\d+ img=topbar_status_"); }
	// The bar of the header's bar.beat label.
	public static int Bar(string s) { return Number(s, "\"(\\d+)\\.\\d\""); }
	static int Number(string s, string pattern) { Match m = Regex.Match(s, pattern); return m.Success ? int.Parse(m.Groups[1].Value) : -1; }
	// The LCD part of the screen (the TV sprites follow it).
	public static string Lcd(string s) { int tv = s.IndexOf("\nTV "); return tv < 0 ? s : s.Substring(0, tv); }

	// A point on the sprite that shows the picture, the given fraction of its width from its left.
	public static string Along(string s, string img, double part)
	{
		Match m = Regex.Match(s, "x=(\\d+) y=(\\d+) w=(\\d+) h=(\\d+) [^\\n]*img=" + Regex.Escape(img));
		Assert.True(m.Success, img);
		return (int)(int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[3].Value) * part) + " " + (int.Parse(m.Groups[2].Value) + int.Parse(m.Groups[4].Value) / 2);
	}

	// The library in the jobs folder with the song selected (a selected row is drawn white).
	public static string Select(string song)
	{
		Tap(WaitFor(Library), "\"FILES\"");
		string s = WaitFor(t => t.Contains("/sdmemory/jobs:") || t.Contains("\"jobs\""));
		if (!s.Contains("/sdmemory/jobs:"))
			ScreenFile.Touch(ScreenFile.At(s, "jobs"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("/sdmemory/jobs:") && t.Contains("\"" + song + "\"")), song));
		return WaitFor(t => t.Contains("col=00FFFFFF \"" + song + "\""));
	}

	public static string Play(string song)
	{
		Select(song);
		ScreenFile.Panel("PLAY");
		return WaitFor(t => Regex.IsMatch(t, "col=00FFFFFF \"" + song + "( - |\")") && Status(t) == 1);
	}

	// The first STOP pauses, the second stops.
	public static void Stop()
	{
		ScreenFile.Panel("STOP");
		if (!Library(WaitFor(t => Status(t) != 1 || Library(t))))
			ScreenFile.Panel("STOP");
		WaitFor(t => Library(t) && Status(t) == 4);
	}
}

// Jobs of the song in play, through the panel keys and touches of the running program, read off
// its screen. Each starts and ends on the song library with no song in play.
public class PlayJobTests : IClassFixture<JobSongsRun>
{
	static string WaitFor(Func<string, bool> shown, int seconds = 20) { return Jobs.WaitFor(shown, seconds); }
	static void Tap(string screen, string item) { Jobs.Tap(screen, item); }

	// Seek: the first touch on the header's position bar takes the focus, the second sets the
	// target (the bar label shows it in the selection colour), ENTER jumps to that bar.
	[Fact]
	public void HeaderBarTouchedTwiceThenEnterJumpsAhead()
	{
		Jobs.Play("Demo");
		// A jump asked for while the song is still being sent to the board (bar 1) is dropped.
		string at = Jobs.Along(WaitFor(t => Jobs.Bar(t) == 2), "topbar_progress_bg.png", 0.7);
		ScreenFile.Touch(at);
		WaitFor(t => t.Contains("col=00FFB600 \""));
		ScreenFile.Touch(at);
		int bar = Jobs.Bar(WaitFor(t => Regex.IsMatch(t, "col=00FFB600 \"[6-8]\\.1\"")));
		ScreenFile.Panel("ENTER");
		// Played on from bar 2, the song would need 8 s to get there. The jump ends when the label
		// leaves the selection colour; a STOP before that is lost.
		Assert.Equal(bar, Jobs.Bar(WaitFor(t => Jobs.Bar(t) >= 5 && Jobs.Status(t) == 1 && !t.Contains("col=00FFB600 \""), 4)));
		Jobs.Stop();
	}

	// Chords view: the chord texts, more than the lyrics, are not taken for the lyrics; the song's
	// chords as text (Italian names), piano and guitar; TV shows a chord window on the TV, LCD keeps
	// the chord strip on the lyrics view once the chords view is left.
	[Fact]
	public void ChordsViewShowsTextPianoAndGuitarOnLcdAndTv()
	{
		Jobs.Play("Chords");
		Tap(WaitFor(t => t.Contains("\"as they go by\"")), "\"CHORDS\"");
		Tap(WaitFor(t => t.Contains("\"Lam7\"") && t.Contains("\"Fa\"")), "img=chord_btn_piano_");
		Tap(WaitFor(t => t.Contains("img=chord_piano_frame.png")), "img=chord_btn_guitar_");
		Tap(WaitFor(t => t.Contains("img=chord_guitar_frame_")), "\"TV\"");
		Tap(WaitFor(t => Regex.IsMatch(t, "\nTV sprite=[^\n]* col=00D9DADC")), "\"LCD\"");
		Tap(WaitFor(t => t.Contains("col=000B42AA \"LCD\"")), "\"CHORDS\"");
		WaitFor(t => !t.Contains("\"LCD\"") && Regex.IsMatch(Jobs.Lcd(t), "\nLCD sprite=[^\n]* w=679 [^\n]* col=00D9DADC"));
		Jobs.Stop();
	}

	// The value shown beside the quick panel's buttons.
	static string Value(string s) { return Regex.Match(s, "col=00111111 \"([^\"]+)\"\nLCD sprite=[^\n]*img=panel_value.png").Groups[1].Value; }

	// Lyrics quick panel: "T" on the lyrics view opens Preset, Size, Sync and Scroll; Size one
	// step larger with the encoder and ENTER breaks the long rows of the LCD lyrics in two.
	[Fact]
	public void LyricsPanelSizeStepBreaksTheLongRows()
	{
		Jobs.Play("Demo");
		Tap(WaitFor(t => t.Contains("img=btn_text_") && t.Contains("\"Up above the world so high\"")), "img=btn_text_");
		Tap(WaitFor(t => t.Contains("\"Size\"") && t.Contains("\"Scroll\"")), "\"Size\"");
		string size = Value(WaitFor(t => Value(t) != ""));
		ScreenFile.Panel("enc +1");
		WaitFor(t => Value(t) != "" && Value(t) != size);
		ScreenFile.Panel("ENTER");
		WaitFor(t => !t.Contains("\"Scroll\"") && Regex.IsMatch(Jobs.Lcd(t), "\"(so high|in the sky)\""));
		Jobs.Stop();
	}

	// Sound effects and bridges: EDIT on a slot lists its folder; ENTER gives the file to the
	// slot, which takes its name and is kept in the slot list. A bridge given so plays at once; a
	// second touch fades it out, the bridge buttons held off until the engine ends it.
	[Fact]
	public void EffectAndBridgeAreTakenFromTheirFoldersAndTheBridgePlays()
	{
		Tap(WaitFor(Jobs.Library), "\"EFX\"");
		Tap(WaitFor(t => t.Contains("\"EFFECT 1\"")), "\"EFFECT 1\"");
		// An empty slot touched turns EDIT on.
		Tap(WaitFor(t => t.Contains("col=00FFFFFF \"EDIT\"")), "\"EDIT\"");
		WaitFor(t => t.Contains("\"Audio EFX\"") && t.Contains("col=00FFFFFF \"Boom"));
		ScreenFile.Panel("ENTER");
		WaitFor(t => !t.Contains("\"Audio EFX\"") && t.Contains("\"Boom\""));
		Assert.Matches("EFFECTS.BOOM\\.MP3$", File.ReadAllLines(Path.Combine(JobSongsRun.Storage, "system/Rennoro/EfxPath.LST"))[0]);

		string s = WaitFor(t => true);
		Tap(s, "\"BRIDGE 1\"");
		Tap(s, "\"EDIT\"");
		WaitFor(t => t.Contains("\"Audio Bridge\"") && t.Contains("col=00FFFFFF \"Loop"));
		ScreenFile.Panel("ENTER");
		Tap(WaitFor(t => t.Contains("frame=1 img=effect_bridge_btn_?.png\n  text x=38 y=29 col=00003AA7 \"Loop\"")), "\"Loop\"");
		WaitFor(t => t.Contains("frame=2 img=effect_bridge_btn_?.png\n  text x=38 y=29 col=00003AA7 \"Loop\""));
		WaitFor(t => t.Contains("frame=0 img=effect_bridge_btn_?.png\n  text x=38 y=29 col=00FFFFFF \"Loop\""), 10);
		Tap(WaitFor(t => true), "\"EFX\"");
		WaitFor(t => Jobs.Library(t) && !t.Contains("\"Loop\""));
	}
}
