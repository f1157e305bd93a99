/*
 * Tests the rent and chat data rules directly, with no screen or backend. Rent transaction rows of
 * one month are folded into a group whose kind, date and total follow from those rows. The
 * chatbot's JSON answer is parsed, along with the message text that carries no answer. A fixed
 * string is checked through its Base62 decoding.
 */
using System;
using System.Linq;
using Xunit;
using Zensano.Data;

namespace Zensano.Tenant.Tests.Data
{
    public class DataRulesTests
    {
        [Fact]
        public void ChargesOfAMonthAreOneChargeGroupDatedTheFirstAndTotallingTheCharges()
        {
            // Two charges and one payment fall in March 2026, so the group is a charge group. Its
            // total is 1200 + 35.5 = 1235.5, and the 500 payment is left out of that sum.
            var group = new RentTransactionGroup(new RentDate(2026, 3), new[]
            {
                new RentTransactionDto { Date = new DateTime(2026, 3, 1), Charge = 1200m, ChargeCode = "RENT" },
                new RentTransactionDto { Date = new DateTime(2026, 3, 5), Charge = 35.5m, ChargeCode = "PARK" },
                new RentTransactionDto { Date = new DateTime(2026, 3, 9), Payment = 500m }
            });

            Assert.Equal(RentTransactionType.Charge, group.TransactionType);
            // The group is dated the first of the month even though no charge needs to fall on
            // that day.
            Assert.Equal(new DateTime(2026, 3, 1), group.GroupedDate);
            Assert.Equal(1235.5m, group.TotalAmount);
            // Each row still gets its own type inside a charge group, and the payment row keeps
            // its amount of 500.
            Assert.Equal(new[] { RentTransactionType.Charge, RentTransactionType.Charge, RentTransactionType.Payment },
                group.RentTransactions.Select(t => t.TransactionType));
            Assert.Equal(500m, group.RentTransactions.Last().Amount);
        }

        [Fact]
        public void APaymentIsAPaymentGroupDatedOnItsDay()
        {
            // A month holding only a payment becomes a payment group. It takes the payment's own
            // day, the 14th, not the first of the month.
            var group = new RentTransactionGroup(new RentDate(2026, 2), new[]
            {
                new RentTransactionDto { Date = new DateTime(2026, 2, 14), Payment = 1200m }
            });

            Assert.Equal(RentTransactionType.Payment, group.TransactionType);
            Assert.Equal(new DateTime(2026, 2, 14), group.GroupedDate);
            Assert.Equal(1200m, group.TotalAmount);
        }

        [Fact]
        public void ChatbotAnswerOpeningANewTicketCarriesTheRequest()
        {
            // A MaintenanceNewTicket redirection is expected to turn the Entity object into a
            // residential maintenance request.
            var parsed = ChatbotResponseMessage.TryParse(
                "{\"PageRedirection\":\"MaintenanceNewTicket\",\"HumanAgent\":true,\"Entity\":{\"Subject\":\"Leak\",\"Unit\":\"4B\",\"IsAllowedToEnter\":true}}",
                out var response);

            Assert.True(parsed);
            Assert.True(response.HumanAgent);
            Assert.Equal(ChatbotPageResult.MaintenanceNewTicket, response.PageRedirection);
            var request = Assert.IsType<ChatbotResponseResidentialMaintenance>(response.Entity);
            Assert.Equal("Leak", request.Subject);
            Assert.Equal("4B", request.Unit);
            Assert.True(request.IsAllowedToEnter);
        }

        /// <summary>
        /// Both a null text and plain office text must return false and leave the out value null.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("plain text from the office")]
        public void ChatMessageWithoutABotAnswerParsesToNothing(string additionalInformation)
        {
            Assert.False(ChatbotResponseMessage.TryParse(additionalInformation, out var response));
            Assert.Null(response);
        }

        [Fact]
        public void Base62FromTheSystemRouteDecodesToText()
        {
            // Pins the decoding of one fixed string to one fixed text, so any change to the
            // decoding fails here.
            Assert.Equal("app-secret-42", "2by92MvKjn7V6f5nXW".FromBase62());
        }
    }
}
