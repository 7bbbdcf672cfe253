/*
 * Lists the shell's computer entry followed by each logical drive, drawing every item with its
 * small system icon and shell display name. Becoming visible runs FillItems, which calls
 * LoadDrives to append entries to driveList (index 0 the computer, then drives in GetLogicalDrives
 * order) and adds their names to Items only while Items is empty, so combo items and driveList
 * entries match by index. The icon index from each shell lookup is kept in DriveType and drawn
 * from systemImageList by the three paint paths. Selection changes are forwarded to
 * SelectedDriveChanged subscribers with the DriveVolumeInfo at the selected index.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
    /// <summary>
    /// A combo box that lists "My Computer" and the logical drives with their shell icons.
    /// </summary>
    [DefaultEvent("SelectedDriveChanged")]
    [ToolboxItem(true)]
    public class DriveComboBox : FlatComboBox
    {
        /// <summary>
        /// Pixel indents: the computer entry at index 0 starts at 3 and drives at 20, so drives
        /// appear nested under it; IconSize is the small icon edge used for centring and for
        /// advancing the text past the icon.
        /// </summary>
        private const int FirstItemIndent = 3;
        private const int DriveItemIndent = 20;
        private const int IconSize = 16;

        /// <summary>
        /// Subscribers come and go only through AddDriveSelected and RemoveDriveSelected.
        /// </summary>
        private DriveSelectedEventHandler selectedDriveChanged;

        /// <summary>
        /// Synchronized locks on this instance, so concurrent add and remove calls cannot lose a
        /// delegate while combining.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddDriveSelected(DriveSelectedEventHandler value)
        {
            selectedDriveChanged += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveDriveSelected(DriveSelectedEventHandler value)
        {
            selectedDriveChanged -= value;
        }

        /// <summary>
        /// Holds DriveVolumeInfo entries read back by index in painting and in
        /// RaiseSelectedDriveChanged. LoadDrives appends on every show, but Items is filled once,
        /// so item indexes map to the leading entries.
        /// </summary>
        private ArrayList driveList = new ArrayList();
        /// <summary>
        /// Zero until the first shell lookup in LoadDrives; painting draws icons from it, so it
        /// relies on FillItems having run.
        /// </summary>
        private IntPtr systemImageList = IntPtr.Zero;

        public DriveComboBox()
        {
            SetComboStyle(ComboBoxStyle.DropDownList);
            // Routes every index change into RaiseSelectedDriveChanged.
            base.SelectedIndexChanged += new EventHandler(HandleSelectedIndexChanged);
            UpdateItemHeight();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (base.Visible)
            {
                FillItems();
                if (SelectedIndex == -1)
                {
                    // Defaults to the computer entry; the index change raises SelectedDriveChanged
                    // through the handler hooked in the constructor.
                    SelectedIndex = 0;
                }
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateItemHeight();
        }

        protected override void PaintItem(Graphics g, Rectangle bounds, int Index, bool selected, bool editSel)
        {
            base.PaintItem(g, bounds, Index, selected, editSel);
            if (Index == -1)
            {
                return;
            }

            DriveVolumeInfo drive = (DriveVolumeInfo)driveList[Index];
            // In the edit area the indent drops by 3, so the computer entry draws at 0 and drives
            // at 17.
            int offset = (Index == 0) ? FirstItemIndent : DriveItemIndent;
            if (editSel)
            {
                offset -= FirstItemIndent;
            }

            // DriveType carries the shell icon index; at -1 no icon is drawn and the text starts
            // at the indent.
            int iconIndex = drive.DriveType;
            if (iconIndex != -1)
            {
                IntPtr hdc = g.GetHdc();
                // Centres the icon, e.g. an 18-pixel item at top 40 puts it at 41.
                int iconTop = bounds.Top + (bounds.Height - IconSize) / 2;
                GdiNative.ImageList_DrawEx(systemImageList, iconIndex, hdc, bounds.Left + offset, iconTop, 0, 0, ImageBackground.None, ImageBackground.None, ImageDrawMode.Normal);
                offset += IconSize + 2;
                // The HDC must be released before DrawString, since the Graphics cannot draw while
                // its HDC is held.
                g.ReleaseHdc(hdc);
            }

            string text = drive.VolumeLabel;
            Size textSize = GdiTextHelper.MeasureText(g, text, this.Font);
            // Centres the text the same way, using its measured height.
            int textTop = bounds.Top + (bounds.Height - textSize.Height) / 2;
            using (Brush textBrush = new SolidBrush(this.ForeColor))
            {
                g.DrawString(text, this.Font, textBrush, new Point(bounds.Left + offset, textTop));
            }
        }

        /// <summary>
        /// Same layout as PaintItem but without the edit-area indent reduction, and the text is
        /// drawn into a rectangle instead of at a point.
        /// </summary>
        protected override void PaintInflatedItem(Graphics g, Rectangle bounds, int Index, bool selected, bool editSel)
        {
            base.PaintInflatedItem(g, bounds, Index, selected, editSel);
            if (Index == -1)
            {
                return;
            }

            DriveVolumeInfo drive = (DriveVolumeInfo)driveList[Index];
            int offset = (Index == 0) ? FirstItemIndent : DriveItemIndent;

            int iconIndex = drive.DriveType;
            if (iconIndex != -1)
            {
                IntPtr hdc = g.GetHdc();
                int iconTop = bounds.Top + (bounds.Height - IconSize) / 2;
                GdiNative.ImageList_DrawEx(systemImageList, iconIndex, hdc, bounds.Left + offset, iconTop, 0, 0, uint.MaxValue, uint.MaxValue, ImageDrawMode.Normal);
                offset += IconSize + 2;
                g.ReleaseHdc(hdc);
            }

            string text = drive.VolumeLabel;
            Size textSize = GdiTextHelper.MeasureText(g, text, this.Font);
            int textTop = bounds.Top + (bounds.Height - textSize.Height) / 2;
            Rectangle textBounds = new Rectangle(bounds.Left + offset, textTop, bounds.Width - ButtonWidth, textTop + textSize.Height);
            using (Brush textBrush = new SolidBrush(this.ForeColor))
            {
                g.DrawString(text, this.Font, textBrush, textBounds);
            }
        }

        /// <summary>
        /// Redraws the selected drive over the disabled base rendering, with the icon blended at
        /// 50% and the text in OuterBorderColor.
        /// </summary>
        protected override void DrawDisabled()
        {
            base.DrawDisabled();
            using (Graphics g = base.CreateGraphics())
            {
                Rectangle bounds = base.ClientRectangle;
                int index = SelectedIndex;
                int offset = (index == 0) ? FirstItemIndent : DriveItemIndent;

                // With nothing selected (including an empty list) no drive is drawn.
                if (index == -1)
                {
                    return;
                }
                DriveVolumeInfo drive = (DriveVolumeInfo)driveList[index];
                int iconIndex = drive.DriveType;
                if (iconIndex != -1)
                {
                    IntPtr hdc = g.GetHdc();
                    int iconTop = bounds.Top + (bounds.Height - IconSize) / 2;
                    GdiNative.ImageList_DrawEx(systemImageList, iconIndex, hdc, bounds.Left + offset, iconTop, 0, 0, uint.MaxValue, uint.MaxValue, ImageDrawMode.Blend50);
                    offset += IconSize + 2;
                    g.ReleaseHdc(hdc);
                }

                string text = drive.VolumeLabel;
                Size textSize = GdiTextHelper.MeasureText(g, text, this.Font);
                int textTop = bounds.Top + (bounds.Height - textSize.Height) / 2;
                Rectangle textBounds = new Rectangle(bounds.Left + offset, textTop, bounds.Width - ButtonWidth, textTop + textSize.Height);
                using (Brush textBrush = new SolidBrush(this.OuterBorderColor))
                {
                    g.DrawString(text, this.Font, textBrush, textBounds);
                }
            }
        }

        public ComboBoxStyle GetComboStyle()
        {
            return base.DropDownStyle;
        }

        /// <summary>
        /// Any style other than DropDownList is ignored without error.
        /// </summary>
        public void SetComboStyle(ComboBoxStyle value)
        {
            // Only the drop-down list style is supported.
            if (value == ComboBoxStyle.DropDownList)
            {
                base.DropDownStyle = value;
            }
        }

        public ComboBox.ObjectCollection GetItems()
        {
            return base.Items;
        }

        private void FillItems()
        {
            LoadDrives();
            int count = driveList.Count;
            // Items is filled only once; later shows still reload driveList but leave the list
            // unchanged.
            if (GetItems().Count != 0)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                DriveVolumeInfo drive = (DriveVolumeInfo)driveList[i];
                GetItems().Add(drive.VolumeLabel);
            }
        }

        /// <summary>
        /// Builds the computer entry first, with an empty path, then one entry per logical drive
        /// root.
        /// </summary>
        private void LoadDrives()
        {
            string[] logicalDrives = Directory.GetLogicalDrives();

            DriveVolumeInfo computer = new DriveVolumeInfo(string.Empty, "My Computer");
            string displayName;
            string typeName;
            int iconIndex;
            IntPtr computerIdList;
            // Obtains an id list for the Drives special folder so its name, type and icon can be
            // looked up through the PIDL overload of GetFileInfo.
            GdiNative.SHGetSpecialFolderLocation(IntPtr.Zero, SpecialFolder.Drives, out computerIdList);
            GetFileInfo(computerIdList, out displayName, out typeName, out iconIndex);

            IMemAllocator allocator = null;
            // The id list came from the shell allocator, so it is freed through the IMalloc from
            // SHGetMalloc, which is then released.
            GdiNative.SHGetMalloc(out allocator);
            allocator.Free(computerIdList);
            IComObject comObject = (IComObject)allocator;
            comObject.Release();

            computer.DriveType = iconIndex;
            computer.VolumeLabel = displayName;
            computer.FileSystemType = typeName;
            driveList.Add(computer);

            foreach (string path in logicalDrives)
            {
                string volumeName;
                string fileSystemName;
                int serialNumber;
                int maxFileNameLength;
                int fileSystemFlags;
                // The return value is not checked; if the call writes nothing, the names come back
                // as empty strings.
                GetVolumeInfo(path, out volumeName, out fileSystemName, out serialNumber, out maxFileNameLength, out fileSystemFlags);

                DriveVolumeInfo drive = new DriveVolumeInfo(path, volumeName);
                driveList.Add(drive);
                drive.AvailableBytes = serialNumber;
                drive.FreeBytes = maxFileNameLength;
                drive.TotalBytes = fileSystemFlags;

                string driveDisplayName;
                string driveTypeName;
                int driveIconIndex;
                GetFileInfo(path, out driveDisplayName, out driveTypeName, out driveIconIndex);
                // Replaces the volume label with the shell display name, which is the text
                // FillItems puts in the list.
                drive.VolumeLabel = driveDisplayName;
                drive.Description = driveTypeName;
                drive.DriveType = driveIconIndex;
            }
        }

        private void GetVolumeInfo(string drivePath, out string volumeName, out string fileSystemName, out int serialNumber, out int maxFileNameLength, out int fileSystemFlags)
        {
            // Both buffers hold 1024 characters, and that capacity is passed to the call.
            StringBuilder volumeNameBuffer = new StringBuilder(1024);
            StringBuilder fileSystemNameBuffer = new StringBuilder(1024);
            GdiNative.GetVolumeInformation(drivePath, volumeNameBuffer, 1024, out serialNumber, out maxFileNameLength, out fileSystemFlags, fileSystemNameBuffer, 1024);
            volumeName = volumeNameBuffer.ToString();
            fileSystemName = fileSystemNameBuffer.ToString();
        }

        private void GetFileInfo(string drivePath, out string displayName, out string typeName, out int iconIndex)
        {
            FileInfo2 info = new FileInfo2();
            LookupOptions options = LookupOptions.SHGFI_SYSICONINDEX | LookupOptions.SHGFI_TYPENAME | LookupOptions.SHGFI_DISPLAYNAME | LookupOptions.SHGFI_SMALLICON;
            // Every lookup overwrites systemImageList with the handle SHGetFileInfo returns for
            // SHGFI_SYSICONINDEX.
            systemImageList = GdiNative.SHGetFileInfo(drivePath, 0, out info, Marshal.SizeOf(typeof(FileInfo2)), options);
            iconIndex = info.iIcon;
            displayName = info.szDisplayName;
            typeName = info.szTypeName;
        }

        private void GetFileInfo(IntPtr idl, out string displayName, out string typeName, out int iconIndex)
        {
            FileInfo2 info = new FileInfo2();
            // Adds SHGFI_PIDL so the shell reads the pointer as an id list rather than a path.
            LookupOptions options = LookupOptions.SHGFI_SYSICONINDEX | LookupOptions.SHGFI_TYPENAME | LookupOptions.SHGFI_DISPLAYNAME | LookupOptions.SHGFI_PIDL | LookupOptions.SHGFI_SMALLICON;
            systemImageList = GdiNative.SHGetFileInfo(idl, 0, out info, Marshal.SizeOf(typeof(FileInfo2)), options);
            iconIndex = info.iIcon;
            displayName = info.szDisplayName;
            typeName = info.szTypeName;
        }

        private void HandleSelectedIndexChanged(object sender, EventArgs e)
        {
            RaiseSelectedDriveChanged();
        }

        private void RaiseSelectedDriveChanged()
        {
            // Without subscribers, or with no selection (-1), no event is raised.
            if (selectedDriveChanged == null)
            {
                return;
            }
            int index = SelectedIndex;
            if (index != -1)
            {
                selectedDriveChanged(this, (DriveVolumeInfo)driveList[index]);
            }
        }

        private void UpdateItemHeight()
        {
            // The row fits both icon and font plus 2 pixels, e.g. a 13-pixel font gives 16 + 2 =
            // 18, and a 20-pixel font gives 22.
            int height = Math.Max(IconSize, this.Font.Height);
            base.ItemHeight = height + 2;
        }
    }
}
