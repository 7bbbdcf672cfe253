/*
 * Lists the TrueType and OpenType font families that GDI reports as an owner-drawn drop-down list,
 * with each row showing a type icon and the family name. The list is filled once, on the first of
 * handle creation, a WM_SHOWWINDOW show message or the control becoming visible; RaiseValueChanged
 * then runs the GDI font enumeration. EnumFontFamilyCallbackFunc collects one FontEntry per family
 * name in TrueTypeCollection, and PopulateFontFamily sorts those entries by name and adds them as
 * items. OnMeasureItem and DrawMemberItem use the same font choice: when ShowPreview is on, a
 * 10-point font of the listed family, otherwise the control's own font.
 */
namespace App.Controls
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using Imaging;

	/// <summary>
	/// Control that lists installed TrueType and OpenType fonts.
	/// </summary>
	[ToolboxItem(true)]
	public class FontComboBox : FlatComboBox
	{
		#region Public Features [2]
		/// <summary>
		/// Returns the Items property as a ComboBox.ObjectCollection object.
		/// </summary>
		public new ComboBox.ObjectCollection Items
		{
			get { return base.Items; }
		}
		#region  Basic [2]
		/// <summary>
		/// Gets or sets the drop down style for the combo box.
		/// </summary>
		public ComboBoxStyle ComboStyle
		{
			get { return base.DropDownStyle; }
			set
            {
                // Any style other than DropDownList is ignored, so the setter can only keep or
                // restore the drop-down-list style.
                if (value == ComboBoxStyle.DropDownList)
                    base.DropDownStyle = value;
            }
		}

		/// <summary>
		/// Gets or sets whether to use the font family name for the corresponding item
		/// when the item should be listed.
		/// </summary>
		[Category("Misc"), DefaultValue(true), Description("Gets or sets whether to use the font family name for the corresponding item when the item should be listed.")]
		public bool ShowPreview
		{
			get { return useFontNameToListItem; }
			// Recreating the handle rebuilds the native list, so items are measured and drawn
			// again with the new font choice.
			set { useFontNameToListItem = value; base.RecreateHandle(); }
		}
		#endregion		//Basic

		#region  Exclusion [1]

		public override int SelectedIndex
		{
			get
			{
				return base.SelectedIndex;
			}
			set
			{
				// An index at or beyond the current item count is remembered instead of applied,
				// so an index set before the fonts are loaded survives. For example, 5 set on an
				// empty list is stored and applied after population if at least six fonts are
				// listed.
				if (value < this.Items.Count)
					base.SelectedIndex = value;
				else
					specifiedSelectedIndex = value;
			}
		}
		
		#endregion  //Exclusion 
		
		#endregion // Public Features

		#region Private Features
		internal void RaiseValueChanged()
		{
			// Population only happens while the list is empty, so a second call adds nothing.
			if (this.Items.Count == 0)
			{
				PopulateFontFamily();

				if (specifiedSelectedIndex != -1)
				{
					if ( specifiedSelectedIndex < this.Items.Count )
						this.SelectedIndex = specifiedSelectedIndex;
				}

				// Falls back to the first font when no remembered index was applied.
				if (this.SelectedIndex == -1) 
					this.SelectedIndex = 0;
			}

		}

		private void DrawMemberItem(Graphics g, Rectangle bounds, int index, bool editSel, bool disable)
		{
			if (index == -1)
				return;
			FontEntry fontType = (FontEntry)this.Items[index];
				
			string fontName = fontType.FontFamily;
			// The control's font is the default. A 10-point font of the listed family replaces it
			// only for list rows in preview mode, not for the edit area.
			Font fontData = this.Font;

			bool switchFont = false;
			if (useFontNameToListItem && !editSel)
			{
				fontData = new Font(fontName, 10, GraphicsUnit.Point);
				switchFont = true;
			}
			int iconWidth = TrueTypeTag.Width;
			int iconHeight = TrueTypeTag.Height;
			int xPos = bounds.Left + itemHeadPadding;
            // Centres the icon vertically: a 20-pixel row with a 16-pixel icon gives a top offset
            // of 2.
            int yPos = bounds.Top + ((bounds.Height - iconHeight) / 2);
			
			if (fontType.FontType == FontKind.TrueType)
			{
                if (disable)
			        BitmapUtility.DrawDisabledBitmap(g, Color.Black, Color.FromArgb(128, 128, 128), xPos, yPos, TrueTypeTag);
                else
				    g.DrawImage(TrueTypeTag, xPos, yPos);
			}
			else if (fontType.FontType == FontKind.OpenType)
			{
                if (disable)
                    BitmapUtility.DrawDisabledBitmap(g, OpenTypeTag, xPos, yPos, iconWidth, iconHeight);
                else
				    g.DrawImage(OpenTypeTag, xPos, yPos);
			}
			
            // Symbol-encoded families take the combined layout below when previewing.
            bool isFontTypeCombinedNameWay = fontType.Symbol;

			Size stringSize = GdiTextHelper.MeasureText(g, fontName, fontData);
			xPos += iconWidth + itemNameToNameInterval;
			// Math.Abs keeps the offset non-negative, so text 4 pixels taller than the row is
			// placed 2 pixels below the top rather than above it.
			yPos = bounds.Top + Math.Abs(bounds.Height - stringSize.Height) / 2;
			
			Color textColor = this.ForeColor;
			if (disable)
				textColor = this.OuterBorderColor;

			using (Brush textBrush = new SolidBrush(textColor))
			{
				// For symbol families in a preview row, the name is drawn in the control's font
				// and the fixed sample string follows in the listed family's font, spaced by twice
				// the name interval.
				if ((isFontTypeCombinedNameWay) && ( useFontNameToListItem ) && !editSel)
				{
					Size leafnameSize = GdiTextHelper.MeasureText(g, fontName, this.Font);
					yPos = bounds.Top + Math.Abs(bounds.Height - leafnameSize.Height) / 2;
					g.DrawString(fontName, this.Font, SystemBrushes.ControlText, new Point(xPos, yPos));
					xPos += leafnameSize.Width;
			
					yPos = bounds.Top + Math.Abs(bounds.Height - stringSize.Height) / 2;
					xPos += itemNameToNameInterval*2;
					g.DrawString(combineString, fontData, textBrush, new Point(xPos, yPos));
				}
				else
					g.DrawString(fontName, fontData, textBrush, new Point(xPos, yPos));
				
			}

			// Only a font created here is disposed; the control's own Font is never disposed.
			if (switchFont)
				fontData.Dispose();
		}

		private void PopulateFontFamily()
		{
			IntPtr screenHwnd = GdiNative.GetDC(IntPtr.Zero);
			// The delegate is kept in a field so it stays reachable while native code calls back
			// into it.
			enumFontFamCallback = new GdiNative.EnumFontFamExProc(this.EnumFontFamilyCallbackFunc);

			LOGFONT logfont = new LOGFONT();
			logfont.lfCharSet = DefaultCharSet;
			logfont.lfFaceName = "\0";
			logfont.lfPitchAndFamily = 0;
			// The callback runs synchronously for each enumerated face and fills
			// TrueTypeCollection before the code below reads it.
			GdiNative.EnumFontFamiliesEx(screenHwnd, ref logfont, enumFontFamCallback, IntPtr.Zero, 0);
		
			GdiNative.ReleaseDC(IntPtr.Zero, screenHwnd);

			// The hashtable is keyed by family name, so a face reported several times (for
			// example, once per charset) yields one entry.
			FontEntry[] fontList = new FontEntry[TrueTypeCollection.Count];
			
			TrueTypeCollection.Values.CopyTo(fontList, 0);

			// Sorting uses FontEntry.CompareTo, an ordinary string comparison of family names.
			Array.Sort(fontList);

			for (int i = 0; i < fontList.Length;i++)
			{
				this.Items.Add(fontList[i]);
			}
		}
			
		private int EnumFontFamilyCallbackFunc(IntPtr pEnumLogFont, IntPtr pNewTextMetric, int type, IntPtr lParam)
		{
			ENUMLOGFONTEX enumLogFont = (ENUMLOGFONTEX)Marshal.PtrToStructure(pEnumLogFont, typeof(ENUMLOGFONTEX));
			NEWTEXTMETRICEX textMetric = (NEWTEXTMETRICEX)Marshal.PtrToStructure(pNewTextMetric, typeof(NEWTEXTMETRICEX));

			FontKind fontType = FontKind.None;
			string fontName = enumLogFont.elfLogFont.lfFaceName;
			
			// Device is tested before raster, and raster before TrueType, so the first matching
			// bit wins; a flag set in the text metrics later overrides any of them with OpenType.
			if ((type & DeviceFontTypeBit) != 0)
				fontType = FontKind.Device;
			else if ((type & RasterFontTypeBit) != 0)
				fontType = FontKind.Raster;
			else if ((type & TrueFontTypeBit) != 0)
				fontType = FontKind.TrueType;

			uint fontFlags = (uint)textMetric.ntmTm.ntmFlags;
			
			if ((fontFlags & OpenTypeFontFlag) != 0)
				fontType = FontKind.OpenType;

			bool hasSymbolEncoding = false;
			// A face is marked symbol-encoded only when its script name is exactly "Symbol".
			if (enumLogFont.elfScript == "Symbol")
				hasSymbolEncoding = true;

			FontFamily fontFamily = null;
			
			// Vertical fonts are listed with a leading '@'; strip it so they merge with their horizontal counterparts.
			int findingIndex = fontName.IndexOf('@');			
			// Only the first '@' is removed, wherever it appears in the name.
			if (findingIndex!=-1)
				fontName = fontName.Remove(findingIndex, 1);

			if ((fontType == FontKind.TrueType) || (fontType == FontKind.OpenType))
			{
				try 
				{
					// Creating the family throws for fonts that cannot be loaded.
					fontFamily = new FontFamily(fontName);
				}
				catch(Exception)
				{
					fontFamily = null;
				}
				// The first entry seen for a name is kept, along with its kind and symbol flag.
				// Names still starting with '@', families that fail to load and families without a
				// Regular style are skipped.
				if (!TrueTypeCollection.Contains(fontName))
					if ((fontName[0] != '@') && (fontFamily != null) && (fontFamily.IsStyleAvailable(FontStyle.Regular)))
						TrueTypeCollection.Add(fontName, new FontEntry(fontName, fontType, hasSymbolEncoding));
			}
			// A non-zero return continues the enumeration.
			return 1;
		}
        #endregion		//Private Features
 
        #region Data Members
		/// <summary>
		/// -1 means that no out-of-range index is waiting to be applied.
		/// </summary>
		private int specifiedSelectedIndex = -1;

        private const int RasterFontTypeBit = 0x00000001;
        private const int TrueFontTypeBit = 0x00000004;
        private const int DeviceFontTypeBit = 0x00000002;

        private const int WM_SHOWWINDOW = 0x0018;
        private const byte DefaultCharSet = 1;

        private GdiNative.EnumFontFamExProc enumFontFamCallback;

		private Hashtable TrueTypeCollection = new Hashtable();
		
		private const int itemHeadPadding = 2;
		private const int itemNameToNameInterval = 4;

		private Bitmap TrueTypeTag;
		private Bitmap OpenTypeTag;

		private const uint OpenTypeFontFlag = 0x00040000;

		private const string combineString = "ABCDEFGHIJ";
		private bool useFontNameToListItem = true;
		/// <summary>
		/// One-time flag shared by OnHandleCreated, WndProc and OnVisibleChanged; whichever runs
		/// first clears it and fills the list.
		/// </summary>
		private bool ListFontItemInitialization = true;
		#endregion		//Data Members
		
		#region Constructors [3]
		/// <summary>
		/// Public constructor.
		/// </summary>
		/// <param name="toolBarUse">True if the control will be used in a tool bar.</param>
		public FontComboBox(bool toolBarUse):base(toolBarUse)
		{
			PostConfirmation();
		}
		/// <summary>
		/// Public constructor.
		/// </summary>
		public FontComboBox()
		{
			PostConfirmation();		
		}

		/// <summary>
		/// Sets the style, loads the font type icons and enables owner drawing.
		/// </summary>
		private void PostConfirmation()
		{
			this.ComboStyle = ComboBoxStyle.DropDownList;
            
			this.TrueTypeTag = ResourceLoader.GetBitmap(base.GetType(), "SelreMex.Resources.Controls", "TrueType");
			this.OpenTypeTag = ResourceLoader.GetBitmap(base.GetType(), "SelreMex.Resources.Controls", "OpenType");
			
			// Variable owner drawing makes the list call OnMeasureItem for each item.
			this.OwnerDrawMode = DrawMode.OwnerDrawVariable;

            // When a handle is created here, OnHandleCreated fills the list during construction.
            base.CreateControl();
		}
        #endregion // Constructors

        #region Event Handlers [2]
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated (e);
            if (this.ListFontItemInitialization)
            {
                this.ListFontItemInitialization = false;
                this.RaiseValueChanged();
            }
        }
        
        protected override void WndProc(ref Message m)
		{
            if (m.Msg == WM_SHOWWINDOW)
            {
                // A non-zero WParam means the window is being shown rather than hidden.
                bool showWindow = (((int)m.WParam) != 0);
                if (showWindow && ListFontItemInitialization)
                {
					this.ListFontItemInitialization = false;
           			this.RaiseValueChanged(); 
                }
            }
			base.WndProc (ref m);
		}
        #endregion // Event Handlers

        #region Overriden Features [4]
        protected override void OnVisibleChanged(EventArgs e) 
        {
            base.OnVisibleChanged (e);
            if (base.Visible && ListFontItemInitialization)
            {
                ListFontItemInitialization = false;
                this.RaiseValueChanged(); 
            }
        }

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			if (e.Index != -1)
			{
				FontEntry fontType = (FontEntry)this.Items[e.Index];
				string fontName = fontType.FontFamily;

				Font fontData = this.Font;
				bool switchFont = false;
				if (useFontNameToListItem)
				{
					fontData = new Font(fontName, 10, GraphicsUnit.Point);
					switchFont = true;
				}

				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(base.Handle))
				{
					Size size = GdiTextHelper.MeasureText(g, fontName, fontData);
					// Row height is the measured name height plus 4, so a 16-pixel name gives a
					// 20-pixel row.
					e.ItemHeight = size.Height + 4;
				}

				if (switchFont)
					fontData.Dispose();
			}
		}

        protected override void PaintItem(Graphics g, Rectangle bounds, int index, bool selected, bool editSel)
        {
            base.PaintItem (g, bounds, index, selected, editSel);
			// The base class paints the row background, and this call draws the icon and text over
			// it in the enabled colours.
			this.DrawMemberItem(g, bounds, index, editSel, false);
        }
		
        protected override void DrawDisabled()
        {
            base.DrawDisabled();
            Rectangle bounds = this.ClientRectangle;
            Rectangle newRect = new Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
            // The selected item is drawn in the client area shrunk by 3 pixels on each side, using
            // the control's font (editSel is true) and the disabled colours.
            newRect.Inflate(-3, -3);

            using (Graphics gp = base.CreateGraphics())
			    this.DrawMemberItem(gp, newRect, this.SelectedIndex, true, true);
        }
		#endregion	// Overriden Features
	} // End of FontComboBox
} // End of App.Controls
