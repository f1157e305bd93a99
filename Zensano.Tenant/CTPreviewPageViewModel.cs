/*
 * Backs a page that previews a chat file and, on command, saves that file to the device's
 * downloads. DownloadPreviewCommand first asks the permission service for storage access. Only
 * when access is Granted does it fetch the bytes through the DownloadFileAsync delegate and keep
 * them in DownloadedBytes. It then stores them under FileName plus FileExtension and reports the
 * outcome with a toast. The other bindable properties hold what the page shows and raise change
 * notifications through SetProperty.
 */
using System;
using System.Threading.Tasks;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class CTPreviewPageViewModel : BaseViewModel
    {
        string fileExtension;
        Guid fileId;
        string fileName;
        bool isPreviewable;
        ImageSource selectedImageSource;
        string title;

        private IChatService ChatService { get; }

        private IPermissionService _permissionService { get; }

        public CTPreviewPageViewModel(IChatService chatService, IPermissionService permissionService)
        {
            ChatService = chatService;
            _permissionService = permissionService;
            // Default fetcher, replaceable through the public setter. FileId reaches it boxed as
            // object and is cast back to Guid, so any caller must pass a Guid.
            DownloadFileAsync = async (id) =>
            {
                var result = await ChatService.DownloadChatPhotoAsync((Guid)id);
                return result;
            };

            // Command takes a plain async lambda, so the view does not wait for the permission
            // prompt or the download to finish.
            DownloadPreviewCommand = new Command(async () =>
            {
                await DownloadPreviewAsync();
            });


        }

        /// <summary>
        /// Cached file content: once it is set, later saves reuse these bytes and skip
        /// DownloadFileAsync.
        /// </summary>
        public byte[] DownloadedBytes { get; set; }
        public Func<object, Task<byte[]>> DownloadFileAsync { get; set; }
        public Command DownloadPreviewCommand { get; }


        public string FileExtension
        {
            get => fileExtension;
            set => SetProperty(ref fileExtension, value);
        }


        public Guid FileId
        {
            get => fileId;
            set => SetProperty(ref fileId, value);
        }


        public string FileName
        {
            get => fileName;
            set => SetProperty(ref fileName, value);
        }


        public bool IsPreviewable
        {
            get => isPreviewable;
            set => SetProperty(ref isPreviewable, value);
        }


        public ImageSource SelectedImageSource
        {
            get => selectedImageSource;
            set => SetProperty(ref selectedImageSource, value);
        }


        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }


        /// <summary>
        /// Any status other than Granted, and a PermissionException, both end in the same
        /// not-granted message. FeatureNotSupportedException gets its own message, and other
        /// exceptions propagate.
        /// </summary>
        private async Task DownloadPreviewAsync()
        {
            try
            {
                var status = await _permissionService.RequestStoragePermissionAsync();

                if (status == PermissionStatus.Granted)
                {
                    await HandleDownloadPreviewAsync();
                    // Returning here skips the not-granted message below.
                    return;
                }

                await _permissionService.DisplayPermissionNotGrantedAsync();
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

        private async Task HandleDownloadPreviewAsync()
        {
            if (DownloadedBytes is null)
            {
                var bytes = await DownloadFileAsync(FileId);
                // A null result shows the NothingToDownload toast and leaves the cache empty, so
                // the next tap tries the download again.
                if (bytes is null)
                {
                    await ToastProvider.ShowErrorToastAsync(LocalizedString("NothingToDownload"), true, ToastPosition.Top);
                    return;
                }

                DownloadedBytes = bytes;
            }

            // The name is a plain concatenation, so FileExtension must carry its own dot: "report"
            // + ".pdf" gives "report.pdf".
            var result = await DependencyService.Get<IFileSavingService>().StoreFileToDownloadsAsync(DownloadedBytes, FileName + FileExtension);
            // Any result type other than Success shows the service's message and passes the type
            // on to the error toast.
            if (result.Type == StoreFileResultType.Success)
            {
                await ToastProvider.ShowSuccessToastAsync(LocalizedString("FileDownloaded"), true, ToastPosition.Top);
            }
            else
                await ToastProvider.ShowErrorToastAsync(result.Message, true, ToastPosition.Top, null, true, result.Type);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
