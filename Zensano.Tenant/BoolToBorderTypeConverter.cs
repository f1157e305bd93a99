/*
 * Maps up to four bound flags to a CornerModeType, where the first true flag in priority order
 * wins: the first gives All, the second TopLeftTopRight, the third BottomLeftBottomRight, and
 * otherwise None.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BoolToBorderTypeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var boolFirstValue = false;
            var boolSecondValue = false;
            var boolThirdValue = false;
            var boolFourthValue = false;

            // Each bool goes to a slot by value equality against values[0], values[1] and so on,
            // landing in the first slot that holds an equal bool. Later slots are only indexed
            // once the earlier comparisons fail. Example: [false, true, false, false] sets the
            // second flag, so the result is TopLeftTopRight.
            foreach (var value in values)
            {
                if (value is bool)
                {
                    if (value.Equals(values[0]))
                        boolFirstValue = (bool)values[0];
                    else
                    if (value.Equals(values[1]))
                        boolSecondValue = (bool)values[1];
                    else
                    if (value.Equals(values[2]))
                        boolThirdValue = (bool)values[2];
                    else
                    if (value.Equals(values[3]))
                        boolFourthValue = (bool)values[3];
                }
            }

            if (boolFirstValue)
                return CornerModeType.All;
            if (boolSecondValue)
                return CornerModeType.TopLeftTopRight;
            if (boolThirdValue)
                return CornerModeType.BottomLeftBottomRight;

            return CornerModeType.None;
        }

        /// <summary>
        /// One-way only: converting back throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
