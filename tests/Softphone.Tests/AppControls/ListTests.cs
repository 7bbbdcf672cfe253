// The lists and trees sort, check, select and move as their code says (under Mono the
// native list, tree and header messages are answered by the managed controls, as design.md says).
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    public class ListTests
    {
        static Form Host(Control c)
        {
            var f = new Form { ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = new Point(40, 40), Size = new Size(400, 300) };
            f.Controls.Add(c);
            f.Show();
            Application.DoEvents();
            return f;
        }

        /// <summary>A window message handed to the control's own window procedure.</summary>
        static void Send(Control c, int msg, int x, int y)
        {
            // lParam has y in the high word and x in the low 16 bits. The mask stops a negative x
            // from spilling into y.
            var m = Message.Create(c.Handle, msg, IntPtr.Zero, (IntPtr)((y << 16) | (x & 0xFFFF)));
            // Calls the control's WndProc directly, so the message is handled at once without the
            // queue. The by-ref result is written back to the argument array, not to m.
            c.GetType().GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Message).MakeByRefType() }, null)
                .Invoke(c, new object[] { m });
        }

        [Fact]
        public void ExtendedListViewSortsByAColumnAsItsFormatSays()
        {
            var list = new ExtendedListView { Size = new Size(300, 150) };
            list.Columns.Add("Name", 100);
            list.Columns.Add("Size", 80);
            // The integer format makes column 1 compare as numbers. As text, "1200" would sort
            // before "87".
            list.SetColumnFormat(1, ColumnAlignmentFormat.Integer);
            foreach (var r in new[] { new[] { "b", "1200" }, new[] { "a", "87" }, new[] { "c", "98000" } })
                list.Items.Add(new ListViewItem(r));
            using (Host(list))
            {
                list.SetSortColumn(1);   // as a click on the "Size" header
                var sizes = list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                // Which direction the first sort takes is left open. Only the numeric order and
                // its reversal on a second call are checked.
                var expected = list.ColumnSortOrder == SortOrder.Ascending ? new[] { "87", "1200", "98000" } : new[] { "98000", "1200", "87" };
                Assert.Equal(expected, sizes);
                list.SetSortColumn(1);   // a second click turns the order round
                Assert.Equal(expected.AsEnumerable().Reverse(), list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
            }
        }

        [Fact]
        public void ColumnListBoxChecksARowAndMovesWithTheKeyboard()
        {
            var rows = new ColumnListBox { Size = new Size(200, 150), ShowCheckBoxes = true, VisibleLinesPerItem = 2 };
            foreach (var name in new[] { "Alice", "Bob", "Carol" })
            {
                var item = new ListItem(name);
                item.SubItems.Add(name.ToLower() + "@example.org");
                rows.Items.Add(item);
            }
            using (Host(rows))
            {
                rows.Refresh();
                ListItem first = rows.Items.GetItem(0);
                Rectangle box = rows.GetItemBounds(0);
                Assert.NotEqual(Rectangle.Empty, box);
                int changes = 0;
                rows.AddSelectedIndexChanged((s, e) => changes++);
                // a click on the caption's check box checks the row without selecting it
                Rectangle check = (Rectangle)typeof(ListItem).GetProperty("CheckBounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(first);
                rows.GetType().GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(rows, new object[] { new MouseEventArgs(MouseButtons.Left, 1, check.X + 2, check.Y + 2, 0) });
                Assert.Equal(NodeCheckState.Checked, first.CheckState);
                // The check click did not focus or select any row.
                Assert.Equal(-1, rows.FocusedIndex);
                // a click on the row selects it; Down moves to the next one
                rows.GetType().GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(rows, new object[] { new MouseEventArgs(MouseButtons.Left, 1, box.Right - 10, box.Top + 5, 0) });
                Assert.Equal(0, rows.FocusedIndex);
                rows.GetType().GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(rows, new object[] { new KeyEventArgs(Keys.Down) });
                Assert.Equal(1, rows.FocusedIndex);
                Assert.Equal("Bob", rows.SelectedItem.Text);
                // Two selection changes: one from the row click and one from Down.
                Assert.Equal(2, changes);
            }
        }

        [Fact]
        public void TreeViewExCyclesACheckBoxThroughItsStates()
        {
            var tree = new TreeViewEx { Size = new Size(200, 150), CheckBoxes = true };
            tree.Nodes.Add("one");
            tree.Nodes.Add("two");
            tree.SetUseCheckBoxSelection(true);
            using (Host(tree))
            {
                TreeNode node = tree.Nodes[1];
                Assert.Equal(NodeCheckState.Unchecked, tree.GetNodeState(node));
                int checks = 0;
                tree.AfterCheck += (s, e) => checks++;
                // 10 pixels left of the node's text bounds, at mid height, is on its state icon.
                Point onBox = new Point(node.Bounds.Left - 10, node.Bounds.Top + node.Bounds.Height / 2);
                Send(tree, 0x0201, onBox.X, onBox.Y);   // WM_LBUTTONDOWN on the state icon
                Assert.Equal(NodeCheckState.Checked, tree.GetNodeState(node));
                Assert.True(node.Checked);
                Send(tree, 0x0201, onBox.X, onBox.Y);
                Assert.Equal(NodeCheckState.Mixed, tree.GetNodeState(node));
                Send(tree, 0x0201, onBox.X, onBox.Y);
                Assert.Equal(NodeCheckState.Unchecked, tree.GetNodeState(node));
                // One AfterCheck per click as the state runs Unchecked, Checked, Mixed, Unchecked.
                Assert.Equal(3, checks);
            }
        }

        [Fact]
        public void CheckedTreeViewCaptionListsTheCheckedNodes()
        {
            var box = new CheckedTreeView { Width = 200 };
            TreeViewEx tree = box.GetTreeView();
            tree.CheckBoxes = true;
            tree.SetUseCheckBoxSelection(true);
            var docs = tree.Nodes.Add("Documents");
            docs.Nodes.Add("Letters");
            tree.Nodes.Add("Music");
            box.SetDisplayMode(DisplayMode3.CheckedText);
            using (Host(box))
            {
                // The handle and the expanded parent give the child node bounds to click.
                tree.CreateControl();
                docs.Expand();
                foreach (TreeNode node in new[] { docs.Nodes[0], tree.Nodes[1] })
                    Send(tree, 0x0201, node.Bounds.Left - 10, node.Bounds.Top + node.Bounds.Height / 2);
                // Only checked nodes are listed, joined with a comma and a space. The unchecked
                // parent is left out.
                Assert.Equal("Letters, Music", box.Text);
            }
        }

        [Fact]
        public void RadioListBoxChecksTheItemWhoseCircleIsClicked()
        {
            var radio = new RadioListBox { Size = new Size(200, 120) };
            radio.Items.AddRange(new object[] { "Low", "Medium", "High" });
            using (Host(radio))
            {
                ListPropertyKind? changed = null;
                radio.ListPropertyChanged += (s, p) => changed = p;
                Rectangle row = radio.GetItemRectangle(2);
                // 8 pixels in from the row's left edge is on its circle.
                Send(radio, 0x0201, row.Left + 8, row.Top + row.Height / 2);
                Assert.Equal(2, radio.CurrentIndex);
                Assert.Equal(ListPropertyKind.CurrentIndex, changed);
                Assert.Equal(-1, radio.SelectedIndex);   // the circle click does not move the selection
            }
        }

        [Fact]
        public void ColorListBoxListsItsNamedColors()
        {
            var colors = new ColorListBox { Size = new Size(200, 120) };
            colors.ItemNames = new[] { "Red", "Green" };
            using (Host(colors))
            {
                Assert.Equal(new object[] { "Red", "Green" }, colors.Items.Cast<object>().ToArray());
                colors.SelectedIndex = 1;
                Assert.Equal("Green", colors.Text);
            }
        }

        [Fact]
        public void ColumnListBoxTopIndexReadsBackAsSet()
        {
            var rows = new ColumnListBox { Size = new Size(200, 150) };
            for (int i = 0; i < 30; i++) rows.Items.Add(new ListItem("Row " + i));
            using (Host(rows))
            {
                rows.TopIndex = 3;
                Assert.Equal(3, rows.TopIndex);
            }
        }

        public class Row { public int Number { get { return 42; } } }
        /// <summary>
        /// Number is an int, so both lists must turn it into text to show it.
        /// </summary>
        class TextList : OwnerDrawListBox { public string Text0() { return GetItemText(0); } }
        class DrawList : CheckedListBoxEx
        {
            /// <summary>
            /// Draws item 0 into a 120 x 20 rectangle on the given Graphics.
            /// </summary>
            public void Draw(Graphics g) { OnDrawItem(new DrawItemEventArgs(g, Font, new Rectangle(0, 0, 120, 20), 0, DrawItemState.None)); }
        }

        [Fact]
        public void ListsShowANumericDisplayMemberAsText()
        {
            var rows = new[] { new Row() };
            var text = new TextList { DataSource = rows, DisplayMember = "Number" };
            var check = new DrawList { DataSource = rows, DisplayMember = "Number", Size = new Size(120, 60) };
            using (Host(text))
            using (Host(check))
            using (var b = new Bitmap(120, 20))
            using (Graphics g = Graphics.FromImage(b))
            {
                Assert.Equal("42", text.Text0());
                g.Clear(Color.White);
                check.Draw(g);
                // More than 5 pixels darker than 0.4 brightness means the item was drawn.
                Assert.True(Pixels.Count(b, c => c.GetBrightness() < 0.4f) > 5, "the item is drawn");
            }
        }

        class RecreatedList : ExtendedListView { public void Recreate() { RecreateHandle(); } }

        [Fact]
        public void OwnerDataListKeepsItsCountWhenItsHandleIsRecreated()
        {
            var list = new RecreatedList { Size = new Size(300, 150), OwnerDraw = true };
            list.Columns.Add("Name", 100);
            list.VirtualItemCount = 5;
            using (Host(list))
            {
                // Recreating the handle must keep the virtual item count that was set before the
                // list was shown.
                list.Recreate();
                Application.DoEvents();
                Assert.Equal(5, list.VirtualItemCount);
            }
        }
    }
}

namespace AppControls.Tests
{
    public class FolderTreeTests
    {
        [Fact]
        public void ShellTreeViewBrowsesTheFoldersOfThisMachine()
        {
            // A unique temporary folder. The finally block deletes it with all its contents.
            string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "foldertree-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "beta"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "alpha", "inner"));
            try
            {
                var tree = new ShellTreeView { Size = new Size(250, 200) };
                using (var f = new Form { ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = new Point(40, 40) })
                {
                    f.Controls.Add(tree);
                    f.Show();
                    Application.DoEvents();
                    // the tree starts at the desktop: My Computer and Home under it
                    Assert.Contains("My Computer", tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));

                    tree.PopulateFromPath(root, true);
                    TreeNode top = tree.Nodes[0];
                    // Child folders are listed by name, so alpha comes before beta even though
                    // beta was created first.
                    Assert.Equal(new[] { "alpha", "beta" }, top.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                    TreeNode alpha = top.Nodes[0];
                    alpha.Expand();   // reads the folder's children
                    Assert.Equal(new[] { "inner" }, alpha.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                    TreeNode beta = top.Nodes[1];
                    beta.Expand();    // an empty folder loses its expand button
                    Assert.Empty(beta.Nodes);
                }
            }
            finally
            {
                System.IO.Directory.Delete(root, true);
            }
        }
    }
}
