/*
 * Hosts image buttons inside a styled text box and keeps their placement and the edit's text
 * margins in step with the control's size and settings. The RightButtons collection holds both
 * left- and right-aligned buttons. Each layout pass splits them by Layout into a left list and a
 * right list, adds them as child controls, sizes them and sets matching margins on the edit.
 * Collection insert, remove and clear events, a button's Layout change, handle creation and every
 * bounds change all lead to SetRects. Nothing is positioned until the handle exists, so settings
 * made earlier take effect in OnHandleCreated.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace App.Controls
{
    public class ButtonTextBox : StyledTextBox
    {
        private const int ButtonWidth = 14;

        private const int ButtonSpace = 2;

        private const int ButtonBorder = 2;

        /// <summary>
        /// Raised through OnButtonPropertyChanged after ButtonInset, Active, Spacing or ItemWidth
        /// actually change; null when no handler is attached.
        /// </summary>
        private ButtonTextBoxPropertyHandler buttonPropertyChanged;

        /// <summary>
        /// Synchronized locks on the instance, so concurrent add and remove calls on the delegate
        /// field do not lose each other's updates.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddButtonPropertyChanged(ButtonTextBoxPropertyHandler value)
        {
            this.buttonPropertyChanged += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveButtonPropertyChanged(ButtonTextBoxPropertyHandler value)
        {
            this.buttonPropertyChanged -= value;
        }

        /// <summary>
        /// Width in pixels given to every button in the layout, and the per-button step in the
        /// margin sums.
        /// </summary>
        private int itemWidth = 14;

        /// <summary>
        /// Gap between buttons and the outer gap at the edge; CalculateTextWidth adds it once per
        /// button plus once more.
        /// </summary>
        private int spacing = 2;

        /// <summary>
        /// ButtonInset accepts only 1 or 2; the value sets both button height and top offset.
        /// </summary>
        private int buttonInset = 2;

        /// <summary>
        /// Copied to each button's DrawBorder by SetButtonStates.
        /// </summary>
        private bool active = true;

        private ButtonCollection mem_RightButtons = new ButtonCollection();

        public ButtonTextBox()
        {
            // The collection events send inserts, removals and clears to handlers that attach or
            // detach the button and re-run layout.
            this.mem_RightButtons.AddItemInserted(new ButtonEventHandler(this.RightButtonsCollectionChanged));
            this.mem_RightButtons.AddItemRemoved(new ButtonEventHandler(this.RightButtonsCollectionRemoved));
            this.mem_RightButtons.AddCleared(new ResetHandler(this.RightButtonsCollectionCleared));
            this.mem_RightButtons.AddItemInserted(new ButtonEventHandler(this.RightButtonsCollectionChanged));
            this.mem_RightButtons.AddItemRemoved(new ButtonEventHandler(this.RightButtonsCollectionRemoved));
            this.mem_RightButtons.AddCleared(new ResetHandler(this.RightButtonsCollectionCleared));
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // Removing a freshly created delegate works because delegate removal matches on
                // target and method, not on the delegate instance.
                this.mem_RightButtons.RemoveItemInserted(new ButtonEventHandler(this.RightButtonsCollectionChanged));
                this.mem_RightButtons.RemoveItemRemoved(new ButtonEventHandler(this.RightButtonsCollectionRemoved));
                this.mem_RightButtons.RemoveCleared(new ResetHandler(this.RightButtonsCollectionCleared));
                this.mem_RightButtons.RemoveItemInserted(new ButtonEventHandler(this.RightButtonsCollectionChanged));
                this.mem_RightButtons.RemoveItemRemoved(new ButtonEventHandler(this.RightButtonsCollectionRemoved));
                this.mem_RightButtons.RemoveCleared(new ResetHandler(this.RightButtonsCollectionCleared));
            }
            base.Dispose(disposing);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // SetButtonAlignments returns early without a handle, so this is where buttons added
            // before the handle existed first get placed.
            this.SetRects();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);
            // Right-side positions and button height depend on Width and Height, so every resize
            // or move re-runs layout.
            this.SetRects();
        }

        protected virtual void OnButtonPropertyChanged(ButtonTextBoxProperty property)
        {
            if(this.buttonPropertyChanged != null)
                this.buttonPropertyChanged(this, property);
        }

        public int ButtonInset
        {
            get
            {
                return this.buttonInset;
            }
            set
            {
                if(this.buttonInset == value)
                    return;
                // Other values are ignored without error; with 2 the buttons sit one pixel down,
                // with 1 at the top.
                if(value == 1 || value == 2)
                {
                    this.buttonInset = value;
                    this.SetRects();
                    this.OnButtonPropertyChanged(ButtonTextBoxProperty.ButtonInset);
                }
            }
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
                // Pushes the new value to every button's DrawBorder before handlers hear of the
                // change.
                this.SetButtonStates();
                this.OnButtonPropertyChanged(ButtonTextBoxProperty.Active);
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
                this.OnButtonPropertyChanged(ButtonTextBoxProperty.Spacing);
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
                this.OnButtonPropertyChanged(ButtonTextBoxProperty.ItemWidth);
            }
        }

        public ButtonCollection RightButtons
        {
            get
            {
                return this.mem_RightButtons;
            }
        }

        /// <summary>
        /// Reserves room on each side as count × (ItemWidth + Spacing) + Spacing. With two left
        /// buttons, ItemWidth 14 and Spacing 2, the left margin is 2×14 + 2×2 + 2 = 34, and zero
        /// right buttons still leave a right margin of 2. Both values go to the edit handle, packed
        /// by MakeLong, with message 211 and wParam 3.
        /// </summary>
        private void CalculateTextWidth()
        {
            int leftCount = this.GetLeftCount();
            int rightCount = this.GetRightCount();
            int leftMargin = leftCount * this.itemWidth + leftCount * this.spacing + this.spacing;
            int rightMargin = rightCount * this.itemWidth + rightCount * this.spacing + this.spacing;
            GdiNative.SendMessage(base.Handle, 211, 3, GdiNative.MakeLong(leftMargin, rightMargin));
        }

        /// <summary>
        /// A button with a Layout other than Left or Right is counted by neither this nor
        /// GetRightCount and is placed by neither list.
        /// </summary>
        private int GetLeftCount()
        {
            int num = 0;
            for(int i = 0; i < this.mem_RightButtons.Count; i++)
            {
                ImageButton button = this.mem_RightButtons[i];
                if(button.Layout == ButtonAlignment.Left)
                    num++;
            }
            return num;
        }

        private int GetRightCount()
        {
            int num = 0;
            for(int i = 0; i < this.mem_RightButtons.Count; i++)
            {
                ImageButton button = this.mem_RightButtons[i];
                if(button.Layout == ButtonAlignment.Right)
                    num++;
            }
            return num;
        }

        /// <summary>
        /// Both lists are rebuilt on each call, so the index used for positions is a button's rank
        /// among buttons on the same side, in collection order.
        /// </summary>
        private void SetRects()
        {
            ButtonCollection leftButtons = this.SetLeftButtonCollection();
            ButtonCollection rightButtons = this.SetRightButtonCollection();
            this.SetButtonAlignments(leftButtons, ButtonAlignment.Left);
            this.SetButtonAlignments(rightButtons, ButtonAlignment.Right);
        }

        /// <summary>
        /// Returns a fresh collection with no handlers attached, so adding to it does not fire the
        /// insert handlers wired to mem_RightButtons.
        /// </summary>
        private ButtonCollection SetLeftButtonCollection()
        {
            ButtonCollection buttonCollection = new ButtonCollection();
            for(int i = 0; i < this.mem_RightButtons.Count; i++)
            {
                ImageButton button = this.mem_RightButtons[i];
                if(button.Layout == ButtonAlignment.Left)
                    buttonCollection.Add((SizeGrip)button);
            }
            return buttonCollection;
        }

        private ButtonCollection SetRightButtonCollection()
        {
            ButtonCollection buttonCollection = new ButtonCollection();
            for(int i = 0; i < this.mem_RightButtons.Count; i++)
            {
                ImageButton button = this.mem_RightButtons[i];
                if(button.Layout == ButtonAlignment.Right)
                    buttonCollection.Add((SizeGrip)button);
            }
            return buttonCollection;
        }

        private void SetButtonAlignments(ButtonCollection collection, ButtonAlignment alignment)
        {
            // Without a handle the sizes and the margin message cannot apply; OnHandleCreated
            // re-runs layout later.
            if(!base.IsHandleCreated)
                return;
            this.CalculateTextWidth();
            int count = collection.Count;
            // Start x for right-side buttons, which are counted leftwards. Width 120, Spacing 2
            // and ItemWidth 14 give 120 − 2 − 14 − 4 = 100, and the second right button lands at
            // 100 − 16 = 84.
            int num = base.Width - this.spacing - this.itemWidth - 4;
            for(int i = 0; i < count; i++)
            {
                ImageButton button = collection[i];
                // Keeps repeated layout passes from adding the same child twice.
                if(!base.Controls.Contains(button))
                    base.Controls.Add(button);
                button.DisableSelectable();
                button.FocusRingThick = false;
                // Resizing is allowed only while the height and width are set here, and it is
                // locked again at the end of the loop.
                button.AllowResize = true;
                // Height 24 with ButtonInset 2 gives 24 − 3×2 = 18; with inset 1 it gives 20.
                button.Height = base.Height - (this.buttonInset + 1) * 2;
                button.Width = this.itemWidth;
                button.Cursor = Cursors.Arrow;
                button.forceDimmed = true;
                int top = this.buttonInset == 2 ? 1 : 0;

                if(alignment == ButtonAlignment.Left)
                {
                    // Left buttons step right from x = Spacing: with ItemWidth 14 and Spacing 2,
                    // the first sits at 2 and the second at 18.
                    button.Location = new Point(i * this.itemWidth + this.spacing * i + this.spacing, top);
                }
                else
                {
                    button.Location = new Point(num - (i * this.itemWidth + this.spacing * i), top);
                }
                button.Visible = true;
                button.AllowResize = false;
            }
        }

        private void RightButtonsCollectionChanged(int index, object value)
        {
            ImageButton button = (ImageButton)value;
            // The subscription makes a later Layout change on this button trigger a new layout
            // through ExtendedButtonPropertyChanged.
            button.AddPropertyChanged(new ButtonChangedHandler(this.ExtendedButtonPropertyChanged));

            this.SetRects();
        }

        private void RightButtonsCollectionRemoved(int index, object value)
        {
            // The button is hidden, taken out of Controls and unsubscribed, so it stops driving
            // this control's layout.
            Control control = (Control)value;
            control.Visible = false;
            base.Controls.Remove((Control)value);
            ImageButton button = (ImageButton)value;
            button.RemovePropertyChanged(new ButtonChangedHandler(this.ExtendedButtonPropertyChanged));
            this.SetRects();
        }

        private void RightButtonsCollectionCleared()
        {
            // Works from the Cleared array that the collection exposes rather than from the live
            // list.
            for(int i = 0; i < this.mem_RightButtons.Cleared.Length; i++)
            {
                ImageButton button = this.mem_RightButtons.Cleared[i];
                button.RemovePropertyChanged(new ButtonChangedHandler(this.ExtendedButtonPropertyChanged));
                base.Controls.Remove(button);
            }
            this.SetRects();
        }

        private void SetButtonStates()
        {
            for(int i = 0; i < this.mem_RightButtons.Count; i++)
            {
                ImageButton button = this.mem_RightButtons[i];
                button.DrawBorder = this.active;
            }
        }

        private void ExtendedButtonPropertyChanged(ImageButton buttonEx, ButtonExProperty property)
        {
            // Only a Layout change decides which side list a button joins, so other property
            // changes skip relayout.
            if(property == ButtonExProperty.Layout)
                this.SetRects();
        }
    }
}
