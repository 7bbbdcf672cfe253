/*
 * Draws a status bar docked to the bottom of its parent, with a row of panels laid out left to
 * right and a grip that resizes the parent form. Property setters call RaisePropertyChanged, which
 * notifies subscribers and then calls LayoutPanels and Invalidate. LayoutPanels stores each
 * panel's width. PaintPanel reads those widths, draws borders, fills, icons, text or a hosted
 * control, and records each panel's display bounds. GetPanelAt hit-tests those bounds to run a
 * delayed tooltip through two timers, using the shared hoverPanel and toolTipPanel fields. Mouse
 * handlers use gripBounds and screen coordinates to resize the parent while the left button is
 * held.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
    [DefaultEvent("PropertyChange")]
    [ToolboxItem(true)]
    public partial class StatusBarEx : BorderedControl
    {
        private const int GripSize = 16;
        private const int DefaultHorizontalPadding = 2;
        private const int DefaultVerticalPadding = 4;
        private const int ToolTipDelay = 500;
        private const int ToolTipDuration = 5000;
        /// <summary>
        /// Backs the PropertyChange event; RaisePropertyChanged invokes it with the PropertyKind of
        /// whichever setter changed a value.
        /// </summary>
        private PropertyChangedHandler13 propertyChange;
        /// <summary>
        /// While true, OnSystemColorsChanged resets panelBackColor to SystemColors.Control, so a
        /// custom value is lost at the next system color change.
        /// </summary>
        private bool useSystemColors = true;
        private bool autoHeight = false;
        private int horizontalPadding = 2;
        private int verticalPadding = 4;
        private bool allowResize = true;
        private int panelSpacing = 2;
        private bool showBorder = false;
        /// <summary>
        /// Selects the themed background in OnPaintBackground, but only while a theme is active and
        /// no BackgroundImage is set.
        /// </summary>
        private bool highlighted = false;
        private ImageStrip imageList;
        private PanelCollection panels;
        /// <summary>
        /// True from the moment the show timer displays a tooltip until it is hidden, so the hide
        /// path calls Hide only for a shown tooltip.
        /// </summary>
        private bool toolTipVisible = false;
        /// <summary>
        /// The show timer delays a tooltip by 500 ms after the pointer enters a panel, and the hide
        /// timer removes it after 5000 ms; both are wired in the constructor.
        /// </summary>
        private System.Windows.Forms.Timer showTimer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer hideTimer = new System.Windows.Forms.Timer();
        private Color panelBackColor = SystemColors.Control;
        private Color borderColor = Color.Navy;
        /// <summary>
        /// Color.Empty means unset; the bar background gradient is drawn only when both the start
        /// and end colors are set.
        /// </summary>
        private Color gradientStartColor = Color.Empty;
        private Color gradientEndColor = Color.Empty;
        /// <summary>
        /// Opened on demand in OnPaintBackground and closed in the finalizer and by WndProc on
        /// message 794; zero means no theme handle is open.
        /// </summary>
        private IntPtr themeHandle = IntPtr.Zero;
        private TooltipHelper toolTip;
        /// <summary>
        /// hoverPanel is the panel under the pointer at the last mouse move, and toolTipPanel is
        /// the panel the show timer was started for; the tooltip appears only if the two still
        /// match when the timer fires.
        /// </summary>
        private StatusPanel hoverPanel;
        private StatusPanel toolTipPanel;
        /// <summary>
        /// Gets the parent's window handle through AssignHandle the first time a parent is set;
        /// parentHooked stops any later parent change from assigning it again.
        /// </summary>
        private StatusBarWindow parentWindow = null;
        private bool parentHooked = false;
        /// <summary>
        /// While set, the grip neither starts a resize nor reserves width in LayoutPanels.
        /// </summary>
        private bool collapsed = false;
        private bool firstShow = true;
        /// <summary>
        /// resizing is true between a left-button press on the grip and its release; the four start
        /// values hold the screen point and parent size from that press, and are -1 when no drag is
        /// under way.
        /// </summary>
        private bool resizing = false;
        private int resizeStartX = -1;
        private int resizeStartY = -1;
        private int resizeStartWidth = -1;
        private int resizeStartHeight = -1;
        /// <summary>
        /// Client-area rectangle hit-tested for the resize cursor and for starting a drag;
        /// PaintPanel also subtracts its width from the outer bound given to DrawLabel.
        /// </summary>
        private Rectangle gripBounds;

        public StatusBarEx()
        {
            // The whole bar is painted in OnPaint and OnPaintBackground into a buffer, and
            // ResizeRedraw repaints it on every resize because panel widths depend on the client
            // width.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // The Dock override only accepts Bottom, so this is the only docking the bar can have.
            Dock = DockStyle.Bottom;
            panels = new PanelCollection(this);
            toolTip = new TooltipHelper();
            showTimer.Tick += OnShowToolTipTimer;
            showTimer.Interval = 500;
            hideTimer.Tick += OnHideToolTipTimer;
            hideTimer.Interval = 5000;
        }

        /// <summary>
        /// Releases the tooltip helper and any open theme handle when the object is finalized.
        /// </summary>
        ~StatusBarEx()
        {
            toolTip.Dispose();
            if (themeHandle != IntPtr.Zero)
            {
                global::I.SettingsHelper.CloseThemeData(themeHandle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaintStatusBar(e.Graphics);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Background precedence: a BackgroundImage disables both custom modes, the themed look
            // wins when highlighted under an active theme, then the gradient when both colors are
            // set, and otherwise base painting.
            if (BackgroundImage == null && Highlighted && global::j.GdiNative.IsThemeActive())
            {
                // The theme data needs a window handle, so it is opened at paint time; if opening
                // fails the handle stays zero, nothing is drawn, and the next paint tries again.
                if (themeHandle == IntPtr.Zero)
                {
                    themeHandle = global::I.SettingsHelper.OpenThemeData(Handle, "STATUS");
                }
                if (themeHandle != IntPtr.Zero)
                {
                    global::I.SettingsHelper.DrawThemeBackground(themeHandle, pevent.Graphics, ClientRectangle);
                }
            }
            else if (BackgroundImage == null && gradientStartColor != Color.Empty && gradientEndColor != Color.Empty)
            {
                Rectangle r = ClientRectangle;
                // Horizontal mode runs from the start color at the left edge to the end color at
                // the right edge.
                using (LinearGradientBrush lgb = new LinearGradientBrush(r, gradientStartColor, gradientEndColor, LinearGradientMode.Horizontal))
                {
                    pevent.Graphics.FillRectangle(lgb, r);
                }
            }
            else
            {
                base.OnPaintBackground(pevent);
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // One-time setup on the first show, once the parent and Font are in place; firstShow
            // is cleared first so the setup never repeats.
            if (base.Visible && firstShow)
            {
                firstShow = false;
                UpdateHeight();
                LayoutPanels();
                if (!base.DesignMode)
                {
                    // Outside the designer, moves this control to the end of the parent's Controls
                    // collection, which changes its place in the parent's z-order and docking
                    // sequence.
                    ReattachToParent();
                }
                toolTip.Initialize(this, "StatusBarEx");
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Skipped while the client area has zero width or height, for example before the
            // control is sized, so layout does not run against an empty area.
            if (ClientRectangle.Width != 0 && ClientRectangle.Height != 0)
            {
                UpdateHeight();
                LayoutPanels();
            }
        }

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);
            // Only a bar that follows system colors picks up the new control color; a custom
            // PanelBackColor is kept.
            if (useSystemColors)
            {
                panelBackColor = SystemColors.Control;
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A drag starts only for the left button on a Sizable or SizableToolWindow form,
            // inside the grip, and while resizing is allowed, the bar is enabled, not collapsed
            // and not already dragging.
            if (e.Button == MouseButtons.Left && IsParentSizable())
            {
                if (allowResize && !collapsed && gripBounds.Contains(new Point(e.X, e.Y)) && Enabled && !resizing)
                {
                    // Screen coordinates are stored because the bar moves as the parent grows, so
                    // client coordinates would shift under the pointer during the drag.
                    Point p = PointToScreen(new Point(e.X, e.Y));
                    resizing = true;
                    resizeStartX = p.X;
                    resizeStartY = p.Y;
                    resizeStartWidth = base.Parent.Bounds.Width;
                    resizeStartHeight = base.Parent.Bounds.Height;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Tooltip tracking runs on every move, whether or not the parent can be resized.
            UpdateToolTip(e);
            if (IsParentSizable())
            {
                if (!resizing)
                {
                    // Cursor feedback is shown only when no drag is under way, so the cursor is
                    // not switched back to Default in the middle of a drag.
                    if (gripBounds.Contains(new Point(e.X, e.Y)))
                    {
                        Cursor = Cursors.SizeNWSE;
                    }
                    else
                    {
                        Cursor = Cursors.Default;
                    }
                }
                if (resizing)
                {
                    Point p = PointToScreen(new Point(e.X, e.Y));
                    // Example: press at screen (500,400) on a 600x450 parent, pointer now at
                    // (520,390), so deltaX=20 and deltaY=-10 and the parent becomes 620x440. Left
                    // and top are unchanged, so the bottom-right corner follows the pointer.
                    int deltaX = p.X - resizeStartX;
                    int deltaY = p.Y - resizeStartY;
                    Rectangle rc = base.Parent.Bounds;
                    base.Parent.Bounds = new Rectangle(rc.Left, rc.Top, resizeStartWidth + deltaX, resizeStartHeight + deltaY);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Applies the size for the release point once more, then clears the drag state back to
            // -1 and false so the next press can start a new drag.
            if (e.Button == MouseButtons.Left && resizing)
            {
                Point p = PointToScreen(new Point(e.X, e.Y));
                int deltaX = p.X - resizeStartX;
                int deltaY = p.Y - resizeStartY;
                Rectangle rc = base.Parent.Bounds;
                base.Parent.Bounds = new Rectangle(rc.Left, rc.Top, resizeStartWidth + deltaX, resizeStartHeight + deltaY);
                resizeStartX = -1;
                resizeStartY = -1;
                resizeStartWidth = -1;
                resizeStartHeight = -1;
                resizing = false;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the control stops both timers and hides a visible tooltip at once.
            OnHideToolTipTimer(this, EventArgs.Empty);
        }

        protected override void WndProc(ref Message message)
        {
            // When IsControlAlive reports false, the message is not passed to base.WndProc at all.
            if (BitmapUtility.IsControlAlive(this))
            {
                base.WndProc(ref message);
                switch (message.Msg)
                {
                    // After base processing, message 794 closes and zeroes the cached theme handle
                    // so the next themed paint opens a fresh one.
                    case 794:
                        if (themeHandle != IntPtr.Zero)
                        {
                            global::I.SettingsHelper.CloseThemeData(themeHandle);
                            themeHandle = IntPtr.Zero;
                        }
                        break;
                }
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            // Hooks only the first parent assigned; parentHooked keeps this from running again
            // after a reparent.
            if (base.Parent != null && !parentHooked)
            {
                parentHooked = true;
                parentWindow = new StatusBarWindow(this);
                parentWindow.AssignHandle(base.Parent.Handle);
            }
        }

        /// <summary>
        /// Every setter that reports a change goes through here, so subscribers are notified before
        /// panel widths are recomputed and the bar is repainted.
        /// </summary>
        protected virtual void RaisePropertyChanged(PropertyKind property)
        {
            if (propertyChange != null)
            {
                propertyChange(this, property);
            }
            LayoutPanels();
            Invalidate();
        }

        public bool Highlighted
        {
            get
            {
                return highlighted;
            }
            set
            {
                // As in the other setters here, assigning the current value does nothing: no
                // event, no relayout and no repaint.
                if (highlighted != value)
                {
                    highlighted = value;
                    RaisePropertyChanged(PropertyKind.Highlighted);
                }
            }
        }

        public bool ShowBorder
        {
            get
            {
                return showBorder;
            }
            set
            {
                if (showBorder != value)
                {
                    showBorder = value;
                    RaisePropertyChanged(PropertyKind.ShowBorder);
                }
            }
        }

        public Color GradientStartColor
        {
            get
            {
                return gradientStartColor;
            }
            set
            {
                if (gradientStartColor != value)
                {
                    gradientStartColor = value;
                    RaisePropertyChanged(PropertyKind.GradientStartColor);
                }
            }
        }

        /// <summary>
        /// The ShouldSerialize and Reset pairs follow the WinForms designer convention: a value is
        /// persisted only when it differs from its default, and Reset restores the default through
        /// the property so the change is still raised.
        /// </summary>
        private bool ShouldSerializeGradientStartColor()
        {
            return gradientStartColor != System.Drawing.Color.Empty;
        }

        private void ResetGradientStartColor()
        {
            GradientStartColor = Color.Empty;
        }

        public Color GradientEndColor
        {
            get
            {
                return gradientEndColor;
            }
            set
            {
                if (gradientEndColor != value)
                {
                    gradientEndColor = value;
                    RaisePropertyChanged(PropertyKind.GradientEndColor);
                }
            }
        }

        private bool ShouldSerializeGradientEndColor()
        {
            return gradientEndColor != System.Drawing.Color.Empty;
        }

        private void ResetGradientEndColor()
        {
            GradientEndColor = Color.Empty;
        }

        public Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                if (borderColor != value)
                {
                    borderColor = value;
                    RaisePropertyChanged(PropertyKind.BorderColor);
                }
            }
        }

        /// <summary>
        /// Navy is the default here, matching the field initializer, so only other colors are
        /// written by the designer.
        /// </summary>
        private bool ShouldSerializeBorderColor()
        {
            return borderColor != System.Drawing.Color.Navy;
        }

        private void ResetBorderColor()
        {
            BorderColor = Color.Navy;
        }

        public int PanelSpacing
        {
            get
            {
                return panelSpacing;
            }
            set
            {
                if (panelSpacing != value)
                {
                    panelSpacing = value;
                    RaisePropertyChanged(PropertyKind.PanelSpacing);
                }
            }
        }

        public override AnchorStyles Anchor
        {
            get
            {
                return base.Anchor;
            }
            set
            {
                base.Anchor = value;
            }
        }

        /// <summary>
        /// The border style accessors only forward to the base control.
        /// </summary>
        public override AppearanceSettings GetBorderStyle()
        {
            return base.GetBorderStyle();
        }

        public override void SetBorderStyle(AppearanceSettings value)
        {
            base.SetBorderStyle(value);
        }

        public bool AllowResize
        {
            get
            {
                return allowResize;
            }
            set
            {
                if (allowResize != value)
                {
                    allowResize = value;
                    RaisePropertyChanged(PropertyKind.AllowResize);
                }
            }
        }

        public Color PanelBackColor
        {
            get
            {
                return panelBackColor;
            }
            set
            {
                if (panelBackColor != value)
                {
                    panelBackColor = value;
                    RaisePropertyChanged(PropertyKind.PanelBackColor);
                }
            }
        }

        private bool ShouldSerializePanelBackColor()
        {
            return panelBackColor != System.Drawing.SystemColors.Control;
        }

        private void ResetPanelBackColor()
        {
            PanelBackColor = System.Drawing.SystemColors.Control;
        }

        /// <summary>
        /// The height derives from Font.Height, so the setter recomputes it. It raises no
        /// PropertyChange and does not call LayoutPanels directly.
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                UpdateHeight();
                Invalidate();
            }
        }

        public int VerticalPadding
        {
            get
            {
                return verticalPadding;
            }
            set
            {
                if (verticalPadding != value)
                {
                    // The height is updated before the event. The resulting size change reaches
                    // OnSizeChanged, which also runs layout.
                    verticalPadding = value;
                    UpdateHeight();
                    RaisePropertyChanged(PropertyKind.VerticalPadding);
                }
            }
        }

        public int HorizontalPadding
        {
            get
            {
                return horizontalPadding;
            }
            set
            {
                if (horizontalPadding != value)
                {
                    horizontalPadding = value;
                    RaisePropertyChanged(PropertyKind.HorizontalPadding);
                }
            }
        }

        public PanelCollection Panels
        {
            get
            {
                return panels;
            }
        }

        public bool AutoHeight
        {
            get
            {
                return autoHeight;
            }
            set
            {
                if (autoHeight != value)
                {
                    autoHeight = value;
                    UpdateHeight();
                    RaisePropertyChanged(PropertyKind.AutoHeight);
                }
            }
        }

        public override DockStyle Dock
        {
            get
            {
                return base.Dock;
            }
            set
            {
                // Any value other than Bottom is silently ignored, including at design time.
                if (value == DockStyle.Bottom)
                {
                    base.Dock = value;
                }
            }
        }

        public event PropertyChangedHandler13 PropertyChange
        {
            // The Synchronized accessors lock on this instance, so concurrent subscribe and
            // unsubscribe calls do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                propertyChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                propertyChange -= value;
            }
        }

        public bool UseSystemColors
        {
            get
            {
                return useSystemColors;
            }
            set
            {
                if (useSystemColors != value)
                {
                    useSystemColors = value;
                    RaisePropertyChanged(PropertyKind.UseSystemColors);
                }
            }
        }

        public virtual ImageStrip ImageList
        {
            get
            {
                return imageList;
            }
            set
            {
                if (imageList != value)
                {
                    imageList = value;
                    // A taller image list can raise the minimum height, so the height is updated
                    // before the event.
                    UpdateHeight();
                    RaisePropertyChanged(PropertyKind.ImageList);
                }
            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                // Changing Text only repaints; panel layout is not recomputed.
                Invalidate();
            }
        }

        internal bool IsCollapsed
        {
            get
            {
                return collapsed;
            }
            // The setter neither relayouts nor repaints; callers must call LayoutPanels and
            // Invalidate themselves so the grip width is reserved or freed.
            set
            {
                collapsed = value;
            }
        }

        /// <summary>
        /// Panels are drawn in collection order starting at x=0, and each PaintPanel call advances
        /// xPos by that panel's full width.
        /// </summary>
        private void PaintPanels(Graphics g)
        {
            int count = panels.Count;
            int xPos = 0;
            for (int i = 0; i < count; i++)
            {
                StatusPanel panel = panels.GetPanel(i);
                PaintPanel(g, panel, ref xPos);
            }
        }

        private void PaintPanel(Graphics g, StatusPanel panel, ref int xPos)
        {
            Rectangle rc = ClientRectangle;
            // For None panels the configured width is used; other modes use the width LayoutPanels
            // stored.
            int panelWidth = panel.GetActualWidth();
            if (panel.GetAutoSizeMode() == StatusBarPanelAutoSize.None)
            {
                panelWidth = panel.GetWidth();
            }
            int borderOffset = GetBorderOffset(panel);
            // The panel is inset 1 px at top and bottom, and its border offset is cut from the
            // right to leave a gap. For example, a 100 px Sunken panel at x=0 gets a 98 px
            // rectangle, and the next panel starts at x=100.
            Rectangle rect = new Rectangle(xPos, rc.Top + 1, panelWidth - borderOffset, rc.Height - 2);
            // These bounds are what GetPanelAt hit-tests for tooltips, so they reflect the last
            // paint.
            panel.SetDisplayBounds(rect);
            if (panel.GetBorderStyle() == PanelBorderStyle.Raised)
            {
                // With the standard control color, Raised passes the light color then the dark one
                // and Sunken the reverse. With a custom BackColor, the BackColor overload is used
                // with true for Raised and false for Sunken.
                if (BackColor == SystemColors.Control)
                {
                    Color light = SystemColors.ControlLightLight;
                    Color dark = SystemColors.ControlDark;
                    BitmapUtility.Draw3DBorder(g, rect, light, dark);
                }
                else
                {
                    BitmapUtility.Draw3DBorder(g, rect, BackColor, true);
                }
            }
            else if (panel.GetBorderStyle() == PanelBorderStyle.Sunken)
            {
                if (BackColor == SystemColors.Control)
                {
                    Color light = SystemColors.ControlLightLight;
                    Color dark = SystemColors.ControlDark;
                    BitmapUtility.Draw3DBorder(g, rect, dark, light);
                }
                else
                {
                    BitmapUtility.Draw3DBorder(g, rect, BackColor, false);
                }
            }
            else if (panel.GetBorderStyle() == PanelBorderStyle.Flat)
            {
                BitmapUtility.DrawFlatBorder(g, rect);
            }
            else if (panel.GetBorderStyle() == PanelBorderStyle.Etched)
            {
                if (BackColor == SystemColors.Control)
                {
                    BitmapUtility.DrawEtchedBorder(g, rect);
                }
                else
                {
                    BitmapUtility.DrawEtchedBorder(g, rect, BackColor);
                }
            }
            else if (panel.GetBorderStyle() == PanelBorderStyle.Colored)
            {
                Color panelBorderColor = panel.GetBorderColor();
                // A Colored panel without its own border color uses the bar's BorderColor.
                // DrawRectangle is given width-1 and height-1 so the right and bottom edges stay
                // inside rect.
                if (panelBorderColor == Color.Empty)
                {
                    panelBorderColor = borderColor;
                }
                using (Pen p = new Pen(panelBorderColor))
                {
                    g.DrawRectangle(p, rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
                }
            }
            Color foreColor = panel.GetTextColor();
            // A panel without its own text color falls back to the bar's ForeColor.
            if (foreColor == Color.Empty)
            {
                foreColor = ForeColor;
            }
            ContentAlignment align = ContentAlignment.MiddleLeft;
            if (panel.GetAlignment() == HorizontalAlignment.Center)
            {
                align = ContentAlignment.MiddleCenter;
            }
            else if (panel.GetAlignment() == HorizontalAlignment.Right)
            {
                align = ContentAlignment.MiddleRight;
            }
            // Contents panels are always centered, whatever alignment the panel sets.
            if (panel.GetAutoSizeMode() == StatusBarPanelAutoSize.Contents)
            {
                align = ContentAlignment.MiddleCenter;
            }
            int horzBorderOffset = GetInnerOffset(panel);
            // Shrinks the rectangle on all sides by the inner offset: 1 px, or 2 for Etched. For
            // example, 98x20 Etched becomes 94x16.
            rect.Inflate(-horzBorderOffset, -horzBorderOffset);
            bool hasFill = panel.GetGradientStartColor() != Color.Empty && panel.GetGradientEndColor() != Color.Empty;
            // Only one fill applies, in this order: a visible hosted control, a stretched image, a
            // gradient when both colors are set, then a solid back color.
            if (panel.GetHostControl() != null && panel.GetHostControl().Visible)
            {
                int horzOffset = GetInnerOffset(panel);
                if (panel.GetAutoSizeMode() == StatusBarPanelAutoSize.Contents)
                {
                    // Reverses the width LayoutPanels built from the host control. For example, a
                    // host 80 wide with spacing 2 in a Sunken panel gives a layout width of
                    // 80+4+2+2=88, and 88-4-2-2=80 here.
                    panel.GetHostControl().Width = panel.GetActualWidth() - (panelSpacing * 2) - borderOffset - (horzOffset * 2);
                }
                else
                {
                    panel.GetHostControl().Width = rect.Width;
                }
                panel.GetHostControl().Height = rect.Height;
                // Height was just set to rect.Height, so this centering yields rect.Top.
                int iconTop = rect.Top + ((rect.Height - panel.GetHostControl().Height) / 2);
                panel.GetHostControl().Bounds = new Rectangle(rect.Left, iconTop, panel.GetHostControl().Bounds.Width, panel.GetHostControl().Bounds.Height);
            }
            else if (panel.GetImage() != null)
            {
                // The whole source image is stretched to the inner rectangle.
                g.DrawImage(panel.GetImage(), rect, 0, 0, panel.GetImage().Width, panel.GetImage().Height, GraphicsUnit.Pixel);
            }
            else if (hasFill)
            {
                using (LinearGradientBrush p = new LinearGradientBrush(rect, panel.GetGradientStartColor(), panel.GetGradientEndColor(), LinearGradientMode.Horizontal))
                {
                    g.FillRectangle(p, rect);
                }
            }
            else if (panel.GetBackColor() != Color.Empty)
            {
                using (Brush fillBrush = new SolidBrush(panel.GetBackColor()))
                {
                    g.FillRectangle(fillBrush, rect);
                }
            }
            // An icon is drawn only for an index from 0 up to Count-1 of a set image list; -1
            // means no icon.
            bool icon = (imageList != null && panel.GetImageIndex() != -1 && panel.GetImageIndex() < imageList.Count);
            bool useDefPaint = true;
            if (icon && panel.GetHostControl() == null)
            {
                Size sz = Size.Empty;
                int left = rect.Left + horizontalPadding;
                int offset = horizontalPadding + imageList.ImageSize.Width + 4;
                int top = rect.Top + ((rect.Height - imageList.ImageSize.Height) / 2);
                // For left-aligned or Contents panels, the icon sits horizontalPadding in from the
                // left and the text rectangle starts after it plus 4 px. For example, with padding
                // 2 and 16 px images the text starts at rect.Left+22 and is 22 px narrower.
                if (panel.GetAutoSizeMode() == StatusBarPanelAutoSize.Contents || align == ContentAlignment.MiddleLeft)
                {
                    imageList.DrawFrameAt(g, left, top, panel.GetImageIndex());
                    rect = new Rectangle(left + imageList.ImageSize.Width + 4, rect.Top, rect.Width - offset, rect.Height);
                }
                else if (align == ContentAlignment.MiddleCenter || align == ContentAlignment.MiddleRight)
                {
                    // For centered or right-aligned panels, the icon, a 4 px gap and the measured
                    // text form one block. For example, a 120 px rect, 16 px image and 60 px text
                    // give an 80 px block, centered at rect.Left+20. Right alignment ends the
                    // block horizontalPadding before rect.Right.
                    sz = GdiTextHelper.MeasureText(panel.GetText(), Font);
                    int combinedWidth = imageList.ImageSize.Width + 4 + sz.Width;
                    left = rect.Left + ((rect.Width - combinedWidth) / 2);
                    if (align == ContentAlignment.MiddleRight)
                    {
                        left = rect.Right - combinedWidth - horizontalPadding;
                    }
                    using (Region r = new Region(rect))
                    {
                        // Clips the icon to the panel so a block wider than the panel cannot draw
                        // over its neighbours; the previous clip is restored afterwards.
                        Region oldRegion = g.Clip;
                        g.Clip = r;
                        imageList.DrawFrameAt(g, left, top, panel.GetImageIndex());
                        g.Clip = oldRegion;
                    }
                    top = rect.Top + ((rect.Height - sz.Height) / 2);
                    Rectangle textRect = new Rectangle(left + imageList.ImageSize.Width + 4, top, sz.Width, rect.Height);
                    GdiTextHelper.DrawText(g, panel.GetText(), Font, textRect, foreColor, rect);
                    // Text was drawn with the icon, so the default label drawing below is skipped.
                    useDefPaint = false;
                }
            }
            if (panel.GetHostControl() == null)
            {
                if (useDefPaint)
                {
                    // The outer rectangle given to DrawLabel is the client area without the grip
                    // width.
                    Rectangle rcTemp = new Rectangle(rc.Left, rc.Top, rc.Width - gripBounds.Width, rc.Height);
                    GdiTextHelper.DrawLabel(g, rect, panel.GetText(), Font, foreColor, SystemColors.GrayText, base.Enabled, align, RightToLeft.No, horizontalPadding, rcTemp);
                }
            }
            // Advances by the full panel width, including the border offset that was cut from
            // rect.
            xPos += panelWidth;
        }

        /// <summary>
        /// Layout and painting both use these offsets, so measured and drawn widths agree: 1 px for
        /// Flat and Colored, 2 px for every other style.
        /// </summary>
        private int GetBorderOffset(StatusPanel panel)
        {
            int offset = 2;
            if (panel.GetBorderStyle() == PanelBorderStyle.Flat || panel.GetBorderStyle() == PanelBorderStyle.Colored)
            {
                offset = 1;
            }
            return offset;
        }

        /// <summary>
        /// The inner inset is 2 px for Etched and 1 px for every other style.
        /// </summary>
        private int GetInnerOffset(StatusPanel panel)
        {
            int offset = 1;
            if (panel.GetBorderStyle() == PanelBorderStyle.Etched)
            {
                offset = 2;
            }
            return offset;
        }

        private void UpdateHeight()
        {
            // Example: Font.Height 13, verticalPadding 4 and border width 1 give 13+8+2+2=25; a
            // non-empty list of 20 px images gives 20+8+2+2=32.
            int minHeight = Font.Height + (verticalPadding * 2);
            if (imageList != null && imageList.Count > 0)
            {
                minHeight = Math.Max(minHeight, imageList.ImageSize.Height + (verticalPadding * 2));
            }
            int borderOffset = GetBorderWidth();
            base.Height = minHeight + (borderOffset * 2) + 2;
        }

        private bool IsParentSizable()
        {
            Form parentForm = base.Parent as Form;
            // Any parent that is not a Form, or a Form with a fixed border, disables the grip.
            return parentForm != null && (parentForm.FormBorderStyle == FormBorderStyle.Sizable || parentForm.FormBorderStyle == FormBorderStyle.SizableToolWindow);
        }

        private void ReattachToParent()
        {
            Control parent = base.Parent;
            if (parent != null)
            {
                parent.Controls.Remove(this);
                parent.Controls.Add(this);
            }
        }

        /// <summary>
        /// Returns the first panel whose last painted bounds contain the point, or null when none
        /// do.
        /// </summary>
        private StatusPanel GetPanelAt(Point pt)
        {
            int count = panels.Count;
            for (int i = 0; i < count; i++)
            {
                StatusPanel panel = panels.GetPanel(i);
                if (panel.GetDisplayBounds().Contains(pt))
                {
                    return panel;
                }
            }
            return null;
        }

        private void OnShowToolTipTimer(object sender, EventArgs e)
        {
            // Fires once per start, since both timers are stopped. The tooltip is shown only if
            // the pointer is still over the panel the timer was started for, and the hide
            // countdown then begins.
            showTimer.Stop();
            hideTimer.Stop();
            if (toolTipPanel != null && toolTipPanel == hoverPanel)
            {
                toolTipVisible = true;
                Point pt = BitmapUtility.GetToolTipLocation(this, toolTipPanel.GetToolTipText());
                toolTip.SetToolTip(this, toolTipPanel.GetToolTipText());
                toolTip.Show(this, pt);
                hideTimer.Start();
            }
        }

        /// <summary>
        /// Stops both timers. When a tooltip was shown, it is hidden and hoverPanel is cleared, so
        /// staying over or returning to the same panel counts as a new entry.
        /// </summary>
        private void OnHideToolTipTimer(object sender, EventArgs e)
        {
            showTimer.Stop();
            hideTimer.Stop();
            if (toolTipVisible)
            {
                toolTipVisible = false;
                toolTip.Hide(this);
                hoverPanel = null;
            }
        }

        private void UpdateToolTip(MouseEventArgs e)
        {
            StatusPanel panel = GetPanelAt(new Point(e.X, e.Y));
            // True only when the pointer has moved onto a different panel that has non-empty
            // tooltip text; moving within the same panel keeps the current state.
            bool newPanelMouseMove = panel != null && panel != hoverPanel && panel.GetToolTipText() != null && panel.GetToolTipText() != String.Empty;
            if (toolTipVisible)
            {
                // A visible tooltip is hidden when the pointer leaves all panels or enters another
                // panel that has a tooltip.
                if (panel == null || newPanelMouseMove)
                {
                    showTimer.Stop();
                    toolTip.Hide(this);
                    toolTipVisible = false;
                }
            }
            if (newPanelMouseMove)
            {
                toolTipPanel = panel;
                showTimer.Start();
            }
            hoverPanel = panel;
        }

        /// <summary>
        /// Runs in two passes. The first sizes Contents panels, raises widths to their minimum,
        /// sums Contents and None widths, and counts Spring panels. The second shares the remaining
        /// width, minus the grip, equally among Spring panels. For example, client 400, fixed 150
        /// and grip 16 leave 234, or 117 for each of two Spring panels.
        /// </summary>
        internal void LayoutPanels()
        {
            Graphics g = Graphics.FromHwnd(Handle);
            int total = panels.Count;
            int clWidth = ClientRectangle.Width;
            int total2 = 0;
            int total3 = 0;
            int i;
            StatusPanel panel;
            for (i = 0; i < total; i++)
            {
                panel = panels.GetPanel(i);
                int borderOffset = GetBorderOffset(panel);
                int horzBorderOffset = GetInnerOffset(panel);
                if (panel.GetAutoSizeMode() == StatusBarPanelAutoSize.Contents && panel.GetHostControl() == null)
                {
                    Size sz = GdiTextHelper.MeasureText(panel.GetText(), Font);
                    // Example: 60 px of text, spacing 2, a Sunken border and an inner offset of 1
                    // give 60+4+2+2=68. An icon adds horizontalPadding plus the image width plus
                    // 4, so 68+2+16+4=90.
                    int contentWidth = sz.Width + (panelSpacing * 2) + borderOffset + (horzBorderOffset * 2);
                    bool hasIcon = imageList != null && panel.GetImageIndex() != -1 && panel.GetImageIndex() < imageList.Count;
                    if (hasIcon)
                    {
                        contentWidth += horizontalPadding + imageList.ImageSize.Width + 4;
                    }
                    panel.SetPanelIndex(contentWidth);
                }
                else if (panel.GetAutoSizeMode() == StatusBarPanelAutoSize.Contents && panel.GetHostControl() != null)
                {
                    panel.SetPanelIndex(panel.GetHostControl().Width + (panelSpacing * 2) + borderOffset + (horzBorderOffset * 2));
                }
                // Any panel whose stored width is below its minimum is raised to the minimum.
                if (panel.GetActualWidth() < panel.GetMinWidth())
                {
                    panel.SetPanelIndex(panel.GetMinWidth());
                }
                // Contents panels count with their stored width and None panels with their
                // configured width; Spring panels add nothing here and are only counted.
                if (panel.GetAutoSizeMode() == StatusBarPanelAutoSize.Contents)
                {
                    total2 += panel.GetActualWidth();
                }
                else if (panel.GetAutoSizeMode() == StatusBarPanelAutoSize.None)
                {
                    total2 += panel.GetWidth();
                }
                if (panel.GetAutoSizeMode() == StatusBarPanelAutoSize.Spring)
                {
                    total3 += 1;
                }
            }
            // springSpace stays -1 when no width is free or no Spring panel exists, and Spring
            // panels then fall back to their minimum width.
            int springSpace = -1;
            int gripWidth = 16;
            // The 16 px grip is not reserved when resizing is off or the bar is collapsed.
            if (!allowResize || collapsed)
            {
                gripWidth = 0;
            }
            int available = clWidth - total2 - gripWidth;
            if (available > 0 && total3 > 0)
            {
                springSpace = available / total3;
            }
            // Width left over from the integer division. For example, 235 shared by three Spring
            // panels gives 78 each and a remainder of 1.
            int remainder = available - (total3 * springSpace);
            if (total3 > 0)
            {
                for (i = 0; i < total; i++)
                {
                    panel = panels.GetPanel(i);
                    if (panel.GetAutoSizeMode() == StatusBarPanelAutoSize.Spring)
                    {
                        if (springSpace == -1)
                        {
                            panel.SetPanelIndex(panel.GetMinWidth());
                        }
                        else
                        {
                            if (springSpace > panel.GetMinWidth())
                            {
                                panel.SetPanelIndex(springSpace);
                            }
                            else
                            {
                                panel.SetPanelIndex(panel.GetMinWidth());
                            }
                        }
                        // The remainder goes only to a Spring panel that is last in the
                        // collection, so that panel reaches the right edge; otherwise the
                        // remainder is not used.
                        if (i == total - 1 && springSpace != -1)
                        {
                            if ((springSpace + remainder) > panel.GetMinWidth())
                            {
                                panel.SetPanelIndex(springSpace + remainder);
                            }
                            else
                            {
                                panel.SetPanelIndex(panel.GetMinWidth());
                            }
                        }
                    }
                }
            }
            g.Dispose();
        }
    }
}
