/*
 * Draws one chord cell of a list in a single drawTextRefillRect call: a background rectangle, a
 * frame of the shared text panel image and the chord text over it. Normal and highlighted cells
 * differ in colors, panel frame (0 or 1) and font size (23 or 28). Setup.internChordMode 0 shows
 * itaText, and any other value shows normalizedText.
 */
namespace Rennoro
{
    class ListCellChordsText : GUI.GUIListCellChords
    {
        private GUI.GUIPanel bkgPanelText;
   
        private uint backColorHl, foreColorHl; 
        private uint backColor, foreColor, backColorText,backColorTextHl;
        /// <summary>
        /// Gap in pixels left between the text panel and the bottom of the cell.
        /// </summary>
        private int hBorder = 15;
        public ListCellChordsText(GUI.GUIController gCrtl, GUI.GUIPanel textPanel) : base(gCrtl)
        {
            
            backColor = 0xD9DADC;
            backColorHl = 0x60C6ED;
            foreColor = 0x005CC3;
            foreColorHl = 0xffffff;
            backColorText = 0xffffff;
            backColorTextHl = 0x762B86;
            bkgPanelText = textPanel;
        }
        private void drawItem(object item, int pos, int w, int h, uint destId, int index, bool highlight)
        {
            // item must be a ChordParser.ChordStruct; any other value makes the cast throw.
            ChordParser.ChordStruct s =  (ChordParser.ChordStruct)item;
            GUI.RectParam rect = new GUI.RectParam();
            rect.x = pos;
            rect.y = 0;
            rect.w = w;
            rect.h = h;
            rect.color = highlight ? backColorHl : backColor;

            GUI.PictParam pict = new GUI.PictParam();
            pict.srcID = (int)bkgPanelText.getID();
            // Centers the panel image horizontally and places it hBorder pixels above the cell
            // bottom: with w 120, h 100 and an 80 by 40 panel, it lands at pos + 20 and y 45.
            pict.x = pos + (w - bkgPanelText.getCurW()) / 2;
            pict.y = (h  - bkgPanelText.getCurH()) - hBorder;
            pict.srcFrame = highlight ? 1 : 0;

            int fontSize = highlight ? 28 : 23;
            // Centers the text line vertically in the panel: a 40-pixel panel and font size 28
            // give pict.y + 6.
            int lineY = pict.y + (bkgPanelText.getCurH() - fontSize) / 2;
            GUI.TextParam txt = new GUI.TextParam();
            txt.font = new GUI.GL_Font("TitilliumMaps26L-750wt", fontSize);
            txt.x = pos + GUI.GraphicLib.getTextPosByAlign(6, w, 0);
            txt.y = lineY;
            txt.wMax = bkgPanelText.getCurW();
            txt.txt = Setup.internChordMode == 0 ? s.itaText : s.normalizedText;
            txt.align = 6;
            txt.txtCol = highlight ? foreColorHl : foreColor;
            txt.bkgCol = highlight ? backColorTextHl : backColorText;

            // fill bottom
            controller.graphic.drawTextRefillRect(destId, txt, rect, pict);
        }

        public override void drawItem(object item, int pos, int w, int h, uint destId, int index)
        {
            drawItem(item, pos, w, h, destId, index, false);
        }
        public override void highlightItem(object item, int pos, int w, int h, uint destId, int index)
        {
            drawItem(item, pos, w, h, destId, index, true);
        }
    }
}
