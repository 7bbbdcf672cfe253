// Extra wiring of the example for the combo boxes, drop-downs, lists and trees: the controls that
// fill their own lists (colours, fonts, drives) get theirs back, the others get sample entries
// where they hold more than a flat list, and the choices they report go to the status line.
using System;
using System.Linq;
using System.Windows.Forms;
using App.Controls;

static class ListDemos
{
    /// <summary>A strip of four 16x16 pictures (coloured shapes) for the image lists.</summary>
    public static ImageStrip Swatches()
    {
        // The strip is four 16-pixel cells side by side, 64x16 in total. Magenta fills the ground
        // so that MakeTransparent below can clear it.
        var bmp = new System.Drawing.Bitmap(64, 16);
        using (var g = System.Drawing.Graphics.FromImage(bmp))
        {
            g.Clear(System.Drawing.Color.Magenta);
            var colors = new[] { System.Drawing.Color.Crimson, System.Drawing.Color.SeaGreen, System.Drawing.Color.RoyalBlue, System.Drawing.Color.Goldenrod };
            for (int i = 0; i < 4; i++)
                using (var b = new System.Drawing.SolidBrush(colors[i]))
                    if (i % 2 == 0) g.FillEllipse(b, i * 16 + 1, 1, 14, 14); else g.FillRectangle(b, i * 16 + 2, 2, 12, 12);
        }
        bmp.MakeTransparent(System.Drawing.Color.Magenta);
        return new ImageStrip(bmp, new System.Drawing.Size(16, 16));
    }

    /// <summary>A small tree of sample nodes.</summary>
    static void Fill(TreeView tree)
    {
        foreach (var top in new[] { "Documents", "Pictures", "Music" })
        {
            // Three top nodes with three children each. Only the first top node is expanded.
            var node = tree.Nodes.Add(top);
            for (int i = 1; i <= 3; i++) node.Nodes.Add(top + " " + i);
        }
        tree.Nodes[0].Expand();
    }

    /// <summary>Columns (name, size, date) and a few rows; size sorts as a number.</summary>
    static void Fill(ExtendedListView list)
    {
        list.Items.Clear();
        list.View = View.Details;
        list.FullRowSelect = true;
        list.Columns.Add("Name", 110);
        list.Columns.Add("Size", 70, HorizontalAlignment.Right);
        list.Columns.Add("Date", 90);
        // Column 1 sorts as numbers: 87, 1200, 5400, 98000, where text order would give 1200,
        // 5400, 87, 98000. The dates are year-month-day, so their text order already matches their
        // time order.
        list.SetColumnFormat(1, ColumnAlignmentFormat.Integer);
        string[][] rows =
        {
            new[] { "report.txt", "1200", "2026-01-03" },
            new[] { "photo.jpg", "98000", "2025-11-20" },
            new[] { "notes.md", "87", "2026-02-14" },
            new[] { "archive.zip", "5400", "2024-07-01" },
        };
        foreach (var r in rows) list.Items.Add(new ListViewItem(r));
    }

    /// <summary>
    /// Reports on every PropertyChanged, whatever property it names.
    /// </summary>
    static void SelectedIndexChangedReport(this ListViewComboBox combo, Label status, string name)
    {
        combo.PropertyChanged += (s, p) => status.Text = name + ": \"" + combo.Text + "\" (row " + combo.SelectedIndex + ")";
    }

    public static void Wire(Control c, Label status)
    {
        // The runtime type name, so each report names the actual control class.
        string name = c.GetType().Name;
        // These fill their own list (when shown with none, or, the font list, when made): the
        // sample entries go again.
        if (c is ColorComboBox || c is DriveComboBox)
            ((ComboBox)c).Items.Clear();
        if (c is FontComboBox fonts)
            foreach (var sample in fonts.Items.Cast<object>().Where(i => i is string).ToList())
                fonts.Items.Remove(sample);
        if (c is ColorListBox colors)
        {
            colors.Items.Clear();
            colors.ItemNames = new[] { "Red", "Green", "Blue", "Gold", "Orchid" };
        }

        // Two buttons in the box: one at each side.
        ButtonCollection buttons = c is ButtonComboBox bc ? bc.IntegratedToolBar
            : c is ButtonBarComboBox bb ? bb.Buttons : null;
        if (buttons != null)
            foreach (var side in new[] { ButtonAlignment.Left, ButtonAlignment.Right })
            {
                var b = new SizeGrip { Align = side, Text = side == ButtonAlignment.Left ? "<" : ">" };
                b.Click += (s, e) => status.Text = name + ": button " + b.Text;
                buttons.Add(b);
            }

        // Only the first matching branch of this chain runs, so a control matching two of these
        // types gets only the first wiring. The same holds for the list views below.
        if (c is CheckedTreeView dropTree)
        {
            dropTree.GetTreeView().CheckBoxes = true;
            Fill(dropTree.GetTreeView());
            dropTree.GetTreeView().SetUseCheckBoxSelection(true);
            dropTree.SetDisplayMode(DisplayMode3.CheckedText);
            dropTree.ButtonStyle = BorderKind.DoubleClick;  // single clicks check several items; a double click closes
            dropTree.ValueChanged += (s, p) => status.Text = name + ": \"" + dropTree.Text + "\"";
            dropTree.GetTreeView().AfterSelect += (s, e) => status.Text = name + ": selected " + e.Node.FullPath;
        }
        else if (c is ShellTreeView folders)
        {
            folders.Size = new System.Drawing.Size(300, 220);
            folders.AfterSelect += (s, e) => status.Text = name + ": " + e.Node.FullPath;
        }
        else if (c is TreeViewPanel folderBox)
        {
            folderBox.DropDownHeight = 240;
            folderBox.ButtonStyle = BorderKind.DoubleClick;  // single clicks expand folders; a double click picks one
            folderBox.PropertyChanged += (s, p) => status.Text = name + ": \"" + folderBox.Text + "\"";
        }
        else if (c is TreeViewEx tree)
        {
            tree.CheckBoxes = true;
            Fill(tree);
            tree.SetUseCheckBoxSelection(true);
            tree.SetMultiSelect(true);
            tree.Size = new System.Drawing.Size(260, 200);
            tree.AfterCheck += (s, e) => status.Text = name + ": " + e.Node.Text + " " + tree.GetNodeState(e.Node);
            tree.AfterSelect += (s, e) => status.Text = name + ": selected " + string.Join(", ", tree.GetSelectedNodes().Cast<TreeNode>().Select(n => n.Text).DefaultIfEmpty(e.Node.Text));
        }

        if (c is ListViewComboBox lvCombo)
        {
            Fill(lvCombo.AdvListViewRef);
            lvCombo.AdvListViewRef.Size = new System.Drawing.Size(260, 120);
            lvCombo.DisplayMode = DisplayMode2.AllColumns;
            lvCombo.SelectedIndexChangedReport(status, name);
        }
        else if (c is ExtendedListView listView)
        {
            Fill(listView);
            listView.Size = new System.Drawing.Size(300, 160);
            listView.ColumnClick += (s, e) => status.Text = name + ": sorted by " + listView.Columns[e.Column].Text + " " + listView.ColumnSortOrder;
            listView.SelectedIndexChanged += (s, e) => { if (listView.SelectedItems.Count > 0) status.Text = name + ": selected " + listView.SelectedItems[0].Text; };
        }

        if (c is ColumnListBox rows)
        {
            rows.Items.Clear();
            rows.VisibleLinesPerItem = 2;
            rows.ShowCheckBoxes = true;
            foreach (var r in new[] { "Alice|alice@example.org", "Bob|bob@example.org", "Carol|carol@example.org", "Dave|dave@example.org" })
            {
                var parts = r.Split('|');
                var item = new ListItem(parts[0]);
                item.SubItems.Add(parts[1]);
                rows.Items.Add(item);
            }
            rows.Size = new System.Drawing.Size(260, 160);
            rows.AddSelectedIndexChanged((s, e) => status.Text = name + ": selected " + rows.FocusedIndex + (rows.SelectedItem != null ? " " + rows.SelectedItem.Text + " " + rows.SelectedItem.CheckState : ""));
        }

        if (c is ImageComboBox images)
            images.ImageList = Swatches();

        // Any control that is a ComboBox gets this handler on top of any wiring above, and the
        // status shows whichever report ran last.
        if (c is ComboBox combo)
            combo.SelectedIndexChanged += (s, e) => status.Text = name + ": picked " + combo.SelectedIndex + " \"" + combo.Text + "\"";
        if (c is CheckComboBox check)
            check.CheckedIndexChanged += (s, i) => status.Text = name + ": " + (check.IsItemChecked(i) ? "checked " : "unchecked ") + i + " -> \"" + check.Text + "\"";
        if (c is DriveComboBox drives)
            drives.AddDriveSelected((s, d) => status.Text = name + ": drive \"" + d.VolumeLabel + "\" " + d.DrivePath);
        // Radio lists report through ListPropertyChanged only and skip the plain ListBox wiring.
        if (c is RadioListBox radio)
            radio.ListPropertyChanged += (s, p) => status.Text = name + ": " + p + " = " + radio.CurrentIndex;
        else if (c is ListBox box)
            box.SelectedIndexChanged += (s, e) => status.Text = name + ": selected " + box.SelectedIndex + " \"" + box.Text + "\"";
        // This runs in addition to the branches above, so a control matching one of them reports
        // both the selection and the check.
        if (c is CheckedListBox checks)
            checks.ItemCheck += (s, e) => status.Text = name + ": item " + e.Index + " " + e.NewValue;
    }
}
