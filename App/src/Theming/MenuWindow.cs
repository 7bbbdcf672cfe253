namespace App.Theming {
   using System;
   using System.Windows.Forms;
   using System.Runtime.InteropServices;
   using System.Drawing;
   using App.Bands;
   using App.Controls;
   using Imaging;
   using I;
   using d;
   using RectangleConverter = Imaging.RectangleConverter;

   /// <summary>
   /// MenuWindow
   /// </summary>
   internal class MenuWindow : NativeWindow 
   {
   
      #region Fields 
      private IntPtr hMenu;
      private IntPtr hParentMenu;
      private bool systemMenu;
      private bool popup;
      /// <summary>
      /// Window style saved before the menu window borders are removed
      /// </summary>
      private WindowStyle windowStyle;
      /// <summary>
      /// Extended window style saved before the menu window borders are removed
      /// </summary>
      private ExtendedWindowStyle extendedWindowStyle;
      /// <summary>
      /// Offset added to the client area when the non client area is calculated
      /// </summary>
      private Point ncOffset;
      /// <summary>
      /// Off screen buffer to store the menu's image to reduce
      /// flickering
      /// </summary>
      private Bitmap backbuffer;
      /// <summary>
      /// Last position of the menu window received with a
      /// WM_WINDOWPOSCHANGING message
      /// </summary>
      private Point lastWindowLocation;
      private static MenuDrawMode currentDrawState = MenuDrawMode.Default;
      #endregion Fields 

      #region Constructors 
      /// <summary>
      /// Follows one menu window of the menu hMenu; isFrame marks the first (popup) window of a
      /// shortcut menu.
      /// </summary>
      public MenuWindow(IntPtr hMenu, IntPtr hParentMenu, bool systemMenu, bool isFrame) {
         this.hMenu = hMenu;
         this.hParentMenu = hParentMenu;
         this.systemMenu = systemMenu;
         this.popup = isFrame;
         // The client area moves in by the two pixels HandlePrint copies the menu picture in by.
         this.ncOffset = new Point(2, 2);
      }
      #endregion Constructors 

      #region Overridden Methods 
      /// <summary>
      /// Handle messages sent to the menu window from the shortcut menu
      /// </summary>
      /// <param name="m"></param>
      protected override void WndProc(ref Message m) {
         // A message can arrive after the native window is gone; drawing on a dead handle would
         // fail, so it is dropped without reaching the default procedure.
         if (GdiNative.IsWindow(m.HWnd) == 0) {
            return;
         }
         // Handlers that paint the whole window clear this so the default procedure does not paint
         // over them afterwards.
         bool callWndproc = true;
         if (MenuHook.UseLegacyDrawing) {
            #region Legacy drawing
            switch (m.Msg) {
               // Runs before the default procedure so the enlarged size and the tracked location
               // are in the structure it sees.
               case 0x46: //WM_WINDOWPOSCHANGING
                  HandleWindowPosChanging(ref m);
                  break;
               // The default procedure is skipped here because HandlePrint renders the client area
               // itself through WM_PRINTCLIENT.
               case 0x317: // WM_PRINT
                  HandlePrint(ref m);
                  callWndproc = false;
                  break;
               // Falls through to the default procedure after the client rectangle has been moved
               // by ncOffset.
               case 0x83: // WM_NCCALCSIZE
                  HandleNcCalcSize(ref m);
                  break;
               case 0x14: // WM_ERASEBKGND
                  HandleEraseBknd(ref m);
                  callWndproc = false;
                  break;
            }
            #endregion
         } else if (MenuHook.UseModernDrawing) {
            #region Modern drawing
            switch (m.Msg) {
               case 0x14: // WM_ERASEBKGND
                  // While no themed menu is open the standard background is kept, and the default
                  // procedure is still not called a second time.
                  if (!MenuHook.IsActive) {
                     base.WndProc(ref m);
                  } else {
                     HandleWindowEraseBknd(ref m);
                  }
                  callWndproc = false;
                  break;
               case 0x317: // WM_PRINT
                  // The default rendering runs first so the frame drawn by DrawMenu lands on top
                  // of it.
                  base.WndProc(ref m);
                  if (MenuHook.IsActive) {
                     // For WM_PRINT the target device context arrives in WParam.
                     IntPtr hDC = m.WParam;
                     Graphics g = Graphics.FromHdc(hDC);
                     try {
                        DrawMenu(g);
                     } finally {
                        g.Dispose();
                     }
                  }
                  callWndproc = false;
                  break;
            }
            #endregion
         }

         if (callWndproc) {
            base.WndProc(ref m);
         }

      }
      #endregion Overridden Methods 
      #region Properties 

      /// <summary>
      /// Window style of the menu window before the borders were removed
      /// </summary>
      public WindowStyle Style {
         get {
            return windowStyle;
         }
      }
      /// <summary>
      /// Extended window style of the menu window before the borders were removed
      /// </summary>
      public ExtendedWindowStyle ExtendedStyle {
         get {
            return extendedWindowStyle;
         }
      }
      /// <summary>
      /// Drawing mode shared by all the menu windows
      /// </summary>
      internal static MenuDrawMode CurrentDrawState {
         get {
            return currentDrawState;
         }
         set {
            currentDrawState = value;
         }
      }
      /// <summary>
      /// Indicate wether a ShortCutMenu is opened or displayed
      /// </summary>
      public bool IsPopup {
         get {
            return popup;
         }
      }
      /// <summary>
      /// Handle of the menu window
      /// </summary>
      public IntPtr ParentWindow {
         get {
            return hParentMenu;
         }
      }
      #endregion Properties 
       
      #region Methods 

      /// <summary>
      /// Save the window styles and remove the menu window borders
      /// </summary>
      /// <param name="hWnd">Native window handle</param>
      public void AttachToWindow(IntPtr hWnd) {
         // Styles are only saved and changed in legacy mode, so in modern mode the borders stay
         // and RestoreWindowStyles does nothing.
         if (MenuHook.UseLegacyDrawing) {
            // Save the styles
            extendedWindowStyle = (ExtendedWindowStyle)(int)GdiNative.GetWindowLong(Handle, GWL.EXSTYLE);
            windowStyle = (WindowStyle)(int)GdiNative.GetWindowLong(Handle, GWL.STYLE);

            // Remove the borders
            GdiNative.SetWindowLong(hWnd, GWL.STYLE, (int)((long)windowStyle & ~0x00800000L));
            // Clears the extended style bits for the edge and dialog-modal frame so only the
            // painted frame shows.
            GdiNative.SetWindowLong(hWnd, GWL.EXSTYLE, (int)extendedWindowStyle & ~0x00000101);
         }
      }
      /// <summary>
      /// Restore the window styles to their state
      /// before any modification
      /// </summary>
      public void RestoreWindowStyles() {

         if (MenuHook.UseLegacyDrawing) {
            // Writes back exactly the values saved by AttachToWindow; calling this without a prior
            // attach writes default styles.
            GdiNative.SetWindowLong(Handle, GWL.STYLE, (int)(long)windowStyle);
            GdiNative.SetWindowLong(Handle, GWL.EXSTYLE, (int)extendedWindowStyle);
         }
      }

      /// <summary>
      /// Set the values using the specified message
      /// </summary>
      /// <param name="m"></param>
      private void HandleNcCalcSize(ref Message m) {
         // The structure is read, changed and written back in place because the default procedure
         // reads the same memory.
         NcCalcSizeParams ncParams = (NcCalcSizeParams)Marshal.PtrToStructure(m.LParam, typeof(NcCalcSizeParams));

         // Add Nc Area
         ncParams.rgrc0.left += ncOffset.X;
         ncParams.rgrc0.top += ncOffset.Y;
         Marshal.StructureToPtr(ncParams, m.LParam, true);
         // A zero WParam means only one rectangle is valid and zero must be returned; otherwise
         // the returned flags tell the system how to keep the client bits.
         if (m.WParam.ToInt32() == 0) {
            m.Result = IntPtr.Zero;
         } else {
            m.Result = (IntPtr)(1024);
         }
      }
      /// <summary>
      /// Set the values using the specified message
      /// </summary>
      /// <param name="m"></param>
      private void HandleWindowPosChanging(ref Message m) {
         WindowPosition wndpos = (WindowPosition)Marshal.PtrToStructure(m.LParam, typeof(WindowPosition));
         // Each move or resize grows the window by one pixel in both directions to make room for
         // the painted frame.
         wndpos.cx = wndpos.cx + 1;
         wndpos.cy = wndpos.cy + 1;
         Marshal.StructureToPtr(wndpos, m.LParam, true);
         m.Result = IntPtr.Zero;
         // The location is only compared when the no-move flag is clear, since x and y are not
         // meaningful otherwise.
         if ((wndpos.flags & 0x00000002) == 0) {
            // The first real position is only recorded; the buffer is recaptured only when the
            // window has actually moved since.
            if (lastWindowLocation == Point.Empty) {
               lastWindowLocation.X = wndpos.x;
               lastWindowLocation.Y = wndpos.y;
            } else {
               if (lastWindowLocation.X != wndpos.x
                  || lastWindowLocation.Y != wndpos.y) {
                  lastWindowLocation.X = wndpos.x;
                  lastWindowLocation.Y = wndpos.y;
                  SetBackBufferImage();
               }
            }
         }
      }

      /// <summary>
      /// Erase the background and draw the menu
      /// </summary>
      /// <param name="m"></param>
      private void HandleEraseBknd(ref Message m) {
         // The buffer is filled lazily so the first erase still has an image to draw.
         if (backbuffer == null) {
            SetBackBufferImage();
         }
         IntPtr window_hdc = m.WParam;
         Graphics g = Graphics.FromHdc(window_hdc);
         // Outside an active themed menu the area is cleared to the standard control color before
         // the menu is drawn.
         if (MenuHook.IsActive == false) {
            g.Clear(SystemColors.Control);
         }
         DrawMenu();
      }

      /// <summary>
      /// Print the menu window
      /// </summary>
      /// <param name="m"></param>
      private void HandlePrint(ref Message m) {
         IntPtr memDC = m.WParam;

         NativeRect rect = new NativeRect();
         GdiNative.GetWindowRect(Handle, ref rect);
         Rectangle rectangle = RectangleConverter.ToOriginRectangle(rect);
         // Eight pixels are taken off both width and height to leave room for the border drawn
         // around the menu; a 200x150 window gives a 192x142 area.
         int thickness = 8;
         rectangle = new Rectangle(0, 0, rectangle.Width - thickness, rectangle.Height - thickness);

         // The border color follows the theme: control color when not active, the custom border
         // color, or otherwise the menu back color.
         int clr = 0;
         if (MenuHook.IsActive == false) {
            clr = ColorUtility.ToColorRef(SystemColors.Control);
         } else {
            if (MenuState.Appearance == MenuAppearance.Custom) {
               ThemeColors info = MenuState.Colors;
               clr = ColorUtility.ToColorRef(info.BorderColor());
            } else {
               clr = ColorUtility.ToColorRef(ColorUtility.MenuBackColor);
            }
         }

         // The brush is selected only for this rectangle and deleted right after, so the device
         // context gets its previous brush back.
         IntPtr tclr = GdiNative.CreateSolidBrush(clr);
         IntPtr old = GdiNative.SelectObject(memDC, tclr);
         rect = RectangleConverter.ToEdgeRectangle(rectangle);
         GdiNative.DrawRectangle(memDC, rect.left, rect.top, rect.right, rect.bottom);
         GdiNative.SelectObject(memDC, old);
         GdiNative.DeleteObject(tclr);

         // The client area is drawn into a compatible memory bitmap first and copied across in one
         // step.
         IntPtr hdcBmp = GdiNative.CreateCompatibleDC(memDC);
         IntPtr hbmp = GdiNative.CreateCompatibleBitmap(memDC, rectangle.Width, rectangle.Height);
         IntPtr old2 = GdiNative.SelectObject(hdcBmp, hbmp);
         tclr = GdiNative.CreateSolidBrush(clr);
         old = GdiNative.SelectObject(hdcBmp, tclr);
         // Drawing from -1 to right+1 lets the filled rectangle cover the bitmap edges without its
         // one-pixel outline showing.
         GdiNative.DrawRectangle(hdcBmp, -1, -1, rect.right + 1, rect.bottom + 1);
         GdiNative.SelectObject(hdcBmp, old);
         GdiNative.DeleteObject(tclr);
         DrawMenu(memDC);

         // The flags ask for the client area, its children and the background to be drawn into the
         // memory bitmap.
         GdiNative.SendMessage(Handle, WindowMessages.WM_PRINTCLIENT, hdcBmp.ToInt32(), 14);

         // Draw the RemovedItems Rectangle
         Rectangle r = MenuState.RemovedItemsBounds;
         // The line over the removed-items area is drawn only for the popup window, when that area
         // is set and the mode is not Plain.
         if (popup && (r != Rectangle.Empty) && (currentDrawState != MenuDrawMode.Plain)) {
            // get the Borders rectangle
            NativeRect windowRect = new NativeRect();
            GdiNative.GetWindowRect(Handle, ref windowRect);
            Rectangle wRec = RectangleConverter.ToOriginRectangle(windowRect);

            Color c = ColorUtility.BorderColor;
            if (MenuState.Appearance == MenuAppearance.Custom) {
               ThemeColors info = MenuState.Colors;
               c = info.BorderColor();
            }

            IntPtr pen = GdiNative.CreatePen(PenStyle.Solid, 1, ColorUtility.ToColorRef(c));
            IntPtr oldPen = GdiNative.SelectObject(memDC, pen);
            NativeDrawParams ppt = new NativeDrawParams();
            GdiNative.MoveToEx(memDC, wRec.Left + 1, wRec.Top, ref ppt);
            // The line ends four pixels before the width of the removed-items area, matching the
            // gap left by the frame.
            GdiNative.LineTo(memDC, r.Width - 4, wRec.Top);

            GdiNative.SelectObject(memDC, oldPen);
            GdiNative.DeleteObject(pen);
         }

         // The bitmap is copied two pixels in so it sits inside the painted border.
         GdiNative.BitBlt(memDC, 2, 2, rectangle.Width, rectangle.Height, hdcBmp, 0, 0, RasterOperation.SrcCopy);

         // The original bitmap is reselected before the memory bitmap and context are deleted, as
         // GDI requires.
         GdiNative.SelectObject(hdcBmp, old2);
         GdiNative.DeleteObject(hbmp);
         GdiNative.DeleteDC(hdcBmp);
      }

      /// <summary>
      /// Draw the shorcutMenu
      /// </summary>
      private void DrawMenu(){
         IntPtr hdc = GdiNative.GetWindowDC(Handle);
         // Draw the menu item
         Graphics g = Graphics.FromHdc(hdc);
         // Painting uses the whole window device context, so the frame in the non-client area is
         // included; the handle is released afterwards.
         DrawMenu(hdc);
         GdiNative.ReleaseDC(Handle, hdc);
      }

      /// <summary>
      /// Draw the shorcutMenu
      /// </summary>
      /// <remarks>
      /// Use to fill the off screen buffer
      /// </remarks>
      /// <param name="hDC">DeviceContext</param>
      private void DrawMenu(IntPtr hDC) {
         NativeRect rect = new NativeRect();
         GdiNative.GetWindowRect(Handle, ref rect);
         Rectangle rectangle = RectangleConverter.ToOriginRectangle(rect);

         Color clr = MenuState.BackColor;
         if (MenuState.Appearance == MenuAppearance.Alternate) {
            clr = ColorUtility.AlternateBackColor;
         }
         // Minus the rectangle border sizes
         DrawRectangle(hDC, clr, new Rectangle(rectangle.Left, rectangle.Top, rectangle.Width - 4, rectangle.Height - 4));

         // Draw shorcutMenu Borders

         Color borders = ColorUtility.BorderColor;
         Color borders2 = ColorUtility.MenuBackColor;

         if (MenuState.Appearance == MenuAppearance.Custom) {
            ThemeColors info = MenuState.Colors;
            borders = info.BorderColor();
            // With the custom appearance both frame colors use the one border color.
            borders2 = info.BorderColor();
         } else if (MenuState.Appearance == MenuAppearance.Alternate) {
            borders = ColorUtility.AlternateBorderColor;
         }
         if (MenuHook.IsActive == false) {
            // Fill the shorcut
            DrawRectangle(hDC, SystemColors.Control, new Rectangle(rectangle.Left + 1, rectangle.Top + 1, rectangle.Width - 4 - 2, rectangle.Height - 4 - 2));
         } else {
            DrawRectangle(hDC, borders2, new Rectangle(rectangle.Left + 1, rectangle.Top + 1, rectangle.Width - 4 - 2, rectangle.Height - 4 - 2));
         }

         // Draw the rectangle border
         DrawRectangle(hDC, borders, new Rectangle(rectangle.Left + 1, rectangle.Top + 2, rectangle.Left + 1, rectangle.Height - 4 - 4));

         // Draw the RemovedItems Rectangle
         Rectangle r = MenuState.RemovedItemsBounds;
         if (popup && (r != Rectangle.Empty) && (currentDrawState != MenuDrawMode.Plain)) {
            // With the same conditions as in HandlePrint, the top edge over the removed-items area
            // is drawn in the border color.
            DrawRectangle(hDC, borders, new Rectangle(rectangle.Left + 1, rectangle.Top, r.Width - 4, rectangle.Top));
         }
         // The captured image of the menu is drawn last so it sits on top of the frame.
         DrawShortcutBitmap(hDC);
      }

      /// <summary>
      /// Draw the popup menu using a memory dc
      /// </summary>
      /// <param name="hDC">Native DeviceContext</param>
      private void DrawShortcutBitmap(IntPtr hDC) {
         if (backbuffer == null)
            SetBackBufferImage();
         BitmapUtility.DrawBitmap( hDC, backbuffer );
      }
      /// <summary>
      /// Capture a bitmap of the shortcutmenu and
      /// set the offscreenbuffer to the bitmap
      /// </summary>
      private void SetBackBufferImage() {
         // The previous image is disposed before a new one is captured, so only one bitmap is
         // kept.
         if (backbuffer != null)
            backbuffer.Dispose();
         if (MenuHook.UseLegacyDrawing) {
            // Force redraw menu to capture new image
            System.Threading.Thread.Sleep(3);
         }
         // Captured at the last known location, which HandleWindowPosChanging keeps up to date.
         backbuffer = BitmapUtility.CaptureWindow(Handle, lastWindowLocation);
      }
      /// <summary>
      /// Fill a rectangle using native GDI
      /// * Creates a brush
      /// * Fill the rectangle using the brush
      /// * Delete the brush
      /// </summary>
      /// <param name="hDC">Native DeviceContext</param>
      /// <param name="color">Color</param>
      /// <param name="rect">Rectangle</param>
      private void DrawRectangle(IntPtr hDC, Color color, Rectangle rect) {
         int colorRef = ColorUtility.ToColorRef(color);
         IntPtr brush = GdiNative.CreateSolidBrush(colorRef);
         // FillRect already takes the brush; selecting it as well keeps the DC in a known state
         // until it is restored below.
         IntPtr oldHDC = GdiNative.SelectObject(hDC, brush);
         NativeRect rs = RectangleConverter.ToEdgeRectangle(rect);
         GdiNative.FillRect(hDC, ref rs, brush);
         GdiNative.SelectObject(hDC, oldHDC);
         GdiNative.DeleteObject(brush);
      }

      /// <summary>
      /// Draw the menu frame on the window device context
      /// </summary>
      /// <param name="m"></param>
      private void HandleWindowEraseBknd(ref Message m) {
         IntPtr hdc = GdiNative.GetWindowDC(Handle);
         // Uses the whole window device context so the frame in the non-client area can be
         // painted; it is released after the Graphics is disposed.
         using (Graphics g = Graphics.FromHdc(hdc)) {
            DrawMenu(g);
         }
         GdiNative.ReleaseDC(Handle, hdc);
      }

      /// <summary>
      /// Draw the menu frame using GDI+
      /// </summary>
      /// <param name="g">Graphics of the menu window</param>
      private void DrawMenu(Graphics g) {
         RectangleF clip = g.VisibleClipBounds;
         // Three nested rectangles, each one pixel further in and two pixels smaller, because
         // DrawRectangle covers Width+1 by Height+1 pixels; a 100x80 clip gives 99x79, 97x77 and
         // 95x75.
         Rectangle outer = new Rectangle(0, 0, (int)clip.Width - 1, (int)clip.Height - 1);
         Rectangle middle = new Rectangle(1, 1, (int)clip.Width - 3, (int)clip.Height - 3);
         Rectangle inner = new Rectangle(2, 2, (int)clip.Width - 5, (int)clip.Height - 5);

         Color lineColor = ColorUtility.BorderColor;
         Color fillColor = ColorUtility.MenuBackColor;
         Color frameColor = MenuState.BackColor;
         if (MenuState.Appearance == MenuAppearance.Custom) {
            ThemeColors info = MenuState.Colors;
            lineColor = info.BorderColor();
            fillColor = info.BorderColor();
         } else if (MenuState.Appearance == MenuAppearance.Alternate) {
            lineColor = ColorUtility.AlternateLineColor;
            frameColor = ColorUtility.AlternateBackColor;
         }

         using (Pen framePen = new Pen(frameColor)) {
            g.DrawRectangle(framePen, outer);
         }

         // Draw the RemovedItems line
         int removedWidth = MenuState.RemovedItemsBounds.Width;
         // A zero width means no items were removed, so the line is left out.
         if (popup && removedWidth != 0 && currentDrawState != MenuDrawMode.Plain) {
            using (Pen topPen = new Pen(lineColor)) {
               g.DrawLine(topPen, new Point(outer.Left + 1, outer.Top), new Point(outer.Left + removedWidth - 4, outer.Top));
            }
         }

         using (Pen fillPen = new Pen(fillColor)) {
            if (MenuState.Appearance == MenuAppearance.Alternate) {
               // The alternate appearance uses one color for the top line and another for the side
               // lines drawn below.
               lineColor = ColorUtility.AlternateBorderColor;
            }
            using (Pen linePen = new Pen(lineColor)) {
               g.DrawRectangle(fillPen, middle);
               g.DrawLine(linePen, new Point(middle.Left, middle.Top + 1), new Point(middle.Left, middle.Top + middle.Height - 1));
               g.DrawRectangle(fillPen, inner);
               // The short lines at the top and bottom are as wide as the image margin, so the
               // margin column is closed by the frame.
               g.DrawLine(linePen, new Point(inner.Left, inner.Top), new Point(inner.Left + MenuState.ImageMarginWidth, inner.Top));
               g.DrawLine(linePen, new Point(inner.Left, inner.Top), new Point(inner.Left, inner.Top + inner.Height));
               g.DrawLine(linePen, new Point(inner.Left, inner.Top + inner.Height), new Point(inner.Left + MenuState.ImageMarginWidth, inner.Top + inner.Height));
            }
         }
      }
      #endregion Methods 
   }
}
