/*
 * Holds one row of a column list box: its text, an optional bound object, check state,
 * indentation, colors, image index, tag and a collection of sub-items. The public property setters
 * compare against the stored value and then go through OnPropertyChanged, which raises Changed and
 * invalidates the owning list so it repaints. The owning list, held in ListView, is consulted for
 * check-box support, for sort direction in CompareTo and, through its scroller, for whether Bounds
 * is reported. Text falls back to the bound object's string form when no text is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace App {
	namespace Controls {
		[ToolboxItem(false)]
		[DesignTimeVisible(false)]
		public partial class ListItem : Component, IComparable {

			#region Delegates

			public ItemChangedHandler Changed;

			#endregion /Delegates

			public ListItem() {
				Initialize(null, null);
			}

			public ListItem(string text) {
				Initialize(text, null);
			}

			public ListItem(object item) {
				Initialize(null, item);
			}

			/// <summary>
			/// All three constructors use this. A null text becomes empty, and an empty text is
			/// replaced by the component's site name when a site is present. The sub-item
			/// collection is created here with this item as its owner, so SubItems is not null
			/// after construction.
			/// </summary>
			void Initialize(string text, object item) {
				_Text = text;

				if (_Text == null) {
					_Text = String.Empty;
				}

				_Item = item;

				if (_Text == String.Empty || _Text == "") {
					ISite site = Site;

					if (site != null) {
						_Text = site.Name;
					}
				}

				_SubItems = new SubItemCollection(this);
			}

			#region Events

			/// <summary>
			/// Raises Changed with the property that changed, then invalidates the owning list so
			/// the new value is painted. With no owning list, only the handlers run.
			/// </summary>
			protected virtual void OnPropertyChanged(ItemProperty2 property) {
				if (Changed != null) {
					Changed(this, property);
				}

				if (_ListView != null) {
					_ListView.Invalidate();
				}
			}

			#endregion /Events

			bool _ShowFocus = true;

			[Browsable(false), DefaultValue(true)]
			public bool ShowFocus {
				get { return _ShowFocus; }
				set {
					if (_ShowFocus != value) {
						_ShowFocus = value;
						OnPropertyChanged(ItemProperty2.ShowFocus);
					}
				}
			}

			NodeCheckState _CheckState = NodeCheckState.Unchecked;
			[DefaultValue(NodeCheckState.Unchecked)]
			public NodeCheckState CheckState {
				// Reading keeps an item from staying Checked while the owning list has CheckBoxes
				// off: the stored state is reset to Unchecked without raising Changed. Example: an
				// item is Checked, the list's CheckBoxes is set false, and the next read returns
				// Unchecked.
				get {
					if (_ListView != null && !_ListView.CheckBoxes &&
						_CheckState == NodeCheckState.Checked
					) {
						_CheckState = NodeCheckState.Unchecked;
					}
					return _CheckState;
				}
				// A request for Checked is dropped with no event when the owning list shows no
				// check boxes; other states still pass through.
				set {
					if (_ListView != null && !_ListView.CheckBoxes &&
						value == NodeCheckState.Checked
					) {
						return;
					}
					if (_CheckState != value) {
						_CheckState = value;
						OnPropertyChanged(ItemProperty2.CheckState);
					}
				}
			}

			int _Indentation = 4;
			[DefaultValue(4)]
			public int Indentation {
				get { return _Indentation; }
				set {
					if (_Indentation != value) {
						_Indentation = value;
						OnPropertyChanged(ItemProperty2.Indentation);
					}
				}
			}

			int _SubItemIndentation = 4;
			[DefaultValue(4)]
			public int SubItemIndentation {
				get { return _SubItemIndentation; }
				set {
					if (_SubItemIndentation != value) {
						_SubItemIndentation = value;
						OnPropertyChanged(ItemProperty2.SubItemIndentation);
					}
				}
			}

			SubItemCollection _SubItems;
			public SubItemCollection SubItems {
				get { return _SubItems; }
			}

			FontStyle _FontStyle = FontStyle.Regular;
			[Browsable(true)]
			public FontStyle FontStyle {
				get { return _FontStyle; }
				set {
					if (_FontStyle != value) {
						_FontStyle = value;
						OnPropertyChanged(ItemProperty2.FontStyle);
					}
				}
			}

			Color _BackColor = Color.Empty;
			[Browsable(true)]
			[DefaultValue(typeof(Color), "Empty")]
			public Color BackColor {
				get { return _BackColor; }
				set {
					if (_BackColor != value) {
						_BackColor = value;
						OnPropertyChanged(ItemProperty2.BackColor);
					}
				}
			}

			/// <summary>
			/// Designer pair: BackColor is serialized only when it is not Empty. Reset writes the
			/// field directly, so no Changed event or repaint follows.
			/// </summary>
			bool ShouldSerializeBackColor() {
				return BackColor != Color.Empty;
			}
			void ResetBackColor() {
				_BackColor = Color.Empty;
			}

			Color _ForeColor = SystemColors.ControlText;
			[Browsable(true)]
			[DefaultValue(typeof(Color), "ControlText")]
			public Color ForeColor {
				get { return _ForeColor; }
				set {
					if (_ForeColor != value) {
						_ForeColor = value;
						OnPropertyChanged(ItemProperty2.ForeColor);
					}
				}
			}

			bool ShouldSerializeForeColor() {
				return ForeColor != SystemColors.ControlText;
			}
			void ResetForeColor() {
				_ForeColor = SystemColors.ControlText;
			}

			string _Text = String.Empty;
			[Browsable(true)]
			[MergableProperty(false)]
			public string Text {
				// When no explicit text is stored and an object is bound, the object's ToString is
				// shown instead. For example, Item = 42 with empty text reads as "42". Setting
				// Text to null stores an empty string, so the fallback applies again.
				get {
					if (_Item != null && _Text == String.Empty) {
						return _Item.ToString();
					}

					return _Text;
				}
				set {
					if (_Text != value) {
						if (value == null) {
							value = String.Empty;
						}

						_Text = value;
						OnPropertyChanged(ItemProperty2.Text);
					}
				}
			}

			bool ShouldSerializeText() {
				return _Text != String.Empty || _Text != null;
			}
			void ResetText() {
				_Text = String.Empty;
			}

			object _Item = null;
			public object Item {
				get { return _Item; }
				set {
					if (_Item != value) {
						_Item = value;
						OnPropertyChanged(ItemProperty2.Item);
					}
				}
			}

			int _ImageIndex = -1;
			[DefaultValue(-1), RefreshProperties(RefreshProperties.Repaint)]
			public int ImageIndex {
				get { return _ImageIndex; }
				set {
					if (_ImageIndex != value) {
						_ImageIndex = value;
						OnPropertyChanged(ItemProperty2.ImageIndex);
					}
				}
			}

			object _Tag;
			[Browsable(false), Localizable(false), DefaultValue((string)null), TypeConverter(typeof(StringConverter))]
			public object Tag {
				get { return _Tag; }
				set {
					if (_Tag != value) {
						_Tag = value;
						OnPropertyChanged(ItemProperty2.Tag);
					}
				}
			}

			/// <summary>
			/// Layout position recorded for this item. Bounds returns it while the owning list's
			/// scroller contains this item, and Rectangle.Empty otherwise, including when the item
			/// has no list.
			/// </summary>
			internal Rectangle CachedBounds = Rectangle.Empty;

			[Browsable(false)]
			public Rectangle Bounds {
				get {
					if (_ListView != null &&
						_ListView._Scroller.Contains(this)
					) {
						return CachedBounds;
					}
					return Rectangle.Empty;
				}
			}

			/// <summary>
			/// Read by CheckState, OnPropertyChanged, Bounds and CompareTo; setting it raises no
			/// change notification.
			/// </summary>
			ColumnListBox _ListView;
			[Browsable(false), DefaultValue((string)null)]
			internal ColumnListBox ListView {
				get { return _ListView; }
				set { _ListView = value; }
			}

			Rectangle _Rectangle = Rectangle.Empty;
			[Browsable(false), DefaultValue((string)null)]
			internal Rectangle Rectangle {
				get { return _Rectangle; }
				set { _Rectangle = value; }
			}

			/// <summary>
			/// Compares the Text values with String.Compare, so bound objects with empty text
			/// compare by their ToString. The sign is flipped when the owning list sorts
			/// Descending. Example: "apple" against "banana" gives a negative value, which becomes
			/// positive under Descending. The argument is cast to ListItem, and the owning list
			/// must be set.
			/// </summary>
			public virtual int CompareTo(object obj) {
				ListItem li = (ListItem)obj;

				int n = String.Compare(Text, li.Text);
				
				if (_ListView.Sorting == SortOrder.Descending) {
					n *= -1;
				}
				
				return n;
			}
		}
	}
}
