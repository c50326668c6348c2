/*
 * Draws one line of help text per list row in black on a pale background, centred vertically and
 * indented 15 px. The selected colours equal the normal ones, so a selected row looks the same as
 * any other.
 */
using GUI;
using Rennoro;
namespace Rennoro {
    /// <summary>
    /// The item passed to drawItem must be a string, since it is cast directly.
    /// </summary>
    class HelpSimpleListCell : GUICursorListCell {

        protected uint foreColor;
        protected uint backColor;
        protected uint foreColorSel;
        protected uint backColorSel;

        public HelpSimpleListCell(GUIController gCrtl)
            : base(gCrtl) {
            this.foreColor = GraphicLib.RGB(0, 0, 0);
            this.backColor = GraphicLib.RGB(255, 241, 204);
            this.foreColorSel = GraphicLib.RGB(0, 0, 0);
            // These match foreColor and backColor, so selection produces no visible change.
            this.backColorSel = GraphicLib.RGB(255, 241, 204);
        }

        public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed) {
            string param = (string)item;
            TextParam txtParam;
            txtParam = new TextParam();
            txtParam.font = new GL_Font("TitilliumMaps26L-250wt", 26);
            // The left inset is 15 px, wider than the 5 px used by the combobox cells.
            txtParam.x = GraphicLib.getTextPosByAlign(0, w, 15);
            txtParam.y = y + (h - txtParam.font.height) / 2;
            txtParam.wMax = w - 5;
            txtParam.txt = param;
            txtParam.align = 0;
            txtParam.txtCol = this.foreColor;
            txtParam.bkgCol = this.backColor;
            if (selected) {
                txtParam.txtCol = this.foreColorSel;
                txtParam.bkgCol = this.backColorSel;
            }

            RectParam rectParam = new RectParam();
            rectParam.x = 0;
            rectParam.y = y;
            rectParam.w = w;
            rectParam.h = h;
            rectParam.color = this.backColor;
            if (selected) {
                rectParam.color = this.backColorSel;
            }
            this.controller.graphic.drawTextRefillRect(destId, txtParam, rectParam);
        }

    }



}
