// TooltipHelper: the tool tip StatusBarEx shows over a panel at a place it chooses, on a WinForms
// ToolTip.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls
{
    internal class TooltipHelper : IDisposable
    {
        private ToolTip toolTip;
        private System.Threading.Thread owner;
        private string text = string.Empty;

        public void Initialize(Control owner, string title)
        {
            if (this.toolTip == null)
            {
                this.toolTip = new ToolTip();
                this.owner = System.Threading.Thread.CurrentThread;
                this.toolTip.ShowAlways = true;
            }
        }

        public void SetToolTip(Control control, string value)
        {
            this.text = value ?? string.Empty;
        }

        /// <summary>Shows the text at pt (client coordinates of control).</summary>
        public void Show(Control control, Point pt)
        {
            if (this.toolTip == null) this.Initialize(control, null);
            this.toolTip.Show(this.text, control, pt);
        }

        public void Hide(Control control)
        {
            if (this.toolTip != null) this.toolTip.Hide(control);
        }

        public void Dispose()
        {
            if (this.toolTip != null)
            {
                // From a finalizer the window belongs to another thread: it is left to the GC.
                if (this.owner == System.Threading.Thread.CurrentThread) this.toolTip.Dispose();
                this.toolTip = null;
            }
        }
    }
}
