using System;
using System.IO;
using System.Threading;
using Xunit;

// Touch calibration, full-screen lyrics and CD+G graphics on the running program, read off its
// screen. Each screen test starts and ends on the song library.
public class SmallJobTests : IClassFixture<CdgSongRun>
{
	static string WaitFor(Func<string, bool> shown, int seconds = 20) { return ScreenFile.WaitFor(shown, seconds); }
	// The main bar, hidden while the lyrics take the whole screen.
	static bool Bar(string s) { return s.Contains("\"SETUP\""); }

	[Fact]
	public void LongEscShowsTheCalibrationUntilTheToolEnds()
	{
		WaitFor(JobTests.Library);
		ScreenFile.Panel("ESC long");
		WaitFor(t => t.Contains("img=TouchC800.png"));
		WaitFor(t => !t.Contains("img=TouchC800.png") && JobTests.Library(t), 10);
		JobTests.OpenSongs();
	}

	[Fact]
	public void TouchOnTheLyricsAfterEscOpensTheFullScreenAgain()
	{
		JobTests.OpenSongs();
		ScreenFile.Panel("PLAY");
		string lyrics = ScreenFile.Centre(WaitFor(t => t.Contains("\"Twinkle twinkle\"") && Bar(t)), "\"Twinkle twinkle\"");
		ScreenFile.Touch(lyrics);
		WaitFor(t => !Bar(t));
		ScreenFile.Panel("ESC");
		WaitFor(Bar);
		ScreenFile.Touch(lyrics);
		WaitFor(t => !Bar(t), 5);
		ScreenFile.Panel("ESC");
		WaitFor(Bar);
		// The first STOP pauses, the second stops.
		ScreenFile.Panel("STOP");
		Thread.Sleep(1000);
		if (!JobTests.Library(WaitFor(t => true)))
			ScreenFile.Panel("STOP");
		WaitFor(JobTests.Library);
	}

	// An MP3 with a .cdg beside it, played from the library: its CD+G view shows every packet from the
	// first (the memory preset) on.
	[Fact]
	public void CdgOfAnMp3IsDrawnFromItsFirstPacket()
	{
		ScreenFile.Touch(ScreenFile.Centre(WaitFor(JobTests.Library), "\"FILES\""));
		string s = WaitFor(t => t.Contains("/sdmemory/songs:") || t.Contains("\"cdg\""));
		if (s.Contains("/sdmemory/songs:"))
			ScreenFile.Touch(ScreenFile.Centre(s, "img=library_btn_back_"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"cdg\"")), "cdg"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("/sdmemory/cdg:") && t.Contains("\"Cdg.MP3\"")), "Cdg.MP3"));
		WaitFor(t => t.Contains("col=00FFFFFF \"Cdg.MP3\""));
		ScreenFile.Panel("PLAY");
		WaitFor(t => Jobs.Lcd(t).Contains("  cdg packets=8 first=01 02 06 06 06 06 06 06\n"), 8);
		Jobs.Stop();
		ScreenFile.Touch(ScreenFile.Centre(WaitFor(JobTests.Library), "img=library_btn_back_"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"songs\"")), "songs"));
		WaitFor(t => t.Contains("/sdmemory/songs:"));
	}
}

// The program run with an MP3 and its CD+G graphics (memory preset, border preset, six tile blocks)
// in the internal storage's folder "cdg", removed again at the end.
public class CdgSongRun : ProgramRun, IDisposable
{
	static readonly string Folder = Path.Combine(ScreenFile.Root, "build/run/sdmemory/cdg");

	public CdgSongRun() : base("songs", Lay)
	{
	}

	static void Lay()
	{
		Directory.CreateDirectory(Folder);
		// 10 s of silent 128 kbit/s frames.
		byte[] mp3 = new byte[160000], cdg = new byte[8 * 24];
		for (int i = 0; i + 417 <= mp3.Length; i += 417)
			new byte[] { 0xFF, 0xFB, 0x90 }.CopyTo(mp3, i);
		for (int i = 0; i < 8; i++) {
			cdg[i * 24] = 0x09;
			cdg[i * 24 + 1] = (byte)(i < 2 ? i + 1 : 6);
		}
		File.WriteAllBytes(Path.Combine(Folder, "Cdg.MP3"), mp3);
		File.WriteAllBytes(Path.Combine(Folder, "Cdg.cdg"), cdg);
	}

	public new void Dispose()
	{
		base.Dispose();
		Directory.Delete(Folder, true);
	}
}
