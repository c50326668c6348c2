/*
 * Draws one row of a cursor list for an ItemGroup, with the group name in the left 80% of the row
 * and its song count in the right 20%. drawItem picks the colours on each call and fills the whole
 * row with the background while drawing the name. It then draws the count over that fill.
 */
namespace Rennoro
{
    class ListCellGroup : GUI.GUICursorListCell
    {
        private uint backColor;
        private uint foreColor;
        private int fontHeight = 24;
        private int x_spacing = 5;
        //Seleziona
        private uint foreColorSel = 0xFFFFFF;
        private uint backColorSel = 0x542381;
        //Deseleziona
        private uint foreColorDef = 0x1B1835;
        private uint backColorDef = 0x61C6ED;
        public ListCellGroup(GUI.GUIController gCrtl)
            : base(gCrtl)
        {
            foreColor = foreColorDef;
            backColor = backColorDef;
        }
        public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed)
        {
            ItemGroup itemInfo = (ItemGroup)item;

            // Colours are reset from the defaults on every call, so a selected row's colours never
            // carry over to the next row drawn; pointed changes only the text colour, on top of
            // either scheme.
            foreColor = foreColorDef;
            backColor = backColorDef;

            if (selected)
            {
                backColor = backColorSel;
                foreColor = foreColorSel;
            }

            if (pointed)
            {
                foreColor = 0xFF6C00;
            }

            GUI.TextParam lbTxt = new GUI.TextParam();
            // Casts truncate: w 333 gives 266 and 66, which can leave one pixel unused.
            int wEtich = (int)(w * 0.8);
            int wNum = (int)(w* 0.2);

            lbTxt.font = new GUI.GL_Font("TitilliumMaps26L-750wt", fontHeight);
            lbTxt.x = GUI.GraphicLib.getTextPosByAlign(0, wEtich, x_spacing);
            // Centres the text vertically: h 40 with a font height of 24 puts it at y + 8.
            lbTxt.y = y + (h - lbTxt.font.height) / 2 ;
            lbTxt.wMax = wEtich - x_spacing;
            lbTxt.txt = itemInfo.name;
            lbTxt.align = 0;
            lbTxt.txtCol = foreColor;
            lbTxt.bkgCol = backColor;

            GUI.RectParam rectTxt = new GUI.RectParam();
            rectTxt.x = 0;
            rectTxt.y = y;
            rectTxt.w = w;
            rectTxt.h = h;
            rectTxt.color = backColor;

            controller.graphic.drawTextRefillRect(destId, lbTxt, rectTxt);

            lbTxt.font = new GUI.GL_Font("TitilliumMaps26L-250wt", fontHeight);
            lbTxt.x = GUI.GraphicLib.getTextPosByAlign(0, wNum, wEtich);
            lbTxt.y = y + (h - lbTxt.font.height) / 2 ;
            lbTxt.txt = string.Format("{0} songs", itemInfo.count);
            lbTxt.align = 0;
            lbTxt.wMax = wNum;
            lbTxt.txtCol = foreColor;
            lbTxt.bkgCol = backColor;

            controller.graphic.drawText(destId, lbTxt);
        }
    }
}
