/*
 * Turns a DomainUpDown into a flat, custom-framed box that draws a two-pixel frame with GDI,
 * coloured by enabled, focus and hover state. On its first WM_PAINT or WM_CTLCOLOREDIT after a
 * handle is created, it enumerates its native child windows. It wraps the edit child in a
 * PopupVisibilityWindow and the spin child in a SpinButtonWindow, then raises EditHandleCreated.
 * Through the internal members, code in the same assembly can forward messages, drive hover
 * tracking and raise the public events. Colour and style setters raise PropertyChanged and repaint
 * the frame and spin part, and the Reset and ShouldSerialize pairs compare against system-colour
 * defaults.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using Imaging;
using App.Bands;
using j;
using I;
using i;
using RectangleConverter = Imaging.RectangleConverter;
using DeviceContextFlags = i.b;

namespace App.Controls {
  // 域名向上向下列表框
  public class FlatDomainUpDown : System.Windows.Forms.DomainUpDown {
    #region 变量

    /// <summary>
    /// Win32 message IDs handled by WndProc and HandleMouseTracking.
    /// </summary>
    private const int WM_PAINT = 0x000F;
    private const int WM_ERASEBKGND = 0x0014;
    private const int WM_NCPAINT = 0x0085;
    private const int WM_CTLCOLOREDIT = 0x0133;
    private const int WM_MOUSEMOVE = 0x0200;
    private const int WM_MOUSELEAVE = 0x02A3;
    private const int WM_THEMECHANGED = 0x031A;

    private event PropertyChangedHandler9 myPropertyValueChange;
    private EventHandler myValueChanged;
    private EventHandler myTextEntered;
    private VisibilityChangedHandler myVisibleChanged;
    private EventHandler myExtendCreated;

    /// <summary>
    /// extend gates all custom message handling; focusSelect records that the child windows have
    /// been hooked for the current handle.
    /// </summary>
    private bool extend = true;
    /// <summary>
    /// Focus means focused or hovered; Blur means neither. This state picks the frame colour and
    /// mirrors onto the spin part.
    /// </summary>
    private ArrowState editControlState = ArrowState.Blur;
    private bool flatEdit = false;
    private bool hovered = false;
    private bool focusSelect = false;

    /// <summary>
    /// While true, OnSystemColorsChanged reloads the five colour fields below from the system
    /// palette.
    /// </summary>
    private bool useSystemColor = true;
    private Color selectedBackColor  = SystemColors.Highlight;
    private Color selectedForeColor  = SystemColors.ControlText;
    private Color unSelectedBackColor = SystemColors.Control;
    private Color borderTopColor = ColorUtility.GetBorderTopColor();
    private Color borderBottomColor = ColorUtility.GetBorderBottomColor();
    private Color shutterColor  = Color.Empty;

    /// <summary>
    /// autoShutter lets shutterColor, when not Empty, replace the frame colour while the control
    /// lacks keyboard focus.
    /// </summary>
    private bool autoShutter = false;
    private ArrowStyle formatAlignment = ArrowStyle.Default;

    /// <summary>
    /// Window handle destroyed on WM_THEMECHANGED and in the finalizer.
    /// </summary>
    internal IntPtr hookHandle = IntPtr.Zero;
    /// <summary>
    /// The enumeration delegate is held in a field so it stays reachable while native code calls
    /// back into it.
    /// </summary>
    private GdiNative.EnumChildCallback enumCallback;
    /// <summary>
    /// Set by EnumChildProc; null until the child windows are enumerated.
    /// </summary>
    internal PopupVisibilityWindow editBox = null;
    private SpinButtonWindow spinButton = null;

    #endregion

    #region 事件声明
    public event EventHandler ValueChanged {
      add{ myValueChanged+=value; }
      remove{ myValueChanged-=value; }
    }

    public event PropertyChangedHandler9 PropertyChanged {
      add{ myPropertyValueChange+=value; }
      remove{ myPropertyValueChange-=value; }
    }

    public event EventHandler TextEntered {
      add{ myTextEntered+=value;}
      remove{ myTextEntered-=value;}
    }

    public event VisibilityChangedHandler VisibilityChanged {
      add { myVisibleChanged+=value; }
      remove { myVisibleChanged-=value; }
    }

    /// <summary>
    /// Raised with the edit wrapper as sender right after the edit child is hooked.
    /// </summary>
    internal event EventHandler EditHandleCreated {
      add{ myExtendCreated+=value;}
      remove{ myExtendCreated-=value;}
    }

    #endregion  

    #region 构造函数

    /// <summary>  构造函数，初始化组件  </summary>
    public FlatDomainUpDown() {
      // FrameStyle accepts only Fixed3D, so this is the only border style the control takes.
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      FrameStyle = BorderStyle.Fixed3D;
      KeepHandledKeysFromTypeAhead();
    }

    /// <summary>
    /// Mono's DomainUpDown reacts to every character typed into its edit box (its type-ahead
    /// handler, TextBoxKeyDown) even when OnKeyPress has handled it, so a key this box refuses
    /// would still change the text. There the handler runs only for keys left unhandled; where
    /// DomainUpDown has no such handler nothing changes.
    /// </summary>
    private void KeepHandledKeysFromTypeAhead() {
      System.Reflection.MethodInfo typeAhead = typeof(DomainUpDown).GetMethod("TextBoxKeyDown",
        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
        new Type[] { typeof(object), typeof(KeyPressEventArgs) }, null);
      if(typeAhead == null) return;
      // Bound to this control, the delegate matches the base handler by target and method, so -=
      // removes that registration before the filtering wrapper is added.
      KeyPressEventHandler original = (KeyPressEventHandler)Delegate.CreateDelegate(typeof(KeyPressEventHandler), this, typeAhead);
      foreach(Control child in Controls) {
        if(child is TextBoxBase) {
          child.KeyPress -= original;
          child.KeyPress += delegate(object sender, KeyPressEventArgs e) { if(!e.Handled) original(sender, e); };
        }
      }
    }

    /// <summary>  销毁组件  </summary>
    ~FlatDomainUpDown() {      
      // The finalizer runs without the control's handle, so only the separately created window is
      // destroyed.
      if(hookHandle != IntPtr.Zero) {
        SettingsHelper.DestroyWindow(hookHandle);
      }
    }

    #endregion

    #region 重载方法

    /// <summary>  响应系统颜色事件  </summary>
    protected override void OnSystemColorsChanged(EventArgs e) {
      base.OnSystemColorsChanged(e);

      // Custom colours set while UseSystemColors is false survive a system palette change.
      if(useSystemColor){
        selectedBackColor = SystemColors.Highlight;
        selectedForeColor = SystemColors.ControlText;
        unSelectedBackColor = SystemColors.Control;
        borderTopColor = ColorUtility.GetBorderTopColor();
        borderBottomColor = ColorUtility.GetBorderBottomColor();
      }
    }

    /// <summary>  响应焦点事件  </summary>
    protected override void OnGotFocus(EventArgs e) {
      base.OnGotFocus (e);

      // Focus state drives the frame colour; the border is drawn right away instead of waiting for
      // the next non-client paint.
      editControlState = ArrowState.Focus;
      if(spinButton != null) spinButton.ButtonState = ArrowState.Focus;
      Invalidate();
      PaintBorder();
    }

    /// <summary>  响应失焦事件  </summary>
    protected override void OnLostFocus(EventArgs e) {
      base.OnLostFocus (e);
      
      editControlState = ArrowState.Blur;
      if(spinButton != null) spinButton.ButtonState = ArrowState.Blur;
      Invalidate();
      PaintBorder();
    }

    protected override void CreateHandle() {
      base.CreateHandle ();
      // A new handle has new child windows, so clearing the flag makes the next paint enumerate
      // and wrap them again.
      focusSelect = false;
    }

    /// <summary>  响应激活事件  </summary>
    protected override void OnEnabledChanged(EventArgs e) {
      base.OnEnabledChanged(e);

      PaintBorder();
    }

    /// <summary>  消息响应  </summary>
    protected override void WndProc(ref Message m) {
      // Messages that arrive before the component is fully created get stock handling only.
      if(!BitmapUtility.IsComponentCreated(this)) {
        base.WndProc (ref m);
        return;
      }

      // With custom painting off, every message takes stock handling.
      if(!extend) {
        base.WndProc (ref m);
        return;
      }
      
      bool callbase = true;
      switch(m.Msg) {
        case WM_THEMECHANGED:
          // A theme change destroys the extra window; the zeroed handle keeps it from being
          // destroyed twice.
          if(hookHandle != IntPtr.Zero) {
            SettingsHelper.DestroyWindow(hookHandle);
            hookHandle = IntPtr.Zero;
          }
          break;
        case WM_ERASEBKGND:
        case WM_NCPAINT:
          // Background erase and non-client paint are answered by drawing the frame and not passed
          // to the base, which would paint the stock border over it.
          PaintBorder();
          callbase = false;
          break;
        case WM_PAINT:
        case WM_CTLCOLOREDIT:
          // Wraps the child windows once per handle, on the first paint-related message.
          if(!focusSelect) SubClassEditControl();
          break;
      }

      if(callbase) base.WndProc (ref m);
    }

    #endregion

    #region 通知

    protected virtual void OnVisibilityChanged(bool visible) {
      if(myVisibleChanged != null) myVisibleChanged(visible);
    }   

    #endregion    

    #region 属于OnPropertyChanged的情况
    protected virtual void OnPropertyChanged(PropertyKind6 property) {
      // Subscribers are notified first, then the client area, frame and spin part are redrawn in
      // the new state.
      if(myPropertyValueChange != null)	myPropertyValueChange(this, property);
      Invalidate();
      PaintBorder();

      if (spinButton != null) spinButton.Repaint();

    }

    protected virtual void OnTextEntered() {
      if(myTextEntered != null) myTextEntered(this, EventArgs.Empty);
    }

    protected virtual void OnValueChanged() {
      if(myValueChanged != null) myValueChanged(this, EventArgs.Empty);
    }

    #endregion
    
    #region 属性声明

    public bool Hovered {
      get { return hovered; }
      set {
        if(hovered != value) {
          hovered = value;
          OnPropertyChanged(PropertyKind6.Hovered);
        }
      }
    }

    public bool UseParentBackground {
      get { return flatEdit; }
      set {
        if(flatEdit != value) {
          flatEdit = value;
          PaintBorder();
          OnPropertyChanged(PropertyKind6.UseParentBackground);
        }
      }
    }

    public bool OverrideOnUnfocused {
      get { return autoShutter; }
      set { 
        if(autoShutter != value) {
          autoShutter = value;
          OnPropertyChanged(PropertyKind6.OverrideOnUnfocused);
        }
      }
    }

    public ArrowStyle ArrowStyle {
      get { return formatAlignment; }
      set { 
        if(formatAlignment != value) {
          formatAlignment = value;
          OnPropertyChanged(PropertyKind6.ArrowStyle);
        }
      }
    }

    public Color BackgroundOverride {
      get {  return shutterColor;  }
      set {
        if(shutterColor != value) {
          shutterColor = value;
          OnPropertyChanged(PropertyKind6.BackgroundOverride);
        }
      }
    }

    /// <summary>
    /// Designer serialization pairs: each colour is written only when it differs from its system
    /// default, and Reset restores that default through the property.
    /// </summary>
    private bool ShouldSerializeBackgroundOverride() {
      return shutterColor != Color.Empty;
    }

    private void ResetBackgroundOverride() {
      BackgroundOverride = Color.Empty;
    }

    public bool UseSystemColors {
      get { return useSystemColor; }
      set { 
        if(useSystemColor != value) {
          useSystemColor = value;
          OnPropertyChanged(PropertyKind6.UseSystemColors);
        }
      }
    }

    public Color ArrowBackColor {
      get { return borderBottomColor; }
      set {
        if(borderBottomColor != value) {
          borderBottomColor = value;
          OnPropertyChanged(PropertyKind6.ArrowBackColor); 
        }
      }
    }

    private bool ShouldSerializeArrowBackColor() {
      return borderBottomColor != ColorUtility.GetBorderBottomColor();
    }

    private void ResetArrowBackColor() {
      ArrowBackColor = ColorUtility.GetBorderBottomColor();
    }

    public Color HotColor {
      get { return borderTopColor; }
      set {
        if(borderTopColor != value) {
          borderTopColor = value;
          OnPropertyChanged(PropertyKind6.HotColor); 
        }
      }
    }

    private bool ShouldSerializeHotColor() {
      return borderTopColor != ColorUtility.GetBorderTopColor();
    }

    private void ResetHotColor() {
      HotColor = ColorUtility.GetBorderTopColor();
    }

    public Color ButtonBackColor {
      get { return unSelectedBackColor; }
      set {
        if(unSelectedBackColor != value) {
          unSelectedBackColor = value;
          OnPropertyChanged(PropertyKind6.ButtonBackColor); 
        }
      }
    }

    private bool ShouldSerializeButtonBackColor() {
      return unSelectedBackColor != SystemColors.Control;
    }

    private void ResetButtonBackColor() {
      ButtonBackColor = SystemColors.Control;
    }

    public Color ButtonForeColor {
      get { return selectedForeColor; }
      set{
        if(selectedForeColor != value) {
          selectedForeColor = value;
          OnPropertyChanged(PropertyKind6.ButtonForeColor); 
        }
      }
    }

    private bool ShouldSerializeButtonForeColor() {
      return selectedForeColor != SystemColors.ControlText;
    }

    private void ResetButtonForeColor() {
      ButtonForeColor = SystemColors.ControlText;
    }

    public Color FocusColor {
      get { return selectedBackColor; }
      set{
        if(selectedBackColor != value) {
          selectedBackColor = value;
          OnPropertyChanged(PropertyKind6.FocusColor); 
        }
      }
    }

    private bool ShouldSerializeFocusColor() {
      return selectedBackColor != SystemColors.Highlight;
    }

    private void ResetFocusColor() {
      FocusColor = SystemColors.Highlight;
    }

    public bool EnableCustomPaint {
      get { return extend; }
      set {
        if(extend != value) {
          extend = value;
          // Recreating the handle clears focusSelect, so the child windows are wrapped again under
          // the new mode.
          RecreateHandle();
          Invalidate();
          PaintBorder();
        }
      }
    }

    public BorderStyle FrameStyle {
      get {
        return base.BorderStyle;
      }
      set {
        // Any style other than Fixed3D is silently ignored.
        if(value == BorderStyle.Fixed3D) {
          base.BorderStyle = value;
        }
      }
    }

    internal ArrowState FocusState {
      get { return editControlState; }
      set { editControlState = value; }
    }

    internal PopupVisibilityWindow EditBox {
      get { return editBox; }
    }

    internal bool IsBackgroundOverrideActive {
      // True only when an override colour is set and OverrideOnUnfocused is on.
      get { return shutterColor != Color.Empty && autoShutter == true; }
    }

    /// <summary>
    /// Picks two colours and draws them as one-pixel rings on the window DC, innerColor on the
    /// outermost ring and outBorderColor one pixel inside it.
    /// </summary>
    internal void PaintBorder() {
      Rectangle rect = new Rectangle(0, 0, Size.Width, Size.Height);
      Color innerColor = Color.Empty;
      // Disabled gives ControlDark. In Focus, a hovered but unfocused box with autoShutter shows
      // shutterColor or BackColor, otherwise FocusColor. In Blur it shows BackColor unless
      // autoShutter supplies shutterColor.
      if(!Enabled) 
        innerColor = SystemColors.ControlDark;
      else {
        if(editControlState == ArrowState.Focus) {
          if(autoShutter && !Focused) {
            innerColor = BackColor;
            if(shutterColor != Color.Empty)
              innerColor = shutterColor;
          }
          else
            innerColor = selectedBackColor;
        }
        else if(editControlState == ArrowState.Blur) {
          innerColor = BackColor;
          if(autoShutter && !Focused) {
            if(shutterColor != Color.Empty)
              innerColor = shutterColor;
          }
        }
      }
      Color outBorderColor = Color.Empty;
      if(!Enabled) {            
        // A disabled box on the default window background gets Control for the second ring; any
        // other case uses BackColor.
        if(BackColor == SystemColors.Window)
          outBorderColor = SystemColors.Control;
        else
          outBorderColor = BackColor;
      }
      else 
        outBorderColor = BackColor;

      // UseParentBackground hands drawing to BitmapUtility with the parent's back colour, or
      // Control without a parent, and skips the GDI rings.
      if(flatEdit) {
        Color parentBackColor = SystemColors.Control;
        if(Parent != null) parentBackColor = Parent.BackColor;
        BitmapUtility.DrawBorderFrame(this, null, parentBackColor, innerColor, outBorderColor, 2);
        return;
      }

      NativeRect clientRect = RectangleConverter.ToEdgeRectangle(rect);
      // Window DC, not client DC, so the frame can be drawn over the non-client border area.
      IntPtr clientDC = GdiNative.GetDCEx(Handle, IntPtr.Zero, DeviceContextFlags.Window | DeviceContextFlags.ParentClip);
      IntPtr brush = GdiNative.CreateSolidBrush(ColorUtility.ColorToRgb(innerColor));
      GdiNative.FrameRect(clientDC, ref clientRect, brush);
      GdiNative.DeleteObject(brush);
      // Insets the first rectangle by one pixel on each side for the second ring.
      clientRect.Left = 1;
      clientRect.Top = 1;
      clientRect.Right = clientRect.Right - 1;
      clientRect.Bottom = clientRect.Bottom - 1;
      brush = GdiNative.CreateSolidBrush(ColorUtility.ColorToRgb(outBorderColor));
      GdiNative.FrameRect(clientDC, ref clientRect, brush);
      // Each brush is deleted after its FrameRect, and the DC is released at the end, so repeated
      // paints do not leak GDI objects.
      GdiNative.DeleteObject(brush);
      GdiNative.ReleaseDC(Handle, clientDC);

    }

    private void SubClassEditControl() {
      // EnumChildWindows calls EnumChildProc synchronously for each child, so editBox and
      // spinButton are set when it returns.
      enumCallback = new GdiNative.EnumChildCallback(EnumChildProc);
      GdiNative.EnumChildWindows(Handle, enumCallback, IntPtr.Zero);
      GdiNative.GdiFlush();
      focusSelect = true;
    }

    /// <summary>The hooked edit window (TimePicker asks for it by this name).</summary>
    internal PopupVisibilityWindow GetEditWindow() {
      return editBox;
    }

    private int EnumChildProc(IntPtr hWnd, IntPtr lParam) {
      // Reads up to 80 characters of the child's window class name to tell the edit from the spin
      // part.
      StringBuilder className = new StringBuilder(80);
      GdiNative.GetClassName(hWnd, className, 80);
      string strClass = className.ToString();
      // Matches by substring so any edit class name containing the WinForms EDIT prefix is taken
      // as the edit.
      if(strClass.IndexOf("WindowsForms10.EDIT") != -1) { //It's edit control
        editBox = new PopupVisibilityWindow(this);
        editBox.AssignHandle(hWnd);
        // ButtonStrip subscribes here to place its buttons once the edit exists.
        if(myExtendCreated != null) myExtendCreated(editBox, EventArgs.Empty);
      }
      else { //It's updown control
        // Every non-edit child becomes the spin wrapper; if there are several, the last one
        // enumerated is kept.
        spinButton = new SpinButtonWindow(this);
        spinButton.AssignHandle(hWnd);
      }
      // Nonzero return continues the enumeration.
      return 1;
    }

    /// <summary>
    /// Hover handling for messages from the wrapped windows: a mouse move lights the frame, and a
    /// mouse leave dims it only when the cursor has really left.
    /// </summary>
    internal void HandleMouseTracking(ref Message m) {
      switch (m.Msg) {
        case WM_MOUSEMOVE:
          // Requests a WM_MOUSELEAVE for the window under the mouse, so the leave case below will
          // run.
          BitmapUtility.TrackMouseLeave(m.HWnd);
          if(editControlState == ArrowState.Blur) {
            if(spinButton != null)
              spinButton.ButtonState = ArrowState.Focus;
            editControlState = ArrowState.Focus;
            PaintBorder();
          }
          break;
        case WM_MOUSELEAVE:
          // Skipped while a child holds focus, since a focused box stays lit.
          if(editControlState == ArrowState.Focus && !ContainsFocus) {
            Rectangle controlRect = GdiNative.GetWindowRect(Handle);
            // The leave may only mean the mouse moved between child windows, so the cursor is
            // tested against the window rectangle shrunk by 2 pixels; e.g. (10,10,100,20) becomes
            // (12,12,96,16).
            controlRect.Inflate(-2, -2);
            Point point = Control.MousePosition;
            if(!controlRect.Contains(point)) {
              if(spinButton != null)
                spinButton.ButtonState = ArrowState.Blur;
              editControlState = ArrowState.Blur;
              PaintBorder();
            }
          }
          break;
      }
    }

    internal void ForwardWndProc(ref Message m) {
      // Lets code in the same assembly push a message through this control's full WndProc.
      this.WndProc(ref m);
    }    

    internal void RefreshEditState() {
      // Repaints the spin part; spinButton is set only after the children have been enumerated.
      spinButton.Repaint();
    }

    internal void RaiseTextEntered() {
      OnTextEntered();
    }

    internal void RaiseValueChanged() {
      OnValueChanged();
    }

    internal void RaiseVisibilityChanged(bool visible) {
      OnVisibilityChanged(visible);
    }

    #endregion
  }
}
