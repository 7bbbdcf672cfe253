// The combo boxes and drop-downs pick and report as their code says (under Mono the item
// data, font list, drives and popups are served as design.md says).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    /// <summary>
    /// Each test builds one control, hosts it in a shown form through Host, drives it through
    /// public members or through protected handlers that small nested subclasses expose, and then
    /// checks what the control reports.
    /// </summary>
    public class DropDownTests
    {
        /// <summary>
        /// Exposes the protected OnMouseUp so a test can feed the list a mouse release at chosen
        /// coordinates without any real pointer input.
        /// </summary>
        class ClickList : ListBox { public void Release(MouseEventArgs e) { OnMouseUp(e); } }

        /// <summary>
        /// Puts the control on a new borderless-to-the-taskbar form at a fixed screen spot, shows
        /// it and returns the form, so the caller's using disposes the form and with it the hosted
        /// control.
        /// </summary>
        static Form Host(Control c)
        {
            var f = new Form { ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = new Point(40, 40) };
            f.Controls.Add(c);
            f.Show();
            // Runs the messages queued by Show, so handles exist and first layout and item filling
            // have happened before the test reads lists, positions or sizes.
            Application.DoEvents();
            return f;
        }

        [Fact]
        public void ColorComboBoxListsNamedColorsAndPicksOne()
        {
            var combo = new ColorComboBox();
            using (Host(combo))
            {
                Assert.Contains("Red", combo.Items.Cast<object>().Select(o => o.ToString()));
                // Named colours such as Red are listed, but the system colour name Control is left
                // out.
                Assert.DoesNotContain("Control", combo.Items.Cast<object>().Select(o => o.ToString()));
                string picked = null;
                // The handler reads Text at the moment the event fires, so the assert also proves
                // Text is already updated when SelectedIndexChanged is raised.
                combo.SelectedIndexChanged += (s, e) => picked = combo.Text;
                combo.SelectedIndex = combo.Items.IndexOf("Red");
                Assert.Equal("Red", picked);
            }
        }

        [Fact]
        public void FontComboBoxListsInstalledFamiliesSorted()
        {
            var combo = new FontComboBox();
            using (Host(combo))
            {
                var names = combo.Items.Cast<FontEntry>().Select(e => e.ToString()).ToList();
                Assert.NotEmpty(names);
                // Sorting the names with the current-culture comparer must give back the same
                // list, so the items are already in that order.
                Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture).ToList(), names);
                // Every listed entry must report the TrueType kind.
                Assert.All(combo.Items.Cast<FontEntry>(), e => Assert.Equal(FontKind.TrueType, e.FontType));
            }
        }

        [Fact]
        public void CheckComboBoxKeepsCheckedItemsAndJoinsTheirText()
        {
            var combo = new CheckComboBox();
            combo.Items.AddRange(new object[] { "One", "Two", "Three" });
            using (Host(combo))
            {
                var changed = new System.Collections.Generic.List<int>();
                // Collects the indices in the order the event fires, so both which items changed
                // and the order are checked.
                combo.CheckedIndexChanged += (s, i) => changed.Add(i);
                Assert.True(combo.SetItemChecked(0, true));
                Assert.True(combo.SetItemChecked(2, true));
                // Index 3 is past the last of the three items, so the call returns false; the
                // final event list shows it raised no event either.
                Assert.False(combo.SetItemChecked(3, true));
                Assert.True(combo.IsItemChecked(2));
                Assert.False(combo.IsItemChecked(1));
                // The text joins the checked items' text with ", " in item order, skipping the
                // unchecked "Two".
                Assert.Equal("One, Three", combo.Text);
                combo.SetItemChecked(0, false);
                Assert.Equal("Three", combo.Text);
                // Three events: check 0, check 2, uncheck 0; the failed call on index 3 adds
                // nothing.
                Assert.Equal(new[] { 0, 2, 0 }, changed);
                Assert.Single(combo.CheckedIndices);
            }
        }

        [Fact]
        public void DriveComboBoxListsTheComputerAndDrivesAndReportsTheChosenOne()
        {
            var combo = new DriveComboBox();
            using (Host(combo))
            {
                // One entry more than there are logical drives: item 0 is the computer and the
                // drives follow from index 1.
                Assert.Equal(Environment.GetLogicalDrives().Length + 1, combo.Items.Count);
                DriveVolumeInfo chosen = null;
                combo.AddDriveSelected((s, d) => chosen = d);
                combo.SelectedIndex = 1;
                Assert.NotNull(chosen);
                // Item 1 maps to the first logical drive, so drive k sits at item k + 1.
                Assert.Equal(Environment.GetLogicalDrives()[0], chosen.DrivePath);
                // The drive item shows some non-empty text.
                Assert.False(string.IsNullOrEmpty(combo.Items[1].ToString()));
            }
        }

        /// <summary>
        /// Feeds a left-button press at a chosen point in the control's own coordinates through the
        /// protected OnMouseDown.
        /// </summary>
        class ClickTree : CheckedTreeView { public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); } }

        [Fact]
        public void DropDownBoxDropsItsContentAndClosesItWithAClick()
        {
            var box = new ClickTree { Width = 200 };
            // Nodes go into the inner tree view before the box is shown.
            box.GetTreeView().Nodes.Add("One");
            box.GetTreeView().Nodes.Add("Two");
            using (Host(box))
            {
                int shown = 0, closed = 0;
                box.ShowDropDown += (s, e) => shown++;
                box.DropDownClosed += (s, e) => closed++;
                box.Press(box.Width - 5, 5);           // the arrow opens the popup under the box
                Application.DoEvents();
                // The tree view is found inside a form of its own, so dropping down moves the
                // content into a popup form.
                Form popup = box.GetTreeView().FindForm();
                Assert.True(popup.Visible);
                // The popup's screen location is the box's bottom-left corner converted to screen
                // coordinates, and its size is the box width by DropDownHeight.
                Assert.Equal(box.PointToScreen(new Point(0, box.Height)), popup.Location);
                Assert.Equal(new Size(box.Width, box.DropDownHeight), popup.Size);
                box.Press(box.Width - 5, 5);           // and a second click closes it
                // No message pump runs before this check, so the close happens synchronously
                // inside the second press.
                Assert.False(popup.Visible);
                // Each event fired exactly once over the open-and-close pair.
                Assert.Equal(new[] { 1, 1 }, new[] { shown, closed });
            }
        }

        [Fact]
        public void TreeViewPanelShowsThePickedFolder()
        {
            var panel = new TreeViewPanel { Width = 220 };
            using (Host(panel))
            {
                TreeNode desktop = panel.Tree.Nodes[0];
                // Before any pick the panel shows the text of the first root node.
                Assert.Equal("Desktop", panel.Text);
                // "My Computer" is found among Desktop's direct children.
                TreeNode computer = desktop.Nodes.Cast<TreeNode>().First(n => n.Text == "My Computer");
                panel.Tree.SelectedNode = computer;
                Assert.Equal("My Computer", panel.Text);
                // SelectedIndex reports the image index of the chosen node.
                Assert.Equal(computer.ImageIndex, panel.SelectedIndex);
            }
        }

        /// <summary>
        /// Types one character through the protected OnKeyPress as if it came from the keyboard.
        /// </summary>
        class TypingBox : TypeAheadComboBox { public void Type(char c) { OnKeyPress(new KeyPressEventArgs(c)); } }

        [Fact]
        public void TypeAheadComboBoxCompletesWhatIsTyped()
        {
            var box = new TypingBox();
            box.Items.AddRange(new object[] { "First item", "Second item", "Third item" });
            using (Host(box))
            {
                box.ButtonsEnabled = false;   // detaches the tool bar, completion stays on
                // Starting from empty text makes the typed character the whole prefix to match.
                box.Text = "";
                box.Type('T');
                // Only "Third item" starts with 'T', so index 2 is chosen and its full text fills
                // the box.
                Assert.Equal(2, box.SelectedIndex);
                Assert.Equal("Third item", box.Text);
                Assert.Equal("hird item", box.SelectedText);   // the completion stays selected
            }
        }

        /// <summary>
        /// Sets the text and raises Validated, the path by which an entry reaches the history in
        /// these tests.
        /// </summary>
        class HistoryBox : HistoryComboBox { public void Enter(string text) { Text = text; OnValidated(EventArgs.Empty); } }

        [Fact]
        public void HistoryComboBoxKeepsItsHistoryInTheRegistry()
        {
            // A GUID in "N" format (32 hex digits, no hyphens) makes the subkey unique, so
            // separate runs never share saved history.
            string category = @"Software\AppControlsTests\History" + Guid.NewGuid().ToString("N");
            try
            {
                var box = new HistoryBox();
                using (Host(box))
                {
                    box.Configure(Microsoft.Win32.Registry.CurrentUser, category, 10);
                    box.Enter("alpha");
                    box.Enter("beta");
                    box.Enter("alpha");   // an entry used again moves to the top
                    // "alpha" entered twice appears once and first, so the list is ordered most
                    // recent first with no duplicates.
                    Assert.Equal(new object[] { "alpha", "beta" }, box.Items.Cast<object>().ToArray());
                }
                box.Dispose();             // the history is written when the box goes
                var again = new HistoryBox();
                using (Host(again))
                {
                    again.Configure(Microsoft.Win32.Registry.CurrentUser, category, 10);
                    // A fresh box configured with the same key reads the saved entries back in the
                    // same order.
                    Assert.Equal(new object[] { "alpha", "beta" }, again.Items.Cast<object>().ToArray());
                }
            }
            finally
            {
                // Runs even when an assert fails; passing false for throwOnMissingSubKey means no
                // exception if the key was never created.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\AppControlsTests", false);
            }
        }

        /// <summary>
        /// Raises the grip's Click through the protected OnClick, without a real mouse click.
        /// </summary>
        class PressGrip : SizeGrip { public void Press() { OnClick(EventArgs.Empty); } }

        [Fact]
        public void ButtonComboBoxHostsItsButtonsInTheEditBox()
        {
            var box = new ButtonComboBox();
            var left = new SizeGrip { Align = ButtonAlignment.Left, Text = "<" };
            var right = new PressGrip { Align = ButtonAlignment.Right, Text = ">" };
            // Both buttons go into the integrated tool bar before the box is shown and its handle
            // made.
            box.IntegratedToolBar.Add(left);
            box.IntegratedToolBar.Add(right);
            using (Host(box))
            {
                Assert.NotNull(left.Parent);
                Assert.Same(left.Parent, right.Parent);       // both sit in the edit child
                // The shared parent is a child control, not the combo box itself.
                Assert.NotSame(box, left.Parent);
                // The left-aligned button is laid out before the right-aligned one.
                Assert.True(left.Left < right.Left);
                int clicks = 0;
                right.Click += (s, e) => clicks++;
                right.Press();
                Assert.Equal(1, clicks);
            }
        }

        [Fact]
        public void DropDownHostShowsItsContentUnderTheOwnerAndClosesWhenAnItemIsChosen()
        {
            var owner = new Button { Size = new Size(80, 20) };
            using (Host(owner))
            using (var host = new DropDownHost(owner))
            {
                var list = new ClickList { Size = new Size(120, 90) };
                list.Items.AddRange(new object[] { "a", "b" });
                host.SetContent(list);
                PopupPosition chosen = null;
                host.AddItemChosen(p => chosen = p);
                // The point is relative to the owner: (0, owner.Height) is just below its
                // bottom-left corner, and the call returns true when the popup is shown.
                Assert.True(host.TryShowPopup(new Point(0, owner.Height)));
                Application.DoEvents();
                Form popup = list.FindForm();
                Assert.True(popup.Visible);
                // Expected size is 122 by 113: the list's 120 width plus 2, and its 90 height plus
                // 21 plus 2.
                Assert.Equal(new Size(122, 90 + 21 + 2), popup.Size);
                Assert.Equal(owner.PointToScreen(new Point(0, owner.Height)), popup.Location);
                host.SetBorder(BorderKind.LeftClick);
                // A left release at (5, 6) in list coordinates with the LeftClick border setting.
                list.Release(new MouseEventArgs(MouseButtons.Left, 1, 5, 6, 0));
                // The reported position is the release point in the list's coordinates, and
                // choosing closes the popup.
                Assert.Equal(new Point(5, 6), chosen.GetPosition());
                Assert.False(popup.Visible);
            }
        }

        [Fact]
        public void DisabledColorComboBoxWithNothingSelectedDraws()
        {
            var combo = new ColorComboBox();
            using (Host(combo))
            {
                combo.SelectedIndex = -1;
                combo.Enabled = false;              // its window paints the disabled look
                // Refresh paints at once, so a failure in the disabled, nothing-selected paint
                // path would happen here.
                combo.Refresh();
                // (Mono's window procedure swallows a paint exception and destroys the control.)
                Assert.False(combo.IsDisposed, "painting the disabled box failed");
                // The window is still alive after the paint.
                Assert.True(combo.IsHandleCreated);
            }
        }

        [Fact]
        public void ListViewComboBoxShowsAllColumnsOfARowWithFewerSubItems()
        {
            var combo = new ListViewComboBox { DisplayMode = DisplayMode2.AllColumns };
            combo.AdvListViewRef.Columns.Add("Name", 80);
            combo.AdvListViewRef.Columns.Add("Mail", 80);
            // The row has only its first cell, with no sub item for the "Mail" column.
            combo.AdvListViewRef.Items.Add("Alice");       // no sub item for the second column
            using (Host(combo))
            {
                combo.AdvListViewRef.Items[0].Selected = true;
                // The pump lets the selection change reach the combo box before its text is read.
                Application.DoEvents();
                // AllColumns joins every column's text with ", ", and the missing sub item counts
                // as empty, giving "Alice, ".
                Assert.Equal("Alice, ", combo.Text);
            }
        }

        [Fact]
        public void DriveComboBoxKeepsTheChosenDriveWhenShownAgain()
        {
            var combo = new DriveComboBox();
            using (Host(combo))
            {
                combo.SelectedIndex = 1;
                combo.Visible = false;
                // Hiding and showing again must not reset the selection made before.
                combo.Visible = true;
                Application.DoEvents();
                Assert.Equal(1, combo.SelectedIndex);
            }
        }
    }
}
