/*
 * Implements a horizontal scroll bar control on ScrollBarBase, with an arrow button at each end, a
 * draggable thumb, and a page region on each side of the thumb. Every mouse press goes through
 * HitTest, which sorts a point into arrow, page region, thumb or nothing. It does this with
 * rectangles worked out from the client width and the current Value. A press on an arrow or page
 * region steps the value once, then enters a modal loop where a 200 ms timer repeats the step
 * while the button stays down. A thumb drag tracks a pixel position and converts it to a logical
 * value with PixelToLogical. Hover and pressed states live in fields that painting reads, so
 * handlers that change them call Invalidate.
 */
namespace App.Controls
{
    using App.Bands;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using x5 = ScrollBarDisplay;
    using w5 = RenderStyle;

    [ToolboxItem(true)]
    public class ArrowScrollBar : ScrollBarBase
    {
        private const int MinThumbWidth = 6;
        /// <summary>
        /// Backing fields for the custom events below; each Raise method reads them directly and
        /// does nothing while they are null.
        /// </summary>
        private MouseWheelHandler thumbMoved;
        private MouseWheelHandler trackMoved;
        private EventHandler decrementClicked;
        private EventHandler incrementClicked;
        private EventHandler dragStarted;
        private EventHandler dragEnded;
        /// <summary>
        /// Visual states of the two arrow buttons; DrawArrows reads them, and the mouse handlers
        /// and the repeat loop set them.
        /// </summary>
        private ArrowState decrementState = ArrowState.Normal;
        private ArrowState incrementState = ArrowState.Normal;
        /// <summary>
        /// Set by OnMouseUp so that the first mouse-move after a release is ignored and does not
        /// overwrite the freshly reset states.
        /// </summary>
        private bool skipNextMove = false;
        private bool dragging = false;
        /// <summary>
        /// Value at the moment the thumb was pressed; outside Continuous display mode the release
        /// reports the whole drag relative to it.
        /// </summary>
        private double dragStartValue = 0.0;
        /// <summary>
        /// Client x of the last mouse position applied to the drag; DragThumbTo moves the thumb by
        /// the difference from it.
        /// </summary>
        private int lastMouseX = 0;
        /// <summary>
        /// Area pressed when the repeat loop started; each timer tick repeats only the step for
        /// this area.
        /// </summary>
        private HitArea repeatHitArea = HitArea.None;
        /// <summary>
        /// Makes the first timer tick skip its step, so holding the button gives one immediate
        /// step, a pause of two intervals, then a step every interval.
        /// </summary>
        private bool skipFirstTick = false;
        /// <summary>
        /// Thumb's left edge in client pixels during a drag, kept as a double and not clamped, so
        /// moving past an end and back needs the same distance before the value changes again.
        /// </summary>
        private double thumbPixelPos = 0.0;
        /// <summary>
        /// Set by the first timer tick; RunRepeatLoop checks it on exit, and OnMouseDown checks it
        /// to avoid entering a nested loop.
        /// </summary>
        private bool repeating = false;

        /// <summary>
        /// MethodImplOptions.Synchronized makes add and remove lock on the control instance.
        /// Delegate.Combine and Delegate.Remove build a new invocation list each time, replacing
        /// the field rather than changing it in place.
        /// </summary>
        public event MouseWheelHandler ThumbMoved
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.thumbMoved = (MouseWheelHandler) Delegate.Combine(this.thumbMoved, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.thumbMoved = (MouseWheelHandler) Delegate.Remove(this.thumbMoved, value);
            }
        }

        public event MouseWheelHandler TrackMoved
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.trackMoved = (MouseWheelHandler) Delegate.Combine(this.trackMoved, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.trackMoved = (MouseWheelHandler) Delegate.Remove(this.trackMoved, value);
            }
        }

        public event EventHandler DecrementClicked
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.decrementClicked = (EventHandler) Delegate.Combine(this.decrementClicked, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.decrementClicked = (EventHandler) Delegate.Remove(this.decrementClicked, value);
            }
        }

        public event EventHandler IncrementClicked
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.incrementClicked = (EventHandler) Delegate.Combine(this.incrementClicked, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.incrementClicked = (EventHandler) Delegate.Remove(this.incrementClicked, value);
            }
        }

        /// <summary>
        /// Declared new, which hides the base class event of the same name; handlers added through
        /// this type go to the dragStarted field that RaiseDragStarted invokes.
        /// </summary>
        public new event EventHandler DragStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.dragStarted = (EventHandler) Delegate.Combine(this.dragStarted, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.dragStarted = (EventHandler) Delegate.Remove(this.dragStarted, value);
            }
        }

        /// <summary>
        /// Also hides a base event; handlers go to dragEnded, which RaiseDragEnded invokes.
        /// </summary>
        public new event EventHandler DragEnded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.dragEnded = (EventHandler) Delegate.Combine(this.dragEnded, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.dragEnded = (EventHandler) Delegate.Remove(this.dragEnded, value);
            }
        }

        public ArrowScrollBar()
        {
        }

        public ArrowScrollBar(Control parent) : base(parent)
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button scrolls; other buttons just pass through the base handler.
            if (e.Button == MouseButtons.Left)
            {
                HitArea hit = this.HitTest(new Point(e.X, e.Y));
                if (hit == HitArea.LeftArrow)
                {
                    // Arrow presses mark the button pushed and step by SmallChange; the Raise call
                    // fires only if the step actually changed the value.
                    this.decrementState = ArrowState.Pushed;
                    base.SetValue(base.d() - this.SmallChange);
                    this.RaiseDecrementClicked();
                }
                else if (hit == HitArea.RightArrow)
                {
                    this.incrementState = ArrowState.Pushed;
                    base.SetValue(base.d() + this.SmallChange);
                    this.RaiseIncrementClicked();
                }
                else if (hit == HitArea.LeftTrack)
                {
                    // A page-region press steps a whole LargeChange toward that side of the thumb.
                    base.SetValue(base.d() - this.LargeChange);
                    this.RaiseDragStarted();
                }
                else if (hit == HitArea.RightTrack)
                {
                    base.SetValue(base.d() + this.LargeChange);
                    this.RaiseDragEnded();
                }
                else if (hit == HitArea.Thumb)
                {
                    // Capturing the mouse keeps move and up messages coming while the pointer is
                    // dragged outside the bar.
                    base.Capture = true;
                    this.dragging = true;
                    this.DrawState = ArrowState.Pushed;
                    this.lastMouseX = e.X;
                    // Seeds the drag from the thumb's current pixel position, so the first move
                    // shifts the thumb by the mouse delta rather than snapping it to the pointer.
                    this.thumbPixelPos = this.LogicalToPixel(this.Value);
                    this.dragStartValue = this.Value;
                    base.Invalidate();
                }
                // Arrow and page presses fall into RunRepeatLoop, which blocks here until the
                // button is released or Escape is pressed; a thumb press or a miss returns at
                // once.
                if (!(this.repeating || ((hit == HitArea.Thumb) || (hit == HitArea.None))))
                {
                    this.RunRepeatLoop(hit);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.skipNextMove)
            {
                this.skipNextMove = false;
            }
            else
            {
                // All three states reset first so that only the part under the pointer is left
                // highlighted after this move.
                this.decrementState = ArrowState.Normal;
                this.incrementState = ArrowState.Normal;
                this.DrawState = ArrowState.Normal;
                HitArea hit = this.HitTest(new Point(e.X, e.Y));
                if (hit == HitArea.LeftArrow)
                {
                    this.decrementState = ArrowState.Hot;
                }
                else if (hit == HitArea.RightArrow)
                {
                    this.incrementState = ArrowState.Hot;
                }
                else if ((hit == HitArea.Thumb) || this.dragging)
                {
                    if (this.dragging)
                    {
                        this.DrawState = ArrowState.Pushed;
                        this.DragThumbTo(e.X);
                        this.lastMouseX = e.X;
                        // In Continuous mode every move reports its own step. A rise goes to
                        // TrackMoved and a fall to ThumbMoved, and both receive a positive count.
                        // Each value is truncated before the subtraction, so a move from 10.2 to
                        // 12.7 reports 12 - 10 = 2.
                        if (this.DisplayMode == x5.Continuous)
                        {
                            if (this.Value > this.PreviousValue)
                            {
                                this.RaiseTrackMoved((int) this.Value - (int) this.PreviousValue);
                            }
                            else
                            {
                                this.RaiseThumbMoved((int) this.PreviousValue - (int) this.Value);
                            }
                        }
                    }
                    else
                    {
                        this.DrawState = ArrowState.Hot;
                    }
                }
                base.Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                this.decrementState = ArrowState.Normal;
                this.incrementState = ArrowState.Normal;
                this.DrawState = ArrowState.Normal;
                // The release is usually followed by a move message, which would otherwise
                // recompute hover states against the just-reset fields.
                this.skipNextMove = true;
                if (this.dragging)
                {
                    base.Capture = false;
                    this.DrawState = ArrowState.Normal;
                    // Applies the last pointer movement before the drag state is cleared, so the
                    // final value matches the release point.
                    this.DragThumbTo(e.X);
                    this.dragging = false;
                    // Reports the last step of the drag, or the whole drag when moves were not
                    // reported, using the same direction rule as mouse-move.
                    if (this.DisplayMode != x5.Continuous)
                    {
                        // Without per-move reports, measuring from the drag's starting value turns
                        // the whole drag into one event; for example, a drag from 10 to 35 raises
                        // TrackMoved with 25.
                        this.PreviousValue = this.dragStartValue;
                    }
                    if (this.Value > this.PreviousValue)
                    {
                        this.RaiseTrackMoved((int) this.Value - (int) this.PreviousValue);
                    }
                    else
                    {
                        this.RaiseThumbMoved((int) this.PreviousValue - (int) this.Value);
                    }
                    this.OnDragEnded();
                }
                base.Invalidate();
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Mouse-enter carries no coordinates, so the pointer is read from the screen position
            // and mapped into client space.
            Point pt = Control.MousePosition;
            pt = base.PointToClient(pt);
            HitArea hit = this.HitTest(pt);
            if (hit == HitArea.LeftArrow)
            {
                this.decrementState = ArrowState.Hot;
            }
            else if (hit == HitArea.RightArrow)
            {
                this.incrementState = ArrowState.Hot;
            }
            else if (hit == HitArea.Thumb)
            {
                this.DrawState = ArrowState.Hot;
            }
            base.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.decrementState = ArrowState.Normal;
            this.incrementState = ArrowState.Normal;
            this.DrawState = ArrowState.Normal;
            base.Invalidate();
        }

        /// <summary>
        /// Docks the bar along the bottom of ParentControl's client area, inset by F() on each side
        /// and with height e(). When Dirty is set, the width also gives up E() on the right.
        /// Nothing happens without a parent.
        /// </summary>
        protected override void OnBarReset()
        {
            if (this.ParentControl != null)
            {
                Rectangle rc = this.ParentControl.ClientRectangle;
                if (this.Dirty)
                {
                    base.Bounds = new Rectangle(rc.Left + base.F(), (rc.Bottom - (base.F() * 2)) - base.e(), (rc.Width - (base.F() * 2)) - base.E(), base.e());
                }
                else
                {
                    base.Bounds = new Rectangle(rc.Left + base.F(), (rc.Bottom - (base.F() * 2)) - base.e(), rc.Width - (base.F() * 2), base.e());
                }
            }
        }

        protected override void OnPaintContent(Graphics g)
        {
            // The background is always painted; the arrows and thumb appear only when the control
            // is enabled, and the extra thumb drawing only when Active.
            this.PaintBackground(g);
            if (base.Enabled)
            {
                this.DrawArrows(g);
                this.PaintThumb(g, this.DrawState);
                if (this.Active)
                {
                    this.DrawThumb(g, this.DrawState);
                }
            }
        }

        /// <summary>
        /// Computes the thumb rectangle that HitTest, GetPageRectangle and painting all use. It
        /// always returns a rectangle of height e() minus two pixels.
        /// </summary>
        protected override Rectangle GetTrackRectangle()
        {
            // Computed before the 6-pixel floor further down, so the position checks below use the
            // unfloored width.
            double thumbWidth = this.CalculateThumbWidth();
            int x = 0;
            if (this.dragging)
            {
                // During a drag the clamped pixel position is used directly, so the thumb follows
                // the mouse without rounding through Value.
                x = this.ClampThumbPosition((int) thumbWidth);
            }
            else
            {
                x = (int) this.LogicalToPixel(this.Value);
            }
            // At the largest reachable value the thumb is placed flush against the right arrow,
            // hiding any gap left by rounding in LogicalToPixel.
            if (this.Value == (this.Maximum - this.LargeChange))
            {
                x = (base.ClientRectangle.Width - base.e()) - ((int) thumbWidth);
            }
            else if ((x + thumbWidth) > (base.ClientRectangle.Width - base.e()))
            {
                // If the thumb would overrun the right arrow, Value is set to the logical position
                // of x. RepeatOnHold is raised only around that SetValue call.
                double xpos = this.PixelToLogical((double) x);
                this.RepeatOnHold = true;
                base.SetValue((int) xpos);
                this.RepeatOnHold = false;
            }
            Rectangle rc = Rectangle.Empty;
            if (thumbWidth < 6.0)
            {
                thumbWidth = 6.0;
            }
            rc = new Rectangle(x, 0, (int) thumbWidth, base.e());
            // Shrinks the rectangle by one pixel at the top and at the bottom, keeping the thumb
            // off the bar's edges.
            rc.Inflate(0, -1);
            return rc;
        }

        protected override void WndProc(ref Message message)
        {
            switch (message.Msg)
            {
                // 0x20A is the Win32 mouse-wheel message; it is handled here and not passed to the
                // base, and every other message goes through to the base.
                case 0x20a:
                    this.HandleMouseWheel(ref message);
                    return;
            }
            base.WndProc(ref message);
        }

        protected virtual void DrawArrows(Graphics g)
        {
            Rectangle rect = this.GetArrowRectangle(true);
            Rectangle rect2 = this.GetArrowRectangle(false);
            // The left arrow glyph is drawn with the decrement state and the right one with the
            // increment state, so hover and pressed looks follow the mouse handlers.
            this.PaintArrowGlyph(g, rect, global::Imaging.E.B, this.decrementState);
            this.PaintArrowGlyph(g, rect2, global::Imaging.E.b, this.incrementState);
        }

        protected virtual void DrawThumb(Graphics g, ArrowState drawState)
        {
            Rectangle rc = this.GetTrackRectangle();
            // Native mode draws the thumb through the theme handle only when native rendering is
            // available and SettingsHelper.A() returns nonzero; otherwise nothing extra is drawn
            // in that mode.
            if (this.RenderMode == w5.Native)
            {
                if (this.IsNativeRendering() && (global::I.SettingsHelper.A() != 0))
                {
                    // The device context is taken from the Graphics for the native call and
                    // released straight after; the Graphics cannot be drawn on between those two
                    // calls.
                    IntPtr hdc = g.GetHdc();
                    NativeRect area = global::Imaging.RectangleConverter.ToEdgeRectangle(rc);
                    global::I.SettingsHelper.A(this.NativeThemeHandle, hdc, 8, 0, ref area, ref area);
                    g.ReleaseHdc(hdc);
                }
            }
            else if (rc.Width >= 12)
            {
                // Draws eight vertical grip lines in adjacent columns starting at thumbCenter
                // minus VerticalMinSize / 2, 4 pixels below the top edge. They alternate between
                // UpperColor and LowerColor, and each LowerColor line is shifted down one pixel,
                // which gives a ridged look.
                int thumbCenter = rc.Left + (rc.Width / 2);
                int secLen = base.ClientRectangle.Top + 4;
                Pen darkPen = new Pen(this.UpperColor);
                Pen lightPen = new Pen(this.LowerColor);
                Point pt = new Point(thumbCenter - (VerticalMinSize / 2), secLen);
                Point pt2 = new Point(thumbCenter - (VerticalMinSize / 2), secLen + HorizontalMinSize - 1);
                g.DrawLine(darkPen, pt, pt2);
                pt = new Point((thumbCenter - (VerticalMinSize / 2)) + 1, secLen + 1);
                pt2 = new Point((thumbCenter - (VerticalMinSize / 2)) + 1, secLen + HorizontalMinSize);
                g.DrawLine(lightPen, pt, pt2);
                pt = new Point((thumbCenter - (VerticalMinSize / 2)) + 2, secLen);
                pt2 = new Point((thumbCenter - (VerticalMinSize / 2)) + 2, secLen + HorizontalMinSize - 1);
                g.DrawLine(darkPen, pt, pt2);
                pt = new Point((thumbCenter - (VerticalMinSize / 2)) + 3, secLen + 1);
                pt2 = new Point((thumbCenter - (VerticalMinSize / 2)) + 3, secLen + HorizontalMinSize);
                g.DrawLine(lightPen, pt, pt2);
                pt = new Point((thumbCenter - (VerticalMinSize / 2)) + 4, secLen);
                pt2 = new Point((thumbCenter - (VerticalMinSize / 2)) + 4, secLen + HorizontalMinSize - 1);
                g.DrawLine(darkPen, pt, pt2);
                pt = new Point((thumbCenter - (VerticalMinSize / 2)) + 5, secLen + 1);
                pt2 = new Point((thumbCenter - (VerticalMinSize / 2)) + 5, secLen + HorizontalMinSize);
                g.DrawLine(lightPen, pt, pt2);
                pt = new Point((thumbCenter - (VerticalMinSize / 2)) + 6, secLen);
                pt2 = new Point((thumbCenter - (VerticalMinSize / 2)) + 6, secLen + HorizontalMinSize - 1);
                g.DrawLine(darkPen, pt, pt2);
                pt = new Point((thumbCenter - (VerticalMinSize / 2)) + 7, secLen + 1);
                pt2 = new Point((thumbCenter - (VerticalMinSize / 2)) + 7, secLen + HorizontalMinSize);
                g.DrawLine(lightPen, pt, pt2);
                // The pens are created for each paint, so they are disposed here.
                darkPen.Dispose();
                lightPen.Dispose();
            }
        }

        protected override Size DefaultSize
        {
            get
            {
                // 200 pixels wide and 0x11 (17) pixels tall when no size is set.
                return new Size(200, 0x11);
            }
        }

        public ImageStrip DecrementImage
        {
            get
            {
                return this.LeftArrowImages;
            }
            set
            {
                // Raises a change notification only when a different ImageStrip reference is
                // assigned; setting the same one again is silent.
                if (this.LeftArrowImages != value)
                {
                    this.LeftArrowImages = value;
                    base.RaisePropertyChanged(ChangeKind.DecrementImage);
                }
            }
        }

        public ImageStrip IncrementImage
        {
            get
            {
                return this.RightArrowImages;
            }
            set
            {
                if (this.RightArrowImages != value)
                {
                    this.RightArrowImages = value;
                    base.RaisePropertyChanged(ChangeKind.IncrementImage);
                }
            }
        }

        /// <summary>
        /// Checks in a fixed order: left arrow, right arrow, left page, right page, thumb. The
        /// first match wins, so a point inside both an arrow and another area counts as the arrow.
        /// Since GetPageRectangle and GetTrackRectangle both depend on the current thumb position,
        /// the result for a given point changes as Value changes.
        /// </summary>
        public HitArea HitTest(Point point)
        {
            Rectangle chan1Rect = this.GetArrowRectangle(true);
            if (chan1Rect.Contains(point))
            {
                return HitArea.LeftArrow;
            }
            Rectangle chan2Rect = this.GetArrowRectangle(false);
            if (chan2Rect.Contains(point))
            {
                return HitArea.RightArrow;
            }
            Rectangle decLargeRect = this.GetPageRectangle(true);
            if (decLargeRect.Contains(point))
            {
                return HitArea.LeftTrack;
            }
            Rectangle incLargeRect = this.GetPageRectangle(false);
            if (incLargeRect.Contains(point))
            {
                return HitArea.RightTrack;
            }
            Rectangle thumbRect = this.GetTrackRectangle();
            if (thumbRect.Contains(point))
            {
                return HitArea.Thumb;
            }
            return HitArea.None;
        }

        private void RaiseThumbMoved(int delta)
        {
            // Like every Raise method here, this fires only when the value actually changed, so
            // steps clamped at a limit stay silent.
            if ((this.thumbMoved != null) && (this.PreviousValue != this.Value))
            {
                this.thumbMoved(this, delta);
            }
        }

        private void RaiseTrackMoved(int delta)
        {
            if ((this.trackMoved != null) && (this.PreviousValue != this.Value))
            {
                this.trackMoved(this, delta);
            }
        }

        private void RaiseDragStarted()
        {
            if ((this.dragStarted != null) && (this.PreviousValue != this.Value))
            {
                this.dragStarted(this, EventArgs.Empty);
            }
        }

        private void RaiseDragEnded()
        {
            if ((this.dragEnded != null) && (this.PreviousValue != this.Value))
            {
                this.dragEnded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs a modal loop that keeps OnMouseDown from returning while an arrow or page region is
        /// held. It captures the mouse and starts a 200 ms timer whose ticks repeat the step for
        /// the pressed area. It then keeps reading messages until ClickPending becomes true.
        /// </summary>
        private void RunRepeatLoop(HitArea hit)
        {
            this.ClickPending = false;
            base.Capture = true;
            this.skipFirstTick = true;
            Timer scrollTimer = new Timer();
            scrollTimer.Tick += new EventHandler(this.OnRepeatTimerTick);
            scrollTimer.Interval = 200;
            scrollTimer.Start();
            this.repeatHitArea = hit;
            while (!this.ClickPending)
            {
                // Each pass fills a NativeMessage through GdiNative.A and branches on its sz
                // field. For mouse messages, a point is derived from its B field.
                global::F.NativeMessage message = new global::F.NativeMessage();
                global::j.GdiNative.A(ref message, 0, 0, 0);
                Point pt = new Point(0, 0);
                if (((message.sz == 0x200) || (message.sz == 0x202)) || (message.sz == 0x203))
                {
                    pt = global::j.GdiNative.djb(message.B);
                }
                switch (message.sz)
                {
                    // Mouse-move (0x200) only refreshes which arrow looks hot; the actual stepping
                    // is left to the timer.
                    case 0x200:
                    {
                        HitArea trackBarHit = this.HitTest(pt);
                        this.UpdateArrowHotState(trackBarHit);
                        base.Invalidate();
                        break;
                    }
                    // Left-button up (0x202) or double-click (0x203) ends the loop; the message is
                    // still passed to GdiNative.a.
                    case 0x202:
                    case 0x203:
                        this.ClickPending = true;
                        global::j.GdiNative.a(ref message);
                        break;

                    // Key-down (0x100) with Escape (0x1B) also ends the loop, and that key message
                    // is not passed on.
                    case 0x100:
                        if (message.a.ToInt32() == 0x1b)
                        {
                            this.ClickPending = true;
                        }
                        break;

                    default:
                        global::j.GdiNative.a(ref message);
                        break;
                }
            }
            // The timer is stopped and disposed before capture is released, so no tick can step
            // the value after the loop ends.
            scrollTimer.Stop();
            scrollTimer.Dispose();
            base.Invalidate();
            base.Capture = false;
            // Only a hold that lasted at least one tick calls OnDragStarted, and the flag is
            // cleared so the next press starts fresh.
            if (this.repeating)
            {
                this.repeating = false;
                this.OnDragStarted();
            }
        }

        /// <summary>
        /// Resets both arrows and then highlights only the one under the pointer; page regions and
        /// the thumb keep their state.
        /// </summary>
        private void UpdateArrowHotState(HitArea hit)
        {
            this.decrementState = ArrowState.Normal;
            this.incrementState = ArrowState.Normal;
            if (hit == HitArea.LeftArrow)
            {
                this.decrementState = ArrowState.Hot;
            }
            else if (hit == HitArea.RightArrow)
            {
                this.incrementState = ArrowState.Hot;
            }
        }

        private void OnRepeatTimerTick(object timeObject, EventArgs eventArgs)
        {
            // Runs on every tick, including the skipped first one, so repeating and OnValueChanged
            // happen before any step.
            this.repeating = true;
            this.OnValueChanged();
            if (this.skipFirstTick)
            {
                this.skipFirstTick = false;
            }
            else
            {
                // The pointer is re-read on each tick, and the step runs only while it is still
                // inside the originally pressed area. Sliding off pauses the repeat and sliding
                // back resumes it.
                Point pt = Control.MousePosition;
                pt = base.PointToClient(pt);
                Rectangle rect = Rectangle.Empty;
                if (this.repeatHitArea == HitArea.LeftArrow)
                {
                    rect = this.GetArrowRectangle(true);
                    if (rect.Contains(pt))
                    {
                        base.SetValue(base.d() - this.SmallChange);
                        this.RaiseDecrementClicked();
                    }
                }
                else if (this.repeatHitArea == HitArea.RightArrow)
                {
                    rect = this.GetArrowRectangle(false);
                    if (rect.Contains(pt))
                    {
                        base.SetValue(base.d() + this.SmallChange);
                        this.RaiseIncrementClicked();
                    }
                }
                else if (this.repeatHitArea == HitArea.LeftTrack)
                {
                    // The page rectangle is recomputed from the thumb each tick, so holding on a
                    // page region stops stepping once the thumb grows to cover the pointer.
                    rect = this.GetPageRectangle(true);
                    if (rect.Contains(pt))
                    {
                        base.SetValue(base.d() - this.LargeChange);
                        this.RaiseDragStarted();
                    }
                }
                else if (this.repeatHitArea == HitArea.RightTrack)
                {
                    rect = this.GetPageRectangle(false);
                    if (rect.Contains(pt))
                    {
                        base.SetValue(base.d() + this.LargeChange);
                        this.RaiseDragEnded();
                    }
                }
            }
        }

        /// <summary>
        /// Records the current Value as PreviousValue before any change, so the Raise methods and
        /// drag reports compare against it. Targets are then clamped to between 0 and Maximum -
        /// LargeChange. With Maximum 100 and LargeChange 20, a target of 95 gives 80 and a target
        /// of -3 gives 0.
        /// </summary>
        private void ScrollToPosition(double fpos)
        {
            if (this.Value == fpos)
            {
                this.PreviousValue = this.Value;
            }
            else
            {
                this.PreviousValue = this.Value;
                double toScrollTo = fpos;
                if (toScrollTo >= (this.Maximum - this.LargeChange))
                {
                    this.Value = this.Maximum - this.LargeChange;
                }
                else if (toScrollTo < 0.0)
                {
                    this.Value = 0.0;
                }
                else
                {
                    this.Value = toScrollTo;
                }
                // Repaints only when clamping still left the value different.
                if (this.PreviousValue != this.Value)
                {
                    base.Invalidate();
                }
            }
        }

        /// <summary>
        /// Moves the stored pixel position by the mouse delta since lastMouseX and scrolls to its
        /// logical equivalent. Callers update lastMouseX afterwards.
        /// </summary>
        private void DragThumbTo(int xPos)
        {
            int delta = xPos - this.lastMouseX;
            this.thumbPixelPos += delta;
            double position = this.PixelToLogical(this.thumbPixelPos);
            this.ScrollToPosition(position);
        }

        /// <summary>
        /// Both arrows are squares of side e() at the top of the client area, one at the left edge
        /// and one at the right edge.
        /// </summary>
        private Rectangle GetArrowRectangle(bool leftButton)
        {
            Rectangle rSpin = base.ClientRectangle;
            if (leftButton)
            {
                return new Rectangle(rSpin.Left, 0, base.e(), base.e());
            }
            return new Rectangle(rSpin.Right - base.e(), 0, base.e(), base.e());
        }

        /// <summary>
        /// Keeps the dragged thumb between the left arrow, at x = e(), and the point where its
        /// right edge would touch the right arrow. The upper bound is checked first.
        /// </summary>
        private int ClampThumbPosition(int thumbWidth)
        {
            if (this.thumbPixelPos > ((base.ClientRectangle.Width - base.e()) - thumbWidth))
            {
                return ((base.ClientRectangle.Width - base.e()) - thumbWidth);
            }
            if (this.thumbPixelPos <= base.e())
            {
                return base.e();
            }
            return (int) this.thumbPixelPos;
        }

        private Rectangle GetPageRectangle(bool left)
        {
            // Each page region spans the full client height and is built from the current thumb
            // rectangle, with one-pixel gaps around the thumb, so HitTest results follow the thumb
            // as it moves.
            Rectangle rClient = base.ClientRectangle;
            Rectangle rThumb = this.GetTrackRectangle();
            if (left)
            {
                return new Rectangle((rClient.Left + base.e()) + 1, rClient.Top, (rThumb.Left - base.e()) - 2, rClient.Height);
            }
            return new Rectangle(rThumb.Right + 1, rClient.Top, (rClient.Right - base.e()) - 1, rClient.Height);
        }

        /// <summary>
        /// Thumb width is the track length (client width minus two e() widths) divided by range /
        /// LargeChange. For example, a 160-pixel track with range 100 and LargeChange 20 gives
        /// scale 5 and a width of 32. A zero LargeChange or an empty range returns 0, and
        /// GetTrackRectangle then raises that to 6.
        /// </summary>
        private double CalculateThumbWidth()
        {
            Rectangle rc = base.ClientRectangle;
            int thumbspace = rc.Width - (base.e() * 2);
            if ((this.LargeChange == 0) || ((this.Maximum - this.Minimum) == 0))
            {
                return 0.0;
            }
            float scale = ((float) (this.Maximum - this.Minimum)) / ((float) this.LargeChange);
            return thumbspace / scale;
        }

        /// <summary>
        /// Maps a value linearly onto the track and offsets it past the left arrow. With a
        /// 160-pixel track and range 100, value 25 maps to 40 + e().
        /// </summary>
        private double LogicalToPixel(double logicalPos)
        {
            double trackspace = base.ClientRectangle.Width - (base.e() * 2);
            double range = this.Maximum - this.Minimum;
            double pos = logicalPos;
            return (((pos * trackspace) / range) + base.e());
        }

        /// <summary>
        /// Inverse of LogicalToPixel. A pixel at e() + 40 on a 160-pixel track with range 100 gives
        /// 25. Pixels left of the arrow give negatives, which ScrollToPosition clamps to 0.
        /// </summary>
        private double PixelToLogical(double pixelPos)
        {
            double trackspace = base.ClientRectangle.Width - (base.e() * 2);
            double range = this.Maximum - this.Minimum;
            double pos = pixelPos;
            return ((range * (pos - base.e())) / trackspace);
        }

        internal void RaiseDecrementClicked()
        {
            if ((this.decrementClicked != null) && (this.PreviousValue != this.Value))
            {
                this.decrementClicked(this, EventArgs.Empty);
            }
        }

        internal void RaiseIncrementClicked()
        {
            if ((this.incrementClicked != null) && (this.PreviousValue != this.Value))
            {
                this.incrementClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lets other code in the assembly push a message through this control's WndProc, including
        /// the mouse-wheel handling.
        /// </summary>
        internal void HandleWndProc(ref Message m)
        {
            this.WndProc(ref m);
        }

        private void HandleMouseWheel(ref Message m)
        {
            // A negative wheel delta increments by f(); a zero or positive delta decrements. The
            // matching Raise call fires only if the value changed.
            int wheelDelta = global::j.GdiNative.GetWheelDelta(m.WParam);
            if (wheelDelta < 0)
            {
                base.SetValue(base.d() + base.f());
                this.RaiseIncrementClicked();
            }
            else
            {
                base.SetValue(base.d() - base.f());
                this.RaiseDecrementClicked();
            }
        }
    }
}
