// NavigationSubPanel: a NavigationPane as one pane of a NavigationStack (the name the stack and
// its host know the panes by). The stack sets its owner and lays it out; the host collapses it to
// its title bar and expands it again when room changes.
using System.ComponentModel;

namespace App.Controls
{
    [ToolboxItem(false)]
    public class NavigationSubPanel : NavigationPane
    {
        private bool expanded = true;
        private int expandedHeight = -1;
        private int minimumHeight = -1;

        /// <summary>The stack that holds the pane.</summary>
        public NavigationStack OwnerStack
        {
            get { return this.PaneGroup; }
            set { this.PaneGroup = value; }
        }

        /// <summary>Places the title bar and the splitter after the stack moved the pane.</summary>
        public void AdjustLayout()
        {
            this.LayoutPanels();
        }

        /// <summary>Smallest height the stack leaves the pane when it is the last one; -1 takes
        /// the stack's default.</summary>
        [DefaultValue(-1)]
        public int MinimumHeight
        {
            get { return this.minimumHeight; }
            set
            {
                if (this.minimumHeight != value)
                {
                    this.minimumHeight = value;
                    this.RaisePropertyChanged(NavigationSubPanelProperty.MinimumHeight);
                }
            }
        }

        /// <summary>Whether the pane shows its content; a collapsed pane keeps only its bar and
        /// gets its height back when it expands.</summary>
        [DefaultValue(true)]
        public bool Expanded
        {
            get { return this.expanded; }
            set
            {
                if (this.expanded == value) return;
                this.expanded = value;
                if (value)
                {
                    if (this.expandedHeight > 0) this.Height = this.expandedHeight;
                }
                else
                {
                    this.expandedHeight = this.Height;
                    this.Height = this.IsTitleShown ? this.TitleHeight : this.SplitterHeight;
                }
                this.RaisePropertyChanged(NavigationSubPanelProperty.Expanded);
                NavigationStack stack = this.OwnerStack;
                if (stack != null && stack.Host != null) stack.Host.PerformLayout();
            }
        }
    }
}
