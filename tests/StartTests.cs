using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The start: start.sh lays out the device storage, starts the graphics stand-in and runs
// Program.Main on the stand-ins until it is stopped.
public class StartTests
{
	[Fact]
	public void MainReachesTheLibraryAndAnswersTouchAndPanelKeys()
	{
		bool hadStorage = Directory.Exists("/sdmemory"), hadTemp = Directory.Exists("/Temp");
		File.Delete(Path.Combine(ScreenFile.Control, "screen.txt"));
		Process p = Process.Start(new ProcessStartInfo("setsid", "./start.sh") { WorkingDirectory = ScreenFile.Root, UseShellExecute = false });
		try {
			string s = ScreenFile.WaitFor(t => t.Contains("\"SETUP\"") && t.Contains("Recorded files") && !t.Contains("splash"));
			ScreenFile.Touch(ScreenFile.Centre(s, "\"SETUP\""));
			s = ScreenFile.WaitFor(t => t.Contains("\"EXIT\""));
			ScreenFile.Touch(ScreenFile.Centre(s, "\"EXIT\""));
			ScreenFile.WaitFor(t => !t.Contains("\"EXIT\""));
			ScreenFile.Panel("SEARCH");
			// The search keyboard, or the warning that the song database is still empty.
			ScreenFile.WaitFor(t => t.Contains("\"SEARCH:\"") || t.Contains("The database is empty."));
		}
		finally {
			Process.Start("kill", "-- -" + p.Id).WaitForExit();
			p.WaitForExit();
			if (!hadStorage)
				File.Delete("/sdmemory");
			if (!hadTemp)
				File.Delete("/Temp");
		}
	}
}
