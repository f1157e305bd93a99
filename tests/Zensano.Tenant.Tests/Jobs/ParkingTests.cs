/*
 * Drives the tenant app's Instant Park flow end to end through a Phone harness backed by a local
 * backend. Each test starts a fresh phone, signs up and opens the parking page, then taps
 * view-model commands and sets on-screen controls. It checks both the page's view models and the
 * records the backend stores. Every step waits, through OnScreen or Until, for the page or
 * condition it needs before the next tap. Private helpers bundle repeated sequences such as
 * picking vehicles, choosing days and accepting terms. The Hands extensions add toast reading,
 * switch flipping, swiping, web redirects and waits on console output for the other job tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Controls;
using Xunit;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    public class ParkingTests
    {
        [Fact]
        public async Task ThePassPageShowsPricesTaxAndTheActivePass()
        {
            await using var phone = await Phone.StartAsync();
            var park = await OpenParkingAsync(phone);

            // The three formatted price strings are compared as one array, so a failure shows
            // every tier at once.
            Assert.Equal(new[] { "$15.00 / day", "$12.00 / day", "$10.00 / day" }, new[] { park.DailyPricing, park.WeeklyPricing, park.BiweeklyPricing });
            Assert.Equal("An additional tax rate of 6.25% will be applied.", park.TaxDetails);
            Assert.Equal("Parking pass is valid from 7AM to 7AM", park.StartTimeWarning);
            // The account starts with exactly one active pass, and its price line joins the plate
            // and the total.
            var pass = Assert.Single(park.ActiveParkingPasses);
            Assert.Equal(("P-03", "ABC1234 - $47.81"), (pass.Sector, pass.RegistrationPrice));
        }

        [Fact]
        public async Task AVehicleAddedInThePickerIsChosenWithTheOthers()
        {
            await using var phone = await Phone.StartAsync();
            var park = await OpenParkingAsync(phone);
            await phone.Tap(park.PickVehiclesCommand);
            var picker = await phone.OnScreen<VehiclePickingPopupViewModel>();
            // The picker opens with both existing vehicles ticked, so the added vehicle has to
            // join them rather than replace them.
            await phone.Until(() => picker.Vehicles.Count == 2 && picker.Vehicles.All(v => v.IsSelected), "both vehicles ticked");

            await phone.Tap(picker.AddNewCommand);
            // The floating-label inputs are found in on-screen order, with index 0 used as the
            // plate and index 1 as the description, so reordering the form breaks this step.
            var inputs = phone.OnScreenElements().OfType<CTFloatingLabelInput>().ToList();
            inputs[0].Text = "NEW42";
            inputs[1].Text = "Green Golf";
            await phone.Tap(picker.SaveNewVehicleCommand);
            await phone.Until(() => picker.Vehicles.Count == 3, "the new vehicle listed");
            // The new vehicle is tapped so that it is selected with the other two before the
            // selection is saved.
            await phone.Tap(picker.Vehicles.Single(v => v.LicencePlate == "NEW42").TappedCommand);
            await phone.Tap(picker.SaveSelectedVehiclesCommand);

            await phone.OnScreen<InstantParkViewModel>();
            Assert.Equal(new[] { "Blue Civic", "Red Mini", "Green Golf" }, park.SelectedVehicles.Select(v => v.Description));
            // The backend record must also hold the new vehicle, which shows the picker saved it
            // through the backend and not only on the page.
            Assert.Contains(phone.Backend.Maria().Vehicles, v => v.LicensePlate == "NEW42" && v.Description == "Green Golf");
        }

        [Fact]
        public async Task AToastClosedByTheResidentLeavesThePickerOpenedAfterItOnScreen()
        {
            await using var phone = await Phone.StartAsync();
            var park = await OpenParkingAsync(phone);
            // Choosing 30 days raises the over-limit toast, which serves here only as a toast the
            // resident can close by hand.
            await ChooseDaysAsync(phone, park, 1, 30);
            var toast = await phone.OnScreen<CTNotificationViewModel>();

            await phone.Tap(toast.CloseCommand);
            await phone.Tap(park.PickVehiclesCommand);
            var picker = await phone.OnScreen<VehiclePickingPopupViewModel>();
            // The five-second wait outlasts the toast's own close timer of about 4 s. If that
            // timer later popped whatever screen was on top, the picker would be gone when the
            // wait ends.
            await Task.Delay(TimeSpan.FromSeconds(5));

            Assert.Same(picker, phone.Shown?.BindingContext);
        }

        [Fact]
        public async Task AReservationOver28DaysIsRefused()
        {
            await using var phone = await Phone.StartAsync();
            var park = await OpenParkingAsync(phone);

            // Offsets 1 through 30 give 30 days, which is more than the 28 in the test name, so
            // the range is refused.
            await ChooseDaysAsync(phone, park, 1, 30);

            Assert.StartsWith("You have reached the parking reservation limit.", await phone.ToastText());
            Assert.False(park.DatesAreSelected);
            // A refused range is cleared, leaving no selected dates and no duration text.
            Assert.Empty(park.DurationTime);
        }

        [Fact]
        public async Task DaysWithoutSpotsAreMarkedAndAReservationOverThemIsRefused()
        {
            await using var phone = await Phone.StartAsync();
            var park = await OpenParkingAsync(phone);
            await PickAllVehiclesAsync(phone, park);

            // Days 5 to 7 are chosen, and day 6 is one of the unavailable days, so the range
            // crosses a day with no spots.
            var calendar = await ChooseDaysAsync(phone, park, 5, 7);
            // Unavailable dates are turned into day offsets from today, so the check does not
            // depend on the run date. Of offsets 6 and 13, only 6 falls inside 5 to 7.
            Assert.Equal(new[] { 6, 13 }, calendar.UnavailableDates.Keys.Select(d => (d - DateTime.UtcNow.Date).Days));
            await phone.Tap(park.PayReservationCommand);

            Assert.StartsWith("There are not enough parking spots available for the selected period.", await phone.ToastText());
            // The pass count stays at the starting two, which shows nothing was booked.
            Assert.Equal(2, MariaAtHarborview(phone).Passes.Count);
        }

        [Fact]
        public async Task APassIsPaidWithTheCardSavedOnTheCardPageAndThenShown()
        {
            await using var phone = await Phone.StartAsync();
            var park = await OpenParkingAsync(phone);
            await PickAllVehiclesAsync(phone, park);
            // Days 1 to 3 are three days at $15.00, a $45.00 subtotal. Tax at 6.25% is $2.8125,
            // shown as $2.81, for a total of $47.81.
            await ChooseDaysAsync(phone, park, 1, 3);
            Assert.Equal("Pay $47.81", park.PayButtonTitle);

            await phone.Tap(park.PayReservationCommand);
            var receipt = await phone.OnScreen<InstantParkReceiptViewModel>();
            await phone.Until(() => receipt.TotalAmount != null, "the amounts");
            Assert.Equal(("Subtotal: $45.00", "Tax: $2.81", "Total: $47.81"), (receipt.TotalWithoutTaxAmount, receipt.PaymentTaxAmount, receipt.TotalAmount));
            // Proceeding here leads to the card page, where a card has to be saved before the
            // payment goes through.
            await AcceptTermsAndProceedAsync(phone, receipt);

            var cardPage = await phone.OnScreen<ParkingPaymentDetailsViewModel>();
            // The card form is played by posting its fields straight to the backend's tokenize
            // endpoint. Browse then hands the redirect in the response to the page's WebView,
            // which is how the card page learns a card was saved.
            await phone.Browse(new HttpRequestMessage(HttpMethod.Post, phone.Backend.Url + "banquest/tokenize") { Content = new FormUrlEncodedContent(new Dictionary<string, string>
                { ["name"] = "Maria Rivera", ["number"] = "4111 1111 1111 1111", ["month"] = "12", ["year"] = "2030", ["cvv"] = "123" }) });
            await phone.Until(() => cardPage.HasCard, "the card saved");
            // Leaving the card page returns to the same receipt view model, and its proceed
            // command now pays.
            await phone.Tap(cardPage.PopPageCommand);
            await phone.OnScreen<InstantParkReceiptViewModel>();
            await phone.Tap(receipt.ProceedCommand);

            var paid = await phone.OnScreen<SuccessfulParkingPaymentViewModel>();
            // Two reservations come back for the two picked vehicles, each with its own spot.
            Assert.Equal(new[] { "P-01", "P-02" }, paid.BookedReservations.Select(r => r.ParkingSpot));
            var pass = MariaAtHarborview(phone).Passes.Last();
            Assert.Equal((47.81m, "ABC1234, XYZ789"), (pass.Total, string.Join(", ", pass.Plates)));
            await phone.Tap(paid.GotItCommand);
            // The success page leads back to the home screen, so its root is passed in and no
            // second sign-up runs.
            park = await OpenParkingAsync(phone, await phone.OnScreen<RootViewModel>());
            // The new pass now appears next to the pass the account started with.
            Assert.Equal(new[] { "P-01", "P-03" }, park.ActiveParkingPasses.Select(p => p.Sector));
        }

        [Fact]
        public async Task APaymentRefusedForTheExpiredCardOnFileIsShownAndNothingIsBooked()
        {
            await using var phone = await Phone.StartAsync();
            // An expired card is put on the backend record before sign-up, so proceeding charges
            // it straight away instead of showing the card page.
            phone.Backend.Maria().Card = new ZensanoApi.Card { Last4 = "1111", Brand = "Visa", ExpiryMonth = 1, ExpiryYear = 2024 };
            var park = await OpenParkingAsync(phone);
            await PickAllVehiclesAsync(phone, park);
            await ChooseDaysAsync(phone, park, 1, 3);
            await phone.Tap(park.PayReservationCommand);

            await AcceptTermsAndProceedAsync(phone, await phone.OnScreen<InstantParkReceiptViewModel>());

            Assert.StartsWith("Your payment was not successful.", await phone.ToastText());
            // A refused payment leaves the pass count at the starting two.
            Assert.Equal(2, MariaAtHarborview(phone).Passes.Count);
        }

        [Fact]
        public async Task HistoryListsActiveAndExpiredPassesAndOpensAPassReceipt()
        {
            await using var phone = await Phone.StartAsync();
            var park = await OpenParkingAsync(phone);
            await phone.Tap(park.InstantParkHistoryCommand);
            var history = await phone.OnScreen<InstantParkHistoryViewModel>();
            // The pass groups are filled in only after loading, so they are waited for before
            // being read.
            await phone.Until(() => history.BindableParkingPassGroups != null, "the passes");

            var groups = history.BindableParkingPassGroups;
            Assert.Equal(("Active parking passes", "P-03"), (groups.ActiveParkingPasses.Name, Assert.Single(groups.ActiveParkingPasses).Sector));
            var expired = Assert.Single(groups.ExpiredParkingPasses);
            // $31.88 is two days at $15.00, or $30.00, plus 6.25% tax of $1.875, shown as $1.88.
            Assert.Equal("XYZ789 - $31.88", expired.RegistrationPrice);
            await phone.Tap(expired.TappedCommand);

            var receipt = await phone.OnScreen<InstantParkReceiptViewModel>();
            await phone.Until(() => receipt.TotalAmount != null, "the receipt");
            // On the receipt, the pass's RegistrationPrice holds only the plate, unlike the
            // plate-and-price text in the history row.
            Assert.Equal(("Parking pass receipt", "XYZ789", 2), (receipt.PageTitle, receipt.ParkingPass.RegistrationPrice, receipt.ParkingPass.Days));
            Assert.Equal(("$15.00 / day", "Tax: $1.88", "Total: $31.88"), (receipt.PaymentPricingAmount, receipt.PaymentTaxAmount, receipt.TotalAmount));
        }

        /// <summary>
        /// The resident's first tenancy, whose pass list the booking tests count before and after
        /// paying.
        /// </summary>
        private static ZensanoApi.Tenancy MariaAtHarborview(Phone phone) => phone.Backend.Maria().Tenancies[0];

        /// <summary>Maria signs up (unless she is on the home screen already) and opens Instant Park from the home quick link.</summary>
        private static async Task<InstantParkViewModel> OpenParkingAsync(Phone phone, RootViewModel root = null)
        {
            root ??= await phone.SignUpAsMariaAsync();
            await phone.Tap(root.HomePageViewModel.ParkingCommand);
            var park = await phone.OnScreen<InstantParkViewModel>();
            // Waiting for both the warning text and a cleared busy flag keeps tests from reading
            // prices or passes before they arrive.
            await phone.Until(() => park.StartTimeWarning != null && !park.IsBusy, "the prices and passes");
            return park;
        }

        private static async Task PickAllVehiclesAsync(Phone phone, InstantParkViewModel park)
        {
            await phone.Tap(park.PickVehiclesCommand);
            var picker = await phone.OnScreen<VehiclePickingPopupViewModel>();
            // Both vehicles are already ticked when the picker opens, so saving straight away
            // selects all of them.
            await phone.Until(() => picker.Vehicles.Count == 2, "the vehicles");
            await phone.Tap(picker.SaveSelectedVehiclesCommand);
            await phone.OnScreen<InstantParkViewModel>();
        }

        private static async Task AcceptTermsAndProceedAsync(Phone phone, InstantParkReceiptViewModel receipt)
        {
            await phone.Tap(receipt.TermsOfUseCommand);
            await phone.Tap((await phone.OnScreen<InstantParkTermsOfUseViewModel>()).AcceptTermsCommand);
            // Accepting the terms returns to the same receipt view model, and proceed is tapped
            // only once that screen is back.
            await phone.OnScreen<InstantParkReceiptViewModel>();
            await phone.Tap(receipt.ProceedCommand);
        }

        /// <summary>Opens the calendar, selects the days from today + first to today + last and confirms.</summary>
        private static async Task<CalendarViewModel> ChooseDaysAsync(Phone phone, InstantParkViewModel park, int first, int last)
        {
            await phone.Tap(park.ChooseParkingTimeCommand);
            var calendar = await phone.OnScreen<CalendarViewModel>();
            // Range(first, last - first + 1) yields every offset from first to last inclusive. For
            // example, 1 and 3 give 1, 2, 3, which become three dates counted from the local
            // today. They are set directly on the control instead of being tapped day by day.
            phone.OnScreenElements().OfType<RangeSelectionCalendar>().Single().SelectedDates =
                Enumerable.Range(first, last - first + 1).Select(d => DateTime.Today.AddDays(d)).ToList();
            await phone.Tap(calendar.SuccessCommand);
            return calendar;
        }
    }

    /// <summary>What a resident's hands do on screen beyond a tap, shared by the job tests.</summary>
    internal static class Hands
    {
        /// <summary>The backend's record of Maria Rivera.</summary>
        public static ZensanoApi.Resident Maria(this Backend backend) => backend.Store.Seed.Residents[0];

        /// <summary>The text of the toast on screen, read until it goes (it closes itself after about 4 s).</summary>
        public static async Task<string> ToastText(this Phone phone)
        {
            await phone.OnScreen<CTNotificationViewModel>();
            // The first non-empty label is taken as the message. It is read before the wait
            // because the label disappears once the toast closes.
            var text = phone.OnScreenElements().OfType<Label>().Select(l => l.Text).First(t => !string.IsNullOrEmpty(t));
            // Waiting for the toast to leave ensures the next step sees the screen underneath it,
            // not the toast.
            await phone.Until(() => phone.Shown?.BindingContext is not CTNotificationViewModel, "the toast to go");
            return text;
        }

        /// <summary>Taps the switch at that place on screen.</summary>
        public static void Flip(this Phone phone, int index = 0)
        {
            // Switches are chosen by their order among the on-screen elements, so index 1 is the
            // second switch found.
            var toggle = phone.OnScreenElements().OfType<Switch.CustomSwitch>().ElementAt(index);
            // Firing the switch's own tap recognizer runs the same handler that a real tap would
            // run.
            toggle.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(toggle);
        }

        /// <summary>Swipes the row on screen whose swipe item runs the command.</summary>
        public static async Task Swipe(this Phone phone, ICommand command)
        {
            // The wait only confirms that a row bound to this command is on screen. The command is
            // then run with a null parameter instead of playing the gesture.
            await phone.Until(() => phone.OnScreenElements().OfType<SwipeItem>().Any(i => i.Command == command), "the row to swipe");
            command.Execute(null);
        }

        /// <summary>Plays the web page on screen: its request is made and the redirect it answers reaches the WebView.</summary>
        public static async Task Browse(this Phone phone, HttpRequestMessage request)
        {
            // Redirects are not followed, so the first response's Location header can be read. A
            // response without that header makes this step throw.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var redirect = (await http.SendAsync(request)).Headers.Location.ToString();
            // Raising Navigating with the redirect address lets the page's handler react as though
            // the WebView had been sent there.
            phone.OnScreenElements().OfType<WebView>().Single().SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, redirect));
        }

        /// <summary>Does what the resident does and waits until the phone has printed that it opened that app or screen.</summary>
        public static async Task Opens(this Phone phone, string opened, Func<Task> action)
        {
            // The current writer is kept so it can be put back, and the phone's printed lines are
            // collected in a buffer in the meantime.
            var screen = Console.Out;
            var printed = new StringWriter();
            // A synchronized writer lets other threads print while the check reads, and the lock
            // in the check keeps each read apart from those writes.
            var sync = TextWriter.Synchronized(printed);
            Console.SetOut(sync);
            try
            {
                await action();
                await phone.Until(() => { lock (sync) return printed.ToString().Contains(opened); }, opened);
            }
            finally
            {
                // The original writer is restored even when the action or the wait fails, so later
                // output is not captured into this buffer.
                Console.SetOut(screen);
            }
        }
    }
}
