/*
 * Coordinates the tab shell: it holds one view model per tab and connects them to the nav bar and
 * tab bar. It also picks the starting tab or pushed page from a push notification action type. A
 * tab click either pushes the chat page or picks a tab view model. That click path also sets the
 * nav bar title and raises `ShowChildView` so the hosting page swaps its content. Chat pushes are
 * debounced through a flag that is cleared only after the main-thread push task completes.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class RootViewModel : BaseViewModel
    {
        #region Public Member Variables

        public event Action<BaseViewModel> ShowChildView;

        #endregion

        #region Private Member Variables

        private ChatPageViewModel _chatViewModel;
        private BaseViewModel _currentViewModel;
        /// <summary>
        /// True from the moment a chat push is requested until its task finishes; it blocks
        /// overlapping chat pushes.
        /// </summary>
        private bool _debounceChatProtection = false;
        private HomePageViewModel _homePageViewModel;
        private MaintenancePageViewModel _maintenanceViewModel;
        private MyCasaViewModel _myCasaViewModel;
        private RentViewModel _rentPageViewModel;

        #endregion

        #region Properties

        public ChatPageViewModel ChatViewModel 
        {
            get => _chatViewModel;
            set => SetProperty(ref _chatViewModel, value);
        }

        public BaseViewModel CurrentViewModel
        {
            get => _currentViewModel;
            set => SetProperty(ref _currentViewModel, value);
        }

        public HomePageViewModel HomePageViewModel
        {
            get => _homePageViewModel;
            set => SetProperty(ref _homePageViewModel, value);
        }

        public MaintenancePageViewModel MaintenanceViewModel
        {
            get => _maintenanceViewModel;
            set => SetProperty(ref _maintenanceViewModel, value);
        }

        public MyCasaViewModel MyCasaViewModel
        {
            get => _myCasaViewModel;
            set => SetProperty(ref _myCasaViewModel, value);
        }

        public NavBarViewModel NavBarViewModel { get; set; }
        
        public RentViewModel RentPageViewModel
        {
            get => _rentPageViewModel;
            set => SetProperty(ref _rentPageViewModel, value);
        }

        public TabBarViewModel TabBarViewModel { get; }

        #endregion

        #region Constructors

        public RootViewModel(TabBarViewModel tabBarViewModel,
                             NavBarViewModel navBarViewModel,
                             HomePageViewModel homePageViewModel,
                             ChatPageViewModel chatViewModel,
                             RentViewModel rentViewModel,
                             MyCasaViewModel myCasaViewModel,
                             MaintenancePageViewModel maintenanceViewModel,
                             PushNotificationActionType pushNotificationActionType)
        {
            // Set View Models

            HomePageViewModel = homePageViewModel;
            MaintenanceViewModel = maintenanceViewModel;
            ChatViewModel = chatViewModel;
            RentPageViewModel = rentViewModel;

            TabBarViewModel = tabBarViewModel;
            NavBarViewModel = navBarViewModel;
            // The nav bar's search button toggles the maintenance screen's search.
            NavBarViewModel.ShowSearchCommand = MaintenanceViewModel.ToggleSearchCommand;
            MyCasaViewModel = myCasaViewModel;
            // Lets the home screen switch tabs by calling the tab bar's `SelectTab`.
            HomePageViewModel.GoToTabDelegate = TabBarViewModel.SelectTab;

            TabBarViewModel.OnTabItemClick += OnTabItemClick;
            // Home with the search bar hidden is the default; the notification switch below may
            // override it.
            CurrentViewModel = HomePageViewModel;
            TabBarViewModel.Selected = TabItemType.Home;
            NavBarViewModel.ShowSearchBar = false;

            // Handle Push Notifications Based on Notification Action Type

            switch (pushNotificationActionType)
            {
                // Unlisted action types keep the Home defaults, and the chat and event cases push
                // a page over Home without changing the tab.
                default:
                    break;
                case PushNotificationActionType.Maintenance:
                    CurrentViewModel = MaintenanceViewModel;
                    NavBarViewModel.ShowSearchBar = true;
                    TabBarViewModel.Selected = TabItemType.Maintenance;
                    break;
                case PushNotificationActionType.ChatMessage:
                    PushChatPage();
                    break;
                case PushNotificationActionType.Event_CommonSpaceReservation:
                    PushEventsPage(EventType.Paid);
                    break;
                case PushNotificationActionType.Event_Visit:
                    PushEventsPage(EventType.Free);
                    break;
                case PushNotificationActionType.ChatNotice:
                    PushChatPage(ChatPageTab.Notifications);
                    break;
                case PushNotificationActionType.AlertPayment:
                    CurrentViewModel = RentPageViewModel;
                    TabBarViewModel.Selected = TabItemType.Rent;
                    break;
                case PushNotificationActionType.InsuranceLease:
                    CurrentViewModel = MyCasaViewModel;
                    TabBarViewModel.Selected = TabItemType.MyCasa;
                    break;
            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Hides the search bar first, so only Maintenance ends up showing it. Chat and unknown
        /// types return null, which the hosting page ignores.
        /// </summary>
        private BaseViewModel GetModelForType(TabItemType type)
        {
            NavBarViewModel.ShowSearchBar = false;

            switch (type)
            {
                case TabItemType.Home: return HomePageViewModel;
                case TabItemType.Maintenance:
                     NavBarViewModel.ShowSearchBar = true;
                     return MaintenanceViewModel;
                case TabItemType.Rent: return RentPageViewModel;
                case TabItemType.MyCasa: return MyCasaViewModel;
                default: return null;
            }
        }

        public override Task InitializeViewModelFromChatbotResponseAsync(ChatbotViewModelInfo viewModelInfo)
        {
            // `PageTab` is parsed case-insensitively, so "rent" becomes `Rent` and sets the title
            // to the localized "Rent"; text that fails to parse leaves the title unchanged.
            if (Enum.TryParse(viewModelInfo.PageTab, true, out TabItemType type))
            {
                UpdateNavBarTitle(type);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Home, Chat and any other unlisted type clear the title. This method only ever turns the
        /// search bar on, so hiding it depends on `GetModelForType` running first, as in
        /// `OnTabItemClick`.
        /// </summary>
        private void UpdateNavBarTitle(TabItemType type)
        {
            switch (type)
            {
                case TabItemType.Rent:
                    NavBarViewModel.Title = LocalizedString("Rent");
                    break;
                case TabItemType.Maintenance:
                    NavBarViewModel.ShowSearchBar = true;
                    NavBarViewModel.Title = LocalizedString("Maintenance");
                    break;
                case TabItemType.MyCasa:
                    NavBarViewModel.Title = LocalizedString("MyCasa");
                    break;
                default:
                    NavBarViewModel.Title = string.Empty;
                    break;
            }
        }

        #endregion

        #region Public Helpers

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Home has no case of its own in `UpdateNavBarTitle`, so appearing clears the title.
            UpdateNavBarTitle(TabItemType.Home);
        }

        public void OnTabItemClick(TabItemType type)
        {
            if (type.Equals(TabItemType.Chat))
            {
                PushChatPage();
            }
            else
            {
                // `GetModelForType` must run before `UpdateNavBarTitle` because it resets the
                // search-bar flag that the Maintenance title case then sets.
                var currentViewModel = GetModelForType(type);
                UpdateNavBarTitle(type);
                // Needs a subscriber such as `RootPage`; with none attached, `Invoke` throws
                // `NullReferenceException`.
                ShowChildView.Invoke(currentViewModel);
            }
        }

        public override ControlTemplate ProvideControlTemplate()
        {
            var template = new ControlTemplate(typeof(TabbarControlTemplate));
            return template;
        }

        public void PushEventsPage(EventType eventsFilter)
        {
            // Page creation and pushing run on the UI thread. Any exception is caught and dropped
            // so it does not leave the queued callback.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Autofac's `TypedParameter` supplies the filter to the `EventsViewModel`
                    // constructor argument of type `EventType`.
                    var vm = DIContainer.Instance.Resolve<EventsViewModel>(new TypedParameter(typeof(EventType), eventsFilter));
                    var page = new EventsPage(vm);

                    await NavPage.PushPageAsync(page, true);
                }
                catch (Exception)
                {
                }
            });
        }

        public void PushChatPage(ChatPageTab tabSelectorEnum = ChatPageTab.None)
        {
            // A second call while an earlier push is still running returns at once, for example a
            // tab tap arriving during a notification-triggered push.
            if (_debounceChatProtection)
            {
                return;
            }

            // The flag is set before the async work is queued, so the debounce takes effect
            // immediately on this thread.
            _debounceChatProtection = true;

            Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    var vm = DIContainer.Instance.Resolve<ChatPageViewModel>();
                    // Clears the chat entry before the page is shown.
                    vm.ClearChatMessageEntry();

                    // The closed handler is added only when `IsChatClosedInitialized` reports
                    // false, so repeated pushes do not keep adding `ReloadUI`.
                    if (!vm.IsChatClosedInitialized())
                    {
                        vm.OnChatClosed += TabBarViewModel.ReloadUI;
                    }

                    // With `None`, whatever `InitialTab` the view model already holds is kept.
                    if (tabSelectorEnum != ChatPageTab.None)
                    {
                        vm.InitialTab = tabSelectorEnum;
                    }

                    var page = new ChatPage(vm);

                    await NavPage.PushPageAsync(page, true);
                }
                catch (Exception)
                {
                }
            }).ContinueWith((myContinueTask) =>
            {
                // The continuation runs whether the push completed or threw, since exceptions are
                // swallowed inside, so the debounce always resets.
                _debounceChatProtection = false;
            });
        }

        #endregion Public Helpers
    }
}
