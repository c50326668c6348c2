/*
 * Writes drawing requests (text, filled rectangle, picture, or a mix) into a fixed ring of records
 * inside a block of unmanaged memory given as a pointer. TextRectInfo maps one 236-byte record by
 * computing each field's address from a base pointer. Its properties read and write through
 * Marshal on every access, so no value is cached in managed memory. TextRectMMF lays out a 16-byte
 * header of lock, count, head and tail words, followed by 200 records. Each push method checks for
 * room, fills the record at tail, then publishes it by advancing tail after a memory barrier; head
 * is read here but never written.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Text;

namespace GUI
{
	/// <summary>
	/// View of one record in unmanaged memory. Each field sits at a fixed byte offset from the
	/// start, so changing the order or a size shifts every later field for anything else reading
	/// the block.
	/// </summary>
	class TextRectInfo
    {
        /// <summary>
        /// 4 bytes sprite id + 128 bytes text + 18 four-byte values + 32 bytes font family = 236
        /// bytes, which matches the offsets the constructor walks through.
        /// </summary>
        public const int size = 4 + MAX_TEXT_LEN + 4*18 + MAX_FONT_FAMILY_LEN;
        const int MAX_TEXT_LEN = 128;
        const int MAX_FONT_FAMILY_LEN = 32;

        /// <summary>
        /// Each field holds an absolute address, not a value; the properties dereference it on
        /// every get and set.
        /// </summary>
        IntPtr p_idSprite;	/* SPRITE */
        IntPtr p_text;
        IntPtr p_textX;	/* parameters needed to write a text */
        IntPtr p_textY;
        IntPtr p_textW;
        IntPtr p_align;
        IntPtr p_textCol;
        IntPtr p_backCol;
        IntPtr p_fontHeight;
        IntPtr p_fontFlags;
        IntPtr p_fontFamily;
        IntPtr p_fillRect;  /* If true the following parameters are needed to fill a rect */
        IntPtr p_rectX;
        IntPtr p_rectY;
        IntPtr p_rectW;
        IntPtr p_rectH;
        IntPtr p_rectCol;
        IntPtr p_pictId;
        IntPtr p_pictFr;
        IntPtr p_pictX;
        IntPtr p_pictY;

        public TextRectInfo(IntPtr start)
        {
            // Byte offsets: idSprite 0, text 4, textX 132, fontFlags 160, fontFamily 164, fillRect
            // 196, rectX 200, pictId 220, pictY 232, ending at 236, which equals size.
            int start_int = (int)start;
            int offset = 0;
            p_idSprite = start;
            offset += sizeof(uint);
            p_text = new IntPtr((int)start_int + offset);
            offset += MAX_TEXT_LEN;
            p_textX = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_textY = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_textW = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_align = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_textCol = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_backCol = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_fontHeight = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_fontFlags = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_fontFamily = new IntPtr((int)start_int + offset);
            offset += MAX_FONT_FAMILY_LEN;
            p_fillRect = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_rectX = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_rectY = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_rectW = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_rectH = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_rectCol = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_pictId = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_pictFr = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_pictX = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
            p_pictY = new IntPtr((int)start_int + offset);
            offset += sizeof(int);
        }

        public uint idSprite
        {
            // Unsigned values pass through the signed 32-bit slot as a bit cast, so 0xFFFFFFFF is
            // stored as -1 and reads back unchanged.
            get { return (uint)Marshal.ReadInt32(p_idSprite); }
            set { Marshal.WriteInt32(p_idSprite, (int)value); }
        }
        public int textX
        {
            get { return Marshal.ReadInt32(p_textX); }
            set { Marshal.WriteInt32(p_textX, value); }
        }
        public int textY
        {
            get { return Marshal.ReadInt32(p_textY); }
            set { Marshal.WriteInt32(p_textY, value); }
        }
        public int maxTextWidth
        {
            get { return Marshal.ReadInt32(p_textW); }
            set { Marshal.WriteInt32(p_textW, value); }
        }
        public int align
        {
            get { return Marshal.ReadInt32(p_align); }
            set { Marshal.WriteInt32(p_align, value); }
        }
        public uint textCol
        {
            get { return (uint)Marshal.ReadInt32(p_textCol); }
            set { Marshal.WriteInt32(p_textCol, (int)value); }
        }
        public uint backCol
        {
            get { return (uint)Marshal.ReadInt32(p_backCol); }
            set { Marshal.WriteInt32(p_backCol, (int)value); }
        }
        public int fontHeight
        {
            get { return Marshal.ReadInt32(p_fontHeight); }
            set { Marshal.WriteInt32(p_fontHeight, value); }
        }
        public int fontFlags
        {
            get { return Marshal.ReadInt32(p_fontFlags); }
            set { Marshal.WriteInt32(p_fontFlags, value); }
        }
        public string fontFamily
        {
            get
            {
                // Decodes all 32 bytes, so a shorter name comes back followed by '\0' characters.
                byte[] buff = new byte[MAX_FONT_FAMILY_LEN];
                Marshal.Copy(p_fontFamily, buff, 0, buff.Length);
                return Encoding.Default.GetString(buff, 0, buff.Length);
            }
            set
            {
                // Zeroes the whole field first, so a name shorter than the previous one leaves
                // none of the old bytes behind.
                byte[] buff = new byte[MAX_FONT_FAMILY_LEN];
                Marshal.Copy(buff, 0, p_fontFamily, MAX_FONT_FAMILY_LEN);
                byte[] v = Encoding.Default.GetBytes(value);
                // A name over 32 bytes throws, and by then the field has already been zeroed.
                if (v.Length > MAX_FONT_FAMILY_LEN)
                    throw new Exception("Font name exceed maximum length");
                Marshal.Copy(v, 0, p_fontFamily, v.Length);
            }
        }
        public string text
        {
            get
            {
                // Like fontFamily, this decodes the full 128 bytes, so trailing '\0' characters
                // are part of the result.
                byte[] buff = new byte[MAX_TEXT_LEN];
                Marshal.Copy(p_text, buff, 0, buff.Length);
                return Encoding.Default.GetString(buff, 0, buff.Length);
            }
            set
            {
                byte[] buff = new byte[MAX_TEXT_LEN];
                Marshal.Copy(buff, 0, p_text, MAX_TEXT_LEN);
                byte[] s = Encoding.Default.GetBytes(value);
                // Longer text is cut to 127 bytes, so the field's last byte stays zero from the
                // clear above: 200 encoded bytes store only the first 127. Encoding.Default can
                // use more than one byte per character, so a cut can split a character.
                if (s.Length >= MAX_TEXT_LEN)
                {
                    Marshal.Copy(s, 0, p_text, MAX_TEXT_LEN - 1);
                    return;
                }
                Marshal.Copy(s, 0, p_text, s.Length);
            }
        }
        public bool fillRect
        {
            // Only a stored 1 reads as true; any other word reads as false.
            get { int ival = Marshal.ReadInt32(p_fillRect); return ival == 1; }
            set { int ival = value ? 1 : 0; Marshal.WriteInt32(p_fillRect, ival); }
        }
        public int rectX
        {
            get { return Marshal.ReadInt32(p_rectX); }
            set { Marshal.WriteInt32(p_rectX, value); }
        }
        public int rectY
        {
            get { return Marshal.ReadInt32(p_rectY); }
            set { Marshal.WriteInt32(p_rectY, value); }
        }
        public int rectW
        {
            get { return Marshal.ReadInt32(p_rectW); }
            set { Marshal.WriteInt32(p_rectW, value); }
        }
        public int rectH
        {
            get { return Marshal.ReadInt32(p_rectH); }
            set { Marshal.WriteInt32(p_rectH, value); }
        }
        public uint rectCol
        {
            get { return (uint)Marshal.ReadInt32(p_rectCol); }
            set { Marshal.WriteInt32(p_rectCol, (int)value); }
        }
        public int pictID
        {
            get { return Marshal.ReadInt32(p_pictId); }
            set { Marshal.WriteInt32(p_pictId, value); }
        }
        public int pictFr
        {
            get { return Marshal.ReadInt32(p_pictFr); }
            set { Marshal.WriteInt32(p_pictFr, value); }
        }
        public int pictX
        {
            get { return Marshal.ReadInt32(p_pictX); }
            set { Marshal.WriteInt32(p_pictX, value); }
        }
        public int pictY
        {
            get { return Marshal.ReadInt32(p_pictY); }
            set { Marshal.WriteInt32(p_pictY, value); }
        }
    }

    internal class TextRectMMF
    {
        /// <summary>
        /// Ring capacity in records. One slot is always left empty so that full and empty can be
        /// told apart, so at most 199 requests can be pending.
        /// </summary>
        private const Int32 TEXT_RECT_BUFFER_LEN = 200;
        IntPtr start;
        int size;
        /// <summary>
        /// Header word addresses. The lock and count words are laid out but never read or written
        /// by this class.
        /// </summary>
        IntPtr p_locked;
        IntPtr p_count;
        IntPtr p_head;
        IntPtr p_tail;
        IntPtr p_buffer;

        public TextRectMMF(IntPtr start)
        {
            this.start = start;
            // Layout: lock at 0, count at 4, head at 8, tail at 12, records from 16; size = 16 +
            // 236 × 200 = 47216 bytes.
            Int32 start_int = (Int32)start;
            Int32 offset = 0;
            p_locked = start;
            offset += sizeof(Int32);
            p_count = new IntPtr(start_int + offset);
            offset += sizeof(Int32);
            p_head = new IntPtr(start_int + offset);
            offset += sizeof(Int32);
            p_tail = new IntPtr(start_int + offset);
            offset += sizeof(Int32);
            p_buffer = new IntPtr(start_int + offset);
            // The literal 200 here and TEXT_RECT_BUFFER_LEN describe the same record count;
            // changing one alone makes size disagree with the index wrap in isFull and publish.
            offset += TextRectInfo.size * 200;
            size = offset;
        }
        /// <summary>
        /// The start of the whole block, the same pointer the constructor received.
        /// </summary>
        public IntPtr basePtr
        {
            get { return start; }
        }
        private uint head
        {
            get { return (uint)Marshal.ReadInt32(p_head); }
            set { Marshal.WriteInt32(p_head, (int)value); }
        }
        private uint tail
        {
            get { return (uint)Marshal.ReadInt32(p_tail); }
            set { Marshal.WriteInt32(p_tail, (int)value); }
        }

        /* beware... by no internal mutexes */
        private bool isFull()
        {
            // Full when advancing tail would land on head: head 5 and tail 4 are full; head 0 and
            // tail 199 give (199 + 1) % 200 = 0, also full.
            uint tmptail = (tail + 1) % TEXT_RECT_BUFFER_LEN;
            return tmptail == head;
        }
        private bool isEmpty()
        {
            // Equal indices mean no record is waiting between head and tail.
            return tail == head;
        }
        /// <summary>
        /// Returns the record at tail; publish() moves the tail on once the fields are written.
        /// </summary>
        private TextRectInfo getTextRectInfo()
        {
            // Slot address = start of records + tail × 236: tail 3 gives 16 + 708, byte 724 of the
            // block.
            IntPtr ptr = new IntPtr(((Int32)p_buffer) + (tail * TextRectInfo.size));
            return new TextRectInfo(ptr);
        }
        private void publish()
        {
            // A full fence before tail moves keeps the record's field writes from being reordered
            // after the index update that makes the slot visible to a reader.
            System.Threading.Thread.MemoryBarrier();
            // Wraps from 199 back to 0.
            tail = (tail + 1) % TEXT_RECT_BUFFER_LEN;
        }
        public void pushTextRequest(uint idDest, TextParam textParam)
        {
            // When the ring is full, the request is dropped silently with no error and no retry.
            if (isFull()) return;
            // Fields this method leaves unset, such as the rectangle and picture coordinates, keep
            // whatever an earlier request wrote into this slot. fillRect false and pictID -1 are
            // the values written here for those parts.
            TextRectInfo trInfo = getTextRectInfo();
            trInfo.idSprite = idDest;
            // Text longer than 127 encoded bytes is stored truncated.
            trInfo.text = textParam.txt;
            trInfo.textX = textParam.x;
            trInfo.textY = textParam.y;
            trInfo.maxTextWidth = textParam.wMax;
            trInfo.align = textParam.align;
            trInfo.textCol = textParam.txtCol;
            trInfo.backCol = textParam.bkgCol;
            trInfo.fontHeight = textParam.font.height;
            trInfo.fontFlags = textParam.font.getFontFlags();
            // If the font family is over 32 bytes, the setter throws before publish, so tail does
            // not move and the next push reuses this half-written slot.
            trInfo.fontFamily = textParam.font.family;
            trInfo.fillRect = false;
            trInfo.pictID = -1;
            publish();
        }
        public void pushRectRequest(uint idSprite, RectParam rectParam)
        {
            if (isFull()) return;
            TextRectInfo trInfo = getTextRectInfo();
            // Assigning "" zeroes the whole text field, since the setter clears it and then copies
            // nothing.
            trInfo.text = "";
            trInfo.idSprite = idSprite;
            trInfo.rectCol = rectParam.color;
            trInfo.rectX = rectParam.x;
            trInfo.rectY = rectParam.y;
            trInfo.rectW = rectParam.w;
            trInfo.rectH = rectParam.h;
            trInfo.fillRect = true;
            trInfo.pictID = -1;
            publish();
        }
        public void pushPictRequest(uint idSprite, PictParam pictParam)
        {
            if (isFull()) return;
            TextRectInfo trInfo = getTextRectInfo();
            trInfo.text = "";
            trInfo.idSprite = idSprite;
            // Picture-only request: the text is empty and fillRect is false. The text coordinates
            // and font fields keep the slot's earlier contents.
            trInfo.fillRect = false;
            trInfo.pictID = pictParam.srcID;
            trInfo.pictFr = pictParam.srcFrame;
            trInfo.pictX = pictParam.x;
            trInfo.pictY = pictParam.y;
            publish();
        }
        /// <summary>
        /// Rectangle and picture in one record; the same fields as pushPictRequest, plus the
        /// rectangle with fillRect set.
        /// </summary>
        public void pushPictRequest(uint idSprite, RectParam rectParam, PictParam pictParam)
        {
            if (isFull()) return;
            TextRectInfo trInfo = getTextRectInfo();
            trInfo.text = "";
            trInfo.idSprite = idSprite;
            trInfo.rectCol = rectParam.color;
            trInfo.rectX = rectParam.x;
            trInfo.rectY = rectParam.y;
            trInfo.rectW = rectParam.w;
            trInfo.rectH = rectParam.h;
            trInfo.fillRect = true;
            trInfo.pictID = pictParam.srcID;
            trInfo.pictFr = pictParam.srcFrame;
            trInfo.pictX = pictParam.x;
            trInfo.pictY = pictParam.y;
            publish();
        }
        /// <summary>
        /// Text over a filled rectangle with no picture, so pictID is -1 and the picture
        /// coordinates are left as they were.
        /// </summary>
        public void pushTextRectRequest(uint idDest, TextParam textParam, RectParam rectParam)
        {
            if (isFull()) return;
            TextRectInfo trInfo = getTextRectInfo();
            trInfo.idSprite = idDest;
            trInfo.text = textParam.txt;
            trInfo.textX = textParam.x;
            trInfo.textY = textParam.y;
            trInfo.maxTextWidth = textParam.wMax;
            trInfo.align = textParam.align;
            trInfo.textCol = textParam.txtCol;
            trInfo.backCol = textParam.bkgCol;
            trInfo.fontHeight = textParam.font.height;
            trInfo.fontFlags = textParam.font.getFontFlags();
            trInfo.fontFamily = textParam.font.family;
            trInfo.rectCol = rectParam.color;
            trInfo.rectX = rectParam.x;
            trInfo.rectY = rectParam.y;
            trInfo.rectW = rectParam.w;
            trInfo.rectH = rectParam.h;
            trInfo.fillRect = true;
            trInfo.pictID = -1;
            publish();
        }
        /// <summary>
        /// Writes every field group at once: text, rectangle and picture.
        /// </summary>
        public void pushTextRectRequest(uint idDest, TextParam textParam, RectParam rectParam, PictParam pictParam)
        {
            if (isFull()) return;
            TextRectInfo trInfo = getTextRectInfo();
            trInfo.idSprite = idDest;
            trInfo.text = textParam.txt;
            trInfo.textX = textParam.x;
            trInfo.textY = textParam.y;
            trInfo.maxTextWidth = textParam.wMax;
            trInfo.align = textParam.align;
            trInfo.textCol = textParam.txtCol;
            trInfo.backCol = textParam.bkgCol;
            trInfo.fontHeight = textParam.font.height;
            trInfo.fontFlags = textParam.font.getFontFlags();
            trInfo.fontFamily = textParam.font.family;
            trInfo.rectCol = rectParam.color;
            trInfo.rectX = rectParam.x;
            trInfo.rectY = rectParam.y;
            trInfo.rectW = rectParam.w;
            trInfo.rectH = rectParam.h;
            trInfo.fillRect = true;
            trInfo.pictID = pictParam.srcID;
            trInfo.pictFr = pictParam.srcFrame;
            trInfo.pictX = pictParam.x;
            trInfo.pictY = pictParam.y;
            publish();
        }
        /// <summary>
        /// Text plus picture. fillRect is false, so the rectangle fields keep the slot's earlier
        /// values.
        /// </summary>
        public void pushTextPictRequest(uint idDest, TextParam textParam, PictParam pictParam)
        {
            if (isFull()) return;
            TextRectInfo trInfo = getTextRectInfo();
            trInfo.idSprite = idDest;
            trInfo.text = textParam.txt;
            trInfo.textX = textParam.x;
            trInfo.textY = textParam.y;
            trInfo.maxTextWidth = textParam.wMax;
            trInfo.align = textParam.align;
            trInfo.textCol = textParam.txtCol;
            trInfo.backCol = textParam.bkgCol;
            trInfo.fontHeight = textParam.font.height;
            trInfo.fontFlags = textParam.font.getFontFlags();
            trInfo.fontFamily = textParam.font.family;
            trInfo.fillRect = false;
            trInfo.pictID = pictParam.srcID;
            trInfo.pictFr = pictParam.srcFrame;
            trInfo.pictX = pictParam.x;
            trInfo.pictY = pictParam.y;
            publish();
        }
    }
}
