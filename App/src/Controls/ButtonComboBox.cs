/*
 * A combo box whose edit window hosts a row of buttons from a ButtonCollection, placed in two
 * groups at the left and right ends of the edit area. Changes to the collection reach the handler
 * methods, which detach or prepare buttons and rerun InternalResetBarLayout. Layout also reruns on
 * font changes, handle creation, bounds changes and changes to the button width or spacing. Each
 * layout pass sets the edit margins so typed text stays clear of the buttons, then sizes and
 * positions each button. Nothing is laid out until base.DropDownWindow exists and has a handle.
 */
namespace App.Controls {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using g;
    using j;
    using K;
    
    /// <summary>
    /// An extended ComboBox with an integrated ToolBar whose buttons are placed inside
    /// the edit area of the combo box, aligned to its left or right side.
    /// </summary>
    [DefaultEvent("ButtonComboBoxPropertyChange")]
    public class ButtonComboBox : OwnerDrawComboBox {
        #region IntegratedToolBar class
        /// <summary>
        /// Raised through RaiseChange by ButtonsEnabled, ButtonSpacing and ButtonWidth2 only, with
        /// a ButtonComboBoxProperty identifying the setter.
        /// </summary>
        public event PropertyChangeHandler2 PropertyChange;

        private const int defaultButtonWidth   = 14;
        private const int defaultButtonSpacing = 2;

        private int buttonWidth   = defaultButtonWidth;
        private int buttonSpacing = defaultButtonSpacing; // space between buttons
        private bool toolBarUse = true;
        private TextBox textBox = new TextBox();
        private ButtonCollection buttonCollection = new ButtonCollection();

        /// <summary>
        /// Hands the three collection handlers to buttonCollection through b and d. Those handlers
        /// are what keep the hosted buttons in step with the collection's contents.
        /// </summary>
        public ButtonComboBox() {
            this.buttonCollection.b(new ButtonEventHandler(this.OnButtonCollectionChange));
            this.buttonCollection.d(new ButtonEventHandler(this.OnButtonCollectionChangeRemove));
            this.buttonCollection.b(new ResetHandler(this.OnComButtonCollectionChangeClearRemoveInsert));
            this.buttonCollection.b(new ButtonEventHandler(this.OnButtonCollectionChange));
            this.buttonCollection.d(new ButtonEventHandler(this.OnButtonCollectionChangeRemove));
            this.buttonCollection.b(new ResetHandler(this.OnComButtonCollectionChangeClearRemoveInsert));
        }
        /// <summary>
        /// Only when disposing is true, the same handlers are passed to C and E before the base
        /// class is disposed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                this.buttonCollection.C(new ButtonEventHandler(this.OnButtonCollectionChange));
                this.buttonCollection.E(new ButtonEventHandler(this.OnButtonCollectionChangeRemove));
                this.buttonCollection.C(new ResetHandler(this.OnComButtonCollectionChangeClearRemoveInsert));
                this.buttonCollection.C(new ButtonEventHandler(this.OnButtonCollectionChange));
                this.buttonCollection.E(new ButtonEventHandler(this.OnButtonCollectionChangeRemove));
                this.buttonCollection.C(new ResetHandler(this.OnComButtonCollectionChangeClearRemoveInsert));
            }
            base.Dispose(disposing);
        }
        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
            this.InternalResetBarLayout();
        }
        /// <summary>
        /// The base window procedure runs first. For 0x0133 only, the left-aligned buttons are then
        /// invalidated so they repaint over the edit area.
        /// </summary>
        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);
            int rawMessage = m.Msg;
            if( rawMessage != 0x0133 )                    // WM_CTLCOLOREDIT
                return;
            this.InternalPaintContainedButtons();
        }
        protected override void OnEnabledChanged(EventArgs e) {
            base.OnEnabledChanged(e);
            this.InternalEnabledChanged();
        }

        #region Handle & Location/Size Related
        /// <summary>
        /// Layout needs the edit window, so it is skipped if base.DropDownWindow is still null
        /// after the handle is created.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            if(base.DropDownWindow != null)
                this.InternalResetBarLayout();
        }

        /// <summary>
        /// Lays out the ToolBar buttons again whenever the bounds change.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
            base.SetBoundsCore (x, y, width, height, specified);
            if(base.DropDownWindow != null) {
                this.InternalResetBarLayout();
            }
        }
        #endregion
        #region Events
        protected virtual void RaiseChange(ButtonComboBoxProperty property) {
            // Notify anyone listening to this event
            if(this.PropertyChange != null)
                this.PropertyChange(this,property);
        }
        #endregion
        #region Properties
        [Category("ToolBar")]
		[Description("The drop down style; only DropDown is accepted")]
        public ComboBoxStyle DropDownMode {
            // Any style other than ComboBoxStyle.DropDown is ignored. The buttons live in the edit
            // window, which the other styles would not provide in the same form.
            get { return base.DropDownStyle; }
            set {
                if(value == ComboBoxStyle.DropDown) 
                    base.DropDownStyle = value;
            }
        }
        [Category("ToolBar")]
		[Description("Attaches the ComboBox with a ToolBar")]
		public bool ButtonsEnabled {
			get {
				return this.toolBarUse;
			}
			set {
                // On change, pushes the new flag into every button through a(bool) and raises
                // PropertyChange.
                if(this.toolBarUse != value) {
				    this.toolBarUse = value;
                    this.InternalSynchronizeBarButtonsTheme();
                    this.RaiseChange(ButtonComboBoxProperty.B);
                }
			}
		}
        [Category("ToolBar")]
		[Description("The space between the buttons contained within the ToolBar")]
		public int ButtonSpacing {
			get {
				return this.buttonSpacing;
			}
			set {
                // Unchanged values and negative values are ignored; accepted values trigger a full
                // relayout before the event is raised.
                if (this.buttonSpacing != value && value >= 0) {
                    this.buttonSpacing = value;
                    this.InternalResetBarLayout();
                    this.RaiseChange(ButtonComboBoxProperty.a);
                }
			}
		}

        [Category("ToolBar")]
        [Description("The individual width for each buton contained within the Toolbar")]
        public new int ButtonWidth2 {
            get { return this.buttonWidth; }
            set {
                // Same rules as ButtonSpacing: unchanged and negative values are ignored, and
                // accepted values trigger a relayout.
                if(this.buttonWidth != value && value >= 0) {
                    this.buttonWidth = value;
                    this.InternalResetBarLayout();
                    this.RaiseChange(ButtonComboBoxProperty.A);
                }
            }
        }
        [Category("ToolBar ")]
        [Description("The Collection of Buttons which will appear in the ComboBoxEx & Toolbar")]
        public ButtonCollection IntegratedToolBar {
            // Returns the live collection, not a copy, so items added or removed through it go
            // straight to the handlers registered in the constructor.
            get { return this.buttonCollection; }
        }
        #endregion
        #region Helper Functions
        // sets the left/right margins of the edit box so the text leaves room for the buttons
        private void InternalSetEditMargins() {
            // Called only from InternalMoveButtons, after it has checked that DropDownWindow and
            // its handle exist.
            int leftCount   = this.InternalLeftButtonsCount();
            int rightCount  = this.InternalRightButtonsCount();
            // Example: two left buttons and one right button, with width 14 and spacing 2, give a
            // left margin of 28+4+2+2 = 36 and a right margin of 14+2+2 = 18.
            int leftMargin  = leftCount * this.buttonWidth + leftCount * this.buttonSpacing + this.buttonSpacing + 2;
            int rightMargin = rightCount * this.buttonWidth + rightCount * this.buttonSpacing + this.buttonSpacing;
            if(base.DropDownWindow != null)
                base.DropDownWindow.A(leftMargin);
            GdiNative.a(base.DropDownWindow.Handle, 0x00D3, 3, GdiNative.a(leftMargin, rightMargin)); // EM_SETMARGINS, EC_LEFTMARGIN | EC_RIGHTMARGIN
        }
        // counts the buttons aligned to the left
        private int InternalLeftButtonsCount() {
            // Scans the whole collection on every call; only buttons whose a() returns
            // ButtonAlignment.A are counted.
            int count = 0;
            for(int i=0/*not a typo*/; i < this.buttonCollection.Count; i++) {
                SizeGrip button = this.buttonCollection.A(i);
                if( button.a() == ButtonAlignment.A)
                    count++;
            }
            return count;
        }
        // counts the buttons aligned to the right
        private int InternalRightButtonsCount() {
            int count = 0;
            for(int i=0/*not a typo*/; i < this.buttonCollection.Count; i++) {
                SizeGrip button = this.buttonCollection.A(i);
                if(button.a() == ButtonAlignment.a)
                    count++;
            }
            return count;
        }
        /// <summary>
        /// InternalMoveButtons is called once per side, and each call also reapplies the edit
        /// margins.
        /// </summary>
        private void InternalResetBarLayout() {
            ButtonCollection leftButtonsCollection  = this.LeftButtonsCollection;
            ButtonCollection rightButtonsCollection = this.RightButtonsCollection;
            this.InternalMoveButtons(
                leftButtonsCollection,
                ButtonAlignment.A);
            this.InternalMoveButtons(
                rightButtonsCollection,
                ButtonAlignment.a);
        }
        /// <summary>
        /// Builds a fresh collection on every read, holding the same button objects in their
        /// original order, filtered by alignment.
        /// </summary>
        private ButtonCollection LeftButtonsCollection {
            get {
                ButtonCollection buttonCollection = new ButtonCollection();
                for(int i =0/*not a typo*/; i < this.buttonCollection.Count;  i++) {
                    SizeGrip button = this.buttonCollection.A(i);
                    if( button.a() == ButtonAlignment.A)
                        buttonCollection.A(button);
                }
                return buttonCollection;
            }
        }
        private ButtonCollection RightButtonsCollection {
            get {
                ButtonCollection buttonCollection = new ButtonCollection();
                for(int i=0/*not a typo*/; i < this.buttonCollection.Count; i++) {
                    SizeGrip button = this.buttonCollection.A(i);
                    if(button.a() == ButtonAlignment.a)
                        buttonCollection.A(button);
                }
                return buttonCollection;
            }
        }
        /// <summary>
        /// Does nothing until the edit window has a handle; the callers rely on this to ignore
        /// layout requests that arrive before the window exists.
        /// </summary>
        private void InternalMoveButtons(ButtonCollection collection, ButtonAlignment alignment) {
            if(base.DropDownWindow == null || base.DropDownWindow.Handle == IntPtr.Zero)
                return;

            Rectangle rectangle = GdiNative.did(base.DropDownWindow.Handle);
            this.InternalSetEditMargins();
            int buttonAmount = collection.Count;
            // Right-side buttons count leftward from this x. Example: an edit window 120 wide with
            // button width 14 gives x = 106, and with spacing 2 the second right button sits at
            // 90.
            int x = rectangle.Width - buttonWidth;
            for(int i =0; i < buttonAmount;  i++) {
                // The djq call is skipped when d already returns the edit window's handle, so a
                // button is attached once and not again on every layout pass.
                SizeGrip buttonEx   = collection.A(i);
                
                // add a control into 'Child' style control above ourselves
                if(GdiNative.d(buttonEx.Handle)!=base.DropDownWindow.Handle)
                    GdiNative.djq(buttonEx.Handle, base.DropDownWindow.Handle);

                buttonEx.dpe();
                buttonEx.B(false);
                buttonEx.C(true);
                // Example: a combo box 21 pixels high gets 15 pixel buttons. Left buttons sit at x
                // = 3, 19, 35 and so on, with width 14 and spacing 2.
                buttonEx.Height = base.Height - 6; // 6 pixels gives us enough line to follow the top/bottom
                buttonEx.Width  = this.buttonWidth; 
                buttonEx.Cursor = Cursors.Arrow;
                buttonEx.ahf=true;

                // left/right button array
                if(alignment == ButtonAlignment.A)
                    buttonEx.Location = new Point(i * this.buttonWidth + this.buttonSpacing * i + 3, 0);
                else
                    buttonEx.Location = new Point(x - (i * this.buttonWidth + this.buttonSpacing * i), 0);
                buttonEx.Visible  = true;
                buttonEx.C(false);
            }
        }
        /// <summary>
        /// Runs for a button added to the collection. It passes OnButtonPropertyChange to the
        /// button and removes it from any current WinForms parent, and the relayout then attaches
        /// it to the edit window.
        /// </summary>
        private void OnButtonCollectionChange(int index, object value) {
            SizeGrip button = (SizeGrip)value;
            button.a(
                new ButtonChangedHandler(this.OnButtonPropertyChange));
            if(button.Parent != null)
                button.Parent.Controls.Remove(button);
            this.InternalResetBarLayout();
        }
        /// <summary>
        /// Runs for a removed button: it is hidden, detached from the edit window, and given
        /// OnButtonPropertyChange through B, and the remaining buttons close up in the relayout.
        /// </summary>
        private void OnButtonCollectionChangeRemove(int index, object value) {
            Control ctrl = (Control)value;
            ctrl.Visible = false;
            GdiNative.djq(ctrl.Handle, IntPtr.Zero);        // resets parent back to zero so we can re-attach

            SizeGrip button = (SizeGrip)value;
            button.B(
                new ButtonChangedHandler(this.OnButtonPropertyChange));
            this.InternalResetBarLayout();
        }
        /// <summary>
        /// Handles a bulk clear by treating each button in the collection's Cleared array like a
        /// single removal, then running one relayout for all of them.
        /// </summary>
        private void OnComButtonCollectionChangeClearRemoveInsert() {
            for(int i=0; i < this.buttonCollection.Cleared.Length; i++) {
                SizeGrip button = this.buttonCollection.Cleared[i];
                button.B(new ButtonChangedHandler(this.OnButtonPropertyChange));
                button.Visible = false;
                GdiNative.djq(button.Handle, IntPtr.Zero);    // resets parent back to zero so we can re-attach
            }
            this.InternalResetBarLayout();
        }
        private void InternalSynchronizeBarButtonsTheme() {
            for(int i=0/*not a typo*/; i < buttonCollection.Count; i++) {
                SizeGrip button = this.buttonCollection.A(i);
                button.a(this.toolBarUse);
            }
        }
        /// <summary>
        /// Only ButtonExProperty.g causes a relayout; every other property change from a button is
        /// ignored here.
        /// </summary>
        private void OnButtonPropertyChange(ImageButton buttonEx, ButtonExProperty property) {
            switch(property) {
                case ButtonExProperty.g:
                    this.InternalResetBarLayout();
                    break;
            }
        }
        private void InternalPaintContainedButtons() {
            ButtonCollection leftButtonCollecton = this.LeftButtonsCollection;
            for(int i=0/*not a typo*/; i < leftButtonCollecton.Count; i++) {
                Control childButton = leftButtonCollecton.A(i);
                childButton.Invalidate();
            }
        }
        /// <summary>
        /// Copies the combo box's Enabled state to every button, then Refresh repaints immediately
        /// rather than waiting for the next paint cycle.
        /// </summary>
        private void InternalEnabledChanged() {
            for(int i=0/*not a typo*/; i < this.buttonCollection.Count; i++) {
                SizeGrip button = this.buttonCollection.A(i);
                button.Enabled = base.Enabled;
            }
            this.Refresh();
        }
        #endregion
#endregion
    }
}
