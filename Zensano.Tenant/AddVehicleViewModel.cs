/*
 * Creates a new vehicle from the typed licence plate and description, closes the page, then calls
 * the reload callback passed in by the caller. The save flow runs only after the base class
 * confirms a plate was entered.
 */
using Zensano.Tenant.Domain;
using System;
using System.Threading.Tasks;

namespace Zensano.Tenant
{
    public class AddVehicleViewModel : BaseVehicleViewModel
    {
        private Action _reloadVehicles;

        public AddVehicleViewModel(
            IInstantParkService instantParkService,
            Action reloadVehicles
        ):base(instantParkService)
        {
            _reloadVehicles = reloadVehicles;
        }

        protected override async Task OnSaveAsync()
        {
             await _instantParkService.CreateVehicleAsync(UserLicencePlateInput, UserDescriptionInput);
             await NavPage.PopPageAsync(true, false);

             // The callback runs after both awaits finish, so the reload sees the newly created
             // vehicle.
             _reloadVehicles();
        }

        [LocalizedString]
        public override string PageTitle => LocalizedString("AddNewVehicle");
    }
}
