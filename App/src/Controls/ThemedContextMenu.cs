// ThemedContextMenu: the themed popup menu as MonthCalendarView uses it (its month and "Go to
// today" menus): App.Theming.ContextMenuComponent with the item accessor and Refresh it calls.
using App.Theming;

namespace App.Controls
{
    public class ThemedContextMenu : ContextMenuComponent
    {
        public global::G.MenuItemCollection GetItems()
        {
            return this.Items;
        }

        /// <summary>Drops the popup built last, so the next Show lays the items out anew.</summary>
        public void Refresh()
        {
            if (this.activeMenu != null)
            {
                this.activeMenu.Dispose();
                this.activeMenu = null;
            }
        }
    }
}
