using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Rennoro;
using Xunit;

// Device storage shared by the job tests. MediaBrowser finds the internal drive by scanning "\" for
// sdmemory, and Database keeps its RAM copy in \Temp: a root the machine lacks is linked to a
// temporary folder for the run, and the link is removed at the end.
public class Device : IDisposable
{
	public readonly string Dir = Path.Combine(Path.GetTempPath(), "rennoro_jobs_" + Process.GetCurrentProcess().Id);
	public readonly MediaBrowser Browser;
	readonly List<string> links = new List<string>();

	public Device()
	{
		Directory.CreateDirectory(Dir);
		Link("/sdmemory");
		Link("/Temp");
		Browser = new MediaBrowser();
	}

	void Link(string root)
	{
		if (Directory.Exists(root))
			return;
		Run("ln", "-sfn " + Folder(root.Substring(1)) + " " + root);
		links.Add(root);
	}

	public static void Run(string cmd, string args)
	{
		Process p = Process.Start(new ProcessStartInfo(cmd, args) { UseShellExecute = false });
		p.WaitForExit();
	}

	public string Folder(string name)
	{
		string d = Path.Combine(Dir, name);
		Directory.CreateDirectory(d);
		return d;
	}

	public void Dispose()
	{
		foreach (string l in links)
			Run("rm", l);
		Directory.Delete(Dir, true);
	}

	// A Standard MIDI file, format 1, 480 ticks a quarter, one track per event list.
	public static byte[] Smf(params byte[][] tracks)
	{
		List<byte> f = new List<byte>(Encoding.ASCII.GetBytes("MThd"));
		f.AddRange(new byte[] { 0, 0, 0, 6, 0, 1, 0, (byte)tracks.Length, 0x01, 0xE0 });
		foreach (byte[] t in tracks)
			f.AddRange(t);
		return f.ToArray();
	}

	public static byte[] Track(params byte[][] events)
	{
		List<byte> d = new List<byte>();
		foreach (byte[] e in events)
			d.AddRange(e);
		d.AddRange(new byte[] { 0, 0xFF, 0x2F, 0 });
		List<byte> t = new List<byte>(Encoding.ASCII.GetBytes("MTrk"));
		t.AddRange(new byte[] { 0, 0, (byte)(d.Count >> 8), (byte)d.Count });
		t.AddRange(d);
		return t.ToArray();
	}

	public static byte[] Ev(int delta, params byte[] data)
	{
		List<byte> e = new List<byte>();
		if (delta >= 128)
			e.Add((byte)(0x80 | delta >> 7));
		e.Add((byte)(delta & 127));
		e.AddRange(data);
		return e.ToArray();
	}

	public static byte[] Meta(int delta, int type, string text)
	{
		List<byte> d = new List<byte> { 0xFF, (byte)type, (byte)text.Length };
		d.AddRange(Encoding.ASCII.GetBytes(text));
		return Ev(delta, d.ToArray());
	}

	// A KAR song in 4/4 at 120 bpm: two lyric lines (KAR text, \ and / break the rows), the chord
	// Am7 at bar 2 and the marker "Chorus" at bar 3 in the first track, three bars long.
	public static byte[] Kar(string title, string artist)
	{
		return Smf(
			Track(Meta(1920, 1, "Am7"), Meta(1920, 6, "Chorus"), Ev(1920, 0x90, 60, 100), Ev(0, 0x80, 60, 0)),
			Track(Meta(0, 1, "@T" + title), Meta(0, 1, "@T" + artist), Meta(480, 1, "\\Hel"), Meta(240, 1, "lo "),
				Meta(240, 1, "world"), Meta(960, 1, "/Sec"), Meta(240, 1, "ond "), Meta(240, 1, "li"),
				Meta(240, 1, "ne "), Meta(240, 1, "end")));
	}
}

[CollectionDefinition("device")]
public class DeviceCollection : ICollectionFixture<Device>
{
}
