/*
 * Takes a resident from the first launch to a working PIN: choosing the language, identifying,
 * entering the code sent, creating the PIN and choosing a property. It also covers later sign-ins
 * with the PIN, lockout and reset, and logging out. TypeCode and TypeNewPin work like a resident's
 * fingers: they put digits into the focused code box, or type a PIN and then wait for the
 * confirmation prompt. Most steps read the backend's store to check side effects such as
 * verification records, failed attempts, stored PIN hashes and helpdesk tickets. The first seeded
 * resident has no PIN yet and is used for sign-up, and the second already has one and is used for
 * sign-in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    /// <summary>Choosing the language, signing up (identify, code, PIN, property) and signing in with the PIN.</summary>
    public class SignInTests
    {
        /// <summary>Types the code into the six boxes of the code page, as a resident does: taps the first box and types.</summary>
        static void TypeCode(Phone phone, string digits)
        {
            // The code control is made of frames, and each frame wraps one CTEntry, giving six
            // boxes in order.
            var boxes = phone.OnScreenElements().OfType<DigitalInputControl>().Single().Children.OfType<CTFrame>().Select(f => (CTEntry)f.Content).ToList();
            boxes[0].Focus();
            foreach (var digit in digits)
                boxes.Single(b => b.IsFocused).Text = digit.ToString();
        }

        /// <summary>Types a new PIN, and once it is asked again, its confirmation.</summary>
        static async Task TypeNewPin(Phone phone, BasePinViewModel pin, string first, string again)
        {
            phone.TypePin(first);
            // The confirmation step is recognized by the prompt text changing and the typed PIN
            // being cleared. Typing before then would add to the first entry.
            await phone.Until(() => pin.BigText == ResidentSteps.Localized("WereAlmostThere") && string.IsNullOrEmpty(pin.PinString), "the PIN asked again");
            phone.TypePin(again);
        }

        [Theory]
        [InlineData(false, "Welcome!", "Get started")]
        [InlineData(true, "Bienvenido!", "Comenzar")]
        public async Task TheChosenLanguageIsTheLanguageOfTheApp(bool spanish, string title, string button)
        {
            await using var phone = await Phone.StartAsync();
            // Launching with no saved session starts at language selection.
            phone.Launch();

            var language = await phone.OnScreen<ChooseLanguageViewModel>();
            await phone.Tap(spanish ? language.SpanishRegistrationCommand : language.EnglishRegistrationCommand);

            var welcome = await phone.OnScreen<RegistrationWelcomeViewModel>();
            Assert.Equal(title, welcome.WelcomeTitle);
            Assert.Equal(button, welcome.ButtonText);
        }

        [Fact]
        public async Task AResidentNotFoundAsksForHelpAndAHelpdeskTicketIsOpened()
        {
            await using var phone = await Phone.StartAsync();
            phone.Launch();
            // This surname and phone number match no seeded resident, so the app goes to the help
            // flow.
            await phone.SubmitIdentityAsync("Rivera", "5559990000");

            var help = await phone.OnScreen<InvalidVerificationViewModel>();
            await phone.Tap(help.GoToEnterAdditionalInfoCommand);
            // The floating inputs are taken by position: 0, 2 and 4 are the fields filled here.
            var inputs = phone.OnScreenElements().OfType<CTFloatingLabelInput>().ToList();
            inputs[0].Text = "Maria";
            inputs[2].Text = "maria.rivera@example";
            inputs[4].Text = "Harborview Commons";
            // An address without a top-level domain makes the form invalid; the next line shows
            // that an address with a plus tag is accepted.
            Assert.False(help.FormIsValid);
            inputs[2].Text = "maria.rivera+home@harborview.homes";
            Assert.True(help.FormIsValid);

            inputs[2].Text = "maria.rivera@example.com";
            await phone.Tap(help.SubmitDataCommand);

            await phone.Until(() => help.IsSubmittedState, "the thank-you state");
            var ticket = Assert.Single(phone.Backend.Store.FreshTickets);
            Assert.Equal("maria.rivera@example.com", ticket["email"].ToString());
            // The subject is made from the surname and the phone number formatted for display.
            Assert.Equal("User Invalid Login Rivera ((555) 999-0000)", ticket["subject"].ToString());
            Assert.Contains("PropertyName: Harborview Commons", ticket["description"].ToString());
        }

        [Theory]
        [InlineData(false, "***-***-0001")]
        [InlineData(true, "m***@example.com")]
        public async Task AWrongCodeIsRefusedAndTheResentCodeLetsTheResidentSetAPin(bool byEmail, string sentTo)
        {
            await using var phone = await Phone.StartAsync();
            phone.Launch();
            var code = await phone.IdentifyAsync("Rivera", "5551230001");
            // The first code goes by SMS, so the masked number is shown before anything is resent.
            await phone.Until(() => code.Line3Msg == "***-***-0001", "where the code was sent");
            var first = phone.Backend.LastCode();

            // Any code other than the real one will do: if the real code is 000000, 111111 is
            // typed, and otherwise 000000.
            TypeCode(phone, first == "000000" ? "111111" : "000000");
            await phone.Tap(code.ValidateCodeCommand);
            await phone.Until(() => code.Line1Msg == ResidentSteps.Localized("YouEnteredTheWrongCode"), "the wrong code message");

            await phone.Tap(byEmail ? code.ResendCodeByEmailCommand : code.ResendCodeByCellPhoneCommand);
            // A second verification record, the new masked destination and the page no longer
            // being busy together show that the resend finished; LastCode then returns the new
            // code.
            await phone.Until(() => code.Line3Msg == sentTo && phone.Backend.Store.Verifications.Count == 2 && !code.IsBusy, "the code sent again");
            TypeCode(phone, phone.Backend.LastCode());
            await phone.Tap(code.ValidateCodeCommand);

            await phone.OnScreen<PinCreateViewModel>();
        }

        [Fact]
        public async Task ANewPinMustBeTypedTheSameTwice()
        {
            await using var phone = await Phone.StartAsync();
            phone.Launch();
            await phone.EnterCode(await phone.IdentifyAsync("Rivera", "5551230001"), phone.Backend.LastCode());

            var pin = await phone.OnScreen<PinCreateViewModel>();
            // The two PINs differ, so the confirmation must fail.
            await TypeNewPin(phone, pin, "1357", "7531");

            await phone.Until(() => pin.BigText == ResidentSteps.Localized("WrongPIN"), "the PINs do not match");
            await phone.Until(() => !pin.IsBusy && pin.NormalText.Contains(ResidentSteps.Localized("PleaseSetupFourDigitPIN")), "a new PIN asked for");
            // A PIN that did not match is never stored, so the resident still has no hash.
            Assert.Null(phone.Backend.Store.Seed.Residents[0].PinHash);
        }

        [Fact]
        public async Task APinRefusedByTheBackendIsReportedInAToast()
        {
            await using var phone = await Phone.StartAsync();
            phone.Launch();
            await phone.EnterCode(await phone.IdentifyAsync("Rivera", "5551230001"), phone.Backend.LastCode());
            var pin = await phone.OnScreen<PinCreateViewModel>();

            foreach (var verification in phone.Backend.Store.Verifications.Values)
                verification.Expires = System.DateTime.UtcNow; // the resident came back to it a quarter of an hour later
            // With the verification expired, the backend refuses the PIN although it was typed the
            // same both times.
            await TypeNewPin(phone, pin, "1357", "1357");

            Assert.StartsWith(ResidentSteps.Localized("ErrorCreatingPin"), await phone.Toast());
            Assert.Null(phone.Backend.Store.Seed.Residents[0].PinHash);
        }

        [Fact]
        public async Task TheChosenPropertyIsTheHomeOfTheNextSignIn()
        {
            await using var phone = await Phone.StartAsync();
            phone.Launch();
            await phone.EnterCode(await phone.IdentifyAsync("Rivera", "5551230001"), phone.Backend.LastCode());
            await TypeNewPin(phone, await phone.OnScreen<PinCreateViewModel>(), "1357", "1357");

            var choice = await phone.OnScreen<SelectDefaultPropertyViewModel>();
            // The resident has two properties, and the choice waits until both have loaded.
            await phone.Until(() => choice.UserProperties.Count == 2, "the resident's two properties");
            // The second property is chosen, so the test can tell it apart from a first-item
            // default.
            await phone.Tap(choice.ChooseNewPropertyCommand, choice.UserProperties[1]);
            var root = await phone.OnScreen<RootViewModel>();
            await phone.Until(() => root.NavBarViewModel.SelectedProperty?.Name == "Riverside Lofts", "Riverside Lofts in the nav bar");

            // After the relaunch the PIN page comes up, and the chosen property must still be
            // selected after signing in.
            phone.Launch();
            await phone.OnScreen<PinEnterViewModel>();
            phone.TypePin("1357");
            root = await phone.OnScreen<RootViewModel>();
            await phone.Until(() => root.NavBarViewModel.SelectedProperty?.Name == "Riverside Lofts", "Riverside Lofts again");
        }

        [Fact]
        public async Task AResidentWithAPinIdentifiesAndSignsIn()
        {
            await using var phone = await Phone.StartAsync();

            var root = await phone.SignInAsDanielAsync();

            // The nav bar's initials come from the signed-in resident's name.
            Assert.Equal("DC", root.NavBarViewModel.UserInitials);
        }

        [Fact]
        public async Task AWrongPinIsRefusedAndTheRightOneSignsInToTheChatOfAPushOpenedMeanwhile()
        {
            await using var phone = await Phone.StartAsync();
            await phone.SignInAsDanielAsync();
            phone.Launch();

            var pin = await phone.OnScreen<PinEnterViewModel>();
            // The push is opened while the PIN page is up; the chat should open only after a
            // correct PIN.
            CrossFirebasePushNotification.Current.SendNotificationOpened(new Dictionary<string, object> { ["action"] = "ChatMessage" });
            phone.TypePin("1111");
            await phone.Until(() => pin.BigText == ResidentSteps.Localized("WrongPIN"), "the wrong PIN message");
            // Each wrong PIN is counted in the backend.
            Assert.Equal(1, phone.Backend.Store.Seed.Residents[1].FailedAttempts);
            // The page is ready for a new PIN once it is no longer busy and the greeting with the
            // name is back.
            await phone.Until(() => !pin.IsBusy && pin.BigText.EndsWith(", Daniel"), "the PIN asked again");

            phone.TypePin("2468");
            await phone.OnScreen<ChatPageViewModel>();
            // The stack must hold exactly the root page and the chat page, with no leftover
            // sign-in pages.
            Assert.Equal(new[] { typeof(RootPage), typeof(ChatPage) }, Application.Current.MainPage.Navigation.NavigationStack.Select(page => page.GetType()));
            // A correct PIN resets the failed count to zero.
            Assert.Equal(0, phone.Backend.Store.Seed.Residents[1].FailedAttempts);
        }

        [Fact]
        public async Task RepeatedWrongPinsLockTheAccountUntilTheResidentVerifiesAgainAndSetsANewPin()
        {
            await using var phone = await Phone.StartAsync();
            await phone.SignInAsDanielAsync();
            phone.Launch();

            var pin = await phone.OnScreen<PinEnterViewModel>();
            // Four wrong PINs are typed, and the test waits for each count so that no attempt
            // overlaps the one before. The fifth, typed after the loop, locks the account.
            for (var attempt = 1; attempt < 5; attempt++)
            {
                phone.TypePin("1111");
                await phone.Until(() => phone.Backend.Store.Seed.Residents[1].FailedAttempts == attempt && !pin.IsBusy, $"wrong PIN {attempt}");
            }
            phone.TypePin("1111");

            // The PIN page stays, with the locked popup shown over it.
            var locked = await phone.OnScreen<PinEnterViewModel>();
            Assert.IsType<LockedPopUpPage>(phone.Shown);
            Assert.True(phone.Backend.Store.Seed.Residents[1].Locked);
            await phone.Tap(locked.LockedPinCommand);

            var identify = await phone.OnScreen<EnterUserInformationViewModel>();
            Assert.Equal(ResidentSteps.Localized("VerifyAccount"), identify.PageTitle);
            var inputs = phone.OnScreenElements().OfType<CTFloatingLabelInput>().ToList();
            inputs[0].Text = "Chen";
            // Identifying again with the locked resident's surname and phone number starts a
            // reset.
            inputs[1].Text = "5551230002";
            await phone.Tap(identify.SubmitInformationCommand);
            var code = await phone.OnScreen<SuccessfulVerificationViewModel>();
            // A third verification record shows that the reset code was issued.
            await phone.Until(() => phone.Backend.Store.Verifications.Count == 3 && !code.IsBusy, "the reset code sent");
            await phone.EnterCode(code, phone.Backend.LastCode());
            await TypeNewPin(phone, await phone.OnScreen<PinResetViewModel>(), "8642", "8642");

            await phone.OnScreen<RootViewModel>();
            // Setting the new PIN unlocks the account in the backend.
            Assert.False(phone.Backend.Store.Seed.Residents[1].Locked);
        }

        [Fact]
        public async Task AResidentWhoForgotThePinSetsANewOneWithACode()
        {
            await using var phone = await Phone.StartAsync();
            await phone.SignInAsDanielAsync();
            phone.Launch();

            await phone.Tap((await phone.OnScreen<PinEnterViewModel>()).ForgotPinCommand);
            var code = await phone.OnScreen<SuccessfulVerificationViewModel>();
            // The reset code goes to the phone on file, shown masked, and adds a second
            // verification record.
            await phone.Until(() => code.Line3Msg == "***-***-0002" && phone.Backend.Store.Verifications.Count == 2, "the reset code sent");
            await phone.EnterCode(code, phone.Backend.LastCode());

            await TypeNewPin(phone, await phone.OnScreen<PinResetViewModel>(), "8642", "8642");
            await phone.OnScreen<RootViewModel>();

            // Relaunching and signing in with the new PIN shows that the reset PIN replaced the
            // old one.
            phone.Launch();
            await phone.OnScreen<PinEnterViewModel>();
            phone.TypePin("8642");
            await phone.OnScreen<RootViewModel>();
        }

        [Fact]
        public async Task LoggingOutFromThePinPageStartsOverWithTheLanguage()
        {
            await using var phone = await Phone.StartAsync();
            await phone.SignInAsDanielAsync();
            phone.Launch();

            await phone.Tap((await phone.OnScreen<PinEnterViewModel>()).LogOutCommand);

            // Logging out drops the saved session, so the app starts again at language selection.
            await phone.OnScreen<ChooseLanguageViewModel>();
            // A relaunch after logout stays at language selection, which shows the session is gone
            // for good.
            phone.Launch();
            await phone.OnScreen<ChooseLanguageViewModel>();
        }
    }
}
