// A band of ImageItems (the "ParentBand" BandCollection and ImageItem belong to): its items, its
// colour, and the BandControl that shows it.
using System.ComponentModel;
using System.Drawing;
using App.Bands;

namespace App.Controls
{
    [ToolboxItem(false)]
    public class ParentBand : Component
    {
        private readonly BandCollection items;
        private BandControl owner;
        private string text = string.Empty;
        private Color backColor = SystemColors.Control;
        private Image backgroundImage;

        public ParentBand()
        {
            items = new BandCollection(this);
            items.ItemsChanged += delegate { if (owner != null) owner.LayoutBands(); };
        }

        public ParentBand(string text) : this() { this.text = text ?? string.Empty; }

        /// <summary>The control showing the band (null until it is added to one).</summary>
        public BandControl Owner { get { return owner; } internal set { owner = value; } }

        public BandCollection Items { get { return items; } }

        public string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; if (owner != null) owner.Invalidate(); }
        }

        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; if (owner != null) owner.Invalidate(); }
        }

        /// <summary>Picture drawn behind the band's items (stretched over the item area).</summary>
        public Image BackgroundImage
        {
            get { return backgroundImage; }
            set { backgroundImage = value; if (owner != null) owner.Invalidate(); }
        }
    }
}
