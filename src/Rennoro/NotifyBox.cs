/*
 * Shows a message box made of a one-pixel border panel, a background panel, an icon, a title label
 * and a message label, all created hidden by the constructor. update(bool) sets the visibility of
 * all five parts together and redraws each one; the showComponents and hideComponents hooks call
 * it. When closeOnClick is set, showing subscribes a handler on the background, icon and message
 * that hides the box on a click. Hiding removes those handlers in every case.
 */
using System;

using GUI;

namespace Rennoro
{
    internal class NotifyBox : GUIView
    {
        protected GUIPanel bgPanel, bgPanelBorder;
        protected GUILabel gLabTitle;
        protected GUIPanel gImgIcon;
        protected GUILabel msgLabel;
        private bool closeOnClick;
        private static GUIPanel iconPanel = null;

        //Variabili per i colori
        protected uint txtColor;
     

        /// <summary>
        /// Called from the constructor, so it relies on the geometry fields below; their
        /// initializers have already run, since field initializers run before any constructor body.
        /// </summary>
        protected override void initializeComponents()
        {
            this.bgPanelBorder = new GUIPanel(gui);
            // The border panel is one pixel larger than the background on every side, so it shows
            // as a 1-pixel frame.
            this.bgPanelBorder.init(8146599, x0 - 1, y0 - 1, 2, 802, 482, 0);
            this.bgPanelBorder.setSize(w + 2, h + 2);
            this.bgPanelBorder.setVisible(false);
            this.bgPanelBorder.draw();

            this.bgPanel = new GUIPanel(gui);
            this.bgPanel.init("msgbox_bg.png", x0, y0, 2, 800, 480, 1, false, 0);
            this.bgPanel.setSize(w, h);
            this.bgPanel.setVisible(false);
            this.bgPanel.draw();

            // The icon panel is static: the first box loads the three-frame icon image and later
            // boxes reuse it; SetIcon picks the frame.
            if (iconPanel == null)
            {
                iconPanel = new GUIPanel(gui);
                iconPanel.init("msgbox_icon_?.png", 1000, 400, 2, szImage, szImage, 3, true, 0);
                iconPanel.setVisible(false);
                iconPanel.draw();
            }

            this.gImgIcon = new GUIPanel(gui);
            // The icon is inset xbBorder from the left and centered in the 46-pixel header: y =
            // 100 + (46 - 36) / 2 = 105 with the defaults.
            this.gImgIcon.init(iconPanel, this.x0 + this.xbBorder, this.y0 + (this.h_header - this.szImage) / 2, 2, 0);
            this.gImgIcon.setVisible(false);
            this.gImgIcon.draw();

            /* height of the title */
            int hTitle = 29;
            int xtTitle = this.x0 + xbBorder + this.szImage + this.xbBorder;
            int ytTitle = this.y0 + (this.h_header - hTitle ) / 2;
            // The title spans the width left after reserving border, icon and border on both
            // sides: 450 - 2 * 56 = 338 pixels, starting at x = 256.
            int wTitle = this.w - 2 * (xbBorder + this.szImage + this.xbBorder);
            this.gLabTitle = new GUILabel(this.gui);
            this.gLabTitle.setBackColor(this.bgColorTitle);
            this.gLabTitle.init("", xtTitle, ytTitle, 2, wTitle, hTitle, 0);
            this.gLabTitle.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            this.gLabTitle.setTextFont(new GL_Font("TitilliumMaps26L-750wt", hTitle));
            this.gLabTitle.setTextColor(this.txtColorTitle);
            
            this.msgLabel = new GUILabel(gui);
            this.msgLabel.init("", this.x0 + this.xbBorder, this.y0 + 55, 2, this.w - 2 * this.xbBorder, 80, 0);
            // With 26-pixel rows, three rows (78 pixels) fit in the 80-pixel label.
            this.msgLabel.setRowHeight(26);
            this.msgLabel.setBackColor(this.bgColor);
            this.msgLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            this.msgLabel.setTextFont(new GL_Font("TitilliumMaps26L-250wt", 24));
            this.msgLabel.setTextColor(this.txtColor);
            this.msgLabel.setVisible(false);
            this.msgLabel.draw(); 
        }

        private const int NUM_TXT_ROW_MESS = 3;

        protected const int zLevel = 2;

        protected int x0 = 200;
        protected int y0 = 100;
        protected int w = 450;
        protected int h = 250;
        protected int xbBorder = 10;
        protected int szImage = 36;
        private int h_header = 46;
        protected uint bgColor = 14603239;
        protected uint bgColorTitle = 5382276;
        protected uint txtColorTitle = 16777215;


        public NotifyBox(GUIController gCtrl, bool closeOnClick):base(gCtrl)
        {
            this.closeOnClick = closeOnClick;
            this.initializeComponents();
            // The box starts hidden; update is virtual, so a subclass that overrides it must
            // create its own parts in initializeComponents first.
            this.update(false);
        }

        protected virtual void update(bool val)
        {
            this.bgPanelBorder.setVisible(val);
            this.bgPanelBorder.draw();
            
            this.bgPanel.setVisible(val);
            this.bgPanel.draw();
            
            this.msgLabel.setVisible(val);
            this.msgLabel.draw();
            
            this.gLabTitle.setVisible(val);
            this.gLabTitle.draw();

            this.gImgIcon.setVisible(val);
            this.gImgIcon.draw();
        }

        public void SetMessage(string message, string title)
        {
            this.gLabTitle.setText(title);
            this.msgLabel.setText(message);
            this.gLabTitle.draw();
            this.msgLabel.draw();
        }

        public void SetOnlyMessage(string message)
        {
            this.msgLabel.setText(message);
            this.msgLabel.draw();
        }

        public void SetOnlyTitle(string title)
        {
            this.gLabTitle.setText(title);
            this.gLabTitle.draw();
        }

        /// <summary>
        /// Text is set before showing; if the box is already visible, only the text is redrawn,
        /// because Show then does nothing.
        /// </summary>
        public virtual void Show(string message, string title)
        {
            this.SetMessage(message, title);
            this.Show();
        }

        protected override void showComponents()
        {
            this.update(true);
            if (closeOnClick)
            {
                this.bgPanel.enableMouseDownEvent();
                this.bgPanel.OnMouseDown += new GUIBase.MouseDownEventHandler(this.window_OnMouseDown);
                this.gImgIcon.enableMouseDownEvent();
                this.gImgIcon.OnMouseDown += new GUIBase.MouseDownEventHandler(this.window_OnMouseDown);
                this.msgLabel.enableMouseDownEvent();
                this.msgLabel.OnMouseDown += new GUIBase.MouseDownEventHandler(this.window_OnMouseDown);
            }
        }

        protected override void hideComponents()
        {
            this.update(false);
            this.bgPanel.disableMouseDownEvent();
            // A new delegate for the same method and target compares equal to the one added, so
            // this removes the earlier subscription.
            this.bgPanel.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.window_OnMouseDown);
            this.gImgIcon.disableMouseDownEvent();
            this.gImgIcon.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.window_OnMouseDown);
            this.msgLabel.disableMouseDownEvent();
            this.msgLabel.OnMouseDown -= new GUIBase.MouseDownEventHandler(this.window_OnMouseDown);
        }

        protected virtual void window_OnMouseDown(System.Object sender, int x, int y)
        {
            this.Hide();
        }

        public void SetIcon(int icon)
        {
            this.gImgIcon.setFrameNumber(icon);
            this.gImgIcon.draw();
        }

        public void redrawAll()
        {
            if (this.isVisible())
            {
                this.bgPanelBorder.forceDraw();
                this.bgPanel.forceDraw();
                this.msgLabel.forceDraw();
                this.gLabTitle.forceDraw();
                this.gImgIcon.forceDraw();
            }
        }
    } // public class NotifyBox
} // namespace Rennoro
