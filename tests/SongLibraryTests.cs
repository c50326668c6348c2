using System.Collections;
using System.IO;
using System.Reflection;
using Rennoro;
using Xunit;

[Collection("device")]
public class SongLibraryTests
{
	readonly Device dev;

	public SongLibraryTests(Device d)
	{
		dev = d;
	}

	// Loading a song (B5/B6): the engine normalizes the file, then reads its lyric rows and the
	// syllables that colour them.
	static void Load(byte[] song)
	{
		byte[] buf = new byte[song.Length + 512];
		song.CopyTo(buf, 0);
		Assert.True(ExtractInterface.NormalizeSequence(buf, song.Length));
	}

	[Fact]
	public void KarLyricsGiveRowsAndSyllableTicks()
	{
		Load(Device.Kar("Blue Moon", "The Singer"));
		ArrayList rows = new ArrayList(), syl = new ArrayList();
		ExtractInterface.GetTextLinesStruct(ref rows);
		ExtractInterface.GetTextSylStruct(ref syl);

		Assert.Equal(2, rows.Count);
		Assert.Equal("Hello world", ((TEXT_EV)rows[0]).Text);
		Assert.Equal(480u, ((TEXT_EV)rows[0]).Tick);
		Assert.Equal("Second line end", ((TEXT_EV)rows[1]).Text);
		Assert.Equal(1920u, ((TEXT_EV)rows[1]).Tick);
		uint[] ticks = { 480, 720, 960, 1920, 2160, 2400, 2640, 2880 };
		Assert.Equal(ticks.Length, syl.Count);
		for (int i = 0; i < ticks.Length; i++) {
			Assert.Equal(ticks[i], ((SYL_EV)syl[i]).Tick);
			Assert.Equal(i < 3 ? 0 : 1, ((SYL_EV)syl[i]).row);
		}
	}

	// Marker jumps (D4): the marker's bar is the bar the position table gives for its tick, and the
	// header names the last marker reached.
	[Fact]
	public void MarkerSitsOnItsBarAndNamesTheCurrentPart()
	{
		Load(Device.Kar("Blue Moon", "The Singer"));
		ArrayList list = new ArrayList();
		ExtractInterface.GetMarkersStruct(ref list);
		BarPositions[] pos;
		ExtractInterface.GetBarBeatPosition(out pos);

		MARKER_EV mk = (MARKER_EV)Assert.Single(list);
		Assert.Equal("Chorus", mk.Name);
		Assert.Equal(3840, mk.Tick);
		Assert.Equal(System.Array.Find(pos, p => p.Tick == 3840).Bar, mk.Bar);

		Markers markers = new Markers();
		markers.LoadMarkers(list);
		markers.Actual = Markers.SONGMK.CURRENT;
		markers.currentBar = mk.Bar - 1;
		Assert.Equal("", markers.NameCurrentMarker);
		markers.currentBar = mk.Bar;
		Assert.Equal("Chorus", markers.NameCurrentMarker);
	}

	// Chords view (F2): each chord is formatted with the transposition, then parsed into root, kind
	// and the Italian name.
	[Fact]
	public void ChordsAreTransposedAndNamed()
	{
		Load(Device.Kar("Blue Moon", "The Singer"));
		ArrayList list = new ArrayList();
		ExtractInterface.GetChordsStruct(ref list);
		CHORD_EV ch = (CHORD_EV)Assert.Single(list);
		Assert.Equal("Am7", ch.Name);
		Assert.Equal(1920u, ch.Tick);

		Chords chords = new Chords();
		chords.LoadChordsList(list);
		chords.setChordTraspose(2);
		MethodInfo item = typeof(Chords).GetMethod("getChordAtIndex", BindingFlags.NonPublic | BindingFlags.Instance);
		ChordParser.ChordStruct cs = (ChordParser.ChordStruct)item.Invoke(chords, new object[] { 0 });
		Assert.Equal("Bm7", cs.normalizedText);
		Assert.Equal("Sim7", cs.itaText);
		Assert.Equal(11, cs.rootIdx);
	}

	[Fact]
	public void ChordParserReadsItalianNamesBassAndRejectsOtherText()
	{
		ChordParser parser = new ChordParser();
		ChordParser.ChordStruct cs;
		Assert.True(parser.parseChord("Solmin7", out cs));
		Assert.Equal("Gm7", cs.normalizedText);
		Assert.True(parser.parseChord("C/E", out cs));
		Assert.Equal("C/E", cs.normalizedText);
		Assert.Equal(4, cs.bassIdx);
		Assert.Equal("Do/Mi", cs.itaText);
		Assert.False(parser.parseChord("Hello", out cs));
		Assert.Equal(-1, cs.rootIdx);
		Assert.Equal("Hello", cs.normalizedText);
	}

	// Song info edit (B3, Program.saveSongInfo): SongFileRW rewrites the tags of a MIDI file, and the
	// library reads the new title from it.
	[Fact]
	public void MidiSongInfoIsRewrittenAndReadBack()
	{
		string path = Path.Combine(dev.Folder("edit"), "PLAIN.MID");
		File.WriteAllBytes(path, Device.Smf(Device.Track(Device.Meta(0, 3, "Old name"), Device.Ev(480, 0x90, 60, 100), Device.Ev(480, 0x80, 60, 0))));
		SongInfos si = new SongInfos { titolo = "New name", interprete = "Singer", genere = "Pop", autore = "", keySign = "" };

		SongFileRW rw = new SongFileRW();
		Assert.True(rw.openFile(path));
		rw.setSongInfo(si);
		Assert.True(rw.saveToFile(path));

		SongInfos back = new SongInfos();
		Assert.Equal(1, ExtractInterface.GetInfosOpenFile(4096, ref back, path));
		Assert.Equal("New name", back.titolo);
		Assert.Equal(0, back.format);
		MidiRW midi = new MidiRW();
		Assert.True(midi.loadHeader(File.ReadAllBytes(path)));
		Assert.Equal("New name", midi.getTitle());
		Assert.Equal("Singer", midi.getArtist());
		Assert.Equal("Pop", midi.getGenre());
	}

	// Key/tempo save on an MP3 (C2): the deltas go into the tag, the engine reads them back when it
	// loads the song, and the audio is kept.
	[Fact]
	public void Mp3KeyAndTempoAreSavedInTheTag()
	{
		string path = Path.Combine(dev.Folder("edit"), "SONG.MP3");
		byte[] audio = { 0xFF, 0xFB, 0x90, 0x00, 1, 2, 3, 4, 5, 6, 7, 8 };
		File.WriteAllBytes(path, audio);

		SongFileRW rw = new SongFileRW();
		Assert.True(rw.openFile(path));
		rw.setSongEditParam(new Mp3EditParam { deltaKey = -2, deltaBpm = 5 });
		Assert.True(rw.saveToFile(path));

		SongFileRW again = new SongFileRW();
		Assert.True(again.openFile(path));
		Mp3EditParam ep = (Mp3EditParam)again.getSongEditParam();
		Assert.Equal(-2, ep.deltaKey);
		Assert.Equal(5, ep.deltaBpm);
		byte[] file = File.ReadAllBytes(path);
		Assert.Equal(audio, new System.ArraySegment<byte>(file, file.Length - audio.Length, audio.Length));
	}

	// Search results and the info form read songs back from the fast song db: an MP3's length is
	// kept in ms, which does not fit 16 bits.
	[Fact]
	public void FastDbGivesBackAnMp3sWholeLength()
	{
		SongInfos si = new SongInfos();
		si.titolo = "Long Mp3";
		si.path = @"\sdmemory\songs\LONG.MP3";
		si.filename = "LONG.MP3";
		si.format = 1;
		si.length = 215000;
		Assert.True(ExtractInterface.AddInfos(si));
		SongInfos back = new SongInfos();
		ExtractInterface.GetInfosItem(ref back, ExtractInterface.GetNumSongs() - ExtractInterface.GetExtSongs() - 1);
		Assert.Equal("LONG.MP3", back.filename);
		Assert.Equal(215000, back.length);
	}
}
