// MonthCalendarView's selection, range and event under the property names DatePicker uses
// (the calendar keeps them behind Get/Set methods).
using System;
using System.Windows.Forms;

namespace App.Controls
{
	public partial class MonthCalendarView
	{
		public event DateRangeEventHandler DateChanged { add { AddDateChanged(value); } remove { RemoveDateChanged(value); } }
		/// <summary>Dates outside the range are drawn dimmed (DimOutOfRangeDates).</summary>
		public bool ShadowedDates { get { return GetDimOutOfRangeDates(); } set { SetDimOutOfRangeDates(value); } }
		public DateTime SelectionStart { get { return GetSelectionStart(); } set { SetSelectionStart(value); } }
		public DateTime SelectionEnd { get { return GetSelectionEnd(); } set { SetSelectionEnd(value); } }
		public DateTime MinDate { get { return GetMinDate(); } set { SetMinDate(value); } }
		public DateTime MaxDate { get { return GetMaxDate(); } set { SetMaxDate(value); } }
	}
}
