/*
 * Draws a plain text combobox row: one string centred vertically on a white background, or white
 * text on the highlight colour when selected. When the translate flag is set, the string goes
 * through Program.translate before it is drawn, so the same item list can show translated labels.
 */
using GUI;
using Rennoro;
namespace Rennoro {
    /// <summary>
    /// Helper class to draw custom combobox items
    /// </summary>
    class ComboboxSimpleListCell : GUICursorListCell {

        protected uint foreColor;
        protected uint backColor;
        protected uint foreColorSel;
        protected uint backColorSel;
        /// <summary>
        /// When true, each item string is passed through Program.translate before drawing.
        /// </summary>
        public bool translate;

        public ComboboxSimpleListCell(GUIController gCrtl, bool t)
            : base(gCrtl) {
			
            this.foreColor = GraphicLib.RGB(0, 0, 0);
            this.backColor = GraphicLib.RGB(255, 255, 255);
            this.foreColorSel = GraphicLib.RGB(255, 255, 255);
            this.backColorSel = GraphicLib.RGB(6, 178, 227);

            this.translate = t;
        }

        public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed) {
			string param =(string)item;
			
			TextParam txtParam;
			txtParam = new TextParam();

			txtParam.font = new GL_Font("TitilliumMaps26L-750wt", 20);
			txtParam.x = GraphicLib.getTextPosByAlign(0, w, 5);
			// This centres the text vertically. For example, with h=40 and a font height of 20 the
			// text starts at y+10.
			txtParam.y = y + (h - txtParam.font.height) / 2;
			txtParam.wMax = w - 5;
            if (translate) {
                txtParam.txt=Program.translate(param);
            } else {
                txtParam.txt = param;
            }
			
			txtParam.align = 0;
			txtParam.txtCol = this.foreColor;
			txtParam.bkgCol = this.backColor;
            // Selection swaps both the text colour and the background colour, and the row
            // rectangle below follows the same background.
            if (selected) {
                txtParam.txtCol = this.foreColorSel;
                txtParam.bkgCol = this.backColorSel;
            }

            RectParam rectParam=new RectParam();
            rectParam.x = 0;
            rectParam.y = y;
            rectParam.w = w;
            rectParam.h = h;
            rectParam.color = this.backColor;
            if (selected) {
                rectParam.color =this.backColorSel;
            }

            this.controller.graphic.drawTextRefillRect(destId, txtParam,rectParam);
        }

    }
}
