// NavigationHost: the Outlook-style navigation pane that owns NavigationStacks. The selected
// stack fills the upper part under its header; below a splitter each stack has a large button
// that selects it, and the stacks whose buttons don't fit are small buttons in the bottom strip.
// Dragging the splitter shows more or fewer large buttons; the strip's chevron menu does the same
// with the texts of NavigationPaneLabels.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>
    /// A user-painted control whose geometry is computed from ClientSize on every call (nothing is
    /// cached), so each paint, hit test and layout agrees with the current size and the current
    /// VisibleButtons.
    /// </summary>
    [ToolboxItem(true)]
    public class NavigationHost : Control
    {
        /// <summary>
        /// Pixel sizes of the fixed regions: the header above the stack, the splitter, one large
        /// button, the bottom strip, one small button in the strip, and the chevron at the strip's
        /// right end.
        /// </summary>
        private const int HeaderHeight = 24;
        private const int SplitterSize = 7;
        private const int ButtonHeight = 32;
        private const int StripHeight = 28;
        private const int SmallButtonWidth = 26;
        private const int ChevronWidth = 18;

        private readonly NavigationStackCollection stacks;
        private readonly NavigationPaneLabels labels = new NavigationPaneLabels();
        /// <summary>
        /// -1 means no stack is selected; every selected-stack lookup then yields null.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Kept alongside the index so that Detach can find where the shown stack moved to after
        /// the collection has already dropped an item.
        /// </summary>
        private NavigationStack selectedStack;
        /// <summary>
        /// int.MaxValue means no limit: the VisibleButtons getter clamps it to the stack count, so
        /// every stack gets a large button until the property is set.
        /// </summary>
        private int visibleButtons = int.MaxValue;
        private int hotButton = -1;
        /// <summary>
        /// While true, CanLayout returns false.
        /// </summary>
        private bool updating;
        /// <summary>
        /// While true, OnLayout does not place the selected stack.
        /// </summary>
        private bool inLayout;
        private bool isResizing;
        private bool autoCollapse;
        private bool expandLocked;
        private bool keepExpanded;
        private bool scrollStacks;
        private bool resizeable = true;
        private bool expanded = true;
        /// <summary>
        /// -1 until something sets it; the host itself only stores and returns the value.
        /// </summary>
        private int expandedCount = -1;

        public event EventHandler SelectedIndexChanged;
        public event EventHandler VisibleButtonsChanged;

        public NavigationHost()
        {
            this.stacks = new NavigationStackCollection(this);
            // ResizeRedraw matters because every region's bounds depend on the client size; all
            // drawing happens in OnPaint on a double buffer.
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            this.BackColor = SystemColors.Window;
        }

        protected override Size DefaultSize
        {
            get { return new Size(200, 360); }
        }

        /// <summary>The stacks (groups) of the pane, one button each.</summary>
        public NavigationStackCollection Stacks
        {
            get { return this.stacks; }
        }

        /// <summary>The stacks under the name the panes use.</summary>
        public NavigationStackCollection Groups
        {
            get { return this.stacks; }
        }

        /// <summary>Texts of the chevron menu.</summary>
        public NavigationPaneLabels Labels
        {
            get { return this.labels; }
        }

        /// <summary>Index of the stack shown; -1 when there is none.</summary>
        public int SelectedIndex
        {
            get { return this.selectedIndex; }
            set
            {
                // Out-of-range values and the current index are ignored without an exception, so
                // setting the same index raises no event and redoes no layout.
                if (value < -1 || value >= this.stacks.Count || value == this.selectedIndex) return;
                this.selectedIndex = value;
                this.selectedStack = value == -1 ? null : this.stacks.GetItem(value);
                // Only the selected stack stays visible; with -1 every stack is hidden.
                for (int i = 0; i < this.stacks.Count; i++)
                    this.stacks.GetItem(i).Visible = i == value;
                this.PerformStackLayout();
                // The stack shown lays its panes out for its bounds now (it may not have had a
                // window while it was hidden, and Mono sends no WM_SHOWWINDOW).
                if (this.selectedStack != null) this.selectedStack.RecalculateLayout(false);
                this.Invalidate();
                // Raised last, after the stack has been placed and laid out, so handlers see the
                // new layout.
                if (this.SelectedIndexChanged != null) this.SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        public NavigationStack SelectedStack
        {
            // Reads the collection at the stored index rather than the cached field.
            get { return this.selectedIndex == -1 ? null : this.stacks.GetItem(this.selectedIndex); }
        }

        /// <summary>How many stacks have a large button; the others sit in the bottom strip.</summary>
        public int VisibleButtons
        {
            // Example: field 2 with 5 stacks gives 2; field int.MaxValue with 5 stacks gives 5.
            get { return Math.Min(this.visibleButtons, this.stacks.Count); }
            set
            {
                // The clamped count is what gets stored, so stacks added later land in the strip
                // rather than getting large buttons.
                int count = Math.Max(0, Math.Min(value, this.stacks.Count));
                // Compared with the clamped getter, so asking for more buttons than there are
                // stacks changes nothing once all are shown.
                if (count == this.VisibleButtons) return;
                this.visibleButtons = count;
                this.PerformStackLayout();
                this.Invalidate();
                if (this.VisibleButtonsChanged != null) this.VisibleButtonsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Whether the panes of a stack can be resized by dragging their bars.</summary>
        [DefaultValue(true)]
        public bool Resizeable { get { return this.resizeable; } set { this.resizeable = value; } }

        /// <summary>Whether the pane is shown at full size.</summary>
        [DefaultValue(true)]
        public bool Expanded { get { return this.expanded; } set { if (this.expanded != value) { this.expanded = value; this.PerformStackLayout(); this.Invalidate(); } } }

        /// <summary>
        /// Internal alias of Expanded.
        /// </summary>
        internal bool ExpandState { get { return this.Expanded; } }

        /// <summary>Whether a stack expands a collapsed pane when its last pane has room for it.</summary>
        [DefaultValue(false)]
        public bool AutoCollapse { get { return this.autoCollapse; } set { this.autoCollapse = value; } }

        /// <summary>Whether a stack that overflows scrolls rather than shrinking its panes.</summary>
        [DefaultValue(false)]
        public bool ScrollStacks { get { return this.scrollStacks; } set { this.scrollStacks = value; } }

        /// <summary>Whether an overflowing stack keeps its panes expanded.</summary>
        [DefaultValue(false)]
        public bool KeepExpanded { get { return this.keepExpanded; } set { this.keepExpanded = value; } }

        /// <summary>Whether collapsed panes stay collapsed.</summary>
        [DefaultValue(false)]
        public bool ExpandLocked { get { return this.expandLocked; } set { this.expandLocked = value; } }

        /// <summary>Panes the host keeps expanded; -1 while it doesn't count.</summary>
        [Browsable(false)]
        public int ExpandedCount { get { return this.expandedCount; } set { this.expandedCount = value; } }

        [Browsable(false)]
        public bool Updating { get { return this.updating; } set { this.updating = value; } }

        [Browsable(false)]
        public bool InLayout { get { return this.inLayout; } set { this.inLayout = value; } }

        /// <summary>True while the splitter is dragged.</summary>
        [Browsable(false)]
        public bool IsResizing { get { return this.isResizing; } }

        /// <summary>Whether the stacks may lay themselves out now (the host has its window and is
        /// not being updated).</summary>
        public bool CanLayout()
        {
            // Both conditions must hold: the window exists and no Updating pass is running.
            return this.IsHandleCreated && !this.updating;
        }

        /// <summary>Lays out again after a stack's header was switched on or off.</summary>
        public void UpdateHeaders()
        {
            this.PerformStackLayout();
            this.Invalidate();
        }

        /// <summary>Height of a pane's title bar in the selected stack.</summary>
        public int GetHeaderHeight()
        {
            NavigationStack stack = this.SelectedStack;
            // Uses the first pane's title height as that of every pane; 19 is returned when there
            // is no selected stack or it has no panes.
            if (stack != null && stack.Panels.Count > 0) return stack.Panels.GetItem(0).TitleHeight;
            return 19;
        }

        public ItemList GetExpandedPanels() { return this.GetPanels(true); }

        public ItemList GetCollapsedPanels() { return this.GetPanels(false); }

        /// <summary>
        /// Collects the selected stack's panes whose Expanded flag matches, in pane order; the list
        /// is empty when no stack is selected.
        /// </summary>
        private ItemList GetPanels(bool expanded)
        {
            ItemList list = new ItemList();
            NavigationStack stack = this.SelectedStack;
            if (stack != null)
                for (int i = 0; i < stack.Panels.Count; i++)
                    if (stack.Panels.GetItem(i).Expanded == expanded) list.Add(stack.Panels.GetItem(i));
            return list;
        }

        /// <summary>Index of a pane in its stack.</summary>
        public int PageIndex(NavigationPane pane)
        {
            // A pane's own stack is preferred; the selected stack is searched only when the pane
            // has none, and -1 comes back when there is neither.
            NavigationStack stack = pane.PaneGroup ?? this.SelectedStack;
            return stack == null ? -1 : stack.Panels.IndexOf(pane);
        }

        /// <summary>The pane at an index of the selected stack.</summary>
        public NavigationPane PageGet(int index)
        {
            NavigationStack stack = this.SelectedStack;
            // Returns null rather than throwing for a missing stack or an index outside the panes.
            if (stack == null || index < 0 || index >= stack.Panels.Count) return null;
            return stack.Panels.GetItem(index);
        }

        /// <summary>Places the selected stack between the header and the splitter.</summary>
        public void PerformStackLayout()
        {
            NavigationStack stack = this.SelectedStack;
            if (stack == null) return;
            Rectangle area = this.StackBounds;
            // The assignment is skipped when the bounds already match.
            if (stack.Bounds != area) stack.Bounds = area;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // The base runs first; placement of the stack follows.
            base.OnLayout(levent);
            // While a stack lays itself out it places itself through PerformStackLayout.
            if (!this.inLayout) this.PerformStackLayout();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Once the window exists the stack gets its bounds and lays out its panes, since
            // layout before this point is skipped by CanLayout.
            this.PerformStackLayout();
            NavigationStack stack = this.SelectedStack;
            if (stack != null) stack.RecalculateLayout(false);
        }

        internal void Attach(NavigationStack stack)
        {
            // A stack joins hidden; only the SelectedIndex setter makes a stack visible.
            stack.HostCore = this;
            stack.Visible = false;
            this.Controls.Add(stack);
            // The first stack added becomes the selected one; the collection already contains it
            // here, so IndexOf finds it and the setter's range check passes.
            if (this.selectedIndex == -1) this.SelectedIndex = this.stacks.IndexOf(stack);
            this.PerformStackLayout();
            this.Invalidate();
        }

        internal void Detach(NavigationStack stack)
        {
            // Runs after the collection has removed the stack, so the indexes already reflect the
            // removal.
            int old = this.selectedIndex;
            this.Controls.Remove(stack);
            stack.HostCore = null;
            // The stack that was shown stays shown; when it was the one removed, its neighbour is.
            int keep = this.selectedStack == null ? -1 : this.stacks.IndexOf(this.selectedStack);
            // Example: three stacks with index 2 selected and removed leaves two, so keep =
            // Math.Min(2, 1) = 1; with index 1 removed, the stack that followed it now sits at 1
            // and is shown.
            if (keep == -1) keep = Math.Min(old, this.stacks.Count - 1);
            // Cleared first so the setter does not return early on an unchanged index and
            // reapplies visibility, layout and the event.
            this.selectedIndex = -1;
            this.selectedStack = null;
            this.SelectedIndex = keep;
            this.Invalidate();
        }

        // ---- geometry -------------------------------------------------------------------------

        private int HeaderSize
        {
            // Zero when nothing is selected or the selected stack hides its header, so the stack
            // then starts at the top edge.
            get { NavigationStack s = this.SelectedStack; return s != null && s.ShowHeader ? HeaderHeight : 0; }
        }

        private int ButtonsTop
        {
            // Example: height 360 with three large buttons gives 360 - 28 - 96 = 236.
            get { return this.ClientSize.Height - StripHeight - this.VisibleButtons * ButtonHeight; }
        }

        public Rectangle SplitterBounds
        {
            // The splitter sits directly above the large buttons, so with the numbers above it
            // spans 229 to 236.
            get { return new Rectangle(0, this.ButtonsTop - SplitterSize, this.ClientSize.Width, SplitterSize); }
        }

        public Rectangle StackBounds
        {
            get
            {
                int top = this.HeaderSize;
                // The stack fills from the header to the splitter: 229 - 24 = 205 high with a
                // header; Math.Max keeps the height at zero when the control is too small.
                return new Rectangle(0, top, this.ClientSize.Width, Math.Max(0, this.SplitterBounds.Top - top));
            }
        }

        /// <summary>Bounds of a stack's button: large above the strip, small in it.</summary>
        public Rectangle GetButtonBounds(int index)
        {
            int visible = this.VisibleButtons;
            if (index < visible)
                return new Rectangle(0, this.ButtonsTop + index * ButtonHeight, this.ClientSize.Width, ButtonHeight);
            int top = this.ClientSize.Height - StripHeight;
            // Small buttons are right-aligned against the chevron in index order. Example: width
            // 200, five stacks, three large: index 3 starts at 200 - 18 - 2 * 26 = 130 and index 4
            // at 156, ending at 182 where the chevron begins.
            return new Rectangle(this.ClientSize.Width - ChevronWidth - (this.stacks.Count - index) * SmallButtonWidth, top, SmallButtonWidth, StripHeight);
        }

        private Rectangle ChevronBounds
        {
            get { return new Rectangle(this.ClientSize.Width - ChevronWidth, this.ClientSize.Height - StripHeight, ChevronWidth, StripHeight); }
        }

        private int ButtonAt(Point p)
        {
            // Button rectangles do not overlap, so the first match is the only one; -1 means the
            // point lies outside every button.
            for (int i = 0; i < this.stacks.Count; i++)
                if (this.GetButtonBounds(i).Contains(p)) return i;
            return -1;
        }

        // ---- mouse ----------------------------------------------------------------------------

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            // The splitter is tested before the buttons, so a press on it always starts a drag.
            if (this.SplitterBounds.Contains(e.Location))
            {
                this.isResizing = true;
                // Capturing the mouse keeps move and up messages coming while the pointer leaves
                // the control.
                this.Capture = true;
                return;
            }
            if (this.ChevronBounds.Contains(e.Location))
            {
                this.ShowChevronMenu();
                return;
            }
            int button = this.ButtonAt(e.Location);
            if (button != -1) this.SelectedIndex = button;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.isResizing)
            {
                // The splitter follows the pointer in steps of one button: above the strip there is
                // room for (strip top - pointer) / button height large buttons.
                int room = this.ClientSize.Height - StripHeight - e.Y - SplitterSize / 2;
                // Rounds to the nearest whole button. Example: height 360 and pointer at y 200
                // give room 360 - 28 - 200 - 3 = 129, and (129 + 16) / 32 = 4 buttons; the setter
                // clamps the result to the stack count.
                this.VisibleButtons = (room + ButtonHeight / 2) / ButtonHeight;
                return;
            }
            this.Cursor = this.SplitterBounds.Contains(e.Location) ? Cursors.SizeNS : Cursors.Default;
            int hot = this.ButtonAt(e.Location);
            // Repaints only when the hot button changes, not on every move.
            if (hot != this.hotButton)
            {
                this.hotButton = hot;
                this.Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (this.isResizing)
            {
                this.isResizing = false;
                this.Capture = false;
                NavigationStack stack = this.SelectedStack;
                // During the drag the setter already re-places the stack; here its panes are laid
                // out once more for the final size.
                if (stack != null) stack.RecalculateLayout(false);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.hotButton != -1)
            {
                this.hotButton = -1;
                this.Invalidate();
            }
        }

        private void ShowChevronMenu()
        {
            ContextMenu menu = new ContextMenu();
            // The handlers add or remove one large button through the clamping setter; the Enabled
            // flags below grey out whichever step is impossible.
            MenuItem more = new MenuItem(this.labels.ShowMoreLabel, (s, e) => this.VisibleButtons = this.VisibleButtons + 1);
            more.Enabled = this.VisibleButtons < this.stacks.Count;
            MenuItem fewer = new MenuItem(this.labels.ShowFewerLabel, (s, e) => this.VisibleButtons = this.VisibleButtons - 1);
            fewer.Enabled = this.VisibleButtons > 0;
            menu.MenuItems.Add(more);
            menu.MenuItems.Add(fewer);
            Rectangle chevron = this.ChevronBounds;
            // A new menu is built on every click and opens at the chevron's top-left corner.
            menu.Show(this, new Point(chevron.Left, chevron.Top));
        }

        // ---- painting -------------------------------------------------------------------------

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Color dark = SystemColors.ControlDark;
            NavigationStack selected = this.SelectedStack;

            // HeaderSize is nonzero only when a stack is selected, so selected is not null inside
            // this block.
            if (this.HeaderSize > 0)
            {
                Rectangle header = new Rectangle(0, 0, this.ClientSize.Width, HeaderHeight);
                using (Brush b = new LinearGradientBrush(header, SystemColors.ControlLightLight, SystemColors.Control, LinearGradientMode.Vertical))
                    g.FillRectangle(b, header);
                using (Pen p = new Pen(dark)) g.DrawLine(p, 0, header.Bottom - 1, header.Right, header.Bottom - 1);
                TextRenderer.DrawText(g, selected.PanelTitle, selected.TitleFont, Rectangle.Inflate(header, -4, 0), selected.TitleColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }

            // Splitter: a bar with a row of grip dots in the middle.
            Rectangle splitter = this.SplitterBounds;
            // The gradient rectangle's width is kept at least 1, since a gradient brush cannot be
            // built on a zero-width rectangle.
            using (Brush b = new LinearGradientBrush(new Rectangle(splitter.X, splitter.Y, Math.Max(1, splitter.Width), splitter.Height), SystemColors.Control, SystemColors.ControlDark, LinearGradientMode.Vertical))
                g.FillRectangle(b, splitter);
            int mid = splitter.Left + splitter.Width / 2;
            // Nine 2 px grip dots, 4 px apart, centred on the splitter; each dark dot has a light
            // dot one pixel right and below.
            for (int x = mid - 16; x <= mid + 16; x += 4)
            {
                g.FillRectangle(SystemBrushes.ControlLightLight, x + 1, splitter.Top + 3, 2, 2);
                g.FillRectangle(SystemBrushes.ControlDarkDark, x, splitter.Top + 2, 2, 2);
            }

            Rectangle strip = new Rectangle(0, this.ClientSize.Height - StripHeight, this.ClientSize.Width, StripHeight);
            using (Brush b = new LinearGradientBrush(strip, SystemColors.ControlLightLight, SystemColors.Control, LinearGradientMode.Vertical))
                g.FillRectangle(b, strip);

            for (int i = 0; i < this.stacks.Count; i++)
            {
                NavigationStack stack = this.stacks.GetItem(i);
                Rectangle r = this.GetButtonBounds(i);
                bool large = i < this.VisibleButtons;
                // The selected stack gets the stronger orange gradient and the hot one a lighter
                // one; when a button is both, the selected colours win.
                if (i == this.selectedIndex || i == this.hotButton)
                {
                    Color top = i == this.selectedIndex ? Color.FromArgb(255, 223, 154) : Color.FromArgb(255, 244, 204);
                    Color bottom = i == this.selectedIndex ? Color.FromArgb(255, 190, 90) : Color.FromArgb(255, 214, 154);
                    using (Brush b = new LinearGradientBrush(r, top, bottom, LinearGradientMode.Vertical)) g.FillRectangle(b, r);
                }
                else if (large)
                {
                    using (Brush b = new LinearGradientBrush(r, SystemColors.ControlLightLight, SystemColors.Control, LinearGradientMode.Vertical))
                        g.FillRectangle(b, r);
                }
                using (Pen p = new Pen(dark))
                {
                    // Large buttons are separated by a line along their top; small ones get an
                    // inset outline instead.
                    if (large) g.DrawLine(p, r.Left, r.Top, r.Right, r.Top);
                    else g.DrawRectangle(p, r.X + 2, r.Y + 3, r.Width - 5, r.Height - 7);
                }
                string title = stack.PanelTitle;
                if (large)
                    TextRenderer.DrawText(g, title, stack.TitleFont, Rectangle.Inflate(r, -8, 0), stack.TitleColor,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                else if (title.Length > 0)
                    TextRenderer.DrawText(g, title.Substring(0, 1), stack.TitleFont, r, stack.TitleColor,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            }
            // Drawn after the buttons so the line over the strip stays on top of them.
            using (Pen p = new Pen(dark)) g.DrawLine(p, 0, strip.Top, strip.Right, strip.Top);

            // Chevron: two small right-pointing arrows.
            Rectangle c = this.ChevronBounds;
            // Two triangles 4 px apart, each 3 px wide and 6 px tall, centred in the chevron.
            int cx = c.Left + c.Width / 2 - 3, cy = c.Top + c.Height / 2;
            for (int k = 0; k < 2; k++)
                g.FillPolygon(SystemBrushes.ControlText, new Point[] { new Point(cx + k * 4, cy - 3), new Point(cx + k * 4 + 3, cy), new Point(cx + k * 4, cy + 3) });

            // A one-pixel border, drawn last so it sits over everything else.
            using (Pen p = new Pen(dark)) g.DrawRectangle(p, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
        }
    }

    /// <summary>The stacks of a NavigationHost; adding one puts it in the host.</summary>
    public class NavigationStackCollection : CollectionBase
    {
        /// <summary>
        /// Every insertion and removal is passed to this host, which keeps its controls and
        /// selection in step with the list.
        /// </summary>
        private readonly NavigationHost host;

        public NavigationStackCollection(NavigationHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Returns the new item's index; the insert hooks below run before it returns.
        /// </summary>
        public int Add(NavigationStack stack) { return this.List.Add(stack); }
        public void Remove(NavigationStack stack) { this.List.Remove(stack); }
        public int IndexOf(NavigationStack stack) { return this.List.IndexOf(stack); }
        public NavigationStack GetItem(int index) { return (NavigationStack)this.List[index]; }
        /// <summary>
        /// Read-only: stacks can only be added or removed, not replaced through the indexer.
        /// </summary>
        public NavigationStack this[int index] { get { return this.GetItem(index); } }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            // Runs after the insert, so Attach finds the stack already in the list.
            this.host.Attach((NavigationStack)value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            // Runs after the removal, so Detach chooses the new selection from the shortened list.
            this.host.Detach((NavigationStack)value);
        }
    }
}
