/*
 * A native message handler for the spin-button window of a FlatDomainUpDown that paints the up and
 * down buttons itself and reports clicks to the owner. Every message goes first to the owner's
 * HandleMouseTracking; paint messages are then drawn here instead of by the default procedure, and
 * left-button messages update buttonState and pointClicked. Painting and HitTest-style click
 * handling split the client area with the same formula, so a drawn button and its clickable area
 * match. pointClicked is only meant to last from a press until the next paint that consumes it.
 * The owner's EnabledChanged event resets the state and forces a repaint.
 */
namespace App.Controls
{
    using System;
	using System.Windows.Forms;
	using System.Drawing;

    using Imaging;

    /// <summary>
    /// Message handler for spinner control.
    /// </summary>
    internal class SpinButtonWindow : NativeWindow
    {
        #region Member Variables

        /// <summary>
        /// Win32 message identifiers that WndProc handles itself; every other message falls through
        /// to the default window procedure.
        /// </summary>
        private const int WM_PAINT = 0x000F;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_LBUTTONDBLCLK = 0x0203;

		/// <summary>
		/// Owner control reference.
		/// </summary>
		private FlatDomainUpDown ownerControl;

		/// <summary>
		/// The current state of the spin buttons.
		/// </summary>
		private ArrowState buttonState = ArrowState.Normal;

        /// <summary>
		/// Point that has been clicked in the client area.
		/// </summary>
		private Point pointClicked;
        #endregion

        #region Constructors

        /// <summary>
		/// Initializes a new instance of the SpinButtonWindow class.
		/// </summary>
		public SpinButtonWindow(FlatDomainUpDown parentControl)
		{
            ownerControl = parentControl;
            // The owner is dereferenced right away, so a null parentControl throws here rather
            // than later.
            ownerControl.EnabledChanged += new EventHandler(this.SpinMessageWindow_EnabledChanged);
		}
        #endregion

        #region Public Methods
        /// <summary>
		/// Processes windows messages.
		/// </summary>
		/// <param name="m">Windows Message to process.</param>
		protected override void WndProc(ref Message m)
		{
            // Runs before the switch for every message, so the owner also sees messages this class
            // consumes, such as WM_PAINT.
            ownerControl.HandleMouseTracking(ref m);
            
            switch (m.Msg)
			{
				// WM_PAINT is not passed to base: DoPaintSpinner does its own BeginPaint/EndPaint
				// pair, which is what validates the update region.
				case WM_PAINT:
					DoPaintSpinner(ref m);
					break;

				case WM_LBUTTONDOWN:
					// Default handling runs first; then the press is recorded and the owner is
					// notified on the press itself, not on release.
					base.WndProc(ref m);
					buttonState = ArrowState.Pushed;
                    pointClicked = GdiNative.GetPointFromLParam(m.LParam);
					HandleMouse();
					break;

				// A double-click notifies the owner again but does not set Pushed, so the state
				// stays as the first press left it.
				case WM_LBUTTONDBLCLK:
					base.WndProc(ref m);
                    pointClicked = GdiNative.GetPointFromLParam(m.LParam);
					HandleMouse();
					break;

				case WM_LBUTTONUP:
					base.WndProc(ref m);
					// The screen mouse position is tested against the owner's window rectangle
					// shrunk by 2 pixels per side; e.g. a 20x30 rectangle at (100,100) becomes
					// 16x26 at (102,102). Outside it the buttons drop to Normal unless the owner
					// has focus; inside they stay Hot. No repaint is requested here.
					Point pt = Control.MousePosition;
					Rectangle rect = GdiNative.GetWindowRectangle(ownerControl.Handle);
					rect.Inflate(-2, -2);

					if (!rect.Contains(pt))
					{                        
						if (!ownerControl.Focused)
						{
							buttonState = ArrowState.Normal;
						}
						else
						{
							buttonState = ArrowState.Hot;
						}
					}
                    else
                    {
                        buttonState = ArrowState.Hot;
                    }
					break;
			
				default:
					base.WndProc (ref m);
					break;
			} 
		}

        /// <summary>
        /// Gets or sets the state of the spin buttons.
        /// </summary>
        internal ArrowState ButtonState
        {
            get { return buttonState; }
            set 
            {
                buttonState = value;
                // Repaints on every set, even when the value is unchanged.
                this.Repaint();
            }
        }

        /// <summary>
        /// Updates the display of the spin control.
        /// </summary>
        internal void Repaint()
        {
            // Invalidates the whole client area with erase, which queues a WM_PAINT that comes
            // back through WndProc to DoPaintSpinner.
            GdiNative.InvalidateRect(this.Handle, IntPtr.Zero, 1);
        }
        #endregion

        #region Private Methods
        /// <summary>
		/// Paints the spin buttons.
		/// </summary>
		/// <param name="m">The paint message.</param>
		private void DoPaintSpinner(ref Message m)
		{
			Rectangle rect = GdiNative.GetClientRectangle(this.Handle);
            
			// A zero-sized client area returns before BeginPaint, so nothing is drawn.
			if ((rect.Width == 0) || (rect.Height == 0))
				return;

            NativePaintStruct paintStruct = new NativePaintStruct();
			GdiNative.BeginPaint(this.Handle, ref paintStruct);

            // The owner's Hot focus state promotes Normal to Hot, and the change is kept in the
            // field, not just for this paint.
            if (ownerControl.FocusState == ArrowState.Hot && buttonState == ArrowState.Normal)
            {
                buttonState = ArrowState.Hot;
            }

            // An empty paint rectangle skips drawing, but EndPaint below still pairs with
            // BeginPaint.
            if (paintStruct.rcPaint.Width != 0 && paintStruct.rcPaint.Height != 0)
			{
                Graphics paintGraphics = Graphics.FromHdc(paintStruct.hDC);

				// Drawing goes to an off-screen bitmap of client size, which is copied to the
				// screen in one step and then released.
				BitmapCache bufferCache = new BitmapCache();
				Graphics memoryGraphics = bufferCache.GetGraphics(rect.Width, rect.Height, paintGraphics);
                
				int yBtnMid = rect.Height;
                
				// Each button is height/2 - 1 tall with a 2-pixel gap between them; for height 21
				// the upper button covers rows 0-8, the lower rows 11-19. HandleMouse uses the
				// same formula.
				Rectangle upBtnRect = new Rectangle(rect.Left, rect.Top, rect.Width, yBtnMid / 2 - 1);
                Rectangle downBtnRect = new Rectangle(rect.Left, rect.Top + (yBtnMid / 2 - 1) + 2, rect.Width, yBtnMid / 2 - 1);
				
				// && binds tighter than ||, so this reads (Default style and themes active) or XP
				// style.
				if (ownerControl != null && ownerControl.ArrowStyle == ArrowStyle.Default && GdiNative.IsAppThemed() || ownerControl != null && ownerControl.ArrowStyle == ArrowStyle.XP)
				{	
                    DrawXP(memoryGraphics, rect, upBtnRect, downBtnRect);					
				}
				else
				{
					DrawClassic(memoryGraphics, rect, upBtnRect, downBtnRect);
				}

				bufferCache.DrawTo(paintGraphics, 0, 0);
				bufferCache.Release();
            }
            GdiNative.EndPaint(this.Handle, ref paintStruct);
		}
        
        /// <summary>
        /// Draws the spinner with visual styles.
        /// </summary>
        private void DrawXP(Graphics memoryGraphics, Rectangle clientRect, Rectangle upperRect, Rectangle lowerRect)
		{
            // draw background
            Color backColor = ownerControl.BackColor;
            
            if (!ownerControl.Enabled)
			{
                // The Disabled state is stored in the field, not just used for this paint.
                buttonState = ArrowState.Disabled;
				backColor   = SystemColors.Control;
			}
			using (Brush brush = new SolidBrush(backColor))
			{
                memoryGraphics.FillRectangle(brush, clientRect);
			}

			// The SPIN theme handle is opened lazily and cached on the owner; if opening fails,
			// only the background is drawn and pointClicked is not cleared.
			if (ownerControl.hookHandle == IntPtr.Zero)
			{
				ownerControl.hookHandle = SettingsHelper.OpenThemeData(this.Handle, "SPIN");
			}

			if (ownerControl.hookHandle != IntPtr.Zero)
			{
				ArrowState state = buttonState;

				// The upper button shows Pushed only if the press landed inside it; a press on the
				// other button, or a Hot state, shows this one as Hot.
				if (buttonState == ArrowState.Pushed && upperRect.Contains(pointClicked))
				{
					state = ArrowState.Pushed;
				}
				else if (buttonState == ArrowState.Hot || buttonState == ArrowState.Pushed)
				{
					if (buttonState != ArrowState.Hot || !ownerControl.UseSystemColors || ownerControl.Focused)
					{
						state = ArrowState.Hot;
					}
				}

                // Default style draws the themed SpinUp part; XP style draws a plain button in the
                // owner's back colour, or grey when disabled.
                if (ownerControl != null && ownerControl.ArrowStyle == ArrowStyle.Default)
                {
                    SettingsHelper.DrawThemeBackground(ownerControl.hookHandle, ThemeImages.SpinUp, memoryGraphics, upperRect, state);
				}
				else
				{
					Color color = ownerControl.BackColor;
                    if (!ownerControl.Enabled)
					{
						color = SystemColors.Control;
					}
					BitmapUtility.DrawButton(memoryGraphics, upperRect, state, color);
				}

                // The state is recomputed from buttonState for the lower button by the same rules.
                state = buttonState;
                
                if (buttonState == ArrowState.Pushed && lowerRect.Contains(pointClicked))
				{
					state = ArrowState.Pushed;
				}
				else if (buttonState == ArrowState.Hot || buttonState == ArrowState.Pushed)
				{
					if (buttonState != ArrowState.Hot || !ownerControl.UseSystemColors || ownerControl.Focused)
					{
						state = ArrowState.Hot;
					}
                }

                if (ownerControl != null && ownerControl.ArrowStyle == ArrowStyle.Default)
				{
                    SettingsHelper.DrawThemeBackground(ownerControl.hookHandle, ThemeImages.SpinDown, memoryGraphics, lowerRect, state);
				}
				else
				{
					Color color = ownerControl.BackColor;
                    if (!ownerControl.Enabled)
					{
						color = SystemColors.Control;
					}
					BitmapUtility.DrawButton(memoryGraphics, lowerRect, state, color);
				}
                
                // Only XP style adds the classic arrow glyphs over the self-drawn buttons.
                if (ownerControl != null && ownerControl.ArrowStyle == ArrowStyle.XP)
                {
                    DrawClassicArrows(memoryGraphics, clientRect, upperRect, lowerRect);
                }

				// Clears the press so that later repaints, e.g. from hovering, no longer show a
				// button as pushed.
				pointClicked = Point.Empty;
			}
		}

        /// <summary>
        /// Draws the spinner without visual styles.
        /// </summary>
		private void DrawClassic(Graphics memoryGraphics, Rectangle rc, Rectangle upperRect, Rectangle lowerRect)
		{
			Color backColor = ownerControl.BackColor;
			if (!ownerControl.Enabled)
				backColor = SystemColors.Control;

			using (Brush brush = new SolidBrush(backColor))
			{
				memoryGraphics.FillRectangle(brush, rc);
			}
            
            // A single flag governs the outline of both buttons, so a Hot, unfocused control using
            // system colours loses the outline on both.
            bool focus = true;

            Color upperBrushColor = ownerControl.ButtonBackColor;
            // The pressed button takes ArrowBackColor; a press on the other button, or a Hot
            // state, gives HotColor.
            if (buttonState == ArrowState.Pushed && (upperRect.Contains(pointClicked)))
            {
                upperBrushColor = ownerControl.ArrowBackColor;
            }
            else if (buttonState == ArrowState.Hot || buttonState == ArrowState.Pushed)
			{
				if (buttonState != ArrowState.Hot || !ownerControl.UseSystemColors || ownerControl.Focused)
				{
					upperBrushColor = ownerControl.HotColor;
				}
				else
				{
                    focus = false;
				}
			}

            Color lowerBrushColor = ownerControl.ButtonBackColor;
            if (buttonState == ArrowState.Pushed && (lowerRect.Contains(pointClicked)))
            {
                lowerBrushColor = ownerControl.ArrowBackColor;
            }
            else if (buttonState == ArrowState.Hot || buttonState == ArrowState.Pushed)
			{
				if (buttonState != ArrowState.Hot || !ownerControl.UseSystemColors || ownerControl.Focused)
				{
					lowerBrushColor = ownerControl.HotColor;
				}
				else
				{
                    focus = false;
				}
			}
			
			// With the background override active and the mouse over the control, both buttons are
			// forced Hot and outlined unless pressed.
			if ((ownerControl != null) && (ownerControl.IsBackgroundOverrideActive) && (ownerControl.Hovered) && (buttonState != ArrowState.Pushed))
			{
				buttonState = ArrowState.Hot;
				upperBrushColor = ownerControl.HotColor;
				lowerBrushColor = ownerControl.HotColor;
                focus = true;
			}

			Color arrowColor = ownerControl.FocusColor;
			// Disabled overrides every colour chosen above and stores the Disabled state.
			if (!ownerControl.Enabled)
			{
				buttonState = ArrowState.Disabled;
				arrowColor = SystemColors.ControlDark;
				upperBrushColor = SystemColors.Control;
				lowerBrushColor = SystemColors.Control;
			}

			using (Brush brush = new SolidBrush(upperBrushColor))
			{
				memoryGraphics.FillRectangle(brush, upperRect);
			}

			if (buttonState != ArrowState.Normal)
			{
                if (focus)
                {
                    using (Pen pen = new Pen(arrowColor))
                    {
                        // Width and height are reduced by 1 because a one-pixel GDI+ rectangle
                        // outline covers width+1 by height+1 pixels; this keeps it inside the
                        // button.
                        memoryGraphics.DrawRectangle(pen, upperRect.Left, upperRect.Top, upperRect.Width - 1, upperRect.Height - 1);
                    }
                }
			}

            using (Brush brush = new SolidBrush(lowerBrushColor))
			{
				memoryGraphics.FillRectangle(brush, lowerRect);
			}

			if (buttonState != ArrowState.Normal)
			{
                if (focus)
                {
                    using (Pen pen = new Pen(arrowColor))
                    {
                        memoryGraphics.DrawRectangle(pen, lowerRect.Left, lowerRect.Top, lowerRect.Width - 1, lowerRect.Height - 1);
                    }
                }
			}

			// The press is cleared before the arrows are drawn, matching the themed path.
			pointClicked = Point.Empty;
            DrawClassicArrows(memoryGraphics, rc, upperRect, lowerRect);
		}

        /// <summary>
        /// Arrow dimension are based on the height:
		///		- half height of 6 or less, single pixel
		///		- half height from 7 to 10, width is 3, height is 2
		///		- half height from 11 to 15, width is 5, height is 3
		///		- half height of 16 or more, width is 7, height is 4
        /// </summary>
        private void CalculateDimensions(Rectangle rc, out int arrowWidth, out int arrowHeight)
		{
			arrowWidth  = 1;
			arrowHeight = 1;

			// The size comes from half the whole client height, using integer division; e.g.
			// height 13 gives 6 (single pixel), 21 gives 10 (3x2), 30 gives 15 (5x3) and 32 gives
			// 16 (7x4).
			int height = rc.Height;

			if ((height / 2 > 6) && (height / 2 < 11))
			{
				arrowWidth  = 3;
				arrowHeight = 2;
			}
			else if ((height / 2 >= 11) && (height / 2 < 16))
			{
				arrowWidth  = 5;
				arrowHeight = 3;
			}
			else if (height / 2 >= 16)
			{
				arrowWidth  = 7;
				arrowHeight = 4;
			}
		}
		
        /// <summary>
        /// Draws either a single pixel, or triangles in the up and down positions for the arrows of the spin control.
        /// </summary>
        private void DrawClassicArrows(Graphics g, Rectangle rc, Rectangle upArrowRect, Rectangle downArrowRect)
        {
            int width;
            int height;
            this.CalculateDimensions(rc, out width, out height);

            Color arrowColor = ownerControl.ButtonForeColor;
			if (!ownerControl.Enabled)
			{
				arrowColor = SystemColors.ControlDark;
			}
            
            // single pixel
			if ((width == 1) && (height == 1))
			{
				// Too small for triangles: one pixel is drawn at the centre of each button,
				// sharing the same x.
				int y = upArrowRect.Top + (upArrowRect.Height / 2);
				int x = upArrowRect.Left + (upArrowRect.Width / 2);

				BitmapUtility.DrawPixel(g, arrowColor, x, y);
				
				y = downArrowRect.Top + (downArrowRect.Height / 2);
				BitmapUtility.DrawPixel(g, arrowColor, x, y);
			}
			else
			{
                using (Brush brush = new SolidBrush(arrowColor))
                {
                    BitmapUtility.DrawTriangle(g, upArrowRect, width, height, GlyphHelper.Up, brush);
                    // The down triangle is drawn in a rectangle shifted up by one pixel.
                    Rectangle r = new Rectangle(downArrowRect.Left, downArrowRect.Top - 1, downArrowRect.Width, downArrowRect.Height);
                    BitmapUtility.DrawTriangle(g, r, width, height, GlyphHelper.Down, brush);
                }
			}
        }

        /// <summary>
		/// Notifies the owner about the spin button that was clicked.
		/// </summary>
		private void HandleMouse()
		{
			Rectangle rc = GdiNative.GetClientRectangle(this.Handle);

			int height = rc.Height;
			// Same split as DoPaintSpinner, so a click in the 2-pixel gap (e.g. y = 10 at height
			// 21) hits neither button and notifies nothing.
			Rectangle upperRect = new Rectangle(rc.Left, rc.Top, rc.Width, height / 2 - 1);
			Rectangle lowerRect = new Rectangle(rc.Left, rc.Top + height / 2 - 1 + 2, rc.Width, height / 2 - 1);

			if ((ownerControl != null) && upperRect.Contains(pointClicked))
			{
				// A click in the upper button raises RaiseTextEntered and a click in the lower one
				// raises RaiseValueChanged.
				ownerControl.RaiseTextEntered();
			}
			else if ((ownerControl != null) && lowerRect.Contains(pointClicked))
			{
				ownerControl.RaiseValueChanged();
			}
        }

        /// <summary>
        /// Occurs as a result of the Enabled property of the owner control changing.
        /// </summary>
        private void SpinMessageWindow_EnabledChanged(object sender, System.EventArgs e)
		{
            if (ownerControl != null)
            {
                if (ownerControl.Enabled)
                {
                    // Any Hot or Pushed state is discarded whenever the enabled state flips, and
                    // the buttons are repainted.
                    buttonState = ArrowState.Normal;
                }
                else 
                {
                    buttonState = ArrowState.Disabled;
                }
                this.Repaint();
            }
		}
        #endregion
    }
}
