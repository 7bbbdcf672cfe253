/*
 * Keeps one off-screen bitmap and a Graphics for drawing on it, and reuses them while the
 * requested size stays the same. Callers draw into the Graphics returned by GetGraphics, then copy
 * the bitmap to a destination with DrawTo, DrawBitmapRegion or DrawHbitmap. The draw methods and
 * GetBitmap read _buffer, so GetGraphics must run first. Release and DisposeImages free both
 * objects, and the next GetGraphics builds them again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Imaging
{
    public class BitmapCache
    {
        /// <summary>
        /// Size of the current buffer, used to decide whether a GetGraphics call can reuse it.
        /// </summary>
        int _lastWidth = 0;
        int _lastHeight = 0;
        Bitmap _buffer = null;
        Graphics _bufferGraphics = null;

        public BitmapCache() 
        {           
        }

        public void Release()
        {
            DisposeImages();
        }

        public Bitmap GetBitmap()
        {
            return _buffer;
        }

        public Graphics GetGraphics(int width, int height, Graphics g)
        {
            // The null check forces a rebuild on the first call, or after DisposeImages, because
            // DisposeImages leaves the recorded size unchanged.
            if ((width == _lastWidth) && (height == _lastHeight)  && (_bufferGraphics != null))
            {
                return _bufferGraphics;
            }
            else
            {
                // The old objects are freed before they are replaced. For example, asking for
                // 800x600 and then 800x601 rebuilds the buffer.
                DisposeImages();
                // The new bitmap takes its resolution from g.
                _buffer = new Bitmap(width, height, g);
                _bufferGraphics = Graphics.FromImage(_buffer);
                _lastWidth = width;
                _lastHeight = height;
                return _bufferGraphics;
            }
        }

        public Graphics GetGraphics(int width, int height)
        {
            if ((width == _lastWidth) && (height == _lastHeight) && (_bufferGraphics != null))
            {
                return _bufferGraphics;
            }
            else
            {
                DisposeImages();
                _buffer = new Bitmap(width, height);
                _bufferGraphics = Graphics.FromImage(_buffer);
                _lastWidth = width;
                _lastHeight = height;
                return _bufferGraphics;
            }
        }

        public void DrawTo(Graphics dest, int x, int y)
        {
            dest.DrawImage(_buffer, x, y);
        }

        public void DrawTo(Graphics dest, Rectangle destRect, Rectangle sourceRect)
        {
            dest.DrawImage(_buffer, destRect, sourceRect, GraphicsUnit.Pixel);
        }

        public void DrawBitmapRegion(Graphics g, Rectangle destRect, Rectangle srcRect)
        {
            BitmapUtility.DrawImage(g, destRect, srcRect, _buffer);
        }

        public void DrawHbitmap(Graphics g, Rectangle destRect, int xSource, int ySource)
        {
            // GetHbitmap returns a new GDI handle that the caller owns, so it is deleted once the
            // drawing is done.
            IntPtr m_HBitmap = _buffer.GetHbitmap();
            BitmapUtility.DrawHbitmap(g, destRect, xSource, ySource, m_HBitmap);
            GdiNative.DeleteObject(m_HBitmap);
        }

        public void DisposeImages()
        {          

            // The Graphics is disposed before the bitmap it draws on. Setting the fields to null
            // makes repeated calls harmless.
            if (_bufferGraphics != null)
            {
                _bufferGraphics.Dispose();
                _bufferGraphics = null;
            }

            if (_buffer != null)
            {
                _buffer.Dispose();
                _buffer = null;
            }
        }
     }
}
