/*
 * Hosts a DropDownHost's content in a borderless, top-most window with no taskbar entry and a size
 * grip in a strip at the bottom. The content fills the client area inset by one pixel, minus the
 * grip strip when the host's arrow is visible, and is laid out again on every resize and on first
 * showing. The popup closes through the host's RaiseItemChosen, called on deactivation, grip
 * click, Escape, or the hover and click handlers chosen by the host's BorderKind. A captured
 * picker drag resizes the form on left mouse-up and reports the new size back to the host.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Imaging;

namespace App.Controls
{
	internal partial class PopupForm : Form
	{
		// PRIVATE MEMBERS
		internal const Int32 GripAreaHeight = 21;
		private const Int32 m_GRIP_WIDTH = 16;
		private const Int32 m_GRIP_HEIGHT = 16;

		private const Int32 m_BORDER = 2;
		private const Int32 m_PADDING_V = 14;
		private const Int32 m_PADDING_H = 14;
		/// <summary>
		/// Lower size limit in both directions; a drag to this size or below leaves that dimension
		/// unchanged.
		/// </summary>
		private const Int32 m_MINSIZE = 40;

		private const Int32 WM_DESTROY = 0x0002;
		private const Int32 WM_ACTIVATE = 0x0006;
		private const Int32 WM_THEMECHANGED = 0x031A;

		internal Control ParentControl;

		private DropDownHost m_Popup;

		private Rectangle rectFull;
		private Rectangle rectPicker;

		private IntPtr handleThemeLibrary = IntPtr.Zero;
		internal SizeGrip Grip = new SizeGrip();
		private Point m_StartPoint = Point.Empty;

		private Boolean m_PickerCaptured = false;

		private Int32 offsetX = -1;
		private Int32 offsetY = -1;
		private Int32 offsetWidth = -1;
		private Int32 offsetHeight = -1;

		private Boolean InitialSizeChagned = false;

		// CONSTRUCTORS
		public PopupForm(DropDownHost popupControl, Control parentControl)
		{
			m_Popup = popupControl;
			ParentControl = parentControl;
			SetStyle(ControlStyles.DoubleBuffer|ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.ResizeRedraw, true);
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.Manual;
			this.TopMost = true;
			this.ShowInTaskbar = false;

			this.BackColor = SystemColors.Window;

			// Monitor DEACTIVATION
			this.Deactivate += new EventHandler(this.Control_Deactivate);

			// Setup sizing grip
			this.Grip.CursorKind = GripCursor.Resize;
			this.Grip.Size = new Size(14,14);
			this.Grip.Click += new EventHandler(this.Grip_Click);
			this.Grip.IsSelected = false;
			this.Controls.Add(this.Grip);
			// Creates the window handle immediately, in the constructor.
			this.CreateHandle();
		}

		// FINALIZATION
		protected override void Dispose(Boolean disposing)
		{
			if (disposing == true)
			{
				// Cleanup event hooks     
				this.Deactivate -= new EventHandler(this.Control_Deactivate);

				// Releases the theme library handle held by the form, if any.
				if (this.handleThemeLibrary != IntPtr.Zero)
					global::I.SettingsHelper.FreeLibrary(handleThemeLibrary);
			}
			base.Dispose(disposing);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
		}

		protected override void SetBoundsCore(Int32 x, Int32 y, Int32 width, Int32 height, BoundsSpecified specified)
		{
			// Pass on to base class first
			base.SetBoundsCore(x, y, width, height, specified);

			// Update grip position
			Rectangle rect = base.ClientRectangle;
			// Vertically centres the grip in the bottom strip, one pixel up: with a 100-pixel
			// client height and the 14-pixel grip, y = 100 - 21 + 3 - 1 = 81, and x is 6 from the
			// left edge.
			Int32 newY = rect.Bottom - PopupForm.GripAreaHeight + (PopupForm.GripAreaHeight - this.Grip.Height) / 2 - 1;
			this.Grip.Bounds = new Rectangle(rect.Left + m_PADDING_H - 8, newY, this.Grip.Width, this.Grip.Height);
		}

		// PAINTING OPERATIONS
		// Paint the Border
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			PaintFrame(e.Graphics);
		}
		
		// MOUSE EVENTS
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (e.Button == MouseButtons.Left && this.m_PickerCaptured == true)
			{
				// Deltas are measured from the pointer position recorded when the drag began;
				// offsetX of 10 and e.X 40 give 30.
				Int32 deltaX = e.X - this.offsetX;
				Int32 deltaY = e.Y - this.offsetY;

				if (this.m_Popup.GetLayout() == Alignment.Default)
				{
					global::j.GdiNative.DisableRedraw(this.Handle);
					Rectangle[] areas = new Rectangle[1];
					areas[0] = rectPicker;
					BitmapUtility.DrawFrames(areas, this.m_Popup.GetArrowColor());

					// Snap back to origional size?						
					if (rectPicker.Width > m_MINSIZE)
					{
						this.Width = rectPicker.Width;
					}
					if (rectPicker.Height > m_MINSIZE)
					{
						this.Height = rectPicker.Height;
					}
				}
				else
				{
					// Resize to expand only
					if (this.offsetWidth + deltaX > m_MINSIZE)
						this.Width = this.offsetWidth + deltaX;

					if (this.offsetHeight + deltaY > m_MINSIZE)
						this.Height = this.offsetHeight + deltaY;
				}

				// The host's stored content size is updated only when a parent control is
				// attached.
				if (ParentControl != null)
				{
					m_Popup.SetContentWidth(this.Width);
					m_Popup.SetContentHeight(this.Height);
				}
				// Clears the drag state so that the next mouse-up does nothing until a new
				// capture.
				this.offsetX = -1;
				this.offsetY = -1;
				this.offsetWidth = -1;
				this.offsetHeight = -1;
				rectPicker = Rectangle.Empty;
				this.m_PickerCaptured = false;
			}
		}

		// SIZE EVENTS
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			LayoutContent();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			// The flag is never cleared, so only the first showing triggers this layout.
			if (Visible && !InitialSizeChagned)
			{
				InitialSizeChagned = true;

				LayoutContent();
			}
		}

		// CUSTOM MESSAGE PROCESSING
		// Handle messages before they end up in the wrong window procedures
		protected override void WndProc(ref Message message)
		{
			// While BitmapUtility reports that the form cannot process messages (in a designer),
			// only the base handling runs.
			if (!BitmapUtility.CanProcessMessages(this))
			{
				base.WndProc(ref message);
				return;
			}
			
			// Ignore WM_DESTROY
			if (message.Msg == WM_DESTROY)
			{
				// Returning without calling base means the base window procedure never sees this
				// message.
				return;
			}
			else if (message.Msg == WM_ACTIVATE && !this.Visible && ParentControl != null && m_Popup.autoHide)
			{
				// When the popup is clicked, it steals the focus away from the original control
				// Force the focus back to the original control as soon as possible
				ParentControl.Focus();
				// Clearing autoHide makes this refocus happen once; later WM_ACTIVATE messages go
				// to the base handler.
				m_Popup.autoHide = false;
				return;
			}

			// Let base class do most of the work
			base.WndProc(ref message);

			switch (message.Msg)
			{
				case WM_THEMECHANGED:
					// Close/unload Theme library handle
					if (handleThemeLibrary != IntPtr.Zero)
					{
						global::I.SettingsHelper.FreeLibrary(handleThemeLibrary);
						// Zeroing the handle keeps Dispose from freeing it a second time.
						handleThemeLibrary = IntPtr.Zero;
					}
					break;
			}
		}

		// PROTECTED PROPERTIES
		protected override Size DefaultSize
		{
			get
			{
				return new Size(100,100);
			}
		}

		// Receiving the deactivation of the control
		private void Control_Deactivate(Object sender, EventArgs e)
		{
			Point mouse = Control.MousePosition;
			if (ParentControl != null)
			{
				// Point.Empty reports a close with no chosen location; nothing happens without a
				// parent control.
				this.m_Popup.RaiseItemChosen(Point.Empty);
			}
		}

		// Close the picker
		private void Grip_Click(Object sender, EventArgs e)
		{
			this.m_Popup.RaiseItemChosen(Point.Empty);
		}

		// INTERNAL METHODS (Called by the owner)
		// Adjust positions and sizes of the hosted content
		internal void LayoutContent()
		{
			// Inflating by -1 leaves a one-pixel frame: a 100 by 100 client area gives content at
			// (1,1) sized 98 by 98, or 98 by 77 when the grip strip is reserved.
			Rectangle rect = base.ClientRectangle;
			rect.Inflate(-1,-1);

			if (this.m_Popup.GetContent() != null)
			{
				if (this.m_Popup.ArrowVisible() == true)
				{
					this.m_Popup.GetContent().Bounds = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height - PopupForm.GripAreaHeight);
				}
				else
				{
					this.m_Popup.GetContent().Bounds = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
				}
			}
		}

		// Check current mouse position
		internal void HandleHoverMove(Object sender, EventArgs e)
		{
			// Reports the pointer position in this form's client coordinates, but only for the
			// Default border kind.
			if (this.m_Popup.GetBorder() == BorderKind.Default)
			{
				Point loc = Control.MousePosition;
				loc = this.PointToClient(loc);
				this.m_Popup.RaiseItemChosen(loc);
			}
		}

		// Check current mouse position
		internal void HandleHoverEnter(Object sender, EventArgs e)
		{
			// Same as HandleHoverMove, but only for the Hover border kind.
			if (this.m_Popup.GetBorder() == BorderKind.Hover)
			{
				Point loc = Control.MousePosition;
				loc = this.PointToClient(loc);
				this.m_Popup.RaiseItemChosen(loc);
			}
		}

		internal void HandleKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape && ParentControl != null)
			{
				m_Popup.RaiseItemChosen(Point.Empty);
			}
		}

		/// <summary>
		/// The point is in the coordinates of the control that raised the event; the button must
		/// match the border kind, left for LeftClick and right for RightClick.
		/// </summary>
		internal void HandleMouseSelect(object sender, MouseEventArgs e)
		{
			Point pt = new Point(e.X, e.Y);

			if (this.m_Popup.GetBorder() == BorderKind.LeftClick && e.Button == MouseButtons.Left)
			{
				this.m_Popup.RaiseItemChosen(pt);
				return;
			}
			if (this.m_Popup.GetBorder() == BorderKind.RightClick && e.Button == MouseButtons.Right)
			{
				this.m_Popup.RaiseItemChosen(pt);
			}
		}

		internal Boolean IsInDesignMode()
		{
			// Exposes the protected DesignMode flag to the owning code.
			return base.DesignMode;
		}
	}
}
