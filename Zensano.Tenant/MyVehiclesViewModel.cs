/*
 * View model for a page that lists the user's vehicles and lets them add, edit or delete one
 * through the instant-park service. Vehicles load when the page appears, except on the one
 * appearance after the delete popup is answered. Deletion is two-step: the delete command stores
 * the chosen id and opens a confirmation popup, and the popup's callback then deletes that id and
 * reloads the list. The add page receives GetVehicles as a callback so it can trigger a refresh.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using Zensano.Tenant.Modules.UserProfile.MyVehicles;
using Zensano.Data;


namespace Zensano.Tenant
{
    public partial class MyVehiclesViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        readonly IInstantParkService _instantParkService;

        bool _isLoading;

        /// <summary>
        /// Set when the delete popup opens and read after approval. Cleared only when the user
        /// denies.
        /// </summary>
        Guid? _selectedVehicleId;

        /// <summary>
        /// One-shot flag. When false, the next OnAppearing skips the reload and sets it back to
        /// true.
        /// </summary>
        bool _shouldFetchData = true;


        public MyVehiclesViewModel(IInstantParkService instantParkService)
        {
            _instantParkService = instantParkService;

            // The edit and delete commands take the vehicle's Guid as their parameter.
            AddVehicleCommand = new AsyncCommand(GoToAddVehiclePageAsync);
            EditVehicleCommand = new AsyncCommand<Guid>(GoToEditVehiclePageAsync);
            DeleteVehicleCommand = new AsyncCommand<Guid>(ShowDeleteVehiclePopupAsync);

            Vehicles = new ObservableCollectionFast<VehicleBindable>();
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public ICommand AddVehicleCommand { get; }

        public ICommand DeleteVehicleCommand { get; }

        public ICommand EditVehicleCommand { get; }

        [LocalizedString]
        public override string PageTitle => LocalizedString("MyVehicles");

        public ObservableCollectionFast<VehicleBindable> Vehicles { get; set; }


        public override void OnAppearing()
        {
            base.OnAppearing();

            // The popup callback sets the flag to false to skip this reload: an approved delete
            // has already reloaded, and a denial changes nothing.
            if (_shouldFetchData)
            {
                GetVehicles();
            }

            _shouldFetchData = true;
        }


        async Task DeleteSelectedVehicleAsync()
        {
            // Does nothing if no vehicle is selected. On success nothing is shown, and the caller
            // reloads the list.
            if (_selectedVehicleId.HasValue)
            {
                bool deleted = await _instantParkService.DeleteVehicleAsync((Guid)_selectedVehicleId);
                if (!deleted)
                {
                    await ToastProvider.ShowCustomErrorToastAsync(LocalizedString("VehicleDeletionError"));
                }
            }
        }

        void GetVehicles()
        {
            // The work is posted to the main thread because it replaces a bound collection and
            // shows toasts.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A call made while a load is in progress is dropped, not queued.
                if (IsLoading)
                {
                    return;
                }

                IsLoading = true;

                // A new empty collection is assigned so a failed or non-success response leaves
                // the list empty.
                Vehicles = new ObservableCollectionFast<VehicleBindable>();

                var vehiclesResponse = await _instantParkService.GetVehiclesAsync();
                // The error toast and the success check are separate. A response without success
                // adds nothing, because the null from the conditional skips Select and ForEach.
                if (vehiclesResponse.Error != null)
                {
                    await ToastProvider.ShowErrorToastAsync(vehiclesResponse.Error.Message, responseType: vehiclesResponse.ResponseType);
                }

                (vehiclesResponse.IsSuccess ? vehiclesResponse.Data : null)
                    ?.Select(vehicle => new VehicleBindable(vehicle))
                    .ForEach(v => Vehicles.Add(v));

                // The Vehicles setter raises no change itself, so the binding is told about the
                // new collection here, once it is filled.
                RaisePropertyChanged(nameof(Vehicles));

                IsLoading = false;
            });
        }

        async Task GoToAddVehiclePageAsync()
        {
            var addVehicleVM = new AddVehicleViewModel(_instantParkService, GetVehicles);
            var page = PageResolver.ResolvePage(addVehicleVM);
            await NavPage.PushPageAsync(page);
        }

        async Task GoToEditVehiclePageAsync(Guid vehicleId)
        {
            var editVehicleVM = new EditVehicleViewModel(_instantParkService, vehicleId);
            var page = PageResolver.ResolvePage(editVehicleVM);
            await NavPage.PushPageAsync(page);
        }

        async Task PopupConfirmation(CTConfirmationResponse response)
        {
            switch (response)
            {
                case CTConfirmationResponse.Approved:

                    await DeleteSelectedVehicleAsync();

                    GetVehicles();

                    // Set after the reload has been started, so the OnAppearing that follows is
                    // skipped. Responses other than Approved and Denied change nothing.
                    _shouldFetchData = false;

                    break;
                case CTConfirmationResponse.Denied:

                    _selectedVehicleId = null;

                    _shouldFetchData = false;

                    break;
            }
        }

        async Task ShowDeleteVehiclePopupAsync(Guid vehicleId)
        {
            _selectedVehicleId = vehicleId;

            VehicleBindable selectedVehicle = Vehicles.FirstOrDefault(v => v.Id == vehicleId);

            var message = string.Format(LocalizedString("VehicleDeletionMessage"), selectedVehicle.LicencePlate);

            var confirmationPopupVM = new CTConfirmationPopupViewModel(null, PopupConfirmation)
            {
                Title = LocalizedString("DeleteVehicle"),
                Message = message,
                ButtonWidth = 150,
                ApprovalButtonText = LocalizedString("Delete"),
                IsDenyingButtonEnabled = true,
                DenyingButtonText = LocalizedString("Cancel")
            };

            CTConfirmationPopup popup = new CTConfirmationPopup(confirmationPopupVM);
            await NavPage.PushModalAsync(popup);
        }
    }
}
