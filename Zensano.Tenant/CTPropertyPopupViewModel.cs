/*
 * Drives a popup that lists the user's properties and switches the active one. On appearing, it
 * reloads the list from the lookup service into UserProperties as bindable wrappers. Choosing a
 * different entry makes it the default, refreshes the carousel images and selection flags,
 * reconnects the broadcast service, closes the popup and raises IsFinished. IsBusy blocks both
 * selecting and closing while a switch is running.
 */
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Modules;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Contracts;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms.Internals;

namespace Zensano.Tenant
{
    public class CTPropertyPopupViewModel : BaseViewModel
    {
        readonly ILookupPropertyService _lookupPropertyService;
        IPropertyService _propertyService;

        /// <summary>
        /// Raised after a selection closes the popup. It carries true when the active property
        /// changed and false when the current one was picked again.
        /// </summary>
        public event Action<bool> IsFinished;

        private ObservableCollectionFast<BindableUserProperty> _userProperties;
        private bool _isBusy;

        /// <summary>
        /// Resolved from the container on every access instead of being injected.
        /// </summary>
        private INavigationPage navigation => DIContainer.Instance.Resolve<INavigationPage>();
        /// <summary>
        /// DTOs from the last load; SelectProperty finds the chosen DTO here by Id.
        /// </summary>
        private List<PropertyDto> PropertyList { get; set; }

        public CTPropertyPopupViewModel(IPropertyService propertyService, ILookupPropertyService lookupPropertyService)
        {
            _propertyService = propertyService;
            _lookupPropertyService = lookupPropertyService;
            ClosePopupCommand = new AsyncCommand(ClosePropertyPopup);
            ChooseNewPropertyCommand = new AsyncCommand<BindableUserProperty>(async (property) => await SelectProperty(property));
            UserProperties = new ObservableCollectionFast<BindableUserProperty>();
        }

        public IAsyncCommand<BindableUserProperty> ChooseNewPropertyCommand { get; }
        public ICommand ClosePopupCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public ObservableCollectionFast<BindableUserProperty> UserProperties
        {
            get => _userProperties;
            set => SetProperty(ref _userProperties, value);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            InitializeProperties();
        }

        private async Task ClosePropertyPopup()
        {
            if (IsBusy)
                return;

            try
            {
                await navigation.PopRgPluginsModalAsync();
            }
            catch 
            {
            }
        }

        private void InitializeProperties()
        {
            PropertyList = _lookupPropertyService.GetUserProperties();

            // Clearing before refilling keeps a reopened popup from showing duplicates. The
            // explicit notification covers bindings, since the collection instance stays the same.
            UserProperties.Clear();
            UserProperties.AddRange(PropertyList.Select(property => new BindableUserProperty(property)).ToList());
            RaisePropertyChanged(nameof(UserProperties));
        }

        private async Task SelectProperty(BindableUserProperty property)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            // Yields once after IsBusy is set, before the switch begins.
            await Task.Delay(10);

            // Picking the current property only clears IsBusy, so IsFinished gets false. A
            // different property keeps IsBusy true through the switch, so IsFinished gets true.
            if (property.Id != _lookupPropertyService.GetCurrentProperty().Id)
            {
                var currentProperty = PropertyList.Where(x => x.Id == property.Id).FirstOrDefault();

                _lookupPropertyService.SetDefaultProperty(currentProperty);
                ViewUtil.SetCarouselImages(currentProperty);
                // Clears every flag and then sets the chosen one, so only the chosen entry stays
                // marked.
                UserProperties?.ForEach(p => p.PropertyIsSelected = false);
                property.PropertyIsSelected = true;
                await BroadcastServiceHandler.Reconnect();
            }
            else IsBusy = false;

            await navigation.PopRgPluginsModalAsync();

            IsFinished(IsBusy);

            IsBusy = false;
        }
    }
}
