/*
 * Shows which device permissions the app holds and offers a path to the system settings to change
 * them. When the page appears, InitAsync asks the permission service about camera, location, phone
 * and storage in turn on a background task. It then builds the list on the main thread and
 * announces it to bindings. SetPermissionCommand opens a confirmation popup, and that popup's
 * callback, PopupConfirmation, opens the app's settings screen only when the user approves.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Domain.Common;
using Zensano.Tenant.Modules.UserProfile.Permissions;
using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class EditPermissionsViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        /// <summary>
        /// URI that Launcher opens on non-Android platforms to reach this app's page in the system
        /// settings.
        /// </summary>
        public const string _appSettings = "app-settings:";
        private readonly IPermissionService _permissionService;

        public ICommand SetPermissionCommand { get; }

        public EditPermissionsViewModel(IPermissionService permissionService)
        {
            _permissionService = permissionService;
            SetPermissionCommand = new AsyncCommand(SetPermissionAsync);
        }
        public override string LeftIcon => Images.ArrowLeftIcon;
        public override EventHandler LeftIconClick => null;
        public override Color LeftIconColor => Color.Default;
        public ObservableCollectionFast<BindableUserPermission> UserPermissions { get; set; }
        [LocalizedString]
        public override string PageTitle => LocalizedString("Permissions");
        public override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing starts InitAsync and returns at once without awaiting it, so the
            // permission queries run off the UI thread. UserPermissions stays unset until the
            // queries finish, and each appearance rebuilds the list with fresh states.
            Task.Run(async () => await InitAsync());
        }

        private async Task InitAsync()
        {
            var cameraIsGranted = await _permissionService.IsCameraPermissionGrantedAsync();
            var locationIsGranted = await _permissionService.IsLocationServiceGrantedAsync();
            var phoneIsGranted = await _permissionService.IsPhonePermissionGrantedAsync();
            var storageIsGranted = await _permissionService.IsStorageReadWritePermissionGrantedAsync();

            // Bound collections must be changed on the main thread. UserPermissions is an
            // auto-property whose setter notifies nothing, so RaisePropertyChanged must follow the
            // replacement.
            Device.BeginInvokeOnMainThread(() =>
            {
                UserPermissions = new ObservableCollectionFast<BindableUserPermission>(new List<BindableUserPermission>
                {
                    new BindableUserPermission {Name = LocalizedString("Camera"), IsGranted = cameraIsGranted },
                    new BindableUserPermission {Name = LocalizedString("Location"), IsGranted =locationIsGranted },
                    new BindableUserPermission {Name = LocalizedString("Phone"), IsGranted = phoneIsGranted },
                    new BindableUserPermission {Name = LocalizedString("Storage"), IsGranted = storageIsGranted }
                });
                RaisePropertyChanged(nameof(UserPermissions));
            });
        }

        private async Task PopupConfirmation(CTConfirmationResponse response)
        {
            switch (response)
            {
                case CTConfirmationResponse.Approved:
                    // On Android, AppInfo opens the app's settings page; other platforms open the
                    // settings URI instead.
                    if (IsAndroid)
                        AppInfo.ShowSettingsUI();
                    else
                        await Launcher.OpenAsync(new Uri(_appSettings));
                    break;
                case CTConfirmationResponse.Denied:
                    break;
            }
        }

        public async Task SetPermissionAsync()
        {
            var popupPage = new CTConfirmationPopup(new CTConfirmationPopupViewModel(PopupConfirmation)
            {
                Title = LocalizedString("PermissionSettings"),
                Message = LocalizedString("PermissionsMessage"),
                ButtonWidth = 150,
                ApprovalButtonText = LocalizedString("Continue")
            });
            // The popup is pushed without animation. The user's answer arrives later through
            // PopupConfirmation, not from this await.
            await NavPage.PushModalAsync(popupPage, false);
        }
    }
}
