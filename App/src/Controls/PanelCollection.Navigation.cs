// PanelCollection as the pane list of a NavigationStack: the stack follows inserts, removals and
// clears to keep its child controls and their owner in step.
namespace App.Controls
{
    public partial class PanelCollection
    {
        /// <summary>Raised after a pane is inserted (index, pane).</summary>
        public event ButtonEventHandler Inserted
        {
            add { this.Insert += value; }
            remove { this.Insert -= value; }
        }

        /// <summary>Raised after a pane is removed (index, pane).</summary>
        public event ButtonEventHandler Removed
        {
            add { this.RemoveComplete += value; }
            remove { this.RemoveComplete -= value; }
        }

        /// <summary>Raised when the collection is cleared, while its panes are still listed.</summary>
        public event ResetHandler Cleared;

        public NavigationSubPanel GetItem(int index) { return (NavigationSubPanel)this.List[index]; }

        protected override void OnClear()
        {
            base.OnClear();
            if (this.Cleared != null) this.Cleared();
        }
    }
}
