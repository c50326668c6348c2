/*
 * Single-line editable label with a 2-pixel cursor panel drawn after the character at
 * cursorCharPos. An edit is accepted only when the measured width stays under the box width.
 * insertStringAtCursorPos and removeCharAtCursorPos change labelText without redrawing, so draw or
 * a cursor move is needed to show the change.
 */
namespace GUI
{
	internal class GUITextBox : GUILabel
	{
		public GUITextBox(GUIController gCtrl) : base(gCtrl)
		{
			cursor = null;
			cursorCharPos = 0;
			cursorColor = 0xFFFFFF;
			translate = false;
		}

		public override void init(string text, int x, int y, int z, int w, int h, byte display)
		{
			base.init(text, x, y, z, w, h, display);
			cursor = new GUIPanel(controller);
            // The cursor takes cursorColor here, so setCursorColor changes the cursor only when it
            // is called before init.
            cursor.init(cursorColor, x, y, z, 2, h - 2, display);
		}
        public void setCursorColor(uint color)
        {
            cursorColor = color;
        }
		public override void setVisible(bool visible)
		{
			base.setVisible(visible);
			cursor.setVisible(visible);
		}
		
		/// <summary>
		/// Cursor X is posX plus the width of the text before the cursor, clamped to the box: for
		/// "abc" with cursorCharPos 2 and "ab" measuring 14 pixels, the cursor sits at posX + 14.
		/// </summary>
		private int cursorPosX()
		{
			string crs = labelText.Substring(0, cursorCharPos);
			int measure = graphic.measureString(crs, font);
			int cx = posX + measure;
			if (cx < posX) cx = posX;
			if (cx > (posX + curW)) cx = posX + curW;
			return cx;
		}
		private int cursorPosY()
		{
			int cy = posY + (curH - cursor.getCurH())/2;
			return cy;
		}
		private void refreshCursor()
		{
			cursor.setPos(cursorPosX(), cursorPosY());
			cursor.draw();
		}

		public override void draw()
		{
			base.draw();
			refreshCursor();
		}
		/// <summary>
		/// Text as wide as the box or wider is dropped without notice; accepted text puts the
		/// cursor at its end.
		/// </summary>
		public override void setText(string txt)
		{
			int measure = graphic.measureString(txt, font);
			if (measure < curW) {
				base.setText(txt);
				cursorCharPos = txt.Length;
			}
		} 
		public void insertStringAtCursorPos(string txt)
		{
			string newstr = labelText.Insert(cursorCharPos, txt);
			int measure = graphic.measureString(newstr, font);
			if (measure < curW) 
			{
				labelText = newstr;
				cursorCharPos += txt.Length;
			}
		}
		public void removeCharAtCursorPos(bool backward)
		{
			if (backward)
			{
				if (cursorCharPos > 0) {
					labelText = labelText.Remove(cursorCharPos-1,1);
					cursorCharPos--;
				}
			}
			else 
			{
				// Forward delete keeps the cursor index, because the next character slides into
				// that position.
				if (cursorCharPos < labelText.Length)
					labelText = labelText.Remove(cursorCharPos,1);
			}
		}
		public void setCursorByCoord(int x, int y)
		{
			int totalLenPix = graphic.measureString(labelText, font);
			if (totalLenPix > 0) 
			{
				// Maps x to a character index in proportion to the width: 10 characters measuring
				// 200 pixels with x = 50 give index 2; the result is capped at the text length.
				cursorCharPos = (x * labelText.Length) / totalLenPix;
				if (cursorCharPos > labelText.Length)
					cursorCharPos = labelText.Length;
				refreshCursor();
			}
		}
		public void moveCursorFrw(int step)
		{
            if (cursorCharPos + step < labelText.Length)
                cursorCharPos += step;
            else
                cursorCharPos = labelText.Length;
			refreshCursor();
		}
		public void moveCursorBkw(int step)
		{
            if (cursorCharPos - step > 0)
                cursorCharPos -= step;
            else
                cursorCharPos = 0;
			refreshCursor();
		}
		public override void setAlpha(byte alpha)
		{
			base.setAlpha(alpha);
			cursor.setAlpha(alpha);
		}
		public override void setPos(int x, int y)
		{
			base.setPos(x,y);
			cursor.setPos(cursorPosX(), cursorPosY());
		}
		protected override void drawFocus(bool focus)
		{
			// The cursor shows only while the box has focus.
			cursor.setVisible(focus);
			cursor.draw();
		}
		
		private GUIPanel cursor;
		private int cursorCharPos;
		private uint cursorColor;
	}
}
