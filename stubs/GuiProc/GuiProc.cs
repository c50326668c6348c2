// Stand-in for GuiProc.exe, the device's graphics process, without pixels. It maps the GUI_MMF block
// that GraphicLib shares with it, answers the invoke ring (new sprite ids, CLEAR_ALL, TEXT_EXTENT,
// RELOAD_IMG), keeps the sprite count above every id it gave, drains the text/rect and CD+G rings and
// keeps a model of the committed sprites with the texts and pictures last drawn in them, and the CD+G
// packets drawn in them since they were last filled.
// For a tester it writes the visible sprites to a screen file whenever they change, and turns lines
// appended to a control file into events: "touch X Y", "dclick X Y" (LCD screen coordinates, given to
// the topmost visible sprite there) and "key SCANCODE FLAGS".
//   mono GuiProc.exe [screen-file [control-file]]
// The files default to $RENNORO_SCREEN and $RENNORO_TOUCH, else /tmp/rennoro/screen.txt and touch.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace GUI
{
	class GuiProc
	{
		// Regions of the block, as GraphicLib lays them out; each ring starts with locked, count, head, tail.
		const int MapSize = 183948, SpriteOff = 1096, TextOff = 113100, EventsOff = 160316, CdgOff = 162332;
		const int InvokeSlots = 10, MaxSprites = 1000, TextSlots = 200, EventSlots = 100, CdgSlots = 900;
		const int AnimNoOp = 0x7FFFFFFF;
		// Event types, as in GraphicLib.
		const int EV_MOUSE_DW = 1000, EV_KEY_DW = 1003, EV_MOUSE_DCLICK = 1004;

		class Item
		{
			public int x, y, h, pictId, pictFr, left; // left: where a centred or right-aligned text starts
			public uint col;
			public string text;
		}
		class Sprite
		{
			public int id, refId = -1, tw, th, x, y, w, h, z, offX, offY, frame, alpha, extX, extY, display, cdg;
			public bool shown, visible;
			public string src, cdgFirst = ""; // the instruction bytes of the first 8 CD+G packets
			public List<Item> items = new List<Item>();
		}

		static IntPtr b;
		static List<Sprite> sprites = new List<Sprite>();
		static uint textSeen, cdgSeen;
		static bool dirty = true;
		static string screenPath, ctlPath, lastScreen;
		static long ctlPos;

		static int Main(string[] args)
		{
			screenPath = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("RENNORO_SCREEN") ?? "/tmp/rennoro/screen.txt";
			ctlPath = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("RENNORO_TOUCH") ?? "/tmp/rennoro/touch.txt";
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(screenPath)));
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ctlPath)));
			ctlPos = File.Exists(ctlPath) ? new FileInfo(ctlPath).Length : 0;

			IntPtr h = MMF.CreateFileMapping(MMF.INVALID_HANDLE_VALUE, null, 4u, 0, MapSize, "GUI_MMF");
			if (h == IntPtr.Zero || (b = MMF.MapViewOfFile(h, 0xF001Fu, 0, 0, MapSize)) == IntPtr.Zero) {
				Console.Error.WriteLine("GuiProc: cannot map GUI_MMF, error " + MMF.GetLastError());
				return 1;
			}
			// Restarted under a running program: its sprites stay known by id.
			for (int i = 0; i < Math.Min(Marshal.ReadInt32(b, SpriteOff), MaxSprites); i++)
				sprites.Add(new Sprite { id = i, src = "?" });
			textSeen = (uint)Marshal.ReadInt32(b, TextOff + 8);
			cdgSeen = (uint)Marshal.ReadInt32(b, CdgOff + 8);
			while (true) {
				Invokes();
				Commits();
				Texts();
				Cdgs();
				Control();
				if (dirty)
					WriteScreen();
				Thread.Sleep(3);
			}
		}

		static IntPtr Rec(int id) { return b + SpriteOff + 4 + id * SpriteInfo.size; }
		static Sprite Find(long id) { return id >= 0 && id < sprites.Count ? sprites[(int)id] : null; }

		// The client writes the slot's data, then invokeType; the answer is retVal, then invokeType 0.
		static void Invokes()
		{
			for (int i = 0; i < InvokeSlots; i++) {
				IntPtr slot = b + 16 + i * InvokeInfo.size;
				InvokeInfo inv = new InvokeInfo(slot);
				int type = inv.invokeType;
				if (type == InvokeInfo.INVOKE_NO_OP)
					continue;
				Thread.MemoryBarrier();
				byte[] data = new byte[InvokeInfo.size - 8];
				Marshal.Copy(slot + 8, data, 0, data.Length);
				try {
					inv.retVal = Serve(type, new Reader(data));
				}
				catch {
					inv.retVal = -1;
				}
				Thread.MemoryBarrier();
				inv.invokeType = InvokeInfo.INVOKE_NO_OP;
				dirty = true;
			}
		}

		static int Serve(int type, Reader r)
		{
			string file;
			int w, h, frames, z, display;
			Sprite s;
			switch (type) {
			case InvokeInfo.INVOKE_SPRT_CREATE_IMG:
			case InvokeInfo.INVOKE_CREATE_SPRITE_FONT:
				file = r.Str(); w = r.Int(); h = r.Int(); frames = r.Int(); z = r.Int(); r.Int(); display = r.Byte();
				return Create((type == InvokeInfo.INVOKE_CREATE_SPRITE_FONT ? "font=" : "img=") + (file ?? "?"), -1, w, h, frames, z, display);
			case InvokeInfo.INVOKE_SPRT_CREATE_VIRTUAL:
				int refId = r.Int(); z = r.Int(); r.Int(); display = r.Byte();
				s = Find((uint)refId);
				if (s == null)
					return -1;
				return Create(s.src, refId, s.tw, s.th, Marshal.ReadInt32(Rec(refId), 40), z, display);
			case InvokeInfo.INVOKE_SPRT_CREATE_COL:
				uint col = (uint)r.Int(); w = r.Int(); h = r.Int(); z = r.Int(); display = r.Byte();
				return Create("col=" + Argb(col).ToString("X8"), -1, w, h, 1, z, display);
			case InvokeInfo.INVOKE_SPRT_CLEAR_ALL:
				sprites.Clear();
				Marshal.WriteInt32(b, SpriteOff, 0);
				return 1;
			case InvokeInfo.INVOKE_SPRT_TEXT_EXTENT:
				// A cut payload leaves the font unknown: 20 px is then assumed.
				int len = r.Int();
				r.Skip(len);
				string family = r.Str(); r.Int(); h = r.Int();
				// A sprite font is a sheet of 16 glyphs a row; its "height" is the sheet's sprite id.
				if (family == "<<<SPRITE_FONT>>>")
					return len * ((s = Find(h)) != null ? s.tw / 16 : 20);
				return len * (h > 0 ? h : 20) / 2;
			case InvokeInfo.INVOKE_SPRT_RELOAD_IMG:
				s = Find((uint)r.Int());
				file = r.Str();
				if (s == null || file == null)
					return 0;
				s.src = "img=" + file;
				s.items.Clear();
				return 1;
			}
			return -1;
		}

		static int Create(string src, int refId, int w, int h, int frames, int z, int display)
		{
			int id = sprites.Count;
			if (id >= MaxSprites)
				return -1;
			IntPtr p = Rec(id);
			for (int o = 0; o < SpriteInfo.size; o += 4)
				Marshal.WriteInt32(p, o, 0);
			SpriteInfo si = new SpriteInfo(p);
			si.id = id;
			si.width = w;
			si.height = h;
			si.z = z;
			si.totFrames = (uint)frames;
			si.alpha = 255;
			si.zoomX = si.zoomY = 1000;
			si.display = (byte)display;
			si.overlays = -1;
			sprites.Add(new Sprite { id = id, refId = refId, src = src, tw = w, th = h });
			Marshal.WriteInt32(b, SpriteOff, id + 1);
			return id;
		}

		// A sprite shows what it was last committed with (refresh = 1). An animation is done at once.
		static void Commits()
		{
			foreach (Sprite s in sprites) {
				IntPtr p = Rec(s.id);
				if (Marshal.ReadInt32(p, 68) != 0) {
					// targets x, y, offX, offY, w, h, alpha at 72..96 go to fields 12, 16, 32, 36, 24, 28, 48
					int[] to = { 12, 16, 32, 36, 24, 28, 48 };
					for (int k = 0; k < to.Length; k++) {
						int v = Marshal.ReadInt32(p, 72 + 4 * k);
						if (v != AnimNoOp)
							Marshal.WriteInt32(p, to[k], v);
					}
					Marshal.WriteInt32(p, 68, 0);
					Marshal.WriteInt32(p, 0, 1);
				}
				if (Marshal.ReadInt32(p, 0) != 1)
					continue;
				Marshal.WriteInt32(p, 0, 0);
				SpriteInfo si = new SpriteInfo(p);
				s.shown = true;
				s.visible = si.visible;
				s.x = si.x; s.y = si.y; s.w = si.width; s.h = si.height; s.z = si.z;
				s.offX = si.offsetX; s.offY = si.offsetY; s.frame = (int)si.curFrame; s.alpha = si.alpha;
				s.display = si.display; s.extX = si.extendTouch_x; s.extY = si.extendTouch_y;
				dirty = true;
			}
		}

		// Records are read up to the tail seen on the previous pass, so a record is read one pass after it appeared.
		static void Texts()
		{
			uint head = (uint)Marshal.ReadInt32(b, TextOff + 8), tail = (uint)Marshal.ReadInt32(b, TextOff + 12);
			for (; head != textSeen && head < TextSlots; head = (head + 1) % TextSlots) {
				TextRectInfo t = new TextRectInfo(b + TextOff + 16 + (int)head * TextRectInfo.size);
				Sprite s = Find(t.idSprite);
				if (s == null)
					continue;
				// A filled rectangle covers what overlaps it (a text taken as len*h/2 by h, a picture as a point),
				// and the CD+G picture.
				if (t.fillRect) {
					s.items.RemoveAll(i => i.left + (i.text ?? "").Length * i.h / 2 >= t.rectX && i.left < t.rectX + t.rectW
						&& i.y + i.h >= t.rectY && i.y < t.rectY + t.rectH);
					s.cdg = 0;
					s.cdgFirst = "";
				}
				string text = t.text;
				text = text.Substring(0, (text + "\0").IndexOf('\0'));
				if (text != "")
					Draw(s, new Item { x = t.textX, y = t.textY, h = t.fontHeight, col = Argb(t.textCol), text = text, pictId = -1,
						left = t.textX - (t.align == 2 ? 2 : t.align == 6 ? 1 : 0) * text.Length * t.fontHeight / 4 });
				if (t.pictID >= 0)
					Draw(s, new Item { x = t.pictX, y = t.pictY, left = t.pictX, pictId = t.pictID, pictFr = t.pictFr });
				dirty = true;
			}
			Marshal.WriteInt32(b, TextOff + 8, (int)head);
			textSeen = tail;
		}

		// CD+G packets (sprite id, instruction, 16 data bytes in a 24-byte slot), read as the texts are.
		static void Cdgs()
		{
			uint head = (uint)Marshal.ReadInt32(b, CdgOff + 8), tail = (uint)Marshal.ReadInt32(b, CdgOff + 12);
			for (; head != cdgSeen && head < CdgSlots; head = (head + 1) % CdgSlots) {
				IntPtr p = b + CdgOff + 16 + (int)head * 24;
				Sprite s = Find((uint)Marshal.ReadInt32(p));
				if (s == null)
					continue;
				if (s.cdg++ < 8)
					s.cdgFirst += " " + Marshal.ReadByte(p, 4).ToString("X2");
				dirty = true;
			}
			Marshal.WriteInt32(b, CdgOff + 8, (int)head);
			cdgSeen = tail;
		}

		// A text replaces one of its colour at the same place (a highlight keeps the line under it).
		static void Draw(Sprite s, Item n)
		{
			s.items.RemoveAll(i => i.x == n.x && i.y == n.y && (i.text == null) == (n.text == null) && i.col == n.col);
			s.items.Add(n);
		}

		static void Control()
		{
			FileInfo fi = new FileInfo(ctlPath);
			if (!fi.Exists || fi.Length == ctlPos)
				return;
			if (fi.Length < ctlPos)
				ctlPos = 0;
			byte[] buf;
			using (FileStream f = new FileStream(ctlPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)) {
				f.Seek(ctlPos, SeekOrigin.Begin);
				buf = new byte[f.Length - ctlPos];
				buf = buf.Take(f.Read(buf, 0, buf.Length)).ToArray();
			}
			int end = Array.LastIndexOf(buf, (byte)'\n') + 1;
			ctlPos += end;
			foreach (string line in Encoding.UTF8.GetString(buf, 0, end).Split('\n')) {
				string[] a = line.Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				int p1, p2;
				if (a.Length < 3 || !Num(a[1], out p1) || !Num(a[2], out p2))
					continue;
				if (a[0] == "key")
					Push(EV_KEY_DW, 0, p1, p2);
				else if (a[0] == "touch" || a[0] == "dclick")
					Touch(a[0] == "touch" ? EV_MOUSE_DW : EV_MOUSE_DCLICK, p1, p2);
			}
		}

		static bool Num(string s, out int v)
		{
			if (s.StartsWith("0x"))
				return int.TryParse(s.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out v);
			return int.TryParse(s, out v);
		}

		// The touch screen is the LCD (display 0). Coordinates handed on are local to the sprite.
		static void Touch(int type, int x, int y)
		{
			Sprite hit = Shown().Where(s => s.display == 0 && s.alpha > 0
				&& x >= s.x - s.extX && x < s.x + s.w + s.extX && y >= s.y - s.extY && y < s.y + s.h + s.extY).FirstOrDefault();
			Console.WriteLine("GuiProc: {0} {1} {2} -> {3}", type == EV_MOUSE_DW ? "touch" : "dclick", x, y,
				hit == null ? "no sprite" : "sprite " + hit.id + " at " + (x - hit.x) + "," + (y - hit.y));
			if (hit != null)
				Push(type, hit.id, x - hit.x, y - hit.y);
		}

		static void Push(int type, int id, int p1, int p2)
		{
			int tail = Marshal.ReadInt32(b, EventsOff + 12), next = (tail + 1) % EventSlots;
			if (next == Marshal.ReadInt32(b, EventsOff + 8))
				return; // full
			IntPtr e = b + EventsOff + 16 + tail * 20;
			int[] v = { type, id, p1, p2, 0 };
			for (int k = 0; k < v.Length; k++)
				Marshal.WriteInt32(e, 4 * k, v[k]);
			Thread.MemoryBarrier();
			Marshal.WriteInt32(b, EventsOff + 12, next);
		}

		// Visible committed sprites, by display, then from the top: higher z, then the later id.
		static IEnumerable<Sprite> Shown()
		{
			return sprites.Where(s => s.shown && s.visible).OrderBy(s => s.display).ThenByDescending(s => s.z).ThenByDescending(s => s.id);
		}

		static void WriteScreen()
		{
			dirty = false;
			StringBuilder o = new StringBuilder();
			foreach (Sprite s in Shown()) {
				o.AppendFormat("{0} sprite={1} z={2} x={3} y={4} w={5} h={6} off={7},{8} frame={9} alpha={10} {11}{12}\n",
					s.display == 0 ? "LCD" : s.display == 1 ? "TV" : "D" + s.display, s.id, s.z, s.x, s.y, s.w, s.h,
					s.offX, s.offY, s.frame, s.alpha, s.refId >= 0 ? "virt=" + s.refId + " " : "", s.src);
				// Only what lies in the sprite's window (offset and size) on its surface.
				foreach (Item i in s.items.Where(i => i.left < s.offX + s.w && i.y + i.h >= s.offY && i.y < s.offY + s.h).OrderBy(i => i.y).ThenBy(i => i.x))
					if (i.text != null)
						o.AppendFormat("  text x={0} y={1} col={2:X8} \"{3}\"\n", i.x - s.offX, i.y - s.offY, i.col, i.text);
					else
						o.AppendFormat("  pict x={0} y={1} from={2} frame={3} {4}\n", i.x - s.offX, i.y - s.offY, i.pictId, i.pictFr,
							Find(i.pictId) != null ? Find(i.pictId).src : "?");
				// A view of another sprite shows its CD+G picture.
				Sprite c = s.refId >= 0 ? Find(s.refId) : s;
				if (c != null && c.cdg > 0)
					o.AppendFormat("  cdg packets={0} first={1}\n", c.cdg, c.cdgFirst.Trim());
			}
			string text = o.ToString();
			if (text == lastScreen)
				return;
			lastScreen = text;
			File.WriteAllText(screenPath + ".new", text);
			if (File.Exists(screenPath))
				File.Replace(screenPath + ".new", screenPath, null);
			else
				File.Move(screenPath + ".new", screenPath);
		}

		// Reads the invoke payload as MessageCreator wrote it; past the 100 bytes it gives 0 / null.
		class Reader
		{
			byte[] d;
			int p;
			public Reader(byte[] data) { d = data; }
			public int Int() { p += 4; return p <= d.Length ? BitConverter.ToInt32(d, p - 4) : 0; }
			public int Byte() { return ++p <= d.Length ? d[p - 1] : 0; }
			public void Skip(int n) { p += n; }
			public string Str()
			{
				int n = Int();
				p += n;
				return n >= 0 && p <= d.Length ? Encoding.Default.GetString(d, p - n, n) : null;
			}
		}

		// Colours arrive as COLORREF with alpha (A-B-G-R); shown as the code writes them, A-R-G-B.
		static uint Argb(uint c)
		{
			return (c & 0xFF00FF00) | ((c & 0xFF) << 16) | ((c >> 16) & 0xFF);
		}
	}
}
