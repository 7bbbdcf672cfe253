/*
 * Implements a non-editable, owner-drawn combo box whose items each show an image, taken from
 * either a bitmap array or an ImageStrip, optionally followed by the item text. Initialize picks
 * the image source, and a non-null strip sets bitmapsArrayUse, which makes PaintItem ignore the
 * bitmap array from then on. Property setters store the new value, recompute ItemHeight through
 * VerifyItemHeight when sizing depends on it, and then call RaiseChanged, which notifies the
 * registered handlers and repaints. PaintItem works out an image rectangle from the padding, draws
 * the image enabled or greyed, adds an optional border, and in Normal mode draws the text to the
 * right of the image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Imaging;

namespace App.Controls
{
	/// <summary>
	/// Specifies the skinned combobox. Not editable.
	/// </summary>
	[ToolboxItem(true)]
	public class ImageComboBox : FlatComboBox 
	{
		#region Constants
		private const int ImageWidth = 16;
		private const int DefaultTextMargin = 2;
		#endregion

		#region Events
		/// <summary>
		/// Multicast delegate that RaiseChanged invokes. The add and remove methods below are
		/// Synchronized, so they lock on this instance while they combine or remove delegates.
		/// </summary>
		ComboChangeHandler m_changeHandlers;

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddChangeHandler(ComboChangeHandler value)
		{
			m_changeHandlers += value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveChangeHandler(ComboChangeHandler value)
		{
			m_changeHandlers -= value;
		}
		#endregion

		#region Member Variables
		Bitmap [] bitmapsArray;
		string [] bitmapsNames;
		ImageStrip trackerImageList;

		bool bitmapsArrayUse = false;
		bool showBorder = true;

		ItemDrawMode m_comboImageStyle = ItemDrawMode.Normal;
		ItemSizing m_imageStyle = ItemSizing.FitText;
		ImageDrawMode m_imageDrawMode = ImageDrawMode.Centered;

		int marginText = 3;
		int m_margin = 3;
		#endregion

		#region Constructors
		public ImageComboBox()
			: base()
		{
			Initialize(null, null, null);
		}

		public ImageComboBox(ImageStrip imageList)
			: base()
		{
			Initialize(imageList, null, null);
		}

		public ImageComboBox(Bitmap [] bitmapsArray, string [] bitmapsNames)
			: base()
		{
			Initialize (null, bitmapsArray, bitmapsNames);
		}
		
		public ImageComboBox(Bitmap [] bitmapsArray, string [] bitmapsNames, bool toolBarUse)
			: base(toolBarUse)
		{
			Initialize(null, bitmapsArray, bitmapsNames);
		}
		
		/// <summary>
		/// A non-null strip takes priority. Once bitmapsArrayUse is true, the bitmap array and its
		/// names are ignored, both here and in PaintItem.
		/// </summary>
		void Initialize(ImageStrip list, Bitmap [] bitmapsArray, string [] bitmapsNames)
		{
			this.DropDownStyle = ComboBoxStyle.DropDownList;
			this.trackerImageList = list;
			if(trackerImageList != null) bitmapsArrayUse = true;

			if(bitmapsArray != null && bitmapsNames != null && !bitmapsArrayUse)
			{
				this.bitmapsArray = bitmapsArray;
				this.bitmapsNames = bitmapsNames;
				// Loops over bitmapsArray.Length but reads bitmapsNames[i], so the names array
				// needs at least as many entries as the bitmap array.
				for(int i = 0; i < bitmapsArray.Length; i++)
					this.Items.Add(bitmapsNames[i]);
			}
			if(ToolBarUse)
				m_margin = 0;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Recomputes item height when the control becomes visible, because FitText measurement
		/// needs a window handle and the current font.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			if(this.Visible)
				VerifyItemHeight();
		}
		#endregion

		#region Drawing
		protected override void PaintItem(Graphics g, Rectangle bounds, int index, bool selected, bool editSel)
		{
			if(Enabled)
				base.PaintItem (g, bounds, index, selected, editSel);
			// -1 means there is no item to draw. Base painting still runs first so the background
			// is drawn.
			if(index == -1) return;

			int wordMargin = 0;
			// Vertical padding is twice ItemPadding, with a floor of 4. For example, padding 3
			// gives 6, so the image starts 3 pixels below the top and is bounds.Height-6 tall,
			// while padding 1 gives the minimum of 4.
			if(m_margin*2 > 4) wordMargin = m_margin*2;
			else wordMargin = 4;
			int imgLeft = bounds.Left+DefaultTextMargin;
			int imgTop = bounds.Top+wordMargin/2;
			int imgWidth = ImageWidth;
			int imgEditWith = 0;

			// Items in the drop-down list (editSel false) are indented twice as far. They also
			// reserve the width of the scroll arrow plus 4, which the centered layout uses below.
			if(!editSel)
			{
				imgLeft+=DefaultTextMargin;
				imgEditWith = SystemInformation.HorizontalScrollBarArrowWidth + 4;
			}

			bool imageDrawed = false;
			// The array path indexes bitmapsArray[index] with no bounds check, so the array must
			// cover every item index. The strip path checks index < Count.
			if(!bitmapsArrayUse && bitmapsArray != null && bitmapsArray.Length > 0)
			{
				if(Enabled)
					g.DrawImage(bitmapsArray[index], imgLeft, imgTop, ImageWidth, bounds.Height-wordMargin);
				else
					BitmapUtility.DrawDisabledImage(g, bitmapsArray[index], imgLeft, imgTop, ImageWidth, bounds.Height-wordMargin);
				imageDrawed = true;
			}
			else if(trackerImageList != null && bitmapsArrayUse && index < trackerImageList.Count)
			{
				if(m_comboImageStyle == ItemDrawMode.Normal)
				{
					if(m_imageStyle == ItemSizing.FitImage)
						imgWidth = trackerImageList.ImageSize.Width;
					if(Enabled)
						trackerImageList.DrawFrameInRect(g, new Rectangle(imgLeft, imgTop, imgWidth, bounds.Height-wordMargin), index);
					else
						BitmapUtility.DrawDisabledImage(g, trackerImageList.GetFrame(index), imgLeft, imgTop, imgWidth, bounds.Height-wordMargin);
				}
				else
				{
					// Image-only modes stretch the image across the item width. The disabled
					// branch places it at ItemPadding from the top rather than at half of
					// wordMargin.
					int imgTop2 = bounds.Top+m_margin;
					if(!editSel)
						imgWidth = bounds.Width - imgLeft * 2;
					else imgWidth = bounds.Width - imgLeft;

					if(m_imageDrawMode == ImageDrawMode.Centered)
					{
						// Centering applies only when the strip frame fits. For example, with
						// bounds width 100, frame width 16 and arrow width w, imgLeft moves right
						// by (100-(16+w+4))/2.
						if(trackerImageList.ImageSize.Width <= bounds.Width - wordMargin)
						{
							imgLeft+=(bounds.Width-(trackerImageList.ImageSize.Width + imgEditWith))/2;
							imgWidth = trackerImageList.ImageSize.Width;
						}
					}
					if(Enabled)
					{
						if(m_imageDrawMode == ImageDrawMode.Stretched)
						{
							// Stretched drawing works on a copy of the frame, and the copy is
							// disposed as soon as it has been drawn.
							Bitmap bitmap = new Bitmap(trackerImageList.GetFrame(index));
							BitmapUtility.DrawBitmap(g, new Rectangle(imgLeft, imgTop, imgWidth, bounds.Height-wordMargin), bitmap);
							bitmap.Dispose();
						}
						else
							trackerImageList.DrawFrameInRect(g, new Rectangle(imgLeft, imgTop, imgWidth, bounds.Height-wordMargin), index);
					}
					else
					{
						imgLeft-=DefaultTextMargin;
						BitmapUtility.DrawDisabledImage(g, trackerImageList.GetFrame(index), imgLeft, imgTop2, imgWidth, bounds.Height-wordMargin);
					}
				}
				imageDrawed = true;
			}

			if(showBorder)
			{
				// The border sits one pixel outside the image on the left and top, so it frames
				// the picture instead of covering its edge pixels.
				if(imageDrawed)
				{
					if(Enabled) 
						 g.DrawRectangle(Pens.Black, new Rectangle(imgLeft-1, imgTop-1, imgWidth+1, bounds.Height-wordMargin+1));
					else
						g.DrawRectangle(SystemPens.ControlDark, new Rectangle(imgLeft-1, imgTop-1, imgWidth+1, bounds.Height-wordMargin+1));
				}
			}

			// imgWidth stays 16 even when no image was drawn, so the text is always indented past
			// the image slot. Disabled text is drawn in OuterBorderColor.
			if(m_comboImageStyle == ItemDrawMode.Normal)
			{
				Size itemSize = GdiTextHelper.MeasureText(g, Items[index].ToString(), Font);
				int textTop = bounds.Top+(bounds.Height-itemSize.Height)/2;
				Color ForeColor = this.ForeColor;
				if(!Enabled)
				{
					ForeColor = OuterBorderColor;
				}
				Brush brush = new SolidBrush(ForeColor);
				try
				{
					g.DrawString(Items[index].ToString(), Font, brush, new Point(imgLeft+imgWidth+marginText, textTop));
				}
				finally
				{
					if(brush != null) brush.Dispose();
				}
			}
		}

		/// <summary>
		/// Redraws control border when drawing control.
		/// </summary>
		protected override void DrawDisabled()
		{
			base.DrawDisabled ();
			// Repaints the selected item into the client area, inset by 3 pixels and leaving the
			// vertical scroll bar width free on the right. The Graphics object comes from the
			// window handle and is disposed at the end.
			Graphics g = Graphics.FromHwnd(Handle);
			Rectangle ClientRect = ClientRectangle;
			int margin = 3;
			ClientRect = new Rectangle(ClientRect.Left+margin, ClientRect.Top+margin, 
				ClientRect.Width-(margin+SystemInformation.VerticalScrollBarWidth), 
				ClientRect.Height-margin*2);
			this.PaintItem(g, ClientRect, this.SelectedIndex ,false, true);
			g.Dispose();
		}
		#endregion

		/// <summary>
		/// This event triggers when user changes a property.
		/// </summary>
		/// <param name="property">The property that has changed.</param>
		protected virtual void RaiseChanged(ChangeKind2 property)
		{
			// Handlers are called before Invalidate, so a listener sees the new value before the
			// control repaints.
			if(m_changeHandlers != null)
				m_changeHandlers(this, property);
			this.Invalidate();
		}

		public new ComboBoxStyle DropDownStyle 
		{
			get 
			{
				return base.DropDownStyle;
			}
			set 
			{
				// Any style other than DropDownList is silently ignored, which keeps the combo
				// non-editable.
				if(value == ComboBoxStyle.DropDownList)
					base.DropDownStyle = value;
			}
		}

		public new ItemDrawMode DrawMode
		{
			get 
			{
				return m_comboImageStyle;
			}
			set 
			{
				if(m_comboImageStyle != value)
				{
					m_comboImageStyle = value;
					RaiseChanged(ChangeKind2.DrawMode);
				}
			}
		}

		public ItemSizing ItemSizing
		{
			get 
			{
				return m_imageStyle;
			}
			set 
			{
				if(m_imageStyle != value)
				{
					m_imageStyle = value;
					// Height is recomputed before notifying so handlers see the final ItemHeight.
					VerifyItemHeight();
					RaiseChanged(ChangeKind2.ItemSizing);
				}
			}
		}

		public ImageDrawMode ImageDrawMode
		{
			get
			{
				return m_imageDrawMode;
			}
			set
			{
				if(m_imageDrawMode != value)
				{
					m_imageDrawMode = value;
					RaiseChanged(ChangeKind2.ImageDrawMode);
				}
			}
		}

		public bool ShowBorder
		{
			get
			{
				return showBorder;
			}
			set
			{
				if(showBorder != value)
				{
					showBorder = value;
					RaiseChanged(ChangeKind2.ShowBorder);
				}
			}
		}

		public override int SelectedIndex 
		{
			get 
			{
				return base.SelectedIndex;
			}
			set 
			{
				// Indexes at or past Items.Count are ignored. Negative values, such as -1 to clear
				// the selection, go through to the base class.
				if(value < Items.Count)
					base.SelectedIndex = value;
			}
		}

		public ImageStrip ImageList
		{
			get
			{
				return trackerImageList;
			}
			set
			{
				// Assigning null stores null but leaves bitmapsArrayUse as it was and raises no
				// change.
				trackerImageList = value;
				if(trackerImageList != null)
				{
					bitmapsArrayUse = true;
					VerifyItemHeight();
					RaiseChanged(ChangeKind2.ImageList);
				}
			}
		}

		public int ItemPadding
		{
			get
			{
				return m_margin;
			}
			set
			{
				// Unlike the other setters, this one recomputes and notifies even when the value
				// has not changed.
				m_margin = value;
				VerifyItemHeight();
				RaiseChanged(ChangeKind2.ItemPadding);
			}
		}

		public int TextPadding
		{
			get
			{
				return marginText;
			}
			set
			{
				marginText = value;
				RaiseChanged(ChangeKind2.TextPadding);
			}
		}

		/// <summary>
		/// Specifies indexed images to draw in the combobox.
		/// </summary>
		public Bitmap [] Bitmaps
		{
			// The setter raises no change and does not repaint.
			set
			{
				bitmapsArray = value;
			}
			get
			{
				return bitmapsArray;
			}
		}

		/// <summary>
		/// Specifies texts of bitmaps
		/// </summary>
		public string [] BitmapNames
		{
			set
			{
				// Names are appended to Items without clearing, so assigning the list twice adds
				// duplicate items.
				bitmapsNames = value;
				if(bitmapsNames != null)
				{
					for(int i = 0; i < bitmapsNames.Length; i++)
						this.Items.Add(bitmapsNames[i]);
				}
			}
			get
			{
				return bitmapsNames;
			}
		}

		/// <summary>
		/// Odd heights are padded by one. The parity test uses only the image or text height, not
		/// the total, so a 15-pixel image with padding 3 gives 15+3+1=19. If neither branch
		/// matches, ItemHeight is left unchanged.
		/// </summary>
		private void VerifyItemHeight()
		{
			if(m_imageStyle == ItemSizing.FitImage && trackerImageList != null)
			{
				int mul = 0;
				if(trackerImageList.ImageSize.Height % 2 != 0)
						mul = 1;
				this.ItemHeight = trackerImageList.ImageSize.Height + m_margin + mul;
			}
			else if(m_imageStyle == ItemSizing.FitText)
			{
				// The fixed sample string is measured only to get a line height for the current
				// font.
				string strSample = "Sample Text";
				Graphics gr = Graphics.FromHwnd(Handle);
				Size sampleSize = GdiTextHelper.MeasureText(gr, strSample, Font);
				int mul = 0;
				if(sampleSize.Height % 2 != 0)
					mul = 1;
				this.ItemHeight = sampleSize.Height + m_margin + mul;
			}
		}
	}
}
