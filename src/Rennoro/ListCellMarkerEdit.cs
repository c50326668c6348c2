/*
 * Draws one row of a marker list: the marker name on the left and its bar number on the right,
 * over a full-row background, then a 2-pixel bottom line and a vertical divider. Colors come from
 * three fixed pairs set in the constructor. drawItem casts each item to MARKER_EV, so the list
 * must supply items of that type.
 */
using GUI;

namespace Rennoro
{
    class ListCellMarkerEdit : GUICursorListCell
    {
        /// <summary>
        /// Normal rows: light gray fill with dark text.
        /// </summary>
        uint backColor;
        uint foreColor;

        /// <summary>
        /// Selected rows: green fill with white text.
        /// </summary>
        uint backColor_select;
        uint foreColor_select;

        /// <summary>
        /// Pointed rows keep the normal fill and switch the text to green.
        /// </summary>
        uint backColor_pointed;
        uint foreColor_pointed;

        public ListCellMarkerEdit(GUIController gCrtl) : base(gCrtl)
        {
            this.backColor = GraphicLib.RGB(217, 218, 219);
            this.foreColor = GraphicLib.RGB(27, 24, 54);

            this.backColor_select = GraphicLib.RGB(0, 154, 0);
            this.foreColor_select = GraphicLib.RGB(255, 255, 255);

            this.backColor_pointed = GraphicLib.RGB(217, 218, 219);
            this.foreColor_pointed = GraphicLib.RGB(0, 154, 0);
        }

        public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed)
        {
            MARKER_EV mev = (MARKER_EV)item;

            TextParam tp = new TextParam();
            tp.font = new GL_Font("TitilliumMaps26L-750wt", 38);
            tp.txtCol = this.foreColor;
            tp.x = 20;
            // Centers the text vertically in the row; e.g. h 60 with a font height of 40 gives y +
            // 10.
            tp.y = y + (h - tp.font.height) / 2;
            // The name may use 70% of the row width; the bar number starts at x 600 with 155
            // pixels, right of the divider at x 524.
            tp.wMax = (int)(w * 0.7);
            tp.txt = mev.Name;
            tp.align = 0;
            tp.bkgCol = this.backColor;

            TextParam tp2 = new TextParam();
            tp2.font = new GL_Font("Trebuchet MS", 30);
            tp2.txtCol = this.foreColor;
            tp2.x = 600;
            tp2.y = y + (h - tp2.font.height) / 2;
            tp2.wMax = 175 - 20;
            // Bar is shown plus one, so a stored 0 appears as "1".
            tp2.txt = (mev.Bar + 1).ToString();
            tp2.align = 6;
            tp2.bkgCol = this.backColor;

            RectParam rp = new RectParam();
            rp.x = 0;
            rp.y = y;
            rp.w = w;
            rp.h = h;
            rp.color = this.backColor;


            if (pointed)
            {
                tp.bkgCol = this.backColor_pointed;
                tp.txtCol = foreColor_pointed;

                rp.color = this.backColor_pointed;

                tp2.bkgCol = this.backColor_pointed;
                tp2.txtCol = foreColor_pointed;
            }

            // Checked after pointed, so a row that is both pointed and selected gets the selected
            // colors.
            if (selected)
            {
                tp.bkgCol = this.backColor_select;
                tp.txtCol = foreColor_select;

                rp.color = this.backColor_select;

                tp2.bkgCol = this.backColor_select;
                tp2.txtCol = foreColor_select;
            }

            this.controller.graphic.drawTextRefillRect(destId, tp, rp);
            this.controller.graphic.drawText(destId, tp2);

            // rp is reused for a 2-pixel line along the row's bottom edge and then for the
            // divider, whose height h-2 stops it above that line; both keep the normal text color
            // in every state.
            rp.x = 0;
            rp.y = y + h - 2;
            rp.w = w;
            rp.h = 2;
            rp.color = this.foreColor;
            this.controller.graphic.refillRect(destId, rp);
            rp.x = 524;
            rp.y = y;
            rp.h = h-2;
            rp.w = 2;
            rp.color = this.foreColor;
            this.controller.graphic.refillRect(destId, rp);
        }
    }
}
