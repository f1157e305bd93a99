/*
 * Backs a popup calendar for picking a range of days from today up to one year ahead. The
 * selection is the full list of days in the range. It is filled from the initial start and end, by
 * the quick-pick commands or by the bound calendar. Closing pops the popup first and then reports
 * through the onClosed callback. Success reduces the list to its earliest and latest day, and an
 * empty list reports failure just as Cancel does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;

namespace Zensano.Tenant
{
    public class CalendarViewModel : BaseViewModel
    {
        private readonly Func<CalendarRangePickerResult, Task> _onClosed;
        private List<DateTime> _selectedDates;

        public CalendarViewModel(EventCollection unavailableDates, StartEndDatetime selectedDates, Func<CalendarRangePickerResult, Task> onClosed)
        {
            UnavailableDates = unavailableDates;
            _onClosed = onClosed;
            MinimumDate = DateTime.Today;
            MaximumDate = DateTime.Today.AddYears(1);
            // The initial range is used as given; it is not clamped to MinimumDate or MaximumDate.
            SelectedDates = DatesBetween(selectedDates.StartTime, selectedDates.EndTime);

            SelectTodayCommand = new Command(() => SelectedDates = DatesBetween(DateTime.Today, DateTime.Today));
            // Ends on the coming Saturday, since Sunday is 0 and Saturday 6. On a Wednesday, 6 - 3
            // = 3 days ahead gives four days; on a Saturday only today; on a Sunday seven days.
            SelectRestOfWeekCommand = new Command(() => SelectedDates = DatesBetween(DateTime.Today, DateTime.Today.AddDays(DayOfWeek.Saturday - DateTime.Today.DayOfWeek)));
            // Ends on the last day of the current month, found with DaysInMonth so February and
            // leap years come out right.
            SelectRestOfMonthCommand = new Command(() => SelectedDates = DatesBetween(DateTime.Today, new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month))));
            CancelCommand = new AsyncCommand(CancelAsync);
            SuccessCommand = new AsyncCommand(SuccessAsync);
        }

        public EventCollection UnavailableDates { get; }

        public DateTime MinimumDate { get; }

        public DateTime MaximumDate { get; }

        public List<DateTime> SelectedDates
        {
            get => _selectedDates;
            set => SetProperty(ref _selectedDates, value);
        }

        public ICommand SelectTodayCommand { get; }

        public ICommand SelectRestOfWeekCommand { get; }

        public ICommand SelectRestOfMonthCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand SuccessCommand { get; }

        /// <summary>
        /// Lists every day from start to end inclusive, with times dropped. Example: the 3rd at
        /// 18:00 to the 5th at 09:00 gives the 3rd, 4th and 5th. A start after the end makes the
        /// count negative, and Range throws.
        /// </summary>
        private static List<DateTime> DatesBetween(DateTime startDate, DateTime endDate)
        {
            return Enumerable.Range(0, (endDate.Date - startDate.Date).Days + 1)
                .Select(day => startDate.Date.AddDays(day))
                .ToList();
        }

        private async Task CancelAsync()
        {
            await PopupNavigation.Instance.PopAsync();
            await _onClosed(new CalendarRangePickerResult { IsSuccess = false });
        }

        private async Task SuccessAsync()
        {
            // A null or empty selection means failure, and both dates stay null.
            var hasDates = SelectedDates?.Any() ?? false;

            await PopupNavigation.Instance.PopAsync();
            // Min and Max are used rather than the first and last items, so the range is correct
            // even if the bound list is not in order.
            await _onClosed(new CalendarRangePickerResult
            {
                IsSuccess = hasDates,
                SelectedStartDate = hasDates ? SelectedDates.Min() : (DateTime?)null,
                SelectedEndDate = hasDates ? SelectedDates.Max() : (DateTime?)null
            });
        }
    }
}
