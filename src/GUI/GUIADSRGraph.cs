/*
 * Draws an ADSR envelope diagram on its own surface in three layers: a fixed reference envelope in
 * white, an orange envelope shifted by the four values given to the setters, and thin vertical
 * lines at the orange breakpoints. init works out the reference breakpoints once from the borders
 * and the height. Each setter stores its value and calls refresh, which clears the surface and
 * redraws every layer in order. The grid is drawn last, so it sits on top of both curves.
 */
using System.Windows.Forms;



using GUI;


namespace GUI
{
	internal class GUIADSRGraph : GUIBase
	{
		public GUIADSRGraph(GUIController gCtrl):base(gCtrl)
		{
			sz_pen_0 = 2;
			sz_pen_def = 3;

			a = 0;
			d = 0;
			s = 0;
			r = 0;
			bkColor = 0xffffff;
		}

		/// <summary>
		/// Nothing is set up unless createWithColor succeeds. With the default borders and pen the
		/// breakpoints are: attack start (74, h-22), peak (137, 20), decay end (201, 83), sustain
		/// end (275, 83) and release end (339, h-22). Only the start and end heights depend on h.
		/// </summary>
		public virtual void init(uint bkColor, int x, int y, int z, int w, int h, byte display)
		{			
			if(createWithColor(bkColor, w, h, z, display))
			{
				base.init(x, y, w, h, 0, 0, true);

				this.bkColor = bkColor;
			
				xa_def = 64+hBord;
				ya_def = h - vBord - sz_pen_0;
				
				xp_def = 63+64+hBord;
				yp_def = vBord;

				xd_def = xp_def + 64;
				yd_def = yp_def + 63;
				
				xs_def = xd_def + 64 + 10;
				ys_def = yd_def;

				xr_def = xs_def + 64;
				yr_def = ya_def;
				
				refresh();
			}
		}

		protected void drawDefaultGraph()
		{
			// drawLine reads x,y as the start point and w,h as the end point, not as a size. The
			// first line is therefore a black horizontal axis just below the baseline, running
			// from hBord to the current width less hBord.
			RectParam rect = new RectParam();

			//	drawing grid and axis
			rect.x = hBord;
			rect.y = ya_def + sz_pen_0;
			rect.w = getCurW() - hBord;
			rect.h = ya_def + sz_pen_0;
			rect.color = 0;
			graphic.drawLine(id, rect, sz_pen_0);

			rect.x = xa_def;
			rect.y = ya_def;
			rect.w = xp_def;
			rect.h = yp_def;
			rect.color = 0xffffff;
			graphic.drawLine(id, rect, sz_pen_def);

			rect.x = xp_def;
			rect.y = yp_def;
			rect.w = xd_def;
			rect.h = yd_def;
			graphic.drawLine(id, rect, sz_pen_def);

			rect.x = xd_def;
			rect.y = yd_def;
			rect.w = xs_def;
			rect.h = ys_def;
			graphic.drawLine(id, rect, sz_pen_def);

			rect.x = xs_def;
			rect.y = ys_def;
			rect.w = xr_def;
			rect.h = yr_def;
			graphic.drawLine(id, rect, sz_pen_def);
		}

		protected void drawCustomGraph()
		{
			// a shifts the attack start right, d shifts the decay end right, s raises the decay
			// end and the whole sustain segment because y grows downward, and r shifts the release
			// end right. With s=10 the plateau sits at y 73 instead of 83.
			RectParam rect = new RectParam();

			//	drawing custom graph
			rect.x = xa_def + a;
			rect.y = ya_def;
			rect.w = xp_def;
			rect.h = yp_def;
			rect.color = 0xff6d00;
			graphic.drawLine(id, rect, sz_pen_def);

			rect.x = xp_def;
			rect.y = yp_def;
			rect.w = xd_def + d;
			rect.h = yd_def - s;
			graphic.drawLine(id, rect, sz_pen_def);

			rect.x = xd_def + d;
			rect.y = yd_def - s;
			rect.w = xs_def;
			rect.h = ys_def - s;
			graphic.drawLine(id, rect, sz_pen_def);

			rect.x = xs_def;
			rect.y = ys_def - s;
			rect.w = xr_def + r;
			rect.h = yr_def;
			graphic.drawLine(id, rect, sz_pen_def);
		}

		protected void drawGrid()
		{
			RectParam rect = new RectParam();

			int yt = hBord;
			// Each line is one pixel wide and runs from y hBord to totY - hBord, at the x of one
			// breakpoint of the orange envelope.
			int yb = totY - hBord;
			rect.x = xa_def + a;
			rect.y = yt;
			rect.w = xa_def + a;
			rect.h = yb;
			rect.color = 0;
			graphic.drawLine(id, rect, 1);

			rect.x = xp_def;
			rect.y = yt;
			rect.w = xp_def;
			rect.h = yb;
			graphic.drawLine(id, rect, 1);

			rect.x = xd_def + d;
			rect.y = yt;
			rect.w = xd_def + d;
			rect.h = yb;
			graphic.drawLine(id, rect, 1);

			rect.x = xs_def;
			rect.y = yt;
			rect.w = xs_def;
			rect.h = yb;
			graphic.drawLine(id, rect, 1);

			rect.x = xr_def + r;
			rect.y = yt;
			rect.w = xr_def + r;
			rect.h = yb;
			graphic.drawLine(id, rect, 1);
		}

		protected void clear()
		{
			RectParam rect = new RectParam();

			rect.x = 0;
			rect.y = 0;
			rect.w = totX;
			rect.h = totY;
			rect.color = bkColor;

			graphic.refillRect(id, rect);
			// refresh always starts here, so every setter leaves needRedraw set.
			needRedraw = true;
		}

		protected void refresh()
		{
			clear();
			drawDefaultGraph();
			drawCustomGraph();
			drawGrid();
		}

		public void setAttackValue(int attack)
		{
			// The value is used as a pixel offset with no range check.
			a = attack;
			refresh();
		}

		public void setDecayValue(int decay)
		{
			d = decay;
			refresh();
		}

		public void setSustainValue(int sustain)
		{
			s = sustain;
			refresh();
		}

		public void setReleaseValue(int release)
		{
			r = release;
			refresh();
		}

		/// <summary>
		/// Reference breakpoints, fixed once init has run; the orange envelope is built from these
		/// plus a, d, s and r.
		/// </summary>
		private int xa_def;
		private int ya_def;
		private int xp_def;
		private int yp_def;
		private int xd_def;
		private int yd_def;
		private int xs_def;
		private int ys_def;
		private int xr_def;
		private int yr_def;

		private int a;
		private int d;
		private int s;
		private int r;

		private uint bkColor;

		/// <summary>
		/// hBord is also the top and bottom margin of the grid lines.
		/// </summary>
		private int hBord = 10;
		private int vBord = 20;
		private int sz_pen_def;
		private int sz_pen_0;
	}
}
