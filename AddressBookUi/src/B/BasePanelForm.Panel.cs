using System;
using System.Drawing;
using System.Windows.Forms;

namespace B
{
	/// <summary>
	/// The panel side of the program's windows: the panels (the left panel, the calls, the
	/// address book and the call details) hang beside the window that owns them and follow it,
	/// share its shadow colour and topmost state, and tell whether the family is active.
	/// The forms call these members by readable and by obfuscated names; one calls the other.
	/// </summary>
	public partial class BasePanelForm
	{
		private Color shadowColor = Color.Empty;
		private bool borderColorActive;
		private Point panelLocation = Point.Empty;
		private Point attachOffset = Point.Empty;
		private bool attached;
		private Point dragStart;

		/// <summary>
		/// The skinned windows have no frame: the skin's background is the whole window, and
		/// their controls stay where the skin and the designer put them, whatever the font.
		/// </summary>
		public BasePanelForm()
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.AutoScale = false;
			this.VisibleChanged += new EventHandler(this.BasePanelForm_VisibleChanged);
			this.LocationChanged += new EventHandler(this.BasePanelForm_LocationChanged);
		}

		/// <summary>
		/// The colour of the panel's border, drawn while BorderColorActive is set.
		/// </summary>
		public Color ShadowColor
		{
			get { return shadowColor; }
			set
			{
				shadowColor = value;
				if (borderColorActive)
					Invalidate();
			}
		}

		public void a(Color value)
		{
			ShadowColor = value;
		}

		public Color A()
		{
			return ShadowColor;
		}

		/// <summary>
		/// Draws the window's border in ShadowColor.
		/// </summary>
		public bool BorderColorActive
		{
			get { return borderColorActive; }
			set
			{
				borderColorActive = value;
				Invalidate();
			}
		}

		public void b(bool value)
		{
			BorderColorActive = value;
		}

		/// <summary>
		/// Where panels attach to this window: the offset of its client area in the window
		/// (Point.Empty for the borderless skinned windows). An owner passes its own to its
		/// panels when it moves; setting it puts the panel back at its place beside its owner,
		/// the place it had from its owner when it was shown.
		/// </summary>
		public Point PanelLocation
		{
			get { return panelLocation; }
			set
			{
				panelLocation = value;
				if (attached && this.Owner != null)
				{
					Point location = this.Owner.Location;
					location.Offset(attachOffset.X, attachOffset.Y);
					if (this.Location != location)
						this.Location = location;
				}
			}
		}

		public Point G()
		{
			return PanelLocation;
		}

		public void G(Point value)
		{
			PanelLocation = value;
		}

		/// <summary>
		/// Called when the window is shown or hidden. A panel shown beside its owner keeps its
		/// place from it from then on.
		/// </summary>
		public new virtual void OnVisibleChanged(EventArgs e)
		{
			C(e);
		}

		public virtual void C(EventArgs e)
		{
			if (this.Visible && this.Owner != null)
			{
				attachOffset = new Point(this.Left - this.Owner.Left, this.Top - this.Owner.Top);
				attached = true;
			}
		}

		/// <summary>
		/// Called when the window has moved; the panels override it to bring theirs along.
		/// </summary>
		public new virtual void OnLocationChanged(EventArgs e)
		{
			f(e);
		}

		public virtual void f(EventArgs e)
		{
		}

		/// <summary>
		/// Whether this window is the program's active window; the panels count their own
		/// panels too.
		/// </summary>
		public virtual bool IsActiveWindow()
		{
			return F();
		}

		public virtual bool F()
		{
			return Form.ActiveForm == this;
		}

		/// <summary>
		/// The light colour: the shadow colour of this window and of the panels it owns.
		/// </summary>
		public void SetLightColor(Color value)
		{
			ShadowColor = value;
			foreach (Form owned in this.OwnedForms)
			{
				if (owned is BasePanelForm)
					((BasePanelForm)owned).SetLightColor(value);
			}
		}

		public Color GetLightColor()
		{
			return ShadowColor;
		}

		public double GetOpacity()
		{
			return this.Opacity;
		}

		public void D(float value)
		{
			this.Opacity = value;
		}

		private void BasePanelForm_VisibleChanged(object sender, EventArgs e)
		{
			OnVisibleChanged(e);
		}

		private void BasePanelForm_LocationChanged(object sender, EventArgs e)
		{
			OnLocationChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (borderColorActive && !shadowColor.IsEmpty)
			{
				using (Pen pen = new Pen(shadowColor))
					e.Graphics.DrawRectangle(pen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
			}
		}

		/// <summary>
		/// The skinned windows have no title bar: the window is dragged by its background. The
		/// panels override OnMouseMove to stay where their owner puts them.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
				dragStart = new Point(e.X, e.Y);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left)
				this.Location = new Point(this.Left + e.X - dragStart.X, this.Top + e.Y - dragStart.Y);
		}
	}
}
