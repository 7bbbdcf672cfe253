/*
 * Holds one cell of a list row: its own text, check state, indentation, font style, fore color,
 * image index and tag. The public setters report changes through OnPropertyChanged, which raises
 * the Changed event and invalidates the list reached through the parent ListItem. Repainting
 * therefore needs both the ListViewItem link and that item's ListView to be set. The parent link
 * and check-box rectangle are internal and raise no change notification.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace App {
	namespace Controls {
		[ToolboxItem(false)]
		[DesignTimeVisible(false)]
		public partial class ListSubItem : Component {

			public ListSubItem() {
			}

			/// <summary>
			/// Stores the text as given, including null, because this bypasses the Text setter that
			/// maps null to empty.
			/// </summary>
			public ListSubItem(string text) {
				_Text = text;
			}

			#region Events

			/// <summary>
			/// Raises Changed first, then repaints the list two links up. If the sub-item has no
			/// parent item, or the parent has no list, only handlers run.
			/// </summary>
			protected virtual void OnPropertyChanged(SubItemProperty property) {
				if (Changed != null) {
					Changed(this, property);
				}

				if (_ListViewItem != null &&
					_ListViewItem.ListView != null
				) {
					_ListViewItem.ListView.Invalidate();
				}
			}

			public event SubItemChangedHandler Changed;

			#endregion /Events

			bool _ShowFocus = true;

			[Browsable(false), DefaultValue(true)]
			public bool ShowFocus {
				get { return _ShowFocus; }
				set {
					if (_ShowFocus != value) {
						_ShowFocus = value;
						OnPropertyChanged(SubItemProperty.ShowFocus);
					}
				}
			}

			NodeCheckState _CheckState = NodeCheckState.Unchecked;
			[DefaultValue(NodeCheckState.Unchecked)]
			public NodeCheckState CheckState {
				// As in ListItem, reading replaces a stored Checked with Unchecked, without
				// raising Changed, when the list reached through the parent item has CheckBoxes
				// off.
				get {
					if (_ListViewItem != null && _ListViewItem.ListView != null &&
						!_ListViewItem.ListView.CheckBoxes &&
						_CheckState == NodeCheckState.Checked
					) {
						_CheckState = NodeCheckState.Unchecked;
					}
					return _CheckState;
				}
				set {
					if (_ListViewItem != null && _ListViewItem.ListView != null &&
						!_ListViewItem.ListView.CheckBoxes &&
						value == NodeCheckState.Checked
					) {
						_CheckState = NodeCheckState.Unchecked;
					}
					if (_CheckState != value) {
						_CheckState = value;
						OnPropertyChanged(SubItemProperty.CheckState);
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
						OnPropertyChanged(SubItemProperty.Indentation);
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
						OnPropertyChanged(SubItemProperty.SubItemIndentation);
					}
				}
			}

			FontStyle _FontStyle = FontStyle.Regular;
			[Browsable(true)]
			public FontStyle FontStyle {
				get { return _FontStyle; }
				set {
					if (_FontStyle != value) {
						_FontStyle = value;
						OnPropertyChanged(SubItemProperty.FontStyle);
					}
				}
			}

			Color _ForeColor = SystemColors.ControlText;
			[Browsable(true)]
			[DefaultValue(typeof(Color), "ControlText")]
			public Color ForeColor {
				get { return _ForeColor; }
				set {
					if (_ForeColor != value) {
						_ForeColor = value;
						OnPropertyChanged(SubItemProperty.ForeColor);
					}
				}
			}

			/// <summary>
			/// Designer pair: ForeColor is serialized only when it differs from ControlText. Reset
			/// writes the field directly, with no Changed event or repaint.
			/// </summary>
			bool ShouldSerializeForeColor() {
				return _ForeColor != SystemColors.ControlText;
			}
			void ResetForeColor() {
				_ForeColor = SystemColors.ControlText;
			}

			string _Text = String.Empty;
			[Localizable(false), DefaultValue("")]
			public string Text {
				get { return _Text; }
				// A null value is stored as an empty string, so Text is non-null after any
				// assignment through this setter.
				set {
					if (_Text != value) {
						if (value == null) {
							value = String.Empty;
						}
						_Text = value;
						OnPropertyChanged(SubItemProperty.Text);
					}
				}
			}

			bool ShouldSerializeText() {
				return _Text != String.Empty || _Text != null;
			}
			void ResetText() {
				_Text = String.Empty;
			}

			int _ImageIndex = -1;
			[DefaultValue(-1), RefreshProperties(RefreshProperties.Repaint)]
			public int ImageIndex {
				get { return _ImageIndex; }
				set {
					if (_ImageIndex != value) {
						_ImageIndex = value;
						OnPropertyChanged(SubItemProperty.ImageIndex);
					}
				}
			}

			object _Tag = null;
			[DefaultValue(null), TypeConverter(typeof(StringConverter)), Localizable(false)]
			public object Tag {
				get { return _Tag; }
				set {
					if (_Tag != value) {
						_Tag = value;
						OnPropertyChanged(SubItemProperty.Tag);
					}
				}
			}

			/// <summary>
			/// Parent row. OnPropertyChanged and CheckState go through it to reach the list. While
			/// it is null, neither the repaint nor the check-box rule applies.
			/// </summary>
			ListItem _ListViewItem = null;
			[Browsable(false), DefaultValue((string)null)]
			internal ListItem ListViewItem {
				get { return _ListViewItem; }
				set { _ListViewItem = value; }
			}

			/// <summary>
			/// Area of this cell's check box. It is stored without change notification, so setting
			/// it does not trigger a repaint.
			/// </summary>
			Rectangle _CheckBox = Rectangle.Empty;
			[Browsable(false), DefaultValue((string)null)]
			internal Rectangle CheckBox {
				get { return _CheckBox; }
				set { _CheckBox = value; }
			}
		}
	}
}
