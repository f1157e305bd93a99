using System.Linq;
using System.Threading.Tasks;
using Zensano.Tenant.Controls.Compound;

namespace Zensano.Tenant.Tests.Harness
{
    /// <summary>What a resident does to get into the app, through its screens, for the tests of the jobs behind it.</summary>
    public static class Steps
    {
        /// <summary>From the first launch: English, welcome, location allowed, last name and phone; leaves the code page on screen.</summary>
        public static async Task<SuccessfulVerificationViewModel> IdentifyAsync(this Phone phone, string lastName, string cellPhone)
        {
            await phone.SubmitIdentityAsync(lastName, cellPhone);
            return await phone.OnScreen<SuccessfulVerificationViewModel>();
        }

        /// <summary>From the first launch: English, welcome, location allowed; types the last name and phone and submits them.</summary>
        public static async Task SubmitIdentityAsync(this Phone phone, string lastName, string cellPhone)
        {
            // The screens come in a fixed order; each step waits for its screen before tapping.
            await phone.Tap((await phone.OnScreen<ChooseLanguageViewModel>()).EnglishRegistrationCommand);
            await phone.Tap((await phone.OnScreen<RegistrationWelcomeViewModel>()).NextPageCommand);
            await phone.Tap((await phone.OnScreen<PermissionsViewModel>()).SetPermissionCommand);
            // Allowing location asks for confirmation in a popup.
            await phone.Tap((await phone.OnScreen<CTConfirmationPopupViewModel>()).ApprovalButtonCommand);

            var identify = await phone.OnScreen<EnterUserInformationViewModel>();
            // By their order in the page's tree, the first input takes the last name and the
            // second the phone.
            var inputs = phone.OnScreenElements().OfType<CTFloatingLabelInput>().ToList();
            inputs[0].Text = lastName;
            inputs[1].Text = cellPhone;
            await phone.Tap(identify.SubmitInformationCommand);
        }

        /// <summary>Types the code the backend sent and confirms it.</summary>
        public static async Task EnterCode(this Phone phone, SuccessfulVerificationViewModel code, string digits)
        {
            foreach (var digit in digits)
                code.DigitEnteredCommand.Execute(DigitAdjustmentArgs.AsAddition(digit - '0'));
            await phone.Tap(code.ValidateCodeCommand);
        }

        /// <summary>Types a PIN on the PIN page's pad.</summary>
        public static void TypePin(this Phone phone, string pin) =>
            phone.OnScreenElements().OfType<PinNumPad>().Single().PIN_Text = pin;

        /// <summary>Maria Rivera (two properties, leases, tickets, no PIN yet) signs up with PIN 1357 and picks her first property: the home shell is on screen.</summary>
        public static async Task<RootViewModel> SignUpAsMariaAsync(this Phone phone)
        {
            phone.Launch();
            // LastCode runs after IdentifyAsync has the code page up, so the code has already been
            // sent.
            await phone.EnterCode(await phone.IdentifyAsync("Rivera", "5551230001"), phone.Backend.LastCode());

            var pin = await phone.OnScreen<PinCreateViewModel>();
            phone.TypePin("1357");
            // The second entry waits until the page shows the confirming text with an empty PIN.
            // Typed sooner, it would meet the first entry.
            await phone.Until(() => pin.BigText == ResourceLoader.Instance.GetString("WereAlmostThere").Value && string.IsNullOrEmpty(pin.PinString), "the PIN asked again");
            phone.TypePin("1357");

            var property = await phone.OnScreen<SelectDefaultPropertyViewModel>();
            // Both properties must be loaded before the first one is chosen.
            await phone.Until(() => property.UserProperties.Count == 2, "the resident's two properties");
            await phone.Tap(property.ChooseNewPropertyCommand, property.UserProperties[0]);

            return await phone.OnScreen<RootViewModel>();
        }

        /// <summary>Daniel Chen (one property, PIN 2468 already set) identifies himself and signs in: the home shell is on screen.</summary>
        public static async Task<RootViewModel> SignInAsDanielAsync(this Phone phone)
        {
            phone.Launch();
            await phone.EnterCode(await phone.IdentifyAsync("Chen", "5551230002"), phone.Backend.LastCode());

            await phone.OnScreen<PinEnterViewModel>();
            phone.TypePin("2468");

            return await phone.OnScreen<RootViewModel>();
        }
    }
}
