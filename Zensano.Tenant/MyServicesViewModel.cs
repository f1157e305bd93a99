/*
 * Drives a tenant page that lists service vendors for the current property, filtered by category,
 * and shows an ad carousel that advances on its own. OnAppearing sets IsLoading and calls
 * InitAsync. On the first appearance, while no category is selected yet, InitAsync loads the
 * localized categories with an added "all" entry at the front, the property's services and its
 * ads, and then selects the "all" entry. Every appearance then rebuilds FilteredServices from the
 * cached services on the main thread, and that step clears IsLoading. A picker popup reports the
 * chosen category back through SetSelectedCategory, which re-filters the list. Contact commands
 * open the dialer, SMS, email or browser and show an error toast if the platform call throws.
 */
using Autofac;
using Zensano.Data;
using Zensano.Data.Dto.MyServices;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Zensano.Tenant
{
    /// <summary>
    /// Manage services in tenant properties, like list, call, email or visit.
    /// </summary>
    public class MyServicesViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        #region Cosnstant definitions

        /// <summary>
        /// Height given to each picker row. The popup list height is the row count times this
        /// value, capped by the next constant: 8 categories give 360, while 20 give 900, which is
        /// capped to 650.
        /// </summary>
        private const int SERVICES_PICKER_LIST_HEIGHT_RATIO = 45;
        private const int SERVICES_PICKER_MAX_LIST_HEIGHT = 650;
        #endregion

        #region Fields

        private readonly ILookupService _lookupService;
        private readonly IUserContext _userContext;
        private readonly IMyServices _myServices;
        private readonly IToastProvider _toastProvider;
        /// <summary>
        /// Set when the slider timer starts, so a second OnAppearing does not start another timer.
        /// Cleared in OnDisappearing, so the next tick returns false and the timer stops.
        /// </summary>
        private bool _isAutoSliderActive;
        private bool _isLoading;
        private int _roverIoCarouselPosition;

        /// <summary>
        /// Null until InitAsync has run once. InitAsync treats null as the signal to do the full
        /// load of categories, services and ads.
        /// </summary>
        private TenantAppServiceCategoryLookup _selectedServiceCategory;
        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        private INavigationPage navigation => DIContainer.Instance.Resolve<INavigationPage>();
        /// <summary>
        /// Services of the current property, loaded once by InitAsync. Filtering always works on
        /// copies of this list and never reloads it.
        /// </summary>
        private List<TenantAppServiceVendor> _allServices = new List<TenantAppServiceVendor>();
        /// <summary>
        /// Localized categories with the added "all" entry at index 0. The picker builds its rows
        /// from this list, and SetSelectedCategory searches it.
        /// </summary>
        private List<TenantAppServiceCategoryLookup> _categoriesWithAll = new List<TenantAppServiceCategoryLookup>();

        #endregion

        #region Constructor and destructor

        public MyServicesViewModel(
            ILookupService lookupService,
            IMyServices myServices,
            IToastProvider toastProvider,
            IUserContext userContext)
        {
            _lookupService = lookupService;
            _myServices = myServices;
            _toastProvider = toastProvider;
            _userContext = userContext;
            FilteredServices = new ObservableCollectionFast<BindableService>();
            ServiceCategories = new ObservableCollectionFast<TenantAppServiceCategoryLookup>();
            OpenPhoneDialerCommand = new AsyncCommand<string>(OpenPhoneDialerAsync);
            OpenWebsiteCommand = new AsyncCommand<string>(OpenWebsiteLinkAsync);
            OpenEmailCommand = new AsyncCommand<string>(OpenEmailAsync);
            OpenPhoneMessagesAppCommand = new AsyncCommand<string>(OpenPhoneMessagesAppAsync);

            OpenServicesPickerCommand = new AsyncCommand(OpenServicesPickerAsync);

            SelectCategoryCommand = new AsyncCommand<TenantAppServiceCategoryLookup>(SelectCategory);
        }


        public ObservableCollectionFast<global::RoverIoCarouselItem> RoverIoCarouselItems { get; set; }
            = new ObservableCollectionFast<global::RoverIoCarouselItem>();

        public ObservableCollectionFast<BindableService> FilteredServices { get; set; }

        #endregion

        #region Properties

        public override string PageTitle => LocalizedString("StoreAndServices");
        public ICommand OpenPhoneDialerCommand { get; }
        public ICommand OpenWebsiteCommand { get; }
        public ICommand OpenEmailCommand { get; }
        public ICommand OpenPhoneMessagesAppCommand { get; }
        public ICommand OpenServicesPickerCommand { get; }
        private ItemChoosingViewModel PickerItemsListViewModel { get; set; }


        public ICommand SelectCategoryCommand { get; }

        public ObservableCollectionFast<TenantAppServiceCategoryLookup> ServiceCategories { get; }

        public bool IsLoading
        {
            get => _isLoading;
            set => this.SetProperty(ref _isLoading, value);
        }

        public int RoverIoCarouselPosition
        {
            get => _roverIoCarouselPosition;
            set => this.SetProperty(ref _roverIoCarouselPosition, value);
        }

        public TenantAppServiceCategoryLookup SelectedServiceCategory
        {
            get => _selectedServiceCategory;
            set => this.SetProperty(ref _selectedServiceCategory, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resets the position to 0 and ticks every five seconds. The timer keeps running while the
        /// callback returns true. After OnDisappearing clears the flag, the next tick returns
        /// false, and a later OnAppearing can start a fresh timer.
        /// </summary>
        private void CarouselAutoSlider()
        {
            if (_isAutoSliderActive) return;
            _isAutoSliderActive = true;
            RoverIoCarouselPosition = 0;
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                if (_isAutoSliderActive)
                {
                    RefreshCarousel();
                }

                return _isAutoSliderActive;
            });
        }

        public override void OnDisappearing()
        {
            _isAutoSliderActive = false;
            base.OnDisappearing();
        }


        /// <summary>
        /// Requires SelectedServiceCategory to be set. An entry whose Abrv equals Global.ALL
        /// returns a copy of every service. Any other entry returns only the services whose
        /// ServiceCategoryId matches its Id.
        /// </summary>
        private List<TenantAppServiceVendor> FindServicesInCategory()
        {
            return SelectedServiceCategory.Abrv.Equals(Global.ALL)
                ? _allServices.ToList()
                : _allServices.ToList().FindAll(s => s.ServiceCategoryId == SelectedServiceCategory.Id);
        }

        /// <summary>
        /// Loads current on focus tenant property services in all cetegories
        /// </summary>
        /// <returns></returns>
        private async Task InitAsync()
        {
            if (SelectedServiceCategory == null)
            {
                // Get All category text
                _categoriesWithAll = (await _lookupService.GetLookupAsync<TenantAppServiceCategoryLookup>())
                    .Select(item =>
                    {
                        // Replaces each lookup item's Name with the localized text keyed by its
                        // Abrv, changing the fetched items in place.
                        item.Name = LocalizedString(item.Abrv);
                        return item;
                    })
                    .ToList();

                // The added entry uses Guid.Empty as its Id and sits at index 0, so the picker
                // lists it first. FindServicesInCategory recognizes it by Abrv, not by Id.
                _categoriesWithAll.Insert(0, new TenantAppServiceCategoryLookup
                {
                    Abrv = Global.ALL, Name = LocalizedString("ALL"), Id = Guid.Empty, ImageName = string.Empty,
                });

                // Any exception thrown here or by the awaited loads below reaches OnAppearing,
                // which clears IsLoading and leaves SelectedServiceCategory null, so the next
                // appearance retries the full load.
                Guid userCurrentProperty = _userContext.GetCurrentPropertyId().Value;
                _allServices = await _myServices.GetServicesAsync(userCurrentProperty);

                // get TenantAppAds
                List<TenantAppAd> tenantAppAds = await _myServices.GetTenantAppAdsAsync(userCurrentProperty);
                RoverIoCarouselItems.Clear();
                foreach (var tenantAppAd1 in tenantAppAds)
                {
                    // The image URI is ApiUrl joined directly with the ad's AdImageRoute, so the
                    // route must continue the API base address.
                    RoverIoCarouselItems.Add(new global::RoverIoCarouselItem(
                        imageSource: Xamarin.Forms.ImageSource.FromUri(new Uri(ApplicationSettings.ApiUrl + tenantAppAd1.AdImageRoute)),
                        tenantAppAd1.Link));
                }

                if (!RoverIoCarouselItems.Any())
                {
                    // Fallback item with an empty link, so the carousel is never empty. Tapping it
                    // does nothing, because the tap handler returns when the URL is empty.
                    RoverIoCarouselItems.Add(new global::RoverIoCarouselItem(Images.Obvemex2Source, string.Empty));
                }
                // Matches on the localized "ALL" text. The added entry sits at index 0 and carries
                // exactly this name, so FirstOrDefault finds it before any other entry.
                SelectedServiceCategory = _categoriesWithAll.Where(c => c.Name.Equals(LocalizedString("ALL")))
                    .FirstOrDefault();
            }

            // Runs on every appearance, including later ones that skip the load, so the current
            // filter is shown again each time.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                ShowSelectedCategoryServices();
            });
        }

        private async Task OpenPhoneDialerAsync(string phone)
        {
            try
            {
                // Formats the number before opening the dialer. Any exception, such as a device
                // without a dialer, ends in the error toast.
                Xamarin.Essentials.PhoneDialer.Open(phone.FormatPhoneNumber()); ;
            }
            catch
            {
                await ToastProvider.ShowErrorToastAsync("Unable to open Dialer app.");
            }
        }

        private async Task OpenPhoneMessagesAppAsync(string phoneNumber)
        {

            try
            {
                await Xamarin.Essentials.Sms.ComposeAsync(new Xamarin.Essentials.SmsMessage(string.Empty, phoneNumber));
            }
            catch
            {
                await _toastProvider.ShowErrorToastAsync(LocalizedString("SmsAppOpeningError"));
            }
        }

        private async Task OpenWebsiteLinkAsync(string websiteLink)
        {

            try
            {
                // The launch runs inside a one-off AsyncCommand that is created and executed at
                // once.
                await new AsyncCommand(async () =>
                {
                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri(websiteLink));
                }).ExecuteAsync();
            }
            catch
            {
                await _toastProvider.ShowErrorToastAsync(LocalizedString("WebPageOpeningError"));
            }
        }

        private async Task OpenEmailAsync(string email)
        {
            try
            {
                await Xamarin.Essentials.Email.ComposeAsync(new Xamarin.Essentials.EmailMessage
                {
                    To = new List<string> { email }
                });
            }
            catch
            {
                // Any failure to compose the message shows the email-format error text, whatever
                // the actual cause was.
                await _toastProvider.ShowErrorToastAsync(LocalizedString("WrongEmailFormat"));
            }
        }

        private async Task OpenServicesPickerAsync()
        {
            var itemsFromAction = new List<ItemChoosingViewModel.PageItem>();
            // Builds one picker row per category and marks the currently selected one by comparing
            // Ids. Reading item.Id.Value requires every category, including the added one, to have
            // an Id.
            itemsFromAction.AddRange(_categoriesWithAll.Select(item => new ItemChoosingViewModel.PageItem
            {
                Name = item.Name,
                ItemId = item.Id.Value,
                IsSelected = _selectedServiceCategory != null && item.Id == _selectedServiceCategory.Id,
            }).ToList());

            //AppService title on top, ListItem height, ListItem count, Fined tune. 
            int listViewHeight = Math.Min(itemsFromAction.Count * SERVICES_PICKER_LIST_HEIGHT_RATIO, SERVICES_PICKER_MAX_LIST_HEIGHT);
            // The popup reports the chosen row's Guid back through SetSelectedCategory, which
            // updates both the selection and the filtered list.
            PickerItemsListViewModel = new ItemChoosingViewModel(itemsFromAction, SetSelectedCategory, listViewHeight);

            await navigation.PushRgPluginsModalAsync(
                new ItemChoosingPopupPage(PickerItemsListViewModel),
                animated: true);
        }

        /// <summary>
        /// Moves the position forward by one and wraps to 0 after the last item: with 3 items, the
        /// position goes 0→1→2→0. An empty collection gives a limit of -1, so the position stays 0.
        /// </summary>
        private void RefreshCarousel()
        {
            var pos = RoverIoCarouselPosition;

            // When the shared flag reports new images, it is cleared and the items are
            // re-announced. Setting pos to Count makes the check below fail, so the slider
            // restarts at 0.
            if (ViewUtil.AreRoverIoCarouselImagesChanged)
            {
                ViewUtil.AreRoverIoCarouselImagesChanged = false;
                RaisePropertyChanged(nameof(RoverIoCarouselItems));
                pos = RoverIoCarouselItems?.Count ?? 0;
            }

            RoverIoCarouselPosition = pos < (RoverIoCarouselItems?.Count ?? 0) - 1 ? ++pos : 0;
        }

        /// <summary>
        /// Event hanler for service category tap.
        /// </summary>
        /// <param name="item">Tapped service category</param>
        /// <returns></returns>
        private Task SelectCategory(TenantAppServiceCategoryLookup item)
        {
            // Only changes the selection and does not rebuild FilteredServices, unlike
            // SetSelectedCategory.
            SelectedServiceCategory = item;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Perform on service category selection
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public Task SetSelectedCategory(Guid itemId)
        {
            SelectedServiceCategory = _categoriesWithAll.FirstOrDefault(service => service.Id == itemId);
            ShowSelectedCategoryServices();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Display services of the selected category in page
        /// </summary>
        private void ShowSelectedCategoryServices()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                FilteredServices.Clear();
                // Replaces the collection instance after clearing the old one. The property setter
                // raises no notification, so the explicit RaisePropertyChanged below is what makes
                // bound views pick up the new instance.
                FilteredServices = new(FindServicesInCategory().Select(service => new BindableService(service)));
                RaisePropertyChanged(nameof(FilteredServices));
                IsLoading = false;
            });
        }
        #endregion

        #region Lifecycle

        /// <summary>
        /// Declared async void, so InitAsync failures are caught here to clear the spinner. The
        /// slider starts whether the load succeeded or not.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            IsLoading = true;
            try
            {
                await InitAsync();
            }
            catch (Exception)
            {
                IsLoading = false;
            }
            CarouselAutoSlider();
        }

        #endregion
    }
}
