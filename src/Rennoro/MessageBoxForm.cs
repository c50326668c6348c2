/*
 * Shows a blocking message dialog with an icon and either an OK button or a Yes/No pair, plus an
 * optional "Don't ask again" checkbox, and returns the answer through public fields. ShowModal
 * sets up the buttons for the chosen mode and registers their IDs as the modal set with the GUI
 * controller. It then polls input on the calling thread until a button path sets fine, clears the
 * modal set, gives focus back to the earlier object and hides the box. Button handlers are
 * attached in showComponents and detached in hideComponents. initializeComponents builds and
 * positions every control, and two static image panels are shared across instances.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using GUI;

namespace Rennoro {
    class MessageBoxForm : NotifyBox {
        public enum Mode {
            YESNO, OK
        }

        public enum Icon { 
            WARNING, ERROR, INFO
        }

        /// <summary>
        /// True after Yes or OK, false after No; it is only meaningful once ShowModal has returned.
        /// </summary>
        public bool result;
        /// <summary>
        /// Exit flag of the ShowModal polling loop: ShowModal clears it, and OkPressed, NoPressed
        /// and the Yes handler set it.
        /// </summary>
        public bool fine;
        /// <summary>
        /// True while the checkbox is in its DEFAULT state and false when it shows SELECTED;
        /// ShowModal resets it to true only when the checkbox is shown, otherwise it keeps its last
        /// value.
        /// </summary>
        public bool askAgain = true;
        
        protected Mode _mode;

        /// <summary>
        /// Keeps the unformatted text, including any "&lt;VAL&gt;" placeholder, so changeStringVal
        /// can substitute into it again and again.
        /// </summary>
        protected string _message;
        protected string _title;

        protected GUIButton btnOk;
        protected GUIButton btnYes;
        protected GUIButton btnNo;
        private GUIButton askAgainBtn;
        private GUILabel askAgainLab;

        /// <summary>
        /// Static, so the checkbox image panel is created once and shared by every instance,
        /// including derived dialogs that reuse it for their own toggle buttons.
        /// </summary>
        protected static GUIPanel bkgChkPanel;
        private static GUIPanel bgBtnPanel;
        protected int wButt = 48;
        protected int hButt = 50;
        protected int w_chk = 24;
        protected int h_chk = 26;

        public MessageBoxForm(GUIController gCtrl) : base(gCtrl, false) { }

        protected void drawButt() {
            btnNo.draw();
            btnYes.draw();
            btnOk.draw();
        }

        /// <summary>
        /// Shows or hides all three buttons together with the base box and redraws them, whatever
        /// the current mode.
        /// </summary>
        protected override void update(bool val) {
            base.update(val);

            btnNo.setVisible(val);
            btnYes.setVisible(val);
            btnOk.setVisible(val);
            drawButt();
        }

        /// <summary>
        /// Handlers added here are removed in hideComponents with equal delegates; a second show
        /// without the matching hide would attach another copy and fire each handler twice. The
        /// checkbox and its label share one handler, so clicking either toggles askAgain.
        /// </summary>
        protected override void showComponents() {
            base.showComponents();
            btnOk.OnMouseDown += new GUIBase.MouseDownEventHandler(OkButt_OnMouseDown);
            btnYes.OnMouseDown += new GUIBase.MouseDownEventHandler(YesButt_OnMouseDown);
            btnNo.OnMouseDown += new GUIBase.MouseDownEventHandler(NoButt_OnMouseDown);
            askAgainBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(askAgainBtn_OnMouseDown);
            askAgainLab.OnMouseDown += new GUIBase.MouseDownEventHandler(askAgainBtn_OnMouseDown);
        }

        /// <summary>
        /// Each click flips askAgain and redraws the new value: DEFAULT for true, SELECTED for
        /// false.
        /// </summary>
        void askAgainBtn_OnMouseDown(object sender, int x, int y) {
            askAgain = !askAgain;
            if (askAgain) {
                askAgainBtn.setState(GUIButton.States.DEFAULT); askAgainBtn.draw();
                
            } else {
                askAgainBtn.setState(GUIButton.States.SELECTED); askAgainBtn.draw();
            }
        }

        /// <summary>
        /// Besides detaching handlers, this hides and redraws the checkbox and its label itself,
        /// since update only covers the three main buttons.
        /// </summary>
        protected override void hideComponents() {
            base.hideComponents();
            btnOk.disableMouseDownEvent();
            btnOk.OnMouseDown -= new GUIBase.MouseDownEventHandler(OkButt_OnMouseDown);
            btnYes.disableMouseDownEvent();
            btnYes.OnMouseDown -= new GUIBase.MouseDownEventHandler(YesButt_OnMouseDown);
            btnNo.disableMouseDownEvent();
            btnNo.OnMouseDown -= new GUIBase.MouseDownEventHandler(NoButt_OnMouseDown);
            askAgainBtn.setVisible(false); askAgainLab.setVisible(false);
            askAgainBtn.disableMouseDownEvent();
            askAgainLab.disableMouseDownEvent();
            askAgainBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(askAgainBtn_OnMouseDown);
            askAgainLab.OnMouseDown -= new GUIBase.MouseDownEventHandler(askAgainBtn_OnMouseDown);
            askAgainBtn.draw(); askAgainLab.draw();
        }

        /// <summary>
        /// The shorter overloads fill in the title "Message", Mode.OK and Icon.INFO, and all of
        /// them end in the five-argument ShowModal.
        /// </summary>
        public void ShowModal(string message) {
            this.ShowModal("Message", message, Mode.OK, Icon.INFO);
        }

        public void ShowModal(string title, string message) {
            this.ShowModal(title, message, Mode.OK, Icon.INFO);
        }

        public void ShowModal(string title, string message, Mode mode) {
            this.ShowModal(title, message, mode, Icon.INFO);
        }

        /// <summary>
        /// Reports a corrupt file with a title carrying ExtractInterface.LoadingErrorCode, an error
        /// icon and only an OK button.
        /// </summary>
        public void ShowErrorLoadingFile(string file) {
            this.ShowModal(
                string.Format("Corrupted File: Error {0}", ExtractInterface.LoadingErrorCode), 
                string.Format("File {0} is corrupted\nDon't use this file", file), 
                Mode.OK, Icon.ERROR);
        }

        public void ShowModal(string title, string message, Mode mode, Icon icon) { this.ShowModal(title, message, mode, icon, false); }
        /// <summary>
        /// Blocks until the user answers. The displayed text has "&lt;VAL&gt;" replaced by "0.0",
        /// so "Done &lt;VAL&gt;%" appears as "Done 0.0%" until changeStringVal is called.
        /// </summary>
        public void ShowModal(string title, string message, Mode mode, Icon icon, bool showAskAgainBtn) {
            this.Show(message.Replace("<VAL>", "0.0"), title);

            _mode = mode;
            _title = title;
            _message = message;

            // Collects the IDs of the controls that stay active while the box is modal, and is
            // handed to gui.setModalGUIObj.
            List<int>           validID = new List<int>();
            List<Panel.keyCode> keyHits = new List<Panel.keyCode>();

            switch (icon) {
                case Icon.ERROR:
                    this.SetIcon((int)MsgBoxIconID.ERROR_ICON);
                    break;
                case Icon.WARNING:
                    this.SetIcon((int)MsgBoxIconID.WARNING_ICON);
                    break;
                case Icon.INFO:
                    this.SetIcon((int)MsgBoxIconID.INFO_ICON);
                    break;
            }

            // Only the buttons of the chosen mode are visible and take mouse events, so in OK mode
            // the hidden Yes and No buttons cannot end the loop.
            switch (mode) {
                case Mode.OK:
                    btnOk.setVisible(true);  btnOk.enableMouseDownEvent();
                    btnYes.setVisible(false);btnYes.disableMouseDownEvent();
                    btnNo.setVisible(false); btnNo.disableMouseDownEvent();
                    validID.Add((int)btnOk.getID()); keyHits.Add(Panel.keyCode.KENTER);
                    break;
                case Mode.YESNO:
                    btnOk.setVisible(false); btnOk.disableMouseDownEvent();
                    btnYes.setVisible(true); btnYes.enableMouseDownEvent();
                    btnNo.setVisible(true);  btnNo.enableMouseDownEvent();
                    validID.Add((int)btnYes.getID()); validID.Add((int)btnNo.getID());
                    keyHits.Add(Panel.keyCode.KESC); keyHits.Add(Panel.keyCode.KENTER);
                    break;
            }
            drawButt();

            // The checkbox always opens in the DEFAULT (ask again) state. Both it and its label
            // join the modal set, so a click on either still reaches askAgainBtn_OnMouseDown.
            if (showAskAgainBtn) {
                askAgain = true;
                askAgainBtn.setVisible(true); askAgainBtn.enableMouseDownEvent();
                askAgainLab.setVisible(true); askAgainLab.enableMouseDownEvent();
                if (askAgain) {
                    askAgainBtn.setState(GUIButton.States.DEFAULT);
                }
                else {
                    askAgainBtn.setState(GUIButton.States.SELECTED);
                }
                askAgainBtn.draw(); askAgainLab.draw();
                

                validID.Add((int)askAgainBtn.getID()); validID.Add((int)askAgainLab.getID());
            }
            else {
                askAgainBtn.setVisible(false); askAgainBtn.disableMouseDownEvent(); askAgainLab.setVisible(false); askAgainLab.disableMouseDownEvent();
                askAgainBtn.draw(); askAgainLab.draw();
            }

            fine = false;

            // The active object is saved before the box takes focus, so that same object can get
            // focus back after the user answers.
            GUIBase backGUIObj = gui.getActiveGUIObj();
            this.bgPanel.setFocus();
            gui.setModalGUIObj(validID);
            
            //exec in this loop until user choice (result) 
            while (!fine) {
                // Polls GUI and keyboard input every 25 ms on the calling thread; there is no
                // timeout, and the loop ends only when fine becomes true.
                gui.inputListener_proc();
                Program.panel.checkKeyHit();
                Thread.Sleep(25);
            }
            
            // Null ends the modal restriction before focus is restored and the box is hidden.
            gui.setModalGUIObj(null);
            if (backGUIObj != null) backGUIObj.setFocus();

            this.Hide();
        }

        private void NoButt_OnMouseDown(object sender, int x, int y) {    
            this.NoPressed();
        }

        /// <summary>
        /// Same press flash and outcome as OkPressed: result becomes true and the loop exits.
        /// </summary>
        private void YesButt_OnMouseDown(object sender, int x, int y) {
            btnYes.setState(GUIButton.States.SELECTED);
            btnYes.draw();
            System.Threading.Thread.Sleep(100);
            btnYes.setState(GUIButton.States.DEFAULT);
            btnYes.draw();

            this.result = true;
            this.fine = true;
        }

        /// <summary>
        /// Shows the button SELECTED for 100 ms, blocking the thread, then sets result to true and
        /// ends the loop. Being public, it can close the box without a mouse event.
        /// </summary>
        public void OkPressed() {
            btnOk.setState(GUIButton.States.SELECTED);
            btnOk.draw();
            System.Threading.Thread.Sleep(100);
            btnOk.setState(GUIButton.States.DEFAULT);
            btnOk.draw();

            this.result = true;
            this.fine = true;
        }

        /// <summary>
        /// Always substitutes into the original _message, so repeated calls replace the value
        /// rather than stack it: with "Done &lt;VAL&gt;%", calling it with "40" and then "75" shows
        /// "Done 75%".
        /// </summary>
        public void changeStringVal(string val) {
            this.msgLabel.setText(_message.Replace("<VAL>", val));
            msgLabel.draw();
        }

        /// <summary>
        /// Mirror of OkPressed, but it leaves result false.
        /// </summary>
        public void NoPressed() {
            btnNo.setState(GUIButton.States.SELECTED);
            btnNo.draw();
            System.Threading.Thread.Sleep(100);
            btnNo.setState(GUIButton.States.DEFAULT);
            btnNo.draw();

            this.result = false;
            this.fine = true;
        }

        private void OkButt_OnMouseDown(object sender, int x, int y) {
            OkPressed();
        }

        /// <summary>
        /// Builds every control hidden. The static image panels are created only by the first
        /// instance and reused after that.
        /// </summary>
        protected override void initializeComponents() {
            base.initializeComponents();
            uint txtCol = 0x00000000;
            uint txtCol_sel = 0xFFFFFF;

            if (bgBtnPanel == null) {
                bgBtnPanel = new GUIPanel(gui);
                bgBtnPanel.init("msgbox_btn_?.png", 1000, 400, 2, wButt, hButt, 2, true, 0);
                bgBtnPanel.setVisible(false);
                bgBtnPanel.draw();
            }
            // OK is centred horizontally and sits hButt above the bottom border; with w = 400 it
            // spans x0 + 176 to x0 + 224.
            int posX = x0 + (w - wButt) / 2;
            int posY = y0 + h - xbBorder - hButt;
            btnOk = new GUIButton(gui);
            btnOk.init(bgBtnPanel, posX, posY, 2, 0);
            btnOk.setBackColor(bgColor);
            btnOk.setText("OK");
            btnOk.setHorizAlign(6);
            btnOk.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            btnOk.setTextColorForState(txtCol, GUIButton.States.DEFAULT);
            btnOk.setTextColorForState(txtCol_sel, GUIButton.States.SELECTED);
            btnOk.setState(GUIButton.States.DEFAULT);
            btnOk.setVisible(false);
            btnOk.draw();

            // Yes and No sit symmetrically about the centre: with w = 400, wButt = 48 and xbBorder
            // = 10, Yes spans x0 + 118 to x0 + 166 and No spans x0 + 234 to x0 + 282, each 34
            // pixels from x0 + 200.
            posX = x0 + w / 2 - wButt - xbBorder - wButt / 2;
            btnYes = new GUIButton(gui);
            btnYes.init(bgBtnPanel, posX, posY, 2, 0);
            btnYes.setBackColor(bgColor);
            btnYes.setText("YES");
            btnYes.setHorizAlign(6);
            btnYes.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            btnYes.setTextColorForState(txtCol, GUIButton.States.DEFAULT);
            btnYes.setTextColorForState(txtCol_sel, GUIButton.States.SELECTED);
            btnYes.setState(GUIButton.States.DEFAULT);
            btnYes.setVisible(false);
            btnYes.draw();

            posX = x0 + w / 2 + xbBorder + wButt / 2;
            btnNo = new GUIButton(gui);
            btnNo.init(bgBtnPanel, posX, posY, 2, 0);
            btnNo.setBackColor(bgColor);
            btnNo.setText("NO");
            btnNo.setHorizAlign(6);
            btnNo.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            btnNo.setTextColorForState(txtCol, GUIButton.States.DEFAULT);
            btnNo.setTextColorForState(txtCol_sel, GUIButton.States.SELECTED);
            btnNo.setState(GUIButton.States.DEFAULT);
            btnNo.setVisible(false);
            btnNo.draw();

            int labW = 150; int labH = 24;
            if (bkgChkPanel == null) {
                bkgChkPanel = new GUIPanel(gui);
                bkgChkPanel.init("msgbox_chk_?.png", 1000, labW, 2, w_chk, h_chk, 2, true, 0);
                bkgChkPanel.setVisible(false);
                bkgChkPanel.draw();
            }
            // Centres the checkbox, a border gap and the 150-pixel label as one group. The row
            // sits one checkbox height plus a border above the Yes button, so btnYes must already
            // be positioned.
            int posBtnX = x0 + (w - (xbBorder + labW + w_chk)) / 2;
            int posBtnY = btnYes.getPosY() - (h_chk + xbBorder);
            int posLabX = posBtnX + w_chk + xbBorder;
            int posLabY = posBtnY;

            askAgainBtn = new GUIButton(gui);
            askAgainBtn.init(bkgChkPanel, posBtnX, posBtnY, 2, 0);
            askAgainBtn.setBackColor(bgColor);
            askAgainBtn.setText("");
            askAgainBtn.setVisible(false);

            askAgainLab = new GUILabel(gui);
            askAgainLab.init("Don't ask again", posLabX, posLabY, 2, labW, labH, 0);
            askAgainLab.setBackColor(bgColor);
            askAgainLab.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            askAgainLab.setTextFont(new GL_Font("TitilliumMaps26L-250wt", labH));
            askAgainLab.setTextColor(txtColor);
            askAgainLab.setVisible(false);
        }
    }
}
