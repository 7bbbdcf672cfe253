/*
 * A borderless, topmost popup form hosts one content control below a drop-down box and reports
 * back to that owning box. The content's click, double-click, mouse-up and Escape key events, and
 * the form losing activation, each end in the owner's CloseDropDown; which click closes it depends
 * on the owner's ButtonStyle. A resize drag ends in OnMouseUp, which applies the new size to the
 * form and writes it back to the owner. Size changes and the first time the form becomes visible
 * lay out the content inside a one-pixel border, less a bottom strip when the owner has a resize
 * grip.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Imaging;

namespace App.Controls
{
    internal partial class DropDownForm : Form
    {
        private const int minWidth = 20;
        private const int minHeight = 16;
        private const int resizeWidthHeight = 16;
        private const int gripMargin = 2;
        private const int resizeWidth = 14;
        private const int gripSize = 14;
        private const int minResizeSize = 40;

        // Private variables
        private DropDownBox parent;
        private Control contentControl;
        private Rectangle closeBounds;
        private Rectangle resizeBounds;
        private Rectangle resizeInvalidBounds;
        private Image backgroundImage;
        private Image closeImage;
        private Point resizeStart = Point.Empty;
        private ArrowState drawState = ArrowState.Normal;
        private bool resizeSource = false;
        private int resizeStartX = -1;
        private int resizeStartY = -1;
        private int width = -1;
        private int height = -1;
        
        private bool resizeInflated = false;
        private IntPtr resizeBrush = IntPtr.Zero;
        
        public DropDownForm(DropDownBox parent)
        {
            // All painting happens in OnPaint on a double buffer, and ResizeRedraw repaints the
            // whole form after every size change.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);

            this.parent = parent;
            this.FormBorderStyle = FormBorderStyle.None;
            // Manual placement lets the owner set Location before showing the popup.
            this.StartPosition = FormStartPosition.Manual;
            this.TopMost = true;
            this.ShowInTaskbar = false;
            this.BackColor = SystemColors.Window;
            // Losing activation, for example by clicking elsewhere, is what closes the popup.
            this.Deactivate += new EventHandler(this.OnDeactivate);

            this.closeImage = ResourceLoader.GetImage(base.GetType(), "SharpLibrary.Resources.AdvancedComboBox", "CloseImage");
        }

        /// <summary>
        /// The native brush handle is released here, and also on a theme change, whenever it is
        /// non-zero.
        /// </summary>
        ~DropDownForm()
        {
            this.Deactivate -= new EventHandler(this.OnDeactivate);

            if (this.resizeBrush != IntPtr.Zero)
            {
                global::I.SettingsHelper.DeleteObject(this.resizeBrush);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Custom drawing runs after the base paint, so it draws over the background.
            this.PaintDropDown(e.Graphics);
        }

        protected override Size DefaultSize
        {
            get
            {
                // This size applies only until the owner sets the drop-down size.
                return new Size(150, 150);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // While a resize drag is active the hover state is kept, so leaving the form mid-drag
            // does not reset it.
            if (!this.resizeSource)
            {
                this.drawState = ArrowState.Normal;
                base.Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == MouseButtons.Left && this.resizeSource)
            {
                // These are the pointer's offsets from where the drag started. For example, with
                // width 200, a start X of 190 and a release at 250, num is 60 and the non-default
                // branch sets Width to 260.
                int num = e.X - this.resizeStartX;
                int num2 = e.Y - this.resizeStartY;
                
                // In default alignment the size comes from the tracked rectangle rather than from
                // the offsets. The window is flushed and the frame is drawn over that rectangle
                // before the size is applied.
                if (this.parent.ResizeAlignment() == Alignment.Default)
                {
                    global::j.GdiNative.UpdateWindow(base.Handle);
                    BitmapUtility.DrawReversibleFrames(new Rectangle[] { this.resizeInvalidBounds }, this.parent.GlyphColor());

                    // Each axis is checked on its own, and only sizes above 40 pixels are applied.
                    // For example, a height of 100 dragged up by 70 gives 30, so Height is kept
                    // while Width may still change.
                    if (this.resizeInvalidBounds.Width > minResizeSize)
                    {
                        base.Width = this.resizeInvalidBounds.Width;
                    }
                    if (this.resizeInvalidBounds.Height > minResizeSize)
                    {
                        base.Height = this.resizeInvalidBounds.Height;
                    }
                }
                else
                {
                    if (this.width + num > minResizeSize)
                    {
                        base.Width = this.width + num;
                    }
                    if (this.height + num2 > minResizeSize)
                    {
                        base.Height = this.height + num2;
                    }
                }
                
                // The final size is stored on the owner so the next opening uses it.
                this.parent.SetItemWidthOverride(base.Width);
                this.parent.SetDropDownHeight(base.Height);
                
                // In the designer the size is also written to the owner's DropDownWidth and
                // DropDownHeight properties.
                if (this.parent.IsDesignMode)
                {
                    this.parent.SetPropertyValue("DropDownWidth", base.Width);
                    this.parent.SetPropertyValue("DropDownHeight", base.Height);
                }

                // Resetting to -1 and clearing resizeSource ends the drag, which OnMouseLeave
                // relies on.
                this.resizeStartX = -1;
                this.resizeStartY = -1;
                this.width = -1;
                this.height = -1;
                this.resizeInvalidBounds = Rectangle.Empty;
                this.resizeSource = false;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.UpdateContentBounds();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // This layout runs only on the first time the form becomes visible, because
            // resizeInflated is never cleared afterwards.
            if (base.Visible && !this.resizeInflated)
            {
                this.resizeInflated = true;
                this.UpdateContentBounds();
            }
        }

        protected override void WndProc(ref Message message)
        {
            // Until the handle is valid, every message goes straight to the base handler without
            // any special handling.
            if (!BitmapUtility.IsHandleValid(this))
            {
                base.WndProc(ref message);
                return;
            }

            switch (message.Msg)
            {
                case 2: // WM_DESTROY
                    // Returning here means the base handler never receives this message.
                    return;

                case 6: // WM_ACTIVATE
                    // Activation while hidden, with the owner's suppressHide set, hands focus back
                    // to the owner. It clears the flag so this happens once, and the message is
                    // not passed on.
                    if (!base.Visible && this.parent != null && this.parent.suppressHide)
                    {
                        this.parent.Focus();
                        this.parent.suppressHide = false;
                        return;
                    }
                    break;
            }

            base.WndProc(ref message);

            switch (message.Msg)
            {
                case 0x31a: // WM_THEMECHANGED
                    // The brush is removed after the base has handled the theme change, and zeroed
                    // so the finalizer does not delete it again.
                    if (this.resizeBrush != IntPtr.Zero)
                    {
                        global::I.SettingsHelper.DeleteObject(this.resizeBrush);
                        this.resizeBrush = IntPtr.Zero;
                    }
                    break;
            }
        }

        /// <summary>
        /// When this image is set, DrawResizeButton draws it in place of the close image.
        /// </summary>
        public Image ButtonImage
        {
            get
            {
                return this.backgroundImage;
            }
            set
            {
                this.backgroundImage = value;
            }
        }

        public Control Content
        {
            get
            {
                return this.contentControl;
            }
            set
            {
                // Assigning a new control first detaches the current one through the null branch,
                // so only one content control is hosted and its handlers are never attached twice.
                if (value != null)
                {
                    if (this.contentControl != null)
                    {
                        this.Content = null;
                    }
                    this.contentControl = value;
                    base.Controls.Add(this.contentControl);
                    this.contentControl.Click += new EventHandler(this.OnContentClick);
                    this.contentControl.DoubleClick += new EventHandler(this.OnContentDoubleClick);
                    this.contentControl.KeyUp += new KeyEventHandler(this.OnContentKeyUp);
                    this.contentControl.MouseUp += new MouseEventHandler(this.OnContentMouseUp);
                }
                else if (this.contentControl != null)
                {
                    base.Controls.Remove(this.contentControl);
                    this.contentControl.Click -= new EventHandler(this.OnContentClick);
                    this.contentControl.DoubleClick -= new EventHandler(this.OnContentDoubleClick);
                    this.contentControl.KeyUp -= new KeyEventHandler(this.OnContentKeyUp);
                    this.contentControl.MouseUp -= new MouseEventHandler(this.OnContentMouseUp);
                    this.contentControl = value;
                }
            }
        }

        private void OnDeactivate(object sender, EventArgs e)
        {
            Point position = Control.MousePosition;

            // In the designer, a deactivation with the cursor over the owner's button does not
            // close the popup. Everywhere else, deactivation closes it.
            bool clientRect = false;
            if (this.parent != null && this.parent.IsDesignMode)
            {
                clientRect = this.parent.IsOverButton(this.parent.PointToClient(position));
            }
            if (this.parent != null)
            {
                if (!this.parent.IsDesignMode || !clientRect)
                {
                    this.parent.CloseDropDown(Point.Empty);
                }
            }
        }

        private void DrawResizeButton(Graphics g, ArrowState drawState)
        {
            Color fillColor = this.parent.BorderColor;
            Color borderColor = this.parent.BorderColor;

            // The normal look is a border-coloured fill and outline, while the Enabled state
            // switches to the button fill with a highlight outline.
            if (this.drawState == ArrowState.Enabled)
            {
                fillColor = this.parent.ButtonFillColor;
                borderColor = this.parent.HighlightFillColor;
            }
            using (SolidBrush brush = new SolidBrush(fillColor))
            {
                g.FillRectangle(brush, this.resizeBounds);
            }
            using (Pen pen = new Pen(borderColor))
            {
                // One pixel is taken off the width and height because DrawRectangle draws one
                // pixel past the given size.
                g.DrawRectangle(pen, this.resizeBounds.Left, this.resizeBounds.Top, this.resizeBounds.Width - 1, this.resizeBounds.Height - 1);
            }
            if (this.backgroundImage == null)
            {
                // With the default text colour the close image is scaled into the bounds.
                // Otherwise a copy has one colour made transparent and black redrawn in the glyph
                // colour at the top-left corner, and the copy is disposed afterwards.
                if (this.parent.GlyphColor() == SystemColors.ControlText)
                {
                    g.DrawImage(this.closeImage, this.resizeBounds);
                }
                else
                {
                    Bitmap bitmap = new Bitmap(this.closeImage);
                    bitmap.MakeTransparent(Color.FromArgb(0, 0, 211));
                    BitmapUtility.DrawRecolored(g, Color.Black, this.parent.GlyphColor(), this.resizeBounds.Left, this.resizeBounds.Top, bitmap);
                    bitmap.Dispose();
                }
            }
            else if (this.backgroundImage != null)
            {
                g.DrawImage(this.backgroundImage, this.resizeBounds);
            }
        }

        private void UpdateContentBounds()
        {
            Rectangle bounds = base.ClientRectangle;
            // Insetting by one pixel on each side leaves room for the border. For example, a
            // 200x150 client area gives (1,1,198,148).
            bounds.Inflate(-1, -1);
            if (this.contentControl != null)
            {
                if (this.parent.HasResizeGrip())
                {
                    // With a resize grip, 20 pixels are kept free at the bottom, so the example
                    // above leaves content of 198x128.
                    this.contentControl.Bounds = new Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height - 20);
                    return;
                }
                this.contentControl.Bounds = new Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
            }
        }

        private void OnContentClick(object sender, EventArgs e)
        {
            // Closing on a single click applies only in the Simple style. The cursor position is
            // converted to this form's client coordinates before it is passed on.
            if (this.parent.ButtonStyle == BorderKind.Simple)
            {
                Point position = Control.MousePosition;
                position = base.PointToClient(position);
                this.parent.CloseDropDown(position);
            }
        }

        private void OnContentDoubleClick(object sender, EventArgs e)
        {
            // Closing on a double click applies only in the DoubleClick style.
            if (this.parent.ButtonStyle == BorderKind.DoubleClick)
            {
                Point position = Control.MousePosition;
                position = base.PointToClient(position);
                this.parent.CloseDropDown(position);
            }
        }

        private void OnContentKeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes the popup in every button style.
            if (e.KeyCode == Keys.Escape && this.parent != null)
            {
                this.parent.CloseDropDown(Point.Empty);
            }
        }

        private void OnContentMouseUp(object sender, MouseEventArgs e)
        {
            // Unlike the click handlers, this point is relative to the content control rather than
            // to this form.
            Point point = new Point(e.X, e.Y);
            if (this.parent.ButtonStyle == BorderKind.LeftClick && e.Button == MouseButtons.Left)
            {
                this.parent.CloseDropDown(point);
            }
            else if (this.parent.ButtonStyle == BorderKind.RightClick && e.Button == MouseButtons.Right)
            {
                this.parent.CloseDropDown(point);
            }
        }

        internal void EnsureHandle()
        {
            // This lets the owner create the native window without showing the form.
            this.CreateHandle();
        }
    }
}
