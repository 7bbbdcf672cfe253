/*
 * Implements a WinForms pager that shows "Page N of M" between first, previous, next and last
 * arrow buttons, and raises PageChange when the current page moves. Page changes arrive either
 * through SetCurrentPage or through mouse clicks on the four hit rectangles; both paths call
 * UpdatePageButtons, which rewrites Text and the four ArrowState fields before subscribers are
 * told. Mouse moves, presses and leaves update the same state fields and then invalidate, so
 * painting reads them. Each Set method compares against the stored value first and notifies only
 * on a real change. Control height only ever grows to fit the font or icon plus padding and
 * border.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
    [DefaultEvent("PageChange")]
    [ToolboxItem(true)]
    public partial class PagerControl : BorderedControl, ISupportInitialize
    {
        #region Events
        /// <summary>
        /// Raised only when currentPage actually changes, from SetCurrentPage or a button click;
        /// SetPageCount alone never raises it.
        /// </summary>
        private EventHandler pageChange;
        /// <summary>
        /// Invoked by RaisePropertyChanged with the PagerProperty value naming which appearance
        /// setting changed.
        /// </summary>
        private PropertyChangedHandler2 pagerPropertyChanged;

        public void AddPageChanged(EventHandler value)
        {
            pageChange += value;
        }

        public void RemovePageChanged(EventHandler value)
        {
            pageChange -= value;
        }

        public void AddPropertyChanged(PropertyChangedHandler2 value)
        {
            pagerPropertyChanged += value;
        }

        public void RemovePropertyChanged(PropertyChangedHandler2 value)
        {
            pagerPropertyChanged -= value;
        }
        #endregion

        #region Members
        /// <summary>
        /// Hit rectangles tested by CheckMouseMove and CheckButtonClick: hcLeft is the first-page
        /// button, hcTop previous, hcBottom next and hcRight last.
        /// </summary>
        private Rectangle hcLeft;
        private Rectangle hcTop;
        private Rectangle hcRight;
        private Rectangle hcBottom;

        /// <summary>
        /// Custom images replace the built-in arrows only when both are non-null and non-empty; see
        /// AreButtonsUsable.
        /// </summary>
        private ImageStrip customFirstIcon;
        private ImageStrip customPreviousIcon;
        private ImageStrip firstPageIcon;
        private ImageStrip previousPageIcon;

        /// <summary>
        /// Shared by every instance and loaded once in the static constructor; per-instance
        /// recoloured copies live in the ImageStrip fields.
        /// </summary>
        private static Bitmap firstPageBitmap;
        private static Bitmap previousPageBitmap;

        /// <summary>
        /// Disabled is sticky: ResetAllStates and CheckMouseMove leave it alone, and only
        /// UpdatePageButtons sets or clears it.
        /// </summary>
        private ArrowState firstPageState = ArrowState.Normal;
        private ArrowState previousPageState = ArrowState.Normal;
        private ArrowState nextPageState = ArrowState.Normal;
        private ArrowState lastPageState = ArrowState.Normal;

        private ThemePart navigationStyle = ThemePart.Default;
        /// <summary>
        /// Set by UpdateControlHeight from whichever icon set is in use.
        /// </summary>
        private int iconWidth = 0;
        private int iconHeight = 0;
        /// <summary>
        /// Both start at 1, which passes the range check in EndInit.
        /// </summary>
        private int pageCount = 1;
        private int currentPage = 1;
        private int buttonPadding = 4;
        private int glyphSpacing = 4;
        private Color activeTextColor = SystemColors.ControlText;
        private Color disabledTextColor = SystemColors.GrayText;
        private Color highlightColor = Color.Empty;
        private Color pressedColor = Color.Empty;
        private Color arrowColor = Color.Black;
        private Color hoverColor = Color.Navy;
        private Color shadowColor = Color.DarkGray;
        private Color labelColor = SystemColors.ControlText;
        private Color buttonFaceColor = SystemColors.Control;

        /// <summary>
        /// Set after the first UpdateControlHeight so that OnPaint stops recomputing the height on
        /// every repaint.
        /// </summary>
        private bool forceResize = false;
        #endregion

        #region Initialization
        /// <summary>
        /// Loads the two arrow bitmaps from the embedded resource set and makes the magenta key
        /// colour transparent, once for the whole type.
        /// </summary>
        static PagerControl()
        {
            Assembly assMe = Assembly.GetExecutingAssembly();
            ResourceManager rm = new ResourceManager("SharpLibrary.Resources.Pager", assMe);
            firstPageBitmap = (Bitmap)rm.GetObject("FirstPage");
            firstPageBitmap.MakeTransparent(Color.FromArgb(255, 0, 255));
            previousPageBitmap = (Bitmap)rm.GetObject("PreviousPage");
            previousPageBitmap.MakeTransparent(Color.FromArgb(255, 0, 255));
        }

        /// <summary>
        /// Double buffering with all painting done in OnPaint avoids flicker, and ResizeRedraw
        /// repaints on every resize; each default icon is an ImageStrip with a 16 by 17 frame.
        /// </summary>
        public PagerControl()
        {
            base.SetStyle(ControlStyles.DoubleBuffer
              | ControlStyles.UserPaint
              | ControlStyles.AllPaintingInWmPaint
              | ControlStyles.ResizeRedraw, true);

            firstPageIcon = new ImageStrip();
            firstPageIcon.Image = firstPageBitmap;
            firstPageIcon.Size = new Size(16, 17);
            previousPageIcon = new ImageStrip();
            previousPageIcon.Image = previousPageBitmap;
            previousPageIcon.Size = new Size(16, 17);
        }
        #endregion

        #region Required Control Overrides
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Skips the height update while either dimension is zero.
            if (this.Width != 0 && this.Height != 0)
            {
                this.UpdateControlHeight();
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                // Height is refreshed on becoming visible because the font or icons may have
                // changed while hidden.
                this.UpdateControlHeight();
            }
        }

        /// <summary>
        /// Virtual so subclasses can react; the null check keeps it harmless with no subscribers.
        /// </summary>
        protected virtual void OnPageChange()
        {
            if (pageChange != null)
            {
                pageChange(this, EventArgs.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // The Height Has Already been sized the first time around.
            if (!this.forceResize)
            {
                // After this first call forceResize is true, so later paints skip straight to
                // drawing.
                this.UpdateControlHeight();
            }

            this.DrawPager(pe.Graphics);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point pt = new Point(e.X, e.Y);
            // Clearing every enabled button first means only the button under the pointer stays
            // Hot; one that the pointer has left goes back to Normal.
            this.ResetAllStates();
            this.CheckMouseMove(pt, ArrowState.Hot);

            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            this.ResetAllStates();
            this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            Point pt = new Point(e.X, e.Y);

            // Pressed is applied before the click is handled, so if the click moves to the first
            // or last page, UpdatePageButtons then overrides it with Disabled.
            this.CheckMouseMove(pt, ArrowState.Pressed);
            // CheckButtonClick does not invalidate, so the Invalidate below is what repaints the
            // new page text and states.
            this.CheckButtonClick(pt);

            this.Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            Point pt = new Point(e.X, e.Y);

            // Sets the button under the pointer back to Hot without a reset, so a button pressed
            // elsewhere keeps Pressed until the next mouse move.
            this.CheckMouseMove(pt, ArrowState.Hot);
            this.Invalidate();
        }
        #endregion

        #region Paint stuff
        /// <summary>
        /// Invalidates even when nobody is subscribed, so every appearance change repaints.
        /// </summary>
        protected virtual void RaisePropertyChanged(PagerProperty property)
        {
            if (pagerPropertyChanged != null)
            {
                pagerPropertyChanged(this, property);
            }
            this.Invalidate();
        }

        /// <summary>
        /// Feeds base.Text through UpdatePageButtons; with currentPage 2 and pageCount 5 it yields
        /// "Page 2 of 5".
        /// </summary>
        protected virtual string GetPageText()
        {
            string tmpText = "Page " + currentPage.ToString() + " of " + pageCount.ToString();
            return tmpText;
        }
        #endregion

        #region Properties
        public ThemePart GetNavigationStyle()
        {
            return navigationStyle;
        }

        /// <summary>
        /// The bounds are bounced first and the height is then recomputed, since a new style may
        /// need a different minimum height.
        /// </summary>
        public void SetNavigationStyle(ThemePart value)
        {
            if (navigationStyle != value)
            {
                navigationStyle = value;
                this.ForceUpdateHeight();
                this.UpdateControlHeight();
                this.RaisePropertyChanged(PagerProperty.NavigationStyle);
            }
        }

        public Color GetShadowColor()
        {
            return shadowColor;
        }

        public void SetShadowColor(Color value)
        {
            if (shadowColor != value)
            {
                shadowColor = value;
                this.RaisePropertyChanged(PagerProperty.ShadowColor);
            }
        }

        /// <summary>
        /// True only when the colour differs from the field's initial value; the same pattern holds
        /// for every ShouldSerialize/Reset pair below.
        /// </summary>
        private bool ShouldSerializeShadowColor()
        {
            return shadowColor != Color.DarkGray;
        }

        private void ResetShadowColor()
        {
            // Goes through the setter so that a reset also raises the property-change notification
            // and repaints.
            this.SetShadowColor(Color.DarkGray);
        }

        public Color GetHoverColor()
        {
            return hoverColor;
        }

        public void SetHoverColor(Color value)
        {
            if (hoverColor != value)
            {
                hoverColor = value;
                this.RaisePropertyChanged(PagerProperty.HoverColor);
            }
        }

        private bool ShouldSerializeHoverColor()
        {
            return hoverColor != Color.Navy;
        }

        private void ResetHoverColor()
        {
            this.SetHoverColor(Color.Navy);
        }

        public Color GetArrowColor()
        {
            return arrowColor;
        }

        public void SetArrowColor(Color value)
        {
            if (arrowColor != value)
            {
                arrowColor = value;
                // Rebuilds the default arrow strips in the new colour before subscribers hear of
                // the change.
                this.ChangeIconColor();
                this.RaisePropertyChanged(PagerProperty.ArrowColor);
            }
        }

        private bool ShouldSerializeArrowColor()
        {
            return arrowColor != Color.Black;
        }

        private void ResetArrowColor()
        {
            this.SetArrowColor(Color.Black);
        }

        public Color GetButtonFaceColor()
        {
            return buttonFaceColor;
        }

        public void SetButtonFaceColor(Color value)
        {
            if (buttonFaceColor != value)
            {
                buttonFaceColor = value;
                this.RaisePropertyChanged(PagerProperty.ButtonFaceColor);
            }
        }

        private bool ShouldSerializeButtonFaceColor()
        {
            return buttonFaceColor != SystemColors.Control;
        }

        private void ResetButtonFaceColor()
        {
            this.SetButtonFaceColor(SystemColors.Control);
        }

        public Color GetLabelColor()
        {
            return labelColor;
        }

        public void SetLabelColor(Color value)
        {
            if (labelColor != value)
            {
                labelColor = value;
                this.RaisePropertyChanged(PagerProperty.LabelColor);
            }
        }

        private bool ShouldSerializeLabelColor()
        {
            return labelColor != SystemColors.ControlText;
        }

        private void ResetLabelColor()
        {
            this.SetLabelColor(SystemColors.ControlText);
        }

        /// <summary>
        /// Used when no explicit size is given; UpdateControlHeight may still raise the height.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(208, 25);
            }
        }

        public Color GetHighlightColor()
        {
            return highlightColor;
        }

        public void SetHighlightColor(Color value)
        {
            if (highlightColor != value)
            {
                highlightColor = value;
                this.RaisePropertyChanged(PagerProperty.HighlightColor);
            }
        }

        /// <summary>
        /// Color.Empty is the default here, so an unset highlight colour is not serialized.
        /// </summary>
        private bool ShouldSerializeHighlightColor()
        {
            return highlightColor != Color.Empty;
        }

        private void ResetHighlightColor()
        {
            this.SetHighlightColor(Color.Empty);
        }

        public Color GetPressedColor()
        {
            return pressedColor;
        }

        public void SetPressedColor(Color value)
        {
            if (pressedColor != value)
            {
                pressedColor = value;
                this.RaisePropertyChanged(PagerProperty.PressedColor);
            }
        }

        private bool ShouldSerializePressedColor()
        {
            return pressedColor != Color.Empty;
        }

        private void ResetPressedColor()
        {
            this.SetPressedColor(Color.Empty);
        }

        public Color GetActiveTextColor()
        {
            return activeTextColor;
        }

        public void SetActiveTextColor(Color value)
        {
            if (activeTextColor != value)
            {
                activeTextColor = value;
                this.RaisePropertyChanged(PagerProperty.ActiveTextColor);
            }
        }

        private bool ShouldSerializeActiveTextColor()
        {
            return activeTextColor != SystemColors.ControlText;
        }

        private void ResetActiveTextColor()
        {
            this.SetActiveTextColor(SystemColors.ControlText);
        }

        public Color GetDisabledTextColor()
        {
            return disabledTextColor;
        }

        public void SetDisabledTextColor(Color value)
        {
            if (disabledTextColor != value)
            {
                disabledTextColor = value;
                this.RaisePropertyChanged(PagerProperty.DisabledTextColor);
            }
        }

        private bool ShouldSerializeDisabledTextColor()
        {
            return disabledTextColor != SystemColors.GrayText;
        }

        private void ResetDisabledTextColor()
        {
            this.SetDisabledTextColor(SystemColors.GrayText);
        }

        public override AppearanceSettings GetBorderStyle()
        {
            return base.GetBorderStyle();
        }

        /// <summary>
        /// Compares against the base value so that an unchanged style does nothing.
        /// </summary>
        public override void SetBorderStyle(AppearanceSettings value)
        {
            if (base.GetBorderStyle() != value)
            {
                base.SetBorderStyle(value);
                this.ApplyBorderStyle(value);
                this.RaisePropertyChanged(PagerProperty.BorderStyle);
            }
        }

        public ImageStrip GetCustomFirstImage()
        {
            return customFirstIcon;
        }

        public void SetCustomFirstImage(ImageStrip value)
        {
            // Reference comparison: assigning the same ImageStrip instance again is ignored even
            // if its contents changed.
            if (!object.ReferenceEquals(customFirstIcon, value))
            {
                customFirstIcon = value;
                // Height is refit because the custom first image may be taller than the built-in
                // one.
                this.UpdateControlHeight();
                this.RaisePropertyChanged(PagerProperty.CustomFirstImage);
            }
        }

        public ImageStrip GetCustomPreviousImage()
        {
            return customPreviousIcon;
        }

        public void SetCustomPreviousImage(ImageStrip value)
        {
            if (!object.ReferenceEquals(customPreviousIcon, value))
            {
                customPreviousIcon = value;
                this.UpdateControlHeight();
                this.RaisePropertyChanged(PagerProperty.CustomPreviousImage);
            }
        }

        public int GetButtonPadding()
        {
            return buttonPadding;
        }

        public void SetButtonPadding(int value)
        {
            if (buttonPadding != value)
            {
                buttonPadding = value;
                this.RaisePropertyChanged(PagerProperty.ButtonPadding);
            }
        }

        public int GetGlyphSpacing()
        {
            return glyphSpacing;
        }

        public void SetGlyphSpacing(int value)
        {
            if (glyphSpacing != value)
            {
                glyphSpacing = value;
                this.RaisePropertyChanged(PagerProperty.GlyphSpacing);
            }
        }

        public int GetCurrentPage()
        {
            return currentPage;
        }

        /// <summary>
        /// No range check here; out-of-range values are only rejected by EndInit.
        /// </summary>
        public void SetCurrentPage(int value)
        {
            if (currentPage != value)
            {
                currentPage = value;
                // Refreshes Text and the enabled states before repainting and before raising
                // PageChange, so handlers see them consistent.
                this.UpdatePageButtons();
                this.Invalidate();
                this.OnPageChange();
            }
        }

        public int GetPageCount()
        {
            return pageCount;
        }

        /// <summary>
        /// Recomputes the next and last states; for example, reducing pageCount to equal
        /// currentPage disables them.
        /// </summary>
        public void SetPageCount(int value)
        {
            if (pageCount != value)
            {
                pageCount = value;
                this.UpdatePageButtons();
                this.Invalidate();
            }
        }
        #endregion

        #region Private functions
        /// <summary>
        /// The minimum is the larger of font height and icon height, each plus padding on both
        /// sides, plus the border on both sides. With Font.Height 13, padding 4, the built-in
        /// 17-pixel icon and border 1: max(21, 25) + 2 = 27. The result never shrinks an already
        /// taller control.
        /// </summary>
        private void UpdateControlHeight()
        {
            int minHeight = this.Font.Height + this.buttonPadding * 2;
            if (this.AreButtonsUsable())
            {
                // Only the custom first image sets the height and icon size; the previous image
                // just has to exist and be non-empty.
                minHeight = Math.Max(minHeight, customFirstIcon.Size.Height + this.buttonPadding * 2);
                iconWidth = customFirstIcon.Size.Width;
                iconHeight = customFirstIcon.Size.Height;
            }
            else
            {
                minHeight = Math.Max(minHeight, firstPageIcon.Size.Height + this.buttonPadding * 2);
                iconWidth = firstPageIcon.Size.Width;
                iconHeight = firstPageIcon.Size.Height;
            }

            base.Height = Math.Max(base.Height, minHeight + (base.GetBorderWidth() * 2));
            forceResize = true;
        }

        /// <summary>
        /// Both custom strips must be present and hold at least one frame, or the built-in arrows
        /// are used.
        /// </summary>
        private bool AreButtonsUsable()
        {
            return customFirstIcon != null && customPreviousIcon != null &&
                   customFirstIcon.Count != 0 && customPreviousIcon.Count != 0;
        }

        /// <summary>
        /// Rectangles are tested in the order first, previous, last, next, and the first hit wins;
        /// a disabled button under the pointer keeps Disabled.
        /// </summary>
        private void CheckMouseMove(Point pt, ArrowState state)
        {
            if (this.hcLeft.Contains(pt) && firstPageState != ArrowState.Disabled)
            {
                firstPageState = state;
                return;
            }
            if (this.hcTop.Contains(pt) && previousPageState != ArrowState.Disabled)
            {
                previousPageState = state;
                return;
            }
            if (this.hcRight.Contains(pt) && lastPageState != ArrowState.Disabled)
            {
                lastPageState = state;
                return;
            }
            if (this.hcBottom.Contains(pt) && nextPageState != ArrowState.Disabled)
            {
                nextPageState = state;
            }
        }

        private void ResetAllStates()
        {
            if (firstPageState != ArrowState.Disabled)
            {
                firstPageState = ArrowState.Normal;
            }
            if (previousPageState != ArrowState.Disabled)
            {
                previousPageState = ArrowState.Normal;
            }
            if (lastPageState != ArrowState.Disabled)
            {
                lastPageState = ArrowState.Normal;
            }
            if (nextPageState != ArrowState.Disabled)
            {
                nextPageState = ArrowState.Normal;
            }
        }

        /// <summary>
        /// Clears any Disabled flag back to Normal and then disables again from the page numbers,
        /// so Hot and Pressed survive. With currentPage 1 and pageCount 1 all four buttons end up
        /// disabled; with 3 of 5 all four are enabled.
        /// </summary>
        private void UpdatePageButtons()
        {
            base.Text = this.GetPageText();
            if (firstPageState == ArrowState.Disabled)
            {
                firstPageState = ArrowState.Normal;
            }

            if (previousPageState == ArrowState.Disabled)
            {
                previousPageState = ArrowState.Normal;
            }

            if (nextPageState == ArrowState.Disabled)
            {
                nextPageState = ArrowState.Normal;
            }

            if (lastPageState == ArrowState.Disabled)
            {
                lastPageState = ArrowState.Normal;
            }

            if (currentPage == 1)
            {
                firstPageState = ArrowState.Disabled;
                previousPageState = ArrowState.Disabled;
            }

            // A pageCount of 0 also disables moving forward, though EndInit would reject that
            // value.
            if (pageCount == 0 || currentPage == pageCount)
            {
                nextPageState = ArrowState.Disabled;
                lastPageState = ArrowState.Disabled;
            }
        }

        /// <summary>
        /// Only the page bounds guard each move; the button's Disabled state is not consulted. With
        /// currentPage 3 of 5, first gives 1, previous 2, next 4 and last 5.
        /// </summary>
        private void CheckButtonClick(Point pt)
        {
            // These write the currentPage field directly, bypassing SetCurrentPage, so the button
            // states and Text are updated here before PageChange is raised.
            if (this.hcLeft.Contains(pt))
            {
                if (this.currentPage != 1)
                {
                    this.currentPage = 1;
                    this.UpdatePageButtons();
                    this.OnPageChange();
                }
            }
            else if (this.hcTop.Contains(pt))
            {
                if (this.currentPage - 1 >= 1)
                {
                    this.currentPage = this.currentPage - 1;
                    this.UpdatePageButtons();
                    this.OnPageChange();
                }
            }
            else if (this.hcBottom.Contains(pt))
            {
                if (this.currentPage + 1 <= this.pageCount)
                {
                    this.currentPage = this.currentPage + 1;
                    this.UpdatePageButtons();
                    this.OnPageChange();
                }
            }
            else if (this.hcRight.Contains(pt))
            {
                if (this.currentPage != this.pageCount)
                {
                    this.currentPage = this.pageCount;
                    this.UpdatePageButtons();
                    this.OnPageChange();
                }
            }
        }

        /// <summary>
        /// Disposes each existing strip and builds a new one from the shared static bitmap with
        /// black pixels replaced by arrowColor, keeping the 16 by 17 frame size.
        /// </summary>
        private void ChangeIconColor()
        {
            if (this.firstPageIcon != null)
            {
                firstPageIcon.Dispose();
            }
            firstPageIcon = new ImageStrip();
            firstPageIcon.Image = BitmapUtility.ReplaceColor(firstPageBitmap, Color.Black, this.arrowColor);
            firstPageIcon.Size = new Size(16, 17);

            if (this.previousPageIcon != null)
            {
                previousPageIcon.Dispose();
            }
            previousPageIcon = new ImageStrip();
            previousPageIcon.Image = BitmapUtility.ReplaceColor(previousPageBitmap, Color.Black, this.arrowColor);
            previousPageIcon.Size = new Size(16, 17);
        }

        private void ForceUpdateHeight()
        {
            // Passing the height as the width and the width as the height is what forces the
            // bounds to change; the original bounds are then restored, and UpdateControlHeight is
            // called straight afterwards.
            Rectangle bounds = base.Bounds;
            base.Bounds = new Rectangle(bounds.Left, bounds.Top, bounds.Height, bounds.Width);
            base.Bounds = bounds;
        }
        #endregion

        #region ISupportInitialize
        /// <summary>
        /// Nothing is deferred during initialization; validation happens in EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
            // Throw exception if the page values are out of range
            if (this.currentPage > this.pageCount || this.currentPage < 1 || this.pageCount < 1)
            {
                // For example, currentPage 6 with pageCount 5, or pageCount 0, ends initialization
                // with this exception.
                throw new IndexOutOfRangeException("CurrentPage or PageCount is out of range.");
            }
        }
        #endregion
    }
}
