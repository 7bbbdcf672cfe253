/*
 * Extends a bordered numeric up-down with image buttons placed inside its edit host window, to the
 * left or right of the text. The buttons stay in one collection. Each layout pass splits them by
 * Layout, re-parents each one natively under editHost with SetParent, sizes and places it from the
 * host's client rectangle, and sets the edit's margins to match. Collection events, a button's
 * Layout change, font, bounds and host-text changes, and handle creation all re-run SetRects,
 * which does nothing until editHost has a handle. Enabled and Active are pushed to every button,
 * and left-side buttons are invalidated after message 307.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace App.Controls
{
    public class TabStrip : BorderedNumericUpDown
    {
        private const int ButtonWidth = 14;

        private const int ButtonSpace = 2;

        /// <summary>
        /// Raised by OnPropertyChanged after Active, Spacing or ItemWidth actually change; null
        /// when no handler is attached.
        /// </summary>
        private ButtonNumericUpDownPropertyHandler propertyChanged;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddPropertyChanged(ButtonNumericUpDownPropertyHandler value)
        {
            this.propertyChanged += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemovePropertyChanged(ButtonNumericUpDownPropertyHandler value)
        {
            this.propertyChanged -= value;
        }

        /// <summary>
        /// Button width and step, used for positions and for the margin sums.
        /// </summary>
        private int itemWidth = 14;

        private int spacing = 2;

        private bool active = true;

        private ButtonCollection buttons = new ButtonCollection();

        public TabStrip()
        {
            // Collection events attach or detach buttons natively and re-run layout.
            this.buttons.AddItemInserted(new ButtonEventHandler(this.ButtonsCollectionChanged));
            this.buttons.AddItemRemoved(new ButtonEventHandler(this.ButtonsCollectionRemoved));
            this.buttons.AddCleared(new ResetHandler(this.ButtonsCollectionCleared));
            this.buttons.AddItemInserted(new ButtonEventHandler(this.ButtonsCollectionChanged));
            this.buttons.AddItemRemoved(new ButtonEventHandler(this.ButtonsCollectionRemoved));
            this.buttons.AddCleared(new ResetHandler(this.ButtonsCollectionCleared));
            // Text changes re-run layout, which also sends the margins to the edit host again.
            this.AddTextChanged(new EventHandler(this.HostTextChanged));
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                this.buttons.RemoveItemInserted(new ButtonEventHandler(this.ButtonsCollectionChanged));
                this.buttons.RemoveItemRemoved(new ButtonEventHandler(this.ButtonsCollectionRemoved));
                this.buttons.RemoveCleared(new ResetHandler(this.ButtonsCollectionCleared));
                this.buttons.RemoveItemInserted(new ButtonEventHandler(this.ButtonsCollectionChanged));
                this.buttons.RemoveItemRemoved(new ButtonEventHandler(this.ButtonsCollectionRemoved));
                this.buttons.RemoveCleared(new ResetHandler(this.ButtonsCollectionCleared));
                this.RemoveTextChanged(new EventHandler(this.HostTextChanged));
            }
            base.Dispose(disposing);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            this.SetRects();
        }

        protected override void WndProc(ref Message m)
        {
            // Runs after the base has handled the message; only left-side buttons are repainted.
            base.WndProc(ref m);
            int msg = m.Msg;
            if(msg == 307)
                this.PerformPaintButton();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.SyncButtonEnabled();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // editHost can be null here, so layout waits until it exists.
            if(this.editHost != null)
                this.SetRects();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);
            if(this.editHost != null)
                this.SetRects();
        }

        protected virtual void OnPropertyChanged(ButtonNumericUpDownProperty property)
        {
            if(this.propertyChanged != null)
                this.propertyChanged(this, property);
        }

        public bool Active
        {
            get
            {
                return this.active;
            }
            set
            {
                if(this.active == value)
                    return;
                this.active = value;
                this.SetButtonStates();
                this.OnPropertyChanged(ButtonNumericUpDownProperty.Active);
            }
        }

        public int Spacing
        {
            get
            {
                return this.spacing;
            }
            set
            {
                // Negative values and sets to the current value are ignored, so no event fires for
                // them.
                if(this.spacing == value || value < 0)
                    return;
                this.spacing = value;
                this.SetRects();
                this.OnPropertyChanged(ButtonNumericUpDownProperty.Spacing);
            }
        }

        public int ItemWidth
        {
            get
            {
                return this.itemWidth;
            }
            set
            {
                if(this.itemWidth == value || value < 0)
                    return;
                this.itemWidth = value;
                this.SetRects();
                this.OnPropertyChanged(ButtonNumericUpDownProperty.ItemWidth);
            }
        }

        public ButtonCollection Buttons
        {
            get
            {
                return this.buttons;
            }
        }

        /// <summary>
        /// Each side gets count × (ItemWidth + Spacing) + Spacing, and the left side gets 2 more.
        /// Two left buttons with ItemWidth 14 and Spacing 2 give 2×14 + 2×2 + 2 + 2 = 36, and no
        /// right buttons leave 2. The values go to editHost's handle, not to this control's.
        /// </summary>
        private void CalculateTextWidth()
        {
            int leftCount = this.GetLeftCount();
            int rightCount = this.GetRightCount();
            int leftMargin = leftCount * this.itemWidth + leftCount * this.spacing + this.spacing + 2;
            int rightMargin = rightCount * this.itemWidth + rightCount * this.spacing + this.spacing;
            GdiNative.SendMessage(this.editHost.Handle, 211, 3, GdiNative.MakeLong(leftMargin, rightMargin));
        }

        private int GetLeftCount()
        {
            int num = 0;
            for(int i = 0; i < this.buttons.Count; i++)
            {
                ImageButton button = this.buttons[i];
                if(button.Layout == ButtonAlignment.Left)
                    num++;
            }
            return num;
        }

        private int GetRightCount()
        {
            int num = 0;
            for(int i = 0; i < this.buttons.Count; i++)
            {
                ImageButton button = this.buttons[i];
                if(button.Layout == ButtonAlignment.Right)
                    num++;
            }
            return num;
        }

        private void SetRects()
        {
            ButtonCollection leftButtons = this.SetLeftButtonCollection();
            ButtonCollection rightButtons = this.SetRightButtonCollection();
            this.SetButtonAlignments(leftButtons, ButtonAlignment.Left);
            this.SetButtonAlignments(rightButtons, ButtonAlignment.Right);
        }

        private ButtonCollection SetLeftButtonCollection()
        {
            ButtonCollection buttonCollection = new ButtonCollection();
            for(int i = 0; i < this.buttons.Count; i++)
            {
                ImageButton button = this.buttons[i];
                if(button.Layout == ButtonAlignment.Left)
                    buttonCollection.Add((SizeGrip)button);
            }
            return buttonCollection;
        }

        private ButtonCollection SetRightButtonCollection()
        {
            ButtonCollection buttonCollection = new ButtonCollection();
            for(int i = 0; i < this.buttons.Count; i++)
            {
                ImageButton button = this.buttons[i];
                if(button.Layout == ButtonAlignment.Right)
                    buttonCollection.Add((SizeGrip)button);
            }
            return buttonCollection;
        }

        private void SetButtonAlignments(ButtonCollection collection, ButtonAlignment alignment)
        {
            // With no host or no host handle there is nothing to parent the buttons into, so
            // layout is skipped.
            if(this.editHost == null || this.editHost.Handle == IntPtr.Zero)
                return;
            Rectangle clientRect = GdiNative.GetClientRect(this.editHost.Handle);
            this.CalculateTextWidth();
            int count = collection.Count;
            // Right buttons run leftwards from here: host client width 100 and ItemWidth 14 give
            // 84, then 84 − 16 = 68 with Spacing 2.
            int num = clientRect.Width - this.itemWidth - 2;
            for(int i = 0; i < count; i++)
            {
                ImageButton button = collection[i];
                IntPtr parent = GdiNative.GetParent(button.Handle);
                // Native re-parenting puts the button inside the host window, and it is called
                // only when the current parent differs.
                if(parent != this.editHost.Handle)
                    GdiNative.SetParent(button.Handle, this.editHost.Handle);
                button.DisableSelectable();
                button.FocusRingThick = false;
                button.AllowResize = true;
                // Buttons are 6 pixels shorter than the control and sit at y = 1.
                button.Height = base.Height - 6;
                button.Width = this.itemWidth;
                button.Cursor = Cursors.Arrow;
                button.forceDimmed = true;

                if(alignment == ButtonAlignment.Left)
                {
                    // Left buttons start at x = 1 and step by ItemWidth + Spacing, so with 14 and
                    // 2 they sit at 1, then 17.
                    button.Location = new Point(i * this.itemWidth + this.spacing * i + 1, 1);
                }
                else
                {
                    button.Location = new Point(num - (i * this.itemWidth + this.spacing * i), 1);
                }
                button.Visible = true;
                button.AllowResize = false;
            }
        }

        private void ButtonsCollectionChanged(int index, object value)
        {
            ImageButton button = (ImageButton)value;
            button.AddPropertyChanged(new ButtonChangedHandler(this.ExtendedButtonPropertyChanged));
            // The button is detached from any managed parent first, because SetRects places it
            // natively under the host window.
            if(button.Parent != null)
                button.Parent.Controls.Remove(button);

            this.SetRects();
        }

        private void ButtonsCollectionRemoved(int index, object value)
        {
            Control control = (Control)value;
            control.Visible = false;
            // A zero parent detaches the window natively, undoing the SetParent done during
            // layout.
            GdiNative.SetParent(control.Handle, IntPtr.Zero);
            ImageButton button = (ImageButton)value;
            button.RemovePropertyChanged(new ButtonChangedHandler(this.ExtendedButtonPropertyChanged));
            this.SetRects();
        }

        private void ButtonsCollectionCleared()
        {
            for(int i = 0; i < this.buttons.Cleared.Length; i++)
            {
                ImageButton button = this.buttons.Cleared[i];
                button.RemovePropertyChanged(new ButtonChangedHandler(this.ExtendedButtonPropertyChanged));
                // Buttons are hidden and then detached natively, as in the removed handler.
                button.Visible = false;
                GdiNative.SetParent(button.Handle, IntPtr.Zero);
            }
            this.SetRects();
        }

        private void SetButtonStates()
        {
            for(int i = 0; i < this.buttons.Count; i++)
            {
                ImageButton button = this.buttons[i];
                button.DrawBorder = this.active;
            }
        }

        private void ExtendedButtonPropertyChanged(ImageButton buttonEx, ButtonExProperty property)
        {
            if(property == ButtonExProperty.Layout)
                this.SetRects();
        }

        /// <summary>
        /// Only buttons with Left layout are invalidated; this path does not redraw right-side
        /// buttons.
        /// </summary>
        private void PerformPaintButton()
        {
            ButtonCollection sets;
            sets = this.SetLeftButtonCollection();
            for(int i = 0; i < sets.Count; i++)
            {
                Control control = sets[i];
                control.Invalidate();
            }
        }

        private void SyncButtonEnabled()
        {
            for(int i = 0; i < this.buttons.Count; i++)
            {
                ImageButton button = this.buttons[i];
                // Each button follows the control's own Enabled value.
                button.Enabled = base.Enabled;
            }
        }

        private void HostTextChanged(object sender, EventArgs e)
        {
            this.SetRects();
        }
    }
}
