using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace App.Controls
{
	/// <summary>
	/// Provides a <see cref="UserControl"/> for use with the <see cref="TabStripControl"/>.
	/// </summary>
	[DefaultEvent("PropertyChanged"), DefaultProperty("Title"), ToolboxItem(false)] 
	public class TabPageControl : UserControl
	{
		private event PropertyChangedHandler3 _PropertyChanged;
		private TabStripControl _tabControl = null;
		private static Image _backImage;
		private Image _backgroundImage;
		private string _title = string.Empty;
		private int _imageIndex = -1;
		private int _toolTipIndex = -1;
		internal bool currentFlag = false;
		private Color _backColor = Color.Empty;
		private Color _selectedBackColor = Color.Empty;
		private Color _headerForeColor = Color.Empty;
		private Color _selectedHeaderForeColor = Color.Empty;
		private Point _arrowLocation = Point.Empty;
		private IntPtr _hTheme = IntPtr.Zero;
		internal Rectangle headerRect = Rectangle.Empty;
		internal Rectangle footerRect = Rectangle.Empty;
		private bool _resetThemeBackground = false;

		/// <summary>
		/// Adds a handler that is called when a property of the TabPage has changed.
		/// </summary>
		/// <param name="value">The handler to add.</param>
		public void AddPropertyChangedHandler(PropertyChangedHandler3 value)
		{
			_PropertyChanged += value;
		}

		/// <summary>
		/// Removes a handler that is called when a property of the TabPage has changed.
		/// </summary>
		/// <param name="value">The handler to remove.</param>
		public void RemovePropertyChangedHandler(PropertyChangedHandler3 value)
		{
			_PropertyChanged -= value;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TabPageControl"/> class.
		/// </summary>
		public TabPageControl()
		{
			Init("Page", -1);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TabPageControl"/> class.
		/// </summary>
		/// <param name="title">The title of the TabPage header.</param>
		public TabPageControl(string title)
		{
			Init(title, -1);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TabPageControl"/> class.
		/// </summary>
		/// <param name="title">The title of the TabPage header.</param>
		/// <param name="imageIndex">The index of the image in the TabPage header to use.</param>
		public TabPageControl(string title, int imageIndex)
		{
			Init(title, imageIndex);
		}

		private void Init(string title, int imageIndex)
		{
			_title = title;
			_imageIndex = imageIndex;
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="TabPageControl"/> and optionally releases the managed resouces.
		/// </summary>
		/// <param name="disposing">true to release managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				for(int i = Controls.Count; i > 0; i--)
				{
					// Always takes the first child because a disposed child is removed from
					// Controls, so the list shrinks by one each pass and the count taken at the
					// start bounds the loop.
					Control c = Controls[0];
					c.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Performs the work of setting the specified bounds.
		/// </summary>
		/// <param name="x">
		/// The new Left property value of the TabPageControl.
		/// </param>
		/// <param name="y">
		/// The new Top property value of the TabPageControl.
		/// </param>
		/// <param name="width">
		/// The new Width property value of the TabPageControl.
		/// </param>
		/// <param name="height">
		/// The new Height property value of the TabPageControl.
		/// </param>
		/// <param name="specified">
		/// A bitwise combination of the BoundsSpecified values.
		/// </param>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore (x, y, width, height, specified);
			// Only under visual styles is the cached themed background rebuilt, so it keeps
			// matching the new size.
			if(global::j.GdiNative.IsAppThemed())

				ResetThemeBackColor();
		}

		/// <summary>
		/// Raises the <see cref="Control.HandleCreated"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
		}

		/// <summary>
		/// Processes a dialog key.
		/// </summary>
		/// <param name="forward">true to move focus in the forward direction; false to move focus in the backward direction.</param>
		/// <returns>
		/// true if the key was processed by the control; otherwise, false.
		/// </returns>
		protected override bool ProcessTabKey(bool forward)
		{
			Control control = ActiveControl;
			bool contains = Controls.Contains(control);
			int index = -1;
			if(forward)
				index = FindTabIndex(this, true);
			else
				index = FindTabIndex(this, false);
			// FindTabIndex returns Int32.MinValue or Int32.MaxValue when no child has TabStop set;
			// either sentinel means there is no real last or first tab index to compare against.
			bool tabIndex = index != Int32.MinValue && index != Int32.MaxValue;
			if(contains)
			{
				// Reaching the highest tab index while moving forward hands focus to the next page
				// instead of wrapping inside this page. On the last page it returns false so the
				// form can move on.
				if(tabIndex && index == control.TabIndex && forward == true)
				{// The max control tabIndex is selected, move to the next TabPage.
					if(_tabControl != null && _tabControl.IsInitialized)
					{
						if(_tabControl.SelectedIndex < _tabControl.TabPages.Count - 1)
						{
							// A multiline strip whose next header is scrolled out of view is
							// scrolled to it rather than selected directly.
							if(_tabControl.Multiline && _tabControl.TabPageIsHiddenRight(_tabControl.SelectedIndex + 1))
								_tabControl.ScrollTabPageRight(_tabControl.SelectedIndex + 1);
							else
								_tabControl.Select(_tabControl.SelectedIndex + 1);
							_tabControl.Focus();
							return true;
						}
						else
							return false;
					}
					else
						return false;
				}
			}
			if(contains)
			{
				// Reaching the lowest tab index while moving backward moves to the previous page,
				// or, on the first page, leaves the strip.
				if(tabIndex && index == control.TabIndex && forward == false)
				{// The min control tabIndex is selected, move to the previous TabPage.
					if(_tabControl != null && _tabControl.IsInitialized)
					{
						if(_tabControl.SelectedIndex > 0)
						{
							// The flag is set only on the backward path, before the page change,
							// so the strip can tell this selection came from the Tab key.
							_tabControl.SelectingAPageViaTheTabKey = true;
							if(_tabControl.Multiline && _tabControl.TabPageIsHiddenLeft(_tabControl.SelectedIndex - 1))
								_tabControl.ScrollTabPageLeft(_tabControl.SelectedIndex - 1);
							else
								_tabControl.Select(_tabControl.SelectedIndex - 1);
							_tabControl.Focus();
							return true;
						}
						else
						{// Focus the control before the tabControl in its parent.
							Control c = null;
							if(_tabControl.Parent != null)
							{
								// GetNextControl is called twice: the first call steps back onto
								// the control before the strip, and the second steps back once
								// more from that control.
								c = _tabControl.Parent.GetNextControl(_tabControl, false);
								c = _tabControl.Parent.GetNextControl(c, false);
							}
							if(c != null)
								c.Focus();
							else
								_tabControl.Focus();
							return true;
						}
					}
					else
					{
						// When the strip is missing or not initialized, the key is still consumed
						// so focus stays on the strip instead of wrapping.
						if(_tabControl != null)
							_tabControl.Focus();
						return true;
					}
				}
			}
			if(contains)
			{	
				// Inside the page, normal wrapping navigation is used; when the active control is
				// not a direct child, the base handling applies.
				if(SelectNextControl(ActiveControl, forward, true, true, true))
					return true;
			}
			else
				return base.ProcessTabKey(forward);
			return false;
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			// A theme change makes the cached theme handle stale, so it is closed and cleared;
			// OnPaintForm opens a new one on its next use.
			if(m.Msg == 0x31A /*WM_THEMECHANGED*/ && _hTheme != IntPtr.Zero)
			{
				global::I.SettingsHelper.CloseTheme(_hTheme);
				_hTheme = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Raises the property changed notification of the TabPage.
		/// </summary>
		/// <param name="property">The property that changed.</param>
		protected virtual void OnPropertyChanged(PropertyKind2 property)
		{
			if(_PropertyChanged != null)
				_PropertyChanged(this, property);
			if(_tabControl != null)
				_tabControl.Invalidate();
		}

		/// <summary>
		/// Gets or sets if the TabPage is enabled.
		/// </summary>
		public bool Active
		{
			get{return base.Enabled;}
			set
			{
				if(base.Enabled != value)
				{
					base.Enabled = value;
					OnPropertyChanged(PropertyKind2.Enabled);
		}	}	}

		/// <summary>
		/// Gets or sets the title text for the TabPage.
		/// </summary>
		public string Title
		{
			get{return _title;}
			set
			{
				// A null value is stored as an empty string, so Title is never null after a set.
				// Setting null while the title is already empty still passes the inequality check
				// and raises a change.
				if(_title != value)
				{
					if(value == null)
						value = string.Empty;
					_title = value;
					if(_tabControl != null && _tabControl.Glyph == TabDisplayMode.Arrow)
						_tabControl.RefreshImages();
					if(_tabControl != null)
					{
						// && binds tighter than ||, so a Bottom-aligned strip refits on every
						// title change, whatever RaggedRight is.
						if(_tabControl.RaggedRight && _tabControl.Alignment == TabAlignment.Top
							|| _tabControl.Alignment == TabAlignment.Bottom)
							_tabControl.AutoFitToTitle();
					}
					OnPropertyChanged(PropertyKind2.Title);
		}	}	}
		
		/// <summary>
		/// Gets or sets the index of the image in the TabControl's ImageList to use as an icon for the TabPage.
		/// </summary>
		public int ImageIndex
		{
			get{return _imageIndex;}
			set
			{
				if(_imageIndex != value)
				{
					_imageIndex = value;
					OnPropertyChanged(PropertyKind2.ImageIndex);
		}	}	}

		/// <summary>
		/// Gets or sets the tab order value of the TabPage.
		/// </summary>
		public int TabOrder
		{
			get{return _toolTipIndex;}
			set
			{
				if(_toolTipIndex != value)
				{
					_toolTipIndex = value;
					OnPropertyChanged(PropertyKind2.ToolTipIndex);
		}	}	}

		/// <summary>
		/// Gets or sets the current flag of the TabPage.
		/// </summary>
		public bool IsCurrent
		{
			get{return currentFlag;}
			set
			{
				if(currentFlag != value)
				{
					currentFlag = value;
					// Clearing the header bounds makes the strip measure them again. If this page
					// is selected, selection moves to the index GetNextTabPageIndex gives.
					headerRect = Rectangle.Empty;
					if(_tabControl != null)
					{
						int x = _tabControl.SelectedIndex;
						int y = _tabControl.TabPages.IndexOf(this);
						if(x == y)// If this TabPage is the selected one.
							_tabControl.Select(_tabControl.GetNextTabPageIndex(y));
						if(_tabControl.Glyph == TabDisplayMode.Arrow)
							_tabControl.RefreshImages();
					}
					OnPropertyChanged(PropertyKind2.ToolTip);
		}	}	}
		
		/// <summary>
		/// Gets or sets the background color for the TabPage header.
		/// </summary>
		public Color ActiveColor
		{
			get{return _backColor;}
			set
			{
				if(_backColor != value)
				{
					_backColor = value;
					OnPropertyChanged(PropertyKind2.BackColor);
		}	}	}

		private bool ShouldSerializeActiveColor()
		{
			return _backColor != Color.Empty;
		}
		
		private void ResetActiveColor()
		{
			ActiveColor = Color.Empty;
		}
		
		/// <summary>
		/// Gets or sets the background color for the TabPage header when the tab is selected.
		/// </summary>
		public Color InactiveColor
		{
			get{return _selectedBackColor;}
			set
			{
				if(_selectedBackColor != value)
				{
					_selectedBackColor = value;
					OnPropertyChanged(PropertyKind2.SelectedBackColor);
		}	}	}

		private bool ShouldSerializeInactiveColor()
		{
			return _selectedBackColor != Color.Empty;
		}
		
		private void ResetInactiveColor()
		{
			InactiveColor = Color.Empty;
		}
		
		/// <summary>
		/// Gets or sets the header text color for the TabPage header.
		/// </summary>
		public Color BorderColor
		{
			get{return _headerForeColor;}
			set
			{
				if(_headerForeColor != value)
				{
					_headerForeColor = value;
					OnPropertyChanged(PropertyKind2.HeaderForeColor);
		}	}	}

		private bool ShouldSerializeBorderColor()
		{
			return _headerForeColor != Color.Empty;
		}
		
		private void ResetBorderColor()
		{
			BorderColor = Color.Empty;
		}
		
		/// <summary>
		/// Gets or sets the header text color for the TabPage header when the tab is selected.
		/// </summary>
		public Color TextColor
		{
			get{return _selectedHeaderForeColor;}
			set
			{
				if(_selectedHeaderForeColor != value)
				{
					_selectedHeaderForeColor = value;
					OnPropertyChanged(PropertyKind2.SelectedHeaderForeColor);
		}	}	}

		private bool ShouldSerializeTextColor()
		{
			return _selectedHeaderForeColor != Color.Empty;
		}

		private void ResetTextColor()
		{
			TextColor = Color.Empty;
		}

		internal Rectangle HeaderBounds
		{
			get{return headerRect;}
			set{headerRect = value;}
		}
		
		internal Rectangle FooterBounds
		{
			get{return footerRect;}
			set{footerRect = value;}
		}
		
		internal TabStripControl OwnerTabControl
		{
			get{return _tabControl;}
			set
			{
				_tabControl = value;
				// Each set subscribes again without removing an earlier subscription, and a null
				// value throws here after the field is assigned.
				_tabControl.PropertiesChanged += new TabChangeHandler(ReceivePropertiesChanged);
			}
		}
		
		internal Point LastClickPoint
		{
			get{return _arrowLocation;}
			set{_arrowLocation = value;}
		}

		private void OnPaintForm(Graphics g)
		{
			if(global::j.GdiNative.IsAppThemed() && _tabControl != null)
			{
				if(_tabControl.HighlightTransparentTabPage || _tabControl.State == TabState.Themed)
				{
					// The theme handle is opened lazily and kept until a WM_THEMECHANGED message
					// closes it.
					if(_hTheme == IntPtr.Zero)
						_hTheme = global::I.SettingsHelper.OpenThemeData(Handle, "TAB");
					if(_hTheme != IntPtr.Zero)
						global::I.SettingsHelper.DrawThemeBackground(_hTheme, g, ClientRectangle);
		}	}	}

		/// <summary>
		/// Passes a message to the window procedure of the TabPage.
		/// </summary>
		/// <param name="m">The message sent by the parent control.</param>
		internal void ForwardWndProc(ref Message m)
		{
			WndProc(ref m);
		}

		/// <summary>
		/// Returns the highest or lowest TabIndex among direct children with TabStop set. With no
		/// such child the starting sentinel comes back unchanged: Int32.MinValue for highest,
		/// Int32.MaxValue for lowest.
		/// </summary>
		private int FindTabIndex(Control parent, bool highest)
		{
			int count = parent.Controls.Count;
			int cIndex = Int32.MinValue;
			if(!highest)
				cIndex = Int32.MaxValue;
			for(int i = 0; i < count; i++)
			{
				Control child = parent.Controls[i];
				if(child.TabStop)
				{
					if(highest)
						cIndex = Math.Max(cIndex, child.TabIndex);
					else
						cIndex = Math.Min(cIndex, child.TabIndex);
				}
			}
			return cIndex;
		}

		/// <summary>
		/// Focuses the control with the highest tab index of the TabPage.
		/// </summary>
		internal void FocusFirstTab()
		{
			int index = FindTabIndex(this, true);
			bool tabIndex = index != Int32.MinValue && index != Int32.MaxValue;
			if(tabIndex)
			{
				// The loop in GetControlFromTabIndex ignores TabStop and returns the first child
				// that has this index, so a non-stop child sharing the index can be chosen.
				Control c = GetControlFromTabIndex(index);
				c.Focus();
		}	}

		/// <summary>
		/// Returns the first control with the specified tab index.
		/// </summary>
		/// <param name="tabIndex">The index of the control in the tab order within the TabPage.</param>
		/// <returns>The first control whose TabIndex matches.</returns>
		private Control GetControlFromTabIndex(int tabIndex)
		{
			Control c = null;
			int count = Controls.Count;
			for(int i = 0; i < count; i++)
			{
				if(Controls[i].TabIndex == tabIndex)
				{
					c = Controls[i];
					break;
		}	}
			return c;
		}

		/// <summary>
		/// Determines if a point is inside the TabPage's scrollbars.
		/// </summary>
		/// <param name="pt">The coordiates of the mouse or point in screen coordinates.</param>
		/// <returns><b>true</b> if the point is inside the TabPage's scrollbars; otherwise, <b>false</b>.</returns>
		internal bool IsPointOnScrollBar(Point pt)
		{
			if(AutoScroll)
			{
				int hsbHeight = SystemInformation.HorizontalScrollBarHeight;
				int vsbWidth = SystemInformation.VerticalScrollBarWidth;
				// Uses the full control size, not the client area, so the bars sit on the outer
				// edges: with a height of 200 and a bar height of 17, the horizontal strip covers
				// y from 183 to 199.
				Rectangle client = new Rectangle(0, 0, Size.Width, Size.Height);
				Rectangle scroll = Rectangle.Empty;
				// The point is given in screen coordinates, so it is converted before testing
				// against rectangles based at 0,0.
				pt = PointToClient(pt);
				if(HScroll)
				{
					scroll = new Rectangle(client.Left, client.Bottom - hsbHeight, client.Width, hsbHeight);
					if(scroll.Contains(pt))
						return true;
				}
				if(VScroll)
				{
					scroll = new Rectangle(client.Right - vsbWidth, client.Top, vsbWidth, client.Height);
					if(scroll.Contains(pt))
						return true;
		}	}	return false;	}

		/// <summary>
		/// The image is cached in a static field shared by every page and rebuilt when it has never
		/// been built, when this page has not yet applied it, or when its size differs from this
		/// page's bounds.
		/// </summary>
		private void ResetThemeBackColor()
		{
			bool cim = _tabControl != null && _tabControl.State == TabState.Themed && global::j.GdiNative.IsAppThemed();
			bool rem = cim && !_resetThemeBackground;
			if(cim)
			{
				if(	_backImage == null || rem || (_backImage.Width != Bounds.Width || _backImage.Height != Bounds.Height))
				{
					// A zero-sized Bitmap cannot be created, so a collapsed page keeps its current
					// background.
					if(Bounds.Width == 0 || Bounds.Height == 0)
						return;
					_backImage = new Bitmap(Bounds.Width, Bounds.Height);
					Graphics g = Graphics.FromImage(_backImage);
					OnPaintForm(g);
					_resetThemeBackground = true;
					// The user's own BackgroundImage is saved before the themed image replaces it,
					// so it can be restored when theming stops.
					if(rem)
						_backgroundImage = BackgroundImage;
					BackgroundImage = _backImage;
				}
			}
			if(!cim && _resetThemeBackground)
			{
				BackgroundImage = _backgroundImage;
				_resetThemeBackground = false;
			}
		}

		private void ReceivePropertiesChanged(TabStripControl tabControl, TabChangeKind property)
		{
			if(property == TabChangeKind.Themes)
				ResetThemeBackColor();
		}

		internal bool IsValidationCancelled()
		{
			// Raises Validating directly so the strip can ask whether leaving this page should be
			// blocked.
			System.ComponentModel.CancelEventArgs ce = new CancelEventArgs(false);
			OnValidating(ce);
			return ce.Cancel;
		}
	}
}
