/*
 * A spin control that shows the time of day of one DateTime, formatted with the current culture's
 * long time pattern and padded so that, for text like "09:05:07 AM", each part starts at a fixed
 * character offset. The caret's position in the inner edit window is mapped to a character index
 * through edit-control messages, and that index decides which part the arrow keys, Tab and the
 * base class's OnTextEntered and OnValueChanged callbacks act on. ChangePart computes the new
 * value, wrapping within that part, and SetTime rewrites the text, puts the caret back on the part
 * and raises TimeChanged. Typed characters, clipboard shortcuts and Delete are swallowed, so the
 * text changes only along these paths. The value GetNullTime returns is shown as empty text.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace App.Controls
{
	[DefaultEvent("ValueChange"), DefaultProperty("Time"), ToolboxItem(true)]
	public class TimePicker : FlatDomainUpDown
	{
	  /// <summary>
	  /// Character offsets in padded text such as "09:05:07 AM": separators sit at 2 and 5 and the
	  /// designator starts at 9. The minute and second parts begin one character after their
	  /// separator.
	  /// </summary>
	  private const int FirstSeparatorIndex = 2;
	  private const int SecondSeparatorIndex = 5;
	  private const int DesignatorIndex = 9;
	  /// <summary>
	  /// Edit-control messages to select a range, to get a character's client position, and to get
	  /// the character at a position.
	  /// </summary>
	  private const int EM_SETSEL = 177;
	  private const int EM_POSFROMCHAR = 214;
	  private const int EM_CHARFROMPOS = 215;
	  private TimeChangedHandler timeChanged;
	  private TimeControlPropertyHandler propertyChanged;
	  /// <summary>
	  /// Starts at DateTime.Now; it equals GetNullTime() when the control should show nothing.
	  /// </summary>
	  private DateTime currentTime;
	  private bool readOnly = false;
	  /// <summary>
	  /// Never assigned, so it holds default(DateTime), which is DateTime.MinValue. That value is
	  /// treated as the empty state.
	  /// </summary>
	  private static DateTime nullTime;
	  /// <summary>
	  /// True until the text is first filled in. The paint, Visible and visibility callbacks each
	  /// clear it, so only the first of them to run formats the time.
	  /// </summary>
	  private bool firstShow = true;
	  [MethodImpl(MethodImplOptions.Synchronized)]
	  public void AddTimeChanged
	  (
	    TimeChangedHandler value
	  )
	  {
	    timeChanged += value;
	    return;
	  }

	  [MethodImpl(MethodImplOptions.Synchronized)]
	  public void RemoveTimeChanged
	  (
	    TimeChangedHandler value
	  )
	  {
	    timeChanged -= value;
	    return;
	  }

	  [MethodImpl(MethodImplOptions.Synchronized)]
	  public void AddPropertyChanged
	  (
	    TimeControlPropertyHandler value
	  )
	  {
	    propertyChanged += value;
	    return;
	  }

	  [MethodImpl(MethodImplOptions.Synchronized)]
	  public void RemovePropertyChanged
	  (
	    TimeControlPropertyHandler value
	  )
	  {
	    propertyChanged -= value;
	    return;
	  }

		public TimePicker ()
		{
			// UserPaint with AllPaintingInWmPaint and DoubleBuffer makes the control draw itself
			// through an off-screen buffer.
			SetStyle(ControlStyles.UserPaint |
					ControlStyles.AllPaintingInWmPaint |
					ControlStyles.DoubleBuffer, true);

			currentTime = DateTime.Now;
			this.ContextMenu = new ContextMenu();
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

			// In design mode the text is filled in on the first paint.
			if (DesignMode && firstShow)
			{
				firstShow = false;
				Text = Text = FormatTime(currentTime);
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if (this.Visible && firstShow)
			{
				firstShow = false;
				Text = FormatTime(currentTime);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// HandleKeyDown runs first, so e.Handled is already set when the base method and the
			// KeyDown subscribers see the event.
			HandleKeyDown(e);

			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);

			// Set after subscribers have seen the character, so typed characters never reach the
			// text.
			e.Handled = true;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			bool retVal = true;

			// Shift and the bare arrow keys are claimed as input keys so they arrive in OnKeyDown
			// instead of being used for focus navigation. Other keys, including arrows with
			// modifiers, follow the base rule.
			switch (keyData)
			{
				case Keys.ShiftKey: break;
				case Keys.Left: break;
				case Keys.Up: break;
				case Keys.Right: break;
				case Keys.Down: break;
				default:
					retVal = base.IsInputKey(keyData);
					break;
			}

			return retVal;
		}

		protected override bool ProcessTabKey(bool forward)
		{
			// Returning false hands Tab back to normal focus movement, so in read-only mode Tab
			// leaves the control.
			if (readOnly)
			{return false;}

			bool shiftDown = (Control.ModifierKeys & Keys.Shift) != 0;
			TimePart part = GetCurrentPart();
			int newIndex = -1;

			// Tab steps forward from hour to minute to second to designator, and Shift+Tab steps
			// back; for example, Minute with Shift moves the caret to 0. Hour with Shift and AmPm
			// without Shift leave newIndex at -1, so there Tab moves focus out of the control.
			if (part == TimePart.Hour && shiftDown == false)
			{newIndex = FirstSeparatorIndex + 1;}

			else if (part == TimePart.Minute && shiftDown != false)
			{newIndex = 0;}

			else if (part == TimePart.Minute)
			{newIndex = SecondSeparatorIndex + 1;}

			else if (part == TimePart.Second && shiftDown != false)
			{newIndex = FirstSeparatorIndex + 1;}

			else if (part == TimePart.Second)
			{newIndex = DesignatorIndex;}

			else if (part == TimePart.AmPm)
			{
				if (shiftDown)
				{newIndex = SecondSeparatorIndex + 1;}
			}

			if (newIndex != -1)
			{
				MoveCaret(newIndex);
				return true;
			}
			else
			{return false;}
		}

		/// <summary>
		/// Ctrl+X, Ctrl+C and Ctrl+V are consumed so the clipboard cannot change the text. Every
		/// other key is left to default processing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool control = (Control.ModifierKeys & Keys.Control) != 0;
			// Only the Control flag is stripped, so Ctrl+Shift+C keeps Shift in key, does not
			// match Keys.C, and goes on to the base handling.
			Keys key = keyData & ~Keys.Control;

			if (control)
			{
				if (key == Keys.X || key == Keys.C ||
					key == Keys.V)
				{return true;}
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnTextEntered()
		{
			base.OnTextEntered();

			// Nothing changes while the value is empty or the control is read-only. Otherwise this
			// callback steps the part under the caret up by one, and OnValueChanged steps it down
			// by one.
			if (currentTime == GetNullTime() || readOnly)
			{return;}

			TimePart part = GetCurrentPart();
			this.ChangePart(part, true);
		}

		protected override void OnValueChanged()
		{
			base.OnValueChanged();

			if (currentTime == GetNullTime() || readOnly)
			{return;}

			TimePart part = GetCurrentPart();
			this.ChangePart(part, false);
		}

	  protected override void OnVisibilityChanged
	  (
	    bool visible
	  )
	  {
	    base.OnVisibilityChanged(visible);

	    if (visible && firstShow)
	    {
	      firstShow = false;
	      // A third route to the first display, through the base class's visibility callback.
	      Text = FormatTime(currentTime);
	    }

	    return;
	  }

	  protected virtual void OnPropertyChanged
	  (
	    TimeControlProperty property
	  )
	  {
	    if(propertyChanged != null)
	    {propertyChanged(this, property);}
	    return;
	  }

	  protected virtual void OnTimeChanged
	  (
	    TimeChangedEventArgs tca
	  )
	  {
	    if(timeChanged != null)
	    {timeChanged(this, tca);}
	    return;
	  }

	  public bool GetReadOnly()
	  {
	    return readOnly;
	  }

	  public void SetReadOnly
	  (
	    bool value
	  )
	  {
	    if(readOnly != value)
	    {
	      readOnly = value;
	      this.OnPropertyChanged(TimeControlProperty.ReadOnly);
	    }
	    return ;
	  }

	  public static DateTime GetNullTime()
	  {
	    return nullTime;
	  }

	  public DomainUpDown.DomainUpDownItemCollection GetItems()
	  {
	    return Items;
	  }

	  public DateTime GetCurrentTime()
	  {
	    return currentTime;
	  }

	  public void SetCurrentTime
	  (
	    DateTime value
	  )
	  {
	    // An equal DateTime does nothing. Otherwise SetTime runs with TimePart.All, whose caret
	    // index stays 0, so MoveCaret is not called and the caret stays wherever setting Text left
	    // it.
	    if(currentTime != value)
	    {
	      DateTime oldTime = currentTime;
	      this.SetTime(value, oldTime, TimePart.All);
	    }
	    return ;
	  }

	  private void SetTime
	  (
	    DateTime newTime,
	    DateTime oldTime,
	    TimePart part
	  )
	  {
	    // The field is updated even for the null time. That case returns before TimeChanged is
	    // raised, so clearing the value is not reported to subscribers.
	    currentTime = newTime;

	    if (newTime == GetNullTime())
	    {
	      Text = string.Empty;
	      return;
	    }

	    Text = FormatTime(currentTime);

	    // Pumps pending window messages before the caret is placed by character index in the new
	    // text.
	    Application.DoEvents();

	    int index = 0;

	    if (part == TimePart.Minute)
	    {index = FirstSeparatorIndex + 1;}

	    else if (part == TimePart.Second)
	    {index = SecondSeparatorIndex + 1;}

	    else if (part == TimePart.AmPm)
	    {index = DesignatorIndex;}

	    if (index != 0)
	    {this.MoveCaret(index);}

	    // Carries the new value, the old value and the changed part, which is All when the call
	    // comes from SetCurrentTime.
	    TimeChangedEventArgs evt = new TimeChangedEventArgs(newTime, oldTime, part);

	    this.OnTimeChanged(evt);
	  }

	  private void MoveCaret
	  (
	    int index
	  )
	  {
	    // The inner edit window holds the text, caret and selection, and its handle receives the
	    // edit messages.
	    PopupVisibilityWindow hwnd = this.GetEditWindow();

	    // The result packs the character's client x coordinate in the low word and y in the high
	    // word.
	    int start = global::j.GdiNative.SendMessage(hwnd.Handle, EM_POSFROMCHAR, index, 0);

	    int x = global::j.GdiNative.LoWord(start);
	    int y = global::j.GdiNative.HiWord(start);

	    global::j.GdiNative.SetCaretPos(x, y);
	    // The first EM_SETSEL places an empty selection at index; the second, with a start of -1,
	    // removes any selection.
	    global::j.GdiNative.SendMessage(hwnd.Handle, EM_SETSEL, index, index);
	    global::j.GdiNative.SendMessage(hwnd.Handle, EM_SETSEL, -1, 0);

	    return;
	  }

	  private void HandleKeyDown
	  (
	    KeyEventArgs e
	  )
	  {
	    // With no value shown, the key passes on unhandled.
	    if (currentTime == GetNullTime())
	    {return;}

	    if (e.KeyCode == Keys.Delete)
	    {
	      e.Handled = true;
	      return ;
	    }

	    bool valid =
	      e.KeyCode == Keys.Left ||
	      e.KeyCode == Keys.Right ||
	      e.KeyCode == Keys.Up ||
	      e.KeyCode == Keys.Down;

	    // Every key other than the four arrows is swallowed; together with OnKeyPress this keeps
	    // the text from being edited directly.
	    if (valid == false)
	    {
	      e.Handled = true;
	      return ;
	    }

	    // In read-only mode Left and Right jump a whole part at a time, and Up and Down are
	    // swallowed. ProcessTabKey refuses Tab in this mode.
	    if (readOnly)
	    {
	      if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
	      {
	        this.MoveToAdjacentPart(e.KeyCode);
	        e.Handled = true;
	        return ;
	      }

	      e.Handled = true;
	      return ;
	    }

	    PopupVisibilityWindow hWndEdit = this.GetEditWindow();

	    global::I.NativeDrawParams pos = new global::I.NativeDrawParams();
	    // GetCaretPos returns 0 on failure, and the key then goes on unhandled.
	    int result = global::j.GdiNative.GetCaretPos(ref pos);

	    if (result == 0)
	    {return;}

	    string timeSeparator =
	      DateTimeFormatInfo.CurrentInfo.TimeSeparator;

	    string amDesignator =
	      DateTimeFormatInfo.CurrentInfo.AMDesignator;

	    string pmDesignator =
	      DateTimeFormatInfo.CurrentInfo.PMDesignator;

	    // MakeLParam packs the caret point. The character index comes back in the low word of the
	    // result, which is why only LoWord is kept below.
	    int start = global::j.GdiNative.SendMessage(hWndEdit.Handle, EM_CHARFROMPOS, 0, global::j.GdiNative.MakeLParam(pos.X, pos.Y));

	    if (start == -1)
	    {return;}

	    start = global::j.GdiNative.LoWord(start);

	    string text = this.Text;

	    // Right is blocked when the caret stands before a separator, or before the space that
	    // precedes the designator, so the caret never lands inside a separator. For example, in
	    // "09:05:07 AM" Right at index 2 is swallowed.
	    if (start < text.Length && e.KeyCode == Keys.Right)
	    {
	      string current = text.Substring(start, 1);

	      if (current == timeSeparator)
	      {
	        e.Handled = true;
	        return;
	      }

	      else if (current == " " &&
	        start + 1 < text.Length)
	      {
	        string next = text.Substring(start + 1, 1);

	        if (next == amDesignator.Substring(0, 1) ||
	          next == pmDesignator.Substring(0, 1))
	        {
	          e.Handled = true;
	          return;
	        }
	      }
	    }
	    else if (start - 1 > 0 && e.KeyCode == Keys.Left)
	    {
	      string prev = text.Substring(start - 1, 1);

	      if (prev == timeSeparator)
	      {
	        e.Handled = true;
	        return;
	      }

	      else if (prev == " " && start < text.Length)
	      {
	        string current = text.Substring(start, 1);

	        if (current == amDesignator.Substring(0, 1) ||
	          current == pmDesignator.Substring(0, 1))
	        {
	          e.Handled = true;
	          return;
	        }
	      }
	    }

	    TimePart part = GetCurrentPart();

	    if (e.KeyCode == Keys.Up)
	    {
	      this.ChangePart(part, true);
	      return;
	    }

	    else if (e.KeyCode == Keys.Down)
	    {
	      this.ChangePart(part, false);
	      return;
	    }

	    return;
	  }

	  private TimePart GetCurrentPart()
	  {
	    global::I.NativeDrawParams pos = new global::I.NativeDrawParams();
	    int result = global::j.GdiNative.GetCaretPos(ref pos);

	    if (result == 0)
	    {return TimePart.None;}

	    PopupVisibilityWindow hWndEdit = this.GetEditWindow();

	    int start = global::j.GdiNative.SendMessage(hWndEdit.Handle, EM_CHARFROMPOS, 0, global::j.GdiNative.MakeLParam(pos.X, pos.Y));

	    if (start == -1)
	    {return TimePart.None;}

	    string timeSeparator =
	      DateTimeFormatInfo.CurrentInfo.TimeSeparator;

	    string amDesignator =
	      DateTimeFormatInfo.CurrentInfo.AMDesignator;

	    string pmDesignator =
	      DateTimeFormatInfo.CurrentInfo.PMDesignator;

	    string text = this.Text;

	    // For "09:05:07 AM", firstIndex is 2, secondIndex 5 and amIndex 9. Indexes 0 to 2 are
	    // Hour, 3 to 5 Minute, 6 to 8 Second, and 9 onward AmPm. If the AM text is absent, the PM
	    // designator is searched instead; with neither, everything after the second separator
	    // counts as Second.
	    int firstIndex = text.IndexOf(timeSeparator);
	    int secondIndex = text.IndexOf(timeSeparator, firstIndex + 1);
	    int amIndex = amDesignator.Length > 0 ? text.IndexOf(amDesignator, secondIndex + 1) : -1;

	    if (amIndex == -1 && pmDesignator.Length > 0)
	    {amIndex = text.IndexOf(pmDesignator, secondIndex);}

	    // Each range includes the separator that closes it, so a caret just before a separator
	    // belongs to the part ending there.
	    if (start >= 0 && start <= firstIndex)
	    {return TimePart.Hour;}

	    if (start > firstIndex && start <= secondIndex)
	    {return TimePart.Minute;}

	    if (start > secondIndex && (start < amIndex || amIndex == -1))
	    {return TimePart.Second;}

	    if (start >= amIndex)
	    {return TimePart.AmPm;}

	    return TimePart.None;
	  }

	  private void ChangePart
	  (
	    TimePart part,
	    bool increase
	  )
	  {
	    if (part == TimePart.Hour)
	    {
	      DateTime dt = currentTime;

	      int amoffset = 0;
	      // Wraps within the current half of the day: hour is taken modulo 12 and amoffset adds
	      // the 12 back. So 23:00 stepped up becomes 12:00 and 00:00 stepped down becomes 11:00,
	      // never crossing between AM and PM.
	      int hour = dt.Hour % 12;

	      if (dt.Hour >= 12)
	      {amoffset = 12;}

	      if (hour == 11 && increase != false)
	      {hour = 0;}

	      else if (hour == 0 && increase == false)
	      {hour = 11;}

	      else if (increase)
	      {hour = hour + 1;}

	      else
	      {hour = hour - 1;}

	      hour += amoffset;

	      // The six-argument constructor keeps the date and the other parts but gives zero
	      // milliseconds and an unspecified Kind, even when currentTime came from DateTime.Now.
	      dt = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, hour,
	        currentTime.Minute, currentTime.Second);

	      this.SetTime(dt, currentTime, TimePart.Hour);

	      return;
	    }

	    else if (part == TimePart.Minute)
	    {
	      DateTime dt = currentTime;
	      int minutes = dt.Minute;

	      // Minutes wrap from 59 to 0 and from 0 to 59 without carrying into the hour; seconds
	      // below wrap the same way without touching the minutes.
	      if (minutes == 59 && increase != false)
	      {minutes = 0;}

	      else if (minutes == 0 && increase == false)
	      {minutes = 59;}

	      else if (increase)
	      {minutes = minutes + 1;}

	      else
	      {minutes = minutes - 1;}

	      dt = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour,
	        minutes, currentTime.Second);

	      this.SetTime(dt, currentTime, TimePart.Minute);

	      return;
	    }

	    else if (part == TimePart.Second)
	    {
	      DateTime dt = currentTime;
	      int seconds = dt.Second;

	      if (seconds == 59 && increase != false)
	      {seconds = 0;}

	      else if (seconds == 0 && increase == false)
	      {seconds = 59;}

	      else if (increase)
	      {seconds = seconds + 1;}

	      else
	      {seconds = seconds - 1;}

	      dt = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour,
	        currentTime.Minute, seconds);

	      this.SetTime(dt, currentTime, TimePart.Second);

	      return;
	    }

	    else if (part == TimePart.AmPm)
	    {
	      int hour = currentTime.Hour;
	      // Adds or removes 12 hours on the same date: 14:30 becomes 02:30 and 09:00 becomes
	      // 21:00.
	      int offset = 12;

	      if (hour >= 12)
	      {offset = offset * -1;}

	      DateTime dt = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day,
	        currentTime.Hour + offset, currentTime.Minute, currentTime.Second);

	      this.SetTime(dt, currentTime, TimePart.AmPm);

	      return;
	    }
	  }

	  private void MoveToAdjacentPart
	  (
	    Keys key
	  )
	  {
	    bool right = key == Keys.Right;
	    TimePart part = GetCurrentPart();
	    int newIndex = -1;

	    // Read-only Left and Right move a whole part and wrap around: Hour with Left goes to the
	    // designator, and AmPm with Right goes to index 0.
	    if (part == TimePart.Hour && right != false)
	    {newIndex = FirstSeparatorIndex + 1;}

	    else if (part == TimePart.Hour)
	    {newIndex = DesignatorIndex;}

	    else if (part == TimePart.Minute && right != false)
	    {newIndex = SecondSeparatorIndex + 1;}

	    else if (part == TimePart.Minute)
	    {newIndex = 0;}

	    else if (part == TimePart.Second && right != false)
	    {newIndex = DesignatorIndex;}

	    else if (part == TimePart.Second)
	    {newIndex = FirstSeparatorIndex + 1;}

	    else if (part == TimePart.AmPm && right != false)
	    {newIndex = 0;}

	    else if (part == TimePart.AmPm)
	    {newIndex = SecondSeparatorIndex + 1;}

	    if (newIndex != -1)
	    {this.MoveCaret(newIndex);}

	    return;
	  }

	  private string FormatTime
	  (
	    DateTime currentTime
	  )
	  {
	    string timeSeparator =
	      DateTimeFormatInfo.CurrentInfo.TimeSeparator;

	    // Formatted with the current culture's long time pattern, the same culture that supplies
	    // timeSeparator.
	    string s = currentTime.ToLongTimeString();

	    int firstIndex =
	      s.IndexOf(timeSeparator);

	    // A single-digit hour puts the first separator at index 1. The leading zero turns "9:05:07
	    // AM" into "09:05:07 AM", so the offsets 2, 5 and 9 match the text.
	    if (firstIndex == 1)
	    {s = "0" + s;}

	    return s;
	  }
	}
}
