// Types DatePicker uses and no file defines: what changed, and how the date or time is shown.
namespace App.Controls
{
    /// <summary>DatePicker property that changed.</summary>
    public enum PickerChangeKind { DisplayFormat, MaxDate, MinDate, TextVisible }

    /// <summary>How DatePicker shows its value (the long or short date or time pattern).</summary>
    public enum DateDisplayStyle { LongDate, ShortDate, LongTime, ShortTime }
}
