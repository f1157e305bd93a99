/*
 * Checks the three things that end a signed-in session: an expired token, a store version newer
 * than the app, and backend maintenance. Each test signs the second seeded resident in, changes
 * the backend's seed or flags, and then triggers a request or a relaunch to see the matching page
 * or popup.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    /// <summary>What ends a signed-in session: its expiry, a forced update, the backend's maintenance.</summary>
    public class SignInSessionTests
    {
        [Fact]
        public async Task AnExpiredSessionAsksForThePinAgain()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignInAsDanielAsync();

            // 0.05 minutes is three seconds, so the token has expired when the rent tab makes its
            // request.
            phone.Backend.Store.Seed.TokenMinutes = 0.05;
            await phone.Tap(root.TabBarViewModel.TabItemClickCommand, TabItemType.Rent);

            var expired = await phone.PageOnScreen<LoginRequiredPopUp>();
            // The lifetime is put back to 30 minutes before the PIN is entered, so the new session
            // does not expire straight away.
            phone.Backend.Store.Seed.TokenMinutes = 30;
            var enterPin = expired.FindByName<CTButton>("EnterPINButton");
            // The popup's button is tapped through its gesture recognizer, which is how it takes
            // taps.
            enterPin.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(enterPin);
            await phone.OnScreen<PinEnterViewModel>();
            phone.TypePin("2468");
            await phone.OnScreen<RootViewModel>();
        }

        [Fact]
        public async Task ANewerVersionOnTheStoreBlocksTheAppUntilItIsUpdated()
        {
            await using var phone = await Phone.StartAsync();
            await phone.SignInAsDanielAsync();

            phone.Backend.Store.Seed.App.Version = "1.1.0-1";
            // The version is checked when the app starts, so a relaunch is needed to see the
            // update popup.
            phone.Launch();

            var update = await phone.OnScreen<AppUpdatePopupViewModel>();
            Assert.Equal("Update required", update.MessageTitle);
            Assert.Equal(phone.Backend.Store.Seed.App.UpdateLink, update.UpdateLink);
        }

        [Fact]
        public async Task MaintenanceOfTheBackendShowsTheMaintenancePage()
        {
            await using var phone = await Phone.StartAsync();
            var root = await phone.SignInAsDanielAsync();

            phone.Backend.Store.UnderMaintenance = true;
            // The flag takes effect on the next request, which the rent tab makes.
            await phone.Tap(root.TabBarViewModel.TabItemClickCommand, TabItemType.Rent);
            await phone.PageOnScreen<UnderMaintenancePage>();
        }
    }
}
