// YearUpDown: the in-place year editor of MonthCalendarView's title, a NumericUpDown that can hide
// itself when it loses the focus or Enter/Escape is pressed.
using System;
using System.Windows.Forms;

namespace App.Controls
{
    [System.ComponentModel.ToolboxItem(false)]
    public class YearUpDown : NumericUpDown
    {
        private bool autoHide;

        public YearUpDown()
        {
            this.Minimum = 1;
            this.Maximum = 9998;
        }

        public void SetAutoHide(bool value)
        {
            this.autoHide = value;
        }

        /// <summary>Width of the spin buttons, -1 while they don't exist.</summary>
        public int GetButtonWidth()
        {
            foreach (Control c in this.Controls)
                if (!(c is TextBoxBase) && c.GetType().Name.IndexOf("Edit", StringComparison.Ordinal) < 0)
                    return c.Width;
            return -1;
        }

        public void SetBorderStyle(BorderStyle value)
        {
            this.BorderStyle = value;
        }

        /// <summary>Whether the window handle is this editor's or one of its children's.</summary>
        public bool ContainsHandle(IntPtr handle)
        {
            if (handle == IntPtr.Zero) return false;
            foreach (Control c in this.Controls)
                if (c.IsHandleCreated && c.Handle == handle) return true;
            return false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (this.autoHide && (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape))
            {
                if (e.KeyCode == Keys.Return) this.ValidateEditText();
                e.Handled = true;
                this.Visible = false;
            }
        }
    }
}
