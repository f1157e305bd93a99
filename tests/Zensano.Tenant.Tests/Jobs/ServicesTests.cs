/*
 * Checks the Store & Services screen reached from My Casa: the disclaimer popup, the category
 * filter, the contact actions for a vendor and the ad carousel. Each test starts a phone and signs
 * a resident in. OpenServicesAsync uses the second seeded resident, who goes past the disclaimer
 * straight to the vendor list and waits for it to load. Device actions such as dialing or opening
 * a link are checked with phone.Opens, which matches the line the harness records for that action.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    public class ServicesTests
    {
        [Fact]
        public async Task TheDisclaimerAcceptedWithDoNotShowAgainIsNotShownAgain()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignUpAsMariaAsync();
            await phone.Tap(root.TabBarViewModel.TabItemClickCommand, TabItemType.MyCasa);
            await phone.Tap(root.MyCasaViewModel.MyServicesDisclaimerCommand);
            var disclaimer = await phone.OnScreen<MyServicesDisclaimerPopupViewModel>();
            // Every checkbox on the popup is ticked, including the one that stops the disclaimer
            // from being shown again.
            foreach (var box in phone.OnScreenElements().OfType<CheckBox>())
                box.IsChecked = true;
            await phone.Tap(disclaimer.MyServicesCommand);

            var services = await phone.OnScreen<MyServicesViewModel>();
            // Accepting with that box ticked turns the flag off in the backend for this resident.
            Assert.False(phone.Backend.Maria().ShowServicesDisclaimer);
            await phone.Tap(services.PopPageCommand);
            await phone.OnScreen<RootViewModel>();
            // The second tap on the same command goes straight to the services page, so the
            // disclaimer was skipped.
            await phone.Tap(root.MyCasaViewModel.MyServicesDisclaimerCommand);
            await phone.OnScreen<MyServicesViewModel>();
        }

        [Fact]
        public async Task ACategoryChosenInThePickerFiltersTheVendors()
        {
            await using var phone = await Phone.StartAsync();
            var services = await OpenServicesAsync(phone);
            // The picker starts on the ALL category, which lists all three seeded vendors.
            Assert.Equal(("ALL", 3), (services.SelectedServiceCategory.Name, services.FilteredServices.Count));

            await phone.Tap(services.OpenServicesPickerCommand);
            var picker = await phone.OnScreen<ItemChoosingViewModel>();
            // The item is selected by its ItemId, which is the parameter the picker's command
            // takes.
            await phone.Tap(picker.SelectItemCommand, picker.ItemsList.Single(c => c.Name == "Pet services").ItemId);

            await phone.OnScreen<MyServicesViewModel>();
            // Only one vendor is left after filtering to pet services, and Assert.Single also
            // fails if the filter kept more.
            Assert.Equal(("Pet services", "Paws & Co"), (services.SelectedServiceCategory.Name, Assert.Single(services.FilteredServices).Name));
        }

        [Fact]
        public async Task AVendorIsCalledTextedVisitedAndEmailed()
        {
            await using var phone = await Phone.StartAsync();
            var services = await OpenServicesAsync(phone);
            var bistro = services.FilteredServices.Single(s => s.Name == "Harbor Bistro");

            // The dialer gets the number as it is formatted for display, while the SMS composer
            // gets it with the country code. Both come from the same vendor phone value.
            await phone.Opens("[device] phone dialer opened for (617) 555-0111", () => phone.Tap(services.OpenPhoneDialerCommand, bistro.Phone));
            await phone.Opens("[device] SMS composer opened to +16175550111", () => phone.Tap(services.OpenPhoneMessagesAppCommand, bistro.Phone));
            await phone.Opens("[device] launcher opened http://harborbistro.example", () => phone.Tap(services.OpenWebsiteCommand, bistro.Link));
            await phone.Opens("[device] e-mail composer opened to hello@harborbistro.example", () => phone.Tap(services.OpenEmailCommand, bistro.Email));
        }

        [Fact]
        public async Task TheAdsCarouselTurnsAndOpensTheAdShown()
        {
            await using var phone = await Phone.StartAsync();
            var services = await OpenServicesAsync(phone);
            Assert.Equal(new[] { "http://harborbistro.example/brunch", "http://seasidefit.example/offer" }, services.RoverIoCarouselItems.Select(i => i.WebsiteUrl));

            // The carousel turns on its own, so the test waits for position 1 instead of moving
            // it.
            await phone.Until(() => services.RoverIoCarouselPosition == 1, "the carousel to turn");
            // The image is found by its BindingContext being the second ad; First is used because
            // several images can be on screen.
            var ad = phone.OnScreenElements().OfType<Image>().First(i => i.BindingContext == services.RoverIoCarouselItems[1]);
            await phone.Opens("[device] launcher opened http://seasidefit.example/offer", () =>
            {
                // The image's tap recognizer is fired directly. Opens takes a function that
                // returns a task, so a completed task is returned.
                ad.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(ad);
                return Task.CompletedTask;
            });
        }

        /// <summary>Daniel (who has turned the disclaimer off) opens Store &amp; Services from My Casa.</summary>
        private static async Task<MyServicesViewModel> OpenServicesAsync(Phone phone)
        {
            var root = await phone.SignInAsDanielAsync();
            await phone.Tap(root.TabBarViewModel.TabItemClickCommand, TabItemType.MyCasa);
            await phone.Tap(root.MyCasaViewModel.MyServicesDisclaimerCommand);
            var services = await phone.OnScreen<MyServicesViewModel>();
            // Vendors load asynchronously; the filter tests need a non-empty list and loading
            // finished.
            await phone.Until(() => services.FilteredServices.Count > 0 && !services.IsLoading, "the vendors");
            return services;
        }
    }
}
