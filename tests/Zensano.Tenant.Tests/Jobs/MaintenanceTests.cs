/*
 * Covers the maintenance-request features end to end: the grouped list and its search, the
 * emergency prompt and categories, the submission limit, filing a request with a unit and photo,
 * request details, linking to chat, and opening a request from a push notification. Each test
 * starts its own `Phone`, signs up the seeded resident, and drives the app through commands and
 * on-screen controls. The navigation helpers build on one another: maintenance tab, then list,
 * then emergency prompt, then categories, then new-request form. Backend state is changed or read
 * through `InBackend`, for example to add recent tickets that reach the limit of three requests
 * per two hours.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Tests.Harness;
using ZensanoApi;
using static Zensano.Tenant.Tests.Jobs.ResidentSteps;

namespace Zensano.Tenant.Tests.Jobs
{
    public class MaintenanceTests
    {
        private static async Task<MaintenancePageViewModel> OpenMaintenanceAsync(Phone phone, RootViewModel root)
        {
            // The tab bar command takes the tab type as its parameter.
            await phone.Tap(root.TabBarViewModel.TabItemClickCommand, TabItemType.Maintenance);
            var list = root.MaintenanceViewModel;
            // All three conditions are needed. The tab must be current, the groups built, and
            // loading finished, or the tests would read a half-loaded list.
            await phone.Until(() => root.CurrentViewModel == list && list.BindableTicketGroups != null && !list.IsLoading, "the maintenance requests");
            return list;
        }

        /// <summary>"+ New", past the emergency prompt, to the categories.</summary>
        private static async Task<MaintenanceCategoryListViewModel> OpenCategoriesAsync(Phone phone, MaintenancePageViewModel list)
        {
            await phone.Tap(list.NewMaintenanceRequestCommand);
            // Denying the emergency prompt is what moves the flow on to the categories.
            await phone.Tap((await phone.OnScreen<CTConfirmationPopupViewModel>()).DenyingButtonCommand);
            var categories = await phone.OnScreen<MaintenanceCategoryListViewModel>();
            // Categories load after the page appears, so the helper waits until the first column
            // has any.
            await phone.Until(() => categories.CategoriesFirstGroup.Count > 0, "the categories");
            return categories;
        }

        private static async Task<MaintenanceNewRequestViewModel> OpenNewRequestAsync(Phone phone, MaintenancePageViewModel list)
        {
            var categories = await OpenCategoriesAsync(phone, list);
            // Picks the first category in the first column, which the filing test later expects to
            // be stored as plumbing.
            await phone.Tap(categories.SelectCategoryCommand, categories.CategoriesFirstGroup[0]);
            var form = await phone.OnScreen<MaintenanceNewRequestViewModel>();
            await phone.Until(() => !form.IsLoading && form.SelectedCategory != null, "the new request form");
            return form;
        }

        private static void Type(Phone phone, string subject, string details)
        {
            // The form has two editors, subject first and details second.
            var editors = phone.OnScreenElements().OfType<Editor>().ToList();
            editors[0].Text = subject;
            editors[1].Text = details;
        }

        /// <summary>
        /// The tickets go straight into the backend store, so the app only sees them on its next
        /// load. `++NextTicket` gives each one a new number. `Created = Store.Now` makes each count
        /// as recent toward the three-per-two-hours limit. The count is returned only because
        /// `InBackend` expects a value.
        /// </summary>
        private static void AddRecentRequests(Phone phone, int count) => phone.InBackend(store =>
        {
            for (var i = 0; i < count; i++)
                Harborview(store).Tickets.Add(new Ticket { Id = Guid.NewGuid(), Number = ++store.NextTicket, Subject = $"Recent {i}", Status = "Open", UnitId = Harborview(store).UnitIds[0], Created = Store.Now, Updated = Store.Now });
            return count;
        });

        private static string[] Subjects(BindableTicketGroup group) => group.Select(ticket => ticket.Subject).ToArray();

        [Fact]
        public async Task RequestsAreGroupedScheduledOpenClosedAndTheSearchFiltersThemBySubject()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            var list = await OpenMaintenanceAsync(phone, root);

            var groups = list.BindableTicketGroups;
            // The seed has exactly one ticket in each of the scheduled, open and closed groups.
            Assert.Equal(new[] { "Outlet not working" }, Subjects(groups.ScheduledTickets));
            Assert.Equal(new[] { "Leaking kitchen faucet" }, Subjects(groups.OpenTickets));
            Assert.Equal(new[] { "Broken window screen" }, Subjects(groups.ClosedTickets));
            Assert.Contains(" @ 2:00 PM", groups.ScheduledTickets[0].AppointmentDate);

            await phone.Tap(root.NavBarViewModel.ShowSearchCommand);
            Assert.True(list.ShowSearch);
            // The visible entry is found by its localized placeholder. "LEAK" is typed in
            // capitals, so a match on "Leaking" shows the filter ignores case.
            phone.OnScreenElements().OfType<Entry>().Single(entry => entry.IsVisible && entry.Placeholder == Localized("SearchTask")).Text = "LEAK";

            Assert.Equal(new[] { "Leaking kitchen faucet" }, list.BindableTicketGroups.BindableTickets.SelectMany(group => group).Select(ticket => ticket.Subject));
            // Once the filter leaves the closed group empty, its header is hidden.
            Assert.False(list.BindableTicketGroups.ClosedTickets.NameIsVisible);
        }

        [Fact]
        public async Task EveryRequestIsListedWhenThereAreMoreThanTheBackendsDefaultPage()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            AddRecentRequests(phone, 15);
            var list = await OpenMaintenanceAsync(phone, root);

            // 18 is the 3 seeded tickets plus the 15 added, which is more than the backend's
            // default page. The closed group must still hold only the seeded one.
            Assert.Equal(18, list.BindableTicketGroups.BindableTickets.Sum(group => group.Count));
            Assert.Equal(new[] { "Broken window screen" }, Subjects(list.BindableTicketGroups.ClosedTickets));
        }

        [Fact]
        public async Task TheEmergencyPromptGivesTheOfficePhoneThenTheCategoriesShowInTwoColumns()
        {
            await using var phone = await Phone.StartAsync();
            var list = await OpenMaintenanceAsync(phone, await phone.SignUpAsMariaAsync());

            await phone.Tap(list.NewMaintenanceRequestCommand);
            var emergency = await phone.OnScreen<CTConfirmationPopupViewModel>();
            Assert.Equal("Emergency", emergency.Title);
            Assert.Equal("(617) 555-0100", emergency.AfterMessageBoldText);

            await phone.Tap(emergency.DenyingButtonCommand);
            var categories = await phone.OnScreen<MaintenanceCategoryListViewModel>();
            // The second column is filled after the first, so waiting for its six categories means
            // the whole list has loaded.
            await phone.Until(() => categories.CategoriesSecondGroup.Count == 6, "the categories");
            Assert.Equal("Plumbing", categories.CategoriesFirstGroup[0].Name);
            Assert.Equal("Electrical", categories.CategoriesSecondGroup[0].Name);
            // "0/3" means no request has been filed in the two-hour window yet.
            Assert.Equal("0/3", categories.LimitPerHours);
        }

        [Fact]
        public async Task ThreeRequestsWithinTwoHoursStopAFourth()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            AddRecentRequests(phone, 3);
            var categories = await OpenCategoriesAsync(phone, await OpenMaintenanceAsync(phone, root));
            // The three added tickets are recent, so the counter is already full.
            Assert.Equal("3/3", categories.LimitPerHours);

            await phone.Tap(categories.SelectCategoryCommand, categories.CategoriesFirstGroup[0]);
            await phone.PageOnScreen<SubmissionsLimitPopup>();
            // Closing the limit popup must return to the categories, not open the form.
            await phone.Tap(categories.CloseSubmisionsLimitPopup);

            await phone.OnScreen<MaintenanceCategoryListViewModel>();
        }

        [Fact]
        public async Task ANewRequestIsFiledForThePickedUnitWithAPhotoAndShownAmongTheOpenOnes()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            // Adds the property's second unit to the resident's units and returns its id. With two
            // units, the form offers a unit picker.
            var unit7A = phone.InBackend(store => { Harborview(store).UnitIds.Add(Harborview(store).Property.Units[1].Id); return Harborview(store).Property.Units[1].Id; });
            var form = await OpenNewRequestAsync(phone, await OpenMaintenanceAsync(phone, root));

            Assert.True(form.MultipleUnits);
            await phone.Tap(form.OpenUnitsPickerCommand);
            // The picker takes the unit id as the item to select.
            await phone.Tap((await phone.OnScreen<ItemChoosingViewModel>()).SelectItemCommand, unit7A);
            await phone.OnScreen<MaintenanceNewRequestViewModel>();
            Type(phone, "Dishwasher leaks", "Water under the dishwasher after each run.");
            await phone.Tap(form.TimeOfDayCommand, "pm");
            await phone.Tap(form.TogglePermissionToEnterCommand, true);

            var photo = Path.Combine(phone.DataDir, "leak.png");
            // The photo's bytes come from `Store.Png`, so they can be compared with the uploaded
            // file at the end.
            File.WriteAllBytes(photo, Store.Png("leak"));
            Environment.SetEnvironmentVariable("STANDIN_PHOTO", photo);
            try
            {
                await phone.Tap(form.AddPhotoCommand);
                await phone.Tap((await phone.OnScreen<CTImageSourceChoosingPopupViewModel>()).PickPhotoCommand);
                await phone.Until(() => form.ImageSources.Count == 1, "the photo attached");
            }
            finally
            {
                // Cleared in finally so the variable doesn't outlast this test, even if attaching
                // the photo times out.
                Environment.SetEnvironmentVariable("STANDIN_PHOTO", null);
            }

            await phone.Tap(form.SendMaintenanceRequestCommand);
            Assert.Equal("Your request is successfully submitted! We're working on it!", await phone.Toast());
            await phone.Until(() => root.MaintenanceViewModel.BindableTicketGroups.OpenTickets.Count == 2, "the new request in the list");
            // The new request is listed ahead of the seeded open one.
            Assert.Equal(new[] { "Dishwasher leaks", "Leaking kitchen faucet" }, Subjects(root.MaintenanceViewModel.BindableTicketGroups.OpenTickets));

            var filed = phone.InBackend(store => Harborview(store).Tickets.Last());
            Assert.Equal(("Dishwasher leaks", "Water under the dishwasher after each run.", "plumbing", unit7A, true), (filed.Subject, filed.Complaint, filed.Category, filed.UnitId, filed.HasPermissionToEnter));
            // The request must be tied to the seeded appointment with this id.
            Assert.Equal(Guid.Parse("55555555-0000-0000-0003-000000000002"), filed.AppointmentId);
            // Exactly one file was uploaded, and its bytes must match the picked photo.
            Assert.Equal(Store.Png("leak"), phone.Backend.Store.Files[filed.Files.Single()].Bytes);
        }

        [Fact]
        public async Task ASubjectOver50CharactersIsCutToFiftyWithAToast()
        {
            await using var phone = await Phone.StartAsync();
            var form = await OpenNewRequestAsync(phone, await OpenMaintenanceAsync(phone, await phone.SignUpAsMariaAsync()));

            // The subject typed here is 64 characters. The form keeps the first 50, which ends at
            // "kitchen fl", and shows the toast.
            Type(phone, "The dishwasher leaks water all over the kitchen floor every time", "");

            Assert.StartsWith("The subject is too long (max 50 characters are allowed).", await phone.Toast());
            Assert.Equal("The dishwasher leaks water all over the kitchen fl", form.Subject);
        }

        [Fact]
        public async Task ARequestTheBackendRefusesIsToldInAToastAndTheFormStays()
        {
            await using var phone = await Phone.StartAsync();
            var form = await OpenNewRequestAsync(phone, await OpenMaintenanceAsync(phone, await phone.SignUpAsMariaAsync()));
            Type(phone, "Dishwasher leaks", "Water under the dishwasher.");
            // The recent tickets are added after the form has opened, so the category step passes
            // and only the backend's check on send refuses the request.
            AddRecentRequests(phone, 3);

            await phone.Tap(form.SendMaintenanceRequestCommand);

            Assert.StartsWith("You can submit only 3 maintenance requests within 2 hours", await phone.Toast());
            Assert.DoesNotContain(phone.InBackend(store => Harborview(store).Tickets.ToList()), ticket => ticket.Subject == "Dishwasher leaks");
            // After the refusal the sending flag must clear, so the user can retry from the same
            // form.
            await phone.Until(() => !form.IsSendingRequest, "the form ready again");
        }

        [Fact]
        public async Task AClosedRequestShowsItsLogIsMarkedSeenAndSaysSoWhenLeft()
        {
            await using var phone = await Phone.StartAsync();
            var list = await OpenMaintenanceAsync(phone, await phone.SignUpAsMariaAsync());

            await phone.Tap(list.BindableTicketGroups.ClosedTickets[0].TappedCommand);
            var details = await phone.OnScreen<RequestDetailsViewModel>();
            await phone.Until(() => details.HasLoadedDetails, "the request details");

            Assert.Equal(("Broken window screen", "1000", "Windows / Screens", "4B", false), (details.Subject, details.TicketNumber, details.CategoryName, details.UnitName, details.IsOpen));
            // Keeps the text before the first " 1" in each log message, so the date text that
            // follows doesn't enter the comparison.
            Assert.Equal(new[] { "Request received, awaiting next step", "Request completed on" }, details.TicketLogs.Select(log => log.Message.Split(" 1")[0]));
            Assert.True(details.TicketLogs.Last().IsLast);
            // Opening the details marks the ticket as seen in the backend.
            Assert.True(phone.InBackend(store => Harborview(store).Tickets[0].Seen));

            await phone.Tap(details.PopPageCommand);
            // Leaving a closed request's details shows the seen-by-tenant page, not the list.
            await phone.PageOnScreen<SeenByTenantPage>();
            Assert.Contains(phone.OnScreenElements().OfType<Label>(), label => label.Text == "Your maintenance request has been closed.");
        }

        [Fact]
        public async Task InSpanishARequestShowsItsCategoryTranslatedAndItsImage()
        {
            await using var phone = await Phone.StartAsync();
            var list = await OpenMaintenanceAsync(phone, await phone.SignUpAsMariaAsync());
            // The culture is switched only after the list has loaded, so only the details are
            // loaded in Spanish.
            ResourceLoader.Instance.SetCultureInfo(new CultureInfo("es"));

            await phone.Tap(list.BindableTicketGroups.OpenTickets[0].TappedCommand);
            var details = await phone.OnScreen<RequestDetailsViewModel>();
            await phone.Until(() => details.HasLoadedDetails, "the request details");

            // The category name is translated, while the image is the same resource as in English.
            Assert.Equal(("Plomería", Images.PlumbingRequest), (details.CategoryName, details.ImageName));
        }

        [Fact]
        public async Task ARequestLinkedToChatIsSentWithTheMessage()
        {
            await using var phone = await Phone.StartAsync();
            var list = await OpenMaintenanceAsync(phone, await phone.SignUpAsMariaAsync());
            await phone.Tap(list.BindableTicketGroups.OpenTickets[0].TappedCommand);
            var details = await phone.OnScreen<RequestDetailsViewModel>();
            await phone.Until(() => details.HasLoadedDetails, "the request details");

            await phone.Tap(details.LinkToChatCommand);
            var chat = await phone.OnScreen<ChatPageViewModel>();
            // Linking from the details opens the chat with this request already selected.
            Assert.True(chat.TaskIsSelected);
            Assert.Equal("Leaking kitchen faucet", chat.SelectedTask.Subject);
            phone.OnScreenElements().OfType<Editor>().Single().Text = "Any news?";
            await phone.Tap(chat.SendMessageCommand);

            // The message must reach the backend tied to the request's ticket id, so the test
            // polls the store.
            await phone.Until(() => phone.InBackend(store => Harborview(store).Chat.Any(m => m.Message == "Any news?" && m.TicketId == details.TicketId)), "the message sent with the request");
        }

        [Fact]
        public async Task ATicketPushNotificationOpensTheRequest()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            // Index 1 is the open faucet ticket, as the subject check below confirms.
            var ticket = phone.InBackend(store => Harborview(store).Tickets[1]);

            // Simulates opening a notification whose action and ticket id point the app to that
            // request.
            CrossFirebasePushNotification.Current.SendNotificationOpened(new Dictionary<string, object> { ["action"] = "TicketNotification", ["ticketId"] = ticket.Id.ToString() });

            var details = await phone.OnScreen<RequestDetailsViewModel>();
            await phone.Until(() => details.HasLoadedDetails, "the request details");
            Assert.Equal("Leaking kitchen faucet", details.Subject);
            // Opening from the notification must also switch the tab bar to maintenance.
            Assert.Equal(TabItemType.Maintenance, root.TabBarViewModel.Selected);
        }
    }
}
