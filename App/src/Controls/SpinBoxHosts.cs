// The hooks BorderedNumericUpDown puts on its two child windows: the edit box (EditHost) and the
// spin buttons (UpDownHost). Both pass the mouse moves and leaves to the owner, which tracks the
// hover state of the whole control and redraws its border; the spin part is repainted when that
// state changes.
using System;
using System.Windows.Forms;

namespace App.Controls
{
    internal class EditHost : NativeWindow
    {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_MOUSELEAVE = 0x02A3;
        private readonly BorderedNumericUpDown owner;

        public EditHost(BorderedNumericUpDown owner)
        {
            this.owner = owner;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_MOUSEMOVE || m.Msg == WM_MOUSELEAVE)
                owner.ProcessFocusMessage(ref m);
            base.WndProc(ref m);
        }
    }

    internal class UpDownHost : NativeWindow
    {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_MOUSELEAVE = 0x02A3;
        private readonly BorderedNumericUpDown owner;
        private ArrowState state = ArrowState.Normal;

        public UpDownHost(BorderedNumericUpDown owner)
        {
            this.owner = owner;
        }

        /// <summary>The hover state the spin buttons show.</summary>
        public ArrowState State { get { return state; } }

        public void SetState(ArrowState value)
        {
            if (state == value) return;
            state = value;
            Redraw();
        }

        /// <summary>Repaints the spin buttons.</summary>
        public void Redraw()
        {
            Control c = Control.FromHandle(Handle);
            if (c != null) c.Invalidate();
            else if (Handle != IntPtr.Zero) j.GdiNative.InvalidateRect(Handle, IntPtr.Zero, true);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_MOUSEMOVE || m.Msg == WM_MOUSELEAVE)
                owner.ProcessFocusMessage(ref m);
            base.WndProc(ref m);
        }
    }
}
