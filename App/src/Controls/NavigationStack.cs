/*
 * A panel that stacks NavigationSubPanel children vertically and lays them out inside a
 * NavigationHost. Inserting into or removing from its PanelCollection adds or removes the child
 * control, sets or clears that panel's OwnerStack and calls Relayout. Relayout either splits the
 * height evenly or stacks panels at their own heights and then handles overflow or free space by
 * resizing the last panel, turning auto-scroll on or off, or expanding and collapsing panels.
 * Layout does nothing until HostCore is set and the host reports CanLayout. Most property setters
 * ignore unchanged values and otherwise raise PanelChanged and repaint both the stack and its
 * host.
 */
namespace App.Controls
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;
	using System.Security.Permissions;
	using Imaging;

	[DefaultProperty("PanelTitle")]
	[ToolboxItem(false)]
	public class NavigationStack : Panel
	{
		private event PanelChangedHandler panelChanged;
		public event PanelChangedHandler PanelChanged
		{
			add
			{
				this.panelChanged += value;
			}
			remove
			{
				this.panelChanged -= value;
			}
		}
		/// <summary>
		/// Assigned from outside; layout paths return early or do nothing while it is null.
		/// </summary>
		internal NavigationHost HostCore = null;
		private PanelCollection panels = null;
		private bool expanded = true;
		private ScrollMode scrollMode = ScrollMode.None;
		private BorderStyle2 borderStyle = BorderStyle2.None;
		private bool showHeader = true;
		private string panelTitle = string.Empty;
		private string description = string.Empty;
		private Color titleColor = System.Drawing.SystemColors.ControlText;
		private Font titleFont = defaultTitleFont;
		private int itemIndex = -1;
		private int spacing = -1;
		private Rectangle contentBounds = Rectangle.Empty;
		private Rectangle headerBounds = Rectangle.Empty;
		/// <summary>
		/// Read only by OnPaint, which draws the design-time selection frame while this is true.
		/// </summary>
		private bool needsLayout = false;
		private const int DefaultMinimumHeight = 100;
		private static Font defaultTitleFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
		public NavigationStack() : base()
		{
			panels = new PanelCollection();
			this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			this.panels.Inserted += new ButtonEventHandler(OnPanelInserted);
			this.panels.Removed += new ButtonEventHandler(this.OnPanelRemoved);
			this.panels.Cleared += new ResetHandler(this.OnPanelsCleared);
		}
		protected override void Dispose(bool disposing)
		{ 
			if (disposing)
			{
				this.panels.Inserted -= new ButtonEventHandler(OnPanelInserted);
				this.panels.Removed -= new ButtonEventHandler(this.OnPanelRemoved);
				this.panels.Cleared -= new ResetHandler(this.OnPanelsCleared);
			}
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			// The frame is drawn only at design time, while NeedsLayout is set, and only on the
			// stack whose position in the host's Stacks equals the host's SelectedIndex.
			if (this.DesignMode && this.needsLayout && this.Visible && this.HostCore != null)
			{
				int panelIndex = this.HostCore.Stacks.IndexOf(this);
				if (this.HostCore.SelectedIndex == panelIndex)
				{
					DrawDesignFrame(pe.Graphics);
				}
			}
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc (ref m);
			int msg = m.Msg;
			// After base handling, message 24 with WParam 1 triggers a non-inserting relayout at
			// run time, provided the host exists and can lay out.
			if (msg == 24)
			{
				if (((IntPtr) m.WParam).ToInt32() == 1)
				{
					if (!this.DesignMode)
					{
						if (this.HostCore != null)
						{
							if (this.HostCore.CanLayout())
							{
								this.RecalculateLayout(false);
							}
						}
					}
				}
			}
		}

		protected override Control.ControlCollection CreateControlsInstance() 
		{
			return new NavigationControlCollection(this, Type.GetType("SelreMex.WinControls.NavigationSubPanel"), Type.GetType("SelreMex.WinControls.NavigationPanel"));
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore (x, y, width, height, specified);
			// Relayout on a bounds change waits until the window handle exists, so sizing during
			// construction does not trigger it.
			if (this.IsHandleCreated)
			{
				if (this.HostCore != null)
				{
					this.RecalculateLayout(false);
				}
			}
		}

		/// <summary>
		/// Subscribers are told first, then the host and this stack are invalidated so both
		/// repaint.
		/// </summary>
		protected virtual void OnPanelChanged(NavigationPanelProperty property) 
		{
			if (panelChanged != null) {
				panelChanged(this, property);
			}

			if (HostCore != null) {
				this.HostCore.Invalidate();
			}

			base.Invalidate();
		}

		public Color TitleColor
		{
			get
			{
				return titleColor;
			}
			set
			{
				// Color.Empty is ignored, so the color can only return to its default through
				// ResetTitleColor.
				if (titleColor != value && value != Color.Empty)
				{
					titleColor = value;
					OnPanelChanged(NavigationPanelProperty.TitleColor);
				}
			}
		}

		/// <summary>
		/// The Windows Forms designer finds ShouldSerialize and Reset pairs by name. Each pair here
		/// compares against, and restores, the value the stack starts with.
		/// </summary>
		private bool ShouldSerializeTitleColor()
		{
			return !(titleColor == System.Drawing.SystemColors.ControlText);
		}

		private void ResetTitleColor()
		{
			TitleColor = System.Drawing.SystemColors.ControlText;
		}

		public Font TitleFont
		{
			get
			{
				return titleFont;
			}
			set
			{
				// Null is ignored. Unlike the other setters, this one only invalidates the host
				// and raises no PanelChanged.
				if (titleFont != value && value != null)
				{
					titleFont = value;
					if (HostCore != null)
					{
						HostCore.Invalidate();
					}
				}
			}
		}

		private bool ShouldSerializeTitleFont()
		{
			bool bold = true;
			// True unless the font matches defaultTitleFont's family, its 8.25-point size and its
			// bold style.
			return (!(titleFont.FontFamily.Name == "Microsoft Sans Serif") || (titleFont.SizeInPoints != 8.25) || !(titleFont.Bold == bold));
		}

		private void ResetTitleFont()
		{
			TitleFont = defaultTitleFont;
		}

		public override Color BackColor {
			get {
				return base.BackColor;
			}
			set {
				base.BackColor = value;
			}
		}
		private bool ShouldSerializeBackColor()
		{
			return (base.BackColor != System.Drawing.SystemColors.InactiveCaptionText);
		}
		private new void ResetBackColor()
		{
			this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
		}


		public new BorderStyle2 BorderStyle
		{
			get
			{
				return borderStyle;
			}
			set
			{
				if (borderStyle != value)
				{
					borderStyle = value;
					OnPanelChanged(NavigationPanelProperty.BorderStyle);
				}
			}
		}

		public string PanelTitle
		{
			get
			{
				return panelTitle;
			}
			set
			{
				if (panelTitle != value) 
				{
					if (value == null) 
					{
						value = string.Empty;
					}

					panelTitle = value;
					OnPanelChanged(NavigationPanelProperty.PanelTitle);
				}
			}
		}

		private bool ShouldSerializePanelTitle()
		{
			return !(panelTitle == string.Empty);
		}
		private void ResetPanelTitle()
		{
			PanelTitle = string.Empty;
		}
		public bool ShowHeader
		{
			get
			{
				return showHeader;
			}
			set
			{
				if (showHeader != value)
				{
					showHeader = value;
					if (HostCore != null)
					{
						HostCore.UpdateHeaders();
					}
					OnPanelChanged(NavigationPanelProperty.ShowHeader);
				}
			}
		}

		public ScrollMode ScrollMode
		{
			get
			{
				return scrollMode;
			}
			set
			{
				if (scrollMode != value)
				{
					scrollMode = value;
					// Any mode other than None turns AutoScroll on, and Relayout then uses
					// RecalculateLayout instead of LayoutFill.
					if (scrollMode == ScrollMode.None)
					{
						AutoScroll = false;
					}
					else
					{
						AutoScroll = true;
					}
					OnPanelChanged(NavigationPanelProperty.ScrollMode);
				}
			}
		}
		public Control.ControlCollection PanelControls
		{
			get
			{
				return base.Controls;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				if (description != value) 
				{
					if (value == null) 
					{
						value = string.Empty;
					}

					description = value;
					OnPanelChanged(NavigationPanelProperty.Description);
				}
			}
		}
		private bool ShouldSerializeDescription()
		{
			return !(description == string.Empty);
		}
		private void ResetDescription()
		{
			Description = string.Empty;
		}
		public bool Expanded
		{
			get
			{
				return expanded;
			}
			set
			{
				if (expanded != value)
				{
					expanded = value;
					// Updating is raised around the header refresh and the count change.
					// ExpandedCount is adjusted here only when the host tracks it (not -1), can
					// lay out and does not auto-collapse; e.g. expanding with ExpandedCount 2
					// makes it 3.
					if (HostCore != null)
					{
						HostCore.Updating = true;
						HostCore.UpdateHeaders();
						if (HostCore.ExpandedCount != -1)
						{
							if (HostCore.CanLayout())
							{
								if ((HostCore.AutoCollapse == false))
								{
									if (value)
									{
										NavigationHost host = HostCore;
										host.ExpandedCount = host.ExpandedCount + 1;
									}
									else
									{
										NavigationHost host = HostCore;
										host.ExpandedCount = host.ExpandedCount - 1;
									}
								}
							}
						}
						HostCore.Updating = false;
					}
					OnPanelChanged(NavigationPanelProperty.Expanded);
				}
			}
		}

		public int ItemIndex
		{
			get
			{
				return itemIndex;
			}
			set
			{
				if (itemIndex != value)
				{
					itemIndex = value;
					OnPanelChanged(NavigationPanelProperty.ItemIndex);
				}
			}
		}
		public int Spacing
		{
			get
			{
				return spacing;
			}
			set
			{
				if (spacing != value)
				{
					spacing = value;
					OnPanelChanged(NavigationPanelProperty.Spacing);
				}
			}
		}

		/// <summary>
		/// The host, under the name the panes ask their stack for it.
		/// </summary>
		internal NavigationHost NavigationPane
		{
			get
			{
				return HostCore;
			}
		}

		public NavigationHost Host
		{
			get
			{
				return HostCore;
			}
		}
		public PanelCollection Panels
		{
			get
			{
				return this.panels;
			}
		}
		internal Rectangle ContentBounds
		{
			get
			{
				return this.contentBounds;
			}
			set
			{
				this.contentBounds = value;
			}
		}
		internal Rectangle HeaderBounds
		{
			get
			{
				return this.headerBounds;
			}
			set
			{
				this.headerBounds = value;
			}
		}
		internal bool NeedsLayout
		{
			get
			{
				return needsLayout;
			}
			set
			{
				this.needsLayout = value;
			}
		}

		private void DrawDesignFrame(Graphics g)
		{
			Rectangle outer = this.ClientRectangle;
			Rectangle inner = outer;
			// Inflating by -7 leaves a 7-pixel band: a 200x300 client area gets an inner rectangle
			// at (7,7) of 186x286.
			inner.Inflate(-7, -7);
			ControlPaint.DrawSelectionFrame(g, false, outer, inner, this.BackColor);
		}

		/// <summary>
		/// The control is added before OwnerStack is set and Relayout runs, so the new panel takes
		/// part in this layout.
		/// </summary>
		private void OnPanelInserted(int index, object value) 
		{
			this.PanelControls.Add((Control) value);
			NavigationSubPanel subPanel = (NavigationSubPanel) value;
			subPanel.OwnerStack = this;
			Relayout();
		}

		private void OnPanelRemoved(int index, object value) 
		{
			this.PanelControls.Remove((Control) value);
			NavigationSubPanel subPanel = (NavigationSubPanel) value;
			subPanel.OwnerStack = (NavigationStack) null;
			Relayout();
		}

		private void OnPanelsCleared()
		{
			// Every child control is cast to NavigationSubPanel and detached from this stack
			// before the controls are cleared. No relayout follows.
			for (int index = 0; index < this.PanelControls.Count; index++) 
			{
				NavigationSubPanel subPanel = (NavigationSubPanel) this.PanelControls[index];
				subPanel.OwnerStack = (NavigationStack) null;
			}
			this.PanelControls.Clear();
		}

		/// <summary>
		/// ScrollMode picks the strategy. None splits the height evenly through LayoutFill. Any
		/// other mode stacks panels at their own heights through RecalculateLayout with inserting
		/// set.
		/// </summary>
		internal void Relayout()
		{
			if (this.scrollMode == ScrollMode.None)
			{
				LayoutFill();
			}
			else
			{
				RecalculateLayout(true);
			}
		}

		private void LayoutFill()
		{
			if ((this.HostCore != null) && this.HostCore.CanLayout())
			{
				// A lone panel is stretched to the full client size, and is changed only when its
				// bounds differ.
				if (this.panels.Count == 1)
				{
					NavigationSubPanel panel = this.panels.GetItem(0);
					if (((panel.Left != 0) || (panel.Top != 0) || (panel.Width != base.Width)) || (panel.Height != base.Height))
					{
						Rectangle bounds = new Rectangle(0, 0, base.Width, base.Height);
						// In design mode the bounds are set by property name through
						// PropertyBinder instead of directly.
						if (this.DesignMode)
						{
							PropertyBinder.SetPropertyValue(panel, "Bounds", bounds);
						}
						else
						{
							panel.Bounds = bounds;
						}
						panel.AdjustLayout();
					}
				}
				else if (this.panels.Count > 0)
				{
					// Panels share the height evenly and the last one takes the remainder. For
					// example, a 100-pixel stack with three panels and three child controls gives
					// heights 33, 33 and 34 at tops 0, 33 and 66.
					int panelHeight = this.Height / this.panels.Count;
					int lastHeight = panelHeight + (this.Height % base.Controls.Count);
					int top = 0;
					for (int index = 0; index < this.panels.Count; index++)
					{
						int height = panelHeight;
						if (index == (this.panels.Count - 1))
						{
							height = lastHeight;
						}
						NavigationSubPanel panel = this.panels.GetItem(index);
						Rectangle bounds = new Rectangle(0, top, this.Width, height);
						if (this.DesignMode)
						{
							PropertyBinder.SetPropertyValue(panel, "Bounds", bounds);
						}
						else
						{
							panel.Bounds = bounds;
						}
						panel.AdjustLayout();
						top += panelHeight;
					}
				}
			}
		}


		internal void RecalculateLayout(bool inserting) 
		{
			// The host's InLayout flag is true from here to the end of the method. LayoutPanels
			// first stacks the panels and yields the content height, which is then compared with
			// the height of the host's selected stack.
			if ((this.HostCore == null) || !this.HostCore.CanLayout())
			{
				return;
			}
			this.HostCore.InLayout = true;
			int totalHeight;
			this.LayoutPanels(out totalHeight);
			// 100, unless the last panel sets its own MinimumHeight (any value other than -1).
			int minimumHeight = 0x64;
			if ((this.panels.Count > 0) && (this.panels.GetItem(this.panels.Count - 1).MinimumHeight != -1))
			{
				minimumHeight = this.panels.GetItem(this.panels.Count - 1).MinimumHeight;
			}
			if ((this.HostCore != null) && (this.HostCore.SelectedIndex != -1) && this.HostCore.CanLayout())
			{
				int stackHeight = this.HostCore.Stacks.GetItem(this.HostCore.SelectedIndex).Height;
				int contentHeight = totalHeight;
				int panelCount = this.panels.Count;
				ItemList expandedPanels = this.HostCore.GetExpandedPanels();
				bool autoScroll = this.AutoScroll;
				bool scrollStacks = this.HostCore.ScrollStacks;
				// Captured before PerformStackLayout, together with AutoScroll, so the branches
				// below see the state from before the host's stack layout.
				bool lastAtMinimum = (panelCount > 0) && !(this.panels.GetItem(panelCount - 1).Height > minimumHeight);
				this.HostCore.PerformStackLayout();
				// Content overflows and the stack is not scrolling. If it overflows while
				// AutoScroll is already on, neither branch runs.
				if ((stackHeight < contentHeight) && !autoScroll)
				{
					// Remedies in order: scroll when the host scrolls stacks and the last panel is
					// at or below its minimum; otherwise shrink the last panel; then collapse the
					// first expanded panel unless KeepExpanded; as a last resort, scroll.
					// Shrinking and collapsing are skipped while inserting.
					if (scrollStacks && lastAtMinimum)
					{
						this.SetStackAutoScroll(this.HostCore.SelectedIndex, true);
					}
					else if (!inserting && (panelCount > 0) && (this.panels.GetItem(panelCount - 1).Height > minimumHeight))
					{
						// The last panel loses exactly what sticks out. With a 300-pixel stack and
						// a last panel ending at 360 with height 180, the overflow is 60 and its
						// height becomes 120.
						int overflow = this.panels.GetItem(panelCount - 1).Bottom - stackHeight;
						NavigationSubPanel lastPanel = this.panels.GetItem(panelCount - 1);
						lastPanel.Height -= overflow;
					}
					else if (!inserting && lastAtMinimum && (expandedPanels.Count > 0) && !this.HostCore.KeepExpanded)
					{
						expandedPanels.GetItem(0).Expanded = false;
					}
					else
					{
						this.SetStackAutoScroll(this.HostCore.SelectedIndex, true);
					}
				}
				else if (stackHeight >= contentHeight)
				{
					this.SetStackAutoScroll(this.HostCore.SelectedIndex, false);
					int headerHeight = this.HostCore.GetHeaderHeight();
					ItemList collapsedPanels = this.HostCore.GetCollapsedPanels();
					int freeSpace = stackHeight - contentHeight;
					if (!inserting)
					{
						if ((panelCount > 0) && (stackHeight > contentHeight))
						{
							NavigationSubPanel lastPanel = this.panels.GetItem(panelCount - 1);
							lastPanel.Height += freeSpace;
						}
					}
					// With AutoCollapse on, when the host counts more expanded panels than it
					// currently reports, the first collapsed panel is expanded again. This happens
					// only if the last panel can give up a header's height and stay above its
					// minimum, and the host is neither expand-locked nor resizing.
					if ((this.HostCore != null) && this.HostCore.AutoCollapse && (this.HostCore.ExpandedCount > expandedPanels.Count))
					{
						if (!inserting)
						{
							if (panelCount > 0)
							{
								if (this.panels.GetItem(panelCount - 1).Height > (minimumHeight + headerHeight))
								{
									if ((collapsedPanels.Count > 0) && !this.HostCore.ExpandLocked)
									{
										if (!this.HostCore.IsResizing)
										{
											NavigationSubPanel lastPanel = this.panels.GetItem(panelCount - 1);
											lastPanel.Height = lastPanel.Height - headerHeight;
											collapsedPanels.GetItem(0).Expanded = true;
										}
									}
								}
							}
						}
					}
				}
			}
			this.HostCore.InLayout = false;
		}

		/// <summary>
		/// Changes AutoScroll on the stack at panelIndex in the host's Stacks, which need not be
		/// this stack.
		/// </summary>
		private void SetStackAutoScroll(int panelIndex, bool enable) 
		{
			if (this.HostCore != null)
			{
				if (this.DesignMode)
				{
					PropertyBinder.SetPropertyValue(this.HostCore.Stacks.GetItem(panelIndex), "AutoScroll", enable);
				}
				else
				{
					this.HostCore.Stacks.GetItem(panelIndex).AutoScroll = enable;
				}
			}
		}

		internal void LayoutPanels(out int top)
		{
			top = 0;
			// Stacks panels top to bottom at their own heights and returns the total in top. When
			// scrolling, AutoScrollPosition.Y is zero or negative, so panels shift up: heights 50
			// and 80 scrolled by 30 get tops -30 and 20, and top ends at 130.
			int scrollOffset = 0;
			if (this.AutoScroll)
			{
				scrollOffset = this.AutoScrollPosition.Y;
			}
			for (int index = 0; index < this.panels.Count; index++)
			{
				NavigationSubPanel panel = this.panels.GetItem(index);
				Rectangle bounds = new Rectangle(0, top + scrollOffset, this.Width, panel.Height);
				if (this.DesignMode)
				{
					PropertyBinder.SetPropertyValue(panel, "Bounds", bounds); 
				}
				else
				{
					panel.Bounds = bounds; 
				}
				panel.AdjustLayout(); 
				top += panel.Height;
			}
		}


		/// <summary>
		/// Passes a message to the base Panel handling, skipping this class's WndProc override and
		/// so its message-24 relayout.
		/// </summary>
		internal void ProcessMessage(ref Message m)
		{
			base.WndProc (ref m);
		}

	}
}
