using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Rennoro;
using Xunit;
using DriveType = Rennoro.DriveType;

// The USB stick: one drive, /hard disk, found under both names the code uses.
[Collection("device")]
public class UsbJobTests
{
	readonly Device dev;

	public UsbJobTests(Device d)
	{
		dev = d;
	}

	// A new stick plugged in, or the stick pulled out, then the drives scanned as the main loop
	// does when their count changes.
	void Plug(bool on)
	{
		string stick = dev.Folder("stick" + Guid.NewGuid().ToString("N"));
		Device.Run("sh", on ? "-c \"ln -sfn '" + stick + "' '/hard disk'\"" : "-c \"rm -f '/hard disk'\"");
		dev.Browser.GetDrivesNames();
	}

	[Fact]
	public void StickIsOneDriveAfterTheInternalStorageAndUnpluggingKeepsAChosenDrive()
	{
		MediaBrowser b = dev.Browser;
		try {
			Plug(true);
			List<DriveType> types = new List<DriveType>();
			foreach (DriveInfos d in b.driveList)
				types.Add(d.type);
			Assert.Equal(new[] { DriveType.Internal, DriveType.Removable, DriveType.OnTheFly }, types.ToArray());
			Assert.Equal(3, b.DriveConnected);
			// HD chosen: FILES lists the internal storage with the stick gone and back.
			b.SelectedDrive = 0;
			Plug(false);
			Assert.Equal(DriveType.Internal, b.driveType);
			Plug(true);
			Assert.Equal(DriveType.Internal, b.driveType);
			// The quick list, then the stick itself, chosen when the stick goes.
			b.SelectedDrive = 2;
			Plug(false);
			Assert.Equal(DriveType.OnTheFly, b.driveType);
			Plug(true);
			b.SelectedDrive = 1;
			Plug(false);
			Assert.NotEqual(DriveType.Removable, b.driveType);
		} finally {
			Plug(false);
			b.SelectedDrive = 0;
		}
	}
}

// The stick in the running program, booted with one: its db merged, copy between drives
// (CopyForm, BrowserCopyForm, Database.CopyItemCrossDb).
public class UsbCopyTests
{
	static string WaitFor(Func<string, bool> shown) { return ScreenFile.WaitFor(shown, 30); }
	static void Tap(string screen, string item) { ScreenFile.Touch(ScreenFile.Centre(screen, item)); }
	static bool Library(string s) { return s.Contains("\"SETUP\"") && s.Contains("\"FILES\"") && !s.Contains("splash"); }

	// The stick's db from the library: Setup, DATABASE, USB MEMORY under REBUILD DATABASE, YES, EXIT.
	static void RebuildUsb(string screen)
	{
		Tap(screen, "\"SETUP\"");
		Tap(WaitFor(t => t.Contains("\"DATABASE\"")), "\"DATABASE\"");
		string s = WaitFor(t => t.Contains("\"REBUILD DATABASE\""));
		string x = Regex.Match(s, "x=(\\d+)[^\\n]*\\n  text [^\\n]*\"REBUILD DATABASE\"").Groups[1].Value;
		Match m = Regex.Match(s, "x=" + x + " y=(\\d+) w=(\\d+) h=(\\d+)[^\\n]*\\n(  [^\\n]*\\n)*?  text [^\\n]*\"USB MEMORY\"");
		ScreenFile.Touch((int.Parse(x) + int.Parse(m.Groups[2].Value) / 2) + " " + (int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[3].Value) / 2));
		Tap(WaitFor(t => t.Contains("\"Rebuild Database USB\"")), "\"YES\"");
		Tap(WaitFor(t => !t.Contains("\"Rebuild Database USB\"") && !t.Contains("\"Rebuilding database\"")), "\"EXIT\"");
	}

	// USB db merge: the stick's db rebuilt, the stick pulled out (its link moved aside) with HD chosen
	// (its button greys) and plugged in again; its db is merged, and its folder lists each song once,
	// all from the db (the header's info icon, not its warning).
	[Fact]
	public void StickSongsAreListedOnceAfterItsDatabaseIsMerged()
	{
		string stick = Path.Combine(Path.GetTempPath(), "rennoro_usb_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(stick);
		File.WriteAllBytes(Path.Combine(stick, "A.KAR"), Device.Kar("Blue Moon", "Singer"));
		File.WriteAllBytes(Path.Combine(stick, "B.KAR"), Device.Kar("Red Sky", "Singer"));
		try {
			using (Boot b = new Boot("songs --usb " + stick, Library)) {
				RebuildUsb(b.Screen);
				Directory.Move("/hard disk", "/unplugged");
				WaitFor(t => t.Contains("frame=2 img=library_media_usb_"));
				Directory.Move("/unplugged", "/hard disk");
				// The main loop merges the db in the pass that finds the stick, taking touches through
				// the progress bar but panel keys only after the pass: the DJ panel shown means the
				// merge has ended.
				WaitFor(t => t.Contains("frame=0 img=library_media_usb_"));
				ScreenFile.Panel("DJ");
				WaitFor(t => t.Contains("\"WIZARD\""));
				ScreenFile.Panel("DJ");
				Tap(WaitFor(t => !t.Contains("\"WIZARD\"")), "img=library_media_usb_");
				WaitFor(t => t.Contains("\"2 Midi\"") && t.Contains("frame=0 img=library_info_")
					&& Regex.Matches(t, "\"Blue Moon\"").Count == 1 && Regex.Matches(t, "\"Red Sky\"").Count == 1);
			}
		} finally {
			Directory.Delete(stick, true);
		}
	}

	static string Sql(string db, string query)
	{
		Process p = Process.Start(new ProcessStartInfo("sqlite3", "\"" + db + "\" \"" + query + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
		string o = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return o.Trim();
	}

	// From the list on the screen, COPY PASTE and the rows chosen by keys, COPY, the other drive's
	// button and a folder row (if any), PASTE and YES.
	static void Copy(Action choose, string drive, string folder)
	{
		Tap(WaitFor(t => t.Contains("\"Add to Quick\"")), "\"COPY\"");
		WaitFor(t => t.Contains("\"1. SELECT\""));
		choose();
		Tap(WaitFor(t => t.Contains("\"Current selection: 2 files, 0 folders\"")), "\"COPY\"");
		const string paste = "col=00FFFFFF \"PASTE\"";
		Tap(WaitFor(t => t.Contains(paste)), "img=library_media_" + drive + "_");
		if (folder != null) {
			ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"" + folder + "\"")), folder));
			WaitFor(t => t.Contains(folder + ":"));
		}
		Tap(WaitFor(t => t.Contains(paste)), paste);
		Tap(WaitFor(t => t.Contains("\"Are you sure?\"")), "\"YES\"");
	}

	[Fact]
	public void SongsCopiedBySelectAllAndByEnterEndOnTheOtherDriveAndInItsDb()
	{
		string name = Guid.NewGuid().ToString("N"), hd = Path.Combine(ScreenFile.Root, "build/run/sdmemory", name);
		string stick = Path.Combine(Path.GetTempPath(), "rennoro_usb_" + name), back = Path.Combine(stick, "back");
		Directory.CreateDirectory(hd);
		Directory.CreateDirectory(back);
		File.WriteAllBytes(Path.Combine(hd, "H1.KAR"), Device.Kar("Hd One", "Singer"));
		File.WriteAllBytes(Path.Combine(hd, "H2.KAR"), Device.Kar("Hd Two", "Singer"));
		File.WriteAllBytes(Path.Combine(back, "U1.KAR"), Device.Kar("Usb One", "Singer"));
		File.WriteAllBytes(Path.Combine(back, "U2.KAR"), Device.Kar("Usb Two", "Singer"));
		try {
			using (Boot b = new Boot("songs --usb " + stick, Library)) {
				RebuildUsb(b.Screen);

				// HD to the stick's root by Select all.
				Tap(WaitFor(t => t.Contains("\"FILES\"")), "\"FILES\"");
				ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"" + name + "\"")), name));
				Copy(() => Tap(WaitFor(t => t.Contains("\"Select all\"")), "\"Select all\""), "usb", null);
				WaitFor(t => File.Exists(Path.Combine(stick, "H2.KAR")) && t.Contains("\"Add to Quick\""));
				string usbDb = File.ReadAllText(Path.Combine(stick, "Rennoro3db2.DB"));
				Assert.Contains("H1.KAR", usbDb);
				Assert.Contains("H2.KAR", usbDb);

				// The stick's back folder to HD by ENTER on its two rows.
				ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"back\"")), "back"));
				WaitFor(t => t.Contains("back: 2 Midi\""));
				Copy(() => ScreenFile.Panel("ENTER", "DN", "ENTER"), "hd", name);
				WaitFor(t => File.Exists(Path.Combine(hd, "U2.KAR")) && t.Contains("\"Add to Quick\""));
				Assert.Equal("2", Sql(Path.Combine(ScreenFile.Root, "build/run/sdmemory/system/Rennoro/SongsDb.sdf"),
					"select count(*) from songs where filename like '%" + name + "/U_.KAR'"));
			}
		} finally {
			Directory.Delete(hd, true);
			Directory.Delete(stick, true);
		}
	}
}
