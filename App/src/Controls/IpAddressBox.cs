/*
 * Implements a dotted four-octet address entry box on top of an edit control. Its text is a fixed
 * 23-character mask of four three-character digit slots joined by " . ", and the address is held
 * as one int with the first octet in the high byte. Keystrokes, clicks, drags and clipboard
 * shortcuts are intercepted, and the code computes each field's new digits and writes the octet
 * into that int. UpdateAddress then clamps every octet to its field's range, rebuilds the whole
 * text through FormatAddress and raises the address-change event. Caret and selection are moved
 * with edit-control messages, so every hard-coded index below must match the mask layout.
 * Per-field blank flags and saved field texts let FormatAddress show empty fields or keep digits
 * as they were left.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Imaging;
using e;
using I;

namespace App.Controls
{
	/// <summary>
	/// Designer attributes put the control in the toolbox and name AddressChange and Address as its
	/// default event and property; the class derives from MaskedEditBase, whose Handle and Text the
	/// methods below use.
	/// </summary>
	[
		System.ComponentModel.ToolboxItem(true),
		System.ComponentModel.DefaultEvent("AddressChange"),
		System.ComponentModel.DefaultProperty("Address")
	]
	public class IpAddressBox : MaskedEditBase
	{
		#region Private Fields
		
		/// <summary>
		/// Mask layout, zero-based: index 0 is a space and the first field's digits sit at 1-3,
		/// followed by a space at 4, the dot at 5 and a space at 6. The other fields repeat this
		/// every six characters (7-9, 13-15, 19-21), with dots at 11 and 17 and a final space at
		/// 22, for 23 characters. The widest text is only measured for sizing.
		/// </summary>
		private const string MaxAddressText = " 255 . 255 . 255 . 255 ";
		private const string EmptyAddressText = "     .     .     .     ";
		/// <summary>
		/// A field range is a Size whose Width is the lowest and Height the highest allowed value,
		/// both kept within these bounds by the range setters.
		/// </summary>
		private const int MinFieldValue = 0;
		private const int MaxFieldValue = 255;
		private const string BlankField = "   ";
		private const int FirstSeparator = 5;
		private const int SecondSeparator = 11;
		private const int ThirdSeparator = 17;
		private const int TextStart = 0;
		private const int TextEnd = 23;
		private const int FirstFieldStart = 1;
		private const int SecondFieldStart = 7;
		private const int ThirdFieldStart = 13;
		private const int FourthFieldStart = 19;
		private const int FieldLength = 3;

		/// <summary>
		/// Standard Win32 message numbers: mouse move, left button down and up, and the
		/// edit-control messages that set the selection, give a character's position and give the
		/// character at a position.
		/// </summary>
		private const int WmMouseMove = 0x0200;
		private const int WmLButtonDown = 0x0201;
		private const int WmLButtonUp = 0x0202;
		private const int EmSetSel = 0x00B1;
		private const int EmPosFromChar = 0x00D6;
		private const int EmCharFromPos = 0x00D7;

		/// <summary>
		/// Subscriber lists; the Add and Remove methods below combine into them and the Raise
		/// methods invoke them.
		/// </summary>
		private PropertyChangedHandler11 propertyChanged;
		private AddressChangedHandler addressChanged;
		private int address;
		/// <summary>
		/// Allowed range per field (Width = minimum, Height = maximum); UpdateAddress clamps each
		/// octet into its range.
		/// </summary>
		private System.Drawing.Size firstRange;
		private System.Drawing.Size secondRange;
		private System.Drawing.Size thirdRange;
		private System.Drawing.Size fourthRange;
		private System.Drawing.Font defaultFont;
		/// <summary>
		/// Set by the constructor so that the text is formatted again and the caret placed the
		/// first time the control becomes visible.
		/// </summary>
		private bool textUpdatePending;
		/// <summary>
		/// While set, a field whose octet equals its range minimum is drawn as three spaces instead
		/// of a number. A flag is set when all of a field's digits are deleted and cleared when a
		/// value is written to that field.
		/// </summary>
		private bool firstBlank;
		private bool secondBlank;
		private bool thirdBlank;
		private bool fourthBlank;
		/// <summary>
		/// Digit text of each field, captured by DeleteCharacters. FormatAddress shows it instead
		/// of the plain number while it still parses to the field's value, so "00" left after
		/// deleting the 1 of "100" stays "00".
		/// </summary>
		private string firstText;
		private string secondText;
		private string thirdText;
		private string fourthText;
		/// <summary>
		/// Field in which a left-button press put the caret. Mouse moves are checked against it
		/// until the button is released; otherwise it is None.
		/// </summary>
		private AddressField dragField;
		/// <summary>
		/// Set in OnKeyDown for Ctrl+X, Ctrl+C and Ctrl+V so the control character carried by the
		/// next KeyPress is not discarded; it is cleared on every KeyPress.
		/// </summary>
		private bool clipboardShortcut;

		#endregion Private Fields

		#region Event Methods (4)

		/// <summary>
		/// Synchronized locks on the instance, so handlers added or removed from several threads do
		/// not overwrite each other's delegate combination.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddPropertyChanged(PropertyChangedHandler11 value)
		{
			this.propertyChanged += value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemovePropertyChanged(PropertyChangedHandler11 value)
		{
			this.propertyChanged -= value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddAddressChanged(AddressChangedHandler value)
		{
			this.addressChanged += value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveAddressChanged(AddressChangedHandler value)
		{
			this.addressChanged -= value;
		}

		#endregion Event Methods
		
		#region Constructor

		/// <summary>
		/// An empty address: four blank fields in Courier New (the only font the box takes, so the
		/// fields line up under the mask), each field ranging over 0-255; the box is sized to the
		/// widest address. The text is written again when the box is first shown.
		/// </summary>
		public IpAddressBox()
		{
			this.defaultFont = new System.Drawing.Font("Courier New", 8.25f);
			base.Font = this.defaultFont;
			// Every field starts with the full range 0-255; Size is a value type, so each of the
			// other three fields gets its own copy.
			this.firstRange = new System.Drawing.Size(IpAddressBox.MinFieldValue, IpAddressBox.MaxFieldValue);
			this.secondRange = this.firstRange;
			this.thirdRange = this.firstRange;
			this.fourthRange = this.firstRange;
			this.firstBlank = true;
			this.secondBlank = true;
			this.thirdBlank = true;
			this.fourthBlank = true;
			this.dragField = AddressField.None;
			this.textUpdatePending = true;
			// Address 0 equals each range minimum of 0 and every blank flag is set, so
			// FormatAddress yields four fields of three spaces.
			base.Text = this.FormatAddress(this.address);
			this.ResizeToFit();
		}

		#endregion Constructor

		/// <summary>
		/// Releases the font created in the constructor when the control is finalized.
		/// </summary>
		~IpAddressBox()
		{
			if (this.defaultFont != null)
			{
				this.defaultFont.Dispose();
			}
		}
		
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			if (m.Msg == WmLButtonDown)
			{
				// The press reaches the edit control first, so the caret has moved under the
				// pointer before its field is recorded.
				base.WndProc(ref m);
				GdiNative.PointFromLParam(m.LParam);
				this.dragField = this.GetCaretField();
			}
			else if (m.Msg == WmMouseMove && this.dragField != AddressField.None)
			{
				// During a drag, a move is forwarded only while CanExtendSelection accepts the
				// point; a rejected move is dropped and the selection stays as it was.
				System.Drawing.Point pt = GdiNative.PointFromLParam(m.LParam);
				
				bool moveByOneAddressField = this.CanExtendSelection(pt);
				
				if (moveByOneAddressField)
				{
					base.WndProc(ref m);
				}
			}
			else if (m.Msg == WmLButtonUp)
			{
				base.WndProc(ref m);
				// Releasing the button ends the drag, so later moves pass through unfiltered.
				this.dragField = AddressField.None;
			}
			else
			{
				// All other messages, including mouse moves with no drag in progress, go straight
				// to the edit control.
				base.WndProc(ref m);
			}
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			
			// Only left clicks are corrected by PositionCaretOnClick; other buttons get just the
			// base behaviour.
			if (e.Button != System.Windows.Forms.MouseButtons.Left)
			{
				return;
			}
			
			this.PositionCaretOnClick(e);
		}
		
		protected override void OnVisibleChanged(System.EventArgs e)
		{
			base.OnVisibleChanged(e);
			
			// The first time the control becomes visible, the text is formatted again and the
			// caret is put at index 1, the first digit slot; clearing textUpdatePending keeps
			// later shows from moving the caret.
			if (this.Visible)
			{
				if (this.textUpdatePending)
				{
					this.textUpdatePending = false;
					
					this.Text = this.FormatAddress(this.address);
					
					this.SetCaretIndex(1); 
				}
			}
		}

		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			// Non-digit characters are marked handled so the edit control never inserts them,
			// except the control characters of the Ctrl+X, Ctrl+C and Ctrl+V flagged in OnKeyDown.
			// HandleKeyPress then inserts digits itself and marks every digit handled too, so the
			// base call only raises the event.
			if (!char.IsDigit(e.KeyChar) && !this.clipboardShortcut)
			{
				e.Handled = true;
			}
			this.clipboardShortcut = false;
			this.HandleKeyPress(e);
			base.OnKeyPress(e);
		}
		
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			bool controlDown = (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) != 0;
			bool shiftDown = (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != 0;
			
			// The flag covers the three clipboard shortcuts; the key press that follows resets it.
			clipboardShortcut = controlDown && (e.KeyCode == System.Windows.Forms.Keys.X || e.KeyCode == System.Windows.Forms.Keys.C || e.KeyCode == System.Windows.Forms.Keys.V);

			// Shift+Insert is marked handled so the edit control's own paste does not write
			// unchecked text into the mask. Delete, Backspace, arrows and period are then worked
			// by HandleKeyDown before the base call.
			if (shiftDown && e.KeyCode == System.Windows.Forms.Keys.Insert)
			{
				e.Handled = true;
			}
			
			this.HandleKeyDown(e);
			base.OnKeyDown(e);
		}
		
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
		{
			bool controlDown = (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) != 0;
			// The Control bit is stripped so the tests match bare X and V. Those two keys are
			// consumed by returning true and sent to CutSelection and PasteFromClipboard. Every
			// other key, Ctrl+C included, goes to the base with the Control bit restored, so
			// copying uses the edit control's own behaviour.
			keyData &= ~System.Windows.Forms.Keys.Control;
			if (controlDown && keyData == System.Windows.Forms.Keys.X)
			{
				this.CutSelection();
				return true;
			}
			else if (controlDown && keyData == System.Windows.Forms.Keys.V)
			{
				this.PasteFromClipboard();
				return true;
			}
			else
			{
				return base.ProcessCmdKey(ref msg, controlDown ? keyData | System.Windows.Forms.Keys.Control : keyData);
			}
		}

		protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
		{
			bool isInputKey = true;
			System.Windows.Forms.Keys keys = keyData;
			// Shift and the four arrow keys are reported as input keys so they reach OnKeyDown
			// instead of being taken for focus navigation; every other key gets the base decision.
			switch (keys)
			{
				case System.Windows.Forms.Keys.ShiftKey:
					break;
				case System.Windows.Forms.Keys.Left:
					break;
				case System.Windows.Forms.Keys.Up:
					break;
				case System.Windows.Forms.Keys.Right:
					break;
				case System.Windows.Forms.Keys.Down:
					break;
				default:
					isInputKey = base.IsInputKey(keyData);
					break;
			}
			return isInputKey;
		}
		
		protected override void OnGotFocus(System.EventArgs e)
		{
			base.OnGotFocus(e);
			
			// On focus the caret goes to the first field: index 2, the middle slot, when that
			// field has no digits, otherwise index 1 before its first digit.
			int index = this.FirstDigitCount();
			
			if (index == 0)
			{ 
				this.SetCaretIndex(2); 
			}
			else
			{ 
				this.SetCaretIndex(1); 
			}
		}
		
		#region Protected Methods (2)

		protected virtual void RaisePropertyChanged(AddressProperty property)
		{
		    if (this.propertyChanged != null)
		    {
		        this.propertyChanged(this, property);
		    }
			
			// Invalidates after notifying, so the control repaints even when no handler is
			// attached.
			this.Invalidate();
		}

		protected virtual void RaiseAddressChanged(AddressChange e)
		{
		    if (this.addressChanged != null)
		    {
		        this.addressChanged(this, e);
		    }
		}

		#endregion Protected Methods

		#region Public Accessors

		public override string Text
		{
			get
			{
				return base.Text;
			}
		}

		/// <summary>
		/// Builds the text from the stored int rather than reading the control's text, so it
		/// reflects clamped values and blank flags, padded to the mask layout.
		/// </summary>
		public string GetAddressText()
		{
			return this.FormatAddress(this.address);
		}

		public void SetAddressText(string value)
		{
			// ParseAddress writes into address itself and returns it, so the previous value is
			// saved first to detect and report a change. Text that does not split into four parts
			// or fails to parse leaves address unchanged, and nothing is raised.
			int oldAddress = this.address;
			this.address = this.ParseAddress(value);
			if (oldAddress != this.address)
			{ 
				this.UpdateAddress(this.address, oldAddress, AddressField.All);
				
				// A complete address was given, so all four blank flags are cleared.
				this.firstBlank = false;
				this.secondBlank = false;
				this.thirdBlank = false;
				this.fourthBlank = false;
				
				this.RaisePropertyChanged(AddressProperty.Address);
			}
		}

		public byte GetFirstOctet()
		{
			return this.GetFirstByte(this.address);
		}

		public void SetFirstOctet(byte value)
		{
			// A new octet clears this field's blank flag and goes through UpdateAddress, which may
			// clamp it to the first range. Only the address-change event is raised, not a property
			// change. Setting the current value does nothing.
			if (this.GetFirstByte(this.address) != value)
			{
				this.firstBlank = false;

				int oldAddress = this.address;

				this.SetFirstByte(value);

				this.UpdateAddress(this.address, oldAddress, AddressField.First);
			}
		}
		
		public System.Drawing.Size GetFirstRange()
		{
			return this.firstRange;
		}

		public void SetFirstRange(System.Drawing.Size value)
		{
			// A range is refused silently unless 0 <= Width <= Height <= 255. The current address
			// is then clamped again, with the same value passed as old and new, so the
			// address-change event fires even when nothing changes. For example, setting (10, 100)
			// while the octet is 5 turns it into 10.
			if (value.Width < IpAddressBox.MinFieldValue || value.Width > IpAddressBox.MaxFieldValue || value.Height < IpAddressBox.MinFieldValue || value.Height > IpAddressBox.MaxFieldValue || value.Width > value.Height)
			{
				return;
			}
			
			this.firstRange = value;
			
			this.UpdateAddress(this.address, this.address, AddressField.First);
			
			this.RaisePropertyChanged(AddressProperty.FirstRange);
		}
		
		public byte GetSecondOctet()
		{
			return this.GetSecondByte(this.address);
		}

		public void SetSecondOctet(byte value)
		{
			// Same pattern as the first octet, for bits 16-23 and the second field's range.
			if (this.GetSecondByte(this.address) != value)
			{
				this.secondBlank = false;
				
				int oldAddress = this.address;
				
				this.SetSecondByte(value);

			    this.UpdateAddress(this.address, oldAddress, AddressField.Second);
			}
		}
		
		public System.Drawing.Size GetSecondRange()
		{
			return this.secondRange;
		}

		public void SetSecondRange(System.Drawing.Size value)
		{
			if (value.Width < IpAddressBox.MinFieldValue || value.Width > IpAddressBox.MaxFieldValue || value.Height < IpAddressBox.MinFieldValue || value.Height > IpAddressBox.MaxFieldValue || value.Width > value.Height)
			{
				return;
			}
			
			this.secondRange = value;

			this.UpdateAddress(this.address, this.address, AddressField.Second);
			
			this.RaisePropertyChanged(AddressProperty.SecondRange);
		}
		
		public byte GetThirdOctet()
		{
			return this.GetThirdByte(this.address);
		}

		public void SetThirdOctet(byte value)
		{
			if (this.GetThirdByte(this.address) != value)
			{
				this.thirdBlank = false;
				
				int oldAddress = this.address;
				
				this.SetThirdByte(value);

			    this.UpdateAddress(this.address, oldAddress, AddressField.Third);
			}
		}
		
		public System.Drawing.Size GetThirdRange()
		{
			return this.thirdRange;
		}

		public void SetThirdRange(System.Drawing.Size value)
		{
			if (value.Width < IpAddressBox.MinFieldValue || value.Width > IpAddressBox.MaxFieldValue || value.Height < IpAddressBox.MinFieldValue || value.Height > IpAddressBox.MaxFieldValue || value.Width > value.Height)
			{
				return;
			}
			
			this.thirdRange = value;

			this.UpdateAddress(this.address, this.address, AddressField.Third);
			
			this.RaisePropertyChanged(AddressProperty.ThirdRange);
		}
		
		public byte GetFourthOctet()
		{
			return this.GetFourthByte(this.address);
		}

		public void SetFourthOctet(byte value)
		{
			if (this.GetFourthByte(this.address) != value)
			{
				this.fourthBlank = false;
				
				int oldAddress = this.address;
				
				this.SetFourthByte(value);

			    this.UpdateAddress(this.address, oldAddress, AddressField.Fourth);
			}
		}
		
		public System.Drawing.Size GetFourthRange()
		{
			return this.fourthRange;
		}

		public void SetFourthRange(System.Drawing.Size value)
		{
			if (value.Width < IpAddressBox.MinFieldValue || value.Width > IpAddressBox.MaxFieldValue || value.Height < IpAddressBox.MinFieldValue || value.Height > IpAddressBox.MaxFieldValue || value.Width > value.Height)
			{
				return;
			}
			
			this.fourthRange = value;

			this.UpdateAddress(this.address, this.address, AddressField.Fourth);
			
			this.RaisePropertyChanged(AddressProperty.FourthRange);
		}
		
		public override System.Drawing.Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				// Only a Courier New font is accepted; any other font, or the current one, is
				// ignored without error. An accepted font resizes the box to fit the widest
				// address.
				if (base.Font != value && value.FontFamily.Name == "Courier New")
				{
					base.Font = value;
					
					this.ResizeToFit(); 
				}
			}
		}

		public int GetAddressValue()
		{
			return this.address;
		}

		public void SetAddressValue(int value)
		{
			// Blank flags are cleared first so every field shows a number. UpdateAddress then
			// takes the new value, clamps each octet to its range and stores the result in
			// address.
			if (this.address != value)
			{
				this.firstBlank = false;
				this.secondBlank = false;
				this.thirdBlank = false;
				this.fourthBlank = false;

				this.UpdateAddress(value, this.address, AddressField.All);
			}
		}

		#endregion Public Accessors

		#region Protected Properties (1)

		protected override System.Drawing.Size DefaultSize
		{
			get
			{
				// Computed from the current font's metrics for the widest text, so the default
				// size matches what ResizeToFit applies.
				return this.CalculateSize(); 
			}
		}

		#endregion Protected Properties

		#region Private Methods

		/// <summary>
		/// Central write path: every octet of newAddress is clamped to its range and stored, the
		/// whole text is rebuilt from the result, queued messages are pumped, and the change event
		/// is raised. The event carries newAddress as passed, before clamping, together with
		/// oldAddress and the field that changed.
		/// </summary>
		private void UpdateAddress(int newAddress, int oldAddress, AddressField field)
		{
			byte x = this.ClampToRange(GetFirstByte(newAddress), this.firstRange);
			byte y = this.ClampToRange(GetSecondByte(newAddress), this.secondRange);
			byte w = this.ClampToRange(GetThirdByte(newAddress), this.thirdRange);
			byte z = this.ClampToRange(GetFourthByte(newAddress), this.fourthRange);
			
			this.SetFirstByte(x);
			this.SetSecondByte(y);
			this.SetThirdByte(w);
			this.SetFourthByte(z);
			
			this.Text = this.FormatAddress(this.address);
			
			// DoEvents processes pending window messages before the handlers run.
			System.Windows.Forms.Application.DoEvents();
			
			AddressChange e = new AddressChange(newAddress, oldAddress, field);
			
			this.RaiseAddressChanged(e);
		}
		
		/// <summary>
		/// Places the caret at a character index. EM_POSFROMCHAR returns that character's client
		/// coordinates, with x in the low word and y in the high word, and the system caret is
		/// moved there. EM_SETSEL with both ends equal to index then sets the edit control's
		/// insertion point at it.
		/// </summary>
		private void SetCaretIndex(int index)
		{
			int charNum = GdiNative.SendMessage(base.Handle, EmPosFromChar, index, 0);
			
			int newLine = GdiNative.LoWord(charNum);
			int newPos = GdiNative.HiWord(charNum);
			
			System.Drawing.Point screenPoint = new System.Drawing.Point(newLine, newPos);
			
			GdiNative.SetCaretPos(screenPoint.X, screenPoint.Y);
			
			GdiNative.SendMessage(base.Handle, EmSetSel, index, index);
			// A start of -1 makes the edit control drop any selection, so this call never leaves
			// text selected.
			GdiNative.SendMessage(base.Handle, EmSetSel, -1, 0);
		}

		/// <summary>
		/// Maps the system caret's pixel position back to a character index with EM_CHARFROMPOS.
		/// When GetCaretPos fails, -1 is returned; it lies in no field, so callers fall through
		/// their field tests.
		/// </summary>
		private int GetCaretIndex()
		{
			NativeDrawParams point = default(NativeDrawParams);
			
			int success = GdiNative.GetCaretPos(ref point);
			
			if (success == 0)
			{ 
				return -1; 
			}
			
			int ret = GdiNative.SendMessage(base.Handle, EmCharFromPos, 0, GdiNative.MakeLParam(point.X, point.Y));
			
			return ret;
		}

		private int GetCharIndexAt(System.Drawing.Point pt)
		{
			// Character index nearest a client point as the edit control reports it; the drag
			// tests use it.
			int result = GdiNative.SendMessage(base.Handle, EmCharFromPos, 0, GdiNative.MakeLParam(pt.X, pt.Y));

			return result;
		}

		private void HandleKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			// Typing over a selection first deletes the selected digits through the Delete path,
			// so the digit counts below are taken after that removal.
			if (char.IsDigit(e.KeyChar) && this.GetSelectionLength() > 0)
			{
				this.HandleKeyDown(new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Delete));
			}
			
			int firstDigits = this.FirstDigitCount();
			int secondDigits = this.SecondDigitCount();
			int thirdDigits = this.ThirdDigitCount();
			int fourthDigits = this.FourthDigitCount();
			
			int index = this.GetCaretIndex();
			
			// A digit is dropped when the caret's field already has three digits; otherwise
			// InsertCharacter writes it. Either way Handled is set, so the edit control never
			// inserts it. If the caret lies in no field, InsertCharacter does nothing and the
			// digit is still swallowed.
			if (char.IsDigit(e.KeyChar))
			{
				if (this.IsInFirstField(index) && firstDigits == 3)
				{
					e.Handled = true;
				}
				else if (this.IsInSecondField(index) && secondDigits == 3)
				{
					e.Handled = true;
				}
				else if (this.IsInThirdField(index) && thirdDigits == 3)
				{
					e.Handled = true;
				}
				else if (this.IsInFourthField(index) && fourthDigits == 3)
				{
					e.Handled = true;
				}
				else 
				{
					this.InsertCharacter(index, e.KeyChar); 
					
					e.Handled = true;
				}
			}
		}

		private void HandleKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			bool arrowKey 	= 	e.KeyCode == System.Windows.Forms.Keys.Left  ||
								e.KeyCode == System.Windows.Forms.Keys.Right ||
								e.KeyCode == System.Windows.Forms.Keys.Up    ||
								e.KeyCode == System.Windows.Forms.Keys.Down;
						
			int index = this.GetCaretIndex();

			int firstDigits = this.FirstDigitCount();
			int secondDigits = this.SecondDigitCount();
			int thirdDigits = this.ThirdDigitCount();
			int fourthDigits = this.FourthDigitCount();
			
			// Delete removes the digit at the caret and Backspace the one before it. The caret's
			// field is found first; for the second to fourth fields, the previous field's start
			// and digit count are kept in case Backspace must step back.
			if (e.KeyCode == System.Windows.Forms.Keys.Delete || e.KeyCode == System.Windows.Forms.Keys.Back)
			{
				int characterCount = -1;
				
				int prevFieldCharCount = -1;
				AddressField prevField = AddressField.None;
				
				int newIndex = -1;
				AddressField newField = AddressField.None;
				
				if (this.IsInFirstField(index))
				{
					newField = AddressField.First;
					characterCount = firstDigits;
				}
				else if (this.IsInSecondField(index))
				{
					newField = AddressField.Second;
					characterCount = secondDigits;
					
					prevFieldCharCount = firstDigits;
					prevField = AddressField.First;
					newIndex = 1;
				}
				else if (this.IsInThirdField(index))
				{
					newField = AddressField.Third;
					characterCount = thirdDigits;
					
					prevFieldCharCount = secondDigits;
					prevField = AddressField.Second;
					newIndex = 7;
				}
				else if (this.IsInFourthField(index))
				{
					newField = AddressField.Fourth;
					characterCount = fourthDigits;
					
					prevFieldCharCount = thirdDigits;
					prevField = AddressField.Third;
					newIndex = 13;
				}
				
				// Backspace in an empty field other than the first moves to the last digit of the
				// previous field. For example, an empty second field after "19" gives index 1 + 2
				// - 1 = 2, the 9, which is then deleted.
				if (e.KeyCode == System.Windows.Forms.Keys.Back && characterCount == 0 && newField != AddressField.First)
				{
					index = newIndex + prevFieldCharCount - 1;
					newField = prevField;
				}
				else if (e.KeyCode == System.Windows.Forms.Keys.Back)
				{
					// Otherwise Backspace targets the character left of the caret.
					index = index - 1;
				}
				
				int selectionCount = this.GetSelectionLength();

				// With no selection and no digit at the target, such as a blank slot, a padding
				// space or a dot, the key is swallowed and nothing changes.
				if (!this.IsDigitAt(index) && selectionCount <= 0)
				{ 
					e.Handled = true;
					return;
				}

				// A selection is removed as a whole within the caret's field; DeleteCharacters
				// reads the selection bounds itself.
				if (selectionCount > 0)
				{ 
					this.DeleteCharacters(index, newField, selectionCount); 
					e.Handled = true;
					return;
				}
				
				// A single digit is removed; a caret outside every field deletes nothing.
				if (newField != AddressField.None)
				{
					this.DeleteCharacters(index, newField, 0); 
					e.Handled = true;
				}
			}
			
			bool decimalKey = e.KeyCode == System.Windows.Forms.Keys.OemPeriod;

			// Only arrows and the period key go on from here; any other key, including a Delete or
			// Backspace already worked above, returns.
			if(!arrowKey && !decimalKey)
			{ 
				return;
			}
			
			if (e.KeyCode == System.Windows.Forms.Keys.Left || e.KeyCode == System.Windows.Forms.Keys.Up)
			{
				this.HandleLeftKey(index, e, firstDigits, secondDigits, thirdDigits, fourthDigits);
			}
			else if (e.KeyCode == System.Windows.Forms.Keys.Right || e.KeyCode == System.Windows.Forms.Keys.Down)
			{
				this.HandleRightKey(index, e, firstDigits, secondDigits, thirdDigits, fourthDigits);
			}
			
			int sc = this.GetSelectionLength();
			// The period key jumps on only with no selection, and only from a field that has
			// digits where the caret is not on its first slot (1, 7 or 13). The fourth field has
			// no next field, so the period key does nothing there.
			if (decimalKey && sc == 0)
			{
				AddressField targetAddressField = AddressField.None;
				if (this.IsInFirstField(index) && firstDigits >= 1 && index != 1)
				{
					targetAddressField = AddressField.First;
				}
				else if (this.IsInSecondField(index) && secondDigits >= 1 && index != 7)
				{
					targetAddressField = AddressField.Second;
				}
				else if (this.IsInThirdField(index) && thirdDigits >= 1 && index != 13)
				{
					targetAddressField = AddressField.Third;
				}
				this.SelectNextField(targetAddressField);
			}
		}
		
		/// <summary>
		/// Moves to the field after the one given. An empty next field gets the caret at its middle
		/// slot (8, 14 or 20); otherwise its digits are selected from the field start. For example,
		/// a third field with two digits is selected from 13 to 15.
		/// </summary>
		private void SelectNextField(AddressField addressField)
		{
			if (addressField == AddressField.None)
			{
				return;
			}
			
			int digits = -1;
			int index = -1;
			
			if (addressField == AddressField.First)
			{
				digits = this.SecondDigitCount();
				
				index = 8;
			}
			else if (addressField == AddressField.Second)
			{
				digits = this.ThirdDigitCount();
				
				index = 14;
			}
			else if (addressField == AddressField.Third)
			{
				digits = this.FourthDigitCount();
				
				index = 20;
			}
			
			if (digits == 0)
			{
				this.SetCaretIndex(index);
			}
			else
			{
				this.SelectRange(index - 1, index - 1 + digits);
			}
		}
		
		/// <summary>
		/// Left and Up on a field's first slot, or anywhere in an empty field, jump to just after
		/// the previous field's digits, at start + max(digits, 1): three digits in the first field
		/// give index 4, none give 2. Handled stops the edit control from moving the caret again.
		/// In the first field such a press is only swallowed; anywhere else the edit control moves
		/// the caret one place.
		/// </summary>
		private void HandleLeftKey(int index, System.Windows.Forms.KeyEventArgs e, int firstDigits, int secondDigits, int thirdDigits, int fourthDigits)
		{
			if (this.IsInFirstField(index))
			{
				if (index == 1 || firstDigits == 0)
				{ 
					e.Handled = true;
				}
			}
			else if (this.IsInSecondField(index))
			{
				if (index == 7 || secondDigits == 0)
				{
					if (firstDigits == 0)
					{
						this.SetCaretIndex(2);
					}
					else if (firstDigits == 1)
					{
						this.SetCaretIndex(2);
					}
					else if (firstDigits == 2)
					{
						this.SetCaretIndex(3);
					}
					else if (firstDigits == 3)
					{
						this.SetCaretIndex(4);
					}
					
					e.Handled = true;
				}
			}
			else if (this.IsInThirdField(index))
			{
				if (index == 13 || thirdDigits == 0)
				{
					if (secondDigits == 0)
					{
						this.SetCaretIndex(8);
					}
					else if (secondDigits == 1)
					{
						this.SetCaretIndex(8);
					}
					else if (secondDigits == 2)
					{
						this.SetCaretIndex(9);
					}
					else if (secondDigits == 3)
					{
						this.SetCaretIndex(10);
					}
					
					e.Handled = true;
				}
			}
			else if (this.IsInFourthField(index))
			{
				if (index == 19 || fourthDigits == 0)
				{
					if (thirdDigits == 0)
					{
						this.SetCaretIndex(14);
					}
					else if (thirdDigits == 1)
					{
						this.SetCaretIndex(14);
					}
					else if (thirdDigits == 2)
					{
						this.SetCaretIndex(15);
					}
					else if (thirdDigits == 3)
					{
						this.SetCaretIndex(16);
					}
					
					e.Handled = true;
				}
			}
		}
		
		/// <summary>
		/// Right and Down: when the selection length equals the field's digit count, as with a
		/// fully selected field or an empty field with no selection, the selection is dropped and
		/// the key swallowed. Otherwise an empty field, or a caret at the end of a field's digits,
		/// jumps to the next field: its start slot when it has digits, its middle slot when empty
		/// (7 or 8 from the first field). In the fourth field the end of the digits is a stop.
		/// </summary>
		private void HandleRightKey(int index, System.Windows.Forms.KeyEventArgs e, int firstDigits, int secondDigits, int thirdDigits, int fourthDigits)
		{
			int selectionCount = this.GetSelectionLength();
			
			if (this.IsInFirstField(index))
			{
				if (firstDigits == selectionCount)
				{
					this.ClearSelection();
					
					e.Handled = true;
				}
				else if (firstDigits == 0)
				{
					if (secondDigits == 0)
					{
						this.SetCaretIndex(8);	
					}
					else 
					{
						this.SetCaretIndex(7);
					}
				
					e.Handled = true;
				}
				else if ((firstDigits == 1 && index == 2) ||
						 (firstDigits == 2 && index == 3) ||
						 (firstDigits == 3 && index == 4))
				{
					if (secondDigits == 0)
					{
						this.SetCaretIndex(8);
					}
					else 
					{
						this.SetCaretIndex(7);
					}
				
					e.Handled = true;
				}
			}
			else if (this.IsInSecondField(index))
			{
				if (secondDigits == selectionCount)
				{
					this.ClearSelection();
					
					e.Handled = true;
				}
				else if (secondDigits == 0)
				{
					if (thirdDigits == 0)
					{
						this.SetCaretIndex(14);	
					}
					else 
					{
						this.SetCaretIndex(13);
					}
				
					e.Handled = true;
				}
				else if ((secondDigits == 1 && index == 8) ||
						 (secondDigits == 2 && index == 9) ||
						 (secondDigits == 3 && index == 10))
				{
					if (thirdDigits == 0)
					{
						this.SetCaretIndex(14);
					}
					else 
					{
						this.SetCaretIndex(13);
					}
				
					e.Handled = true;
				}
			}
			else if (this.IsInThirdField(index))
			{
				if (thirdDigits == selectionCount)
				{
					this.ClearSelection();
					
					e.Handled = true;
				}
				else if (thirdDigits == 0)
				{
					if (fourthDigits == 0)
					{
						this.SetCaretIndex(20);	
					}
					else 
					{
						this.SetCaretIndex(19);
					}
				
					e.Handled = true;
				}
				else if ((thirdDigits == 1 && index == 14) ||
						 (thirdDigits == 2 && index == 15) ||
						 (thirdDigits == 3 && index == 16))
				{
					if (fourthDigits == 0)
					{
						this.SetCaretIndex(20);
					}
					else 
					{
						this.SetCaretIndex(19);
					}
				
					e.Handled = true;
				}
			}
			else if (this.IsInFourthField(index))
			{
				if (fourthDigits == selectionCount)
				{
					this.ClearSelection();
					
					e.Handled = true;
				}
				else if (fourthDigits == 0 || 
						(fourthDigits == 1 && index == 20) ||
						(fourthDigits == 2 && index == 21) ||
						(fourthDigits == 3 && index == 22))
				{
					e.Handled = true;
				}
			}
		}
		
		/// <summary>
		/// Removes one digit (selCount 0, the digit at index) or the selected digits from a field:
		/// the remaining digits are rebuilt, parsed to a byte and stored. The remainder is saved as
		/// the field's text, so the redraw shows the digits as left. An empty remainder sets the
		/// blank flag; its value 0 is clamped by UpdateAddress to the range minimum, which is
		/// exactly what FormatAddress draws as blank.
		/// </summary>
		private void DeleteCharacters(int index, AddressField addressField, int selCount)
		{
			int oldAddress = this.address;
			
			string original = string.Empty;
			
			if (addressField == AddressField.First)
			{
				original = this.GetFirstFieldDigits(index, selCount);
			}
			else if (addressField == AddressField.Second)
			{
				original = this.GetSecondFieldDigits(index, selCount);
			}
			else if (addressField == AddressField.Third)
			{
				original = this.GetThirdFieldDigits(index, selCount);
			}
			else if (addressField == AddressField.Fourth)
			{
				original = this.GetFourthFieldDigits(index, selCount);
			}
			
			byte number = 0;
			string trimmed = string.Empty;
			try
			{
				// Convert.ToByte accepts surrounding spaces. A remainder that is not a number or
				// is above 255 throws, and the catch restores the previous address.
				trimmed = original.Trim();
				if (trimmed != string.Empty)
				{
					number = System.Convert.ToByte(original); 
				}
				else
				{
					number = 0;
				}
				
				if (number == 0 && trimmed == string.Empty)
				{
					if (addressField == AddressField.First)
					{
						this.firstBlank = true;
					}
					else if (addressField == AddressField.Second)
					{
						this.secondBlank = true;
					}
					else if (addressField == AddressField.Third)
					{
						this.thirdBlank = true;
					}
					else if (addressField == AddressField.Fourth)
					{
						this.fourthBlank = true;
					}
				}
				
				// Snapshot of all four slots from the current text, so fields that were not edited
				// keep their displayed digits through the redraw.
				this.firstText = this.Text.Substring(FirstFieldStart, FieldLength);
				this.secondText = this.Text.Substring(SecondFieldStart, FieldLength);
				this.thirdText = this.Text.Substring(ThirdFieldStart, FieldLength);
				this.fourthText = this.Text.Substring(FourthFieldStart, FieldLength);
				
				if (addressField == AddressField.First)
				{
					this.firstText = trimmed;
					
					this.SetFirstByte(number);
				}
				else if (addressField == AddressField.Second)
				{
					this.secondText = trimmed;
					
					this.SetSecondByte(number);
				}
				else if (addressField == AddressField.Third)
				{
					this.thirdText = trimmed;
					
					this.SetThirdByte(number);
				}
				else if (addressField == AddressField.Fourth)
				{
					this.fourthText = trimmed;
					
					this.SetFourthByte(number);
				}
			}
			catch(System.Exception ex)
			{
				string message = ex.Message;
				
				this.address = oldAddress;
			}
			
			this.UpdateAddress(this.address, oldAddress, addressField);
			
			// Caret afterwards: a field that is now blank gets its middle slot, and a single
			// delete leaves the caret at the deleted position so the following digits shift into
			// it. After a selection delete the caret goes just after the digits that remain.
			if (number == 0 && trimmed == string.Empty)
			{
				if (addressField == AddressField.First)
				{
					this.SetCaretIndex(FirstFieldStart + 1);
				}
				else if (addressField == AddressField.Second)
				{
					this.SetCaretIndex(SecondFieldStart + 1);
				}
				else if (addressField == AddressField.Third)
				{
					this.SetCaretIndex(ThirdFieldStart + 1);
				}
				else if (addressField == AddressField.Fourth)
				{
					this.SetCaretIndex(FourthFieldStart + 1);
				}
			}
			else if (selCount == 0)
			{
				this.SetCaretIndex(index);
			}
			else
			{
				if (addressField == AddressField.First)
				{
					this.SetCaretIndex(FirstFieldStart + this.FirstDigitCount());
				}
				else if (addressField == AddressField.Second)
				{
					this.SetCaretIndex(SecondFieldStart + this.SecondDigitCount());
				}
				else if (addressField == AddressField.Third)
				{
					this.SetCaretIndex(ThirdFieldStart + this.ThirdDigitCount());
				}
				else if (addressField == AddressField.Fourth)
				{
					this.SetCaretIndex(FourthFieldStart + this.FourthDigitCount());
				}
			}
		}
		
		/// <summary>
		/// Passes the digit and the current digit count of the caret's field to InsertDigit; an
		/// index outside all fields does nothing.
		/// </summary>
		private void InsertCharacter(int index, char newChar)
		{
			int c = 0;
			
			if (this.IsInFirstField(index))
			{
				c = this.FirstDigitCount();
				
				this.InsertDigit(c, index, FirstFieldStart, newChar, AddressField.First);
			}
			else if (this.IsInSecondField(index))
			{
				c = this.SecondDigitCount();
				
				this.InsertDigit(c, index, SecondFieldStart, newChar, AddressField.Second);
			}
			else if (this.IsInThirdField(index))
			{
				c = this.ThirdDigitCount();
				
				this.InsertDigit(c, index, ThirdFieldStart, newChar, AddressField.Third);
			}
			else if (this.IsInFourthField(index))
			{
				c = this.FourthDigitCount();
				
				this.InsertDigit(c, index, FourthFieldStart, newChar, AddressField.Fourth);
			}
		}
		
		/// <summary>
		/// Builds the field's new digit string by putting newChar at the caret's slot among the
		/// existing digits. For example, "19" with the caret at startIndex + 2 and '2' gives "192",
		/// while a caret at startIndex gives "219". An empty field takes the digit wherever the
		/// caret is. Caret positions not covered leave the string empty, which fails to parse and
		/// changes nothing.
		/// </summary>
		private void InsertDigit(int digits, int index, int startIndex, char newChar, AddressField addressField)
		{
			string digitString = string.Empty;
			int number = -1;
			byte actual = 0;

			if (digits == 2)
			{
				if (index == startIndex)
				{
					digitString = newChar.ToString();
					
					digitString = digitString +
								 this.Text[startIndex].ToString() + 
								 this.Text[startIndex + 1].ToString();
				}
				else if (index == startIndex + 1)
				{
					digitString = newChar.ToString();
					
					digitString = this.Text[startIndex].ToString() + 
								 digitString + 
								 this.Text[startIndex + 1].ToString();
				}
				else if (index == startIndex + 2)
				{
					digitString = newChar.ToString();
					
					digitString = this.Text[startIndex].ToString() + 
								 this.Text[startIndex + 1].ToString() + 
								 digitString;
				}
			}
			else if (digits == 1)
			{
				if (index == startIndex)
				{
					digitString = newChar.ToString();
				    digitString += this.Text[startIndex].ToString();
				}
				else if (index == startIndex + 1)
				{
					digitString = newChar.ToString();
					
					digitString = this.Text[startIndex].ToString() + 
								 digitString;
				}
			}
			else if (digits == 0)
			{
				digitString = newChar.ToString();
			}

			try
			{
				number = System.Convert.ToInt32(digitString);
			}
			catch(System.Exception ex)
			{
				number = -1;
				
				string message = ex.Message;
			}

			bool valid = true;
			
		    // Values above 255 are stored as 255 and marked invalid, so the caret stays in the
		    // field below; "256" becomes 255.
		    if (number > 255)
			{
				valid = false;
			    number = 255;
			}
			actual = (byte)number;
			
			// -1 marks a failed parse, in which case neither the address nor the caret changes.
			if (number != -1)
			{
				int oldAddress = this.address;
				
				if (addressField == AddressField.First)
				{
					this.firstBlank = false;
					
					this.SetFirstByte(actual);
				}
				else if (addressField == AddressField.Second)
				{
					this.secondBlank = false;
					
					this.SetSecondByte(actual);
				}
				else if (addressField == AddressField.Third)
				{
					this.thirdBlank = false;
					
					this.SetThirdByte(actual);
				}
				else if (addressField == AddressField.Fourth)
				{
					this.fourthBlank = false;
					
					this.SetFourthByte(actual);
				}
				
				this.UpdateAddress(this.address, oldAddress, addressField);
			
				// A third digit in one of the first three fields moves on when the result is
				// within the field's range maximum. The caret then goes to the next field's middle
				// slot when that field is empty, or its digits are selected. Otherwise the caret
				// returns to the field's start: with range (0, 100), typing "150" stores 100 and
				// the caret goes back to index 1.
				if (digits == 2 && addressField != AddressField.Fourth)
				{
					int remainder = -1; 
					int newIndex = -1;
				
					if (addressField == AddressField.First)
					{
						remainder = this.SecondDigitCount();
						
						newIndex = SecondFieldStart + 1;
				
						if (number > this.firstRange.Height)
						{ 
							valid = false; 
						}
					}
					else if (addressField == AddressField.Second)
					{
						remainder = this.ThirdDigitCount();
						
						newIndex = ThirdFieldStart + 1;
				
						if (number > this.secondRange.Height)
						{ 
							valid = false; 
						}
					}
					else if (addressField == AddressField.Third)
					{
						remainder = this.FourthDigitCount();
						
						newIndex = FourthFieldStart + 1;
				
						if (number > this.thirdRange.Height)
						{ 
							valid = false; 
						}
					}
					
					if (remainder == 0)
					{
						if (valid)
						{ 
							this.SetCaretIndex(newIndex); 
							return;
						}
					}
					
					if (valid)
					{
						this.SelectRange(newIndex - 1, newIndex - 1 + remainder);
					}
					else
					{
						if (addressField == AddressField.First)
						{
							this.SetCaretIndex(FirstFieldStart); 
						}
						else if (addressField == AddressField.Second)
						{
							this.SetCaretIndex(SecondFieldStart);
						}
						else if (addressField == AddressField.Third)
						{
							this.SetCaretIndex(ThirdFieldStart);
						}
					}
				}
				else
				{
					// Otherwise the caret moves one past the typed slot. A first digit in an empty
					// field leaves the caret at index, which is right after the digit when the
					// caret sat on the middle slot.
					if (digits == 0)
					{
						this.SetCaretIndex(index);
					}
					else
					{
						this.SetCaretIndex(index + 1);	
					}
				}
			}
		}
		
		private bool IsSeparatorIndex(int index)
		{
			if (index == FirstSeparator || index == SecondSeparator || index == ThirdSeparator)
			{
				return true;
			}
			
			return false;
		}

		private bool IsPaddingIndex(int index)
		{
			// Padding spaces: the leading one and those on each side of every dot. The trailing
			// space at 22 is not listed, but IsDigitAt still rejects it because it is not a digit.
			if (index == TextStart || index == 4 || index == 6 || index == 10 || index == 12 || index == 16 || index == 18)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// False outside the text, on dots, on padding and on blank slots, so true marks a digit
		/// that can be deleted.
		/// </summary>
		private bool IsDigitAt(int index)
		{
			if (index < 0 || index >= this.Text.Length)
			{
				return false;
			}
			
			if (this.IsSeparatorIndex(index) || this.IsPaddingIndex(index))
			{
				return false;
			}
			
			if (char.IsDigit(this.Text[index]))
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns a field's three slots minus what is being deleted. With selCount 0 the slot at
		/// charIndex is dropped; a charIndex outside the field, such as -1 from PasteFromClipboard,
		/// keeps all three. With a selection, 3 leaves nothing, 2 keeps the single unselected slot
		/// and 1 keeps the other two, judged by where the selection starts. A count above 3 returns
		/// the whole field. Blank slots come back as spaces.
		/// </summary>
		private string GetRemainingDigits(int startIndex, int charIndex, int selCount)
		{
			string adjacentValue = string.Empty;
			
			if (selCount == 0)
			{
				if (charIndex != startIndex)
				{
					adjacentValue = adjacentValue + 
									this.Text.Substring(startIndex, 1);
				}
				
				if (charIndex != startIndex + 1)
				{
					adjacentValue = adjacentValue + 
									this.Text.Substring(startIndex + 1, 1);
				}
				
				if (charIndex != startIndex + 2)
				{
					adjacentValue = adjacentValue + 
									this.Text.Substring(startIndex + 2, 1);
				}
			}
			else
			{
				adjacentValue = this.Text.Substring(startIndex, FieldLength);
				
				int selectStart = -1;
				
				int selectEnd = -1;
				
				this.GetSelection(out selectStart, out selectEnd);
				
				if (selCount == 3)
				{
					adjacentValue = string.Empty;
				}
				else if (selCount == 2)
				{
					if (selectStart == startIndex)
					{
						adjacentValue = this.Text.Substring(startIndex + 2, 1);
					}
					else 
					{
						adjacentValue = this.Text.Substring(startIndex, 1);
					}
				}
				else if (selCount == 1)
				{
					if (selectStart == startIndex)
					{
						adjacentValue = this.Text.Substring(startIndex + 1, 1) + 
									this.Text.Substring(startIndex + 2, 1);
					}
					else if (selectStart == startIndex + 1)
					{
						adjacentValue = this.Text.Substring(startIndex, 1) + 
									this.Text.Substring(startIndex + 2, 1);	
					}
					else if (selectStart == startIndex + 2)
					{
						adjacentValue = this.Text.Substring(startIndex, 1) +
									this.Text.Substring(startIndex + 1, 1);	
					}
				}
			}
			
			return adjacentValue;
		}
		
		private string GetFirstFieldDigits(int index, int selCount)
		{
			string sub = this.GetRemainingDigits(FirstFieldStart, index, selCount);
			
			return sub;
		}
		
		private string GetSecondFieldDigits(int index, int selCount)
		{
			string sub = this.GetRemainingDigits(SecondFieldStart, index, selCount);
			
			return sub;
		}
		
		private string GetThirdFieldDigits(int index, int selCount)
		{
			string sub = this.GetRemainingDigits(ThirdFieldStart, index, selCount);
			
			return sub;
		}
		
		private string GetFourthFieldDigits(int index, int selCount)
		{
			string sub = this.GetRemainingDigits(FourthFieldStart, index, selCount);
			
			return sub;
		}
		
		private bool IsInFirstField(int index)
		{
			// Field membership includes the padding spaces on both sides (0-4 for the first
			// field), so a caret just before or after the digits still belongs to it; the dots at
			// 5, 11 and 17 belong to no field.
			if (index >= 0 && index <= 4)
			{
				return true;
			}
			
			return false;
		}
		
		private bool IsInSecondField(int index)
		{
			if (index >= 6 && index <= 10)
			{
				return true;
			}
			
			return false;
		}
		
		private bool IsInThirdField(int index)
		{
			if (index >= 12 && index <= 16)
			{
				return true;
			}
			
			return false;
		}
		
		private bool IsInFourthField(int index)
		{
			if (index >= 18 && index <= 22)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Counts digit characters among the three slots at startIndex. Blank slots are spaces, so
		/// the count is the field's typed length: "19 " gives 2.
		/// </summary>
		private int CountDigits(int startIndex)
		{
			int nonZeroCount = 0;

			if (char.IsDigit(this.Text.Substring(startIndex, 1)[0]))
			{
				nonZeroCount++;
			}
			
			if (char.IsDigit(this.Text.Substring(startIndex + 1, 1)[0]))
			{
				nonZeroCount++;
			}
			
			if (char.IsDigit(this.Text.Substring(startIndex + 2, 1)[0]))
			{
				nonZeroCount++;
			}
			
			return nonZeroCount;
		}
		
		private int FirstDigitCount()
		{
			return this.CountDigits(FirstFieldStart);
		}
		
		private int SecondDigitCount()
		{
			return this.CountDigits(SecondFieldStart);
		}
		
		private int ThirdDigitCount()
		{
			return this.CountDigits(ThirdFieldStart);
		}
		
		private int FourthDigitCount()
		{
			return this.CountDigits(FourthFieldStart);
		}
		
		private string FormatAddress(int address)
		{
			// Builds the 23-character mask text. Each octet is shown as three spaces when it
			// equals its range minimum and its blank flag is set; otherwise as its saved text when
			// that still parses to the same value, or else as its decimal number. Each is
			// right-padded to three characters and joined with " . ", plus a leading and a
			// trailing space.
			byte first = this.GetFirstByte(address);

			string firstNumber = string.Empty;
			
			if (first == this.firstRange.Width && this.firstBlank)
			{ 
				firstNumber = BlankField; 
			}
			else
			{
				firstNumber = this.PadField(first.ToString());
				
				int preFirst = -1;
				try
				{ 
					// The saved text may be null or blank. A blank text fails to parse, -1 never
					// matches a byte, and the plain number is used; a null text is not reused.
					preFirst = System.Convert.ToByte(this.firstText);
				}
				catch(System.Exception ex)
				{
					string message = ex.Message;
				}
				
				// The saved text is used only while it names the same value: saved "05" for octet
				// 5 shows "05 " rather than "5  ".
				if (first == preFirst && this.firstText != null)
				{
					firstNumber = this.PadField(this.firstText);
				}
			}
			
			byte second = this.GetSecondByte(address);

			string secondNumber = string.Empty;
			
			if (second == this.secondRange.Width && this.secondBlank)
			{ 
				secondNumber = BlankField; 
			}
			else
			{
				secondNumber = this.PadField(second.ToString());
				
				int preSecond = -1;
				try
				{ 
					preSecond = System.Convert.ToByte(this.secondText);
				}
				catch(System.Exception ex)
				{
					string message = ex.Message;
				}
				
				if (second == preSecond && this.secondText != null)
				{
					secondNumber = this.PadField(this.secondText);
				}
			}
			
			byte third = this.GetThirdByte(address);

			string thirdNumber = string.Empty;
			
			if (third == this.thirdRange.Width && this.thirdBlank)
			{ 
				thirdNumber = BlankField; 
			}
			else
			{
				thirdNumber = this.PadField(third.ToString());
				
				int preThird = -1;
				try
				{ 
					preThird = System.Convert.ToByte(this.thirdText);
				}
				catch(System.Exception ex)
				{
					string message = ex.Message;
				}
				
				if (third == preThird && this.thirdText != null)
				{
					thirdNumber = this.PadField(this.thirdText);
				}
			}
			
			byte fourth = this.GetFourthByte(address);

			string fourthNumber = string.Empty;
			
			if (fourth == this.fourthRange.Width && this.fourthBlank)
			{ 
				fourthNumber = BlankField; 
			}
			else
			{
				fourthNumber = this.PadField(fourth.ToString());
				
				int preFourth = -1;
				try
				{ 
					preFourth = System.Convert.ToByte(this.fourthText);
				}
				catch(System.Exception ex)
				{
					string  message = ex.Message;
				}
				
				if (fourth == preFourth && this.fourthText != null)
				{
					fourthNumber = this.PadField(this.fourthText);
				}
			}

			return " " +
				firstNumber + 
				" . " + 
				secondNumber + 
				" . " + 
				thirdNumber +
				" . " + 
				fourthNumber + 
				" ";
		}
		
		/// <summary>
		/// Width is the sum of the ABC widths measured for the widest text plus 8; height is the
		/// measured height plus 4.
		/// </summary>
		private System.Drawing.Size CalculateSize()
		{
			CharAbc size = default(CharAbc);
			
			int height;
			
			GdiTextHelper.GetStringMetrics(this.Font, MaxAddressText, out height, ref size);
			
			System.Drawing.Size newSize = new System.Drawing.Size(size.AbcA + size.AbcB + size.AbcC + 8,height + 4);
			
			return newSize;
		}
		
		private void ResizeToFit()
		{
			System.Drawing.Size newSize = this.CalculateSize();
			
			// Keeps the current position and applies only the computed size.
			this.Bounds = new System.Drawing.Rectangle(this.Bounds.Left,this.Bounds.Top,newSize.Width,newSize.Height);
		}

		/// <summary>
		/// Masks bits 24-31 and shifts them down. The mask is a uint literal, so the int is widened
		/// to long first and a negative address still yields its top byte: 0xC0A8010A gives 192.
		/// </summary>
		private byte GetFirstByte(int address)
		{
			uint temp = (uint)(address & 0xff000000);
			
			return (byte)(temp >> 24);
		}
		
		/// <summary>
		/// Shifts the byte into bits 24-31 and combines it with the low 24 bits kept from address;
		/// a value of 128 or more makes the int negative.
		/// </summary>
		private void SetFirstByte(byte field)
		{
			int ibyte = 0;
			
			ibyte = field << 24;
			
			this.address = (this.address & 0xffffff) | ibyte;
		}

		private byte GetSecondByte(int address)
		{
			uint temp = (uint)(address & 0xff0000);
			
			return (byte)(temp >> 16);
		}
		
		/// <summary>
		/// Clears bits 16-23 of address and puts the new byte there; the other three octets are
		/// kept.
		/// </summary>
		private void SetSecondByte(byte field)
		{
			int ibyte = 0;
			
			ibyte = field << 16;
			
			this.address = (this.address & (~0xff0000)) | ibyte;
		}

		private byte GetThirdByte(int address)
		{
			uint temp = (uint)(address & 0xff00);
			
			return (byte)(temp >> 8);
		}
		
		private void SetThirdByte(byte field)
		{
			int ibyte = 0;
			
			ibyte = field << 8;
			
			this.address = (this.address & (~0xff00)) | ibyte;
		}

		private byte GetFourthByte(int address)
		{
			return (byte)(address & 0xff);
		}
		
		private void SetFourthByte(byte field)
		{
			uint ibyte = field;
			
			this.address = (this.address & (~0xff)) | (int)ibyte;
		}

		/// <summary>
		/// Width is the lower and Height the upper bound: range (10, 100) turns 5 into 10 and 200
		/// into 100.
		/// </summary>
		private byte ClampToRange(byte field, Size range)
		{
			if (field < range.Width)
			{ 
				field = (byte)range.Width; 
			}
			else if (field > range.Height)
			{ 
				field = (byte)range.Height; 
			}
			
			return field;
		}
		
		/// <summary>
		/// Right-pads to three characters with spaces: "" becomes three spaces, "7" becomes "7  "
		/// and "42" becomes "42 "; longer text is returned unchanged.
		/// </summary>
		private string PadField(string field)
		{
			if (field.Length == 0)
			{
				field = BlankField;
			}
			if (field.Length == 1)
			{
				field = field + BlankField.Substring(0, 2);
			}
			else if (field.Length == FieldLength - 1)
			{
				field = field + BlankField.Substring(0, 1);
			}
			return field;
		}
		
		/// <summary>
		/// Splits on dots and needs exactly four parts; Convert.ToByte allows spaces around each
		/// number, so the box's own text, such as " 192 . 168 . 1 . 10 ", parses. Octets are
		/// written into address one by one. An empty, non-numeric or over-255 part throws, and the
		/// catch restores the whole previous address, so the result is all or nothing. Other part
		/// counts return address unchanged.
		/// </summary>
		private int ParseAddress(string addressString)
		{
			string[] terms = addressString.Split('.');

			if (terms.Length == 4)
			{
				int previousAddress = this.address;
				try
				{
					byte field1 = System.Convert.ToByte(terms[0]);
			
					if (field1 >= IpAddressBox.MinFieldValue && field1 <= IpAddressBox.MaxFieldValue)
					{
						this.SetFirstByte(field1);
					}
					
					byte field2 = System.Convert.ToByte(terms[1]);
				
					if (field2 >= IpAddressBox.MinFieldValue && field2 <= IpAddressBox.MaxFieldValue)
					{
						this.SetSecondByte(field2);
					}
					
					byte field3 = System.Convert.ToByte(terms[2]);
				
					if (field3 >= IpAddressBox.MinFieldValue && field3 <= IpAddressBox.MaxFieldValue)
					{
						this.SetThirdByte(field3);
					}
					
					byte field4 = System.Convert.ToByte(terms[3]);
				
					if (field4 >= IpAddressBox.MinFieldValue && field4 <= IpAddressBox.MaxFieldValue)
					{
						this.SetFourthByte(field4);
					}
				}
                catch (System.Exception ex)
                {
                    string message = ex.Message;
                    this.address = previousAddress;
                }
			}
			return this.address;
		}

		/// <summary>
		/// Moves the caret the edit control placed under a click to a usable slot. An empty field
		/// gets its middle slot, a click past the field's digits goes just after them, and a click
		/// on the space before the second, third or fourth field moves to that field's first slot.
		/// A dot counts as the end of the field before it, and 23 as the end of the fourth field;
		/// clicking the dot at 5 with "19" in the first field puts the caret at 3.
		/// </summary>
		private void PositionCaretOnClick(System.Windows.Forms.MouseEventArgs e)
		{
			int index = this.GetCaretIndex();
			
			if (this.IsInFirstField(index) || index == FirstSeparator)
			{
				int firstDigits = this.FirstDigitCount();
				
				if (firstDigits == 0)
				{ 
					this.SetCaretIndex(FirstFieldStart + 1); 
				}
				else if (index > FirstFieldStart + firstDigits)
				{
					this.SetCaretIndex(FirstFieldStart + firstDigits);
				}
			}
			else if (this.IsInSecondField(index) || index == SecondSeparator)
			{
				int secondDigits = this.SecondDigitCount();
				
				if (secondDigits == 0)
				{ 
					this.SetCaretIndex(SecondFieldStart + 1); 
				}
				else if (index > SecondFieldStart + secondDigits)
				{
					this.SetCaretIndex(SecondFieldStart + secondDigits);
				}
				else if (index == 6)
				{
					this.SetCaretIndex(index + 1);
				}
			}
			else if (this.IsInThirdField(index) || index == ThirdSeparator)
			{
				int thirdDigits = this.ThirdDigitCount();
				
				if (thirdDigits == 0)
				{ 
					this.SetCaretIndex(ThirdFieldStart + 1); 
				}
				else if (index > ThirdFieldStart + thirdDigits)
				{
					this.SetCaretIndex(ThirdFieldStart + thirdDigits);
				}
				else if (index == 12)
				{
					this.SetCaretIndex(index + 1);
				}
			}
			else if (this.IsInFourthField(index) || index == TextEnd)
			{
				int fourthDigits = this.FourthDigitCount();
				
				if (fourthDigits == 0)
				{ 
					this.SetCaretIndex(FourthFieldStart + 1); 
				}
				else if (index > FourthFieldStart + fourthDigits)
				{
					this.SetCaretIndex(FourthFieldStart + fourthDigits);
				}
				else if (index == 18)
				{
					this.SetCaretIndex(index + 1);
				}
			}
		}
		
		/// <summary>
		/// A drag may extend only while the point stays in the field where it began, that field has
		/// digits, and the character tested is a digit. When the point is at or right of the caret,
		/// the character just before it is tested, which is the last one a rightward drag would
		/// include.
		/// </summary>
		private bool CanExtendSelection(System.Drawing.Point pt)
		{
			AddressField addressFieldElement = this.GetFieldAt(pt);
			
			bool moveByOneAddressField = true;
			
			int digits = 0;
			
			int index = this.GetCaretIndex();
			
			int i = this.GetCharIndexAt(pt);
			
			if (i >= index)
			{ 
				i = i - 1; 
			}

			if (this.dragField == AddressField.First)
			{
				digits = this.FirstDigitCount();
				
				if (digits == 0 || 
						!this.IsDigitAt(i) ||
						this.dragField != addressFieldElement)
				{
					moveByOneAddressField = false;	
				}	
			}
			else if (this.dragField == AddressField.Second)
			{
				digits = this.SecondDigitCount();
				
				if (digits == 0 || 
						!this.IsDigitAt(i) ||
						this.dragField != addressFieldElement)
				{
					moveByOneAddressField = false;	
				}	
			}
			else if (this.dragField == AddressField.Third)
			{
				digits = this.ThirdDigitCount();
				
				if (digits == 0 || 
						!this.IsDigitAt(i) ||
						this.dragField != addressFieldElement)
				{
					moveByOneAddressField = false;	
				}	
			}
			else if (this.dragField == AddressField.Fourth)
			{
				digits = this.FourthDigitCount();
				
				if (digits == 0 || 
						!this.IsDigitAt(i) ||
						this.dragField != addressFieldElement)
				{
					moveByOneAddressField = false;	
				}	
			}
			
			return moveByOneAddressField;	
		}
		
		/// <summary>
		/// Field holding the caret, by index range; a dot, or a failed caret lookup giving -1,
		/// returns None.
		/// </summary>
		private AddressField GetCaretField()
		{
			int index = this.GetCaretIndex();
			
			if (this.IsInFirstField(index))
			{ 
				return AddressField.First; 
			}
			else if (this.IsInSecondField(index))
			{ 
				return AddressField.Second; 
			}
			else if (this.IsInThirdField(index))
			{ 
				return AddressField.Third; 
			}
			else if (this.IsInFourthField(index))
			{ 
				return AddressField.Fourth; 
			}

			return AddressField.None;
		}

		/// <summary>
		/// Same mapping as GetCaretField, applied to the character under a point instead of the
		/// caret.
		/// </summary>
		private AddressField GetFieldAt(System.Drawing.Point pt)
		{
			int index = this.GetCharIndexAt(pt);
			
			if (this.IsInFirstField(index))
			{ 
				return AddressField.First; 
			}
			else if (this.IsInSecondField(index))
			{ 
				return AddressField.Second; 
			}
			else if (this.IsInThirdField(index))
			{ 
				return AddressField.Third; 
			}
			else if (this.IsInFourthField(index))
			{ 
				return AddressField.Fourth; 
			}

			return AddressField.None;
		}

		/// <summary>
		/// Selects characters from start up to but not including end through EM_SETSEL.
		/// </summary>
		private void SelectRange(int start, int end)
		{
			GdiNative.SendMessage(base.Handle, EmSetSel, start, end);
		}

		private void GetSelection(out int start, out int end)
		{
			// Both bounds start at -1 before the selection query fills them in.
			start = -1;
			end = -1;
			GdiNative.SendMessage(base.Handle, SelectionMessages.GetSelection, ref start, ref end);
		}

		private void ClearSelection()
		{
			GdiNative.SendMessage(base.Handle, EmSetSel, -1, 0);
		}

		private int GetSelectionLength()
		{
			int start = -1;
			int end = -1;
			
			GdiNative.SendMessage(base.Handle, SelectionMessages.GetSelection, ref start, ref end);
			
			// End minus start, so 0 when nothing is selected.
			return end - start;
		}
		
		/// <summary>
		/// Copies the selected characters up to the first non-digit, so a selection crossing a dot
		/// or a blank slot copies only its leading digits. The copy is put on the clipboard so that
		/// it stays there after the application exits, and the selection is then deleted through
		/// the same Delete path as a key press. An empty selection does nothing.
		/// </summary>
		private void CutSelection()
		{
			int start;
			int end;
			
			this.GetSelection(out start, out end);
			
			if (end - start == 0)
			{ 
				return; 
			}
			
			string characters = string.Empty;
			
			for (; start < end && start < this.Text.Length; start++)
			{
				if (!char.IsDigit(this.Text[start]))
				{ 
					break; 
				}
				
				characters = characters + new string(this.Text[start], 1);
			}

			System.Windows.Forms.Clipboard.SetDataObject(characters, true);
			
			System.Windows.Forms.KeyEventArgs e = new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Delete);
			
			this.HandleKeyDown(e);
		}
		
		/// <summary>
		/// Pastes only into the caret's field. With no selection, it writes from the field start
		/// and only when the field is empty. With a selection, the clipboard text, capped at three
		/// characters, must cover the selection, and exactly selectCount characters overwrite the
		/// selected slots. Any non-digit among them cancels the paste.
		/// </summary>
		private void PasteFromClipboard()
		{
			int digits = 0;
			AddressField field = this.GetCaretField();
			int originalIndex = 0;
			
			if (field == AddressField.First)
			{
				digits = this.FirstDigitCount();
				originalIndex = FirstFieldStart;
			}
			else if (field == AddressField.Second)
			{
				digits = this.SecondDigitCount();
				originalIndex = SecondFieldStart;
			}
			else if (field == AddressField.Third)
			{
				digits = this.ThirdDigitCount();
				originalIndex = ThirdFieldStart;
			}
			else if (field == AddressField.Fourth)
			{
				digits = this.FourthDigitCount();
				originalIndex = FourthFieldStart;
			}
					
			int start;
			int end;
			
			this.GetSelection(out start, out end);
			
			int selectCount = end - start;
			
			if (selectCount == 0)
			{ 
				start = originalIndex; 
			}
			
			if (selectCount == 0 && digits != 0)
			{
				return;
			}
			
			string clipboardContent = string.Empty;
			
			if (System.Windows.Forms.Clipboard.GetDataObject().GetDataPresent(System.Windows.Forms.DataFormats.Text))
			{
				clipboardContent = System.Windows.Forms.Clipboard.GetDataObject().GetData(System.Windows.Forms.DataFormats.Text).ToString();
			}
			
			int pasteCharCount = clipboardContent.Length;
			
			if (pasteCharCount > FieldLength)
			{ 
				pasteCharCount = FieldLength; 
			}
			
			if (pasteCharCount < selectCount)
			{ 
				return; 
			}
			if (selectCount == 0)
			{ 
				selectCount = pasteCharCount; 
			}
			
			for (int i = 0; i < selectCount; i++)
			{
				if (!char.IsDigit(clipboardContent[i]))
				{ 
					return; 
				}
			}
			
			int j = 0;
			
			// The characters are written straight into the text; the field is then read back and
			// parsed. The value is capped at 255, and 0 is used when it cannot be read.
			// UpdateAddress clamps and reformats: clipboard "1234" into an empty third field
			// writes "123" at 13-15, and the caret ends at 16.
			System.Text.StringBuilder sb = new System.Text.StringBuilder(this.Text);
			
			while (j < selectCount)
			{
				sb[start] = clipboardContent[j];
				
				j++;
				
				start++;
			}
			
			this.Text = sb.ToString();
			
			string field1 = string.Empty;
			
			if (field == AddressField.First)
			{
				field1 = this.GetFirstFieldDigits(-1, 0);
			}
			else if (field == AddressField.Second)
			{
				field1 = this.GetSecondFieldDigits(-1, 0);
			}
			else if (field == AddressField.Third)
			{
				field1 = this.GetThirdFieldDigits(-1, 0);
			}
			else if (field == AddressField.Fourth)
			{
				field1 = this.GetFourthFieldDigits(-1, 0);
			}
			
			int n = -1;
			
			try
			{
				n = System.Convert.ToInt32(field1);
			}
			catch(System.Exception ex)
			{
				n = -1;
				
				string message = ex.Message;
			}
		
			if (n == -1)
			{ 
				n = 0; 
			}
			if (n > IpAddressBox.MaxFieldValue)
			{ 
				n = IpAddressBox.MaxFieldValue; 
			}
			
			byte valid = (byte)n;
			
			int prevAddr = this.address;

			if (field == AddressField.First)
			{
				this.SetFirstByte(valid);
			}
			else if (field == AddressField.Second)
			{
				this.SetSecondByte(valid);
			}
			else if (field == AddressField.Third)
			{
				this.SetThirdByte(valid);
			}
			else if (field == AddressField.Fourth)
			{
				this.SetFourthByte(valid);
			}
			
			this.UpdateAddress(this.address, prevAddr, field);
			
			if (field == AddressField.First)
			{
				digits = this.FirstDigitCount();
			}
			else if (field == AddressField.Second)
			{
				digits = this.SecondDigitCount();
			}
			else if (field == AddressField.Third)
			{
				digits = this.ThirdDigitCount();
			}
			else if (field == AddressField.Fourth)
			{
				digits = this.FourthDigitCount();
			}
			
			this.SetCaretIndex(originalIndex + digits); 
		}

		#endregion Private Methods
	}
}
