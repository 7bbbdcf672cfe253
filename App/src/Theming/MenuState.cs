// MenuState: a menu item of the application's own menus (a WinForms MenuItem with an image, a
// tool tip and sub items), and the settings all such menus are painted with (appearance, colours,
// the image margin). OwnerDrawMenuItem follows its Enabled, MenuHost copies its items into
// ContextMenuComponents, MenuHook/MenuWindow paint the native menus that hold them.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;

namespace App.Theming
{
    public class MenuState : MenuItem
    {
        private static readonly ArrayList instances = new ArrayList();
        private static MenuAppearance appearance = MenuAppearance.Themed;
        private static ThemeColors colors = ThemeColors.CreateDefault();
        private static Color shadowColor = SystemColors.ControlDark;
        private static Color backColor = SystemColors.Menu;
        private static bool handlesContextMenu = true;
        private static int imageMarginWidth = 24;
        private static Rectangle removedItemsBounds = Rectangle.Empty;

        private Image image;
        private ImageStrip imageList;
        private int imageIndex = -1;
        private string toolTipText = string.Empty;
        private bool breakAfter;
        private global::e.ItemList childItems = new global::e.ItemList();

        public event EventHandler EnabledChanged;

        public MenuState()
        {
            lock (instances) { instances.Add(new WeakReference(this)); }
        }

        public MenuState(string text) : this()
        {
            this.Text = text;
        }

        public Image Image { get { return this.image; } set { this.image = value; } }
        public ImageStrip ImageList { get { return this.imageList; } set { this.imageList = value; } }
        public int ImageIndex { get { return this.imageIndex; } set { this.imageIndex = value; } }
        public string ToolTipText { get { return this.toolTipText; } set { this.toolTipText = value; } }
        public bool BreakAfter { get { return this.breakAfter; } set { this.breakAfter = value; } }
        public global::e.ItemList ChildItems { get { return this.childItems; } }

        /// <summary>Enabled of the MenuItem; a change raises EnabledChanged.</summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                if (base.Enabled != value)
                {
                    base.Enabled = value;
                    if (this.EnabledChanged != null) this.EnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        public static MenuAppearance Appearance { get { return appearance; } set { appearance = value; } }
        public static ThemeColors Colors { get { return colors; } set { colors = value; } }
        public static Color ShadowColor { get { return shadowColor; } set { shadowColor = value; } }
        public static Color BackColor { get { return backColor; } set { backColor = value; } }
        public static bool HandlesContextMenu { get { return handlesContextMenu; } set { handlesContextMenu = value; } }
        public static int ImageMarginWidth { get { return imageMarginWidth; } set { imageMarginWidth = value; } }
        /// <summary>Bounds of the items a painted native menu leaves out.</summary>
        public static Rectangle RemovedItemsBounds { get { return removedItemsBounds; } set { removedItemsBounds = value; } }

        /// <summary>Whether the native menu handle is the menu of one of our items.</summary>
        public static bool CheckMenu(IntPtr hMenu)
        {
            if (hMenu == IntPtr.Zero) return false;
            lock (instances)
            {
                for (int i = instances.Count - 1; i >= 0; i--)
                {
                    MenuState item = ((WeakReference)instances[i]).Target as MenuState;
                    if (item == null) { instances.RemoveAt(i); continue; }
                    Menu parent = item.Parent;
                    if (parent != null && parent.Handle == hMenu) return true;
                }
            }
            return false;
        }
    }
}

namespace e
{
    using App.Theming;

    /// <summary>A list of MenuState items (the sub items of a menu entry).</summary>
    public class ItemList : CollectionBase
    {
        public int Add(MenuState item) { return this.List.Add(item); }
        public MenuState GetAt(int index) { return (MenuState)this.List[index]; }
        public MenuState this[int index] { get { return this.GetAt(index); } }
    }
}
