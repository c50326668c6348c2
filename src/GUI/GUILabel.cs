/*
 * A sprite that shows one or more lines of text, split on '\n', over a back colour. The text is
 * kept both as given and as translated through Program.translate, and the controller's
 * language-change event re-translates it from the stored original. The colour, font and alignment
 * setters only store values, and draw uses them on every call while the label is visible.
 */
using System;

using Rennoro;

namespace GUI
{
    class GUILabel : GUIBase
    {
        protected string labelText;
        protected string labelTextOriginal;         // testo inserito in costruttore
        protected GL_Font font;
        protected uint backColor;
        protected uint textColor;

        protected int textAlignH;
        /// <summary>
        /// Row height in pixels. init sets it to the font height, so changing the font after init
        /// keeps the old spacing unless setRowHeight is also called.
        /// </summary>
        protected int acapo;
        protected int textPosX;
        protected int textPosY;

        /// <summary>
        /// When false, _ returns the text untranslated.
        /// </summary>
        public bool translate;
        //-------------------------------------------------------------------------
        //  Creation, initialization and redrawing
        //-------------------------------------------------------------------------
        public GUILabel(GUIController gCtrl)
            : base(gCtrl)
        {
            labelText = "";
            labelTextOriginal = "";
            font = new GL_Font("Courier New", 20);
            backColor = 0xffffff;
            textColor = 0x000000;
            textAlignH = 0;
            textPosX = 0;
            // A vertical shift added to the centred text position in draw.
            textPosY = -2;
            translate = true;

            // Each label stays subscribed to the controller, and the handler re-sets the text from
            // the untranslated original.
            gCtrl.langChange +=
                new GUIController.langEventHandler(gCtrl_langChange);
        }

        void gCtrl_langChange(object sender, int e)
        {
            setText( labelTextOriginal);
        }

        public string _(string s)
        {
            if (translate == false)
                return s;
            return Program.translate(s);
        }

        public virtual void init(String text, int x, int y, int z,
            int w, int h, byte display)
        {

            // The back colour set before this call becomes the sprite's own colour.
            if (createWithColor(backColor, w, h, z, display))
            {
                init(x,y,w,h,0,0,true);
                labelText = _(text);
                labelTextOriginal = text;
                acapo = font.height;
            }
        }
        public virtual void setText(string txt)
        {
            // Does not set needRedraw. The new text appears on the next draw while the label is
            // visible.
            labelTextOriginal = txt;
            labelText = _(txt);
        }

        public string getText()
        {
            return labelText;
        }

        public void setTextFont(GL_Font f)
        {
            font = f;
        }
        public void setTextColor(uint txtCol)
        {
            textColor = txtCol;
        }
        public void setBackColor(uint bkCol)
        {
            backColor = bkCol;
        }

        public void setHorizAlign(int hAlign)
        {
            textAlignH = hAlign;
        }

        public void setRowHeight(int h)
        {
            acapo = h;
        }

        public void setTextOffset(int offX, int offY)
        {
            textPosX = offX;
            textPosY = offY;
        }
        //-------------------------------------------------------------------------
        //  Draws the panel
        //-------------------------------------------------------------------------
        public override void draw()
        {
            base.draw();

            if (labelText == null) 
                return;

            if (visible)
            {
                String[] rows = labelText.Split('\n');
                RectParam rect;
                int i;
                int alignX, alignY;
                TextParam txtParam;

                rect.x = 0;
                rect.y = 0;
                rect.w = curW;
                rect.h = curH;
                rect.color = backColor;

                // Centres all rows within curH and adds textPosY. For example, curH 40, acapo 20,
                // one row and textPosY -2 give -2 + 10 = 8.
                alignY = textPosY + (curH - acapo * rows.Length) / 2;

                for (i = 0; i < rows.Length; i++)
                {
                    alignX = GraphicLib.getTextPosByAlign(textAlignH, curW, textPosX);

                    txtParam.x = alignX;
                    txtParam.y = alignY + acapo * i;
                    txtParam.wMax = curW;
                    txtParam.txt = rows[i];
                    txtParam.align = textAlignH;
                    txtParam.txtCol = textColor;
                    txtParam.bkgCol = backColor;
                    txtParam.font = font;
                    // The first row also refills the whole background rectangle, which clears
                    // earlier text before the rows are drawn.
                    if (i == 0)
                        graphic.drawTextRefillRect(id, txtParam, rect);
                    else
                        graphic.drawText(id, txtParam);
                }

            }
        }
        
    }
}
