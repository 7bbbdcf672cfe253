/*
 * Adds a strip of extra buttons inside the native edit window of the flat up-down box, packed from
 * the left edge or the right edge by each button's Alignment. Inserting, removing or clearing
 * buttons, changing a button's alignment, font and size changes, and the base class hooking its
 * edit window all lead to UpdateButtonPostion. That method reparents each button into the edit
 * window, then sizes and places it. It also sets the edit's left and right margins so typed text
 * stays clear of the buttons. Placement waits until the base class has found the edit window,
 * because SetButtonPostion returns early while editBox is null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using j;
using g;
using K;

namespace App.Controls {
  public class ButtonStrip : FlatDomainUpDown {
    /// <summary>
    /// Default pixel width of each button and default gap between buttons; they seed buttonWidth
    /// and buttonSpacing.
    /// </summary>
    private const int BUTTON_WIDTH = 14;
    private const int BUTTON_SPACING = 2;

    /// <summary>
    /// Win32 message the edit control sends to its parent before painting; WndProc repaints buttons
    /// after the base class has handled it.
    /// </summary>
    private const int WM_CTLCOLOREDIT = 0x0133;
    /// <summary>
    /// EM_SETMARGINS with both EC flags sets the edit's left and right text margins at once; the
    /// lParam packs left in the low word and right in the high word.
    /// </summary>
    private const int EM_SETMARGINS = 0x00D3;
    private const int EC_LEFTMARGIN = 0x0001;
    private const int EC_RIGHTMARGIN = 0x0002;

    #region 变量
    /// <summary>
    /// Backs LayoutChanged, which reports which strip property (border, spacing or width) changed.
    /// </summary>
    private event LayoutChangedHandler2 myButtonPropertyValueChange;
    public event LayoutChangedHandler2 LayoutChanged {
      add { myButtonPropertyValueChange+= value; }
      remove { myButtonPropertyValueChange-= value; }
    }

    /// <summary>
    /// Width and gap used for both margin math and placement; a change takes effect through
    /// UpdateButtonPostion.
    /// </summary>
    private int buttonWidth = BUTTON_WIDTH;
    private int buttonSpacing = BUTTON_SPACING;
    /// <summary>
    /// Pushed to every button's ShowBorder by OnButtonBorderShow.
    /// </summary>
    private bool showButtonBorder = true;
    private ButtonCollection buttonExCollection = new ButtonCollection();

    #endregion

    #region 构造函数

    public ButtonStrip() {
      // Insert hooks a button into the edit and watches its property changes; remove and clear
      // hide and detach buttons; each handler then re-places the rest.
      buttonExCollection.InsertComplete += new ButtonEventHandler(this.OnButtonInsertComplete);
      buttonExCollection.RemoveComplete += new ButtonEventHandler(this.OnButtonRemoveComplete);
      buttonExCollection.ClearComplete += new ResetHandler(this.OnButtonClearComplete);
      buttonExCollection.InsertComplete += new ButtonEventHandler(this.OnButtonInsertComplete);
      buttonExCollection.RemoveComplete += new ButtonEventHandler(this.OnButtonRemoveComplete);
      buttonExCollection.ClearComplete += new ResetHandler(this.OnButtonClearComplete);

      // Raised by the base class once it has found and wrapped the native edit window, the first
      // moment buttons can be placed.
      EditHandleCreated += new EventHandler(this.OnExtendCreated);
    }

    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        // Drops the same collection and base-class subscriptions the constructor added, before
        // base disposal.
        buttonExCollection.ClearComplete -= new ResetHandler(this.OnButtonClearComplete);
        buttonExCollection.InsertComplete -= new ButtonEventHandler(this.OnButtonInsertComplete);
        buttonExCollection.RemoveComplete -= new ButtonEventHandler(this.OnButtonRemoveComplete);
        buttonExCollection.ClearComplete -= new ResetHandler(this.OnButtonClearComplete);
        buttonExCollection.InsertComplete -= new ButtonEventHandler(this.OnButtonInsertComplete);
        buttonExCollection.RemoveComplete -= new ButtonEventHandler(this.OnButtonRemoveComplete);

        EditHandleCreated -= new EventHandler(this.OnExtendCreated);
      }
      base.Dispose( disposing );
    }

    #endregion
    
    #region 重载方法

    protected override void OnFontChanged(EventArgs e) {
      base.OnFontChanged(e);
      // Button height follows the control height, so a font change that resizes the box needs a
      // re-layout.
      UpdateButtonPostion();
    }

    protected override void WndProc(ref Message m) {
      // Base handling runs first so the edit has repainted before the buttons are invalidated to
      // draw over it.
      base.WndProc (ref m);
      switch(m.Msg) {
        case WM_CTLCOLOREDIT:
          ReDrawButtons();
          break;
      }
    }

    protected override void OnEnabledChanged(EventArgs e) {
      base.OnEnabledChanged(e);
      // Buttons copy the strip's Enabled value.
      EnableButtons();
    }

    protected override void OnHandleCreated(EventArgs e) {
      base.OnHandleCreated(e);
      // editBox stays null until the base class enumerates its child windows, so there is nothing
      // to place before that.
      if(editBox != null)
        UpdateButtonPostion();
    }

    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
      // Right-aligned buttons are measured from the edit's current width, so every size change
      // re-places them.
      base.SetBoundsCore (x, y, width, height, specified);
      if(editBox != null)
        UpdateButtonPostion();
    }

    // Mono's up-down lays its edit child under the spin buttons; the native one ends it where
    // they start, and the right-hand buttons are placed from the edit's right edge.
    protected override void OnLayout(LayoutEventArgs e) {
      base.OnLayout(e);
      // Any child that is neither the text box nor a SizeGrip is taken as the spin part.
      Control edit = null, spin = null;
      foreach(Control child in Controls) {
        if(child is TextBoxBase) edit = child;
        else if(!(child is SizeGrip)) spin = child;
      }
      // Shrinks the edit only when it overlaps the spin part; e.g. edit.Left 2, edit.Right 118,
      // spin.Left 100 gives edit.Width 98.
      if(edit != null && spin != null && spin.Left > edit.Left && edit.Right > spin.Left) {
        edit.Width = spin.Left - edit.Left;
        if(editBox != null)
          UpdateButtonPostion();
      }
    }
    #endregion  

    #region 属于OnPropertyChanged的情况

    /// <summary>
    /// Notifies LayoutChanged subscribers with the property that changed.
    /// </summary>
    protected virtual void OnLayoutChanged(ButtonDomainUpDownProperty property) {
      if(myButtonPropertyValueChange != null)	
        myButtonPropertyValueChange(this, property);
    }

    #endregion
    
    #region 属性声明

    /// <summary>
    /// Holds whether the buttons show a border; a change is pushed to every button, then reported
    /// as ShowBorder.
    /// </summary>
    public new bool OnVisibilityChanged {
      get { return showButtonBorder; }
      set { 
        if(showButtonBorder != value) {
          showButtonBorder = value;
          OnButtonBorderShow();
          OnLayoutChanged(ButtonDomainUpDownProperty.ShowBorder);
        }
      }
    }
    
    public int ButtonGap {
      get { return buttonSpacing; }
      set {
        // Zero is accepted; negative or unchanged values are ignored and raise nothing.
        if(buttonSpacing != value && value >= 0) {
          buttonSpacing = value;
          UpdateButtonPostion();
          OnLayoutChanged(ButtonDomainUpDownProperty.Spacing);
        }
      }
    }

    public int ButtonWidth {
      get { return buttonWidth; }
      set { 
        // Same rule as ButtonGap: negative or unchanged widths are ignored.
        if(buttonWidth != value && value >= 0) {
          buttonWidth = value;
          UpdateButtonPostion();
          OnLayoutChanged(ButtonDomainUpDownProperty.Width);
        }
      }
    }

    public ButtonCollection Buttons {
      get { return buttonExCollection; }
    }    

    #endregion

    #region 内部函数

    /// <summary>
    /// Sends the edit margins that reserve room for the buttons; e.g. 2 left and 1 right buttons
    /// with width 14 and gap 2 give left 28+4+2+2=36 and right 14+2+2=18.
    /// </summary>
    private void CalculatePostion() {
      int leftButtonNum = GetButtonLeftNum();
      int rightButtonNum = GetButtonRightNum();
      int leftPosition = leftButtonNum * buttonWidth + leftButtonNum * buttonSpacing + buttonSpacing + 2;
      int rightPosition = rightButtonNum * buttonWidth + rightButtonNum * buttonSpacing + buttonSpacing;
      GdiNative.SendMessage(editBox.Handle, 
        EM_SETMARGINS, 
        EC_LEFTMARGIN | EC_RIGHTMARGIN, 
        GdiNative.MakeLParam(leftPosition, rightPosition));
    }

    /// <summary>
    /// Counts buttons by alignment; buttons with any other alignment count on neither side.
    /// </summary>
    private int GetButtonLeftNum() {
      int buttonNum = 0;
      for(int i = 0; i < buttonExCollection.Count; i++) {
        SizeGrip buttonEx = buttonExCollection[i];
        if(buttonEx.Alignment == ButtonAlignment.Left) buttonNum++;
      }
      return buttonNum;
    }   

    private int GetButtonRightNum() {
      int buttonNum = 0;
      for(int i = 0; i < buttonExCollection.Count; i++) {
        SizeGrip buttonEx = buttonExCollection[i];
        if(buttonEx.Alignment == ButtonAlignment.Right)
          buttonNum++;
      }
      return buttonNum;
    }

    /// <summary>
    /// Each side is indexed from its own edge, so left and right sets are placed separately.
    /// </summary>
    private void UpdateButtonPostion() {
      ButtonCollection leftButtons = GetLeftButtons();
      ButtonCollection rightButtons = GetRightButtons();
      SetButtonPostion(leftButtons, ButtonAlignment.Left);
      SetButtonPostion(rightButtons, ButtonAlignment.Right);
    }

    /// <summary>
    /// Builds a new collection holding the left-aligned buttons in their original order.
    /// </summary>
    private ButtonCollection GetLeftButtons() {
      ButtonCollection collection = new ButtonCollection();
      for(int i = 0; i < buttonExCollection.Count; i++) {
        SizeGrip buttonEx = buttonExCollection[i];
        if(buttonEx.Alignment == ButtonAlignment.Left)
          collection.Add(buttonEx);
      }
      return collection;
    }

    private ButtonCollection GetRightButtons() {
      ButtonCollection collection = new ButtonCollection();
      for(int i = 0; i < buttonExCollection.Count; i++) {
        SizeGrip buttonEx = buttonExCollection[i];
        if(buttonEx.Alignment == ButtonAlignment.Right)
          collection.Add(buttonEx);
      }
      return collection;
    }

    /// <summary>
    /// Attaches, styles and positions one side's buttons inside the edit window, refreshing the
    /// edit margins first.
    /// </summary>
    private void SetButtonPostion(ButtonCollection collection, ButtonAlignment alignment) {
      if(editBox == null || editBox.Handle == IntPtr.Zero) return;

      // Screen rectangle of the edit window; only its Width is used, as the right edge for
      // right-aligned buttons.
      Rectangle clientRect = GdiNative.GetWindowRect(editBox.Handle);

      CalculatePostion();

      int count = collection.Count;
      // First right-aligned slot; e.g. edit width 120 and button width 14 give x 104.
      int xPosition = clientRect.Width - buttonWidth - 2;
      for(int i= 0; i < count; i++) {
        SizeGrip buttonEx = collection[i];
        IntPtr parWnd = GdiNative.GetParent(buttonEx.Handle);
        // Reparents natively only when the button is not already a child of the edit window.
        if(parWnd != editBox.Handle)
          GdiNative.SetParent(buttonEx.Handle, editBox.Handle);         
        buttonEx.UpdateButtonExSatus();
        buttonEx.ShowFrame = false;
        buttonEx.EnableBorder = true;
        // Leaves 6 pixels of the control height for the frame around the edit.
        buttonEx.Height = base.Height - 6;
        buttonEx.Width = buttonWidth;
        buttonEx.Cursor = Cursors.Arrow;
        buttonEx.IsComboBoxButton = true;

        if(alignment == ButtonAlignment.Left) { //Left aliment
          // Left slots step by width plus gap from x 1; with width 14 and gap 2 they sit at 1, 17,
          // 33.
          buttonEx.Location = new Point(i * buttonWidth + buttonSpacing * i + 1, 1);
        }
        else { //Right alignment
          // Right slots step leftward from xPosition; with xPosition 104 they sit at 104, 88, 72.
          buttonEx.Location = new Point(xPosition - (i * buttonWidth  + buttonSpacing * i), 1);
        }
        buttonEx.Visible = true;
        buttonEx.EnableBorder = false;
      }
    }

    private void OnButtonInsertComplete(int index, object value) {
      // Watches the new button for alignment changes and detaches it from any WinForms parent;
      // SetButtonPostion then reparents it into the edit window.
      SizeGrip buttonEx = (SizeGrip)value;
      buttonEx.OnButtonExPropertyChange += new ButtonChangedHandler(this.OnButtonPropertyChange);
      if(buttonEx.Parent != null)
        buttonEx.Parent.Controls.Remove(buttonEx);
      UpdateButtonPostion();
    }

    private void OnButtonRemoveComplete(int index, object value) {
      Control control = (Control)value;
      // Hides the removed button and clears its native parent so it no longer shows inside the
      // edit.
      control.Visible = false;
      GdiNative.SetParent(control.Handle, IntPtr.Zero);
      SizeGrip buttonEx = (SizeGrip)value;
      buttonEx.OnButtonExPropertyChange -= new ButtonChangedHandler(this.OnButtonPropertyChange);
      UpdateButtonPostion();
    }

    private void OnButtonClearComplete() {
      // Walks Cleared, the buttons removed by the clear, to unhook, hide and detach each one.
      for(int i = 0; i < buttonExCollection.Cleared.Length; i++) {
        SizeGrip buttonEx = buttonExCollection.Cleared[i];
        buttonEx.OnButtonExPropertyChange -= new ButtonChangedHandler(this.OnButtonPropertyChange);
        buttonEx.Visible = false;
        GdiNative.SetParent(buttonEx.Handle, IntPtr.Zero);
      }
      UpdateButtonPostion();
    }    

    private void OnButtonBorderShow() {
      for(int i = 0; i < buttonExCollection.Count; i++) {
        SizeGrip buttonEx = buttonExCollection[i];
        buttonEx.ShowBorder = showButtonBorder;
      }
    }

    private void OnButtonPropertyChange(ImageButton buttonEx, ButtonExProperty property) {
      // Only alignment changes affect placement; other button property changes are ignored here.
      if(property == ButtonExProperty.Alignment)
        UpdateButtonPostion();
    }

    private void ReDrawButtons() {
      // Invalidates the left-aligned buttons so they repaint after the edit has drawn.
      ButtonCollection collection = GetLeftButtons();
      for(int i = 0; i < collection.Count; i++) {
        collection[i].Invalidate();
      }
    }

    private void EnableButtons() {
      for(int i = 0; i < buttonExCollection.Count; i++) {
        SizeGrip buttonEx = buttonExCollection[i];
        // Copies the strip's Enabled state to every button.
        buttonEx.Enabled = Enabled;
      }
    }

    /// <summary>
    /// The sender is the base class's edit wrapper; this runs the first placement of the buttons.
    /// </summary>
    private void OnExtendCreated(object sender, EventArgs e) {
      UpdateButtonPostion();
    }


    #endregion
  }
}
