// Extra wiring of the example for the picker, scroll bars, sliders, pager and the text, spin and
// time boxes: each gets something to work on, and its events go to the status line.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Controls;

static class InputDemos
{
    public static void Wire(Control c, Label status)
    {
        string name = c.GetType().Name;
        if (c is ColorPicker picker)
            picker.ColorChanged += (s, e) => status.Text = name + ": ColorChanged " + picker.Color.Name;
        if (c is ScrollBarBase bar)
        {
            bar.AddValueChanged((s, e) => status.Text = name + ": Value " + bar.GetValue());
            bar.AddPropertyChanged((s, p) => { if ((ChangeKind)p == ChangeKind.Value) status.Text = name + ": Value " + bar.GetValue(); });
            if (c is SkinnedScrollBar) c.Size = new Size(18, 200);
        }
        if (c is RangeControl range)
        {
            range.ValueChanged += (s, e) => status.Text = name + ": Value " + range.Value;
            c.Size = c is SkinnedVerticalSlider ? new Size(16, 160) : new Size(200, 16);
        }
        if (c is PagerControl pager)
        {
            pager.SetPageCount(5);
            pager.AddPageChanged((s, e) => status.Text = name + ": Page " + pager.GetCurrentPage() + " of " + pager.GetPageCount());
        }
        WireTextBoxes(c, status);
        if (c is ScrollingImageBox box)
        {
            c.Size = new Size(260, 200);
            box.SetImage(Picture(600, 500));
        }
    }

    public static void WireTextBoxes(Control c, Label status)
    {
        string name = c.GetType().Name;
        if (c is TimePicker time)
        {
            time.Items.Clear(); // a time box steps its parts, it has no list of items
            time.AddTimeChanged((s, e) => status.Text = name + ": TimeChanged " + e.GetPart() + " " + e.GetNewTime().ToLongTimeString());
        }
        else if (c is FlatDomainUpDown domain)
            domain.SelectedItemChanged += (s, e) => status.Text = name + ": " + domain.Text;
        if (c is DatePicker date)
        {
            date.TextVisible = true; // its segment box: the arrows step the part under the caret
            date.DateChanged += (s, e) => status.Text = name + ": DateChanged " + date.Text;
            var formats = new ContextMenu();
            foreach (DateDisplayStyle style in Enum.GetValues(typeof(DateDisplayStyle)))
                formats.MenuItems.Add(style.ToString(), (s, e) => date.DisplayFormat = style);
            date.ContextMenu = formats; // right-click the arrow: long/short date or time
        }
        if (c is IpAddressBox ip)
            ip.AddAddressChanged((s, e) => status.Text = name + ": AddressChanged " + e.Field + " " + ip.GetAddressText().Replace(" ", ""));
        if (c is BorderedNumericUpDown number)
            number.ValueChanged += (s, e) => status.Text = name + ": Value " + number.Value;
        // A text or number box with buttons in it: one button at each side, each reporting its click.
        ButtonCollection buttons = c is ButtonTextBox bt ? bt.RightButtons : c is TabStrip ts ? ts.Buttons : c is ButtonStrip strip ? strip.Buttons : null;
        if (buttons != null)
            foreach (var side in new[] { ButtonAlignment.Left, ButtonAlignment.Right })
            {
                var b = new SizeGrip { StockImage = GripCursor.Resize, Layout = side, Alignment = side, Size = new Size(16, 16) };
                b.Click += (s, e) => status.Text = name + ": " + (side == ButtonAlignment.Left ? "Left" : "Right") + " button clicked";
                buttons.Add(b);
            }
        if (c is StyledTextBox text && !(c is IpAddressBox))
            text.TextChanged += (s, e) => status.Text = name + ": Text " + text.Text;
    }

    /// <summary>A picture larger than the box: a gradient with a numbered grid, so scrolling shows.</summary>
    static Bitmap Picture(int width, int height)
    {
        var b = new Bitmap(width, height);
        using (Graphics g = Graphics.FromImage(b))
        using (var brush = new LinearGradientBrush(new Rectangle(0, 0, width, height), Color.LightSkyBlue, Color.Orange, 45f))
        using (var font = new Font(FontFamily.GenericSansSerif, 9f))
        {
            g.FillRectangle(brush, 0, 0, width, height);
            for (int y = 0; y < height; y += 50)
                for (int x = 0; x < width; x += 50)
                {
                    g.DrawRectangle(Pens.DimGray, x, y, 50, 50);
                    g.DrawString(x / 50 + "," + y / 50, font, Brushes.Black, x + 4, y + 4);
                }
        }
        return b;
    }
}
