// Enums and delegates of MonthCalendarView and its cell classes.
using System;

namespace App.Controls
{
    /// <summary>MonthCalendarView property that changed.</summary>
    public enum CalendarProperty
    {
        AnnuallyBoldedBackColor, AnnuallyBoldedBorderColor, AnnuallyBoldedForeColor, ArrowBackColor, ArrowBorderColor,
        ArrowColor, ArrowHotColor, ArrowPressedColor, BackColor, BoldedBackColor, BoldedBorderColor, BoldedForeColor,
        BorderStyle, BottomMargin, CalendarDimensions, CellSizeAdjustment, CurrentDaysBackColor, CurrentDaysBorderColor,
        DayNameStyle, DayNamesBackColor, DayNamesBorderColor, DayNamesForeColor, DayNamesSpacing, DaysBottomSpacing,
        DaysSeparatorColor, DaysSeparatorWidth, DimOutOfRangeDates, FirstDayOfWeek, FooterBackColor, FooterFont,
        FooterForeColor, FooterMargin, FooterPadding, FooterSeparatorColor, FooterSeparatorWidth, ForeColor,
        HorizontalSpacing, ImageStrip, InvalidateOnChange, MaxDate, MaxSelectionCount, MinDate, MonthGradientEndColor,
        MonthGradientStartColor, MonthPadding, MonthlyBoldedBackColor, MonthlyBoldedBorderColor, MonthlyBoldedForeColor,
        MouseDragSelection, NextDaysBackColor, NextDaysBorderColor, NextDaysForeColor, PreviousDaysBackColor,
        PreviousDaysBorderColor, PreviousDaysForeColor, ScrollChange, SelectionBackColor, SelectionEnd, SelectionForeColor,
        SelectionImage, SelectionRange, SelectionShape, SelectionStart, ShowAnnuallyBoldedBorder, ShowBoldedBorder,
        ShowCurrentDaysBorder, ShowDayNames, ShowDayNamesBorder, ShowDaysSeparator, ShowFooter, ShowFooterSeparator,
        ShowMonthMenu, ShowMonthlyBoldedBorder, ShowNextDaysBorder, ShowNextMonthDays, ShowPreviousDaysBorder,
        ShowPreviousMonthDays, ShowTitleBorder, ShowTodayMarker, ShowTodayMenu, ShowWeekNumbers, ShowWeekNumbersBorder,
        ShowWeekNumbersSeparator, TitleAlignment, TitleBackColor, TitleBackgroundImage, TitleBackgroundStyle,
        TitleBorderColor, TitleBorderStyle, TitleFont, TitleForeColor, TitleGradientEndColor, TitleGradientMode,
        TitleGradientStartColor, TitlePadding, TitleSpacing, TodayDate, TodayImage, TodayMenuText, TodayPadding,
        TodayText, UseSystemColors, VerticalSpacing, WeekNumbersBackColor, WeekNumbersBorderColor, WeekNumbersForeColor,
        WeekNumbersMargin, WeekNumbersSeparatorColor, WeekNumbersSeparatorWidth,
    }

    /// <summary>What part of the calendar a point falls on.</summary>
    public enum HitArea2
    {
        Nowhere, Title, TitleBack, TitleMonth, TitleYear, PrevArrow, NextArrow, DayName, WeekNumber, Date,
        PrevMonthDate, NextMonthDate, TodayLink, Footer, CalendarBackground,
    }

    /// <summary>Where a month sits in the grid of months (which arrows and edges it has).</summary>
    public enum MonthPosition { None, Left, Right, Up, Down }

    /// <summary>Kind of a calendar cell.</summary>
    public enum DateKind { Normal, Current = Normal, Previous, Next, DayName, WeekNumber }

    public enum TitleBorderStyle { Single, Raised, Colored, Gradient }

    public enum TitleAlignment { Top, Bottom }

    public enum BackgroundStyle { None, a = None, Solid, Gradient, Image }

    public enum SelectionShape { Rectangle, Ellipse }

    public enum DayNameStyle { Abbreviated, Full, FirstLetter }

    /// <summary>The calendar's scroll arrows.</summary>
    public enum ArrowDirection { Previous, Next }

    /// <summary>Handlers receive the calendar and its menu, and may replace the menu.</summary>
    public delegate void MenuOpeningHandler(object sender, ThemedContextMenu menu);
}
