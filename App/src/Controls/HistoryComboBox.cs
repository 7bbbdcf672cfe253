/*
 * A combo box that keeps a most recently used list of entered text, with the newest entry at index
 * 0. Validated text and AddItem calls either insert a new entry at the top or move an existing one
 * there. The list is loaded from the registry by Configure or SetCategory, through
 * RegistryStore.dgo with values named "Count" and "Item 0", "Item 1" and so on under the category.
 * If the handle does not exist yet, loading is deferred to OnHandleCreated. The list is written
 * back through RegistryStore.A on Dispose, and only if it was loaded first.
 */
namespace App.Controls {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Imaging;
    
    /// <summary>
    /// An extended ComboBox which keeps a most recently used history of the entered text
    /// and stores it in the registry under a category name. Make sure that Dispose is
    /// called, since that is when the history is written to the registry.
    /// </summary>
    public class HistoryComboBox : TypeAheadComboBox {
        
        #region Fields
        private RegistryKey registryCategoryHive 	 = Registry.CurrentUser;
        private string registryCategory				 = String.Empty;
        private int maxItems						 = 30;
        /// <summary>
        /// Set when a load is requested and cleared when it completes, so OnHandleCreated can
        /// finish a load that arrived before the handle existed.
        /// </summary>
        private bool deserialized					 = false;
        /// <summary>
        /// Set only after a completed load, so a list that was never loaded is never written back
        /// on Dispose.
        /// </summary>
        private bool serialized                      = false;
        #endregion

        public HistoryComboBox() {}

        /// <summary>
        /// Saving happens only when disposing is true, so a box that is never disposed, or only
        /// finalized, does not write its history.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            if(disposing) 
                this.InternalSerializeItemsTo();
        }
        /// <summary>
        /// Empty text is ignored. Example: with items [b, c], validating "c" finds index 1 and
        /// moves it to give [c, b]; validating "d" inserts it to give [d, b, c].
        /// </summary>
        protected override void OnValidated(EventArgs e) {
            base.OnValidated(e);
            if(base.IsDisposed)
                return;

            // already cached and added
            string text = this.Text;
            if(text == String.Empty)
                return;
            int index = base.Items.IndexOf(text); 
            if(index == -1) {
                // Push new item onto stack, clear then repopulate
                base.Items.Insert(0,text);
                this.Text = text;
                return;
            }
            // otherwise move with the corresponding text cursor to the start
            if(index != 0) {
                this.MoveItemToTop(index);
                this.Text = text;
            }
        }
        /// <summary>
        /// Completes a load requested by Configure or SetCategory before the handle existed; Items
        /// cannot be restored until then.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            // needed to restore items, since they cant be set till handle created
            if(this.deserialized)
                this.InternalDeserializeItemsFrom();
        }
        #region Properties
        [Category("Behavior"),
		Description("Key under where to write to, default is Registry.CurrentUser.")]
		public RegistryKey RegistryHive {
            get { return this.registryCategoryHive; }
        }
        [Category("Behaviour"),
		Description("The category name under which it is stored")]
		public string CategoryName {
			// Null and empty names are ignored here, while ResetCategoryName and the Configure and
			// SetCategory methods assign the field directly.
			get { return this.registryCategory; }
            set {
                if(value != String.Empty && value != null)
                    this.registryCategory = value;
            }
        }
        private bool ShouldSerializeCategoryName() {
            return this.registryCategory != String.Empty;
        }
        private void ResetCategoryName() {
            this.registryCategory = String.Empty;
        }
        [Category("Behavior"),
		Description("The maximum items (cache) to write out - low values improve performance")]
		public new int ButtonSpacing {
			get { return this.maxItems; }
            set {
                if(value >= 1)
                    this.maxItems = value;
            }
        }
        #endregion
        /// <summary>
        /// Assigns all three values without checks and loads at once, which replaces the current
        /// items and clears the text.
        /// </summary>
        public void Configure(
            RegistryKey registryHive, string categoryName, int maxItems) 
        {
            this.registryCategoryHive = registryHive;
            this.registryCategory     = categoryName;
            this.maxItems             = maxItems;
            this.InternalDeserializeItemsFrom();
        }
        public void Configure(string categoryName, int maxItems) {
            this.registryCategory = categoryName;
            this.maxItems		  = maxItems;
            this.InternalDeserializeItemsFrom();
        }
        public void SetCategory(string categoryName) {
            this.registryCategory = categoryName;
            this.InternalDeserializeItemsFrom();
        }
        /// <summary>
        /// Empty strings are ignored; an item already in the list is moved to the top rather than
        /// added a second time.
        /// </summary>
        public void AddItem(string item) {
            if(item == String.Empty)
                return;
            int index = base.Items.IndexOf(item);
            if(index != -1) {
                this.MoveItemToTop(index);
                return;
            }
            base.Items.Insert(0,item);
        }
        #region Serialization related
        /// <summary>
        /// Does nothing for an empty or null category. Without a handle it only records the
        /// request. With a handle it clears the items and text before reading, and selects the
        /// first loaded item.
        /// </summary>
        private void InternalDeserializeItemsFrom() {
            if(this.registryCategory == String.Empty || this.registryCategory == null)
                return;
            this.deserialized = true;
            if(!base.IsHandleCreated)
                return;
            base.Items.Clear();
            base.Text = String.Empty;

            // get back our values
            string retString = String.Empty;
            retString = RegistryStore.dgo(
                this.registryCategoryHive,
                this.registryCategory,"Count",String.Empty);

            // get back count items
            int count = 0;
            // A missing count leaves count at 0, while a stored count that is not a number makes
            // Convert.ToInt32 throw.
            if(retString != String.Empty)
                count = Convert.ToInt32(retString);
            for(int i = 0; i < count; i++) {
                string item = String.Empty;
                item = RegistryStore.dgo(this.registryCategoryHive,
                    this.registryCategory,"Item " + i,item);
                if(item != String.Empty || item == null)
                    base.Items.Add(item);
                if(i > this.maxItems)
                    break;
            }
            if(base.Items.Count > 0)
                base.SelectedIndex = 0;
            this.deserialized  = false;
            this.serialized    = true;
        }
        /// <summary>
        /// Writes the item count and then each item's text, read through GetMemberText, so the
        /// stored strings are display or value member text rather than the item objects.
        /// </summary>
        private void InternalSerializeItemsTo() {
            if(!this.serialized)
                return;

            if(this.registryCategory == String.Empty || this.registryCategory == null)
                return;
            
            // put contents of combo box into category
            string count = base.Items.Count.ToString();
            RegistryStore.A(
                this.registryCategoryHive,
                this.registryCategory,"Count",count);
            for(int i=0; i < base.Items.Count; i++){
                string val = this.GetMemberText(i);
                RegistryStore.A(
                    this.registryCategoryHive,
                    this.registryCategory,"Item " + i, val);
                if(i > this.maxItems)
                    return;
            }
        }
        #endregion
        /// <summary>
        /// Indexes at or beyond the item count are ignored. Example: [a, b, c] with index 2 becomes
        /// [c, a, b].
        /// </summary>
        private void MoveItemToTop(int index) {
            if(index < base.Items.Count) {
                object item = base.Items[index];
                base.Items.RemoveAt(index);
                base.Items.Insert(0,item);
            }
        }
    }
}
