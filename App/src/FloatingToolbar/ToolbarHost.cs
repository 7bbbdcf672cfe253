/*
 * Hosts a toolbar in a floating top-level window and docks it into a strip that the window is
 * dragged over. ShowToolbar or ShowAtBounds puts the toolbar in a new container, adds this host to
 * the d.c() list, places the window and sets dragging. While dragging is set, WM_MOVING or
 * CheckDock runs HandleMoving. HandleMoving asks FindDropTarget for a strip under the cursor and,
 * on a hit, moves the toolbar into it, hides this window and clears dragging.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using I;
using Imaging;
using i;
using j;
using k;

namespace FloatingToolbar
{
	internal class ToolbarHost : Control
	{
		private G hostedToolbar;

		private d container;

		private int windowStyle;

		private int extendedStyle;

		private int borderWidth;

		private int padding;

		private int cursorOffset;

		private int margin;

		private int captionHeight;

		private bool dragging;

		public ToolbarHost(G toolbar)
		{
			// The base style is WS_CLIPSIBLINGS | WS_CLIPCHILDREN with the WS_EX_TOOLWINDOW
			// extended style; toolbar.e() adds WS_SYSMENU and toolbar.F() adds WS_THICKFRAME.
			windowStyle = 100663296;
			extendedStyle = 128;
			borderWidth = 1;
			padding = 2;
			cursorOffset = 10;
			margin = 6;
			captionHeight = 22;
			dragging = false;
			if (toolbar.e())
			{
				windowStyle |= 524288;
			}
			if (toolbar.F())
			{
				windowStyle |= 262144;
			}
			base.BackColor = Color.Red;
			base.CreateHandle();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && hostedToolbar != null)
			{
				// ShowToolbar pointed the toolbar's iu at this host, so disposal clears it to drop
				// the toolbar's reference to this window.
				hostedToolbar.iu = null;
			}
			base.Dispose(disposing);
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				createParams.Style = windowStyle;
				createParams.ExStyle = extendedStyle;
				return createParams;
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (!BitmapUtility.A(this))
			{
				base.WndProc(ref m);
				return;
			}
			// On WM_NCHITTEST, the top and bottom edge and corner results (12 to 17) become 0, so
			// those borders do not resize the window; the left and right edges (10, 11) pass
			// through.
			if (m.Msg == 132)
			{
				base.WndProc(ref m);
				int num = m.Result.ToInt32();
				if (num == 15 || num == 16 || num == 17 || num == 12 || num == 13 || num == 14)
				{
					m.Result = (IntPtr)0;
					return;
				}
			}
			else if (m.Msg == 5)
			{
				// On WM_SIZE the container is passed its current Left and Top and the new client
				// size from LParam, with 100 added to the height.
				if (container != null)
				{
					GdiNative.A(container.Handle, container.Left, container.Top, GdiNative.C(m.LParam.ToInt32()), GdiNative.c(m.LParam.ToInt32()) + 100, true);
				}
			}
			else if (m.Msg == 534)
			{
				HandleMoving(ref m);
			}
			else if (m.Msg == 162)
			{
				base.Capture = false;
			}
			else if (m.Msg == 16)
			{
				// WM_CLOSE only hides the window; returning before base.WndProc keeps it from
				// being destroyed.
				base.Visible = false;
				return;
			}
			base.WndProc(ref m);
		}

		public int GetToolbarExtent()
		{
			return hostedToolbar.b();
		}

		public G GetToolbarState()
		{
			return hostedToolbar;
		}

		public void ShowToolbar(G toolbar, ArrowStyle style)
		{
			hostedToolbar = toolbar;
			hostedToolbar.iu = this;
			container = new d();
			container.h(true);
			d.c().Add(this);
			container.C().A(toolbar);
			container.Controls.Add(toolbar);
			container.C(style);
			Size size = toolbar.ddl();
			// For example, a preferred width of 100 gives 112; text 40 px wide adds 48, making
			// 160, and ClientSize then adds padding * 2 for 164.
			int width = size.Width + margin * 2;
			if (!string.IsNullOrEmpty(toolbar.Text))
			{
				Size textSize = GdiTextHelper.MeasureText(toolbar.Text, toolbar.Font);
				width += textSize.Width + padding * 4;
			}
			base.Controls.Add(container);
			Point point = Control.MousePosition;
			int num = 0;
			if (!toolbar.F())
			{
				num = borderWidth * 4;
			}
			int adjust = 0;
			if (OsCapabilities.A())
			{
				adjust = -2;
			}
			if (OsCapabilities.B() && !SettingsHelper.dkk())
			{
				adjust = -2;
			}
			base.ClientSize = new Size(width + padding * 2, toolbar.Height + captionHeight + borderWidth * 2 + num + adjust);
			// Opening 10 px up and left of the cursor puts the cursor inside the window.
			GdiNative.A(base.Handle, (IntPtr)(-1), point.X - cursorOffset, point.Y - cursorOffset, base.Width, base.Height, SetWindowPosFlags.NoActivate);
			// The window was created without WS_VISIBLE while Visible already reads true; Mono
			// shows it only on a change of Visible.
			base.Visible = false;
			base.Visible = true;
			Cursor = Cursors.Default;
			dragging = true;
			container.Invalidate();
			Application.DoEvents();
			GdiNative.A(base.Handle, global::d.WindowMessages.O1, 2, GdiNative.B(point.X, point.Y));
		}

		public void ShowAtBounds(G toolbar, Rectangle rc, bool visible)
		{
			hostedToolbar = toolbar;
			container = new d();
			container.h(true);
			d.c().Add(this);
			container.C().A(toolbar);
			container.Controls.Add(toolbar);
			base.Controls.Add(container);
			GdiNative.A(base.Handle, (IntPtr)(-1), rc.Left, rc.Top, rc.Width, rc.Height, (SetWindowPosFlags)0);
			base.Visible = false;
			base.Visible = visible;
			Cursor = Cursors.Default;
			dragging = true;
			container.Invalidate();
			Application.DoEvents();
		}

		/// <summary>
		/// Docks the toolbar when the window is over a strip; what WM_MOVING does, for a window
		/// the toolbar's container moves itself (Mono sends no WM_MOVING).
		/// </summary>
		internal void CheckDock()
		{
			Message m = new Message();
			HandleMoving(ref m);
		}

		private void HandleMoving(ref Message m)
		{
			if (!dragging)
			{
				return;
			}
			int newIndex;
			d target = FindDropTarget(out newIndex);
			if (target == null)
			{
				return;
			}
			container.C().dar(hostedToolbar);
			container.Controls.Remove(hostedToolbar);
			container.h(false);
			d.c().Remove(this);
			base.Visible = false;
			target.Controls.Add(hostedToolbar);
			if (newIndex == -1)
			{
				target.C().A(hostedToolbar);
			}
			else
			{
				target.C().A(0, hostedToolbar);
			}
			target.Invalidate();
			Application.DoEvents();
			dragging = false;
			int wParam = 1;
			Point point = new Point(5, 5);
			// Capture moves to the target, and 513 (WM_LBUTTONDOWN, wParam MK_LBUTTON) goes to it
			// 5 px inside its top-left, or 5 px above its bottom for a lower-half drop, so the
			// held press carries on in the strip.
			if (newIndex == -1)
			{
				point.Y = GdiNative.did(target.Handle).Height - 5;
			}
			GdiNative.H(target.Handle);
			target.Capture = true;
			GdiNative.dje(target.Handle, 513, wParam, GdiNative.B(point.X, point.Y));
		}

		private d FindDropTarget(out int newIndex)
		{
			newIndex = 0;
			Point mousePosition = Control.MousePosition;
			int count = d.Strips().Count;
			for (int num = 0; num < count; num++)
			{
				d candidate = (d)d.Strips()[num];
				if (candidate.fq())
				{
					Rectangle bounds = GdiNative.did(candidate.Handle);
					// For example, a strip at Top 100, Height 30 grows to 98 and 34, with its
					// middle at 115; a cursor at Y 120 gives -1, and one at Y 110 gives 0.
					bounds.Inflate(2, 2);
					if (bounds.Contains(mousePosition))
					{
						int middle = bounds.Top + bounds.Height / 2;
						if (mousePosition.Y > middle)
						{
							newIndex = -1;
						}
						return candidate;
					}
				}
			}
			return null;
		}
	}
}
