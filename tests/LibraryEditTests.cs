using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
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

	static SongInfos Find(Database db, string text)
	{
		ArrayList found = new ArrayList();
		db.Cerca(text, ref found, 1000, false, false, false, "");
		return (SongInfos)Assert.Single(found);
	}

	// The USB stick for the test: the code names it both \Hard Disk and \hard disk, and Mono finds
	// names only in their exact case, so the missing names are linked to one temporary folder;
	// undo removes what the test made.
	string Usb(out Action undo)
	{
		string name = Guid.NewGuid().ToString("N"), dir = @"\Hard Disk\" + name;
		List<string> made = new List<string>();
		foreach (string l in new[] { "/hard disk", "/Hard Disk" })
			if (!Directory.Exists(l)) {
				Device.Run("ln", "-s \"" + (l == "/hard disk" ? dev.Folder("usb") : "/hard disk") + "\" \"" + l + "\"");
				made.Add(l);
			}
		Directory.CreateDirectory(dir);
		undo = () => {
			Directory.Delete(dir, true);
			File.Delete(@"\Hard Disk\Rennoro3db2.DB");
			foreach (string l in made)
				Device.Run("rm", "\"" + l + "\"");
		};
		return name;
	}

	// Delete (B4): a song goes with its preset, backup and CD+G and leaves the db, on flash too; a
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

	// Move to USB (H1, BrowserCopyForm): the file is copied and its source deleted, then the row
	// leaves the HD db and the song, found at its new path, is written to the stick's db.
	[Fact]
	public void SongMovedToUsbLeavesTheHdDbForTheUsbOne()
	{
		Action undo;
		string usb = @"\Hard Disk\" + Usb(out undo), hd = @"\sdmemory\" + Guid.NewGuid().ToString("N");
		Directory.CreateDirectory(hd);
		string song = Path.Combine(hd, "A.KAR");
		File.WriteAllBytes(song, Device.Kar("Blue Moon", "Singer"));
		Database db = Library(hd);
		try {
			File.WriteAllText(@"\Hard Disk\Rennoro3db2.DB", "");
			db.demerge_db();
			db.readFile();
			ArrayList list = new ArrayList { Find(db, "moon") };
			bool ask = false, over = true;
			dev.Browser.copyFile(song, Path.Combine(usb, "A.KAR"), ref ask, ref over);
			File.Delete(song);
			db.MoveItemCrossDb(list, usb, hd);

			Assert.Equal(0, db.getNMidi());
			string moved = Path.Combine(usb, "A.KAR");
			Assert.Equal(moved, Find(db, "moon").path);
			Assert.Contains(moved, File.ReadAllText(@"\Hard Disk\Rennoro3db2.DB"));
		} finally {
			db.Close();
			Directory.Delete(hd, true);
			undo();
		}
	}

	// USB stick db (A9, I12): a rebuild of the stick writes Rennoro3db2.DB; unplugging demerges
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
			ArrayList found = new ArrayList();
			db.Cerca("moon", ref found, 1000, false, false, false, "");
			Assert.Empty(found);
			Assert.Equal(0, db.getNArtists());

			db.readFile();
			Assert.Equal(Path.Combine(@"\hard disk", usb, "A.KAR"), Find(db, "moon").path);
			Assert.Equal(artists, db.getNArtists());
		} finally {
			db.Close();
			undo();
		}
	}

	// Song list export (I12, SetupMemory): CSV with quoted fields, doubled quotes, and TXT.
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

	// Bordero export (I8, SetupBordero): a row without a title is listed by its file name.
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
