// ThemeColors under the names MenuHost themes a ContextMenuComponent with: the image margin's
// base colour, the frame of the hot item, its fill, and the separator lines.
using System.Drawing;

namespace App.Theming
{
    public partial class ThemeColors
    {
        /// <summary>The image margin's colour (the stripe).</summary>
        public Color Base { get { return this.StripeColor(); } }

        /// <summary>The frame of the hot item (the border colour).</summary>
        public Color Highlight { get { return this.BorderColor(); } }

        /// <summary>The fill of the hot item.</summary>
        public Color Selection { get { return this.SelectionColor(); } }

        /// <summary>Separator lines (the text shadow grey).</summary>
        public Color Separator { get { return this.TextDropShadowColor(); } }
    }
}
