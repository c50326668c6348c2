/*
 * Draws one browser row from a SongInfos item into a destination sprite. drawItem first picks
 * colours and icon strip from the selected and pointed flags. It then draws one name label for
 * non-file entries, or the icon, title and artist for files. The row background goes out with the
 * first label, so anything drawn after it lands on the refilled row.
 */
using GUI;

namespace Rennoro
{
    /// <summary>
    /// Song list row of the browser: files show their format icon, title (65%) and artist (35%);
    /// folders, artists and genres show their name only.
    /// </summary>
    class ListCellSearch : GUICursorListCell
    {
        /// <summary>
        /// Width of one edit-mode button; GUICursorSongList uses it to hit-test the row's end.
        /// </summary>
        public static int IconEditModeW = 20;
        /// <summary>
        /// Static, so every row shares these two strips; only the first constructor call creates
        /// them.
        /// </summary>
        public static GUIPanel iconsDef;
        public static GUIPanel iconsSel;

        int iconW = 32;
        int iconH = 26;
        int fontHeight = 23;
        /// <summary>
        /// Scratch colours, reset at the start of every drawItem call.
        /// </summary>
        uint backColor;
        uint foreColor;
        uint foreColorSel = 0xFFFFFF;
        uint backColorSel = 0x542381;
        uint foreColorDef = 0x1B1835;
        uint backColorDef = 0x61C6ED;

        public ListCellSearch(GUIController gCrtl)
            : base(gCrtl)
        {
            // Icon strips (one frame per SongInfos.format, 9 frames), loaded once off-screen as
            // image sources.
            if (iconsDef == null)
            {
                iconsDef = new GUIPanel(controller);
                iconsDef.init("library_icon_def_?.png", 1100, 50, 0, iconW, iconH, 9, true, 0);
            }
            if (iconsSel == null)
            {
                iconsSel = new GUIPanel(controller);
                iconsSel.init("library_icon_sel_?.png", 1200, 50, 0, iconW, iconH, 9, true, 0);
            }
        }

        public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed)
        {
            // BrowserForm.getSongAtIndex gives null outside its list modes.
            if (!(item is SongInfos))
                return;
            SongInfos infos = (SongInfos)item;
            // Selected rows take their icon from the selected strip, matching the selected
            // background.
            int idIcon = (int)iconsDef.getID();

            foreColor = foreColorDef;
            backColor = backColorDef;
            if (selected)
            {
                backColor = backColorSel;
                foreColor = foreColorSel;
                idIcon = (int)iconsSel.getID();
            }
            // Pointing changes only the text colour, so a row that is both selected and pointed
            // keeps the selected background and icon.
            if (pointed)
            {
                foreColor = 0xFF6C00;
            }

            RectParam rectBkg = new RectParam();
            rectBkg.x = 0; rectBkg.y = y; rectBkg.w = w; rectBkg.h = h; rectBkg.color = backColor;

            // Text starts after an 8 px margin, the 32 px icon and a 10 px gap, at x = 50; for w =
            // 400, titleW = (int)(350 * 0.65) = 227 and the artist gets the remaining 123 px from
            // x = 277.
            int x = 8 + iconW + 10;
            int titleW = (int)((w - x) * 0.65);
            TextParam labTitle = new TextParam();
            labTitle.font = new GL_Font("TitilliumMaps26L-750wt", fontHeight);
            // Centres the font in the row: h = 40 gives y + 8.
            labTitle.y = y + (h - fontHeight) / 2;
            labTitle.align = 0;
            labTitle.txtCol = foreColor;
            labTitle.bkgCol = backColor;

            if (infos.type != EntryType.File)
            {
                // Any type other than Artist or Genre shows titolo; a null name is drawn as an
                // empty string.
                string name = infos.titolo;
                if (infos.type == EntryType.Artist)
                    name = infos.interprete;
                else if (infos.type == EntryType.Genre)
                    name = infos.genere;
                labTitle.x = GraphicLib.getTextPosByAlign(0, w - x, x);
                labTitle.wMax = w - x;
                labTitle.txt = name ?? "";
                controller.graphic.drawTextRefillRect(destId, labTitle, rectBkg);
                return;
            }

            PictParam icon = new PictParam();
            icon.srcID = idIcon;
            icon.srcFrame = infos.format;
            icon.x = 8;
            icon.y = y + (h - iconH) / 2;

            labTitle.x = GraphicLib.getTextPosByAlign(0, titleW, x);
            labTitle.wMax = titleW;
            labTitle.txt = infos.titolo ?? "";
            // One call carries the whole-row rectangle, the title and the icon, whose frame is the
            // entry's format.
            controller.graphic.drawTextRefillRect(destId, labTitle, rectBkg, icon);

            TextParam labArtist = new TextParam();
            labArtist.font = new GL_Font("TitilliumMaps26L-250wt", fontHeight);
            labArtist.x = GraphicLib.getTextPosByAlign(0, w - x - titleW, x + titleW);
            // Centred by its own font height, which equals the title's.
            labArtist.y = y + (h - labArtist.font.height) / 2;
            labArtist.wMax = w - x - titleW;
            labArtist.txt = infos.interprete ?? "";
            labArtist.align = 0;
            labArtist.txtCol = foreColor;
            labArtist.bkgCol = backColor;
            controller.graphic.drawText(destId, labArtist);
        }
    }
}
