/*
 * Draws combobox rows that can carry a group header. Each item is a GroupedListCellItem whose
 * string content is drawn along the bottom of the row. When the item has a header, a dark band
 * with the upper-cased header text is painted over the top half of the row. Selection changes only
 * the row background.
 */
using System;
using GUI;
using Rennoro;
namespace Rennoro {
    public class GroupedListCellItem {
        /// <summary>
        /// Null means no header band is drawn for this row.
        /// </summary>
        public string header=null;
        /// <summary>
        /// Must hold a string, because drawItem casts it to string.
        /// </summary>
        public object content;
        public GroupedListCellItem() { }
    }

    /// <summary>
    /// Helper class to draw custom combobox items
    /// </summary>
    class ComboboxGroupedListCell : GUICursorListCell {

        protected uint foreColor;
        protected uint backColor;
        protected uint foreColorSel;
        protected uint backColorSel;

        public ComboboxGroupedListCell(GUIController gCrtl)
            : base(gCrtl) {
            this.foreColor = GraphicLib.RGB(0x1b, 0x18, 0x36);
            this.backColor = GraphicLib.RGB(198, 236, 255);
            this.foreColorSel = GraphicLib.RGB(255, 255, 255);
            this.backColorSel = GraphicLib.RGB(255, 182, 0);
        }

        /// <summary>
        /// The content text and its full-row background are drawn first, and the header band is
        /// drawn second. The band therefore overwrites the top half of the row.
        /// </summary>
        public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed) {
            GroupedListCellItem gitem = ((GroupedListCellItem)item);
            string header = gitem.header;
            
            string param =(string) gitem.content;
            TextParam txtParam;
            txtParam = new TextParam();
            txtParam.font = new GL_Font("TitilliumMaps26L-750wt", 20);
            txtParam.x = GraphicLib.getTextPosByAlign(0, w, 5);
            // The text is bottom-aligned rather than centred, which leaves the top of the row free
            // for the header. For example, with h=60 and a font height of 20 the text starts at
            // y+40.
            txtParam.y = y + (h - txtParam.font.height)  ;
            txtParam.wMax = w - 5;
            txtParam.txt = param;
            txtParam.align = 0;
            txtParam.txtCol = this.foreColor;
            txtParam.bkgCol = this.backColor;
            // Only the background switches to the selected colour; the text keeps foreColor.
            if (selected) {
                txtParam.txtCol = this.foreColor;
                txtParam.bkgCol = this.backColorSel;
            }

            RectParam rectParam=new RectParam();
            rectParam.x = 0;
            rectParam.y = y;
            rectParam.w = w;
            rectParam.h = h;
            rectParam.color = this.backColor;
            if (selected) {
                rectParam.color = this.backColorSel;
            }

            this.controller.graphic.drawTextRefillRect(destId, txtParam, rectParam);
            if (header != null) {
                TextParam headerParam;
                headerParam = new TextParam();
                headerParam.font = new GL_Font("TitilliumMaps26L-750wt", 22);
                headerParam.x = GraphicLib.getTextPosByAlign(0, w,0);
                headerParam.y = y;
                headerParam.wMax = w - 5;
                // The two leading spaces act as a left indent for the header text.
                headerParam.txt = "  "+header.ToUpper();
                headerParam.align = 0;
                headerParam.txtCol = GraphicLib.RGB(255, 255, 255);
                headerParam.bkgCol = this.foreColor;

                RectParam headerrectParam = new RectParam();
                headerrectParam.x = 0;
                headerrectParam.y = y;
                headerrectParam.w = w;
                // The band is half the row height, so h=60 gives a 30 px header at the top of the
                // row.
                headerrectParam.h = h/2;
                headerrectParam.color =this.foreColor;

                this.controller.graphic.drawTextRefillRect(destId, headerParam, headerrectParam);
            }




        }

    }
}
