/*
 * Draws one marker row in a cursor list: the marker name on the left and its bar number further
 * right. Selected rows are recolored, and pointed rows are marked by a small image after the name.
 */
using System;
using GUI;

namespace Rennoro
{
    class ListCellMarker :  GUICursorListCell
    {
        private uint backColor = 13036799;
        private uint foreColor = 1775671;
        private uint backColor_select = 16758272;
        private uint foreColor_select = 1775671;

        private GUIPanel curFrame;

        public ListCellMarker(GUIController gCrtl) : base(gCrtl)
        {

            curFrame = new GUIPanel(gCrtl);
            curFrame.init("current_marker.png",1024,500, 1, 10, 10, 0, true, 0);
        }

        public void setTextColor(uint color)
        {
            this.foreColor = color;
            this.foreColor_select = color;
        }

        public override void drawItem(Object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed)
        {
            MARKER_EV marker = (MARKER_EV)item;

            TextParam markerNamePars;
            markerNamePars.font = new GL_Font("TitilliumMaps26L-750wt", 20);
            markerNamePars.txtCol = foreColor;
            markerNamePars.x = GraphicLib.getTextPosByAlign(GraphicLib.TEXT_ALIGN_LEFT, w, 2);
            markerNamePars.y = y + (h - markerNamePars.font.height) / 2;
            // Name text may use 70% of the row width; for w = 300 that is 210 pixels.
            markerNamePars.wMax = (int)((double)w * 0.7);
            markerNamePars.txt = marker.Name;
            markerNamePars.align = GraphicLib.TEXT_ALIGN_LEFT;
            markerNamePars.bkgCol = backColor;

            TextParam markerNumPars;
            markerNumPars.font = new GL_Font("TitilliumMaps26L-750wt", 20);
            markerNumPars.txtCol = foreColor;
            // The number starts 130 pixels right of the name's left edge and may use 25% of the
            // width.
            markerNumPars.x = 130 + GraphicLib.getTextPosByAlign(GraphicLib.TEXT_ALIGN_LEFT, w, 2);
            markerNumPars.y = y + (h - markerNumPars.font.height) / 2;
            markerNumPars.wMax = (int)((double)w * 0.25);
            // Bars are shown counting from one, so Bar 0 appears as 1.
            markerNumPars.txt = (marker.Bar + 1).ToString();
            markerNumPars.align = GraphicLib.TEXT_ALIGN_LEFT;
            markerNumPars.bkgCol = backColor;

            RectParam bgPars;
            bgPars.x = 0;
            bgPars.y = y;
            bgPars.w = w;
            bgPars.h = h;
            bgPars.color = backColor;

            if (selected)
            {
                markerNamePars.bkgCol = backColor_select;
                markerNamePars.txtCol = foreColor_select;
                bgPars.color = backColor_select;

                markerNumPars.bkgCol = backColor_select;
                markerNumPars.txtCol = foreColor_select;
            }
            // Only the name call receives the row rectangle; the number is drawn afterwards with
            // plain drawText, so it sits on the already filled row.
            controller.graphic.drawTextRefillRect(destId, markerNamePars, bgPars);
            controller.graphic.drawText(destId, markerNumPars);
            if (pointed)
            {
                PictParam curPic;
                curPic.srcID = (int)curFrame.getID();
                // The marker image sits 5 pixels past the name's maximum width and is centered
                // vertically for a 10-pixel height; with w = 300 it starts at x = 215.
                curPic.x = markerNamePars.wMax + 5;
                curPic.y = y + (h-10)/2;
                curPic.srcFrame = 0;
                controller.graphic.drawPictRect(destId, curPic);
            }
        }
    }
}
