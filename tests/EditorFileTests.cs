using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Rennoro;
using Xunit;

[Collection("device")]
public class EditorFileTests
{
	readonly Device dev;

	public EditorFileTests(Device d)
	{
		dev = d;
	}

	// An editor form on the loaded song, as the engine holds it, and the song read again after a
	// save.
	Engine Loaded(string name, out string path)
	{
		path = Path.Combine(dev.Folder("editor"), name);
		File.WriteAllBytes(path, Device.Kar("Blue Moon", "The Singer"));
		Load(path);
		Engine engine = (Engine)FormatterServices.GetUninitializedObject(typeof(Engine));
		engine.playPath = path;
		engine.TextLines = new ArrayList();
		engine.SylEvents = new ArrayList();
		engine.Markers = new ArrayList();
		ExtractInterface.GetTextLinesStruct(ref engine.TextLines);
		ExtractInterface.GetTextSylStruct(ref engine.SylEvents);
		ExtractInterface.GetMarkersStruct(ref engine.Markers);
		return engine;
	}

	static void Load(string path)
	{
		byte[] song = File.ReadAllBytes(path), buf = new byte[song.Length + 512];
		song.CopyTo(buf, 0);
		Assert.True(ExtractInterface.NormalizeSequence(buf, song.Length));
	}

	static void Save<T>(Engine engine)
	{
		object form = FormatterServices.GetUninitializedObject(typeof(T));
		typeof(Rennoro.Form).GetField("engine", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, engine);
		Assert.True((bool)typeof(T).GetMethod("saveMidiStd", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null));
	}

	// Lyrics sync editor (G2): a retimed syllable is saved as a lyrics track in the song, the
	// first save keeps the original as .bak, and the song reads back with the same rows.
	[Fact]
	public void RetimedLyricsAreSavedIntoTheSong()
	{
		string path;
		Engine engine = Loaded("LYRICS.KAR", out path);
		byte[] original = File.ReadAllBytes(path);
		SYL_EV syl = (SYL_EV)engine.SylEvents[1];
		syl.Tick = 800;
		engine.SylEvents[1] = syl;
		Save<EditTextForm2>(engine);

		Assert.Equal(original, File.ReadAllBytes(path + ".bak"));
		Load(path);
		ArrayList rows = new ArrayList(), syls = new ArrayList();
		ExtractInterface.GetTextLinesStruct(ref rows);
		ExtractInterface.GetTextSylStruct(ref syls);
		Assert.Equal(2, rows.Count);
		Assert.Equal("Hello world", ((TEXT_EV)rows[0]).Text.Trim());
		Assert.Equal("Second line end", ((TEXT_EV)rows[1]).Text.Trim());
		Assert.Equal(800u, ((SYL_EV)syls[1]).Tick);
	}

	// Marker editor (G3): a marker added while recording is saved with the old one into the
	// song, which keeps its .bak.
	[Fact]
	public void AddedMarkerIsSavedIntoTheSong()
	{
		string path;
		Engine engine = Loaded("MARKERS.KAR", out path);
		engine.Markers.Insert(0, new MARKER_EV { Name = "Verse", Tick = 1920 });
		Save<EditMarkerForm2>(engine);

		Assert.True(File.Exists(path + ".bak"));
		Load(path);
		ArrayList marks = new ArrayList();
		ExtractInterface.GetMarkersStruct(ref marks);
		Assert.Equal(2, marks.Count);
		Assert.Equal("Verse", ((MARKER_EV)marks[0]).Name);
		Assert.Equal(1920, ((MARKER_EV)marks[0]).Tick);
		Assert.Equal("Chorus", ((MARKER_EV)marks[1]).Name);
		Assert.Equal(3840, ((MARKER_EV)marks[1]).Tick);
	}
}
