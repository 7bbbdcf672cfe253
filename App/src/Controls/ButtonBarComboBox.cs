/*
 * Extends the check combo box with a bar of small buttons inside the control, held in a
 * ButtonCollection and placed either at the left of the edit area or just left of the drop-down
 * arrow. The collection's insert, remove and reset events attach or detach each button and then
 * call PlaceButtonEx. Handle creation, bounds changes and the width, spacing and border setters
 * also call PlaceButtonEx, which recomputes the reserved widths and repositions every left and
 * right button. The base class reads those widths through GetCheckBoxWidth and GetTextPadding, so
 * edit-area text starts after the left buttons and stops before the right ones.
 */
namespace App.Controls
{
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Drawing;
	using System.Windows.Forms;

	[ToolboxItem( true )]
	public class ButtonBarComboBox : CheckComboBox
	{
		private const int DEF_BUTTON_WIDTH = 14;
		private const int DEF_BUTTON_BP = 2;
		private const int DEF_BUTTON_GAP = 2;
		/// <summary>
		/// Backing delegate for LayoutChanged, raised by the Flat, ButtonBorderWidth, Spacing and
		/// ButtonWidth setters once the new value has been applied.
		/// </summary>
		private LayoutChangedHandler onLayoutChanged;

		public event LayoutChangedHandler LayoutChanged
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ]
			add
			{
				onLayoutChanged += value;
			}
			[ MethodImpl( MethodImplOptions.Synchronized ) ]
			remove
			{
				onLayoutChanged -= value;
			}
		}

		private int butWidth = DEF_BUTTON_WIDTH;
		private int butGap = DEF_BUTTON_GAP;
		private int butBorderWidth = DEF_BUTTON_BP;
		private bool flat = true;
		private ButtonCollection buttonExCollection = new ButtonCollection();
		/// <summary>
		/// Pixels reserved for left buttons at the start of the edit area; areaWidth2 is the
		/// matching reserve for right buttons at its end.
		/// </summary>
		private int areaWidth = 0;
		private int areaWidth2 = 0;

		public ButtonBarComboBox()
		{
			SpInitialize();			
		}

		public ButtonBarComboBox( bool toolBarUse ) : base( toolBarUse )
		{
			SpInitialize();			
		}
		
		private void SpInitialize()
		{
			// base Setting
			base.AllowedDropStyle = ComboBoxStyle.DropDownList;

			// buttonExCollection Setting
			buttonExCollection.ItemInserted += new ButtonEventHandler( OnIndexChangedHandler );
			// Insert, remove and reset each end in PlaceButtonEx, so the layout follows the
			// current collection.
			buttonExCollection.ItemRemoved += new ButtonEventHandler( OnIndexChangedHandler2 );
			buttonExCollection.ItemsReset += new ResetHandler( SendAllButtonEx );
		}

		protected override void OnHandleCreated( EventArgs e )
		{
			base.OnHandleCreated( e );
			PlaceButtonEx();
		}

		protected override void SetBoundsCore( int x, int y, int width, int height, BoundsSpecified specified )
		{
			base.SetBoundsCore( x, y, width, height, specified );
			// Layout is redone after the base has applied the new size, because right-button
			// positions come from the client width.
			PlaceButtonEx();
		}

		/// <summary>
		/// In the edit area the text starts after the left buttons. The width is computed lazily
		/// the first time it is needed and recomputed whenever the buttons are placed again.
		/// </summary>
		protected override int GetCheckBoxWidth( bool edit )
		{
			// if this view don't edit, return base class member
			if( !edit )
			{
				return base.GetCheckBoxWidth( edit );
			}

			// if this view edit, return derived edit area width
			if( areaWidth == 0 )
			{
				// areaWidth is always at least 2 once computed, so zero only means it has not been
				// computed yet.
				ComputeRequiredWidth();
			}

			return areaWidth;
		}

		protected override int GetTextPadding( bool edit )
		{
			// if this view don't edit, return base class member
			if( !edit )
			{
				return base.GetTextPadding( edit );
			}
			
			// if this view edit, return derived edit area width
			if( areaWidth2 == 0 )
			{
				ComputeRequiredWidth();
			}

			return areaWidth2;
		}

		protected virtual void RaiseLayoutChanged( ButtonCheckComboBoxProperty property )
		{
			if( onLayoutChanged != null )
			{
				onLayoutChanged( this, property );
			}
		}

		public bool Flat
		{
			get
			{
				return flat;
			}
			set
			{
				if( flat != value )
				{
					flat = value;
					SendPropertyToAllButton();
					RaiseLayoutChanged( ButtonCheckComboBoxProperty.Flat );				
				}
			}
		}

		public int ButtonBorderWidth
		{
			get
			{
				return butBorderWidth;
			}
			set
			{
				if( butBorderWidth != value )
				{
					// Only border widths 0, 1 and 2 are accepted; any other value is ignored
					// without error.
					if( value == 0 || value == 1 || value == 2 )
					{
						butBorderWidth = value;
						PlaceButtonEx();
						RaiseLayoutChanged( ButtonCheckComboBoxProperty.ButtonBorderWidth );				
					}
				}
			}
		}

		public int Spacing
		{
			get
			{
				return butGap;
			}
			set
			{
				if( butGap != value )
				{
					if( value >= 0 )
					{
						butGap = value;
						PlaceButtonEx();
						RaiseLayoutChanged( ButtonCheckComboBoxProperty.Spacing );				
					}
				}
			}
		}

		/// <summary>
		/// Hides the base ButtonWidth, which Replace still reads as base.ButtonWidth for the arrow;
		/// this value sizes each bar button.
		/// </summary>
		public new int ButtonWidth
		{
			get
			{
				return butWidth;
			}
			set
			{
				if( butWidth != value )
				{
					if( value >= 0 )
					{
						butWidth = value;
						PlaceButtonEx();
						RaiseLayoutChanged( ButtonCheckComboBoxProperty.ButtonWidth );				
					}
				}
			}
		}

		public ButtonCollection Buttons
		{
			get
			{
				return buttonExCollection;
			}
		}

		private void ComputeRequiredWidth()
		{
			int count0 = CountLeft();
			int count1 = CountRight();

			// With defaults (width 14, gap 2), two left buttons and one right: areaWidth = 28 + 4
			// + 2 + 2 = 36 and areaWidth2 = 14 + 2 + 2 = 18. With no buttons they are 4 and 2.
			areaWidth  = ( count0 * butWidth )  +  ( count0 * butGap )  +  ( butGap ) + 2;
			areaWidth2 = ( count1 * butWidth ) + ( count1 * butGap ) + ( butGap );
		}

		private int CountLeft()
		{
			int count = 0;
			
			for( int i=0; i<buttonExCollection.Count; i++ )
			{
				SizeGrip buttonEx = buttonExCollection[ i ];

				if( buttonEx.Align == ButtonAlignment.Left )
				{
					count += 1;
				}
			}

			return count;
		}

		private int CountRight()
		{
			int count = 0;

			for( int i=0; i<buttonExCollection.Count; i++ )
			{
				SizeGrip buttonEx = buttonExCollection[ i ];

				if( buttonEx.Align == ButtonAlignment.Right )
				{
					count += 1;
				}
			}

			return count;
		}

		private void PlaceButtonEx()
		{
			ComputeRequiredWidth();

			// make button collections
			ButtonCollection controlsOnLeft = MakeCollectionAtLeft();
			// Buttons whose Align is neither Left nor Right are in neither list and are not
			// placed; both lists keep collection order.
			ButtonCollection controlsOnRight = MakeCollectionAtRight();

			// reposition button
			Replace( controlsOnLeft, ButtonAlignment.Left );
			Replace( controlsOnRight, ButtonAlignment.Right );
		}

		private ButtonCollection MakeCollectionAtLeft()
		{
			ButtonCollection collectionEx = new ButtonCollection();
						
			for( int i=0; i<buttonExCollection.Count; i++ )
			{
				SizeGrip buttonEx = buttonExCollection[ i ];
				
				if( buttonEx.Align == ButtonAlignment.Left )
				{
					collectionEx.Add( buttonEx );
				}
			}
			return collectionEx;
		}

		private ButtonCollection MakeCollectionAtRight()
		{
			ButtonCollection collectionEx = new ButtonCollection();
	
			for( int i=0; i<buttonExCollection.Count; i++ )
			{
				SizeGrip buttonEx = buttonExCollection[ i ];
				
				if( buttonEx.Align == ButtonAlignment.Right )
				{
					collectionEx.Add( buttonEx );
				}
			}
			return collectionEx;
		}

		private void Replace( ButtonCollection collection, ButtonAlignment alignment )
		{
			Rectangle cr = base.ClientRectangle;
			int count = collection.Count;
			// The first right button's x is the client width minus its own width, the base arrow
			// width and 6 pixels; later ones step leftwards.
			int rightStart = cr.Width - ( butWidth + base.ButtonWidth + 4 + 2 );

			for( int i=0; i<count; i++ )
			{
				SizeGrip buttonEx = collection[ i ];

				if( !base.Controls.Contains( buttonEx ) )
				{
					base.Controls.Add( buttonEx );
				}

				buttonEx.ClearState();
				buttonEx.Hot = false;
				buttonEx.AutoTrack = true;

				// With Height 21 and border width 2 the button is 21 - 6 = 15 pixels tall and sits
				// at y = 3.
				buttonEx.Height = Height - ( butBorderWidth * 2 + 2 );
				buttonEx.Width = butWidth;
				buttonEx.Cursor = Cursors.Arrow;
				buttonEx.UseThemes = true;

				if( alignment == ButtonAlignment.Left )
				{
					// Left buttons step rightwards from x = 5; with defaults the second (i = 1)
					// sits at 14 + 2 + 5 = 21.
					buttonEx.Location = new Point( i * butWidth + butGap * i + 5, butBorderWidth + 1 );
				}
				else
				{
					// Right buttons step leftwards, so the first right button in the collection is
					// the rightmost.
					buttonEx.Location = new Point( ( rightStart - ( i * butWidth + butGap * i ) ), butBorderWidth + 1 );
				}
				buttonEx.Visible = true;
				buttonEx.AutoTrack = false;
			}
		}

		private void OnIndexChangedHandler( int index, object value )
		{
			SizeGrip buttonEx = ( SizeGrip ) value;
			buttonEx.ButtonChanged += new ButtonChangedHandler( this.OnButtonChangedHandler );

			if( buttonEx.Parent != null )
			{
				// Detaching from the previous parent makes the Contains check in Replace fail, so
				// Replace adds the button here.
				buttonEx.Parent.Controls.Remove( buttonEx );
			}

			PlaceButtonEx();
		}

		private void OnIndexChangedHandler2( int index, object value )
		{
			Control buttonEx = ( Control ) value;
			buttonEx.Visible = false;

			// The native window is detached from this control, and the handler is unhooked so
			// Align changes on the removed button no longer re-place the bar.
			GdiNative.SetParent( buttonEx.Handle, IntPtr.Zero );

			SizeGrip buttonEx2 = ( SizeGrip ) value; 
			buttonEx2.ButtonChanged -= new ButtonChangedHandler( this.OnButtonChangedHandler );
			
			PlaceButtonEx();
		}

		private void SendAllButtonEx()
		{
			// Cleared holds the buttons that were in the collection before the reset; each is
			// handled like a single removal.
			for( int i=0; i<buttonExCollection.Cleared.Length; i++ )
			{
				SizeGrip buttonEx = buttonExCollection.Cleared[ i ];

				buttonEx.ButtonChanged -= new ButtonChangedHandler( this.OnButtonChangedHandler );
				buttonEx.Visible = false;
				GdiNative.SetParent( buttonEx.Handle, IntPtr.Zero );
			}
			PlaceButtonEx();
		}

		private void SendPropertyToAllButton()
		{
			for( int i=0; i<buttonExCollection.Count; i++ )
			{
				SizeGrip buttonEx = buttonExCollection[ i ];
				// Flat changes only the look, so the buttons are not re-placed.
				buttonEx.Flat = flat;
			}
		}

		private void OnButtonChangedHandler( ImageButton buttonEx, ButtonExProperty property )
		{
			// if button's align property changed, replace button.
			if( property == ButtonExProperty.Align )
			{
				// Only an Align change moves a button between the left and right lists.
				PlaceButtonEx();
			}
		}
	}
}
