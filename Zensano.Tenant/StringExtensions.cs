using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Zensano.Tenant
{
    public static class StringExtensions
    {
        public static readonly Regex emailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.IgnoreCase);

        /// <summary>Matches everything that is not a digit, to strip a number of its formatting.</summary>
        public static readonly Regex digitsRegex = new Regex(@"[^\d]");

        /// <summary>Writes a US phone number as (555) 123-4567; anything else is returned as it is.</summary>
        public static string FormatPhoneNumber(this string phoneNumber)
        {
            // Example: "+1 (555) 123-4567" gives the digits "15551234567". The leading 1 of an
            // 11-digit number is dropped, leaving ten digits. A null input comes back as null.
            var digits = digitsRegex.Replace(phoneNumber ?? string.Empty, string.Empty);

            if (digits.Length == 11 && digits[0] == '1')
                digits = digits.Substring(1);

            return digits.Length == 10
                ? $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}"
                : phoneNumber;
        }

        /// <summary>Writes an amount in US dollars, e.g. $1,234.50; by default without its sign, which the caller shows where it matters.</summary>
        public static string FormatUSCurrency(this decimal amount, bool absoluteValue = true)
        {
            // Always uses en-US, whatever the device culture, so the symbol and separators stay
            // fixed.
            return (absoluteValue ? Math.Abs(amount) : amount).ToString("C2", CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>Puts a space after every <paramref name="count"/> characters.</summary>
        public static string AddSpaceAfterNChar(this string text, int count)
        {
            if (string.IsNullOrEmpty(text) || count <= 0)
                return text;

            // The group count rounds up. For example, "ABCDEFG" with count 3 gives (7 + 2) / 3 = 3
            // groups: "ABC DEF G".
            return string.Join(" ", Enumerable.Range(0, (text.Length + count - 1) / count)
                .Select(i => text.Substring(i * count, Math.Min(count, text.Length - i * count))));
        }
    }
}
