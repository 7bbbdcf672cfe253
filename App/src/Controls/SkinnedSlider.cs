/*
 * Implements a horizontal skinned slider that converts mouse x-positions to values between minimum
 * and maximum and back. The conversion works over a usable track width equal to the client width
 * minus the thumb width tw, where tw comes from the theme or from the background strip's image
 * width. Pressing the mouse outside the thumb jumps the value there. Pressing on the thumb records
 * trackOffset, so dragging keeps the grab point fixed relative to the thumb center until mouse-up
 * releases capture. When no images are supplied, a background and a tracker strip are loaded from
 * embedded resources.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using I;
using Imaging;

namespace App.Controls
{
	/// <summary>
	/// Slider controls lets you to select a value from a to b.
	/// </summary>
	[ToolboxItem(true)]
	public class SkinnedSlider : RangeControl 
	{
		public SkinnedSlider()
		{
			Initialize(null, null);
		}

		public SkinnedSlider(Bitmap backgroundImage, ImageStrip trackerImageList)
		{
			Initialize(backgroundImage, trackerImageList);
		}

		private void Initialize(Bitmap backgroundImage, ImageStrip trackerImageList)
		{
			// Load resources.
			BackgroundBitmap = backgroundImage;
			if(backgroundImage == null)
			{
				Bitmap backImg = ResourceLoader.ReadBitmap(typeof(SkinnedSlider), "SharpLibrary.Resources.SkinnedSlider", "HorizontalBackground");
				BackgroundBitmap = backImg;
				BackgroundImage = backImg;
			}

			TrackerImageList = trackerImageList;
			if(trackerImageList == null)
			{
				Bitmap trackerImg = ResourceLoader.ReadBitmap(typeof(SkinnedSlider), "SharpLibrary.Resources.SkinnedSlider", "HorizontalTracker");
				// Splits the tracker resource into 13x15 frames. The bitmap width must be a
				// multiple of 13, or ImageStrip throws ArgumentException.
				ImageStrip il = new ImageStrip(trackerImg, new Size(13, 15));
				TrackerImageList = il;
				DefaultImage = il;
			}
		}

		#region Event Handlers
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			// hotState follows the Enabled state so the thumb repaints in its disabled look.
			if(Enabled) hotState = ArrowState.Normal;
			else hotState = ArrowState.Disabled;
			this.Invalidate();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			if(e.Button != MouseButtons.Left)		// Only left mouse button must work.
				return;
			Capture = true;
			Rectangle rect = hotRegion;
			// Clicking off the thumb jumps straight to the clicked value. Clicking on it keeps the
			// offset between the cursor and the thumb center. For example, with rect.Left 40 and
			// tw 13 the center is 46, so a click at 50 gives trackOffset -4.
			if(!rect.Contains(new Point(e.X, e.Y)))
			{
				Value = GetThumbPosition(e.X);
				thumbPosition = e.X;
			}
			else 
			{
				int tw = 0;
				if(IsHorizontalThemed()) tw = GetThumbWidth();
				else if(backgroundImage != null) tw = backgroundImage.ImageSize.Width;

				int trackerCenter = rect.Left + tw / 2;
				trackOffset = trackerCenter - e.X;
			}
			hotState = ArrowState.Down;
			this.Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			bool needUpdate = false;
			Rectangle rect = hotRegion;
			// Hover state is updated only while nothing is captured, so dragging keeps the Down
			// state.
			if(!Capture)
			{
				if(rect.Contains(new Point(e.X, e.Y)))
					hotState = ArrowState.Hot;
				else
					hotState = ArrowState.Normal;
				needUpdate = true;
			}
			if(e.Button != MouseButtons.Left)		// Only left mouse button must work.
			{
				if(needUpdate)
					this.Invalidate();
				return;
			}

			if(Capture)
			{
				Rectangle ClientRect = ClientRectangle;
				int tw = 0;
				if(IsHorizontalThemed()) tw = GetThumbWidth();
				else if(backgroundImage != null) tw = backgroundImage.ImageSize.Width;

				// Within half a thumb of either edge the grab offset is dropped, so the thumb can
				// still reach the end values.
				if(e.X <= ClientRect.Left + tw / 2)
					trackOffset = 0;
				if(e.X >= ClientRect.Right - tw / 2)
					trackOffset = 0;

				Value = GetThumbPosition(e.X + trackOffset);
				thumbPosition = e.X + trackOffset;
				needUpdate = true;
			}
			if(needUpdate)
				this.Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if(e.Button != MouseButtons.Left)
				return;

			Rectangle ClientRect = ClientRectangle;
			int tw = 0;
			if(IsHorizontalThemed()) tw = GetThumbWidth();
			else if(backgroundImage != null) tw = backgroundImage.ImageSize.Width;
			if(e.X <= ClientRect.Left + tw / 2)
				trackOffset = 0;
			if(e.X >= ClientRect.Right - tw / 2)
				trackOffset = 0;

			// Capture is released before the final value is set. The value uses the same offset
			// and edge rules as dragging.
			Capture = false;
			Value = GetThumbPosition(e.X + trackOffset);
			thumbPosition = e.X + trackOffset;
			hotState = ArrowState.Normal;
			this.Invalidate();
		}
		#endregion

		#region Virtual overridings
		protected override int GetThumbPosition(int position)
		{
			int tw = 0;
			if(IsHorizontalThemed()) tw = GetThumbWidth();
			else if(backgroundImage != null) tw = backgroundImage.ImageSize.Width;

			float x = position;
			// Clamps the position to the centers of the thumb at each end. Example: with width
			// 160, tw 13, minimum 0 and maximum 100, k is 147, and position 80 gives
			// (80-6.5)*100/147 = 50.
			if(position > this.ClientRectangle.Right - tw / 2)
				x = this.ClientRectangle.Right - tw / 2.0f;
			else if(position < this.ClientRectangle.Left + tw / 2)
				x = this.ClientRectangle.Left + tw / 2.0f;

			int k = ClientRectangle.Width - tw;
			// Prevents division by zero when the thumb is as wide as the control.
			if(k == 0)
				k++;

			float returnVal = (x - tw / 2.0f) * (maximum - minimum) / k + minimum;
			return (int)Math.Round(returnVal);
		}

		protected override int GetThumbOffset(int _value)
		{
			int tw = 0;
			if(IsHorizontalThemed()) tw = GetThumbWidth();
			else if(backgroundImage != null) tw = backgroundImage.ImageSize.Width;

			float valuePart = _value - minimum;		// 0 ... W-w
			float maxValPart = maximum - minimum;	// 0 ... Max (ex:100)
			float percentPart =  valuePart / maxValPart;

			float clientWidth = ClientRectangle.Width - tw;		// W-w
			float trackerWidth = tw;					// w
			float trackerWidthHalf = trackerWidth / 2;

			// Inverse of GetThumbPosition. Example: value 50 of 0..100 with width 160 and tw 13
			// gives 0.5*147+6.5 = 80.
			float returnVal = percentPart * clientWidth + trackerWidthHalf;
			return (int)Math.Round(returnVal);
		}
		#endregion

		protected override Size DefaultSize 
		{
			get 
			{
				return new Size(160, 16);
			}
		}

		/// <summary>
		/// Resizes control fit to skin.
		/// </summary>
		public void FitHeightToImage()
		{
			// Height only.
			Image img = BackgroundImage;
			// Changes only the height, to the background image height. Position and width are
			// kept, and nothing happens when there is no background image.
			if(img != null)
			{
				Rectangle rect = this.Bounds;
				this.Bounds = new Rectangle(rect.Left, rect.Top, rect.Width, img.Height);
			}
		}

		private void DrawTrackBar(Graphics g, Rectangle trackerRect, ArrowState drawState)
		{
			// The trackbar window handle is found once and cached. If no such window exists,
			// nothing is drawn.
			if(trackBarHandle == IntPtr.Zero)
			{
				trackBarHandle = SettingsHelper.FindWindowEx(this.Handle, "TRACKBAR");
				if(trackBarHandle == IntPtr.Zero) 
					return;
			}
			SettingsHelper.DrawThemeBackground(trackBarHandle, g, trackerRect, ThemePart.Horizontal, drawState);
		}
	}
}
