/*
 * A popup view model that offers three photo actions: pick from the gallery, take with the camera,
 * or remove the current photo. Each command first closes the popup, then does its work. Pick and
 * take ask for a permission and then open the media picker. A non-null file goes back through the
 * optional file callback. Denied permission, permission exceptions and unsupported devices each
 * show a message through the permission service instead.
 */
using Zensano.Tenant.Domain.Common;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace Zensano.Tenant
{
    public class CTImageSourceChoosingPopupViewModel : BaseViewModel
    {
        private readonly IPermissionService _permissionService;
        private readonly OpenDelegate<FileResult> _returnFile;
        private readonly OpenDelegate _removePhoto;
        /// <summary>
        /// Set only from the constructor's photoSelected argument within this class.
        /// </summary>
        private bool _isPhotoSelected;

        public CTImageSourceChoosingPopupViewModel(
            IPermissionService permissionService,
            OpenDelegate<FileResult> returnFile = null,
            OpenDelegate removePhoto = null,
            bool photoSelected = false)
        {
            _permissionService = permissionService;
            _returnFile = returnFile;
            _removePhoto = removePhoto;
            this.IsPhotoSelected = photoSelected;

            // Each command just awaits one private method, so all three follow the same
            // close-first order.
            PickPhotoCommand = new AsyncCommand(async () => await PickImageAsync());
            TakePhotoCommand = new AsyncCommand(async () => await TakeImageAsync());
            RemovePhotoCommand = new AsyncCommand(async () => await RemoveImageAsync());
        }

        public ICommand PickPhotoCommand { get; }
        public ICommand TakePhotoCommand { get; }
        public ICommand RemovePhotoCommand { get; }
        public bool IsPhotoSelected
        {
            get => _isPhotoSelected;
            set => SetProperty(ref _isPhotoSelected, value);
        }

        private async Task TakeImageAsync()
        {
            // The popup is closed before any permission prompt, camera or message appears, so it
            // is already gone on every outcome, including denial or failure.
            await NavPage.PopRgPluginsModalAsync(true);
            try
            {
                var status = await _permissionService.RequestCameraPermissionAsync();
                // Any status other than Granted leads to the not-granted message.
                if (status == PermissionStatus.Granted)
                {
                    var photo = await MediaPicker.CapturePhotoAsync();
                    await HandlePickTakeImage(photo);
                }
                else
                {
                    await _permissionService.DisplayPermissionNotGrantedAsync();
                }
            }
            catch (FeatureNotSupportedException)
            {
                await _permissionService.DisplayFeatureNotSupportedAsync();
            }
            catch (PermissionException)
            {
                // A permission exception gets the same message as a denied request.
                await _permissionService.DisplayPermissionNotGrantedAsync();
            }
        }

        private async Task PickImageAsync()
        {
            await NavPage.PopRgPluginsModalAsync(true);
            try
            {
                // Picking asks for storage permission rather than camera permission, but otherwise
                // mirrors TakeImageAsync.
                var status = await _permissionService.RequestStoragePermissionAsync();
                if (status == PermissionStatus.Granted)
                {
                    var photo = await MediaPicker.PickPhotoAsync();
                    await HandlePickTakeImage(photo);
                }
                else
                {
                    await _permissionService.DisplayPermissionNotGrantedAsync();
                }
            }
            catch (FeatureNotSupportedException)
            {
                await _permissionService.DisplayFeatureNotSupportedAsync();
            }
            catch (PermissionException)
            {
                await _permissionService.DisplayPermissionNotGrantedAsync();
            }
        }

        private Task HandlePickTakeImage(FileResult photo)
        {
            // The media picker returns null when the user cancels, so the callback is skipped in
            // that case; a missing callback is also skipped.
            if (photo != null) _returnFile?.Invoke(photo);
            return Task.CompletedTask;
        }

        private async Task RemoveImageAsync()
        {
            await NavPage.PopRgPluginsModalAsync(true);
            // Removal needs no permission; it only closes the popup and calls the optional
            // callback.
            _removePhoto?.Invoke();
        }
    }
}
