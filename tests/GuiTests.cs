using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using GUI;
using Rennoro;
using Xunit;

// The graphics stand-in GuiProc.exe, started once for the class with its own screen and control
// files, and the program's GUIController over the shared block, made as Program.Main makes it.
public class GuiFixture : IDisposable
{
	internal readonly GUIController Gui;
	readonly Process proc;
	readonly string dir = Path.Combine(Path.GetTempPath(), "rennoro_gui_" + Guid.NewGuid().ToString("N"));

	public GuiFixture()
	{
		// GraphicLib takes any running GuiProc.exe and the block has one fixed name: two would share it.
		List<ToolHelpApi.ProcEntry> procs = null;
		Func<bool> running = () => { ToolHelpApi.ProcessEnumerator.Enumerate(ref procs); return procs.Exists(p => p.ExeName == "GuiProc.exe"); };
		if (running())
			throw new InvalidOperationException("another GuiProc.exe is running");
		Directory.CreateDirectory(dir);
		string exe = Path.Combine(Path.GetDirectoryName(typeof(GuiFixture).Assembly.Location),
			"../../../../stubs/GuiProc/bin/Debug/net48/GuiProc.exe");
		proc = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" \"{2}\"",
			Path.GetFullPath(exe), Path.Combine(dir, "screen.txt"), Path.Combine(dir, "touch.txt"))) { UseShellExecute = false });
		// GraphicLib starts its own unless it finds this one in the process list, which the new
		// process joins under its name only once it has started.
		for (int i = 0; i < 100 && !running(); i++)
			Thread.Sleep(50);
		Gui = new GUIController();
	}

	// The screen: the visible sprites with their texts, as GuiProc last wrote them.
	public string WaitScreen(Func<string, bool> ok)
	{
		string s = "";
		for (int t = 0; t < 500 && !ok(s); t++) {
			Thread.Sleep(10);
			try { s = File.ReadAllText(Path.Combine(dir, "screen.txt")); } catch (IOException) { }
		}
		return s;
	}

	// A touch or key line for GuiProc, then the UI loop's input step until done() or 5 s.
	public void Input(string lines, Func<bool> done)
	{
		File.AppendAllText(Path.Combine(dir, "touch.txt"), lines);
		for (int t = 0; t < 500 && !done(); t++) {
			Gui.inputListener_proc();
			Thread.Sleep(10);
		}
	}

	public void Dispose()
	{
		proc.Kill();
		proc.WaitForExit(5000);
		Directory.Delete(dir, true);
	}
}

public class GuiTests : IClassFixture<GuiFixture>
{
	readonly GuiFixture f;
	public GuiTests(GuiFixture fixture) { f = fixture; }

	// One sprite's block on the screen: its line and the text/picture lines under it.
	static string Sprite(string screen, uint id)
	{
		return Regex.Match(screen, "(?m)^\\S+ sprite=" + id + " .*\\n(  .*\\n)*").Value;
	}

	GUIButton Button(GUIPanel bg, int x, List<string> hits)
	{
		GUIButton b = new GUIButton(f.Gui);
		b.translate = false;
		b.init(bg, x, 200, 6, 0);
		b.setText("B" + x);
		b.enableMouseDownEvent();
		b.OnMouseDown += (s, px, py) => hits.Add(((GUIButton)s).getText() + " " + px + "," + py);
		b.draw();
		return b;
	}

	[Fact]
	public void LabelTextIsDrawnAndReplacedOnTheScreen()
	{
		GUILabel lab = new GUILabel(f.Gui);
		lab.translate = false;
		lab.init("Hello", 20, 30, 5, 200, 40, 0);
		lab.draw();
		string s = Sprite(f.WaitScreen(t => Sprite(t, lab.getID()).Contains("Hello")), lab.getID());
		Assert.StartsWith("LCD sprite=" + lab.getID() + " z=5 x=20 y=30 w=200 h=40 ", s);
		// Left aligned, the row centred in the height, 2 px up.
		Assert.Contains("  text x=0 y=8 col=00000000 \"Hello\"\n", s);

		lab.setText("Bye");
		lab.draw();
		s = Sprite(f.WaitScreen(t => Sprite(t, lab.getID()).Contains("Bye")), lab.getID());
		Assert.DoesNotContain("Hello", s);
	}

	// Touches come back through the event ring; a modal list lets only its sprites through.
	[Fact]
	public void TouchReachesTheButtonUnderItUnlessModalListExcludesIt()
	{
		GUIPanel bg = new GUIPanel(f.Gui);
		bg.init("btn_?.png", 1000, 400, 6, 100, 40, 3, true, 0);
		bg.setVisible(false);
		bg.draw();
		List<string> hits = new List<string>();
		GUIButton a = Button(bg, 300, hits), b = Button(bg, 450, hits);
		f.WaitScreen(t => Sprite(t, a.getID()).Contains("\"B300\"") && Sprite(t, b.getID()).Contains("\"B450\""));
		try {
			f.Gui.setModalGUIObj(new List<int> { (int)b.getID() });
			f.Input("touch 310 215\ntouch 460 205\n", () => hits.Count > 0);
			Assert.Equal(new[] { "B450 10,5" }, hits);
			f.Gui.setModalGUIObj(null);
			f.Input("touch 399 239\n", () => hits.Count > 1);
			Assert.Equal(new[] { "B450 10,5", "B300 99,39" }, hits);
		}
		finally {
			f.Gui.setModalGUIObj(null);
		}
	}

	// A disabled button shows its disabled colour and ignores touches until it is enabled again.
	[Fact]
	public void DisabledButtonIgnoresTouchesUntilEnabled()
	{
		GUIPanel bg = new GUIPanel(f.Gui);
		bg.init("btn_?.png", 1000, 400, 6, 100, 40, 3, true, 0);
		bg.setVisible(false);
		bg.draw();
		List<string> hits = new List<string>();
		GUIButton a = Button(bg, 100, hits), b = Button(bg, 650, hits);
		a.setTextColorForState(0x808080, GUIButton.States.DISABLED);
		a.setState(GUIButton.States.DISABLED);
		a.draw();
		string s = Sprite(f.WaitScreen(t => Sprite(t, a.getID()).Contains("col=00808080 \"B100\"") && Sprite(t, b.getID()) != ""), a.getID());
		Assert.Contains("pict x=0 y=0 from=" + bg.getID() + " frame=2 ", s);
		Assert.DoesNotContain("col=00000000", s);

		f.Input("touch 110 210\ntouch 660 210\n", () => hits.Count > 0);
		Assert.Equal(new[] { "B650 10,10" }, hits);
		a.setState(GUIButton.States.DEFAULT);
		f.Input("touch 110 210\n", () => hits.Count > 1);
		Assert.Equal(new[] { "B650 10,10", "B100 10,10" }, hits);
	}

	// A PC key goes to the key handlers with the focused object's id and the character for the flags.
	[Fact]
	public void KeyReachesTheHandlerWithTheFocusedObject()
	{
		GUITextBox box = new GUITextBox(f.Gui);
		box.init("", 20, 300, 5, 300, 30, 0);
		box.draw();
		List<string> keys = new List<string>();
		GUIController.IntKeyHitEventHandler h = (s, k, c) => keys.Add(s + " " + k + " " + c);
		f.Gui.keyHitEvent += h;
		try {
			box.setFocus();
			f.Input("key 28 1\nkey 28 0\n", () => keys.Count > 1);
			Assert.Equal(new[] { box.getID() + " 28 A", box.getID() + " 28 a" }, keys);
			box.removeFocus();
			f.Input("key 0x16 1\n", () => keys.Count > 2);
			Assert.Equal("-1 22 !", keys[2]);
		}
		finally {
			f.Gui.keyHitEvent -= h;
			f.Gui.setActiveGUIObj(null);
		}
	}

	// Chords view: the view that Chords fills, as ChordsForm makes it, draws each chord with the
	// song's transposition and, by default, its Italian name.
	[Fact]
	public void ChordsViewDrawsTheChordTransposed()
	{
		GUIPanel text = new GUIPanel(f.Gui);
		text.init("chord_text_bg_?.png", 1024, 500, 0, 126, 43, 2, false, 0);
		GUIChords view = new GUIChords(f.Gui, new GUIListCellChords[] { new ListCellChordsText(f.Gui, text) });
		view.setCellLength(206);
		view.init(0xD9DADC, 20, 100, 5, 618, 100, 0);
		view.draw();
		Chords chords = new Chords();
		chords.addChordView(view);
		chords.LoadChordsList(new ArrayList { new CHORD_EV { Name = "Am7", Tick = 1920 } });
		chords.setChordTraspose(2);
		Assert.Contains("\"Sim7\"", Sprite(f.WaitScreen(t => Sprite(t, view.getID()).Contains("Sim7")), view.getID()));
	}
}
