/*
 * Loads and converts bitmaps to 32 bpp ARGB, writes per-pixel alpha taken from a separate mask
 * bitmap, and builds GDI+ Regions from a bitmap's alpha bytes or from a colour key. The loading
 * methods decode a stream, pass the image to Clone32BitArgb or ApplyAlphaMask, and dispose the
 * decoded originals. The region methods lock the bits, walk rows with unsafe pointers, and gather
 * 1-pixel-high rectangles into a GraphicsPath that becomes the Region. All members are static and
 * keep no state, and each Bitmap or Region returned is a new object left to the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using System.IO;


namespace SkinnedControls
{
	/// <summary>
	/// Bitmap helpers: alpha masks, 32 bit copies and regions built from transparency.
	/// </summary>
	[Author("Lee Carter")]
	public class BitmapTools
	{


		public BitmapTools() {}

		/// <summary>
		/// The finally block disposes both decoded images even when decoding the mask or
		/// ApplyAlphaMask throws; only the new 32 bpp copy survives, and the streams are not closed
		/// here.
		/// </summary>
		public static Bitmap LoadMaskedBitmap(Stream sourceBitmap, Stream alphaBitmap)
		{
			Bitmap source = null;
			Bitmap alpha = null;

			try
			{
				source = (Bitmap)Image.FromStream(sourceBitmap);
				alpha = (Bitmap)Image.FromStream(alphaBitmap);

				return ApplyAlphaMask(source, alpha);
			}
			finally 
			{
				if (source != null)
					source.Dispose();

				if (alpha != null)
					alpha.Dispose();
			}
		}

		public static Bitmap LoadBitmap(Stream sourceBitmap)
		{
			Bitmap source = null;

			try
			{
				source = (Bitmap)Image.FromStream(sourceBitmap);
				return Clone32BitArgb(source);
			}
			finally 
			{
				if (source != null)
					source.Dispose();
			}
		}

		/// <summary>
		/// Whatever the source pixel format is (indexed, 24 bpp and so on), the copy always has a
		/// fourth alpha byte per pixel, which the pointer code in this class expects.
		/// </summary>
		public static Bitmap Clone32BitArgb(Bitmap bmp)
		{
			
			GraphicsUnit gu = GraphicsUnit.Pixel;
			
			if (bmp == null)
				throw new NullReferenceException("Invalid Source Bitmap");

			Bitmap rtnbmp = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
			rtnbmp.SetResolution(96, 96);
			Graphics G = Graphics.FromImage(rtnbmp);
			G.DrawImage(bmp, rtnbmp.GetBounds(ref gu), new Rectangle(new Point(0,0),bmp.Size), GraphicsUnit.Pixel);			

			return rtnbmp;
		}

		public static Bitmap ApplyAlphaMask(Bitmap sourceBitmap, Bitmap alphaBitmap) 
		{
			GraphicsUnit gu = GraphicsUnit.Pixel;
			
			if (sourceBitmap == null)
				throw new NullReferenceException("Invalid Source Bitmap");

			if (alphaBitmap == null)
				throw new NullReferenceException("Invalid Source Bitmap");

			// Precondition: the per-pixel loop walks both bitmaps with the same row and column
			// counts, so the sizes must match exactly.
			if (sourceBitmap.Size != alphaBitmap.Size)
				throw new Exception("source and alpha bitmap must be same size");

			Bitmap rtnbmp = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format32bppArgb);
			rtnbmp.SetResolution(96, 96);
			Graphics G = Graphics.FromImage(rtnbmp);
			G.DrawImage(sourceBitmap, rtnbmp.GetBounds(ref gu), new Rectangle(new Point(0,0),sourceBitmap.Size), GraphicsUnit.Pixel);			

			// Lock the copied bitmap in memory
			BitmapData bitmapData1 = rtnbmp.LockBits(new Rectangle(new Point(0,0), rtnbmp.Size),ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

			// Lock alpha bitmap in memory
			BitmapData bitmapData2 = alphaBitmap.LockBits(new Rectangle(new Point(0,0), alphaBitmap.Size),ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

			// The image pointer moves in 4 byte pixels and the mask pointer in bytes; the mask
			// is 24bpp, so a moves three bytes for each pixel.
			unsafe 
			{
				int* imagePixel = (int *)bitmapData1.Scan0;
				// The mask is locked as 24 bpp whatever its stored format, so GDI+ converts it and
				// each mask pixel reads as three bytes, blue first.
				byte* alphaPixel = (byte*)bitmapData2.Scan0;

				// Replace alpha value on source
				for (int row = 0; row < rtnbmp.Height; row++)
				{
					int* p = imagePixel;
					byte* a = alphaPixel;
					byte* v = (byte*)p;

					for (int col = 0; col < rtnbmp.Width; col++)
					{
						// Make key color transparent
						v = (byte*)p;
						// Pixel bytes sit in memory as B, G, R, A, so this tests for blue 255,
						// green 0, red 255 (magenta); such pixels get alpha 0 whatever the mask
						// holds.
						if (v[0] == 255)
						{
							if (v[1] == 0)
							{
								if (v[2] == 255)
								{
									// Both pointers must advance before continue, because the
									// shared advance at the end of the loop body is skipped.
									v += 3;
									*v = 0;
									p++;
									a += 3;
									continue;
								};
							}
						}


						// Alpha comes from the mask pixel's first byte, its blue channel: a grey
						// mask value of 128 gives alpha 128, black gives a fully transparent pixel
						// and white an opaque one.
						v += 3;
						*v = *a;
						p++;
						a += 3;
					}

					// jump to next row
					imagePixel += bitmapData1.Stride / 4;
					// The 24 bpp rows are padded to 4 bytes, so a 3-pixel row of 9 bytes has a
					// stride of 12; stepping by stride instead of width*3 keeps every row aligned.
					alphaPixel += bitmapData2.Stride;
				}
			}
			rtnbmp.UnlockBits(bitmapData1);
			alphaBitmap.UnlockBits(bitmapData2);

			return rtnbmp;
		}	

		/// <summary>
		/// Custom function wrote to simulate a 3D transition on Button Mouse Over
		/// event.
		/// </summary>
		public static void DrawPixelLines(Bitmap source, int coordX, int coordY, int lines, Bitmap target, Orientation direction)
		{
			// Horizontal copies `lines` pixels down column coordX from coordY, each stretched into
			// a full-width line at row i of target; with lines = 3, pixels (x,y), (x,y+1) and
			// (x,y+2) fill rows 0 to 2. Vertical does the same along a row, drawing full-height
			// columns. GetPixel throws if a read falls outside source.
			if (direction == Orientation.Horizontal)
			{
				Graphics G = Graphics.FromImage(target);
				for (int i = 0; i < lines; i++)
				{
					Color tempColor = source.GetPixel(coordX, coordY + i);
					G.DrawLine(new Pen(tempColor), 0, i, target.Width, i);
				}
			}
			else
			{
				Graphics G = Graphics.FromImage(target);
				for (int i = 0; i < lines; i++)
				{
					Color tempColor = source.GetPixel(coordX + i, coordY);
					G.DrawLine(new Pen(tempColor), i, 0, i, target.Height);
				}
			}
		}

		/// <summary>
		/// The region holds a 1x1 rectangle for each pixel whose alpha byte differs from
		/// alphaValue; an alphaValue outside 0..255 never matches, so the whole bitmap is included.
		/// </summary>
		public static Region RegionFromAlphaValue(Bitmap bmp, int alphaValue)
		{
			Region tempRegion = new System.Drawing.Region();

			if (bmp == null || bmp.PixelFormat != PixelFormat.Format32bppArgb)
				throw new NullReferenceException("Invalid Source Bitmap");

			BitmapData bmData = bmp.LockBits(new Rectangle(new Point(0,0), bmp.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			GraphicsPath gp = new GraphicsPath(); 

			unsafe
			{
				int* scan = (int*)bmData.Scan0;

				for(int y =0; y<bmp.Height; y++)
				{
					int * buff = scan;
					byte* buff2=(byte*)buff;
					for(int x=0;x<bmp.Width;x++)
					{
						buff2=(byte*)buff;
						// Byte 3 of each 4-byte pixel is its alpha.
						buff2+=3;
						if((*buff2)!=alphaValue)
						{
							gp.AddRectangle(new Rectangle(x,y,1,1));
						}
						buff++;
					}
					//Move to next Scan line
					scan += bmData.Stride / 4;
				}
				
			}
			bmp.UnlockBits(bmData);
			tempRegion = new Region(gp);
			gp.Dispose();
			return tempRegion;
		}

		/// <summary>
		/// Includes each pixel whose alpha is below 255, the same result as
		/// RegionFromAlphaValue(bmp, 255); fully opaque pixels are left out.
		/// </summary>
		public static Region RegionFromOpaquePixels(Bitmap bmp)
		{
			Region tempRegion = new System.Drawing.Region();

			if (bmp == null || bmp.PixelFormat != PixelFormat.Format32bppArgb)
				throw new NullReferenceException("Invalid Source Bitmap");

			BitmapData bmData = bmp.LockBits(new Rectangle(new Point(0,0), bmp.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			GraphicsPath gp = new GraphicsPath(); 

			unsafe
			{
				int* scan = (int*)bmData.Scan0;

				for(int y =0; y<bmp.Height; y++)
				{
					int * buff = scan;
					byte* buff2=(byte*)buff;
					for(int x=0;x<bmp.Width;x++)
					{
						buff2=(byte*)buff;
						buff2+=3;
						if((*buff2)!=255)
						{
							gp.AddRectangle(new Rectangle(x,y,1,1));
						}
						buff++;
					}
					//Move to next Scan line
					scan += bmData.Stride / 4;
				}
				
			}
			bmp.UnlockBits(bmData);
			tempRegion = new Region(gp);
			gp.Dispose();
			return tempRegion;
		}

		/// <summary>
		/// Four passes collect key-coloured runs that touch an edge: from the left and right of
		/// each row and from the top and bottom of each column. Key pixels enclosed by other
		/// colours on all four sides stay in the final shape.
		/// </summary>
		public static Region RegionFromColorKey(Bitmap bm, Color transparentColor)
		{
			GraphicsUnit gu = GraphicsUnit.Pixel;
			RectangleF rect = bm.GetBounds(ref gu);
			Rectangle bmCanvas = new Rectangle((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);
			BitmapData bmData = bm.LockBits(bmCanvas, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// Only RGB is compared; the alpha byte of each pixel is masked off below.
			uint key = ((uint)transparentColor.R << 16) | ((uint)transparentColor.G << 8) | transparentColor.B;
			GraphicsPath gp = new GraphicsPath();
			Region result;

			unsafe
			{
				// Indexing with x + width * y works because 32 bpp rows are exactly width * 4
				// bytes, with no padding.
				uint* pixels = (uint*)bmData.Scan0.ToPointer();
				int width = bm.Width;
				int height = bm.Height;
				int x;
				int y;

				// key colored run at the start of every row
				for (y = 0; y < height; y++)
				{
					x = 0;
					// A row K K A K starts with a run of 2, giving rectangle (0, y, 2, 1); a row
					// that is all key gives x == width and covers the whole row.
					while (x < width && (pixels[x + width * y] & 0xFFFFFF) == key)
						x++;
					if (x != 0)
						gp.AddRectangle(new Rectangle(0, y, x, 1));
				}
				// gp is never cleared, so each later Region also holds the earlier rectangles;
				// Union tolerates the overlap.
				result = new Region(gp);

				// key colored run at the top of every column
				for (x = 0; x < width; x++)
				{
					y = 0;
					while (y < height && (pixels[x + width * y] & 0xFFFFFF) == key)
						y++;
					if (y != 0)
						gp.AddRectangle(new Rectangle(x, 0, 1, y));
				}
				result.Union(new Region(gp));

				// key colored run at the end of every row
				for (y = 0; y < height; y++)
				{
					x = width - 1;
					// For a row that is all key, x ends at -1 and the rectangle is (0, y, width,
					// 1).
					while (x >= 0 && (pixels[x + width * y] & 0xFFFFFF) == key)
						x--;
					if (x != width - 1)
						gp.AddRectangle(new Rectangle(x + 1, y, width - 1 - x, 1));
				}
				result.Union(new Region(gp));

				// key colored run at the bottom of every column
				for (x = 0; x < width; x++)
				{
					y = height - 1;
					while (y >= 0 && (pixels[x + width * y] & 0xFFFFFF) == key)
						y--;
					if (y != height - 1)
						gp.AddRectangle(new Rectangle(x, y + 1, 1, height - 1 - y));
				}
				result.Union(new Region(gp));
			}

			gp.Dispose();
			bm.UnlockBits(bmData);
			// keep everything that is not part of the key colored border
			result.Xor(new Rectangle(0, 0, bm.Width, bm.Height));
			return result;
		}

		
		/// <summary>
		/// Same as the padded version with no offset.
		/// </summary>
		public static Region RegionFromTransparencyKey(Bitmap bitmap, Color transparencyKey, ToggleState mode)
		{
			return RegionFromTransparencyKeyWithPadding(bitmap, transparencyKey, mode, 0, 0);

		}
		/// <summary>
		/// Each row is scanned, and every run of consecutive qualifying pixels becomes one
		/// rectangle shifted by plusWidth and plusHeight. A null bitmap throws
		/// ArgumentNullException.
		/// </summary>
		public static Region RegionFromTransparencyKeyWithPadding(Bitmap bitmap, Color transparencyKey, ToggleState mode, int plusWidth, int plusHeight)
		{
			if ( bitmap == null )
			{
				throw new ArgumentNullException("Bitmap", "Bitmap cannot be null!");
			}

			// With On, the region covers pixels whose RGB equals the key; otherwise it covers
			// pixels whose RGB differs. Pixels with alpha 0 are left out in both modes.
			bool removeTransparency = (mode == ToggleState.On);

			GraphicsUnit units = GraphicsUnit.Pixel;
			RectangleF sourceRectangle = bitmap.GetBounds(ref units);
			Rectangle bitmapRectangle = new Rectangle((int)sourceRectangle.Left, (int)sourceRectangle.Top, (int)sourceRectangle.Width, (int)sourceRectangle.Height);            

			uint transparencyKeyARGB = ((uint)transparencyKey.R << 16) | ((uint)transparencyKey.G << 8) | ((uint)transparencyKey.B << 0);

			BitmapData bitmapData = bitmap.LockBits(bitmapRectangle, System.Drawing.Imaging.ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			unsafe
			{
				uint* pPixel = (uint*)bitmapData.Scan0.ToPointer();
				uint* pOriginalPixel = pPixel; 

				int height = (int)sourceRectangle.Height;
				int width = (int)sourceRectangle.Width;

				byte alpha;
				byte red;
				byte green;
				byte blue;

				uint fullPixelValue; //this is the RGB value of the pixel

				//go through by line in the image
				GraphicsPath path = new GraphicsPath();
				for(int row = 0; row < height; row++)
				{     
					// The row start is saved because after a run pPixel may sit past the row's
					// end; the next row is found from this start plus Stride.
					pOriginalPixel = pPixel;
					byte* pByte = (byte*)pPixel;
					for(int col = 0; col < width; col++)
					{
                        
							pByte = (byte*)pPixel;

							blue = *pByte++;
							green = *pByte++;
							red = *pByte++;
							alpha = *pByte++;
				       
							fullPixelValue = (uint)(*pPixel & 0xFFFFFF); //values in the image are stored in BGR order, so we mask out just the R, G, and B values (A is stored in the high 8 bits)

							

							// Off mode, key K, row A A K A A with nonzero alpha: the run at col 0
							// stops when col 2 fails, adding (0, row, 2, 1); col 3 starts the next
							// run, which adds (3, row, 2, 1).
							if( (removeTransparency == (fullPixelValue == transparencyKeyARGB)) && (alpha != 0) )
							{
								//create a new rectangle for this line
								int x0 = col;
								while( col < width
									&& ((removeTransparency == (fullPixelValue == transparencyKeyARGB))) && (alpha!= 0))
								{
									col++;
									pPixel++;
									if (col >= width)
										break;
									pByte = (byte*)pPixel;

									blue = *pByte++;
									green = *pByte++;
									red = *pByte++;
									alpha = *pByte++;

									fullPixelValue = (uint)(*pPixel & 0xFFFFFF);
								}

								path.AddRectangle(new Rectangle(x0+plusWidth, row+plusHeight, col-x0, 1));
							}
						

						// After a run, pPixel points at the pixel that ended it, which was already
						// tested and rejected, so that pixel is skipped.
						pPixel++;
					}

					//move the row pointer down
					pPixel = (uint*)((byte*)pOriginalPixel + bitmapData.Stride);
				}

				Region rtn = new Region(path);
				path.Dispose();
				bitmap.UnlockBits(bitmapData);
				return rtn;
			}

		}


	}
}
