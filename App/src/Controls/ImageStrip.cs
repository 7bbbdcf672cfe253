using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Imaging;
using k;

namespace App.Controls
{
	/// <summary>
	/// ImageList that uses 1 bitmap to draw all images of the list.
	/// </summary>
	[DefaultProperty("Images")]
	public partial class ImageStrip : Component 
	{
		#region Events
		ImageChangedHandler m_imageChanged;

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddImageChangedHandler(ImageChangedHandler value)
		{
			m_imageChanged += value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveImageChangedHandler(ImageChangedHandler value)
		{
			m_imageChanged -= value;
		}
		#endregion

		#region Member Variables
		Size m_imageSize = Size.Empty;
		Bitmap m_imageStrip = null;
		int m_imageCount = 0;
		Color m_transparentColor = Color.Empty;
		SmartImageCollection m_imageList;
		bool m_loaded = false;
		#endregion
		#region Constructors
		public ImageStrip()
		{
			Initialize(null, Size.Empty);
		}

		public ImageStrip(Bitmap image, Size imageSize)
		{
			Initialize(image, imageSize);
		}

		public ImageStrip(ImageList imageList)
		{
			int imageCount = imageList.Images.Count;
			// An empty ImageList cannot make a strip, since the bitmap would have zero width.
			if(imageCount == 0) throw new Exception("ImageList passed in the constructor has no images assigned.\n ImageListEx cannot be cloned.");

			int imageWidth = imageList.ImageSize.Width;
			int imageHeight = imageList.ImageSize.Height;

			Bitmap strip = new Bitmap(imageWidth * imageCount, imageHeight);

			m_transparentColor = imageList.TransparentColor;
			strip.MakeTransparent(m_transparentColor);
			Graphics g = Graphics.FromImage(strip);

			for(int i = 0; i < imageCount; i++)
				imageList.Draw(g, i * imageWidth, 0, imageWidth, imageHeight, i);
			Initialize(strip, new Size(imageWidth, imageHeight));
		}
		#endregion

		private void Initialize(Bitmap image, Size imageSize)
		{
			m_imageList = new SmartImageCollection();
			m_imageList.ImageCollectionChanged += new EventHandler(m_imageList_ImageCollectionChanged);
			if(image != null)
			{
				int imgWidth = image.Width;
				// The strip must be an exact multiple of the frame width; e.g. 130 wide with
				// 13-wide frames gives 10 frames. A zero width divides by zero here.
				if(imgWidth % imageSize.Width != 0)
					throw new ArgumentException("Image size is invalid.");
				m_imageSize = imageSize;
				m_imageStrip = image;
				m_imageCount = imgWidth / imageSize.Width;
			}
		}

		protected virtual void RaiseChanged(SkinChangeArgs property)
		{
			if(m_imageChanged != null)
				m_imageChanged(this, property);
		}

		public SmartImageCollection Images
		{
			get 
			{
				return m_imageList;
			}
		}

		/// <summary>
		/// Returns or sets size of the images.
		/// </summary>
		public Size ImageSize 
		{
			get 
			{
				return m_imageSize;
			}
			set 
			{
				if(m_imageSize != value)
				{
					// With a strip, a new size must divide the strip width and updates the frame
					// count; with neither strip nor images the size is left unchanged but the
					// change is still raised.
					if(m_imageStrip != null)
					{
						int imgWidth = m_imageStrip.Width;
						if(imgWidth % value.Width != 0)
							throw new ArgumentException("Image size is invalid.");
					
						m_imageSize = value;
						m_imageCount = imgWidth / m_imageSize.Width;
					}
					else if(m_imageList.Count != 0)
						m_imageSize = value;
					RaiseChanged(SkinChangeArgs.Size);
				}
			}
		}

		private bool ShouldSerializeImageSize()
		{
			return m_imageSize.Width != 0 || m_imageSize.Height != 0;
		}

		private void ResetImageSize()
		{
			ImageSize = Size.Empty;
		}

		/// <summary>
		/// Returns the image strip that contains all image of this list.
		/// </summary>
		public Bitmap StripBitmap
		{
			get 
			{
				return m_imageStrip;
			}
		}

		/// <summary>
		/// Returns count of the images.
		/// </summary>
		public int Count 
		{
			get 
			{
				// Without a strip the count comes from the separate image collection.
				if(m_imageStrip == null)
					return m_imageList.Count;
				return m_imageCount;
			}
		}

		/// <summary>
		/// Returns or sets Transparent color of Image Strip.
		/// </summary>
		public Color TransparentColor 
		{
			get 
			{
				return m_transparentColor;
			}
			set 
			{
				if(m_transparentColor != value)
				{
					if(m_imageStrip != null)
					{
						// Color.Empty is stored but not applied, so clearing it does not restore
						// pixels already made transparent.
						if(value != Color.Empty)
							m_imageStrip.MakeTransparent(value);
					}
					else 
					{
						if(value != Color.Empty)
							SetImagesTransparency(value);
					}
					m_transparentColor = value;
					RaiseChanged(SkinChangeArgs.TransparentColor);
				}
			}
		}

		private bool ShouldSerializeTransparentColor()
		{
			return (m_transparentColor != Color.Empty);
		}

		private void ResetTransparentColor()
		{
			TransparentColor = Color.Empty;
		}

		#region Drawing Methods
		/// <summary>
		/// Draw current image to target gfx.
		/// </summary>
		/// <param name="g">Target to draw images.</param>
		/// <param name="destX">X value of the destination point.</param>
		/// <param name="destY">Y value of the destination point.</param>
		/// <param name="imageIndex">The index of the image you want to draw.</param>
		/// <param name="flip">Specifies flip method.</param>
		public void DrawFrameWithFlip(Graphics g, int destX, int destY, int imageIndex, FlipMode flip)
		{
			int iw = m_imageSize.Width;
			int ih = m_imageSize.Height;

			int sx = imageIndex * m_imageSize.Width;
			int sy = 0;
			if((flip & FlipMode.FlipX) != 0)
			{
				iw = -m_imageSize.Width;
				// Flipping uses a negative source width starting at the frame's last column, so
				// GDI+ reads the frame backwards.
				sx = sx + m_imageSize.Width - 1;
			}
			if((flip & FlipMode.FlipY) != 0)
			{
				ih = -m_imageSize.Height;
				sy = sy + m_imageSize.Height - 1;
			}
			Rectangle destRect = new Rectangle(destX, destY, m_imageSize.Width, m_imageSize.Height);
			if(m_imageStrip != null)
				g.DrawImage(m_imageStrip, destRect, 
					sx, sy, iw, ih, GraphicsUnit.Pixel);
			else if(m_imageList.Count > 0 && imageIndex < m_imageList.Count)
			{
				int iwn = m_imageList.GetImages(imageIndex).Width;
				int ihn = m_imageList.GetImages(imageIndex).Height;

				sx = 0;
				sy = 0;
				if((flip & FlipMode.FlipX) != 0)
				{
					sx = iwn - 1;
					iwn = -iwn;
				}
				if((flip & FlipMode.FlipY) != 0)
				{
					sy = ihn - 1;
					ihn = -ihn;
				}
				g.DrawImage(m_imageList.GetImages(imageIndex), destRect, 
					sx, sy, iwn, ihn, GraphicsUnit.Pixel);
			}
		}

		/// <summary>
		/// Draw image with rectangle.
		/// </summary>
		/// <param name="g">Target to draw images.</param>
		/// <param name="destRect">Destination rectangle.</param>
		/// <param name="imageIndex">The index of the image you want to draw.</param>
		public void DrawFrameInRect(Graphics g, Rectangle destRect, int imageIndex)
		{
			// The source x is the frame's offset in the strip; frame 3 of 13-wide frames starts at
			// 39.
			int sx = imageIndex * m_imageSize.Width;
			if(m_imageStrip != null)
				g.DrawImage(m_imageStrip, destRect, 
					sx, 0, m_imageSize.Width, m_imageSize.Height, GraphicsUnit.Pixel);
			else if(m_imageList.Count > 0 && imageIndex < m_imageList.Count)
				g.DrawImage(m_imageList.GetImages(imageIndex), destRect, 
					0, 0, m_imageList.GetImages(imageIndex).Width, 
					m_imageList.GetImages(imageIndex).Height, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Draw image from's specified position.
		/// </summary>
		/// <param name="g">Target to draw images.</param>
		/// <param name="destX">X-position of the image to draw.</param>
		/// <param name="destY">Y-position of the image to draw.</param>
		/// <param name="imageIndex">The index of the image you want to draw.</param>
		public void DrawFrameAt(Graphics g, int destX, int destY, int imageIndex)
		{
			if(m_imageStrip != null)
				DrawFrameInRect(g, new Rectangle(destX, destY, m_imageSize.Width, m_imageSize.Height), imageIndex);
			else if(m_imageList.Count > 0 && imageIndex < m_imageList.Count)
				g.DrawImage(m_imageList.GetImages(imageIndex), 
					new Rectangle(destX, destY, m_imageSize.Width, m_imageSize.Height),
					0, 0, m_imageList.GetImages(imageIndex).Width, 
					m_imageList.GetImages(imageIndex).Height, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Draw image from's specified position.
		/// </summary>
		/// <param name="g">Target to draw images.</param>
		/// <param name="pt">Target point to draw image.</param>
		/// <param name="imageIndex">The index of the image you want to draw.</param>
		public void DrawFrameAtPoint(Graphics g, Point pt, int imageIndex)
		{
			if(m_imageStrip != null)
				DrawFrameAt(g, pt.X, pt.Y, imageIndex);
			else if(m_imageList.Count > 0 && imageIndex < m_imageList.Count)
				g.DrawImage(m_imageList.GetImages(imageIndex), 
					new Rectangle(pt.X, pt.Y, m_imageSize.Width, m_imageSize.Height),
					0, 0, m_imageList.GetImages(imageIndex).Width, 
					m_imageList.GetImages(imageIndex).Height, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Draw image in disabled style, from's specified position.
		/// </summary>
		/// <param name="g">Target to draw images.</param>
		/// <param name="left">X-position of the image to draw.</param>
		/// <param name="top">Y-position of the image to draw.</param>
		/// <param name="imageIndex">The index of the image you want to draw.</param>
		public void DrawFrameAtXY(Graphics g, int left, int top, int imageIndex)
		{
			DrawFrameAtPointCopy(g, new Point(left, top), imageIndex);
		}

		/// <summary>
		/// Draw image in disabled style, from's specified position.
		/// </summary>
		/// <param name="g">Target to draw images.</param>
		/// <param name="pt">Target point to draw image.</param>
		/// <param name="imageIndex">The index of the image you want to draw.</param>
		public void DrawFrameAtPointCopy(Graphics g, Point pt, int imageIndex)
		{
			if(m_imageStrip != null)
			{
				Bitmap bmp2 = new Bitmap(m_imageSize.Width, m_imageSize.Height);
				Graphics g2 = Graphics.FromImage(bmp2);
				DrawFrameAt(g2, 0, 0, imageIndex);
				BitmapUtility.DrawDisabledImage(g, bmp2, pt.X, pt.Y, m_imageSize.Width, m_imageSize.Height);
				bmp2.Dispose();
			}
			else if(m_imageList.Count > 0 && imageIndex < m_imageList.Count)
				BitmapUtility.DrawDisabledImage(g, m_imageList.GetImages(imageIndex), 
					pt.X, pt.Y, m_imageSize.Width, m_imageSize.Height);
		}
		#endregion

		/// <summary>
		/// Returns single image from's image pool.
		/// </summary>
		/// <param name="index">The index of the image you want to draw.</param>
		/// <returns>Selected image.</returns>
		public Bitmap GetFrame(int index) 
		{
			if(m_imageStrip != null)
			{
				// Out of bounds
				if((index + 1) * m_imageSize.Width > m_imageStrip.Width)
					return null;
				// Returns a new bitmap each call, which the caller owns and should dispose.
				Bitmap bmp2 = new Bitmap(m_imageSize.Width, m_imageStrip.Height, m_imageStrip.PixelFormat);
				Graphics g = Graphics.FromImage(bmp2);
				DrawFrameAt(g, 0, 0, index);
				return bmp2;
			}
			else if(m_imageList.Count > 0 && index < m_imageList.Count)
				return (Bitmap)m_imageList.GetImages(index);

			return null;
		}

		/// <summary>
		/// Creates an ImageList object from this list
		/// </summary>
		public ImageList ToImageList() 
		{
			if(m_imageStrip != null)
			{
				ImageList il = new ImageList();
				il.ColorDepth = ColorDepth.Depth32Bit;
				// The ImageList frame width is recomputed from the strip width and frame count.
				if(m_imageCount > 0)
					il.ImageSize = new Size(m_imageStrip.Width/m_imageCount, m_imageStrip.Height);
				il.Images.AddStrip(m_imageStrip);
				return il;
			}
			else if(m_imageList.Count > 0)
			{
				ImageList il = new ImageList();
				il.ColorDepth = ColorDepth.Depth32Bit;
				Bitmap bmp = new Bitmap(m_imageList.Count * m_imageSize.Width, m_imageSize.Height);
				Graphics g = Graphics.FromImage(bmp);
				il.ImageSize = new Size(m_imageSize.Width, m_imageSize.Height);
				for(int i = 0; i < m_imageList.Count; i++)
					g.DrawImage(m_imageList.GetImages(i), i * m_imageSize.Width, 0);
				il.Images.AddStrip(bmp);
				return il;
			}
			return null;
		}

		private void SetImagesTransparency(Color color)
		{
			for(int i = 0; i < m_imageList.Count; i++)
			{
				Bitmap bmp = (Bitmap) m_imageList.GetImages(i);
				bmp.MakeTransparent(color);
			}
		}
	}
}
