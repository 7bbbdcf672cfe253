// G: a toolbar that docks in a strip (d) and floats in its own window (ToolbarHost). Its buttons
// are MenuEntries: a click runs the entry, an entry with items drops its menu (MenuContainer), and
// the chevron at the end lists every entry in a themed menu (MenuHost). Dragging the grip at its
// left tears it off its strip into a floating window; dragging that window over a strip docks it
// again.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Controls;
using App.Theming;

namespace FloatingToolbar
{
	public delegate void ToolbarItemHandler(G sender, MenuEntry entry);

	[ToolboxItem(true)]
	public class G : Control
	{
		private const int GripWidth = 8;
		private const int ChevronWidth = 12;
		private const int SeparatorWidth = 8;
		private const int ToolbarHeight = 25;
		/// <summary>Pixels the pointer may leave the strip by before the toolbar tears off.</summary>
		private const int TearOff = 10;

		/// <summary>The floating window holding the toolbar; null before it first floats.</summary>
		internal ToolbarHost iu;

		private readonly global::K.MenuCollection items = new global::K.MenuCollection();
		private bool closeBox = true;
		private bool sizable;
		private ArrowStyle style = ArrowStyle.Default;
		private int hot = -1;
		private int pressed = -1;
		private bool gripDrag;
		private bool floatingNow;

		/// <summary>Raised when a button (or its entry in the chevron menu) is clicked.</summary>
		public event ToolbarItemHandler ItemClicked;
		/// <summary>Raised when the toolbar floats off its strip or docks in one.</summary>
		public event EventHandler DockChanged;

		public G()
		{
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			this.Height = ToolbarHeight;
			this.items.Changed += (s, e) => { this.Size = this.ddl(); if (this.Parent != null) this.Parent.PerformLayout(); this.Invalidate(); };
		}

		/// <summary>The buttons of the toolbar.</summary>
		public global::K.MenuCollection Items
		{
			get { return this.items; }
		}

		/// <summary>Whether the floating window has a close box.</summary>
		[DefaultValue(true)]
		public bool CloseBox { get { return this.closeBox; } set { this.closeBox = value; } }

		/// <summary>Whether the floating window can be resized.</summary>
		[DefaultValue(false)]
		public bool Sizable { get { return this.sizable; } set { this.sizable = value; } }

		/// <summary>The look the floating window's container takes.</summary>
		public ArrowStyle Style { get { return this.style; } set { this.style = value; this.Invalidate(); } }

		/// <summary>Whether the toolbar is in a floating window now.</summary>
		public bool IsFloating
		{
			get { d strip = this.Parent as d; return strip != null && strip.IsFloating; }
		}

		/// <summary>Whether the floating window has a close box.</summary>
		public bool e() { return this.closeBox; }

		/// <summary>Whether the floating window has a sizing frame.</summary>
		public bool F() { return this.sizable; }

		/// <summary>The toolbar's length along its strip.</summary>
		public int b() { return this.ddl().Width; }

		/// <summary>The size the toolbar needs for its buttons.</summary>
		public Size ddl()
		{
			int width = GripWidth + 2 + ChevronWidth;
			for (int i = 0; i < this.items.Count; i++)
				width += this.ButtonWidth(this.items[i]);
			return new Size(width, ToolbarHeight);
		}

		private int ButtonWidth(MenuEntry entry)
		{
			if (!entry.Visible) return 0;
			if (entry.Kind == ItemKind.Separator) return SeparatorWidth;
			int width = TextRenderer.MeasureText(entry.Text, this.Font).Width + 10;
			if (entry.Image != null) width += 18;
			if (entry.Items.Count > 0) width += 10;
			return width;
		}

		/// <summary>Bounds of an entry's button.</summary>
		public Rectangle GetButtonBounds(int index)
		{
			int x = GripWidth + 2;
			for (int i = 0; i < index; i++) x += this.ButtonWidth(this.items[i]);
			return new Rectangle(x, 2, this.ButtonWidth(this.items[index]), this.Height - 4);
		}

		public Rectangle GripBounds
		{
			get { return new Rectangle(0, 0, GripWidth, this.Height); }
		}

		public Rectangle ChevronBounds
		{
			get { return new Rectangle(this.Width - ChevronWidth, 0, ChevronWidth, this.Height); }
		}

		private int ButtonAt(Point p)
		{
			for (int i = 0; i < this.items.Count; i++)
				if (this.items[i].Visible && this.items[i].Kind != ItemKind.Separator && this.GetButtonBounds(i).Contains(p)) return i;
			return -1;
		}

		// ---- floating and docking --------------------------------------------------------------

		/// <summary>Takes the toolbar off its strip into a floating window under the pointer.</summary>
		public void Float()
		{
			d strip = this.Parent as d;
			if (strip == null || strip.IsFloating) return;
			strip.C().dar(this);
			strip.Controls.Remove(this);
			strip.Invalidate();
			// Each float gets a new window; the one the toolbar last floated in goes.
			if (this.iu != null) this.iu.Dispose();
			ToolbarHost host = new ToolbarHost(this);
			host.ShowToolbar(this, this.style);
			d container = this.Parent as d;
			if (container != null) container.BeginCaptionDrag();
		}

		internal void OnDockChanged()
		{
			if (this.DockChanged != null) this.DockChanged(this, EventArgs.Empty);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			// Floating puts the toolbar in a window's container, docking puts it in a strip.
			d strip = this.Parent as d;
			if (strip != null && strip.IsFloating != this.floatingNow)
			{
				this.floatingNow = strip.IsFloating;
				this.gripDrag = false;
				this.OnDockChanged();
			}
		}

		// ---- mouse ----------------------------------------------------------------------------

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left) return;
			if (this.GripBounds.Contains(e.Location))
			{
				if (this.IsFloating)
				{
					((d)this.Parent).BeginCaptionDrag();
					return;
				}
				this.gripDrag = true;
				this.Capture = true;
				return;
			}
			if (this.ChevronBounds.Contains(e.Location))
			{
				this.ShowChevronMenu();
				return;
			}
			this.pressed = this.ButtonAt(e.Location);
			this.Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (this.gripDrag)
			{
				d strip = this.Parent as d;
				if (strip != null && !strip.IsFloating)
				{
					Rectangle area = strip.RectangleToScreen(strip.ClientRectangle);
					area.Inflate(TearOff, TearOff);
					if (!area.Contains(Control.MousePosition))
					{
						this.Capture = false;
						this.Float();
					}
				}
				return;
			}
			int over = this.ButtonAt(e.Location);
			if (over != this.hot)
			{
				this.hot = over;
				this.Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (this.gripDrag)
			{
				this.gripDrag = false;
				this.Capture = false;
				return;
			}
			int index = this.pressed;
			this.pressed = -1;
			this.Invalidate();
			if (index != -1 && index == this.ButtonAt(e.Location)) this.Activate(index);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			this.hot = -1;
			this.Invalidate();
		}

		/// <summary>Runs a button: an entry with items drops its menu, any other is clicked.</summary>
		public void Activate(int index)
		{
			MenuEntry entry = this.items[index];
			if (entry.Items.Count > 0)
			{
				Rectangle r = this.GetButtonBounds(index);
				MenuContainer menu = new MenuContainer(entry.Items);
				menu.Show(this, new Point(r.Left, r.Bottom));
				this.hot = -1;
				this.Invalidate();
				return;
			}
			this.RunEntry(entry);
		}

		private void RunEntry(MenuEntry entry)
		{
			entry.PerformClick();
			if (this.ItemClicked != null) this.ItemClicked(this, entry);
		}

		/// <summary>The chevron's themed menu: every entry of the toolbar, with its items.</summary>
		private void ShowChevronMenu()
		{
			MenuHost menu = new MenuHost();
			menu.Menus = this.items;
			// One top-level item per entry, in order; the sub items carry their MenuState in Tag.
			for (int i = 0; i < menu.Items.Count && i < this.items.Count; i++)
			{
				MenuEntry entry = this.items[i];
				OwnerDrawMenuItem item = menu.Items[i];
				if (entry.Items.Count == 0) item.Click += (s, e) => this.RunEntry(entry);
				this.WireStates(item);
			}
			menu.Show(this, new Point(this.ChevronBounds.Left, this.Height));
		}

		private void WireStates(OwnerDrawMenuItem parent)
		{
			for (int i = 0; i < parent.Items.Count; i++)
			{
				OwnerDrawMenuItem item = parent.Items[i];
				MenuState state = item.Tag as MenuState;
				if (state != null && item.Items.Count == 0) item.Click += (s, e) => state.PerformClick();
				this.WireStates(item);
			}
		}

		// ---- painting -------------------------------------------------------------------------

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Rectangle client = this.ClientRectangle;
			if (client.Width <= 0 || client.Height <= 0) return;
			using (Brush b = new LinearGradientBrush(client, SystemColors.ControlLightLight, SystemColors.ControlLight, LinearGradientMode.Vertical))
				g.FillRectangle(b, client);
			g.DrawRectangle(SystemPens.ControlDark, 0, 0, client.Width - 1, client.Height - 1);

			// Grip: a column of dots.
			for (int y = 5; y < client.Height - 5; y += 4)
			{
				g.FillRectangle(SystemBrushes.ControlLightLight, 4, y + 1, 2, 2);
				g.FillRectangle(SystemBrushes.ControlDarkDark, 3, y, 2, 2);
			}

			for (int i = 0; i < this.items.Count; i++)
			{
				MenuEntry entry = this.items[i];
				if (!entry.Visible) continue;
				Rectangle r = this.GetButtonBounds(i);
				if (entry.Kind == ItemKind.Separator)
				{
					int x = r.Left + r.Width / 2;
					g.DrawLine(SystemPens.ControlDark, x, r.Top + 2, x, r.Bottom - 2);
					g.DrawLine(SystemPens.ControlLightLight, x + 1, r.Top + 2, x + 1, r.Bottom - 2);
					continue;
				}
				if (i == this.pressed || i == this.hot)
				{
					Color fill = i == this.pressed ? Color.FromArgb(255, 190, 90) : Color.FromArgb(255, 231, 162);
					using (Brush b = new SolidBrush(fill)) g.FillRectangle(b, r);
					using (Pen p = new Pen(Color.FromArgb(0, 0, 128))) g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
				}
				Rectangle text = new Rectangle(r.X + 5, r.Y, r.Width - 10, r.Height);
				if (entry.Image != null)
				{
					g.DrawImage(entry.Image, new Rectangle(r.X + 4, r.Y + (r.Height - 16) / 2, 16, 16));
					text.X += 18;
					text.Width -= 18;
				}
				if (entry.Items.Count > 0)
				{
					text.Width -= 10;
					int ax = r.Right - 10, ay = r.Top + r.Height / 2 - 1;
					g.FillPolygon(SystemBrushes.ControlText, new Point[] { new Point(ax, ay), new Point(ax + 5, ay), new Point(ax + 2, ay + 3) });
				}
				TextRenderer.DrawText(g, entry.Text, this.Font, text, this.Enabled ? SystemColors.ControlText : SystemColors.GrayText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.SingleLine);
			}

			// Chevron: a small down arrow under two lines.
			Rectangle c = this.ChevronBounds;
			using (Brush b = new LinearGradientBrush(c, SystemColors.ControlDark, SystemColors.ControlDarkDark, LinearGradientMode.Vertical))
				g.FillRectangle(b, c);
			int cx = c.Left + c.Width / 2 - 2, cy = c.Bottom - 9;
			g.FillPolygon(Brushes.White, new Point[] { new Point(cx, cy), new Point(cx + 5, cy), new Point(cx + 2, cy + 3) });
			g.DrawLine(Pens.White, cx, cy - 3, cx + 4, cy - 3);
		}
	}
}
