using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The lyrics editor on Demo in the running program, reached with EDIT while it plays: an edit
// saved into the song keeps the original as .bak, and Demo played again shows it.
[Collection("usb")]
public class EditorFileTests : IDisposable
{
	static string WaitFor(Func<string, bool> shown) { return ScreenFile.WaitFor(shown, 20); }
	static void Tap(string screen, string item) { ScreenFile.Touch(ScreenFile.Centre(screen, item)); }
	static int Bar(string s) { Match m = Regex.Match(s, "\"(\\d+)\\.\\d\""); return m.Success ? int.Parse(m.Groups[1].Value) : -1; }

	// Demo played from the songs folder.
	static string Play()
	{
		Tap(WaitFor(t => t.Contains("\"Add to Quick\"")), "\"FILES\"");
		string s = WaitFor(t => t.Contains("/sdmemory/songs:") || t.Contains("\"songs\""));
		if (!s.Contains("/sdmemory/songs:"))
			ScreenFile.Touch(ScreenFile.At(s, "songs"));
		WaitFor(t => t.Contains("/sdmemory/songs: 1 Midi"));
		ScreenFile.Panel("PLAY");
		return WaitFor(t => t.Contains("\"Demo - Rennoro\"") && t.Contains("\"EDIT\"") && Bar(t) >= 1);
	}

	// The editor's button on the main bar of EDIT, while Demo plays.
	static void Edit(string editor)
	{
		Tap(Play(), "\"EDIT\"");
		Tap(WaitFor(t => t.Contains("\"RESTORE\"") && t.Contains("\"" + editor + "\"")), "\"" + editor + "\"");
	}

	// Stopped, back on the library.
	static void Stop()
	{
		ScreenFile.Panel("ESC", "STOP", "wait 500", "STOP");
		WaitFor(t => t.Contains("\"Title (select a song)\"") && t.Contains("\"Add to Quick\""));
	}

	public void Dispose()
	{
		Stop();
		File.Copy(Path.Combine(ScreenFile.Root, "songs/Demo.KAR"), UsbRun.Demo, true);
		File.Delete(UsbRun.Demo + ".bak");
	}

	// REC at bar 4 retimes the row then sung, the second (from 3.4.1); ESC saves it in lyrics format.
	[Fact]
	public void RetimedLyricsAreSavedIntoTheSong()
	{
		Edit("LYRICS");
		WaitFor(t => t.Contains("\"3.4.1\"") && Bar(t) == 4);
		ScreenFile.Panel("REC");
		WaitFor(t => !t.Contains("\"3.4.1\""));
		ScreenFile.Panel("ESC");
		Tap(WaitFor(t => t.Contains("\"SAVE IN LYRICS FORMAT\"")), "\"YES\"");
		WaitFor(t => !t.Contains("\"SAVE FILE\"") && File.Exists(UsbRun.Demo + ".bak"));
		Assert.Equal(File.ReadAllBytes(Path.Combine(ScreenFile.Root, "songs/Demo.KAR")), File.ReadAllBytes(UsbRun.Demo + ".bak"));
		Stop();

		Edit("LYRICS");
		WaitFor(t => t.Contains("\"2.1.1\"") && t.Contains("\"5.3.1\"") && !t.Contains("\"3.4.1\""));
	}
}
