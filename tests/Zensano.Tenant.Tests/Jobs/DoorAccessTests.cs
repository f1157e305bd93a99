/*
 * Covers the resident's door-access features end to end: authorizing with the door service,
 * opening doors, viewing door activity, and creating or deleting keychains. Each test starts its
 * own `Phone` against an in-process backend and drives the app only through view-model commands
 * and on-screen controls. It then checks both what the app shows and what the backend store
 * recorded. The helpers chain in a fixed order: `AuthorizeAsync` signs up and authorizes,
 * `OpenKeychainsAsync` builds on it, and `NewKeychainAsync` needs the keychain list that
 * `OpenKeychainsAsync` returns.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    public class DoorAccessTests
    {
        [Fact]
        public async Task AResidentAuthorizesAndOpensADoorFromAPanelAndTheKeypad()
        {
            await using var phone = await Phone.StartAsync();
            var bmx = await AuthorizeAsync(phone);
            await phone.Tap(bmx.GoToSwipeToOpenCommand);
            var doors = await phone.OnScreen<ButterflyOpenDoorViewModel>();
            // The seed holds three doors and they load after the page appears, so the test polls
            // instead of reading the list straight away.
            await phone.Until(() => doors.Devices.Count == 3, "the doors");
            Assert.Equal(("Welcome, Maria!", "Main Entrance, Garage Gate, Lobby Keypad"), (doors.WelcomeText, string.Join(", ", doors.Devices.Select(d => d.Name))));

            // Opening the first and third doors matches the two device ids asserted below, in that
            // order.
            await phone.Swipe(doors.Devices[0].TappedCommand);
            Assert.Equal("The door is open", await phone.ToastText());
            await phone.Swipe(doors.Devices[2].TappedCommand);
            Assert.Equal("The door is open", await phone.ToastText());

            var bmxUser = phone.Backend.Store.Seed.Bmx.Users[0];
            // Only app releases from the last five minutes are counted, so older releases in the
            // seed don't enter the comparison.
            Assert.Equal(new[] { "4001", "5001" }, bmxUser.DoorReleases.Where(r => r.Type == "app" && r.Created > DateTime.UtcNow.AddMinutes(-5)).Select(r => r.DeviceId));
            // Both doors were opened after a single authorization, so exactly one token must have
            // been stored.
            Assert.Single(phone.Backend.Store.BmxTokens);
        }

        [Fact]
        public async Task DoorsThatButterflyMXDoesNotSendWithinTheRequestTimeEndInAToast()
        {
            await using var phone = await Phone.StartAsync();
            var bmx = await AuthorizeAsync(phone);
            await phone.Tap(bmx.GoToSwipeToOpenCommand);
            var doors = await phone.OnScreen<ButterflyOpenDoorViewModel>();
            await phone.Until(() => doors.Devices.Count == 3, "the doors");
            // The door page is left and reopened, so the load under the held gate below is a fresh
            // request.
            await phone.Tap(doors.PopPageCommand);

            // Holding the store's gate stalls the backend while the doors load. The finally
            // releases it even when the toast check fails, so the backend is not left blocked.
            phone.Backend.Store.Gate.Wait();
            try
            {
                await phone.Tap(bmx.GoToSwipeToOpenCommand);
                // The 45-second wait is meant to outlast the app's request time, so the error
                // toast appears before the gate is released.
                await Task.Delay(TimeSpan.FromSeconds(45));
                await phone.ToastSaying("Something went wrong while loading your doors.");
            }
            finally
            {
                phone.Backend.Store.Gate.Release();
            }
        }

        [Fact]
        public async Task DoorActivityListsTheReleasesAndShowsTheVisitorPhoto()
        {
            await using var phone = await Phone.StartAsync();
            var bmx = await AuthorizeAsync(phone);
            await phone.Tap(bmx.GoToDoorReleasesCommand);
            var activity = await phone.OnScreen<ButterflyDoorReleasesViewModel>();
            // Null-conditional, because the list stays null until the releases arrive.
            await phone.Until(() => activity.DoorReleases?.Count == 2, "the door releases");

            Assert.Equal(new[] { "Maria Rivera - app at Garage Gate", "Visitor - front_door_visitor at Main Entrance" }, activity.DoorReleases.Select(r => $"{r.Name} at {r.DeviceName}"));
            // Index 1 is the visitor release, and only that one carries a photo to preview.
            await phone.Tap(activity.DoorReleases[1].TappedCommand);

            var preview = await phone.OnScreen<ButterflyVisitorPreviewViewModel>();
            await phone.Until(() => preview.MediumImageSource != null, "the photo");
            // The preview must show the same medium image URL that the list item carried.
            Assert.Equal(activity.DoorReleases[1].MediumImage, ((UriImageSource)preview.MediumImageSource).Uri.ToString());
        }

        [Fact]
        public async Task AOneTimeKeychainIsCreatedAndShownWithItsKeyAndInstructions()
        {
            await using var phone = await Phone.StartAsync();
            var keychains = await OpenKeychainsAsync(phone);
            var form = await NewKeychainAsync(phone, keychains, "ana@example.com", 1, 3);

            await phone.Tap(form.CreateKeychainCommand);
            Assert.Equal("New keychain created", await phone.ToastText());
            // The list reloads after creation and goes from the one seeded keychain to two.
            await phone.Until(() => keychains.Keychains?.Count == 2, "the new keychain listed");
            var created = phone.Backend.Store.Seed.Bmx.Users[0].Keychains.Last();
            Assert.Equal(("one_time", "ana@example.com"), (created.Kind, created.Recipients.Single()));
            // The helper asked for tomorrow at 10:00. The backend stores the start in UTC, so it
            // is converted back to New York time. For example, 14:00 UTC in summer becomes 10:00
            // there.
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(10), TimeZoneInfo.ConvertTimeFromUtc(created.StartsAt, TimeZoneInfo.FindSystemTimeZoneById("America/New_York")));

            await phone.Tap(keychains.Keychains[1].TappedCommand);
            var details = await phone.OnScreen<ButterflyKeychainDetailsViewModel>();
            await phone.Until(() => details.VirtualKeys?.Count == 1, "the keys");
            Assert.Equal(("One-Time Key", 1, "ana@example.com"), (details.PageTitle, details.ButterflyKeychainDetails.VirtualKeyCount, details.VirtualKeys[0].Recipient));
            await phone.Tap(details.VirtualKeys[0].TappedCommand);
            var instructions = await phone.OnScreen<ButterflyVirtualKeyViewModel>();
            // The instructions page URL is built from the backend address and the id of the key
            // the backend created.
            Assert.Equal($"{phone.Backend.Url}bmx-api/keys/{created.Keys[0].Id}/instructions", instructions.Url);
        }

        [Fact]
        public async Task ARecurringKeychainIsCreatedForTheChosenWeekdays()
        {
            await using var phone = await Phone.StartAsync();
            var keychains = await OpenKeychainsAsync(phone);
            // A 1-to-30-day range leaves room for several chosen weekdays.
            var form = await NewKeychainAsync(phone, keychains, "+15550001111", 1, 30);
            await phone.Tap(form.SelectRecurringKeychainCommand);
            await phone.Tap(form.ChangeMondayStateCommand);
            await phone.Tap(form.ChangeWednesdayStateCommand);

            await phone.Tap(form.CreateKeychainCommand);

            Assert.Equal("New keychain created", await phone.ToastText());
            var created = phone.Backend.Store.Seed.Bmx.Users[0].Keychains.Last();
            // Only Monday and Wednesday were toggled, and the times come from the helper's 10:00
            // and 18:00.
            Assert.Equal(("recurring", "mon, wed", "10:00-18:00"), (created.Kind, string.Join(", ", created.Weekdays), $"{created.TimeFrom}-{created.TimeTo}"));
        }

        /// <summary>
        /// The three cases, in order: start and end on the same day, a start before today, and a
        /// start after the end.
        /// </summary>
        [Theory]
        [InlineData(1, 1, "To create a one-time keychain, choose more than one day.")]
        [InlineData(-1, 2, "The start date must be after today.")]
        [InlineData(3, 2, "The keychain start time can't be after its end time.")]
        public async Task AKeychainWithInvalidDatesIsRefused(int startDay, int endDay, string refusal)
        {
            await using var phone = await Phone.StartAsync();
            var keychains = await OpenKeychainsAsync(phone);
            var form = await NewKeychainAsync(phone, keychains, "ana@example.com", startDay, endDay);

            await phone.Tap(form.CreateKeychainCommand);

            Assert.StartsWith(refusal, await phone.ToastText());
            // A refused keychain leaves only the seeded one in the backend.
            Assert.Single(phone.Backend.Store.Seed.Bmx.Users[0].Keychains);
        }

        [Fact]
        public async Task AKeychainIsDeletedAfterConfirming()
        {
            await using var phone = await Phone.StartAsync();
            var keychains = await OpenKeychainsAsync(phone);

            // The row's command marks this keychain for deletion, and the list's command then
            // confirms it.
            await phone.Tap(keychains.Keychains[0].DeleteKeychainCommand);
            await phone.Tap(keychains.DeleteKeychainCommand);

            Assert.Equal("Keychain deleted", await phone.ToastText());
            await phone.Until(() => keychains.Keychains.Count == 0, "the keychain gone");
            // The keychain must be gone from the backend too, not only from the list.
            Assert.Empty(phone.Backend.Store.Seed.Bmx.Users[0].Keychains);
        }

        /// <summary>Maria opens ButterflyMX from the home quick link and signs in on its page (the page's redirect is played).</summary>
        private static async Task<ButterflyMXViewModel> AuthorizeAsync(Phone phone)
        {
            var root = await phone.SignUpAsMariaAsync();
            await phone.Tap(root.HomePageViewModel.GoToButterflyMXCommand);
            var bmx = await phone.OnScreen<ButterflyMXViewModel>();
            // The sign-in URL arrives after the page appears, so it must be non-null before it is
            // browsed.
            await phone.Until(() => bmx.AuthenticationUrl != null, "the ButterflyMX sign-in page");
            await phone.Browse(new HttpRequestMessage(HttpMethod.Get, bmx.AuthenticationUrl));
            // Browsing the sign-in page plays its redirect, which hands the code back to the view
            // model.
            Assert.True(bmx.HasRetrievedCode);
            return bmx;
        }

        private static async Task<ButterflyVirtualKeysViewModel> OpenKeychainsAsync(Phone phone)
        {
            await phone.Tap((await AuthorizeAsync(phone)).GoToVirtualKeysCommand);
            var keychains = await phone.OnScreen<ButterflyVirtualKeysViewModel>();
            // The seed gives the resident exactly one keychain, named "Dog walker".
            await phone.Until(() => keychains.Keychains?.Count == 1, "the keychains");
            Assert.Equal("Dog walker", keychains.Keychains[0].Name);
            return keychains;
        }

        /// <summary>Opens a new keychain form with one recipient, from today + startDay 10:00 to today + endDay 18:00 (the times picked first).</summary>
        private static async Task<ButterflyKeychainCreateViewModel> NewKeychainAsync(Phone phone, ButterflyVirtualKeysViewModel keychains, string recipient, int startDay, int endDay)
        {
            await phone.Tap(keychains.CreateNewKeychainCommand);
            var form = await phone.OnScreen<ButterflyKeychainCreateViewModel>();
            await phone.Tap(form.OpenRecipientPopupCommand);
            await phone.PageOnScreen<ButterflyRecipientPopup>();
            // The recipient popup has a single editor, so `Single` would throw if the layout
            // changed.
            phone.OnScreenElements().OfType<Editor>().Single().Text = recipient;
            await phone.Tap(form.AddRecipientCommand);
            await phone.PageOnScreen<ButterflyKeychainCreatePage>();

            // On the form, the first picker of each kind is the start and the second is the end.
            var dates = phone.OnScreenElements().OfType<DatePicker>().ToList();
            var times = phone.OnScreenElements().OfType<TimePicker>().ToList();
            times[0].Time = TimeSpan.FromHours(10);
            times[1].Time = TimeSpan.FromHours(18);
            // The phone's date picker gives a date of no kind.
            dates[0].Date = new DateTime(DateTime.Today.AddDays(startDay).Ticks);
            dates[1].Date = new DateTime(DateTime.Today.AddDays(endDay).Ticks);
            return form;
        }
    }
}
