// ControlsExample: lists the public controls of App.Controls.dll and shows the chosen one live,
// with a few items where it lists items.
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Controls;
using Imaging;

static class Program
{
    /// <summary>
    /// WinForms needs a single-threaded apartment on the UI thread for the clipboard, drag and drop
    /// and common dialogs.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        // Only concrete controls with a parameterless constructor are kept, because Show builds
        // each one through Activator.CreateInstance.
        var types = typeof(ImageButton).Assembly.GetExportedTypes()
            .Where(t => typeof(Control).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
            .Where(t => t != typeof(DropDownBox))  // it drops only what the controls built on it give it
            .OrderBy(t => t.Name).ToList();
        var form = new Form { Text = "App.Controls example", ClientSize = new Size(720, 420) };
        var list = new ListBox { Dock = DockStyle.Left, Width = 200, IntegralHeight = false };
        var stage = new Panel { Dock = DockStyle.Fill, Padding = new Padding(20), BackColor = SystemColors.Control };
        var status = new Label { Dock = DockStyle.Bottom, Height = 22, BorderStyle = BorderStyle.Fixed3D };
        // It is added after the sort, so it always comes last. Show handles it before the cast to
        // Control.
        types.Add(typeof(ImageStrip));  // a component: shown by the viewer below
        list.Items.AddRange(types.Select(t => (object)t.Name).ToArray());
        list.SelectedIndexChanged += (s, e) =>
        {
            // The children are copied to a list first, because removing them while enumerating
            // would change the collection. Each one is disposed so its handle is freed.
            foreach (Control c in stage.Controls.Cast<Control>().ToList()) { stage.Controls.Remove(c); c.Dispose(); }
            // The list items were added in the same order as types, so SelectedIndex indexes types
            // directly.
            var control = Show(types[list.SelectedIndex], status);
            control.Location = new Point(20, 20);
            stage.Controls.Add(control);
        };
        form.Controls.AddRange(new Control[] { stage, list, status });
        Demos.StageMenu(stage, status);
        // FindIndex gives -1 for an unknown name, and Math.Max below then falls back to the first
        // entry.
        int start = args.Length > 0 ? types.FindIndex(t => t.Name == args[0]) : 0;
        // The selection is set only when there is something to select, since index 0 would throw
        // on an empty list.
        if (types.Count > 0) form.Load += (s, e) => list.SelectedIndex = Math.Max(0, start);
        Application.Run(form);
    }

    static Control Show(Type type, Label status)
    {
        if (type == typeof(ImageStrip)) return StripViewer(status);
        var c = (Control)Activator.CreateInstance(type);
        // Controls are made at least 260x24, so those whose default size is tiny can still be
        // seen.
        c.Size = new Size(Math.Max(c.Width, 260), Math.Max(c.Height, 24));
        // Text boxes keep their empty text. Other controls show their type name.
        if (string.IsNullOrEmpty(c.Text) && !(c is TextBoxBase)) c.Text = type.Name;
        string[] items = { "First item", "Second item", "Third item", "Fourth item" };
        // Bands get two bands of items. Other controls with an unindexed Items list get the plain
        // strings. Lists of their own item type refuse the strings with ArgumentException and stay
        // empty.
        if (c is BandControl bands)
        {
            foreach (var name in new[] { "Mail", "Calendar" })
            {
                var band = bands.AddBand(new ParentBand(name));
                foreach (var i in items) band.Items.Add(new ImageItem(name + ": " + i, -1));
            }
            bands.Size = new Size(260, 220);
            bands.ItemClicked += (s, item) => status.Text = "ItemClicked: " + item.Text;
        }
        else if (type.GetProperties().FirstOrDefault(p => p.Name == "Items" && p.GetIndexParameters().Length == 0)?.GetValue(c) is IList list)
            foreach (var i in items) try { list.Add(i); } catch (ArgumentException) { }  // lists of their own item type
        if (c is ImageButton button) button.StockImage = GripCursor.Resize;
        c.Click += (s, e) => status.Text = type.Name + ": Click";
        c.MouseDown += (s, e) => status.Text = type.Name + ": MouseDown " + e.Location;
        Demos.Wire(c, status);
        InputDemos.Wire(c, status);
        ListDemos.Wire(c, status);
        return c;
    }

    // Draws each frame of an ImageStrip (the radio images the library ships), greyed except
    // the one under the mouse; a click reports the frame.
    static Control StripViewer(Label status)
    {
        var strip = new ImageStrip(ResourceLoader.LoadBitmap(typeof(ImageStrip), "SharpLibrary.Resources.Controls", "RadioImages"), new Size(14, 14));
        // Each frame gets a 28-pixel cell. A 14x14 frame drawn at offset 7 sits in the middle: 7 +
        // 14 + 7 = 28.
        var view = new Panel { Size = new Size(strip.Count * 28, 40) };
        int hot = -1;
        view.Paint += (s, e) =>
        {
            for (int i = 0; i < strip.Count; i++)
                if (i == hot) strip.DrawFrameInRect(e.Graphics, new Rectangle(i * 28, 0, 28, 28), i);
                else strip.DrawFrameAtXY(e.Graphics, i * 28 + 7, 7, i);
        };
        // The cell is e.X / 28, so x = 60 is frame 2. The panel repaints only when the cell
        // changes.
        view.MouseMove += (s, e) => { if (e.X / 28 != hot) { hot = e.X / 28; view.Invalidate(); } };
        view.MouseLeave += (s, e) => { hot = -1; view.Invalidate(); };
        // The panel is Count * 28 wide, so the frame number stays below Count.
        view.MouseDown += (s, e) => status.Text = "ImageStrip: frame " + e.X / 28 + " of " + strip.Count;
        return view;
    }
}
