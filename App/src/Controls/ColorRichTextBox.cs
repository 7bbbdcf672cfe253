/*
 * A RichTextBox that paints its own frame after each WM_PAINT, in a colour picked from mouseState
 * and several flags. The mouse and focus overrides set mouseState and invalidate. Each Set method
 * stores a changed value and goes through OnPropertyChanged, which notifies propertyChanged
 * subscribers and invalidates so the frame is redrawn. When customBorder is false, or
 * BitmapUtility.A(this) returns false, every message goes straight to the base class.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using App.Bands;
using Imaging;
using j;

namespace App.Controls{
	public class ColorRichTextBox : RichTextBox	{
		public void AddPropertyChanged(PropertyChangedHandler8 value) {
			propertyChanged += value;
		}
		public void RemovePropertyChanged(PropertyChangedHandler8 value) {
			propertyChanged -= value;
		}
		private PropertyChangedHandler8 propertyChanged;

		// Fields:
		protected C2 mouseState = C2.A;
		private bool customBorder = true;
		private bool readOnlyColorEnabled = false;
		private bool showFocusBackground = false;
		private bool hoverColorEnabled = false;
		private bool trackSystemColors = true;
		private bool transparentBackground = false;
		private Color focusBackColor = SystemColors.ActiveCaption;
		private Color hoverBackColor = SystemColors.Highlight;
        

		// Constructor:
		public ColorRichTextBox(){
			// Goes through SetFrameStyle, which ignores every value except Fixed3D.
			this.SetFrameStyle(BorderStyle.Fixed3D);
		}

		protected override void OnSystemColorsChanged(EventArgs e){
			base.OnSystemColorsChanged(e);
		}
		protected override void OnMouseEnter(EventArgs e){
			base.OnMouseEnter(e);
			mouseState = C2.a;
			this.Invalidate();
		}
		protected override void OnMouseLeave(EventArgs e){
			base.OnMouseLeave(e);
			// While focus is inside the control, the state set on enter is kept, so the frame
			// keeps that colouring after the pointer leaves; OnLostFocus resets it later.
			if (!base.ContainsFocus){
				mouseState = C2.A;
				this.Invalidate();
			}
		}
		protected override void OnGotFocus(EventArgs e){
			base.OnGotFocus (e);
			mouseState = C2.a;
			this.Invalidate();
		}
		protected override void OnLostFocus(EventArgs e){
			base.OnLostFocus (e);
			// Losing focus resets the state even if the pointer is still over the control, until
			// the next OnMouseEnter.
			mouseState = C2.A;
            this.Invalidate();
		}

		protected override void WndProc(ref Message m){
			// Whenever this check returns false (in a designer), only the base class handles the
			// message.
			if (!BitmapUtility.A(this)){
				base.WndProc (ref m);
				return;
			}
			if (!customBorder){
				base.WndProc (ref m);
				return;
			}
			bool callBase = true;
			const int WmPaint = 0x000F;
			const int WmNcPaint = 0x0085;
			switch (m.Msg) {
				case WmPaint :
					// The base class paints first and DrawBorder then draws over the frame;
					// callBase is cleared so the message isn't passed to the base a second time.
					base.WndProc (ref m);
					this.DrawBorder();
					callBase = false;
					break;

				case WmNcPaint :
					// For a single-line box without scroll bars the non-client paint message is
					// dropped, so the base class never handles it there.
					if (this.ScrollBars == RichTextBoxScrollBars.None && !this.Multiline){
						callBase = false;
					}
					break;
			}
			if (callBase){
				base.WndProc (ref m);
			}
		}//-WndProc-

		/// <summary>
		/// Every setter funnels here: handlers receive the t5 value of the changed setting, and
		/// Invalidate runs even with no handlers so the next paint redraws the frame.
		/// </summary>
		protected virtual void OnPropertyChanged(t5 property){
			if (this.propertyChanged != null){
				this.propertyChanged(this, property);
			}
			this.Invalidate();
		}
		public bool GetTransparentBackground()
        {
			return transparentBackground;
		}
		public void SetTransparentBackground(bool value){
			if (transparentBackground != value){
				transparentBackground = value;
				this.OnPropertyChanged(t5.d);
			}
		}
		public bool GetTrackSystemColors() {
			return trackSystemColors;
		}
		public void SetTrackSystemColors(bool value) {
			if (trackSystemColors != value) {
				trackSystemColors = value;
				this.OnPropertyChanged(t5.D);
			}
		}
		public Color GetHoverBackColor() {
			return hoverBackColor;
		}
		public void SetHoverBackColor(Color value) {
			if (hoverBackColor != value) {
				hoverBackColor = value;
				this.OnPropertyChanged(t5.c);
			}
		}
		private bool ShouldSerializeHoverBackColor() {

			// True only when the value differs from the field's initial SystemColors.Highlight;
			// ResetHoverBackColor goes through the setter, so the change is announced.
			return hoverBackColor != SystemColors.Highlight;
		}
		private void ResetHoverBackColor() {
			this.SetHoverBackColor(SystemColors.Highlight);
		}
		public bool GetHoverColorEnabled() {
			return  hoverColorEnabled;
		}
		public void SetHoverColorEnabled(bool value){
			if (hoverColorEnabled != value){
				hoverColorEnabled = value;
				this.OnPropertyChanged(t5.C);
			}
		}
		public Color GetFocusBackColor() {
			return  focusBackColor;
		}
		public void SetFocusBackColor(Color value){
			if (focusBackColor != value){
				focusBackColor = value;
				this.OnPropertyChanged(t5.b);
			}
		}
		private bool ShouldSerializeFocusBackColor() {
			return focusBackColor != SystemColors.ActiveCaption;
		}
		private void ResetFocusBackColor() {
			this.SetFocusBackColor(SystemColors.ActiveCaption);
		}
		public bool GetShowFocusBackground() {
			return showFocusBackground;
		}
		public void SetShowFocusBackground(bool value){
			if (showFocusBackground != value){
				showFocusBackground = value;
				this.OnPropertyChanged(t5.B);
			}
		}
		public bool GetReadOnlyColorEnabled()	{
			return  readOnlyColorEnabled;
		}
		public void SetReadOnlyColorEnabled(bool value)	{
			if (readOnlyColorEnabled != value){
				readOnlyColorEnabled = value;
				this.OnPropertyChanged(t5.a);
			}
		}
		public bool GetCustomBorder()
        {
			return customBorder;
		}
		public void SetCustomBorder(bool value)
        {
			if (customBorder != value){
				customBorder = value;
				// The native window is recreated before handlers are notified, and RecreateHandle
				// runs only when the value actually changes.
				this.RecreateHandle();
				this.OnPropertyChanged(t5.A);
			}
		}
        public BorderStyle GetFrameStyle()
        {
			return base.BorderStyle;
		}
		public void SetFrameStyle(BorderStyle value)
        {
			// Any other style is ignored without error, so GetFrameStyle keeps returning the
			// previous value.
			if (value == BorderStyle.Fixed3D){
				base.BorderStyle = value;
			}
		}
		private void DrawBorder()
        {
			Rectangle rect = new Rectangle (0, 0, Size.Width, Size.Height);
            Color rectColor = Color.Empty;
			// Disabled always gives ControlDark. With mouseState at C2.a the hover and focus flags
			// decide. At the enum's zero value the colour is BackColor, or focusBackColor when
			// shown and non-empty. Any other state leaves Color.Empty unless the check below
			// applies.
			if (!Enabled){
				rectColor = SystemColors.ControlDark;
			} else if (mouseState == C2.a) {
				// With hover colours enabled the frame takes the hover colour, otherwise the
				// back colour.
				if (!hoverColorEnabled) {
					rectColor = BackColor;
					if (showFocusBackground) {
						rectColor = focusBackColor;
					}
				} else {
					rectColor = hoverBackColor;
					if (readOnlyColorEnabled && base.ReadOnly) {
						rectColor = BackColor;
					}
				}
			} else if (mouseState == 0){
				rectColor = BackColor;
                if (showFocusBackground && focusBackColor != Color.Empty)
                {
					rectColor = focusBackColor;
				}
			}
			// Applied after the choice above: when enabled, with showFocusBackground on and
			// mouseState other than C2.a, focusBackColor wins even if it is Color.Empty.
			if (showFocusBackground && customBorder && mouseState != C2.a && Enabled){
				rectColor = focusBackColor;
			}
            Color backColor = Color.Empty;
			// The fill differs from BackColor only when the control is disabled and uses the
			// default Window colour, which is swapped for Control.
			if (!Enabled){
				if (BackColor == SystemColors.Window){
					backColor = SystemColors.Control;
				} else {
					backColor = BackColor;
				}
			} else {
				backColor = BackColor;
			}
            Color parentbg;
			if (transparentBackground){
				parentbg = SystemColors.Control;
				// Without a parent the surrounding colour falls back to SystemColors.Control.
				if (Parent != null){
					parentbg = Parent.BackColor;
				}
				BitmapUtility.A (this, null, parentbg, rectColor, backColor, 2);
			} else {
				// One call uses a rectColor brush over the whole control rectangle. The same call
				// follows with a backColor brush, after fields A and a are set to 1 and B and b
				// are lowered by 1. Each brush goes to GdiNative.dhx right after use, and the
				// handle from GdiNative.A is passed back through GdiNative.B.
				NativeRect borderRect = Imaging.RectangleConverter.ToEdgeRectangle(rect);
				IntPtr windowDC = GdiNative.A (Handle, IntPtr.Zero, global::i.b.Window | global::i.b.ParentClip);
				IntPtr brush = GdiNative.A (ColorUtility.dga (rectColor));
				GdiNative.a (windowDC, ref borderRect, brush);
				GdiNative.dhx (brush);

				borderRect.A = 1;
				borderRect.a = 1;
				borderRect.B -= 1;
				borderRect.b -= 1;
				brush = GdiNative.A (ColorUtility.dga (backColor));
				GdiNative.a (windowDC, ref borderRect, brush);
				GdiNative.dhx (brush);
				
                GdiNative.B (Handle, windowDC);
			}
		}
        /// <summary>
        /// Calls RichTextBox.WndProc directly, skipping this class's override, so a message sent
        /// here gets none of the frame handling above.
        /// </summary>
        internal void DispatchWndProc(ref Message m) {
			base.WndProc(ref m);
		}
    }
}
