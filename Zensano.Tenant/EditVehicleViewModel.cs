/*
 * Loads an existing vehicle by its id in the background, then fills the form with its plate and
 * description. On save, the edited values are written back into that same fetched entry, sent to
 * the service, and the page is closed.
 */
using Zensano.Data;
using Zensano.Tenant.Domain;
using System;
using System.Threading.Tasks;

namespace Zensano.Tenant
{
    public class EditVehicleViewModel : BaseVehicleViewModel
    {
        private TenantInstantParkCarEntry _vehicle;

        public EditVehicleViewModel(
            IInstantParkService instantParkService,
            Guid vehicleId
        ):base(instantParkService)
        {
            VehicleId = vehicleId;
            // The constructor does not wait for loading, so the inputs stay empty until the fetch
            // completes.
            Task.Run(async () => await Initialize());
        }

        private async Task Initialize()
        {
            _vehicle = await _instantParkService.GetVehicleAsync(VehicleId);

            //UI
            UserLicencePlateInput = _vehicle.LicensePlate;
            UserDescriptionInput = _vehicle.Description;
        }

        protected override async Task OnSaveAsync()
        {
            await UpdateVehicle();

            await NavPage.PopPageAsync(true, false);
        }

        private async Task UpdateVehicle()
        {
            // Changes the entry fetched in Initialize in place, so the update is sent with the
            // object that was loaded for VehicleId.
            _vehicle.LicensePlate = UserLicencePlateInput;
            _vehicle.Description = UserDescriptionInput;

            await _instantParkService.UpdateVehicleAsync(_vehicle);
        }

        public Guid VehicleId { get; set; }

        [LocalizedString]
        public override string PageTitle => LocalizedString("EditVehicle");
    }
}
