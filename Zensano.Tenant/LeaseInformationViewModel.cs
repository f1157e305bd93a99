/*
 * Lease view model titled with its lease id that, on appearing, switches to the details tab unless
 * the documents tab is selected.
 */
using System;
using System.Threading.Tasks;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class LeaseInformationViewModel : BaseLeaseViewModel
    {
        public LeaseInformationViewModel(string leaseId,
                                ILeaseService leaseService,
                                IPermissionService permissionService) : base(leaseService, permissionService)
        {
            LeaseId = leaseId;
        }


        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        public override string PageTitle => LeaseId;

        public override void OnAppearing()
        {
            // Returning here also skips the base OnAppearing.
            if (IsDocumentsTabSelected)
                return;

            base.OnAppearing();

            // Not awaited, so the tab selector may become visible before the details tab finishes
            // loading.
            Task.Run(async () => await HandleSelectedTab(LeasePageTab.Details));

            IsTabSelectorVisible = true;
        }
    }
}
