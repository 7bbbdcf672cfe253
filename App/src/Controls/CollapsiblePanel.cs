/*
 * Implements a panel that collapses to zero height or expands to a remembered height, working with
 * a CollapsibleBar that it subscribes to through the internal Bar property. SetBoundsCore and
 * OnSizeChanged guard height changes: while collapsed, requested heights are stored as
 * ExpandedHeight instead of applied, and while expanded, resizes update ExpandedHeight. Both
 * guards are switched off by the bar's design-time flag, which the animated transitions set. Most
 * appearance properties store a value and call RaisePropertyChanged, which raises PropertyChange
 * and repaints both panel and bar. Theme changes coming from the bar or from a window message
 * recolor the panel and, for themes without skins, its child controls, while OnPaint fills the
 * client area with the theme's skin image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
    /// <summary>
    /// Hidden from the toolbox, with PropertyChange as the default event a designer offers for
    /// handling.
    /// </summary>
    [ToolboxItem(false)]
    [DefaultEvent("PropertyChange")]
    public class CollapsiblePanel : Panel
    {
        /// <summary>
        /// Raised by RaisePropertyChanged with the StateProperty that changed, only after the new
        /// value is stored and only when it differs from the old one.
        /// </summary>
        public event ChangeHandler PropertyChange;
        /// <summary>
        /// The paired bar. Many members test it for null, but ApplyDockState, CollapseAnimated and
        /// ExpandAnimated dereference it directly, so they need a bar to be attached first.
        /// </summary>
        private CollapsibleBar bar;
        private Bitmap backgroundImage;
        private ImageStrip collapsedStyle;
        private ImageStrip expandedStyle;
        /// <summary>
        /// dockState and expanded are separate: dockState drives the panel's height, while expanded
        /// selects which theme colors and skin are used. They start as Expanded and false
        /// respectively.
        /// </summary>
        private DockState dockState = DockState.Expanded;
        private int restoreHeight = 0;
        private ArrowState layoutMode = ArrowState.A;
        private bool autoHide = false;
        /// <summary>
        /// Height restored when the panel is expanded, and the bound on the step count in both
        /// animation loops.
        /// </summary>
        private int expandedHeight = 100;
        /// <summary>
        /// Re-entrancy guard, set only while SetExpandedHeightInDesigner writes ExpandedHeight
        /// through its property descriptor.
        /// </summary>
        private bool settingHeight = false;
        private bool expanded = false;
        private int offsetX = -1;
        private int offsetY = -1;
        private bool animationEnabled = true;
        private bool collapsible = true;
        private bool hoverEffect = false;
        private BackgroundStyle side = BackgroundStyle.a;
        private Font captionFont = null;
        /// <summary>
        /// Color.Empty means "not set" for every color field below, and the matching
        /// ShouldSerialize methods treat it as the default.
        /// </summary>
        private Color titleBackColor = Color.Empty;
        private Color titleForeColor = Color.Empty;
        private Color buttonBackColor = Color.Empty;
        private Color buttonForeColor = Color.Empty;
        private Color borderColor = Color.Empty;
        private Color highlightColor = Color.Empty;
        private string caption = string.Empty;
        private Color transparentColor = Color.Empty;
        private int bodyPadding = 0;
        private int borderWidth = 0;
        public CollapsiblePanel()
        {
            this.InitializePanel();
        }
        private void InitializePanel()
        {
            // With UserPaint and AllPaintingInWmPaint, painting goes through OnPaint into a double
            // buffer, so the skin texture is composed off-screen on each repaint, including every
            // animation step.
            this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            // This default must match the value tested in ShouldSerializeBackColor and set in
            // ResetBackColor; otherwise the designer would serialize or reset to a different
            // color.
            this.BackColor = Color.FromArgb(214, 223, 247);
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // Runs after the base pass, so a theme skin is drawn over whatever the base painted.
            this.PaintBackgroundImage(pe.Graphics);
        }
        /// <summary>
        /// While BitmapUtility.IsValid reports false for this panel (in a designer), only the base
        /// procedure sees a message. The base handler runs first, so the
        /// theme refresh below sees the message already processed.
        /// </summary>
        protected override void WndProc(ref Message message)
        {
            if (!BitmapUtility.IsValid(this))
            {
                base.WndProc(ref message);
                return;
            }
            base.WndProc(ref message);
            int msg = message.Msg;
            // Message number 794 is treated as a theme change, but only once a bar is attached,
            // since the handler reads its display mode and theme.
            if (msg != 794 || this.bar == null)
            {
                return;
            }
            this.OnBarPropertyChanged(this.bar, BarEvent.ThemeChanged);
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.bar != null)
            {
                // Re-lays out the bar whenever visibility flips, so it reflects the panel's
                // current height.
                this.bar.RefreshLayout();
                this.bar.Invalidate();
            }
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Only a user or layout resize while expanded is remembered. Animation steps set the
            // bar's design-time flag and are skipped, so the shrinking or growing heights never
            // overwrite ExpandedHeight.
            if (this.dockState == DockState.Expanded && this.bar != null && !this.bar.ResizingValue() && !this.bar.DesignTimeValue())
            {
                if (this.ExpandedHeight != base.Height)
                {
                    // Copying the current height here is what lets a resize made while expanded
                    // become the height restored on the next expand.
                    this.ExpandedHeight = base.Height;
                }
                if (this.bar != null)
                {
                    this.bar.RefreshFullLayout();
                    this.bar.Invalidate();
                }
            }
        }
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // While collapsed, a nonzero height request is captured as the expanded height and the
            // whole bounds change is dropped, including location and width. Height 0, as set when
            // collapsing, passes through. So does any height while the bar's design-time flag is
            // set, as during CollapseAnimated.
            if ((specified & BoundsSpecified.Height) != 0 && this.dockState == DockState.Collapsed && height != 0 && (this.bar == null || !this.bar.DesignTimeValue()))
            {
                if (this.expandedHeight != height)
                {
                    // Writes the field directly, bypassing the ExpandedHeight setter and its
                    // designer update.
                    this.expandedHeight = height;
                }
                return;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }
        protected virtual void RaisePropertyChanged(StateProperty property)
        {
            // Notifications are suppressed in design mode while the bar's design-time flag is on,
            // for example during an animation in the designer. That also skips the repaint below.
            if (base.DesignMode && this.bar != null && this.bar.DesignTimeValue())
            {
                return;
            }
            if (this.PropertyChange != null)
            {
                this.PropertyChange(this, property);
            }
            // The panel and its bar are both invalidated because either may draw the changed
            // value.
            base.Invalidate();
            if (this.bar != null)
            {
                this.bar.Invalidate();
            }
        }
        public bool Expanded
        {
            get
            {
                return this.expanded;
            }
            set
            {
                // Changing this flag does not change the height (DockState does that); it only
                // switches the theme colors and skin chosen in OnBarPropertyChanged and
                // PaintBackgroundImage.
                if (this.expanded != value)
                {
                    this.expanded = value;
                    this.RaisePropertyChanged(StateProperty.Expanded);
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
                // Only DockStyle.None reaches the base. Any other value is ignored, which keeps
                // the panel's height under this class's own control.
                if (value == DockStyle.None)
                {
                    base.Dock = value;
                }
            }
        }
        public int ExpandedHeight
        {
            get
            {
                return this.expandedHeight;
            }
            set
            {
                // When the nested write from SetExpandedHeightInDesigner comes back in, the guard
                // makes it a no-op, and the outer call stores the value once it returns.
                if (!this.settingHeight)
                {
                    // In design mode, a changed value is also pushed through the designer's
                    // property descriptor before the field is updated.
                    if (this.expandedHeight != value && base.DesignMode)
                    {
                        this.SetExpandedHeightInDesigner(value);
                    }
                    this.expandedHeight = value;
                }
            }
        }
        public bool AutoHide
        {
            get
            {
                return this.autoHide;
            }
            set
            {
                if (this.autoHide != value)
                {
                    this.autoHide = value;
                    this.RaisePropertyChanged(StateProperty.AutoHide);
                }
            }
        }
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }
        /// <summary>
        /// Found by name by the designer's serializer, so BackColor is written only when it differs
        /// from the default set in InitializePanel.
        /// </summary>
        private bool ShouldSerializeBackColor()
        {
            return this.BackColor != Color.FromArgb(214, 223, 247);
        }
        private new void ResetBackColor()
        {
            this.BackColor = Color.FromArgb(214, 223, 247);
        }
        public DockState DockState
        {
            get
            {
                return this.dockState;
            }
            set
            {
                if (this.dockState != value)
                {
                    this.dockState = value;
                    // The field is updated before the height changes, so SetBoundsCore sees the
                    // new state. Collapsing to 0 passes its Collapsed check because height is 0,
                    // and expanding passes because the state is no longer Collapsed.
                    if (this.dockState == DockState.Collapsed)
                    {
                        base.Height = 0;
                    }
                    else
                    {
                        // While the bar is applying a theme, the height is left unchanged when
                        // switching to Expanded.
                        if (this.bar == null || !this.bar.ApplyingThemeValue())
                        {
                            base.Height = this.ExpandedHeight;
                        }
                    }
                    // Unlike ApplyDockState, this runs whether or not the panel is in design mode.
                    this.UpdateDesignerSize();
                    if (this.bar != null)
                    {
                        this.bar.RefreshLayout();
                    }
                    this.RaisePropertyChanged(StateProperty.DockState);
                }
            }
        }
        public string Caption
        {
            get
            {
                // An empty or null caption falls back to the control's Name, and that name is
                // stored into the field, so later Name changes are not picked up once a caption
                // has been read.
                if (this.caption == string.Empty || this.caption == null)
                {
                    this.caption = base.Name;
                }
                return this.caption;
            }
            set
            {
                if (this.caption != value)
                {
                    // Null is stored as an empty string, so the next read falls back to Name.
                    if (value == null)
                    {
                        value = string.Empty;
                    }
                    this.caption = value;
                    this.RaisePropertyChanged(StateProperty.Caption);
                }
            }
        }
        public Font CaptionFont
        {
            get
            {
                return this.captionFont;
            }
            set
            {
                if (this.captionFont != value)
                {
                    this.captionFont = value;
                    this.RaisePropertyChanged(StateProperty.CaptionFont);
                }
            }
        }
        public Color TitleBackColor
        {
            get
            {
                return this.titleBackColor;
            }
            set
            {
                if (this.titleBackColor != value)
                {
                    this.titleBackColor = value;
                    this.RaisePropertyChanged(StateProperty.TitleBackColor);
                }
            }
        }
        /// <summary>
        /// The ShouldSerialize and Reset pairs below follow the designer naming convention: a color
        /// is serialized only when not Empty, and resetting goes through the public setter so
        /// PropertyChange still fires.
        /// </summary>
        private bool ShouldSerializeTitleBackColor()
        {
            return this.titleBackColor != Color.Empty;
        }
        private void ResetTitleBackColor()
        {
            this.TitleBackColor = Color.Empty;
        }
        public Color TitleForeColor
        {
            get
            {
                return this.titleForeColor;
            }
            set
            {
                if (this.titleForeColor != value)
                {
                    this.titleForeColor = value;
                    this.RaisePropertyChanged(StateProperty.TitleForeColor);
                }
            }
        }
        private bool ShouldSerializeTitleForeColor()
        {
            return this.titleForeColor != Color.Empty;
        }
        private void ResetTitleForeColor()
        {
            this.TitleForeColor = Color.Empty;
        }
        public Color ButtonBackColor
        {
            get
            {
                return this.buttonBackColor;
            }
            set
            {
                if (this.buttonBackColor != value)
                {
                    this.buttonBackColor = value;
                    this.RaisePropertyChanged(StateProperty.ButtonBackColor);
                }
            }
        }
        private bool ShouldSerializeButtonBackColor()
        {
            return this.buttonBackColor != Color.Empty;
        }
        private void ResetButtonBackColor()
        {
            this.ButtonBackColor = Color.Empty;
        }
        public Color ButtonForeColor
        {
            get
            {
                return this.buttonForeColor;
            }
            set
            {
                if (this.buttonForeColor != value)
                {
                    this.buttonForeColor = value;
                    this.RaisePropertyChanged(StateProperty.ButtonForeColor);
                }
            }
        }
        private bool ShouldSerializeButtonForeColor()
        {
            return this.buttonForeColor != Color.Empty;
        }
        private void ResetButtonForeColor()
        {
            this.ButtonForeColor = Color.Empty;
        }
        public Color BorderColor
        {
            get
            {
                return this.borderColor;
            }
            set
            {
                if (this.borderColor != value)
                {
                    this.borderColor = value;
                    this.RaisePropertyChanged(StateProperty.BorderColor);
                }
            }
        }
        private bool ShouldSerializeBorderColor()
        {
            return this.borderColor != Color.Empty;
        }
        private void ResetBorderColor()
        {
            this.BorderColor = Color.Empty;
        }
        public Color HighlightColor
        {
            get
            {
                return this.highlightColor;
            }
            set
            {
                if (this.highlightColor != value)
                {
                    this.highlightColor = value;
                    this.RaisePropertyChanged(StateProperty.HighlightColor);
                }
            }
        }
        private bool ShouldSerializeHighlightColor()
        {
            return this.highlightColor != Color.Empty;
        }
        private void ResetHighlightColor()
        {
            this.HighlightColor = Color.Empty;
        }
        public ImageStrip CollapsedStyle
        {
            get
            {
                return this.collapsedStyle;
            }
            set
            {
                if (this.collapsedStyle != value)
                {
                    this.collapsedStyle = value;
                    this.RaisePropertyChanged(StateProperty.CollapsedStyle);
                }
            }
        }
        public ImageStrip ExpandedStyle
        {
            get
            {
                return this.expandedStyle;
            }
            set
            {
                if (this.expandedStyle != value)
                {
                    this.expandedStyle = value;
                    this.RaisePropertyChanged(StateProperty.ExpandedStyle);
                }
            }
        }
        /// <summary>
        /// Starts at -1 and, like OffsetY, is only stored and reported to listeners by this class.
        /// </summary>
        public int OffsetX
        {
            get
            {
                return this.offsetX;
            }
            set
            {
                if (this.offsetX != value)
                {
                    this.offsetX = value;
                    this.RaisePropertyChanged(StateProperty.OffsetX);
                }
            }
        }
        public int OffsetY
        {
            get
            {
                return this.offsetY;
            }
            set
            {
                if (this.offsetY != value)
                {
                    this.offsetY = value;
                    this.RaisePropertyChanged(StateProperty.OffsetY);
                }
            }
        }
        public BackgroundStyle Side
        {
            get
            {
                return this.side;
            }
            set
            {
                if (this.side != value)
                {
                    this.side = value;
                    this.RaisePropertyChanged(StateProperty.Side);
                }
            }
        }
        public bool AnimationEnabled
        {
            get
            {
                return this.animationEnabled;
            }
            set
            {
                if (this.animationEnabled != value)
                {
                    this.animationEnabled = value;
                    this.RaisePropertyChanged(StateProperty.AnimationEnabled);
                }
            }
        }
        public bool Collapsible
        {
            get
            {
                return this.collapsible;
            }
            set
            {
                if (this.collapsible != value)
                {
                    this.collapsible = value;
                    this.RaisePropertyChanged(StateProperty.Collapsible);
                }
            }
        }
        public bool HoverEffect
        {
            get
            {
                return this.hoverEffect;
            }
            set
            {
                if (this.hoverEffect != value)
                {
                    this.hoverEffect = value;
                    this.RaisePropertyChanged(StateProperty.HoverEffect);
                }
            }
        }
        /// <summary>
        /// Hides Control.BackgroundImage and keeps the bitmap in its own field instead of passing
        /// it to the base property.
        /// </summary>
        public new Bitmap BackgroundImage
        {
            get
            {
                return this.backgroundImage;
            }
            set
            {
                if (this.backgroundImage != value)
                {
                    this.backgroundImage = value;
                    if (this.transparentColor != Color.Empty && this.backgroundImage != null)
                    {
                        // Bitmap.MakeTransparent modifies the assigned bitmap itself, so the
                        // caller's image instance is altered.
                        this.backgroundImage.MakeTransparent(this.transparentColor);
                    }
                    this.RaisePropertyChanged(StateProperty.BackgroundImage);
                }
            }
        }
        public Color TransparentColor
        {
            get
            {
                return this.transparentColor;
            }
            set
            {
                if (this.transparentColor != value)
                {
                    this.transparentColor = value;
                    // A later change of color is applied to the same bitmap on top of the earlier
                    // change. Setting Empty does not undo transparency already applied.
                    if (this.transparentColor != Color.Empty && this.backgroundImage != null)
                    {
                        this.backgroundImage.MakeTransparent(this.transparentColor);
                    }
                    this.RaisePropertyChanged(StateProperty.TransparentColor);
                }
            }
        }
        private bool ShouldSerializeTransparentColor()
        {
            return this.transparentColor != Color.Empty;
        }
        private void ResetTransparentColor()
        {
            this.TransparentColor = Color.Empty;
        }
        public int BodyPadding
        {
            get
            {
                return this.bodyPadding;
            }
            set
            {
                if (this.bodyPadding != value)
                {
                    this.bodyPadding = value;
                    this.RaisePropertyChanged(StateProperty.BodyPadding);
                }
            }
        }
        public int BorderWidth
        {
            get
            {
                return this.borderWidth;
            }
            set
            {
                if (this.borderWidth != value)
                {
                    this.borderWidth = value;
                    this.RaisePropertyChanged(StateProperty.BorderWidth);
                }
            }
        }
        internal CollapsibleBar Bar
        {
            get
            {
                return this.bar;
            }
            set
            {
                // Handlers are detached from the previous bar only when null is assigned; any
                // non-null bar then gets both handlers attached.
                if (value == null && this.bar != null)
                {
                    this.bar.CollapsibleBarPropertyChange -= new BarHandler(this.OnBarPropertyChanged);
                    this.bar.ContentsChanged -= new EventHandler(this.OnBarContentsChanged);
                }
                this.bar = value;
                if (this.bar != null)
                {
                    this.bar.CollapsibleBarPropertyChange += new BarHandler(this.OnBarPropertyChanged);
                    this.bar.ContentsChanged += new EventHandler(this.OnBarContentsChanged);
                }
            }
        }
        internal int RestoreHeight
        {
            get
            {
                return this.restoreHeight;
            }
            set
            {
                this.restoreHeight = value;
            }
        }
        internal ArrowState LayoutMode
        {
            get
            {
                return this.layoutMode;
            }
            set
            {
                this.layoutMode = value;
            }
        }
        private void PaintBackgroundImage(Graphics g)
        {
            // Nothing is drawn at zero width or height, which covers the collapsed state where the
            // height is 0.
            if (base.ClientRectangle.Width == 0 || base.ClientRectangle.Height == 0)
            {
                return;
            }
            // A bar outside Themed mode disables skin painting. With no bar at all, the theme
            // check below fails too, so nothing is drawn.
            if (this.bar != null && this.bar.DisplayModeValue() != ArrowStyle.Themed)
            {
                return;
            }
            if (this.bar != null && this.bar.ThemeValue() != null)
            {
                Theme theme = this.bar.ThemeValue();
                // The default wrap mirrors alternate tiles. Only a skin whose layout is
                // ThemeAssets.Tile gets plain repetition.
                WrapMode wrapMode = WrapMode.TileFlipXY;
                ThemeSkin skin = null;
                // The skin follows the expanded flag, not dockState. If the matching skin is null,
                // nothing is drawn rather than falling back to the other skin.
                if (this.expanded && theme.GetExpandedSkin() != null)
                {
                    skin = theme.GetExpandedSkin();
                }
                else if (!this.expanded && theme.GetCollapsedSkin() != null)
                {
                    skin = theme.GetCollapsedSkin();
                }
                if (skin != null && skin.GetImage() != null)
                {
                    Bitmap image = skin.GetImage();
                    if (skin.GetImageLayout() == ThemeAssets.Tile)
                    {
                        wrapMode = WrapMode.Tile;
                    }
                    // The brush is disposed after each fill, while the skin keeps its bitmap.
                    using (TextureBrush brush = new TextureBrush(image, wrapMode))
                    {
                        g.FillRectangle(brush, base.ClientRectangle);
                    }
                }
            }
        }
        private void CollapseAnimated()
        {
            // The design-time flag makes SetBoundsCore let the shrinking heights through even
            // though dockState is already Collapsed, and it keeps OnSizeChanged from recording
            // them as ExpandedHeight.
            this.bar.SetDesignTime(true);
            // The height drops by 10 pixels per step. With ExpandedHeight 35 the steps are 25, 15,
            // 5, then -5 clamped to 0, and the loop breaks. With a count of 1 or less the loop
            // never runs.
            int count = this.ExpandedHeight;
            for (int i = 1; i < count; i++)
            {
                int num = count - i * 10;
                if (num > 0)
                {
                    base.Height = num;
                }
                else
                {
                    base.Height = 0;
                }
                this.bar.RefreshLayout();
                this.bar.Invalidate();
                // DoEvents pumps messages so each intermediate height is painted. The sleep then
                // blocks the calling thread for the bar's animation speed in milliseconds before
                // the next step.
                Application.DoEvents();
                Thread.Sleep(this.bar.AnimationSpeedValue());
                if (base.Height == 0)
                {
                    break;
                }
            }
            // Forces the final height and clears the flag even if the loop ended early on its
            // bound.
            base.Height = 0;
            this.bar.SetDesignTime(false);
        }
        private void ExpandAnimated()
        {
            this.bar.SetDesignTime(true);
            // The height grows by 10 per step, clamped to the count. With ExpandedHeight 35 the
            // steps are 10, 20, 30, then 40 clamped to 35, and the loop breaks.
            int count = this.ExpandedHeight;
            for (int i = 1; i < count; i++)
            {
                int num = i * 10;
                if (num < count)
                {
                    base.Height = num;
                }
                else
                {
                    base.Height = count;
                }
                this.bar.RefreshLayout();
                this.bar.Invalidate();
                Application.DoEvents();
                Thread.Sleep(this.bar.AnimationSpeedValue());
                if (base.Height == count)
                {
                    break;
                }
            }
            base.Height = count;
            this.bar.SetDesignTime(false);
        }
        /// <summary>
        /// Carries out the current dockState, animated when the bar asks for it. Unlike the
        /// DockState setter, it dereferences bar unconditionally.
        /// </summary>
        internal void ApplyDockState()
        {
            switch (this.dockState)
            {
                case DockState.Collapsed:
                    if (this.bar.AnimateValue())
                    {
                        this.CollapseAnimated();
                    }
                    // Set again after any animation so the end height is exact whether or not
                    // animation ran.
                    base.Height = 0;
                    break;
                case DockState.Expanded:
                    if (this.bar.AnimateValue())
                    {
                        this.ExpandAnimated();
                    }
                    base.Height = this.ExpandedHeight;
                    break;
            }
            // The designer's Size is refreshed only in design mode here.
            if (base.DesignMode)
            {
                this.UpdateDesignerSize();
            }
            this.bar.RefreshLayout();
            this.bar.Invalidate();
        }
        private void UpdateDesignerSize()
        {
            // Writing Size through its property descriptor, rather than assigning the property,
            // sends the change through the designer's component-change path when one is present.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this);
            PropertyDescriptor propertyDescriptor = properties.Find("Size", false);
            propertyDescriptor.SetValue(this, base.Size);
        }
        private void SetExpandedHeightInDesigner(int newHeight)
        {
            // The flag makes the descriptor's call back into the ExpandedHeight setter do nothing.
            // The outer setter then stores the value after this returns.
            this.settingHeight = true;
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this);
            PropertyDescriptor propertyDescriptor = properties.Find("ExpandedHeight", false);
            propertyDescriptor.SetValue(this, newHeight);
            this.settingHeight = false;
        }
        private void OnBarPropertyChanged(CollapsibleBar bar, BarEvent property)
        {
            // Only theme changes are handled; every other bar event is ignored here.
            if (property == BarEvent.ThemeChanged)
            {
                if (bar.DisplayModeValue() == ArrowStyle.Themed)
                {
                    if (bar.ThemeValue() == null)
                    {
                        // A missing theme is loaded on demand before the colors are read.
                        bar.EnsureThemeLoaded();
                    }
                    if (bar.ThemeValue() != null)
                    {
                        if (this.expanded)
                        {
                            this.BackColor = bar.ThemeValue().GetExpandedBackColor();
                            this.ForeColor = bar.ThemeValue().GetExpandedForeColor();
                        }
                        else
                        {
                            this.BackColor = bar.ThemeValue().GetCollapsedBackColor();
                            this.ForeColor = bar.ThemeValue().GetCollapsedForeColor();
                        }
                    }
                    else
                    {
                        // If no theme could be loaded, the panel falls back to system window
                        // colors.
                        this.BackColor = SystemColors.Window;
                        this.ForeColor = SystemColors.ControlText;
                    }
                }
                // Children are recolored only when the theme has neither skin, whatever the
                // display mode, since a skin would paint over the panel background anyway.
                if (bar.ThemeValue() != null && bar.ThemeValue().GetExpandedSkin() == null && bar.ThemeValue().GetCollapsedSkin() == null)
                {
                    this.ApplyColorsToChildren(this.BackColor, this.ForeColor);
                }
            }
        }
        private void ApplyColorsToChildren(Color backColor, Color foreColor)
        {
            for (int i = 0; i < base.Controls.Count; i++)
            {
                // Exceptions from a single child are swallowed, so one child rejecting a color
                // does not stop the rest from being recolored.
                try
                {
                    base.Controls[i].BackColor = backColor;
                    base.Controls[i].ForeColor = foreColor;
                }
                catch (Exception)
                {
                }
            }
        }
        private void OnBarContentsChanged(object sender, EventArgs e)
        {
            // A change in the bar's contents is handled exactly like a theme change, so newly
            // added children pick up the current colors.
            this.OnBarPropertyChanged(this.bar, BarEvent.ThemeChanged);
        }
    }
}
