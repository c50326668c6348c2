/*
 * Draws one combobox row whose item is a boxed colour value. It fills the whole row with white, or
 * with the highlight colour when the row is selected, and then paints an inset swatch in the
 * item's own colour. Both rectangles go into the surface given by destId.
 */
using GUI;
using Rennoro;
namespace Rennoro {
    /// <summary>
    /// Helper class to draw custom combobox items
    /// </summary>
    class ComboboxColorListCell : GUICursorListCell {

        protected uint backColor;
        protected uint backColorSel;

        public ComboboxColorListCell(GUIController gCrtl)
            : base(gCrtl) {
			
            this.backColor = GraphicLib.RGB(255, 255, 255);
            this.backColorSel = GraphicLib.RGB(6, 178, 227);
        }

        public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed) {
			// The item must be a boxed uint; unboxing any other type throws InvalidCastException.
			uint color = (uint)item;

            
       
            RectParam rectParam=new RectParam();
			rectParam.x = 0;
			rectParam.y = y;
			rectParam.w = w;
			rectParam.h = h;
			rectParam.color = this.backColor;
            if (selected) {
                rectParam.color = this.backColorSel;
            }

			this.controller.graphic.refillRect(destId, rectParam);
            // The swatch is inset 5 px on every side. For example, with w=200 and h=40 the swatch
            // sits at x 5, y+5 and measures 190×30.
            int border = 5;

            RectParam colorRectParam = new RectParam();
            colorRectParam.x = border;
            colorRectParam.y = y + border;
            colorRectParam.w = w - 2*border;
            colorRectParam.h = h - 2*border;
            colorRectParam.color = color;
            this.controller.graphic.refillRect(destId, colorRectParam);
        }

    }
}
