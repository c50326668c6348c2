/*
 * Plain parameter records for drawing calls: a picture source and frame at a position, a filled
 * rectangle, and a text run with width limit, alignment, colors and font.
 */
using System;



namespace GUI
{
    struct PictParam
    {
        public int srcID;
        public int srcFrame;
        public int x;
        public int y;
    }
    struct RectParam
    {
        public uint color;
        public int x;
        public int y;
        public int w;
        public int h;
    }
    struct TextParam
    {
        public int x;
        public int y;
        public int wMax;
        public String txt;
        public int align;
        public uint txtCol;
        public uint bkgCol;

        public GL_Font font;
    }

    /// <summary>
    /// Values are packed as 0xRRGGBB with no alpha byte, as in Red = 0xff0000.
    /// </summary>
    enum COLORS : uint
    {
        White = 0xffffff,
        Red = 0xff0000,
        Blue = 0x0000ff,
        Green = 0x00ff00,
        Black = 0x000000,
        Cyan = 0x00ffff,
        Yellow = 0xffff00
    }
}
