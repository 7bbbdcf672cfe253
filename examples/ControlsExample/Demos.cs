// Extra wiring of the example for the calendar, the themed context menu and (as they come) the
// panels, tabs and toolbars: their events go to the status line.
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using App.Theming;

static class Demos
{
    /// <summary>Shows text once the mouse handlers of the example have run (they report Click and MouseDown).</summary>
    static void Say(Label status, string text)
    {
        // BeginInvoke posts the change to run after the current handlers, so the example's own
        // Click and MouseDown reports do not overwrite it. It needs the label's handle to exist.
        status.BeginInvoke((Action)(() => status.Text = text));
    }

    /// <summary>Reports the events of the control just created.</summary>
    public static void Wire(Control c, Label status)
    {
        if (c is MonthCalendarView calendar)
            calendar.AddDateChanged((s, e) => Say(status, "DateChanged: " + e.Start.ToShortDateString() + " - " + e.End.ToShortDateString()));
        if (c is CollapsibleBar sections)
        {
            sections.Size = new Size(240, 330);
            foreach (var name in new[] { "File and Folder Tasks", "Other Places", "Details" })
            {
                var panel = new CollapsiblePanel { Caption = name, Height = 80 };
                var list = new Label { Text = "  " + name + ": first\n  " + name + ": second", Dock = DockStyle.Fill, BackColor = Color.Transparent };
                panel.Controls.Add(list);
                // Panels are added before the PropertyChange loop below, so every one of them gets
                // the handler.
                sections.PanelsValue().Add(panel);
            }
            sections.CollapsibleBarPropertyChange += (s, e) => status.Text = "CollapsibleBar: " + e;
            foreach (CollapsiblePanel p in sections.PanelsValue())
                p.PropertyChange += (s, e) => status.Text = "CollapsiblePanel \"" + ((CollapsiblePanel)s).Caption + "\": " + e + " -> " + ((CollapsiblePanel)s).DockState;
        }
        if (c is TabStripControl tabs)
        {
            tabs.Size = new Size(420, 260);
            foreach (var name in new[] { "General", "Accounts", "Audio devices", "Network", "Advanced settings", "About" })
            {
                var page = new TabPageControl(name);
                page.Controls.Add(new Label { Text = "This is the \"" + name + "\" page.", AutoSize = true, Location = new Point(12, 12) });
                tabs.TabPages.Add(page);
            }
            // Goes through Say, like the other handlers fired by clicks, so the example's mouse
            // reports do not hide it.
            tabs.SelectedIndexChanged += (s, e) => Say(status, "TabStripControl: selected \"" + tabs.SelectedTab?.Title + "\"");
            tabs.TabClosing += (s, page, options) =>
            {
                // Only the "General" page refuses to close. Every other tab closes.
                options.CloseTab = page.Title != "General";
                Say(status, "TabStripControl: " + (options.CloseTab ? "closed \"" : "kept \"") + page.Title + "\"");
            };
        }
        if (c is NavigationHost nav)
        {
            nav.Size = new Size(220, 330);
            foreach (var name in new[] { "Mail", "Calendar", "Contacts", "Tasks" })
            {
                var stack = new NavigationStack { PanelTitle = name };
                foreach (var title in new[] { "Favorite " + name, "All " + name })
                {
                    var pane = new NavigationSubPanel { TitleText = title, Height = 100 };
                    pane.Controls.Add(new Label { Text = title + ": first\n" + title + ": second", Location = new Point(8, 26), AutoSize = true, BackColor = Color.Transparent });
                    stack.Panels.Add(pane);
                }
                nav.Stacks.Add(stack);
            }
            nav.SelectedIndexChanged += (s, e) => Say(status, "NavigationHost: showing \"" + nav.SelectedStack.PanelTitle + "\"");
            nav.VisibleButtonsChanged += (s, e) => Say(status, "NavigationHost: " + nav.VisibleButtons + " large buttons");
        }
        if (c is NavigationBar navBar)
        {
            foreach (var r in new[] { "Inbox|12 unread", "Sent Items|3 today", "Drafts|1 draft" })
            {
                // Each entry is "text|sub-item": the first part becomes the item and the second
                // its sub-item.
                var parts = r.Split('|');
                var item = new ListItem(parts[0]);
                item.SubItems.Add(parts[1]);
                navBar.ListBox.Items.Add(item);
            }
            navBar.SelectionChanged += (s, p) => Say(status, "NavigationBar: " + p + " -> \"" + navBar.Text + "\"");
            navBar.ListBox.SelectedIndexChanged += (s, e) => Say(status, "NavigationBar: showing \"" + navBar.Text + "\"");
        }
        if (c is FloatingToolbar.d strip)
        {
            strip.Width = 460;
            var standard = new FloatingToolbar.G { Text = "Standard" };
            foreach (var name in new[] { "New", "Open", "Save" }) standard.Items.Add(new FloatingToolbar.MenuEntry(name));
            // A separator entry with no text divides the file commands from the Edit menu.
            standard.Items.Add(new FloatingToolbar.MenuEntry { Kind = FloatingToolbar.ItemKind.Separator });
            var edit = new FloatingToolbar.MenuEntry("Edit");
            foreach (var name in new[] { "Cut", "Copy", "Paste" })
            {
                var state = new MenuState(name);
                state.Click += (s, e) => Say(status, "Toolbar menu: " + ((MenuItem)s).Text);
                edit.Items.Add(state);
            }
            standard.Items.Add(edit);
            var format = new FloatingToolbar.G { Text = "Format" };
            foreach (var name in new[] { "Bold", "Italic", "Underline" }) format.Items.Add(new FloatingToolbar.MenuEntry(name));
            foreach (var toolbar in new[] { standard, format })
            {
                // The handlers are attached after the toolbar joins the strip. Both toolbars get
                // the same two handlers.
                strip.AddToolbar(toolbar);
                toolbar.ItemClicked += (s, entry) => Say(status, "Toolbar \"" + s.Text + "\": " + entry.Text);
                toolbar.DockChanged += (s, e) => Say(status, "Toolbar \"" + ((Control)s).Text + "\": " + (((FloatingToolbar.G)s).IsFloating ? "floating" : "docked"));
            }
        }
        if (c is StatusBarEx bar)
        {
            var icon = new Bitmap(16, 16);
            // A 16x16 picture with a green dot inset 2 pixels on each side, on a transparent
            // ground.
            using (var g = Graphics.FromImage(icon)) { g.Clear(Color.Transparent); g.FillEllipse(Brushes.ForestGreen, 2, 2, 12, 12); }
            var ready = new StatusPanel();
            ready.SetText("Ready");
            // Spring takes the width left over, the icon panel keeps 24 pixels, and the line panel
            // sizes to its text.
            ready.SetAutoSizeMode(StatusBarPanelAutoSize.Spring);
            var online = new StatusPanel();
            online.SetImage(icon);
            online.SetWidth(24);
            var line = new StatusPanel();
            line.SetText("Line 1, Col 1");
            line.SetAutoSizeMode(StatusBarPanelAutoSize.Contents);
            line.SetBorderStyle(PanelBorderStyle.Raised);
            bar.Panels.Add(ready);
            bar.Panels.Add(online);
            bar.Panels.Add(line);
            // Every panel whose bounds hold the click point writes the status, so if bounds
            // overlap the last such panel wins.
            bar.MouseClick += (s, e) =>
            {
                foreach (StatusPanel p in bar.Panels)
                    if (p.GetBounds().Contains(e.Location)) status.Text = "StatusBarEx: panel \"" + p.GetText() + "\" clicked";
            };
        }
    }

    /// <summary>A themed context menu on the stage: right click opens it, the chosen item shows in the status line.</summary>
    public static void StageMenu(Control stage, Label status)
    {
        var menu = new ThemedContextMenu();
        // One handler serves every item. It reads the text from the sender, so each sender must be
        // an OwnerDrawMenuItem.
        EventHandler chosen = (s, e) => status.Text = "Menu: " + ((OwnerDrawMenuItem)s).Text;
        menu.Items.Add(new OwnerDrawMenuItem("Open", -1, Shortcut.CtrlO, chosen));
        menu.Items.Add(new OwnerDrawMenuItem("Save", -1, Shortcut.CtrlS, chosen));
        menu.Items.Add(new OwnerDrawMenuItem("-"));
        var more = new OwnerDrawMenuItem("More");
        more.MenuItems.Add(new OwnerDrawMenuItem("First", -1, Shortcut.None, chosen));
        more.MenuItems.Add(new OwnerDrawMenuItem("Second", -1, Shortcut.None, chosen));
        menu.Items.Add(more);
        var check = new OwnerDrawMenuItem("Checked item", -1, Shortcut.None, chosen) { Checked = true };
        menu.Items.Add(check);
        menu.Items.Add(new OwnerDrawMenuItem("Disabled", -1, Shortcut.None, chosen) { Enabled = false });
        // Opens on release of the right button, at the mouse point relative to the stage.
        stage.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) menu.Show(stage, e.Location); };
    }
}
