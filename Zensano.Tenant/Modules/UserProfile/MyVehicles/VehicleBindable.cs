/*
 * Wraps a TenantInstantParkCarEntry for binding. The constructor copies its values once, and later
 * edits raise change notifications through SetProperty but are not written back to the entry.
 */
using System;
using Zensano.Data;

namespace Zensano.Tenant.Modules.UserProfile.MyVehicles
{
    public class VehicleBindable : BaseViewModel
    {
        string _description;
        Guid _id;
        string _licencePlate;


        public VehicleBindable(TenantInstantParkCarEntry entry)
        {
            _description = entry.Description;
            _id = entry.Id;
            _licencePlate = entry.LicensePlate;
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public Guid Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public string LicencePlate
        {
            get => _licencePlate;
            set => SetProperty(ref _licencePlate, value);
        }

    }
}
