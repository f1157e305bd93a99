// Stand-in for the Calendar controls of Xamarin.Plugin.Calendar (package Xamarin.Plugin.Calendar, 2.x):
// Calendar and RangeSelectionCalendar, ContentViews with the package's bindable properties. Nothing is drawn:
// the control keeps the shown month (ShownDate, with Year and the month name in LayoutUnitText), the
// events, the selected dates and the colours. PrevLayoutUnitCommand/NextLayoutUnitCommand move the shown
// month back/forward, not past the month of MinimumDate/MaximumDate. The HeaderSectionTemplate is built as
// the control's content with the calendar itself as its BindingContext, as in the package, so the header's
// bindings (ShowMonthPicker, PrevLayoutUnitCommand, LayoutUnitText, Year, MonthLabelColor, ...) and its tap
// commands work.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;

namespace Xamarin.Plugin.Calendar.Controls
{
    /// <summary>
    /// Keeps ShownDate, Year and LayoutUnitText in step. Setting ShownDate updates Year and the
    /// month text and re-raises CanExecuteChanged on both commands. Setting Year moves ShownDate
    /// into that year and clamps the day to the month's length, so 29 Feb 2024 with Year 2023 gives
    /// 28 Feb 2023. The previous and next commands step to the first of the adjacent month and are
    /// disabled at the months of MinimumDate and MaximumDate.
    /// </summary>
    public class Calendar : ContentView
    {
        public static readonly BindableProperty ShownDateProperty = BindableProperty.Create(
            nameof(ShownDate), typeof(DateTime), typeof(Calendar), default(DateTime), BindingMode.TwoWay,
            defaultValueCreator: _ => DateTime.Today,
            propertyChanged: (b, o, n) => ((Calendar)b).OnShownDateChanged());

        public static readonly BindableProperty YearProperty = BindableProperty.Create(
            nameof(Year), typeof(int), typeof(Calendar), 0, BindingMode.TwoWay,
            defaultValueCreator: _ => DateTime.Today.Year,
            propertyChanged: (b, o, n) => ((Calendar)b).OnYearChanged((int)n));

        public static readonly BindableProperty LayoutUnitTextProperty = BindableProperty.Create(
            nameof(LayoutUnitText), typeof(string), typeof(Calendar), null, BindingMode.TwoWay,
            defaultValueCreator: _ => MonthName(DateTime.Today));

        public static readonly BindableProperty ShowMonthPickerProperty = BindableProperty.Create(
            nameof(ShowMonthPicker), typeof(bool), typeof(Calendar), true);

        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(
            nameof(MinimumDate), typeof(DateTime), typeof(Calendar), DateTime.MinValue,
            propertyChanged: (b, o, n) => ((Calendar)b).RaiseLayoutUnitCommandsChanged());

        public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(
            nameof(MaximumDate), typeof(DateTime), typeof(Calendar), DateTime.MaxValue,
            propertyChanged: (b, o, n) => ((Calendar)b).RaiseLayoutUnitCommandsChanged());

        public static readonly BindableProperty EventsProperty = BindableProperty.Create(
            nameof(Events), typeof(EventCollection), typeof(Calendar), null, defaultValueCreator: _ => new EventCollection());

        public static readonly BindableProperty SelectedDatesProperty = BindableProperty.Create(
            nameof(SelectedDates), typeof(List<DateTime>), typeof(Calendar), null, BindingMode.TwoWay);

        public static readonly BindableProperty DisableSwipeDetectionProperty = BindableProperty.Create(
            nameof(DisableSwipeDetection), typeof(bool), typeof(Calendar), false);

        public static readonly BindableProperty FooterSectionVisibleProperty = BindableProperty.Create(
            nameof(FooterSectionVisible), typeof(bool), typeof(Calendar), true);

        public static readonly BindableProperty HeaderSectionTemplateProperty = BindableProperty.Create(
            nameof(HeaderSectionTemplate), typeof(DataTemplate), typeof(Calendar), null,
            propertyChanged: (b, o, n) => ((Calendar)b).BuildHeader((DataTemplate)n));

        public static readonly BindableProperty MonthLabelColorProperty = BindableProperty.Create(
            nameof(MonthLabelColor), typeof(Color), typeof(Calendar), Color.FromHex("#2196F3"));

        public static readonly BindableProperty SelectedDayBackgroundColorProperty = BindableProperty.Create(
            nameof(SelectedDayBackgroundColor), typeof(Color), typeof(Calendar), Color.FromHex("#2196F3"));

        public static readonly BindableProperty SelectedDayTextColorProperty = BindableProperty.Create(
            nameof(SelectedDayTextColor), typeof(Color), typeof(Calendar), Color.White);

        public static readonly BindableProperty TodayOutlineColorProperty = BindableProperty.Create(
            nameof(TodayOutlineColor), typeof(Color), typeof(Calendar), Color.FromHex("#FF4081"));

        readonly LayoutUnitCommand prevLayoutUnitCommand;
        readonly LayoutUnitCommand nextLayoutUnitCommand;

        public Calendar()
        {
            prevLayoutUnitCommand = new LayoutUnitCommand(() => ShownDate = FirstOfMonth(ShownDate).AddMonths(-1), CanPrevLayoutUnit);
            nextLayoutUnitCommand = new LayoutUnitCommand(() => ShownDate = FirstOfMonth(ShownDate).AddMonths(1), CanNextLayoutUnit);
        }

        public DateTime ShownDate { get => (DateTime)GetValue(ShownDateProperty); set => SetValue(ShownDateProperty, value); }

        public int Year { get => (int)GetValue(YearProperty); set => SetValue(YearProperty, value); }

        public string LayoutUnitText { get => (string)GetValue(LayoutUnitTextProperty); set => SetValue(LayoutUnitTextProperty, value); }

        public bool ShowMonthPicker { get => (bool)GetValue(ShowMonthPickerProperty); set => SetValue(ShowMonthPickerProperty, value); }

        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }

        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }

        public EventCollection Events { get => (EventCollection)GetValue(EventsProperty); set => SetValue(EventsProperty, value); }

        public List<DateTime> SelectedDates { get => (List<DateTime>)GetValue(SelectedDatesProperty); set => SetValue(SelectedDatesProperty, value); }

        public bool DisableSwipeDetection { get => (bool)GetValue(DisableSwipeDetectionProperty); set => SetValue(DisableSwipeDetectionProperty, value); }

        public bool FooterSectionVisible { get => (bool)GetValue(FooterSectionVisibleProperty); set => SetValue(FooterSectionVisibleProperty, value); }

        public DataTemplate HeaderSectionTemplate { get => (DataTemplate)GetValue(HeaderSectionTemplateProperty); set => SetValue(HeaderSectionTemplateProperty, value); }

        public Color MonthLabelColor { get => (Color)GetValue(MonthLabelColorProperty); set => SetValue(MonthLabelColorProperty, value); }

        public Color SelectedDayBackgroundColor { get => (Color)GetValue(SelectedDayBackgroundColorProperty); set => SetValue(SelectedDayBackgroundColorProperty, value); }

        public Color SelectedDayTextColor { get => (Color)GetValue(SelectedDayTextColorProperty); set => SetValue(SelectedDayTextColorProperty, value); }

        public Color TodayOutlineColor { get => (Color)GetValue(TodayOutlineColorProperty); set => SetValue(TodayOutlineColorProperty, value); }

        public ICommand PrevLayoutUnitCommand => prevLayoutUnitCommand;

        public ICommand NextLayoutUnitCommand => nextLayoutUnitCommand;

        static DateTime FirstOfMonth(DateTime date) => new DateTime(date.Year, date.Month, 1);

        static string MonthName(DateTime date)
        {
            var name = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames[date.Month - 1];
            return name.Length == 0 ? name : char.ToUpperInvariant(name[0]) + name.Substring(1);
        }

        bool CanPrevLayoutUnit() => FirstOfMonth(ShownDate) > FirstOfMonth(MinimumDate);

        bool CanNextLayoutUnit() => FirstOfMonth(ShownDate) < FirstOfMonth(MaximumDate);

        void OnShownDateChanged()
        {
            if (Year != ShownDate.Year)
                Year = ShownDate.Year;
            LayoutUnitText = MonthName(ShownDate);
            RaiseLayoutUnitCommandsChanged();
        }

        void OnYearChanged(int year)
        {
            if (year == ShownDate.Year || year < DateTime.MinValue.Year || year > DateTime.MaxValue.Year)
                return;
            var day = Math.Min(ShownDate.Day, DateTime.DaysInMonth(year, ShownDate.Month));
            ShownDate = new DateTime(year, ShownDate.Month, day);
        }

        void RaiseLayoutUnitCommandsChanged()
        {
            prevLayoutUnitCommand?.RaiseCanExecuteChanged();
            nextLayoutUnitCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The header becomes the whole Content in this stub, so there is no day grid, footer or
        /// swipe handling, unlike the package, which draws the month's days below the header.
        /// DisableSwipeDetection, FooterSectionVisible and the colour properties are therefore only
        /// stored.
        /// </summary>
        void BuildHeader(DataTemplate template)
        {
            if (template == null)
            {
                Content = null;
                return;
            }
            var header = template.CreateContent() as View;
            if (header != null)
                header.BindingContext = this;
            Content = header;
        }

        sealed class LayoutUnitCommand : ICommand
        {
            readonly Action execute;
            readonly Func<bool> canExecute;

            public LayoutUnitCommand(Action execute, Func<bool> canExecute)
            {
                this.execute = execute;
                this.canExecute = canExecute;
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter) => canExecute();

            public void Execute(object parameter)
            {
                if (canExecute())
                    execute();
            }

            public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// This class adds nothing to Calendar here, while in the package it adds range-selection
    /// properties such as SelectedStartDate and SelectedEndDate.
    /// </summary>
    public class RangeSelectionCalendar : Calendar
    {
    }
}
