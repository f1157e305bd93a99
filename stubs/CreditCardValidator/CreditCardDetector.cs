// Stand-in for the CreditCardValidator package (namespace CreditCardValidator). A working replacement:
// it finds the card brand from the number's issuer prefix (longest matching prefix wins) and checks the
// number with the Luhn rule and the brand's allowed lengths, as the package does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CreditCardValidator
{
    public enum CardIssuer
    {
        AmericanExpress,
        ChinaUnionPay,
        Dankort,
        DinersClub,
        Discover,
        JCB,
        Maestro,
        MasterCard,
        Visa,
        Unknown
    }

    public class CreditCardDetector
    {
        public CreditCardDetector(string ccNumber)
        {
            CardNumber = new string((ccNumber ?? string.Empty).Where(c => c != ' ' && c != '-').ToArray());
            Brand = CardNumber.Length > 0 && CardNumber.All(char.IsDigit) ? BrandRules.Detect(CardNumber) : CardIssuer.Unknown;
        }

        public string CardNumber { get; }

        public CardIssuer Brand { get; }

        public bool IsValid()
        {
            if (Brand == CardIssuer.Unknown)
                return false;
            var rule = BrandRules.For(Brand);
            // China UnionPay numbers are not bound to the Luhn rule (the package skips it for this brand).
            return rule.Lengths.Contains(CardNumber.Length) && (rule.SkipLuhn || Luhn.CheckLuhn(CardNumber));
        }
    }

    static class Luhn
    {
        public static bool CheckLuhn(string digits)
        {
            var sum = 0;
            var doubleIt = false;
            for (var i = digits.Length - 1; i >= 0; i--)
            {
                var d = digits[i] - '0';
                if (doubleIt)
                {
                    d *= 2;
                    if (d > 9)
                        d -= 9;
                }
                sum += d;
                doubleIt = !doubleIt;
            }
            return digits.Length > 0 && sum % 10 == 0;
        }
    }

    sealed class BrandRule
    {
        public CardIssuer Brand;
        public (string Low, string High)[] Prefixes;
        public int[] Lengths;
        public bool SkipLuhn;
    }

    static class BrandRules
    {
        static IEnumerable<int> Span(int from, int to) => Enumerable.Range(from, to - from + 1);

        static (string, string) P(string prefix) => (prefix, prefix);

        static (string, string) R(string low, string high) => (low, high);

        static readonly BrandRule[] Rules =
        {
            new BrandRule { Brand = CardIssuer.AmericanExpress, Prefixes = new[] { P("34"), P("37") }, Lengths = new[] { 15 } },
            new BrandRule { Brand = CardIssuer.ChinaUnionPay, Prefixes = new[] { P("62") }, Lengths = Span(16, 19).ToArray(), SkipLuhn = true },
            new BrandRule { Brand = CardIssuer.Dankort, Prefixes = new[] { P("5019") }, Lengths = new[] { 16 } },
            new BrandRule { Brand = CardIssuer.DinersClub, Prefixes = new[] { R("300", "305"), P("3095"), P("36"), P("38"), P("39") }, Lengths = Span(14, 19).ToArray() },
            new BrandRule { Brand = CardIssuer.Discover, Prefixes = new[] { P("6011"), R("622126", "622925"), R("644", "649"), P("65") }, Lengths = Span(16, 19).ToArray() },
            new BrandRule { Brand = CardIssuer.JCB, Prefixes = new[] { R("3528", "3589") }, Lengths = Span(16, 19).ToArray() },
            new BrandRule { Brand = CardIssuer.Maestro, Prefixes = new[] { P("5018"), P("5020"), P("5038"), P("5893"), P("6304"), P("6759"), P("6761"), P("6762"), P("6763") }, Lengths = Span(12, 19).ToArray() },
            new BrandRule { Brand = CardIssuer.MasterCard, Prefixes = new[] { R("51", "55"), R("2221", "2720") }, Lengths = new[] { 16 } },
            new BrandRule { Brand = CardIssuer.Visa, Prefixes = new[] { P("4") }, Lengths = new[] { 13, 16, 19 } },
        };

        public static BrandRule For(CardIssuer brand) => Rules.First(r => r.Brand == brand);

        public static CardIssuer Detect(string number)
        {
            var best = CardIssuer.Unknown;
            var bestLength = 0;
            foreach (var rule in Rules)
            {
                foreach (var (low, high) in rule.Prefixes)
                {
                    var k = low.Length;
                    if (number.Length < k || k <= bestLength)
                        continue;
                    var head = long.Parse(number.Substring(0, k));
                    if (head >= long.Parse(low) && head <= long.Parse(high))
                    {
                        best = rule.Brand;
                        bestLength = k;
                    }
                }
            }
            return best;
        }
    }
}
