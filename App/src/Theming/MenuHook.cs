namespace App.Theming {
   using System;
   using System.Collections;
   using System.Drawing;
   using System.Windows.Forms;
   using System.Runtime.InteropServices;
   using App.Bands;

   /// <summary>
   /// Follows the menu windows with a hook and attaches
   /// a MenuWindow to each of them
   /// </summary>
   internal class MenuHook
   {
   
      #region Fields 

      /// <summary>
      /// Message sent to a menu window to size it
      /// </summary>
      private const int MN_SIZEWINDOW = 482;
      /// <summary>
      /// The menu handle
      /// </summary>
      private static IntPtr shortcutMenu;
      /// <summary>
      /// Menu window handle
      /// </summary>
      private static IntPtr parentMenu;
      /// <summary>
      /// Indicates whether the opened menu is a system menu
      /// </summary>
      private static bool systemMenu;
      private static bool menuFrame;
      private static bool activate;
      internal static bool UseLegacyDrawing;
      internal static bool UseModernDrawing;
      private static bool cancel;
      /// <summary>
      /// The hook
      /// </summary>
      private static MenuHookChain hookChain;
      /// <summary>
      /// Collection of all opened menu windows
      /// </summary>
      private ArrayList handleCollection = new ArrayList();

      #endregion Fields 
       
      #region Constructors 

      /// <summary>
      /// Constructor.
      /// </summary>
      static MenuHook() {
         // The fields are all reset first, then the drawing modes are read from the OS
         // capabilities, so both modes can be false.
         shortcutMenu = IntPtr.Zero;
         parentMenu = IntPtr.Zero;
         systemMenu = false;
         menuFrame = false;
         activate = false;
         UseLegacyDrawing = false;
         UseModernDrawing = false;
         cancel = false;
         UseLegacyDrawing = OsCapabilities.SupportsLegacyMenuDrawing();
         UseModernDrawing = OsCapabilities.SupportsModernMenuDrawing();
       }
      /// <summary>
      /// Constructor.
      /// </summary>
      public MenuHook() {
         // The hook chain is static, so creating a second instance replaces the hook of the first
         // one.
         hookChain = new MenuHookChain(HookType.CallWndProc);
         hookChain.AddHook(new GdiNative.HookProc(HookCallback));
      }
      #endregion Constructors 
       
      #region Properties 

      /// <summary>
      /// Handle of the opened menu
      /// </summary>
      public static IntPtr MenuHandle {
         get {
            return shortcutMenu;
         }
      }
      /// <summary>
      /// Handle of the opened menu window
      /// </summary>
      public static IntPtr ParentMenu {
         get {
            return parentMenu;
         }
      }
      /// <summary>
      /// Indicates whether the opened menu is a system menu
      /// </summary>
      public static bool IsSystemMenu {
         get {
            return systemMenu;
         }
      }
      /// <summary>
      /// Indicates whether the opened menu is drawn
      /// </summary>
      public static bool IsActive {
         get {
            return activate;
         }
      }
      #endregion Properties 
       
      #region Methods 

      /// <summary>
      /// Find the MenuWindow attached to the specified window
      /// </summary>
      /// <param name="hWnd"></param>
      public MenuWindow FindWindowByHandle(System.IntPtr hWnd) {
         for (int i = 0; i < handleCollection.Count; i++) {
            MenuWindow mw = (MenuWindow)handleCollection[i];
            if (mw.Handle == hWnd) {
               return mw;
            }
         }
         return null;
      }
      /// <summary>
      /// MessageRouter
      /// </summary>
      /// <param name="code"></param>
      /// <param name="wparam"></param>
      /// <param name="lparam"></param>
      /// <returns></returns>
      private IntPtr HookCallback(int code, IntPtr wparam, IntPtr lparam) {
         // For a call-window-procedure hook, lparam points at the message that is about to be
         // delivered.
         MessageHookData data = (MessageHookData)Marshal.PtrToStructure(lparam, typeof(MessageHookData));

         // A code other than zero is not processed; zero is always returned either way.
         if (code == 0) {
            // WM_UNINITMENUPOPUP / WM_INITMENUPOPUP
            if (data.message == 0x125 || data.message == 0x117) {
               // Every menu open or close turns drawing off, unless the Forced mode keeps it on.
               if (MenuWindow.CurrentDrawState != MenuDrawMode.Forced) {
                  activate = false;
               }

               // After Escape, closing the menu also posts WM_CANCELMODE to end the menu mode; the
               // flag is then cleared so it is sent only once.
               if (data.message == 0x125 && cancel && MenuWindow.CurrentDrawState != MenuDrawMode.Forced) {
                  // WM_CANCELMODE
                  GdiNative.PostMessage(data.hwnd, 0x1F, 0, 0);
                  cancel = false;
               }
            }

            // WM_KEYDOWN
            if (data.message == 0x100 && data.wParam.ToInt32() == (int)Keys.Escape) {
               cancel = true;
            }

            // WM_INITMENUPOPUP / WM_CONTEXTMENU
            if (data.message == 0x117 || data.message == 0x7B) {
               shortcutMenu = data.wParam;
               // A high word of 1 in lParam of WM_INITMENUPOPUP marks the window menu; system
               // menus are never themed.
               systemMenu = GdiNative.HiWord(data.lParam.ToInt32()) == 1;

               if (MenuWindow.CurrentDrawState == MenuDrawMode.Forced) {
                  activate = true;
               } else {
                  activate = CheckMenuHandle(shortcutMenu);
               }
            }

            // When MenuState does not handle context menus, WM_CONTEXTMENU is treated as a system
            // menu so none of its windows are attached.
            if (data.message == 0x7B && !MenuState.HandlesContextMenu) {
               systemMenu = true;
            }

            if (UseLegacyDrawing || UseModernDrawing) {
               if (!systemMenu && IsMenuWindow(data.hwnd) && !IsPopupMenu(shortcutMenu)) {
                  // WM_DESTROY / WM_NCDESTROY / WM_SHOWWINDOW (hide)
                  if (data.message == 0x02 || data.message == 0x82 || data.message == 0x18 && data.wParam == IntPtr.Zero) {
                     Message m = Message.Create(data.hwnd, data.message, data.wParam, data.lParam);
                     DestroyWindow(data.hwnd, ref m);
                  }
               }
               // WM_CREATE / MN_SIZEWINDOW
               if (!systemMenu && IsMenuWindow(data.hwnd) && !IsPopupMenu(shortcutMenu) && (data.message == 0x01 || IsSizeWindowMessage(data.message))) {
                  parentMenu = data.hwnd;
                  HandleMenuWindow(data.hwnd);
               }
            } else if (!systemMenu && IsMenuWindow(data.hwnd)) {
               parentMenu = data.hwnd;
            }
         }
         return IntPtr.Zero;
      }
      /// <summary>
      /// Check if the specified menu or its first sub menu is drawn
      /// </summary>
      /// <param name="hCurrentMenu"></param>
      /// <returns></returns>
      private bool CheckMenuHandle(IntPtr hCurrentMenu) {
         // When the menu itself is not themed its first sub menu is checked, which covers a menu
         // that only wraps a sub menu.
         bool account = MenuState.CheckMenu(hCurrentMenu);

         if (account == false) {
            IntPtr hSubMenu = GdiNative.GetSubMenu(hCurrentMenu, 0);
            account = MenuState.CheckMenu(hSubMenu);
            if (MenuWindow.CurrentDrawState != MenuDrawMode.Forced) {
               // The removed-items area is cleared so the line over it is not drawn for a menu it
               // does not belong to.
               MenuState.RemovedItemsBounds = Rectangle.Empty;
            }
         }
         return account;
      }
      /// <summary>
      /// Attach a MenuWindow to the specified menu window
      /// </summary>
      /// <param name="hWnd"></param>
      private void HandleMenuWindow(IntPtr hWnd) {
         if (FindWindowByHandle(hWnd) != null) {
            return;
         }
         bool menuFrameExists = false;

         // Only the first window, or one whose parent window is a popup, is marked as the menu
         // frame.
         if (!menuFrame || IsPopupWindow(hWnd)) {
            menuFrameExists =  true;
            menuFrame = true;
         }
         MenuWindow mw = new MenuWindow(shortcutMenu, parentMenu, systemMenu, menuFrameExists);
         handleCollection.Add(mw);
         // AssignHandle runs before AttachToWindow because the styles are read through Handle.
         mw.AssignHandle(hWnd);
         mw.AttachToWindow(hWnd);
      }
      /// <summary>
      /// Check if the specified handle is the window handle
      /// of the main window of the shortcut menu
      /// </summary>
      /// <param name="hWnd">Native window handle</param>
      private bool IsPopupWindow(IntPtr hWnd) {
         for (int i = 0; i < handleCollection.Count; i++) {
            MenuWindow mw = (MenuWindow)handleCollection[i];
            if (mw.ParentWindow == hWnd && mw.IsPopup) {
               return true;
            }
         }
         return false;
      }
      /// <summary>
      /// Restore and release the MenuWindow attached to the specified window
      /// </summary>
      /// <param name="hWnd"></param>
      /// <param name="m"></param>
      private void DestroyWindow(IntPtr hWnd, ref Message m) {
         MenuWindow mw = FindWindowByHandle(hWnd);

         if (mw != null) {
            mw.RestoreWindowStyles();
            // The message is given to the default procedure here after the styles are restored.
            mw.DefWndProc(ref m);
            // Clearing the flag lets the next opened menu be marked as the frame again.
            if(mw.IsPopup) // Only for is the shortmenu main window 
               menuFrame = false;
            handleCollection.Remove(mw);
         }
      }
      /// <summary>
      /// Check if the specified window is a menu window
      /// </summary>
      /// <param name="hWnd"></param>
      /// <returns></returns>
      private bool IsMenuWindow(IntPtr hWnd) {
         System.Text.StringBuilder buffer = new System.Text.StringBuilder(80);
         GdiNative.GetClassName(hWnd,buffer,80);
         // Compares the class name with the one system menu windows use.
         if (buffer.Length == 6 && buffer.ToString() == "#32768") {
            return true;
         }
         return false;
      }
      /// <summary>
      /// Check if the specified menu is a popup menu
      /// </summary>
      /// <remarks>
      /// Popup menu can be identified by the id of their first
      /// item (0xF000 or more).
      /// </remarks>
      /// <param name="hMenu">Native handle menu</param>
      /// <returns></returns>
      private bool IsPopupMenu(IntPtr hMenu) {
         int itemId = GdiNative.GetMenuItemID(hMenu, 0);
         // Uses the id of the first menu item to decide; a menu with an id of 0xF000 or above is
         // not attached.
         if (itemId >= 0xF000) {
            return true;
         }
         return false;
      }
      /// <summary>
      /// Check if the specified message sizes a menu window
      /// </summary>
      /// <param name="message"></param>
      /// <returns></returns>
      private bool IsSizeWindowMessage(int message) {
         return message == MN_SIZEWINDOW;
      }

      #endregion Methods 
   }
}
