// The other half of ImageStrip: the image-collection handler, and the names other files use for
// the strip's bitmap, frame size and frame count (Image, FrameSize, FrameCount, GetFrameCount, ...).
using System;
using System.Drawing;

namespace App.Controls
{
	public partial class ImageStrip
	{
		public ImageStrip(Bitmap image, int frameWidth) : this(image, new Size(frameWidth, image != null ? image.Height : 0)) { }

		// SkinnedSlider sets and reads RangeControl.BackgroundImage, the thumb's strip, as a picture:
		// a picture is a strip of one frame, and a strip's picture is its bitmap.
		public static implicit operator ImageStrip(Bitmap image) { return image == null ? null : new ImageStrip(image, image.Size); }
		public static implicit operator Image(ImageStrip strip) { return strip == null ? null : strip.Image; }

		/// <summary>The first picture added to an empty strip sets the frame size.</summary>
		private void m_imageList_ImageCollectionChanged(object sender, EventArgs e)
		{
			if (m_imageStrip == null && m_imageList.Count > 0 && m_imageSize == Size.Empty)
				m_imageSize = m_imageList.GetImages(0).Size;
			if (m_transparentColor != Color.Empty)
				SetImagesTransparency(m_transparentColor);
			RaiseChanged(SkinChangeArgs.Images);
		}

		/// <summary>The strip bitmap (StripBitmap). Setting it keeps the frame size and recounts the
		/// frames; with no frame size yet the frames are square (strip height).</summary>
		public Bitmap Image
		{
			get { return m_imageStrip; }
			set
			{
				m_imageStrip = value;
				if (value != null)
				{
					if (m_imageSize.Width <= 0 || value.Width % m_imageSize.Width != 0)
						m_imageSize = new Size(value.Height, value.Height);
					m_imageCount = m_imageSize.Width > 0 ? value.Width / m_imageSize.Width : 0;
					if (m_transparentColor != Color.Empty)
						value.MakeTransparent(m_transparentColor);
				}
				else
				{
					m_imageCount = 0;
				}
				RaiseChanged(SkinChangeArgs.Images);
			}
		}

		public Size FrameSize { get { return ImageSize; } set { ImageSize = value; } }
		public Size ItemSize { get { return ImageSize; } set { ImageSize = value; } }
		public Size Size { get { return ImageSize; } set { ImageSize = value; } }
		public int FrameCount { get { return Count; } }

		public int GetFrameCount() { return Count; }
		public int GetCount() { return Count; }
		public Size GetFrameSize() { return ImageSize; }
		public Size GetSize() { return ImageSize; }
		public Color GetTransparentColor() { return TransparentColor; }
		public Bitmap GetImage() { return m_imageStrip; }

		/// <summary>True when the strip has frames to draw.</summary>
		public bool IsEmpty { get { return Count == 0; } }
	}
}
