/*
 * Entry screen for ButterflyMX. When it appears, it builds an OAuth authorization URL from values
 * supplied by the service and then clears IsLoading. AuthenticationCode is a bindable property set
 * from outside, and HasRetrievedCode is derived from it. A PropertyChanged handler, subscribed
 * only while the page is shown, re-raises HasRetrievedCode whenever the code changes. Each of the
 * three commands first makes sure a bearer-token session exists, exchanging AuthenticationCode for
 * a token when none is stored. It then resolves its target view model from the container and
 * pushes the matching page.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class ButterflyMXViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        /// <summary>
        /// Holds the stored bearer-token session that ProcessBmxBearerToken checks before every
        /// navigation command.
        /// </summary>
        private readonly IBmxSessionService _bmxSessionService;

        private string authenticationCode;

        private string authenticationUrl;

        private bool isLoading;

        public readonly IButterflyMXService _butterflyMXservice;

        public ButterflyMXViewModel(
            IButterflyMXService butterflyMXservice,
            IBmxSessionService bmxSessionService)
        {
            _butterflyMXservice = butterflyMXservice;
            _bmxSessionService = bmxSessionService;

            GoToVirtualKeysCommand = new AsyncCommand(() => HandleVirtualKeysCommand());
            GoToSwipeToOpenCommand = new AsyncCommand(() => HandleSwipeToOpenCommand());
            GoToDoorReleasesCommand = new AsyncCommand(() => HandleDoorReleasesCommand());

            // Starts true so the view shows loading until SetAuthenticationUrl finishes or the
            // load fails in OnAppearing.
            IsLoading = true;
        }


        #region Commands

        public string AuthenticationCode
        {
            get => authenticationCode;
            set => SetProperty(ref authenticationCode, value);
        }

        public string AuthenticationUrl
        {
            get => authenticationUrl;
            set => SetProperty(ref authenticationUrl, value);
        }

        public ICommand GoToSwipeToOpenCommand { get; }

        public ICommand GoToVirtualKeysCommand { get; }

        public ICommand GoToDoorReleasesCommand { get; }

        /// <summary>
        /// Computed, with no backing field. Its change notification comes from
        /// ButterflyMXViewModel_PropertyChanged.
        /// </summary>
        public bool HasRetrievedCode => !string.IsNullOrEmpty(AuthenticationCode);

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        public override string PageTitle => "ButterflyMX";

        /// <summary>
        /// Treats the value as seconds since 1970-01-01 UTC and returns local time. For example,
        /// 86400 becomes 1970-01-02 00:00 UTC, shifted to the device's zone.
        /// </summary>
        private static DateTime UnixTimeStampToDateTime(int timestamp)
        {
            var dateTime = new DateTime(
                year: 1970,
                month: 1,
                day: 1,
                hour: 0,
                minute: 0,
                second: 0,
                DateTimeKind.Utc);

            return dateTime
                .AddSeconds(timestamp)
                .ToLocalTime();
        }
        #endregion

        #region Private helpers

        /// <summary>
        /// Only a change to AuthenticationCode, matched by its property-name string, triggers the
        /// derived notification.
        /// </summary>
        private void ButterflyMXViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AuthenticationCode")
            {
                RaisePropertyChanged("HasRetrievedCode");
            }
        }

        private async Task ProcessBmxBearerToken()
        {
            // The exchange happens only when no token is stored; if a token already exists,
            // nothing is requested.
            if (string.IsNullOrEmpty(_bmxSessionService.GetBmxBearerToken()))
            {
                var bearerTokenInformation = await _butterflyMXservice.GetBearerTokenAsync(AuthenticationCode);

                // Expiry is creation time plus lifetime. With CreatedAt 1000 and ExpiresIn 7200,
                // this gives 8200 seconds after the epoch, 1970-01-01 02:16:40 UTC, in local time.
                var expires = UnixTimeStampToDateTime(
                        timestamp: (int)bearerTokenInformation.CreatedAt)
                        .AddSeconds(bearerTokenInformation.ExpiresIn);

                // Token, expiry and the code used to obtain it are stored together in the session
                // service.
                _bmxSessionService.SetBmxSession(
                    bearerTokenInformation.AccessToken,
                    expires,
                    AuthenticationCode);
            }
        }

        /// <summary>
        /// The session is set up before the page is pushed. If the token exchange throws, no
        /// navigation happens and the exception goes back to the command.
        /// </summary>
        private async Task HandleSwipeToOpenCommand()
        {
            await ProcessBmxBearerToken();

            var vm = DIContainer.Instance.Resolve<ButterflyOpenDoorViewModel>();
            var page = PageResolver.ResolvePage(vm);

            await NavPage.PushPageAsync(page);
        }

        private async Task HandleVirtualKeysCommand()
        {
            await ProcessBmxBearerToken();

            var vm = DIContainer.Instance.Resolve<ButterflyVirtualKeysViewModel>();
            var page = PageResolver.ResolvePage(vm);

            await NavPage.PushPageAsync(page);
        }

        private async Task HandleDoorReleasesCommand()
        {
            await ProcessBmxBearerToken();

            var vm = DIContainer.Instance.Resolve<ButterflyDoorReleasesViewModel>();
            var page = PageResolver.ResolvePage(vm);

            await NavPage.PushPageAsync(page);
        }

        private async Task SetAuthenticationUrl()
        {
            var butterflyMx = await _butterflyMXservice.GetAuthorizationUri();

            // The account URL is concatenated directly with "oauth/authorize", so an account URL
            // "A/" with client id C and return URL R yields
            // "A/oauth/authorize?client_id=C&redirect_uri=R&response_type=code".
            AuthenticationUrl = $"{butterflyMx.AccountUrl}" +
                $"oauth/authorize?client_id={butterflyMx.ClientId}&redirect_uri={butterflyMx.ReturnUrl}&response_type=code";

            IsLoading = false;

            // Both properties are raised again explicitly, in addition to the notifications from
            // their setters.
            RaisePropertyChanged(nameof(AuthenticationUrl));
            RaisePropertyChanged(nameof(IsLoading));
        }
        #endregion

        #region Lifecycle Events
        public override void OnAppearing()
        {
            base.OnAppearing();

            // Runs in the background. On any exception, only IsLoading is cleared and
            // AuthenticationUrl keeps its previous value.
            _ = Task.Run(async () =>
            {
                try
                {
                    await SetAuthenticationUrl();
                }
                catch (Exception)
                {
                    IsLoading = false;
                }
            });

            // Subscribed on each appearance and removed in OnDisappearing, so HasRetrievedCode
            // notifications fire only while the page is shown.
            PropertyChanged += ButterflyMXViewModel_PropertyChanged;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // Matches the subscription made in OnAppearing, so appear and disappear calls should
            // stay paired.
            PropertyChanged -= ButterflyMXViewModel_PropertyChanged;
        }

        #endregion

    }
}
