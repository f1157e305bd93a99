/*
 * Drives a popup for choosing vehicles for a parent form. It starts from the parent's collection
 * and reloads the full vehicle list from IInstantParkService when it appears, carrying the earlier
 * selection over by id. The user can toggle vehicles, add a new one and hand the selection back
 * through a callback. Cancelling pops the popup without calling the callback.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using Zensano.Tenant.Domain;
using System.Linq;
using Zensano.Data;
using Zensano.Tenant.Mobile.Core;

namespace Zensano.Tenant
{
    public class VehiclePickingPopupViewModel : BaseViewModel
    {

        readonly IInstantParkService _instantParkService;

        string _description;
        bool _isAddNewVehicle;
        bool _isBusy;
        string _licencePlate;
        /// <summary>
        /// May be null; in that case saving only closes the popup.
        /// </summary>
        Action<List<BindableVehicle>>? _onSetSelectedVehicles;
        public VehiclePickingPopupViewModel(IInstantParkService instantParkService, Action<List<BindableVehicle>>? onSetSelectedVehicles, ObservableCollectionFast<BindableVehicle> selectedVehicles)
        {
            _instantParkService = instantParkService;

            AddNewCommand = new Command(AddNewVehicle);
            CancelAddingVehicleCommand = new Command(CancelAddingVehicle);
            SaveSelectedVehiclesCommand = new AsyncCommand(SaveSelectedVehicles);
            CancelCommand = new AsyncCommand(CancelAsync);
            SaveNewVehicleCommand = new AsyncCommand(SaveNewVehicleAsync);

            // The parent's collection is shown only until LoadVehiclesAsync swaps in freshly built
            // vehicles.
            Vehicles = selectedVehicles;
            RaisePropertyChanged(nameof(Vehicles));

            _onSetSelectedVehicles = onSetSelectedVehicles;
        }

        public ICommand AddNewCommand { get; }

        public ICommand CancelAddingVehicleCommand { get; }

        public ICommand CancelCommand { get; }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public bool IsAddNewVehicle
        {
            get => _isAddNewVehicle;
            set => SetProperty(ref _isAddNewVehicle, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string LicencePlate
        {
            get => _licencePlate;
            set => SetProperty(ref _licencePlate, value);
        }

        public ICommand SaveNewVehicleCommand { get; }

        public ICommand SaveSelectedVehiclesCommand { get; }

        public ObservableCollectionFast<BindableVehicle> Vehicles { get; set; }

        void AddNewVehicle()
        {
            IsAddNewVehicle = true;
        }

        private void CancelAddingVehicle()
        {
            Description = string.Empty;
            LicencePlate = string.Empty;
            IsAddNewVehicle = false;
        }

        async Task CancelAsync()
        {
            await PopupNavigation.Instance.PopAsync(animate: true);
        }

        /// <summary>
        /// Rebuilds Vehicles from the service and keeps the earlier selection by matching ids.
        /// </summary>
        async Task LoadVehiclesAsync()
        {
            try
            {
                IsBusy = true;

                // These deferred queries are bound to the collection instance that exists now, so
                // after Vehicles is reassigned below they still read the parent's items.
                var selectedVehicles = Vehicles.Where(v => v.IsSelected);
                var selectedVehicleIds = selectedVehicles.Select(v => v.Id);

                // Bindings keep showing the previous collection until the RaisePropertyChanged
                // call after the load.
                Vehicles = new ObservableCollectionFast<BindableVehicle>();

                var vehiclesResponse = await _instantParkService.GetVehiclesAsync();

                // On a service error, all popups are closed and the error message is shown as a
                // toast.
                if (vehiclesResponse.Error is not null)
                {
                    await PopupNavigation.Instance.PopAllAsync(animate: true);
                    await ToastProvider.ShowErrorToastAsync(vehiclesResponse.Error.Message, false);
                }

                // Data is used only on success; otherwise the list stays empty.
                var vehicles = vehiclesResponse.IsSuccess ? vehiclesResponse.Data : null;

                if (vehicles is not null)
                {
                    var obsVehicles = vehicles.Select(vehicle => new BindableVehicle(vehicle, OnVehicleTapped)).ToList();
                    Vehicles.AddRange(obsVehicles);

                    //From all vehicles, get only the ones I selected in parent form page
                    if (selectedVehicles.Any())
                    {
                        // If ids A and B were selected before and the service returns A, B and C,
                        // then A and B start selected and C does not.
                        var vehiclesWithSelectedIds = Vehicles.Where(v => selectedVehicleIds.Contains(v.Id));
                        var selectedFilteredVehicles = Vehicles.Where(vehicle => vehiclesWithSelectedIds.Any(v => v.Id == vehicle.Id)).ToList();
                        selectedFilteredVehicles.ForEach(vehicle => vehicle.IsSelected = true);
                    }
                    else
                    {
                        // When nothing was selected before, including when the parent passed an
                        // empty collection, every loaded vehicle starts selected.
                        Vehicles.ForEach(v => v.IsSelected = true);
                    }

                    RaisePropertyChanged(nameof(Vehicles));

                    IsBusy = false;
                }
            }
            catch
            {
                IsBusy = false;
                await ToastProvider.ShowGenericErrorToastAsync();
            }
        }

        /// <summary>
        /// The whitespace check trims the plate, but the untrimmed field values are what get sent
        /// to the service.
        /// </summary>
        async Task SaveNewVehicleAsync()
        {
            // validation
            if (string.IsNullOrEmpty(LicencePlate?.Trim()))
                return;

            var result = await _instantParkService.CreateVehicleAsync(_licencePlate, _description);
            // On success the form fields are cleared, the list is reloaded and the form closes. On
            // failure the entered values stay in place. After the reload a new vehicle starts
            // unselected if other vehicles were already selected.
            if (result)
            {
                Description = string.Empty;
                LicencePlate = string.Empty;

                await LoadVehiclesAsync();

                IsAddNewVehicle = false;
            }
        }

        /// <summary>
        /// Hands the callback a new list of the vehicles that are currently selected, then closes
        /// the top popup.
        /// </summary>
        async Task SaveSelectedVehicles()
        {
            _onSetSelectedVehicles?.Invoke(Vehicles.Where(v => v.IsSelected).ToList());

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Runs as async void; LoadVehiclesAsync catches its own exceptions and shows a toast.
        /// </summary>
        public async override void OnAppearing()
        {
            base.OnAppearing();

            await LoadVehiclesAsync();
        }

        /// <summary>
        /// Matches the delegate given to each BindableVehicle at load time and flips that vehicle's
        /// selection with each tap.
        /// </summary>
        public async Task OnVehicleTapped(BindableVehicle vehicle)
        {
            vehicle.IsSelected = !vehicle.IsSelected;
        }
    }
}
