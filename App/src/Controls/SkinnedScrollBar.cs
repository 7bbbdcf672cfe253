namespace App.Controls
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using App.Bands;
  using Imaging;
  using ScrollBarDisplayMode = ScrollBarDisplay;
  using ScrollBarRenderMode = RenderStyle;
  using RectangleConverter = Imaging.RectangleConverter;

  /// <summary>
  /// Skinnable vertical scroll bar.
  /// </summary>
  [ToolboxItem(true)]
  public class SkinnedScrollBar : ScrollBarBase
  {
    /// <summary>
    /// Smallest thumb height in pixels. Applied only when the rectangle is built, after the
    /// position has been computed from the unclamped height.
    /// </summary>
    private const int MinimumThumbTrackSize = 6;

    /// <summary>
    /// WM_MOUSEWHEEL is handled here and not passed to the base WndProc, so the parent never sees
    /// wheel messages sent to this bar.
    /// </summary>
    private const int WmMouseWheel = 0x020A;

    /// <summary>
    /// Raised when a thumb drag moved the value down (or left it unchanged).
    /// </summary>
    public event MouseWheelHandler Scrolled;

    /// <summary>
    /// Raised when a thumb drag moved the value up.
    /// </summary>
    public event MouseWheelHandler ThumbDragged;

    public event EventHandler UpButtonClicked;

    public event EventHandler DownButtonClicked;

    public new event EventHandler DragStarted;

    public new event EventHandler DragEnded;

    private ArrowState upButtonState = ArrowState.Normal;

    private ArrowState downButtonState = ArrowState.Normal;

    private bool doneMouseLeave = false;

    private bool isMouseOver = false;

    /// <summary>
    /// Last mouse Y seen during a thumb drag. Each move adds only the difference since this point
    /// to pixelMouseOffsetToTop.
    /// </summary>
    private int pixelMouseDown = 0;

    private HitArea hitTracker = HitArea.None;

    private bool buttonHasActivated = false;

    /// <summary>
    /// Pixel Y of the thumb top during a drag. It accumulates mouse deltas and can leave the track;
    /// GetThumbTrackPosition clamps it for drawing.
    /// </summary>
    private double pixelMouseOffsetToTop = 0d;
    private double dragStartValue = 0d;

    /// <summary>
    /// Set by the first repeat-timer tick and cleared when StartButtonDown returns, so
    /// OnDragStarted fires only for a press held long enough to repeat.
    /// </summary>
    private bool windowsTimeHasActivated = false;

    /// <summary>
    /// Constructor.
    /// </summary>
    public SkinnedScrollBar()
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="parent">Parent.</param>
    public SkinnedScrollBar(Control parent)
    : base(parent)
    {
    }

    /// <summary>
    /// Event handler for mouse down.
    /// </summary>
    /// <param name="e">Event.</param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      // Ignore if not left button
      if (e.Button != MouseButtons.Left)
      {
        return;
      }

      HitArea hit = this.HitTest(new Point(e.X, e.Y));
      if (hit == HitArea.Up)
      {
        this.upButtonState = ArrowState.Pushed;
        // The first step happens right away on press; the timer in StartButtonDown repeats it
        // while the button is held.
        this.SetValue(this.GetValue() - this.SmallChange);
        this.RaiseUpButtonClicked();
      }
      else if (hit == HitArea.Down)
      {
        this.downButtonState = ArrowState.Pushed;
        this.SetValue(this.GetValue() + this.SmallChange);
        this.RaiseDownButtonClicked();
      }
      else if (hit == HitArea.PageUp)
      {
        this.SetValue(this.GetValue() - this.LargeChange);
        // Page up raises DragStarted and page down raises DragEnded; subscribers rely on these two
        // events as page notifications.
        this.RaiseDragStarted();
      }
      else if (hit == HitArea.PageDown)
      {
        this.SetValue(this.GetValue() + this.LargeChange);
        this.RaiseDragEnded();
      }
      else if (hit == HitArea.Thumb)
      {
        // Drag the whole thing
        this.Capture = true;

        // Tracker pushed
        this.isMouseOver = true;
        this.DrawState = ArrowState.Pushed;

        // Store
        this.pixelMouseDown = e.Y;
        
        // Store pixel position of the thumb top
        this.pixelMouseOffsetToTop = this.ScaleLogicalValue(this.Value);
        this.dragStartValue = this.Value;

        // Draw as per
        this.Invalidate();
      }

      // Start repeating the button action
      if (!this.windowsTimeHasActivated && hit != HitArea.Thumb && hit != HitArea.None)
      {
        // StartButtonDown runs its own message loop and returns only on button release or Escape;
        // windowsTimeHasActivated keeps a nested press from starting a second loop.
        this.StartButtonDown(hit);
      }
    }

    /// <summary>
    /// Event handler for mouse move.
    /// </summary>
    /// <param name="e">Event.</param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      // Skips the single move that follows a mouse up, so the hot state cleared there is not
      // immediately set again.
      if (this.doneMouseLeave)
      {
        this.doneMouseLeave = false;
        return;
      }

      // Default state
      this.upButtonState = ArrowState.Normal;
      this.downButtonState = ArrowState.Normal;
      this.DrawState = ArrowState.Normal;

      HitArea hit = this.HitTest(new Point(e.X, e.Y));
      if (hit == HitArea.Up)
      {
        this.upButtonState = ArrowState.Hot;
      }
      else if (hit == HitArea.Down)
      {
        this.downButtonState = ArrowState.Hot;
      }
      else if (hit == HitArea.Thumb || this.isMouseOver)
      {
        if (this.isMouseOver)
        {
          this.DrawState = ArrowState.Pushed;
          this.ComputeValue(e.Y);
          this.pixelMouseDown = e.Y;
          // In Realtime mode the events fire on every move; in other modes they fire only once, on
          // release.
          if (this.DisplayMode == ScrollBarDisplayMode.Realtime)
          {
            if (this.Value > this.PreviousValue)
            {
              this.RaiseThumbDragged((int)this.Value - (int)this.PreviousValue);
            }
            else
            {
              this.RaiseScrolled((int)this.PreviousValue - (int)this.Value);
            }
          }
        }
        else
        {
          this.DrawState = ArrowState.Hot;
        }
      }

      // Redisplay as per
      this.Invalidate();
    }

    /// <summary>
    /// Event handler for mouse up.
    /// </summary>
    /// <param name="e">Event.</param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      // Ignore if not left button
      if (e.Button != MouseButtons.Left)
      {
        return;
      }

      this.upButtonState = ArrowState.Normal;
      this.downButtonState = ArrowState.Normal;
      this.DrawState = ArrowState.Normal;

      // Flag to skip the next mouse move
      this.doneMouseLeave = true;

      if (this.isMouseOver)
      {
        this.Capture = false;
        this.DrawState = ArrowState.Normal;
        this.ComputeValue(e.Y);
        this.isMouseOver = false;
        if (this.DisplayMode != ScrollBarDisplayMode.Realtime)
        {
          this.PreviousValue = this.dragStartValue;
        }
        if (this.Value > this.PreviousValue)
        {
          // Positive delta goes to ThumbDragged when the value rose; otherwise Scrolled gets the
          // decrease. An unchanged value raises neither, since both raisers also require
          // PreviousValue != Value.
          this.RaiseThumbDragged((int)this.Value - (int)this.PreviousValue);
        }
        else
        {
          this.RaiseScrolled((int)this.PreviousValue - (int)this.Value);
        }
        this.OnDragEnded();
      }

      // Redisplay as per
      this.Invalidate();
    }

    /// <summary>
    /// Callback for mouse enter.
    /// </summary>
    /// <param name="e">Event.</param>
    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);

      // Get pos
      Point p = System.Windows.Forms.Control.MousePosition;
      p = this.PointToClient(p);

      HitArea hit = this.HitTest(p);
      if (hit == HitArea.Up)
      {
        this.upButtonState = ArrowState.Hot;
      }
      else if (hit == HitArea.Down)
      {
        this.downButtonState = ArrowState.Hot;
      }
      else if (hit == HitArea.Thumb)
      {
        this.DrawState = ArrowState.Hot;
      }

      // Redisplay as per
      this.Invalidate();
    }

    /// <summary>
    /// Callback for mouse leave.
    /// </summary>
    /// <param name="e">Event.</param>
    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);

      this.upButtonState = ArrowState.Normal;
      this.downButtonState = ArrowState.Normal;
      this.DrawState = ArrowState.Normal;
      this.Invalidate();
    }

    /// <summary>
    /// Overriden to re-position the control.
    /// </summary>
    protected override void OnBarReset()
    {
      // Get parent client-rect
      if (this.ParentControl != null)
      {
        Rectangle parentRect = this.ParentControl.ClientRectangle;

        // When Dirty is set the bar is shortened by the toggle divider size, leaving that space
        // free at the bottom.
        if (this.Dirty)
        {
          this.Bounds = new Rectangle
          (
            (parentRect.Right - this.GetButtonSize() - this.GetBorderOffset()),
            (parentRect.Top + this.GetBorderOffset()),
            this.GetButtonSize(),
            (parentRect.Bottom - this.GetBorderOffset() * 2) - this.GetToggleDividerSize()
          );
        }
        else
        {          
          this.Bounds = new Rectangle
          (
            (parentRect.Right - this.GetButtonSize() - this.GetBorderOffset()),
            (parentRect.Top + this.GetBorderOffset()),
            this.GetButtonSize(),
            (parentRect.Bottom - this.GetBorderOffset() * 2)
          );
        }
      }
    }

    /// <summary>
    /// Overriden to draw the control.
    /// </summary>
    /// <param name="g">GDI Graphics object.</param>
    protected override void OnPaintContent(System.Drawing.Graphics g)
    {
      this.PaintBackground(g);

      if (this.Enabled)
      {
        // Draw up/down buttons
        this.PaintArrows(g);

        this.PaintThumb(g, this.DrawState);

        // Draw thumb grip
        if (this.Active)
        {
          // The grip is drawn only while Active, on top of the thumb drawn by PaintThumb.
          this.PaintThumb2(g, this.DrawState);
        }
      }
    }

    /// <summary>
    /// Compute the rectangle of the thumb.
    /// </summary>
    protected override Rectangle GetTrackRectangle()
    {
      // Compute thumb size and pos
      double logicalThumbPos = this.GetThumbRange();
      int trackHeight = 0;
      if (this.isMouseOver)
      {
        // During a drag the thumb follows the accumulated mouse offset, clamped to the track;
        // otherwise it is placed from Value.
        trackHeight = this.GetThumbTrackPosition((int)logicalThumbPos);
      }
      else
      {
        trackHeight = (int)this.ScaleLogicalValue(this.Value);
      }

      // Check it is not at the max value
      double newValue;
      // At the largest reachable value the thumb is pinned flush against the down button, hiding
      // rounding error in the scale.
      if (this.Value == this.Maximum - this.LargeChange)
      {
        trackHeight = this.ClientRectangle.Height - this.GetButtonSize() - (int)logicalThumbPos;
      }
      else if (trackHeight + logicalThumbPos > (this.ClientRectangle.Height - this.GetButtonSize()))
      {
        // A thumb running past the down button pushes the value back. Note that this paint-time
        // calculation changes Value as a side effect.
        newValue = this.ComputeValue((double)trackHeight);
        this.RepeatOnHold = true;
        this.SetValue((int)newValue);
        this.RepeatOnHold = false;
      }

      Rectangle thumbTrackRect = Rectangle.Empty;

      // Handle minimum size
      if (logicalThumbPos < MinimumThumbTrackSize)
      {
        logicalThumbPos = MinimumThumbTrackSize;
      }
      thumbTrackRect = new Rectangle(0, trackHeight, this.GetButtonSize(), (int)logicalThumbPos);
      // Leaves a one-pixel margin on each side of the thumb.
      thumbTrackRect.Inflate(-1, 0);
      return thumbTrackRect;
    }

    /// <summary>
    /// Overriden to process messages. Mouse wheel messages are handled here and not passed on.
    /// </summary>
    /// <param name="message">Message.</param>
    protected override void WndProc(ref Message message)
    {
      // Assume the message goes on to the base class
      bool passToBase = true;

      // Handle messages
      switch (message.Msg)
      {
        case WmMouseWheel:
          {
            this.OnWM_MOUSEWHEEL(ref message);
            passToBase = false;
            break;
          }
      }

      // If not handled then pass to base
      if (passToBase)
      {
        base.WndProc(ref message);
      }
    }

    /// <summary>
    /// Draw the direction buttons.
    /// </summary>
    /// <param name="g">GDI object.</param>
    protected virtual void PaintArrows(Graphics g)
    {
      // Get the button rects
      Rectangle upRect = this.GetScrollButton(true);
      Rectangle downRect = this.GetScrollButton(false);

      this.PaintArrowGlyph(g, upRect, GlyphHelper.Up, this.upButtonState);
      this.PaintArrowGlyph(g, downRect, GlyphHelper.Down, this.downButtonState);
    }

    /// <summary>
    /// Draw the thumb, either through the visual style or as grip lines.
    /// </summary>
    /// <param name="g">GDI object.</param>
    /// <param name="drawState">Drawing state.</param>
    protected virtual void PaintThumb2(Graphics g, ArrowState drawState)
    {
      Rectangle thumbRect = this.GetTrackRectangle();
      IntPtr hdc;
      NativeRect nativeRect;

      if (this.RenderMode == ScrollBarRenderMode.System)
      {
        // Draws the visual-style thumb grip only when themes are active. Returns in System mode
        // either way, so no grip lines are drawn.
        if (this.IsNativeRendering() && global::I.SettingsHelper.IsThemeActive())
        {
          hdc = g.GetHdc();
          nativeRect = RectangleConverter.ToEdgeRectangle(thumbRect);
          global::I.SettingsHelper.DrawThemeBackground(this.NativeThemeHandle, hdc, 9, 0, ref nativeRect, ref nativeRect);
          g.ReleaseHdc(hdc);
        }
        return;
      }

      // Too small for a grip
      if (thumbRect.Height < 12)
      {
        return;
      }

      int centerY = thumbRect.Top + thumbRect.Height / 2;
      int left = this.ClientRectangle.Left + 4;
      int top = centerY - this.VerticalMinSize / 2;
      Pen upperPen = new Pen(this.UpperColor);
      Pen lowerPen = new Pen(this.LowerColor);

      // Alternating light and dark lines
      for (int i = 0; i < 8; i++)
      {
        if (i % 2 == 0)
        {
          g.DrawLine(upperPen, new Point(left, top + i), new Point(left + this.HorizontalMinSize - 1, top + i));
        }
        else
        {
          g.DrawLine(lowerPen, new Point(left + 1, top + i), new Point(left + this.HorizontalMinSize, top + i));
        }
      }

      upperPen.Dispose();
      lowerPen.Dispose();
    }

    /// <summary>
    /// Overriden to give default size.
    /// </summary>
    protected override Size DefaultSize
    {
      get
      {
        // Default dimensions, but may be overridden by a skin
        return new Size(17, 200);
      }
    }

    /// <summary>
    /// Get the thumb images.
    /// </summary>
    /// <returns>Image strip used.</returns>
    public ImageStrip GetThumbImages()
    {
      return this.LeftArrowImages;
    }

    /// <summary>
    /// Set the thumb images.
    /// </summary>
    /// <param name="value">Image strip.</param>
    public void SetThumbImages(ImageStrip value)
    {
      if (this.LeftArrowImages != value)
      {
        this.LeftArrowImages = value;
        this.RaisePropertyChanged(ChangeKind.ThumbImages);
      }
    }

    /// <summary>
    /// Get the arrow images.
    /// </summary>
    /// <returns>Image strip used.</returns>
    public ImageStrip GetArrowImages()
    {
      return this.RightArrowImages;
    }

    /// <summary>
    /// Set the arrow images.
    /// </summary>
    /// <param name="value">Image strip.</param>
    public void SetArrowImages(ImageStrip value)
    {
      if (this.RightArrowImages != value)
      {
        this.RightArrowImages = value;
        this.RaisePropertyChanged(ChangeKind.ArrowImages);
      }
    }

    /// <summary>
    /// Hit test of the control.
    /// </summary>
    /// <param name="point">Point within the control to check.</param>
    /// <returns>Area hit.</returns>
    public HitArea HitTest(Point point)
    {
      // Check up
      Rectangle upRect = this.GetScrollButton(true);
      if (upRect.Contains(point))
      {
        return HitArea.Up;
      }

      // Check down
      Rectangle downRect = this.GetScrollButton(false);
      if (downRect.Contains(point))
      {
        return HitArea.Down;
      }

      // Check track above the thumb
      Rectangle thumbRect = this.GetDownThumbRect(true);
      if (thumbRect.Contains(point))
      {
        return HitArea.PageUp;
      }

      // Check track below the thumb
      Rectangle thumbTrackRect = this.GetDownThumbRect(false);
      if (thumbTrackRect.Contains(point))
      {
        return HitArea.PageDown;
      }

      if (this.GetTrackRectangle().Contains(point))
      {
        return HitArea.Thumb;
      }

      return HitArea.None;
    }

    /// <summary>
    /// Raise Scrolled Event.
    /// </summary>
    /// <param name="delta">Delta in value.</param>
    private void RaiseScrolled(int delta)
    {
      if (this.Scrolled != null && this.PreviousValue != this.Value)
      {
        this.Scrolled(this, delta);
      }
    }

    /// <summary>
    /// Raise ThumbDragged Event.
    /// </summary>
    /// <param name="delta">Delta in value.</param>
    private void RaiseThumbDragged(int delta)
    {
      if (this.ThumbDragged != null && this.PreviousValue != this.Value)
      {
        this.ThumbDragged(this, delta);
      }
    }

    /// <summary>
    /// Raise Up Button Clicked Event.
    /// </summary>
    internal void RaiseUpButtonClicked()
    {
      if (this.UpButtonClicked != null && this.PreviousValue != this.Value)
      {
        this.UpButtonClicked(this, System.EventArgs.Empty);
      }
    }

    /// <summary>
    /// Raise Down Button Clicked Event.
    /// </summary>
    internal void RaiseDownButtonClicked()
    {
      if (this.DownButtonClicked != null && this.PreviousValue != this.Value)
      {
        this.DownButtonClicked(this, System.EventArgs.Empty);
      }
    }

    /// <summary>
    /// Raise Drag Started Event (page up).
    /// </summary>
    private void RaiseDragStarted()
    {
      if (this.DragStarted != null && this.PreviousValue != this.Value)
      {
        this.DragStarted(this, System.EventArgs.Empty);
      }
    }

    /// <summary>
    /// Raise Drag Ended Event (page down).
    /// </summary>
    private void RaiseDragEnded()
    {
      if (this.DragEnded != null && this.PreviousValue != this.Value)
      {
        this.DragEnded(this, System.EventArgs.Empty);
      }
    }

    /// <summary>
    /// Handle button down.
    /// </summary>
    /// <param name="hit">Part of control was hit.</param>
    private void StartButtonDown(HitArea hit)
    {
      // ClickPending ends the loop below. It is cleared first so a flag left over from an earlier
      // press does not end it at once.
      this.ClickPending = false;

      // Grab mouse to track the mouse down event
      this.Capture = true;
      this.buttonHasActivated = true;

      // Start a timer which repeats the button action while it is held
      Timer timer = new Timer();
      timer.Tick += new EventHandler(this.OnWindowTimeTick);
      // The action repeats every 200 ms while the button is held; the first tick is swallowed via
      // buttonHasActivated.
      timer.Interval = 200;
      timer.Start();
      this.hitTracker = hit;

      // Track messages until the button is released...
      while (!this.ClickPending)
      {
        global::F.NativeMessage message = default(global::F.NativeMessage);
        global::j.GdiNative.GetMessage(ref message, 0, 0, 0);
        Point pt = new Point(0, 0);
        if (message.Msg == 0x200 || message.Msg == 0x202 || message.Msg == 0x203)
        {
          pt = global::j.GdiNative.GetXYLParam(message.LParam);
        }

        switch (message.Msg)
        {
          case 0x200:
            // WM_MOUSEMOVE
            HitArea newHit = this.HitTest(pt);
            this.SetButtonUpDown(newHit);
            this.Invalidate();
            break;
          case 0x202:
          case 0x203:
            this.ClickPending = true;
            global::j.GdiNative.TranslateMessage(ref message);
            global::j.GdiNative.DispatchMessage(ref message);
            break;
          case 0x100:
            // 27 is the Escape key code; pressing it ends the repeat just as a button release
            // does.
            if ((int)message.WParam == 27)
            {
              this.ClickPending = true;
            }
            break;
          default:
            global::j.GdiNative.TranslateMessage(ref message);
            global::j.GdiNative.DispatchMessage(ref message);
            break;
        }
      }

      // Stop the timer
      timer.Stop();
      timer.Dispose();

      this.Invalidate();

      // Stop capturing mouse
      this.Capture = false;

      // The timer has fired at least once
      if (this.windowsTimeHasActivated)
      {
        this.windowsTimeHasActivated = false;
        this.OnDragStarted();
      }
    }

    private void SetButtonUpDown(HitArea direction)
    {
      this.upButtonState = ArrowState.Normal;
      this.downButtonState = ArrowState.Normal;
      if (direction == HitArea.Up)
      {
        this.upButtonState = ArrowState.Hot;
        return;
      }
      if (direction == HitArea.Down)
      {
        this.downButtonState = ArrowState.Hot;
      }
    }

    /// <summary>
    /// Handle timer tick event.
    /// </summary>
    /// <param name="timeObject">Timer object.</param>
    /// <param name="eventArgs">Event arguments.</param>
    private void OnWindowTimeTick(object timeObject, System.EventArgs eventArgs)
    {
      this.windowsTimeHasActivated = true;
      this.OnValueChanged();
      if (this.buttonHasActivated)
      {
        // The first tick only arms the repeat, giving a 400 ms delay before the second step.
        this.buttonHasActivated = false;
        return;
      }

      // Get control position
      Point pt = System.Windows.Forms.Control.MousePosition;

      pt = this.PointToClient(pt);

      Rectangle rectangle1 = Rectangle.Empty;
      if (this.hitTracker == HitArea.Up)
      {
        rectangle1 = this.GetScrollButton(true);
        // Repeats only while the cursor is still over the part first pressed; moving off pauses
        // the repeat without ending it.
        if (rectangle1.Contains(pt))
        {
          this.SetValue(this.GetValue() - this.SmallChange);
          this.RaiseUpButtonClicked();
          return;
        }
      }
      else if (this.hitTracker == HitArea.Down)
      {
        rectangle1 = this.GetScrollButton(false);
        if (rectangle1.Contains(pt))
        {
          this.SetValue(this.GetValue() + this.SmallChange);
          this.RaiseDownButtonClicked();
          return;
        }
      }
      else if (this.hitTracker == HitArea.PageUp)
      {
        rectangle1 = this.GetDownThumbRect(true);
        if (rectangle1.Contains(pt))
        {
          this.SetValue(this.GetValue() - this.LargeChange);
          this.RaiseDragStarted();
          return;
        }
      }
      else if (this.hitTracker == HitArea.PageDown)
      {
        rectangle1 = this.GetDownThumbRect(false);
        if (rectangle1.Contains(pt))
        {
          this.SetValue(this.GetValue() + this.LargeChange);
          this.RaiseDragEnded();
        }
      }
    }

    /// <summary>
    /// Set the value to a new logical pos, clipped to the valid range.
    /// </summary>
    /// <param name="thumbPixelPos">New logical pos.</param>
    private void SetLogicalThumbPos(double thumbPixelPos)
    {
      if (this.Value != thumbPixelPos)
      {
        this.PreviousValue = this.Value;
        double clipped = thumbPixelPos;

        // The value is clamped to 0 through Maximum − LargeChange, so the thumb cannot pass the
        // last full page. The lower bound is 0, not Minimum.
        if (clipped >= this.Maximum - this.LargeChange)
        {
          this.Value = this.Maximum - this.LargeChange;
        }
        else if (clipped < 0d)
        {
          this.Value = 0d;
        }
        else
        {
          this.Value = clipped;
        }

        // Redisplay as per
        if (this.PreviousValue != this.Value)
        {
          this.Invalidate();
          return;
        }
      }
      else
      {
        // Equal values still sync PreviousValue, so the raisers then see no change and fire
        // nothing.
        this.PreviousValue = this.Value;
      }
    }

    /// <summary>
    /// Compute the value based on the mouse pos.
    /// </summary>
    /// <param name="yPos">Pos of mouse.</param>
    private void ComputeValue(int yPos)
    {
      int diff = 0;
      if (yPos >= this.pixelMouseDown)
      {
        diff = yPos - this.pixelMouseDown;
      }
      else
      {
        diff = (this.pixelMouseDown - yPos) * -1;
      }

      // Example: pressing at y=50 and moving to 47 adds −3 pixels to the thumb top before
      // converting to a value.
      this.pixelMouseOffsetToTop += diff;
      double value = this.ComputeValue(this.pixelMouseOffsetToTop);
      this.SetLogicalThumbPos(value);
    }

    /// <summary>
    /// Return rectangle of button.
    /// </summary>
    /// <param name="upButton">True if the up button is required.</param>
    /// <returns>Rect for button.</returns>
    private Rectangle GetScrollButton(bool upButton)
    {
      Rectangle clientRect = this.ClientRectangle;
      if (upButton)
      {
        return new Rectangle(0, clientRect.Top, this.GetButtonSize(), this.GetButtonSize());
      }
      else
      {
        return new Rectangle(0, clientRect.Bottom - this.GetButtonSize(), this.GetButtonSize(), this.GetButtonSize());
      }
    }

    /// <summary>
    /// Clip thumb position.
    /// </summary>
    /// <param name="thumbHeight">Thumb height.</param>
    /// <returns>Clipped position.</returns>
    private int GetThumbTrackPosition(int thumbHeight)
    {
      Rectangle clientRect = this.ClientRectangle;
      if (this.pixelMouseOffsetToTop > clientRect.Height - this.GetButtonSize() - thumbHeight)
      {
        return (int)(clientRect.Height - this.GetButtonSize() - thumbHeight);
      }
      
      if (this.pixelMouseOffsetToTop <= this.GetButtonSize())
      {
        return (int)this.GetButtonSize();
      }
      
      return (int)this.pixelMouseOffsetToTop;
    }

    /// <summary>
    /// Get the track rect above or below the thumb.
    /// </summary>
    /// <param name="up">True for the rect above the thumb, False for the rect below it.</param>
    /// <returns>Rect of track part.</returns>
    private Rectangle GetDownThumbRect(bool up)
    {
      Rectangle rect = this.ClientRectangle;
      Rectangle thumbRect = this.GetTrackRectangle();
      Rectangle thumbRect2;
      if (up)
      {
        // Track between the up button and the thumb top, with one pixel of spacing on each side.
        thumbRect2 = new Rectangle(rect.Left, rect.Top + this.GetButtonSize() + 1, rect.Width, thumbRect.Top - this.GetButtonSize() - 2);
      }
      else
      {
        thumbRect2 = new Rectangle(rect.Left, thumbRect.Bottom + 1, rect.Width, rect.Bottom - this.GetButtonSize() - 1);
      }
      return thumbRect2;
    }

    /// <summary>
    /// Compute thumb height in pixels.
    /// </summary>
    /// <returns>Height.</returns>
    private double GetThumbRange()
    {
      Rectangle clientRect = this.ClientRectangle;
      int totalRange = clientRect.Height - (int)this.GetButtonSize() * 2;
      // Guards against dividing by zero; a zero height is raised to MinimumThumbTrackSize when
      // drawn.
      if (this.LargeChange == 0 || this.Maximum - this.Minimum == 0)
      {
        return 0;
      }
      else
      {
        float scale = (float)(this.Maximum - this.Minimum) / (float)this.LargeChange;
        // Thumb height is the page's share of the track. Example: a 200-pixel track, range 100 and
        // LargeChange 25 give a 50-pixel thumb.
        return totalRange / scale;
      }
    }

    /// <summary>
    /// Transform logical pos to pixel pos.
    /// </summary>
    /// <param name="logicalPos">Logical pos.</param>
    /// <returns>Pixel pos.</returns>
    private double ScaleLogicalValue(double logicalPos)
    {
      double totalRange = this.ClientRectangle.Height - this.GetButtonSize() * 2;
      double totalLogicalRange = this.Maximum - this.Minimum;
      double value = (double)logicalPos;
      // Example: button 17, height 234 (track 200), range 0–100, value 25 → 25·200/100+17 = 67.
      // Minimum is not subtracted, so this assumes Minimum is 0.
      return value * totalRange / totalLogicalRange + this.GetButtonSize();
    }

    /// <summary>
    /// Transform pixel pos back to logical pos.
    /// </summary>
    /// <param name="pixelPos">Pixel pos.</param>
    /// <returns>Logical pos.</returns>
    private double ComputeValue(double pixelPos)
    {
      double totalRange = this.ClientRectangle.Height - this.GetButtonSize() * 2;
      double totalLogicalRange = this.Maximum - this.Minimum;
      double value = (double)pixelPos;
      // Inverse of ScaleLogicalValue: pixel 67 with the same sizes maps back to 25.
      return totalLogicalRange * (value - this.GetButtonSize()) / totalRange;
    }

    /// <summary>The events in the Add/Remove form CollapsibleBar and ColumnListBox subscribe with.</summary>
    public void AddUpButtonClicked(EventHandler value) { this.UpButtonClicked += value; }
    public void RemoveUpButtonClicked(EventHandler value) { this.UpButtonClicked -= value; }
    public void AddDownButtonClicked(EventHandler value) { this.DownButtonClicked += value; }
    public void RemoveDownButtonClicked(EventHandler value) { this.DownButtonClicked -= value; }
    public void AddScrolled(MouseWheelHandler value) { this.Scrolled += value; }
    public void RemoveScrolled(MouseWheelHandler value) { this.Scrolled -= value; }
    public void AddThumbDragged(MouseWheelHandler value) { this.ThumbDragged += value; }
    public void RemoveThumbDragged(MouseWheelHandler value) { this.ThumbDragged -= value; }

    /// <summary>Width of the bar (its button size) that a parent leaves free for it.</summary>
    public int GetBarWidth() { return this.GetButtonSize(); }
    public int GetScrollBarWidth() { return this.GetButtonSize(); }

    /// <summary>
    /// Pass a message to the window procedure.
    /// </summary>
    /// <param name="m">Message.</param>
    internal void ProcessMessage(ref Message m)
    {
      this.WndProc(ref m);
    }

    /// <summary>
    /// Handle WM_MOUSEWHEEL messages.
    /// </summary>
    /// <param name="m">Message holding mouse wheel up or down events.</param>
    private void OnWM_MOUSEWHEEL(ref Message m)
    {
      // The wheel delta is the signed high word of WParam. A negative delta scrolls down and
      // positive up, each by GetWheelStep. On 64-bit Windows WParam holds the 32 bits
      // zero-extended, which GetWheelDelta(IntPtr) reads without overflowing.
      int wheelDirection = global::j.GdiNative.GetWheelDelta(m.WParam);

      // Compute up or down
      if (wheelDirection < 0)
      {
        this.SetValue(this.GetValue() + this.GetWheelStep());
        // Wheel down raises DownButtonClicked and wheel up UpButtonClicked, as the arrow buttons
        // do for the same direction.
        this.RaiseDownButtonClicked();
        return;
      }

      this.SetValue(this.GetValue() - this.GetWheelStep());
      this.RaiseUpButtonClicked();
    }
  }
}
