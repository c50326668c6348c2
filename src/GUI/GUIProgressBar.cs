/*
 * Draws a bar whose background is this panel and whose optional foreground panel is sized in
 * proportion to currValue between minValue and maxValue, inside begin, end and lateral borders.
 * The virtual coordinate helpers turn a value into a pixel offset and position, and subclasses
 * override them to change axis or direction. init must run first: it records displayNum, and while
 * the 255 sentinel remains, an initForeground overload that reaches the check stops the program.
 * setCurrentValue clamps, and only a real change resizes and redraws the foreground.
 */
using System;

namespace GUI
{
	class GUIProgressBar : GUIPanel
	{
		protected GUIPanel foreground;
		/// <summary>
		/// 255 means not yet initialized; the init overloads replace it with the display index.
		/// </summary>
		protected byte displayNum;
		protected int maxValue;
		protected int minValue;
		protected int currValue;

		protected int borderLateral;
		protected int borderBegin;
		protected int borderEnd;

		public GUIProgressBar(GUIController gCtrl) : base(gCtrl)
		{
			foreground = null;
			maxValue = 100;
			minValue = 0;
			currValue = minValue;

			borderLateral = 0;
			borderBegin = 0;
			borderEnd = 0;

			displayNum = 255;
		}

		//Init del background
		public override void init(string imageFile, int x, int y, int z, int w, int h, int frames, Boolean transp, byte display)
		{
			this.z = z;
			displayNum = display;
			base.init(imageFile, x, y, z, w, h, frames, transp, display);
		}
		public override void init(uint bkColor, int x, int y, int z, int w, int h, byte display)
		{
			this.z = z;
			displayNum = display;
			base.init(bkColor, x, y, z, w, h, display);
		}
		public override void init(GUIPanel panelRef, int x, int y, int z, byte display)
		{
			// A null panelRef leaves the bar uninitialized, with displayNum still 255.
			if (panelRef != null)
			{
				this.z = z;
				displayNum = display;

				base.init(panelRef, x, y, z, display);
			}
		}

		//Init del foreground
		public virtual void initForeground(string imageFile, int w, int h, int frames, Boolean transp)
		{
			if (displayNum == 255)
			{
				Rennoro.Program.ErrorAndQuit("Not initialized");
			}

			foreground = new GUIPanel(controller);
			foreground.init(imageFile, 0, 0, z, w, h, frames, transp, displayNum);

			foreground.setSize(getForegroundW(), getForegroundH());
			foreground.setPos(getForegroundX(), getForegroundY());

			// Only the image overload registers the foreground through setOverlays.
			setOverlays(foreground);
		}
		public virtual void initForeground(uint bkColor, int w, int h)
		{
			if (displayNum == 255)
			{
				Rennoro.Program.ErrorAndQuit("Not initialized");
			}

			foreground = new GUIPanel(controller);
			foreground.init(bkColor, 0, 0, z, w, h, displayNum);

			foreground.setSize(getForegroundW(), getForegroundH());
			foreground.setPos(getForegroundX(), getForegroundY());
		}
		public virtual void initForeground(GUIPanel panelRef)
		{
			if (panelRef != null)
			{
				if (displayNum == 255)
				{
					Rennoro.Program.ErrorAndQuit("Not initialized");
				}

				foreground = new GUIPanel(controller);
				foreground.init(panelRef, 0, 0, z, displayNum);

				foreground.setSize(getForegroundW(), getForegroundH());
				foreground.setPos(getForegroundX(), getForegroundY());
			}
		}

		//Calcoli
		protected virtual int getCoordCentered(int sz)  //Dimensione in su\giů
		{
			// Centres a size across the bar's height: curH 40, size 20 and borderLateral 0 give
			// posY + 10.
			int deltaX = posY + borderLateral + ((curH - sz) / 2);
			return deltaX;
		}
		protected virtual int getOffsetFromMinValue(int value, int deltaSz) //Dimensione in a destra
		{
			// deltaSz shortens the usable track, for example by a knob's size. With curW 200,
			// borders 10 and 10, deltaSz 0 and range 0..100, value 50 gives 180/100*50 = 90
			// pixels, rounded to the nearest integer.
			float w = (float)(curW - borderBegin - borderEnd - deltaSz);
			float d = (float)(maxValue - minValue);
			float dx = w / d;
			float sz = dx * (value - minValue);
			return (int)Math.Round(sz);
		}
		protected virtual int getCoordByValue(int value, int deltaSz)   //Posizione lungo l'asse
		{
			return posX + borderBegin + getOffsetFromMinValue(value, deltaSz);
		}
		protected virtual int getForegroundX()
		{
			// minValue gives offset 0, so the foreground starts at the track start.
			return getCoordByValue(minValue, 0);
		}
		protected virtual int getForegroundY()
		{
			if (foreground == null)
			{
				return 0;
			}

			return getCoordCentered(foreground.getCurH());
		}
		protected virtual int getForegroundW()
		{
			// The width is the offset of the current value, so it is 0 at minValue and the full
			// track length at maxValue.
			return getOffsetFromMinValue(currValue, 0);
		}
		protected virtual int getForegroundH()
		{
			if (foreground == null)
			{
				return 0;
			}

			return foreground.getCurH();
		}

		//Borders
		public virtual void setBorders(int begin, int end, int lateral)
		{
			borderBegin = begin;
			borderEnd = end;
			borderLateral = lateral;
		}

		//Teniamoci la roba di Panel
		public override void draw()
		{
			base.draw();

			if (foreground != null)
			{
				foreground.draw();
			}
		}
		public override void forceDraw()
		{
			base.forceDraw();
			if (foreground != null)
			{
				foreground.forceDraw();
			}
		}
		public override void setVisible(Boolean visible)
		{
			base.setVisible(visible);

			if (foreground != null)
			{
				foreground.setVisible(visible);
			}
		}
		public override void setAlpha(byte alpha)
		{
			base.setAlpha(alpha);

			if (foreground != null)
			{
				foreground.setAlpha(alpha);
			}
		}
		public override void setPos(int x, int y)
		{
			base.setPos(x, y);

			if (foreground != null)
			{
				foreground.setPos(getForegroundX(), getForegroundY());
			}
		}

		//Setta i valori del pannelli
		public virtual void setMaxValue(int max)
		{
			maxValue = max;
		}
		public virtual void setMinValue(int min)
		{
			minValue = min;
			// Resets the value without resizing or redrawing the foreground.
			currValue = minValue;
		}
		protected virtual void updateDrawParam()
		{
			// Only the size changes here; the foreground's position is set by setPos and
			// initForeground.
			if (foreground != null)
				foreground.setSize(getForegroundW(), getForegroundH());
		}
		public virtual void setCurrentValue(int current)
		{
			//Conferma i limiti imposti dal setMin\Max
			if (current < minValue)
			{
				// Clamping happens before the comparison, so asking for more than maxValue while
				// already at maxValue changes nothing.
				current = minValue;
			}
			else if (current > maxValue)
			{
				current = maxValue;
			}

			//Aggiorna solo se cambia il valore
			if (currValue != current)
			{
				currValue = current;
				updateDrawParam();
				if (foreground != null)
				{
					foreground.draw();
				}
			}
		}

		//Getters
		public int getCurrentValue()
		{
			return currValue;
		}
		public int getMaxValue()
		{
			return maxValue;
		}
		public int getMinValue()
		{
			return minValue;
		}
	}
}
