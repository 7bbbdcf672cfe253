/*
 * Shows a Bitmap in the control and scrolls it with two child scroll bars. RefreshImage sizes the
 * bars from the image and client size and resets the view to the origin. OnPaint passes the GDI
 * handle made in SetImage, with offsetX and offsetY, to BitmapUtility.A. Scroll-bar events and the
 * mouse wheel reach the ScrollUp, ScrollDown, ScrollLeft and ScrollRight handlers, which update an
 * offset from the bar, pass a distance to GdiNative.A, then draw one strip from the Bitmap. The
 * int overloads let the same handlers serve MouseWheelHandler events.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Security.Permissions;
using App.Bands;
using Imaging;
using j;

namespace App.Controls{
	[DefaultEvent("PropertyChange")]
	[ToolboxItem(true)]
	public class ScrollingImageBox : BorderedControl{
		public void AddScrolled(ScrollEventHandler value){
			scrolled += value;
		}
		public void RemoveScrolled(ScrollEventHandler value){
			scrolled -= value;
		}
		private ScrollEventHandler scrolled;

		public ScrollingImageBox(){
			// 8x8 is the value that ShouldSerializeTileSize and ResetTileSize compare against;
			// RefreshImage uses its width and height as the bars' small change.
			this.tileSize = new Size(8, 8);
			this.verticalScrollBar = new SkinnedScrollBar(this);
			this.horizontalScrollBar = new ArrowScrollBar(this);
			// Vertical events go to ScrollUp or ScrollDown and horizontal ones to ScrollLeft or
			// ScrollRight; the int overloads take the MouseWheelHandler events and drop their
			// argument.
			this.verticalScrollBar.UpButtonClicked += new EventHandler(this.ScrollUp);
			this.verticalScrollBar.DownButtonClicked += new EventHandler(this.ScrollDown);
			this.verticalScrollBar.DragStarted += new EventHandler(this.ScrollUp);
			this.verticalScrollBar.DragEnded += new EventHandler(this.ScrollDown);
			this.verticalScrollBar.Scrolled += new MouseWheelHandler(this.ScrollUp);
			this.verticalScrollBar.ThumbDragged += new MouseWheelHandler(this.ScrollDown);
			this.horizontalScrollBar.DecrementClicked += new EventHandler(this.OnLeftButtonClicked);
			this.horizontalScrollBar.IncrementClicked += new EventHandler(this.OnRightButtonClicked);
			this.horizontalScrollBar.DragStarted += new EventHandler(this.ScrollLeft);
			this.horizontalScrollBar.DragEnded += new EventHandler(this.ScrollRight);
			this.horizontalScrollBar.ThumbMoved += new MouseWheelHandler(this.ScrollLeft);
			this.horizontalScrollBar.TrackMoved += new MouseWheelHandler(this.ScrollRight);
		}

		// Fields:
		private Bitmap image;
		/// <summary>
		/// GDI bitmap made from image by GetHbitmap in SetImage and passed to BitmapUtility.A in
		/// OnPaint; IntPtr.Zero while no image is set.
		/// </summary>
		private System.IntPtr imageHandle;
		private SkinnedScrollBar verticalScrollBar;
		private ArrowScrollBar horizontalScrollBar;
		private SkinnedScrollBar alternateVerticalScrollBar;
		private ArrowScrollBar alternateHorizontalScrollBar;
		private System.Drawing.Size tileSize;
		/// <summary>
		/// Scroll position in image pixels, read from the bars' d() in the scroll handlers and
		/// reset to 0 by RefreshImage.
		/// </summary>
		private int offsetX;
		private int offsetY;
		protected override void OnPaint(PaintEventArgs pe){
			base.OnPaint (pe);
			Graphics g = pe.Graphics;
			Rectangle rect = base.ClientRectangle;
			// The whole client area is filled with the Control colour first, so that colour shows
			// wherever the image isn't drawn.
			g.FillRectangle (SystemBrushes.Control, rect);
			if (this.image != null){
				// The area loses deltaW in width only while the vertical bar shows, and deltaH in
				// height only while the horizontal bar shows; e.g. a 100x100 client with only the
				// horizontal bar visible and E() at 16 gives 100x84.
				int deltaW = horizontalScrollBar.e();
				int deltaH = horizontalScrollBar.E();
				if (!verticalScrollBar.Visible){
					deltaW = 0;
				}
				if (!horizontalScrollBar.Visible){
					deltaH = 0;
				}
				BitmapUtility.A (g, new Rectangle (0, 0, rect.Width - deltaW, rect.Height - deltaH), this.offsetX, this.offsetY, this.imageHandle);
			}
		}//-OnPaint-
		protected override void OnMouseDown(MouseEventArgs e){
			base.OnMouseDown (e);
			if (e.Button == MouseButtons.Right){
				this.Focus();
			}
		}
		protected override void OnHandleCreated(EventArgs e){
			base.OnHandleCreated (e);
            // The bars join Controls only when a handle is created, not in the constructor.
            base.Controls.AddRange(new Control[] { horizontalScrollBar, verticalScrollBar });
        }
		protected override void OnSizeChanged(EventArgs e){
			base.OnSizeChanged (e);
			this.RefreshImage();
		}
		protected override void OnVisibleChanged(EventArgs e){
			base.OnVisibleChanged (e);
			if (this.Visible){
				this.RefreshImage();
			}
		}
		protected override void WndProc(ref Message message){
			bool callBase = true;
			const int WmMouseWheel = 0x020A;
			switch (message.Msg) {
				case WmMouseWheel :
					// The wheel message never reaches the base class; OnWndMouseWheel does all the
					// work.
					this.OnWndMouseWheel (ref message);
					callBase = false;
					break;
			}
			if (callBase){
				base.WndProc (ref message);
			}
		}
		protected virtual void OnImageLayoutChanged(V5 property){
			if (this.scrolled != null){
				// Subscribers always receive ScrollEventType.First with value 0, whatever V5 value
				// was passed.
				scrolled(this, new ScrollEventArgs(ScrollEventType.First, 0));
			}
			this.Invalidate();
		}
		protected override Size DefaultSize{
			get{
				return new Size(100, 100);
			}
		}
		public SkinnedScrollBar GetVerticalScrollBar(){
			return  this.verticalScrollBar;
		}
		public ArrowScrollBar GetHorizontalScrollBar(){
			return  this.horizontalScrollBar;
		}
		public Bitmap GetImage(){
			return  this.image;
		}
		public void SetImage(Bitmap value){
			// The Bitmap reference is kept, and imageHandle is a separate GDI copy: later edits to
			// the same Bitmap object don't reach it, because assigning the same object again
			// returns here at once.
			if (this.image != value){
				this.image = value;
				// A new GDI bitmap handle is made on every assignment; the previous handle is
				// released first.
				GdiNative.DeleteObject(this.imageHandle);
				this.imageHandle = this.image != null ? this.image.GetHbitmap() : IntPtr.Zero;	
				// RefreshImage runs before notification, so handlers see bars and offsets already
				// reset.
				this.RefreshImage();
				this.OnImageLayoutChanged(V5.A);
			}
		}
		public Size GetTileSize(){
			return  this.tileSize;
		}
		public void SetTileSize(Size value){
			// Compared by width and height, so an equal size causes no refresh or notification.
			if (this.tileSize.Width != value.Width || this.tileSize.Height != value.Height){
				this.tileSize = value;
				this.RefreshImage();
				this.OnImageLayoutChanged (V5.a);
			}
		}
		private bool ShouldSerializeTileSize() {
			// True only when the size differs from the constructor's 8x8; ResetTileSize restores
			// it through SetTileSize, so the bars are refreshed and listeners notified.
			if (this.tileSize.Width != 8 || this.tileSize.Height != 8) {
				return true;
			}
			return false;
		}
		private void ResetTileSize() {
			this.SetTileSize (new Size (8, 8));
		}
		private void RefreshImage(){
			// Nothing changes when there is no image or the client area has zero width or height;
			// bars and offsets keep their old values.
			if (this.image != null){
				if (this.ClientRectangle.Width != 0){
					if (this.ClientRectangle.Height != 0){
						// A bar shows only when the image is larger than the client area in its
						// direction; e.g. a 300x80 image in a 100x100 client shows the horizontal
						// bar and hides the vertical one.
						if (this.image.Width <= this.ClientRectangle.Width){
							this.horizontalScrollBar.Visible = false;
						} else {
							this.horizontalScrollBar.Visible = true;
						}
						if (this.image.Height <= this.ClientRectangle.Height){
							this.verticalScrollBar.Visible = false;
						} else {
							this.verticalScrollBar.Visible = true;
						}
						// SetDirty gets true only when both bars are visible at once.
						if (this.verticalScrollBar.Visible && this.horizontalScrollBar.Visible) {
							this.horizontalScrollBar.SetDirty (true);
							this.verticalScrollBar.SetDirty (true);
						} else {
							this.horizontalScrollBar.SetDirty (false);
							this.verticalScrollBar.SetDirty (false);
						}
						if (this.horizontalScrollBar.Visible){
							// Large change is the client width less horizontalScrollBar.E(),
							// counted only while the vertical bar is also visible. E.g. width 100
							// and E() 16 with both bars gives 84. The range runs from 0 to the
							// image width, and the small change is the tile width.
							int deltaH = this.horizontalScrollBar.E();
							if (!this.verticalScrollBar.Visible){
								deltaH = 0;
							}
							int newWidth = this.ClientRectangle.Width - deltaH;
							this.horizontalScrollBar.SetValue (0);
							this.horizontalScrollBar.SetMinimum (0);
							this.horizontalScrollBar.SetMaximum (this.image.Width);
							this.horizontalScrollBar.SetLargeChange (newWidth);
							this.horizontalScrollBar.SetSmallChange (this.tileSize.Width);
							this.horizontalScrollBar.Invalidate();
						}
						if (this.verticalScrollBar.Visible){
							int deltaW = this.verticalScrollBar.e();
							if (!this.horizontalScrollBar.Visible){
								deltaW = 0;
							}
							int newHeight = this.ClientRectangle.Height - deltaW;
							// Mirrors the horizontal setup with verticalScrollBar.e() and heights.
							// Both bars go back to value 0, matching the offsets reset just below.
							this.verticalScrollBar.SetValue (0);
							this.verticalScrollBar.SetMinimum (0);
							this.verticalScrollBar.SetMaximum (this.image.Height);
							this.verticalScrollBar.SetLargeChange (newHeight);
							this.verticalScrollBar.SetSmallChange (this.GetTileSize().Height);
							this.verticalScrollBar.Invalidate();
						}
						this.offsetX = 0;
						this.offsetY = 0;
					}
				}
			}
		}//-RefreshImage()-
        private void ScrollUp(object sender, EventArgs e)
        {
            // offsetY comes from d(), and the strip height from the gap between h() and d(); e.g.
            // d() 40 and h() 32 give offsetY 40 and an 8-pixel strip at the top of the client,
            // filled from the image at y 40.
            this.offsetY = this.verticalScrollBar.d();
            int cax = Math.Abs(this.verticalScrollBar.h() - this.verticalScrollBar.d());
            Rectangle sourceRect = new Rectangle(0, 0, this.ClientRectangle.Width, cax);
            Rectangle destRect = new Rectangle(this.offsetX, this.offsetY, this.ClientRectangle.Width, cax);
            this.ScrollImageVertically(cax, sourceRect, destRect);
        }
        private void ScrollDown(object sender, EventArgs e)
        {
            // The horizontal bar's height is excluded from the bottom strip only when that bar is
            // visible, mirroring the check in ScrollRight.
            int barHeight = this.horizontalScrollBar.Height;
            if (!this.horizontalScrollBar.Visible)
            {
                barHeight = 0;
            }
            // With d() 40, h() 32, a client bottom of 100 and a 16-pixel horizontal bar, the strip
            // is 8 high at y 76 and is filled from image y 116 (40 + 76); the distance is passed
            // on negated.
            this.offsetY = this.verticalScrollBar.d();
			int cax = Math.Abs(this.verticalScrollBar.h() - this.verticalScrollBar.d());
			Rectangle sourceRect = new Rectangle (0, this.ClientRectangle.Bottom - cax - barHeight, this.ClientRectangle.Width, cax);
			Rectangle destRect = new Rectangle (this.offsetX, this.offsetY + (this.ClientRectangle.Bottom - cax - barHeight), this.ClientRectangle.Width, cax);
            this.ScrollImageVertically(-cax, sourceRect, destRect);
        }
        private void ScrollUp(object sender, int delta)
        {
            this.ScrollUp(sender, EventArgs.Empty);
        }
        private void ScrollDown(object sender, int delta)
        {
            this.ScrollDown(sender, EventArgs.Empty);
        }
        /// <summary>
        /// The caller's sourceRect, a client-area strip, arrives here as destRect. Its destRect,
        /// the image region at the current offsets, arrives as sourceRect. DrawImage copies that
        /// region into the strip. delta is GdiNative.A's third argument with 0 as the second, and
        /// nothing happens without an image.
        /// </summary>
        private void ScrollImageVertically(int delta, Rectangle destRect, Rectangle sourceRect)
        {
            if (this.image == null)
                return;
			NativeRect rect = Imaging.RectangleConverter.ToEdgeRectangle (this.ClientRectangle);
			NativeRect updateRect = default(NativeRect);
			GdiNative.A (base.Handle, 0, delta, ref rect, ref rect, IntPtr.Zero, ref updateRect, global::J.c.A);
			
			// Drawing happens here, outside OnPaint, with a Graphics created and disposed on each
			// call.
			var g = Graphics.FromHwnd(this.Handle);
            g.DrawImage(this.image, destRect, sourceRect, GraphicsUnit.Pixel);
            g.Dispose();
        }
        private void ScrollLeft(object sender, EventArgs e)
        {
            // Horizontal twin of ScrollUp: offsetX comes from d(), and a strip cax wide at the
            // left edge is filled from the image at the current offsets.
            this.offsetX = this.horizontalScrollBar.d();
			int cax = Math.Abs(this.horizontalScrollBar.h() - this.horizontalScrollBar.d());
			Rectangle sourceRect = new Rectangle (0, 0, cax, this.ClientRectangle.Height);
			Rectangle destRect = new Rectangle (this.offsetX, this.offsetY, cax, this.ClientRectangle.Height);
            this.ScrollImageHorizontally(cax, sourceRect, destRect);
        }
        private void ScrollRight(object sender, EventArgs e)
        {
            // The strip ends left of the vertical bar while that bar is visible; e.g. right edge
            // 100, bar 16 and cax 8 put the strip at x 76, read from image x offsetX + 76.
            int barWidth = this.verticalScrollBar.Width;
            if (!this.verticalScrollBar.Visible)
            {
                barWidth = 0;
            }
            this.offsetX = this.horizontalScrollBar.d();
			int cax = Math.Abs(this.horizontalScrollBar.h() - this.horizontalScrollBar.d());
			Rectangle sourceRect = new Rectangle (this.ClientRectangle.Right - cax - barWidth, 0, cax, this.ClientRectangle.Height);
			Rectangle destRect = new Rectangle (this.offsetX + (this.ClientRectangle.Right - cax - barWidth), this.offsetY, cax, this.ClientRectangle.Height);
            this.ScrollImageHorizontally(-cax, sourceRect, destRect);
        }
        private void ScrollLeft(object sender, int delta)
        {
            this.ScrollLeft(sender, EventArgs.Empty);
        }
        private void ScrollRight(object sender, int delta)
        {
            this.ScrollRight(sender, EventArgs.Empty);
        }
        private void OnLeftButtonClicked(object sender, EventArgs e)
        {
            // Decrement and increment clicks map straight to ScrollLeft and ScrollRight.
            this.ScrollLeft(sender, e);
        }
        private void OnRightButtonClicked(object sender, EventArgs e)
        {
            this.ScrollRight(sender, e);
        }
        private void ScrollImageHorizontally(int delta, Rectangle destRect, Rectangle sourceRect)
        {
            if (this.image == null)
                return;
			// Same as ScrollImageVertically, but the distance is GdiNative.A's second argument and
			// 0 its third.
			NativeRect rect = Imaging.RectangleConverter.ToEdgeRectangle (this.ClientRectangle);
			NativeRect updateRect = default(NativeRect);
			GdiNative.A (base.Handle, delta, 0, ref rect, ref rect, IntPtr.Zero, ref updateRect, global::J.c.A);
			
            var g = Graphics.FromHwnd(this.Handle);
            g.DrawImage(this.image, destRect, sourceRect, GraphicsUnit.Pixel);
            g.Dispose();
        }//-ScrollImageHorizontally-
        private void OnWndMouseWheel(ref Message m)
        {
            int delta = GdiNative.GetWheelDelta(m.WParam);
			// A negative delta sets the bar to d() + f() and calls ScrollDown. Zero and positive
			// deltas subtract f() and call ScrollUp. E.g. d() 40 and f() 8 give 48 for a negative
			// delta and 32 otherwise.
			if (delta < 0){
				this.verticalScrollBar.SetValue (this.verticalScrollBar.d() + this.verticalScrollBar.f());
				this.ScrollDown (this, EventArgs.Empty);
			} else {
				this.verticalScrollBar.SetValue (this.verticalScrollBar.d() - this.verticalScrollBar.f());
				this.ScrollUp (this, EventArgs.Empty);
			}
		}//-OnWndMouseWheel()-
	}//-class ScrollingImageBox-
}
