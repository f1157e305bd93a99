/*
 * Shows a notification's subject and its attachments as a bindable list, and opens one attachment
 * when the preview command runs. Each NotificationAttachment is wrapped in a
 * BindableNotificationAttachment. The view model raises that wrapper's IsDownloading flag while
 * bytes are fetched through the notification service, and lowers it before a viewer opens. Preview
 * first asks the permission service for storage access. PDFs are then saved and shown in-app
 * through the PDF package; other files go to a preview page that is marked previewable only for
 * png, jpg and jpeg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using Zensano.Tenant.Mobile.Core;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindableNotificationAttachment: BaseViewModel
    {
        private string _fileExtension;
        private string _fileName;
        private Guid _id;
        private bool _isDownloading;

        public BindableNotificationAttachment(NotificationAttachment attachment)
        {
            Id = attachment.Id;
            // The null-forgiving operators let null through, but IsImage and IsPdf call Equals on
            // FileExtension, so the extension must be non-null.
            FileName = attachment.FileName!;
            FileExtension = attachment.FileExtension!;
        }

        public string FileExtension
        {
            get => _fileExtension;
            set => SetProperty(ref _fileExtension, value);
        }

        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        public Guid Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public bool IsDownloading
        {
            get => _isDownloading;
            set => SetProperty(ref _isDownloading, value);
        }

        /// <summary>
        /// Matching needs the leading dot and ignores case, so ".JPG" counts as an image but "jpg"
        /// does not.
        /// </summary>
        public bool IsImage
        {
            get => FileExtension.Equals(".png", StringComparison.InvariantCultureIgnoreCase)
                || FileExtension.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase)
                || FileExtension.Equals(".jpeg", StringComparison.InvariantCultureIgnoreCase);
        }

        public bool IsPdf => FileExtension.Equals(".pdf", StringComparison.InvariantCultureIgnoreCase);
    }

    public class NotificationAttachmentsViewModel: BaseViewModel, IDefaultControlTemplateUser
    {
        private INotificationService _notificationService;
        private IPermissionService _permissionService;
        private string _subject;

        public NotificationAttachmentsViewModel(string subject, List<NotificationAttachment> attachments,
            INotificationService notificationService, IPermissionService permissionService)
        {
            Subject = subject;
            _notificationService = notificationService;
            _permissionService = permissionService;

            // The wrappers are built once here, so the collection does not follow later changes to
            // the caller's list.
            Attachments = new ObservableCollectionFast<BindableNotificationAttachment>(attachments
                .Select(att => new BindableNotificationAttachment(att)).ToArray());

            PreviewAttachmentCommand = new AsyncCommand<BindableNotificationAttachment>(async (BindableNotificationAttachment attachment) =>
            {
                await PreviewAttachmentAsync(attachment);
            });

            // Handed to the preview page for fetching by id; the object is unboxed to Guid, so any
            // other argument type throws InvalidCastException.
            downloadFileAsync = async id =>
            {
                var bytes = await notificationService.DownloadAttachmentAsync((Guid)id);
                return bytes;
            };
        }

        private Func<object, Task<byte[]>> downloadFileAsync { get; }

        public ObservableCollectionFast<BindableNotificationAttachment> Attachments { get; }

        [LocalizedString]
        public override string PageTitle => LocalizedString("Attachments");

        public IAsyncCommand<BindableNotificationAttachment> PreviewAttachmentCommand { get; }

        public string Subject
        {
            get => _subject;
            set => SetProperty(ref _subject, value);
        }

        /// <summary>
        /// Specific catches come before the general one, which shows no message and only clears the
        /// downloading flag.
        /// </summary>
        private async Task PreviewAttachmentAsync(BindableNotificationAttachment attachment)
        {
            try
            {
                // Permission is requested on every preview, before anything is downloaded.
                var result = await _permissionService.RequestStoragePermissionAsync();
                if (result == PermissionStatus.Granted)
                {
                    await HandlePreviewAttachmentAsync(attachment);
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
            catch (Exception)
            {
                attachment.IsDownloading = false;
            }
        }

        private async Task HandlePreviewAttachmentAsync(BindableNotificationAttachment attachment)
        {
            // Set before the download so the item can show progress; each branch clears it again
            // before opening its viewer.
            attachment.IsDownloading = true;

            if (attachment.IsPdf)
            {
                var bytes = await _notificationService.DownloadAttachmentAsync(attachment.Id);
                // The downloaded bytes are copied into a separate stream, which is disposed once
                // SaveAndView returns.
                var stream = new System.IO.MemoryStream(bytes);

                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    await stream.CopyToAsync(memoryStream);
                    attachment.IsDownloading = false;
                    // ".pdf" is appended to FileName, so a stored name that already ends in ".pdf"
                    // ends up as "name.pdf.pdf".
                    await CrossXamarinFormsSaveOpenPDFPackage.Current
                      .SaveAndView(attachment.FileName + ".pdf", "application/pdf", memoryStream, PDFOpenContext.InApp);
                }
            }
            else
            {
                // IsPreviewable starts false and is turned on below only for image extensions.
                var viewModel = DIContainer.Instance.Resolve<CTPreviewPageViewModel>();
                viewModel.Title = LocalizedString("Preview");
                viewModel.IsPreviewable = false;
                viewModel.FileExtension = attachment.FileExtension;
                viewModel.FileName = attachment.FileName;

                var attachmentContent = await _notificationService.DownloadAttachmentAsync(attachment.Id);
                viewModel.DownloadedBytes = attachmentContent;
                // The page gets both the bytes already fetched and the delegate for fetching them
                // again by id.
                viewModel.DownloadFileAsync = downloadFileAsync;

                var previewPage = new CTPreviewPage(viewModel);
                if (attachment.IsImage)
                {
                    viewModel.IsPreviewable = true;
                    // The factory creates a fresh MemoryStream over the same byte array each time
                    // the image source is read.
                    previewPage.SetImageSource(ImageSource.FromStream(() => new System.IO.MemoryStream(attachmentContent)), attachment.FileName, attachment.Id);
                }
                attachment.IsDownloading = false;
                // The flag is cleared before navigation, so the list item stops showing progress
                // while the page is pushed.
                await NavPage.PushPageAsync(previewPage, true);
            }
        }

        /// <summary>
        /// Only defers to the base implementation.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
