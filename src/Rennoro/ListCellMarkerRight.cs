/*
 * Draws one MARKER_EV row of a cursor list: the marker name over a full-width filled rectangle,
 * using a second color pair when the row is selected. A pointed row also gets a small square to
 * the right of the text.
 */
using GUI;

namespace Rennoro
{
    class ListCellMarkerRight : GUI.GUICursorListCell
    {
        private uint backColor;
        private uint foreColor;

        private uint backColor_select;
        private uint foreColor_select;

        public ListCellMarkerRight(GUIController gCrtl) : base(gCrtl)
        {
            backColor = GraphicLib.RGB(255, 255, 255);
            foreColor = GraphicLib.RGB(27, 24, 55);

            backColor_select = GraphicLib.RGB(6, 210, 227);
            foreColor_select = GraphicLib.RGB(255, 255, 255);
        }

        override public void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed)
        {
            // item must be a MARKER_EV; any other type makes the cast throw.
            MARKER_EV mark = (MARKER_EV)item;

            TextParam textPar = new TextParam();
            textPar.font = new GL_Font("TitilliumMaps26L-750wt", 24);
            textPar.txtCol = foreColor;
            textPar.x = 10;
            // Centres the text vertically in the row: with h = 40 and a font height of 24, the
            // text starts at y + 8.
            textPar.y = y + (h - textPar.font.height) / 2;
            // The text may use 70% of the row width, which also places the pointer square: w = 300
            // gives wMax = 210.
            textPar.wMax = (int)(w * 0.7);
            textPar.txt = mark.Name;
            textPar.align = 0;
            textPar.bkgCol = backColor;

            RectParam rectPar = new RectParam();
            rectPar.x = 0;
            rectPar.y = y;
            rectPar.w = w;
            rectPar.h = h;
            rectPar.color = backColor;

            if (selected)
            {
                textPar.bkgCol = backColor_select;
                textPar.txtCol = foreColor_select;
                rectPar.color = backColor_select;
            }

            // Text and background rectangle are drawn in one call, so the selected colors cover
            // the whole row.
            controller.graphic.drawTextRefillRect(destId, textPar, rectPar);


            if (pointed)
            {
                RectParam rectParP = new RectParam();
                rectParP.x = textPar.wMax;
                // A 10 by 10 square centred in the row: with h = 40 it starts at y + 15, just past
                // the text area.
                rectParP.y = y + (h - 10) / 2;
                rectParP.w = 10;
                rectParP.h = 10;
                rectParP.color = foreColor;
                if (selected)
                {
                    rectParP.color = foreColor_select;
                }

                controller.graphic.refillRect(destId, rectParP);
            }

        }
    }
}
