/*
 * Wraps one GraphicLib sprite for a GUI element. One of the create methods allocates the sprite
 * and stores its id, init places and sizes it, and the setters forward changes to the graphic
 * layer while setting needRedraw so that draw commits the sprite. Mouse events come from the
 * shared GUIController tagged with a sprite id, and they are re-raised to this object's
 * subscribers only when that id matches. Focus is held by the controller as a single active
 * object, and setFocus and removeFocus update it, call the drawFocus hook and raise
 * OnFocusChanged. The id stays uint.MaxValue until a sprite is created, so a create method must
 * come before init or any setter.
 */
using System;
using Rennoro;

namespace GUI
{
    class GUIBase
    {
        /// <summary>
        /// Shared by every GUIBase. draw_base commits a sprite only when its z is at least MinZ,
        /// and a sprite skipped this way keeps needRedraw set, so it is committed on a later draw
        /// once MinZ is lowered to its level or below.
        /// </summary>
        public static int MinZ = 0;

        public delegate void FocusChangedEventHandler(object sender, bool focus);
        public event FocusChangedEventHandler OnFocusChanged;

        /// <summary>
        /// One delegate type serves both single and double clicks, and x and y are passed on as the
        /// controller gave them.
        /// </summary>
        public delegate void MouseDownEventHandler(object sender, int x, int y);
        public event MouseDownEventHandler OnMouseDown;
        public event MouseDownEventHandler OnMouseDoubleClick;

        protected GraphicLib        graphic;
        protected GUIController     controller;
        
        /// <summary>
        /// Set by every call that changes how the sprite looks, and cleared by draw_base only when
        /// the commit actually happens.
        /// </summary>
        protected bool              needRedraw;
        /// <summary>
        /// Sprite handle from GraphicLib. uint.MaxValue means no sprite has been created yet, and
        /// the create methods call Program.ErrorAndQuit if id is already below that value.
        /// </summary>
        protected uint              id;

        protected int               posX;
        protected int               posY;
        /// <summary>
        /// totX and totY hold the size given when the sprite was created, while curW and curH
        /// follow init and setSize. GUIButton draws against the former and GUILabel against the
        /// latter.
        /// </summary>
        protected int               totX;
        protected int               totY;
        protected int               curW;
        protected int               curH;
        protected int               z;
        protected bool              visible;
        /// <summary>
        /// Each flag records whether this object is currently subscribed to the matching controller
        /// event, so enabling or disabling subscribes or unsubscribes at most once.
        /// </summary>
        protected bool mouseDownEventEnabled;
        protected bool mouseDoubleClickEventEnabled;
        protected bool mouseDragEventEnabled;
        protected bool mouseUpEventEnabled;
        protected bool keybEventEnabled;
        //-------------------------------------------------------------------------
        // creation, initialization and redrawing
        //-------------------------------------------------------------------------
        public GUIBase(GUIController gCtrl)
        {
            id = uint.MaxValue;
            controller = gCtrl;
            // graphic is copied from the controller once here, so the controller must already hold
            // its GraphicLib when a GUI object is built.
            graphic = controller.graphic;
            needRedraw = false;
            totX = totY = z = curW = curH = 0;
            visible = false;
            mouseDownEventEnabled = false;
            mouseDoubleClickEventEnabled = false;
            mouseDragEventEnabled = false;
            mouseUpEventEnabled = false;
            keybEventEnabled = false;
        }

        //-------------------------------------------------------------------------
        //   event Handling
        //-------------------------------------------------------------------------
        public virtual void enableMouseDownEvent()
        {
            // The flag guard stops a second call from adding a second handler, which would raise
            // OnMouseDown twice for each click.
            if (!mouseDownEventEnabled)
            {
                mouseDownEventEnabled = true;
                controller.mouseDownEvent += new GUIController.IntMouseDownEventHandler(controller_mouseDownEvent);
            }
        }

        public virtual void disableMouseDownEvent()
        {
            if (mouseDownEventEnabled)
            {
                // Removing a freshly built delegate works because delegates compare equal when
                // their target and method match.
                controller.mouseDownEvent -= new GUIController.IntMouseDownEventHandler(controller_mouseDownEvent);
            }
            mouseDownEventEnabled = false;
        }

        public virtual void enableMouseDoubleClickEvent()
        {
            if (!mouseDoubleClickEventEnabled)
            {
                mouseDoubleClickEventEnabled = true;
                controller.mouseDoubleClickEvent += 
                    new GUIController.IntMouseDownEventHandler(controller_mouseDoubleClickEvent);
            }
        }

        public virtual void disableMouseDoubleClickEvent()
        {
            if (mouseDoubleClickEventEnabled)
            {
                controller.mouseDoubleClickEvent -=
                    new GUIController.IntMouseDownEventHandler(controller_mouseDoubleClickEvent);
            }
            mouseDoubleClickEventEnabled = false;
        }

        /// <summary>
        /// Empty in this class. mouseUpEventEnabled and mouseDragEventEnabled are never changed
        /// here.
        /// </summary>
        public virtual void enableMouseUpEvent() 
        {
        }

        public virtual void disableMouseUpEvent() 
        {
        }

        public virtual void enableMouseDragEvent() 
        {
        }

        public virtual void disableMouseDragEvent()
        {
        }

        /// <summary>
        /// The controller raises one event for all sprites and passes the clicked sprite's id. Only
        /// the object whose id matches forwards it, and nothing happens when OnMouseDown has no
        /// subscribers.
        /// </summary>
        protected void controller_mouseDownEvent(int sender, int x, int y)
        {
            if (sender == id)
            {
                if (OnMouseDown != null)
                    OnMouseDown(this, x, y);
            }
        }
        protected void controller_mouseDoubleClickEvent(int sender, int x, int y)
        {
            if (sender == id)
            {
                if (OnMouseDoubleClick != null)
                    OnMouseDoubleClick(this, x, y);
            }
        }

        /// <summary>
        /// Allocates a solid sprite of the given colour and size. Program.ErrorAndQuit is called if
        /// a sprite already exists or if GraphicLib returns a negative id; otherwise the id, z and
        /// creation size are stored and true is returned.
        /// </summary>
        protected bool createWithColor(uint bkgColor, int width, int height, int zLevel, byte screenNum)
        {
            if (id < uint.MaxValue)
                Program.ErrorAndQuit("E' già stato creato uno sprite per questo oggetto");
            int tmpID;
            tmpID = graphic.createNewSpriteWithColor(bkgColor, width, height, zLevel, screenNum);
            if (tmpID < 0)
                Program.ErrorAndQuit("Errore nella creazione dello sprite");

            id = (uint) tmpID;
            
            z = zLevel;

            totX = width;
            totY = height;

            logSprite("color:" + bkgColor.ToString("X"), screenNum);

            return true;
        }

        /// <summary>
        /// Allocates a sprite that refers to guiRef's sprite, using guiRef's alpha-channel setting.
        /// Its creation size is guiRef's current width and height, so guiRef must already be
        /// created and initialised.
        /// </summary>
        protected bool createVirtual(GUIPanel guiRef, int zLevel, byte screenNum)
        {
            if (id < uint.MaxValue)
                Program.ErrorAndQuit("E' già stato creato uno sprite per questo oggetto");
            int tmpID;
            tmpID = graphic.createNewSpriteVirtual(guiRef.getID(), zLevel, guiRef.useAlphaChannel(), screenNum);
            if (tmpID < 0)
                Program.ErrorAndQuit("Errore nella creazione dello sprite");
            id = (uint) tmpID;


            z = zLevel;

            totX = guiRef.getCurW();
            totY = guiRef.getCurH();

            logSprite("sprite:" + guiRef.getID(), screenNum);

            return true;
        }
        /// <summary>
        /// Loads the sprite from imgFile with the given frame count and transparency. totX and totY
        /// are the width and height passed in, not values read from the image.
        /// </summary>
        protected bool createWithImage(String imgFile, int width, int height,
            int frames, int zLevel, bool transp, byte screenNum)
        {
            if (id < uint.MaxValue)
                Program.ErrorAndQuit("E' già stato creato uno sprite per questo oggetto");
            int tmpID;
            tmpID = graphic.createNewSpriteWithImage(imgFile, width, height, frames, zLevel, transp, screenNum);
            if (tmpID < 0)
                Program.ErrorAndQuit("Errore nella creazione dello sprite");
            id = (uint)tmpID;


            z = zLevel;

            totX = width;
            totY = height;

            logSprite("image:"+imgFile, screenNum);

            return true;
        }

        /// <summary>
        /// Must follow one of the create methods, because every graphic call here uses id. It sets
        /// position, current size, offset and visibility, then marks the sprite for redraw.
        /// </summary>
        protected void init(int x, int y, int width, int height, int offx, int offy, bool visible)
        {
            posX = x;
            posY = y;
            curW = width;
            curH = height;
            this.visible = visible;
            graphic.setSpritePos(id, x, y);
            graphic.setSpriteSize(id, width, height);

            graphic.setSpriteOffset(id, offx, offy);
            graphic.setSpriteVisible(id, visible);
            needRedraw = true; 
            logSprite("init", -1);
            
        }

        protected void draw_base()
        {
            if (needRedraw)
            {
                if (z >= MinZ)
                    {
                        needRedraw = false;
                        graphic.commitSprite(id);
                    }
            }
            
        }
        public virtual void draw()
        {
            draw_base();
        }

        /// <summary>
        /// Even when forced, the commit is still skipped if z is below MinZ, and needRedraw then
        /// stays set.
        /// </summary>
        public virtual void forceDraw()
        {
            needRedraw = true;
            draw_base();
            return;
        }

        //-------------------------------------------------------------------------
        //  Resize and movements
        //-------------------------------------------------------------------------
        public virtual void setPos(int x, int y)
        {
            posX = x; posY = y;
            graphic.setSpritePos(id, x, y);
            needRedraw = true;
        }

        public virtual void setSize(int width, int height)
        {
            curW = width; curH = height;
            graphic.setSpriteSize(id, width, height);
            needRedraw = true;
            logSprite("size", -1);
        }

        public virtual void setOffset(int offX, int offY)
        {
            graphic.setSpriteOffset(id, offX, offY);
            needRedraw = true;
        }

        /// <summary>
        /// Returns early when the visibility is unchanged, so no graphic call or redraw is made.
        /// </summary>
        public virtual void setVisible(bool visible)
        {
            if (this.visible == visible)
                return;
            this.visible = visible;
            graphic.setSpriteVisible(id, visible);
            needRedraw = true;
        }
        public virtual void setAlpha(byte alpha)
        {
            graphic.setSpriteAlpha(id, alpha);
            needRedraw = true;
        }
        /// <summary>
        /// GraphicLib returns an int, and the cast keeps only its low 8 bits.
        /// </summary>
        public virtual byte getAlpha()
        {
            int alpha;

            alpha = graphic.getSpriteAlpha(id);
            return (byte)alpha;

        }


        /// <summary>
        /// Passing null sends -1 to GraphicLib in place of a sprite id.
        /// </summary>
        public void setOverlays(GUIBase guibase)
        {

            if (guibase != null)
            {
                graphic.setOverlays(id, (int)guibase.id);
            }
            else
            {
                graphic.setOverlays(id, -1);
            }
        }

        /// <summary>
        /// Unlike the other setters, this one does not set needRedraw.
        /// </summary>
        public virtual void extendTouchArea(int add_x, int add_y)
        {
            graphic.extendTouchArea(id, add_x, add_y);
        }
        public virtual void setZoom(int zoomX, int zoomY)
        {
            graphic.setSpriteZoom(id, zoomX, zoomY);
            needRedraw = true;
        }

        /// <summary>
        /// Changes only bit 0 of the sprite flags and keeps the other bits. For example, flags 6
        /// become 7 when rt is true, and 7 become 6 when rt is false. needRedraw is not set.
        /// </summary>
        public void setRealTimeFlag(bool rt)
        {
            int flags = graphic.getSpriteFlags(id);
            if (rt)
                flags |= 1;
            else
                flags &= ~1;
            graphic.setSpriteFlags(id, flags);
        }


        public virtual int getCurW()
        {
            return curW;
        }
        public virtual int getCurH()
        {
            return curH;
        }

        //-------------------------------------------------------------------------
        //   Various info
        //-------------------------------------------------------------------------
        public virtual int getPosX()
        {
            return posX;
        }

        public virtual int getPosY()
        {
            return posY;
        }

        public uint getID()
        {
            return id;
        }

        /// <summary>
        /// Each animation helper calls doSpriteAnimation with seven value slots, all filled with
        /// Int32.MaxValue except the target. Alpha goes in the seventh slot, Y in the fourth and X
        /// in the third.
        /// </summary>
        protected void doAnimation_Alpha(int duration, int tagetAlpha)
        {
            graphic.doSpriteAnimation(id, duration, 
                Int32.MaxValue, Int32.MaxValue, Int32.MaxValue, 
                Int32.MaxValue, Int32.MaxValue, Int32.MaxValue, 
                tagetAlpha);

        }
        protected void doAnimation_VerticalScroll(int duration, int tagetY)
        {
            graphic.doSpriteAnimation(id, duration,
                Int32.MaxValue, Int32.MaxValue, Int32.MaxValue,
                tagetY, Int32.MaxValue, Int32.MaxValue, Int32.MaxValue);

        }
        protected void doAnimation_HorizontalScroll(int duration, int tagetX)
        {
            graphic.doSpriteAnimation(id, duration,
                Int32.MaxValue, Int32.MaxValue, tagetX,
                Int32.MaxValue, Int32.MaxValue, Int32.MaxValue, Int32.MaxValue);

        }
        /// <summary>
        /// The same call with a duration of 0 and no target in any slot.
        /// </summary>
        protected void doAnimation_Stop()
        {
            graphic.doSpriteAnimation(id, 0,
                Int32.MaxValue, Int32.MaxValue, Int32.MaxValue,
                Int32.MaxValue, Int32.MaxValue, Int32.MaxValue, Int32.MaxValue);

        }

        //-------------------------------------------------------------------------
        //  Should be generic... but it works only with panels and labels
        //-------------------------------------------------------------------------
        public bool isVisible()
        {
            return visible;
        }

        //-------------------------------------------------------------------------
        //  Focus stuffs...
        //-------------------------------------------------------------------------

        public virtual bool hasFocus()
        {
            // Compares sprite ids, not references, and reports false when the controller has no
            // active object.
            GUIBase actfocus;
            Boolean isfocused;

            actfocus = controller.getActiveGUIObj();
            if (actfocus == null)
                return false;

            isfocused = (actfocus.getID() == id);
            return isfocused;

        }

        public void setFocus()
        {
            // Does nothing when the object is already focused or is hidden. Otherwise the
            // controller is updated before drawFocus and OnFocusChanged run, so handlers see this
            // object as the active one.
            if (hasFocus() || (!visible))
                return;
            controller.setActiveGUIObj(this);

            drawFocus(true);
            if (OnFocusChanged != null)
                OnFocusChanged(this, true);
        }

        public void removeFocus()
        {
            // Mirrors setFocus: the controller is told first, and then the hook and the event run
            // with false.
            if (!hasFocus())
                return;
            controller.removeActiveGUIObj(this);
            drawFocus(false);
            if (OnFocusChanged != null)
                OnFocusChanged(this, false);
        }

        /// <summary>
        /// Empty here. Because it is virtual, a subclass can override it to draw its focused look.
        /// </summary>
        protected virtual void drawFocus(bool focus)
        {
            return;
        }
         


        /// <summary>
        /// Has no body, so the descriptions its callers build are discarded. init and setSize pass
        /// -1 as the display.
        /// </summary>
        public void logSprite(String descr, short display)
        {
        }



    }
}
