/*
 * Watches the window it is attached to for WM_SIZE and sets the status bar's IsCollapsed to true
 * when the size type is SIZE_MAXIMIZED, and to false for any other size change.
 */
using System;
using System.Windows.Forms;

namespace App.Controls
{
	internal class StatusBarWindow : NativeWindow
	{
		private const int WM_SIZE = 5;
		private const int SIZE_MAXIMIZED = 2;

		private StatusBarEx statusBar = null;

		public StatusBarWindow(StatusBarEx statusBar)
		{
			this.statusBar = statusBar;
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc (ref m);

			if(m.Msg == WM_SIZE)
			{
				if(((IntPtr)m.WParam).ToInt32() == SIZE_MAXIMIZED)
				{
					statusBar.IsCollapsed = true;
				}
				else
				{
					statusBar.IsCollapsed = false;
				}
			}
		}
	}
}
