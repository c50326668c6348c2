/*
 * Draws a 128-key keyboard that shows which notes are held. init loads a background image and a
 * four-frame key image, then creates the box at the background's size. It must run before any
 * draw, because draw reads both images' ids. drawNoteOn, drawNoteOff and clear change the
 * keyStatus array, and each one redraws the whole box: background first, then, for every pressed
 * key, the frame chosen by getPictForKey at the position from keyPosX.
 */
namespace GUI
{
	// classe per gestire una tastiera
	class GUILiveKeys : GUIBase
	{
		private const int KEY_COUNT = 128;
		private bool[] keyStatus;
		private int pict_white_sxdx;
		/// <summary>
		/// Never assigned, so it keeps the default 0 and keys that use it draw frame 0 of pictKey.
		/// </summary>
		private int pict_white_sx;
		private int pict_white_dx;
		private int pict_black;
        int whiteKeyWidth = 13;
        int blackKeyWidth = 13;
		int firstKeyPosX = 5;
		int firstKeyPosY = 28;
		uint backgroundColor;

		GUIPanel pictKey;
		GUIPanel pictBkg;

		public GUILiveKeys(GUIController gCtrl) :
			base(gCtrl)
		{
            pictKey = new GUIPanel(gCtrl);
            pictBkg = new GUIPanel(gCtrl);
			
			keyStatus = new bool[KEY_COUNT];
			pict_white_sxdx = 1;
			pict_white_dx = 2;
			pict_black = 3;
		}

		public void init(uint backColor, int x, int y, int z, byte display)
		{
			backgroundColor = backColor;
            pictBkg.init("live_keys_bkg.png", 1025, 500, 0,984, 102, 1, true, 0);
            pictKey.init("live_keys_?.png", 1025, 500, 0, 13, 74, 4, true, 0);
			if (this.createWithColor(backColor, 984, 102, z, 0))
			{
				this.init(x, y, this.pictBkg.getCurW(), this.pictBkg.getCurH(), 0, 0, true);
			}
		}

		// associa un tasto a un'immagine
		// il return value indica quale delle immagini in pictKey va disegnata
		private int getPictForKey(int keyNum)
		{
			switch (keyNum % 12)
			{
				case 0:
					return pict_white_sx;
				case 2:
				case 7:
				case 9:
					{
						// Key 127 is the last key (127 % 12 == 7), so it gets pict_white_dx
						// instead of pict_white_sxdx.
						if (keyNum == 127)
							return pict_white_dx;

						return pict_white_sxdx;
					}
				case 4:
				case 11:
					return pict_white_dx;
				case 1:
				case 3:
				case 6:
				case 8:
				case 10:
					return pict_black;
				case 5:
					return pict_white_sx;
			}
			return 0;
		}

		/// <summary>
		/// Counts seven white-key widths per octave plus the white-key index within the octave;
		/// black keys shift right by whiteKeyWidth - blackKeyWidth / 2 - 1. Example, key 61: octave
		/// 5, note 1, index 0, black so add = 13 - 6 - 1 = 6, giving 6 + 35 * 13 = 461, and draw
		/// adds firstKeyPosX for 466.
		/// </summary>
		private int keyPosX(int keyNum)
		{
			int curOct = (int)(keyNum / 12);
			int curNote = keyNum % 12;

			int add = 0;
			int relStartX = 0;
			if (curNote == 0 || curNote == 1)
				relStartX = 0;
			if (curNote == 2 || curNote == 3)
				relStartX = 1;
			if (curNote == 4)
				relStartX = 2;
			if (curNote == 5 || curNote == 6)
				relStartX = 3;
			if (curNote == 7 || curNote == 8)
				relStartX = 4;
			if (curNote == 9 || curNote == 10)
				relStartX = 5;
			if (curNote == 11)
				relStartX = 6;

			if (this.getPictForKey(keyNum) == this.pict_black)
				add = this.whiteKeyWidth - this.blackKeyWidth / 2 - 1;

			int octStartX = curOct * 7 + relStartX;
			return (int)(add + octStartX * this.whiteKeyWidth);
		}

		public override void	 draw()
		{
			base.draw();

			// pulisci lo sfondo
			PictParam bkgPic;
			bkgPic.srcID = (int)this.pictBkg.getID();
			bkgPic.x = 0;
			bkgPic.y = 0;
			bkgPic.srcFrame = 0;
			controller.graphic.drawPictRect(this.id, bkgPic);

			// disegna sulla box corrente i tasti
			for (int i = 0; i < KEY_COUNT; i++)
			{
				if (this.keyStatus[i])
				{
					PictParam curPic;
                    curPic.srcID = (int)this.pictKey.getID();
					curPic.x = this.firstKeyPosX + this.keyPosX(i);
					curPic.y = this.firstKeyPosY;
					curPic.srcFrame = getPictForKey(i);
					controller.graphic.drawPictRect(this.id, curPic);
				}
			}
		}

		// disegna una nota accesa
		public void drawNoteOn(int noteNum)
		{
			// Out-of-range note numbers are ignored and cause no redraw.
			if (noteNum >= 0 && noteNum < KEY_COUNT)
			{
				this.keyStatus[noteNum] = true;
				this.draw();
			}
		}

		// disegna una nota spenta
		public void drawNoteOff(int noteNum)
		{
			if (noteNum >= 0 && noteNum < KEY_COUNT)
			{
				this.keyStatus[noteNum] = false;
				this.draw();
			}
		}

		// pulire il contenuto di tutte le note accendendo solo lo sfondo
		public void clear()
		{
			for (int i = 0; i < KEY_COUNT; i++)
				this.keyStatus[i] = false;
			this.draw();
		}
	}
}
