using System;
using System.Threading.Tasks;
using Xamarin.Plugin.Calendar.Models;

namespace Zensano.Tenant
{
    public class CalendarViewModel : BaseViewModel
    {
        private readonly Func<CalendarRangePickerResult, Task> _onClosed;

        public CalendarViewModel(EventCollection unavailableDates, StartEndDatetime selectedDates, Func<CalendarRangePickerResult, Task> onClosed)
        {
            UnavailableDates = unavailableDates;
            _onClosed = onClosed;
        }

        public EventCollection UnavailableDates { get; }
    }
}
