/*
 * A label drawn as a button. When a background panel is set, each draw fills the sprite with the
 * back colour, copies the background frame whose index is the current state, and centres the text
 * on top, with an optional picture drawn alongside the first row. Per-state text and back colours
 * are kept in arrays indexed by States and applied by setState. Entering DISABLED unsubscribes
 * from mouse-down events and remembers whether they were on, and leaving it subscribes again;
 * while disabled, enableMouseDownEvent only records the request.
 */
using System;

namespace GUI
{
    class GUIButton : GUILabel
    {
        public enum States
        {
            DEFAULT,
            SELECTED,
            DISABLED,
        }

        /// <summary>
        /// Must equal the number of States members, because the colour arrays are indexed by
        /// (int)state.
        /// </summary>
        const int TOT_STATES = 3;

        States currentState;
        /// <summary>
        /// Its frames are picked by state: frame 0 for DEFAULT, 1 for SELECTED and 2 for DISABLED.
        /// When it is null, draw falls back to the plain label.
        /// </summary>
        protected GUIPanel background;
        protected uint[] textColorForState;
        protected uint[] backColorForState;

        protected int labOffX;
        protected int labOffY;
        /// <summary>
        /// Holds whether mouse-down events were on when DISABLED was entered, so that setState can
        /// restore them.
        /// </summary>
        protected bool mouseEventBeforeDisable;

        GUIPanel butttonPicture;
        /// <summary>
        /// Set whenever a per-state colour changes, so the next setState reapplies the colours even
        /// if the state itself does not change.
        /// </summary>
        bool stateParamChanged;


        //-------------------------------------------------------------------------
        //  Creation, initialization and redrawing
        //-------------------------------------------------------------------------
        public GUIButton(GUIController gCtrl)
            : base(gCtrl)
        {
            background = null;
            currentState = States.DEFAULT;
            mouseEventBeforeDisable = false;
            textColorForState = new uint[TOT_STATES];
            setTextColorForState(0, States.DEFAULT);
            setTextColorForState(0, States.SELECTED);
            setTextColorForState(0, States.DISABLED);
            labOffX = 0;
            labOffY = 0;
        }
        /// <summary>
        /// Takes its size from panelBkg. The back colour is set before base.init because
        /// createWithColor uses it as the sprite's colour.
        /// </summary>
        public virtual void init(GUIPanel panelBkg, int x, int y, int z, byte display)
        {
            int h, w;

            h = panelBkg.getCurH();
            w = panelBkg.getCurW();
            setBackColor(GraphicLib.RGB(0x36, 0x36, 0x36));
            setTextColor(0x000000);
            setHorizAlign(6);

            background = panelBkg;

            base.init("", x, y, z, w, h, display);
        }

        public void setTextOffsetX(int offX)
        {
            labOffX = offX;
        }
        public void setTextOffsetY(int offY)
        {
            labOffY = offY;
        }

        public void setPicture(GUIPanel picture)
        {
            butttonPicture = picture;
        }

        //-------------------------------------------------------------------------
        //  Draws the panel
        //-------------------------------------------------------------------------
        public override void draw()
        {
            // Without a background, the button draws exactly as a plain label.
            if (background == null)
            {
                base.draw();
                return;
            }

            draw_base();

            if (visible)
            {
                RectParam rect;
                PictParam picParam;
                PictParam butPicture = new PictParam();

                rect.x = 0;
                rect.y = 0;
                rect.w = totX;
                rect.h = totY;
                rect.color = backColor;

                // The state's enum value selects the background frame.
                picParam.srcFrame = (int)currentState;
                picParam.srcID = (int)background.getID();
                picParam.x = 0;
                picParam.y = 0;
                graphic.drawPictRect(id, rect, picParam);


                // An srcID of -1 marks that no picture is drawn.
                butPicture.srcID = -1;
                if (butttonPicture != null)
                {
                    butPicture.srcFrame = butttonPicture.getFrameNumber();
                    butPicture.srcID = (int)butttonPicture.getID();
                    butPicture.x = butttonPicture.getPosX();
                    butPicture.y = butttonPicture.getPosY();
                }

                int i;
                String[] rows = labelText.Split('\n');
                int alignY, alignX;
                TextParam txtParam;

                // Centres the text block vertically within the creation height. For example, with
                // totY 40, font.height 20 and acapo 20, one row gives 10 and two rows give 0.
                alignY = (totY - (font.height + acapo * (rows.Length - 1))) / 2;

                for (i = 0; i < rows.Length; i++)
                {
                    // The horizontal position uses the button's own labOffX, not the label's
                    // textPosX.
                    alignX = GraphicLib.getTextPosByAlign(textAlignH, totX, labOffX);
                    txtParam.x = alignX;
                    txtParam.y = labOffY + alignY + acapo * i;                    
                    txtParam.wMax = totX;
                    txtParam.txt = rows[i];
                    txtParam.align = textAlignH;
                    txtParam.txtCol = textColor;
                    txtParam.bkgCol = 0xff000000;
                    txtParam.font = font;
                    // The picture, if one is set, is drawn only together with the first row.
                    if ((i == 0) && (butPicture.srcID >= 0))
                        graphic.drawTextPictRect(id, txtParam, butPicture);
                    else
                        graphic.drawText(id, txtParam);
                }
            }

        }


        public void setTextColorForState(uint color, States state)
        {
            textColorForState[(int)state] = color;
            stateParamChanged = true;
        }

        /// <summary>
        /// Like setTextColorForState. States never given a colour keep the back colour the button
        /// had when the first one was set.
        /// </summary>
        public void setBackColorForState(uint color, States state)
        {
            if (backColorForState == null)
                backColorForState = new uint[] { backColor, backColor, backColor };
            backColorForState[(int)state] = color;
            stateParamChanged = true;
        }

        public States getState()
        {
            return currentState;
        }

        public void setState(States state)
        {
            // A repeated state is ignored unless a per-state colour has changed since the last
            // call.
            if ((state == currentState )&& (!stateParamChanged))
                return;
            stateParamChanged = false;
            // wasDisabled stops a second DISABLED from overwriting the saved flag with false,
            // since events are already off at that point. For example, an enabled button set to
            // DISABLED saves true, a second DISABLED keeps true, and DEFAULT then resubscribes.
            bool wasDisabled = (currentState == States.DISABLED);
            currentState = state;
            setTextColor(textColorForState[(int)state]);
            // Back colours change per state only after setBackColorForState has been called at
            // least once.
            if (backColorForState != null)
                setBackColor(backColorForState[(int)state]);

            if (state == States.DISABLED)
            {
                /* salva lo stato del mouse e toglilo */
                if (!wasDisabled)
                    mouseEventBeforeDisable = mouseDownEventEnabled;
                disableMouseDownEvent();
            }
            else  /* se era stato abilitato , riabilitatelo */
            {
                if (mouseEventBeforeDisable)
                    enableMouseDownEvent();
            }
         }

        public override void enableMouseDownEvent()
        {
            // While disabled, the request is only remembered, and the subscription happens when
            // setState leaves DISABLED.
            if (currentState != States.DISABLED)
            {
                base.enableMouseDownEvent();
                return;
            }
            mouseEventBeforeDisable = true;
        }

    }
}
