using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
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

	// The song db rebuilt from the songs under root, as Program.RebuildInternalDatabase does.
	internal static Database Library(Device dev, string root)
	{
		new DatabaseTests(dev).FlashDb();
		Database db = new Database(dev.Browser);
		db.RebuildDb(root);
		db.RegenAllSupportTables();
		ExtractInterface.ReleaseMemoryInfo();
		db.Start(false);
		return db;
	}

	// The folder listed as FILES lists it: scanned, then ordered through the song db by
	// Program.orderSongInFolder.
	internal static SongInfos[] Files(Device dev, Database db, string folder)
	{
		FieldInfo database = typeof(Program).GetField("database", BindingFlags.NonPublic | BindingFlags.Static);
		database.SetValue(null, db);
		Program.mediaBrowser = dev.Browser;
		try {
			dev.Browser.setSongsFilter();
			dev.Browser.modified = true;
			dev.Browser.ScanActualFolder(folder, false);
			return dev.Browser.vetActualFolder;
		} finally {
			database.SetValue(null, null);
			Program.mediaBrowser = null;
		}
	}

	// Browse, count, index and search (B1, A11): songs named with lower-case extensions.
	[Fact]
	public void SongsWithLowerCaseExtensionsAreListedCountedAndFound()
	{
		string root = dev.Folder("lower");
		File.WriteAllBytes(Path.Combine(root, "x.mid"), Device.Kar("Xylo", "Singer"));
		File.WriteAllBytes(Path.Combine(root, "y.kar"), Device.Kar("Yodel", "Singer"));
		File.WriteAllBytes(Path.Combine(root, "z.mp3"), Mp3());
		Database db = Library(dev, root);
		try {
			Assert.Equal(3, Files(dev, db, root).Length);
			Assert.Equal(2, dev.Browser.NumOfMidi);
			Assert.Equal(1, dev.Browser.NumOfMp3);
			Assert.Equal(2, db.getNMidi());
			Assert.Equal(1, db.getNMp3());
			ArrayList found = new ArrayList();
			db.Cerca("yodel", ref found, 1000, false, false, false, "");
			Assert.Equal(Path.Combine(root, "y.kar"), ((SongInfos)Assert.Single(found)).path);
		} finally {
			db.Close();
		}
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

public class StorageBootTests
{
	// Boot (A5, the updater): the sound bank in the internal storage's Rennoro folder brings the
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
