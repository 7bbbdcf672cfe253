/*
 * Paints an item's picture box by copying the matching slice of its band's background image, or by
 * filling it with the band's back color when there is none, then lets the base picture box draw on
 * top; mouse presses are passed on to the band's owner. Painting and clicks assume the item has a
 * host band with an owner.
 */
using System.Windows.Forms;
using System.Drawing;

namespace App.Controls
{
    /// <summary>
    /// Picture box that shows an item on top of its band's background.
    /// </summary>
    internal class ItemPictureBox : System.Windows.Forms.PictureBox
    {
        private ImageItem item = null;

        public ItemPictureBox()
        {
            // Together with the empty OnPaintBackground, this skips background erasing, so OnPaint
            // must cover the whole box itself.
            base.SetStyle(System.Windows.Forms.ControlStyles.Opaque, true);
        }

        public ImageItem Item
        {
            get
            {
                return this.item;
            }
            set
            {
                this.item = value;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            if (this.item == null || base.Parent == null)
            {
                return;
            }
            ImageItem current = this.item;
            ParentBand band = current.Host;
            BandControl owner = band.Owner;
            System.Drawing.Image image = owner.GetBackgroundImage(band);
            System.Drawing.Graphics graphics = e.Graphics;
            if (image != null)
            {
                System.Drawing.Graphics.FromImage(image);
                // The source rectangle is the box's position relative to the item area; for
                // example, a box at Left 40 with the area at Left 10 copies from x 30.
                System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(base.Left - owner.GetItemArea().Left, base.Top - owner.GetItemArea().Top, base.Width, base.Height);
                graphics.DrawImage(image, new System.Drawing.Rectangle(0, 0, base.Width, base.Height), srcRect, System.Drawing.GraphicsUnit.Pixel);
            }
            else
            {
                System.Drawing.Brush brush = new System.Drawing.SolidBrush(band.BackColor);
                try
                {
                    graphics.FillRectangle(brush, 0, 0, base.Width, base.Height);
                }
                finally
                {
                    if (brush != null) ((System.IDisposable)brush).Dispose();
                }
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // Without an item or a parent, the press is dropped instead of being forwarded.
            if (this.item == null || base.Parent == null)
            {
                return;
            }

            // Adding Left and Top turns the point from the box's own coordinates into its parent's
            // coordinates.
            item.Host.Owner.ProcessMouseDown(new MouseEventArgs(
                e.Button,
                e.Clicks,
                e.X + base.Left,
                e.Y + base.Top,
                e.Delta));
        }
    }
}
