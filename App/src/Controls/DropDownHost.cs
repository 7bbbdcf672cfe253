/*
 * Hosts a caller-supplied control inside a popup form and shows that popup at a point relative to
 * an owner control. Appearance values are stored in fields, and each setter returns early when the
 * value is unchanged; otherwise it stores the value, raises the property-changed handler with a
 * tag and invalidates the popup so it repaints. The content control's click, double-click, key-up
 * and mouse-up events are wired to the popup's handlers. A chosen item raises the item-chosen
 * handler and then hides the popup unless the position object's A() returns true. The popup is
 * built in the constructor and disposed with the component, and most members use it without a null
 * check.
 */
namespace App.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Imaging;

	public class DropDownHost : Component, ISupportInitialize
	{
		internal bool autoHide = true;
		private ArrowStyle style = ArrowStyle.A;
		private int visibleItems = 2;
		private Alignment layout = Alignment.A;
		/// <summary>
		/// For the four color fields, Color.Empty means no explicit value; each getter then
		/// substitutes its own default.
		/// </summary>
		private Color borderColor = Color.Empty;
		private Color arrowColor = Color.Empty;
		private Color textColor = Color.Empty;
		private Color backColor = Color.Empty;
		private bool showCaption = true;
		private bool showArrow = true;
		private BorderKind border = BorderKind.A;
		private int contentWidth = 100;
		private int contentHeight = 100;
		private PropertyChangedEventHandler propertyChanged;
		private EventHandler opened;
		private ItemChosenEventHandler itemChosen;
		private Control content;
		/// <summary>
		/// Created by Initialize in both constructors; the grip, size and owner accessors all read
		/// it directly.
		/// </summary>
		private PopupForm popup;

		public void AddPropertyChanged(PropertyChangedEventHandler value)
		{
			this.propertyChanged += value;
		}

		public void RemovePropertyChanged(PropertyChangedEventHandler value)
		{
			this.propertyChanged -= value;
		}

		public void AddOpened(EventHandler value)
		{
			this.opened += value;
		}

		public void RemoveOpened(EventHandler value)
		{
			this.opened -= value;
		}

		public void AddItemChosen(ItemChosenEventHandler value)
		{
			this.itemChosen += value;
		}

		public void RemoveItemChosen(ItemChosenEventHandler value)
		{
			this.itemChosen -= value;
		}

		public DropDownHost()
		{
			this.Initialize(null);
		}

		public DropDownHost(Control parent)
		{
			this.Initialize(parent);
		}

		/// <summary>
		/// The parent may be null (parameterless constructor); it becomes the popup's
		/// ParentControl, which TryShowPopup requires before showing.
		/// </summary>
		private void Initialize(Control parent)
		{
			this.popup = new PopupForm(this, parent);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only a disposing call releases the popup; finalizer-path calls skip it.
				this.popup.Dispose();
			}
			base.Dispose(disposing);
		}

		protected virtual void OnOpened()
		{
			if (this.opened != null)
			{
				this.opened(this, EventArgs.Empty);
			}
		}

		protected virtual void OnItemChosen(PopupPosition e)
		{
			if (this.itemChosen != null)
			{
				this.itemChosen(e);
			}
			// Subscribers run first, while the popup is still shown, and the popup stays open only
			// when the position object's A() returns true.
			if (!e.A())
			{
				this.HidePopup();
			}
		}

		protected virtual void OnPropertyChanged(DropDownProperty property)
		{
			if (this.propertyChanged != null)
			{
				this.propertyChanged(this, property);
			}
			if (this.popup != null)
			{
				this.popup.Invalidate();
			}
		}

		public SizeGrip GetGrip()
		{
			return this.popup.Grip;
		}

		public int GetContentWidth()
		{
			return this.contentWidth;
		}

		public void SetContentWidth(int value)
		{
			if (this.contentWidth == value)
			{
				return;
			}
			this.contentWidth = value;
			this.OnPropertyChanged(DropDownProperty.h);
		}

		public int GetContentHeight()
		{
			return this.contentHeight;
		}

		public void SetContentHeight(int value)
		{
			if (this.contentHeight == value)
			{
				return;
			}
			this.contentHeight = value;
			this.OnPropertyChanged(DropDownProperty.I);
		}

		public BorderKind GetBorder()
		{
			return this.border;
		}

		public void SetBorder(BorderKind value)
		{
			if (this.border == value)
			{
				return;
			}
			this.border = value;
			this.OnPropertyChanged(DropDownProperty.f);
		}

		/// <summary>
		/// An unset back color falls back to SystemColors.Control.
		/// </summary>
		public Color GetBackColor()
		{
			if (this.backColor == Color.Empty)
			{
				return SystemColors.Control;
			}
			return this.backColor;
		}

		public void SetBackColor(Color value)
		{
			if (this.backColor == value)
			{
				return;
			}
			this.backColor = value;
			this.OnPropertyChanged(DropDownProperty.d);
		}

		/// <summary>
		/// True only when an explicit color is stored; the matching Reset method restores Empty so
		/// the getter's default applies again.
		/// </summary>
		private bool ShouldSerializeBackColor()
		{
			return (this.backColor != Color.Empty);
		}

		private void ResetBackColor()
		{
			this.SetBackColor(Color.Empty);
		}

		public ArrowStyle GetStyle()
		{
			return this.style;
		}

		public void SetStyle(ArrowStyle value)
		{
			if (this.style == value)
			{
				return;
			}
			this.style = value;
			// The grip gets the new style before its size is set: 16x16 for ArrowStyle.a, 14x14
			// for every other style.
			this.popup.Grip.a(value);
			if (this.style == ArrowStyle.a)
			{
				this.popup.Grip.Size = new Size(16, 16);
			}
			else
			{
				this.popup.Grip.Size = new Size(14, 14);
			}
			this.OnPropertyChanged(DropDownProperty.G);
		}

		public bool GetShowCaption()
		{
			return this.showCaption;
		}

		public void SetShowCaption(bool value)
		{
			if (this.showCaption == value)
			{
				return;
			}
			this.showCaption = value;
			this.OnPropertyChanged(DropDownProperty.D);
		}

		public Color GetTextColor()
		{
			if (this.textColor == Color.Empty)
			{
				return Color.Black;
			}
			return this.textColor;
		}

		public void SetTextColor(Color value)
		{
			if (this.textColor == value)
			{
				return;
			}
			this.textColor = value;
			this.OnPropertyChanged(DropDownProperty.B);
		}

		private bool ShouldSerializeTextColor()
		{
			return (this.textColor != Color.Empty);
		}

		private void ResetTextColor()
		{
			this.SetTextColor(Color.Empty);
		}

		/// <summary>
		/// With no explicit arrow color, the default depends on style: ArrowStyle.B uses
		/// ColorUtility.N(), every other style uses ColorUtility.D().
		/// </summary>
		public Color GetArrowColor()
		{
			if (this.arrowColor == Color.Empty)
			{
				if (this.style == ArrowStyle.B)
				{
					return ColorUtility.N();
				}
				return ColorUtility.D();
			}
			return this.arrowColor;
		}

		public void SetArrowColor(Color value)
		{
			if (this.arrowColor == value)
			{
				return;
			}
			this.arrowColor = value;
			this.OnPropertyChanged(DropDownProperty.a);
		}

		private bool ShouldSerializeArrowColor()
		{
			return (this.arrowColor != Color.Empty);
		}

		private void ResetArrowColor()
		{
			this.SetArrowColor(Color.Empty);
		}

		public bool ArrowVisible()
		{
			return this.showArrow;
		}

		public void SetShowArrow(bool value)
		{
			if (this.showArrow == value)
			{
				return;
			}
			this.showArrow = value;
			// The grip's visibility tracks the flag directly, so hiding the arrow also hides the
			// grip.
			this.popup.Grip.Visible = value;
			this.OnPropertyChanged(DropDownProperty.c);
		}

		public Color BorderColor()
		{
			if (this.borderColor == Color.Empty)
			{
				return Color.Black;
			}
			return this.borderColor;
		}

		public void SetBorderColor(Color value)
		{
			if (this.borderColor == value)
			{
				return;
			}
			this.borderColor = value;
			this.OnPropertyChanged(DropDownProperty.A);
		}

		private bool ShouldSerializeBorderColor()
		{
			return (this.borderColor != Color.Empty);
		}

		private void ResetBorderColor()
		{
			this.SetBorderColor(Color.Empty);
		}

		public Alignment GetLayout()
		{
			return this.layout;
		}

		public void SetLayout(Alignment value)
		{
			if (this.layout == value)
			{
				return;
			}
			this.layout = value;
			this.OnPropertyChanged(DropDownProperty.C);
		}

		public int GetVisibleItems()
		{
			return this.visibleItems;
		}

		/// <summary>
		/// Values below 1 are ignored without notice; for example, SetVisibleItems(0) leaves the
		/// count at 2 and raises nothing.
		/// </summary>
		public void SetVisibleItems(int value)
		{
			if (this.visibleItems != value && value >= 1)
			{
				this.visibleItems = value;
				this.OnPropertyChanged(DropDownProperty.b);
			}
		}

		public Control GetContent()
		{
			return this.content;
		}

		/// <summary>
		/// A different existing control is first removed from the popup and its four handlers are
		/// detached, so the popup never reacts to the old control.
		/// </summary>
		public void SetContent(Control value)
		{
			if (value != null)
			{
				if (this.content != null && this.content != value)
				{
					this.popup.Controls.Remove(this.content);
					this.content.Click -= this.popup.HandleHoverMove;
					this.content.DoubleClick -= this.popup.HandleHoverEnter;
					this.content.KeyUp -= this.popup.HandleKeyDown;
					this.content.MouseUp -= this.popup.HandleMouseSelect;
				}
				this.content = value;
				// Docking is cleared because the popup sizes itself from the content dimensions. A
				// Form must stop being top-level before it can be added as a child control.
				this.content.Dock = DockStyle.None;
				if (this.content is Form)
				{
					Form form = this.content as Form;
					form.TopLevel = false;
				}
				// In design mode the control is not moved into the popup; EndInit and ShowPopup
				// add it later if it is still missing.
				if (!base.DesignMode && !this.popup.Controls.Contains(this.content))
				{
					this.content.Visible = false;
					this.popup.Controls.Add(this.content);
				}
				this.content.Click += this.popup.HandleHoverMove;
				this.content.DoubleClick += this.popup.HandleHoverEnter;
				this.content.KeyUp += this.popup.HandleKeyDown;
				this.content.MouseUp += this.popup.HandleMouseSelect;
				// The content size is copied straight into the fields, bypassing the setters, so
				// no property-changed notification is raised here.
				this.contentWidth = value.Width;
				this.contentHeight = value.Height;
			}
			else if (this.content != null)
			{
				this.popup.Controls.Remove(this.content);
				this.content.Click -= this.popup.HandleHoverMove;
				this.content.DoubleClick -= this.popup.HandleHoverEnter;
				this.content.KeyUp -= this.popup.HandleKeyDown;
				this.content.MouseUp -= this.popup.HandleMouseSelect;
				this.content = value;
			}
		}

		public Control GetOwnerControl()
		{
			return this.popup.ParentControl;
		}

		public void SetOwnerControl(Control value)
		{
			if (this.popup.ParentControl != value)
			{
				this.popup.ParentControl = value;
				// Changing the owner raises the same tag, C, as SetLayout.
				this.OnPropertyChanged(DropDownProperty.C);
			}
		}

		/// <summary>
		/// Returns false and shows nothing when no owner control is set, because placement is
		/// computed relative to that owner.
		/// </summary>
		public bool TryShowPopup(Point pt)
		{
			if (this.popup.ParentControl == null)
			{
				return false;
			}
			this.ShowPopup(pt);
			return true;
		}

		private void HidePopup()
		{
			// After hiding, focus goes back to the owner control, if one is set.
			this.popup.Hide();
			if (this.GetOwnerControl() != null)
			{
				this.GetOwnerControl().Focus();
			}
		}

		internal void RaiseItemChosen(Point pt)
		{
			this.OnItemChosen(new PopupPosition(pt));
		}

		internal void ShowPopup(Point pt)
		{
			if (this.GetContent() != null && !base.DesignMode && !this.popup.Controls.Contains(this.GetContent()))
			{
				this.popup.Controls.Add(this.GetContent());
			}
			// Opened is raised before the size is read, so a handler that changes the content
			// width or height affects this showing.
			this.OnOpened();
			// The popup adds 2 pixels of width and 23 of height; the default 100x100 content gives
			// a 102x123 popup.
			this.popup.Width = this.contentWidth + 2;
			this.popup.Height = this.contentHeight + 21 + 2;
			// BitmapUtility.A receives the owner, the popup size and the point and returns the
			// point that is used. That point is then converted from the owner's client coordinates
			// to screen coordinates, as DesktopBounds requires.
			pt = BitmapUtility.A(this.popup.ParentControl, this.popup.Size, pt);
			if (this.popup.ParentControl != null)
			{
				pt = this.popup.ParentControl.PointToScreen(pt);
			}
			this.popup.DesktopBounds = new Rectangle(pt.X, pt.Y, this.popup.Width, this.popup.Height);
			// SetContent hides a newly added control, so it is made visible only now, just before
			// the popup appears and takes focus.
			if (this.GetContent() != null && !this.GetContent().Visible)
			{
				this.GetContent().Visible = true;
			}
			this.popup.Show();
			if (this.GetContent() != null)
			{
				this.GetContent().Focus();
			}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			// Adds content assigned during initialization that SetContent did not place in the
			// popup, using the popup's own design-mode check.
			if (!this.popup.IsInDesignMode() && this.GetContent() != null && !this.popup.Controls.Contains(this.GetContent()))
			{
				this.popup.Controls.Add(this.GetContent());
			}
		}
	}
}
