/*
 * A flat combo box that paints item text itself and can apply a native frame effect to its
 * drop-down window. The base class calls PaintItem, PaintInflatedItem and DrawDisabled. Each takes
 * text from GetItemText when a DataSource is bound, and from GetMemberText otherwise, which reads
 * DisplayMember, then ValueMember, through reflection. ShowFrame and ButtonPlacement both feed
 * InternalDropShadowOn. It applies the flags from GdiNative.A(buttonPlacement) to the drop-down
 * window, and it runs again once the handle exists.
 */
namespace App.Controls {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Imaging;
    using j;
    using G;
    
    /// <summary>
    /// An owner drawn ComboBox that draws its items from the bound display or value member
    /// and can apply a drop shadow to its drop-down window.
    /// </summary>
    [ToolboxItem(true)]
    public class OwnerDrawComboBox : FlatComboBox, IDrawable {
        #region Fields
        /// <summary>
        /// Off by default; while false, InternalDropShadowOn does nothing regardless of
        /// ButtonPlacement.
        /// </summary>
        private bool showFrame = false;
        private ButtonPlacement buttonPlacement = ButtonPlacement.a;
        #endregion

        public OwnerDrawComboBox(bool toolBarUse) : base(toolBarUse) {
            this.Constructor();
        }
        
        public OwnerDrawComboBox() {
            this.Constructor();
        }
        
        /// <summary>
        /// Turns UserPaint, Opaque and AllPaintingInWmPaint off, so the native control keeps its
        /// own painting and the item painting goes through the base class hooks.
        /// </summary>
        private void Constructor() {
            this.SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.Opaque |
                ControlStyles.AllPaintingInWmPaint, false);
        }

        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            this.InternalDropShadowOn();
        }

        /// <summary>
        /// Index -1 means there is no item, so only the base painting runs.
        /// </summary>
        protected override void PaintItem(Graphics g, Rectangle bounds, int index, bool selected, bool editSel) {
            base.PaintItem(g, bounds, index, selected, editSel);
            if(index == -1)
                return;
            Size size = GdiTextHelper.MeasureText(g,base.Items[index].ToString(),this.Font);
            // The text is centered vertically using the item's ToString height. Example: bounds at
            // top 0 and 20 high with text 14 high give top = 3.
            int top = bounds.Top + (bounds.Height - size.Height) / 2;
            // With a data source the text comes from GetItemText. Without one, GetMemberText reads
            // the display or value member through reflection.
            if(base.DataSource != null) {
                using( Brush brush = new SolidBrush(this.ForeColor) ) {
                    this.DrawItemText(
                        g,brush,
                        index,new Point(bounds.Left + 1,top));
                }
            }
            else {
                string drawItemString = this.GetMemberText(index);
                using( Brush brush = new SolidBrush(this.ForeColor) ) {
                    g.DrawString(drawItemString,Font,brush,new Point(bounds.Left + 1,top));
                }
            }
        }
        /// <summary>
        /// Like PaintItem, but the text sits 4 pixels in and 14 pixels lower. Without a DataSource
        /// it is drawn into a rectangle that stops short of the button, so longer text wraps or is
        /// clipped.
        /// </summary>
        protected override void PaintInflatedItem(Graphics g, Rectangle bounds, int index, bool selected, bool editSel) {
            base.PaintInflatedItem(g, bounds, index, selected, editSel);
            if(index == -1)
                return;

            const int		xOffsetInside = 4;
            Size       size       = GdiTextHelper.MeasureText(g,base.Items[index].ToString(),this.Font);
            int        top        = bounds.Top + ((bounds.Height - size.Height) / 2) + 14;
            // Example: bounds 120 wide with a ButtonWidth of 16 give a layout width of 120 - 16 -
            // 4 = 100.
            Rectangle  layoutRect = new Rectangle(
                bounds.Left + xOffsetInside, top,
                bounds.Width - this.ButtonWidth - xOffsetInside,
                top + size.Height);

            if(base.DataSource != null) {
                using( Brush brush = new SolidBrush(this.ForeColor) ) {
                    this.DrawItemText(
                        g,brush,
                        index,new Point(bounds.Left + xOffsetInside,top));
                }
            }
            else {
                string drawItemString = this.GetMemberText(index);
                using( Brush brush = new SolidBrush(this.ForeColor) ) {
                    g.DrawString(drawItemString,Font,brush,layoutRect);
                }
            }
        }
        /// <summary>
        /// Draws the selected text in OuterBorderColor, but only when an item is selected and the
        /// style is not DropDown, since in DropDown style the edit box shows the text itself.
        /// </summary>
        protected override void DrawDisabled() {
            base.DrawDisabled();
            int selectedIndex = base.SelectedIndex;
            if(selectedIndex == -1 || base.DropDownStyle == ComboBoxStyle.DropDown)
                return;

            using( Graphics g = base.CreateGraphics() ) {
                using( Brush brush = new SolidBrush(this.OuterBorderColor) ) {
                    Rectangle rect = base.ClientRectangle;
                    Size size      = GdiTextHelper.MeasureText(g,base.Items[selectedIndex].ToString(),this.Font);
                    const int xOffset = 4;
                    int top = rect.Top + (rect.Height - size.Height) / 2;
                    Rectangle drawRect = new Rectangle(rect.Left + xOffset,top,rect.Width - xOffset - this.ButtonWidth - xOffset,top + size.Height - 1);

                    string drawItemString = base.DataSource != null ? this.GetItemText(this.Items[selectedIndex]) : this.GetMemberText(selectedIndex);
                    g.DrawString(drawItemString,this.Font,brush,drawRect);
                }
            }
        }
        protected void DrawItemText(Graphics g, Brush brush, int index, Point point) {
            string s = this.GetItemText(index);
            g.DrawString(s,this.Font,brush,point);
        }

        #region Theme Support
        [Category("Appearance")]
		[Description("The Theme (color & visual scheme) associated with this control.")]
		public ButtonPlacement ButtonPlacement {
			get {
				return this.buttonPlacement;
			}
            set {
                // A change is applied to the drop-down window immediately, but only while
                // ShowFrame is on.
                if(this.buttonPlacement != value) {
				    this.buttonPlacement = value;
                    this.InternalDropShadowOn();
                }
			}
		}
        #endregion
        #region Drop Shadow support
        [Category("Appearance")]
		[Description("Turns the Drop Shadow effect on/off.")]
		public virtual bool ShowFrame {
			get {
				return this.showFrame;
			}
			set {
				if(this.showFrame != value) {
					this.showFrame = value;
                    this.InternalDropShadowOn();
				}
			}
		}
        /// <summary>
        /// Draws nothing when SelectedItem is null. Otherwise it draws the item's ToString text 4
        /// pixels in from the left, then a filled button rectangle at the right with a glyph drawn
        /// by BitmapUtility.A.
        /// </summary>
        public void Draw(Graphics g, Rectangle bounds) {
            object item = base.SelectedItem;
            if(item != null) {
                string s = item.ToString();
                Size size = GdiTextHelper.MeasureText(g,s,Font);
                int top = bounds.Top + (bounds.Height - size.Height) / 2;
                Rectangle itemBounds = new Rectangle(
                    bounds.Left + 4,top,size.Width,size.Height);
                GdiTextHelper.DrawText(g,s,Font,itemBounds);
                // Example: bounds from top 0, right edge 120 and 24 high, with ButtonWidth 16,
                // give a button rectangle at (103,2) that is 16 wide and 20 high.
                Rectangle rectangle = new Rectangle(
                    bounds.Right - base.ButtonWidth - 1,
                    bounds.Top + 2,
                    base.ButtonWidth,
                    bounds.Height - 4);
                using( Brush brush = new SolidBrush(this.ButtonBackColor) ) {
                    g.FillRectangle(brush,rectangle);
                }
                using( Brush brush = new SolidBrush(this.ButtonTextColor) ) {
                    BitmapUtility.A(g,rectangle,GlyphHelper.a,brush);
                }
            }
        }
        #endregion
        #region Helper Functions
        /// <summary>
        /// DisplayMember takes precedence over ValueMember. Any exception from the reflection
        /// lookup, including a missing property or a null property value, is caught and the item's
        /// ToString text is returned instead.
        /// </summary>
        internal string GetMemberText(int index) {
            string drawItemString = base.Items[index].ToString();
            string stringProperty;
            try {
                if(base.DisplayMember != null && base.DisplayMember != string.Empty) {
                    stringProperty  = base.DisplayMember;
                    object o        = base.Items[index];
                    object valueObj = ReflectionInvoker.GetProperty(o.GetType(),base.Items[index],stringProperty,new object[0]);
                    drawItemString  = valueObj.ToString();
                }
                else if(base.ValueMember != null && base.ValueMember != string.Empty) {
                    stringProperty  = base.ValueMember;
                    object o        = base.Items[index];
                    object valueObj = ReflectionInvoker.GetProperty(o.GetType(), base.Items[index], stringProperty, new object[0]);
                    drawItemString  = valueObj.ToString();
                }
            }
            catch(Exception ) {
            }
            return drawItemString;
        }
        /// <summary>
        /// Requires ShowFrame on, a created handle, and a drop-down window that has a handle;
        /// otherwise the call is silently skipped.
        /// </summary>
        private void InternalDropShadowOn() {
            if(this.showFrame && base.DropDownWindow != null && base.DropDownWindow.Handle != IntPtr.Zero && base.IsHandleCreated) {
                uint val = GdiNative.A(this.buttonPlacement);
                GdiNative.A(base.DropDownWindow.Handle,(NativeFlags)val);
            }
        }
        #endregion
    }
}
