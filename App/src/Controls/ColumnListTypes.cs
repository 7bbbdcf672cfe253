// Types ColumnListBox and its ListItem/ListSubItem rows share and no file defines: property keys,
// events and the item collections.
using System;
using System.Collections;

namespace App.Controls
{
    /// <summary>ColumnListBox property that changed.</summary>
    public enum PropertyChangeKey
    {
        AlternateRowColor, BackColor, BorderPadding, BorderSpace, CaptionFont, CellMargin, CheckImage,
        CheckImageOverride, DividerColor, GradientBottomColor, GradientTopColor, GridLineWidth,
        HeaderBackColor, HoverBorderColor, HoverColor, ItemBorderColor, ItemBorderVisible, ItemImage,
        ItemsFont, RepaintEnabled, SelectedTextColor, ShowCheckBoxes, ShowImages, Sorting, Style,
        ThreeState, TopIndex, TrackSystemColors, VisibleLinesPerItem,
    }

    public delegate void PropertyChangeHandler3(object sender, PropertyChangeKey property);

    /// <summary>ListItem property that changed.</summary>
    public enum ItemProperty2
    {
        BackColor, CheckState, FontStyle, ForeColor, ImageIndex, Indentation, Item, ShowFocus,
        SubItemIndentation, Tag, Text,
    }

    public delegate void ItemChangedHandler(ListItem sender, ItemProperty2 property);

    /// <summary>ListSubItem property that changed.</summary>
    public enum SubItemProperty
    {
        CheckState, FontStyle, ForeColor, ImageIndex, Indentation, ShowFocus, SubItemIndentation, Tag, Text,
    }

    public delegate void SubItemChangedHandler(ListSubItem sender, SubItemProperty property);

    /// <summary>The rows of a ColumnListBox (or a plain list of rows, such as the rows on
    /// screen). Rows added to a list box's collection belong to that list box; a change raises
    /// Changed.</summary>
    public class ItemCollection : CollectionBase
    {
        private readonly ColumnListBox owner;
        private EventHandler changed;

        public ItemCollection() { }
        public ItemCollection(ColumnListBox owner) { this.owner = owner; }

        public void AddChanged(EventHandler handler) { changed += handler; }

        public ListItem GetItem(int index) { return (ListItem)List[index]; }
        public ListItem this[int index] { get { return GetItem(index); } }
        public int Add(ListItem item) { return List.Add(item); }
        public ListItem Add(string text) { ListItem item = new ListItem(text); Add(item); return item; }
        public void AddRange(ListItem[] items) { foreach (ListItem item in items) Add(item); }
        public void Remove(ListItem item) { List.Remove(item); }
        public bool Contains(ListItem item) { return List.Contains(item); }
        public int IndexOf(ListItem item) { return List.IndexOf(item); }

        protected override void OnValidate(object value)
        {
            if (!(value is ListItem)) throw new ArgumentException("Not a ListItem.", "value");
        }

        /// <summary>Sorts the rows (ListItem is IComparable: by text, in the list's order).</summary>
        public void Sort() { InnerList.Sort(); OnChanged(); }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            if (owner != null) ((ListItem)value).ListView = owner;
            OnChanged();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            if (owner != null) ((ListItem)value).ListView = null;
            OnChanged();
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            OnChanged();
        }

        private void OnChanged() { if (owner != null && changed != null) changed(this, EventArgs.Empty); }
    }

    /// <summary>The cells of a ListItem after its first one.</summary>
    public class SubItemCollection : CollectionBase
    {
        private readonly ListItem owner;

        public SubItemCollection(ListItem owner) { this.owner = owner; }

        public ListSubItem GetItem(int index) { return (ListSubItem)List[index]; }
        public ListSubItem this[int index] { get { return GetItem(index); } }
        public int Add(ListSubItem item) { return List.Add(item); }
        public ListSubItem Add(string text) { ListSubItem item = new ListSubItem(text); Add(item); return item; }
        public void Remove(ListSubItem item) { List.Remove(item); }
        public bool Contains(ListSubItem item) { return List.Contains(item); }

        protected override void OnValidate(object value)
        {
            if (!(value is ListSubItem)) throw new ArgumentException("Not a ListSubItem.", "value");
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            ((ListSubItem)value).ListViewItem = owner;
            if (owner.ListView != null) owner.ListView.Invalidate();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            ((ListSubItem)value).ListViewItem = null;
            if (owner.ListView != null) owner.ListView.Invalidate();
        }
    }
}

namespace App.Controls
{
    /// <summary>ScrollWindowEx flags (SW_*), as ColumnListBox names them.</summary>
    [System.Flags]
    public enum ScrollWindowFlags
    {
        ScrollChildren = 0x0001,
        Invalidate = 0x0002,
        Erase = 0x0004,
    }
}
