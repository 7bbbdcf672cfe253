// Types the combo boxes share and no file defines: property keys, event delegates,
// item-drawing modes and CheckComboBox's checked-index list.
using System;
using System.Collections;
using System.Drawing;

namespace App.Controls
{
    /// <summary>Something that can draw itself into a rectangle (OwnerDrawComboBox draws its
    /// current item).</summary>
    public interface IDrawable
    {
        void Draw(Graphics g, Rectangle bounds);
    }

    /// <summary>Look of the drop-down list's frame: Default is the system's, a has the drop shadow
    /// (CS_DROPSHADOW class style).</summary>
    public enum ButtonPlacement
    {
        Default = 0,
        a = 1,
    }

    /// <summary>Window class style flags (GCL_STYLE).</summary>
    [Flags]
    public enum NativeFlags : uint
    {
        None = 0,
        DropShadow = 0x00020000,
    }

    /// <summary>ColorComboBox property that changed.</summary>
    public enum ComboProperty { A }

    /// <summary>How a colour swatch is drawn.</summary>
    public enum SwatchStyle { A }

    public delegate void PropertyChangeHandler4(object sender, ComboProperty property);

    /// <summary>ImageComboBox property that changed.</summary>
    public enum ChangeKind2 { DrawMode, ImageDrawMode, ImageList, ItemPadding, ItemSizing, ShowBorder, TextPadding }

    public delegate void ComboChangeHandler(object sender, ChangeKind2 property);

    /// <summary>ImageComboBox: draw image and text (Normal) or the image alone.</summary>
    public enum ItemDrawMode { Normal, ImageOnly }

    /// <summary>ImageComboBox: the item height follows the image or the text.</summary>
    public enum ItemSizing { FitImage, FitText }

    /// <summary>How an image is drawn: ILD_* values for image lists (Normal, Blend50, Disabled
    /// as the lighter blend; overlay indexes go in 0xF00), and the placements ImageComboBox uses
    /// (Centered, Stretched), which are not image-list flags.</summary>
    [Flags]
    public enum ImageDrawMode
    {
        Normal = 0,
        Disabled = 0x2,
        Blend50 = 0x4,
        Centered = 0x10000,
        Stretched = 0x20000,
    }

    /// <summary>Image list background/foreground colour: None is CLR_NONE.</summary>
    public enum ImageBackground : uint
    {
        None = 0xFFFFFFFF,
        Default = 0xFF000000,
    }

    /// <summary>Kind of a font family, as EnumFontFamiliesEx reports it.</summary>
    public enum FontKind { None, Raster, Device, TrueType, OpenType }

    public delegate void DriveSelectedEventHandler(object sender, DriveVolumeInfo drive);

    public delegate void IndexCheckedHandler(object sender, int index);

    /// <summary>The checked item indices of a CheckComboBox, in the order they were checked.</summary>
    public class IndexCollection : CollectionBase
    {
        public int Add(int index) { return List.Add(index); }
        public object this[int i] { get { return List[i]; } }
        public bool Contains(int index) { return List.Contains(index); }
    }
}

namespace App.Controls
{
    /// <summary>ButtonComboBox property that changed.</summary>
    public enum ButtonComboBoxProperty { A, B, a }

    public delegate void PropertyChangeHandler2(object sender, ButtonComboBoxProperty property);

    /// <summary>ButtonBarComboBox layout property that changed.</summary>
    public enum ButtonCheckComboBoxProperty { ButtonBorderWidth, ButtonWidth, Flat, Spacing }

    public delegate void LayoutChangedHandler(object sender, ButtonCheckComboBoxProperty property);
}

namespace App.Controls
{
    /// <summary>ListViewComboBox property that changed.</summary>
    public enum ComboChange { DisplayMode, ColumnIndex }

    public delegate void ComboChangedHandler(object sender, ComboChange property);

    /// <summary>What ListViewComboBox's caption shows: one column of the selected row, or all.</summary>
    public enum DisplayMode2 { SingleColumn, AllColumns }
}
