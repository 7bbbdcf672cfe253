namespace App.Theming {
   using System;
   using System.ComponentModel;
   using System.Drawing;
   using System.Windows.Forms;


   /// <summary>
   /// Represents an element in the ShortcutMenu
   /// </summary>
   [DefaultEvent("Click"),ToolboxItem(false)]
   public partial class OwnerDrawMenuItem : Component
   {
      #region Events
      /// <summary>
      /// Occurs when one of MenuItem properties has changed
      /// </summary>
      public event PropertyChangedHandler PropertyChanged;
      /// <summary>
      /// Occurs when the menu item is clicked
      /// </summary>
      public event EventHandler Click;
      /// <summary>
      /// Occurs before the list of sub items is displayed
      /// </summary>
      public event EventHandler Popup;
      #endregion


      #region Fields


      private MenuItemCollection menuItems;
      private Font font;
      private Bitmap image;
      private Control owner;
      private object tag;
      private string text = string.Empty;
      private int imageIndex = -1;
      private Shortcut shortcut = Shortcut.None;
      private bool visible = true;
      private bool ownerDraw = false;
      private bool barBreak = false;
      private bool showShortcut = true;
      private bool isChecked = false;
      private bool enabled = true;
      private MenuState parentMenu = null;
      private int groupIndex = -1;
      private Rectangle bounds = Rectangle.Empty;
      private IntPtr windowHandle = IntPtr.Zero;

      #endregion Fields

      #region Constructors


      /// <summary>
      /// Initializes a new instance of the MenuItem class
      /// </summary>
      public OwnerDrawMenuItem() {
		    // Every constructor goes through Initialize, so the sub item collection is always
		    // created.
		    Initialize(string.Empty, -1, Shortcut.None, (EventHandler)null, null, null);
		 }

      /// <summary>
      /// Initializes a new instance of the MenuItem class with
      /// the specified tag object used to store user data.
      /// </summary>
      /// <param name="text"></param>
      /// <param name="tag"></param>
      public OwnerDrawMenuItem(string text, object tag) {
		    Initialize(text, -1, Shortcut.None, (EventHandler)null, null, tag);
		 }


      /// <summary>
      /// Initializes a new instance of the MenuItem class, giving
      /// it the specified text to display.
      /// </summary>
      /// <param name="text">The System.String that represents the menu
      /// item's caption.</param>
      public OwnerDrawMenuItem(string text) {
		     Initialize(text, -1, Shortcut.None, (EventHandler)null, null, null);
		 }

      /// <summary>
      /// Initializes a new instance of the MenuItem class with a specified
      /// caption, icon, shortcut key, and an event handler.
      /// </summary>
      /// <param name="text">The System.String that represents the menu item's
      /// caption.</param>
      /// <param name="imageIndex">The index of the ImageList that is assigned
      /// to the control owning the menu item.</param>
      /// <param name="shortcut">One of the System.Windows.Forms.Shortcut</param>
      /// <param name="clickHandler">The System.EventHandler that represents the
      /// method that handles the Click event for the menu item.</param>
      public OwnerDrawMenuItem(string text, int imageIndex, Shortcut shortcut, EventHandler clickHandler) {
		     Initialize(text, imageIndex, shortcut, clickHandler, null, null);
		 }

      /// <summary>
      /// Initializes a new instance of the ShortcutMenu's MenuItem class 
		/// with a specified caption, image, shortcut key, and an event handler.
      /// </summary>
      /// <param name="text">The System.String that represents the menu item's
      /// caption.</param>
      /// <param name="image">The System.Drawing.Bitmap that represents the
      /// image that appears when displaying the menuitem.</param>
      /// <param name="shortcut">One of the System.Windows.Forms.Shortcut</param>
      /// <param name="clickHandler">The System.EventHandler that represents the
      /// method that handles the Click event for the menu item.</param>
     public OwnerDrawMenuItem(string text, Bitmap image, Shortcut shortcut, EventHandler clickHandler) {
		  // The field imageIndex is still -1 when this runs, so the index is always -1 with this
		  // constructor.
		  Initialize(text, imageIndex, shortcut, clickHandler, image, null);
		  }


      private void Initialize(string text, int imageIndex, Shortcut shortcut, EventHandler clickHandler, Bitmap image, object tag) {
         this.text = text;
         this.imageIndex = imageIndex;
         this.shortcut = shortcut;
         // A null handler adds nothing to Click.
         if (clickHandler != null) {
            this.Click += clickHandler;
         }
         this.image = image;
			this.tag = tag;
			this.menuItems = new MenuItemCollection();
      }
      #endregion Constructors


      #region Methods


      /// <summary>
      /// Releases the resources, other than memory, used by
      /// the System.ComponentModel.Component.
      /// </summary>
      /// <param name="disposing">true to release both managed and unmanaged
      /// resources; false to release only unmanaged resource.</param>
      protected override void Dispose(bool disposing) {
         base.Dispose(disposing);
      }
      /// <summary>
      /// Raise the PropertyChanged event
      /// </summary>
      /// <param name="property"></param>
      protected virtual void OnPropertyChanged(ShortcutMenuItemProperty property) {
			// Raiser une événement
         if (PropertyChanged != null) {
            PropertyChanged(this, property);
         }
      }
      /// <summary>
      /// Raises the Click event.
      /// </summary>
      /// <remarks>
      /// Notifies the ShortcutMenu that this MenuItem has been clicked so it can do preprocessing
      /// </remarks>
      protected virtual void OnClick() {
         if (Click != null) {
            // When owned by a menu the handlers receive that menu as sender, not the item.
            if (parentMenu != null) {
               Click(parentMenu, EventArgs.Empty);
            } else {
               Click(this, EventArgs.Empty);
            }
         } else {
            // With no handlers the click is passed on to the owning menu, if any.
            if (parentMenu != null)
            {
               parentMenu.PerformClick();
            }
         }
      }


      /// <summary>
      /// Gets or sets whether a check mark appears next to the menu item.
      /// </summary>
      public bool Checked {
         get {
            return isChecked;
         }
         set {
            // The event is raised only when the value changes, and this holds for every property
            // below.
            if (isChecked != value) {
               isChecked = value;
               OnPropertyChanged(ShortcutMenuItemProperty.Checked);
            }
         }
      }

      /// <summary>
      /// Gets or sets the group of the menu item.
      /// </summary>
      public int GroupIndex {
         get { 
            return groupIndex; 
         }
         set { 
            if (groupIndex != value) {
               groupIndex = value;
               OnPropertyChanged(ShortcutMenuItemProperty.GroupIndex);
            }
         }
      }

      /// <summary>
      /// Gets or sets whether the menu item will be placed on a new
      /// line (for menu items) or in a new column (for menu item
      /// added to a shortcutMenu).
      /// </summary>
      /// <remarks>
      /// Setting this property to true on the first item in a main
      /// shortcutMenu has no effect.
      /// </remarks>
      /// <value>
      /// true if the menu item is to be placed on a new line or in a
      /// new column; otherwise, false. The default is false.
      /// </value>
      [DefaultValue(false)]
      [Category("Appearance"),Description("Indicates whether the item is placed on the new line.")]
      public bool BarBreak {
			get { return this.barBreak; }
         set {
            if (barBreak != value) {
					this.barBreak = value;
               OnPropertyChanged(ShortcutMenuItemProperty.Break);
            }
			}
		}

      /// <summary>
      /// Gets or sets whether the menu item is drawn by its owner.
      /// </summary>
      public bool OwnerDraw {
         get {
            return ownerDraw;
         }
         set {
            if (ownerDraw != value) {
               ownerDraw = value;
               OnPropertyChanged(ShortcutMenuItemProperty.OwnerDraw);
            }
         }
      }

      /// <summary>
      /// Gets the collection of sub items of the menu item.
      /// </summary>
      public MenuItemCollection MenuItems {
         get {
            return menuItems;
         }
      }

      /// <summary>
      /// Gets or sets the shortcutMenu where this menu item is contained.
      /// </summary>
      /// <remarks>
      /// Warning: this object does not respect the MS Design pattern and this property should only
      /// be used by the framework itself ... ONLY change the value of this property if you 
      /// know what you are doing...
      /// </remarks>
      [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
      internal MenuState ParentMenu {
         get { 
            return this.parentMenu; 
         }
         set { 
            // The item subscribes to the menu's EnabledChanged on each set; setting null throws
            // and setting the same menu twice subscribes twice.
            this.parentMenu = value; 
            this.parentMenu.EnabledChanged += new EventHandler(Reset);
         }
      }


      /// <summary>
      /// Gets or sets an integer value representing the index of the
      /// image in the containing shortcutMenu's System.Windows.Forms.ImageList.
      /// </summary>
      /// <value>
      /// An integer value representing the index of the image assigned
      /// to the menu item in the containing shortcutMenu's System.Windows.Forms.ImageList.
      /// The default is -1.
      /// </value>
      [Category("Appearance"), Description("The image index.")]
      [DefaultValue(-1), TypeConverter(typeof(System.Windows.Forms.ImageIndexConverter))]
      [Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
      public int ImageIndex {
         get {
            return imageIndex;
         }
         set {
            if (imageIndex != value) {
               imageIndex = value;
               OnPropertyChanged(ShortcutMenuItemProperty.ImageIndex);
            }

         }
      }


      /// <summary>
      /// Gets or sets the shortcut associated with the menu item.
      /// </summary>
      /// <value>
      /// One of the System.Windows.Forms.Shortcut values. The default value
      /// for this property is Shortcut.None.
      /// </value>
      [Category("Behavior"),Description("The Shortcut")]
      [DefaultValue(0)]
      public Shortcut Shortcut {
         get {
            return shortcut;
         }
         set {
            if (shortcut != value) {
               shortcut = value;
               OnPropertyChanged(ShortcutMenuItemProperty.Shortcut);
            }
         }
      }
      /// <summary>
      /// Gets or sets whether the shortcut associated 
      /// with this menu item
      /// is displayed next to the menu item caption.
      /// </summary>
      /// <value>
      /// true if the shortcut is shown; otherwise, false. The default value
      /// for this property is true.
      /// </value>
      [DefaultValue(true)]
      [Category("Appearance"), Description("If true, shortcut is shown with item.")]
      public bool ShowShortcut {
         get { return showShortcut; }
         set { 
            if (showShortcut != value) {
               this.showShortcut = value;
               OnPropertyChanged(ShortcutMenuItemProperty.ShowShortcut);
            }
         }
      }
      /// <summary>
      /// Gets or sets whether the menu item is visible.
      /// </summary>
      public virtual bool Visible {
         get {
            return visible;
         }
         set {
            if (visible != value) {
               visible = value;
               OnPropertyChanged(ShortcutMenuItemProperty.Visible);
            }
         }
      }
      /// <summary>
      /// Gets or sets the text of the menu item.
      /// </summary>
      /// <value>
      /// The text of the menu item. The value must be set. There is no default value.
      /// And there is no default value!
      /// </value>
      [Category("Appearance"), Description("The text.")]
      public string Text {
         get {
            return text;
         }
         set {
            if (text != value) {
               // A null text is stored as an empty string, so Text never returns null.
               if (value == null) {
                  value = string.Empty;
               }
               text = value;
               OnPropertyChanged(ShortcutMenuItemProperty.Text);
            }
         }
      }
      #region Filters
      /// <summary>
      /// Enabled
      /// </summary>
      [DefaultValue(true)]
      [Category("Appearance")]
      public virtual bool Enabled {
         get { return enabled; }
         set { 
            if (enabled != value) {
               // The change is pushed to the owning menu as well, which also triggers Reset on
               // this item through EnabledChanged.
               enabled = value;
               if (parentMenu != null)
                  parentMenu.Enabled = value;
               OnPropertyChanged(ShortcutMenuItemProperty.Enable);
            }
         }
      }

      /// <summary>
      /// Bounds
      /// </summary>
      [Category("appearance")]
      internal Rectangle Bounds {
         get {
            return bounds;
         }
         // Bounds raises no PropertyChanged event.
         set {
            bounds = value;
         }
      }

      /// <summary>
      /// Image used to render the MenuItem
      /// </summary>
      [Category("appearance")]
      public Bitmap Image {
         get {
            return image;
         }
         set {
            if (image != value) {
               this.image = value;
               OnPropertyChanged(ShortcutMenuItemProperty.Image);
            }
         }
      }

      /// <summary>
      /// Font used to render the MenuItem
      /// </summary>
      [Category("appearance")]
      public Font Font {
         get {
            return font;
         }
         set {
            if (font != value) {
               this.font = value;
               OnPropertyChanged(ShortcutMenuItemProperty.Font);
            }
         }
      }

      /// <summary>
      /// Owner
      /// </summary>
      [Category("data")]
      public Control OwnerControl {
         get {
            return owner;
         }
         set {
            if (this.owner != value) {
               this.owner = value;
               OnPropertyChanged(ShortcutMenuItemProperty.Owner);
            }
         }
      }
      /// <summary>
      /// Tag
      /// </summary>
      [Category("data")]
      public object Tag {
         get {
            return tag;
         }
         set {
            if (tag != value) {
               this.tag = value;
               OnPropertyChanged(ShortcutMenuItemProperty.Tag);
            }
         }
      }
      #endregion Filters

      #region Internal

      /// <summary>
      /// Handle of the window that displays the menu item
      /// </summary>
      internal IntPtr WindowHandle {
         get {
            return windowHandle;
         }
         // Reset uses this handle to repaint the item's window.
         set {
            this.windowHandle = value;
         }
      }
      #endregion Internal

      /// <summary>
      /// Performs preprocessing then generates a Click event.
      /// </summary>
      public void PerformClick() {
         OnClick();
      }

      /// <summary>
      /// Adds a Click handler.
      /// </summary>
      public void AddClick(EventHandler value) {
         Click += value;
      }

      /// <summary>
      /// Takes the enabled state from the menu without raising PropertyChanged and repaints the
      /// whole window with its background erased.
      /// </summary>
      private void Reset(object sender, EventArgs e) { 
         MenuState menu = (MenuState)sender;
         // The field is set directly so the Enabled setter does not push the value back to the
         // menu.
         enabled = menu.Enabled;
         GdiNative.InvalidateRect(windowHandle, IntPtr.Zero, 1);
      }
      /// <summary>
      /// Raises the Popup event.
      /// </summary>
      internal void OnPopup() {
         if (Popup != null) {
            Popup(this, EventArgs.Empty);
         }
      }
      #endregion Methods
   }
}
