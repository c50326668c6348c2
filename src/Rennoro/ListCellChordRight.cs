/*
 * Draws one row of a cursor list. The item string is formatted as a chord and written left-aligned
 * on a filled row. A selected row gets a yellow background and black text. A pointed row also gets
 * a small square marker after the text area.
 */
namespace Rennoro
{
    class ListCellChordRight : GUI.GUICursorListCell
    {
        uint backColor;
        uint foreColor;
        uint backColor_select;
        uint foreColor_select;

        public ListCellChordRight(GUI.GUIController gCrtl)
            : base(gCrtl)
        {
            backColor = GUI.GraphicLib.RGB(255, 255, 255);
            foreColor = GUI.GraphicLib.RGB(27, 24, 55);
            backColor_select = GUI.GraphicLib.RGB(255, 255, 0);
            foreColor_select = GUI.GraphicLib.RGB(0, 0, 0);
        }


        public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed)
        {
            GUI.TextParam param;
            param.font = new GUI.GL_Font("TitilliumMaps26L-750wt", 24);
            param.txtCol = foreColor;
            param.x = 10;
            // Centres the text vertically in the row. The text may use at most 70% of the row
            // width, so w = 200 gives wMax = 140.
            param.y = y + (h - param.font.height) / 2;
            param.wMax = (int)(w * 0.7);
            param.txt = ExtractInterface.FormatChord((string)item, 0, !(Setup.internChordMode == 0));
            param.align = 0;
            param.bkgCol = backColor;

            GUI.RectParam rp;
            rp.x = 0;
            rp.y = y;
            rp.w = w;
            rp.h = h;
            rp.color = backColor;            

            if (selected)
            {
                param.bkgCol = backColor_select;
                param.txtCol = foreColor_select;
                rp.color = backColor_select;
            }
            
            controller.graphic.drawTextRefillRect(destId, param, rp);

            // The marker is a 10 by 10 square placed at x = wMax, right after the text area, and
            // centred in the row: h = 40 puts it at y + 15.
            if (pointed)
            {
                GUI.RectParam p;
                p.x = param.wMax;
                p.y = y + (h - 10) / 2;
                p.w = 10;
                p.h = 10;
                p.color = foreColor;

                if (selected)
                {
                    p.color = foreColor_select;
                }

                controller.graphic.refillRect(destId, p);

            }
        }
    }
}
