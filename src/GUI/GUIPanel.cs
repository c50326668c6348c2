/*
 * Wraps a drawable surface that can be created from a multi-frame image file, from another panel,
 * or filled with a colour, and is then positioned through GUIBase.init. Frame changes, background
 * refills and image reloads set needRedraw instead of drawing immediately.
 */
using System.Linq;


namespace GUI
{
    class GUIPanel : GUIBase
    {
        int imageNum;
        int totFrames;
        bool alphaChannel;

        public GUIPanel(GUIController gCtrl) : base(gCtrl)
        {
            alphaChannel = false;
            this.imageNum = 0 ;
            this.totFrames = 0;
        }

        // begin : initialization from a file
        public virtual void init(string imageFile, int x, int y, int z, int w, int h, int frames, bool transp, byte display)
        {
            // If imageFile is null or createWithImage fails, nothing is set and the panel keeps
            // zero frames.
            if (imageFile != null)
            {
                if (createWithImage(imageFile, w, h, frames, z, transp, display))
                {
                    alphaChannel = transp;
                    totFrames = frames;
                    base.init(x, y, w, h, 0, 0, true);
                }
            }
        }

        /// <summary>
        /// Takes its frame count and size from panelRef. A null reference or a failed creation
        /// leaves the panel uninitialised.
        /// </summary>
        public virtual void init(GUIPanel panelRef, int x, int y, int z, byte display)
        {

            if (panelRef != null)
            {
                if (createVirtual(panelRef, z, display))
                {

                    totFrames = panelRef.getTotalFrames();

                    base.init(x, y, panelRef.getCurW(), panelRef.getCurH(), 0, 0, true);

                }
            }
        }



        public virtual void init(uint bkColor, int x, int y, int z, int w, int h, byte display)
        {

            if (createWithColor(bkColor, w, h, z, display))
            {
                base.init(x, y, w, h, 0, 0, true);
            }
        }

        /// <summary>
        /// Indices outside 0 to totFrames − 1 are ignored, so a panel with zero frames never
        /// changes frame.
        /// </summary>
        public virtual void setFrameNumber(int imgNum)
        {
            if (imgNum >= 0 && imgNum < totFrames)
            {
                imageNum = imgNum;
                graphic.setSpriteFrame(id, imgNum);
                this.needRedraw = true;
            }
        }



        public void setZ(int z)
        {
            this.z = z;
        }

        public int getFrameNumber()
        {
            return imageNum;
        }

        public int getTotalFrames()
        {
            return totFrames;
        }

        public bool useAlphaChannel()
        {
            return alphaChannel;
        }

        public virtual void reloadImageFromFile(string filepath)
        {
            graphic.reloadImageFromFile(this.id, filepath);
            needRedraw = true;
        }

        /// <summary>
        /// Refills the whole totX by totY area with color.
        /// </summary>
        public virtual void setBackgroundColor(uint color)
        {
            RectParam rect;
            rect.x = 0;
            rect.y = 0;
            rect.w = (int)this.totX;
            rect.h = (int)this.totY;
            rect.color = color;
            graphic.refillRect(this.id, rect);
            needRedraw = true;
        }

        public void autoFade(int targetVal, int time)
        {
            this.doAnimation_Alpha(time, targetVal);
        }

    }
}
