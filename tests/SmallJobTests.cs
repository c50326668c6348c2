using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Rennoro;
using Xunit;

// Touch calibration and full-screen lyrics on the running program, read off its screen; the CD+G
// packets of a song through CdgReader. Each screen test starts and ends on the song library.
public class SmallJobTests : IClassFixture<ProgramRun>
{
	static string WaitFor(Func<string, bool> shown, int seconds = 20) { return ScreenFile.WaitFor(shown, seconds); }
	static bool Library(string s) { return s.Contains("\"Title (select a song)\"") && s.Contains("\"FILES\"") && s.Contains("\"Add to Quick\""); }
	// The main bar, hidden while the lyrics take the whole screen.
	static bool Bar(string s) { return s.Contains("\"SETUP\""); }

	static void OpenSongs()
	{
		ScreenFile.Touch(ScreenFile.Centre(WaitFor(Library), "\"FILES\""));
		string s = WaitFor(t => t.Contains("/sdmemory/songs:") || t.Contains("\"songs\""));
		if (!s.Contains("/sdmemory/songs:"))
			ScreenFile.Touch(ScreenFile.At(s, "songs"));
		WaitFor(t => t.Contains("/sdmemory/songs:"));
	}

	[Fact]
	public void LongEscShowsTheCalibrationUntilTheToolEnds()
	{
		WaitFor(Library);
		ScreenFile.Panel("ESC long");
		WaitFor(t => t.Contains("img=TouchC800.png"));
		WaitFor(t => !t.Contains("img=TouchC800.png") && Library(t), 10);
		OpenSongs();
	}

	[Fact]
	public void TouchOnTheLyricsAfterEscOpensTheFullScreenAgain()
	{
		OpenSongs();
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
		if (!Library(WaitFor(t => true)))
			ScreenFile.Panel("STOP");
		WaitFor(Library);
	}

	[Fact]
	public void CdgFirstPacketOfASongIsDrawn()
	{
		string mp3 = Path.Combine(Path.GetTempPath(), "rennoro_cdg_" + Guid.NewGuid().ToString("N") + ".MP3");
		string cdg = Path.ChangeExtension(mp3, ".cdg");
		// Eight packets, each with its number as instruction.
		byte[] packets = new byte[8 * 24];
		for (int i = 0; i < 8; i++) {
			packets[i * 24] = 0x09;
			packets[i * 24 + 1] = (byte)i;
		}
		File.WriteAllBytes(cdg, packets);
		try {
			CdgReader reader = new CdgReader(null, null);
			reader.load(mp3);
			for (int t = 0; t < 100 && reader.getCommand(7) == null; t++)
				Thread.Sleep(10);
			// What updateCdgViews draws at 100 ms into the song: every packet loaded, from the first.
			var next = (CdgReader.CdgCommand[])typeof(CdgReader).GetMethod("getNextCommands", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(reader, new object[] { 100 });
			Assert.Equal(8, next.Length);
			Assert.Equal(0, next[0].instruction);
		}
		finally {
			File.Delete(cdg);
		}
	}
}
