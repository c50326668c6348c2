using System.IO;
using Rennoro;
using Xunit;

[Collection("device")]
public class PresetTests
{
	readonly Device dev;

	public PresetTests(Device d)
	{
		dev = d;
	}

	// Presets: Preset.DAT is made with factory values at the first start; a song's own
	// <song>.DAT, a copy of the default saved per song, overrides it while the song is loaded, and a
	// stop brings the default back.
	[Fact]
	public void SongPresetOverridesTheDefaultUntilTheStop()
	{
		string dir = dev.Folder("preset1");
		string def = Path.Combine(dir, "Preset.DAT"), song = Path.Combine(dir, "A.KAR");
		new Setup(def);
		Assert.True(File.Exists(def));
		Assert.Equal(4, Setup.melodyTrack);
		Setup.melodyTrack = 7;

		File.Copy(def, song + ".DAT");
		Setup.loadPreset(song + ".DAT");
		Assert.False(Setup.isDefault());
		Setup.melodyTrack = 9;

		Setup.loadPresetDefault();
		Assert.True(Setup.isDefault());
		Assert.Equal(7, Setup.melodyTrack);
		Setup.loadPreset(song + ".DAT");
		Assert.Equal(9, Setup.melodyTrack);
		Setup.loadPresetDefault();
	}

	// A song without its own preset plays with the default one; a partial song preset is bounded
	// and written out again whole.
	[Fact]
	public void MissingOrPartialSongPresetsFallBack()
	{
		string dir = dev.Folder("preset2");
		string def = Path.Combine(dir, "Preset.DAT"), song = Path.Combine(dir, "B.KAR.DAT");
		new Setup(def);
		Setup.loadPreset(Path.Combine(dir, "NONE.KAR.DAT"));
		Assert.True(Setup.isDefault());

		File.WriteAllText(song, "Melody Track = 0\r\n");
		Setup.loadPreset(song);
		Assert.Equal(4, Setup.melodyTrack);
		Assert.Equal(File.ReadAllLines(def).Length, File.ReadAllLines(song).Length);
		Setup.loadPresetDefault();
	}
}
