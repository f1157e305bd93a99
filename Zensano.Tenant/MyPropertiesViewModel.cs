/*
 * Builds the list of properties a user can switch between. On each appearance,
 * MyPropertiesViewModel reads the user's property DTOs from the lookup service on the main thread
 * and wraps each one in a BindableUserProperty. While this runs it sets IsBusy, and it shows an
 * error toast if loading fails. Each BindableUserProperty derives display text and image URIs from
 * its DTO. It also queues main-thread work that marks it selected when it matches the current
 * property and totals its unread notification counts.
 */
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// Bindable class for use in view <see cref="MyPropertiesViewModel"/>
    /// </summary>
    public class BindableUserProperty : BaseViewModel
    {
        private int _notificationsCount;
        private bool _propertyHasNotifications;
        private Uri _propertyImage;
        private bool _propertyIsSelected;
        private Uri _propertyLogotypeImage;
        private BindablePushNotificationCount _pushNotificationCount;

        /// <summary>
        /// The services are resolved from the container because this type is built from a DTO
        /// alone. The queued work is not awaited, so PropertyIsSelected, NotificationsCount and
        /// PropertyHasNotifications keep their defaults until it finishes.
        /// </summary>
        private void Init()
        {
            var pushNotificationService = DIContainer.Instance.Resolve<IPushNotificationService>();

            var lookupPropertyService = DIContainer.Instance.Resolve<ILookupPropertyService>();

            Device.InvokeOnMainThreadAsync(async () =>
            {
                var currentproperty = lookupPropertyService.GetCurrentProperty();

                PropertyIsSelected = currentproperty.Id == Id;

                var pushNotificationCount = await pushNotificationService.GetPushNotificationCountAsync(false, Id.ToString());

                PushNotificationCount = new BindablePushNotificationCount(pushNotificationCount);

                // The total is four separate counts added together. For example, 2 lease, 0 rent,
                // 3 chat and 1 request update give 6, which sets PropertyHasNotifications to true.
                NotificationsCount = PushNotificationCount.LeaseNotificationCount +
                                     PushNotificationCount.RentChargesCount +
                                     PushNotificationCount.TotalChatMessageCount +
                                     PushNotificationCount.RequestUpdateCount;

                PropertyHasNotifications = NotificationsCount > 0;
            });
        }

        public BindableUserProperty(PropertyDto propertyDto)
        {
            Name = propertyDto.Name;
            Address = propertyDto.Address;
            Id = propertyDto.Id;
            // Init reads Id, so Id must be assigned before this call. The remaining fields are
            // filled in while the queued work waits to run.
            Init();

            // Units named "1A" and "2B" produce "Apt 1A, Apt 2B". With no units the result is
            // empty and Apartment stays null.
            string apartments = string.Join(", ", propertyDto.Units.Select(unit => "Apt " + unit.Name));

            if (!string.IsNullOrEmpty(apartments))
            {
                Apartment = apartments;
            }

            // The first letters of at most three space-separated words are joined, so "North Park
            // Residences Block" gives "NPR". Empty entries are dropped, so repeated spaces do not
            // produce empty words.
            PropertyAbbreviation = string.Join(string.Empty, Name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.First()).Take(3));

            if (!string.IsNullOrEmpty(propertyDto.LogoImageRoute))
            {

                // The route is appended directly to ApiUrl, so any separator between them must
                // already be part of one of the two strings.
                PropertyImage = new Uri(ApplicationSettings.ApiUrl + propertyDto.LogoImageRoute);

                // This flag is set only here and stays false when the DTO has no logo route. The
                // logotype flag below works the same way.
                ImageSourceIsValid = true;
            }

            if (!string.IsNullOrEmpty(propertyDto.LogotypeImageRoute))
            {

                PropertyLogotypeImage = new Uri(ApplicationSettings.ApiUrl + propertyDto.LogotypeImageRoute);

                LogotypeImageSourceIsValid = true;
            }
        }

        public string Address { get; }
        public string Apartment { get; }
        public Guid Id { get; set; }
        public bool ImageSourceIsValid { get; set; }
        public bool LogotypeImageSourceIsValid { get; set; }
        public string Name { get; }
        public int NotificationsCount
        {
            get => _notificationsCount;
            set => SetProperty(ref _notificationsCount, value);
        }

        public string PropertyAbbreviation { get; set; }

        public bool PropertyHasNotifications
        {
            get => _propertyHasNotifications;
            set => SetProperty(ref _propertyHasNotifications, value);
        }

        public Uri PropertyImage
        {
            get => _propertyImage;
            set => SetProperty(ref _propertyImage, value);
        }

        public bool PropertyIsSelected
        {
            get => _propertyIsSelected;
            set => SetProperty(ref _propertyIsSelected, value);
        }

        public Uri PropertyLogotypeImage
        {
            get => _propertyLogotypeImage;
            set => SetProperty(ref _propertyLogotypeImage, value);
        }

        public BindablePushNotificationCount PushNotificationCount
        {
            get => _pushNotificationCount;
            set => SetProperty(ref _pushNotificationCount, value);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
        }
    }

    public class MyPropertiesViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private readonly ILookupPropertyService _lookupPropertyService;
        private bool _isBusy;
        private IPropertyService _propertyService;

        private ObservableCollectionFast<BindableUserProperty> _userProperties;

        /// <summary>
        /// List of Property Dto's of the user.
        /// </summary>
        private List<PropertyDto> PropertyList { get; set; }

        /// <summary>
        /// A new empty collection is assigned before it is filled, so each load replaces the
        /// previous list instead of adding to it. A failure in the lookup or while wrapping any DTO
        /// is caught and reported with a toast. The finally block clears IsBusy on both success and
        /// failure.
        /// </summary>
        private void Init()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;

                    UserProperties = new ObservableCollectionFast<BindableUserProperty>();

                    PropertyList = _lookupPropertyService.GetUserProperties();

                    var userPropertyList = PropertyList.Select(property => new BindableUserProperty(property)).ToList();

                    UserProperties.AddRange(userPropertyList);
                }
                catch
                {
                    await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.ErrorFetchingProperties)));
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Nothing is loaded here. The empty collection gives bindings a non-null list until
        /// OnAppearing triggers the first load.
        /// </summary>
        public MyPropertiesViewModel(IPropertyService propertyService, ILookupPropertyService lookupPropertyService)
        {
            _propertyService = propertyService;
            _lookupPropertyService = lookupPropertyService;
            UserProperties = new ObservableCollectionFast<BindableUserProperty>();
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => default;

        public override Color LeftIconColor => Color.Default;

        [LocalizedString]
        public override string PageTitle => LocalizedString(nameof(Global.Property));

        public ObservableCollectionFast<BindableUserProperty> UserProperties
        {
            get => _userProperties;
            set => SetProperty(ref _userProperties, value);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // The list is reloaded every time the page appears, so it reflects the latest
            // properties, selection and notification counts.
            Init();
        }
    }
}
