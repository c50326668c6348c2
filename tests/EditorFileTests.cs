using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The lyrics and marker editors (G2, G3) on Demo in the running program, reached with EDIT while
// it plays: an edit saved into the song keeps the original as .bak, and Demo played again shows it.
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

	// REC at bar 5, where Demo has no marker, adds one named on the keyboard; SAVE writes it.
	[Fact]
	public void AddedMarkerIsSavedIntoTheSong()
	{
		Edit("MARKER");
		WaitFor(t => t.Contains("\"7\"") && Bar(t) == 5);
		ScreenFile.Panel("REC");
		// The names already in the song db come first, "<new>" last.
		WaitFor(t => t.Contains("\"<new>\""));
		ScreenFile.Panel("enc +20", "ENTER");
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"MARKER:\"")), "Z"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"Z\"") && t.Contains("\"q\"")), "q"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"Zq\"")), "OK"));
		Tap(WaitFor(t => !t.Contains("\"MARKER:\"") && t.Contains("\"5\"")), "\"SAVE\"");
		Tap(WaitFor(t => t.Contains("\"Do you want to save changes?\"")), "\"YES\"");
		WaitFor(t => !t.Contains("\"Do you want to save changes?\"") && File.Exists(UsbRun.Demo + ".bak"));
		Stop();

		Tap(Play(), "img=topbar_btn_marker_");
		WaitFor(t => t.Contains("\"Verse\"") && t.Contains("\"Zq\"") && t.Contains("\"Chorus\""));
	}
}
