/*
 * Holds the appearance settings, item collection and open-menu state of a popup menu, and builds a
 * PopupMenu from them on demand. Each public property setter except Style stores its value and
 * raises PropertyChanged only when the value differs, so listeners hear only real changes; Style
 * raises on every assignment. Show and GetMenuSize each dispose the previous PopupMenu and create
 * a new one from this component, while CloseMenu only closes it. ResetColors and CopyTo write the
 * backing fields directly and therefore raise no events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Controls;
using Imaging;

namespace App.Theming{
	/// <summary>
	/// Provides a Popup Menu Component for User Controls.
	/// </summary>
	[
		DefaultEvent("Popup")
	]
	public class ContextMenuComponent : System.ComponentModel.Component {
		private bool showImages = true;
		
		/// <summary>
		/// The accessors are marked Synchronized, so adding or removing a handler locks on this
		/// instance. Raising the event in OnPopup or OnPropertyChanged does not take that lock.
		/// </summary>
		public event System.EventHandler Popup {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				this.popupHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				this.popupHandler -= value;
			}
		}
		public event MenuPropertyChangedEventHandler PropertyChanged {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				this.propertyChangedHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				this.propertyChangedHandler -= value;
			}
		}
		
		/// <summary>
		/// Backing delegates for the two events. They are null until a handler is added, and CopyTo
		/// copies them by reference.
		/// </summary>
		private System.EventHandler popupHandler;
		private MenuPropertyChangedEventHandler propertyChangedHandler;

		/// <summary>
		/// Initializes a new instance of the ContextMenuComponent class.
		/// </summary>
		public ContextMenuComponent() {
			// Items starts as an empty collection and has no public setter, so callers fill it in
			// place.
			items = new global::G.MenuItemCollection();
			// Creating any instance clears the shared PopupMenu.Current.
			PopupMenu.Current = null;
		}

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="property">One of the <see cref="PropertyName"/> values.</param>
		protected virtual void OnPropertyChanged(PropertyName property) {
			// Checking for null first avoids a NullReferenceException when nobody listens. The
			// handler receives this component and the changed property name.
			if (this.propertyChangedHandler != null) {
				this.propertyChangedHandler(this, property);
			}
		}
		
		/// <summary>
		/// Raises the <see cref="Popup"/> event.
		/// </summary>
		protected virtual void OnPopup() {
			// An override that skips this base call stops Popup from being raised.
			if (this.popupHandler != null) {
				this.popupHandler(this, EventArgs.Empty);
			}
		}
		
		private bool enabled = true;
		
		/// <summary>
		/// Enabled starts true. Like the properties below it, it raises PropertyChanged with its
		/// own PropertyName value only when the new value differs.
		/// </summary>
		public bool Enabled {
			get {
				return enabled;
			}
			set {
				if(enabled != value) {
					this.enabled = value;
					this.OnPropertyChanged(PropertyName.Enabled);
				}
			}
		}
		
		/// <summary>
		/// Specifies whether icons should be displayed on the menu.
		/// </summary>
		/// <value><b>true</b> if icons are to be shown; otherwise, <b>false</b>.</value>
		public bool ShowImages {
			get {
				return showImages;
			}
			set {
				if(showImages != value) {
					this.showImages = value;
					this.OnPropertyChanged(PropertyName.ShowImages);
				}
			}
		}
		
		/// <summary>
		/// The field is internal, so code in the assembly can reach the collection directly; the
		/// public Items property only reads it.
		/// </summary>
		internal global::G.MenuItemCollection items;
		
		public global::G.MenuItemCollection Items {
			get {
				return items;
			}
		}

		private System.Drawing.Font font;
		
		/// <summary>
		/// Specifies the font used with the popup menu.
		/// </summary>
		/// <value>Font to be used with the popup menu.</value>
		public Font Font {
			get {
				// With no font set, the getter returns SystemInformation.MenuFont but the field
				// stays null. Setting that same system font therefore still counts as a change and
				// raises PropertyChanged.
				if(font == null) {
					return System.Windows.Forms.SystemInformation.MenuFont;
				}
				return font;
			}
			set {
				if(font != value) {
					this.font = value;
					this.OnPropertyChanged(PropertyName.Font);
				}
			}
		}
		
		private ImageStrip imageList;

		/// <summary>
		/// Compared by reference, so assigning null after a strip clears it and raises
		/// PropertyChanged.
		/// </summary>
		public ImageStrip ImageList {
			get {
				return imageList;
			}
			set {
				if(imageList != value) {
					this.imageList = value;
					this.OnPropertyChanged(PropertyName.ImageList);
				}
			}
		}
		
		private System.Drawing.Color textColor = System.Drawing.SystemColors.MenuText;
		
		/// <summary>
		/// Specifies the color of menu item text.
		/// </summary>
		/// <value>Color of menu item text.</value>
		public Color TextColor {
			get {
				return textColor;
			}
			set {
				if(textColor != value) {
					this.textColor = value;
					this.OnPropertyChanged(PropertyName.TextColor);
				}
			}
		}
		
		/// <summary>
		/// The Windows Forms designer finds ShouldSerializeX and ResetX by name. A color is written
		/// to designer code only when it differs from its default, and Reset restores the default
		/// through the setter, which raises PropertyChanged.
		/// </summary>
		private bool ShouldSerializeTextColor() {
			return textColor != System.Drawing.SystemColors.MenuText;
		}
		private void ResetTextColor() {
			this.TextColor = System.Drawing.SystemColors.MenuText;
		}

		/// <summary>
		/// Shadow and gradient colors share ColorUtility.DefaultShadowColor() as their default.
		/// </summary>
		private System.Drawing.Color shadowColor = ColorUtility.DefaultShadowColor();
		
		public Color ShadowColor {
			get {
				return shadowColor;
			}
			set {
				if(shadowColor != value) {
					this.shadowColor = value;
					this.OnPropertyChanged(PropertyName.ShadowColor);
				}
			}
		}
		
		private bool ShouldSerializeShadowColor() {
			return shadowColor != ColorUtility.DefaultShadowColor();
		}
		private void ResetShadowColor() {
			this.ShadowColor = ColorUtility.DefaultShadowColor();
		}

		private System.Drawing.Color disabledColor = ColorUtility.DefaultDisabledColor();
		
		public Color DisabledColor {
			get {
				return disabledColor;
			}
			set {
				// Compares through the DisabledColor getter, which returns the same field, so it
				// behaves like the other setters.
				if(this.DisabledColor != value) {
					this.disabledColor = value;
					this.OnPropertyChanged(PropertyName.DisabledColor);
				}
			}
		}
		
		private bool ShouldSerializeDisabledColor() {
			return this.DisabledColor != ColorUtility.DefaultDisabledColor();
		}
		private void ResetDisabledColor() {
			this.DisabledColor = ColorUtility.DefaultDisabledColor();
		}

		private System.Drawing.Color highlightColor = System.Drawing.SystemColors.Highlight;
		
		public Color HighlightColor {
			get {
				return highlightColor;
			}
			set {
				if(highlightColor != value) {
					this.highlightColor = value;
					this.OnPropertyChanged(PropertyName.HighlightColor);
				}
			}
		}
		
		private bool ShouldSerializeHighlightColor() {
			return highlightColor != System.Drawing.SystemColors.Highlight;
		}
		private void ResetHighlightColor() {
			this.HighlightColor = System.Drawing.SystemColors.Highlight;
		}

		private System.Drawing.Color selectionColor = ColorUtility.DefaultSelectionColor();
		
		public Color SelectionColor {
			get {
				return selectionColor;
			}
			set {
				if(selectionColor != value) {
					this.selectionColor = value;
					this.OnPropertyChanged(PropertyName.SelectionColor);
				}
			}
		}
		
		private bool ShouldSerializeSelectionColor() {
			return selectionColor != ColorUtility.DefaultSelectionColor();
		}
		private void ResetSelectionColor() {
			this.SelectionColor = ColorUtility.DefaultSelectionColor();
		}

		private System.Drawing.Color separatorColor = ColorUtility.DefaultSeparatorColor();
		
		/// <summary>
		/// Specifies the separator color.
		/// </summary>
		/// <value>Separator color.</value>
		public Color SeparatorColor {
			get {
				return separatorColor;
			}
			set {
				if(separatorColor != value) {
					this.separatorColor = value;
					this.OnPropertyChanged(PropertyName.SeparatorColor);
				}
			}
		}
		
		private bool ShouldSerializeSeparatorColor() {
			return separatorColor != ColorUtility.DefaultSeparatorColor();
		}
		private void ResetSeparatorColor() {
			this.SeparatorColor = ColorUtility.DefaultSeparatorColor();
		}

		private System.Drawing.Color borderColor = System.Drawing.SystemColors.ControlDark;
		
		public Color BorderColor {
			get {
				return borderColor;
			}
			set {
				if(borderColor != value) {
					this.borderColor = value;
					this.OnPropertyChanged(PropertyName.BorderColor);
				}
			}
		}
		
		private bool ShouldSerializeBorderColor() {
			return borderColor != System.Drawing.SystemColors.ControlDark;
		}
		private void ResetBorderColor() {
			this.BorderColor = System.Drawing.SystemColors.ControlDark;
		}

		private System.Drawing.Color disabledTextColor = System.Drawing.SystemColors.GrayText;
		
		public Color DisabledTextColor {
			get {
				return disabledTextColor;
			}
			set {
				if(disabledTextColor != value) {
					this.disabledTextColor = value;
					this.OnPropertyChanged(PropertyName.DisabledTextColor);
				}
			}
		}
		
		private bool ShouldSerializeDisabledTextColor() {
			return disabledTextColor != System.Drawing.SystemColors.GrayText;
		}
		private void ResetDisabledTextColor() {
			this.DisabledTextColor = System.Drawing.SystemColors.GrayText;
		}

		private System.Drawing.Color controlTextColor = System.Drawing.SystemColors.ControlText;
		
		public Color ControlTextColor {
			get {
				return controlTextColor;
			}
			set {
				if(controlTextColor != value) {
					this.controlTextColor = value;
					this.OnPropertyChanged(PropertyName.ControlTextColor);
				}
			}
		}
		
		private bool ShouldSerializeControlTextColor() {
			return controlTextColor != System.Drawing.SystemColors.ControlText;
		}
		private void ResetControlTextColor() {
			this.ControlTextColor = System.Drawing.SystemColors.ControlText;
		}

		private System.Drawing.Color darkShadowColor = System.Drawing.SystemColors.ControlDarkDark;
		
		public Color DarkShadowColor {
			get {
				return darkShadowColor;
			}
			set {
				if(darkShadowColor != value) {
					this.darkShadowColor = value;
					this.OnPropertyChanged(PropertyName.DarkShadowColor);
				}
			}
		}
		
		private bool ShouldSerializeDarkShadowColor() {
			return darkShadowColor != System.Drawing.SystemColors.ControlDarkDark;
		}
		private void ResetDarkShadowColor() {
			this.DarkShadowColor = System.Drawing.SystemColors.ControlDarkDark;
		}

		private System.Drawing.Color gradientColor = ColorUtility.DefaultShadowColor();
		
		public Color GradientColor {
			get {
				return gradientColor;
			}
			set {
				if(gradientColor != value) {
					this.gradientColor = value;
					this.OnPropertyChanged(PropertyName.GradientColor);
				}
			}
		}
		
		private bool ShouldSerializeGradientColor() {
			return gradientColor != ColorUtility.DefaultShadowColor();
		}
		private void ResetGradientColor() {
			this.GradientColor = ColorUtility.DefaultShadowColor();
		}

		/// <summary>
		/// The same RGB literal appears in the field, in ShouldSerializeHoverColor and in
		/// ResetHoverColor. The three must stay equal, or the designer will serialize or reset
		/// against a different default.
		/// </summary>
		private System.Drawing.Color hoverColor = System.Drawing.Color.FromArgb(128, 128, 255);
		
		public Color HoverColor {
			get {
				return hoverColor;
			}
			set {
				if(hoverColor != value) {
					this.hoverColor = value;
					this.OnPropertyChanged(PropertyName.HoverColor);
				}
			}
		}
		
		private bool ShouldSerializeHoverColor() {
			return hoverColor != System.Drawing.Color.FromArgb(128, 128, 255);
		}
		private void ResetHoverColor() {
			this.HoverColor = System.Drawing.Color.FromArgb(128, 128, 255);
		}

		private System.Drawing.Color backgroundColor = System.Drawing.Color.White;
		
		public Color BackgroundColor {
			get {
				return backgroundColor;
			}
			set {
				if(backgroundColor != value) {
					this.backgroundColor = value;
					this.OnPropertyChanged(PropertyName.BackgroundColor);
				}
			}
		}
		
		private bool ShouldSerializeBackgroundColor() {
			return backgroundColor != System.Drawing.Color.White;
		}
		private void ResetBackgroundColor() {
			this.BackgroundColor = System.Drawing.Color.White;
		}
		
		/// <summary>
		/// Starts as Default. MenuHost.ApplyTheme, for example, switches it to Themed.
		/// </summary>
		private MenuStyle style = MenuStyle.Default;
		
		/// <summary>
		/// No equality check here: every assignment, even of the current style, raises
		/// PropertyChanged, as happens each time MenuHost.ApplyTheme runs.
		/// </summary>
		public MenuStyle Style {
			get {
				return style;
			}
			set {
				style = value;
				this.OnPropertyChanged(PropertyName.Style);
			}
		}

		/// <summary>
		/// Starts at -1 and raises PropertyChanged only when set to a different index.
		/// </summary>
		private int selectedIndex = -1;
		
		public int SelectedIndex {
			get {
				return selectedIndex;
			}
			set {
				if(selectedIndex != value) {
					selectedIndex = value;
					this.OnPropertyChanged(PropertyName.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// Starts at 400. The value is stored and reported without range checks, so zero or
		/// negative values are accepted.
		/// </summary>
		private int animationDuration = 400;
		
		public int AnimationDuration {
			get {
				return animationDuration;
			}
			set {
				if(animationDuration != value) {
					animationDuration = value;
					this.OnPropertyChanged(PropertyName.AnimationDuration);
				}
			}
		}

		/// <summary>
		/// Horizontal by default. The value is only stored and reported, with no check that it is a
		/// defined enum value.
		/// </summary>
		private System.Drawing.Drawing2D.LinearGradientMode gradientMode = LinearGradientMode.Horizontal;
		
		/// <summary>
		/// Specifies the way that the linear gradient is to be painted.
		/// </summary>
		/// <value>
		/// One of the <see cref="System.Drawing.Drawing2D.LinearGradientMode"/> values
		/// that specifies the way that the linear gradient is to be painted.
		/// </value>
		public System.Drawing.Drawing2D.LinearGradientMode GradientMode {
			get {
				return gradientMode;
			}
			set {
				if(gradientMode != value) {
					gradientMode = value;
					this.OnPropertyChanged(PropertyName.GradientMode);
				}
			}
		}

		private Bitmap backgroundImage;
		
		public Bitmap BackgroundImage {
			get {
				return backgroundImage;
			}
			set {
				// Compares bitmap references, not pixels, so assigning a different Bitmap with the
				// same content still raises PropertyChanged.
				if(backgroundImage != value) {
					backgroundImage = value;
					this.OnPropertyChanged(PropertyName.BackgroundImage);
				}
			}
		}
		
		private bool isHighlighted = false;
		
		public bool IsHighlighted {
			get {
				return isHighlighted;
			}
			set {
				if(isHighlighted != value) {
					isHighlighted = value;
					this.OnPropertyChanged(PropertyName.IsHighlighted);
				}
			}
		}
		
		/// <summary>
		/// Unlike the public properties, SelectedItem and IsOpen raise no PropertyChanged when
		/// assigned.
		/// </summary>
		internal OwnerDrawMenuItem SelectedItem {
			get {
				return selectedItem;
			}
			set {
				selectedItem = value;
			}
		}

		private OwnerDrawMenuItem selectedItem = null;
		
		internal bool IsOpen {
			get {
				return isOpen;
			}
			set {
				isOpen = value;
			}
		}

		private bool isOpen;
		
		/// <summary>
		/// The PopupMenu created by the last Show or GetMenuSize call. It stays referenced after
		/// CloseMenu, so the next Show disposes it.
		/// </summary>
		internal PopupMenu activeMenu = null;
		
		/// <summary>
		/// Used to reset the menu color properties.
		/// </summary>
		public void ResetColors() {
			// Restores eleven color fields to the same defaults their initializers use. Hover and
			// background colors keep their current values.
			this.textColor = System.Drawing.SystemColors.MenuText;
			this.shadowColor = ColorUtility.DefaultShadowColor();
			this.disabledColor = ColorUtility.DefaultDisabledColor();
			this.highlightColor = System.Drawing.SystemColors.Highlight;
			this.selectionColor = ColorUtility.DefaultSelectionColor();
			this.separatorColor = ColorUtility.DefaultSeparatorColor();
			this.borderColor = System.Drawing.SystemColors.ControlDark;
			this.disabledTextColor = System.Drawing.SystemColors.GrayText;
			this.controlTextColor = System.Drawing.SystemColors.ControlText;
			this.darkShadowColor = System.Drawing.SystemColors.ControlDarkDark;
			this.gradientColor = ColorUtility.DefaultShadowColor();
		}
		
		/// <summary>
		/// Displays the popup menu at the specified location
		/// </summary>
		/// <param name="parentControl">Parent control.</param>
		/// <param name="pos">A position in the parent control coordinates where the menu is to be shown.</param>
		public void Show(Control parentControl, System.Drawing.Point pos) {
			// Disposing the previous menu first keeps at most one PopupMenu per component
			// referenced through activeMenu.
			if(activeMenu != null) {
				activeMenu.Dispose();
			}
			activeMenu = new PopupMenu(this);
			// Popup is raised after the new PopupMenu is built but before it is shown.
			OnPopup();
			activeMenu.Show(parentControl, pos);
			// PopupMenu.Current is cleared once activeMenu.Show returns.
			PopupMenu.Current = null;
		}
		
		/// <summary>
		/// Gets the popup menu dimensions.
		/// </summary>
		/// <returns>The dimensions of the popup menu.</returns>
		public System.Drawing.Size GetMenuSize() {
			// Measuring builds a fresh PopupMenu, disposing the previous one. The new menu stays
			// as activeMenu until the next Show or GetMenuSize.
			if(activeMenu != null) {
				activeMenu.Dispose();
			}
			activeMenu = new PopupMenu(this);
			return activeMenu.GetSize();
		}
		
		/// <summary>
		/// Hides the popup menu.
		/// </summary>
		public void CloseMenu() {
			if(activeMenu != null) {
				// Close neither disposes the menu nor clears activeMenu; a later Show or
				// GetMenuSize disposes it. If no menu has been created yet, nothing happens and
				// PopupMenu.Current is left as it is.
				activeMenu.Close();
				PopupMenu.Current = null;
			}
		}

		internal void CopyTo(ContextMenuComponent menu) {
			// Delegates are immutable, so the target gets the current handler lists. Later
			// subscriptions on either component do not reach the other.
			menu.popupHandler = popupHandler;
			menu.propertyChangedHandler = propertyChangedHandler;
			// Fields are assigned directly, bypassing the setters, so the target raises no
			// PropertyChanged. Items, showImages, selectedIndex, selectedItem, isOpen and
			// activeMenu are not copied, and font, imageList and backgroundImage are shared by
			// reference.
			menu.font = font;
			menu.imageList = imageList;
			menu.textColor = textColor;
			menu.shadowColor = shadowColor;
			menu.disabledColor = disabledColor;
			menu.highlightColor = highlightColor;
			menu.selectionColor = selectionColor;
			menu.separatorColor = separatorColor;
			menu.borderColor = borderColor;
			menu.disabledTextColor = disabledTextColor;
			menu.controlTextColor = controlTextColor;
			menu.darkShadowColor = darkShadowColor;
			menu.gradientColor = gradientColor;
			menu.style = style;
			menu.animationDuration = animationDuration;
			menu.hoverColor = hoverColor;
			menu.backgroundColor = backgroundColor;
			menu.gradientMode = gradientMode;
			menu.backgroundImage = backgroundImage;
			menu.isHighlighted = isHighlighted;
			menu.enabled = enabled;
		}
	}
}
