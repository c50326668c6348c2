/*
 * Extends the progress bar into a clickable horizontal slider by adding an optional knob panel,
 * which is repositioned from the current value whenever the bar moves or its drawing parameters
 * update. A mouse-down on the background or foreground turns the click x into a value, sets it and
 * raises OnValueCommitChange, while a click on the knob only takes focus. Every internal value
 * change also raises OnCursorMoving. An initKnob overload must run after the bar's own init,
 * because they stop the program while displayNum is still 255.
 */
using System;

namespace GUI
{
	class GUIHorizontalSlider : GUIProgressBar
	{
		/// <summary>
		/// When true, public setCurrentValue calls are ignored, while clicks still change the value
		/// through setCurrentValue_internal.
		/// </summary>
		protected Boolean lockSetCurrentValue;
		protected Boolean readonlyMode;
		protected Boolean middleMode;
		protected GUIPanel knob;

		//Evento Mouse
		public delegate void ValueCommitChangeEventHandler(object sender, int value);
		public event ValueCommitChangeEventHandler OnValueCommitChange;
		protected void doOnValueCommitChange()
		{
			if (OnValueCommitChange != null)
			{
				OnValueCommitChange(this, currValue);
			}
		}

		//Evento Cursor
		public delegate void CursorMovingEventHandler(object sender, int value);
		public event CursorMovingEventHandler OnCursorMoving;
		protected void doOnCursorMoving()
		{
			if (OnCursorMoving != null)
			{
				OnCursorMoving(this, currValue);
			}
		}

		public GUIHorizontalSlider(GUIController gCtrl) : base(gCtrl)
		{
			lockSetCurrentValue = false;
			knob = null;
		}

		private void setupEventsListener()
		{
			enableMouseDownEvent();
		}

		public void initKnob(string imageFile, int w, int h, int frames, Boolean transp)
		{
			if (displayNum == 255)
			{
				Rennoro.Program.ErrorAndQuit("Not initialized");
			}

			knob = new GUIPanel(controller);
			knob.init(imageFile, 0, 0, this.z, w, h, frames, transp, displayNum);

			// The knob is created at 0,0 and moved here, since its position depends on its own
			// size and the current value.
			knob.setPos(getKnobX(), getKnobY());

			setupEventsListener();
		}
		public void initKnob(uint bkColor, int w, int h)
		{
			if (displayNum == 255)
			{
				Rennoro.Program.ErrorAndQuit("Not initialized");
			}

			knob = new GUIPanel(controller);
			knob.init(bkColor, 0, 0, z, w, h, displayNum);

			knob.setPos(getKnobX(), getKnobY());

			setupEventsListener();
		}
		public void initKnob(GUIPanel panelRef)
		{
			if (panelRef != null)
			{
				if (displayNum == 255)
				{
					Rennoro.Program.ErrorAndQuit("Not initialized");
				}

				knob = new GUIPanel(controller);
				knob.init(panelRef, 0, 0, z, displayNum);

				knob.setPos(getKnobX(), getKnobY());
			}
			
			// Runs even when panelRef is null, so mouse handling is enabled without a knob.
			setupEventsListener();
		}

		//Calcola la posizione del knob
		protected virtual int getKnobX()
		{
			// Passing the knob width as deltaSz shortens the track so the knob stays inside it:
			// with curW 200, no borders, knob width 20, range 0..100 and value 100, the offset is
			// 180 and the knob spans posX+180 to posX+200.
			if (knob == null)
			{
				return 0;
			}

			//Calcola valori x della posizione/lunghezza della progress bar
			int posX_KnobZero = getCoordByValue(currValue, knob.getCurW());

			return posX_KnobZero;
		}
		protected virtual int getKnobY()
		{
			if (knob == null)
			{
				return 0;
			}

			return getCoordCentered(knob.getCurH());
		}

		//Per trascinare il cursore
		protected virtual int getValueFromCoord(object sender, int x, int y)   //posizione click sullo slider
		{
			// x is used as an offset from the track start, not as a screen coordinate, and integer
			// division truncates: range 180, values 0..100 and x 90 give 50. The result is not
			// clamped here; base.setCurrentValue clamps it later.
			int range = curW - borderBegin - borderEnd;
			int sz = (x * (maxValue - minValue)) / range;

			sz += minValue;
			return sz;
		}

		public override void setVisible(bool visible)
		{
			base.setVisible(visible);

			if (knob != null)
			{
				knob.setVisible(visible);
			}
		}
		public override void setAlpha(byte alpha)
		{
			base.setAlpha(alpha);

			if (knob != null)
			{
				knob.setAlpha(alpha);
			}
		}
		public override void setPos(int x, int y)
		{
			base.setPos(x, y);

			if (knob != null)
			{
				knob.setPos(getKnobX(), getKnobY());
			}
		}
		public override void draw()
		{
			base.draw();

			if (knob != null)
			{
				knob.draw();
			}
		}

		public override void extendTouchArea(int add_x, int add_y)
		{
			if (knob != null)
			{
				knob.extendTouchArea(add_x, add_y);
			}
		}

		protected override void updateDrawParam()
		{
			base.updateDrawParam();

			//Foreground e background gia modificati dalla classe padre

			if (knob != null)
			{
				knob.setPos(getKnobX(), getKnobY());
			}
			// In middle mode the foreground's left edge moves with the value, so it must be
			// repositioned and not only resized as the base does.
			if (middleMode && foreground != null)
			{
				foreground.setPos(getForegroundX(), getForegroundY());
			}
		}

		/// <summary>
		/// Read-only: clicks take focus but no longer set the value.
		/// </summary>
		public void setReadonlyMode(Boolean readonlyMode)
		{
			this.readonlyMode = readonlyMode;
		}

		/// <summary>
		/// Middle mode: the foreground runs from value 0 to the current value, on either side.
		/// </summary>
		public void setMiddleMode(Boolean middleMode)
		{
			this.middleMode = middleMode;
		}
		protected override int getForegroundX()
		{
			if (!middleMode) return base.getForegroundX();
			// The foreground starts at whichever of the value and 0 lies further left: with range
			// -50..50, curW 200 and no borders, value -20 gives x = posX+60 and width |60-100| =
			// 40, reaching the zero point, while value 30 gives x = posX+100 and width 60.
			return getCoordByValue(Math.Min(currValue, 0), 0);
		}
		protected override int getForegroundW()
		{
			if (!middleMode) return base.getForegroundW();
			return Math.Abs(getOffsetFromMinValue(currValue, 0) - getOffsetFromMinValue(0, 0));
		}

		//Metodi di GUIController
		public override void enableMouseDownEvent()
		{
			// Because of this guard, a knob created after events were already enabled does not get
			// its handler attached here.
			if (!mouseDownEventEnabled)
			{
				base.enableMouseDownEvent();
				OnMouseDown += new MouseDownEventHandler(background_OnMouseDown);

				if (foreground != null)
				{
					foreground.enableMouseDownEvent();
					foreground.OnMouseDown += new MouseDownEventHandler(background_OnMouseDown);
				}

				if (knob != null)
				{
					knob.enableMouseDownEvent();
					knob.OnMouseDown += new MouseDownEventHandler(knob_OnMouseDown);
				}

				mouseDownEventEnabled = true;
			}
		}
		public override void disableMouseDownEvent()
		{
			if (mouseDownEventEnabled)
			{
				base.disableMouseDownEvent();
				OnMouseDown -= new MouseDownEventHandler(background_OnMouseDown);

				if (foreground != null)
				{
					foreground.disableMouseDownEvent();
					foreground.OnMouseDown -= new MouseDownEventHandler(background_OnMouseDown);
				}

				if (knob != null)
				{
					knob.disableMouseDownEvent();
					knob.OnMouseDown -= new MouseDownEventHandler(knob_OnMouseDown);
				}

				mouseDownEventEnabled = false;
			}
		}

		void background_OnMouseDown(object sender, int x, int y)
		{
			// The first click on an unfocused slider only takes focus, and a focused read-only
			// slider ignores the click.
			if (this.hasFocus() && !readonlyMode)
			{
				int valore = getValueFromCoord(sender, x, y);

				setCurrentValue_internal(valore);
				//Raise evento "l'utente ha settato il valore a tot"
				doOnValueCommitChange();
			}
			else if (!this.hasFocus())
			{
				this.setFocus();
			}
		}

		void knob_OnMouseDown(object sender, int x, int y)
		{
			if (!this.hasFocus())
			{
				this.setFocus();
			}
		}

		public override void setCurrentValue(int current)
		{
			if (lockSetCurrentValue == false)
			{
				setCurrentValue_internal(current);
			}
		}
		protected virtual void setCurrentValue_internal(int current)
		{
			// base.setCurrentValue clamps to the limits and moves the knob through updateDrawParam
			// only when the value changes, yet OnCursorMoving is raised below even when it did
			// not.
			base.setCurrentValue(current);

			if (knob != null)
			{
				knob.draw();
			}

			doOnCursorMoving();
		}
		protected override void drawFocus(Boolean focus)
		{
			// Focus feedback runs only when both panels exist; the knob's frame switches
			// unconditionally, the foreground's only when it has more than one frame.
			if (knob != null && foreground != null)
			{
				if (focus)
				{
					knob.setFrameNumber(1);
					if (foreground.getTotalFrames() > 1)
						foreground.setFrameNumber(1);
				}
				else
				{
					knob.setFrameNumber(0);
					if (foreground.getTotalFrames() > 1)
						foreground.setFrameNumber(0);
				}
				this.draw();
			}
		}
	}
}
