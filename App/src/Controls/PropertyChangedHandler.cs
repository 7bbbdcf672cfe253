// PropertyChangedHandler: raised by MonthCalendarView with a CalendarProperty and by ScrollBarBase
// with a ChangeKind, so the property is passed as an Enum.
using System;

namespace App.Controls
{
    public delegate void PropertyChangedHandler(object sender, Enum property);
}
