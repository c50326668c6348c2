using System;
using System.IO;
using Rennoro;
using Xunit;

[Collection("device")]
public class PlaylistTests
{
	readonly Device dev;

	public PlaylistTests(Device d)
	{
		dev = d;
	}

	string Song(string name)
	{
		string path = Path.Combine(dev.Folder("songs"), name);
		File.WriteAllBytes(path, Device.Kar(name, "Singer"));
		return path;
	}

	// Playing a playlist: the next song skips files that are gone, and the end of the
	// list stops the playlist.
	[Fact]
	public void PlayingSkipsMissingSongsAndStopsAtTheEnd()
	{
		PlaylistManager pm = new PlaylistManager(dev.Browser);
		PlayList pl = new PlayList(Path.Combine(dev.Dir, "x.pls"), dev.Browser);
		pl.AddItem(Song("A.KAR"));
		pl.AddItem(Path.Combine(dev.Dir, "GONE.KAR"));
		pl.AddItem(Song("C.KAR"));
		pm.setPlayingPlaylist(pl, 0);

		Assert.EndsWith("C.KAR", pm.getNextPlaylistItem().path);
		Assert.True(pm.toNextPlaylistItem());
		Assert.Equal(2, pm.getPlayingSongIndex());
		Assert.Null(pm.getNextPlaylistItem());
		Assert.False(pm.toNextPlaylistItem());
		Assert.Equal(-1, pm.getPlayingSongIndex());
	}

	// Quick list: a song and its preset are copied into the QuickList folder, listed in
	// Content.pls, removed with their files, and the list takes at most 100 songs.
	[Fact]
	public void QuickListCopiesSongsAndHoldsAtMostAHundred()
	{
		string src = Song("Q.KAR");
		File.WriteAllText(src + ".DAT", "Melody Track = 4");
		OnTheFlyContent otf = new OnTheFlyContent(dev.Browser);
		otf.Items.Clear();
		otf.AddItem(src);
		string copy = ((PlayListItem)otf.Items[0]).path;
		try {
			Assert.Equal(Path.Combine(MediaBrowser.OnTheFlyDir, "0000_Q.KAR"), copy);
			Assert.True(File.Exists(copy + ".DAT"));
			otf.Save();

			OnTheFlyContent back = new OnTheFlyContent(dev.Browser);
			back.Read();
			Assert.Equal(0, back.getIndexFromPath(copy));
			back.deleteItem(0);
			Assert.Equal(0, back.nItems);
			Assert.False(File.Exists(copy) || File.Exists(copy + ".DAT"));

			// A song added after a deletion gets a file of its own.
			back.AddItem(src);
			back.AddItem(src);
			back.deleteItem(0);
			back.AddItem(src);
			string kept = ((PlayListItem)back.Items[1]).path;
			Assert.NotEqual(((PlayListItem)back.Items[0]).path, kept);
			back.deleteItem(0);
			Assert.True(File.Exists(kept));
			back.deleteItem(0);

			for (int i = 0; i < 100; i++)
				back.Items.Add(new PlayListItem());
			Assert.Throws<OutOfMemoryException>(() => back.AddItem(src));
		} finally {
			File.Delete(copy);
			File.Delete(copy + ".DAT");
			File.Delete(otf.path);
		}
	}
}
