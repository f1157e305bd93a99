/*
 * Tests that drive the events screens end to end on a simulated phone: the tabbed list, one
 * event's detail page, the attendance form with guests, and the confirmation. Each test starts its
 * own `Phone` and reaches the list through `OpenEventsAsync`. `OpenEventsAsync` signs up and taps
 * the home quick link. It then waits until the first page has loaded and nothing is busy. The
 * tests then assert on the view models and read the result back from the backend store.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Tests.Harness;
using ZensanoApi;

namespace Zensano.Tenant.Tests.Jobs
{
    public class EventsTests
    {
        [Fact]
        public async Task TheTabsListUpcomingAttendingAndPastEventsAPageAtATime()
        {
            await using var phone = await Phone.StartAsync();
            var harborview = phone.Backend.Store.Seed.Properties[0];
            // Twenty extra events are added at 21 to 40 days out, each two hours long. Book club 1
            // therefore starts at today plus 21 days, after the seeded upcoming events.
            harborview.Events.AddRange(Enumerable.Range(1, 20).Select(i => new Event { Id = Guid.NewGuid(), Name = $"Book club {i}",
                Start = DateTime.UtcNow.Date.AddDays(20 + i), End = DateTime.UtcNow.Date.AddDays(20 + i).AddHours(2) }));
            // Records the signed-up resident as attending the seeded event at index 1, which the
            // Attending tab is then expected to show as Yoga in the Courtyard.
            harborview.Events[1].Attendance.Add(new Attendance { Resident = phone.Backend.Maria().Id });
            var events = await OpenEventsAsync(phone);

            // Only the first page is loaded at this point: 15 of the 23 upcoming events.
            Assert.Equal(15, events.EventsList.Count);
            // Scrolling the list view to its last item is what triggers the next page. The
            // remaining 8 events then bring the count to 23, which is 3 seeded plus 20 added.
            phone.OnScreenElements().OfType<ListView>().Single().ScrollTo(events.EventsList.Last(), ScrollToPosition.End, false);
            await phone.Until(() => events.EventsList.Count == 23, "the next page");
            // Sorting is by start: the three seeded events come before Book club 1, which is 21
            // days out.
            Assert.Equal(new[] { "Rooftop BBQ", "Yoga in the Courtyard", "Wine Tasting", "Book club 1" }, events.EventsList.Take(4).Select(e => e.EventTitle));

            await phone.Tap(events.TabSelectorCommand, "Attending");
            // Waiting on the busy flag as well as the count makes sure the Attending fetch has
            // finished, not just a stale list of length one.
            await phone.Until(() => events.EventsList.Count == 1 && !events.IsBusy, "the event attended");
            Assert.Equal(("Yoga in the Courtyard", true), (events.EventsList[0].EventTitle, events.IsAttendingEventsSelected));
            await phone.Tap(events.TabSelectorCommand, "Past");
            await phone.Until(() => events.EventsList.Count == 1 && events.EventsList[0].EventTitle == "Holiday Party", "the past event");
            Assert.True(events.IsPastEventsSelected);
        }

        [Fact]
        public async Task AResidentAttendsWithAGuestAndSeesTheConfirmation()
        {
            await using var phone = await Phone.StartAsync();
            var events = await OpenEventsAsync(phone);
            var detail = await OpenEventAsync(phone, events, "Rooftop BBQ");
            // Before attending, the event shows 12 of 40 places taken and the button offers
            // Attend.
            Assert.Equal(("Harborview Commons @ Roof deck", "12 / 40", "Attend"), (detail.EventLocation, detail.Occupancy, detail.ButtonAttendees));
            await phone.Tap(detail.ButtonAttendeesCommand);
            var attend = await phone.OnScreen<AttendViewModel>();
            await phone.Until(() => !attend.IsBusy && attend.EventDetailData?.Name != null, "the attendance form");

            phone.Flip();
            // The first address is incomplete, so the helper checks that Add is disabled for it
            // before typing the full address.
            await AddGuestAsync(phone, attend, "Ana", "Lopez", "ana@example", "ana@example.com");
            // A single empty address leaves nothing for the helper's loop, so only the empty
            // string is typed.
            await AddGuestAsync(phone, attend, "Luis", "Rivera", "");
            await phone.Tap(attend.RemoveFromListCommand, attend.EventGuests.Single(g => g.FirstName == "Luis"));
            // With one guest left after Luis is removed, occupancy rises by two for the resident
            // plus Ana: 12 + 2 = 14. The guest count reads 1 / 2.
            Assert.Equal(("14 / 40", "1 / 2"), (attend.Occupancy, attend.GuestsOccupancy));
            await phone.Tap(attend.ButtonSubmitCommand);

            var done = await phone.OnScreen<SuccessfulEventAttendanceViewModel>();
            Assert.Equal("Ana Lopez and you are attending:", done.AttendeesListText);
            // Events[0] is the Rooftop BBQ just attended. Single fails if the submit stored more
            // or fewer than one attendance record.
            var mine = Assert.Single(phone.Backend.Store.Seed.Properties[0].Events[0].Attendance);
            Assert.True(mine.Participating);
            // Only Ana is stored, which confirms that removing Luis from the form kept him out of
            // the submitted guests.
            Assert.Equal("Ana Lopez ana@example.com", mine.Guests.Select(g => $"{g.FirstName} {g.LastName} {g.Email}").Single());
        }

        [Fact]
        public async Task APastEventCannotBeAttended()
        {
            await using var phone = await Phone.StartAsync();
            var events = await OpenEventsAsync(phone);
            await phone.Tap(events.TabSelectorCommand, "Past");
            await phone.Until(() => events.EventsList.Count == 1 && events.EventsList[0].EventTitle == "Holiday Party", "the past event");

            var detail = await OpenEventAsync(phone, events, "Holiday Party");

            // The detail page replaces the Attend label with Past events and disables the button.
            Assert.Equal(("Past events", false), (detail.ButtonAttendees, detail.IsButtonEnabled));
            // The on-screen control is checked too, so the disabled state must actually reach the
            // rendered button, not only the view model.
            Assert.False(phone.OnScreenElements().OfType<CTButton>().Single().IsEnabled);
        }

        private static async Task<EventsViewModel> OpenEventsAsync(Phone phone)
        {
            var root = await phone.SignUpAsMariaAsync();
            await phone.Tap(root.HomePageViewModel.GoToEventsCommand);
            var events = await phone.OnScreen<EventsViewModel>();
            // The null-conditional makes the comparison false while the list is still null, so the
            // wait does not throw before the first load.
            await phone.Until(() => events.EventsList?.Count > 0 && !events.IsBusy, "the upcoming events");
            return events;
        }

        private static async Task<EventDetailViewModel> OpenEventAsync(Phone phone, EventsViewModel events, string name)
        {
            // The event is picked by title and tapped by its id; Single fails if no event or
            // several events carry that title.
            await phone.Tap(events.SelectedEventCommand, events.EventsList.Single(e => e.EventTitle == name).EventId);
            var detail = await phone.OnScreen<EventDetailViewModel>();
            await phone.Until(() => detail.EventDetailData != null && !detail.IsBusy, "the event");
            return detail;
        }

        /// <summary>Adds a guest; when a first e-mail is given it is checked (Add greyed out) before the second is typed.</summary>
        private static async Task AddGuestAsync(Phone phone, AttendViewModel attend, string firstName, string lastName, params string[] emails)
        {
            // The inputs are taken in screen order: first name, last name, e-mail. At least one
            // address must be passed, or Last throws. Every address but the last is typed and
            // checked against the Add button.
            await phone.Tap(attend.ButtonAddGuestCommand);
            var guest = await phone.OnScreen<AddGuestViewModel>();
            var inputs = phone.OnScreenElements().OfType<CTFloatingLabelInput>().ToList();
            inputs[0].Text = firstName;
            inputs[1].Text = lastName;
            foreach (var email in emails.SkipLast(1))
            {
                inputs[2].Text = email;
                Assert.False(phone.OnScreenElements().OfType<CTButton>().Single(b => b.Command == guest.AddGuestCommand).IsEnabled);
            }
            inputs[2].Text = emails.Last();
            await phone.Tap(guest.AddGuestCommand);
            // Waiting for the attendance form to return lets the caller tap its next command on a
            // screen that is actually shown.
            await phone.OnScreen<AttendViewModel>();
        }
    }
}
