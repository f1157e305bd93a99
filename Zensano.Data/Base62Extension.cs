/*
 * Turns a string into base62 text and back. The UTF-8 bytes are read as one big-endian unsigned
 * number and written in the 62 digits of Alphabet. Each leading zero byte becomes a leading '0'
 * digit, so a round trip keeps those bytes.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Text;

namespace Zensano.Data
{
    public static class Base62Extension
    {
        private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        public static string ToBase62(this string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            // BigInteger reads bytes as little-endian two's complement, so the bytes are reversed
            // and a zero byte is appended to keep the value positive. For example, "A" (byte 65)
            // gives 65 = 1·62 + 3, which encodes as "13".
            var number = new BigInteger(Enumerable.Reverse(bytes).Concat(new byte[] { 0 }).ToArray());
            var result = new StringBuilder();

            while (number > 0)
            {
                result.Insert(0, Alphabet[(int)(number % 62)]);
                number /= 62;
            }

            var leadingZeros = bytes.TakeWhile(b => b == 0).Count();
            return new string(Alphabet[0], leadingZeros) + result;
        }

        public static string FromBase62(this string value)
        {
            var number = BigInteger.Zero;

            foreach (var character in value ?? string.Empty)
            {
                var digit = Alphabet.IndexOf(character);
                if (digit < 0)
                    throw new FormatException($"'{character}' is not a base62 digit");

                number = number * 62 + digit;
            }

            var leadingZeros = (value ?? string.Empty).TakeWhile(c => c == Alphabet[0]).Count();
            // ToByteArray can add a zero sign byte; after the reverse it lands in front and is
            // skipped here. The counted '0' digits put back the real leading zero bytes.
            var bytes = number.IsZero ? new byte[0] : Enumerable.Reverse(number.ToByteArray()).SkipWhile(b => b == 0).ToArray();
            return Encoding.UTF8.GetString(new byte[leadingZeros].Concat(bytes).ToArray());
        }
    }
}
