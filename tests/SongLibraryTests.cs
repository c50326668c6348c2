using System.Collections;
using System.IO;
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

	// Marker jumps: the header names the last marker reached.
	[Fact]
	public void HeaderNamesTheLastMarkerReached()
	{
		Markers markers = new Markers();
		markers.LoadMarkers(new ArrayList { new MARKER_EV { Name = "Verse", Bar = 2 }, new MARKER_EV { Name = "Chorus", Bar = 6 } });
		markers.Actual = Markers.SONGMK.CURRENT;
		markers.currentBar = 1;
		Assert.Equal("", markers.NameCurrentMarker);
		markers.currentBar = 5;
		Assert.Equal("Verse", markers.NameCurrentMarker);
		markers.currentBar = 6;
		Assert.Equal("Chorus", markers.NameCurrentMarker);
		// With the next song's list shown (none loaded), still the current song's marker.
		markers.Actual = Markers.SONGMK.NEXT;
		Assert.Equal("Chorus", markers.NameCurrentMarker);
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
		// Diminished seventh, F with a suffix that starts with a, a flat or sharp before a number,
		// a digit after the number.
		foreach (string[] c in new[] { new[] { "Cdim7", "Cdim7" }, new[] { "Fadd9", "Fadd9" }, new[] { "Cm7b5", "Cm7(b5)" }, new[] { "C7#9", "C7(#9)" }, new[] { "C9sus4", "C9sus4" } }) {
			Assert.True(parser.parseChord(c[0], out cs), c[0]);
			Assert.Equal(c[1], cs.normalizedText);
		}
		Assert.False(parser.parseChord("Hello", out cs));
		Assert.Equal(-1, cs.rootIdx);
		Assert.Equal("Hello", cs.normalizedText);
	}

	// Song info edit (Program.saveSongInfo): SongFileRW rewrites the tags of a MIDI file, and the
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

		// A shorter title rewrites the file to its new length: its chunks end where it ends.
		si.titolo = "New";
		Assert.True(rw.openFile(path));
		rw.setSongInfo(si);
		Assert.True(rw.saveToFile(path));
		byte[] data = File.ReadAllBytes(path);
		int end = 0;
		while (end < data.Length)
			end += 8 + (data[end + 4] << 24 | data[end + 5] << 16 | data[end + 6] << 8 | data[end + 7]);
		Assert.Equal(data.Length, end);
	}

	// Key/tempo save on an MP3: the deltas go into the tag, the engine reads them back when it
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

	// The MIDI editor's instrument list: a track's program and bank select the plain voice, not a
	// row that exists only with an insert effect.
	[Fact]
	public void InstrumentListFindsThePlainVoiceOfAProgramAndBank()
	{
		Assert.Equal("Electric Bass", MidiEditor.GsNames[MidiEditor.InstrIndex(33, 0)].Name);
	}
}
