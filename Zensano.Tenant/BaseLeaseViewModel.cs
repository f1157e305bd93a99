/*
 * Backs a lease screen that has a Details tab and a Documents tab. HandleSelectedTab records the
 * chosen tab, sets the two selection flags on the main thread and fires the matching load command.
 * That command reads from ILeaseService using LeaseId and publishes SelectedLease or
 * LeaseDocuments while IsLoading is raised. Tapping a document runs a storage permission check,
 * downloads the bytes, marks the document read and opens it in the PDF viewer or on a preview
 * page. Three commands open the chat page prefilled with a localized message, and error toasts are
 * skipped while any popup is on screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using Zensano.Tenant.Mobile.Core;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public abstract class BaseLeaseViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private bool _isAppearing;
        private bool _isDetailsTabSelected;
        private bool _isDocumentsTabSelected;
        private bool _isLoading;
        private bool _isTabSelectorVisible;
        private string _leaseId;
        private bool _noDocuments;
        private BindablePushNotificationCount _pushNotificationCount;
        private BindableLease _selectedLease;
        /// <summary>
        /// Last tab handled by HandleSelectedTab. Choosing the same tab again returns early, so a
        /// tab's data is not reloaded until the other tab has been chosen in between.
        /// </summary>
        private LeasePageTab _tabSelector;
        public readonly ILeaseService _leaseService;
        public readonly IPermissionService _permissionService;
        public BaseLeaseViewModel(ILeaseService leaseService, IPermissionService permissionService)
        {
            _permissionService = permissionService;
            _leaseService = leaseService;

            Leases = new ObservableCollectionFast<BindableLease>();
            LeaseDocuments = new ObservableCollectionFast<BindableLeaseDocument>(); //Contains downloaded or not yet documents
            // The three chat commands each pass a different localized message to OpenChatAsync,
            // which places it in the chat entry.
            RenewLeaseCommand = new AsyncCommand(async () => await ViewUtil.GuardAsyncCommandMethod(OpenChatAsync, LeaseExpiryRequestMessage));
            LeaseRenewedCommand = new AsyncCommand(async () => await ViewUtil.GuardAsyncCommandMethod(OpenChatAsync, LeaseRenewedMessage));
            NotifyOfficeCommand = new AsyncCommand(async () => await ViewUtil.GuardAsyncCommandMethod(OpenChatAsync, DontSeeLeaseDocuments));
            TabSelectorCommand = new AsyncCommand<LeasePageTab>((tab) => HandleSelectedTab(tab));
            GetLeaseDetailsCommand = new AsyncCommand(GetLeaseDetailsAsync);
            GetLeaseDocumentsCommand = new AsyncCommand(GetLeaseDocumentsAsync);
            PreviewLeaseDocumentCommand = new AsyncCommand<BindableLeaseDocument>(async (lease) => await PreviewLeaseDocumentAsync(lease));
        }        

        /// <summary>
        /// Each read looks the text up by key, so these always follow the current localization.
        /// </summary>
        string DontSeeLeaseDocuments => LocalizedString("DontSeeLeaseDocuments");
        string LeaseExpiryRequestMessage => LocalizedString("LeaseExpiryRequestMessage");
        string LeaseRenewedMessage => LocalizedString("LeaseRenewedMessage");
        public ICommand GetLeaseDetailsCommand { get; }
        public ICommand GetLeaseDocumentsCommand { get; }
        public bool IsAppearing
        {
            get => _isAppearing;
            set => SetProperty(ref _isAppearing, value);
        }

        public bool IsDetailsTabSelected
        {
            get => _isDetailsTabSelected;
            set => SetProperty(ref _isDetailsTabSelected, value);
        }

        public bool IsDocumentsTabSelected
        {
            get => _isDocumentsTabSelected;
            set => SetProperty(ref _isDocumentsTabSelected, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsTabSelectorVisible
        {
            get => _isTabSelectorVisible;
            set => SetProperty(ref _isTabSelectorVisible, value);
        }
        
        /// <summary>
        /// Replaced as a whole by GetLeaseDocumentsAsync, which then raises the change by hand
        /// because this auto-property does not notify.
        /// </summary>
        public ObservableCollectionFast<BindableLeaseDocument> LeaseDocuments { get; set; }
        public string LeaseId
        {
            get => _leaseId;
            set => SetProperty(ref _leaseId, value);
        }

        public ObservableCollectionFast<BindableLease> Leases { get; set; }
        public bool NoDocuments
        {
            get => _noDocuments;
            set => SetProperty(ref _noDocuments, value);
        }
        public ICommand NotifyOfficeCommand { get; }
        public IAsyncCommand<BindableLeaseDocument> PreviewLeaseDocumentCommand { get; }

        public BindablePushNotificationCount PushNotificationCount
        {
            get => _pushNotificationCount;
            set => SetProperty(ref _pushNotificationCount, value);
        }
        public ICommand RenewLeaseCommand { get; }
        public ICommand LeaseRenewedCommand { get; }
        public BindableLease SelectedLease
        {
            get => _selectedLease;
            set => SetProperty(ref _selectedLease, value);
        }
        public IAsyncCommand<LeasePageTab> TabSelectorCommand { get; }

        /// <summary>
        /// Calls the service only for unread documents and sets IsRead once the call returns. Any
        /// exception is swallowed, so a failed mark leaves IsRead false and does not stop the
        /// preview.
        /// </summary>
        async Task MarkDocumentAsSeen(BindableLeaseDocument document)
        {
            try
            {
                if (!document.IsRead)
                {
                    await _leaseService.MarkDocumentAsSeen(document.Id);
                    document.IsRead = true;
                }
            }
            catch { 
            }

        }

        /// <summary>
        /// True while any popup is on the navigation stack; the load and preview handlers use it to
        /// skip their error toast.
        /// </summary>
        bool PopupIsActive()
        {
            return PopupNavigation.Instance.PopupStack.Count > 0;
        }

        /// <summary>
        /// Fetches the lease for LeaseId and wraps it in a BindableLease. When the catch block
        /// returns early, finally still runs, so IsLoading is cleared on every path.
        /// </summary>
        public async Task GetLeaseDetailsAsync()
        {
            try
            {
                IsLoading = true;
                Lease lease = await _leaseService.GetLeaseDetail(LeaseId);
                SelectedLease = new BindableLease(lease);
            }
            catch
            {
                if (PopupIsActive())
                    return;

                await ToastProvider.ShowErrorToastAsync(LocalizedString("ErrorFetchingLeaseDetails"), true);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public async Task GetLeaseDocumentsAsync()
        {
            try
            {
                IsLoading = true;

                var docs = await _leaseService.GetLeaseDocumentsAsync(LeaseId);
                // An empty result sets NoDocuments to true, so zero documents gives true and three
                // gives false.
                if (docs.Count() <= 0)
                {
                    NoDocuments = true;
                }
                else
                {
                    NoDocuments = false;
                }

                // The old collection is emptied before the new one replaces it, so a view still
                // bound to the old instance shows nothing until the notification below rebinds it.
                LeaseDocuments?.Clear();
                LeaseDocuments = new ObservableCollectionFast<BindableLeaseDocument>(docs.Select((lease) => new BindableLeaseDocument(lease)).ToList());
                RaisePropertyChanged(nameof(LeaseDocuments));
            }
            catch
            {
                if (PopupIsActive())
                    return;

                await ToastProvider.ShowErrorToastAsync(LocalizedString("ErrorFetchingLeaseDocuments"), true);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// The chatbot's tab name is parsed without regard to case, so "documents" selects
        /// Documents. A null or unknown name, or None, changes nothing.
        /// </summary>
        public override async Task InitializeViewModelFromChatbotResponseAsync(ChatbotViewModelInfo? viewModelInfo)
        {
            if (LeasePageTab.TryParse(viewModelInfo?.PageTab, true, out LeasePageTab tab) && tab != LeasePageTab.None)
            {
                await HandleSelectedTab(tab);
            }
        }

        /// <summary>
        /// The duplicate check and the _tabSelector write run on a thread-pool thread, and the flag
        /// updates and command runs are posted to the main thread. The returned task ends once that
        /// work is queued, not when the load finishes, because Execute starts the async load
        /// without awaiting it.
        /// </summary>
        public async Task HandleSelectedTab(LeasePageTab tab)
        {
            await Task.Run(() =>
            {
                if (_tabSelector == tab)
                    return;

                _tabSelector = tab;

                Device.BeginInvokeOnMainThread(() =>
                {
                    IsDetailsTabSelected = tab == LeasePageTab.Details;
                    IsDocumentsTabSelected = tab == LeasePageTab.Documents;
                    
                    switch (tab)
                    {
                        case LeasePageTab.Details:
                            GetLeaseDetailsCommand.Execute(null);
                            break;
                        case LeasePageTab.Documents:
                            GetLeaseDocumentsCommand.Execute(null);
                            break;
                    }
                });
            });
        }

        /// <summary>
        /// While the Documents tab is selected, the base handler and the reset are both skipped, so
        /// leaving for a document preview keeps the loaded list. Otherwise both collections are
        /// swapped for empty ones.
        /// </summary>
        public override void OnDisappearing()
        {
            if (IsDocumentsTabSelected)
                return;

            base.OnDisappearing();

            Leases = new ObservableCollectionFast<BindableLease>();
            LeaseDocuments = new ObservableCollectionFast<BindableLeaseDocument>();
        }

        /// <summary>
        /// Gets a ChatPageViewModel from the container, clears any earlier entry and then sets
        /// Message, so the chat page opens with the text already filled in.
        /// </summary>
        public async Task OpenChatAsync(string message)
        {
            var chatPageVM = DIContainer.Instance.Resolve<ChatPageViewModel>();

            chatPageVM.ClearChatMessageEntry();
            chatPageVM.Message = message;

            ChatPage chatPage = new(chatPageVM);
            await NavPage.PushPageAsync(chatPage);
        }

        private async Task PreviewLeaseDocumentAsync(BindableLeaseDocument document)
        {
            try
            {
                // Only a Granted status leads to the download; every other status shows the
                // not-granted notice.
                var currentPermissionStatus = await _permissionService.RequestStoragePermissionAsync();

                if (currentPermissionStatus is PermissionStatus.Granted)
                {
                    await HandlePreviewLeaseDocumentAsync(document);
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

        /// <summary>
        /// Download errors are caught here, so PreviewLeaseDocumentAsync only has to deal with
        /// permission failures.
        /// </summary>
        private async Task HandlePreviewLeaseDocumentAsync(BindableLeaseDocument document)
        {
            document.IsDownloading = true;
            try
            {
                var bytes = await _leaseService.GetLeaseDocumentAsync(document.Id);
                var stream = new System.IO.MemoryStream(bytes);

                await MarkDocumentAsSeen(document);

                // A PDF is saved as Name plus ".pdf" and opened in the app's viewer. Every other
                // type goes to the preview page.
                if (document.IsPdf)
                {
                    document.IsDownloading = false;
                    await CrossXamarinFormsSaveOpenPDFPackage.Current.SaveAndView($"{document.Name}.pdf", "application/pdf", stream, PDFOpenContext.InApp);
                }
                else
                {
                    var previewCTPage = DIContainer.Instance.Resolve<CTPreviewPageViewModel>();
                    previewCTPage.Title = LocalizedString("Preview");
                    // IsPreviewable starts false and becomes true only for png, jpg and jpeg,
                    // which are the only types given an image source.
                    previewCTPage.IsPreviewable = false;
                    previewCTPage.FileExtension = document.FileExtension;
                    previewCTPage.FileName = document.Name;
                    previewCTPage.DownloadedBytes = bytes;

                    var ctPage = new Controls.Compound.CTPreviewPage(previewCTPage);

                    if (document.IsImage)
                    {
                        previewCTPage.IsPreviewable = true;
                        // The factory builds a new MemoryStream over the bytes on each call
                        // instead of reusing stream, whose position is left at the end once it has
                        // been read.
                        ctPage.SetImageSource(ImageSource.FromStream(() => new System.IO.MemoryStream(bytes)), document.Name, document.Id);
                    }

                    // IsDownloading is cleared before navigating, so the document's busy indicator
                    // stops when the page opens.
                    document.IsDownloading = false;

                    await NavPage.PushPageAsync(ctPage);
                }
            }
            catch (Exception)
            {
                // If a popup is on screen, the handler returns without showing the error toast.
                if (PopupIsActive())
                    return;

                document.IsDownloading = false;
                await ToastProvider.ShowErrorToastAsync(LocalizedString("NothingToDownload"), true);
            }
        }
        /// <summary>
        /// Does nothing beyond the base handler; data loading starts from tab selection instead.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
