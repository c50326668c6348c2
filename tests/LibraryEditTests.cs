using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Rennoro;
using Xunit;

[Collection("device")]
public class LibraryEditTests
{
	readonly Device dev;

	public LibraryEditTests(Device d)
	{
		dev = d;
	}

	// The song db rebuilt from the songs under root, as Program.RebuildInternalDatabase does.
	Database Library(string root)
	{
		new DatabaseTests(dev).FlashDb();
		Database db = new Database(dev.Browser);
		db.RebuildDb(root);
		db.RegenAllSupportTables();
		ExtractInterface.ReleaseMemoryInfo();
		db.Start(false);
		return db;
	}

	// The USB stick for the test: /hard disk, linked to a temporary folder where the machine lacks
	// it (the preloaded mapping finds it as \Hard Disk too); undo removes what the test made.
	string Usb(out Action undo)
	{
		string name = Guid.NewGuid().ToString("N"), dir = @"\Hard Disk\" + name;
		bool made = !Directory.Exists("/hard disk");
		if (made)
			Device.Run("ln", "-s \"" + dev.Folder("usb") + "\" \"/hard disk\"");
		Directory.CreateDirectory(dir);
		undo = () => {
			Directory.Delete(dir, true);
			File.Delete(@"\Hard Disk\Rennoro3db2.DB");
			if (made)
				Device.Run("rm", "\"/hard disk\"");
		};
		return name;
	}

	// Delete: a song goes with its preset, backup and CD+G and leaves the db, on flash too; a
	// folder goes with all its songs.
	[Fact]
	public void DeletedSongAndFolderLeaveTheDiskAndTheDb()
	{
		string root = dev.Folder("del"), sub = Path.Combine(root, "Pop"), mp3 = Path.Combine(root, "A.MP3");
		Directory.CreateDirectory(sub);
		File.WriteAllBytes(mp3, new byte[] { 0xFF, 0xFB, 0x90, 0x00, 1, 2, 3, 4 });
		foreach (string side in new[] { mp3 + ".DAT", mp3 + ".BAK", Path.Combine(root, "A.CDG") })
			File.WriteAllText(side, "x");
		File.WriteAllBytes(Path.Combine(root, "B.KAR"), Device.Kar("Blue", "Singer"));
		File.WriteAllBytes(Path.Combine(sub, "C.KAR"), Device.Kar("Cyan", "Singer"));
		Database db = Library(root);
		try {
			Assert.Equal(1, db.getNMp3());
			db.DeleteSingleFile(mp3);
			Assert.Empty(Directory.GetFiles(root, "A.*"));
			Assert.Equal(0, db.getNMp3());
			Assert.True(db.RemoveDirectory(sub));
			Assert.False(Directory.Exists(sub));
			Assert.Equal(1, db.getNMidi());
		} finally {
			db.Close();
		}
		db = new Database(dev.Browser);
		try {
			Assert.Equal(0, db.getNMp3());
			Assert.Equal(1, db.getNMidi());
		} finally {
			db.Close();
		}
	}

	// Folder rename (FolderInfo): the db moves the folder's songs to the new name, where the
	// song list read from it again finds them.
	[Fact]
	public void RenamedFolderKeepsItsSongsInTheDb()
	{
		string root = dev.Folder("rename"), sub = Path.Combine(root, "Pop"), renamed = Path.Combine(root, "Rock");
		Directory.CreateDirectory(sub);
		File.WriteAllBytes(Path.Combine(sub, "C.KAR"), Device.Kar("Cyan", "Singer"));
		Database db = Library(root);
		try {
			Directory.Move(sub, renamed);
			db.updateDirInfos(new SongInfos { path = sub, titolo = "Pop", type = EntryType.Directory }, renamed);
			ExtractInterface.ReleaseMemoryInfo();
			db.Start(false);
			Assert.Equal(1, ExtractInterface.FindPathInFastSongDb(renamed, new byte[4010]));
		} finally {
			db.Close();
		}
	}

	// A folder of a thousand songs and more is listed in pages: the next page repeats no song.
	[Fact]
	public void LargeFolderPagesListEachSongOnce()
	{
		string root = dev.Folder("large");
		byte[] kar = Device.Kar("Song", "Singer");
		for (int i = 0; i < 1001; i++)
			File.WriteAllBytes(Path.Combine(root, i.ToString("D4") + ".KAR"), kar);
		string[] paths = Directory.GetFiles(root);
		Array.Sort(paths, StringComparer.OrdinalIgnoreCase);
		Database db = Library(root);
		try {
			bool notInDb;
			db.getOrderedVet(paths, out notInDb, true, false);
			SongInfos[] listed = db.getOrderedVet(paths, out notInDb, false, false);
			Assert.Equal(paths.Length, listed.Length);
		} finally {
			db.Close();
		}
	}

	// USB stick db: a rebuild of the stick writes Rennoro3db2.DB; unplugging demerges
	// its songs and plugging it in again merges them back from that file, artists included.
	[Fact]
	public void UsbDatabaseIsWrittenThenDemergedAndMerged()
	{
		Action undo;
		string usb = Usb(out undo);
		File.WriteAllBytes(Path.Combine(@"\Hard Disk\" + usb, "A.KAR"), Device.Kar("Blue Moon", "Usb Singer"));
		Database db = Library(dev.Folder("nosongs"));
		try {
			db.RebuildFastDb("USB", @"\hard disk");
			Assert.True(Database.HasExtDrvValidDb());
			int artists = db.getNArtists();
			Assert.Equal(1, artists);

			db.demerge_db();
			Assert.Equal(0, ExtractInterface.GetExtSongs());
			Assert.Equal(0, db.getNArtists());

			db.readFile();
			SongInfos si = new SongInfos();
			ExtractInterface.GetInfosItem(ref si, ExtractInterface.GetNumSongs() - 1);
			Assert.Equal(Path.Combine(@"\hard disk", usb, "A.KAR"), si.path);
			Assert.Equal(artists, db.getNArtists());
		} finally {
			db.Close();
			undo();
		}
	}

	// Songs copied to a stick that has its db: each new artist gets its row in the stick's list.
	[Fact]
	public void SongsCopiedToTheStickAddEachNewArtist()
	{
		Action undo;
		string usb = Usb(out undo), stick = @"\Hard Disk\" + usb, root = dev.Folder("tostick");
		File.WriteAllBytes(Path.Combine(stick, "A.KAR"), Device.Kar("Blue Moon", "Usb Singer"));
		ArrayList songs = new ArrayList();
		foreach (string artist in new[] { "One", "Two" }) {
			string path = Path.Combine(root, artist + ".KAR");
			File.WriteAllBytes(path, Device.Kar("Song", artist));
			songs.Add(new SongInfos { path = path, type = EntryType.File });
		}
		Database db = Library(dev.Folder("nosongs"));
		try {
			db.RebuildFastDb("USB", @"\hard disk");
			foreach (SongInfos si in songs)
				File.Copy(si.path, Path.Combine(stick, Path.GetFileName(si.path)));
			db.CopyItemCrossDb(songs, Path.Combine(@"\hard disk", usb));
			Assert.Equal(3, db.getNArtists());
			Assert.All(db.fastartistDB, a => Assert.Equal(EntryType.Artist, a.type));
		} finally {
			db.Close();
			undo();
		}
	}

	// Song list export (SetupMemory): CSV with quoted fields, doubled quotes, and TXT.
	[Fact]
	public void SongListIsExportedAsCsvAndText()
	{
		string root = dev.Folder("export");
		File.WriteAllBytes(Path.Combine(root, "A.KAR"), Device.Kar("SAY \"HI\"", "SINGER"));
		Database db = Library(root);
		try {
			Assert.Equal("TITLE,INTERPRETER,AUTHOR,BPM,FORMAT,FILENAME\n\"SAY \"\"HI\"\"\",\"SINGER\",\"\",\"120\",\"MIDI\",\"A.KAR\"\n", db.exportDbCSV());
			Assert.Equal("TITLE: SAY \"\"HI\"\"\r\nINTERPRETER: SINGER\r\nAUTHORS: \r\nBPM: 120\r\nFORMAT: MIDI\r\nFILENAME: A.KAR\r\n\r\n", db.exportDbTXT());
		} finally {
			db.Close();
		}
	}

	// Bordero export (SetupBordero): a row without a title is listed by its file name.
	[Fact]
	public void BorderoIsExportedAsCsvAndText()
	{
		new DatabaseTests(dev).FlashDb();
		Database db = new Database(dev.Browser);
		try {
			db.setEnableBordero(true);
			db.insertBordero("Blue \"Moon\"", "J. Smith", @"\sdmemory\BLUE.KAR");
			db.insertBordero("", "", @"\sdmemory\X.MID");
			string date = DateTime.UtcNow.ToString("d", new CultureInfo("it-IT"));
			string csv = db.exportBorderoCSV();
			Assert.StartsWith("TITLE,AUTHOR,DATE\n", csv);
			Assert.Contains("\"Blue \"\"Moon\"\"\",\"J. Smith\",\"" + date + "\"\n", csv);
			Assert.Contains("\"X.MID\",\"\",\"" + date + "\"\n", csv);
			string txt = db.exportBorderoTXT();
			Assert.Contains("TITLE: Blue \"Moon\"\r\nAUTHOR: J. Smith\r\nDATE: " + date + "\r\n\r\n", txt);
			Assert.Contains("FILE: X.MID\r\nDATE: " + date + "\r\n\r\n", txt);
		} finally {
			db.Close();
		}
	}
}

// The program run as ProgramRun runs it, with a USB stick: a folder holding an empty stick song db,
// that start.sh links as \Hard Disk. Shared by the end-to-end tests that change Demo; each leaves
// it as it was.
public class UsbRun : IDisposable
{
	public static readonly string Usb = Path.Combine(ScreenFile.Root, "build/run/usb");
	public static readonly string Demo = Path.Combine(ScreenFile.Root, "build/run/sdmemory/songs/Demo.KAR");
	readonly ProgramRun run;

	public UsbRun()
	{
		Directory.CreateDirectory(Usb);
		File.WriteAllText(Path.Combine(Usb, "Rennoro3db2.DB"), "");
		run = new ProgramRun("songs --usb build/run/usb");
		ScreenFile.WaitFor(t => t.Contains("\"Add to Quick\""));
	}

	public void Dispose()
	{
		run.Dispose();
		foreach (string l in new[] { "/hard disk", "/Hard Disk" })
			File.Delete(l);
		Directory.Delete(Usb, true);
	}
}

[CollectionDefinition("usb")]
public class UsbCollection : ICollectionFixture<UsbRun>
{
}

// Move to USB through the screen: COPY PASTE, the song selected with ENTER, CUT, the stick
// chosen, PASTE and YES. The song leaves the HD for the stick, whose db gets it.
[Collection("usb")]
public class LibraryMoveTests
{
	static string WaitFor(Func<string, bool> shown) { return ScreenFile.WaitFor(shown, 20); }
	static void Tap(string screen, string item) { ScreenFile.Touch(ScreenFile.Centre(screen, item)); }

	// FILES, the songs folder, COPY, Demo selected with ENTER, CUT, the stick chosen (once it shows
	// stickShows), PASTE and YES.
	static void MoveDemoToUsb(string stickShows)
	{
		Tap(WaitFor(t => t.Contains("\"Add to Quick\"")), "\"FILES\"");
		string s = WaitFor(t => t.Contains("/sdmemory/songs:") || t.Contains("\"songs\""));
		if (!s.Contains("/sdmemory/songs:"))
			ScreenFile.Touch(ScreenFile.At(s, "songs"));
		Tap(WaitFor(t => t.Contains("/sdmemory/songs:")), "\"COPY\"");
		WaitFor(t => t.Contains("\"1. SELECT\""));
		ScreenFile.Panel("ENTER");
		Tap(WaitFor(t => t.Contains("Current selection: 1 files")), "\"CUT\"");
		Tap(WaitFor(t => t.Contains("\"2. PASTE\"") && !t.Contains("waiting_")), "img=library_media_usb_");
		// The header's hint names the PASTE button too.
		Tap(WaitFor(t => t.Contains(stickShows) && t.Contains("frame=1 img=library_media_usb_")), "col=00FFFFFF \"PASTE\"");
		Tap(WaitFor(t => t.Contains("\"Are you sure?\"")), "\"YES\"");
	}

	// A move whose overwrite the user declines leaves the song on the HD and the stick's file as
	// it was.
	[Fact]
	public void SongWhoseOverwriteIsDeclinedStaysOnTheHd()
	{
		string onStick = Path.Combine(UsbRun.Usb, "Demo.KAR");
		File.WriteAllText(onStick, "OLD");
		try {
			MoveDemoToUsb("\"Demo.KAR\"");
			Tap(WaitFor(t => t.Contains("already exist")), "\"NO\"");
			WaitFor(t => t.Contains("\"Add to Quick\"") && !t.Contains("already exist"));
			Assert.True(File.Exists(UsbRun.Demo));
			Assert.Equal("OLD", File.ReadAllText(onStick));
		} finally {
			File.Delete(onStick);
			if (!File.Exists(UsbRun.Demo))
				File.WriteAllBytes(UsbRun.Demo, File.ReadAllBytes(Path.Combine(ScreenFile.Root, "songs/Demo.KAR")));
			Tap(WaitFor(t => t.Contains("\"Add to Quick\"")), "img=library_media_hd_");
			WaitFor(t => t.Contains("\"songs\""));
		}
	}

	[Fact]
	public void SongMovedToUsbLeavesTheHdForTheStickAndItsDb()
	{
		// The HD db rebuilt first, so that it holds Demo: Setup, DATABASE, HARD DISK, YES, EXIT.
		Tap(WaitFor(t => t.Contains("\"Add to Quick\"")), "\"SETUP\"");
		Tap(WaitFor(t => t.Contains("\"DATABASE\"")), "\"DATABASE\"");
		Tap(WaitFor(t => t.Contains("\"REBUILD DATABASE\"")), "\"HARD DISK\"");
		Tap(WaitFor(t => t.Contains("\"Rebuild Database HD\"")), "\"YES\"");
		Tap(WaitFor(t => !t.Contains("\"Rebuild Database HD\"") && !t.Contains("\"Rebuilding database\"")), "\"EXIT\"");
		MoveDemoToUsb("\"<No files>\"");
		string moved = Path.Combine(UsbRun.Usb, "Demo.KAR");
		try {
			WaitFor(t => t.Contains("\"Add to Quick\"") && File.Exists(moved) && !File.Exists(UsbRun.Demo));
			Assert.Contains("/Demo.KAR|", File.ReadAllText(Path.Combine(UsbRun.Usb, "Rennoro3db2.DB")));
		} finally {
			if (File.Exists(moved))
				File.Move(moved, UsbRun.Demo);
			Tap(WaitFor(t => t.Contains("\"Add to Quick\"")), "img=library_media_hd_");
			WaitFor(t => t.Contains("\"songs\""));
		}
	}
}
