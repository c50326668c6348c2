/*
 * Shows a bar of four toggle buttons and a close icon along the bottom of a 480-pixel-high area,
 * and keeps each button's highlight in step with the engine's state. initializeComponents creates
 * every widget hidden. showComponents refreshes the highlights from the engine, shows the widgets
 * and attaches the mouse handlers, and hideComponents hides them and detaches the same handlers. A
 * click calls the engine and then redraws the affected buttons from what the engine now reports,
 * so the highlight is never flipped locally. setEngine must be called before the view is first
 * shown, because engine starts null and the refresh reads it.
 */
using System;
using GUI;

namespace Rennoro
{
    class GotoForm : GUIView
    {
        /// <summary>
        /// Pixel sizes shared by xPosButton, yPosButton and the exit icon placement; y0 is derived
        /// from hPanel, so changing hPanel moves the panel and every button together.
        /// </summary>
        int zLevel = 2;
        int hPanel = 75;
        int wPanel = 800;
        int spaceBtn = 20;
        const int wButtton = 161;
        const int hButton = 54;
        GUIPanel background;
        GUIButton buttonXfade;
        GUIButton buttonImmed;
        GUIButton buttonWizard;
        GUIButton buttonShort;
        GUIPanel buttonExit;
        /// <summary>
        /// Top-left corner of the bar, set in initializeComponents; every vertical position below
        /// is computed from y0.
        /// </summary>
        int y0;
        int x0;
        /// <summary>
        /// Never assigned here, so it keeps its default of zero and that value is passed to every
        /// init call.
        /// </summary>
        byte display;

        public int selSlider = 0;
        Engine engine = null;

        /// <summary>
        /// Left edge of the button in slot i: one spaceBtn gap before each of the first three
        /// buttons, and no extra gap before slot 3. With spaceBtn 20 and width 161: slot 0 is 20,
        /// slot 1 is 201, slot 2 is 382, and slot 3 is 20*3+483 = 543, exactly where slot 2 ends,
        /// so the last two buttons touch.
        /// </summary>
        int xPosButton(int i)
        {
            int nrbtnsp = 0;
            if (i == 3)
            {
                nrbtnsp = -1;
            }
            int pos = spaceBtn * (i + nrbtnsp + 1) + wButtton * i;
            return pos;
        }
        /// <summary>
        /// Centres a button vertically in the bar: with y0 405 and (75-54)/2 = 10 by integer
        /// division, every button's top is at 415.
        /// </summary>
        int yPosButton() { int posy = (y0 + (hPanel - hButton) / 2); return posy; }

        public GotoForm(GUIController gCtrl) : base(gCtrl) { initializeComponents(); }
        
        public void setEngine(Engine e) {
            engine = e;
        }

        /// <summary>
        /// Places a button with fixed colours, centred text and a set font at slot i on the given
        /// background, then draws it once.
        /// </summary>
        GUIButton createButton(int i, GUIPanel buttonBkg, string text)
        {
            uint basefont = GraphicLib.RGB(230, 230, 230);
            uint buttonSelected = GraphicLib.RGB(26, 26, 26);
            uint buttonDisabled = GraphicLib.RGB(26, 26, 26);
            uint backColor = GraphicLib.RGB(26, 26, 26);
            GL_Font tf = new GL_Font("TitilliumMaps26L-750wt", 24);

            
            GUIButton b = new GUIButton(gui);
            b.init(buttonBkg, xPosButton(i), yPosButton(), zLevel, display);
            b.setTextColorForState(basefont, GUIButton.States.DEFAULT);
            b.setTextColorForState(buttonSelected, GUIButton.States.SELECTED);
            b.setTextColorForState(buttonDisabled, GUIButton.States.DISABLED);
            b.setBackColor(backColor);
            b.setText(text);
            b.setHorizAlign(GraphicLib.TEXT_ALIGN_CENTER);
            b.setTextFont(tf);
            b.draw();
            return b;
        }
        
        protected override void initializeComponents()
        {
            // With hPanel 75 this gives y0 = 405, so the bar's bottom edge lands on y 480.
            y0 = 480 - hPanel;
            x0 = 0;
            uint panelColor = 16758272u;
            uint basefont = 16777215u;
            uint defaultFont = 5579905u;
            GL_Font tf = new GL_Font("TitilliumMaps26L-750wt", 24);
            int marginDx = -45;

            // The background and every button below are created hidden and drawn once, so nothing
            // appears until showall(true) makes them visible.
            background = new GUIPanel(gui);
            background.init(panelColor, x0, y0, zLevel, wPanel, hPanel, display);
            background.setVisible(false);
            background.draw();

            GUIPanel wizardBkg;
            GUIPanel shortBkg;
            GUIPanel xfadeBkg;
            GUIPanel immedBkg;
            wizardBkg = new GUIPanel(gui);
            wizardBkg.init("jumpbar_wizard_?.png", 1100, 100, zLevel, wButtton, hButton, 2, true, display);
            wizardBkg.setVisible(false);
            wizardBkg.draw();
            buttonWizard = new GUIButton(gui);
            
            buttonWizard.init(wizardBkg, xPosButton(0), yPosButton(), zLevel, display);
            buttonWizard.setBackColor(panelColor);
            buttonWizard.setTextColorForState(defaultFont, GUIButton.States.DEFAULT);
            buttonWizard.setTextColorForState(basefont, GUIButton.States.SELECTED);
            buttonWizard.setTextColorForState(basefont, GUIButton.States.DISABLED);
            // The offset, alignment, font and state colours set here are repeated in all four
            // button blocks, so a visual change must be made in each block.
            buttonWizard.setTextOffsetX(marginDx);
            buttonWizard.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            buttonWizard.setTextFont(tf);
            buttonWizard.setText("WIZARD");

            // Starts in DEFAULT; the real highlight is applied later by RefreshLed when the view
            // is shown.
            buttonWizard.setState(GUIButton.States.DEFAULT);
            buttonWizard.setVisible(false);
            buttonWizard.draw();
            
            Program.help.add(buttonWizard, "wizard");

            shortBkg = new GUIPanel(gui);
            shortBkg.init("jumpbar_short_?.png", 1100, 100, zLevel, wButtton, hButton, 2, true, display);
            shortBkg.setVisible(false);
            shortBkg.draw();
            buttonShort = new GUIButton(gui);
            buttonShort.init(shortBkg, xPosButton(1), yPosButton(), zLevel, display);
            buttonShort.setBackColor(panelColor);
            buttonShort.setTextColorForState(defaultFont, GUIButton.States.DEFAULT);
            buttonShort.setTextColorForState(basefont, GUIButton.States.SELECTED);
            buttonShort.setTextColorForState(basefont, GUIButton.States.DISABLED);
            buttonShort.setTextOffsetX(marginDx);
            buttonShort.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            buttonShort.setTextFont(tf);
            buttonShort.setText("SHORT");
            buttonShort.setState(GUIButton.States.DEFAULT);
            buttonShort.setVisible(false);
            buttonShort.draw();
            
            
            Program.help.add(buttonShort, "short");

            xfadeBkg = new GUIPanel(gui);
            xfadeBkg.init("jumpbar_xfade_?.png", 1100, 100, zLevel, wButtton, hButton, 2, true, display);
            xfadeBkg.setVisible(false);
            xfadeBkg.draw();
            buttonXfade = new GUIButton(gui);
            buttonXfade.init(xfadeBkg, xPosButton(2), yPosButton(), zLevel, display);
            buttonXfade.setBackColor(panelColor);
            buttonXfade.setTextColorForState(defaultFont, GUIButton.States.DEFAULT);
            buttonXfade.setTextColorForState(basefont, GUIButton.States.SELECTED);
            buttonXfade.setTextColorForState(basefont, GUIButton.States.DISABLED);
            buttonXfade.setTextOffsetX(marginDx);
            buttonXfade.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            buttonXfade.setTextFont(tf);
            buttonXfade.setText("X-FADE");
            buttonXfade.setState(GUIButton.States.DEFAULT);
            buttonXfade.setVisible(false);
            buttonXfade.draw();
            
            Program.help.add(buttonXfade, "xfade");

            immedBkg = new GUIPanel(gui);
            immedBkg.init("jumpbar_immed_?.png", 1100, 100, zLevel, wButtton, hButton, 2, true, display);
            immedBkg.setVisible(false);
            immedBkg.draw();
            buttonImmed = new GUIButton(gui);
            buttonImmed.init(immedBkg, xPosButton(3), yPosButton(), zLevel, display);
            buttonImmed.setBackColor(panelColor);
            buttonImmed.setTextColorForState(defaultFont, GUIButton.States.DEFAULT);
            buttonImmed.setTextColorForState(basefont, GUIButton.States.SELECTED);
            buttonImmed.setTextColorForState(basefont, GUIButton.States.DISABLED);
            buttonImmed.setTextOffsetX(marginDx);
            buttonImmed.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            buttonImmed.setTextFont(tf);
            buttonImmed.setText("IMMEDIATE");
            buttonImmed.setState(GUIButton.States.DEFAULT);
            buttonImmed.setVisible(false);
            buttonImmed.draw();
            Program.help.add(buttonImmed, "immediate");

            // The close icon is pinned to the right end: x = 800-32-20 = 748, and y = 405 +
            // (75-33)/2 = 426.
            int wExitButton = 32;
            int hExitButton = 33;
            int xExit = wPanel - wExitButton - spaceBtn;
            int yExit = this.y0 + (hPanel - hExitButton) / 2;
            buttonExit = new GUIPanel(gui);
            buttonExit.init("jumpbar_close.png", xExit, yExit, zLevel, wExitButton, hExitButton, 0, true, display);
            buttonExit.setVisible(false);
            buttonExit.draw();
        }


        void buttonExit_OnMouseDown(object sender, int x, int y) { Hide(); }

        /// <summary>
        /// Sets visibility on every widget first and only then redraws each one, so show and hide
        /// both go through this single path.
        /// </summary>
        void showall(bool val)
        {
            background.setVisible(val);

            buttonXfade.setVisible(val);
            buttonImmed.setVisible(val);
            buttonWizard.setVisible(val);
            buttonShort.setVisible(val);
            buttonExit.setVisible(val);
            background.draw();
            buttonXfade.draw();
            buttonImmed.draw();
            buttonWizard.draw();
            buttonShort.draw();
            buttonExit.draw();
        }
         
         /// <summary>
         /// RefreshLed runs before showall so the buttons already carry the engine's current states
         /// when they first become visible.
         /// </summary>
         protected override void showComponents()
        {
            RefreshLed();
            showall(true);
 
            // Handlers are attached on every show and detached on every hide, so each button
            // reacts only while the bar is visible and each handler stays attached once.
            buttonWizard.enableMouseDownEvent();
            buttonWizard.OnMouseDown += new GUIBase.MouseDownEventHandler(buttonWizard_OnMouseDown);

            buttonShort.enableMouseDownEvent();
            buttonShort.OnMouseDown += new GUIBase.MouseDownEventHandler(buttonShort_OnMouseDown);

            buttonXfade.enableMouseDownEvent();
            buttonXfade.OnMouseDown += new GUIBase.MouseDownEventHandler(buttonXfade_OnMouseDown);

            buttonImmed.enableMouseDownEvent();
            buttonImmed.OnMouseDown += new GUIBase.MouseDownEventHandler(buttonImmed_OnMouseDown);

            buttonExit.enableMouseDownEvent();
            buttonExit.OnMouseDown += new GUIBase.MouseDownEventHandler(buttonExit_OnMouseDown);
        }
               
         /// <summary>
         /// Removing a freshly built delegate works because C# matches delegates by target and
         /// method, so these lines detach exactly the handlers added in showComponents.
         /// </summary>
         protected override void hideComponents()
         {
             showall(false);

             buttonWizard.disableMouseDownEvent();
             buttonWizard.OnMouseDown -= new GUIBase.MouseDownEventHandler(buttonWizard_OnMouseDown);

             buttonShort.disableMouseDownEvent();
             buttonShort.OnMouseDown -= new GUIBase.MouseDownEventHandler(buttonShort_OnMouseDown);

             buttonXfade.disableMouseDownEvent();
             buttonXfade.OnMouseDown -= new GUIBase.MouseDownEventHandler(buttonXfade_OnMouseDown);

             buttonImmed.disableMouseDownEvent();
             buttonImmed.OnMouseDown -= new GUIBase.MouseDownEventHandler(buttonImmed_OnMouseDown);

             buttonExit.disableMouseDownEvent();
             buttonExit.OnMouseDown -= new GUIBase.MouseDownEventHandler(buttonExit_OnMouseDown);
         }

        /// <summary>
        /// Reads the current engine state for all four buttons; each draw method chooses SELECTED
        /// or DEFAULT and redraws only its own button.
        /// </summary>
        void RefreshLed()
        {
            drawWizardBtn();
            drawShortBtn();
            drawXfadeBtn();
            drawImmedBtn();
        }

        /// <summary>
        /// Maps a panel key to its button, sets the state and redraws it immediately, so callers
        /// never need a separate draw.
        /// </summary>
        void ButtonSetState(PanelTouch.virtualKey key, GUIButton.States val)
        {
            switch (key)
            {
            case PanelTouch.virtualKey.KCROSSF:
                buttonXfade.setState(val);
                buttonXfade.draw();
                break;
            case PanelTouch.virtualKey.KIMMEDIATE:
                buttonImmed.setState(val);
                buttonImmed.draw();
                break;
            case PanelTouch.virtualKey.KWIZARD:
                buttonWizard.setState(val);
                buttonWizard.draw();
                break;
            case PanelTouch.virtualKey.KSHORT_LONG:
                buttonShort.setState(val);
                buttonShort.draw();
                break;
            // Any key other than the four bar keys is a programming error and throws.
            default:
                throw new Exception("Codice Tasto Luminoso banda non acora definito");
            }
         }
         
         /// <summary>
         /// Highlighted while the sound board's Wizard flag is true.
         /// </summary>
         void drawWizardBtn()
        {
            if (engine.soundBoard.Wizard)
            {
                ButtonSetState(PanelTouch.virtualKey.KWIZARD, GUIButton.States.SELECTED);
            }
            else
            {
                ButtonSetState(PanelTouch.virtualKey.KWIZARD, GUIButton.States.DEFAULT);
            }
        }
        /// <summary>
        /// Toggles in the engine, then reads the flag back, so the button shows the engine's
        /// result.
        /// </summary>
        void buttonWizard_OnMouseDown(object sender, int x, int y) { engine.DoToggleWizard(); drawWizardBtn(); }

        /// <summary>
        /// Highlighted while the sound board's Short flag is true.
        /// </summary>
        void drawShortBtn()
        {
            if (engine.soundBoard.Short)
            {
                ButtonSetState(PanelTouch.virtualKey.KSHORT_LONG, GUIButton.States.SELECTED);
            }
            else
            {
                ButtonSetState(PanelTouch.virtualKey.KSHORT_LONG, GUIButton.States.DEFAULT);
            }
        }
        void buttonShort_OnMouseDown(object sender, int x, int y) { engine.DoToggleShort(); drawShortBtn(); }

        /// <summary>
        /// X-fade and immediate are both checked against the single value from getCueMode, so at
        /// most one of the two can be highlighted.
        /// </summary>
        void drawXfadeBtn()
        {
            if (engine.getCueMode() == CueingMode.CROSS_FADE)
            {
                ButtonSetState(PanelTouch.virtualKey.KCROSSF, GUIButton.States.SELECTED);
            }
            else
            {
                ButtonSetState(PanelTouch.virtualKey.KCROSSF, GUIButton.States.DEFAULT);
            }
        }
        /// <summary>
        /// Both cue buttons are redrawn because switching the mode must also clear the previously
        /// selected one; redrawing only x-fade would leave immediate lit as well.
        /// </summary>
        void buttonXfade_OnMouseDown(object sender, int x, int y) { 
            engine.SetCrossFadeCueingMode();
            drawImmedBtn();
            drawXfadeBtn();
        }

        /// <summary>
        /// Highlighted only while the engine's cue mode is IMMEDIATE.
        /// </summary>
        void drawImmedBtn()
        {
            if (engine.getCueMode() == CueingMode.IMMEDIATE)
            {
                ButtonSetState(PanelTouch.virtualKey.KIMMEDIATE, GUIButton.States.SELECTED);
            }
            else
            {
                ButtonSetState(PanelTouch.virtualKey.KIMMEDIATE, GUIButton.States.DEFAULT);
            }
        }
        /// <summary>
        /// Mirror of the x-fade handler: set the mode, then redraw both cue buttons so the
        /// exclusive highlight moves.
        /// </summary>
        void buttonImmed_OnMouseDown(object sender, int x, int y) { 
            engine.SetImmediateCueingMode();
            drawImmedBtn();
            drawXfadeBtn();
        }
    }
}
