/*
 * Extends the horizontal slider with two cursor panels, a start and an end, that bound the range
 * the current value may take, and paints a strip of active segments behind them.
 * setCursorStartValue and setCursorEndValue clamp so that minValue <= startValue <= endValue <=
 * maxValue. After a change they move the panel using the base's value-to-coordinate mapping,
 * redraw it and raise the matching moving event. The visibility, alpha, position and draw
 * overrides run the base first and then pass the call on to each cursor that exists.
 * setCurrentValue_internal keeps the current value inside the start–end range.
 */
using System;
using System.Drawing;
using Rennoro;

namespace GUI {
    class GUIEditTrackBar:GUIHorizontalSlider {

        private uint activeBackgroundColor = 0x000000; //Color of  active segments
        private int activeSegmentsBorder = 0; //Border of active segments rect
        private uint backgroundColor = 0xffffff; //Color of background (inactive) segments
        /// <summary>
        /// An entry above zero marks an active segment and zero an inactive one; drawActiveSegments
        /// uses every entry except the last.
        /// </summary>
        private byte[] activeSegments = null; //Array of active/inactive segments

        private GUIPanel cursorStart; //Track start cursor
        private GUIPanel cursorEnd; //Track end cursor

        /// <summary>
        /// Starts at minValue and is kept within minValue..endValue by setCursorStartValue.
        /// </summary>
        private int startValue; //Value of track start
        /// <summary>
        /// Starts at maxValue and is kept within startValue..maxValue by setCursorEndValue.
        /// </summary>
        private int endValue; //Value of track end

        public delegate void EndBoundEventHandler(object sender);
        /// <summary>
        /// Raised from setCurrentValue_internal when the clamped current value reaches endValue
        /// while the bar is visible and has a nonempty range.
        /// </summary>
        public event EndBoundEventHandler OnEndBoundReached;
        private void endBoundReached() {
            if (OnEndBoundReached != null) OnEndBoundReached(this);
        }

        //Delegate type and event to manage the track start cursor movement
        public delegate void StartCursorMovingEventHandler(object sender, int value);
        public event StartCursorMovingEventHandler OnStartCursorMoving;
        protected void doOnStartCursorMoving() {
            // Passes startValue after it has been updated, so handlers receive the new position.
            if (OnStartCursorMoving != null) OnStartCursorMoving(this, this.startValue);
        }

        //Delegate type and event to manage the track end cursor movement
        public delegate void EndCursorMovingEventHandler(object sender, int value);
        public event EndCursorMovingEventHandler OnEndCursorMoving;
        protected void doOnEndCursorMoving() {
            if (OnEndCursorMoving != null) OnEndCursorMoving(this, this.endValue);
        }

        /// <summary>
        /// startValue and endValue take the base's minValue and maxValue as they stand at
        /// construction; later setMinValue and setMaxValue calls keep them in step.
        /// </summary>
        public GUIEditTrackBar(GUIController gCtrl) : base(gCtrl) {
            this.activeBackgroundColor = 0x000000; //Color of fill current bar
            this.backgroundColor = 0xffffff; //Color of fill background bar
            this.activeSegmentsBorder = 0;
            this.activeSegments = null;
            this.cursorStart = null;
            this.cursorEnd = null;

            this.startValue = this.minValue;
            this.endValue = this.maxValue;

        }

        #region cursorStart
        /// <summary>
        /// Each initCursorStart overload creates the start panel at the bar's z level and display,
        /// then places it from the current startValue. A displayNum of 255 is treated as the bar
        /// not yet initialized and ends the program through Program.ErrorAndQuit, so the bar's own
        /// init must come first.
        /// </summary>
        public void initCursorStart(string imageFile, int w, int h, int frames, bool transp) {
            if (this.displayNum == 255) Program.ErrorAndQuit("Not initialized");

            this.cursorStart = new GUIPanel(this.controller);
            this.cursorStart.init(imageFile, 0, 0, this.z, w, h, frames, transp, displayNum);
            this.cursorStart.setPos( this.getCursorStartX(), this.getCursorStartY() );
        }

        public void initCursorStart(uint color, int w, int h) {
            if (this.displayNum == 255) Program.ErrorAndQuit("Not initialized");

            this.cursorStart = new GUIPanel(this.controller);
            this.cursorStart.init(color, 0, 0, this.z, w, h, this.displayNum);
            this.cursorStart.setPos( this.getCursorStartX(), this.getCursorStartY() );
        }

        /// <summary>
        /// A null reference does nothing, leaving any existing start cursor as it was.
        /// </summary>
        public void initCursorStart(GUIPanel panelRef) {
            if (panelRef != null) {
                if (this.displayNum == 255) Program.ErrorAndQuit("Not initialized");

                this.cursorStart = new GUIPanel(this.controller);
                this.cursorStart.init(panelRef, 0, 0, this.z, this.displayNum);
                this.cursorStart.setPos( this.getCursorStartX(), this.getCursorStartY() );
            }
        }

        /// <summary>
        /// Converts the screen drag point to bar-relative coordinates by subtracting the bar
        /// position, then maps it to a value. setCursorStartValue clamps that value, so dragging
        /// past the end cursor stops the start cursor at endValue.
        /// </summary>
        private void cursorStart_OnMouseDrag(object sender, int x, int y) {
            int xInFather = x - this.posX;
            int yInFather = y - this.posY;
            int val = this.getValueFromCoord(sender, xInFather, yInFather);
            this.setCursorStartValue(val);
            this.cursorStart.setFocus();
        }

        #endregion

        #region cursorEnd
        /// <summary>
        /// Mirrors initCursorStart for the end panel, which is positioned from endValue.
        /// </summary>
        public void initCursorEnd(string imageFile, int w, int h, int frames, bool transp) {
            if (this.displayNum == 255) Program.ErrorAndQuit("Not initialized");

            this.cursorEnd = new GUIPanel(this.controller);
            this.cursorEnd.init(imageFile, 0, 0, this.z, w, h, frames, transp, displayNum);
            this.cursorEnd.setPos(this.getCursorEndX(), this.getCursorEndY());
        }

        public void initCursorEnd(uint color, int w, int h) {
            if (this.displayNum == 255) Program.ErrorAndQuit("Not initialized");

            this.cursorEnd = new GUIPanel(this.controller);
            this.cursorEnd.init(color, 0, 0, this.z, w, h, this.displayNum);
            this.cursorEnd.setPos(this.getCursorEndX(), this.getCursorEndY());
        }

        /// <summary>
        /// A null reference does nothing, leaving any existing end cursor as it was.
        /// </summary>
        public void initCursorEnd(GUIPanel panelRef) {
            if (panelRef != null) {
                if (this.displayNum == 255) Program.ErrorAndQuit("Not initialized");

                this.cursorEnd = new GUIPanel(this.controller);
                this.cursorEnd.init(panelRef, 0, 0, this.z, this.displayNum);
                this.cursorEnd.setPos( this.getCursorEndX(), this.getCursorEndY() );
            }
        }

        /// <summary>
        /// Uses the same conversion as the start drag; setCursorEndValue clamps below at
        /// startValue, so the end cursor cannot pass the start cursor.
        /// </summary>
        private void cursorEnd_OnMouseDrag(object sender, int x, int y) {
            int xInFather = x - this.posX;
            int yInFather = y - this.posY;
            int val = this.getValueFromCoord(sender, xInFather, yInFather);
            this.setCursorEndValue(val);
            this.cursorEnd.setFocus();
        }

        #endregion

        #region operations
        /// <summary>
        /// Without a start panel the call is ignored and startValue stays as it is. The value is
        /// clamped into minValue..endValue; for example, with min 0 and end 40, a request of 55
        /// becomes 40. Only an actual change repositions, redraws and raises OnStartCursorMoving,
        /// so repeated requests for the same value fire nothing.
        /// </summary>
        public void setCursorStartValue(int value) {
            if (this.cursorStart == null) return;

            if (value < this.minValue) value = this.minValue;
            if (value > this.endValue) value = this.endValue;

            if (this.startValue != value) {
                this.startValue = value;
                this.updateCursorStart();
                this.cursorStart.draw();
                this.doOnStartCursorMoving();
            }
        }

        /// <summary>
        /// Clamped into startValue..maxValue; for example, with start 10, a request of 3 becomes
        /// 10. As with the start cursor, nothing happens when no end panel exists or the value is
        /// unchanged.
        /// </summary>
        public void setCursorEndValue(int value) {
            if (this.cursorEnd == null) return;

            if (value < this.startValue) value = this.startValue;
            if (value > this.maxValue) value = this.maxValue;

            if (this.endValue != value) {
                this.endValue = value;
                this.updateCursorEnd();
                this.cursorEnd.draw();
                this.doOnEndCursorMoving();
            }
        }

        /// <summary>
        /// setCursorStartValue returns early without a start panel, so in that case startValue is
        /// assigned directly to follow the new minimum. With a panel, the start is reset to min
        /// (capped at endValue) and not only raised: a start of 30 with a new min of 10 becomes 10.
        /// </summary>
        public override void setMinValue(int min) {
            base.setMinValue(min);
            if (this.cursorStart == null) this.startValue = min;
            this.setCursorStartValue(min);
        }

        /// <summary>
        /// Mirrors setMinValue: endValue is assigned directly when there is no end panel; otherwise
        /// the end cursor is reset to max, floored at startValue.
        /// </summary>
        public override void setMaxValue(int max) {
            base.setMaxValue(max);
            if (this.cursorEnd == null) this.endValue = max;
            this.setCursorEndValue(max);
        }

        /// <summary>
        /// Recomputes the start panel position from startValue; it is called after a value change
        /// and after the bar moves.
        /// </summary>
        protected void updateCursorStart() {
            if (this.cursorStart != null) {
                int wCursor = this.cursorStart.getCurW(), hCursor = this.cursorStart.getCurH();
                int x = this.getCursorStartX();
                int y = this.getCursorStartY();

                this.cursorStart.setPos(x, y);
            }
        }

        /// <summary>
        /// Recomputes the end panel position from endValue, like updateCursorStart.
        /// </summary>
        protected void updateCursorEnd() {
            if (this.cursorEnd != null) {
                int wCursor = this.cursorEnd.getCurW(), hCursor = this.cursorEnd.getCurH();
                int x = this.getCursorEndX();
                int y = this.getCursorEndY();

                this.cursorEnd.setPos(x, y);
            }
        }

        public int getStartValue() {
            return this.startValue;
        }

        public int getEndValue() {
            return this.endValue;
        }

        /// <summary>
        /// Clamps the requested value into startValue..endValue before the base stores it; for
        /// example, with start 10 and end 50, a request of 60 stores 50. The end-bound event fires
        /// whenever the stored value is at endValue, the range is nonempty and the bar is visible.
        /// It can therefore fire again on every call that lands on the end.
        /// </summary>
        protected override void setCurrentValue_internal(int current) {
            if (current < this.startValue) current = this.startValue;
            else if (current > this.endValue) current = this.endValue;

            base.setCurrentValue_internal(current);

            if (this.maxValue > this.minValue && this.visible && current >= this.endValue) {
                this.endBoundReached();
            }
        }

        /// <summary>
        /// The cursor panels follow the bar's visibility after the base applies it.
        /// </summary>
        public override void setVisible(bool visible) {
            base.setVisible(visible);
            if (this.cursorStart != null) 
                this.cursorStart.setVisible(visible);
            if (this.cursorEnd != null)  
                this.cursorEnd.setVisible(visible);
        }

        /// <summary>
        /// Applies the same alpha to both cursors so they match the bar.
        /// </summary>
        public override void setAlpha(byte alpha) {
            base.setAlpha(alpha);
            if (this.cursorStart != null) 
                this.cursorStart.setAlpha(alpha);
            if (this.cursorEnd != null) 
                this.cursorEnd.setAlpha(alpha);
        }

        /// <summary>
        /// Cursor positions derive from the bar's coordinates, so both are recomputed after the
        /// base moves the bar.
        /// </summary>
        public override void setPos(int x, int y) {
            base.setPos(x, y);
            this.updateCursorStart();
            this.updateCursorEnd();
        }

        /// <summary>
        /// Each existing cursor is drawn after the bar's own draw.
        /// </summary>
        public override void draw() {
            base.draw();
            if (this.cursorStart != null) 
                this.cursorStart.draw();
            if (this.cursorEnd != null) 
                this.cursorEnd.draw();
        }

        /// <summary>
        /// Call only after a start cursor has been created, because the panel is used directly.
        /// </summary>
        public bool hasFocusCursorStart() {
            bool ret = this.cursorStart.hasFocus();
            return ret;
        }

        /// <summary>
        /// Call only after an end cursor has been created, because the panel is used directly.
        /// </summary>
        public bool hasFocusCursorEnd() {
            bool ret = this.cursorEnd.hasFocus();
            return ret;
        }

        /// <summary>
        /// Focus is shown by image frame: frame 1 when focused and frame 0 when not, and only for
        /// cursors with more than one frame. Single-frame cursors change focus without a redraw.
        /// Requires the start panel to exist.
        /// </summary>
        public void setFocusCursorStart(bool focus) {
            if (focus) {
                this.cursorStart.setFocus();

                if (this.cursorStart.getTotalFrames() > 1) {
                    this.cursorStart.setFrameNumber(1);
                    this.cursorStart.draw();
                }
            } else {
                this.cursorStart.removeFocus();
                if (this.cursorStart.getTotalFrames() > 1) {
                    this.cursorStart.setFrameNumber(0);
                    this.cursorStart.draw();
                }
            }
        }

        /// <summary>
        /// Uses the same frame scheme as setFocusCursorStart, for the end panel; requires the end
        /// panel to exist.
        /// </summary>
        public void setFocusCursorEnd(bool focus) {
            if (focus) {
                this.cursorEnd.setFocus();

                if (this.cursorEnd.getTotalFrames() > 1) {
                    this.cursorEnd.setFrameNumber(1);
                    this.cursorEnd.draw();
                }
            } else {
                this.cursorEnd.removeFocus();
                if (this.cursorEnd.getTotalFrames() > 1) {
                    this.cursorEnd.setFrameNumber(0);
                    this.cursorEnd.draw();
                }
            }
        }

        /// <summary>
        /// Places the start cursor's right edge on the coordinate of startValue, so it sits left of
        /// the start point, while the end cursor begins at its point.
        /// </summary>
        protected virtual int getCursorStartX() {
            int x = this.getCoordByValue(startValue, 0);
            return x - this.cursorStart.getCurW();
        }

        protected virtual int getCursorEndX() {
            int x = this.getCoordByValue(endValue, 0);
            return x;
        }

        /// <summary>
        /// Both cursors are centred vertically on the bar by their own height through
        /// getCoordCentered.
        /// </summary>
        protected virtual int getCursorStartY() {
            int y = this.getCoordCentered(this.cursorStart.getCurH());
            return y ;
        }

        protected virtual int getCursorEndY() {
            int y = this.getCoordCentered(this.cursorEnd.getCurH());
            return y;
        }

        /// <summary>
        /// Stores the array reference and repaints at once; later changes to the caller's array
        /// show only at the next drawActiveSegments.
        /// </summary>
        public void setActiveSegments(byte[] segments) {
            this.activeSegments = segments;
            this.drawActiveSegments();
        }

        /// <summary>
        /// A vertical inset applied at top and bottom of the strip; it takes effect at the next
        /// drawActiveSegments.
        /// </summary>
        public void setActiveSegmentsBorders(int border) {
            this.activeSegmentsBorder = border;
        }

        /// <summary>
        /// The argument order is background then active, the reverse of the field order; the
        /// colours are applied only at the next repaint.
        /// </summary>
        public void setSegmentsColors(uint backgColor, uint activeColor) {
            this.activeBackgroundColor = activeColor;
            this.backgroundColor = backgColor;
        }

        /// <summary>
        /// Paints into the bar's own surface (this.id). First it fills the whole area between
        /// borderBegin and borderEnd with the background colour, inset vertically by
        /// activeSegmentsBorder. Then it draws one rectangle for each run of consecutive active
        /// entries.
        /// </summary>
        public void drawActiveSegments() {
            int wActiveSegs = this.curW - this.borderBegin - this.borderEnd;
            int hActiveSegs = this.curH - 2 * this.activeSegmentsBorder;

            if (this.activeSegments != null) {
                RectParam activeSegsRectParam = new RectParam();
                activeSegsRectParam.color = this.backgroundColor;
                activeSegsRectParam.x = this.borderBegin;
                activeSegsRectParam.y = this.activeSegmentsBorder;
                activeSegsRectParam.w = wActiveSegs;
                activeSegsRectParam.h = hActiveSegs;
                this.graphic.refillRect(this.id, activeSegsRectParam);

                RectParam segmentRectParam = new RectParam();

                // n entries give n-1 segments spread over the width.
                int activeSegsCount = this.activeSegments.Length - 1; //Lenght - 1 entry

                // For example, curW 110 with borders of 5 and 5 gives a width of 100, and a
                // 5-entry array gives 4 segments of 25 pixels each.
                float segWidth = (float)wActiveSegs / (float)activeSegsCount;

                int startX = 0, wSegs = 0;

                int totCount = 0;

                // Adjacent active segments merge into one rectangle. Tracing [0,1,1,0,x] with the
                // numbers above: a run starts at i=1 and grows to 2 at i=2, then the zero at i=3
                // draws x = 5 + round(1*25) = 30 and w = round(2*25) = 50.
                for (int i = 0; i < activeSegsCount; i++) {
                    if (this.activeSegments[i] > 0) {
                        if (wSegs == 0) startX = i; //Start rect
                        wSegs++;
                    }

                    // The last counted segment also closes a run, so a run that reaches the end is
                    // still drawn.
                    if (this.activeSegments[i] == 0 || i == (activeSegsCount - 1)) { //End rect or last segment
                        if (wSegs > 0) { //Draw rect area
                            segmentRectParam.color = this.activeBackgroundColor;
                            segmentRectParam.x = this.borderBegin + (int)Math.Round(startX * segWidth);
                            segmentRectParam.y = this.activeSegmentsBorder;
                            segmentRectParam.w = (int)Math.Round(wSegs * segWidth);
                            segmentRectParam.h = hActiveSegs;
                            this.graphic.refillRect(this.id, segmentRectParam);

                            wSegs = 0;
                            totCount++;
                        }
                    }
                }
            }
            else {
                // With no array only the background is painted, which covers any segments drawn
                // earlier.
                RectParam activeSegsRectParam = new RectParam();
                activeSegsRectParam.color = this.backgroundColor;
                activeSegsRectParam.x = this.borderBegin;
                activeSegsRectParam.y = this.activeSegmentsBorder;
                activeSegsRectParam.w = wActiveSegs;
                activeSegsRectParam.h = hActiveSegs;
                this.graphic.refillRect(this.id, activeSegsRectParam);
            }

            // Both cursors are force-drawn after the fills, so they are painted again after the
            // new strip.
            if (this.cursorEnd != null)
                this.cursorEnd.forceDraw();
            if (this.cursorStart != null)
                this.cursorStart.forceDraw();
        }
        #endregion

    }
}
