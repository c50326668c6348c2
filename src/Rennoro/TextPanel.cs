/*
 * Popup panel with four buttons for karaoke display settings. Preset, Size and Sync each toggle a
 * mode (1, 2 or 3) that shows a value label next to the pressed button; slide changes that value,
 * and enter applies it to Setup and the LCD and TV views, then hides the panel. Scroll instead
 * toggles the TV fade mode right away. timelast records the last interaction, and checkClose hides
 * the panel after 18 seconds without one. main, which is assigned only through
 * setButton(GUIButton), is redrawn by both enter and hideComponents.
 */
using System;
using GUI;

namespace Rennoro
{
	class TextPanel:GUIView
	{
		private GUIPanel back;
		private GUIPanel backVal;
		private GUILabel labVal;
		private GUIButton b1, b2, b3, b4;
        private GUIButton main;

		/// <summary>
		/// 0 when no value is being edited; 1 for preset, 2 for size, 3 for sync.
		/// </summary>
		private int mode;
		private int currentPreset;
		private int currentSize;
        private int currentSyncMillis;
        private bool modified;

        /// <summary>
        /// TickCount of the last interaction; 0 while the panel is hidden, which turns off
        /// auto-close.
        /// </summary>
        private int timelast;

		public TextPanel(GUIController gCtrl):base (gCtrl)
		{
            initializeComponents();
		}

        /// <summary>
        /// Builds one hidden button in the right-hand column at x 597, with y offset from 67; b1 to
        /// b4 differ only in offset and caption.
        /// </summary>
        private GUIButton setButton(int y, string text)
        {
            GUIButton tmp = new GUIButton(gui);
            tmp.init(Program.filterBarForm.buttonBkg, 0 + 597, 0 + 67 + y, 1, 0);
            tmp.setBackColor(0x1B1836);
            tmp.setText(text);
            tmp.setTextColorForState(GraphicLib.RGB(255, 255, 255), GUIButton.States.DEFAULT);
            tmp.setTextColorForState(GraphicLib.RGB(255, 255, 255), GUIButton.States.SELECTED);
            tmp.setTextColorForState(GraphicLib.RGB(0, 0x3A, 0xA8), GUIButton.States.DISABLED);
            tmp.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 19));
            tmp.setRowHeight(15);
            tmp.setHorizAlign(6);
            tmp.enableMouseDownEvent();
            tmp.setState(GUIButton.States.DEFAULT);
            tmp.setVisible(false);
            tmp.draw();

            return tmp;
        }

        protected override void initializeComponents()
        {
            back = new GUIPanel(gui);
            back.init("txtBack.png", 591, 67, 1, 88, 245, 1, false, 0);
            back.setVisible(false);
            back.draw();

            backVal = new GUIPanel(gui);
            backVal.init("panel_value.png", 1000, 1000, 1, 133, 38, 1, false, 0);
            backVal.setVisible(false);
            backVal.draw();

            labVal = new GUILabel(gui);
            labVal.setBackColor(0xFFFFFF);
            labVal.init("valore", 280, 320, 1, 80, 20, 0);
            labVal.setHorizAlign(6);
            labVal.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            labVal.setTextColor(0x111111);
            labVal.setVisible(false);

            //PRESET
            b1 = setButton(45, "Preset");
            b1.OnMouseDown += new GUIBase.MouseDownEventHandler(b1_OnMouseDown);

            //SIZE
            b2 = setButton(95, "Size");
            b2.OnMouseDown += new GUIBase.MouseDownEventHandler(b2_OnMouseDown); 

            //SYNC
            b3 = setButton(145, "Sync");
            b3.OnMouseDown += new GUIBase.MouseDownEventHandler(b3_OnMouseDown);

            //SCROLL
            b4 = setButton(195, "Scroll");
            b4.OnMouseDown += new GUIBase.MouseDownEventHandler(b4_OnMouseDown);

            modified = false;
        }
		
		/// <summary>
		/// Stores the button that opened this panel so that enter and hideComponents can reset it
		/// to DEFAULT.
		/// </summary>
		public void setButton(GUIButton bottone)
		{
			main=bottone;
		}
		
		private void b4_OnMouseDown(object sender, int x, int y)
		{
			// Without a TV view the press does nothing, and timelast is not refreshed.
			if (Program.tvOutView == null)
			{
				return;
			}
			// Flips the TV fade mode and stores it in Setup.tvKaraokeMode as 1 or 0.
			bool newMode = ! Program.tvOutView.karaokeTV.isFadeMode();
			Setup.tvKaraokeMode = (byte)(newMode? 1:0 );
			Program.tvOutView.karaokeTV.setFadeMode(newMode, true);

			// The button shows SELECTED while fade mode is off.
			if (Program.tvOutView.karaokeTV.isFadeMode())
			{
				b4.setState( GUIButton.States.DEFAULT );
			}
			else
			{
				b4.setState( GUIButton.States.SELECTED);
			}
			b4.draw();
		}
		
		private void b3_OnMouseDown(object sender, int x, int y)
		{
            // A first press enters sync mode with a zero offset and places the label and its
            // backing beside b3; a second press leaves edit mode. Pressing another mode button
            // instead switches mode.
            if (mode != 3)
            {
                b1.setState(GUIButton.States.DEFAULT); b1.draw();
                b2.setState(GUIButton.States.DEFAULT); b2.draw();

                b3.setState(GUIButton.States.SELECTED);
                b3.draw();                

                currentSyncMillis = 0;
                labVal.setPos(496, b3.getPosY() + 10);
                labVal.setText("0.00\"");
                labVal.setVisible(true);
                labVal.draw();

                backVal.setPos(459, b3.getPosY());
                backVal.setVisible(true);
                backVal.draw();
                mode = 3;
            }
            else
            {                
                b1.setState(GUIButton.States.DEFAULT); b1.draw();
                b2.setState(GUIButton.States.DEFAULT); b2.draw();
                b3.setState(GUIButton.States.DEFAULT); b3.draw();

                labVal.setVisible(false);
                labVal.draw();

                backVal.setVisible(false);
                backVal.draw();

                mode = 0;
            }
            timelast = Environment.TickCount;
		}
		
		private void b2_OnMouseDown(object sender, int x, int y)
		{
            if (mode != 2)
            {
                b1.setState(GUIButton.States.DEFAULT); b1.draw();

                b2.setState(GUIButton.States.SELECTED);
                b2.draw();

                b3.setState(GUIButton.States.DEFAULT); b3.draw();

                // Size editing starts from the stored LCD size, which serves as an index into
                // sizeListDescr.
                currentSize = Setup.lcdSize;
                labVal.setPos(496, b2.getPosY() + 10);
                labVal.setText(Rennoro.SetupVideo.sizeListDescr[currentSize]);
                labVal.setVisible(true);
                labVal.draw();

                backVal.setPos(459, b2.getPosY());
                backVal.setVisible(true);
                backVal.draw();
                mode = 2;
            }
            else
            {                
                b1.setState(GUIButton.States.DEFAULT); b1.draw();
                b2.setState(GUIButton.States.DEFAULT); b2.draw();
                b3.setState(GUIButton.States.DEFAULT); b3.draw();

                labVal.setVisible(false);
                labVal.draw();

                backVal.setVisible(false);
                backVal.draw();

                mode = 0;
            }
            timelast = Environment.TickCount;
		}
		
		private void b1_OnMouseDown(object sender, int x, int y)
		{
            if (mode != 1)
            {
                b2.setState(GUIButton.States.DEFAULT); b2.draw();

                b1.setState(GUIButton.States.SELECTED);
                b1.draw();

                b3.setState(GUIButton.States.DEFAULT); b3.draw();

                labVal.setPos(496, b1.getPosY() + 10);
                // Preset editing always starts at the first preset, whatever was applied before.
                labVal.setText(SetupVideo.presetVideoList[0].name);
                labVal.setVisible(true);
                labVal.draw();

                backVal.setPos(459, b1.getPosY());
                backVal.setVisible(true);
                backVal.draw();

                mode = 1;
                currentPreset = 0;
            }
            else
            {
                b1.setState(GUIButton.States.DEFAULT); b1.draw();
                b2.setState(GUIButton.States.DEFAULT); b2.draw();
                b3.setState(GUIButton.States.DEFAULT); b3.draw();

                labVal.setVisible(false);
                labVal.draw();

                backVal.setVisible(false);
                backVal.draw();

                mode = 0;
            }
            timelast = Environment.TickCount;
		}
		
		/// <summary>
		/// Changes the value of the active mode by val steps and redraws the label; with mode 0 it
		/// only refreshes timelast.
		/// </summary>
		public void slide(int val)
		{
			if(mode==1)
			{
				currentPreset += val;
				// Clamped to the list: with 5 presets, current 3 and val +4, the result 7 becomes
				// 4.
				if (currentPreset >= Rennoro.SetupVideo.presetVideoList.Length)
				{
					currentPreset = Rennoro.SetupVideo.presetVideoList.Length - 1;
				}
				else if (currentPreset < 0)
				{
					currentPreset= 0;
				}
				
				labVal.setText(Rennoro.SetupVideo.presetVideoList[currentPreset].name);
				labVal.draw();
			} 
			else if(mode==2)
			{
				currentSize+=val;
				
				if(currentSize >= SetupVideo.sizeListDescr.Length)
				{
					currentSize =SetupVideo.sizeListDescr.Length - 1;
				}
				else if (currentSize < 0)
				{
					currentSize= 0;
				}
				
				labVal.setText(SetupVideo.sizeListDescr[currentSize]);
                labVal.draw();
			}
            else if (mode == 3)
            {
                // Each step is 10 ms: val 25 gives +0.25 and val -3 gives -0.03 seconds; zero
                // shows with a plus sign.
                currentSyncMillis += val * 10;
                string au = "";
                if (currentSyncMillis >= 0)
                {
                    au = "+";
                }

                labVal.setText(au + String.Format("{0:0.00}", (((double)currentSyncMillis) / 1000) ) + "\"");
                labVal.draw();
            }
            timelast = Environment.TickCount;
		}
		
		public void enter()
		{
			// Only the selected preset or size is applied; with mode 0, enter just resets main and
			// hides the panel.
			if(mode==1)
			{
				if(currentPreset>=0 && currentPreset<Rennoro.SetupVideo.presetVideoList.Length)
				{
					// Copies every LCD and TV field of the preset into Setup, then rebuilds the
					// LCD view and, if present, the TV view.
					Rennoro.SetupVideo.PresetVideo PV = Rennoro.SetupVideo.presetVideoList[currentPreset];
					Setup.lcdFont = PV.lcdFont;
					Setup.lcdSize = PV.lcdSize;
					Setup.lcdAlign = PV.lcdAlign;
					Setup.lcdTxtCol = PV.lcdTxtCol;
					Setup.lcdKarCol = PV.lcdKarCol;
					Setup.lcdBkgCol = PV.lcdBkgCol;
					Setup.tvFont = PV.tvFont;
					Setup.tvSize = PV.tvSize;
					Setup.tvAlign = PV.tvAlign;
					Setup.tvTxtCol = PV.tvTxtCol;
					Setup.tvKarCol = PV.tvKarCol;
					Setup.tvBkgCol = PV.tvBkgCol;
					Setup.tvBkgImage = PV.tvBkgImage;
					
					Program.mainForm2.setupKaraokeLcd();
					if(Program.tvOutView != null)
					{
						Program.tvOutView.setupKaraokeTv();
						Program.tvOutView.rewriteKaraokeView();
					}
				}
			}
			else if(mode==2)
			{
				// One size value is applied to both the LCD and the TV.
				Setup.lcdSize = (byte)currentSize;
				Setup.tvSize = (byte)currentSize;
				Program.mainForm2.setupKaraokeLcd();
				if(Program.tvOutView != null)
				{
					Program.tvOutView.setupKaraokeTv();
					Program.tvOutView.rewriteKaraokeView();
				}
			}
			else if(mode==3)
			{
                // Only an applied sync shift sets modified; the save key is shown as SELECTED at
                // the same time.
                modified = true;
                Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSAVE, GUIButton.States.SELECTED);
                Program.shiftSync(currentSyncMillis);
			}
			
			main.setState(GUIButton.States.DEFAULT);
			main.draw();
			
			Hide();
		}

        public bool isModified()
        {
            return modified;
        }

        public void resetModified()
        {
            modified = false;
        }

        protected override void showComponents()
        {
            b1.setVisible(true); b1.setState(GUIButton.States.DEFAULT); b1.draw();
            b2.setVisible(true); b2.setState(GUIButton.States.DEFAULT); b2.draw();
            b3.setState(GUIButton.States.DEFAULT); b3.setVisible(true);  b3.draw();

            // b4 shows SELECTED only when a TV view exists and fade mode is off; otherwise its
            // state is not changed here.
            b4.setVisible(true); if (Program.tvOutView != null && !Program.tvOutView.karaokeTV.isFadeMode()) { b4.setState(GUIButton.States.SELECTED); } b4.draw();

            back.setVisible(true); back.draw();

            // Starts the idle timer that checkClose checks.
            timelast = Environment.TickCount;
        }

        public void checkClose()
        {
            if (timelast != 0)
            {
                // Hides after more than 18000 ms idle: shown at tick 100000, a check at 118001
                // closes the panel.
                if (Environment.TickCount - timelast > 18000)
                {
                    Hide();
                }
            }
        }

        protected override void hideComponents()
        {
            b1.setVisible(false); b1.draw();
            b2.setVisible(false); b2.draw();
            b3.setVisible(false); b3.draw();
            b4.setVisible(false); b4.draw();
            back.setVisible(false); back.draw();
            labVal.setVisible(false); labVal.draw();
            backVal.setVisible(false); backVal.draw();

            main.setState(GUIButton.States.DEFAULT);
            main.draw(); 
            // Hiding drops any unapplied edit and clears timelast, so checkClose does nothing
            // until the panel is shown again.
            mode = 0;
            timelast = 0;
        }
	}
}
