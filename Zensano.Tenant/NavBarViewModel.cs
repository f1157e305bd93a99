/*
 * Drives the top navigation bar: user initials or profile photo, the current property's
 * abbreviation, a badge that sums notifications from the user's other properties, and a title
 * chosen from the selected tab. InitAsync does the loading and is run by OnAppearing, ReloadUI and
 * ReloadData. The change-property command opens a popup whose IsFinished event calls ReloadData,
 * which re-runs InitAsync, then reloads the current page's view model and the tab bar. The static
 * UserHasMultipleProperties flag, written by InitAsync, gates both the badge count and the
 * change-property command.
 */
using Autofac;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Domain;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Zensano.Tenant
{
    public class NavBarViewModel : BaseViewModel
    {
        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly IPushNotificationService _pushNotificationService;
        private readonly IUserContext _userContext;
        private readonly IUserService _userService;
        /// <summary>
        /// Static, so every instance shares it. Until InitAsync has run, it is false and both
        /// GetPushNotificationCounts and HandleChangeProperty return early.
        /// </summary>
        public static bool UserHasMultipleProperties;
        private int _badgeCount;
        private bool _hasUnreadNotifications;

        private bool _isPhotoSelected;

        private bool _profilePhotoIsVisible;
        private string _propertryAbbreviation;
        private bool _propertyImageSourceIsValid;
        private Uri _propertyphotoSource;

        private ImageSource _selectedPhotoSource;

        private Uri _selectedProfilePhotoSource;
        private BindableUserProperty _selectedProperty;
        private bool _showInitials;
        private bool _showPropertyFlyoutPage;
        private bool _showSearchBar;

        private string _title;
        private int _unreadEmergencyMessageCount;
        private string _userInitials;

        public NavBarViewModel(IUserService userService, ILookupPropertyService lookupPropertyService,
            IUserContext userContext, IPushNotificationService pushNotificationService)
        {
            _userService = userService;
            _lookupPropertyService = lookupPropertyService;
            _userContext = userContext;
            _pushNotificationService = pushNotificationService;
            OpenUserProfile = new AsyncCommand(HandleOpenUserProfile);
            ChangePropertyCommand = new AsyncCommand(HandleChangeProperty);

            ShowSearchBar = true;
        }

        /// <summary>
        /// Sum of the other properties' notification totals, filled by GetPushNotificationCounts.
        /// </summary>
        public int BadgeCount
        {
            get => _badgeCount;
            set => SetProperty(ref _badgeCount, value);
        }

        public ICommand ChangePropertyCommand { get; private set; }

        /// <summary>
        /// Reads Title, so evaluating this can trigger the lazy title lookup in the Title getter.
        /// </summary>
        public bool CustomTitleVisible => !string.IsNullOrWhiteSpace(Title);
        public bool HasUnreadEmergencyMessages => UnreadEmergencyMessageCount > 0;

        public bool HasUnreadNotifications
        {
            get => _hasUnreadNotifications;
            set => SetProperty(ref _hasUnreadNotifications, value);
        }
        public bool IsPhotoSelected
        {
            get => _isPhotoSelected;
            set => SetProperty(ref _isPhotoSelected, value);
        }

        public ICommand OpenUserProfile { get; private set; }

        public bool ProfilePhotoIsVisible
        {
            get => _profilePhotoIsVisible;
            set => SetProperty(ref _profilePhotoIsVisible, value);
        }

        public string PropertyAbbreviation
        {
            get => _propertryAbbreviation;
            set => SetProperty(ref _propertryAbbreviation, value);
        }

        public bool PropertyImageSourceIsValid
        {
            get => _propertyImageSourceIsValid;
            set => SetProperty(ref _propertyImageSourceIsValid, value);
        }

        public Uri PropertyPhotoSource
        {
            get => _propertyphotoSource;
            set => SetProperty(ref _propertyphotoSource, value);
        }

        public ImageSource SelectedPhotoSource
        {
            get => _selectedPhotoSource;
            set => SetProperty(ref _selectedPhotoSource, value);
        }

        public Uri SelectedProfilePhotoSource
        {
            get => _selectedProfilePhotoSource;
            set => SetProperty(ref _selectedProfilePhotoSource, value);
        }

        public BindableUserProperty SelectedProperty
        {
            get => _selectedProperty;
            set => SetProperty(ref _selectedProperty, value);
        }

        public bool ShowInitials
        {
            get => _showInitials;
            set => SetProperty(ref _showInitials, value);
        }

        public bool ShowPropertyFlyoutPage
        {
            get => _showPropertyFlyoutPage;
            set => SetProperty(ref _showPropertyFlyoutPage, value);
        }

        public bool ShowSearchBar
        {
            get => _showSearchBar;
            set => SetProperty(ref _showSearchBar, value);
        }

        public ICommand ShowSearchCommand { get; set; }

        [LocalizedString]
        public string Title
        {
            get
            {
                // Lazy fill: an empty title on any tab except Home is looked up from the selected
                // tab. On None or Library the lookup leaves it empty, so it is tried again on
                // every read.
                if (string.IsNullOrEmpty(_title) &&
                    DIContainer.Instance.Resolve<TabBarViewModel>().Selected != TabItemType.Home) UpdateNavBarTitle();
                return _title;
            }
            set
            {
                // CustomTitleVisible is derived from Title and needs its own notice.
                SetProperty(ref _title, value);
                RaisePropertyChanged(nameof(CustomTitleVisible));
            }
        }
        public int UnreadEmergencyMessageCount
        {
            get => _unreadEmergencyMessageCount;
            set
            {
                SetProperty(ref _unreadEmergencyMessageCount, value);
                // HasUnreadEmergencyMessages is derived from this count, so it is notified
                // alongside it.
                RaisePropertyChanged(nameof(HasUnreadEmergencyMessages));
            }
        }

        public string UserInitials
        {
            get => _userInitials;
            set => SetProperty(ref _userInitials, value);
        }
        /// <summary>
        /// Resets the user and property display fields; the badge, the photo flags and the title
        /// are left as they are.
        /// </summary>
        public void ClearValues()
        {
            UserInitials = string.Empty;
            PropertyAbbreviation = string.Empty;
            SelectedProperty = null;
            SelectedProfilePhotoSource = null;
        }


        /// <summary>
        /// Counts unread notifications across the properties other than the selected one.
        /// HasUnreadNotifications is cleared first; with a single property the method returns there
        /// and BadgeCount keeps its previous value. Otherwise the counts for each other property
        /// are fetched one after another and their TotalNotificationCount values are added. For
        /// example, properties A (selected), B with 4 and C with 7 give BadgeCount 11 and
        /// HasUnreadNotifications true. Any exception is swallowed, leaving the flag false and
        /// BadgeCount at whatever partial sum was reached.
        /// </summary>
        public async Task GetPushNotificationCounts()
        {
            try
            {
                HasUnreadNotifications = false;
                if (!UserHasMultipleProperties) return;

                BadgeCount = 0;
                List<PropertyDto> userProperties = _lookupPropertyService.GetUserProperties();
                foreach (PropertyDto prop in userProperties)
                {
                    Guid propertyId = prop.Id;
                    if (propertyId != _lookupPropertyService.GetSelectedPropertyId())
                    {
                        BindablePushNotificationCount notifications =
                            new BindablePushNotificationCount(await _pushNotificationService
                                .GetPushNotificationCountAsync(false, propertyId.ToString()));
                        BadgeCount = BadgeCount + notifications.TotalNotificationCount;
                    }
                }

                HasUnreadNotifications = BadgeCount > 0;
            }
            catch
            {
                // ignored
            }
        }

        public async Task InitAsync()
        {
            UserInfoDto userInfo = _userContext.GetUserInfo();
            // Null user info leaves the initials null.
            UserInitials = userInfo?.GetInitials();

            // Must come before GetPushNotificationCounts, which returns early unless this flag is
            // true.
            UserHasMultipleProperties = _lookupPropertyService.GetUserProperties().Count > 1;
            await GetPushNotificationCounts();
            SelectedProperty = new BindableUserProperty(_lookupPropertyService.GetCurrentProperty());
            PropertyAbbreviation = SelectedProperty.PropertyAbbreviation;
            Guid? photoId = await _userService.GetProfilePhotoIdAsync();
            // With a stored photo id, the photo URL is shown instead of initials. Without one, the
            // initials are shown and the selected image is cleared.
            if (photoId != null)
            {
                SelectedProfilePhotoSource = new Uri(_userService.GetTenantUserPhotoUrl(photoId.Value));
                IsPhotoSelected = true;
                ShowInitials = false;
            }
            else
            {
                IsPhotoSelected = false;
                ShowInitials = true;
                SelectedPhotoSource = null;
            }
        }

        /// <summary>
        /// Because this is async void, the caller regains control before InitAsync finishes.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            await InitAsync();
        }
        /// <summary>
        /// Handler for the property popup's IsFinished event; a false argument does nothing. After
        /// InitAsync, a reload is requested only when the root page is bound to RootViewModel and
        /// its current view model is one of the four handled types; other pages are skipped. The
        /// tab bar is reloaded in every case that passes the first check.
        /// </summary>
        public async void ReloadData(bool reload = true)
        {
            if (!reload) return;
            await InitAsync();
            Page rootPage = NavPage.GetRootPage();
            if (rootPage is BindableNavigablePage<RootViewModel> model)
            {
                if (model?.ViewModel?.CurrentViewModel != null)
                {
                    if (model.ViewModel.CurrentViewModel is HomePageViewModel hpViewmodel)
                    {
                        hpViewmodel.ReloadUI();
                    }
                    else if (model.ViewModel.CurrentViewModel is MaintenancePageViewModel maintenancePageViewModel)
                    {
                        await maintenancePageViewModel.ReloadUI();
                    }
                    else if (model.ViewModel.CurrentViewModel is RentViewModel rentViewModel)
                    {
                        rentViewModel.ReloadUI();
                    }
                    else if (model.ViewModel.CurrentViewModel is MyCasaViewModel myCasaViewModel)
                    {
                        myCasaViewModel.OnAppearing();
                    }
                }
            }

            ReloadTabBar();
        }

        public async Task ReloadUI()
        {
            await InitAsync();
        }
        /// <summary>
        /// Each call resolves a popup view model, hooks ReloadData to its IsFinished event and runs
        /// its OnAppearing before pushing the popup as a modal.
        /// </summary>
        private async Task HandleChangeProperty()
        {
            if (!UserHasMultipleProperties) return;
            var viewModel = DIContainer.Instance.Resolve<CTPropertyPopupViewModel>();
            viewModel.IsFinished += ReloadData;
            var popup = new Controls.Compound.CTPropertyPopup(viewModel);
            viewModel.OnAppearing();
            await NavPage.PushRgPluginsModalAsync(popup);
        }

        private async Task HandleOpenUserProfile()
        {
            var viewModel = DIContainer.Instance.Resolve<UserProfileViewModel>();
            var page = PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(page);
        }

        private void ReloadTabBar()
        {
            DIContainer.Instance.Resolve<TabBarViewModel>()?.ReloadUI();
        }

        /// <summary>
        /// Maps the selected tab to a localized title and writes the backing field directly, so no
        /// PropertyChanged is raised; it is called from inside the Title getter. Home and unlisted
        /// tabs get an empty title, while None and Library leave the current value untouched.
        /// </summary>
        private void UpdateNavBarTitle()
        {
            switch (DIContainer.Instance.Resolve<TabBarViewModel>().Selected)
            {
                case TabItemType.Home:
                    _title = string.Empty;
                    break;
                case TabItemType.Rent:
                    {
                        _title = LocalizedString("Rent");
                        break;
                    }
                case TabItemType.Maintenance:
                    _title = LocalizedString("Maintenance");

                    break;
                case TabItemType.MyCasa:
                    _title = LocalizedString("MyCasa");

                    break;
                case TabItemType.Chat:
                    _title = LocalizedString("Chat");

                    break;
                case TabItemType.None:
                    break;
                case TabItemType.Library:
                    break;
                default:
                    _title = string.Empty;
                    break;
            }
        }
    }
}
