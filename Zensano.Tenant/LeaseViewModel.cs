/*
 * Loads the tenant's leases and picks how the lease screen shows them: a list when there are
 * several, or the Details tab of the lease when there is exactly one. OnAppearing runs the load on
 * the main thread, unless the documents tab is selected. Tapping a list entry records its id and
 * pushes a lease information page resolved from the DI container.
 */
using Autofac;
using Xamarin.CommunityToolkit.ObjectModel;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Zensano.Tenant.Mobile.Core;
using System;

namespace Zensano.Tenant
{
    public class LeaseViewModel : BaseLeaseViewModel
    {
        private bool _multipleLeases;

        public LeaseViewModel(ILeaseService leaseService,
                              IPermissionService permissionService)
                              : base(leaseService, permissionService)
        {
            // GetLeasesCommand runs the same load that OnAppearing triggers.
            ShowLeaseInformationCommand = new AsyncCommand<BindableLease>(
                async (lease) => await ShowLeaseInformationAsync(lease));

            GetLeasesCommand = new AsyncCommand(GetLeasesAsync);
        }

        public ICommand GetLeasesCommand { get; }

        public bool MultipleLeases
        {
            get => _multipleLeases;
            set => SetProperty(ref _multipleLeases, value);
        }

        public IAsyncCommand<BindableLease> ShowLeaseInformationCommand { get; }

        private async Task GetLeasesAsync()
        {
            try
            {
                // IsAppearing stays true for the whole fetch; the finally block clears it even
                // when the fetch throws.
                IsAppearing = true;

                var leases = await _leaseService.GetLeaseAsync();

                // With two or more leases, each is wrapped in a BindableLease and the tab selector
                // is hidden. With zero leases neither branch runs, and only the notifications
                // below fire.
                if (leases.Count() > 1)
                {
                    Leases = new ObservableCollectionFast<BindableLease>(leases.Select((lease) => new BindableLease(lease)).ToList());
                    MultipleLeases = true;
                    NoDocuments = false;
                    IsTabSelectorVisible = false;
                }
                else if (leases.Any())
                {
                    Leases = new ObservableCollectionFast<BindableLease>();
                    MultipleLeases = false;

                    // Selecting the single lease
                    LeaseId = leases.First().LeaseID;
                    // A single lease skips the list and opens its Details tab directly.
                    await HandleSelectedTab(LeasePageTab.Details);
                    IsTabSelectorVisible = true;
                }

                // Raised explicitly after either branch so bindings refresh.
                RaisePropertyChanged(nameof(Leases));
                RaisePropertyChanged(nameof(NoDocuments));
                RaisePropertyChanged(nameof(MultipleLeases));
            }
            catch
            {
                // Any failure, including one in tab handling, becomes a localized error toast and
                // is not rethrown.
                await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.LeaseScreenError)));
            }
            finally
            {
                IsAppearing = false;
            }
        }

        private async Task ShowLeaseInformationAsync(BindableLease lease)
        {
            LeaseId = lease.LeaseID;
            // The lease id is passed as a resolution parameter, so the new view model belongs to
            // this lease.
            var viewModel = DIContainer.Instance.Resolve<LeaseInformationViewModel>(lease.LeaseID.ToDIParameter());
            await NavPage.PushPageAsync(PageResolver.ResolvePage(viewModel), true);
        }

        #region BaseViewModel

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        [LocalizedString]
        public override string PageTitle => LocalizedString(nameof(Global.MyLease));

        public override void OnAppearing()
        {
            // Sent before the early return, so it goes out on every appearance.
            MessagingCenter.Send(false.ToString(), "SetStatusBarToLight");

            // While the documents tab is active, both base.OnAppearing and the lease reload are
            // skipped.
            if (IsDocumentsTabSelected)
            {
                return;
            }

            base.OnAppearing();

            Device.BeginInvokeOnMainThread(async() =>
            {
                await GetLeasesAsync();

                // Runs only when MultipleLeases is false after the load, so not while the lease
                // list is shown.
                if (!MultipleLeases)
                    ExternalInitialization?.Invoke(this);
            });
        }

        #endregion
    }
}
