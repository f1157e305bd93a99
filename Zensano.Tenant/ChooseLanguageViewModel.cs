/*
 * Backs a language picker screen where each of two commands stores the chosen language through the
 * injected language service, switches the resource culture, then pushes the registration welcome
 * page. The culture is switched before the registration view model and page are created.
 * Navigation toggles IsBusy around the push.
 */
using Autofac;
using Zensano.Tenant.Domain.Common;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class ChooseLanguageViewModel : BaseViewModel
    {
        private bool _isBusy;
        private readonly ILanguageService _languageService;

        public ChooseLanguageViewModel(ILanguageService languageService)
        {
            _languageService = languageService;

            EnglishRegistrationCommand = new Command(async () => await OnEnglishTappedAsync());
            SpanishRegistrationCommand = new Command(async () => await OnSpanishTappedAsync());
        }

        public Command EnglishRegistrationCommand { get; }

        public Command SpanishRegistrationCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public async Task OnEnglishTappedAsync()
        {
            await _languageService.PersistNewLangugeChoice(SupportedLanguage.EnglishUS);
            ResourceLoader.Instance.SetCultureInfo(new CultureInfo("en-US"));
            await GoToRegistrationPageAsync();
        }

        public async Task OnSpanishTappedAsync()
        {
            await _languageService.PersistNewLangugeChoice(SupportedLanguage.Spanish);
            // Spanish uses the neutral culture "es" with no region, unlike the region-specific
            // "en-US" used for English.
            ResourceLoader.Instance.SetCultureInfo(new CultureInfo("es"));
            await GoToRegistrationPageAsync();
        }

        public async Task GoToRegistrationPageAsync()
        {
            // IsBusy stays true while the page is resolved and pushed, so bound UI can show
            // activity during navigation.
            IsBusy = true;
            // The view model comes from the DI container and is typed as BaseViewModel for
            // PageResolver.
            BaseViewModel registrationWelcomeViewModel = DIContainer.Instance.Resolve<RegistrationWelcomeViewModel>();
            var page = PageResolver.ResolvePage(registrationWelcomeViewModel);
            await NavPage.PushPageAsync(page, true);
            IsBusy = false;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, sending the string "False" as the sender of the
            // "SetStatusBarToLight" message.
            MessagingCenter.Send(false.ToString(), "SetStatusBarToLight");
        }
    }
}
