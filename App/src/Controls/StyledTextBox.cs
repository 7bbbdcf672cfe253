/*
 * Draws a custom border around a Windows edit control by painting over its window frame after each
 * WM_PAINT. The border colours are chosen from the enabled state, hover or focus, and several
 * colour options. m_hoverState records whether the mouse is over the box or it has focus, and each
 * change invalidates so that PaintBorder picks the new colour. Every style setter ends in
 * OnStylePropertyChanged, which raises the event and repaints. Settings held only by the native
 * window, the theme flags and the password character, are sent again in OnHandleCreated because a
 * new handle does not carry them.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.Bands;
using Imaging;
using RectangleConverter = Imaging.RectangleConverter;
using WindowLongIndex = i.b;

namespace App.Controls
{
    public class StyledTextBox : TextBox
    {
        /// <summary>
        /// Raised by OnStylePropertyChanged just before the control invalidates; null when no
        /// handler is attached.
        /// </summary>
        private StyledTextBoxPropertyHandler stylePropertyChanged;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddStylePropertyChanged(StyledTextBoxPropertyHandler value)
        {
            this.stylePropertyChanged += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveStylePropertyChanged(StyledTextBoxPropertyHandler value)
        {
            this.stylePropertyChanged -= value;
        }

        /// <summary>
        /// Hover while the mouse is over the box or it holds focus, Normal otherwise; PaintBorder
        /// takes its outer colour from this.
        /// </summary>
        private ArrowState m_hoverState = ArrowState.Normal;
        /// <summary>
        /// When false, WndProc hands every message to the base class and no custom border is drawn.
        /// </summary>
        private bool m_customBorder = true;
        private bool m_shadeReadOnly = false;
        private bool m_useFocusColor = false;
        private bool m_highlightOnFocus = false;
        private bool m_followSystemColors = true;
        private bool m_customPaint = false;
        private bool m_passwordMode = false;
        private bool m_themeEnabled = false;
        private ButtonPlacement m_visualStyle = ButtonPlacement.Default;
        private Color m_focusColor = SystemColors.ActiveCaption;
        private Color m_selectionColor = SystemColors.Highlight;
        /// <summary>
        /// Empty means unset; the DisabledBackColor getter then reports SystemColors.Control.
        /// </summary>
        private Color m_disabledBackColor = Color.Empty;
        /// <summary>
        /// Empty means unset; the BorderColor getter then reports SystemColors.ControlDark.
        /// </summary>
        private Color m_borderColor = Color.Empty;
        /// <summary>
        /// Back colour kept while the control is disabled, so OnEnabledChanged can put it back.
        /// </summary>
        private Color m_savedBackColor = Color.Empty;

        public StyledTextBox()
        {
            // FrameStyle accepts only Fixed3D, so this sets the border style the native frame
            // starts with.
            this.FrameStyle = BorderStyle.Fixed3D;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Theme flags and the password character live on the native window, so every new
            // handle, including one from RecreateHandle, needs them sent again.
            SetNativeDrawing();
            if(this.m_passwordMode)
                GdiNative.SendMessage(base.Handle, 204, 9679, 0);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // The getter never returns Empty, because an unset value reads as
            // SystemColors.Control, so disabling always swaps the back colour. Example: BackColor
            // White, then disable, which saves White and shows Control; enabling again restores
            // White.
            if(this.DisabledBackColor != Color.Empty && !Enabled)
            {
                this.m_savedBackColor = this.BackColor;
                this.BackColor = this.DisabledBackColor;
            }
            else if(this.m_savedBackColor != Color.Empty && Enabled)
            {
                this.BackColor = this.m_savedBackColor;
            }
        }

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.m_hoverState = ArrowState.Hover;
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Focus keeps the hover look after the mouse leaves; in that case only OnLostFocus
            // resets it.
            if(!this.ContainsFocus)
            {
                this.m_hoverState = ArrowState.Normal;
                this.Invalidate();
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            this.m_hoverState = ArrowState.Hover;
            this.Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.m_hoverState = ArrowState.Normal;
            this.Invalidate();
        }

        protected override void WndProc(ref Message m)
        {
            // While CanPaint says no, only the paint messages (WM_PAINT, WM_ERASEBKGND) are dropped.
            if((m.Msg == 15 || m.Msg == 20) && !BitmapUtility.CanPaint(this))
                return;
            // With the custom border off, the native control paints everything itself, its frame
            // included.
            if(!this.m_customBorder)
            {
                base.WndProc(ref m);
                return;
            }
            bool flag = true;
            // The base paints the client area first, and the border is drawn afterward so the
            // native paint does not cover it.
            if(m.Msg == 15)
            {
                base.WndProc(ref m);
                PaintBorder();
                flag = false;
            }
            // WM_NCPAINT is kept from a single-line native edit, whose own edge the frame replaces;
            // a managed edit (Mono) paints its text through it, so there it goes on.
            else if(m.Msg == 133 && global::j.GdiNative.IsWindows && base.ScrollBars == ScrollBars.None && !this.Multiline)
            {
                flag = false;
            }
            // Any message not consumed above reaches the base class, including WM_NCPAINT in the
            // cases not excluded.
            if(flag)
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Every style setter ends here, so handlers see the new value and the border is repainted
        /// through Invalidate.
        /// </summary>
        protected virtual void OnStylePropertyChanged(StyledTextBoxProperty property)
        {
            if(this.stylePropertyChanged != null)
                this.stylePropertyChanged(this, property);
            base.Invalidate();
        }

        public ButtonPlacement VisualStyle
        {
            get
            {
                return this.m_visualStyle;
            }
            set
            {
                if(this.m_visualStyle != value)
                {
                    this.m_visualStyle = value;
                    // The new style reaches the native window only while ThemeEnabled is on; see
                    // SetNativeDrawing.
                    this.SetNativeDrawing();
                    this.OnStylePropertyChanged(StyledTextBoxProperty.VisualStyle);
                }
            }
        }

        public bool ThemeEnabled
        {
            get
            {
                return this.m_themeEnabled;
            }
            set
            {
                if(this.m_themeEnabled != value)
                {
                    this.m_themeEnabled = value;
                    SetNativeDrawing();
                    this.OnStylePropertyChanged(StyledTextBoxProperty.ThemeEnabled);
                }
            }
        }

        public Color BorderColor
        {
            get
            {
                // An unset colour reads as SystemColors.ControlDark, which PaintBorder uses for
                // the outer frame while the control is disabled.
                if(this.m_borderColor == Color.Empty)
                    return SystemColors.ControlDark;
                return this.m_borderColor;
            }
            set
            {
                if(this.m_borderColor != value)
                {
                    this.m_borderColor = value;
                    this.OnStylePropertyChanged(StyledTextBoxProperty.BorderColor);
                }
            }
        }

        /// <summary>
        /// ShouldSerialize and Reset pairs follow the WinForms designer convention that decides
        /// which values are written to designer code and how a default is restored.
        /// </summary>
        private bool ShouldSerializeBorderColor()
        {
            return this.m_borderColor != SystemColors.ControlDark;
        }

        private void ResetBorderColor()
        {
            // Setting Empty makes the getter fall back to SystemColors.ControlDark.
            this.BorderColor = Color.Empty;
        }

        public Color DisabledBackColor
        {
            get
            {
                if(this.m_disabledBackColor == Color.Empty)
                    return SystemColors.Control;
                return this.m_disabledBackColor;
            }
            set
            {
                if(this.m_disabledBackColor != value)
                {
                    this.m_disabledBackColor = value;
                    this.OnStylePropertyChanged(StyledTextBoxProperty.DisabledBackColor);
                }
            }
        }

        private bool ShouldSerializeDisabledBackColor()
        {
            return this.m_disabledBackColor != SystemColors.Control;
        }

        private void ResetDisabledBackColor()
        {
            this.DisabledBackColor = Color.Empty;
        }

        public bool PasswordMode
        {
            get
            {
                return this.m_passwordMode;
            }
            set
            {
                if(this.m_passwordMode != value)
                {
                    this.m_passwordMode = value;
                    // Enabling sends message 204 with 9679 straight to the handle, and reading
                    // Handle creates the handle if needed. Disabling clears PasswordChar through
                    // the base property instead.
                    if(this.m_passwordMode)
                    {
                        GdiNative.SendMessage(base.Handle, 204, 9679, 0);
                    }
                    else
                    {
                        base.PasswordChar = '\0';
                    }
                    this.OnStylePropertyChanged(StyledTextBoxProperty.PasswordMode);
                }
            }
        }

        public bool CustomPaint
        {
            get
            {
                return this.m_customPaint;
            }
            set
            {
                if(this.m_customPaint != value)
                {
                    this.m_customPaint = value;
                    this.OnStylePropertyChanged(StyledTextBoxProperty.CustomPaint);
                }
            }
        }

        public bool FollowSystemColors
        {
            get
            {
                return this.m_followSystemColors;
            }
            set
            {
                if(this.m_followSystemColors != value)
                {
                    this.m_followSystemColors = value;
                    this.OnStylePropertyChanged(StyledTextBoxProperty.FollowSystemColors);
                }
            }
        }

        public Color SelectionColor
        {
            get
            {
                return this.m_selectionColor;
            }
            set
            {
                if(this.m_selectionColor != value)
                {
                    this.m_selectionColor = value;
                    this.OnStylePropertyChanged(StyledTextBoxProperty.SelectionColor);
                }
            }
        }

        private bool ShouldSerializeSelectionColor()
        {
            return this.m_selectionColor != SystemColors.Highlight;
        }

        private void ResetSelectionColor()
        {
            this.SelectionColor = SystemColors.Highlight;
        }

        public bool HighlightOnFocus
        {
            get
            {
                return this.m_highlightOnFocus;
            }
            set
            {
                if(this.m_highlightOnFocus != value)
                {
                    this.m_highlightOnFocus = value;
                    this.OnStylePropertyChanged(StyledTextBoxProperty.HighlightOnFocus);
                }
            }
        }

        public Color FocusColor
        {
            get
            {
                return this.m_focusColor;
            }
            set
            {
                if(this.m_focusColor != value)
                {
                    this.m_focusColor = value;
                    this.OnStylePropertyChanged(StyledTextBoxProperty.FocusColor);
                }
            }
        }

        private bool ShouldSerializeFocusColor()
        {
            return this.m_focusColor != SystemColors.ActiveCaption;
        }

        private void ResetFocusColor()
        {
            this.FocusColor = SystemColors.ActiveCaption;
        }

        public bool UseFocusColor
        {
            get
            {
                return this.m_useFocusColor;
            }
            set
            {
                if(this.m_useFocusColor != value)
                {
                    this.m_useFocusColor = value;
                    this.OnStylePropertyChanged(StyledTextBoxProperty.UseFocusColor);
                }
            }
        }

        public bool ShadeReadOnly
        {
            get
            {
                return this.m_shadeReadOnly;
            }
            set
            {
                if(this.m_shadeReadOnly != value)
                {
                    this.m_shadeReadOnly = value;
                    this.OnStylePropertyChanged(StyledTextBoxProperty.ShadeReadOnly);
                }
            }
        }

        public bool CustomBorder
        {
            get
            {
                return this.m_customBorder;
            }
            set
            {
                if(this.m_customBorder != value)
                {
                    this.m_customBorder = value;
                    // WndProc reads this flag on every message. Recreating the handle makes the
                    // window repaint under the new setting, and OnHandleCreated sends the theme
                    // flags and password character again.
                    base.RecreateHandle();
                    this.OnStylePropertyChanged(StyledTextBoxProperty.CustomBorder);
                }
            }
        }

        public BorderStyle FrameStyle
        {
            get
            {
                return base.BorderStyle;
            }
            set
            {
                // Any style other than Fixed3D is ignored without error.
                if(value == BorderStyle.Fixed3D)
                {
                    base.BorderStyle = value;
                }
            }
        }

        /// <summary>
        /// Draws two frames: an outer one in color, picked from the current state, and an inner one
        /// in color2, taken from the back colour.
        /// </summary>
        private void PaintBorder()
        {
            Rectangle rectangle = new Rectangle(0, 0, base.Size.Width, base.Size.Height);
            Color color = Color.Empty;
            // Outer colour by state. Disabled uses BorderColor. Hovered or focused uses BackColor,
            // or FocusColor when UseFocusColor is on, if HighlightOnFocus is set; otherwise it
            // uses SelectionColor, or BackColor when ShadeReadOnly and ReadOnly are both true.
            // Normal uses BackColor, or FocusColor when UseFocusColor is on and FocusColor is not
            // Empty.
            if(!base.Enabled)
            {
                color = this.BorderColor;
            }
            else if(this.m_hoverState == ArrowState.Hover)
            {
                if(this.m_highlightOnFocus)
                {
                    color = BackColor;
                    if(this.m_useFocusColor)
                        color = this.m_focusColor;
                }
                else
                {
                    color = this.m_selectionColor;
                    if(this.m_shadeReadOnly && base.ReadOnly)
                        color = BackColor;
                }
            }
            else if(this.m_hoverState == ArrowState.Normal)
            {
                color = BackColor;
                if(this.m_useFocusColor && this.m_focusColor != Color.Empty)
                    color = this.m_focusColor;
            }
            // Overrides the Normal case: when the control is enabled and not hovered and
            // UseFocusColor is on, FocusColor wins even if it is Empty.
            if(this.m_useFocusColor && this.m_customBorder && this.m_hoverState != ArrowState.Hover && base.Enabled)
                color = this.m_focusColor;
            Color color2 = Color.Empty;
            if(!base.Enabled)
            {
                // A disabled box on the default Window background gets a Control-coloured inner
                // frame; any other back colour is kept as it is.
                if(this.BackColor == SystemColors.Window)
                {
                    color2 = SystemColors.Control;
                }
                else
                {
                    color2 = this.BackColor;
                }
            }
            else
            {
                color2 = this.BackColor;
            }
            // Custom paint hands the drawing to BitmapUtility and skips the GDI path below.
            if(this.m_customPaint)
            {
                Color color3 = SystemColors.Control;
                if(!base.Enabled)
                {
                    color3 = this.DisabledBackColor;
                }
                // A parent's BackColor takes precedence over DisabledBackColor, so
                // DisabledBackColor reaches DrawDoubleBorder only when there is no parent.
                if(base.Parent != null)
                {
                    color3 = base.Parent.BackColor;
                }
                BitmapUtility.DrawDoubleBorder(this, null, color3, color, color2, 2);
                return;
            }
            NativeRect lpRect = RectangleConverter.ToEdgeRectangle(rectangle);
            // The DC comes from GetDCEx with the Window and ParentClip flags and is released at
            // the end, and each brush is deleted right after its FrameRect.
            IntPtr windowDC = GdiNative.GetDCEx(base.Handle, IntPtr.Zero, WindowLongIndex.Window | WindowLongIndex.ParentClip);
            IntPtr hBrush = GdiNative.CreateSolidBrush(ColorUtility.ToWin32(color));
            GdiNative.FrameRect(windowDC, ref lpRect, hBrush);
            GdiNative.DeleteObject(hBrush);
            // Left and Top become 1 and Right and Bottom move in by one before the second frame is
            // drawn.
            lpRect.Left = 1;
            lpRect.Top = 1;
            lpRect.Right -= 1;
            lpRect.Bottom -= 1;
            hBrush = GdiNative.CreateSolidBrush(ColorUtility.ToWin32(color2));
            GdiNative.FrameRect(windowDC, ref lpRect, hBrush);
            GdiNative.DeleteObject(hBrush);
            GdiNative.ReleaseDC(base.Handle, windowDC);
        }

        private void SetNativeDrawing()
        {
            // Does nothing while ThemeEnabled is off; otherwise VisualStyle is mapped through
            // ToNativeFlags and set on the handle.
            if(this.m_themeEnabled)
            {
                uint flags = GdiNative.ToNativeFlags(this.m_visualStyle);
                GdiNative.SetNativeFlags(base.Handle, (NativeFlags)flags);
            }
        }

        /// <summary>
        /// Lets code elsewhere in the assembly push a message through this WndProc, custom border
        /// handling included.
        /// </summary>
        internal void InvokeWndProc(ref Message m)
        {
            this.WndProc(ref m);
        }
    }
}
