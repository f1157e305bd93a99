/*
 * Backs a profile-editing screen. It fills the name, email, formatted phone number, initials and
 * current photo from the user context and user service, and lets the user pick, replace or remove
 * a profile photo. A pick goes through a popup into LoadImage, which size-checks and compresses
 * the file into the in-memory buffer _newImage, turns on ShowSaveButton and reruns Init so the
 * preview shows the buffered bytes instead of the server photo. SaveChangesAsync uploads that
 * buffer and then clears it, and RemoveProfilePictureAsync deletes the stored photo. Both refresh
 * the nav bar afterwards and set IsBusy around their work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Contracts;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class AccountViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        #region Constructor

        public AccountViewModel(IPermissionService permissionService)
        {
            // Only the permission service arrives through the constructor; the other collaborators
            // are resolved from the static container, so that container must be built before this
            // view model is created.
            _permissionService = permissionService;
            _userService = DIContainer.Instance.Resolve<Tenant.Domain.IUserService>();
            _userContext = DIContainer.Instance.Resolve<IUserContext>();
            _navigation = DIContainer.Instance.Resolve<INavigationPage>();
            _navBarViewModel = DIContainer.Instance.Resolve<NavBarViewModel>();

            // Save and remove are wrapped by ViewUtil.GuardAsyncCommandMethod. The choose command
            // is not wrapped; it relies on the PopupIsActive check in ChoosePhotoAsync instead.
            SaveChangeCommand = new AsyncCommand(ViewUtil.GuardAsyncCommandMethod(SaveChangesAsync));
            RemovePictureCommand = new AsyncCommand(ViewUtil.GuardAsyncCommandMethod(RemoveProfilePictureAsync));
            ChoosePhotoCommand = new AsyncCommand(ChoosePhotoAsync);


            // An empty array means no new photo is pending. Init and LoadImage test Length rather
            // than null, so this buffer is always reset to an empty array and never to null.
            _newImage = new byte[0];

            // The limit is 7340032 bytes (7 × 1024 × 1024) on Android and 20971520 bytes (20 ×
            // 1024 × 1024) elsewhere. _maxSize holds the matching label shown in the error toast,
            // so the two must be changed together.
            _photoStreamMaxLength = IsAndroid
                ? _7MbMaxSize
                : _20MbMaxSize;

            _maxSize = IsAndroid ? "7MB" : "20MB";

            Init();
        }


        #endregion

        #region Properties

        public ICommand ChoosePhotoCommand { get; }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Derived from SelectedPhotoSource; the code raises PropertyChanged for it explicitly
        /// after changing the photo, in Init and RemoveProfilePictureAsync.
        /// </summary>
        public bool IsPhotoSelected => SelectedPhotoSource != null;

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        public override string LeftIcon => Images.ArrowLeftIcon;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        public string MobileNumber
        {
            get => _mobileNumber;
            set => SetProperty(ref _mobileNumber, value);
        }

        [LocalizedString]
        public override string PageTitle => LocalizedString(nameof(Strings.EditPersonalData));


        public ICommand RemovePictureCommand { get; }
        public ICommand SaveChangeCommand { get; }

        public ImageSource SelectedPhotoSource
        {
            get => _selectedPhotoSource;
            set => SetProperty(ref _selectedPhotoSource, value);
        }

        public bool ShowSaveButton
        {
            get => _showSaveButton;
            set => SetProperty(ref _showSaveButton, value);
        }

        public string UserInitials
        {
            get => _userInitials;
            set => SetProperty(ref _userInitials, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns early if any popup is on the Rg popup stack, so repeated taps do not stack
        /// choosers. The popup gets two callbacks: a chosen file goes to LoadImage, and the remove
        /// option goes to RemoveProfilePictureAsync. IsPhotoSelected is passed as it stands when
        /// the popup opens.
        /// </summary>
        private async Task ChoosePhotoAsync()
        {
            if (PopupIsActive())
            {
                return;
            }

            var pagePopup = new CTImageSourceChoosingPopup(new CTImageSourceChoosingPopupViewModel(_permissionService,
                new OpenDelegate<FileResult>(async photo => await LoadImage(photo)),
                new OpenDelegate(async () => await RemoveProfilePictureAsync()), IsPhotoSelected));

            await _navigation.PushRgPluginsModalAsync(pagePopup, true);
        }

        /// <summary>
        /// Reloads every displayed field from the user context. The buffer is cleared only while
        /// ShowSaveButton is false, meaning no unsaved pick exists. After LoadImage sets
        /// ShowSaveButton to true, the bytes survive here and become the preview.
        /// </summary>
        private void Init()
        {
            try
            {
                IsBusy = true;

                if (!ShowSaveButton)
                {
                    _newImage = new byte[0];
                }

                // Cleared first so an earlier image does not stay on screen while the photo lookup
                // runs.
                SelectedPhotoSource = null;

                var user = _userContext.GetUserInfo();

                FirstName = user.FirstName;
                LastName = user.LastName;

                UserInitials = user.GetInitials();

                Email = user.Email;
                MobileNumber = user.CellPhone.FormatPhoneNumber();

                // The photo lookup is posted to the main thread and not awaited. The finally below
                // therefore sets IsBusy to false before the photo has arrived, and errors inside
                // the lookup are caught by the inner catch, not the outer one.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        if (_newImage.Length != 0)
                        {
                            SelectedPhotoSource = ImageSource.FromStream(() => new MemoryStream(_newImage));
                        }
                        else
                        {
                            var profilePhotoId = await _userService.GetProfilePhotoIdAsync();

                            // A photo is shown only when the id has a value and is not Guid.Empty.
                            // Both a null id and an empty id leave SelectedPhotoSource null, which
                            // reads as no photo.
                            if (profilePhotoId.HasValue)
                            {
                                if (profilePhotoId != Guid.Empty)
                                {
                                    Uri uri = new(_userService.GetTenantUserPhotoUrl(profilePhotoId.Value));
                                    SelectedPhotoSource = ImageSource.FromUri(uri);
                                }
                            }
                        }
                    }
                    catch
                    {
                        await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.LoadingUserProfileError)));
                    }

                    RaisePropertyChanged(nameof(IsPhotoSelected));
                });
            }
            catch
            {
                // Covers synchronous failures such as a failing GetUserInfo. Init itself is
                // synchronous, so the toast is started on a separate task and not awaited.
                Task.Run(async () => await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.LoadingUserProfileError))));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Counts every popup on the Rg stack, not only the photo chooser.
        /// </summary>
        private bool PopupIsActive()
        {
            return PopupNavigation.Instance.PopupStack.Count > 0;
        }

        /// <summary>
        /// Hides the save button first, which abandons any pending pick. The buffer and preview are
        /// cleared only when the service reports success; on a false result or an exception the
        /// current preview stays and an error toast is shown.
        /// </summary>
        private async Task RemoveProfilePictureAsync()
        {
            ShowSaveButton = false;

            IsBusy = true;

            try
            {
                var result = await _userService.RemoveProfilePhotoAsync();

                if (result)
                {
                    SelectedPhotoSource = null;
                    _newImage = new byte[0];
                }
                else
                {
                    await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.ErrorSavingUserPhoto)));
                }
            }
            catch
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.ErrorSavingUserPhoto)));
            }
            finally
            {
                // Runs whether or not the removal succeeded, so the view and nav bar always
                // re-read the state afterwards.
                RaisePropertyChanged(nameof(IsPhotoSelected));
                await _navBarViewModel.ReloadUI();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Uploads _newImage under the current user's TenantUserId, using the file name and content
        /// type captured by LoadImage.
        /// </summary>
        private async Task SaveChangesAsync()
        {
            ShowSaveButton = false;

            IsBusy = true;

            try
            {
                var result = await _userService.SaveProfilePhotoAsync(_userContext.GetUserInfo().TenantUserId, _newImage,
                    _fileName, _contentType);

                if (!result)
                {
                    await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.ErrorSavingUserPhoto)));
                }
            }
            catch
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.ErrorSavingUserPhoto)));
            }
            finally
            {
                await _navBarViewModel.ReloadUI();
                // Clears the buffer even when the upload failed, so after a failure the user must
                // pick the photo again before saving.
                _newImage = new byte[0];
                IsBusy = false;
            }
        }

        /// <summary>
        /// Public because the chooser popup calls it through its delegate. The size limit is
        /// checked against the raw stream before compression; for example, a 9 MB file (9437184
        /// bytes) exceeds 7340032 and is rejected on Android but passes the 20971520 limit
        /// elsewhere.
        /// </summary>
        public async Task LoadImage(FileResult photo)
        {
            try
            {
                IsBusy = true;

                var photoStream = await photo.OpenReadAsync();

                if (photoStream != null)
                {
                    // The name and type are stored before the size check, so a rejected file still
                    // replaces the values kept from an earlier pick.
                    _fileName = photo.FileName;
                    _contentType = photo.ContentType;

                    if (photoStream.Length > _photoStreamMaxLength)
                    {
                        await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Strings.FileTooLarge)) + " " +
                                                                LocalizedString(nameof(Global.MaxSizeIs)) + " " + _maxSize +
                                                                ".");

                        // The early return skips the rest of the try, so IsBusy is also reset
                        // here; the finally resets it again.
                        IsBusy = false;
                        return;
                    }

                    var fileStream = PhotoCompressor.Current.compressImage(photoStream, 30);

                    using (var m = new MemoryStream())
                    {
                        // The whole compressed stream is copied into the buffer that
                        // SaveChangesAsync later uploads.
                        fileStream.CopyTo(m);
                        _newImage = m.ToArray();
                    }

                    // Set before Init so that Init keeps the buffer instead of clearing it. An
                    // empty compression result leaves the button hidden and the buffer empty.
                    ShowSaveButton = _newImage.Length != 0;

                    Init();
                }
            }
            catch
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString(nameof(Global.ErrorSavingUserPhoto)));
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region Fields

        readonly int _20MbMaxSize = 20971520;

        readonly int _7MbMaxSize = 7340032;

        private readonly string _maxSize;
        private readonly NavBarViewModel _navBarViewModel;
        private readonly INavigationPage _navigation;

        /// <summary>
        /// Set once in the constructor from the platform and compared against the uncompressed
        /// stream length in LoadImage.
        /// </summary>
        private readonly int _photoStreamMaxLength;

        // IOS device has a constrained memory space (20MB) for the photo library on older devices
        // Bigger files take much more memory space than the file size itself (8MB file size ~ 200MB space on RAM)
        // We can take all device resources on disposing objects on time, but the memory can't be alloc on time by the app
        // The app gets closed by OS, no crash report is generated.
        //
        // Android devices have a huge (~200MB) space for the photo library, and are less restrictive than IOS

        // If an specific large picture size is chosen in the photo library,
        // The app can be closed by OS at the file compression or in the upload process, no crash report is generated. 

        // The hangs or closes because of the file size didn't happen to all devices,
        // and the threshold of the number of pixels uploaded probably increase for the latest version of IOS and young devices.

        // https://devblogs.microsoft.com/xamarin/understanding-the-auto-memory-management-in-xamarin-apps/


        private readonly Tenant.Domain.IUserService _userService;
        private readonly IUserContext _userContext;
        private readonly Tenant.Domain.Common.IPermissionService _permissionService;
        private string _contentType;
        private string _fileName;
        /// <summary>
        /// Holds the compressed bytes of the pending photo, or an empty array when nothing is
        /// pending.
        /// </summary>
        private byte[] _newImage;

        private string _email;
        private string _firstName;
        private bool _isBusy;

        private string _lastName;
        private string _mobileNumber;

        private ImageSource _selectedPhotoSource;
        private bool _showSaveButton;

        private string _userInitials;

        #endregion
    }
}
