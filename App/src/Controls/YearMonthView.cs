/*
 * Holds plain data for a calendar control: CalendarHit records the result of a hit test (a point,
 * the area hit and, optionally, a date), DayCell describes one day's date, kind, drawn rectangle
 * and grid position, and WeekRow groups day cells with the rectangles of its title, week-number,
 * days and footer areas plus month and year layout data. These types carry no logic, since each
 * member only reads or writes a field, so the code that builds the layout must fill every value.
 * Property accessors and Get/Set methods reach the same fields, so a change made through one shows
 * through the other.
 */
using System;
using System.Drawing;

namespace App.Controls
{
	public class CalendarHit
	{
		private DateTime date;
		private HitArea2 hitArea;
		private Point point;

		/// <summary>
		/// This overload leaves date at default(DateTime), which is DateTime.MinValue, so Date
		/// carries a real value only when the three-argument constructor was used.
		/// </summary>
		internal CalendarHit(Point pt, HitArea2 hitArea)
		{
			this.point = pt;
			this.hitArea = hitArea;
		}

		internal CalendarHit(Point pt, HitArea2 hitArea, DateTime dateTime)
		{
			this.point = pt;
			this.hitArea = hitArea;
			this.date = dateTime;
		}

		public DateTime Date
		{
			get { return this.date; }
		}

		public HitArea2 HitArea
		{
			get { return this.hitArea; }
		}

		public Point Point
		{
			get { return this.point; }
		}

		/// <summary>
		/// Returns the same field as the HitArea property, as GetDate does for Date.
		/// </summary>
		public HitArea2 GetArea()
		{
			return this.hitArea;
		}

		public DateTime GetDate()
		{
			return this.date;
		}
	}

	/// <summary>
	/// Row, column and index start at -1 and bounds at Rectangle.Empty, and they keep these values
	/// until a layout step assigns them.
	/// </summary>
	internal class DayCell
	{
		private DateTime date;
		private DateKind dateKind = DateKind.Normal;
		private Rectangle bounds = Rectangle.Empty;
		private int row = -1;
		private int column = -1;
		private int index = -1;

		/// <summary>
		/// Only the date and kind are set here, so grid position, index, bounds and week number
		/// keep their defaults.
		/// </summary>
		public DayCell(DateTime _value, DateKind dateType)
		{
			this.date = _value;
			this.dateKind = dateType;
		}

		public DateTime Date
		{
			get { return this.date; }
			set { this.date = value; }
		}

		public DateKind DateKind
		{
			get { return this.dateKind; }
			set { this.dateKind = value; }
		}

		public Rectangle Bounds
		{
			get { return this.bounds; }
			set { this.bounds = value; }
		}

		public int Row
		{
			get { return this.row; }
			set { this.row = value; }
		}

		public int Column
		{
			get { return this.column; }
			set { this.column = value; }
		}

		public int Index
		{
			get { return this.index; }
			set { this.index = value; }
		}

		/// <summary>
		/// This field has no property, only GetWeekNumber and SetWeekNumber, and it stays -1 until
		/// SetWeekNumber is called.
		/// </summary>
		private int weekNumber = -1;

		public DateTime GetDate() { return this.date; }
		public DateKind GetKind() { return this.dateKind; }
		public Rectangle GetBounds() { return this.bounds; }
		public void SetBounds(Rectangle value) { this.bounds = value; }
		public int GetRow() { return this.row; }
		public void SetRow(int value) { this.row = value; }
		public int GetColumn() { return this.column; }
		public void SetColumn(int value) { this.column = value; }
		/// <summary>The week of the year a week-number cell shows.</summary>
		public int GetWeekNumber() { return this.weekNumber; }
		public void SetWeekNumber(int value) { this.weekNumber = value; }
	}

	internal class WeekRow
	{
		private const int DaysInWeek = 7;
		private int row;
		private int column;
		private Rectangle bounds = Rectangle.Empty;
		private Rectangle titleBounds = Rectangle.Empty;
		private Rectangle weekNumberBounds = Rectangle.Empty;
		private Rectangle daysBounds = Rectangle.Empty;
		private Rectangle footerBounds = Rectangle.Empty;
		private string text = string.Empty;
		private int firstDayIndex = -1;
		private int lastDayIndex = -1;
		private int weekNumber = -1;
		private DayCell[] leadingDays = null;
		private DayCell[] trailingDays = null;
		private DayCell[] days = null;

		/// <summary>
		/// The days array is allocated with seven null slots, while leadingDays, trailingDays and
		/// weekNumbers stay null, so callers must fill or assign them before reading any cell.
		/// </summary>
		public WeekRow(int row, int col)
		{
			this.row = row;
			this.column = col;
			this.days = new DayCell[7];
		}

		public DayCell[] LeadingDays
		{
			get { return this.leadingDays; }
			set { this.leadingDays = value; }
		}

		public DayCell[] TrailingDays
		{
			get { return this.trailingDays; }
			set { this.trailingDays = value; }
		}

		public DayCell[] Days
		{
			get { return this.days; }
			set { this.days = value; }
		}

		/// <summary>
		/// Row and Column have no setters, so a row's grid position is fixed once it is
		/// constructed.
		/// </summary>
		public int Row
		{
			get { return this.row; }
		}

		public int Column
		{
			get { return this.column; }
		}

		public Rectangle Bounds
		{
			get { return this.bounds; }
			set { this.bounds = value; }
		}

		public Rectangle TitleBounds
		{
			get { return this.titleBounds; }
			set { this.titleBounds = value; }
		}

		public Rectangle WeekNumberBounds
		{
			get { return this.weekNumberBounds; }
			set { this.weekNumberBounds = value; }
		}

		public string Text
		{
			get { return this.text; }
			set { this.text = value; }
		}

		/// <summary>
		/// Both indexes start at -1 and hold that value until a caller sets them.
		/// </summary>
		public int FirstDayIndex
		{
			get { return this.firstDayIndex; }
			set { this.firstDayIndex = value; }
		}

		public int LastDayIndex
		{
			get { return this.lastDayIndex; }
			set { this.lastDayIndex = value; }
		}

		public Rectangle DaysBounds
		{
			get { return this.daysBounds; }
			set { this.daysBounds = value; }
		}

		public Rectangle FooterBounds
		{
			get { return this.footerBounds; }
			set { this.footerBounds = value; }
		}

		public int WeekNumber
		{
			get { return this.weekNumber; }
			set { this.weekNumber = value; }
		}

		// MonthCalendarView lays out one month per WeekRow: the month shown, where its title,
		// month name and year are, the 42 day cells, the day-name and week-number cells.
		private int month;
		private int year;
		private Rectangle monthNameBounds = Rectangle.Empty;
		private Rectangle yearBounds = Rectangle.Empty;
		private int daysTop;
		/// <summary>
		/// There is no setter for dayNames, so its seven slots are filled in place through the
		/// array that GetDayNames returns, which is the field itself and not a copy.
		/// </summary>
		private DayCell[] dayNames = new DayCell[7];
		private DayCell[] weekNumbers = null;

		public int GetRow() { return this.row; }
		public int GetColumn() { return this.column; }
		public Rectangle GetBounds() { return this.bounds; }
		public void SetBounds(Rectangle value) { this.bounds = value; }
		public Rectangle GetTitleBounds() { return this.titleBounds; }
		public void SetTitleBounds(Rectangle value) { this.titleBounds = value; }
		/// <summary>
		/// Only a getter exists as a method, so footer bounds are assigned through the FooterBounds
		/// property.
		/// </summary>
		public Rectangle GetFooterBounds() { return this.footerBounds; }
		public int GetMonth() { return this.month; }
		public void SetMonth(int value) { this.month = value; }
		public int GetYear() { return this.year; }
		public void SetYear(int value) { this.year = value; }
		public Rectangle GetMonthNameBounds() { return this.monthNameBounds; }
		public void SetMonthNameBounds(Rectangle value) { this.monthNameBounds = value; }
		public Rectangle GetYearBounds() { return this.yearBounds; }
		public void SetYearBounds(Rectangle value) { this.yearBounds = value; }
		public int GetDaysTop() { return this.daysTop; }
		public void SetDaysTop(int value) { this.daysTop = value; }
		/// <summary>
		/// GetDays and SetDays share the days field with the Days property, so a replaced array is
		/// seen through every accessor.
		/// </summary>
		public DayCell[] GetDays() { return this.days; }
		public void SetDays(DayCell[] value) { this.days = value; }
		public DayCell[] GetDayNames() { return this.dayNames; }
		/// <summary>
		/// This returns null until SetWeekNumbers has been called, so callers must check it before
		/// indexing.
		/// </summary>
		public DayCell[] GetWeekNumbers() { return this.weekNumbers; }
		public void SetWeekNumbers(DayCell[] value) { this.weekNumbers = value; }
	}
}
