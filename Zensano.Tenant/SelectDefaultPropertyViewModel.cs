/*
 * Loads the user's properties when the page appears, shows them as bindable items and lets the
 * user pick one as the default. OnAppearing starts InitAsync on a background task, which fetches
 * the list, passes it to the lookup service and fills UserProperties on the main thread. The
 * selection command then finds the matching fetched property, records it as default, sets carousel
 * images and shows the home page. PropertyList is shared between these steps, so a selection
 * relies on an earlier load.
 */
using Zensano.Tenant;
using Zensano.Tenant.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class SelectDefaultPropertyViewModel : BaseViewModel
    {
        #region Fields

        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly IPropertyService _propertyService;
        private bool isLoading;
        /// <summary>
        /// Holds the raw fetched properties; SelectPropertyAsync matches selections against it by
        /// Id.
        /// </summary>
        private List<Zensano.Data.PropertyDto> PropertyList { get; set; }
        private Mobile.Core.ObservableCollectionFast<BindableUserProperty> userProperties;

        #endregion Fields

        #region Constructors

        public SelectDefaultPropertyViewModel(IPropertyService propertyService,
                                              ILookupPropertyService lookupPropertyService)
        {
            _propertyService = propertyService;
            _lookupPropertyService = lookupPropertyService;

            // Each tap runs SelectPropertyAsync with the tapped item through
            // ViewUtil.GuardAsyncCommandMethod.
            ChooseNewPropertyCommand = new AsyncCommand<BindableUserProperty>(async (property) =>
            await ViewUtil.GuardAsyncCommandMethod(new Func<BindableUserProperty, Task>(SelectPropertyAsync), property));

            UserProperties = new Mobile.Core.ObservableCollectionFast<BindableUserProperty>();
        }

        #endregion Constructors

        #region Properties

        public IAsyncCommand<BindableUserProperty> ChooseNewPropertyCommand { get; }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public Mobile.Core.ObservableCollectionFast<BindableUserProperty> UserProperties
        {
            get => userProperties;
            set => SetProperty(ref userProperties, value);
        }

        #endregion Properties

        #region Methods

        public override void OnAppearing()
        {
            base.OnAppearing();
            // InitAsync is not awaited, so OnAppearing returns at once; InitAsync catches its own
            // exceptions.
            Task.Run(async () => await InitAsync());
        }

        private async Task InitAsync()
        {
            IsLoading = true;
            try
            {
                // A new collection replaces the old one, so items from an earlier appearance are
                // not kept.
                UserProperties = new Mobile.Core.ObservableCollectionFast<BindableUserProperty>();

                PropertyList = await _propertyService.GetUserPropertiesAsync();
                _lookupPropertyService.SetUserProperties(PropertyList);
                // Items are added on the main thread, and the change to UserProperties is raised
                // again after the bulk add.
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserProperties.AddRange(PropertyList.Select(property => new BindableUserProperty(property)).ToList());
                    RaisePropertyChanged(nameof(UserProperties));
                });
            }
            catch
            {
                // A failure in the fetch or the lookup update shows an error toast and leaves the
                // list empty.
                await ToastProvider.ShowErrorToastAsync(LocalizedString("ErrorFetchingProperties"));
            }
            finally
            {
                IsLoading = false;
            }
        }

        private Task SelectPropertyAsync(BindableUserProperty property)
        {
            // If no Id matches, selectedProperty is null and is passed on as null.
            var selectedProperty = PropertyList.Where(p => p.Id == property.Id).FirstOrDefault();

            _lookupPropertyService.SetDefaultProperty(selectedProperty);
            ViewUtil.SetCarouselImages(selectedProperty);
            (Application.Current as App).ShowHomePage();

            return Task.CompletedTask;
        }

        #endregion Methods
    }
}
