/*
 * A notify box with a progress bar and a Cancel button below the message. Callers set Max, Min and
 * Value as work advances and poll the public abort flag. Clicking Cancel sets abort, and every
 * update call, made on each show and hide, clears it. The base constructor runs the overridden
 * initializeComponents and update, so the bar and button exist before this constructor body
 * subscribes the Cancel handler.
 */
using System;
using System.Threading;

using GUI;

namespace Rennoro
{
    internal class ProgressForm : NotifyBox
    {
        public bool abort;
        private GUIProgressBar gProgress;
        private GUIButton cancelBtn;

        public int Value
        {
            get
            {
                return this.gProgress.getCurrentValue();
            }
            set
            {
                this.gProgress.setCurrentValue(value);
                this.gui.inputListener_proc();
            }
        }

        public int Max
        {
            get
            {
                return this.gProgress.getMaxValue();
            }
            set
            {
                this.gProgress.setMaxValue(value);
            }
        }

        public int Min
        {
            set
            {
                this.gProgress.setMinValue(value);
            }
        }

        private int hSlider = 25;
        private uint colorButton = GraphicLib.RGB(160, 160, 180);
        protected int wButt = 48;
        protected int hButt = 50;

        /// <summary>
        /// closeOnClick is false, so clicks on the background, icon or message do not hide this
        /// box.
        /// </summary>
        public ProgressForm(GUIController gCtrl) : base(gCtrl, false)
        {
            this.SetIcon(1);
            this.cancelBtn.enableMouseDownEvent();
            this.cancelBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(this.cancelBtn_OnMouseDown);
        }

        protected override void update(bool val)
        {
            base.update(val);
            this.gProgress.setVisible(val);
            this.gProgress.draw();
            this.cancelBtn.setVisible(val);
            this.cancelBtn.draw();
            // Cleared on every show and hide, so a cancel from an earlier run does not carry over.
            this.abort = false;
        }

        public override void Show(string message, string title)
        {
            // Reset to 0 before the base Show so the bar starts empty each time.
            this.Value = 0;
            base.Show(message, title);
        }

        private void cancelBtn_OnMouseDown(System.Object sender, int x, int y)
        {
            this.cancelBtn.setState(GUIButton.States.SELECTED);
            this.cancelBtn.draw();
            this.abort = true;
            // Blocks the calling thread for 100 ms, keeping the selected look on screen before the
            // button returns to default.
            Thread.Sleep(100);
            this.cancelBtn.setState(GUIButton.States.DEFAULT);
            this.cancelBtn.draw();
        }

        protected override void initializeComponents()
        {
            base.initializeComponents();

            // With the defaults the button sits at x = 200 + (450 - 48) / 2 = 401 and y = 100 +
            // 250 - 10 - 50 = 290, keeping a 10-pixel margin at the bottom.
            int xButt = this.x0 + (this.w - this.wButt) / 2;
            int yButt = this.y0 + this.h - this.xbBorder - this.hButt;

            this.gProgress = new GUIProgressBar(gui);
            // The bar sits 10 pixels above the button: y = 290 - 10 - 25 = 255, x = 220, width 450
            // - 40 = 410.
            this.gProgress.init(this.colorButton, this.x0 + 2 * this.xbBorder, yButt - this.xbBorder - this.hSlider, 2, this.w - 4 * this.xbBorder, this.hSlider, 0);
            this.gProgress.setBorders(1, 1, 1);
            this.gProgress.initForeground(GraphicLib.RGB(255, 182, 0), this.w - 6, this.hSlider - 2);
            this.gProgress.setCurrentValue(0);
            this.gProgress.OnMouseDown += new GUIBase.MouseDownEventHandler(this.window_OnMouseDown);
            this.gProgress.setVisible(false);
            this.gProgress.draw();

            uint txtColorDefault = 0;
            uint txtColorSelected = 16777215;

            GUIPanel btnPanel = new GUIPanel(gui);
            btnPanel.init("progressform_btn_?.png", 1000, 400, 2, this.wButt, this.hButt, 2, true, 0);
            btnPanel.setVisible(false);
            btnPanel.draw();

            this.cancelBtn = new GUIButton(gui);
            this.cancelBtn.init(btnPanel, xButt, yButt, 2, 0);
            this.cancelBtn.setBackColor(this.bgColor);
            this.cancelBtn.setText("Cancel");
            this.cancelBtn.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            this.cancelBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 16));
            this.cancelBtn.setTextColorForState(txtColorDefault, GUIButton.States.DEFAULT);
            this.cancelBtn.setTextColorForState(txtColorSelected, GUIButton.States.SELECTED);
            this.cancelBtn.setState(GUIButton.States.DEFAULT);
            this.cancelBtn.setVisible(false);
            this.cancelBtn.draw();
        }

        protected override void window_OnMouseDown(System.Object sender, int x, int y)
        {
            this.Hide();
        }
    } // public class ProgressForm
} // namespace Rennoro
