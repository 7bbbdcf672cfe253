// PanelCollection: the panels of a StatusBarEx (StatusPanels), a CollapsibleBar or a
// NavigationStack, with the notifications those controls lay themselves out on.
using System;
using System.Collections;

namespace App.Controls
{
    public partial class PanelCollection : CollectionBase
    {
        private readonly StatusBarEx statusBar;

        /// <summary>Raised before a panel is inserted.</summary>
        public event EventHandler BeforeInsert;
        /// <summary>Raised after a panel is inserted (index, panel).</summary>
        public event ButtonEventHandler Insert;
        /// <summary>Raised after a panel is removed (index, panel).</summary>
        public event ButtonEventHandler RemoveComplete;

        public PanelCollection()
        {
        }

        public PanelCollection(StatusBarEx statusBar)
        {
            this.statusBar = statusBar;
        }

        public int Add(object panel) { return this.List.Add(panel); }
        public void AddRange(object[] panels) { foreach (object p in panels) this.List.Add(p); }
        public void Remove(object panel) { this.List.Remove(panel); }
        public int IndexOf(object panel) { return this.List.IndexOf(panel); }
        public bool Contains(object panel) { return this.List.Contains(panel); }
        public object this[int index] { get { return this.List[index]; } }

        public StatusPanel GetPanel(int index) { return (StatusPanel)this.List[index]; }
        public CollapsiblePanel GetByIndex(int index) { return (CollapsiblePanel)this.List[index]; }

        protected override void OnInsert(int index, object value)
        {
            base.OnInsert(index, value);
            if (this.BeforeInsert != null) this.BeforeInsert(this, EventArgs.Empty);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            StatusPanel panel = value as StatusPanel;
            if (panel != null && this.statusBar != null)
            {
                panel.SetStatusBarControl(this.statusBar);
                if (panel.GetHostControl() != null) this.statusBar.Controls.Add(panel.GetHostControl());
                this.Changed();
            }
            if (this.Insert != null) this.Insert(index, value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            StatusPanel panel = value as StatusPanel;
            if (panel != null && this.statusBar != null)
            {
                if (panel.GetHostControl() != null) this.statusBar.Controls.Remove(panel.GetHostControl());
                panel.SetStatusBarControl(null);
                this.Changed();
            }
            if (this.RemoveComplete != null) this.RemoveComplete(index, value);
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            if (this.statusBar != null) this.Changed();
        }

        private void Changed()
        {
            if (this.statusBar.IsHandleCreated) this.statusBar.LayoutPanels();
            this.statusBar.Invalidate();
        }
    }
}
