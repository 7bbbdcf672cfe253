namespace App.Controls
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using Imaging;

  /// <summary>
  /// Skinned vertical slider.
  /// </summary>
  [ToolboxItem(true)]
  public class SkinnedVerticalSlider : RangeControl
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public SkinnedVerticalSlider()
      : this(null, null)
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="backgroundImage">Background image.</param>
    /// <param name="trackerImageList">Tracker image list.</param>
    public SkinnedVerticalSlider(Bitmap backgroundImage, ImageStrip trackerImageList)
    {
      this.InitializeImages(backgroundImage, trackerImageList);
    }

    /// <summary>
    /// Initialize images.
    /// </summary>
    /// <param name="backgroundImage">Background image.</param>
    /// <param name="trackerImageList">Tracker image-list.</param>
    private void InitializeImages(Bitmap backgroundImage, ImageStrip trackerImageList)
    {
      // Assign background image
      this.SetBackgroundImage(backgroundImage);

      // Load default background image if necessary
      if (backgroundImage == null)
      {
        // Load background image
        Bitmap defaultBackgroundImage = ResourceLoader.LoadBitmap(typeof(SkinnedVerticalSlider), "SharpLibrary.Resources.SkinnedSlider", "VerticalBackground");
        // Assign background image
        this.SetBackgroundImage(defaultBackgroundImage);

        // Only for the built-in default image is SetImage also called.
        this.SetImage(defaultBackgroundImage);
      }

      // Assign tracker image
      this.SetTrackerImageList(trackerImageList);

      // Load default tracker image if necessary
      if (trackerImageList == null)
      {
        // Load thumb
        Bitmap defaultThumbImage = ResourceLoader.LoadBitmap(typeof(SkinnedVerticalSlider), "SharpLibrary.Resources.SkinnedSlider", "VerticalTracker");

        // Split into frames of 15x13
        ImageStrip imageListThumb = new ImageStrip(defaultThumbImage, new Size(15, 13));

        // Save thumb image list
        this.SetTrackerImageList(imageListThumb);

        this.SetUseStandardThumb(imageListThumb);
      }
    }      

    /// <summary>
    /// Event handler for enable change.
    /// </summary>
    /// <param name="e">Event.</param>
    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);

      // Hilite as per state
      if (this.Enabled)
      {
        // hotState picks the tracker frame to draw; Disabled replaces hover and press feedback.
        this.hotState = ArrowState.Normal;
      }
      else
      {
        this.hotState = ArrowState.Disabled;
      }

      this.Invalidate();
    }

    /// <summary>
    /// Overridden to handle handle created event.
    /// </summary>
    /// <param name="e">Event Arguments.</param>
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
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

      // Grab mouse
      this.Capture = true;

      // Was the mouse down on the tracker control?
      Rectangle trackerRect = this.hotRegion;

      // Jump to position
      if (!trackerRect.Contains(new Point(e.X, e.Y)))
      {
        // A click outside the tracker jumps the value straight to the cursor; no drag offset is
        // kept.
        this.SetValue(this.GetThumbPosition(e.Y));
        this.thumbPosition = e.Y;
      }
      else
      {
        // Figure out thumb height
        int height = 0;
        if (this.IsHorizontalThemed())
        {
          height = this.GetThumbHeight();
        }
        else
        {
          if (this.backgroundImage != null)
          {
            height = this.backgroundImage.GetSize().Height;
          }
        }

        int trackerCenter = trackerRect.Top + height / 2;
        // Clicking on the tracker keeps the grab point, so the thumb centre stays at the same
        // offset from the cursor while dragging.
        this.trackOffset = trackerCenter - e.Y;
      }

      // Mark newly clicked style
      this.hotState = ArrowState.Pushed;
      this.Invalidate();
    }

    /// <summary>
    /// Event handler for mouse move.
    /// </summary>
    /// <param name="e">Event.</param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      bool doUpdate = false;

      Rectangle trackerRect = this.hotRegion;

      // Without capture, only hover feedback is updated.
      if (!this.Capture)
      {
        if (trackerRect.Contains(new Point(e.X, e.Y)))
        {
          this.hotState = ArrowState.Hot;
        }
        else
        {
          this.hotState = ArrowState.Normal;
        }
        doUpdate = true;
      }

      // Get out if not left button
      if (e.Button != MouseButtons.Left)
      {
        if (doUpdate)
        {
          this.Invalidate();
        }
        return;
      }

      // Compute value again
      if (this.Capture)
      {
        // Validate position so that the tracker can not go out of range
        Rectangle clientRect = this.ClientRectangle;

        // Figure out thumb height
        int height = 0;
        if (this.IsHorizontalThemed())
        {
          height = this.GetThumbHeight();
        }
        else
        {
          if (this.backgroundImage != null)
          {
            height = this.backgroundImage.GetSize().Height;
          }
        }

        // Are we past the control?
        if (e.Y <= (clientRect.Top + height / 2))
        {
          // Near either end the grab offset is dropped, so the thumb can reach the extreme values
          // exactly.
          this.trackOffset = 0;
        }

        // Are we before the control?
        if (e.Y >= (clientRect.Bottom - height / 2))
        {
          this.trackOffset = 0;
        }

        // SetValue runs before thumbPosition is stored, so both reflect the same offset.
        this.SetValue(this.GetThumbPosition(e.Y + this.trackOffset));
        this.thumbPosition = e.Y + this.trackOffset;
        doUpdate = true;
      }

      // Redisplay as per
      if (doUpdate)
      {
        this.Invalidate();
      }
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

      Rectangle clientRect = this.ClientRectangle;

      // Figure out thumb height
      int height = 0;
      if (this.IsHorizontalThemed())
      {
        height = this.GetThumbHeight();
      }
      else
      {
        if (this.backgroundImage != null)
        {
          height = this.backgroundImage.GetSize().Height;
        }
      }

      // Are we past the control?
      if (e.Y <= (clientRect.Top + height / 2))
      {
        this.trackOffset = 0;
      }

      // Are we before the control?
      if (e.Y >= (clientRect.Bottom - height / 2))
      {
        this.trackOffset = 0;
      }

      // Release capture mouse
      this.Capture = false;

      // Hilite
      this.SetValue(this.GetThumbPosition(e.Y + this.trackOffset));
      this.thumbPosition = e.Y + this.trackOffset;
      this.hotState = ArrowState.Normal;
      this.Invalidate();
    }

    /// <summary>
    /// Overridden to process Y-position.
    /// </summary>
    /// <param name="position">Y-position.</param>
    /// <returns>Value.</returns>
    protected override int GetThumbPosition(int position)
    {
      // Calculates the value of the slider based on the mouse position
      // and the current height of the control.

      // Figure out thumb height
      int height = 0;
      if (this.IsHorizontalThemed())
      {
        height = this.GetThumbHeight();
      }
      else
      {
        if (this.backgroundImage != null)
        {
          height = this.backgroundImage.GetSize().Height;
        }
      }

      // Check bounds
      float floatY = position;
      // Clamps the input to where the thumb centre can travel, half a thumb in from each edge.
      if (position > (this.ClientRectangle.Bottom - height / 2))
      {
        floatY = this.ClientRectangle.Bottom - height / 2.0f;
      }
      else if (position < (this.ClientRectangle.Top + height / 2))
      {
        floatY = this.ClientRectangle.Top + height / 2.0f;
      }

      int graphHeight = this.ClientRectangle.Height - (int)height;
      // The thumb is as tall as the control; one pixel avoids dividing by zero.
      if (graphHeight == 0)
      {
        // Avoid a division by zero
        graphHeight++;
      }

      float tmpY = floatY - height / 2.0f;
      float tmpHeight = graphHeight;

      // Transform point to a point between 0 and 1
      float deltaX = tmpY / tmpHeight;

      // Return actual value
      float range = this.maximum - this.minimum;

      // Transform to value
      float val = deltaX * range;
      // Top maps to maximum and bottom to minimum. Example: height 160, thumb 13, range 0–100,
      // y=80 → (73.5/147)·100 = 50 → 50.
      return (int)Math.Round(this.maximum - val);
    }

    /// <summary>
    /// Overriden to convert value into Y position.
    /// </summary>
    /// <param name="_value">Value. </param>
    /// <returns>Y-position based on value.</returns>
    protected override int GetThumbOffset(int _value)
    {
      // Calculates the position of the slider based on the value of the slider
      // and the current height of the control.

      // Figure out thumb height
      int height = 0;
      if (this.IsHorizontalThemed())
      {
        height = this.GetThumbHeight();
      }
      else
      {
        if (this.backgroundImage != null)
        {
          height = this.backgroundImage.GetSize().Height;
        }
      }

      // Compute offset based on value
      float posOffset = _value - this.minimum;

      // Calculate the range of the value.
      float valueRange = this.maximum - this.minimum;

      // Calculate where the thumb should be located, based on value and total
      // value range.
      float tmpYPos = posOffset / valueRange;

      // Compute full height
      float tmpYHeight = this.ClientRectangle.Height - height;
      float tmpYHeight2 = height;
      float tmpYHeight3 = tmpYHeight2 / 2.0f;

      // Compute final Y-pos
      return this.ClientRectangle.Bottom - (int)(Math.Round(tmpYPos * tmpYHeight + tmpYHeight3));
    }

    /// <summary>
    /// Overridden to give default size of the control.
    /// </summary>
    protected override Size DefaultSize
    {
      get
      {
        // Default dimensions, but may be overridden by a skin
        return new Size(16, 160);
      }
    }

    /// <summary>
    /// Resize the width to the background image.
    /// </summary>
    public void FitWidthToImage()
    {
      Image image = this.DefaultBitmap;

      if (image != null)
      {
        Rectangle bounds = this.Bounds;

        this.Bounds = new Rectangle(bounds.Left, bounds.Top, image.Width, bounds.Height);
      }
    }

    /// <summary>
    /// Draws the tracker using the native trackbar control and its visual style.
    /// </summary>
    /// <param name="g">Graphics object to draw on.</param>
    /// <param name="trackerRect">Rectangle indicating tracker boundaries.</param>
    /// <param name="drawState">Drawing state.</param>
    private void DrawTracker(Graphics g, Rectangle trackerRect, ArrowState drawState)
    {
      // Create tracker bar 
      if (this.trackBarHandle == IntPtr.Zero)
      {
        // The native trackbar is created lazily, on first draw only. On failure the thumb is not
        // drawn and creation is retried on the next draw.
        this.trackBarHandle = global::I.SettingsHelper.CreateToolbarControl(this.Handle, "TRACKBAR");
        if (this.trackBarHandle == IntPtr.Zero)
        {
          return;
        }
      }

      global::I.SettingsHelper.DrawThemesTrackBarThumb2(this.trackBarHandle, g, trackerRect, ThemePart.ThumbBottom, drawState);
    }
  }
}
