namespace App.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;

	using System.Windows.Forms;

	/// <summary>
	/// A date and time input control with a drop-down calendar or time editor
	/// </summary>
    [DefaultEvent("ValueChange")]
    [ToolboxItem(true)]
	public partial class DatePicker : DropDownBox
	{
		#region Member Variables

		/// <summary>
		/// The item size given to the time editor
		/// </summary>
		private const int DropDownItemSize = 36;

        /// <summary>
        /// Fires whenever a property of the control changes.
        /// </summary>
		public event PropertyChangedHandler3 ValueChange;

		/// <summary>
		/// Fires whenever the selected date of the control changes.
		/// </summary>
		public event EventHandler DateChanged;

		/// <summary>
		/// The DateTime value of the control
		/// </summary>
		private DateTime dateTimeValue;
        
		/// <summary>
		/// The format in which the value of the control is rendered
		/// </summary>
		private DateDisplayStyle textFormat;

		/// <summary>
		/// Indicates whether the text box is currently visible
		/// </summary>
		private bool showDropDown;

		/// <summary>
		/// The text box that shows the value of the control
		/// </summary>
		private SegmentTextBox segmentTextBox;

		/// <summary>
		/// The drop-down used to edit the time
		/// </summary>
		private DropDownHost timeHost;

		/// <summary>
		/// The drop-down calendar
		/// </summary>
		private MonthCalendarView monthCalendar;

		/// <summary>
		/// Indicates whether the value has been set
		/// </summary>
		private bool dateTimeValueSet;

        /// <summary>
        /// Taken from the calendar's own starting range when a DatePicker is built;
        /// ShouldSerializeMinDate and ShouldSerializeMaxDate compare against them, and ResetMinDate
        /// and ResetMaxDate assign them.
        /// </summary>
        private static DateTime defaultMinDate;
        private static DateTime defaultMaxDate;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the DatePicker class.
		/// </summary>
		public DatePicker()
		{			
			// The value starts at the current time but counts as unset, so it is not serialized
			// until SelectedDate is assigned.
			dateTimeValue = DateTime.Now;
			textFormat    = DateDisplayStyle.LongDate;
			showDropDown  = false;
			dateTimeValueSet = false;

			// Both drop-downs are built up front and kept for the life of the control;
			// DisplayFormat only swaps which one sits in dropDownHost.
			timeHost = new DropDownHost();
			timeHost.SetItemWidth(DropDownItemSize);
			timeHost.SetItemHeight(DropDownItemSize);

            // The text box stays hidden until TextVisible is set; the control shows its Text
            // itself until then.
            segmentTextBox = new SegmentTextBox(this);
            segmentTextBox.Visible = false;
            segmentTextBox.Font = this.Font;

            this.Controls.Add(segmentTextBox);
			
			monthCalendar = new MonthCalendarView();
            defaultMinDate = monthCalendar.MinDate;
            defaultMaxDate = monthCalendar.MaxDate;
            monthCalendar.DateChanged += new DateRangeEventHandler(MonthCalendar_DateChanged);
            monthCalendar.KeyDown += new KeyEventHandler(MonthCalendar_KeyDown);
            monthCalendar.ShadowedDates = false;
            timeHost.BackColor = System.Drawing.SystemColors.Control;
            timeHost.GotFocus += new EventHandler(TimeHost_GotFocus);
			timeHost.SizeChanged += new EventHandler(TimeHost_SizeChanged);
            timeHost.ValueChanged += new EventHandler(this.TimeHost_ValueChanged);
			timeHost.TimePicker.KeyDown += new KeyEventHandler(TimePicker_KeyDown);
            // LongDate is the starting format, so the calendar is the first content of the
            // drop-down.
            PopulateMonthCalendar();

            // Matches the LongDate format set above; later changes to Text go through
            // UpdateDisplay.
            Text = dateTimeValue.ToLongDateString();
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Returns true when the point is empty or a date or navigation area of the calendar was hit.
		/// </summary>
		/// <param name="pt">The point in the control which was clicked.</param>
		protected override bool CanShowDropDown(Point pt)
		{
			// Date formats use the calendar and hit-test the click; the two time formats always
			// allow the drop-down.
			if (textFormat == DateDisplayStyle.LongDate || textFormat == DateDisplayStyle.ShortDate)
			{
                CalendarHit hit = monthCalendar.HitTest(pt);

                // Point.Empty marks a call from code or the keyboard, which is always allowed; for
                // real clicks only a date cell, an adjacent-month date or TitleBack counts.
                if ((pt == Point.Empty) || (hit.HitArea == HitArea2.Date || hit.HitArea == HitArea2.PrevMonthDate || hit.HitArea == HitArea2.NextMonthDate || hit.HitArea == HitArea2.TitleBack))
				{
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shows the drop-down.
		/// </summary>
		protected override void OnShowDropDown()
		{	
			base.OnShowDropDown();
			if (textFormat == DateDisplayStyle.LongDate || textFormat == DateDisplayStyle.ShortDate)
			{
                // Clamps the stored value before it becomes the selection, since the calendar is
                // given only dates inside MinDate and MaxDate.
                EnsureValidDate();

                // The day alone is selected, and the calendar turns to its month.
                monthCalendar.SetSelectionRange(new SelectionRange(dateTimeValue.Date, dateTimeValue.Date));

                // The 2 extra pixels leave room for the 1-pixel drop-down border on each side; a
                // 227x162 calendar gives a 229x164 drop-down.
                this.SetItemWidthOverride(monthCalendar.Width + 2);
                this.SetDropDownHeight(monthCalendar.Height + 2);

                monthCalendar.Visible = true;
                return;
			}

			// The time editor is loaded with the unclamped value; any later change comes back
			// through TimeHost_ValueChanged, which clamps it.
			timeHost.Value = dateTimeValue;                
			this.SetItemWidthOverride(timeHost.Width + 2);
            this.SetDropDownHeight(timeHost.Height + 2);
				
			timeHost.Visible = true;                
            timeHost.TimePicker.Visible = true;
            timeHost.TimePicker.Visible = true;
		}

        /// <summary>
        /// Occurs when the size of the control changes
        /// </summary>
        /// <param name="e">The event arguments</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Re-applies the drop-down size after a resize, since the base class may have reset
			// it; the 2-pixel margin matches OnShowDropDown.
			if (textFormat == DateDisplayStyle.LongDate || textFormat == DateDisplayStyle.ShortDate)
			{
                this.SetItemWidthOverride(monthCalendar.Width + 2);
                this.SetDropDownHeight(monthCalendar.Height + 2);
			}
			else
			{
                this.SetItemWidthOverride(timeHost.Width + 2);
                this.SetDropDownHeight(timeHost.Height + 2);		
			}
		}

		/// <summary>
		/// Resets the border style of the hosted drop-down controls
		/// </summary>
		protected override void ResetDropDownDock()
		{
			base.ResetDropDownDock();
			timeHost.SetBorderStyle(AppearanceSettings.Default);
            monthCalendar.SetBorderStyle(AppearanceSettings.Default);
		}

        /// <summary>
        /// Computes the height of the control
        /// </summary>
        protected override void UpdateHeight()
		{	
			segmentTextBox.Font = this.Font;
			// The height follows the font of the text box plus the border padding on top and
			// bottom, and grows if a selected item renders taller.
			dropDownHeightCurrent = segmentTextBox.Height + (BorderPadding * 2);

			if (ItemRenderer != null && SelectedIndex != -1)
			{
				dropDownHeightCurrent = Math.Max(dropDownHeightCurrent, ItemRenderer.ItemSize.Height + (BorderPadding * 2));
			}

			// Only sets Bounds when the height really differs, because Bounds raises a new size
			// change that reaches this method again.
			if (this.ClientRectangle.Height != dropDownHeightCurrent)
			{
				this.Bounds = new Rectangle(this.Bounds.Left, this.Bounds.Top, this.Bounds.Width, dropDownHeightCurrent);
			}
		}

        /// <summary>
        /// Occurs as a result of the size of the control changing.  Lays out the
        /// text box accordingly
        /// </summary>
        /// <param name="x">The x coordinate of the new bounds</param>
        /// <param name="y">The y coordinate of the new bounds</param>
        /// <param name="width">The width of the control</param>
        /// <param name="height">The height of the control</param>
        /// <param name="specified">The bounds that are specified</param>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, height, specified);

			Rectangle clientRect = ClientRectangle;
			// The text box gets the client area minus the padding on the left and top/bottom, and
			// 13 + TextPadding + 5 from the width for the drop-down button; a 195-wide control
			// with TextPadding 2 gives a text width of 175.
			Rectangle textRect = new Rectangle(
				clientRect.Left + TextPadding + 2, 
				clientRect.Top + BorderPadding, 
				clientRect.Width - 13 - TextPadding - 5, 
				clientRect.Height - (BorderPadding * 2));

			segmentTextBox.Bounds = textRect;
		}

        /// <summary>
        /// Occurs as a result of the back color of the control changing
        /// </summary>
        /// <param name="e">The event arguments</param>
		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			// This can run while the base constructor is still working, before the text box
			// exists, hence the null check.
			if (segmentTextBox != null) 
			{
				segmentTextBox.BackColor = this.BackColor;
			}
		}

        /// <summary>
        /// Occurs when one of the control's properties changes.  Passes the text colour
        /// on to the text box
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedArgs property)
		{
			base.OnPropertyChanged(property);
			// Only TextColor is passed on; the text box takes TextColorAlt, not ForeColor.
			if (property == PropertyChangedArgs.TextColor && segmentTextBox != null)
			{
				segmentTextBox.ForeColor = this.TextColorAlt;
			}
		}

        /// <summary>
        /// Occurs as a result of the enabled state of the control changing.  If not enabled,
        /// hides the text box; if enabled, shows it again when it is meant to be visible.
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            if (segmentTextBox != null)
            {
                if (!this.Enabled)
                {
                    segmentTextBox.Visible = false;
                }
                else
                {
                    // After the control is enabled again, the text box comes back only if
                    // TextVisible asked for it.
                    if (showDropDown) 
                    {
                        segmentTextBox.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the Control.TextChanged event.
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            if (segmentTextBox != null)
            {
                // Only copies when the text differs, so the text box does not get an extra
                // TextChanged for the same value.
                if (segmentTextBox.Text != this.Text)
                {
                    segmentTextBox.Text = this.Text;
                }
            }
        }

        /// <summary>
        /// Gets the default size of the control.
        /// </summary>
        protected override Size DefaultSize
        {
            get { return new Size(195, 20); }
        }
		#endregion

        #region Event Methods
        /// <summary>
        /// Raises the date changed event.
        /// </summary>
        protected virtual void OnDateChanged()
		{
			if (DateChanged != null)
			{
				DateChanged(this, EventArgs.Empty);
			}
		}

        /// <summary>
        /// Raises the value change event.
        /// </summary>
        protected virtual void OnValueChange(PickerChangeKind property)
        {
            if (ValueChange != null)
            {
                ValueChange(this, property);
            }
            // Repaints after every property change, whether or not anyone is listening.
            this.Invalidate();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Get or sets the visible state of the text box.
        /// </summary>
		[Browsable(false), DefaultValue(false)]
		public bool TextVisible
		{
			get { return showDropDown; }
			set 
			{ 
				// showDropDown holds TextVisible in the code shown.
				if (showDropDown != value)
				{
					showDropDown = value;
                    segmentTextBox.Visible = value;

                    OnValueChange(PickerChangeKind.TextVisible);
				}
			}
		}

        /// <summary>
        /// Get or sets the MaxDate of this DatePicker.
        /// </summary>
        public DateTime MaxDate
        {
            get { return monthCalendar.MaxDate; }
            set
            {
                // The date is clamped straight after the range changes, so SelectedDate never
                // reads outside it; this changes dateTimeValue directly, so DateChanged does not
                // fire.
                if (value != monthCalendar.MaxDate)
                {
                    monthCalendar.MaxDate = value;
                    EnsureValidDate();
                    OnValueChange(PickerChangeKind.MaxDate);
                }
            }
        }

        /// <summary>
        /// Get or sets the MinDate of this DatePicker.
        /// </summary>
        public DateTime MinDate
        {
            get { return monthCalendar.MinDate; }
            set
            {
                if (value != monthCalendar.MinDate)
                {
                    monthCalendar.MinDate = value;
                    EnsureValidDate();
                    OnValueChange(PickerChangeKind.MinDate);
                }
            }
        }

        /// <summary>
        /// Get or sets the DateTime Value of this DatePicker.
        /// </summary>
		public DateTime SelectedDate
		{
			get { return dateTimeValue; }
			set 
			{ 
				// Only a real change marks the value as set, refreshes Text and raises
				// DateChanged; setting an equal value does nothing.
				if (dateTimeValue != value)
				{
					dateTimeValueSet = true;
					dateTimeValue = value;
                    UpdateDisplay();
                    OnDateChanged();
				}
			}
		}

        /// <summary>
        /// Get or sets the display format of this DatePicker.
        /// </summary>
        public DateDisplayStyle DisplayFormat
		{
            get { return textFormat; }
            set 
			{ 
				if (textFormat != value)
				{                    
					textFormat = value;
					// Clears the drop-down before putting the new content in, so the old editor is
					// never left hosted next to the new one.
					dropDownHost.SetContent(null);

                    if (textFormat == DateDisplayStyle.LongDate || textFormat == DateDisplayStyle.ShortDate)
					{
						PopulateMonthCalendar();
					}
					else
					{
						PopulateTimeEditor();
					}
                    UpdateDisplay();
                    OnValueChange(PickerChangeKind.DisplayFormat);
				}
			}
		}

        /// <summary>
        /// Gets the drop-down used to edit the time.
        /// </summary>
        public DropDownHost TimeEditor
        {
            get { return timeHost; }
        }

        /// <summary>
        /// Gets the drop-down calendar.
        /// </summary>
        public MonthCalendarView Calendar
        {
            get { return monthCalendar; }
        }
		#endregion

		#region Private Methods
        /// <summary>
        /// Indicates whether the maximum calendar value differs from the default.
        /// </summary>
        private bool ShouldSerializeMaxDate()
		{
			// The value is written to the designer file only when it differs from defaultMaxDate.
			return !(DateTime.Compare(this.MaxDate, defaultMaxDate) == 0);
		}

        /// <summary>
        /// Resets the maximum calendar value to the default property.
        /// </summary>
        private void ResetMaxDate()
		{
			this.MaxDate = defaultMaxDate;
		}

        /// <summary>
        /// Indicates whether the minimum calendar value differs from the default.
        /// </summary>
        private bool ShouldSerializeMinDate()
		{
			return !(DateTime.Compare(this.MinDate, defaultMinDate) == 0);
		}

        /// <summary>
        /// Resets the minimum calendar value to the default property.
        /// </summary>
        private void ResetMinDate()
		{			
			this.MinDate = defaultMinDate;
		}

        /// <summary>
        /// Indicates whether the value has been set.
        /// </summary>
        private bool ShouldSerializeSelectedDate()
		{
            return dateTimeValueSet;
		}

        /// <summary>
        /// Resets the current date to the current date-time.
        /// </summary>
        private void ResetSelectedDate()
        {
            // This setter turns dateTimeValueSet on, so it is turned off after, leaving the value
            // unset.
            this.SelectedDate = DateTime.Now;
            dateTimeValueSet = false;
		}

        /// <summary>
        /// Places the calendar in the drop-down of this DatePicker.
        /// </summary>
        private void PopulateMonthCalendar()
		{
			// Clears first so the host never holds two controls at once.
			dropDownHost.SetContent(null);
            dropDownHost.SetContent(monthCalendar);

            dropDownHost.BackColor = monthCalendar.BackColor;
            this.SetItemWidthOverride(monthCalendar.Width + 2);
            this.SetDropDownHeight(monthCalendar.Height + 2);

			// Date formats show a double-bordered button with no button border.
			this.SetShowButtonBorder(false);
			this.SetButtonStyle(BorderKind.Double);
		}

        /// <summary>
        /// Places the time editor in the drop-down of this DatePicker.
        /// </summary>
        private void PopulateTimeEditor()
		{
			dropDownHost.SetContent(null);
            dropDownHost.SetContent(timeHost);

            dropDownHost.BackColor = timeHost.BackColor;
            this.SetItemWidthOverride(timeHost.Width + 2);
            this.SetDropDownHeight(timeHost.Height + 2);

			// Only the second style call lasts: time formats end with a single-bordered button.
			this.SetButtonStyle(BorderKind.None);
			this.SetButtonStyle(BorderKind.Single);
		}

        /// <summary>
        /// Updates the display of this DatePicker
        /// </summary>
		private void UpdateDisplay()
		{
			// Picks the string that matches textFormat; a value outside the four formats leaves
			// Text unchanged.
			if (textFormat == DateDisplayStyle.LongDate || textFormat == DateDisplayStyle.ShortDate)
			{
                if (textFormat == DateDisplayStyle.LongDate)
				{
					Text = dateTimeValue.ToLongDateString();
                    return;
                }
                if (textFormat == DateDisplayStyle.ShortDate)
                {
					Text = dateTimeValue.ToShortDateString();
                    return;
                }
            }
            else
            {
                if (textFormat == DateDisplayStyle.LongTime)
				{
					Text = dateTimeValue.ToLongTimeString();
                    return;
                }
                if (textFormat == DateDisplayStyle.ShortTime)
                {
					Text = dateTimeValue.ToShortTimeString();
                }
            }
        }

        /// <summary>
        /// Occurs as a result of the time editor receiving focus.
        /// </summary>
        private void TimeHost_GotFocus(object sender, System.EventArgs e)
        {
            // Passes focus on to the inner picker so keys reach TimePicker_KeyDown.
            TimePicker editor = this.TimeEditor.TimePicker;
            editor.Focus();
        }

        /// <summary>
        /// Occurs as a result of the size of the time editor changing.
        /// </summary>
        private void TimeHost_SizeChanged(object sender, System.EventArgs e)
		{
			this.SetItemWidthOverride(timeHost.Width + 2);
            this.SetDropDownHeight(timeHost.Height + 2);
		}

        /// <summary>
        /// Occurs as a result of the value of the time editor changing.
        /// </summary>
        private void TimeHost_ValueChanged(object sender, System.EventArgs e)
		{	
			// Clamps to MinDate and MaxDate before storing, so a time typed in the editor can't
			// leave the range.
			DateTime dt = EnsureValidDate(timeHost.Value);
            this.SelectedDate = dt;
        }
		
        /// <summary>
        /// Occurs as a result of the date of the calendar being changed.
        /// </summary>
        private void MonthCalendar_DateChanged(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
            // Only the day comes from the calendar; the hour, minute, second and millisecond of
            // the current value are kept.
            this.SelectedDate = new DateTime(e.Start.Year, e.Start.Month, e.Start.Day, dateTimeValue.Hour, dateTimeValue.Minute, dateTimeValue.Second, dateTimeValue.Millisecond);
            // Clamping after the assignment changes dateTimeValue without raising DateChanged and
            // without refreshing Text.
            EnsureValidDate();            
		}

        /// <summary>
        /// Occurs as a result of a key being pressed on the calendar drop-down.
        /// </summary>
        private void MonthCalendar_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Enter on the calendar closes the drop-down; Point.Empty marks a close by keyboard
            // and not by a click.
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                if (this.isDroppedDown)
                    CloseDropDown(Point.Empty);
            }
        }

        /// <summary>
        /// Occurs as a result of a key being pressed on the time editor.
        /// </summary>
        private void TimePicker_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Escape on the time editor closes the drop-down.
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                if (this.isDroppedDown)
                    CloseDropDown(Point.Empty);
            }
        }

        /// <summary>
        /// Ensures the provided date falls within the range specified by the max and min dates.
        /// </summary>
        private DateTime EnsureValidDate(DateTime dt)
        {
            // Compares ticks, so Kind is ignored; the minimum is checked first and the maximum
            // last, so if MinDate is after MaxDate the result is MaxDate.
            if (dt.Ticks < monthCalendar.MinDate.Ticks)
            {
                dt = monthCalendar.MinDate;
            }

            if (dt.Ticks > monthCalendar.MaxDate.Ticks)
            {
                dt = monthCalendar.MaxDate;
            }

            return dt;
        }

        /// <summary>
        /// Ensures the value is within a valid range.
        /// </summary>
        private void EnsureValidDate()
        {
            if (dateTimeValue.Ticks < monthCalendar.MinDate.Ticks)
            {
                dateTimeValue = monthCalendar.MinDate;
            }

            if (dateTimeValue.Ticks > monthCalendar.MaxDate.Ticks)
            {
                dateTimeValue = monthCalendar.MaxDate;
            }
        }
		#endregion
    }
}
