/*
 * Turns a borderless text box into a segmented date or time editor for its DatePicker owner: typed
 * characters, Delete and the clipboard shortcuts are swallowed, Left and Right hop the caret
 * between fields, and Up and Down step the field under the caret. No current field is stored. Each
 * key finds the field again by reading the native caret position, mapping it to a character index
 * with EM_CHARFROMPOS, and counting separators in the text: spaces for the long date, otherwise
 * the culture's date or time separator. The field's meaning comes from the field with the same
 * index in the current culture's LongDatePattern, ShortDatePattern or LongTimePattern, so the
 * displayed text must split into fields in the same order as that pattern. Each step builds a new
 * DateTime, clamps it to the owner's MinDate and MaxDate, writes it to owner.SelectedDate, and
 * then puts the caret back at the start of the stepped field.
 */
namespace App.Controls
{
   // System.
   using System;

   // System.Drawing.

   // System.Globalization.
   using System.Globalization;

   // System.Windows.Forms.
   using System.Windows.Forms;
   using I;

   /// <summary>
   /// Represents the editing part of the <see cref="DatePicker"/> control.
   /// </summary>
   internal class SegmentTextBox : TextBox
   {
      /// <summary>
      /// Edit control messages.
      /// </summary>
      private const int EM_SETSEL = 0xB1;
      /// <summary>
      /// Asks the edit control for the client coordinates of a character; the reply packs x in the
      /// low word and y in the high word, which SetCaret unpacks.
      /// </summary>
      private const int EM_POSFROMCHAR = 0xD6;
      /// <summary>
      /// The reverse query, from a point to the character under it; the three field-index lookups
      /// send it with the caret's pixel position to learn which character the caret sits on.
      /// </summary>
      private const int EM_CHARFROMPOS = 0xD7;

      /// <summary>
      /// The owner picker.
      /// </summary>
      private DatePicker owner;

      /// <summary>
      /// Initialize a new instance of the <see cref="SegmentTextBox"/> class.
      /// </summary>
      /// <param name="picker">The owner picker.</param>
      public SegmentTextBox(DatePicker picker)
      {
         // Every handler below reads the owner (display format, selected date, limits, drop-down
         // and button state) without a null check, so a picker must always be passed in.
         owner = picker;
         BorderStyle = BorderStyle.None;
         // An empty ContextMenu takes the place of the text box's default right-click menu, so the
         // mouse offers no editing commands; ProcessCmdKey blocks the keyboard forms of cut, copy
         // and paste.
         ContextMenu = new ContextMenu();
      }

      /// <summary>
      /// Called when the mouse enters the <see cref="SegmentTextBox"/> control.
      /// </summary>
      /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
      protected override void OnMouseEnter(EventArgs e)
      {
         base.OnMouseEnter (e);
         // Hovering the text part lights the owner's button, as hovering the button itself would.
         owner.ButtonState = ArrowState.Hot;
      }

      /// <summary>
      /// Called when the mouse leaves the <see cref="SegmentTextBox"/> control.
      /// </summary>
      /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
      protected override void OnMouseLeave(EventArgs e)
      {
         base.OnMouseLeave (e);
         // The button stays lit while the box has focus or the drop-down is open; only when
         // neither holds does leaving with the mouse return it to Normal.
         if (! Focused && ! owner.isDroppedDown)
         {
            owner.ButtonState = ArrowState.Normal;
         }
      }

      /// <summary>
      /// Called when a key is pressed down.
      /// </summary>
      /// <param name="e">A <see cref="KeyEventArgs"/> that contains the event data.</param>
      protected override void OnKeyDown(KeyEventArgs e)
      {
         // Modifiers are read from the live keyboard state in Control.ModifierKeys, not from the
         // event's own modifier flags.
         bool alt_pressed = (Control.ModifierKeys & Keys.Alt) != 0;
         bool ctrl_pressed = (Control.ModifierKeys & Keys.Control) != 0;
         bool shift_pressed = (Control.ModifierKeys & Keys.Shift) != 0;

         // alt_down is true only when none of Alt, Control or Shift is held. So alt_decrement is
         // true for a bare F4, or for Up or Down while Alt is held, whatever other modifiers are
         // down; a Shift+F4 or Ctrl+F4 does not count.
         bool alt_down = ! alt_pressed && ! ctrl_pressed && ! shift_pressed;
         bool alt_decrement = ((e.KeyCode == Keys.F4) && alt_down)
                              ||
                              ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && alt_pressed);
         
         // Handles the key first so that e.Handled is already set before the base class and the
         // drop-down check run. A key that opens the drop-down does not also step the field under
         // the caret.
         if (alt_decrement)
         {
            e.Handled = true;
         }
         else
         {
            this.HandleKey (e);
         }

         base.OnKeyDown (e);

         // The drop-down opens only while the box is enabled and not already dropped down, so F4
         // pressed while the list is open does not reopen it.
         if (Enabled)
         {
            if (alt_decrement && ! owner.isDroppedDown)
            {
               owner.OpenDropDown();
            }
         }
      }

      /// <summary>
      /// Called when a keyboard key is pressed.
      /// </summary>
      /// <param name="e">A <see cref="KeyPressEventArgs"/> that contains the event data.</param>
      protected override void OnKeyPress(KeyPressEventArgs e)
      {
         // Setting Handled on every KeyPress also keeps the typed character out of the text, so
         // the value never changes by typing; every change comes from the arrow keys through
         // OnKeyDown.
         base.OnKeyPress (e);

         // Mark the event has handled to avoid annoying beeps.
         e.Handled = true;
      }

      /// <summary>
      /// Called when the text changes.
      /// </summary>
      /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
      protected override void OnTextChanged(EventArgs e)
      {
         base.OnTextChanged (e);

         // Only a non-empty text that differs from the owner's is copied up; clearing the box
         // leaves owner.Text as it was, and equal text is not written again.
         if (owner.Text != this.Text && this.Text != string.Empty)
         {
            owner.Text = this.Text;
         }
      }

      /// <summary>
      /// Queries a native <see cref="System.Windows.Forms.TextBox"/> if it specified key is an input key or a special key that requires preprocessing.
      /// </summary>
      /// <param name="keyData">A <see cref="Keys"/> value that represents the key to test.</param>
      /// <returns><b>true</b> if the specified key is a regular input key; otherwise, <b>false</b>.</returns>
      protected override bool IsInputKey(Keys keyData)
      {
         // ShiftKey, the four arrows and Alt with Up or Down are claimed as input keys so they
         // reach OnKeyDown instead of moving focus between controls; every other key gets the base
         // class's answer.
         bool isInput = true;

         switch (keyData)
         {
            case Keys.ShiftKey :
               break;
            case Keys.Left :
            case Keys.Right :
               break;
            case Keys.Up :
            case Keys.Down :
               break;
            // Alt with Up or Down opens the drop-down (OnKeyDown); Mono's container would take it
            // as focus navigation first.
            case Keys.Alt | Keys.Up :
            case Keys.Alt | Keys.Down :
               break;

            default :
               isInput = base.IsInputKey (keyData);
               break;
         }

         return isInput;
      }

      /// <summary>
      /// Blocks the cut, copy and paste shortcuts.
      /// </summary>
      /// <param name="msg">The window message to process.</param>
      /// <param name="keyData">A <see cref="Keys"/> value that represents the key to process.</param>
      /// <returns><b>true</b> if the key was a clipboard shortcut or was processed by the base class; otherwise, <b>false</b>.</returns>
      protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
      {
         // Example: Ctrl+C arrives as Keys.C | Keys.Control, which becomes Keys.C and is
         // swallowed. Ctrl+Shift+C keeps the Shift bit, so it fails the comparison and goes on to
         // the base class.
         bool ctrl_pressed = (Control.ModifierKeys & Keys.Control) != 0;
         // Strips Control from the key data so the comparison below sees the bare letter. Other
         // keys go on, unchanged, to the base class and so to the parent's shortcuts.
         Keys key = keyData & ~Keys.Control;

         if (ctrl_pressed)
         {
            if (key == Keys.X || key == Keys.C || key == Keys.V)
            {
               // Returning true tells WinForms the key was processed, so the native control never
               // performs the cut, copy or paste.
               return true;
            }
         }

         return base.ProcessCmdKey (ref msg, keyData);
      }

      /// <summary>
      /// Called when the user clicks the mouse.
      /// </summary>
      /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
      protected override void OnClick(EventArgs e)
      {
         base.OnClick (e);

         // In the long date format a click that lands on the weekday name moves the caret off it,
         // because the weekday cannot be stepped: ChangeLongDate has no branch for it.
         if (owner.DisplayFormat == DateDisplayStyle.LongDate)
         {
            this.focusMonth();
         }
      }

      #region Private methods

      /// <summary>
      /// Every key that arrives here ends up marked handled. Delete and any key other than the four
      /// arrows do nothing more, Left and Right move between fields, and Up and Down step the field
      /// under the caret. Any display format other than LongDate or ShortDate is treated as a time.
      /// </summary>
      private void HandleKey(KeyEventArgs e)
      {
         // Marking Delete handled in KeyDown keeps the native edit control from removing text.
         if (e.KeyCode == Keys.Delete)
         {
            e.Handled = true;
            return;
         }

         bool nav_key = e.KeyCode == Keys.Left || e.KeyCode == Keys.Right
            || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down;

         // Move between elements.
         if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
         {
            this.MoveField (e.KeyCode);
            e.Handled = true;
            return;
         }

         // Keys such as Home, End, Page Up or Backspace are marked handled so the native control
         // does not move the caret or change the text with them.
         if (! nav_key)
         {
            e.Handled = true;
            return;
         }

         // Adjust date/time.
         if (owner.DisplayFormat == DateDisplayStyle.LongDate)
         {
            this.ChangeLongDate (e.KeyCode);
         }
         else if (owner.DisplayFormat == DateDisplayStyle.ShortDate)
         {
            this.ChangeShortDate (e.KeyCode);
         }
         else
         {
            this.ChangeTime (e.KeyCode);
         }

         e.Handled = true;
      }

      #region Edit operations

      /// <summary>
      /// Sends the Left or Right key to the mover for the owner's display format, using the same
      /// three-way split as HandleKey.
      /// </summary>
      private void MoveField(Keys key)
      {
         if (owner.DisplayFormat == DateDisplayStyle.LongDate)
         {
            this.MoveLongDateField (key);
         }
         else if (owner.DisplayFormat == DateDisplayStyle.ShortDate)
         {
            this.MoveShortDateField (key);
         }
         else
         {
            this.MoveTimeField (key);
         }
      }

      /// <summary>
      /// Finds the pattern index of the field under the caret and moves the caret to the start of
      /// the next field, or the previous one for Left, wrapping among four fields and stepping over
      /// the weekday. Example with the pattern "dddd, MMMM d, yyyy": weekday 0, month 1, day 2,
      /// year 3. Left from the month: 1 minus 1 equals the weekday index 0, so part_index becomes
      /// 0, and case 0 going back puts the caret after the third space, on the year. Right from the
      /// year: case 3 sees the weekday at 0 and puts the caret after the first space, on the month.
      /// </summary>
      private void MoveLongDateField(Keys key)
      {
         bool back_direction = key == Keys.Left;

         LongDatePart part = this.GetLongDatePart();

         int part_index = -1;
         // fields_count holds the pattern index of the weekday field, or -1 when the pattern has
         // none. The two checks below move part_index onto that index so that the jump which
         // follows lands past the weekday.
         int fields_count = this.DayOfWeekIndex();

         if (part == LongDatePart.Month)
         {
            part_index = this.LongMonthIndex();
         }
         else if (part == LongDatePart.Day)
         {
            part_index = this.LongDayIndex();
         }
         else if (part == LongDatePart.Year)
         {
            part_index = this.LongYearIndex();
         }

         // Going right when the weekday is the next field: part_index steps onto it, wrapping 4 to
         // 0, and the branch below then moves one field further.
         if (part_index + 1 == fields_count && ! back_direction)
         {
            part_index++;
            if (part_index > 3)
            {
               part_index = 0;
            }
         }

         // Going left when the weekday is the previous field: part_index steps back onto it,
         // wrapping -1 to 3, and the branch below then moves one field further back.
         if (part_index - 1 == fields_count)
         {
            if (back_direction)
            {
               part_index--;
               if (part_index < 0)
               {
                  part_index = 3;
               }
            }
         }

         string separator = " ";

         if (part_index == 0)
         {
            if (back_direction)
            {
               // Going left from the first field wraps to the last field, normally just past the
               // third space, but just past the second space when the weekday is the fourth field.
               int day_index = 3;
               int field_pos = this.ThirdSeparator (separator) + 1;
               if (day_index == fields_count)
               {
                  field_pos = this.SecondSeparator (separator) + 1;
               }
               
               this.SetCaret (field_pos);
            }
            else
            {
               this.SetCaret (this.FirstSeparator (separator) + 1);
            }
         }
         else if (part_index == 1)
         {
            if (back_direction)
            {
               this.SetCaret (0);
            }
            else
            {
               this.SetCaret (this.SecondSeparator (separator) + 1);
            }
         }
         else if (part_index == 2)
         {
            if (back_direction)
            {
               this.SetCaret (this.FirstSeparator (separator) + 1);
            }
            else
            {
               this.SetCaret (this.ThirdSeparator (separator) + 1);
            }
         }
         else if (part_index == 3)
         {
            if (back_direction)
            {
               this.SetCaret (this.SecondSeparator (separator) + 1);
            }
            else
            {
               // Going right from the fourth field wraps to the start of the text, or to just past
               // the first space when the weekday is the first field.
               int day_index = 0;
               int field_pos = 0;
               if (day_index == fields_count)
               {
                  field_pos = this.FirstSeparator (separator) + 1;
               }
               
               this.SetCaret (field_pos);
            }
         }
      }

      /// <summary>
      /// Cycles three fields in pattern order: Right goes 0 to 1 to 2 and back to 0, Left goes the
      /// other way. The caret lands at offset 0 or just past the first or second date separator.
      /// When the caret's field is not recognised, part_index stays -1 and the caret does not move.
      /// </summary>
      private void MoveShortDateField(Keys key)
      {
         bool back_direction = key == Keys.Left;

         ShortDatePart part = this.GetShortDatePart();

         int part_index = -1;

         if (part == ShortDatePart.Month)
         {
            part_index = this.ShortMonthIndex();
         }
         else if (part == ShortDatePart.Day)
         {
            part_index = this.ShortDayIndex();
         }
         else if (part == ShortDatePart.Year)
         {
            part_index = this.ShortYearIndex();
         }

         string separator = DateTimeFormatInfo.CurrentInfo.DateSeparator;
         if (part_index == 0)
         {
            if (back_direction)
            {
               this.SetCaret (this.SecondSeparator (separator) + 1);
            }
            else
            {
               this.SetCaret (this.FirstSeparator (separator) + 1);
            }
         }
         else if (part_index == 1)
         {
            if (back_direction)
            {
               this.SetCaret (0);
            }
            else
            {
               this.SetCaret (this.SecondSeparator (separator) + 1);
            }
         }
         else if (part_index == 2)
         {
            if (back_direction)
            {
               this.SetCaret (this.FirstSeparator (separator) + 1);
            }
            else
            {
               this.SetCaret (0);
            }
         }
      }

      /// <summary>
      /// LongTime cycles four fields (hour, minute, second, designator); the other time format
      /// cycles three (hour, minute, designator). part_index is the pattern index for hour, minute
      /// and second, and the fixed slot from DesignatorIndex for the designator. The designator
      /// field is entered at DesignatorPosition, where the AM or PM text starts, rather than after
      /// a separator.
      /// </summary>
      private void MoveTimeField(Keys key)
      {
         bool back_direction = key == Keys.Left;

         TimePart part = this.GetTimePart();

         int part_index = -1;

         if (part == TimePart.Hour)
         {
            part_index = this.HourIndex();
         }
         else if (part == TimePart.Minute)
         {
            part_index = this.MinuteIndex();
         }
         else if (part == TimePart.Second)
         {
            part_index = this.SecondIndex();
         }
         else if (part == TimePart.Designator)
         {
            part_index = this.DesignatorIndex();
         }

         string separator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
         if (owner.DisplayFormat == DateDisplayStyle.LongTime)
         {
            if (part_index == 0)
            {
               if (back_direction)
               {
                  this.SetCaret (this.DesignatorPosition());
               }
               else
               {
                  this.SetCaret (this.FirstSeparator (separator) + 1);
               }
            }
            else if (part_index == 1)
            {
               if (back_direction)
               {
                  this.SetCaret (0);
               }
               else
               {
                  this.SetCaret (this.SecondSeparator (separator) + 1);
               }
            }
            else if (part_index == 2)
            {
               if (back_direction)
               {
                  this.SetCaret (this.FirstSeparator (separator) + 1);
               }
               else
               {
                  this.SetCaret (this.DesignatorPosition());
               }
            }
            else if (part_index == 3)
            {
               if (back_direction)
               {
                  this.SetCaret (this.SecondSeparator (separator) + 1);
               }
               else
               {
                  this.SetCaret (0);
               }
            }
         }
         else
         {
            if (part_index == 0)
            {
               if (back_direction)
               {
                  this.SetCaret (this.DesignatorPosition());
               }
               else
               {
                  this.SetCaret (this.FirstSeparator (separator) + 1);
               }
            }
            else if (part_index == 1)
            {
               if (back_direction)
               {
                  this.SetCaret (0);
               }
               else
               {
                  this.SetCaret (this.DesignatorPosition());
               }
            }
            else if (part_index == 2)
            {
               if (back_direction)
               {
                  this.SetCaret (this.FirstSeparator (separator) + 1);
               }
               else
               {
                  this.SetCaret (0);
               }
            }
         }
      }

      #endregion

      #region Component fields

      /// <summary>
      /// Two steps: the caret gives a field index in the text, and the pattern field with the same
      /// index gives the part. When the caret cannot be read, the result is None.
      /// </summary>
      private LongDatePart GetLongDatePart()
      {
         int fieldIndex = this.GetLongDateFieldIndex();
         if (fieldIndex == -1)
         {
            return LongDatePart.None;
         }

         return this.GetLongDatePart (fieldIndex);
      }

      /// <summary>
      /// Same two-step lookup as the long date version, for the short date.
      /// </summary>
      private ShortDatePart GetShortDatePart()
      {
         int fieldIndex = this.GetShortDateFieldIndex();
         if (fieldIndex == -1)
         {
            return ShortDatePart.None;
         }

         return this.GetShortDatePart (fieldIndex);
      }

      /// <summary>
      /// Same two-step lookup for the time formats.
      /// </summary>
      private TimePart GetTimePart()
      {
         int fieldIndex = this.GetTimeFieldIndex();
         if (fieldIndex == -1)
         {
            return TimePart.None;
         }

         return this.GetTimePart (fieldIndex);
      }

      /// <summary>
      /// Tests the tokens in a fixed order. "dddd" must come before "d", because a weekday field
      /// such as "dddd," also contains "d". Examples: "MMMM" gives Month, "d," gives Day and "yyyy"
      /// gives Year. A field with none of these, such as "MMM", gives None.
      /// </summary>
      private LongDatePart GetLongDatePart(int fieldIndex)
      {
         string linkText = this.GetLongDateField(fieldIndex);
         if (linkText == string.Empty)
         {
            return LongDatePart.None;
         }
         linkText.Trim();

         if (linkText.IndexOf ("dddd") != -1)
         {
            return LongDatePart.DayOfWeek;
         }
         if (linkText.IndexOf ("MMMM") != -1)
         {
            return LongDatePart.Month;
         }
         if (linkText.IndexOf ("dd") != -1 || linkText.IndexOf ("d") != -1)
         {
            return LongDatePart.Day;
         }
         if (linkText.IndexOf ("yyyy") != -1 || linkText.IndexOf ("yy") != -1)
         {
            return LongDatePart.Year;
         }
         
         return LongDatePart.None;
      }

      /// <summary>
      /// "M" is tested first, then the day and the year tokens; a field such as "MM" gives Month,
      /// "dd" gives Day, and a field holding none of them gives None.
      /// </summary>
      private ShortDatePart GetShortDatePart(int fieldIndex)
      {
         string linkText = this.GetShortDateField(fieldIndex);
         if (linkText == string.Empty)
         {
            return ShortDatePart.None;
         }
         linkText.Trim();
         if (linkText.IndexOf ("M") != -1 || linkText.IndexOf ("MM") != -1)
         {
            return ShortDatePart.Month;
         }
         if (linkText.IndexOf ("dd") != -1 || linkText.IndexOf ("d") != -1)
         {
            return ShortDatePart.Day;
         }
         if (linkText.IndexOf ("yyyy") != -1 || linkText.IndexOf ("yy") != -1)
         {
            return ShortDatePart.Year;
         }
         
         return ShortDatePart.None;
      }

      /// <summary>
      /// Any field with "h" or "H" is the hour, whether it uses a 12- or 24-hour clock. With
      /// "h:mm:ss tt", fields 0 to 2 are "h", "mm" and "ss tt", so field 2 is the second and the
      /// designator comes only from the fixed slot in GetTimeField.
      /// </summary>
      private TimePart GetTimePart(int fieldIndex)
      {
         string linkText = this.GetTimeField(fieldIndex);
         if (linkText == string.Empty)
         {
            return TimePart.None;
         }
         linkText.Trim();
         if (linkText.IndexOf ("h") != -1 || linkText.IndexOf ("hh") != -1 || linkText.IndexOf ("H") != -1 || linkText.IndexOf ("HH") != -1)
         {
            return TimePart.Hour;
         }
         if (linkText.IndexOf ("mm") != -1)
         {
            return TimePart.Minute;
         }
         if (linkText.IndexOf ("ss") != -1)
         {
            return TimePart.Second;
         }
         if (linkText.IndexOf ("tt") != -1)
         {
            return TimePart.Designator;
         }
         
         return TimePart.None;
      }

      /// <summary>
      /// Splits LongDatePattern on single spaces. An index past the last field gives the empty
      /// string, which the caller turns into None.
      /// </summary>
      private string GetLongDateField(int fieldIndex)
      {
         string longPattern = DateTimeFormatInfo.CurrentInfo.LongDatePattern;
         string separator = " ";
         string[] fields = longPattern.Split (separator.ToCharArray());
         
         if (fieldIndex < fields.Length)
         {
            return fields[fieldIndex];
         }
         
         return string.Empty;
      }

      /// <summary>
      /// Splits ShortDatePattern on each character of the culture's DateSeparator; an index past
      /// the last field gives the empty string.
      /// </summary>
      private string GetShortDateField(int fieldIndex)
      {
         string shortPattern = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
         string separator = DateTimeFormatInfo.CurrentInfo.DateSeparator;
         string[] fields = shortPattern.Split (separator.ToCharArray());
         
         if (fieldIndex < fields.Length)
         {
            return fields[fieldIndex];
         }
         
         return string.Empty;
      }

      private string GetTimeField(int fieldIndex)
      {
         string longPattern = DateTimeFormatInfo.CurrentInfo.LongTimePattern;
         string separator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
         string[] fields = longPattern.Split (separator.ToCharArray());
         
         // The designator slot is fixed: index 3 always, and index 2 in ShortTime, give "tt"
         // whatever the pattern holds. So in ShortTime the pattern's third field, usually the
         // seconds, is never consulted.
         if (fieldIndex == 3 || (owner.DisplayFormat == DateDisplayStyle.ShortTime && fieldIndex == 2))
         {
            return new string ("tt".ToCharArray());
         }
         else if (fieldIndex < fields.Length)
         {
            return fields[fieldIndex];
         }
         
         return string.Empty;
      }

      /// <summary>
      /// Reads the caret's pixel position and asks the control which character lies under it. The
      /// result is -1 when either query fails, and otherwise a field number from 0 to 3.
      /// </summary>
      private int GetLongDateFieldIndex()
      {
         NativeDrawParams si = new NativeDrawParams();
         int success = GdiNative.GetCaretPos (ref si);
         if (success == 0)
         {
            return -1;
         }

         int off = GdiNative.SendMessage (Handle, EM_CHARFROMPOS, 0,
                                   GdiNative.MakeLParam(si.X, si.Y));
         if (off == -1)
         {
            return -1;
         }

         string separator = " ";
         string text = this.Text;
         // The long date text is split on single spaces into four fields, or three when it has no
         // third separator. Offsets up to and including a separator belong to the field on its left.
         int i1 = text.IndexOf (separator);
         // Example: in "Aaa Bb C Dd" the spaces are at 3, 6 and 8. Offsets 0 to 3 are field 0, 4
         // to 6 field 1, 7 field 2, and 8 onward field 3, so the third space counts with the field
         // after it. With no space at all, every offset falls in field 2.
         int i2 = text.IndexOf (separator, i1 + 1);
         int i3 = text.IndexOf (separator, i2 + 1);
         if (i3 == -1) i3 = text.Length + 1;

         if (off >= 0 && off <= i1)
         {
            return 0;
         }
         else if (off > i1 && off <= i2)
         {
            return 1;
         }
         else if (off > i2 && off < i3)
         {
            return 2;
         }
         else if (off >= i3)
         {
            return 3;
         }

         return off;
      }

      /// <summary>
      /// Same caret lookup as the long date, with the culture's date separator and three fields.
      /// Example with "/": in "ab/cd/ef", offsets 0 to 2 are field 0, 3 and 4 field 1, and 5 onward
      /// field 2, so the second separator counts with the last field.
      /// </summary>
      private int GetShortDateFieldIndex()
      {
         NativeDrawParams si = new NativeDrawParams();
         int success = GdiNative.GetCaretPos (ref si);
         if (success == 0)
         {
            return -1;
         }

         int off = GdiNative.SendMessage (Handle, EM_CHARFROMPOS, 0,
                                   GdiNative.MakeLParam(si.X, si.Y));
         if (off == -1)
         {
            return -1;
         }

         string separator = DateTimeFormatInfo.CurrentInfo.DateSeparator;
         string text = this.Text;
         int i1 = text.IndexOf (separator);
         int i2 = text.IndexOf (separator, i1 + 1);

         if (off >= 0 && off <= i1)
         {
            return 0;
         }
         else if (off > i1 && off < i2)
         {
            return 1;
         }
         else if (off >= i2)
         {
            return 2;
         }

         return off;
      }

      /// <summary>
      /// Same caret lookup for times, splitting at the time separator and at the AM or PM
      /// designator. Example for LongTime with ":" and "PM": in "1:23:45 PM", offsets 0 and 1 are
      /// the hour, 2 to 4 the minute, 5 to 7 the second, and 8 onward the designator.
      /// </summary>
      private int GetTimeFieldIndex()
      {
         NativeDrawParams si = new NativeDrawParams();
         int success = GdiNative.GetCaretPos (ref si);
         if (success == 0)
         {
            return -1;
         }

         int off = GdiNative.SendMessage (Handle, EM_CHARFROMPOS, 0,
                                   GdiNative.MakeLParam(si.X, si.Y));
         if (off == -1)
         {
            return -1;
         }

         string separator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
         string designator0 = DateTimeFormatInfo.CurrentInfo.AMDesignator;
         string designator1 = DateTimeFormatInfo.CurrentInfo.PMDesignator;
         string text = this.Text;
         int i1 = text.IndexOf (separator);
         int i2 = -1;
         int i3 = -1;
         if (owner.DisplayFormat == DateDisplayStyle.LongTime)
         {
            i2 = text.IndexOf (separator, i1 + 1);
            // If the AM designator is not found, the search tries the PM designator instead. An
            // empty designator would match at once, so it is not looked for.
            i3 = designator0.Length == 0 ? -1 : text.IndexOf (designator0, i2 + 1);
            if (i3 == -1 && designator1.Length != 0)
            {
               i3 = text.IndexOf (designator1, i2);
            }
            // A 24-hour time has no designator: the seconds run to the end of the text.
            if (i3 == -1) i3 = text.Length + 1;

            if (off >= 0 && off <= i1)
            {
               return 0;
            }
            else if (off > i1 && off <= i2)
            {
               return 1;
            }
            else if (off > i2 && off < i3)
            {
               return 2;
            }
            else if (off >= i3)
            {
               return 3;
            }
         }
         else
         {
            // Short time has one separator: offsets up to it are the hour, then the minute runs up
            // to the designator, and the designator (or the text end, when none is found) starts
            // field 2.
            i3 = designator0.Length == 0 ? -1 : text.IndexOf (designator0, i1 + 1);
            if (i3 == -1 && designator1.Length != 0)
            {
               i3 = text.IndexOf (designator1, i1 + 1);
            }
            if (i3 == -1) i3 = text.Length + 1;

            if (off >= 0 && off <= i1)
            {
               return 0;
            }
            else if (off > i1 && off < i3)
            {
               return 1;
            }
            else if (off >= i3)
            {
               return 2;
            }
         }

         return -1;
      }

      #endregion

      /// <summary>
      /// Acts only in the long date format; OnClick makes the same check before calling.
      /// </summary>
      private void focusMonth()
      {
         if (owner.DisplayFormat == DateDisplayStyle.LongDate)
         {
            this.SkipDayOfWeek();
         }
      }

      /// <summary>
      /// When the caret sits on the weekday, moves it to the start of the following field: with the
      /// weekday at pattern index 0, 1 or 2, just past the first, second or third space; with it at
      /// 3, back to the start of the text. Any other field leaves the caret where it is.
      /// </summary>
      private void SkipDayOfWeek()
      {
         LongDatePart part = this.GetLongDatePart();
         if (part == LongDatePart.None)
         {
            return;
         }
         
         string separator = " ";
         if (part == LongDatePart.DayOfWeek)
         {
            int partIndex = this.DayOfWeekIndex();
            if (partIndex == 0)
            {
               int field_pos = this.FirstSeparator (separator);
               this.SetCaret (field_pos + 1);
            }
            
            if (partIndex == 1)
            {
               int field_pos = this.SecondSeparator (separator);
               this.SetCaret (field_pos + 1);
            }
            
            if (partIndex == 2)
            {
               int field_pos = this.ThirdSeparator (separator);
               this.SetCaret (field_pos + 1);
            }
            
            if (partIndex == 3)
            {
               this.SetCaret (0);
            }
         }
      }

      /// <summary>
      /// Puts the caret at the start of the field that holds the given part: offset 0 for field 0,
      /// or just past the first, second or third space. This way the next Up or Down, which finds
      /// its field from the caret, acts on the same field. The weekday and None give -1 and leave
      /// the caret alone.
      /// </summary>
      private void SelectField(LongDatePart part, bool up)
      {
         int partIndex = -1;
         if (part == LongDatePart.Month)
         {
            partIndex = this.LongMonthIndex();
         }
         else if (part == LongDatePart.Day)
         {
            partIndex = this.LongDayIndex();
         }
         else if (part == LongDatePart.Year)
         {
            partIndex = this.LongYearIndex();
         }
         
         string separator = " ";
         if (partIndex == -1)
         {
            return;
         }

         int inc = 1;
         if (partIndex == 0)
         {
            this.SetCaret (0);
         }
         else if (partIndex == 1)
         {
            int field_pos = this.FirstSeparator (separator);
            this.SetCaret (field_pos + inc);
         }
         else if (partIndex == 2)
         {
            int field_pos = this.SecondSeparator (separator);
            this.SetCaret (field_pos + inc);
         }
         else if (partIndex == 3)
         {
            int field_pos = this.ThirdSeparator (separator);
            this.SetCaret (field_pos + inc);
         }
      }

      /// <summary>
      /// Short date counterpart: offset 0, or just past the first or second date separator.
      /// </summary>
      private void SelectField(ShortDatePart part, bool up)
      {
         int partIndex = -1;
         if (part == ShortDatePart.Month)
         {
            partIndex = this.ShortMonthIndex();
         }
         else if (part == ShortDatePart.Day)
         {
            partIndex = this.ShortDayIndex();
         }
         else if (part == ShortDatePart.Year)
         {
            partIndex = this.ShortYearIndex();
         }
         
         string separator = DateTimeFormatInfo.CurrentInfo.DateSeparator;
         if (partIndex == -1)
         {
            return;
         }

         int inc = 1;
         if (partIndex == 0)
         {
            this.SetCaret (0);
         }
         else if (partIndex == 1)
         {
            int field_pos = this.FirstSeparator (separator);
            this.SetCaret (field_pos + inc);
         }
         else if (partIndex == 2)
         {
            int field_pos = this.SecondSeparator (separator);
            this.SetCaret (field_pos + inc);
         }
      }

      /// <summary>
      /// Time counterpart: hour at 0, minute just past the first separator, and in LongTime the
      /// second just past the second separator; the designator goes to where the AM or PM text
      /// starts.
      /// </summary>
      private void SelectField(TimePart part, bool up)
      {
         int partIndex = -1;
         if (part == TimePart.Hour)
         {
            partIndex = this.HourIndex();
         }
         else if (part == TimePart.Minute)
         {
            partIndex = this.MinuteIndex();
         }
         else if (part == TimePart.Second)
         {
            partIndex = this.SecondIndex();
         }
         else if (part == TimePart.Designator)
         {
            partIndex = this.DesignatorIndex();
         }
         
         string separator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
         if (partIndex == -1)
         {
            return;
         }

         int inc = 1;
         if (owner.DisplayFormat == DateDisplayStyle.LongTime)
         {
            if (partIndex == 0)
            {
               this.SetCaret (0);
            }
            else if (partIndex == 1)
            {
               int field_pos = this.FirstSeparator (separator);
               this.SetCaret (field_pos + inc);
            }
            else if (partIndex == 2)
            {
               int field_pos = this.SecondSeparator (separator);
               this.SetCaret (field_pos + inc);
            }
            else if (partIndex == 3)
            {
               this.SetCaret (this.DesignatorPosition());
            }
         }
         else
         {
            if (partIndex == 0)
            {
               this.SetCaret (0);
            }
            else if (partIndex == 1)
            {
               int field_pos = this.FirstSeparator (separator);
               this.SetCaret (field_pos + inc);
            }
            else if (partIndex == 2)
            {
               this.SetCaret (this.DesignatorPosition());
            }
         }
      }

      /// <summary>
      /// Index of the first separator, or -1. Callers add 1, so a text with no separator sends the
      /// caret to offset 0.
      /// </summary>
      private int FirstSeparator(string separator)
      {
         string text = this.Text;
         int os = text.IndexOf (separator);
         return os;
      }

      /// <summary>
      /// If the first separator is missing, os + 1 is 0 and the search runs from the start again,
      /// also giving -1.
      /// </summary>
      private int SecondSeparator(string separator)
      {
         string text = this.Text;
         int os = text.IndexOf (separator);
         int ms = text.IndexOf (separator, os + 1);
         return ms;
      }
      
      /// <summary>
      /// Returns -1 when the text has fewer than three separators; a caller adding 1 then gets
      /// offset 0.
      /// </summary>
      private int ThirdSeparator(string separator)
      {
         string text = this.Text;
         int os = text.IndexOf (separator);
         int ms = text.IndexOf (separator, os + 1);
         int ys = text.IndexOf (separator, ms + 1);
         
         return ys;
      }
      
      /// <summary>
      /// Pattern index of the first long date field that contains "dddd", or -1 when the pattern
      /// shows no full weekday name. MoveLongDateField, SkipDayOfWeek and LongDayIndex depend on
      /// it.
      /// </summary>
      private int DayOfWeekIndex()
      {
         string longPattern = DateTimeFormatInfo.CurrentInfo.LongDatePattern;
         string separator = " ";
         string[] fields = longPattern.Split (separator.ToCharArray());
         
         for (int i = 0; i < fields.Length; i++)
         {
            if (fields[i].IndexOf ("dddd") != -1)
            {
               return i;
            }
         }
         
         return - 1;
      }

      /// <summary>
      /// Only "MMMM" counts, so a long pattern with an abbreviated or numeric month gives -1, as
      /// GetLongDatePart also gives None for such a field.
      /// </summary>
      private int LongMonthIndex()
      {
         string lp = DateTimeFormatInfo.CurrentInfo.LongDatePattern;
         string separator = " ";
         string[] fields = lp.Split (separator.ToCharArray());
         
         for (int i = 0; i < fields.Length; i++)
         {
            if (fields[i].IndexOf ("MMMM") != -1)
            {
               return i;
            }
         }
         
         return - 1;
      }
      
      /// <summary>
      /// First short date field holding an "M"; the first token that matches decides.
      /// </summary>
      private int ShortMonthIndex()
      {
         string sp = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
         string separator = DateTimeFormatInfo.CurrentInfo.DateSeparator;
         string[] fields = sp.Split (separator.ToCharArray());
         
         for (int i = 0; i < fields.Length; i++)
         {
            if (fields[i].IndexOf("M") != -1 || fields[i].IndexOf("MM") != -1)
            {
               return i;
            }
         }
         
         return - 1;
      }

      /// <summary>
      /// First long time field holding an "h" or "H"; usually 0.
      /// </summary>
      private int HourIndex()
      {
         string lp = DateTimeFormatInfo.CurrentInfo.LongTimePattern;
         string separator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
         string[] fields = lp.Split (separator.ToCharArray());
         
         for (int i = 0; i < fields.Length; i++)
         {
            if(fields[i].IndexOf("h") != -1 || fields[i].IndexOf("h") != -1 ||  fields[i].IndexOf("HH") != -1 || fields[i].IndexOf("H") != -1)
            {
               return i;
            }
         }
         
         return - 1;
      }

      /// <summary>
      /// The weekday field also contains "d", so it is skipped. With "dddd, MMMM d, yyyy", field 0
      /// is passed over and the result is 2.
      /// </summary>
      private int LongDayIndex()
      {
         string lp = DateTimeFormatInfo.CurrentInfo.LongDatePattern;
         string separator = " ";
         string[] fields = lp.Split (separator.ToCharArray());
         int dayOfWeekIndex = this.DayOfWeekIndex();
         
         for (int i = 0; i < fields.Length; i++)
         {
            if (fields[i].IndexOf("dd") != -1 || fields[i].IndexOf("d") != -1)
            {
               if (i != dayOfWeekIndex)
               {
                  return i;
               }
            }
         }
         
         return - 1;
      }

      /// <summary>
      /// The short date pattern has no weekday, so the first field with a "d" is the day.
      /// </summary>
      private int ShortDayIndex()
      {
         string sp = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
         string separator = DateTimeFormatInfo.CurrentInfo.DateSeparator;
         string[] fields = sp.Split (separator.ToCharArray());
         
         for (int i = 0; i < fields.Length; i++)
         {
            if (fields[i].IndexOf("dd") != -1 || fields[i].IndexOf("d") != -1)
            {
               return i;
            }
         }
         
         return - 1;
      }

      /// <summary>
      /// First long time field containing "mm"; a lone "m" does not match.
      /// </summary>
      private int MinuteIndex()
      {
         string lp = DateTimeFormatInfo.CurrentInfo.LongTimePattern;
         string separator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
         string[] fields = lp.Split (separator.ToCharArray());

         for (int i = 0; i < fields.Length; i++)
         {
            if(fields[i].IndexOf("mm") != -1)
            {
               return i;
            }
         }
         
         return - 1;
      }

      /// <summary>
      /// First long date field with "yy", which also covers "yyyy".
      /// </summary>
      private int LongYearIndex()
      {
         string lp = DateTimeFormatInfo.CurrentInfo.LongDatePattern;
         string separator = " ";
         string[] fields = lp.Split (separator.ToCharArray());
         for (int i = 0; i < fields.Length; i++)
         {
            if (fields[i].IndexOf ("yyyy") != -1 || fields[i].IndexOf ("yy") != -1)
            {
               return i;
            }
         }
         
         return - 1;
      }

      /// <summary>
      /// First short date field with "yy", which also covers "yyyy".
      /// </summary>
      private int ShortYearIndex()
      {
         string sp = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
         string separator = DateTimeFormatInfo.CurrentInfo.DateSeparator;
         string[] fields = sp.Split (separator.ToCharArray());
         for (int i = 0; i < fields.Length; i++)
         {
            if (fields[i].IndexOf ("yyyy") != -1 || fields[i].IndexOf ("yy") != -1)
            {
               return i;
            }
         }
         
         return - 1;
      }

      /// <summary>
      /// First long time field containing "ss"; with "h:mm:ss tt" that is field 2, "ss tt".
      /// </summary>
      private int SecondIndex()
      {
         string lp = DateTimeFormatInfo.CurrentInfo.LongTimePattern;
         string separator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
         string[] fields = lp.Split (separator.ToCharArray());
         for (int i = 0; i < fields.Length; i++)
         {
            if(fields[i].IndexOf("ss") != -1)
            {
               return i;
            }
         }
         
         return - 1;
      }

      /// <summary>
      /// Matches the fixed designator slot in GetTimeField: 3 after hour, minute and second in
      /// LongTime, and 2 after hour and minute otherwise.
      /// </summary>
      private int DesignatorIndex()
      {
         if (owner.DisplayFormat == DateDisplayStyle.LongTime)
         {
            return 3;
         }
         else
         {
            return 2;
         }
      }

      private int DesignatorPosition()
      {
         string separator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
         string designator0 = DateTimeFormatInfo.CurrentInfo.AMDesignator;
         string designator1 = DateTimeFormatInfo.CurrentInfo.PMDesignator;
         string text = this.Text;
         // Finds the character index where the AM or PM designator starts. The result is -1 if the
         // text contains neither designator; an empty designator is not looked for.
         int i1 = text.IndexOf (separator);
         int i2 = -1;
         int i3 = -1;
         // Example: "1:23:45 PM" in LongTime gives 8, searching after the second colon; "1:23 PM"
         // in the short format gives 5, searching after the first.
         if (owner.DisplayFormat == DateDisplayStyle.LongTime)
         {
            i2 = text.IndexOf (separator, i1 + 1);
            i3 = designator0.Length == 0 ? -1 : text.IndexOf (designator0, i2 + 1);
            if (i3 == -1 && designator1.Length != 0)
            {
               i3 = text.IndexOf (designator1, i2);
            }
         }
         else
         {
            i3 = designator0.Length == 0 ? -1 : text.IndexOf (designator0, i1 + 1);
            if (i3 == -1 && designator1.Length != 0)
            {
               i3 = text.IndexOf (designator1, i1);
            }
         }

         return i3;
      }

      /// <summary>
      /// Moves the native caret to a character index. The field lookups read the caret back with
      /// GetCaretPos, so this is where the current field is effectively stored.
      /// </summary>
      private void SetCaret(int index)
      {
         // The reply to EM_POSFROMCHAR holds the character's x and y, unpacked into start and end
         // and passed to SetCaretPos.
         int ln = GdiNative.SendMessage (Handle, EM_POSFROMCHAR, index, 0);
         int start = GdiNative.LowWord (ln);
         int end = GdiNative.HighWord (ln);
         GdiNative.SetCaretPos (start, end);
         // The first EM_SETSEL collapses any selection onto the index. The second, with a start of
         // -1, removes the selection, so no field text stays highlighted.
         GdiNative.SendMessage (Handle, EM_SETSEL, index, index);
         GdiNative.SendMessage (Handle, EM_SETSEL, -1, 0);
      }

      /// <summary>
      /// Up steps the field under the caret forward and Down steps it back. The time of day, down
      /// to the millisecond, is kept, the result is clamped to the owner's range, and the caret
      /// returns to the stepped field. The weekday and unrecognised fields cause no change.
      /// </summary>
      private void ChangeLongDate(Keys key)
      {
         bool increment = key == Keys.Up;
         LongDatePart part = this.GetLongDatePart();
         if ((part == LongDatePart.None))
         {
            return;
         }
         
         DateTime current = owner.SelectedDate;
         if (part == LongDatePart.Month)
         {
            int month = 0;
            if (increment)
            {
               // The month wraps from 12 to 1 and from 1 to 12 without touching the year.
               month = current.Month + 1;
               if (month > 12)
               {
                  month = 1;
               }
            }
            else
            {
               month = current.Month - 1;
               if (month < 1)
               {
                  month = 12;
               }
            }

            int day = current.Day;
            // The day is cut to the new month's length. Example: day 31 stepped into a 30-day
            // month becomes 30, and day 30 stepped into month 2 of a common year becomes 28.
            int maxDaysInMonth = DateTime.DaysInMonth (current.Year, month);
            if (day > maxDaysInMonth)
            {
               day = maxDaysInMonth;
            }
            DateTime dt2 = ClampDate (new DateTime (current.Year, month, day, current.Hour, current.Minute, current.Second, current.Millisecond));
            owner.SelectedDate = dt2;
         }
         else if (part == LongDatePart.Day)
         {
            // The day wraps inside its month: the last day goes up to 1, and day 1 goes down to
            // the last day. The month and the year never change.
            int maxDaysInMonth = DateTime.DaysInMonth (current.Year, current.Month);
            int day = 0;

            if (increment)
            {
               day = current.Day + 1;
               if (day > maxDaysInMonth)
               {
                  day = 1;
               }
            }
            else
            {
               day = current.Day - 1;
               if (day < 1)
               {
                  day = maxDaysInMonth;
               }
            }

            DateTime dt2 = ClampDate (new DateTime (current.Year, current.Month, day, current.Hour, current.Minute, current.Second, current.Millisecond));
            owner.SelectedDate = dt2;
         }
         else if (part == LongDatePart.Year)
         {
            int year = 0;

            if (increment)
            {
               year = current.Year + 1;
            }
            else
            {
               year = current.Year - 1;
            }

            int day = current.Day;
            // The month stays the same, and the day is cut to that month's length in the new year.
            // Example: day 29 of month 2 in a leap year becomes day 28 in the year after.
            int maxDaysInMonth = DateTime.DaysInMonth (year, current.Month);
            if (day > maxDaysInMonth)
            {
               day = maxDaysInMonth;
            }

            DateTime dt2 = ClampDate (new DateTime (year, current.Month, day, current.Hour, current.Minute, current.Second, current.Millisecond));
            owner.SelectedDate = dt2;
         }

         // Runs after the owner's date is set, so the caret is put back on the field just stepped.
         SelectField (part, increment);
      }

      /// <summary>
      /// Same stepping rules as the long date: the month and the day wrap within their cycle, the
      /// day is cut to the month's length, the time of day is kept, and the result is clamped. The
      /// only difference is that parts come from the short date pattern.
      /// </summary>
      private void ChangeShortDate(Keys key)
      {
         bool increment = key == Keys.Up;
         ShortDatePart part = this.GetShortDatePart();
         if ((part == ShortDatePart.None))
         {
            return;
         }
         
         DateTime current = owner.SelectedDate;
         if (part == ShortDatePart.Month)
         {
            int month = 0;
            if (increment)
            {
               month = current.Month + 1;
               if (month > 12)
               {
                  month = 1;
               }
            }
            else
            {
               month = current.Month - 1;
               if (month < 1)
               {
                  month = 12;
               }
            }

            int day = current.Day;
            int maxDaysInMonth = DateTime.DaysInMonth (current.Year, month);
            if (day > maxDaysInMonth)
            {
               day = maxDaysInMonth;
            }
            DateTime dt2 = ClampDate (new DateTime (current.Year, month, day, current.Hour, current.Minute, current.Second, current.Millisecond));
            owner.SelectedDate = dt2;
         }
         else if (part == ShortDatePart.Day)
         {
            int maxDaysInMonth = DateTime.DaysInMonth (current.Year, current.Month);
            int day = 0;

            if (increment)
            {
               day = current.Day + 1;
               if (day > maxDaysInMonth)
               {
                  day = 1;
               }
            }
            else
            {
               day = current.Day - 1;
               if (day < 1)
               {
                  day = maxDaysInMonth;
               }
            }

            DateTime dt2 = ClampDate (new DateTime (current.Year, current.Month, day, current.Hour, current.Minute, current.Second, current.Millisecond));
            owner.SelectedDate = dt2;
         }
         else if (part == ShortDatePart.Year)
         {
            int year = 0;

            if (increment)
            {
               year = current.Year + 1;
            }
            else
            {
               year = current.Year - 1;
            }

            int day = current.Day;
            int maxDaysInMonth = DateTime.DaysInMonth (year, current.Month);
            if (day > maxDaysInMonth)
            {
               day = maxDaysInMonth;
            }

            DateTime dt2 = ClampDate (new DateTime (year, current.Month, day, current.Hour, current.Minute, current.Second, current.Millisecond));
            owner.SelectedDate = dt2;
         }

         SelectField (part, increment);
      }

      /// <summary>
      /// Up and Down step the hour, minute or second under the caret, or flip AM and PM on the
      /// designator. Each step wraps within its own range, does not carry into the next field, and
      /// is then clamped to the owner's range.
      /// </summary>
      private void ChangeTime(Keys key)
      {
         bool increment = key == Keys.Up;
         TimePart part = this.GetTimePart();
         if ((part == TimePart.None))
         {
            return;
         }
         
         DateTime current = owner.SelectedDate;
         if (part == TimePart.Hour)
         {
            DateTime dt2 = current;
            int timeInc = 0;
            // The hour cycles within its own half of the day. Example: hour 23 going up gives
            // hours 11, which wraps to 0, plus 12, so 12. Hour 12 going down gives 0, which wraps
            // to 11, plus 12, so 23. Hour 0 going down gives 11.
            int hours = dt2.Hour % 12;
            if (dt2.Hour >= 12)
            {
               timeInc = 12;
            }
            
            if ((hours == 11) && increment != false)
            {
               hours = 0;
            }
            else if ((hours == 0) && ! increment)
            {
               hours = 11;
            }
            else if (increment)
            {
               hours++;
            }
            else
            {
               hours--;
            }
            hours += timeInc;
            
            // This constructor has no millisecond argument, so milliseconds become 0 on every time
            // step.
            dt2 = ClampDate (new DateTime (current.Year, current.Month, current.Day, hours, current.Minute, current.Second));
            owner.SelectedDate = dt2;
         }
         else if (part == TimePart.Minute)
         {
            DateTime dt2 = current;
            int minutes = dt2.Minute;
            // The minute wraps from 59 to 0 and from 0 to 59 without changing the hour; the second
            // branch below wraps the same way without changing the minute.
            if ((minutes == 59) && increment != false)
            {
               minutes = 0;
            }
            else if ((minutes == 0) && ! increment)
            {
               minutes = 59;
            }
            else if (increment)
            {
               minutes++;
            }
            else
            {
               minutes--;
            }
            
            dt2 = ClampDate (new DateTime (current.Year, current.Month, current.Day, current.Hour, minutes, current.Second));
            owner.SelectedDate = dt2;
         }
         else if (part == TimePart.Second)
         {
            DateTime dt2 = current;
            int seconds = dt2.Second;
            if ((seconds == 59) && increment != false)
            {
               seconds = 0;
            }
            else if ((seconds == 0) && ! increment)
            {
               seconds = 59;
            }
            else if (increment)
            {
               seconds++;
            }
            else
            {
               seconds--;
            }
            
            dt2 = ClampDate (new DateTime (current.Year, current.Month, current.Day, current.Hour, current.Minute, seconds));
            owner.SelectedDate = dt2;
         }
         else if (part == TimePart.Designator)
         {
            // The designator moves the time by 12 hours within the same day: hour 9 becomes 21 and
            // hour 15 becomes 3.
            int hour = current.Hour;
            int sum = 12;
            if (hour >= 12)
            {
               sum*=-1;
            }
            DateTime dt2 = ClampDate (new DateTime (current.Year, current.Month, current.Day, current.Hour + sum, current.Minute, current.Second));
            owner.SelectedDate = dt2;
         }

         SelectField (part, increment);
      }

      /// <summary>
      /// A date before MinDate becomes MinDate, a date after MaxDate becomes MaxDate, and any other
      /// date is returned unchanged; the MinDate test is made first.
      /// </summary>
      private DateTime ClampDate(DateTime date)
      {
         if (date < owner.MinDate)
         {
            date = owner.MinDate;
         }
         else if (date > owner.MaxDate)
         {
            date = owner.MaxDate;
         }

         return date;
      }

      #endregion
   }                                  
}
