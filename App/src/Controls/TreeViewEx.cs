/*
 * Extends the WinForms tree view by taking over its native message handling. Paint messages are
 * rendered through an off-screen bitmap. Custom-draw notifications recolor each item in its
 * pre-paint stage and then draw borders, node images and an owner overlay in its post-paint stage.
 * Mouse clicks feed a private list of extra selected nodes for Ctrl and Shift multi-selection.
 * Check boxes use a state image list of unchecked, checked and mixed images, taken from an
 * embedded strip, a caller's list, a grayed or tinted copy, or theme-drawn boxes, depending on
 * visual styles and the enabled state. Check states written to native items are also queued and
 * replayed when the handle is created.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;

using App.Bands;
using Imaging;

namespace App.Controls
{
	public partial class TreeViewEx : TreeView
	{
		/// <summary>
		/// Side length of each embedded state image, so AddStrip cuts the loaded strip into 16x16
		/// cells; a strip 64 pixels wide, for example, yields four images.
		/// </summary>
		private const int TreeItemHeight = 16;

		/// <summary>
		/// Win32 message codes checked in WndProc; OCM_NOTIFY is the reflected form of WM_NOTIFY
		/// that WinForms sends back to the child control that raised the notification.
		/// </summary>
		private const int WM_PAINT				= 0x000F;
		private const int WM_ERASEBKGND			= 0x0014;
		private const int WM_KEYDOWN			= 0x0100;
		private const int WM_LBUTTONDOWN		= 0x0201;
		private const int WM_THEMECHANGED		= 0x031A;
		private const int OCM_NOTIFY			= 0x204E;
		private const int CCM_SETVERSION		= 0x2007;
		private const int TVM_SETIMAGELIST		= 0x1109;
		private const int TVSIL_STATE			= 2;

		/// <summary>
		/// Codes read from the NMHDR code field of a reflected notification; the W variants are the
		/// Unicode tree-view notifications.
		/// </summary>
		private const int NM_CUSTOMDRAW			= -12;
		private const int TVN_SELCHANGINGW		= -450;
		private const int TVN_ITEMEXPANDINGW	= -454;
		private const int TVN_ITEMEXPANDEDW		= -455;
		private const int TVN_DELETEITEMW		= -458;

		/// <summary>
		/// Custom-draw stages and return flags. Item pre-paint asks for a post-paint call, adds
		/// CDRF_NEWFONT when a font was selected into the item DC, and post-paint returns
		/// CDRF_SKIPDEFAULT.
		/// </summary>
		private const int CDDS_PREPAINT			= 0x00000001;
		private const int CDDS_ITEMPREPAINT		= 0x00010001;
		private const int CDDS_ITEMPOSTPAINT	= 0x00010002;

		private const int CDRF_NEWFONT			= 0x02;
		private const int CDRF_SKIPDEFAULT		= 0x04;
		private const int CDRF_NOTIFYPOSTPAINT	= 0x10;
		private const int CDRF_NOTIFYITEMDRAW	= 0x20;

		/// <summary>
		/// Bits tested in the uItemState field of the custom-draw structure.
		/// </summary>
		private const int CDIS_SELECTED			= 0x01;
		private const int CDIS_FOCUS			= 0x10;
		private const int CDIS_HOT				= 0x40;

		/// <summary>
		/// TVITEM mask bits; TVIS_STATEIMAGEMASK covers the bits that hold a node's state image
		/// index.
		/// </summary>
		private const int TVIF_TEXT				= 0x0001;
		private const int TVIF_STATE			= 0x0008;
		private const int TVIF_HANDLE			= 0x0010;
		private const int TVIS_STATEIMAGEMASK	= 0xF000;

		#region Events
		/// <summary>
		/// Invoked by RaisePropertyChanged with the property that changed, just before the control
		/// is invalidated.
		/// </summary>
		private PropertyChangedHandler2 propertyChanged;

		/// <summary>
		/// allows the owner to draw in the client area to perform custom drawing
		/// </summary>
		private DrawTreeNodeHandler drawNode;

		/// <summary>
		/// Synchronized takes a lock on this instance, so concurrent add and remove calls cannot
		/// lose a subscriber while the delegate is being recombined.
		/// </summary>
		[MethodImpl( MethodImplOptions.Synchronized )]
		public void AddPropertyChanged( PropertyChangedHandler2 value )
		{
			propertyChanged += value;
		}

		[MethodImpl( MethodImplOptions.Synchronized )]
		public void RemovePropertyChanged( PropertyChangedHandler2 value )
		{
			propertyChanged -= value;
		}

		[MethodImpl( MethodImplOptions.Synchronized )]
		public void AddDrawNode( DrawTreeNodeHandler value )
		{
			drawNode += value;
		}

		[MethodImpl( MethodImplOptions.Synchronized )]
		public void RemoveDrawNode( DrawTreeNodeHandler value )
		{
			drawNode -= value;
		}
		#endregion

		// embedded TreeView checkbox image and related handles
		#region Resources
		private static ImageList checkBoxImagelist = null;
		/// <summary>
		/// Kept after the image list is built so SetTreeViewTheme can make a tinted copy for a
		/// disabled control.
		/// </summary>
		private static Bitmap checkBoxBitmap = null;

		/// <summary>
		/// Additional selections made with Ctrl or Shift clicks, held apart from the native
		/// SelectedNode, which the control tracks itself.
		/// </summary>
		private SelectedNodeList selectedNodes;

		/// <summary>
		/// Runs once before the first instance is used, so every TreeViewEx shares the one embedded
		/// check box image list built here.
		/// </summary>
		static TreeViewEx()
		{
			// load our embedded resources
			Assembly assemb = Assembly.GetAssembly(typeof(TreeViewEx));
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager("SharpLibrary.Resources.TreeView", assemb);

			// load up the image strip that will become our imagelist
			checkBoxBitmap = (Bitmap)rm.GetObject("StateImageList");

			// build the ImageList to assign to the TreeView
			ImageList imgList = new ImageList();
			// The image size must be set before AddStrip, because the strip is divided into images
			// of this width.
			imgList.ImageSize = new Size(TreeViewEx.TreeItemHeight, TreeViewEx.TreeItemHeight);
			imgList.Images.AddStrip(checkBoxBitmap);
			checkBoxImagelist = imgList;
		}
		#endregion

		#region Variables
		/// <summary>
		/// The draw flags are set by SetItemColors during an item's pre-paint and read by
		/// HandleItemPostPaint during that same item's post-paint, so they carry per-item state
		/// between the two custom-draw stages.
		/// </summary>
		private bool drawFocused				= false;
		private bool drawSelected				= false;
		private bool drawHot					= false;
		private bool drawPressed				= false;
		private bool drawDisabled				= false;
		/// <summary>
		/// Handle of the item whose icon or label was last pressed; it is drawn as highlighted
		/// until a post-paint of that item resets it.
		/// </summary>
		private IntPtr lastMouseDown			= IntPtr.Zero;
		private ImageList customImageList		= null;
		/// <summary>
		/// With CheckBoxes on, state icon clicks cycle through the three check states here instead
		/// of letting the base control toggle them.
		/// </summary>
		private bool useCheckBoxSelection		= false;
		/// <summary>
		/// Makes the first handle creation build the state image list, and lets SetCustomImageList
		/// apply a list even when the same list is already stored.
		/// </summary>
		private bool stateImageListApplied		= false;
		private ImageStrip imageSource			= null;
		/// <summary>
		/// Hold the Cancel result from the before-expand and before-collapse events; the next
		/// expanded or expanding notification clears both and skips its handler.
		/// </summary>
		private bool collapseCancelled			= false;
		private bool expandCancelled			= false;
		/// <summary>
		/// When set, highlighted items get their background and text painted entirely in the
		/// post-paint stage instead of a plain border.
		/// </summary>
		private GradientBorderPainter nodeBackground = null;
		/// <summary>
		/// While true, a system color change resets every color field below to its system default.
		/// </summary>
		private bool systemColorsUsed			= true;
		private FontStyle nodeFontStyle			= FontStyle.Regular;
		private Color textColor					= SystemColors.ControlText;
		private Color hotBackColor				= ColorUtility.GetLightHighlightColor();
		private Color hotBorderColor			= System.Drawing.SystemColors.Highlight;
		private Color unfocusedSelectionColor	= System.Drawing.SystemColors.Control;
		private Color focusedSelectionColor		= ColorUtility.GetSelectionBackColor();
		private Color selectionBorderColor		= System.Drawing.SystemColors.Highlight;
		private Color disabledTextColor			= System.Drawing.SystemColors.GrayText;
		/// <summary>
		/// Tracks whether BackColor equals SystemColors.Window, so a system color change can
		/// reapply the new window color.
		/// </summary>
		private bool backColorIsWindow			= true;

		internal bool multiSelect				= false;
		private bool useVisualStyles			= false;
		/// <summary>
		/// Theme data for the BUTTON class, used to draw themed check boxes; it is closed on a
		/// theme change and in the finalizer.
		/// </summary>
		private IntPtr themeHandle				= IntPtr.Zero;
		/// <summary>
		/// originalStateImageList is the caller's or embedded state list to return to when enabled
		/// without styles; savedStateImageList is the last theme-drawn list, which is never
		/// promoted to original.
		/// </summary>
		private ImageList originalStateImageList = null;
		private ImageList savedStateImageList	= null;

		/// <summary>
		/// True between a before-expand or before-collapse and its after event, so WM_ERASEBKGND
		/// reaches the base control during the change.
		/// </summary>
		protected bool isExpanding				= false;
		/// <summary>
		/// Each check state set outside a replay is appended, duplicates included. Entries are
		/// replayed in insertion order, so a later entry for a node overrides an earlier one.
		/// </summary>
		protected ArrayList pendingStates		= new ArrayList();
		protected bool isApplyingStates			= false;

		/// <summary>
		/// When true, WM_PAINT is double buffered through HandlePaint and WM_ERASEBKGND is
		/// swallowed.
		/// </summary>
		private bool customPaint				= true;
		private bool selectFirstOnCreate		= false;
		private bool hasCustomOverlay			= false;

		/// <summary>
		/// Back buffer the size of the client area; HandlePaint discards and recreates it when the
		/// control's size changes.
		/// </summary>
		private BitmapCache memBitmap			= null;
		private Graphics memGraphics			= null;

		/// <summary>
		/// A bold or styled font created for a hot item in pre-paint and the font it replaced in
		/// the item DC; post-paint selects the old one back and deletes the created one.
		/// </summary>
		private IntPtr hotFontHandle			= IntPtr.Zero;
		private IntPtr previousFontHandle		= IntPtr.Zero;
		#endregion


		#region ctor and finalizer
		public TreeViewEx()
		{
			// The list receives the tree so it can work with this control's nodes.
			selectedNodes = new SelectedNodeList( this );
		}

		/// <summary>
		/// Releases the native theme data if one was opened, since it is not a managed resource.
		/// </summary>
		~TreeViewEx()
		{
			if( themeHandle != IntPtr.Zero )
			{
				SettingsHelper.CloseThemeData( themeHandle );
			}
		}
		#endregion

		#region System message overrides
		protected override void OnBackColorChanged( EventArgs e )
		{
			base.OnBackColorChanged( e );

			// Records whether the color is the system window color, which OnSystemColorsChanged
			// uses to decide whether to follow it.
			if( this.BackColor == SystemColors.Window )
			{
				backColorIsWindow = true;
				return;
			}

			backColorIsWindow = false;
		}


		/// <summary>
		/// Rebuilds the state images so the check boxes reflect the new enabled state, as a tinted,
		/// grayed or theme-disabled list.
		/// </summary>
		protected override void OnEnabledChanged( EventArgs e )
		{
			base.OnEnabledChanged( e );

			// see if we dealing with a disabled treeview
			this.SetTreeViewTheme( useVisualStyles );
		}


		/// <summary>
		/// Custom colors survive a system color change only when SetUseSystemColors(false) was
		/// called; otherwise all colors are reset.
		/// </summary>
		protected override void OnSystemColorsChanged( EventArgs e )
		{
			base.OnSystemColorsChanged( e );

			if( systemColorsUsed )
			{
				textColor					= SystemColors.ControlText;
				hotBackColor				= ColorUtility.GetLightHighlightColor();
				hotBorderColor				= System.Drawing.SystemColors.Highlight;
				unfocusedSelectionColor		= System.Drawing.SystemColors.Control;
				focusedSelectionColor		= ColorUtility.GetSelectionBackColor();
				selectionBorderColor		= System.Drawing.SystemColors.Highlight;
				disabledTextColor			= System.Drawing.SystemColors.GrayText;

				if( backColorIsWindow )
					this.BackColor = SystemColors.Window;
			}
		}


		/// <summary>
		/// The order of steps matters. Paint messages may be dropped first, a cancelled
		/// before-select returns before the base sees the key or click, a consumed secondary
		/// selection skips the base, custom painting returns before the base, and reflected
		/// notifications are inspected only after base processing.
		/// </summary>
		protected override void WndProc( ref Message message )
		{
			// When BitmapUtility.CanPaint returns false, only the paint messages are dropped.
			if( ( message.Msg == WM_PAINT || message.Msg == WM_ERASEBKGND ) && !BitmapUtility.CanPaint( this ) )
			{
				return;
			}

			// Set to false by HandleSecondarySelections when it consumed the click, either by
			// cycling a check state or by toggling a Ctrl selection.
			bool passTheMessageOn = true;
			
			// check for system theme change messages
			if( message.Msg == WM_THEMECHANGED && themeHandle != IntPtr.Zero )
			{
				SettingsHelper.CloseThemeData( themeHandle );
				themeHandle = IntPtr.Zero;
				SetTreeViewTheme( useVisualStyles );
			}
			
			if( message.Msg == WM_LBUTTONDOWN || message.Msg == WM_KEYDOWN )
			{
				// HandleOnBeforeSelect raises BeforeSelect itself; when a handler cancels, the
				// message is eaten so the native control never moves the selection.
				if( HandleOnBeforeSelect( ref message ) )
				{
					// prevent the selection from happening
					message.Result = IntPtr.Zero;
					return;
				}
			}
			
			// if we're dealing with a WM_LBUTTONDOWN, process the 'special' keys for the secondary selections
			if( message.Msg == WM_LBUTTONDOWN )
			{
				// The click's LParam packs client coordinates, x in the low word and y in the high
				// word.
				Point point = GdiNative.LParamToPoint( message.LParam.ToInt32() );
				passTheMessageOn = HandleSecondarySelections( point );

				// A click that was swallowed above never reaches the base control, so focus is
				// taken explicitly here.
				if( !ContainsFocus )
					Focus();
			}
			
			// the background is painted together with the rest of the control
			if( message.Msg == WM_ERASEBKGND && !isExpanding && customPaint )
			{
				// Swallowing the erase avoids clearing the background separately from the
				// double-buffered paint; during expand or collapse the erase still reaches the
				// base.
				return;
			}

			if( message.Msg == WM_PAINT && customPaint )
			{
				// HandlePaint calls the base procedure itself with a memory DC, so returning here
				// keeps the base from painting a second time.
				HandlePaint( ref message );
				return;
			}

			if( passTheMessageOn )
				base.WndProc( ref message );
			
			// check for reflected notification messages
			if( message.Msg != OCM_NOTIFY )
				return;

			// Only the NMHDR header is marshalled here to read the code; each handler reads the
			// full structure it needs.
			NotifyHeader header = (NotifyHeader)message.GetLParam( typeof(NotifyHeader) );
			switch( header.code )
			{
				case NM_CUSTOMDRAW:
					HandleCustomDraw( ref message );
					break;

				case TVN_SELCHANGINGW:
					HandleNotifyOther( ref message );
					break;

				case TVN_ITEMEXPANDEDW:
					// A cancelled expand or collapse still produces this notification, so the
					// recorded cancel is consumed here and the handler is skipped.
					if( collapseCancelled || expandCancelled )
					{
						collapseCancelled = false;
						expandCancelled = false;
						return;
					}
					HandleNotifyStart( ref message );
					break;

				case TVN_ITEMEXPANDINGW:
					if( collapseCancelled || expandCancelled )
					{
						collapseCancelled = false;
						expandCancelled = false;
						return;
					}
					HandleNotifyEnd( ref message );
					break;

				case TVN_DELETEITEMW:
					HandleDeleteItem( ref message );
					break;
			}
		}
		#endregion

		#region System control overrides
		/// <summary>
		/// Records pressed items and keeps state icon clicks from raising the base MouseDown when
		/// check box selection is active.
		/// </summary>
		protected override void OnMouseDown( System.Windows.Forms.MouseEventArgs e )
		{
			HitTestFlags flags;
			// Only a hit on the icon or label marks the item as pressed; clicks on indent, buttons
			// or empty space leave lastMouseDown as it was.
			IntPtr hTreeItem = HitTestNode( new Point( e.X, e.Y ), out flags );

			// save the treenode that has been clicked since we will need it later
			if( (flags & HitTestFlags.OnIcon) != 0 || (flags & HitTestFlags.OnLabel) != 0 )
				lastMouseDown = hTreeItem;

			// clicks on the state icon are handled by ourself
			bool callBase = true;
			if( base.CheckBoxes && useCheckBoxSelection && (flags & HitTestFlags.OnStateIcon) != 0 )
				callBase = false;

			if( callBase )
				base.OnMouseDown( e );
		}

		/// <summary>
		/// The order matters: the state image list is built once, then queued check states are
		/// replayed because they need native item handles, then the control version is set, the
		/// first node selected and the image strip applied.
		/// </summary>
		protected override void OnHandleCreated( EventArgs e )
		{
			base.OnHandleCreated( e );

			if( !stateImageListApplied )
			{
				this.SetTreeViewTheme( useVisualStyles );
				stateImageListApplied = true;
			}

			// did we have outstanding states that have been set before we were created? If so, apply them
			RestoreCheckStates();

			// use version 5 of the common controls
			GdiNative.SendMessage( this.Handle, CCM_SETVERSION, 5, 0 );

			// automatically select the first node
			if( selectFirstOnCreate && this.Nodes.Count > 0 )
			{
				TreeNode node = this.Nodes[0];
				this.SelectedNode = node;
			}

			// The image list is regenerated from the strip whenever the strip has at least one
			// frame.
			if( imageSource != null && imageSource.GetFrameCount() > 0 )
			{
				this.ImageList = imageSource.ToImageList();
			}
		}

		/// <summary>
		/// Extra selections are painted with the unfocused or focused selection color, so they must
		/// repaint when focus leaves.
		/// </summary>
		protected override void OnLostFocus( EventArgs e )
		{
			base.OnLostFocus( e );

			if( multiSelect )
				RedrawSelectedNodes();
		}

		/// <summary>
		/// Repaints extra selections so they switch back to the focused selection color.
		/// </summary>
		protected override void OnGotFocus( EventArgs e )
		{
			base.OnGotFocus( e );

			if( multiSelect )
				RedrawSelectedNodes();
		}

		/// <summary>
		/// The flag is raised before subscribers run, and Cancel is read afterwards, so a
		/// subscriber's cancel is captured for the expanded or expanding notification.
		/// </summary>
		protected override void OnBeforeExpand( TreeViewCancelEventArgs e )
		{
			isExpanding = true;
			base.OnBeforeExpand( e );
			this.expandCancelled = e.Cancel;
		}

		/// <summary>
		/// Clears the expand flag after subscribers run, so later erase messages are swallowed
		/// again.
		/// </summary>
		protected override void OnAfterExpand(TreeViewEventArgs e)
		{
			base.OnAfterExpand( e );
			isExpanding = false;
		}

		protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
		{
			isExpanding = true;
			base.OnBeforeCollapse( e );
			this.collapseCancelled = e.Cancel;
		}

		protected override void OnAfterCollapse( TreeViewEventArgs e )
		{
			base.OnAfterCollapse( e );
			isExpanding = false;
		}

		/// <summary>
		/// Drops extra selections whose nodes have left the tree, then repaints everything so old
		/// and new highlights are redrawn.
		/// </summary>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect( e );
			UpdateSelectedNodes();
			this.Invalidate();
		}

		/// <summary>
		/// Invalidates even without subscribers, so every changed property is reflected on screen.
		/// </summary>
		protected virtual void RaisePropertyChanged( TreeViewProperty property )
		{
			// check to see if anyone has subscribed to our event (all events must be null-checked)
			if( propertyChanged != null )
				propertyChanged( this, property );

			this.Invalidate();
		}
		#endregion

		#region System message notifier functions
		/// <summary>
		/// Called from post-paint only when SetHasCustomOverlay(true) was set, after borders and
		/// images are drawn.
		/// </summary>
		protected virtual void DrawNode( Graphics g, TreeNode node, Rectangle bounds, bool selected )
		{
			if( drawNode != null )
				drawNode( this, g, node, bounds, selected );
		}

		/// <summary>
		/// Virtual hooks for derived trees; a zero result lets the native control continue with the
		/// expansion or selection change.
		/// </summary>
		protected virtual void HandleNotifyStart( ref Message m )
		{
			m.Result = IntPtr.Zero;
		}

		protected virtual void HandleNotifyEnd( ref Message m )
		{
			m.Result = IntPtr.Zero;
		}

		protected virtual void HandleNotifyOther( ref Message m )
		{
			m.Result = IntPtr.Zero;
		}
		#endregion

		#region Properties
		public GradientBorderPainter GetNodeBackground()
		{
			return nodeBackground;
		}

		public void SetNodeBackground( GradientBorderPainter value )
		{
			if( nodeBackground != value )
			{
				nodeBackground = value;
				RaisePropertyChanged( TreeViewProperty.NodeBackground );
			}
		}

		public bool GetHasCustomOverlay()
		{
			return hasCustomOverlay;
		}

		public void SetHasCustomOverlay( bool value )
		{
			if( hasCustomOverlay != value )
			{
				hasCustomOverlay = value;
				RaisePropertyChanged( TreeViewProperty.HasCustomOverlay );
			}
		}

		public virtual ImageStrip GetImageList()
		{
			return imageSource;
		}

		/// <summary>
		/// Converts the strip into a WinForms ImageList for the base control; post-paint also draws
		/// the strip's frames itself beside each label.
		/// </summary>
		public virtual void SetImageSource( ImageStrip value )
		{
			if( imageSource != value )
			{
				imageSource = value;

				if( imageSource != null )
					base.ImageList = imageSource.ToImageList();
				else
					base.ImageList = null;

				RaisePropertyChanged( TreeViewProperty.ImageSource );
			}
		}

		public bool GetUseVisualStyles()
		{
			return useVisualStyles;
		}

		/// <summary>
		/// The image lists are rebuilt only where theming is available; elsewhere only the flag
		/// changes.
		/// </summary>
		public void SetUseVisualStyles( bool value )
		{
			if( useVisualStyles != value )
			{
				useVisualStyles = value;

				if( GdiNative.IsThemingAvailable() )
					this.SetTreeViewTheme( value );

				RaisePropertyChanged( TreeViewProperty.UseVisualStyles );
			}
		}


		/// <summary>
		/// gets the main display color used for disabled treenode text drawing
		/// </summary>
		public Color GetDisabledTextColor()
		{
			return disabledTextColor;
		}

		public void SetDisabledTextColor( Color value )
		{
			if( disabledTextColor != value )
			{
				disabledTextColor = value;
				RaisePropertyChanged( TreeViewProperty.DisabledTextColor );
			}
		}
		/// <summary>
		/// Follows the WinForms ShouldSerialize naming convention: true only when the color differs
		/// from SystemColors.GrayText.
		/// </summary>
		private bool ShouldSerializeDisabledTextColor()
		{
			return disabledTextColor != SystemColors.GrayText;
		}
		/// <summary>
		/// Resets the field directly, so no property-changed callback is raised for this color.
		/// </summary>
		private void ResetDisabledTextColor()
		{
			disabledTextColor = SystemColors.GrayText;
		}


		public Color GetUnfocusedSelectionColor()
		{
			return unfocusedSelectionColor;
		}

		public void SetUnfocusedSelectionColor( Color value )
		{
			if( unfocusedSelectionColor != value )
			{
				unfocusedSelectionColor = value;
				RaisePropertyChanged( TreeViewProperty.UnfocusedSelectionColor );
			}
		}
		private bool ShouldSerializeUnfocusedSelectionColor()
		{
			return unfocusedSelectionColor != SystemColors.Control;
		}
		private void ResetUnfocusedSelectionColor()
		{
			this.SetUnfocusedSelectionColor( SystemColors.Control );
		}


		/// <summary>
		/// Returns the selection background used for focused items, the value set by
		/// SetFocusedSelectionColor.
		/// </summary>
		public Color GetOptimizeMemoryUsage()
		{
			return focusedSelectionColor;
		}

		public void SetFocusedSelectionColor( Color value )
		{
			if( focusedSelectionColor != value )
			{
				focusedSelectionColor = value;
				RaisePropertyChanged( TreeViewProperty.FocusedSelectionColor );
			}
		}
		private bool ShouldSerializeFocusedSelectionColor()
		{
			return focusedSelectionColor != ColorUtility.GetSelectionBackColor();
		}
		private void ResetFocusedSelectionColor()
		{
			this.SetFocusedSelectionColor( ColorUtility.GetSelectionBackColor() );
		}


		/// <summary>
		/// Returns the border color drawn around highlighted items, the value set by
		/// SetSelectionBorderColor.
		/// </summary>
		public Color GetExpandOnHandleCreated()
		{
			return selectionBorderColor;
		}

		public void SetSelectionBorderColor( Color value )
		{
			if( selectionBorderColor != value )
			{
				selectionBorderColor = value;
				RaisePropertyChanged( TreeViewProperty.SelectionBorderColor );
			}
		}
		private bool ShouldSerializeSelectionBorderColor()
		{
			return selectionBorderColor != System.Drawing.SystemColors.Highlight;
		}
		private void ResetSelectionBorderColor()
		{
			this.SetSelectionBorderColor( System.Drawing.SystemColors.Highlight );
		}


		public bool GetUseSystemColors()
		{
			return systemColorsUsed;
		}

		public void SetUseSystemColors( bool value )
		{
			if( systemColorsUsed != value )
			{
				systemColorsUsed = value;
				RaisePropertyChanged( TreeViewProperty.UseSystemColors );
			}
		}


		public bool GetSelectFirstOnCreate()
		{
			return selectFirstOnCreate;
		}

		public void SetSelectFirstOnCreate( bool value )
		{
			if( selectFirstOnCreate != value )
			{
				selectFirstOnCreate = value;
				RaisePropertyChanged( TreeViewProperty.SelectFirstOnCreate );
			}
		}


		public ImageList GetCustomImageList()
		{
			return customImageList;
		}

		/// <summary>
		/// A null value installs the embedded check box list. The original list is updated only for
		/// a caller's list while the control is enabled, so disabled substitutes never replace it;
		/// passing null while enabled also clears it. With visual styles on, any list other than
		/// the last theme-drawn one triggers a re-theme. That re-theme ends by passing its own new
		/// list here, and because that list equals savedStateImageList, the recursion stops after
		/// one level.
		/// </summary>
		public void SetCustomImageList( ImageList value )
		{
			if( customImageList != value || !stateImageListApplied )
			{
				if( value != null )
				{
					customImageList = value;

					if( this.IsHandleCreated )
						this.ApplyStateImageList( value );
				}
				else
				{
					customImageList = checkBoxImagelist;
					ApplyStateImageList( checkBoxImagelist );
				}

				if( value != savedStateImageList && value != checkBoxImagelist && this.Enabled )
					originalStateImageList = value;

				if( value != savedStateImageList && useVisualStyles && GdiNative.IsThemingAvailable() )
					this.SetTreeViewTheme( useVisualStyles );

				RaisePropertyChanged( TreeViewProperty.CustomImageList );
			}
		}


		public bool GetUseCheckBoxSelection()
		{
			return useCheckBoxSelection;
		}

		public void SetUseCheckBoxSelection( bool value )
		{
			if( useCheckBoxSelection != value )
			{
				useCheckBoxSelection = value;
				RaisePropertyChanged( TreeViewProperty.UseCheckBoxSelection );
			}
		}


		public FontStyle GetNodeFontStyle()
		{
			return nodeFontStyle;
		}

		public void SetNodeFontStyle( FontStyle value )
		{
			if( nodeFontStyle != value )
			{
				nodeFontStyle = value;
				RaisePropertyChanged( TreeViewProperty.NodeFontStyle );
			}
		}


		public Color GetTextColor()
		{
			return textColor;
		}

		public void SetTextColor( Color value )
		{
			if( textColor != value )
			{
				textColor = value;
				RaisePropertyChanged( TreeViewProperty.TextColor );
			}
		}
		private bool ShouldSerializeTextColor()
		{
			return textColor != SystemColors.ControlText;
		}
		private void ResetTextColor()
		{
			this.SetTextColor( SystemColors.ControlText );
		}


		public Color GetHotBackColor()
		{
			return hotBackColor;
		}

		public void SetHotBackColor( Color value )
		{
			if( hotBackColor != value )
			{
				hotBackColor = value;
				RaisePropertyChanged( TreeViewProperty.HotBackColor );
			}
		}
		private bool ShouldSerializeHotBackColor()
		{
			return hotBackColor != ColorUtility.GetLightHighlightColor();
		}
		private void ResetHotBackColor()
		{
			this.SetHotBackColor( ColorUtility.GetLightHighlightColor() );
		}


		public Color GetHotBorderColor()
		{
			return hotBorderColor;
		}

		public void SetHotBorderColor( Color value )
		{
			if( hotBorderColor != value )
			{
				hotBorderColor = value;
				RaisePropertyChanged( TreeViewProperty.HotBorderColor );
			}
		}
		private bool ShouldSerializeHotBorderColor()
		{
			return hotBorderColor != System.Drawing.SystemColors.Highlight;
		}
		private void ResetHotBorderColor()
		{
			this.SetHotBorderColor( System.Drawing.SystemColors.Highlight );
		}


		public bool GetCustomPaint()
		{
			return customPaint;
		}

		public void SetCustomPaint( bool value )
		{
			if( customPaint != value )
			{
				customPaint = value;
				RaisePropertyChanged( TreeViewProperty.CustomPaint );
			}
		}


		/// <summary>
		/// Returns the multi-selection flag, the value set by SetMultiSelect.
		/// </summary>
		public virtual bool GetShowCheckBoxes()
		{
			return multiSelect;
		}

		public virtual void SetMultiSelect( bool value )
		{
			if( multiSelect != value )
			{
				multiSelect = value;
				RaisePropertyChanged( TreeViewProperty.MultiSelect );
			}
		}


		/// <summary>
		/// Prunes nodes that left the tree before handing the list out.
		/// </summary>
		public SelectedNodeList GetSelectedNodes()
		{
			UpdateSelectedNodes();
			return selectedNodes;
		}
		#endregion


		#region Node states
		/// <summary>
		/// Reading the handle inside try works as a probe; if it throws, the call returns without
		/// updating the native item or the queue. The state value becomes the state image index
		/// through GdiNative, so each NodeCheckState value selects the image slot with the same
		/// number.
		/// </summary>
		public void SetNodeState( TreeNode node, NodeCheckState state )
		{
			try
			{
				IntPtr handle = node.Handle;
			}
			catch( Exception )
			{
				return;
			}

			NativeTreeItem item = default(NativeTreeItem);
			item.hItem = node.Handle;
			item.mask = TVIF_HANDLE | TVIF_STATE;
			item.stateMask = TVIS_STATEIMAGEMASK;
			item.state = GdiNative.IndexToStateImageMask( (int)state );
			GdiNative.SendMessage( this.Handle, TreeViewMessage.SetItem, 0, ref item );

			// remember the state so that it can be applied again once the handle is created
			if( !isApplyingStates )
				pendingStates.Add( new TreeNodeState( node, state ) );
		}

		/// <summary>
		/// Returns the default NodeCheckState when the node handle cannot be read; otherwise the
		/// state image bits are read back and converted to an index.
		/// </summary>
		public NodeCheckState GetNodeState( TreeNode node )
		{
			try
			{
				IntPtr handle = node.Handle;
			}
			catch( Exception )
			{
				return default(NodeCheckState);
			}

			NativeTreeItem item = default(NativeTreeItem);
			item.hItem = node.Handle;
			item.mask = TVIF_HANDLE | TVIF_STATE;
			item.stateMask = TVIS_STATEIMAGEMASK;
			GdiNative.SendMessage( this.Handle, TreeViewMessage.GetItem, 0, ref item );

			int stateIndex = GdiNative.StateImageMaskToIndex( item.state );
			return (NodeCheckState)stateIndex;
		}
		#endregion


		#region Drawing
		/// <summary>
		/// Returns Rectangle.Empty when the handle does not map to a node of this tree.
		/// </summary>
		protected Rectangle GetNodeTextBounds( IntPtr hTreeItem )
		{
			// convert to a treenode
			TreeNode node = TreeNode.FromHandle( this, hTreeItem );
			if( node != null )
				return node.Bounds;
			return Rectangle.Empty;
		}

		/// <summary>
		/// Allocates a native buffer for 1024 characters; with 2-byte system characters that is
		/// 2048 bytes. Longer labels come back cut to the buffer, and the buffer is freed after the
		/// string is copied.
		/// </summary>
		protected string GetNodeText( IntPtr hTreeItem )
		{
			NativeTreeItem item = default(NativeTreeItem);
			item.hItem = hTreeItem;
			item.mask = TVIF_TEXT;
			item.cchTextMax = 1024;
			item.pszText = Marshal.AllocHGlobal( 1024 * Marshal.SystemDefaultCharSize );

			GdiNative.SendMessage( this.Handle, TreeViewMessage.GetItem, 0, ref item );

			string text = Marshal.PtrToStringAuto( item.pszText );
			Marshal.FreeHGlobal( item.pszText );
			return text;
		}

		// treeview hit test since TreeView.GetNodeAt(x,y) doesnt check if mouse is on the node or not
		// returns the treenode handle or IntPtr.Zero on failure
		protected IntPtr HitTestNode( Point point, out HitTestFlags flags )
		{
			// The flags stay Nowhere whenever no item is hit, even if the control reports some
			// other area.
			flags = HitTestFlags.Nowhere;

			NativeHitTestInfo info = default(NativeHitTestInfo);
			info.pt.x = point.X;
			info.pt.y = point.Y;

			IntPtr retHandle = (IntPtr)GdiNative.SendMessage( this.Handle, TreeViewMessage.HitTest, 0, ref info );
			if( retHandle != IntPtr.Zero )
				flags = info.flags;
			return retHandle;
		}

		/// <summary>
		/// Passing null sends a zero handle, which removes the state image list from the native
		/// control.
		/// </summary>
		protected void ApplyStateImageList( ImageList imageList )
		{
			IntPtr hImageList = IntPtr.Zero;
			if( imageList != null )
				hImageList = imageList.Handle;

			GdiNative.SendMessage( this.Handle, TVM_SETIMAGELIST, TVSIL_STATE, hImageList );
		}

		/// <summary>
		/// BeginPaint and EndPaint always run as a pair, even when the update area or control is
		/// empty. The tree view paints into the DC given in WParam, so the base draws into the back
		/// buffer, which is then copied to the screen in one step to avoid flicker.
		/// </summary>
		private void HandlePaint( ref Message m )
		{
			NativePaintStruct paintStruct = default(NativePaintStruct);
			GdiNative.BeginPaint( this.Handle, ref paintStruct );

			if( paintStruct.rcPaint.Width != 0 && paintStruct.rcPaint.Height != 0 && Width > 0 && Height > 0 )
			{
				if( memBitmap != null )
				{
					// did the bitmap stored in the graphics class become useless due to a resize?
					if( Width != memBitmap.GetBitmap().Width || Height != memBitmap.GetBitmap().Height )
					{
						// destroy our backbuffer because the size has changed and build a new one
						memBitmap.Release();
						memBitmap = null;
					}
				}
				
				Graphics realGraphics = Graphics.FromHdc( paintStruct.hdc );

				if( memBitmap == null )
					this.CreateDoubleBufferedGraphics( realGraphics );
				
				// let the treeview paint into our memory graphics
				Graphics graphics = memGraphics;
				IntPtr hdc = graphics.GetHdc();
				m.WParam = hdc;
				base.WndProc( ref m );
				graphics.ReleaseHdc( hdc );

				// copy over our memory DC
				memBitmap.DrawTo( realGraphics, 0, 0 );
				realGraphics.Dispose();
			}
			GdiNative.EndPaint( this.Handle, ref paintStruct );
		}

		private void CreateDoubleBufferedGraphics( Graphics realGraphics )
		{
			memBitmap = new BitmapCache();
			memGraphics = memBitmap.GetGraphics( this.Width, this.Height, realGraphics );
		}

		/// <summary>
		/// Notifications from any window other than this tree are ignored. Prepaint asks for
		/// per-item notifications, and the return value is always false.
		/// </summary>
		private bool HandleCustomDraw( ref Message m )
		{
			m.Result = IntPtr.Zero;
			NativeCustomDraw drawStruct = (NativeCustomDraw)m.GetLParam( typeof(NativeCustomDraw) );

			if( (IntPtr)drawStruct.nmcd.hdr.hwndFrom != this.Handle )
				return false;

			switch( drawStruct.nmcd.dwDrawStage )
			{
				case CDDS_PREPAINT:
					m.Result = new IntPtr( CDRF_NOTIFYITEMDRAW );
					break;

				case CDDS_ITEMPREPAINT:
					this.SetItemColors( ref m );
					break;

				case CDDS_ITEMPOSTPAINT:
					this.HandleItemPostPaint( ref m );
					break;
			}

			return false;
		}


		/// <summary>
		/// Color priority runs disabled, then hot, then selected or focused. For example, a
		/// disabled item under the mouse gets the hot colors, because the hot branch overwrites the
		/// disabled ones and returns early. A hot item that is also selected keeps the hot colors
		/// too.
		/// </summary>
		private void SetItemColors( ref Message m )
		{
			NativeCustomDraw drawStruct = (NativeCustomDraw)m.GetLParam( typeof(NativeCustomDraw) );

			drawFocused		= false;
			drawSelected	= false;
			drawHot			= false;

			IntPtr hTreeItem = (IntPtr)drawStruct.nmcd.dwItemSpec;

			// is it focused?
			if( ( drawStruct.nmcd.uItemState & CDIS_FOCUS ) != 0 )
				drawFocused = true;

			// is it selected?
			if( ( drawStruct.nmcd.uItemState & CDIS_SELECTED ) != 0 )
				drawSelected = true;

			// is it one of our additional selections?
			if( multiSelect && !drawSelected )
				drawSelected = SelectedContainsTreeNode( TreeNode.FromHandle( this, hTreeItem ) );

			// is the mouse over it?
			if( ( drawStruct.nmcd.uItemState & CDIS_HOT ) != 0 )
				drawHot = true;

			// has it been clicked?
			drawPressed = lastMouseDown != IntPtr.Zero && lastMouseDown == hTreeItem;

			// is the control disabled?
			drawDisabled = !this.Enabled;

			if( drawFocused || drawSelected || drawHot || drawPressed || drawDisabled )
			{
				Color backColor = Color.Empty;
				Color foreColor = Color.Empty;

				if( drawDisabled )
				{
					backColor = this.BackColor;
					foreColor = disabledTextColor;
				}

				if( drawHot )
				{
					backColor = hotBackColor;
					foreColor = textColor;

					// check for a non-regular font
					bool useHotFont = ( nodeFontStyle != FontStyle.Regular );
					if( useHotFont )
					{
						// ToHfont creates a separate GDI font that outlives the disposed Font; it
						// is deleted in post-paint after the previous font is selected back.
						using( Font font = new Font( this.Font.Name, this.Font.SizeInPoints, nodeFontStyle ) )
						{
							hotFontHandle = font.ToHfont();
							previousFontHandle = GdiNative.SelectObject( drawStruct.nmcd.hdc, hotFontHandle );
						}
					}

					drawStruct.clrText = ColorUtility.ToColorRef( foreColor.R, foreColor.G, foreColor.B );
					drawStruct.clrTextBk = ColorUtility.ToColorRef( backColor.R, backColor.G, backColor.B );
					Marshal.StructureToPtr( drawStruct, m.LParam, true );

					if( useHotFont )
					{
						m.Result = new IntPtr( CDRF_NOTIFYPOSTPAINT | CDRF_NEWFONT );
						return;
					}
					m.Result = new IntPtr( CDRF_NOTIFYPOSTPAINT );
					return;
				}

				// if the selected node has focus give it the proper bg colors
				if( drawFocused || drawSelected || drawPressed )
				{
					foreColor = this.ForeColor;

					// Selected items use the unfocused color only when the tree lacks focus and
					// HideSelection is off; otherwise they use the focused selection color.
					if( drawSelected && !this.Focused && !this.HideSelection )
						backColor = unfocusedSelectionColor;
					else
						backColor = focusedSelectionColor;
				}
				drawStruct.clrText = ColorUtility.ToColorRef( foreColor.R, foreColor.G, foreColor.B );
				drawStruct.clrTextBk = ColorUtility.ToColorRef( backColor.R, backColor.G, backColor.B );
				Marshal.StructureToPtr( drawStruct, m.LParam, true );

				m.Result = new IntPtr( CDRF_NOTIFYPOSTPAINT );
				return;
			}

			// if we are drawing any additional feedback we need the postpaint
			if( imageSource != null || hasCustomOverlay )
				m.Result = new IntPtr( CDRF_NOTIFYPOSTPAINT );
		}

		/// <summary>
		/// Restores the item DC's font first, then draws over the label that the control has
		/// already painted. Highlighted items get either the background painter plus redrawn text
		/// or a one-pixel border, node images go left of the label, and the owner overlay comes
		/// last.
		/// </summary>
		private void HandleItemPostPaint( ref Message m )
		{
			NativeCustomDraw drawStruct = (NativeCustomDraw)m.GetLParam( typeof(NativeCustomDraw) );
			IntPtr itemSpec = (IntPtr)drawStruct.nmcd.dwItemSpec;
			Rectangle tvItemBounds = GetNodeTextBounds( itemSpec );

			if( hotFontHandle != IntPtr.Zero )
			{
				GdiNative.SelectObject( drawStruct.nmcd.hdc, previousFontHandle );
				GdiNative.DeleteObject( hotFontHandle );
				hotFontHandle = IntPtr.Zero;
			}

			// get a .NET graphics to use
			Graphics tvGraphics = Graphics.FromHdc( drawStruct.nmcd.hdc );

			bool highlighted = drawFocused || drawSelected || drawPressed;
			TreeNode tNode = TreeNode.FromHandle(this, itemSpec);

			// with a background painter we do all our own drawing
			if( nodeBackground != null )
			{
				if( highlighted )
				{
					bool reallyFocused = this.Enabled;
					if( !this.Focused )
						reallyFocused = false;

					using( Brush bgBrush = new SolidBrush( this.BackColor ) )
						tvGraphics.FillRectangle( bgBrush, tvItemBounds );
					nodeBackground.Paint( tvGraphics, tvItemBounds, reallyFocused );

					Color nodeTextColor = this.ForeColor;
					if( !this.Enabled )
						nodeTextColor = this.GetDisabledTextColor();
					TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;
					// Text starts 2 pixels right of the label's left edge so it does not touch the
					// painted background's border.
					Rectangle textBounds = new Rectangle( tvItemBounds.Left + 2, tvItemBounds.Top, tvItemBounds.Width, tvItemBounds.Height );
					GdiTextHelper.DrawText( tvGraphics, tNode.Text, this.Font, textBounds, nodeTextColor, flags );
					if( drawPressed )
						lastMouseDown = IntPtr.Zero;
				}
			}

			if( imageSource != null )
			{
				// Each image is placed 3 pixels left of the label. For a 16-pixel-wide frame and a
				// label starting at x=40, the image rectangle starts at 40-(3+16)=21.
				int checkBoxIndent = 3;
				int imageSlotWidth = checkBoxIndent;
				if( tNode != null )
				{
					int imageIndex = tNode.ImageIndex;
					if( highlighted && tNode.SelectedImageIndex != -1 )
						imageIndex = tNode.SelectedImageIndex;
					// Nodes without an image index fall back to frame 0; an index past the strip's
					// frame count draws nothing.
					if( imageIndex == -1 )
						imageIndex = 0;

					if( imageIndex != -1 && imageIndex < imageSource.GetFrameCount() )
					{
						Rectangle imageRect = new Rectangle( ( tvItemBounds.Left - ( imageSlotWidth + imageSource.GetFrameSize().Width ) ), tvItemBounds.Top, imageSource.GetFrameSize().Width, imageSource.GetFrameSize().Height );
						using( Brush bgBrush = new SolidBrush( this.BackColor ) )
							tvGraphics.FillRectangle( bgBrush, imageRect );

						// Disabled trees draw the frame through BitmapUtility.DrawImage with the
						// same 0.4 factor that SetTreeViewTheme uses for grayed state images.
						if( Enabled )
							imageSource.DrawFrameInRect( tvGraphics, imageRect, imageIndex );
						else
							BitmapUtility.DrawImage( tvGraphics, imageSource.GetFrame( imageIndex ), imageRect.Left, imageRect.Top, 0.4 );
					}
				}
			}


			// standard selection drawing
			if( nodeBackground == null )
			{
				if( highlighted )
				{
					Color btnColor;
					if( drawSelected && !this.Focused && !this.HideSelection )
						btnColor = unfocusedSelectionColor;
					else
						btnColor = selectionBorderColor;

					// Width and height are reduced by one because DrawRectangle covers one extra
					// pixel; a 60x16 label gets its border at x to x+59.
					using( Pen borderPen = new Pen( btnColor ) )
						tvGraphics.DrawRectangle( borderPen, tvItemBounds.Left, tvItemBounds.Top, tvItemBounds.Width - 1, tvItemBounds.Height - 1 );

					if( drawPressed )
						lastMouseDown = IntPtr.Zero;
				}
				else if( drawHot && nodeFontStyle == FontStyle.Regular )
				{
					using( Pen hotPen = new Pen( hotBorderColor ) )
						tvGraphics.DrawRectangle( hotPen, tvItemBounds.Left, tvItemBounds.Top, tvItemBounds.Width - 1, tvItemBounds.Height - 1 );
				}
			}

			// render any additional feedback
			if( hasCustomOverlay )
				DrawNode( tvGraphics, tNode, tvItemBounds, highlighted );


			Marshal.StructureToPtr( drawStruct, m.LParam, true );
			// Skip-default tells the control not to draw anything further for this item.
			m.Result = new IntPtr( CDRF_SKIPDEFAULT );
		}

		/// <summary>
		/// Cycles unchecked to checked, checked to mixed and mixed to unchecked; any other value is
		/// left unchanged.
		/// </summary>
		private void CycleNodeState( IntPtr hTreeItem )
		{
			TreeNode tNode = TreeNode.FromHandle( this, hTreeItem );
			NodeCheckState itemState = this.GetNodeState( tNode );

			if( itemState == NodeCheckState.Unchecked )
				SetNodeState( tNode, NodeCheckState.Checked );
			else if( itemState == NodeCheckState.Checked )
				SetNodeState( tNode, NodeCheckState.Mixed );
			else if( itemState == NodeCheckState.Mixed )
				SetNodeState( tNode, NodeCheckState.Unchecked );
		}


		private void RestoreCheckStates()
		{
			// The flag keeps SetNodeState from re-queuing each replayed entry; because the loop
			// reads Count on each pass, re-queuing would keep extending the loop.
			isApplyingStates = true;
			for( int i = 0; i < pendingStates.Count; i++ )
			{
				TreeNodeState state = (TreeNodeState)pendingStates[i];
				SetNodeState( state.GetTreeNode(), state.GetNodeState() );
			}
			isApplyingStates = false;
		}
		#endregion

		#region System message handlers

		/// <summary>
		/// Ctrl and Shift are compared with ==, so Ctrl+Shift matches neither and clears the extra
		/// selections. Shift builds a range and still passes the click on, so the native selection
		/// also moves. Ctrl toggles one node and swallows the click.
		/// </summary>
		private bool HandleSecondarySelections( Point point )
		{
			bool sendTheMessageOn = true;

			HitTestFlags flags;
			IntPtr hTreeItem = HitTestNode( point, out flags );

			// The state icon branch raises BeforeCheck and AfterCheck by hand because the click
			// never reaches the base control.
			if( base.CheckBoxes && useCheckBoxSelection && customImageList != null && ( flags & HitTestFlags.OnStateIcon ) != 0 )
			{
				// we want to cancel base's handling of this 
				TreeNode tNode = TreeNode.FromHandle( this, hTreeItem );
				TreeViewCancelEventArgs e = new TreeViewCancelEventArgs( tNode, false, TreeViewAction.ByMouse );
				base.OnBeforeCheck( e );

				if( !e.Cancel )
				{
					CycleNodeState( hTreeItem );
					base.OnAfterCheck( new TreeViewEventArgs( tNode, TreeViewAction.ByMouse ) );
				}

				// dont let the message through
				sendTheMessageOn = false;
			}
			else if( multiSelect )
			{
				bool controlPressed	= ( Control.ModifierKeys == Keys.Control );
				bool shiftPressed	= ( Control.ModifierKeys == Keys.Shift );
				// Shift counts even when the click misses an item; the node is then null and
				// HandleRangeSelection only clears the list.
				bool drawTheNode	= ( ( flags & HitTestFlags.OnItem ) != 0 && controlPressed ) || shiftPressed;


				if( drawTheNode && shiftPressed )
				{
					// get the node that was clicked
					TreeNode node = TreeNode.FromHandle( this, hTreeItem );
					HandleRangeSelection( node );
				}
				else if( drawTheNode && controlPressed )
				{
					// The first Ctrl click seeds the list with the native selection, so that node
					// stays highlighted alongside the toggled one.
					if( selectedNodes.Count == 0 )
					{
						TreeNode selectedNode = this.SelectedNode;
						if( selectedNode != null )
							selectedNodes.AddNode( selectedNode );
					}

					// get the node that was clicked
					TreeNode node = TreeNode.FromHandle( this, hTreeItem );

					// hot node to hold our triggered event parameter
					TreeNode triggerNode = null;

					// toggle the selection of the node
					if( selectedNodes.ContainsNode( node ) )
						selectedNodes.RemoveNode( node );
					else
					{
						selectedNodes.AddNode( node );
						triggerNode = node;
					}

					// force a redraw of this specific node
					this.Invalidate( GetNodeTextBounds( hTreeItem ) );

					// we are doing our own multiselect so manually throw the base class event
					if( triggerNode != null )
						base.OnAfterSelect( new TreeViewEventArgs( triggerNode, TreeViewAction.ByMouse ) );

					sendTheMessageOn = false;
				}
				else
				{
					RemoveAndInvalidateStrayNodes();
				}

			}
			else if( !multiSelect )
			{
				// make sure all other selections are erased
				RemoveAndInvalidateStrayNodes();
			}

			return sendTheMessageOn;
		}

		/// <summary>
		/// Reference comparison over the whole list, so the cost grows with the number of extra
		/// selections.
		/// </summary>
		private bool SelectedContainsTreeNode( TreeNode node )
		{
			for( int i = 0; i < selectedNodes.Count; i++ )
			{
				if( node == selectedNodes[i] )
					return true;
			}
			return false;	// did not found the node in our additional selections
		}

		/// <summary>
		/// Always removes index 0 until empty, invalidating only nodes still attached to a tree.
		/// </summary>
		private void RemoveAndInvalidateStrayNodes()
		{
			while( selectedNodes.Count != 0 )
			{
				TreeNode tNode = (TreeNode)selectedNodes[0];
				selectedNodes.RemoveNode( tNode );

				TreeView tView = tNode.TreeView;
				if( tView != null && tNode != null )
					this.Invalidate( GetNodeTextBounds( tNode.Handle ) );
			}
		}

		/// <summary>
		/// Collects detached nodes first and removes them in a second pass, because removing while
		/// indexing forward would skip the entry after each removal.
		/// </summary>
		private void UpdateSelectedNodes()
		{
			ArrayList nullOutNodes = new ArrayList();
			for( int i = 0; i < selectedNodes.Count; i++ )
			{
				TreeNode tn = selectedNodes[i];
				TreeView tView = tn.TreeView;
				if( tView == null )	// has my node disappeared and the treeview reference is null?
				{
					if( tn != null )
						nullOutNodes.Add( tn );
				}
			}

			for( int i = 0; i < nullOutNodes.Count; i++ )
			{
				TreeNode tn = (TreeNode)nullOutNodes[i];
				selectedNodes.RemoveNode( tn );
			}
		}

		private void RedrawSelectedNodes()
		{
			for( int i = 0; i < selectedNodes.Count; i++ )
			{
				TreeNode tNode = selectedNodes[i];
				this.Invalidate( GetNodeTextBounds( tNode.Handle ) );
			}
		}

		/// <summary>
		/// Orders the anchor and clicked node by their on-screen Top, then walks downward, adding
		/// each node along the way. For example, with an expanded A holding A1 and A2 followed by
		/// B, anchoring A and shift-clicking B adds A, A1, A2, then steps to A's next sibling B and
		/// ends, so the result is A, A1, A2, B.
		/// </summary>
		private void HandleRangeSelection( TreeNode newSelectedNode )
		{
			// invalidate our selected nodes
			RemoveAndInvalidateStrayNodes();

			if( newSelectedNode == null || this.SelectedNode == null )
				return;

			Rectangle selectedRect = this.SelectedNode.Bounds;
			Rectangle newRect = newSelectedNode.Bounds;

			// get the nodes with the top and bottom set appropriately
			TreeNode topNode = null, bottomNode = null;
			if( newRect.Top >= selectedRect.Top )
			{
				topNode = this.SelectedNode;
				bottomNode = newSelectedNode;
			}
			else
			{
				topNode = newSelectedNode;
				bottomNode = this.SelectedNode;
			}

			// Clicking the anchor itself adds it once and stops.
			if( topNode.Handle == bottomNode.Handle )
			{
				selectedNodes.AddNode( newSelectedNode );
				return;
			}

			// starting with the top node, walk down until we find the bottom node. Every node on the way gets selected.
			bool foundSelection = false;
			TreeNode currNode = topNode;
			while( currNode.Handle != bottomNode.Handle )
			{
				selectedNodes.AddNode( currNode );
				foundSelection = FindSelectionInNodeSubtree( currNode, bottomNode );
				if( foundSelection )
					break;

				TreeNode tempNode = currNode;
				// After a last sibling, the walk climbs one level and continues with the parent's
				// next sibling.
				currNode = currNode.NextNode;
				if( currNode == null )
				{
					TreeNode parentNode = tempNode.Parent;
					if( parentNode == null )
						break;
					else
						currNode = parentNode.NextNode;
				}
			}

			// The bottom node is added even when the walk stopped early without reaching it.
			if( bottomNode != null && !selectedNodes.ContainsNode( bottomNode ) )
				selectedNodes.AddNode( bottomNode );
			RedrawSelectedNodes();
		}


		/// <summary>
		/// Adds every direct child of the node and descends only into expanded children, returning
		/// true as soon as the bottom node is added.
		/// </summary>
		private bool FindSelectionInNodeSubtree( TreeNode currentNode, TreeNode bottomNode )
		{
			TreeNodeCollection nodes = currentNode.Nodes;
			bool findSelection = false;

			for( int i = 0; i < nodes.Count; i++ )
			{
				TreeNode tNode = nodes[i];
				selectedNodes.AddNode( tNode );

				if( tNode.Handle == bottomNode.Handle )
					return true;

				// descend into the child nodes
				if( tNode.IsExpanded )
					findSelection = FindSelectionInNodeSubtree( tNode, bottomNode );
				if( findSelection )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Only Up and Down change the selection among the keys, so other keys return false at
		/// once. BeforeSelect receives the node found by hit-testing the point in LParam, and true
		/// means a handler cancelled the selection.
		/// </summary>
		private bool HandleOnBeforeSelect( ref Message m )
		{
			TreeViewAction action = TreeViewAction.ByKeyboard;

			// only the up and down keys change the selection
			if( m.Msg == WM_KEYDOWN && 
				(int)m.WParam != (int)Keys.Up && 
				(int)m.WParam != (int)Keys.Down )
				return false;

			// mouse or keyboard?
			if( m.Msg == WM_LBUTTONDOWN )
				action = TreeViewAction.ByMouse;

			Point point = GdiNative.LParamToPoint( m.LParam.ToInt32() );
			HitTestFlags flags;
			IntPtr hTreeItem = HitTestNode( point, out flags );
			TreeViewCancelEventArgs e = new TreeViewCancelEventArgs( TreeNode.FromHandle( this, hTreeItem ), false, action );
			base.OnBeforeSelect( e );

			if( e.Cancel )
				return true;

			return false;
		}

		private void HandleDeleteItem( ref Message m )
		{
			m.Result = IntPtr.Zero;
		}
		#endregion


		#region XP theming helpers
		/// <summary>
		/// Opens theme data on first use. Without styles, enabled trees get back the original or
		/// embedded list, and disabled trees get a tinted or grayed copy. With styles, check boxes
		/// are drawn by the theme into a new strip.
		/// </summary>
		private void SetTreeViewTheme( bool useXPTheme )
		{
			// try to grab a handle for theme support
			if( themeHandle == IntPtr.Zero && GdiNative.IsThemingAvailable() )
				themeHandle = SettingsHelper.OpenThemeData( this.Handle, "BUTTON" );

			if( !useXPTheme || !GdiNative.IsThemingAvailable() )
			{
				if( this.Enabled )
				{
					if( originalStateImageList == null )
					{
						this.SetCustomImageList( checkBoxImagelist );
						return;
					}
					this.SetCustomImageList( originalStateImageList );
					return;
				}

				if( originalStateImageList == checkBoxImagelist || originalStateImageList == null )
				{
					if( checkBoxBitmap != null )
					{
						// The embedded strip is passed to ColorizeImage with black and the
						// disabled text color, and the result is cut into 16x16 images.
						Bitmap tintedImageList = BitmapUtility.ColorizeImage( checkBoxBitmap, Color.Black, this.GetDisabledTextColor() );

						ImageList tintImageList = new ImageList();
						tintImageList.ImageSize = new Size( 16,16 );
						tintImageList.Images.AddStrip( tintedImageList );

						this.SetCustomImageList( tintImageList );
						return;
					}
				}

				// no xp so we'll gray out the images
				if( !this.Enabled && originalStateImageList != null )
				{
					int width = originalStateImageList.ImageSize.Width;
					int height = originalStateImageList.ImageSize.Height;
					// One cell per image, four wide; a 16x16 list gives a 64x16 bitmap. Cells are
					// copied only when the list has exactly four images; otherwise they stay
					// filled with the back color.
					Bitmap disabledBitmap = new Bitmap( width * 4, height );
					Graphics g = Graphics.FromImage( disabledBitmap );
					g.Clear( this.BackColor );

					if( originalStateImageList.Images.Count == 4 )
					{
						for( int i = 0; i < 4; i++ )
							BitmapUtility.DrawImage( g, originalStateImageList.Images[i], i * width, 0, 0.4 );
					}

					ImageList grayedSNImageList = new ImageList();
					grayedSNImageList.ImageSize = new Size( width, height );
					grayedSNImageList.Images.AddStrip( disabledBitmap );
					this.SetCustomImageList( grayedSNImageList );
				}
				return;
			}


			if( useXPTheme )
			{
				// build a temporary image list that we will hook in
				Bitmap clistBitmap = new Bitmap( 4 * 16, 16 );	// 4 bitmaps each 16x16
				Graphics g = Graphics.FromImage( clistBitmap );
				g.Clear( Color.Fuchsia );
				int ostate = 0;
				// The theme state passed is 0, 4 and 8 when enabled, or 3, 7 and 11 when disabled.
				if( !this.Enabled )
					ostate += 3;

				Rectangle clistRect = new System.Drawing.Rectangle( 16, 0, 16, 16 );	// unchecked
				SettingsHelper.DrawThemeBackground( themeHandle, ButtonThemeParts.CheckBox, g, clistRect, (ArrowState)ostate );
				
				clistRect = new System.Drawing.Rectangle( 32, 0, 16, 16 );	// checked
				SettingsHelper.DrawThemeBackground( themeHandle, ButtonThemeParts.CheckBox, g, clistRect, (ArrowState)( ostate + 4 ) );
				
				clistRect = new System.Drawing.Rectangle( 48, 0, 16, 16 );	// mixed
				SettingsHelper.DrawThemeBackground( themeHandle, ButtonThemeParts.CheckBox, g, clistRect, (ArrowState)( ostate + 8 ) );

				ImageList xpImgList = new ImageList();
				xpImgList.ImageSize = new Size( 16,16 );
				xpImgList.Images.AddStrip( clistBitmap );
				xpImgList.TransparentColor = Color.Fuchsia;
				savedStateImageList = xpImgList;

				// The original list is captured only once and only while enabled, so later theme
				// or disabled lists never replace it.
				if( this.GetCustomImageList() != null && this.Enabled && originalStateImageList == null )
					originalStateImageList = this.GetCustomImageList();
				else if( this.GetCustomImageList() == null && this.Enabled && originalStateImageList == null )
					originalStateImageList = checkBoxImagelist;
				this.SetCustomImageList( xpImgList );
			}
		}
		#endregion
	}
}
