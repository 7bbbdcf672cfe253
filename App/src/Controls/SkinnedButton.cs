/*
 * A button drawn from the frames of an ImageStrip, using a frame picked from buttonState, which
 * the mouse and enable handlers update. With fitToSkin on, UpdateRegion builds a window Region
 * from the skin's transparent colour and sizes the control to one frame. It runs when a skin is
 * set, when fitToSkin changes, on a visible change before the region exists, and whenever the skin
 * reports a change. Without a skin or frames a plain outline is drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using Imaging;
using j;

namespace App.Controls{
	public class SkinnedButton : Control{
		public void AddAppearanceChanged(AppearanceChangedHandler value){
			appearanceChanged += value;
		}
		public void RemoveAppearanceChanged(AppearanceChangedHandler value){
			appearanceChanged -= value;
		}
		private AppearanceChangedHandler appearanceChanged;

		// Fields:
		private C2 buttonState = C2.A;
		private ImageStrip skin = null;
		/// <summary>
		/// GDI region handle from the last UpdateRegion; released before a new one is made and when
		/// disposing.
		/// </summary>
		private System.IntPtr regionHandle = IntPtr.Zero;
		/// <summary>
		/// Set once the region is built for the current skin so OnVisibleChanged doesn't rebuild
		/// it; SetSkin clears it for a new skin.
		/// </summary>
		private bool regionCreated = false;
		private bool fitToSkin = true;
		public SkinnedButton(){
			// User painting with double buffering: PaintButton draws all content, and resizing
			// triggers a repaint.
			base.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}
		protected override void Dispose(bool disposing){
			if (disposing){
				// The last region handle is released on disposing (UpdateRegion releases the one
				// before); Region.FromHrgn copied it.
				GdiNative.dhx(regionHandle);
				if (this.skin != null){
					this.skin.RemoveImageChangedHandler (new ImageChangedHandler (this.OnSkinChanged));
				}
			}
            base.Dispose (disposing);
		}
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe){
			base.OnPaint (pe);
			Graphics g = pe.Graphics;
			this.PaintButton(g);
		}
		protected override void OnVisibleChanged(EventArgs e){
			base.OnVisibleChanged (e);
			if (this.Visible && !regionCreated && this.skin != null && this.skin.GetFrameCount() > 0){
				regionCreated = true;
				this.UpdateRegion();
			}
		}
		protected override void OnEnabledChanged(EventArgs e){
			base.OnEnabledChanged (e);
			if (base.Enabled){
				buttonState = C2.A;
			} else {
				// Disabling sets C2.b; OnMouseLeave and OnMouseUp skip their updates while
				// disabled, so that state stays until the control is enabled again.
				buttonState = C2.b;
			}
			this.Invalidate();
		}
		protected override void OnMouseEnter(EventArgs e){
			base.OnMouseEnter (e);
			buttonState = C2.a;
			this.Invalidate();
		}
		protected override void OnMouseLeave(EventArgs e){
			base.OnMouseLeave (e);
			if (base.Enabled){
				buttonState = C2.A;
				this.Invalidate();
			}
		}
		protected override void OnMouseDown(MouseEventArgs e){
			base.OnMouseDown (e);
			buttonState = C2.B;
			this.Invalidate();
		}
		protected override void OnMouseUp(MouseEventArgs e){
			base.OnMouseUp (e);
			if (base.Enabled){
				buttonState = C2.a;
				this.Invalidate();
			}
		}
		protected override bool ProcessMnemonic(char charCode){
			// A matching mnemonic is consumed even when disabled, because true is returned while
			// RaiseClick clicks only when enabled.
			if (IsMnemonic(charCode, this.Text)){
				this.RaiseClick();
				return true;
			}
			return base.ProcessMnemonic (charCode);
		}
		protected virtual void OnAppearanceChanged(Z5 property){
			if (this.appearanceChanged != null){
				appearanceChanged(this, property);
			}
			this.Invalidate();
		}
		public ImageStrip GetSkin()
        {
			return  this.skin;
		}
		public void SetSkin(ImageStrip value)
        {
			if (this.skin != value){
				if (this.skin != null){
					this.skin.RemoveImageChangedHandler (new ImageChangedHandler (this.OnSkinChanged));
				}
				// Clearing the flag lets OnVisibleChanged build the region later if the new skin
				// has no frames yet.
				this.regionCreated = false;
				this.skin = value;
				if (this.skin != null && this.skin.GetFrameCount() > 0){
					regionCreated = true;
					this.UpdateRegion();	
				}
				if (this.skin != null){
					this.skin.AddImageChangedHandler (new ImageChangedHandler (this.OnSkinChanged));
				}
				// With fitToSkin off the control is resized to one frame here; with it on,
				// UpdateRegion does the resize.
				if (this.skin != null && !this.fitToSkin){
					base.Bounds = new Rectangle (base.Bounds.Left, base.Bounds.Top, this.skin.GetFrameSize().Width, this.skin.GetFrameSize().Height);
				}
				this.OnAppearanceChanged(Z5.A);
			}
		}
		public bool GetFitToSkin()
        {
			return fitToSkin;
		}
		public void SetFitToSkin(bool value)
        {
			if (this.fitToSkin != value){
				this.fitToSkin = value;
				// UpdateRegion returns at once when fitToSkin is false, so switching it off leaves
				// the current Region as it is.
				if (this.skin != null && this.skin.GetFrameCount() > 0){
					this.UpdateRegion();	
				}
				this.OnAppearanceChanged(Z5.a);
			}
		}
		private void PaintButton(Graphics g){
			Rectangle clientRect = this.ClientRectangle;
			if (this.skin == null || this.skin.GetFrameCount() == 0){
				g.DrawRectangle (SystemPens.MenuText, clientRect.Left, clientRect.Top, clientRect.Width - 1, clientRect.Height - 1);
				return;
			} else {
				C2 frameState = this.buttonState;
				// The state's integer value is the frame index. States needing more frames than
				// the skin has fall back to C2.A: C2.b needs 4, C2.B 3 and C2.a 2. E.g. after
				// mouse down (C2.B) a 2-frame skin draws C2.A's frame.
				if (this.buttonState == C2.b && this.skin.GetFrameCount() < 4 || this.buttonState == C2.B && this.skin.GetFrameCount() < 3 || this.buttonState == C2.a && this.skin.GetFrameCount() < 2){
					frameState = C2.A;
				}
				this.skin.DrawFrameAt (g, 0, 0, (int)frameState);
			}
		}
		private void UpdateRegion(){
			if (!this.fitToSkin){
				return;
			}
			// Without a transparent colour no region is built; the control is only sized to one
			// frame.
			if (this.skin != null && this.skin.GetTransparentColor() == Color.Empty && this.skin.GetFrameCount() > 0){
				base.Bounds = new Rectangle (base.Bounds.Left, base.Bounds.Top, this.skin.GetFrameSize().Width, this.skin.GetFrameSize().Height);
				return;
			}
			Color maskColor = this.skin.GetTransparentColor();
			int imageCount = this.skin.GetFrameCount();
			// Counting at least one frame keeps the bitmap from being zero wide.
			if (imageCount == 0){
				++imageCount;
			}
			// All frames are drawn side by side over the mask colour; e.g. 4 frames of 20x30 give
			// an 80x30 bitmap with frame i at x 20*i.
			var b = new Bitmap (this.skin.GetFrameSize().Width * imageCount, this.skin.GetFrameSize().Height);
			using (var g = Graphics.FromImage(b)) {
				using (var backBrush = new SolidBrush (maskColor)) {
					g.FillRectangle (backBrush, new Rectangle (0, 0, b.Width, b.Height));
				}
				for (int i = 0; i < this.skin.GetFrameCount(); i++) {
					this.skin.DrawFrameAt (g, i * this.GetSkin().GetFrameSize().Width, 0, i);
				}
			}
			var h = b.GetHbitmap();
			if (this.regionHandle != IntPtr.Zero){
				GdiNative.dhx(this.regionHandle);
			}
			// The temporary HBITMAP and Bitmap are freed once the Region exists. Bounds then
			// shrink to one frame, so only the part of the region over frame 0 lies inside the
			// control.
			this.regionHandle = BitmapUtility.A(h, maskColor, Color.FromArgb(0, 16, 16, 16));
			base.Region = Region.FromHrgn(this.regionHandle);
			GdiNative.dhx(h);
			b.Dispose();
			base.Bounds = new Rectangle(base.Bounds.Left, base.Bounds.Top, this.skin.GetFrameSize().Width, this.skin.GetFrameSize().Height);
		}
		private void RaiseClick(){
			if (base.Enabled){
				base.OnClick(EventArgs.Empty);
			}
		}
		private void OnSkinChanged(ImageStrip imageList, SkinChangeArgs property){
			this.UpdateRegion();
			this.Invalidate();
		}
	}//-Class SkinnedButton-
}
