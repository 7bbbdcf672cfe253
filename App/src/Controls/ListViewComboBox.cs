/*
 * Shows a selection from a hosted ExtendedListView in a drop-down box. The constructor places the
 * list view in the drop-down host and subscribes to its selection changes; each change, and the
 * first time the box becomes visible, runs SelectedInvoker, which builds the box text from a row
 * and passes an index to SetSelectedIndex. DisplayMode chooses between one column's text and all
 * columns joined by commas, and ColumnIndex picks that one column. Changing either property fires
 * Changed and repaints.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using j;

namespace App.Controls
{
    /// <summary>
    /// Drop down box that presents its items in a list view.
    /// </summary>
    [ToolboxItemAttribute(true)]
    public class ListViewComboBox : DropDownBox
    {
        private const int WM_LBUTTONDOWN = 0x0201;

        #region EVENTS
        //Pick up the events raised by the class so we can enable refresh of appropriate Form properties when the ListView property changes
        public event ComboChangedHandler Changed;
        #endregion
        
        #region FIELDS
        private ExtendedListView _AdvancedListView = null;
        private DisplayMode2 m_DisplayMode = DisplayMode2.SingleColumn;
        private int m_ColumnIndex = 0;
        private bool blnShouldPropagateImages = true;
        private bool blnShouldUpdateFocus = true;
        #endregion

        #region CONSTRUCTORS
        public ListViewComboBox() : base()
        {        
            _AdvancedListView = new ExtendedListView();
            dropDownHost.SetControl(this._AdvancedListView);
            //Force creation of the list view handle so that events and messages go through correctly
            IntPtr hand = _AdvancedListView.Handle;
            _AdvancedListView.BorderStyle = BorderStyle.None;
            _AdvancedListView.SelectedIndexChanged += new EventHandler(ListSelectedIndexChanged);
        }
        #endregion

        #region WINDOWS MESSAGING PUMP
        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);

            ListViewItem objItem = GetFocusedItem();

            // Runs once per control: blnShouldUpdateFocus is cleared here, then a left-button-down
            // is sent to the centre of the selected item, e.g. bounds at Left 0, Top 20, 100 by 16
            // give the point (50, 28).
            if (objItem != null && blnShouldUpdateFocus)
            {
                blnShouldUpdateFocus = false;
                
                Rectangle rcFocusItem = objItem.Bounds;
                Point ptMousePosition = new Point(rcFocusItem.Left + rcFocusItem.Width/2,
                    rcFocusItem.Top + rcFocusItem.Height/2);
                GdiNative.SendMessage(this._AdvancedListView.Handle, WM_LBUTTONDOWN, 0, GdiNative.MakeLParam(ptMousePosition.X, ptMousePosition.Y));
            }
        }

        protected override void  OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Only on the first time the control becomes visible: the renderer comes from
            // SmallImageStrip, or wraps SmallImageList when no strip is set, and the box text is
            // synchronised with the row already selected.
            if (this.Visible && blnShouldPropagateImages)
            {
                ImageStrip imgIcons = this._AdvancedListView.SmallImageStrip;
                if (imgIcons == null && this._AdvancedListView.SmallImageList != null)
                    imgIcons = new ImageStrip(this._AdvancedListView.SmallImageList);

                this.SetItemRenderer(imgIcons);
                blnShouldPropagateImages = false;

                ListViewItem objFocusItem = GetFocusedItem();
                if (objFocusItem != null)
                {
                    int i = objFocusItem.Index;
                    SelectedInvoker(i);
                }
            }
        }

        protected override void ResetDropDownDock()
        {
            base.ResetDropDownDock();
            this._AdvancedListView.BorderStyle = BorderStyle.None;
        }
        #endregion

        #region BASE EVENT RAISE OVERLOADS
        protected virtual void RaiseChanged(ComboChange property)
        {
            if (Changed != null)
                Changed(this, property);

            this.Invalidate();
        }
        #endregion

        #region PROPERTIES
        public override ImageStrip ItemRenderer
        {
            get
            {
                // Same fallback as OnVisibleChanged; when only SmallImageList is set, each read
                // returns a new ImageStrip wrapping it, and null comes back when neither is set.
                ImageStrip imgReturn = this._AdvancedListView.SmallImageStrip;
                if (imgReturn == null && this._AdvancedListView.SmallImageList != null)
                    imgReturn = new ImageStrip(this._AdvancedListView.SmallImageList);

                return imgReturn;
            }
        }

        public ExtendedListView AdvListViewRef
        {
            get { return _AdvancedListView; }
        }

        public DisplayMode2 DisplayMode
        {
            get { return m_DisplayMode; }
            set
            {
                // Assigning the current value raises nothing; only a real change fires Changed and
                // invalidates.
                if (m_DisplayMode != value)
                {
                    m_DisplayMode = value;
                    RaiseChanged(ComboChange.DisplayMode);
                }
            }
        }

        public int ColumnIndex
        {
            get { return m_ColumnIndex; }
            set
            {
                if (m_ColumnIndex != value)
                {
                    m_ColumnIndex = value;
                    RaiseChanged(ComboChange.ColumnIndex);
                }
            }
        }
        #endregion

        #region UTILITY FUNCTIONS
        private void ListSelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedInvoker(-1);
        }

        /// <summary>
        /// A selectedIndex of -1 means take the first selected index from the list view; any other
        /// value is used as the row directly. Returns early when there are no columns, or when -1
        /// is passed with nothing selected.
        /// </summary>
        private void SelectedInvoker(int selectedIndex)
        {
            if (_AdvancedListView.Columns.Count == 0 || (_AdvancedListView.SelectedIndices.Count == 0 && selectedIndex == -1))
                return;

            ListViewItem objSelectedItem = null;
            if (selectedIndex == -1)
            {
                selectedIndex = _AdvancedListView.SelectedIndices[0];
                if (selectedIndex < _AdvancedListView.Items.Count)
                    objSelectedItem = _AdvancedListView.Items[selectedIndex];
            }

            string strText = string.Empty;
            if (m_DisplayMode == DisplayMode2.SingleColumn)
            {
                int intColumn = m_ColumnIndex;
                // A ColumnIndex beyond the column count falls back to the item text in column 0; a
                // column for which the row has no subitem leaves the text empty.
                if (m_ColumnIndex >= _AdvancedListView.Columns.Count)
                    intColumn = 0;

                if (intColumn == 0)
                    strText = _AdvancedListView.Items[selectedIndex].Text;
                else if (intColumn < _AdvancedListView.Items[selectedIndex].SubItems.Count)
                    strText = _AdvancedListView.Items[selectedIndex].SubItems[intColumn].Text;
            }
            else if (m_DisplayMode == DisplayMode2.AllColumns)
            {
                int intColumnCount = _AdvancedListView.Columns.Count;
                // Joins column texts with ", ": for three columns whose texts are A, B and C the
                // result is "A, B, C".
                for (int i = 0; i < intColumnCount; i++)
                {
                    if (i == 0)
                    {
                        strText = _AdvancedListView.Items[selectedIndex].Text;
                        if (_AdvancedListView.Columns.Count > 1)
                            strText += ", ";
                    }
                    else
                    {
                        if (i < _AdvancedListView.Items[selectedIndex].SubItems.Count)
                            strText += _AdvancedListView.Items[selectedIndex].SubItems[i].Text;
                        if (i != intColumnCount - 1)
                            strText += ", ";
                    }
                }
            }

            // With -1 the item was looked up above and its ImageIndex is passed; with an explicit
            // index objSelectedItem stays null and the row index itself is passed.
            if (objSelectedItem != null)
                SetSelectedIndex(objSelectedItem.ImageIndex);
            else
                SetSelectedIndex(selectedIndex);

            UpdateHeight();
            Text = strText;
        }

        /// <summary>
        /// Returns the first item, in index order, whose Selected flag is set, or null when none
        /// is.
        /// </summary>
        private ListViewItem GetFocusedItem()
        {
            ListViewItem objItem = null;
            int intCount = _AdvancedListView.Items.Count;
            for (int i = 0; i < intCount; i++)
            {
                objItem = _AdvancedListView.Items[i];
                if (objItem.Selected)
                    return objItem;
            }
            return null;
        }
        #endregion
    }
}
