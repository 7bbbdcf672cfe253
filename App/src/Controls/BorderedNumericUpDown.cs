/*
 * Subclasses NumericUpDown to paint its own two-pixel frame, whose colour follows the enabled
 * state, focus and mouse hover, with the frame colours set through properties. The native child
 * windows are hooked lazily: on the first WM_PAINT or WM_CTLCOLOREDIT, HookChildWindows enumerates
 * them and wraps the edit child in an EditHost and any other child in an UpDownHost. The hosts get
 * ProcessFocusMessage, IsOwnWindow and ForwardWndProc to reach back into this control. curState_
 * is the state they share: focus handlers and mouse messages set it, RefreshBorder reads it to
 * pick the outer colour, and the same value is pushed to the spin host. CreateHandle clears
 * childrenHooked_ so that a recreated window is hooked again, and the theme handle is closed on
 * WM_THEMECHANGED or in the finalizer.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using Imaging;
using App.Bands;
using RectangleConverter = Imaging.RectangleConverter;
using DeviceContextFlags = i.b;

namespace App.Controls
{
    public class BorderedNumericUpDown : NumericUpDown
    {
        /// <summary>
        /// Win32 message numbers that WndProc and ProcessFocusMessage switch on.
        /// </summary>
        private const int WM_PAINT = 0x000F;
        private const int WM_ERASEBKGND = 0x0014;
        private const int WM_NCPAINT = 0x0085;
        private const int WM_CTLCOLOREDIT = 0x0133;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_MOUSELEAVE = 0x02A3;
        private const int WM_THEMECHANGED = 0x031A;

        /// <summary>
        /// Raised by OnSpinPropertyChanged with the property that changed, before the control
        /// repaints.
        /// </summary>
        public event StatePropertyChangedHandler StateChanged;
        /// <summary>
        /// Hides Control.TextChanged. It is raised only from EnumChildProc, once the edit child is
        /// hooked, with editHost as the sender.
        /// </summary>
        internal new event EventHandler TextChanged;

        /// <summary>TextChanged in the Add/Remove form TabStrip subscribes with.</summary>
        internal void AddTextChanged(EventHandler value) { TextChanged += value; }
        /// <summary>
        /// Counterpart of AddTextChanged; removing a handler that was never added leaves the list
        /// unchanged.
        /// </summary>
        internal void RemoveTextChanged(EventHandler value) { TextChanged -= value; }

        public BorderedNumericUpDown()
        {
            // The EditBorderStyle setter always accepts Fixed3D, so this takes effect whatever
            // AllowBorderStyleChange holds. RefreshBorder draws nothing under any other style.
            this.EditBorderStyle = BorderStyle.Fixed3D;
        }

        /// <summary>
        /// Closes the theme handle only if it is still open. WM_THEMECHANGED zeroes the field after
        /// closing it, so the handle is never closed twice.
        /// </summary>
        ~BorderedNumericUpDown()
        {
            if (themeHandle != IntPtr.Zero)
            {
                SettingsHelper.CloseThemeData(themeHandle);
            }
        }

        #region Members

        /// <summary>
        /// Holds the callback delegate in a field so that the garbage collector keeps it alive
        /// while native EnumChildWindows calls it.
        /// </summary>
        private GdiNative.EnumChildWindowsProc enumChildProc_;
        /// <summary>
        /// editHost and upDownHost stay null until HookChildWindows runs, so every caller checks
        /// them for null first.
        /// </summary>
        internal EditHost editHost;
        internal UpDownHost upDownHost;

        /// <summary>
        /// Backs UseCustomDraw. When false, WndProc hands every message straight to the base class
        /// and no frame is painted from there.
        /// </summary>
        private bool supportsTheming_ = true;

        /// <summary>
        /// Only Normal and Hover are assigned in this class. RefreshBorder uses the value to choose
        /// the outer frame colour.
        /// </summary>
        private ArrowState curState_ = ArrowState.Normal;

        /// <summary>
        /// Backs DrawIndicator. When true, RefreshBorder draws through BitmapUtility.DrawBorder
        /// instead of the GDI frames.
        /// </summary>
        private bool supportsTransparentText_ = false;
        private bool showBorder_ = false;

        /// <summary>
        /// Colour fields and the properties that expose them: focusRect_ is HighlightBackColor,
        /// text_ is ControlForeColor, frame_ is ControlBackColor, bg_ is HoverColor, bg30d_ is
        /// FocusBorderColor and frameColor_ is BorderColor. Color.Empty in frameColor_ means no
        /// custom border.
        /// </summary>
        private bool syncSystemColors_ = true;

        private Color focusRect_ = SystemColors.Highlight;
        private Color text_ = SystemColors.ControlText;
        private Color frame_ = SystemColors.Control;
        private Color bg_ = ColorUtility.GetHoverColor();
        private Color bg30d_ = ColorUtility.GetPressedColor();
        private Color frameColor_ = Color.Empty;

        /// <summary>
        /// Stops the child windows from being enumerated again on every paint message.
        /// </summary>
        private bool childrenHooked_ = false;
        private bool allowBorderStyleChange_ = false;
        private bool useFocusBorder_ = false;

        private ArrowStyle editRenderMode_ = ArrowStyle.Default;

        internal IntPtr themeHandle = IntPtr.Zero;

        #endregion  Members

        #region System.Windows.Forms.Control overrides

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);

            // Reloads the system defaults only while SyncSystemColors is on; colours set by hand
            // are kept otherwise. frameColor_ is never reset here.
            if (syncSystemColors_)
            {
                focusRect_ = SystemColors.Highlight;
                text_ = SystemColors.ControlText;
                frame_ = SystemColors.Control;
                bg_ = ColorUtility.GetHoverColor();
                bg30d_ = ColorUtility.GetPressedColor();
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Focus moves the state to Hover. Because Focused is then true, RefreshBorder skips
            // the focus-border branch and draws the outer ring in focusRect_.
            curState_ = ArrowState.Hover;

            if (upDownHost != null)
                upDownHost.SetState(ArrowState.Hover);

            Invalidate();
            RefreshBorder();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Normal state gives an outer ring of BackColor, or of frameColor_ when UseFocusBorder
            // is on and a BorderColor is set.
            curState_ = ArrowState.Normal;

            if (upDownHost != null)
                upDownHost.SetState(ArrowState.Normal);

            Invalidate();
            RefreshBorder();
        }

        protected override void CreateHandle()
        {
            base.CreateHandle();
            // A new handle comes with new native child windows, so the next WM_PAINT must wrap
            // them again.
            childrenHooked_ = false;
        }

        /// <summary>
        /// The edit child ends where the spin buttons start, as the native up-down lays them out
        /// side by side; buttons a subclass puts at the edit's right edge then stay in view.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // The last child that is not a TextBoxBase is taken as the spin part. For example,
            // edit Left 2 with Width 100 (Right 102) and spin Left 90 gives the edit a Width of
            // 88.
            Control edit = null, spin = null;
            foreach (Control child in Controls)
            {
                if (child is TextBoxBase) edit = child;
                else spin = child;
            }
            if (edit != null && spin != null && spin.Left > edit.Left && edit.Right > spin.Left)
                edit.Width = spin.Left - edit.Left;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged (e);
            RefreshBorder();
        }

        /// <summary> 
		/// Distributes window messages.
		/// </summary> 
		/// <param name="m">Window message to be distributed</param>
        protected override void WndProc(ref Message m)
        {
            // At design time every message goes to the base class untouched.
            if (!BitmapUtility.IsRunTime(this))
            {
                base.WndProc(ref m);
                return;
            }

            if (!supportsTheming_)
            {
                base.WndProc(ref m);
                return;
            }

            // Decides whether the base class sees the message. It is cleared only for background
            // erase and non-client paint, so the default frame is not painted over the one
            // RefreshBorder just drew.
            bool hoge = true;
		
            switch (m.Msg)
            {
                case WM_THEMECHANGED: // Theme is changed 
                    {
                        // Release theme info
                        if (themeHandle != IntPtr.Zero)
                        {
                            // Zeroing the handle after closing it keeps the finalizer from closing
                            // it a second time.
                            SettingsHelper.CloseThemeData(themeHandle);
                            themeHandle = IntPtr.Zero;
                        }
                    }
                    break;

                case WM_ERASEBKGND:
                case WM_NCPAINT: /* non-client paint */
                    RefreshBorder();
                    hoge = false;
                    break;

                case WM_PAINT: /* paint */
                case WM_CTLCOLOREDIT:
                    // By the first paint the native edit and spin windows exist, so they can be
                    // enumerated and hooked.
                    if (!childrenHooked_)
                        HookChildWindows();
                    break;
            }

            // Back to message subclass handler
            if (hoge)
                base.WndProc(ref m);
        }

        #endregion System.Windows.Forms.Control overrides

        #region Events distribution

        /// <summary>
        /// Runs in this order: notify subscribers, invalidate the client area, redraw the frame,
        /// then have the spin host redraw its buttons.
        /// </summary>
        protected virtual void OnSpinPropertyChanged(SpinBoxProperty property)
        {
            if (StateChanged != null)
                StateChanged(this, property);

            Invalidate();
            RefreshBorder();

            if (upDownHost != null)
                upDownHost.Redraw();
        }

        #endregion Events distribution

        #region Public

        /// <summary>
        /// Every setter below returns early on an equal value, so StateChanged fires only on a real
        /// change.
        /// </summary>
        public bool ShowBorder
        {
            set
            {
                if (showBorder_ == value)
                    return;

                showBorder_ = value;
                OnSpinPropertyChanged(SpinBoxProperty.ShowBorder);
            }
            get
            {
                return showBorder_;
            }
        }

        public bool DrawIndicator
        {
            set
            {
                if (supportsTransparentText_ == value)
                    return;

                // RefreshBorder runs here and again inside OnSpinPropertyChanged.
                supportsTransparentText_ = value;
                RefreshBorder();
                OnSpinPropertyChanged(SpinBoxProperty.DrawIndicator);
            }
            get
            {
                return supportsTransparentText_;
            }
        }

        public ArrowStyle EditRenderMode
        {
            set
            {
                if (editRenderMode_ == value)
                    return;

                editRenderMode_ = value;
                OnSpinPropertyChanged(SpinBoxProperty.EditRenderMode);
            }
            get { return editRenderMode_; }
        }

        public Color BorderColor
        {
            set
            {
                if (value == frameColor_)
                    return;

                frameColor_ = value;
                OnSpinPropertyChanged(SpinBoxProperty.BorderColor);
            }
            get
            {
                return frameColor_;
            }
        }

        /// <summary>
        /// Designer serialisation hook: Color.Empty means no custom border, and ResetBorderColor
        /// goes back to Empty through the setter so StateChanged is raised.
        /// </summary>
        bool ShouldSerializeBorderColor()
        {
			return frameColor_ != Color.Empty;
        }

		void ResetBorderColor()
		{
			BorderColor = Color.Empty;
		}

        public bool UseFocusBorder
        {
            set
            {
                if (useFocusBorder_ == value)
                    return;

                useFocusBorder_ = value;
                OnSpinPropertyChanged(SpinBoxProperty.UseFocusBorder);
            }
            get
            {
                return useFocusBorder_;
            }
        }

        public bool SyncSystemColors
        {
            set
            {
                if (syncSystemColors_ == value)
                    return;

                syncSystemColors_ = value;
                OnSpinPropertyChanged(SpinBoxProperty.SyncSystemColors);
            }
            get
            {
                return syncSystemColors_;
            }
        }

        public Color FocusBorderColor
        {
            set
            {
                if (bg30d_ == value)
                    return;

                bg30d_ = value;
                OnSpinPropertyChanged(SpinBoxProperty.FocusBorderColor);
            }
            get { return bg30d_; }
        }

        bool ShouldSerializeFocusBorderColor()
        {
            // Compares against the current pressed colour, so a system colour change can move what
            // counts as the default.
            return bg30d_ != ColorUtility.GetPressedColor();
        }

        void ResetFocusBorderColor()
        {
            FocusBorderColor = ColorUtility.GetPressedColor();
        }

        public Color HoverColor
        {
            set
            {
                if (bg_ == value)
                    return;

                bg_ = value;
                OnSpinPropertyChanged(SpinBoxProperty.HoverColor);
            }
            get { return bg_; }
        }

        bool ShouldSerializeHoverColor()
        {
            return bg_ != ColorUtility.GetHoverColor();
        }

        void ResetHoverColor()
        {
            HoverColor = ColorUtility.GetHoverColor();
        }

        public Color ControlBackColor
        {
            set
            {
                if (frame_ == value)
                    return;

                frame_ = value;
                OnSpinPropertyChanged(SpinBoxProperty.ControlBackColor);
            }
            get { return frame_; }
        }

        bool ShouldSerializeControlBackColor()
        {
            return frame_ != SystemColors.Control;
        }

        void ResetControlBackColor()
        {
            ControlBackColor = SystemColors.Control;
        }

        public Color ControlForeColor
        {
            set
            {
                if (text_ == value)
                    return;

                text_ = value;
                OnSpinPropertyChanged(SpinBoxProperty.ControlForeColor);
            }
            get { return text_; }
        }

        bool ShouldSerializeControlForeColor()
        {
            return text_ != SystemColors.ControlText;
        }

        void ResetControlForeColor()
        {
            ControlForeColor = SystemColors.ControlText;
        }

        public Color HighlightBackColor
        {
            set
            {
                if (focusRect_ == value)
                    return;

                focusRect_ = value;
                OnSpinPropertyChanged(SpinBoxProperty.HighlightBackColor);
            }
            get { return focusRect_; }
        }

        bool ShouldSerializeHighlightBackColor()
        {
            return focusRect_ != SystemColors.Highlight;
        }

        void ResetHighlightBackColor()
        {
            HighlightBackColor = SystemColors.Highlight;
        }

        public bool UseCustomDraw
        {
            set
            {
                if (supportsTheming_ == value)
                    return;

                // The handle is recreated so the new WndProc path applies to a fresh window;
                // CreateHandle then clears childrenHooked_.
                supportsTheming_ = value;

                // Recreate Handle
                this.RecreateHandle();
                this.Invalidate();
                RefreshBorder();
            }
            get
            {
                return supportsTheming_;
            }
        }

        public BorderStyle EditBorderStyle
        {
            set
            {
                // Any style other than Fixed3D is dropped unless AllowBorderStyleChange is set.
                // For example, setting None while the flag is false leaves Fixed3D in place.
                if (value == BorderStyle.Fixed3D || allowBorderStyleChange_)
                    base.BorderStyle = value;
            }
            get
            {
                return base.BorderStyle;
            }
        }

        #endregion Public

        #region Internal use

        internal ArrowState CurrentState
        {
            set { curState_ = value; }
            get { return curState_; }
        }

        internal bool AllowBorderStyleChange
        {
            set { allowBorderStyleChange_ = value; }
            get { return allowBorderStyleChange_; }
        }

        internal bool HasCustomBorderColor
        {
            get
            {
                // True only when a BorderColor is set and UseFocusBorder is on together.
                return (frameColor_ != Color.Empty && useFocusBorder_);
            }
        }

        /// <summary>
        /// Draws border
        /// </summary>
        internal void RefreshBorder()
        {
            if (this.EditBorderStyle != BorderStyle.Fixed3D)
                return;

            Rectangle rc = new Rectangle(0, 0, Size.Width, Size.Height);
            IntPtr hBr = IntPtr.Zero;

            Color col = Color.Empty;

            // Outer ring colour: disabled gives ControlDark. Hover while focused, or without
            // UseFocusBorder, gives focusRect_. Hover unfocused with UseFocusBorder gives
            // frameColor_, or BackColor when it is Empty. Normal gives BackColor, or frameColor_
            // under the same focus-border conditions.
            if (!Enabled)
            {
                col = SystemColors.ControlDark;
            }
            else if (curState_ == ArrowState.Hover)
            {
                if (useFocusBorder_ && !Focused)
                {
                    col = BackColor;

                    if (frameColor_ != Color.Empty)
                        col = frameColor_;
                }
                else
                {
                    col = focusRect_;
                }
            }
            else if (curState_ == ArrowState.Normal)
            {
                // Normal Status
                col = BackColor;

                if (useFocusBorder_ &&
                    Focused == false && frameColor_ != Color.Empty)
                {
                    col = frameColor_;
                }
            }

            Color col2 = Color.Empty;
            if (Enabled == false)
            {
                // Inner ring colour: a disabled control whose BackColor is Window uses Control
                // instead, so the inner edge matches the greyed look. Every other case uses
                // BackColor.
                if (BackColor == SystemColors.Window)
                {
                    col2 = SystemColors.Control;
                }
                else
                {
                    col2 = BackColor;
                }
            }
            else
            {
                col2 = BackColor;
            }

            if (supportsTransparentText_)
            {
                Color col3 = SystemColors.Control;
                // With no parent, SystemColors.Control stands in for the surrounding colour.
                if (Parent != null)
                    col3 = Parent.BackColor;

                BitmapUtility.DrawBorder(
					this,
					null,
					col3,
					col,
					col2,
					2);
                return;
            }

            // The outer ring is framed over the whole window size, not just the client area,
            // through a window device context.
            NativeRect rc1 = RectangleConverter.ToEdgeRectangle(rc);
            IntPtr hDC = GdiNative.GetDCEx(Handle, IntPtr.Zero, DeviceContextFlags.Window | DeviceContextFlags.ParentClip);

            hBr = GdiNative.CreateSolidBrush(ColorUtility.ToColorRef(col));
            GdiNative.FrameRect(hDC, ref rc1, hBr);
            GdiNative.DeleteObject(hBr);

            // Shrinks the rectangle by one pixel on each side so that the second ring sits just
            // inside the first.
            rc1.Left = 1;
            rc1.Top = 1;
            rc1.Right = rc1.Right - 1;
            rc1.Bottom = rc1.Bottom - 1;

            hBr = GdiNative.CreateSolidBrush(ColorUtility.ToColorRef(col2));
            GdiNative.FrameRect(hDC, ref rc1, hBr);
            GdiNative.DeleteObject(hBr);

            // Releases the device context obtained above, after both brushes have been deleted.
            GdiNative.ReleaseDC(Handle, hDC);
        }

        void HookChildWindows()
        {
            enumChildProc_ = new GdiNative.EnumChildWindowsProc(this.EnumChildProc);
            GdiNative.EnumChildWindows(Handle, enumChildProc_, IntPtr.Zero);
            // Pending GDI drawing is flushed before the children are marked as hooked.
            GdiNative.GdiFlush();
            childrenHooked_ = true;
        }

        int EnumChildProc(IntPtr hWnd, IntPtr lParam)
        {
            // Class names longer than the 80-character buffer are truncated; the match below needs
            // only a prefix.
            StringBuilder builder = new StringBuilder(80);
            GdiNative.GetClassName(hWnd, builder, 80);
            string className = builder.ToString();

            // The edit child is found by a class-name substring. Every other child becomes
            // upDownHost, so if there are several, the last one enumerated is kept.
            if (className.IndexOf("WindowsForms10.EDIT") != -1)
            {
                editHost = new EditHost(this);
                editHost.AssignHandle(hWnd);

                if (TextChanged != null)
                    TextChanged(editHost, EventArgs.Empty);
            }
            else
            {
                upDownHost = new UpDownHost(this);
                upDownHost.AssignHandle(hWnd);
            }
            // A nonzero return tells EnumChildWindows to continue to the next child.
            return 1;
        }

        internal void ProcessFocusMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_MOUSEMOVE:
                    {
                        // Asks for a WM_MOUSELEAVE on this window. The state changes only on the
                        // move from Normal to Hover, so repeated moves do not redraw.
                        BitmapUtility.TrackMouseLeave(m.HWnd);
                        if (curState_ != ArrowState.Normal)
                            break;

                        if (upDownHost != null)
                            upDownHost.SetState(ArrowState.Hover);

                        curState_ = ArrowState.Hover;
                        RefreshBorder();
                    }
                    break;

                case WM_MOUSELEAVE:
                    {
                        // Hover is kept while the pointer has left but the control or one of its
                        // children still has focus.
                        if (curState_ != ArrowState.Hover || ContainsFocus)
                            break;

                        Rectangle r = GdiNative.GetWindowRect(Handle);
                        // Shrinks the window rectangle by 2 pixels on each side; for example,
                        // 100x24 becomes 96x20. A pointer still over the frame therefore counts as
                        // outside, and the state drops to Normal.
                        r.Inflate(-2, -2);
                        Point p = MousePosition;

                        if (r.Contains(p) == false)
                        {
                            if (upDownHost != null)
                                upDownHost.SetState(ArrowState.Normal);

                            curState_ = ArrowState.Normal;
                            RefreshBorder();
                        }
                    }
                    break;
            }
        }

        internal int GetEditWidth()
        {
            // Returns -1 until the children are hooked; after that, the width of the spin child's
            // window rectangle.
            if (upDownHost == null)
                return -1;

            return GdiNative.GetWindowRect(upDownHost.Handle).Width;
        }

        internal bool IsOwnWindow(IntPtr hWnd)
        {
            // Lets the hosts tell whether a window handle belongs to one of this control's wrapped
            // children.
            if (upDownHost != null &&
                upDownHost.Handle == hWnd)
                return true;

            if (editHost != null &&
                editHost.Handle == hWnd)
                return true;

            return false;
        }

        internal void ForwardWndProc(ref Message m)
        {
            // Gives the hosts access to this control's protected WndProc override, including the
            // theme and border handling above.
            this.WndProc(ref m);
        }

        #endregion Internal use
    }
}
