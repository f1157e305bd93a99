/*
 * Describes a payment card and turns brand display strings into CreditCardType values. The string
 * constants are both the accepted brand names and the switch labels in GetType, so a brand string
 * is recognised only if it matches one of them exactly, including case and spacing. The instance
 * properties carry the card number, expiry month and year, CVV, and display data such as last
 * digits, type name and a default flag.
 */
using System;

namespace Zensano.Data
{
    public class CreditCard
    {
        public const string AmericanExpress = "American Express";

        public const string ChinaUnionPay = "China UnionPay";

        public const string Diners = "Diners";

        public const string Discover = "Discover";

        public const string JCB = "JCB";

        public const string Maestro = "Maestro";

        public const string MasterCard = "MasterCard";

        public const string Visa = "Visa";

        /// <summary>
        /// Expected digit count of a full card number; this class itself does not check CardNumber
        /// against it.
        /// </summary>
        public const int CardNumberLength = 16;

        public int CardExpiryMonth { get; set; }

        public int CardExpiryYear { get; set; }

        public string CardLastFour { get; set; }

        public string CardNumber { get; set; }

        public CreditCardType? Type { get; set; }

        /// <summary>
        /// Matches the brand string against the constants with ordinal equality. Null, blank or
        /// unknown strings skip every case and return null. For example "Diners" gives
        /// CreditCardType.DinersClub, while "diners" gives null because the case differs.
        /// </summary>
        public static CreditCardType? GetType(string creditCardAbrv)
        {
            CreditCardType? cardType = null;

            if (!string.IsNullOrWhiteSpace(creditCardAbrv))
            {
                switch (creditCardAbrv)
                {
                    case AmericanExpress:
                        cardType = CreditCardType.AmericanExpress;
                        break;
                    case ChinaUnionPay:
                        cardType = CreditCardType.UnionPay;
                        break;
                    case Diners:
                        cardType = CreditCardType.DinersClub;
                        break;
                    case Discover:
                        cardType = CreditCardType.Discover;
                        break;
                    case JCB:
                        cardType = CreditCardType.Jcb;
                        break;
                    case Maestro:
                        cardType = CreditCardType.Maestro;
                        break;
                    case MasterCard:
                        cardType = CreditCardType.MasterCard;
                        break;
                    case Visa:
                        cardType = CreditCardType.Visa;
                        break;
                }
            }

            return cardType;
        }

        public int CVV { get; set; }

        public string LastDigits { get; set; }

        public string TypeName { get; set; }

        public string TypeId { get; set; }

        public bool IsDefault { get; set; }
    }
}
