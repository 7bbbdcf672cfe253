// MenuEntry: one entry of a floating toolbar (a button, a separator, or a hosted combo box or
// control), with the sub items its drop-down menu shows. MenuHost turns a list of them into the
// items of a themed menu; the toolbar G draws them as its buttons.
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;

namespace FloatingToolbar
{
    /// <summary>What a toolbar entry is.</summary>
    public enum ItemKind { Button, Separator }

    public class MenuEntry
    {
        private string name = string.Empty;
        private string text = string.Empty;
        private ItemKind kind = ItemKind.Button;
        private FlatComboBox comboBox;
        private Control control;
        private int imageIndex = -1;
        private Image image;
        private Shortcut shortcut = Shortcut.None;
        private bool visible = true;
        private bool ownerDraw;
        private readonly global::e.ItemList items = new global::e.ItemList();

        /// <summary>Raised when the entry's button is clicked.</summary>
        public event EventHandler Click;

        public MenuEntry() { }

        public MenuEntry(string text) { this.text = text; }

        public MenuEntry(string text, EventHandler click) : this(text) { if (click != null) this.Click += click; }

        public string Name { get { return this.name; } set { this.name = value; } }
        public string Text { get { return this.text; } set { this.text = value; } }
        public ItemKind Kind { get { return this.kind; } set { this.kind = value; } }
        public FlatComboBox ComboBox { get { return this.comboBox; } set { this.comboBox = value; } }
        public Control Control { get { return this.control; } set { this.control = value; } }
        public int ImageIndex { get { return this.imageIndex; } set { this.imageIndex = value; } }
        public Image Image { get { return this.image; } set { this.image = value; } }
        public Shortcut Shortcut { get { return this.shortcut; } set { this.shortcut = value; } }
        public bool Visible { get { return this.visible; } set { this.visible = value; } }
        public bool OwnerDraw { get { return this.ownerDraw; } set { this.ownerDraw = value; } }

        /// <summary>The items of the entry's drop-down menu.</summary>
        public global::e.ItemList Items { get { return this.items; } }

        public void PerformClick()
        {
            if (this.Click != null) this.Click(this, EventArgs.Empty);
        }
    }
}

namespace K
{
    using System.Collections;
    using FloatingToolbar;

    /// <summary>The entries of a toolbar or of a MenuHost.</summary>
    public class MenuCollection : CollectionBase
    {
        public event EventHandler Changed;

        public int Add(MenuEntry entry) { return this.List.Add(entry); }
        public void Insert(int index, MenuEntry entry) { this.List.Insert(index, entry); }
        public void Remove(MenuEntry entry) { this.List.Remove(entry); }
        public int IndexOf(MenuEntry entry) { return this.List.IndexOf(entry); }
        public MenuEntry this[int index] { get { return (MenuEntry)this.List[index]; } }

        protected override void OnValidate(object value)
        {
            base.OnValidate(value);
            if (!(value is MenuEntry)) throw new ArgumentException("A menu collection holds MenuEntry objects.", "value");
        }

        protected override void OnInsertComplete(int index, object value) { base.OnInsertComplete(index, value); this.OnChanged(); }
        protected override void OnRemoveComplete(int index, object value) { base.OnRemoveComplete(index, value); this.OnChanged(); }
        protected override void OnClearComplete() { base.OnClearComplete(); this.OnChanged(); }

        private void OnChanged()
        {
            if (this.Changed != null) this.Changed(this, EventArgs.Empty);
        }
    }
}
