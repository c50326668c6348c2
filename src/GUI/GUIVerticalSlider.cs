using System;

namespace GUI
{
	/// <summary>
	/// Same slider on the vertical axis: minValue sits at the bottom and the foreground grows
	/// upward.
	/// </summary>
	class GUIVerticalSlider : GUIHorizontalSlider
	{
		public GUIVerticalSlider(GUIController gCtrl) : base(gCtrl)
		{
		}

		//Invertiamo i valori di inzio e fine
		public override void setBorders(int begin, int end, int lateral)
		{
			// Begin and end are swapped, so callers still give begin as the minimum end, which
			// here is the bottom.
			borderBegin = end;
			borderEnd = begin;
			borderLateral = lateral;
		}

		//Verticale
		protected override int getCoordCentered(int sz)  //Dimensione in su\giů
		{
			int deltaX = posX + borderLateral + ((curW - sz) / 2);
			return deltaX;
		}
		protected override int getOffsetFromMinValue(int value, int deltaSz) //Dimensione in su
		{
			float h = (float)(curH - borderBegin - borderEnd - deltaSz);
			float d = (float)(maxValue - minValue);
			float dx = h / d;
			float sz = dx * (value - minValue);
			return (int)Math.Round(sz);
		}
		protected override int getCoordByValue(int value, int deltaSz)   //Posizione lungo l'asse
		{
			// Measured from the bottom. Example: posY 0, height 220, borders 10 and 10, knob 20,
			// range 0 to 100, value 0 gives 10+180-0 = 190, the knob's top at the lowest position.
			int range = curH - borderBegin - borderEnd - deltaSz;
			int offset = getOffsetFromMinValue(value, deltaSz);
			//Invertita perche parte contro
			return posY + borderBegin + range - offset;
		}
		protected override int getKnobX()
		{
			if (knob == null)
			{
				return 0;
			}

			return getCoordCentered(knob.getCurW());
		}
		protected override int getKnobY()
		{
			if (knob == null)
			{
				return 0;
			}

			int posY_KnobZero = getCoordByValue(currValue, knob.getCurH());

			return posY_KnobZero;
		}
		protected override int getForegroundX()
		{
			if (foreground == null)
			{
				return 0;
			}

			return getCoordCentered(foreground.getCurW());
		}
		protected override int getForegroundY()
		{
			if (foreground == null)
			{
				return 0;
			}

			int posY_KnobZero = getCoordByValue(currValue, 0);
			return posY_KnobZero;
		}
		protected override int getForegroundW()
		{
			if (foreground == null)
			{
				return 0;
			}

			return foreground.getCurW();
		}
		protected override int getForegroundH()
		{
			int h = getOffsetFromMinValue(currValue, 0);
			return h;
		}
		protected override int getValueFromCoord(object sender, int x, int y)   //Questo calcolo va invertito ed eventualmente traslato
		{
			// Clicks on the foreground come relative to its own top, so they are moved into the
			// bar's coordinates.
			if (foreground != null && sender == foreground)
			{
				y += foreground.getPosY() - posY;
			}

			int range = curH - borderBegin - borderEnd;
			// y grows downward, so it is inverted. Example: range 200, borderBegin 10, y 110,
			// range 0 to 100 gives (200-110+10)*100/200 = 50.
			int sz = ((range - y + borderBegin) * (maxValue - minValue)) / range;			//Questo č sotto x=0, quindi sposto dalla parte positiva del mio asse x
																							//Shift verso sx, invertendolo
			sz += minValue;
			return sz;
		}
		protected override void updateDrawParam()
		{
			if (foreground != null)
			{
				int knobY = getForegroundY();		//dove inizia il foreground
				int knobX = getForegroundX();		//Posizione x di draw



				int w = getForegroundW();			//Larghezza del fore
				int h = getForegroundH();			//Altezza del fore (-->)



				// The foreground's top moves with the value, so its image is offset by the same
				// amount; the fill then shows the bottom of the image instead of stretching it.
				int deltaY = (knobY - posY) - borderBegin;


				//Set dimensioni oggetto\schermo
				foreground.setPos(knobX, knobY);    //Posizione x/y schermo
				foreground.setOffset(0, deltaY);	//Offset foreground.x/y
				foreground.setSize(w, h);           //Size x/y rettangolo
			}

			if (knob != null)
			{
				int sz = knob.getCurW();
				int sy = knob.getCurH();
				knob.setPos(getKnobX(), getKnobY());
			}
		}

		protected override void drawFocus(Boolean focus)
		{
			// Focus frames are set only when that frame exists; unfocus always resets to frame 0.
			if (focus)
			{
				if (getTotalFrames() > 1)
				{
					this.setFrameNumber(1);
				}

				if (foreground != null && foreground.getTotalFrames() > 1)
				{
					foreground.setFrameNumber(1);
				}

				if (knob != null && knob.getTotalFrames() > 1)
				{
					knob.setFrameNumber(1);
				}
			}
			else
			{
				this.setFrameNumber(0);
				if (foreground != null)
				{
					foreground.setFrameNumber(0);
				}

				if (knob != null)
				{
					knob.setFrameNumber(0);
				}
			}
			// Forces a full redraw so the changed frames are shown.
			needRedraw = true;
			this.draw();
		}
	}
}
