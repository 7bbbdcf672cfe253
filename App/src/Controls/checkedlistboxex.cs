using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;
using Imaging;
using D;
using I;
using j;

namespace App.Controls
{
	/// <summary>
	/// Represents an enhanced checked list box that can be used as a list selector.
	/// </summary>
	[
	ToolboxBitmap(typeof(CheckedListBoxEx), "CheckedListBoxEx.bmp")
	]
	public class CheckedListBoxEx : CheckedListBox
	{
		//constants
		private const int stateChecked = 2;
		/// <summary>
		/// Check icons are 16x16 pixels; drawing uses iconHeight - 1 and iconWidth - 1 for the
		/// 15-pixel three-D box, and the full size for themed boxes and the strip.
		/// </summary>
		private const int iconHeight = 16;
		private const int iconWidth = 16;
		private const int WM_PAINT = 0x000F;
		private const int WM_THEMECHANGED = 0x031A;

		//fields
		private bool showFocusRect = false;
		/// <summary>
		/// The theme handle is opened lazily on the first themed draw. IntPtr.Zero means none is
		/// open. It is closed again on a theme change or when the object is finalized.
		/// </summary>
		private IntPtr hTheme = IntPtr.Zero;
		private GradientBorderPainter skin = null;
		private StateChangedHandler propertyChanged;
		private bool systemColors = true;
		private Color itemHighlightingColor = ColorUtility.HighlightColor;
		private Color itemHighlightingBorderColor = ColorUtility.WindowColor;
		/// <summary>
		/// This list is static and shared by every instance. The static constructor fills it once.
		/// </summary>
		private static ImageList checkboxIcons;
		private ImageStrip checkedListBoxMarker;

		/// <summary>
		/// Occurs when the value of a property has changed.
		/// </summary>
		public event StateChangedHandler StateChanged
		{
			// Synchronized locks on the instance, so concurrent add and remove calls do not lose
			// handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { propertyChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { propertyChanged -= value; }
		}

		/// <summary>
		/// Static constructor.
		/// </summary>
		static CheckedListBoxEx()
		{
			// Runs once, before the type is first used, so every instance finds the shared icons
			// already loaded.
			LoadCheckImages();
		}

		/// <summary>
		/// Initializes a new instance of the <b>CheckedListBoxEx</b> class.
		/// </summary>
		public CheckedListBoxEx()
		{
		}

		/// <summary>
		/// Releases the unmanaged resources used by the control.
		/// </summary>
		~CheckedListBoxEx()
		{
			// The finalizer only closes a handle that was actually opened.
			if(hTheme != IntPtr.Zero)
			{
				SettingsHelper.CloseTheme(hTheme);
			}
		}

		/// <summary>
		/// Raises the SystemColorsChanged event.
		/// </summary>
		/// <param name="e">An EventArgs containing the event data.</param>
		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged(e);
			// Colours are refreshed only while AutoColors is on, so custom colours survive a
			// system colour change.
			if(systemColors)
			{
				itemHighlightingColor = ColorUtility.HighlightColor;
				itemHighlightingBorderColor = ColorUtility.WindowColor;
			}
		}

		/// <summary>
		/// Raises the DrawItem event.
		/// </summary>
		/// <param name="e">A DrawItemEventArgs that contains the event data.</param>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// The base call runs first so user DrawItem handlers fire; PaintItem then paints over
			// the whole item.
			base.OnDrawItem(e);
			PaintItem(e); //Draw item.
		}

		/// <summary>
		/// Processes Windows messages.
		/// </summary>
		/// <param name="message">The Windows Message to process.</param>
		protected override void WndProc(ref Message message)
		{
			if(BitmapUtility.IsRuntimeControl(this))
			{
				// WmPaint calls base.WndProc itself, so returning here keeps the list from being
				// painted twice.
				if(message.Msg == WM_PAINT)
				{
					WmPaint(ref message);
					return;
				}

				// The base class handles the message before the theme handle is reset.
				base.WndProc(ref message);

				switch(message.Msg)
				{
					case WM_THEMECHANGED:
						// Closing and zeroing the handle makes the next themed draw open a fresh
						// handle for the new theme.
						if(hTheme != IntPtr.Zero)
						{
							SettingsHelper.CloseTheme(hTheme);
							hTheme = IntPtr.Zero;
						}
						break;
				}
			}
			else
			{
				base.WndProc(ref message);
			}
		}

		/// <summary>
		/// Raises the StateChanged event.
		/// </summary>
		/// <param name="property">The property that has changed.</param>
		protected virtual void RaisePropertyChanged(CheckBoxProperty property)
		{
			if(propertyChanged != null)
			{
				propertyChanged(this, property);
			}
			// Every change repaints, even when no handler is attached.
			Invalidate();
		}

		/// <summary>
		/// Gets or sets the painter used for selected items of the <b>CheckedListBoxEx</b>.
		/// </summary>
		public GradientBorderPainter Renderer
		{
			get { return skin; }
			set
			{
				if(skin != value)
				{
					skin = value;
					RaisePropertyChanged(CheckBoxProperty.Renderer);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether check boxes are drawn with visual styles.
		/// </summary>
		public bool UseVisualStyle
		{
			get { return showFocusRect; }
			set
			{
				if(showFocusRect != value)
				{
					showFocusRect = value;
					RaisePropertyChanged(CheckBoxProperty.UseVisualStyle);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether this control follows the system colors.
		/// </summary>
		public bool AutoColors
		{
			get { return systemColors; }
			set
			{
				if(systemColors != value)
				{
					systemColors = value;
					RaisePropertyChanged(CheckBoxProperty.AutoColors);
				}
			}
		}

		/// <summary>
		/// Gets or sets the image strip used to draw the check marks of the <b>CheckedListBoxEx</b>.
		/// </summary>
		public ImageStrip ImageSource
		{
			get { return checkedListBoxMarker; }
			set
			{
				// There is no equality check here, so assigning the same strip still raises the
				// event and repaints.
				checkedListBoxMarker = value;
				RaisePropertyChanged(CheckBoxProperty.ImageSource);
			}
		}

		/// <summary>
		/// Gets or sets the color of the item highlighting section.
		/// </summary>
		public Color SelectionBackColor
		{
			get { return itemHighlightingColor; }
			set
			{
				if(itemHighlightingColor != value)
				{
					itemHighlightingColor = value;
					RaisePropertyChanged(CheckBoxProperty.SelectionBackColor);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <b>SelectionBackColor</b> property should be persisted.
		/// </summary>
		/// <returns>true if the property value has been changed from its default; otherwise false.</returns>
		private bool ShouldSerializeSelectionBackColor()
		{
			// The default is the current system colour, so an unchanged value follows the theme
			// and is not written out.
			return SelectionBackColor != ColorUtility.HighlightColor;
		}

		/// <summary>
		/// Resets the SelectionBackColor property to its default value.
		/// </summary>
		private void ResetSelectionBackColor()
		{
			this.SelectionBackColor = ColorUtility.HighlightColor;
		}

		/// <summary>
		/// Gets or sets the color of the highlighted item border.
		/// </summary>
		public Color FocusBorderColor
		{
			get { return itemHighlightingBorderColor; }
			set
			{
				if(itemHighlightingBorderColor != value)
				{
					itemHighlightingBorderColor = value;
					RaisePropertyChanged(CheckBoxProperty.FocusBorderColor);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <b>FocusBorderColor</b> property should be persisted.
		/// </summary>
		/// <returns>true if the property value has been changed from its default; otherwise false.</returns>
		private bool ShouldSerializeFocusBorderColor()
		{
			return FocusBorderColor != ColorUtility.WindowColor;
		}

		/// <summary>
		/// Resets the FocusBorderColor property to its default value.
		/// </summary>
		private void ResetFocusBorderColor()
		{
			this.FocusBorderColor = ColorUtility.WindowColor;
		}

		/// <summary>
		/// Loads the shared check box images.
		/// </summary>
		protected static void LoadCheckImages()
		{
			// The guard makes repeated calls do nothing after the first load.
			if(checkboxIcons == null)
			{
				checkboxIcons = new ImageList();
				checkboxIcons.ImageSize = new Size(iconWidth, iconHeight);
				Assembly asm = Assembly.GetExecutingAssembly();
				ResourceManager rm = new ResourceManager("SharpLibrary.Resources.SortedListView", asm);
				Bitmap bm = (Bitmap)rm.GetObject("CheckBox");
				// Pixels of this colour become transparent before the strip is split.
				bm.MakeTransparent(Color.FromArgb(0, 128, 128));
				// AddStrip cuts the bitmap into 16x16 frames. Frame 0 is unchecked, 1 checked, 2
				// indeterminate, and 3 is used for disabled items.
				checkboxIcons.Images.AddStrip(bm);
			}
		}

		/// <summary>
		/// Draws an item.
		/// </summary>
		/// <param name="e">The DrawItemEventArgs to use.</param>
		protected void PaintItem(DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle bounds = e.Bounds;
			bool isSelected = ((e.State & DrawItemState.Selected) > 0) ? true : false;

			// An index of -1 arrives when there is no item to draw, for example in an empty list,
			// so nothing is painted.
			if(e.Index == -1)
			{
				return;
			}

			//Selected and Enabled
			if(isSelected && Enabled)
			{
				//Draw Highlightning Rectangle.
				Color itemHighlightingColor = this.itemHighlightingColor;
				// ContainsFocus is also true when a child has focus. Otherwise the inactive
				// selection colour is used.
				if(!ContainsFocus) //Out of focus
				{
					itemHighlightingColor = ColorUtility.InactiveSelectionColor;
				}

				//----------------------Active-----------------------
				if(skin != null)
				{
				  //When a renderer is set.

					//Erase back ground item.
					using(Brush b = new SolidBrush(BackColor))
						g.FillRectangle(b, bounds.Left, bounds.Top, bounds.Width, bounds.Height);

					// The renderer draws the active look only when the control is enabled and has
					// focus itself.
					bool isActive = this.Enabled;

					if(Focused == false)
					{
						isActive = false;
					}

					skin.Paint(g, bounds, isActive);
				}
				else
				{
					//When no renderer is set.
					//Highlighting
					using(Brush b = new SolidBrush(itemHighlightingColor))
					{
						g.FillRectangle(b, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					}

					//When selection is active draw a border.
					if(ContainsFocus)
					{
						Color penColor = this.itemHighlightingBorderColor;
						using(Pen p = new Pen(penColor))
						{
							// DrawRectangle covers width + 1 pixels, so subtracting 1 keeps the
							// right and bottom edges inside the item.
							g.DrawRectangle(p, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
						}
					}
				}
			}
			else if(Enabled == false && isSelected != false && skin != null) //Renderer is set.
			{
				//Erase back ground item.
				using(Brush b = new SolidBrush(BackColor))
					g.FillRectangle(b, bounds.Left, bounds.Top, bounds.Width, bounds.Height);

				skin.Paint(g, bounds, false); //Disabled

			}
			else //Un-Selected
			{
				//Erase back ground item.
				Color backColor = this.BackColor;
				// This branch is reached for a selected item only when the control is disabled and
				// no renderer is set.
				if(isSelected)
				{
					backColor = ColorUtility.InactiveSelectionColor;
				}

				using(Brush b = new SolidBrush(backColor))
					g.FillRectangle(b, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			}

			//Item drawing.
			if(Items.Count > 0)
			{
				string itemText = GetItemText(e.Index);

				if(itemText != null)
				{
					//Checkstate.
					int checkIndex = GetCheckIndex(e.Index);
					// Centres a 15-pixel box vertically. For a 20-pixel row: top + (20 - 15) / 2 =
					// top + 2.
					int checkTop = bounds.Top + (bounds.Height - (iconHeight - 1)) / 2;

					if(!ThreeDCheckBoxes)
					{
						if(showFocusRect && GdiNative.ThemesEnabled())
						{
							DrawCheckBoxUsingThemes(g, bounds, checkIndex, checkTop);
						}
						else
						{
							DrawCheckBox(g, bounds, checkIndex, checkTop);
						}
					}
					else
					{
						ButtonState buttonState = GetCheckButtonState(e.Index);
						ControlPaint.DrawCheckBox(g, bounds.Left + 2, checkTop, iconWidth - 1, iconHeight - 1, buttonState);
					}

					//Text.
					Size textSize = GdiTextHelper.MeasureText(g, itemText, this.Font);
					int textLeftMargin = 2;
					// Centres the measured text height in the row the same way.
					int textTop = bounds.Top + (bounds.Height - textSize.Height) / 2;

					if(Enabled)
					{
						Color color = this.ForeColor;
						using(Brush b = new SolidBrush(color))
							g.DrawString(itemText, this.Font, b, new Point(bounds.Left + iconWidth + textLeftMargin, textTop));
					}
					else
					{
						g.DrawString(itemText, this.Font, SystemBrushes.ControlDark, new Point(bounds.Left + iconWidth + textLeftMargin, textTop));
					}

				}
			}
		}
		private void DrawCheckBoxUsingThemes(Graphics g, Rectangle bounds, int checkIndex, int checkTop)
		{
			if(hTheme == IntPtr.Zero)
			{
				// The handle is cached, so the theme is opened only once until it is reset.
				hTheme = SettingsHelper.OpenTheme(Handle, "BUTTON");
			}

			// If no theme is available, no check box is drawn.
			if(hTheme == IntPtr.Zero)
			{
				return;
			}

			//Draw a check box.
			Rectangle r = new Rectangle(bounds.Left + 2, checkTop, iconWidth, iconHeight);

			// The theme state starts at 0, or 3 when disabled, then adds 4 for checked or 8 for
			// indeterminate. For example, a disabled checked item gives 3 + 4 = 7.
			int state = 0;
			if(!this.Enabled)
			{
				state += 3;
			}

			if(checkIndex == 0)
			{
				SettingsHelper.DrawThemeBackground(hTheme, ButtonThemeParts.CheckBox, g, r, (ArrowState)state);
			}
			else if(checkIndex == 1)
			{
				SettingsHelper.DrawThemeBackground(hTheme, ButtonThemeParts.CheckBox, g, r, (ArrowState)(state + 4));
			}
			else if(checkIndex == 2)
			{
				SettingsHelper.DrawThemeBackground(hTheme, ButtonThemeParts.CheckBox, g, r, (ArrowState)(state + 8));
			}
		}

		private void DrawCheckBox(Graphics g, Rectangle bounds, int checkIndex, int checkTop)
		{
			if(checkedListBoxMarker == null)
			{
				if(checkboxIcons.Images.Count >= checkIndex)
				{
					//Icon.
					if(!Enabled && checkboxIcons.Images.Count >= 4)
					{
						g.DrawImage(checkboxIcons.Images[3], bounds.Left + 2, checkTop);
					}
					else
					{
						g.DrawImage(checkboxIcons.Images[checkIndex], bounds.Left + 2, checkTop);
					}
				}
			}
			else
			{
				if(checkedListBoxMarker.Count > checkIndex)
				{
					//Icon.
					int y = bounds.Top + (bounds.Height - checkedListBoxMarker.Size.Height) / 2;
					// The disabled frame is used only when the strip has exactly four frames.
					if(!Enabled && checkedListBoxMarker.Count == 4)
					{
						checkedListBoxMarker.DrawFrameAt(g, bounds.Left + 2, y, 3);
					}
					else
					{
						checkedListBoxMarker.DrawFrameAt(g, bounds.Left + 2, y, checkIndex);
					}
				}
			}
		}

		private int GetCheckIndex(int itemIndex)
		{
			CheckState checkState = GetItemCheckState(itemIndex);
			if(checkState == CheckState.Unchecked)
				return 0;
			if(checkState == CheckState.Checked)
				return 1;
			// Any state that is neither unchecked nor checked is Indeterminate.
			return 2;
		}

		private ButtonState GetCheckButtonState(int itemIndex)
		{
			CheckState checkState = GetItemCheckState(itemIndex);
			if(checkState == CheckState.Unchecked)
				return ButtonState.Normal;
			if(checkState == CheckState.Checked)
				return ButtonState.Checked;
			// Indeterminate items are drawn as an inactive box.
			return ButtonState.Inactive;
		}

		private string GetItemText(int index)
		{
			string itemText = string.Empty;

			// Without a DataSource, the text is the item's ToString().
			if(this.DataSource == null)
			{
				itemText = Items[index].ToString();
			}
			else
			{
				System.Collections.IList listData = null;

				//Test dataSource if is a list.
				if(this.DataSource is System.Collections.IList)
				{
					listData = (System.Collections.IList)this.DataSource;

					object data = listData[index];
					Type t = data.GetType();
					// DisplayMember is looked up as a single property. If it is absent, ToString()
					// is used. The value is converted to its text, and null stays null.
					PropertyInfo pi = t.GetProperty(this.DisplayMember);
					if(pi != null)
						itemText = ValueToText(pi.GetValue(data, null));
					else
						itemText = data.ToString();
				}
				else if(this.DataSource is System.ComponentModel.IListSource) //Test dataSource if is a IListSource.
				{
					string bindingPath = string.Empty;
					string propName = string.Empty;
					string displayMember = this.DisplayMember;

					// "A.B.C" gives bindingPath "A.B" and propName "C". A single name leaves
					// bindingPath empty.
					string[] propList = displayMember.Split('.');

					if(propList.Length < 1)
					{
						throw new ArgumentException("The supplied DataSource is a list that requires a corresponding DisplayMember.");
					}
					//Set bindingPath and propName
					if(propList.Length > 1)
					{
						bindingPath = propList[0];
						for(int i = 1; i < propList.Length - 1; i++)
							bindingPath += "." + propList[i];
					}
					propName = propList[propList.Length - 1];

					// An empty DisplayMember yields empty text.
					if(propName == string.Empty)
					{
						return string.Empty;
					}

					// The currency manager for the binding path supplies both the property
					// descriptors and the list indexed by item.
					CurrencyManager cm = (CurrencyManager)this.BindingContext[DataSource, bindingPath];
					PropertyDescriptorCollection col = cm.GetItemProperties();

					PropertyDescriptor prop = col.Find(propName, false);
					if(prop == null)
						throw new ArgumentException("DataMember could be found in the DataSource.");

					itemText = ValueToText(prop.GetValue(cm.List[index]));
				}
			}

			return itemText;
		}

		private static string ValueToText(object value)
		{
			return value == null ? null : value.ToString();
		}

		/// <summary>
		/// Executed when the <b>WM_PAINT</b> message has been sent.
		/// </summary>
		/// <param name="m">The Windows Message to process.</param>
		private void WmPaint(ref Message m)
		{
			//Begin painting.
			NativePaintStruct ic = new NativePaintStruct();
			// BeginPaint validates the update region and must be paired with EndPaint even when
			// nothing is drawn.
			GdiNative.BeginPaint(Handle, ref ic);

			// Nothing is drawn for an empty update region or a zero-size control.
			if(ic.bounds.Width != 0 && ic.bounds.Height != 0 && this.Width > 0 && this.Height > 0)
			{
				using(Graphics g = Graphics.FromHdc(ic.hdc))
				{
					BitmapCache gbm = new BitmapCache();

					//Set up a temp buffer.
					Graphics bg = gbm.GetGraphics(this.Width, this.Height, g);

					//Set up DC
					IntPtr bufferPtr = bg.GetHdc();
					// The list box paints into the DC passed in WParam, so the base call below
					// renders into the off-screen buffer.
					m.WParam = bufferPtr;

					//Paint to buffer.
					base.WndProc(ref m);
					// The HDC is released before the buffer is copied, because GDI+ cannot draw
					// with a Graphics whose HDC is held.
					bg.ReleaseHdc(bufferPtr); //Release buffer DC and rendering completed.
					// The whole control goes to the screen in one copy, which avoids flicker.
					gbm.DrawTo(g, 0, 0); //Paint imaging to screen.
					gbm.Release();
				}
			}

			//End painting.
			GdiNative.EndPaint(Handle, ref ic);
		}
	}
}
