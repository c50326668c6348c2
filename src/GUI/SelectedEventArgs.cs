/*
 * Read-only selection event data: first index, selected index, selected object and touch flag; the
 * constructor takes the first index before the selected index.
 */
using System;

namespace GUI {
	public class SelectedEventArgs : EventArgs {
		private int _n;
		private int _f;
		private bool _b;
		private object _o;

		public SelectedEventArgs(int f, int n, object o, bool b) {
			_n = n;
			_o = o;
			_b = b;
			_f = f;
		}
		public int firstIndex { get { return _f; } }
		public int selectedIndex { get { return _n; } }
		public object selectedObject { get { return _o; } }
		public bool isTouch { get { return _b; } }
	}
}
