/*
 * Shows one keychain's details and loads its virtual keys from the ButterflyMX service each time
 * the page appears. Each loaded key is wrapped in a bindable item that gets a tap callback. A tap
 * opens a new virtual-key page for that key's instructions URL and pushes it onto the navigation
 * stack. The page title comes from the keychain's name, and the details object and keychain id are
 * fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Zensano.Data;
using Zensano.Tenant.Mobile.Core;
using Zensano.Tenant.Domain;
using Plugin.FirebasePushNotification;

namespace Zensano.Tenant
{
    public class ButterflyKeychainDetailsViewModel : BaseButterflyMXViewModel, IDefaultControlTemplateUser
    {
        readonly ButterflyKeychainDetails _butterflyKeychainDetails;
        readonly IButterflyMXService _butterflyMXService;
        readonly string _keychainId;

        string _accessToken;

        public ButterflyKeychainDetailsViewModel(IButterflyMXService butterflyMXService,
                                                 ButterflyKeychainDetails ButterflyKeychainDetails,
                                                 string keychainId)
        {
            _butterflyMXService = butterflyMXService;
            _butterflyKeychainDetails = ButterflyKeychainDetails;
            _keychainId = keychainId;
        }

        public ButterflyKeychainDetails ButterflyKeychainDetails
        {
            get => _butterflyKeychainDetails;
            set => SetProperty(ref value, ButterflyKeychainDetails);
        }

        /// <summary>
        /// A weekday string that is only whitespace counts as having no weekdays.
        /// </summary>
        public bool HasWeekDays => !string.IsNullOrWhiteSpace(ButterflyKeychainDetails.Weekdays);

        public string KeychainId
        {
            get => _keychainId;
            set => SetProperty(ref value, KeychainId);
        }

        #region ITitlebarPage implementation

        public override string PageTitle => ButterflyKeychainDetails.Name;

        #endregion

        #region ObservableCollections

        /// <summary>
        /// Setting this property raises no change event, so the load method raises one itself once
        /// the keys are added.
        /// </summary>
        public ObservableCollectionFast<BindableButterflyVirtualKey> VirtualKeys { get; set; }
        #endregion

        #region Tap Events

        private async Task OnVirtualKeyTappedAsync(BindableButterflyVirtualKey virtualKey)
        {
            await RedirectToAsync(virtualKey.InstructionsUrl);
        }

        private async Task RedirectToAsync(string url)
        {
            var vm = new ButterflyVirtualKeyViewModel(url);
            var page = PageResolver.ResolvePage(vm);

            await NavPage.PushPageAsync(page);
        }
        #endregion

        #region Private Methods
        public async Task LoadVirtualKeysAsync()
        {
            try
            {
                IsBusy = true;

                // Each load replaces the collection instead of clearing it, so keys from an
                // earlier appearance are not added twice.
                VirtualKeys = new ObservableCollectionFast<BindableButterflyVirtualKey>();

                var bindableVirtualKeys = new List<BindableButterflyVirtualKey>();

               // The keychain id passed to the constructor is used here to fetch the keys.
               var response = await _butterflyMXService.GetKeychainDetailsAsync(KeychainId);

                response.ForEach(k => 
                {
                    bindableVirtualKeys.Add(new BindableButterflyVirtualKey(k, 
                        OnVirtualKeyTappedAsync));
                });  

                // The keys are collected in a list first and added in one AddRange call.
                VirtualKeys.AddRange(bindableVirtualKeys);

                IsBusy = false;

                RaisePropertyChanged(nameof(VirtualKeys));
            }
            catch
            {
                IsBusy = false;
                await ToastProvider.ShowErrorToastAsync($"{LocalizedString("KeychainLoadingError")}");
            }
        }
        #endregion

        public override void OnAppearing()
        {
            base.OnAppearing();

            // The load runs on a thread-pool task that is not awaited, so OnAppearing returns at
            // once. Errors are handled inside LoadVirtualKeysAsync.
            var _ = Task.Run(async () =>
            {
                await LoadVirtualKeysAsync();
            });
        }
    }
}
