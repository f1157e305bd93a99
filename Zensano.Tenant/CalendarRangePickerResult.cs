/*
 * Carries the picker's outcome: success, and the chosen first and last days.
 */
using System;

namespace Zensano.Tenant
{
    public class CalendarRangePickerResult
    {
        public bool IsSuccess { get; set; }

        public DateTime? SelectedEndDate { get; set; }

        public DateTime? SelectedStartDate { get; set; }
    }
}
