// The edit-control messages and caret calls the text, spin and time boxes drive their edit
// windows with (EM_SETSEL, EM_GETSEL, EM_POSFROMCHAR, EM_CHARFROMPOS, Get/SetCaretPos). On
// Windows they go to the native edit control. Mono's TextBox is managed and answers no EM_*
// message, so for a managed text box the same questions are answered by its TextBoxBase members
// (Select, SelectionStart/Length, GetPositionFromCharIndex, GetCharIndexFromPosition), and the
// caret of the focused text box is where its selection starts.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using I;

namespace j
{
    public partial class GdiNative
    {
        private const int EM_GETSEL = 0x00B0, EM_SETSEL = 0x00B1, EM_SETMARGINS = 0x00D3, EM_POSFROMCHAR = 0x00D6, EM_CHARFROMPOS = 0x00D7;

        [DllImport("user32.dll", EntryPoint = "GetCaretPos")]
        private static extern int GetCaretPosNative(ref NativeDrawParams point);
        [DllImport("user32.dll", EntryPoint = "SetCaretPos")]
        private static extern int SetCaretPosNative(int x, int y);

        /// <summary>Caret position last reported for a text box, and the character it stands at.</summary>
        [ThreadStatic] private static Point caretPoint;
        [ThreadStatic] private static int caretIndex;

        /// <summary>Answers an EM_* message for a managed text box (off Windows).</summary>
        internal static bool ManagedEditMessage(IntPtr hWnd, int msg, int wParam, int lParam, out int result)
        {
            result = 0;
            TextBoxBase box = Control.FromHandle(hWnd) as TextBoxBase;
            if (box == null) return false;
            switch (msg)
            {
                case EM_SETSEL:
                    if (wParam == -1) box.Select(box.SelectionStart, 0);
                    else
                    {
                        int len = box.TextLength;
                        int start = Math.Max(0, Math.Min(len, wParam));
                        int end = lParam < 0 ? len : Math.Max(0, Math.Min(len, lParam));
                        box.Select(Math.Min(start, end), Math.Abs(end - start));
                    }
                    return true;
                case EM_GETSEL:
                    result = MakeLParam(box.SelectionStart, box.SelectionStart + box.SelectionLength);
                    return true;
                case EM_POSFROMCHAR:
                    {
                        Point p = PositionOfChar(box, wParam);
                        result = MakeLParam(p.X, p.Y);
                        return true;
                    }
                case EM_CHARFROMPOS:
                    {
                        Point p = new Point((short)LoWord(lParam), (short)HiWord(lParam));
                        result = CharAtPosition(box, p);
                        return true;
                    }
                case EM_SETMARGINS:
                    SetManagedMargins(box, wParam, LoWord(lParam), HiWord(lParam));
                    return true;
            }
            return false;
        }

        /// <summary>EM_SETMARGINS (EC_LEFTMARGIN 1, EC_RIGHTMARGIN 2) on Mono's text box: the
        /// margins of its text document.</summary>
        private static void SetManagedMargins(TextBoxBase box, int which, int left, int right)
        {
            const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
            System.Reflection.FieldInfo docField = typeof(TextBoxBase).GetField("document", Any);
            object doc = docField != null ? docField.GetValue(box) : null;
            if (doc == null) return;
            System.Reflection.FieldInfo l = doc.GetType().GetField("left_margin", Any), r = doc.GetType().GetField("right_margin", Any);
            if ((which & 1) != 0 && l != null) l.SetValue(doc, left);
            if ((which & 2) != 0 && r != null) r.SetValue(doc, right);
            box.Invalidate();
        }

        /// <summary>EM_GETSEL with the start and end returned through wParam and lParam.</summary>
        internal static bool ManagedEditMessage(IntPtr hWnd, int msg, ref int wParam, ref int lParam, out int result)
        {
            result = 0;
            TextBoxBase box = Control.FromHandle(hWnd) as TextBoxBase;
            if (box == null || msg != EM_GETSEL) return false;
            wParam = box.SelectionStart;
            lParam = box.SelectionStart + box.SelectionLength;
            result = MakeLParam(wParam, lParam);
            return true;
        }
        public static int SendMessage(IntPtr hWnd, App.Controls.SelectionMessages msg, ref int wParam, ref int lParam)
        {
            return SendMessage(hWnd, (int)msg, ref wParam, ref lParam);
        }

        /// <summary>Client position of a character; past the end, the position after the last one.</summary>
        private static Point PositionOfChar(TextBoxBase box, int index)
        {
            int len = box.TextLength;
            if (index < 0) index = 0;
            if (len == 0) return new Point(1, 1);
            if (index < len) return box.GetPositionFromCharIndex(index);
            Point last = box.GetPositionFromCharIndex(len - 1);
            Size w = TextRenderer.MeasureText(box.Text.Substring(len - 1), box.Font, Size.Empty, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix);
            return new Point(last.X + w.Width, last.Y);
        }

        /// <summary>The character nearest a client position (the one the caret stands at when the
        /// position is the caret's).</summary>
        private static int CharAtPosition(TextBoxBase box, Point p)
        {
            if (p == caretPoint && caretIndex <= box.TextLength) return caretIndex;
            int len = box.TextLength;
            if (len == 0) return 0;
            Point end = PositionOfChar(box, len);
            if (p.X >= end.X) return len;
            int i = box.GetCharIndexFromPosition(p);
            // The nearer edge of the character under the point.
            Point a = PositionOfChar(box, i), b = PositionOfChar(box, i + 1);
            return p.X - a.X > b.X - p.X ? i + 1 : i;
        }

        /// <summary>GetCaretPos: for the focused managed text box, where its selection starts.</summary>
        public static int GetCaretPos(ref NativeDrawParams point)
        {
            if (IsWindows) return GetCaretPosNative(ref point);
            TextBoxBase box = Control.FromHandle(GetFocus()) as TextBoxBase;
            if (box == null) return 0;
            caretIndex = box.SelectionStart;
            caretPoint = PositionOfChar(box, caretIndex);
            point = new NativeDrawParams(caretPoint.X, caretPoint.Y);
            return 1;
        }

        /// <summary>SetCaretPos: for the focused managed text box, the caret goes to the character
        /// at that position (the selection the callers set next moves it anyway).</summary>
        public static int SetCaretPos(int x, int y)
        {
            if (IsWindows) return SetCaretPosNative(x, y);
            TextBoxBase box = Control.FromHandle(GetFocus()) as TextBoxBase;
            if (box == null) return 0;
            box.Select(CharAtPosition(box, new Point(x, y)), 0);
            return 1;
        }
    }
}

namespace j
{
    // StyledTextBox's names for the class-style calls of GdiNative.Combo.
    public partial class GdiNative
    {
        public static uint ToNativeFlags(App.Controls.ButtonPlacement style) { return A(style); }
        public static void SetNativeFlags(System.IntPtr hWnd, App.Controls.NativeFlags flags) { A(hWnd, flags); }
        /// <summary>GetClientRect as a Rectangle (TabStrip's form).</summary>
        public static System.Drawing.Rectangle GetClientRect(System.IntPtr hWnd) { return GetClientRectangle(hWnd); }
    }
}
