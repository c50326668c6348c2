/*
 * Draws a karaoke lyric cell as one line of text or, when a cut point falls inside the text, as
 * two lines, the second drawn half a cell lower at its own x. highlight then draws the first
 * hlPoint characters over the same positions in the highlight font and colours, spilling onto the
 * second line once hlPoint passes the cut.
 */
using System;

namespace GUI
{
    class GUIListCellKaraoke : GUIListCell
    {
        public GL_Font font;
        public uint backColor;
        public uint textColor;
		public int textAlignH;

        public uint backColorHighlight;
        public uint textColorHighlight;
		public GL_Font fontHighlight;

        public GUIListCellKaraoke(GUIController gCrtl) : base(gCrtl)
        {
			//Inizializza standard
            backColor = 0x00000000;
            textColor = 0x00ffffff;
            font = new GL_Font("Trebuchet MS", 48, true);

			// This is the same font object as font, so later assigning a new font leaves the
			// highlight font unchanged.
			fontHighlight = font;
			backColorHighlight = 0xff000000;
			textColorHighlight = 0x000000ff;

			textAlignH = 0;
        }

		public override void drawItem(object item, int y, int w, int h, uint destId, int index)
		{
			// The list's item is cast to a string and drawn with no cut, so it appears as one line
			// at x 0.
			drawItem((String)item, y, w, h, destId, index, 0, 0, 0);
		}
		
		public void drawItem(String text, int y, int w, int h, uint destId, int index, int cutPoint, int x0, int x1)
		{
			RectParam rP = new RectParam();
			rP.x = 0;
			rP.y = y;
			rP.w = w;
			rP.h = h;
			rP.color = this.backColor;
			// A cut at 0, or at or past the end of the text, falls back to a single line.
			if ((cutPoint > 0)&&(cutPoint < text.Length))
			{
				String part0 = text.Substring(0, cutPoint).Trim();
				String part1 = text.Substring(cutPoint).Trim();

				TextParam tP10 = new TextParam();
				tP10.x = x0;
				tP10.y = y;
				tP10.wMax = w;
				tP10.txt = part0;
				tP10.align = 0;
				tP10.txtCol = this.textColor;
				tP10.bkgCol = this.backColor;
				tP10.font = this.font;

				TextParam tP11 = new TextParam();
				tP11.x = x1;
				tP11.y = y + h/2;
				tP11.wMax = w;
				tP11.txt = part1;
				tP11.align = 0;
				tP11.txtCol = this.textColor;
				tP11.bkgCol = this.backColor;
				tP11.font = this.font;
				
				// Only the first line's call receives the cell rectangle rP; the second line is
				// drawn after it with plain drawText.
				controller.graphic.drawTextRefillRect(destId, tP10, rP);
				controller.graphic.drawText(destId, tP11);
			}
			else
			{
				TextParam tP0 = new TextParam();
				tP0.x = x0;
				tP0.y = y;
				tP0.wMax = w;
				tP0.txt = text;
				tP0.align = 0;
				tP0.txtCol = this.textColor;
				tP0.bkgCol = this.backColor;
				tP0.font = this.font;

				controller.graphic.drawTextRefillRect(destId, tP0, rP);
			}
		}

		public void highlight(String text, int y, int w, int h, uint destId, int cutPoint, int x0, int x1, int hlPoint)
		{
			if (cutPoint > 0)
			{
				String part0 = text.Substring(0, cutPoint);
				String part1 = text.Substring(cutPoint);

				String txt = "";
				int x = 0;
				int y0 = 0;
				// With text "hello world" and cutPoint 6, hlPoint 3 highlights "hel" on line one,
				// while hlPoint 8 highlights all of "hello " and then the first 8-6 = 2
				// characters, "wo", on line two.
				if (hlPoint <= cutPoint)
				{
					txt = part0.Substring(0, hlPoint).Trim();
					x = x0;
					y0 = y;

					TextParam tP = new TextParam();
					tP.x = x;
					tP.y = y0;
					tP.wMax = w + 15;		   //Leggermente pių grande, per sicurezza
					tP.txt = txt;
					tP.align = 0;
					tP.txtCol = this.textColorHighlight;
					tP.bkgCol = this.backColorHighlight;
					tP.font = this.fontHighlight;

					controller.graphic.drawText(destId, tP);
				}
				else
				{
					txt = part0;
					x = x0;
					y0 = y;

					TextParam tP = new TextParam();
					tP.x = x;
					tP.y = y0;
					tP.wMax = w + 15;		   //Leggermente pių grande, per sicurezza
					tP.txt = txt;
					tP.align = 0;
					tP.txtCol = this.textColorHighlight;
					tP.bkgCol = this.backColorHighlight;
					tP.font = this.fontHighlight;

					controller.graphic.drawText(destId, tP);

					// part0.Length equals cutPoint, so this counts highlighted characters past the
					// cut; hlPoint must not exceed the text length or Substring throws.
					txt = part1.Substring(0, hlPoint - part0.Length).Trim();
					x = x1;
					y0 = y + h/2;

					TextParam tP1 = new TextParam();
					tP1.x = x;
					tP1.y = y0;
					tP1.wMax = w + 15;		   //Leggermente pių grande, per sicurezza
					tP1.txt = txt;
					tP1.align = 0;
					tP1.txtCol = this.textColorHighlight;
					tP1.bkgCol = this.backColorHighlight;
					tP1.font = this.fontHighlight;

					controller.graphic.drawText(destId, tP1);
				}
			}
			else
			{
				TextParam tP = new TextParam();
				tP.x = x0;
				tP.y = y;
				tP.wMax = w;
				tP.txt = text.Substring(0, hlPoint);
				tP.align = 0;
				tP.txtCol = this.textColorHighlight;
				tP.bkgCol = this.backColorHighlight;
				tP.font = this.fontHighlight;

				controller.graphic.drawText(destId, tP);
			}
        }
    }
}
