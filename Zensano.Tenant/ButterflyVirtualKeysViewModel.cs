/*
 * Shows the tenant's keychains from the ButterflyMX service and handles creating, opening and
 * deleting them. LoadKeychainsAsync fetches the keychains and wraps each one in a bindable item
 * that carries this view model's tap and delete handlers. Tapping an item pushes a details page,
 * and the create command pushes a create page. Deleting is a two-step flow: the item's delete
 * handler opens a confirmation popup and records SelectedKeychain, then DeleteKeychainCommand uses
 * that selection to call the service and reload the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class ButterflyVirtualKeysViewModel : BaseButterflyMXViewModel, IDefaultControlTemplateUser
    {
        /// <summary>
        /// Used both to fetch the keychain list and to delete a single keychain by id.
        /// </summary>
        private readonly IButterflyMXService _butterflyMXService;
        public ButterflyVirtualKeysViewModel(IButterflyMXService butterflyMXService)
        {
            _butterflyMXService = butterflyMXService;
            CreateNewKeychainCommand = new AsyncCommand(OnCreateNewKeychainTappedAsync);
            DeleteKeychainCommand = new AsyncCommand(DeleteKeychainAsync);
        }

        /// <summary>
        /// Set by the delete handler and read by DeleteKeychainAsync. It is cleared only after a
        /// successful delete and reload, so it stays set when a delete fails.
        /// </summary>
        public BindableButterflyKeychain SelectedKeychain { get; set;}
        public ICommand CreateNewKeychainCommand{ get; }

        public ICommand DeleteKeychainCommand { get; }

        /// <summary>
        /// A new instance is assigned on every load, so the view is told of the change by the
        /// explicit RaisePropertyChanged in LoadKeychainsAsync.
        /// </summary>
        public ObservableCollectionFast<BindableButterflyKeychain> Keychains { get; set; }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        [LocalizedString]
        public override string PageTitle => LocalizedString(nameof(Global.YourKeychains));

        private async Task OnCreateNewKeychainTappedAsync()
        {
            var viewModel = DIContainer.Instance.Resolve<ButterflyKeychainCreateViewModel>();
            var page = PageResolver.ResolvePage<ButterflyKeychainCreateViewModel>(viewModel);
            await NavPage.PushPageAsync(page, true);
        }

        private async Task OnKeychainTappedAsync(BindableButterflyKeychain keychain)
        {
            // Copies the item's display fields into a details object, so the details view model
            // gets them without refetching.
            var keychainDetails = new ButterflyKeychainDetails
            {
                Name = keychain.Name,
                StartTime = keychain.StartTime,
                EndTime = keychain.EndTime,
                Weekdays = keychain.Weekdays,
                VirtualKeyCount = keychain.VirtualKeys
            };

            // The details object and the keychain id are passed as DI parameters when the details
            // view model is resolved.
            var viewModel = DIContainer.Instance.Resolve<ButterflyKeychainDetailsViewModel>(keychainDetails.ToDIParameter(), keychain.Id.ToDIParameter());
            var page = PageResolver.ResolvePage<ButterflyKeychainDetailsViewModel>(viewModel);
            await NavPage.PushPageAsync(page, true);
        }

        private async Task OnDeleteKeychainTappedAsync(BindableButterflyKeychain keychain)
        {
            // The popup receives this view model, which gives it access to DeleteKeychainCommand
            // and ClosePopupCommand.
            ButterflyDeleteKeychainPopup popup = new ButterflyDeleteKeychainPopup(this);
            await NavPage.PushModalAsync(popup, true);
            SelectedKeychain = keychain;
        }

        private async Task DeleteKeychainAsync()
        {
            // If no keychain was chosen through the delete handler, the command does nothing.
            if (SelectedKeychain != null)
            {
                // The popup is closed before the service call is awaited.
                ClosePopupCommand.Execute(null);
                var successfullyDeleted = await _butterflyMXService.DeleteKeychainAsync(SelectedKeychain.Id);
                if (successfullyDeleted)
                {
                    await ToastProvider.ShowSuccessToastAsync(LocalizedString(nameof(Global.SuccessfullyDeletedKeychain)));
                    // The whole list is refetched rather than the deleted item being removed
                    // locally.
                    await LoadKeychainsAsync();
                    SelectedKeychain = null;
                }
                else
                {
                    await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.DeletingKeychainFailedPleaseTryAgainLater)));
                }
            }
        }

        public async Task LoadKeychainsAsync()
        {
            try
            {
                IsBusy = true;
                // The collection is replaced before the fetch. If the fetch throws, the page is
                // left with this empty collection instead of the previous list.
                Keychains = new ObservableCollectionFast<BindableButterflyKeychain>();
                var bindableKeychains = new List<BindableButterflyKeychain>();

                var keychains = await _butterflyMXService.GetKeychainsAsync();
                keychains.ForEach(k =>
                {
                    bindableKeychains.Add(new BindableButterflyKeychain(k,
                        OnKeychainTappedAsync, OnDeleteKeychainTappedAsync));
                });

                // All items are added in one batch once the whole list has been built.
                Keychains.AddRange(bindableKeychains);
                IsBusy = false;
                RaisePropertyChanged(nameof(Keychains));
            }
            catch (Exception e)
            {
                // Any exception from the fetch or the wrapping ends up here. It clears the busy
                // flag and shows an error toast.
                IsBusy = false;
                await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.KeychainLoadingError)));
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // The load runs on a thread-pool task that is not awaited, so OnAppearing returns
            // immediately. Load errors are handled inside LoadKeychainsAsync.
            Task.Run(async () =>
            {
                await LoadKeychainsAsync();
            });
        }
    }
}
