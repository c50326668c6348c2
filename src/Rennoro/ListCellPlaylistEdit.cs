/*
 * Renders one playlist row: a three-digit track number, a status icon frame, the title and the
 * artist, with colours chosen from the selection and pointer flags. The two icon strips are static
 * and shared by all cells. Each strip is taken from the search cell when that class already holds
 * it, otherwise it is loaded here once.
 */
using System;
using GUI;

namespace Rennoro
{
    class ListCellPlaylistEdit : GUICursorListCell
    {
        public static int IconEditModeW = 20;
        /// <summary>
        /// Static, so it is assigned by the first constructor that finds it null and is never
        /// replaced afterwards.
        /// </summary>
        static GUIPanel iconsDef;
        static GUIPanel iconsSel;

        int iconW;
        int iconH;
        int fontHeight = 23;
        uint backColor;
        uint foreColor;
        uint foreColorSel = 0xFFFFFF;
        uint backColorSel = 0x542381;
        uint foreColorDef = 0x1B1835;
        uint backColorDef = 0x61C6ED;

        // ******************************************************+
        // ********** F U N Z I O N I   P U B L I C *************+
        // ******************************************************+

        public ListCellPlaylistEdit(GUIController gCrtl)
            : base(gCrtl)
        {
            foreColor = foreColorDef;
            backColor = backColorDef;

            iconW = 32;
            iconH = 26;
            int frames = 9;
            // The search cell's strip is reused if present; otherwise a new 9-frame strip of 32x26
            // images is loaded. The selected strip below follows the same rule.
            if (iconsDef == null) {
                if (ListCellSearch.iconsDef == null) {
                    iconsDef = new GUIPanel(controller);
                    iconsDef.init("library_icon_def_?.png", 1100, 50, 0, iconW, iconH, frames, true, 0);
                } else { iconsDef = ListCellSearch.iconsDef; }
            }
            if (iconsSel == null) {
                if (ListCellSearch.iconsSel == null) {
                    iconsSel = new GUIPanel(controller);
                    iconsSel.init("library_icon_sel_?.png", 1200, 50, 0, iconW, iconH, frames, true, 0);
                } else { iconsSel = ListCellSearch.iconsSel; }
            }
        }

        // METODO DI CLASSE
        public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed)
        {
            // The item must be a SongInfos, and the cast throws for anything else; only File
            // entries are drawn, so other types leave the row undrawn.
            SongInfos infos = (SongInfos)item;
            int stato = 0;
            int idIconaW = (int)iconsDef.getID();

            // Colours are reset on every call because they are instance fields, and a previous row
            // may have left the selected colours in them.
            foreColor = foreColorDef;
            backColor = backColorDef;
            int preMarginX = 0;

            PictParam instancePanel;
            instancePanel = new PictParam();
            TextParam labIndex; labIndex = new TextParam();
            TextParam labTitle; labTitle = new TextParam();
            TextParam labArtist; labArtist = new TextParam();

            // TRACK TAG
            if (infos.type == EntryType.File) {

                int indexW = 74;
                // Example: w = 600 gives artistW = 600-74-5-32-18 = 471, titleW = (int)306.15 =
                // 306 and groupW = (int)164.85 = 164.
                int artistW = w - indexW - 5 - iconW - 18;
                int titleW = (int)(artistW * 0.65);
                int groupW = (int)(artistW * 0.35);

                idIconaW = (int)iconsDef.getID();
                if (selected == true) {
                    backColor = backColorSel;
                    foreColor = foreColorSel;
                    idIconaW = (int)iconsSel.getID();
                }
                // Pointed changes only the text colour, so a selected and pointed row keeps the
                // selected background.
                if (pointed == true) {
                    foreColor = 0xFF6C00;
                }
                // The song format picks the icon frame. A file missing on disk overrides it with
                // frame 9 and an error text colour, regardless of selection.
                stato = (int)infos.format;
                if (!System.IO.File.Exists(infos.path)) {
                    stato = 9; foreColor = 0xFF0000;
                }

                // INDEX
                labIndex.font = new GL_Font("TitilliumMaps26L-750wt", fontHeight);
                // The number is 1-based and zero-padded, e.g. index 4 shows "005".
                labIndex.x = GraphicLib.getTextPosByAlign(6, indexW, preMarginX);
                labIndex.y = y + (h - fontHeight) / 2;
                labIndex.wMax = indexW;
                labIndex.txt = String.Format("{0:000}", (index + 1));
                labIndex.align = 6;
                labIndex.txtCol = foreColor;
                labIndex.bkgCol = backColor;
                preMarginX += indexW + 5;

                // icona di stato
                instancePanel.srcID = idIconaW;
                instancePanel.srcFrame = stato;
                instancePanel.x = preMarginX;
                instancePanel.y = y + (h - iconH) / 2;

                // Rettangolo background
                RectParam rectBkg;
                rectBkg = new RectParam(); rectBkg.x = 0; rectBkg.y = y; rectBkg.w = w; rectBkg.h = h; rectBkg.color = backColor;

                // One call fills the row background and draws the index and icon; title and artist
                // are drawn on top afterwards.
                controller.graphic.drawTextRefillRect(destId, labIndex, rectBkg, instancePanel);

                // Moves past the icon plus an 18 px gap, the same 18 subtracted when artistW was
                // computed.
                preMarginX += iconW + 18;
                // TITLE
                labTitle.font = new GL_Font("TitilliumMaps26L-750wt", fontHeight);
                labTitle.x = GraphicLib.getTextPosByAlign(0, titleW, preMarginX);
                labTitle.y = y + (h - fontHeight) / 2;
                labTitle.wMax = titleW;
                labTitle.txt = "";
                if (infos.titolo != null)
                    labTitle.txt = infos.titolo;
                labTitle.align = 0;
                labTitle.txtCol = foreColor;
                labTitle.bkgCol = backColor;
                controller.graphic.drawText(destId, labTitle);
                preMarginX += titleW;
                // ARTIST
                labArtist.font = new GL_Font("TitilliumMaps26L-250wt", fontHeight);
                labArtist.x = GraphicLib.getTextPosByAlign(0, groupW, preMarginX);
                // The artist uses a lighter weight and is centred on the font's own height rather
                // than fontHeight; a null artist shows a placeholder, while a null title draws
                // empty.
                labArtist.y = y + (h - labArtist.font.height) / 2;
                labArtist.wMax = groupW;
                labArtist.txt = "<no artist>";
                if (infos.interprete != null)
                    labArtist.txt = infos.interprete;
                labArtist.align = 0;
                labArtist.txtCol = foreColor;
                labArtist.bkgCol = backColor;
                controller.graphic.drawText(destId, labArtist);
            } 
        }

    }
}
