// d: the strip toolbars (G) dock in, and the container of a floating toolbar's window
// (ToolbarHost). A strip lays its toolbars out left to right in the order of its list C(),
// wrapping into rows; every strip is in the static list Strips() that a floating window looks
// for a place to dock in, and the floating windows are in c(). A floating container draws the
// toolbar's caption with a close box; dragging the caption moves the window and docks it when the
// pointer comes over a strip.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Controls;

namespace FloatingToolbar
{
	[ToolboxItem(true)]
	public class d : Control
	{
		private const int CaptionHeight = 18;
		private const int Gap = 2;

		private static readonly ArrayList hosts = new ArrayList();
		private static readonly ArrayList strips = new ArrayList();

		private readonly ToolbarCollection toolbars;
		private bool floating;
		private ArrowStyle style = ArrowStyle.Default;
		private bool captionDrag;
		private bool checking;
		private Point grab;

		public d()
		{
			this.toolbars = new ToolbarCollection(this);
			lock (strips) strips.Add(this);
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			this.Dock = DockStyle.Top;
			this.Height = 29;
		}

		protected override void Dispose(bool disposing)
		{
			lock (strips) strips.Remove(this);
			base.Dispose(disposing);
		}

		/// <summary>The floating toolbar windows.</summary>
		public static ArrayList c()
		{
			return hosts;
		}

		/// <summary>Every strip (and floating container) there is.</summary>
		public static ArrayList Strips()
		{
			lock (strips) return (ArrayList)strips.Clone();
		}

		/// <summary>Makes this the container of a floating window (true), which fills the window
		/// under a caption, or a strip toolbars dock in (false).</summary>
		public void h(bool floating)
		{
			this.floating = floating;
			this.Dock = floating ? DockStyle.Fill : DockStyle.Top;
			this.PerformLayout();
			this.Invalidate();
		}

		public bool IsFloating
		{
			get { return this.floating; }
		}

		/// <summary>The toolbars of the strip, in the order they are laid out.</summary>
		public ToolbarCollection C()
		{
			return this.toolbars;
		}

		/// <summary>The look of the strip's background (Flat: one colour).</summary>
		public void C(ArrowStyle style)
		{
			this.style = style;
			this.Invalidate();
		}

		/// <summary>Whether a floating toolbar can dock here: a strip that is shown.</summary>
		public bool fq()
		{
			return !this.floating && this.Visible && this.IsHandleCreated && !this.IsDisposed;
		}

		/// <summary>Adds a toolbar at the end of the strip.</summary>
		public void AddToolbar(G toolbar)
		{
			this.Controls.Add(toolbar);
			this.toolbars.A(toolbar);
		}

		private G FirstToolbar
		{
			get { return this.toolbars.Count > 0 ? this.toolbars[0] : null; }
		}

		private Rectangle CloseBounds
		{
			get { return new Rectangle(this.ClientSize.Width - CaptionHeight, 0, CaptionHeight, CaptionHeight); }
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			int top = this.floating ? CaptionHeight + 1 : Gap;
			int x = Gap, y = top, row = 0;
			foreach (G toolbar in this.toolbars)
			{
				if (toolbar.Parent != this) continue;
				Size size = toolbar.ddl();
				if (!this.floating && x > Gap && x + size.Width > this.ClientSize.Width)
				{
					x = Gap;
					y += row + Gap;
					row = 0;
				}
				toolbar.SetBounds(x, y, size.Width, size.Height);
				x += size.Width + Gap;
				row = Math.Max(row, size.Height);
			}
			if (!this.floating)
			{
				int height = Math.Max(row, 24) + y + Gap;
				if (this.Height != height) this.Height = height;
			}
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			this.PerformLayout();
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Rectangle client = this.ClientRectangle;
			if (client.Width <= 0 || client.Height <= 0) return;
			if (this.style == ArrowStyle.Flat)
				g.Clear(SystemColors.Control);
			else
				using (Brush b = new LinearGradientBrush(client, SystemColors.ControlLightLight, SystemColors.Control, LinearGradientMode.Vertical))
					g.FillRectangle(b, client);
			if (!this.floating)
			{
				g.DrawLine(SystemPens.ControlDark, 0, client.Bottom - 1, client.Right, client.Bottom - 1);
				return;
			}
			Rectangle caption = new Rectangle(0, 0, client.Width, CaptionHeight);
			g.FillRectangle(SystemBrushes.ActiveCaption, caption);
			G toolbar = this.FirstToolbar;
			if (toolbar != null)
			{
				TextRenderer.DrawText(g, toolbar.Text, this.Font, new Rectangle(4, 0, caption.Width - CaptionHeight - 4, CaptionHeight), SystemColors.ActiveCaptionText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
				if (toolbar.e())
				{
					Rectangle x = Rectangle.Inflate(this.CloseBounds, -5, -5);
					using (Pen p = new Pen(SystemColors.ActiveCaptionText, 2))
					{
						g.DrawLine(p, x.Left, x.Top, x.Right, x.Bottom);
						g.DrawLine(p, x.Left, x.Bottom, x.Right, x.Top);
					}
				}
			}
			g.DrawRectangle(SystemPens.ControlDarkDark, 0, 0, client.Width - 1, client.Height - 1);
		}

		/// <summary>Moves the floating window with the pointer from now until the button is let
		/// go (a toolbar just torn off its strip, or a press on the caption).</summary>
		internal void BeginCaptionDrag()
		{
			ToolbarHost host = this.Parent as ToolbarHost;
			if (host == null) return;
			Point mouse = Control.MousePosition;
			this.grab = new Point(mouse.X - host.Left, mouse.Y - host.Top);
			this.captionDrag = true;
			this.Capture = true;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!this.floating || e.Button != MouseButtons.Left) return;
			G toolbar = this.FirstToolbar;
			if (toolbar != null && toolbar.e() && this.CloseBounds.Contains(e.Location))
			{
				// The close box hides the window, as WM_CLOSE does.
				if (this.Parent != null) this.Parent.Visible = false;
				return;
			}
			if (e.Y < CaptionHeight) this.BeginCaptionDrag();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!this.captionDrag) return;
			ToolbarHost host = this.Parent as ToolbarHost;
			if (host == null || Control.MouseButtons != MouseButtons.Left)
			{
				this.EndCaptionDrag();
				return;
			}
			Point mouse = Control.MousePosition;
			host.Location = new Point(mouse.X - this.grab.X, mouse.Y - this.grab.Y);
			// What WM_MOVING does on Windows: over a strip the toolbar docks there. Docking runs
			// the message loop (DoEvents), which may bring the next move here meanwhile.
			if (this.checking) return;
			this.checking = true;
			try { host.CheckDock(); }
			finally { this.checking = false; }
			if (!host.Visible) this.EndCaptionDrag();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.EndCaptionDrag();
			// A strip a toolbar was just docked in holds the capture.
			if (this.Capture) this.Capture = false;
		}

		private void EndCaptionDrag()
		{
			if (!this.captionDrag) return;
			this.captionDrag = false;
			this.Capture = false;
		}
	}

	/// <summary>The toolbars of a strip, in layout order.</summary>
	public class ToolbarCollection : CollectionBase
	{
		private readonly d owner;

		public ToolbarCollection(d owner)
		{
			this.owner = owner;
		}

		/// <summary>Adds a toolbar at the end.</summary>
		public int A(G toolbar) { return this.List.Add(toolbar); }

		/// <summary>Inserts a toolbar at an index.</summary>
		public void A(int index, G toolbar) { this.List.Insert(index, toolbar); }

		/// <summary>Removes a toolbar.</summary>
		public void dar(G toolbar) { this.List.Remove(toolbar); }

		public int IndexOf(G toolbar) { return this.List.IndexOf(toolbar); }

		public G this[int index] { get { return (G)this.List[index]; } }

		protected override void OnInsertComplete(int index, object value) { base.OnInsertComplete(index, value); this.owner.PerformLayout(); }
		protected override void OnRemoveComplete(int index, object value) { base.OnRemoveComplete(index, value); this.owner.PerformLayout(); }
	}
}
