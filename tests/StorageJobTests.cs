using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Rennoro;
using Xunit;

// The device's storage finds names in any case (test.sh and start.sh preload stubs/cefiles.c and
// run the program from the root, as on the device).
[Collection("device")]
public class StorageJobTests
{
	readonly Device dev;

	public StorageJobTests(Device d)
	{
		dev = d;
	}

	// Frames of an MPEG-1 layer III stream, 128 kbit/s at 44.1 kHz.
	internal static byte[] Mp3()
	{
		byte[] f = new byte[417 * 50];
		for (int i = 0; i < f.Length; i += 417) {
			f[i] = 0xFF; f[i + 1] = 0xFB; f[i + 2] = 0x90;
		}
		return f;
	}

	// Effects and bridges (EFX): the paths assigned are stored upper-cased and read back at the
	// next start (Engine); the effect and the bridge are found again.
	[Fact]
	public void EffectAndBridgeStoredUpperCasedAreFoundAfterARestart()
	{
		string efx = Path.Combine(dev.Folder("EFFECTS"), "Boom.mp3"), bridge = Path.Combine(dev.Folder("BRIDGES"), "Loop.mp3");
		File.WriteAllBytes(efx, Mp3());
		File.WriteAllBytes(bridge, Mp3());
		MediaBrowser.ApplicationPathDir = dev.Folder(Guid.NewGuid().ToString("N"));
		dev.Browser.WriteDefaultEfx(new[] { efx, "" });
		dev.Browser.WriteDefaultBridge(new[] { bridge, "" });
		string[] efxs = new string[2], bridges = new string[2];
		dev.Browser.ReadDefaultEfx(ref efxs);
		dev.Browser.ReadDefaultBridge(ref bridges);
		Assert.Equal(efx.ToUpper(), efxs[0]);
		Assert.True(File.Exists(efxs[0]));
		Assert.True(File.Exists(bridges[0]));
	}
}

// A start of the program (start.sh ARGS) on storage laid out before it boots, until the screen
// shows what is waited for; the links it made at the root are removed at the end.
public class Boot : IDisposable
{
	readonly string[] links = { "/sdmemory", "/Temp", "/hard disk" };
	readonly bool[] had = new bool[3];
	readonly Process p;
	public string Screen;

	public Boot(string args, Func<string, bool> shown)
	{
		for (int i = 0; i < links.Length; i++)
			had[i] = File.Exists(links[i]) || Directory.Exists(links[i]);
		File.Delete(Path.Combine(ScreenFile.Control, "screen.txt"));
		p = Process.Start(new ProcessStartInfo("setsid", "./start.sh " + args) { WorkingDirectory = ScreenFile.Root, UseShellExecute = false });
		try {
			Screen = ScreenFile.WaitFor(shown);
		} catch {
			Dispose();
			throw;
		}
	}

	public void Dispose()
	{
		Process.Start("kill", "-- -" + p.Id).WaitForExit();
		p.WaitForExit();
		for (int i = 0; i < links.Length; i++)
			if (!had[i])
				Device.Run("rm", "-f \"" + links[i] + "\"");
	}
}

// Storage jobs through the running program (start.sh), on storage laid out before it boots.
public class StorageBootTests
{
	static string WaitFor(Func<string, bool> shown) { return ScreenFile.WaitFor(shown, 30); }
	static void Tap(string screen, string item) { ScreenFile.Touch(ScreenFile.Centre(screen, item)); }

	// Browse, count, index and search: a songs folder named with lower-case extensions
	// is listed and counted in FILES and in its folder info, and after the database rebuild (Setup,
	// DATABASE, HARD DISK) a search finds all three. The song db is put back as it was.
	[Fact]
	public void SongsWithLowerCaseExtensionsAreListedCountedAndFound()
	{
		string name = "lower" + Guid.NewGuid().ToString("N").Substring(0, 8), run = Path.Combine(ScreenFile.Root, "build/run");
		string lower = Path.Combine(run, "sdmemory", name);
		string db = Path.Combine(run, "sdmemory/system/Rennoro/SongsDb.sdf");
		byte[] had = File.Exists(db) ? File.ReadAllBytes(db) : null;
		Directory.CreateDirectory(lower);
		File.WriteAllBytes(Path.Combine(lower, "x.mid"), Device.Kar("Zmid", "Singer"));
		File.WriteAllBytes(Path.Combine(lower, "y.kar"), Device.Kar("Zkar", "Singer"));
		File.WriteAllBytes(Path.Combine(lower, "z.mp3"), StorageJobTests.Mp3());
		try {
			using (new ProgramRun()) {
				Tap(WaitFor(t => true), "\"FILES\"");
				ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"" + name + "\"")), name));
				Tap(WaitFor(t => t.Contains("\"/sdmemory/" + name + ": 2 Midi, 1 MP3 \"") && t.Contains("\"Zmid\"") && t.Contains("\"Zkar\"")
					&& t.Contains("\"z.mp3\"")), "img=library_info_");
				// Each count of the folder info is drawn over its label.
				WaitFor(t => Regex.IsMatch(t, "\"1\"\n.*\n.*\"N. MP3:\"\n.*\n.*\"2\"\n.*\n.*\"N. MIDI:\""));
				ScreenFile.Panel("ESC");
				Tap(WaitFor(t => !t.Contains("\"N. MIDI:\"") && t.Contains("\"Add to Quick\"")), "\"SETUP\"");
				Tap(WaitFor(t => t.Contains("\"DATABASE\"")), "\"DATABASE\"");
				Tap(WaitFor(t => t.Contains("\"REBUILD DATABASE\"")), "\"HARD DISK\"");
				Tap(WaitFor(t => t.Contains("\"Rebuild Database HD\"")), "\"YES\"");
				Tap(WaitFor(t => !t.Contains("\"Rebuild Database HD\"") && !t.Contains("\"Rebuilding database\"")), "\"EXIT\"");
				WaitFor(t => t.Contains("\"Add to Quick\""));
				// Z typed on the search keyboard (its keys turn to lower case), then OK: Zmid, Zkar and
				// z.mp3, which is named by its file.
				ScreenFile.Panel("SEARCH");
				ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"SEARCH:\"")), "Z"));
				ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"z\"")), "OK"));
				WaitFor(t => t.Contains("\"Z\" Midi: 2, MP3: 1"));
			}
		} finally {
			Directory.Delete(lower, true);
			if (had != null)
				File.WriteAllBytes(db, had);
			else
				File.Delete(db);
		}
	}

	// Boot (the updater): the sound bank in the internal storage's Rennoro folder brings the
	// question and YES sends it; the updater left in Temp is staged in system\Rennoro.
	[Fact]
	public void BootAsksForTheSoundBankAndStagesTheUpdater()
	{
		string run = Path.Combine(ScreenFile.Root, "build/run"), bank = Path.Combine(run, "sdmemory/Rennoro/Rennoro3Snd.bin");
		string update = Path.Combine(run, "Temp/RennoroUpdate.exe"), staged = Path.Combine(run, "sdmemory/system/Rennoro/RennoroUpdate.exe");
		Directory.CreateDirectory(Path.GetDirectoryName(bank));
		Directory.CreateDirectory(Path.GetDirectoryName(update));
		File.WriteAllBytes(bank, new byte[200000]);
		File.WriteAllText(update, "MZ");
		try {
			using (Boot b = new Boot("songs", t => t.Contains("\"Do you want to reload sounds?\""))) {
				ScreenFile.Touch(ScreenFile.Centre(b.Screen, "\"YES\""));
				ScreenFile.WaitFor(t => t.Contains("\"Program complete!\""), 60);
				Assert.True(File.Exists(staged));
				Assert.False(File.Exists(update));
			}
		} finally {
			Directory.Delete(Path.GetDirectoryName(bank), true);
			File.Delete(staged);
			File.Delete(update);
		}
	}
}
