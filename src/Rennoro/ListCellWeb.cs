/*
 * Draws one row of the web search result list from a SongInfos item, and the layout depends on the
 * entry type. File rows show a format icon, a downloaded marker, the title, and an artist or genre
 * column. Artist and genre rows show an icon, their name and their path. The four icon panels are
 * static and are fetched from Program only while null, so all cells share them. type decides the
 * second column of file rows: it is read from Setup.artistGenre at construction and flipped by
 * switchColumnView, which writes the new choice back to Setup.
 */
using GUI;

namespace Rennoro {
    internal class ListCellWeb : GUI.GUICursorListCell {
        public static int IconEditModeW = 20;

        /// <summary>
        /// Shared by all cells; each panel is loaded only while still null, so later instances
        /// reuse the first set.
        /// </summary>
        public static GUIPanel iconsDef;
        public static GUIPanel iconsSearch;
        public static GUIPanel iconsSel;
        public static GUIPanel iconsCheck;
        private int iconW;
        private int iconH;
        /// <summary>
        /// Colours for the row being drawn; drawItem resets them to the defaults at the start of
        /// every call.
        /// </summary>
        private uint backColor;
        private uint backColor2;
        private uint foreColor;

        /// <summary>
        /// Text height in pixels; it is also used to centre text vertically in the row.
        /// </summary>
        private int fontHeight = 23;
        private uint foreColorSel = 0x111111;
        private uint backColorSel = 0xffe100;
        private uint foreColorDef = 0x111111;
        private uint backColorDef = 0xffffff;
        private uint backColorSel2 = 0xe46900;
        private uint backColorDef2 = 0xd2d2d2;

        public ListCellWeb(GUI.GUIController gCrtl)
            : base(gCrtl) {
                foreColor = foreColorDef;
                backColor = backColorDef;
                backColor2 = backColorDef2;
                iconW = 32;
                iconH = 26;

                if(iconsDef == null)
                    iconsDef = Program.getIconDef();

                if(iconsSel == null)
                    iconsSel = Program.getIconSel();

                if(iconsSearch == null)
                    iconsSearch = Program.getIconSearch();
                if(iconsCheck == null)
                    iconsCheck = Program.getIconCheck();
                // Setup.artistGenre 0 selects the artist column, and any other value selects the
                // genre column.
                if(Setup.artistGenre == 0)
                    type = MideRioMetaTypeEnum.ARTIST;
                else
                    type = MideRioMetaTypeEnum.GENRE;
        }

        private MideRioMetaTypeEnum type;
        /// <summary>
        /// Toggles the second column of file rows and stores the choice in Setup.artistGenre; the
        /// returned label names the view just left, which is where the next call goes.
        /// </summary>
        public string switchColumnView() {
            if(type == MideRioMetaTypeEnum.ARTIST) {
                type = MideRioMetaTypeEnum.GENRE;
                Setup.artistGenre = 1;
                return "Artist";
            }
            type = MideRioMetaTypeEnum.ARTIST;
            Setup.artistGenre = 0;
            return "Genre";
        }


        private enum MideRioMetaTypeEnum {
            GENRE = 1,
            ARTIST = 2,
            AUTHOR = 3,
            LENGTH = 4,
            USER_BPM = 5,
            MARKER = 6,
        }

        public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed) {
            // The item is cast without a check, so the list must hold only SongInfos.
            SongInfos song = (SongInfos) item;

            int frame =0;
            int pictId = (int)iconsDef.getID();
            int width = 0;
            int width2 = 0;
            int f;
            f = 50;
            GUI.PictParam p;
            GUI.TextParam pr;
            GUI.RectParam r;
            GUI.TextParam prd;
            GUI.PictParam p2;
            GUI.RectParam r2;


            // The colour fields are shared across rows and are reset here; without the reset a
            // selected or pointed row's colours would carry into the next row drawn.
            foreColor = foreColorDef;
            backColor = backColorDef;
            backColor2 = backColorDef2;
            if (song.type == EntryType.File) {
                // The icon frame comes from the song's format; when the row is selected and its
                // web field is non-empty, the frame is shifted by 11 and taken from the
                // selected-icon panel.
                frame = song.format;
                pictId = (int)iconsDef.getID();
                if(selected) {
                    backColor = backColorSel;
                    foreColor = foreColorSel;
                    backColor2 = backColorSel2;
                    pictId = (int)iconsSel.getID();
                    if (song.web != "")
                        frame+=11;
                } else {
                    // Pointing changes only the text colour, and only for unselected file rows.
                    if(pointed) {
                        foreColor = 0xff6c00;
                    }
                }
                p = new GUI.PictParam();
                p.srcID = pictId;
                p.srcFrame = frame;
                p.x = 0 + 8;
                // Centres the 26-pixel icon vertically: in a 28-pixel row it sits 1 pixel below
                // the row top.
                p.y = y + (h - iconH) / 2;
                // Title and second column split the width 65/35: for w 657, width is 427 and
                // width2 is 229.
                width = (int)(w * 0.65);
                width2 = (int)(w * 0.35);



                // Left strip, 50 pixels wide, holding the format icon on the secondary background
                // colour.
                r = new GUI.RectParam();
                r.x = 0;
                r.y = y;
                r.w = 50;
                r.h = h;
                r.color = backColor2;
                controller.graphic.drawPictRect(destId, r, p);

                // The next strip, 40 pixels wide at x 50, holds a 13-pixel-high download marker:
                // frame 0 when the song is downloaded, frame 1 when not.
                r = new GUI.RectParam();
                r.x = 50;
                r.y = y;
                r.w = 40;
                r.h = h;
                r.color = backColor;

                p = new GUI.PictParam();
                p.srcID = (int)iconsCheck.getID();
                p.srcFrame = 0;
                p.x = 0 + 60;
                p.y = y + (h - 13) / 2;
                if (!song.download)
                    p.srcFrame = 1;

                controller.graphic.drawPictRect(destId, r, p);



                // The title is placed past the icon width plus 50, with up to width minus 82
                // pixels for its text: 345 for w 657.
                pr = new GUI.TextParam() {
                  font = new GUI.GL_Font("TitilliumMaps26L-750wt", fontHeight),
                  x = GUI.GraphicLib.getTextPosByAlign(0, width, iconW + f),
                  y = y + (h - fontHeight) / 2,
                  wMax = width - iconW - f,
                  txt = song.titolo,
                  align = GraphicLib.TEXT_ALIGN_LEFT,
                  txtCol = foreColor,
                  bkgCol = backColor
                };

                // The rectangle passed with the title spans from x 90, past both left strips, to
                // the end of the row, covering both text columns.
                r = new GUI.RectParam();
                r.x = 50+40;
                r.y = y;
                r.w = w-(50+40);
                r.h = h;
                r.color = backColor;

                controller.graphic.drawTextRefillRect(destId, pr, r);

                prd = new GUI.TextParam() {
                  font = new GUI.GL_Font("TitilliumMaps26L-250wt", fontHeight),
                  x = GUI.GraphicLib.getTextPosByAlign(0, width2, width),
                  y = y + (h - fontHeight)/2,
                  txt = song.interprete,
                  align = 0,
                  wMax = width2,
                  txtCol = foreColor,
                  bkgCol = backColor
                };

                // In artist mode a blank, single-space or null artist shows a translated
                // placeholder; in genre mode the same checks on the genre show an untranslated
                // one.
                if (type == MideRioMetaTypeEnum.ARTIST) {
                  if ((song.interprete != " ") && (song.interprete != "") && (song.interprete != null)) {
                    prd.wMax = width2;
                    prd.txt = song.interprete;
                  } else {
                    prd.wMax = width2;
                    prd.txt = Program.translate("<no artist>");
                  }
                } else {
                  if ((song.genere != " ") && (song.genere != "") && (song.genere != null)) {
                      prd.wMax = width2;
                      prd.txt = song.genere;
                  }else{
                      prd.wMax = width2;
                      prd.txt ="<no genre>";
                  }
                }
                controller.graphic.drawText(destId, prd);
            } else if (song.type == EntryType.Artist) {
                // Artist rows use icon frame 3 (14 when selected with a web field) and an 80/20
                // split: for w 657, 525 and 131 pixels.
                frame=3;
                pictId = (int)iconsDef.getID();

                if(selected) {
                    backColor = backColorSel;
                    foreColor = foreColorSel;
                    backColor2 = backColorSel2;
                    pictId = (int)iconsSel.getID();
                    if (song.web != "")
                        frame+=11;
                }
                p2 = new GUI.PictParam();
                p2.srcID = pictId;
                p2.srcFrame = frame;
                p2.x = 0 + 8;
                p2.y = y + (h - iconH) / 2;
                r2 = new GUI.RectParam();
                r2.x = 0;
                r2.y = y;
                r2.w = 50;
                r2.h = h;
                r2.color = backColor2;
                controller.graphic.drawPictRect(destId, r2, p2);

                width = (int)(w * 0.8);
                int width2Artist = (int)(w * 0.2);

                pr = new GUI.TextParam() {
                  font = new GUI.GL_Font("TitilliumMaps26L-750wt", fontHeight),
                  x = GUI.GraphicLib.getTextPosByAlign(0, width, iconW + f),
                  y = y + (h - fontHeight)/2,
                  wMax = width - iconW - f,
                  align = GraphicLib.TEXT_ALIGN_LEFT,
                  txtCol = foreColor,
                  bkgCol = backColor
                };
                // Only an empty artist name falls back to the translated placeholder here.
                if(song.interprete != "") {
                    pr.txt = song.interprete;
                } else {
                    pr.txt = Program.translate("<no artist>");
                }

                // The name's rectangle starts at x 50, right after the icon strip, because artist
                // rows have no download marker strip.
                r = new GUI.RectParam();
                r.x = 50;
                r.y = y;
                r.w = w-50;
                r.h = h;
                r.color = backColor;
                controller.graphic.drawTextRefillRect(destId, pr, r, p2);



                // The narrow right column shows the entry's path.
                prd = new GUI.TextParam() {
                  font = new GUI.GL_Font("TitilliumMaps26L-250wt", fontHeight),
                  x = GUI.GraphicLib.getTextPosByAlign(0, width2Artist, width),
                  y = y + (h - fontHeight)/2,
                  txt = song.path,
                  align = GraphicLib.TEXT_ALIGN_LEFT,
                  wMax = width2Artist,
                  txtCol = foreColor,
                  bkgCol = backColor
                };

                controller.graphic.drawText(destId, prd);

            }
            else if (song.type == EntryType.Genre) {
                // Genre rows follow the artist layout with icon frame 6; they show the genre as
                // the name and the path on the right.
                frame=6;
                pictId = (int)iconsDef.getID();

                if(selected) {
                    backColor = backColorSel;
                    foreColor = foreColorSel;
                    backColor2 = backColorSel2;
                    pictId = (int)iconsSel.getID();
                    if (song.web != "")
                        frame+=11;
                }
                p2 = new GUI.PictParam();
                p2.srcID = pictId;
                p2.srcFrame = frame;
                p2.x = 0 + 8;
                p2.y = y + (h - iconH) / 2;
                r2 = new GUI.RectParam();
                r2.x = 0;
                r2.y = y;
                r2.w = 50;
                r2.h = h;
                r2.color = backColor2;
                controller.graphic.drawPictRect(destId, r2, p2);

                width = (int)(w * 0.8);
                int width2Genre = (int)(w * 0.2);

                pr = new GUI.TextParam() {
                  font = new GUI.GL_Font("TitilliumMaps26L-750wt", fontHeight),
                  x = GUI.GraphicLib.getTextPosByAlign(0, width, iconW + f),
                  y = y + (h - fontHeight)/2,
                  wMax = width - iconW - f,
                  txt = song.genere,
                  align = GraphicLib.TEXT_ALIGN_LEFT,
                  txtCol = foreColor,
                  bkgCol = backColor
                };

                r = new GUI.RectParam();
                r.x = 50;
                r.y = y;
                r.w = w-50;
                r.h = h;
                r.color = backColor;
                controller.graphic.drawTextRefillRect(destId, pr, r, p2);

                prd = new GUI.TextParam() {
                  font = new GUI.GL_Font("TitilliumMaps26L-250wt", fontHeight),
                  x = GUI.GraphicLib.getTextPosByAlign(0, width2Genre, width),
                  y = y + (h - fontHeight)/2,
                  txt = song.path,
                  align = GraphicLib.TEXT_ALIGN_LEFT,
                  wMax = width2Genre,
                  txtCol = foreColor,
                  bkgCol = backColor
                };


                controller.graphic.drawText(destId, prd);

            }

            // A 1-pixel line in the default secondary colour is drawn at the top of every row,
            // whatever its type.
            GUI.RectParam liner;

            liner = new GUI.RectParam();
            liner.x = 0;
            liner.y = y;
            liner.w = w;
            liner.h = y;
            liner.color = backColorDef2;
            controller.graphic.drawLine(destId, liner,1);
        }


    }
}
