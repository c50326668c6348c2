/*
 * Draws one chord as a list cell: a background rectangle, the chord name on a text panel near the
 * bottom, and a small piano picture with a spot on each key the chord uses. drawItem and
 * highlightItem share one private routine that differs only in colors, text size and picture
 * frames. That routine stores the piano picture's position in offsetX and offsetY before placing
 * spots, and the spot position methods read those fields.
 */
using System;
using GUI;

namespace Rennoro
{
    class ListCellChordsPiano : GUIListCellChords
    {
        const int KEY_WHITE = 0;
        const int KEY_BLACK = 1;

        uint backColor = 14277340;
        uint foreColor = 23747;
        uint backColorHl = 6342381;
        uint foreColorHl = 16777215;
        uint backColorText = 16777215;
        uint backColorTextHl = 7744390;

        /// <summary>
        /// Semitones above the root for each chord position index used in drawItem; index 7 onward
        /// repeats the first seven an octave (12) higher.
        /// </summary>
        private int[] convNoteKey = new int[] { 0, 2, 4, 5, 7, 9, 11, 12, 14, 16, 17, 19, 21, 23 };
        /// <summary>
        /// White-key index within the octave for each semitone 0-11, e.g. semitone 6 maps to 3;
        /// getSpotPosX reads only indices 0-11.
        /// </summary>
        private int[] convKeyNote = new int[] { 0, 0, 1, 1, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7 };
        int whiteKeyWidth = 11;
        int whiteKeyHeight = 67;
        int blackKeyWidth = 7;
        int blackKeyHeight = 42;

        int offsetX = 1;
        int offsetY = 1;
        int spotSize = 12;

        int hBorder = 15;

        /// <summary>
        /// Static: the first instance creates the piano picture and all later instances share it.
        /// </summary>
        private static GUIPanel pianoFrame;
        GUIPanel spotPanel;
        GUIPanel bkgPanelText;

        public ListCellChordsPiano(GUIController gCrtl, GUIPanel pict, GUIPanel textPanel) : base(gCrtl)
        {
            spotPanel = pict;
            bkgPanelText = textPanel;
            if (pianoFrame == null)
            {
                pianoFrame = new GUIPanel(gCrtl);
                pianoFrame.init("chord_piano_frame.png", 1024, 500, 0, 188, 68, 1, false, 0);
            }
            // Spot size comes from the spot panel's height, replacing the initial 12.
            spotSize = spotPanel.getCurH();
        }


        private void drawItem(Object item, int pos, int w, int h, uint destId, int index, bool highlight)
        {
            ChordParser.ChordStruct currItem = (ChordParser.ChordStruct)item;

            RectParam bgPars;
            bgPars.x = pos;
            bgPars.y = 0;
            bgPars.w = w;
            bgPars.h = h;
            bgPars.color = highlight ? backColorHl : backColor;

            PictParam curPic;
            curPic.srcID = (int)this.bkgPanelText.getID();
            curPic.x = pos + (w - bkgPanelText.getCurW()) / 2;
            curPic.y = (h - bkgPanelText.getCurH()) - hBorder;
            curPic.srcFrame = highlight ? 1 : 0;

            // Highlighted chord text uses size 28, otherwise 23; curFramePosY centers that height
            // inside the text panel.
            int chordTextHight = highlight ? 28 : 23;
            int curFramePosY = curPic.y + (bkgPanelText.getCurH() - chordTextHight) / 2;

            TextParam chordPars;
            chordPars.font = new GL_Font("TitilliumMaps26L-750wt", chordTextHight);
            chordPars.x = pos + GraphicLib.getTextPosByAlign(GraphicLib.TEXT_ALIGN_CENTER, w, 0);
            chordPars.y = curFramePosY;
            chordPars.wMax = bkgPanelText.getCurW();
            chordPars.txt = Setup.internChordMode == 0 ? currItem.itaText : currItem.normalizedText;
            chordPars.align = GraphicLib.TEXT_ALIGN_CENTER;
            chordPars.txtCol = highlight ? foreColorHl : foreColor;
            chordPars.bkgCol = highlight ? backColorTextHl : backColorText;

            controller.graphic.drawTextRefillRect(destId, chordPars, bgPars, curPic);

            PictParam pianoFramePars;
            pianoFramePars.srcID = (int)pianoFrame.getID();
            pianoFramePars.x = pos + (w - pianoFrame.getCurW()) / 2;
            // The piano picture is centered horizontally in the cell and starts hBorder * 2 = 30
            // pixels from the top.
            pianoFramePars.y = this.hBorder * 2;
            pianoFramePars.srcFrame = 0;
            controller.graphic.drawPictRect(destId, pianoFramePars);

            // Spots are measured from one pixel inside the piano picture, relative to the cell
            // start pos, so these must be set before any drawSpotOnKey call.
            offsetX = pianoFramePars.x - pos + 1;
            offsetY = pianoFramePars.y + 1;

            int pictFrame = highlight ? 1 : 0;

            if (currItem.rootIdx > -1)
            {
                int root = currItem.rootIdx;
                int bass;

                if (currItem.bassIdx > -1)
                {
                    bass = currItem.bassIdx;
                    // With a bass, the root is raised an octave when it is below the bass, so
                    // chord spots land above the bass spot; e.g. root 2 with bass 7 becomes 14.
                    if (root < bass)
                        root = root + 12;

                    drawSpotOnKey(destId, pos, bass, pictFrame);
                }

                int key = 0;
                int itemChord = currItem.chordIdx;
                short[] chordSpecialKeys = ChordParser.chordText[itemChord].chordNotes;
                // Each of the chord's 13 chordNotes entries marks a position: 1 places a spot
                // convNoteKey[i] semitones above the root, 3 one semitone lower, 2 one higher; for
                // root 0, value 1 at i = 4 gives key 7.
                for (int i = 0; i < 13; i++)
                {
                    if (chordSpecialKeys[i] != 0)
                    {
                        if (chordSpecialKeys[i] == 1)
                            key = convNoteKey[i] + root;
                        if (chordSpecialKeys[i] == 3)
                            key = convNoteKey[i] + root - 1;
                        if (chordSpecialKeys[i] == 2)
                            key = convNoteKey[i] + root + 1;

                        drawSpotOnKey(destId, pos, key, pictFrame);
                    }
                }
            }
        }

        override public void drawItem(Object item, int pos, int w, int h, uint destId, int index)
        {
            drawItem(item, pos, w, h, destId, index, false);
        }

        private void drawSpotOnKey(uint destId, int pos, int key, int pictFrm)
        {
            PictParam curPic;
            curPic.srcID = (int)this.spotPanel.getID();
            curPic.x = pos + getSpotPosX(key);
            curPic.y = getSpotPosY(key);
            curPic.srcFrame = pictFrm;
            controller.graphic.drawPictRect(destId, curPic);
        }

        public override void highlightItem(object item, int pos, int w, int h, uint destId, int index)
        {
           drawItem(item, pos, w, h, destId, index, true);
        }

        private short keyType(int keyNumber)
        {
            switch (keyNumber % 12)
            {
                case 0:
                case 2:
                case 4:
                case 5:
                case 7:
                case 9:
                case 11:
                    return KEY_WHITE;

                case 1:
                case 3:
                case 6:
                case 8:
                case 10:
                    return KEY_BLACK;
            }
            return KEY_WHITE;
        }

        /// <summary>
        /// Uses the keyboard layout of seven white widths per octave plus the white index from
        /// convKeyNote, then centers the spot on the key, less one pixel. With a 7-pixel spot,
        /// white key 4 (index 2) gives offsetX + (11 - 7) / 2 - 1 + 22 = offsetX + 23; black key 1
        /// gives offsetX + 11 - 3 + 0 - 1 = offsetX + 7.
        /// </summary>
        private int getSpotPosX(int keyNumber)
        {
            int curOct = (int)(keyNumber / 12);
            int curNote = keyNumber % 12;

            int add = offsetX;
            int relStartX = 0;

            relStartX = convKeyNote[curNote];

            if (keyType(keyNumber) == KEY_BLACK)
            {
                add += whiteKeyWidth - blackKeyWidth / 2;
                add += (blackKeyWidth - spotSize) / 2;
                add--;
            }
            else
            {
                add += (whiteKeyWidth - spotSize) / 2;
                add--;
            }

            int octStartX = curOct * 7 + relStartX;
            return (int)(add + octStartX * whiteKeyWidth);
        }

        /// <summary>
        /// Puts the spot's bottom edge 3 pixels above the key's bottom, using the shorter height
        /// for black keys.
        /// </summary>
        private int getSpotPosY(int keyNumber)
        {
            int add = offsetY;
            if (keyType(keyNumber) == KEY_BLACK)
            {
                add = add + blackKeyHeight - spotSize - 3;
            }
            else
            {
                add = add + whiteKeyHeight - spotSize - 3;
            }

            return add;
        }

        private int getPictFrameForKey(int keyNumber)
        {
            if (keyType(keyNumber) == KEY_BLACK)
            {
                return 1;
            }
            return 0;
        }
    }
}
