/*
 * A list of card networks and a card record. The record holds expiry both as strings
 * (ExpirationMonth and ExpirationYear) and as numbers (ExpiryMonth and ExpiryYear); nothing here
 * keeps the two pairs in step.
 */
namespace Zensano.Data
{
    public enum CreditCardType
    {
        AmericanExpress,
        DinersClub,
        Discover,
        Jcb,
        Maestro,
        MasterCard,
        UnionPay,
        Visa
    }

    public class CreditCardDetails
    {
        public string CardholderName { get; set; }

        public string CVV { get; set; }

        public string ExpirationMonth { get; set; }

        public string ExpirationYear { get; set; }

        public string Number { get; set; }

        public int ExpiryMonth { get; set; }

        public int ExpiryYear { get; set; }

        public string Last4 { get; set; }
    }
}
