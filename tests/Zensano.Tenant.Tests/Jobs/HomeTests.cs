/*
 * Tests of the signed-in home shell on a simulated phone. They cover the home tab's weather,
 * carousel and balances, the nav bar, tab switching, changing property and the home quick links.
 * Each test signs up through the harness and then works on the `RootViewModel` it returns. Tab
 * changes are observed through `TabView`, which reads the content of the shell's frame named root.
 * Pages pushed over the shell are observed with `OnScreen` and closed with the hardware back
 * button.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    /// <summary>The home shell (tabs, nav bar, property change) and the home tab (weather, carousel, quick links).</summary>
    public class HomeTests
    {
        /// <summary>The view in the shell's frame: the content of the tab on screen.</summary>
        static View TabView(Phone phone) => phone.OnScreenElements().OfType<RootPage>().Single().FindByName<Frame>("root").Content;

        [Fact]
        public async Task HomeShowsTheWeatherTheCarouselAndTheBalancesOfTheProperty()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            var home = root.HomePageViewModel;

            // Waiting for the balances as well as the loading flag makes sure the balance request
            // has landed before the strings below are compared.
            await phone.Until(() => !home.IsLoading && home.Balances != null, "the home loaded");
            Assert.Equal("Boston", home.CityName);
            Assert.EndsWith("°", home.Temperature);
            Assert.IsType<UriImageSource>(home.WeatherImage);
            Assert.Equal(new[] { "harborview-1", "harborview-2", "harborview-3" },
                home.CarouselImagesList.Cast<UriImageSource>().Select(i => i.Uri.Segments.Last().Replace(".png", "")));
            // Current due and past due are formatted as currency and joined with a slash, matching
            // the label order on the next line.
            Assert.Equal("$2,150.00 / $75.00", home.Balances);
            Assert.Equal("Current Due / Past Due", home.BalancesLabel);
        }

        [Fact]
        public async Task TheNavBarShowsTheResidentThePropertyAndTheCountsOfTheOtherProperty()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            var nav = root.NavBarViewModel;

            await phone.Until(() => nav.SelectedProperty != null && nav.HasUnreadNotifications, "the nav bar filled");
            Assert.Equal("MR", nav.UserInitials);
            Assert.Equal("Harborview Commons", nav.SelectedProperty.Name);
            Assert.Equal("HC", nav.PropertyAbbreviation);
            Assert.Equal(1, nav.BadgeCount);
            // The rent-charges count on the tab bar is awaited separately, after the nav-bar
            // assertions, and is expected to be 1.
            await phone.Until(() => root.TabBarViewModel.PushNotificationCount?.RentChargesCount == 1, "the rent badge");
        }

        [Fact]
        public async Task TheTabsSwitchTheViewAndMarkTheirNotificationsSeen()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            var tabs = root.TabBarViewModel;
            Assert.IsType<HomeView>(TabView(phone));
            await phone.Until(() => tabs.PushNotificationCount?.RentChargesCount == 1, "the rent badge");

            await phone.Tap(tabs.TabItemClickCommand, TabItemType.Rent);
            await phone.Until(() => TabView(phone) is RentView && root.NavBarViewModel.Title == "Rent", "the rent tab");
            // Opening the Rent tab must reset the stored RentChargesCount for the first tenancy to
            // zero in the backend, which is how the tab marks its notifications seen.
            await phone.Until(() => phone.Backend.Store.Seed.Residents[0].Tenancies[0].Counts["RentChargesCount"] == 0, "the rent charges seen");

            await phone.Tap(tabs.TabItemClickCommand, TabItemType.Maintenance);
            await phone.Until(() => TabView(phone) is MaintenanceView, "the maintenance tab");
            await phone.Tap(tabs.TabItemClickCommand, TabItemType.MyCasa);
            await phone.Until(() => TabView(phone) is MyCasaView, "the My Casa tab");
            await phone.Tap(tabs.TabItemClickCommand, TabItemType.Home);
            // Returning home is checked both by the frame content and by the selected tab value.
            await phone.Until(() => TabView(phone) is HomeView && tabs.Selected == TabItemType.Home, "the home tab");

            await phone.Tap(tabs.TabItemClickCommand, TabItemType.Chat);
            // Chat is checked by the view model on screen rather than by the frame, unlike the
            // other tabs.
            await phone.OnScreen<ChatPageViewModel>();
        }

        [Fact]
        public async Task ChangingThePropertyShowsTheOtherPropertyEverywhere()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            await phone.Until(() => root.NavBarViewModel.SelectedProperty != null, "the nav bar filled");

            await phone.Tap(root.NavBarViewModel.ChangePropertyCommand);
            var choice = await phone.OnScreen<CTPropertyPopupViewModel>();
            // The popup must list both of the resident's properties before one can be chosen.
            await phone.Until(() => choice.UserProperties?.Count == 2, "the two properties");
            await phone.Tap(choice.ChooseNewPropertyCommand, choice.UserProperties.Single(p => p.Name == "Riverside Lofts"));

            var home = root.HomePageViewModel;
            // The zero balances confirm that home data was refetched for the new property, not
            // only the nav-bar name.
            await phone.Until(() => root.NavBarViewModel.SelectedProperty?.Name == "Riverside Lofts" && home.Balances == "$0.00 / $0.00", "Riverside Lofts on home");
            // The new property uses different rent labels, so the check looks for the label text
            // on screen rather than on a view model.
            await phone.Until(() => phone.OnScreenElements().OfType<Label>().Any(label => label.Text == "Due this month / Overdue"), "the rent labels of Riverside Lofts");
            Assert.Equal(2, home.CarouselImagesList.Count);
            // After the switch, the badge and chat counts are expected to be 6 and 1.
            await phone.Until(() => root.NavBarViewModel.BadgeCount == 6 && root.TabBarViewModel.PushNotificationCount?.TotalChatMessageCount == 1, "the counts of the two properties");
        }

        [Fact]
        public async Task TheQuickLinksReachTheirPages()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            var home = root.HomePageViewModel;
            await phone.Until(() => !home.IsLoading && home.IsEventsEnabled, "the home loaded");

            await phone.Tap(home.GoToRentCommand);
            await phone.Until(() => TabView(phone) is RentView, "the rent tab");
            await phone.Tap(root.TabBarViewModel.TabItemClickCommand, TabItemType.Home);
            await phone.Until(() => TabView(phone) is HomeView, "the home tab");
            // The home tab shows an empty title, while the Rent tab sets Rent.
            await phone.Until(() => root.NavBarViewModel.Title == string.Empty, "no title on the home tab");

            await phone.Tap(home.GoToEventsCommand);
            await phone.OnScreen<EventsViewModel>();
            // Each quick link pushes a page over the shell. Back must bring the root back before
            // the next home command is tapped.
            Application.Current.MainPage.SendBackButtonPressed();
            await phone.OnScreen<RootViewModel>();

            await phone.Tap(home.GoToButterflyMXCommand);
            await phone.OnScreen<ButterflyMXViewModel>();
            Application.Current.MainPage.SendBackButtonPressed();
            await phone.OnScreen<RootViewModel>();

            await phone.Tap(home.ParkingCommand);
            await phone.OnScreen<InstantParkViewModel>();
            Application.Current.MainPage.SendBackButtonPressed();
            await phone.OnScreen<RootViewModel>();

            // Chat is tapped last, so no back step follows it.
            await phone.Tap(home.GoToChatCommand);
            await phone.OnScreen<ChatPageViewModel>();
        }
    }
}
