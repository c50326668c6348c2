using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The start: start.sh lays out the device storage, starts the graphics stand-in and runs
// Program.Main on the stand-ins until it is stopped.
public class StartTests
{
	static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "../../../.."));
	static readonly string Control = Path.Combine(Root, "build/run/control");

	[Fact]
	public void MainReachesTheLibraryAndAnswersTouchAndPanelKeys()
	{
		bool hadStorage = Directory.Exists("/sdmemory"), hadTemp = Directory.Exists("/Temp");
		File.Delete(Path.Combine(Control, "screen.txt"));
		Process p = Process.Start(new ProcessStartInfo("setsid", "./start.sh") { WorkingDirectory = Root, UseShellExecute = false });
		try {
			string s = WaitFor(t => t.Contains("\"SETUP\"") && t.Contains("Recorded files") && !t.Contains("splash"));
			File.AppendAllText(Path.Combine(Control, "touch.txt"), "touch " + Centre(s, "SETUP") + "\n");
			s = WaitFor(t => t.Contains("\"EXIT\""));
			File.AppendAllText(Path.Combine(Control, "touch.txt"), "touch " + Centre(s, "EXIT") + "\n");
			WaitFor(t => !t.Contains("\"EXIT\""));
			File.AppendAllText(Path.Combine(Control, "panel.txt"), "SEARCH\n");
			// The search keyboard, or the warning that the song database is still empty.
			WaitFor(t => t.Contains("\"SEARCH:\"") || t.Contains("The database is empty."));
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

	static string WaitFor(Func<string, bool> shown)
	{
		string file = Path.Combine(Control, "screen.txt");
		for (int i = 0; i < 1200; i++) {
			string s = File.Exists(file) ? File.ReadAllText(file) : "";
			if (shown(s))
				return s;
			Thread.Sleep(100);
		}
		throw new TimeoutException(File.Exists(file) ? File.ReadAllText(file) : "no screen");
	}

	// The middle of the sprite that holds the text.
	static string Centre(string screen, string text)
	{
		Match m = Regex.Match(screen, "x=(\\d+) y=(\\d+) w=(\\d+) h=(\\d+)[^\\n]*\\n(  [^\\n]*\\n)*?  text [^\\n]*\"" + text + "\"");
		Assert.True(m.Success, text);
		int[] v = new int[4];
		for (int i = 0; i < 4; i++)
			v[i] = int.Parse(m.Groups[i + 1].Value);
		return (v[0] + v[2] / 2) + " " + (v[1] + v[3] / 2);
	}
}
