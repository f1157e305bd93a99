/*
 * Wraps a list of card summaries; expiry date and card type are kept as strings rather than typed
 * values.
 */
using System.Collections.Generic;

namespace Zensano.Data
{
    public class CreditCardResponse
    {
        public List<CardInfo> CreditCards { get; set; }
    }

    public class CardInfo
    {
        public string CardholderName { get; set; }

        public string ExpirationDate { get; set; }

        public string Last4 { get; set; }

        public string CardType { get; set; }
    }
}
