// Stand-in for the models of Xamarin.Plugin.Calendar (package Xamarin.Plugin.Calendar): EventCollection, the
// calendar's events by day (a Dictionary<DateTime, ICollection> whose keys compare by date only, so one day
// holds one entry whatever the time of day), and IPersonalizableDayEvent, which a day's event collection
// implements to colour its day's event indicator.
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xamarin.Plugin.Calendar.Models
{
    public class EventCollection : Dictionary<DateTime, ICollection>
    {
        public EventCollection() : base(new DateOnlyComparer())
        {
        }

        sealed class DateOnlyComparer : IEqualityComparer<DateTime>
        {
            public bool Equals(DateTime x, DateTime y) => x.Date == y.Date;

            public int GetHashCode(DateTime obj) => obj.Date.GetHashCode();
        }
    }
}

namespace Xamarin.Plugin.Calendar.Interfaces
{
    public interface IPersonalizableDayEvent
    {
        Color? EventIndicatorColor { get; set; }

        Color? EventIndicatorSelectedColor { get; set; }

        Color? EventIndicatorTextColor { get; set; }

        Color? EventIndicatorSelectedTextColor { get; set; }
    }
}
