/*
 * Drives the app's rent tab through the test phone and checks both what the view models show and
 * what the backend's store records. Each test starts its own phone, signs a seeded resident in and
 * then taps commands, waiting with Until for the asynchronous loads before it asserts. The payment
 * tests follow a payment through the web view: the popup builds an amount, the backend opens a
 * rent session in cents, an HttpClient posts to the payment page, and the page's redirect is
 * handed to the web view. Culture matters because the amount is text, so one test switches the
 * thread culture to German and restores it afterwards. The card test saves a card, reloads the
 * details page to see it, and then deletes it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    /// <summary>The rent tab: balances and transactions, paying the rent through the RentPayment page.</summary>
    public class RentTests
    {
        /// <summary>Maria signs up and opens the rent tab of Harborview Commons (one month unpaid, a late fee four months ago).</summary>
        static async Task<RentViewModel> OpenRent(Phone phone)
        {
            // Signing up as the first seeded resident lands on the root page; the rent tab is then
            // chosen through the tab bar command with the Rent item.
            var root = await phone.SignUpAsMariaAsync();
            await phone.Tap(root.TabBarViewModel.TabItemClickCommand, TabItemType.Rent);
            var rent = root.RentPageViewModel;
            // The tab is only usable once loading has finished, transactions exist and the due
            // amount has been formatted; asserting before then would read empty values.
            await phone.Until(() => !rent.IsLoading && rent.HasTransactions && rent.AmountDueFormatted != null, "the rent loaded");
            return rent;
        }

        static bool HasLateFee(RentViewModel rent) => rent.Rents.Any(g => g.RentTransactions.Any(t => t.Name == "Late fee"));

        [Fact]
        public async Task RentShowsTheBalancesAndTheTransactionsOfThreeOrTwelveMonthsAndOfThisMonth()
        {
            await using var phone = await Phone.StartAsync();
            var rent = await OpenRent(phone);

            Assert.Equal(("Current Due", "$2,150.00"), (rent.CurrentDue, rent.AmountDueFormatted));
            Assert.Equal(("Past Due", "$75.00"), (rent.PastDue, rent.ThisMonthBalance));
            // The expected date is the last ledger entry with a positive payment, converted to
            // local time because the tab shows a local short date.
            var lastPayment = phone.Backend.Store.Seed.Residents[0].Tenancies[0].Ledger.Last(t => t.Payment > 0).Date.ToLocalTime();
            Assert.Equal(lastPayment.ToShortDateString(), rent.LastPaymentMade);
            Assert.Equal("Payments can take up to 2 business days to appear.", rent.Disclaimer);
            // The default window covers three months, so the late fee from four months back must
            // not be in it yet.
            Assert.False(HasLateFee(rent));
            var threeMonths = rent.Rents.Count;

            // Single throws unless exactly one switch is on screen, so this also checks that the
            // range toggle is unique.
            var lastTwelveMonths = phone.OnScreenElements().OfType<CTSwitch>().Single();
            await phone.Tap(lastTwelveMonths.GestureRecognizers.OfType<TapGestureRecognizer>().Single().Command);
            // Switching to twelve months reloads the groups; the late fee appearing shows that the
            // wider range was fetched.
            await phone.Until(() => HasLateFee(rent), "the late fee of four months ago");
            Assert.True(rent.Rents.Count > threeMonths);

            await phone.Tap(rent.SelectThisMonthPaymentsCommand);
            await phone.Until(() => rent.IsThisMonthSelected && rent.ThisMonthRentTransactions != null, "this month's transactions");
            // This month holds only the rent charge, not yet paid, so Assert.Single both checks
            // the count and returns that charge.
            var charge = Assert.Single(rent.ThisMonthRentTransactions.RentTransactions);
            Assert.Equal(("Rent", "$2,150.00", false), (charge.Name, charge.Cost, charge.IsPayment));
            await phone.Tap(rent.ThisMonthTappedCommand);
            await phone.PageOnScreen<ThisMonthPopup>();
        }

        [Theory]
        [InlineData(null, "2150.00")]
        [InlineData("50000", "500.00")]
        public async Task PayingTheFullOrAPartialAmountSignsOnToThePaymentPageWhichRecordsThePayment(string typed, string amount)
        {
            await using var phone = await Phone.StartAsync();
            var rent = await OpenRent(phone);

            await phone.Tap(rent.OpenPaymentPopupPageCommand);
            var popup = await phone.PageOnScreen<PaymentPopup>();
            // The popup opens with the full amount chosen, so with no typed value the amount stays
            // the whole balance.
            Assert.True(rent.PayFullAmount);
            if (typed != null)
            {
                await phone.Tap(rent.TogglePayFullAmountCommand);
                // Turning off the full amount leaves the entry empty, and the pay button stays
                // disabled until an amount is typed.
                Assert.True(rent.DisablePayButton);
                var entry = popup.FindByName<CTEntry>("AmountEntry");
                entry.Focus();
                // Digits are appended one at a time as a keyboard would; typing 5, 0, 0, 0, 0 is
                // expected to give 500.00, so the entry fills in from the cents.
                foreach (var digit in typed)
                    entry.Text += digit;
                entry.Unfocus();
            }
            Assert.Equal(amount, rent.AmountToPay);
            await phone.Tap(rent.PayRentCommand);

            var payment = await phone.OnScreen<RentPaymentViewModel>();
            await phone.Until(() => payment.RentPaymentUrl != null, "the payment page's address");
            var session = phone.Backend.Store.RentSessions.Single();
            // The session holds cents: 2150.00 × 100 = 215000 and 500.00 × 100 = 50000. The cast
            // to long follows decimal.Parse in the default culture.
            Assert.Equal((long)(decimal.Parse(amount) * 100), session.Value.Cents);
            Assert.Equal($"{phone.Backend.Url}rentpayment/portal/{session.Key}", payment.RentPaymentUrl);

            // The resident pays on the page; it sends the web view back to the app's return address.
            using var web = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            // Redirects are turned off so the Location header of the page's answer can be read and
            // handed to the web view by hand.
            var paid = await web.PostAsync(payment.RentPaymentUrl + "/pay", new FormUrlEncodedContent(new Dictionary<string, string> { ["amount"] = amount }));
            var webView = phone.OnScreenElements().OfType<WebView>().Single();
            // Raising Navigating with that address lets the payment view model see the return
            // address and mark the payment as successful.
            webView.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, paid.Headers.Location.ToString()));

            Assert.True(payment.IsSuccess);
            Assert.Equal("Payment successful!", payment.MessageBold);
            // The payment is in the ledger under its online description with exactly the amount
            // that was paid.
            Assert.Contains(phone.Backend.Store.Seed.Residents[0].Tenancies[0].Ledger, t => t.Description == "Online payment - RentPayment" && t.Payment == decimal.Parse(amount));
        }

        [Fact]
        public async Task OnAPhoneWritingDecimalCommasTheFullAmountIsWhatIsPaid()
        {
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            // In the German culture the comma is the decimal separator, so the popup shows
            // 2150,00. It must still reach the backend as 215000 cents and not be read as
            // 215000.00 or 215.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                await using var phone = await Phone.StartAsync();
                var rent = await OpenRent(phone);

                await phone.Tap(rent.OpenPaymentPopupPageCommand);
                await phone.PageOnScreen<PaymentPopup>();
                Assert.Equal("2150,00", rent.AmountToPay);
                await phone.Tap(rent.PayRentCommand);

                var payment = await phone.OnScreen<RentPaymentViewModel>();
                await phone.Until(() => payment.RentPaymentUrl != null, "the payment page's address");
                Assert.Equal(215000, phone.Backend.Store.RentSessions.Single().Value.Cents);
            }
            finally
            {
                // The old culture is restored in finally so that other tests running in the same
                // process are not left in German.
                CultureInfo.DefaultThreadCurrentCulture = culture;
            }
        }

        /// <summary>Opens the payment details from the profile on screen, as the resident does, and waits for the card on file.</summary>
        static async Task<ParkingPaymentDetailsViewModel> OpenPaymentDetails(Phone phone)
        {
            // The profile must already be on screen, because its command is what opens the payment
            // details page.
            await phone.Tap((await phone.OnScreen<UserProfileViewModel>()).ParkingPaymentDetailsCommand);
            var details = await phone.OnScreen<ParkingPaymentDetailsViewModel>();
            // The details page fetches the card on file; HasCard means nothing until loading is
            // over.
            await phone.Until(() => !details.IsLoading, "the card on file");
            return details;
        }

        [Fact]
        public async Task ACardSavedOnTheCardPageIsShownAndCanBeDeleted()
        {
            await using var phone = await Phone.StartAsync();
            await phone.Tap((await phone.SignInAsDanielAsync()).NavBarViewModel.OpenUserProfile);
            var details = await OpenPaymentDetails(phone);
            Assert.False(details.HasCard);

            // The resident types the card on the Banquest page; it sends the web view to the address carrying the card's details.
            using var web = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            // The year is two years ahead so the expiry is always in the future whenever the test
            // runs.
            var saved = await web.PostAsync(phone.Backend.Url + "banquest/tokenize", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["name"] = "Daniel Chen", ["number"] = "4111 1111 1111 1111", ["month"] = "12", ["year"] = $"{System.DateTime.Today.Year + 2}", ["cvv"] = "123" }));
            var redirect = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, saved.Headers.Location.ToString());
            phone.OnScreenElements().OfType<WebView>().Single().SendNavigating(redirect);
            // The app cancels the navigation once it sees the redirect, which shows it read the
            // card details from the address instead of loading the page.
            Assert.True(redirect.Cancel);
            Assert.Equal(ResidentSteps.Localized("PaymentCardSavedSuccess"), await phone.Toast());
            // The backend stores only the card's last four digits for the second seeded resident.
            Assert.Equal("1111", phone.Backend.Store.Seed.Residents[1].Card.Last4);

            // Going back and opening the details again forces a fresh load, which proves the card
            // comes from the backend and not from leftover page state.
            Application.Current.MainPage.SendBackButtonPressed();
            details = await OpenPaymentDetails(phone);
            Assert.True(details.HasCard);
            // The number is shown with spaces between the digits, so the last four digits appear
            // as "1 1 1 1".
            Assert.EndsWith("1 1 1 1", details.CreditCard.ExistingCreditCardNumber);
            // The expiry has a two-digit year, the four-digit year mod 100: a year ending in 27
            // shows as 12/27.
            Assert.Equal($"12/{(System.DateTime.Today.Year + 2) % 100}", details.CreditCard.ExpiryDate);

            // Deleting takes two commands in order: the tap on delete first, and then the deletion
            // itself.
            await phone.Tap(details.OnDeleteCardTappedCommand);
            await phone.Tap(details.DeleteCardCommand);
            Assert.Equal(ResidentSteps.Localized("RemoveCardSuccess"), await phone.Toast());
            await phone.Until(() => !details.HasCard, "the card gone");
            Assert.Null(phone.Backend.Store.Seed.Residents[1].Card);
        }
    }
}
