using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The batch file \Hard Disk\Commands.dat, replayed at boot: a line missing its argument is
// skipped, then a panel key (DJ shows the cue modes) and a library bar button (the playlists).
public class BatchRun : StickRun
{
	public BatchRun() : base("100,ENCODER\n3000,DJ\n500,FILTER_PLIST\n", false)
	{
	}
}

public class BatchJobTests : IClassFixture<BatchRun>
{
	[Fact]
	public void CommandsFileOnTheStickIsReplayedAtBoot()
	{
		ScreenFile.WaitFor(t => t.Contains("\"WIZARD\"") && t.Contains("\"New Playlist\""), 20);
		ScreenFile.Panel("DJ");
		ScreenFile.Touch(ScreenFile.Centre(ScreenFile.WaitFor(t => !t.Contains("\"WIZARD\""), 20), "\"FILES\""));
	}
}

// The development functions, on with the marker \sdmemory\miderioDev: the log export, the key
// logger and the clock and device code set from \Hard Disk\Date.txt.
public class DevRun : StickRun
{
	public DevRun() : base(null, true)
	{
	}
}

public class DevJobTests : IClassFixture<DevRun>
{
	readonly string stick;

	public DevJobTests(DevRun run)
	{
		stick = run.Stick;
	}

	static string WaitFor(System.Func<string, bool> shown) { return ScreenFile.WaitFor(shown, 20); }

	// The key logger writes each key as the batch file has it: "delay,KEY".
	[Fact]
	public void KeyLoggerWritesTheKeysForTheBatchFile()
	{
		string keys = Path.Combine(StickRun.Run, "Temp/Keys.dat");
		ScreenFile.Panel("ESC");
		for (int i = 0; i < 100 && !(File.Exists(keys) && Regex.IsMatch(File.ReadAllText(keys), "(?m)^\\d+,ESC$")); i++)
			Thread.Sleep(100);
		Assert.Matches("(?m)^\\d+,ESC$", File.ReadAllText(keys));
	}

	// In Setup, a long ESC with the master and mic 2 pots at 0 and mic 1 up copies the log to the
	// stick.
	[Fact]
	public void LongEscInSetupExportsTheLogToTheStick()
	{
		ScreenFile.Panel("pot 21 0", "pot 20 0", "pot 19 100");
		ScreenFile.Touch(ScreenFile.Centre(WaitFor(t => t.Contains("\"SETUP\"") && !t.Contains("\"EXIT\"")), "\"SETUP\""));
		WaitFor(t => t.Contains("\"GENERAL\""));
		ScreenFile.Panel("ESC long");
		string s = WaitFor(t => t.Contains("\"File LOG transferred!\""));
		Assert.True(File.Exists(Path.Combine(stick, "Rennoro.log")));
		ScreenFile.Touch(ScreenFile.Centre(s, "\"OK\""));
		ScreenFile.Panel("pot 19 0");
		ScreenFile.Touch(ScreenFile.Centre(WaitFor(t => !t.Contains("File LOG")), "\"EXIT\""));
		WaitFor(t => t.Contains("\"SETUP\"") && !t.Contains("\"EXIT\""));
	}

	// Out of Setup, a long ESC reads "date;code" from the stick's Date.txt, sets the panel's clock
	// and code and deletes the file; GENERAL INFO then shows the new code. (The clock is set on the
	// panel, and SetSystemTime's stand-in sets nothing, so nothing on the screen shows it.)
	[Fact]
	public void LongEscSetsTheDeviceCodeFromDateTxt()
	{
		string date = Path.Combine(stick, "Date.txt");
		File.WriteAllText(date, "01/02/2030 10:20:30;7654321\r\n");
		try {
			WaitFor(t => t.Contains("\"SETUP\"") && !t.Contains("\"EXIT\""));
			ScreenFile.Panel("ESC long");
			// The box waits under the calibration screen until that ends.
			ScreenFile.Touch(ScreenFile.Centre(WaitFor(t => t.Contains("\"SET DATE CODE\"") && !t.Contains("TouchC800")), "\"OK\""));
			string s = WaitFor(t => !t.Contains("SET DATE CODE"));
			Assert.False(File.Exists(date));
			ScreenFile.Touch(ScreenFile.Centre(s, "\"SETUP\""));
			ScreenFile.Touch(ScreenFile.Centre(WaitFor(t => t.Contains("\"GENERAL\"")), "\"INFO\""));
			WaitFor(t => t.Contains("\"code: 7654321\""));
			ScreenFile.Touch(ScreenFile.Centre(WaitFor(t => true), "\"EXIT\""));
			WaitFor(t => t.Contains("\"SETUP\"") && !t.Contains("\"EXIT\""));
			// A line with the date alone sets the clock and is deleted; the program goes on.
			File.WriteAllText(date, "01/02/2030 10:20:30\r\n");
			ScreenFile.Panel("ESC long");
			for (int i = 0; i < 100 && File.Exists(date); i++)
				Thread.Sleep(100);
			Assert.False(File.Exists(date));
			ScreenFile.Touch(ScreenFile.Centre(WaitFor(t => t.Contains("\"SETUP\"") && !t.Contains("TouchC800")), "\"SETUP\""));
			ScreenFile.Touch(ScreenFile.Centre(WaitFor(t => t.Contains("\"GENERAL\"")), "\"EXIT\""));
			WaitFor(t => t.Contains("\"SETUP\"") && !t.Contains("\"EXIT\""));
		}
		finally {
			File.Delete(date);
		}
	}
}
