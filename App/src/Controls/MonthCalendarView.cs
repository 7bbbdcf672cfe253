/*
 * Draws a grid of one to twelve month blocks, each with a title, day names, optional week numbers,
 * a six-by-seven day grid and a footer, and turns keys, clicks, drags, held arrows and menu
 * choices into a selected date range. Setters store a value, call UpdateSize first when it affects
 * layout, then call OnPropertyChanged, which notifies listeners and may invalidate. BuildMonths
 * turns displayStart and calendarDimensions into the months array through BuildDays. Painting
 * records month, title and cell bounds on those blocks, and hit testing, drag selection and
 * partial repaints read them back. Selection changes end in UpdateSelection, which may rebuild the
 * months and raises DateChanged.
 */
using Imaging;
namespace App.Controls
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using App.Theming;

    [DefaultEvent("PropertyChange"), ToolboxItem(true)]
    public partial class MonthCalendarView : BorderedControl, ISupportInitialize
    {
        /// <summary>
        /// Upper bound on months shown at once; SetDimensions shrinks any larger grid until rows *
        /// columns fits within it.
        /// </summary>
        private const int MaxMonths = 12;
        /// <summary>
        /// 42 day cells per month, six week rows of seven days, so every month fits whatever
        /// weekday it starts on.
        /// </summary>
        private const int DayCellCount = 0x2a;
        /// <summary>
        /// Seven columns per week row. DrawDays, BuildDays, HitTestCore and FindDayCell all use the
        /// literal 7 rather than these constants, so a change here alone does not alter the grid.
        /// </summary>
        private const int DaysPerWeek = 7;
        private const int WeekColumns = 7;
        /// <summary>
        /// One day in DateTime ticks (864,000,000,000). Dividing a tick difference by it gives
        /// whole days between two dates.
        /// </summary>
        private const long TicksPerDay = TimeSpan.TicksPerDay;
        /// <summary>
        /// Upper limit for ScrollChange, checked in SetScrollChange.
        /// </summary>
        private const int MaxScrollChange = 0x4e20;
        /// <summary>
        /// Arrow button geometry: a 16 x 16 square (0x10) with 2 px padding and a 1 px border, and
        /// a 9 x 5 glyph inset 4 px. The code that reads them is not in this class body.
        /// </summary>
        private const int ArrowPadding = 2;
        private const int ArrowBorder = 1;
        private const int ArrowWidth = 0x10;
        private const int ArrowHeight = 0x10;
        private const int GlyphWidth = 9;
        private const int GlyphHeight = 5;
        private const int GlyphInset = 4;
        /// <summary>
        /// Matches the lower bound SetDimensions checks with a literal 1; a grid needs at least one
        /// row and one column.
        /// </summary>
        private const int MinDimension = 1;
        /// <summary>
        /// Largest week-of-year value a calendar week rule can produce.
        /// </summary>
        private const int MaxWeekNumber = 0x35;
        /// <summary>
        /// Milliseconds between repeated scrolls while an arrow button is held down.
        /// </summary>
        private const int ScrollInterval = 200;
        /// <summary>
        /// Same text as the initial todayMenuText and the constructor's menu item.
        /// ShouldSerializeTodayMenuText and ResetTodayMenuText compare with the literal as well, so
        /// every copy has to stay equal for the item lookup and serialization to agree.
        /// </summary>
        private const string DefaultTodayMenuText = "Go to today";
        private const int TitleBorderPadding = 2;
        private const int MinTitleHeight = 0x10;
        private const int SeparatorWidth = 1;
        /// <summary>
        /// BuildMonths wraps from month 12 to month 1 of the next year using the literal 12, the
        /// same count as this constant.
        /// </summary>
        private const int MonthsPerYear = 12;
        private const int WeekDays = 7;
        /// <summary>
        /// Raised by OnPropertyChanged after each setter that changed a value, with the
        /// CalendarProperty naming what changed.
        /// </summary>
        private PropertyChangedHandler propertyChanged;
        /// <summary>
        /// Raised through OnDateChanged from UpdateSelection, and only when the start or the end
        /// actually differs from the stored value.
        /// </summary>
        private DateRangeEventHandler dateChanged;
        /// <summary>
        /// Raised through the protected OnDateSelected, which a derived class can call or override.
        /// </summary>
        private DateRangeEventHandler dateSelected;
        /// <summary>
        /// Called by OnDayMenuOpening with the month menu just before it is shown on a left release
        /// over a month name.
        /// </summary>
        private MenuOpeningHandler dayMenuOpening;
        /// <summary>
        /// Called by OnTodayMenuOpening with the today menu just before it is shown on a right
        /// release.
        /// </summary>
        private MenuOpeningHandler todayMenuOpening;
        /// <summary>
        /// While false, OnPropertyChanged still notifies listeners but skips Invalidate, so a batch
        /// of setter calls can be made without a repaint after each one.
        /// </summary>
        private bool invalidateOnChange;
        /// <summary>
        /// While true, OnSystemColorsChanged writes the system-based defaults back into the colour
        /// fields, replacing any custom values in those fields.
        /// </summary>
        private bool useSystemColors;
        /// <summary>
        /// Only its image count and image height are read here: GetTitleHeight makes the title at
        /// least as tall as the strip's images when it has any.
        /// </summary>
        private ImageStrip imageStrip;
        /// <summary>
        /// Width is the number of month columns and Height the number of rows. SetDimensions keeps
        /// both at least 1 and their product at 12 or less.
        /// </summary>
        private Size calendarDimensions;
        /// <summary>
        /// Added both above and below the title text in GetTitleHeight, so a padding of 4 adds 8 px
        /// to the title.
        /// </summary>
        private int titlePadding;
        /// <summary>
        /// Added both above and below the footer content in GetFooterHeight.
        /// </summary>
        private int footerPadding;
        /// <summary>
        /// Left and right inset of the day-name row, the separator and the day grid inside each
        /// month block; counted twice in the month width.
        /// </summary>
        private int monthPadding;
        private bool showDaysSeparator;
        private bool showFooterSeparator;
        private bool showFooter;
        /// <summary>
        /// Pen width of the line under the day names. It also enters the month height in
        /// GetMonthBounds when both the separator and the day names are shown.
        /// </summary>
        private int daysSeparatorWidth;
        private int footerSeparatorWidth;
        /// <summary>
        /// Gap between cell columns. Six gaps per week row enter the month width, plus one more
        /// when week numbers are shown.
        /// </summary>
        private int horizontalSpacing;
        /// <summary>
        /// Gap between cell rows. Six gaps enter the month height in GetMonthBounds, and DrawDays
        /// steps down by it after each row.
        /// </summary>
        private int verticalSpacing;
        private DayNameStyle dayNameStyle;
        /// <summary>
        /// Largest number of days a selection may cover, counting both ends. The default 7 allows
        /// one week.
        /// </summary>
        private int maxSelectionCount;
        /// <summary>
        /// Turns true on the first SetTodayDate that passes the range check and is never cleared
        /// again.
        /// </summary>
        private bool todayDateSet;
        /// <summary>
        /// Weekday placed in the first grid column. BuildDays steps back to it from the 1st of each
        /// month and GetDayNames rotates the culture's names to start with it.
        /// </summary>
        private DayOfWeek firstDayOfWeek;
        /// <summary>
        /// Months moved per arrow scroll. Zero means the number of visible months, as
        /// ScrollFromArrow reads it.
        /// </summary>
        private int scrollChange;
        private bool showTodayMarker;
        private bool showWeekNumbers;
        private bool showTitleBorder;
        private TitleBorderStyle titleBorderStyle;
        private System.Drawing.Image titleBackgroundImage;
        private int todayPadding;
        private string todayText;
        private bool showWeekNumbersSeparator;
        private int weekNumbersSeparatorWidth;
        /// <summary>
        /// Gap between the day-name row and the separator or day grid. DrawMonth keeps it even when
        /// day names are hidden.
        /// </summary>
        private int dayNamesSpacing;
        private int footerMargin;
        /// <summary>
        /// Added to the measured cell width and height in GetCellSize. The setter accepts any width
        /// and height values.
        /// </summary>
        private Size cellSizeAdjustment;
        private bool showCurrentDaysBorder;
        private bool showPreviousDaysBorder;
        private bool showNextDaysBorder;
        private bool showDayNamesBorder;
        private bool showWeekNumbersBorder;
        /// <summary>
        /// Extra space added below the day grid in the month height computed by GetMonthBounds.
        /// </summary>
        private int daysBottomSpacing;
        private bool showDayNames;
        /// <summary>
        /// Extra space added at the very bottom of each month block, after the footer.
        /// </summary>
        private int bottomMargin;
        private bool showPreviousMonthDays;
        private bool showNextMonthDays;
        private bool showMonthMenu;
        private bool showTodayMenu;
        /// <summary>
        /// True between BeginInit and EndInit. BuildMonths returns at once and GetMonthBounds
        /// returns an empty rectangle while it is set.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// Extra gap after the week number column. DrawDays adds it to the day x positions and
        /// GetMonthBounds adds it to the month width.
        /// </summary>
        private int weekNumbersMargin;
        private bool showBoldedBorder;
        private bool showMonthlyBoldedBorder;
        private bool showAnnuallyBoldedBorder;
        private TitleAlignment titleAlignment;
        /// <summary>
        /// Gap between the title and the day-name row, added in DrawMonth and in GetMonthBounds.
        /// </summary>
        private int titleSpacing;
        private SelectionShape selectionShape;
        /// <summary>
        /// When false, mouse movement during capture does not extend the selection; HandleMouseMove
        /// then only updates arrow states.
        /// </summary>
        private bool mouseDragSelection;
        private LinearGradientMode titleGradientMode;
        /// <summary>
        /// When true, DrawDays draws dates outside Min/MaxDate in GrayText, except the date equal
        /// to TodayDate.
        /// </summary>
        private bool dimOutOfRangeDates;
        /// <summary>
        /// Both setters ignore null, so GetTitleHeight, GetFooterHeight and the text drawing can
        /// read Height and FontFamily without a null check.
        /// </summary>
        private System.Drawing.Font titleFont;
        private System.Drawing.Font footerFont;
        /// <summary>
        /// Date that gets the today marker; SetTodayDate stores only the date part, so it matches
        /// the midnight dates in the day cells.
        /// </summary>
        private DateTime todayDate;
        /// <summary>
        /// Static limits. SetMinDateCore and SetMaxDateCore refuse values beyond them, and the
        /// MinDate/MaxDate ShouldSerialize and Reset methods use them as defaults.
        /// </summary>
        private static DateTime defaultMinDate;
        private static DateTime defaultMaxDate;
        /// <summary>
        /// Culture first day of week, written by each constructor call and used as the
        /// serialization default for FirstDayOfWeek.
        /// </summary>
        private static DayOfWeek defaultFirstDayOfWeek;
        /// <summary>
        /// Inclusive lower bound for selection and scrolling. SetMinDateCore keeps it strictly
        /// below maxDate.
        /// </summary>
        private DateTime minDate;
        private DateTime maxDate;
        /// <summary>
        /// Inclusive bounds of the selected range, compared with time of day included in DrawDays
        /// and UpdateSelection.
        /// </summary>
        private DateTime selectionStart;
        private DateTime selectionEnd;
        /// <summary>
        /// Each list holds boxed DateTime values. Annual entries match day and month, monthly
        /// entries day only, and plain bolded entries the full value.
        /// </summary>
        private ArrayList annuallyBoldedDates;
        private ArrayList boldedDates;
        private ArrayList monthlyBoldedDates;
        /// <summary>
        /// Private copies that the BackColor and ForeColor overrides return, independent of the
        /// values the base class would inherit from the parent.
        /// </summary>
        private System.Drawing.Color backColor;
        private System.Drawing.Color foreColor;
        private System.Drawing.Color selectionForeColor;
        private System.Drawing.Color selectionBackColor;
        private System.Drawing.Color arrowBackColor;
        private System.Drawing.Color titleForeColor;
        private System.Drawing.Color titleBackColor;
        private System.Drawing.Color footerForeColor;
        private System.Drawing.Color footerBackColor;
        private System.Drawing.Color footerSeparatorColor;
        private System.Drawing.Color daysSeparatorColor;
        private System.Drawing.Color previousDaysForeColor;
        private System.Drawing.Color previousDaysBackColor;
        private System.Drawing.Color nextDaysForeColor;
        private System.Drawing.Color nextDaysBackColor;
        private System.Drawing.Color annuallyBoldedForeColor;
        private System.Drawing.Color annuallyBoldedBackColor;
        private System.Drawing.Color monthlyBoldedForeColor;
        private System.Drawing.Color monthlyBoldedBackColor;
        private System.Drawing.Color boldedForeColor;
        private System.Drawing.Color boldedBackColor;
        private System.Drawing.Color titleBorderColor;
        private System.Drawing.Color arrowBorderColor;
        private System.Drawing.Color arrowColor;
        private System.Drawing.Color arrowHotColor;
        private System.Drawing.Color arrowPressedColor;
        private System.Drawing.Color dayNamesForeColor;
        private System.Drawing.Color dayNamesBackColor;
        private System.Drawing.Color weekNumbersForeColor;
        private System.Drawing.Color weekNumbersBackColor;
        private System.Drawing.Color weekNumbersSeparatorColor;
        private System.Drawing.Color currentDaysBackColor;
        private System.Drawing.Color currentDaysBorderColor;
        private System.Drawing.Color previousDaysBorderColor;
        private System.Drawing.Color nextDaysBorderColor;
        private System.Drawing.Color dayNamesBorderColor;
        private System.Drawing.Color weekNumbersBorderColor;
        private System.Drawing.Color boldedBorderColor;
        private System.Drawing.Color monthlyBoldedBorderColor;
        private System.Drawing.Color annuallyBoldedBorderColor;
        private System.Drawing.Color monthGradientStartColor;
        private System.Drawing.Color monthGradientEndColor;
        private System.Drawing.Color titleGradientStartColor;
        private System.Drawing.Color titleGradientEndColor;
        /// <summary>
        /// Off-screen bitmap sized to the client area, recreated by UpdateBuffer on each size
        /// change while the client area is non-empty.
        /// </summary>
        private BitmapCache buffer;
        private System.Drawing.Graphics bufferGraphics;
        private BackgroundStyle titleBackgroundStyle;
        /// <summary>
        /// BackgroundImage stretched to the client size, kept by UpdateBackgroundBitmap and
        /// disposed by the BackgroundImage setter when the image changes.
        /// </summary>
        private System.Drawing.Image backgroundBitmap;
        /// <summary>
        /// Image as passed to SetSelectionImage. selectionImage is the copy UpdateSelectionBitmap
        /// builds from it, as wide as the client area and as tall as the source.
        /// </summary>
        private System.Drawing.Image selectionImageSource;
        private System.Drawing.Image selectionImage;
        /// <summary>
        /// Month blocks indexed [row, column] and replaced wholesale by BuildMonths. Each WeekRow
        /// holds its 42 day cells, its week numbers and day names, and the bounds recorded when it
        /// was last painted.
        /// </summary>
        private WeekRow[,] months;
        /// <summary>
        /// Shared default for the today marker and the today menu image when no TodayImage is set.
        /// </summary>
        private static System.Drawing.Image defaultTodayImage;
        private System.Drawing.Image todayImage;
        /// <summary>
        /// Repeats ScrollFromArrow every 200 ms while an arrow is held. HandleMouseDown starts it
        /// and every HandleMouseUp stops it.
        /// </summary>
        private System.Windows.Forms.Timer scrollTimer;
        /// <summary>
        /// Which arrow the timer repeats; set on each arrow press before the timer starts.
        /// </summary>
        private HitArea2 scrollHit;
        private ThemedContextMenu monthMenu;
        private ThemedContextMenu todayMenu;
        /// <summary>
        /// Normal, Hot or Pressed for each arrow. UpdateArrowStates repaints an arrow only when its
        /// value changes.
        /// </summary>
        private ArrowState prevArrowState;
        private ArrowState nextArrowState;
        /// <summary>
        /// Arrow and today-link rectangles that HitTestCore checks before any month. They start
        /// empty, so nothing reports an arrow or today hit until they are set.
        /// </summary>
        private System.Drawing.Rectangle prevArrowBounds;
        private System.Drawing.Rectangle nextArrowBounds;
        private System.Drawing.Rectangle todayBounds;
        /// <summary>
        /// Month block whose name was last released on, stored just before the month menu opens.
        /// </summary>
        private WeekRow titleMonth;
        /// <summary>
        /// Text of the today menu item and the key by which FindTodayMenuItem and
        /// OnTodayMenuItemClick recognise it.
        /// </summary>
        private string todayMenuText;
        /// <summary>
        /// Requested first shown month. BuildMonths passes it through ClampDisplayStart and then
        /// uses only its year and month.
        /// </summary>
        private DateTime displayStart;
        /// <summary>
        /// Child up-down control laid over the title year by ShowYearEditor and hidden again on
        /// focus loss or an outside click.
        /// </summary>
        private YearUpDown yearEditor;
        private bool updatingYearEditor;
        /// <summary>
        /// Present only while the year editor is open. CloseYearEditorHook disposes it and clears
        /// the field.
        /// </summary>
        private global::J.MenuHookChain mouseHook;
        /// <summary>
        /// Delegate that MouseHookProc passes to Invoke so CloseYearEditorHook runs on the
        /// control's own thread.
        /// </summary>
        private ClosePopupCallback closePopupCallback;
        /// <summary>
        /// -1 means not measured. GetCellSize fills both together, and UpdateSize and EndInit reset
        /// both before measuring again.
        /// </summary>
        private int cachedCellWidth;
        private int cachedCellHeight;
        /// <summary>
        /// Month-sized off-screen bitmap that RepaintSelection reuses while the month block keeps
        /// the same width and height.
        /// </summary>
        private BitmapCache selectionBuffer;
        /// <summary>
        /// Edge that Shift+arrow last grew or shrank. ExtendSelection reads it to decide whether
        /// Left or Right moves the start or the end.
        /// </summary>
        private MonthPosition extendDirection;
        /// <summary>
        /// Direction of the last arrow key, set after every key. MoveSelection reads it to choose
        /// which edge of a multi-day selection to move from.
        /// </summary>
        private MonthPosition moveDirection;
        /// <summary>
        /// Cell under the mouse when a drag began; DragSelect measures all pointer movement from
        /// its bounds and date.
        /// </summary>
        private DayCell dragStartCell;
        /// <summary>
        /// Block that holds dragStartCell. It is non-null only between a left press on an in-range
        /// day and the next mouse up.
        /// </summary>
        private WeekRow dragMonth;

        /// <summary>
        /// Each add/remove accessor locks on the instance, so concurrent subscribers do not lose
        /// each other's delegate combinations.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddPropertyChanged(PropertyChangedHandler value)
        {
            // Delegate combination is not atomic, which is why the attribute locks the whole
            // method.
            this.propertyChanged += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemovePropertyChanged(PropertyChangedHandler value)
        {
            this.propertyChanged -= value;
        }

        /// <summary>
        /// DateChanged handlers run from UpdateSelection after both new bounds are already stored,
        /// so reading SelectionStart or SelectionEnd inside them gives the new range.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddDateChanged(DateRangeEventHandler value)
        {
            this.dateChanged += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveDateChanged(DateRangeEventHandler value)
        {
            this.dateChanged -= value;
        }

        /// <summary>
        /// DateSelected handlers are only called through OnDateSelected.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddDateSelected(DateRangeEventHandler value)
        {
            this.dateSelected += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveDateSelected(DateRangeEventHandler value)
        {
            this.dateSelected -= value;
        }

        /// <summary>
        /// DayMenuOpening handlers receive the month menu as sender data before ShowMonthMenu
        /// displays it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddDayMenuOpening(MenuOpeningHandler value)
        {
            this.dayMenuOpening += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveDayMenuOpening(MenuOpeningHandler value)
        {
            this.dayMenuOpening -= value;
        }

        /// <summary>
        /// TodayMenuOpening handlers receive the today menu before ShowTodayMenu fills in its text
        /// and image.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddTodayMenuOpening(MenuOpeningHandler value)
        {
            this.todayMenuOpening += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveTodayMenuOpening(MenuOpeningHandler value)
        {
            this.todayMenuOpening -= value;
        }

        /// <summary>
        /// Sets defaults that the ShouldSerialize/Reset pairs compare against. Changing one default
        /// here means changing the matching pair too, or the designer will persist or drop values
        /// wrongly.
        /// </summary>
        public MonthCalendarView()
        {
            // Starts true, so every property change repaints until the host turns
            // InvalidateOnChange off.
            this.invalidateOnChange = true;
            this.useSystemColors = true;
            // Starts empty so that the SetDimensions(1, 1) call further down sees a change and
            // runs UpdateSize and BuildMonths.
            this.calendarDimensions = Size.Empty;
            this.titlePadding = 4;
            this.footerPadding = 4;
            this.monthPadding = 4;
            this.showDaysSeparator = true;
            this.showFooterSeparator = true;
            this.showFooter = true;
            this.daysSeparatorWidth = 1;
            this.footerSeparatorWidth = 1;
            this.horizontalSpacing = 4;
            this.verticalSpacing = 4;
            this.dayNameStyle = DayNameStyle.Abbreviated;
            // One week by default: up to seven days, counting both ends, may be selected.
            this.maxSelectionCount = 7;
            this.todayDateSet = false;
            // Zero makes each arrow scroll by the number of visible months.
            this.scrollChange = 0;
            this.showTodayMarker = true;
            this.showWeekNumbers = false;
            this.showTitleBorder = true;
            this.titleBorderStyle = TitleBorderStyle.Single;
            this.titleBackgroundImage = null;
            this.todayPadding = 4;
            this.todayText = "Today";
            this.showWeekNumbersSeparator = false;
            this.weekNumbersSeparatorWidth = 1;
            this.dayNamesSpacing = 1;
            this.footerMargin = 10;
            this.cellSizeAdjustment = Size.Empty;
            this.showCurrentDaysBorder = false;
            this.showPreviousDaysBorder = false;
            this.showNextDaysBorder = false;
            this.showDayNamesBorder = false;
            this.showWeekNumbersBorder = false;
            this.daysBottomSpacing = 1;
            this.showDayNames = true;
            this.bottomMargin = 0;
            this.showPreviousMonthDays = true;
            this.showNextMonthDays = true;
            this.showMonthMenu = true;
            this.showTodayMenu = true;
            this.initializing = false;
            this.weekNumbersMargin = 0;
            this.showBoldedBorder = false;
            this.showMonthlyBoldedBorder = false;
            this.showAnnuallyBoldedBorder = false;
            this.titleAlignment = TitleAlignment.Top;
            this.titleSpacing = 0;
            this.selectionShape = SelectionShape.Ellipse;
            this.mouseDragSelection = true;
            this.titleGradientMode = LinearGradientMode.Horizontal;
            this.dimOutOfRangeDates = false;
            // Both fonts start as Control.DefaultFont, the same value ShouldSerializeTitleFont and
            // ShouldSerializeFooterFont compare against.
            this.titleFont = Control.DefaultFont;
            this.footerFont = Control.DefaultFont;
            // Today is both the marker date and the single selected day, which is the default
            // ShouldSerializeSelectionRange tests for.
            this.todayDate = DateTime.Now.Date;
            // Instance limits start at the static defaults, so ShouldSerializeMinDate and
            // ShouldSerializeMaxDate report false for a new control.
            this.minDate = defaultMinDate;
            this.maxDate = defaultMaxDate;
            this.selectionStart = DateTime.Now.Date;
            this.selectionEnd = DateTime.Now.Date;
            // The three bolded lists start empty, so their ShouldSerialize methods return false
            // until dates are added.
            this.annuallyBoldedDates = new ArrayList();
            this.boldedDates = new ArrayList();
            this.monthlyBoldedDates = new ArrayList();
            // Each non-empty colour default below is also a value OnSystemColorsChanged writes
            // back while UseSystemColors is on.
            this.backColor = SystemColors.Window;
            this.foreColor = SystemColors.ControlText;
            this.selectionForeColor = SystemColors.Window;
            this.selectionBackColor = SystemColors.ActiveCaption;
            this.arrowBackColor = SystemColors.Control;
            this.titleForeColor = SystemColors.ControlText;
            this.titleBackColor = ColorUtility.GetTitleBackColor();
            this.footerForeColor = SystemColors.ControlText;
            // Empty colours carry alpha 0. Fills with them paint nothing visible, and the gradient
            // and border code tests for Empty before drawing.
            this.footerBackColor = System.Drawing.Color.Empty;
            this.footerSeparatorColor = SystemColors.ControlText;
            this.daysSeparatorColor = SystemColors.ControlText;
            this.previousDaysForeColor = SystemColors.GrayText;
            this.previousDaysBackColor = System.Drawing.Color.Empty;
            this.nextDaysForeColor = SystemColors.GrayText;
            this.nextDaysBackColor = System.Drawing.Color.Empty;
            this.annuallyBoldedForeColor = System.Drawing.Color.Empty;
            this.annuallyBoldedBackColor = System.Drawing.Color.Empty;
            this.monthlyBoldedForeColor = System.Drawing.Color.Empty;
            this.monthlyBoldedBackColor = System.Drawing.Color.Empty;
            this.boldedForeColor = System.Drawing.Color.Empty;
            this.boldedBackColor = System.Drawing.Color.Empty;
            this.titleBorderColor = SystemColors.ControlDark;
            this.arrowBorderColor = ControlPaint.Dark(SystemColors.ActiveCaption);
            this.arrowColor = SystemColors.Highlight;
            this.arrowHotColor = ColorUtility.GetHighlightBackColor();
            this.arrowPressedColor = ColorUtility.GetHighlightBorderColor();
            this.dayNamesForeColor = SystemColors.Highlight;
            this.dayNamesBackColor = System.Drawing.Color.Empty;
            this.weekNumbersForeColor = SystemColors.Highlight;
            this.weekNumbersBackColor = System.Drawing.Color.Empty;
            this.weekNumbersSeparatorColor = SystemColors.ControlText;
            this.currentDaysBackColor = System.Drawing.Color.Empty;
            this.currentDaysBorderColor = SystemColors.ControlText;
            this.previousDaysBorderColor = SystemColors.ControlText;
            this.nextDaysBorderColor = SystemColors.ControlText;
            this.dayNamesBorderColor = SystemColors.ControlText;
            this.weekNumbersBorderColor = SystemColors.ControlText;
            this.boldedBorderColor = SystemColors.ControlText;
            this.monthlyBoldedBorderColor = SystemColors.ControlText;
            this.annuallyBoldedBorderColor = SystemColors.ControlText;
            this.monthGradientStartColor = System.Drawing.Color.Empty;
            this.monthGradientEndColor = System.Drawing.Color.Empty;
            this.titleGradientStartColor = System.Drawing.Color.White;
            this.titleGradientEndColor = ControlPaint.Light(SystemColors.ActiveCaption);
            // No off-screen buffer until the first size change with a non-empty client area
            // reaches UpdateBuffer.
            this.buffer = null;
            this.bufferGraphics = null;
            this.titleBackgroundStyle = BackgroundStyle.Gradient;
            this.scrollTimer = new System.Windows.Forms.Timer();
            // Placeholder until an arrow press stores the real arrow; the timer is not running
            // before that.
            this.scrollHit = HitArea2.PrevArrow;
            this.monthMenu = new ThemedContextMenu();
            this.todayMenu = new ThemedContextMenu();
            this.prevArrowState = ArrowState.Normal;
            this.nextArrowState = ArrowState.Normal;
            // Empty arrow and today rectangles contain no point, so hit tests fall through to the
            // months until these are set.
            this.prevArrowBounds = System.Drawing.Rectangle.Empty;
            this.nextArrowBounds = System.Drawing.Rectangle.Empty;
            this.todayBounds = System.Drawing.Rectangle.Empty;
            this.titleMonth = null;
            this.todayMenuText = "Go to today";
            // The first shown month is the current one; only its year and month matter to
            // BuildMonths.
            this.displayStart = DateTime.Today.Date;
            this.yearEditor = new YearUpDown();
            this.updatingYearEditor = false;
            this.closePopupCallback = null;
            // -1 marks the cell size as not yet measured, so the first GetCellSize call measures
            // it.
            this.cachedCellWidth = -1;
            this.cachedCellHeight = -1;
            this.selectionBuffer = null;
            // No direction yet, so the first Shift+Left or Shift+Right on a single day decides the
            // extend edge.
            this.extendDirection = MonthPosition.None;
            this.moveDirection = MonthPosition.None;
            // UserPaint with AllPaintingInWmPaint and DoubleBuffer lets OnPaint draw the whole
            // control without flicker. ResizeRedraw repaints on every size change because layout
            // depends on client size.
            base.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            DateTimeFormatInfo currentInfo = DateTimeFormatInfo.CurrentInfo;
            // The first column follows the current culture until FirstDayOfWeek is set.
            this.firstDayOfWeek = currentInfo.FirstDayOfWeek;
            // The static default is overwritten by every new instance with the current culture's
            // value. ShouldSerializeFirstDayOfWeek compares against that value.
            defaultFirstDayOfWeek = currentInfo.FirstDayOfWeek;
            // A 1x1 placeholder, so that months[0,0] exists before SetDimensions and BuildMonths
            // run.
            this.months = new WeekRow[1, 1];
            // Sets dimensions after the placeholder, so UpdateSize and BuildMonths always have a
            // grid to work on.
            this.SetDimensions(1, 1);
            // Each timer tick repeats the last arrow scroll through OnScrollTimerTick.
            this.scrollTimer.Tick += new EventHandler(this.OnScrollTimerTick);
            // 200 ms between repeats, the value of ScrollInterval.
            this.scrollTimer.Interval = 200;
            // The item text must equal todayMenuText. FindTodayMenuItem and OnTodayMenuItemClick
            // locate the item by text, not by reference.
            OwnerDrawMenuItem todayItem = new OwnerDrawMenuItem("Go to today");
            // A click on this item reaches OnTodayMenuItemClick, which compares the item text with
            // todayMenuText before moving to today.
            todayItem.AddClick(new EventHandler(this.OnTodayMenuItemClick));
            this.todayMenu.GetItems().Add(todayItem);
            DateTimeFormatInfo dateTimeFormatInfo2 = DateTimeFormatInfo.CurrentInfo;
            string[] monthNames = dateTimeFormatInfo2.MonthNames;
            // MonthNames always has 13 entries, and the last is empty in 12-month calendars, so
            // only the first twelve become menu items.
            for (int i = 0; i < (monthNames.Length - 1); i++)
            {
                // Names come from the current culture at construction; a later culture change does
                // not rename the items.
                string name = monthNames[i];
                OwnerDrawMenuItem monthItem = new OwnerDrawMenuItem(name);
                // Every month item shares one click handler, which receives the clicked item as
                // sender.
                monthItem.AddClick(new EventHandler(this.OnMonthMenuItemClick));
                this.monthMenu.GetItems().Add(monthItem);
            }
            // The year editor is created as a hidden child up front, so ShowYearEditor only has to
            // position and show it.
            base.Controls.Add(this.yearEditor);
            // Creates the editor's window handle now, while it is still a hidden child, so later
            // handle comparisons have a handle to compare.
            this.yearEditor.CreateControl();
            this.yearEditor.Visible = false;
            this.yearEditor.SetAutoHide(true);
            // Losing focus to anything outside the editor hides it and removes the mouse hook, see
            // OnYearEditorLostFocus.
            this.yearEditor.LostFocus += new EventHandler(this.OnYearEditorLostFocus);
            // updatingYearEditor is raised while ShowYearEditor assigns the range and starting
            // value, so those assignments can be told apart from user changes.
            this.yearEditor.ValueChanged += new EventHandler(this.OnYearEditorValueChanged);
            // Stored as a delegate so MouseHookProc can marshal hook removal onto the UI thread
            // through Invoke.
            this.closePopupCallback = new ClosePopupCallback(this.CloseYearEditorHook);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // With AllPaintingInWmPaint set, OnPaintBackground has already cleared the surface, so
            // the calendar draws over it.
            base.OnPaint(pe);
            // Painting also records the month, title and cell bounds that later hit tests and
            // partial repaints read, so those only become valid after a paint.
            this.PaintCalendar(pe.Graphics);
        }

        /// <summary>
        /// Clears to the parent's back colour, or to Control colour when there is no parent, so
        /// area not covered by month drawing blends with the container.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            System.Drawing.Color parentColor = SystemColors.Control;
            Control parent = base.Parent;
            if (parent != null)
            {
                parentColor = base.Parent.BackColor;
            }
            // The clear covers the whole surface; base.OnPaintBackground then paints BackColor and
            // any BackgroundImage over it.
            pevent.Graphics.Clear(parentColor);
            base.OnPaintBackground(pevent);
        }

        /// <summary>
        /// Only the colours that default to system colours are refreshed. Colours that default to
        /// Empty are left as set.
        /// </summary>
        protected override void OnSystemColorsChanged(System.EventArgs e)
        {
            // The base raises SystemColorsChanged first, so its handlers still see the old field
            // values.
            base.OnSystemColorsChanged(e);
            if (this.useSystemColors)
            {
                // Fields are written directly, so none of these changes raises PropertyChanged;
                // the repaint comes from the system colour change itself.
                this.backColor = SystemColors.Window;
                this.foreColor = SystemColors.ControlText;
                this.selectionForeColor = SystemColors.Window;
                this.selectionBackColor = SystemColors.ActiveCaption;
                this.arrowBackColor = SystemColors.Control;
                this.titleForeColor = SystemColors.ControlText;
                this.titleBackColor = ColorUtility.GetTitleBackColor();
                this.footerForeColor = SystemColors.ControlText;
                this.footerSeparatorColor = SystemColors.ControlText;
                this.daysSeparatorColor = SystemColors.ControlText;
                this.previousDaysForeColor = SystemColors.GrayText;
                this.nextDaysForeColor = SystemColors.GrayText;
                this.titleBorderColor = SystemColors.ControlDark;
                this.arrowBorderColor = ControlPaint.Dark(SystemColors.ActiveCaption);
                this.arrowColor = SystemColors.Highlight;
                this.arrowHotColor = ColorUtility.GetHighlightBackColor();
                this.arrowPressedColor = ColorUtility.GetHighlightBorderColor();
                this.dayNamesForeColor = SystemColors.Highlight;
                this.weekNumbersForeColor = SystemColors.Highlight;
                this.weekNumbersSeparatorColor = SystemColors.ControlText;
                this.currentDaysBorderColor = SystemColors.ControlText;
                this.previousDaysBorderColor = SystemColors.ControlText;
                this.nextDaysBorderColor = SystemColors.ControlText;
                this.dayNamesBorderColor = SystemColors.ControlText;
                this.weekNumbersBorderColor = SystemColors.ControlText;
                this.boldedBorderColor = SystemColors.ControlText;
                this.monthlyBoldedBorderColor = SystemColors.ControlText;
                this.annuallyBoldedBorderColor = SystemColors.ControlText;
                this.titleGradientStartColor = System.Drawing.Color.White;
                this.titleGradientEndColor = ControlPaint.Light(SystemColors.ActiveCaption);
            }
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            // All three caches are sized to the client area, so each is rebuilt when the control's
            // size changes.
            this.UpdateBackgroundBitmap();
            this.UpdateSelectionBitmap();
            this.UpdateBuffer();
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (base.Visible)
            {
                // Becoming visible recomputes the layout, which may set a new Size, and then
                // repaints.
                this.UpdateSize();
                base.Invalidate();
            }
        }

        /// <summary>
        /// Shift plus an arrow key (37 to 40) is taken here; every other key goes to the base.
        /// Shift is stripped so HandleArrowKey sees the bare key code; it reads Shift itself from
        /// Control.ModifierKeys.
        /// </summary>
        protected override bool ProcessDialogKey(Keys key)
        {
            if (((key & Keys.Shift) != Keys.None) && ((key & ~Keys.Shift) >= Keys.Left) && ((key & ~Keys.Shift) <= Keys.Down))
            {
                // HandleArrowKey compares the bare key code with Left, Up, Right and Down, so the
                // Shift bit has to be removed first.
                key &= ~Keys.Shift;
                this.HandleArrowKey(key);
                return true;
            }
            return base.ProcessDialogKey(key);
        }

        /// <summary>
        /// Arrows and Shift are treated as input keys so they arrive in OnKeyDown instead of moving
        /// focus to another control.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            // True for the five keys listed; every other key is left to the base decision.
            bool isInput = true;
            switch (keyData)
            {
                case Keys.ShiftKey:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return isInput;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Either extends a drag selection or updates the arrow hover states, see
            // HandleMouseMove.
            this.HandleMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus on click so the later arrow keys reach this control.
            base.Focus();
            this.HandleMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Stops the arrow repeat and ends any drag before the menu logic runs, see
            // HandleMouseUp.
            this.HandleMouseUp(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            // Passes (-1, -1), which lies outside every month, so the arrow state code treats the
            // pointer as gone and resets hot arrows.
            this.HandleMouseLeave(new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Plain arrow keys arrive here because IsInputKey accepts them; HandleArrowKey still
            // reads Shift from Control.ModifierKeys itself.
            this.HandleArrowKey(e.KeyCode);
        }

        /// <summary>
        /// Handlers receive the current month menu and may replace it. The menu is shown only if
        /// ShowMonthMenu is on, even when a handler ran.
        /// </summary>
        protected virtual void OnDayMenuOpening(Point pt)
        {
            if (this.dayMenuOpening != null)
            {
                ThemedContextMenu menu = this.monthMenu;
                // Handlers run in subscription order and all receive the same menu instance.
                this.dayMenuOpening(this, menu);
                if (menu != null)
                {
                    this.monthMenu = menu;
                }
            }
            // The menu appears at the release point, in client coordinates of this control.
            if (this.showMonthMenu)
            {
                this.ShowMonthMenu(pt);
            }
        }

        /// <summary>
        /// Same pattern as the month menu: handlers may swap the menu before it is shown, and
        /// ShowTodayMenu gates the display.
        /// </summary>
        protected virtual void OnTodayMenuOpening(Point pt)
        {
            if (this.todayMenuOpening != null)
            {
                ThemedContextMenu menu = this.todayMenu;
                this.todayMenuOpening(this, menu);
                if (menu != null)
                {
                    this.todayMenu = menu;
                }
            }
            if (this.showTodayMenu)
            {
                this.ShowTodayMenu(pt);
            }
        }

        /// <summary>
        /// Every property setter funnels through here. The redraw happens only while
        /// InvalidateOnChange is true, so batch updates can switch it off.
        /// </summary>
        protected virtual void OnPropertyChanged(CalendarProperty property)
        {
            if (this.propertyChanged != null)
            {
                // Listeners are notified before the repaint is requested, so they run even while
                // InvalidateOnChange is off.
                this.propertyChanged((object)this, property);
            }
            // Read through the getter, so a change of InvalidateOnChange itself repaints only when
            // the new value is true.
            if (this.GetInvalidateOnChange())
            {
                base.Invalidate();
            }
        }

        protected virtual void OnDateChanged(DateRangeEventArgs drevent)
        {
            if (this.dateChanged != null)
            {
                this.dateChanged((object)this, drevent);
            }
        }

        protected virtual void OnDateSelected(DateRangeEventArgs drevent)
        {
            if (this.dateSelected != null)
            {
                this.dateSelected((object)this, drevent);
            }
        }

        public bool GetDimOutOfRangeDates()
        {
            return this.dimOutOfRangeDates;
        }

        public void SetDimOutOfRangeDates(bool value)
        {
            // Equal values return early, so neither the event nor a repaint happens.
            if (this.dimOutOfRangeDates != value)
            {
                this.dimOutOfRangeDates = value;
                this.OnPropertyChanged(CalendarProperty.DimOutOfRangeDates);
            }
        }

        public LinearGradientMode GetTitleGradientMode()
        {
            return this.titleGradientMode;
        }

        public void SetTitleGradientMode(LinearGradientMode value)
        {
            if (this.titleGradientMode != value)
            {
                // Only the title background uses this mode; DrawMonthBackground always uses a
                // horizontal gradient.
                this.titleGradientMode = value;
                this.OnPropertyChanged(CalendarProperty.TitleGradientMode);
            }
        }

        public bool GetMouseDragSelection()
        {
            return this.mouseDragSelection;
        }

        public void SetMouseDragSelection(bool value)
        {
            if (this.mouseDragSelection != value)
            {
                this.mouseDragSelection = value;
                this.OnPropertyChanged(CalendarProperty.MouseDragSelection);
            }
        }

        public SelectionShape GetSelectionShape()
        {
            return this.selectionShape;
        }

        public void SetSelectionShape(SelectionShape value)
        {
            if (this.selectionShape != value)
            {
                // Read by DrawDays when there is no selection image: Ellipse fills an ellipse and
                // Rectangle fills the whole cell.
                this.selectionShape = value;
                this.OnPropertyChanged(CalendarProperty.SelectionShape);
            }
        }

        public int GetTitleSpacing()
        {
            return this.titleSpacing;
        }

        /// <summary>
        /// Negative values are ignored without an error, as in the other spacing setters. The
        /// layout is resized before listeners are told.
        /// </summary>
        public void SetTitleSpacing(int value)
        {
            if ((this.titleSpacing != value) && (value >= 0))
            {
                this.titleSpacing = value;
                // UpdateSize runs before the event, so listeners already see the new Size.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.TitleSpacing);
            }
        }

        public TitleAlignment GetTitleAlignment()
        {
            return this.titleAlignment;
        }

        public void SetTitleAlignment(TitleAlignment value)
        {
            if (this.titleAlignment != value)
            {
                // Alignment changes only where the title text and year editor sit, not any height,
                // so no resize is needed.
                this.titleAlignment = value;
                this.OnPropertyChanged(CalendarProperty.TitleAlignment);
            }
        }

        public System.Drawing.Color GetAnnuallyBoldedBorderColor()
        {
            return this.annuallyBoldedBorderColor;
        }

        public void SetAnnuallyBoldedBorderColor(System.Drawing.Color value)
        {
            if (this.annuallyBoldedBorderColor != value)
            {
                this.annuallyBoldedBorderColor = value;
                this.OnPropertyChanged(CalendarProperty.AnnuallyBoldedBorderColor);
            }
        }

        private bool ShouldSerializeAnnuallyBoldedBorderColor()
        {
            // Serialized only when different from the constructor default.
            return (this.annuallyBoldedBorderColor != SystemColors.ControlText);
        }

        private void ResetAnnuallyBoldedBorderColor()
        {
            // Goes through the setter, so resetting raises PropertyChanged and repaints like a
            // normal change.
            this.SetAnnuallyBoldedBorderColor(SystemColors.ControlText);
        }

        public bool GetShowAnnuallyBoldedBorder()
        {
            return this.showAnnuallyBoldedBorder;
        }

        public void SetShowAnnuallyBoldedBorder(bool value)
        {
            if (this.showAnnuallyBoldedBorder != value)
            {
                this.showAnnuallyBoldedBorder = value;
                this.OnPropertyChanged(CalendarProperty.ShowAnnuallyBoldedBorder);
            }
        }

        public System.Drawing.Color GetMonthlyBoldedBorderColor()
        {
            return this.monthlyBoldedBorderColor;
        }

        public void SetMonthlyBoldedBorderColor(System.Drawing.Color value)
        {
            if (this.monthlyBoldedBorderColor != value)
            {
                this.monthlyBoldedBorderColor = value;
                this.OnPropertyChanged(CalendarProperty.MonthlyBoldedBorderColor);
            }
        }

        private bool ShouldSerializeMonthlyBoldedBorderColor()
        {
            return (this.monthlyBoldedBorderColor != SystemColors.ControlText);
        }

        private void ResetMonthlyBoldedBorderColor()
        {
            this.SetMonthlyBoldedBorderColor(SystemColors.ControlText);
        }

        public bool GetShowMonthlyBoldedBorder()
        {
            return this.showMonthlyBoldedBorder;
        }

        public void SetShowMonthlyBoldedBorder(bool value)
        {
            if (this.showMonthlyBoldedBorder != value)
            {
                this.showMonthlyBoldedBorder = value;
                this.OnPropertyChanged(CalendarProperty.ShowMonthlyBoldedBorder);
            }
        }

        public System.Drawing.Color GetBoldedBorderColor()
        {
            return this.boldedBorderColor;
        }

        public void SetBoldedBorderColor(System.Drawing.Color value)
        {
            if (this.boldedBorderColor != value)
            {
                this.boldedBorderColor = value;
                this.OnPropertyChanged(CalendarProperty.BoldedBorderColor);
            }
        }

        private bool ShouldSerializeBoldedBorderColor()
        {
            return (this.boldedBorderColor != SystemColors.ControlText);
        }

        private void ResetBoldedBorderColor()
        {
            this.SetBoldedBorderColor(SystemColors.ControlText);
        }

        public bool GetShowBoldedBorder()
        {
            return this.showBoldedBorder;
        }

        public void SetShowBoldedBorder(bool value)
        {
            if (this.showBoldedBorder != value)
            {
                this.showBoldedBorder = value;
                this.OnPropertyChanged(CalendarProperty.ShowBoldedBorder);
            }
        }

        public int GetWeekNumbersMargin()
        {
            return this.weekNumbersMargin;
        }

        public void SetWeekNumbersMargin(int value)
        {
            if ((this.weekNumbersMargin != value) && (value >= 0))
            {
                this.weekNumbersMargin = value;
                // The margin enters the month width in GetMonthBounds, hence the resize before
                // notifying.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.WeekNumbersMargin);
            }
        }

        public YearUpDown GetYearEditor()
        {
            // Returns the live child control, so changes made through it act on the editor the
            // calendar shows.
            return this.yearEditor;
        }

        public ThemedContextMenu GetMonthMenu()
        {
            // Returns the live menu; the month names were added to it in the constructor.
            return this.monthMenu;
        }

        public ThemedContextMenu GetTodayMenu()
        {
            return this.todayMenu;
        }

        public bool GetShowMonthMenu()
        {
            return this.showMonthMenu;
        }

        public void SetShowMonthMenu(bool value)
        {
            if (this.showMonthMenu != value)
            {
                this.showMonthMenu = value;
                this.OnPropertyChanged(CalendarProperty.ShowMonthMenu);
            }
        }

        public bool GetShowTodayMenu()
        {
            return this.showTodayMenu;
        }

        public void SetShowTodayMenu(bool value)
        {
            if (this.showTodayMenu != value)
            {
                this.showTodayMenu = value;
                this.OnPropertyChanged(CalendarProperty.ShowTodayMenu);
            }
        }

        public string GetTodayMenuText()
        {
            return this.todayMenuText;
        }

        /// <summary>
        /// Null is stored as an empty string, so the Today menu lookup by text never compares
        /// against null.
        /// </summary>
        public void SetTodayMenuText(string value)
        {
            if (this.todayMenuText != value)
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                this.todayMenuText = value;
                this.OnPropertyChanged(CalendarProperty.TodayMenuText);
            }
        }

        private bool ShouldSerializeTodayMenuText()
        {
            // The literal must equal DefaultTodayMenuText and the text the constructor gives the
            // menu item.
            return (this.todayMenuText != "Go to today");
        }

        private void ResetTodayMenuText()
        {
            this.SetTodayMenuText("Go to today");
        }

        public bool GetShowPreviousMonthDays()
        {
            return this.showPreviousMonthDays;
        }

        public void SetShowPreviousMonthDays(bool value)
        {
            if (this.showPreviousMonthDays != value)
            {
                this.showPreviousMonthDays = value;
                this.OnPropertyChanged(CalendarProperty.ShowPreviousMonthDays);
            }
        }

        public bool GetShowNextMonthDays()
        {
            return this.showNextMonthDays;
        }

        public void SetShowNextMonthDays(bool value)
        {
            if (this.showNextMonthDays != value)
            {
                this.showNextMonthDays = value;
                this.OnPropertyChanged(CalendarProperty.ShowNextMonthDays);
            }
        }

        public int GetBottomMargin()
        {
            return this.bottomMargin;
        }

        public void SetBottomMargin(int value)
        {
            if ((this.bottomMargin != value) && (value >= 0))
            {
                this.bottomMargin = value;
                // The bottom margin enters the month height, hence the resize.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.BottomMargin);
            }
        }

        public bool GetShowDayNames()
        {
            return this.showDayNames;
        }

        public void SetShowDayNames(bool value)
        {
            if (this.showDayNames != value)
            {
                this.showDayNames = value;
                // Hiding day names removes one cell height plus one vertical gap from the month
                // height, so the control is resized.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.ShowDayNames);
            }
        }

        public int GetDaysBottomSpacing()
        {
            return this.daysBottomSpacing;
        }

        public void SetDaysBottomSpacing(int value)
        {
            if ((this.daysBottomSpacing != value) && (value >= 0))
            {
                this.daysBottomSpacing = value;
                // The spacing below the day grid enters the month height, hence the resize.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.DaysBottomSpacing);
            }
        }

        public bool GetShowDayNamesBorder()
        {
            return this.showDayNamesBorder;
        }

        public void SetShowDayNamesBorder(bool value)
        {
            if (this.showDayNamesBorder != value)
            {
                this.showDayNamesBorder = value;
                this.OnPropertyChanged(CalendarProperty.ShowDayNamesBorder);
            }
        }

        public System.Drawing.Color GetDayNamesBorderColor()
        {
            return this.dayNamesBorderColor;
        }

        public void SetDayNamesBorderColor(System.Drawing.Color value)
        {
            if (this.dayNamesBorderColor != value)
            {
                this.dayNamesBorderColor = value;
                this.OnPropertyChanged(CalendarProperty.DayNamesBorderColor);
            }
        }

        private bool ShouldSerializeDayNamesBorderColor()
        {
            return (this.dayNamesBorderColor != SystemColors.ControlText);
        }

        private void ResetDayNamesBorderColor()
        {
            this.SetDayNamesBorderColor(SystemColors.ControlText);
        }

        public bool GetShowWeekNumbersBorder()
        {
            return this.showWeekNumbersBorder;
        }

        public void SetShowWeekNumbersBorder(bool value)
        {
            if (this.showWeekNumbersBorder != value)
            {
                this.showWeekNumbersBorder = value;
                this.OnPropertyChanged(CalendarProperty.ShowWeekNumbersBorder);
            }
        }

        public System.Drawing.Color GetWeekNumbersBorderColor()
        {
            return this.weekNumbersBorderColor;
        }

        public void SetWeekNumbersBorderColor(System.Drawing.Color value)
        {
            if (this.weekNumbersBorderColor != value)
            {
                this.weekNumbersBorderColor = value;
                this.OnPropertyChanged(CalendarProperty.WeekNumbersBorderColor);
            }
        }

        private bool ShouldSerializeWeekNumbersBorderColor()
        {
            return (this.weekNumbersBorderColor != SystemColors.ControlText);
        }

        private void ResetWeekNumbersBorderColor()
        {
            this.SetWeekNumbersBorderColor(SystemColors.ControlText);
        }

        public bool GetShowNextDaysBorder()
        {
            return this.showNextDaysBorder;
        }

        public void SetShowNextDaysBorder(bool value)
        {
            if (this.showNextDaysBorder != value)
            {
                this.showNextDaysBorder = value;
                this.OnPropertyChanged(CalendarProperty.ShowNextDaysBorder);
            }
        }

        public System.Drawing.Color GetNextDaysBorderColor()
        {
            return this.nextDaysBorderColor;
        }

        public void SetNextDaysBorderColor(System.Drawing.Color value)
        {
            if (this.nextDaysBorderColor != value)
            {
                this.nextDaysBorderColor = value;
                this.OnPropertyChanged(CalendarProperty.NextDaysBorderColor);
            }
        }

        private bool ShouldSerializeNextDaysBorderColor()
        {
            return (this.nextDaysBorderColor != SystemColors.ControlText);
        }

        private void ResetNextDaysBorderColor()
        {
            this.SetNextDaysBorderColor(SystemColors.ControlText);
        }

        public bool GetShowPreviousDaysBorder()
        {
            return this.showPreviousDaysBorder;
        }

        public void SetShowPreviousDaysBorder(bool value)
        {
            if (this.showPreviousDaysBorder != value)
            {
                this.showPreviousDaysBorder = value;
                this.OnPropertyChanged(CalendarProperty.ShowPreviousDaysBorder);
            }
        }

        public System.Drawing.Color GetPreviousDaysBorderColor()
        {
            return this.previousDaysBorderColor;
        }

        public void SetPreviousDaysBorderColor(System.Drawing.Color value)
        {
            if (this.previousDaysBorderColor != value)
            {
                this.previousDaysBorderColor = value;
                this.OnPropertyChanged(CalendarProperty.PreviousDaysBorderColor);
            }
        }

        private bool ShouldSerializePreviousDaysBorderColor()
        {
            return (this.previousDaysBorderColor != SystemColors.ControlText);
        }

        private void ResetPreviousDaysBorderColor()
        {
            this.SetPreviousDaysBorderColor(SystemColors.ControlText);
        }

        public System.Drawing.Color GetCurrentDaysBorderColor()
        {
            return this.currentDaysBorderColor;
        }

        public void SetCurrentDaysBorderColor(System.Drawing.Color value)
        {
            if (this.currentDaysBorderColor != value)
            {
                this.currentDaysBorderColor = value;
                this.OnPropertyChanged(CalendarProperty.CurrentDaysBorderColor);
            }
        }

        private bool ShouldSerializeCurrentDaysBorderColor()
        {
            return (this.currentDaysBorderColor != SystemColors.ControlText);
        }

        private void ResetCurrentDaysBorderColor()
        {
            this.SetCurrentDaysBorderColor(SystemColors.ControlText);
        }

        public bool GetShowCurrentDaysBorder()
        {
            return this.showCurrentDaysBorder;
        }

        public void SetShowCurrentDaysBorder(bool value)
        {
            if (this.showCurrentDaysBorder != value)
            {
                this.showCurrentDaysBorder = value;
                this.OnPropertyChanged(CalendarProperty.ShowCurrentDaysBorder);
            }
        }

        public Size GetCellSizeAdjustment()
        {
            return this.cellSizeAdjustment;
        }

        /// <summary>
        /// Compares width and height directly. Any change clears the cached cell size through
        /// UpdateSize.
        /// </summary>
        public void SetCellSizeAdjustment(Size value)
        {
            if ((this.cellSizeAdjustment.Width != value.Width) || (this.cellSizeAdjustment.Height != value.Height))
            {
                this.cellSizeAdjustment = value;
                // Any adjustment changes the cell size, and UpdateSize clears the cached size
                // before measuring again.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.CellSizeAdjustment);
            }
        }

        private bool ShouldSerializeCellSizeAdjustment()
        {
            // Size.Empty is 0 x 0, the constructor default.
            return (this.cellSizeAdjustment != Size.Empty);
        }

        private void ResetCellSizeAdjustment()
        {
            this.SetCellSizeAdjustment(Size.Empty);
        }

        public int GetFooterMargin()
        {
            return this.footerMargin;
        }

        public void SetFooterMargin(int value)
        {
            if ((this.footerMargin != value) && (value >= 0))
            {
                this.footerMargin = value;
                // Only the setter is shown storing it; the month height in GetMonthBounds does not
                // include it, so no resize happens here.
                this.OnPropertyChanged(CalendarProperty.FooterMargin);
            }
        }

        public int GetDayNamesSpacing()
        {
            return this.dayNamesSpacing;
        }

        public void SetDayNamesSpacing(int value)
        {
            if ((this.dayNamesSpacing != value) && (value >= 0))
            {
                this.dayNamesSpacing = value;
                this.OnPropertyChanged(CalendarProperty.DayNamesSpacing);
            }
        }

        public bool GetShowWeekNumbersSeparator()
        {
            return this.showWeekNumbersSeparator;
        }

        public void SetShowWeekNumbersSeparator(bool value)
        {
            if (this.showWeekNumbersSeparator != value)
            {
                this.showWeekNumbersSeparator = value;
                // The separator width enters the month width when week numbers are on, hence the
                // resize.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.ShowWeekNumbersSeparator);
            }
        }

        public int GetWeekNumbersSeparatorWidth()
        {
            return this.weekNumbersSeparatorWidth;
        }

        /// <summary>
        /// Zero and negative widths are ignored. A separator pen needs a positive width.
        /// </summary>
        public void SetWeekNumbersSeparatorWidth(int value)
        {
            if ((this.weekNumbersSeparatorWidth != value) && (value > 0))
            {
                this.weekNumbersSeparatorWidth = value;
                // A wider separator widens every month block when week numbers are on, hence the
                // resize.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.WeekNumbersSeparatorWidth);
            }
        }

        public System.Drawing.Color GetWeekNumbersSeparatorColor()
        {
            return this.weekNumbersSeparatorColor;
        }

        public void SetWeekNumbersSeparatorColor(System.Drawing.Color value)
        {
            if (this.weekNumbersSeparatorColor != value)
            {
                this.weekNumbersSeparatorColor = value;
                this.OnPropertyChanged(CalendarProperty.WeekNumbersSeparatorColor);
            }
        }

        private bool ShouldSerializeWeekNumbersSeparatorColor()
        {
            return (this.weekNumbersSeparatorColor != SystemColors.ControlText);
        }

        private void ResetWeekNumbersSeparatorColor()
        {
            this.SetWeekNumbersSeparatorColor(SystemColors.ControlText);
        }

        public System.Drawing.Color GetCurrentDaysBackColor()
        {
            return this.currentDaysBackColor;
        }

        public void SetCurrentDaysBackColor(System.Drawing.Color value)
        {
            if (this.currentDaysBackColor != value)
            {
                this.currentDaysBackColor = value;
                this.OnPropertyChanged(CalendarProperty.CurrentDaysBackColor);
            }
        }

        private bool ShouldSerializeCurrentDaysBackColor()
        {
            // Empty is the constructor default, so only an explicit colour is serialized.
            return (this.currentDaysBackColor != System.Drawing.Color.Empty);
        }

        private void ResetCurrentDaysBackColor()
        {
            this.SetCurrentDaysBackColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetWeekNumbersForeColor()
        {
            return this.weekNumbersForeColor;
        }

        public void SetWeekNumbersForeColor(System.Drawing.Color value)
        {
            if (this.weekNumbersForeColor != value)
            {
                this.weekNumbersForeColor = value;
                this.OnPropertyChanged(CalendarProperty.WeekNumbersForeColor);
            }
        }

        private bool ShouldSerializeWeekNumbersForeColor()
        {
            return (this.weekNumbersForeColor != SystemColors.Highlight);
        }

        private void ResetWeekNumbersForeColor()
        {
            this.SetWeekNumbersForeColor(SystemColors.Highlight);
        }

        public System.Drawing.Color GetWeekNumbersBackColor()
        {
            return this.weekNumbersBackColor;
        }

        public void SetWeekNumbersBackColor(System.Drawing.Color value)
        {
            if (this.weekNumbersBackColor != value)
            {
                this.weekNumbersBackColor = value;
                this.OnPropertyChanged(CalendarProperty.WeekNumbersBackColor);
            }
        }

        private bool ShouldSerializeWeekNumbersBackColor()
        {
            return (this.weekNumbersBackColor != System.Drawing.Color.Empty);
        }

        private void ResetWeekNumbersBackColor()
        {
            this.weekNumbersBackColor = System.Drawing.Color.Empty;
        }

        public string GetTodayText()
        {
            return this.todayText;
        }

        public void SetTodayText(string value)
        {
            if (this.todayText != value)
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                this.todayText = value;
                this.OnPropertyChanged(CalendarProperty.TodayText);
            }
        }

        private bool ShouldSerializeTodayText()
        {
            return (this.todayText != "Today");
        }

        private void ResetTodayText()
        {
            this.SetTodayText("Today");
        }

        public int GetTodayPadding()
        {
            return this.todayPadding;
        }

        public void SetTodayPadding(int value)
        {
            if ((this.todayPadding != value) && (value >= 0))
            {
                this.todayPadding = value;
                this.OnPropertyChanged(CalendarProperty.TodayPadding);
            }
        }

        public System.Drawing.Image GetTodayImage()
        {
            return this.todayImage;
        }

        public void SetTodayImage(System.Drawing.Image value)
        {
            if (this.todayImage != value)
            {
                // Stored by reference. DrawDays draws it directly, and ShowTodayMenu copies it
                // into a new Bitmap each time the menu opens.
                this.todayImage = value;
                this.OnPropertyChanged(CalendarProperty.TodayImage);
            }
        }

        public System.Drawing.Color GetDayNamesForeColor()
        {
            return this.dayNamesForeColor;
        }

        public void SetDayNamesForeColor(System.Drawing.Color value)
        {
            if (this.dayNamesForeColor != value)
            {
                this.dayNamesForeColor = value;
                this.OnPropertyChanged(CalendarProperty.DayNamesForeColor);
            }
        }

        private bool ShouldSerializeDayNamesForeColor()
        {
            return (this.dayNamesForeColor != SystemColors.Highlight);
        }

        private void ResetDayNamesForeColor()
        {
            this.SetDayNamesForeColor(SystemColors.Highlight);
        }

        public System.Drawing.Color GetDayNamesBackColor()
        {
            return this.dayNamesBackColor;
        }

        public void SetDayNamesBackColor(System.Drawing.Color value)
        {
            if (this.dayNamesBackColor != value)
            {
                this.dayNamesBackColor = value;
                this.OnPropertyChanged(CalendarProperty.DayNamesBackColor);
            }
        }

        private bool ShouldSerializeDayNamesBackColor()
        {
            return (this.dayNamesBackColor != System.Drawing.Color.Empty);
        }

        private void ResetDayNamesBackColor()
        {
            this.SetDayNamesBackColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetArrowColor()
        {
            return this.arrowColor;
        }

        public void SetArrowColor(System.Drawing.Color value)
        {
            if (this.arrowColor != value)
            {
                this.arrowColor = value;
                this.OnPropertyChanged(CalendarProperty.ArrowColor);
            }
        }

        private bool ShouldSerializeArrowColor()
        {
            return (this.arrowColor != SystemColors.Highlight);
        }

        private void ResetArrowColor()
        {
            this.SetArrowColor(SystemColors.Highlight);
        }

        public System.Drawing.Color GetArrowHotColor()
        {
            return this.arrowHotColor;
        }

        public void SetArrowHotColor(System.Drawing.Color value)
        {
            if (this.arrowHotColor != value)
            {
                this.arrowHotColor = value;
                this.OnPropertyChanged(CalendarProperty.ArrowHotColor);
            }
        }

        private bool ShouldSerializeArrowHotColor()
        {
            // The default is recomputed on each call rather than stored, so the comparison follows
            // the current theme colour.
            return (this.arrowHotColor != ColorUtility.GetHighlightBackColor());
        }

        private void ResetArrowHotColor()
        {
            this.SetArrowHotColor(ColorUtility.GetHighlightBackColor());
        }

        public System.Drawing.Color GetArrowPressedColor()
        {
            return this.arrowPressedColor;
        }

        public void SetArrowPressedColor(System.Drawing.Color value)
        {
            if (this.arrowPressedColor != value)
            {
                this.arrowPressedColor = value;
                this.OnPropertyChanged(CalendarProperty.ArrowPressedColor);
            }
        }

        private bool ShouldSerializeArrowPressedColor()
        {
            return (this.arrowPressedColor != ColorUtility.GetHighlightBorderColor());
        }

        private void ResetArrowPressedColor()
        {
            this.SetArrowPressedColor(ColorUtility.GetHighlightBorderColor());
        }

        public System.Drawing.Color GetArrowBorderColor()
        {
            return this.arrowBorderColor;
        }

        public void SetArrowBorderColor(System.Drawing.Color value)
        {
            if (this.arrowBorderColor != value)
            {
                this.arrowBorderColor = value;
                this.OnPropertyChanged(CalendarProperty.ArrowBorderColor);
            }
        }

        private bool ShouldSerializeArrowBorderColor()
        {
            // Compares against a colour derived from the current ActiveCaption, recomputed on each
            // call.
            return (this.GetArrowBorderColor() != ControlPaint.Dark(SystemColors.ActiveCaption));
        }

        private void ResetArrowBorderColor()
        {
            this.SetArrowBorderColor(ControlPaint.Dark(SystemColors.ActiveCaption));
        }

        public System.Drawing.Image GetTitleBackgroundImage()
        {
            return this.titleBackgroundImage;
        }

        public void SetTitleBackgroundImage(System.Drawing.Image value)
        {
            if (this.titleBackgroundImage != value)
            {
                this.titleBackgroundImage = value;
                this.OnPropertyChanged(CalendarProperty.TitleBackgroundImage);
            }
        }

        public System.Drawing.Color GetTitleGradientStartColor()
        {
            return this.titleGradientStartColor;
        }

        public void SetTitleGradientStartColor(System.Drawing.Color value)
        {
            if (this.titleGradientStartColor != value)
            {
                this.titleGradientStartColor = value;
                this.OnPropertyChanged(CalendarProperty.TitleGradientStartColor);
            }
        }

        private bool ShouldSerializeTitleGradientStartColor()
        {
            return (this.titleGradientStartColor != System.Drawing.Color.White);
        }

        private void ResetTitleGradientStartColor()
        {
            this.SetTitleGradientStartColor(System.Drawing.Color.White);
        }

        public System.Drawing.Color GetTitleGradientEndColor()
        {
            return this.titleGradientEndColor;
        }

        public void SetTitleGradientEndColor(System.Drawing.Color value)
        {
            if (this.titleGradientEndColor != value)
            {
                this.titleGradientEndColor = value;
                this.OnPropertyChanged(CalendarProperty.TitleGradientEndColor);
            }
        }

        private bool ShouldSerializeTitleGradientEndColor()
        {
            return (this.titleGradientEndColor != ControlPaint.Light(SystemColors.ActiveCaption));
        }

        private void ResetTitleGradientEndColor()
        {
            this.SetTitleGradientEndColor(ControlPaint.Light(SystemColors.ActiveCaption));
        }

        public BackgroundStyle GetTitleBackgroundStyle()
        {
            return this.titleBackgroundStyle;
        }

        public void SetTitleBackgroundStyle(BackgroundStyle value)
        {
            if (this.titleBackgroundStyle != value)
            {
                this.titleBackgroundStyle = value;
            }
            this.OnPropertyChanged(CalendarProperty.TitleBackgroundStyle);
        }

        public TitleBorderStyle GetTitleBorderStyle()
        {
            return this.titleBorderStyle;
        }

        public void SetTitleBorderStyle(TitleBorderStyle value)
        {
            if (this.titleBorderStyle != value)
            {
                this.titleBorderStyle = value;
                // The border style enters GetTitleHeight, where Gradient adds 4 px and the others
                // 2 px, so the title height may change.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.TitleBorderStyle);
            }
        }

        public bool GetShowTitleBorder()
        {
            return this.showTitleBorder;
        }

        public void SetShowTitleBorder(bool value)
        {
            if (this.showTitleBorder != value)
            {
                this.showTitleBorder = value;
                this.OnPropertyChanged(CalendarProperty.ShowTitleBorder);
            }
        }

        public System.Drawing.Color GetTitleBorderColor()
        {
            return this.titleBorderColor;
        }

        public void SetTitleBorderColor(System.Drawing.Color value)
        {
            if (this.titleBorderColor != value)
            {
                this.titleBorderColor = value;
                this.OnPropertyChanged(CalendarProperty.TitleBorderColor);
            }
        }

        private bool ShouldSerializeTitleBorderColor()
        {
            return (this.titleBorderColor != SystemColors.ControlDark);
        }

        private void ResetTitleBorderColor()
        {
            this.SetTitleBorderColor(SystemColors.ControlDark);
        }

        public System.Drawing.Color GetAnnuallyBoldedForeColor()
        {
            return this.annuallyBoldedForeColor;
        }

        public void SetAnnuallyBoldedForeColor(System.Drawing.Color value)
        {
            if (this.annuallyBoldedForeColor != value)
            {
                this.annuallyBoldedForeColor = value;
                this.OnPropertyChanged(CalendarProperty.AnnuallyBoldedForeColor);
            }
        }

        private bool ShouldSerializeAnnuallyBoldedForeColor()
        {
            return (this.annuallyBoldedForeColor != System.Drawing.Color.Empty);
        }

        private void ResetAnnuallyBoldedForeColor()
        {
            this.SetAnnuallyBoldedForeColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetAnnuallyBoldedBackColor()
        {
            return this.annuallyBoldedBackColor;
        }

        public void SetAnnuallyBoldedBackColor(System.Drawing.Color value)
        {
            if (this.annuallyBoldedBackColor != value)
            {
                this.annuallyBoldedBackColor = value;
                this.OnPropertyChanged(CalendarProperty.AnnuallyBoldedBackColor);
            }
        }

        private bool ShouldSerializeAnnuallyBoldedBackColor()
        {
            return (this.annuallyBoldedBackColor != System.Drawing.Color.Empty);
        }

        private void ResetAnnuallyBoldedBackColor()
        {
            this.SetAnnuallyBoldedBackColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetMonthlyBoldedForeColor()
        {
            return this.monthlyBoldedForeColor;
        }

        public void SetMonthlyBoldedForeColor(System.Drawing.Color value)
        {
            if (this.monthlyBoldedForeColor != value)
            {
                this.monthlyBoldedForeColor = value;
                this.OnPropertyChanged(CalendarProperty.MonthlyBoldedForeColor);
            }
        }

        private bool ShouldSerializeMonthlyBoldedForeColor()
        {
            return (this.monthlyBoldedForeColor != System.Drawing.Color.Empty);
        }

        private void ResetMonthlyBoldedForeColor()
        {
            this.SetMonthlyBoldedForeColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetMonthlyBoldedBackColor()
        {
            return this.monthlyBoldedBackColor;
        }

        public void SetMonthlyBoldedBackColor(System.Drawing.Color value)
        {
            if (this.monthlyBoldedBackColor != value)
            {
                this.monthlyBoldedBackColor = value;
                this.OnPropertyChanged(CalendarProperty.MonthlyBoldedBackColor);
            }
        }

        private bool ShouldSerializeMonthlyBoldedBackColor()
        {
            return (this.monthlyBoldedBackColor != System.Drawing.Color.Empty);
        }

        private void ResetMonthlyBoldedBackColor()
        {
            this.SetMonthlyBoldedBackColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetBoldedForeColor()
        {
            return this.boldedForeColor;
        }

        public void SetBoldedForeColor(System.Drawing.Color value)
        {
            if (this.boldedForeColor != value)
            {
                this.boldedForeColor = value;
                this.OnPropertyChanged(CalendarProperty.BoldedForeColor);
            }
        }

        private bool ShouldSerializeBoldedForeColor()
        {
            return (this.boldedForeColor != System.Drawing.Color.Empty);
        }

        private void ResetBoldedForeColor()
        {
            this.SetBoldedForeColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetBoldedBackColor()
        {
            return this.boldedBackColor;
        }

        public void SetBoldedBackColor(System.Drawing.Color value)
        {
            if (this.boldedBackColor != value)
            {
                this.boldedBackColor = value;
                this.OnPropertyChanged(CalendarProperty.BoldedBackColor);
            }
        }

        private bool ShouldSerializeBoldedBackColor()
        {
            return (this.boldedBackColor != System.Drawing.Color.Empty);
        }

        private void ResetBoldedBackColor()
        {
            this.SetBoldedBackColor(System.Drawing.Color.Empty);
        }

        public System.DateTime[] GetMonthlyBoldedDates()
        {
            return this.ToDateArray(this.monthlyBoldedDates);
        }

        /// <summary>
        /// Replaces the whole list. A null or empty array just clears it.
        /// </summary>
        public void SetMonthlyBoldedDates(System.DateTime[] value)
        {
            this.FillDateList(value, this.monthlyBoldedDates);
        }

        private bool ShouldSerializeMonthlyBoldedDates()
        {
            // Serialized only while the list has entries; an empty list is the default.
            return (this.monthlyBoldedDates.Count > 0);
        }

        public System.DateTime[] GetBoldedDates()
        {
            return this.ToDateArray(this.boldedDates);
        }

        public void SetBoldedDates(System.DateTime[] value)
        {
            this.FillDateList(value, this.boldedDates);
        }

        private bool ShouldSerializeBoldedDates()
        {
            return (this.boldedDates.Count > 0);
        }

        public System.DateTime[] GetAnnuallyBoldedDates()
        {
            return this.ToDateArray(this.annuallyBoldedDates);
        }

        public void SetAnnuallyBoldedDates(System.DateTime[] value)
        {
            this.FillDateList(value, this.annuallyBoldedDates);
        }

        private bool ShouldSerializeAnnuallyBoldedDates()
        {
            return (this.annuallyBoldedDates.Count > 0);
        }

        public bool GetShowWeekNumbers()
        {
            return this.showWeekNumbers;
        }

        /// <summary>
        /// Week number cells are only allocated by BuildDays while ShowWeekNumbers is on, so months
        /// are rebuilt when the feature is turned on.
        /// </summary>
        public void SetShowWeekNumbers(bool value)
        {
            if (this.showWeekNumbers != value)
            {
                this.showWeekNumbers = value;
                if (this.showWeekNumbers)
                {
                    this.BuildMonths();
                }
                // Week numbers add a column and optional separator and margin to the month width,
                // so the size is recomputed both when turning on and off.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.ShowWeekNumbers);
            }
        }

        public bool GetShowTodayMarker()
        {
            return this.showTodayMarker;
        }

        public void SetShowTodayMarker(bool value)
        {
            if (this.showTodayMarker != value)
            {
                this.showTodayMarker = value;
                this.OnPropertyChanged(CalendarProperty.ShowTodayMarker);
            }
        }

        public int GetScrollChange()
        {
            return this.scrollChange;
        }

        /// <summary>
        /// Zero means "scroll by the number of visible months" in ScrollFromArrow. 1 to 20,000 is a
        /// fixed month count.
        /// </summary>
        public void SetScrollChange(int value)
        {
            if ((value < 0) || (value > 0x4e20))
            {
                throw new System.ArgumentException("Invalid value for the ScrollChange property. Value needs to be greater than zero and less or equal than 20,000");
            }
            if (this.scrollChange != value)
            {
                // Takes effect on the next arrow scroll; nothing is redrawn for the new value
                // except through the event.
                this.scrollChange = value;
                this.OnPropertyChanged(CalendarProperty.ScrollChange);
            }
        }

        public DayOfWeek GetFirstDayOfWeek()
        {
            return this.firstDayOfWeek;
        }

        public void SetFirstDayOfWeek(DayOfWeek value)
        {
            if (this.firstDayOfWeek != value)
            {
                this.firstDayOfWeek = value;
                // Cells only start on the new weekday after BuildMonths, so the months are rebuilt
                // before listeners hear of the change.
                this.BuildMonths();
                this.OnPropertyChanged(CalendarProperty.FirstDayOfWeek);
            }
        }

        private bool ShouldSerializeFirstDayOfWeek()
        {
            // defaultFirstDayOfWeek holds the culture value seen by the most recently constructed
            // instance.
            return (this.firstDayOfWeek != defaultFirstDayOfWeek);
        }

        private void ResetFirstDayOfWeek()
        {
            this.SetFirstDayOfWeek(defaultFirstDayOfWeek);
        }

        public DateTime GetMaxDate()
        {
            return this.maxDate;
        }

        public void SetMaxDate(DateTime value)
        {
            // SetMaxDateCore throws on a value outside the allowed range and returns false when
            // the value is unchanged, so the event fires only on a real change.
            if (this.SetMaxDateCore(value))
            {
                this.OnPropertyChanged(CalendarProperty.MaxDate);
            }
        }

        private bool ShouldSerializeMaxDate()
        {
            // Compares with the static default maximum, which the class holds for all instances.
            return (DateTime.Compare(this.maxDate, defaultMaxDate) != 0);
        }

        private void ResetMaxDate()
        {
            this.SetMaxDate(defaultMaxDate);
        }

        public DateTime GetMinDate()
        {
            return this.minDate;
        }

        public void SetMinDate(DateTime value)
        {
            if (this.SetMinDateCore(value))
            {
                this.OnPropertyChanged(CalendarProperty.MinDate);
            }
        }

        private bool ShouldSerializeMinDate()
        {
            return (DateTime.Compare(this.minDate, defaultMinDate) != 0);
        }

        private void ResetMinDate()
        {
            this.SetMinDate(defaultMinDate);
        }

        public bool GetTodayDateSet()
        {
            // There is no public setter; it becomes true on the first SetTodayDate that passes the
            // range check.
            return this.todayDateSet;
        }

        public int GetMaxSelectionCount()
        {
            return this.maxSelectionCount;
        }

        /// <summary>
        /// A lower limit may shrink the current selection, so the range is clamped again before
        /// listeners hear about it.
        /// </summary>
        public void SetMaxSelectionCount(int value)
        {
            if ((this.maxSelectionCount != value) && (value >= 0))
            {
                this.maxSelectionCount = value;
                this.ClampSelection();
                this.OnPropertyChanged(CalendarProperty.MaxSelectionCount);
            }
        }

        public DateTime GetSelectionStart()
        {
            return this.selectionStart;
        }

        /// <summary>
        /// The existing selection length is kept and shifted to the new start; see
        /// SetSelectionStartCore.
        /// </summary>
        public void SetSelectionStart(DateTime value)
        {
            // No event when SetSelectionStartCore reports the start unchanged.
            if (this.SetSelectionStartCore(value))
            {
                this.OnPropertyChanged(CalendarProperty.SelectionStart);
            }
        }

        public DateTime GetSelectionEnd()
        {
            return this.selectionEnd;
        }

        public void SetSelectionEnd(DateTime value)
        {
            if (this.SetSelectionEndCore(value))
            {
                this.OnPropertyChanged(CalendarProperty.SelectionEnd);
            }
        }

        public SelectionRange GetSelectionRange()
        {
            return new SelectionRange(this.selectionStart, this.selectionEnd);
        }

        /// <summary>
        /// Moves the first displayed month to the range start, clamped so the whole grid stays
        /// inside Min/MaxDate, and rebuilds before applying the range.
        /// </summary>
        public void SetSelectionRange(SelectionRange value)
        {
            if ((this.selectionStart != value.Start) || (this.selectionEnd != value.End) || (this.displayStart != value.Start))
            {
                if (this.displayStart != value.Start)
                {
                    // ClampDisplayStart may pull the start back so no shown month passes MaxDate,
                    // or forward to MinDate.
                    this.displayStart = this.ClampDisplayStart(value.Start);
                    this.BuildMonths();
                }
                // Goes through SetSelectionRangeCore, which throws for dates outside Min/MaxDate
                // and trims the range to MaxSelectionCount.
                this.SetSelectionRange(value.Start, value.End);
                this.OnPropertyChanged(CalendarProperty.SelectionRange);
            }
        }

        /// <summary>
        /// The default selection is the single day TodayDate.
        /// </summary>
        private bool ShouldSerializeSelectionRange()
        {
            // Compares with the date part of TodayDate, so any time of day in the selection makes
            // it serialize.
            return ((this.selectionStart != this.todayDate.Date) || (this.selectionEnd != this.todayDate.Date));
        }

        private void ResetSelectionRange()
        {
            this.SetSelectionRange(new SelectionRange(this.todayDate.Date, this.todayDate.Date));
        }

        public DayNameStyle GetDayNameStyle()
        {
            return this.dayNameStyle;
        }

        public void SetDayNameStyle(DayNameStyle value)
        {
            if (this.dayNameStyle != value)
            {
                this.dayNameStyle = value;
                // In Abbreviated style the cell width can grow to fit the longest abbreviated
                // name, so the size is recomputed.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.DayNameStyle);
            }
        }

        public System.Drawing.Color GetNextDaysForeColor()
        {
            return this.nextDaysForeColor;
        }

        public void SetNextDaysForeColor(System.Drawing.Color value)
        {
            if (this.nextDaysForeColor != value)
            {
                this.nextDaysForeColor = value;
                this.OnPropertyChanged(CalendarProperty.NextDaysForeColor);
            }
        }

        private bool ShouldSerializeNextDaysForeColor()
        {
            return (this.nextDaysForeColor != System.Drawing.Color.Empty);
        }

        private void ResetNextDaysForeColor()
        {
            this.SetNextDaysForeColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetNextDaysBackColor()
        {
            return this.nextDaysBackColor;
        }

        public void SetNextDaysBackColor(System.Drawing.Color value)
        {
            if (this.nextDaysBackColor != value)
            {
                this.nextDaysBackColor = value;
                this.OnPropertyChanged(CalendarProperty.NextDaysBackColor);
            }
        }

        private bool ShouldSerializeNextDaysBackColor()
        {
            return (this.nextDaysBackColor != System.Drawing.Color.Empty);
        }

        private void ResetNextDaysBackColor()
        {
            this.SetNextDaysBackColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetPreviousDaysForeColor()
        {
            return this.previousDaysForeColor;
        }

        public void SetPreviousDaysForeColor(System.Drawing.Color value)
        {
            if (this.previousDaysForeColor != value)
            {
                this.previousDaysForeColor = value;
                this.OnPropertyChanged(CalendarProperty.PreviousDaysForeColor);
            }
        }

        private bool ShouldSerializePreviousDaysForeColor()
        {
            return (this.previousDaysForeColor != SystemColors.GrayText);
        }

        private void ResetPreviousDaysForeColor()
        {
            this.SetPreviousDaysForeColor(SystemColors.GrayText);
        }

        public System.Drawing.Color GetPreviousDaysBackColor()
        {
            return this.previousDaysBackColor;
        }

        public void SetPreviousDaysBackColor(System.Drawing.Color value)
        {
            if (this.previousDaysBackColor != value)
            {
                this.previousDaysBackColor = value;
                this.OnPropertyChanged(CalendarProperty.PreviousDaysBackColor);
            }
        }

        private bool ShouldSerializePreviousDaysBackColor()
        {
            return (this.previousDaysBackColor != System.Drawing.Color.Empty);
        }

        private void ResetPreviousDaysBackColor()
        {
            this.SetPreviousDaysBackColor(System.Drawing.Color.Empty);
        }

        public int GetHorizontalSpacing()
        {
            return this.horizontalSpacing;
        }

        public void SetHorizontalSpacing(int value)
        {
            if ((this.horizontalSpacing != value) && (value >= 0))
            {
                this.horizontalSpacing = value;
                // Horizontal spacing appears six or seven times in the month width, hence the
                // resize.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.HorizontalSpacing);
            }
        }

        public int GetVerticalSpacing()
        {
            return this.verticalSpacing;
        }

        public void SetVerticalSpacing(int value)
        {
            if ((this.verticalSpacing != value) && (value >= 0))
            {
                this.verticalSpacing = value;
                // Vertical spacing appears six times in the month height, hence the resize.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.VerticalSpacing);
            }
        }

        public int GetDaysSeparatorWidth()
        {
            return this.daysSeparatorWidth;
        }

        public void SetDaysSeparatorWidth(int value)
        {
            if ((this.daysSeparatorWidth != value) && (value > 0))
            {
                this.daysSeparatorWidth = value;
                // The separator width enters the month height when day names are shown, hence the
                // resize.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.DaysSeparatorWidth);
            }
        }

        public int GetFooterSeparatorWidth()
        {
            return this.footerSeparatorWidth;
        }

        public void SetFooterSeparatorWidth(int value)
        {
            if ((this.footerSeparatorWidth != value) && (value > 0))
            {
                this.footerSeparatorWidth = value;
                // The separator width enters the month height when the footer is shown, hence the
                // resize.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.FooterSeparatorWidth);
            }
        }

        public bool GetShowDaysSeparator()
        {
            return this.showDaysSeparator;
        }

        public void SetShowDaysSeparator(bool value)
        {
            if (this.showDaysSeparator != value)
            {
                this.showDaysSeparator = value;
                this.OnPropertyChanged(CalendarProperty.ShowDaysSeparator);
            }
        }

        public bool GetShowFooter()
        {
            return this.showFooter;
        }

        public void SetShowFooter(bool value)
        {
            if (this.showFooter != value)
            {
                this.showFooter = value;
                // Turning the footer off removes both its height and its separator from every
                // month block.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.ShowFooter);
            }
        }

        public bool GetShowFooterSeparator()
        {
            return this.showFooterSeparator;
        }

        public void SetShowFooterSeparator(bool value)
        {
            if (this.showFooterSeparator != value)
            {
                this.showFooterSeparator = value;
                this.OnPropertyChanged(CalendarProperty.ShowFooterSeparator);
            }
        }

        public int GetMonthPadding()
        {
            return this.monthPadding;
        }

        public void SetMonthPadding(int value)
        {
            if ((this.monthPadding != value) && (value >= 0))
            {
                this.monthPadding = value;
                // Padding is counted on both sides of the month width, hence the resize.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.MonthPadding);
            }
        }

        public DateTime GetTodayDate()
        {
            return this.todayDate;
        }

        /// <summary>
        /// Values outside Min/MaxDate are ignored. The time of day is dropped, and TodayDateSet
        /// stays true once set.
        /// </summary>
        public void SetTodayDate(DateTime value)
        {
            if ((this.todayDate != value) && this.IsInRange(value))
            {
                // The time of day is dropped, so the marker comparison in DrawDays, against
                // midnight cell dates, can match.
                this.todayDate = value.Date;
                if (!this.todayDateSet)
                {
                    this.todayDateSet = true;
                }
                this.OnPropertyChanged(CalendarProperty.TodayDate);
            }
        }

        /// <summary>
        /// Compares against the clock at call time, so a control saved on one day serializes
        /// TodayDate when reloaded on a later day.
        /// </summary>
        private bool ShouldSerializeTodayDate()
        {
            return (this.todayDate != DateTime.Now.Date);
        }

        private void ResetTodayDate()
        {
            // Uses the clock at call time, the same value ShouldSerializeTodayDate compares with.
            this.SetTodayDate(DateTime.Now.Date);
        }

        public int GetTitlePadding()
        {
            return this.titlePadding;
        }

        public void SetTitlePadding(int value)
        {
            if ((this.titlePadding != value) && (value >= 0))
            {
                this.titlePadding = value;
                // Title padding is added twice to the title height, which enters the month height.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.TitlePadding);
            }
        }

        public int GetFooterPadding()
        {
            return this.footerPadding;
        }

        public void SetFooterPadding(int value)
        {
            if ((this.footerPadding != value) && (value >= 0))
            {
                this.footerPadding = value;
                // Footer padding is added twice to the footer height, which enters the month
                // height.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.FooterPadding);
            }
        }

        public System.Drawing.Color GetFooterForeColor()
        {
            return this.footerForeColor;
        }

        public void SetFooterForeColor(System.Drawing.Color value)
        {
            if (this.footerForeColor != value)
            {
                this.footerForeColor = value;
                this.OnPropertyChanged(CalendarProperty.FooterForeColor);
            }
        }

        private bool ShouldSerializeFooterForeColor()
        {
            return (this.footerForeColor != SystemColors.ControlText);
        }

        private void ResetFooterForeColor()
        {
            this.SetFooterForeColor(SystemColors.ControlText);
        }

        public System.Drawing.Color GetFooterSeparatorColor()
        {
            return this.footerSeparatorColor;
        }

        public void SetFooterSeparatorColor(System.Drawing.Color value)
        {
            if (this.footerSeparatorColor != value)
            {
                this.footerSeparatorColor = value;
                this.OnPropertyChanged(CalendarProperty.FooterSeparatorColor);
            }
        }

        private bool ShouldSerializeFooterSeparatorColor()
        {
            return (this.footerSeparatorColor != SystemColors.ControlText);
        }

        private void ResetFooterSeparatorColor()
        {
            this.footerSeparatorColor = SystemColors.ControlText;
        }

        public System.Drawing.Color GetDaysSeparatorColor()
        {
            return this.daysSeparatorColor;
        }

        public void SetDaysSeparatorColor(System.Drawing.Color value)
        {
            if (this.daysSeparatorColor != value)
            {
                this.daysSeparatorColor = value;
                this.OnPropertyChanged(CalendarProperty.DaysSeparatorColor);
            }
        }

        private bool ShouldSerializeDaysSeparatorColor()
        {
            return (this.GetDaysSeparatorColor() != SystemColors.ControlText);
        }

        private void ResetDaysSeparatorColor()
        {
            this.SetDaysSeparatorColor(SystemColors.ControlText);
        }

        public System.Drawing.Color GetFooterBackColor()
        {
            return this.footerBackColor;
        }

        public void SetFooterBackColor(System.Drawing.Color value)
        {
            if (this.footerBackColor != value)
            {
                this.footerBackColor = value;
                this.OnPropertyChanged(CalendarProperty.FooterBackColor);
            }
        }

        private bool ShouldSerializeFooterBackColor()
        {
            return (this.footerBackColor != System.Drawing.Color.Empty);
        }

        private void ResetFooterBackColor()
        {
            this.SetFooterBackColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetTitleForeColor()
        {
            return this.titleForeColor;
        }

        public void SetTitleForeColor(System.Drawing.Color value)
        {
            if (this.titleForeColor != value)
            {
                this.titleForeColor = value;
                this.OnPropertyChanged(CalendarProperty.TitleForeColor);
            }
        }

        private bool ShouldSerializeTitleForeColor()
        {
            return (this.titleForeColor != SystemColors.ControlText);
        }

        private void ResetTitleForeColor()
        {
            this.SetTitleForeColor(SystemColors.ControlText);
        }

        public System.Drawing.Color GetTitleBackColor()
        {
            return this.titleBackColor;
        }

        public void SetTitleBackColor(System.Drawing.Color value)
        {
            if (this.titleBackColor != value)
            {
                this.titleBackColor = value;
                this.OnPropertyChanged(CalendarProperty.TitleBackColor);
            }
        }

        private bool ShouldSerializeTitleBackColor()
        {
            return (this.titleBackColor != ColorUtility.GetTitleBackColor());
        }

        private void ResetTitleBackColor()
        {
            this.SetTitleBackColor(ColorUtility.GetTitleBackColor());
        }

        public System.Drawing.Font GetTitleFont()
        {
            return this.titleFont;
        }

        public void SetTitleFont(System.Drawing.Font value)
        {
            // Null is ignored and the old font stays, so painting always has a font.
            if ((this.titleFont != value) && (value != null))
            {
                this.titleFont = value;
                // The title font height drives GetTitleHeight and so every month's height.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.TitleFont);
            }
        }

        private bool ShouldSerializeTitleFont()
        {
            return (this.titleFont != Control.DefaultFont);
        }

        private void ResetTitleFont()
        {
            this.SetTitleFont(Control.DefaultFont);
        }

        public System.Drawing.Font GetFooterFont()
        {
            return this.footerFont;
        }

        public void SetFooterFont(System.Drawing.Font value)
        {
            if ((this.footerFont != value) && (value != null))
            {
                this.footerFont = value;
                // The footer font height is one input to GetFooterHeight, which enters the month
                // height when the footer is shown.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.FooterFont);
            }
        }

        private bool ShouldSerializeFooterFont()
        {
            return (this.footerFont != Control.DefaultFont);
        }

        private void ResetFooterFont()
        {
            this.SetFooterFont(Control.DefaultFont);
        }

        public Size GetCalendarDimensions()
        {
            return this.calendarDimensions;
        }

        /// <summary>
        /// SetDimensions may reduce the requested size to fit 12 months, so the stored value can
        /// differ from the one passed in.
        /// </summary>
        public void SetCalendarDimensions(Size value)
        {
            if (!this.calendarDimensions.Equals(value))
            {
                // SetDimensions throws for a width or height below 1 and returns false when the
                // reduced size equals the stored one.
                bool changed = this.SetDimensions(value.Width, value.Height);
                if (changed)
                {
                    this.OnPropertyChanged(CalendarProperty.CalendarDimensions);
                }
            }
        }

        /// <summary>
        /// The default grid is a single month.
        /// </summary>
        private bool ShouldSerializeCalendarDimensions()
        {
            // The default grid is one row by one column.
            return !this.calendarDimensions.Equals(new System.Drawing.Size(1, 1));
        }

        private void ResetCalendarDimensions()
        {
            this.SetCalendarDimensions(new Size(1, 1));
        }

        public System.Drawing.Image GetSelectionImage()
        {
            return this.selectionImage;
        }

        /// <summary>
        /// Only the source image is stored. UpdateSelectionBitmap builds the scaled copy that
        /// painting uses.
        /// </summary>
        public void SetSelectionImage(System.Drawing.Image value)
        {
            if (this.selectionImage != value)
            {
                this.selectionImageSource = value;
                this.UpdateSelectionBitmap();
                this.OnPropertyChanged(CalendarProperty.SelectionImage);
            }
        }

        public override System.Drawing.Image BackgroundImage
        {
            get
            {
                return base.BackgroundImage;
            }
            // Any cached stretched copy of the old image is disposed before a new one is built for
            // the current client size.
            set
            {
                base.BackgroundImage = value;
                if (this.backgroundBitmap != null)
                {
                    // The stretched copy belongs to this control, so it is disposed here rather
                    // than left for the garbage collector.
                    this.backgroundBitmap.Dispose();
                    this.backgroundBitmap = null;
                }
                // Builds a new stretched copy for the current client size, if the image and client
                // area are both non-empty.
                this.UpdateBackgroundBitmap();
                base.Invalidate();
            }
        }

        /// <summary>
        /// Clears the initializing flag for the moment BuildMonths runs, so months exist even
        /// during BeginInit/EndInit. The bounds are read before this, so they are empty while
        /// initializing.
        /// </summary>
        protected override System.Drawing.Size DefaultSize
        {
            get
            {
                // Control's constructor asks before this constructor has set the fields.
                if (this.months == null) return base.DefaultSize;
                Rectangle rectangle = this.GetMonthBounds();
                bool wasInitializing = this.initializing;
                this.initializing = false;
                // BuildMonths runs here so the months array matches calendarDimensions; the size
                // itself comes from the rectangle read above.
                this.BuildMonths();
                this.initializing = wasInitializing;
                // Worked example: a 172 x 200 month in a 2 x 1 grid with a 1 px border gives 346 x
                // 202.
                Size size = new Size((rectangle.Width * this.GetCalendarDimensions().Width) + (this.GetBorderWidth() * 2), (rectangle.Height * this.calendarDimensions.Height) + (this.GetBorderInset() * 2));
                // While initializing, the rectangle is empty, so only the border terms remain in
                // the returned size.
                return size;
            }
        }

        public override AppearanceSettings GetBorderStyle()
        {
            return base.GetBorderStyle();
        }

        /// <summary>
        /// After a border change, the control is resized, because the border width and inset enter
        /// the overall size.
        /// </summary>
        public override void SetBorderStyle(AppearanceSettings value)
        {
            if (base.GetBorderStyle() != value)
            {
                base.SetBorderStyle(value);
                base.ApplyBorderStyle(value);
                // Border width and inset enter the size UpdateSize computes, so a new border
                // resizes the control.
                this.UpdateSize();
                this.OnPropertyChanged(CalendarProperty.BorderStyle);
            }
        }

        /// <summary>
        /// Kept in a private field as well as in the base, so the value is independent of ambient
        /// colour inheritance from the parent.
        /// </summary>
        public override System.Drawing.Color BackColor
        {
            get
            {
                return this.backColor;
            }
            set
            {
                if (this.backColor != value)
                {
                    this.backColor = value;
                    // The base property is set too; the getter above reads only the private field.
                    base.BackColor = value;
                    this.OnPropertyChanged(CalendarProperty.BackColor);
                }
            }
        }

        private bool ShouldSerializeBackColor()
        {
            return (this.backColor != SystemColors.Window);
        }

        private void ResetBackColor()
        {
            // Goes through the property setter, so the reset raises PropertyChanged like any other
            // change.
            this.BackColor = SystemColors.Window;
        }

        public override System.Drawing.Color ForeColor
        {
            get
            {
                return this.foreColor;
            }
            set
            {
                if (this.foreColor != value)
                {
                    this.foreColor = value;
                    // The base property is set too; DrawDays reads this.ForeColor, which returns
                    // the private field.
                    base.ForeColor = value;
                    this.OnPropertyChanged(CalendarProperty.ForeColor);
                }
            }
        }

        private bool ShouldSerializeForeColor()
        {
            return (this.foreColor != SystemColors.ControlText);
        }

        private void ResetForeColor()
        {
            this.ForeColor = SystemColors.ControlText;
        }

        public System.Drawing.Color GetMonthGradientStartColor()
        {
            return this.monthGradientStartColor;
        }

        public void SetMonthGradientStartColor(System.Drawing.Color value)
        {
            if (this.monthGradientStartColor != value)
            {
                this.monthGradientStartColor = value;
                // Used only when both gradient colours are set and there is no BackgroundImage.
                this.OnPropertyChanged(CalendarProperty.MonthGradientStartColor);
            }
        }

        private bool ShouldSerializeMonthGradientStartColor()
        {
            return (this.monthGradientStartColor != System.Drawing.Color.Empty);
        }

        private void ResetMonthGradientStartColor()
        {
            this.SetMonthGradientStartColor(System.Drawing.Color.Empty);
        }

        public System.Drawing.Color GetMonthGradientEndColor()
        {
            return this.monthGradientEndColor;
        }

        public void SetMonthGradientEndColor(System.Drawing.Color value)
        {
            if (this.monthGradientEndColor != value)
            {
                this.monthGradientEndColor = value;
                this.OnPropertyChanged(CalendarProperty.MonthGradientEndColor);
            }
        }

        private bool ShouldSerializeMonthGradientEndColor()
        {
            return (this.monthGradientEndColor != System.Drawing.Color.Empty);
        }

        private void ResetMonthGradientEndColor()
        {
            this.SetMonthGradientEndColor(System.Drawing.Color.Empty);
        }

        public bool GetInvalidateOnChange()
        {
            return this.invalidateOnChange;
        }

        public void SetInvalidateOnChange(bool value)
        {
            if (this.invalidateOnChange != value)
            {
                this.invalidateOnChange = value;
                // The event itself repaints only when the new value is true, since
                // OnPropertyChanged reads it after the change.
                this.OnPropertyChanged(CalendarProperty.InvalidateOnChange);
            }
        }

        public bool GetUseSystemColors()
        {
            return this.useSystemColors;
        }

        public void SetUseSystemColors(bool value)
        {
            if (this.useSystemColors != value)
            {
                this.useSystemColors = value;
                // Takes effect on the next system colour change; the current colours stay as they
                // are.
                this.OnPropertyChanged(CalendarProperty.UseSystemColors);
            }
        }

        public ImageStrip GetImageStrip()
        {
            return this.imageStrip;
        }

        public void SetImageStrip(ImageStrip value)
        {
            if (this.imageStrip != value)
            {
                this.imageStrip = value;
                // GetTitleHeight reads the strip's image height, but this setter does not call
                // UpdateSize.
                this.OnPropertyChanged(CalendarProperty.ImageStrip);
            }
        }

        public System.Drawing.Color GetSelectionBackColor()
        {
            return this.selectionBackColor;
        }

        public void SetSelectionBackColor(System.Drawing.Color value)
        {
            if (this.selectionBackColor != value)
            {
                this.selectionBackColor = value;
                this.OnPropertyChanged(CalendarProperty.SelectionBackColor);
            }
        }

        private bool ShouldSerializeSelectionBackColor()
        {
            return (this.selectionBackColor != SystemColors.ActiveCaption);
        }

        private void ResetSelectionBackColor()
        {
            this.SetSelectionBackColor(SystemColors.ActiveCaption);
        }

        public System.Drawing.Color GetSelectionForeColor()
        {
            return this.selectionForeColor;
        }

        public void SetSelectionForeColor(System.Drawing.Color value)
        {
            if (this.selectionForeColor != value)
            {
                this.selectionForeColor = value;
                this.OnPropertyChanged(CalendarProperty.SelectionForeColor);
            }
        }

        private bool ShouldSerializeSelectionForeColor()
        {
            return (this.selectionForeColor != SystemColors.Window);
        }

        private void ResetSelectionForeColor()
        {
            this.SetSelectionForeColor(SystemColors.Window);
        }

        public System.Drawing.Color GetArrowBackColor()
        {
            return this.arrowBackColor;
        }

        public void SetArrowBackColor(System.Drawing.Color value)
        {
            if (this.arrowBackColor != value)
            {
                this.arrowBackColor = value;
                this.OnPropertyChanged(CalendarProperty.ArrowBackColor);
            }
        }

        private bool ShouldSerializeArrowBackColor()
        {
            return (this.arrowBackColor != SystemColors.Control);
        }

        private void ResetArrowBackColor()
        {
            this.SetArrowBackColor(SystemColors.Control);
        }

        /// <summary>
        /// Any size over 12 months is shrunk one step at a time on the larger side. Example: 5
        /// columns x 4 rows has 20 months, giving 4x4=16, then 3x4=12, then stop. Returns true only
        /// when the stored grid changed; then it resizes and rebuilds.
        /// </summary>
        private bool SetDimensions(int cols, int rows)
        {
            if ((rows < 1) || (cols < 1))
            {
                Size size = new Size(rows, cols);
                throw new ArgumentException("MonthCalendarInvalidDimensions: " + size);
            }
            while ((rows * cols) > 12)
            {
                if (rows > cols)
                {
                    rows--;
                }
                else
                {
                    cols--;
                }
            }
            // Compared after reduction, so a request that reduces to the current grid returns
            // false and leaves everything alone.
            if ((cols != this.calendarDimensions.Width) || (rows != this.calendarDimensions.Height))
            {
                this.calendarDimensions.Width = cols;
                this.calendarDimensions.Height = rows;
                // UpdateSize sizes the control for the new grid, then BuildMonths replaces months
                // with an array of the new [rows, columns] shape.
                this.UpdateSize();
                this.BuildMonths();
                return true;
            }
            return false;
        }

        public void SetSelectionRange(System.DateTime date1, System.DateTime date2)
        {
            // Throws for dates outside Min/MaxDate; see SetSelectionRangeCore for the trimming
            // rules.
            this.SetSelectionRangeCore(date1, date2);
        }

        /// <summary>
        /// Rejects dates outside Min/MaxDate with an exception instead of clamping, then selects
        /// that single day.
        /// </summary>
        public void SetDate(DateTime date)
        {
            if (date.Ticks < this.minDate.Ticks)
            {
                string message = "New date cannot be less than the minimum date.";
                throw new ArgumentException(message);
            }
            if (date.Ticks > this.maxDate.Ticks)
            {
                string message2 = "New date cannot be greater than the maximum date.";
                throw new ArgumentException(message2);
            }
            // An in-range date passes the same checks again in SetSelectionRangeCore and becomes a
            // single-day selection.
            this.SetSelectionRange(date, date);
        }

        public void AddAnnuallyBoldedDate(DateTime date)
        {
            // Duplicates are allowed; each RemoveAnnuallyBoldedDate call removes only one of them.
            this.annuallyBoldedDates.Add(date);
            base.Invalidate();
        }

        public void RemoveAllAnnuallyBoldedDates()
        {
            this.annuallyBoldedDates.Clear();
            // Clearing repaints at once so no highlight is left on screen.
            base.Invalidate();
        }

        /// <summary>
        /// Matches on the date part only and removes just the first match. Duplicates added earlier
        /// stay in the list.
        /// </summary>
        public void RemoveAnnuallyBoldedDate(DateTime date)
        {
            for (int i = 0; i < this.annuallyBoldedDates.Count; i++)
            {
                if (DateTime.Compare(((DateTime)this.annuallyBoldedDates[i]).Date, date.Date) == 0)
                {
                    this.annuallyBoldedDates.RemoveAt(i);
                    base.Invalidate();
                    return;
                }
            }
        }

        public void AddMonthlyBoldedDate(DateTime date)
        {
            // Only the day of month of this date is matched later, so one entry bolds that day in
            // every month.
            this.monthlyBoldedDates.Add(date);
            base.Invalidate();
        }

        public void RemoveAllMonthlyBoldedDates()
        {
            this.monthlyBoldedDates.Clear();
            base.Invalidate();
        }

        public void RemoveMonthlyBoldedDate(DateTime date)
        {
            for (int i = 0; i < this.monthlyBoldedDates.Count; i++)
            {
                if (DateTime.Compare(((DateTime)this.monthlyBoldedDates[i]).Date, date.Date) == 0)
                {
                    this.monthlyBoldedDates.RemoveAt(i);
                    base.Invalidate();
                    return;
                }
            }
        }

        /// <summary>
        /// Adds the date as given, including any time of day. IsBoldedDate compares full DateTime
        /// values, so only an exact match is bolded.
        /// </summary>
        public void AddBoldedDate(DateTime date)
        {
            this.boldedDates.Add(date);
        }

        public void RemoveAllBoldedDates()
        {
            this.boldedDates.Clear();
            base.Invalidate();
        }

        public void RemoveBoldedDate(DateTime date)
        {
            for (int i = 0; i < this.boldedDates.Count; i++)
            {
                // Removal matches on the date part, so an entry stored with a time of day is still
                // found by its date.
                if (DateTime.Compare(((DateTime)this.boldedDates[i]).Date, date.Date) == 0)
                {
                    this.boldedDates.RemoveAt(i);
                    base.Invalidate();
                    return;
                }
            }
        }

        public CalendarHit HitTest(Point point)
        {
            return this.HitTestCore(point);
        }

        public CalendarHit HitTest(int xPos, int yPos)
        {
            // Same test as the Point overload; the coordinates are client coordinates.
            return this.HitTestCore(new Point(xPos, yPos));
        }

        /// <summary>
        /// Months are laid out row by row at fixed month width and height. Months whose top-left
        /// corner lies outside the client area are skipped.
        /// </summary>
        private void PaintCalendar(System.Drawing.Graphics g)
        {
            Rectangle clientRectangle = base.ClientRectangle;
            Size dimensions = this.calendarDimensions;
            int width = dimensions.Width;
            int height = dimensions.Height;
            int titleHeight = this.GetTitleHeight();
            int footerHeight = this.GetFooterHeight();
            Rectangle monthBounds = this.GetMonthBounds();
            int monthWidth = monthBounds.Width;
            int monthHeight = monthBounds.Height;
            // left and top advance in whole month sizes, since every block has the same width and
            // height.
            int left = 0;
            int top = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    // Blocks are taken row by row, left to right, the same order BuildMonths
                    // filled them in.
                    WeekRow mi = this.months[i, j];
                    if ((left < clientRectangle.Right) && (top < clientRectangle.Bottom))
                    {
                        this.DrawMonth(g, mi, left, top, monthWidth, monthHeight, titleHeight, footerHeight);
                    }
                    left += monthWidth;
                }
                // Each new row starts again at the left edge and one month height lower.
                left = 0;
                top += monthHeight;
            }
        }

        /// <summary>
        /// Vertical order inside a month: title, titleSpacing, day names and dayNamesSpacing,
        /// optional separator, then the 6 x 7 day grid. The footer is measured from the month top.
        /// </summary>
        private void DrawMonth(System.Drawing.Graphics g, WeekRow mi, int left, int top, int monthWidth, int monthHeight, int titleHeight, int footerHeight)
        {
            int cellWidth;
            int cellHeight;
            int monthTop = top;
            this.GetCellSize(out cellWidth, out cellHeight);
            // Bounds are written on every full paint; GetMonthAt, hit testing and RepaintSelection
            // read them.
            mi.SetBounds(new Rectangle(left, top, monthWidth, monthHeight));
            // Background first so the title, names and days draw on top of it.
            this.DrawMonthBackground(g, left, top, monthWidth, monthHeight);
            this.DrawTitle(g, mi, left, top, monthWidth, monthHeight, titleHeight);
            // After this the running top is the top of the day-name row.
            top += titleHeight + this.titleSpacing;
            if (this.showDayNames)
            {
                this.DrawDayNames(g, mi, left, top, monthWidth, monthHeight, titleHeight, cellWidth, cellHeight);
            }
            // The day-name row height is always added first and then taken back when names are
            // hidden. dayNamesSpacing stays in either case.
            top += (cellHeight + this.dayNamesSpacing) + this.verticalSpacing;
            if (!this.showDayNames)
            {
                // Example: cell height 16, dayNamesSpacing 1 and vertical spacing 4 move top by
                // 21; with names hidden 20 is taken back, leaving 1.
                top -= cellHeight + this.verticalSpacing;
            }
            if (this.showDaysSeparator)
            {
                // Leaves room below the day names for the separator line before the first day row
                // starts.
                top += this.daysSeparatorWidth;
            }
            int cellX;
            int cellY;
            // A full draw, not a single-cell draw. This pass records cell bounds that hit testing
            // and partial repaints use later.
            this.DrawDays(g, mi, left, top, monthWidth, monthHeight, titleHeight, cellWidth, cellHeight, false, System.DateTime.MinValue, out cellX, out cellY);
            // monthTop, not the moved top, is passed, so the footer is placed from the block's own
            // top edge.
            this.DrawFooter(g, mi, left, monthTop, monthWidth, monthHeight, titleHeight, cellWidth, cellHeight);
        }

        private void DrawMonthBackground(System.Drawing.Graphics g, int left, int top, int monthWidth, int monthHeight)
        {
            // Only with no BackgroundImage and both gradient colours set; otherwise the block
            // keeps whatever the background paint left.
            if (((this.BackgroundImage == null) && (this.monthGradientStartColor != System.Drawing.Color.Empty)) && (this.monthGradientEndColor != System.Drawing.Color.Empty))
            {
                Rectangle rectangle = new Rectangle(left, top, monthWidth, monthHeight);
                // The month gradient always runs left to right; TitleGradientMode applies only to
                // the title.
                using (Brush brush = new LinearGradientBrush(rectangle, this.monthGradientStartColor, this.monthGradientEndColor, LinearGradientMode.Horizontal))
                {
                    g.FillRectangle(brush, rectangle);
                }
            }
        }

        private void DrawTitle(System.Drawing.Graphics g, WeekRow mi, int left, int top, int monthWidth, int monthHeight, int titleHeight)
        {
            // Background, then border, then text, so the text stays on top of both.
            this.DrawTitleBackground(g, left, top, monthWidth, monthHeight, titleHeight);
            if (this.showTitleBorder)
            {
                this.DrawTitleBorder(g, left, top, monthWidth, monthHeight, titleHeight);
            }
            // Cell 0 may belong to the previous month, so the scan moves on to the first Current
            // cell to find the month and year this block shows.
            DayCell firstCell = mi.GetDays()[0];
            int index = 1;
            // The loop ends within the first week row: BuildDays steps back at most six days from
            // the 1st, so day 1, a Current cell, lies in cells 0 to 6.
            while (firstCell.GetKind() != DateKind.Current)
            {
                firstCell = mi.GetDays()[index++];
            }
            int month = firstCell.GetDate().Month;
            DateTimeFormatInfo currentInfo = DateTimeFormatInfo.CurrentInfo;
            // Month names come from the current culture at paint time.
            string monthName = currentInfo.GetMonthName(month);
            int year = firstCell.GetDate().Year;
            // Two spaces between month and year. The year hit area below is offset by the measured
            // width of the month name plus these same two spaces, so both must change together.
            string title = monthName + "  " + year.ToString();
            System.Drawing.Size titleSize = GdiTextHelper.MeasureText(title, this.titleFont);
            ContentAlignment alignment = ContentAlignment.MiddleCenter;
            // Centred positions; example: a 172 px month and a 100 px title give textLeft = left +
            // 36. Top and Bottom alignment replace textTop below.
            int textLeft = left + ((monthWidth - titleSize.Width) / 2);
            int textTop = top + ((titleHeight - titleSize.Height) / 2);
            // Top and Bottom alignment nudge the text by 1 px toward the title edge, and the
            // recorded name and year bounds follow the same position.
            int offset = 0;
            if (this.titleAlignment == TitleAlignment.Top)
            {
                textTop = top + 1;
                alignment = ContentAlignment.TopCenter;
                offset = 1;
            }
            else if (this.titleAlignment == TitleAlignment.Bottom)
            {
                // Example: top 0, title height 26 and text height 13 give textTop = 26 - 14 = 12.
                textTop = (top + titleHeight) - (titleSize.Height + 1);
                alignment = ContentAlignment.BottomCenter;
                offset = -1;
            }
            // The label is drawn into the whole title rectangle, shifted by offset, and alignment
            // does the centring; textLeft and textTop only feed the click areas below.
            GdiTextHelper.DrawLabel(g, new Rectangle(left, top + offset, monthWidth, titleHeight), title, this.titleFont, this.titleForeColor, SystemColors.GrayText, true, alignment, RightToLeft.No, 0, System.Drawing.Rectangle.Empty);
            System.Drawing.Size monthSize = GdiTextHelper.MeasureText(monthName, this.titleFont);
            // These rectangles are the click areas for the month menu and the year editor. They
            // must match where the text is drawn.
            mi.SetMonthNameBounds(new Rectangle(textLeft, textTop, monthSize.Width, monthSize.Height));
            System.Drawing.Size monthSpaceSize = GdiTextHelper.MeasureText(monthName + "  ", this.titleFont);
            System.Drawing.Size yearSize = GdiTextHelper.MeasureText(year.ToString(), this.titleFont);
            // Example: if the month name plus two spaces measures 60 px, the year area starts 60
            // px right of the name's left edge.
            mi.SetYearBounds(new Rectangle(textLeft + monthSpaceSize.Width, textTop, yearSize.Width, yearSize.Height));
            // Stores the displayed month and year on the block, which GetMonthByNumber,
            // IsFirstDayOfFirstMonth and IsLastDayOfLastMonth read later.
            mi.SetMonth(month);
            mi.SetYear(year);
            // The whole title strip is recorded too, so HitTestCore can report Title for points
            // outside the name and year.
            mi.SetTitleBounds(new Rectangle(left, top, monthWidth, titleHeight));
            // Navigation arrows belong to the first and last month of the top row only.
            if ((mi.GetRow() == 0) && ((mi.GetColumn() == 0) || (mi.GetColumn() == (this.calendarDimensions.Width - 1))))
            {
                this.DrawArrows(g, mi, left, top, monthWidth, monthHeight, titleHeight);
            }
        }

        private void DrawTitleBackground(System.Drawing.Graphics g, int left, int top, int monthWidth, int monthHeight, int titleHeight)
        {
            // A Raised title border paints its own 3D frame, so no background is filled under it.
            if ((this.titleBackgroundStyle == BackgroundStyle.None) || (this.titleBorderStyle == TitleBorderStyle.Raised))
            {
                return;
            }
            if ((this.titleBackgroundStyle == BackgroundStyle.Image) && (this.titleBackgroundImage != null))
            {
                // The image is stretched into the title rectangle, inset by 1 px on each side so
                // the border stays visible.
                g.DrawImage(this.titleBackgroundImage, new Rectangle(left + 1, top + 1, monthWidth - 2, titleHeight - 2), 0, 0, this.titleBackgroundImage.Width, this.titleBackgroundImage.Height, GraphicsUnit.Pixel);
                return;
            }
            // A gradient needs both colours; with either one Empty the fill falls back to solid
            // TitleBackColor.
            if (((this.titleBackgroundStyle == BackgroundStyle.Gradient) && (this.titleGradientStartColor != System.Drawing.Color.Empty)) && (this.titleGradientEndColor != System.Drawing.Color.Empty))
            {
                using (Brush brush = new LinearGradientBrush(new Rectangle(left, top, monthWidth - 2, titleHeight - 2), this.titleGradientStartColor, this.titleGradientEndColor, this.titleGradientMode))
                {
                    // The fill is inset 1 px on each side, the same inset the title border is
                    // drawn at.
                    g.FillRectangle(brush, left + 1, top + 1, monthWidth - 2, titleHeight - 2);
                }
            }
            else
            {
                // Also reached for Image style without an image, which gets the solid colour too.
                using (Brush brush2 = new System.Drawing.SolidBrush(this.titleBackColor))
                {
                    g.FillRectangle(brush2, left + 1, top + 1, monthWidth - 2, titleHeight - 2);
                }
            }
        }

        /// <summary>
        /// Rectangles are drawn at width - 3 and height - 3 because DrawRectangle covers one pixel
        /// beyond the given size, keeping the outline inside the 1 px inset.
        /// </summary>
        private void DrawTitleBorder(System.Drawing.Graphics g, int left, int top, int monthWidth, int monthHeight, int titleHeight)
        {
            if (this.titleBorderStyle == TitleBorderStyle.Colored)
            {
                using (System.Drawing.Pen pen = new System.Drawing.Pen(this.titleBorderColor))
                {
                    g.DrawRectangle(pen, left + 1, top + 1, monthWidth - 3, titleHeight - 3);
                }
            }
            else if (this.titleBorderStyle == TitleBorderStyle.Single)
            {
                // Single always draws in black; TitleBorderColor is used only by the Colored
                // style.
                g.DrawRectangle(System.Drawing.Pens.Black, left + 1, top + 1, monthWidth - 3, titleHeight - 3);
            }
            else if (this.titleBorderStyle == TitleBorderStyle.Raised)
            {
                Rectangle rectangle = new Rectangle(left, top, monthWidth, titleHeight);
                // Raised draws an etched 3D frame over the full title rectangle, with no inset.
                ControlPaint.DrawBorder3D(g, rectangle, Border3DStyle.Etched, Border3DSide.All);
            }
            else if (this.titleBorderStyle == TitleBorderStyle.Gradient)
            {
                // A Gradient border reuses the title gradient colours when that background is
                // active, otherwise a frame derived from TitleBackColor, and a plain black
                // rectangle when that colour is Empty.
                if (((this.titleBackgroundStyle == BackgroundStyle.Gradient) && (this.titleGradientStartColor != System.Drawing.Color.Empty)) && (this.titleGradientEndColor != System.Drawing.Color.Empty))
                {
                    BitmapUtility.DrawGradientFrame(g, new Rectangle(left + 1, top + 1, monthWidth - 2, titleHeight - 2), this.titleGradientStartColor, this.titleGradientEndColor);
                }
                else if (this.titleBackColor != System.Drawing.Color.Empty)
                {
                    BitmapUtility.DrawGradientFrame(g, new Rectangle(left + 1, top + 1, monthWidth - 2, titleHeight - 2), this.titleBackColor, true);
                }
                else
                {
                    g.DrawRectangle(System.Drawing.Pens.Black, left + 1, top + 1, monthWidth - 3, titleHeight - 3);
                }
            }
        }

        /// <summary>
        /// Day names start after the week number column and its separator when those are shown, so
        /// they line up with the day columns.
        /// </summary>
        private void DrawDayNames(System.Drawing.Graphics g, WeekRow mi, int left, int top, int monthWidth, int monthHeight, int titleHeight, int cellWidth, int cellHeight)
        {
            DayCell[] dayNameCells = mi.GetDayNames();
            // Names start after the month padding, at the same x as the first day column when no
            // week numbers are shown.
            int x = left + this.monthPadding;
            int y = top;
            if (this.showWeekNumbers)
            {
                x += cellWidth + this.horizontalSpacing;
            }
            if (this.showWeekNumbersSeparator)
            {
                x += this.weekNumbersSeparatorWidth;
            }
            // Index 0 is FirstDayOfWeek, so name i sits above day column i.
            string[] names = this.GetDayNames();
            int length = names.GetLength(0);
            for (int i = 0; i < length; i++)
            {
                // The default is the first character of each name. The full abbreviated name is
                // used only in Abbreviated style.
                string text = names[i][0].ToString();
                if (this.dayNameStyle == DayNameStyle.Abbreviated)
                {
                    text = names[i].ToString();
                }
                Rectangle cellRect = new Rectangle(x, y, cellWidth, cellHeight);
                // With an Empty back colour this brush has alpha 0 and the fill leaves the
                // background visible.
                using (Brush brush = new System.Drawing.SolidBrush(this.dayNamesBackColor))
                {
                    g.FillRectangle(brush, cellRect);
                }
                // Each day-name cell carries the date of the day cell in the same column, so a hit
                // test on a name can report a date.
                dayNameCells[i] = new DayCell(mi.GetDays()[i].GetDate(), DateKind.DayName);
                dayNameCells[i].SetBounds(cellRect);
                GdiTextHelper.DrawLabel(g, new Rectangle(x, y, cellWidth, cellHeight), text, this.Font, this.dayNamesForeColor, SystemColors.GrayText, true, ContentAlignment.MiddleCenter, RightToLeft.No, 0, System.Drawing.Rectangle.Empty);
                if (this.showDayNamesBorder)
                {
                    using (System.Drawing.Pen pen = new System.Drawing.Pen(this.dayNamesBorderColor))
                    {
                        // The rectangle is one pixel smaller than the cell because DrawRectangle
                        // covers one pixel past its size.
                        g.DrawRectangle(pen, x, y, cellWidth - 1, cellHeight - 1);
                    }
                }
                // Steps one cell plus the horizontal gap, the same column step DrawDays uses.
                x += this.horizontalSpacing + cellWidth;
            }
            // y moves to the line just under the name row, where the separator is drawn.
            y += cellHeight + this.dayNamesSpacing;
            if (this.showDaysSeparator)
            {
                using (System.Drawing.Pen pen2 = new System.Drawing.Pen(this.daysSeparatorColor, (float)this.daysSeparatorWidth))
                {
                    // The separator is centred on its own width, spanning the month minus padding
                    // on both sides.
                    g.DrawLine(pen2, new Point(left + this.monthPadding, y + (this.daysSeparatorWidth / 2)), new Point((left + this.monthPadding) + (monthWidth - (this.monthPadding * 2)), y + (this.daysSeparatorWidth / 2)));
                }
            }
        }

        /// <summary>
        /// Rotates the culture's names so that index 0 is FirstDayOfWeek, the first column of the
        /// day grid. Example: with Monday first, names run Mon through Sun.
        /// </summary>
        private string[] GetDayNames()
        {
            DateTimeFormatInfo currentInfo = DateTimeFormatInfo.CurrentInfo;
            // Full names by default; Abbreviated style swaps in the culture's abbreviated names.
            string[] dayNames = currentInfo.DayNames;
            if (this.dayNameStyle == DayNameStyle.Abbreviated)
            {
                dayNames = currentInfo.AbbreviatedDayNames;
            }
            string[] orderedNames = new string[7];
            DayOfWeek firstDay = this.firstDayOfWeek;
            int index = 0;
            int dayIndex = (int)firstDay;
            while (index < 7)
            {
                orderedNames[index] = dayNames[dayIndex];
                index++;
                // Example: with Monday (1) first, the indices read 1, 2, 3, 4, 5, 6, then wrap to
                // 0 for Sunday.
                dayIndex = (dayIndex + 1) % 7;
            }
            return orderedNames;
        }

        /// <summary>
        /// In single-cell mode only the cell whose date equals singleDateTime is drawn. Its
        /// position comes back through cellX and cellY, and the stored bounds are not touched, so
        /// an off-screen buffer can repaint one cell.
        /// </summary>
        private void DrawDays(System.Drawing.Graphics g, WeekRow mi, int left, int top, int monthWidth, int monthHeight, int titleHeight, int cellWidth, int cellHeight, bool singleCellDrawing, System.DateTime singleDateTime, out int cellX, out int cellY)
        {
            // Both outputs start at 0 and stay so unless single-cell mode finds its date.
            cellY = cellX = 0;
            if (!singleCellDrawing)
            {
                // Only a full pass stores the grid's top edge; RepaintSelection needs it to place
                // single cells inside its month-sized buffer.
                mi.SetDaysTop(top);
            }
            DayCell[] days = mi.GetDays();
            DayCell[] weekNumbers = mi.GetWeekNumbers();
            // Start colours; each branch below overwrites them for the cell it draws.
            System.Drawing.Color textColor = this.ForeColor;
            System.Drawing.Color fillColor = this.BackColor;
            int x = left + this.monthPadding;
            int y = top;
            if (this.showWeekNumbers)
            {
                if (!singleCellDrawing)
                {
                    int rowY = y;
                    for (int i = 0; i < weekNumbers.Length; i++)
                    {
                        DayCell weekCell = weekNumbers[i];
                        textColor = this.weekNumbersForeColor;
                        fillColor = this.weekNumbersBackColor;
                        Rectangle rectangle = new Rectangle(x, rowY, cellWidth, cellHeight);
                        // Week-number bounds are stored for HitTestCore, which reports a
                        // WeekNumber hit with the row's first date.
                        weekCell.SetBounds(rectangle);
                        using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(fillColor))
                        {
                            g.FillRectangle(brush, rectangle);
                        }
                        GdiTextHelper.DrawLabel(g, new Rectangle(x, rowY, cellWidth, cellHeight), weekCell.GetWeekNumber().ToString(), this.Font, textColor, SystemColors.GrayText, true, ContentAlignment.MiddleCenter, RightToLeft.No, 0, System.Drawing.Rectangle.Empty);
                        if (this.showWeekNumbersBorder)
                        {
                            using (System.Drawing.Pen pen = new System.Drawing.Pen(this.weekNumbersBorderColor))
                            {
                                g.DrawRectangle(pen, x, rowY, cellWidth - 1, cellHeight - 1);
                            }
                        }
                        // rowY stops at the last row, so the separator line ends at the middle of
                        // the last week number cell.
                        if (i != (weekNumbers.Length - 1))
                        {
                            rowY += this.verticalSpacing + cellHeight;
                        }
                    }
                    if (this.showWeekNumbersSeparator)
                    {
                        using (System.Drawing.Pen pen2 = new System.Drawing.Pen(this.weekNumbersSeparatorColor, (float)this.weekNumbersSeparatorWidth))
                        {
                            // Example: cell width 20 and a 1 px separator put the line at x + 20,
                            // from the middle of the first row to the middle of the last.
                            g.DrawLine(pen2, new Point(x + cellWidth + (this.weekNumbersSeparatorWidth / 2), y + (cellHeight / 2)), new Point(x + cellWidth + (this.weekNumbersSeparatorWidth / 2), rowY + (cellHeight / 2)));
                        }
                    }
                }
                // Both left and x skip the week column, separator and margin. The x reset at the
                // end of each row then starts after the week numbers.
                left += cellWidth + this.horizontalSpacing;
                x += cellWidth + this.horizontalSpacing;
                if (this.showWeekNumbersSeparator)
                {
                    left += this.weekNumbersSeparatorWidth;
                    x += this.weekNumbersSeparatorWidth;
                }
                left += this.weekNumbersMargin;
                x += this.weekNumbersMargin;
            }
            // Six rows of seven cells, read row-major, so cell index = row * 7 + col.
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 7; col++)
                {
                    DayCell cell = days[(row * 7) + col];
                    // Skipped cells still advance x, so the column position of the target cell
                    // comes out right.
                    if (singleCellDrawing && (cell.GetDate() != singleDateTime))
                    {
                        x += this.horizontalSpacing + cellWidth;
                        continue;
                    }
                    bool isBolded = this.IsBoldedDate(cell.GetDate());
                    bool isMonthlyBolded = this.IsMonthlyBoldedDate(cell.GetDate());
                    bool isAnnuallyBolded = this.IsAnnuallyBoldedDate(cell.GetDate());
                    bool isSpecial = (isBolded || isMonthlyBolded) || isAnnuallyBolded;
                    // Highlight precedence: exact bolded dates, then monthly, then annually, then
                    // the cell's month kind.
                    if (isSpecial)
                    {
                        if (isBolded)
                        {
                            textColor = this.boldedForeColor;
                            fillColor = this.boldedBackColor;
                        }
                        else if (isMonthlyBolded)
                        {
                            textColor = this.monthlyBoldedForeColor;
                            fillColor = this.monthlyBoldedBackColor;
                        }
                        else if (isAnnuallyBolded)
                        {
                            textColor = this.annuallyBoldedForeColor;
                            fillColor = this.annuallyBoldedBackColor;
                        }
                    }
                    else if (cell.GetKind() == DateKind.Previous)
                    {
                        textColor = this.previousDaysForeColor;
                        fillColor = this.previousDaysBackColor;
                    }
                    else if (cell.GetKind() == DateKind.Next)
                    {
                        textColor = this.nextDaysForeColor;
                        fillColor = this.nextDaysBackColor;
                    }
                    else if (cell.GetKind() == DateKind.Current)
                    {
                        // Current days use the control's ForeColor for text.
                        textColor = this.ForeColor;
                        fillColor = this.currentDaysBackColor;
                    }
                    Rectangle cellRect = new Rectangle(x, y, cellWidth, cellHeight);
                    if (!singleCellDrawing)
                    {
                        // A full pass records where each cell was drawn; single-cell mode leaves
                        // these bounds alone.
                        cell.SetBounds(cellRect);
                    }
                    else
                    {
                        cellX = cellRect.Left;
                        cellY = cellRect.Top;
                    }
                    bool isVisible = true;
                    // Hidden leading and trailing days get no fill and no text, but the today
                    // marker below is still drawn on them.
                    if (((cell.GetKind() == DateKind.Previous) && !this.showPreviousMonthDays) || ((cell.GetKind() == DateKind.Next) && !this.showNextMonthDays))
                    {
                        isVisible = false;
                    }
                    if (isVisible)
                    {
                        // An Empty fill colour has alpha 0, so the brush paints nothing visible
                        // and the background shows through.
                        using (System.Drawing.Brush brush2 = new System.Drawing.SolidBrush(fillColor))
                        {
                            g.FillRectangle(brush2, cellRect);
                        }
                    }
                    // Cell dates are midnight values, and todayDate is stored without time, so
                    // this exact comparison matches the right cell.
                    if (this.showTodayMarker && (DateTime.Compare(cell.GetDate(), this.todayDate) == 0))
                    {
                        System.Drawing.Image image = defaultTodayImage;
                        if (this.todayImage != null)
                        {
                            image = this.todayImage;
                        }
                        Rectangle markerRect = new Rectangle(x, y, cellWidth, cellHeight);
                        // The marker is drawn 4 px larger than the cell on every side so it frames
                        // the day number.
                        markerRect.Inflate(4, 4);
                        // Example: a 20 x 16 cell gives a 28 x 24 marker starting 4 px left of and
                        // above the cell.
                        g.DrawImage(image, markerRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                    }
                    if (isVisible)
                    {
                        // Leading and trailing days are highlighted only when they belong to the
                        // month just before the first shown month or just after the last one, so a
                        // date is not marked twice across adjacent month blocks.
                        bool isBeforeFirstMonth = cell.GetDate().Month == (this.months[0, 0].GetMonth() - 1);
                        bool isAfterLastMonth = cell.GetDate().Month == (this.months[this.calendarDimensions.Height - 1, this.calendarDimensions.Width - 1].GetMonth() + 1);
                        // Both bounds are inclusive and compared with any time of day they carry.
                        if ((cell.GetDate() >= this.selectionStart) && (cell.GetDate() <= this.selectionEnd))
                        {
                            if (((cell.GetKind() == DateKind.Current) || isBeforeFirstMonth) || isAfterLastMonth)
                            {
                                Rectangle rect = cell.GetBounds();
                                if (singleCellDrawing)
                                {
                                    rect = new Rectangle(cellX, cellY, cellWidth, cellHeight);
                                }
                                // With no selection image, SelectionShape picks the fill. With
                                // one, the image is stretched into the cell except on TodayDate,
                                // where the marker drawn above stays visible.
                                if (this.selectionImage == null)
                                {
                                    if (this.selectionShape == SelectionShape.Ellipse)
                                    {
                                        using (System.Drawing.Brush brush3 = new System.Drawing.SolidBrush(this.selectionBackColor))
                                        {
                                            g.FillEllipse(brush3, rect);
                                        }
                                    }
                                    else if (this.selectionShape == SelectionShape.Rectangle)
                                    {
                                        using (System.Drawing.Brush brush4 = new System.Drawing.SolidBrush(this.selectionBackColor))
                                        {
                                            g.FillRectangle(brush4, rect);
                                        }
                                    }
                                }
                                else if (DateTime.Compare(cell.GetDate(), this.todayDate) != 0)
                                {
                                    g.DrawImage(this.selectionImage, rect, 0, 0, this.selectionImage.Width, this.selectionImage.Height, GraphicsUnit.Pixel);
                                }
                                // Selected days draw their number in the selection text colour,
                                // whatever colour was chosen above.
                                textColor = this.selectionForeColor;
                            }
                        }
                        System.Drawing.Font font = this.Font;
                        if (isSpecial)
                        {
                            // A new bold font is created for each highlighted cell and disposed
                            // right after its text is drawn.
                            font = new System.Drawing.Font(this.Font.FontFamily, this.Font.SizeInPoints, FontStyle.Bold);
                        }
                        // TodayDate is never dimmed, even when it lies outside Min/MaxDate.
                        if (this.dimOutOfRangeDates && (cell.GetDate() != this.todayDate))
                        {
                            if ((cell.GetDate() < this.minDate) || (cell.GetDate() > this.maxDate))
                            {
                                // Out-of-range dates override every other text colour, including
                                // the selection colour.
                                textColor = SystemColors.GrayText;
                            }
                        }
                        System.Drawing.Rectangle textRect = new System.Drawing.Rectangle(x, y, cellWidth, cellHeight);
                        // The number is drawn after the selection fill so it stays visible on top
                        // of it.
                        GdiTextHelper.DrawLabel(g, textRect, cell.GetDate().Day.ToString(), font, textColor, System.Drawing.SystemColors.GrayText, true, System.Drawing.ContentAlignment.MiddleCenter, System.Windows.Forms.RightToLeft.No, 0, System.Drawing.Rectangle.Empty);
                        System.Drawing.Color borderColor = System.Drawing.Color.Empty;
                        if (isSpecial)
                        {
                            // Only the bold copy is disposed; this.Font itself is never disposed
                            // here.
                            font.Dispose();
                            // Border precedence matches the colour precedence: bolded, then
                            // monthly, then annually.
                            if (isBolded && this.showBoldedBorder)
                            {
                                borderColor = this.boldedBorderColor;
                            }
                            else if (isMonthlyBolded && this.showMonthlyBoldedBorder)
                            {
                                borderColor = this.monthlyBoldedBorderColor;
                            }
                            else if (isAnnuallyBolded && this.showAnnuallyBoldedBorder)
                            {
                                borderColor = this.annuallyBoldedBorderColor;
                            }
                        }
                        else if ((cell.GetKind() == DateKind.Current) && this.showCurrentDaysBorder)
                        {
                            borderColor = this.currentDaysBorderColor;
                        }
                        else if ((cell.GetKind() == DateKind.Previous) && this.showPreviousDaysBorder)
                        {
                            borderColor = this.previousDaysBorderColor;
                        }
                        else if ((cell.GetKind() == DateKind.Next) && this.showNextDaysBorder)
                        {
                            borderColor = this.nextDaysBorderColor;
                        }
                        // Empty means no border was chosen for this cell.
                        if (borderColor != System.Drawing.Color.Empty)
                        {
                            using (System.Drawing.Pen pen3 = new System.Drawing.Pen(borderColor))
                            {
                                g.DrawRectangle(pen3, x, y, cellWidth - 1, cellHeight - 1);
                            }
                        }
                    }
                    x += this.horizontalSpacing + cellWidth;
                }
                x = left + this.monthPadding;
                // Each row starts one cell height plus the vertical gap lower.
                y += this.verticalSpacing + cellHeight;
            }
        }

        /// <summary>
        /// Composes the background, title and arrows of one month off-screen, then copies only the
        /// arrow rectangle to the window. A hover change does not repaint the whole control.
        /// </summary>
        private void RepaintArrow(WeekRow mi, ArrowDirection arrow)
        {
            Rectangle prevBounds = this.prevArrowBounds;
            Rectangle nextBounds = this.nextArrowBounds;
            int titleHeight = this.GetTitleHeight();
            Rectangle monthBounds = this.GetMonthBounds();
            int monthWidth = monthBounds.Width;
            int monthHeight = monthBounds.Height;
            // A fresh cache for every call, released at the end, so nothing from a previous arrow
            // repaint is reused.
            BitmapCache cache = new BitmapCache();
            System.Drawing.Graphics graphics = cache.GetGraphics(base.ClientRectangle.Width, base.ClientRectangle.Height);
            System.Windows.Forms.PaintEventArgs pevent = new System.Windows.Forms.PaintEventArgs(graphics, System.Drawing.Rectangle.Empty);
            // Recreates the parent-coloured background the way a normal paint starts.
            this.OnPaintBackground(pevent);
            if (this.BackgroundImage != null)
            {
                if (base.ClientRectangle.Width > 0)
                {
                    if (base.ClientRectangle.Height > 0)
                    {
                        // The background image is tiled over the whole client area of the cache,
                        // as the base paint would show it.
                        using (System.Drawing.Brush brush = new TextureBrush(this.BackgroundImage, WrapMode.Tile))
                        {
                            graphics.FillRectangle(brush, base.ClientRectangle);
                        }
                    }
                }
            }
            // The month gradient is redrawn only when the title has no background of its own to
            // cover it.
            if (this.titleBackgroundStyle == BackgroundStyle.None)
            {
                this.DrawMonthBackground(graphics, mi.GetBounds().Left, mi.GetBounds().Top, monthWidth, monthHeight);
            }
            this.DrawTitleBackground(graphics, mi.GetBounds().Left, mi.GetBounds().Top, monthWidth, monthHeight, titleHeight);
            this.DrawArrows(graphics, mi, mi.GetBounds().Left, mi.GetBounds().Top, monthWidth, monthHeight, titleHeight);
            // Draws straight to the window outside the paint cycle, so the copied rectangle
            // appears at once.
            System.Drawing.Graphics screen = System.Drawing.Graphics.FromHwnd(base.Handle);
            if (arrow == ArrowDirection.Previous)
            {
                // The cache has the client size, so the same rectangle serves as source and
                // destination.
                cache.DrawTo(screen, prevBounds, prevBounds);
            }
            else
            {
                cache.DrawTo(screen, nextBounds, nextBounds);
            }
            cache.Release();
            screen.Dispose();
        }

        /// <summary>
        /// Size of one month block in pixels. Example: cell 20 x 16, spacing 4, padding 4, no week
        /// numbers: width 4 + 24 + 140 + 4 = 172. Returns empty while initializing.
        /// </summary>
        private Rectangle GetMonthBounds()
        {
            if (this.initializing)
            {
                return System.Drawing.Rectangle.Empty;
            }
            int titleHeight = this.GetTitleHeight();
            int cellWidth;
            int cellHeight;
            this.GetCellSize(out cellWidth, out cellHeight);
            // The grid is seven cells, six gaps between them, and the padding on both sides.
            int monthWidth = this.monthPadding + (this.horizontalSpacing * 6) + (cellWidth * 7) + this.monthPadding;
            if (this.showWeekNumbers)
            {
                // Week numbers add one cell and one gap; example: 172 becomes 172 + 24 = 196.
                monthWidth += this.horizontalSpacing + cellWidth;
                if (this.showWeekNumbersSeparator)
                {
                    monthWidth += this.weekNumbersSeparatorWidth;
                }
                monthWidth += this.weekNumbersMargin;
            }
            int daysSeparator = 0;
            if (this.showDaysSeparator && this.showDayNames)
            {
                daysSeparator = this.daysSeparatorWidth;
            }
            int footerSeparator = 0;
            if (this.showFooter && this.showFooterSeparator)
            {
                footerSeparator = this.footerSeparatorWidth;
            }
            int footerHeight = 0;
            if (this.showFooter)
            {
                footerHeight = this.GetFooterHeight();
            }
            // The cellHeight * 7 term counts six day rows plus the day-name row, with six vertical
            // gaps; the day-name row and its gap are removed below when names are hidden.
            int monthHeight = 
                ((titleHeight + this.titleSpacing) + 
                daysSeparator + this.dayNamesSpacing) + 
                ((this.verticalSpacing * 6) + (cellHeight * 7)) + 
                this.daysBottomSpacing + 
                footerSeparator + footerHeight + this.bottomMargin;
            // Example: title 25, separator 1, day-name spacing 1, 6 * 4 + 7 * 16 = 136, bottom
            // spacing 1, footer separator 1, footer 28, margin 0 gives 193; hiding day names
            // removes 4 + 16 and gives 173.
            if (!this.showDayNames)
            {
                monthHeight -= this.verticalSpacing + cellHeight;
            }
            return new System.Drawing.Rectangle(0, 0, monthWidth, monthHeight);
        }

        /// <summary>
        /// The title is at least 16 px, or the image strip height when it has images, plus padding
        /// on both sides. Gradient borders take 4 px, other borders 2.
        /// </summary>
        private int GetTitleHeight()
        {
            int height = this.titleFont.Height;
            if ((this.imageStrip != null) && (this.imageStrip.GetImageCount() > 0))
            {
                // With images in the strip, the title must fit the taller of the font and the
                // image.
                height = System.Math.Max(height, this.imageStrip.GetImageSize().Height);
            }
            else
            {
                height = System.Math.Max(height, 0x10);
            }
            // Example: font height 13 becomes max(13, 16) = 16, plus 2 * 4 padding = 24, plus 2
            // for a non-gradient border = 26.
            height += this.titlePadding * 2;
            if (this.showTitleBorder)
            {
                if (this.titleBorderStyle == TitleBorderStyle.Gradient)
                {
                    height += 4;
                }
                else
                {
                    height += 2;
                }
            }
            return height;
        }

        /// <summary>
        /// The footer is at least as tall as a cell plus 4, so the today marker fits.
        /// </summary>
        private int GetFooterHeight()
        {
            int height = this.footerFont.Height;
            int cellWidth;
            int cellHeight;
            this.GetCellSize(out cellWidth, out cellHeight);
            // Example: font height 13 and cell height 16 give max(13, 20) = 20, plus 2 * 4 padding
            // = 28.
            height = System.Math.Max(height, cellHeight + 4);
            height += this.footerPadding * 2;
            return height;
        }

        /// <summary>
        /// Cell size depends on font, culture and adjustment, so the cache is cleared before
        /// measuring again. The control's own Size is set here; callers need not resize.
        /// </summary>
        private void UpdateSize()
        {
            this.cachedCellWidth = this.cachedCellHeight = -1;
            Rectangle monthBounds = this.GetMonthBounds();
            // Example: a 172 x 193 month in a 2 x 1 grid with border width and inset 1 gives 346 x
            // 195. Setting Size raises SizeChanged when it differs, which rebuilds the size-bound
            // caches.
            base.Size = new System.Drawing.Size((monthBounds.Width * this.GetCalendarDimensions().Width) + (this.GetBorderWidth() * 2), (monthBounds.Height * this.calendarDimensions.Height) + (this.GetBorderInset() * 2));
            if (base.DesignMode)
            {
                // Refreshes property grid values in the designer, since Size changed as a side
                // effect.
                TypeDescriptor.Refresh(this);
            }
        }

        /// <summary>
        /// Recreates all month blocks from displayStart, clamped so the last month does not pass
        /// MaxDate. Each block starts on the 1st of consecutive months, wrapping December to
        /// January of the next year. Skipped while initializing; EndInit runs it.
        /// </summary>
        private void BuildMonths()
        {
            if (this.initializing)
            {
                return;
            }
            int width = this.calendarDimensions.Width;
            int height = this.calendarDimensions.Height;
            // A fresh array replaces the old one, so the new blocks get their bounds only on the
            // next paint.
            this.months = new WeekRow[height, width];
            // The clamp reads the current dimensions, so the first month moves back when the last
            // block would pass MaxDate.
            System.DateTime start = this.ClampDisplayStart(this.displayStart);
            System.DateTime date = new System.DateTime(start.Year, start.Month, 1);
            int year = start.Year;
            int month = start.Month;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    DayCell[] weekNumbers;
                    DayCell[] days = this.BuildDays(date, out weekNumbers);
                    // Row and column are stored on each block so DrawTitle can tell which blocks
                    // carry arrows.
                    this.months[i, j] = new WeekRow(i, j);
                    this.months[i, j].SetDays(days);
                    this.months[i, j].SetWeekNumbers(weekNumbers);
                    // Example: starting in November with three blocks gives November, December,
                    // then January of the next year.
                    if (month == 12)
                    {
                        month = 1;
                        year++;
                    }
                    else
                    {
                        month++;
                    }
                    date = new System.DateTime(year, month, 1);
                }
            }
        }

        /// <summary>
        /// Builds 42 cells starting on the configured first weekday on or before firstDay. Kinds
        /// run Previous until the first day 1, Current until the next day 1, then Next.
        /// </summary>
        private DayCell[] BuildDays(System.DateTime firstDay, out DayCell[] weekNumbers)
        {
            DateTimeFormatInfo currentInfo = DateTimeFormatInfo.CurrentInfo;
            // Week numbers use the calendar of the current culture.
            Calendar calendar = currentInfo.Calendar;
            DayCell[] cells = new DayCell[0x2a];
            weekNumbers = null;
            DayCell firstDayOfWeekEntry = null;
            if (this.showWeekNumbers)
            {
                // Six entries, one per week row, only while week numbers are on; otherwise the out
                // array stays null.
                weekNumbers = new DayCell[6];
            }
            // Steps back at most six days to reach the first grid column.
            while (firstDay.DayOfWeek != this.firstDayOfWeek)
            {
                // Guards against stepping back past DateTime.MinValue. An empty array is returned
                // instead.
                if (firstDay == System.DateTime.MinValue)
                {
                    return new DayCell[0];
                }
                firstDay = firstDay.AddDays(-1.0);
            }
            // Example: February 2024 with Monday first starts on Monday Jan 29; cells 0 to 2 are
            // Previous, Feb 1 to 29 fill cells 3 to 31, and Mar 1 to 10 fill cells 32 to 41 as
            // Next.
            DateKind kind = DateKind.Previous;
            System.DateTime currentDay = firstDay;
            bool inCurrentMonth = false;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    // Each day 1 flips the state: the first flip enters the shown month, the
                    // second leaves it.
                    if (currentDay.Day == 1)
                    {
                        inCurrentMonth = !inCurrentMonth;
                        if (inCurrentMonth)
                        {
                            kind = DateKind.Current;
                        }
                        else
                        {
                            kind = DateKind.Next;
                        }
                    }
                    // Cells hold midnight dates, since the grid starts from a midnight 1st and
                    // steps by whole days.
                    DayCell cell = new DayCell(currentDay, kind);
                    cell.SetRow(i);
                    cell.SetColumn(j);
                    currentDay = currentDay.AddDays(1.0);
                    cells[(i * 7) + j] = cell;
                    if (j == 0)
                    {
                        // Remembers the row's first cell, whose date the week-number entry
                        // carries.
                        firstDayOfWeekEntry = cell;
                    }
                    // A row's week number is taken from its first Current day, or from its last
                    // cell when the row has no Current day. The entry carries the row's first
                    // date.
                    if ((this.showWeekNumbers && (weekNumbers[i] == null)) && (kind == DateKind.Current))
                    {
                        this.AddWeekNumber(firstDayOfWeekEntry, calendar, cell.GetDate(), currentInfo, weekNumbers, i);
                    }
                    // Only a row with no Current day reaches this, at its last cell; example: an
                    // all-Next last row takes its number from its seventh day.
                    if (((j == 6) && this.showWeekNumbers) && (weekNumbers[i] == null))
                    {
                        this.AddWeekNumber(firstDayOfWeekEntry, calendar, cell.GetDate(), currentInfo, weekNumbers, i);
                    }
                }
            }
            return cells;
        }

        private void AddWeekNumber(DayCell fistDayOfWeekEntry, Calendar calendar, System.DateTime currentDay, DateTimeFormatInfo format, DayCell[] weekNumbers, int weekNumberRowIndex)
        {
            DayCell entry = new DayCell(fistDayOfWeekEntry.GetDate(), DateKind.WeekNumber);
            // Uses the culture's week rule and first day of week, not the FirstDayOfWeek property.
            entry.SetWeekNumber(calendar.GetWeekOfYear(currentDay, format.CalendarWeekRule, format.FirstDayOfWeek));
            weekNumbers[weekNumberRowIndex] = entry;
        }

        /// <summary>
        /// A cell is as wide as the widest of "31" and, in Abbreviated style, each abbreviated day
        /// name, measured with GDI ABC widths, plus CellSizeAdjustment. The result is cached until
        /// reset to -1.
        /// </summary>
        private void GetCellSize(out int width, out int height)
        {
            if ((this.cachedCellWidth != -1) && (this.cachedCellHeight != -1))
            {
                width = this.cachedCellWidth;
                height = this.cachedCellHeight;
            }
            else
            {
                // The day number width is measured from the string "31".
                string text = "31";
                global::e.CharAbc abc = default(global::e.CharAbc);
                GdiTextHelper.GetStringMetrics(this.Font, text, out height, ref abc);
                // A + B + C is the full advance of the string; example: 1 + 12 + 1 gives 14 px.
                width = (abc.AbcA + abc.AbcB) + abc.AbcC;
                if ((this.dayNameStyle == DayNameStyle.Abbreviated) && this.HasAbbreviatedDayNames())
                {
                    DateTimeFormatInfo currentInfo = DateTimeFormatInfo.CurrentInfo;
                    string[] abbreviatedDayNames = currentInfo.AbbreviatedDayNames;
                    int length = abbreviatedDayNames.Length;
                    int maxWidth = 0;
                    for (int i = 0; i < length; i++)
                    {
                        // Each measurement overwrites height, so the final height comes from the
                        // last string measured.
                        GdiTextHelper.GetStringMetrics(this.Font, abbreviatedDayNames[i], out height, ref abc);
                        maxWidth = System.Math.Max(maxWidth, (abc.AbcA + abc.AbcB) + abc.AbcC);
                    }
                    // Cells are as wide as the widest of the day number and every abbreviated
                    // name.
                    width = Math.Max(width, maxWidth);
                }
                if (this.cellSizeAdjustment != System.Drawing.Size.Empty)
                {
                    // Adjustment is added after measuring, so example 14 + 4 gives a 18 px cell.
                    width += this.cellSizeAdjustment.Width;
                    height += this.cellSizeAdjustment.Height;
                }
                // Cached until UpdateSize or EndInit resets both values to -1.
                this.cachedCellWidth = width;
                this.cachedCellHeight = height;
            }
        }

        /// <summary>
        /// A culture whose abbreviated names equal its full names is treated as having none, so
        /// full names do not widen the cells.
        /// </summary>
        private bool HasAbbreviatedDayNames()
        {
            DateTimeFormatInfo currentInfo = DateTimeFormatInfo.CurrentInfo;
            string[] dayNames = currentInfo.DayNames;
            string[] abbreviatedDayNames = currentInfo.AbbreviatedDayNames;
            // Only Sunday's names, at index 0, are compared.
            return dayNames[0] != abbreviatedDayNames[0];
        }

        /// <summary>
        /// Keeps a copy of BackgroundImage stretched to the client size and rebuilds it only when
        /// that size changes. Zero-size clients are skipped.
        /// </summary>
        private void UpdateBackgroundBitmap()
        {
            if (base.BackgroundImage != null)
            {
                if (base.ClientRectangle.Width > 0)
                {
                    if (base.ClientRectangle.Height > 0)
                    {
                        if (this.backgroundBitmap != null)
                        {
                            int width = this.backgroundBitmap.Width;
                            int height = this.backgroundBitmap.Height;
                            // Only a size change forces a rebuild; a new image of the same size
                            // relies on the BackgroundImage setter disposing the old copy first.
                            if ((width != base.ClientRectangle.Width) || (height != base.ClientRectangle.Height))
                            {
                                this.backgroundBitmap.Dispose();
                                this.backgroundBitmap = new System.Drawing.Bitmap(base.BackgroundImage, base.ClientRectangle.Width, base.ClientRectangle.Height);
                            }
                        }
                        else
                        {
                            this.backgroundBitmap = new System.Drawing.Bitmap(base.BackgroundImage, base.ClientRectangle.Width, base.ClientRectangle.Height);
                        }
                    }
                }
            }
        }

        private void UpdateSelectionBitmap()
        {
            if (this.selectionImage != null)
            {
                // The previous scaled copy is disposed on every call, even when no source is set
                // any more.
                this.selectionImage.Dispose();
                this.selectionImage = null;
            }
            if (this.selectionImageSource != null)
            {
                if (base.ClientRectangle.Width > 0)
                {
                    // Stretched to the client width while keeping the source height; a zero-width
                    // client leaves no copy.
                    this.selectionImage = new System.Drawing.Bitmap(this.selectionImageSource, base.ClientRectangle.Width, this.selectionImageSource.Height);
                }
            }
        }

        private void DrawGradientBackground(System.Drawing.Graphics g)
        {
            // Fills the whole client area left to right when both month gradient colours are set
            // and there is no BackgroundImage.
            if (((this.monthGradientStartColor != System.Drawing.Color.Empty) && (this.monthGradientEndColor != System.Drawing.Color.Empty)) && (this.BackgroundImage == null))
            {
                Rectangle clientRectangle = base.ClientRectangle;
                using (LinearGradientBrush brush = new LinearGradientBrush(clientRectangle, this.monthGradientStartColor, this.monthGradientEndColor, LinearGradientMode.Horizontal))
                {
                    g.FillRectangle(brush, base.ClientRectangle);
                }
            }
        }

        /// <summary>
        /// Arrow keys move the selection by one day or one week; with Shift they extend or shrink
        /// it instead. The last arrow direction is always remembered for the next keystroke.
        /// </summary>
        private void HandleArrowKey(Keys keyCode)
        {
            // Shift is read from the live keyboard state, not from keyCode, so it works for keys
            // routed through ProcessDialogKey and OnKeyDown.
            bool shiftPressed = (Control.ModifierKeys & Keys.Shift) != Keys.None;
            int days = 0;
            switch (keyCode)
            {
                case Keys.Left:
                    days = -1;
                    break;

                case Keys.Up:
                    days = -7;
                    break;

                case Keys.Right:
                    days = 1;
                    break;

                case Keys.Down:
                    days = 7;
                    break;
            }
            // Non-arrow keys leave days at 0, so neither branch runs.
            if (days != 0)
            {
                if (shiftPressed)
                {
                    // The day count is not passed; ExtendSelection picks the step from the key and
                    // the limit.
                    this.ExtendSelection(keyCode);
                }
                else
                {
                    this.MoveSelection(keyCode, days);
                }
            }
            switch (keyCode)
            {
                case Keys.Left:
                    this.moveDirection = MonthPosition.Left;
                    break;

                case Keys.Up:
                    this.moveDirection = MonthPosition.Up;
                    break;

                case Keys.Right:
                    this.moveDirection = MonthPosition.Right;
                    break;

                case Keys.Down:
                    this.moveDirection = MonthPosition.Down;
                    break;
            }
        }

        /// <summary>
        /// With a multi-day selection, the move collapses it to one day measured from the edge the
        /// user was last moving toward. Without one, the single day moves by the given number of
        /// days and the view scrolls when the day leaves the first or last month shown.
        /// </summary>
        private void MoveSelection(Keys keyCode, int days)
        {
            if (this.selectionStart != this.selectionEnd)
            {
                bool horizontal = (keyCode == Keys.Left) || (keyCode == Keys.Right);
                bool vertical = (keyCode == Keys.Up) || (keyCode == Keys.Down);
                int step = 0;
                // A horizontal key after a vertical move, or before any move, adopts the key's own
                // direction, so the selection collapses toward that edge.
                if ((horizontal && (this.moveDirection != MonthPosition.Left)) && (this.moveDirection != MonthPosition.Right))
                {
                    if (keyCode == Keys.Left)
                    {
                        this.moveDirection = MonthPosition.Left;
                    }
                    else
                    {
                        this.moveDirection = MonthPosition.Right;
                    }
                }
                if (horizontal && (this.moveDirection == MonthPosition.Right))
                {
                    step = 1;
                    if (keyCode == Keys.Left)
                    {
                        step *= -1;
                    }
                    // Example: Jan 3 to Jan 5 after moving right: Right gives Jan 6 and Left gives
                    // Jan 4, each as a single day.
                    System.DateTime date = this.ClampDate(this.selectionEnd.AddDays((double)step));
                    // Moving right past the last shown month advances the view one month and
                    // rebuilds the grid.
                    if (date.Month == (this.months[this.calendarDimensions.Height - 1, this.calendarDimensions.Width - 1].GetMonth() + 1))
                    {
                        // The view moves one month forward; UpdateSelection with true then
                        // rebuilds the months.
                        this.displayStart = this.ClampDate(this.displayStart.AddMonths(1));
                        this.UpdateSelection(date, date, true);
                        base.Invalidate();
                    }
                    else
                    {
                        this.UpdateSelection(date, date, false);
                        base.Invalidate();
                    }
                    return;
                }
                if (horizontal && (this.moveDirection == MonthPosition.Left))
                {
                    step = 1;
                    if (keyCode == Keys.Left)
                    {
                        step *= -1;
                    }
                    System.DateTime date2 = this.ClampDate(this.selectionStart.AddDays((double)step));
                    // Stepping left into the month before the first shown one makes that date the
                    // new display start.
                    if (date2.Month == (this.months[0, 0].GetMonth() - 1))
                    {
                        this.displayStart = date2;
                        this.UpdateSelection(date2, date2, true);
                        base.Invalidate();
                    }
                    else
                    {
                        this.UpdateSelection(date2, date2, false);
                        base.Invalidate();
                    }
                    return;
                }
                // Up or Down after Left or Up moves from the start. Example: Jan 3 to Jan 5 gives
                // Jan 10 on Down, or Dec 27 on Up.
                if (vertical && ((this.moveDirection == MonthPosition.Left) || (this.moveDirection == MonthPosition.Up)))
                {
                    step = 7;
                    if (keyCode == Keys.Up)
                    {
                        step *= -1;
                    }
                    System.DateTime date3 = this.ClampDate(this.selectionStart.AddDays((double)step));
                    this.UpdateSelection(date3, date3, false);
                    base.Invalidate();
                    return;
                }
                if (vertical && ((this.moveDirection == MonthPosition.Right) || (this.moveDirection == MonthPosition.Down)))
                {
                    step = 7;
                    if (keyCode == Keys.Up)
                    {
                        step *= -1;
                    }
                    // Up or Down after Right or Down moves from the end; example: Jan 3 to Jan 5
                    // gives Jan 12 on Down.
                    System.DateTime date4 = this.ClampDate(this.selectionEnd.AddDays((double)step));
                    this.UpdateSelection(date4, date4, false);
                    base.Invalidate();
                    return;
                }
            }
            SelectionRange selectionRange = new SelectionRange(this.selectionStart, this.selectionEnd);
            // Example: Jan 31 with Right gives Feb 1; the clamp keeps the date within Min/MaxDate.
            System.DateTime newDate = this.ClampDate(this.selectionStart.AddDays((double)days));
            // A null result means the selection end lies outside every shown month. The view then
            // scrolls one month toward it when it is adjacent.
            WeekRow month = this.GetMonthByNumber(selectionRange.End.Month);
            if (month == null)
            {
                if (this.selectionEnd.Month == (this.months[0, 0].GetMonth() - 1))
                {
                    this.ScrollMonths(-1);
                    this.UpdateSelection(newDate, newDate, true);
                    base.Invalidate();
                }
                else if (this.selectionEnd.Month == (this.months[this.calendarDimensions.Height - 1, this.calendarDimensions.Width - 1].GetMonth() + 1))
                {
                    this.ScrollMonths(1);
                    this.UpdateSelection(newDate, newDate, true);
                    base.Invalidate();
                }
                return;
            }
            int lastColumn = this.calendarDimensions.Width - 1;
            int lastRow = this.calendarDimensions.Height - 1;
            // The block holding the selection end is tested as the first and the last block of the
            // grid.
            bool isLastMonth = (month.GetColumn() == lastColumn) && (month.GetRow() == lastRow);
            bool isFirstMonth = (month.GetColumn() == 0) && (month.GetRow() == 0);
            // The December to January case is tested on its own, because the month number wraps
            // and the plain greater-than comparison fails.
            if ((isLastMonth && (newDate.Month > selectionRange.End.Month)) || (isLastMonth && ((selectionRange.End.Month == 12) && (newDate.Month == 1))))
            {
                // Example: last shown month December, Dec 31 with Right gives Jan 1, which scrolls
                // one month forward.
                this.ScrollMonths(1);
                this.UpdateSelection(newDate, newDate, true);
                base.Invalidate();
            }
            else if ((isFirstMonth && (newDate.Month < selectionRange.Start.Month)) || (isFirstMonth && ((selectionRange.Start.Month == 1) && (newDate.Month == 12))))
            {
                this.ScrollMonths(-1);
                this.UpdateSelection(newDate, newDate, true);
                base.Invalidate();
            }
            else
            {
                // Staying inside the shown months repaints only the old and new cells, not the
                // whole control.
                this.UpdateSelection(newDate, newDate, false);
                this.RepaintSelection(selectionRange, newDate, true);
            }
        }

        /// <summary>
        /// Growth stops once the span reaches MaxSelectionCount days. Shrinking needs a count above
        /// 1. extendDirection tells which edge the next Left or Right moves.
        /// </summary>
        private void ExtendSelection(Keys keyCode)
        {
            // Whole days between start and end; example: Jan 1 to Jan 3 is 2, below 7 - 1, so the
            // range may grow.
            bool canGrow = (this.selectionEnd.Ticks - this.selectionStart.Ticks) / TicksPerDay < (this.maxSelectionCount - 1);
            // A limit of 1 allows no shrinking, since the selection is already a single day.
            bool canShrink = this.maxSelectionCount > 1;
            // With one day selected, the first Left or Right decides which edge later keys move.
            bool isSingle = this.selectionStart == this.selectionEnd;
            if (keyCode == Keys.Right)
            {
                if (isSingle && canGrow)
                {
                    this.extendDirection = MonthPosition.Right;
                    this.ExtendEndRight();
                }
                else if (!isSingle)
                {
                    if ((this.extendDirection == MonthPosition.Left) && canShrink)
                    {
                        this.extendDirection = MonthPosition.Left;
                        this.ShrinkStartRight();
                    }
                    else if ((this.extendDirection == MonthPosition.Right) && canGrow)
                    {
                        this.extendDirection = MonthPosition.Right;
                        this.ExtendEndRight();
                    }
                }
            }
            else if (keyCode == Keys.Left)
            {
                if (isSingle && canGrow)
                {
                    this.extendDirection = MonthPosition.Left;
                    this.ExtendStartLeft();
                }
                else if (!isSingle)
                {
                    if ((this.extendDirection == MonthPosition.Left) && canGrow)
                    {
                        this.extendDirection = MonthPosition.Left;
                        this.ExtendStartLeft();
                    }
                    else if ((this.extendDirection == MonthPosition.Right) && canShrink)
                    {
                        this.extendDirection = MonthPosition.Right;
                        this.ShrinkEndLeft();
                    }
                }
            }
            else if (keyCode == Keys.Up)
            {
                // Up grows the range whenever it may, whichever edge was last extended.
                if (canGrow)
                {
                    this.extendDirection = MonthPosition.Up;
                    this.ExtendStartUp();
                }
                else if ((this.extendDirection == MonthPosition.Down) && canShrink)
                {
                    // Once growth is blocked, Up shrinks the end, but only after a downward
                    // extension.
                    this.extendDirection = MonthPosition.Down;
                    this.ShrinkEndUp();
                }
            }
            else if (keyCode == Keys.Down)
            {
                if (canGrow)
                {
                    this.extendDirection = MonthPosition.Down;
                    this.ExtendEndDown();
                }
                else if ((this.extendDirection == MonthPosition.Up) && canShrink)
                {
                    // Once growth is blocked, Down shrinks the start, but only after an upward
                    // extension.
                    this.extendDirection = MonthPosition.Up;
                    this.ShrinkStartDown();
                }
            }
        }

        /// <summary>
        /// Moves the start back a week, or by fewer days so the total does not exceed
        /// MaxSelectionCount. Example: a 10-day limit with 5 days selected moves back 5.
        /// </summary>
        private void ExtendStartUp()
        {
            // Inclusive day count; example: Jan 1 to Jan 5 is 4 + 1 = 5.
            long selectedDays = ((this.selectionEnd.Ticks - this.selectionStart.Ticks) / TicksPerDay) + 1L;
            long remaining = this.maxSelectionCount - selectedDays;
            int step = 7;
            // With the span full, remaining is 0 and so is the step, leaving the start in place.
            if (step > ((int)remaining))
            {
                step = (int)remaining;
            }
            step *= -1;
            this.UpdateSelection(this.ClampDate(this.selectionStart.AddDays((double)step)), this.selectionEnd, false);
            base.Invalidate();
        }

        private void ExtendStartLeft()
        {
            this.UpdateSelection(this.ClampDate(this.selectionStart.AddDays(-1.0)), this.selectionEnd, false);
            // The single-cell repaint is skipped when the new start is the last day of the last
            // shown month.
            if (!this.IsLastDayOfLastMonth(this.selectionStart))
            {
                SelectionRange currentSelectionRange = new SelectionRange(this.selectionStart, this.selectionEnd);
                // With erase off, only the newly added start cell is redrawn.
                this.RepaintSelection(currentSelectionRange, this.selectionStart, false);
            }
        }

        /// <summary>
        /// Moves the start forward by up to a week, but never past the end; at least one day stays
        /// selected.
        /// </summary>
        private void ShrinkStartDown()
        {
            long selectedDays = ((this.selectionEnd.Ticks - this.selectionStart.Ticks) / TicksPerDay) + 1L;
            // At most selectedDays - 1; example: three selected days allow a step of 2, leaving
            // the end as the only day.
            int remaining = ((int)selectedDays) - 1;
            int step = 7;
            if (step > remaining)
            {
                step = remaining;
            }
            this.UpdateSelection(this.ClampDate(this.selectionStart.AddDays((double)step)), this.selectionEnd, false);
            base.Invalidate();
        }

        private void ShrinkStartRight()
        {
            // The old start is kept so its cell can be redrawn as unselected.
            System.DateTime oldStart = this.selectionStart;
            this.UpdateSelection(this.ClampDate(this.selectionStart.AddDays(1.0)), this.selectionEnd, false);
            if (!this.IsLastDayOfLastMonth(this.selectionStart))
            {
                SelectionRange currentSelectionRange = new SelectionRange(oldStart, oldStart);
                this.RepaintSelection(currentSelectionRange, this.selectionStart, true);
            }
        }

        private void ExtendEndDown()
        {
            long selectedDays = ((this.selectionEnd.Ticks - this.selectionStart.Ticks) / TicksPerDay) + 1L;
            long remaining = this.maxSelectionCount - selectedDays;
            int step = 7;
            if (step > ((int)remaining))
            {
                step = (int)remaining;
            }
            // Example: limit 10 with Jan 1 to Jan 5 selected: remaining 5, so the end moves to Jan
            // 10.
            this.UpdateSelection(this.selectionStart, this.ClampDate(this.selectionEnd.AddDays((double)step)), false);
            base.Invalidate();
        }

        private void ExtendEndRight()
        {
            // Moves the end one day later, clamped at MaxDate.
            this.UpdateSelection(this.selectionStart, this.ClampDate(this.selectionEnd.AddDays(1.0)), false);
            if (!this.IsLastDayOfLastMonth(this.selectionEnd))
            {
                SelectionRange currentSelectionRange = new SelectionRange(this.selectionStart, this.selectionEnd);
                this.RepaintSelection(currentSelectionRange, this.selectionEnd, true);
            }
        }

        private void ShrinkEndUp()
        {
            long selectedDays = ((this.selectionEnd.Ticks - this.selectionStart.Ticks) / TicksPerDay) + 1L;
            // Example: Jan 1 to Jan 4 allows a step of 3, leaving Jan 1 as a single day.
            int remaining = ((int)selectedDays) - 1;
            int step = 7;
            if (step > remaining)
            {
                step = remaining;
            }
            step *= -1;
            this.UpdateSelection(this.selectionStart, this.ClampDate(this.selectionEnd.AddDays((double)step)), false);
            base.Invalidate();
        }

        private void ShrinkEndLeft()
        {
            System.DateTime oldEnd = this.selectionEnd;
            // Moves the end one day earlier, clamped at MinDate.
            this.UpdateSelection(this.selectionStart, this.ClampDate(this.selectionEnd.AddDays(-1.0)), false);
            if (!this.IsFirstDayOfFirstMonth(this.selectionEnd))
            {
                SelectionRange currentSelectionRange = new SelectionRange(oldEnd, oldEnd);
                // The old end cell is erased and the start cell redrawn.
                this.RepaintSelection(currentSelectionRange, this.selectionStart, true);
            }
        }

        private bool IsFirstDayOfFirstMonth(System.DateTime date)
        {
            WeekRow month = this.months[0, 0];
            // Year, month and day 1 must all match the first block.
            return (((month.GetYear() == date.Year) && (month.GetMonth() == date.Month)) && (date.Day == 1));
        }

        private bool IsLastDayOfLastMonth(System.DateTime date)
        {
            int lastColumn = this.calendarDimensions.Width - 1;
            int lastRow = this.calendarDimensions.Height - 1;
            WeekRow month = this.months[lastRow, lastColumn];
            // Example: a last block showing February 2024 matches only Feb 29, 2024.
            return (((month.GetYear() == date.Year) && (month.GetMonth() == date.Month)) && (date.Day == System.DateTime.DaysInMonth(date.Year, date.Month)));
        }

        /// <summary>
        /// Redraws only the affected day cells through an off-screen buffer the size of one month.
        /// The buffer is reused while the month size is unchanged.
        /// </summary>
        private void RepaintSelection(SelectionRange oldSelectionRange, System.DateTime newDate, bool erasePreviousSelection)
        {
            // The block is found by month number alone; see GetMonthByNumber.
            WeekRow month = this.GetMonthByNumber(oldSelectionRange.Start.Month);
            // A size mismatch releases the old cache and starts a new one.
            if ((this.selectionBuffer == null) || (((System.Drawing.Image)this.selectionBuffer.GetBitmap()).Width != month.GetBounds().Width) || (((System.Drawing.Image)this.selectionBuffer.GetBitmap()).Height != month.GetBounds().Height))
            {
                if (this.selectionBuffer != null)
                {
                    this.selectionBuffer.Release();
                }
                this.selectionBuffer = new BitmapCache();
            }
            System.Drawing.Graphics graphics = this.selectionBuffer.GetGraphics(month.GetBounds().Width, month.GetBounds().Height);
            // Clears to BackColor before redrawing the affected cells.
            graphics.Clear(this.BackColor);
            int width;
            int height;
            this.GetCellSize(out width, out height);
            int titleHeight = this.GetTitleHeight();
            System.Drawing.Graphics screen = System.Drawing.Graphics.FromHwnd(base.Handle);
            // The background image is tiled across the month-sized buffer starting from the
            // buffer's origin.
            if ((this.BackgroundImage != null) && (base.ClientRectangle.Width > 0) && (base.ClientRectangle.Height > 0))
            {
                using (System.Drawing.Brush brush = new TextureBrush(this.BackgroundImage, WrapMode.Tile))
                {
                    graphics.FillRectangle(brush, base.ClientRectangle);
                }
            }
            else
            {
                this.DrawMonthBackground(graphics, 0, 0, month.GetBounds().Width, month.GetBounds().Height);
            }
            int cellX;
            int cellY;
            if (erasePreviousSelection)
            {
                // The days top is made relative to the month, because the buffer's origin is the
                // month's top-left corner.
                this.DrawDays(graphics, month, 0, month.GetDaysTop() - month.GetBounds().Top, month.GetBounds().Width, month.GetBounds().Height, titleHeight, width, height, true, oldSelectionRange.Start, out cellX, out cellY);
                // Example: month left 172 and cell x 30 copy buffer column 30 to screen column
                // 202; only that cell's rectangle is copied.
                this.selectionBuffer.DrawBitmapRegion(screen, new System.Drawing.Rectangle(month.GetBounds().Left + cellX, month.GetBounds().Top + cellY, width, height), new System.Drawing.Rectangle(cellX, cellY, width, height));
            }
            // The new date may lie in a different block from the old one, so the month is looked
            // up again.
            month = this.GetMonthByNumber(newDate.Month);
            this.DrawDays(graphics, month, 0, month.GetDaysTop() - month.GetBounds().Top, month.GetBounds().Width, month.GetBounds().Height, titleHeight, width, height, true, newDate, out cellX, out cellY);
            this.selectionBuffer.DrawBitmapRegion(screen, new Rectangle(month.GetBounds().Left + cellX, month.GetBounds().Top + cellY, width, height), new Rectangle(cellX, cellY, width, height));
            screen.Dispose();
        }

        private void UpdateBuffer()
        {
            if (base.ClientRectangle.Width > 0)
            {
                if (base.ClientRectangle.Height > 0)
                {
                    if (this.buffer != null)
                    {
                        // The old cache's images are disposed before a new cache replaces it.
                        this.buffer.DisposeImages();
                    }
                    this.buffer = new BitmapCache();
                    // The buffer has the client size; a zero-sized client keeps the old buffer.
                    this.bufferGraphics = this.buffer.GetGraphics(base.ClientRectangle.Width, base.ClientRectangle.Height);
                }
            }
        }

        /// <summary>
        /// Dates outside Min/MaxDate throw. A reversed pair collapses to date1. A span of
        /// MaxSelectionCount days or more is cut: if date1 is the current start, the start moves
        /// toward the end, otherwise the end moves toward the start. Example: limit 7 and Jan 1 to
        /// Jan 10 with Jan 1 unchanged gives Jan 4 to Jan 10.
        /// </summary>
        private void SetSelectionRangeCore(System.DateTime date1, System.DateTime date2)
        {
            string message = string.Empty;
            if ((date1.Ticks < this.minDate.Ticks) || (date2.Ticks < this.minDate.Ticks))
            {
                message = "Invalid parameter. DateTime value cannot be less than MinDate";
                throw new ArgumentException(message);
            }
            if ((date1.Ticks > this.maxDate.Ticks) || (date2.Ticks > this.maxDate.Ticks))
            {
                message = "Invalid parameter. DateTime value cannot be greater than MaxDate";
                throw new ArgumentException(message);
            }
            // A reversed pair keeps date1 and drops date2, giving a single day.
            if (date1.Ticks > date2.Ticks)
            {
                date2 = date1;
            }
            // Whole days between the dates; example: limit 7 with Jan 1 to Jan 8 is 7, which is
            // too long.
            if (((date2.Ticks - date1.Ticks) / TicksPerDay) >= this.maxSelectionCount)
            {
                if (date1.Ticks == this.selectionStart.Ticks)
                {
                    date1 = date2.AddDays((double)((1 - this.maxSelectionCount)));
                }
                else
                {
                    date2 = date1.AddDays((double)((this.maxSelectionCount - 1)));
                }
            }
            // Passes true, so BuildMonths runs whenever the range actually changed.
            this.UpdateSelection(date1, date2, true);
        }

        /// <summary>
        /// Pulls both ends into Min/MaxDate, then reapplies the length limit.
        /// </summary>
        private void ClampSelection()
        {
            if (this.selectionStart.Ticks < this.minDate.Ticks)
            {
                this.selectionStart = this.minDate;
            }
            if (this.selectionStart.Ticks > this.maxDate.Ticks)
            {
                this.selectionStart = this.maxDate;
            }
            if (this.selectionEnd < this.minDate)
            {
                this.selectionEnd = this.minDate;
            }
            if (this.selectionEnd > this.maxDate)
            {
                this.selectionEnd = this.maxDate;
            }
            // date1 is the current start here, so an over-long range loses days at the start;
            // example: limit 3 with Jan 1 to Jan 7 gives Jan 5 to Jan 7.
            this.SetSelectionRangeCore(this.selectionStart, this.selectionEnd);
        }

        /// <summary>
        /// Events fire and months rebuild only when a bound actually changed, so repeated calls
        /// with the same range are cheap.
        /// </summary>
        private void UpdateSelection(System.DateTime startDate, System.DateTime endDate, bool recalculateDateEntries)
        {
            if ((this.selectionStart != startDate) || (this.selectionEnd != endDate))
            {
                this.selectionStart = startDate;
                this.selectionEnd = endDate;
                if (recalculateDateEntries)
                {
                    // Rebuilds only when asked; paths that redraw single cells pass false.
                    this.BuildMonths();
                }
                this.OnDateChanged(new DateRangeEventArgs(this.selectionStart, this.selectionEnd));
            }
        }

        /// <summary>
        /// The end keeps its distance from the start, is clamped to MaxDate and to the length
        /// limit. Example: Jan 1 to Jan 3 moved to Feb 10 becomes Feb 10 to Feb 12. Returns false
        /// when the start is unchanged.
        /// </summary>
        private bool SetSelectionStartCore(System.DateTime date)
        {
            if (DateTime.Compare(this.selectionStart, date) != 0)
            {
                if (date.Ticks < this.minDate.Ticks)
                {
                    date = this.minDate;
                }
                if (date.Ticks > this.maxDate.Ticks)
                {
                    date = this.maxDate;
                }
                // Length in ticks before the move, so any time of day in either bound carries
                // over.
                long length = this.selectionEnd.Ticks - this.selectionStart.Ticks;
                this.selectionEnd = date;
                this.selectionEnd = this.selectionEnd.AddTicks(length);
                if (this.selectionEnd > this.maxDate)
                {
                    this.selectionEnd = this.maxDate;
                }
                // Example: limit 7 with start Jan 10 and end Jan 20 gives Jan 10 to Jan 16.
                if (((this.selectionEnd.Ticks - date.Ticks) / TicksPerDay) >= this.maxSelectionCount)
                {
                    this.selectionEnd = date;
                    this.selectionEnd = this.selectionEnd.AddDays((double)((this.maxSelectionCount - 1)));
                }
                // Passing the new start lets UpdateSelection see a change even though selectionEnd
                // was already written above.
                this.UpdateSelection(date, this.selectionEnd, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of SetSelectionStartCore: the start keeps its distance from the new end, is
        /// clamped to MinDate and to the length limit.
        /// </summary>
        private bool SetSelectionEndCore(System.DateTime date)
        {
            if (DateTime.Compare(this.selectionEnd, date) != 0)
            {
                if (date.Ticks < this.minDate.Ticks)
                {
                    date = this.minDate;
                }
                if (date.Ticks > this.maxDate.Ticks)
                {
                    date = this.maxDate;
                }
                // Length in ticks, so the new start sits the same distance before the new end.
                long ticks = this.selectionEnd.Ticks - this.selectionStart.Ticks;
                this.selectionStart = date;
                this.selectionStart = this.selectionStart.AddTicks(-ticks);
                if (this.selectionStart < this.minDate)
                {
                    this.selectionStart = this.minDate;
                }
                if (((date.Ticks - this.selectionStart.Ticks) / TicksPerDay) >= this.maxSelectionCount)
                {
                    this.selectionStart = date;
                    this.selectionStart = this.selectionStart.AddDays((double)((1 - this.maxSelectionCount)));
                }
                // The start was already written above, so the change UpdateSelection sees comes
                // from the end date.
                this.UpdateSelection(this.selectionStart, date, true);
                return true;
            }
            return false;
        }

        private bool SetMinDateCore(System.DateTime date)
        {
            string message = string.Empty;
            if (DateTime.Compare(date, this.minDate) != 0)
            {
                // A MinDate equal to MaxDate is rejected as well as a greater one.
                if (DateTime.Compare(date, this.maxDate) != -1)
                {
                    message = "MinDate cannot be greater than MaxDate";
                    throw new ArgumentException(message);
                }
                // defaultMinDate is also the lowest value accepted.
                if (DateTime.Compare(date, defaultMinDate) == -1)
                {
                    message = "MinDate cannot be less than the default minimum date of 01/01/1753";
                    throw new ArgumentException(message);
                }
                this.minDate = date;
                // ClampSelection pulls the selection inside the new limits and trims it.
                this.ClampSelection();
                return true;
            }
            return false;
        }

        private bool SetMaxDateCore(DateTime date)
        {
            string message = string.Empty;
            if (DateTime.Compare(date, this.maxDate) != 0)
            {
                // Only a value below MinDate is refused; a value equal to MinDate is accepted.
                if (DateTime.Compare(date, this.minDate) == -1)
                {
                    message = "MaxDate cannot be less than MinDate";
                    throw new ArgumentException(message);
                }
                // defaultMaxDate is also the highest value accepted.
                if (DateTime.Compare(date, defaultMaxDate) == 1)
                {
                    message = "MaxDate cannot be greater than the default maximum date of 12/31/9998";
                    throw new ArgumentException(message);
                }
                this.maxDate = date;
                this.ClampSelection();
                return true;
            }
            return false;
        }

        private System.DateTime[] ToDateArray(ArrayList list)
        {
            // A new array each call, so changing it leaves the list as it was.
            System.DateTime[] dates = new System.DateTime[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                dates[i] = (System.DateTime)list[i];
            }
            return dates;
        }

        private void FillDateList(System.DateTime[] dates, ArrayList list)
        {
            // Cleared first, so the call replaces the dates rather than appending.
            list.Clear();
            if ((dates != null) && (dates.Length > 0))
            {
                for (int i = 0; i < dates.Length; i++)
                {
                    list.Add(dates[i]);
                }
            }
            base.Invalidate();
        }

        /// <summary>
        /// Checked in a fixed order: arrows and the today link first, then per month title parts,
        /// footer, day names, week numbers, then day cells. Hidden leading and trailing days report
        /// as background.
        /// </summary>
        private CalendarHit HitTestCore(Point point)
        {
            // Arrow and today rectangles come first, so they win where they overlap a title or
            // footer.
            if (this.prevArrowBounds.Contains(point))
            {
                return new CalendarHit(point, HitArea2.PrevArrow);
            }
            if (this.nextArrowBounds.Contains(point))
            {
                return new CalendarHit(point, HitArea2.NextArrow);
            }
            if (this.todayBounds.Contains(point))
            {
                return new CalendarHit(point, HitArea2.TodayLink);
            }
            WeekRow month = this.GetMonthAt(point);
            if (month != null)
            {
                // Month name and year are tested before the wider title rectangle that contains
                // them.
                if (month.GetMonthNameBounds().Contains(point))
                {
                    return new CalendarHit(point, HitArea2.TitleMonth);
                }
                if (month.GetYearBounds().Contains(point))
                {
                    return new CalendarHit(point, HitArea2.TitleYear);
                }
                if (month.GetTitleBounds().Contains(point))
                {
                    return new CalendarHit(point, HitArea2.Title);
                }
                if (month.GetFooterBounds().Contains(point))
                {
                    return new CalendarHit(point, HitArea2.Footer);
                }
                DayCell[] dayNames = month.GetDayNames();
                // Day names and week numbers are tested only while shown.
                if ((dayNames != null) && this.showDayNames)
                {
                    for (int i = 0; i < dayNames.Length; i++)
                    {
                        DayCell nameCell = dayNames[i];
                        if (nameCell.GetBounds().Contains(point))
                        {
                            return new CalendarHit(point, HitArea2.DayName, nameCell.GetDate());
                        }
                    }
                }
                DayCell[] weekNumbers = month.GetWeekNumbers();
                if ((weekNumbers != null) && this.showWeekNumbers)
                {
                    for (int i = 0; i < weekNumbers.Length; i++)
                    {
                        DayCell weekCell = weekNumbers[i];
                        if (weekCell.GetBounds().Contains(point))
                        {
                            return new CalendarHit(point, HitArea2.WeekNumber, weekCell.GetDate());
                        }
                    }
                }
                DayCell[] days = month.GetDays();
                for (int j = 0; j < 6; j++)
                {
                    for (int k = 0; k < 7; k++)
                    {
                        DayCell cell = days[(j * 7) + k];
                        // Previous and Next cells count only while those days are shown; otherwise
                        // the point falls through to CalendarBackground.
                        if (cell.GetKind() == DateKind.Previous)
                        {
                            if (cell.GetBounds().Contains(point) && this.showPreviousMonthDays)
                            {
                                return new CalendarHit(point, HitArea2.PrevMonthDate, cell.GetDate());
                            }
                        }
                        if ((cell.GetKind() == DateKind.Next) && (cell.GetBounds().Contains(point) && this.showNextMonthDays))
                        {
                            return new CalendarHit(point, HitArea2.NextMonthDate, cell.GetDate());
                        }
                        if ((cell.GetKind() == DateKind.Current) && cell.GetBounds().Contains(point))
                        {
                            return new CalendarHit(point, HitArea2.Date, cell.GetDate());
                        }
                    }
                }
                // Inside a month but on none of the parts tested above.
                return new CalendarHit(point, HitArea2.CalendarBackground);
            }
            return new CalendarHit(point, HitArea2.Nowhere);
        }

        private CalendarHit HitTestArrows(Point point)
        {
            // Only the two arrow rectangles; HandleMouseMove uses this instead of the full hit
            // test.
            if (this.prevArrowBounds.Contains(point))
            {
                return new CalendarHit(point, HitArea2.PrevArrow);
            }
            if (this.nextArrowBounds.Contains(point))
            {
                return new CalendarHit(point, HitArea2.NextArrow);
            }
            return new CalendarHit(point, HitArea2.Nowhere);
        }

        private WeekRow GetMonthAt(Point pt)
        {
            int width = this.calendarDimensions.Width;
            int height = this.calendarDimensions.Height;
            // First block whose recorded bounds contain the point; null between or outside blocks.
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    WeekRow month = this.months[i, j];
                    if (month.GetBounds().Contains(pt))
                    {
                        return month;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// During a drag with mouse capture, movement extends the selection. Otherwise it only
        /// updates arrow hover state, and only when a repaint could be needed.
        /// </summary>
        private void HandleMouseMove(MouseEventArgs e)
        {
            if (this.mouseDragSelection && (base.Capture && (this.dragMonth != null)))
            {
                this.DragSelect(e);
            }
            else
            {
                Point pt = new Point(e.X, e.Y);
                CalendarHit hit = this.HitTestArrows(pt);
                // Runs when the pointer is on an arrow, or when an arrow still shows Hot or
                // Pressed and needs setting back to Normal.
                if ((hit.GetArea() == HitArea2.PrevArrow) || (hit.GetArea() == HitArea2.NextArrow) || (((hit.GetArea() != HitArea2.PrevArrow) && (this.prevArrowState != ArrowState.Normal)) || ((hit.GetArea() != HitArea2.NextArrow) && (this.nextArrowState != ArrowState.Normal))))
                {
                    this.UpdateArrowStates(pt, hit, false);
                }
            }
        }

        /// <summary>
        /// Turns pointer movement into a range from the drag start cell, walking cell by cell left,
        /// right, up or down inside the start month and capping at MaxSelectionCount. Moving into
        /// another shown month selects forward or backward to the hit date, which is capped the
        /// same way.
        /// </summary>
        private void DragSelect(MouseEventArgs e)
        {
            // Start position in the 42-cell array: index = row * 7 + column.
            int row = this.dragStartCell.GetRow();
            int column = this.dragStartCell.GetColumn();
            int index = (row * 7) + column;
            Point p = new Point(e.X, e.Y);
            bool inOtherMonth = false;
            WeekRow otherMonth = null;
            // Only a point outside the drag month looks for another block.
            if (!this.dragMonth.GetBounds().Contains(p))
            {
                otherMonth = this.FindMonthAt(p);
                if (otherMonth != null)
                {
                    inOtherMonth = true;
                }
            }
            // A cell's right edge includes the following horizontal gap plus 1 px, so the pointer
            // in a gap still counts as the nearer cell.
            int cellRight = ((this.dragStartCell.GetBounds().Left + this.dragStartCell.GetBounds().Width) + this.horizontalSpacing) + 1;
            // Example: a cell at left 30, width 20, spacing 4 gives a right edge of 55.
            int cellBottom = ((this.dragStartCell.GetBounds().Top + this.dragStartCell.GetBounds().Height) + this.verticalSpacing) + 1;
            if (!inOtherMonth)
            {
                // Pointer right of the start cell: walk right one cell per step until the pointer
                // is covered or the row ends, when index + 1 is a multiple of 7.
                if (e.X > cellRight)
                {
                    // boundDate starts from selectionStart and gains one day per cell walked.
                    System.DateTime boundDate = this.selectionStart;
                    while ((cellRight < e.X) && ((index + 1) % 7) != 0)
                    {
                        index = index + 1;
                        DayCell nextCell = this.dragMonth.GetDays()[index];
                        // The next cell's right edge reuses the start cell's width, since all
                        // cells share one size.
                        cellRight = ((nextCell.GetBounds().Left + this.dragStartCell.GetBounds().Width) + this.horizontalSpacing) + 1;
                        boundDate = this.ClampDate(boundDate.AddDays(1.0));
                        index = (nextCell.GetRow() * 7) + nextCell.GetColumn();
                    }
                    // SetSelectionRange trims the result to MaxSelectionCount.
                    this.SetSelectionRange(this.dragStartCell.GetDate(), boundDate);
                }
                else if ((e.X >= this.dragStartCell.GetBounds().Left) && (e.X <= cellRight))
                {
                    this.SetSelectionRange(this.dragStartCell.GetDate(), this.dragStartCell.GetDate());
                }
                else
                {
                    // Pointer left of the start cell: walk left from the cell of selectionStart
                    // until its left edge is at or left of the pointer, or the row begins.
                    System.DateTime leftDate = this.selectionStart;
                    DayCell startCell = this.FindDayCell(this.dragMonth, leftDate);
                    index = (startCell.GetRow() * 7) + startCell.GetColumn();
                    cellRight = startCell.GetBounds().Left;
                    while ((e.X < cellRight) && (index % 7) != 0)
                    {
                        index = index - 1;
                        DayCell previousCell = this.dragMonth.GetDays()[index];
                        cellRight = previousCell.GetBounds().Left;
                        leftDate = this.ClampDate(leftDate.AddDays(-1.0));
                        index = (previousCell.GetRow() * 7) + previousCell.GetColumn();
                    }
                    this.SetSelectionRange(leftDate, this.dragStartCell.GetDate());
                }
                // Edges are recomputed because the horizontal walk changed cellRight.
                cellRight = ((this.dragStartCell.GetBounds().Left + this.dragStartCell.GetBounds().Width) + this.horizontalSpacing) + 1;
                cellBottom = ((this.dragStartCell.GetBounds().Top + this.dragStartCell.GetBounds().Height) + this.verticalSpacing) + 1;
                // The vertical test runs after the horizontal one and replaces its range when the
                // pointer is above or below.
                if (e.Y > cellBottom)
                {
                    System.DateTime downDate = this.selectionStart;
                    bool inCurrentMonth = false;
                    // Walking down begins only from a Current cell.
                    if (this.dragStartCell.GetKind() == DateKind.Current)
                    {
                        inCurrentMonth = true;
                    }
                    // Downward walking stops at the last row or at the first cell outside the
                    // shown month.
                    while (((cellBottom < e.Y) && (row != 5)) && inCurrentMonth)
                    {
                        // index + 7 below 42 keeps the lookup inside the grid.
                        if ((index + 7) < 0x2a)
                        {
                            DayCell belowCell = this.dragMonth.GetDays()[index + 7];
                            if (inCurrentMonth)
                            {
                                cellBottom = ((belowCell.GetBounds().Top + this.dragStartCell.GetBounds().Height) + this.verticalSpacing) + 1;
                                downDate = belowCell.GetDate();
                                row = belowCell.GetRow();
                                index = (belowCell.GetRow() * 7) + belowCell.GetColumn();
                            }
                            inCurrentMonth = belowCell.GetKind() == DateKind.Current;
                        }
                    }
                    // Example: start Jan 3 walked down to Jan 17 is 14 days; with limit 7 that is
                    // 14 - 6 = 8 back, giving Jan 9.
                    int dayCount = (int)((downDate.Ticks - this.dragStartCell.GetDate().Ticks) / TicksPerDay);
                    if (dayCount > (this.maxSelectionCount - 1))
                    {
                        dayCount -= this.maxSelectionCount - 1;
                        downDate = this.ClampDate(downDate.AddDays((double)(-dayCount)));
                    }
                    this.SetSelectionRange(this.dragStartCell.GetDate(), downDate);
                }
                else if ((e.Y >= this.dragStartCell.GetBounds().Top) && (e.Y <= cellBottom))
                {
                    // Inside the start cell's row band, only a point within the cell itself resets
                    // to that single day.
                    if ((e.X >= this.dragStartCell.GetBounds().Left) && (e.X <= cellRight))
                    {
                        this.SetSelectionRange(this.dragStartCell.GetDate(), this.dragStartCell.GetDate());
                    }
                }
                else
                {
                    System.DateTime upDate = this.selectionStart;
                    DayCell startCell2 = this.FindDayCell(this.dragMonth, upDate);
                    index = (startCell2.GetRow() * 7) + startCell2.GetColumn();
                    cellBottom = startCell2.GetBounds().Top;
                    // Steps up a week at a time while the pointer is above the current cell's top
                    // and a row above exists.
                    while ((e.Y < cellBottom) && ((row != 0) && ((index - 7) >= 0)))
                    {
                        DayCell aboveCell = this.dragMonth.GetDays()[index - 7];
                        cellBottom = aboveCell.GetBounds().Top;
                        upDate = this.ClampDate(upDate.AddDays(-7.0));
                        index = (aboveCell.GetRow() * 7) + aboveCell.GetColumn();
                    }
                    // Example: start Jan 24 walked up to Jan 10 is 14 days; with limit 7 the start
                    // moves 8 days later, to Jan 18.
                    int dayCount2 = (int)((this.dragStartCell.GetDate().Ticks - upDate.Ticks) / TicksPerDay);
                    if (dayCount2 > (this.maxSelectionCount - 1))
                    {
                        dayCount2 -= this.maxSelectionCount - 1;
                        upDate = this.ClampDate(upDate.AddDays((double)dayCount2));
                    }
                    this.SetSelectionRange(upDate, this.dragStartCell.GetDate());
                }
            }
            if (otherMonth != null)
            {
                // Uses month and year to tell whether the other block lies after the drag month,
                // including a move into the next year.
                if (((otherMonth.GetMonth() > this.dragMonth.GetMonth()) && (otherMonth.GetYear() == this.dragMonth.GetYear())) || ((otherMonth.GetMonth() < this.dragMonth.GetMonth()) && (otherMonth.GetYear() > this.dragMonth.GetYear())))
                {
                    // Only Date hits count; leading, trailing and other areas leave the range as
                    // it is.
                    CalendarHit hit = this.HitTest(p);
                    if (hit.GetArea() == HitArea2.Date)
                    {
                        System.DateTime hitDate = hit.GetDate();
                        int dayCount3 = (int)((hitDate.Ticks - this.dragStartCell.GetDate().Ticks) / TicksPerDay);
                        if (dayCount3 > (this.maxSelectionCount - 1))
                        {
                            // Example: start Jan 28 and a hit on Feb 10 is 13 days, capped at 6,
                            // giving Jan 28 to Feb 3.
                            dayCount3 = this.maxSelectionCount - 1;
                        }
                        System.DateTime endDate = this.ClampDate(this.dragStartCell.GetDate().AddDays((double)dayCount3));
                        this.SetSelectionRange(this.dragStartCell.GetDate(), endDate);
                    }
                }
                else if (((otherMonth.GetMonth() < this.dragMonth.GetMonth()) && (otherMonth.GetYear() == this.dragMonth.GetYear())) || ((otherMonth.GetMonth() > this.dragMonth.GetMonth()) && (otherMonth.GetYear() < this.dragMonth.GetYear())))
                {
                    CalendarHit hit2 = this.HitTest(p);
                    if (hit2.GetArea() == HitArea2.Date)
                    {
                        System.DateTime hitDate2 = hit2.GetDate();
                        int dayCount4 = (int)((this.dragStartCell.GetDate().Ticks - hitDate2.Ticks) / TicksPerDay);
                        if (dayCount4 > (this.maxSelectionCount - 1))
                        {
                            // Example: start Feb 3 and a hit on Jan 20 is 14 days, capped at 6,
                            // giving Jan 28 to Feb 3.
                            dayCount4 = this.maxSelectionCount - 1;
                        }
                        System.DateTime startDate = this.ClampDate(this.dragStartCell.GetDate().AddDays((double)(-dayCount4)));
                        this.SetSelectionRange(startDate, this.dragStartCell.GetDate());
                    }
                }
            }
            // Repaints the whole control after each drag step.
            base.Invalidate();
        }

        private void HandleMouseLeave(MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            // The point passed by OnMouseLeave lies outside every month, so both arrows are set
            // back to Normal.
            CalendarHit hit = this.HitTest(pt);
            this.UpdateArrowStates(pt, hit, false);
        }

        /// <summary>
        /// While the year editor is open, a click only closes it. Left clicks on arrows scroll at
        /// once and start the repeat timer. A click on a leading or trailing day selects the same
        /// day in the adjacent month and scrolls there.
        /// </summary>
        private void HandleMouseDown(MouseEventArgs e)
        {
            // While the editor is open, the click only closes it; nothing under the pointer is
            // acted on.
            if (this.yearEditor.Visible)
            {
                this.yearEditor.Visible = false;
            }
            else
            {
                Point pt = new Point(e.X, e.Y);
                CalendarHit hit = this.HitTest(pt);
                if (e.Button == MouseButtons.Left)
                {
                    // Sets the hit arrow Pressed and puts any other arrow back to Normal.
                    this.UpdateArrowStates(pt, hit, true);
                    if ((hit.GetArea() == HitArea2.PrevArrow) || (hit.GetArea() == HitArea2.NextArrow))
                    {
                        // Remembered so timer ticks repeat the same direction.
                        this.scrollHit = hit.GetArea();
                        this.ScrollFromArrow(hit.GetArea());
                        // The first scroll has already happened; the timer adds repeats after 200
                        // ms.
                        this.scrollTimer.Start();
                    }
                    else if (hit.GetArea() == HitArea2.TitleYear)
                    {
                        this.ShowYearEditor(pt);
                    }
                    else if (hit.GetArea() == HitArea2.TodayLink)
                    {
                        this.GoToToday();
                    }
                    else if (hit.GetArea() == HitArea2.PrevMonthDate || hit.GetArea() == HitArea2.NextMonthDate || hit.GetArea() == HitArea2.Date)
                    {
                        // Only in-range Current days start a drag; out-of-range Date hits and
                        // leading or trailing days go to the scrolling branch.
                        if (hit.GetArea() == HitArea2.Date && this.IsInRange(hit.GetDate()))
                        {
                            // No rebuild needed: the clicked date is already on screen.
                            this.UpdateSelection(hit.GetDate(), hit.GetDate(), false);
                            this.dragMonth = null;
                            // The drag block is found by month number, like the other month
                            // lookups.
                            this.dragMonth = this.GetMonthByNumber(hit.GetDate().Month);
                            this.dragStartCell = this.FindDayCell(this.dragMonth, hit.GetDate());
                            // Capture keeps mouse moves coming here while dragging outside the
                            // control; HandleMouseUp releases it.
                            base.Capture = true;
                            base.Invalidate();
                        }
                        else
                        {
                            int scroll = 1;
                            if (hit.GetArea() == HitArea2.PrevMonthDate)
                            {
                                scroll *= -1;
                            }
                            // The selection steps one month back against the scroll direction
                            // before ScrollMonths moves it forward again.
                            System.DateTime date = hit.GetDate().AddMonths(scroll * -1);
                            // Example: clicking Feb 2 shown after January selects Jan 2, then
                            // ScrollMonths(1) moves the view to February and carries day 2 into
                            // it, giving Feb 2.
                            if (this.IsInRange(date))
                            {
                                this.UpdateSelection(date, date, false);
                                this.ScrollMonths(scroll);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mouse up always stops arrow repeat and ends a drag. A left release on a month name opens
        /// the month menu; a right release opens the today menu.
        /// </summary>
        private void HandleMouseUp(MouseEventArgs e)
        {
            // Stops the arrow repeat on every release, whichever button.
            this.scrollTimer.Stop();
            if (base.Capture)
            {
                // Ends the drag: capture off and dragMonth cleared.
                base.Capture = false;
                this.dragMonth = null;
                base.Invalidate();
            }
            Point pt = new Point(e.X, e.Y);
            CalendarHit hit = this.HitTest(pt);
            if (e.Button == MouseButtons.Left)
            {
                // Releasing the left button takes arrows out of Pressed.
                this.UpdateArrowStates(pt, hit, false);
                if (hit.GetArea() == HitArea2.TitleMonth)
                {
                    Point menuPoint = new Point(e.X, e.Y);
                    // Stores the clicked block before handlers and the menu run.
                    this.titleMonth = this.GetMonthAt(menuPoint);
                    this.OnDayMenuOpening(menuPoint);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // A right release anywhere opens the today menu, whatever lies under the pointer.
                this.OnTodayMenuOpening(new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Repaints an arrow only when its state changes (Normal, Hot or Pressed), so plain
        /// hovering does not cause redraws.
        /// </summary>
        private void UpdateArrowStates(Point pt, CalendarHit hti, bool leftButtonDown)
        {
            if (hti.GetArea() == HitArea2.PrevArrow)
            {
                // Needs the block under the pointer to repaint from; an arrow outside every block
                // cannot change state here.
                WeekRow month = this.GetMonthAt(pt);
                if (month != null)
                {
                    if (leftButtonDown && (this.prevArrowState != ArrowState.Pressed))
                    {
                        this.prevArrowState = ArrowState.Pressed;
                        this.RepaintArrow(month, ArrowDirection.Previous);
                    }
                    else if (!leftButtonDown && (this.prevArrowState != ArrowState.Hot))
                    {
                        this.prevArrowState = ArrowState.Hot;
                        this.RepaintArrow(month, ArrowDirection.Previous);
                    }
                }
            }
            else
            {
                WeekRow month = this.GetMonthAt(pt);
                if (month == null)
                {
                    // With the pointer outside all blocks, the block is found from the arrow's
                    // centre instead, so the arrow can still be reset.
                    month = this.GetMonthAtArrow(ArrowDirection.Previous);
                }
                if ((this.prevArrowState != ArrowState.Normal) && (month != null))
                {
                    this.prevArrowState = ArrowState.Normal;
                    this.RepaintArrow(month, ArrowDirection.Previous);
                }
            }
            if (hti.GetArea() == HitArea2.NextArrow)
            {
                WeekRow month = this.GetMonthAt(pt);
                if (month != null)
                {
                    if (leftButtonDown && (this.nextArrowState != ArrowState.Pressed))
                    {
                        this.nextArrowState = ArrowState.Pressed;
                        this.RepaintArrow(month, ArrowDirection.Next);
                    }
                    else if (!leftButtonDown && (this.nextArrowState != ArrowState.Hot))
                    {
                        this.nextArrowState = ArrowState.Hot;
                        this.RepaintArrow(month, ArrowDirection.Next);
                    }
                }
            }
            else
            {
                WeekRow month = this.GetMonthAt(pt);
                if (month == null)
                {
                    month = this.GetMonthAtArrow(ArrowDirection.Next);
                }
                if ((this.nextArrowState != ArrowState.Normal) && (month != null))
                {
                    this.nextArrowState = ArrowState.Normal;
                    this.RepaintArrow(month, ArrowDirection.Next);
                }
            }
        }

        private DayCell FindDayCell(WeekRow mi, System.DateTime date)
        {
            DayCell[] cells = mi.GetDays();
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    DayCell cell = cells[(i * 7) + j];
                    // Exact DateTime match, so the date must carry no time of day; null when the
                    // block does not show it.
                    if (cell.GetDate() == date)
                    {
                        return cell;
                    }
                }
            }
            return null;
        }

        private WeekRow GetMonthAtArrow(ArrowDirection arrow)
        {
            System.Drawing.Point location = System.Drawing.Point.Empty;
            if (arrow == ArrowDirection.Previous)
            {
                // Centre of the arrow rectangle; example: bounds 4, 4, 16, 16 give 12, 12.
                location = new System.Drawing.Point(this.prevArrowBounds.Left + (this.prevArrowBounds.Width / 2), this.prevArrowBounds.Top + (this.prevArrowBounds.Height / 2));
            }
            else if (arrow == ArrowDirection.Next)
            {
                location = new System.Drawing.Point(this.nextArrowBounds.Left + (this.nextArrowBounds.Width / 2), this.nextArrowBounds.Top + (this.nextArrowBounds.Height / 2));
            }
            int width = this.calendarDimensions.Width;
            int height = this.calendarDimensions.Height;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    WeekRow month = this.months[i, j];
                    if (month.GetBounds().Contains(location))
                    {
                        return month;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a shown month by month number alone, so the first block with that number wins when
        /// the grid spans the same month in two years.
        /// </summary>
        private WeekRow GetMonthByNumber(int index)
        {
            int width = this.calendarDimensions.Width;
            int height = this.calendarDimensions.Height;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    WeekRow month = this.months[i, j];
                    if (month.GetMonth() == index)
                    {
                        return month;
                    }
                }
            }
            return null;
        }

        private WeekRow FindMonthAt(Point pt)
        {
            // Same search as GetMonthAt: first block whose recorded bounds contain the point.
            int width = this.calendarDimensions.Width;
            int height = this.calendarDimensions.Height;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    WeekRow month = this.months[i, j];
                    if (month.GetBounds().Contains(pt))
                    {
                        return month;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets range and value with updatingYearEditor raised so the value-change handler can skip
        /// the initial assignment. The editor is then placed over the year text and widened by its
        /// button width, 16 px if unknown.
        /// </summary>
        private void ShowYearEditor(Point pt)
        {
            // The block under the click supplies the position of the year text.
            WeekRow month = this.GetMonthAt(pt);
            this.updatingYearEditor = true;
            this.yearEditor.Maximum = this.maxDate.Year;
            this.yearEditor.Minimum = this.minDate.Year;
            // Starts at the year of the selection start, which lies within the range just set.
            this.yearEditor.Value = this.selectionStart.Year;
            try
            {
                // A failure to build the font leaves the editor's current font in place.
                this.yearEditor.Font = new System.Drawing.Font(this.titleFont.FontFamily, this.titleFont.SizeInPoints);
            }
            catch (System.Exception)
            {
            }
            this.updatingYearEditor = false;
            // First placement; it is replaced below once the editor's own height is known.
            this.yearEditor.Bounds = new System.Drawing.Rectangle(month.GetYearBounds().Left, month.GetYearBounds().Top, month.GetYearBounds().Width + 2, month.GetYearBounds().Height);
            int titleHeight = this.GetTitleHeight();
            int buttonWidth = this.yearEditor.GetButtonWidth();
            if (buttonWidth == -1)
            {
                buttonWidth = 0x10;
            }
            this.yearEditor.SetBorderStyle(System.Windows.Forms.BorderStyle.None);
            // Example: title height 26 and editor height 20 place the editor 3 px below the
            // block's top.
            int editorTop = month.GetBounds().Top + ((titleHeight - this.yearEditor.Bounds.Height) / 2);
            if (this.titleAlignment == TitleAlignment.Top)
            {
                editorTop = month.GetBounds().Top + 1;
            }
            else if (this.titleAlignment == TitleAlignment.Bottom)
            {
                // Bottom alignment puts the editor's lower edge one pixel inside the title's
                // bottom.
                editorTop = (month.GetBounds().Top + titleHeight) - (this.yearEditor.Bounds.Height - 1);
            }
            // Final width adds the button width and 2 px to the year text width.
            this.yearEditor.Bounds = new System.Drawing.Rectangle(month.GetYearBounds().Left, editorTop, (month.GetYearBounds().Width + buttonWidth) + 2, month.GetYearBounds().Height);
            // A thread-level mouse hook closes the editor on a click outside it.
            this.mouseHook = new global::J.MenuHookChain(global::App.Bands.HookType.Mouse, global::h.HookScope.Thread);
            // Hook callbacks go to MouseHookProc while the editor is open.
            this.mouseHook.SetHookProc(new global::j.GdiNative.HookProc(this.MouseHookProc));
            this.yearEditor.Visible = true;
        }

        /// <summary>
        /// Scrolls by ScrollChange months, or by the number of visible months when it is 0. The
        /// previous arrow scrolls backward.
        /// </summary>
        private void ScrollFromArrow(HitArea2 hit)
        {
            // Example: a 2 x 2 grid scrolls four months per click when ScrollChange is 0.
            int scroll = this.calendarDimensions.Width * this.calendarDimensions.Height;
            if (this.scrollChange != 0)
            {
                scroll = this.scrollChange;
            }
            if ((hit == HitArea2.PrevArrow) || (hit == HitArea2.NextArrow))
            {
                if (hit == HitArea2.PrevArrow)
                {
                    scroll *= -1;
                }
                this.ScrollMonths(scroll);
            }
        }

        /// <summary>
        /// The selected day is carried into the new first month and clamped to that month's length.
        /// Example: Jan 31 moved one month ahead becomes Feb 28, or Feb 29 in a leap year. A beep
        /// signals that neither the view nor the selection moved.
        /// </summary>
        private void ScrollMonths(int scroll)
        {
            System.DateTime oldSelectionStart = this.selectionStart;
            System.DateTime oldDisplayStart = this.displayStart;
            System.DateTime target = this.displayStart.AddMonths(scroll);
            // The clamp keeps every shown month within Min/MaxDate.
            this.displayStart = this.ClampDisplayStart(target);
            int day = this.selectionStart.Day;
            System.DateTime firstOfMonth = new System.DateTime(this.displayStart.Year, this.displayStart.Month, 1);
            // Example: February 2024 gives Mar 1 minus one day, Feb 29.
            System.DateTime lastOfMonth = firstOfMonth.AddMonths(1).AddDays(-1.0);
            if (day > lastOfMonth.Day)
            {
                day = lastOfMonth.Day;
            }
            System.DateTime date = new System.DateTime(this.displayStart.Year, this.displayStart.Month, day);
            // Keeps the selection length and rebuilds the months.
            this.SetSelectionStartCore(date);
            if (DateTime.Compare(oldDisplayStart, this.displayStart) != 0)
            {
                base.Invalidate();
                return;
            }
            // With the view unchanged, a moved selection is repainted and the beep below still
            // sounds.
            if (DateTime.Compare(oldSelectionStart, this.selectionStart) != 0)
            {
                base.Invalidate();
            }
            // Reached whenever the view did not move, such as at the MinDate or MaxDate edge.
            global::j.GdiNative.MessageBeep(0);
        }

        /// <summary>
        /// Returns a first-month date that keeps every shown month within range. Example: 3 months
        /// with MaxDate Dec 31 9998 and start Nov 9998 gives Oct 31 9998. Dates at or before
        /// MinDate become MinDate.
        /// </summary>
        private System.DateTime ClampDisplayStart(System.DateTime selectionStart)
        {
            // Compare not equal to 1 means at or before MinDate.
            if (DateTime.Compare(selectionStart, this.minDate) != 1)
            {
                selectionStart = this.minDate;
            }
            int monthCount = this.calendarDimensions.Width * this.calendarDimensions.Height;
            // Example: three blocks starting in November reach January as the last block.
            System.DateTime lastMonth = selectionStart.AddMonths(monthCount - 1);
            if (DateTime.Compare(lastMonth, this.maxDate) == 1)
            {
                selectionStart = this.maxDate;
                selectionStart = selectionStart.AddMonths(-(monthCount - 1));
            }
            return selectionStart;
        }

        private System.DateTime ClampDate(System.DateTime date)
        {
            // Only one bound can apply, since MinDate is below MaxDate.
            if (date < this.minDate)
            {
                date = this.minDate;
            }
            else if (date > this.maxDate)
            {
                date = this.maxDate;
            }
            return date;
        }

        private void OnScrollTimerTick(object sender, System.EventArgs e)
        {
            // Each tick repeats the scroll for the arrow pressed; HandleMouseUp stops the timer.
            this.ScrollFromArrow(this.scrollHit);
        }

        /// <summary>
        /// The item is found by todayMenuText, and the image is copied so the menu item owns its
        /// own bitmap.
        /// </summary>
        private void ShowTodayMenu(Point pt)
        {
            this.todayMenu.Refresh();
            OwnerDrawMenuItem todayItem = this.FindTodayMenuItem();
            if (todayItem != null)
            {
                // Reassigns the text the item was found by, so it keeps matching.
                todayItem.Text = this.todayMenuText;
                if (this.todayImage != null)
                {
                    // A new Bitmap on each opening, so the menu item owns its own copy.
                    todayItem.Image = new System.Drawing.Bitmap(this.todayImage);
                }
                else
                {
                    todayItem.Image = new System.Drawing.Bitmap(MonthCalendarView.defaultTodayImage);
                }
            }
            this.todayMenu.Show(this, pt);
        }

        private OwnerDrawMenuItem FindTodayMenuItem()
        {
            for (int i = 0; i < this.todayMenu.GetItems().Count; i++)
            {
                OwnerDrawMenuItem item = this.todayMenu.GetItems().GetItem(i);
                // Null when no item text equals TodayMenuText.
                if (item.Text == this.todayMenuText)
                {
                    return item;
                }
            }
            return null;
        }

        private void ShowMonthMenu(Point pt)
        {
            this.monthMenu.Refresh();
            this.monthMenu.Show(this, pt);
        }

        private void OnTodayMenuItemClick(object sender, System.EventArgs e)
        {
            OwnerDrawMenuItem item = (OwnerDrawMenuItem)sender;
            // Any other item's click is ignored.
            if (item.Text == this.todayMenuText)
            {
                this.GoToToday();
            }
        }

        /// <summary>
        /// Moves the view only when today is in range and outside the first and last cells shown.
        /// Today then becomes the selection start.
        /// </summary>
        private void GoToToday()
        {
            if ((this.todayDate >= this.minDate) && (this.todayDate <= this.maxDate))
            {
                int width = this.calendarDimensions.Width;
                int height = this.calendarDimensions.Height;
                WeekRow firstMonth = this.months[0, 0];
                // First cell of the first block and last cell of the last block, leading and
                // trailing days included.
                System.DateTime firstDate = firstMonth.GetDays()[0].GetDate();
                DayCell[] lastDays = this.months[height - 1, width - 1].GetDays();
                int index = lastDays.Length - 1;
                System.DateTime lastDate = lastDays[index].GetDate();
                if ((this.todayDate < firstDate) || (this.todayDate > lastDate))
                {
                    // displayStart takes today directly; BuildMonths clamps it when it rebuilds.
                    this.displayStart = this.todayDate;
                    // Moves the selection start to today, keeping its length, and rebuilds the
                    // months; example: January shown and today Mar 5 shows March.
                    this.SetSelectionStartCore(this.todayDate);
                    base.Invalidate();
                }
            }
        }

        /// <summary>
        /// Returns 1 to 12 for a culture month name and -1 when there is no match; the empty 13th
        /// name is never tested.
        /// </summary>
        private int GetMonthNumber(string monthName)
        {
            DateTimeFormatInfo currentInfo = DateTimeFormatInfo.CurrentInfo;
            string[] monthNames = currentInfo.MonthNames;
            // Exact, case-sensitive match against the full culture names; example: "March" in an
            // English culture gives 3.
            for (int i = 0; i < (monthNames.Length - 1); i++)
            {
                if (monthNames[i] == monthName)
                {
                    return (i + 1);
                }
            }
            return -1;
        }

        /// <summary>
        /// Closes the editor only when focus went outside it and outside its child windows, such as
        /// the spin buttons.
        /// </summary>
        private void OnYearEditorLostFocus(object sender, System.EventArgs e)
        {
            System.IntPtr focused = global::j.GdiNative.GetFocus();
            // Focus inside the editor or one of its child windows keeps it open.
            if (!this.yearEditor.ContainsHandle(focused) && (focused != this.yearEditor.Handle))
            {
                this.yearEditor.Visible = false;
                this.CloseYearEditorHook();
            }
        }

        /// <summary>
        /// Code 0 means the hook may act on the message. Close is marshalled with Invoke so the
        /// hook is removed on the UI thread.
        /// </summary>
        private System.IntPtr MouseHookProc(int code, System.IntPtr wparam, System.IntPtr lparam)
        {
            if (code == 0)
            {
                // For a mouse hook, wparam carries the mouse message id.
                global::d.WindowMessages message = (global::d.WindowMessages)wparam.ToInt32();
                if ((message == global::d.WindowMessages.LeftButtonDown) || (message == global::d.WindowMessages.RightButtonDown))
                {
                    Point mousePosition = System.Windows.Forms.Control.MousePosition;
                    mousePosition = this.yearEditor.PointToClient(mousePosition);
                    // The click position is converted to editor coordinates before testing.
                    if (!this.yearEditor.ClientRectangle.Contains(mousePosition))
                    {
                        this.yearEditor.Visible = false;
                        // Invoke blocks until CloseYearEditorHook has run on the control's thread.
                        base.Invoke(this.closePopupCallback);
                    }
                }
            }
            return System.IntPtr.Zero;
        }

        private void CloseYearEditorHook()
        {
            // A second call finds the field null and does nothing.
            if (this.mouseHook != null)
            {
                this.mouseHook.Dispose();
                this.mouseHook = null;
            }
        }

        private bool IsBoldedDate(System.DateTime date)
        {
            int count = this.boldedDates.Count;
            for (int i = 0; i < count; i++)
            {
                System.DateTime time = (System.DateTime)this.boldedDates[i];
                // Exact equality including time; this runs for every painted cell.
                if (time == date)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches on the day of month alone, so an entry for the 15th bolds the 15th of every
        /// month.
        /// </summary>
        private bool IsMonthlyBoldedDate(System.DateTime date)
        {
            int count = this.monthlyBoldedDates.Count;
            for (int i = 0; i < count; i++)
            {
                if (((System.DateTime)this.monthlyBoldedDates[i]).Day == date.Day)
                {
                    // Example: an entry for Jan 31 bolds only months that have a 31st.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches day and month, ignoring the year.
        /// </summary>
        private bool IsAnnuallyBoldedDate(System.DateTime date)
        {
            int count = this.annuallyBoldedDates.Count;
            for (int i = 0; i < count; i++)
            {
                System.DateTime allowedDate = (System.DateTime)this.annuallyBoldedDates[i];
                if ((allowedDate.Day == date.Day) && (allowedDate.Month == date.Month))
                {
                    // Example: a Feb 29 entry matches only in leap years.
                    return true;
                }
            }
            return false;
        }

        private bool IsInRange(System.DateTime date)
        {
            // Inclusive at both ends.
            return date >= this.minDate && date <= this.maxDate;
        }

        /// <summary>
        /// While initializing, BuildMonths and GetMonthBounds do nothing, so designer code can set
        /// many properties without relaying out each time.
        /// </summary>
        public void BeginInit()
        {
            // Layout and month building wait until EndInit.
            this.initializing = true;
        }

        /// <summary>
        /// Drops the cached cell size, then builds months and resizes once with the final settings.
        /// </summary>
        public void EndInit()
        {
            this.initializing = false;
            this.cachedCellWidth = this.cachedCellHeight = -1;
            this.BuildMonths();
            // UpdateSize after BuildMonths, with initializing off, so GetMonthBounds measures real
            // sizes.
            this.UpdateSize();
        }

        /// <summary>
        /// Parameterless delegate that MouseHookProc passes to Invoke to close the hook.
        /// </summary>
        private delegate void ClosePopupCallback();
    }
}
