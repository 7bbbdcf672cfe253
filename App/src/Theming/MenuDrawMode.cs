namespace App.Theming
{
    /// <summary>How MenuHook/MenuWindow paint native menus: Default themes only the menus of our
    /// items, Forced themes every menu, Plain leaves out the removed-items line.</summary>
    public enum MenuDrawMode { Default, Forced, Plain }

    /// <summary>BitBlt raster operations (ternary ROP codes) MenuWindow copies its buffer with.</summary>
    public enum RasterOperation { SrcCopy = 0x00CC0020 }
}
