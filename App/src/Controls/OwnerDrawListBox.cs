using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using Imaging;

namespace App.Controls
{	
	/// <summary>
	/// Owner drawn list box that can show an image beside each item.
	/// </summary>
	public class OwnerDrawListBox : System.Windows.Forms.ListBox
	{
		#region FIELDS
        //Pick up the events raised by the class so we can enable refresh of appropriate Form properties when the ListBox property changes
		public event ItemDrawHandler Changed;

        /// <summary>
        /// Item height is the taller of the font or the image height, plus top and bottom padding,
        /// plus one if that height is odd.
        /// </summary>
        private int intItemPaddingTop = 1;
        private int intItemPaddingLeft = 2;
        private int intItemPaddingBottom = 1;
        private int intIconPaddingLeft = 2;
        private int intIconPaddingRight = 2;
        private GradientBorderPainter objRenderer = null;
        private ImageStrip objImageList = null;
        internal Hashtable itemImageIndexes = null;
        private bool m_UseDefaultBackground = true;
        private Color m_ItemSelectedColor = ColorUtility.GetListSelectedColor();
        private Color m_ItemSelectedBorderColor = ColorUtility.GetSelectedBorderColor();
        private Color m_ForeColorSelected = SystemColors.ControlText;
		#endregion
        
        #region CONSTRUCTOR
        /// <summary>
        /// The constructor reads Handle through RecalculateItemHeight, so the window handle is
        /// created on construction.
        /// </summary>
        public OwnerDrawListBox() : base()
		{
            // Goes through the overridden DrawMode setter, which accepts only OwnerDrawFixed.
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.Font = SystemInformation.MenuFont;
            itemImageIndexes = new Hashtable();
            RecalculateItemHeight();
		}
        #endregion

        #region WINDOWS MESSAGE PUMP
        protected override void  OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);

            // Colours are refreshed from the system only while UseSystemColors is on; custom
            // colours survive a theme change.
            if (m_UseDefaultBackground == true)
            {
                m_ItemSelectedColor = ColorUtility.GetListSelectedColor();
                m_ItemSelectedBorderColor = ColorUtility.GetSelectedBorderColor();
                m_ForeColorSelected = SystemColors.ControlText;
            }
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Item height is recomputed on each show so font or image strip changes made while
            // hidden take effect.
            if (this.Visible)
            {
                //Recalculate the height of an item each time the control becomes visible
                RecalculateItemHeight();
            }
        }
        #endregion

        #region DRAWING
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            DrawItemContent(e);
        }
        #endregion

        #region BASE EVENT RAISE OVERLOADS
        /// <summary>
        /// Subscribers are notified first, then the control is repainted so the change is visible.
        /// </summary>
        protected virtual void RaiseChanged(ListBoxChange property)
        {
            if (Changed != null)
                Changed(this, property);

            this.Invalidate();
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// ImageIndent is the x of the icon; negative values are ignored and the old value kept.
        /// </summary>
        public int ImageIndent
        {
            get {return intIconPaddingLeft;}
            set
            {
                if (intIconPaddingLeft != value)
                {
                    if (value >= 0)
                    {
                        intIconPaddingLeft = value;
                        RaiseChanged(ListBoxChange.ImageIndent);
                    }
                }
            }
        }

        /// <summary>
        /// TextIndent is the gap between the icon and the text; negative values are ignored.
        /// </summary>
        public int TextIndent
        {
            get {return intIconPaddingRight;}
            set
            {
                if (intIconPaddingRight != value)
                {
                    if (value >= 0)
                    {
                        intIconPaddingRight = value;
                        RaiseChanged(ListBoxChange.TextIndent);
                    }
                }
            }
        }

        /// <summary>
        /// Changing the image strip does not recalculate item height here; that happens on the next
        /// show or font change.
        /// </summary>
        public ImageStrip ImageList
        {
            get {return this.objImageList;}
            set
            {
                if (objImageList != value)
                {
                    objImageList = value;
                    RaiseChanged(ListBoxChange.ImageList);
                }
            }
        }

        public GradientBorderPainter ItemPainterProperty
        {
            get {return this.objRenderer;}
            set
            {
                if (objRenderer != value)
                {
                    objRenderer = value;
                    RaiseChanged(ListBoxChange.ItemPainter);
                }
            }
        }

        public bool UseSystemColors
        {
            get {return m_UseDefaultBackground;}
            set
            {
                if (m_UseDefaultBackground != value)
                {
                    m_UseDefaultBackground = value;
                    RaiseChanged(ListBoxChange.UseSystemColors);
                }
            }
        }

        /// <summary>
        /// Any mode other than OwnerDrawFixed is silently dropped, so the item height stays
        /// uniform.
        /// </summary>
        public override DrawMode DrawMode
        {
            set
            {
                //Set to draw only in fixed sized mode
                if (value == DrawMode.OwnerDrawFixed)
                    base.DrawMode = value;
            }
        }

        /// <summary>
        /// Setting the font always recomputes item height so text and icons fit the row.
        /// </summary>
        public override Font Font
        {
            get {return base.Font;}
            set
            {
                //Base the height of an item on an estimated font size so that images fit properly
                base.Font = value;
                RecalculateItemHeight();
            }
        }

        /// <summary>
        /// ImageTextGap is the text x when no icon is drawn; once an icon is drawn the text starts
        /// after ImageIndent, the image width and TextIndent.
        /// </summary>
        public int ImageTextGap
        {
            get {return intItemPaddingLeft;}
            set
            {
                if (intItemPaddingLeft != value)
                {
                    intItemPaddingLeft = value;
                    RaiseChanged(ListBoxChange.ImageTextGap);
                }
            }
        }

        public int TopPadding
        {
            get {return intItemPaddingTop;}
            set
            {
                if (intItemPaddingTop != value)
                {
                    intItemPaddingTop = value;
                    RaiseChanged(ListBoxChange.TopPadding);
                }
            }
        }

        public int BottomPadding
        {
            get {return intItemPaddingBottom;}
            set
            {
                if (intItemPaddingBottom != value)
                {
                    intItemPaddingBottom = value;
                    RaiseChanged(ListBoxChange.BottomPadding);
                }
            }
        }

        public Color HighlightColor
        {
            get {return m_ItemSelectedColor;}
            set
            {
                if (m_ItemSelectedColor != value)
                {
                    m_ItemSelectedColor = value;
                    RaiseChanged(ListBoxChange.HighlightColor);
                }
            }
        }

        /// <summary>
        /// The designer persists HighlightColor only when it differs from the current system
        /// default.
        /// </summary>
        private bool ShouldSerializeHighlightColor()
        { 
            return m_ItemSelectedColor != ColorUtility.GetListSelectedColor();
        }

        private void ResetHighlightColor()
        {
            m_ItemSelectedColor = ColorUtility.GetListSelectedColor();
        }

        public Color SelectedForeColor
        {
            get {return m_ForeColorSelected;}
            set
            {
                if (m_ForeColorSelected != value)
                {
                    m_ForeColorSelected = value;
                    RaiseChanged(ListBoxChange.SelectedForeColor);
                }
            }
        }

        private bool ShouldSerializeSelectedForeColor()
        { 
            return m_ForeColorSelected != SystemColors.ControlText;
        }

        private void ResetSelectedForeColor()
        {
            m_ForeColorSelected = SystemColors.ControlText;
        }

        public Color FocusBorderColor
        {
            get {return m_ItemSelectedBorderColor;}
            set
            {
                if (m_ItemSelectedBorderColor != value)
                {
                    m_ItemSelectedBorderColor = value;
                    RaiseChanged(ListBoxChange.FocusBorderColor);
                }
            }
        }

        private bool ShouldSerializeFocusBorderColor()
        { 
            return m_ItemSelectedBorderColor != ColorUtility.GetSelectedBorderColor();
        }

        private void ResetFocusBorderColor()
        {
            m_ItemSelectedBorderColor = ColorUtility.GetSelectedBorderColor();
        }
        #endregion

        #region UTILITY FUNCTIONS
        /// <summary>
        /// This method associates an Icon Index to a control item.  
        /// </summary>
        /// <param name="iconIndex">Index number of the requested icon from the associated image strip.
        /// If the supplied item is null, then an Exception will be thrown.
        /// Removes the item from the hashTable if -1 is supplied for the icon index.
        /// </param>
        /// <param name="item">The control item being assigned a particular icon index value.</param>
        public void SetItemImageIndex(int iconIndex, object item)
        {
            // Null is rejected because it cannot be a Hashtable key.
            if (item == null) 
                throw new Exception("Invalid parameter");
            // -1 clears the mapping; the item then draws with icon 0.
            if (iconIndex == -1)
            {
                itemImageIndexes.Remove(item);
                return;
            }
            // Remove before Add, because Hashtable.Add throws on an existing key; this makes the
            // call replace the old index.
            itemImageIndexes.Remove(item);
            itemImageIndexes.Add(item, iconIndex);
        }

        /// <summary>
        /// This function will draw a ListBox Item based on ListBox property settings
        /// and based on whether the ListBox is a standard bound list or one populated
        /// by a datasource.
        /// </summary>
        /// <param name="e"></param>
        protected void DrawItemContent(System.Windows.Forms.DrawItemEventArgs e)
        {  
            // Get the Graphics object.
            Graphics objGraph = e.Graphics;
  
            // Fill the item's rectangle.
            Rectangle rcBounds = e.Bounds;
            // Selected is a flag within State, so it is tested by masking rather than by equality.
            bool blnSelected = ((e.State & DrawItemState.Selected) > 0);

            // Index is -1 when the list is empty; nothing is drawn then, not even the background.
            if (e.Index != -1)
            {
                //Fill Background to current background color
                if (blnSelected && this.Enabled == true)
                {
                    Color backFillColor = this.HighlightColor;
                    // Without focus, the selection uses the inactive colour instead of
                    // HighlightColor.
                    if (this.ContainsFocus == false)
                        backFillColor = ColorUtility.GetInactiveSelectionColor();

                    if (this.objRenderer != null)
                    {
                        // A renderer replaces both the fill and the focus border.
                        this.objRenderer.Paint(objGraph, rcBounds, this.Focused);
                    }
                    else
                    {
                        using (Brush objBrushFill = new SolidBrush(backFillColor))
                        {
                            objGraph.FillRectangle(objBrushFill, rcBounds.Left, rcBounds.Top,
                                rcBounds.Width, rcBounds.Height);
                        }
                        // Highlight border when control has the focus
                        if (this.ContainsFocus == true)
                        {
                            Color objBackOuterColor = this.FocusBorderColor;
                            using (Pen objPen = new Pen(objBackOuterColor))
                            {
                                // Width and height are reduced by one so the right and bottom
                                // edges of the pen stay inside the bounds.
                                objGraph.DrawRectangle(objPen, rcBounds.Left, rcBounds.Top,
                                    rcBounds.Width-1, rcBounds.Height-1);
                            }
                        }
                    }
                }
                else if (this.Enabled == false && blnSelected == true && this.objRenderer != null)
                {
                    this.objRenderer.Paint(objGraph, rcBounds, false);
                }
                else
                {
                    // Unselected items, and disabled selected items with no renderer, fall through
                    // to here; the latter are filled with the inactive selection colour.
                    Color backFillColor = BackColor;
                    if (blnSelected)
                        backFillColor = ColorUtility.GetInactiveSelectionColor();

                    using (Brush objBrushFill = new SolidBrush(backFillColor))
                    {
                        objGraph.FillRectangle(objBrushFill, rcBounds.Left, rcBounds.Top,
                            rcBounds.Width, rcBounds.Height);
                    }
                }

                if (Items.Count > 0 || this.DataSource != null)
                {
                    // Get the text of the item.
                    string strItemText = GetItemText(e.Index);
                    if (strItemText != null)
                    {
                        // Display clipped item text.
                        int intItemTextX = rcBounds.Left + intItemPaddingLeft;

                        // Display Icon
                        if (objImageList != null && objImageList.Count > 0)
                        {
                            int intItemImageIndex = 0;
                            try
                            {
                                // The lookup is keyed on Items, not the DataSource row. A missing
                                // key unboxes null and throws; the catch keeps index 0.
                                intItemImageIndex = (int)itemImageIndexes[Items[e.Index]];
                            }
                            catch (Exception)
                            {}

                            intItemTextX = intIconPaddingLeft;
                            // Centres the icon vertically. Example: height 20 and image 16 give
                            // top + 2.
                            int intItemImageY = (rcBounds.Top + (rcBounds.Height-objImageList.ImageSize.Height)/2);

                            if (this.Enabled == true)
                            {
                                objImageList.DrawFrameAt(objGraph, intItemTextX, intItemImageY, intItemImageIndex);
                            }
                            else
                            {
                                // When disabled, the icon is drawn faded at 0.4 opacity.
                                BitmapUtility.DrawTransparent(objGraph, (Image)objImageList.GetFrame(intItemImageIndex), intItemTextX, intItemImageY, 0.4);
                            }
                            // Text starts after the icon. Example: indent 2, width 16, gap 2 gives
                            // x = 20.
                            intItemTextX += objImageList.ImageSize.Width + intIconPaddingRight;
                        }

                        // Determine text color.
                        Color itemTextColor = ForeColor;
                        if(blnSelected)
                            itemTextColor = SelectedForeColor;
                        // Disabled wins over selected when choosing the text colour.
                        if(!Enabled)
                            itemTextColor = SystemColors.ControlDark;

                        Size objTextSize = GdiTextHelper.MeasureText(objGraph, strItemText, this.Font);

                        // Centres the text vertically using the measured height of this item's own
                        // string.
                        int intItemTextY = rcBounds.Top +
                            (rcBounds.Height - objTextSize.Height)/2;

                        // Draw the item text.
                        using (Brush brush = new SolidBrush(itemTextColor))
                        {
                            if (this.Enabled == true)
                            {
                                objGraph.DrawString(strItemText, Font, brush,
                                    new Point(intItemTextX, intItemTextY));
                            }
                            else
                            {
                                objGraph.DrawString(strItemText, Font, brush,
                                    new Point(intItemTextX, intItemTextY));
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// This function will adjust the height of an individual item depending on whether or not an image strip
        /// is assigned to the control and what the current size of the font being used in the ListBox is.
        /// </summary>
        private void RecalculateItemHeight()
        {
            //This is just a test string which will be used to determine the width and height of the font used in the ListBox
            string strSampleText = "Sample Text";

            // Reading Handle forces handle creation. The Graphics created here is not disposed.
            Graphics objGraph = System.Drawing.Graphics.FromHwnd(this.Handle);

            //Use the width of the drawing rectangle for the ListBox control
            Size objSIze = GdiTextHelper.MeasureText(objGraph, strSampleText, Font);

            //Figure out a standard zero value (just to be sure things are covered)
            int intOffSet = 0;
            int intImageHeight = objSIze.Height;
            
            //Just grab the height of the Font object being used in this instance
            if (objImageList != null && objImageList.Count > 0)
                intImageHeight = Math.Max(intImageHeight, objImageList.ImageSize.Height);

            // An odd height gets one extra pixel so the image height is even. Example: 15 plus top
            // 1 and bottom 1 gives 18.
            if (intImageHeight%2 != 0)
                intOffSet++;

            //Now, with an effective measure of the current font size, adjust the item height so that it is at least as high as it needs to be
            this.ItemHeight = (intImageHeight + (intItemPaddingTop + intItemPaddingBottom) + intOffSet);

            // In the designer the new height is also pushed through PropertyBinder so it is stored
            // with the form.
            if (this.DesignMode)
                PropertyBinder.SetPropertyValue(this, "ItemHeight", ItemHeight);
        }

        /// <summary>
        /// Without a DataSource the item is used as is. An IList row is read by reflection on
        /// DisplayMember. An IListSource row goes through the binding context's CurrencyManager.
        /// </summary>
        protected string GetItemText(int index)
        {
			string text = String.Empty;
            if(this.DataSource == null)
                text = Items[index].ToString();
            
            else // we must extract the text from the DataSource
            {
                IList list = null;
                    
                if(this.DataSource is IList) //IList implementation first
                {
                    list = (IList) this.DataSource;
                    
                    object o = list[index];

                    Type type = o.GetType();

                    PropertyInfo prop = type.GetProperty(DisplayMember);

                    // The property value is converted to string, so a non-string DisplayMember is
                    // shown as text.
                    text = (prop == null)?
                        o.ToString(): Convert.ToString(prop.GetValue(o, null));
                }
                else if(this.DataSource is IListSource)//IListSource implementation
                {
					string memberName = String.Empty;
					string propertyName = String.Empty;
					string boundProperty = this.DisplayMember;
					
					// A dotted DisplayMember such as "Orders.Name" splits into a data member
					// "Orders" and a property "Name".
					string[] memberNames = 
						boundProperty.Split(new Char[1]{'.'});
					
					// Split always returns at least one element, so this check never fires.
					if (memberNames.Length < 1)
                        throw new ArgumentException(
                            "The supplied DataSource is a list that requires a corresponding DisplayMember.");

					if (memberNames.Length > 1)
					{
						memberName = memberNames[0];
						for(int i = 1; i < memberNames.Length-1; i++)
							memberName += '.' + memberNames[i];
					}

					propertyName = memberNames[memberNames.Length - 1];
					
					// An empty DisplayMember, or one ending in a dot, yields empty text instead of
					// an error.
					if (propertyName == String.Empty)
						return String.Empty;

					CurrencyManager listManager = (CurrencyManager)
						BindingContext[this.DataSource, memberName];

					PropertyDescriptorCollection itemProperties =
						listManager.GetItemProperties();
			
					// Get the property descriptor based on the
					// specified DataMember.
					PropertyDescriptor propDesc =
						itemProperties.Find(propertyName, false); 

					if (propDesc == null)
					{
						throw new ArgumentException(
							"DataMember could be found in the DataSource.");
					}

					// Get the value from the specified column.
					text = Convert.ToString(propDesc.GetValue(listManager.List[index]));
                    
                }

            }
            return text;
        }

        /// <summary>
        /// Lets other classes hand a message straight to the base ListBox, skipping any override in
        /// this class.
        /// </summary>
        internal void ForwardWndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        #endregion
      }
}
