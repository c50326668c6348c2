using System;
using System.Globalization;
using System.IO;
using Rennoro;
using Xunit;

[Collection("device")]
public class DatabaseTests
{
	readonly Device dev;

	public DatabaseTests(Device d)
	{
		dev = d;
	}

	// The flash copy of the song db, made from the schema shipped with the code, in a fresh
	// application folder.
	internal string FlashDb()
	{
		string dir = dev.Folder(Guid.NewGuid().ToString("N"));
		string sql = typeof(DatabaseTests).Assembly.Location;
		while (!File.Exists(Path.Combine(sql, "src/Rennoro/SongsDb.sql")))
			sql = Path.GetDirectoryName(sql);
		Device.Run("sh", "-c \"sqlite3 '" + dir + "/SongsDb.sdf' < '" + sql + "/src/Rennoro/SongsDb.sql'\"");
		MediaBrowser.ApplicationPathDir = dir;
		return dir;
	}

	// Bordero log: a row per song played only while logging is on, kept on flash and read
	// back after the next start.
	[Fact]
	public void BorderoRowsAreLoggedWhenEnabledAndKept()
	{
		FlashDb();
		Database db = new Database(dev.Browser);
		db.setEnableBordero(false);
		db.insertBordero("Skipped", "", "SKIP.MID");
		db.setEnableBordero(true);
		db.insertBordero("Blue Moon", "J. Smith", @"\sdmemory\BLUE.KAR");
		db.Close();

		db = new Database(dev.Browser);
		try {
			SetupBordero.BorderoLine line = (SetupBordero.BorderoLine)Assert.Single(db.getBordero());
			Assert.Equal("Blue Moon", line.title);
			Assert.Equal("J. Smith", line.author);
			Assert.Equal("BLUE.KAR", line.filename);
			Assert.Equal(DateTime.UtcNow.ToString("d", new CultureInfo("it-IT")), line.date);
		} finally {
			db.Close();
		}
	}

	[Fact]
	public void MissingFlashDatabaseStopsTheStart()
	{
		MediaBrowser.ApplicationPathDir = dev.Folder("nodb");
		Exception e = Assert.Throws<Exception>(() => new Database(dev.Browser));
		Assert.Equal("Database file not found", e.Message);
	}
}
