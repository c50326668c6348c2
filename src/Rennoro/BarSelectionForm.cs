/*
 * Shows a small fixed-position box with a header and a three-digit number that the user steps
 * within a range. Every change clamps the value into [min, max] and redraws the number label. The
 * widgets are built hidden in initializeComponents, and showComponents and hideComponents switch
 * all four at once through setVisible.
 */
using GUI;

namespace Rennoro
{
	internal class BarSelectionForm : GUI.GUIView
	{
		private GUIPanel backPanel;
		private GUILabel headerLab;
		private GUILabel barLab;
		private GUIPanel pictEncoder;

		public const int WIDTH = 165;
		public const int HEIGHT = 90;

		private const int H_HEADER = 24;
		private const int BORDER_SZ = 2;


		/// <summary>
		/// Height of the number label, which sits directly under the 24-pixel header, so it spans
		/// y0 + 26 to y0 + 72 inside the 90-pixel box.
		/// </summary>
		private int hText = 46;

		private int z = 2;
		private int x0;
		private int y0;

		private byte display;

        private int max;
		private int min;
		private int val;

        public BarSelectionForm( GUIController gCtrl )
            : base(gCtrl)
        {
            // The widgets are built before the range is set; the label starts with the text "000",
            // which matches the initial val of 0.
            initializeComponents();

			min = 0;
			max = 100;
			val = 0;
        }
        protected override void initializeComponents()
        {
			int encoderWidth = 26;
			int encoderHeight = H_HEADER;

			y0 = 383;
			x0 = 235;

			backPanel = new GUIPanel(gui);
			backPanel.init(0xA9A9A9, x0, y0, z, WIDTH, HEIGHT, display);
			backPanel.setVisible(false);
			backPanel.draw();

			headerLab = new GUILabel(gui);
			headerLab.init("SELECT BAR", x0 + BORDER_SZ, y0 + BORDER_SZ, z, WIDTH - 2 * BORDER_SZ, H_HEADER, display);
			headerLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			headerLab.setTextOffset(5, 0);
			headerLab.setTextColor(0xFFFFFF);
			headerLab.setBackColor(0x454545);
			headerLab.setHorizAlign(0);
			headerLab.setVisible(false);
			headerLab.draw();

			barLab = new GUILabel(gui);
			barLab.init("000", x0 + BORDER_SZ, y0 + BORDER_SZ + H_HEADER, z, WIDTH - 2 * BORDER_SZ, hText, display);
			barLab.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 42));
			barLab.setTextColor(0x000000);
			barLab.setBackColor(0xA9A9A9);
			barLab.setHorizAlign(6);
			barLab.setVisible(false);
			barLab.draw();

			// Puts the cursor image at the right end of the header row: x = 235 + 165 - 2 - 26 =
			// 372, y = 385, with the header's height.
			int pictEncoderX = x0 + WIDTH - BORDER_SZ - encoderWidth;
			int pictEncoderY = y0 + BORDER_SZ;

			pictEncoder = new GUIPanel(gui);
			pictEncoder.init(@"edit_cursor.png", pictEncoderX, pictEncoderY, z, encoderWidth, encoderHeight, 1, true, display);
			pictEncoder.setVisible(false);
			pictEncoder.draw();
        }

        protected override void showComponents()
        {
            this.setVisible(true);
        }

        protected override void hideComponents()
        {
            this.setVisible(false);
        }
        

		private void setVisible( bool vis )
		{
			backPanel.setVisible( vis );
			backPanel.draw();

			headerLab.setVisible( vis );
			headerLab.draw();

			barLab.setVisible( vis );
			barLab.draw();

			pictEncoder.setVisible( vis );
			pictEncoder.draw();
		}

		//*************************************************************************************
		// External Functions
		public void setMax(int n)
		{
			// The current val is not re-clamped here; a narrower range takes effect on the next
			// setVal or changeValOf call.
			max = n;
		}

		public void setMin(int n)
		{
			min = n;
		}

		/// <summary>
		/// Clamps n into [min, max] and shows it zero-padded to three digits. With min 0 and max
		/// 100, setVal(150) shows "100" and setVal(7) shows "007".
		/// </summary>
		public void setVal( int n )
		{
			if ( n < min )
			{
				val = min;
			}
			else if ( n > max )
			{
				val = max;
			}
			else
			{
				val = n;
			}

			barLab.setText( string.Format("{0:000}", val) );
			barLab.draw();
		}

		/// <summary>
		/// Adds n to the current value with the same clamping, so repeated calls stop at the
		/// bounds: val 98 with n = 5 and max 100 gives 100, not 103.
		/// </summary>
		public void changeValOf( int n )
		{
			if ( val + n < min )
			{
				val = min;
			}
			else if ( val + n > max )
			{
				val = max;
			}
			else
			{
				val += n;
			}

			barLab.setText( string.Format("{0:000}", val) );
			barLab.draw();
		}


		//** GETTERS **
		public int getVal()
		{
			return val;
		}
	}
}
