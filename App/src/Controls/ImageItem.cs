using System.ComponentModel;
using System.Drawing;

namespace App.Controls
{
    /// <summary>
    /// An item with text, an image and custom data that is shown in a band.
    /// </summary>
    [DefaultProperty("Text")]
    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    [DefaultEvent("Property Change")]
    public class ImageItem : Component
    {
        /// <summary>
        /// Private delegates for the events we are going to provide.
        /// </summary>
        private ItemPropertyChangedHandler propertyChanged;
        /// <summary>
        /// Fields for Text, ImageIndex and how the node
        /// must be drawn.
        /// </summary>
        private string text = string.Empty;
        private int imageIndex = -1;
        private ParentBand host;
        private System.Drawing.Color backColor = System.Drawing.Color.Empty;

        /// <summary>
        /// Specific attribute store. You can use the Tag-property to
        /// store additional data. See MSDN description to Tag-Property
        /// for more information.
        /// </summary>
        private object tag;

        private System.Drawing.Image image = null;

        /// <summary>
        /// One picture box is shared by every item and shows whichever item is assigned to its Item
        /// property, so only one item can be hosted in it at a time.
        /// </summary>
        private static ItemPictureBox pictureBox;

        /// <summary>
        /// Size.Empty means the text has not been measured yet; the owning bar fills this cache in
        /// through the internal Size property.
        /// </summary>
        private System.Drawing.Size size = System.Drawing.Size.Empty;

        public event ItemPropertyChangedHandler PropertyChanged
        {
            add
            {
                // Delegate.Combine and Delegate.Remove accept a null delegate, so the first add
                // and the last remove need no special case.
                this.propertyChanged = (ItemPropertyChangedHandler)System.Delegate.Combine(this.propertyChanged, value);
            }
            remove
            {
                this.propertyChanged = (ItemPropertyChangedHandler)System.Delegate.Remove(this.propertyChanged, value);
            }
        }

        /// <summary>
        /// The static constructor creates the shared picture box once, before any item or
        /// SharedPictureBox is first used.
        /// </summary>
        static ImageItem()
        {
            ImageItem.pictureBox = new ItemPictureBox();
        }

        /// <summary>
        /// This constructor creates a node with the specified Text and ImageIndex.
        /// </summary>
        /// <param name="text">The Text which must be displayed</param>
        /// <param name="ImageIndex">A valide index to an image in the ImageIndex list</param>
        public ImageItem(string text, int ImageIndex)
        {
            this.text = text;
            this.imageIndex = ImageIndex;
        }

        /// <summary>
        /// This constructor creates a node with the specified Text, ImageIndex and
        /// a specific Tag.
        /// </summary>
        /// <param name="text">The Text which must be displayed</param>
        /// <param name="imageIndex">A valide index to an image in the ImageIndex list</param>
        /// <param name="tag">Your specific attributes</param>
        public ImageItem(string text, int imageIndex, object tag)
        {
            this.text = text;
            this.imageIndex = imageIndex;
            this.tag = tag;
        }

        /// <summary>
        /// This constructor creates an normal node. The Text would be initialized
        /// as string.Empty.
        /// </summary>
        public ImageItem()
        {
            // A value of -1 means no image index is selected.
            this.imageIndex = -1;
        }

        /// <summary>
        /// Subscribers are notified before the owning bar is invalidated. An item with no host, or
        /// a host with no owner, only raises the event and causes no repaint.
        /// </summary>
        protected virtual void OnPropertyChanged(ItemProperty property)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, property);
            }
            if (this.host != null)
            {
                if (this.host.Owner != null)
                {
                    this.host.Owner.Invalidate();
                }
            }
        }

        /// <summary>
        /// Specifies the background image
        /// </summary>
        public System.Drawing.Image Image
        {
            get
            {
                return this.image;
            }
            set
            {
                // Images are compared by reference, so assigning the same Image instance again
                // raises no change.
                if (this.image != value)
                {
                    this.image = value;
                    this.OnPropertyChanged(ItemProperty.Image);
                }
            }
        }

        /// <summary>
        /// Gets and sets the index of the current picture.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                return this.imageIndex;
            }
            set
            {
                if (this.imageIndex != value)
                {
                    this.imageIndex = value;
                    this.OnPropertyChanged(ItemProperty.ImageIndex);
                }
            }
        }

        /// <summary>
        /// Gets and sets the text that must be displayed.
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                // The comparison runs before null is replaced. Setting null while the text is
                // already empty still counts as a change and raises the event.
                if (this.text != value)
                {
                    if (value == null)
                    {
                        value = string.Empty;
                    }
                    this.text = value;
                    // Clearing the cached size forces the text to be measured again after the text
                    // changes.
                    this.size = System.Drawing.Size.Empty;
                    this.OnPropertyChanged(ItemProperty.Text);
                }
            }
        }

        /// <summary>
        /// Gets or sets custom data.
        /// </summary>
        public object Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                // Tags are compared by reference, so two equal boxed values, such as two boxed 5s,
                // still count as a change.
                if (this.tag != value)
                {
                    this.tag = value;
                    this.OnPropertyChanged(ItemProperty.Tag);
                }
            }
        }

        /// <summary>
        /// Gets and sets the background color of the element
        /// </summary>
        public System.Drawing.Color BackColor
        {
            get
            {
                return this.backColor;
            }
            set
            {
                if (this.backColor != value)
                {
                    this.backColor = value;
                    this.OnPropertyChanged(ItemProperty.BackColor);
                }
            }
        }

        /// <summary>
        /// Set by the band that holds the item; OnPropertyChanged uses it to reach the control to
        /// repaint.
        /// </summary>
        [Browsable(false)]
        internal ParentBand Host
        {
            get
            {
                return this.host;
            }
            set
            {
                this.host = value;
            }
        }

        /// <summary>
        /// Sets the band that holds the item (BandCollection.Add calls this).
        /// </summary>
        internal void SetHost(ParentBand band)
        {
            this.Host = band;
        }

        /// <summary>
        /// Caches the size of the current text.
        /// </summary>
        internal System.Drawing.Size Size
        {
            get
            {
                return this.size;
            }
            set
            {
                this.size = value;
            }
        }

        internal static ItemPictureBox SharedPictureBox
        {
            get
            {
                return ImageItem.pictureBox;
            }
        }
    }
}
