using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Jobs that change songs and lists, through the panel keys and touches of the running program,
// read off its screen and the files they write. Each starts and ends on the song library with no
// song in play.
public class EditJobTests : IClassFixture<JobSongsRun>
{
	static string WaitFor(Func<string, bool> shown, int seconds = 20) { return Jobs.WaitFor(shown, seconds); }
	static void Tap(string screen, string item) { Jobs.Tap(screen, item); }

	// The volume of the first track row of the MIDI editor.
	static string Volume(string s) { return Regex.Match(s, "w=30 h=20 [^\n]*\n  text x=30 y=-2 col=00181E33 \"(\\d+)\"").Groups[1].Value; }

	// MIDI song editor: a track's volume set on its slider; SAVE keeps the song as .bak and
	// writes the change into it; RESTORE puts the .bak back and loads the song again, whose volume
	// the row shows again.
	[Fact]
	public void TrackVolumeIsSavedIntoTheSongThenRestored()
	{
		string song = Path.Combine(JobSongsRun.Storage, "jobs/Edit.KAR");
		byte[] original = File.ReadAllBytes(song);
		Tap(Jobs.Play("Edit"), "\"EDIT\"");
		string at = Jobs.Along(WaitFor(t => t.Contains("\"RESTORE\"") && Volume(t) == "100"), "edit_slider_small_bg.png", 0.4);
		// The first touch takes the focus, the second sets the value.
		ScreenFile.Touch(at);
		WaitFor(t => t.Contains("frame=1 alpha=255 virt=677 img=edit_slider_small_cursor_"));
		ScreenFile.Touch(at);
		Tap(WaitFor(t => Volume(t) != "" && Volume(t) != "100"), "\"SAVE\"");
		Tap(WaitFor(t => t.Contains("\"Are you sure?\"")), "\"YES\"");
		string s = WaitFor(t => !t.Contains("\"Are you sure?\"") && t.Contains("col=00FFFFFF \"RESTORE\"") && File.Exists(song + ".bak"));
		Assert.Equal(original, File.ReadAllBytes(song + ".bak"));
		Assert.NotEqual(original, File.ReadAllBytes(song));

		Tap(s, "\"RESTORE\"");
		Tap(WaitFor(t => t.Contains("\"Restore the original song parameters,\"")), "\"YES\"");
		s = WaitFor(t => !t.Contains("\"Restore the original song parameters,\"") && Volume(t) == "100" && !File.Exists(song + ".bak"));
		Assert.Equal(original, File.ReadAllBytes(song));
		// RESTORE leaves the song loaded at its start, stopped.
		Tap(s, "\"EXIT\"");
		WaitFor(t => !t.Contains("\"RESTORE\""));
		ScreenFile.Panel("PLAY");
		WaitFor(t => Jobs.Bar(t) >= 2);
		Jobs.Stop();
	}

	// Song info: a touch at the start of a song's row opens its info; the title typed on the
	// keyboard is written into the song file and shown in the list.
	[Fact]
	public void TitleTypedInTheSongInfoIsWrittenIntoTheSong()
	{
		string[] row = ScreenFile.At(Jobs.Select("Info"), "Info").Split(' ');
		ScreenFile.Touch((int.Parse(row[0]) - 40) + " " + row[1]);
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"Info of song Info\"") && t.Contains("\"TITLE\"")), "Info"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"INPUT TITLE:\"")), "Z"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"InfoZ\"") && t.Contains("\"q\"")), "q"));
		ScreenFile.Touch(ScreenFile.At(WaitFor(t => t.Contains("\"InfoZq\"")), "OK"));
		WaitFor(t => !t.Contains("\"INPUT TITLE:\"") && t.Contains("\"InfoZq\""));
		Assert.Contains("InfoZq", File.ReadAllText(Path.Combine(JobSongsRun.Storage, "jobs/Info.KAR"), Encoding.GetEncoding(28591)));
		ScreenFile.Panel("ESC");
		WaitFor(t => Jobs.Library(t) && !t.Contains("\"Info of song Info\"") && t.Contains("\"InfoZq\""));
	}

	// Quick list: "Add to Quick" copies the selected song into the quick list, which the QUICK
	// LIST filter shows; DEL there takes it out again, its copy too.
	[Fact]
	public void SongAddedToTheQuickListIsShownThenDeleted()
	{
		string quick = Path.Combine(JobSongsRun.Storage, "QuickList");
		Func<int> songs = () => Directory.Exists(quick) ? Directory.GetFiles(quick, "*.KAR").Length : 0;
		int had = songs();
		Tap(Jobs.Select("Demo"), "\"Add to Quick\"");
		Tap(WaitFor(t => songs() == had + 1), "\"QUICK\"");
		Tap(WaitFor(t => t.Contains("\"Quick List\"") && t.Contains("col=00FFFFFF \"Demo\"")), "\"DEL\"");
		Tap(WaitFor(t => t.Contains("\"Quick List\"") && !t.Contains("\"Demo\"") && songs() == had), "\"FILES\"");
		WaitFor(Jobs.Library);
	}
}
