/*
 * Shows door-release history for ButterflyMX. Each time the page appears, a background task loads
 * releases and devices from the service. It copies each matching device's name onto the release,
 * wraps every release as a BindableDoorRelease and replaces DoorReleases. Tapping an item pushes a
 * visitor preview page built from that item's medium image. A failure at any step shows a
 * localized error toast instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Zensano.Tenant
{
    public partial class ButterflyDoorReleasesViewModel : BaseButterflyMXViewModel, IDefaultControlTemplateUser
    {
        private readonly IButterflyMXService _butterflyMXService;

        public ButterflyDoorReleasesViewModel(IButterflyMXService butterflyMXService)
        {
            _butterflyMXService = butterflyMXService;
        }

        #region BindableProperties

        /// <summary>
        /// A plain auto-property with no change notification, so LoadDoorReleasesHistory raises
        /// PropertyChanged itself after replacing it.
        /// </summary>
        public ObservableCollectionFast<BindableDoorRelease> DoorReleases { get; set; }

        /// <summary>
        /// IsBusy is set true for the whole load and reset on both the success and the exception
        /// path.
        /// </summary>
        public async Task LoadDoorReleasesHistory()
        {
            try
            {
                IsBusy = true;

                // Releases and devices are fetched one after the other. An exception from either
                // call goes to the catch block, and the previous list is left in place.
                var doorReleases = await _butterflyMXService.GetButterflyDoorReleaseDataAsync();

                var devices = await _butterflyMXService.GetDevices();

                var doorReleaseList = new List<BindableDoorRelease>();

                // Every release is compared with every device, so 3 releases and 5 devices make 15
                // comparisons. A release with no matching device id keeps its existing DeviceName,
                // and if several devices share an id, the last one wins.
                foreach (var doorRelease in doorReleases.Data)
                {
                    foreach (var device in devices)
                    {
                        if (doorRelease.Relationships.Device.Data.Id == device.Id)
                        {
                            doorRelease.Attributes.DeviceName = device.Attributes.Name;
                        }
                    }
                }

                foreach (var item in doorReleases.Data)
                {
                    // Every item gets the same tap handler, which receives the tapped item as its
                    // argument.
                    doorReleaseList.Add(new BindableDoorRelease(item, OnDoorReleaseTappedAsync));
                }

                // The collection is replaced rather than cleared, which is why the explicit
                // RaisePropertyChanged below is needed for bindings to see the new list.
                DoorReleases = new ObservableCollectionFast<BindableDoorRelease>();
                DoorReleases.AddRange(doorReleaseList);

                IsBusy = false;

                RaisePropertyChanged(nameof(DoorReleases));
            }

            catch
            {
               IsBusy = false;
               await ToastProvider.ShowErrorToastAsync(LocalizedString("DoorReleaseLoadingError"));
            }
        }

        /// <summary>
        /// Only the tapped item's MediumImage goes to the preview view model.
        /// </summary>
        private async Task OnDoorReleaseTappedAsync(BindableDoorRelease doorRelease)
        {
            var vm = new ButterflyVisitorPreviewViewModel(mediumImage: doorRelease.MediumImage);
            var page = PageResolver.ResolvePage(vm);

            await NavPage.PushPageAsync(page);
        }

        #endregion

        #region Lifecycle Events

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the list reloads when returning from the preview page.
            // Errors are handled inside LoadDoorReleasesHistory.
            _ = Task.Run(async () => { await LoadDoorReleasesHistory(); });
        }

        #endregion

        #region HeaderProperties

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        #endregion

        [LocalizedString]
        public override string PageTitle => LocalizedString("DoorActivity");

    }
}
