/*
 * Draws one row of a chord list: the chord name, transposed and formatted, on the left and the
 * chord's time at x 600. A 2 px divider at x 524 separates the two columns and a 2 px line runs
 * under the row. Colors follow the row state; selected overrides pointed because it is applied
 * last.
 */
using System;
using System.Windows.Forms;
using GUI;


namespace Rennoro
{
	internal class ListCellChordEdit : GUICursorListCell
	{
		uint backColor;
		uint foreColor;
		uint backColor_select;
		uint foreColor_select;
		uint backColor_pointed;
		uint foreColor_pointed;

		public ListCellChordEdit(GUIController gCrtl): base(gCrtl)
		{
			backColor = GUI.GraphicLib.RGB(217,218,219);
			foreColor = GUI.GraphicLib.RGB(27,24,54);
			backColor_select    = GUI.GraphicLib.RGB(255,255,0);
			foreColor_select    = GUI.GraphicLib.RGB(0,0,0);
			backColor_pointed   = GUI.GraphicLib.RGB(217,218,219);
			foreColor_pointed   = GUI.GraphicLib.RGB(245,90,34);
		}

		public override void drawItem(object item, int y, int w, int h,uint destId, int index, bool selected, bool pointed)
		{
			RectParam rect = new RectParam();
			TextParam txt = new TextParam();
			TextParam t2 = new TextParam();

			// The item must be a CHORD_EV; any other type throws here.
			CHORD_EV ce=(CHORD_EV )item;

			txt.font = new GL_Font("TitilliumMaps26L-750wt", 38);
			txt.txtCol = foreColor;
			txt.x = 20;
			txt.y = y + (h - txt.font.height) / 2;
			// The chord name may use at most 70% of the row width.
			txt.wMax = (int)(w*0.7);
			txt.txt = ExtractInterface.divideChord(ExtractInterface.FormatChord(ce.Name,Program.chords.getTranspose(),(Setup.internChordMode!=0))," ");
			txt.align = 0;
			txt.bkgCol = backColor;

			t2.font = new GL_Font("Trebuchet MS", 30);
			t2.txtCol = foreColor;
			t2.x = 600;
			t2.y = y + (h - t2.font.height) / 2;
			t2.wMax = 155;
			int tick= (int)ce.Tick;
			BarPositions bp;
			long tick2 = ce.Tick;
			// For MP3 the tick counts hundredths of a second. 12345 gives 12345/6000 = 2 minutes,
			// 345/100 = 3 seconds padded to 03, and 45/10 = 4 tenths, shown as 2:03.4.
			if(Program.engine.isMp3)
				t2.txt = "" + (tick2/6000)
							+ ":" + String.Format("{0:00}", (tick2%6000)/100)
							+ "." + (tick2%100)/10;
			else {
				// For MIDI the tick is turned into bar and beat, both shown counting from 1, with
				// the fraction shown as returned.
				bp=Program.engine.getBarBeat((UInt32)tick);
				t2.txt = "" + (bp.Bar + 1) + "." + (bp.Beat + 1) + "." + (bp.Fraz) + "";
			}
			t2.align = 0x6;
			t2.bkgCol = backColor;

			rect.x = 0;
			rect.y = y;
			rect.w = w;
			rect.h = h;
			rect.color = backColor;

			if (pointed)
			{
				txt.bkgCol = backColor_pointed;
				txt.txtCol = foreColor_pointed;
				rect.color = backColor_pointed;
				t2.bkgCol = backColor_pointed;
				t2.txtCol = foreColor_pointed;
			}	
			if (selected)
			{
				txt.bkgCol = backColor_select;
				txt.txtCol = foreColor_select;
				rect.color = backColor_select;
				t2.bkgCol = backColor_select;
				t2.txtCol = foreColor_select;
			}
		
			// This call also fills the whole row rectangle, so it must come before the time text,
			// which is drawn over the fill.
			controller.graphic.drawTextRefillRect(destId, txt,rect);
			controller.graphic.drawText( destId,t2);

			RectParam rect2 = new RectParam();
			rect2.x = 0;
			rect2.y = y + h -2;
			rect2.w = w;
			rect2.h = 2;			
			// The separators keep the normal text color in every state.
			rect2.color = foreColor;
			controller.graphic.refillRect(destId,rect2);


			RectParam rect5 = new RectParam();
			rect5.x = 524;
			rect5.y = y;
			rect5.w = 2;
			// Stops 2 px short of the bottom so it ends at the row's bottom line.
			rect5.h = h-2;			
			rect5.color = foreColor;
			controller.graphic.refillRect(destId,rect5);


		}
	}
}
