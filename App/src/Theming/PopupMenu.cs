// PopupMenu: the popup window of a ContextMenuComponent. It lays out and paints the component's
// OwnerDrawMenuItems in its colours (image margin, check marks, separators, shortcuts, hosted
// controls, sub menus to the right), tracks the mouse and the keys, and runs the chosen item.
// Show is modal like a native popup menu: it returns when the menu closes.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Controls;
using Imaging;

namespace App.Theming
{
    internal class PopupMenu : IDisposable
    {
        private const int ImageMargin = 24;
        private const int SeparatorHeight = 7;
        private const int SubMenuArrowWidth = 16;

        /// <summary>The menu open at the moment, if any.</summary>
        internal static PopupMenu Current;

        private readonly ContextMenuComponent menu;
        private readonly G.MenuItemCollection items;
        private readonly PopupMenu parentPopup;
        private MenuForm form;
        private PopupMenu subMenu;
        private int hotIndex = -1;
        private bool closed;

        public PopupMenu(ContextMenuComponent menu) : this(menu, menu.Items, null)
        {
        }

        private PopupMenu(ContextMenuComponent menu, G.MenuItemCollection items, PopupMenu parentPopup)
        {
            this.menu = menu;
            this.items = items;
            this.parentPopup = parentPopup;
        }

        private Font MenuFont
        {
            get { return this.menu.Font ?? SystemInformation.MenuFont; }
        }

        /// <summary>Size of the popup, its items laid out.</summary>
        public Size GetSize()
        {
            return this.Layout();
        }

        /// <summary>Shows the menu at pos (client coordinates of parentControl) and returns when it closes.</summary>
        public void Show(Control parentControl, Point pos)
        {
            Point screen = parentControl != null ? parentControl.PointToScreen(pos) : pos;
            // Shown from a mouse handler, the parent still holds the mouse: the menu takes it.
            if (parentControl != null) parentControl.Capture = false;
            this.ShowAt(screen, true);
            Current = this;
            this.menu.IsOpen = true;
            try
            {
                while (!this.closed && this.form != null && !this.form.IsDisposed && this.form.Visible)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(5);
                }
            }
            finally
            {
                this.menu.IsOpen = false;
                this.Close();
            }
        }

        private void ShowAt(Point screen, bool activate)
        {
            Size size = this.Layout();
            Rectangle area = Screen.FromPoint(screen).WorkingArea;
            if (screen.X + size.Width > area.Right) screen.X = Math.Max(area.Left, area.Right - size.Width);
            if (screen.Y + size.Height > area.Bottom) screen.Y = Math.Max(area.Top, screen.Y - size.Height);
            this.form = new MenuForm(this, activate);
            this.form.Bounds = new Rectangle(screen, size);
            for (int i = 0; i < this.items.Count; i++)
            {
                OwnerDrawMenuItem item = this.items.GetItem(i);
                if (item.OwnerControl != null && item.Visible)
                {
                    Rectangle r = item.Bounds;
                    item.OwnerControl.Bounds = new Rectangle(r.Left + ImageMargin + 2, r.Top + 2, r.Width - ImageMargin - 6, item.OwnerControl.Height);
                    this.form.Controls.Add(item.OwnerControl);
                }
            }
            this.form.Show();
            for (int i = 0; i < this.items.Count; i++) this.items.GetItem(i).WindowHandle = this.form.Handle;
            if (activate) this.form.Activate();
        }

        /// <summary>Hides the menu and its sub menus.</summary>
        public void Close()
        {
            this.closed = true;
            if (this.subMenu != null)
            {
                this.subMenu.Close();
                this.subMenu = null;
            }
            MenuForm closing = this.form;
            this.form = null;
            if (closing != null && !closing.IsDisposed)
            {
                closing.Controls.Clear();
                closing.Close();
                closing.Dispose();
            }
        }

        public void Dispose()
        {
            this.Close();
        }

        private PopupMenu Root
        {
            get { return this.parentPopup == null ? this : this.parentPopup.Root; }
        }

        private static bool IsSeparator(OwnerDrawMenuItem item)
        {
            return item.Text == "-" && item.OwnerControl == null;
        }

        /// <summary>Places the visible items one under the other (a BarBreak starts a new column).</summary>
        private Size Layout()
        {
            Font font = this.MenuFont;
            int itemHeight = Math.Max(font.Height + 8, 22);
            int x = 0, y = 2, columnWidth = 0, width = 0, height = 0;
            int columnStart = 0;
            Size[] sizes = new Size[this.items.Count];
            for (int i = 0; i < this.items.Count; i++)
            {
                OwnerDrawMenuItem item = this.items.GetItem(i);
                if (!item.Visible) continue;
                Size s;
                if (item.OwnerControl != null)
                {
                    s = new Size(item.OwnerControl.Width + ImageMargin + 8, item.OwnerControl.Height + 4);
                }
                else if (IsSeparator(item))
                {
                    s = new Size(ImageMargin + 20, SeparatorHeight);
                }
                else
                {
                    Font itemFont = item.Font ?? font;
                    int w = TextRenderer.MeasureText(item.Text.Replace("&", ""), itemFont).Width;
                    if (item.ShowShortcut && item.Shortcut != Shortcut.None)
                        w += 24 + TextRenderer.MeasureText(ShortcutText(item.Shortcut), itemFont).Width;
                    s = new Size(ImageMargin + 8 + w + SubMenuArrowWidth, itemHeight);
                }
                if (item.BarBreak && i > columnStart)
                {
                    x += columnWidth;
                    width = x;
                    y = 2;
                    columnWidth = 0;
                    columnStart = i;
                }
                sizes[i] = s;
                item.Bounds = new Rectangle(x + 2, y, s.Width, s.Height);
                y += s.Height;
                columnWidth = Math.Max(columnWidth, s.Width);
                height = Math.Max(height, y);
            }
            width = x + columnWidth;
            // Items of one column share its width.
            for (int i = 0; i < this.items.Count; i++)
            {
                OwnerDrawMenuItem item = this.items.GetItem(i);
                if (!item.Visible) continue;
                int right = width;
                for (int j = i + 1; j < this.items.Count; j++)
                    if (this.items.GetItem(j).Visible && this.items.GetItem(j).Bounds.X > item.Bounds.X) { right = this.items.GetItem(j).Bounds.X - 2; break; }
                item.Bounds = new Rectangle(item.Bounds.X, item.Bounds.Y, Math.Max(item.Bounds.Width, right - item.Bounds.X), item.Bounds.Height);
            }
            return new Size(Math.Max(width + 4, 60), Math.Max(height + 2, 8));
        }

        internal static string ShortcutText(Shortcut shortcut)
        {
            return TypeDescriptor_ConvertKeys((Keys)shortcut);
        }

        private static string TypeDescriptor_ConvertKeys(Keys keys)
        {
            return new KeysConverter().ConvertToString(keys);
        }

        private int ItemAt(Point pt)
        {
            for (int i = 0; i < this.items.Count; i++)
            {
                OwnerDrawMenuItem item = this.items.GetItem(i);
                if (item.Visible && item.Bounds.Contains(pt)) return i;
            }
            return -1;
        }

        private bool Selectable(int index)
        {
            if (index < 0 || index >= this.items.Count) return false;
            OwnerDrawMenuItem item = this.items.GetItem(index);
            return item.Visible && item.Enabled && this.menu.Enabled && !IsSeparator(item) && item.OwnerControl == null;
        }

        private void SetHot(int index)
        {
            if (index == this.hotIndex) return;
            this.hotIndex = index;
            this.menu.SelectedItem = index >= 0 ? this.items.GetItem(index) : null;
            this.menu.IsHighlighted = index >= 0;
            if (this.form != null) this.form.Invalidate();
            if (this.subMenu != null)
            {
                this.subMenu.Close();
                this.subMenu = null;
            }
            if (index >= 0 && this.Selectable(index) && this.items.GetItem(index).MenuItems.Count > 0)
            {
                OwnerDrawMenuItem item = this.items.GetItem(index);
                item.OnPopup();
                this.subMenu = new PopupMenu(this.menu, item.MenuItems, this);
                this.subMenu.ShowAt(this.form.PointToScreen(new Point(item.Bounds.Right, item.Bounds.Top - 2)), false);
            }
        }

        /// <summary>Runs the item: closes the whole menu, then raises its Click.</summary>
        private void Choose(int index)
        {
            if (!this.Selectable(index)) return;
            OwnerDrawMenuItem item = this.items.GetItem(index);
            if (item.MenuItems.Count > 0) return;
            this.menu.SelectedIndex = this.items == this.menu.Items ? index : this.menu.SelectedIndex;
            this.Root.Close();
            item.PerformClick();
        }

        private void Paint(Graphics g, Rectangle client)
        {
            Font font = this.MenuFont;
            using (Brush back = new SolidBrush(this.menu.BackgroundColor)) g.FillRectangle(back, client);
            if (this.menu.BackgroundImage != null) g.DrawImage(this.menu.BackgroundImage, client);
            bool themed = this.menu.Style == MenuStyle.Themed;
            for (int i = 0; i < this.items.Count; i++)
            {
                OwnerDrawMenuItem item = this.items.GetItem(i);
                if (!item.Visible) continue;
                Rectangle r = item.Bounds;
                Rectangle margin = new Rectangle(r.Left, r.Top, ImageMargin, r.Height);
                if (themed)
                    using (Brush b = new LinearGradientBrush(new Rectangle(margin.Left, margin.Top, margin.Width + 1, margin.Height + 1), this.menu.BackgroundColor, this.menu.GradientColor, this.menu.GradientMode))
                        g.FillRectangle(b, margin);
                else
                    using (Brush b = new SolidBrush(ColorUtility.Blend(this.menu.BackgroundColor, this.menu.ShadowColor, 40))) g.FillRectangle(b, margin);
                if (IsSeparator(item))
                {
                    using (Pen p = new Pen(this.menu.SeparatorColor))
                        g.DrawLine(p, r.Left + ImageMargin + 4, r.Top + r.Height / 2, r.Right - 2, r.Top + r.Height / 2);
                    continue;
                }
                if (item.OwnerControl != null) continue;
                bool enabled = item.Enabled && this.menu.Enabled;
                if (i == this.hotIndex && enabled)
                {
                    Rectangle hot = new Rectangle(r.Left + 1, r.Top + 1, r.Width - 3, r.Height - 3);
                    using (Brush b = new SolidBrush(this.menu.SelectionColor)) g.FillRectangle(b, hot);
                    using (Pen p = new Pen(this.menu.HighlightColor)) g.DrawRectangle(p, hot);
                }
                Image image = item.Image;
                if (image == null && item.ImageIndex >= 0 && this.menu.ImageList != null && item.ImageIndex < this.menu.ImageList.Count)
                    image = this.menu.ImageList.GetFrame(item.ImageIndex);
                Rectangle imageBox = new Rectangle(r.Left + 3, r.Top + (r.Height - 16) / 2, 16, 16);
                if (item.Checked)
                {
                    using (Pen p = new Pen(this.menu.HighlightColor)) g.DrawRectangle(p, imageBox.Left - 1, imageBox.Top - 1, imageBox.Width + 1, imageBox.Height + 1);
                    if (image == null)
                        using (Pen p = new Pen(enabled ? this.menu.TextColor : this.menu.DisabledTextColor, 2))
                            g.DrawLines(p, new[] { new Point(imageBox.Left + 3, imageBox.Top + 8), new Point(imageBox.Left + 6, imageBox.Top + 11), new Point(imageBox.Left + 12, imageBox.Top + 4) });
                }
                if (image != null && this.menu.ShowImages)
                {
                    if (enabled) g.DrawImage(image, imageBox);
                    else ControlPaint.DrawImageDisabled(g, image, imageBox.Left, imageBox.Top, this.menu.BackgroundColor);
                }
                Font itemFont = item.Font ?? font;
                Color textColor = enabled ? this.menu.TextColor : this.menu.DisabledTextColor;
                Rectangle textBox = new Rectangle(r.Left + ImageMargin + 6, r.Top, r.Width - ImageMargin - 6 - SubMenuArrowWidth, r.Height);
                TextRenderer.DrawText(g, item.Text, itemFont, textBox, textColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                if (item.ShowShortcut && item.Shortcut != Shortcut.None)
                    TextRenderer.DrawText(g, ShortcutText(item.Shortcut), itemFont, textBox, textColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
                if (item.MenuItems.Count > 0)
                {
                    int cx = r.Right - 10, cy = r.Top + r.Height / 2;
                    using (Brush b = new SolidBrush(textColor))
                        g.FillPolygon(b, new[] { new Point(cx - 3, cy - 4), new Point(cx + 1, cy), new Point(cx - 3, cy + 4) });
                }
            }
            using (Pen p = new Pen(this.menu.BorderColor)) g.DrawRectangle(p, 0, 0, client.Width - 1, client.Height - 1);
        }

        private void MoveHot(int step)
        {
            int count = this.items.Count;
            if (count == 0) return;
            int index = this.hotIndex;
            for (int n = 0; n < count; n++)
            {
                index = (index + step + count) % count;
                if (this.Selectable(index)) { this.SetHot(index); return; }
            }
        }

        private bool OnKey(Keys key)
        {
            if (this.subMenu != null && !this.subMenu.closed && this.subMenu.OnKey(key)) return true;
            if (this.closed) return false;
            switch (key)
            {
                case Keys.Escape:
                    if (this.parentPopup != null) { this.Close(); this.parentPopup.subMenu = null; return true; }
                    this.Close();
                    return true;
                case Keys.Down: this.MoveHot(1); return true;
                case Keys.Up: this.MoveHot(-1); return true;
                case Keys.Return: this.Choose(this.hotIndex); return true;
                case Keys.Left:
                    if (this.parentPopup != null) { this.Close(); this.parentPopup.subMenu = null; return true; }
                    return false;
            }
            return false;
        }

        private class MenuForm : Form
        {
            private readonly PopupMenu owner;
            private readonly bool activate;

            public MenuForm(PopupMenu owner, bool activate)
            {
                this.owner = owner;
                this.activate = activate;
                this.FormBorderStyle = FormBorderStyle.None;
                this.ShowInTaskbar = false;
                this.StartPosition = FormStartPosition.Manual;
                this.TopMost = true;
                this.KeyPreview = true;
                this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            }

            protected override bool ShowWithoutActivation
            {
                get { return !this.activate; }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                this.owner.Paint(e.Graphics, this.ClientRectangle);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                int index = this.owner.ItemAt(e.Location);
                if (index != this.owner.hotIndex && (index < 0 || this.owner.Selectable(index))) this.owner.SetHot(index);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                this.owner.Choose(this.owner.ItemAt(e.Location));
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                base.OnKeyDown(e);
                if (this.owner.Root.OnKey(e.KeyCode)) e.Handled = true;
            }

            protected override void OnDeactivate(EventArgs e)
            {
                base.OnDeactivate(e);
                if (this.activate) this.owner.Root.Close();
            }
        }
    }
}
