/*
 * Exercises the tenant app's profile area end to end. Each test signs up, opens the profile menu
 * or one of its pages, then acts through view-model commands, on-screen entries and switches. It
 * checks the page state and the resident record the backend keeps. Several tests relaunch the
 * phone to show that language, PIN and logout outlast the running session. Photo tests write a
 * file into the phone's data folder and pass its path to the gallery pick through an environment
 * variable that is cleared afterwards. Shared steps come from the Hands extensions and from the
 * helpers at the end of the class.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    public class ProfileTests
    {
        [Fact]
        public async Task TheMenuShowsTheEntriesOfTheResidentsPropertyAndTheSupportLine()
        {
            await using var phone = await Phone.StartAsync();
            var profile = await OpenProfileAsync(phone);

            // A label counts only when it and every ancestor are visible, and only the first ten
            // non-empty texts are compared, so hidden entries and later text are left out.
            Assert.Equal(new[] { "User profile", "Edit Personal Data", "Property", "My vehicles", "Payment details", "Notifications", "Language settings", "Permissions", "Reset PIN", "Logout" },
                phone.OnScreenElements().OfType<Label>().Where(Visible).Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)).Take(10));
            Assert.Equal("Need help or missing a feature? Contact us at support@helpdesk.example", profile.SupportText);
        }

        [Fact]
        public async Task APhotoIsChosenSavedAndRemoved()
        {
            await using var phone = await Phone.StartAsync();
            var account = await OpenAccountAsync(phone);
            var photo = Path.Combine(phone.DataDir, "me.png");
            // A blank 64 by 64 bitmap encoded as PNG gives a small, real image file for the
            // gallery to return.
            using (var image = SKImage.FromBitmap(new SKBitmap(64, 64)))
                File.WriteAllBytes(photo, image.Encode(SKEncodedImageFormat.Png, 100).ToArray());

            await PickPhotoAsync(phone, account, photo);
            await phone.Until(() => account.ShowSaveButton && account.IsPhotoSelected, "the photo shown with Save");
            await phone.Tap(account.SaveChangeCommand);
            // A PhotoId on the backend record shows the upload arrived, and waiting for IsBusy to
            // clear keeps the next tap from landing mid-save.
            await phone.Until(() => phone.Backend.Maria().PhotoId != null && !account.IsBusy, "the photo saved");

            await phone.Tap(account.ChoosePhotoCommand);
            // Opening the photo choice again offers removal in the same popup.
            await phone.Tap((await phone.OnScreen<CTImageSourceChoosingPopupViewModel>()).RemovePhotoCommand);
            await phone.Until(() => phone.Backend.Maria().PhotoId == null && !account.IsPhotoSelected, "the photo removed");
        }

        [Fact]
        public async Task APhotoOverTheSizeLimitIsRefused()
        {
            await using var phone = await Phone.StartAsync();
            var account = await OpenAccountAsync(phone);
            var photo = Path.Combine(phone.DataDir, "huge.jpg");
            // Eight mebibytes of zeros, 8,388,608 bytes, is over the 7MB limit named in the
            // expected message.
            File.WriteAllBytes(photo, new byte[8 * 1024 * 1024]);

            await PickPhotoAsync(phone, account, photo);

            Assert.StartsWith("The file you're trying to upload is too big. The maximum size is 7MB.", await phone.ToastText());
            Assert.False(account.ShowSaveButton);
            Assert.Null(phone.Backend.Maria().PhotoId);
        }

        [Fact]
        public async Task AVehicleIsAddedEditedAndDeleted()
        {
            await using var phone = await Phone.StartAsync();
            var vehicles = await OpenVehiclesAsync(phone);

            await SaveVehicleAsync(phone, vehicles.AddVehicleCommand, "NEW42", "Green Golf");
            await phone.OnScreen<MyVehiclesViewModel>();
            await phone.Until(() => vehicles.Vehicles.Any(v => v.LicencePlate == "NEW42"), "the new vehicle listed");
            var id = vehicles.Vehicles.Single(v => v.LicencePlate == "NEW42").Id;
            // A null plate keeps the plate text already loaded, so only the description changes.
            await SaveVehicleAsync(phone, vehicles.EditVehicleCommand, null, "Blue Golf", id);
            await phone.OnScreen<MyVehiclesViewModel>();
            await phone.Until(() => vehicles.Vehicles.Any(v => v.Description == "Blue Golf"), "the vehicle edited");
            Assert.Equal("Blue Golf", phone.Backend.Maria().Vehicles.Single(v => v.Id == id).Description);

            // Delete takes the vehicle id as its parameter and asks for confirmation before
            // acting.
            await phone.Tap(vehicles.DeleteVehicleCommand, id);
            await phone.Tap((await phone.OnScreen<CTConfirmationPopupViewModel>()).ApprovalButtonCommand);
            // The list has to return to the two starting vehicles with loading finished before the
            // backend is checked.
            await phone.Until(() => vehicles.Vehicles.Count == 2 && !vehicles.IsLoading, "the vehicle gone");
            Assert.DoesNotContain(phone.Backend.Maria().Vehicles, v => v.Id == id);
        }

        [Fact]
        public async Task AVehicleWithAPlateAlreadyListedIsRefused()
        {
            await using var phone = await Phone.StartAsync();
            var vehicles = await OpenVehiclesAsync(phone);

            // This plate differs from an existing plate only in letter case, so the refusal shows
            // that the duplicate check ignores case.
            await SaveVehicleAsync(phone, vehicles.AddVehicleCommand, "abc1234", "Another Civic");

            Assert.StartsWith("A vehicle with this license plate already exists.", await phone.ToastText());
            // The refused vehicle leaves the backend with its starting two.
            Assert.Equal(2, phone.Backend.Maria().Vehicles.Count);
        }

        [Fact]
        public async Task PermissionsAreShownAndUpdateOpensTheSettings()
        {
            await using var phone = await Phone.StartAsync();
            var profile = await OpenProfileAsync(phone);
            await phone.Tap(profile.EditPermissionsCommand);
            var permissions = await phone.OnScreen<EditPermissionsViewModel>();
            await phone.Until(() => permissions.UserPermissions != null, "the permissions");

            // Joining name and state for each permission checks names, states and order in one
            // comparison.
            Assert.Equal("Camera False, Location True, Phone False, Storage False", string.Join(", ", permissions.UserPermissions.Select(p => $"{p.Name} {p.IsGranted}")));
            await phone.Tap(permissions.SetPermissionCommand);
            var confirm = await phone.OnScreen<CTConfirmationPopupViewModel>();
            // Opens captures console output while approval is tapped and waits for the printed
            // line, which is how opening the system settings is observed.
            await phone.Opens("[device] app settings screen opened", () => phone.Tap(confirm.ApprovalButtonCommand));
        }

        [Fact]
        public async Task TheLanguageChangedToSpanishIsKeptForTheNextLaunch()
        {
            await using var phone = await Phone.StartAsync();
            var profile = await OpenProfileAsync(phone);
            await phone.Tap(profile.LanguageSettingsCommand);
            var languages = await phone.OnScreen<LanguageSettingsViewModel>();

            // Index 1 is treated as Spanish, as the assertions that follow show.
            await phone.Tap(languages.Languages[1].SelectLanguageCommand);

            Assert.Equal(("Configuración de idioma", false, true), (languages.PageTitle, languages.Languages[0].IsSelected, languages.Languages[1].IsSelected));
            // Launch restarts the app on the same phone, so a Spanish PIN prompt shows the
            // language choice was stored.
            phone.Launch();
            Assert.Equal("Ingrese su PIN", (await phone.OnScreen<PinEnterViewModel>()).NormalText);
        }

        [Fact]
        public async Task TheEventReminderAndThenNotificationsAreTurnedOff()
        {
            await using var phone = await Phone.StartAsync();
            var profile = await OpenProfileAsync(phone);
            await phone.Tap(profile.NotificationsCommand);
            var notifications = await phone.OnScreen<NotificationsViewModel>();
            // The settings load with the reminder on, and switches are flipped only after loading
            // ends.
            await phone.Until(() => !notifications.IsBusy && notifications.EventReminderIsToggled, "the settings");

            // Switch 1 toggles the event reminder, and each flip is followed by a wait on the
            // backend so the next flip starts from a saved state.
            phone.Flip(1);
            await phone.Until(() => !phone.Backend.Maria().EventReminder, "the reminder turned off");
            phone.Flip(1);
            await phone.Until(() => phone.Backend.Maria().EventReminder, "the reminder turned on");
            // Switch 0 turns notifications off. The assertions below show this also clears the
            // reminder on the page and the backend and drops the resident's push topic.
            phone.Flip(0);

            await phone.Until(() => !notifications.EventReminderIsToggled, "the reminder switched off with the notifications");
            Assert.DoesNotContain($"{phone.Backend.Maria().Id}_resident", CrossFirebasePushNotification.Current.SubscribedTopics);
            await phone.Until(() => !phone.Backend.Maria().EventReminder, "the reminder turned off with the notifications");
        }

        [Fact]
        public async Task ThePinIsResetWithACodeAndUsedAtTheNextLaunch()
        {
            await using var phone = await Phone.StartAsync();
            var profile = await OpenProfileAsync(phone);
            await phone.Tap(profile.ResetPinCommand);
            // Verifications are counted before the request, so the wait below can tell a newly
            // sent code from earlier ones.
            var codesSent = phone.Backend.Store.Verifications.Count;
            await phone.Tap((await phone.OnScreen<ResetPinViewModel>()).ResetPinCommand);

            var code = await phone.OnScreen<SuccessfulVerificationViewModel>();
            await phone.Until(() => phone.Backend.Store.Verifications.Count > codesSent, "the code sent");
            // The newest code the backend stored is typed into the verification page.
            await phone.EnterCode(code, phone.Backend.LastCode());
            var pin = await phone.OnScreen<PinResetViewModel>();
            phone.TypePin("2580");
            // After the first entry, the page asks for the PIN again, which shows up as the
            // heading changing to that resource string and the typed digits clearing. Typing
            // before then would land in the first entry.
            await phone.Until(() => pin.BigText == ResourceLoader.Instance.GetString("WereAlmostThere").Value && string.IsNullOrEmpty(pin.PinString), "the PIN asked again");
            phone.TypePin("2580");
            await phone.OnScreen<RootViewModel>();

            // The relaunch asks for the PIN, and only the new one is typed to reach the home
            // screen.
            phone.Launch();
            await phone.OnScreen<PinEnterViewModel>();
            phone.TypePin("2580");
            await phone.OnScreen<RootViewModel>();
        }

        [Fact]
        public async Task TheResidentsPropertiesAreListed()
        {
            await using var phone = await Phone.StartAsync();
            var profile = await OpenProfileAsync(phone);

            await phone.Tap(profile.MyPropertiesCommand);

            var properties = await phone.OnScreen<MyPropertiesViewModel>();
            // Name, address and apartment are joined for each property and compared in order.
            Assert.Equal(new[] { "Harborview Commons, 100 Harbor Street, Apt 4B", "Riverside Lofts, 55 River Road, Apt 12A" },
                properties.UserProperties.Select(p => $"{p.Name}, {p.Address}, {p.Apartment}"));
        }

        [Fact]
        public async Task LoggingOutClearsTheSessionAndReturnsToTheLanguageChoice()
        {
            await using var phone = await Phone.StartAsync();
            var profile = await OpenProfileAsync(phone);
            await phone.Tap(profile.LogOutCommand);

            await phone.Tap((await phone.OnScreen<LogOutViewModel>()).LogOutCommand);

            await phone.OnScreen<ChooseLanguageViewModel>();
            // Logging out also unsubscribes the resident's push topic.
            Assert.DoesNotContain($"{phone.Backend.Maria().Id}_resident", CrossFirebasePushNotification.Current.SubscribedTopics);
            // A relaunch still starts at the language choice, so the session was cleared from
            // storage and not just from the screen.
            phone.Launch();
            await phone.OnScreen<ChooseLanguageViewModel>();
        }

        /// <summary>
        /// The walk treats null as visible and passes elements that are not visual elements
        /// straight to their parent. A visual element, and every ancestor above it, must have
        /// IsVisible set.
        /// </summary>
        private static bool Visible(Element element) =>
            element == null || (element is not VisualElement view || view.IsVisible) && Visible(element.Parent);

        private static async Task<UserProfileViewModel> OpenProfileAsync(Phone phone)
        {
            var root = await phone.SignUpAsMariaAsync();
            await phone.Tap(root.NavBarViewModel.OpenUserProfile);
            return await phone.OnScreen<UserProfileViewModel>();
        }

        private static async Task<AccountViewModel> OpenAccountAsync(Phone phone)
        {
            await phone.Tap((await OpenProfileAsync(phone)).EditPersonalDataCommand);
            var account = await phone.OnScreen<AccountViewModel>();
            // The form opens filled with the resident's details, and checking them here fails
            // early if it loaded the wrong record.
            Assert.Equal(("Maria", "(555) 123-0001", "maria.rivera@example.com"), (account.FirstName, account.MobileNumber, account.Email));
            return account;
        }

        /// <summary>Chooses "from gallery" in the photo popup; the gallery returns that file.</summary>
        private static async Task PickPhotoAsync(Phone phone, AccountViewModel account, string photo)
        {
            await phone.Tap(account.ChoosePhotoCommand);
            var choice = await phone.OnScreen<CTImageSourceChoosingPopupViewModel>();
            // The file path is passed to the gallery pick through an environment variable. It is
            // cleared in finally so that later picks in the same process do not see it.
            Environment.SetEnvironmentVariable("STANDIN_PHOTO", photo);
            try { await phone.Tap(choice.PickPhotoCommand); }
            finally { Environment.SetEnvironmentVariable("STANDIN_PHOTO", null); }
        }

        private static async Task<MyVehiclesViewModel> OpenVehiclesAsync(Phone phone)
        {
            await phone.Tap((await OpenProfileAsync(phone)).MyVehiclesCommand);
            var vehicles = await phone.OnScreen<MyVehiclesViewModel>();
            // The list loads after the page opens, so the two starting vehicles are waited for.
            await phone.Until(() => vehicles.Vehicles.Count == 2, "the vehicles");
            return vehicles;
        }

        /// <summary>Opens the vehicle form with the command, types the plate (when given) and description, and saves.</summary>
        private static async Task SaveVehicleAsync(Phone phone, System.Windows.Input.ICommand open, string plate, string description, object vehicleId = null)
        {
            await phone.Tap(open, vehicleId);
            var form = await phone.OnScreen<BaseVehicleViewModel>();
            // When editing, the form loads the vehicle after it opens, so the plate input has to
            // be filled before the entries are read. Adding needs no such wait.
            await phone.Until(() => vehicleId == null || form.UserLicencePlateInput != null, "the vehicle loaded");
            // Entries are taken in on-screen order, with the first used as the plate and the
            // second as the description.
            var entries = phone.OnScreenElements().OfType<Entry>().ToList();
            entries[0].Text = plate ?? entries[0].Text;
            entries[1].Text = description;
            await phone.Tap(form.SaveButtonCommand);
        }
    }
}
