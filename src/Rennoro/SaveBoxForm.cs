/*
 * Extends the message box into a save dialog with Yes and No buttons and two mutually exclusive
 * options, each a toggle button with a label; getTipo reports the chosen option as 0 or 1.
 * ShowModal reuses the inherited Yes/No buttons and the same polling loop, selects the first
 * option and waits for fine. The option handlers it attaches are removed again in hideComponents.
 * initializeComponents enlarges the box before the base builds its controls, then stacks the two
 * option rows above the Yes/No buttons.
 */
using System.Threading;
using System.Collections.Generic;

using GUI;

namespace Rennoro {
    class SaveBoxForm : MessageBoxForm {
        /// <summary>
        /// 0 when the first option is selected and 1 for the second; ShowModal resets it to 0 on
        /// every call.
        /// </summary>
        private int tipo;
        private GUIButton b1;
        private GUIButton b2;
        private GUILabel l1;
        private GUILabel l2;

        public SaveBoxForm(GUIController gCtrl) : base(gCtrl) { }

        public int getTipo() {
            return tipo;
        }

        /// <summary>
        /// Unlike the inherited overloads, the message comes before the title here. opt1 and opt2
        /// replace the option label texts on every call.
        /// </summary>
        public void ShowModal(string msg, string title, string opt1, string opt2) {
            this.Show(msg, title);

            _mode = Mode.YESNO;
            _title = title;
            _message = msg;

            List<int>           validID = new List<int>();
            List<Panel.keyCode> keyHits = new List<Panel.keyCode>();

            this.SetIcon((int)MsgBoxIconID.INFO_ICON);

            tipo = 0;

            btnOk.setVisible(false); btnOk.disableMouseDownEvent();
            btnYes.setVisible(true); btnYes.enableMouseDownEvent();
            btnNo.setVisible(true);  btnNo.enableMouseDownEvent();
            validID.Add((int)btnYes.getID()); validID.Add((int)btnNo.getID());
            keyHits.Add(Panel.keyCode.KESC); keyHits.Add(Panel.keyCode.KENTER);
            drawButt();

            fine = false;

            gui.setModalGUIObj(validID);

            // radio
            validID.Add((int)b1.getID()); validID.Add((int)b2.getID());
            // hideComponents removes these handlers again, which keeps repeated dialogs from
            // stacking duplicate handlers on b1 and b2.
            b1.setVisible(true); b1.enableMouseDownEvent();
            b1.OnMouseDown += new GUIBase.MouseDownEventHandler(tipo_OnMouseDown); b1.draw();
            l1.setText(opt1); l1.setVisible(true); l1.draw();
            b2.setVisible(true); b2.enableMouseDownEvent();
            b2.OnMouseDown += new GUIBase.MouseDownEventHandler(tipo_OnMouseDown); b2.draw();
            l2.setText(opt2); l2.setVisible(true); l2.draw();

            // Simulates a click on b1, so every dialog opens with the first option selected and
            // tipo = 0.
            tipo_OnMouseDown(b1, 0, 0);
            GUIBase backGUIObj = gui.getActiveGUIObj();
            this.bgPanel.setFocus();


            //exec in this loop until user choice (result) 
            while (!fine) {
                gui.inputListener_proc();
                Program.panel.checkKeyHit();
                Thread.Sleep(25);
            }
            
            gui.setModalGUIObj(null);
            if (backGUIObj != null) backGUIObj.setFocus();

            this.Hide();
        }

        /// <summary>
        /// After the base cleanup, this also hides both option rows and detaches their handlers.
        /// </summary>
        protected override void hideComponents() {
            base.hideComponents();

            // radio
            b1.setVisible(false); b1.disableMouseDownEvent();
            b1.OnMouseDown -= new GUIBase.MouseDownEventHandler(tipo_OnMouseDown); b1.draw();
            l1.setVisible(false); l1.draw();
            b2.setVisible(false); b2.disableMouseDownEvent();
            b2.OnMouseDown -= new GUIBase.MouseDownEventHandler(tipo_OnMouseDown); b2.draw();
            l2.setVisible(false); l2.draw();
        }

        /// <summary>
        /// Any sender other than b1 counts as b2, so only the two option buttons may route here.
        /// Both states are set together, so exactly one option shows SELECTED.
        /// </summary>
        private void tipo_OnMouseDown(object sender, int x, int y) {
            GUIButton temp = (GUIButton)sender;
            if (temp == b1)
            {
                b1.setState(GUIButton.States.SELECTED);
                b2.setState(GUIButton.States.DEFAULT);
                b1.draw(); b2.draw();
                tipo = 0;
            }
            else {
                b1.setState(GUIButton.States.DEFAULT);
                b2.setState(GUIButton.States.SELECTED);
                b1.draw(); b2.draw();
                tipo = 1;
            }
        }

        /// <summary>
        /// w and h are set before the base call because the base computes every button position
        /// from them.
        /// </summary>
        protected override void initializeComponents() {
            w = 450;
            h = 300;
            base.initializeComponents();

            int labW = 260; int labH = 24;

            int posBtnX = x0 + (w - (xbBorder + labW + w_chk)) / 2;
            // With h_chk = 26 and xbBorder = 10, the first row sits 102 pixels above the Yes
            // button and the second row 66. The inherited checkbox row sits at 36, so 30 pixels
            // are left free below the options.
            int posBtnY = btnYes.getPosY() - 30 - 2 * (h_chk + xbBorder);
            int posLabX = posBtnX + w_chk + xbBorder;
            int posLabY = posBtnY;

            b1 = new GUIButton(gui);
            b1.init(bkgChkPanel, posBtnX, posBtnY, 2, 0);
            b1.setBackColor(bgColor);
            b1.setText("");
            b1.setVisible(false);

            l1 = new GUILabel(gui);
            l1.init("SAVE IN STANDARD FORMAT", posLabX, posLabY, 2, labW, labH, 0);
            l1.setBackColor(bgColor);
            l1.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            l1.setTextFont(new GL_Font("TitilliumMaps26L-250wt", labH));
            l1.setTextColor(txtColor);
            l1.setVisible(false);

            posBtnY = btnYes.getPosY() - 30 - (h_chk + xbBorder);
            posLabY = posBtnY;

            b2 = new GUIButton(gui);
            b2.init(bkgChkPanel, posBtnX, posBtnY, 2, 0);
            b2.setBackColor(bgColor);
            b2.setText("");
            b2.setVisible(false);

            l2 = new GUILabel(gui);
            l2.init("SAVE IN MIDERIO FORMAT", posLabX, posLabY, 2, labW, labH, 0);
            l2.setBackColor(bgColor);
            l2.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            l2.setTextFont(new GL_Font("TitilliumMaps26L-250wt", labH));
            l2.setTextColor(txtColor);
            l2.setVisible(false);
        }
    }
}
