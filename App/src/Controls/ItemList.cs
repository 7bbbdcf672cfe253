// ItemList: the panes of a navigation stack that NavigationHost picks out (the expanded or the
// collapsed ones), in stack order.
using System.Collections;

namespace App.Controls
{
    public class ItemList : CollectionBase
    {
        public int Add(NavigationSubPanel panel) { return this.List.Add(panel); }
        public NavigationSubPanel GetItem(int index) { return (NavigationSubPanel)this.List[index]; }
    }
}
