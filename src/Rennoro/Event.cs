/*
 * Event argument classes, each holding the values given to its constructor behind read-only
 * properties; emptyEventArgs carries none.
 */
using System;

namespace Rennoro
{
	public class scheduleEventArgs : EventArgs {
		private int _n;
		private bool _b;

		/// <summary>
		/// The newHd argument is exposed as NewHd and n as Op; neither can change after
		/// construction.
		/// </summary>
		public scheduleEventArgs(int n, bool newHd) {
			_n = n;
			_b = newHd;
		}

		public int Op {
			get {
				return _n;
			}
		}
		public bool NewHd {
			get {
				return _b;
			}
		}
	} // public class scheduleEventArgs

	public class intEventArgs : EventArgs {
		private int _n;
		public intEventArgs(int n) { _n = n; }
		public int Sel { get { return _n; } }
	}
	public class boolEventArgs : EventArgs {
		private bool _ok;
		public boolEventArgs(bool ok) { _ok = ok; }
		public bool Ok { get { return _ok; } }
	}

	public class emptyEventArgs : EventArgs {
		public emptyEventArgs() {}
	}

	public class messageEventArgs : EventArgs {
		private string _text;
		public messageEventArgs(string text) { _text = text; }
		public string Text { get { return _text; } }
	}

} // namespace Rennoro
