/*
 * An owner-drawn drop-down list in which every item carries a check box. An item's checked state
 * lives in its native item data (1 or 0), written by SetItemChecked; outside design mode it is
 * mirrored in CheckedIndices, and CheckedIndexChanged fires. PaintItem draws a list item as a
 * themed check box or an image-strip frame followed by its text, and draws the edit area as Text,
 * which joins the checked item texts with commas. The virtual GetCheckBoxWidth and GetTextPadding
 * supply the left and right insets for both, so derived controls can reserve room.
 */
namespace App.Controls
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Drawing;
	using System.Resources;
	using System.ComponentModel;
	using System.Reflection;
	using System.Windows.Forms;

	using Imaging;

	[ToolboxItem( true )]
	public partial class CheckComboBox : FlatComboBox
	{
		internal const int DefaultCheckMode = 2;
		private const int BI_W_H = 13;
		private const int CB_GETCOUNT = 0x0146;
		private const int CB_GETITEMDATA = 0x0150;
		private const int CB_SETITEMDATA = 0x0151;
		private IndexCheckedHandler onCheckedIndexChanged;
		/// <summary>
		/// Shared strip loaded by the static constructor; frame 0 is drawn for unchecked and frame
		/// 1 for checked items when ItemImages is not set.
		/// </summary>
		internal static ImageStrip DefaultImages;	
		private ImageStrip imageList;
		/// <summary>
		/// Wrapper for the drop-down list window, created once in OnCtlColorsListBox so
		/// SetItemChecked can repaint the open list.
		/// </summary>
		private DropDownListWindow editControl = null;
	
		public event IndexCheckedHandler CheckedIndexChanged
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ]
			add
			{
				onCheckedIndexChanged += value;
			}
			[ MethodImpl( MethodImplOptions.Synchronized ) ]
			remove
			{
				onCheckedIndexChanged -= value;
			}
		}

		static CheckComboBox()
		{
			Assembly myAssembly = Assembly.GetExecutingAssembly();
			ResourceManager resources = new ResourceManager( "SharpLibrary.Resources.SortedListView", myAssembly );
			Bitmap bmp = ( Bitmap ) resources.GetObject( "CheckBox" );

			// Pixels of colour (0, 128, 128) become transparent; the strip is cut into 16 by 16
			// frames.
			bmp.MakeTransparent( Color.FromArgb( 0, 128, 128 ) );

			DefaultImages = new ImageStrip();
			DefaultImages.Image = bmp;
			DefaultImages.ImageSize =  new Size( 16, 16 );
		}

		private bool alignRight = false;
		private bool sameAsDropDown = false;
		private IndexCollection checkedIndices = new IndexCollection();
		private bool useCheckBoxImageList = true;
		/// <summary>
		/// Theme handle for "BUTTON" parts: opened lazily on the first themed paint, closed and
		/// reset on message 0x031A, and closed in the finalizer.
		/// </summary>
		private IntPtr m_hTheme = IntPtr.Zero;
	
		public CheckComboBox()
		{
			SpInitialize();
		}

		public CheckComboBox( bool toolBarUse ) : base( toolBarUse )
		{
			SpInitialize();
		}

		private void SpInitialize()
		{
			this.AllowedDropStyle = ComboBoxStyle.DropDownList;
		}
	
		~CheckComboBox()
		{
			if( m_hTheme != IntPtr.Zero && m_hTheme != IntPtr.Zero )
			{
				SettingsHelper.CloseThemeData( m_hTheme );
			}
		}

		protected override void WndProc( ref Message m )
		{
			// Messages are dropped without reaching the base when BitmapUtility.IsControlValid
			// rejects this control.
			if( !BitmapUtility.IsControlValid( this ) )
				return;

			bool callBase = true;

			switch( m.Msg )
			{
				case 0x0134:
					OnCtlColorsListBox( ref m );
					break;
				case 0x031A:
					if( m_hTheme != IntPtr.Zero )
					{
						SettingsHelper.CloseThemeData( m_hTheme );
						m_hTheme = IntPtr.Zero;
					}
					break;
			}

			if( callBase )
				base.WndProc( ref m );
		}
		
		protected override void OnVisibleChanged( EventArgs e )
		{
			base.OnVisibleChanged( e );

			if( Visible )
			{
				UpdateItemSize();
				SelectedIndex = 0;
			}

			if( Visible && useCheckBoxImageList )
			{
				// Each stored index is already in CheckedIndices, so SetItemChecked only rewrites
				// the native item data and neither adds a duplicate nor raises
				// CheckedIndexChanged.
				CheckSelectedIndices();
			}
		}
		
		protected override void PaintItem( Graphics g, Rectangle bounds, int index, bool selected, bool editSel )
		{
			base.PaintItem( g, bounds, index, selected, editSel );

			if( index != -1 )
			{
				string itemText = GetItemText( index );

				if( editSel )
				{
					// The edit area shows the joined checked texts instead of the selected item's
					// text.
					itemText = this.Text;
				}
				
				ImageStrip imageList;

				if( this.imageList != null )
				{
					imageList = this.imageList;
				}
				else
				{
					imageList = DefaultImages;
				}
				
				Rectangle checkBoxBounds = GetCheckBoxBounds( bounds );
				int checkBoxX = checkBoxBounds.Left;
				int checkBoxY = checkBoxBounds.Top;

				if( !editSel )
				{
					bool isChecked = IsItemChecked( index );

					if( ( VisualStyle == ArrowStyle.System || VisualStyle == ArrowStyle.WindowsXP ) && GdiNative.IsAppThemed() )
					{
						if( m_hTheme == IntPtr.Zero && m_hTheme == IntPtr.Zero )
							m_hTheme = SettingsHelper.OpenThemeData( Handle, "BUTTON" );
                      		
						// If no theme can be opened, the item keeps only the base painting, with
						// no check box and no text.
						if( m_hTheme == IntPtr.Zero )
							return;
				
						ArrowState nState = ArrowState.Normal;

						if( !isChecked )
						{
							SettingsHelper.DrawThemeBackground( m_hTheme, ButtonThemeParts.CheckBox, g, checkBoxBounds, nState );
						}
						else
						{
							// A checked box is drawn with the normal state value plus 4.
							SettingsHelper.DrawThemeBackground( m_hTheme, ButtonThemeParts.CheckBox, g, checkBoxBounds, ( ArrowState ) ( ( int ) nState + 4 ) );
						}
					}
					else
					{
						imageList.DrawFrameAt( g, checkBoxX, checkBoxY, isChecked ? 1 : 0 );
					}
				}

				Color textColor = this.ForeColor;
				
				if( !base.Enabled )
				{
					textColor = this.OuterBorderColor;
				}
				
				Size textSz = GdiTextHelper.MeasureText( g, itemText, this.Font );
				
				// List text starts after the left inset, the image width and 2 pixels: with inset
				// 2 and the default 16-pixel strip that is x + 20. With the box on the right only
				// the inset is kept, and in the edit area both insets come from the virtual
				// methods, which the button bar subclass sets to its reserved widths.
				int px = GetCheckBoxWidth( editSel ) + imageList.ImageSize.Width + 2;
				int rightGap = 2;
				
				if( alignRight )
				{
					px = GetCheckBoxWidth( editSel );
				}
				
				if( editSel )
				{
					px = GetCheckBoxWidth( editSel );
					rightGap = GetTextPadding( editSel );
				}
				
				int py = bounds.Top + ( ( bounds.Height - textSz.Height ) / 2 );
				
				StringFormat drawFormat = new StringFormat();
				drawFormat.Trimming = StringTrimming.EllipsisWord;
				drawFormat.LineAlignment = StringAlignment.Center;
				drawFormat.FormatFlags = StringFormatFlags.NoWrap;

				// DrawInRectangle bounds the text between the insets on one line with an ellipsis;
				// otherwise it is drawn from a point, centred vertically by py, with no right
				// limit.
				if( sameAsDropDown )
				{
					using ( Brush textBrush = new SolidBrush( textColor ) )
						g.DrawString( itemText, this.Font, textBrush, new Rectangle( bounds.Left + px, bounds.Top, bounds.Width - ( px + rightGap ), bounds.Height ), drawFormat );
				}
				else
				{
					using ( SolidBrush textBrush = new SolidBrush( textColor ) )
						g.DrawString( itemText, this.Font, textBrush, new Point( bounds.Left + px, py ) );
				}
			}
		}

		protected override void DrawDisabled()
		{
			base.DrawDisabled();
			
			using ( Graphics g = CreateGraphics() )
			{
				Rectangle clientBounds = base.ClientRectangle;
				Rectangle bounds = new Rectangle( clientBounds.Left, clientBounds.Top, clientBounds.Width, clientBounds.Height );
				bounds.Inflate( -3, -3 );
				// With client width 120, edit inset 2 and a 17-pixel ButtonWidth, the clip starts
				// at x = 5 and is 120 - 11 - 17 = 92 wide, leaving out the arrow.
				Region rgn = new Region( new Rectangle( clientBounds.Left + 3 + GetCheckBoxWidth( true ), clientBounds.Top, clientBounds.Width - ( GetCheckBoxWidth( true ) + 9 ) - ButtonWidth, clientBounds.Height ) );
				g.Clip = rgn;
				PaintItem( g, bounds, SelectedIndex, false, true );
				rgn.Dispose();
			}
		}
		
		protected virtual int GetCheckBoxWidth( bool editSel )
		{
			return 2;
		}

		protected virtual int GetTextPadding( bool editSel )
		{
			return 2;
		}
		
		public bool DrawInRectangle
		{
			get
			{
				return sameAsDropDown;
			}
			set
			{
				if( sameAsDropDown != value )
				{
					sameAsDropDown = value;
					Invalidate();
				}
			}
		}
		
		public IndexCollection CheckedIndices
		{
			get
			{
				return checkedIndices;
			}
		}

		public bool CheckOnRight
		{
			get
			{
				return alignRight;
			}
			set
			{
				if( alignRight != value )
				{
					alignRight = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The getter always joins the checked item texts and never returns the selected item text.
		/// Text has no override setter. Before the window exists (while it is being created, when
		/// it is asked for its caption) the base text is returned.
		/// </summary>
		public override string Text
		{
			get
			{
				if( !IsHandleCreated )
					return base.Text;
				return GetSelectedItemsText();
			}
		}
		
		public ImageStrip ItemImages
		{
			get
			{
				return imageList;
			}
			set
			{
				// Compared by reference; a new strip re-derives the item height from its image
				// height.
				if( (object) imageList != (object) value )
				{
					imageList = value;
					UpdateItemSize();
				}
			}
		}

		public ComboBoxStyle AllowedDropStyle
		{
			get
			{
				return base.DropDownStyle;
			}
			set
			{
				// Any style other than DropDownList is ignored.
				if( value == ComboBoxStyle.DropDownList )
				{
					base.DropDownStyle = value;
				}
			}
		}

		public bool SetItemChecked( int index, bool check )
		{
			int iItemCount = GdiNative.SendMessage( Handle, CB_GETCOUNT, 0, 0 );
			
			// An index at or past the item count is refused with false and changes nothing.
			if( index < iItemCount )
			{
				// Item data is written even in design mode; only the collection update and the
				// event are skipped there.
				GdiNative.SendMessage( Handle, CB_SETITEMDATA, index, check ? 1 : 0 );

				// The collection changes only when the state really changes, so re-checking a
				// checked item raises no event.
				if( check && !ContainsCheckedIndex( index ) )
				{
					if( !DesignMode )
					{
						checkedIndices.Add( index );
						OnCheckedIndexChanged( index );
					}
				}
				else if( !check && ContainsCheckedIndex( index ) )
				{
					if( !DesignMode )
					{
						RemoveChecked( index );
						OnCheckedIndexChanged( index );
					}
				}
			
				Invalidate();

				// The open list is a separate window, so it is invalidated on its own when
				// visible.
				if( editControl != null && GdiNative.IsWindowVisible( editControl.Handle ) != 0 )
				{
					GdiNative.InvalidateRect( editControl.Handle, IntPtr.Zero, 1 );
				}

				return true;
			}
		
			return false;
		}

		public bool IsItemChecked( int index )
		{
			int iItemCount = GdiNative.SendMessage( Handle, CB_GETCOUNT, 0, 0 );

			if( index < iItemCount )
			{
				int r = GdiNative.SendMessage( Handle, CB_GETITEMDATA, index, 0 );

				// Any nonzero item data counts as checked; an index at or past the count reads as
				// unchecked.
				if( r == 0 )
					return false;
			
				return true;
			}
		
			return false;
		}

		internal Rectangle GetCheckBoxBounds( Rectangle rcItem )
		{
			ImageStrip imageList;

			if( this.imageList != null )
			{
				imageList = this.imageList;
			}
			else
			{
				imageList = DefaultImages;
			}
				
			int cx = 0;
			int cy = 0;
            
			if( ( VisualStyle == ArrowStyle.System && GdiNative.IsAppThemed() ) || VisualStyle == ArrowStyle.WindowsXP ) 
			{
				if( !alignRight )
				{
					cx = rcItem.Left + GetCheckBoxWidth( false );
				}
				else
				{
					// The themed box is a fixed 13 pixels square regardless of the strip;
					// right-aligned boxes end at the right inset.
					cx = rcItem.Right - GetTextPadding( false ) - BI_W_H;
				}

				// Centred vertically: a 17-pixel item gives cy = top + 2.
				cy = rcItem.Top + ( rcItem.Height - BI_W_H ) / 2;
				return new Rectangle( cx, cy, BI_W_H, BI_W_H );
			}

			if( !alignRight )
			{
				cx = rcItem.Left + GetCheckBoxWidth( false );
			}
			else
			{
				cx = rcItem.Right - GetTextPadding( false ) - imageList.ImageSize.Width;
			}

			cy = rcItem.Top + ( rcItem.Height - imageList.ImageSize.Height ) / 2;
			return new Rectangle( cx, cy, imageList.ImageSize.Width, imageList.ImageSize.Height );
		}

		private string GetSelectedItemsText()
		{
			bool multipleSelection = MultipleSelectedIndices();
			string text = string.Empty;
    
			int lastSel = ComputeLastSelectedIndex();
			int iItemCount = GdiNative.SendMessage( Handle, CB_GETCOUNT, 0, 0 );

			for( int i=0; i<iItemCount; i++ )
			{
				if( IsItemChecked( i ) )
				{
					text += GetItemText( i );

					// No separator follows the last checked item or the last item: items A, B, C
					// with A and C checked give "A, C"; with nothing checked the text is empty.
					if( multipleSelection && i != iItemCount - 1 && i != lastSel )
					{
						text += ", ";
					}
				}
			}

			return text;
		}

		private bool MultipleSelectedIndices()
		{
			int iItemCount = GdiNative.SendMessage( Handle, CB_GETCOUNT, 0, 0 );
			int iSelCount = 0;

			for( int i=0; i<iItemCount; i++ )
			{
				bool check = IsItemChecked( i );

				if( check )
				{
					iSelCount += 1;
				}

				// Stops at the second checked item instead of counting them all.
				if( iSelCount > 1 )
				{
					return true;
				}
			}

			return false;
		}
		
		private int ComputeLastSelectedIndex()
		{
			int iItemCount = GdiNative.SendMessage( Handle, CB_GETCOUNT, 0, 0 );
			int last = -1;

			for( int i=0; i<iItemCount; i++ )
			{
				bool check = IsItemChecked( i );

				if( check )
				{
					last = i;
				}
			}
			// Stays -1 when no item is checked.
			return last;
		}

		private bool ContainsCheckedIndex( int index )
		{
			for( int i=0, c=checkedIndices.Count; i<c; i++ )
			{
				int ndx = ( int ) checkedIndices[ i ];

				if( ndx == index )
				{
					return true;
				}
			}
			return false;
		}

		private void RemoveChecked( int index )
		{
			for( int i=0, c=checkedIndices.Count; i<c; i++ )
			{
				int ndx = ( int ) checkedIndices[ i ];

				if( ndx == index )
				{
					// Only the first matching entry is removed.
					checkedIndices.RemoveAt( i );
					return;
				}
			}
		}

		internal void RemoveIndexFrom( IndexCollection indices, int index )
		{
			for( int i=0, c=indices.Count; i<c; i++ )
			{
				int ndx = ( int ) indices[ i ];

				if( ndx == index )
				{
					indices.RemoveAt( i );
					return;
				}
			}
		}
		
		private void CheckSelectedIndices()
		{
			for( int i=0, c=checkedIndices.Count; i<c; i++ )
			{
				int ndx = ( int ) checkedIndices[ i ];
				SetItemChecked( ndx, true );
			}
		}

		private void UpdateItemSize()
		{
			string sampleText = "Sample Text";
			Graphics g = Graphics.FromHwnd( this.Handle );
			Size textSize = GdiTextHelper.MeasureText( g, sampleText, this.Font );
			// The height is the measured sample height plus 4, raised to 17 when themed, to the
			// custom image height plus 4, or to the default image height; a 13-pixel text height
			// gives 17 with a theme or the default strip.
			this.ItemHeight = textSize.Height + 4;

			if( ( VisualStyle == ArrowStyle.System && GdiNative.IsAppThemed() ) || VisualStyle == ArrowStyle.WindowsXP )
			{
				this.ItemHeight = Math.Max( 17, ItemHeight );
				return;
			}			

			if( this.imageList != null )
			{
				this.ItemHeight = Math.Max( this.imageList.ImageSize.Height + 4, ItemHeight );
				return;
			}			
			this.ItemHeight = Math.Max( DefaultImages.ImageSize.Height, ItemHeight );
		}

		private void OnCtlColorsListBox( ref Message m )
		{
			// lParam is taken as the list window, wrapped only once and never when it equals this
			// control's own handle.
			if( editControl == null && m.LParam != IntPtr.Zero && ( IntPtr ) m.LParam != Handle )
			{
				this.editControl = new DropDownListWindow( this, m.LParam );
			}
		}
		
		private void OnCheckedIndexChanged( int index )
		{
			if( onCheckedIndexChanged != null )
			{
				onCheckedIndexChanged( this, index );
			}
		}
	}
}
