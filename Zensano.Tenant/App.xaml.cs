/*
 * Hosts the app's lifetime and decides which root page is on screen. At construction it shows the
 * language-choice page when no session exists and the PIN page otherwise; each Show* method later
 * replaces MainPage with a new navigation page for its flow. Maintenance and update events from
 * the HTTP service clear the session and swap in a full-screen page. A background fetch started in
 * the constructor completes a TaskCompletionSource that OnStart awaits before starting App Center.
 * OnSleep starts a 500 ms timer that returns the user to the initial screen once the session stops
 * being valid, and push-notification handlers refresh counts on receipt and route to a tab or page
 * when a notification is opened.
 */
using Plugin.FirebasePushNotification;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Globalization;
using Zensano.Tenant.Domain;
using Zensano.Data;
using Zensano.Tenant.Domain.Services;
using Zensano.Data.Storage;
using Autofac;
using Microsoft.AppCenter;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Zensano.Data.Security;
using Rg.Plugins.Popup.Services;
using Zensano.Tenant.Modules;
using Zensano.Tenant.Domain.Common;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        private readonly IHttpService _httpService;
        private readonly ILocalStorage _localStorage;
        private readonly ILookupService _lookupService;
        private readonly IPushNotificationSettings _pushNotificationSettings;
        private readonly IBmxSessionService _bmxSessionService;
        private readonly ILanguageService _languageService;
        private readonly IToastProvider _toastProvider;
        private readonly IUserContext _userContext;
        private readonly ISystemService _systemService;
        private readonly IUserSessionService _userSessionService;
        /// <summary>
        /// Action type of the most recently opened notification; ShowHomePage hands it to
        /// RootViewModel, and it falls back to None when handling an opened notification throws.
        /// </summary>
        private PushNotificationActionType _pushNotificationActionType;
        /// <summary>
        /// True while the session-polling timer started in OnSleep is still ticking.
        /// </summary>
        private bool _isTimerActive;
        /// <summary>
        /// Asks the timer callback to stop at its next tick; the callback clears it again when it
        /// honours the request.
        /// </summary>
        private bool _stopTimer;
        /// <summary>
        /// Completed once by GetAppCenterInfoAsync, with the fetched value or an empty string, and
        /// awaited by OnStart before App Center starts.
        /// </summary>
        private TaskCompletionSource<string> _v1Cts = new TaskCompletionSource<string>();


        public App(
            IHttpService httpService,
            ILocalStorage localStorage,
            ILookupService lookupService,
            IPushNotificationSettings pushNotificationSettings,
            IToastProvider toastProvider,
            IUserContext userContext,
            IUserSessionService userSessionService,
            PushNotificationActionType pushNotificationActionType,
            ISystemService systemService,
            IBmxSessionService bmxSessionService,
            ILanguageService languageService
            )
        {
            InitializeComponent();

            _httpService = httpService;
            _localStorage = localStorage;
            _lookupService = lookupService;
            _pushNotificationSettings = pushNotificationSettings;
            _toastProvider = toastProvider;
            _userContext = userContext;
            _userSessionService = userSessionService;
            _pushNotificationActionType = pushNotificationActionType;
            _systemService = systemService;
            _bmxSessionService = bmxSessionService;
            _languageService = languageService;

            _isTimerActive = false;
            _stopTimer = false;

            // The maintenance and update handlers are attached only when the first count from
            // GetNumberOfDelegates is zero, so they are not added again while that count is
            // already above zero.
            if (_httpService.GetNumberOfDelegates()[0] == 0)
            {
                _httpService.ApplicationIsUnderMaintenance += new Action(UnderMaintenance);
                _httpService.ApplicationHasUpdate += new Action<Data.Dto.Update.UpdateDetails>(AppHasUpdate);
            }

            // Runs off the UI thread; the initial screen below does not wait for it.
            Task.Run(GetAppCenterInfoAsync);
            ShowInitialScreen();
        }
        /// <summary>
        /// Always completes _v1Cts, even when the call fails, so the await in OnStart cannot hang
        /// on a failed fetch.
        /// </summary>
        private async Task GetAppCenterInfoAsync()
        {
            // Stays empty if GetV1DataAsync throws, because the catch below swallows the error.
            string responseData = string.Empty;
            try
            {
                responseData = await _systemService.GetV1DataAsync();
            }
            catch { }

            _v1Cts.TrySetResult(responseData);
        }


        /// <summary>
        /// Registers the Firebase received and opened handlers; it is called from OnStart.
        /// </summary>
        private void SetupiOSFirebaseLogic()
        {
            CrossFirebasePushNotification.Current.OnNotificationReceived += async (s, p) =>
            {
                try
                {
                    // A payload without an "action" key leaves action null, and ToString then
                    // throws into the catch below.
                    p.Data.TryGetValue("action", out object action);
                    _ = Enum.TryParse(action.ToString(), out PushNotificationActionType type);

                    var tabBarViewModel = DIContainer.Instance.Resolve<TabBarViewModel>();
                    var navBarViewModel = DIContainer.Instance.Resolve<NavBarViewModel>();

                    // Counts are refreshed only when the tab bar already has a count: the nav bar
                    // reloads them first, then the tab bar redraws.
                    if (tabBarViewModel?.PushNotificationCount != null)
                    {
                        await navBarViewModel?.GetPushNotificationCounts();
                        tabBarViewModel?.ReloadUI();
                    }
                }
                catch { }
            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                try
                {
                    p.Data.TryGetValue("action", out object action);
                    // Stored in the field rather than a local so that, when no RootPage is up yet,
                    // ShowHomePage can still act on this action later.
                    _ = Enum.TryParse(action.ToString(), out _pushNotificationActionType);

                    // Routing happens only when MainPage is a CTNavigationPage whose root is a
                    // RootPage with a view model; otherwise only the stored action type remains.
                    var navPage = MainPage as CTNavigationPage;

                    if (navPage != null)
                    {
                        var page = navPage.GetRootPage() as RootPage;

                        if (page != null && page.ViewModel != null)
                        {
                            switch (_pushNotificationActionType)
                            {
                                case PushNotificationActionType.TicketNotification:

                                    p.Data.TryGetValue("ticketId", out object ticketId);
                                    // A ticketId that fails to parse leaves TicketId as
                                    // Guid.Empty, which is still passed to the details view model.
                                    _ = Guid.TryParse(ticketId.ToString(), out Guid TicketId);

                                    // Switches to the Maintenance tab first so the details page is
                                    // pushed onto that tab's navigation page.
                                    page.ViewModel.TabBarViewModel.SelectTab(TabItemType.Maintenance);

                                    // Page creation and navigation are marshalled to the main
                                    // thread.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        //Resolve Tenant Ticket Details View
                                        var requestDetailsViewModel = DIContainer.Instance.Resolve<RequestDetailsViewModel>(
                                                new NamedParameter(
                                                    "ticketId", TicketId
                                                )
                                            );

                                        var requestDetailsPage = DIContainer.Instance.ResolvePage<RequestDetailsViewModel>(requestDetailsViewModel);

                                        await page.ViewModel.TabBarViewModel.NavigationPage.PushPageAsync(requestDetailsPage, true);
                                    });
                                    break;

                                case PushNotificationActionType.Announcement:
                                    page.ViewModel.PushChatPage(ChatPageTab.None);
                                    break;

                                case PushNotificationActionType.ConferenceRequestNotification:

                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        EventsPage eventsPage = new EventsPage(DIContainer.Instance.Resolve<EventsViewModel>(new TypedParameter(typeof(EventType), EventType.ParkingConferenceRequest)));
                                        await eventsPage.ViewModel.NavPage.PushPageAsync(eventsPage, true);
                                    });
                                    break;

                                case PushNotificationActionType.PatrolEventNotification:
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        EventsPage eventsPage = new EventsPage(DIContainer.Instance.Resolve<EventsViewModel>(new TypedParameter(typeof(EventType), EventType.Tickets)));
                                        await eventsPage.ViewModel.NavPage.PushPageAsync(eventsPage, true);
                                    });
                                    break;

                                case PushNotificationActionType.Chat:
                                    page.ViewModel.PushChatPage(ChatPageTab.Notifications);
                                    break;

                                case PushNotificationActionType.Rent:
                                    page.ViewModel.TabBarViewModel.SelectTab(TabItemType.Rent);
                                    break;

                                case PushNotificationActionType.CasaHub:
                                    page.ViewModel.TabBarViewModel.SelectTab(TabItemType.MyCasa);
                                    break;
                            }

                            // Leaving here still runs the finally block, so notifications are
                            // cleared on every path.
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                    // Resetting to None keeps ShowHomePage from acting on a notification that
                    // could not be handled.
                    _pushNotificationActionType = PushNotificationActionType.None;
                }
                finally
                {
                    // Removes existing notifications after they are opened and app comes into the foreground.
                    CrossFirebasePushNotification.Current.ClearAllNotifications();
                }
            };
        }

        /// <summary>
        /// A status of None leads to language choice; every other status, Expired included, leads
        /// to the PIN page.
        /// </summary>
        private void ShowInitialScreen()
        {
            var sessionStatus = _userSessionService.GetSessionStatus();
            if (sessionStatus == UserSessionStatus.None)
                ShowLanguageChoice();
            else
                ShowEnterPinPage();
        }

        /// <summary>
        /// A valid session reconnects the broadcast service and redraws the tabs; a null or expired
        /// status goes back to the initial screen. Both branches return before base.OnResume, which
        /// runs only for other statuses or after an exception.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                // Cleared at once so the next OnSleep does not treat the old timer as running;
                // _stopTimer makes its pending tick end it.
                _isTimerActive = false;

                var status = _userSessionService?.GetSessionStatus();

                if (status == UserSessionStatus.Valid)   
                {
                    _stopTimer = true;

                    // Removes existing notifications after they are opened and app comes into the foreground.
                    CrossFirebasePushNotification.Current.ClearAllNotifications();

                    var tabBarViewModel = DIContainer.Instance.Resolve<TabBarViewModel>();
                    // Fire-and-forget: the tab bar reload below does not wait for the connection.
                    _ = Task.Run(async () =>
                    {
                        await BroadcastServiceHandler.Connect();
                    });


                    if (tabBarViewModel is null)
                        return;

                    tabBarViewModel.ReloadUI();
                    return;

                }
                else if (status == null || status == UserSessionStatus.Expired)
                {
                    _stopTimer = true;
                    ShowInitialScreen();

                    return;
                }
            }
            catch
            {
                _stopTimer = true;
                ShowInitialScreen();
            }

            base.OnResume();
        }

        protected override void OnSleep()
        {
            // If a timer from an earlier sleep is still running, it is flagged to stop before a
            // new one starts.
            if (_isTimerActive)
            {
                _stopTimer = true;
                Task.Delay(500);
            }

            _isTimerActive = true;
            _stopTimer = false;
            //Timer for the session
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                if (_stopTimer)
                {
                    _stopTimer = false;
                    _isTimerActive = false;

                    // Returns false, since _stopTimer was just cleared, which ends this timer.
                    return _stopTimer;
                }

                //if the signed in user is no longer authenticated, do not keep the user signed in but instead go to the pin enter page for re-authentication
                if (_userSessionService?.GetSessionStatus() != UserSessionStatus.Valid)
                {
                    // Clearing the active flag makes the return below false, so the timer stops
                    // after navigating to the initial screen.
                    _isTimerActive = false;
                    _stopTimer = false;
                    ShowInitialScreen();
                }


                // True keeps polling while the session is valid and no stop was requested.
                return _isTimerActive;
            });

            base.OnSleep();
        }

        protected override void OnStart()
        {
            //Initializes the AppCenter by getting values asynchronously. If there's no data, app still runs and generic info is populated in App Center
            _ = Task.Run(async () =>
            {
                AppCenter.Start(await _v1Cts.Task, typeof(Analytics), typeof(Crashes));
            });

            // Users without a session are not subscribed here; ShowHomePage subscribes them once
            // they reach the home page.
            if (_userSessionService.GetSessionStatus() != UserSessionStatus.None)
                _pushNotificationSettings.InitPushNotificationSubscription();

            SetupiOSFirebaseLogic();
            
            base.OnStart();
        }

        /// <summary>
        /// Handler for the HTTP service's update event. The session is cleared first, open popups
        /// are closed, and the update popup becomes MainPage instead of being pushed, leaving no
        /// page to go back to.
        /// </summary>
        public void AppHasUpdate(Data.Dto.Update.UpdateDetails updateDetails)
        {
            //force the user to login again after the update
            _userSessionService.ClearSession();

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        await PopupNavigation.Instance.PopAllAsync(false);
                }
                catch { }
                finally
                {
                    // Being in finally, the update page is shown even when closing the popups
                    // throws.
                    var vm = new AppUpdatePopupViewModel()
                    {
                        MessageTitle = updateDetails.MessageTitle,
                        MessageContent = updateDetails.MessageContent,
                        UpdateLink = updateDetails.UpdateLink
                    };

                    var page = new AppUpdatePopUp(vm);

                    MainPage = page;
                }
            });
        }

        /// <summary>
        /// Tears down the session on the main thread in order: broadcast connection, nav bar
        /// values, notifications, push subscription, both sessions, local storage, language, user
        /// context and cookies, then shows language choice. A failure in any step skips the rest
        /// and shows a generic error toast.
        /// </summary>
        public async Task LogOutUserAsync()
        {
            try
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await BroadcastServiceHandler.Disconnect();

                    DIContainer.Instance.Resolve<NavBarViewModel>().ClearValues();

                    CrossFirebasePushNotification.Current.ClearAllNotifications();

                    // Turn off push notifications
                    _pushNotificationSettings.TogglePushNotificationSubscription(false);
                    // Set User has logged out/clear the session
                    _userSessionService.ClearSession();
                    _bmxSessionService.ClearSession();

                    _localStorage.ClearAll();

                    //default to English and clear user's language preferences
                    ResourceLoader.Instance.SetCultureInfo(new CultureInfo("en-US"));
                    _languageService.ClearLanguageSettings();

                    // Global User context clear
                    _userContext.Clear();

                    // Clear Web Based Cookies
                    DependencyService.Get<ICookieHandler>().ClearAllCookies();

                    ShowLanguageChoice();

                });
            }
            catch (Exception)
            {
                await _toastProvider.ShowGenericErrorToastAsync();
            }
        }

        /// <summary>
        /// Resolves the PIN view model and page and wraps them in a navigation page; a resolution
        /// error is reported to App Center under this method's name and then rethrown.
        /// </summary>
        public void ShowEnterPinPage()
        {
            try
            {
                var vm = DIContainer.Instance.Resolve<PinEnterViewModel>();
                var pinEnterPage = DIContainer.Instance.Resolve<IPageResolver>().ResolvePage<PinEnterViewModel>(vm);

                MainPage = new CTNavigationPage(pinEnterPage);

                _systemService.GetResidentAppHeader();   //runs in the background
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { nameof(ShowEnterPinPage), "DIContainer Error" } });
                throw ex;
            }
        }

        /// <summary>
        /// Subscribes to push notifications, preloads maintenance categories in the background,
        /// builds the root page with the stored notification action, clears notifications and
        /// connects the broadcast service before showing the page.
        /// </summary>
        public void ShowHomePage()
        {
            _pushNotificationSettings.InitPushNotificationSubscription();

            _ = Task.Run(async () =>
            {
                await _lookupService.InitializeLookupAsync<MaintenanceCategoryLookup>();
            });

            // The last opened notification type is passed to RootViewModel as a DI parameter so
            // the home page can react to it.
            var vm = DIContainer.Instance.Resolve<RootViewModel>(_pushNotificationActionType.ToDIParameter());
            var rootpage = new RootPage(vm);

            CrossFirebasePushNotification.Current.ClearAllNotifications();

            _ = Task.Run(async () =>
            {
                await BroadcastServiceHandler.Connect();
            });

            MainPage = new CTNavigationPage(rootpage);
        }

        /// <summary>
        /// Replaces the root with the default-property selection page.
        /// </summary>
        public void ShowPropertyChoicePage()
        {
            var vm = DIContainer.Instance.Resolve<SelectDefaultPropertyViewModel>();
            var selectDefaultPropertyPage = DIContainer.Instance.Resolve<IPageResolver>().ResolvePage<SelectDefaultPropertyViewModel>(vm);

            MainPage = new CTNavigationPage(selectDefaultPropertyPage);
        }

        /// <summary>
        /// Errors are reported to App Center under this method's name and rethrown.
        /// </summary>
        public void ShowRegistrationFlow()
        {
            try
            {
                var vm = DIContainer.Instance.Resolve<RegistrationWelcomeViewModel>();
                var registrationWelcomePage = DIContainer.Instance.Resolve<IPageResolver>().ResolvePage<RegistrationWelcomeViewModel>(vm);

                MainPage = new CTNavigationPage(registrationWelcomePage);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { nameof(ShowRegistrationFlow), "DIContainer Error" } });

                throw ex;
            }
        }

        /// <summary>
        /// Used for new users and after logout; resolution errors are reported to App Center and
        /// rethrown.
        /// </summary>
        public void ShowLanguageChoice()
        {
            try
            {
                var vm = DIContainer.Instance.Resolve<ChooseLanguageViewModel>();
                var languagePage = DIContainer.Instance.Resolve<IPageResolver>().ResolvePage<ChooseLanguageViewModel>(vm);

                MainPage = new CTNavigationPage(languagePage);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { nameof(ShowLanguageChoice), "DIContainer Error" } });

                throw;
            }
        }

        public void StartResetPinflow()
        {
            // Resolves the verification view model with true supplied as a constructor parameter.
            var vm = DIContainer.Instance.Resolve<SuccessfulVerificationViewModel>(true.ToDIParameter());
            var successPage = DIContainer.Instance.Resolve<IPageResolver>().ResolvePage<SuccessfulVerificationViewModel>(vm);

            MainPage = new CTNavigationPage(successPage);
        }

        /// <summary>
        /// Handler for the HTTP service's maintenance event: clears the session, closes popups and
        /// makes the maintenance page the root.
        /// </summary>
        public void UnderMaintenance()
        {
            _userSessionService.ClearSession();

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        await PopupNavigation.Instance.PopAllAsync(false);
                }
                catch { }
                finally
                {
                    // Set in finally so the maintenance page appears even when closing popups
                    // fails.
                    MainPage = new UnderMaintenancePage();
                }
            });
        }
    }
}
