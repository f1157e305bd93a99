using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public async Task ANewResidentSignsUpFromTheStartAndTheNextLaunchAsksForThePin()
        {
            await using var phone = await Phone.StartAsync();
            phone.Launch();

            var language = await phone.OnScreen<ChooseLanguageViewModel>();
            phone.Tap(language.EnglishRegistrationCommand);

            var welcome = await phone.OnScreen<RegistrationWelcomeViewModel>();
            phone.Tap(welcome.NextPageCommand);

            var permissions = await phone.OnScreen<PermissionsViewModel>();
            phone.Tap(permissions.SetPermissionCommand);
            var allowLocation = await phone.OnScreen<CTConfirmationPopupViewModel>();
            phone.Tap(allowLocation.ApprovalButtonCommand);

            var identify = await phone.OnScreen<EnterUserInformationViewModel>();
            var inputs = phone.OnScreenElements().OfType<CTFloatingLabelInput>().ToList();
            inputs[0].Text = "Rivera";
            inputs[1].Text = "5551230001";
            phone.Tap(identify.SubmitInformationCommand);

            var code = await phone.OnScreen<SuccessfulVerificationViewModel>();
            foreach (var digit in phone.Backend.LastCode())
                code.DigitEnteredCommand.Execute(DigitAdjustmentArgs.AsAddition(digit - '0'));
            phone.Tap(code.ValidateCodeCommand);

            var pin = await phone.OnScreen<PinCreateViewModel>();
            var pad = phone.OnScreenElements().OfType<PinNumPad>().Single();
            pad.PIN_Text = "1357";
            await phone.Until(() => pin.BigText == ResourceLoader.Instance.GetString("WereAlmostThere").Value && string.IsNullOrEmpty(pin.PinString), "the PIN asked again");
            pad.PIN_Text = "1357";

            var property = await phone.OnScreen<SelectDefaultPropertyViewModel>();
            await phone.Until(() => property.UserProperties.Count == 2, "the resident's two properties");
            phone.Tap(property.ChooseNewPropertyCommand, property.UserProperties[0]);

            await phone.PageOnScreen<RootPage>();

            phone.Launch();
            await phone.OnScreen<PinEnterViewModel>();
        }
    }
}
