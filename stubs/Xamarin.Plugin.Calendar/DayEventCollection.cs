// Stand-in for DayEventCollection<T> of Xamarin.Plugin.Calendar (package Xamarin.Plugin.Calendar): the events of
// one calendar day, a list that carries the colours of the day's event indicator (IPersonalizableDayEvent).
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Interfaces;

namespace Xamarin.Plugin.Calendar.Models
{
    public class DayEventCollection<T> : List<T>, IPersonalizableDayEvent
    {
        public DayEventCollection(Color? eventIndicatorColor, Color? eventIndicatorSelectedColor)
        {
            EventIndicatorColor = eventIndicatorColor;
            EventIndicatorSelectedColor = eventIndicatorSelectedColor;
        }

        public Color? EventIndicatorColor { get; set; }

        public Color? EventIndicatorSelectedColor { get; set; }

        public Color? EventIndicatorTextColor { get; set; }

        public Color? EventIndicatorSelectedTextColor { get; set; }
    }
}
