// Stand-in for the Windows CE ToolHelp process list (ToolHelpApi) that GraphicLib and Program use to
// find, and stop, the graphics process and the touch calibration program. The list is read from
// /proc. A process is named by its executable's file name, a Mono program (mono GuiProc.exe) by its
// assembly's file name.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ToolHelpApi
{
	public class ProcEntry
	{
		public string ExeName;
		public uint ID;
	}

	public static class ProcessEnumerator
	{
		public static void Enumerate(ref List<ProcEntry> list)
		{
			if (list == null)
				list = new List<ProcEntry>();
			list.Clear();
			foreach (string dir in Directory.GetDirectories("/proc")) {
				uint pid;
				string[] argv;
				if (!uint.TryParse(dir.Substring(dir.LastIndexOfAny(new char[] { '/', '\\' }) + 1), out pid))
					continue;
				try {
					argv = File.ReadAllText("/proc/" + pid + "/cmdline").Split('\0');
				}
				catch {
					continue; // gone meanwhile
				}
				string name = FileName(argv[0]);
				// Mono's own options come before the assembly.
				if (name.StartsWith("mono"))
					for (int i = 1; i < argv.Length; i++)
						if (argv[i] != "" && !argv[i].StartsWith("-")) {
							name = FileName(argv[i]);
							break;
						}
				if (name != "")
					list.Add(new ProcEntry { ExeName = name, ID = pid });
			}
		}

		public static bool KillProcess(uint id)
		{
			try {
				Process.GetProcessById((int)id).Kill();
				return true;
			}
			catch {
				return false;
			}
		}

		static string FileName(string path)
		{
			return path.Substring(path.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
		}
	}
}
