/*
 * Holds the settings of one panel drawn by a StatusBarEx: text, image, colors, border, alignment,
 * width limits and an optional hosted control. Most public setters store a value only when it
 * differs from the current one and then call OnStatusPanelPropertyChanged. That method tells
 * subscribers which property changed and, once SetStatusBarControl has attached the panel to a
 * bar, makes the bar lay out its panels again and repaint. Colors use Color.Empty to mean unset.
 * The internal members let the owning bar record the panel's index and the rectangle it was given.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace App.Controls
{
  /// <summary>
  /// DesignTimeVisible(false) and ToolboxItem(false) keep the panel out of the toolbox and off the
  /// design surface.
  /// </summary>
  [DefaultEvent("PropertyChange"), DefaultProperty("Text"), DesignTimeVisible(false), ToolboxItem(false)]
  public class StatusPanel : Component
  {
    /// <summary>
    /// Null while nobody has subscribed, which OnStatusPanelPropertyChanged checks before invoking
    /// it.
    /// </summary>
    private StatusPanelChangedHandler panelChanged;
    private string text = string.Empty;
    private PanelBorderStyle borderStyle = PanelBorderStyle.Sunken;
    private HorizontalAlignment alignment = HorizontalAlignment.Left;
    private int width = -1;
    private StatusBarPanelAutoSize autoSize = StatusBarPanelAutoSize.None;
    private string name = string.Empty;
    /// <summary>
    /// Starts at 100 with minWidth at 10; SetMaxWidth only accepts values at or above the minWidth
    /// in force at the time of the call.
    /// </summary>
    private int maxWidth = 100;
    private int minWidth = 10;
    private Cursor cursor = Cursors.Default;
    private Image image;
    private Color backColor = Color.Empty;
    private Color borderColor = Color.Empty;
    private Color textColor = Color.Empty;
    private Color accentColor = Color.Empty;
    private Color highlightColor = Color.Empty;
    private Control hostControl = null;
    /// <summary>
    /// Owning bar, null until SetStatusBarControl runs. While it is null, property changes only
    /// notify subscribers and SetHostControl touches no control collection.
    /// </summary>
    private StatusBarEx statusBar;
    private int imageIndex = -1;
    private string toolTipText = string.Empty;
    /// <summary>
    /// Stays -1 until the bar calls SetPanelIndex.
    /// </summary>
    private int panelIndex = -1;
    /// <summary>
    /// Rectangle.Empty until the bar calls SetDisplayBounds; GetBounds and GetDisplayBounds both
    /// return it.
    /// </summary>
    private Rectangle displayBounds = Rectangle.Empty;
    /// <summary>
    /// Synchronized locks on the instance for the whole call, so concurrent subscribe and
    /// unsubscribe calls cannot lose a handler while the delegate is rebuilt.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddPanelChanged
    (
      StatusPanelChangedHandler value
    )
    {
      panelChanged += value;
      return;
    }

    /// <summary>
    /// Removing a handler that was never added leaves the delegate unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemovePanelChanged
    (
      StatusPanelChangedHandler value
    )
    {
      panelChanged -= value;
      return;
    }

    public StatusPanel ()
    {
      return;
    }

    /// <summary>
    /// Subscribers run first. Then the bar recomputes its panel layout and is invalidated, which
    /// queues a repaint with the new value rather than painting at once.
    /// </summary>
    protected virtual void OnStatusPanelPropertyChanged
    (
      StatusPanelProperty property
    )
    {
      if(panelChanged != null)
      {panelChanged(this, property);}

      if(statusBar != null)
      {
        statusBar.LayoutPanels();
        statusBar.Invalidate();
      }

      return;
    }

    public Image GetImage()
    {
      return image;
    }

    public void SetImage
    (
      Image value
    )
    {
      // Image has no equality operator of its own, so this compares references: a different Image
      // object with the same pixels still counts as a change and raises Image.
      if(image != value)
      {
        image = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.Image);
      }
      return ;
    }

    public Color GetAccentColor()
    {
      return accentColor;
    }

    public void SetAccentColor
    (
      Color value
    )
    {
      if(accentColor != value)
      {
        accentColor = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.AccentColor);
      }
      return ;
    }

    /// <summary>
    /// Color.Empty is the unset value, so only an accent color that was set explicitly reports as
    /// worth saving.
    /// </summary>
    private bool ShouldSerializeAccentColor()
    {
      return (accentColor != Color.Empty);
    }

    /// <summary>
    /// Goes through SetAccentColor rather than the field, so resetting a color that was set still
    /// raises AccentColor and refreshes the bar. The other Reset methods follow the same pattern.
    /// </summary>
    private void ResetAccentColor()
    {
      this.SetAccentColor(Color.Empty);
      return ;
    }

    public Color GetHighlightColor()
    {
      return highlightColor;
    }

    public void SetHighlightColor
    (
      Color value
    )
    {
      if(highlightColor != value)
      {
        highlightColor = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.HighlightColor);
      }
      return ;
    }

    private bool ShouldSerializeHighlightColor()
    {
      return (highlightColor != Color.Empty);
    }

    private void ResetHighlightColor()
    {
      this.SetHighlightColor(Color.Empty);
      return ;
    }

    public Color GetTextColor()
    {
      return textColor;
    }

    public void SetTextColor
    (
      Color value
    )
    {
      if(textColor != value)
      {
        textColor = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.TextColor);
      }
      return ;
    }

    private bool ShouldSerializeTextColor()
    {
      return (textColor != Color.Empty);
    }

    private void ResetTextColor()
    {
      this.SetTextColor(Color.Empty);
      return ;
    }

    public Control GetHostControl()
    {
      return hostControl;
    }

    public void SetHostControl
    (
      Control value
    )
    {
      if(hostControl != value)
      {
        // Runs before the field is overwritten, because afterwards the old control can no longer
        // be reached from here.
        if(statusBar != null && hostControl != null)
        {statusBar.Controls.Remove(hostControl);}
        hostControl = value;
        // The new host control is added to the bar's controls only once the bar is known. A
        // control set before attachment is not added here, and the previous control is
        // removed from an attached bar.
        if(statusBar != null && hostControl != null)
        {statusBar.Controls.Add(hostControl);}
        // Raised whether or not a bar is attached, so subscribers see every new host control.
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.HostControl);
      }
      return ;
    }

    public Color GetBorderColor()
    {
      return borderColor;
    }

    public void SetBorderColor
    (
      Color value
    )
    {
      if(borderColor != value)
      {
        borderColor = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.BorderColor);
      }
      return ;
    }

    private bool ShouldSerializeBorderColor()
    {
      return (borderColor != Color.Empty);
    }

    private void ResetBorderColor()
    {
      this.SetBorderColor(Color.Empty);
      return ;
    }

    public Color GetBackColor()
    {
      return backColor;
    }

    public void SetBackColor
    (
      Color value
    )
    {
      if(backColor != value)
      {
        backColor = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.BackColor);
      }
      return ;
    }

    private bool ShouldSerializeBackColor()
    {
      return (backColor != Color.Empty);
    }

    private void ResetBackColor()
    {
      this.SetBackColor(Color.Empty);
      return ;
    }

    public int GetMaxWidth()
    {
      return maxWidth;
    }

    public void SetMaxWidth
    (
      int value
    )
    {
      // A negative value or one below minWidth is dropped silently. For example, with minWidth 10,
      // SetMaxWidth(5) leaves maxWidth at 100 and raises nothing.
      if(maxWidth != value && value >= 0 && value >= minWidth)
      {
        maxWidth = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.MaxWidth);
      }
      return ;
    }

    public int GetMinWidth()
    {
      return minWidth;
    }

    public void SetMinWidth
    (
      int value
    )
    {
      // Only negative values are rejected. The value is not compared with maxWidth, so any later
      // SetMaxWidth call must be at least this value to succeed.
      if(minWidth != value && value >= 0)
      {
        minWidth = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.MinWidth);
      }
      return ;
    }

    public string GetName()
    {
      return name;
    }

    public void SetName
    (
      string value
    )
    {
      // Null is ignored rather than stored, so the name is never null.
      if(name != value && value != null)
      {
        name = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.Name);
      }
      return ;
    }

    private bool ShouldSerializeName()
    {
      return (name != string.Empty);
    }

    private void ResetName()
    {
      this.SetName(string.Empty);
      return ;
    }

    public StatusBarPanelAutoSize GetAutoSizeMode()
    {
      return autoSize;
    }

    public void SetAutoSizeMode
    (
      StatusBarPanelAutoSize value
    )
    {
      if(autoSize != value)
      {
        autoSize = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.AutoSize);
      }
      return ;
    }

    public int GetWidth()
    {
      return width;
    }

    public void SetWidth
    (
      int value
    )
    {
      if(width != value)
      {
        width = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.Width);
      }
      return ;
    }

    public HorizontalAlignment GetAlignment()
    {
      return alignment;
    }

    public void SetAlignment
    (
      HorizontalAlignment value
    )
    {
      if(alignment != value)
      {
        alignment = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.Alignment);
      }
      return ;
    }

    public PanelBorderStyle GetBorderStyle()
    {
      return borderStyle;
    }

    public void SetBorderStyle
    (
      PanelBorderStyle value
    )
    {
      if(borderStyle != value)
      {
        borderStyle = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.BorderStyle);
      }
      return ;
    }

    public string GetText()
    {
      return text;
    }

    public void SetText
    (
      string value
    )
    {
      // The comparison runs before null is turned into an empty string. On an empty text,
      // SetText(null) therefore still stores "" and raises Text.
      if(text != value)
      {
        if(value == null)
        {value = string.Empty;}
        text = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.Text);
      }
      return ;
    }

    /// <summary>
    /// Public view of the same rectangle that GetDisplayBounds returns.
    /// </summary>
    public Rectangle GetBounds()
    {
      return displayBounds;
    }

    private bool ShouldSerializeText()
    {
      return (text != string.Empty);
    }

    private void ResetText()
    {
      this.SetText(string.Empty);
      return ;
    }

    internal StatusBarEx GetStatusBarControl()
    {
      return statusBar;
    }

    internal void SetStatusBarControl
    (
      StatusBarEx value
    )
    {
      // Stores the reference only; no layout pass or change notification follows.
      statusBar = value;
      return ;
    }

    internal int GetPanelIndex()
    {
      return panelIndex;
    }

    internal void SetPanelIndex
    (
      int value
    )
    {
      // Stored without notification or relayout; GetActualWidth returns this same field.
      panelIndex = value;
      return ;
    }

    /// <summary>
    /// Width LayoutPanels gave the panel (kept through SetPanelIndex).
    /// </summary>
    internal int GetActualWidth()
    {
      return panelIndex;
    }

    /// <summary>
    /// The gradient of the panel's background runs from the accent to the highlight color.
    /// </summary>
    public Color GetGradientStartColor()
    {
      return accentColor;
    }

    public Color GetGradientEndColor()
    {
      return highlightColor;
    }

    public int GetImageIndex()
    {
      return imageIndex;
    }

    public void SetImageIndex
    (
      int value
    )
    {
      if(imageIndex != value)
      {
        // The change is reported as StatusPanelProperty.Image, the same kind that SetImage raises.
        imageIndex = value;
        this.OnStatusPanelPropertyChanged(StatusPanelProperty.Image);
      }
    }

    public string GetToolTipText()
    {
      return toolTipText;
    }

    public void SetToolTipText
    (
      string value
    )
    {
      // Stored as given, null included, with no comparison and no change notification or repaint.
      toolTipText = value;
    }

    internal Rectangle GetDisplayBounds()
    {
      return displayBounds;
    }

    internal void SetDisplayBounds
    (
      Rectangle value
    )
    {
      // Stored without calling OnStatusPanelPropertyChanged, so assigning bounds does not start
      // another LayoutPanels pass.
      displayBounds = value;
      return ;
    }
  }
}
