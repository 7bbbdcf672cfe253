namespace App.Controls
{
    using System;
	using System.Windows.Forms;
    
    /// <summary>
	/// Receives the window messages of a hosted window and reports to its owner
	/// when the window becomes visible or hidden.
	/// </summary>
    internal class PopupVisibilityWindow : NativeWindow
    {
        private const int WM_PAINT = 0x000F;
        private const int WM_SHOWWINDOW = 0x0018;

        /// <summary>
        /// The control that owns this message window.
        /// </summary>
        private FlatDomainUpDown ownerControl;

        /// <summary>
		/// Indicates if the visibility has already been reported.
		/// </summary>
		private bool initialized = false;

        /// <summary>
        /// Initializes a new instance of the PopupVisibilityWindow class.
        /// </summary>
        public PopupVisibilityWindow(FlatDomainUpDown parentControl)
        {
            ownerControl = parentControl;
        }

        /// <summary>
        /// Invokes the default window procedure associated with this window.
        /// </summary>
        /// <param name="m">The message to process.</param>
        protected override void WndProc(ref Message m)
        {
            // The owner sees every message first, for mouse tracking, before default handling.
            ownerControl.HandleMouseTracking(ref m);
            base.WndProc (ref m);
            // The WPARAM of WM_SHOWWINDOW is nonzero for show and zero for hide.
            if (m.Msg == WM_SHOWWINDOW)
            {
                bool visible = m.WParam != IntPtr.Zero;
                OnVisibilityChanged(visible);
                initialized = true;
            }
            else if (m.Msg == WM_PAINT)
            {
                // A window that paints without ever getting WM_SHOWWINDOW is reported visible
                // once, on its first paint.
                if (!initialized)
                {
                    OnVisibilityChanged(true);
                    initialized = true;
                }
            }
        }

        /// <summary>
        /// Reports the visibility to the owner control.
        /// </summary>
        private void OnVisibilityChanged(bool visible)
        {
            if (ownerControl != null)
            {
                ownerControl.RaiseVisibilityChanged(visible);
            }
        }
    }
}
