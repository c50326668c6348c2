/*
 * Renders one row of a list of SetupBordero.BorderoLine items: a title line, an author line below
 * it and a date at the right, over a filled background with a white divider at the bottom. The
 * colours switch between a normal, a pointed and a selected pair, all set once in the constructor.
 */
using Microsoft.Win32;

using System.Data.Common;
using GUI;

namespace Rennoro
{
	class ListCellBordero : GUICursorListCell
	{
		uint backColor;
		uint foreColor;
		uint backColor_select;
		uint foreColor_select;
		uint backColor_pointed;
		uint foreColor_pointed;
	
		public ListCellBordero(GUIController gCrtl) : base (gCrtl)
		{
			backColor = 0xFFB600;
			foreColor = GraphicLib.RGB(27, 24, 54);
			backColor_select = 0xFF5200;
			foreColor_select = GraphicLib.RGB(255, 255, 255);
			backColor_pointed = GraphicLib.RGB(217, 218, 219);
			foreColor_pointed = GraphicLib.RGB(0, 154, 0);
		}

		/// <summary>
		/// item must be a SetupBordero.BorderoLine, since the cast throws for any other type. y is
		/// the row's top within the target surface and h its height.
		/// </summary>
		public override void drawItem (object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed)
		{
			SetupBordero.BorderoLine l = (SetupBordero.BorderoLine)item;

			TextParam p_title;
			p_title.font = new GL_Font("TitilliumMaps26L-750wt", 20);
			p_title.txtCol = foreColor;
			p_title.x = 8;
			p_title.y = y + 3;
			p_title.wMax = 458;
			p_title.txt = l.title;
			p_title.align = 0;
			p_title.bkgCol = backColor;

			TextParam p_desc;
			p_desc.font = new GL_Font("Trebuchet MS", 18);
			p_desc.txtCol = foreColor;
			p_desc.x = 8;
			p_desc.y = y + 23;
			p_desc.wMax = 458;
			p_desc.txt = l.author;
			p_desc.align = 0;
			p_desc.bkgCol = backColor;

			TextParam p_date;
			p_date.font = new GL_Font("Trebuchet MS", 18);
			p_date.txtCol = foreColor;
			p_date.x = 458;
			// Centres the date vertically using the description font's height; with h 50 and a
			// font height of 18 the date sits at y + 16.
			p_date.y = y + (h - p_desc.font.height) / 2;
			p_date.wMax = 170;
			p_date.txt = l.date;
			p_date.align = 0;
			p_date.bkgCol = backColor;
			
			RectParam p_coverRect;
			p_coverRect.x = 0;
			p_coverRect.y = y;
			p_coverRect.w = w;
			p_coverRect.h = h;
			p_coverRect.color = backColor;
			
			if (pointed) {
				p_title.bkgCol = backColor_pointed;
				p_title.txtCol = foreColor_pointed;
				p_coverRect.color = backColor_pointed;
				p_desc.bkgCol = backColor_pointed;
				p_desc.txtCol = foreColor_pointed;
				p_date.bkgCol = backColor_pointed;
				p_date.txtCol = foreColor_pointed;
			}
			
			// Checked after pointed, so a row that is both pointed and selected takes the selected
			// colours.
			if (selected) {
				 p_title.bkgCol = backColor_select;
				p_title.txtCol = foreColor_select;
				p_coverRect.color = backColor_select;
				 p_desc.bkgCol = backColor_select;
				p_desc.txtCol = foreColor_select;
				p_date.bkgCol = backColor_select;
				p_date.txtCol = foreColor_select;
			}

			// The title call also fills p_coverRect, the whole cell, so it must come first; the
			// other texts are then drawn on top of that fill.
			controller.graphic.drawTextRefillRect(destId, p_title, p_coverRect);
			controller.graphic.drawText(destId, p_desc);
			controller.graphic.drawText(destId, p_date);

			RectParam p_divider;
			p_divider.x = 0;
			// Covers the last two pixel rows of the cell.
			p_divider.y = y + h - 2;
			p_divider.w = w;
			p_divider.h = 2;
			p_divider.color = 0xFFFFFF;
			controller.graphic.refillRect(destId, p_divider);
		}
	}
}
